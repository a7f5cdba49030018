using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MideVel.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in of stubs/ on a free local port with a fresh data folder, loaded with the
    /// program's schema, the POS tables and the sample rows; stops it on Dispose.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// Five levels up from the test binaries' folder; the stub, its build output and the schema
        /// script are all found from here.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));
        public readonly int Port = FreePort();
        readonly string data = Path.Combine(Path.GetTempPath(), "midevel_sql_" + Guid.NewGuid().ToString("N"));
        readonly Process process;

        public StandIn(string extraInit = null)
        {
            string stub = Path.Combine(Root, "stubs", "SqlServerStandIn");
            // The three scripts run in this order only when database midevel is new in the data
            // folder. extraInit is appended as it stands, so it must begin with a space.
            string init = "midevel=" + Path.Combine(Root, "src", "sql", "MideVel_Schema.sql") + "," + Path.Combine(stub, "pos.sql") + "," + Path.Combine(stub, "sample.sql");
            var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(stub, "bin", "Release", "net10.0", "SqlServerStandIn.dll") + "\" --port " + Port
                + " --data \"" + data + "\" --init \"" + init + "\"" + (extraInit ?? ""))
            { UseShellExecute = false, RedirectStandardOutput = true };
            process = Process.Start(psi);
            // Blocks until the child writes its first line.
            if (!process.StandardOutput.ReadLine().Contains("listening")) throw new InvalidOperationException("stand-in did not start");
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick an unused port, which is read back and released.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Runs one query on the stand-in's database, as a test's own check.</summary>
        public System.Data.DataTable Query(string sql, string database = "midevel")
        {
            using (var c = new System.Data.SqlClient.SqlConnection("server=127.0.0.1," + Port + ";uid=YOUR_DB_USER;pwd=YOUR_DB_PASSWORD;database=" + database))
            {
                var dt = new System.Data.DataTable();
                new System.Data.SqlClient.SqlDataAdapter(sql, c).Fill(dt);
                return dt;
            }
        }

        public void Dispose()
        {
            try { process.Kill(); process.WaitForExit(5000); } catch (InvalidOperationException) { }
            Thread.Sleep(100);
            // A delete that fails with IOException leaves the folder in place.
            try { Directory.Delete(data, true); } catch (IOException) { }
        }
    }
}
