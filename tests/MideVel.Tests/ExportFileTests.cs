/*
 * Drives the K3 V10.x exporter directly, without the main window. The constructor points the
 * static MideVelParm output settings at a temporary folder, and VoucherGrid builds a balanced
 * three-line voucher grid. Export sets the file type, runs the exporter under Ui.Run to collect
 * its message boxes, and returns the expected file path. Each Fact reads that file back in its own
 * format. xUnit creates a new instance for each test, so the folder and the static settings are
 * set again before every test.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using midevel;
using midevel.GalreBex;
using NPOI.HSSF.UserModel;
using Xunit;

namespace MideVel.Tests
{
    public class ExportFileTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "midevel_export_" + Guid.NewGuid().ToString("N"));

        public ExportFileTests()
        {
            Directory.CreateDirectory(dir);
            MideVelParm.InterfaceType = "金蝶K3 V10.x";
            // The exporter is expected to write to FilePath + FileName + FileType, which Export
            // rebuilds as the folder's voucher plus the extension, so the path needs its trailing
            // backslash.
            MideVelParm.FilePath = dir + "\\";
            MideVelParm.FileName = "voucher";
        }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>The main window's voucher grid: designer columns, then the exporter's own.</summary>
        static DataGridView VoucherGrid(MideVel_Class finance)
        {
            var dgv = new DataGridView { AllowUserToAddRows = false };
            foreach (var c in new[] { "flow_no", "fperiod", "fgroup", "fnum", "fexp", "facctid", "fdebit", "fcredit", "project_type" })
                dgv.Columns.Add(c, c);
            // CreateGridView adds the columns that AddLine fills but the list above lacks, such as
            // fdate, fentryid and fprepare.
            finance.CreateGridView(ref dgv);
            // A debit of 113.00 equals the credits 100.00 + 13.00, so the voucher balances.
            AddLine(dgv, "1", "现金销售收入", "1001", "113.00", "0");
            AddLine(dgv, "2", "主营业务收入", "6001", "0", "100.00");
            AddLine(dgv, "3", "应交税费", "222101", "0", "13.00");
            dgv.Rows.Add();   // the 合计 row, left out of the export
            return dgv;
        }

        static void AddLine(DataGridView dgv, string flow, string exp, string acct, string debit, string credit)
        {
            int r = dgv.Rows.Add();
            var cells = dgv.Rows[r].Cells;
            cells["flow_no"].Value = flow; cells["fdate"].Value = "2026-12-01"; cells["ftransdate"].Value = "2026-12-01";
            cells["fperiod"].Value = "12"; cells["fgroup"].Value = "记"; cells["fnum"].Value = "7"; cells["fentryid"].Value = flow;
            cells["fexp"].Value = exp; cells["facctid"].Value = acct; cells["fdebit"].Value = debit; cells["fcredit"].Value = credit;
            cells["fprepare"].Value = "管理员";
        }

        string Export(string fileType)
        {
            MideVelParm.FileType = fileType;
            var finance = new KingK3_v10x();
            // The grid is built inside Ui.Run as well, so its controls are created on the same
            // thread as the exporter's message boxes.
            var msgs = Ui.Run(() => finance.Export(VoucherGrid(finance)));
            Assert.Contains(msgs, m => m.Contains("接口文件生成成功"));
            return Path.Combine(dir, "voucher" + fileType);
        }

        [Fact]
        public void Dbf_export_writes_dbase3_records_that_read_back()
        {
            byte[] b = File.ReadAllBytes(Export(".DBF"));
            // In a dBase III header, byte 0 is 0x03, bytes 4-7 hold the record count, 8-9 the
            // header length and 10-11 the record length.
            Assert.Equal(0x03, b[0]);
            int records = BitConverter.ToInt32(b, 4), headerLen = BitConverter.ToInt16(b, 8), recLen = BitConverter.ToInt16(b, 10);
            Assert.Equal(3, records);
            // The 0x1A end marker must sit right after the last record, which proves the count and
            // lengths agree with the data.
            Assert.Equal(0x1A, b[headerLen + records * recLen]);
            // field descriptors: name, type, length; find FEXP and FDEBIT and read row 1
            int pos = 1, expAt = -1, expLen = 0, debitAt = -1, debitLen = 0, dateAt = -1;
            // Descriptors are 32 bytes each from offset 32 until the 0x0D terminator: an 11-byte
            // name, the type at +11, the length at +16 and the decimal count at +17.
            for (int f = 32; b[f] != 0x0D; f += 32)
            {
                string name = Encoding.ASCII.GetString(b, f, 11).TrimEnd('\0');
                int len = b[f + 16];
                if (name == "FEXP") { expAt = pos; expLen = len; Assert.Equal('C', (char)b[f + 11]); }
                if (name == "FDEBIT") { debitAt = pos; debitLen = len; Assert.Equal('N', (char)b[f + 11]); Assert.Equal(2, b[f + 17]); }
                if (name == "FDATE") { dateAt = pos; Assert.Equal('D', (char)b[f + 11]); }
                pos += len;
            }
            // The field lengths plus the flag byte must add up to the record length.
            Assert.Equal(recLen, pos);
            int row0 = headerLen;
            // Text and numbers are padded to their field width, hence Trim. A D field holds
            // yyyyMMdd.
            Assert.Equal("现金销售收入", Encoding.Default.GetString(b, row0 + expAt, expLen).Trim());
            Assert.Equal("113.00", Encoding.ASCII.GetString(b, row0 + debitAt, debitLen).Trim());
            Assert.Equal("20261201", Encoding.ASCII.GetString(b, row0 + dateAt, 8));
        }

        [Fact]
        public void Txt_export_is_tab_separated_with_a_header_line()
        {
            // Four pieces mean the header and three lines with no trailing line break, since the
            // blank 合计 row is not written. lines[2] is the second voucher line, which credits
            // 100.00.
            var lines = File.ReadAllText(Export(".TXT"), Encoding.Default).Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal(4, lines.Length);
            var head = lines[0].Split('\t');
            var row = lines[2].Split('\t');
            Assert.Equal("主营业务收入", row[Array.IndexOf(head, "fexp")].Trim());
            Assert.Equal("100.00", row[Array.IndexOf(head, "fcredit")].Trim());
        }

        [Fact]
        public void Xls_export_holds_the_header_and_the_voucher_lines()
        {
            using (var fs = File.OpenRead(Export(".XLS")))
            {
                var sheet = new HSSFWorkbook(fs).GetSheet("导出数据");
                var head = sheet.GetRow(0);
                int acct = -1;
                for (int i = 0; i < head.LastCellNum; i++) if (head.GetCell(i).StringCellValue == "facctid") acct = i;
                // LastRowNum is 0-based, so 3 means the header plus three lines, and row 3 is the
                // 222101 line.
                Assert.Equal(3, sheet.LastRowNum);
                Assert.Equal("222101", sheet.GetRow(3).GetCell(acct).StringCellValue);
            }
        }

        [Fact]
        public void Csv_export_is_gb2312_with_tab_marked_values()
        {
            var lines = File.ReadAllLines(Export(".CSV"), Encoding.GetEncoding("GB2312"));
            Assert.Equal(4, lines.Length);
            var head = lines[0].Split(',');
            // Split keeps the leading tab the exporter puts before the value, so the tab is part
            // of the expected text.
            Assert.Equal("\t现金销售收入", lines[1].Split(',')[Array.IndexOf(head, "fexp")]);
        }
    }
}
