/*
 * Loads MideVel.ini settings into the static MideVelParm properties when the form opens, builds
 * the voucher grid and dt_export for the configured finance interface, and runs the query side of
 * the form. The sheet type, date range, branch and supplier/customer filters list sheets into
 * dgv_sheet. The checked rows are then read as detail into dt_sheettmp, or the date range is read
 * as item sales into dt_saletmp, and only one detail grid is visible at a time. autotrans switches
 * error reporting from message boxes to automsg, and changing the sheet type discards detail
 * already loaded.
 */
using System;
using System.Data;
using System.Windows.Forms;
using midevel.GalreBex;

namespace midevel
{
    public partial class MideVelForm : Form
    {
        private DataTable dt_export;
        private DataTable dt_sheettmp = new DataTable();
        private DataTable dt_saletmp = new DataTable();
        private DataTable dt_branch;
        private bool transall = false;
        /// <summary>
        /// When true, the detail loaders store errors in automsg instead of showing a message box.
        /// </summary>
        private bool autotrans = false;
        private string automsg = "";
        private string itemcls_fliter = "";
        private string cz_branch = "";
        /// <summary>
        /// "*" stands for all branches and matches the initial "[*]" text in tb_branchno;
        /// BranchParm turns it into the "%" pattern passed to the queries.
        /// </summary>
        private string branchnos = "*";
        private string isbranchall = "1";
        private string cz_pingzheng = "";
        private string branchisdept = "";

        /// <summary>
        /// MideVel.ini [app_env] 中按 MideVelParm 属性名保存的字符串设置
        /// </summary>
        private static readonly string[] IniStrings = {
            "SeverNameSet", "PortSet", "DatabaseSet", "InterfaceType", "GroupBySubject", "OneVoucherNum", "AutoTran",
            "AutoTimer", "AutoDay", "acexport_u8", "gs_ac_u8_id", "gs_opername", "DisplayAmt", "XLSCustNo", "ShopAdminId",
            "KeeUrl", "Keedate", "KeePort", "KeeUser", "KeeZp", "KeeHszj", "WordFlag", "InterfaceFileType",
            "SeverName_Yongy", "Port_Yongy", "Database_Yongy", "Uid_Yongy", "PassWord_Yongy", "Conect_Yongy" };

        public MideVelForm()
        {
            InitializeComponent();
        }

