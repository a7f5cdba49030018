/*
 * Shows a modal picker whose mode comes from the parm string: a checkable tree of item classes for
 * "ItemClass", or a grid with the designer's "choose" checkbox column for "ProjectType" and
 * "Branch". The constructors that take selectedNOs split that comma list into selectedNo, and
 * IniChooseType then fills the tree or grid from MideVelDao and pre-ticks matching codes. On load
 * a CheckBox is laid over the grid's first header cell, and clicking it ticks or clears every row.
 * Pressing OK appends the ticked entries to rtnDT, whose columns come from dtOrg. In grid modes
 * the ticked codes are also joined into rtnString.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
namespace midevel
{
    public partial class Km_SelectForm : Form
    {
        /// <summary>
        /// Set by btnOK_Click to the ticked codes joined with commas, or "" when none are ticked.
        /// </summary>
        public string rtnString { get; set; }
        /// <summary>
        /// Must be non-null and hold the columns that btnOK_Click and GetTreeNode write
        /// (ProType_Id, Subject_ID, Sequence, branch_no, branch_name, ItemCls_Id, ItemCls_Name)
        /// before OK is pressed; only the four-argument constructor sets it.
        /// </summary>
        public DataTable rtnDT { get; set; }
        private string parmString { get; set; }
        /// <summary>
        /// Empty entries are dropped, so "a,,b" gives {"a","b"}, and a null list gives an empty
        /// array.
        /// </summary>
        private string[] selectedNo { get; set; }
        public Km_SelectForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the mode untrimmed and loads no rows, because IniChooseType is not called here.
        /// </summary>
        public Km_SelectForm(string parm)
        {
            InitializeComponent();
            parmString = parm;
        }

        public Km_SelectForm(string parm,string selectedNOs)
        {
            InitializeComponent();
            dgv_select.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // IniChooseType receives the untrimmed parm, while btnOK_Click and
            // dgv_select_CellClick compare against this trimmed copy.
            parmString = parm.Trim();
            if (selectedNOs == null)
            {
                selectedNOs = "";
            }
            selectedNo = selectedNOs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // subID is still null here, so in Branch mode the tip label shows and clicks on the
            // choose column are limited to a single choice.
            IniChooseType(parm);
        }

        public Km_SelectForm(string parm,string subId, string selectedNOs,DataTable dtOrg)
        {
            try
            {
                InitializeComponent();
                dgv_select.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                parmString = parm.Trim();
                // subID must be set before IniChooseType runs, because Branch mode reads it to
                // decide whether the tip label shows.
                subID = subId.Trim();
                if (selectedNOs == null)
                {
                    selectedNOs = "";
                }
                selectedNo = selectedNOs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                IniChooseType(parm);
                // Clone copies only dtOrg's columns, not its rows, so rtnDT starts empty.
                rtnDT = dtOrg.Clone();
               
            }
            catch (Exception ex)
            {
                // Any failure, such as a null argument or a failed load, only produces a message
                // box, and the form can still open partly built.
                MessageBox.Show("初始化窗口异常:"+ex.Message, "异常提示");
            }
        }

        

        private string err;
        /// <summary>
        /// A value of "1" keeps the header checkbox visible, hides the Branch tip and turns off
        /// single-choice clicking; it is also copied into Subject_ID of the result rows.
        /// </summary>
        private string subID;

        /// <summary>
        /// Each call creates three new text columns and then, by mode, either builds the tree or
        /// adds columns and rows to the grid next to "choose". That column's TrueValue and
        /// FalseValue are the strings "1" and "0", so every tick is set and tested as a string.
        /// </summary>
        private void IniChooseType(string type)
        {
            textColumnNo = new DataGridViewTextBoxColumn();
            textColumnName = new DataGridViewTextBoxColumn();
            textColumnOther = new DataGridViewTextBoxColumn();
            int j = 0;
            lb_tip.Visible = false;
            // Tree mode hides the grid and returns early, so the new text columns are never added.
            if (type == "ItemClass")
            {
                IniTreeView();
                tv_itemcls.Visible = true;
                dgv_select.Visible = false;
                return;
            }
            else if (type == "ProjectType")
            {
                tv_itemcls.Visible = false;
                dgv_select.Visible = true;
                textColumnNo.HeaderText = "核算项目类别名称";
                textColumnNo.Name = "protype_name";
                textColumnNo.DataPropertyName = "protype_name";
                textColumnNo.Width = 150;
                dgv_select.Columns.Add(textColumnNo);

                textColumnName.HeaderText = "自定义转凭证名称";
                textColumnName.Name = "protype_voucher";
                textColumnName.DataPropertyName = "protype_voucher";
                textColumnName.Width = 200;
                dgv_select.Columns.Add(textColumnName);

                textColumnOther.HeaderText = "核算项目类别编码";
                textColumnOther.Name = "protype_id";
                textColumnOther.DataPropertyName = "protype_id";
                // Hidden from view but kept so btnOK_Click can read each row's id.
                textColumnOther.Visible = false;
                dgv_select.Columns.Add(textColumnOther);

                DataTable dt=MideVelDao.GetProjectTypeList(ref err);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    j = dgv_select.Rows.Add();
                    dgv_select.Rows[j].Cells["choose"].Value = "0";
                    dgv_select.Rows[j].Cells["protype_name"].Value = dt.Rows[i]["protype_name"].ToString().Trim();
                    dgv_select.Rows[j].Cells["protype_voucher"].Value = dt.Rows[i]["protype_voucher"].ToString().Trim();
                    dgv_select.Rows[j].Cells["protype_id"].Value = dt.Rows[i]["protype_id"].ToString().Trim();
                    dgv_select.Rows[j].Cells["choose"].Value = "0";
                    // Ticks the row when its trimmed protype_id is in selectedNo; for example,
                    // selectedNo {"03","07"} ticks the rows with ids 03 and 07.
                    if (selectedNo.Length >0 &&
                        Array.IndexOf(selectedNo, dt.Rows[i]["protype_id"].ToString().Trim()) >= 0)
                    {
                        dgv_select.Rows[j].Cells["choose"].Value = "1";
                    }
                }
            }
            else if (type== "Branch")
            {
                tv_itemcls.Visible = false;
                dgv_select.Visible = true;
                if (subID != "1")
                {
                    lb_tip.Visible = true;
                }
                textColumnNo.HeaderText = "门店";
                textColumnNo.Name = "branch_no";
                textColumnNo.DataPropertyName = "branch_no";
                textColumnNo.Width = 150;
                // Hidden column that holds jxc_id for btnOK_Click; only branch_name is shown.
                textColumnNo.Visible = false;
                dgv_select.Columns.Add(textColumnNo);

                textColumnName.HeaderText = "门店";
                textColumnName.Name = "branch_name";
                textColumnName.DataPropertyName = "branch_name";
                textColumnName.Width = 300;
                textColumnName.ReadOnly = true;
                dgv_select.Columns.Add(textColumnName);
                DataTable dt = MideVelDao.GetBranchList(ref err);
                // The synthetic "*" row is added only when at least one branch is loaded;
                // otherwise the grid stays empty.
                if (dt.Rows.Count > 0)
                {
                    //datagridview 添加一行
                    j = dgv_select.Rows.Add();
                    // Row 0 can be indexed directly because this is the first row added, so j is 0
                    // here.
                    dgv_select.Rows[0].Cells["branch_no"].Value = "*";
                    dgv_select.Rows[0].Cells["branch_name"].Value = "[*]所有仓库";
                    dgv_select.Rows[0].Cells["choose"].Value = "0";
                    // A "*" in selectedNo ticks the all-warehouses row; real branches are still
                    // ticked by their own ids.
                    if (Array.IndexOf(selectedNo, "*") >= 0)
                    {
                        dgv_select.Rows[j].Cells["choose"].Value = "1";
                    }
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        j = dgv_select.Rows.Add();
                        dgv_select.Rows[j].Cells["branch_no"].Value = dt.Rows[i]["jxc_id"].ToString().Trim();
                        dgv_select.Rows[j].Cells["branch_name"].Value = dt.Rows[i]["jxc_name"].ToString().Trim();
                        dgv_select.Rows[j].Cells["choose"].Value = "0";
                        if (selectedNo.Length > 0 &&
                            Array.IndexOf(selectedNo, dt.Rows[i]["jxc_id"].ToString().Trim()) >= 0)
                        {
                            dgv_select.Rows[j].Cells["choose"].Value = "1";
                        }
                    }
                }
            }

        }

        private void Km_ScaleForm_Load(object sender, EventArgs e)
        {
            AddHeaderCheckBox();
            // Attached after AddHeaderCheckBox so that painting always finds HeaderCheckBox
            // already created.
            this.dgv_select.CellPainting +=new DataGridViewCellPaintingEventHandler(dgv_select_CellPainting);
            HeaderCheckBox.MouseClick +=new MouseEventHandler(HeaderCheckBox_MouseClick);
        }

        /// <summary>
        /// Walks the grid top to bottom, so codes come out in grid order; for example, ticked ids
        /// 02 and 05 build ",02,05", which becomes rtnString "02,05". New rows are appended to
        /// whatever rtnDT already holds.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            string strRestr = "";
            rtnString = "";
            // In tree mode only rtnDT is filled, and rtnString stays "".
            if (parmString == "ItemClass")
            {
                GetTreeNode(tv_itemcls.Nodes);
            }
            else
            {
                for (int i = 0; i < dgv_select.RowCount; i++)
                {
                    // A cell that was never assigned has a null Value, and only the string "1"
                    // counts as ticked.
                    if (dgv_select.Rows[i].Cells["choose"].Value != null && dgv_select.Rows[i].Cells["choose"].Value.ToString() == "1")
                    {
                        if (parmString == "ProjectType")
                        {
                            string proType_Id = dgv_select.Rows[i].Cells["protype_id"].Value.ToString().Trim();
                            DataRow dr=rtnDT.NewRow();
                            dr["ProType_Id"] = proType_Id;
                            dr["Subject_ID"] = subID;
                            // Numbered from the current row count, so with an empty rtnDT the
                            // ticked rows get 1, 2, 3 in grid order.
                            dr["Sequence"] = rtnDT.Rows.Count +1;
                            rtnDT.Rows.Add(dr);
                            strRestr += "," + proType_Id;
                        }
                        else if (parmString == "Branch")
                        {
                            string jxc_id = dgv_select.Rows[i].Cells["branch_no"].Value.ToString().Trim();
                            string jxc_name = dgv_select.Rows[i].Cells["branch_name"].Value.ToString().Trim();
                            DataRow dr = rtnDT.NewRow();
                            dr["branch_no"] = jxc_id;
                            dr["branch_name"] = jxc_name;
                            rtnDT.Rows.Add(dr);
                            // If the "*" row is ticked, it is returned like any other row, with
                            // branch_no "*".
                            strRestr += "," + jxc_id;

                        }

                    }
                }
            }
            if (strRestr.Length> 0)
            {
                rtnString = strRestr.Substring(1);
            }
            // Setting DialogResult closes the modal form with OK.
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Reports DialogResult.No rather than Cancel, so callers tell the outcomes apart by OK
            // versus No.
            this.DialogResult = DialogResult.No;
        }

        /// <summary>
        /// A plain CheckBox added as a child control of the grid and repositioned over the header
        /// on each header paint.
        /// </summary>
        private CheckBox HeaderCheckBox;
        private void AddHeaderCheckBox()
        {
            //add header
            HeaderCheckBox = new CheckBox();
            //set CheckBox's Size
            HeaderCheckBox.Size = new Size(15, 15);
            // Hidden unless subID is "1", so select-all is offered only in that case.
            if (subID != "1")
            {
                HeaderCheckBox.Visible = false;
            }
            dgv_select.Controls.Add(HeaderCheckBox);
        }

        private void dgv_select_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Row index -1 is the header row, and column 0 is "choose", the designer's first
            // column.
            if (e.RowIndex == -1 && e.ColumnIndex ==0)
            {
                Rectangle rect = dgv_select.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                Point p;
                p = new Point();
                // Centers the box in the cell and then shifts it 15 pixels left; for a 65-wide
                // cell at X 0 this gives (65-15)/2-15 = 10, and for a 23-high header it gives Y =
                // (23-15)/2+1 = 5 with integer division.
                p.X = rect.Location.X + (rect.Width - HeaderCheckBox.Width) / 2-15;
                p.Y = rect.Location.Y + (rect.Height - HeaderCheckBox.Height) / 2 + 1;
                HeaderCheckBox.Location = p;
            }            
        }
        //header checkbox's click event
        private void HeaderCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            // Applies the header state to every row, including the Branch "*" row, whatever the
            // single-choice rule in dgv_select_CellClick would allow.
            foreach (DataGridViewRow row in dgv_select.Rows)
            {
                if (HeaderCheckBox.Checked)
                {
                    ((DataGridViewCheckBoxCell)row.Cells["choose"]).Value = "1";
                }
                else
                {
                    ((DataGridViewCheckBoxCell)row.Cells["choose"]).Value = "0";

                }
            }
            // Pushes the new values into any cell under edit, so the tick shown there matches.
            this.dgv_select.RefreshEdit();
        }

        /// <summary>
        /// Builds the hierarchy from code lengths alone: each code's length goes into cls_len, and
        /// the distinct lengths are joined in order of first appearance, for example "2-4-6". A
        /// code whose length is the k-th entry gets as parent its prefix of the (k-1)-th length, so
        /// "0101" gets "01". Up to six levels are matched, and any other length becomes top level.
        /// </summary>
        private void IniTreeView()
        {
            tv_itemcls.Nodes.Clear();
            DataTable tbCls=null;
            string strColums = "";
            TreeNode rootNode = new TreeNode();
            DataTable dt = MideVelDao.GetItemClasslList(ref err);
            if (dt.Rows.Count > 0)
            {
                tbCls = dt.Copy();
                // cls_len and pre-ticking are computed only when the source lacks cls_len; the
                // source must already have an is_select column, because node building reads it.
                if (!tbCls.Columns.Contains("cls_len") )
                {
                        tbCls.Columns.Add("cls_len", typeof(string));
                    for (int i = 0; i < tbCls.Rows.Count; i++)
                    {
                        // Codes containing "QS" keep a null cls_len; Convert.ToString turns that
                        // into "", no level matches, and these rows end up top level.
                        if (tbCls.Rows[i]["item_clsno"].ToString().Trim().Contains("QS"))
                        {
                            continue;
                        }
                        tbCls.Rows[i]["cls_len"] = tbCls.Rows[i]["item_clsno"].ToString().Trim().Length;
                        if (selectedNo.Length > 0 && 
                            Array.IndexOf(selectedNo, tbCls.Rows[i]["item_clsno"].ToString().Trim()) >= 0 &&
                            tbCls.Columns.Contains("is_select"))
                        {
                            tbCls.Rows[i]["is_select"] = "1";
                        }
                    }
                }
                //循环取出不为空的编码长度
                DataTable dt2 = tbCls.DefaultView.ToTable(true, "cls_len");
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    if (dt2.Rows[i]["cls_len"].ToString().Trim() == "")
                    {
                        continue;
                    }
                    strColums += dt2.Rows[i]["cls_len"].ToString().Trim();
                    strColums +="-";

                }
                // Drops the trailing dash, so "2-4-6-" becomes "2-4-6".
                strColums = strColums.TrimEnd(new Char[] { '-' });
                if (!tbCls.Columns.Contains("parent_cls"))
                {
                    tbCls.Columns.Add("parent_cls", typeof(string));
                    for (int i = 0; i < tbCls.Rows.Count; i++)
                    {
                        // Each level test also checks that the entry exists, because Finance_Xsubs
                        // returns "" past the end and would otherwise match an empty cls_len.
                        if ((Finance_Xsubs(strColums, '-', 1) != "") && Convert.ToString(tbCls.Rows[i]["cls_len"]).Trim() == Finance_Xsubs(strColums, '-', 1))// 顶级              
                        {
                            tbCls.Rows[i]["parent_cls"] = "";
                        }
                        else if ((Finance_Xsubs(strColums, '-', 2) != "") && Convert.ToString(tbCls.Rows[i]["cls_len"]).Trim() == Finance_Xsubs(strColums, '-', 2))//第一个非末级
                        {
                            tbCls.Rows[i]["parent_cls"] = tbCls.Rows[i]["item_clsno"].ToString().Trim().Substring(0, Convert.ToInt32(Finance_Xsubs(strColums, '-', 1)));
                        }
                        else if ((Finance_Xsubs(strColums, '-', 3) != "") && Convert.ToString(tbCls.Rows[i]["cls_len"]).Trim() == Finance_Xsubs(strColums, '-', 3))//第二个非末级
                        {
                            tbCls.Rows[i]["parent_cls"] = tbCls.Rows[i]["item_clsno"].ToString().Trim().Substring(0, Convert.ToInt32(Finance_Xsubs(strColums, '-', 2)));
                        }
                        else if ((Finance_Xsubs(strColums, '-', 4) != "") && Convert.ToString(tbCls.Rows[i]["cls_len"]).Trim() == Finance_Xsubs(strColums, '-', 4))//第三个2非末级
                        {
                            tbCls.Rows[i]["parent_cls"] = tbCls.Rows[i]["item_clsno"].ToString().Trim().Substring(0, Convert.ToInt32(Finance_Xsubs(strColums, '-', 3)));
                        }
                        else if ((Finance_Xsubs(strColums, '-', 5) != "") && Convert.ToString(tbCls.Rows[i]["cls_len"]).Trim() == Finance_Xsubs(strColums, '-', 5))//第四个2非末级
                        {
                            tbCls.Rows[i]["parent_cls"] = tbCls.Rows[i]["item_clsno"].ToString().Trim().Substring(0, Convert.ToInt32(Finance_Xsubs(strColums, '-', 4)));
                        }
                        else if ((Finance_Xsubs(strColums, '-', 6) != "") && Convert.ToString(tbCls.Rows[i]["cls_len"]).Trim() == Finance_Xsubs(strColums, '-', 6))//第五个2非末级
                        {
                            tbCls.Rows[i]["parent_cls"] = tbCls.Rows[i]["item_clsno"].ToString().Trim().Substring(0, Convert.ToInt32(Finance_Xsubs(strColums, '-', 5)));
                        }
                        else
                        {
                            tbCls.Rows[i]["parent_cls"] = "";
                        }
                    }
                }
            }
            rootNode.Text="商品类别";
            tv_itemcls.Nodes.Add(rootNode);
            // With no source rows, tbCls stays null and the tree shows only the root node.
            var toplevelRows = tbCls == null ? new DataRow[0] : tbCls.Select("parent_cls=''");
            foreach (DataRow item in toplevelRows)
            {
                TreeNode node = new TreeNode();
                node.Tag = item;
                node.Name = item["item_clsno"].ToString().Trim();
                node.Text = "["+item["item_clsno"].ToString().Trim ()+"]"+ item["item_clsname"].ToString().Trim() ;
                if (item["is_select"].ToString().Trim() == "1")
                {
                    node.Checked =true;
                }
                rootNode.Nodes.Add(node);   //增加节点
                AddChild(node, tbCls);
            }
            tv_itemcls.ExpandAll();     //展开全部树节点
            tv_itemcls.SelectedNode = rootNode;
        }

     /// <summary>
     /// 递归方式寻找树形节点的子节点   
     /// </summary>
     /// <param name="node"></param>
     /// <param name="dt"></param>
        private void AddChild(TreeNode node, DataTable dt)
        {
            // Each node's Tag holds its DataRow, and the raw item_clsno is matched against the
            // prefixes stored in parent_cls.
            string strId = ((DataRow)(node.Tag))["item_clsno"].ToString();
            // Doubling apostrophes keeps the code valid inside DataTable.Select filter quotes; the
            // recursion stops when no row names this code as its parent.
            DataRow[] childrows = dt.Select("parent_cls='" + strId.Replace("'", "''") + "'");
            if (childrows.Length == 0) return;
            foreach (var item in childrows)
            {
                TreeNode child = new TreeNode();
                child.Tag = item;
                child.Name = item["item_clsno"].ToString().Trim();
                child.Text = "[" + item["item_clsno"].ToString().Trim() + "]" + item["item_clsname"].ToString().Trim();
                if (item["is_select"].ToString().Trim() == "1")
                {
                    child.Checked = true;
                }
                node.Nodes.Add(child);
                AddChild(child, dt);
            }
        }
        /// <summary>
        /// Returns the n-th piece, counting from 1, of s split on c, or "" when n exceeds the
        /// count; for example, ("2-4-6", '-', 2) gives "4" and n = 4 gives "". An n of 0 or less
        /// indexes out of range and throws.
        /// </summary>
        public virtual string Finance_Xsubs(string s, char c, int n)
        {
            string[] strbuf = s.Split(c);
            if (n > strbuf.Length)
            {
                return ("");
            }
            else
            {
                return (strbuf[n - 1]);
            }
        }

        private void tv_itemcls_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only user actions cascade: the Checked changes made by CheckAllChildNodes and by
            // tree building arrive with Action Unknown and do not recurse through here.
            if (e.Action != TreeViewAction.Unknown)
            {
                CheckAllChildNodes(e.Node, e.Node.Checked);
            }
        }

        public void CheckAllChildNodes(TreeNode treeNode, bool nodeChecked)
        {
            foreach (TreeNode node in treeNode.Nodes)
            {
                node.Checked = nodeChecked;
                if (node.Nodes.Count > 0)
                {
                    this.CheckAllChildNodes(node, nodeChecked);
                }
            }
        }

        /// <summary>
        /// Depth-first, so parents come before children, and a ticked parent and its ticked
        /// children each add a row. The root node has an empty Name and is skipped. ItemCls_Name
        /// receives the node text, which includes the "[code]" prefix.
        /// </summary>
        public void GetTreeNode(TreeNodeCollection Nodes)
        {
            foreach (TreeNode tn in Nodes)
            {
                if (tn.Checked)
                {
                    string   itemCls_Id = tn.Name;
                    string itemCls_Name = tn.Text;
                    
                    DataRow dr = rtnDT.NewRow();
                    // A row is created for every ticked node, but only one with a non-empty name
                    // is added.
                    if (itemCls_Id != "")
                    {
                        dr["ItemCls_Id"] = itemCls_Id;
                        dr["ItemCls_Name"] = itemCls_Name;
                        dr["Subject_ID"] = subID;
                      
                        rtnDT.Rows.Add(dr);
                    }
                }
                if (tn.Nodes.Count > 0)
                {
                    //递归看是否存在子节点
                    GetTreeNode(tn.Nodes);
                }
            }

        }

    
        /// <summary>
        /// In Branch mode with subID other than "1", a click on any "choose" cell clears every row
        /// and ticks only the clicked one, giving a single choice; header clicks (row -1) are
        /// ignored.
        /// </summary>
        private void dgv_select_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (parmString != "Branch")
            {
                
                return;
            }
            if (subID == "1")
            {
                return;
            }
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && dgv_select.Columns[e.ColumnIndex].Name == "choose")
            {
                for (int i = 0; i < dgv_select.RowCount; i++)
                {
                    dgv_select.Rows[i].Cells["choose"].Value = "0";
                }
                dgv_select.Rows[e.RowIndex].Cells["choose"].Value = "1";
            }
        }
    }
}
