/*
 * Writes a comma-separated voucher text file whose field order is given by the F1..F89 captions in
 * its header line, with one data line per source row. Export converts the grid with GetDgvToTable
 * and passes the table to Interface_File_uf. That method starts a StringBuilder with the header,
 * reads class labels through MideVelDao, then appends each row's fields in the header's order.
 * Most fields are constant placeholders. The row-dependent ones are group, number, attachments,
 * summary, account, amounts, preparer, fdate, department, supplier, period, object names and row
 * numbers. The text goes to FilePath + FileName + FileType, and the outcome is shown in a message
 * box.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data;

namespace midevel.GalreBex
{
    /// <summary>
    /// 用友U8
    /// </summary>
    public class YongYou_U8 :MideVel_Class
    {
        /// <summary>
        /// Two parts split by '*': a display label, then this class's name.
        /// </summary>
        public static string FinanceType = "用友U8*YongYou_U8";

        public override bool Export(DataGridView dgv)
        {
            // The outcome is reported by message box, not by this return value.
            Interface_File_uf(GetDgvToTable(dgv));
            return true;
        }

        /// <summary>
        /// 用友U8
        /// </summary>
        /// <param name="dt"></param>

        public void Interface_File_uf(DataTable dt)
        {
            StringBuilder sbtemp = new StringBuilder();

            string lineText = ""; string fnums = "";  string strTD = "";


            // The header carries the subbranch code and the current date, then one caption per
            // field; every data line below must keep the same field order.
            sbtemp.Append("\"凭证输出\",\"V800\",\"" + MideVelParm.SubBranch + "\",\"\",\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\",\"F1日期F2类别\",\"F3凭证号F4附单据数\",\"F5摘要F6科目编码\",\"F7借方F8贷方\",\"F9数量F10外币\",\"F11汇率\",\"" +

         "F12制单人\",\"F13结算方式\",\"F14票号\",\"F15发生日期\",\"F16部门编码\",\"F17个人编码\",\"F18客户编码\",\"F19供应商编码\",\"F20业务员\",\"F21项目编码\",\"" +

         "F22自定义项1\",\"F23自定义项2\",\"F24自由项1\",\"F25自由项2\",\"F26自由项3\",\"F27自由项4\",\"F28自由项5\",\"F29自由项6\",\"F30自由项7\",\"F31自由项8\",\"F32自由项9\",\"F33自由项10\",\"" +

         "F34外部系统标识\",\"F35业务类型\",\"F36单据类型\",\"F37单据日期\",\"F38单据号\",\"F39凭证是否可改\",\"F40分录是否可增删\",\"F41合计金额是否保值\",\"F42数值是否可改\",\"F43科目是否可改\",\"F44受控科目\",\"F45往来是否可改\",\"F46部门是否可改\",\"F47项目是否可改\",\"F48往来项是否必输\",\"F49账套号\",\"" +

         "F50核算单位\",\"F51会计年度\",\"F52会计期间\",\"F53类别顺序号\",\"F54凭证号\",\"F55审核人\",\"F56记账人\",\"F57是否记账\",\"F58出纳人\",\"F59行号\",\"F60外币名称\",\"F61单价\",\"F62科目名称\",\"F63部门名称\",\"F64个人名称\",\"F65客户简称\",\"F66供应商简称\",\"F67项目名称\",\"F68项目大类编码\",\"F69项目大类名称\",\"F70对方科目\",\"F71银行两清标志\",\"F72往来两清标志\",\"F73银行核销标志\",\"F74外部系统名称\",\"F75外部账套号\",\"F76外部会计年度\",\"F77外部会计期间\",\"F78外部制单日期\",\"F79外部系统版本\",\"F80凭证标识\",\"F81分录自动编号\",\"F82唯一标识\",\"F83主管签字\",\"F84自由项11\",\"F85自由项12\",\"F86自由项13\",\"F87自由项14\",\"F88自由项15\",\"F89自由项16\"");
            // With no rows the file is still written, holding just the header line.
            if (dt.Rows.Count > 0)
            {
                string prtypevalue1 = "";
                string prtypevalue2 = "";
                string prtypevalue3 = "";

                // The '04' lookup below also writes into prtypevalue1, replacing any '01' value.
                DataTable prtypelist = MideVelDao.GetProjectTypeList(ref prtypevalue1);
                DataRow[] dlist;
                //职工预借款
                dlist = prtypelist.Select("ProType_id = '01'");
                if (dlist.Length > 0)
                {
                    prtypevalue1 = dlist[0]["protype_voucher"].ToString().Trim();
                }
                //供应商
                dlist = prtypelist.Select("ProType_id = '02'");
                if (dlist.Length > 0)
                {
                    prtypevalue2 = dlist[0]["protype_voucher"].ToString().Trim();
                }
                //客户
                dlist = prtypelist.Select("ProType_id = '03'");
                if (dlist.Length > 0)
                {
                    prtypevalue3 = dlist[0]["protype_voucher"].ToString().Trim();
                }
                //部门
                dlist = prtypelist.Select("ProType_id = '04'");
                if (dlist.Length > 0)
                {
                    prtypevalue1 = dlist[0]["protype_voucher"].ToString().Trim();
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    lineText = "";
                    fnums = "";

                    // F1 comes from MideVelParm.VoucherDate rather than the row, so every line
                    // shares one date.
                    lineText += "\"" + MideVelParm.VoucherDate + "\",";
                    lineText += "\"" + dt.Rows[i]["fgroup"].ToString() + "\",";
                    // Pads to four digits by prefixing zeros and keeping the last four characters:
                    // fnum 7 gives 00007, then 0007; fnum 12345 gives 2345.
                    fnums = "0000" + dt.Rows[i]["fnum"].ToString();
                    lineText += "\"" + fnums.Substring(fnums.Length - 4)+ "\",";
                    // Numeric fields such as attachments and amounts are written unquoted; text
                    // fields are wrapped in double quotes.
                    lineText += "" + dt.Rows[i]["fattchment"].ToString() + ",";
                    lineText += "\"" + dt.Rows[i]["fexp"].ToString() + "\",";
                    lineText += "\"" + dt.Rows[i]["facctid"].ToString().Trim()+"\"" + ",";

                    lineText += "" + dt.Rows[i]["fdebit"].ToString() + ",";
                    lineText += "" + dt.Rows[i]["fcredit"].ToString() + ",";
                    // Quantity, foreign amount and rate are fixed at .00.
                    lineText += ".00,";
                    lineText += ".00,";
                    lineText += ".00,";


                    lineText += "\"" + dt.Rows[i]["fprepare"].ToString() + "\",";
                    lineText += ",";
                    lineText += ",";
                    // The row's own fdate fills the occurrence-date field, while F1 uses
                    // VoucherDate.
                    lineText += "\"" + dt.Rows[i]["fdate"].ToString() + "\",";

                    //部门编码
                    fnums = "";
                    // Scans auxiliary columns 1 to 3. The last one whose trimmed class equals
                    // prtypevalue1 supplies the department code, and with no match the field is an
                    // empty quoted string.
                    for (int m = 1; m <= 3; m++)
                    {
                        string ftypes = dt.Rows[i]["fclsname" + m.ToString()].ToString().Trim();
                        strTD = dt.Rows[i]["fobjid" + m.ToString()].ToString().Trim();
                        string ftd = dt.Rows[i]["fobjname" + m.ToString()].ToString().Trim();

                        // This compares against the department ('04') label.
                        if (ftypes == prtypevalue1)
                        {
                            fnums = strTD;
                        }
                    }
                    
                    lineText += "\"" + fnums + "\",";
                    lineText += ",";
                    lineText += ",";


                    //供应商
                    fnums = "";
                    // The same scan runs against the supplier label from '02'; the last match
                    // among the three columns wins.
                    for (int m = 1; m <= 3; m++)
                    {
                        string ftypes = dt.Rows[i]["fclsname" + m.ToString()].ToString().Trim();
                        strTD = dt.Rows[i]["fobjid" + m.ToString()].ToString().Trim();
                        string ftd = dt.Rows[i]["fobjname" + m.ToString()].ToString().Trim();

                        if (ftypes == prtypevalue2)
                        {
                            fnums = strTD;
                        }
                    }
                    
                    lineText += "\"" + fnums + "\",";
                    
                    lineText += ",";
                    lineText += ",";

                    // Field meaning comes only from position, so adding or dropping one comma here
                    // shifts every later field against the header captions.
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += "0,";
                    lineText += ",";
                    lineText += ".00,";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";

                    // Constant flag values; like the empty fields around them, each is tied to its
                    // header caption by position alone.
                    lineText += "1,";
                    lineText += "1,";
                    lineText += "1,";
                    lineText += "1,";
                    lineText += "1,";
                    lineText += ",";
                    lineText += "1,";
                    lineText += "1,";
                    lineText += "1,";
                    lineText += "0,";


                    // The account set id and unit name come from MideVelParm.
                    lineText += "\"" + MideVelParm.gs_ac_u8_id + "\",";
                    lineText += "\"" + MideVelParm.SubBranchName + "\",";
                    // The year is taken from the clock, while the period comes from the row.
                    lineText += "" + DateTime.Now.Year + ",";
                    lineText += "" + dt.Rows[i]["fperiod"] + ",";


                    lineText += "1,";

                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += "0,";
                    lineText += ",";
                    // The 1-based row index is written here and again further on, so lines are
                    // numbered 1, 2, 3 in source order.
                    lineText += (i + 1) + ",";
                    lineText += ",";
                    lineText += ".00,";
                    lineText += ",";

                    lineText += ",";
                    lineText += ",";
                    lineText += ",";

                    // fobjname1 and fobjname4 are read by name, so dt must contain both columns or
                    // the DataRow indexer throws.
                    lineText += "\"" + dt.Rows[i]["fobjname1"] + "\",";

                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += "\"" + dt.Rows[i]["fobjname4"] + "\",";

                    lineText += "0,";

                    lineText += "0,";
                    lineText += "0,";
                    lineText += ",";
                    lineText += ",";
                    lineText += "0,";
                    lineText += "0,";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += "" + (i + 1) + ",";
                    // The account set id again, unquoted this time.
                    lineText += "" + MideVelParm.gs_ac_u8_id + ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += "0,";
                    // The last field has no trailing comma; each line break is appended before its
                    // line, not after.
                    lineText += ".00";

                    sbtemp.Append("\r\n");
                    sbtemp.Append(lineText);

                }
            }
            string file = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType;
            // Line breaks sit before each data line, so Trim only strips whitespace at the very
            // start and end of the whole text; Encoding.Default determines the bytes.
            byte[] bytes = Encoding.Default.GetBytes(sbtemp.ToString().Trim());
            // FileMode.Create replaces any existing file of the same name.
            FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write);

            fs.Write(bytes, 0, bytes.Length); fs.Close();

            // The existence check after writing decides which message is shown.
            if (File.Exists(file))
            {
                MessageBox.Show("接口文件名为：" + file + "\n\n接口文件生成成功！", "提示信息");
            }
            else
            {
                MessageBox.Show("接口文件生成失败！", "提示信息");
            }
        }
    }
}
