using System;
using System.Drawing;
using System.Windows.Forms;
using IxraDex.DeviceDriver;

namespace IxraDex
{
    /// <summary>
    /// Holds the hook that LoadOPCData asks before it checks the licence; nothing sets it.
    /// </summary>
    public static class Never_Know
    {
        public static You_All_Never_Know Hello_You_All_Never_Know;
    }

    /// <summary>
    /// The registration window: shows this machine's registration code, takes a key and hands it
    /// to the licence library, and says whether the library accepted it.
    /// </summary>
    public class Reg : Form
    {
        private readonly TextBox tb_Code = new TextBox { Name = "tb_Code", ReadOnly = true, Location = new Point(90, 12), Width = 280 };
        private readonly TextBox tb_Key = new TextBox { Name = "tb_Key", Location = new Point(90, 44), Width = 280 };
        private readonly Button bn_Register = new Button { Name = "bn_Register", Text = "注册", Location = new Point(90, 78), Width = 90 };
        private readonly Button bn_Close = new Button { Name = "bn_Close", Text = "关闭", Location = new Point(186, 78), Width = 90, DialogResult = DialogResult.Cancel };
        private readonly Label lb_Result = new Label { Name = "lb_Result", Location = new Point(12, 112), Size = new Size(358, 40) };

        public Reg()
        {
            Text = "软件注册";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(384, 160);
            Controls.Add(new Label { Text = "注册码", Location = new Point(12, 15), AutoSize = true });
            Controls.Add(new Label { Text = "密钥", Location = new Point(12, 47), AutoSize = true });
            Controls.AddRange(new Control[] { tb_Code, tb_Key, bn_Register, bn_Close, lb_Result });
            AcceptButton = bn_Register;
            CancelButton = bn_Close;
            License.KeyWordNew(out string code);
            tb_Code.Text = code;
            bn_Register.Click += bn_Register_Click;
        }

        private void bn_Register_Click(object sender, EventArgs e)
        {
            bool accepted = License.KeyWordLicenseCode(tb_Key.Text.Trim());
            lb_Result.Text = accepted ? "注册成功" : "密钥无效，注册失败";
        }
    }
}
