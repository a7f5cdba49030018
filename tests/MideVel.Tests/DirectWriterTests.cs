using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace MideVel.Tests
{
    public class DirectWriterTests
    {
        [Fact]
        public void YongYou_U8_writes_its_text_layout_from_the_converted_voucher()
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), "用友U8")))
            {
                app.Start();
                app.Convert("PA");
                app.Click("btn__createfile");
                // Single fails the test if the export left no file, or more than one, in ACDATA.
                var file = Directory.GetFiles(Path.Combine(app.Dir, "ACDATA")).Single();
                var lines = File.ReadAllLines(file, Encoding.Default);
                Assert.StartsWith("\"凭证输出\",\"V800\"", lines[0]);
                // The 付 voucher numbered 0001 must carry account 1002 and the sheet's 500.00.
                Assert.Contains(lines, l => l.StartsWith("\"2026-12-01\",\"付\",\"0001\"") && l.Contains("\"1002\"") && l.Contains(",500.00,"));
                // One Finance_t_Voucher row for the sheet is the mark the sheet queries use to
                // leave converted sheets out.
                Assert.Single(sql.Query("select sheet_no from Finance_t_Voucher where sheet_no = 'PA202612010001'").Rows);
            }
        }

        /// <summary>
        /// The finance port is a string so that a test can point the connection at a port nothing
        /// listens on.
        /// </summary>
        static string YongYouIni(int sqlPort, string financePort)
        {
            return AppHost.Ini(sqlPort.ToString(), "用友V8", "Conect_Yongy=YES\r\nSeverName_Yongy=127.0.0.1\r\nPort_Yongy=" + financePort
                + "\r\nDatabase_Yongy=ufdata\r\nUid_Yongy=YOUR_DB_USER\r\nPassWord_Yongy=YOUR_DB_PASSWORD\r\n");
        }

        [Fact]
        public void YongYou_V8_writes_the_voucher_lines_into_GL_accvouch()
        {
            using (var sql = new StandIn(" --init \"ufdata=" + Path.Combine(StandIn.Root, "stubs", "SqlServerStandIn", "yongyou.sql") + "\""))
            using (var app = new AppHost(YongYouIni(sql.Port, sql.Port.ToString())))
            {
                app.Start();
                app.Convert("PA");
                Assert.Contains("接口成功保存到数据库！", app.Click("btn__createfile"));
                var rows = sql.Query("select iperiod,csign,ino_id,inid,dbill_date,cdigest,ccode,md,mc from GL_accvouch order by inid", "ufdata");
                Assert.Equal(2, rows.Rows.Count);
                // The first row is the debit line: period 12, voucher 1 of type 付, entry 1, with a
                // digest joining the sheet name, the sheet number and entry 01, and 500 debited to
                // 2202. The numbers come back as long and double.
                Assert.Equal(new object[] { 12L, "付", 1L, 1L, "2026-12-01", "供应商付款单--PA202612010001--01", "2202", 500.0, 0.0 }, rows.Rows[0].ItemArray);
                // Skip(6) compares only account, debit and credit; 500 credited to 1002 balances
                // the first row.
                Assert.Equal(new object[] { "1002", 0.0, 500.0 }, rows.Rows[1].ItemArray.Skip(6).ToArray());
                Assert.Single(sql.Query("select sheet_no from Finance_t_Voucher").Rows);
            }
        }

        /// <summary>
        /// Port 1 has no listener, so the query fails; a blank database name gives the
        /// incomplete-settings message instead.
        /// </summary>
        [Theory]
        [InlineData("1", "Database_Yongy=ufdata", "接口文件生成失败！查询数据异常")]
        [InlineData(null, "Database_Yongy=", "接口文件生成失败！用友数据库连接设置不完整")]
        public void YongYou_V8_without_a_finance_connection_shows_why_and_writes_nothing(string financePort, string database, string message)
        {
            using (var sql = new StandIn(" --init \"ufdata=" + Path.Combine(StandIn.Root, "stubs", "SqlServerStandIn", "yongyou.sql") + "\""))
            using (var app = new AppHost(YongYouIni(sql.Port, financePort ?? sql.Port.ToString()).Replace("Database_Yongy=ufdata", database)))
            {
                app.Start();
                app.Convert("PA");
                // StartsWith allows more text after the reason in the message box.
                Assert.Contains(app.Click("btn__createfile"), m => m.StartsWith(message));
                Assert.Empty(sql.Query("select ccode from GL_accvouch", "ufdata").Rows);
            }
        }
    }
}
