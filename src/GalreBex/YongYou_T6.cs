/*
 * Writes the grid's voucher rows to a comma-separated text file for the 用友T6 import. The file
 * starts with a header line of 82 quoted field names plus a trailing label field, followed by one
 * line per kept row. Export turns the DataGridView into a DataTable through the base class and
 * passes it to Interface_File_t6. Interface_File_t6 reads the project type names from MideVelDao,
 * builds every line in one StringBuilder, and writes it to MideVelParm.FilePath, FileName and
 * FileType before showing a message box. Row values come from fixed table columns (fdate, fnum,
 * fdebit, fobjid1 and others) and from the shared MideVelParm settings.
 */
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace midevel.GalreBex
{
    /// <summary>
    /// Export target for the T6 text format; FinanceType holds the display name and the class name
    /// joined by '*'.
    /// </summary>
    public class YongYou_T6:MideVel_Class
    {
        //用友T6财务软件类型
        public static string FinanceType = "用友T6*YongYou_T6";

        /// <summary>
        /// Always returns true. Any exception from the grid conversion or the file write propagates
        /// to the caller instead of becoming false.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            Interface_File_t6(GetDgvToTable(dgv));
            return true;
        }
        /// <summary>
        /// Builds the whole file in memory and writes it in one call. With an empty table the
        /// header is skipped too, so the file is created with zero bytes and the success message
        /// still appears.
        /// </summary>
        public void Interface_File_t6(DataTable dt)
        {

            System.Text.StringBuilder head = new StringBuilder();

            string TextStr = "";
            string iStr = "";
            if (dt.Rows.Count > 0)
            {
                string ls_projecttype = "";
                string ls_projecttype_cus = "";
                string ls_projecttype_pro = "";
                string ls_projecttype_emp = "";
                string ls_voucher_alias = "";
                string ls_voucher_unit = "";

                // The header has 82 named fields and one extra quoted label. Each data row ends
                // with a trailing comma after F82, so the header and every row carry 83
                // comma-separated fields.
                head.Append("\"F1日期\",");
                head.Append("\"F2类别\",");
                head.Append("\"F3凭证号\",");
                head.Append("\"F4附单据数\",");
                head.Append("\"F5摘要\",");
                head.Append("\"F6科目编码\",");
                head.Append("\"F7借方\",");
                head.Append("\"F8贷方\",");
                head.Append("\"F9数量\",");
                head.Append("\"F10外币\",");
                head.Append("\"F11汇率\",");
                head.Append("\"F12制单人\",");
                head.Append("\"F13结算方式\",");
                head.Append("\"F14票号\",");
                head.Append("\"F15发生日期\",");
                head.Append("\"F16部门编码\",");
                head.Append("\"F17个人编码\",");
                head.Append("\"F18客户编码\",");
                head.Append("\"F19供应商编码\",");
                head.Append("\"F20业务员\",");
                head.Append("\"F21项目编码\",");
                head.Append("\"F22自定义项1\",");
                head.Append("\"F23自定义项2\",");
                head.Append("\"F24自由项1\",");
                head.Append("\"F25自由项2\",");
                head.Append("\"F26自由项3\",");
                head.Append("\"F27自由项4\",");
                head.Append("\"F28自由项5\",");
                head.Append("\"F29自由项6\",");
                head.Append("\"F30自由项7\",");
                head.Append("\"F31自由项8\",");
                head.Append("\"F32自由项9\",");
                head.Append("\"F33自由项10\",");
                head.Append("\"F34外部系统标识\",");
                head.Append("\"F35业务类型\",");
                head.Append("\"F36单据类型\",");
                head.Append("\"F37单据日期\",");
                head.Append("\"F38单据号\",");
                head.Append("\"F39凭证是否可改\",");
                head.Append("\"F40分录是否可增删\",");
                head.Append("\"F41合计金额是否保值\",");
                head.Append("\"F42数值是否可改\",");
                head.Append("\"F43科目是否可改\",");
                head.Append("\"F44受控科目\",");
                head.Append("\"F45往来是否可改\",");
                head.Append("\"F46部门是否可改\",");
                head.Append("\"F47项目是否可改\",");
                head.Append("\"F48往来项是否必输\",");
                head.Append("\"F49账套号\",");
                head.Append("\"F50核算单位\",");
                head.Append("\"F51会计年度\",");
                head.Append("\"F52会计期间\",");
                head.Append("\"F53类别顺序号\",");
                head.Append("\"F54凭证号\",");
                head.Append("\"F55审核人\",");
                head.Append("\"F56记账人\",");
                head.Append("\"F57是否记账\",");
                head.Append("\"F58出纳人\",");
                head.Append("\"F59行号\",");
                head.Append("\"F60外币名称\",");
                head.Append("\"F61单价\",");
                head.Append("\"F62科目名称\",");
                head.Append("\"F63部门名称\",");
                head.Append("\"F64个人名称\",");
                head.Append("\"F65客户简称\",");
                head.Append("\"F66供应商简称\",");
                head.Append("\"F67项目名称\",");
                head.Append("\"F68项目大类编码\",");
                head.Append("\"F69项目大类名称\",");
                head.Append("\"F70对方科目\",");
                head.Append("\"F71银行两清标志\",");
                head.Append("\"F72往来两清标志\",");
                head.Append("\"F73银行核销标志\",");
                head.Append("\"F74外部系统名称\",");
                head.Append("\"F75外部账套号\",");
                head.Append("\"F76外部会计年度\",");
                head.Append("\"F77外部会计期间\",");
                head.Append("\"F78外部制单日期\",");
                head.Append("\"F79外部系统版本\",");
                head.Append("\"F80凭证标识\",");
                head.Append("\"F81分录自动编号\",");
                head.Append("\"F82唯一标识\",");
                // The label's year comes from the clock at export time, while F51 in each row
                // takes its year from MideVelParm.VoucherDate, so the two can differ.
                head.Append("\"凭证输出：V800：" + ls_voucher_alias + ls_voucher_unit + System.DateTime.Now.ToString("yyyy") + "\"");


                // Project types 01, 02 and 03 supply the class names treated below as customer,
                // project and employee. Only the first matching row counts, and a missing type
                // leaves its name empty.
                DataTable ldt_ProjectType = MideVelDao.GetProjectTypeList(ref ls_projecttype);
               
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


                //拼接输出文件内容
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    TextStr = "";
                    iStr = "";
                    TextStr = TextStr + "\"" + dt.Rows[i]["fdate"].ToString() + "\",";
                    TextStr = TextStr + "\"" + dt.Rows[i]["fgroup"].ToString() + "\",";
                    // Pads the voucher number to four digits by prefixing zeros and keeping the
                    // last four characters: fnum 7 gives 00007 and then 0007, while fnum 12345
                    // gives 000012345 and then 2345, so any digits beyond four are dropped.
                    iStr = "0000" + dt.Rows[i]["fnum"].ToString();
                    TextStr = TextStr + "\"" + iStr.Substring(iStr.Length - 4, 4) + "\",";
                    TextStr = TextStr + "\"" + dt.Rows[i]["fattchment"].ToString() + "\",";
                    TextStr = TextStr + "\"" + dt.Rows[i]["fexp"].ToString() + "\",";
                    TextStr = TextStr + "\"" + dt.Rows[i]["facctid"].ToString() + "\",";

                    // Debit and credit are written unquoted. For RO sheets with DisplayAmt set to
                    // YES, a nonzero amount gets a leading minus, so 100.00 becomes -100.00, while
                    // 0 stays 0.
                    if (MideVelParm.DisplayAmt == "YES"&&
                        MideVelParm.SheetType.Trim() == "RO" &&
                        Km_ConverHelper.StrToDecimal(dt.Rows[i]["fdebit"].ToString())!= 0
                        )
                    {
                        TextStr = TextStr + "-"+dt.Rows[i]["fdebit"].ToString() + ",";
                    }
                    else
                    {
                        TextStr = TextStr + dt.Rows[i]["fdebit"].ToString() + ",";
                    }

                    if (MideVelParm.DisplayAmt == "YES"&&
                        MideVelParm.SheetType.Trim() == "RO" &&
                        Km_ConverHelper.StrToDecimal(dt.Rows[i]["fcredit"].ToString()) != 0
                        )
                    {
                        TextStr = TextStr + "-"+dt.Rows[i]["fcredit"].ToString() + ",";
                    }
                    else
                    {
                        TextStr = TextStr + dt.Rows[i]["fcredit"].ToString() + ",";
                    }




                    // F9 quantity, F10 foreign amount and F11 rate are fixed at .00, and F12 is
                    // the preparer.
                    TextStr = TextStr + ".00,";
                    TextStr = TextStr + ".00,";
                    TextStr = TextStr + ".00,";
                    TextStr = TextStr + "\"" + dt.Rows[i]["fprepare"].ToString() + "\",";

                    // F13 settlement method and F14 ticket number stay empty, and F15 repeats the
                    // voucher date.
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";

                    TextStr = TextStr + "\"" + dt.Rows[i]["fdate"].ToString() + "\",";

                    // The personal code field (F17, after an empty F16) gets fobjid1 only when the
                    // row's first class matches the employee type name. If that type name is
                    // empty, it also matches rows whose first class is empty.
                    if (dt.Rows[i]["fclsname1"].ToString() == ls_projecttype_emp)
                    {
                        iStr = dt.Rows[i]["fobjid1"].ToString().Trim();
                    }
                    else
                    {
                        iStr = "";
                    }
                    TextStr = TextStr + ",\"" + iStr + "\",";
                    
                    // Customer code F18 is filled only for customer-class rows on sheets whose
                    // type contains SO, RI or PS as a substring, so a type such as RO leaves it
                    // empty.
                    if (dt.Rows[i]["fclsname1"].ToString() == ls_projecttype_cus)
                    {
                        if (MideVelParm.SheetType.Contains("SO") ||
                            MideVelParm.SheetType.Contains("RI") ||
                            MideVelParm.SheetType.Contains("PS")
                            )
                        {
                            iStr = dt.Rows[i]["fobjid1"].ToString().Trim();
                        }
                        else
                        {
                            iStr = "";
                        }
                    }
                    else
                    {
                        iStr = "";
                    }

                    TextStr = TextStr + "\"" + iStr + "\",";

                    // The project code (F21, after empty F19 and F20) uses the opposite rule: it is
                    // filled for project-class rows only when the sheet type contains none of SO,
                    // RI or PS.
                    if (dt.Rows[i]["fclsname1"].ToString() == ls_projecttype_pro)
                    {
                        if (MideVelParm.SheetType.Contains("SO") ||
                            MideVelParm.SheetType.Contains("RI") ||
                            MideVelParm.SheetType.Contains("PS")
                            )
                        {
                            iStr = "";
                        }
                        else
                        {
                            iStr = dt.Rows[i]["fobjid1"].ToString().Trim();
                        }
                    }
                    else
                    {
                        iStr = "";
                    }

                    TextStr = TextStr + ",,\"" + iStr + "\",";
                    // Counting from the header order, F22 to F38 stay empty apart from 0 in F28
                    // and .00 in F30.
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + "0,";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ".00,";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    // F39 to F43 are 1, F44 is empty, F45 to F47 are 1 and F48 is 0.
                    TextStr = TextStr + "1,";
                    TextStr = TextStr + "1,";
                    TextStr = TextStr + "1,";
                    TextStr = TextStr + "1,";
                    TextStr = TextStr + "1,";

                    TextStr = TextStr + ",";
                    TextStr = TextStr + "1,";
                    TextStr = TextStr + "1,";
                    TextStr = TextStr + "1,";
                    TextStr = TextStr + "0,";

                    // F49 and F50 are quoted strings taken from the same two variables used in the
                    // header label.
                    TextStr = TextStr + "\"" + ls_voucher_alias+"\",";
                    TextStr = TextStr + "\"" + ls_voucher_unit + "\",";
                    // F51 parses MideVelParm.VoucherDate with Convert.ToDateTime, which throws
                    // FormatException when the setting is not a date. F52 is fperiod, written
                    // unquoted.
                    TextStr = TextStr + System.Convert.ToDateTime( MideVelParm.VoucherDate).ToString("yyyy")+",";
                    TextStr = TextStr + dt.Rows[i]["fperiod"]+",";
                    // F53 is 1, and F54 to F58 are empty except for 0 in F57.
                    TextStr = TextStr + "1,";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + "0,";
                    TextStr = TextStr + ",";

                    // F59 and F81 both take the table row index plus one. The count runs over
                    // every row, including those skipped below, so a skipped row leaves a gap in
                    // the numbering.
                    TextStr = TextStr + (i + 1).ToString()+",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ".00,";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";

                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    // F66 gets fobjname1 and F70 gets fobjname4, while F71 to F73, F76 and F77 are
                    // 0.
                    TextStr = TextStr + "\"" + dt.Rows[i]["fobjname1"].ToString() + "\",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";

                    TextStr = TextStr + ",";
                    TextStr = TextStr + "\""+ dt.Rows[i]["fobjname4"].ToString() + "\",";
                    TextStr = TextStr + "0,";
                    TextStr = TextStr + "0,";

                    TextStr = TextStr + "0,";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + "0,";
                    TextStr = TextStr + "0,";

                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + ",";
                    TextStr = TextStr + (i + 1).ToString() + ",";
                    // F82 is MideVelParm.gs_ac_u8_id, unquoted and followed by the trailing comma
                    // that matches the header's extra label field.
                    TextStr = TextStr +MideVelParm.gs_ac_u8_id + ",";

                    // A row is kept when its summary lacks 批准后 or starts with it, because IndexOf
                    // then returns -1 or 0. A summary of X批准后 gives 1, so that row is left out.
                    // Each kept row is prefixed with CRLF, which keeps the header on the first
                    // line.
                    if(dt.Rows[i]["fexp"].ToString().IndexOf("批准后")<=0)
                    {
                      head.Append("\r\n" + TextStr);
                    }
                   

                }
            }

            //创建文件        
            string AllFile = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType;
            // The path is a plain concatenation, so FilePath must end with a separator. Trim only
            // removes whitespace at both ends of the whole text. Encoding.Default is the process
            // default encoding (the system ANSI code page on .NET Framework), and the bytes of the
            // Chinese header text depend on it.
            byte[] data = Encoding.Default.GetBytes(head.ToString().Trim());
            // FileMode.Create replaces any existing file with the same name.
            FileStream fs = new FileStream(AllFile, FileMode.Create, FileAccess.Write);
            fs.Write(data, 0, data.Length);
            fs.Close();

            // Success is judged only by the file existing after the write; a write error throws
            // before this point is reached.
            if (File.Exists(AllFile))
            {
                MessageBox.Show("接口文件名为：" + AllFile + "\n\n接口文件生成成功！", "提示信息");
            }
            else
            {
                MessageBox.Show("接口文件生成失败！", "提示信息");
            }
        }
    }
}
