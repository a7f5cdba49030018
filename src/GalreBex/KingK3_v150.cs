/*
 * Builds a K3 V15.0 voucher import workbook from the grid's table. Export converts the grid to a
 * DataTable and passes it to Interface_File_Kd_k3v150, which builds the output path from
 * MideVelParm and shows a success or failure message. writeexcel_k3_150 does the work: it reads
 * account names through MideVelDao.GetSheetBaseConfig and four auxiliary class codes through
 * GetProjectTypeList, opens the template in a hidden Excel instance, writes one sheet row per
 * table row from row 2, saves to the output path and quits Excel. MideVelParm must already hold
 * the interface type, voucher date, sheet type and file parts before Export is called.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace midevel.GalreBex {
    /// <summary>
    /// K3 V15.0 does not use columnTypes or ExportFile. It fills a fixed Excel template instead, adding
    /// account names and formatted auxiliary text.
    /// </summary>
    public class KingK3_v150 : MideVel_Class {

        /// <summary>
        /// The part before '*' must equal MideVelParm.InterfaceType. If it does not,
        /// writeexcel_k3_150 writes nothing at all.
        /// </summary>
        public static string FinanceType = "金蝶K3_V15.0*KingK3_v150";

        /// <summary>
        /// Returns true whenever Interface_File_Kd_k3v150 comes back. Success or failure reaches
        /// the user only through its message boxes, and an exception from Excel or the data layer
        /// passes straight out to the caller.
        /// </summary>
        public override bool Export(DataGridView dgv) {
            Interface_File_Kd_k3v150(GetDgvToTable(dgv));
            return true;
        }
        /// <summary>
        /// The output path is the plain concatenation FilePath + FileName + lower-cased FileType,
        /// so any separator and dot must already be in those values, e.g. "out\" + "v1" + ".XLS"
        /// gives "out\v1.xls".
        /// </summary>
        public void Interface_File_Kd_k3v150(DataTable dt) {
            string as_msg = "";
            //取临时目录
            string sfile = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType.ToLower();
            // Only a result of exactly 1 counts as success; -1 shows the failure box with the text
            // left in as_msg.
            if (writeexcel_k3_150(dt, sfile, ref as_msg) == 1) {
                MessageBox.Show("接口文件名为：" + sfile + "\n\n" + "接口文件生成成功！",
                    "提示信息");
                return;
            }
            MessageBox.Show("凭证信息写入模版失败,错误信息为:" + as_msg, "提示信息");
        }
        /// <summary>
        /// Returns -1 with as_msg set when the template file is missing. It returns 1 after the
        /// workbook is saved, and also when InterfaceType does not match. Exceptions from Excel,
        /// the DAO calls or bad row values are not caught here; the finally block only quits Excel.
        /// </summary>
        public int writeexcel_k3_150(DataTable dt, string sfile, ref string as_msg) {
            string ls_exlfile;
            string ls_msg = "";
            string ls_acctid = "";
            string ls_acctname = "";
            string ls_fqty;
            // li_fnum keeps the previous row's voucher number and li_sign the entry counter within
            // it; both carry over from one loop pass to the next.
            string li_fnum = "";
            string ls_fnum_t;
            // Starts on the template's header row 1 and is incremented before each write, so table
            // row 0 lands on sheet row 2.
            int li_line = 1;
            int li_sign = 0;
            decimal ll_num;
            ll_num = 0;
            // Any other InterfaceType skips the whole block and falls through to return 1, so the
            // caller shows its success message without a file being written.
            if (MideVelParm.InterfaceType == "金蝶K3_V15.0") {
                // The template is looked up in the process's current directory, not in the output
                // folder.
                ls_exlfile = System.Environment.CurrentDirectory + "\\金蝶K3V150凭证导入导出.xls";
                if (!System.IO.File.Exists(ls_exlfile)) {
                    as_msg = "模版文件不存在!";
                    return -1;
                }
                //取相关科目编码
                DataTable dtExportBaseId = MideVelDao.GetSheetBaseConfig("%", "05", ref ls_msg);
                string ls_fclsname, ls_fobjid, ls_fobjname_r;
                string cust, supp, dept, stor;
                #region 取相关科目编码
                // cust, supp, stor and dept take the protype_voucher of ProType_id '01', '02',
                // '03' and '04'. A type that is not found leaves its variable empty.
                cust = "";
                supp = "";
                dept = "";
                stor = "";
                DataTable dtProject = MideVelDao.GetProjectTypeList(ref ls_msg);
                // Select can return several rows, but only the first is used. Its value is trimmed
                // so it compares equal to the trimmed fclsname values below.
                var resultExport = dtProject.Select("ProType_id = '01'");
                if (resultExport.Length > 0) {
                    cust = resultExport[0]["protype_voucher"].ToString().Trim();
                }
                resultExport = dtProject.Select("ProType_id = '02'");
                if (resultExport.Length > 0) {
                    supp = resultExport[0]["protype_voucher"].ToString().Trim();
                }
                resultExport = dtProject.Select("ProType_id = '03'");
                if (resultExport.Length > 0) {
                    stor = resultExport[0]["protype_voucher"].ToString().Trim();
                }
                resultExport = dtProject.Select("ProType_id = '04'");
                if (resultExport.Length > 0) {
                    dept = resultExport[0]["protype_voucher"].ToString().Trim();
                }
                #endregion
                //创建界面交互组件
                Excel.Application excelApp = null;
                excelApp = new Microsoft.Office.Interop.Excel.Application();
                excelApp.Visible = false;
                excelApp.DisplayAlerts = false; //消息提示关闭，在重写文件的时候如果有存在文件 会出现 要不要重写的提示
                excelApp.AlertBeforeOverwriting = false;
                if (excelApp == null) {
                    as_msg = "创建连接Excel应用失败！";
                    return -1;
                }
                //创建 Excel 对象组件
                Excel.Workbook excelBook = null;
                Excel.Worksheet excelSheet = null;
                try
                {
                // Opens the template with ReadOnly false. Changes are written only by SaveAs to
                // sfile below, so the template keeps its content when sfile is a different path.
                excelBook = excelApp.Workbooks.Open(ls_exlfile, Type.Missing, false, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // Every row goes to the sheet named "page1", which the template must contain.
                excelSheet = excelBook.Sheets["page1"] as Excel.Worksheet;
                //当前插入分录的行，+1以字段行为初始行
                #region 
                for (int i = 0; i < dt.Rows.Count; i++) {
                    li_line++;
                    excelSheet.Cells[li_line, 1] = MideVelParm.VoucherDate;
                    // Column 2 is the integer made from the first four characters of VoucherDate.
                    // VoucherDate must therefore begin with a four-digit year, or Convert.ToInt32
                    // throws and the export stops.
                    excelSheet.Cells[li_line, 2] = Convert.ToInt32(MideVelParm.VoucherDate.Substring(0, 4));  //固定生成年份
                    excelSheet.Cells[li_line, 3] = dt.Rows[i]["fperiod"];
                    excelSheet.Cells[li_line, 4] = dt.Rows[i]["fgroup"].ToString().Trim();
                    ls_fnum_t = dt.Rows[i]["fnum"].ToString().Trim();
                    excelSheet.Cells[li_line, 5] = ls_fnum_t;
                    ls_acctid = dt.Rows[i]["facctid"].ToString().Trim();
                    // Looks up the account name from the account id. An id that is not in the
                    // configuration gives an empty name; quotes in the id are doubled.
                    ls_acctname = dtExportBaseId.Select("Subject_ID='" + ls_acctid.Replace("'", "''") + "'").Select(r => r["Subject_Name"].ToString().Trim()).FirstOrDefault() ?? "";
                    // The leading apostrophe makes Excel keep the id as text, so an id such as
                    // 0101 is not stored as the number 101.
                    excelSheet.Cells[li_line, 6] = "'" + ls_acctid; //科目号,防止0被丢失
                    excelSheet.Cells[li_line, 7] = ls_acctname;
                    excelSheet.Cells[li_line, 8] = "RMB"; //币别号
                    excelSheet.Cells[li_line, 9] = "人民币";//币别号
                    // For SheetType "RO" all three amounts are negated. For example, debit 100 and
                    // credit 0 give column 10 = -100, column 11 = -100 and column 12 = 0. Column
                    // 10 is debit + credit in both branches.
                    if (MideVelParm.SheetType == "RO") {
                        // A DBNull debit or credit makes Convert.ToDecimal throw, which ends the
                        // loop.
                        ll_num = -(Convert.ToDecimal(dt.Rows[i]["fcredit"]) + Convert.ToDecimal(dt.Rows[i]["fdebit"]));
                        excelSheet.Cells[li_line, 10] = ll_num;
                        excelSheet.Cells[li_line, 11] = -Convert.ToDecimal(dt.Rows[i]["fdebit"]);
                        excelSheet.Cells[li_line, 12] = -Convert.ToDecimal(dt.Rows[i]["fcredit"]);
                    }
                    else {
                        ll_num = Convert.ToDecimal(dt.Rows[i]["fcredit"]) + Convert.ToDecimal(dt.Rows[i]["fdebit"]);
                        excelSheet.Cells[li_line, 10] = ll_num;
                        excelSheet.Cells[li_line, 11] = Convert.ToDecimal(dt.Rows[i]["fdebit"]);
                        excelSheet.Cells[li_line, 12] = Convert.ToDecimal(dt.Rows[i]["fcredit"]);
                    }
                    excelSheet.Cells[li_line, 13] = dt.Rows[i]["fprepare"].ToString().Trim();
                    excelSheet.Cells[li_line, 14] = ""; //出纳  
                    excelSheet.Cells[li_line, 15] = "";   //会计主管
                    excelSheet.Cells[li_line, 16] = "";  //记账
                    excelSheet.Cells[li_line, 17] = ""; //审核 
                    excelSheet.Cells[li_line, 18] = "*";  //制单
                    excelSheet.Cells[li_line, 19] = ""; //审核 
                    excelSheet.Cells[li_line, 20] = dt.Rows[i]["fexp"].ToString().Trim();//摘要 
                    excelSheet.Cells[li_line, 21] = 0; //数量 
                    excelSheet.Cells[li_line, 22] = ""; //单位
                    excelSheet.Cells[li_line, 23] = 0; //现金流量  
                    excelSheet.Cells[li_line, 24] = "";   //结算号
                    // Column 25 gets the system date at export time, not VoucherDate.
                    excelSheet.Cells[li_line, 25] = DateTime.Now.ToString("yyyy-MM-dd");   //单据日期
                    excelSheet.Cells[li_line, 26] = "";  //票号
                    excelSheet.Cells[li_line, 27] = 0; //外币金额 
                    // Column 28 receives the zero-based table row index i.
                    excelSheet.Cells[li_line, 28] = i;  //附件数
                    excelSheet.Cells[li_line, 29] = "";   //审核 
                    excelSheet.Cells[li_line, 30] = "";   //单据字段
                    excelSheet.Cells[li_line, 31] = "公司汇率";//审核 
                    // The rate text in column 31 and the rate of 1 go with the fixed RMB currency
                    // in columns 8 and 9.
                    excelSheet.Cells[li_line, 32] = 1;  //汇率
                    // li_sign numbers the entries inside one voucher. It restarts at 0 when fnum
                    // differs from the previous row and grows by 1 while fnum repeats, so fnum 5,
                    // 5, 5, 6 gives 0, 1, 2, 0. Only adjacent rows are compared, so a voucher
                    // number that reappears later starts again at 0.
                    if (li_fnum == "" || li_fnum != ls_fnum_t) {  //和当前不相等后置0
                        li_sign = 0;
                    }
                    else if (li_fnum != "" && li_fnum == ls_fnum_t) {  //比较结果相同则加1
                        li_sign = li_sign + 1;
                    }
                    li_fnum = ls_fnum_t;
                    excelSheet.Cells[li_line, 33] = li_sign;
                    // Collects the auxiliary text for column 34 and is reset for each row.
                    ls_fqty = "";
                    // Only auxiliary groups 1 to 3 are read. Each class name is checked against
                    // cust, supp, dept and stor in that order, and the first equal one wins. A
                    // group that matches none adds nothing, and a blank class name matches any of
                    // the four that is also blank.
                    for (int j = 1; j <= 3; j++) {
                        ls_fclsname = dt.Rows[i]["fclsname" + j.ToString()].ToString().Trim();
                        ls_fobjid = dt.Rows[i]["fobjid" + j.ToString()].ToString().Trim();
                        ls_fobjname_r = dt.Rows[i]["fobjname" + j.ToString()].ToString().Trim();
                        if (ls_fclsname == cust) {
                            // Each match appends "||label---id---name", for example
                            // "||客户---C01---Alpha".
                            ls_fqty = ls_fqty + "||客户---" + ls_fobjid + "---" + ls_fobjname_r ?? "";
                        }
                        else if (ls_fclsname == supp) {
                            ls_fqty = ls_fqty + "||供应商---" + ls_fobjid + "---" + ls_fobjname_r ?? "";
                        }
                        else if (ls_fclsname == dept) {
                            ls_fqty = ls_fqty + "||部门---" + ls_fobjid + "---" + ls_fobjname_r ?? "";
                        }
                        else if (ls_fclsname == stor) {
                            ls_fqty = ls_fqty + "||仓库---" + ls_fobjid + "---" + ls_fobjname_r ?? "";
                        }
                    }
                    // Drops the leading "||", so two matches give
                    // "客户---C01---Alpha||部门---D2---Sales". With no match the text stays empty.
                    if (ls_fqty.Length > 2) {
                        ls_fqty = ls_fqty.Substring(2, ls_fqty.Length - 2);
                    }
                    excelSheet.Cells[li_line, 34] = ls_fqty;  //数量
                    excelSheet.Cells[li_line, 35] = 0;   //核算业务类型
                    excelSheet.Cells[li_line, 36] = ""; //业务日期
                    excelSheet.Cells[li_line, 37] = ""; //单据编号
                }
                #endregion
                //保存excel
                excelBook.SaveAs(sfile, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing);
                // The workbook is closed only on this path; after an earlier exception, only Quit
                // in the finally block runs.
                excelBook.Close(Type.Missing, Type.Missing, Type.Missing);
                // Quit runs in the finally block, also when an exception is thrown earlier.
                }
                finally
                {
                    excelApp.Quit();
                }
            }
            return 1;
        }

    }
}
