/*
 * Defines the KIS standard V8.0 voucher layout. Export sets a narrow columnTypes table and sends
 * the grid's table to ExportFile, while CreateGridView keeps the base class columns.
 */
using System.Windows.Forms;

namespace midevel.GalreBex {
    public class KingKisDee_v8 : MideVel_Class {
        /// <summary>
        /// Same display-name*class-name form as the other editions.
        /// </summary>
        public static string FinanceType = "金蝶KIS标准版V8.0*KingKisDee_v8";

        /// <summary>
        /// String rows have small third entries (fgroup 4, facctid 15, fcyid 3, most person fields
        /// 8), and there are only four auxiliary groups. There is no ftransdate row, and fserialno
        /// is the last row.
        /// </summary>
        public override bool Export(DataGridView dgv) {
            // Several numeric fields use Int32 here where other editions use Decimal; fexchrate
            // is Decimal, so a fractional exchange rate fits.
            columnTypes = new string[,] {   {"fdate","DateTime",""}, {"fperiod","Int32",""}, {"fgroup","String","4"}, {"fnum","Int32",""},
                                    {"fentryid","Int32",""},{"fexp","String","40"}, {"facctid","String","15"}, 
                                    {"fclsname1","String","20"}, {"fobjid1","String","10"}, {"fobjname1","String","40"},
                                    {"fclsname2","String","20"}, {"fobjid2","String","10"}, {"fobjname2","String","20"},
                                    {"fclsname3","String","20"}, {"fobjid3","String","10"}, {"fobjname3","String","20"}, 
                                    {"fclsname4","String","20"}, {"fobjid4","String","10"}, {"fobjname4","String","20"},
                                    {"ftransid","String","10"}, {"fcyid","String","3"}, {"fexchrate","Decimal",""}, {"fdc","String","1"}, 
                                    {"ffcyamt","Decimal",""}, {"fqty","Decimal",""},  {"fprice","Decimal",""}, 
                                    {"fdebit","Decimal",""}, {"fcredit","Decimal",""}, {"fsettlcode","String","8"}, {"fsettleno","String","8"}, 
                                    {"fprepare","String","8"},{"fpay","String","8"}, {"fcash","String","8"},  {"fposter","String","8"}, 
                                    {"fchecker","String","8"}, {"fattchment","Int32",""}, {"fposted","Int32",""}, {"fmodule","String","2"}, 
                                    {"fdeleted","Int32",""}, {"fserialno","Int32",""} 
                                     }; 
            // GetDgvToTable turns the grid into the DataTable that ExportFile writes with the
            // columnTypes set just above.
            ExportFile(GetDgvToTable(dgv));
            // Returns true whatever ExportFile reports.
            return true;
        }

        public override bool CreateGridView(ref DataGridView dgv) {
            // The grid uses the base class default columns, which must match the order of the columnTypes
            // rows above.
            base.CreateGridView(ref dgv);
            // Returns false, like the other editions' CreateGridView overrides.
            return false;
        }
    }
}
