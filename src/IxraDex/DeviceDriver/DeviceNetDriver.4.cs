using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using HslCommunication;
using HslCommunication.ModBus;
using HslCommunication.Profinet.Inovance;
using static OpcBasic.ExcelHelper;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : OpcBasic.DriverInterface
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Call_ReadQualityDataList_Qd(bool isSingleTagRead, string opName, out ConcurrentDictionary<string, object> value)
        {
            bool _machineReadValueFlag = false;
            value = null;
            // Simulation mode: the simulated reader fills value and the call always counts as a
            // successful read.
            if (QLSkP4e7g6 == 1)
            {
                ReadPLC_ByOp_SIM_Qd(opName, out value);
                _machineReadValueFlag = true;
            }
            else
            {
                string tmpIp = OpSeekIp(opName);
                string tmpStr = IpSeekDeviceType(tmpIp);
                // The device type is upper-cased before matching, so the case constants must be
                // upper-case. An unmatched type leaves value null and returns false.
                switch (tmpStr.ToUpper())
                {
                    // Six device types share one reader and pass isSingleTagRead on; the readers
                    // further down ignore that flag.
                    case Call_ReadQualityDataList_Qd_0:
                    case Call_ReadQualityDataList_Qd_1:
                    case Call_ReadQualityDataList_Qd_2:
                    case Call_ReadQualityDataList_Qd_3:
                    case Call_ReadQualityDataList_Qd_4:
                    case Call_ReadQualityDataList_Qd_5:
                        _machineReadValueFlag = Isc_Card_ReadQualityDataList_Qd(isSingleTagRead, opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_6:
                        _machineReadValueFlag = Odc_Card_ReadQualityDataList_Qd(isSingleTagRead, opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_7:
                        _machineReadValueFlag = Mkp_ReadQualityDataList_Qd(opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_8:
                        _machineReadValueFlag = Gnj_ReadQualityDataList_Qd(opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_9:
                        _machineReadValueFlag = Lywl_ReadQualityDataList_Qd(opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_10:
                        _machineReadValueFlag = Pnhy_ReadQualityDataList_Qd(opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_11:
                        _machineReadValueFlag = Sy_ReadQualityDataList_Qd(opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_12:
                    case Call_ReadQualityDataList_Qd_13:
                    case Call_ReadQualityDataList_Qd_14:
                        _machineReadValueFlag = Shc_ReadQualityDataList_Qd(opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_15:
                        _machineReadValueFlag = Hxy_ReadQualityDataList_Qd(opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_16:
                        _machineReadValueFlag = Ha_ReadQualityDataList_Qd(opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_17:
                    case Call_ReadQualityDataList_Qd_18:
                    case Call_ReadQualityDataList_Qd_19:
                        _machineReadValueFlag = Gzg_Card_ReadQualityDataList_Qd(opName, out value);
                        break;
                    case Call_ReadQualityDataList_Qd_20:
                        _machineReadValueFlag = Ieg_ReadQualityDataList_Qd(opName, out value);
                        break;
                }
            }
            return _machineReadValueFlag;
        }
        /// <summary>
        /// 读取数据列表(指定镜像读取参数列表)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Call_ReadIpDataList(bool isSingleTagRead, string ip, out ConcurrentDictionary<string, object> value)
        {
            bool _machineReadValueFlag = false;
            value = null;
            // Same simulation switch as the operation reader: the device is not contacted.
            if (QLSkP4e7g6 == 1)
            {
                ReadPLC_ByIp_SIM(ip, out value);
                _machineReadValueFlag = true;
            }
            else
            {
                string tmpStr = IpSeekDeviceType(ip);
                // Same device-type dispatch as by operation, keyed by IP; an unknown type returns
                // false with a null value.
                switch (tmpStr.ToUpper())
                {
                    case Call_ReadIpDataList_0:
                    case Call_ReadIpDataList_1:
                    case Call_ReadIpDataList_2:
                    case Call_ReadIpDataList_3:
                    case Call_ReadIpDataList_4:
                    case Call_ReadIpDataList_5:
                        _machineReadValueFlag = Official_card_ReadIpDataList(isSingleTagRead, ip, out value);
                        break;
                    case Call_ReadIpDataList_6:
                        _machineReadValueFlag = Official_card2_ReadIpDataList(isSingleTagRead, ip, out value);
                        break;
                    case Call_ReadIpDataList_7:
                        _machineReadValueFlag = Mkp_01_ReadIpDataList(ip, out value);
                        break;
                    case Call_ReadIpDataList_8:
                        _machineReadValueFlag = Gnj_01_ReadIpDataList(ip, out value);
                        break;
                    case Call_ReadIpDataList_9:
                        _machineReadValueFlag = Lywl_01_ReadIpDataList(ip, out value);
                        break;
                    case Call_ReadIpDataList_10:
                        _machineReadValueFlag = Pnhy_01_ReadIpDataList(ip, out value);
                        break;
                    case Call_ReadIpDataList_11:
                        _machineReadValueFlag = sy_Card_ReadIpDataList(ip, out value);
                        break;
                    case Call_ReadIpDataList_12:
                    case Call_ReadIpDataList_13:
                    case Call_ReadIpDataList_14:
                        _machineReadValueFlag = Shc_Card_ReadIpDataList(ip, out value);
                        break;
                    case Call_ReadIpDataList_15:
                        _machineReadValueFlag = Hxy_Card_ReadIpDataList(ip, out value);
                        break;
                    case Call_ReadIpDataList_16:
                        _machineReadValueFlag = Ha_Card_ReadIpDataList(ip, out value);
                        break;
                    case Call_ReadIpDataList_17:
                    case Call_ReadIpDataList_18:
                    case Call_ReadIpDataList_19:
                        _machineReadValueFlag = Gzg_Card_ReadIpDataList(ip, out value);
                        break;
                    case Call_ReadIpDataList_20:
                        _machineReadValueFlag = Ieg_Card_ReadIpDataList(ip, out value);
                        break;
                }
            }
            return _machineReadValueFlag;
        }
        /// <summary>
        /// bit写域方法通用(逻辑PLC码表)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Inovance_WriteBit(string tmpIp, string tmpWriteAdr, byte[] tmpValue)
        {
            bool _flag = false;
            //1.判断IP连接设备是否是存在
            ModbusTcpNet tmpConnSig = (ModbusTcpNet)IpSeekConn(tmpIp);
            // The connection is cast to ModbusTcpNet; a connection of another type throws
            // InvalidCastException instead of returning null.
            if (tmpConnSig == null) { return false; }
            //2.进行读写实操
            if (IsOnLinePLC(tmpIp))
            {
                // The write result from the library is not checked; true only means the device was
                // online when the write was sent.
                tmpConnSig.Write(tmpWriteAdr, tmpValue);
                _flag = true;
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
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Inovance_WriteTag(string tmpTagID, object tmpValue)
        {
            bool _flag = false;
            // Writes look the tag up in Cache_Tag by id; an unknown id only logs and returns
            // false.
            ConcurrentDictionary<string, object> _TagSeekList = DriverCache[OpcBasic.CacheType.Cache_Tag];
            if (_TagSeekList.ContainsKey(tmpTagID.ToString()))
            {
                OpcBasic.TagFormat tmpTag = (OpcBasic.TagFormat)_TagSeekList[tmpTagID.ToString()];
                InovanceTcpNet tmpConnSig = (InovanceTcpNet)TagIDSeekConn(tmpTagID);
                if (tmpConnSig == null) { return false; }
                if (IsOnLinePLC(tmpConnSig.IpAddress))
                {
                    string tmpAdr = tmpTag.TagDbAndStartAdrWrite;
                    int tmpType = tmpTag.TagTypeID;
                    switch (tmpType)
                    {
                        case (int)Tag_DataType_Enum.Coil:
                            bool tmpBool = false;
                            // The text form of the value is matched case-insensitively against the
                            // two true and two false spellings; any other value returns false
                            // without writing.
                            switch (tmpValue.ToString().ToLower())
                            {
                                case Inovance_WriteTag_0:
                                case Inovance_WriteTag_1:
                                    tmpBool = true;
                                    break;
                                case Inovance_WriteTag_2:
                                case Inovance_WriteTag_3:
                                    tmpBool = false;
                                    break;
                                default:
                                    // _flag is never set to true in this method, so callers get
                                    // false even after a successful write.
                                    return _flag;
                            }
                            tmpConnSig.Write(tmpAdr, tmpBool);
                            break;
                        case (int)Tag_DataType_Enum.String:
                            String StringConvert = System.Convert.ToString(tmpValue);
                            tmpConnSig.Write(tmpAdr, StringConvert);
                            break;
                        case (int)Tag_DataType_Enum.ULLLong:
                            // Convert.To* throws on values that do not parse or do not fit, for
                            // example 70000 for UShort; nothing here catches it.
                            ulong tmpUlong = System.Convert.ToUInt64(tmpValue);
                            tmpConnSig.Write(tmpAdr, tmpUlong);
                            break;
                        case (int)Tag_DataType_Enum.UShort:
                            ushort tmpUshört = System.Convert.ToUInt16(tmpValue);
                            tmpConnSig.Write(tmpAdr, tmpUshört);
                            break;
                        case (int)Tag_DataType_Enum.Double:
                            double tmpDouble = System.Convert.ToDouble(tmpValue);
                            tmpConnSig.Write(tmpAdr, tmpDouble);
                            break;
                        // Bool tags are neither written nor read by these methods; use Coil for
                        // bit tags.
                        case (int)Tag_DataType_Enum.Bool:
                            break;
                        case (int)Tag_DataType_Enum.Int_16:
                            short tmpShort = System.Convert.ToInt16(tmpValue);
                            tmpConnSig.Write(tmpAdr, tmpShort);
                            break;
                        case (int)Tag_DataType_Enum.Int:
                            int tmpInt = System.Convert.ToInt32(tmpValue);
                            tmpConnSig.Write(tmpAdr, tmpInt);
                            break;
                        case (int)Tag_DataType_Enum.Float:
                            float tmpFloat = System.Convert.ToSingle(tmpValue);
                            tmpConnSig.Write(tmpAdr, tmpFloat);
                            break;
                        case (int)Tag_DataType_Enum.ByteArray:
                            // ASCII encoding turns each non-ASCII character into '?', so the
                            // device receives one byte per character.
                            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(tmpValue.ToString());
                            tmpConnSig.Write(tmpAdr, bytes);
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
                MesMonitorLog.WriteLog(Enum_LogType.Write, "DeviceNetDriver_Log", "Inovance_WriteTag,TagID读取错误:" + tmpTagID);
            }
            return _flag;
        }
        /// <summary>
        /// 设备读域方法通用(返回值用,配方码表分组)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Inovance_ReadTag(string tmpTagID, out OpcBasic.TagFormat tmpValue)
        {
            bool _returnFlag = false;
            tmpValue = default(OpcBasic.TagFormat);
            ConcurrentDictionary<string, object> _TagSeekList = DriverCache[OpcBasic.CacheType.Cache_Tag];
            if (_TagSeekList.ContainsKey(tmpTagID.ToString()))
            {
                tmpValue = (OpcBasic.TagFormat)_TagSeekList[tmpTagID.ToString()];
                //默认默认tmpValue.Code返回系统连接错误值
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out int tmpCode, out string tmpMsg);
                tmpValue.TagValue = tmpCode.ToString();
                tmpValue.Code = tmpCode;
                tmpValue.Message = tmpMsg ?? "";

                //1.判断IP连接设备是否是存在
                InovanceTcpNet tmpConnSig = (InovanceTcpNet)TagIDSeekConn(tmpTagID);
                // No connection object for this tag: report Offline instead of Undefined so the
                // caller can tell a missing connection from a failed read.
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
                    // The read uses the write address field, not TagDbAndStartAdr; the alarm text
                    // below logs TagDbAndStartAdr, so the two fields can differ in the log.
                    string tmpAdr = tmpValue.TagDbAndStartAdrWrite;
                    int tmpType = tmpValue.TagTypeID;
                    switch (tmpType)
                    {
                        case (int)Tag_DataType_Enum.String:
                            // Length is cast to ushort, so a configured length above 65535 wraps
                            // around; the same holds for the ByteArray read.
                            _returnFlag = WriteStringResults(tmpConnSig.ReadString(tmpAdr, (ushort)tmpValue.Length), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.ULLLong:
                            _returnFlag = WriteStringResults(tmpConnSig.ReadUInt64(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.UShort:
                            _returnFlag = WriteStringResults(tmpConnSig.ReadUInt16(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.Double:
                            _returnFlag = WriteStringResults(tmpConnSig.ReadDouble(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.Bool:
                            break;
                        case (int)Tag_DataType_Enum.Int_16:
                            _returnFlag = WriteStringResults(tmpConnSig.ReadInt16(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.Int:
                            _returnFlag = WriteStringResults(tmpConnSig.ReadInt32(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.Float:
                            _returnFlag = WriteStringResults(tmpConnSig.ReadFloat(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.Coil:
                            _returnFlag = WriteStringResults(tmpConnSig.ReadCoil(tmpAdr), ref tmpValue);
                            break;
                        case (int)Tag_DataType_Enum.ByteArray:
                            _returnFlag = WriteStringResults(tmpConnSig.Read(tmpAdr, (ushort)tmpValue.Length), ref tmpValue);
                            break;
                    };
                    // Only reads that reached the device and returned a non-zero code are logged
                    // here; the offline branch returns false without a log line.
                    if (tmpValue.Code != 0)
                    {
                        string tmpLogMessage = Inovance_ReadTag_0 + tmpTagID.ToString() + Inovance_ReadTag_1 + tmpValue.TagDbAndStartAdr + Inovance_ReadTag_2+ tmpValue.Code.ToString() + Inovance_ReadTag_3;
                        tmpValue.Message = tmpLogMessage;
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DeviceNetDriver_Log", tmpLogMessage);
                    }
                }
                else
                {
                    _returnFlag = false;
                }
            }
            else
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DeviceNetDriver_Log", Inovance_ReadTag_4 + tmpTagID);
            }
            return _returnFlag;
        }
        /// <summary>
        /// 通用-读域方法->接收数据列表(配方码表分组)(返回采集数据)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Inovance_ActiveReportIpReadQualityDataList(string tmpOpName, out ConcurrentDictionary<string, object> cdPhyMagazine)
        {
            cdPhyMagazine = null;
            //===读取码表:工序分区的码表====================================================================
            ConcurrentDictionary<string, object> _CacheOpQualityDataList = DriverCache[OpcBasic.CacheType.Cache_OpQualityDataList];
            // The indexer throws KeyNotFoundException when the operation name is not in the table,
            // and this method has no try block, so the exception reaches the caller.
            ConcurrentDictionary<string, object> _TagIpList = (ConcurrentDictionary<string, object>)_CacheOpQualityDataList[tmpOpName];
            ConcurrentDictionary<string, object> cdCartonMagazine = (ConcurrentDictionary<string, object>)_TagIpList[OpcBasic.CacheType.TagAdrListTagFormat];
            //===读取地址块============================================================================
            ReadTagList_InovanceTcpNet(ref cdCartonMagazine, out string _errorMessage);
            //===发送数据====================================================================
            cdPhyMagazine = cdCartonMagazine;
            return true;
        }
        /// <summary>
        /// 通用-读域方法->接收数据列表(配方码表分组)(返回采集数据)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Gzg_Card_ReadQualityDataList_Qd(string tmpOpName, out ConcurrentDictionary<string, object> cdPhyMagazine)
        {
            cdPhyMagazine = null;
            //===读取码表:工序分区的码表====================================================================
            ConcurrentDictionary<string, object> _CacheOpQualityDataList = DriverCache[OpcBasic.CacheType.Cache_OpQualityDataList_Qd];
            ConcurrentDictionary<string, object> _TagIpList = (ConcurrentDictionary<string, object>)_CacheOpQualityDataList[tmpOpName];
            ConcurrentDictionary<string, object> cdCartonMagazine = (ConcurrentDictionary<string, object>)_TagIpList[OpcBasic.CacheType.TagAdrListTagFormat];
            //===读取地址块============================================================================
            ReadTagList_InovanceTcpNet(ref cdCartonMagazine, out string _errorMessage);
            //===发送数据======================================================================
            cdPhyMagazine = cdCartonMagazine;
            return true;
        }
        /// <summary>
        /// 通用-读域方法->接收数据列表(IP分组)(返回采集数据)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Gzg_Card_ReadIpDataList(string tmpIp, out ConcurrentDictionary<string, object> cdPhyMagazine)
        {
            ConcurrentDictionary<string, object> cdCarton = new ConcurrentDictionary<string, object>();
            cdPhyMagazine = null;
            //===读取码表:工序分区的码表====================================================================
            ConcurrentDictionary<string, object> _CacheOpQualityDataList = DriverCache[OpcBasic.CacheType.Cache_IpSeekList];
            ConcurrentDictionary<string, object> _TagIpList = (ConcurrentDictionary<string, object>)_CacheOpQualityDataList[tmpIp];
            ConcurrentDictionary<string, object> cdCartonMagazine = (ConcurrentDictionary<string, object>)_TagIpList[OpcBasic.CacheType.TagAdrListTagFormat];
            //===读取地址块============================================================================
            ReadTagList_InovanceTcpNet(ref cdCartonMagazine, out string _errorMessage);
            //===发送数据======================================================================
            cdPhyMagazine = cdCartonMagazine;
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Gzg_Card_ReadIpDataList_Single(string tmpIp, string tmpGroup, out ConcurrentDictionary<string, object> cdPhyMagazine)
        {
            cdPhyMagazine = null;
            // Unlike the other list readers, a missing IP or group key is caught here and reported
            // as false.
            try
            {
                //===读取码表:IP分组监控的码表====================================================================
                ConcurrentDictionary<string, object> _CacheIpGroupMonitorList = DriverCache[OpcBasic.CacheType.Cache_IpGroupMonitorList];
                ConcurrentDictionary<string, object> _GroupList = (ConcurrentDictionary<string, object>)_CacheIpGroupMonitorList[tmpIp];
                ConcurrentDictionary<string, object> _TagIpList = (ConcurrentDictionary<string, object>)_GroupList[tmpGroup];
                ConcurrentDictionary<string, object> cdCartonMagazine = (ConcurrentDictionary<string, object>)_TagIpList[OpcBasic.CacheType.TagAdrListTagFormat];
                //===读取地址块============================================================================
                ReadTagList_InovanceTcpNet(ref cdCartonMagazine, out string _errorMessage);
                //===发送数据======================================================================
                cdPhyMagazine = cdCartonMagazine;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 通用-读域方法->接收数据列表(配方码表分组)(返回采集数据)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReadTagList_InovanceTcpNet(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            ConcurrentDictionary<string, object> cdc = new ConcurrentDictionary<string, object>();
            try
            {
                foreach (var tag in cdPlcTag)
                {
                    string _tagNameID = tag.Key.ToString();
                    OpcBasic.TagFormat _tag = (OpcBasic.TagFormat)tag.Value;
                    // Each tag is re-read through Inovance_ReadTag by its key, so the key must
                    // also exist in the Cache_Tag table; if it does not, the returned TagFormat is
                    // default and the next line throws, which is caught below and turns the whole
                    // list result into null and false.
                    Inovance_ReadTag(_tagNameID, out OpcBasic.TagFormat tagreturnValue);
                    _tag.TagValue = tagreturnValue.TagValue;
                    _tag.Code = tagreturnValue.Code;
                    _tag.Message = tagreturnValue.Message;
                    // A tag counts as online only when the read left Code at zero; every failure
                    // path in Inovance_ReadTag leaves a non-zero code from ErrorHandler or from
                    // the library result.
                    _tag.IsOnLine = tagreturnValue.Code == 0 ? true : false;
                    cdc.TryAdd(tag.Key, _tag);
                }
                errorMessage = "";
                // The caller's dictionary is replaced with a fresh one instead of being updated in
                // place, so a partial read never leaves the caller's table half-updated; on an
                // exception the caller gets null, not the original table.
                cdPlcTag = cdc;
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.ToString();
                // After a failure the ref argument is null, so callers that pass a cached table by
                // ref must not store it back without a check.
                cdPlcTag = null;
                return false;
            }
        }

    }
}
