/*
 * Tests the XLS edition, where lists and writes go through the web service that StandIn starts on
 * its own port, for customer C001. The constructor points the four configuration tables at C001,
 * writes an ini with the service address, and copies BSBase.ini beside the program. Most tests
 * then start the window and drive it through the sheet box, the query and convert buttons and the
 * create-file button. They check grids through the C, SheetList and Debit helpers and read the
 * resulting rows back from the server.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using midevel;
using Xunit;

namespace MideVel.Tests
{
    /// <summary>
    /// The XLS edition: no database connection, every list and write goes to the POS web service stand-in
    /// (BSBase.ini shipped beside the program), the customer C001 owns the sample subjects and sheet settings.
    /// </summary>
    public class XlsEditionTests : IDisposable
    {
        /// <summary>
        /// FreePort supplies the web port, which is passed to StandIn and written into the url
        /// setting.
        /// </summary>
        readonly int webPort = StandIn.FreePort();
        readonly StandIn sql;
        readonly AppHost app;

        public XlsEditionTests()
        {
            // Every row of these four tables is moved to C001, so the sample subjects and sheet
            // settings belong to that customer.
            sql = new StandIn(" --web " + webPort);
            foreach (var table in new[] { "Finance_t_Subject", "Finance_t_Sheet_SubjectConfig", "Finance_t_Sub_Pay", "Finance_t_Sub_Tax" })
                sql.Query("update " + table + " set Cust_Id = 'C001'");
            app = new AppHost(Ini("url=http://127.0.0.1:" + webPort + "\r\n"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BSBase.ini"), Path.Combine(app.Dir, "BSBase.ini"));
        }

        /// <summary>
        /// The url argument is appended as the last line. An empty string gives an ini with no
        /// address.
        /// </summary>
        static string Ini(string url)
        {
            return "[app_env]\r\nVsersionSet=XLS\r\nXLSCustNo=C001\r\nShopAdminId=9\r\nInterfaceType=金蝶K3 V10.x\r\n" + url;
        }

        public void Dispose() { app.Dispose(); sql.Dispose(); }

        /// <summary>
        /// C is shorthand for app.Get on the window.
        /// </summary>
        T C<T>(string name) where T : class { return app.Get<T>(name); }

        string[] SheetList() { return C<DataGridView>("dgv_sheet").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["sheet_no"].Value.ToString()).ToArray(); }

        /// <summary>
        /// The debit of the last export row is returned. A null cell fails the pattern match and
        /// gives 0.
        /// </summary>
        decimal Debit() { return C<DataGridView>("dgv_export").Rows.Cast<DataGridViewRow>().Last().Cells["fdebit"].Value is object v ? Km_ConverHelper.StrToDecimal(v) : 0; }

        /// <summary>
        /// The ini is rewritten without an address. The dialog handler then enters an address
        /// ending in /index.html#/login and confirms it, and no message box may appear.
        /// </summary>
        [Fact]
        public void Start_without_url_asks_for_it_and_writes_the_customer_rows_once()
        {
            File.WriteAllText(Path.Combine(app.Dir, "MideVel.ini"), Ini(""), Encoding.GetEncoding("GB2312"));
            var msgs = Ui.Run(() => { app.Form = new MideVelForm(); app.Form.Show(); AppHost.Pump(300); }, f =>
            {
                Ui.Field<TextBox>(f, "txt_url").Text = "http://127.0.0.1:" + webPort + "/index.html#/login";
                Ui.Field<Button>(f, "button1").PerformClick();
            });
            Assert.Empty(msgs);
            // Only the part before /index.html must be saved as url.
            Assert.Contains("url=http://127.0.0.1:" + webPort, File.ReadAllText(Path.Combine(app.Dir, "MideVel.ini"), Encoding.GetEncoding("GB2312")));
            var types = (DataTable)C<ComboBox>("cbx_sheet").DataSource;
            // Six sheet types are expected, with lowercase ids.
            Assert.Equal(new[] { "jh", "ro", "so", "db", "pa", "itemsale" }, types.Rows.Cast<DataRow>().Select(r => r["Sheet_id"].ToString()));
            // 核算项目 of the POS archives, recorded for the customer
            Assert.Equal(7, sql.Query("select * from Finance_t_Project where Cust_Id = 'C001'").Rows.Count);

            // After a second start, Finance_t_SheetType must hold six rows for C001, not twelve,
            // so the customer rows are written only once.
            app.Form.Dispose();
            Assert.Empty(app.Start());
            Assert.Equal(6, sql.Query("select * from Finance_t_SheetType where Cust_Id = 'C001'").Rows.Count);
        }

        /// <summary>
        /// The ini names BSBase_BLD.ini and has no XLSCustNo line. The sheet box then defaults to
        /// uppercase JH, and no sheet type row may carry a customer.
        /// </summary>
        [Fact]
        public void Bld_edition_starts_on_its_own_sql_file_without_customer_rows()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BSBase_BLD.ini"), Path.Combine(app.Dir, "BSBase_BLD.ini"));
            File.WriteAllText(Path.Combine(app.Dir, "MideVel.ini"), "[app_env]\r\nVsersionSet=BLD\r\nBSBaseIni=BSBase_BLD.ini\r\nInterfaceType=金蝶K3 V10.x\r\nurl=http://127.0.0.1:" + webPort + "\r\n", Encoding.GetEncoding("GB2312"));
            Assert.Empty(app.Start());
            Assert.Equal("JH", C<ComboBox>("cbx_sheet").SelectedValue);
            app.Choose("JH");
            Assert.Equal(new[] { "JH202612010001", "JH202612010002" }, SheetList());
            Assert.Empty(sql.Query("select * from Finance_t_SheetType where Cust_Id is not null").Rows);
        }

        [Fact]
        public void Sheet_list_query_convert_and_export_record_the_sheets_under_the_customer()
        {
            Assert.Empty(app.Start());
            app.Choose("jh");
            Assert.Equal(new[] { "JH202612010001", "JH202612010002" }, SheetList());
            C<CheckBox>("cbx_all").Checked = true;
            // With every sheet ticked, the query must fill dgv_detail with three rows. Conversion
            // must then end on a debit of 395.50.
            app.Click("btn_select");
            Assert.Equal(3, C<DataGridView>("dgv_detail").Rows.Count);
            app.Click("btn__tran");
            Assert.Equal(395.50m, Debit());

            C<ComboBox>("cbx_datatype").SelectedItem = ".TXT";
            Assert.Contains(app.Click("btn__createfile"), m => m.Contains("接口文件生成成功"));
            Assert.Single(Directory.GetFiles(Path.Combine(app.Dir, "ACDATA"), "*.TXT"));
            // Both exported sheets must be recorded under the customer, compared in lowercase.
            // Afterwards the sheet list must be empty.
            var recorded = sql.Query("select sheet_no, Cust_Id from Finance_t_Voucher");
            Assert.Equal(2, recorded.Rows.Count);
            Assert.All(recorded.Rows.Cast<DataRow>(), r => Assert.Equal("c001", r["Cust_Id"].ToString().ToLower()));
            Assert.Empty(SheetList());
        }

        /// <summary>
        /// The supplier box filters the service list: C001 gives no payment sheets and S001 gives
        /// one.
        /// </summary>
        [Fact]
        public void A_payment_sheet_takes_the_payment_path_and_the_supplier_box_filters_the_service_list()
        {
            Assert.Empty(app.Start());
            app.Choose("pa");
            var box = C<ComboBox>("cbx_supcust");
            box.SelectedItem = "[C001]城西超市";
            Assert.Empty(SheetList());
            box.SelectedItem = "[S001]华南食品公司";
            Assert.Equal(new[] { "PA202612010001" }, SheetList());
            C<CheckBox>("cbx_all").Checked = true;
            app.Click("btn_select");
            app.Click("btn__tran");
            Assert.Equal(500m, Debit());
            // The summary is the sheet caption, the sheet number and 01, joined by double dashes.
            Assert.Contains(C<DataGridView>("dgv_export").Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["fexp"].Value == "供应商付款单--PA202612010001--01");
        }

        [Fact]
        public void Settings_pages_save_under_the_customer()
        {
            // Subject 6602 is inserted for both C001 and C002 so that the later delete can be
            // shown to touch only C001's row.
            sql.Query("insert into Finance_t_Subject (subject_id, subject_name, subject_type, subject_level, subject_parentid, subject_about, Cust_Id) values ('6602', '管理费用', '5', 1, '', 'N', 'C001'); insert into Finance_t_Subject (subject_id, subject_name, subject_type, subject_level, subject_parentid, subject_about, Cust_Id) values ('6602', '管理费用', '5', 1, '', 'N', 'C002')");
            Assert.Empty(app.Start());
            var msgs = SettingsTests.Settings(app, set =>
            {
                var tabs = (TabControl)set.Controls[0];
                var page1 = Ui.Field<object>(set, "page1");
                Ui.Field<DataGridView>(page1, "dgv_project").Rows.Cast<DataGridViewRow>()
                    .Single(r => (string)r.Cells["jxc_id"].Value == "02" && (string)r.Cells["project_type"].Value == "03").Cells["project_id"].Value = "B02";
                SettingsTests.Press(page1, "btnSave");

                tabs.SelectedIndex = 1;
                var page2 = Ui.Field<object>(set, "page2");
                var grid = Ui.Field<DataGridView>(page2, "dgv_subject");
                SettingsTests.Press(page2, "btnAdd");
                var row = grid.Rows[grid.RowCount - 1];
                row.Cells["subject_id"].Value = "6601";
                row.Cells["subject_name"].Value = "销售费用";
                row.Cells["subject_type"].Value = "5";
                SettingsTests.Press(page2, "btnSave");
                // After a save the tree still lists the subjects, and a subject is deleted for this customer alone.
                var subjects = Ui.Field<TreeView>(page2, "tv_subject");
                // Selecting the first node and then clearing the selection, followed by
                // RefreshData, is the sequence after which the delete below must still find
                // subject 6602 in the grid.
                subjects.SelectedNode = subjects.Nodes[0];
                subjects.SelectedNode = null;
                ((MideVelSetForm_Page2)page2).RefreshData();
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["subject_id"].Value == "6602").Cells[0];
                SettingsTests.Press(page2, "btnDelete");
                // The link lists come from the service: the POS candidates, the customer's choice ticked
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["subject_id"].Value == "222101").Cells[0];
                AppHost.Pump(300);
                // For subject 222101 the tax list must show rate 0 unticked and 0.13 ticked.
                Assert.Equal(new[] { "0|0", "0.13|1" }, Ui.Field<DataGridView>(page2, "dgv_subtax").Rows.Cast<DataGridViewRow>()
                    .Select(r => r.Cells["TaxRate"].Value + "|" + r.Cells["is_select"].Value));
                // Linking subject 1405 to 仓库 must list the two stores. The link is then set back
                // to 不关联.
                SettingsTests.Choose(grid, grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["subject_id"].Value == "1405").Cells["subject_about"], "仓库");
                Assert.Equal(new[] { "[01]总店", "[02]东门店" }, Ui.Field<DataGridView>(page2, "dgv_substock").Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[5].Value)));
                SettingsTests.Choose(grid, grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["subject_id"].Value == "1405").Cells["subject_about"], "不关联");

                tabs.SelectedIndex = 2;
                var page3 = Ui.Field<object>(set, "page3");
                var tree = Ui.Field<TreeView>(page3, "tv_sheet");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Name == "jh");
                Ui.Field<ComboBox>(page3, "cBox_voucher_word").SelectedValue = "转";
                SettingsTests.Press(page3, "btnSave");
                SettingsTests.Press(page3, "btnClose");
            });
            // Four messages must contain 成功.
            Assert.Equal(4, msgs.Count(m => m.Contains("成功")));
            Assert.Equal("C002", sql.Query("select Cust_Id from Finance_t_Subject where subject_id = '6602'").Rows.Cast<DataRow>().Single()[0].ToString().ToUpper());
            // Opening the pages linked the other pay way to the payment subject once, under the customer.
            Assert.Equal(new[] { "RMB|C001", "YHK|C001" }, sql.Query("select pay_way, Cust_Id from Finance_t_Sub_Pay where Subject_ID = '1001' order by pay_way").Rows.Cast<DataRow>().Select(r => (r[0] + "|" + r[1]).ToUpper()));
            Assert.Equal("B02", sql.Query("select project_id from Finance_t_Project where project_type = '03' and jxc_id = '02' and Cust_Id = 'C001'").Rows[0][0]);
            Assert.Equal("销售费用", sql.Query("select subject_name from Finance_t_Subject where subject_id = '6601' and Cust_Id = 'C001'").Rows[0][0]);
            Assert.Equal("转", sql.Query("select Voucher_Word from Finance_t_Sheet_BaseConfig where Sheet_ID = 'JH' and Cust_Id = 'C001'").Rows[0][0]);
        }

        [Fact]
        public void Sales_convert_through_the_sales_path()
        {
            // 主营业务收入 by department: the sales lines are split with the filters of the sales columns
            sql.Query("insert into Finance_t_Sub_Pro (Subject_ID, ProType_Id, Sequence, Cust_Id) values ('6001', '04', 1, 'C001')");
            Assert.Empty(app.Start());
            // The itemsale query must fill dgv_sale with two rows. Conversion must then end on a
            // debit of 339, with one export row tagged with department 01 生鲜部.
            app.Choose("itemsale");
            app.Click("btn_select");
            Assert.Equal(2, C<DataGridView>("dgv_sale").Rows.Count);
            app.Click("btn__tran");
            Assert.Equal(339m, Debit());
            Assert.Contains(C<DataGridView>("dgv_export").Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["project_type"].Value == "[部门-01-生鲜部]");
        }
    }
}
