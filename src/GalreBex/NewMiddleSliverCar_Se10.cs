/*
 * Turns the rows of a voucher grid into a 23-column string table and hands it to the inherited
 * ExportFile. Export builds that table with GetDgvToTable, which reads seven cells per grid row
 * (fnum, fexp, facctid, fdebit, fcredit, fobjid1, ftransid) and fills every other column with a
 * fixed value. CreateGridView only delegates to the base class and reports false.
 */
using System.Windows.Forms;
using System.Data;

namespace midevel.GalreBex
{
    /// <summary>
    /// 新中大银色快车
    /// </summary>
    public class NewMiddleSliverCar_Se10 : MideVel_Class
    {
        /// <summary>
        /// Two parts split by '*': a display label, then this class's name.
        /// </summary>
        public static string FinanceType = "新中大银色快车SE10.0*NewMiddleSliverCar_Se10";
        public static string branchno = "";

        public override System.Boolean Export(DataGridView dgv)
        {
            // Export returns true once ExportFile returns; it has no result of its own to check.
            ExportFile(GetDgvToTable(dgv));
            return true;
        }

        public override bool CreateGridView(ref DataGridView dgv)
        {
            base.CreateGridView(ref dgv);
            return false;
        }

        public override DataTable GetDgvToTable(DataGridView dgv)
        {
            int i;
            DataTable temptable = new DataTable();
            string curren, tempstr;
            #region 设置表头
            string[] tablehead = { "bz","pzrq","pzlx","pzh","Zy","kmdm","J","D","bmdm","Djh","jsfs","dqh","dwdm","jsr","fphm","fprq","ywbh","sl","dj","wb","hl","czy","Id" };
            foreach (string bodyname in tablehead)
            {
                temptable.Columns.Add(bodyname, typeof(string));
            }
            #endregion
            curren = "";
            tempstr = "";
            // Built from Today, so the time part is always 00:00:00, and every row gets the same
            // voucher date.
            curren = System.DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss");
            // The last grid row is never read: with 5 rows, indexes 0 to 3 become table rows with
            // id 1 to 4.
            for (i = 0; i < dgv.Rows.Count - 1; i++)
            {
                DataRow dr = temptable.NewRow();
                dr["bz"] = "0";
                dr["pzrq"] = curren;
                dr["pzlx"] = "1";
                // Value must be non-null here because ToString is called on it directly; blank or
                // whitespace-only text is stored as an empty string.
                tempstr = dgv.Rows[i].Cells["fnum"].Value.ToString();
                if (string.IsNullOrWhiteSpace(tempstr))
                {
                    tempstr = "";
                }
                dr["pzh"] = tempstr;

                tempstr = dgv.Rows[i].Cells["fexp"].Value.ToString();
                if (string.IsNullOrWhiteSpace(tempstr))
                {
                    tempstr = "";
                }
                dr["Zy"] = tempstr;

                tempstr = dgv.Rows[i].Cells["facctid"].Value.ToString();
                if (string.IsNullOrWhiteSpace(tempstr))
                {
                    tempstr = "";
                }
                dr["kmdm"] = tempstr;
                // Debit and credit skip the blank check, so whitespace-only text is copied as it
                // is.
                dr["J"] = dgv.Rows[i].Cells["fdebit"].Value.ToString();
                dr["D"] = dgv.Rows[i].Cells["fcredit"].Value.ToString();

                tempstr = dgv.Rows[i].Cells["fobjid1"].Value.ToString();
                if (string.IsNullOrWhiteSpace(tempstr))
                {
                    tempstr = "";
                }
                dr["bmdm"] = tempstr;

                tempstr = dgv.Rows[i].Cells["ftransid"].Value.ToString();
                if (string.IsNullOrWhiteSpace(tempstr))
                {
                    tempstr = "";
                }
                dr["Djh"] = tempstr;

                dr["jsfs"] = "";
                dr["dqh"] = "";
                dr["dwdm"] = "";
                dr["jsr"] = "";
                dr["fphm"] = "";
                dr["fprq"] = "";
                dr["ywbh"] = "";
                dr["sl"] = "0";
                dr["dj"] = "0";
                dr["wb"] = "0";
                dr["hl"] = "0";
                dr["czy"] = "";
                // The lookup by "id" reaches the "Id" column, since DataRow name lookup falls back
                // to a case-insensitive match when there is no exact one; the value is the 1-based
                // row position.
                dr["id"] = (i + 1).ToString();
                temptable.Rows.Add(dr);

            }
            return temptable;
        }


    }
}
