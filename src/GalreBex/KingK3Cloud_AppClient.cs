/*
 * Exports voucher rows from a DataGridView into an Excel import file built from a template
 * workbook. Export turns the grid into a DataTable and hands it to Interface_File_K3Cloud, which
 * builds the output path, calls WriteExcel_K3Cloud and reports the result in a message box.
 * WriteExcel_K3Cloud opens the template through Excel interop, sorts the rows by date, writes a
 * header block for each voucher and one entry line for each row, then saves the workbook under the
 * output name. The li_voucher_count field carries the number of vouchers written back to
 * Interface_File_K3Cloud, which adds it to MideVelParm.NextVoucherNum and stores the new value in
 * MideVel.ini.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using System.IO;

namespace midevel.GalreBex
{
    ///<summary>
    ///金蝶K3Cloud_V6.0使用
    ///</summary>
    public class KingK3Cloud_AppClient : MideVel_Class
    {
        /// <summary>
        /// The text before ClaseSplit must match MideVelParm.InterfaceType exactly, because
        /// WriteExcel_K3Cloud only writes the workbook when that comparison holds.
        /// </summary>
        public static string FinanceType = "金蝶K3Cloud_V6.0使用" + MideVelFcreate.ClaseSplit + "KingK3Cloud_AppClient";

        ///<summary>
        ///导出接口文件
        ///</summary>
        ///<param name="dgv">数据集</param>
        public override bool Export(DataGridView dgv)
        {
            // Export returns true once this call returns. A failed write is reported only through
            // the message box, while an exception thrown during the Excel work passes straight out
            // of Export.
            Interface_File_K3Cloud(GetDgvToTable(dgv));
            return true;
        }
        ///<summary>
        ///创建DataGrid列
        ///</summary>
        ///<param name="dgv">数据集</param>
        public override bool CreateGridView(ref DataGridView dgv)
        {
            // WriteExcel_K3Cloud reads several of these columns by name: fnum, fdate, fgroup,
            // facctid, fexp, fdebit, fcredit and fclsname, fobjid and fobjname 1 to 3. Renaming
            // any of them breaks those lookups. Unlike the other classes in this folder, this
            // export sets no columnTypes table.
            string[] dgvString = {"fdate","ftransdate","fperiod","fgroup","fnum","fentryid","fexp",
                                   "facctid","fclsname1","fobjid1","fobjname1","fclsname2","fobjid2","fobjname2","fclsname3","fobjid3","fobjname3","fclsname4","fobjid4","fobjname4",
                                   "fclsname5","fobjid5","fobjname5","fclsname6","fobjid6","fobjname6","fclsname7","fobjid7","fobjname7","fclsname8","fobjid8","fobjname8","fclsname9",
                                   "fobjid9","fobjname9","fclsname10","fobjid10","fobjname10","fclsname11","fobjid11","fobjname11","fclsname12","fobjid12","fobjname12","fclsname13",
                                   "fobjid13","fobjname13","fclsname14","fobjid14","fobjname14","fclsname15","fobjid15","fobjname15","ftransid","fcyid","fexchrate","fdc","ffcyamt",
                                   "fqty","fprice","fdebit","fcredit","fsettlcode","fsettleno","fprepare","fpay","fcash","fposter","fchecker","fattchment","fposted","fmodule","fdeleted",
                                   "fserialno","funitname","freference","fcashflow","fhandler","fexrttype"};
            CreateDGVColumn(ref dgv,dgvString);
            return false;
        }
        #region 生成K3Cloud凭证接口文件
        ///<summary>
        ///生成凭证接口文件
        ///</summary>
        ///<param name="dt">用于生成接口文件的数据集</param>
        public void Interface_File_K3Cloud(System.Data.DataTable dt)
        {
            string ls_msg = "";
            // The three parts are joined as they are, so a FilePath without a trailing separator
            // merges FileName into the last folder name.
            string ls_file_name = MideVelParm.FilePath + MideVelParm.FileName + ".xls";
            // The ini path is resolved against the process's current directory, so a different
            // working directory moves where the voucher counter is read and written.
            MideVelIniFile finance_ini = new MideVelIniFile(System.Environment.CurrentDirectory + @"\MideVel.ini");
            // A return of 1 means the workbook was saved, and -1 comes with a reason in ls_msg. An
            // exception from the Excel work is not caught here, so it skips both message boxes and
            // the counter update.
            int li_ret = WriteExcel_K3Cloud(dt, ls_file_name, ref ls_msg);
            if (li_ret == 1)
            {
                System.Windows.Forms.MessageBox.Show("接口文件名为：" + ls_file_name + "\n\n接口文件生成成功！", "提示信息");
            }
            else
            {
                ls_msg = "凭证信息写入模版失败,错误信息为:" + ls_msg;
                System.Windows.Forms.MessageBox.Show(ls_msg, "提示信息");
            }
            // The voucher number advances by the number of vouchers in the file after a
            // successful export.
            if (li_ret == 1)
            {
                // With NextVoucherNum at 42 and three vouchers written, the file holds 000042 to
                // 000044 and the value becomes 45.
                MideVelParm.NextVoucherNum += li_voucher_count;
                // The new number is saved to MideVel.ini in the current directory, so it
                // carries over to the next session. A failed export leaves both the memory value
                // and the file unchanged.
                finance_ini.IniWriteValue("app_env", "NextVoucherNum", MideVelParm.NextVoucherNum.ToString());
            }
        }
        ///<summary>
        ///将凭证数据写入K3Cloud模版并另存为接口文件
        ///</summary>
        ///<param name="dt">凭证数据集</param>
        ///<param name="as_file_name">接口文件名</param>
        ///<param name="as_msg">错误信息</param>
        private int li_voucher_count;
        /// <summary>
        /// Returns -1 with as_msg set when the template file is missing, and 1 otherwise.
        /// li_voucher_count is reset to zero on entry and raised once for each voucher header
        /// written, and the caller reads it after the call.
        /// </summary>
        private int WriteExcel_K3Cloud(System.Data.DataTable dt, string as_file_name, ref string as_msg)
        {
            string ls_excel_name, ls_account_code, ls_account_name, ls_fnum;
            string ls_msg = "";
            string ls_fexp = "";
            string ls_flag_combine = "";
            // li_count_row starts at 2 and is raised before each row is written, so data begins on
            // sheet row 3 and the first two template rows are left as they are. li_row_index
            // numbers the entries within one voucher.
            int li_row_index = 1, li_count_row = 2;
            li_voucher_count = 0;

            // For any other InterfaceType the whole block is skipped, and the method returns 1
            // with no workbook written and li_voucher_count still zero.
            if (MideVelParm.InterfaceType == "金蝶K3Cloud_V6.0使用")
            {
                ls_excel_name = System.Environment.CurrentDirectory + @"\金蝶K3Cloud6.0模板.xls";
                if (!File.Exists(ls_excel_name))
                {
                    as_msg = "模版文件【金蝶K3Cloud6.0模板.xls】不存在!";
                    return -1;
                }

                // This table supplies the Subject_Name written beside each row's facctid further
                // down.
                System.Data.DataTable dt_base_config = MideVelDao.GetSheetBaseConfig("%", "05", ref ls_msg);      //取科目名称
                string ls_so_protype = "";      //部门
                string ls_emp_protype = "";     //人员
                string ls_proj_protype = "";    //最末级明细项目
                string ls_cost_protype = "";    //成本中心
                string ls_cls_name, ls_obj_id, ls_obj_name;
                // The four ids are turned into the protype_voucher names that each row's fclsname
                // values are compared against. An id with no row leaves its name empty, and an
                // empty name then equals any blank fclsname in the dimension loops.
                System.Data.DataTable dt_project = MideVelDao.GetProjectTypeList(ref ls_msg);
                DataRow[] dr_data = dt_project.Select("ProType_id = '01'");
                if (dr_data.Length > 0)
                {
                    ls_so_protype = dr_data[0]["protype_voucher"].ToString().Trim();
                }

                dr_data = dt_project.Select("ProType_id = '02'");
                if (dr_data.Length > 0)
                {
                    ls_emp_protype = dr_data[0]["protype_voucher"].ToString().Trim();
                }

                dr_data = dt_project.Select("ProType_id = '03'");
                if (dr_data.Length > 0)
                {
                    ls_proj_protype = dr_data[0]["protype_voucher"].ToString().Trim();
                }

                dr_data = dt_project.Select("ProType_id = '04'");
                if (dr_data.Length > 0)
                {
                    ls_cost_protype = dr_data[0]["protype_voucher"].ToString().Trim();
                }

                Microsoft.Office.Interop.Excel.Application excel = null;
                // Excel runs hidden, with alerts and overwrite prompts turned off, so SaveAs
                // replaces an existing file of the same name without asking.
                excel = new Microsoft.Office.Interop.Excel.Application();
                excel.Visible = false;
                excel.DisplayAlerts = false;
                excel.AlertBeforeOverwriting = false;
                if (excel == null)
                {
                    as_msg = "创建连接Excel应用失败！";
                    return -1;
                }
                Workbook workbook = null;
                Worksheet sheet = null;
                try
                {
                // The third argument opens the template writable. The filled workbook is only
                // saved under as_file_name, so the template on disk keeps its content.
                workbook = excel.Workbooks.Open(ls_excel_name, Type.Missing, false, Type.Missing, Type.Missing, Type.Missing
                , Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                // Every value goes to this one sheet, and its name must match the sheet name in
                // the template exactly.
                sheet = workbook.Sheets["凭证#单据头(FBillHead)"] as Worksheet;

                // Rows are sorted by fdate only. The entries of one voucher must sit next to each
                // other after this sort, because the grouping below compares each fnum only with
                // the fnum of the row before it.
                System.Data.DataView dv = dt.DefaultView;
                dv.Sort = "fdate Asc";//排序
                dt = dv.ToTable();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    li_count_row++;
                    ls_account_code = dt.Rows[i]["facctid"].ToString().Trim();
                    // Single quotes are doubled so that the code stays a valid literal in the
                    // Select filter. An account code with no matching Subject_ID gives an empty
                    // array, and the [0] index then throws. The finally block still quits Excel.
                    ls_account_name = dt_base_config.Select("Subject_ID='" + ls_account_code.Replace("'", "''") + "'")[0]["Subject_Name"].ToString().Trim();
                    //凭证头
                    ls_fnum = dt.Rows[i]["fnum"].ToString().Trim();
                    // A new voucher starts whenever fnum differs from the previous row's fnum. For
                    // fnum values 5, 5, 7, 5 the entry numbers are 1, 2, 1, 1, and three headers
                    // are written.
                    if (ls_flag_combine == "" || ls_flag_combine != ls_fnum)
                    {
                        li_row_index = 1;
                    }
                    else if (ls_flag_combine != "" && ls_flag_combine == ls_fnum)
                    {
                        li_row_index++;
                    }
                    ls_flag_combine = ls_fnum;
                    // Header columns 1 to 18 are filled only on the first row of a voucher. Later
                    // rows of the same voucher leave those cells as they are in the template.
                    if (li_row_index == 1)
                    {
                        // The number is zero-padded to six digits, so 42 becomes 000042. Each
                        // header in this run takes the next number.
                        sheet.Cells[li_count_row, 1] = (MideVelParm.NextVoucherNum + li_voucher_count).ToString("000000");
                        li_voucher_count++;
                        sheet.Cells[li_count_row, 2] = MideVelParm.KeeZp;
                        sheet.Cells[li_count_row, 3] = "";
                        // fdate must convert to a DateTime, and a DBNull value makes
                        // Convert.ToDateTime throw InvalidCastException.
                        sheet.Cells[li_count_row, 4] = Convert.ToDateTime(dt.Rows[i]["fdate"]).ToString("yyyy-MM-dd");
                        sheet.Cells[li_count_row, 5] = dt.Rows[i]["fgroup"].ToString().Trim();
                        sheet.Cells[li_count_row, 6] = "";
                        sheet.Cells[li_count_row, 7] = ls_fnum;
                        sheet.Cells[li_count_row, 8] = "false";
                        sheet.Cells[li_count_row, 9] = "PRE001";
                        sheet.Cells[li_count_row, 10] = "人民币";
                        sheet.Cells[li_count_row, 11] = MideVelParm.KeeHszj;
                        sheet.Cells[li_count_row, 12] = "";
                        // Column 13 gets the date of the export run, not the voucher date.
                        sheet.Cells[li_count_row, 13] = DateTime.Now.ToString("yyyy-MM-dd");
                        sheet.Cells[li_count_row, 14] = "";
                        sheet.Cells[li_count_row, 15] = "false";
                        sheet.Cells[li_count_row, 16] = "false";
                        sheet.Cells[li_count_row, 17] = "";
                        sheet.Cells[li_count_row, 18] = "false";
                    }
                    //凭证体
                    sheet.Cells[li_count_row, 19] = "";
                    // This entry number restarts at 1 for each new fnum.
                    sheet.Cells[li_count_row, 20] = li_row_index;

                    // When more than one of the three dimensions is a cost or project type, the
                    // last one wins. ls_fexp starts empty on each row.
                    ls_fexp = "";
                    // Only dimension groups 1 to 3 are read. The values in fclsname4 to fclsname15
                    // never reach the sheet.
                    for (int k = 1; k <= 3; k++)
                    {
                        ls_cls_name = dt.Rows[i]["fclsname" + k.ToString()].ToString().Trim();
                        ls_obj_id = dt.Rows[i]["fobjid" + k.ToString()].ToString().Trim();
                        ls_obj_name = dt.Rows[i]["fobjname" + k.ToString()].ToString().Trim();
                        if (ls_cls_name == ls_cost_protype || ls_cls_name == ls_proj_protype)
                        {
                            ls_fexp = ls_obj_name;
                        }
                    }

                    // The explanation joins the date text, the cost or project object name and
                    // fexp, with no separators between them.
                    sheet.Cells[li_count_row, 21] = Convert.ToDateTime(dt.Rows[i]["fdate"]).ToString("yyyy-MM-dd") + ls_fexp + dt.Rows[i]["fexp"].ToString().Trim();
                    sheet.Cells[li_count_row, 22] = ls_account_code;
                    sheet.Cells[li_count_row, 23] = ls_account_name;
                    sheet.Cells[li_count_row, 24] = "";
                    sheet.Cells[li_count_row, 25] = "";
                    sheet.Cells[li_count_row, 26] = "";
                    sheet.Cells[li_count_row, 27] = "";
                    sheet.Cells[li_count_row, 28] = "";
                    sheet.Cells[li_count_row, 29] = "";
                    sheet.Cells[li_count_row, 30] = "";
                    sheet.Cells[li_count_row, 31] = "";
                    sheet.Cells[li_count_row, 32] = "";
                    sheet.Cells[li_count_row, 33] = "";
                    // Because of the else-if order, a class name is checked first against the
                    // employee type, then the department type, then the cost or project types. If
                    // two groups fall into the same category, the group with the higher k
                    // overwrites the cells written by the lower one.
                    for (int k = 1; k <= 3; k++)
                    {
                        ls_cls_name = dt.Rows[i]["fclsname" + k.ToString()].ToString().Trim();
                        ls_obj_id = dt.Rows[i]["fobjid" + k.ToString()].ToString().Trim();
                        ls_obj_name = dt.Rows[i]["fobjname" + k.ToString()].ToString().Trim();
                        // An employee match goes to columns 34-35 and a department (so-type)
                        // match to columns 36-37.
                        if (ls_cls_name == ls_emp_protype)
                        {
                            sheet.Cells[li_count_row, 34] = ls_obj_id;
                            sheet.Cells[li_count_row, 35] = ls_obj_name;
                        }
                        else if (ls_cls_name == ls_so_protype)
                        {
                            sheet.Cells[li_count_row, 36] = ls_obj_id;
                            sheet.Cells[li_count_row, 37] = ls_obj_name;
                        }
                        else if (ls_cls_name == ls_cost_protype || ls_cls_name == ls_proj_protype)
                        {
                            sheet.Cells[li_count_row, 38] = ls_obj_id;
                            sheet.Cells[li_count_row, 39] = ls_obj_name;
                        }
                    }
                    sheet.Cells[li_count_row, 40] = "PRE001";
                    sheet.Cells[li_count_row, 41] = "人民币";
                    sheet.Cells[li_count_row, 42] = "HLTX01_SYS";
                    sheet.Cells[li_count_row, 43] = "固定汇率";
                    sheet.Cells[li_count_row, 44] = "1";
                    sheet.Cells[li_count_row, 45] = "";
                    sheet.Cells[li_count_row, 46] = "";
                    sheet.Cells[li_count_row, 47] = "";
                    sheet.Cells[li_count_row, 48] = "";

                    // Math.Round without a mode uses banker's rounding, so 2.345 becomes 2.34 and
                    // 2.355 becomes 2.36. The same rounded debit goes into both debit columns. A
                    // DBNull in fdebit or fcredit makes Convert.ToDecimal throw.
                    sheet.Cells[li_count_row, 49] = Math.Round(Convert.ToDecimal(dt.Rows[i]["fdebit"]), 2).ToString().Trim();     //原币借方
                    sheet.Cells[li_count_row, 50] = Math.Round(Convert.ToDecimal(dt.Rows[i]["fdebit"]), 2).ToString().Trim();     //本位币借方
                    sheet.Cells[li_count_row, 51] = Math.Round(Convert.ToDecimal(dt.Rows[i]["fcredit"]), 2).ToString();      //本位币贷方
                    sheet.Cells[li_count_row, 52] = "true";
                }
                #region 保存文件,释放资源
                // The copy is saved with no explicit file format, so Excel picks the format it
                // uses by default for SaveAs.
                workbook.SaveAs(as_file_name, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // Close is reached only when every row was written. After an exception the
                // workbook stays open until Quit in the finally block ends Excel.
                workbook.Close(Type.Missing, Type.Missing, Type.Missing);
                // Quit runs in the finally block, also when an exception is thrown earlier.
                }
                finally
                {
                    excel.Quit();
                }
                #endregion
            }
            // 1 is reached only after SaveAs and Close have finished, or when the type check
            // skipped the whole block.
            return 1;
        }
        #endregion 生成K3Cloud凭证接口文件
    }
}
