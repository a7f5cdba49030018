/*
 * Exports the grid's voucher rows for 用友畅捷通T+12.1 as an Excel file. The first attempt fills an
 * .xls template through Excel COM interop. If that reports failure and the user agrees, a
 * DataTable with the same column layout is built and passed to the base ExportFile instead. Export
 * converts the grid with GetDgvToTable and calls Interface_File_tplus, which picks the path, shows
 * the result and, on success, advances MideVelParm.NextVoucherNum and stores it in MideVel.ini.
 * Both writers read the account table and four project type names from MideVelDao and map each
 * row's three fclsname/fobjid/fobjname slots to the customer, department, project and extension
 * columns.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace midevel.GalreBex
{
    /// <summary>
    /// Export target for T+12.1 files; FinanceType joins the display name and the class name with
    /// '*'.
    /// </summary>
    public class YongYou_T_Add_121 : MideVel_Class
    {
        //用友畅捷通T+12.1财务软件类型
        public static string FinanceType = "用友畅捷通T+12.1*YongYou_T_Add_121";

        /// <summary>
        /// Always returns true. The outcome is reported to the user through message boxes, and
        /// exceptions from the Excel path propagate.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            Interface_File_tplus(GetDgvToTable(dgv));
            return true;
        }
        /// <summary>
        /// Only a result of 1 from either writer advances the voucher counter; answering No in the
        /// dialog keeps the failed result.
        /// </summary>
        public void Interface_File_tplus(DataTable dt)
        {
            //1--调用模版写文件成功;0--模版未生成接口文件;-1--调用模版写文件失败
            int l_result = 0; 
            string ls_msg = "";
            // FileType is lower-cased here only, so a setting of .XLS yields a .xls path.
            // SaveExcel_tplus compares the unchanged FileType with .DBF.
            string ls_file_name = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType.ToLower();
            // WriteExcel_tplus returns -1 when the template is missing. An exception inside it is
            // not turned into -1, so it leaves this method without the fallback dialog.
            l_result = WriteExcel_tplus(dt,ls_file_name,ref ls_msg);
            if(l_result == 1)
            {
                MessageBox.Show("接口文件名为：" + ls_file_name + "\n\n接口文件生成成功！", "提示信息");
            }
            else
            {
                ls_msg = "凭证信息写入模版失败,错误信息为:"+ls_msg+"\n\n是否直接将凭证导出为XLS格式文件?";
                // The fallback runs only if the user picks Yes, which is also the default button.
                if(MessageBox.Show(ls_msg, "提示信息",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    l_result = SaveExcel_tplus(dt,ls_file_name);
                }
            }

            if(l_result == 1)
            {
                // The counter moves by one per successful export, however many rows were written.
                // The new value is saved to the ini file, so it persists after a restart.
                MideVelParm.NextVoucherNum += 1;
                // Environment.CurrentDirectory is the process working directory, so the ini file,
                // like the template, is looked up there rather than beside the executable.
                MideVelIniFile jarincini = new MideVelIniFile(Environment.CurrentDirectory + "\\MideVel.ini");
                jarincini.IniWriteValue("app_env", "NextVoucherNum", MideVelParm.NextVoucherNum.ToString());
            }
        }
        //写凭证到模块导入到软件中
        private int WriteExcel_tplus(DataTable dt,string as_file_name,ref string as_msg)
        {

            //使用模块生成凭证Excel文件
            string ls_module = "";
            string ls_voucherno = "";
            string ls_err = "";
            string ls_account = "";
            string ls_AccountName = "";
            string ls_Direction = "";
            string ls_OrigAmount = "";
            string ls_Amount = "";
            string ls_projecttype_cus = "";
            string ls_projecttype_pro = "";
            string ls_projecttype_emp = "";
            string ls_projecttype_dep = "";
            string ls_type = "";

            // li_row starts at the title row and is incremented before each write. The first
            // voucher lands on sheet row 2, and table row i lands on sheet row i + 2.
            int li_row = 1;//标题行
            // Everything below runs only when InterfaceType equals this exact string.
            if (MideVelParm.InterfaceType == "用友畅捷通T+12.1")
            {
               ls_module = Environment.CurrentDirectory + "\\凭证导入导出.xls";
               if(!System.IO.File.Exists(ls_module))
               {
                   as_msg = "模版文件不存在!";
                   return -1;
               }

                DataTable ldt_account;
                // Account type 05 supplies Subject_ID and Subject_Name, which are used to look up
                // each row's account name.
                ldt_account = MideVelDao.GetSheetBaseConfig("%", "05",ref ls_err);//5科目

                // Project types 01 to 04 give the class names compared in the slot loop below. A
                // type with no row leaves its name empty, and that empty name then matches empty
                // fclsname slots.
                DataTable ldt_ProjectType = MideVelDao.GetProjectTypeList(ref ls_err);
                DataRow[] drs = ldt_ProjectType.Select("ProType_id = '01'");
                if (drs.Length > 0)
                {
                    ls_projecttype_cus = drs[0]["protype_voucher"].ToString().Trim();
                }
                drs = ldt_ProjectType.Select("ProType_id = '02'");
                if (drs.Length > 0)
                {
                    ls_projecttype_pro = drs[0]["protype_voucher"].ToString().Trim();
                }
                drs = ldt_ProjectType.Select("ProType_id = '03'");
                if (drs.Length > 0)
                {
                    ls_projecttype_emp = drs[0]["protype_voucher"].ToString().Trim();
                }
                drs = ldt_ProjectType.Select("ProType_id = '04'");
                if (drs.Length > 0)
                {
                    ls_projecttype_dep = drs[0]["protype_voucher"].ToString().Trim();
                }

                Excel.Application app = null;

                //创建EXCEL对象
                app = new Microsoft.Office.Interop.Excel.Application();

                // Excel runs hidden with alerts off, so SaveAs overwrites an existing target file
                // without asking.
                app.Visible = false;
                app.DisplayAlerts = false;
                app.AlertBeforeOverwriting = false;

                if (app == null)
                {
                    as_msg = "创建连接Excel应用失败！";
                    return -1;
                }

                Excel.Workbook wbk = null;
                Excel.Worksheet sht = null;

                try
                {
                // The template is opened writable (ReadOnly is false) and then saved under the new
                // name with SaveAs, so the template file itself is not saved over.
                wbk = app.Workbooks.Open(ls_module, Type.Missing, false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                // The sheet must be named 凭证导入导出; otherwise the lookup throws and the finally
                // block quits Excel.
                sht = wbk.Sheets["凭证导入导出"] as Excel.Worksheet;
               
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    li_row++;
                    // Uses the same four-digit padding as the other formats: fnum 42 becomes
                    // 000042 and then 0042.
                    ls_voucherno = "0000" + dt.Rows[i]["fnum"].ToString().Trim();
                    ls_account = dt.Rows[i]["facctid"].ToString().Trim();
                    // An account with no row in the account table gets an empty name.
                    ls_AccountName = ldt_account.Select("Subject_ID='" + ls_account.Replace("'", "''") + "'").Select(r => r["Subject_Name"].ToString().Trim()).FirstOrDefault() ?? "";
                    if (dt.Rows[i]["fdc"].ToString().Trim() == "D")
                    {
                        ls_Direction = "借方";
                        // Amounts are rounded to two places with the default banker's rounding, so
                        // 2.345 gives 2.34 and 2.355 gives 2.36. A decimal keeps its own scale, so
                        // 100 stays 100 with no zeros added. Convert.ToDecimal throws on a DBNull
                        // amount.
                        ls_OrigAmount = Math.Round(Convert.ToDecimal(dt.Rows[i]["fdebit"]), 2).ToString().Trim();
                        ls_Amount = Math.Round(Convert.ToDecimal(dt.Rows[i]["fdebit"]), 2).ToString().Trim();
                    }
                    else if (dt.Rows[i]["fdc"].ToString().Trim() == "C")
                    {
                        ls_Direction = "贷方";
                        ls_OrigAmount = Math.Round(Convert.ToDecimal(dt.Rows[i]["fcredit"]), 2).ToString();
                        ls_Amount = Math.Round(Convert.ToDecimal(dt.Rows[i]["fcredit"]), 2).ToString();
                    }
                   

                    // Column numbers follow the order of columnTypes in SaveExcel_tplus: 1 made
                    // date, 2 type, 3 code, 7 summary, 8 and 9 account, 10 currency, 14 to 16
                    // direction and amounts, 19 business number, 20 business date. The made date
                    // is today, not the voucher date.
                    sht.Cells[li_row, 1] = DateTime.Now.ToString("yyyy-MM-dd");//制单日期
                    sht.Cells[li_row, 2] = dt.Rows[i]["fgroup"].ToString();//凭证类别
                    sht.Cells[li_row, 3] = ls_voucherno.Substring(ls_voucherno.Length - 4, 4);//凭证编码
                    sht.Cells[li_row, 7] = dt.Rows[i]["fexp"].ToString().Trim();//摘要
                    sht.Cells[li_row, 8] = ls_account;
                    sht.Cells[li_row, 9] = ls_AccountName;
                    sht.Cells[li_row, 10] = "人民币";//币种
                    sht.Cells[li_row, 14] = ls_Direction;
                    sht.Cells[li_row, 15] = ls_OrigAmount;
                    sht.Cells[li_row, 16] = ls_Amount;
                    // The business number column repeats the summary, untrimmed.
                    sht.Cells[li_row, 19] = dt.Rows[i]["fexp"].ToString();//业务单号
                    // Convert.ToDateTime throws if fdate cannot be read as a date.
                    sht.Cells[li_row, 20] = Convert.ToDateTime(dt.Rows[i]["fdate"]).ToString("yyyy-MM-dd");//业务日期

                  

                    // Each row carries three class/id/name slots. Customer and project classes
                    // share columns 26 and 27, department uses 28 and 29, employee uses the
                    // project columns 34 and 35, and the literal class 类别 uses the first extension
                    // pair, 36 and 37. A later slot of the same kind overwrites an earlier one,
                    // and a class name shared by two types goes to the first branch that matches.
                    for (int j = 1; j <= 3; j++)
                    {
                        ls_type = dt.Rows[i]["fclsname" + j.ToString()].ToString().Trim();
                        // The account variables are reused for the slot values here; the account
                        // cells were already written above.
                        ls_account  = dt.Rows[i]["fobjid" + j.ToString()].ToString().Trim();
                        ls_AccountName = dt.Rows[i]["fobjname" + j.ToString()].ToString().Trim();

                        if (ls_type == ls_projecttype_cus ||
                            ls_type == ls_projecttype_pro
                            )
                        {
                            sht.Cells[li_row, 26] = ls_account;
                            sht.Cells[li_row, 27] = ls_AccountName;
                        }
                        else if (ls_type == ls_projecttype_dep)
                        {
                            sht.Cells[li_row, 28] = ls_account;
                            sht.Cells[li_row, 29] = ls_AccountName;
                        }
                        else if (ls_type == ls_projecttype_emp)
                        {
                            sht.Cells[li_row, 34] = ls_account;
                            sht.Cells[li_row, 35] = ls_AccountName;
                        }
                        else if (ls_type == "类别")
                        {
                            sht.Cells[li_row, 36] = ls_account;
                            sht.Cells[li_row, 37] = ls_AccountName;
                        }

                    }
                }

                // The file is saved to as_file_name, whose extension comes from the lower-cased
                // FileType.
                wbk.SaveAs(as_file_name, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                // The workbook is closed on this path; the app quits in the finally block, also
                // when an exception is thrown earlier.
                wbk.Close(Type.Missing, Type.Missing, Type.Missing);
                }
                finally
                {
                    app.Quit();
                }
            }

            return 1;
        }

        /// <summary>
        /// Fallback writer: fills a DataTable in the same column layout as the template and passes
        /// it to the base ExportFile.
        /// </summary>
        private int SaveExcel_tplus(DataTable dt,string as_file_name)
        {
            string ls_voucherno = "";
            string ls_msg = "";
            string ls_account = "";
            string ls_AccountName = "";
            string ls_Direction = "";
            string ls_OrigAmount = "";
            string ls_Amount = "";
            string ls_projecttype_cus = "";
            string ls_projecttype_pro = "";
            string ls_projecttype_emp = "";
            string ls_projecttype_dep = "";
            string ls_type = "";

            //AU 导出记单凭证list头 columnTypes:string,n:常量 
            columnTypes = new string[, ] { { "madedate", "String", "200" },
               {"doctype","String","200"},
               {"doccode","String","200"},
               {"docsourcetype","String","200"},
               { "isdefrence", "String", "200" },
               { "attachedvouchernum", "String", "200" },
               { "summary", "String", "200" },
               {"accountcode","String","200"},
               {"accountname","String","200"},
               {"currency","String","200"},
               {"exchangerate","String","200"},
               {"quantity","String","200"},
               {"price","String","200"},
               { "direction", "String", "200" }, 
               { "origamount", "String", "200" }, 
               { "amount", "String", "200" }, 
               {"billno","String","200"}, 
               { "billdate", "String", "200" }, 
               { "bizno", "String", "200" }, 
               { "bizdate", "String", "200" }, 
               {"duedate","String","200"},
               { "clerkcode", "String", "200" }, 
               {"clerkname","String","200"},
               {"bankaccountname","String","200"},
               { "settlestylename", "String", "200" },
               {"auxacccustomercode","String","200"},
               {"auxacccustomername","String","200"},
               {"auxaccdepartmentcode","String","200"},
               { "auxaccdepartmentname", "String", "200" }, 
               { "auxaccinventorycode", "String", "200" }, 
               { "auxaccinventoryname", "String", "200" }, 
               {"auxaccpersoncode","String","200"}, 
               { "auxaccpersonname", "String", "200" },
               {"auxaccprojectcode","String","200"},
               {"auxaccprojectname","String","200"},
               {"exauxacc1code","String","200"},
               {"exauxacc1name","String","200"},
               {"exauxacc2code","String","200"},
               {"exauxacc2name","String","200"},
               {"exauxacc3code","String","200"},
               {"exauxacc3name","String","200"},
               {"exauxacc4code","String","200"},
               {"exauxacc4name","String","200"},
               {"exauxacc5code","String","200"},
               {"exauxacc5name","String","200"},
               {"exauxacc6code","String","200"},
               {"exauxacc6name","String","200"},
               {"exauxacc7code","String","200"},
               {"exauxacc7name","String","200"},
               {"exauxacc8code","String","200"},
               {"exauxacc8name","String","200"},
               {"exauxacc9code","String","200"},
               {"exauxacc9name","String","200"},
               {"exauxacc10code","String","200"},
               {"exauxacc10name","String","200"}};

            // columnTypes names the columns. The assignments below use different letter case, so this
            // relies on DataTable column lookup being case-insensitive.
            DataTable ldt_export = CreateDT(MideVelParm.FileName, columnTypes);
            // Clearing the rows makes sure only the caption row and the rows added below are
            // exported.
            ldt_export.Rows.Clear();

            //创建EXCEL头
            if (MideVelParm.FileType != ".DBF")
            {
                // The caption row is added as the first data row unless FileType is exactly .DBF.
                // The comparison is case-sensitive, so .dbf still gets the caption row.
                DataRow dr = ldt_export.NewRow();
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
                dr["exchangerate"] = "汇率";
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
                ldt_export.Rows.Add(dr);
            }
              

            DataTable ldt_account;
            // The account table and project types are read the same way as in the template path.
            ldt_account = MideVelDao.GetSheetBaseConfig("%", "05", ref ls_msg);//5科目

            

            DataTable ldt_ProjectType = MideVelDao.GetProjectTypeList(ref ls_msg);
            DataRow[] drs = ldt_ProjectType.Select("ProType_id = '01'");
            if (drs.Length > 0)
            {
                ls_projecttype_cus = drs[0]["protype_voucher"].ToString().Trim();
            }
            drs = ldt_ProjectType.Select("ProType_id = '02'");
            if (drs.Length > 0)
            {
                ls_projecttype_pro = drs[0]["protype_voucher"].ToString().Trim();
            }
            drs = ldt_ProjectType.Select("ProType_id = '03'");
            if (drs.Length > 0)
            {
                ls_projecttype_emp = drs[0]["protype_voucher"].ToString().Trim();
            }
            drs = ldt_ProjectType.Select("ProType_id = '04'");
            if (drs.Length > 0)
            {
                ls_projecttype_dep = drs[0]["protype_voucher"].ToString().Trim();
            }

            // Columns not assigned in this loop stay DBNull in each new row, whereas the template
            // path leaves those cells as the template had them.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                ls_voucherno = "0000" + dt.Rows[i]["fnum"].ToString().Trim();
                ls_account = dt.Rows[i]["facctid"].ToString().Trim();
                // An account id with no match gets an empty name, as in the template path.
                ls_AccountName = ldt_account.Select("Subject_ID='" + ls_account.Replace("'", "''") + "'").Select(r => r["Subject_Name"].ToString().Trim()).FirstOrDefault() ?? "";
                // fdc is trimmed, as in the template path.
                if (dt.Rows[i]["fdc"].ToString().Trim() == "D")
                {
                    ls_Direction = "借方";
                    ls_OrigAmount = Math.Round(Convert.ToDecimal(dt.Rows[i]["fdebit"]), 2).ToString().Trim();
                    ls_Amount = Math.Round(Convert.ToDecimal(dt.Rows[i]["fdebit"]), 2).ToString().Trim();
                }
                else if (dt.Rows[i]["fdc"].ToString().Trim() == "C")
                {
                    ls_Direction = "贷方";
                    ls_OrigAmount = Math.Round(Convert.ToDecimal(dt.Rows[i]["fcredit"]), 2).ToString().Trim();
                    ls_Amount = Math.Round(Convert.ToDecimal(dt.Rows[i]["fcredit"]), 2).ToString().Trim();
                }

                DataRow dr = ldt_export.NewRow();
                dr["MadeDate"] = DateTime.Now.ToString("yyyy-MM-dd");//制单日期
                // The voucher type is the fixed text 记账凭证 here, while the template path writes
                // fgroup.
                dr["DocType"] = "记账凭证";
                // Uses the same last-four-characters padding as the template path.
                dr["DocCode"] = ls_voucherno.Substring(ls_voucherno.Length - 4, 4);//凭证编码
                dr["Summary"] = dt.Rows[i]["fexp"].ToString().Trim();//摘要
                dr["accountCode"] = ls_account;
                dr["accountName"] = ls_AccountName;
                dr["currency"] = "人民币";//币种
                dr["Direction"] = ls_Direction;
                dr["OrigAmount"] = ls_OrigAmount;
                dr["Amount"] = ls_Amount;
                dr["BizNo"] = dt.Rows[i]["fexp"].ToString();//业务单号
                dr["BizDate"] = Convert.ToDateTime(dt.Rows[i]["fdate"]).ToString("yyyy-MM-dd");//业务日期


                // Uses the same slot mapping as the template path. Customer and project share
                // AuxAccCustomer, employee goes to AuxAccProject, and 类别 goes to Exauxacc1; a
                // later slot overwrites an earlier one.
                for (int j = 1; j <= 3; j++)
                {
                    ls_type = dt.Rows[i]["fclsname" + j.ToString()].ToString().Trim();
                    ls_account = dt.Rows[i]["fobjid" + j.ToString()].ToString().Trim();
                    ls_AccountName = dt.Rows[i]["fobjname" + j.ToString()].ToString().Trim();

                    if(ls_type ==ls_projecttype_cus ||ls_type==ls_projecttype_pro )
                    {
                        dr["AuxAccCustomerCode"] = ls_account;
                        dr["AuxAccCustomerName"]= ls_AccountName;
                    }
                    else if(ls_type ==ls_projecttype_dep )
                    {
                        dr["AuxAccDepartmentCode"] = ls_account;
                        dr["AuxAccDepartmentName"]= ls_AccountName;
                    }
                    else if(ls_type ==ls_projecttype_emp )
                    {
                        dr["AuxAccProjectCode"] = ls_account;
                        dr["AuxAccProjectName"]= ls_AccountName;
                    }

                    else if (ls_type == "类别")
                    {
                        dr["Exauxacc1Code"] = ls_account;
                        dr["Exauxacc1Name"] = ls_AccountName; 
                    }

                }
                ldt_export.Rows.Add(dr);
            }


            

            // Maps ExportFile's true to 1 and false to -1, the codes Interface_File_tplus checks.
            if (ExportFile(ldt_export) == true)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

    }
}
