/*
 * A dialog that edits two comma-separated filter strings. The strings are kept in static fields,
 * so their values outlive each instance of the form. OpenOrClose(true) loads the static strings
 * into the text boxes. OpenOrClose(false), which the button also runs, saves the boxes back and
 * rebuilds both split lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace IxraDex.DeviceDriver
{
	public class Form_Filter_Msg : Form
	{
		private System.ComponentModel.IContainer components;

		public Form_Filter_Msg()
		{
			this.InitializeComponent();
		}

		private void Form_Filter_Msg_Load(object sender, EventArgs e)
		{

		}

		public void SetLocation(int x ,int y)
		{
			this.Location = new Point(x, y);
		}

		public static string where_OpName = "";
		public static string where_TagTypeCodeID = "";

		/// <summary>
		/// Each save replaces these lists with new ones rather than clearing them, so a reference
		/// taken earlier keeps the old entries.
		/// </summary>
		public static List<string> where_OpName_List = new List<string>();
		public static List<string> where_TagTypeCodeID_List = new List<string>();



		public void OpenOrClose(bool open)
		{
			if (open)
			{
				textBox_OpName.Text = where_OpName;
				textBox_TagTypeCodeID.Text = where_TagTypeCodeID;
			}
			else
			{
				where_OpName = textBox_OpName.Text;

				where_OpName_List = new List<string>();
				// Empty text gives an empty list instead of Split's single empty entry. Otherwise,
				// pieces are kept untrimmed and empty ones stay, so "a, b" gives "a" and " b".
				if (where_OpName.Length > 0)
				{
					where_OpName_List = where_OpName.Split(',').ToList();
				}


				where_TagTypeCodeID = textBox_TagTypeCodeID.Text;

				where_TagTypeCodeID_List = new List<string>();

				if (where_TagTypeCodeID.Length > 0)
				{
					where_TagTypeCodeID_List = where_TagTypeCodeID.Split(',').ToList();
				}

			}




		}

		/// <summary>
		/// Only saves the values; the dialog stays open, and with ControlBox off it has no
		/// title-bar close button.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{

			OpenOrClose(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.textBox_OpName = new System.Windows.Forms.TextBox();
			this.textBox_TagTypeCodeID = new System.Windows.Forms.TextBox();
			this.label_OpName = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// textBox_OpName
			// 
			this.textBox_OpName.Location = new System.Drawing.Point(123, 36);
			this.textBox_OpName.Name = "textBox_OpName";
			this.textBox_OpName.Size = new System.Drawing.Size(205, 21);
			this.textBox_OpName.TabIndex = 1790;
			// 
			// textBox_TagTypeCodeID
			// 
			this.textBox_TagTypeCodeID.Location = new System.Drawing.Point(124, 67);
			this.textBox_TagTypeCodeID.Name = "textBox_TagTypeCodeID";
			this.textBox_TagTypeCodeID.Size = new System.Drawing.Size(204, 21);
			this.textBox_TagTypeCodeID.TabIndex = 1791;
			// 
			// label_OpName
			// 
			this.label_OpName.AutoSize = true;
			this.label_OpName.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.label_OpName.Location = new System.Drawing.Point(123, 13);
			this.label_OpName.Name = "label_OpName";
			this.label_OpName.Size = new System.Drawing.Size(97, 14);
			this.label_OpName.TabIndex = 1792;
			this.label_OpName.Text = "[设备名格式]";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(254, 109);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 1793;
			this.button1.Text = "确定";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(20, 41);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(53, 12);
			this.label1.TabIndex = 1794;
			this.label1.Text = "设备名：";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(20, 73);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(89, 12);
			this.label2.TabIndex = 1794;
			this.label2.Text = "变量类型代码：";
			// 
			// Form_Filter_Msg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(353, 149);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label_OpName);
			this.Controls.Add(this.textBox_OpName);
			this.Controls.Add(this.textBox_TagTypeCodeID);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "Form_Filter_Msg";
			this.ShowIcon = false;
			this.Text = "信息过滤";
			this.Load += new System.EventHandler(this.Form_Filter_Msg_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private TextBox textBox_OpName;
		private TextBox textBox_TagTypeCodeID;
		private Label label_OpName;
		private Button button1;
		private Label label1;
		private Label label2;
	}
}
