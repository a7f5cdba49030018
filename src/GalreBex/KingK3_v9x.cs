/*
 * Defines the K3 V9.x voucher layout for the common ExportFile path. Export assigns columnTypes,
 * one row per output field holding its name, a type name and a third entry that is filled only on
 * String rows, and then hands the grid's table to ExportFile. CreateGridView builds the grid from
 * a name list in the same order. Unlike the wider K3 layouts, this one stops at eight auxiliary
 * groups and has no fhandler or fexrttype row.
 */
using System.Windows.Forms;

namespace midevel.GalreBex {
    public class KingK3_v9x : MideVel_Class {

        /// <summary>
        /// Same display-name*class-name form as the other editions.
        /// </summary>
        public static string FinanceType = "金蝶K3 V9.x*KingK3_v9x";

        /// <summary>
        /// Returns true whatever ExportFile reports, unlike KingK3_v142, which passes that result
        /// back; exceptions still propagate.
        /// </summary>
        public override bool Export(DataGridView dgv) {
            // columnTypes is replaced on each call, so ExportFile sees this layout even after
            // another edition's Export has set its own.
            columnTypes = new string[,] { {"fdate","DateTime",""}, {"ftransdate","DateTime",""}, {"fperiod","Decimal",""}, {"fgroup","String","10"}, {"fnum","Decimal",""},
                                  {"fentryid","Decimal",""},{"fexp","String","80"}, {"facctid","String","40"}, 
                                  {"fclsname1","String","80"}, {"fobjid1","String","80"}, {"fobjname1","String","80"},
                                  {"fclsname2","String","80"}, {"fobjid2","String","80"}, {"fobjname2","String","80"},
                                  {"fclsname3","String","80"}, {"fobjid3","String","80"}, {"fobjname3","String","80"}, 
                                  {"fclsname4","String","80"}, {"fobjid4","String","80"}, {"fobjname4","String","80"},
                                  {"fclsname5","String","80"}, {"fobjid5","String","80"}, {"fobjname5","String","80"}, 
                                  {"fclsname6","String","80"}, {"fobjid6","String","80"}, {"fobjname6","String","80"}, 
                                  {"fclsname7","String","80"}, {"fobjid7","String","80"}, {"fobjname7","String","80"},
                                  {"fclsname8","String","80"}, {"fobjid8","String","80"}, {"fobjname8","String","80"}, 
                                  {"ftransid","String","80"}, {"fcyid","String","80"}, {"fexchrate","Decimal",""}, {"fdc","String","1"}, 
                                  {"ffcyamt","Decimal",""}, {"fqty","Decimal",""},  {"fprice","Decimal",""}, {"fdebit","Decimal",""}, 
                                  {"fcredit","Decimal",""}, {"fsettlcode","String","80"}, {"fsettleno","String","40"}, {"fprepare","String","80"},
                                  {"fpay","String","80"}, {"fcash","String","80"},  {"fposter","String","80"}, {"fchecker","String","80"}, 
                                  {"fattchment","Decimal",""}, {"fposted","Decimal",""}, {"fmodule","String","10"}, {"fdeleted","Decimal",""},
                                  {"fserialno","Int32",""}, {"funitname","String","80"}, {"freference","String","80"}, {"fcashflow","Int32",""}, 
                                };
            // GetDgvToTable turns the grid into the DataTable that ExportFile writes with the
            // columnTypes set just above.
            ExportFile(GetDgvToTable(dgv));
            return true;
        }
         public override bool CreateGridView(ref DataGridView dgv) {
            // Must list the same names, in the same order, as the columnTypes rows set in Export.
            string[] dgvString = new string[]{"fdate","ftransdate","fperiod","fgroup","fnum","fentryid","fexp","facctid",
                           "fclsname1","fobjid1","fobjname1","fclsname2","fobjid2","fobjname2","fclsname3","fobjid3","fobjname3",
                           "fclsname4","fobjid4","fobjname4","fclsname5","fobjid5","fobjname5","fclsname6","fobjid6","fobjname6","fclsname7","fobjid7","fobjname7",
                           "fclsname8","fobjid8","fobjname8",
                           "ftransid","fcyid","fexchrate","fdc","ffcyamt",
                           "fqty","fprice","fdebit","fcredit", "fsettlcode","fsettleno","fprepare","fpay","fcash",
                           "fposter","fchecker","fattchment","fposted","fmodule","fdeleted","fserialno","funitname","freference","fcashflow"}; 
            CreateDGVColumn(ref dgv, dgvString);
            // Returns false, like the other editions' CreateGridView overrides.
            return false;
        }
    }
}
