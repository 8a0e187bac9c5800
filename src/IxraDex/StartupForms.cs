using System.Drawing;
using System.Windows.Forms;

namespace IxraDex
{
    /// <summary>
    /// The start-up window shown while the project workbook is read; it closes itself once
    /// PlcLinkForm.LoadFinish is true.
    /// </summary>
    public class MainFormInit_01 : Form
    {
        private readonly Timer timer = new Timer { Interval = 200 };

        public MainFormInit_01() : this("MW Scout", "正在读取工程表…") { }

        protected MainFormInit_01(string title, string text)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ClientSize = new Size(480, 240);
            Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.BottomCenter, Padding = new Padding(0, 0, 0, 12) });
            timer.Tick += (s, e) => { if (PlcLinkForm.LoadFinish) Close(); };
            Shown += (s, e) => timer.Start();
            FormClosed += (s, e) => timer.Dispose();
        }
    }

    /// <summary>
    /// The start-up window shown while the driver loads the project; it closes itself once
    /// PlcLinkForm.LoadFinish is true.
    /// </summary>
    public class MainFormInit : MainFormInit_01
    {
        public MainFormInit() : base("MW Scout", "正在载入驱动…") { }
    }
}
