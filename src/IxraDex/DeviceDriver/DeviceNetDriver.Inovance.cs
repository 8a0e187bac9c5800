/*
 * Reads and writes tag values on Inovance PLCs over HslCommunication, and routes list reads for an
 * operation or an IP to the read routine that matches the device type. The two public Call_
 * methods are the entry points: they either take a simulation path or look up the device type and
 * dispatch. For the INOVANCE_TCP types, the list readers pull a tag dictionary out of DriverCache
 * by operation name, IP or IP plus group. They hand it to ReadTagList_InovanceTcpNet, which calls
 * Inovance_ReadTag once per tag and builds a new dictionary of results. The writers look up the
 * tag definition or connection, check that the PLC is online, and write the converted value.
 */
using System;
using System.Collections.Concurrent;
using HslCommunication.ModBus;
using HslCommunication.Profinet.Inovance;
using OpcBasic;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        /// <summary>
        /// Returns true only when the chosen reader reports success. Value stays null when no case
        /// matches the device type, and also when the simulation call leaves it so.
        /// </summary>
        public bool Call_ReadQualityDataList_Qd(bool isSingleTagRead, string opName, out ConcurrentDictionary<string, object> value)
        {
            bool _machineReadValueFlag = false;
            value = null;
            // A read type of 1 selects the simulation reader. Its result is not checked, so the
            // flag is set to true whatever it produced.
            if (currentReadType == 1)
            {
                ReadPLC_ByOp_SIM_Qd(opName, out value);
                _machineReadValueFlag = true;
            }
            else
            {
                // Resolves the operation name to an IP first, then the IP to a device type string.
                // The type is upper-cased before the switch, so "inovance_tcp" would match the
                // same case as its upper-case form if the constants are upper-case.
                string tmpIp = OpSeekIp(opName);
                string tmpStr = IpSeekDeviceType(tmpIp);
                switch (tmpStr.ToUpper())
                {
                    case DriverText.SIEMENS_TCP:
                    case DriverText.SIEMENS_TCP_200:
                    case DriverText.SIEMENS_TCP_300:
                    case DriverText.SIEMENS_TCP_400:
                    case DriverText.SIEMENS_TCP_1200:
                    case DriverText.SIEMENS_TCP_1500:
                        _machineReadValueFlag = ReadOpList_Qd(isSingleTagRead, opName, out value);
                        break;
                    case DriverText.FINSNET:
                        _machineReadValueFlag = ReadOpQualityDataQd_Fins(opName, out value);
                        break;
                    case DriverText.FINSNET_CJ2M:
                        _machineReadValueFlag = ReadOpQualityTagGroupQd_Omron(isSingleTagRead, opName, out value);
                        break;
                    case DriverText.NFINS_FINSNET:
                        _machineReadValueFlag = ReadOpQualityData_Qd(opName, out value);
                        break;
                    case DriverText.NFINS_FINSUDP:
                        _machineReadValueFlag = ReadTagList_OpQualityDataListQd(opName, out value);
                        break;
                    case DriverText.HOSTLINK:
                        _machineReadValueFlag = ReadOpQualityDataQd(opName, out value);
                        break;
                    case DriverText.MC:
                        _machineReadValueFlag = ReadOpQualityTagGroupQd(opName, out value);
                        break;
                    case DriverText.ModbusTcp:
                        _machineReadValueFlag = ReadQualityDataQd_ModbusTcp(opName, out value);
                        break;
                    case DriverText.S7_MODBUSTCP:
                        _machineReadValueFlag = ReadQualityDataQd_WebApi(opName, out value);
                        break;
                    case DriverText.OPCUA:
                    case DriverText.OPCUA_TCP:
                    case DriverText.OPCUA_HTTPS:
                        _machineReadValueFlag = ReadAllPlcTags_Qd(opName, out value);
                        break;
                    // All three Inovance variants share one reader, which reads the operation's
                    // quality-data tag table from the _Qd cache.
                    case DriverText.INOVANCE_TCP:
                    case DriverText.INOVANCE_TCP_AM:
                    case DriverText.INOVANCE_TCP_H:
                        _machineReadValueFlag = Gzg_Card_ReadQualityDataList_Qd(opName, out value);
                        break;
                    case DriverText.KUKA_AVAR:
                        _machineReadValueFlag = ReadPLC_WithCache_OpQualityDataList_Qd(opName, out value);
                        break;
                }
            }
            // Any device type that matches no case falls through the switch and leaves the flag
            // false.
            return _machineReadValueFlag;
        }
        /// <summary>
        /// 读取数据列表(指定镜像读取参数列表)
        /// </summary>
        public bool Call_ReadIpDataList(bool isSingleTagRead, string ip, out ConcurrentDictionary<string, object> value)
        {
            // Same dispatch as the operation-based reader, but keyed directly by IP, so no
            // operation-to-IP lookup is made.
            bool _machineReadValueFlag = false;
            value = null;
            if (currentReadType == 1)
            {
                // Simulation path; the flag is forced to true without checking what the simulated
                // read returned.
                ReadPLC_ByIp_SIM(ip, out value);
                _machineReadValueFlag = true;
            }
            else
            {
                // Unlike the operation reader, the device type is looked up from the given IP as
                // it stands.
                string tmpStr = IpSeekDeviceType(ip);
                switch (tmpStr.ToUpper())
                {
                    case DriverText.SIEMENS_TCP:
                    case DriverText.SIEMENS_TCP_200:
                    case DriverText.SIEMENS_TCP_300:
                    case DriverText.SIEMENS_TCP_400:
                    case DriverText.SIEMENS_TCP_1200:
                    case DriverText.SIEMENS_TCP_1500:
                        _machineReadValueFlag = ReadIpSeekList(isSingleTagRead, ip, out value);
                        break;
                    case DriverText.FINSNET:
                        _machineReadValueFlag = ReadIpTagList_Fins(ip, out value);
                        break;
                    case DriverText.FINSNET_CJ2M:
                        _machineReadValueFlag = ReadPlcIpTag_Omron(isSingleTagRead, ip, out value);
                        break;
                    case DriverText.NFINS_FINSNET:
                        _machineReadValueFlag = ReadTagListByIp(ip, out value);
                        break;
                    case DriverText.NFINS_FINSUDP:
                        _machineReadValueFlag = ReadTagList_IpSeekList(ip, out value);
                        break;
                    case DriverText.HOSTLINK:
                        _machineReadValueFlag = ReadIpMonitor(ip, out value);
                        break;
                    case DriverText.MC:
                        _machineReadValueFlag = ReadPlcIpTag(ip, out value);
                        break;
                    case DriverText.ModbusTcp:
                        _machineReadValueFlag = IpSeekTagAdrList_CacheRead(ip, out value);
                        break;
                    case DriverText.S7_MODBUSTCP:
                        _machineReadValueFlag = ReadStationData_WebApi(ip, out value);
                        break;
                    case DriverText.OPCUA:
                    case DriverText.OPCUA_TCP:
                    case DriverText.OPCUA_HTTPS:
                        _machineReadValueFlag = GetPlugInTagList(ip, out value);
                        break;
                    case DriverText.INOVANCE_TCP:
                    case DriverText.INOVANCE_TCP_AM:
                    case DriverText.INOVANCE_TCP_H:
                        // For Inovance devices, reads every tag listed for this IP in the IP
                        // seek-list cache.
                        _machineReadValueFlag = Gzg_Card_ReadIpDataList(ip, out value);
                        break;
                    case DriverText.KUKA_AVAR:
                        _machineReadValueFlag = ReadPLC_WithCache_IpSeekConn(ip, out value);
                        break;
                }
            }
            return _machineReadValueFlag;
        }
        /// <summary>
        /// bit写域方法通用(逻辑PLC码表)
        /// </summary>
        private bool Inovance_WriteBit(string tmpIp, string tmpWriteAdr, byte[] tmpValue)
        {
            // Returns false both when no connection is registered for the IP and when the PLC is
            // not online; the write is attempted only after both checks pass.
            bool _flag = false;
            //1.判断IP连接设备是否是存在
            ModbusTcpNet tmpConnSig = (ModbusTcpNet)IpSeekConn(tmpIp);
            if (tmpConnSig == null) { return false; }
            //2.进行读写实操
            if (IsOnLinePLC(tmpIp))
            {
                // The raw bytes go to the address unchanged. The result is the library's
                // IsSuccess, so a failed write gives false rather than an exception.
                _flag = tmpConnSig.Write(tmpWriteAdr, tmpValue).IsSuccess;
            }
            else
            {
                _flag = false;
            }
            return _flag;
        }
        /// <summary>
        /// Tag值写域方法通用(逻辑PLC码表)
        /// </summary>
        private bool Inovance_WriteTag(string tmpTagID, object tmpValue)
        {
            // The tag definition comes from the tag cache, and the connection is looked up from
            // the tag ID, not from an IP. If the tag ID is absent, only a log entry is written and
            // false is returned.
            bool _flag = false;
            ConcurrentDictionary<string, object> _TagSeekList = DriverCache[CacheType.Cache_Tag];
            if (_TagSeekList.ContainsKey(tmpTagID.ToString()))
            {
                TagFormat tmpTag = (TagFormat)_TagSeekList[tmpTagID.ToString()];
                // The connection object is cast to InovanceTcpNet. A null lookup result returns
                // false before the online check.
                InovanceTcpNet tmpConnSig = (InovanceTcpNet)TagIDSeekConn(tmpTagID);
                if (tmpConnSig == null) { return false; }
                if (IsOnLinePLC(tmpConnSig.IpAddress))
                {
                    // Writes always go to the tag's write address, and the conversion is chosen by
                    // the tag's numeric type ID.
                    string tmpAdr = tmpTag.TagDbAndStartAdrWrite;
                    int tmpType = tmpTag.TagTypeID;
                    switch (tmpType)
                    {
                        case (int)Tag_DataType_Enum.Coil:
                            bool tmpBool = false;
                            // The value is compared as lower-cased text. For example, "TRUE" or 1
                            // becomes "true" or "1" and writes true, while "yes" hits the default
                            // case and returns false without writing anything.
                            switch (tmpValue.ToString().ToLower())
                            {
                                case "true":
                                case "1":
                                    tmpBool = true;
                                    break;
                                case "false":
                                case "0":
                                    tmpBool = false;
                                    break;
                                default:
                                    return _flag;
                            }
                            _flag = tmpConnSig.Write(tmpAdr, tmpBool).IsSuccess;
                            break;
                        // The Convert calls in these cases throw on text that cannot be parsed or
                        // on numbers out of range. For example, 70000 in the UShort case
                        // overflows, and nothing here catches it.
                        case (int)Tag_DataType_Enum.String:
                            String StringConvert = Convert.ToString(tmpValue);
                            _flag = tmpConnSig.Write(tmpAdr, StringConvert).IsSuccess;
                            break;
                        case (int)Tag_DataType_Enum.ULLLong:
                            ulong tmpUlong = Convert.ToUInt64(tmpValue);
                            _flag = tmpConnSig.Write(tmpAdr, tmpUlong).IsSuccess;
                            break;
                        case (int)Tag_DataType_Enum.UShort:
                            ushort tmpUshört = Convert.ToUInt16(tmpValue);
                            _flag = tmpConnSig.Write(tmpAdr, tmpUshört).IsSuccess;
                            break;
                        case (int)Tag_DataType_Enum.Double:
                            double tmpDouble = Convert.ToDouble(tmpValue);
                            _flag = tmpConnSig.Write(tmpAdr, tmpDouble).IsSuccess;
                            break;
                        case (int)Tag_DataType_Enum.Bool:
                            break;
                        case (int)Tag_DataType_Enum.Int_16:
                            short tmpShort = Convert.ToInt16(tmpValue);
                            _flag = tmpConnSig.Write(tmpAdr, tmpShort).IsSuccess;
                            break;
                        case (int)Tag_DataType_Enum.Int:
                            int tmpInt = Convert.ToInt32(tmpValue);
                            _flag = tmpConnSig.Write(tmpAdr, tmpInt).IsSuccess;
                            break;
                        case (int)Tag_DataType_Enum.Float:
                            float tmpFloat = Convert.ToSingle(tmpValue);
                            _flag = tmpConnSig.Write(tmpAdr, tmpFloat).IsSuccess;
                            break;
                        // The value's text is encoded one byte per character with ASCII. For
                        // example, "AB" is written as the two bytes 0x41 0x42.
                        case (int)Tag_DataType_Enum.ByteArray:
                            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(tmpValue.ToString());
                            _flag = tmpConnSig.Write(tmpAdr, bytes).IsSuccess;
                            break;
                    };
                }
                else
                {
                    _flag = false;
                }
            }
            else
            {
                // Reached only when the tag ID is not in the tag cache; the method then returns
                // false.
                MesMonitorLog.WriteLog(Enum_LogType.Write, "DeviceNetDriver_Log", "Inovance_WriteTag,TagID读取错误:" + tmpTagID);
            }
            return _flag;
        }
        /// <summary>
        /// 设备读域方法通用(返回值用,配方码表分组)
        /// </summary>
        private bool Inovance_ReadTag(string tmpTagID, out TagFormat tmpValue)
        {
            // Returns whether the typed read succeeded. The read value, code and message come back
            // in tmpValue, and they are filled in even on failure whenever the tag exists in the
            // cache.
            bool _returnFlag = false;
            // If the tag ID is not in the cache, tmpValue stays at default(TagFormat) and the
            // method returns false after logging.
            tmpValue = default(TagFormat);
            ConcurrentDictionary<string, object> _TagSeekList = DriverCache[CacheType.Cache_Tag];
            if (_TagSeekList.ContainsKey(tmpTagID.ToString()))
            {
                tmpValue = (TagFormat)_TagSeekList[tmpTagID.ToString()];
                //默认默认tmpValue.Code返回系统连接错误值
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out int tmpCode, out string tmpMsg);
                // Pre-fills the result with the Undefined error code and message. Any path that
                // does not overwrite them, such as an offline PLC, reports that code.
                tmpValue.TagValue = tmpCode.ToString();
                tmpValue.Code = tmpCode;
                tmpValue.Message = tmpMsg ?? "";

                //1.判断IP连接设备是否是存在
                InovanceTcpNet tmpConnSig = (InovanceTcpNet)TagIDSeekConn(tmpTagID);
                // A missing connection overwrites the Undefined code with the Offline code, so
                // callers can tell "no connection registered" apart from other failures.
                if (tmpConnSig == null)
                {
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out int tmpOffCode, out string tmpOffMsg);
                    tmpValue.TagValue = tmpOffCode.ToString();
                    tmpValue.Code = tmpOffCode;
                    tmpValue.Message = tmpOffMsg ?? "";
                    return false;
                }
                //2.进行读写实操
                if (IsOnLinePLC(tmpConnSig.IpAddress))
                {
                    // Reads use the same write address field that Inovance_WriteTag writes to, and
                    // the type ID picks the typed library read.
                    string tmpAdr = tmpValue.TagDbAndStartAdrWrite;
                    int tmpType = tmpValue.TagTypeID;
                    switch (tmpType)
                    {
                        case (int)Tag_DataType_Enum.String:
                            // For String and ByteArray tags, the tag's Length is cast to ushort
                            // and passed as the read length.
                            _returnFlag = templatereadtag(tmpConnSig.ReadString(tmpAdr, (ushort)tmpValue.Length), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.ULLLong:
                            _returnFlag = templatereadtag(tmpConnSig.ReadUInt64(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.UShort:
                            _returnFlag = templatereadtag(tmpConnSig.ReadUInt16(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.Double:
                            _returnFlag = templatereadtag(tmpConnSig.ReadDouble(tmpAdr), ref tmpValue);
                            break;
                        // A Bool type ID performs no read here, so the flag stays false and the
                        // pre-filled Undefined code remains.
                        case (int)Tag_DataType_Enum.Bool:
                            break;
                        case (int)Tag_DataType_Enum.Int_16:
                            _returnFlag = templatereadtag(tmpConnSig.ReadInt16(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.Int:
                            _returnFlag = templatereadtag(tmpConnSig.ReadInt32(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.Float:
                            _returnFlag = templatereadtag(tmpConnSig.ReadFloat(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.Coil:
                            _returnFlag = templatereadtag(tmpConnSig.ReadCoil(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.ByteArray:
                            _returnFlag = templatereadtag(tmpConnSig.Read(tmpAdr, (ushort)tmpValue.Length), ref tmpValue);
                            break;
                    };
                    // Any non-zero code, including the pre-filled one, replaces Message with a
                    // text built from the tag ID, read address and code, and logs it as an alarm.
                    if (tmpValue.Code != 0)
                    {
                        string tmpLogMessage = "IP[" + tmpTagID.ToString() + "] ADR[" + tmpValue.TagDbAndStartAdr + "] CODE[" + tmpValue.Code.ToString() + "]";
                        tmpValue.Message = tmpLogMessage;
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DeviceNetDriver_Log", tmpLogMessage);
                    }
                }
                else
                {
                    // When the PLC is not online, no read is made and the pre-filled Undefined
                    // code and message are kept.
                    _returnFlag = false;
                }
            }
            else
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DeviceNetDriver_Log", "标签缓存中 无此TagID的定义 Can't Find TagID " + tmpTagID);
            }
            return _returnFlag;
        }
        /// <summary>
        /// 通用-读域方法->接收数据列表(配方码表分组)(返回采集数据)
        /// </summary>
        private bool Inovance_ActiveReportIpReadQualityDataList(string tmpOpName, out ConcurrentDictionary<string, object> cdPhyMagazine)
        {
            // Reads the tag table stored for an operation name in the operation quality-data
            // cache. The indexers throw KeyNotFoundException if the operation or its
            // TagAdrListTagFormat entry is missing, and that exception is not caught here.
            cdPhyMagazine = null;
            //===读取码表:工序分区的码表====================================================================
            ConcurrentDictionary<string, object> _CacheOpQualityDataList = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> _TagIpList = (ConcurrentDictionary<string, object>)_CacheOpQualityDataList[tmpOpName];
            ConcurrentDictionary<string, object> cdCartonMagazine = (ConcurrentDictionary<string, object>)_TagIpList[CacheType.TagAdrListTagFormat];
            //===读取地址块============================================================================
            bool readResult = ReadTagList_InovanceTcpNet(ref cdCartonMagazine, out string _errorMessage);
            //===发送数据====================================================================
            cdPhyMagazine = cdCartonMagazine;
            // cdPhyMagazine is therefore null exactly when readResult is false.
            return readResult;
        }
        /// <summary>
        /// 通用-读域方法->接收数据列表(配方码表分组)(返回采集数据)
        /// </summary>
        private bool Gzg_Card_ReadQualityDataList_Qd(string tmpOpName, out ConcurrentDictionary<string, object> cdPhyMagazine)
        {
            // Same flow as Inovance_ActiveReportIpReadQualityDataList, except the table comes from
            // the _Qd quality-data cache keyed by operation name. This is the method the operation
            // dispatcher calls for Inovance devices.
            cdPhyMagazine = null;
            //===读取码表:工序分区的码表====================================================================
            ConcurrentDictionary<string, object> _CacheOpQualityDataList = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
            ConcurrentDictionary<string, object> _TagIpList = (ConcurrentDictionary<string, object>)_CacheOpQualityDataList[tmpOpName];
            ConcurrentDictionary<string, object> cdCartonMagazine = (ConcurrentDictionary<string, object>)_TagIpList[CacheType.TagAdrListTagFormat];
            //===读取地址块============================================================================
            bool readResult = ReadTagList_InovanceTcpNet(ref cdCartonMagazine, out string _errorMessage);
            //===发送数据======================================================================
            cdPhyMagazine = cdCartonMagazine;
            return readResult;
        }
        /// <summary>
        /// 通用-读域方法->接收数据列表(IP分组)(返回采集数据)
        /// </summary>
        private bool Gzg_Card_ReadIpDataList(string tmpIp, out ConcurrentDictionary<string, object> cdPhyMagazine)
        {
            ConcurrentDictionary<string, object> cdCarton = new ConcurrentDictionary<string, object>();
            cdPhyMagazine = null;
            //===读取码表:工序分区的码表====================================================================
            ConcurrentDictionary<string, object> _CacheOpQualityDataList = DriverCache[CacheType.Cache_IpSeekList];
            ConcurrentDictionary<string, object> _TagIpList = (ConcurrentDictionary<string, object>)_CacheOpQualityDataList[tmpIp];
            ConcurrentDictionary<string, object> cdCartonMagazine = (ConcurrentDictionary<string, object>)_TagIpList[CacheType.TagAdrListTagFormat];
            //===读取地址块============================================================================
            bool readResult = ReadTagList_InovanceTcpNet(ref cdCartonMagazine, out string _errorMessage);
            //===发送数据======================================================================
            cdPhyMagazine = cdCartonMagazine;
            // Returns true when the loop completed, even if individual tags failed; per-tag status
            // is in each tag's Code and IsOnLine.
            return readResult;
        }
        /// <summary>
        /// Reads one monitor group of one IP, looking up the IP and then the group name in the IP
        /// group monitor cache.
        /// </summary>
        private bool Gzg_Card_ReadIpDataList_Single(string tmpIp, string tmpGroup, out ConcurrentDictionary<string, object> cdPhyMagazine)
        {
            cdPhyMagazine = null;
            // Unlike the other list readers, any missing key or cast failure is caught here and
            // turned into a false return with a null result.
            try
            {
                //===读取码表:IP分组监控的码表====================================================================
                ConcurrentDictionary<string, object> _CacheIpGroupMonitorList = DriverCache[CacheType.Cache_IpGroupMonitorList];
                ConcurrentDictionary<string, object> _GroupList = (ConcurrentDictionary<string, object>)_CacheIpGroupMonitorList[tmpIp];
                ConcurrentDictionary<string, object> _TagIpList = (ConcurrentDictionary<string, object>)_GroupList[tmpGroup];
                ConcurrentDictionary<string, object> cdCartonMagazine = (ConcurrentDictionary<string, object>)_TagIpList[CacheType.TagAdrListTagFormat];
                //===读取地址块============================================================================
                bool readResult = ReadTagList_InovanceTcpNet(ref cdCartonMagazine, out string _errorMessage);
                //===发送数据======================================================================
                cdPhyMagazine = cdCartonMagazine;
                return readResult;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 通用-读域方法->接收数据列表(配方码表分组)(返回采集数据)
        /// </summary>
        public bool ReadTagList_InovanceTcpNet(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // Builds a new dictionary rather than editing cdPlcTag in place, and swaps it into the
            // ref argument only after every tag has been read.
            ConcurrentDictionary<string, object> cdc = new ConcurrentDictionary<string, object>();
            try
            {
                // Tags are read one at a time, each with its own connection lookup and online
                // check inside Inovance_ReadTag, so a large table means many separate round trips.
                foreach (var tag in cdPlcTag)
                {
                    string _tagNameID = tag.Key.ToString();
                    TagFormat _tag = (TagFormat)tag.Value;
                    // The boolean result of each single read is ignored; success is judged
                    // afterwards from the returned Code.
                    Inovance_ReadTag(_tagNameID, out TagFormat tagreturnValue);
                    _tag.TagValue = tagreturnValue.TagValue;
                    _tag.Code = tagreturnValue.Code;
                    _tag.Message = tagreturnValue.Message;
                    // A tag counts as online only when its read code is 0. For example, a tag left
                    // with the pre-filled Undefined or Offline code is stored with IsOnLine false.
                    _tag.IsOnLine = tagreturnValue.Code == 0;
                    cdc.TryAdd(tag.Key, _tag);
                }
                errorMessage = "";
                // Returns true once every entry has been processed, regardless of how many
                // individual reads failed.
                cdPlcTag = cdc;
                return true;
            }
            catch (Exception e)
            {
                // Any exception during the loop discards the partial results: the ref argument
                // becomes null and the full exception text is returned in errorMessage.
                errorMessage = e.ToString();
                cdPlcTag = null;
                return false;
            }
        }

    }
}
