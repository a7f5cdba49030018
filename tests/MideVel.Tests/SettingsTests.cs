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
            app.Start();
        }

        public void Dispose() { app.Dispose(); sql.Dispose(); }

        /// <summary>Opens the settings window from 设置 and runs the steps on it; the last step must close it.</summary>
        System.Collections.Generic.List<string> Settings(params Action<MideVelSetForm>[] steps)
        {
            int step = 0;
            Exception failed = null;
            var msgs = app.Click("btn_set", f =>
            {
                var set = f as MideVelSetForm;
                if (set == null || step >= steps.Length) return;
                try { steps[step++](set); }
                catch (Exception e) { failed = e; set.Close(); }
            });
            if (failed != null) throw new Exception("settings step " + step + " failed", failed);
            Assert.Equal(steps.Length, step);
            return msgs;
        }

        static void Press(object page, string button) { Ui.Click(Ui.Field<Button>(page, button)); }

        string ProjectName(string type, string id)
        {
            return (string)sql.Query("select jxc_name from Finance_t_Project where project_type = '" + type + "' and jxc_id = '" + id + "'").Rows[0][0];
        }

        [Fact]
        public void Project_codes_are_listed_edited_saved_and_the_window_closes_from_the_page()
        {
            Settings(set =>
            {
                var grid = Ui.Field<DataGridView>(Ui.Field<object>(set, "page1"), "dgv_project");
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
            sql.Query("insert into Finance_t_Project (jxc_id,jxc_name,project_type,project_id) values ('01','总店','03','01'); insert into Finance_t_Project (jxc_id,jxc_name,project_type,project_id) values ('01','生鲜部','04','D01')");
            sql.Query("update pos_department set dept_name = '熟食部' where dept_no = '01'");
            Settings(set => Press(Ui.Field<object>(set, "page1"), "btnClose"));
            Assert.Equal("总店", ProjectName("03", "01"));
            Assert.Equal("熟食部", ProjectName("04", "01"));
        }

        [Fact]
        public void Archive_sync_adds_new_pos_records_and_the_page_shows_them()
        {
            Settings(set =>
            {
                sql.Query("insert into pos_branch values ('03', '西门店')");
                Press(Ui.Field<object>(set, "page1"), "btn_syn");
                var end = DateTime.Now.AddSeconds(20);
                while (Application.OpenForms.OfType<Form>().Any(f => f.GetType().Name == "MideVelSynFrom") && DateTime.Now < end) AppHost.Pump(50);
            }, set =>
            {
                var grid = Ui.Field<DataGridView>(Ui.Field<object>(set, "page1"), "dgv_project");
                Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["jxc_name"].Value == "西门店");
                Press(Ui.Field<object>(set, "page1"), "btnClose");
            });
            Assert.Equal("西门店", ProjectName("03", "03"));
        }

        [Fact]
        public void Sheet_settings_saved_on_the_sheet_page_drive_the_conversion()
        {
            Settings(set =>
            {
                var tabs = (TabControl)set.Controls[0];
                tabs.SelectedIndex = 2;
                var tree = Ui.Field<TreeView>(Ui.Field<object>(set, "page3"), "tv_sheet");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Name == "JH");
                Ui.Field<ComboBox>(Ui.Field<object>(set, "page3"), "cBox_voucher_word").SelectedValue = "转";
                var lines = Ui.Field<DataTable>(Ui.Field<object>(set, "page3"), "dtSheetDetail");
                lines.Select("Subject_Id = '2202'")[0]["Subject_Id"] = "1002";
                Press(Ui.Field<object>(set, "page3"), "btnSave");
                Press(Ui.Field<object>(set, "page3"), "btnClose");
            });
            Assert.Equal("转", sql.Query("select Voucher_Word from Finance_t_Sheet_BaseConfig where Sheet_ID = 'JH'").Rows[0][0]);
            app.Convert("JH");
            var rows = app.Get<DataGridView>("dgv_export").Rows.Cast<DataGridViewRow>().Where(r => Convert.ToString(r.Cells["flow_no"].Value) != "合计").ToList();
            Assert.All(rows, r => Assert.Equal("转", r.Cells["fgroup"].Value));
            Assert.Contains(rows, r => (string)r.Cells["facctid"].Value == "1002" && Km_ConverHelper.StrToDecimal(r.Cells["fcredit"].Value) == 339m);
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
                Select("2221"); Press(Ui.Field<object>(set, "page2"), "btnDelete");
                Select("1405"); Press(Ui.Field<object>(set, "page2"), "btnDelete");
                {
                    Press(Ui.Field<object>(set, "page2"), "btnAdd");
                    var row = grid.Rows[grid.RowCount - 1];
                    row.Cells["subject_id"].Value = "222103";
                    row.Cells["subject_name"].Value = "未交增值税";
                    row.Cells["subject_type"].Value = "2";
                    row.Cells["subject_level"].Value = "2";
                    row.Cells["subject_parentid"].Value = "2221";
                    Press(Ui.Field<object>(set, "page2"), "btnSave");
                }
                // Deleting the last row of the list: the row goes, and the selection stays inside the list.
                Select("222103"); Press(Ui.Field<object>(set, "page2"), "btnDelete");
                Assert.DoesNotContain(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["subject_id"].Value == "222103");
                Press(Ui.Field<object>(set, "page2"), "btnClose");
            });
            Assert.Equal(new[] { "该科目存在有子科目，不允许删除！", "该科目在单据设置中已被引用，不允许删除！", "保存成功！", "请确认是否删除当前选中行的数据？" },
                msgs.Take(4).ToArray());
            Assert.Equal("2221", sql.Query("select subject_parentid from Finance_t_Subject where subject_id = '222103'").Rows[0][0]);
            // Saving one subject leaves the links of the others as they were.
            Assert.Single(sql.Query("select TaxRate from Finance_t_Sub_Tax where Subject_ID = '222101' and is_select = '1'").Rows);
            Assert.Single(sql.Query("select pay_way from Finance_t_Sub_Pay where Subject_ID = '1001' and is_select = '1'").Rows);
        }
    }
}
