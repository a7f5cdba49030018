/*
 * Runs the full program with an Excel-template exporter chosen by InterfaceType and
 * InterfaceFileType=.XLS, converts the 2026-12-01 sample sheets, and reads the one .xls left in
 * ACDATA back with NPOI. The checks cover whether the voucher values land in the template's sheet
 * below its caption rows, and whether each caption names the value in its column. They also follow
 * how NextVoucherNum in MideVel.ini moves after an export. Further cases show the export still
 * finishes when an account was removed after conversion, or when the T+ template file is missing.
 */
using System;
using System.IO;
using System.Linq;
using midevel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace MideVel.Tests
{
    /// <summary>The exporters that fill an Excel template, through the Excel stand-in of stubs/.</summary>
    public class ExcelTemplateTests
    {
        /// <summary>
        /// headerRows counts the caption rows above the data. advancesNumber says whether writing
        /// the one PA voucher raises NextVoucherNum from 1 to 2.
        /// </summary>
        [Theory]
        [InlineData("金蝶云专业版V16.0", "page1", 1, false)]
        [InlineData("金蝶EAS 8.2.0", "凭证", 1, false)]
        [InlineData("金蝶K3Cloud_V6.0使用", "凭证#单据头(FBillHead)", 2, true)]
        [InlineData("金蝶K3_V15.0", "page1", 1, false)]
        [InlineData("用友畅捷通T+12.1", "凭证导入导出", 1, true)]
        [InlineData("用友畅捷通T+15.0", "凭证导入导出", 1, true)]
        public void Converted_voucher_fills_the_template(string financeType, string sheetName, int headerRows, bool advancesNumber)
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), financeType, "InterfaceFileType=.XLS\r\n")))
            {
                app.Start();
                app.Convert("PA");
                var msgs = app.Click("btn__createfile");
                Assert.Contains(msgs, m => m.Contains("成功"));
                var file = Directory.GetFiles(Path.Combine(app.Dir, "ACDATA"), "*.xls").Single();
                using (var fs = File.OpenRead(file))
                {
                    var sheet = new HSSFWorkbook(fs).GetSheet(sheetName);
                    // The range covers rows headerRows through LastRowNum inclusive; with
                    // headerRows 2 and LastRowNum 5 that is rows 2 to 5. Null rows that were never
                    // created are dropped, and numeric cells are turned to text so that every cell
                    // can be searched.
                    var cells = Enumerable.Range(headerRows, sheet.LastRowNum - headerRows + 1).Select(sheet.GetRow).Where(r => r != null)
                        .SelectMany(r => r.Cells).Select(c => c.CellType == CellType.Numeric ? c.NumericCellValue.ToString() : c.StringCellValue).ToList();
                    Assert.Contains("1002", cells);
                    // Parsing through the program's StrToDecimal lets 500 match however the cell
                    // spells it, as a number or as text.
                    Assert.Contains(cells, c => Km_ConverHelper.StrToDecimal(c) == 500m);
                }
                // The ini is read again from disk, so the check sees what the exporter saved.
                Assert.Equal(advancesNumber ? "2" : "1", new MideVelIniFile(Path.Combine(app.Dir, "MideVel.ini")).ReadString("app_env", "NextVoucherNum", ""));
            }
        }

        /// <summary>The caption above a value the exporter writes names it (cloud professional: rate 1, second entry number 1; T+: the 部门 item of 主营业务收入).</summary>
        [Theory]
        [InlineData("金蝶云专业版V16.0", "page1", 31, "汇率", "1")]
        [InlineData("金蝶云专业版V16.0", "page1", 32, "分录序号", "1")]
        [InlineData("用友畅捷通T+12.1", "凭证导入导出", 28, "部门编码", "D01")]
        [InlineData("用友畅捷通T+15.0", "凭证导入导出", 27, "部门编码", "D01")]
        public void Template_captions_name_what_the_exporter_writes(string financeType, string sheetName, int column, string caption, string value)
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), financeType, "InterfaceFileType=.XLS\r\n")))
            {
                // Account 6001 gets project type 04, and POS department 01 maps to finance item
                // D01, so the revenue entries carry the department code D01.
                sql.Query("insert into Finance_t_Sub_Pro (Subject_ID, ProType_Id, Sequence) values ('6001', '04', 1); insert into Finance_t_Project (jxc_id, jxc_name, project_type, project_id) values ('01', '生鲜部', '04', 'D01')");
                app.Start();
                app.Convert("ItemSale");
                app.Click("btn__createfile");
                using (var fs = File.OpenRead(Directory.GetFiles(Path.Combine(app.Dir, "ACDATA"), "*.xls").Single()))
                {
                    var sheet = new HSSFWorkbook(fs).GetSheet(sheetName);
                    // column is 1-based and GetCell is 0-based, so column 31 reads cell 30 of the
                    // caption row 0.
                    Assert.Equal(caption, sheet.GetRow(0).GetCell(column - 1).StringCellValue);
                    // Rows 1 through LastRowNum are searched below the caption row;
                    // Convert.ToString turns each cell into its text.
                    Assert.Contains(value, Enumerable.Range(1, sheet.LastRowNum).Select(r => Convert.ToString(sheet.GetRow(r).GetCell(column - 1))));
                }
            }
        }

        [Fact]
        public void K3Cloud_gives_each_voucher_its_own_number_and_counts_them_all()
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), "金蝶K3Cloud_V6.0使用", "InterfaceFileType=.XLS\r\n")))
            {
                app.Start();
                app.Convert("JH");
                Assert.Contains(app.Click("btn__createfile"), m => m.Contains("成功"));
                using (var fs = File.OpenRead(Directory.GetFiles(Path.Combine(app.Dir, "ACDATA"), "*.xls").Single()))
                {
                    var sheet = new HSSFWorkbook(fs).GetSheet("凭证#单据头(FBillHead)");
                    // Range(2, LastRowNum - 1) yields rows 2 through LastRowNum. Rows whose first
                    // cell is empty are left out, so only numbered rows are compared, and the JH
                    // sheets give two of them.
                    var keys = Enumerable.Range(2, sheet.LastRowNum - 1).Select(r => Convert.ToString(sheet.GetRow(r).GetCell(0))).Where(k => k != "");
                    Assert.Equal(new[] { "000001", "000002" }, keys);
                }
                // Starting from 1, two vouchers move the next number to 3.
                Assert.Equal("3", new MideVelIniFile(Path.Combine(app.Dir, "MideVel.ini")).ReadString("app_env", "NextVoucherNum", ""));
            }
        }

        [Theory]
        [InlineData("金蝶K3_V15.0", ".XLS")]
        [InlineData("金蝶云专业版V16.0", ".XLS")]
        [InlineData("用友畅捷通T+12.1", ".XLS")]
        [InlineData("用友畅捷通T+15.0", ".XLS")]
        [InlineData("金蝶KIS旗舰版", ".TXT")]
        public void An_account_gone_from_the_settings_still_exports(string financeType, string fileType)
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), financeType, "InterfaceFileType=" + fileType + "\r\n")))
            {
                app.Start();
                app.Convert("PA");
                // Account 1002 is deleted after conversion but before export, so the voucher line
                // names an account that Finance_t_Subject no longer holds.
                sql.Query("delete from Finance_t_Subject where subject_id = '1002'");
                Assert.Contains(app.Click("btn__createfile"), m => m.Contains("接口文件生成成功"));
            }
        }

        [Fact]
        public void Tplus_without_its_template_still_exports_the_voucher_table()
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), "用友畅捷通T+12.1", "InterfaceFileType=.XLS\r\n")))
            {
                // The template is deleted before the window opens. The export then reports that
                // writing the template failed, yet still leaves the .XLS voucher table and still
                // advances the number to 2.
                File.Delete(Path.Combine(app.Dir, "凭证导入导出.xls"));
                app.Start();
                app.Convert("PA");
                Assert.Contains(app.Click("btn__createfile"), m => m.Contains("凭证信息写入模版失败"));
                Assert.Single(Directory.GetFiles(Path.Combine(app.Dir, "ACDATA")), f => f.EndsWith(".XLS", StringComparison.OrdinalIgnoreCase));
                Assert.Equal("2", new MideVelIniFile(Path.Combine(app.Dir, "MideVel.ini")).ReadString("app_env", "NextVoucherNum", ""));
            }
        }
    }
}
