// Part of the SQL Server stand-in: runs T-SQL batches on SQLite, rewriting only the forms the program sends:
// several statements in one batch, "IF [not] EXISTS (...) begin ... end", "delete <table> where" and
// "int identity(1,1)"; text columns compare without case, as under SQL Server's default collation. Not the real server.
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>One result of a statement: its columns and rows, or only a count of the rows it changed.</summary>
public sealed class StatementResult
{
    public List<string> Names = new();
    public List<Type> Types = new();
    public List<object[]> Rows = new();
    public bool HasRows;
    public int Count;
}

public sealed class Store
{
    readonly string dir;

    public Store(string dir)
    {
        this.dir = dir;
        Directory.CreateDirectory(dir);
    }

    /// <summary>
    /// Each database name maps to a lower-cased SQLite file. Open creates that file when it is
    /// missing, so a database that was never built opens empty instead of failing as it would on
    /// SQL Server.
    /// </summary>
    string File(string database) => Path.Combine(dir, database.ToLowerInvariant() + ".db");

    public bool Exists(string database) => System.IO.File.Exists(File(database));

    public SqliteConnection Open(string database)
    {
        var conn = new SqliteConnection("Data Source=" + File(database) + ";Default Timeout=30");
        conn.Open();
        using var pragma = conn.CreateCommand();
        pragma.CommandText = "PRAGMA journal_mode=WAL; PRAGMA busy_timeout=30000;";
        pragma.ExecuteNonQuery();
        return conn;
    }

    public void RunScript(string database, string sql)
    {
        using var conn = Open(database);
        foreach (var _ in Execute(conn, null, sql, new Dictionary<string, object>())) { }
    }

    /// <summary>Runs every statement of a batch in order, yielding one result each.</summary>
    public static IEnumerable<StatementResult> Execute(SqliteConnection conn, SqliteTransaction tx, string batch, Dictionary<string, object> parms)
    {
        int pos = 0;
        while (true)
        {
            while (pos < batch.Length && (char.IsWhiteSpace(batch[pos]) || batch[pos] == ';')) pos++;
            if (pos >= batch.Length) yield break;
            if (string.CompareOrdinal(batch, pos, "--", 0, 2) == 0)
            {
                int eol = batch.IndexOf('\n', pos);
                pos = eol < 0 ? batch.Length : eol + 1;
                continue;
            }
            var m = Regex.Match(batch.Substring(pos), @"^IF\s+(NOT\s+)?EXISTS\s*\(", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                int open = pos + m.Length - 1;
                int close = MatchParen(batch, open);
                string test = batch.Substring(open + 1, close - open - 1);
                bool exists = Convert.ToInt64(Scalar(conn, tx, "select exists(" + test + ")", parms)) != 0;
                pos = close + 1;
                string body;
                var b = Regex.Match(batch.Substring(pos), @"^\s*begin\b", RegexOptions.IgnoreCase);
                if (b.Success)
                {
                    int start = pos + b.Length;
                    // The body ends at the first word end. A nested begin...end block is therefore
                    // cut short, and an ELSE branch is not understood, whereas SQL Server allows
                    // both.
                    int end = FindWord(batch, start, "end");
                    body = batch.Substring(start, end - start);
                    pos = end + 3;
                }
                else
                {
                    int end = StatementEnd(batch, pos);
                    body = batch.Substring(pos, end - pos);
                    pos = end;
                }
                if (exists == (m.Groups[1].Length == 0))
                    foreach (var r in Execute(conn, tx, body, parms)) yield return r;
                continue;
            }
            int stop = StatementEnd(batch, pos);
            string stmt = batch.Substring(pos, stop - pos);
            pos = stop;
            yield return Run(conn, tx, Rewrite(stmt), parms);
        }
    }

    static string Rewrite(string stmt)
    {
        stmt = Regex.Replace(stmt, @"^\s*delete\s+(?!from\b)", "delete from ", RegexOptions.IgnoreCase);
        if (Regex.IsMatch(stmt, @"^\s*create\s+table\b", RegexOptions.IgnoreCase))
            stmt = Regex.Replace(stmt, @"\b(n?var)?char\s*\(\s*\d+\s*\)", "$0 collate nocase", RegexOptions.IgnoreCase);
        // Identity columns in any other form, such as bigint or another seed, are not rewritten
        // and get no automatic numbering here, though SQL Server numbers them.
        stmt = Regex.Replace(stmt, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)\s+primary\s+key", "integer primary key autoincrement", RegexOptions.IgnoreCase);
        return stmt;
    }

