/*
 * Registers the 金蝶2000标准版V7.00 interface, which uses the base grid columns, table reading and file
 * writers, and reports true whatever ExportFile returns.
 */
using System.Windows.Forms;

namespace midevel.GalreBex
{
    public class KingDee_V7 : MideVel_Class
    {
        public static string FinanceType = "金蝶2000标准版V7.00" + "*" + "KingDee_V7";

        public override bool Export(DataGridView dgv)
        {
            ExportFile(GetDgvToTable(dgv));
            return true;
        }

        public override bool CreateGridView(ref DataGridView dgv)
        {
            base.CreateGridView(ref dgv);
            return false;
        }
    }
}
