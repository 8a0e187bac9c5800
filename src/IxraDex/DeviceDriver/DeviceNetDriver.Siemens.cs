/*
 * Reads and writes Siemens S7 PLC tags through HslCommunication's SiemensS7Net and keeps the
 * driver's tag cache in step with the results. Single-tag reads and writes find the tag's
 * TagFormat in DriverCache Cache_Tag, get a connection with TagIDSeekConn, and pick a typed Read
 * or Write call by TagTypeID. Group reads take a cached group entry, an address array, a length
 * array and a TagFormat dictionary, and read them in one call. BufferSplit then spreads the
 * returned bytes over the dictionary. When a group read fails, every tag in the dictionary gets an
 * ErrorHandler code and message in its TagValue and Code, and IsOnLine is set to false.
 * ReadPLC_ByIpGroupStart runs a group read, compares each tag with the cached value, then updates
 * the cache and calls PushTag for each changed tag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

using OpcBasic;


using System.Collections.Concurrent;

using HslCommunication.Profinet.Siemens;
using HslCommunication;

using Newtonsoft.Json;


namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        //PLC读取
        //多组的PLC读取值触发推送
        private void ReadPLC_ByIpGroupStart(string ip, string dbName, string[] arrayTagCode, ushort[] arrayTagLength, ConcurrentDictionary<string, object> tagFormatList)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();


            // currentReadType selects the source: 1 fills tagFormatList from simulated data and
            // replaces the caller's dictionary through the out parameter, while any other value
            // reads the PLC group in place, updating the same dictionary that was passed in.
            if (currentReadType != 1)
            {
                //组法读取PLC
                ReadPLC_ByIpGroup(ip, dbName, arrayTagCode, arrayTagLength, ref tagFormatList);
            }
            else if (currentReadType == 1)
            {
                //模拟数据
                ReadPLC_ByIpGroup_SIM(ip, dbName, out tagFormatList);
            }



            if (tagFormatList == null)
            {
                return;
            }

            // Each group entry is matched to the Cache_Tag entry with the same key. The
            // ConcurrentDictionary indexer throws KeyNotFoundException for a missing key, so every
            // key in the group list must also exist in Cache_Tag.
            foreach (KeyValuePair<string, object> kvp in tagFormatList)
            {
                TagFormat tagFormat = new TagFormat();
                TagFormat tagFormatNew = new TagFormat();

                // The cached entry holds the last value that was pushed and acts as the "before"
                // state for this comparison.
                tagFormat = (TagFormat)DriverCache[CacheType.Cache_Tag][kvp.Key.ToString()];


                tagFormatNew = (TagFormat)tagFormatList[kvp.Key.ToString()];

                // Only simulated data is filtered by IsMonitor. In PLC mode, every tag whose value
                // changed is pushed.
                if (currentReadType == 1)
                {
                    //模拟数据
                    if (tagFormatNew.IsMonitor != 1)
                    {
                        //如果是不是监视标识，不上传触发
                        continue;
                    }
                }

                //值发生变化
                if (tagFormat.TagValue.ToString() != tagFormatNew.TagValue.ToString())
                {
                    // Changes are found by comparing string forms. A failed group read stores the
                    // error code text in TagValue, so it differs from the last good value and is
                    // pushed as a change as well. The timestamp is taken once here and serves as
                    // both the new TimeStamp and the push time.
                    string nowtime = DateTime.Now.ToString(TimeHandle.FormatDate_Standard);

                    // The keep time and the "before" fields come from the cached entry, so they
                    // must be set before UpDataCache replaces that entry with tagFormatNew.
                    tagFormatNew.TagKeepTime = GetTime(tagFormat.TimeStamp);
                    tagFormatNew.TagValueBefore = tagFormat.TagValue;
                    tagFormatNew.TimeStampBefore = tagFormat.TimeStamp;
                    tagFormatNew.TimeStamp = nowtime;


                    // The cache is updated before PushTag. If PushTag throws, the new value is
                    // already cached and the next cycle will not report the same change again.
                    UpDataCache(kvp.Key.ToString(), tagFormatNew);

                    PushTag(nowtime, 0, tagFormat, tagFormatNew);
                }

                // Sleeps about a millisecond per tag. For example, a 200-tag group spends at least
                // about 200 ms in this loop per cycle, whether or not anything changed.
                Thread.Sleep(1);
            }

            stopWatch.Stop();
        }

        /// <summary>
        /// Writes raw bytes to one address on the PLC found by IP. Returns false when there is no
        /// connection or the PLC is not online. Otherwise it returns the IsSuccess of the library
        /// write.
        /// </summary>
        private bool WriteTagByte(string ip, string address, byte[] dataValue)
        {
            bool blnReturn = false;

            SiemensS7Net siemens = (SiemensS7Net)IpSeekConn(ip);
            if (siemens == null)
            {
                return false;
            }


            if (IsOnLinePLC(ip))
            {
                blnReturn = siemens.Write(address, dataValue).IsSuccess;
            }
            else
            {
                blnReturn = false;
            }

            return blnReturn;
        }

        /// <summary>
        /// Converts tagvalue to the .NET type named by the tag's TagTypeID and writes it to the
        /// tag's write address. Returns false when the tag is unknown (this case is logged), when
        /// there is no connection, when the PLC is offline, when the bool text is not recognised,
        /// or when the type ID matches no case. The Convert calls are not guarded, so bad input
        /// such as "300" for a BYTE tag throws OverflowException to the caller.
        /// </summary>
        private bool WriteTag(string tagid, object tagvalue)
        {
            bool blnReturn = false;


            ConcurrentDictionary<string, object> Cache_Tag = DriverCache[CacheType.Cache_Tag];
            // Lookup by tag id. A tag missing from Cache_Tag skips the write and is logged in the
            // else branch at the end.
            if (Cache_Tag.ContainsKey(tagid.ToString()))
            {
                TagFormat tag = (TagFormat)Cache_Tag[tagid.ToString()];


                SiemensS7Net siem = (SiemensS7Net)TagIDSeekConn(tagid);
                if (siem == null)
                {
                    return false;
                }

                // Online state is checked by the IP of the connection that was found, not by
                // anything stored on the tag.
                if (IsOnLinePLC(siem.IpAddress))
                {
                    // Writes use TagDbAndStartAdrWrite, not the TagDbAndStartAdr used by most
                    // reads, so the two can point to different PLC addresses.
                    string address = tag.TagDbAndStartAdrWrite;
                    int datatype = tag.TagTypeID;


                    switch (datatype)
                    {
                        case (int)EnumTagTypeID.BOOL:// NetTagFormat.TypeBool: 
                            {
                                bool blnTemp = false;
                                // ToLower makes the match case-insensitive, so "True" and "TRUE"
                                // write true. Any other text, such as "yes", returns false without
                                // writing anything.
                                switch (tagvalue.ToString().ToLower())
                                {
                                    case "true":
                                    case "1":
                                        {
                                            blnTemp = true;
                                            break;
                                        }
                                    case "false":
                                    case "0":
                                        {
                                            blnTemp = false;
                                            break;
                                        }
                                    default:
                                        {
                                            return blnReturn;
                                        }

                                }

                                blnReturn = siem.Write(address, blnTemp).IsSuccess;
                                break;
                            }

                        case (int)EnumTagTypeID.BYTE:// NetTagFormat.TypeByte: 
                            {
                                // Convert.ToByte accepts 0 to 255. Values outside that range, or
                                // text that is not a number, throw instead of returning false.
                                byte dtemp = Convert.ToByte(tagvalue);
                                blnReturn = siem.Write(address, dtemp).IsSuccess;
                                break;
                            }

                        case (int)EnumTagTypeID.UINT16:// NetTagFormat.TypeUshort: 
                            {
                                ushort dtemp = Convert.ToUInt16(tagvalue);
                                blnReturn = siem.Write(address, dtemp).IsSuccess;
                                break;
                            }

                        case (int)EnumTagTypeID.DOUBLE:// NetTagFormat.TypeDouble: 
                            {
                                double dtemp = Convert.ToDouble(tagvalue);
                                blnReturn = siem.Write(address, dtemp).IsSuccess;
                                break;
                            }

                        case 16:// NetTagFormat.TypeByteBit: 
                            {
                                byte dtemp = Convert.ToByte(tagvalue);
                                blnReturn = siem.Write(address, dtemp).IsSuccess;
                                break;
                            }

                        case (int)EnumTagTypeID.INT16:// NetTagFormat.TypeShort: 
                            {
                                short dtemp = Convert.ToInt16(tagvalue);
                                blnReturn = siem.Write(address, dtemp).IsSuccess;
                                break;
                            }

                        case (int)EnumTagTypeID.INT32:// NetTagFormat.TypeInteger: 
                            {
                                int dtemp = Convert.ToInt32(tagvalue);
                                blnReturn = siem.Write(address, dtemp).IsSuccess;
                                break;
                            }

                        case (int)EnumTagTypeID.FLOAT:// NetTagFormat.TypeFloat: 
                            {
                                float dtemp = Convert.ToSingle(tagvalue);
                                blnReturn = siem.Write(address, dtemp).IsSuccess;
                                break;
                            }

                        case (int)EnumTagTypeID.STRING:// NetTagFormat.TypeString: 
                            {
                                string dtemp = Convert.ToString(tagvalue);
                                blnReturn = siem.Write(address, dtemp).IsSuccess;
                                break;
                            }

                        case (int)EnumTagTypeID.UINT64:// NetTagFormat.TypeULong: 
                            {
                                ulong dtemp = Convert.ToUInt64(tagvalue);
                                blnReturn = siem.Write(address, dtemp).IsSuccess;
                                break;
                            }

                        case (int)EnumTagTypeID.BYTES:// NetTagFormat.TypeBytes: 
                            {
                                // The string is encoded as ASCII with one byte per character. For
                                // example, "AB12" writes 4 bytes. Characters outside ASCII become
                                // '?' and are written that way.
                                byte[] dtemp = Encoding.ASCII.GetBytes(tagvalue.ToString());
                                blnReturn = siem.Write(address, dtemp).IsSuccess;
                                break;
                            }
                    }
                }
                else
                {
                    blnReturn = false;
                }
            }
            else
            {
                // Only this branch logs. The offline and no-connection branches return false
                // silently.
                MesMonitorLog.WriteLog(Enum_LogType.Write, "读取PLC数据", "写入PLC数据找不到标签:" + tagid);
            }

            return blnReturn;
        }


        //读单个值
        private bool ReadTagObject(string tagid, out TagFormat tagformat)
        {
            // Reads one tag and returns the cached TagFormat with its value, Code and Message
            // filled in. The Undefined error state is written first, so any path that never
            // reaches a read still leaves an error code. An offline PLC keeps Undefined, and a
            // missing connection changes it to Offline. Any exception is caught, logged with its
            // stack trace, and returns false.
            bool blnReturn = false;

            // Gives the out parameter a value when the tag is not in the cache or an exception
            // occurs before the lookup. Callers then get default(TagFormat).
            tagformat = default(TagFormat);
            try
            {
                ConcurrentDictionary<string, object> Cache_Tag = DriverCache[CacheType.Cache_Tag];
                if (Cache_Tag.ContainsKey(tagid.ToString()))
                {
                    tagformat = (TagFormat)Cache_Tag[tagid.ToString()];
                    // The -5 is only an initial value. GetErrorContent assigns code through out,
                    // so it is always overwritten before use.
                    int code = -5;
                    string message = "";
                    ErrorHandler.GetErrorContent(ErrorCode.Undefined, out code, out message);

                    tagformat.TagValue = code.ToString();
                    tagformat.Code = code;
                    tagformat.Message = message == null ? "" : message;

                    // With no connection, the Undefined state set above is replaced by the Offline
                    // code before returning.
                    SiemensS7Net siemplc = (SiemensS7Net)TagIDSeekConn(tagid);
                    if (siemplc == null)
                    {

                        ErrorHandler.GetErrorContent(ErrorCode.Offline, out code, out message);

                        tagformat.TagValue = code.ToString();
                        tagformat.Code = code;
                        tagformat.Message = message == null ? "" : message;

                        return false;
                    }

                    if (IsOnLinePLC(siemplc.IpAddress))
                    {
                        string address = tagformat.TagDbAndStartAdr;
                        int datatype = tagformat.TagTypeID;

                        switch (datatype)
                        {
                            case (int)EnumTagTypeID.BOOL:// NetTagFormat.TypeBool: 
                                {
                                    // Bool reads use the write address field, so a bool tag is
                                    // read back from the address it is written to. Every other
                                    // type reads TagDbAndStartAdr.
                                    blnReturn = templatereadtag(siemplc.ReadBool(tagformat.TagDbAndStartAdrWrite), ref tagformat);

                                    break;
                                }

                            case (int)EnumTagTypeID.BYTE:// NetTagFormat.TypeByte: 
                                {
                                    blnReturn = templatereadtag(siemplc.ReadByte(address), ref tagformat);
                                    break;
                                }

                            case (int)EnumTagTypeID.UINT16:// NetTagFormat.TypeUshort: 
                                {
                                    blnReturn = templatereadtag(siemplc.ReadUInt16(address), ref tagformat);
                                    break;
                                }

                            case (int)EnumTagTypeID.DOUBLE:// NetTagFormat.TypeDouble: 
                                {
                                    blnReturn = templatereadtag(siemplc.ReadDouble(address), ref tagformat);
                                    break;
                                }

                            case 16:// NetTagFormat.TypeByteBit: 
                                {
                                    blnReturn = templatereadtag(siemplc.ReadByte(address), ref tagformat);
                                    break;
                                }

                            case (int)EnumTagTypeID.INT16:// NetTagFormat.TypeShort: 
                                {
                                    blnReturn = templatereadtag(siemplc.ReadInt16(address), ref tagformat);
                                    break;
                                }

                            case (int)EnumTagTypeID.INT32:// NetTagFormat.TypeInteger: 
                                {
                                    blnReturn = templatereadtag(siemplc.ReadInt32(address), ref tagformat);
                                    break;
                                }

                            case (int)EnumTagTypeID.FLOAT:// NetTagFormat.TypeFloat: 
                                {
                                    blnReturn = templatereadtag(siemplc.ReadFloat(address), ref tagformat);
                                    break;
                                }

                            case (int)EnumTagTypeID.STRING:// NetTagFormat.TypeString: 
                                {
                                    blnReturn = templatereadtag(siemplc.ReadString(address), ref tagformat);
                                    break;
                                }

                            case (int)EnumTagTypeID.UINT64:// NetTagFormat.TypeULong: 
                                {
                                    blnReturn = templatereadtag(siemplc.ReadUInt64(address), ref tagformat);
                                    break;
                                }

                            case (int)EnumTagTypeID.BYTES:// NetTagFormat.TypeBytes: 
                                {
                                    // Reads tagformat.Length raw bytes. templatereadtag then turns
                                    // them into an ASCII string for TagValue.
                                    blnReturn = templatereadtag(siemplc.Read(address, (ushort)tagformat.Length), ref tagformat);
                                    break;
                                }
                        }

                        // A non-zero Code after the read replaces the message from templatereadtag
                        // with text naming the tag id, the read address and the code. That text is
                        // also logged as an alarm.
                        if (tagformat.Code != 0)
                        {
                            string strMessage = "读取PLC数据";
                            strMessage = strMessage + "读取地址" + tagid.ToString();
                            strMessage = strMessage + "地址为:" + tagformat.TagDbAndStartAdr;
                            strMessage = strMessage + "读取失败:" + tagformat.Code.ToString() + "重试";
                            tagformat.Message = strMessage;

                            MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取PLC数据", strMessage);
                        }

                    }
                    else
                    {
                        // The Undefined code and message set earlier stay on the tag in this case.
                        blnReturn = false;
                    }

                }
                else
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Read, "读取PLC数据", "读取PLC数据找不到标签:" + tagid);

                }
            }
            catch (Exception e)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取PLC数据", "读取PLC数据" + tagid + "内部代码错误:" + e.Message + " " + e.StackTrace);
                blnReturn = false;

            }

            return blnReturn;
        }

        //读组=》一般都全部的标签=》op的全部
        private bool ReadOpList(bool useVector, string dbName, out ConcurrentDictionary<string, object> tagFormatList)
        {
            // Reads the group stored under dbName in Cache_OpQualityDataList. The entry holds a
            // parallel address array and length array plus the TagFormat dictionary the values go
            // into. A dbName that is not present throws, and nothing here catches it.
            tagFormatList = null;

            ConcurrentDictionary<string, object> Cache_OpQualityDataList = DriverCache[CacheType.Cache_OpQualityDataList];

            ConcurrentDictionary<string, object> OpList1 = (ConcurrentDictionary<string, object>)Cache_OpQualityDataList[dbName];
            string[] arrayTagAdrList = (string[])OpList1[CacheType.TagAdrList];
            ushort[] arrayTagLength = (ushort[])OpList1[CacheType.TagAdrListLength];
            ConcurrentDictionary<string, object> tagAdrListTagFormat = (ConcurrentDictionary<string, object>)OpList1[CacheType.TagAdrListTagFormat];


            //根据db取出IP;
            string ip = OpSeekIp(dbName);

            // useVector reads each tag through ReadTagList_Siemens, and false is returned when that
            // list read fails. Otherwise one grouped multi-address read is made and true is
            // returned, so callers must check each tag's Code.
            bool readResult = true;
            if (useVector)
            {
                string strMessage;
                readResult = ReadTagList_Siemens(ref tagAdrListTagFormat, out strMessage);
            }
            else
            {
                // CacheType.TypeName_Op is passed as the dbname argument, which ReadPLC_ByIpGroup
                // uses only in its log text. The bool result is dropped here.
                ReadPLC_ByIpGroup(ip, CacheType.TypeName_Op, arrayTagAdrList, arrayTagLength, ref tagAdrListTagFormat);
            }

            // On every path the out value is the dictionary passed to the read call. It is never
            // null once the group lookup succeeds.
            tagFormatList = tagAdrListTagFormat;

            return readResult;
        }

        /// <summary>
        /// Same flow and return contract as ReadOpList, but the group comes from
        /// Cache_OpQualityDataList_Qd.
        /// </summary>
        private bool ReadOpList_Qd(bool useVector, string dbName, out ConcurrentDictionary<string, object> tagFormatList)
        {

            tagFormatList = null;

            ConcurrentDictionary<string, object> Cache_OpQualityDataList_Qd = DriverCache[CacheType.Cache_OpQualityDataList_Qd];

            ConcurrentDictionary<string, object> OpList1 = (ConcurrentDictionary<string, object>)Cache_OpQualityDataList_Qd[dbName];
            string[] arrayTagAdrList = (string[])OpList1[CacheType.TagAdrList];
            ushort[] arrayTagLength = (ushort[])OpList1[CacheType.TagAdrListLength];
            ConcurrentDictionary<string, object> tagAdrListTagFormat = (ConcurrentDictionary<string, object>)OpList1[CacheType.TagAdrListTagFormat];


            //根据db取出IP;
            string ip = OpSeekIp(dbName);

            // As in ReadOpList, true from the grouped path means only that the read was attempted.
            // Failures show up in each tag's Code.
            bool readResult = true;
            if (useVector)
            {
                string strMessage;
                readResult = ReadTagList_Siemens(ref tagAdrListTagFormat, out strMessage);
            }
            else
            {
                ReadPLC_ByIpGroup(ip, CacheType.TypeName_Op, arrayTagAdrList, arrayTagLength, ref tagAdrListTagFormat);
            }

            tagFormatList = tagAdrListTagFormat;

            return readResult;

        }


        /// <summary>
        /// Reads the group cached under an IP in Cache_IpSeekList. The IP is the key itself, so no
        /// database-to-IP lookup is needed. A missing key throws to the caller.
        /// </summary>
        private bool ReadIpSeekList(bool useVector, string ip, out ConcurrentDictionary<string, object> tagFormatList)
        {

            tagFormatList = null;

            ConcurrentDictionary<string, object> Cache_IpSeekList = DriverCache[CacheType.Cache_IpSeekList];

            ConcurrentDictionary<string, object> IpSeekList1 = (ConcurrentDictionary<string, object>)Cache_IpSeekList[ip];
            string[] arrayTagAdrList = (string[])IpSeekList1[CacheType.TagAdrList];
            ushort[] arrayTagLength = (ushort[])IpSeekList1[CacheType.TagAdrListLength];
            ConcurrentDictionary<string, object> tagAdrListTagFormat = (ConcurrentDictionary<string, object>)IpSeekList1[CacheType.TagAdrListTagFormat];


            bool readResult = true;
            if (useVector)
            {
                string strMessage;
                readResult = ReadTagList_Siemens(ref tagAdrListTagFormat, out strMessage);
            }
            else
            {
                // TypeName_IpSeek appears only in log messages inside the group read.
                ReadPLC_ByIpGroup(ip, CacheType.TypeName_IpSeek, arrayTagAdrList, arrayTagLength, ref tagAdrListTagFormat);
            }

            tagFormatList = tagAdrListTagFormat;

            return readResult;
        }

        /// <summary>
        /// Looks up a two-level cache, first by IP and then by dbName, and reads that group. A
        /// missing key or a failed cast is caught and returns false with a null dictionary. true
        /// means only that the group was found, because the result of the read itself is ignored.
        /// Per-tag Code values show whether it worked.
        /// </summary>
        private bool ReadIpGroupMonitorList(string ip, string dbName, out ConcurrentDictionary<string, object> tagFormatList)
        {
            tagFormatList = null;
            try
            {
                ConcurrentDictionary<string, object> Cache_IpGroupMonitorList = DriverCache[CacheType.Cache_IpGroupMonitorList];

                ConcurrentDictionary<string, object> ConcurrentDictionary = (ConcurrentDictionary<string, object>)Cache_IpGroupMonitorList[ip];



                ConcurrentDictionary<string, object> IpGroupMonitorList1 = (ConcurrentDictionary<string, object>)ConcurrentDictionary[dbName];
                string[] arrayTagAdrList = (string[])IpGroupMonitorList1[CacheType.TagAdrList];
                ushort[] arrayTagLength = (ushort[])IpGroupMonitorList1[CacheType.TagAdrListLength];
                ConcurrentDictionary<string, object> tagAdrListTagFormat = (ConcurrentDictionary<string, object>)IpGroupMonitorList1[CacheType.TagAdrListTagFormat];

                // The label combines TypeName_IpSeek with dbName, which makes the log text name
                // this group.
                ReadPLC_ByIpGroup(ip, CacheType.TypeName_IpSeek + dbName, arrayTagAdrList, arrayTagLength, ref tagAdrListTagFormat);

                tagFormatList = tagAdrListTagFormat;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        //读多组
        private bool ReadPLC_ByIpGroup(string ip, string dbname, string[] arrayTagAdrList, ushort[] arrayTagLength, ref ConcurrentDictionary<string, object> tagAdrListTagFormat)
        {

            // Reads several separate address ranges in one request. Entry i of arrayTagAdrList is
            // read for arrayTagLength[i] bytes. The split at the end divides the single returned
            // buffer back into the tag dictionary by device type. There are three outcomes. No
            // connection gives every tag the Offline code. An offline PLC, an exception or null
            // content gives every tag GroupReadOverLength. Otherwise the values are spread out and
            // true is returned.
            byte[] arrReturn = null;
            string message = "";

            SiemensS7Net plc = (SiemensS7Net)IpSeekConn(ip);
            if (plc == null)
            {
                // isWriteMonitorLog set to 1 turns on alarm logging for group reads. The tag error states
                // are set either way.
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取PLC数据", "板卡PLC:" + ip + "找不到设备类型" + dbname);
                }

                int code;
                string message1;
                ErrorHandler.GetErrorContent(ErrorCode.Offline, out code, out message1);

                // 组读取一次失败，还是按感应器模拟输出，显示在上层页面
                foreach (KeyValuePair<string, object> kvp in tagAdrListTagFormat)
                {
                    string TagName = kvp.Key;
                    TagFormat tagFormat = (TagFormat)kvp.Value;

                    tagFormat.TagValue = code.ToString();
                    tagFormat.Code = code;
                    tagFormat.Message = message1 == null ? "" : message1;
                    tagFormat.IsOnLine = false;

                    // The update targets the key being enumerated. The ConcurrentDictionary
                    // enumerator tolerates this, so the loop does not throw as a Dictionary would.
                    tagAdrListTagFormat.AddOrUpdate(TagName.ToString(), tagFormat, (key, oldValue) => tagFormat);
                }

                return false;
            }

            // When the PLC is not online, no read is made and arrReturn stays null. An offline PLC
            // therefore ends in the GroupReadOverLength branch, not the Offline one.
            if (IsOnLinePLC(ip))
            {
                try
                {
                    // One library call covers every address. The bytes come back in one buffer in
                    // the order of the arrays, which the splitter depends on.
                    OperateResult<byte[]> value = plc.Read(arrayTagAdrList, arrayTagLength);
                    message = value.Message;
                    arrReturn = value.Content;
                }
                catch (Exception e)
                {
                    // The exception is only logged. arrReturn stays null, so the failure branch
                    // below still marks every tag.
                    if (isWriteMonitorLog == 1)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取PLC数据", "板卡PLC:" + ip + "找不到设备类型" + dbname + "内部代码错误:" + e.Message + " " + e.StackTrace);
                    }
                }
            }


            if (arrReturn == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取PLC数据", "板卡PLC:" + ip + "找不到设备类型" + dbname);
                }

                int code;
                string message1;
                ErrorHandler.GetErrorContent(ErrorCode.GroupReadOverLength, out code, out message1);
                foreach (KeyValuePair<string, object> kvp in tagAdrListTagFormat)
                {
                    string TagName = kvp.Key;
                    TagFormat tagFormat = (TagFormat)kvp.Value;

                    tagFormat.TagValue = code.ToString();
                    tagFormat.Code = code;
                    tagFormat.IsOnLine = false;

                    // The library's error text is appended after the ErrorHandler message. When
                    // the failure came from an exception or from skipping the read, message is
                    // still empty and the text ends with the colon.
                    tagFormat.Message = message1 + ":" + message;

                    tagAdrListTagFormat.AddOrUpdate(TagName.ToString(), tagFormat, (key, oldValue) => tagFormat);
                }

                return false;
            }

            // The device type for this IP decides how BufferToCD_Siemens_Dispersed lays the buffer
            // out over the tags. The splitter's out message is not checked, so true is returned
            // once bytes arrive.
            string deviceType = IpSeekDeviceType(ip);
            BufferSplit.BufferToCD_Siemens_Dispersed(deviceType, arrReturn, ref tagAdrListTagFormat, out message);

            return true;
        }

        //读组法
        private bool ReadPLC(string dbName, string address, ushort nLength, out byte[] arrReturn, out ConcurrentDictionary<string, object> tagFormatList)
        {
            // Reads one contiguous block of nLength bytes at address from the PLC that serves
            // dbName. BufferToCD_Siemens splits it over that op group's tag dictionary, and the
            // raw bytes are also returned. When there is no connection, tagFormatList stays null
            // even though the tags are marked Offline. On a failed read it is set to the marked
            // dictionary.
            tagFormatList = null;
            arrReturn = null;

            string message = "";


            ConcurrentDictionary<string, object> Cache_OpQualityDataList = DriverCache[CacheType.Cache_OpQualityDataList];

            ConcurrentDictionary<string, object> OpList1 = (ConcurrentDictionary<string, object>)Cache_OpQualityDataList[dbName];

            // The group's address and length arrays are not used here. The single address and
            // nLength define the whole read.
            ConcurrentDictionary<string, object> tagAdrListTagFormat = (ConcurrentDictionary<string, object>)OpList1[CacheType.TagAdrListTagFormat];




            //整组进行读取
            SiemensS7Net plc = (SiemensS7Net)OpSeekConn(dbName);
            if (plc == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取PLC数据", "板卡PLC:" + dbName + "找不到设备库" + address + "读取长度" + nLength.ToString());
                }

                int code;
                string message1;
                ErrorHandler.GetErrorContent(ErrorCode.Offline, out code, out message1);

                // 组读取一次失败，还是按感应器模拟输出，显示在上层页面
                foreach (KeyValuePair<string, object> kvp in tagAdrListTagFormat)
                {
                    string TagName = kvp.Key;
                    TagFormat tagFormat = (TagFormat)kvp.Value;

                    tagFormat.TagValue = code.ToString();
                    tagFormat.Code = code;
                    tagFormat.Message = message1 == null ? "" : message1;
                    tagFormat.IsOnLine = false;

                    tagAdrListTagFormat.AddOrUpdate(TagName.ToString(), tagFormat, (key, oldValue) => tagFormat);
                }
                return false;
            }

            if (IsOnLinePLC(plc.IpAddress))
            {
                // Unlike the group read, this call has no try/catch, so a library exception
                // propagates to the caller.
                OperateResult<byte[]> value = plc.Read(address, nLength);
                message = value.Message;
                arrReturn = value.Content;
            }
            else
            {
                arrReturn = null;
            }


            if (arrReturn == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取PLC数据", "板卡PLC:" + dbName + "找不到设备库" + address + "读取长度" + nLength.ToString());
                }

                int code;
                string message1;
                ErrorHandler.GetErrorContent(ErrorCode.GroupReadOverLength, out code, out message1);

                // 组读取一次失败，还是按感应器模拟输出，显示在上层页面
                foreach (KeyValuePair<string, object> kvp in tagAdrListTagFormat)
                {
                    string TagName = kvp.Key;
                    TagFormat tagFormat = (TagFormat)kvp.Value;

                    tagFormat.TagValue = code.ToString();
                    tagFormat.Code = code;
                    tagFormat.IsOnLine = false;

                    tagFormat.Message = message1 + ":" + message;

                    tagAdrListTagFormat.AddOrUpdate(TagName.ToString(), tagFormat, (key, oldValue) => tagFormat);

                }

                // The marked dictionary is returned on failure, so callers can show each tag's
                // error even though false is returned.
                tagFormatList = tagAdrListTagFormat;

                return false;
            }

            // Device type is looked up by the connection's IP, the same way as in the dispersed
            // group read. Here the contiguous splitter BufferToCD_Siemens is used.
            string deviceType = IpSeekDeviceType(plc.IpAddress);
            string strMessage;
            BufferSplit.BufferToCD_Siemens(deviceType, arrReturn, ref tagAdrListTagFormat, out strMessage);
            tagFormatList = tagAdrListTagFormat;
            return true;

        }


        /// <summary>
        /// Raw block read with no tag handling. dbName is passed to the library as the address and
        /// nLength bytes are read. The result is true only when bytes arrive. No error codes are
        /// written anywhere, and a missing connection or offline PLC just returns false.
        /// </summary>
        private bool ReadPLC(string ip, string dbName, ushort nLength, out byte[] arrReturn)
        {
            arrReturn = null;

            SiemensS7Net plc = (SiemensS7Net)IpSeekConn(ip);
            if (plc == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取PLC数据", "板卡PLC:" + ip + "找不到设备库" + dbName + "读取长度" + nLength.ToString());
                }
                return false;
            }


            if (IsOnLinePLC(plc.IpAddress))
            {
                // The library's error message is dropped. A failure is visible only as null
                // content and the false return.
                OperateResult<byte[]> value = plc.Read(dbName, nLength);
                arrReturn = value.Content;
            }
            else
            {
                arrReturn = null;
            }


            if (arrReturn == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取PLC数据", "板卡PLC:" + ip + "找不到设备库" + dbName + "读取长度" + nLength.ToString());
                }
                return false;
            }

            return true;
        }

        //读取结果转换到标签
        private bool templatereadtag<T>(OperateResult<T> result, ref TagFormat tagformat)
        {
            // Copies a typed OperateResult into the tag. On failure, the SysRetuen code goes into
            // TagValue and Code, and the library's ToMessageShowString text becomes the Message.
            // On success, the content becomes TagValue and the NoError code and message are set.
            // The -5 initial value is always replaced, because GetErrorContent sets code through
            // out.
            int code = -5;
            string message = "";

            if (!result.IsSuccess)
            {
                ErrorHandler.GetErrorContent(ErrorCode.SysRetuen, out code, out message);
                tagformat.TagValue = code.ToString();
                tagformat.Code = code;
                tagformat.Message = result.ToMessageShowString();
                return false;
            }

            // byte[] content is stored as ASCII text, not as the array. Each byte becomes one
            // character, so a 4-byte read gives a 4-character string.
            if (result.Content is byte[])
            {
                tagformat.TagValue = Encoding.ASCII.GetString(result.Content as byte[]);
            }
            else
            {
                tagformat.TagValue = result.Content;
                // This check depends on DbName, not on the type ID. For any type whose tag has
                // DbName "DoubleArray", the content's string form is parsed with StringToDouble
                // and stored as JSON. For example, the values 1.5 and 2 are stored as the text
                // [1.5,2.0].
                if (tagformat.DbName == "DoubleArray")
                {
                    double[] values = StringToDouble(result.Content.ToString());
                    tagformat.TagValue = JsonConvert.SerializeObject(values);
                }
            }

            // The code set here is the one ReadTagObject checks against zero to decide whether to
            // log an alarm.
            ErrorHandler.GetErrorContent(ErrorCode.NoError, out code, out message);
            tagformat.Code = code;
            tagformat.Message = message == null ? "" : message;
            return true;
        }

    }
}