        private void MideVelForm_Load(object sender, EventArgs e)
        {
            string err = "";
            MideVelParm.FileDir = Environment.CurrentDirectory;
            MideVelIniFile ini = new MideVelIniFile(MideVelParm.FileDir + "\\MideVel.ini");
            // Upper-cased so that the later "XLS" check ignores the case used in the file.
            MideVelParm.VsersionSet = ini.ReadString("app_env", "VsersionSet", "").Trim().ToUpper();
            GetDbConnectParm();
            // Each name must be a static string property of MideVelParm, or GetProperty returns
            // null and SetValue throws; missing keys become empty strings.
            foreach (string key in IniStrings)
                typeof(MideVelParm).GetProperty(key).SetValue(null, ini.ReadString("app_env", key, "").Trim(), null);
            if (MideVelParm.GroupBySubject == "") MideVelParm.GroupBySubject = "NO";
            if (MideVelParm.OneVoucherNum == "") MideVelParm.OneVoucherNum = "NO";
            // Only the exact, case-sensitive value YES checks the box, because these strings are
            // trimmed but not upper-cased.
            checkBox_auto.Checked = MideVelParm.AutoTran == "YES";
            MideVelParm.NextVoucherNum = Km_ConverHelper.StrToLong(ini.ReadString("app_env", "NextVoucherNum", "1"));
            MideVelParm.FNum = Km_ConverHelper.StrToInt(ini.ReadString("app_env", "FNum", "0"));
            MideVelParm.BSBaseIni = MideVelParm.FileDir + "\\" + ini.ReadString("app_env", "BSBaseIni", "BSBase.ini");
            try
            {
                string pwd = ini.ReadString("app_env", "KeePwd", "");
                // An empty stored password stays empty, and a decrypt failure is caught and also
                // leaves it empty.
                MideVelParm.KeePwd = pwd == "" ? "" : Km_Symmetric.Decrypt(pwd, "123456");
            }
            catch (Exception)
            {
                MideVelParm.KeePwd = "";
            }
            MideVelParm.XLSUrl = ini.ReadString("app_env", "url", "");
            // Built from the url key at this point, so a stored value X gives
            // X/financeService.svc.
            MideVelParm.PostUrl = MideVelParm.XLSUrl + "/financeService.svc";
            if (MideVelParm.VsersionSet == "XLS")
            {
                // 没有服务地址时先设置；再为本客户写入固定行（单据类型、核算项目类型等）
                if (MideVelParm.XLSUrl.Trim() == "")
                {
                    using (MideVelUrlSet urlSet = new MideVelUrlSet())
                    {
                        urlSet.ShowDialog();
                    }
                }
                // A non-empty error string ends Load here, so the branch list, dates, file type
                // and sheet types are never set up.
                err = Km_SqlHelper.BaseInsertData();
                if (err != "")
                {
                    MessageBox.Show(err, "提示信息");
                    return;
                }
            }
            cz_pingzheng = ini.ReadString("app_env", "cz_pingzheng", "");
            branchisdept = ini.ReadString("app_env", "branchisdept", "");
            isbranchall = ini.ReadString("app_env", "isbranchall", "1");
            MideVelParm.SubBranch = "%";
            MideVelParm.SubBranchName = "";

            dt_branch = new DataTable();
            dt_branch.Columns.Add("branch_no");
            dt_branch.Columns.Add("branch_name");
            tb_branchno.Text = "[*]所有仓库";

            DateTime today = DateTime.Today;
            dtp_from.Value = today;
            dtp_to.Value = today;
            dateTimePicker3.Value = today;
            // The current month always fits the 1 to 12 range of nud_fperiod.
            nud_fperiod.Value = today.Month;
            // Matched against the dot-prefixed items: ".csv" becomes ".CSV" at index 3, while an
            // empty or unknown value gives -1 and falls back to .DBF.
            int fileType = cbx_datatype.Items.IndexOf(MideVelParm.InterfaceFileType.ToUpper());
            cbx_datatype.SelectedIndex = fileType < 0 ? 0 : fileType;
            // 金蝶云登录设置按钮，按导出提示中的名称显示
            if (MideVelParm.InterfaceType == "金蝶K3Cloud") btn_kee.Text = "金蝶K3Cloud设置";

            InitFinanceType();

            DataTable sheetTypes = MideVelDao.GetSheetTypeList(ref err);
            if (err != "")
            {
                MessageBox.Show(err, "提示信息");
                return;
            }
            // InitProject runs unless bl_project is exactly the string true.
            if (ini.ReadString("app_env", "bl_project", "") != "true")
            {
                InitProject();
            }
            // 供应商/客户：空项为全部，其后为 "[编码]名称"
            cbx_supcust.Items.Add("");
            // Only project types 01 and 02 are listed, each as "[id]name", which SearchSheet
            // parses back to the id.
            foreach (DataRow row in MideVelDao.GetAllProjectList(ref err).Select("project_type in ('01','02')"))
                cbx_supcust.Items.Add("[" + row["jxc_id"].ToString().Trim() + "]" + row["jxc_name"].ToString().Trim());
            cbx_sheet.DisplayMember = "description";
            cbx_sheet.ValueMember = "Sheet_id";
            // DisplayMember and ValueMember are set before DataSource so that SelectedValue is the
            // Sheet_id; binding can raise SelectedIndexChanged, which then runs the first query.
            cbx_sheet.DataSource = sheetTypes;
        }

