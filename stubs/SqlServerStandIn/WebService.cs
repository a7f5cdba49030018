// Part of the stand-in program: a plain stand-in for the POS web service of the XLS/BLD editions, on its own port,
// over the same SQLite data as the SQL Server stand-in. Not the real server.
//   POST .../doOFSql           {"sqlStr":[[sql]...],"inParamesValue":[[[values]...]...],...}: runs each statement with
//                              its '?' values in order; answers the rows of the last query as a JSON array of flat
//                              objects, or "[]"; a failure answers {"msg":"操作失败，系统异常:..."}.
//   GET  .../getinterfacedata  ?mode=M|B|D|S|G&branchNo&sheetType&sheetNo&startDate&endDate: the POS sheet rows.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SqlServerStandIn;

public sealed class WebService
{
    static readonly JsonSerializerOptions Relaxed = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly Store store;
    readonly string database;

    // The rows of each mode, columns named as the program reads them; @from/@to are whole days.
    static readonly Dictionary<string, string> Modes = new()
    {
        ["M"] = "select '0' as check_mk,m.sheet_no,m.oper_date,m.branch_no,b.branch_name,m.sheet_amount,m.supcust_no from pos_sheet_master m left join pos_branch b on b.branch_no = m.branch_no"
              + " where m.sheet_type = @type and m.oper_date >= @from and m.oper_date < @to and (@branch = '' or instr(',' || @branch || ',', ',' || m.branch_no || ',') > 0)"
              + " and not exists (select 1 from Finance_t_Voucher v where v.sheet_no = m.sheet_no) order by m.sheet_no",
        ["B"] = "select m.branch_no,b.branch_name,m.sheet_no from pos_sheet_master m left join pos_branch b on b.branch_no = m.branch_no where m.sheet_no = @no",
        ["D"] = "select '1' as vaildata,m.sheet_no as sheetno,d.item_no,m.oper_date,d.item_clsno,c.item_clsname,m.department,m.supcust_no,s.supcust_name,"
              + "m.branch_no,b.branch_name,m.d_branch_no,db.branch_name as d_branch_name,d.tax_cost,d.tax_amount,d.cost_amount,d.sheet_amount,"
              + "printf('%.2f%%', d.in_tax_rate * 100) as in_tax_rate,printf('%.2f%%', d.sale_tax_rate * 100) as sale_tax_rate,d.pool_flag,m.pay_way,m.bank_no,m.money_no"
              + " from pos_sheet_master m inner join pos_sheet_detail d on d.sheet_no = m.sheet_no left join pos_item_cls c on c.item_clsno = d.item_clsno"
              + " left join pos_supcust s on s.supcust_no = m.supcust_no left join pos_branch b on b.branch_no = m.branch_no left join pos_branch db on db.branch_no = m.d_branch_no"
              + " where m.sheet_no = @no order by d.item_no",
        ["S"] = "select substr(s.oper_date,1,10) as sheet_date,s.oper_date as oper_date_s,s.branch_no as branch_no_s,b.branch_name as branch_name_s,s.item_no as item_no_s,"
              + "s.item_clsno as item_clsno_s,c.item_clsname as item_clsname_s,s.department as department_s,s.supcust_no as sup_no_s,p.supcust_name as sup_name_s,"
              + "s.sale_amt as sale_amt_s,s.sale_cost as sale_cost_s,s.tax_sale as tax_sale_s,s.tax_cost as tax_cost_s,printf('%.2f%%', s.item_pmrate * 100) as item_pmrate_s,"
              + "printf('%.2f%%', s.item_smrate * 100) as item_smrate_s,s.pool_flag as pool_flag_s,s.bank_no as bank_no_s,s.money_no as money_no_s"
              + " from pos_sale s left join pos_branch b on b.branch_no = s.branch_no left join pos_item_cls c on c.item_clsno = s.item_clsno left join pos_supcust p on p.supcust_no = s.supcust_no"
              + " where s.oper_date >= @from and s.oper_date < @to and (@branch = '' or instr(',' || @branch || ',', ',' || s.branch_no || ',') > 0)"
              + " and not exists (select 1 from Finance_t_Voucher v where v.sheet_no = 'PS' || s.branch_no || replace(substr(s.oper_date,1,10),'-','')) order by s.oper_date,s.branch_no,s.item_no",
        ["G"] = "select pay_way,substr(oper_date,1,10) as oper_date,sum(pay_amount) as pay_amount,branch_no from pos_payflow"
              + " where oper_date >= @from and oper_date < @to and (@branch = '' or instr(',' || @branch || ',', ',' || branch_no || ',') > 0)"
              + " group by pay_way,substr(oper_date,1,10),branch_no order by 2,4,1",
    };

