/*
 * Writes the voucher rows shown in a DataGridView as a comma-separated U8 import text file. Export
 * converts the grid to a DataTable and passes it to Interface_File_u8_add_11. That method builds a
 * header line of field captions, then one line per row in the fixed F1 to F82 field order, and
 * writes the whole text to the configured path. Project-type codes read through MideVelDao decide
 * whether a row's first auxiliary entry fills the department, customer or supplier field. Unlike
 * the T+ export, no voucher counter is advanced.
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
    /// 用友U8 导出添加凭证信息
    /// </summary>
    public class YongYou_U8_Add_11 : MideVel_Class
    {
        public static string FinanceType = "用友U8+V11.0*YongYou_U8_Add_11";

        /// <summary>
        /// Returns true after the file has been written; the outcome is reported only by a message
        /// box.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            DataTable dtResult = GetDgvToTable(dgv);
            Interface_File_u8_add_11(dtResult);
            return true;
        }

        /// <summary>
        /// 用友U8+  导出添加凭证信息方式
        /// </summary>
        /// <param name="dt">传入的数据</param>
        public void Interface_File_u8_add_11(DataTable dt)
        {
            // All lines are collected in one StringBuilder. Each data line is prefixed with CRLF,
            // so the text starts with the header and has no line break after the last row.
            StringBuilder sb = new StringBuilder();
            string strLine = "";
            string str;

            //设置标题行
            sb.Append("\"凭证输出\",\"V800\",\"" + MideVelParm.SubBranch + "\""
                        + ",\"示例企业\",\"" + DateTime.Now.ToString("yyyy") + "\",\"F1日期F2类别\",\"F3凭证号F4附单据数\","
                        + "\"F5摘要F6科目编码\",\"F7借方F8贷方\",\"F9数量F10外币\",\"F11汇率\",\"F12制单人\",\"F13结算方式\",\"F14票号\",\"F15发生日期\","
                              + "\"F16部门编码\",\"F17个人编码\",\"F18客户编码\",\"F19供应商编码\",\"F20业务员\",\"F21项目编码\",\"F22自定义项1\",\"F23自定义项2\","
                              + "\"F24自由项1\",\"F25自由项2\",\"F26自由项3\",\"F27自由项4\",\"F28自由项5\",\"F29自由项6\",\"F30自由项7\",\"F31自由项8\",\"F32自由项9\","
                              + "\"F33自由项10\",\"F34外部系统标识\",\"F35业务类型\",\"F36单据类型\",\"F37单据日期\",\"F38单据号\",\"F39凭证是否可改\",\"F40分录是否可增删\","
                              + "\"F41合计金额是否保值\",\"F42数值是否可改\",\"F43科目是否可改\",\"F44受控科目\",\"F45往来是否可改\",\"F46部门是否可改\",\"F47项目是否可改\","
                              + "\"F48往来项是否必输\",\"F49账套号\",\"F50核算单位\",\"F51会计年度\",\"F52会计期间\",\"F53类别顺序号\",\"F54凭证号\",\"F55审核人\",\"F56记账人\","
                              + "\"F57是否记账\",\"F58出纳人\",\"F59行号\",\"F60外币名称\",\"F61单价\",\"F62科目名称\",\"F63部门名称\",\"F64个人名称\",\"F65客户简称\",\"F66供应商简称\","
                              + "\"F67项目名称\",\"F68项目大类编码\",\"F69项目大类名称\",\"F70对方科目\",\"F71银行两清标志\",\"F72往来两清标志\",\"F73银行核销标志\",\"F74外部系统名称\","
                              + "\"F75外部账套号\",\"F76外部会计年度\",\"F77外部会计期间\",\"F78外部制单日期\",\"F79外部系统版本\",\"F80凭证标识\",\"F81分录自动编号\",\"F82唯一标识\","
                              + "\"F83主管签字\",\"F84自由项11\",\"F85自由项12\",\"F86自由项13\",\"F87自由项14\",\"F88自由项15\",\"F89自由项16\",\"F90审核日期：\"");


            //循环遍历写入数据
            if (dt.Rows.Count > 0)
            {
                // With no rows, only the header is written and the project-type lookups are
                // skipped.
                string Error = "";
                string ls_item_cls_id1 = "";
                string ls_item_cls_id2 = "";
                string ls_item_cls_id3 = "";
                string ls_item_cls_id4 = "";


                // The codes of types 01 to 03 are compared below only against fclsname1, so the
                // second and third auxiliary slots never reach the department, customer or
                // supplier fields.
                DataTable dt_protype = MideVelDao.GetProjectTypeList(ref Error);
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
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    strLine = "";
                    str = "";

                    // F1 is the configured voucher date on every line, not the row's fdate, which
                    // goes to F15 instead. F2 is the voucher class from fgroup.
                    strLine = strLine + "" + MideVelParm.VoucherDate + "" + ",";
                    strLine = strLine + "" + dt.Rows[i]["fgroup"].ToString() + ",";
                    // Same four-character voucher code as the T+ export, but fnum is not trimmed:
                    // fnum 42 gives "000042" and F3 "0042".
                    str = "0000" + dt.Rows[i]["fnum"].ToString();
                    strLine = strLine + "" + (str.Substring(str.Length - 4)) + ",";
                    strLine = strLine + "" + dt.Rows[i]["fattchment"].ToString() + ",";
                    // The summary is quoted with inner quotes doubled, so a summary a"b is written
                    // as "a""b". The account code and the raw debit and credit text follow
                    // unquoted.
                    strLine = strLine + "\"" + dt.Rows[i]["fexp"].ToString().Replace("\"", "\"\"") + "\",";
                    strLine = strLine + "" + dt.Rows[i]["facctid"].ToString().Trim() + ",";
                    strLine = strLine + "" + dt.Rows[i]["fdebit"].ToString() + ",";
                    strLine = strLine + "" + dt.Rows[i]["fcredit"].ToString() + ",";

                    // Counting fields, these three .00 values fill F9, F10 and F11, so fprepare on
                    // the following line lands in F12.
                    strLine += ".00,";//F9数量F10外币
                    strLine += ".00,";//F11汇率
                    strLine += ".00,";//F12制单人

                    strLine = strLine + "" + dt.Rows[i]["fprepare"].ToString() + ",";//F12制单人【+】
                   
                    strLine += ",";//F13结算方式
                    strLine += ",";//F14票号
                    // Only the date part of fdate is written, in quotes. A value that
                    // Convert.ToDateTime cannot parse throws and ends the export before any file
                    // is created.
                    strLine = strLine + "\"" + Convert.ToDateTime(dt.Rows[i]["fdate"]).ToString("yyyy-MM-dd") + "\",";//F15发生日期
                    // F16 takes the first auxiliary object id when its class is project type 03;
                    // otherwise it is an empty quoted field.
                    if (dt.Rows[i]["fclsname1"].ToString().Trim() == ls_item_cls_id3)
                    {
                        str = dt.Rows[i]["fobjid1"].ToString().Trim();
                    }
                    else
                    {
                        str = "";
                    }


                    strLine = strLine + "\"" + str + "\",";//F16部门编码
                    strLine += ",";//F17个人编码
                    // F18 (customer) needs both a type 01 class and a SheetType containing SO, RI
                    // or PS. F19 below mirrors it for type 02 and needs none of them, so at most
                    // one of the two is filled on a line.
                    if (dt.Rows[i]["fclsname1"].ToString().Trim() == ls_item_cls_id1)
                    {
                        if (MideVelParm.SheetType.Contains("SO") || MideVelParm.SheetType.Contains("RI") || MideVelParm.SheetType.Contains("PS"))
                        {
                            str = dt.Rows[i]["fobjid1"].ToString().Trim();
                        }
                        else
                        {
                            str = "";
                        }

                    }
                    else
                    {
                        str = "";
                    }
                    strLine = strLine + "\"" + str + "\",";//F18客户编码
                    if (dt.Rows[i]["fclsname1"].ToString().Trim() == ls_item_cls_id2)
                    {

                        // The supplier code is written only when SheetType contains none of SO, RI
                        // and PS.
                        if (!MideVelParm.SheetType.Contains("SO") && !MideVelParm.SheetType.Contains("RI") && !MideVelParm.SheetType.Contains("PS"))
                        {
                            str = dt.Rows[i]["fobjid1"].ToString().Trim();
                        }
                        else
                        {
                            str = "";
                        }

                    }
                    else
                    {
                        str = "";
                    }
                    strLine = strLine + "\"" + str + "\",";//F19供应商编码
                    // From F20 on, the values are fixed for every line: F28 is 0, F30 is .00, F39
                    // to F43 and F45 to F47 are 1, F48 is 0, and the other fields up to F48 are
                    // empty.
                    strLine += ",";//F20业务员
                    strLine += ",";//F21项目编码
                    strLine += ",";//F22自定义项1
                    strLine += ",";//F23自定义项2
                    strLine += ",";//F24自由项1
                    strLine += ",";//F25自由项2
                    strLine += ",";//F26自由项3
                    strLine += ",";//F27自由项4
                    strLine += "0,";//F28自由项5
                    strLine += ",";//F29自由项6
                    strLine += ".00,";//F30自由项7
                    strLine += ",";//F31自由项8
                    strLine += ",";//F32自由项9
                    strLine += ",";//F33自由项10
                    strLine += ",";//F34外部系统标识
                    strLine += ",";//F35业务类型
                    strLine += ",";//F36单据类型
                    strLine += ",";//F37单据日期
                    strLine += ",";//F38单据号
                    strLine += "1,";//F39凭证是否可改
                    strLine += "1,";//F40分录是否可增删
                    strLine += "1,";//F41合计金额是否保值
                    strLine += "1,";//F42数值是否可改
                    strLine += "1,";//F43科目是否可改
                    strLine += ",";//F44受控科目
                    strLine += "1,";//F45往来是否可改
                    strLine += "1,";//F46部门是否可改
                    strLine += "1,";//F47项目是否可改

                    strLine += "0,";//F48往来项是否必输


                    // F49 and F50 are quoted configuration values; F82 later repeats gs_ac_u8_id
                    // without quotes.
                    strLine = strLine + "\"" + MideVelParm.gs_ac_u8_id + "\",";//F49账套号

                    strLine = strLine + "\"" + MideVelParm.SubBranchName + "\",";//F50核算单位

                    // The fiscal year comes from VoucherDate, while the header line uses the
                    // current year. The period is taken from the row's fperiod as it is.
                    strLine = strLine + "" + Convert.ToDateTime(MideVelParm.VoucherDate).Year + ",";//F51会计年度

                    strLine = strLine + "" + dt.Rows[i]["fperiod"] + ",";//F52会计期间

                    strLine += "1,";//F53类别顺序号

                    strLine += ",";//F54凭证号
                    strLine += ",";//F55审核人
                    strLine += ",";//F56记账人
                    strLine += "0,";//F57是否记账
                    strLine += ",";//F58出纳人

                    // F59 and F81 number lines by their index in dt, so a row skipped below still
                    // uses up its number. If the second of three rows is skipped, the lines are
                    // numbered 1 and 3.
                    strLine = strLine + "" + (i + 1).ToString() + ",";//F59行号
                    strLine += ",";//F60外币名称

                    strLine += ".00,";   //F61单价
                    strLine += ",";   //F62科目名称

                    strLine += ",";   //F63部门名称
                    strLine += ",";   //F64个人名称
                    strLine += ",";   //F65客户简称
                    // F66 and F70 take fobjname1 and fobjname4 in quotes.
                    strLine = strLine + "\"" + dt.Rows[i]["fobjname1"] + "\"" + ",";   //F66供应商简称

                    strLine += ",";   //F67项目名称
                    strLine += ",";   //F68项目大类编码
                    strLine += ",";   //F69项目大类名称



                    strLine = strLine + "\"" + dt.Rows[i]["fobjname4"] + "\"" + ",";   //F70对方科目
                    strLine += "0,";   //F71银行两清标志
                    strLine += "0,";   //F72往来两清标志
                    strLine += "0,";   //F73银行核销标志
                    strLine += ",";   //F74外部系统名称
                    strLine += ",";   //F75外部账套号
                    strLine += "0,";   //F76外部会计年度
                    strLine += "0,";   //F77外部会计期间
                    strLine += ",";   //F78外部制单日期
                    strLine += ",";   //F79外部系统版本
                    strLine += ",";   //F80凭证标识
                    strLine = strLine + "" + (i + 1).ToString() + ",";//F81分录自动编号
                    // The line ends here with a trailing comma, so header fields F83 to F90 get no
                    // values.
                    strLine = strLine + "" + MideVelParm.gs_ac_u8_id + ",";//F82唯一标识
                    // A row is skipped when "批准后" appears anywhere in its summary.
                    if (dt.Rows[i]["fexp"].ToString().IndexOf("批准后") < 0)
                    {
                        sb.Append("\r\n");
                        sb.Append(strLine);
                    }
                }
            }

            //创建文件
            string filepath = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType;
            // The text is encoded with Encoding.Default, which on .NET Framework is the system
            // ANSI code page. Trim removes whitespace at both ends of the whole text.
            byte[] data = Encoding.Default.GetBytes(sb.ToString().Trim());
            //开始写入  
            FileStream fs = new FileStream(filepath, FileMode.Create, FileAccess.Write);
            // FileMode.Create replaces any existing file with the same name. File.Exists below
            // only confirms that the path exists after writing.
            fs.Write(data, 0, data.Length);
            fs.Close();
            //显示消息
            if (File.Exists(filepath))
            {
                MessageBox.Show("接口文件名为：" + filepath + "\n\n接口文件生成成功！", "提示信息");
            }
            else
            {
                MessageBox.Show("接口文件生成失败！", "提示信息");
            }
        }
        
    }
}
