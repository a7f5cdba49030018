/*
 * Opens the settings window through the main window's btn_set, drives its pages, then checks what
 * reached the database or the conversion. Settings takes a list of steps and runs each on the
 * settings form in a dialog callback of app.Click. A step that throws closes the window, and its
 * exception is rethrown once Click returns. Page1 holds project codes and archive sync, page2
 * subjects and their link grids, and page3 sheet settings. Controls are found by field name
 * through Ui.Field, and message box texts come back from Click in order for assertions after the
 * window is gone.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using midevel;
using Xunit;

namespace MideVel.Tests
{
    /// <summary>The settings window that 设置 opens, on the SQL Server stand-in.</summary>
    public class SettingsTests : IDisposable
    {
        readonly StandIn sql = new StandIn();
        readonly AppHost app;

        public SettingsTests()
        {
            app = new AppHost(AppHost.Ini(sql.Port.ToString()));
            // The messages from Start are not checked here.
            app.Start();
        }

        public void Dispose() { app.Dispose(); sql.Dispose(); }

        System.Collections.Generic.List<string> Settings(params Action<MideVelSetForm>[] steps) { return Settings(app, steps); }

        /// <summary>Opens the settings window from 设置 and runs the steps on it; the last step must close it.</summary>
        internal static System.Collections.Generic.List<string> Settings(AppHost app, params Action<MideVelSetForm>[] steps)
        {
            // step counts the steps run; it also names the failing step in the error.
            int step = 0;
            Exception failed = null;
            var msgs = app.Click("btn_set", f =>
            {
                var set = f as MideVelSetForm;
                // Other forms, such as message boxes, reach this callback too and are skipped, as
                // are calls after the last step.
                if (set == null || step >= steps.Length) return;
                // Each call for the settings form runs the next step, so steps run in order across
                // separate callbacks. The index is taken before the increment, so step is already
                // 1-based if the call throws.
                try { steps[step++](set); }
                catch (Exception e) { failed = e; set.Close(); }
            });
            // A throw in the first step reports "settings step 1 failed", with the original
            // exception inside.
            if (failed != null) throw new Exception("settings step " + step + " failed", failed);
            // Fewer steps run than given means the window closed before all of them had their
            // turn.
            Assert.Equal(steps.Length, step);
            return msgs;
        }

        internal static void Press(object page, string button) { Ui.Click(Ui.Field<Button>(page, button)); }

        string ProjectName(string type, string id)
        {
            // The type and jxc_id pair picks one project row, for example type 03 with id 02.
            return (string)sql.Query("select jxc_name from Finance_t_Project where project_type = '" + type + "' and jxc_id = '" + id + "'").Rows[0][0];
        }

        [Fact]
        public void Project_codes_are_listed_edited_saved_and_the_window_closes_from_the_page()
        {
            Settings(set =>
            {
                var grid = Ui.Field<DataGridView>(Ui.Field<object>(set, "page1"), "dgv_project");
                // Sorting first shows that the row is found by its cells and not by its position.
                grid.Sort(grid.Columns["jxc_name"], System.ComponentModel.ListSortDirection.Descending);
                // jxc_id 02 under project_type 03 is the row named 东门店.
                var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["jxc_id"].Value == "02" && (string)r.Cells["project_type"].Value == "03");
                Assert.Equal("东门店", row.Cells["jxc_name"].Value);
                row.Cells["project_id"].Value = "B02";
                Press(Ui.Field<object>(set, "page1"), "btnSave");
                Press(Ui.Field<object>(set, "page1"), "btnClose");

            });
            Assert.Equal("B02", sql.Query("select project_id from Finance_t_Project where project_type = '03' and jxc_id = '02'").Rows[0][0]);
        }

        [Fact]
        public void A_renamed_department_changes_its_own_record_not_the_branch_with_the_same_id()
        {
            // Branch and department share jxc_id 01 under types 03 and 04 with different names.
            sql.Query("insert into Finance_t_Project (jxc_id,jxc_name,project_type,project_id) values ('01','总店','03','01'); insert into Finance_t_Project (jxc_id,jxc_name,project_type,project_id) values ('01','生鲜部','04','D01')");
            sql.Query("update pos_department set dept_name = '熟食部' where dept_no = '01'");
            // Opening and closing page1 alone is enough for the renamed department to reach
            // Finance_t_Project.
            Settings(set => Press(Ui.Field<object>(set, "page1"), "btnClose"));
            Assert.Equal("总店", ProjectName("03", "01"));
            Assert.Equal("熟食部", ProjectName("04", "01"));
        }

        [Fact]
        public void Archive_sync_adds_new_pos_records_and_the_page_shows_them()
        {
            Settings(set =>
            {
                // The branch is inserted after the window is open, so only btn_syn can bring it
                // in.
                sql.Query("insert into pos_branch values ('03', '西门店')");
                Press(Ui.Field<object>(set, "page1"), "btn_syn");
                // Messages are pumped for up to 20 seconds until no MideVelSynFrom window is open.
                var end = DateTime.Now.AddSeconds(20);
                while (Application.OpenForms.OfType<Form>().Any(f => f.GetType().Name == "MideVelSynFrom") && DateTime.Now < end) AppHost.Pump(50);
            }, set =>
            {
                // The second step runs in a later callback, after the sync, and must find the new
                // row in the grid.
                var grid = Ui.Field<DataGridView>(Ui.Field<object>(set, "page1"), "dgv_project");
                Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["jxc_name"].Value == "西门店");
                Press(Ui.Field<object>(set, "page1"), "btnClose");
            });
            Assert.Equal("西门店", ProjectName("03", "03"));
        }

        [Fact]
        public void Sync_window_gone_before_the_sync_ends_does_not_end_the_program()
        {
            // The window is hidden while 核算项目同步成功！ holds the sync, so its handle is gone when the sync ends.
            var sync = new MideVelSynFrom();
            Form box = null;
            // Every 20 ms the timer looks for the message box; once it is found, the timer stops
            // and the sync form is hidden.
            var timer = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null) { timer.Stop(); sync.Hide(); }
            };
            timer.Start();
            sync.ShowDialog();
            // Clicking the box's first button lets the sync go on, and 500 ms of pumping lets it
            // finish.
            Ui.AllControls(box).OfType<Button>().First().PerformClick();
            AppHost.Pump(500);
            // The form ends with returns set to "1" and is disposed, and the test process keeps
            // running.
            Assert.Equal("1", sync.returns);
            Assert.True(sync.IsDisposed);
        }

        [Fact]
        public void Sheet_settings_saved_on_the_sheet_page_drive_the_conversion()
        {
            Settings(set =>
            {
                var tabs = (TabControl)set.Controls[0];
                // Tab index 2 shows page3.
                tabs.SelectedIndex = 2;
                var tree = Ui.Field<TreeView>(Ui.Field<object>(set, "page3"), "tv_sheet");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Name == "JH");
                Ui.Field<ComboBox>(Ui.Field<object>(set, "page3"), "cBox_voucher_word").SelectedValue = "转";
                var lines = Ui.Field<DataTable>(Ui.Field<object>(set, "page3"), "dtSheetDetail");
                // The 2202 line of JH is pointed at 1002 in the page's table before saving.
                lines.Select("Subject_Id = '2202'")[0]["Subject_Id"] = "1002";
                Press(Ui.Field<object>(set, "page3"), "btnSave");
                Press(Ui.Field<object>(set, "page3"), "btnClose");
            });
            Assert.Equal("转", sql.Query("select Voucher_Word from Finance_t_Sheet_BaseConfig where Sheet_ID = 'JH'").Rows[0][0]);
            app.Convert("JH");
            var rows = app.Get<DataGridView>("dgv_export").Rows.Cast<DataGridViewRow>().Where(r => Convert.ToString(r.Cells["flow_no"].Value) != "合计").ToList();
            // The saved voucher word 转 reaches every line's fgroup, and the 339 credit moves to
            // 1002.
            Assert.All(rows, r => Assert.Equal("转", r.Cells["fgroup"].Value));
            Assert.Contains(rows, r => (string)r.Cells["facctid"].Value == "1002" && Km_ConverHelper.StrToDecimal(r.Cells["fcredit"].Value) == 339m);
        }

        static void DoubleClick(Control c)
        {
            // OnDoubleClick is protected on Control, so it is invoked by reflection to raise the
            // DoubleClick event.
            typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        /// <summary>Double-clicks a link grid and answers the Km_SelectForm it opens.</summary>
        static void Pick(DataGridView grid, Action<Km_SelectForm> answer)
        {
            // The callback answers only a Km_SelectForm; other forms that open are passed over.
            Ui.Run(() => DoubleClick(grid), f => { if (f is Km_SelectForm k) answer(k); });
        }

        [Fact]
        public void Subject_links_header_box_pickers_and_duplicate_id()
        {
            var msgs = Settings(set =>
            {
                ((TabControl)set.Controls[0]).SelectedIndex = 1;
                var page = Ui.Field<object>(set, "page2");
                var grid = Ui.Field<DataGridView>(page, "dgv_subject");
                DataGridViewRow Row(string id) { return grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["subject_id"].Value == id); }
                // 进项税额: the header box ticks every tax rate of the POS (0 and 13 %); renaming the subject saves the list with it
                grid.CurrentCell = Row("222101").Cells[0];
                // Pumping lets the grid's selection handlers fill the link grids of the current
                // subject before they are read.
                AppHost.Pump(300);
                var tax = Ui.Field<DataGridView>(page, "dgv_subtax");
                var header = tax.Columns[1].HeaderCell;
                // The header cell keeps its check box bounds in checkBoxBounds. A left click 2 px
                // inside it, on column 1 at header row -1, is sent straight to OnMouseClick.
                var box = Ui.Field<System.Drawing.Rectangle>(header, "checkBoxBounds");
                header.GetType().GetMethod("OnMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(header, new object[] { new DataGridViewCellMouseEventArgs(1, -1, box.X + 2, box.Y + 2, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                Assert.All(tax.Rows.Cast<DataGridViewRow>(), r => Assert.Equal("1", Convert.ToString(r.Cells[1].Value)));
                // Renaming and saving writes the ticked rates along with the subject.
                Row("222101").Cells["subject_name"].Value = "进项税";
                Press(page, "btnSave");

                // 库存商品: 核算项目 部门 and, linked to 类别, the class 食品, through the pickers
                grid.CurrentCell = Row("1405").Cells[0];
                Pick(Ui.Field<DataGridView>(page, "dgv_subpro"), k =>
                {
                    var types = Ui.Field<DataGridView>(k, "dgv_select");
                    // Protype 04 is ticked in the picker, and the end of the test reads 04 back
                    // from Finance_t_Sub_Pro.
                    types.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["protype_id"].Value == "04").Cells["choose"].Value = "1";
                    Ui.Field<Button>(k, "btnOK").PerformClick();
                });
                Press(page, "btnSave");
                Row("1405").Cells["subject_about"].Value = "I";
                Press(page, "btnSave");
                Pick(Ui.Field<DataGridView>(page, "dgv_subcls"), k =>
                {
                    var tree = Ui.Field<TreeView>(k, "tv_itemcls");
                    // Find with true searches every level for the node keyed 01.
                    tree.Nodes.Find("01", true).Single().Checked = true;
                    Ui.Field<Button>(k, "btnOK").PerformClick();
                });
                Press(page, "btnSave");

                // A new subject may not take an id in use.
                Press(page, "btnAdd");
                grid.CurrentCell = grid.Rows[grid.RowCount - 1].Cells["subject_id"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "1001";
                // Moving off the duplicate id is refused, so the current cell stays on subject_id
                // and the message is shown.
                grid.CurrentCell = grid.Rows[grid.RowCount - 1].Cells["subject_name"];
                Assert.Equal("subject_id", grid.CurrentCell.OwningColumn.Name);
                // CancelEdit drops the typed 1001 before the window closes.
                grid.CancelEdit();
                Press(page, "btnClose");
            });
            Assert.Contains("编码为[1001]的科目已存在!", msgs);
            // Both POS rates, 0 and 13 %, are stored as selected.
            Assert.Equal(new[] { "1", "1" }, sql.Query("select is_select from Finance_t_Sub_Tax where Subject_ID = '222101'").Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            // 销项税额 keeps its own rate: the save wrote the links of the subject on screen only
            Assert.Single(sql.Query("select TaxRate from Finance_t_Sub_Tax where Subject_ID = '222102'").Rows);
            Assert.Equal("04", sql.Query("select ProType_Id from Finance_t_Sub_Pro where Subject_ID = '1405'").Rows[0][0]);
            Assert.Equal("01", sql.Query("select ItemCls_Id from Finance_t_Sub_Cls where Subject_ID = '1405'").Rows[0][0]);
        }

        /// <summary>Chooses an item of a combo cell through its editing control, as a user does.</summary>
        internal static void Choose(DataGridView grid, DataGridViewCell cell, string display)
        {
            // Choosing through the editing control, rather than setting the cell value, lets the
            // grid commit the code the combo maps to the display text.
            grid.CurrentCell = cell;
            grid.BeginEdit(true);
            var box = (ComboBox)grid.EditingControl;
            // FindStringExact gives -1 when the text is absent, which leaves the box with no
            // selection.
            box.SelectedIndex = box.FindStringExact(display);
            grid.EndEdit();
        }

        [Fact]
        public void Link_lists_offer_the_pos_records_and_combo_choices_store_their_codes()
        {
            // All tax links are deleted first, so any 222103 rate found later was written by this
            // test.
            sql.Query("delete from Finance_t_Sub_Tax");
            Settings(set =>
            {
                ((TabControl)set.Controls[0]).SelectedIndex = 1;
                var page = Ui.Field<object>(set, "page2");
                var grid = Ui.Field<DataGridView>(page, "dgv_subject");
                DataGridViewRow Row(string id) { return grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["subject_id"].Value == id); }
                Press(page, "btnAdd");
                var row = grid.Rows[grid.RowCount - 1];
                row.Cells["subject_id"].Value = "222103";
                row.Cells["subject_name"].Value = "进项税额(外购)";
                Choose(grid, row.Cells["subject_type"], "负债");
                Press(page, "btnSave");

                // 进项税: the rates of the POS lines and sales are offered; 13 % is ticked
                Choose(grid, Row("222103").Cells["subject_about"], "进项税");
                var tax = Ui.Field<DataGridView>(page, "dgv_subtax");
                // Rates come back as text, 0 then 0.13.
                Assert.Equal(new[] { "0", "0.13" }, tax.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells["TaxRate"].Value)));
                tax.Rows[1].Cells["is_select"].Value = "1";
                Press(page, "btnSave");

                // 供应商: the POS suppliers and customers, shown in the visible column
                Choose(grid, Row("2202").Cells["subject_about"], "供应商");
                var sup = Ui.Field<DataGridView>(page, "dgv_subsup");
                // Column 5 shows each record as [code]name and must be visible.
                Assert.Equal(new[] { "[C001]城西超市", "[S001]华南食品公司" }, sup.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[5].Value)));
                Assert.True(sup.Columns[5].Visible);
                sup.Rows[1].Cells["is_select"].Value = "1";
                Press(page, "btnSave");
                Choose(grid, Row("1405").Cells["subject_about"], "仓库");
                var stock = Ui.Field<DataGridView>(page, "dgv_substock");
                Assert.Equal(new[] { "[01]总店", "[02]东门店" }, stock.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[5].Value)));
                Assert.True(stock.Columns[5].Visible);
                // 1405 is set back to 不关联, with no save after it.
                Choose(grid, Row("1405").Cells["subject_about"], "不关联");
                Press(page, "btnClose");
            });
            // The combos stored codes: 负债 as 2, 进项税 as T and, for 2202, 供应商 as G.
            Assert.Equal(new object[] { "2", "T" }, sql.Query("select subject_type, subject_about from Finance_t_Subject where subject_id = '222103'").Rows[0].ItemArray);
            Assert.Equal(new object[] { "0.13" }, sql.Query("select TaxRate from Finance_t_Sub_Tax where Subject_ID = '222103' and is_select = '1'").Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
            Assert.Equal("G", sql.Query("select subject_about from Finance_t_Subject where subject_id = '2202'").Rows[0][0]);
            Assert.Equal("S001", sql.Query("select SupCust_no from Finance_t_Sub_SupCust where Subject_ID = '2202' and is_select = '1'").Rows[0][0]);
        }

        [Fact]
        public void Sheet_lines_deleted_and_chosen_in_combo_cells_reach_the_database()
        {
            // Without its base config row, DB becomes a sheet with no settings.
            sql.Query("delete from Finance_t_Sheet_BaseConfig where Sheet_ID = 'DB'");
            Settings(set =>
            {
                ((TabControl)set.Controls[0]).SelectedIndex = 2;
                var page = Ui.Field<object>(set, "page3");
                var tree = Ui.Field<TreeView>(page, "tv_sheet");
                // A sheet with no settings yet preselects the last of the four voucher words.
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Name == "DB");
                Assert.Equal("转", Ui.Field<ComboBox>(page, "cBox_voucher_word").SelectedValue);
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Name == "JH");
                var grid = Ui.Field<DataGridView>(page, "dgv_sheet");
                DataGridViewRow Row(string id) { return grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Subject_Id"].Value == id); }
                // The 222101 line is deleted, and 1405 gets 单据金额 and 含税, saved as D and H.
                grid.CurrentCell = Row("222101").Cells["Sequence"];
                Press(page, "btnDelete");
                Choose(grid, Row("1405").Cells["MoneyType"], "单据金额");
                Choose(grid, Row("1405").Cells["TaxType"], "含税");
                Press(page, "btnSave");
                // A line added and saved can be deleted before the sheet is chosen again.
                Press(page, "btnAdd");
                grid.Rows[grid.RowCount - 1].Cells["Subject_Id"].Value = "1002";
                Press(page, "btnSave");
                grid.CurrentCell = Row("1002").Cells["Sequence"];
                Press(page, "btnDelete");
                Press(page, "btnSave");
                Press(page, "btnClose");
            });
            var lines = sql.Query("select Subject_Id, MoneyType, TaxType from Finance_t_Sheet_SubjectConfig where Sheet_Id = 'JH' order by Sequence");
            // Lines are read in Sequence order and joined with | as Subject_Id|MoneyType|TaxType.
            Assert.Equal(new[] { "1405|D|H", "2202|C|H" }, lines.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void Subjects_are_added_saved_and_deleted_and_the_refusals_show()
        {
            var msgs = Settings(set =>
            {
                ((TabControl)set.Controls[0]).SelectedIndex = 1;
                var grid = Ui.Field<DataGridView>(Ui.Field<object>(set, "page2"), "dgv_subject");
                void Select(string id)
                {
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["subject_id"].Value == id).Cells[0];
                }
                // 2221 has child subjects and 1405 is used in sheet settings, so both deletes are
                // refused.
                Select("2221"); Press(Ui.Field<object>(set, "page2"), "btnDelete");
                Select("1405"); Press(Ui.Field<object>(set, "page2"), "btnDelete");
                {
                    Press(Ui.Field<object>(set, "page2"), "btnAdd");
                    var row = grid.Rows[grid.RowCount - 1];
                    row.Cells["subject_id"].Value = "6601";
                    row.Cells["subject_name"].Value = "销售费用";
                    // The new subject has type 5, level 1 and no parent.
                    row.Cells["subject_type"].Value = "5";
                    row.Cells["subject_level"].Value = "1";
                    row.Cells["subject_parentid"].Value = "";
                    Press(Ui.Field<object>(set, "page2"), "btnSave");
                }
                // Deleting the last row of the list: the row goes, and the selection stays inside the list.
                Assert.Equal("6601", grid.Rows[grid.RowCount - 1].Cells["subject_id"].Value);
                Select("6601"); Press(Ui.Field<object>(set, "page2"), "btnDelete");
                Assert.DoesNotContain(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["subject_id"].Value == "6601");
                Press(Ui.Field<object>(set, "page2"), "btnClose");
            });
            // The first four messages come in this order: the two refusals, the save, then the
            // delete confirmation. 删除成功！ follows later.
            Assert.Equal(new[] { "该科目存在有子科目，不允许删除！", "该科目在单据设置中已被引用，不允许删除！", "保存成功！", "请确认是否删除当前选中行的数据？" },
                msgs.Take(4).ToArray());
            Assert.Contains("删除成功！", msgs);
            Assert.Empty(sql.Query("select subject_name from Finance_t_Subject where subject_id = '6601'").Rows);
            // Saving one subject leaves the links of the others as they were.
            Assert.Single(sql.Query("select TaxRate from Finance_t_Sub_Tax where Subject_ID = '222101' and is_select = '1'").Rows);
            Assert.Single(sql.Query("select pay_way from Finance_t_Sub_Pay where Subject_ID = '1001' and is_select = '1'").Rows);
        }
    }
}
