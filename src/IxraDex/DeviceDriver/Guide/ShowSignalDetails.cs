/*
 * Shows a TagFormat list as JSON in a read-only, scrollable text box that fills a fixed-size,
 * centered window; call ShowSignal to fill it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OpcBasic;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace IxraDex.DeviceDriver.Guide
{
    public class ShowSignalDetails : Form
    {
        private System.ComponentModel.IContainer components;
        private TextBox textBox;
        public ShowSignalDetails()
        {
            InitializeComponent();
        }
        public void ShowSignal(List<TagFormat> list_TF)
        {
            var json = JsonConvert.SerializeObject(list_TF);
            // Reparsing as a JArray and calling ToString yields indented JSON, whereas
            // SerializeObject here emits a single line.
            textBox.Text = JArray.Parse(json).ToString();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            textBox = new TextBox();
            SuspendLayout();
            // 
            // textBox
            // 
            textBox.Dock = DockStyle.Fill;
            textBox.Location = new Point(0, 0);
            textBox.Multiline = true;
            textBox.Name = "textBox";
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.Size = new Size(668, 517);
            textBox.TabIndex = 0;
            // 
            // ShowSignalDetails
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(668, 517);
            Controls.Add(textBox);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ShowSignalDetails";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "標籤資料";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
