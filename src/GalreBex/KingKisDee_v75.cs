using System.Windows.Forms;

namespace midevel.GalreBex {
    /// <summary>
    /// KIS Deluxe7.5
    /// </summary>
    public class KingKisDee_v75 : MideVel_Class {

        public static string FinanceType = "金蝶KIS标准版V7.5*KingKisDee_v75";

        /// <summary>
        /// No columnTypes layout is assigned here, so ExportFile runs with whatever columnTypes already holds.
        /// </summary>
        public override bool Export(DataGridView dgv) {
            ExportFile(GetDgvToTable(dgv));
            return true;
        }

        public override bool CreateGridView(ref DataGridView dgv) {
            // Uses the base class default columns.
            base.CreateGridView(ref dgv);
            return false;
        }
    }
}