    public WebService(int port, string database, Store store)
    {
        this.store = store;
        this.database = database;
        Listen(port, ctx =>
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (path.EndsWith("/doOFSql"))
                    return DoSql(JsonNode.Parse(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd()));
                if (path.EndsWith("/getinterfacedata"))
                    return Detail(ctx.Request.QueryString);
                return Failure("unknown service " + path);
            }
            catch (Exception e)
            {
                return Failure(e.Message);
            }
        });
    }

    /// <summary>Serves 127.0.0.1:port on a background thread, answering each request with the JSON text of answer.</summary>
    public static void Listen(int port, Func<HttpListenerContext, string> answer)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var ctx = listener.GetContext();
                var bytes = Encoding.UTF8.GetBytes(answer(ctx));
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes);
                ctx.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    static string Failure(string message) => new JsonObject { ["msg"] = "操作失败，系统异常:" + message }.ToJsonString(Relaxed);

    /// <summary>Runs the statements in one transaction; each '?' takes the next of its statement's values.</summary>
    string DoSql(JsonNode request)
    {
        var statements = request["sqlStr"].AsArray();
        var values = request["inParamesValue"]?.AsArray() ?? new JsonArray();
        using var conn = store.Open(database);
        using var tx = conn.BeginTransaction();
        StatementResult last = null;
        for (int i = 0; i < statements.Count; i++)
        {
            var flat = new List<object>();
            if (i < values.Count)
                foreach (var row in values[i].AsArray())
                    foreach (var v in row?.AsArray() ?? new JsonArray())
                        flat.Add(v == null ? DBNull.Value : v.GetValueKind() == JsonValueKind.Number ? v.GetValue<double>() : v.ToString());
            var parms = new Dictionary<string, object>();
            var sql = new StringBuilder();
            string text = (string)statements[i][0];
            for (int c = 0; c < text.Length; c++)
            {
                if (text[c] == '\'')
                {
                    int end = text.IndexOf('\'', c + 1);
                    if (end < 0) end = text.Length - 1;
                    sql.Append(text, c, end - c + 1);
                    c = end;
                }
                else if (text[c] == '?')
                {
                    if (parms.Count >= flat.Count) throw new InvalidOperationException("参数个数不足: " + text);
                    parms["@p" + parms.Count] = flat[parms.Count];
                    sql.Append("@p" + (parms.Count - 1));
                }
                else sql.Append(text[c]);
            }
            foreach (var r in Store.Execute(conn, tx, sql.ToString(), parms))
                if (r.HasRows) last = r;
        }
        tx.Commit();
        return Rows(last);
    }

    string Detail(System.Collections.Specialized.NameValueCollection q)
    {
        string mode = q["mode"] ?? "";
        if (!Modes.TryGetValue(mode, out var sql)) return Failure("mode " + mode);
        string to = DateTime.TryParse(q["endDate"], out var end) ? end.AddDays(1).ToString("yyyy-MM-dd") : "";
        using var conn = store.Open(database);
        var parms = new Dictionary<string, object>
        {
            ["@type"] = q["sheetType"] ?? "", ["@no"] = q["sheetNo"] ?? "", ["@branch"] = q["branchNo"] ?? "",
            ["@from"] = q["startDate"] ?? "", ["@to"] = to,
        };
        return Rows(Store.Execute(conn, null, sql, parms).Last());
    }

    static string Rows(StatementResult result)
    {
        var list = new JsonArray();
        foreach (var row in result?.Rows ?? new List<object[]>())
        {
            var o = new JsonObject();
            for (int i = 0; i < row.Length; i++)
                o[result.Names[i]] = row[i] is DBNull ? null : JsonValue.Create(row[i] is string s ? s : Convert.ToString(row[i], System.Globalization.CultureInfo.InvariantCulture));
            list.Add(o);
        }
        return list.ToJsonString(Relaxed);
    }
}
