/*
 * Lets the user map inventory-software items to accounting project codes, with a type tree on the
 * left filtering a grid of mappings stored in Finance_t_Project. On load the form first syncs that
 * table from the full item list, then keeps two tables: dtProject holds every mapping, dtShow the
 * rows of the selected type, and the grid is bound to a column-ordered copy of dtShow. Grid edits
 * raise NeedUpdate, and saving copies edited cells back into dtShow by ID and sends one batch of
 * UPDATE and INSERT statements. The version setting chooses column-name casing and, for XLS, adds
 * a Cust_Id condition or value.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace midevel
{
    public partial class MideVelSetForm_Page1 : Form
    {
        /// <summary>
        /// Dirty flag. Any grid cell change sets it; load, refresh, a tree selection and a
        /// successful save clear it. SaveData does nothing but show a message while it is false.
        /// </summary>
        private  bool NeedUpdate = false;
        /// <summary>
        /// Receives error text from each data-access call by reference; this form acts only on the
        /// Boolean results and does not display it.
        /// </summary>
        private string err = "";
        /// <summary>
        /// Every mapping row, trimmed. Each tree selection filters from it, and it is reloaded
        /// after a successful save.
        /// </summary>
        private DataTable dtProject = new DataTable();
        /// <summary>
        /// Rows of the currently selected type; SaveData reads their RowState to choose between
        /// UPDATE and INSERT.
        /// </summary>
        private DataTable dtShow = new DataTable();

        public MideVelSetForm_Page1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The type lists and tree are built first, then InitProject writes missing or renamed
        /// items to the database before the mapping list is read, so the grid shows the synced
        /// rows.
        /// </summary>
        private void MideVelSetForm_Page1_Load(object sender, EventArgs e)
        {
            InitCombox();
            IniTreeView();
            // Data is loaded only when a database and server are configured, or when the version
            // is XLS or BLD; otherwise the grid stays empty.
            if ((MideVelParm.DatabaseSet != "" && MideVelParm.SeverNameSet != "")||(MideVelParm.VsersionSet=="XLS"||MideVelParm.VsersionSet=="BLD"))
            {
                InitProject();
                dtProject = DataTableTrim(MideVelDao.GetProjectListByType(ref err));
                dtShow = dtProject.Copy();
                FillData(dgv_project,dtShow,true);
                // Marks the copied rows Unchanged, so values rewritten by DataTableTrim are not
                // taken as user edits by SaveData.
                dtShow.AcceptChanges();
            }
            // The handler is attached only after the first fill, so binding the initial data does
            // not set NeedUpdate.
            this.dgv_project.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_project_CellValueChanged);
            NeedUpdate = false;
        }

        /// <summary>
        /// Binds the type column's drop-down to the project-type list, so a stored project_type
        /// value shows as its type name. The XLS data uses lower-case column names, so the value
        /// and display members are chosen by version.
        /// </summary>
        private void InitCombox()
        {
            DataTable dt = DataTableTrim(MideVelDao.GetProjectTypeList(ref err));
            Column4.DataSource = dt;
            if (MideVelParm.VsersionSet == "XLS")
            {
                Column4.ValueMember = "protype_id";
                Column4.DisplayMember = "protype_name";
            }
            else
            {
                Column4.ValueMember = "ProType_Id";
                Column4.DisplayMember = "ProType_Name";
            }
        }

        /// <summary>
        /// Rebuilds the tree with one root whose Name is empty and one child per project type whose
        /// Name is the type id. tv_project_AfterSelect turns the empty root Name into a show-all
        /// filter.
        /// </summary>
        private void IniTreeView()
        {
            tv_project.Nodes.Clear();
            TreeNode rootNode = new TreeNode();
            DataTable dt = MideVelDao.GetProjectTypeList(ref err);
            rootNode.Text = "核算科目";
            tv_project.Nodes.Add(rootNode);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                TreeNode mytree = new TreeNode();
                mytree.Name = dt.Rows[i]["ProType_Id"].ToString().Trim();
                mytree.Text = dt.Rows[i]["ProType_Name"].ToString().Trim();
                rootNode.Nodes.Add(mytree);
            }
            tv_project.ExpandAll();
            // Selecting the root means the grid starts out showing all types.
            tv_project.SelectedNode = rootNode;
        }

        /// <summary>
        /// Binds dt to the grid. With blIniCol set, the table is first reduced to the seven columns
        /// in shows, in that order, and each grid column by position takes the matching name and
        /// DataPropertyName, so column 0 binds jxc_id and column 6 binds ID. Because ToTable
        /// creates a new table, dgv_project ends up bound to that copy, not to the table passed in.
        /// </summary>
        private void FillData(DataGridView dgv, DataTable dt,bool blIniCol)
        {
            // A null table leaves the current binding as it is.
            if (dt == null)
            {
                return;
            }
            string[] shows = new string[] { "jxc_id", "jxc_name", "project_type", "project_id", "other1", "other2", "ID" };
            if (blIniCol)
            {
                if (dgv == dgv_project && dt.Columns.Count >= 1)
                {
                    dt = dt.DefaultView.ToTable(false, shows);
                }
                // Grid columns are indexed by position, so the grid must have at least as many
                // columns as dt; dgv_project has exactly seven.
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    dgv.Columns[i].DataPropertyName = dt.Columns[i].ColumnName;
                    dgv.Columns[i].Name = dt.Columns[i].ColumnName;
                }
            }
            // With column generation off, only the designer's columns appear, bound through the
            // names set above.
            dgv.AutoGenerateColumns = false;
            dgv.DataSource = null;
            dgv.DataSource = dt;
        }

        /// <summary>
        /// Offers to save pending edits before switching type, because dtShow is replaced below and
        /// unsaved grid values would be dropped.
        /// </summary>
        private void tv_project_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode selNode = tv_project.SelectedNode;
            if (selNode == null)
            {
                return;
            }
            if(NeedUpdate)
            {
                if (MessageBox.Show("数据已经发生改变，是否保存？", "提示信息", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    SaveData();
                }
            }
            // A child node's Name is a type id and gives a filter such as project_type = 'A'. The
            // root's empty Name becomes 1=1, which matches every row.
            string sid = selNode.Name;
            string filter = "project_type = '" + sid + "'";
            if (string.IsNullOrEmpty(sid))
            {
                filter = "1=1";
            }
            DataRow[] rows = dtProject.Select(filter);
            DataTable dt = dtProject.Clone();
            // CopyToDataTable throws on an empty row array, so when nothing matches, the
            // schema-only clone is kept; it still has the columns FillData projects.
            if (rows.Length !=0)
            {
               dt = rows.CopyToDataTable();
            }
            dtShow = dt;
            FillData(dgv_project, dtShow, true);
            // Cleared after rebinding, so a declined save does not carry the flag over to the new
            // type.
            NeedUpdate = false;
        }

        /// <summary>
        /// Trims, in place, every value of every string-typed column and returns the same table;
        /// null is returned as is. A DBNull cell becomes an empty string through ToString. Writing
        /// the values back can mark Unchanged rows as Modified.
        /// </summary>
        private   DataTable DataTableTrim(DataTable dt)
        {
            if (dt != null)
            {
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    if (dt.Columns[c].DataType == typeof(string))
                    {
                        for (int r = 0; r < dt.Rows.Count; r++)
                        {
                            string str = dt.Rows[r][c].ToString().Trim();
                            dt.Rows[r][c] = str;
                        }
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Prepares a value for a single-quoted SQL literal by doubling each quote, so A'B becomes
        /// A''B. Convert.ToString turns null into an empty string.
        /// </summary>
        private static string SqlValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveData();
        }

        /// <summary>
        /// Builds one SQL batch from dtShow. First, edited project_id and jxc_name values are
        /// copied from the grid into dtShow. Then each Modified row yields an UPDATE by ID and each
        /// Added row an INSERT. Changes are accepted and dtProject reloaded only when the batch
        /// succeeds; dtShow and the grid keep their current binding.
        /// </summary>
        private void SaveData()
        {
            if (!NeedUpdate)
            {
                MessageBox.Show("没有需要更新保存的数据","提示信息");
                return;
            }
            string sqlexecute;
            string strsql = "";
            dtShow.GetChanges();
            for (int i = 0; i < dtShow.Rows.Count; i++)
            {
                sqlexecute = "";
                string id1 = dtShow.Rows[i]["ID"].ToString();
                string pid1 = dtShow.Rows[i]["project_id"].ToString();
                string jxcname1 = dtShow.Rows[i]["jxc_name"].ToString();
                // The grid is bound to the projected copy made in FillData, not to dtShow. Edits
                // are copied back here from the grid row that carries the same ID, wherever a
                // sort has put it.
                DataGridViewRow row2 = dgv_project.Rows[i];
                foreach (DataGridViewRow r in dgv_project.Rows)
                {
                    if (Convert.ToString(r.Cells["ID"].Value) == id1)
                    {
                        row2 = r;
                    }
                }
                // When no grid row carries this ID, row2 stays at the same index; its different ID
                // fails the id1 == id2 test below and nothing is copied.
                string id2 = row2.Cells["ID"].Value.ToString();
                string pid2 = row2.Cells["project_id"].Value.ToString();
                string jxcname2 = row2.Cells["jxc_name"].Value.ToString();
                // Only the two editable fields are compared. Writing them into dtShow turns an
                // Unchanged row into Modified, which the next test picks up.
                if (id1 == id2 && (pid1 != pid2 || jxcname1 != jxcname2))
                {
                    dtShow.Rows[i]["project_id"] = pid2;
                    dtShow.Rows[i]["jxc_name"] = jxcname2;
                    pid1 = pid2;
                    jxcname1 = jxcname2;
                }
                // For XLS the update is also limited to the configured customer number. Each
                // statement ends with a semicolon so the statements can be joined into one batch.
                if (dtShow.Rows[i].RowState == DataRowState.Modified)
                {
                        sqlexecute = "update Finance_t_Project set project_id = '"+SqlValue(pid1)+"',jxc_name='"+SqlValue(jxcname1)+"' where ID ="+id1;
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            sqlexecute = sqlexecute + " and Cust_Id='" + SqlValue(MideVelParm.XLSCustNo) + "';";
                        }
                        else
                        {
                            sqlexecute = sqlexecute + ";";
                        }
                }
                // Added rows insert the six mapping columns, plus Cust_Id for XLS; ID is not
                // written.
                if (dtShow.Rows[i].RowState == DataRowState.Added)
                {
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        sqlexecute = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2,Cust_Id)  values( '" + SqlValue(dtShow.Rows[i]["jxc_id"].ToString()) + "','" + SqlValue(dtShow.Rows[i]["jxc_name"].ToString()) + "','" + SqlValue(dtShow.Rows[i]["project_type"].ToString()) + "','" + SqlValue(dtShow.Rows[i]["project_id"].ToString()) + "','" + SqlValue(dtShow.Rows[i]["other1"].ToString()) + "','" + SqlValue(dtShow.Rows[i]["other2"].ToString()) + "','"+ SqlValue(MideVelParm.XLSCustNo)+"');";
                    }
                    else
                    {
                        sqlexecute = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2)  values( '" + SqlValue(dtShow.Rows[i]["jxc_id"].ToString()) + "','" + SqlValue(dtShow.Rows[i]["jxc_name"].ToString()) + "','" + SqlValue(dtShow.Rows[i]["project_type"].ToString()) + "','" + SqlValue(dtShow.Rows[i]["project_id"].ToString()) + "','" + SqlValue(dtShow.Rows[i]["other1"].ToString()) + "','" + SqlValue(dtShow.Rows[i]["other2"].ToString()) + "');";
                    }
                }
                if (sqlexecute != "")
                {
                    strsql = strsql + sqlexecute;
                }
            }
            // If no row produced a statement, nothing is sent and no message is shown, and
            // NeedUpdate stays true.
            if (strsql != "")
            {
                if (MideVelDao.Updata(strsql, ref err))
                {
                    dtShow.AcceptChanges();
                    NeedUpdate = false;
                    MessageBox.Show("保存成功！", "提示信息");
                    // Reloads the full list so the next tree selection filters the saved values.
                    dtProject = DataTableTrim(MideVelDao.GetProjectListByType(ref err));
                }
                else
                {
                    // After a failure, dtShow keeps its row states and NeedUpdate stays true, so
                    // the next save builds the same statements again.
                    MessageBox.Show("保存失败！", "提示信息");
                }
            }
        }

        /// <summary>
        /// Syncs Finance_t_Project with the full item list from GetAllProjectList, matching items
        /// on jxc_id plus project_type. A match whose jxc_name differs apart from letter case is
        /// updated. A missing item is inserted with project_id set to its jxc_id. All statements go
        /// to the database as one batch. Returns false after a failed save or an exception, and
        /// true otherwise, including when the sync is skipped.
        /// </summary>
        private bool InitProject()
        {
            string strWhere = "";
            string ptype = "";
            string strinsert = "";
            DataTable myprojs = MideVelDao.GetProjectListByType(ref err);
            string strexec;
            int index = 0;
            DataTable dtAllProjs = MideVelDao.GetAllProjectList(ref err);
            // When there is no mapping list, an empty table with the full list's schema is used so
            // new rows can still be added, and an ID column is added if neither casing of it
            // exists.
            if (myprojs == null)
            {
                myprojs = dtAllProjs.Clone();
                if (!myprojs.Columns.Contains("ID") &&!myprojs.Columns.Contains("id"))
                {
                    myprojs.Columns.Add("ID");
                }
            }
            myprojs.AcceptChanges();
            // The test is >=, so exactly 5000 items also skip the sync and report success.
            if (dtAllProjs.Rows.Count >= 5000)//核算项目大于5000 不执行
            {
                return true;
            }
            if (dtAllProjs.Rows.Count > 0)
            {
                try
                {
                    // Sorting by project_type keeps each type's rows together, so the per-type
                    // subset below is built once per group.
                    dtAllProjs = dtAllProjs.Select("1=1", "project_type asc").CopyToDataTable();
                    DataTable dtjxcitems = new DataTable();
                    for (int i = 0; i < dtAllProjs.Rows.Count; i++)
                    {
                        strexec = "";
                        strWhere = "(jxc_id='" + dtAllProjs.Rows[i]["jxc_id"].ToString().Trim() + "' and ";
                        strWhere = strWhere + "project_type='" + dtAllProjs.Rows[i]["project_type"].ToString().Trim() + "') ";
                        // i == 0 forces the first subset even when the first type equals the
                        // initial empty ptype. For example, types A, A, B build subsets at rows 0
                        // and 2 and reuse the first subset at row 1.
                        if (ptype != dtAllProjs.Rows[i]["project_type"].ToString().Trim() || i == 0)
                        {
                            ptype = dtAllProjs.Rows[i]["project_type"].ToString().Trim();
                            if (myprojs.Select("project_type='" + ptype + "'").Length != 0)
                            {
                                // dtjxcitems is a copy, so rows added to myprojs during this loop
                                // do not appear in it.
                                dtjxcitems = myprojs.Select("project_type='" + ptype + "'").CopyToDataTable();
                            }
                            else
                            {
                                dtjxcitems = null;
                            }
                        }
                        // A null subset means this type has no mappings yet, and every item of it
                        // goes to the insert branch further down.
                        if (dtjxcitems != null)
                        {
                            DataRow[] rows = dtjxcitems.Select(strWhere);
                            if (rows.Length != 0)
                            {
                                // Names are compared ignoring case, so a change in letter case
                                // alone writes nothing.
                                if (rows[0]["jxc_name"].ToString().ToLower() != dtAllProjs.Rows[i]["jxc_name"].ToString().ToLower())
                                {
                                    // The match came from the copy, so the same filter is run on
                                    // myprojs to find the row to edit; that row's ID then keys the
                                    // UPDATE.
                                    DataRow[] drAllow = myprojs.Select(strWhere);
                                    index = myprojs.Rows.IndexOf(drAllow[0]);
                                    myprojs.Rows[index]["jxc_name"] = dtAllProjs.Rows[i]["jxc_name"].ToString();
                                    // The mapping code is reset to the item's jxc_id, so when an
                                    // item is renamed, any code the user had set for it is
                                    // replaced.
                                    myprojs.Rows[index]["project_id"] = dtAllProjs.Rows[i]["jxc_id"].ToString();
                                    myprojs.Rows[index]["other1"] = dtAllProjs.Rows[i]["other1"].ToString();
                                    myprojs.Rows[index]["other2"] = dtAllProjs.Rows[i]["other2"].ToString();
                                    string id1 = myprojs.Rows[index]["ID"].ToString();
                                    string pid1 = myprojs.Rows[index]["project_id"].ToString();
                                    string jxcname1 = myprojs.Rows[index]["jxc_name"].ToString();
                                    strexec = "update Finance_t_Project set project_id = '" + SqlValue(pid1) + "',jxc_name='" + SqlValue(jxcname1) + "' where ID =" + id1;
                                    if (MideVelParm.VsersionSet == "XLS")
                                    {
                                        strexec = strexec + " and Cust_Id='" + SqlValue(MideVelParm.XLSCustNo) + "';";
                                    }
                                    else
                                    {
                                        strexec = strexec + ";";
                                    }
                                }
                            }
                            else
                            {
                                // A new mapping starts with project_id equal to jxc_id and no ID.
                                // The row is added to myprojs only in memory; the INSERT is what
                                // writes it to the database.
                                DataRow nr = myprojs.NewRow();
                                nr["jxc_id"] = dtAllProjs.Rows[i]["jxc_id"].ToString().Trim();
                                nr["jxc_name"] = dtAllProjs.Rows[i]["jxc_name"].ToString();
                                nr["project_type"] = dtAllProjs.Rows[i]["project_type"].ToString();
                                nr["project_id"] = dtAllProjs.Rows[i]["jxc_id"].ToString();
                                nr["other1"] = dtAllProjs.Rows[i]["other1"].ToString();
                                nr["other2"] = dtAllProjs.Rows[i]["other2"].ToString();
                                myprojs.Rows.Add(nr);
                                if (MideVelParm.VsersionSet == "XLS")
                                {
                                    strexec = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2,Cust_Id)  values( '" + SqlValue(nr["jxc_id"].ToString()) + "','" + SqlValue(nr["jxc_name"].ToString()) + "','" + SqlValue(nr["project_type"].ToString()) + "','" + SqlValue(nr["project_id"].ToString()) + "','" + SqlValue(nr["other1"].ToString()) + "','" + SqlValue(nr["other2"].ToString()) + "','" + SqlValue(MideVelParm.XLSCustNo) + "');";
                                }
                                else
                                {
                                    strexec = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2)  values( '" + SqlValue(nr["jxc_id"].ToString()) + "','" + SqlValue(nr["jxc_name"].ToString()) + "','" + SqlValue(nr["project_type"].ToString()) + "','" + SqlValue(nr["project_id"].ToString()) + "','" + SqlValue(nr["other1"].ToString()) + "','" + SqlValue(nr["other2"].ToString()) + "');";
                                }
                            }
                        }
                        else
                        {
                            // Same insert as above, for a type that has no mappings yet.
                            DataRow nr = myprojs.NewRow();
                            nr["jxc_id"] = dtAllProjs.Rows[i]["jxc_id"].ToString().Trim();
                            nr["jxc_name"] = dtAllProjs.Rows[i]["jxc_name"].ToString();
                            nr["project_type"] = dtAllProjs.Rows[i]["project_type"].ToString();
                            nr["project_id"] = dtAllProjs.Rows[i]["jxc_id"].ToString();
                            nr["other1"] = dtAllProjs.Rows[i]["other1"].ToString();
                            nr["other2"] = dtAllProjs.Rows[i]["other2"].ToString();
                            myprojs.Rows.Add(nr);
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strexec = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2,Cust_Id)  values( '" + SqlValue(nr["jxc_id"].ToString()) + "','" + SqlValue(nr["jxc_name"].ToString()) + "','" + SqlValue(nr["project_type"].ToString()) + "','" + SqlValue(nr["project_id"].ToString()) + "','" + SqlValue(nr["other1"].ToString()) + "','" + SqlValue(nr["other2"].ToString()) + "','" + SqlValue(MideVelParm.XLSCustNo) + "');";
                            }
                            else
                            {
                                strexec = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2)  values( '" + SqlValue(nr["jxc_id"].ToString()) + "','" + SqlValue(nr["jxc_name"].ToString()) + "','" + SqlValue(nr["project_type"].ToString()) + "','" + SqlValue(nr["project_id"].ToString()) + "','" + SqlValue(nr["other1"].ToString()) + "','" + SqlValue(nr["other2"].ToString()) + "');";
                            }

                        }
                        if (strexec != "")
                        {
                            strinsert += strexec;
                        }
                    }
                    myprojs.GetChanges();
                    if (strinsert != "")
                    {
                        // The batch is sent only if at least one statement was built. myprojs
                        // serves only for lookups and is discarded afterwards.
                        if (!MideVelDao.Updata(strinsert, ref err))
                        {
                            MessageBox.Show("核算项目初始化保存失败！", "提示信息");
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the sync is shown in a message, and Load goes on to
                    // read the mapping list.
                    MessageBox.Show("核算项目初始化异常！" + ex.Message, "提示信息");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Closing is left to the owner through CloseFather. The event is invoked without a null
        /// check, so it must have a subscriber.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.CloseFather.Invoke();
        }

        private void DGV_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
        }
        private void DGV_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
        }

        /// <summary>
        /// Any cell edit sets the flag, even one that puts back the old value; SaveData then
        /// compares values row by row.
        /// </summary>
        private void dgv_project_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            NeedUpdate = true;
        }

        /// <summary>
        /// Reloads the type lists, the tree and the mappings without running InitProject. Unlike
        /// Load, it does not accept changes on dtShow.
        /// </summary>
        public void RefreshData()
        {
            InitCombox();
            IniTreeView();
            dtProject = DataTableTrim(MideVelDao.GetProjectListByType(ref err));
            dtShow = dtProject.Copy();
            FillData(dgv_project, dtShow, true);
            NeedUpdate = false;
        }

        public delegate void ChildClose();
        public event ChildClose CloseFather;
       
        /// <summary>
        /// Opens the sync dialog modally and reloads the form only when the dialog sets returns to
        /// "1".
        /// </summary>
        private void btn_syn_Click(object sender, EventArgs e)
        {
            MideVelSynFrom r = new MideVelSynFrom();
            r.ShowDialog();
            if (r.returns == "1") RefreshData();
        }

    }
}
