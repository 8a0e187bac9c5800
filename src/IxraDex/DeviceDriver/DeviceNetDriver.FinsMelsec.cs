/*
 * Reads and writes PLC tags over the HslCommunication OmronFinsNet and MelsecMcNet connections,
 * converting values according to each tag's type ID. Single-tag reads and writes start from a
 * TagFormat stored in DriverCache under Cache_Tag. They resolve the connection from the tag ID,
 * check IsOnLinePLC, and then dispatch on TagTypeID to a typed library call. List reads by
 * operation ID, IP, or IP plus group pull a tag dictionary out of nested cache entries and pass it
 * to ReadTagList_Fins, which reads each tag through ReadTag_Fins. Block reads fetch a contiguous
 * byte range in one request and either split it into the tag list or stamp every tag with an error
 * code. Offline PLCs and failed library calls come back as false or as error codes on tags.
 * Missing cache keys, wrong stored types and unconvertible values throw unless the method catches
 * them.
 */
using HslCommunication;
using HslCommunication.Profinet.Melsec;
using HslCommunication.Profinet.Omron;
using OpcBasic;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        #region 私有函数

        /// <summary>
        /// Maps a tag type to a boxed zero of the matching CLR type. For example, INT32 gives int
        /// 0, FLOAT gives float 0, and BYTES gives a fresh zeroed 1024-byte array on every call.
        /// Any type not listed falls through to the empty string set on the first line. Because the
        /// result is boxed, comparing it with another boxed zero needs Equals rather than ==.
        /// </summary>
        private object GetDefaultValue(EnumTagTypeID tagType) {
            object obj = "";
            switch (tagType) {
                case EnumTagTypeID.INT16:
                    obj = (short)0;
                    break;
                case EnumTagTypeID.INT32:
                    obj = 0;
                    break;
                case EnumTagTypeID.FLOAT:
                    obj = (float)0;
                    break;
                case EnumTagTypeID.UINT64:
                    obj = (UInt64)0;
                    break;
                case EnumTagTypeID.STRING:
                    obj = "";
                    break;
                case EnumTagTypeID.BOOL:
                    obj = false;
                    break;
                case EnumTagTypeID.BYTE:
                    obj = (byte)0;
                    break;
                case EnumTagTypeID.UINT16:
                    obj = (ushort)0;
                    break;
                case EnumTagTypeID.DOUBLE:
                    obj = (double)0;
                    break;
                case EnumTagTypeID.BYTES:
                    obj = new byte[1024];
                    break;
                default:
                    break;
            }
            return obj;
        }

        /// <summary>
        /// 连续写多个
        /// </summary>
        /// <param name="ipAddress">IP地址</param> 
        /// <param name="address">写入地址</param>
        /// <param name="values">写入的值</param>
        /// <returns>是否写入成功:True写入成功/False失败</returns>
        private bool WriteBytes_Fins(string ipAddress, string address, byte[] values) {
            // Writes the raw bytes starting at address in one library call. Returns false when no
            // connection is registered for the IP or when IsOnLinePLC reports that IP offline.
            // Otherwise returns the library's IsSuccess. Exceptions from the lookup or the write
            // are not caught here.
            bool result = false;
            // The explicit cast throws InvalidCastException if the IP maps to a connection of
            // another type, such as a MelsecMcNet. A null lookup result casts to null and is
            // handled below.
            OmronFinsNet plc = (OmronFinsNet)IpSeekConn(ipAddress);
            if (plc == null) {
                return false;
            }
            if (IsOnLinePLC(ipAddress)) {
                result = plc.Write(address, values).IsSuccess;
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 写入单个--按参数类型转换后写入
        /// </summary>
        /// <param name="tagID">参数ID</param>
        /// <param name="value">写入的对象值</param>
        /// <returns>是否写入成功:True写入成功/False失败</returns>
        private bool WriteTag_Fins(string tagID, object value) {
            // True only when a write was issued and succeeded.
            bool result = false;
            // The tag definition comes from the shared Cache_Tag dictionary. An unknown ID is only
            // logged, and result stays false.
            ConcurrentDictionary<string, object> tagList = DriverCache[CacheType.Cache_Tag];
            if (tagList.ContainsKey(tagID.ToString())) {
                TagFormat tag = (TagFormat)tagList[tagID.ToString()];
                // The connection is resolved from the tag ID, and the online check below uses that
                // connection's own IpAddress.
                OmronFinsNet plc = (OmronFinsNet)TagIDSeekConn(tagID);
                if (plc == null) {
                    return false;
                }
                if (IsOnLinePLC(plc.IpAddress)) {
                    // Writes always go to the tag's write address, and the type ID picks the typed
                    // Write overload. A type ID with no case issues no write, so result stays
                    // false.
                    string address = tag.TagDbAndStartAdrWrite;
                    int typeID = tag.TagTypeID;
                    switch (typeID) {
                        case (int)EnumTagTypeID.INT16:
                            // Convert throws FormatException for text such as "abc" and
                            // OverflowException for out-of-range numbers such as 40000. Neither is
                            // caught, so both reach the caller.
                            short int16Value = Convert.ToInt16(value);
                            result = plc.Write(address, int16Value).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.INT32:
                            int int32Value = Convert.ToInt32(value);
                            result = plc.Write(address, int32Value).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.FLOAT:
                            float floatValue = Convert.ToSingle(value);
                            result = plc.Write(address, floatValue).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.UINT64:
                            UInt64 uint64Value = Convert.ToUInt64(value);
                            result = plc.Write(address, uint64Value).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.STRING:
                            string stringValue = Convert.ToString(value);
                            result = plc.Write(address, stringValue).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.BOOL:
                            bool boolValue = false;
                            // The text is lower-cased first, so "ON", "True" and "FALSE" all
                            // match. Any other text, such as "1", matches no case, writes nothing
                            // and leaves result false. A null value throws NullReferenceException
                            // at the ToString call.
                            string text = value.ToString().ToLower();
                            string boolText = text;
                            switch (boolText) {
                                case "on":
                                case "true":
                                    boolValue = true;
                                    result = plc.Write(address, boolValue).IsSuccess;
                                    break;
                                case "off":
                                case "false":
                                    boolValue = false;
                                    result = plc.Write(address, boolValue).IsSuccess;
                                    break;
                            }
                            break;
                        case 16:
                            sbyte byteValue = Convert.ToSByte(value);
                            // A byte tag is written as a 16-bit word, so 0x41 goes out as 0x0041
                            // and the upper byte of the target word is cleared; a signed byte
                            // keeps its sign, so -1 goes out as 0xFFFF.
                            result = plc.Write(address, Convert.ToInt16(byteValue)).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.BYTE:
                            // Convert.ToByte accepts 0..255, and the value is widened to a word.
                            // For example, 200 goes out as 0x00C8, which clears the upper byte of
                            // the target word.
                            byte byteValue2 = Convert.ToByte(value);
                            result = plc.Write(address, Convert.ToInt16(byteValue2)).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.UINT16:
                            UInt16 uint16Value = Convert.ToUInt16(value);
                            result = plc.Write(address, uint16Value).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.DOUBLE:
                            double doubleValue = Convert.ToDouble(value);
                            result = plc.Write(address, doubleValue).IsSuccess;
                            break;
                        case (int)EnumTagTypeID.BYTES:
                            string bytesText = value.ToString();
                            // The text is encoded as ASCII with no terminator. For example, "AB"
                            // writes the two bytes 0x41 0x42, and any non-ASCII character becomes
                            // '?' (0x3F). The byte count follows the text length, not the tag's
                            // Length.
                            byte[] bytesValue = Encoding.ASCII.GetBytes(bytesText);
                            result = plc.Write(address, bytesValue).IsSuccess;
                            break;
                    }
                }
                else {
                    result = false;
                }
            }
            else {
                MesMonitorLog.WriteLog(Enum_LogType.Write, "DeviceNetDriver", "在参数表中不存在的参数ID为:" + tagID);
            }
            return result;
        }

        /// <summary>
        /// 读取数据--返回已经转换后的类型
        /// </summary>
        /// <param name="tagID">数据Id</param>
        /// <param name="tag">数据值</param>
        /// <returns>是否转换成功:True成功/False失败</returns>
        private bool ReadTag_Fins(string tagID, out TagFormat tag) {
            // Reads one tag and returns it through the out parameter with TagValue, Code and
            // Message filled in. The return value comes from templatereadtag, which receives the
            // library result and the tag by ref. False also comes back for an unknown ID, a
            // missing connection or an offline PLC.
            bool result = false;
            // If the ID is not in Cache_Tag, tag keeps this default and only an alarm is logged.
            tag = default(TagFormat);
            ConcurrentDictionary<string, object> tagList = DriverCache[CacheType.Cache_Tag];
            if (tagList.ContainsKey(tagID.ToString())) {
                tag = (TagFormat)tagList[tagID.ToString()];
                int errorCode;
                string errorMessage;
                // Value, code and message are preset to the Undefined error before the read, so an
                // unlisted type ID leaves the tag in that error state.
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out errorCode, out errorMessage);
                // TagValue holds the error code as text. A caller must therefore check Code, not
                // TagValue alone, to tell a failed read from real data.
                tag.TagValue = errorCode.ToString();
                tag.Code = errorCode;
                tag.Message = errorMessage ?? "";
                OmronFinsNet plc = (OmronFinsNet)TagIDSeekConn(tagID);
                if (plc == null) {
                    // With no connection, Code and Message switch to Offline, while TagValue keeps
                    // the Undefined code text set above.
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out errorCode, out errorMessage);
                    tag.Code = errorCode;
                    tag.Message = errorMessage ?? "";
                    return false;
                }
                if (IsOnLinePLC(plc.IpAddress)) {
                    // Reads use TagDbAndStartAdrWrite, the same address the write methods use.
                    string address = tag.TagDbAndStartAdrWrite;
                    int typeID = tag.TagTypeID;
                    switch (typeID) {
                        case (int)EnumTagTypeID.INT16:
                            OperateResult<short> int16Result = plc.ReadInt16(address);
                            result = templatereadtag<short>(int16Result, ref tag);
                            break;
                        case (int)EnumTagTypeID.INT32:
                            OperateResult<int> int32Result = plc.ReadInt32(address);
                            result = templatereadtag<int>(int32Result, ref tag);
                            break;
                        case (int)EnumTagTypeID.FLOAT:
                            OperateResult<float> floatResult = plc.ReadFloat(address);
                            result = templatereadtag<float>(floatResult, ref tag);
                            break;
                        case (int)EnumTagTypeID.UINT64:
                            OperateResult<UInt64> uint64Result = plc.ReadUInt64(address);
                            result = templatereadtag<UInt64>(uint64Result, ref tag);
                            break;
                        case (int)EnumTagTypeID.STRING:
                            // The tag's Length, cast to ushort, sets the read size. It must lie in
                            // 0..65535 to pass through the cast unchanged.
                            OperateResult<string> stringResult = plc.ReadString(address, (ushort)tag.Length);
                            result = templatereadtag<string>(stringResult, ref tag);
                            break;
                        case (int)EnumTagTypeID.BOOL:
                            OperateResult<bool> boolResult = plc.ReadBool(address);
                            result = templatereadtag<bool>(boolResult, ref tag);
                            break;
                        // Type ID 16 and BYTE share one word read. A signed -1 written as 0xFFFF
                        // reads back as short -1, and an unsigned 200 reads back as 200.
                        case 16:
                        case (int)EnumTagTypeID.BYTE:
                            // Byte tags are written as one word, so they are read as one word.
                            OperateResult<short> byteResult = plc.ReadInt16(address);
                            result = templatereadtag<short>(byteResult, ref tag);
                            break;
                        case (int)EnumTagTypeID.UINT16:
                            OperateResult<ushort> uint16Result = plc.ReadUInt16(address);
                            result = templatereadtag<ushort>(uint16Result, ref tag);
                            break;
                        case (int)EnumTagTypeID.DOUBLE:
                            OperateResult<double> doubleResult = plc.ReadDouble(address);
                            result = templatereadtag<double>(doubleResult, ref tag);
                            break;
                        case (int)EnumTagTypeID.BYTES:
                            // The write path sizes the data by the text, but here the read size
                            // comes from the tag's Length.
                            OperateResult<byte[]> bytesResult = plc.Read(address, (ushort)tag.Length);
                            result = templatereadtag<byte[]>(bytesResult, ref tag);
                            break;
                    }
                    // Any nonzero code, whether left from the preset or set by templatereadtag,
                    // replaces Message with a composed text naming the tag ID, TagDbAndStartAdr
                    // and the code. That text is logged as an alarm, and the ErrorHandler message
                    // is overwritten.
                    if (tag.Code != 0) {
                        string message = "从ID:" + tagID.ToString() + "中读取了数据为:" + tag.TagDbAndStartAdr + "错误代码:" + tag.Code.ToString() + "--写入日志";
                        tag.Message = message;
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DeviceNetDriver", message);
                    }
                }
                else {
                    // An offline PLC returns false without logging and leaves the Undefined preset
                    // on the tag.
                    result = false;
                }
            }
            else {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DeviceNetDriver", "在参数表中不存在的参数ID为:" + tagID);
            }
            return result;
        }

        /// <summary>
        /// 根据TagID读取数据--按照OPCUA设计
        /// </summary>
        /// <param name="opID">设备ID</param>
        /// <param name="cdPlcTag">Tag列表</param>
        /// <returns>是否转换成功:True成功/False失败</returns>
        private bool ReadOpQualityData_Fins(string opID, out ConcurrentDictionary<string, object> cdPlcTag) {
            // Returns the list read's result; a missing opID or key throws
            // KeyNotFoundException and a wrong stored type throws InvalidCastException.
            cdPlcTag = null;
            // Lookup runs through cache levels. The operation ID selects a device entry, and that
            // entry's TagAdrListTagFormat key holds the tag dictionary that gets read.
            ConcurrentDictionary<string, object> qualityList = DriverCache[CacheType.Cache_OpQualityDataList];//所有设备质量测试目录
            ConcurrentDictionary<string, object> deviceData = (ConcurrentDictionary<string, object>)qualityList[opID];//某台设备质量数据列表
            string startAddress = (string)deviceData[CacheType.TagStartAdr];//开始地址
            UInt16 maxLength = (UInt16)deviceData[CacheType.TagAdrListMaxLength];//需要读取的字节数据长度
            ConcurrentDictionary<string, object> tagList = (ConcurrentDictionary<string, object>)deviceData[CacheType.TagAdrListTagFormat];//地址列表
            string ipAddress = OpSeekIp(opID);
            // ReadTagList_Fins replaces only the local tagList reference with a new dictionary.
            // The dictionary stored in the cache entry is not swapped out; only cdPlcTag points at
            // the new one.
            bool readResult = ReadTagList_Fins(ref tagList, out string errorMessage);
            // cdPlcTag receives the list returned by ReadTagList_Fins, which is null if that read
            // threw; the method then returns false.
            cdPlcTag = tagList;
            return readResult;
        }

        /// <summary>
        /// 根据TagID读取数据--按照OPCUA设计
        /// </summary>
        /// <param name="opID">设备ID</param>
        /// <param name="cdPlcTag">Tag列表</param>
        /// <returns>是否转换成功:True成功/False失败</returns>
        private bool ReadOpQualityDataQd_Fins(string opID, out ConcurrentDictionary<string, object> cdPlcTag) {
            // Follows the same path as the non-Qd reader but starts from
            // Cache_OpQualityDataList_Qd, so the operation ID must be registered there. A missing
            // ID throws KeyNotFoundException rather than returning false.
            cdPlcTag = null;
            ConcurrentDictionary<string, object> qualityList = DriverCache[CacheType.Cache_OpQualityDataList_Qd];//所有设备质量测试目录
            ConcurrentDictionary<string, object> deviceData = (ConcurrentDictionary<string, object>)qualityList[opID];//某台设备质量数据列表
            string startAddress = (string)deviceData[CacheType.TagStartAdr];//开始地址
            UInt16 maxLength = (UInt16)deviceData[CacheType.TagAdrListMaxLength];//需要读取的字节数据长度
            ConcurrentDictionary<string, object> tagList = (ConcurrentDictionary<string, object>)deviceData[CacheType.TagAdrListTagFormat];//地址列表
            string ipAddress = OpSeekIp(opID);
            bool readResult = ReadTagList_Fins(ref tagList, out string errorMessage);
            // cdPlcTag is null when ReadTagList_Fins caught an exception, and holds the new
            // dictionary otherwise.
            cdPlcTag = tagList;
            return readResult;
        }

        /// <summary>
        /// 根据IP地址读取数据--按照OPCUA设计
        /// </summary>
        /// <param name="ipAddress">IP地址</param>
        /// <param name="cdPlcTag">Tag列表</param>
        /// <returns>是否转换成功:True成功/False失败</returns>
        private bool ReadIpTagList_Fins(string ipAddress, out ConcurrentDictionary<string, object> cdPlcTag) {
            // Returns the list read's result; a missing IP key throws rather than returning
            // false.
            cdPlcTag = null;
            // Entries in Cache_IpSeekList are keyed by IP address and read with the same inner
            // keys as the quality-data entries.
            ConcurrentDictionary<string, object> ipList = DriverCache[CacheType.Cache_IpSeekList];
            ConcurrentDictionary<string, object> deviceData = (ConcurrentDictionary<string, object>)ipList[ipAddress];
            string startAddress = (string)deviceData[CacheType.TagStartAdr];//开始地址
            UInt16 maxLength = (UInt16)deviceData[CacheType.TagAdrListMaxLength];//需要读取的字节数据长度
            ConcurrentDictionary<string, object> tagList = (ConcurrentDictionary<string, object>)deviceData[CacheType.TagAdrListTagFormat];//地址列表
            // The IP only selects the cache entry. Inside ReadTag_Fins each tag's connection is
            // resolved again from its tag ID, so each tag is read through whatever connection its
            // ID maps to.
            bool readResult = ReadTagList_Fins(ref tagList, out string errorMessage);
            cdPlcTag = tagList;
            return readResult;
        }

        /// <summary>
        /// 根据IP地址读取数据--按照OPCUA设计
        /// </summary>
        /// <param name="ipAddress">IP地址</param>
        /// <param name="groupName">分组</param>
        /// <param name="cdPlcTag">Tag列表</param>
        /// <returns>是否转换成功:True成功/False失败</returns>
        private bool ReadIpGroupMonitor_Fins(string ipAddress, string groupName, out ConcurrentDictionary<string, object> cdPlcTag) {
            // Looks up the tag dictionary in Cache_IpGroupMonitorList by IP, then by group name.
            // Every lookup and cast sits inside the try, so a missing IP or group, or a wrong
            // stored type, returns false with cdPlcTag still null.
            cdPlcTag = null;
            try {
                ConcurrentDictionary<string, object> monitorList = DriverCache[CacheType.Cache_IpGroupMonitorList];
                ConcurrentDictionary<string, object> groupList = (ConcurrentDictionary<string, object>)monitorList[ipAddress];
                ConcurrentDictionary<string, object> groupData = (ConcurrentDictionary<string, object>)groupList[groupName];
                string startAddress = (string)groupData[CacheType.TagStartAdr];//开始地址
                UInt16 maxLength = (UInt16)groupData[CacheType.TagAdrListMaxLength];//需要读取的字节数据长度
                ConcurrentDictionary<string, object> tagList = (ConcurrentDictionary<string, object>)groupData[CacheType.TagAdrListTagFormat];//地址列表
                string errorMessage;
                // ReadTagList_Fins catches its own exceptions, so the catch below only sees
                // failures from the cache lookups and casts.
                bool readResult = ReadTagList_Fins(ref tagList, out errorMessage);
                cdPlcTag = tagList;
                return readResult;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// 读取一个具有连续内存的数据块的值
        /// </summary>
        /// <param name="opID"></param>
        /// <param name="startAddress"></param>
        /// <param name="length"></param>
        /// <param name="buffer"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>
        private bool ReadOpBlock_Fins(string opID, string startAddress, ushort length, out byte[] buffer, out ConcurrentDictionary<string, object> cdPlcTag) {
            // Reads one contiguous byte range for an operation and spreads it over that
            // operation's tag dictionary from Cache_OpQualityDataList. There are three outcomes.
            // With no connection, every tag is marked Offline and the method returns false with
            // cdPlcTag null. With no data, every tag is marked GroupReadOverLength and it returns
            // false with cdPlcTag set. With data, the buffer is split into the tags and it returns
            // true.
            cdPlcTag = null;
            buffer = null;
            ConcurrentDictionary<string, object> qualityList = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> deviceData = (ConcurrentDictionary<string, object>)qualityList[opID];
            ConcurrentDictionary<string, object> tagList = (ConcurrentDictionary<string, object>)deviceData[CacheType.TagAdrListTagFormat];
            // The connection here is resolved by operation ID, not by IP.
            OmronFinsNet plc = (OmronFinsNet)OpSeekConn(opID);
            if (plc == null) {
                // Logging happens only when isWriteMonitorLog is exactly 1; any other value
                // suppresses it.
                if (isWriteMonitorLog == 1) {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DeviceNetDriver", "(读取数据)从设备Ip:" + opID + "中读取数据:" + startAddress + "的长度为:" + length);
                }
                int errorCode;
                string errorMessage;
                ErrorHandler.GetErrorContent(ErrorCode.Offline, out errorCode, out errorMessage);
                // Each tag is written back under its own key with AddOrUpdate while the loop
                // enumerates. ConcurrentDictionary's enumerator allows this. The dictionary is the
                // one held in the cache, so other readers of that entry see the offline state.
                foreach (KeyValuePair<string, object> item in tagList) {
                    string key = item.Key;
                    TagFormat tag = (TagFormat)item.Value;
                    tag.TagValue = errorCode.ToString();
                    tag.Code = errorCode;
                    tag.Message = errorMessage ?? "";
                    tag.IsOnLine = false;
                    tagList.AddOrUpdate(key.ToString(), tag, (k, v) => tag);
                }
                return false;
            }
            else {
                if (IsOnLinePLC(plc.IpAddress)) {
                    // With the PLC online, buffer takes the library's Content directly. Failure is
                    // detected only by a null Content in the check below.
                    OperateResult<byte[]> readResult = plc.Read(startAddress, length);
                    buffer = readResult.Content;
                }
                else { buffer = null; }

                // An offline PLC and a read without content both land here, and both are reported
                // with the GroupReadOverLength code.
                if (buffer == null) {
                    int errorCode;
                    string errorMessage;
                    if (isWriteMonitorLog == 1) {
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DeviceNetDriver", "(读取数据)从设备Ip:" + opID + "中读取数据:" + startAddress + "的长度为:" + length);
                    }

                    ErrorHandler.GetErrorContent(ErrorCode.GroupReadOverLength, out errorCode, out errorMessage);
                    foreach (KeyValuePair<string, object> item in tagList) {
                        string key = item.Key;
                        TagFormat tag = (TagFormat)item.Value;
                        tag.TagValue = errorCode.ToString();
                        tag.Code = errorCode;
                        tag.Message = errorMessage ?? "";
                        tag.IsOnLine = false;
                        tagList.AddOrUpdate(key.ToString(), tag, (k, v) => tag);
                    }
                    cdPlcTag = tagList;
                    return false;
                }
                else {
                    // The device type looked up from the connection's IP is passed to
                    // BufferSplit.BufferToCD_CJ2M, which fills the tag dictionary by ref from the
                    // buffer. Its split message is not inspected, so true comes back once a buffer
                    // exists.
                    string deviceType = IpSeekDeviceType(plc.IpAddress);
                    string splitMessage;
                    BufferSplit.BufferToCD_CJ2M(deviceType, buffer, ref tagList, out splitMessage);
                    cdPlcTag = tagList;
                }
            }
            return true;
        }

        private bool ReadBytes_Fins(string ipAddress, string startAddress, ushort length, out byte[] buffer) {
            // Reads length bytes from startAddress on the connection found by IP and returns them
            // raw, without touching any tag. Returns false with buffer null when no connection is
            // registered, the PLC is offline, or the read yields no content. Both failure paths
            // write the same log text when isWriteMonitorLog is 1.
            buffer = null;
            OmronFinsNet plc = (OmronFinsNet)IpSeekConn(ipAddress);
            if (plc == null) {
                if (isWriteMonitorLog == 1) {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DeviceNetDriver", "(二进制数据读取) 从设备Ip: " + ipAddress + "中读取数据:" + startAddress + "的长度为:" + length);
                }
                return false;
            }

            if (IsOnLinePLC(plc.IpAddress)) {
                // As in ReadOpBlock_Fins, success is judged by a non-null Content rather than by
                // IsSuccess.
                OperateResult<byte[]> readResult = plc.Read(startAddress, length);
                buffer = readResult.Content;
            }
            else {
                buffer = null;
            }
            if (buffer == null) {
                if (isWriteMonitorLog == 1) {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DeviceNetDriver", "(二进制数据读取) 从设备Ip: " + ipAddress + "中读取数据:" + startAddress + "的长度为:" + length);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读依次读取列表中的数据
        /// </summary>
        /// <param name="cdPlcTag">参数表</param>
        /// <param name="errorMessage">错误信息</param>
        /// <returns>是否成功</returns>
        public bool ReadTagList_Fins(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage) {
            // Reads every tag in cdPlcTag through ReadTag_Fins, using each dictionary key as the
            // tag ID. The updated entries are collected into a new dictionary that replaces the
            // caller's reference. True means only that no exception occurred: a tag that fails to
            // read still lands in the result with its error code.
            ConcurrentDictionary<string, object> cdTagList = new ConcurrentDictionary<string, object>();
            try {
                foreach (KeyValuePair<string, object> pdPlcTagTemp in cdPlcTag) {
                    string mapTagID = pdPlcTagTemp.Key.ToString();
                    TagFormat tagTemp = (TagFormat)pdPlcTagTemp.Value;
                    TagFormat tagData;
                    // ReadTag_Fins's return value is ignored; the outcome is taken from the tag's
                    // Code instead.
                    ReadTag_Fins(mapTagID, out tagData);//读取数据

                    tagTemp.TagValue = tagData.TagValue;
                    tagTemp.Code = tagData.Code;
                    tagTemp.Message = tagData.Message;
                    // A tag counts as online exactly when its code is 0, so any nonzero code gives
                    // IsOnLine false.
                    tagTemp.IsOnLine = (tagData.Code == 0);
                    // The keys come from a dictionary, so they are unique and TryAdd always
                    // succeeds.
                    cdTagList.TryAdd(pdPlcTagTemp.Key, tagTemp);//加入缓冲区
                }
                errorMessage = "";
                cdPlcTag = cdTagList;
                return true;
            }
            catch (Exception ex) {
                // On any exception the partly built dictionary is dropped and the caller's
                // reference becomes null. errorMessage carries the full exception text, including
                // the stack trace.
                errorMessage = ex.ToString();
                cdPlcTag = null;
                return false;
            }
        }

        /// <summary>
        /// 连续写多个--三菱MC协议
        /// </summary>
        /// <param name="ipAddress">IP地址</param> 
        /// <param name="address">写入地址</param>
        /// <param name="values">写入的值</param>
        /// <returns>是否写入成功:True写入成功/False失败</returns>
        private bool WriteBytes_Melsec(string ipAddress, string address, byte[] values) {
            // Same flow as WriteBytes_Fins but over a MelsecMcNet connection. Returns false when
            // no connection is registered or the IP is offline, and otherwise returns the
            // library's IsSuccess.
            bool result = false;
            // The cast throws InvalidCastException if the IP maps to a connection of another type,
            // such as an OmronFinsNet.
            MelsecMcNet plc = (MelsecMcNet)IpSeekConn(ipAddress);
            if (plc == null) {
                return false;
            }
            if (IsOnLinePLC(ipAddress)) {
                result = plc.Write(address, values).IsSuccess;
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 写入单个--三菱MC协议,按参数类型转换后写入
        /// </summary>
        /// <param name="tagID">参数ID</param>
        /// <param name="value">写入的对象值</param>
        /// <returns>是否写入成功:True写入成功/False失败</returns>
        private bool WriteTag_Melsec(string tagID, object value) {
            // True only when a write was issued and succeeded.
            bool result = false;
            // Mirrors WriteTag_Fins using early returns. An unknown ID is logged and returns
            // false, and a missing connection or offline PLC returns false. Otherwise the type ID
            // selects the typed Write overload.
            ConcurrentDictionary<string, object> tagList = DriverCache[CacheType.Cache_Tag];
            if (!tagList.ContainsKey(tagID.ToString())) {
                MesMonitorLog.WriteLog(Enum_LogType.Write, "DeviceNetDriver", "在参数表中不存在的参数ID为:" + tagID);
                return result;
            }
            TagFormat tag = (TagFormat)tagList[tagID.ToString()];
            MelsecMcNet plc = (MelsecMcNet)TagIDSeekConn(tagID);
            if (plc == null) {
                return false;
            }
            if (!IsOnLinePLC(plc.IpAddress)) {
                return false;
            }
            string address = tag.TagDbAndStartAdrWrite;
            // A type ID with no case falls through without a write and returns false.
            switch (tag.TagTypeID) {
                case (int)EnumTagTypeID.INT16:
                    result = plc.Write(address, Convert.ToInt16(value)).IsSuccess;
                    break;
                case (int)EnumTagTypeID.INT32:
                    result = plc.Write(address, Convert.ToInt32(value)).IsSuccess;
                    break;
                case (int)EnumTagTypeID.FLOAT:
                    result = plc.Write(address, Convert.ToSingle(value)).IsSuccess;
                    break;
                case (int)EnumTagTypeID.UINT64:
                    result = plc.Write(address, Convert.ToUInt64(value)).IsSuccess;
                    break;
                case (int)EnumTagTypeID.STRING:
                    result = plc.Write(address, Convert.ToString(value)).IsSuccess;
                    break;
                case (int)EnumTagTypeID.BOOL:
                    // The text is lower-cased, so "On" writes true and "FALSE" writes false. Other
                    // text such as "0" writes nothing and returns false, and a null value throws
                    // here.
                    string boolText = value.ToString().ToLower();
                    if (boolText == "on" || boolText == "true") {
                        result = plc.Write(address, true).IsSuccess;
                    }
                    else if (boolText == "off" || boolText == "false") {
                        result = plc.Write(address, false).IsSuccess;
                    }
                    break;
                case 16:
                    // Convert.ToSByte throws for values outside -128..127 before the widening.
                    result = plc.Write(address, (short)Convert.ToSByte(value)).IsSuccess;
                    break;
                case (int)EnumTagTypeID.BYTE:
                    // Convert.ToByte accepts 0..255, and 255 is sent as the word 0x00FF.
                    result = plc.Write(address, (short)Convert.ToByte(value)).IsSuccess;
                    break;
                case (int)EnumTagTypeID.UINT16:
                    result = plc.Write(address, Convert.ToUInt16(value)).IsSuccess;
                    break;
                case (int)EnumTagTypeID.DOUBLE:
                    result = plc.Write(address, Convert.ToDouble(value)).IsSuccess;
                    break;
                case (int)EnumTagTypeID.BYTES:
                    // Uses ASCII, as in the OmronFinsNet path: one byte per character, '?' for
                    // characters outside ASCII, and no terminator.
                    result = plc.Write(address, Encoding.ASCII.GetBytes(value.ToString())).IsSuccess;
                    break;
            }
            return result;
        }

        #endregion
    }

}
