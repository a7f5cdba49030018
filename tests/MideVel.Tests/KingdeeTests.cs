using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using midevel;
using Xunit;

namespace MideVel.Tests
{
    /// <summary>The Kingdee cloud login dialog and posts, against the Kingdee server stand-in of stubs/.</summary>
    public class KingdeeTests : IDisposable
    {
        readonly int keePort = StandIn.FreePort();
        readonly StandIn sql;
        AppHost app;

        public KingdeeTests()
        {
            // The account's parts line up with the data center, user, password and book that
            // KeeIni and the dialog use.
            sql = new StandIn(" --kee " + keePort + " --kee-account DC01:admin:kd123:001");
        }

        public void Dispose() { app?.Dispose(); sql.Dispose(); }

        string Url { get { return "http://127.0.0.1:" + keePort + "/k3cloud/"; } }

        string KeeIni(string financeType, string book)
        {
            // The password is stored encrypted under the key 123456; the login test shows the
            // program decrypts it again on start.
            return AppHost.Ini(sql.Port.ToString(), financeType, "KeeUrl=" + Url + "\r\nKeedate=DC01\r\nKeePort=2052\r\nKeeUser=admin\r\nKeePwd="
                + Km_Symmetric.Encrypt("kd123", "123456") + "\r\nKeeZp=" + book + "\r\nKeeHszj=100\r\n");
        }

        [Fact]
        public void Login_dialog_checks_fields_refuses_a_wrong_password_and_saves_a_good_login()
        {
            app = new AppHost(AppHost.Ini(sql.Port.ToString(), "金蝶云星空"));
            app.Start();
            Assert.Equal("金蝶云星空设置", app.Get<Button>("btn_kee").Text);
            // Four saves in order: an empty address asks for one, a wrong password is refused, a
            // good password with a non-numeric port is refused, and the complete entry is saved.
            var msgs = app.Click("btn_kee", f =>
            {
                void Set(string box, string text) { Ui.Field<TextBox>(f, box).Text = text; }
                var save = Ui.Field<Button>(f, "button1");
                Set("textBox_url", "");
                Ui.Click(save);
                Set("textBox_url", Url); Set("textBox_date", "DC01"); Set("textBox_port", "2052"); Set("textBox_user", "admin"); Set("textBox_pwd", "wrong"); Set("textBox_zp", "001");
                Ui.Click(save);
                Set("textBox_pwd", "kd123"); Set("textBox_port", "abc");
                Ui.Click(save);
                Set("textBox_port", "2052");
                Ui.Click(save);
            });
            Assert.Equal(new[] { "请输入服务器地址！", "验证登录失败，请核对参数！", "验证登录失败，请核对参数！", "保存成功！" }, msgs);
            var stored = new MideVelIniFile(Path.Combine(app.Dir, "MideVel.ini")).ReadString("app_env", "KeePwd", "");
            Assert.NotEqual("kd123", stored);
            // Clearing the static and opening the window again proves that the password is
            // reloaded from the ini and decrypted.
            MideVelParm.KeePwd = null;
            app.Form.Dispose();
            app.Start();
            Assert.Equal("kd123", MideVelParm.KeePwd);
            Assert.Equal(Url, MideVelParm.KeeUrl);
        }

        [Theory]
        [InlineData("金蝶云星空")]
        [InlineData("金蝶K3Cloud")]
        public void Generating_posts_the_converted_voucher_to_the_server(string financeType)
        {
            // An amount of over a million keeps its cents.
            sql.Query("update pos_sheet_detail set sheet_amount = 1234567.89 where sheet_no = 'PA202612010001'");
            app = new AppHost(KeeIni(financeType, "001"));
            app.Start();
            app.Convert("PA");
            Assert.Contains("上传[金蝶云]服务器成功！", app.Click("btn__createfile"));
            var saved = sql.Query("select book, lines, debit from kee_voucher", "kingdee");
            // One voucher in book 001 with two lines whose debit keeps all of 1234567.89.
            Assert.Equal(new object[] { "001", 2L, 1234567.89 }, saved.Rows.Cast<System.Data.DataRow>().Single().ItemArray);
            Assert.Single(sql.Query("select sheet_no from Finance_t_Voucher").Rows);
        }

        [Fact]
        public void A_refused_voucher_shows_the_server_errors()
        {
            // The server knows only book 001, so book 999 makes it refuse the voucher.
            app = new AppHost(KeeIni("金蝶云星空", "999"));
            app.Start();
            app.Convert("PA");
            string errors = null;
            // The error dialog's text is captured, then the dialog is closed so that Click can
            // return.
            app.Click("btn__createfile", f => { errors = Ui.Field<TextBox>(f, "txt_error").Text; f.Close(); });
            Assert.Contains("账簿[999]不存在", errors);
            Assert.Empty(sql.Query("select number from kee_voucher", "kingdee").Rows);
        }
    }
}
