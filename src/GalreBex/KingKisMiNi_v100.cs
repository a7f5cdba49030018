/*
 * Defines the KIS Mini V10.0 voucher layout for ExportFile. Export sets a columnTypes table with
 * four auxiliary groups and four trailing fields, and CreateGridView creates grid columns from a
 * name list in the same order.
 */
using System.Windows.Forms;

namespace midevel.GalreBex {
    public class KingKisMiNi_v100 : MideVel_Class {

        /// <summary>
        /// Same display-name*class-name form as the other editions.
        /// </summary>
        public static string FinanceType = "金蝶KIS迷你版V10.0*KingKisMiNi_v100";

        public override bool Export(DataGridView dgv) {
            // Differs from KIS V8.0 in several ways. It keeps fperiod, fnum, fentryid, fattchment,
            // fposted, fdeleted and fserialno as Decimal, and gives fobjname2 and fobjname4 a
            // third entry of 40. It also adds ftransdate as a String with "8", fcashflow as a
            // String with "255", and funitname and freference.
            columnTypes = new string[,] {   {"fdate","DateTime",""}, {"fperiod","Decimal",""}, {"fgroup","String","4"}, {"fnum","Decimal",""},
                                    {"fentryid","Decimal",""},{"fexp","String","40"}, {"facctid","String","15"}, 
                                    {"fclsname1","String","20"}, {"fobjid1","String","10"}, {"fobjname1","String","40"},
                                    {"fclsname2","String","20"}, {"fobjid2","String","10"}, {"fobjname2","String","40"},
                                    {"fclsname3","String","20"}, {"fobjid3","String","10"}, {"fobjname3","String","20"}, 
                                    {"fclsname4","String","20"}, {"fobjid4","String","10"}, {"fobjname4","String","40"},
                                    {"ftransid","String","10"}, {"fcyid","String","3"}, {"fexchrate","Decimal",""}, {"fdc","String","1"}, 
                                    {"ffcyamt","Decimal",""}, {"fqty","Decimal",""},  {"fprice","Decimal",""}, 
                                    {"fdebit","Decimal",""}, {"fcredit","Decimal",""}, {"fsettlcode","String","8"}, {"fsettleno","String","8"}, 
                                    {"fprepare","String","8"},{"fpay","String","8"}, {"fcash","String","8"},  {"fposter","String","8"}, 
                                    {"fchecker","String","8"}, {"fattchment","Decimal",""}, {"fposted","Decimal",""}, {"fmodule","String","2"}, 
                                    {"fdeleted","Decimal",""}, {"fserialno","Decimal",""}, {"ftransdate","String","8"}, {"fcashflow","String","255"}, 
                                    {"funitname","String","50"}, {"freference","String","50"}}; 
            // ExportFile receives the grid's rows as a table and writes them with the columnTypes
            // assigned just above.
            ExportFile(GetDgvToTable(dgv));
            // Returns true whatever ExportFile reports.
            return true;
        }
        public override bool CreateGridView(ref DataGridView dgv) {
            // The names and their order mirror the columnTypes rows in Export, with ftransdate placed
            // after fserialno.
            string[] dgvString = new string[]{"fdate","fperiod","fgroup","fnum","fentryid","fexp","facctid",
                                               "fclsname1","fobjid1","fobjname1","fclsname2","fobjid2","fobjname2",
                                               "fclsname3","fobjid3","fobjname3","fclsname4","fobjid4","fobjname4",
                                               "ftransid","fcyid","fexchrate","fdc","ffcyamt",
                                               "fqty","fprice","fdebit","fcredit","fsettlcode","fsettleno","fprepare","fpay","fcash",
                                               "fposter","fchecker","fattchment","fposted","fmodule","fdeleted","fserialno",
                                               "ftransdate","fcashflow","funitname","freference" }; 
            CreateDGVColumn(ref dgv, dgvString);
            // Returns false, like the other editions' CreateGridView overrides.
            return false;
        }
    }
}
