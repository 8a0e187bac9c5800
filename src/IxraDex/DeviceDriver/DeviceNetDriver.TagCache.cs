/*
 * Builds read-setting caches from a tag table and runs polling loops that report tags whose values
 * changed. TagCacheAddDeviceGroupTag groups the rows marked 'S' by "连接名". For each group it builds
 * a dictionary of addresses, lengths, formats, start address, max length, interval and monitor
 * flag, and stores all groups of one IP in DriverCache under Cache_IpGroupMonitorList. The two
 * quality-data builders store one such dictionary per table, keyed by channel name, under
 * Cache_OpQualityDataList or Cache_OpQualityDataList_Qd. All three MonitorIpGroupThread variants
 * read their settings from Cache_IpGroupMonitorList, so caching must happen first; each pass
 * compares fresh values with Cache_Tag, updates changed tags and pushes them. WriteDeviceTagData
 * sends raw bytes over a Modbus TCP connection.
 */
using HslCommunication.ModBus;
using OpcBasic;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading;

namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// 此驱动适用于DeviceNet设备
    /// 
    /// 设备点表Excel文件格式说明: 
    /// 1、设备采集IP在"端口号"列标识
    /// 
    /// </summary>
    public partial class DeviceNetDriver : DriverInterface
    {
        /// <summary>
        /// 缓存监测变量表
        /// </summary>
        /// <param name="TagTable">变量表</param>
        private void TagCacheAddDeviceGroupTag(string IpText, DataTable TagTable)
        {
            // Builds one settings dictionary per connection group of a single IP, then replaces
            // that IP's entry in the shared monitor list; an exception anywhere in the loop skips
            // the final store, so the IP keeps whatever it had before.
            try
            {
                string FilterExpression = "";
                // Keys are group names prefixed by the monitor flag and "$", values are the
                // per-group settings dictionaries built below.
                ConcurrentDictionary<string, object> Eqpt_Group_Cache_List = new ConcurrentDictionary<string, object>();
                string[] DistinctColumn = new string[] { "连接名" };
                FilterExpression = "注释=\'S\'";
                // The distinct "连接名" values among rows whose "注释" is 'S' define the groups; rows
                // marked 'E' are only read for a group whose flag is 1.
                DataTable TableGroup = DataTableSelect.SelectDistinctGroup(TagTable, FilterExpression, DistinctColumn);
                if (TableGroup.Rows.Count > 0)
                {
                    for (int i = 0; i < TableGroup.Rows.Count; i++)
                    {
                        string CategoryName = TableGroup.Rows[i]["连接名"].ToString();
                        FilterExpression = "连接名=\'" + CategoryName + "\'and 注释=\'S\'";
                        DataTable TableTemp = DataTableSelect.SelectTable(TagTable, FilterExpression);
                        // A group whose filter returns no rows is skipped instead of being cached
                        // empty.
                        if (TableTemp.Rows.Count < 1) continue;
                        ConcurrentDictionary<string, object> Eqpt_Cache_List = new ConcurrentDictionary<string, object>();
                        List<string> Eqpt_Group_TagAdr_List = new List<string>();
                        List<ushort> Eqpt_Group_TagAdr_Lengths_List = new List<ushort>();
                        ConcurrentDictionary<string, object> Eqpt_Group_Cache = new ConcurrentDictionary<string, object>();
                        // Default period in milliseconds, kept when the first row's "循环周期" cannot
                        // be converted; that failure is logged and the group is still cached.
                        int GroupMonitorInterval = 1000;
                        try
                        {
                            GroupMonitorInterval = Convert.ToInt32(TableTemp.Rows[0]["循环周期"]);
                        }
                        catch
                        {
                            MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "轮询周期参数配置错误");
                        }
                        // Unlike the period, this conversion has no local guard: a bad "扩展按钮"
                        // value jumps to the outer catch and no group of this IP is stored.
                        int GroupIsMonitor = Convert.ToInt32(TableTemp.Rows[0]["扩展按钮"]);
                        // With flag 1 the addresses come from the group's 'E' rows, while period
                        // and flag stay as read from the first 'S' row; if no 'E' rows exist, the
                        // Rows[0] read below throws into the outer catch.
                        if (GroupIsMonitor == 1)
                        {
                            FilterExpression = "连接名=\'" + CategoryName + "\'and 注释=\'E\'";
                            TableTemp = DataTableSelect.SelectTable(TagTable, FilterExpression);

                        }
                        // Example: flag 1 and group "LineA" give the key "1$LineA", so the same
                        // name cached with flag 0 would land under a different key.
                        CategoryName = string.Format("{0}${1}", GroupIsMonitor, CategoryName);
                        ushort TagStartCollectAdr;
                        ushort TagTotalLength;
                        ushort TagMaxDataLength;
                        // Fills the address list, the length list and the per-tag format
                        // dictionary from the selected rows, and returns the start address and
                        // largest data length that are stored below.
                        CollectTagListFromFile(false, TableTemp, ref Eqpt_Group_TagAdr_List, ref Eqpt_Group_TagAdr_Lengths_List, ref Eqpt_Group_Cache, out TagStartCollectAdr, out TagTotalLength, out TagMaxDataLength);
                        // ToArray stores copies, so the lists built here can no longer change the
                        // cached arrays.
                        Eqpt_Cache_List.TryAdd(CacheType.TagAdrList, Eqpt_Group_TagAdr_List.ToArray());
                        Eqpt_Cache_List.TryAdd(CacheType.TagAdrListLength, Eqpt_Group_TagAdr_Lengths_List.ToArray());
                        Eqpt_Cache_List.TryAdd(CacheType.TagAdrListTagFormat, Eqpt_Group_Cache);
                        Eqpt_Cache_List.TryAdd(CacheType.GroupMonitorInterval, GroupMonitorInterval);
                        Eqpt_Cache_List.TryAdd(CacheType.GroupIsMonitor, GroupIsMonitor);
                        // The device type text comes only from the first selected row and decides
                        // how the start address is written.
                        string TagAdr = TableTemp.Rows[0]["点表类型"].ToString();
                        // Example: type "S7.200.Smart" with start 100 gives "S7.200.Smart.DBW100";
                        // any other type is followed directly by the number, so "D" with 100 gives
                        // "D100".
                        if (TagAdr.Contains("S7"))
                        {
                            //西门子,合并内存类型,如DB1000.DBW,S,100,C
                            Eqpt_Cache_List.TryAdd(CacheType.TagStartAdr, TagAdr + ".DBW" + TagStartCollectAdr.ToString());
                        }
                        else
                        {
                            //如AB,OMRON,MITSUBISHI,422为地址相关
                            Eqpt_Cache_List.TryAdd(CacheType.TagStartAdr, TagAdr + TagStartCollectAdr.ToString());
                        }
                        Eqpt_Cache_List.TryAdd(CacheType.TagAdrListMaxLength, TagMaxDataLength);

                        Eqpt_Group_Cache_List.TryAdd(CategoryName, Eqpt_Cache_List);
                    }
                }
                // Runs even when no group was found, so the IP is then mapped to an empty
                // dictionary and its earlier groups are dropped.
                TagCacheAddIpGroupMonitorTagList(IpText, Eqpt_Group_Cache_List);//缓存设备
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "DeviceNetDriver.TagCacheAddDeviceGroupTag出错:\n" + ex);
            }
        }

        /// <summary>
        /// 将监听连接添加进静态缓存区
        /// </summary>
        private void TagCacheAddIpGroupMonitorTagList(string IpText, ConcurrentDictionary<string, object> IpGroupReadList)
        {
            // Fetch-or-create of the shared list keyed by IP; the IP's entry is replaced as a
            // whole, never merged with groups cached earlier.
            try
            {
                ConcurrentDictionary<string, object> IP_Group_Monitor_List;
                if (DriverCache.ContainsKey(CacheType.Cache_IpGroupMonitorList))
                {
                    // The existing instance is reused, so the update below is visible to any
                    // thread already holding this list.
                    IP_Group_Monitor_List = DriverCache[CacheType.Cache_IpGroupMonitorList];
                }
                else
                {
                    IP_Group_Monitor_List = new ConcurrentDictionary<string, object>();
                }
                IP_Group_Monitor_List.AddOrUpdate(IpText, IpGroupReadList, (key, oldValue) => IpGroupReadList);
                // Needed when the list was just created; when it already existed this stores the
                // same instance again.
                DriverCache.AddOrUpdate(CacheType.Cache_IpGroupMonitorList, IP_Group_Monitor_List, (key, oldvalue) => IP_Group_Monitor_List);
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "TagCacheAddIpGroupMonitorTagList异常" + ex);
            }
        }

        /// <summary>
        /// 缓存品质测试监测变量表
        /// </summary>
        /// <param name="TagTable">变量表</param>
        private void TagCacheAddQualityDataTagList(DataTable TagTable)
        {
            // Treats the whole table as one unit keyed by the first row's "连接名"; an empty table
            // throws at Rows[0] and is only logged, with nothing stored.
            try
            {


                ConcurrentDictionary<string, object> TableCache = new ConcurrentDictionary<string, object>();

                List<string> TagAdrList = new List<string>();
                List<ushort> TagAdrListLengths = new List<ushort>();
                ConcurrentDictionary<string, object> TagAdrListTagFormat = new ConcurrentDictionary<string, object>();

                string QualityDataChannel = TagTable.Rows[0]["连接名"].ToString(); //连接名不含互斥符号  $
                string QualityDataIp = TagTable.Rows[0]["端口号"].ToString();
                int TableMonitorInterval = 1000;
                try
                {
                    // Same fallback as in the group path: 1000 ms stays when "循环周期" is not a
                    // number.
                    TableMonitorInterval = Convert.ToInt32(TagTable.Rows[0]["循环周期"]);
                }
                catch
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "轮询周期参数配置错误");
                }
                // No local guard here, so a bad "扩展按钮" value ends the method through the outer
                // catch before anything is cached.
                int TableIsMonitor = Convert.ToInt32(TagTable.Rows[0]["扩展按钮"]);
                //将取数的变量地址信息给缓存
                ushort TagStartCollectAdr;
                ushort TagTotalLength;
                ushort TagMaxDataLength;
                // Every row of the table is used; no "注释" filter is applied, unlike the group
                // path.
                CollectTagListFromFile(true, TagTable, ref TagAdrList, ref TagAdrListLengths, ref TagAdrListTagFormat, out TagStartCollectAdr, out TagTotalLength, out TagMaxDataLength);
                TableCache.TryAdd(CacheType.TagAdrList, TagAdrList.ToArray()); //以下对TagAdrList\TagLengths\TagFormat数组进行缓存
                TableCache.TryAdd(CacheType.TagAdrListLength, TagAdrListLengths.ToArray());
                TableCache.TryAdd(CacheType.TagAdrListTagFormat, TagAdrListTagFormat);

                string TagAdr = TagTable.Rows[0]["点表类型"].ToString();//注意获取的点表类型要包含PLC类型关系符,如 S7.200.Smart
                // Start-address text is composed the same way as for groups, with ".DBW" inserted
                // only when the type contains "S7".
                if (TagAdr.Contains("S7"))
                {//西门子,合并内存类型,如DB1000.DBW,注意缓存时候的变量间隔地址
                    TableCache.TryAdd(CacheType.TagStartAdr, TagAdr + ".DBW" + TagStartCollectAdr.ToString());
                }
                else //如AB,OMRON,MITSUBISHI
                {//注意缓存时候的变量间隔地址
                    TableCache.TryAdd(CacheType.TagStartAdr, TagAdr + TagStartCollectAdr.ToString());
                }
                // After these writes the dictionary has the same seven keys as a group entry, so
                // the code that reads either kind can use one key set.
                TableCache.TryAdd(CacheType.TagAdrListMaxLength, TagMaxDataLength);
                TableCache.TryAdd(CacheType.GroupMonitorInterval, TableMonitorInterval);
                TableCache.TryAdd(CacheType.GroupIsMonitor, TableIsMonitor);

                //缓存品质数据监测列表
                CacheAddChannelQualityDataTagList(QualityDataChannel, TableCache);
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "TagCacheAddQualityDataTagList出错:\n" + ex);
            }
        }



        /// <summary>
        /// 将监听连接添加进静态缓存区
        /// </summary>
        private void CacheAddChannelQualityDataTagList(string ChannelName, ConcurrentDictionary<string, object> QualityDataReadList)
        {
            // Same fetch-or-create and replace pattern as for IP groups, but under
            // Cache_OpQualityDataList and keyed by channel name; caching the same channel twice
            // keeps only the newer table.
            try
            {
                ConcurrentDictionary<string, object> QDataMonitor_List;
                if (DriverCache.ContainsKey(CacheType.Cache_OpQualityDataList))
                {
                    QDataMonitor_List = DriverCache[CacheType.Cache_OpQualityDataList];
                }
                else
                {
                    QDataMonitor_List = new ConcurrentDictionary<string, object>();
                }
                QDataMonitor_List.AddOrUpdate(ChannelName, QualityDataReadList, (key, oldValue) => QualityDataReadList);
                DriverCache.AddOrUpdate(CacheType.Cache_OpQualityDataList, QDataMonitor_List, (key, oldvalue) => QDataMonitor_List);
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "TagCacheAddOpQualityDataTagList异常" + ex);
            }
        }

        /// <summary>
        /// 缓存品质数据点表信息
        /// </summary>
        /// <param name="TagTable">检测点表</param>
        private void TagCacheAddQualityDataTagList_Qd(DataTable TagTable)
        {
            // Builds exactly the same seven settings as TagCacheAddQualityDataTagList; only the
            // store call differs, and both log the same error text, so the log does not show which
            // of them failed.
            try
            {


                ConcurrentDictionary<string, object> TableCache = new ConcurrentDictionary<string, object>();

                List<string> TagAdrList = new List<string>();
                List<ushort> TagAdrListLengths = new List<ushort>();
                ConcurrentDictionary<string, object> TagAdrListTagFormat = new ConcurrentDictionary<string, object>();

                string QualityDataChannel = TagTable.Rows[0]["连接名"].ToString(); //连接名不含互斥符号  $
                string QualityDataIp = TagTable.Rows[0]["端口号"].ToString();
                int TableMonitorInterval = 1000;
                try
                {
                    TableMonitorInterval = Convert.ToInt32(TagTable.Rows[0]["循环周期"]);
                }
                catch
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "轮询周期参数配置错误");
                }
                int TableIsMonitor = Convert.ToInt32(TagTable.Rows[0]["扩展按钮"]);
                //将取数的变量地址信息给缓存
                ushort TagStartCollectAdr;
                ushort TagTotalLength;
                ushort TagMaxDataLength;
                // As in the other quality path, all rows are passed with the first argument true.
                CollectTagListFromFile(true, TagTable, ref TagAdrList, ref TagAdrListLengths, ref TagAdrListTagFormat, out TagStartCollectAdr, out TagTotalLength, out TagMaxDataLength);
                TableCache.TryAdd(CacheType.TagAdrList, TagAdrList.ToArray()); //以下对TagAdrList\TagLengths\TagFormat数组进行缓存
                TableCache.TryAdd(CacheType.TagAdrListLength, TagAdrListLengths.ToArray());
                TableCache.TryAdd(CacheType.TagAdrListTagFormat, TagAdrListTagFormat);

                string TagAdr = TagTable.Rows[0]["点表类型"].ToString();//注意获取的点表类型要包含PLC类型关系符,如 S7.200.Smart
                if (TagAdr.Contains("S7"))
                {//西门子,合并内存类型,如DB1000.DBW,注意缓存时候的变量间隔地址
                    TableCache.TryAdd(CacheType.TagStartAdr, TagAdr + ".DBW" + TagStartCollectAdr.ToString());
                }
                else //如AB,OMRON,MITSUBISHI
                {//注意缓存时候的变量间隔地址
                    TableCache.TryAdd(CacheType.TagStartAdr, TagAdr + TagStartCollectAdr.ToString());
                }
                TableCache.TryAdd(CacheType.TagAdrListMaxLength, TagMaxDataLength);
                TableCache.TryAdd(CacheType.GroupMonitorInterval, TableMonitorInterval);
                TableCache.TryAdd(CacheType.GroupIsMonitor, TableIsMonitor);


                //缓存品质数据监测列表
                CacheAddChannelQualityDataTagList_Qd(QualityDataChannel, TableCache);
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "TagCacheAddQualityDataTagList出错:\n" + ex);
            }
        }


        /// <summary>
        /// 将监听连接添加进静态缓存区
        /// </summary>
        private void CacheAddChannelQualityDataTagList_Qd(string ChannelName, ConcurrentDictionary<string, object> TagCache)
        {
            // Stores under Cache_OpQualityDataList_Qd, a separate entry, so the two quality caches
            // never replace each other's channels.
            try
            {
                ConcurrentDictionary<string, object> QDataMonitor_List;
                if (DriverCache.ContainsKey(CacheType.Cache_OpQualityDataList_Qd))
                {
                    QDataMonitor_List = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
                }
                else
                {
                    QDataMonitor_List = new ConcurrentDictionary<string, object>();
                }
                QDataMonitor_List.AddOrUpdate(ChannelName, TagCache, (key, oldValue) => TagCache);
                DriverCache.AddOrUpdate(CacheType.Cache_OpQualityDataList_Qd, QDataMonitor_List, (key, oldvalue) => QDataMonitor_List);
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "TagCacheAddOpQualityDataTagList异常" + ex);
            }
        }

        /// <summary>
        /// 外部线程执行函数
        /// </summary>
        /// <param name="obj"></param>
        private void MonitorIpGroupThread(object obj)
        {
            // Expects a List<string> holding the IP at index 0 and the group key at index 1; a
            // wrong argument throws here, outside any try block.
            List<string> ThreadInfo = (List<string>)obj;
            string IpText = ThreadInfo[0];
            string GroupChannelName = ThreadInfo[1];

            // Indexer lookups throw when the IP or group was not cached yet, so the caching
            // methods must run before this thread starts.
            ConcurrentDictionary<string, object> IpGroupMonitorList = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> IPGroup_Cache = (ConcurrentDictionary<string, object>)IpGroupMonitorList[IpText];
            ConcurrentDictionary<string, object> IpGroup_Value_Cache = (ConcurrentDictionary<string, object>)IPGroup_Cache[GroupChannelName];

            // Settings are read once into locals, so caching the group again later does not change
            // the start address, period or flag of a loop already running.
            string TagStartAdr = (string)IpGroup_Value_Cache[CacheType.TagStartAdr];
            ushort TagAdrListMaxLength = (ushort)IpGroup_Value_Cache[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> TagAdr_CacheZ = (ConcurrentDictionary<string, object>)IpGroup_Value_Cache[CacheType.TagAdrListTagFormat];
            int TableMonitorInterval = 1000;
            TableMonitorInterval = (int)IpGroup_Value_Cache[CacheType.GroupMonitorInterval];
            int GroupIsMonitor = 0;
            GroupIsMonitor = (int)IpGroup_Value_Cache[CacheType.GroupIsMonitor];
            // Only groups whose flag is 1 are polled; any other value returns at once and the
            // thread ends.
            if (GroupIsMonitor == 1)
            {
                while (true)
                {
                    // Checked once per pass, so shutdown waits for the current pass and its sleep,
                    // up to about one period.
                    if (isExitApp)
                    {
                        break;
                    }
                    // A failing pass is logged and the loop goes on with the next pass after the
                    // usual sleep.
                    try
                    {
                        //开始循环监听
                        SocketMonitorOneIpLoop(IpText, GroupChannelName, TagStartAdr, TagAdrListMaxLength, TagAdr_CacheZ);
                    }
                    catch (Exception ex)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "Monitor_FOR " + ex);
                    }
                    // Sleeps after the pass, so the real cycle is pass time plus period: a 1000 ms
                    // period with a 200 ms pass repeats about every 1200 ms.
                    Thread.Sleep(TableMonitorInterval);
                }
            }
        }

        /// <summary>
        /// 遍历设备设备的变量集合
        /// </summary>
        /// <param name="UsableTagData">当前需要监测遍历的变量数据和值[可用]</param>
        private void SocketMonitorOneIpLoop(string IpText, string GroupChannelName, string TagStartAdr, ushort TagAdrListMaxLength, ConcurrentDictionary<string, object> UsableTagData)
        {
            TagFormat HistoryTagFormat;
            TagFormat usableTag;
            Stopwatch OpPerfomanceTimeWatch = new Stopwatch();
            OpPerfomanceTimeWatch.Start();

            // currentReadType 1 selects the simulated reader and any other value the live one; the
            // UsableTagData argument is replaced by the reader's out value, so only what the
            // reader returns is compared.
            if (currentReadType != 1)
            {   //设备连接正常
                IpSeekGroupMonitorTagAdrList_CacheRead(IpText, GroupChannelName, out UsableTagData);
            }
            else if (currentReadType == 1)
            {   //线下模拟
                ReadPLC_ByIpGroup_SIM(IpText, GroupChannelName, out UsableTagData);
            }
            // A null result ends the pass without touching Cache_Tag or pushing anything.
            if (UsableTagData == null) return;
            foreach (var tag in UsableTagData)
            {
                // Each returned key must already exist in Cache_Tag; a missing key throws, the
                // remaining tags of this pass are skipped and the thread loop logs the error.
                HistoryTagFormat = (TagFormat)DriverCache[CacheType.Cache_Tag][tag.Key.ToString()];
                usableTag = (TagFormat)UsableTagData[tag.Key.ToString()];
                // The IsMonitor filter applies only in simulation; live reads compare every
                // returned tag.
                if (currentReadType == 1)
                {
                    if (usableTag.IsMonitor != 1)
                    {
                        continue;
                    }
                }

                // Values are compared as text, so a cached string "5" and a read integer 5 count
                // as unchanged, while 5 and 5.5 differ.
                if (HistoryTagFormat.TagValue.ToString() != usableTag.TagValue.ToString())
                {
                    // 判断MB变量是否改变值用以改变停留时间
                    string tempTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    // The new record takes the old value and timestamp as its "before" fields;
                    // GetTime gets the cached timestamp, which is text in the same
                    // second-resolution format as tempTime.
                    usableTag.TagKeepTime = GetTime(HistoryTagFormat.TimeStamp);
                    usableTag.TagValueBefore = HistoryTagFormat.TagValue;
                    usableTag.TimeStampBefore = HistoryTagFormat.TimeStamp;
                    usableTag.TimeStamp = tempTime.ToString();
                    // The cache is updated before the push, so the next pass compares against the
                    // new value even if PushTag fails.
                    UpDataCache(tag.Key.ToString(), usableTag);

                    PushTag(tempTime, 0, HistoryTagFormat, usableTag);
                }

                // One millisecond per tag adds at least about 200 ms to a pass over 200 tags.
                Thread.Sleep(1);
            }
            OpPerfomanceTimeWatch.Stop();

        }



        /// <summary>
        /// 外部线程执行函数
        /// </summary>
        /// <param name="obj"></param>
        private void MonitorIpGroupThread_Qd(object obj)
        {
            // Same setup and loop as MonitorIpGroupThread, with settings also read from
            // Cache_IpGroupMonitorList and not from the _Qd quality cache; only the per-pass
            // method differs.
            List<string> ThreadInfo = (List<string>)obj;
            string IpText = ThreadInfo[0];
            string GroupChannelName = ThreadInfo[1];

            ConcurrentDictionary<string, object> IpGroupMonitorList = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> IPGroup_Cache = (ConcurrentDictionary<string, object>)IpGroupMonitorList[IpText];
            ConcurrentDictionary<string, object> IpGroup_Value_Cache = (ConcurrentDictionary<string, object>)IPGroup_Cache[GroupChannelName];

            string TagStartAdr = (string)IpGroup_Value_Cache[CacheType.TagStartAdr];
            ushort TagAdrListMaxLength = (ushort)IpGroup_Value_Cache[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> TagAdr_CacheZ = (ConcurrentDictionary<string, object>)IpGroup_Value_Cache[CacheType.TagAdrListTagFormat];
            int TableMonitorInterval = 1000;
            TableMonitorInterval = (int)IpGroup_Value_Cache[CacheType.GroupMonitorInterval];
            int GroupIsMonitor = 0;
            GroupIsMonitor = (int)IpGroup_Value_Cache[CacheType.GroupIsMonitor];
            // As in the other threads, a flag other than 1 ends the thread without any polling.
            if (GroupIsMonitor == 1)
            {
                while (true)
                {
                    if (isExitApp)
                    {
                        break;
                    }
                    try
                    {
                        //开始循环监听
                        SocketMonitorOneIpLoop_Qd(IpText, GroupChannelName, TagStartAdr, TagAdrListMaxLength, TagAdr_CacheZ);
                    }
                    catch (Exception ex)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "Monitor_FOR " + ex);
                    }
                    Thread.Sleep(TableMonitorInterval);
                }
            }
        }


        /// <summary>
        /// 遍历设备设备的变量集合
        /// </summary>
        /// <param name="UsableTagData">当前需要监测遍历的变量数据和值[可用]</param>
        private void SocketMonitorOneIpLoop_Qd(string IpText, string GroupChannelName, string TagStartAdr, ushort TagAdrListMaxLength, ConcurrentDictionary<string, object> UsableTagData)
        {
            TagFormat HistoryTagFormat;
            TagFormat usableTag;
            Stopwatch OpPerfomanceTimeWatch = new Stopwatch();
            OpPerfomanceTimeWatch.Start();

            // The only difference from SocketMonitorOneIpLoop is the live reader,
            // ReadPLC_WithCache_Default_IgnoreOffLine. Simulation and change handling are the same.
            if (currentReadType != 1)
            {   //设备连接正常
                ReadPLC_WithCache_Default_IgnoreOffLine(IpText, GroupChannelName, out UsableTagData);
            }
            else if (currentReadType == 1)
            {   //线下模拟
                ReadPLC_ByIpGroup_SIM(IpText, GroupChannelName, out UsableTagData);
            }
            // From here on the handling matches SocketMonitorOneIpLoop: null ends the pass,
            // missing Cache_Tag keys throw, and changed values update the cache and are pushed.
            if (UsableTagData == null) return;
            foreach (var tag in UsableTagData)
            {
                HistoryTagFormat = (TagFormat)DriverCache[CacheType.Cache_Tag][tag.Key.ToString()];
                usableTag = (TagFormat)UsableTagData[tag.Key.ToString()];
                if (currentReadType == 1)
                {
                    if (usableTag.IsMonitor != 1)
                    {
                        continue;
                    }
                }

                // Text comparison as in the other loops; the previous value and time are moved
                // into the "before" fields before the cache is overwritten.
                if (HistoryTagFormat.TagValue.ToString() != usableTag.TagValue.ToString())
                {
                    // 判断MB变量是否改变值用以改变停留时间
                    string tempTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    usableTag.TagKeepTime = GetTime(HistoryTagFormat.TimeStamp);
                    usableTag.TagValueBefore = HistoryTagFormat.TagValue;
                    usableTag.TimeStampBefore = HistoryTagFormat.TimeStamp;
                    usableTag.TimeStamp = tempTime.ToString();
                    UpDataCache(tag.Key.ToString(), usableTag);

                    PushTag(tempTime, 0, HistoryTagFormat, usableTag);
                }

                Thread.Sleep(1);
            }
            OpPerfomanceTimeWatch.Stop();

        }

        /// <summary>
        /// 外部线程执行函数
        /// </summary>
        /// <param name="obj"></param>
        private void MonitorIpGroupThread_Qd_Qs(object obj)
        {
            // Same setup and loop again; each pass calls SocketMonitorOneIpLoop_Qd_Qs, so the
            // change check depends on what Gzg_Card_ReadIpDataList_Single returns.
            List<string> ThreadInfo = (List<string>)obj;
            string IpText = ThreadInfo[0];
            string GroupChannelName = ThreadInfo[1];

            ConcurrentDictionary<string, object> IpGroupMonitorList = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> IPGroup_Cache = (ConcurrentDictionary<string, object>)IpGroupMonitorList[IpText];
            ConcurrentDictionary<string, object> IpGroup_Value_Cache = (ConcurrentDictionary<string, object>)IPGroup_Cache[GroupChannelName];

            string TagStartAdr = (string)IpGroup_Value_Cache[CacheType.TagStartAdr];
            ushort TagAdrListMaxLength = (ushort)IpGroup_Value_Cache[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> TagAdr_CacheZ = (ConcurrentDictionary<string, object>)IpGroup_Value_Cache[CacheType.TagAdrListTagFormat];
            int TableMonitorInterval = 1000;
            TableMonitorInterval = (int)IpGroup_Value_Cache[CacheType.GroupMonitorInterval];
            int GroupIsMonitor = 0;
            GroupIsMonitor = (int)IpGroup_Value_Cache[CacheType.GroupIsMonitor];
            if (GroupIsMonitor == 1)
            {
                while (true)
                {
                    if (isExitApp)
                    {
                        break;
                    }
                    try
                    {
                        //开始循环监听, 需要的变量监听
                        SocketMonitorOneIpLoop_Qd_Qs(IpText, GroupChannelName, TagStartAdr, TagAdrListMaxLength, TagAdr_CacheZ);
                    }
                    catch (Exception ex)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DataCollect", "Monitor_FOR " + ex);
                    }
                    // Cycle length is again pass time plus the cached period.
                    Thread.Sleep(TableMonitorInterval);
                }
            }
        }

        /// <summary>
        /// 遍历设备设备的变量集合
        /// </summary>
        /// <param name="UsableTagData">当前需要监测遍历的变量数据和值[可用]</param>
        private void SocketMonitorOneIpLoop_Qd_Qs(string IpText, string GroupChannelName, string TagStartAdr, ushort TagAdrListMaxLength, ConcurrentDictionary<string, object> UsableTagData)
        {
            TagFormat HistoryTagFormat;
            TagFormat usableTag;
            Stopwatch OpPerfomanceTimeWatch = new Stopwatch();
            OpPerfomanceTimeWatch.Start();

            if (currentReadType != 1)
            {   //设备连接正常
                // The live data comes from Gzg_Card_ReadIpDataList_Single. Only the tags
                // it returns are compared in this cycle.
                Gzg_Card_ReadIpDataList_Single(IpText, GroupChannelName, out UsableTagData);
            }
            else if (currentReadType == 1)
            {   //线下模拟
                ReadPLC_ByIpGroup_SIM(IpText, GroupChannelName, out UsableTagData);
            }
            // A null read ends the pass, so tags are left unchanged in Cache_Tag until a later
            // read returns data.
            if (UsableTagData == null) return;
            foreach (var tag in UsableTagData)
            {
                HistoryTagFormat = (TagFormat)DriverCache[CacheType.Cache_Tag][tag.Key.ToString()];
                usableTag = (TagFormat)UsableTagData[tag.Key.ToString()];
                if (currentReadType == 1)
                {
                    if (usableTag.IsMonitor != 1)
                    {
                        continue;
                    }
                }

                // A tag the reader leaves out in this pass is neither compared nor updated and
                // keeps its cached value and timestamp.
                if (HistoryTagFormat.TagValue.ToString() != usableTag.TagValue.ToString())
                {
                    // 判断MB变量是否改变值用以改变停留时间
                    string tempTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    usableTag.TagKeepTime = GetTime(HistoryTagFormat.TimeStamp);
                    usableTag.TagValueBefore = HistoryTagFormat.TagValue;
                    usableTag.TimeStampBefore = HistoryTagFormat.TimeStamp;
                    usableTag.TimeStamp = tempTime.ToString();
                    UpDataCache(tag.Key.ToString(), usableTag);

                    PushTag(tempTime, 0, HistoryTagFormat, usableTag);
                }

                Thread.Sleep(1);
            }
            OpPerfomanceTimeWatch.Stop();

        }



        /// <summary>
        /// 写一个设备的变量点表信息
        /// </summary>
        /// <returns></returns>
        private bool WriteDeviceTagData(string IpText, string TagAdr, byte[] WriteData)
        {
            // Returns true only when a connection exists, the IP is online and the Modbus write
            // reports success; any other path returns false.
            bool WriteResult = false;
            // The cast throws if IpSeekConn returns a connection of another type, and nothing in
            // this method catches it; a null connection gives false.
            ModbusTcpNet PlcConn = (ModbusTcpNet)IpSeekConn(IpText);
            if (PlcConn == null)
            {
                return false;
            }
            // The online check comes before the write, so an offline device is never written and
            // the result is false.
            if (IsOnLinePLC(IpText))
            {
                // The bytes are written as given, starting at TagAdr, and only the IsSuccess flag
                // of the result is kept.
                WriteResult = PlcConn.Write(TagAdr, WriteData).IsSuccess;
            }
            else
            {
                WriteResult = false;
            }
            return WriteResult;
        }

       
    }
}
