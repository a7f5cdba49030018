/*
 * Tests the timed and automatic conversion on a StandIn server with a K3 V10.x ini set to
 * AutoTimer 00:00 and AutoDay 1. xUnit builds a new instance per test, so each test gets its own
 * server and started window. Pump waits by pumping messages until a condition holds. Timer-driven
 * tests shorten timer1's interval so it fires at once, and read progress from MideVel.ini, the
 * Finance_Log files and the Finance_t_Connect table.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using midevel;
using Xunit;

namespace MideVel.Tests
{
    /// <summary>自动定时转凭证 and 自动转凭证 on the SQL Server stand-in.</summary>
    public class TimerTests : IDisposable
    {
        readonly StandIn sql = new StandIn();
        readonly AppHost app;

        public TimerTests()
        {
            app = new AppHost(AppHost.Ini(sql.Port.ToString(), "金蝶K3 V10.x", "AutoTimer=00:00\r\nAutoDay=1\r\nInterfaceFileType=.TXT\r\n"));
            app.Start();
        }

        public void Dispose()
        {
            app.Dispose();
            sql.Dispose();
        }

        void Pump(Func<bool> until)
        {
            // The condition is polled in 50 ms pumps for at most 60 seconds. On timeout it returns
            // silently, and the assertions that follow report the failure.
            var end = DateTime.Now.AddSeconds(60);
            while (!until() && DateTime.Now < end) AppHost.Pump(50);
        }

        [Fact]
        public void Timed_run_converts_the_covered_day_once_without_message_boxes_and_restarts_after_a_stop()
        {
            // AutoDay 1 covers the day before yesterday: move the sample sheets there.
            var covered = DateTime.Today.AddDays(-2);
            // With AutoDay 1 the covered day is two days before today, so the sample sheets get
            // this date.
            string day = covered.ToString("yyyy-MM-dd");
            foreach (var table in new[] { "pos_sheet_master", "pos_sale", "pos_payflow" })
                sql.Query("update " + table + " set oper_date = '" + day + " 10:00:00'");
            var ini = Path.Combine(app.Dir, "MideVel.ini");
            string timerexec = "";
            // Counts, across all log files read as GB2312, the lines that mark the ItemSale upload
            // for the covered day.
            Func<int> passes = () => Directory.GetFiles(Path.Combine(app.Dir, "Finance_Log")).SelectMany(f => File.ReadAllLines(f, System.Text.Encoding.GetEncoding("GB2312")))
                .Count(l => l.Contains(day + "[ItemSale]上传云！"));
            var msgs = Ui.Run(() =>
            {
                app.Get<Button>("btn_auto").PerformClick();
                // The interval is cut to 100 ms so the first tick comes at once. The loop then
                // waits until MideVel.ini records a non-empty timerexec.
                app.Get<Timer>("timer1").Interval = 100;
                Pump(() => (timerexec = new MideVelIniFile(ini).ReadString("app_env", "timerexec", "")) != "");
                // Later ticks of the same day do nothing.
                AppHost.Pump(1500);
                // The 1.5 s pump lets repeated ticks run. The interval is then restored so no more
                // ticks come before the assertions.
                app.Get<Timer>("timer1").Interval = 60000;
            });
            Assert.Empty(msgs);
            Assert.Equal("停止定时转凭证", app.Get<Button>("btn_auto").Text);
            // The period box must show the covered day's month.
            Assert.Equal(covered.Month, app.Get<NumericUpDown>("nud_fperiod").Value);
            var converted = sql.Query("select sheet_no from Finance_t_Voucher order by sheet_no").Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]);
            // The PS sheet number is PS01 followed by the covered date without dashes, for example
            // PS0120261212 for 2026-12-12.
            Assert.Equal(new[] { "JH202612010001", "JH202612010002", "PA202612010001", "PS01" + day.Replace("-", ""), "SO202612010001" }, converted);
            // A file of its own for each converted sheet type, with that type's voucher lines.
            var files = Directory.GetFiles(Path.Combine(app.Dir, "ACDATA")).Select(f =>
            {
                var lines = File.ReadAllLines(f, System.Text.Encoding.Default);
                int acct = Array.IndexOf(lines[0].Split('\t'), "facctid");
                return string.Join(" ", lines.Skip(1).Select(l => l.Split('\t')[acct].Trim()).Distinct().OrderBy(a => a, StringComparer.Ordinal));
            }).OrderBy(s => s, StringComparer.Ordinal);
            Assert.Equal(new[] { "1001 222102 6001", "1002 2202", "1122 222102 6001", "1405 2202 222101" }, files);
            // One logged pass and an unchanged timerexec show that the extra ticks converted
            // nothing more.
            Assert.Equal(1, passes());
            Assert.Equal(timerexec, new MideVelIniFile(ini).ReadString("app_env", "timerexec", ""));
            Assert.Single(sql.Query("select host_name from Finance_t_Connect").Rows);

            // Stopping must remove this program's Finance_t_Connect row, and starting again must
            // add it back. The final click stops the timer before Dispose.
            Ui.Run(() => app.Get<Button>("btn_auto").PerformClick());
            Assert.Equal("自动定时转凭证", app.Get<Button>("btn_auto").Text);
            Assert.Empty(sql.Query("select host_name from Finance_t_Connect").Rows);
            Ui.Run(() => app.Get<Button>("btn_auto").PerformClick());
            Assert.Equal("停止定时转凭证", app.Get<Button>("btn_auto").Text);
            Assert.Single(sql.Query("select host_name from Finance_t_Connect").Rows);
            Ui.Run(() => app.Get<Button>("btn_auto").PerformClick());
        }

        [Fact]
        public void A_second_program_on_the_same_database_is_refused()
        {
            // A connection row from another host must make the start refuse, with a message naming
            // OTHERPC, and leave the button text unchanged.
            sql.Query("insert into Finance_t_Connect(host_name, login_time) values ('OTHERPC', '2026-12-14 08:00:00')");
            var msgs = Ui.Run(() => app.Get<Button>("btn_auto").PerformClick());
            Assert.Contains(msgs, m => m.Contains("OTHERPC"));
            Assert.Equal("自动定时转凭证", app.Get<Button>("btn_auto").Text);
        }

        [Fact]
        public void Ticking_auto_convert_makes_the_query_convert_at_once()
        {
            // Ticking the box must set the static AutoTran to YES. It is unticked again at the
            // end.
            app.Get<CheckBox>("checkBox_auto").Checked = true;
            Assert.Equal("YES", MideVelParm.AutoTran);
            app.Choose("JH");
            app.Get<CheckBox>("cbx_all").Checked = true;
            app.Click("btn_select");
            // Conversion runs after the query, so the test waits until the grid has rows and the
            // close button is enabled again.
            Pump(() => app.Get<DataGridView>("dgv_export").Rows.Count > 0 && app.Get<Button>("btn_close").Enabled);
            Assert.Contains(app.Get<DataGridView>("dgv_export").Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["facctid"].Value == "2202");
            app.Get<CheckBox>("checkBox_auto").Checked = false;
        }
    }
}