        /// <summary>
        /// 按财务软件类型建立凭证列和 dt_export（各列依表格顺序，最后是 numorder）
        /// </summary>
        private void InitFinanceType()
        {
            // An unknown interface type yields null and leaves the grid and dt_export unchanged,
            // so dt_export stays null if this first call finds no match.
            MideVel_Class finance = MideVel_Factory.GetInstance(MideVelParm.InterfaceType);
            if (finance != null)
            {
                dgv_export.Rows.Clear();
                finance.CreateGridView(ref dgv_export);
                dt_export = new DataTable();
                foreach (DataGridViewColumn col in dgv_export.Columns)
                    dt_export.Columns.Add(col.Name, typeof(string));
                dt_export.Columns.Add("numorder", typeof(int));
            }
        }

        /// <summary>
        /// 设置窗口关闭后重新载入单据类型和凭证列
        /// </summary>
        private void btn_set_Click(object sender, EventArgs e)
        {
            string err = "";
            using (MideVelSetForm setForm = new MideVelSetForm())
            {
                setForm.ShowDialog();
            }
            InitFinanceType();
            cbx_sheet.DataSource = MideVelDao.GetSheetTypeList(ref err);
        }

        private void btn_kee_Click(object sender, EventArgs e)
        {
            using (MideVelKeeForm keeForm = new MideVelKeeForm())
            {
                keeForm.ShowDialog();
            }
        }

        private void SetProgressBar(int ipos)
        {
            // When this is called off the UI thread, the call is re-sent through Invoke and runs
            // again on that thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new SetPos(SetProgressBar), new object[] { ipos });
            }
            else
            {
                // Clamping avoids the ArgumentOutOfRangeException that ProgressBar.Value throws
                // outside its range: with Maximum 100, 150 gives 100 and -5 gives 0.
                progressBar1.Value = Math.Max(0, Math.Min(ipos, progressBar1.Maximum));
            }
        }

