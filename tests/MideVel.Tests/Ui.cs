using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MideVel.Tests
{
    /// <summary>
    /// Runs an action on this thread while a timer closes every message box it opens (under Mono a
    /// MessageBox is a Form in Application.OpenForms) and records their texts.
    /// </summary>
    public static class Ui
    {
        public static List<string> Run(Action action, Func<Form, bool> closeAlso = null)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f.GetType().Name == "MessageBoxForm" || (closeAlso != null && closeAlso(f)))
                    {
                        texts.Add(f.GetType().Name == "MessageBoxForm" ? MessageText(f) : f.Text);
                        f.Close();
                    }
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }

        static string MessageText(Form f)
        {
            var field = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field != null ? Convert.ToString(field.GetValue(f)) : f.Text;
        }
    }
}
