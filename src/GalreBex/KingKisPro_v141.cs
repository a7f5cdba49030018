/*
 * Converts the rows of an on-screen voucher grid into a fixed-layout table and writes it out
 * through the base class. Export passes the grid through GetDgvToTable and hands the result to
 * Interface_File_Kd141. That method builds the target table from columnTypes via CreateDT and
 * reads the class names of project types 01 to 04. It then copies each source row into a new
 * target row, filling the rest with fixed defaults, and hands the table to ExportFile. Each row
 * gets two numbers: a running serial over the export and a position within each run of equal
 * voucher numbers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace midevel.GalreBex
{
    /// <summary>
    /// Export class for KIS Professional V14.1. It copies the rows from GetDgvToTable into a typed
    /// table whose columns come from columnTypes, and then writes that table out.
    /// </summary>
    public class KingKisPro_v141 : MideVel_Class
    {
        public static string FinanceType = "金蝶KIS专业版版V14.1*KingKisPro_v141"; //定义系统、软件类型
        #region 金蝶KIS导出--KingKisPro_v141
        /// <summary>
        /// Returns true even when Interface_File_Kd141 finds no rows and returns early without
        /// writing a file.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            this.Interface_File_Kd141(this.GetDgvToTable(dgv));
            return true;
        }
        /// <summary>
        /// 金蝶KIS导出
        /// </summary>
        /// <param name="dt"></param>
        public void Interface_File_Kd141(DataTable dt)
        {
            // entryid and lastfnum carry state across loop iterations to number lines within a
            // voucher, and index is the 1-based serial of each row over the whole export.
            long entryid = 0;
            Int32 index = 0;
            String t = "";
            String lastfnum = "";
            // Each columnTypes entry gives a column name, a type name and a length, where an empty length
            // string is used for non-string types. CreateDT builds mydt from these entries, so any
            // field assigned below must appear here.
            columnTypes = new String[,] { {"fdate","DateTime",""},
            {"fyear","Decimal",""},
            {"fperiod","Decimal",""},
            {"fgroupid","String","80"}, 
            {"fnumber","Decimal",""}, 
            { "faccountnum","String","40"},
            { "faccountname","String","80"},
            { "Fcurrencynum","String","10"},
            { "Fcurrencyname","String","40"},
            { "famountfor","Decimal",""},
            { "fdebit","Decimal",""},
            { "fcredit","Decimal",""},
            { "fpreparerid","String","255"},
            { "FCheckerID","String","255"},
            { "fapproveid","String","255"},
            { "fcashierid","String","255"},
            { "FHandler","String","50"},
            { "fsettletypeid","String","80"},
            { "fsettleno","String","255"},
            { "fexplanation","String","255"}, 
            {"fquantity","Decimal",""},
            { "fmeasureunitid","String","255"},
            { "funitprice","Decimal",""},
            { "freference","String","255"},
            { "ftransdate","DateTime",""}, 
            {"ftransno","String","40"},
            { "fattachments","Decimal",""},
            {"fserialnum","Decimal",""},
            { "fobjectname","String","100"},
            { "FParameter","String","100"},
            {"fexchangerate","Decimal",""},
            {"FEntryID","Decimal",""},
            {"fitem","String","255"},
            {"fposted","String","10"},
            {"FInternalInd","String","10"},
            {"fcashflow","String","255"} };
            DataTable mydt = this.CreateDT(MideVelParm.FileName, columnTypes);
            // CreateDT has already run by the time this check is made; with no source rows the
            // user sees a message and ExportFile is never called.
            if (dt.Rows.Count <= 0)
            {
                MessageBox.Show("没有有效数据可以生成接口文件！", "提示信息");
                return;
            }
            //获取客商的凭证

            String Saccttypeparent = "", FItemClassTypeID1 = "", FItemClassTypeID2 = "", FItemClassTypeID3 = "", FItemClassTypeID4 = "";


            // Saccttypeparent receives the call's by-reference output and is not read again in
            // this method.
            DataTable dtTable = MideVelDao.GetProjectTypeList(ref Saccttypeparent);

            // These four lookups read the class names of project types 01 to 04. If a type is
            // missing, its ID stays empty; empty slots are passed over below.
            DataRow[] row = dtTable.Select("ProType_id = '01'");
            if (row.Length > 0)
                FItemClassTypeID1 = row[0]["protype_voucher"].ToString();

            row = dtTable.Select("ProType_id = '02'");
            if (row.Length > 0)
                FItemClassTypeID2 = row[0]["protype_voucher"].ToString();

            row = dtTable.Select("ProType_id = '03'");
            if (row.Length > 0)
                FItemClassTypeID3 = row[0]["protype_voucher"].ToString();

            row = dtTable.Select("ProType_id = '04'");
            if (row.Length > 0)
                FItemClassTypeID4 = row[0]["protype_voucher"].ToString();


            foreach (DataRow dr in dt.Rows)
            {
                index++;
                DataRow mydr = mydt.NewRow();
                mydr["fdate"] = MideVelParm.VoucherDate;
                // The year is derived from the voucher date, so VoucherDate must be convertible by
                // Convert.ToDateTime, which throws otherwise.
                mydr["fyear"] = Convert.ToDateTime(MideVelParm.VoucherDate).Year;
                mydr["fperiod"] = dr["fperiod"];
                mydr["fgroupid"] = dr["fgroup"];
                t = dr["fnum"].ToString();
                // fnumber is a Decimal column, so the voucher number text must parse as a number
                // when it is assigned.
                mydr["fnumber"] = t;
                mydr["faccountnum"] = dr["facctid"];
                mydr["faccountname"] = "";
                mydr["Fcurrencynum"] = "RMB";
                mydr["Fcurrencyname"] = "人民币";
                mydr["famountfor"] = 0;
                mydr["fdebit"] = dr["fdebit"];
                mydr["fcredit"] = dr["fcredit"];
                mydr["fpreparerid"] = dr["fprepare"];
                mydr["FCheckerID"] = "";
                mydr["fapproveid"] = "";
                mydr["fcashierid"] = "";
                mydr["FHandler"] = "";
                mydr["fsettletypeid"] = "*";
                mydr["fsettleno"] = "";
                mydr["fexplanation"] = dr["fexp"];
                mydr["fquantity"] = 0;
                mydr["fmeasureunitid"] = "";
                mydr["funitprice"] = 0;
                mydr["freference"] = "";
                mydr["ftransdate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                mydr["ftransno"] = "";
                mydr["fattachments"] = 0;
                mydr["fserialnum"] = index;
                mydr["fobjectname"] = "";
                mydr["FParameter"] = "";
                mydr["fexchangerate"] = 1;
                // The counter restarts at 0 whenever the voucher number differs from the previous
                // row's and grows by 1 while it repeats. Only adjacent rows are compared, so
                // voucher numbers 5, 5, 6, 5 give entry IDs 0, 1, 0, 0.
                if (lastfnum == "" || lastfnum != t)
                {
                    entryid = 0;
                }
                else if (lastfnum != "" && lastfnum == t)
                {
                    entryid = entryid + 1;
                }
                lastfnum = t;
                mydr["FEntryID"] = entryid;
                // Checks the first three auxiliary slots of the source row, and each matching slot
                // overwrites fitem. The last slot whose class name equals any of the four type IDs
                // therefore wins: if slot 1 matches type 01 and slot 3 matches type 02, fitem gets
                // fobjid3. With no match, fitem is left without a value.
                for (Int32 i = 1; i <= 3; i++)
                {
                    if (dr["fclsname" + i.ToString()].ToString() == "") continue;
                    if (dr["fclsname" + i.ToString()].ToString() == FItemClassTypeID1)
                    {
                        mydr["fitem"] = dr["fobjid" + i.ToString()];
                    }
                    else if (dr["fclsname" + i.ToString()].ToString() == FItemClassTypeID2)
                    {
                        mydr["fitem"] = dr["fobjid" + i.ToString()];
                    }
                    else if (dr["fclsname" + i.ToString()].ToString() == FItemClassTypeID3)
                    {
                        mydr["fitem"] = dr["fobjid" + i.ToString()];
                    }
                    else if (dr["fclsname" + i.ToString()].ToString() == FItemClassTypeID4)
                    {
                        mydr["fitem"] = dr["fobjid" + i.ToString()];
                    }
                }

                mydr["fposted"] = "false";
                mydr["FInternalInd"] = "";
                // fcashflow is a String column in columnTypes, so this 0 is stored as its text
                // form.
                mydr["fcashflow"] = 0;
                mydt.Rows.Add(mydr);
            }
            // The filled table is written through the base class's ExportFile, the only output
            // step in this method.
            ExportFile(mydt);
        }
        #endregion
    }
}
