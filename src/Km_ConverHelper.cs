using System;
using System.Windows.Forms;

namespace midevel
{
    /// <summary>
    /// 类型转换：空值、DBNull 或无法转换时返回 0
    /// </summary>
    public static class Km_ConverHelper
    {
        public static decimal StrToDecimal(object value)
        {
            decimal result;
            return value != null && decimal.TryParse(value.ToString().Trim(), out result) ? result : 0;
        }

        public static double StrToDouble(object value)
        {
            double result;
            return value != null && double.TryParse(value.ToString().Trim(), out result) ? result : 0;
        }

        public static int StrToInt(object value)
        {
            int result;
            return value != null && int.TryParse(value.ToString().Trim(), out result) ? result : 0;
        }

        public static long StrToLong(string value)
        {
            long result;
            return value != null && long.TryParse(value.Trim(), out result) ? result : 0;
        }

        /// <summary>
        /// 设置控件可用状态，跨线程时经 Invoke
        /// </summary>
        public static void SetControlEnabled(Control control, bool enabled)
        {
            if (control.InvokeRequired)
                control.Invoke(new Action(() => control.Enabled = enabled));
            else
                control.Enabled = enabled;
        }
    }
}
