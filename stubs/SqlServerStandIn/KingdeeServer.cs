// Part of the stand-in program: a plain stand-in for the Kingdee cloud Web API server (a host program these
// machines lack), on its own port. It checks logins against the one account it was started with and keeps the
// GL_VOUCHER models that BatchSave receives in the SQLite database "kingdee" (table kee_voucher). Not the real server.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace SqlServerStandIn;

public sealed class KingdeeServer
{
    readonly Store store;
    readonly string dbId, user, password, book;
    readonly HashSet<string> sessions = new();

    /// <summary>account: "dbId:user:password:accountBook".</summary>
    public KingdeeServer(int port, string account, Store store)
    {
        var parts = account.Split(':');
        (dbId, user, password, book) = (parts[0], parts[1], parts[2], parts[3]);
        this.store = store;
        if (!store.Exists("kingdee"))
            store.RunScript("kingdee", "create table kee_voucher (number varchar(20), book varchar(40), voucher_date varchar(20), lines int, debit decimal(18,2), model nvarchar(4000))");
        WebService.Listen(port, Answer);
    }

    string Answer(HttpListenerContext ctx)
    {
        try
        {
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var args = JsonNode.Parse(body)["parameters"].AsArray();
            string path = ctx.Request.Url.AbsolutePath;
            if (path.EndsWith("AuthService.ValidateUser.common.kdsvc"))
                return Login(args, ctx);
            if (path.EndsWith("DynamicFormService.BatchSave.common.kdsvc"))
                return sessions.Contains(ctx.Request.Cookies["kdservice-sessionid"]?.Value ?? "")
                    ? BatchSave((string)args[0], (string)args[1]) : Failure(new[] { ("", "会话信息已丢失，请重新登录") });
            return Failure(new[] { ("", "unknown service " + path) });
        }
        catch (Exception e) when (e is System.Text.Json.JsonException || e is InvalidOperationException || e is NullReferenceException)
        {
            return Failure(new[] { ("", e.Message) });
        }
    }

    string Login(JsonArray args, HttpListenerContext ctx)
    {
        bool ok = (string)args[0] == dbId && (string)args[1] == user && (string)args[2] == password;
        if (ok)
        {
            string session = Guid.NewGuid().ToString("N");
            lock (sessions) sessions.Add(session);
            ctx.Response.SetCookie(new Cookie("kdservice-sessionid", session, "/"));
        }
        return new JsonObject { ["LoginResultType"] = ok ? 1 : 0, ["Message"] = ok ? "" : "用户名或密码错误" }.ToJsonString();
    }

    /// <summary>Checks each model (lines, debits equal credits, the account book) and stores the good ones.</summary>
    string BatchSave(string formId, string data)
    {
        // Only the GL_VOUCHER form is accepted here, while the real server saves other forms
        // through the same call.
        if (formId != "GL_VOUCHER") return Failure(new[] { ("FormId", "不支持的表单" + formId) });
        var models = JsonNode.Parse(data)["Model"]?.AsArray() ?? new JsonArray();
        var errors = new List<(string, string)>();
        var saved = new JsonArray();
        if (models.Count == 0) errors.Add(("Model", "没有凭证数据"));
        for (int i = 0; i < models.Count; i++)
        {
            var m = models[i];
            var lines = m["FEntity"]?.AsArray() ?? new JsonArray();
            decimal debit = lines.Sum(l => Amount(l["FDEBIT"])), credit = lines.Sum(l => Amount(l["FCREDIT"]));
            string modelBook = (string)m["FAccountBookID"]?["FNumber"] ?? "";
            int before = errors.Count;
            if (lines.Count == 0) errors.Add(("FEntity", "第" + (i + 1) + "张凭证没有分录"));
            if (debit != credit) errors.Add(("FDEBIT", "第" + (i + 1) + "张凭证借贷不平：借方" + debit + "，贷方" + credit));
            if (modelBook != book) errors.Add(("FAccountBookID", "账簿[" + modelBook + "]不存在"));
            if (errors.Count > before) continue;
            using var conn = store.Open("kingdee");
            long count = (long)Store.Execute(conn, null, "select count(*) from kee_voucher", new()).First().Rows[0][0];
            string number = "记-" + (count + 1).ToString("0000");
            Store.Execute(conn, null, "insert into kee_voucher values (@n, @b, @d, @l, @a, @m)", new()
            {
                ["@n"] = number, ["@b"] = modelBook, ["@d"] = (string)m["FDate"] ?? "", ["@l"] = (long)lines.Count, ["@a"] = (double)debit, ["@m"] = m.ToJsonString()
            }).ToList();
            saved.Add(new JsonObject { ["Id"] = count + 1, ["Number"] = number, ["DIndex"] = i });
        }
        if (errors.Count > 0) return Failure(errors.ToArray());
        return Reply(true, new JsonArray(), saved);
    }

    static decimal Amount(JsonNode n)
    {
        if (n == null) return 0;
        return decimal.TryParse(n.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var v) ? Math.Round(v, 2) : 0;
    }

    static string Failure((string field, string message)[] errors)
    {
        var list = new JsonArray();
        for (int i = 0; i < errors.Length; i++)
            list.Add(new JsonObject { ["FieldName"] = errors[i].field, ["Message"] = errors[i].message, ["DIndex"] = 0 });
        return Reply(false, list, new JsonArray());
    }

    static string Reply(bool ok, JsonArray errors, JsonArray saved)
    {
        return new JsonObject
        {
            ["Result"] = new JsonObject
            {
                ["ResponseStatus"] = new JsonObject { ["IsSuccess"] = ok, ["Errors"] = errors, ["SuccessEntitys"] = saved }
            }
        }.ToJsonString();
    }
}
