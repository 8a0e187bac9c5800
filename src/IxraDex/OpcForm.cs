/*
 * A Windows Forms monitor for PLC tag data built on PlcLinkForm. It lists devices by IP and by
 * operation name, reads their tags into lv_Data with sorting, filtering and color highlighting,
 * and lets the user write or invoke values on selected tags. Driver tag change events are handed
 * to the thread pool, filtered by the static lists of Form_Filter_Msg and kept in a capped
 * concurrent queue. While monitoring is on, a background thread snapshots that queue about every
 * 100 ms and renders it newest first into richTextBox1. A second tab builds a device and tag tree
 * from the driver cache and refreshes one group's rows, either on a click or from an optional
 * polling thread, and control updates from background threads go through Invoke.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using OpcBasic;
using DeviceDriver_BasicData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxraDex.DeviceDriver;
using IxraDex.DeviceDriver.Guide;

namespace IxraDex
{
    public class OpcForm : PlcLinkForm
    {
        /// <summary>
        /// IsDemo becomes VirtualEquipmentState. A value of 1 selects the first status label text
        /// with a red background, and any other value selects the second with a green one. name
        /// sets the window caption.
        /// </summary>
        public OpcForm(int IsDemo, string name = "MW Scout")
        {
            // InitializeComponent must run first, because every later step touches controls it
            // creates, including the status strip items that OpcFormInit addresses by position.
            InitializeComponent();
            ControlDoubleBuffered(lv_Data);
            this.Text = name;
            // Appends dt_ProgramStart, formatted as year-month-day and time, to the status label.
            this.tp_ShowMsg.Text = "状态栏(更新:" + dt_ProgramStart.ToString("yyyy-MM-dd HH:mm:ss");
            // lb_CurveWindow starts hidden because isShow_CurveWindow is false. The timer enabled
            // next fires once after 1000 ms, shows the label and unlocks LoadTagList.
            lb_CurveWindow.Visible = isShow_CurveWindow;
            this.tmr_CurveWindow.Enabled = true;
            // These pool limits apply to the whole process, not just this form.
            // Driver_TagDataOnChange queues every driver change event to this pool.
            System.Threading.ThreadPool.SetMaxThreads(1000, 500);
            VirtualEquipmentState = IsDemo;
            OpcFormInit();

            // Removing first avoids a second subscription of this instance's handler.
            Driver.TagDataOnChange -= Driver_TagDataOnChange;
            Driver.TagDataOnChange += Driver_TagDataOnChange;

            // thread_ShowMsg is static, so constructing a second form aborts the earlier form's
            // log thread before starting its own. From then on, only the newest form's queue is
            // rendered.
            if (thread_ShowMsg != null)
            {
                thread_ShowMsg.Abort();
                thread_ShowMsg = null;
            }
            thread_ShowMsg = new Thread(ShowNewMsg);
            thread_ShowMsg.IsBackground = true;
            thread_ShowMsg.Start();
            own_ShowMsg = thread_ShowMsg;
            // Read and write stay disabled until lv_Data_SelectedIndexChanged sees a row with a
            // non-empty tag ID.
            bn_Read.Enabled = false;
            bn_Write.Enabled = false;

            #region 图标
            // The image is looked up in the current working directory, which need not be the
            // executable's folder. Image.FromFile keeps the file open while the image is in use.
            string dir = Directory.GetCurrentDirectory();
            if (System.IO.File.Exists(dir + @"\" + "Quasaria_S.jpg"))
            {
                pictureBox1.Image = Image.FromFile(dir + @"\" + "Quasaria_S.jpg");
                // A disabled picture box does not raise Click, so the version dialog in
                // pictureBox1_Click cannot open while this image is shown.
                pictureBox1.Enabled = false;
            }
            #endregion
        }

        #region 公用的一些东西
        /// <summary>  
        /// 设置控件为双缓冲  
        /// </summary>  
        /// <param name="c">控件对象</param>  
        public static void ControlDoubleBuffered(Control c)
        {
            //反射 获取指定的属性或者方法   
            c.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(c, true, null);
        }

        /// <summary>
        /// Background colors for lv_Data rows, chosen in LoadTagList from the Highlight code of
        /// each TagFormat.
        /// </summary>
        public static Color color_Faw = Color.FromArgb(0, 44, 101);   //"#002c65";//深蓝
        public static Color color_Good = Color.FromArgb(132, 185, 235);   //淡蓝
        public static Color color_Wait = Color.FromArgb(240, 230, 140);   //淡黄
        public static Color color_Bad = SystemColors.ActiveBorder;
        public static Color color_Control = SystemColors.Control;
        public static Color color_Grey = Color.FromArgb(192, 192, 192);  //"#C0C0C0";//灰色
        public static Color color_Green = Color.FromArgb(22, 161, 136);	//"#16A188";//草绿
        public static Color color_Yellow = Color.FromArgb(246, 227, 74);  //"#F6E34A";//亮黄
        public static Color color_Red = Color.FromArgb(255, 0, 0);  //"#FF0000";//紅色

        /// <summary>
        /// Static, so every OpcForm shares the last operation name chosen in lb_OpNameList.
        /// btn_OpNameListRefresh_Click sets it and passes it to LoadTagList and Reload_PlcLinkInfo.
        /// </summary>
        public static string WorkStationNum_Now = "";

        /// <summary>
        /// One-shot: the timer disables itself on its first tick, so the label is shown and tag
        /// lists are unlocked once, about a second after construction.
        /// </summary>
        private void tmr_CurveWindow_Tick(object sender, EventArgs e)
        {
            tmr_CurveWindow.Enabled = false;
            isShow_CurveWindow = true;
            lb_CurveWindow.Visible = isShow_CurveWindow;
        }
        #endregion

        /// <summary>
        /// The IP last chosen in lb_IpList. bn_OpenComm_Click opens this address, and both list
        /// handlers pass it to Reload_PlcLinkInfo.
        /// </summary>
        string IpAddress = "127.0.0.1";

        #region 选中点位监视
        /// <summary>
        /// The IP and tag group shown on the real data tab. Setting_Read_View sets them from the
        /// tree, and ReadView_Thread rereads them on every poll.
        /// </summary>
        string View_IpAddress = "127.0.0.1", View_IpTagName = "Temp_SPS";
        #endregion

        /// <summary>
        /// Gate for LoadTagList: until the curve window timer sets it, tag list requests return
        /// without reading.
        /// </summary>
        bool isShow_CurveWindow = false;
        /// <summary>
        /// Recent tag change events, filled from thread pool threads and capped at 1000 by
        /// Write_queue_plcMsg. The log thread reads snapshots of it without removing entries.
        /// </summary>
        private ConcurrentQueue<CustomeEvetnArgs> queue_plcMsg = new ConcurrentQueue<CustomeEvetnArgs>();

        /// <summary>
        /// Keys for the switch in LoadTagList. The two list handlers pick one from the radio
        /// buttons.
        /// </summary>
        private const string ReadType_GroupData = "GroupData";
        private const string ReadType_GroupMonitor = "GroupMonitor";
        private const string ReadType_GroupData_Qd = "GroupData_Qd";
        private const string ReadType_IpTag = "IpTag";
        private const string ReadType_IpMonitorTag = "IpMonitorTag";
        private const string ReadType_GroupData_SingleTag = "GroupData_SingleTag";
        private const string ReadType_GroupMonitor_SingleTag = "GroupMonitor_SingleTag";
        private const string ReadType_GroupData_Qd_SingleTag = "GroupData_Qd_SingleTag";
        private const string ReadType_IpTag_SingleTag = "IpTag_SingleTag";
        private const string ReadType_IpMonitorTag_SingleTag = "IpMonitorTag_SingleTag";
        private const string ReadType_Quality = "Quality";

        /// <summary>
        /// Compared as strings with TagFormat.Highlight. A code not listed here leaves the row's
        /// default color.
        /// </summary>
        private const string Highlight_Green = "1";
        private const string Highlight_Good = "2";
        private const string Highlight_Wait = "3";
        private const string Highlight_Bad = "4";
        private const string Highlight_Yellow = "5";
        private const string Highlight_Faw = "6";
        private const string Highlight_Red = "7";

        /// <summary>
        /// Values written or invoked by the zero and one context menu items.
        /// </summary>
        private const string Value_Zero = "0";
        private const string Value_One = "1";

        /// <summary>
        /// Pieces of each line in the connection reports of bn_Refresh_Conn_Click and
        /// bn_RefreshConnOpName_Click.
        /// </summary>
        private const string str_ConnOnLine = "@状态@";
        private const string str_ConnOffLine = "@断开@";
        private const string str_Triangle = "@➣@";
        private const string str_Line = "────";
        private const string str_NotListHdConn = "未配置连接";
        /// <summary>
        /// Only its length, 17 characters, is used. Each bracketed IP is padded with spaces to that
        /// width so the arrow or name list lines up in a column.
        /// </summary>
        private const string str_IpPadTemplate = "(255.255.255.255)";

        #region OPC服务监控

        /// <summary>
        /// Line counter for the single-event InsertDataToRichTextBox. It resets to 0 once it passes
        /// 1000.
        /// </summary>
        int UpdateNumber = 0;

        /// <summary>
        /// Polling pause in milliseconds for ReadView_Thread, taken from tb_ReadInterval when auto
        /// refresh is checked.
        /// </summary>
        int timer_Read_Pool = 500;
        int VirtualEquipmentState = 1;

        /// <summary>
        /// Set by cb_StartMonitor on the UI thread and polled by the log thread. While it is false,
        /// the queue keeps filling but nothing is rendered.
        /// </summary>
        bool isStart_Monitor = false;

        /// <summary>
        /// Static, so one signal filter window and one message filter window exist for all OpcForm
        /// instances. The checkbox handlers create and close them, and the filter values are read
        /// from static members of those classes.
        /// </summary>
        static Form_Filter_Signal frm_Signal = null;
        static Form_Filter_Msg frm_Msg = null;

        /// <summary>
        /// Taken from the last selected lv_Data row. The read and write buttons and the curve menu
        /// item act on these values, not on a fresh look at the selection.
        /// </summary>
        string Select_TagID = "";
        string Select_OpName = "";
        string Select_TagAddr = "";

        /// <summary>
        /// Polling thread started by cb_AutoRefresh and stopped by unchecking it or by closing the
        /// form.
        /// </summary>
        Thread thte_Read_View = null;
        bool isShown_FilterOption = false;

        /// <summary>
        /// Static, so it holds the log thread of the most recently constructed form across all
        /// instances.
        /// </summary>
        public static Thread thread_ShowMsg = null;
        // The log thread this form started; closing the form stops it only while it is still the shared one.
        Thread own_ShowMsg = null;
        /// <summary>
        /// Log thread body. While monitoring is on, it copies the queue every 100 ms, formats the
        /// copy and replaces richTextBox1's text with it. Entries are not removed here, so the same
        /// events are redrawn each cycle until the clear button drops them or newer ones push them
        /// out at 1000. Any exception is swallowed and adds a further 100 ms pause, so the loop
        /// runs until it is aborted.
        /// </summary>
        private void ShowNewMsg()
        {
            while (true)
            {
                try
                {
                    if (isStart_Monitor)
                    {
                        // The ConcurrentQueue copy constructor takes a moment-in-time snapshot, so
                        // events queued during formatting wait for the next cycle.
                        ConcurrentQueue<CustomeEvetnArgs> a = new ConcurrentQueue<CustomeEvetnArgs>(queue_plcMsg);
                        List<string> list = InsertDataToRichTextBox(a);
                        // Each line starts with a six-digit, zero-padded counter given in queue
                        // order, so a descending text sort puts the newest first: 000002 sorts
                        // before 000001. Six digits are ample for a queue capped near 1000.
                        ShowNewMsg(string.Join("\n", list.OrderByDescending(x => x).ToList()));
                    }
                }
                catch (Exception)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
            }
        }
        #endregion

        #region 数据改变事件

        /// <summary>
        /// Fills status strip items 1 to 5 from counts computed by the base class helpers. Item 3
        /// turns green when the two message counts match and red otherwise. Any exception is
        /// swallowed, and items already set keep their new text.
        /// </summary>
        private void Reload_PlcLinkInfo(string plcip, string OpNAme)
        {
            try
            {
                int AllCount, SelCount, OpcCount, MesCount, AllMesCount;
                SelectLoadCount(out AllCount, out SelCount, out OpcCount, out MesCount, out AllMesCount);
                statusStrip1.Items[1].Text = "Opc:" + AllCount.ToString() + "/" + SelCount.ToString() + "个";
                statusStrip1.Items[2].Text = "Mes:" + OpcCount.ToString();
                statusStrip1.Items[3].Text = "Mes:" + AllMesCount.ToString() + "_" + MesCount.ToString();
                if (AllMesCount == MesCount)
                {
                    statusStrip1.Items[3].BackColor = Color.LawnGreen;
                }
                else
                {
                    statusStrip1.Items[3].BackColor = Color.Red;
                }
                int selN, allN;
                SelectOpTagCount(OpNAme, out selN, out allN);
                statusStrip1.Items[4].Text = "设备:" + selN.ToString() + "/" + allN.ToString() + "个";
                int ipCSel, ipCall;
                SelectIpTagCount(plcip, out ipCSel, out ipCall);
                statusStrip1.Items[5].Text = "条码:" + ipCSel.ToString() + "/" + ipCall.ToString() + "个";
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs on whatever thread the driver raises the event on. Queuing to the thread pool lets
        /// that thread return at once, so filtering and queuing do not run on it. Events may
        /// therefore reach the queue in a different order from the one in which they were raised.
        /// </summary>
        private void Driver_TagDataOnChange(object sender, CustomeEvetnArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(complete), e);
        }

        /// <summary>
        /// The type code filter is checked first. When Form_Filter_Msg has any type codes, only
        /// they decide and the operation name list is not consulted. The name list decides only
        /// when the code list is empty. When both lists are empty, every event is queued.
        /// </summary>
        private void complete(object args)
        {
            CustomeEvetnArgs e = (CustomeEvetnArgs)args;

            if (Form_Filter_Msg.where_TagTypeCodeID_List.Count > 0)
            {
                if (Form_Filter_Msg.where_TagTypeCodeID_List.Contains(e.TagTypeCodeID.ToString()))
                {
                    Write_queue_plcMsg(e);
                }
            }
            else if (Form_Filter_Msg.where_OpName_List.Count > 0)
            {
                if (Form_Filter_Msg.where_OpName_List.Contains(e.OpName.ToString()))
                {
                    Write_queue_plcMsg(e);
                }
            }
            else if (Form_Filter_Msg.where_TagTypeCodeID_List.Count > 0 & Form_Filter_Msg.where_OpName_List.Count > 0)
            {
                if (Form_Filter_Msg.where_TagTypeCodeID_List.Contains(e.TagTypeCodeID.ToString())
                    & Form_Filter_Msg.where_OpName_List.Contains(e.OpName.ToString()))
                {
                    Write_queue_plcMsg(e);
                }
            }
            else
            {
                Write_queue_plcMsg(e);
            }
        }
        /// <summary>
        /// When the queue already holds 1000 or more entries, the oldest is dropped before the new
        /// one goes in, so a full queue rolls forward at the same size.
        /// </summary>
        private void Write_queue_plcMsg(CustomeEvetnArgs e)
        {
            if (queue_plcMsg.Count >= 1000)
            {
                CustomeEvetnArgs discard;
                queue_plcMsg.TryDequeue(out discard);
            }
            queue_plcMsg.Enqueue(e);
        }

        /// <summary>
        /// Formats one event as a counter, the current time and the event's fields joined by
        /// underscores, for example 000042, the time, then OpName_TypeCode_Value_ItemName_TagID.
        /// The line is prepended through InvokeData, using the same filter order as complete.
        /// </summary>
        private void InsertDataToRichTextBox(CustomeEvetnArgs e)
        {
            UpdateNumber++;
            string icount = UpdateNumber.ToString("D6");
            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string OpName = e.OpName.ToString();
            string TagType = e.TagTypeCodeID.ToString();
            string TagValue = e.TagValue.ToString();
            string TagItemName = e.TagName.ToString();
            string TagID = e.TagID.ToString();
            string DataResult = "";
            DataResult += (icount + " " + time + " " + OpName + "_" + TagType + "_" + TagValue + "_" + TagItemName + "_" + TagID);

            if (Form_Filter_Msg.where_TagTypeCodeID_List.Count > 0)
            {
                if (Form_Filter_Msg.where_TagTypeCodeID_List.Contains(e.TagTypeCodeID.ToString()))
                {
                    InvokeData(DataResult);
                }
            }
            else if (Form_Filter_Msg.where_OpName_List.Count > 0)
            {
                if (Form_Filter_Msg.where_OpName_List.Contains(e.OpName.ToString()))
                {
                    InvokeData(DataResult);
                }
            }
            else if (Form_Filter_Msg.where_TagTypeCodeID_List.Count > 0 & Form_Filter_Msg.where_OpName_List.Count > 0)
            {
                if (Form_Filter_Msg.where_TagTypeCodeID_List.Contains(e.TagTypeCodeID.ToString())
                    & Form_Filter_Msg.where_OpName_List.Contains(e.OpName.ToString()))
                {
                    InvokeData(DataResult);
                }
            }
            else
            {
                InvokeData(DataResult);
            }

            // After the 1001st line is written, the box is cleared, that line included, and the
            // counter restarts, so the next line is numbered 000001.
            if (UpdateNumber > 1000)
            {
                if (richTextBox1.InvokeRequired)
                {
                    richTextBox1.Invoke(new Action(() => { richTextBox1.Text = ""; }));
                }
                else
                {
                    richTextBox1.Text = "";
                }
                UpdateNumber = 0;
            }
        }

        /// <summary>
        /// Prepends rather than appends so the newest line is on top. Each call rewrites the whole
        /// text, so the cost grows with the box's length. Invoke blocks the caller until the UI
        /// thread has made the change.
        /// </summary>
        private void InvokeData(string DataResult)
        {
            if (richTextBox1.InvokeRequired)
            {
                richTextBox1.Invoke(new Action(delegate ()
                {
                    richTextBox1.Text = DataResult + "\n" + richTextBox1.Text;
                }));
            }
            else
            {
                richTextBox1.Text = DataResult + "\n" + richTextBox1.Text;
            }
        }

        /// <summary>
        /// Numbers entries from 1 in enumeration order on each call and uses the event's own
        /// TimeStamp instead of the current time. Numbers therefore restart every cycle, while the
        /// times stay with their events.
        /// </summary>
        private List<string> InsertDataToRichTextBox(ConcurrentQueue<CustomeEvetnArgs> collection)
        {
            List<string> list = new List<string>();
            int iconut = 0;
            foreach (var e in collection)
            {
                iconut++;
                string icount = iconut.ToString("D6");
                string time = e.TimeStamp;
                string OpName = e.OpName.ToString();
                string TagType = e.TagTypeCodeID.ToString();
                string TagValue = e.TagValue.ToString();
                string TagItemName = e.TagName.ToString();
                string TagID = e.TagID.ToString();
                string DataResult = "";
                DataResult += (icount + " " + time + " " + OpName + "_" + TagType + "_" + TagValue + "_" + TagItemName + "_" + TagID);

                list.Add(DataResult);
            }
            return list;
        }

        #region 刷新RTB
        /// <summary>
        /// Called from the log thread, so the replacement is marshalled with Invoke. The direct
        /// branch covers calls already on the UI thread.
        /// </summary>
        private void ShowNewMsg(string msg)
        {
            if (richTextBox1.InvokeRequired)
            {
                richTextBox1.Invoke(new Action(() => { richTextBox1.Text = msg; }));
            }
            else { richTextBox1.Text = msg; }
        }
        #endregion

        /// <summary>
        /// Removes only as many entries as the queue held when the click began. Events that arrive
        /// during the loop survive and appear in the next render.
        /// </summary>
        private void bn_Log_RichTextBoxClear_Click(object sender, EventArgs e)
        {
            richTextBox1.Text = "";
            int count = queue_plcMsg.Count;
            for (int i = 0; i < count; i++)
            {
                CustomeEvetnArgs discard;
                queue_plcMsg.TryDequeue(out discard);
            }
        }
        #endregion

        /// <summary>
        /// The open-communication button stays hidden until an IP or operation name selection finds
        /// one of the supported device types.
        /// </summary>
        private void OpcFormInit()
        {
            bn_OpenComm.Visible = false;
            if (VirtualEquipmentState == 1)
            {
                statusStrip1.Items[0].Text = "模拟设备";
                statusStrip1.Items[0].BackColor = Color.Red;
            }
            else
            {
                statusStrip1.Items[0].Text = "真实设备";
                statusStrip1.Items[0].BackColor = Color.LawnGreen;
            }
            LoadListSource();
            bebindIpTagSetting();
        }

        /// <summary>
        /// Binds the full lists held by the base class. cb_ShowSelectHdTags_CheckedChanged calls
        /// this again to undo the per-IP narrowing.
        /// </summary>
        private void LoadListSource()
        {
            lb_OpNameList.DataSource = opNameList;
            lb_IpList.DataSource = ipList;
        }

        /// <summary>
        /// Builds a two-level tree from the IP group monitor cache: each outer key becomes a root
        /// node and each key of its inner dictionary a child. Setting_Read_View reads roots as IP
        /// addresses and children as tag names, so this shape must match. A value that is not a
        /// ConcurrentDictionary throws InvalidCastException out of construction.
        /// </summary>
        private void bebindIpTagSetting()
        {
            var a = DriverCache[CacheType.Cache_IpGroupMonitorList];
            foreach (KeyValuePair<string, object> x in a)
            {
                string key = x.Key.ToString();
                ConcurrentDictionary<string, object> value = (ConcurrentDictionary<string, object>)a[key];
                TreeNode TreeNodeC = treeView1.Nodes.Add(key);
                foreach (KeyValuePair<string, object> y in value)
                {
                    string key1 = y.Key.ToString();
                    TreeNodeC.Nodes.Add(new TreeNode(key1));
                }
            }
        }

        /// <summary>
        /// Columns 0 to 3 hold the address, name, value and tag ID as LoadTagList writes them. A
        /// row with an empty tag ID cannot be read or written, so both buttons are disabled.
        /// </summary>
        private void lv_Data_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lv_Data.SelectedItems.Count < 1) return;

            ListViewItem item = lv_Data.SelectedItems[0];
            string tagAddr = item.SubItems[0].Text;
            string opName = item.SubItems[1].Text;
            string value = item.SubItems[2].Text;
            string tagID = item.SubItems[3].Text;
            tb_TagAddr.Text = tagAddr;
            tb_Value.Text = value;
            Select_TagID = tagID;
            Select_OpName = opName;
            Select_TagAddr = tagAddr;
            if (Select_TagID == "")
            {
                bn_Read.Enabled = false;
                bn_Write.Enabled = false;
            }
            else
            {
                bn_Read.Enabled = true;
                bn_Write.Enabled = true;
            }
        }

        private void bn_Read_Click(object sender, EventArgs e)
        {
            tb_Value.Text = ReadPLC(Select_TagID).ToString();
        }

        /// <summary>
        /// An empty value is refused with a message box and nothing is written. After a write, the
        /// current operation name's list is reloaded so the new value shows.
        /// </summary>
        private void bn_Write_Click(object sender, EventArgs e)
        {
            string ss = tb_Value.Text;

            if (string.IsNullOrEmpty(ss))
                MessageBox.Show("请输入数值！");
            else
            {
                WritePLC(Select_TagID, ss);
                btn_OpNameListRefresh_Click(null, null);
            }
        }

        /// <summary>
        /// Reads the chosen tag set, then sorts, filters and shows it in lv_Data, timing the read
        /// in status item 6. Nothing happens until isShow_CurveWindow is set. A read type that
        /// matches no case leaves the dictionary null, and that or any other exception is logged,
        /// keeping whatever rows were added before it.
        /// </summary>
        private void LoadTagList(string readType, string name)
        {
            if (!isShow_CurveWindow)
            {
            }
            else
            {
                try
                {
                    // The list is cleared before reading, so a failed read leaves it empty.
                    lv_Data.Items.Clear();
                    ConcurrentDictionary<string, object> ReadPLC_Dictionary = null;
                    long TimeLast0 = DateTime.Now.ToFileTimeUtc();
                    switch (readType)
                    {
                        case ReadType_GroupData:
                            ReadPLC_Dictionary = ReadPLC_GroupData(name);
                            break;
                        case ReadType_GroupMonitor:
                            ReadPLC_Dictionary = ReadPLC_GroupMonitor(name);
                            break;
                        case ReadType_GroupData_Qd:
                            ReadPLC_Dictionary = ReadPLC_GroupData_Qd(name);
                            break;
                        case ReadType_IpTag:
                            ReadPLC_Dictionary = ReadPLC_IpTag(name);
                            break;
                        case ReadType_IpMonitorTag:
                            ReadPLC_Dictionary = ReadPLC_IpMonitorTag(name);
                            break;
                        case ReadType_GroupData_SingleTag:
                            ReadPLC_Dictionary = ReadPLC_GroupData_SingleTag(name);
                            break;
                        case ReadType_GroupMonitor_SingleTag:
                            ReadPLC_Dictionary = ReadPLC_GroupMonitor_SingleTag(name);
                            break;
                        case ReadType_GroupData_Qd_SingleTag:
                            ReadPLC_Dictionary = ReadPLC_GroupData_Qd_SingleTag(name);
                            break;
                        case ReadType_IpTag_SingleTag:
                            ReadPLC_Dictionary = ReadPLC_IpTag_SingleTag(name);
                            break;
                        case ReadType_IpMonitorTag_SingleTag:
                            ReadPLC_Dictionary = ReadPLC_IpMonitorTag_SingleTag(name);
                            break;
                        case ReadType_Quality:
                            {
                                string DbNumberP = "";
                                ushort MaxReadLengthP = 0;
                                // Quality reads need the block number and maximum read length for
                                // the operation name, so these are looked up first through out
                                // parameters.
                                GetDbAndMaxLengthByOpName(name, out DbNumberP, out MaxReadLengthP);
                                ReadPLC_Dictionary = ReadQualityDataList(name, DbNumberP, MaxReadLengthP);
                                break;
                            }
                    }

                    long TimeLast1 = DateTime.Now.ToFileTimeUtc();
                    // File times count 100-nanosecond units, so dividing by 10000 gives
                    // milliseconds: a difference of 2,500,000 shows as 250ms.
                    statusStrip1.Items[6].Text = "读取耗时:" + ((TimeLast1 - TimeLast0) / 10000).ToString() + "ms";

                    List<TagFormat> list = new List<TagFormat>();
                    foreach (KeyValuePair<string, object> dit in ReadPLC_Dictionary)
                    {
                        TagFormat tagFormat = (TagFormat)dit.Value;
                        list.Add(tagFormat);
                    }
                    //过滤表单筛选
                    string where_TagAddr = Form_Filter_Signal.where_TagAddr;
                    string where_TagItem = Form_Filter_Signal.where_TagItem;
                    string where_TagTypeCodeID = Form_Filter_Signal.where_TagTypeCodeID;
                    string where_TagID = Form_Filter_Signal.where_TagID;
                    string where_TagTypeID = Form_Filter_Signal.where_TagTypeID;

                    // The default order is by type code. Each orderBy flag that is set then
                    // re-sorts the unfiltered list, so the last set flag in this sequence wins:
                    // type ID over tag ID over type code over item name over address.
                    var ff = (from f in list
                              orderby f.TagTypeCodeID
                              select f).ToList();

                    if (Form_Filter_Signal.orderBy_TagAddr)
                        ff = (from f in list
                              orderby f.TagDbAndStartAdrWrite
                              select f).ToList();
                    if (Form_Filter_Signal.orderBy_TagItem)
                        ff = (from f in list
                              orderby f.ItemName
                              select f).ToList();
                    if (Form_Filter_Signal.orderBy_TagTypeCodeID)
                        ff = (from f in list
                              orderby f.TagTypeCodeID
                              select f).ToList();
                    if (Form_Filter_Signal.orderBy_TagID)
                        ff = (from f in list
                              orderby f.TagID
                              select f).ToList();
                    if (Form_Filter_Signal.orderBy_TagTypeID)
                        ff = (from f in list
                              orderby f.TagTypeID
                              select f).ToList();
                    // Filters run on the sorted list and all apply together, and an empty filter
                    // string is skipped. Address, item name and tag ID match as substrings, while
                    // type code and type ID match only as exact text, so a type code filter of 1
                    // does not match 12.
                    if (where_TagAddr.Length > 0)
                        ff = (from f in ff
                              where f.TagDbAndStartAdrWrite.Contains(where_TagAddr)
                              select f).ToList();
                    if (where_TagItem.Length > 0)
                        ff = (from f in ff
                              where f.ItemName.Contains(where_TagItem)
                              select f).ToList();
                    if (where_TagTypeCodeID.Length > 0)
                        ff = (from f in ff
                              where f.TagTypeCodeID.ToString() == where_TagTypeCodeID
                              select f).ToList();
                    if (where_TagID.Length > 0)
                        ff = (from f in ff
                              where f.TagID.Contains(where_TagID)
                              select f).ToList();
                    if (where_TagTypeID.Length > 0)
                        ff = (from f in ff
                              where (f.TagTypeID.ToString() == where_TagTypeID)
                              select f).ToList();

                    foreach (TagFormat item in ff)
                    {
                        string[] data = new string[6];
                        // An OPC address that contains "DB" is shown as it is. Otherwise the write
                        // start address is shown. For a STRING tag the bit is added, so start
                        // address X with BitIndex 3 shows as "X.3".
                        if (item.TagOPCAdrStr.ToString().Contains("DB"))
                        {
                            data[0] = item.TagType + ":" + item.TagOPCAdrStr;
                        }
                        else
                        {
                            if (item.TagTypeID == (int)EnumTagTypeID.STRING)
                            {
                                data[0] = item.TagType + ":" + item.TagDbAndStartAdrWrite + "." + item.BitIndex.ToString();
                            }
                            else
                            {
                                data[0] = item.TagType + ":" + item.TagDbAndStartAdrWrite;
                            }
                        }
                        // The name column combines the operation name, type code and item name
                        // with a fixed separator.
                        data[1] = item.OpName + "_" + item.TagTypeCodeID.ToString() + "个" + item.ItemName;
                        // A null value leaves the value cell unset instead of throwing on
                        // ToString.
                        if (item.TagValue != null)
                        {
                            data[2] = item.TagValue.ToString();
                        }
                        data[3] = item.TagID.ToString();
                        data[4] = item.Code.ToString();
                        data[5] = item.Message.ToString();

                        ListViewItem lvi = new ListViewItem(data);

                        // Highlight codes 1 to 7 map to the color fields above. Any other code
                        // keeps the list's default background.
                        switch (item.Highlight)
                        {
                            case Highlight_Green:
                                lvi.BackColor = color_Green;
                                break;
                            case Highlight_Good:
                                lvi.BackColor = color_Good;
                                break;
                            case Highlight_Wait:
                                lvi.BackColor = color_Wait;
                                break;
                            case Highlight_Bad:
                                lvi.BackColor = color_Bad;
                                break;
                            case Highlight_Yellow:
                                lvi.BackColor = color_Yellow;
                                break;
                            case Highlight_Faw:
                                lvi.BackColor = color_Faw;
                                break;
                            case Highlight_Red:
                                lvi.BackColor = color_Red;
                                break;
                            default:
                                break;
                        }
                        lv_Data.Items.Add(lvi);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged rather than shown, so an empty list can mean an error as
                    // well as no tags.
                    MesMonitorLog.WriteLog(Enum_LogType.Exception, "权限",
                        "刷新点位列表失败！！" + ex.ToString());
                }
            }
        }

        private void lv_Data_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            new VersionsInformation().ShowDialog();
        }

        #region 实时数据区
        /// <summary>
        /// Fills listView1 with every tag in one IP tag group and times the read in status item 6.
        /// When the read throws, a single error row with the exception text is added. The later
        /// loop then fails on the null dictionary, that failure is swallowed, and the error row
        /// stays.
        /// </summary>
        private void Reload_IpTagInfo(string ipAddr, string tagName)
        {
            long TimeLast0 = DateTime.Now.ToFileTimeUtc();
            listView1.Items.Clear();
            // Fourteen cells, one per listView1 column in designer order.
            string[] LVData = new string[14];
            ConcurrentDictionary<string, object> ReadPLC_Dictionary = null;
            try
            {
                ReadPLC_Dictionary = ReadPLC_IpGroupDataList(ipAddr, tagName);
            }
            catch (Exception ex)
            {
                listView1.Items.Clear();
                LVData[0] = "异常";
                LVData[1] = "执行周期1后";
                LVData[2] = ex.ToString();
                listView1.Items.Add(new ListViewItem(LVData));
            }

            try
            {
                foreach (var item in ReadPLC_Dictionary)
                {
                    TagFormat val = (TagFormat)item.Value;

                    LVData[0] = val.TagID.ToString();
                    LVData[1] = val.OpName;
                    LVData[2] = "/" + val.TagTypeCodeID.ToString() + "个" + val.ItemName;
                    // The fourth column, under the IP address header, is left empty.
                    LVData[3] = "";
                    LVData[4] = "/" + val.TagTypeID.ToString() + "个" + (val.TagType).ToString();
                    // The bit index is always appended, so a start address X with BitIndex 0 shows
                    // as X.0.
                    LVData[5] = val.TagDbAndStartAdr + "." + val.BitIndex.ToString();
                    // One LVData array is reused for every row. This works because ListViewItem
                    // copies the strings when it is built.
                    // A tag with no value yet shows an empty cell.
                    LVData[6] = val.TagValue?.ToString() ?? "";
                    LVData[7] = val.TimeStamp.ToString();
                    LVData[8] = val.MonitorInterval.ToString();
                    LVData[9] = val.IsMonitor.ToString();
                    LVData[10] = val.ShaftID.ToString();
                    LVData[11] = val.ItemName.ToString();
                    LVData[12] = val.Code.ToString();
                    LVData[13] = val.Message.ToString();
                    listView1.Items.Add(new ListViewItem(LVData));
                }
            }
            catch (Exception)
            {
            }
            long TimeLast1 = DateTime.Now.ToFileTimeUtc();
            statusStrip1.Items[6].Text = "读取耗时:" + ((TimeLast1 - TimeLast0) / 10000).ToString() + "ms";
        }

        /// <summary>
        /// Tree paths use the backslash separator, so a root gives one part and a child gives two.
        /// Clicking a root only records its IP and returns without reloading. Clicking a child
        /// records both parts and reloads: path A\B sets View_IpAddress to A and View_IpTagName to
        /// B. Deeper nodes keep the previous selection but still reload.
        /// </summary>
        private void Setting_Read_View(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                string txt = e.Node.FullPath.ToString();
                string[] array = txt.Split(new char[] { '\\' });

                if (array.Length == 1)
                {
                    View_IpAddress = txt.Split(new char[] { '\\' })[0];
                    return;
                }
                if (array.Length == 2)
                {
                    View_IpAddress = txt.Split(new char[] { '\\' })[0];
                    View_IpTagName = txt.Split(new char[] { '\\' })[1];
                }
                this.Invoke(new Action(() => Reload_IpTagInfo(View_IpAddress, View_IpTagName)));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Polling loop for auto refresh. Invoke blocks until the reload finishes on the UI thread,
        /// so reads do not overlap and the sleep is the gap after each one: with 500 ms and a 120
        /// ms read, one cycle takes about 620 ms. It rereads View_IpAddress and View_IpTagName each
        /// pass, so tree clicks change what it polls. Errors are swallowed, and it runs until
        /// aborted.
        /// </summary>
        private void ReadView_Thread()
        {
            while (true)
            {
                try
                {
                    this.Invoke(new Action(() => Reload_IpTagInfo(View_IpAddress, View_IpTagName)));
                }
                catch (Exception)
                {
                }
                Thread.Sleep(timer_Read_Pool);
            }
        }

        /// <summary>
        /// The interval is parsed once, when the box is checked. Later edits to tb_ReadInterval
        /// take effect only after unchecking and checking again. Non-numeric text makes
        /// Convert.ToInt32 throw FormatException before any thread starts.
        /// </summary>
        private void cb_AutoRefresh_CheckedChanged(object sender, EventArgs e)
        {
            if (cb_AutoRefresh.Checked)
            {
                timer_Read_Pool = Convert.ToInt32(tb_ReadInterval.Text.Trim().ToString());
                thte_Read_View = new Thread(ReadView_Thread);
                thte_Read_View.IsBackground = true;
                thte_Read_View.Start();
            }
            else
            {
                if (thte_Read_View != null)
                {
                    thte_Read_View.Abort();
                }
            }
        }
        #endregion

        /// <summary>
        /// Handles a new IP selection. It stores the IP, refreshes the status counts, loads the
        /// IP's tags with a read type picked from the radio buttons, optionally narrows the
        /// operation name list to that IP, and shows the open-communication button for the
        /// supported device types. A null selection does nothing.
        /// </summary>
        private void lb_IpList_SelectedIndexChanged(object sender, EventArgs e)
        {
            object value = lb_IpList.SelectedValue;
            if (value == null)
            {
            }
            else
            {
                string RType = "";
                IpAddress = value.ToString();
                Reload_PlcLinkInfo(IpAddress, WorkStationNum_Now);
                // IP reads offer only group or single-tag scope with monitor or data mode. With
                // the queue-data mode or the quality scope checked, RType stays empty and
                // LoadTagList finds no matching case.
                if (rb_Group.Checked)
                {
                    if (rb_Monitor.Checked)
                        RType = ReadType_IpMonitorTag;
                    if (rb_Data.Checked)
                        RType = ReadType_IpTag;
                }
                if (rb_SingleTag.Checked)
                {
                    if (rb_Monitor.Checked)
                        RType = ReadType_IpMonitorTag_SingleTag;
                    if (rb_Data.Checked)
                        RType = ReadType_IpTag_SingleTag;
                }
                LoadTagList(RType, IpAddress);

                try
                {
                    if (cb_ShowSelectHdTags.Checked)
                    {
                        List<string> list = GetOpNameByIp(IpAddress);
                        // Assigning a new DataSource raises DataSourceChanged, whose handler
                        // writes the full list's count. Setting the label right after replaces
                        // that with the filtered count.
                        lb_OpNameList.DataSource = list;
                        lb_OpNameCount.Text = list.Count.ToString();
                    }
                }
                catch (Exception)
                {
                }

                // Here the upper-cased device type must equal one of the three constants, whereas
                // the operation name handler accepts any type that contains one of them.
                string a_ = IpSeekDeviceType(IpAddress).ToUpper();
                if (a_ == SIEMENS1200 ||
                    a_ == SIEMENS300 ||
                    a_ == KEYENCE_MCPROTOCOL_Q)
                {
                    bn_OpenComm.Visible = true;
                    return;
                }
                bn_OpenComm.Visible = false;
            }
        }

        /// <summary>
        /// Paints every IP white and then the given one lime, drawing directly on the list box. IPs
        /// not present in the list box, including an ipId that is not found, are skipped.
        /// </summary>
        private void apply_LB_Ip_SelectColor(string ipId)
        {
            Color color = Color.Gainsboro;
            // Draws straight onto the list box surface. The next repaint of the control erases
            // these colors. The graphics and brushes are released when drawing ends.
            using (Graphics g = lb_IpList.CreateGraphics())
            {
                foreach (string ip in ipList)
                {
                    int index = lb_IpList.Items.IndexOf(ip);
                    if (index == -1)
                    {
                    }
                    else
                    {
                        color = Color.White;
                        using (var brush = new SolidBrush(color)) g.FillRectangle(brush, lb_IpList.GetItemRectangle(index));
                        using (var brush = new SolidBrush(lb_IpList.ForeColor)) g.DrawString(lb_IpList.Items[index].ToString(), lb_IpList.Font, brush, lb_IpList.GetItemRectangle(index));
                    }
                }
                int selIndex = lb_IpList.Items.IndexOf(ipId);
                if (selIndex == -1)
                {
                }
                else
                {
                    color = Color.Lime;
                    using (var brush = new SolidBrush(color)) g.FillRectangle(brush, lb_IpList.GetItemRectangle(selIndex));
                    using (var brush = new SolidBrush(lb_IpList.ForeColor)) g.DrawString(lb_IpList.Items[selIndex].ToString(), lb_IpList.Font, brush, lb_IpList.GetItemRectangle(selIndex));
                }
            }
        }

        /// <summary>
        /// Checking does nothing at once: the per-IP narrowing is applied at the next IP selection.
        /// Unchecking rebinds the full lists.
        /// </summary>
        private void cb_ShowSelectHdTags_CheckedChanged(object sender, EventArgs e)
        {
            if (cb_ShowSelectHdTags.Checked)
            {
            }
            else
            {
                LoadListSource();
            }
        }

        /// <summary>
        /// Only switches rendering on or off. Driver events keep being queued either way.
        /// </summary>
        private void cb_StartMonitor_CheckedChanged(object sender, EventArgs e)
        {
            isStart_Monitor = cb_StartMonitor.Checked;
        }

        /// <summary>
        /// Collects the tag IDs from column 3 of every selected row. SelectedItems is in list
        /// order, and inserting at index 0 reverses it, so the bottom-most selected row is handled
        /// first.
        /// </summary>
        private List<string> add_tagID(ListView lv_Data)
        {
            List<string> tagId = new List<string>();
            foreach (ListViewItem item in lv_Data.SelectedItems)
                tagId.Insert(0, item.SubItems[3].Text);

            return tagId;
        }

        /// <summary>
        /// Also wired to lb_OpNameList.SelectedIndexChanged and called with null arguments after
        /// writes, so it must not use sender or e. It reloads the chosen operation name's tags,
        /// finds that name's IP and device type, shows the open-communication button for supported
        /// types, marks the IP in lb_IpList and refreshes the status counts. With no selection
        /// nothing happens, and exceptions are logged.
        /// </summary>
        private void btn_OpNameListRefresh_Click(object sender, EventArgs e)
        {
            object value = lb_OpNameList.SelectedValue;
            if (value == null)
            {
            }
            else
            {
                try
                {
                    string RType = "";
                    WorkStationNum_Now = value.ToString();
                    // The quality scope is checked last and overrides any group or single-tag
                    // choice. Group scope with queue-data mode gives GroupData_Qd.
                    if (rb_Group.Checked)
                    {
                        if (rb_Monitor.Checked)
                            RType = ReadType_GroupMonitor;
                        if (rb_Qd.Checked)
                            RType = ReadType_GroupData_Qd;
                        if (rb_Data.Checked)
                            RType = ReadType_GroupData;
                    }
                    if (rb_SingleTag.Checked)
                    {
                        if (rb_Monitor.Checked)
                            RType = ReadType_GroupMonitor_SingleTag;
                        if (rb_Qd.Checked)
                            RType = ReadType_GroupData_Qd_SingleTag;
                        if (rb_Data.Checked)
                            RType = ReadType_GroupData_SingleTag;
                    }
                    if (rb_Quality.Checked)
                    {
                        RType = ReadType_Quality;
                    }
                    LoadTagList(RType, WorkStationNum_Now);

                    string ipId = GetIpIDByOpName(WorkStationNum_Now);

                    string a_ = IpSeekDeviceType(ipId).ToUpper();

                    // Non-short-circuit OR: all three Contains checks run, and a type containing
                    // any one of the constants shows the button.
                    bn_OpenComm.Visible =
                        a_.Contains(SIEMENS1200) |
                        a_.Contains(SIEMENS300) |
                        a_.Contains(KEYENCE_MCPROTOCOL_Q);

                    apply_LB_Ip_SelectColor(ipId);
                    // The status counts use IpAddress from the last IP list choice, not the ipId
                    // found above.
                    Reload_PlcLinkInfo(IpAddress, WorkStationNum_Now);
                }
                catch (Exception ex)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Exception, "权限",
                        "更新失败了！！" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Shows the count of the full operation name list whenever the list box is rebound.
        /// </summary>
        private void lb_OpNameList_DataSourceChanged(object sender, EventArgs e)
        {
            lb_OpNameCount.Text = opNameList.Count.ToString();
        }

        /// <summary>
        /// Opens the connection for the last IP chosen in lb_IpList and hides the button until a
        /// later selection shows it again.
        /// </summary>
        private void bn_OpenComm_Click(object sender, EventArgs e)
        {
            OpenOpc(IpAddress);
            bn_OpenComm.Visible = false;
        }

        /// <summary>
        /// Stops what would otherwise keep running against a closed form: the driver subscription,
        /// the log thread and the polling thread.
        /// </summary>
        private void OpcForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Driver.TagDataOnChange -= Driver_TagDataOnChange;
            // Unsubscribes first and clears the flag so no new events are queued or shown while
            // the log thread is stopped. A newer form's log thread is left running.
            isStart_Monitor = false;
            if (thread_ShowMsg != null && thread_ShowMsg == own_ShowMsg)
            {
                thread_ShowMsg.Abort();
                thread_ShowMsg = null;
            }
            // The auto refresh reader stops with the form.
            if (thte_Read_View != null)
            {
                thte_Read_View.Abort();
            }
        }

        /// <summary>
        /// Builds one text line per device in the connection state cache. Each line has an online
        /// or offline marker, the bracketed IP padded to a fixed width, an arrow, and the
        /// connection text from the IP connection list or a placeholder when none is stored. A line
        /// marker is appended when that text neither contains the IP nor is the placeholder.
        /// </summary>
        private void bn_Refresh_Conn_Click(object sender, EventArgs e)
        {
            var cache = DriverCache[CacheType.Cache_Device];
            var hd = (ConcurrentDictionary<string, object>)cache[CacheType.HdConnState];
            var iphd = (ConcurrentDictionary<string, object>)cache[CacheType.IpConnList];

            Dictionary<string, string> dict = new Dictionary<string, string>();

            foreach (KeyValuePair<string, object> d in hd)
            {
                string Ip = d.Key;
                HDConnState con = (HDConnState)d.Value;
                string conStr = str_NotListHdConn;
                if (iphd.ContainsKey(Ip))
                    if (iphd[Ip] != null)
                        conStr = iphd[Ip].ToString();

                string isconn = con.IsConnOnLine ? str_ConnOnLine : str_ConnOffLine;
                // An IP of 9 characters becomes 11 with brackets and gets 6 spaces, reaching the
                // 17-character template width.
                string conip = ("(" + Ip + ")").PadRight(str_IpPadTemplate.Length, ' ');

                string res = isconn + conip + str_Triangle + conStr;

                if (!conStr.Contains(Ip))
                    if (conStr != str_NotListHdConn)
                        res += str_Line;

                // Dictionary.Add throws ArgumentException on a duplicate key, but the keys come
                // from a dictionary, so each IP appears once.
                dict.Add(Ip, res);
            }
            // Lines are sorted by IP compared as text, so a key ending in 10 sorts before one
            // ending in 9.
            var results = dict.OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value.ToString()).Values.ToList();

            // While monitoring is on, the log thread overwrites this report within about 100 ms.
            richTextBox1.Text = " " + DateTime.Now.ToString() + "\n" + string.Join("\n", results);
        }

        /// <summary>
        /// The same report as bn_Refresh_Conn_Click, except that each line lists the operation
        /// names on that IP, joined by a vertical bar, instead of the connection text.
        /// </summary>
        private void bn_RefreshConnOpName_Click(object sender, EventArgs e)
        {
            var cache = DriverCache[CacheType.Cache_Device];
            var hd = (ConcurrentDictionary<string, object>)cache[CacheType.HdConnState];

            Dictionary<string, string> dict = new Dictionary<string, string>();

            foreach (KeyValuePair<string, object> d in hd)
            {
                string Ip = d.Key;
                HDConnState con = (HDConnState)d.Value;
                List<string> opName = GetOpNameByIp(Ip);

                string isconn = con.IsConnOnLine ? str_ConnOnLine : str_ConnOffLine;
                string conip = ("(" + Ip + ")").PadRight(str_IpPadTemplate.Length, ' ');

                string res = isconn + conip + " (" + string.Join("|", opName) + ")";

                dict.Add(Ip, res);
            }
            var results = dict.OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value.ToString()).Values.ToList();

            richTextBox1.Text = " " + DateTime.Now.ToString() + "\n" + string.Join("\n", results);
        }

        /// <summary>
        /// Writes 0 to every selected tag, then reloads the current operation name's list to show
        /// the results.
        /// </summary>
        private void tsmi_WriteZero_Click(object sender, EventArgs e)
        {
            foreach (string x in add_tagID(lv_Data))
            {
                WritePLC(x, Value_Zero);
            }
            btn_OpNameListRefresh_Click(null, null);
        }

        /// <summary>
        /// Same as the zero item, but writes 1.
        /// </summary>
        private void tsmi_WriteOne_Click(object sender, EventArgs e)
        {
            foreach (string x in add_tagID(lv_Data))
            {
                WritePLC(x, Value_One);
            }
            btn_OpNameListRefresh_Click(null, null);
        }

        /// <summary>
        /// The dialog shows only the first selected row's ID and address, but the entered value is
        /// written to every selected tag. The list is reloaded even when the dialog is cancelled.
        /// </summary>
        private void tsmi_WriteValue_Click(object sender, EventArgs e)
        {
            if (lv_Data.SelectedItems.Count < 1) return;
            ListViewItem item = lv_Data.SelectedItems[0];
            string TagAddr = item.SubItems[0].Text;
            string OpName = item.SubItems[1].Text;
            string Value = item.SubItems[2].Text;
            string TagID = item.SubItems[3].Text;
            Dlg_SetSignalValue dlg = new Dlg_SetSignalValue(TagID, TagAddr + "\n" + OpName);

            DialogResult x = dlg.ShowDialog();

            if (x == DialogResult.OK)
            {
                foreach (string TagIDS in add_tagID(lv_Data))
                    WritePLC(TagIDS, dlg.SetValue);
            }
            btn_OpNameListRefresh_Click(null, null);
        }

        /// <summary>
        /// Passes 0 to InvokeTagData for each selected tag. Unlike the write items, the list is not
        /// reloaded afterwards.
        /// </summary>
        private void tsmi_InvokeZero_Click(object sender, EventArgs e)
        {
            foreach (string x in add_tagID(lv_Data))
            {
                InvokeTagData(x, Value_Zero);
            }
        }

        private void tsmi_InvokeOne_Click(object sender, EventArgs e)
        {
            foreach (string x in add_tagID(lv_Data))
            {
                InvokeTagData(x, Value_One);
            }
        }

        /// <summary>
        /// Follows the dialog flow of tsmi_WriteValue_Click, but goes through InvokeTagData and
        /// skips the reload.
        /// </summary>
        private void tsmi_InvokeValue_Click(object sender, EventArgs e)
        {
            if (lv_Data.SelectedItems.Count < 1) return;
            ListViewItem item = lv_Data.SelectedItems[0];
            string TagAddr = item.SubItems[0].Text;
            string OpName = item.SubItems[1].Text;
            string Value = item.SubItems[2].Text;
            string TagID = item.SubItems[3].Text;
            Dlg_SetSignalValue dlg = new Dlg_SetSignalValue(TagID, TagAddr + "\n" + OpName);

            DialogResult x = dlg.ShowDialog();

            if (x == DialogResult.OK)
            {
                foreach (string TagIDS in add_tagID(lv_Data))
                    InvokeTagData(TagIDS, dlg.SetValue);
            }
        }

        /// <summary>
        /// Reads the full TagFormat of each selected tag, shows a non-blocking details window owned
        /// by this form, then hands it the list.
        /// </summary>
        private void tsmi_ShowSignalDetails_Click(object sender, EventArgs e)
        {
            List<TagFormat> ipTagFormat = new List<TagFormat>();

            foreach (string x in add_tagID(lv_Data))
            {
                TagFormat tagformat = ReadPLC_TF(x);
                ipTagFormat.Add(tagformat);
            }
            ShowSignalDetails from = new ShowSignalDetails();
            from.Show(this);
            from.ShowSignal(ipTagFormat);
        }

        /// <summary>
        /// Shows the queue size on each 500 ms tick.
        /// </summary>
        private void tmr_Monitor_Msg_Tick(object sender, EventArgs e)
        {
            tmr_Monitor_Msg.Enabled = false;
            lb_QueueCount.Text = "queue数量:" + queue_plcMsg.Count.ToString();
            tmr_Monitor_Msg.Enabled = true;
        }

        /// <summary>
        /// Each double-click toggles the filter option panel and the cache export button. Showing
        /// them rebuilds both grids from SystemParamList and resets the two text boxes, discarding
        /// any edits.
        /// </summary>
        private void panel_FilterToggle_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (isShown_FilterOption)
            {
                isShown_FilterOption = false;
                panel_FilterOption.Visible = false;
                bn_ExportCache.Visible = false;
            }
            else
            {
                isShown_FilterOption = true;
                panel_FilterOption.Visible = true;
                bn_ExportCache.Visible = true;

                DataTable dt = new DataTable();
                dt.Columns.Add("SimpleDataType", typeof(string));

                foreach (string dataStr in SystemParamList.GetDeviceTypeList())
                {
                    dt.Rows.Add(dataStr);
                }
                dgv_DeviceType.DataSource = dt;

                DataTable dt0 = new DataTable();
                dt0.Columns.Add("TagTypeCodeID", typeof(string));
                dt0.Columns.Add("TagTypeString", typeof(string));

                foreach (string dataStr in SystemParamList.GetDataTypeList())
                {
                    // Each data type name must be a member of EnumTagTypeID, or Enum.Parse throws
                    // ArgumentException. The row pairs the member's numeric value as text with its
                    // name, so a member with value 5 gives the row 5 and its name.
                    EnumTagTypeID t = (EnumTagTypeID)Enum.Parse(typeof(EnumTagTypeID), dataStr);
                    dt0.Rows.Add(((int)t).ToString(), dataStr);
                }
                dgv_DataType.DataSource = dt0;

                txtFst.Text = "1_SiemensPlcType";
                txtSnd.Text = "500_";
            }
        }

        /// <summary>
        /// Restores the default txtFst text, which showing the filter panel also sets.
        /// </summary>
        private void bn_ResetFst_Click(object sender, EventArgs e)
        {
            txtFst.Text = "1_SiemensPlcType";
        }

        /// <summary>
        /// Serializes the whole driver cache with Json.NET and reparses it as a JObject, whose
        /// ToString gives indented JSON; the parse throws if the top level is not an object. The
        /// JSON goes to the log box and overwrites a file at a fixed path, which throws if its
        /// folder does not exist.
        /// </summary>
        private void bn_ExportCache_Click(object sender, EventArgs e)
        {
            string json = JObject.Parse(JsonConvert.SerializeObject(DriverCache)).ToString();
            richTextBox1.Text = " " + DateTime.Now.ToString() + "\n" + json;

            System.IO.File.WriteAllText(@"C:\DataMirror\QuickRun\1.txt", json);
        }

        private void tp_Monitor_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The first change creates the shared filter window, owned by this form, passes it the
        /// checkbox state and places it 200 pixels below the log box offset. The next change passes
        /// the new state, closes the window and clears the field, so successive changes alternate
        /// between opening and closing.
        /// </summary>
        private void cb_FilterSignal_CheckedChanged(object sender, EventArgs e)
        {
            if (frm_Signal == null)
            {
                frm_Signal = new Form_Filter_Signal();
                frm_Signal.Show(this);
                frm_Signal.OpenOrClose(cb_FilterSignal.Checked);
                frm_Signal.SetLocation(Location.X + richTextBox1.Location.X, Location.Y + richTextBox1.Location.Y + 200);
            }
            else
            {
                frm_Signal.OpenOrClose(cb_FilterSignal.Checked);
                frm_Signal.Close();
                frm_Signal = null;
            }
        }

        /// <summary>
        /// The same toggle for the message filter window, whose static lists complete and
        /// InsertDataToRichTextBox read.
        /// </summary>
        private void cb_FilterMsg_CheckedChanged(object sender, EventArgs e)
        {
            if (frm_Msg == null)
            {
                frm_Msg = new Form_Filter_Msg();
                frm_Msg.Show(this);
                frm_Msg.OpenOrClose(cb_FilterMsg.Checked);
                frm_Msg.SetLocation(Location.X + richTextBox1.Location.X, Location.Y + richTextBox1.Location.Y + 200);
            }
            else
            {
                frm_Msg.OpenOrClose(cb_FilterMsg.Checked);
                frm_Msg.Close();
                frm_Msg = null;
            }
        }

        /// <summary>
        /// Opens a new curve window each time for the tag from the last row selection, placed like
        /// the filter windows.
        /// </summary>
        private void tsmi_MonitorCurve_Click(object sender, EventArgs e)
        {
            Form_Monitor_Curve frm = new Form_Monitor_Curve();
            frm.Show(this);
            frm.SetTag(Select_TagID, Select_OpName, Select_TagAddr);
            frm.SetLocation(Location.X + richTextBox1.Location.X, Location.Y + richTextBox1.Location.Y + 200);
        }

        #region 窗体设计
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container, which holds the context menu and both timers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires lb_OpNameList.SelectedIndexChanged to
        /// btn_OpNameListRefresh_Click and treeView1.NodeMouseClick to Setting_Read_View. It checks
        /// rb_Group and rb_Data by default, so the first read type is GroupData. It enables
        /// tmr_Monitor_Msg at 500 ms and gives tmr_CurveWindow its 1000 ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpcForm));
            this.lb_CurveWindow = new System.Windows.Forms.Label();
            this.lv_Data = new System.Windows.Forms.ListView();
            this.ch_Data_Addr = new System.Windows.Forms.ColumnHeader();
            this.ch_Data_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_Data_Value = new System.Windows.Forms.ColumnHeader();
            this.ch_Data_TagID = new System.Windows.Forms.ColumnHeader();
            this.ch_Data_Code = new System.Windows.Forms.ColumnHeader();
            this.ch_Data_Message = new System.Windows.Forms.ColumnHeader();
            this.cms_Data = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmi_WriteZero = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi_WriteOne = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi_WriteValue = new System.Windows.Forms.ToolStripMenuItem();
            this.tss_1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmi_InvokeZero = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi_InvokeOne = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi_InvokeValue = new System.Windows.Forms.ToolStripMenuItem();
            this.tss_2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmi_MonitorCurve = new System.Windows.Forms.ToolStripMenuItem();
            this.tss_3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmi_ShowSignalDetails = new System.Windows.Forms.ToolStripMenuItem();
            this.lb_TagAddr = new System.Windows.Forms.Label();
            this.lb_Value = new System.Windows.Forms.Label();
            this.gb_readtest = new System.Windows.Forms.GroupBox();
            this.bn_Write = new System.Windows.Forms.Button();
            this.bn_Read = new System.Windows.Forms.Button();
            this.tb_Value = new System.Windows.Forms.TextBox();
            this.bn_OpenComm = new System.Windows.Forms.Button();
            this.tb_TagAddr = new System.Windows.Forms.TextBox();
            this.cb_FilterSignal = new System.Windows.Forms.CheckBox();
            this.bn_Log_RichTextBoxClear = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.ts_Mode = new System.Windows.Forms.ToolStripStatusLabel();
            this.ts_OpcCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.ts_MesCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.ts_AllMesCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.ts_OpTagCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.ts_IpTagCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.ts_ReadTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.tp_ShowMsg = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tp_Monitor = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel_Logo = new System.Windows.Forms.Panel();
            this.lb_Logo2 = new System.Windows.Forms.Label();
            this.lb_Logo1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel_Log = new System.Windows.Forms.Panel();
            this.cb_StartMonitor = new System.Windows.Forms.CheckBox();
            this.cb_FilterMsg = new System.Windows.Forms.CheckBox();
            this.bn_Refresh_Conn = new System.Windows.Forms.Button();
            this.bn_RefreshConnOpName = new System.Windows.Forms.Button();
            this.lb_QueueCount = new System.Windows.Forms.Label();
            this.bn_ExportCache = new System.Windows.Forms.Button();
            this.gb_ReadMode = new System.Windows.Forms.GroupBox();
            this.rb_Qd = new System.Windows.Forms.RadioButton();
            this.rb_Monitor = new System.Windows.Forms.RadioButton();
            this.rb_Data = new System.Windows.Forms.RadioButton();
            this.gb_ReadScope = new System.Windows.Forms.GroupBox();
            this.rb_SingleTag = new System.Windows.Forms.RadioButton();
            this.rb_Quality = new System.Windows.Forms.RadioButton();
            this.rb_Group = new System.Windows.Forms.RadioButton();
            this.lb_OpNameCount = new System.Windows.Forms.Label();
            this.cb_ShowSelectHdTags = new System.Windows.Forms.CheckBox();
            this.lb_IpList = new System.Windows.Forms.ListBox();
            this.lb_OpNameList = new System.Windows.Forms.ListBox();
            this.lb_OpName = new System.Windows.Forms.Label();
            this.tp_RealData = new System.Windows.Forms.TabPage();
            this.panel_RealData = new System.Windows.Forms.Panel();
            this.lb_ms = new System.Windows.Forms.Label();
            this.tb_ReadInterval = new System.Windows.Forms.TextBox();
            this.lb_ReadInterval = new System.Windows.Forms.Label();
            this.cb_AutoRefresh = new System.Windows.Forms.CheckBox();
            this.lb_RealData = new System.Windows.Forms.Label();
            this.lb_IpTagTree = new System.Windows.Forms.Label();
            this.listView1 = new System.Windows.Forms.ListView();
            this.ch_TagID = new System.Windows.Forms.ColumnHeader();
            this.ch_OpName = new System.Windows.Forms.ColumnHeader();
            this.ch_TypeCode = new System.Windows.Forms.ColumnHeader();
            this.ch_IpAddr = new System.Windows.Forms.ColumnHeader();
            this.ch_DataType = new System.Windows.Forms.ColumnHeader();
            this.ch_Addr = new System.Windows.Forms.ColumnHeader();
            this.ch_Value = new System.Windows.Forms.ColumnHeader();
            this.ch_TimeStamp = new System.Windows.Forms.ColumnHeader();
            this.ch_Interval = new System.Windows.Forms.ColumnHeader();
            this.ch_IsMonitor = new System.Windows.Forms.ColumnHeader();
            this.ch_ShaftID = new System.Windows.Forms.ColumnHeader();
            this.ch_ItemName = new System.Windows.Forms.ColumnHeader();
            this.ch_Code = new System.Windows.Forms.ColumnHeader();
            this.ch_Message = new System.Windows.Forms.ColumnHeader();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.tp_Filter = new System.Windows.Forms.TabPage();
            this.panel_FilterOption = new System.Windows.Forms.Panel();
            this.bn_ResetFst = new System.Windows.Forms.Button();
            this.txtSnd = new System.Windows.Forms.TextBox();
            this.txtFst = new System.Windows.Forms.TextBox();
            this.dgv_DataType = new System.Windows.Forms.DataGridView();
            this.dgv_DeviceType = new System.Windows.Forms.DataGridView();
            this.panel_FilterToggle = new System.Windows.Forms.Panel();
            this.tmr_CurveWindow = new System.Windows.Forms.Timer(this.components);
            this.tmr_Monitor_Msg = new System.Windows.Forms.Timer(this.components);
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.cms_Data.SuspendLayout();
            this.gb_readtest.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tp_Monitor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel_Logo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel_Log.SuspendLayout();
            this.gb_ReadMode.SuspendLayout();
            this.gb_ReadScope.SuspendLayout();
            this.tp_RealData.SuspendLayout();
            this.panel_RealData.SuspendLayout();
            this.tp_Filter.SuspendLayout();
            this.panel_FilterOption.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_DataType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_DeviceType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // lb_CurveWindow
            // 
            resources.ApplyResources(this.lb_CurveWindow, "lb_CurveWindow");
            this.lb_CurveWindow.Name = "lb_CurveWindow";
            // 
            // lv_Data
            // 
            this.lv_Data.AllowColumnReorder = true;
            this.lv_Data.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Data_Addr,
            this.ch_Data_Name,
            this.ch_Data_Value,
            this.ch_Data_TagID,
            this.ch_Data_Code,
            this.ch_Data_Message});
            this.lv_Data.ContextMenuStrip = this.cms_Data;
            resources.ApplyResources(this.lv_Data, "lv_Data");
            this.lv_Data.FullRowSelect = true;
            this.lv_Data.GridLines = true;
            this.lv_Data.HideSelection = false;
            this.lv_Data.Name = "lv_Data";
            this.lv_Data.ShowItemToolTips = true;
            this.lv_Data.UseCompatibleStateImageBehavior = false;
            this.lv_Data.View = System.Windows.Forms.View.Details;
            this.lv_Data.SelectedIndexChanged += new System.EventHandler(this.lv_Data_SelectedIndexChanged);
            this.lv_Data.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lv_Data_MouseDoubleClick);
            // 
            // column headers
            // 
            resources.ApplyResources(this.ch_Data_Addr, "ch_Data_Addr");
            resources.ApplyResources(this.ch_Data_Name, "ch_Data_Name");
            resources.ApplyResources(this.ch_Data_Value, "ch_Data_Value");
            resources.ApplyResources(this.ch_Data_TagID, "ch_Data_TagID");
            resources.ApplyResources(this.ch_Data_Code, "ch_Data_Code");
            resources.ApplyResources(this.ch_Data_Message, "ch_Data_Message");
            // 
            // cms_Data
            // 
            this.cms_Data.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmi_WriteZero,
            this.tsmi_WriteOne,
            this.tsmi_WriteValue,
            this.tss_1,
            this.tsmi_InvokeZero,
            this.tsmi_InvokeOne,
            this.tsmi_InvokeValue,
            this.tss_2,
            this.tsmi_MonitorCurve,
            this.tss_3,
            this.tsmi_ShowSignalDetails});
            this.cms_Data.Name = "cms_Data";
            resources.ApplyResources(this.cms_Data, "cms_Data");
            // 
            // tsmi_WriteZero
            // 
            this.tsmi_WriteZero.Name = "tsmi_WriteZero";
            resources.ApplyResources(this.tsmi_WriteZero, "tsmi_WriteZero");
            this.tsmi_WriteZero.Click += new System.EventHandler(this.tsmi_WriteZero_Click);
            // 
            // tsmi_WriteOne
            // 
            this.tsmi_WriteOne.Name = "tsmi_WriteOne";
            resources.ApplyResources(this.tsmi_WriteOne, "tsmi_WriteOne");
            this.tsmi_WriteOne.Click += new System.EventHandler(this.tsmi_WriteOne_Click);
            // 
            // tsmi_WriteValue
            // 
            this.tsmi_WriteValue.Name = "tsmi_WriteValue";
            resources.ApplyResources(this.tsmi_WriteValue, "tsmi_WriteValue");
            this.tsmi_WriteValue.Click += new System.EventHandler(this.tsmi_WriteValue_Click);
            // 
            // tss_1
            // 
            this.tss_1.Name = "tss_1";
            resources.ApplyResources(this.tss_1, "tss_1");
            // 
            // tsmi_InvokeZero
            // 
            this.tsmi_InvokeZero.Name = "tsmi_InvokeZero";
            resources.ApplyResources(this.tsmi_InvokeZero, "tsmi_InvokeZero");
            this.tsmi_InvokeZero.Click += new System.EventHandler(this.tsmi_InvokeZero_Click);
            // 
            // tsmi_InvokeOne
            // 
            this.tsmi_InvokeOne.Name = "tsmi_InvokeOne";
            resources.ApplyResources(this.tsmi_InvokeOne, "tsmi_InvokeOne");
            this.tsmi_InvokeOne.Click += new System.EventHandler(this.tsmi_InvokeOne_Click);
            // 
            // tsmi_InvokeValue
            // 
            this.tsmi_InvokeValue.Name = "tsmi_InvokeValue";
            resources.ApplyResources(this.tsmi_InvokeValue, "tsmi_InvokeValue");
            this.tsmi_InvokeValue.Click += new System.EventHandler(this.tsmi_InvokeValue_Click);
            // 
            // tss_2
            // 
            this.tss_2.Name = "tss_2";
            resources.ApplyResources(this.tss_2, "tss_2");
            // 
            // tsmi_MonitorCurve
            // 
            this.tsmi_MonitorCurve.Name = "tsmi_MonitorCurve";
            resources.ApplyResources(this.tsmi_MonitorCurve, "tsmi_MonitorCurve");
            this.tsmi_MonitorCurve.Click += new System.EventHandler(this.tsmi_MonitorCurve_Click);
            // 
            // tss_3
            // 
            this.tss_3.Name = "tss_3";
            resources.ApplyResources(this.tss_3, "tss_3");
            // 
            // tsmi_ShowSignalDetails
            // 
            this.tsmi_ShowSignalDetails.Name = "tsmi_ShowSignalDetails";
            resources.ApplyResources(this.tsmi_ShowSignalDetails, "tsmi_ShowSignalDetails");
            this.tsmi_ShowSignalDetails.Click += new System.EventHandler(this.tsmi_ShowSignalDetails_Click);
            // 
            // lb_TagAddr
            // 
            resources.ApplyResources(this.lb_TagAddr, "lb_TagAddr");
            this.lb_TagAddr.Name = "lb_TagAddr";
            // 
            // lb_Value
            // 
            resources.ApplyResources(this.lb_Value, "lb_Value");
            this.lb_Value.Name = "lb_Value";
            // 
            // gb_readtest
            // 
            this.gb_readtest.Controls.Add(this.bn_Write);
            this.gb_readtest.Controls.Add(this.bn_Read);
            this.gb_readtest.Controls.Add(this.tb_Value);
            this.gb_readtest.Controls.Add(this.bn_OpenComm);
            this.gb_readtest.Controls.Add(this.tb_TagAddr);
            this.gb_readtest.Controls.Add(this.lb_TagAddr);
            this.gb_readtest.Controls.Add(this.lb_Value);
            resources.ApplyResources(this.gb_readtest, "gb_readtest");
            this.gb_readtest.Name = "gb_readtest";
            this.gb_readtest.TabStop = false;
            // 
            // bn_Write
            // 
            resources.ApplyResources(this.bn_Write, "bn_Write");
            this.bn_Write.Name = "bn_Write";
            this.bn_Write.UseVisualStyleBackColor = true;
            this.bn_Write.Click += new System.EventHandler(this.bn_Write_Click);
            // 
            // bn_Read
            // 
            resources.ApplyResources(this.bn_Read, "bn_Read");
            this.bn_Read.Name = "bn_Read";
            this.bn_Read.UseVisualStyleBackColor = true;
            this.bn_Read.Click += new System.EventHandler(this.bn_Read_Click);
            // 
            // tb_Value
            // 
            resources.ApplyResources(this.tb_Value, "tb_Value");
            this.tb_Value.Name = "tb_Value";
            // 
            // bn_OpenComm
            // 
            this.bn_OpenComm.BackColor = System.Drawing.Color.FromArgb(128, 255, 128);
            resources.ApplyResources(this.bn_OpenComm, "bn_OpenComm");
            this.bn_OpenComm.Name = "bn_OpenComm";
            this.bn_OpenComm.UseVisualStyleBackColor = false;
            this.bn_OpenComm.Click += new System.EventHandler(this.bn_OpenComm_Click);
            // 
            // tb_TagAddr
            // 
            resources.ApplyResources(this.tb_TagAddr, "tb_TagAddr");
            this.tb_TagAddr.Name = "tb_TagAddr";
            // 
            // cb_FilterSignal
            // 
            resources.ApplyResources(this.cb_FilterSignal, "cb_FilterSignal");
            this.cb_FilterSignal.Name = "cb_FilterSignal";
            this.cb_FilterSignal.UseVisualStyleBackColor = true;
            this.cb_FilterSignal.CheckedChanged += new System.EventHandler(this.cb_FilterSignal_CheckedChanged);
            // 
            // bn_Log_RichTextBoxClear
            // 
            resources.ApplyResources(this.bn_Log_RichTextBoxClear, "bn_Log_RichTextBoxClear");
            this.bn_Log_RichTextBoxClear.Name = "bn_Log_RichTextBoxClear";
            this.bn_Log_RichTextBoxClear.UseVisualStyleBackColor = true;
            this.bn_Log_RichTextBoxClear.Click += new System.EventHandler(this.bn_Log_RichTextBoxClear_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.richTextBox1, "richTextBox1");
            this.richTextBox1.Name = "richTextBox1";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ts_Mode,
            this.ts_OpcCount,
            this.ts_MesCount,
            this.ts_AllMesCount,
            this.ts_OpTagCount,
            this.ts_IpTagCount,
            this.ts_ReadTime,
            this.tp_ShowMsg});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // status labels
            // 
            this.ts_Mode.Name = "ts_Mode";
            resources.ApplyResources(this.ts_Mode, "ts_Mode");
            this.ts_OpcCount.Name = "ts_OpcCount";
            resources.ApplyResources(this.ts_OpcCount, "ts_OpcCount");
            this.ts_MesCount.Name = "ts_MesCount";
            resources.ApplyResources(this.ts_MesCount, "ts_MesCount");
            this.ts_AllMesCount.Name = "ts_AllMesCount";
            resources.ApplyResources(this.ts_AllMesCount, "ts_AllMesCount");
            this.ts_OpTagCount.Name = "ts_OpTagCount";
            resources.ApplyResources(this.ts_OpTagCount, "ts_OpTagCount");
            this.ts_IpTagCount.Name = "ts_IpTagCount";
            resources.ApplyResources(this.ts_IpTagCount, "ts_IpTagCount");
            this.ts_ReadTime.Name = "ts_ReadTime";
            resources.ApplyResources(this.ts_ReadTime, "ts_ReadTime");
            this.tp_ShowMsg.Name = "tp_ShowMsg";
            resources.ApplyResources(this.tp_ShowMsg, "tp_ShowMsg");
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tp_Monitor);
            this.tabControl1.Controls.Add(this.tp_RealData);
            this.tabControl1.Controls.Add(this.tp_Filter);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tp_Monitor
            // 
            this.tp_Monitor.BackColor = System.Drawing.SystemColors.Window;
            this.tp_Monitor.Controls.Add(this.splitContainer1);
            this.tp_Monitor.Controls.Add(this.gb_ReadMode);
            this.tp_Monitor.Controls.Add(this.gb_ReadScope);
            this.tp_Monitor.Controls.Add(this.lb_OpNameCount);
            this.tp_Monitor.Controls.Add(this.cb_ShowSelectHdTags);
            this.tp_Monitor.Controls.Add(this.lb_IpList);
            this.tp_Monitor.Controls.Add(this.lb_OpNameList);
            this.tp_Monitor.Controls.Add(this.lb_OpName);
            this.tp_Monitor.Controls.Add(this.lb_CurveWindow);
            resources.ApplyResources(this.tp_Monitor, "tp_Monitor");
            this.tp_Monitor.Name = "tp_Monitor";
            this.tp_Monitor.Click += new System.EventHandler(this.tp_Monitor_Click);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.lv_Data);
            this.splitContainer1.Panel1.Controls.Add(this.gb_readtest);
            this.splitContainer1.Panel2.Controls.Add(this.panel_Logo);
            this.splitContainer1.Panel2.Controls.Add(this.panel_Log);
            // 
            // panel_Logo
            // 
            this.panel_Logo.Controls.Add(this.lb_Logo2);
            this.panel_Logo.Controls.Add(this.lb_Logo1);
            this.panel_Logo.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this.panel_Logo, "panel_Logo");
            this.panel_Logo.Name = "panel_Logo";
            // 
            // lb_Logo2
            // 
            resources.ApplyResources(this.lb_Logo2, "lb_Logo2");
            this.lb_Logo2.Name = "lb_Logo2";
            // 
            // lb_Logo1
            // 
            resources.ApplyResources(this.lb_Logo1, "lb_Logo1");
            this.lb_Logo1.Name = "lb_Logo1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // panel_Log
            // 
            this.panel_Log.Controls.Add(this.cb_FilterSignal);
            this.panel_Log.Controls.Add(this.bn_Log_RichTextBoxClear);
            this.panel_Log.Controls.Add(this.richTextBox1);
            this.panel_Log.Controls.Add(this.cb_StartMonitor);
            this.panel_Log.Controls.Add(this.cb_FilterMsg);
            this.panel_Log.Controls.Add(this.bn_Refresh_Conn);
            this.panel_Log.Controls.Add(this.bn_RefreshConnOpName);
            this.panel_Log.Controls.Add(this.lb_QueueCount);
            this.panel_Log.Controls.Add(this.bn_ExportCache);
            resources.ApplyResources(this.panel_Log, "panel_Log");
            this.panel_Log.Name = "panel_Log";
            // 
            // cb_StartMonitor
            // 
            resources.ApplyResources(this.cb_StartMonitor, "cb_StartMonitor");
            this.cb_StartMonitor.Name = "cb_StartMonitor";
            this.cb_StartMonitor.UseVisualStyleBackColor = true;
            this.cb_StartMonitor.CheckedChanged += new System.EventHandler(this.cb_StartMonitor_CheckedChanged);
            // 
            // cb_FilterMsg
            // 
            resources.ApplyResources(this.cb_FilterMsg, "cb_FilterMsg");
            this.cb_FilterMsg.Name = "cb_FilterMsg";
            this.cb_FilterMsg.UseVisualStyleBackColor = true;
            this.cb_FilterMsg.CheckedChanged += new System.EventHandler(this.cb_FilterMsg_CheckedChanged);
            // 
            // bn_Refresh_Conn
            // 
            resources.ApplyResources(this.bn_Refresh_Conn, "bn_Refresh_Conn");
            this.bn_Refresh_Conn.Name = "bn_Refresh_Conn";
            this.bn_Refresh_Conn.UseVisualStyleBackColor = true;
            this.bn_Refresh_Conn.Click += new System.EventHandler(this.bn_Refresh_Conn_Click);
            // 
            // bn_RefreshConnOpName
            // 
            resources.ApplyResources(this.bn_RefreshConnOpName, "bn_RefreshConnOpName");
            this.bn_RefreshConnOpName.Name = "bn_RefreshConnOpName";
            this.bn_RefreshConnOpName.UseVisualStyleBackColor = true;
            this.bn_RefreshConnOpName.Click += new System.EventHandler(this.bn_RefreshConnOpName_Click);
            // 
            // lb_QueueCount
            // 
            resources.ApplyResources(this.lb_QueueCount, "lb_QueueCount");
            this.lb_QueueCount.Name = "lb_QueueCount";
            // 
            // bn_ExportCache
            // 
            resources.ApplyResources(this.bn_ExportCache, "bn_ExportCache");
            this.bn_ExportCache.Name = "bn_ExportCache";
            this.bn_ExportCache.UseVisualStyleBackColor = true;
            this.bn_ExportCache.Click += new System.EventHandler(this.bn_ExportCache_Click);
            // 
            // gb_ReadMode
            // 
            this.gb_ReadMode.Controls.Add(this.rb_Qd);
            this.gb_ReadMode.Controls.Add(this.rb_Monitor);
            this.gb_ReadMode.Controls.Add(this.rb_Data);
            resources.ApplyResources(this.gb_ReadMode, "gb_ReadMode");
            this.gb_ReadMode.Name = "gb_ReadMode";
            this.gb_ReadMode.TabStop = false;
            // 
            // rb_Qd
            // 
            resources.ApplyResources(this.rb_Qd, "rb_Qd");
            this.rb_Qd.Name = "rb_Qd";
            this.rb_Qd.UseVisualStyleBackColor = true;
            // 
            // rb_Monitor
            // 
            resources.ApplyResources(this.rb_Monitor, "rb_Monitor");
            this.rb_Monitor.Name = "rb_Monitor";
            this.rb_Monitor.UseVisualStyleBackColor = true;
            // 
            // rb_Data
            // 
            resources.ApplyResources(this.rb_Data, "rb_Data");
            this.rb_Data.Checked = true;
            this.rb_Data.Name = "rb_Data";
            this.rb_Data.TabStop = true;
            this.rb_Data.UseVisualStyleBackColor = true;
            // 
            // gb_ReadScope
            // 
            this.gb_ReadScope.Controls.Add(this.rb_SingleTag);
            this.gb_ReadScope.Controls.Add(this.rb_Quality);
            this.gb_ReadScope.Controls.Add(this.rb_Group);
            resources.ApplyResources(this.gb_ReadScope, "gb_ReadScope");
            this.gb_ReadScope.Name = "gb_ReadScope";
            this.gb_ReadScope.TabStop = false;
            // 
            // rb_SingleTag
            // 
            resources.ApplyResources(this.rb_SingleTag, "rb_SingleTag");
            this.rb_SingleTag.Name = "rb_SingleTag";
            this.rb_SingleTag.UseVisualStyleBackColor = true;
            // 
            // rb_Quality
            // 
            resources.ApplyResources(this.rb_Quality, "rb_Quality");
            this.rb_Quality.Name = "rb_Quality";
            this.rb_Quality.UseVisualStyleBackColor = true;
            // 
            // rb_Group
            // 
            resources.ApplyResources(this.rb_Group, "rb_Group");
            this.rb_Group.Checked = true;
            this.rb_Group.Name = "rb_Group";
            this.rb_Group.TabStop = true;
            this.rb_Group.UseVisualStyleBackColor = true;
            // 
            // lb_OpNameCount
            // 
            resources.ApplyResources(this.lb_OpNameCount, "lb_OpNameCount");
            this.lb_OpNameCount.ForeColor = System.Drawing.Color.Red;
            this.lb_OpNameCount.Name = "lb_OpNameCount";
            // 
            // cb_ShowSelectHdTags
            // 
            resources.ApplyResources(this.cb_ShowSelectHdTags, "cb_ShowSelectHdTags");
            this.cb_ShowSelectHdTags.Name = "cb_ShowSelectHdTags";
            this.cb_ShowSelectHdTags.UseVisualStyleBackColor = true;
            this.cb_ShowSelectHdTags.CheckedChanged += new System.EventHandler(this.cb_ShowSelectHdTags_CheckedChanged);
            // 
            // lb_IpList
            // 
            this.lb_IpList.FormattingEnabled = true;
            resources.ApplyResources(this.lb_IpList, "lb_IpList");
            this.lb_IpList.Name = "lb_IpList";
            this.lb_IpList.SelectedIndexChanged += new System.EventHandler(this.lb_IpList_SelectedIndexChanged);
            // 
            // lb_OpNameList
            // 
            this.lb_OpNameList.FormattingEnabled = true;
            resources.ApplyResources(this.lb_OpNameList, "lb_OpNameList");
            this.lb_OpNameList.Name = "lb_OpNameList";
            this.lb_OpNameList.SelectedIndexChanged += new System.EventHandler(this.btn_OpNameListRefresh_Click);
            this.lb_OpNameList.DataSourceChanged += new System.EventHandler(this.lb_OpNameList_DataSourceChanged);
            this.lb_OpNameList.ValueMemberChanged += new System.EventHandler(this.cb_AutoRefresh_CheckedChanged);
            // 
            // lb_OpName
            // 
            resources.ApplyResources(this.lb_OpName, "lb_OpName");
            this.lb_OpName.Name = "lb_OpName";
            // 
            // tp_RealData
            // 
            this.tp_RealData.Controls.Add(this.splitContainer2);
            resources.ApplyResources(this.tp_RealData, "tp_RealData");
            this.tp_RealData.Name = "tp_RealData";
            this.tp_RealData.UseVisualStyleBackColor = true;
            // 
            // panel_RealData
            // 
            this.panel_RealData.Controls.Add(this.lb_ms);
            this.panel_RealData.Controls.Add(this.tb_ReadInterval);
            this.panel_RealData.Controls.Add(this.lb_ReadInterval);
            this.panel_RealData.Controls.Add(this.cb_AutoRefresh);
            resources.ApplyResources(this.panel_RealData, "panel_RealData");
            this.panel_RealData.Name = "panel_RealData";
            // 
            // lb_ms
            // 
            resources.ApplyResources(this.lb_ms, "lb_ms");
            this.lb_ms.Name = "lb_ms";
            // 
            // tb_ReadInterval
            // 
            resources.ApplyResources(this.tb_ReadInterval, "tb_ReadInterval");
            this.tb_ReadInterval.Name = "tb_ReadInterval";
            // 
            // lb_ReadInterval
            // 
            resources.ApplyResources(this.lb_ReadInterval, "lb_ReadInterval");
            this.lb_ReadInterval.Name = "lb_ReadInterval";
            // 
            // cb_AutoRefresh
            // 
            resources.ApplyResources(this.cb_AutoRefresh, "cb_AutoRefresh");
            this.cb_AutoRefresh.Name = "cb_AutoRefresh";
            this.cb_AutoRefresh.UseVisualStyleBackColor = true;
            this.cb_AutoRefresh.CheckedChanged += new System.EventHandler(this.cb_AutoRefresh_CheckedChanged);
            // 
            // lb_RealData
            // 
            resources.ApplyResources(this.lb_RealData, "lb_RealData");
            this.lb_RealData.Name = "lb_RealData";
            // 
            // lb_IpTagTree
            // 
            resources.ApplyResources(this.lb_IpTagTree, "lb_IpTagTree");
            this.lb_IpTagTree.Name = "lb_IpTagTree";
            // 
            // listView1
            // 
            this.listView1.AllowColumnReorder = true;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_TagID,
            this.ch_OpName,
            this.ch_TypeCode,
            this.ch_IpAddr,
            this.ch_DataType,
            this.ch_Addr,
            this.ch_Value,
            this.ch_TimeStamp,
            this.ch_Interval,
            this.ch_IsMonitor,
            this.ch_ShaftID,
            this.ch_ItemName,
            this.ch_Code,
            this.ch_Message});
            this.listView1.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.HideSelection = false;
            this.listView1.Name = "listView1";
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // column headers
            // 
            resources.ApplyResources(this.ch_TagID, "ch_TagID");
            resources.ApplyResources(this.ch_OpName, "ch_OpName");
            resources.ApplyResources(this.ch_TypeCode, "ch_TypeCode");
            resources.ApplyResources(this.ch_IpAddr, "ch_IpAddr");
            resources.ApplyResources(this.ch_DataType, "ch_DataType");
            resources.ApplyResources(this.ch_Addr, "ch_Addr");
            resources.ApplyResources(this.ch_Value, "ch_Value");
            resources.ApplyResources(this.ch_TimeStamp, "ch_TimeStamp");
            resources.ApplyResources(this.ch_Interval, "ch_Interval");
            resources.ApplyResources(this.ch_IsMonitor, "ch_IsMonitor");
            resources.ApplyResources(this.ch_ShaftID, "ch_ShaftID");
            resources.ApplyResources(this.ch_ItemName, "ch_ItemName");
            resources.ApplyResources(this.ch_Code, "ch_Code");
            resources.ApplyResources(this.ch_Message, "ch_Message");
            // 
            // treeView1
            // 
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.Name = "treeView1";
            this.treeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.Setting_Read_View);
            // 
            // tp_Filter
            // 
            this.tp_Filter.Controls.Add(this.panel_FilterOption);
            this.tp_Filter.Controls.Add(this.panel_FilterToggle);
            resources.ApplyResources(this.tp_Filter, "tp_Filter");
            this.tp_Filter.Name = "tp_Filter";
            this.tp_Filter.UseVisualStyleBackColor = true;
            // 
            // panel_FilterOption
            // 
            this.panel_FilterOption.Controls.Add(this.bn_ResetFst);
            this.panel_FilterOption.Controls.Add(this.txtSnd);
            this.panel_FilterOption.Controls.Add(this.txtFst);
            this.panel_FilterOption.Controls.Add(this.dgv_DataType);
            this.panel_FilterOption.Controls.Add(this.dgv_DeviceType);
            resources.ApplyResources(this.panel_FilterOption, "panel_FilterOption");
            this.panel_FilterOption.Name = "panel_FilterOption";
            // 
            // bn_ResetFst
            // 
            resources.ApplyResources(this.bn_ResetFst, "bn_ResetFst");
            this.bn_ResetFst.Name = "bn_ResetFst";
            this.bn_ResetFst.UseVisualStyleBackColor = true;
            this.bn_ResetFst.Click += new System.EventHandler(this.bn_ResetFst_Click);
            // 
            // txtSnd
            // 
            resources.ApplyResources(this.txtSnd, "txtSnd");
            this.txtSnd.Name = "txtSnd";
            this.txtSnd.ReadOnly = true;
            // 
            // txtFst
            // 
            resources.ApplyResources(this.txtFst, "txtFst");
            this.txtFst.Name = "txtFst";
            // 
            // dgv_DataType
            // 
            this.dgv_DataType.AllowUserToAddRows = false;
            this.dgv_DataType.AllowUserToDeleteRows = false;
            this.dgv_DataType.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgv_DataType.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dgv_DataType, "dgv_DataType");
            this.dgv_DataType.Name = "dgv_DataType";
            this.dgv_DataType.ReadOnly = true;
            this.dgv_DataType.RowHeadersVisible = false;
            this.dgv_DataType.RowTemplate.Height = 23;
            this.dgv_DataType.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // dgv_DeviceType
            // 
            this.dgv_DeviceType.AllowUserToAddRows = false;
            this.dgv_DeviceType.AllowUserToDeleteRows = false;
            this.dgv_DeviceType.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgv_DeviceType.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dgv_DeviceType, "dgv_DeviceType");
            this.dgv_DeviceType.Name = "dgv_DeviceType";
            this.dgv_DeviceType.ReadOnly = true;
            this.dgv_DeviceType.RowHeadersVisible = false;
            this.dgv_DeviceType.RowTemplate.Height = 23;
            this.dgv_DeviceType.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // panel_FilterToggle
            // 
            resources.ApplyResources(this.panel_FilterToggle, "panel_FilterToggle");
            this.panel_FilterToggle.Name = "panel_FilterToggle";
            this.panel_FilterToggle.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panel_FilterToggle_MouseDoubleClick);
            // 
            // tmr_CurveWindow
            // 
            this.tmr_CurveWindow.Interval = 1000;
            this.tmr_CurveWindow.Tick += new System.EventHandler(this.tmr_CurveWindow_Tick);
            // 
            // tmr_Monitor_Msg
            // 
            this.tmr_Monitor_Msg.Enabled = true;
            this.tmr_Monitor_Msg.Interval = 500;
            this.tmr_Monitor_Msg.Tick += new System.EventHandler(this.tmr_Monitor_Msg_Tick);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.lb_IpTagTree);
            this.splitContainer2.Panel1.Controls.Add(this.treeView1);
            this.splitContainer2.Panel2.Controls.Add(this.lb_RealData);
            this.splitContainer2.Panel2.Controls.Add(this.listView1);
            this.splitContainer2.Panel2.Controls.Add(this.panel_RealData);
            // 
            // OpcForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.statusStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "OpcForm";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OpcForm_FormClosing);
            this.cms_Data.ResumeLayout(false);
            this.gb_readtest.ResumeLayout(false);
            this.gb_readtest.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tp_Monitor.ResumeLayout(false);
            this.tp_Monitor.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel_Logo.ResumeLayout(false);
            this.panel_Logo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel_Log.ResumeLayout(false);
            this.panel_Log.PerformLayout();
            this.gb_ReadMode.ResumeLayout(false);
            this.gb_ReadMode.PerformLayout();
            this.gb_ReadScope.ResumeLayout(false);
            this.gb_ReadScope.PerformLayout();
            this.tp_RealData.ResumeLayout(false);
            this.panel_RealData.ResumeLayout(false);
            this.panel_RealData.PerformLayout();
            this.tp_Filter.ResumeLayout(false);
            this.panel_FilterOption.ResumeLayout(false);
            this.panel_FilterOption.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_DataType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_DeviceType)).EndInit();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lb_CurveWindow;
        /// <summary>
        /// Tag list of the monitor tab. The selection handler, add_tagID and the menu items rely on
        /// its column order: address, name, value, tag ID, code, message.
        /// </summary>
        private System.Windows.Forms.ListView lv_Data;
        private System.Windows.Forms.ColumnHeader ch_Data_Addr;
        private System.Windows.Forms.ColumnHeader ch_Data_Name;
        private System.Windows.Forms.ColumnHeader ch_Data_Value;
        private System.Windows.Forms.ColumnHeader ch_Data_TagID;
        private System.Windows.Forms.Label lb_TagAddr;
        private System.Windows.Forms.Label lb_Value;
        private System.Windows.Forms.GroupBox gb_readtest;
        private System.Windows.Forms.TextBox tb_Value;
        private System.Windows.Forms.TextBox tb_TagAddr;
        private System.Windows.Forms.Button bn_Write;
        private System.Windows.Forms.Button bn_Read;
        private System.Windows.Forms.Button bn_Log_RichTextBoxClear;
        /// <summary>
        /// Shared log surface: the log thread replaces its text while monitoring, and the
        /// connection reports and cache export write to it too.
        /// </summary>
        private System.Windows.Forms.RichTextBox richTextBox1;
        /// <summary>
        /// Items are addressed by index in code: 0 is the mode, 1 to 5 are counts, 6 is the read
        /// time and 7 is the start message. Reordering them in the designer changes what each index
        /// updates.
        /// </summary>
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel ts_Mode;
        private System.Windows.Forms.ToolStripStatusLabel ts_OpcCount;
        private System.Windows.Forms.ToolStripStatusLabel ts_MesCount;
        private System.Windows.Forms.ToolStripStatusLabel ts_AllMesCount;
        private System.Windows.Forms.ToolStripStatusLabel ts_OpTagCount;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolStripStatusLabel ts_ReadTime;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tp_Monitor;
        private System.Windows.Forms.TabPage tp_RealData;
        /// <summary>
        /// Real data table with fourteen columns, filled by Reload_IpTagInfo in this order.
        /// </summary>
        private System.Windows.Forms.ListView listView1;
        /// <summary>
        /// Filled once at construction from the cache and not rebuilt when the cache changes.
        /// </summary>
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Label lb_RealData;
        private System.Windows.Forms.Label lb_IpTagTree;
        private System.Windows.Forms.ColumnHeader ch_TagID;
        private System.Windows.Forms.ColumnHeader ch_OpName;
        private System.Windows.Forms.ColumnHeader ch_TypeCode;
        private System.Windows.Forms.ColumnHeader ch_Addr;
        private System.Windows.Forms.ColumnHeader ch_Value;
        private System.Windows.Forms.Label lb_OpName;
        /// <summary>
        /// Bound to the base class's IP list; selecting an item triggers a tag read.
        /// </summary>
        private System.Windows.Forms.ListBox lb_IpList;
        /// <summary>
        /// Bound to the full operation name list, or to the names on one IP when
        /// cb_ShowSelectHdTags is checked.
        /// </summary>
        private System.Windows.Forms.ListBox lb_OpNameList;
        private System.Windows.Forms.ToolStripStatusLabel ts_IpTagCount;
        private System.Windows.Forms.TextBox tb_ReadInterval;
        private System.Windows.Forms.CheckBox cb_AutoRefresh;
        private System.Windows.Forms.Label lb_ReadInterval;
        private System.Windows.Forms.Panel panel_RealData;
        private System.Windows.Forms.Label lb_ms;
        private System.Windows.Forms.ColumnHeader ch_DataType;
        private System.Windows.Forms.ColumnHeader ch_TimeStamp;
        private System.Windows.Forms.ColumnHeader ch_Code;
        private System.Windows.Forms.ColumnHeader ch_IpAddr;
        private System.Windows.Forms.ColumnHeader ch_Interval;
        private System.Windows.Forms.ColumnHeader ch_IsMonitor;
        private System.Windows.Forms.ColumnHeader ch_ShaftID;
        private System.Windows.Forms.ColumnHeader ch_ItemName;
        private System.Windows.Forms.CheckBox cb_ShowSelectHdTags;
        private System.Windows.Forms.Label lb_OpNameCount;
        private System.Windows.Forms.Button bn_OpenComm;
        private System.Windows.Forms.CheckBox cb_StartMonitor;
        private System.Windows.Forms.Label lb_Logo1;
        private System.Windows.Forms.Label lb_Logo2;
        private System.Windows.Forms.ContextMenuStrip cms_Data;
        private System.Windows.Forms.ToolStripMenuItem tsmi_WriteZero;
        private System.Windows.Forms.ToolStripMenuItem tsmi_WriteOne;
        private System.Windows.Forms.ToolStripMenuItem tsmi_WriteValue;
        private System.Windows.Forms.TabPage tp_Filter;
        private System.Windows.Forms.Button bn_Refresh_Conn;
        private System.Windows.Forms.Button bn_RefreshConnOpName;
        /// <summary>
        /// One-shot startup timer whose tick unlocks tag list loading.
        /// </summary>
        private System.Windows.Forms.Timer tmr_CurveWindow;
        private System.Windows.Forms.ToolStripMenuItem tsmi_InvokeZero;
        private System.Windows.Forms.ToolStripMenuItem tsmi_InvokeOne;
        private System.Windows.Forms.ToolStripMenuItem tsmi_InvokeValue;
        private System.Windows.Forms.ToolStripMenuItem tsmi_ShowSignalDetails;
        private System.Windows.Forms.ToolStripSeparator tss_1;
        private System.Windows.Forms.ToolStripSeparator tss_2;
        private System.Windows.Forms.ColumnHeader ch_Data_Code;
        private System.Windows.Forms.ColumnHeader ch_Data_Message;
        private System.Windows.Forms.ColumnHeader ch_Message;
        /// <summary>
        /// Enabled in the designer, so it starts with the form and keeps lb_QueueCount current.
        /// </summary>
        private System.Windows.Forms.Timer tmr_Monitor_Msg;
        private System.Windows.Forms.Label lb_QueueCount;
        private System.Windows.Forms.Panel panel_FilterToggle;
        private System.Windows.Forms.Panel panel_FilterOption;
        private System.Windows.Forms.DataGridView dgv_DeviceType;
        private System.Windows.Forms.DataGridView dgv_DataType;
        private System.Windows.Forms.TextBox txtFst;
        private System.Windows.Forms.TextBox txtSnd;
        private System.Windows.Forms.Button bn_ResetFst;
        private System.Windows.Forms.Button bn_ExportCache;
        private System.Windows.Forms.GroupBox gb_ReadScope;
        private System.Windows.Forms.RadioButton rb_SingleTag;
        private System.Windows.Forms.RadioButton rb_Quality;
        private System.Windows.Forms.RadioButton rb_Group;
        private System.Windows.Forms.GroupBox gb_ReadMode;
        private System.Windows.Forms.RadioButton rb_Qd;
        private System.Windows.Forms.RadioButton rb_Monitor;
        private System.Windows.Forms.RadioButton rb_Data;
        private System.Windows.Forms.CheckBox cb_FilterSignal;
        private System.Windows.Forms.CheckBox cb_FilterMsg;
        private System.Windows.Forms.ToolStripMenuItem tsmi_MonitorCurve;
        private System.Windows.Forms.ToolStripSeparator tss_3;
        private System.Windows.Forms.ToolStripStatusLabel tp_ShowMsg;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panel_Log;
        private System.Windows.Forms.Panel panel_Logo;
        private System.Windows.Forms.SplitContainer splitContainer2;
        #endregion
    }
}
