/*
 * Prints a DataTable through a preview dialog. Columns share the page width equally, and each page
 * repeats the header row and then takes as many rows as fit. The row cursor rowIndex carries over
 * from page to page and is reset at BeginPrint, so printing again from the preview starts at the
 * first row.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace midevel
{
    /// <summary>
    /// 打印 DataTable：PrintDocument 分页绘制，先预览
    /// </summary>
    public class PrintHelper
    {
        private DataTable table;
        private int rowIndex;
        private readonly Font font = new Font("宋体", 9);

        public void PrintDataTable(DataTable dt)
        {
            table = dt;
            rowIndex = 0;
            PrintDocument doc = new PrintDocument();
            doc.BeginPrint += (s, e) => rowIndex = 0;
            doc.PrintPage += PrintPage;
            using (PrintPreviewDialog preview = new PrintPreviewDialog())
            {
                preview.Document = doc;
                preview.ShowDialog();
            }
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            Rectangle area = e.MarginBounds;
            // Math.Max keeps a table with no columns from dividing by zero. For example, a
            // 700-unit margin with 4 columns gives each column 175 units, and DrawString clips or
            // wraps text to that cell.
            float colWidth = (float)area.Width / Math.Max(1, table.Columns.Count);
            float lineHeight = font.GetHeight(e.Graphics) + 4;
            float y = area.Top;
            for (int c = 0; c < table.Columns.Count; c++)
                e.Graphics.DrawString(table.Columns[c].ColumnName, font, Brushes.Black, new RectangleF(area.Left + c * colWidth, y, colWidth, lineHeight));
            y += lineHeight;
            e.Graphics.DrawLine(Pens.Black, area.Left, y, area.Right, y);
            // A row is drawn only if all of it fits above the bottom margin. The rows left over
            // stay at rowIndex for the next PrintPage call.
            while (rowIndex < table.Rows.Count && y + lineHeight <= area.Bottom)
            {
                for (int c = 0; c < table.Columns.Count; c++)
                    e.Graphics.DrawString(Convert.ToString(table.Rows[rowIndex][c]), font, Brushes.Black, new RectangleF(area.Left + c * colWidth, y, colWidth, lineHeight));
                y += lineHeight;
                rowIndex++;
            }
            // The preview keeps requesting pages while this is true.
            e.HasMorePages = rowIndex < table.Rows.Count;
        }
    }
}
