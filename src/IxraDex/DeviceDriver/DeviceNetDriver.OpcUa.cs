/*
 * Reads OPC UA tag values into cached TagFormat objects and polls monitored groups for value
 * changes. A single-tag read finds the tag in the shared Cache_Tag dictionary, resolves its client
 * connection, reads the node according to the tag type, and records value, code and message
 * through ExtractLockValue. The list readers find a tag list in one of several nested DriverCache
 * dictionaries and pass it to ReadTagList_OpcUa, which runs the single read for each tag and
 * returns a new result dictionary. The group monitor threads loop until isExitApp is set, compare
 * each fresh value with the cached one, and pass changes to UpDataCache and PushTag, while
 * MaintainDeviceConn publishes a device's online state and recreates its connection when it is
 * offline.
 */
using System;
using Opc.Ua;
using System.Text;
using System.Threading;
using System.Diagnostics;
using DeviceDriver_BasicData;
using System.Collections.Concurrent;
using System.Collections.Generic;
using OpcBasic;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        /// <summary>
        /// 读取单个Tag
        /// </summary>
        /// <param name="strTagID">Tag全局唯一ID</param>
        /// <param name="TagValue">Tag对象</param>
        /// <returns>布尔</returns>
        bool ReadSingleTag_NoNeed_AddTag(string strTagID, out TagFormat TagValue)
        {
            // success stays false unless a type case reaches ExtractLockValue and it returns true,
            // so unknown type IDs and every error branch return false.
            bool success = false;
            // TagValue is an out parameter and must be assigned on every path; when the tag ID is
            // found it is replaced by the cached object.
            TagValue = new TagFormat();
            ConcurrentDictionary<string, object> cdTag = DriverCache[CacheType.Cache_Tag];

            // Cache_Tag maps tag IDs to their TagFormat; an ID that is not there goes to the
            // TagNotCaChe branch at the end.
            if (cdTag.ContainsKey(strTagID.ToString())) //所有已监控标签
            {
                TagValue = (TagFormat)cdTag[strTagID.ToString()];

                //读取标签
                int intErCode;
                string strErMsg;
                // The Undefined code is preset so the tag reports a failure when no case
                // overwrites it, for example a TagTypeID that falls to the default branch.
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out intErCode, out strErMsg);
                TagValue.TagValue = intErCode.ToString();
                TagValue.Code = intErCode;
                TagValue.Message = strErMsg == null ? "" : strErMsg;

                // TagIDSeekConn resolves the connection for this tag; the cast means the lookup
                // must return an OpcUaClient or null, otherwise an InvalidCastException propagates
                // to the caller.
                OpcUaHelper.OpcUaClient PLCConnClient = (OpcUaHelper.OpcUaClient)TagIDSeekConn(strTagID); //获取标签对应连接
                // With no connection the tag gets the Offline code, value and message, and the
                // method returns false without checking the device state.
                if (PLCConnClient == null)
                {
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out intErCode, out strErMsg); //获取错误信息
                    TagValue.TagValue = intErCode.ToString();
                    TagValue.Code = intErCode;
                    TagValue.Message = strErMsg == null ? "" : strErMsg;
                    TagValue.IsOnLine = false;

                    return false;
                }

                // The device state is checked by the tag's IP; the else branch below fills the
                // same Offline error as a missing connection.
                if (IsOnLinePLC(TagValue.IP)) //在线
                {
                    object value = null;
                    // DbName holds the node ID text passed to NodeId; for METHOD tags it holds
                    // three '^'-separated parts instead.
                    string strDbAdr = TagValue.DbName; //DBN.X
                    int tagType = TagValue.TagTypeID; //标签类型

                    // Each case reads the node once and converts its wrapped value to the tag's
                    // CLR type; read or conversion exceptions are not caught here, and
                    // ReadTagList_OpcUa catches them per tag.
                    switch (tagType)
                    {
                        case (int)EnumTagTypeID.BOOL: //Bool
                            value = Convert.ToBoolean(PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value);
                            success = ExtractLockValue(value, ref TagValue);

                            break;
                        case (int)EnumTagTypeID.BYTE: //Byte
                            value = Convert.ToByte(PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value);

                            success = ExtractLockValue(value, ref TagValue);

                            break;
                        case (int)EnumTagTypeID.UINT16: //UShort
                            value = Convert.ToUInt16(PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value);

                            success = ExtractLockValue(value, ref TagValue);

                            break;
                        // This case converts the value to double.
                        case (int)EnumTagTypeID.DOUBLE: //UInt
                            value = Convert.ToDouble(PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value);

                            success = ExtractLockValue(value, ref TagValue);
                            break;
                        // Type ID 16 is matched by its literal number rather than an enum member,
                        // and the value is converted to sbyte.
                        case 16: //SByte
                            value = Convert.ToSByte(PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value);

                            success = ExtractLockValue(value, ref TagValue);

                            break;
                        case (int)EnumTagTypeID.INT16:  //Short
                            value = Convert.ToInt16(PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value);

                            success = ExtractLockValue(value, ref TagValue);

                            break;
                        case (int)EnumTagTypeID.INT32:  //Int
                            value = Convert.ToInt32(PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value);
                            success = ExtractLockValue(value, ref TagValue);

                            break;
                        case (int)EnumTagTypeID.FLOAT: //Float
                            // The value goes through its string form and float.Parse, which uses
                            // the current culture's number format.
                            value = float.Parse(PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value.ToString());
                            success = ExtractLockValue(value, ref TagValue);

                            break;
                        case (int)EnumTagTypeID.STRING: //String
                            // Strings are stored as the value's ToString text; a null node value
                            // throws NullReferenceException here.
                            value = PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value.ToString();
                            success = ExtractLockValue(value, ref TagValue);

                            break;
                        case (int)EnumTagTypeID.UINT64: //ULong
                            value = Convert.ToUInt64(PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value);
                            success = ExtractLockValue(value, ref TagValue);
                            break;
                        case (int)EnumTagTypeID.BYTES://byte数组
                            // as byte[] gives null when the node value is not a byte array, and
                            // ExtractLockValue then stores null as the tag value and reports
                            // success.
                            value = PLCConnClient.ReadNode(new NodeId(strDbAdr)).WrappedValue.Value as byte[];
                            success = ExtractLockValue(value, ref TagValue);
                            break;
                        case (int)EnumTagTypeID.OBJECT://配方
                            // The DataValue's Value is stored as it is, with no conversion.
                            value = PLCConnClient.ReadNode(new NodeId(strDbAdr)).Value;
                            success = ExtractLockValue(value, ref TagValue);
                            break;
                        case (int)EnumTagTypeID.METHOD://function方法
                            // For example "ns=2;s=Obj^ns=2;s=M^5" calls method M on object Obj
                            // with argument 5 as a ushort; an address with fewer than three parts
                            // throws IndexOutOfRangeException.
                            string[] methodParts = strDbAdr.Split('^');
                            string objectId = methodParts[0];
                            string methodId = methodParts[1];
                            string methodArg = methodParts[2];
                            // The default result is the GroupReadOverLength code as text, which
                            // ExtractLockValue treats as a failure; it remains when the call
                            // throws.
                            object intErr = ((int)ErrorCode.GroupReadOverLength).ToString();//长度超
                            try
                            {
                                // Session.Call returns the method's output arguments and the first
                                // one becomes the tag value; an empty result or a bad argument
                                // throws and is swallowed, so the default stays.
                                intErr = PLCConnClient.Session.Call((NodeId)objectId, (NodeId)methodId, Convert.ToUInt16(methodArg))[0];
                            }
                            catch (Exception)
                            {
                            }
                            success = ExtractLockValue(intErr, ref TagValue);
                            break;
                        default:
                            break;
                    }

                    //标签读取失败处理 - 记录日志
                    if (TagValue.Code != 0)
                    {
                        // Any nonzero code after the read, including the preset Undefined code or
                        // GroupReadOverLength, replaces the message with this text and writes an
                        // alarm log entry.
                        string strErMsg_new = "读取" + strTagID.ToString() + "失败，" + TagValue.TagDbAndStartAdr + "，标签错误代码：" + TagValue.Code.ToString() + "，数据类型：";
                        TagValue.Message = strErMsg_new;
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "错误", strErMsg_new);
                    }
                }
                else //离线
                {
                    // An unreachable device gets the Offline code and IsOnLine false, just like a
                    // missing connection.
                    success = false;
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out intErCode, out strErMsg);
                    TagValue.TagValue = intErCode.ToString();
                    TagValue.Code = intErCode;
                    TagValue.Message = strErMsg == null ? "" : strErMsg;
                    TagValue.IsOnLine = false;
                }
            }
            else //标签ID不存在
            {
                // An unknown ID is logged and returned with the TagNotCaChe code on a new
                // TagFormat that is not in the cache.
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "错误", "标签ID无效..." + strTagID);

                int intErCode;
                string strErMsg;
                ErrorHandler.GetErrorContent(ErrorCode.TagNotCaChe, out intErCode, out strErMsg); // 无缓存
                TagValue.TagValue = intErCode.ToString();
                TagValue.Code = intErCode;
                TagValue.Message = strErMsg == null ? "" : strErMsg;
                TagValue.IsOnLine = false;

            }
            return success;
        }

        /// <summary>
        /// 通过通讯设备名称（IP地址）和全局唯一Tag名获取数组缓存地址
        /// </summary>
        /// <param name="strConnName"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>
        bool ReadAllPlcTags(string strConnName, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            // Cache_OpQualityDataList is keyed by connection name, and each entry holds its tag
            // list under TagAdrListTagFormat; a missing key throws KeyNotFoundException, which is
            // not caught here.
            cdPlcTag = null;
            ConcurrentDictionary<string, object> cdqualityData = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> cdTime = (ConcurrentDictionary<string, object>)cdqualityData[strConnName];
            ConcurrentDictionary<string, object> plcTag = (ConcurrentDictionary<string, object>)cdTime[CacheType.TagAdrListTagFormat];
            string errorMessage;
            // ReadTagList_OpcUa replaces only the local reference with a new result dictionary
            // (null on failure), so the dictionary stored in the cache is not swapped out.
            bool readResult = ReadTagList_OpcUa(ref plcTag, out errorMessage);
            cdPlcTag = plcTag;

            return readResult;
        }

        /// <summary>
        /// 读总成上传所有tag
        /// </summary>
        /// <param name="strConnName"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>
        bool ReadAllPlcTags_Qd(string strConnName, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;
            // Same lookup and read as ReadAllPlcTags, taken from the Cache_OpQualityDataList_Qd
            // cache instead.
            ConcurrentDictionary<string, object> cdqualityData = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
            ConcurrentDictionary<string, object> cdTime = (ConcurrentDictionary<string, object>)cdqualityData[strConnName];
            ConcurrentDictionary<string, object> plcTag = (ConcurrentDictionary<string, object>)cdTime[CacheType.TagAdrListTagFormat];
            string errorMessage;
            bool readResult = ReadTagList_OpcUa(ref plcTag, out errorMessage);
            cdPlcTag = plcTag;

            return readResult;
        }

        /// <summary>
        /// 通过插件名获取对应所有TagList
        /// </summary>
        /// <param name="plugInName"></param>
        /// <returns></returns>
        bool GetPlugInTagList(string plugInName, out ConcurrentDictionary<string, object> result)
        {
            result = null;

            //获取标签发送组
            ConcurrentDictionary<string, object> cdqualityData = DriverCache[CacheType.Cache_IpSeekList];
            // Cache_IpSeekList is keyed by plug-in name; a missing name throws
            // KeyNotFoundException to the caller.
            ConcurrentDictionary<string, object> TagList = (ConcurrentDictionary<string, object>)cdqualityData[plugInName];
            ConcurrentDictionary<string, object> TagFormat = (ConcurrentDictionary<string, object>)TagList[CacheType.TagAdrListTagFormat];
            string errorMessage;
            bool readResult = ReadTagList_OpcUa(ref TagFormat, out errorMessage);
            result = TagFormat;

            return readResult;
        }

        /// <summary>
        /// 获取对应通讯组所有信号
        /// </summary>
        /// <param name="strConnName">通讯组</param>
        /// <param name="cdPlcTag">数组</param>
        /// <returns>true是Tag转换成功，false失败</returns>
        bool GetGroupAllTagList(string strIpAdress, string strGroup, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;
            try
            {
                // This is a three-level lookup, IP to group to tag list; a missing key or a bad
                // cast is caught, returning false with cdPlcTag null.
                ConcurrentDictionary<string, object> cdqualityData = DriverCache[CacheType.Cache_IpGroupMonitorList];

                ConcurrentDictionary<string, object> cdGroup = (ConcurrentDictionary<string, object>)cdqualityData[strIpAdress]; // 获取通讯组连接组
                ConcurrentDictionary<string, object> cdstrGroup = (ConcurrentDictionary<string, object>)cdGroup[strGroup]; //获取组名连接组 = strGroup
                ConcurrentDictionary<string, object> plcTag = (ConcurrentDictionary<string, object>)cdstrGroup[CacheType.TagAdrListTagFormat];

                string errorMessage;
                bool readResult = ReadTagList_OpcUa(ref plcTag, out errorMessage);
                cdPlcTag = plcTag;

                return readResult;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 读取Tag列表
        /// </summary>
        /// <param name="plctag">Tag列表</param>
        /// <param name="errorMessage">错误提示</param>
        /// <returns>布尔</returns>
        public bool ReadTagList_OpcUa(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // The results go into a new dictionary that replaces the caller's reference only after
            // the whole loop completes; an exception outside the per-tag catch sets the reference
            // to null instead.
            ConcurrentDictionary<string, object> cdPlcTagQualityResult = new ConcurrentDictionary<string, object>();
            try
            {
                foreach (KeyValuePair<string, object> kv in cdPlcTag)
                {
                    string TagID = kv.Key.ToString();
                    // A value that is not a TagFormat throws InvalidCastException into the outer
                    // catch, which fails the whole list.
                    TagFormat tagValue = (TagFormat)kv.Value;
                    // If the single read throws, the tag value is left as -1 and the tag is marked
                    // failed and not online.
                    object value = -1;
                    try
                    {
                        TagFormat TagResultValue;
                        // The boolean result is ignored and the state comes from Code: IsOnLine is
                        // true only when Code is 0, so a missing connection gives the Offline code
                        // and IsOnLine false.
                        ReadSingleTag_NoNeed_AddTag(TagID, out TagResultValue); //获取Tag结果
                        // After a failed read this is the error code as text, for example the
                        // Offline code, not device data.
                        value = TagResultValue.TagValue;
                        tagValue.Code = TagResultValue.Code;
                        tagValue.Message = TagResultValue.Message;
                        tagValue.IsOnLine = TagResultValue.Code == 0;

                    }
                    catch (Exception ex)
                    {
                        // A thrown read stores the SysRetuen code with the exception's message in
                        // place of the handler's text.
                        ErrorHandler.GetErrorContent(ErrorCode.SysRetuen, out int code, out string _);
                        tagValue.Code = code;
                        tagValue.Message = ex.Message;
                        tagValue.IsOnLine = false;
                    }
                    tagValue.TagValue = value;

                    // Keys come from the source dictionary, so each tag is added once.
                    cdPlcTagQualityResult.TryAdd(kv.Key, tagValue);
                }
                errorMessage = "";
                cdPlcTag = cdPlcTagQualityResult;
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
        /// 返回标签值
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="Format"></param>
        /// <returns></returns>
        bool ExtractLockValue<T>(T Value, ref TagFormat Format)
        {
            // The method call (type 41) marks its failure with the GroupReadOverLength code as
            // text; a number read from the device is data, even when it equals that code.
            if (Value is string && Value.ToString() == ((int)ErrorCode.GroupReadOverLength).ToString())
            {
                // The failure sets both the value and the code to GroupReadOverLength's code and
                // returns false, so the METHOD case reports no success.
                int errorCode; //长度超
                string strErMsg;
                ErrorHandler.GetErrorContent(ErrorCode.GroupReadOverLength, out errorCode, out strErMsg);
                Format.TagValue = errorCode.ToString();
                Format.Code = errorCode;
                Format.Message = strErMsg == null ? "" : strErMsg;

                return false;
            }
            else
            {
                // Byte arrays are stored as ASCII text, for example {0x41, 0x42} becomes "AB";
                // bytes above 127 decode as '?'.
                if (Value is Byte[])//获得二进制数据集
                {
                    Format.TagValue = Encoding.ASCII.GetString(Value as byte[]);
                }
                else
                {
                    // Every other value, including null, is stored unchanged.
                    Format.TagValue = Value;
                }

                int errorCode;
                string strErMsg;
                // Success is reported with the NoError code; ReadTagList_OpcUa marks a tag online
                // only when Code equals 0.
                ErrorHandler.GetErrorContent(ErrorCode.NoError, out errorCode, out strErMsg);
                Format.Code = errorCode;
                Format.Message = strErMsg == null ? "" : strErMsg;

                return true;
            }
        }

        /// <summary>
        /// 开始通讯监测 - 指定组
        /// </summary>
        /// <param name="IP_Device_Name_Group">IP与监控组名</param>
        void MonitorGroupThread_OpcUa(object IP_Device_Name_Group)
        {
            // The thread argument is a List<string> holding the IP first and the group name
            // second; a shorter list throws before any polling starts.
            List<string> list = (List<string>)IP_Device_Name_Group;
            string IP = list[0];
            string Group = list[1];

            ConcurrentDictionary<string, object> cdqualityData = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> channelGroups = (ConcurrentDictionary<string, object>)cdqualityData[IP];

            ConcurrentDictionary<string, object> cdGroups = (ConcurrentDictionary<string, object>)channelGroups[Group]; //cdGroups为监测组下标签data

            // The group settings are unboxed to exact types, so the maximum length must be stored
            // as ushort and the interval and monitor flag as int, otherwise InvalidCastException
            // ends the thread.
            string strStart = (string)cdGroups[CacheType.TagStartAdr];//起始地址
            ushort iMaxLen = (ushort)cdGroups[CacheType.TagAdrListMaxLength];//最大地址
            ConcurrentDictionary<string, object> TrgSingleTagGroup = (ConcurrentDictionary<string, object>)cdGroups[CacheType.TagAdrListTagFormat];

            int intMinT = 1000;
            intMinT = (int)cdGroups[CacheType.GroupMonitorInterval];//周期时间

            int intMonitor = 0;
            intMonitor = (int)cdGroups[CacheType.GroupIsMonitor];//是否监控

            // Only a GroupIsMonitor of 1 starts polling; any other value returns at once and the
            // thread ends.
            if (intMonitor == 1)
            {
                while (true)//循环
                {
                    // The loop stops only when isExitApp is true; exceptions from a read are
                    // logged and polling continues.
                    if (isExitApp)
                    {
                        break;
                    }
                    try
                    {
                        ReadGroupAndCompare(IP, Group, strStart, iMaxLen, TrgSingleTagGroup);//读组所有Tag
                    }
                    catch (Exception ex)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "错误", "***ReadPLC_ByIpGroup>>" + ex.ToString());
                    }
                    // The interval is in milliseconds and follows each pass, so the time a pass
                    // takes adds to the period.
                    Thread.Sleep(intMinT);
                }
            }
        }

        /// <summary>
        /// 读取组内所有标签数据
        /// </summary>
        void ReadGroupAndCompare(string strIP, string Group, string strStart, ushort iMaxLen, ConcurrentDictionary<string, object> trgSingleTagGroup)
        {
            TagFormat _trgVValue, _trgEValue;

            Stopwatch sw = new Stopwatch();
            sw.Start();

            //读取组内Tag 结果至传入对象 temp，ReadResult 里面存的是值
            if (currentReadType != 1)
            {
                // currentReadType 1 selects the simulated read; any other value reads the device
                // through GetGroupAllTagList, which overwrites the parameter with a fresh result
                // dictionary, or null on failure.
                GetGroupAllTagList(strIP, Group, out trgSingleTagGroup);
            }
            else if (currentReadType == 1)
            {
                ReadPLC_ByIpGroup_SIM(strIP, Group, out trgSingleTagGroup);
            }
            if (trgSingleTagGroup == null)
            {
                // A null result means the read failed, and the pass ends without comparing
                // anything.
                return;
            }

            //值的比较
            foreach (KeyValuePair<string, object> kv in trgSingleTagGroup)
            {
                //先取出相应的cache
                _trgVValue = (TagFormat)DriverCache[CacheType.Cache_Tag][kv.Key.ToString()];
                // _trgVValue is the last value stored in Cache_Tag and _trgEValue the fresh read;
                // a key missing from Cache_Tag throws KeyNotFoundException, which ends the pass
                // and is logged by the monitor loop.
                _trgEValue = (TagFormat)trgSingleTagGroup[kv.Key.ToString()];

                // In simulation mode, tags whose IsMonitor is not 1 are skipped.
                if (currentReadType == 1)
                {
                    if (_trgEValue.IsMonitor != 1)
                    {
                        continue;
                    }
                }
                //比较
                if (_trgVValue.TagValue.ToString() != _trgEValue.TagValue.ToString())
                {
                    // Values are compared by their ToString text, so int 5 and string "5" count as
                    // equal, and a null TagValue on either side throws NullReferenceException.
                    string timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                    // GetTime derives how long the old value lasted from its timestamp; the old
                    // value and timestamp are copied onto the new object before it gets the new
                    // timestamp.
                    _trgEValue.TagKeepTime = GetTime(_trgVValue.TimeStamp);   //标签值保持得时间
                    _trgEValue.TagValueBefore = _trgVValue.TagValue;          //赋给变化前的标签值           
                    _trgEValue.TimeStampBefore = _trgVValue.TimeStamp;        //保存 变化前的时间戳  
                    // Every field is set before UpDataCache stores the new object and PushTag
                    // records it together with the previous one.
                    _trgEValue.TimeStamp = timeStamp;

                    //把对象增加到标签变化队列里
                    UpDataCache(kv.Key.ToString(), _trgEValue);

                    //把对象增加到标签变化记录
                    PushTag(timeStamp, 0, _trgVValue, _trgEValue);
                }

                // The 1 ms pause follows every tag, so a group of 200 tags adds at least 200 ms to
                // each pass.
                Thread.Sleep(1);
            }

            sw.Stop();
        }

        /// <summary>
        /// 开始通讯监测 - 指定组
        /// </summary>
        /// <param name="IP_Device_Name_Group">IP与监控组名</param>
        void MonitorGroupByAddress(object IP_Device_Name_Group) // 分组
        {
            List<string> list = (List<string>)IP_Device_Name_Group;
            string IP = list[0];
            string Group = list[1];

            ConcurrentDictionary<string, object> cdqualityData = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> channelGroups = (ConcurrentDictionary<string, object>)cdqualityData[IP];
            ConcurrentDictionary<string, object> cdGroups = (ConcurrentDictionary<string, object>)channelGroups[Group];
            string strStart = (string)cdGroups[CacheType.TagStartAdr];
            ushort iMaxLen = (ushort)cdGroups[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> TrgSingleTagGroup = (ConcurrentDictionary<string, object>)cdGroups[CacheType.TagAdrListTagFormat];

            int intMinT = 1000;
            intMinT = (int)cdGroups[CacheType.GroupMonitorInterval];

            int intMonitor = 0;
            intMonitor = (int)cdGroups[CacheType.GroupIsMonitor];

            // Same setup and argument rules as MonitorGroupThread_OpcUa, but isExitApp is tested
            // before each pass, so a thread started after exit runs no pass.
            if (intMonitor == 1)
            {
                // Like MonitorGroupThread_OpcUa, the loop stops when isExitApp is set.
                while (!isExitApp)
                {
                    try
                    {
                        // Each pass reads and compares the group through SeekAllSingleTag.
                        SeekAllSingleTag(IP, Group, strStart, iMaxLen, TrgSingleTagGroup);
                    }
                    catch (Exception ex)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "错误", "***ReadPLC_ByIpGroup>>" + ex.ToString());
                    }
                    Thread.Sleep(intMinT);
                }
            }
        }


        /// <summary>
        /// 读取组内所有标签数据
        /// </summary>
        void SeekAllSingleTag(string strIP, string Group, string strStart, ushort iMaxLen, ConcurrentDictionary<string, object> trgSingleTagGroup)
        {
            TagFormat _trgVValue, _trgEValue;

            Stopwatch sw = new Stopwatch();
            sw.Start();

            //读取组内Tag 结果至传入对象 temp，ReadResult 里面存的是值
            if (currentReadType != 1)
            {
                // ReadPLC_ByIpGroup gets the start address and maximum length and returns its
                // result through ref; this is the only step that differs from ReadGroupAndCompare.
                ReadPLC_ByIpGroup(strIP, Group, strStart, iMaxLen, ref trgSingleTagGroup);
            }
            else if (currentReadType == 1)
            {
                ReadPLC_ByIpGroup_SIM(strIP, Group, out trgSingleTagGroup);
            }
            // A null result ends the pass without comparing.
            if (trgSingleTagGroup == null) return;

            //值的比较
            foreach (KeyValuePair<string, object> kv in trgSingleTagGroup)
            {
                //先取出相应的cache
                _trgVValue = (TagFormat)DriverCache[CacheType.Cache_Tag][kv.Key.ToString()];
                // As in ReadGroupAndCompare, a key missing from Cache_Tag throws and ends the
                // pass.
                _trgEValue = (TagFormat)trgSingleTagGroup[kv.Key.ToString()];

                if (currentReadType == 1)
                {
                    if (_trgEValue.IsMonitor != 1)
                    {
                        continue;
                    }
                }
                //比较
                if (_trgVValue.TagValue.ToString() != _trgEValue.TagValue.ToString())
                {
                    string timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                    _trgEValue.TagKeepTime = GetTime(_trgVValue.TimeStamp);   //标签值保持得时间
                    _trgEValue.TagValueBefore = _trgVValue.TagValue;          //赋给变化前的标签值           
                    _trgEValue.TimeStampBefore = _trgVValue.TimeStamp;        //保存 变化前的时间戳  
                    _trgEValue.TimeStamp = timeStamp;

                    //把对象增加到标签变化队列里
                    UpDataCache(kv.Key.ToString(), _trgEValue);

                    //把对象增加到标签变化记录
                    PushTag(timeStamp, 0, _trgVValue, _trgEValue);
                }

                // The 1 ms pause follows each tag, as in ReadGroupAndCompare.
                Thread.Sleep(1);
            }

            sw.Stop();
        }

        /// <summary>
        /// 根据通讯名称开启一个线程用来维护对应的断线重连
        /// </summary>
        /// <param name="IPDevNameStr">IP|PLC名称</param>
        void MaintainDeviceConn(object IPDevNameStr)
        {
            // An exception before the loop, such as a malformed argument or a missing cache key,
            // ends the thread without logging.
            try
            {
                HDConnState hdst;

                //PLC诊断IP为连接Key, PLC名称|IP为连接Value
                string IP = ((string)IPDevNameStr).Split('|')[0];
                // The argument is "IP|name", with the IP before the bar and the device name after
                // it; text without a bar throws IndexOutOfRangeException.
                string PlcName = ((string)IPDevNameStr).Split('|')[1];

                ConcurrentDictionary<string, object> cdqualityGood_HDConn = DriverCache[CacheType.Cache_Device];
                ConcurrentDictionary<string, object> cdResult = (ConcurrentDictionary<string, object>)cdqualityGood_HDConn[CacheType.HdConnState];
                // hdst is fetched once and the same object is updated and written back on every
                // pass.
                hdst = (HDConnState)cdResult[IP];

                ConcurrentDictionary<string, object> cdIpConn = (ConcurrentDictionary<string, object>)cdqualityGood_HDConn[CacheType.IpConnList];// IP连接列表

                while (true)
                {
                    try
                    {
                        if (isExitApp)
                        {
                            break;
                        }
                        // When online, the flag is set, stored and announced, and the device is
                        // checked again after 1 s.
                        if (CheckDeviceOnLine(IP))
                        {
                            hdst.IsConnOnLine = true;
                            // AddOrUpdate adds hdst when the IP is missing; an existing entry is
                            // replaced only when its runtime type name equals that literal text,
                            // otherwise the old value stays.
                            cdResult.AddOrUpdate(IP, hdst, (key, oldVaule) =>
                            {
                                if (oldVaule.GetType().ToString() == "Node_DiagTag.HDConnState")
                                {
                                    return hdst;
                                }

                                return oldVaule;
                            });
                            appExitDoDel(this, new PlcStateEvetnArgs { IP = IP, OnLine = true });
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            hdst.IsConnOnLine = false;
                            cdResult.AddOrUpdate(IP, hdst, (key, oldVaule) =>
                            {
                                if (oldVaule.GetType().ToString() == "Node_DiagTag.HDConnState")
                                {
                                    return hdst;
                                }

                                return oldVaule;
                            });
                            appExitDoDel(this, new PlcStateEvetnArgs { IP = IP, OnLine = false });
                            // When offline, any old connection for the IP is disposed before a new
                            // one is created, so at most one connection object per IP stays in
                            // use.
                            object objconn = IpSeekConn(IP);
                            if (objconn != null) //旧的删除
                            {
                                DisposeISDconnObj(objconn);
                            }
                            object objnewconn = CreateConn_Device(IP, PlcName); //创建新连接
                            // The new connection replaces the IP's entry and the list is written
                            // back to the device cache with CacheAddChannelDevice.
                            cdIpConn.AddOrUpdate(IP, objnewconn, (key, oldValue) => objnewconn);
                            CacheAddChannelDevice(CacheType.IpConnList, cdIpConn);

                            Thread.Sleep(1000);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in a pass marks the device offline, announces it, and
                        // waits 5 s before the loop retries.
                        hdst.IsConnOnLine = false;
                        cdResult.AddOrUpdate(IP, hdst, (key, oldVaule) => // 添加或更新
                        {
                            if (oldVaule.GetType().ToString() == "Node_DiagTag.HDConnState") // 是不是pc诊断状态
                            {
                                return hdst;
                            }

                            return oldVaule;
                        });
                        appExitDoDel(this, new PlcStateEvetnArgs { IP = IP, OnLine = false });

                        Thread.Sleep(5000);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
    }
}
