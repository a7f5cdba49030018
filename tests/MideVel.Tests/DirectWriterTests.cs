using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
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
                var day = new DateTime(2026, 12, 1);
                app.Get<DateTimePicker>("dtp_from").Value = day;
                app.Get<DateTimePicker>("dtp_to").Value = day;
                app.Get<DateTimePicker>("dateTimePicker3").Value = day;
                app.Get<ComboBox>("cbx_sheet").SelectedValue = "PA";
                app.Get<CheckBox>("cbx_all").Checked = true;
                Ui.Run(() =>
                {
                    app.Get<Button>("btn_select").PerformClick();
                    app.Get<Button>("btn__tran").PerformClick();
                    var end = DateTime.Now.AddSeconds(30);
                    do AppHost.Pump(100); while (!app.Get<Button>("btn_close").Enabled && DateTime.Now < end);
                    app.Get<Button>("btn__createfile").PerformClick();
                });
                var file = Directory.GetFiles(Path.Combine(app.Dir, "ACDATA")).Single();
                var lines = File.ReadAllLines(file, Encoding.Default);
                Assert.StartsWith("\"凭证输出\",\"V800\"", lines[0]);
                Assert.Contains(lines, l => l.StartsWith("\"2026-12-01\",\"付\",\"0001\"") && l.Contains("\"1002\"") && l.Contains(",500.00,"));
                Assert.Single(sql.Query("select sheet_no from Finance_t_Voucher where sheet_no = 'PA202612010001'").Rows);
            }
        }
    }
}
