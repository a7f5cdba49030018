/*
 * Drives the main conversion window through AppHost against a database served on StandIn's port.
 * The tests cover the sheet list, the detail query, conversion into voucher lines, export, and the
 * rules the conversion applies. The constructor gives each test a fresh StandIn and a started
 * AppHost, and Dispose closes the window before the database. The helpers read grids by column
 * name: SheetList reads dgv_sheet, and Lines reads dgv_export, whose last line AssertBalanced
 * checks against the body sums. Call reaches private form methods by reflection on the UI thread.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using midevel;
using Xunit;

namespace MideVel.Tests
{
    /// <summary>The jobs of a local edition (PRO) on the SQL Server stand-in with the sample data of 2026-12-01.</summary>
    public class LocalEditionTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test gets its own StandIn, whose
        /// Port is written into the ini text AppHost starts from.
        /// </summary>
        readonly StandIn sql = new StandIn();
        /// <summary>
        /// Not readonly because Restart replaces it with a window built from a changed ini.
        /// </summary>
        AppHost app;

        public LocalEditionTests()
        {
            app = new AppHost(AppHost.Ini(sql.Port.ToString()));
            // The window must come up with nothing reported, or every test of the class fails
            // here.
            Assert.Empty(app.Start());
        }

        /// <summary>
        /// The window goes first, then the database it talks to.
        /// </summary>
        public void Dispose() { app.Dispose(); sql.Dispose(); }

        /// <summary>
        /// Fetches a named member of the form through app.Get; callers ask for DataGridView,
        /// ComboBox, CheckBox or DataTable alike.
        /// </summary>
        T C<T>(string name) where T : class { return app.Get<T>(name); }

        /// <summary>Opens the window again with one setting of MideVel.ini changed.</summary>
        void Restart(string from, string to)
        {
            // The old window is disposed before the new one starts. Replace works on the literal
            // ini text, so from must match it exactly, including the CRLF used in the
            // OneVoucherNum case.
            app.Dispose();
            app = new AppHost(AppHost.Ini(sql.Port.ToString()).Replace(from, to));
            Assert.Empty(app.Start());
        }

        object Call(string method, params object[] args)
        {
            object r = null;
            // The private instance method is found by name and invoked on the form inside Ui.Run.
            // r is set there and returned afterwards. Invoke copies ref values back into args,
            // which the SubjectDetail case relies on.
            Ui.Run(() => r = typeof(MideVelForm).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(app.Form, args));
            return r;
        }

        /// <summary>
        /// Voucher numbers of the export lines, skipping the total line, which is the one whose
        /// flow_no reads 合计.
        /// </summary>
        string[] Numbers() { return Lines().Where(r => (string)r.Cells["flow_no"].Value != "合计").Select(r => (string)r.Cells["fnum"].Value).ToArray(); }

        void Choose(string sheetType) { app.Choose(sheetType); }

        System.Collections.Generic.List<string> Click(string button, Action<Form> onDialog = null) { return app.Click(button, onDialog); }

        /// <summary>
        /// Sheet numbers in grid order, so assertions on them also pin the order.
        /// </summary>
        string[] SheetList() { return C<DataGridView>("dgv_sheet").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["sheet_no"].Value.ToString()).ToArray(); }

        DataGridViewRow[] Lines() { return C<DataGridView>("dgv_export").Rows.Cast<DataGridViewRow>().ToArray(); }

        /// <summary>
        /// Amounts go through Km_ConverHelper.StrToDecimal, as the export holds them as text such
        /// as "10.05".
        /// </summary>
        static decimal Amount(DataGridViewRow r, string col) { return Km_ConverHelper.StrToDecimal(r.Cells[col].Value); }

        /// <summary>
        /// For JH, 395.50 must come out as the debit sum, the credit sum and the 合计 debit.
        /// </summary>
        void AssertBalanced(decimal total)
        {
            var lines = Lines();
            // The last line must carry 合计 in one of its cells.
            Assert.Contains("合计", lines.Last().Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)));
            // The body is every line but the last, so a missing or doubled total line shows up as
            // a wrong sum.
            var body = lines.Take(lines.Length - 1).ToArray();
            Assert.Equal(total, body.Sum(r => Amount(r, "fdebit")));
            Assert.Equal(total, body.Sum(r => Amount(r, "fcredit")));
            Assert.Equal(total, Amount(lines.Last(), "fdebit"));
        }

        [Fact]
        public void Sheet_list_of_a_type_and_day_and_select_all()
        {
            Choose("JH");
            Assert.Equal(new[] { "JH202612010001", "JH202612010002" }, SheetList());
            // Ticking cbx_all sets check_mk to the string "1" on each listed sheet.
            C<CheckBox>("cbx_all").Checked = true;
            Assert.All(C<DataGridView>("dgv_sheet").Rows.Cast<DataGridViewRow>(), r => Assert.Equal("1", r.Cells["check_mk"].Value));
        }

        [Fact]
        public void Query_convert_and_export_an_ordinary_sheet_type_records_the_sheets()
        {
            Choose("JH");
            C<CheckBox>("cbx_all").Checked = true;
            Click("btn_select");
            // The two ticked JH sheets give three detail rows between them.
            Assert.Equal(3, C<DataGridView>("dgv_detail").Rows.Count);
            Click("btn__tran");
            AssertBalanced(395.50m);
            // The 39.00 debit on 222101 is one of the lines inside the balanced 395.50.
            Assert.Contains(Lines(), r => (string)r.Cells["facctid"].Value == "222101" && Amount(r, "fdebit") == 39.00m);

            C<ComboBox>("cbx_datatype").SelectedItem = ".TXT";
            var msgs = Click("btn__createfile");
            Assert.Contains(msgs, m => m.Contains("接口文件生成成功"));
            // Single fails if the export wrote more than one .TXT file under ACDATA.
            var file = Directory.GetFiles(Path.Combine(app.Dir, "ACDATA"), "*.TXT").Single();
            Assert.Contains("JH202612010002", File.ReadAllText(file));
            // Each exported sheet gets a row in Finance_t_Voucher, and exported sheets leave the
            // list.
            Assert.Equal(2, sql.Query("select sheet_no from Finance_t_Voucher").Rows.Count);
            Assert.Empty(SheetList());

            string[] listed = null;
            // The browse dialog is handled inside the callback: its file names are read from
            // lv_files, then the dialog is closed.
            Click("btn_Liulan", f => { listed = Ui.Field<ListView>(f, "lv_files").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); f.Close(); });
            Assert.Equal(new[] { Path.GetFileName(file) }, listed);
        }

        [Fact]
        public void The_supplier_or_customer_box_limits_the_sheet_list()
        {
            var box = C<ComboBox>("cbx_supcust");
            // The box lists an empty first entry, then each customer and supplier as [code]name.
            Assert.Equal(new[] { "", "[C001]城西超市", "[S001]华南食品公司" }, box.Items.Cast<string>());
            Choose("JH");
            box.SelectedItem = "[C001]城西超市";
            Assert.Empty(SheetList());
            box.SelectedItem = "[S001]华南食品公司";
            Assert.Equal(new[] { "JH202612010001", "JH202612010002" }, SheetList());
            // SO is listed under S001 with no sheet; going back to the empty first item lifts the
            // filter and brings the SO sheet back.
            Choose("SO");
            Assert.Empty(SheetList());
            box.SelectedIndex = 0;
            Assert.Equal(new[] { "SO202612010001" }, SheetList());
        }

        [Fact]
        public void A_type_change_drops_the_previous_query()
        {
            Choose("SO");
            C<CheckBox>("cbx_all").Checked = true;
            Click("btn_select");
            Assert.Equal(1, C<DataGridView>("dgv_detail").Rows.Count);
            C<CheckBox>("cbx_all").Checked = false;
            // The type change empties dgv_detail, so the following conversion finds no sheet data
            // and leaves the export empty.
            Choose("JH");
            Assert.Equal(0, C<DataGridView>("dgv_detail").Rows.Count);
            Assert.Contains("单据信息没有数据！", Click("btn__tran"));
            Assert.Empty(Lines());
        }

        [Fact]
        public void Choosing_a_branch_limits_the_sheet_list()
        {
            Choose("JH");
            Click("cb_selectbranch", f =>
            {
                var grid = Ui.Field<DataGridView>(f, "dgv_select");
                // Rows are ticked by setting choose to the strings "1" or "0"; only branch 02 is
                // kept.
                foreach (DataGridViewRow r in grid.Rows) r.Cells["choose"].Value = (string)r.Cells["branch_no"].Value == "02" ? "1" : "0";
                Ui.Field<Button>(f, "btnOK").PerformClick();
            });
            Assert.Equal("[02]东门店", C<TextBox>("tb_branchno").Text.Trim());
            // OK also writes the branch into the static MideVelParm.SubBranch, and the list is
            // then limited to the one sheet of branch 02.
            Assert.Equal("02", MideVelParm.SubBranch);
            Assert.Equal(new[] { "JH202612010002" }, SheetList());
        }

        [Fact]
        public void All_business_types_convert_in_one_run()
        {
            Choose("JH");
            var msgs = Click("btn_transall");
            Assert.Contains(msgs, m => m.Contains("所有业务类型"));
            // The sum is the four per-type totals the other tests check: 395.50 JH, 565 SO, 500 PA
            // and 339 ItemSale.
            AssertBalanced(395.50m + 565m + 500m + 339m);
        }

        [Fact]
        public void A_wholesale_sheet_converts_with_its_output_tax_line()
        {
            // app.Convert converts a type without going through the sheet list.
            app.Convert("SO");
            AssertBalanced(565m);
            Assert.Contains(Lines(), r => (string)r.Cells["facctid"].Value == "222102" && Amount(r, "fcredit") == 65m);
        }

        [Fact]
        public void No_sheet_type_or_no_ticked_sheet_gives_the_program_message()
        {
            Choose("JH");
            Click("btn_select");
            // With no sheet ticked, the query loads nothing and conversion reports no sheet data.
            Assert.Contains("单据信息没有数据！", Click("btn__tran"));
            C<ComboBox>("cbx_sheet").SelectedIndex = -1;
            // With no type selected, even the query refuses.
            Assert.Contains("请先选择单据类型！", Click("btn_select"));
        }

        [Fact]
        public void Conversion_rules_subject_filters_tree_numbers_and_grouping()
        {
            // A subject tree is taken down to every leaf, also under a later child.
            var tree = new DataTable();
            tree.Columns.Add("subject_id"); tree.Columns.Add("subject_parentid");
            foreach (var (id, parent) in new[] { ("X", ""), ("A", "X"), ("B", "X"), ("B1", "B"), ("B2", "B") }) tree.Rows.Add(id, parent);
            // The result is read from args[1] after the call, since Invoke writes ref values back
            // into args. Expected: leaf A, and leaves B1 and B2 under B. X and B have children and
            // drop out.
            var args = new object[] { tree, tree.Copy(), "X" };
            Call("SubjectDetail", args);
            Assert.Equal(new[] { "A", "B1", "B2" }, ((DataTable)args[1]).Rows.Cast<DataRow>().Select(r => (string)r["subject_id"]).OrderBy(s => s));

            // No type chosen: the conversion answers false.
            C<ComboBox>("cbx_sheet").SelectedIndex = -1;
            // Call returns the boxed bool, compared here as an object.
            Assert.Equal(false, Call("TranVoucher_Sheet"));

            // The first voucher takes NextVoucherNum, on the sheet and the sales paths.
            Restart("NextVoucherNum=1", "NextVoucherNum=5");
            app.Convert("JH");
            // With NextVoucherNum=5 the two JH sheets take vouchers 5 and 6; ItemSale puts all its
            // lines into voucher 5.
            Assert.Equal(new[] { "5", "6" }, Numbers().Distinct());
            app.Convert("ItemSale");
            Assert.Equal(new[] { "5" }, Numbers().Distinct());

            // Grouped by subject, the payments' debits and credits share one voucher, and merged lines keep their currency amount.
            Restart("GroupBySubject=NO", "GroupBySubject=YES");
            // A second PA sheet of 200 is added so that grouping has two payments to merge.
            sql.Query("insert into pos_sheet_master values ('PA202612010002', 'PA', '2026-12-01 12:00:00', '01', '', 'S001', '01', 'YHK', 'B01', '', 200.00); insert into pos_sheet_detail values ('PA202612010002', '1', '', 0, 0, 0, 200.00, 0, 0, 'Y')");
            app.Convert("PA");
            Assert.Equal(new[] { "1" }, Numbers().Distinct());
            // 700.00 is the existing 500 payment plus the added 200, merged into one 2202 line.
            Assert.Equal("700.00", app.Get<DataTable>("dt_export").Select("facctid = '2202'").Single()["ffcyamt"]);

            // A merged line keeps its currency amount equal to the summed credit.
            Restart("GroupBySubject=NO\r\nOneVoucherNum=NO", "GroupBySubject=YES\r\nOneVoucherNum=YES");
            app.Convert("JH");
            var payable = app.Get<DataTable>("dt_export").Select("facctid = '2202'").Single();
            Assert.Equal(395.50m, Km_ConverHelper.StrToDecimal(payable["fcredit"]));
            Assert.Equal("395.50", payable["ffcyamt"]);

            // A branch filter on the bank subject leaves the payment of another branch out of it.
            sql.Query("update Finance_t_Subject set subject_about = 'B' where subject_id = '1002'; insert into Finance_t_Sub_Branch (Branch_Type, Subject_ID, Branch_NO, is_select) values ('stock', '1002', '02', '1')");
            app.Convert("PA");
            Assert.DoesNotContain(Lines(), r => (string)r.Cells["facctid"].Value == "1002");
        }

        [Fact]
        public void Balancing_a_rounding_gap_changes_the_exported_lines_too()
        {
            var dt = app.Get<DataTable>("dt_export");
            // A 10.05 debit against a 10.00 credit leaves a 0.05 gap.
            foreach (var (acct, debit, credit) in new[] { ("222101", "10.05", "0"), ("2202", "0", "10.00") })
            {
                var row = dt.NewRow();
                row["facctid"] = acct; row["fdebit"] = debit; row["fcredit"] = credit; row["numorder"] = 1;
                dt.Rows.Add(row);
            }
            Call("DealResultBalance");
            // After DealResultBalance, the 222101 debit in dt_export itself reads 10.00, so the
            // gap is taken off that line.
            Assert.Equal(10.00m, Km_ConverHelper.StrToDecimal(app.Get<DataTable>("dt_export").Select("facctid = '222101'").Single()["fdebit"]));
        }

        [Fact]
        public void Sales_subjects_without_pay_ways_or_item_numbers()
        {
            // A payment subject with no pay way selected posts nothing.
            sql.Query("delete from Finance_t_Sub_Pay");
            app.Convert("ItemSale");
            Assert.DoesNotContain(Lines(), r => (string)r.Cells["facctid"].Value == "1001");

            // With an auxiliary type, same-day sales without item numbers add up to one line.
            sql.Query("insert into Finance_t_Sub_Pro (Subject_ID, ProType_Id, Sequence) values ('6001', '01', 1); update pos_sale set item_no = ''");
            app.Convert("ItemSale");
            // The 6001 credits must still add to 300 however the lines are merged.
            Assert.Equal(300m, Lines().Where(r => (string)r.Cells["facctid"].Value == "6001").Sum(r => Amount(r, "fcredit")));

            // No sales subject at all: the pay-way check warns of nothing and does not fail.
            sql.Query("delete from Finance_t_Sheet_SubjectConfig where Sheet_Id = 'ItemSale'; insert into Finance_t_Sub_Pay (Subject_ID, pay_way, pay_name, is_select) values ('1001', 'RMB', '人民币', '0')");
            // The test passes if CheckPoolPay returns without throwing; nothing is asserted.
            Call("CheckPoolPay");
        }

        [Fact]
        public void Payment_and_sales_types_convert_to_balanced_vouchers()
        {
            Choose("PA");
            C<CheckBox>("cbx_all").Checked = true;
            Click("btn_select");
            Click("btn__tran");
            AssertBalanced(500m);

            Choose("ItemSale");
            Click("btn_select");
            // ItemSale shows its query in dgv_sale, with two rows here.
            Assert.True(C<DataGridView>("dgv_sale").Visible);
            Assert.Equal(2, C<DataGridView>("dgv_sale").Rows.Count);
            Click("btn__tran");
            AssertBalanced(339m);
            // The exported branch-day is recorded and not queried again.
            Assert.Contains(Click("btn__createfile"), m => m.Contains("接口文件生成成功"));
            // The sales export records a generated key in Finance_t_Voucher, not a sheet number.
            Assert.Equal("PS0120261201", sql.Query("select sheet_no from Finance_t_Voucher").Rows[0][0]);
            Click("btn_select");
            // After export, a new query returns no rows for that branch-day.
            Assert.Equal(0, C<DataGridView>("dgv_sale").Rows.Count);
        }
    }
}
