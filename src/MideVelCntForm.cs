/*
 * Opens a read-only details list of every file directly inside the ACDATA folder under the
 * process's current directory, showing each file's name, size in bytes and last-write time. The
 * list is filled once in the constructor and is not refreshed afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace midevel
{
    /// <summary>
    /// 浏览：列出 ACDATA 目录下已生成的接口文件
    /// </summary>
    public class MideVelCntForm : Form
    {
        private ListView lv_files;

        public MideVelCntForm()
        {
            Text = "接口文件浏览";
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;
            lv_files = new ListView { Name = "lv_files", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            lv_files.Columns.Add("文件名", 300);
            lv_files.Columns.Add("大小", 100);
            lv_files.Columns.Add("生成时间", 160);
            Controls.Add(lv_files);
            // The path is built from the current directory, not the executable's folder. A missing
            // folder just leaves the list empty.
            string dir = Environment.CurrentDirectory + "\\ACDATA";
            if (Directory.Exists(dir))
            {
                foreach (FileInfo f in new DirectoryInfo(dir).GetFiles())
                    lv_files.Items.Add(new ListViewItem(new[] { f.Name, f.Length.ToString(), f.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") }));
            }
        }
    }
}
