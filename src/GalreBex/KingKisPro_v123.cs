/*
 * Defines the KIS Professional V12.3 voucher layout for ExportFile. Export assigns a columnTypes
 * table with fifteen auxiliary groups and then sends the grid's table to ExportFile.
 * CreateGridView creates the grid columns from a name list in the same order. The layout matches
 * KingK3_v142's row for row, except that it ends at fhandler and has no fexrttype row.
 */
using System.Windows.Forms;

namespace midevel.GalreBex {
    public class KingKisPro_v123 : MideVel_Class {
        /// <summary>
        /// Same display-name*class-name form as the other editions.
        /// </summary>
        public static string FinanceType = "金蝶KIS专业版V12.3*KingKisPro_v123";

        /// <summary>
        /// Returns true whatever ExportFile reports, while KingK3_v142 returns ExportFile's own
        /// result; exceptions still propagate.
        /// </summary>
        public override bool Export(DataGridView dgv) {
            // columnTypes is replaced on each call, so ExportFile sees this layout even after
            // another edition's Export has set its own. fhandler is the only String row whose
            // third entry is "5". fserialno and fcashflow are Int32, while the other numeric rows
            // are Decimal.
            columnTypes = new string[,]
                {   {"fdate","DateTime",""}, {"ftransdate","DateTime",""}, {"fperiod","Decimal",""}, {"fgroup","String","10"}, {"fnum","Decimal",""},
                    {"fentryid","Decimal",""},{"fexp","String","80"}, {"facctid","String","40"}, 
                    {"fclsname1","String","80"}, {"fobjid1","String","80"}, {"fobjname1","String","80"},
                    {"fclsname2","String","80"}, {"fobjid2","String","80"}, {"fobjname2","String","80"},
                    {"fclsname3","String","80"}, {"fobjid3","String","80"}, {"fobjname3","String","80"}, 
                    {"fclsname4","String","80"}, {"fobjid4","String","80"}, {"fobjname4","String","80"},
                    {"fclsname5","String","80"}, {"fobjid5","String","80"}, {"fobjname5","String","80"}, 
                    {"fclsname6","String","80"}, {"fobjid6","String","80"}, {"fobjname6","String","80"}, 
                    {"fclsname7","String","80"}, {"fobjid7","String","80"}, {"fobjname7","String","80"},
                    {"fclsname8","String","80"}, {"fobjid8","String","80"}, {"fobjname8","String","80"}, 
                    {"fclsname9","String","80"}, {"fobjid9","String","80"}, {"fobjname9","String","80"}, 
                    {"fclsname10","String","80"}, {"fobjid10","String","80"}, {"fobjname10","String","80"},
                    {"fclsname11","String","80"}, {"fobjid11","String","80"}, {"fobjname11","String","80"}, 
                    {"fclsname12","String","80"}, {"fobjid12","String","80"}, {"fobjname12","String","80"},
                    {"fclsname13","String","80"}, {"fobjid13","String","80"}, {"fobjname13","String","80"}, 
                    {"fclsname14","String","80"}, {"fobjid14","String","80"}, {"fobjname14","String","80"},
                    {"fclsname15","String","80"}, {"fobjid15","String","80"}, {"fobjname15","String","80"}, 
                    {"ftransid","String","80"}, {"fcyid","String","80"}, {"fexchrate","Decimal",""}, {"fdc","String","1"}, 
                    {"ffcyamt","Decimal",""}, {"fqty","Decimal",""},  {"fprice","Decimal",""}, {"fdebit","Decimal",""}, 
                    {"fcredit","Decimal",""}, {"fsettlcode","String","80"}, {"fsettleno","String","40"}, {"fprepare","String","80"},
                    {"fpay","String","80"}, {"fcash","String","80"},  {"fposter","String","80"}, {"fchecker","String","80"}, 
                    {"fattchment","Decimal",""}, {"fposted","Decimal",""}, {"fmodule","String","10"}, {"fdeleted","Decimal",""},
                    {"fserialno","Int32",""}, {"funitname","String","80"}, {"freference","String","80"}, {"fcashflow","Int32",""}, 
                    {"fhandler","String","5"} 
                };
            // GetDgvToTable turns the grid into the DataTable passed to ExportFile.
            ExportFile(GetDgvToTable(dgv));
            return true;
        }
        public override bool CreateGridView(ref DataGridView dgv) {
            // Must stay in step with the columnTypes rows in Export, ending with fhandler.
            string[] dgvString = new string[]{"fdate","ftransdate","fperiod","fgroup","fnum","fentryid","fexp","facctid",
                           "fclsname1","fobjid1","fobjname1","fclsname2","fobjid2","fobjname2","fclsname3","fobjid3","fobjname3",
                           "fclsname4","fobjid4","fobjname4","fclsname5","fobjid5","fobjname5","fclsname6","fobjid6","fobjname6","fclsname7","fobjid7","fobjname7",
                           "fclsname8","fobjid8","fobjname8","fclsname9","fobjid9","fobjname9","fclsname10","fobjid10","fobjname10",
                           "fclsname11","fobjid11","fobjname11","fclsname12","fobjid12","fobjname12","fclsname13","fobjid13","fobjname13",
                           "fclsname14","fobjid14","fobjname14","fclsname15","fobjid15","fobjname15","ftransid","fcyid","fexchrate","fdc","ffcyamt",
                           "fqty","fprice","fdebit","fcredit", "fsettlcode","fsettleno","fprepare","fpay","fcash",
                           "fposter","fchecker","fattchment","fposted","fmodule","fdeleted","fserialno","funitname","freference","fcashflow",
                           "fhandler"}; 
            // CreateDGVColumn receives dgv by ref and builds its columns from these names in the
            // given order.
            CreateDGVColumn(ref dgv, dgvString);
            // Returns false, like the other editions' CreateGridView overrides.
            return false;
        }
    }
}
