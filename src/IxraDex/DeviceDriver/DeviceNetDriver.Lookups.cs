/*
 * Maps tags, operation names and IPs to device connections, types and online state by walking the
 * nested dictionaries inside the shared static DriverCache, and runs the polling loops that keep
 * tag values current. Tag ID resolves to OpName, OpName to an IP through OpIpList, and the IP to a
 * connection object through IpConnList. Each polling thread reads its IP group's settings from
 * Cache_IpGroupMonitorList, then loops at the group interval: one cycle reads fresh TagFormat
 * values from the PLC, or from simulation when currentReadType is 1. Each value is compared with
 * the copy in Cache_Tag, and on a change the tag is timestamped, written back through UpDataCache
 * and pushed. CollectTagListFromFile builds the TagFormat entries and the deduplicated address and
 * length lists from a tag DataTable.
 */
using OpcBasic;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace IxraDex.DeviceDriver

{
    public partial class DeviceNetDriver : DriverInterface
    {

        /// <summary>
        /// 通过设备变量ID获取通讯对象
        /// </summary>
        /// <param name="tagID"></param>
        /// <returns></returns>
        public static object TagIDSeekConn(string tagID)
        {
            // ConcurrentDictionary's indexer throws KeyNotFoundException for a missing key, so an
            // unknown tag ID, OpName or IP at any step of this chain throws rather than returning
            // null.
            ConcurrentDictionary<string, object> conQT = DriverCache[CacheType.Cache_Tag];
            TagFormat tag = (TagFormat)conQT[tagID];
            string opName = tag.OpName;


            ConcurrentDictionary<string, object> conQD = DriverCache[CacheType.Cache_Device];
            ConcurrentDictionary<string, object> conOp = (ConcurrentDictionary<string, object>)conQD[CacheType.OpIpList];

            // OpIpList maps an operation name to its device IP, and that IP is the key into
            // IpConnList.
            string deviceIP = (string)conOp[opName];

            ConcurrentDictionary<string, object> ipConnList = (ConcurrentDictionary<string, object>)conQD[CacheType.IpConnList];
            Object retObj = ipConnList[deviceIP];
            if (retObj != null)
            {
                // A stored entry whose text is "NULL" in any letter case counts as no connection,
                // so callers only need to test for null.
                if (retObj.ToString().ToUpper() == "NULL")
                {
                    retObj = null;
                }
            }
            return retObj;
        }




        /// <summary>
        /// Same IP-to-connection lookup as TagIDSeekConn, starting from an OpName, so the first
        /// step through Cache_Tag is skipped.
        /// </summary>
        public static object OpSeekConn(string opName)
        {
            ConcurrentDictionary<string, object> conQD = DriverCache[CacheType.Cache_Device];
            ConcurrentDictionary<string, object> conOp = (ConcurrentDictionary<string, object>)conQD[CacheType.OpIpList];
            string deviceIP = (string)conOp[opName];
            ConcurrentDictionary<string, object> ipConnList = (ConcurrentDictionary<string, object>)conQD[CacheType.IpConnList];
            Object retObj = ipConnList[deviceIP];
            if (retObj != null)
            {
                if (retObj.ToString().ToUpper() == "NULL")
                {
                    retObj = null;
                }
            }
            return retObj;
        }
        /// <summary>
        /// Looks up the connection for an IP directly, with the same "NULL" handling as the other
        /// lookups.
        /// </summary>
        public static object IpSeekConn(string connIp)
        {
            ConcurrentDictionary<string, object> conQD = DriverCache[CacheType.Cache_Device];

            ConcurrentDictionary<string, object> ipConnList = (ConcurrentDictionary<string, object>)conQD[CacheType.IpConnList];
            Object retObj = ipConnList[connIp];
            if (retObj != null)
            {
                if (retObj.ToString().ToUpper() == "NULL")
                {
                    retObj = null;
                }
            }
            return retObj;
        }



        /// <summary>
        /// Returns the device type stored for the IP under DeviceAndType, upper-cased so callers
        /// can compare it without regard to case; a missing IP throws, and a null value throws on
        /// ToUpper.
        /// </summary>
        public static string IpSeekDeviceType(string connIp)
        {
            ConcurrentDictionary<string, object> conQD = DriverCache[CacheType.Cache_Device];
            ConcurrentDictionary<string, object> ipConnList = (ConcurrentDictionary<string, object>)conQD[CacheType.DeviceAndType];
            string deviceType = (string)ipConnList[connIp];
            return deviceType.ToUpper();
        }



        /// <summary>
        /// IP是否存在
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static bool IpExist(string ip)
        {
            bool bExist = false;
            ConcurrentDictionary<string, object> conQD = DriverCache[CacheType.Cache_Device];
            // Existence is judged from the DeviceAndType map, not from IpConnList, so an IP counts
            // only if it has a device type entry.
            ConcurrentDictionary<string, object> ipConnList = (ConcurrentDictionary<string, object>)conQD[CacheType.DeviceAndType];
            if (ipConnList.ContainsKey(ip))
            {
                bExist = true;
            }
            return bExist;
        }


        public static bool IsOnLinePLC(string ip)
        {
            ConcurrentDictionary<string, object> conQD = DriverCache[CacheType.Cache_Device];
            ConcurrentDictionary<string, object> ipConnList = (ConcurrentDictionary<string, object>)conQD[CacheType.HdConnState];
            // The HdConnState entry must be an HDConnState; a missing IP throws before
            // IsConnOnLine is read.
            HDConnState hdConnState = (HDConnState)ipConnList[ip];
            return hdConnState.IsConnOnLine;
        }


        public static string OpSeekIp(string opName)
        {
            ConcurrentDictionary<string, object> conQD = DriverCache[CacheType.Cache_Device];
            ConcurrentDictionary<string, object> ipConnList = (ConcurrentDictionary<string, object>)conQD[CacheType.OpIpList];

            // Returns the device IP for an operation name; a missing name throws.
            return (string)ipConnList[opName];

        }

        public byte[] MakeSimulationBytes(UInt16 length)
        {
            // Builds one 52-byte block: values 65 to 90 fill the first 26 slots and values 97 to
            // 122 fill the next 26.
            byte[] bytes = new byte[26 * 2];

            for (int i = 65; i < 91; i++)
            {
                bytes[i - 65] = (byte)i;
            }
            for (int i = 97; i < 123; i++)
            {
                bytes[i - 97 + 26] = (byte)i;
            }

            // Sizes the repetition so the joined buffer can cover the request; for example, length
            // 100 gives 100 / 52 + 1 = 2, so two more blocks are added to the starting one.
            int times = length / bytes.Length + 1;

            byte[] newByte = new byte[length];

            ByteArray bigByte = new ByteArray(bytes);
            for (int i = 0; i < times; i++)
            {
                ByteArray temp = new ByteArray(bytes);
                bigByte = bigByte + temp;
            }
            byte[] resultBys = bigByte.getBytes();

            // Only the first length bytes are copied out, so the result always starts at the
            // beginning of the block pattern; a length of 0 returns an empty array.
            Array.Copy(resultBys, 0, newByte, 0, newByte.Length);
            return newByte;
        }


        /// <summary>
        /// 这个是硬件PLC监控方法
        /// </summary>
        /// <param name="args1"></param>
        private void ReadPLCThread_ByIpGroup(object args1)
        {
            // The thread argument must be a List<string> holding the IP group at index 0 and the
            // group name at index 1; anything else throws before the loop starts.
            List<string> list = (List<string>)args1;
            string IP_Group = list[0];
            string Group_Name = list[1];
            ConcurrentDictionary<string, object> Cache_GropUpIP = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> Cache_IPGroupName = (ConcurrentDictionary<string, object>)Cache_GropUpIP[IP_Group];
            // Group settings sit two levels deep: IP group first, then group name, giving the
            // dictionary that holds the start address, length, tag map, interval and monitor flag.
            ConcurrentDictionary<string, object> Cache_TagAdrListTagFormat = (ConcurrentDictionary<string, object>)Cache_IPGroupName[Group_Name];

            string StartAdr = (string)Cache_TagAdrListTagFormat[CacheType.TagStartAdr];
            // Unboxing needs the stored value to be exactly a UInt16; the interval and monitor
            // flag below must likewise be boxed ints.
            UInt16 MaxLength = (UInt16)Cache_TagAdrListTagFormat[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> Cache_TagDBNameAndNewTagListTagFormat = (ConcurrentDictionary<string, object>)Cache_TagAdrListTagFormat[CacheType.TagAdrListTagFormat];

            int Interval = 1000; //默认监控频率
            // The GroupMonitorInterval stored for the group sets the pause between cycles in
            // milliseconds.
            Interval = (int)Cache_TagAdrListTagFormat[CacheType.GroupMonitorInterval];
            int MonitorGroup = 0;
            MonitorGroup = (int)Cache_TagAdrListTagFormat[CacheType.GroupIsMonitor];

            // Only groups whose flag is 1 get a loop; for any other value the method returns at
            // once and the thread ends.
            if (MonitorGroup == 1)
            {
                while (true)
                {
                    // The exit flag is checked once per cycle, so shutdown can wait up to one full
                    // read cycle plus one interval.
                    if (isExitApp)
                    {
                        break;
                    }
                    // A failing cycle is logged as an alarm and the loop goes on, so one bad read
                    // or a missing cache key does not stop the group's monitoring.
                    try
                    {
                        TagSerialsToTagListThreadFunc(IP_Group, Group_Name, StartAdr, MaxLength, Cache_TagDBNameAndNewTagListTagFormat);
                    }
                    catch (Exception ex)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "报警", "" + ex);
                    }
                    // The sleep follows the work, so the real period is the cycle's run time plus
                    // Interval, not Interval alone.
                    Thread.Sleep(Interval);
                }
            }
        }

        /// <summary>
        /// 初次更新设备所有IP及分组的PLC数据
        /// </summary>
        /// <param name="args1"></param>
        private void ReadPLCThread_ByIpGroup_First(object args1)
        {
            // Same setup and loop as ReadPLCThread_ByIpGroup; the only difference is that each
            // cycle calls FirstTagSerialsToTagListThreadFunc.
            List<string> list = (List<string>)args1;
            string IP_Group = list[0];
            string Group_Name = list[1];

            ConcurrentDictionary<string, object> Cache_GropUpIP = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> Cache_IPGroupName = (ConcurrentDictionary<string, object>)Cache_GropUpIP[IP_Group];
            ConcurrentDictionary<string, object> Cache_TagAdrListTagFormat = (ConcurrentDictionary<string, object>)Cache_IPGroupName[Group_Name];

            string StartAdr = (string)Cache_TagAdrListTagFormat[CacheType.TagStartAdr];
            UInt16 MaxLength = (UInt16)Cache_TagAdrListTagFormat[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> Cache_TagDBNameAndNewTagListTagFormat = (ConcurrentDictionary<string, object>)Cache_TagAdrListTagFormat[CacheType.TagAdrListTagFormat];


            int Interval = 1000; //默认监控频率
            Interval = (int)Cache_TagAdrListTagFormat[CacheType.GroupMonitorInterval];
            int MonitorGroup = 0;
            MonitorGroup = (int)Cache_TagAdrListTagFormat[CacheType.GroupIsMonitor];
            if (MonitorGroup == 1)
            {

                // The loop runs until isExitApp is set, exactly like the regular monitor loop,
                // with errors logged and the interval applied after each cycle.
                while (true)
                {
                    if (isExitApp)
                    {
                        break;
                    }
                    try
                    {
                        //带本地模拟功能的方法
                        FirstTagSerialsToTagListThreadFunc(IP_Group, Group_Name, StartAdr, MaxLength, Cache_TagDBNameAndNewTagListTagFormat);
                    }
                    catch (Exception ex)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "报警", "" + ex);
                    }
                    Thread.Sleep(Interval);
                }

            }


        }

        /// <summary>
        /// One poll cycle for a group: gets a fresh tag map, then for each tag whose value text
        /// differs from the cached copy, moves the old value and timestamp into the Before fields,
        /// stamps the new time, updates Cache_Tag and pushes the change.
        /// </summary>
        private void TagSerialsToTagListThreadFunc(string plc_IP, string Group_Name, string StartAdr, UInt16 MaxLength, ConcurrentDictionary<string, object> cache_TagDBNameAndNewTagListTagFormat)
        {
            TagFormat newTag;
            TagFormat oldTag;
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            //调用PLC驱动读取PLC中的数据
            if (currentReadType != 1)
            {
                // Both branches assign the dictionary through out, so the map passed in by the
                // caller is replaced by the one the read returns.
                ReadIpGroupMonitor(plc_IP, Group_Name, out cache_TagDBNameAndNewTagListTagFormat);
            }
            else if (currentReadType == 1)
            {
                ReadPLC_ByIpGroup_SIM(plc_IP, Group_Name, out cache_TagDBNameAndNewTagListTagFormat);
            }
            // A null result means nothing was read, and the cycle ends without touching the cache.
            if (cache_TagDBNameAndNewTagListTagFormat == null) return;
            #region 逻辑处理
            foreach (KeyValuePair<string, object> pair in cache_TagDBNameAndNewTagListTagFormat)
            {
                // Every key in the read result must already exist in Cache_Tag; a missing key
                // throws, which ends the rest of this cycle and is logged by the calling loop.
                oldTag = (TagFormat)DriverCache[CacheType.Cache_Tag][pair.Key.ToString()];//取缓存
                newTag = (TagFormat)cache_TagDBNameAndNewTagListTagFormat[pair.Key.ToString()];
                if (currentReadType == 1)
                {
                    // In simulation mode, tags not flagged IsMonitor 1 are skipped, so they are
                    // neither compared nor pushed.
                    if (newTag.IsMonitor != 1)
                    {
                        continue;
                    }
                }
                // Values are compared as text, so a value whose ToString stays the same, such as 1
                // and 1.0 if both print as "1", is not reported, and a null TagValue throws here.
                if (oldTag.TagValue.ToString() != newTag.TagValue.ToString())
                {
                    string dt = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
                    // The keep time is derived by GetTime from the previous change's timestamp,
                    // before that timestamp is moved into TimeStampBefore.
                    newTag.TagKeepTime = GetTime(oldTag.TimeStamp);
                    newTag.TagValueBefore = oldTag.TagValue;

                    newTag.TimeStampBefore = oldTag.TimeStamp;

                    // Uses the same "yyyy/MM/dd HH:mm:ss.fff" format as the initial timestamps set
                    // in CollectTagListFromFile.
                    newTag.TimeStamp = dt;

                    //缓存最新的点位值
                    UpDataCache(pair.Key.ToString(), newTag);

                    // The push runs after the cache update, so anything that reads Cache_Tag while
                    // handling the push already sees the new value.
                    PushTag(dt, 0, oldTag, newTag);


                }
                // The 1 ms pause is per tag, so a group of 200 tags adds at least 200 ms to each
                // cycle on top of the interval.
                Thread.Sleep(1);
            }
            #endregion 逻辑处理
            //cost time
            stopwatch.Stop(); //  停止监视

        }

        /// <summary>
        /// Same change detection as TagSerialsToTagListThreadFunc; outside simulation it reads
        /// through ReadPLC_ByIpGroup using the group's start address and maximum length.
        /// </summary>
        private void FirstTagSerialsToTagListThreadFunc(string plc_IP, string Group_Name, string StartAdr, UInt16 MaxLength, ConcurrentDictionary<string, object> cache_TagDBNameAndNewTagListTagFormat)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            //调用PLC驱动读取PLC中的数据
            if (currentReadType != 1)
            {
                // Here the dictionary is passed by ref, so ReadPLC_ByIpGroup receives the group's
                // cached tag map and may replace it.
                ReadPLC_ByIpGroup(plc_IP, Group_Name, StartAdr, MaxLength, ref cache_TagDBNameAndNewTagListTagFormat);
            }
            else if (currentReadType == 1)
            {
                ReadPLC_ByIpGroup_SIM(plc_IP, Group_Name, out cache_TagDBNameAndNewTagListTagFormat);
            }
            if (cache_TagDBNameAndNewTagListTagFormat == null) return;

            #region 逻辑处理
            TagFormat newTag;
            TagFormat oldTag;
            foreach (KeyValuePair<string, object> pair in cache_TagDBNameAndNewTagListTagFormat)
            {
                oldTag = (TagFormat)DriverCache[CacheType.Cache_Tag][pair.Key.ToString()];//取缓存
                newTag = (TagFormat)cache_TagDBNameAndNewTagListTagFormat[pair.Key.ToString()];
                // As in the regular cycle, simulation mode only processes tags whose IsMonitor is
                // 1.
                if (currentReadType == 1)
                {
                    if (newTag.IsMonitor != 1)
                    {
                        continue;
                    }
                }

                // Text comparison against Cache_Tag decides whether a change is recorded and
                // pushed.
                if (oldTag.TagValue.ToString() != newTag.TagValue.ToString())
                {
                    string dt = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
                    newTag.TagKeepTime = GetTime(oldTag.TimeStamp);
                    newTag.TagValueBefore = oldTag.TagValue;

                    newTag.TimeStampBefore = oldTag.TimeStamp;

                    newTag.TimeStamp = dt;

                    //缓存最新的点位值
                    UpDataCache(pair.Key.ToString(), newTag);

                    // Pushed only after UpDataCache has stored the new tag.
                    PushTag(dt, 0, oldTag, newTag);

                }
                // Per-tag 1 ms pause, as in the regular cycle.
                Thread.Sleep(1);
            }
            #endregion 逻辑处理


            //cost time
            stopwatch.Stop(); //  停止监视

        }



        /// <summary>
        /// 从点位数据表中获取并整合成可采集/输出数据的列表
        /// </summary>
        private void CollectTagListFromFile(bool UpdataCache, DataTable dataTable, ref List<string> tagAdrList, ref List<UInt16> tagAdrListlen, ref ConcurrentDictionary<string, object> cache_NewTagList, out UInt16 tagAdrListMinLength, out UInt16 tagAdrListMaxLength, out UInt16 devStatAddr)
        {
            // The out values start at 0, so an empty table returns zeros for the minimum, the
            // maximum and the status address.
            tagAdrListMinLength = 0;
            tagAdrListMaxLength = 0;
            devStatAddr = 0;
            int countIndex = 0;
            // Tracks TagIDs seen so far in this table so that duplicates can be reported.
            Hashtable tagIDList = new Hashtable();
            // Maps each distinct DB-plus-address key to its running offset, so later rows with the
            // same key share that offset.
            Dictionary<string, int> TagDbAndStartAdrAndIndex = new Dictionary<string, int>();
            string strTagID = "";
            List<UInt16> tagAdrListVerify = new List<UInt16>();


            foreach (DataRow dr in dataTable.Rows)
            {
                // First pass: blank StartAdr counts as 0, and a value that is not a valid UInt16
                // is skipped silently and leaves no entry in the list.
                if (dr["StartAdr"] != null && dr["StartAdr"].ToString() != "")
                {
                    try
                    {
                        tagAdrListVerify.Add(Convert.ToUInt16(dr["StartAdr"]));
                    }
                    catch (Exception ex)
                    {

                    }
                }
                else
                {
                    tagAdrListVerify.Add(Convert.ToUInt16(0));
                }
            }

            try
            {
                // Min throws on an empty list; the catch leaves the minimum at 0.
                tagAdrListMinLength = tagAdrListVerify.Min();
            }
            catch (Exception ex)
            {
            }
            // Second pass: any exception in a row logs that row's TagID as a configuration problem
            // and skips the row, so it is not added to cache_NewTagList.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                // 获取点位信息
                try
                {

                    TagFormat tagFormat = new TagFormat();

                    strTagID = dataTable.Rows[i]["TagID"].ToString();

                    tagFormat.TagName = dataTable.Rows[i]["TagName"].ToString();
                    // A duplicate TagID is logged, and TagID is not assigned for that row, so it
                    // cannot take over the first row's ID.
                    if (tagIDList.ContainsKey(strTagID))
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "报警", "存在点位ID重复" + strTagID);
                    }
                    else
                    {
                        tagFormat.TagID = strTagID;
                        tagIDList.Add(strTagID, strTagID);
                    }

                    tagFormat.OpName = dataTable.Rows[i]["OpName"].ToString();
                    tagFormat.DataSources = dataTable.Rows[i]["DataSources"].ToString();
                    string opcIpPort = dataTable.Rows[i]["OpcIpAndPort"].ToString();
                    tagFormat.OpcIpPort = opcIpPort;
                    // IP is set to the same OpcIpAndPort text as OpcIpPort.
                    tagFormat.IP = opcIpPort;

                    if (dataTable.Rows[i]["StartAdr"] != null && dataTable.Rows[i]["StartAdr"].ToString() != "")
                    {
                        try
                        {
                            // A parse failure here leaves IndexBytes unset, but the same StartAdr
                            // is parsed again below, where a failure does abort the row.
                            tagFormat.IndexBytes = Convert.ToInt32(dataTable.Rows[i]["StartAdr"].ToString());
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        tagFormat.IndexBytes = Convert.ToInt32(0);
                    }
                    string BitStr = dataTable.Rows[i]["BitIndex"].ToString();
                    // A blank BitIndex becomes -1, meaning no bit; "12.3" gives 3, taking the part
                    // after the dot, and "5" gives 5.
                    if (BitStr == null || BitStr == "" || BitStr == string.Empty)
                    {
                        tagFormat.BitIndex = -1;
                    }
                    else
                    {
                        if (BitStr.Contains("."))
                        {
                            tagFormat.BitIndex = Convert.ToInt32(BitStr.Split('.')[1]);
                        }
                        else
                        {
                            tagFormat.BitIndex = Convert.ToInt32(BitStr);
                        }
                    }
                    string strTagDbAndStartAdr = "";
                    string tagOPCAdrStr = dataTable.Rows[i]["TagDBName"].ToString();
                    // DB names containing S7_AF_RCV are joined to the address with a dot, e.g. "X"
                    // and 10 become "X.10"; other names are concatenated directly, giving "X10".
                    if (tagOPCAdrStr.Contains("S7_AF_RCV"))
                    {
                        strTagDbAndStartAdr = tagOPCAdrStr + "." + dataTable.Rows[i]["StartAdr"]?.ToString();
                    }
                    else
                    {
                        strTagDbAndStartAdr = tagOPCAdrStr + dataTable.Rows[i]["StartAdr"]?.ToString();
                    }

                    tagFormat.DbName = tagOPCAdrStr;
                    tagFormat.StartAdr = dataTable.Rows[i]["StartAdr"].ToString();
                    tagFormat.TagDbAndStartAdr = strTagDbAndStartAdr;
                    tagFormat.TagOPCAdrStr = tagOPCAdrStr;
                    tagFormat.TagTypeID = Convert.ToInt32(dataTable.Rows[i]["TagTypeID"].ToString());
                    // The first row with a given key appends the address and its Length and takes
                    // the current offset; e.g. rows A (length 4), B (length 2) and then A again
                    // get offsets 0, 4 and 0, with the offset ending at 6.
                    if (!tagAdrList.Contains(strTagDbAndStartAdr))
                    {
                        tagAdrList.Add(strTagDbAndStartAdr);
                        // Length is parsed as a double before conversion, so text such as "4.0" is
                        // accepted; fractional lengths are rounded by Convert.ToUInt16.
                        tagAdrListlen.Add(Convert.ToUInt16(Convert.ToDouble(dataTable.Rows[i]["Length"])));
                        tagFormat.Index = countIndex;
                        TagDbAndStartAdrAndIndex.Add(strTagDbAndStartAdr, countIndex);
                        countIndex += Convert.ToUInt16(Convert.ToDouble(dataTable.Rows[i]["Length"]));
                    }
                    else
                    {
                        // A repeated key reuses the stored offset, and its Length does not add to
                        // the running offset.
                        tagFormat.Index = TagDbAndStartAdrAndIndex[strTagDbAndStartAdr];
                    }
                    tagFormat.Length = Convert.ToInt32(Convert.ToDouble(dataTable.Rows[i]["Length"]));
                    string strTagDbAndStartAdrWrite = "";
                    // BOOL tags outside "mes" DBs that have a bit get ".bit" added to the write
                    // address; every other tag writes to the plain read address.
                    if (tagFormat.TagTypeID == (int)EnumTagTypeID.BOOL)
                    {
                        if (tagOPCAdrStr.ToLower().Contains("mes"))
                        {
                            strTagDbAndStartAdrWrite = strTagDbAndStartAdr;
                        }
                        else
                        {
                            if (tagFormat.BitIndex == -1)
                            {
                                strTagDbAndStartAdrWrite = strTagDbAndStartAdr;
                            }
                            else
                            {
                                // For example, address key "X10" with bit 3 gives the write
                                // address "X10.3".
                                strTagDbAndStartAdrWrite = strTagDbAndStartAdr + "." + tagFormat.BitIndex;
                            }
                        }
                    }
                    else
                    {
                        strTagDbAndStartAdrWrite = strTagDbAndStartAdr;
                    }
                    tagFormat.TagDbAndStartAdrWrite = strTagDbAndStartAdrWrite;
                    tagFormat.TagType = dataTable.Rows[i]["TagType"].ToString();
                    tagFormat.TagTypeCodeID = Convert.ToInt32(dataTable.Rows[i]["TagTypeCodeID"]);
                    // The value starts at its type's default from GetDefaultValue, so the first
                    // polled value that differs from that default is recorded as a change.
                    tagFormat.TagValue = GetDefaultValue((EnumTagTypeID)(Convert.ToInt32(tagFormat.TagTypeID)));


                    tagFormat.IsOnLine = false;
                    // IsMonitor decides which tags the simulation cycles process, and it also
                    // forms the first part of Group below.
                    tagFormat.IsMonitor = Convert.ToInt32(dataTable.Rows[i]["IsMonitor"].ToString());
                    ErrorHandler.GetErrorContent(ErrorCode.NoError, out int msgCode, out string msg);
                    tagFormat.Code = msgCode;
                    tagFormat.Message = msg;
                    tagFormat.ShaftID = dataTable.Rows[i]["ShaftID"].ToString();
                    tagFormat.ItemName = dataTable.Rows[i]["ItemName"].ToString();
                    tagFormat.Unit = dataTable.Rows[i]["Unit"].ToString();
                    tagFormat.TagValueUp = dataTable.Rows[i]["TagValueUp"].ToString();
                    tagFormat.TagValueDown = dataTable.Rows[i]["TagValueDown"].ToString();
                    tagFormat.TagValeNormal = dataTable.Rows[i]["TagValeNormal"].ToString();
                    tagFormat.IsGoodBad = "NoJudge";
                    tagFormat.TagOrderBy = dataTable.Rows[i]["TagOrderBy"].ToString();
                    tagFormat.TagItemOrderBy = dataTable.Rows[i]["TagItemOrderBy"].ToString();
                    tagFormat.IsSaveToSql = dataTable.Rows[i]["IsSaveToSql"].ToString();
                    tagFormat.IsWebSocket = dataTable.Rows[i]["IsWebSocket"].ToString();
                    tagFormat.IsFirstValue = 0;
                    tagFormat.TagProperty = dataTable.Rows[i]["TagProperty"].ToString();

                    // Group is built as IsMonitor plus AreaGroup joined by an underscore, e.g.
                    // "1_A" for IsMonitor 1 and AreaGroup "A".
                    tagFormat.Group = string.Format(@"{0}_{1}", tagFormat.IsMonitor, dataTable.Rows[i]["AreaGroup"].ToString());
                    tagFormat.MonitorInterval = dataTable.Rows[i]["MonitorInterval"].ToString();
                    string dt = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
                    tagFormat.TimeStamp = dt;
                    // Both timestamps start equal, so the first change's keep time is measured
                    // from load time.
                    tagFormat.TimeStampBefore = dt;
                    ushort tagStartAdr = 0;
                    if (dataTable.Rows[i]["StartAdr"] != null && dataTable.Rows[i]["StartAdr"].ToString() != "")
                    {
                        try
                        {
                            // Unlike the first pass, an invalid address is rethrown here, so the
                            // outer catch logs it and drops the row.
                            tagStartAdr = Convert.ToUInt16(dataTable.Rows[i]["StartAdr"].ToString());
                        }
                        catch (Exception)
                        {
                            // An unparsable start address fails the row, which the outer catch logs.
                            throw;
                        }
                    }
                    else
                    {
                        tagStartAdr = Convert.ToUInt16(0);
                    }

                    // tagAdrListMaxLength ends up holding the largest StartAdr, and only a
                    // strictly larger address updates it and devStatAddr, so ties keep the earlier
                    // row's length and an address of 0 never updates them.
                    if (tagAdrListMaxLength < tagStartAdr)
                    {
                        tagAdrListMaxLength = tagStartAdr;
                        if (tagAdrListVerify.Count > 1)
                        {
                            // With more than one parsed row, the status address is the largest
                            // start plus its length, e.g. 40 + 2 = 42; the UInt16 cast wraps if
                            // the sum passes 65535.
                            devStatAddr = (UInt16)(tagAdrListMaxLength + Convert.ToUInt16(Convert.ToDouble(dataTable.Rows[i]["Length"])));
                        }
                        else
                        {
                            // With one parsed row or none, only that row's Length is used, e.g. a
                            // row at address 10 with length 2 gives 2.
                            devStatAddr = Convert.ToUInt16(Convert.ToDouble(dataTable.Rows[i]["Length"]));
                        }
                    }
                    // Offset from the smallest StartAdr of the first pass; e.g. a minimum of 10
                    // and a start of 16 give 6.
                    tagFormat.AbsAddrDiff = tagStartAdr - tagAdrListMinLength;

                    tagFormat.Device_IP = dataTable.Rows[i]["DeviceCode"].ToString();
                    tagFormat.Device_Type = dataTable.Rows[i]["DeviceType"].ToString();
                    tagFormat.Device_Enable = dataTable.Rows[i]["Enable"].ToString();
                    string strHightLight = @"0_0_0";
                    // The Highlight column is optional, and tables without it get "0_0_0".
                    if (dataTable.Columns.Contains("Highlight"))
                    {
                        strHightLight = dataTable.Rows[i]["Highlight"].ToString();
                    }
                    tagFormat.Highlight = strHightLight;//是否高亮推送
                    // TryAdd keeps the first entry for a TagID, so a later row with the same ID
                    // does not overwrite it in cache_NewTagList.
                    cache_NewTagList.TryAdd(tagFormat.TagID.ToString(), tagFormat);
                    // When UpdataCache is true, each built tag is also written to the shared
                    // Cache_Tag, replacing any entry with the same ID.
                    if (UpdataCache)
                    {
                        UpDataCache(tagFormat.TagID.ToString(), tagFormat);
                    }

                }
                catch (Exception ex)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "报警", "存在点位配置问题：" + strTagID);
                }
            }
        }

        /// <summary>
        /// 缓存最新的点位值
        /// </summary>
        /// <param name="tagID"></param>
        /// <param name="tag"></param>
        private void UpDataCache(string tagID, TagFormat tag)
        {

            try
            {
                ConcurrentDictionary<string, object> conQT;
                conQT = new ConcurrentDictionary<string, object>();
                // If no Cache_Tag exists yet, the freshly created dictionary is used and
                // registered by the AddOrUpdate below.
                if (DriverCache.ContainsKey(CacheType.Cache_Tag))
                {
                    conQT = DriverCache[CacheType.Cache_Tag];
                }

                // Replaces the whole TagFormat stored for the ID instead of merging fields.
                conQT.AddOrUpdate(tagID, tag, (k, v) => tag);

                // Stores the tag dictionary under Cache_Tag; when it already existed, the same
                // instance is written back.
                DriverCache.AddOrUpdate(CacheType.Cache_Tag, conQT, (k, v) => conQT);


            }
            catch (Exception ex)
            {
                // Any failure is logged as an alarm and not rethrown, so a polling cycle carries
                // on to PushTag even if caching failed.
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "报警", "缓存最新的点位值" + ex);
            }

        }
    }
}
