// Stand-in for the outside DBF writer library that MideVel_Class.WriteDbfFile calls (no registry
// serves it): only the called members, writing plain dBase III files (.dbf).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

public class DbfColumn
{
    public enum DbfColumnType { Character, Number, Date, Integer }

    public string Name { get; private set; }
    public DbfColumnType ColumnType { get; private set; }
    public int Length { get; private set; }
    public int DecimalCount { get; private set; }

    public DbfColumn(string name, DbfColumnType type) : this(name, type, 0, 0) { }

    public DbfColumn(string name, DbfColumnType type, int length, int decimals)
    {
        Name = name.Length > 10 ? name.Substring(0, 10) : name;
        ColumnType = type;
        DecimalCount = type == DbfColumnType.Number ? decimals : 0;
        if (type == DbfColumnType.Date) length = 8;
        // A text column without a length takes the largest that dBase III allows.
        if (length <= 0 || length > 254) length = type == DbfColumnType.Character ? 254 : 15;
        Length = length;
    }

    internal char TypeCode
    {
        get { return ColumnType == DbfColumnType.Character ? 'C' : ColumnType == DbfColumnType.Date ? 'D' : 'N'; }
    }
}

public class DbfHeader
{
    internal readonly List<DbfColumn> Columns = new List<DbfColumn>();
    internal bool Locked;

    public void AddColumn(DbfColumn column)
    {
        if (Locked) throw new InvalidOperationException("DBF header is already written");
        Columns.Add(column);
    }

    internal int RecordLength
    {
        get { int n = 1; foreach (DbfColumn c in Columns) n += c.Length; return n; }
    }
}

public class DbfRecord
{
    private readonly DbfHeader header;
    private readonly string[] values;

    public bool AllowDecimalTruncate { get; set; }

    public DbfRecord(DbfHeader header)
    {
        this.header = header;
        header.Locked = true;
        values = new string[header.Columns.Count];
    }

    public string this[int index]
    {
        get { return values[index]; }
        set { values[index] = value; }
    }

    internal void Clear()
    {
        Array.Clear(values, 0, values.Length);
    }

    internal byte[] ToBytes(Encoding encoding)
    {
        byte[] row = new byte[header.RecordLength];
        for (int i = 0; i < row.Length; i++) row[i] = (byte)' ';
        int pos = 1;
        for (int i = 0; i < header.Columns.Count; i++)
        {
            DbfColumn col = header.Columns[i];
            byte[] field = Format(col, values[i] ?? "", encoding);
            Array.Copy(field, 0, row, pos + (col.TypeCode == 'N' ? col.Length - field.Length : 0), field.Length);
            pos += col.Length;
        }
        return row;
    }

    private byte[] Format(DbfColumn col, string value, Encoding encoding)
    {
        value = value.Trim();
        if (value == "") return new byte[0];
        switch (col.TypeCode)
        {
            case 'D':
                return Encoding.ASCII.GetBytes(DateTime.Parse(value, CultureInfo.CurrentCulture).ToString("yyyyMMdd"));
            case 'N':
                decimal number = decimal.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
                decimal scaled = decimal.Round(number, col.DecimalCount, MidpointRounding.AwayFromZero);
                if (scaled != number && !AllowDecimalTruncate)
                    throw new InvalidOperationException("Value " + value + " has more decimals than column " + col.Name);
                string text = scaled.ToString("F" + col.DecimalCount, CultureInfo.InvariantCulture);
                if (text.Length > col.Length)
                    throw new InvalidOperationException("Value " + value + " does not fit column " + col.Name);
                return Encoding.ASCII.GetBytes(text);
            default:
                // Cut by encoded bytes, never in the middle of a character.
                int chars = value.Length;
                while (encoding.GetByteCount(value.Substring(0, chars)) > col.Length) chars--;
                return encoding.GetBytes(value.Substring(0, chars));
        }
    }
}

public class DbfFile
{
    private readonly Encoding encoding;
    private FileStream stream;
    private int recordCount;
    private bool headerWritten;

    public DbfHeader Header { get; private set; }

    public DbfFile(Encoding encoding)
    {
        this.encoding = encoding;
        Header = new DbfHeader();
    }

    public void Open(string path, FileMode mode)
    {
        stream = new FileStream(path, mode, FileAccess.ReadWrite);
    }

    public void Write(DbfRecord record, bool clearAfterWrite)
    {
        if (!headerWritten) WriteHeader();
        byte[] row = record.ToBytes(encoding);
        stream.Write(row, 0, row.Length);
        recordCount++;
        if (clearAfterWrite) record.Clear();
    }

    public void Close()
    {
        if (!headerWritten) WriteHeader();
        stream.WriteByte(0x1A);
        stream.Position = 0;
        WriteHeader();
        stream.Close();
    }

    private void WriteHeader()
    {
        Header.Locked = true;
        headerWritten = true;
        BinaryWriter w = new BinaryWriter(stream);
        DateTime now = DateTime.Now;
        w.Write((byte)0x03);
        w.Write((byte)(now.Year - 1900));
        w.Write((byte)now.Month);
        w.Write((byte)now.Day);
        w.Write(recordCount);
        w.Write((short)(32 + 32 * Header.Columns.Count + 1));
        w.Write((short)Header.RecordLength);
        w.Write(new byte[20]);
        foreach (DbfColumn col in Header.Columns)
        {
            byte[] name = new byte[11];
            Encoding.ASCII.GetBytes(col.Name, 0, col.Name.Length, name, 0);
            w.Write(name);
            w.Write((byte)col.TypeCode);
            w.Write(new byte[4]);
            w.Write((byte)col.Length);
            w.Write((byte)col.DecimalCount);
            w.Write(new byte[14]);
        }
        w.Write((byte)0x0D);
        w.Flush();
    }
}
