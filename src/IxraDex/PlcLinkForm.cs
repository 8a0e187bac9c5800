/*
 * Loads a PLC project workbook into one shared static device driver and exposes that driver to the
 * rest of the program through static helpers. LoadOPCData reads the BasicSheet (signals) and
 * IPSheet (devices) into DataTables and can validate them first. It then builds a DeviceNetDriver,
 * wires its three events to virtual handlers, loads the driver cache and keeps a reference to it
 * in DriverCache. Almost every other member either calls Driver or walks the nested DriverCache
 * dictionaries, so a successful LoadOPCData must come before any of them. Subclasses get tag
 * changes, PLC state and log messages by overriding the handlers.
 */
using DeviceDriver_BasicData;
using IxraDex.DeviceDriver;
using NPOITest;
using OpcUaHelper.Forms;
using OpcBasic;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace IxraDex
{
    /// <summary>
    /// Base form whose state is almost entirely static, so all instances and all static callers
    /// share one Driver, one DriverCache and one pair of op/IP lists; a second LoadOPCData replaces
    /// them for everyone.
    /// </summary>
    public class PlcLinkForm : Form
    {
        #region
        /// <summary>
        /// Set to false just before a start-page thread is launched and to true when loading ends,
        /// including the early true set by the file overload before it calls the DataTable
        /// overload.
        /// </summary>
        public static bool LoadFinish = false;

        // Device types (upper case) whose devices show the open-communication button.
        public const string SIEMENS1200 = "SIEMENS_TCP_1200";
        public const string SIEMENS300 = "SIEMENS_TCP_300";
        public const string KEYENCE_MCPROTOCOL_Q = "KEYENCE_MCPROTOCOL_Q";

        /// <summary>
        /// The signal table from the last load, kept after it is handed to Driver.LoadCache.
        /// </summary>
        public static DataTable dt_BasicData = null;

        /// <summary>
        /// Created anew by each LoadOPCData; the static helpers that call it without a null check
        /// throw NullReferenceException until the first load has run.
        /// </summary>
        public static DriverInterface Driver;
        /// <summary>
        /// Two-level cache taken from Driver after LoadCache: the outer key is a CacheType name,
        /// and each inner value is usually another ConcurrentDictionary that must be cast before
        /// use.
        /// </summary>
        public static ConcurrentDictionary<string, ConcurrentDictionary<string, object>> DriverCache;

        private LoadOPCDataHandler loadOPCDataHandler;

        /// <summary>
        /// Reset to the current time at the start of every DataTable-based load, so after a reload
        /// it holds the time of the latest load rather than process start.
        /// </summary>
        public static DateTime dt_ProgramStart = DateTime.Now;

        /// <summary>
        /// Columns that must exist in the BasicSheet table when format checking is on; a missing
        /// one stops the check at the first name found, in this list's order.
        /// </summary>
        private static List<string> basicColNameList = new List<string>()
            {
                "OpName",
                "ItemName",
                "TagType",
                "DBAdr_HD",
                "TagStartByte",
                "TagStartBit",
                "TagByteLength",
                "RecipePart",
                "IsMonitor",
                "IsLog",
                "LowerLimit",
                "UpperLimit",
                "ReportReadingChange",
                "ReportReadingMix",
                "ReportReadingMax",
                "ReportNum",
                "IsReset",
                "Ip_HD",
                "Port_HD",
                "IsHD_Ip_ON",
                "HD_StateDBAdr",
                "IsWriteBackState",
                "WriteBackDBAdr",
                "OverTime",
                "HeartBT_Mode",
                "HeartBT_DBAdr",
                "PLCType",
                "HD_CPUModel",
                "HD_SlotId",
                "HD_RackId",
                "DevName",
                "ip",
                "LogicAdr",
                "DataType",
                "CadFunc",
                "FieldInstruments"
            };
        private static List<string> basicColNameList_SameName = new List<string>()
            {
                "OpName",
                "ItemName",
                "TagType",
                "TagStartByte",
                "TagStartBit",
                "TagByteLength",
                "RecipePart",
                "IsMonitor",
                "IsLog",
                "UpperLimit",
                "ReportReadingChange",
                "ReportReadingMax",
                "IsReset",
                "Ip_HD",
                "Port_HD",
                "HD_StateDBAdr",
                "IsWriteBackState",
                "WriteBackDBAdr",
                "OverTime",
                "HeartBT_Mode",
                "HeartBT_DBAdr",
                "PLCType",
                "HD_CPUModel",
                "HD_SlotId",
                "HD_RackId",
                "DevName",
                "ip",
                "LogicAdr",
                "DataType",
                "CadFunc",
                "FieldInstruments"
            };
        /// <summary>
        /// Columns that must exist in the IPSheet table and must be non-empty in every one of its
        /// rows.
        /// </summary>
        private static List<string> nextDatatable_MultiColNameList = new List<string>()
            {
                "DeviceName",
                "HeartBTWrite",
                "HD_StateDBAdr"
            };

        /// <summary>
        /// Map from "OpName/ItemName" to the first row index holding it, rebuilt by each format
        /// check and used to report the earlier row of a duplicate.
        /// </summary>
        private static Dictionary<string, int> basicNameRepeatRowIndex = new Dictionary<string, int>();
        /// <summary>
        /// Map from DeviceName to the first IPSheet row index holding it, rebuilt by each format
        /// check.
        /// </summary>
        private static Dictionary<string, int> ipNameRepeatRowIndex = new Dictionary<string, int>();

        /// <summary>
        /// Returns an empty string when both tables pass, or the first error found. The checks run
        /// in a fixed order: null tables, BasicSheet columns, IPSheet columns, duplicate tag names,
        /// then per-row IPSheet checks. Reported row numbers are rowIndex + 2, because the first
        /// data row sits below the header in the sheet. For example, duplicates at indexes 3 and 7
        /// are reported as rows 9 and 5.
        /// </summary>
        private string CheckBasicData_Format(DataTable basicTable,DataTable ipTable)
        {
            string err = "";
            if (basicTable==null)
            {
                err = "主表不存在或内容出错";
                return err;
            }
            if (ipTable == null)
            {
                err = "从表不存在或内容出错";
                return err;
            }

            //Check BasicSheet Column Name
            foreach (string colName in basicColNameList)
            {
                if (!basicTable.Columns.Contains(colName))
                {
                    err = "未找到列名" + colName;
                    return err;
                }
            }

            //Check IPSheet Column Name
            foreach (string colName in nextDatatable_MultiColNameList)
            {
                if (!ipTable.Columns.Contains(colName))
                {
                    err = "未找到列名" + colName;
                    return err;
                }
            }

            //Check BasicSheet Row Name Repeat
            basicNameRepeatRowIndex = new Dictionary<string, int>();
            ipNameRepeatRowIndex = new Dictionary<string, int>();
            for (int rowIndex = 0; rowIndex < basicTable.Rows.Count; rowIndex++)
            {
                DataRow dr = basicTable.Rows[rowIndex];
                // A tag is named by its station (OpName) and its ItemName, since a station has
                // several tags; a DBNull cell becomes an empty string.
                string tagID = dr["OpName"].ToString() + "/" + dr["ItemName"].ToString();
                if (basicNameRepeatRowIndex.ContainsKey(tagID))
                {
                    int repeatIndex = basicNameRepeatRowIndex[tagID];
                    err = $"创表和从表中，Tag名称{tagID}有重复 " + "行号: " + (rowIndex + 2) + "和" + (repeatIndex + 2);
                    return err;
                }
                // Only the first occurrence is stored, so a third copy of the same tag is reported
                // against that first row.
                basicNameRepeatRowIndex.Add(tagID, rowIndex);
            }

            //Check IPSheet Column Is null
            for (int rowIndex = 0; rowIndex < ipTable.Rows.Count; rowIndex++)
            {
                DataRow dr = ipTable.Rows[rowIndex];

                // Each required IPSheet column is checked in list order. A DBNull cell becomes an
                // empty string through ToString and is rejected, and an indexer failure is
                // reported through the catch instead of escaping.
                foreach (string itemColName in nextDatatable_MultiColNameList)
                {
                    try
                    {
                        string itemValue = dr[itemColName].ToString();
                        if (string.IsNullOrEmpty(itemValue))
                        {
                            err = "创表第" + (rowIndex + 2) + "行，" + itemColName + "列不能为空";
                            return err;
                        }
                    }
                    catch(Exception ex)
                    {
                        err = "工程表第" + (rowIndex + 2) + "行，" + itemColName + "列出错：" + ex.Message;
                        return err;
                    }

                }

                // The duplicate test runs only after the row's required cells passed, so
                // DeviceName here is non-empty.
                string DeviceName = dr["DeviceName"].ToString();
                if (ipNameRepeatRowIndex.ContainsKey(DeviceName))
                {
                    int repeatIndex = ipNameRepeatRowIndex[DeviceName];
                    err = $"从表中，设备名称{DeviceName}有重复 " + "行号: " + (rowIndex + 2) + "和" + (repeatIndex + 2);
                    return err;
                }
                ipNameRepeatRowIndex.Add(DeviceName, rowIndex);
            }

            return err;
        }

        /// <summary>
        /// 根据设备类型获取TagID
        /// </summary>
        /// <param name="tagTypeCodeID"></param>
        /// <param name="opName"></param>
        /// <returns></returns>
        public static string GetTagIDByTagTypeCodeID(int tagTypeCodeID, string opName)
        {
            string tagID = "";
            try
            {
                ConcurrentDictionary<string, object> dicOpTagTypeCodeIDList = DriverCache[CacheType.Cache_OpTagTypeCodeIDList];
                ConcurrentDictionary<string, object> dicTagIDList = (ConcurrentDictionary<string, object>)dicOpTagTypeCodeIDList[opName];

                if (dicTagIDList.ContainsKey(tagTypeCodeID.ToString()))
                {
                    tagID = dicTagIDList[tagTypeCodeID.ToString()].ToString();
                }
                else
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Tips, "读取失败", "《如果基本数据中，重复数据类型IDは２の場合：》" + tagTypeCodeID.ToString() + "在OPNAME:" + opName);
                }
                return tagID;
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取失败", "从缓存读tagID出错：" + ex.Message);
                return tagID;
            }
        }

        /// <summary>
        /// 根据OP位置获取IP
        /// </summary>
        /// <param name="opName"></param>
        /// <returns></returns>
        public static string GetIpIDByOpName(string opName)
        {
            string recStr = "";
            try
            {
                ConcurrentDictionary<string, object> dicDevice = DriverCache[CacheType.Cache_Device];
                ConcurrentDictionary<string, object> dicOpIpList = (ConcurrentDictionary<string, object>)dicDevice[CacheType.OpIpList];
                recStr = dicOpIpList[opName].ToString();
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取失败", "未能从缓存读取IP：" + ex.ToString());
            }
            return recStr;
        }

        /// <summary>
        /// 根据设备IP地址获取工位名称
        /// </summary>
        /// <param name="ip_HD"></param>
        /// <returns></returns>
        public static List<string> GetOpNameByIp(string ip_HD)
        {
            try
            {
                ConcurrentDictionary<string, object> dicDevice = DriverCache[CacheType.Cache_Device];
                ConcurrentDictionary<string, object> dicIpOpList = (ConcurrentDictionary<string, object>)dicDevice[CacheType.IpOpList];
                List<string> opNameList = (List<string>)dicIpOpList[ip_HD];
                return opNameList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 根据工位编号返回数据库起始地址和最大长度,返回true为起始地址正常，false失败
        /// </summary>
        /// <param name="opName"></param>
        /// <param name="tagStartAdr"></param>
        /// <param name="tagAdrListMaxLength"></param>
        /// <returns></returns>
        public static bool GetDbAndMaxLengthByOpName(string opName, out string tagStartAdr, out ushort tagAdrListMaxLength)
        {
            bool res = false;
            tagStartAdr = "";
            tagAdrListMaxLength = 0;
            ConcurrentDictionary<string, object> dicOpQualityDataList = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> dicTagValueList = (ConcurrentDictionary<string, object>)dicOpQualityDataList[opName];
            tagStartAdr = (string)dicTagValueList[CacheType.TagStartAdr];
            tagAdrListMaxLength = (ushort)dicTagValueList[CacheType.TagAdrListMaxLength];
            res = true;
            return res;
        }

        /// <summary>
        /// 获取所有工位名称
        /// </summary>
        /// <returns></returns>
        private List<string> GetOpNameList()
        {
            List<string> recList = new List<string>();

            ConcurrentDictionary<string, object> dicDevice = DriverCache[CacheType.Cache_Device];
            if (dicDevice.ContainsKey(CacheType.OpIpList))
            {
                ConcurrentDictionary<string, object> dicOpIpList = (ConcurrentDictionary<string, object>)dicDevice[CacheType.OpIpList];
                foreach (var OpToIp in dicOpIpList)
                {
                    string opName = OpToIp.Key.ToString();
                    recList.Add(opName);
                }
            }
            return recList.OrderBy(a => a).ToList();
        }

        /// <summary>
        /// 获取所有设备IP
        /// </summary>
        /// <returns></returns>
        private List<string> GetIpList()
        {
            List<string> recList = new List<string>();

            ConcurrentDictionary<string, object> dicDevice = DriverCache[CacheType.Cache_Device];
            if (dicDevice.ContainsKey(CacheType.IpOpList))
            {
                ConcurrentDictionary<string, object> dicOpIpList = (ConcurrentDictionary<string, object>)dicDevice[CacheType.IpOpList];
                foreach (var OpToIp in dicOpIpList)
                {
                    string opName = OpToIp.Key.ToString();
                    recList.Add(opName);
                }
            }
            return recList.OrderBy(a => a).ToList();
        }

        /// <summary>
        /// Filled by each successful DataTable-based load from the cache just loaded, and left as
        /// they were when a load fails.
        /// </summary>
        public static List<string> opNameList = null;
        public static List<string> ipList = null;

        /// <summary>
        /// 通过IP地址判断设备类型
        /// </summary>
        /// <param name="connIp"></param>
        /// <returns></returns>
        public string IpSeekDeviceType(string connIp)
        {
            ConcurrentDictionary<string, object> dicDevice = DriverCache[CacheType.Cache_Device];
            ConcurrentDictionary<string, object> dicIpDeviceType = (ConcurrentDictionary<string, object>)dicDevice[CacheType.DeviceAndType];
            string res = (string)dicIpDeviceType[connIp];
            return res.ToUpper();
        }

        /// <summary>
        /// File entry point. It opens both sheets of the workbook, filters them and delegates to
        /// the DataTable overload, whose result and error become this method's result. If either
        /// sheet cannot be read, for example because the workbook is still open in Excel, the
        /// returned text asks the user to close Excel and restart. That text also carries the
        /// exception message and stack trace, and no driver is built.
        /// </summary>
        public bool LoadOPCData(string BasicDataTableFile, int IsDemoMesServer, int IsWriteMonitorLog, bool IsShowStartPage, bool IsCheckExcelFormat, out string err)
        {
            err = "";
            DataTable dt_Signal = null;
            DataTable dt_Device = null;

            try
            {
                if (IsShowStartPage)
                {
                    // The splash form runs on its own background thread, so ShowDialog blocks only
                    // that thread and the Excel loading below carries on. Being a background
                    // thread, it does not keep the process alive after the main form exits.
                    // The flag is cleared before the thread starts, so a load that ends first is
                    // not undone by the splash thread.
                    LoadFinish = false;
                    Thread th = new Thread(new ThreadStart(delegate
                    {
                        MainFormInit_01 fa = new MainFormInit_01();
                        fa.ShowDialog();
                    }));
                    th.IsBackground = true;
                    th.Start();
                }

                // The third argument is passed as true for both sheets; what it selects is decided
                // inside ExcelToDataTable.
                dt_Signal = ExeclHelper.ExcelToDataTable(BasicDataTableFile, "BasicSheet", true);
                dt_Device = ExeclHelper.ExcelToDataTable(BasicDataTableFile, "IPSheet", true);

                // Both tables get the same filter expression on the DeviceConnectOkWriteValue
                // column before validation, so the format check and the driver only see the rows
                // that come out of the filter.
                dt_Signal = DataTableSelect.SelectTable(dt_Signal, "DeviceConnectOkWriteValue = '-1'");
                dt_Device = DataTableSelect.SelectTable(dt_Device, "DeviceConnectOkWriteValue = '-1'");
            }
            catch (Exception ex)
            {
                err = "打开工程表失败" + BasicDataTableFile + "。\r\n需要关闭工程表以便顺利读取。\r\n请先关闭Excel，然后点击重启软件。\r\n" + ex.Message + "\r\n" + ex.StackTrace;
                return false;
            }
            // LoadFinish is set before the second overload runs; it is set back to false there
            // before the start-page thread starts, and becomes true again only after the cache is
            // loaded.
            LoadFinish = true;
            return LoadOPCData(dt_Signal, dt_Device, IsDemoMesServer, IsWriteMonitorLog, IsShowStartPage, IsCheckExcelFormat, out err);
        }

        /// <summary>
        /// The attribute keeps the JIT from inlining this method into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadOPCData(DataTable dt_Signal, DataTable dt_Device, int IsDemoMesServer, int IsWriteMonitorLog, bool IsShowStartPage, bool IsCheckExcelFormat, out string err)
        {
            dt_ProgramStart = DateTime.Now;

            err = "";

            if (IsCheckExcelFormat)
            {
                err = CheckBasicData_Format(dt_Signal, dt_Device);
            }

            // err is never null here: it starts as an empty string and CheckBasicData_Format
            // returns a string in every path.
            if (err.Length > 0)
            {
                return false;
            }

            // When this condition holds, the licence routine must succeed. If it fails, the
            // registration form is shown modally and the routine is tried once more. A second
            // failure kills the current process. An exception anywhere in this block returns false
            // with the message.
            if (Never_Know.Hello_You_All_Never_Know == null || Never_Know.Hello_You_All_Never_Know.Invoke(new string[2]).Length != Guid.NewGuid().ToString().Length * 2)
            {
                try
                {
                    string key;
                    if (!IxraDex.DeviceDriver.License.KeyWordNew(out key))
                    {
                        err = "未认证:" + key;
                        System.Windows.Forms.Form reg = new Reg();
                        reg.ShowDialog();
                        if (!IxraDex.DeviceDriver.License.KeyWordNew(out key))
                        {
                            Process.GetCurrentProcess().Kill();
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    err = "认证出错:" + ex.Message;
                    return false;
                }
            }

            if (IsShowStartPage)
            {
                // The second start page runs on its own background thread, as the first one does,
                // and LoadFinish is cleared before it starts so that the true set after loading is
                // not overwritten.
                LoadFinish = false;
                Thread th = new Thread(new ThreadStart(delegate
                {
                    MainFormInit fa = new MainFormInit();
                    fa.ShowDialog();
                }));
                th.IsBackground = true;
                th.Start();
            }

            dt_BasicData = dt_Signal;

            // A fresh driver replaces any earlier one; the earlier instance's handlers are not
            // unsubscribed here.
            Driver = new DeviceNetDriver();
            // The handlers are the virtual methods below, so an override in a subclass receives
            // these events. They are attached before LoadCache runs.
            Driver.TagDataOnChange += new DelegateClassHandle(OPCTagData_TagDataOnChangeMIS);
            Driver.PlcStateEvent += new PlcStateEventHandle(PlcStateEvent);
            Driver.E_WriteLog += E_WriteLog;

            // DriverCache, and both name lists built from it, must be read only after LoadCache.
            // GetOpNameList and GetIpList read DriverCache, so these three steps must stay in this
            // order.
            Driver.LoadCache(dt_BasicData, dt_Device, IsDemoMesServer, IsWriteMonitorLog);
            DriverCache = Driver.GetDriverCache();

            opNameList = GetOpNameList();
            ipList = GetIpList();

            LoadFinish = true;

            return true;
        }

        /// <summary>
        /// 开启服务器
        /// </summary>
        public static void StartServer(int delay = 2000)
        {
            if (Driver != null)
            {
                Driver.StartServer(delay);
            }
        }

        /// <summary>
        /// 关闭服务器
        /// </summary>
        public static void StopServer(int interval = 6000)
        {
            if (Driver != null)
            {
                Driver.StopServer(interval);
            }
        }

        /// <summary>
        /// 完成首读，用于未配制HD的系统
        /// </summary>
        public static void First_TagMonitor()
        {
            Driver.First_TagMonitor();
        }

        /// <summary>
        /// 手动执行关闭网络通信
        /// </summary>
        public static void CloseDeviceConn()
        {
            if (Driver != null)
            {
                Driver.CloseConn_Device();
            }
        }

        /// <summary>
        /// 用于外部调用发送已获取的数据到前端
        /// </summary>
        /// <param name="e"></param>
        public virtual void OPCTagData_TagDataOnChangeMIS(object sender, CustomeEvetnArgs e)
        {

        }

        /// <summary>
        /// 用于外部调用，反馈PLC通信状态
        /// </summary>
        public virtual void PlcStateEvent(object sender, PlcStateEvetnArgs eState)
        {

        }

        /// <summary>
        /// 用于外部调用，写入日志到本架构
        /// </summary>
        /// <param name="t"></param>
        /// <param name="location"></param>
        /// <param name="content"></param>
        public virtual void E_WriteLog(Enum_LogType t, string location, string content)
        {
        }

        /// <summary>
        /// 主动触发前端数据更新
        /// </summary>
        /// <param name="e"></param>
        public static void InvokeTagData(CustomeEvetnArgs e)
        {
            Driver.InvokeTagData(e);
        }

        /// <summary>
        /// 主动触发前端数据更新
        /// </summary>
        /// <param name="tagID"></param>
        /// <param name="value"></param>
        public static void InvokeTagData(string tagID, object value)
        {
            Driver.InvokeTagData(tagID, value);
        }

        /// <summary>
        /// 根据PLC设备类型和工位名称主动触发前端数据更新
        /// </summary>
        /// <param name="tagTypeCodeID"></param>
        /// <param name="opName"></param>
        /// <param name="value"></param>
        public static void InvokeTagData(int tagTypeCodeID, string opName, object value)
        {
            string tagID = GetTagIDByTagTypeCodeID(tagTypeCodeID, opName);
            Driver.InvokeTagData(tagID, value);
        }

        /// <summary>
        /// 根据工位编号读取工位所有Tag值，参数是工位名称Op
        /// </summary>
        /// <param name="opName"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_GroupData(string opName)
        {
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadQualityDataList(opName, out tagValue);
            return tagValue;
        }

        /// <summary>
        /// 根据工位编号读取工位所有Tag值，参数是工位名称Op
        /// </summary>
        /// <param name="opName"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_GroupData_SingleTag(string opName)
        {
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadQualityDataList_SingleTag(opName, out tagValue);
            return tagValue;
        }

        /// <summary>
        /// 根据工位编号读取工位监控的Tag值，参数是工位名称Op
        /// </summary>
        /// <param name="opName"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_GroupMonitor(string opName)
        {
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadQualityDataList(opName, out tagValue);
            ConcurrentDictionary<string, object> tagMonitorValue = new ConcurrentDictionary<string, object>();
            // Only tags whose IsMonitor is 1 are copied, so the result is a new
            // dictionary holding the same TagFormat objects.
            foreach (var t in tagValue)
            {
                string tagValueString = t.Key.ToString();
                TagFormat tagFormat = (TagFormat)t.Value;
                if (tagFormat.IsMonitor == 1)
                {
                    tagMonitorValue.TryAdd(tagValueString, tagFormat);
                }
            }
            return tagMonitorValue;
        }

        /// <summary>
        /// 根据工位编号读取工位监控的Tag值，参数是工位名称Op
        /// </summary>
        /// <param name="opName"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_GroupMonitor_SingleTag(string opName)
        {
            // Same filtering as ReadPLC_GroupMonitor over the SingleTag read, with the same
            // exceptions for a null result or a non-TagFormat value.
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadQualityDataList_SingleTag(opName, out tagValue);
            ConcurrentDictionary<string, object> tagMonitorValue = new ConcurrentDictionary<string, object>();
            foreach (var t in tagValue)
            {
                string tagValueString = t.Key.ToString();
                TagFormat tagFormat = (TagFormat)t.Value;
                if (tagFormat.IsMonitor == 1)
                {
                    tagMonitorValue.TryAdd(tagValueString, tagFormat);
                }
            }
            return tagMonitorValue;
        }

        /// <summary>
        /// 根据工位编号读取工位所有Tag值，带质量戳记，参数是工位名称Op
        /// </summary>
        /// <param name="opName"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_GroupData_Qd(string opName)
        {
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadQualityDataList_Qd(opName, out tagValue);
            return tagValue;
        }

        /// <summary>
        /// 根据工位编号读取工位所有Tag值，带质量戳记，参数是工位名称Op
        /// </summary>
        /// <param name="opName"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_GroupData_Qd_SingleTag(string opName)
        {
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadQualityDataList_Qd_SingleTag(opName, out tagValue);
            return tagValue;
        }

        /// <summary>
        /// 根据设备IP读取设备所有Tag值
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_IpTag(string ip)
        {
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadIpDataList(ip, out tagValue);
            return tagValue;
        }

        /// <summary>
        /// 根据设备IP读取设备所有Tag值
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_IpTag_SingleTag(string ip)
        {
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadIpDataList_SingleTag(ip, out tagValue);
            return tagValue;
        }

        /// <summary>
        /// 根据设备IP读取设备监控的Tag值
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_IpMonitorTag(string ip)
        {
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadIpDataList(ip, out tagValue);
            ConcurrentDictionary<string, object> tagMonitorValue = new ConcurrentDictionary<string, object>();
            foreach (var t in tagValue)
            {
                string tagValueString = t.Key.ToString();
                TagFormat tagFormat = (TagFormat)t.Value;
                if (tagFormat.IsMonitor == 1)
                {
                    tagMonitorValue.TryAdd(tagValueString, tagFormat);
                }
            }
            return tagMonitorValue;
        }

        /// <summary>
        /// 根据设备IP读取设备监控的Tag值
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_IpMonitorTag_SingleTag(string ip)
        {
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadIpDataList_SingleTag(ip, out tagValue);
            ConcurrentDictionary<string, object> tagMonitorValue = new ConcurrentDictionary<string, object>();
            foreach (var t in tagValue)
            {
                string tagValueString = t.Key.ToString();
                TagFormat tagFormat = (TagFormat)t.Value;
                if (tagFormat.IsMonitor == 1)
                {
                    tagMonitorValue.TryAdd(tagValueString, tagFormat);
                }
            }
            return tagMonitorValue;
        }

        /// <summary>
        /// 根据设备IP和分组读取Tag值
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadPLC_IpGroupDataList(string ip, string group)
        {
            ConcurrentDictionary<string, object> tagValue;
            bool res = Driver.ReadIpGroupDataList(ip, group, out tagValue);
            return tagValue;
        }

        /// <summary>
        /// 根据工位编号获取工位所有信号的值
        /// </summary>
        /// <param name="opOrIp"></param>
        /// <returns></returns>
        public static DataTable ReadAllTagValue(string opOrIp = "OP1010")
        {
            DataTable dt_AllTagValue = new DataTable();
            dt_AllTagValue.Columns.Add("地址");
            dt_AllTagValue.Columns.Add("TagID");
            dt_AllTagValue.Columns.Add("TagValue");
            dt_AllTagValue.Columns.Add("监控状态");

            try
            {

                // The same array is reused for every row; all four slots are written on each pass
                // before being copied into a new DataRow, so no value leaks from one row to the
                // next.
                string[] newRow = new string[4];
                ConcurrentDictionary<string, object> d_tagValue = null;
                d_tagValue = ReadPLC_GroupData(opOrIp);

                foreach (var c in d_tagValue)
                {
                    TagFormat tagFormat = (TagFormat)c.Value;

                    // For addresses containing DB9000 the shown address is the third '='-separated
                    // part of the OPC address string; this throws if there are fewer than two '='
                    // signs, and the catch then logs it and returns the rows added so far.
                    if (tagFormat.TagOPCAdrStr.ToString().Contains("DB9000"))
                    {
                        newRow[0] = $"{tagFormat.TagType}:{tagFormat.TagOPCAdrStr.ToString().Split('=')[2]}";
                    }
                    else
                    {
                        // STRING and BOOL tags show a bit index after the start address, for example
                        // "Bool:DB1.10.3".
                        if (tagFormat.TagTypeID == (int)EnumTagTypeID.STRING || tagFormat.TagTypeID == (int)EnumTagTypeID.BOOL)
                        {
                            newRow[0] = $"{tagFormat.TagType}:{tagFormat.TagDbAndStartAdr}.{tagFormat.BitIndex.ToString()}";
                        }
                        else
                        {
                            newRow[0] = $"{tagFormat.TagType}:{tagFormat.TagDbAndStartAdr}";
                        }
                    }

                    newRow[1] = $"{tagFormat.OpName}    文字{tagFormat.TagTypeCodeID.ToString()}    {tagFormat.ItemName}";

                    // A null value becomes an empty cell instead of throwing on ToString.
                    if (tagFormat.TagValue != null)
                    {
                        newRow[2] = $"{tagFormat.TagValue.ToString()}";
                    }
                    else
                    {
                        newRow[2] = "";
                    }

                    newRow[3] = $"{tagFormat.TagID.ToString()}";

                    var dr = dt_AllTagValue.NewRow();
                    dr[0] = newRow[0];
                    dr[1] = newRow[1];
                    dr[2] = newRow[2];
                    dr[3] = newRow[3];
                    dt_AllTagValue.Rows.Add(dr);
                }

                return dt_AllTagValue;
            }
            catch (Exception err)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "读取失败", "读取工位信号值出错：" + err.ToString());
                return dt_AllTagValue;
            }
        }

        /// <summary>
        /// 读指定位置的数据
        /// </summary>
        /// <param name="opName"></param>
        /// <param name="startAdrr"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> ReadQualityDataList(string opName, string startAdrr, ushort length)
        {
            ConcurrentDictionary<string, object> tagValue;
            byte[] recPlcBuffer;
            bool res = Driver.ReadStartAdrAndLength(opName, startAdrr, length, out recPlcBuffer, out tagValue);
            return tagValue;
        }

        /// <summary>
        /// 读工位字节数据
        /// </summary>
        /// <param name="opName"></param>
        /// <param name="startAdrr"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] ReadByteData_Op(string opName, string startAdrr, ushort length)
        {
            byte[] recPlcBuffer;
            bool res = Driver.ReadStartAdrAndLength_Op(opName, startAdrr, length, out recPlcBuffer);
            return recPlcBuffer;
        }

        /// <summary>
        /// 读设备字节数据
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="startAdrr"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] ReadByteData_Ip(string ip, string startAdrr, ushort length)
        {
            byte[] recPlcBuffer;
            bool res = Driver.ReadStartAdrAndLength_Ip(ip, startAdrr, length, out recPlcBuffer);
            return recPlcBuffer;
        }

        /// <summary>
        /// 解析字节流为Tag
        /// </summary>
        /// <param name="opName"></param>
        /// <param name="recPlcBuffer"></param>
        /// <param name="tagValue"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static ConcurrentDictionary<string, object> BufferTransformationTagBytes(string opName, byte[] recPlcBuffer, ConcurrentDictionary<string, object> tagValue, out string errorMessage)
        {
            errorMessage = "";
            bool res = Driver.BufferTransformationTagBytes(opName, recPlcBuffer, ref tagValue, out errorMessage);
            return tagValue;
        }

        /// <summary>
        /// 根据TagID直接读取PLC实时值，PLC可能未写入数据，值为null
        /// </summary>
        /// <param name="tagID"></param>
        /// <returns></returns>
        public static object ReadPLC(string tagID)
        {
            // The empty-string start value is never seen by the caller, because the driver must
            // assign the out parameter before returning.
            object value = "";
            bool res = Driver.ReadPLC(tagID, out value);
            return value;
        }

        /// <summary>
        /// 根据TagTypeCodeID和工位名称opName直接读取PLC实时值
        ///  PLC可能未写入数据，值为null
        /// </summary>
        /// <param name="tagTypeCodeID"></param>
        /// <param name="opName"></param>
        /// <returns></returns>
        public static object ReadPLC(int tagTypeCodeID, string opName)
        {
            // A failed code lookup yields an empty tag ID, which is still passed to the driver's
            // read.
            object value = "";
            string tagID = GetTagIDByTagTypeCodeID(tagTypeCodeID, opName);
            bool res = Driver.ReadPLC(tagID, out value);
            return value;
        }

        /// <summary>
        /// 根据TagID直接读取PLC实时值，PLC可能未写入数据，值为null
        /// </summary>
        /// <param name="tagID"></param>
        /// <returns></returns>
        public static TagFormat ReadPLC_TF(string tagID)
        {
            // Returns the driver's TagFormat as it set it and ignores the success flag.
            TagFormat tagFormat;
            bool res = Driver.ReadPLC_TF(tagID, out tagFormat);
            return tagFormat;
        }

        /// <summary>
        /// 根据TagTypeCodeID和工位名称opName直接读取PLC实时值
        ///  PLC可能未写入数据，值为null
        /// </summary>
        /// <param name="tagTypeCodeID"></param>
        /// <param name="opName"></param>
        /// <returns></returns>
        public static TagFormat ReadPLC_TF(int tagTypeCodeID, string opName)
        {
            // Resolves the tag ID from the code and op, then reads the TagFormat as the
            // single-argument overload does.
            object value = "";
            string tagID = GetTagIDByTagTypeCodeID(tagTypeCodeID, opName);
            TagFormat tagFormat;
            bool res = Driver.ReadPLC_TF(tagID, out tagFormat);
            return tagFormat;
        }

        /// <summary>
        /// 写工位的字节
        /// </summary>
        /// <param name="opName"></param>
        /// <param name="startAddr"></param>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static bool WritePLC_Bytes_Op(string opName, string startAddr, byte[] bytes)
        {
            // Writes raw bytes at the op's start address and returns the driver's success flag
            // unchanged.
            return Driver.WritePLC_Bytes_Op(opName, startAddr, bytes);
        }

        /// <summary>
        /// 写设备的字节
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="startAddr"></param>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static bool WritePLC_Bytes_Ip(string ip, string startAddr, byte[] bytes)
        {
            // IP-keyed form of WritePLC_Bytes_Op.
            return Driver.WritePLC_Bytes_Ip(ip, startAddr, bytes);
        }

        /// <summary>
        /// 根据TagID将值直接写入PLC实时值,返回true为写入成功
        /// </summary>
        /// <param name="tagID"></param>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        public static bool WritePLC(string tagID, object tagValue)
        {
            // Returns the driver's own success flag.
            return Driver.WritePLC(tagID, tagValue);
        }

        /// <summary>
        /// 根据TagTypeCodeID和工位名称opName将值直接写入PLC实时值,返回true为写入成功
        /// </summary>
        /// <param name="tagTypeCodeID"></param>
        /// <param name="tagValue"></param>
        /// <param name="opName"></param>
        public static bool WritePLC(int tagTypeCodeID, string opName, object tagValue)
        {
            // An empty tag ID from a failed lookup is still passed on, so the outcome for that
            // case is decided by the driver.
            string tagID = GetTagIDByTagTypeCodeID(tagTypeCodeID, opName);
            return Driver.WritePLC(tagID, tagValue);
        }

        /// <summary>
        /// 浏览OPC-UA工位结点
        /// </summary>
        public static void OpenOpc(string url)
        {
            // Shown modelessly with Show, so this returns at once and each call opens another
            // browser window.
            FormBrowseServer formBrowseServer = new FormBrowseServer(url);
            formBrowseServer.Show();
        }

        /// <summary>
        /// 辅助函数，查询PLC设备是否在线
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static bool CheckDeviceOnLine(string ip)
        {
            // Needs a loaded driver; there is no null check.
            return Driver.CheckDeviceOnLine(ip);
        }

        /// <summary>
        /// 辅助函数，查询所有PLC设备是否在线
        /// </summary>
        /// <returns></returns>
        public static List<DeviceState> CheckDeviceOnLine()
        {
            // Returns the driver's list of DeviceState entries as is.
            return Driver.CheckDeviceOnLine();
        }

        /// <summary>
        /// 返回缓存中测点数量
        /// </summary>
        /// <param name="tagCount"></param>
        /// <param name="tagMonitorCount"></param>
        /// <param name="opCount"></param>
        /// <param name="plcCount"></param>
        /// <param name="plcOnLineCount"></param>
        public static void SelectLoadCount(out int tagCount, out int tagMonitorCount, out int opCount, out int plcCount, out int plcOnLineCount)
        {
            try
            {
                // Counts every entry under Cache_Tag, monitored or not.
                ConcurrentDictionary<string, object> dicTag = DriverCache[CacheType.Cache_Tag];
                tagCount = dicTag.Count;
            }
            catch (Exception ex)
            {
                tagCount = -1;
            }
            try
            {
                tagMonitorCount = 0;
                ConcurrentDictionary<string, object> dicTag = DriverCache[CacheType.Cache_Tag];
                // Monitor counts take the tags whose IsMonitor is 1, the same test as the
                // ReadPLC_*Monitor methods, so the two stay in step.
                tagMonitorCount = dicTag.Where(a => ((TagFormat)a.Value).IsMonitor == 1).Count();
            }
            catch (Exception ex)
            {
                tagMonitorCount = -1;
            }
            try
            {
                // The op count is the number of entries in the op-to-IP map.
                ConcurrentDictionary<string, object> dicDevice = DriverCache[CacheType.Cache_Device];
                ConcurrentDictionary<string, object> dicOpIpList = (ConcurrentDictionary<string, object>)dicDevice[CacheType.OpIpList];
                opCount = dicOpIpList.Count;
            }
            catch (Exception ex)
            {
                opCount = -1;
            }
            try
            {
                // The PLC count is the number of connection-state entries, and the online count
                // below takes those whose IsConnOnLine is true.
                ConcurrentDictionary<string, object> dicDevice = DriverCache[CacheType.Cache_Device];
                ConcurrentDictionary<string, object> dicHdConnState = (ConcurrentDictionary<string, object>)dicDevice[CacheType.HdConnState];
                plcCount = dicHdConnState.Count;
            }
            catch (Exception ex)
            {
                plcCount = -1;
            }
            try
            {
                plcOnLineCount = 0;
                ConcurrentDictionary<string, object> dicDevice = DriverCache[CacheType.Cache_Device];
                ConcurrentDictionary<string, object> dicHdConnState = (ConcurrentDictionary<string, object>)dicDevice[CacheType.HdConnState];
                plcOnLineCount = dicHdConnState.Where(a => ((HDConnState)a.Value).IsConnOnLine).Count();
            }
            catch (Exception ex)
            {
                plcOnLineCount = -1;
            }
        }

        /// <summary>
        /// 返回某个工位的测点数量
        /// </summary>
        /// <param name="opName"></param>
        /// <param name="qualityTagCount"></param>
        /// <param name="monitorTagCount"></param>
        public void SelectOpTagCount(string opName, out int qualityTagCount, out int monitorTagCount)
        {
            try
            {
                qualityTagCount = 0;
                monitorTagCount = 0;
                ConcurrentDictionary<string, object> dicOpQualityDataList = DriverCache[CacheType.Cache_OpQualityDataList];
                ConcurrentDictionary<string, object> dicOpTagFormat = (ConcurrentDictionary<string, object>)dicOpQualityDataList[opName];
                ConcurrentDictionary<string, object> dicTagAdrListTagFormat = (ConcurrentDictionary<string, object>)dicOpTagFormat[CacheType.TagAdrListTagFormat];
                qualityTagCount = dicTagAdrListTagFormat.Count;
                monitorTagCount = dicTagAdrListTagFormat.Where(a => ((TagFormat)a.Value).IsMonitor == 1).Count();
            }
            catch (Exception ex)
            {
                qualityTagCount = -1;
                monitorTagCount = -1;
            }
        }

        /// <summary>
        /// 返回一个设备的测点数量
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="ipQualityTagCount"></param>
        /// <param name="ipMonitorTagCount"></param>
        public void SelectIpTagCount(string ip, out int ipQualityTagCount, out int ipMonitorTagCount)
        {
            try
            {
                ipQualityTagCount = 0;
                ipMonitorTagCount = 0;
                ConcurrentDictionary<string, object> dicOpQualityDataList = DriverCache[CacheType.Cache_IpSeekList];
                ConcurrentDictionary<string, object> dicOpTagFormat = (ConcurrentDictionary<string, object>)dicOpQualityDataList[ip];
                ConcurrentDictionary<string, object> dicTagAdrListTagFormat = (ConcurrentDictionary<string, object>)dicOpTagFormat[CacheType.TagAdrListTagFormat];
                ipQualityTagCount = dicTagAdrListTagFormat.Count;
                ipMonitorTagCount = dicTagAdrListTagFormat.Where(a => ((TagFormat)a.Value).IsMonitor == 1).Count();
            }
            catch (Exception ex)
            {
                ipQualityTagCount = -1;
                ipMonitorTagCount = -1;
            }
        }
        #endregion
    }
}
