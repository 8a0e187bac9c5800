/*
 * Polls groups of PLC tags on background loops and keeps the shared static DriverCache current.
 * Each loop takes a PLC IP and group id and reads that group's settings from the cache once. It
 * then repeatedly reads the group through a per-protocol read method, or through
 * ReadPLC_ByIpGroup_SIM when currentReadType is 1, and compares each tag with its cached copy. A
 * changed tag gets its before-value and timestamps filled in, is stored with UpDataCache and is
 * sent on with PushTag. Single tags are read and written over an OmronFinsNet connection, and
 * whole lists are read through ReadTagList_Fins3, so the cache must be filled before any of this
 * runs.
 */
using ConLink.Profinet.Omron;
using OpcBasic;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;


namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        /// <summary>
        /// 委托类句柄
        /// </summary>
        DelegateClassHandle mesDelegateClassHandle = null;
        /// <summary>
        /// 关闭程序时的事件
        /// </summary>
        PlcStateEventHandle appExitDoDel = null;

        /// <summary>
        /// Sink used by OnWriteLog; while it is null, messages passed to OnWriteLog are dropped
        /// without error.
        /// </summary>
        Action<Enum_LogType, string, string> writeLogAction = null;

        public static Action<Enum_LogType, string, string> E_WriteLog_Invoke;

        private void OnWriteLog(Enum_LogType logType, string method, string message)
        {
            if (writeLogAction != null)
            {
                writeLogAction.Invoke(logType, method, message);
            }
        }

        /// <summary>
        /// Static, so one cache is shared by every instance and every polling thread. The outer key
        /// is a CacheType constant, and the inner dictionary's content depends on it. Under
        /// Cache_Tag it maps a tag id to its TagFormat. Under Cache_IpGroupMonitorList it maps an
        /// IP to a dictionary of group ids, each holding that group's settings. Under
        /// Cache_IpSeekList and the station lists it maps a key to a settings dictionary that holds
        /// a tag list.
        /// </summary>
        public static ConcurrentDictionary<string, ConcurrentDictionary<string, object>> DriverCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>() { };

        /// <summary>
        /// 当前读取PLC的模式
        /// </summary>
        int currentReadType = 0;
        /// <summary>
        /// 最大的线程数量
        /// </summary>
        int maxThreadCount = 5;

        /// <summary>
        /// 线程集合
        /// </summary>
        List<Thread> threadList = new List<Thread>();

        /// <summary>
        /// 退出标识
        /// </summary>
        bool isExitApp = false;

        public static ConcurrentDictionary<string, string> cd_Ip_OnLineTag = new ConcurrentDictionary<string, string>();

        private static bool isStaticInit;

        private static ConcurrentDictionary<string, object> staticCache = new ConcurrentDictionary<string, object>();

        private readonly object lockObj = new object();

        private string lastMessage;


        /// <summary>
        /// Thread body for one monitored group; param must be a List&lt;string&gt; with the PLC IP
        /// first and the group id second. The settings are looked up before the loop and outside
        /// its try. A missing IP, group or setting therefore throws KeyNotFoundException, and a
        /// value stored as another type throws InvalidCastException, either of which ends the
        /// thread. They are read once, so later changes to the cached interval or monitor flag
        /// never reach a running loop.
        /// </summary>
        private void MonitorGroupThread(object param)
        {
            List<string> paramList = (List<string>)param;
            string PLC_Ip = paramList[0];
            string Group_id = paramList[1];
            ConcurrentDictionary<string, object> DriverCache_IpGroupMonitor_List = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> DriverCache_Ip_GroupList = (ConcurrentDictionary<string, object>)DriverCache_IpGroupMonitor_List[PLC_Ip];
            ConcurrentDictionary<string, object> DriverCache_Ip_GroupList_Values = (ConcurrentDictionary<string, object>)DriverCache_Ip_GroupList[Group_id];

            string TagStartAdr_val = (string)DriverCache_Ip_GroupList_Values[CacheType.TagStartAdr];
            ushort TagAdrListMaxLength_val = (ushort)DriverCache_Ip_GroupList_Values[CacheType.TagAdrListMaxLength];
            var TagAdrList_val = (ConcurrentDictionary<string, object>)DriverCache_Ip_GroupList_Values[CacheType.TagAdrListTagFormat];
            int groupInterval_val = 1000;
            // Milliseconds between passes, unboxed, so it must be stored as an int. Thread.Sleep
            // treats 0 as a yield and -1 as an endless wait, and it throws for other negative
            // values outside the try.
            groupInterval_val = (int)DriverCache_Ip_GroupList_Values[CacheType.GroupMonitorInterval];
            int groupIsMonitor_val = 0;
            groupIsMonitor_val = (int)DriverCache_Ip_GroupList_Values[CacheType.GroupIsMonitor];
            // Only a flag of exactly 1 starts polling; any other value lets the thread return at
            // once without a single read.
            if (groupIsMonitor_val == 1)
            {
                while (true)
                {
                    // The exit flag is checked only here, so once isExitApp is set a loop still
                    // finishes its current read and its sleep before it stops.
                    if (isExitApp)
                        break;
                    try
                    {
                        GetPCL_Data(PLC_Ip, Group_id, TagStartAdr_val, TagAdrListMaxLength_val, TagAdrList_val);
                    }
                    catch (Exception ex)
                    {
                        // An exception from one pass is logged, and the loop goes on after the
                        // usual sleep, so a PLC that keeps failing is retried at the group
                        // interval.
                        MesMonitorLog.WriteLog(Enum_LogType.Exception, "Method:", "Exception:" + ex);
                    }
                    Thread.Sleep(groupInterval_val);
                }
            }
        }

        /// <summary>
        /// Runs one polling pass for a group and pushes changes. The tagList argument is replaced
        /// by the read method's out result in both branches, so the list compared is always the
        /// freshly read one. When the read yields null, the pass ends without touching the cache.
        /// </summary>
        private void GetPCL_Data(string plcIp, string groupId, string startAdr, ushort maxLength, ConcurrentDictionary<string, object> tagList)
        {
            TagFormat Tf, Tf1;
            System.Diagnostics.Stopwatch stopw = new System.Diagnostics.Stopwatch();
            stopw.Start();
            // Mode 1 reads through ReadPLC_ByIpGroup_SIM; every other value of currentReadType,
            // including the initial 0, reads the PLC through ReadPlcIpGroupTag_Omron.
            if (currentReadType != 1)
            {
                ReadPlcIpGroupTag_Omron(plcIp, groupId, out tagList);
            }
            else if (currentReadType == 1)
            {
                ReadPLC_ByIpGroup_SIM(plcIp, groupId, out tagList);
            }
            if (tagList == null) return;
            foreach (KeyValuePair<string, object> item in tagList)
            {

                // The cached copy is the before-state. A read key missing from Cache_Tag throws
                // KeyNotFoundException, which ends this pass and is logged by the calling loop.
                Tf = (TagFormat)DriverCache[CacheType.Cache_Tag][item.Key.ToString()];
                Tf1 = (TagFormat)tagList[item.Key.ToString()];
                // Only in mode 1 are tags whose IsMonitor is not 1 skipped; in any other mode
                // every tag returned by the read is compared.
                if (currentReadType == 1)
                {
                    if (Tf1.IsMonitor != 1)
                    {
                        continue;
                    }
                }

                // Values are compared as text, so a boxed 12 and the string "12" count as equal
                // and produce no push, while a cached "12" against a read "13" is a change. A null
                // TagValue on either side throws here and ends the pass.
                if (Tf.TagValue.ToString() != Tf1.TagValue.ToString())
                {
                    // Local time at second resolution; it becomes the new TimeStamp and is the
                    // time passed to PushTag.
                    string timeStamp_val = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    // The previous TimeStamp goes to GetTime before it is overwritten, and the old
                    // value and time are copied to the before-fields, so the pushed tag carries
                    // both states.
                    Tf1.TagKeepTime = GetTime(Tf.TimeStamp);
                    Tf1.TagValueBefore = Tf.TagValue;
                    Tf1.TimeStampBefore = Tf.TimeStamp;
                    Tf1.TimeStamp = timeStamp_val;
                    // The cache is updated first; PushTag then receives Tf, the entry as looked up
                    // before the update, together with the new Tf1.
                    UpDataCache(item.Key.ToString(), Tf1);
                    PushTag(timeStamp_val, 0, Tf, Tf1);
                }
                // Pauses at least a millisecond after each tag, changed or not, so a group of 200
                // tags adds at least 200 ms to every pass on top of the group interval.
                Thread.Sleep(1);
            }
            stopw.Stop();
        }

        #region FINS Group Monitor

        /// <summary>
        /// Same loop as MonitorGroupThread, with the same List&lt;string&gt; parameter, settings
        /// lookup, monitor flag and exit check, but each pass runs GetPCL_Data_Fins.
        /// </summary>
        private void MonitorGroupThread_Fins(object param)
        {
            List<string> paramList = (List<string>)param;
            string PLC_Ip = paramList[0];
            string Group_id = paramList[1];
            ConcurrentDictionary<string, object> DriverCache_IpGroupMonitor_List = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> DriverCache_Ip_GroupList = (ConcurrentDictionary<string, object>)DriverCache_IpGroupMonitor_List[PLC_Ip];
            ConcurrentDictionary<string, object> DriverCache_Ip_GroupList_Values = (ConcurrentDictionary<string, object>)DriverCache_Ip_GroupList[Group_id];


            string TagStartAdr_val = (string)DriverCache_Ip_GroupList_Values[CacheType.TagStartAdr];
            ushort TagAdrListMaxLength_val = (ushort)DriverCache_Ip_GroupList_Values[CacheType.TagAdrListMaxLength];
            var TagAdrList_val = (ConcurrentDictionary<string, object>)DriverCache_Ip_GroupList_Values[CacheType.TagAdrListTagFormat];
            int groupInterval_val = 1000;
            groupInterval_val = (int)DriverCache_Ip_GroupList_Values[CacheType.GroupMonitorInterval];
            int groupIsMonitor_val = 0;
            groupIsMonitor_val = (int)DriverCache_Ip_GroupList_Values[CacheType.GroupIsMonitor];
            if (groupIsMonitor_val == 1)
            {
                while (true)
                {
                    if (isExitApp)
                        break;
                    try
                    {
                        GetPCL_Data_Fins(PLC_Ip, Group_id, TagStartAdr_val, TagAdrListMaxLength_val, TagAdrList_val);
                    }
                    catch (Exception ex)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Exception, "Method:", "Exception:" + ex);
                    }
                    Thread.Sleep(groupInterval_val);
                }
            }
        }

        /// <summary>
        /// Same pass as GetPCL_Data, except that outside mode 1 the group is read through
        /// ReadIpGroupMonitor_Fins. The null check, compare, cache update and push steps are
        /// unchanged.
        /// </summary>
        private void GetPCL_Data_Fins(string plcIp, string groupId, string startAdr, ushort maxLength, ConcurrentDictionary<string, object> tagList)
        {
            TagFormat Tf, Tf1;
            System.Diagnostics.Stopwatch stopw = new System.Diagnostics.Stopwatch();
            stopw.Start();
            if (currentReadType != 1)
            {
                ReadIpGroupMonitor_Fins(plcIp, groupId, out tagList);
            }
            else if (currentReadType == 1)
            {
                ReadPLC_ByIpGroup_SIM(plcIp, groupId, out tagList);
            }
            if (tagList == null) return;
            foreach (KeyValuePair<string, object> item in tagList)
            {

                Tf = (TagFormat)DriverCache[CacheType.Cache_Tag][item.Key.ToString()];
                Tf1 = (TagFormat)tagList[item.Key.ToString()];
                // As in GetPCL_Data, the IsMonitor filter applies only to reads in mode 1.
                if (currentReadType == 1)
                {
                    if (Tf1.IsMonitor != 1)
                    {
                        continue;
                    }
                }

                if (Tf.TagValue.ToString() != Tf1.TagValue.ToString())
                {
                    string timeStamp_val = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    Tf1.TagKeepTime = GetTime(Tf.TimeStamp);
                    Tf1.TagValueBefore = Tf.TagValue;
                    Tf1.TimeStampBefore = Tf.TimeStamp;
                    Tf1.TimeStamp = timeStamp_val;
                    UpDataCache(item.Key.ToString(), Tf1);
                    PushTag(timeStamp_val, 0, Tf, Tf1);
                }
                Thread.Sleep(1);
            }
            stopw.Stop();
        }

        #endregion

        #region S7 Group Monitor

        /// <summary>
        /// Same loop as MonitorGroupThread and with the same failure cases, but each pass runs
        /// GetPCL_Data_S7.
        /// </summary>
        private void MonitorGroupThread_S7(object param)
        {
            List<string> paramList = (List<string>)param;
            string PLC_Ip = paramList[0];
            string Group_id = paramList[1];
            ConcurrentDictionary<string, object> DriverCache_IpGroupMonitor_List = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> DriverCache_Ip_GroupList = (ConcurrentDictionary<string, object>)DriverCache_IpGroupMonitor_List[PLC_Ip];
            ConcurrentDictionary<string, object> DriverCache_Ip_GroupList_Values = (ConcurrentDictionary<string, object>)DriverCache_Ip_GroupList[Group_id];


            string TagStartAdr_val = (string)DriverCache_Ip_GroupList_Values[CacheType.TagStartAdr];
            ushort TagAdrListMaxLength_val = (ushort)DriverCache_Ip_GroupList_Values[CacheType.TagAdrListMaxLength];
            var TagAdrList_val = (ConcurrentDictionary<string, object>)DriverCache_Ip_GroupList_Values[CacheType.TagAdrListTagFormat];
            int groupInterval_val = 1000;
            groupInterval_val = (int)DriverCache_Ip_GroupList_Values[CacheType.GroupMonitorInterval];
            int groupIsMonitor_val = 0;
            groupIsMonitor_val = (int)DriverCache_Ip_GroupList_Values[CacheType.GroupIsMonitor];
            if (groupIsMonitor_val == 1)
            {
                while (true)
                {
                    if (isExitApp)
                        break;
                    try
                    {
                        GetPCL_Data_S7(PLC_Ip, Group_id, TagStartAdr_val, TagAdrListMaxLength_val, TagAdrList_val);
                    }
                    catch (Exception ex)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Exception, "Method:", "Exception:" + ex);
                    }
                    Thread.Sleep(groupInterval_val);
                }
            }
        }

        /// <summary>
        /// Same pass as GetPCL_Data, except that outside mode 1 the group is read through
        /// ReadMonitorGroupData_WebApi; mode 1 still uses ReadPLC_ByIpGroup_SIM.
        /// </summary>
        private void GetPCL_Data_S7(string plcIp, string groupId, string startAdr, ushort maxLength, ConcurrentDictionary<string, object> tagList)
        {
            TagFormat Tf, Tf1;
            System.Diagnostics.Stopwatch stopw = new System.Diagnostics.Stopwatch();
            stopw.Start();
            if (currentReadType != 1)
            {
                ReadMonitorGroupData_WebApi(plcIp, groupId, out tagList);
            }
            else if (currentReadType == 1)
            {
                ReadPLC_ByIpGroup_SIM(plcIp, groupId, out tagList);
            }
            if (tagList == null) return;
            foreach (KeyValuePair<string, object> item in tagList)
            {

                Tf = (TagFormat)DriverCache[CacheType.Cache_Tag][item.Key.ToString()];
                Tf1 = (TagFormat)tagList[item.Key.ToString()];
                if (currentReadType == 1)
                {
                    if (Tf1.IsMonitor != 1)
                    {
                        continue;
                    }
                }

                if (Tf.TagValue.ToString() != Tf1.TagValue.ToString())
                {
                    string timeStamp_val = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    Tf1.TagKeepTime = GetTime(Tf.TimeStamp);
                    Tf1.TagValueBefore = Tf.TagValue;
                    Tf1.TimeStampBefore = Tf.TimeStamp;
                    Tf1.TimeStamp = timeStamp_val;
                    UpDataCache(item.Key.ToString(), Tf1);
                    PushTag(timeStamp_val, 0, Tf, Tf1);
                }
                Thread.Sleep(1);
            }
            stopw.Stop();
        }

        #endregion

        #region EIP Group Monitor

        /// <summary>
        /// Same loop as MonitorGroupThread and with the same failure cases, but each pass runs
        /// GetPCL_Data_EIP.
        /// </summary>
        private void MonitorGroupThread_EIP(object param)
        {
            List<string> paramList = (List<string>)param;
            string PLC_Ip = paramList[0];
            string Group_id = paramList[1];
            ConcurrentDictionary<string, object> DriverCache_IpGroupMonitor_List = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> DriverCache_Ip_GroupList = (ConcurrentDictionary<string, object>)DriverCache_IpGroupMonitor_List[PLC_Ip];
            ConcurrentDictionary<string, object> DriverCache_Ip_GroupList_Values = (ConcurrentDictionary<string, object>)DriverCache_Ip_GroupList[Group_id];


            string TagStartAdr_val = (string)DriverCache_Ip_GroupList_Values[CacheType.TagStartAdr];
            ushort TagAdrListMaxLength_val = (ushort)DriverCache_Ip_GroupList_Values[CacheType.TagAdrListMaxLength];
            var TagAdrList_val = (ConcurrentDictionary<string, object>)DriverCache_Ip_GroupList_Values[CacheType.TagAdrListTagFormat];
            int groupInterval_val = 1000;
            groupInterval_val = (int)DriverCache_Ip_GroupList_Values[CacheType.GroupMonitorInterval];
            int groupIsMonitor_val = 0;
            groupIsMonitor_val = (int)DriverCache_Ip_GroupList_Values[CacheType.GroupIsMonitor];
            if (groupIsMonitor_val == 1)
            {
                while (true)
                {
                    if (isExitApp)
                        break;
                    try
                    {
                        GetPCL_Data_EIP(PLC_Ip, Group_id, TagStartAdr_val, TagAdrListMaxLength_val, TagAdrList_val);
                    }
                    catch (Exception ex)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Exception, "Method:", "Exception:" + ex);
                    }
                    Thread.Sleep(groupInterval_val);
                }
            }
        }

        /// <summary>
        /// Same pass as GetPCL_Data, except that outside mode 1 the group is read through
        /// ReadPlcIpGroupTag.
        /// </summary>
        private void GetPCL_Data_EIP(string plcIp, string groupId, string startAdr, ushort maxLength, ConcurrentDictionary<string, object> tagList)
        {
            TagFormat Tf, Tf1;
            System.Diagnostics.Stopwatch stopw = new System.Diagnostics.Stopwatch();
            stopw.Start();
            if (currentReadType != 1)
            {
                ReadPlcIpGroupTag(plcIp, groupId, out tagList);
            }
            else if (currentReadType == 1)
            {
                ReadPLC_ByIpGroup_SIM(plcIp, groupId, out tagList);
            }
            if (tagList == null) return;
            foreach (KeyValuePair<string, object> item in tagList)
            {

                Tf = (TagFormat)DriverCache[CacheType.Cache_Tag][item.Key.ToString()];
                Tf1 = (TagFormat)tagList[item.Key.ToString()];
                if (currentReadType == 1)
                {
                    if (Tf1.IsMonitor != 1)
                    {
                        continue;
                    }
                }

                if (Tf.TagValue.ToString() != Tf1.TagValue.ToString())
                {
                    string timeStamp_val = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    Tf1.TagKeepTime = GetTime(Tf.TimeStamp);
                    Tf1.TagValueBefore = Tf.TagValue;
                    Tf1.TimeStampBefore = Tf.TimeStamp;
                    Tf1.TimeStamp = timeStamp_val;
                    UpDataCache(item.Key.ToString(), Tf1);
                    PushTag(timeStamp_val, 0, Tf, Tf1);
                }
                Thread.Sleep(1);
            }
            stopw.Stop();
        }

        #endregion

        /// <summary>
        /// Writes raw bytes to an address on the FINS connection found for the IP. It returns false
        /// when no connection is registered, the PLC is not online or the write fails.
        /// </summary>
        private bool WriteBytesByIp(string ip, string address, byte[] data)
        {
            bool result = false;
            OmronFinsNet Plc;
            // A connection registered for the IP under another type throws InvalidCastException
            // here instead of giving false.
            Plc = (OmronFinsNet)IpSeekConn(ip);
            if (Plc == null)
            {
                return false;
            }
            else
            {
                // The online check comes before the write, so an offline PLC gets no write
                // attempt. Only IsSuccess of the library result is kept.
                if (IsOnLinePLC(ip))
                {
                    result = Plc.Write(address, data).IsSuccess;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one value to a tag's write address, converting it to the tag's FINS type. It
        /// returns false for an unknown tag, a missing connection, an offline PLC, an unsupported
        /// type, an unrecognised bool text or a failed write.
        /// </summary>
        private bool WriteTagByID(string tagId, object value)
        {
            bool result = false;

            ConcurrentDictionary<string, object> TagIDList_val = DriverCache[CacheType.Cache_Tag];
            if (TagIDList_val.ContainsKey(tagId.ToString()))
            {
                TagFormat tagInfo = (TagFormat)TagIDList_val[tagId.ToString()];
                OmronFinsNet Plc;

                // A non-null connection of another type throws InvalidCastException here instead
                // of giving false.
                Plc = (OmronFinsNet)TagIDSeekConn(tagId);
                if (Plc == null)
                {
                    return false;
                }
                // The IP for the online check is taken from the connection itself, through its
                // NetworkDoubleBase base type, not from the tag.
                if (IsOnLinePLC(((ConLink.Core.Net.NetworkDoubleBase<ConLink.Core.IMessage.FinsMessage, ConLink.Core.ReverseWordTransform>)Plc).IpAddress))
                {
                    // Writes go to the tag's write address field, the same field ReadTagByID reads
                    // from.
                    string TagReadWriteAdr = tagInfo.TagDbAndStartAdrWrite;
                    int Type_Val = tagInfo.TagTypeID;
                    // The type id is matched against OmronFinsTypeCode values. The numeric cases
                    // convert with Convert, and its FormatException or OverflowException on bad
                    // input, such as "abc" or -1 for UInt16, is not caught here and reaches the
                    // caller.
                    switch (Type_Val)
                    {
                        case (int)OmronFinsTypeCode.Bool:
                            bool tempBoolWrite = false;
                            // Matching is on the lowercased text, so True, TRUE and 1 all write
                            // true. Any other text, such as yes, returns false without a write,
                            // and a null value throws NullReferenceException here.
                            string tempstr = value.ToString().ToLower();
                            switch (tempstr)
                            {
                                case "1":
                                case "true":
                                    tempBoolWrite = true;
                                    break;
                                case "0":
                                case "false":
                                    tempBoolWrite = false;
                                    break;
                                default:
                                    return result;
                            }
                            result = Plc.Write(TagReadWriteAdr, tempBoolWrite).IsSuccess;

                            break;
                        case (int)OmronFinsTypeCode.Byte:
                            // Convert.ToByte throws OverflowException outside 0 to 255, for
                            // example for 300. A valid byte is widened to a short so one word is
                            // written; 200 becomes the word 200.
                            byte tempByteWrite = Convert.ToByte(value);
                            result = Plc.Write(TagReadWriteAdr, (short)tempByteWrite).IsSuccess;
                            break;
                        case (int)OmronFinsTypeCode.UInt16:
                            ushort tempUInt16Write = Convert.ToUInt16(value);
                            result = Plc.Write(TagReadWriteAdr, tempUInt16Write).IsSuccess;
                            break;
                        case (int)OmronFinsTypeCode.Double:
                            double tempDoubleWrite = Convert.ToDouble(value);
                            result = Plc.Write(TagReadWriteAdr, tempDoubleWrite).IsSuccess;
                            break;
                        case (int)OmronFinsTypeCode.SByte:
                            // SByte tags take -128 to 127; the word written keeps the sign.
                            sbyte tempSByteWrite = Convert.ToSByte(value);
                            result = Plc.Write(TagReadWriteAdr, (short)tempSByteWrite).IsSuccess;
                            break;
                        case (int)OmronFinsTypeCode.Int16:
                            Int16 tempInt16Write = Convert.ToInt16(value);
                            result = Plc.Write(TagReadWriteAdr, tempInt16Write).IsSuccess;
                            break;
                        case (int)OmronFinsTypeCode.Int32:
                            Int32 tempInt32Write = Convert.ToInt32(value);
                            result = Plc.Write(TagReadWriteAdr, tempInt32Write).IsSuccess;
                            break;
                        case (int)OmronFinsTypeCode.Single:
                            float tempSingleWrite = Convert.ToSingle(value);
                            result = Plc.Write(TagReadWriteAdr, tempSingleWrite).IsSuccess;
                            break;
                        case (int)OmronFinsTypeCode.String:
                            string tempStringWrite = Convert.ToString(value);
                            result = Plc.Write(TagReadWriteAdr, tempStringWrite).IsSuccess;
                            break;
                        case (int)OmronFinsTypeCode.UInt64:
                            ulong tempUInt64Write = Convert.ToUInt64(value);
                            result = Plc.Write(TagReadWriteAdr, tempUInt64Write).IsSuccess;
                            break;
                        case (int)OmronFinsTypeCode.Byte_Arry:
                            // Each character becomes one ASCII byte, so "AB" gives 0x41 0x42;
                            // characters outside ASCII become '?'.
                            byte[] tempByte = Encoding.ASCII.GetBytes(value.ToString());
                            result = Plc.Write(TagReadWriteAdr, tempByte).IsSuccess;
                            break;
                        // A type id that matches no case returns false without writing.
                        default:
                            return result;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                // An unknown id is logged as a Write entry, and false is returned without looking
                // up any connection.
                MesMonitorLog.WriteLog(Enum_LogType.Write, "Method:", "Key Null ID:" + tagId);
            }
            return result;
        }

        /// <summary>
        /// Reads one tag's current value from the PLC into tagInfo and returns true only when
        /// TagIsSuccessProc reports success. tagInfo starts as a new TagFormat, so an unknown id
        /// returns false with that empty tag after an Alarm log entry. For a known id it is the
        /// cached tag, and its Code and Message report why a read did not succeed.
        /// </summary>
        private bool ReadTagByID(string tagId, out TagFormat tagInfo)
        {
            bool result = false;
            tagInfo = new TagFormat();

            ConcurrentDictionary<string, object> TagIDList_val = DriverCache[CacheType.Cache_Tag];
            if (TagIDList_val.ContainsKey(tagId.ToString()))
            {
                tagInfo = (TagFormat)TagIDList_val[tagId.ToString()];
                int code;
                string msg;
                OmronFinsNet Plc;

                // Value, Code and Message are preset to the Undefined error. A PLC found offline,
                // or a type id matching no case, therefore leaves that error in place and returns
                // false.
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out code, out msg);
                tagInfo.TagValue = code.ToString();
                tagInfo.Code = code;
                tagInfo.Message = msg ?? "";
                Plc = (OmronFinsNet)TagIDSeekConn(tagId);
                if (Plc == null)
                {
                    // No connection for the tag is reported with the Offline code, while TagValue
                    // keeps the Undefined code text set above.
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out code, out msg);
                    tagInfo.Code = code;
                    tagInfo.Message = msg ?? "";
                    return false;
                }
                if (IsOnLinePLC(((ConLink.Core.Net.NetworkDoubleBase<ConLink.Core.IMessage.FinsMessage, ConLink.Core.ReverseWordTransform>)Plc).IpAddress))
                {
                    // The read uses the write address, the same field WriteTagByID writes to, so a
                    // value written there can be read back.
                    string TagReadWriteAdr = tagInfo.TagDbAndStartAdrWrite;
                    int Type_Val = tagInfo.TagTypeID;
                    // Each case passes the library result and tagInfo by ref to TagIsSuccessProc,
                    // and its return becomes the method's result.
                    switch (Type_Val)
                    {
                        case (int)OmronFinsTypeCode.Bool:
                            result = this.TagIsSuccessProc(Plc.ReadBool(TagReadWriteAdr), ref tagInfo);
                            break;
                        // Byte and SByte tags are written as one word, so they are read as one word.
                        case (int)OmronFinsTypeCode.Byte:
                            result = this.TagIsSuccessProc(Plc.ReadInt16(TagReadWriteAdr), ref tagInfo);
                            break;
                        case (int)OmronFinsTypeCode.UInt16:
                            result = this.TagIsSuccessProc(Plc.ReadUInt16(TagReadWriteAdr), ref tagInfo);
                            break;
                        case (int)OmronFinsTypeCode.Double:
                            result = this.TagIsSuccessProc(Plc.ReadDouble(TagReadWriteAdr), ref tagInfo);
                            break;
                        case (int)OmronFinsTypeCode.SByte:
                            result = this.TagIsSuccessProc(Plc.ReadInt16(TagReadWriteAdr), ref tagInfo);
                            break;
                        case (int)OmronFinsTypeCode.Int16:
                            result = this.TagIsSuccessProc(Plc.ReadInt16(TagReadWriteAdr), ref tagInfo);
                            break;
                        case (int)OmronFinsTypeCode.Int32:
                            result = this.TagIsSuccessProc(Plc.ReadInt32(TagReadWriteAdr), ref tagInfo);
                            break;
                        case (int)OmronFinsTypeCode.Single:
                            result = this.TagIsSuccessProc(Plc.ReadFloat(TagReadWriteAdr), ref tagInfo);
                            break;
                        case (int)OmronFinsTypeCode.String:
                            // String and byte-array reads take their length from tagInfo.Length,
                            // cast to ushort.
                            result = this.TagIsSuccessProc(Plc.ReadString(TagReadWriteAdr, (ushort)tagInfo.Length), ref tagInfo);
                            break;
                        case (int)OmronFinsTypeCode.UInt64:
                            result = this.TagIsSuccessProc(Plc.ReadUInt64(TagReadWriteAdr), ref tagInfo);
                            break;
                        case (int)OmronFinsTypeCode.Byte_Arry:
                            result = this.TagIsSuccessProc(Plc.Read(TagReadWriteAdr, (ushort)tagInfo.Length), ref tagInfo);
                            break;
                        default:
                            break;
                    }
                    // A non-zero code replaces Message with a text naming the id, the
                    // TagDbAndStartAdr field and the code, and logs it as an Alarm. That field
                    // differs from the write-address field the read actually used.
                    if (tagInfo.Code != 0)
                    {
                        string msg_val = "Read Tag Fail,ID:" + tagId.ToString() + ",AdrInfo:" + tagInfo.TagDbAndStartAdr + ",Code:" + tagInfo.Code.ToString() + ",Message:";
                        tagInfo.Message = msg_val;
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Method:", msg_val);
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Method:", "Key Null ID:" + tagId);
            }
            return result;
        }

        #region Search By IP

        /// <summary>
        /// Reads the quality data list of one station in place through ReadTagList_Fins3. It returns
        /// false when the list read threw; a failed tag read shows in the entries of the list.
        /// </summary>
        private bool ReadOpQualityData_Fins3(string opId, out ConcurrentDictionary<string, object> tagList)
        {
            // An opId missing from Cache_OpQualityDataList throws KeyNotFoundException before any
            // read.
            tagList = null;
            ConcurrentDictionary<string, object> IpSeekList = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> IpValues = (ConcurrentDictionary<string, object>)IpSeekList[opId];
            string ListStartaddress = (string)IpValues[CacheType.TagStartAdr];
            ushort ListMaxLength = (ushort)IpValues[CacheType.TagAdrListMaxLength];
            var TagIDList = (ConcurrentDictionary<string, object>)IpValues[CacheType.TagAdrListTagFormat];

            string ip_val = OpSeekIp(opId);


            string _rs_val;
            // The list is passed by ref, so it is read in place and may be swapped by
            // ReadTagList_Fins3. tagList is set from the variable after the call, so it returns
            // whichever list the call left there.
            bool readResult = ReadTagList_Fins3(ref TagIDList, out _rs_val);
            tagList = TagIDList;
            return readResult;
        }

        /// <summary>
        /// Same as ReadOpQualityData_Fins3, but the station is looked up in
        /// Cache_OpQualityDataList_Qd. An unknown opId throws KeyNotFoundException, and the result
        /// of ReadTagList_Fins3 is returned with the list read in place.
        /// </summary>
        private bool ReadOpQualityData_Qd(string opId, out ConcurrentDictionary<string, object> tagList)
        {
            tagList = null;
            ConcurrentDictionary<string, object> IpSeekList = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
            ConcurrentDictionary<string, object> IpValues = (ConcurrentDictionary<string, object>)IpSeekList[opId];
            string ListStartaddress = (string)IpValues[CacheType.TagStartAdr];
            ushort ListMaxLength = (ushort)IpValues[CacheType.TagAdrListMaxLength];
            var TagIDList = (ConcurrentDictionary<string, object>)IpValues[CacheType.TagAdrListTagFormat];

            string ip_val = OpSeekIp(opId);


            string _rs_val;
            bool readResult = ReadTagList_Fins3(ref TagIDList, out _rs_val);
            tagList = TagIDList;
            return readResult;
        }

        /// <summary>
        /// Reads the whole tag list registered for an IP, in place, through ReadTagList_Fins3. An
        /// unknown IP throws KeyNotFoundException, and the list read's result is returned.
        /// </summary>
        private bool ReadTagListByIp(string ip, out ConcurrentDictionary<string, object> tagList)
        {
            tagList = null;
            // The IP's settings must hold the start address as a string, the length as a ushort
            // and the tag list under TagAdrListTagFormat. A value stored as another type throws
            // InvalidCastException before any read.
            ConcurrentDictionary<string, object> IpSeekList = DriverCache[CacheType.Cache_IpSeekList];
            ConcurrentDictionary<string, object> IpValues = (ConcurrentDictionary<string, object>)IpSeekList[ip];
            string ListStartaddress = (string)IpValues[CacheType.TagStartAdr];
            ushort ListMaxLength = (ushort)IpValues[CacheType.TagAdrListMaxLength];
            var TagIDList = (ConcurrentDictionary<string, object>)IpValues[CacheType.TagAdrListTagFormat];



            string _rs_val;
            // As in the station reads, the list goes by ref and tagList is set after the call, so
            // the caller gets the list as ReadTagList_Fins3 left it.
            bool readResult = ReadTagList_Fins3(ref TagIDList, out _rs_val);
            tagList = TagIDList;
            return readResult;
        }

        #endregion
    }
}
