/*
 * Reads and writes device tag values over two transports: an HTTP gateway reached through
 * InterfaceCall, and direct Modbus TCP connections from HslCommunication. The single-tag methods
 * look a tag up by name in DriverCache's Cache_Tag and work on its TagFormat. The WebApi ones wrap
 * it in a one-entry dictionary for ReadTagList_WebApi or WriteTagList_WebApi. The Modbus ones
 * switch on TagTypeID to a typed ModbusTcpNet call. The group readers take a prepared tag
 * dictionary from one of the DriverCache lists (quality data by key, station by ip, monitor group
 * by ip and group), pass it to a list reader and return whatever dictionary that reader leaves.
 * Results come back on each TagFormat's TagValue, Code and Message. A Code of 0 is success, and
 * the single-tag WebApi methods and the Modbus readers log any other code as an alarm.
 */
#region 引用命名空间
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using HslCommunication.ModBus;
using OpcBasic;

#endregion
namespace IxraDex.DeviceDriver
{
    #region  驱动类
    public partial class DeviceNetDriver : DriverInterface
    {
        #region 写TAG点数值
        /// <summary>
        /// Writes one tag through the gateway. It returns true only when the tag is in Cache_Tag,
        /// WriteTagList_WebApi returns true and the tag's Code ends up 0. An unknown tag is logged
        /// and returns false with no request sent. ToString is called on both tagName and tagValue,
        /// so neither may be null.
        /// </summary>
        private bool WriteTagValue_WebApi(string tagName, object tagValue)
        {
            bool result = false;
            // Cache_Tag maps tag names to TagFormat entries, and every single-tag method in this
            // class looks the tag up there first.
            ConcurrentDictionary<string, object> cdTag = DriverCache[CacheType.Cache_Tag];
            if (cdTag.ContainsKey(tagName.ToString()))
            {
                TagFormat tf = (TagFormat)cdTag[tagName.ToString()];
                // The value is sent as its string form, e.g. the int 5 becomes "5".
                // WriteTagList_WebApi reads TagValue again when it builds the signal.
                tf.TagValue = tagValue.ToString();
                // A one-entry dictionary lets the single write reuse the list method. The key must
                // be the tag name so that the response's tag_id can be matched back to it.
                ConcurrentDictionary<string, object> cdWrite = new ConcurrentDictionary<string, object>();
                cdWrite.TryAdd(tagName, tf);
                string errorMessage;
                // A failed gateway call returns false; a device code other than 0 fails the write too.
                result = WriteTagList_WebApi(ref cdWrite, out errorMessage);
                // The answer's code and message are on the copy in cdWrite.
                if (result && cdWrite.TryGetValue(tagName, out object written)) tf = (TagFormat)written;
                // When the gateway call itself failed, tf keeps whatever Code it had before the
                // write. result is already false then, but the alarm below is logged only if that
                // earlier code is nonzero.
                if (tf.Code != 0)
                {
                    result = false;
                    // The combined text overwrites tf.Message, so Message then holds the tag name,
                    // the address, the code and the device's own message in one string.
                    string message = "Tag name=" + tagName.ToString() + ",DbAndStartAdr=" + tf.TagDbAndStartAdr + ",Device Code=" + tf.Code.ToString() + ",Device Message=" + tf.Message; tf.Message = message;
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Siemens", message);
                }
            }
            else
            {
                // An unknown tag is logged under the Write type rather than as an alarm, and
                // result stays false.
                MesMonitorLog.WriteLog(Enum_LogType.Write, "Siemens", "Device Value Write Fail,Tag name" + tagName);
            }
            return result;
        }
        #endregion
        #region 读TAG点数值
        /// <summary>
        /// Reads one tag through the gateway into tagFormat. It returns true only when the tag
        /// exists in Cache_Tag and its Code is 0 after the read. For an unknown tag, tagFormat is a
        /// new, empty TagFormat and false is returned.
        /// </summary>
        private bool ReadTagValue_WebApi(string tagName, out TagFormat tagFormat)
        {
            bool result = false;
            tagFormat = new TagFormat();
            ConcurrentDictionary<string, object> cdTag = DriverCache[CacheType.Cache_Tag];
            if (cdTag.ContainsKey(tagName.ToString()))
            {
                tagFormat = (TagFormat)cdTag[tagName.ToString()];
                int code; string content;
                // Preloading the Undefined code means a read that never updates this tag still
                // ends with that code rather than an earlier one. TagValue holds the code's number
                // as text.
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out code, out content); tagFormat.TagValue = code.ToString();
                // A null content from ErrorHandler is stored as an empty string, so Message is
                // never left null.
                tagFormat.Code = code; tagFormat.Message = content == null ? "" : content;
                ConcurrentDictionary<string, object> cdRead = new ConcurrentDictionary<string, object>();
                cdRead.TryAdd(tagName, tagFormat);
                string errorMessage;
                ReadTagList_WebApi(ref cdRead, out errorMessage);
                // ReadTagList_WebApi replaces cdRead with a dictionary built from the response. If
                // the response omits this tag, or the read failed and cdRead is null, the tag keeps
                // the Undefined or Offline code set on it.
                if (cdRead != null && cdRead.TryGetValue(tagName, out object readTag)) tagFormat = (TagFormat)readTag;
                // The list read's return value is not used. Success rests only on this Code being
                // 0, whether it came from the device, from the Offline path or from the preload
                // above.
                if (tagFormat.Code != 0)
                {
                    result = false;
                    // The alarm text also replaces tagFormat.Message, so the caller receives the
                    // full description through the out parameter.
                    string message =
                        "Tag name=" + tagName.ToString() + ",DbAndStartAdr=" + tagFormat.TagDbAndStartAdr + ",Device Code=" +
                        tagFormat.Code.ToString() + ",Device Message=" + tagFormat.Message; tagFormat.Message = message;
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Siemens", message);
                }
                else { result = true; }
            }
            else
            {
                // Nothing is read for a tag missing from Cache_Tag. tagFormat stays the empty
                // instance created above.
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Siemens", "Read PLC Value EX,Tag name=" + tagName);
            }
            return result;
        }
        /// <summary>
        /// 读取质量数据
        /// </summary>
        private bool ReadQualityData_WebApi(string key, out ConcurrentDictionary<string, object> cdResult)
        {
            // key must exist in Cache_OpQualityDataList, and its entry must hold a
            // TagAdrListTagFormat dictionary. Otherwise the ConcurrentDictionary indexer throws
            // KeyNotFoundException, or the cast throws, and nothing here catches it.
            cdResult = null;
            ConcurrentDictionary<string, object> cdList = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> cdItem = (ConcurrentDictionary<string, object>)cdList[key];
            ConcurrentDictionary<string, object> cdTags = (ConcurrentDictionary<string, object>)cdItem[
                CacheType.TagAdrListTagFormat];
            string errorMessage;
            // Passing the local by ref replaces only cdTags. The dictionary stored in cdItem
            // remains the same object, so the cached list is never swapped for the response-built
            // one.
            bool readResult = ReadTagList_WebApi(ref cdTags, out errorMessage);
            // cdTags now refers to whatever ReadTagList_WebApi left: the response-built
            // dictionary, the original on an offline failure, or null after an unexpected error.
            // The list read's result is returned.
            cdResult = cdTags;
            return readResult;
        }
        /// <summary>
        /// 读取质量数据
        /// </summary>
        private bool ReadQualityDataQd_WebApi(string key, out ConcurrentDictionary<string, object> cdResult)
        {
            // Same as ReadQualityData_WebApi, but reads the list kept under
            // Cache_OpQualityDataList_Qd. A missing key throws to the caller.
            cdResult = null;
            ConcurrentDictionary<string, object> cdList = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
            ConcurrentDictionary<string, object> cdItem = (ConcurrentDictionary<string, object>)cdList[key];
            ConcurrentDictionary<string, object> cdTags = (ConcurrentDictionary<string, object>)cdItem[
                CacheType.TagAdrListTagFormat];
            string errorMessage;
            bool readResult = ReadTagList_WebApi(ref cdTags, out errorMessage);
            // cdResult can be null when the list read hit an unexpected error, so callers must
            // check it as well as the return value.
            cdResult = cdTags;
            return readResult;
        }
        /// <summary>
        /// 读取站口全部数据
        /// </summary>
        private bool ReadStationData_WebApi(string ip, out ConcurrentDictionary<string, object> cdResult)
        {
            // Looks the station up by ip in Cache_IpSeekList. The lookups are not guarded, so an
            // ip that is not a key there throws to the caller.
            cdResult = null;
            ConcurrentDictionary<string, object> cdList = DriverCache[CacheType.Cache_IpSeekList];
            ConcurrentDictionary<string, object> cdItem = (ConcurrentDictionary<string, object>)cdList[ip];
            ConcurrentDictionary<string, object> cdTags = (ConcurrentDictionary<string, object>)cdItem[
                CacheType.TagAdrListTagFormat];
            string errorMessage;
            // All of the station's tags go out in one request, to the ip that ReadTagList_WebApi
            // resolves from one of them.
            bool readResult = ReadTagList_WebApi(ref cdTags, out errorMessage);
            cdResult = cdTags;
            return readResult;
        }
        /// <summary>
        /// 读取监控点全部数据
        /// </summary>
        private bool ReadMonitorGroupData_WebApi(string ip, string group, out ConcurrentDictionary<string, object> cdResult)
        {
            // Unlike the other group readers, this one catches lookup failures. An unknown ip or
            // group, or an entry of the wrong type, returns false with cdResult left null.
            cdResult = null;
            try
            {
                ConcurrentDictionary<string, object> cdList = DriverCache[CacheType.Cache_IpGroupMonitorList];
                ConcurrentDictionary<string, object> cdIp = (ConcurrentDictionary<string, object>)cdList[ip];
                // The lookup has two levels: cdList is keyed by ip, and each ip entry is keyed by
                // group name.
                ConcurrentDictionary<string, object> cdGroup = (ConcurrentDictionary<string, object>)cdIp[group];
                ConcurrentDictionary<string, object> cdTags = (ConcurrentDictionary<string, object>)cdGroup[
                    CacheType.TagAdrListTagFormat];
                string errorMessage;
                bool readResult = ReadTagList_WebApi(ref cdTags, out errorMessage);
                cdResult = cdTags;
                return readResult;
            }
            catch (Exception)
            {
                // The exception is dropped without logging. ReadTagList_WebApi catches and logs
                // its own errors, so what reaches here comes from the lookups.
                return false;
            }
        }
        #region WEBAPI读
        /// <summary>
        /// 读取WebApi版TAG点所有数据
        /// </summary>
        /// <param name="cdPlcTag">TAG点</param>
        /// <param name="errorMessage">返回信息</param>
        /// <returns></returns>
        public bool ReadTagList_WebApi(ref ConcurrentDictionary<string, object> cdPlcTag,
            out string errorMessage)
        {
            // This dictionary is filled from the response and handed back through cdPlcTag on
            // success. Tags the response leaves out are therefore missing from what the caller
            // gets back.
            ConcurrentDictionary<string, object> cdPlcTagTemp = new ConcurrentDictionary<string, object>();
            try
            {
                // tag_idFirst is overwritten on each pass, so after the loop it holds the last key
                // enumerated. The ip comes from that one tag, and every tag in the list is sent to
                // it.
                string tag_idFirst = "";
                List<Signal> signalList = new List<Signal>();
                foreach (var kp1 in cdPlcTag)
                {
                    string tag_id = kp1.Key.ToString();
                    tag_idFirst = tag_id;
                    TagFormat tf = (TagFormat)kp1.Value;
                    // Each signal carries the tag's type id and name, length, DB name and start
                    // address. On a read tag_value and tag_bit are always "0"; the device's value
                    // comes back in the response.
                    var signal = new Signal
                    {
                        tag_id = tag_id,
                        tag_type_id = tf.TagTypeID.ToString(),
                        tag_type_name = tf.TagType,
                        tag_long = tf.Length.ToString(),
                        tag_cmd = "2001",
                        tag_db_name = tf.DbName,
                        tag_addr = tf.StartAdr,
                        tag_bit = "0",
                        tag_value = "0",
                        //获得返回参数
                        code = "0",
                        message = "2001"
                    };
                    signalList.Add(signal);
                }
                // With an empty cdPlcTag the loop never runs. The ip lookup then gets an empty
                // string, and the request goes out with Count "0".
                string ip = TagIDSeekIp(tag_idFirst);
                // A fresh uppercase GUID gives each request its own ReqCode. Count is the signal
                // count as text, e.g. three tags give "3".
                msgRequest req = new msgRequest()
                {
                    ReqCode = Guid.NewGuid().ToString().ToUpper(),
                    ControllerCode = "CTL-01",
                    Count = signalList.Count.ToString(),
                    SignalList = signalList
                };
                msgResponse res = null;
                try
                {
                    // Only this call's exceptions are treated as offline. Errors in handling the
                    // response fall to the outer catch.
                    res = InterfaceCall.RequestPost_Read(ip, req);
                }
                catch (Exception iex)
                {
                    int code;
                    string str;
                    // Every tag in the list gets the Offline code as both Code and TagValue,
                    // IsOnLine false, and a message naming the ip and the exception. Callers
                    // therefore see the failure on each tag.
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out code, out str);
                    foreach (var kp1 in cdPlcTag)
                    {
                        string tagIDProperty_First = kp1.Key;
                        TagFormat tf = (TagFormat)kp1.Value;
                        tf.TagValue = code.ToString();
                        tf.Code = code;
                        tf.Message = "WebApi Fail：ip=" + ip + "; Info：" + iex.Message;
                        tf.IsOnLine = false;
                        // AddOrUpdate writes tf back under the same key while the dictionary is
                        // being enumerated, which ConcurrentDictionary's enumerator allows.
                        // cdPlcTag itself is not replaced on this path.
                        cdPlcTag.AddOrUpdate(tagIDProperty_First.ToString(), tf,
                            (key, oldValue) => tf);
                    }
                    errorMessage = "WebApi Fail：ip=" + ip + "; Info：" + iex.Message;
                    // Returns false, but the caller keeps its original dictionary with the tags
                    // updated. The outer catch instead sets it to null.
                    return false;
                }
                // If the call returned a null res, this line throws NullReferenceException, which
                // ends in the outer catch.
                errorMessage = res.Message;
                foreach (var signal in res.SignalList)
                {
                    string tagId = signal.tag_id;
                    // A tag_id that was not in the request throws KeyNotFoundException here. The
                    // whole read then ends in the outer catch with cdPlcTag null.
                    TagFormat tf = (TagFormat)cdPlcTag[tagId];
                    tf.TagValue = signal.tag_value;
                    // The code must be an integer string: "0" gives 0, a null code also gives 0,
                    // and a non-numeric code throws FormatException into the outer catch.
                    tf.Code = Convert.ToInt32(signal.code);
                    tf.Message = signal.message;
                    // Only a code of exactly "0" sets IsOnLine to true. Any other code, null
                    // included, leaves IsOnLine as it was.
                    if (signal.code == "0")
                    {
                        tf.IsOnLine = true;
                    }
                    // If the response repeats a tag_id, TryAdd keeps the first entry.
                    cdPlcTagTemp.TryAdd(tagId, tf);
                }
                cdPlcTag = cdPlcTagTemp;
                // True means the exchange worked, not that every tag was read. Each tag's Code
                // shows that.
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                // After an unexpected error cdPlcTag is null, so any caller using the ref result
                // must check for null before enumerating it.
                cdPlcTag = null;
                MesMonitorLog.WriteLog(Enum_LogType.Read, "Siemens", "ReadTagList_WebApi Fail,Info:" + ex.Message);
                return false;
            }
        }
        #endregion
        #region WEBAPI写
        /// <summary>
        /// 写入TAG点所有值
        /// </summary>
        /// <param name="cdPlcTag">TAG点</param>
        /// <param name="errorMessage">返回信息</param>
        /// <returns></returns>
        public bool WriteTagList_WebApi(ref ConcurrentDictionary<string, object> cdPlcTag,
                out string errorMessage)
        {
            // Uses the same request shape, ip resolution and tag_id matching as
            // ReadTagList_WebApi. Only the tags in the response end up in the returned dictionary.
            ConcurrentDictionary<string, object> cdPlcTagTemp = new ConcurrentDictionary<string, object>();
            try
            {
                string tag_idFirst = "";
                List<Signal> signalList = new List<Signal>();
                foreach (var kp1 in cdPlcTag)
                {
                    string tag_id = kp1.Key.ToString();
                    // As in the read, this ends up as the last key enumerated, and the ip for the
                    // whole write comes from that tag.
                    tag_idFirst = tag_id;
                    TagFormat tf = (TagFormat)kp1.Value;
                    var signal = new Signal
                    {
                        tag_id = tag_id,
                        tag_type_id = tf.TagTypeID.ToString(),
                        tag_type_name = tf.TagType,
                        tag_long = tf.Length.ToString(),
                        tag_cmd = "2001",
                        tag_db_name = tf.DbName,
                        tag_addr = tf.StartAdr,
                        tag_bit = "0",
                        tag_value = tf.TagValue.ToString(),
                        //获得返回参数
                        code = "0",
                        message = "2001"
                    };
                    signalList.Add(signal);
                }
                string ip = TagIDSeekIp(tag_idFirst);
                msgRequest req = new msgRequest()
                {
                    ReqCode = Guid.NewGuid().ToString().ToUpper(),
                    ControllerCode = "CTL-01",
                    Count = signalList.Count.ToString(),
                    SignalList = signalList
                };
                msgResponse res = null;
                try
                {
                    // If this call fails, only errorMessage is set and false is returned. Unlike
                    // the read path, the tags' Code and Message are left as they were and cdPlcTag
                    // keeps its original object.
                    res = InterfaceCall.RequestPost_Write(ip, req);
                }
                catch (Exception iex)
                {
                    errorMessage = "WebApi Fail：ip=" + ip + "; Info：" + iex.Message;
                    return false;
                }
                errorMessage = res.Message;
                foreach (var signal in res.SignalList)
                {
                    string tagId = signal.tag_id;
                    // Only Code and Message are taken from the reply. TagValue and IsOnLine stay
                    // as they were, and an unknown tag_id or non-numeric code ends in the outer
                    // catch.
                    TagFormat tf = (TagFormat)cdPlcTag[tagId];
                    tf.Code = Convert.ToInt32(signal.code);
                    tf.Message = signal.message;
                    cdPlcTagTemp.TryAdd(tagId, tf);
                }
                cdPlcTag = cdPlcTagTemp;
                // Returns true even when some tags came back with nonzero codes.
                // WriteTagValue_WebApi checks the code itself.
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                // As in the read, a failure while building the request or handling the reply
                // leaves cdPlcTag null for the caller.
                cdPlcTag = null;
                MesMonitorLog.WriteLog(Enum_LogType.Read, "Siemens", "WriteTagList_WebApi Fail,Info:" + ex.Message);
                return false;
            }
        }
        #endregion
        #region ModbusTcp写
        /// <summary>
        /// Writes raw bytes to one Modbus TCP device found by device id. It returns false without
        /// writing when IpSeekConn gives no connection or IsOnLinePLC reports the device offline.
        /// Otherwise the result is the IsSuccess of the HslCommunication write.
        /// </summary>
        private bool WriteBytes_ModbusTcp(string arg_device_id, string address, byte[] value)
        {
            bool bol = false;
            // The direct cast throws InvalidCastException if the stored connection is not a
            // ModbusTcpNet. A null passes through the cast and is handled below.
            var device = (ModbusTcpNet)IpSeekConn(arg_device_id);
            if (device == null)
            {
                return false;
            }
            else
            {
                // The online check takes the device id here, whereas the tag methods below pass
                // the connection's IpAddress.
                if (IsOnLinePLC(arg_device_id))
                {
                    bol = device.Write(address, value).IsSuccess;
                }
                else
                {
                    bol = false;
                }
            }
            return bol;
        }
        /// <summary>
        /// Writes one cached tag over Modbus TCP, converting Tag_Value to the type that TagTypeID
        /// selects. Exceptions from the Convert calls (FormatException, OverflowException,
        /// InvalidCastException) are not caught and reach the caller. A null Tag_Name throws at the
        /// cache lookup.
        /// </summary>
        private bool WriteTagValue_ModbusTcp(string Tag_Name, object Tag_Value)
        {
            bool bol = false;
            ConcurrentDictionary<string, object> cdTag = DriverCache[CacheType.Cache_Tag];
            if (cdTag.ContainsKey(Tag_Name.ToString()))
            {
                TagFormat tagInfo = (TagFormat)cdTag[Tag_Name.ToString()];
                //获得可以进行读写操作的实例
                ModbusTcpNet tag_device = (ModbusTcpNet)TagIDSeekConn(Tag_Name);
                if (tag_device == null)
                {
                    return false;
                }
                //获得PLC状态
                if (IsOnLinePLC(tag_device.IpAddress))
                {
                    // Writes go to TagDbAndStartAdrWrite, not TagDbAndStartAdr.
                    string address = tagInfo.TagDbAndStartAdrWrite.ToString();
                    switch (tagInfo.TagTypeID)
                    {
                        case (int)EnumTagTypeID.BOOL: //bool
                            bool v_1;
                            // The match ignores case: "True", "TRUE" and "1" give true, while
                            // "false" and "0" give false. Anything else, e.g. "yes" or "2",
                            // returns false with nothing written.
                            switch (Tag_Value.ToString().ToLower())
                            {
                                case "false":
                                case "0":
                                    v_1 = false; break;
                                case "true":
                                case "1":
                                    v_1 = true; break;
                                default:
                                    return bol;
                            }
                            bol = tag_device.Write(address, v_1).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.BYTE: //int8
                            // BYTE and type 16 have no write, so they leave bol false.
                            break;
                        case (int)EnumTagTypeID.UINT16: //uint16
                            // Convert.ToUInt16 accepts 0..65535, so 70000 throws
                            // OverflowException. A double such as 2.5 is rounded to even, giving
                            // 2.
                            ushort v_3 = Convert.ToUInt16(Tag_Value);
                            bol = tag_device.Write(address, v_3).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.DOUBLE: //double
                            // A string value is parsed with the current culture's number format.
                            double v_4 = Convert.ToDouble(Tag_Value);
                            bol = tag_device.Write(address, v_4).IsSuccess;
                            break;
                        case 16: //int64
                            break;
                        case (int)EnumTagTypeID.INT16: //int16
                            short v_2 = Convert.ToInt16(Tag_Value);
                            bol = tag_device.Write(address, v_2).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.INT32: //int32
                            // A fractional value is rounded to even, e.g. 3.5 gives 4 and 2.5
                            // gives 2.
                            int v_6 = Convert.ToInt32(Tag_Value);
                            bol = tag_device.Write(address, v_6).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.FLOAT: //float
                            float v_7 = Convert.ToSingle(Tag_Value);
                            bol = tag_device.Write(address, v_7).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.STRING: //string
                            string v_5 = Convert.ToString(Tag_Value);
                            bol = tag_device.Write(address, v_5).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.UINT64: //uint64
                            ulong v_8 = Convert.ToUInt64(Tag_Value);
                            bol = tag_device.Write(address, v_8).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.BYTES: //byte[]
                            // Characters outside ASCII become '?' in the bytes, and "AB" writes
                            // 0x41 0x42. The byte count follows the string, not the tag's Length.
                            byte[] v_9 = System.Text.Encoding.ASCII.GetBytes(Tag_Value.ToString());
                            bol = tag_device.Write(address, v_9).IsSuccess;
                            break;
                    }
                    // A TagTypeID with no case writes nothing and returns false.
                }
                else
                {
                    bol = false;
                }
            }
            else
            {
                // As in the WebApi write, an unknown tag is logged under the Write type and
                // returns false.
                MesMonitorLog.WriteLog(Enum_LogType.Write, "Siemens", "Device Value Write Fail,Tag name" + Tag_Name);
            }
            return bol;
        }
        #endregion
        #region ModbusTcp读Tag数据
        /// <summary>
        /// Reads one cached tag from its Modbus TCP device into tagFormat. It returns
        /// templatereadtag's result for the tag's type, or false when the tag, its connection or
        /// the PLC is unavailable.
        /// </summary>
        private bool ReadTagValue_ModbusTcp(string tagName, out TagFormat tagFormat)
        {
            bool result = false;
            tagFormat = new TagFormat();
            ConcurrentDictionary<string, object> cdTag = DriverCache[CacheType.Cache_Tag];
            if (cdTag.ContainsKey(tagName.ToString()))
            {
                tagFormat = (TagFormat)cdTag[tagName.ToString()];
                int code; string content;
                // The Undefined code is preloaded so that a path which never reads, such as an
                // unhandled type, leaves a failure code on the tag.
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out code, out content); tagFormat.TagValue = code.ToString();
                tagFormat.Code = code; tagFormat.Message = content == null ? "" : content;
                //获得可以进行读写操作的实例
                ModbusTcpNet device = (ModbusTcpNet)TagIDSeekConn(tagName);
                if (device == null)
                {
                    // With no connection, the tag gets the Offline code and IsOnLine false. It
                    // returns without an alarm.
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out code, out content); tagFormat.TagValue = code.ToString();
                    tagFormat.Code = code; tagFormat.Message = content == null ? "" : content; tagFormat.IsOnLine = false;
                    return false;
                }
                //获得PLC状态
                if (IsOnLinePLC(device.IpAddress))
                {
                    // Reads use TagDbAndStartAdrWrite, the same address the write method uses.
                    // ReadTagValueDirect_ModbusTcp reads TagDbAndStartAdr instead.
                    string address = tagFormat.TagDbAndStartAdrWrite;
                    switch (tagFormat.TagTypeID)
                    {
                        case (int)EnumTagTypeID.BOOL:
                            // templatereadtag receives the HslCommunication read result and
                            // updates tagFormat by ref, and its return value becomes result.
                            result = templatereadtag(device.ReadBool(address), ref tagFormat);
                            break;
                        case (int)EnumTagTypeID.BYTE: //int8
                            // BYTE and type 16 are not read. result stays false, and the Code
                            // check below sees the Undefined code.
                            break;
                        case (int)EnumTagTypeID.UINT16://uint16   
                            result = templatereadtag(device.ReadUInt16(address), ref tagFormat);
                            break;
                        case (int)EnumTagTypeID.DOUBLE://double
                            result = templatereadtag(device.ReadDouble(address), ref tagFormat); 
                            break;
                        case 16://int64
                            break;
                        case (int)EnumTagTypeID.INT16://int16   
                            result = templatereadtag(device.ReadInt16(address), ref tagFormat);
                            break;
                        case (int)EnumTagTypeID.INT32://int32 
                            result = templatereadtag(device.ReadInt32(address), ref tagFormat);
                            break;
                        case (int)EnumTagTypeID.FLOAT://float  
                            result = templatereadtag(device.ReadFloat(address), ref tagFormat);
                            break;
                        case (int)EnumTagTypeID.STRING://string     
                            // STRING and BYTES pass the tag's Length, cast to ushort, as the
                            // length argument of the read.
                            result = templatereadtag(device.ReadString(address, (ushort)tagFormat.Length), ref tagFormat);
                            break;
                        case (int)EnumTagTypeID.UINT64:    //uint64
                            result = templatereadtag(device.ReadUInt64(address), ref tagFormat);
                            break;
                        case (int)EnumTagTypeID.BYTES: //byte[]  
                            result = templatereadtag(device.Read(address, (ushort)tagFormat.Length), ref tagFormat);
                            break;
                    }
                    // Only nonzero codes are logged, and the alarm text replaces Message as in the
                    // WebApi reader.
                    if (tagFormat.Code != 0)
                    {
                        string str = "Tag name=" + tagName.ToString() + ",DbAndStartAdr=" + tagFormat.TagDbAndStartAdr + ",Device Code=" +
                                     tagFormat.Code.ToString() + ",Device Message=" + tagFormat.Message; tagFormat.Message = str;
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Siemens", str);
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Siemens", "Read PLC Value EX,Tag name=" + tagName);
            }
            return result;
        }
        #endregion  
        #region ModbusTcp读Tag数据
        /// <summary>
        /// Same as ReadTagValue_ModbusTcp but with no IsOnLinePLC check, so the read is tried
        /// whenever a connection exists. It also reads TagDbAndStartAdr rather than the write
        /// address.
        /// </summary>
        private bool ReadTagValueDirect_ModbusTcp(string tagName, out TagFormat tagFormat)
        {
            bool result = false;
            tagFormat = new TagFormat();
            ConcurrentDictionary<string, object> cdTag = DriverCache[CacheType.Cache_Tag];
            if (cdTag.ContainsKey(tagName.ToString()))
            {
                tagFormat = (TagFormat)cdTag[tagName.ToString()];
                int code; string content;
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out code, out content); tagFormat.TagValue = code.ToString();
                tagFormat.Code = code; tagFormat.Message = content == null ? "" : content;
                //获得可以进行读写操作的实例
                ModbusTcpNet device = (ModbusTcpNet)TagIDSeekConn(tagName);
                if (device == null)
                {
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out code, out content); tagFormat.TagValue = code.ToString();
                    tagFormat.Code = code; tagFormat.Message = content == null ? "" : content; tagFormat.IsOnLine = false;
                    return false;
                }
                // This is the plain start address, unlike TagDbAndStartAdrWrite in
                // ReadTagValue_ModbusTcp.
                string address = tagFormat.TagDbAndStartAdr;
                switch (tagFormat.TagTypeID)
                {
                    case (int)EnumTagTypeID.BOOL:
                        result = templatereadtag(device.ReadBool(address), ref tagFormat);
                        break;
                    case (int)EnumTagTypeID.BYTE: //int8
                        break;
                    case (int)EnumTagTypeID.UINT16://uint16   
                        result = templatereadtag(device.ReadUInt16(address), ref tagFormat);
                        break;
                    case (int)EnumTagTypeID.DOUBLE://double
                        result = templatereadtag(device.ReadDouble(address), ref tagFormat);
                        break;
                    case 16://int64
                        break;
                    case (int)EnumTagTypeID.INT16://int16   
                        result = templatereadtag(device.ReadInt16(address), ref tagFormat);
                        break;
                    case (int)EnumTagTypeID.INT32://int32 
                        result = templatereadtag(device.ReadInt32(address), ref tagFormat);
                        break;
                    case (int)EnumTagTypeID.FLOAT://float  
                        result = templatereadtag(device.ReadFloat(address), ref tagFormat);
                        break;
                    case (int)EnumTagTypeID.STRING://string     
                        result = templatereadtag(device.ReadString(address, (ushort)tagFormat.Length), ref tagFormat);
                        break;
                    case (int)EnumTagTypeID.UINT64:    //uint64
                        result = templatereadtag(device.ReadUInt64(address), ref tagFormat);
                        break;
                    case (int)EnumTagTypeID.BYTES: //byte[]  
                        result = templatereadtag(device.Read(address, (ushort)tagFormat.Length), ref tagFormat);
                        break;
                }
                // This check is also reached for BYTE and type 16, which leave the preloaded
                // Undefined code in place.
                if (tagFormat.Code != 0)
                {
                    string str = "Tag name=" + tagName.ToString() + ",DbAndStartAdr=" + tagFormat.TagDbAndStartAdr + ",Device Code=" + tagFormat.Code.ToString() + ",Device Message=" + tagFormat.Message; tagFormat.Message = str;
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Siemens", str);
                }
            }
            else
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Siemens", "Read PLC Value EX,Tag name=" + tagName);
            }
            return result;
        }
        #endregion
        #region ModbusTcp读取质量数据
        /// <summary>
        /// 读取质量数据
        /// </summary>
        private bool ReadQualityData_ModbusTcp(string key, out ConcurrentDictionary<string, object> cdResult)
        {
            // Uses the same lookup as ReadQualityData_WebApi in Cache_OpQualityDataList, but reads
            // through ReadTagList_ModbusTcp. A missing key throws to the caller.
            cdResult = null;
            ConcurrentDictionary<string, object> cdList = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> cdItem = (ConcurrentDictionary<string, object>)cdList[key];
            ConcurrentDictionary<string, object> cdTags = (ConcurrentDictionary<string, object>)cdItem[
                CacheType.TagAdrListTagFormat];
            string errorMessage;
            // Only the ref local is replaced, not the dictionary held in cdItem.
            bool readResult = ReadTagList_ModbusTcp(ref cdTags, out errorMessage);
            cdResult = cdTags;
            // False when the list read threw. Check the tags' Code values too.
            return readResult;
        }
        /// <summary>
        /// 读取质量数据
        /// </summary>
        private bool ReadQualityDataQd_ModbusTcp(string key, out ConcurrentDictionary<string, object> cdResult)
        {
            // This is the Modbus counterpart for the list under Cache_OpQualityDataList_Qd, with
            // the same unguarded lookups.
            cdResult = null;
            ConcurrentDictionary<string, object> cdList = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
            ConcurrentDictionary<string, object> cdItem = (ConcurrentDictionary<string, object>)cdList[key];
            ConcurrentDictionary<string, object> cdTags = (ConcurrentDictionary<string, object>)cdItem[
                CacheType.TagAdrListTagFormat];
            string errorMessage;
            bool readResult = ReadTagList_ModbusTcp(ref cdTags, out errorMessage);
            // cdResult is whatever ReadTagList_ModbusTcp leaves in cdTags, so check the tags' Code
            // values as well as the return value.
            cdResult = cdTags;
            return readResult;
        }
        #endregion
        #endregion
    }
    #endregion
}
