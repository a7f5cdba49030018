/*
 * Holds small helpers used across the forms: number parsing that yields 0 instead of throwing, a
 * thread-aware way to set a control's Enabled flag, and a grid end-edit handler that maps a combo
 * cell's committed display text back to its value. The members keep no state and do not call one
 * another, so each can be used alone.
 */
using System;
using System.Collections;
using System.ComponentModel;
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
            // The value's ToString is trimmed and then parsed in the current culture, so " 12.5 "
            // gives 12.5. Null, DBNull (whose text is empty) or text such as "abc" gives 0, so a 0
            // result cannot tell a real zero from bad input.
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
            // Unlike the other three converters, this one takes a string, so callers holding a
            // cell value must convert it first.
            return value != null && long.TryParse(value.Trim(), out result) ? result : 0;
        }

        /// <summary>
        /// 设置控件可用状态，跨线程时经 Invoke
        /// </summary>
        public static void SetControlEnabled(Control control, bool enabled)
        {
            // InvokeRequired is true when called from a thread other than the control's own.
            // Invoke then blocks until the UI thread has set the flag.
            if (control.InvokeRequired)
                control.Invoke(new Action(() => control.Enabled = enabled));
            else
                control.Enabled = enabled;
        }

        /// <summary>
        /// 表格下拉单元格编辑结束：Mono 提交的是所选项的显示文本，换回显示文本相同的项的 ValueMember（.NET 已是值，不变）
        /// </summary>
        public static void ComboCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            DataGridViewComboBoxColumn column = dgv.Columns[e.ColumnIndex] as DataGridViewComboBoxColumn;
            // Only combo columns on data rows are handled; a header edit arrives with RowIndex -1.
            if (column == null || e.RowIndex < 0) return;
            DataGridViewCell cell = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex];
            IListSource listSource = column.DataSource as IListSource;
            // A DataTable source is an IListSource, so its row views are enumerated; a plain list
            // is enumerated directly.
            IEnumerable items = listSource != null ? listSource.GetList() : column.DataSource as IEnumerable;
            if (cell.Value == null || items == null) return;
            foreach (object item in items)
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(item);
                PropertyDescriptor display = props.Find(column.DisplayMember, true), value = props.Find(column.ValueMember, true);
                // The first item whose display text equals the cell text wins, so items sharing a
                // display text map to the earliest one. A cell value that matches no display text
                // is left unchanged.
                if (display != null && value != null && Convert.ToString(display.GetValue(item)) == cell.Value.ToString())
                {
                    cell.Value = value.GetValue(item);
                    return;
                }
            }
        }
    }
}