        private void SetProgressBar2(int ipos)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SetPos2(SetProgressBar2), new object[] { ipos });
            }
            else
            {
                progressBar2.Value = Math.Max(0, Math.Min(ipos, progressBar2.Maximum));
            }
        }

        private string BranchParm()
        {
            // Any other value is passed through unchanged as the branch filter.
            return branchnos == "*" ? "%" : branchnos;
        }

        /// <summary>
        /// 列出所选类型、日期和门店中尚未转凭证的单据
        /// </summary>
        private void SearchSheet()
        {
            string msg = "";
            dgv_sheet.Rows.Clear();
            // With no sheet type selected, the grid stays empty after the clear above.
            if (cbx_sheet.SelectedValue == null || cbx_sheet.SelectedValue.ToString().Trim() == "")
            {
                return;
            }
            string supcust = cbx_supcust.SelectedIndex > 0 ? cbx_supcust.SelectedItem.ToString() : "";
            // The item "[S01]Shop" has "]" at index 4, so Substring(1, 3) yields S01; index 0 is
            // the blank item and means no filter.
            supcust = supcust == "" ? "" : supcust.Substring(1, supcust.IndexOf("]") - 1);
            DataTable dt = MideVelDao.GetSheetList("M", BranchParm(), cbx_sheet.SelectedValue.ToString().Trim(), "",
                dtp_from.Value.ToString("yyyy-MM-dd"), dtp_to.Value.ToString("yyyy-MM-dd"), ref msg, supcust);
            foreach (DataRow row in dt.Rows)
            {
                int i = dgv_sheet.Rows.Add();
                // New rows take the current select-all state, using the "1"/"0" values that the
                // check column maps to true and false.
                dgv_sheet.Rows[i].Cells["check_mk"].Value = cbx_all.Checked ? "1" : "0";
                dgv_sheet.Rows[i].Cells["sheet_no"].Value = row["sheet_no"].ToString().Trim();
                dgv_sheet.Rows[i].Cells["oper_date"].Value = row["oper_date"].ToString().Trim();
                dgv_sheet.Rows[i].Cells["branch_name"].Value = row["branch_name"].ToString().Trim();
                dgv_sheet.Rows[i].Cells["sheet_amount"].Value = row["sheet_amount"].ToString().Trim();
            }
        }

        /// <summary>
        /// 取勾选单据的明细到 dt_sheettmp；没有明细时返回 false（定时转凭证跳过该类型）
        /// </summary>
        private bool SearchSheetDetail()
        {
            string msg = "";
            string sheettype = cbx_sheet.SelectedValue.ToString().Trim();
            dt_sheettmp = new DataTable();
            for (int i = 0; i < dgv_sheet.Rows.Count; i++)
            {
                // Only rows whose check cell holds "1" are fetched, with one query per sheet
                // number.
                if (dgv_sheet.Rows[i].Cells["check_mk"].Value.ToString() != "1")
                {
                    continue;
                }
                DataTable dt = MideVelDao.GetSheetList("D", "", sheettype, dgv_sheet.Rows[i].Cells["sheet_no"].Value.ToString(), "", "", ref msg);
                if (msg != "")
                {
                    // The first failing sheet stops the loop; automsg keeps the message for the
                    // timed run, and a box is shown only outside that run.
                    automsg = msg;
                    if (!autotrans) MessageBox.Show(msg, "提示信息");
                    return false;
                }
                // Merge appends each sheet's rows, so dt_sheettmp ends as the union of all checked
                // sheets.
                dt_sheettmp.Merge(dt);
            }
            // When no row is checked, the table has no columns, so the type is queried again with
            // an empty sheet number instead.
            if (dt_sheettmp.Columns.Count == 0)
            {
                dt_sheettmp = MideVelDao.GetSheetList("D", "", sheettype, "", "", "", ref msg);
            }
            dgv_sale.Visible = false;
            dgv_detail.Visible = true;
            dgv_detail.DataSource = dt_sheettmp;
            // Returns false for no rows, and also, above, for a query error.
            return dt_sheettmp.Rows.Count > 0;
        }

        /// <summary>
        /// 取日期范围内所选门店的商品销售到 dt_saletmp
        /// </summary>
        private bool SearchSaleDetail()
        {
            string msg = "";
            // Ignores the checked sheets: mode S with ItemSale covers every sale in the date range
            // for the branch filter.
            dt_saletmp = MideVelDao.GetSheetList("S", BranchParm(), "ItemSale", "", dtp_from.Value.ToString("yyyy-MM-dd"), dtp_to.Value.ToString("yyyy-MM-dd"), ref msg);
            if (msg != "")
            {
                automsg = msg;
                if (!autotrans) MessageBox.Show(msg, "提示信息");
                return false;
            }
            dgv_detail.Visible = false;
            dgv_sale.Visible = true;
            dgv_sale.DataSource = dt_saletmp;
            return dt_saletmp.Rows.Count > 0;
        }

        private void cbx_sheet_SelectedIndexChanged(object sender, EventArgs e)
        {
            // During DataSource binding, SelectedValue can be null or the DataRowView itself, and
            // both are ignored.
            if (cbx_sheet.SelectedValue == null || cbx_sheet.SelectedValue is DataRowView)
            {
                return;
            }
            MideVelParm.SheetType = cbx_sheet.SelectedValue.ToString().Trim();
            // 换类型后上一次查询的明细作废，转凭证须重新查询
            dt_sheettmp = new DataTable();
            dt_saletmp = new DataTable();
            dgv_detail.DataSource = dt_sheettmp;
            dgv_sale.DataSource = dt_saletmp;
            SearchSheet();
        }

        /// <summary>
        /// 日期范围或供应商/客户改变后重新列出单据（定时转凭证逐日改日期）
        /// </summary>
        private void dtp_ValueChanged(object sender, EventArgs e)
        {
            // Load sets the date pickers before binding cbx_sheet, so this guard keeps those early
            // changes from running a query.
            if (cbx_sheet.DataSource != null)
            {
                SearchSheet();
            }
        }

        private void btn_select_Click(object sender, EventArgs e)
        {
            SearchDetail();
        }

        private void btn_close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cbx_all_CheckedChanged(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dgv_sheet.Rows)
            {
                // Overwrites every row, including rows checked by hand.
                row.Cells["check_mk"].Value = cbx_all.Checked ? "1" : "0";
            }
        }
    }
}
