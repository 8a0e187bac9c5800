/*
 * A dialog holding one sort choice and five filter texts in static fields that outlive each
 * instance. OpenOrClose(true) pushes the static values into the radio buttons and text boxes.
 * OpenOrClose(false), which the button also runs, copies the control values back unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxraDex.DeviceDriver
{
	public class Form_Filter_Signal : Form
	{

		System.ComponentModel.IContainer components;

		public Form_Filter_Signal()
		{
			InitializeComponent();

		}

		private void Form_Filter_Signal_Load(object sender, EventArgs e)
		{

		}

		public void SetLocation(int x ,int y)
		{
			this.Location = new Point(x, y);
		}

		/// <summary>
		/// Only orderBy_TagTypeCodeID starts true, matching the radio button checked in
		/// InitializeComponent, so the first opening shows the same choice the static flags hold.
		/// </summary>
		public static bool orderBy_TagAddr = false;
		public static bool orderBy_TagItem = false;
		public static bool orderBy_TagTypeCodeID = true;
		public static bool orderBy_TagID = false;
		public static bool orderBy_TagTypeID = false;

		public static string where_TagAddr = "";
		public static string where_TagItem = "";
		public static string where_TagTypeCodeID = "";
		public static string where_TagID = "";
		public static string where_TagTypeID = "";


		public void OpenOrClose(bool open)
		{
			if (open)
			{
				// All five radio buttons share the form as their container, so they act as one
				// group. If more than one flag were true, the last one set here would stay
				// checked.
				radioButton_OrderByAddr.Checked = orderBy_TagAddr;
				radioButton_OrderByItem.Checked = orderBy_TagItem;
				radioButton_OrderByTagTypeCodeID.Checked = orderBy_TagTypeCodeID;
				radioButton_OrderByTagID.Checked = orderBy_TagID;
				radioButton_OrderByTagTypeID.Checked = orderBy_TagTypeID;

				textBox_TagAddr.Text = where_TagAddr;
				textBox_TagItem.Text = where_TagItem;
				textBox_TagTypeCodeID.Text = where_TagTypeCodeID;
				textBox_TagID.Text = where_TagID;
				textBox_TagTypeID.Text = where_TagTypeID;
			}
			else
			{

				// Because of that grouping, at most one flag is true after saving, and all are
				// false only if no button was checked.
				orderBy_TagAddr = radioButton_OrderByAddr.Checked;
				orderBy_TagItem = radioButton_OrderByItem.Checked;
				orderBy_TagTypeCodeID = radioButton_OrderByTagTypeCodeID.Checked;
				orderBy_TagID = radioButton_OrderByTagID.Checked;
				orderBy_TagTypeID = radioButton_OrderByTagTypeID.Checked;

				// The texts are stored as typed, with no splitting or trimming, so an empty box
				// stores an empty string.
				where_TagAddr = textBox_TagAddr.Text;
				where_TagItem = textBox_TagItem.Text;
				where_TagTypeCodeID = textBox_TagTypeCodeID.Text;
				where_TagID = textBox_TagID.Text;
				where_TagTypeID = textBox_TagTypeID.Text;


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
			this.radioButton_OrderByTagTypeID = new System.Windows.Forms.RadioButton();
			this.radioButton_OrderByTagID = new System.Windows.Forms.RadioButton();
			this.textBox_TagAddr = new System.Windows.Forms.TextBox();
			this.radioButton_OrderByTagTypeCodeID = new System.Windows.Forms.RadioButton();
			this.radioButton_OrderByItem = new System.Windows.Forms.RadioButton();
			this.radioButton_OrderByAddr = new System.Windows.Forms.RadioButton();
			this.textBox_TagItem = new System.Windows.Forms.TextBox();
			this.textBox_TagTypeCodeID = new System.Windows.Forms.TextBox();
			this.textBox_TagID = new System.Windows.Forms.TextBox();
			this.textBox_TagTypeID = new System.Windows.Forms.TextBox();
			this.label_TagAddr = new System.Windows.Forms.Label();
			this.label_TagItem = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// radioButton_OrderByTagTypeID
			// 
			this.radioButton_OrderByTagTypeID.AutoSize = true;
			this.radioButton_OrderByTagTypeID.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButton_OrderByTagTypeID.Location = new System.Drawing.Point(24, 148);
			this.radioButton_OrderByTagTypeID.Name = "radioButton_OrderByTagTypeID";
			this.radioButton_OrderByTagTypeID.Size = new System.Drawing.Size(77, 16);
			this.radioButton_OrderByTagTypeID.TabIndex = 1;
			this.radioButton_OrderByTagTypeID.Text = "数据类型";
			this.radioButton_OrderByTagTypeID.UseVisualStyleBackColor = true;
			// 
			// radioButton_OrderByTagID
			// 
			this.radioButton_OrderByTagID.AutoSize = true;
			this.radioButton_OrderByTagID.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButton_OrderByTagID.Location = new System.Drawing.Point(24, 119);
			this.radioButton_OrderByTagID.Name = "radioButton_OrderByTagID";
			this.radioButton_OrderByTagID.Size = new System.Drawing.Size(53, 16);
			this.radioButton_OrderByTagID.TabIndex = 1;
			this.radioButton_OrderByTagID.Text = "变量ID";
			this.radioButton_OrderByTagID.UseVisualStyleBackColor = true;
			// 
			// textBox_TagAddr
			// 
			this.textBox_TagAddr.Location = new System.Drawing.Point(130, 36);
			this.textBox_TagAddr.Name = "textBox_TagAddr";
			this.textBox_TagAddr.Size = new System.Drawing.Size(205, 21);
			this.textBox_TagAddr.TabIndex = 1790;
			// 
			// radioButton_OrderByTagTypeCodeID
			// 
			this.radioButton_OrderByTagTypeCodeID.AutoSize = true;
			this.radioButton_OrderByTagTypeCodeID.Checked = true;
			this.radioButton_OrderByTagTypeCodeID.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButton_OrderByTagTypeCodeID.Location = new System.Drawing.Point(24, 93);
			this.radioButton_OrderByTagTypeCodeID.Name = "radioButton_OrderByTagTypeCodeID";
			this.radioButton_OrderByTagTypeCodeID.Size = new System.Drawing.Size(95, 16);
			this.radioButton_OrderByTagTypeCodeID.TabIndex = 1;
			this.radioButton_OrderByTagTypeCodeID.TabStop = true;
			this.radioButton_OrderByTagTypeCodeID.Text = "变量类型码";
			this.radioButton_OrderByTagTypeCodeID.UseVisualStyleBackColor = true;
			// 
			// radioButton_OrderByItem
			// 
			this.radioButton_OrderByItem.AutoSize = true;
			this.radioButton_OrderByItem.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButton_OrderByItem.Location = new System.Drawing.Point(24, 63);
			this.radioButton_OrderByItem.Name = "radioButton_OrderByItem";
			this.radioButton_OrderByItem.Size = new System.Drawing.Size(71, 16);
			this.radioButton_OrderByItem.TabIndex = 1;
			this.radioButton_OrderByItem.Text = "变量名";
			this.radioButton_OrderByItem.UseVisualStyleBackColor = true;
			// 
			// radioButton_OrderByAddr
			// 
			this.radioButton_OrderByAddr.AutoSize = true;
			this.radioButton_OrderByAddr.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButton_OrderByAddr.Location = new System.Drawing.Point(24, 37);
			this.radioButton_OrderByAddr.Name = "radioButton_OrderByAddr";
			this.radioButton_OrderByAddr.Size = new System.Drawing.Size(47, 16);
			this.radioButton_OrderByAddr.TabIndex = 1;
			this.radioButton_OrderByAddr.Text = "地址";
			this.radioButton_OrderByAddr.UseVisualStyleBackColor = true;
			// 
			// textBox_TagItem
			// 
			this.textBox_TagItem.Location = new System.Drawing.Point(131, 62);
			this.textBox_TagItem.Name = "textBox_TagItem";
			this.textBox_TagItem.Size = new System.Drawing.Size(204, 21);
			this.textBox_TagItem.TabIndex = 1791;
			// 
			// textBox_TagTypeCodeID
			// 
			this.textBox_TagTypeCodeID.Location = new System.Drawing.Point(131, 90);
			this.textBox_TagTypeCodeID.Name = "textBox_TagTypeCodeID";
			this.textBox_TagTypeCodeID.Size = new System.Drawing.Size(204, 21);
			this.textBox_TagTypeCodeID.TabIndex = 1791;
			// 
			// textBox_TagID
			// 
			this.textBox_TagID.Location = new System.Drawing.Point(130, 118);
			this.textBox_TagID.Name = "textBox_TagID";
			this.textBox_TagID.Size = new System.Drawing.Size(205, 21);
			this.textBox_TagID.TabIndex = 1791;
			// 
			// textBox_TagTypeID
			// 
			this.textBox_TagTypeID.Location = new System.Drawing.Point(130, 145);
			this.textBox_TagTypeID.Name = "textBox_TagTypeID";
			this.textBox_TagTypeID.Size = new System.Drawing.Size(205, 21);
			this.textBox_TagTypeID.TabIndex = 1791;
			// 
			// label_TagAddr
			// 
			this.label_TagAddr.AutoSize = true;
			this.label_TagAddr.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.label_TagAddr.Location = new System.Drawing.Point(24, 13);
			this.label_TagAddr.Name = "label_TagAddr";
			this.label_TagAddr.Size = new System.Drawing.Size(52, 14);
			this.label_TagAddr.TabIndex = 1792;
			this.label_TagAddr.Text = "排序：";
			// 
			// label_TagItem
			// 
			this.label_TagItem.AutoSize = true;
			this.label_TagItem.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.label_TagItem.Location = new System.Drawing.Point(128, 13);
			this.label_TagItem.Name = "label_TagItem";
			this.label_TagItem.Size = new System.Drawing.Size(97, 14);
			this.label_TagItem.TabIndex = 1792;
			this.label_TagItem.Text = "[变量格式]";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(260, 186);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 1793;
			this.button1.Text = "确定";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Form_Filter_Signal
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(353, 217);
			this.ControlBox = false;
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label_TagItem);
			this.Controls.Add(this.label_TagAddr);
			this.Controls.Add(this.radioButton_OrderByTagTypeID);
			this.Controls.Add(this.radioButton_OrderByTagID);
			this.Controls.Add(this.radioButton_OrderByAddr);
			this.Controls.Add(this.textBox_TagAddr);
			this.Controls.Add(this.textBox_TagTypeID);
			this.Controls.Add(this.radioButton_OrderByTagTypeCodeID);
			this.Controls.Add(this.textBox_TagID);
			this.Controls.Add(this.radioButton_OrderByItem);
			this.Controls.Add(this.textBox_TagTypeCodeID);
			this.Controls.Add(this.textBox_TagItem);
			this.Name = "Form_Filter_Signal";
			this.ShowIcon = false;
			this.Text = "信号查询条件";
			this.Load += new System.EventHandler(this.Form_Filter_Signal_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private RadioButton radioButton_OrderByTagTypeID;
		private RadioButton radioButton_OrderByTagID;
		private TextBox textBox_TagAddr;
		private RadioButton radioButton_OrderByTagTypeCodeID;
		private RadioButton radioButton_OrderByItem;
		private RadioButton radioButton_OrderByAddr;
		private TextBox textBox_TagItem;
		private TextBox textBox_TagTypeCodeID;
		private TextBox textBox_TagID;
		private TextBox textBox_TagTypeID;
		private Label label_TagAddr;
		private Label label_TagItem;
		private Button button1;
	}
}
