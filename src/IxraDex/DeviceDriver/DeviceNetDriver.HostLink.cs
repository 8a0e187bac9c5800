/*
 * Moves tag data between the shared DriverCache and Omron PLCs reached over FINS or Host Link, and
 * writes tag values to OPC UA servers, recording each tag's value, error code, message and online
 * state. The group readers look up a cache entry by op, monitor, IP or group id and take its tag
 * dictionary. They then either split one FINS block read into that dictionary or read each tag in
 * turn through ReadTagGroup and ReadHostLinkTag, storing the results back into the same
 * dictionary. The tag writers find the tag in Cache_Tag, pick the connection by tag id, convert
 * the value by the tag's type id and report success as a bool. Connections are only looked up here
 * and never opened, so a missing or closed connection becomes an error code or a false result.
 */
using HslCommunication;
using HslCommunication.Profinet.Omron;
using OpcBasic;
using OpcUaHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        #region 获取Omron Plc通讯后的数据
        /// <summary>
        /// 以太网利用IP地址读取PLC数据缓存中数据交换结果
        /// </summary>
        /// <param name="opId"></param>
        /// <param name="address"></param>
        /// <param name="length"></param>
        /// <param name="buffer"></param>
        /// <param name="tagList"></param>
        /// <returns></returns>
        private bool ReadFinsGroupByOp(string opId, string address, ushort length, out byte[] buffer, out ConcurrentDictionary<string, object> tagList)
        {
            // Both outputs start as null. On the no-connection path tagList stays null, while on
            // the failed-read path it is set to the cache dictionary, so callers must handle both.
            tagList = null;
            buffer = null;
            ConcurrentDictionary<string, object> opQualityList;
            // The indexers throw KeyNotFoundException if opId, or a key inside its entry, is
            // absent; nothing here catches that.
            opQualityList = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> opItem;
            opItem = (ConcurrentDictionary<string, object>)opQualityList[opId];
            ConcurrentDictionary<string, object> tagFormats;
            // This is the dictionary held inside the cache, not a copy, so every AddOrUpdate below
            // changes what later readers of the cache see.
            tagFormats = (ConcurrentDictionary<string, object>)opItem[CacheType.TagAdrListTagFormat];
            OmronFinsNet plc;
            // A direct cast: a registered connection of another type throws InvalidCastException,
            // while no connection at all yields null.
            plc = (OmronFinsNet)OpSeekConn(opId);
            // With no connection, every tag in the group is stamped Offline and the method returns
            // false without touching the PLC.
            if(plc == null)
            {
                if(isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "plc", "异常:" + "OP" + opId + ":" + address + ":" + length.ToString());
                }
                int offlineCode;
                string offlineMessage;
                // GetErrorContent supplies the numeric code and its text. The code doubles as the
                // tag value, so a reader sees the code in place of data.
                ErrorHandler.GetErrorContent(ErrorCode.Offline, out offlineCode, out offlineMessage);
                foreach(KeyValuePair<string, object> item in tagFormats)
                {
                    string tagKey;
                    tagKey = item.Key;
                    TagFormat tag;
                    tag = (TagFormat)item.Value;
                    tag.TagValue = offlineCode.ToString();
                    tag.Code = offlineCode;
                    // A null message is stored as an empty string, so the Message field is never
                    // null after this loop.
                    tag.Message = offlineMessage ?? "";
                    tag.IsOnLine = false;
                    // Writes the edited tag back under the same key. Enumerating a
                    // ConcurrentDictionary while updating it does not throw.
                    tagFormats.AddOrUpdate(tagKey.ToString(), tag,
                    (key, oldValue) => tag);
                }
                return false;
            }
            // An IP reported as offline skips the read entirely and falls into the null-buffer
            // branch below.
            if(IsOnLinePLC(plc.IpAddress))
            {
                OperateResult<byte[]> readResult;
                readResult = plc.Read(address, length);
                // Only Content is used and IsSuccess is not checked, so a result with null Content
                // is what signals failure.
                buffer = readResult.Content;
            }
            else
            {
                buffer = null;
            }
            // Both an offline IP and a failed read arrive here, and both are reported to every tag
            // as GroupReadOverLength rather than Offline.
            if(buffer == null)
            {
                if(isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "plc", "异常:" + "OP" + opId + ":" + address + ":" + length.ToString());
                }
                int errorCode;
                string errorText;
                ErrorHandler.GetErrorContent(ErrorCode.GroupReadOverLength, out errorCode, out errorText);
                foreach(KeyValuePair<string, object> item in tagFormats)
                {
                    string tagKey;
                    tagKey = item.Key;
                    TagFormat tag;
                    tag = (TagFormat)item.Value;
                    tag.TagValue = errorCode.ToString();
                    tag.Code = errorCode;
                    tag.Message = errorText ?? "";
                    tag.IsOnLine = false;
                    tagFormats.AddOrUpdate(tagKey.ToString(), tag,
                    (key, oldValue) => tag);
                }
                tagList = tagFormats;
                return false;
            }
            string deviceType;
            // The device type for this IP selects how the raw block is cut into per-tag values.
            deviceType = IpSeekDeviceType(plc.IpAddress);
            string splitMessage;
            // The split may replace tagFormats through ref. Its message is discarded, and the
            // method returns true whatever the split reports.
            BufferSplit.BufferToCD_CJ2M(deviceType, buffer, ref tagFormats, out splitMessage);
            tagList = tagFormats;
            return true;
        }
        /// <summary>
        /// Reads a raw block from the FINS connection registered for an IP and does not update any
        /// cache. It returns false when there is no connection, the IP is offline, or the read
        /// gives no content.
        /// </summary>
        private bool ReadFinsByIp(string ip, string address, ushort length, out byte[] buffer)
        {
            buffer = null;
            OmronFinsNet plc;
            plc = (OmronFinsNet)IpSeekConn(ip);
            if(plc == null)
            {
                if(isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "plc", "异常:" + "IP" + ip + ":" + address + ":" + length.ToString());
                }
                return false;
            }
            if(IsOnLinePLC(plc.IpAddress))
            {
                OperateResult<byte[]> readResult;
                readResult = plc.Read(address, length);
                buffer = readResult.Content;
            }
            else
            {
                buffer = null;
            }
            if(buffer == null)
            {
                if(isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "plc", "异常:" + "IP" + ip + ":" + address + ":" + length.ToString());
                }
                return false;
            }
            return true;
        }
        #endregion
        #region CD DD函数实现
        /// <summary>
        /// 非标准 实现CJ1M系列机型 CJ单元格外设口输出格式
        /// CD区数据结构非按数据类型排列 而是批量读取 某条数据异常导致整包错误
        /// 
        /// 批量分割数据 对每条数据读出成功 写入 转换 
        /// 批量读取往往一次会读到多余数据 一定要注意分割多余数据
        /// </summary>
        /// <param name="cdPlcTag"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool ReadTagList_CJ2M(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // Results go into a new dictionary that replaces the caller's reference at the end,
            // rather than editing the caller's dictionary in place.
            ConcurrentDictionary<string, object> result = new ConcurrentDictionary<string, object>();
            try
            {
                foreach (KeyValuePair<string, object> kV in cdPlcTag)
                {
                    string TagAdressID = kV.Key.ToString();
                    TagFormat TempTagFormat = (TagFormat)kV.Value;

                    TagFormat TagFormat;
                    // The dictionary key itself is passed as the tag address id. The read's value,
                    // code and message are then copied onto the caller's tag object.
                    this.ReadTagData_Omron(TagAdressID, out TagFormat);
                    TempTagFormat.TagValue = TagFormat.TagValue;
                    TempTagFormat.Code = TagFormat.Code;
                    TempTagFormat.Message = TagFormat.Message;
                    // A tag counts as online exactly when its read code is 0.
                    TempTagFormat.IsOnLine = TagFormat.Code == 0;
                    // Keys come from a single dictionary and are therefore unique, so TryAdd never
                    // meets a duplicate here.
                    result.TryAdd(kV.Key, TempTagFormat);
                }
                errorMessage = "";
                cdPlcTag = result;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception discards all partial results: the caller gets a null dictionary
                // and the full exception text.
                errorMessage = ex.ToString();
                cdPlcTag = null;
                return false;
            }

        }
        #endregion
        #region 写数据到plc
        #region  标准PLC写入扩展
        /// <summary>
        /// 写CD数据扩展
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="address"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool WriteHostLinkBytes(string ip, string address, byte[] data)
        {
            // True means the port was open and the write succeeded.
            bool result = false;
            // The connection registered for the IP is cast to Host Link. A connection of another
            // type throws InvalidCastException.
            OmronHostLink plc;
            plc = (OmronHostLink)IpSeekConn(ip);
            if(plc == null)
            {
                return false;
            }
            // A closed port returns false without an attempt to open it. The bytes are written
            // unchanged at the given address.
            if(plc.IsOpen())
            {
                result = plc.Write(address, data).IsSuccess;
            }
            else
            {
                result = false;
            }
            return result;
        }
        private bool WriteHostLinkTag(string tagId, object value)
        {
            // Stays false for a tag missing from the cache, a missing or closed connection, an
            // unparsed bool text, or a type id with no case below.
            bool result = false;
            ConcurrentDictionary<string, object> tagCache;
            tagCache = DriverCache[CacheType.Cache_Tag];
            // A tag absent from Cache_Tag is logged as a Write entry, and nothing is sent.
            if(tagCache.ContainsKey(tagId.ToString()))
            {
                TagFormat tag;
                tag = (TagFormat)tagCache[tagId.ToString()];
                OmronHostLink plc;
                // The connection is found from the tag id, not from the tag's IP field.
                plc = (OmronHostLink)TagIDSeekConn(tagId);
                if(plc == null)
                {
                    return false;
                }
                if(plc.IsOpen())
                {
                    string address;
                    // Writes go to the write address, which can differ from the read address in
                    // TagDbAndStartAdr.
                    address = tag.TagDbAndStartAdrWrite;
                    int tagTypeId;
                    tagTypeId = tag.TagTypeID;
                    // Type ids without a case write nothing and leave result false. Convert
                    // failures, such as a FormatException for text or an OverflowException when
                    // 300 is converted to byte, are not caught.
                    switch(tagTypeId)
                    {
                        case (int)EnumTagTypeID.BOOL:
                            bool boolValue = false;
                            // Matching is case-insensitive through ToLower: "True" becomes "true"
                            // and writes true, while "yes" returns false without writing.
                            switch(value.ToString().ToLower())
                            {
                                case "1":
                                case "true":
                                    boolValue = true;
                                    break;
                                case "0":
                                case "false":
                                    boolValue = false;
                                    break;
                                default:
                                    return result;
                            }
                            result = plc.Write(address, boolValue).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.BYTE:
                            byte byteValue17 = Convert.ToByte(value);
                            // The byte is widened to a 16-bit word before writing. For example,
                            // 200 is written as the word 200.
                            result = plc.Write(address, (short)byteValue17).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.UINT16:
                            ushort ushortValue = Convert.ToUInt16(value);
                            result = plc.Write(address, ushortValue).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.DOUBLE:
                            double doubleValue = Convert.ToDouble(value);
                            result = plc.Write(address, doubleValue).IsSuccess;
                            break;
                        case 16:
                            sbyte byteValue16 = Convert.ToSByte(value);
                            // Values outside -128..127 throw in Convert.ToSByte. Values inside the
                            // range are sign-extended into one word, so -5 is written as the short
                            // -5.
                            result = plc.Write(address, (short)byteValue16).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.INT16:
                            short shortValue = Convert.ToInt16(value);
                            result = plc.Write(address, shortValue).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.INT32:
                            int intValue = Convert.ToInt32(value);
                            result = plc.Write(address, intValue).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.FLOAT:
                            float floatValue = Convert.ToSingle(value);
                            result = plc.Write(address, floatValue).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.STRING:
                            string stringValue = Convert.ToString(value);
                            result = plc.Write(address, stringValue).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.UINT64:
                            ulong ulongValue = Convert.ToUInt64(value);
                            result = plc.Write(address, ulongValue).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.BYTES:
                            // Each character of the text becomes one ASCII byte, so "AB" writes
                            // two bytes. Characters outside ASCII are encoded as '?'.
                            byte[] bytesValue = Encoding.ASCII.GetBytes(value.ToString());
                            result = plc.Write(address, bytesValue).IsSuccess;
                            break;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                // A tag missing from the cache is logged with the Write log type, and the method
                // returns false.
                MesMonitorLog.WriteLog(Enum_LogType.Write, "plc", "异常:CD未定义TAG缓存" + tagId);
            }
            return result;
        }
        #endregion
        /// <summary>
        /// 读取个数缓存 Qd不用
        /// </summary>
        /// <param name="tagId"></param>
        /// <param name="TagFormat"></param>
        /// <returns></returns>
        private bool ReadHostLinkTag(string tagId, out TagFormat TagFormat)
        {
            // Returns the result of the type-specific read. The TagFormat output carries the code,
            // value and message that callers such as ReadTagGroup actually use.
            bool result = false;
            // If the tag id is not cached, the output stays at the default value of TagFormat.
            TagFormat = default(TagFormat);
            ConcurrentDictionary<string, object> tagCache;
            tagCache = DriverCache[CacheType.Cache_Tag];
            if(tagCache.ContainsKey(tagId.ToString()))
            {
                // The output starts from the cached entry for this tag, and its fields are then
                // overwritten with the read outcome.
                TagFormat = (TagFormat)tagCache[tagId.ToString()];
                int errorCode;
                string errorText;
                // Pre-set to Undefined so that any path that reads nothing, such as an unlisted
                // id, leaves a non-zero code and triggers the alarm below.
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out errorCode, out errorText);
                TagFormat.TagValue = errorCode.ToString();
                TagFormat.Code = errorCode;
                TagFormat.Message = errorText ?? "";
                OmronHostLink plc;
                plc = (OmronHostLink)TagIDSeekConn(tagId);
                // A missing connection is the only path in this method that sets IsOnLine. Callers
                // derive online state from Code themselves.
                if(plc == null)
                {
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out errorCode, out errorText);
                    TagFormat.TagValue = errorCode.ToString();
                    TagFormat.Code = errorCode;
                    TagFormat.Message = errorText ?? "";
                    TagFormat.IsOnLine = false;
                    return false;
                }
                // On a closed port the code stays Undefined and the alarm below is skipped,
                // because the alarm lives inside this branch.
                if(plc.IsOpen())
                {
                    string address;
                    // Reads use the write address (TagDbAndStartAdrWrite), which carries the bit of
                    // a bool tag, while the alarm text reports TagDbAndStartAdr.
                    address = TagFormat.TagDbAndStartAdrWrite;
                    int tagTypeId;
                    tagTypeId = TagFormat.TagTypeID;
                    switch(tagTypeId)
                    {
                        case (int)EnumTagTypeID.BOOL:
                            // Each case passes the typed OperateResult and the tag by ref to
                            // templatereadtag. Its return value becomes result, and the tag's Code
                            // decides the alarm below.
                            result = templatereadtag<bool>(plc.ReadBool(address), ref TagFormat);
                            break;
                        case (int)EnumTagTypeID.BYTE:
                            // Byte tags are written as one word, so they are read as one word.
                            result = templatereadtag<short>(plc.ReadInt16(address), ref TagFormat);
                            break;
                        case (int)EnumTagTypeID.UINT16:
                            result = templatereadtag<ushort>(plc.ReadUInt16(address), ref TagFormat);
                            break;
                        case (int)EnumTagTypeID.DOUBLE:
                            result = templatereadtag<double>(plc.ReadDouble(address), ref TagFormat);
                            break;
                        // Type id 16 is read back as one signed word, matching how
                        // WriteHostLinkTag writes it.
                        case 16:
                            result = templatereadtag<short>(plc.ReadInt16(address), ref TagFormat);
                            break;
                        case (int)EnumTagTypeID.INT16:
                            result = templatereadtag<short>(plc.ReadInt16(address), ref TagFormat);
                            break;
                        case (int)EnumTagTypeID.INT32:
                            result = templatereadtag<int>(plc.ReadInt32(address), ref TagFormat);
                            break;
                        case (int)EnumTagTypeID.FLOAT:
                            result = templatereadtag<float>(plc.ReadFloat(address), ref TagFormat);
                            break;
                        case (int)EnumTagTypeID.STRING:
                            // For string and byte-array tags, the tag's Length sets how much is
                            // read, cast to ushort.
                            result = templatereadtag<string>(plc.ReadString(address, (ushort)TagFormat.Length), ref TagFormat);
                            break;
                        case (int)EnumTagTypeID.UINT64:
                            result = templatereadtag<ulong>(plc.ReadUInt64(address), ref TagFormat);
                            break;
                        case (int)EnumTagTypeID.BYTES:
                            result = templatereadtag<byte[]>(plc.Read(address, (ushort)TagFormat.Length), ref TagFormat);
                            break;
                    }
                    // Any non-zero code replaces the error text with an alarm message naming the
                    // tag and its read address, and logs that message.
                    if(TagFormat.Code != 0)
                    {
                        string alarmMessage;
                        alarmMessage = "CD" + tagId.ToString() + " 地址:" + TagFormat.TagDbAndStartAdr + "异常,错误代码:" + TagFormat.Code.ToString() + "(以上地址因加载缓存后后台未被访问)";
                        TagFormat.Message = alarmMessage;
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "plc", alarmMessage);
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                // A missing tag is logged as an Alarm here, whereas the write path logs the same
                // case as a Write entry.
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "plc", "异常:CD未定义TAG缓存" + tagId);
            }
            return result;
        }
        #endregion
        #region PLC Cache批量从PLC读取数据
        /// <summary>
        /// Tag缓存1个扫描 数据块读取, 写入插入到缓存中
        /// </summary>
        /// <param name="opId"></param>
        /// <param name="tagList"></param>
        /// <returns></returns>
        private bool ReadOpQualityData(string opId, out ConcurrentDictionary<string, object> tagList)
        {
            // Refreshes every tag of one op's quality group in place and always returns true.
            // Per-tag failures show only as each tag's Code and IsOnLine.
            tagList = null;
            ConcurrentDictionary<string, object> opQualityList;
            opQualityList = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> opItem;
            opItem = (ConcurrentDictionary<string, object>)opQualityList[opId];
            string startAddress;
            startAddress = (string)opItem[CacheType.TagStartAdr];
            ushort maxLength;
            // Unboxing to ushort succeeds only if the cache stored a ushort; any other boxed
            // numeric type throws InvalidCastException.
            maxLength = (ushort)opItem[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> tagFormats;
            tagFormats = (ConcurrentDictionary<string, object>)opItem[CacheType.TagAdrListTagFormat];
            string ip;
            ip = OpSeekIp(opId);
            // The tags are refreshed inside the dictionary held by the cache, and the same
            // dictionary is handed back.
            this.ReadTagGroup(ip, "CD", startAddress, maxLength, ref tagFormats);
            tagList = tagFormats;
            return true;
        }
        /// <summary>
        /// DD直接读取Tag缓存
        /// </summary>
        /// <param name="monitorId"></param>
        /// <param name="monitorList"></param>
        /// <returns></returns>
        private bool ReadOpQualityDataQd(string monitorId, out ConcurrentDictionary<string, object> monitorList)
        {
            monitorList = null;
            ConcurrentDictionary<string, object> opQualityList;
            // Same flow as ReadOpQualityData, but the entry is taken from the separate Qd list.
            opQualityList = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
            ConcurrentDictionary<string, object> opItem;
            opItem = (ConcurrentDictionary<string, object>)opQualityList[monitorId];
            string startAddress;
            startAddress = (string)opItem[CacheType.TagStartAdr];
            ushort maxLength;
            maxLength = (ushort)opItem[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> tagFormats;
            tagFormats = (ConcurrentDictionary<string, object>)opItem[CacheType.TagAdrListTagFormat];
            string ip;
            // The IP is resolved with the same op lookup as the non-Qd list, using the monitor id.
            ip = OpSeekIp(monitorId);
            this.ReadTagGroup(ip, "CD", startAddress, maxLength, ref tagFormats);
            monitorList = tagFormats;
            return true;
        }
        /// <summary>
        /// 监控Ip中单元格读取实现
        /// </summary>
        /// <param name="MonitorIndex"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        private bool ReadIpMonitor(string MonitorIndex, out ConcurrentDictionary<string, object> items)
        {
            items = null;
            ConcurrentDictionary<string, object> ipSeekList;
            ipSeekList = DriverCache[CacheType.Cache_IpSeekList];
            ConcurrentDictionary<string, object> ipItem;
            // MonitorIndex is both the key into the IP list and the IP passed on to ReadTagGroup.
            ipItem = (ConcurrentDictionary<string, object>)ipSeekList[MonitorIndex];
            string startAddress;
            startAddress = (string)ipItem[CacheType.TagStartAdr];
            ushort maxLength;
            maxLength = (ushort)ipItem[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> tagFormats;
            tagFormats = (ConcurrentDictionary<string, object>)ipItem[CacheType.TagAdrListTagFormat];
            // Tags are refreshed in place in the cache dictionary, and the method returns true
            // whatever the individual tags report.
            this.ReadTagGroup(MonitorIndex, "IP", startAddress, maxLength, ref tagFormats);
            items = tagFormats;
            return true;
        }
        /// <summary>
        /// 监控Ip中监控组单元格读取组态
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="groupId"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        private bool ReadIpGroupMonitor(string ip, string groupId, out ConcurrentDictionary<string, object> items)
        {
            items = null;
            // The try turns a missing IP or group, a bad cast, or any failure while reading into a
            // false result.
            try
            {
                ConcurrentDictionary<string, object> groupMonitorList;
                groupMonitorList = DriverCache[CacheType.Cache_IpGroupMonitorList];
                ConcurrentDictionary<string, object> ipGroups;
                // Groups are nested by IP first and by group id second.
                ipGroups = (ConcurrentDictionary<string, object>)groupMonitorList[ip];
                ConcurrentDictionary<string, object> groupItem;
                groupItem = (ConcurrentDictionary<string, object>)ipGroups[groupId];
                string startAddress;
                startAddress = (string)groupItem[CacheType.TagStartAdr];
                ushort maxLength;
                maxLength = (ushort)groupItem[CacheType.TagAdrListMaxLength];
                ConcurrentDictionary<string, object> tagFormats;
                tagFormats = (ConcurrentDictionary<string, object>)groupItem[CacheType.TagAdrListTagFormat];
                this.ReadTagGroup(ip, "CD", startAddress, maxLength, ref tagFormats);
                items = tagFormats;
                return true;
            }
            catch (Exception)
            {

                // On failure items stays null. Tags updated before the exception keep their new
                // values.
                return false;
            }


        }
        /// <summary>
        /// 遍历批量读取 中的数据Tag 按TagList 初次插入IP-TAG Cache中 批量读取数据
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="area"></param>
        /// <param name="startAddress"></param>
        /// <param name="maxLength"></param>
        /// <param name="tagFormats"></param>
        private bool ReadTagGroup(string ip, string area, string startAddress, ushort maxLength, ref ConcurrentDictionary<string, object> tagFormats)
        {
            // Each tag is read on its own by its TagID, so a group of n tags costs n requests,
            // made one after another.
            foreach (KeyValuePair<string, object> item in tagFormats)
            {
                string TagAdrID;
                TagAdrID = item.Key;
                TagFormat tag;
                tag = (TagFormat)item.Value;
                TagFormat readTag;
                // The bool result is ignored; the copied Code alone decides online state.
                ReadHostLinkTag(tag.TagID, out readTag);
                tag.TagValue = readTag.TagValue;
                tag.Code = readTag.Code;
                tag.Message = readTag.Message;
                // Online means a read code of 0. Offline, Undefined and read errors all mark the
                // tag as offline.
                tag.IsOnLine = readTag.Code == 0;
                // Stores the updated tag under its address key in the dictionary being enumerated.
                // A ConcurrentDictionary allows this during enumeration.
                tagFormats.AddOrUpdate(TagAdrID.ToString(), tag,
                (key, oldValue) => tag);
            }
            // Always true; the outcome of each tag lives in its fields.
            return true;
        }
        #endregion
        #region 从PLC获取格式化字符
        /// <summary>
        /// Reads a raw block over Host Link for an IP and does not update any cache. It returns
        /// false when there is no connection, the port is closed, or the read gives no content.
        /// </summary>
        private bool ReadHostLinkByIp(string ip, string address, ushort length, out byte[] buffer)
        {
            buffer = null;
            OmronHostLink plc;
            plc = (OmronHostLink)IpSeekConn(ip);
            if(plc == null)
            {
                if(isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "plc", "异常:" + "IP" + ip + ":" + address + ":" + length.ToString());
                }
                return false;
            }
            // Unlike the FINS readers, this checks whether the port is open, not whether the IP is
            // online.
            if(plc.IsOpen())
            {
                OperateResult<byte[]> readResult;
                readResult = plc.Read(address, length);
                buffer = readResult.Content;
            }
            else
            {
                buffer = null;
            }
            if(buffer == null)
            {
                if(isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "plc", "异常:" + "IP" + ip + ":" + address + ":" + length.ToString());
                }
                return false;
            }
            return true;
        }
        #endregion

        #region OpcUa
        #region  标准PLC写入扩展
        /// <summary>
        /// 写CD数据扩展
        /// </summary>
        private bool WriteOpcUaTag(string tagId, object value)
        {
            // Stays false for an uncached tag, a missing connection, an offline IP, an unparsed
            // bool text or an unlisted type id.
            bool result = false;
            ConcurrentDictionary<string, object> tagCache;
            tagCache = DriverCache[CacheType.Cache_Tag];
            if(tagCache.ContainsKey(tagId.ToString()))
            {
                TagFormat tag;
                tag = (TagFormat)tagCache[tagId.ToString()];
                OpcUaClient client;
                // The OPC UA client is chosen by tag id; a client of another type throws
                // InvalidCastException on the cast.
                client = (OpcUaClient)TagIDSeekConn(tagId);
                if(client == null)
                {
                    return false;
                }
                // Reachability is judged by the tag's IP field, not by the state of the client.
                if(IsOnLinePLC(tag.IP))
                {
                    string nodeId;
                    // The tag's DbName is used as the OPC UA node id.
                    nodeId = tag.DbName;
                    int tagTypeId;
                    tagTypeId = tag.TagTypeID;
                    switch(tagTypeId)
                    {
                        case (int)EnumTagTypeID.BOOL:
                            bool boolValue = false;
                            switch(value.ToString().ToLower())
                            {
                                case "1":
                                case "true":
                                    boolValue = true;
                                    break;
                                case "0":
                                case "false":
                                    boolValue = false;
                                    break;
                                default:
                                    return result;
                            }
                            result = client.WriteNode(nodeId, boolValue);
                            break;
                        case (int)EnumTagTypeID.BYTE:
                            byte byteValue17 = Convert.ToByte(value);
                            // The byte is sent as a byte, not widened to a word as in
                            // WriteHostLinkTag.
                            result = client.WriteNode(nodeId, byteValue17);
                            break;
                        case (int)EnumTagTypeID.UINT16:
                            ushort ushortValue = Convert.ToUInt16(value);
                            result = client.WriteNode(nodeId, ushortValue);
                            break;
                        case (int)EnumTagTypeID.DOUBLE:
                            double doubleValue = Convert.ToDouble(value);
                            result = client.WriteNode(nodeId, doubleValue);
                            break;
                        case 16:
                            sbyte byteValue16 = Convert.ToSByte(value);
                            // The value is sent as an 8-bit signed value. Values outside -128..127
                            // throw in Convert.ToSByte.
                            result = client.WriteNode(nodeId, byteValue16);
                            break;
                        case (int)EnumTagTypeID.INT16:
                            short shortValue = Convert.ToInt16(value);
                            result = client.WriteNode(nodeId, shortValue);
                            break;
                        case (int)EnumTagTypeID.INT32:
                            int intValue = Convert.ToInt32(value);
                            result = client.WriteNode(nodeId, intValue);
                            break;
                        case (int)EnumTagTypeID.FLOAT:
                            float floatValue = Convert.ToSingle(value);
                            result = client.WriteNode(nodeId, floatValue);
                            break;
                        case (int)EnumTagTypeID.STRING:
                            string stringValue = Convert.ToString(value);
                            result = client.WriteNode(nodeId, stringValue);
                            break;
                        case (int)EnumTagTypeID.UINT64:
                            ulong ulongValue = Convert.ToUInt64(value);
                            result = client.WriteNode(nodeId, ulongValue);
                            break;
                        case (int)EnumTagTypeID.BYTES:
                            // Each character becomes one ASCII byte, with non-ASCII characters
                            // encoded as '?', and the result is sent as a byte array.
                            byte[] bytesValue = Encoding.ASCII.GetBytes(value.ToString());
                            result = client.WriteNode(nodeId, bytesValue);
                            break;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                // An uncached tag is logged with the Write log type, and the method returns false.
                MesMonitorLog.WriteLog(Enum_LogType.Write, "plc", "异常:CD未定义TAG缓存" + tagId);
            }
            return result;
        }
        #endregion
        #endregion
    }
}
