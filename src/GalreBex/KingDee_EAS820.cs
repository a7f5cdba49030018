/*
 * Builds a two-sheet Excel import file from the voucher rows shown in a DataGridView. Export
 * copies the grid into a DataTable, and Interface_File_Eas_820 builds the target path and reports
 * the writer's result in a message box. writeexcel_Eas_820 opens the template through Excel
 * interop and makes two passes over the same rows. The first pass fills the voucher sheet, and the
 * second fills the cash-flow sheet, with its own entry and counter numbering. Department, currency
 * code and analysis-type codes come from MideVelParm, an ini file and MideVelDao lookups. Excel is
 * quit in a finally block.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace midevel.GalreBex
{
    /// <summary>
    /// 金蝶EAS8.2.0导出选项
    /// </summary>
    public class KingDee_EAS820 : MideVel_Class
    {
        /// <summary>
        /// Display label and class name in one string, separated by an asterisk.
        /// </summary>
        public static string FinanceType = "金蝶EAS 8.2.0*KingDee_EAS820";

        /// <summary>
        /// Always returns true. Any exception from the writer propagates out of this method,
        /// because Interface_File_Eas_820 has no try/catch.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            //从接口表中获得接口数据
            DataTable dt = GetDgvToTable(dgv);

            //1.生成金蝶EAS8.2.0接口文件
            Interface_File_Eas_820(dt);

            return true;
        }

        /// <summary>
        /// 生成金蝶EAS8.2.0接口文件
        /// </summary>
        /// <param name="dt">数据表</param>
        public void Interface_File_Eas_820(DataTable dt)
        {
            // Filled only by the writer when it returns -1; it is shown in the failure message.
            string as_msg = "";

            //拼接接口文件的文件名
            string v_filename = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType.ToLower();

            //根据模版文件和配置文件中的参数来生成接口文件          
            if (writeexcel_Eas_820(dt, v_filename, ref as_msg) == 1)
            {
                MessageBox.Show("接口文件名为：" + v_filename + "\n\n接口文件生成成功！", "提示信息");
            }
            else
            {
                MessageBox.Show("凭证信息写入模版失败,错误信息为:" + as_msg, "提示信息");
            }
        }

        /// <summary>
        /// 将接口表数据生成金蝶EAS8.2.0接口文件
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <param name="sfile">接口文件名</param>
        /// <param name="as_msg">错误信息</param>
        /// <returns>返回小于0：失败,大于0：成功</returns>
        public int writeexcel_Eas_820(DataTable dt, string sfile, ref string as_msg)
        {
            string v_filename;

            string ls_msg = "";
            string sproject_id = "";
            string sacctid = "";
            string sobjname = "";
            string snum = "";
            string sold = "";
            string scash_old = "";

            // Rows are written from sheet row 2 onward. Both counters are reset before the
            // cash-flow pass.
            int i_row = 1;
            int i_seq = 0;

            // Reads Coin_no from the app_env section of MideVel.ini, falling back to "BB01". The
            // value goes to column 10 of the voucher sheet and column 6 of the cash-flow sheet.
            var MideVelIni = new MideVelIniFile(MideVelParm.FileDir + "\\MideVel.ini");

            sproject_id = MideVelIni.ReadString("app_env", "Coin_no", "BB01");

            // When InterfaceType does not match this label, nothing is written and the method
            // still returns 1.
            if (MideVelParm.InterfaceType == "金蝶EAS 8.2.0")
            {
                // The template is read from the current working directory. Only a copy is saved,
                // under sfile.
                v_filename = System.Environment.CurrentDirectory + @"\金蝶EAS 8.2.0导出导入模板.xls";

                if (!File.Exists(v_filename))
                {
                    as_msg = v_filename + " 模版文件不存在!";

                    return -1;
                }

                //科目list
                MideVelDao.GetSheetBaseConfig("%", "05", ref ls_msg);
                //项目list
                DataTable dt_project = MideVelDao.GetProjectListByType(ref ls_msg);

                string expclass_custtype = "";
                string expclass_suptype = "";
                string expclass_stafftype = "";
                string expclass_warehousetype = "";

                //核算项目类型list
                DataTable dt_projecttype_list = MideVelDao.GetProjectTypeList(ref ls_msg);
                //客户核算
                DataRow[] dra = dt_projecttype_list.Select("ProType_id = '01'");
                if (dra.Length > 0)
                {
                    expclass_custtype = dra[0]["protype_voucher"].ToString().Trim();
                }
                //供应商核算
                dra = dt_projecttype_list.Select("ProType_id = '02'");
                if (dra.Length > 0)
                {
                    expclass_suptype = dra[0]["protype_voucher"].ToString().Trim();
                }
                //部门核算
                dra = dt_projecttype_list.Select("ProType_id = '03'");
                if (dra.Length > 0)
                {
                    expclass_warehousetype = dra[0]["protype_voucher"].ToString().Trim();
                }
                //职员核算
                dra = dt_projecttype_list.Select("ProType_id = '04'");
                if (dra.Length > 0)
                {
                    expclass_stafftype = dra[0]["protype_voucher"].ToString().Trim();
                }

                // Excel is hidden and its prompts are disabled, so Open and SaveAs run without
                // dialogs.
                Microsoft.Office.Interop.Excel.Application xApplication = new Microsoft.Office.Interop.Excel.Application();
                xApplication.Visible = false;
                xApplication.DisplayAlerts = false;
                xApplication.AlertBeforeOverwriting = false;

                if (xApplication == null)
                {
                    as_msg = "创建连接Excel应用失败！";

                    return -1;
                }

                Microsoft.Office.Interop.Excel.Workbook xWorkBook = null;
                Microsoft.Office.Interop.Excel.Worksheet xWorkSheet = null;

                try
                {
                xWorkBook = xApplication.Workbooks.Open(v_filename);
                // The template must hold both a 凭证 sheet and a 现金流量 sheet, which are filled in
                // that order.
                xWorkSheet = xWorkBook.Sheets["凭证"] as Microsoft.Office.Interop.Excel.Worksheet;

                #region 填充数据【凭证】sheet

                for (int ids_rowIndex = 0; ids_rowIndex < dt.Rows.Count; ids_rowIndex++)
                {
                    i_row++;

                    // The department is the same for every row: a SubBranch of "%" or null becomes
                    // "000". It is then looked up among type-03 projects by jxc_id. A match writes
                    // its project_id, otherwise the department text itself is written.
                    string department = MideVelParm.SubBranch;
                    //分支机构为空时，部门默认为000
                    if(department=="%"||department==null)
                    {
                        department = "000";
                    }
                    var drArray = dt_project.Select("project_type='03' and jxc_id = '" + department + "'");
                    if (drArray.Length > 0)
                    {
                        xWorkSheet.Cells[i_row, 1] = "'" + drArray[0]["project_id"].ToString().Trim();
                    }
                    else
                    {
                        xWorkSheet.Cells[i_row, 1] = "'" + department;
                    }
                    

                    xWorkSheet.Cells[i_row, 2] = DateTime.Now.ToString("yyyy-MM-dd");

                    xWorkSheet.Cells[i_row, 3] = dt.Rows[ids_rowIndex]["fdate"].ToString();

                    xWorkSheet.Cells[i_row, 4] = dt.Rows[ids_rowIndex]["fperiod"];

                    xWorkSheet.Cells[i_row, 5] = dt.Rows[ids_rowIndex]["fgroup"].ToString().Trim();

                    snum = dt.Rows[ids_rowIndex]["fnum"].ToString().Trim();

                    // Voucher number kept to its last five characters and left-padded with zeros.
                    // For example, "42" becomes "00042", "123456" becomes "23456" and an empty
                    // value becomes "00000".
                    xWorkSheet.Cells[i_row, 6] = ("00000" + snum).Substring(("00000" + snum).Length - 5, 5);

                    // Zero-based entry number per voucher. For example, fnum 7, 7, 8 gives 0, 1,
                    // 0, which assumes rows are grouped by voucher number.
                    if (sold == "" || sold != snum)
                    {
                        i_seq = 0;
                    }
                    else if (sold != "" && sold == snum)
                    {
                        i_seq = i_seq + 1;
                    }

                    // Recorded here because the loop below reuses snum for object ids.
                    sold = snum;

                    xWorkSheet.Cells[i_row, 7] = "'" + i_seq.ToString();
                    xWorkSheet.Cells[i_row, 8] = dt.Rows[ids_rowIndex]["fexp"].ToString().Trim();

                    sacctid = dt.Rows[ids_rowIndex]["facctid"].ToString().Trim();
                    xWorkSheet.Cells[i_row, 9] = "'" + sacctid;

                    xWorkSheet.Cells[i_row, 10] = sproject_id;
                    xWorkSheet.Cells[i_row, 11] = "1";

                    // fdc "D" writes "1" to column 12 and the debit to column 13. "C" writes "0"
                    // and the credit. Any other value leaves column 13 unwritten and puts the raw
                    // fdc text in column 12.
                    var fDC = dt.Rows[ids_rowIndex]["fdc"].ToString().Trim();

                    if (fDC == "D")
                    {
                        fDC = "1";
                        xWorkSheet.Cells[i_row, 13] = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fdebit"]);
                    }
                    else if (fDC == "C")
                    {
                        fDC = "0";
                        xWorkSheet.Cells[i_row, 13] = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fcredit"]);
                    }

                    xWorkSheet.Cells[i_row, 12] = "'" + fDC;//fdc

                    xWorkSheet.Cells[i_row, 14] = "0";
                    xWorkSheet.Cells[i_row, 15] = "0";

                    
                    // Debit and credit are both written regardless of fdc.
                    xWorkSheet.Cells[i_row, 16] = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fdebit"]);
                    xWorkSheet.Cells[i_row, 17] = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fcredit"]);
                    xWorkSheet.Cells[i_row, 18] = "";
                    xWorkSheet.Cells[i_row, 19] = "";
                    xWorkSheet.Cells[i_row, 20] = "";
                    xWorkSheet.Cells[i_row, 21] = "0";
                    xWorkSheet.Cells[i_row, 22] = "FALSE";
                    xWorkSheet.Cells[i_row, 23] = "";
                    xWorkSheet.Cells[i_row, 24] = "FALSE";
                    xWorkSheet.Cells[i_row, 25] = "";
                    xWorkSheet.Cells[i_row, 26] = "";
                    xWorkSheet.Cells[i_row, 27] = "";
                    xWorkSheet.Cells[i_row, 28] = "0";
                    xWorkSheet.Cells[i_row, 29] = "";
                    xWorkSheet.Cells[i_row, 30] = "";
                    xWorkSheet.Cells[i_row, 31] = "";
                    xWorkSheet.Cells[i_row, 32] = "";
                    xWorkSheet.Cells[i_row, 33] = "";

                    // Slots are checked in order 1 to 3, and each match overwrites columns 34 to
                    // 36, so the last matching slot is the one that remains.
                    for (int j = 1; j <= 3; j++)
                    {
                        sacctid = dt.Rows[ids_rowIndex]["fclsname" + j.ToString()].ToString().Trim();
                        snum = dt.Rows[ids_rowIndex]["fobjid" + j.ToString()].ToString().Trim();
                        sobjname = dt.Rows[ids_rowIndex]["fobjname" + j.ToString()].ToString().Trim();

                        if (sacctid == expclass_custtype)
                        {
                            xWorkSheet.Cells[i_row, 34] = "客户";
                            xWorkSheet.Cells[i_row, 35] = snum;
                            xWorkSheet.Cells[i_row, 36] = sobjname;
                        }
                        else if (sacctid == expclass_suptype)
                        {
                            xWorkSheet.Cells[i_row, 34] = "供应商";
                            xWorkSheet.Cells[i_row, 35] = snum;
                            xWorkSheet.Cells[i_row, 36] = sobjname;
                        }
                        else if (sacctid == expclass_stafftype)
                        {
                            xWorkSheet.Cells[i_row, 34] = "部门";
                            xWorkSheet.Cells[i_row, 35] = snum;
                            xWorkSheet.Cells[i_row, 36] = sobjname;
                        }
                        else if (sacctid == expclass_warehousetype)
                        {
                            xWorkSheet.Cells[i_row, 34] = "仓库";
                            xWorkSheet.Cells[i_row, 35] = snum;
                            xWorkSheet.Cells[i_row, 36] = sobjname;
                        }
                    }
                }

                #endregion

                #region 填充数据【现金流量】sheet

                // Second pass over the same rows, now written to the cash-flow sheet, with the row
                // and numbering counters started again.
                xWorkSheet = xWorkBook.Sheets["现金流量"] as Microsoft.Office.Interop.Excel.Worksheet;
                i_seq = 0;
                i_row = 1;
                int istart = 1;
                sold = "";

                for (int ids_rowIndex = 0; ids_rowIndex < dt.Rows.Count; ids_rowIndex++)
                {
                    i_row++;

                    string department = MideVelParm.SubBranch;
                    //分支机构为空时，部门默认为000
                    if (department == "%" || department == null)
                    {
                        department = "000";
                    }
                    var drArray = dt_project.Select("project_type='03' and jxc_id = '" + department + "'");
                    if (drArray.Length > 0)
                    {
                        xWorkSheet.Cells[i_row, 1] = "'" + drArray[0]["project_id"].ToString().Trim();
                    }
                    else
                    {
                        xWorkSheet.Cells[i_row, 1] = "'" + department;
                    }


                    xWorkSheet.Cells[i_row, 2] = DateTime.Now.ToString("yyyy-MM-dd");

                    xWorkSheet.Cells[i_row, 3] = dt.Rows[ids_rowIndex]["fperiod"];

                    xWorkSheet.Cells[i_row, 4] = dt.Rows[ids_rowIndex]["fgroup"].ToString().Trim();

                    snum = dt.Rows[ids_rowIndex]["fnum"].ToString().Trim();

                    xWorkSheet.Cells[i_row, 5] = ("00000" + snum).Substring(("00000" + snum).Length - 5, 5);

                    // Here the entry number is one-based. For example, fnum 7, 7, 8 gives 1, 2, 1.
                    if (scash_old == "" || scash_old != snum)
                    {
                        i_seq = 1;
                    }
                    else if (scash_old != "" && scash_old == snum)
                    {
                        i_seq = i_seq + 1;
                    }

                    scash_old = snum;

                    xWorkSheet.Cells[i_row, 6] = sproject_id;
                    xWorkSheet.Cells[i_row, 7] = "'" + i_seq.ToString();

                    // Counts down from the row total within a voucher. With 5 rows and fnum 7, 7,
                    // 8, it writes 5, 4, 5.
                    if (sold == "" || sold != snum)
                    {
                        istart = dt.Rows.Count;
                    }
                    else if (sold != "" && sold == snum)
                    {
                        istart--;
                    }

                    sold = snum;

                    xWorkSheet.Cells[i_row, 8] = "'" + istart.ToString();
                    xWorkSheet.Cells[i_row, 9] = "";
                    xWorkSheet.Cells[i_row, 10] = "";
                    // This "1" stays in column 11 only when fdc is neither "D" nor "C". Otherwise
                    // the amount below replaces it.
                    xWorkSheet.Cells[i_row, 11] = "1";

                    var fDC = dt.Rows[ids_rowIndex]["fdc"].ToString().Trim();

                    // Columns 11 and 12 both receive the debit for "D" rows and the credit for "C"
                    // rows.
                    if (fDC == "D")
                    {
                        xWorkSheet.Cells[i_row, 11] = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fdebit"]);
                        xWorkSheet.Cells[i_row, 12] = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fdebit"]);
                    }
                    else if (fDC == "C")
                    {
                        fDC = "0";

                        xWorkSheet.Cells[i_row, 11] = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fcredit"]);
                        xWorkSheet.Cells[i_row, 12] = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fcredit"]);
                    }

                    xWorkSheet.Cells[i_row, 13] = "0";
                    xWorkSheet.Cells[i_row, 14] = "'1";
                    xWorkSheet.Cells[i_row, 15] = "'0";
                }
                #endregion

                // Saves under the target name. Quit runs in the finally block, also when an
                // exception is thrown earlier.
                xWorkBook.SaveAs(sfile);
                xWorkBook.Close();

                }
                finally
                {
                    xApplication.Quit();
                }
            }

            // Also reached when InterfaceType did not match and no file was written.
            return 1;
        }
    }
}
