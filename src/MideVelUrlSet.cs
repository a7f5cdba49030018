/*
 * Dialog for setting the back-end site address. It loads the saved base address from MideVel.ini,
 * shows it with a login-page suffix, and on OK cuts the entered address at "/index" to get the
 * base. The base goes into MideVelParm, the service address is derived from it, and it is written
 * back to the ini file.
 */
namespace midevel
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;

    public class MideVelUrlSet : Form
    {
        private IContainer components = null;
        /// <summary>
        /// The path is built from the current directory when the form is created, so the ini file
        /// follows the process's working directory at that moment.
        /// </summary>
        private string iniFileStr = Environment.CurrentDirectory + @"\MideVel.ini";
        private Button button1;
        private TextBox txt_url;
        private Button button2;
        private GroupBox groupBox1;
        public MideVelUrlSet()
        {
            this.InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            string url = "";
            url = txt_url.Text;
            // The address must contain "/index" after its second character. "abc/index.html" gives
            // XLSUrl "abc" and PostUrl "abc/financeService.svc". The dialog closes only on this
            // path.
            if (url.IndexOf("/index") > 1)
            {
                MideVelParm.XLSUrl = url.Substring(0, url.IndexOf("/index"));
                MideVelParm.PostUrl = MideVelParm.XLSUrl + "/financeService.svc";
                MideVelIniFile FinanceIni = new MideVelIniFile(iniFileStr);
                FinanceIni.IniWriteValue("app_env", "url", MideVelParm.XLSUrl);
                this.Close();
            }
            else
            {
                MessageBox.Show("请确认地址是否正确！", "提示");
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void MideVelUrlSet_Load(object sender, EventArgs e)
        {
            if (!File.Exists(iniFileStr))
            {
                FileStream ifile = File.Create(iniFileStr);
                ifile.Close();
                ifile.Dispose();
            }
            string url = "";
            MideVelIniFile FinanceIni = new MideVelIniFile(iniFileStr);
            url = FinanceIni.ReadString("app_env", "url", "").Trim();
            // The suffix is always appended, so the box is never empty. With no saved address it
            // shows only "/index.html#/login", where "/index" is at position 0, so OK rejects it.
            url += "/index.html#/login";
            if (!string.IsNullOrWhiteSpace(url))
            {
                txt_url.Text = url;
            }
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.txt_url = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(111, 212);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(95, 38);
            this.button1.TabIndex = 0;
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // txt_url
            // 
            this.txt_url.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txt_url.Location = new System.Drawing.Point(7, 20);
            this.txt_url.Multiline = true;
            this.txt_url.Name = "txt_url";
            this.txt_url.Size = new System.Drawing.Size(423, 152);
            this.txt_url.TabIndex = 1;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(224, 212);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(95, 38);
            this.button2.TabIndex = 3;
            this.button2.Text = "取消";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txt_url);
            this.groupBox1.Location = new System.Drawing.Point(5, 15);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(436, 180);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "请输入后台网址：";
            // 
            // MideVelUrlSet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 262);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.Name = "MideVelUrlSet";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "后台网站设置";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MideVelUrlSet_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
