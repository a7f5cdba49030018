using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MideVel.Tests
{
    /// <summary>
    /// Runs an action on this thread while a timer answers every message box it opens with its first button
    /// (OK/Yes; under Mono a MessageBox is a Form in Application.OpenForms) and records their texts. Any other
    /// modal dialog is handed to onDialog at each tick until it closes it, the last opened first.
    /// </summary>
    public static class Ui
    {
        public static List<string> Run(Action action, Action<Form> onDialog = null)
        {
            var texts = new List<string>();
            var seen = new HashSet<Form>();
            Form busy = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToList())
                {
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        if (!seen.Add(f)) continue;
                        texts.Add(MessageText(f));
                        var buttons = AllControls(f).OfType<Button>().OrderBy(b => b.Left).ToList();
                        var button = buttons.FirstOrDefault(b => b.DialogResult == DialogResult.OK || b.DialogResult == DialogResult.Yes
                            || new[] { "OK", "Yes", "&Yes" }.Contains(b.Text)) ?? buttons.FirstOrDefault();
                        if (button != null) button.PerformClick(); else f.Close();
                    }
                    else if (f.Modal && f.TopLevel && onDialog != null && !seen.Contains(f) && busy == null)
                    {
                        // Run outside this tick, so that message boxes the handler opens are answered too.
                        busy = f;
                        f.BeginInvoke(new Action(() =>
                        {
                            try { onDialog(f); }
                            finally { if (!f.Visible) seen.Add(f); busy = null; }
                        }));
                    }
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }

        public static IEnumerable<Control> AllControls(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (var d in AllControls(child)) yield return d;
            }
        }

        /// <summary>A mouse click on a button: its Click handlers run (PerformClick refuses buttons on embedded forms under Mono).</summary>
        public static void Click(Button button)
        {
            typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
        }

        static string MessageText(Form f)
        {
            var field = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field != null ? Convert.ToString(field.GetValue(f)) : f.Text;
        }
    }
}
