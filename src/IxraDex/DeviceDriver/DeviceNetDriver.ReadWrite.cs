/*
 * Sends reads and writes of PLC tags to the protocol handler that matches each device's type, and
 * refreshes cached tag lists. Each read or write entry point first rejects an empty key. It then
 * either uses the simulator when currentReadType is 1, or finds the ip, looks up its device type,
 * upper-cases it and switches to a handler. Cached tag lists are nested ConcurrentDictionary
 * objects taken from DriverCache by ip (and by group monitor name); their TagAdrListTagFormat
 * entry maps tag addresses to TagFormat objects, which ReadTagList_ModbusTcp refreshes. The
 * quality-data and ip-data readers are thin wrappers that pass a single-tag flag to shared
 * helpers.
 */
using OpcBasic;
using System;
using System.Collections.Concurrent;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        /// <summary>
        /// Walks DriverCache from Cache_IpSeekList to the ip entry to its TagAdrListTagFormat, then
        /// refreshes that list. There is no catch here, so a missing ip or key (the
        /// ConcurrentDictionary indexer throws KeyNotFoundException) or a failed cast reaches the
        /// caller.
        /// </summary>
        private bool IpSeekTagAdrList_CacheRead(string ip, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            bool result = false;
            cdPlcTag = null;
            string s;
            ConcurrentDictionary<string, object> _Cache_IpSeekList = DriverCache[CacheType.Cache_IpSeekList];
            //先從IP取得IpSeekList
            var _iplist = (ConcurrentDictionary<string, object>)_Cache_IpSeekList[ip];
            //再從IpSeekList取得TagAdrListWithTagFormat
            var _TagAdrListTagFormat = (ConcurrentDictionary<string, object>)_iplist[CacheType.TagAdrListTagFormat];
            // Because the list is passed by ref, only the local variable is replaced by the
            // rebuilt dictionary; the cache still points to the dictionary it held before. When
            // the reader fails, the local and so cdPlcTag become null and false is returned.
            result = ReadTagList_ModbusTcp(ref _TagAdrListTagFormat, out s);
            cdPlcTag = _TagAdrListTagFormat;
            return result;
        }
        /// <summary>
        /// Works like IpSeekTagAdrList_CacheRead with one more level, ip then group monitor name.
        /// Any lookup, cast or read exception is caught, so callers get false with cdPlcTag left
        /// null.
        /// </summary>
        private bool IpSeekGroupMonitorTagAdrList_CacheRead(string ip, string groupMonitorName, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;
            try
            {
                ConcurrentDictionary<string, object> _Cache_IpGroupMonitorList = DriverCache[CacheType.Cache_IpGroupMonitorList];
                //先從IP取得Cache_IpGroupMonitorList
                var _iplist = (ConcurrentDictionary<string, object>)_Cache_IpGroupMonitorList[ip];
                // The group monitor name must be a key inside the ip's entry; otherwise the
                // indexer throws and the catch below returns false.
                var _gmlist = (ConcurrentDictionary<string, object>)_iplist[groupMonitorName];
                //再從GmList取得TagAdrListTagFormat
                var _TagAdrListTagFormat = (ConcurrentDictionary<string, object>)_gmlist[CacheType.TagAdrListTagFormat];

                string errorMessage = "";
                // The refreshed dictionary and the reader's result are handed out; errorMessage is
                // not used here.
                bool readResult = ReadTagList_ModbusTcp(ref _TagAdrListTagFormat, out errorMessage);

                cdPlcTag = _TagAdrListTagFormat;
                return readResult;
            }
            catch (Exception ex) { return false; }
        }
        #region  讀取 PLC Tag 的最後一次狀態
        //--拉回快取資料--
        public bool ReadTagList_ModbusTcp(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // The refreshed entries go into a new dictionary rather than back into cdPlcTag while
            // it is being enumerated. The caller receives that new dictionary; its order is not
            // sorted.
            var returnTagFormatListNotSort = new ConcurrentDictionary<string, object>();
            try
            {
                foreach (var obj in cdPlcTag)
                {
                    var tagAdr = obj.Key.ToString();

                    // Every value must be a TagFormat. One value of any other type throws
                    // InvalidCastException, which ends the whole pass with null and false rather
                    // than skipping that entry.
                    TagFormat tagFormat = (TagFormat)obj.Value;

                    //--轉換資料格式，並寫入--
                    TagFormat tfWrite;
                    // The reader's bool result is ignored; status comes only from the Code,
                    // TagValue and Message copied out of tfWrite. IsOnLine is true only for Code
                    // 0, so Code 0 gives online and any other code, say 5, gives offline.
                    ReadTagValue_ModbusTcp(tagAdr, out tfWrite);
                    tagFormat.TagValue = tfWrite.TagValue;
                    tagFormat.Code = tfWrite.Code;
                    tagFormat.Message = tfWrite.Message;
                    tagFormat.IsOnLine = tfWrite.Code == 0;
                    //--回寫回TagList--
                    returnTagFormatListNotSort.TryAdd(obj.Key, tagFormat);
                }
                errorMessage = "";
                cdPlcTag = returnTagFormatListNotSort;
                return true;
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is returned, and cdPlcTag is set
                // to null so the caller cannot use a half-built list.
                errorMessage = ex.ToString();
                cdPlcTag = null;
                return false;
            }
        }
        public bool WritePLC_Bytes_Op(string opName, string startAddr, byte[] bytes)
        {
            // Only an empty name is rejected here, with false and no lookup.
            if (opName.Length < 1)
            {
                return false;
            }
            // Whatever OpSeekIp returns goes straight on; an empty ip is turned into false by
            // WritePLC_Bytes_Ip.
            var _ip = OpSeekIp(opName);
            //_ip 可能會有空值
            return WritePLC_Bytes_Ip(_ip, startAddr, bytes);
        }
        public bool WritePLC_Bytes_Ip(string ip, string startAddr, byte[] bytes)
        {
            bool _result = false;
            // An empty ip fails before the device type is looked up.
            if (ip.Length < 1)
            {
                _result = false;
                return _result;
            }
            else
            {
                if (currentReadType == 1)
                {
                    // Simulation accepts a byte write without storing it.
                    _result = true;
                }
                else
                {
                    var deviceType = IpSeekDeviceType(ip);
                    // The type text is upper-cased before matching, so the DriverText constants
                    // must be upper-case to be found. Types that are not listed fall to default,
                    // write nothing and return false.
                    switch (deviceType.ToUpper())
                    {
                        // All six SIEMENS_TCP device types share WriteTagByte; byte writes take
                        // the ip directly instead of resolving it from a tag id.
                        case DriverText.SIEMENS_TCP: _result = WriteTagByte(ip, startAddr, bytes); break;
                        case DriverText.SIEMENS_TCP_200: _result = WriteTagByte(ip, startAddr, bytes); break;
                        case DriverText.SIEMENS_TCP_300: _result = WriteTagByte(ip, startAddr, bytes); break;
                        case DriverText.SIEMENS_TCP_400: _result = WriteTagByte(ip, startAddr, bytes); break;
                        case DriverText.SIEMENS_TCP_1200: _result = WriteTagByte(ip, startAddr, bytes); break;
                        case DriverText.SIEMENS_TCP_1500: _result = WriteTagByte(ip, startAddr, bytes); break;
                        case DriverText.FINSNET: _result = WriteBytes_Fins(ip, startAddr, bytes); break;
                        case DriverText.FINSNET_CJ2M: _result = WriteTagData(ip, startAddr, bytes); break;
                        case DriverText.NFINS_FINSNET: _result = WriteBytesByIp(ip, startAddr, bytes); break;
                        case DriverText.NFINS_FINSUDP: _result = WriteTag_Fins(ip, startAddr, bytes); break;
                        case DriverText.HOSTLINK: _result = WriteHostLinkBytes(ip, startAddr, bytes); break;
                        case DriverText.MC: _result = WriteBytes_Melsec(ip, startAddr, bytes); break;
                        case DriverText.ModbusTcp: _result = WriteBytes_ModbusTcp(ip, startAddr, bytes); break;
                        // These four types have no byte writer, so _result stays false even though
                        // they match.
                        case DriverText.S7_MODBUSTCP: break;
                        case DriverText.OPCUA: break;
                        case DriverText.OPCUA_TCP: break;
                        case DriverText.OPCUA_HTTPS: break;
                        // The three INOVANCE_TCP types write their bytes through
                        // Inovance_WriteBit.
                        case DriverText.INOVANCE_TCP: _result = Inovance_WriteBit(ip, startAddr, bytes); break;
                        case DriverText.INOVANCE_TCP_AM: _result = Inovance_WriteBit(ip, startAddr, bytes); break;
                        case DriverText.INOVANCE_TCP_H: _result = Inovance_WriteBit(ip, startAddr, bytes); break;
                        case DriverText.KUKA_AVAR: _result = WriteEx_KukaAvarProxyNet(ip, startAddr, bytes); break;
                        default: break;
                    }
                }
            }

            return _result;
        }
        /// <summary>
        /// Writes one tag. When currentReadType is 1 the simulator takes the write; otherwise the
        /// handler is chosen by the device type of the tag's ip.
        /// </summary>
        public bool WritePLC(string tagID, object value)
        {
            bool _result = false;
            if (tagID.Length < 1)
            {
                _result = false;
                value = -1;
                return _result;
            }
            else
            {
                if (currentReadType == 1)
                {
                    // The simulator's outcome is not checked, so in simulation a non-empty tag id
                    // always reports success.
                    WritePLC_SIM(tagID, value);
                    _result = true;
                }
                else
                {
                    // The tag id is first resolved to its ip, and that ip's device type then picks
                    // the handler.
                    string ip = TagIDSeekIp(tagID);
                    var deviceType = IpSeekDeviceType(ip);
                    // The same upper-case matching applies here; an unknown type calls no handler
                    // and returns false.
                    switch (deviceType.ToUpper())
                    {
                        case DriverText.SIEMENS_TCP: _result = WriteTag(tagID, value); break;
                        case DriverText.SIEMENS_TCP_200: _result = WriteTag(tagID, value); break;
                        case DriverText.SIEMENS_TCP_300: _result = WriteTag(tagID, value); break;
                        case DriverText.SIEMENS_TCP_400: _result = WriteTag(tagID, value); break;
                        case DriverText.SIEMENS_TCP_1200: _result = WriteTag(tagID, value); break;
                        case DriverText.SIEMENS_TCP_1500: _result = WriteTag(tagID, value); break;
                        case DriverText.FINSNET: _result = WriteTag_Fins(tagID, value); break;
                        case DriverText.FINSNET_CJ2M: _result = WriteTagData(tagID, value); break;
                        case DriverText.NFINS_FINSNET: _result = WriteTagByID(tagID, value); break;
                        case DriverText.NFINS_FINSUDP: _result = WriteTag_Fins2(tagID, value); break;
                        case DriverText.HOSTLINK: _result = WriteHostLinkTag(tagID, value); break;
                        case DriverText.MC: _result = WriteTag_Melsec(tagID, value); break;
                        case DriverText.ModbusTcp: _result = WriteTagValue_ModbusTcp(tagID, value); break;
                        // S7_MODBUSTCP tags are written through the web API handler, although the
                        // byte path above does nothing for this type.
                        case DriverText.S7_MODBUSTCP: _result = WriteTagValue_WebApi(tagID, value); break;
                        // All three OPCUA types share WriteOpcUaTag.
                        case DriverText.OPCUA: _result = WriteOpcUaTag(tagID, value); break;
                        case DriverText.OPCUA_TCP: _result = WriteOpcUaTag(tagID, value); break;
                        case DriverText.OPCUA_HTTPS: _result = WriteOpcUaTag(tagID, value); break;
                        case DriverText.INOVANCE_TCP: _result = Inovance_WriteTag(tagID, value); break;
                        case DriverText.INOVANCE_TCP_AM: _result = Inovance_WriteTag(tagID, value); break;
                        case DriverText.INOVANCE_TCP_H: _result = Inovance_WriteTag(tagID, value); break;
                        case DriverText.KUKA_AVAR: _result = WriteTag_KUKA(tagID, value); break;
                        default: break;
                    }
                }
            }

            return _result;
        }

        /// <summary>
        /// The value is taken from the TagFormat that ReadPLC_TF fills. ReadPLC_TF starts tf_r as a
        /// new TagFormat, so for an empty id or an unmatched device type tagValue becomes that
        /// fresh object's TagValue and not DefaultTagValue. The bool result tells whether the read
        /// succeeded.
        /// </summary>
        public bool ReadPLC(string tagID, out object tagValue)
        {
            tagValue = DriverText.DefaultTagValue;
            bool r;
            TagFormat rr;
            r = ReadPLC_TF(tagID, out rr);
            tagValue = rr.TagValue;
            return r;
        }
        public bool ReadPLC_TF(string tagID, out TagFormat tf_r)
        {
            bool _result = false;
            // tf_r is assigned before any branch, so the empty-id and unmatched-type paths still
            // hand back a TagFormat with default fields.
            tf_r = new TagFormat();
            if (tagID.Length < 1)
            {
                _result = false;
                tf_r = new TagFormat();
                return _result;
            }
            else
            {
                if (currentReadType == 1)
                {
                    // Unlike the write path, the simulator's own result is returned here.
                    _result = ReadPLC_SIM(tagID, out tf_r);
                }
                else
                {
                    // Same ip and device-type resolution as WritePLC; the handler fills tf_r and
                    // supplies the result.
                    string ip = TagIDSeekIp(tagID);
                    var deviceType = IpSeekDeviceType(ip);
                    switch (deviceType.ToUpper())
                    {
                        case DriverText.SIEMENS_TCP: _result = ReadTagObject(tagID, out tf_r); break;
                        case DriverText.SIEMENS_TCP_200: _result = ReadTagObject(tagID, out tf_r); break;
                        case DriverText.SIEMENS_TCP_300: _result = ReadTagObject(tagID, out tf_r); break;
                        case DriverText.SIEMENS_TCP_400: _result = ReadTagObject(tagID, out tf_r); break;
                        case DriverText.SIEMENS_TCP_1200: _result = ReadTagObject(tagID, out tf_r); break;
                        case DriverText.SIEMENS_TCP_1500: _result = ReadTagObject(tagID, out tf_r); break;
                        case DriverText.FINSNET: _result = ReadTag_Fins(tagID, out tf_r); break;
                        case DriverText.FINSNET_CJ2M: _result = ReadTagData_Omron(tagID, out tf_r); break;
                        case DriverText.NFINS_FINSNET: _result = ReadTagByID(tagID, out tf_r); break;
                        case DriverText.NFINS_FINSUDP: _result = ReadTag_Fins3(tagID, out tf_r); break;
                        case DriverText.HOSTLINK: _result = ReadHostLinkTag(tagID, out tf_r); break;
                        case DriverText.MC: _result = ReadTagData(tagID, out tf_r); break;
                        case DriverText.ModbusTcp: _result = ReadTagValue_ModbusTcp(tagID, out tf_r); break;
                        case DriverText.S7_MODBUSTCP: _result = ReadTagValue_WebApi(tagID, out tf_r); break;
                        // All three OPCUA types read through ReadSingleTag_NoNeed_AddTag.
                        case DriverText.OPCUA: _result = ReadSingleTag_NoNeed_AddTag(tagID, out tf_r); break;
                        case DriverText.OPCUA_TCP: _result = ReadSingleTag_NoNeed_AddTag(tagID, out tf_r); break;
                        case DriverText.OPCUA_HTTPS: _result = ReadSingleTag_NoNeed_AddTag(tagID, out tf_r); break;
                        case DriverText.INOVANCE_TCP: _result = Inovance_ReadTag(tagID, out tf_r); break;
                        case DriverText.INOVANCE_TCP_AM: _result = Inovance_ReadTag(tagID, out tf_r); break;
                        case DriverText.INOVANCE_TCP_H: _result = Inovance_ReadTag(tagID, out tf_r); break;
                        case DriverText.KUKA_AVAR: _result = GetVar_KukaAvarProxyNet(tagID, out tf_r); break;
                        // An unmatched type leaves _result false and tf_r as the fresh TagFormat
                        // from above.
                        default: break;
                    }
                }
            }
            return _result;
        }
        #endregion
        #region  量測資料讀取部分
        #region  依Op名稱讀取
        /// <summary>
        /// The plain variant passes false to Call_ReadQualityDataList, and the _SingleTag variant
        /// passes true with the same op name.
        /// </summary>
        public bool ReadQualityDataList(string opName, out ConcurrentDictionary<string, object> value)
        {
            return Call_ReadQualityDataList(false, opName, out value);
        }
        public bool ReadQualityDataList_SingleTag(string opName, out ConcurrentDictionary<string, object> value)
        {
            return Call_ReadQualityDataList(true, opName, out value);
        }
        /// <summary>
        /// Same pairing for the Qd helper: false for the plain call, true for _SingleTag.
        /// </summary>
        public bool ReadQualityDataList_Qd(string opName, out ConcurrentDictionary<string, object> value)
        {
            return Call_ReadQualityDataList_Qd(false, opName, out value);
        }
        public bool ReadQualityDataList_Qd_SingleTag(string opName, out ConcurrentDictionary<string, object> value)
        {
            return Call_ReadQualityDataList_Qd(true, opName, out value);
        }
        #endregion
        #region  依Ip名稱讀取
        /// <summary>
        /// The ip-based readers follow the same pattern, passing false or true to
        /// Call_ReadIpDataList.
        /// </summary>
        public bool ReadIpDataList(string ip, out ConcurrentDictionary<string, object> value)
        {
            return Call_ReadIpDataList(false, ip, out value);
        }
        public bool ReadIpDataList_SingleTag(string ip, out ConcurrentDictionary<string, object> value)
        {
            return Call_ReadIpDataList(true, ip, out value);
        }
        #endregion
        #endregion
    }
}
