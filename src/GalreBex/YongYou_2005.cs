/*
 * Writes the rows of a grid to a comma-separated voucher text file. Export turns the DataGridView
 * into a DataTable with the inherited GetDgvToTable and passes it to Interface_File_uf2005. That
 * method builds a fixed header line and then one line per row in a StringBuilder. Each line mixes
 * fixed values with row fields, and the project, customer and supplier columns are filled by
 * matching the row's fclsname1 to fclsname3 against category names read through
 * MideVelDao.GetProjectTypeList. The text is written in one go to a path built from MideVelParm,
 * and the outcome is shown in a message box.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Linq;

namespace midevel.GalreBex
{
    public class YongYou_2005 : MideVel_Class
    {
        /// <summary>
        /// Display label and class name joined by '*'; being static, it can be read without an
        /// instance.
        /// </summary>
        public static string FinanceType = "用友2005*YongYou_2005";

        /// <summary>
        /// Returns true once the file routine returns; whether a file was written is reported only
        /// through its message boxes, and an exception from the routine propagates instead.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            Interface_File_uf2005(GetDgvToTable(dgv));
            return true;
        }

        /// <summary>
        /// 生成用友2005的接口文件
        /// </summary>
        /// <param name="dt"></param>
        public void Interface_File_uf2005(DataTable dt)
        {
            StringBuilder builder = new StringBuilder();
            string temStr = "";
            string CUSID = "";
            // The header is the first line; each voucher line is later prefixed with a line break,
            // so the text never ends with a newline, and with no rows it holds the header alone.
            builder.Append("填制凭证,V800");

            if (dt.Rows.Count > 0)
            {
                //判断需要哪几种核算类别!
                string sAR = "";
                string sAP = "";
                string sOTH = "";
                string sFS = "";

                string sAct = "", crcode = "";
                string sCLS = "";
                // sAct is passed by reference here and reused per row for the summary. The four
                // lookups below take the protype_voucher name for ids 01 to 04; an id with no row
                // keeps its initial value.
                DataTable dtProType = MideVelDao.GetProjectTypeList(ref sAct);
                DataRow[] typeRows = dtProType.Select("ProType_id = '01'");
                if (typeRows.Length > 0)
                    sAR = typeRows[0]["protype_voucher"].ToString();
                typeRows = dtProType.Select("ProType_id = '02'");
                if (typeRows.Length > 0)
                    sAP = typeRows[0]["protype_voucher"].ToString();
                typeRows = dtProType.Select("ProType_id = '03'");
                if (typeRows.Length > 0)
                    sFS = typeRows[0]["protype_voucher"].ToString();
                typeRows = dtProType.Select("ProType_id = '04'");
                if (typeRows.Length > 0)
                    sOTH = typeRows[0]["protype_voucher"].ToString();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Every field below is appended with a trailing comma, so each finished line
                    // also ends in a comma.
                    temStr = "";
                    CUSID = "";

                    // VoucherDate comes from MideVelParm, not from the row, so every line carries
                    // the same date.
                    temStr = temStr + MideVelParm.VoucherDate + ",";
                    temStr = temStr + dt.Rows[i]["fgroup"].ToString() + ",";
                    // Pads the voucher number to four digits by prefixing zeros and keeping the
                    // last four characters: fnum "7" gives "00007" and then "0007", while a longer
                    // fnum such as "12345" keeps only "2345".
                    crcode = "0000" + dt.Rows[i]["fnum"].ToString();
                    temStr = temStr + crcode.Substring(crcode.Length - 4) + ",";
                    temStr = temStr + 1 + ",";
                    temStr = temStr + dt.Rows[i]["fexp"].ToString() + ",";
                    // The summary is kept so the skip test at the end of the loop can inspect it.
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
                    crcode = dt.Rows[i]["ftransid"].ToString();
                    // Only the presence of ftransid matters: with a value, the quoted column
                    // carries the row's fdate; otherwise it is written as an empty pair of quotes.
                    if (crcode == "" || crcode == "")
                    {
                        crcode = "";
                    }
                    else
                    {
                        crcode = dt.Rows[i]["fdate"].ToString();
                    }
                    temStr = temStr + "\"" + crcode + "\"" + ",";
                    crcode = "";


                    // With no project match, the project column stays empty.
                    for (int k = 1; k <= 3; k++)
                    {
                        // All three class/object pairs are scanned without stopping, so the last
                        // match wins: if fclsname1 and fclsname3 both equal the category 03 name,
                        // fobjid3 is used.
                        if (dt.Rows[i]["fclsname" + k].ToString() == sFS)
                        {
                            crcode = dt.Rows[i]["fobjid" + k].ToString();
                        }
                    }
                    if (crcode == "" || crcode == "")
                    {
                        crcode = "";
                    }
                    // The project code is quoted, unlike the customer and supplier codes that
                    // follow.
                    temStr = temStr + "\"" + crcode + "\"" + ",";
                    crcode = "";

                    // Adds an empty column between the project and customer columns.
                    temStr = temStr + ",";
                    // For sheet types SO, RI and PS the customer code is looked up and written in
                    // the customer column; for all other types the supplier code is, in the last
                    // column.
                    if (MideVelParm.SheetType == "SO" || MideVelParm.SheetType == "RI" || MideVelParm.SheetType == "PS")
                    {
                        for (int k = 1; k <= 3; k++)
                        {
                            if (dt.Rows[i]["fclsname" + k].ToString() == sAR)
                            {
                                crcode = dt.Rows[i]["fobjid" + k].ToString();
                            }
                        }
                        if (crcode == "" || crcode == "")
                        {
                            crcode = "";
                        }
                    }
                    temStr = temStr + crcode + ",";
                    crcode = "";
                    // This test is the exact negation of the one above, so a line fills at most
                    // one of the customer and supplier columns.
                    if (MideVelParm.SheetType != "SO" && MideVelParm.SheetType != "RI" && MideVelParm.SheetType != "PS")
                    {
                        for (int k = 1; k <= 3; k++)
                        {
                            if (dt.Rows[i]["fclsname" + k].ToString() == sAP)
                            {
                                crcode = dt.Rows[i]["fobjid" + k].ToString();
                            }
                        }
                        if (crcode == "" || crcode == "")
                        {
                            crcode = "";
                        }
                    }
                    temStr = temStr + crcode + ",";
                    crcode = "";

                    // A summary containing 批准后 at an index above 0 drops this line after it has
                    // been built; other lines and the header are unaffected.
                    if (sAct.IndexOf("批准后") > 0)
                    {
                        continue;
                    }

                    builder.Append("\r\n");
                    builder.Append(temStr);
                }

            }

            // Plain concatenation, so FilePath must already end with a directory separator for the
            // file to land inside that folder.
            string sFile = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType;
            // Trim strips whitespace at both ends of the whole text before it is encoded with
            // Encoding.Default.
            Byte[] buffer = Encoding.Default.GetBytes(builder.ToString().Trim());
            // FileMode.Create truncates an existing file of the same name, so each export replaces
            // the previous one.
            FileStream stream = new FileStream(sFile, FileMode.Create, FileAccess.Write);
            stream.Write(buffer, 0, buffer.Length);
            stream.Close();

            // Shows the full path when the file is found after writing; otherwise the failure
            // message appears.
            if (File.Exists(sFile))
            {
                MessageBox.Show("接口文件名为：" + sFile + "\n\n接口文件生成成功！", "提示信息");
                return;
            }
            MessageBox.Show("接口文件生成失败！", "提示信息");

        }
    }

}