    static SqliteCommand Command(SqliteConnection conn, SqliteTransaction tx, string sql, Dictionary<string, object> parms)
    {
        var cmd = conn.CreateCommand();
        cmd.Transaction = tx;
        cmd.CommandText = sql;
        foreach (var p in parms)
            if (Regex.IsMatch(sql, Regex.Escape(p.Key) + @"\b", RegexOptions.IgnoreCase))
                cmd.Parameters.AddWithValue(p.Key, p.Value is decimal d ? (double)d : p.Value ?? DBNull.Value);
        return cmd;
    }

    static object Scalar(SqliteConnection conn, SqliteTransaction tx, string sql, Dictionary<string, object> parms)
    {
        using var cmd = Command(conn, tx, sql, parms);
        return cmd.ExecuteScalar();
    }

    static StatementResult Run(SqliteConnection conn, SqliteTransaction tx, string sql, Dictionary<string, object> parms)
    {
        using var cmd = Command(conn, tx, sql, parms);
        using var reader = cmd.ExecuteReader();
        var result = new StatementResult();
        if (reader.FieldCount == 0)
        {
            result.Count = Math.Max(0, reader.RecordsAffected);
            return result;
        }
        result.HasRows = true;
        for (int i = 0; i < reader.FieldCount; i++)
        {
            result.Names.Add(reader.GetName(i));
            result.Types.Add(DeclaredType(reader.GetDataTypeName(i)));
        }
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            result.Rows.Add(row);
        }
        // A column without a declared type (an expression) takes the type of its first value.
        for (int i = 0; i < result.Types.Count; i++)
        {
            if (result.Types[i] != null) continue;
            var first = result.Rows.Select(r => r[i]).FirstOrDefault(v => v is not DBNull);
            result.Types[i] = first is long ? typeof(long) : first is double ? typeof(double) : typeof(string);
        }
        result.Count = result.Rows.Count;
        return result;
    }

    static Type DeclaredType(string declared)
    {
        string t = (declared ?? "").ToLowerInvariant();
        if (t == "" || t == "blob") return null;
        if (t.Contains("int")) return typeof(long);
        // Every column comes back as a 64-bit integer, a double or a string. Decimal values
        // therefore lose exactness, and bit and date columns arrive as text, while SQL Server
        // keeps the declared types.
        if (t.Contains("dec") || t.Contains("num") || t.Contains("real") || t.Contains("float") || t.Contains("double") || t.Contains("money")) return typeof(double);
        return typeof(string);
    }

    static int MatchParen(string s, int open)
    {
        int depth = 0;
        for (int i = open; i < s.Length; i++)
        {
            if (s[i] == '\'') i = SkipQuote(s, i);
            else if (s[i] == '(') depth++;
            else if (s[i] == ')' && --depth == 0) return i;
        }
        throw new InvalidOperationException("Incorrect syntax: missing ')'");
    }

    static int FindWord(string s, int from, string word)
    {
        for (int i = from; i < s.Length; i++)
        {
            if (s[i] == '\'') { i = SkipQuote(s, i); continue; }
            if (string.Compare(s, i, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) == 0
                && (i == 0 || !char.IsLetterOrDigit(s[i - 1])) && (i + word.Length >= s.Length || !char.IsLetterOrDigit(s[i + word.Length])))
                return i;
        }
        throw new InvalidOperationException("Incorrect syntax: missing " + word);
    }

    static int StatementEnd(string s, int from)
    {
        for (int i = from; i < s.Length; i++)
        {
            if (s[i] == '\'') i = SkipQuote(s, i);
            else if (s[i] == ';') return i;
        }
        return s.Length;
    }

    static int SkipQuote(string s, int open)
    {
        for (int i = open + 1; i < s.Length; i++)
        {
            if (s[i] != '\'') continue;
            if (i + 1 < s.Length && s[i + 1] == '\'') { i++; continue; }
            return i;
        }
        return s.Length;
    }
}
