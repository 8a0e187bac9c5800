/*
 * Reads and writes KUKA robot variables through KukaAvarProxyNet connections; it also reads raw
 * bytes over Omron FINS UDP and routes quality-data reads to the driver that matches the device
 * type. Connections are found by IP (IpSeekConn) or by tag ID (TagIDSeekConn), and IsOnLinePLC is
 * checked before any device access. Tag metadata comes from DriverCache[CacheType.Cache_Tag],
 * where each TagFormat's DbName is the address sent to the robot. Reads report their outcome in
 * TagFormat's TagValue, Code and Message, filled through TagIsSuccessProc and ErrorHandler. The
 * batch readers build a new dictionary and replace the caller's reference with it, and
 * Call_ReadQualityDataList chooses which reader to run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using OpcBasic;
using HslCommunication.Robot.KUKA;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        #region 私有方法区

        /// <summary>
        /// 通过Fins UDP读取数据
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="adr"></param>
        /// <param name="length"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private bool ReadBytes_Fins2(string ip, string adr, ushort length, out byte[] content)
        {
            // Assigned first so the out parameter is set on every return path, including the early
            // return when no connection exists.
            content = null;

            // A null lookup result passes the cast, but a connection of another type throws
            // InvalidCastException here, outside any try block.
            HslCommunication.Profinet.Omron.OmronFinsUdp kvUdp = (HslCommunication.Profinet.Omron.OmronFinsUdp)IpSeekConn(ip);

            if (kvUdp == null)
            {
                // The alarm is logged only when isWriteMonitorLog is 1; the method returns false either
                // way.
                if(isWriteMonitorLog==1)
                {
                     MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Driver", "设备：" + ip + " 地址：" + adr + " InLength为" + length.ToString());
                }
                return false;
            }

            // The online check uses the connection's own IpAddress, not the ip argument.
            if (IsOnLinePLC(kvUdp.IpAddress))
            {
                HslCommunication.OperateResult<byte[]> opr = kvUdp.Read(adr, length);
                // Success is judged below only by whether Content is non-null; IsSuccess is not
                // consulted.
                content = opr.Content;
            }
            else
            {

                content = null;
            }
          
            // An offline device and a failed read both end here and log the same alarm text.
            if (content == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Driver", "设备：" + ip + " 地址：" + adr + " InLength为" + length.ToString());
                }
                return false;
            }
            else
            {
                return true;
            }
        }

 
        /// <summary>
        /// Fins2
        /// </summary>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>
        public bool ReadTagList_Fins2(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // Results go into a new dictionary; the caller's reference is swapped for it only
            // after every tag has been processed.
            ConcurrentDictionary<string, object> cdReturn = new ConcurrentDictionary<string, object>();

            try
            {
                foreach (KeyValuePair<string, object> kvPlcTag in cdPlcTag)
                {
                    string TagAdr = kvPlcTag.Key.ToString();
                    TagFormat tagFormat = ((TagFormat)kvPlcTag.Value);

                    TagFormat tagFormat_new = new TagFormat();
                    // The return value of ReadTag_Fins3 is ignored; the per-tag outcome is carried
                    // in tagFormat_new.Code.
                    ReadTag_Fins3(TagAdr, out tagFormat_new);

                    tagFormat.TagValue = tagFormat_new.TagValue;
                    tagFormat.Code = tagFormat_new.Code;
                    tagFormat.Message = tagFormat_new.Message;

                    // Any non-zero Code marks the tag offline, whether the device was unreachable
                    // or the read itself failed.
                    tagFormat.IsOnLine = tagFormat_new.Code == 0;

               
                 
                    // Keys come from the source dictionary and are unique, so each TryAdd
                    // succeeds.
                    cdReturn.TryAdd(kvPlcTag.Key, tagFormat);
                }

                errorMessage = "";
                cdPlcTag = cdReturn;
                return true;
            }
            catch (Exception ex)
            {
                // On any exception the caller's dictionary becomes null, so callers must check the
                // return value before using cdPlcTag.
                errorMessage = ex.ToString();
                cdPlcTag = null;
                return false;
            }
        }


        /// <summary>
        /// 公共方法：根据Tag地址类型转换值为TagFormat结构
        /// </summary>
        /// <param name="result"></param>
        /// <param name="tagFormat"></param>
        /// <returns></returns>
        private bool TagIsSuccessProc<T>(ConLink.OperateResult<T> result, ref TagFormat tagFormat)
        {
            // A byte[] payload becomes an ASCII string (bytes 0x4F,0x4B give "OK"); any other
            // content type is stored unchanged. The Code and Message for success come from
            // ErrorHandler's NoError entry.
            if (result.IsSuccess)
            {
                if (result.Content is byte[])
                {
                    tagFormat.TagValue = Encoding.ASCII.GetString(result.Content as byte[]);
                }
                else
                {
                    tagFormat.TagValue = result.Content;
                }

                int errorCode = -1;
                string ErrMsg = "";
                ErrorHandler.GetErrorContent(ErrorCode.NoError, out errorCode, out ErrMsg);
                tagFormat.Code = errorCode;
                // A null message from ErrorHandler is turned into an empty string, so Message is
                // never null on this path.
                tagFormat.Message = ErrMsg != null ? ErrMsg : "";

                return true;
            }
            else
            {
                int errorCode = -1;
                string ErrMsg = "";
                ErrorHandler.GetErrorContent(ErrorCode.SysRetuen, out errorCode, out ErrMsg);
                // On failure TagValue holds the SysRetuen error code as text, and Message carries
                // the library's own failure description rather than the ErrorHandler text.
                tagFormat.TagValue = errorCode.ToString();
                tagFormat.Code = errorCode;
                tagFormat.Message = result.ToMessageShowString();

                return false;
            }
        }



        /// <summary>
        ///  KUKA 写入
        /// </summary>
        /// <param name="DeviceIp"></param>
        /// <param name="Address"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private bool WriteEx_KukaAvarProxyNet(string DeviceIp, string Address, byte[] content)
        {
            // Sends raw bytes to a KUKA variable and returns false when there is no connection or
            // the robot is offline; nothing is logged on failure.
            bool IsWriteExSuccess = false;
            KukaAvarProxyNet kukaAvarProxyNet = (KukaAvarProxyNet)IpSeekConn(DeviceIp);

            if (kukaAvarProxyNet == null)
            {
                return false;
            }

            // Unlike the read paths, this online check uses the DeviceIp argument rather than the
            // connection's IpAddress.
            if (IsOnLinePLC(DeviceIp))
            {
                IsWriteExSuccess = kukaAvarProxyNet.Write(Address, content).IsSuccess;
            }
            else
            {
                IsWriteExSuccess = false;
            }
            return IsWriteExSuccess;
        }



        /// <summary>
        /// KUKA set data
        /// </summary>
        /// <param name="TagAdr"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        private bool WriteTag_KUKA(string TagAdr, object Value)
        {
            bool IsVaryExSuccess = false;
            // Tags are looked up by tag ID in the shared tag cache; an unknown ID is logged and
            // the method returns false.
            ConcurrentDictionary<string, object> cdTag = DriverCache[CacheType.Cache_Tag];

            if (cdTag.ContainsKey(TagAdr.ToString()) == true)
            {
                TagFormat tagFormat = ((TagFormat)cdTag[TagAdr.ToString()]);

                // The connection is resolved from the tag ID, so the tag does not need to carry an
                // IP.
                KukaAvarProxyNet kukaAvarProxyNet = (KukaAvarProxyNet)TagIDSeekConn(TagAdr);
                if (kukaAvarProxyNet == null)
                {
                    return false;
                }

                if (IsOnLinePLC(kukaAvarProxyNet.IpAddress))
                {
                    // DbName holds the KUKA variable name that the proxy addresses, not the tag
                    // ID.
                    string TagAdrToKuka = tagFormat.DbName;
                    int TagType = tagFormat.TagTypeID;
                                     
                    // Value must not be null, since ToString is called on it directly; every type
                    // is written as a string.
                    string strTagValue = Value.ToString();

                    if (TagType == 11)
                    {
                        // For TagTypeID 11 each CR and each LF becomes "$", so "A\r\nB" is written
                        // as "A$$B".
                        strTagValue = strTagValue.Replace("\r", "$").Replace("\n", "$");
                    }


                    IsVaryExSuccess = kukaAvarProxyNet.Write(TagAdrToKuka, strTagValue).IsSuccess;

                }
                else
                {
                    IsVaryExSuccess = false;
                }

            }
            else
            {
                MesMonitorLog.WriteLog(Enum_LogType.Write, "Driver", "从缓存中没找到 标签：" + TagAdr);
            }

            return IsVaryExSuccess;
        }


        /// <summary>
        /// KUKA 读取标签
        /// </summary>
        /// <param name="TagAdr"></param>
        /// <param name="tagFormat"></param>
        /// <returns></returns>
        private bool GetVar_KukaAvarProxyNet(string TagAdr, out TagFormat tagFormat)
        {
            bool result = false;
            // A blank TagFormat is returned when the tag ID is not in the cache; in that case
            // result stays false.
            tagFormat = new TagFormat();

            ConcurrentDictionary<string, object> cdTag = DriverCache[CacheType.Cache_Tag];

            if (cdTag.ContainsKey(TagAdr.ToString()) == true)
            {
                tagFormat =((TagFormat)cdTag[TagAdr.ToString()]);

                int errorCode = -1;
                string ErrMsg = "";
                // The tag is preset to the Undefined code, so that code is what remains if the
                // robot turns out to be offline.
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out errorCode, out ErrMsg);
                tagFormat.TagValue =  errorCode.ToString();
                tagFormat.Code = errorCode;
                tagFormat.Message = ErrMsg != null ? ErrMsg : "";


                KukaAvarProxyNet kukaAvarProxyNet = (KukaAvarProxyNet)TagIDSeekConn(TagAdr);
                if (kukaAvarProxyNet == null)
                {
                    // With no connection the tag gets the Offline code and IsOnLine is cleared,
                    // unlike the offline branch below, which keeps the Undefined preset.
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out errorCode, out ErrMsg);
                    tagFormat.TagValue = errorCode.ToString();
                    tagFormat.Code = errorCode;
                    tagFormat.Message = ErrMsg != null ? ErrMsg : "";
                    tagFormat.IsOnLine = false;

                    return false;
                }

                if (IsOnLinePLC(kukaAvarProxyNet.IpAddress))
                {
                    string addressToKuka = tagFormat.DbName;
                    int TagType = tagFormat.TagTypeID;

                    // ReadString returns a string, so TagIsSuccessProc stores it unchanged instead
                    // of decoding bytes.
                    result = TagIsSuccessProc(kukaAvarProxyNet.ReadString(addressToKuka), ref tagFormat);

                    if (tagFormat.Code != 0)//错误的话 输出LOG
                    {
                        // The log text replaces the message set by TagIsSuccessProc, so Message
                        // then names the tag, its TagDbAndStartAdr and the code.
                        string strLog = "读取标签：" + TagAdr.ToString() + "失败，地址：" + tagFormat.TagDbAndStartAdr + "，错误码：" + tagFormat.Code.ToString() + "。";
                        tagFormat.Message = strLog;
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Driver", strLog);
                    }


                }
                else
                {
                    result = false;
                }
            }
            else
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Driver", "找不到 标签：" + TagAdr);
            }

            return result;
        }


        /// <summary>
        /// Looks up opName, then TagAdrListTagFormat, in the operation quality cache; a missing key
        /// throws KeyNotFoundException, which is not caught here.
        /// </summary>
        private bool ReadPLC_WithCache_OpQualityDataList(string opName,out ConcurrentDictionary<string, object> value)
        {
            value = null;

            ConcurrentDictionary<string, object> cdCache = DriverCache[CacheType.Cache_OpQualityDataList];

            ConcurrentDictionary<string, object> cdInfo_1 = (ConcurrentDictionary<string, object>)cdCache[opName];
            ConcurrentDictionary<string, object> cdTagFormat = (ConcurrentDictionary<string, object>)cdInfo_1[CacheType.TagAdrListTagFormat];

            string errorMessage;

            // On an exception in ReadTagList_KUKA value becomes null and false is returned.
            bool readResult = ReadTagList_KUKA(ref cdTagFormat, out errorMessage);
            // value receives the new dictionary built by ReadTagList_KUKA; the cache still holds
            // its own reference, because only the local variable was passed by ref.
            value = cdTagFormat;

            return readResult;        

        }

        /// <summary>
        /// Same flow as ReadPLC_WithCache_OpQualityDataList, but it reads from the
        /// Cache_OpQualityDataList_Qd cache.
        /// </summary>
        private bool ReadPLC_WithCache_OpQualityDataList_Qd(string opName, out ConcurrentDictionary<string, object> value)
        {
            value = null;

            ConcurrentDictionary<string, object> cdCache = DriverCache[CacheType.Cache_OpQualityDataList_Qd];

            ConcurrentDictionary<string, object> cdInfo_1 = (ConcurrentDictionary<string, object>)cdCache[opName];
            ConcurrentDictionary<string, object> cdTagFormat = (ConcurrentDictionary<string, object>)cdInfo_1[CacheType.TagAdrListTagFormat];

            string errorMessage;

            bool readResult = ReadTagList_KUKA(ref cdTagFormat, out errorMessage);
            value = cdTagFormat;

            return readResult;

        }

        /// <summary>
        /// Reads every tag listed for a device IP in Cache_IpSeekList; a missing IP key throws
        /// KeyNotFoundException.
        /// </summary>
        private bool ReadPLC_WithCache_IpSeekConn(string ip, out ConcurrentDictionary<string, object> value)
        {
            ConcurrentDictionary<string, object> cdReturn = new ConcurrentDictionary<string, object>();
            value = null;

            ConcurrentDictionary<string, object> cdCache = DriverCache[CacheType.Cache_IpSeekList];

            ConcurrentDictionary<string, object> cdInfo_1 = (ConcurrentDictionary<string, object>)cdCache[ip];
            ConcurrentDictionary<string, object> cdTagFormat = (ConcurrentDictionary<string, object>)cdInfo_1[CacheType.TagAdrListTagFormat];

            string errorMessage;

            bool readResult = ReadTagList_KUKA(ref cdTagFormat, out errorMessage);
            value = cdTagFormat;

            return readResult;
        }

        /// <summary>
        /// Walks ip, then opName, then TagAdrListTagFormat; any exception, including a missing key,
        /// returns false with value left null.
        /// </summary>
        private bool ReadPLC_WithCache_Default_IgnoreOffLine(string ip,string opName, out ConcurrentDictionary<string, object> value)
        {
            value = null;
            try
            {

                ConcurrentDictionary<string, object> cdCache = DriverCache[CacheType.Cache_IpGroupMonitorList];
                ConcurrentDictionary<string, object> cdInfo_1 = (ConcurrentDictionary<string, object>)cdCache[ip];
                ConcurrentDictionary<string, object> cdInfo_2 = (ConcurrentDictionary<string, object>)cdInfo_1[opName];
                ConcurrentDictionary<string, object> cdTagFormat = (ConcurrentDictionary<string, object>)cdInfo_2[CacheType.TagAdrListTagFormat];


                //读取MonitorOP组
                string errorMessage;      
                bool readResult = ReadTagList_KUKA(ref cdTagFormat,out errorMessage);
                value = cdTagFormat;

                return readResult;
            }
            catch (Exception)
            {
                return false;
            }
           
         
        }


        /// <summary>
        /// KUKA 批量读取标签
        /// </summary>
        /// <param name="cdPlcTag"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool ReadTagList_KUKA(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // Reads each tag again through GetVar_KukaAvarProxyNet using the dictionary key as the
            // tag ID, then copies the value and status onto the caller's entry. A failed tag does
            // not fail the batch; only an exception returns false.
            ConcurrentDictionary<string, object> cdResult = new ConcurrentDictionary<string, object>();

            try
            {
                foreach (KeyValuePair<string, object> kvTag in cdPlcTag)
                {
                    TagFormat tagFormat = (TagFormat)kvTag.Value;

                    TagFormat tagFormatRead;
                    GetVar_KukaAvarProxyNet(kvTag.Key.ToString(), out tagFormatRead);

                    tagFormat.TagValue = tagFormatRead.TagValue;
                    tagFormat.Code = tagFormatRead.Code;
                    tagFormat.Message = tagFormatRead.Message;
                    // A non-zero Code from any cause (Undefined, Offline or a failed read) sets
                    // IsOnLine to false.
                    tagFormat.IsOnLine = tagFormatRead.Code == 0;

                    cdResult.TryAdd(kvTag.Key, tagFormat);
                }

                errorMessage = "";
                cdPlcTag = cdResult;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToString();
                cdPlcTag = null;
                return false;
            }
        }


        /// <summary>
        /// 分割字符串 坐标转换
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private double[] StringToDouble(string result)
        {
            // The array always has 12 slots; positions with no parsed value stay 0.
            double[] veresult = new double[12];
            // Keeps only the text before the first `{"`; if the input starts with it, the kept
            // part is empty and the conversion below throws FormatException.
            string[] splitresult = Regex.Split(result, "{\\x22", RegexOptions.IgnoreCase);
            result = splitresult[0];
            // Removes the braces and the quoted axis labels X, Y, Z, A, B, C and E1 to E5, leaving
            // numbers separated by '&'.
            result = result.Replace("{", "").Replace("\"X\"", "").Replace("\"Y\"", "").Replace("\"Z\"", "").Replace("\"A\"", "").Replace("\"B\"", "").Replace("\"C\"", "").Replace("\"E1\"", "").Replace("\"E2\"", "").Replace("\"E3\"", "").Replace("\"E4\"", "").Replace("\"E5\"", "");
            string[] splitfurresult = result.Split(new char[] { '&' });
            for (int i = 0; i < splitfurresult.Length; i++)
            {
                veresult[i] = Math.Round(Convert.ToDouble(splitfurresult[i]), 2);
            }
            return veresult;
        }

        #endregion


        /// <summary>
        /// 根据PLC配置读取PLC标签名
        /// </summary>
        /// <param name="isSingleTagRead"></param>
        /// <param name="opName">区域名</param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Call_ReadQualityDataList(bool isSingleTagRead, string opName, out ConcurrentDictionary<string, object> value)
        {
            // IsOk starts false, so a device type with no matching case returns false with value
            // null.
            bool IsOk = false;
            value = null;

            // When currentReadType is 1 every operation is read through ReadPLC_ByOp_SIM and reported
            // as successful, whatever device type is configured.
            if (currentReadType == 1)
            {
                ReadPLC_ByOp_SIM(opName, out value);
                IsOk = true;
            }
            else
            {
                // The operation name is mapped to its device IP, and that IP to a device type
                // string, before the switch.
                var conMesOp = OpSeekIp(opName);
                var device = IpSeekDeviceType(conMesOp);

                // The device type is upper-cased before the match, so the DriverText constants must
                // be upper-case to be matched.
                switch (device.ToUpper())
                {
                    // All Siemens variants share ReadOpList; it and the FINSNET_CJ2M branch are
                    // the only readers that receive isSingleTagRead.
                    case DriverText.SIEMENS_TCP:
                    case DriverText.SIEMENS_TCP_200:
                    case DriverText.SIEMENS_TCP_300:
                    case DriverText.SIEMENS_TCP_400:
                    case DriverText.SIEMENS_TCP_1200:
                    case DriverText.SIEMENS_TCP_1500:
                        IsOk = ReadOpList(isSingleTagRead, opName, out value);
                        break;
                    case DriverText.FINSNET:
                        IsOk = ReadOpQualityData_Fins(opName, out value);
                        break;
                    case DriverText.FINSNET_CJ2M:
                        IsOk = ReadOpQualityTagGroup_Omron(isSingleTagRead, opName, out value);
                        break;
                    case DriverText.NFINS_FINSNET:
                        IsOk = ReadOpQualityData_Fins3(opName, out value);
                        break;
                    case DriverText.NFINS_FINSUDP:
                        IsOk = ReadTagList_OpQualityDataList(opName, out value);
                        break;
                    case DriverText.HOSTLINK:
                        IsOk = ReadOpQualityData(opName, out value);
                        break;
                    case DriverText.MC:
                        IsOk = ReadOpQualityTagGroup(opName, out value);
                        break;
                    case DriverText.ModbusTcp:
                        IsOk = ReadQualityData_ModbusTcp(opName, out value);
                        break;
                    case DriverText.S7_MODBUSTCP:
                        IsOk = ReadQualityData_WebApi(opName, out value);
                        break;
                    case DriverText.OPCUA:
                    case DriverText.OPCUA_TCP:
                    case DriverText.OPCUA_HTTPS:
                        IsOk = ReadAllPlcTags(opName, out value);
                        break;
                    case DriverText.INOVANCE_TCP:
                    case DriverText.INOVANCE_TCP_AM:
                    case DriverText.INOVANCE_TCP_H:
                        IsOk = Inovance_ActiveReportIpReadQualityDataList(opName, out value);
                        break;
                    // KUKA devices read the tag list cached for this operation in
                    // Cache_OpQualityDataList.
                    case DriverText.KUKA_AVAR:
                        IsOk = ReadPLC_WithCache_OpQualityDataList(opName, out value);
                        break;
                    // Unmatched device types fall through and leave IsOk false.
                    default:
                        break;
                }
            }
         

            return IsOk;
        }

    }
}
