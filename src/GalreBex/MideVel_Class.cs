/*
 * Turns the rows of an accounting voucher grid into an interface file for a finance package, and
 * picks the package class by name at run time. A package object from MideVel_Factory first shapes
 * the grid through CreateGridView and CreateDGVColumn. Its Export then reads the grid into a
 * string DataTable with GetDgvToTable and hands that table to ExportFile. ExportFile builds the
 * target path from MideVelParm and dispatches on the file type to the DBF, TXT, XLS or CSV writer,
 * converting column types first for DBF. headflag decides whether the writers treat column names
 * or the table's first row as the header.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.IO;

using System.Reflection;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace midevel.GalreBex
{
    /// <summary>
    /// Base for one finance package's export: subclasses override Export, CreateGridView or
    /// GetDgvToTable, and MideVel_Factory lists only classes whose direct base is this one.
    /// </summary>
    public abstract class MideVel_Class
    {
        /// <summary>
        /// "1" means column names are the header: the XLS writer puts them in row 0 and the DBF
        /// writer uses them as field names. "0" makes the DBF writer take field names from the
        /// first data row and skip that row. Any value other than "1" makes the XLS writer write no
        /// header row.
        /// </summary>
        public string headflag = "1";           //表头标识
        /// <summary>
        /// Sheet name used by DataToExcel.
        /// </summary>
        public string xlstablename = "导出数据";  //临时数据表
        /// <summary>
        /// When true, ExportFile shows no message boxes and reports only through its return value.
        /// </summary>
        public bool msgnoshow = false;
        /// <summary>
        /// 字段类型是decimal , 不能为空, 用户General Number  ""值为0,不影响计算
        ///　字段类型是string ,不能为空,用户Text      ""空白字符
        /// </summary>
        public string[,] columnTypes = new string[,]{
            {"fdate","DateTime",""}
            ,{"fperiod","Decimal",""}
            ,{"fgroup","String","4"}
            ,{"fnum","Decimal",""}
            ,{"fentryid","Decimal",""}
            ,{"fexp","String","40"}
            ,{"facctid","String","15"}
            ,{"fclsname1","String","20"}//''非必须
            ,{"fobjid1","String","10"}//''非必须
            ,{"fobjname1","String","40"}//''非必须
            ,{"fclsname2","String","20"}//''非必须
            ,{"fobjid2","String","10"}//''非必须
            ,{"fobjname2","String","20"}//''非必须
            ,{"fclsname3","String","20"}//''非必须
            ,{"fobjid3","String","10"}//''非必须
            ,{"fobjname3","String","20"}//''非必须
            ,{"fclsname4","String","20"}//''非必须
            ,{"fobjid4","String","10"}//''非必须
            ,{"fobjname4","String","20"}//''非必须
            ,{"ftransid","String","10"}//''非必须
            ,{"fcyid","String","3"}//''非必须
            ,{"fexchrate","Decimal",""}//''非必须
            ,{"fdc","String","1"}
            ,{"ffcyamt","Decimal",""}
            ,{"fqty","Decimal",""}
            ,{"fprice","Decimal",""}
            ,{"fdebit","Decimal",""}
            ,{"fcredit","Decimal",""}
            ,{"fsettlcode","String","8"}//''非必须
            ,{"fsettleno","String","8"}//''非必须
            ,{"fprepare","String","8"}
            ,{"fpay","String","8"}//''非必须
            ,{"fcash","String","8"}//''非必须
            ,{"fposter","String","8"}//''非必须
            ,{"fchecker","String","8"}//''非必须
            ,{"fattchment","Decimal",""}
            ,{"fposted","Decimal",""}
            ,{"fmodule","String","2"}//''非必须
            ,{"fdeleted","Decimal",""}
            ,{"fserialno","Decimal",""}
        };

        /// <summary>
        /// 导出数据抽象类
        /// </summary>
        /// <param name="dgv"></param>
        /// <returns></returns>
        public virtual bool Export(DataGridView dgv)
        {
            // The base version writes nothing and reports failure; subclasses supply the export.
            return false;
        }

        /// <summary>
        /// 创建导出数据小框dgv
        /// </summary>
        /// <param name="dgv"></param>
        /// <returns></returns>
        public virtual bool CreateGridView(ref DataGridView dgv)
        {
            // Same names in the same order as columnTypes.
            string[] filecol = { "fdate", "fperiod", "fgroup", "fnum", "fentryid", "fexp", "facctid", "fclsname1", "fobjid1"
                                 , "fobjname1", "fclsname2", "fobjid2", "fobjname2", "fclsname3", "fobjid3", "fobjname3"
                                 , "fclsname4", "fobjid4", "fobjname4", "ftransid", "fcyid", "fexchrate", "fdc", "ffcyamt"
                                 ,"fqty","fprice","fdebit", "fcredit", "fsettlcode", "fsettleno", "fprepare", "fpay", "fcash"
                                 , "fposter", "fchecker", "fattchment", "fposted", "fmodule", "fdeleted", "fserialno" };
            CreateDGVColumn(ref dgv, filecol);
            // Reports false even after the columns were built.
            return false;
        }

        /// <summary>
        /// 数据表
        /// </summary>
        /// <returns></returns>
        public DataTable CreateDT(string tablename, string[,] columns)
        {
            // Each column is added by name only, so every column has type string. Only the first
            // entry of each columns row is used.
            DataTable tbl = new DataTable(tablename);
            for (int i = 0; i < columns.GetLength(0); i++)
                tbl.Columns.Add(columns[i, 0].Trim());

            return tbl;
        }

        /// <summary>
        /// 生成文件接口
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool ExportFile(DataTable dt)
        {
            // Stays -1 unless a branch below confirms the file, and -1 leads to the failure
            // message.
            long ret = -1;

            // For these three interface types the file name becomes SheetType plus the current
            // time; e.g. at 14:05:09 it ends in "140509". This changes MideVelParm.FileName
            // itself, which WriteDbfFile and WriteTXT read for their own paths, so it must happen
            // before they run.
            if (MideVelParm.InterfaceType == "金蝶EAS 8.2.0" || MideVelParm.InterfaceType == "金蝶KIS迷你版V10.0" || MideVelParm.InterfaceType == "金蝶KIS标准版V8.0")
            {
                MideVelParm.FileName = MideVelParm.SheetType + DateTime.Now.ToString("HHmmss");
            }
            // Plain concatenation, so FilePath needs a trailing separator: WriteDbfFile joins with
            // Path.Combine, and the existence check below must find the same file.
            string filepath = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType;

            try
            {
                // The match is exact and case-sensitive, so ".xls" falls to default.
                switch (MideVelParm.FileType)
                {
                    case ".DBF":
                        // The DBF writer gets a typed copy from ConvertColumnTypes and builds its
                        // own path from MideVelParm, so success is judged only by whether the file
                        // now exists.
                        DataTable dtdbf = ConvertColumnTypes(dt);   //转换字段类型
                        WriteDbfFile(dtdbf); //生成dbf文件
                        if (File.Exists(filepath))
                        {
                            ret = 1;
                        }
                        break;
                    case ".TXT":
                        // WriteTXT also takes its path from MideVelParm, not from filepath.
                        WriteTXT(dt);
                        if (File.Exists(filepath))
                            ret = 1;
                        break;
                    case ".XLS":
                        DataToExcel(dt, filepath);
                        if (File.Exists(filepath))
                            ret = 1;
                        break;
                    case ".CSV":
                        string errmsg = "";
                        // CSV success comes from the error text and not from the file, since
                        // DatatableToCSVFile catches its own exceptions.
                        DatatableToCSVFile(dt, filepath, ref errmsg);
                        if (errmsg.Length > 0)
                        {
                            ret = -1;
                        }
                        else
                        {
                            ret = 1;
                        }
                        break;
                    // ".WKS" writes nothing and leaves ret at -1, so it reports failure.
                    case ".WKS":
                        break;
                    default:
                        // Any other file type writes nothing yet reports success.
                        ret = 1;
                        break;
                }
                if (ret == 1)
                {
                    if (!msgnoshow)
                        MessageBox.Show("接口文件名为：" + filepath + "\n\n接口文件生成成功！", "提示信息");
                    return true;
                }
                else
                {
                    if (!msgnoshow)
                        MessageBox.Show("接口文件生成失败！", "提示信息");
                    return false;
                }
            }
            catch (Exception e)
            {
                // Exceptions from any writer end here as false, with the message shown unless
                // msgnoshow is set.
                if (!msgnoshow)
                    MessageBox.Show("生成文件异常：" + e.Message, "提示信息");
                return false;
            }
        }

        /// <summary>
        /// 对外与财务系统的接口数据文件,其字段名、字段个数、字段顺序和指定区域的列数、列名、列顺序完全一致
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public virtual DataTable GetDgvToTable(DataGridView dgv)
        {
            // Columns keep the grid's order and names, minus flow_no and project_type. They are
            // untyped, so every value is stored as text.
            DataTable table = new DataTable();
            //创建table
            //继承table的字段结构
            int col = 0;
            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                if (dgv.Columns[i].Name != "flow_no" && dgv.Columns[i].Name != "project_type")
                {
                    DataColumn column = new DataColumn(dgv.Columns[i].Name);
                    table.Columns.Add(column);
                }
            }
            //数据列
            
            for (int i = 0; i < dgv.Rows.Count - 1; i++)
            {
                // The loop stops at Count - 1, so the last grid row is never read. For the two
                // cloud interface types, a row whose fdebit and fcredit both convert to 0 is left
                // out. A null cell converts to 0, but an empty string makes Convert.ToDecimal
                // throw.
                if ((MideVelParm.InterfaceType == "金蝶云星空" || MideVelParm.InterfaceType == "金蝶K3Cloud") && Convert.ToDecimal(dgv.Rows[i].Cells["fdebit"].Value) == 0 && Convert.ToDecimal(dgv.Rows[i].Cells["fcredit"].Value) == 0)
                {
                    continue;
                }
                DataRow ret = table.NewRow();
                // col advances only over copied columns, so it stays aligned with the filtered
                // table columns.
                col = 0;

                for (int j = 0; j < dgv.Columns.Count; j++)
                {
                    if (dgv.Columns[j].Name != "flow_no" && dgv.Columns[j].Name != "project_type")
                    {
                        // Convert.ToString turns a null cell into an empty string.
                        ret[col] = Convert.ToString(dgv.Rows[i].Cells[j].Value);
                        col++;
                    }
                }
                table.Rows.Add(ret);
            }
            return table;
        }

        /// <summary>
        /// 写入TXT文件
        /// </summary>
        /// <param name="dt"></param>
        public void WriteTXT(DataTable dt)
        {
            // The header is the column names joined by tabs. Each data row starts with a space and
            // separates fields with a tab and a space; e.g. values A and B give " A\t B".
            StringBuilder strBuilder = new StringBuilder();

            //写入首行数据
            string dataValue = "";
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (i > 0) { dataValue += "\t"; }
                dataValue += dt.Columns[i].ColumnName.Trim();
            }
            strBuilder.Append(dataValue);
            strBuilder.Append("\r\n");
            //写入数据表内容
            foreach (DataRow row in dt.Rows)
            {
                string strData = " ";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (j > 0)
                    {
                        strData += "\t ";
                    }
                    strData += row[j].ToString().Trim();
                }
                strBuilder.Append(strData);
                strBuilder.Append("\r\n");
            }
            // Trim drops the final line break, so the file has no trailing newline.
            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core and later.
            byte[] newBytes = Encoding.Default.GetBytes(strBuilder.ToString().Trim()); 
            // FileMode.Create overwrites an existing file. The path comes from MideVelParm, not
            // from a parameter.
            FileStream newStream = new FileStream(MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType, FileMode.Create, FileAccess.Write);
            //写入
            newStream.Write(newBytes, 0, newBytes.Length);
            newStream.Close();
        }

        /// <summary>
        /// DataTable写入csv文件
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="savafile"></param>
        /// <param name="err"></param>
        public void DatatableToCSVFile(DataTable dt, string savafile, ref string err)
        {
            // Deleted first because FileMode.CreateNew below throws when the file exists.
            if (File.Exists(savafile)) { File.Delete(savafile); }
            StringBuilder sb = new StringBuilder();
            StringBuilder row = new StringBuilder();

            int i = 0;
            try
            {
                // Output is GB2312-encoded. On .NET Core and later, GetEncoding throws for this
                // name unless CodePagesEncodingProvider is registered, and the message then lands
                // in err.
                StreamWriter sw = new StreamWriter(new FileStream(savafile, FileMode.CreateNew), System.Text.Encoding.GetEncoding("GB2312"));
                //写标题
                i = 0;
                for (; i <= dt.Columns.Count - 1; i++)
                {
                    // Header names are written unquoted and without the leading tab that values
                    // get.
                    sb.Append(dt.Columns[i].ColumnName);
                    sb.Append(",");
                }
                // Drops the trailing comma. With no columns, sb is empty, Remove throws, and the
                // message ends up in err.
                sb.Remove(sb.Length - 1, 1);
                sw.WriteLine(sb);
                //写内容
                foreach (DataRow r in dt.Rows)
                {
                    // row is reused for every data row, so it is cleared first.
                    row.Remove(0, row.Length);
                    i = 0;
                    for (; i <= dt.Columns.Count - 1; i++)
                    {
                        // A leading tab is put in each value, which keeps spreadsheet programs
                        // from turning codes into numbers. Values holding commas, quotes or line
                        // breaks are quoted, with their quotes doubled.
                        string value = "\t" + r[i].ToString();
                        row.Append(value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value);
                        row.Append(",");
                    }
                    // Drops the trailing comma.
                    row.Remove(row.Length - 1, 1);
                    sw.WriteLine(row);
                }
                sw.Close();
            }
            catch (Exception ex)
            {
                // Only the message is passed back, and the caller treats any non-empty err as
                // failure.
                err = ex.Message;
            }
        }

        /// <summary>
        /// 数据集写入表中
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sfile"></param>
        public void DataToExcel(DataTable dt, string sfile)
        {
            // Writes an .xls (HSSF) workbook with one sheet, storing every value as a trimmed
            // string.
            HSSFWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(xlstablename);

            HSSFCellStyle stytitle = (HSSFCellStyle)workbook.CreateCellStyle(); //标题样式
            stytitle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center; //水平方向居中

            IFont font = workbook.CreateFont();
            // FontHeight is in twentieths of a point, so 260 is 13 pt.
            font.FontHeight = 260;//设置字体大小
            stytitle.SetFont(font);//标题样式中添加字体

            HSSFCellStyle stysubtitle = (HSSFCellStyle)workbook.CreateCellStyle(); //内容样式
            stysubtitle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center; //水平方向居中

            // FileMode.Create overwrites any existing file, and the using block closes the stream
            // after workbook.Write.
            using (FileStream stream = new FileStream(sfile, FileMode.Create))
            {
                //检查表头
                if (headflag == "1")
                {
                    IRow headerRow = sheet.CreateRow(0);
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        ICell cell = headerRow.CreateCell(i);
                        cell.SetCellValue(dt.Columns[i].ColumnName.Trim());
                        // Width is in 1/256 of a character, so 256 * 10 is ten characters.
                        sheet.SetColumnWidth(i, 256 * 10);
                        cell.CellStyle = stytitle;
                    }
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // With a header, data row i goes to sheet row i + 1; without one, it goes to
                    // row i.
                    IRow rowOne = headflag == "1" ? sheet.CreateRow(i + 1) : sheet.CreateRow(i);
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        // Blank or whitespace-only values get no cell at all.
                        if (dt.Rows[i][j].ToString().Trim() != "")
                        {
                            ICell cell = rowOne.CreateCell(j);
                            cell.SetCellValue(dt.Rows[i][j].ToString().Trim());
                            cell.CellStyle = stysubtitle;
                        }
                    }
                }
                workbook.Write(stream);
            }
        }

        /// <summary>
        /// 创建表格列
        /// </summary>
        /// <param name="dgv"></param>
        /// <param name="column"></param>
        public void CreateDGVColumn(ref DataGridView dgv, string[] column)
        {
            int columns = 0;

            for (int i = 0, j = dgv.Columns.Count; i < j; i++)
            {
                // A listed name, or any fragment of one, is found after the leading '|', so
                // IndexOf is positive and the column is kept. A name that is not found returns -1,
                // and an empty name returns 0; both are removed.
                if ("|flow_no|fperiod|fgroup|fnum|fexp|facctid|fdebit|fcredit|project_type".IndexOf(dgv.Columns[i].Name) <= 0)
                {
                    // Restarts the scan from index 0 after each removal, because the indexes shift.
                    dgv.Columns.RemoveAt(i); i = -1; j = dgv.Columns.Count;
                }
            }

            // columns runs one ahead of i, so name i is inserted at index i + 1. Names already
            // present are skipped but still advance the index.
            for (int i = 0; i < column.Length; i++)
            {
                columns++;
                if (!dgv.Columns.Contains(column[i]))
                {
                    DataGridViewTextBoxColumn txt = new DataGridViewTextBoxColumn();
                    txt.HeaderText = column[i];
                    txt.Name = column[i];
                    // Hidden columns are still read by GetDgvToTable.
                    txt.Visible = false;
                    dgv.Columns.Insert(columns, txt);
                }
            }
        }

        /// <summary>
        /// 写入dbf文件
        /// </summary>
        /// <param name="dt"></param>
        public void WriteDbfFile(DataTable dt)
        {
            DbfFile _dbf = new DbfFile(Encoding.Default);
            // Path.Combine inserts a separator between FilePath and the file name when one is
            // missing.
            _dbf.Open(Path.Combine(MideVelParm.FilePath, MideVelParm.FileName + MideVelParm.FileType), FileMode.Create);

            #region 创建表头
            string headerValue = "";
            foreach (DataColumn column in dt.Columns)
            {
                // Field names come from the column names, or from row 0 when headflag is not "1";
                // row 0 must then exist, or the index throws.
                if (headflag == "1")
                {
                    headerValue = column.ColumnName.ToUpper();
                }
                else
                {
                    headerValue = dt.Rows[0][column.ColumnName].ToString().ToUpper();
                }
                // The DBF field type follows the DataColumn type. Every column is string unless
                // ConvertColumnTypes retyped it. Numbers are 15 wide, with 2 decimals for
                // Decimal-like types.
                switch (column.DataType.Name)
                {
                    case "Double":
                    case "Float":
                    case "Decimal":
                        _dbf.Header.AddColumn(new DbfColumn(headerValue, DbfColumn.DbfColumnType.Number, 15, 2));
                        break;
                    case "Int16":
                    case "Int32":
                    case "Int64":
                    case "Int":
                        _dbf.Header.AddColumn(new DbfColumn(headerValue, DbfColumn.DbfColumnType.Integer, 15, 0));
                        break;
                    case "String":
                        // MaxLength is -1 unless ConvertColumnTypes set it.
                        _dbf.Header.AddColumn(new DbfColumn(headerValue, DbfColumn.DbfColumnType.Character, column.MaxLength, 0));
                        break;
                    case "DateTime":
                    case "Date":
                        _dbf.Header.AddColumn(new DbfColumn(headerValue, DbfColumn.DbfColumnType.Date));
                        break;
                    case "Boolean":
                        // Boolean columns add no field.
                        break;
                    default:
                        _dbf.Header.AddColumn(new DbfColumn(headerValue, DbfColumn.DbfColumnType.Character, column.MaxLength, 0));
                        break;
                }
            }
            #endregion
            #region 输入剩余数据行
            // One record object is refilled and written for every row.
            DbfRecord record = new DbfRecord(_dbf.Header);
            record.AllowDecimalTruncate = true;
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                // With headflag "0", row 0 supplied the field names and is not written as data.
                if (!(headflag == "0" && j == 0))
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // Every value goes in as trimmed text, including dates and numbers.
                        record[i] = Convert.ToString(dt.Rows[j][i]).Trim();
                    }
                    _dbf.Write(record, true);
                }
            }
            #endregion
            _dbf.Close();
        }

        /// <summary>
        /// dbf 文件按指定的字段类型创建
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable ConvertColumnTypes(DataTable dt)
        {
            //如果字段类型没有定义则返回纯文本
            if (columnTypes == null)
            {
                return dt;
            }

            // Clone copies the columns without rows, so DataType can still be changed; a column
            // that already holds data cannot be retyped.
            DataTable newdt = dt.Clone();  //克隆一个新表
            if (newdt != null)
            {
                // columnTypes is matched to the table by position. A column whose name differs from columnTypes
                // keeps its type, but values are still converted by columnTypes's type, and a table with
                // fewer columns than columnTypes throws.
                for (int i = 0; i < columnTypes.GetLength(0); i++)
                {
                    if (newdt.Columns[i].ColumnName == columnTypes[i, 0])
                    {
                        newdt.Columns[i].DataType = Type.GetType("System." + columnTypes[i, 1].Trim());
                        if (columnTypes[i, 1].Trim() == "String")
                        {
                            // The third entry is the width. An empty entry in a String row would
                            // make Convert.ToInt32 throw.
                            newdt.Columns[i].MaxLength = Convert.ToInt32(columnTypes[i, 2]);
                        }
                    }
                }
                foreach (DataRow r in dt.Rows)
                {
                    DataRow nr = newdt.NewRow();
                    for (int j = 0; j < columnTypes.GetLength(0); j++)
                    {

                        if (columnTypes[j, 1].Trim() == "DateTime") //日期类型
                        {
                            // Dates become "yyyy-MM-dd" text, which the DateTime column parses
                            // back, dropping the time of day.
                            nr[j] = Convert.ToDateTime(r[j]).ToString("yyyy-MM-dd");
                        }
                        else if (columnTypes[j, 1].Trim() == "String")//纯文本
                        {
                            nr[j] = Convert.ToString(r[j]).Trim();
                        }
                        else if (columnTypes[j, 1].Trim() == "Decimal")//数字
                        {
                            // Blank values are written back into the source row as "0", so the
                            // caller's table changes too; e.g. an empty fdebit becomes 0 in both
                            // tables.
                            if (r[j].ToString().Trim() == "") { r[j] = "0"; } //如果金额是空的话则默认为0
                            nr[j] = Convert.ToDecimal(r[j]);
                        }
                        else if (columnTypes[j, 1].Trim() == "Int32")//数字
                        {
                            if (r[j].ToString().Trim() == "") { r[j] = "0"; } //如果金额是空的话则默认为0
                            nr[j] = Convert.ToInt32(r[j]);
                        }
                        else if (columnTypes[j, 1].Trim() == "Int64")//数字
                        {
                            if (r[j].ToString().Trim() == "") { r[j] = "0"; } //如果金额是空的话则默认为0
                            nr[j] = Convert.ToInt64(r[j]);
                        }
                        else
                        {
                            nr[j] = Convert.ToString(r[j]).Trim();
                        }
                    }
                    newdt.Rows.Add(nr);
                }
            }
            return newdt;
        }
    }

    /// <summary>
    /// Keeps one shared finance object and the status of the last GetInstance call in static
    /// members.
    /// </summary>
    public class MideVel_Factory
    {
        /// <summary>
        /// Created once by GetInstance and reused afterwards.
        /// </summary>
        public static MideVel_Class finance;
        public static string Messages
        {
            get;
            set;
        }
        public static int Returns
        {
            get;
            set;
        }
        public static void FinanceInit()
        {

        }

        /// <summary>
        /// 获取财务软件名称和类型
        /// </summary>
        /// <returns></returns>
        public static DataTable GetFinanceTypeList()
        {
            DataTable dtType = new DataTable();
            dtType.Columns.Add("FinanceType", typeof(string));
            dtType.Columns.Add("FinanceName", typeof(string));
            try
            {
                // Only classes whose direct base is MideVel_Class count; a class two levels down
                // is not listed.
                var types = from t in typeof(MideVel_Factory).Assembly.GetTypes()
                            where t.IsClass && t.BaseType == typeof(MideVel_Class)
                            select t;
                foreach (var t in types)
                {
                    // Each class needs a public static FinanceType field holding "display
                    // name*class name".
                    var fs = from t1 in t.GetFields(BindingFlags.Static | BindingFlags.Public)
                             where t1.Name == "FinanceType"
                             select t1;

                    if (fs != null && fs.Count() > 0)
                    {
                        // E.g. "金蝶EAS*KingDee_EAS" gives a row with FinanceType KingDee_EAS and
                        // FinanceName 金蝶EAS. A value without '*' makes value0[1] throw.
                        string[] value0 = fs.First().GetValue(null).ToString().Split('*');
                        dtType.Rows.Add(value0[1], value0[0]);
                    }
                }
                // Sorted by display name. CopyToDataTable throws when no class was found, and that
                // also ends in the catch below.
                dtType = dtType.AsEnumerable().OrderBy(r => r["FinanceName"]).CopyToDataTable();
                // The entry "无" with type "0" is inserted at the top after sorting.
                DataRow myrow = dtType.NewRow();
                myrow["FinanceType"] = "0";
                myrow["FinanceName"] = "无";
                dtType.Rows.InsertAt(myrow, 0);
            }
            catch (Exception)
            {
                throw new Exception(" MideVel_Factory.GetFinanceTypeList抛出异常");
            }
            return dtType;
        }

        /// <summary>
        /// 获取财务的类型
        /// </summary>
        /// <returns></returns>
        static public MideVel_Class GetInstance(string FinanceType = "", string[] comParams = null)
        {
            try
            {
                // Once finance is set, later calls return it unchanged, whatever FinanceType they
                // pass. With no instance yet, an empty FinanceType returns null.
                if (finance == null && !string.IsNullOrEmpty(FinanceType))
                {
                    // The argument is matched against display names, with single quotes doubled
                    // for the Select filter syntax.
                    DataRow[] dr = MideVel_Factory.GetFinanceTypeList().Select("FinanceName='" + FinanceType.Replace("'", "''") + "'");
                    if (dr.Length > 0)
                    {
                        FinanceType = dr[0]["FinanceType"].ToString();
                        FinanceType = FinanceType.ToUpper();
                        var types = from t in typeof(MideVel_Factory).Assembly.GetTypes()
                                    where t.IsClass && t.Name.ToUpper() == FinanceType && t.BaseType == typeof(MideVel_Class)
                                    select t;
                        if (types != null && types.Count() > 0)
                        {
                            finance = Activator.CreateInstance(types.First()) as MideVel_Class;
                        }
                    }
                    else
                    {
                        Returns = -1;
                        Messages = "GetInstance 获取财务对象失败，不存在【" + FinanceType + "】接口";
                        MideVelLog.WriteLog(Messages, "");
                    }
                }
            }
            catch (Exception ex)
            {
                Returns = -1;
                Messages = "GetInstance 获取财务对象异常";
                MideVelLog.WriteLog("GetInstance 获取财务对象异常:", ex.Message.ToString());
            }
            Returns = 1;
            return finance;
        }
    }
}
