/*
 * Builds a settings window that hosts three separate forms as borderless children, one per tab.
 * The window closes when any of those forms raises CloseFather. RefreshData is called on a form
 * whenever its tab becomes the selected one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace midevel
{
    /// <summary>
    /// 设置窗口：核算项目、会计科目、单据三页；任一页的关闭按钮关闭本窗口，切换到某页时刷新该页
    /// </summary>
    public class MideVelSetForm : Form
    {
        private TabControl tabControl1;
        private MideVelSetForm_Page1 page1;
        private MideVelSetForm_Page2 page2;
        private MideVelSetForm_Page3 page3;

        public MideVelSetForm()
        {
            Text = "设置";
            ClientSize = new Size(1010, 640);
            StartPosition = FormStartPosition.CenterParent;
            tabControl1 = new TabControl { Name = "tabControl1", Dock = DockStyle.Fill };
            Controls.Add(tabControl1);
            page1 = new MideVelSetForm_Page1();
            page2 = new MideVelSetForm_Page2();
            page3 = new MideVelSetForm_Page3();
            page1.CloseFather += Close;
            page2.CloseFather += Close;
            page3.CloseFather += Close;
            AddPage("核算项目", page1);
            AddPage("会计科目", page2);
            AddPage("单据", page3);
            tabControl1.SelectedIndexChanged += tabControl1_SelectedIndexChanged;
        }

        private void AddPage(string title, Form page)
        {
            // A Form can be placed inside another control only once TopLevel is false. Show is
            // still needed later, because a child form starts hidden.
            page.TopLevel = false;
            page.FormBorderStyle = FormBorderStyle.None;
            page.Dock = DockStyle.Fill;
            TabPage tab = new TabPage(title);
            tab.Controls.Add(page);
            tabControl1.TabPages.Add(tab);
            page.Show();
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The indexes follow the AddPage order above. The tab that is visible when the window
            // opens gets no RefreshData call from here; only later tab changes refresh a page.
            switch (tabControl1.SelectedIndex)
            {
                case 0: page1.RefreshData(); break;
                case 1: page2.RefreshData(); break;
                case 2: page3.RefreshData(); break;
            }
        }
    }
}
