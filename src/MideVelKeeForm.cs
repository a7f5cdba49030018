/*
 * Runs a settings dialog for a Kingdee login. The dialog loads the shared static values in
 * MideVelParm into text boxes, checks that the required fields are filled, and then tries a login
 * against the server. MideVelParm.InterfaceType decides which client library makes the login call.
 * Only when the reply's LoginResultType is 1 are the trimmed values copied back into MideVelParm
 * and written to MideVel.ini under section app_env, after which the form closes. On any other
 * result the form stays open and nothing is saved.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Kingdee.BOS.WebApi.Client;
using Newtonsoft.Json.Linq;

namespace midevel
{
	public class MideVelKeeForm : Form
	{
		/// <summary>
		/// Fills the boxes from the static settings so the dialog shows what was loaded or last
		/// saved; a null setting shows as an empty box.
		/// </summary>
		public MideVelKeeForm()
		{
			this.InitializeComponent();
			this.textBox_date.Text = MideVelParm.Keedate;
			this.textBox_port.Text = MideVelParm.KeePort;
			this.textBox_pwd.Text = MideVelParm.KeePwd;
			this.textBox_url.Text = MideVelParm.KeeUrl;
			this.textBox_user.Text = MideVelParm.KeeUser;
			this.textBox_zp.Text = MideVelParm.KeeZp;
			this.textBox_hszj.Text = MideVelParm.KeeHszj;
		}

		/// <summary>
		/// Checks the required boxes in a fixed order and stops at the first blank one, focusing it
		/// so only one message appears per click. textBox_hszj is not checked and may be saved
		/// blank.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrWhiteSpace(this.textBox_url.Text))
			{
				MessageBox.Show("请输入服务器地址！", "提示信息");
				this.textBox_url.Focus();
			}
			else if (string.IsNullOrWhiteSpace(this.textBox_date.Text))
			{
				MessageBox.Show("请输入数据中心ID！", "提示信息");
				this.textBox_date.Focus();
			}
			else if (string.IsNullOrWhiteSpace(this.textBox_port.Text))
			{
				MessageBox.Show("请输入服务器端口！", "提示信息");
				this.textBox_port.Focus();
			}
			else if (string.IsNullOrWhiteSpace(this.textBox_user.Text))
			{
				MessageBox.Show("请输入账号！", "提示信息");
				this.textBox_user.Focus();
			}
			else if (string.IsNullOrWhiteSpace(this.textBox_pwd.Text))
			{
				MessageBox.Show("请输入密码！", "提示信息");
				this.textBox_pwd.Focus();
			}
			else if (string.IsNullOrWhiteSpace(this.textBox_zp.Text))
			{
				MessageBox.Show("请输入账簿号！", "提示信息");
				this.textBox_zp.Focus();
			}
			else
			{
				int loginResult = 0;
				// A port that is not a number, an unreachable server or a reply that is not JSON
				// leaves loginResult at 0, which reports a failed login below.
				try
				{
				// Only this exact InterfaceType string takes the ApiClient path; any other value,
				// including null, goes to K3CloudApiClient.ValidateLogin.
				if (MideVelParm.InterfaceType == "金蝶K3Cloud_V6.0使用")
				{
					ApiClient apiClient = new ApiClient(this.textBox_url.Text.Trim());
					// The arguments are positional: data center ID, user, password, then port.
					object[] parameter = new object[]
					{
						this.textBox_date.Text.Trim(),
						this.textBox_user.Text.Trim(),
						this.textBox_pwd.Text.Trim(),
						Convert.ToInt32(this.textBox_port.Text.Trim())
					};
					// Reads the numeric LoginResultType from the JSON reply; the check below
					// treats 1 as success and any other number as failure.
					loginResult = JObject.Parse(apiClient.Execute<string>("Kingdee.BOS.WebApi.ServicesStub.AuthService.ValidateUser", parameter))["LoginResultType"].Value<int>();
				}
				else
				{
					MideVelLog.WriteLog("初始化K3Cloud对象。。", "", null);
					K3CloudApiClient k3CloudApiClient = new K3CloudApiClient(this.textBox_url.Text.Trim());
					MideVelLog.WriteLog("创建K3Cloud对象成功！", "", null);
					string reply = k3CloudApiClient.ValidateLogin(this.textBox_date.Text.Trim(), this.textBox_user.Text.Trim(), this.textBox_pwd.Text.Trim(), Convert.ToInt32(this.textBox_port.Text.Trim()));
					MideVelLog.WriteLog("登录返回值:" + reply, "", null);
					loginResult = JObject.Parse(reply)["LoginResultType"].Value<int>();
				}
				}
				catch (Exception ex)
				{
					MideVelLog.WriteLog("验证登录异常:" + ex.Message, "", null);
				}
				// A failed login shows a message and keeps the form open with the typed values, so
				// the user can correct them and press save again.
				if (loginResult != 1)
				{
					MessageBox.Show("验证登录失败，请核对参数！", "提示信息");
				}
				else
				{
					// Stores trimmed text, so a value typed with surrounding spaces is saved and
					// used without them.
					MideVelParm.Keedate = this.textBox_date.Text.Trim();
					MideVelParm.KeePort = this.textBox_port.Text.Trim();
					MideVelParm.KeePwd = this.textBox_pwd.Text.Trim();
					MideVelParm.KeeUrl = this.textBox_url.Text.Trim();
					MideVelParm.KeeUser = this.textBox_user.Text.Trim();
					MideVelParm.KeeZp = this.textBox_zp.Text.Trim();
					MideVelParm.KeeHszj = this.textBox_hszj.Text.Trim();
					// The INI path is built from the process's current working directory, so the
					// file lands wherever the process was started from.
					MideVelIniFile mideVelIniFile = new MideVelIniFile(Environment.CurrentDirectory + "\\MideVel.ini");
					mideVelIniFile.IniWriteValue("app_env", "Keedate", MideVelParm.Keedate);
					mideVelIniFile.IniWriteValue("app_env", "KeePort", MideVelParm.KeePort);
					// Only the password is encrypted, and only in the file; MideVelParm.KeePwd
					// keeps the plain text.
					mideVelIniFile.IniWriteValue("app_env", "KeePwd", Km_Symmetric.Encrypt(MideVelParm.KeePwd, "123456"));
					mideVelIniFile.IniWriteValue("app_env", "KeeUrl", MideVelParm.KeeUrl);
					mideVelIniFile.IniWriteValue("app_env", "KeeUser", MideVelParm.KeeUser);
					mideVelIniFile.IniWriteValue("app_env", "KeeZp", MideVelParm.KeeZp);
					mideVelIniFile.IniWriteValue("app_env", "KeeHszj", MideVelParm.KeeHszj);
					MessageBox.Show("保存成功！", "提示信息");
					// The form closes only here, after a successful login and a full write.
					base.Close();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout. textBox_port and textBox_hszj are children of groupBox1, so their
		/// Locations are relative to the group box, while the other inputs sit on the form itself.
		/// The notes text in richTextBox1 is loaded from the form's resources.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(MideVelKeeForm));
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.button1 = new Button();
			this.textBox_url = new TextBox();
			this.textBox_port = new TextBox();
			this.textBox_user = new TextBox();
			this.textBox_pwd = new TextBox();
			this.label5 = new Label();
			this.textBox_date = new TextBox();
			this.label6 = new Label();
			this.textBox_zp = new TextBox();
			this.richTextBox1 = new RichTextBox();
			this.groupBox1 = new GroupBox();
			this.textBox_hszj = new TextBox();
			this.label7 = new Label();
			this.groupBox2 = new GroupBox();
			this.groupBox1.SuspendLayout();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new Point(28, 32);
			this.label1.Name = "label1";
			this.label1.Size = new Size(71, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "服务器地址:";
			this.label2.AutoSize = true;
			this.label2.ForeColor = Color.Black;
			this.label2.Location = new Point(15, 158);
			this.label2.Name = "label2";
			this.label2.Size = new Size(77, 12);
			this.label2.TabIndex = 1;
			this.label2.Text = "语 言 代 码:";
			this.label3.AutoSize = true;
			this.label3.Location = new Point(28, 100);
			this.label3.Name = "label3";
			this.label3.Size = new Size(71, 12);
			this.label3.TabIndex = 2;
			this.label3.Text = "账      号:";
			this.label4.AutoSize = true;
			this.label4.Location = new Point(28, 135);
			this.label4.Name = "label4";
			this.label4.Size = new Size(71, 12);
			this.label4.TabIndex = 3;
			this.label4.Text = "密      码:";
			this.button1.Location = new Point(282, 461);
			this.button1.Name = "button1";
			this.button1.Size = new Size(122, 37);
			this.button1.TabIndex = 4;
			this.button1.Text = "保存";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			this.textBox_url.Location = new Point(110, 30);
			this.textBox_url.Name = "textBox_url";
			this.textBox_url.Size = new Size(533, 21);
			this.textBox_url.TabIndex = 5;
			this.textBox_port.Location = new Point(95, 156);
			this.textBox_port.Name = "textBox_port";
			this.textBox_port.Size = new Size(100, 21);
			this.textBox_port.TabIndex = 6;
			this.textBox_user.Location = new Point(108, 95);
			this.textBox_user.Name = "textBox_user";
			this.textBox_user.Size = new Size(295, 21);
			this.textBox_user.TabIndex = 7;
			this.textBox_pwd.Location = new Point(107, 130);
			this.textBox_pwd.Name = "textBox_pwd";
			this.textBox_pwd.PasswordChar = '*';
			this.textBox_pwd.Size = new Size(296, 21);
			this.textBox_pwd.TabIndex = 8;
			this.label5.AutoSize = true;
			this.label5.Location = new Point(28, 66);
			this.label5.Name = "label5";
			this.label5.Size = new Size(71, 12);
			this.label5.TabIndex = 9;
			this.label5.Text = "数据中心ID:";
			this.textBox_date.Location = new Point(109, 63);
			this.textBox_date.Name = "textBox_date";
			this.textBox_date.Size = new Size(295, 21);
			this.textBox_date.TabIndex = 10;
			this.label6.AutoSize = true;
			this.label6.Location = new Point(28, 209);
			this.label6.Name = "label6";
			this.label6.Size = new Size(71, 12);
			this.label6.TabIndex = 11;
			this.label6.Text = "账  簿  号:";
			this.textBox_zp.Location = new Point(107, 204);
			this.textBox_zp.Name = "textBox_zp";
			this.textBox_zp.Size = new Size(297, 21);
			this.textBox_zp.TabIndex = 12;
			this.richTextBox1.BorderStyle = BorderStyle.None;
			this.richTextBox1.ForeColor = Color.Black;
			this.richTextBox1.Location = new Point(18, 304);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new Size(643, 144);
			this.richTextBox1.TabIndex = 13;
			this.richTextBox1.Text = componentResourceManager.GetString("richTextBox1.Text");
			this.groupBox1.Controls.Add(this.textBox_hszj);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.textBox_port);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.ForeColor = Color.Blue;
			this.groupBox1.Location = new Point(12, 11);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(655, 268);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "信息登记";
			this.textBox_hszj.Location = new Point(102, 229);
			this.textBox_hszj.Name = "textBox_hszj";
			this.textBox_hszj.Size = new Size(290, 21);
			this.textBox_hszj.TabIndex = 8;
			this.label7.AutoSize = true;
			this.label7.ForeColor = Color.Black;
			this.label7.Location = new Point(16, 234);
			this.label7.Name = "label7";
			this.label7.Size = new Size(83, 12);
			this.label7.TabIndex = 7;
			this.label7.Text = "核算组织编号:";
			this.groupBox2.ForeColor = Color.Blue;
			this.groupBox2.Location = new Point(12, 287);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(655, 167);
			this.groupBox2.TabIndex = 15;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "注意事项";
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			base.ClientSize = new Size(680, 505);
			base.Controls.Add(this.richTextBox1);
			base.Controls.Add(this.textBox_zp);
			base.Controls.Add(this.label6);
			base.Controls.Add(this.textBox_date);
			base.Controls.Add(this.label5);
			base.Controls.Add(this.textBox_pwd);
			base.Controls.Add(this.textBox_user);
			base.Controls.Add(this.textBox_url);
			base.Controls.Add(this.button1);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.groupBox2);
			base.MaximizeBox = false;
			base.Name = "MideVelKeeForm";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "金蝶云星空设置";
			base.TopMost = true;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private IContainer components;

		private Label label1;

		private Label label2;

		private Label label3;

		private Label label4;

		private Button button1;

		private TextBox textBox_url;

		private TextBox textBox_port;

		private TextBox textBox_user;

		private TextBox textBox_pwd;

		private Label label5;

		private TextBox textBox_date;

		private Label label6;

		private TextBox textBox_zp;

		private RichTextBox richTextBox1;

		private GroupBox groupBox1;

		private GroupBox groupBox2;

		private TextBox textBox_hszj;

		private Label label7;
	}
}
