/*
 * Writes grid rows to a comma-separated voucher text file with a long fixed column layout. Export
 * converts the grid with GetDgvToTable and passes it to Interface_File_u8_pj, whose header line
 * and trailing columns depend on MideVelParm.InterfaceType. Each row becomes one line that mixes
 * row fields with constants, MideVelParm values and a running 1-based row number. No row is
 * skipped because of its summary. The text is written once to the path built from MideVelParm, and
 * the outcome is shown in a message box.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Linq;

namespace midevel.GalreBex
{
    public class YongYou_U8_Pj : MideVel_Class
    {
        /// <summary>
        /// Display label and class name joined by '*'.
        /// </summary>
        public static string FinanceType = "用友U8普及版*YongYou_U8_Pj";

        /// <summary>
        /// Returns true once the routine returns; the file outcome is reported only in its message
        /// boxes.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            Interface_File_u8_pj(GetDgvToTable(dgv));
            return true;
        }

        /// <summary>
        /// 生成用友U8普及版的接口文件
        /// </summary>
        /// <param name="dt"></param>
        public void Interface_File_u8_pj(DataTable dt)
        {
            StringBuilder builder = new StringBuilder();
            string temStr = "";
            string CUSID = "";
            // The 10.2 interface type gets the short header. Every other value gets the longer
            // fixed header, and its lines also end with seven extra columns.
            if (MideVelParm.InterfaceType == "用友通普及版10.2")
            {
                builder.Append("填制凭证,V800");
            }
            else
            {
                builder.Append("凭证输出,V800,999,工业演示账套,2005");
            }

            if (dt.Rows.Count > 0)
            {

                //判断需要哪几种核算类别!
                string sAR = "";
                string sAP = "";
                string sOTH = "";
                string sFS = "";

                string sAct = "", sCLS = "";
                // The category 02 name feeds the supplier check below; names are compared
                // untrimmed, so spacing must agree exactly.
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
                    temStr = "";
                    CUSID = "";

                    // Same MideVelParm date on every line.
                    temStr = temStr + MideVelParm.VoucherDate + ",";
                    temStr = temStr + dt.Rows[i]["fgroup"].ToString() + ",";
                    // The voucher number is written as is, without four-digit padding.
                    temStr = temStr + dt.Rows[i]["fnum"].ToString() + ",";
                    temStr = temStr + dt.Rows[i]["fattchment"].ToString() + ",";
                    // The summary is quoted with embedded quotes doubled: a summary a"b is written
                    // as "a""b".
                    temStr = temStr + "\"" + dt.Rows[i]["fexp"].ToString().Replace("\"", "\"\"") + "\",";

                    temStr = temStr + dt.Rows[i]["facctid"].ToString() + ",";

                    temStr = temStr + dt.Rows[i]["fdebit"].ToString() + ",";
                    temStr = temStr + dt.Rows[i]["fcredit"].ToString() + ",";
                    // Fixed blank columns after debit and credit, then the preparer and six more
                    // blanks.
                    temStr = temStr + "" + ",";
                    temStr = temStr + "" + ",";
                    temStr = temStr + "" + ",";
                    temStr = temStr + dt.Rows[i]["fprepare"].ToString() + ",";
                    temStr = temStr + "" + ",";
                    temStr = temStr + "" + ",";
                    temStr = temStr + "" + ",";
                    temStr = temStr + "" + ",";
                    temStr = temStr + "" + ",";
                    temStr = temStr + "" + ",";
                    // Only the first class/object pair is checked: fobjid1 is taken when fclsname1
                    // equals the category 02 name or the literal 应付帐款; otherwise the quoted column
                    // is empty.
                    if (dt.Rows[i]["fclsname1"].ToString() == sAP || dt.Rows[i]["fclsname1"].ToString() == "应付帐款")
                    {
                        CUSID = dt.Rows[i]["fobjid1"].ToString();
                    }
                    else
                    {
                        CUSID = "";
                    }
                    temStr = temStr + "\"" + CUSID + "\"" + ",";
                    // At most the first two characters of ftransid (debit lines have none).
                    temStr = temStr + (dt.Rows[i]["ftransid"].ToString().Substring(0, Math.Min(2, dt.Rows[i]["ftransid"].ToString().Length))) + ",";
                    // Convert.ToDateTime parses the fdate text with the current culture and throws
                    // on text it cannot parse, such as an empty value, which stops the export
                    // before any file is written. The output is a two-digit year, month and day.
                    temStr = temStr + Convert.ToDateTime(dt.Rows[i]["fdate"].ToString()).ToString("yy-MM-dd") + ",";
                    // The full ftransid follows its two-character prefix and the date.
                    temStr = temStr + dt.Rows[i]["ftransid"].ToString() + ",";
                    // A run of fixed zero and blank columns with no row data.
                    temStr = temStr + "0" + ",";
                    temStr = temStr + "0" + ",";
                    temStr = temStr + "0" + ",";
                    temStr = temStr + "0" + ",";
                    temStr = temStr + "0" + ",";
                    temStr = temStr + "" + ",";
                    temStr = temStr + "0" + ",";
                    temStr = temStr + "0" + ",";
                    temStr = temStr + "0" + ",";
                    temStr = temStr + "0" + ",";
                    temStr += ",";
                    temStr += ",";
                    temStr += ",";
                    temStr += ",";
                    temStr += ",";
                    temStr += ",";
                    temStr += ",";
                    temStr += "0" + ",";
                    temStr += "" + ",";
                    temStr += ".00" + ",";
                    temStr += "" + ",";
                    temStr += "" + ",";
                    temStr += "" + ",";
                    temStr += "" + ",";
                    temStr += "" + ",";
                    // The trio of prefix, date and full ftransid is written a second time here,
                    // with identical values.
                    temStr = temStr + (dt.Rows[i]["ftransid"].ToString().Substring(0, Math.Min(2, dt.Rows[i]["ftransid"].ToString().Length))) + ",";
                    temStr = temStr + Convert.ToDateTime(dt.Rows[i]["fdate"].ToString()).ToString("yy-MM-dd") + ",";
                    temStr = temStr + dt.Rows[i]["ftransid"].ToString() + ",";
                    temStr = temStr + "1" + ",";//ftale
                    temStr = temStr + "1" + ",";//fshflag
                    temStr = temStr + "1" + ",";//foutbillflag
                    temStr = temStr + "1" + ",";//ffristbillflag
                    temStr += "1" + ",";//fchkbillflag
                    temStr += "" + ",";//fposflag
                    temStr += "1" + ",";    //fauthflag
                    temStr += "1" + ",";    //fchkflag
                    temStr += "1" + ",";//regcode
                    temStr += "0" + ",";//ProcGUID
                    // Quoted book id; the same value is written unquoted as the last column common
                    // to both interface types.
                    temStr = temStr + "\"" + MideVelParm.gs_ac_u8_id + "\"" + ",";//ibook
                    temStr = temStr + "\"" + MideVelParm.SubBranchName + "\"" + ",";   //csbook
                    // The year comes from MideVelParm.VoucherDate parsed as a date, so every line
                    // shares it and an unparsable VoucherDate throws; the period comes from the
                    // row.
                    temStr = temStr + Convert.ToDateTime(MideVelParm.VoucherDate).ToString("yyyy") + ",";//iyear
                    // Concatenating the raw object writes a DBNull period as an empty field.
                    temStr = temStr + dt.Rows[i]["fperiod"] + ",";//iperiod
                    temStr = temStr + "1" + ",";//ismofy
                    temStr += "" + ",";//editguid
                    temStr += "" + ",";//istyearperiod
                    temStr += "" + ",";//freejr
                    temStr += "0" + ",";//IUNITFLAG
                    temStr += "" + ",";//szmodify
                    // Running number i + 1, never reset per voucher: the third grid row gets 3
                    // whatever its voucher, and iMemoCkID below gets the same value.
                    temStr = temStr + (i + 1) + ",";//ssign
                    temStr += "" + ",";//tsrnd
                    temStr += ".00" + ",";//nrate
                    temStr += "" + ",";//nfrat
                    temStr += "" + ",";//szinput
                    temStr += "" + ",";//szapprove
                    temStr += "" + ",";//szcancel
                    // Quoted object names from the first and fourth class/object pairs.
                    temStr = temStr + "\"" + dt.Rows[i]["fobjname1"].ToString() + "\"" + ",";//excashchkpersons
                    temStr += "" + ",";//cexplist
                    temStr += "" + ",";//invoiclist
                    temStr += "" + ",";//szcheck
                    temStr = temStr + "\"" + dt.Rows[i]["fobjname4"].ToString() + "\"" + ",";//cvouchmemo
                    temStr += "0" + ",";//bexcash
                    temStr += "0" + ",";//bincashflow
                    temStr += "0" + ",";//bcheckcashflow
                    temStr += "" + ",";//cdomain
                    temStr += "" + ",";//cbudgetitem
                    temStr += "0" + ",";//inouibudget
                    temStr += "0" + ",";//bextinterface
                    temStr += "" + ",";//hrcashno
                    temStr += "" + ",";//hrcashlink
                    temStr += "" + ",";//cTTSCODE
                    temStr = temStr + (i + 1) + ",";//iMemoCkID
                    temStr = temStr + MideVelParm.gs_ac_u8_id + ",";//fUpdatedBook
                    // Lines for other interface types end with seven more columns, the last
                    // without a trailing comma; 10.2 lines end with the comma after the book id.
                    if (MideVelParm.InterfaceType != "用友通普及版10.2")
                    {
                        temStr += "" + ",";
                        temStr += "" + ",";//bPosted
                        temStr += "" + ",";//FGUID
                        temStr += "" + ",";//FTEMPGUID
                        temStr += "" + ",";//DRELATEDATE
                        temStr += "0" + ",";//nPosted
                        temStr += ".00"; //iYSSeqNO
                    }
                    // The line break precedes each line, so the file does not end with a newline.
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
