/*
 * Draws a check box at the right edge of a column header cell and reports each click on it through
 * OnCheckBoxClicked. Paint records where the box was drawn, and OnMouseClick tests clicks against
 * that rectangle. A click can therefore register only after the cell has been painted at least
 * once.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace midevel
{
    public delegate void datagridviewcheckboxHeaderEventHander(object sender, datagridviewCheckboxHeaderEventArgs e);

    public class datagridviewCheckboxHeaderEventArgs : System.EventArgs
    {
        public bool CheckedState { get; set; }
    }

    /// <summary>
    /// 列头全选复选框：点击框内翻转状态并触发 OnCheckBoxClicked
    /// </summary>
    public class datagridviewCheckboxHeaderCell : DataGridViewColumnHeaderCell
    {
        private Rectangle checkBoxBounds;
        private bool isChecked;

        public event datagridviewcheckboxHeaderEventHander OnCheckBoxClicked;

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue,
                errorText, cellStyle, advancedBorderStyle, paintParts);
            Size size = CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedNormal);
            // The box sits 6 pixels in from the right edge and is centred vertically.
            Point location = new Point(cellBounds.Right - size.Width - 6, cellBounds.Top + (cellBounds.Height - size.Height) / 2);
            // The bounds are stored relative to the cell because the click location passed to
            // OnMouseClick is cell-relative. With a cell at X=100 that is 80 wide and a 13-pixel
            // glyph, location.X is 161 and the stored X is 61.
            checkBoxBounds = new Rectangle(location.X - cellBounds.X, location.Y - cellBounds.Y, size.Width, size.Height);
            CheckBoxRenderer.DrawCheckBox(graphics, location, isChecked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (checkBoxBounds.Contains(e.Location))
            {
                // The state is flipped before the event fires, so handlers receive the new value.
                // isChecked changes only through clicks inside the box.
                isChecked = !isChecked;
                if (OnCheckBoxClicked != null)
                    OnCheckBoxClicked(this, new datagridviewCheckboxHeaderEventArgs { CheckedState = isChecked });
                // The cell is repainted so the glyph shows the new state.
                DataGridView.InvalidateCell(this);
            }
            base.OnMouseClick(e);
        }
    }
}
