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
            // The Excel templates the program ships beside MideVel.exe.
            foreach (var template in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.xls"))
                File.Copy(template, Path.Combine(Dir, Path.GetFileName(template)));
            Environment.CurrentDirectory = Dir;
            // Process-wide state that one program run keeps: the exporter and the long connection.
            MideVel_Factory.finance = null;
            Km_SqlHelper.ib_conn = false;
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

        /// <summary>Chooses the sheet type for 2026-12-01, the day of the sample data, as a user does: dates, then type.</summary>
        public void Choose(string sheetType)
        {
            var day = new DateTime(2026, 12, 1);
            Get<DateTimePicker>("dtp_from").Value = day;
            Get<DateTimePicker>("dtp_to").Value = day;
            Get<DateTimePicker>("dateTimePicker3").Value = day;
            var sheet = Get<ComboBox>("cbx_sheet");
            sheet.SelectedValue = sheetType == "JH" ? "PA" : "JH";
            sheet.SelectedValue = sheetType;
        }

        /// <summary>Clicks a button and waits until the window is enabled again after its worker thread.</summary>
        public System.Collections.Generic.List<string> Click(string button, Action<Form> onDialog = null)
        {
            return Ui.Run(() =>
            {
                Get<Button>(button).PerformClick();
                Pump(200);
                var end = DateTime.Now.AddSeconds(30);
                while (!Get<Button>("btn_close").Enabled && DateTime.Now < end) Pump(50);
            }, onDialog);
        }

        /// <summary>Ticks every sheet of the type on 2026-12-01, queries and converts them.</summary>
        public void Convert(string sheetType)
        {
            Choose(sheetType);
            Get<CheckBox>("cbx_all").Checked = true;
            Click("btn_select");
            Click("btn__tran");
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
