// Stand-in for SQL Server: listens on 127.0.0.1 and speaks enough TDS for Mono's SqlClient, handing the SQL to
// one SQLite database per database name in the data folder. Not the real server.
//   dotnet SqlServerStandIn.dll --port 14330 --user U --password P --data DIR [--init DB=a.sql,b.sql]...
// The --init scripts run only when that database does not exist yet.
//   [--kee PORT --kee-account DBID:USER:PASSWORD:BOOK] also serves the Kingdee cloud Web API stand-in on PORT.
//   [--web PORT --web-db DB] also serves the POS web service stand-in of the XLS/BLD editions on PORT over database DB.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        var opts = new Dictionary<string, List<string>>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (!opts.TryGetValue(args[i], out var list)) opts[args[i]] = list = new List<string>();
            list.Add(args[i + 1]);
        }
        string Opt(string name, string dflt) => opts.TryGetValue(name, out var v) ? v[0] : dflt;
        int port = int.Parse(Opt("--port", "14330"));
        var store = new Store(Path.GetFullPath(Opt("--data", "data")));
        foreach (string init in opts.GetValueOrDefault("--init") ?? new List<string>())
        {
            string db = init.Substring(0, init.IndexOf('='));
            // Scripts build a new database only; an existing one keeps its data.
            if (store.Exists(db)) continue;
            foreach (string file in init.Substring(db.Length + 1).Split(','))
                store.RunScript(db, File.ReadAllText(file));
        }
        if (opts.ContainsKey("--kee"))
            new KingdeeServer(int.Parse(Opt("--kee", "")), Opt("--kee-account", ""), store);
        if (opts.ContainsKey("--web"))
            new WebService(int.Parse(Opt("--web", "")), Opt("--web-db", "midevel"), store);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
        string user = Opt("--user", "YOUR_DB_USER"), password = Opt("--password", "YOUR_DB_PASSWORD");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            var session = new TdsSession(client, store, user, password);
            new Thread(session.Run) { IsBackground = true }.Start();
        }
    }
}
