using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using midevel;
using midevel.GalreBex;

namespace MideVel.Tests
{
    /// <summary>
    /// Starts the main window as Program.Main does, in a folder of its own holding MideVel.ini.
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "midevel_app_" + Guid.NewGuid().ToString("N"));
        public MideVelForm Form;
        readonly string oldDir = Environment.CurrentDirectory;

        public AppHost(string ini)
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "MideVel.ini"), ini, Encoding.GetEncoding("GB2312"));
            Environment.CurrentDirectory = Dir;
            MideVel_Factory.finance = null;
        }

        public static string Ini(string port, string interfaceType = "金蝶K3 V10.x", string extra = "")
        {
            return "[app_env]\r\nVsersionSet=PRO\r\nSeverNameSet=127.0.0.1\r\nPortSet=" + port + "\r\nDatabaseSet=midevel\r\nInterfaceType="
                + interfaceType + "\r\nGroupBySubject=NO\r\nOneVoucherNum=NO\r\nNextVoucherNum=1\r\nbl_project=true\r\n" + extra;
        }

        /// <summary>Opens the window; returns the texts of the message boxes it showed meanwhile.</summary>
        public System.Collections.Generic.List<string> Start()
        {
            return Ui.Run(() => { Form = new MideVelForm(); Form.Show(); Pump(300); });
        }

        public static void Pump(int ms)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        public T Get<T>(string field)
        {
            return (T)typeof(MideVelForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void Dispose()
        {
            if (Form != null) { Form.Hide(); Form.Dispose(); }
            Environment.CurrentDirectory = oldDir;
            MideVel_Factory.finance = null;
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
