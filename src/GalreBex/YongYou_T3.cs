/*
 * Writes grid rows to a comma-separated voucher text file in the same layout as the 2005 exporter,
 * with two differences. Category names and the row's class and object values are trimmed before
 * they are compared, and both category 03 and category 04 feed the quoted project column. Export
 * converts the grid with GetDgvToTable and passes the table to Interface_File_uf2005. That method
 * builds a header line and one line per row in a StringBuilder, writes the text once to the path
 * assembled from MideVelParm, and reports the result in a message box.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Linq;

namespace midevel.GalreBex
{
    public class YongYou_T3 : MideVel_Class
    {
        /// <summary>
        /// Display label and class name joined by '*'.
        /// </summary>
        public static string FinanceType = "用友T3*YongYou_T3";

        /// <summary>
        /// Returns true once the routine returns; the file outcome is reported only in its message
        /// boxes, and exceptions propagate.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            Interface_File_uf2005(GetDgvToTable(dgv));
            return true;
        }

        /// <summary>
        /// 生成用友T3的接口文件
        /// </summary>
        /// <param name="dt"></param>
        public void Interface_File_uf2005(DataTable dt)
        {
            StringBuilder builder = new StringBuilder();
            string temStr = "";
            // CUSID is scratch space reused for the padded number, the ftransid check and each
            // code column; it is cleared after each use so one column's value cannot carry into
            // the next.
            string CUSID = "";
            builder.Append("填制凭证,V800");

            if (dt.Rows.Count > 0)
            {
                //判断需要哪几种核算类别!
                string sAR = "";
                string sAP = "";
                string sFS = "";
                string sFS1 = "";
                string sAct = "";

                // Category names for ids 01 to 04 are trimmed, as are the row values they are
                // compared with, so surrounding spaces on either side do not block a match.
                DataTable dtProType = MideVelDao.GetProjectTypeList(ref sAct);
                DataRow[] typeRows = dtProType.Select("ProType_id = '01'");
                if (typeRows.Length > 0)
                    sAR = typeRows[0]["protype_voucher"].ToString().Trim();
                typeRows = dtProType.Select("ProType_id = '02'");
                if (typeRows.Length > 0)
                    sAP = typeRows[0]["protype_voucher"].ToString().Trim();
                typeRows = dtProType.Select("ProType_id = '03'");
                if (typeRows.Length > 0)
                    sFS = typeRows[0]["protype_voucher"].ToString().Trim();
                typeRows = dtProType.Select("ProType_id = '04'");
                if (typeRows.Length > 0)
                    sFS1 = typeRows[0]["protype_voucher"].ToString().Trim();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    temStr = "";
                    CUSID = "";

                    // Same MideVelParm date on every line, whatever the row's own date.
                    temStr = temStr + MideVelParm.VoucherDate + ",";
                    temStr = temStr + dt.Rows[i]["fgroup"].ToString() + ",";
                    // Four-digit voucher number: fnum "45" becomes "000045", whose last four
                    // characters "0045" are written.
                    CUSID = "0000" + dt.Rows[i]["fnum"].ToString();
                    temStr = temStr + CUSID.Substring(CUSID.Length - 4) + ",";
                    temStr = temStr + 1 + ",";
                    temStr = temStr + dt.Rows[i]["fexp"].ToString() + ",";
                    // The summary is kept for the skip test at the end of the loop.
                    sAct = dt.Rows[i]["fexp"].ToString();

                    temStr = temStr + dt.Rows[i]["facctid"].ToString() + ",";

                    temStr = temStr + dt.Rows[i]["fdebit"].ToString() + ",";
                    temStr = temStr + dt.Rows[i]["fcredit"].ToString() + ",";
                    temStr = temStr + ".00" + ",";
                    temStr = temStr + ".00" + ",";
                    temStr = temStr + ".00" + ",";
                    temStr = temStr + dt.Rows[i]["fprepare"].ToString() + ",";
                    temStr = temStr + "" + ",";
                    temStr = temStr + "" + ",";
                    //审核人
                    CUSID = dt.Rows[i]["ftransid"].ToString();
                    // With any ftransid value the quoted column carries fdate; with none it stays
                    // an empty pair of quotes.
                    if (CUSID == "" || CUSID == "")
                    {
                        CUSID = "";
                    }
                    else
                    {
                        CUSID = dt.Rows[i]["fdate"].ToString();
                    }
                    temStr = temStr + "\"" + CUSID + "\"" + ",";
                    CUSID = "";


                    // Category 04 is checked after 03, so a department match overrides a project
                    // match on the same line. With neither, the column stays empty.
                    for (int k = 1; k <= 3; k++)
                    {
                        // Both names are tested for each k, but the loop keeps running, so a later
                        // column also overrides an earlier one: fclsname1 matching category 04 and
                        // fclsname3 matching category 03 yields fobjid3.
                        if (dt.Rows[i]["fclsname" + k].ToString().Trim() == sFS)
                        {
                            CUSID = dt.Rows[i]["fobjid" + k].ToString().Trim();
                        }
                        if (dt.Rows[i]["fclsname" + k].ToString().Trim() == sFS1)
                        {
                            CUSID = dt.Rows[i]["fobjid" + k].ToString().Trim();
                        }
                    }
                    if (CUSID == "" || CUSID == "")
                    {
                        CUSID = "";
                    }
                    temStr = temStr + "\"" + CUSID + "\"" + ",";
                    CUSID = "";


                    // Empty column between the project and customer columns.
                    temStr = temStr + ",";
                    // Customer code for SO, RI and PS sheets; for other sheets CUSID is still
                    // cleared when appended, so the customer column is blank.
                    if (MideVelParm.SheetType == "SO" || MideVelParm.SheetType == "RI" || MideVelParm.SheetType == "PS")
                    {
                        for (int k = 1; k <= 3; k++)
                        {
                            if (dt.Rows[i]["fclsname" + k].ToString().Trim() == sAR)
                            {
                                CUSID = dt.Rows[i]["fobjid" + k].ToString().Trim();
                            }
                        }
                        if (CUSID == "" || CUSID == "")
                        {
                            CUSID = "";
                        }
                    }
                    temStr = temStr + CUSID + ",";
                    CUSID = "";
                    // The opposite sheet test: the supplier code goes to the final column only for
                    // sheet types other than SO, RI and PS.
                    if (MideVelParm.SheetType != "SO" && MideVelParm.SheetType != "RI" && MideVelParm.SheetType != "PS")
                    {
                        for (int k = 1; k <= 3; k++)
                        {
                            if (dt.Rows[i]["fclsname" + k].ToString().Trim() == sAP)
                            {
                                CUSID = dt.Rows[i]["fobjid" + k].ToString().Trim();
                            }
                        }
                        if (CUSID == "" || CUSID == "")
                        {
                            CUSID = "";
                        }
                    }
                    temStr = temStr + CUSID + ",";
                    CUSID = "";

                    // A summary containing 批准后 at an index above 0 drops this already built line.
                    if (sAct.IndexOf("批准后") > 0)
                    {
                        continue;
                    }

                    // The line break comes before each line, so the file does not end with a
                    // newline.
                    builder.Append("\r\n");
                    builder.Append(temStr);
                }

            }

            // Plain concatenation, so FilePath needs its own trailing separator.
            string sFile = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType;
            // The whole text is trimmed at both ends and encoded with Encoding.Default.
            Byte[] buffer = Encoding.Default.GetBytes(builder.ToString().Trim());
            // FileMode.Create replaces any existing file at this path.
            FileStream stream = new FileStream(sFile, FileMode.Create, FileAccess.Write);
            stream.Write(buffer, 0, buffer.Length);
            stream.Close();

            // The path is shown when the file exists after writing; the failure message appears
            // otherwise.
            if (File.Exists(sFile))
            {
                MessageBox.Show("接口文件名为：" + sFile + "\n\n接口文件生成成功！", "提示信息");
                return;
            }
            MessageBox.Show("接口文件生成失败！", "提示信息");

        }
    }

}
