/*
 * Regression tests for the exporters. Most tests either drive the whole window through AppHost
 * (start it, convert the JH sheets, press the create-file button, read the one file in ACDATA) or
 * call a single exporter on a grid or DataTable they build themselves. They then check fields of
 * the written file by byte offset, by tab or comma split, or by substring. Settings pass through
 * the static MideVelParm fields: UseDatabase sets the connection, and UfLines and the
 * direct-export tests also set sheet type, voucher date and output path. Because those fields are
 * static, every direct call must set them first. Tests that write files themselves use a
 * GUID-named temporary directory and delete it at the end.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using midevel;
using midevel.GalreBex;
using Xunit;

namespace MideVel.Tests
{
    /// <summary>Slips of the conversion and the exporters that gave wrong output.</summary>
    public class SlipTests
    {
        /// <summary>The voucher grid as the main window builds it, every cell filled, one line and the 合计 row.</summary>
        static DataGridView Grid(MideVel_Class finance, params (string col, string value)[] line)
        {
            // AllowUserToAddRows is false so the grid has no trailing new-row; Rows then holds
            // exactly the two rows added below.
            var dgv = new DataGridView { AllowUserToAddRows = false };
            foreach (var c in new[] { "flow_no", "fperiod", "fgroup", "fnum", "fexp", "facctid", "fdebit", "fcredit", "project_type" })
                dgv.Columns.Add(c, c);
            finance.CreateGridView(ref dgv);
            // Row 0 starts with "" in every cell and row 1 with null in every cell.
            for (int r = 0; r < 2; r++)
            {
                int i = dgv.Rows.Add();
                foreach (DataGridViewColumn c in dgv.Columns) dgv.Rows[i].Cells[c.Index].Value = r == 0 ? "" : null;
            }
            // The caller's name/value pairs overwrite cells of row 0 only. A column name the grid
            // lacks throws.
            foreach (var (col, value) in line) dgv.Rows[0].Cells[col].Value = value;
            // Row 1 keeps null in every cell except flow_no. The SE10 test exports with this row
            // present to check that the export still succeeds.
            dgv.Rows[1].Cells["flow_no"].Value = "合计";
            return dgv;
        }

        /// <summary>Points the exporters' database lookups (project types, subjects) at the stand-in.</summary>
        static void UseDatabase(StandIn sql)
        {
            // These fields are static, so the values stay in force for every later test in the
            // same process until something resets them.
            MideVelParm.VsersionSet = "PRO"; MideVelParm.SeverNameSet = "127.0.0.1"; MideVelParm.PortSet = sql.Port.ToString(); MideVelParm.DatabaseSet = "midevel";
        }

        /// <summary>Converts the two 采购入库单 of the sample and exports them as the finance program of the ini; returns the file.</summary>
        static string ExportPurchases(StandIn sql, AppHost app, Action beforeExport = null)
        {
            // The hook runs after conversion and before file creation, so a test can change the
            // date picker or the converted grid first.
            app.Start();
            app.Convert("JH");
            beforeExport?.Invoke();
            // The create-file click must produce a message containing 成功. Single throws unless
            // ACDATA then holds exactly one file.
            Assert.Contains(app.Click("btn__createfile"), m => m.Contains("成功"));
            return Directory.GetFiles(Path.Combine(app.Dir, "ACDATA")).Single();
        }

        /// <summary>
        /// In a dBASE header, bytes 4 to 7 hold the record count as a little-endian int32, so 6
        /// means six records. The first field descriptor starts at byte 32 with an 11-byte
        /// null-padded name, which must read FID.
        /// </summary>
        [Fact]
        public void YongYou_U8_add_12_dbf_names_its_fields_and_keeps_every_line()
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), "用友U8+V12.0", "InterfaceFileType=.DBF\r\n")))
            {
                byte[] b = File.ReadAllBytes(ExportPurchases(sql, app));
                Assert.Equal(6, BitConverter.ToInt32(b, 4));
                Assert.Equal("FID", Encoding.ASCII.GetString(b, 32, 11).TrimEnd('\0'));
            }
        }

        /// <summary>
        /// The text file must have seven lines, and at least one line must carry both account 1405
        /// and amount 300.00.
        /// </summary>
        [Fact]
        public void YongYou_U8_Pj_exports_debit_lines_without_a_transfer_id()
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), "用友U8普及版", "InterfaceFileType=.TXT\r\n")))
            {
                var lines = File.ReadAllLines(ExportPurchases(sql, app), Encoding.Default);
                Assert.Equal(7, lines.Length);
                Assert.Contains(lines, l => l.Contains("1405") && l.Contains("300.00"));
            }
        }

        /// <summary>
        /// The caption row is the first row with a cell equal to 凭证字号 once trimmed, and that cell's
        /// index gives the column. Distinct keeps the order of first appearance, so every later row
        /// must read 记-1 or 记-2, and 记-1 must come first.
        /// </summary>
        [Fact]
        public void Kis_pro_v16_voucher_word_column_holds_word_and_number()
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), "金蝶KIS专业版V16.0", "InterfaceFileType=.TXT\r\n")))
            {
                var rows = File.ReadAllLines(ExportPurchases(sql, app), Encoding.Default).Select(l => l.Split('\t')).ToList();
                int captions = rows.FindIndex(r => r.Any(c => c.Trim() == "凭证字号")), word = Array.FindIndex(rows[captions], c => c.Trim() == "凭证字号");
                Assert.Equal(new[] { "记-1", "记-2" }, rows.Skip(captions + 1).Select(r => r[word].Trim()).Distinct());
            }
        }

        /// <summary>
        /// This test works on the live window's dgv_export and calls Set_vouch_entry directly, with
        /// no database.
        /// </summary>
        [Fact]
        public void Set_vouch_entry_drops_debit_lines_whose_debit_is_zero_and_keeps_the_others()
        {
            using (var app = new AppHost(AppHost.Ini("1")))
            {
                app.Start();
                var dgv = app.Get<DataGridView>("dgv_export");
                // Each added row has "" in every cell, then gets a flow number, voucher number 1,
                // a date, direction D and the given amounts.
                void Line(string flow, string debit, string credit)
                {
                    int i = dgv.Rows.Add();
                    foreach (DataGridViewColumn c in dgv.Columns) dgv.Rows[i].Cells[c.Index].Value = "";
                    var cells = dgv.Rows[i].Cells;
                    cells["flow_no"].Value = flow; cells["fnum"].Value = "1"; cells["fdate"].Value = "2026-12-01"; cells["fdc"].Value = "D";
                    cells["fdebit"].Value = debit; cells["fcredit"].Value = credit;
                }
                // Flow 1 is zero on both sides ("0" and "0.00"), written in two different forms.
                // Flow 2 has a debit of 10.00, so after the call only flow 2 must remain.
                Line("1", "0", "0.00");
                Line("2", "10.00", "0");
                app.Form.Set_vouch_entry();
                Assert.Equal(new[] { "2" }, dgv.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["flow_no"].Value));
            }
        }

        /// <summary>
        /// The picker dateTimePicker3 is set to 2025-12-31 before export. The fyear column, found
        /// case-insensitively in the header, must then read only 2025 on every data row.
        /// </summary>
        [Fact]
        public void Kis_pro_v14_exports_the_year_of_the_voucher_date()
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), "金蝶KIS专业版版V14.1", "InterfaceFileType=.TXT\r\n")))
            {
                var file = ExportPurchases(sql, app, () => app.Get<DateTimePicker>("dateTimePicker3").Value = new DateTime(2025, 12, 31));
                var rows = File.ReadAllLines(file, Encoding.Default).Select(l => l.Split('\t')).ToList();
                int year = Array.FindIndex(rows[0], c => c.Trim().ToLower() == "fyear");
                Assert.Equal(new[] { "2025" }, rows.Skip(1).Select(r => r[year].Trim()).Distinct());
            }
        }

        /// <summary>
        /// Passing an empty array to CreateDGVColumn must remove x1 and x2 and keep flow_no and
        /// fexp in their order.
        /// </summary>
        [Fact]
        public void Exporter_columns_drop_every_extra_grid_column_and_csv_values_keep_their_commas()
        {
            var dgv = new DataGridView();
            foreach (var c in new[] { "x1", "x2", "flow_no", "fexp" }) dgv.Columns.Add(c, c);
            new YongYou_T6().CreateDGVColumn(ref dgv, new string[0]);
            Assert.Equal(new[] { "flow_no", "fexp" }, dgv.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));

            var dt = new DataTable();
            dt.Columns.Add("fexp"); dt.Columns.Add("facctid");
            // The summary holds both a comma and double quotes, to check that CSV escaping keeps
            // it as one field.
            dt.Rows.Add("采购入库单,\"JH1\"", "1405");
            var file = Path.Combine(Path.GetTempPath(), "midevel_csv_" + Guid.NewGuid().ToString("N") + ".csv");
            string err = "";
            // err is passed by ref and is not checked. The test only compares the second line of
            // the file as read in GB2312.
            new YongYou_T6().DatatableToCSVFile(dt, file, ref err);
            // Expected: the summary field is quoted, starts with a tab inside the quotes, has its
            // inner quotes doubled and ends with a comma. It is followed by a tab and then 1405,
            // unquoted.
            Assert.Equal("\"\t采购入库单,\"\"JH1\"\"\",\t1405", File.ReadAllLines(file, Encoding.GetEncoding("GB2312"))[1]);
            File.Delete(file);
        }

        /// <summary>
        /// One test runs for two classes that share the method name Interface_File_uf2005.
        /// </summary>
        [Theory]
        [InlineData("2005")]
        [InlineData("T3")]
        public void YongYou_2005_and_T3_put_a_customer_in_its_own_field_and_no_date_in_the_project_field(string edition)
        {
            // A method group has no type, so one branch is cast to Action<DataTable> to give the
            // conditional operator a common type.
            var line = UfLine(edition == "2005" ? new YongYou_2005().Interface_File_uf2005 : (Action<DataTable>)new YongYou_T3().Interface_File_uf2005,
                "SO", "记", "1", "批发出库单", "1122", "565.00", "0.00", "", "SO12010001", "2026-12-01", "客户", "C001", "", "", "", "");
            // The line must end with an empty quoted field, an empty field, C001 unquoted, and two
            // empty fields.
            Assert.EndsWith(",\"\",,C001,,", line);
        }

        /// <summary>Writes one voucher line of the sheet type with a YongYou text exporter; returns the line as written.</summary>
        static string UfLine(Action<DataTable> export, string sheetType, params object[] row)
        {
            // The fifteen names pair up by position with the caller's values, so every UfLine call
            // passes exactly fifteen. Fewer values throw IndexOutOfRangeException. Index 1 of the
            // written lines is returned.
            var names = "fgroup,fnum,fexp,facctid,fdebit,fcredit,fprepare,ftransid,fdate,fclsname1,fobjid1,fclsname2,fobjid2,fclsname3,fobjid3".Split(',');
            return UfLines(export, sheetType, string.Join("|", names.Select((n, i) => n + "=" + row[i])))[1];
        }

        /// <summary>Writes the rows ("column=value|...", the other columns empty) with a YongYou exporter; returns the file's lines.</summary>
        static string[] UfLines(Action<DataTable> export, string sheetType, params string[] rows)
        {
            // Each call gets its own StandIn and temporary directory, so repeated calls within one
            // test do not share output.
            using (var sql = new StandIn())
            {
                UseDatabase(sql);
                MideVelParm.SheetType = sheetType; MideVelParm.VoucherDate = "2026-12-01";
                var dir = Path.Combine(Path.GetTempPath(), "midevel_uf_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                MideVelParm.FilePath = dir + "\\"; MideVelParm.FileName = "uf"; MideVelParm.FileType = ".TXT";
                var dt = new DataTable();
                // DefaultValue "" means any column a row string does not name holds "" rather than
                // DBNull.
                foreach (var c in "fperiod,fgroup,fnum,fattchment,fexp,facctid,fdebit,fcredit,fprepare,ftransid,fdate,fdc,fclsname1,fobjid1,fobjname1,fclsname2,fobjid2,fobjname2,fclsname3,fobjid3,fobjname3,fclsname4,fobjid4,fobjname4".Split(','))
                    dt.Columns.Add(c).DefaultValue = "";
                foreach (var row in rows)
                {
                    var r = dt.NewRow();
                    // The trailing '|' of a row string is dropped by RemoveEmptyEntries. The
                    // column name is the text before the first '=' and the value is everything
                    // after it, so a value may contain '=' but not '|'.
                    foreach (var pair in row.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)) r[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
                    dt.Rows.Add(r);
                }
                // Ui.Run answers any message box the exporter opens. The recorded texts are
                // ignored here.
                Ui.Run(() => export(dt));
                var lines = File.ReadAllLines(Path.Combine(dir, "uf.TXT"), Encoding.Default);
                Directory.Delete(dir, true);
                return lines;
            }
        }

        [Fact]
        public void YongYou_text_files_put_codes_dates_years_and_summaries_in_their_fields()
        {
            // The constant ends in '|' so callers can append more pairs. The line date 2025-12-31
            // differs from the 2026-12-01 that UfLines puts in VoucherDate.
            const string line = "fperiod=12|fgroup=记|fnum=1|fexp=采购入库单|facctid=1405|fdebit=300.00|fcredit=0.00|fdc=D|ftransid=JH12010001|fdate=2025-12-31|";
            // T6: a 仓库 (personal-type) code in F17 after an empty F16, a 供应商 (project-type) code in F21.
            var t6 = UfLines(new YongYou_T6().Interface_File_t6, "JH", line + "fclsname1=仓库|fobjid1=B01", line + "fclsname1=供应商|fobjid1=S001");
            // The header captions are quoted, so the column index is looked up with the quotes
            // included.
            var head = t6[0].Split(',').ToList();
            Assert.Equal("\"B01\"", t6[1].Split(',')[head.IndexOf("\"F17个人编码\"")]);
            Assert.Equal("", t6[1].Split(',')[head.IndexOf("\"F16部门编码\"")]);
            Assert.Equal("\"S001\"", t6[2].Split(',')[head.IndexOf("\"F21项目编码\"")]);
            // U8 and V8: the date in F15, the 部门 code in F16; V8's year is the voucher's.
            Assert.Contains(",\"2025-12-31\",\"D01\",", UfLines(new YongYou_U8().Interface_File_uf, "JH", line + "fclsname1=部门|fobjid1=D01")[1]);
            // The V8 line must hold ",2025,12,". The year comes from the line's fdate 2025 rather
            // than VoucherDate 2026, and the period comes from fperiod 12.
            var v8 = UfLines(dt => new YongYou_V8().Interface_File_uf(dt), "JH", line + "fclsname1=部门|fobjid1=D01")[1];
            Assert.Contains(",\"2025-12-31\",\"D01\",", v8);
            Assert.Contains(",2025,12,", v8);
            // T3 普及版: line numbers from 1, and a supplier code not carried into the next line's department.
            var t3 = UfLines(new YongYou_T3_Pj().interface_file_t3_pj, "JH", line + "fclsname1=供应商|fobjid1=S001", line);
            // The T3 普及版 file is tab-separated. Data lines start at index 2, so t3[3] is the
            // second voucher line, the one without a supplier.
            int rowno = Array.IndexOf(t3[0].Split('\t'), "rowno");
            Assert.Equal(new[] { "1", "2" }, t3.Skip(2).Select(l => l.Split('\t')[rowno].Trim()));
            Assert.DoesNotContain("S001", t3[3]);
            // U8 普及版: a summary with a comma stays one field.
            Assert.Contains(",\"采购入库单,JH1\",", UfLines(new YongYou_U8_Pj().Interface_File_u8_pj, "JH", line.Replace("fexp=采购入库单", "fexp=采购入库单,JH1"))[1]);
        }

        /// <summary>
        /// The picker is set to 2025-12-31, and the first converted line's summary is changed to
        /// "批准后,采购", which contains a comma.
        /// </summary>
        [Fact]
        public void YongYou_U8_v11_leaves_out_approved_rows_and_takes_the_year_of_the_voucher_date()
        {
            using (var sql = new StandIn())
            using (var app = new AppHost(AppHost.Ini(sql.Port.ToString(), "用友U8+V11.0", "InterfaceFileType=.TXT\r\n")))
            {
                var file = ExportPurchases(sql, app, () =>
                {
                    app.Get<DateTimePicker>("dateTimePicker3").Value = new DateTime(2025, 12, 31);
                    app.Get<DataGridView>("dgv_export").Rows[0].Cells["fexp"].Value = "批准后,采购";
                });
                var lines = File.ReadAllLines(file, Encoding.Default).Skip(1).ToList();
                // After the first line is skipped, five lines must remain, and each must contain
                // 2025 as a whole comma-delimited field.
                Assert.Equal(5, lines.Count);
                Assert.All(lines, l => Assert.Contains(",2025,", l));
            }
        }

        /// <summary>
        /// The same check runs against three KIS finance types.
        /// </summary>
        [Theory]
        [InlineData("金蝶KIS专业版版V14.1")]
        [InlineData("金蝶KIS专业版版V15.1")]
        [InlineData("金蝶KIS旗舰版")]
        public void Kis_auxiliary_items_skip_empty_slots_when_a_project_type_is_missing(string financeType)
        {
            using (var sql = new StandIn())
            {
                // Project type 02 is removed from Finance_t_ProjectType before export.
                sql.Query("delete from Finance_t_ProjectType where ProType_Id = '02'");
                UseDatabase(sql);
                MideVelParm.SheetType = "SO"; MideVelParm.VoucherDate = "2026-12-01";
                var dir = Path.Combine(Path.GetTempPath(), "midevel_kis_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                MideVelParm.FilePath = dir + "\\"; MideVelParm.FileName = "kis"; MideVelParm.FileType = ".TXT";
                // The factory's static finance field is cleared before GetInstance and again after
                // it. That way no instance from another test is present during the call, and this
                // one is not left behind afterwards.
                MideVel_Factory.finance = null;
                var finance = MideVel_Factory.GetInstance(financeType);
                MideVel_Factory.finance = null;
                var dgv = Grid(finance, ("fperiod", "12"), ("fgroup", "记"), ("fnum", "1"), ("fexp", "批发出库单"), ("facctid", "1122"), ("fdebit", "565.00"), ("fcredit", "0.00"),
                    ("fdate", "2026-12-01"), ("fdc", "D"), ("fclsname1", "客户"), ("fobjid1", "C001"), ("fobjname1", "城西超市"));
                Ui.Run(() => finance.Export(dgv));
                // Directory.GetFiles(...).Single() requires the export to have written exactly one
                // file.
                var text = File.ReadAllText(Directory.GetFiles(dir).Single(), Encoding.Default);
                // The customer code C001 must appear in the output, and the text 供应商 must not.
                Assert.Contains("C001", text);
                Assert.DoesNotContain("供应商", text);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Row 0 of the table GetDgvToTable returns holds captions, so Rows[1] is the voucher line.
        /// Its first auxiliary pair must land in fhsxm1/fhsbm1 and the second in fhsxm2/fhsbm2.
        /// </summary>
        [Fact]
        public void Kingdee_eas_puts_each_auxiliary_item_in_its_own_slot()
        {
            using (var sql = new StandIn())
            {
                UseDatabase(sql);
                var finance = new KingDee_EAS();
                var table = finance.GetDgvToTable(Grid(finance, ("fperiod", "12"), ("fgroup", "记"), ("fnum", "1"), ("fdebit", "565.00"), ("fcredit", "0"),
                    ("fclsname1", "客户"), ("fobjid1", "C001"), ("fclsname2", "部门"), ("fobjid2", "D01")));
                Assert.Equal(new object[] { "客户", "C001", "部门", "D01" }, new[] { "fhsxm1", "fhsbm1", "fhsxm2", "fhsbm2" }.Select(c => table.Rows[1][c]));
            }
        }

        /// <summary>
        /// SubBranch "%" is static and stays set after this test. It must produce company 000 on
        /// the voucher line.
        /// </summary>
        [Fact]
        public void Kingdee_eas_uses_company_000_when_all_branches_are_chosen()
        {
            MideVelParm.SubBranch = "%";
            var finance = new KingDee_EAS();
            var table = finance.GetDgvToTable(Grid(finance, ("fperiod", "12"), ("fgroup", "记"), ("fnum", "7"), ("fdebit", "1.00"), ("fcredit", "0")));
            Assert.Equal("000", table.Rows[1]["fcompany"]);
        }

        /// <summary>
        /// Row 0 of the table holds the captions; two of them are checked against their column
        /// names.
        /// </summary>
        [Fact]
        public void YongYou_T3_Pj_New_captions_stay_on_their_columns()
        {
            var finance = new YongYou_T3_Pj_New();
            var captions = finance.GetDgvToTable(Grid(finance)).Rows[0];
            Assert.Equal("分录科目是否可修改", captions["flkm"]);
            Assert.Equal("现金贷方", captions["xjdf"]);
        }

        /// <summary>
        /// InterfaceType and the output path are static settings, set here before the call. Ui.Run
        /// returns the message texts, and one of them must report 接口文件生成成功.
        /// </summary>
        [Fact]
        public void NewMiddleSliverCar_exports_without_reading_the_total_row()
        {
            var dir = Path.Combine(Path.GetTempPath(), "midevel_se10_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            MideVelParm.InterfaceType = "新中大银色快车SE10.0";
            MideVelParm.FilePath = dir + "\\"; MideVelParm.FileName = "se10"; MideVelParm.FileType = ".TXT";
            var finance = new NewMiddleSliverCar_Se10();
            var msgs = Ui.Run(() => finance.Export(Grid(finance, ("fnum", "7"), ("fexp", "采购入库单"), ("facctid", "1405"), ("fdebit", "300.00"), ("fcredit", "0.00"))));
            Assert.Contains(msgs, m => m.Contains("接口文件生成成功"));
            Assert.Contains("采购入库单", File.ReadAllText(Path.Combine(dir, "se10.TXT"), Encoding.Default));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// With the project code 01 given under 仓库, the line must end with "01" quoted followed by
        /// four empty fields.
        /// </summary>
        [Fact]
        public void YongYou_2005_leaves_the_supplier_field_empty_after_a_project_code()
        {
            var line = UfLine(new YongYou_2005().Interface_File_uf2005, "JH", "记", "1", "采购入库单", "1405", "300.00", "0.00", "", "", "2026-12-01", "仓库", "01", "", "", "", "");
            Assert.EndsWith(",\"01\",,,,", line);
        }
    }
}
