/*
 * Three small WinForms windows: an about box, a dialog that collects a value to write to a tag,
 * and a curve window that polls one tag through PlcLinkForm once a second and plots it. The value
 * dialog hands the typed text back through SetValue. The curve window plots nothing until SetTag
 * is called, because that is the only place its timer starts. Its start position is manual, so
 * SetLocation decides where it appears.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace IxraDex
{
    /// <summary>About box: the program's name and version.</summary>
    public class VersionsInformation : Form
    {
        public VersionsInformation()
        {
            Text = "版本信息";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 100);
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = "MW Scout\r\n" + Assembly.GetExecutingAssembly().GetName().Version,
            });
        }
    }

    /// <summary>Asks for the value to write to a tag; SetValue holds it after 确定.</summary>
    public class Dlg_SetSignalValue : Form
    {
        private readonly TextBox tb_Value = new TextBox { Location = new Point(12, 58), Width = 276 };

        /// <summary>
        /// Stays empty when the dialog is cancelled or closed, because only the OK button's Click
        /// handler assigns it.
        /// </summary>
        public string SetValue { get; private set; } = "";

        public Dlg_SetSignalValue(string tagID, string caption)
        {
            Text = tagID;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 124);
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(132, 90) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(213, 90) };
            Controls.Add(new Label { Text = caption, Location = new Point(12, 9), Size = new Size(276, 44) });
            Controls.AddRange(new Control[] { tb_Value, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // Enter reaches this handler too, since AcceptButton clicks the OK button. The text is
            // copied as it stands, untrimmed and unchecked, so an empty box gives an empty
            // SetValue even after OK.
            ok.Click += (s, e) => SetValue = tb_Value.Text;
        }
    }

    /// <summary>The value of one tag over time, read once a second while the window is open.</summary>
    public class Form_Monitor_Curve : Form
    {
        private readonly Chart chart = new Chart { Dock = DockStyle.Fill };
        private readonly Series series = new Series { ChartType = SeriesChartType.Line, XValueType = ChartValueType.Time };
        /// <summary>
        /// This is the WinForms timer, so each tick runs on the UI thread and AddPoint can change
        /// the series directly.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 1000 };
        private string tagID = "";

        public Form_Monitor_Curve()
        {
            ClientSize = new Size(600, 300);
            // Manual placement lets the point passed to SetLocation take effect instead of a
            // default position.
            StartPosition = FormStartPosition.Manual;
            chart.ChartAreas.Add(new ChartArea());
            chart.Series.Add(series);
            Controls.Add(chart);
            timer.Tick += (s, e) => AddPoint();
            // Disposing the timer on close stops further ticks, so no read is made for a window
            // that is gone.
            FormClosed += (s, e) => timer.Dispose();
        }

        public void SetTag(string tagID, string opName, string tagAddr)
        {
            this.tagID = tagID;
            Text = opName + " " + tagAddr + " " + tagID;
            series.Points.Clear();
            // Calling SetTag again switches the window to another tag: the old curve is cleared
            // and the same timer keeps ticking.
            timer.Start();
        }

        public void SetLocation(int x, int y)
        {
            Location = new Point(x, y);
        }

        private void AddPoint()
        {
            // Ticks before SetTag, or while no driver is loaded, add nothing.
            if (tagID.Length < 1 || PlcLinkForm.Driver == null)
                return;
            object value = PlcLinkForm.ReadPLC(tagID);
            // A bool is mapped to 1 or 0 so that it parses below and plots as a step.
            if (value is bool flag)
                value = flag ? 1 : 0;
            // Values that do not parse as a number are skipped for that tick without a point, for
            // example text or a null read that converts to an empty string.
            if (double.TryParse(Convert.ToString(value), out double number))
            {
                series.Points.AddXY(DateTime.Now, number);
                // Keeps at most 600 points, which is about ten minutes at one point per second, by
                // dropping the oldest.
                if (series.Points.Count > 600)
                    series.Points.RemoveAt(0);
            }
        }
    }
}
