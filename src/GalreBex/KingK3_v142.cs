using System.Windows.Forms;

namespace midevel.GalreBex {
    /// <summary>
    /// Export layout for the K3 V14.2 edition. It has fifteen auxiliary class/id/name groups and
    /// ends with fhandler and fexrttype.
    /// </summary>
    public class KingK3_v142 : MideVel_Class {

        /// <summary>
        /// The text before '*' is the display name and the text after it is the class name. The
        /// V15.0 class compares the part before '*' with MideVelParm.InterfaceType, so the display
        /// text must stay exactly as it is.
        /// </summary>
        public static string FinanceType = "金蝶K3V14.2*KingK3_v142";

        /// <summary>
        /// Assigns this edition's layout to columnTypes and then hands the grid's table to ExportFile. The
        /// boolean from ExportFile is passed back unchanged.
        /// </summary>
        public override bool Export(DataGridView dgv) {
            // Each row gives column name, type name and length. The length is filled only for
            // String columns and left blank for Decimal, DateTime and Int32. Column order follows
            // the grid columns built in CreateGridView.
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
                    {"fhandler","String","5"}, {"fexrttype","String","10"}
                };
            return (ExportFile(GetDgvToTable(dgv)));
        }

        /// <summary>
        /// The grid columns here must match the columnTypes list in Export, name for name and in the same
        /// order. If a name is added to one list and not the other, the grid and the export file no
        /// longer line up.
        /// </summary>
        public override bool CreateGridView(ref DataGridView dgv) {
            string[] dgvString = new string[]{"fdate","ftransdate","fperiod","fgroup","fnum","fentryid","fexp","facctid",
                           "fclsname1","fobjid1","fobjname1","fclsname2","fobjid2","fobjname2","fclsname3","fobjid3","fobjname3",
                           "fclsname4","fobjid4","fobjname4","fclsname5","fobjid5","fobjname5","fclsname6","fobjid6","fobjname6","fclsname7","fobjid7","fobjname7",
                           "fclsname8","fobjid8","fobjname8","fclsname9","fobjid9","fobjname9","fclsname10","fobjid10","fobjname10",
                           "fclsname11","fobjid11","fobjname11","fclsname12","fobjid12","fobjname12","fclsname13","fobjid13","fobjname13",
                           "fclsname14","fobjid14","fobjname14","fclsname15","fobjid15","fobjname15","ftransid","fcyid","fexchrate","fdc","ffcyamt",
                           "fqty","fprice","fdebit","fcredit", "fsettlcode","fsettleno","fprepare","fpay","fcash",
                           "fposter","fchecker","fattchment","fposted","fmodule","fdeleted","fserialno","funitname","freference","fcashflow",
                           "fhandler","fexrttype"}; 
            // Columns are built from this explicit list rather than from the base class defaults,
            // because this edition has a wider layout.
            CreateDGVColumn(ref dgv, dgvString);
            return false;
        }
    }
}
