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
        readonly StandIn sql = new StandIn();
        readonly AppHost app;

        public LocalEditionTests()
        {
            app = new AppHost(AppHost.Ini(sql.Port.ToString()));
            Assert.Empty(app.Start());
        }

        public void Dispose() { app.Dispose(); sql.Dispose(); }

        T C<T>(string name) where T : class { return app.Get<T>(name); }

        void Choose(string sheetType) { app.Choose(sheetType); }

        System.Collections.Generic.List<string> Click(string button, Action<Form> onDialog = null) { return app.Click(button, onDialog); }

        string[] SheetList() { return C<DataGridView>("dgv_sheet").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["sheet_no"].Value.ToString()).ToArray(); }

        DataGridViewRow[] Lines() { return C<DataGridView>("dgv_export").Rows.Cast<DataGridViewRow>().ToArray(); }

        static decimal Amount(DataGridViewRow r, string col) { return Km_ConverHelper.StrToDecimal(r.Cells[col].Value); }

        void AssertBalanced(decimal total)
        {
            var lines = Lines();
            Assert.Contains("合计", lines.Last().Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)));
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
            C<CheckBox>("cbx_all").Checked = true;
            Assert.All(C<DataGridView>("dgv_sheet").Rows.Cast<DataGridViewRow>(), r => Assert.Equal("1", r.Cells["check_mk"].Value));
        }

        [Fact]
        public void Query_convert_and_export_an_ordinary_sheet_type_records_the_sheets()
        {
            Choose("JH");
            C<CheckBox>("cbx_all").Checked = true;
            Click("btn_select");
            Assert.Equal(3, C<DataGridView>("dgv_detail").Rows.Count);
            Click("btn__tran");
            AssertBalanced(395.50m);
            Assert.Contains(Lines(), r => (string)r.Cells["facctid"].Value == "222101" && Amount(r, "fdebit") == 39.00m);

            C<ComboBox>("cbx_datatype").SelectedItem = ".TXT";
            var msgs = Click("btn__createfile");
            Assert.Contains(msgs, m => m.Contains("接口文件生成成功"));
            var file = Directory.GetFiles(Path.Combine(app.Dir, "ACDATA"), "*.TXT").Single();
            Assert.Contains("JH202612010002", File.ReadAllText(file));
            Assert.Equal(2, sql.Query("select sheet_no from Finance_t_Voucher").Rows.Count);
            Assert.Empty(SheetList());

            string[] listed = null;
            Click("btn_Liulan", f => { listed = Ui.Field<ListView>(f, "lv_files").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); f.Close(); });
            Assert.Equal(new[] { Path.GetFileName(file) }, listed);
        }

        [Fact]
        public void The_supplier_or_customer_box_limits_the_sheet_list()
        {
            var box = C<ComboBox>("cbx_supcust");
            Assert.Equal(new[] { "", "[C001]城西超市", "[S001]华南食品公司" }, box.Items.Cast<string>());
            Choose("JH");
            box.SelectedItem = "[C001]城西超市";
            Assert.Empty(SheetList());
            box.SelectedItem = "[S001]华南食品公司";
            Assert.Equal(new[] { "JH202612010001", "JH202612010002" }, SheetList());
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
                foreach (DataGridViewRow r in grid.Rows) r.Cells["choose"].Value = (string)r.Cells["branch_no"].Value == "02" ? "1" : "0";
                Ui.Field<Button>(f, "btnOK").PerformClick();
            });
            Assert.Equal("[02]东门店", C<TextBox>("tb_branchno").Text.Trim());
            Assert.Equal("02", MideVelParm.SubBranch);
            Assert.Equal(new[] { "JH202612010002" }, SheetList());
        }

        [Fact]
        public void All_business_types_convert_in_one_run()
        {
            Choose("JH");
            var msgs = Click("btn_transall");
            Assert.Contains(msgs, m => m.Contains("所有业务类型"));
            AssertBalanced(395.50m + 565m + 500m + 339m);
        }

        [Fact]
        public void A_wholesale_sheet_converts_with_its_output_tax_line()
        {
            app.Convert("SO");
            AssertBalanced(565m);
            Assert.Contains(Lines(), r => (string)r.Cells["facctid"].Value == "222102" && Amount(r, "fcredit") == 65m);
        }

        [Fact]
        public void No_sheet_type_or_no_ticked_sheet_gives_the_program_message()
        {
            Choose("JH");
            Click("btn_select");
            Assert.Contains("单据信息没有数据！", Click("btn__tran"));
            C<ComboBox>("cbx_sheet").SelectedIndex = -1;
            Assert.Contains("请先选择单据类型！", Click("btn_select"));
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
            Assert.True(C<DataGridView>("dgv_sale").Visible);
            Assert.Equal(2, C<DataGridView>("dgv_sale").Rows.Count);
            Click("btn__tran");
            AssertBalanced(339m);
            // The exported branch-day is recorded and not queried again.
            Assert.Contains(Click("btn__createfile"), m => m.Contains("接口文件生成成功"));
            Assert.Equal("PS0120261201", sql.Query("select sheet_no from Finance_t_Voucher").Rows[0][0]);
            Click("btn_select");
            Assert.Equal(0, C<DataGridView>("dgv_sale").Rows.Count);
        }
    }
}
