// Part of the SQL Server stand-in: writes TDS tokens and reads RPC parameter values. Not the real server.
using System.Text;

namespace SqlServerStandIn;

public sealed class Tokens
{
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    readonly MemoryStream w = new();

    public int Length => (int)w.Length;
    public byte[] ToArray() => w.ToArray();
    public void Byte(byte b) => w.WriteByte(b);
    public void Raw(byte[] b) => w.Write(b);
    public void UShort(ushort v) => w.Write(BitConverter.GetBytes(v));
    public void Int(int v) => w.Write(BitConverter.GetBytes(v));

    public void BVarChar(string s)
    {
        Byte((byte)s.Length);
        Raw(Encoding.Unicode.GetBytes(s));
    }

    public void UsVarChar(string s)
    {
        UShort((ushort)s.Length);
        Raw(Encoding.Unicode.GetBytes(s));
    }

    public void EnvChange(byte type, string now, string old)
    {
        var t = new Tokens();
        t.Byte(type); t.BVarChar(now); t.BVarChar(old);
        Byte(0xE3); UShort((ushort)t.Length); Raw(t.ToArray());
    }

    public void EnvChangeBytes(int type, byte[] now, byte[] old)
    {
        var t = new Tokens();
        t.Byte((byte)type); t.Byte((byte)now.Length); t.Raw(now); t.Byte((byte)old.Length); t.Raw(old);
        Byte(0xE3); UShort((ushort)t.Length); Raw(t.ToArray());
    }

    public void Error(int number, byte state, byte severity, string message)
    {
        var t = new Tokens();
        // The server name is always standin and the line number always 1, where SQL Server reports
        // its own name and the failing line.
        t.Int(number); t.Byte(state); t.Byte(severity); t.UsVarChar(message); t.BVarChar("standin"); t.BVarChar(""); t.Int(1);
        Byte(0xAA); UShort((ushort)t.Length); Raw(t.ToArray());
    }

    /// <summary>COLMETADATA and ROW tokens: bigint, float or nvarchar(4000) columns, all nullable.</summary>
    public void ResultSet(StatementResult r)
    {
        Byte(0x81); UShort((ushort)r.Names.Count);
        for (int i = 0; i < r.Names.Count; i++)
        {
            Int(0); UShort(0x0001);
            // Every column that is not an integer or double is sent as nullable nvarchar(4000).
            // Clients therefore see other column types than SQL Server would report, for example
            // int arriving as bigint.
            if (r.Types[i] == typeof(long)) { Byte(0x26); Byte(8); }
            else if (r.Types[i] == typeof(double)) { Byte(0x6D); Byte(8); }
            else { Byte(0xE7); UShort(8000); Raw(Collation); }
            BVarChar(r.Names[i]);
        }
        foreach (var row in r.Rows)
        {
            Byte(0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object v = row[i];
                if (r.Types[i] == typeof(long) || r.Types[i] == typeof(double))
                {
                    if (v is DBNull || v is string s && !double.TryParse(s, out _)) { Byte(0); continue; }
                    Byte(8);
                    Raw(r.Types[i] == typeof(long) ? BitConverter.GetBytes(Convert.ToInt64(v)) : BitConverter.GetBytes(Convert.ToDouble(v)));
                }
                else if (v is DBNull) UShort(0xFFFF);
                else
                {
                    string text = v is double d ? d.ToString(System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                    // Text is cut to 4000 characters, while SQL Server returns longer values from
                    // max-length columns whole.
                    if (text.Length > 4000) text = text.Substring(0, 4000);
                    UShort((ushort)(text.Length * 2)); Raw(Encoding.Unicode.GetBytes(text));
                }
            }
        }
    }
}

/// <summary>Reads an RPC request: names, lengths and the parameter values of the common types.</summary>
public sealed class Reader
{
    readonly byte[] b;
    int p;

    public Reader(byte[] b, int start) { this.b = b; p = start; }
    public bool End => p >= b.Length;
    public byte Byte() => b[p++];
    public int UShort() { int v = BitConverter.ToUInt16(b, p); p += 2; return v; }
    int Int() { int v = BitConverter.ToInt32(b, p); p += 4; return v; }
    public string Chars(int n) { string s = Encoding.Unicode.GetString(b, p, n * 2); p += n * 2; return s; }
    byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, p, r, 0, n); p += n; return r; }

    public object Value()
    {
        byte type = Byte();
        switch (type)
        {
            case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
            {
                int max = UShort();
                bool text = type != 0xA5 && type != 0xAD;
                if (text) p += 5;
                byte[] data = max == 0xFFFF ? Plp() : ShortData();
                if (data == null) return DBNull.Value;
                if (!text) return data;
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
            }
            case 0x63: case 0x23:
            {
                p += 4 + 5;
                int len = Int();
                if (len == -1) return DBNull.Value;
                var data = Bytes(len);
                return type == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
            }
            case 0x26: case 0x68: case 0x6D: case 0x6E:
            {
                Byte();
                int len = Byte();
                if (len == 0) return DBNull.Value;
                var d = Bytes(len);
                if (type == 0x6D) return len == 4 ? BitConverter.ToSingle(d) : BitConverter.ToDouble(d);
                if (type == 0x6E) return (len == 4 ? BitConverter.ToInt32(d) : ((long)BitConverter.ToInt32(d) << 32) | BitConverter.ToUInt32(d, 4)) / 10000m;
                return len switch { 1 => (long)d[0], 2 => BitConverter.ToInt16(d), 4 => BitConverter.ToInt32(d), _ => BitConverter.ToInt64(d) };
            }
            case 0x6A: case 0x6C:
            {
                Byte(); Byte(); int scale = Byte();
                int len = Byte();
                if (len == 0) return DBNull.Value;
                bool positive = Byte() == 1;
                var mag = Bytes(len - 1);
                var n = new System.Numerics.BigInteger(mag, isUnsigned: true);
                decimal v = (decimal)n / (decimal)Math.Pow(10, scale);
                return positive ? v : -v;
            }
            case 0x30: return (long)Byte();
            case 0x34: return (long)BitConverter.ToInt16(Bytes(2));
            case 0x38: return (long)BitConverter.ToInt32(Bytes(4));
            case 0x7F: return BitConverter.ToInt64(Bytes(8));
            case 0x32: return (long)Byte();
            // Parameter types outside the cases above, such as the date and time types, throw
            // here, whereas SQL Server accepts them.
            default: throw new InvalidOperationException("Unsupported parameter type 0x" + type.ToString("X2"));
        }
    }

    byte[] ShortData()
    {
        int len = UShort();
        return len == 0xFFFF ? null : Bytes(len);
    }

    byte[] Plp()
    {
        long total = BitConverter.ToInt64(b, p); p += 8;
        if (total == -1) return null;
        var ms = new MemoryStream();
        while (true)
        {
            int chunk = Int();
            if (chunk == 0) break;
            ms.Write(b, p, chunk); p += chunk;
        }
        return ms.ToArray();
    }
}
