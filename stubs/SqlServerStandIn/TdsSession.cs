// Part of the SQL Server stand-in: one client connection speaking TDS 7.4 (PRELOGIN without encryption, LOGIN7,
// SQL batches, sp_executesql calls, transactions), answering with result sets, row counts and errors. Not the
// real server.
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public sealed class TdsSession
{
    const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, TransMgr = 0x0E, Attention = 0x06, Reply = 0x04;
    readonly TcpClient client;
    readonly NetworkStream net;
    readonly Store store;
    readonly string user, password;
    SqliteConnection conn;
    SqliteTransaction tx;
    int packetSize = 4096;

    public TdsSession(TcpClient client, Store store, string user, string password)
    {
        this.client = client;
        net = client.GetStream();
        this.store = store;
        this.user = user;
        this.password = password;
    }

    public void Run()
    {
        try
        {
            while (ReadMessage(out byte type, out byte[] body))
            {
                switch (type)
                {
                    case PreLogin: Send(PreLoginReply()); break;
                    case Login7: if (!Login(body)) return; break;
                    case SqlBatch: Batch(Encoding.Unicode.GetString(body, HeadersLength(body), body.Length - HeadersLength(body)), new(), false); break;
                    case Rpc: Call(body); break;
                    case TransMgr: Transaction(body); break;
                    // Nothing is cancelled, because each request finishes before the next one is
                    // read. The reply only acknowledges the attention, where SQL Server stops the
                    // running request.
                    case Attention: Send(Done(0xFD, 0x20, 0)); break;
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        finally
        {
            tx?.Dispose();
            conn?.Dispose();
            client.Close();
        }
    }

    bool ReadMessage(out byte type, out byte[] body)
    {
        var ms = new MemoryStream();
        type = 0;
        var head = new byte[8];
        while (true)
        {
            if (!ReadFull(head)) { body = null; return false; }
            type = head[0];
            int len = (head[2] << 8) | head[3];
            var data = new byte[len - 8];
            if (!ReadFull(data)) { body = null; return false; }
            ms.Write(data);
            if ((head[1] & 0x01) != 0) break;
        }
        body = ms.ToArray();
        return true;
    }

    bool ReadFull(byte[] buf)
    {
        int got = 0;
        while (got < buf.Length)
        {
            int n = net.Read(buf, got, buf.Length - got);
            if (n <= 0) return false;
            got += n;
        }
        return true;
    }

    void Send(byte[] payload)
    {
        int max = packetSize - 8, pos = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, payload.Length - pos);
            var packet = new byte[n + 8];
            packet[0] = Reply;
            packet[1] = (byte)(pos + n >= payload.Length ? 1 : 0);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[6] = id++;
            Array.Copy(payload, pos, packet, 8, n);
            net.Write(packet);
            pos += n;
        } while (pos < payload.Length);
    }

    static byte[] PreLoginReply()
    {
        // VERSION, ENCRYPTION = not supported, INSTOPT, THREADID, MARS off.
        var w = new MemoryStream();
        // Encryption is always declined, so a client that requires an encrypted connection cannot
        // connect, whereas SQL Server can negotiate it.
        byte[][] data = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            w.WriteByte((byte)i);
            w.WriteByte((byte)(offset >> 8)); w.WriteByte((byte)offset);
            w.WriteByte(0); w.WriteByte((byte)data[i].Length);
            offset += data[i].Length;
        }
        w.WriteByte(0xFF);
        foreach (var d in data) w.Write(d);
        return w.ToArray();
    }

    bool Login(byte[] b)
    {
        packetSize = Math.Clamp(BitConverter.ToInt32(b, 8), 512, 32767);
        string Field(int at) => Encoding.Unicode.GetString(b, BitConverter.ToUInt16(b, at), BitConverter.ToUInt16(b, at + 2) * 2);
        string loginUser = Field(40);
        int pwdAt = BitConverter.ToUInt16(b, 44), pwdLen = BitConverter.ToUInt16(b, 46) * 2;
        var pwd = new byte[pwdLen];
        for (int i = 0; i < pwdLen; i++)
        {
            int x = b[pwdAt + i] ^ 0xA5;
            pwd[i] = (byte)(((x & 0x0F) << 4) | (x >> 4));
        }
        string database = Field(68);
        if (database == "") database = "master";
        var w = new Tokens();
        if (loginUser != user || Encoding.Unicode.GetString(pwd) != password)
        {
            w.Error(18456, 1, 14, "Login failed for user '" + loginUser + "'.");
            w.Raw(Done(0xFD, 0x02, 0));
            Send(w.ToArray());
            return false;
        }
        conn = store.Open(database);
        w.EnvChange(1, database, "master");
        w.EnvChangeBytes(7, new byte[] { 0x04, 0x08, 0xD0, 0x00, 0x00 }, Array.Empty<byte>());
        w.EnvChange(4, packetSize.ToString(), "4096");
        // LOGINACK: interface, TDS 7.4 (high byte first), program name and version.
        var ack = new Tokens();
        ack.Byte(1); ack.Raw(new byte[] { 0x74, 0x00, 0x00, 0x04 }); ack.BVarChar("Microsoft SQL Server"); ack.Raw(new byte[] { 15, 0, 0x07, 0xD0 });
        w.Byte(0xAD); w.UShort((ushort)ack.Length); w.Raw(ack.ToArray());
        w.Raw(Done(0xFD, 0, 0));
        Send(w.ToArray());
        return true;
    }

    static int HeadersLength(byte[] b) => b.Length >= 4 ? BitConverter.ToInt32(b, 0) : 0;

    void Transaction(byte[] b)
    {
        int p = HeadersLength(b);
        int request = BitConverter.ToUInt16(b, p);
        var w = new Tokens();
        // The transaction descriptor is always 1. Only the begin, commit and rollback requests
        // act; any other request is answered with a bare DONE instead of being carried out as on
        // SQL Server.
        var descriptor = BitConverter.GetBytes(1L);
        if (request == 5)
        {
            tx = conn.BeginTransaction();
            w.EnvChangeBytes(8, descriptor, Array.Empty<byte>());
        }
        else if (request == 7 || request == 8)
        {
            if (request == 7) tx?.Commit(); else tx?.Rollback();
            tx?.Dispose();
            tx = null;
            w.EnvChangeBytes(request == 7 ? 10 : 9, Array.Empty<byte>(), descriptor);
        }
        w.Raw(Done(0xFD, 0, 0));
        Send(w.ToArray());
    }

    void Call(byte[] b)
    {
        var r = new Reader(b, HeadersLength(b));
        int nameLen = r.UShort();
        string proc = nameLen == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "?") : r.Chars(nameLen);
        r.UShort(); // option flags
        var values = new List<KeyValuePair<string, object>>();
        while (!r.End)
        {
            string name = r.Chars(r.Byte());
            r.Byte(); // status
            values.Add(new(name, r.Value()));
        }
        // Only sp_executesql is run, and any other procedure gets error 2812 even though SQL
        // Server would run it. The parameter declaration string is skipped, output values are not
        // sent back, and the return status is always 0.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
        {
            var w = new Tokens();
            w.Error(2812, 62, 16, "Could not find stored procedure '" + proc + "'.");
            w.Raw(Done(0xFE, 0x02, 0));
            Send(w.ToArray());
            return;
        }
        var parms = new Dictionary<string, object>();
        for (int i = 2; i < values.Count; i++) parms[values[i].Key] = values[i].Value;
        Batch(Convert.ToString(values[0].Value), parms, true);
    }

    void Batch(string sql, Dictionary<string, object> parms, bool rpc)
    {
        var w = new Tokens();
        byte doneToken = rpc ? (byte)0xFF : (byte)0xFD;
        try
        {
            foreach (var result in Store.Execute(conn, tx, sql, parms))
            {
                if (result.HasRows) w.ResultSet(result);
                w.Raw(Done(doneToken, 0x10 | 0x01, result.Count, result.HasRows ? (ushort)0xC1 : (ushort)0xC3));
            }
            if (rpc) { w.Byte(0x79); w.Int(0); w.Raw(Done(0xFE, 0, 0)); }
            else w.Raw(Done(0xFD, 0, 0));
        }
        catch (Exception e) when (e is SqliteException || e is InvalidOperationException || e is FormatException)
        {
            // Every failure is reported as error 50000 with the SQLite message, rather than with
            // SQL Server's own number and text.
            w.Error(50000, 1, 16, e.Message);
            w.Raw(Done(rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0));
        }
        Send(w.ToArray());
    }

    /// <summary>DONE, DONEPROC or DONEINPROC; a count under the SELECT command (0xC1) is not a row change.</summary>
    static byte[] Done(byte token, ushort status, long count, ushort command = 0xC1)
    {
        var w = new Tokens();
        w.Byte(token); w.UShort(status); w.UShort(command); w.Raw(BitConverter.GetBytes(count));
        return w.ToArray();
    }
}
