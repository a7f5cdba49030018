/*
 * Defines the export layout for this class's interface type. It has 8 dimension groups and 56
 * columns ending at fcashflow, in the same order and with the same types and sizes as KingK3_v10x.
 * CreateGridView creates the grid columns from a fixed list of names. Export assigns the inherited
 * columnTypes table with a type and size for each name, then sends the grid's data through
 * GetDgvToTable to ExportFile.
 */
using System.Windows.Forms;

namespace midevel.GalreBex
{
    ///<summary>
    ///金蝶K3 V12.0.0
    ///</summary>
    public class KingK3_v1200 : MideVel_Class
    {
        /// <summary>
        /// The label before ClaseSplit and this class's name after it are joined into one string.
        /// </summary>
        public static string FinanceType = "金蝶K3 V12.0.0" + MideVelFcreate.ClaseSplit + "KingK3_v1200";

        ///<summary>
        ///导出接口文件
        ///</summary>
        ///<param name="dgv">数据集</param>
        public override bool Export(DataGridView dgv)
        {
            // Triples are name, type name and size. The size is given only for String columns,
            // such as 10 for fgroup and 40 for fsettleno. The table is assigned again on each
            // Export call, ahead of ExportFile.
            columnTypes = new string[,]{
                                {"fdate","DateTime",""},{"ftransdate","DateTime",""},{"fperiod","Decimal",""},{"fgroup","String","10"},{"fnum","Decimal",""},
                                {"fentryid","Decimal",""},{"fexp","String","80"},{"facctid","String","40"},{"fclsname1","String","80"},{"fobjid1","String","80"},{"fobjname1","String","80"},
                                {"fclsname2","String","80"},{"fobjid2","String","80"},{"fobjname2","String","80"},{"fclsname3","String","80"},{"fobjid3","String","80"},
                                {"fobjname3","String","80"},{"fclsname4","String","80"},{"fobjid4","String","80"},{"fobjname4","String","80"},{"fclsname5","String","80"},
                                {"fobjid5","String","80"},{"fobjname5","String","80"},{"fclsname6","String","80"},{"fobjid6","String","80"},{"fobjname6","String","80"},
                                {"fclsname7","String","80"},{"fobjid7","String","80"},{"fobjname7","String","80"},{"fclsname8","String","80"},{"fobjid8","String","80"},
                                {"fobjname8","String","80"},{"ftransid","String","80"},{"fcyid","String","80"},{"fexchrate","Decimal",""},{"fdc","String","1"},
                                {"ffcyamt","Decimal",""},{"fqty","Decimal",""},{"fprice","Decimal",""},{"fdebit","Decimal",""},{"fcredit","Decimal",""},{"fsettlcode","String","80"},
                                {"fsettleno","String","40"},{"fprepare","String","80"},{"fpay","String","80"},{"fcash","String","80"},{"fposter","String","80"},
                                {"fchecker","String","80"},{"fattchment","Decimal",""},{"fposted","Decimal",""},{"fmodule","String","10"},{"fdeleted","Decimal",""},
                                {"fserialno","Int32",""},{"funitname","String","80"},{"freference","String","80"},{"fcashflow","Int32",""}
                               };
            // Export returns true whenever ExportFile returns without throwing.
            ExportFile(GetDgvToTable(dgv));
            return true;
        }
        ///<summary>
        ///创建DataGrid列
        ///</summary>
        ///<param name="dgv">数据集</param>
        public override bool CreateGridView(ref DataGridView dgv)
        {
            // This column list must mirror columnTypes in Export, one for one, including the order.
            string[] dgvString = {
                                "fdate","ftransdate","fperiod","fgroup","fnum","fentryid","fexp","facctid","fclsname1","fobjid1",
                                "fobjname1","fclsname2","fobjid2","fobjname2","fclsname3","fobjid3","fobjname3","fclsname4","fobjid4","fobjname4",
                                "fclsname5","fobjid5","fobjname5","fclsname6","fobjid6","fobjname6","fclsname7","fobjid7","fobjname7","fclsname8",
                                "fobjid8","fobjname8","ftransid","fcyid","fexchrate","fdc","ffcyamt","fqty","fprice","fdebit",
                                "fcredit","fsettlcode","fsettleno","fprepare","fpay","fcash","fposter","fchecker","fattchment","fposted",
                                "fmodule","fdeleted","fserialno","funitname","freference","fcashflow"
                               };
            // The grid gets names only. Types and sizes come from columnTypes, which only Export
            // sets.
            CreateDGVColumn(ref dgv, dgvString);
            return false;
        }
    }
}
