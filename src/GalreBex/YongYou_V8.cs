/*
 * Produces the same comma-separated voucher text as the U8 exporter. When the connection setting
 * is YES, it instead saves the table through MideVelDao and writes no file. Export converts the
 * grid with GetDgvToTable and calls Interface_File_uf, ignoring its bool result. Unlike the U8
 * variant, F1 and the accounting year come from each row's fdate, and the class labels are
 * compared untrimmed. Department and supplier codes are taken from the first auxiliary column pair
 * alone, and a fixed payable-account label also selects the supplier.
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
    /// 用友V8
    /// </summary>
    public class YongYou_V8 : MideVel_Class
    {
        /// <summary>
        /// Two parts split by '*': a display label, then this class's name.
        /// </summary>
        public static string FinanceType = "用友V8*YongYou_V8";

        public override bool Export(DataGridView dgv)
        {
            Interface_File_uf(GetDgvToTable(dgv));
            return true;
        }

        /// <summary>
        /// 用友V8
        /// </summary>
        /// <param name="dt"></param>

        public bool Interface_File_uf(DataTable dt)
        {
            string saveSucess;
            // Only the exact text YES selects the database path, since the comparison is
            // case-sensitive; any other value falls through to writing the file.
            if (MideVelParm.Conect_Yongy=="YES")
            {
                // An empty or whitespace-only return means success; any other text is shown as the
                // failure reason and false is returned.
                saveSucess = MideVelDao.UpadteToDatabase(dt);
                if (saveSucess.Trim()!="")
                {
                    MessageBox.Show("接口文件生成失败！"+ saveSucess, "提示信息");
                    return false;
                }
                else
                {
                    MessageBox.Show("接口成功保存到数据库！" , "提示信息");
                    return true;
                }
            }

            StringBuilder sbtemp = new StringBuilder();         

            string lineText = "";           
            string fnums = "";
            // The header carries the subbranch code, a fixed company caption and the current date;
            // data lines must keep its field order.
            sbtemp.Append("\"凭证输出\",\"V800\",\"" + MideVelParm.SubBranch + "\",\"样例企业\",\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\",\"F1日期F2类别\",\"F3凭证号F4附单据数\",\"F5摘要F6科目编码\",\"F7借方F8贷方\",\"F9数量F10外币\",\"F11汇率\",\"" +

         "F12制单人\",\"F13结算方式\",\"F14票号\",\"F15发生日期\",\"F16部门编码\",\"F17个人编码\",\"F18客户编码\",\"F19供应商编码\",\"F20业务员\",\"F21项目编码\",\"" +

         "F22自定义项1\",\"F23自定义项2\",\"F24自由项1\",\"F25自由项2\",\"F26自由项3\",\"F27自由项4\",\"F28自由项5\",\"F29自由项6\",\"F30自由项7\",\"F31自由项8\",\"F32自由项9\",\"F33自由项10\",\"" +

         "F34外部系统标识\",\"F35业务类型\",\"F36单据类型\",\"F37单据日期\",\"F38单据号\",\"F39凭证是否可改\",\"F40分录是否可增删\",\"F41合计金额是否保值\",\"F42数值是否可改\",\"F43科目是否可改\",\"F44受控科目\",\"F45往来是否可改\",\"F46部门是否可改\",\"F47项目是否可改\",\"F48往来项是否必输\",\"F49账套号\",\"" +

         "F50核算单位\",\"F51会计年度\",\"F52会计期间\",\"F53类别顺序号\",\"F54凭证号\",\"F55审核人\",\"F56记账人\",\"F57是否记账\",\"F58出纳人\",\"F59行号\",\"F60外币名称\",\"F61单价\",\"F62科目名称\",\"F63部门名称\",\"F64个人名称\",\"F65客户简称\",\"F66供应商简称\",\"F67项目名称\",\"F68项目大类编码\",\"F69项目大类名称\",\"F70对方科目\",\"F71银行两清标志\",\"F72往来两清标志\",\"F73银行核销标志\",\"F74外部系统名称\",\"F75外部账套号\",\"F76外部会计年度\",\"F77外部会计期间\",\"F78外部制单日期\",\"F79外部系统版本\",\"F80凭证标识\",\"F81分录自动编号\",\"F82唯一标识\",\"F83主管签字\",\"F84自由项11\",\"F85自由项12\",\"F86自由项13\",\"F87自由项14\",\"F88自由项15\",\"F89自由项16\"");
            if (dt.Rows.Count > 0)
            {
                string prtypevalue1="";
                string prtypevalue2="";
                string prtypevalue3="";


                // When the '04' entry exists it overwrites prtypevalue1, so the department test
                // below uses the '04' label. Labels are not trimmed here, so surrounding spaces
                // must match fclsname1 exactly.
                DataTable prtypelist = MideVelDao.GetProjectTypeList(ref prtypevalue1);
                DataRow[] dlist;
                //职工预借款
                dlist = prtypelist.Select("ProType_id = '01'");
                if (dlist.Length>0)
                {
                    prtypevalue1= dlist[0]["protype_voucher"].ToString();
                }
                //供应商
                dlist = prtypelist.Select("ProType_id = '02'");
                if (dlist.Length > 0)
                {
                    prtypevalue2 = dlist[0]["protype_voucher"].ToString();
                }
                //客户
                dlist = prtypelist.Select("ProType_id = '03'");
                if (dlist.Length > 0)
                {
                    prtypevalue3 = dlist[0]["protype_voucher"].ToString();
                }
                //部门
                dlist = prtypelist.Select("ProType_id = '04'");
                if (dlist.Length > 0)
                {
                    prtypevalue1 = dlist[0]["protype_voucher"].ToString();
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    lineText = "";
                    fnums = "";
                    // fdate fills F1 and the occurrence date and is later parsed for the year, so
                    // it must hold text Convert.ToDateTime can read.
                    lineText += "\"" + dt.Rows[i]["fdate"].ToString() + "\",";
                    lineText += "\"" + dt.Rows[i]["fgroup"].ToString() + "\",";
                    // Keeps the last four characters of "0000" + fnum: 42 gives 0042, and 123456
                    // gives 3456.
                    fnums = "0000" + dt.Rows[i]["fnum"].ToString();
                    lineText += "\"" + fnums.Substring(fnums.Length - 4) + "\",";
                    lineText += "" + dt.Rows[i]["fattchment"].ToString() + ",";
                    lineText += "\"" + dt.Rows[i]["fexp"].ToString() + "\",";
                    lineText += "\"" + dt.Rows[i]["facctid"].ToString() + "\",";
                    lineText += "" + dt.Rows[i]["fdebit"].ToString() + ",";
                    lineText += "" + dt.Rows[i]["fcredit"].ToString() + ",";
                    lineText += ".00,";
                    lineText += ".00,";
                    lineText += ".00,";
                    lineText += "\"" + dt.Rows[i]["fprepare"].ToString() + "\",";
                    lineText += ",";
                    lineText += ",";
                    lineText += "\"" + dt.Rows[i]["fdate"].ToString() + "\",";


                    //部门编码
                    if (dt.Rows[i]["fclsname1"].ToString()==prtypevalue1)
                    {
                        fnums = dt.Rows[i]["fobjid1"].ToString();
                    }
                    else
                    {
                        fnums = "";
                    }
                    lineText += "\"" + fnums + "\",";
                    lineText += ",";
                    lineText += ",";

                    //供应商
                    if (dt.Rows[i]["fclsname1"].ToString() == prtypevalue2|| dt.Rows[i]["fclsname1"].ToString() =="应付帐款")
                    {
                        fnums = dt.Rows[i]["fobjid1"].ToString();
                    }
                    else
                    {
                        fnums = "";
                    }

                    lineText += "\"" + fnums + "\",";
                    
                    lineText += ",";
                    lineText += ",";

                    // Field meaning comes only from position, so one comma more or less here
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

                    // Constant flag values; each is tied to its header caption by position alone.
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

                    lineText += "\"" + MideVelParm.gs_ac_u8_id + "\",";
                    lineText += "\"" + MideVelParm.SubBranchName + "\",";
                    // An fdate that cannot be converted to a date throws here and stops the
                    // export.
                    lineText += "" + Convert.ToDateTime(dt.Rows[i]["fdate"]).Year + ",";
                    lineText += "" + dt.Rows[i]["fperiod"] + ",";

                    lineText += "1,";

                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += "0,";
                    lineText += ",";
                    // The 1-based row index is written here and again further on.
                    lineText += (i+1)+ ",";
                    lineText += ",";
                    lineText += ".00,";
                    lineText += ",";

                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    // dt must contain fobjname1 and fobjname4, or the DataRow indexer throws.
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
                    lineText += "" + MideVelParm.gs_ac_u8_id + ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += ",";
                    lineText += "0,";
                    lineText += ".00";

                    sbtemp.Append("\r\n");
                    sbtemp.Append(lineText);

                }
            }
            string file = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType;
            // Line breaks precede each data line, so Trim only affects the very start and end of
            // the text; Encoding.Default determines the bytes.
            byte[] bytes = Encoding.Default.GetBytes(sbtemp.ToString().Trim());
            // FileMode.Create replaces any existing file of the same name.
            FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write);  


            fs.Write(bytes, 0, bytes.Length); fs.Close();

            // The return value follows the existence check, but Export ignores it.
            if (File.Exists(file))
            {
                MessageBox.Show("接口文件名为：" + file + "\n\n接口文件生成成功！", "提示信息");
                return true;
            }
            else
            {
                MessageBox.Show("接口文件生成失败！", "提示信息");
                return false;
            }
        }
    }
}
