// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): Excel is a host program these machines lack,
// and Mono has no COM. Only the members the exporters call; the work is done through NPOI on .xls files.
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }

    public class Application
    {
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public bool AlertBeforeOverwriting { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit() { }
    }

    public class Workbooks
    {
        /// <summary>Reads the workbook; the other Excel options are accepted and not used.</summary>
        public Workbook Open(string filename, params object[] options)
        {
            using (FileStream stream = File.OpenRead(filename))
                return new Workbook(new HSSFWorkbook(stream));
        }
    }

    public class Workbook
    {
        internal IWorkbook Book;

        internal Workbook(IWorkbook book)
        {
            Book = book;
            Sheets = new Sheets(this);
        }

        public Sheets Sheets { get; }

        public void SaveAs(string filename, params object[] options)
        {
            using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                Book.Write(stream);
        }

        public void Close(params object[] options)
        {
            Book = null;
        }
    }

    public class Sheets
    {
        readonly Workbook owner;

        internal Sheets(Workbook owner) { this.owner = owner; }

        /// <summary>A sheet by name or by 1-based number; null where there is none.</summary>
        public object this[object index]
        {
            get
            {
                ISheet sheet = index is string name ? owner.Book.GetSheet(name) : owner.Book.GetSheetAt(Convert.ToInt32(index) - 1);
                return sheet == null ? null : new Worksheet(sheet);
            }
        }
    }

    public class Worksheet
    {
        internal Worksheet(ISheet sheet) { Cells = new Range(sheet); }

        public Range Cells { get; }
    }

    public class Range
    {
        readonly ISheet sheet;

        internal Range(ISheet sheet) { this.sheet = sheet; }

        /// <summary>Cells[row, column] = value, both 1-based. Numbers stay numbers; a leading apostrophe marks text, as in Excel.</summary>
        public object this[object row, object column]
        {
            get
            {
                ICell cell = sheet.GetRow(Convert.ToInt32(row) - 1)?.GetCell(Convert.ToInt32(column) - 1);
                return cell?.ToString();
            }
            set
            {
                IRow r = sheet.GetRow(Convert.ToInt32(row) - 1) ?? sheet.CreateRow(Convert.ToInt32(row) - 1);
                ICell cell = r.GetCell(Convert.ToInt32(column) - 1) ?? r.CreateCell(Convert.ToInt32(column) - 1);
                switch (value)
                {
                    case null:
                    case DBNull _:
                        cell.SetCellValue("");
                        break;
                    case int _: case long _: case short _: case decimal _: case double _: case float _:
                        cell.SetCellValue(Convert.ToDouble(value));
                        break;
                    default:
                        string text = Convert.ToString(value);
                        cell.SetCellValue(text.StartsWith("'") ? text.Substring(1) : text);
                        break;
                }
            }
        }
    }
}
