/*
 * Turns the voucher rows shown in a DataGridView into a T+ voucher import workbook. Export
 * converts the grid to a DataTable and hands it to Interface_File_tplus. That method first tries
 * WriteExcel_tplus, which fills a copy of an Excel template through COM automation and saves it
 * under the configured file name. If that reports failure, the user may choose SaveExcel_tplus
 * instead, which builds the same fields in a DataTable and passes it to the inherited ExportFile.
 * Both paths route a row's auxiliary entries by comparing class names with four project-type codes
 * read through MideVelDao. A success from either path advances and persists the next voucher
 * number.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

namespace midevel.GalreBex
{
    /// <summary>
    /// 行业系统插件插件：用友T+15.0 导出添加凭证信息
    /// </summary>
    public class YongYou_T_Add_150 : MideVel_Class
    {

        /// <summary>
        /// The text before the asterisk is compared with MideVelParm.InterfaceType in
        /// WriteExcel_tplus; if it changes, the template path is skipped and the method still
        /// reports success.
        /// </summary>
        public static string FinanceType = "用友畅捷通T+15.0*YongYou_T_Add_150";

        /// <summary>
        /// Returns true whenever Interface_File_tplus comes back, so success or failure reaches the
        /// user only through message boxes. An exception raised while filling or saving the
        /// workbook is not caught anywhere in this class and propagates out of here.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            DataTable dtResult = GetDgvToTable(dgv);
            Interface_File_tplus(dtResult);
            return true;
        }

        /// <summary>
        /// 用友T+15.0 生成接口文件
        /// </summary>
        public void Interface_File_tplus(DataTable dt)
        {

            // liRtn is 1 for success and -1 for failure from both writers. It stays -1 when the
            // user declines the fallback, which keeps the voucher counter unchanged below.
            int liRtn = 0;
            string lsMsg = "";
            string lsFileName;

            // FileType is lowercased for the template path only; the fallback export receives the
            // same file name but builds its own output from MideVelParm.
            lsFileName = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType.ToLower();


            // as_msg is filled only on the template path's early returns, so lsMsg explains why
            // the template could not be used, for example a missing template file in the working
            // directory.
            liRtn = WriteExcel_tplus(dt, lsFileName, ref lsMsg);
            if (liRtn == 1)
            {
                MessageBox.Show("接口文件名为：" + lsFileName + "\n\n接口文件生成成功！", "提示信息");

            }
            else
            {
                lsMsg = "凭证信息写入模版失败,错误信息为:" + lsMsg + "\n\n是否直接将凭证导出为XLS格式文件?";

                // Yes is the default button, so pressing Enter accepts the fallback export; any
                // other answer leaves liRtn at -1.
                if (MessageBox.Show(lsMsg, "提示信息"
                , MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    // Its 1 or -1 replaces the template result, so a successful fallback still
                    // advances the voucher number below.
                    liRtn = SaveExcel_tplus(dt, lsFileName);

                }

            }
            // Runs for a success from either path. The counter is raised in memory and written to
            // MideVel.ini under section app_env in the process working directory; for example,
            // NextVoucherNum 57 is stored as "58".
            if (liRtn == 1)
            {
                MideVelParm.NextVoucherNum++;
                MideVelIniFile ln_ini = new MideVelIniFile(System.Environment.CurrentDirectory + "\\MideVel.ini");
                ln_ini.IniWriteValue("app_env", "NextVoucherNum", MideVelParm.NextVoucherNum.ToString());
            }
        }

        /// <summary>
        /// Returns 1 on success, or -1 with as_msg set when the template file is missing or the
        /// Excel application object is null. COM errors while opening, filling or saving are not
        /// caught here; they propagate once the finally block has quit Excel.
        /// </summary>
        private int WriteExcel_tplus(DataTable dt, string as_file_name, ref string as_msg)
        {

            string lsExcelFile;

            string lsNum = "";
            string lsKmCode = "";
            string lsSubjectName = "";
            string lsDC = "";

            string lsPrice = "";
            string lsVou_Amount = "";
            // Sheet row counter, incremented before each row is written. Row 1 of the template is
            // therefore left as it is: dt row 0 lands in sheet row 2, and dt row 1 in sheet row 3.
            int liIndex = 1;

            if (MideVelParm.InterfaceType == "用友畅捷通T+15.0")
            {

                // The template is looked up in the process working directory, not next to the
                // output file.
                lsExcelFile = Environment.CurrentDirectory + "\\用友畅捷通T+15.0导出模板.xls";

                if (!File.Exists(lsExcelFile))
                {
                    as_msg = "模版文件【用友畅捷通T+15.0导出模板.xls】不存在!";
                    return -1;
                }

                string Error = "";
                // Loaded once per export and queried for each row to turn facctid into an account
                // name.
                DataTable SubjectTable = MideVelDao.GetSheetBaseConfig("%", "05", ref Error);
                //列错位个数
                int columnShift = 1;

                string ls_item_cls_id1 = "";
                string ls_item_cls_id2 = "";
                string ls_item_cls_id3 = "";
                string ls_item_cls_id4 = "";

                string ls_item_cls_id = "";
                string ls_item_obj_id = "";
                string ls_item_obj_name = "";

                DataTable dt_protype = MideVelDao.GetProjectTypeList(ref Error);

                // The four project-type codes come from the protype_voucher column of types 01 to
                // 04, and a missing type leaves its code empty. Each row's auxiliary class names
                // are later matched against these codes to pick the target columns.
                DataRow[] dr = dt_protype.Select("ProType_id = '01'");
                if (dr.Length > 0)
                {
                    ls_item_cls_id1 = dr[0]["protype_voucher"].ToString().Trim();
                }
                dr = dt_protype.Select("ProType_id = '02'");
                if (dr.Length > 0)
                {
                    ls_item_cls_id2 = dr[0]["protype_voucher"].ToString().Trim();
                }
                dr = dt_protype.Select("ProType_id = '03'");
                if (dr.Length > 0)
                {
                    ls_item_cls_id3 = dr[0]["protype_voucher"].ToString().Trim();
                }
                dr = dt_protype.Select("ProType_id = '04'");
                if (dr.Length > 0)
                {
                    ls_item_cls_id4 = dr[0]["protype_voucher"].ToString().Trim();
                }

                Excel.Application objExp = null;

                objExp = new Microsoft.Office.Interop.Excel.Application();
                objExp.Visible = false;
                // The application is hidden and its alerts are off, so SaveAs can replace an
                // existing output file without a prompt stopping the automation.
                objExp.DisplayAlerts = false;
                objExp.AlertBeforeOverwriting = false;

                if (objExp == null)
                {
                    as_msg = "创建连接Excel应用失败！";
                    return -1;
                }

                Excel.Workbook objWK = null;
                Excel.Worksheet obj_WS = null;

                try
                {
                // The template is opened writable but is never saved in place; SaveAs below writes
                // the filled copy to as_file_name.
                objWK = objExp.Workbooks.Open(lsExcelFile, Type.Missing, false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // Data goes to the sheet with this exact name, so the template must contain it.
                obj_WS = objWK.Sheets["凭证导入导出"] as Excel.Worksheet;

                for (int i = 0; i < dt.Rows.Count; i++)
                {

                    liIndex++;
                    // Padding with four zeros and keeping the last four characters always gives a
                    // four-character voucher code. fnum 7 becomes "00007" and then "0007"; fnum
                    // 12345 becomes "2345".
                    lsNum = "0000" + dt.Rows[i]["fnum"].ToString().Trim();
                    lsKmCode = dt.Rows[i]["facctid"].ToString().Trim();
                    // Single quotes in the code are doubled so the DataTable filter stays valid,
                    // for example A'1 becomes Subject_ID='A''1'. The first matching Subject_Name
                    // is used, and an unknown code yields an empty name.
                    lsSubjectName = SubjectTable.Select("Subject_ID='" + lsKmCode.Replace("'", "''") + "'").Select(r => r["Subject_Name"].ToString().Trim()).FirstOrDefault() ?? "";

                    // Only the trimmed values D and C are recognised: D takes the amount from
                    // fdebit and C from fcredit. The chosen amount fills both the
                    // original-currency cell and the local-currency cell.
                    if (dt.Rows[i]["fdc"].ToString().Trim() == "D")
                    {

                        lsDC = "借方";

                        // Math.Round on a decimal rounds midpoints to even by default, so 10.125
                        // becomes 10.12 and 10.135 becomes 10.14. fdebit must convert to decimal,
                        // otherwise Convert throws.
                        lsPrice = System.Math.Round(Convert.ToDecimal(dt.Rows[i]["fdebit"]), 2).ToString().Trim();
                        lsVou_Amount = System.Math.Round(Convert.ToDecimal(dt.Rows[i]["fdebit"]), 2).ToString().Trim();
                    }
                    else if (dt.Rows[i]["fdc"].ToString().Trim() == "C")
                    {
                        lsDC = "贷方";

                        lsPrice = System.Math.Round(Convert.ToDecimal(dt.Rows[i]["fcredit"]), 2).ToString();
                        lsVou_Amount = System.Math.Round(Convert.ToDecimal(dt.Rows[i]["fcredit"]), 2).ToString();
                    }

                    // The make date is the day of export, while the business date at column 20
                    // minus columnShift comes from the row's fdate.
                    obj_WS.Cells[liIndex, 1] = DateTime.Now.ToString("yyyy-MM-dd");
                    // Columns not written in this loop, such as 4 to 6, 11, 12, 16, 17 and 20 to
                    // 24, keep whatever the template row holds.
                    obj_WS.Cells[liIndex, 2] = "记账凭证";
                    obj_WS.Cells[liIndex, 3] = lsNum.Substring(lsNum.Length - 4, 4);
                    obj_WS.Cells[liIndex, 7] = dt.Rows[i]["fexp"].ToString().Trim();
                    obj_WS.Cells[liIndex, 8] = lsKmCode;
                    obj_WS.Cells[liIndex, 9] = lsSubjectName;
                    obj_WS.Cells[liIndex, 10] = "人民币";
                    // After columnShift is subtracted, each column equals the 1-based position of
                    // the same field in the fallback's columnTypes. For example, 14 - 1 = 13 is
                    // direction, 15 - 1 = 14 is origamount, 16 - 1 = 15 is amount, 19 - 1 = 18 is
                    // bizno and 20 - 1 = 19 is bizdate. Columns 1 to 10 line up without any shift.
                    obj_WS.Cells[liIndex, 14 - columnShift] = lsDC;
                    obj_WS.Cells[liIndex, 15 - columnShift] = lsPrice;
                    obj_WS.Cells[liIndex, 16 - columnShift] = lsVou_Amount;
                    obj_WS.Cells[liIndex, 19 - columnShift] = dt.Rows[i]["fexp"].ToString();
                    obj_WS.Cells[liIndex, 20 - columnShift] = Convert.ToDateTime(dt.Rows[i]["fdate"]).ToString("yyyy-MM-dd");

                    #region 写辅助核算
                    // Each row carries up to three auxiliary entries in fclsname1..3, fobjid1..3
                    // and fobjname1..3. Types 01 and 02 go to columns 25 and 26, type 04 to 27 and
                    // 28, type 03 to 33 and 34, and the literal class 类别 to 35 and 36, all after
                    // the shift. Unmatched classes are ignored, and if two entries target the same
                    // pair, the later j overwrites the earlier one.
                    for (int j = 1; j <= 3; j++)
                    {
                        ls_item_cls_id = dt.Rows[i]["fclsname" + j.ToString()].ToString().Trim();
                        ls_item_obj_id = dt.Rows[i]["fobjid" + j.ToString()].ToString().Trim();
                        ls_item_obj_name = dt.Rows[i]["fobjname" + j.ToString()].ToString().Trim();

                        if (ls_item_cls_id == ls_item_cls_id1 || ls_item_cls_id == ls_item_cls_id2)
                        {
                            obj_WS.Cells[liIndex, 26 - columnShift] = ls_item_obj_id;
                            obj_WS.Cells[liIndex, 27 - columnShift] = ls_item_obj_name;

                        }
                        else if (ls_item_cls_id == ls_item_cls_id4)
                        {
                            obj_WS.Cells[liIndex, 28 - columnShift] = ls_item_obj_id;
                            obj_WS.Cells[liIndex, 29 - columnShift] = ls_item_obj_name;

                        }
                        else if (ls_item_cls_id == ls_item_cls_id3)
                        {
                            obj_WS.Cells[liIndex, 34 - columnShift] = ls_item_obj_id;
                            obj_WS.Cells[liIndex, 35 - columnShift] = ls_item_obj_name;

                        }
                        else if (ls_item_cls_id == "类别")
                        {
                            obj_WS.Cells[liIndex, 36 - columnShift] = ls_item_obj_id;
                            obj_WS.Cells[liIndex, 37 - columnShift] = ls_item_obj_name;
                        }
                    }
                    #endregion

                }

                // Writes the filled workbook to as_file_name; the format and the remaining options
                // are left at their defaults.
                objWK.SaveAs(as_file_name, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange,
                                     Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                objWK.Close(Type.Missing, Type.Missing, Type.Missing);
                // Quit runs in the finally block, also when an exception is thrown earlier.
                }
                finally
                {
                    objExp.Quit();
                }
            }


            return 1;


        }

        /// <summary>
        /// Builds the voucher as a DataTable with the 54 columns listed in columnTypes and hands it
        /// to ExportFile. Returns 1 when ExportFile reports success, otherwise -1. Row values
        /// follow the same rules as the template path, with named columns in place of cell
        /// positions.
        /// </summary>
        private int SaveExcel_tplus(DataTable dt, string as_file_name)
        {

            string lsNum = "";
            string lsKmCode = "";
            string lsSubjectName = "";
            string lsDC = "";

            string lsPrice = "";
            string lsVou_Amount = "";

            // columnTypes is a base-class member and is passed to CreateDT below. Every column is
            // declared as a String of size 200, and the order matches the template's column
            // positions after columnShift.
            columnTypes = new string[,]{
            {"madedate","String","200"},{"doctype","String","200"},{"doccode","String","200"},{"docsourcetype","String","200"},{"isdefrence","String","200"},{"attachedvouchernum","String","200"},
            {"summary","String","200"},{"accountcode","String","200"},{"accountname","String","200"},{"currency","String","200"},{"quantity","String","200"},{"price","String","200"},
            {"direction","String","200"},{"origamount","String","200"},{"amount","String","200"},{"billno","String","200"},{"billdate","String","200"},{"bizno","String","200"},
            {"bizdate","String","200"},{"duedate","String","200"},{"clerkcode","String","200"},{"clerkname","String","200"},{"bankaccountname","String","200"},{"settlestylename","String","200"},
            {"auxacccustomercode","String","200"},{"auxacccustomername","String","200"},{"auxaccdepartmentcode","String","200"},{"auxaccdepartmentname","String","200"},{"auxaccinventorycode","String","200"},
            {"auxaccinventoryname","String","200"},{"auxaccpersoncode","String","200"},{"auxaccpersonname","String","200"},{"auxaccprojectcode","String","200"},{"auxaccprojectname","String","200"},
            {"exauxacc1code","String","200"},{"exauxacc1name","String","200"},{"exauxacc2code","String","200"},{"exauxacc2name","String","200"},{"exauxacc3code","String","200"},
            {"exauxacc3name","String","200"},{"exauxacc4code","String","200"},{"exauxacc4name","String","200"},{"exauxacc5code","String","200"},{"exauxacc5name","String","200"},
            {"exauxacc6code","String","200"},{"exauxacc6name","String","200"},{"exauxacc7code","String","200"},{"exauxacc7name","String","200"},{"exauxacc8code","String","200"},
            {"exauxacc8name","String","200"},{"exauxacc9code","String","200"},{"exauxacc9name","String","200"},{"exauxacc10code","String","200"},{"exauxacc10name","String","200"}

            };
            //创建凭证的表
            DataTable news = CreateDT(MideVelParm.FileName, columnTypes);
            //清空表不要第一列的类型说明
            news.Rows.Clear();
            //增加类  型说明
            if (MideVelParm.FileType != ".DBF")
            {
                // The first row holds Chinese captions for each column. The comparison with ".DBF"
                // is exact and case-sensitive, so a FileType of ".dbf" also gets this row.
                DataRow dr = news.NewRow();
                dr["MadeDate"] = "制单日期";
                dr["DocType"] = "凭证类别";
                dr["DocCode"] = "凭证编号";
                dr["DocSourceType"] = "来源类型";
                dr["IsDefrence"] = "差异凭证";
                dr["AttachedvoucherNum"] = "附单据数";
                dr["Summary"] = "摘要";
                dr["accountCode"] = "科目编码";
                dr["accountName"] = "科目";
                dr["currency"] = "币种";
                dr["Quantity"] = "数量";
                dr["Price"] = "单价";
                dr["Direction"] = "借贷方向";
                dr["OrigAmount"] = "原币";
                dr["Amount"] = "本币";
                dr["billNo"] = "票据号";
                dr["billDate"] = "票据日期";
                dr["BizNo"] = "业务单号";
                dr["BizDate"] = "业务日期";
                dr["dueDate"] = "到期日";
                dr["ClerkCode"] = "业务员编码";
                dr["ClerkName"] = "业务员";
                dr["BankAccountName"] = "银行帐号";
                dr["SettlestyleName"] = "结算方式";
                dr["AuxAccCustomerCode"] = "往来单位编码";
                dr["AuxAccCustomerName"] = "往来单位";
                dr["AuxAccDepartmentCode"] = "部门编码";
                dr["AuxAccDepartmentName"] = "部门";
                dr["AuxAccInventoryCode"] = "存货编码";
                dr["AuxAccInventoryName"] = "存货";
                dr["AuxAccPersonCode"] = "人员编码";
                dr["AuxAccPersonName"] = "人员";
                dr["AuxAccProjectCode"] = "项目编码";
                dr["AuxAccProjectName"] = "项目";
                dr["Exauxacc1Code"] = "扩展辅助1编码";
                dr["Exauxacc1Name"] = "扩展辅助1";
                dr["Exauxacc2Code"] = "扩展辅助2编码";
                dr["Exauxacc2Name"] = "扩展辅助2";
                dr["Exauxacc3Code"] = "扩展辅助3编码";
                dr["Exauxacc3Name"] = "扩展辅助3";
                dr["Exauxacc4Code"] = "扩展辅助4编码";
                dr["Exauxacc4Name"] = "扩展辅助4";
                dr["Exauxacc5Code"] = "扩展辅助5编码";
                dr["Exauxacc5Name"] = "扩展辅助5";
                dr["Exauxacc6Code"] = "扩展辅助6编码";
                dr["Exauxacc6Name"] = "扩展辅助6";
                dr["Exauxacc7Code"] = "扩展辅助7编码";
                dr["Exauxacc7Name"] = "扩展辅助7";
                dr["Exauxacc8Code"] = "扩展辅助8编码";
                dr["Exauxacc8Name"] = "扩展辅助8";
                dr["Exauxacc9Code"] = "扩展辅助9编码";
                dr["Exauxacc9Name"] = "扩展辅助9";
                dr["Exauxacc10Code"] = "扩展辅助10编码";
                dr["Exauxacc10Name"] = "扩展辅助10";
                news.Rows.Add(dr);
            }


            string Error = "";
            // The same subject and project-type lookups as in the template path are repeated here,
            // because WriteExcel_tplus keeps its results in locals.
            DataTable SubjectTable = MideVelDao.GetSheetBaseConfig("%", "05", ref Error);


            string ls_item_cls_id1 = "";
            string ls_item_cls_id2 = "";
            string ls_item_cls_id3 = "";
            string ls_item_cls_id4 = "";

            string ls_item_cls_id = "";
            string ls_item_obj_id = "";
            string ls_item_obj_name = "";

            DataTable dt_protype = MideVelDao.GetProjectTypeList(ref Error);

            DataRow[] dr_protype = dt_protype.Select("ProType_id = '01'");
            if (dr_protype.Length > 0)
            {
                ls_item_cls_id1 = dr_protype[0]["protype_voucher"].ToString().Trim();
            }
            dr_protype = dt_protype.Select("ProType_id = '02'");
            if (dr_protype.Length > 0)
            {
                ls_item_cls_id2 = dr_protype[0]["protype_voucher"].ToString().Trim();
            }
            dr_protype = dt_protype.Select("ProType_id = '03'");
            if (dr_protype.Length > 0)
            {
                ls_item_cls_id3 = dr_protype[0]["protype_voucher"].ToString().Trim();
            }
            dr_protype = dt_protype.Select("ProType_id = '04'");
            if (dr_protype.Length > 0)
            {
                ls_item_cls_id4 = dr_protype[0]["protype_voucher"].ToString().Trim();
            }

            //产生要写的数据
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Same four-character code rule as the template path: fnum 7 ends up as "0007".
                lsNum = "0000" + dt.Rows[i]["fnum"].ToString().Trim();
                lsKmCode = dt.Rows[i]["facctid"].ToString().Trim();
                lsSubjectName = SubjectTable.Select("Subject_ID='" + lsKmCode.Replace("'", "''") + "'").Select(r => r["Subject_Name"].ToString().Trim()).FirstOrDefault() ?? "";

                // fdc is trimmed, as in the template path.
                if (dt.Rows[i]["fdc"].ToString().Trim() == "D")
                {
                    lsDC = "借方";
                    lsPrice = System.Math.Round(Convert.ToDecimal(dt.Rows[i]["fdebit"]), 2).ToString().Trim();
                    lsVou_Amount = System.Math.Round(Convert.ToDecimal(dt.Rows[i]["fdebit"]), 2).ToString().Trim();

               }
                else if (dt.Rows[i]["fdc"].ToString().Trim() == "C")
                {

                    lsDC = "贷方";

                    lsPrice = System.Math.Round(Convert.ToDecimal(dt.Rows[i]["fcredit"]), 2).ToString().Trim();
                    lsVou_Amount = System.Math.Round(Convert.ToDecimal(dt.Rows[i]["fcredit"]), 2).ToString().Trim();

                }

                // Fields such as DocSourceType, IsDefrence, AttachedvoucherNum, Quantity, Price,
                // billNo, billDate, dueDate, the clerk, bank and settlement fields, and the unused
                // auxiliary columns are not set. This matches the cells the template path leaves
                // untouched.
                DataRow dr = news.NewRow();
                dr["MadeDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                dr["DocType"] = "记账凭证";
                dr["DocCode"] = lsNum.Substring(lsNum.Length - 4, 4);
                dr["Summary"] = dt.Rows[i]["fexp"].ToString().Trim();
                dr["accountCode"] = lsKmCode;
                dr["accountName"] = lsSubjectName;
                dr["currency"] = "人民币";
                dr["Direction"] = lsDC;
                dr["OrigAmount"] = lsPrice;
                dr["Amount"] = lsVou_Amount;
                dr["BizNo"] = dt.Rows[i]["fexp"].ToString();
                dr["BizDate"] = Convert.ToDateTime(dt.Rows[i]["fdate"]).ToString("yyyy-MM-dd");
                #region 写辅助核算
                // Routing mirrors the template path: types 01 and 02 fill the customer pair, type
                // 04 the department pair, type 03 the project pair, and class 类别 the first
                // extended auxiliary pair. A later entry of the same kind overwrites an earlier
                // one.
                for (int j = 1; j <= 3; j++)
                {
                    ls_item_cls_id = dt.Rows[i]["fclsname" + j.ToString()].ToString().Trim();
                    ls_item_obj_id = dt.Rows[i]["fobjid" + j.ToString()].ToString().Trim();
                    ls_item_obj_name = dt.Rows[i]["fobjname" + j.ToString()].ToString().Trim();

                    if (ls_item_cls_id == ls_item_cls_id1 || ls_item_cls_id == ls_item_cls_id2)
                    {
                        dr["AuxAccCustomerCode"] = ls_item_obj_id;
                        dr["AuxAccCustomerName"] = ls_item_obj_name;

                    }
                    else if (ls_item_cls_id == ls_item_cls_id4)
                    {
                        dr["AuxAccDepartmentCode"] = ls_item_obj_id;
                        dr["AuxAccDepartmentName"] = ls_item_obj_name;

                    }
                    else if (ls_item_cls_id == ls_item_cls_id3)
                    {
                        dr["AuxAccProjectCode"] = ls_item_obj_id;
                        dr["AuxAccProjectName"] = ls_item_obj_name;
                    }
                    else if (ls_item_cls_id == "类别")
                    {

                        dr["Exauxacc1Code"] = ls_item_obj_id; // 扩展辅助1编码;
                        dr["Exauxacc1Name"] = ls_item_obj_name;
                    }
                }
                #endregion

                news.Rows.Add(dr);
            }

            //创建一个表格
            if (ExportFile(news))
            {
                // ExportFile receives only the table, and its boolean result is mapped to the 1 or
                // -1 that Interface_File_tplus checks.
                return 1;
            }
            return -1;

        }


    }
}
