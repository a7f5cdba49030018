/*
 * Maintains a tree-filtered list of accounting subjects and, for the subject in the current row,
 * its accounting items and the link table chosen by its subject_about code. Load fills the combo
 * lists and the tree, reads every subject into dtSubject, seeds payment-method links, then binds a
 * copy (dtSubDetail) to dgv_subject and shows the first subject's side grids. Tree selection
 * filters dtSubDetail, and entering a row writes pending item and link edits before showing that
 * row's grids. Three flags record unsaved changes, and most ways of leaving a view ask to save,
 * discard or cancel when any is set. SaveData builds one SQL batch of deletes, inserts and
 * updates, sends it through MideVelDao.Updata, then reloads dtSubject. Under VsersionSet "XLS"
 * each statement is also limited to or stamped with Cust_Id = XLSCustNo.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace midevel
{
    public partial class MideVelSetForm_Page2 : Form
    {
        /// <summary>
        /// NeedUpdateList is set by edits to the subject grid, by adding or deleting a subject and
        /// by a new link choice. NeedUpdateSub is set by the item picker. NeedUpdateAbout is set by
        /// any cell change in a link grid and by the item class picker. IniBoolParm clears all
        /// three, and Subject_Selection calls it, so flags must be turned into SQL before another
        /// subject is shown.
        /// </summary>
        private bool NeedUpdateList = false, NeedUpdateSub = false, NeedUpdateAbout = false;
        /// <summary>
        /// Raised by btnClose_Click. The form never closes itself, so closing is left to the
        /// handler that subscribed.
        /// </summary>
        public event ChildClose CloseFather;        //关闭事件
        /// <summary>
        /// Shared ref argument for every MideVelDao call. Each call may overwrite it, so it is read
        /// right after the call whose failure it reports.
        /// </summary>
        private string err = "";
        /// <summary>
        /// ClickedRow is the dgv_subject row whose links are shown. comBoxIndex is the link combo's
        /// index at the start of editing.
        /// </summary>
        private int ClickedRow = 0, comBoxIndex = 0;
        /// <summary>
        /// dtSubject holds every subject as last loaded; dtSubDetail is the part bound to
        /// dgv_subject. Grid row indexes are used directly on dtSubDetail.Rows, so both must list
        /// rows in the same order.
        /// </summary>
        private DataTable dtSubPro = new DataTable(), dtSubDetail = new DataTable(), dtSubject = new DataTable(), dtSubAbout = new DataTable(),
                          dtSubTax = new DataTable(), dtSubPay = new DataTable(), dtSubPool = new DataTable(), dtSubCls = new DataTable(),
                          dtSubBank = new DataTable(), dtSubMoney = new DataTable(), dtSubStock = new DataTable(), dtSubSup = new DataTable();

        /// <summary>
        /// Only builds the controls. Data is loaded and most change handlers are wired in
        /// MideVelSetForm_Page2_Load.
        /// </summary>
        public MideVelSetForm_Page2()
        {
            InitializeComponent();
        }
        //委托
        public delegate void ChildClose();
        /// <summary>
        /// The order of steps matters: combo sources are set before any grid is bound, the subject
        /// list is loaded and bound, the first row's side grids are filled, and only then are
        /// CellValueChanged handlers attached, so the initial binding does not mark anything as
        /// changed.
        /// </summary>
        private void MideVelSetForm_Page2_Load(object sender, EventArgs e)
        {
            // Gives the combo columns their DataSource, ValueMember and DisplayMember before rows
            // are bound, so the stored codes in bound cells can be shown by name.
            InitCombox();
            IniTreeView();

            // Full subject list. XlsSubjectColumns then narrows it to this form's columns when
            // VsersionSet is "XLS".
            dtSubject = MideVelDao.GetSubProjectList("%", ref err);
            XlsSubjectColumns();

            // Normalises each link code to upper case, so the comparisons with "P", "T" and the
            // others below and in Subject_Selection match whatever case the table holds.
            for (int i = 0; i < dtSubject.Rows.Count; i++)
            {
                dtSubject.Rows[i]["subject_about"] = dtSubject.Rows[i]["subject_about"].ToString().ToUpper();
                // Marks the upper-casing as the original value. The row stays Unchanged, so
                // SaveData does not treat it as an edit once it is copied into dtSubDetail.
                dtSubject.Rows[i].AcceptChanges();

                // Escaped once here, because it is inserted into SQL text both as the IF NOT
                // EXISTS key and as an insert value.
                string Subject_Id = SqlText(dtSubject.Rows[i]["Subject_Id"].ToString().Trim());
                string Subject_About = dtSubject.Rows[i]["subject_about"].ToString().ToUpper().Trim();

                // One batch per subject linked to payment methods ("P"). For example, two such
                // subjects and three base methods give up to six inserts sent in two Updata calls.
                string strSql = "";
                // Each subject linked to payment methods gets every base payment method as a link
                // row. Outside XLS the insert is guarded by IF NOT EXISTS on subject, pay_way and
                // pay_name, and under XLS by the customer's links read first, so opening the form
                // again adds only methods not yet linked.
                if (Subject_About == "P")
                {
                    // The base payment list is read again for each "P" subject.
                    DataTable dtPayWay = MideVelDao.GetBasePayList(ref err);
                    // Under XLS the links the customer already has are left out of the inserts.
                    DataTable dtLinked = MideVelParm.VsersionSet == "XLS" ? MideVelDao.GetSheetBaseConfig(Subject_Id, "06", ref err) : null;
                    // With no base payment methods, strSql stays empty for this subject.
                    if (dtPayWay.Rows.Count > 0)
                    {
                        //插入Finance_t_Sub_Pay
                        for (int j = 0; j < dtPayWay.Rows.Count; j++)
                        {
                            // Outside XLS the database itself skips existing links. A method
                            // counts as linked only when subject, pay_way and pay_name all match.
                            if (MideVelParm.VsersionSet != "XLS")
                            {
                                strSql = strSql + "IF not EXISTS ( SELECT 1 FROM Finance_t_Sub_Pay where Subject_Id='" + Subject_Id.Trim() + "' and pay_way='" + SqlText(dtPayWay.Rows[j]["pay_way"].ToString().Trim()) + "' and "
                                              + "  pay_name='" + SqlText(dtPayWay.Rows[j]["pay_name"].ToString().Trim()) + "') begin "
                                              + "  INSERT INTO Finance_t_Sub_Pay (is_select,Subject_Id,pay_way,pay_name) values('" + SqlText(dtPayWay.Rows[j]["is_select"].ToString().Trim()) + "','" + Subject_Id.Trim() + "','" + SqlText(dtPayWay.Rows[j]["pay_way"].ToString().Trim())
                                              + "','" + SqlText(dtPayWay.Rows[j]["pay_name"].ToString().Trim()) + "'); end  ";
                            }
                            else if (dtLinked.Select("pay_way = '" + SqlText(dtPayWay.Rows[j]["pay_way"].ToString().Trim()) + "'").Length == 0)
                            {
                                // Under XLS the check is done in memory on pay_way alone, against
                                // the rows read for code "06", and each insert carries the
                                // customer number.
                                strSql = strSql + "INSERT INTO Finance_t_Sub_Pay (is_select,Subject_Id,pay_way,pay_name,Cust_Id) values('" + SqlText(dtPayWay.Rows[j]["is_select"].ToString().Trim()) + "','" + Subject_Id.Trim() + "','" + SqlText(dtPayWay.Rows[j]["pay_way"].ToString().Trim())
                                              + "','" + SqlText(dtPayWay.Rows[j]["pay_name"].ToString().Trim()) + "','" + SqlText(MideVelParm.XLSCustNo) + "');";
                            }
                        }

                    }
                    // Sent for this subject before moving on to the next one.
                    MideVelDao.Updata(strSql, ref err);
                }
            }



            // A separate table, so grid edits never touch dtSubject. Copy keeps the row order,
            // which keeps grid row indexes and dtSubDetail.Rows in step.
            dtSubDetail = dtSubject.Copy();
            // blIniCol true renames the designer columns to the table's column names, so later
            // code can address cells such as "subject_id" by name.
            FillData(dgv_subject, dtSubDetail, true);

            // With no subjects the side grids keep their designer state and nothing is selected.
            if (dtSubDetail.Rows.Count > 0)
            {
                Subject_Selection(0, "");
            }


            //添加事件
            dgv_subject.CellValueChanged += new DataGridViewCellEventHandler(dgv_subject_CellValueChanged);
            // All six link grids share one handler that only sets NeedUpdateAbout. Checking a box,
            // including through a header checkbox, therefore marks the links as changed.
            dgv_subpool.CellValueChanged += new DataGridViewCellEventHandler(dgv_CellValueChanged);
            dgv_subcls.CellValueChanged += new DataGridViewCellEventHandler(dgv_CellValueChanged);
            dgv_subtax.CellValueChanged += new DataGridViewCellEventHandler(dgv_CellValueChanged);
            dgv_subpay.CellValueChanged += new DataGridViewCellEventHandler(dgv_CellValueChanged);
            dgv_substock.CellValueChanged += new DataGridViewCellEventHandler(dgv_CellValueChanged);
            dgv_subsup.CellValueChanged += new DataGridViewCellEventHandler(dgv_CellValueChanged);
            // These are exactly the grids that contain combo-box columns (Column4 and Column7,
            // Column12, Column24, Column19, Column37).
            foreach (DataGridView dgv in new DataGridView[] { dgv_subject, dgv_subpro, dgv_subcls, dgv_subpool, dgv_subpay })
                dgv.CellEndEdit += new DataGridViewCellEventHandler(Km_ConverHelper.ComboCellEndEdit);
            // Done after the first fill, because it swaps header cells on columns the fill has
            // already renamed.
            DGVCheckBoxHeader();
        }


        /// <summary>
        /// Replaces the header of column 1, the 选择 checkbox column, on the five grids that have
        /// one, and routes every header click to ch_OnCheckBoxClicked. dgv_subpro and dgv_subcls
        /// have no checkbox column and are left out. Sorting is turned off on those columns so that
        /// a header click only toggles the boxes and does not also re-sort the rows.
        /// </summary>
        public void DGVCheckBoxHeader()
        {
            datagridviewCheckboxHeaderCell headerCell = new datagridviewCheckboxHeaderCell();
            headerCell.OnCheckBoxClicked += new datagridviewcheckboxHeaderEventHander(ch_OnCheckBoxClicked);
            // Column index 1 matches the designer order for each grid (Column42, Column48,
            // Column29, Column17, Column35). The cast would give null if that order changed.
            DataGridViewCheckBoxColumn checkboxHeader = dgv_substock.Columns[1] as DataGridViewCheckBoxColumn;
            checkboxHeader.HeaderCell = headerCell;
            checkboxHeader.Width = 70;
            checkboxHeader.HeaderCell.Value = "选择   ";


            datagridviewCheckboxHeaderCell headerCell1 = new datagridviewCheckboxHeaderCell();
            headerCell1.OnCheckBoxClicked += new datagridviewcheckboxHeaderEventHander(ch_OnCheckBoxClicked);
            DataGridViewCheckBoxColumn checkboxHeader1 = dgv_subsup.Columns[1] as DataGridViewCheckBoxColumn;
            checkboxHeader1.HeaderCell = headerCell1;
            checkboxHeader1.Width = 72;
            checkboxHeader1.HeaderCell.Value = "选择   ";

            datagridviewCheckboxHeaderCell headerCell2 = new datagridviewCheckboxHeaderCell();
            headerCell2.OnCheckBoxClicked += new datagridviewcheckboxHeaderEventHander(ch_OnCheckBoxClicked);
            DataGridViewCheckBoxColumn checkboxHeader2 = dgv_subtax.Columns[1] as DataGridViewCheckBoxColumn;
            checkboxHeader2.HeaderCell = headerCell2;
            checkboxHeader2.Width = 70;
            checkboxHeader2.HeaderCell.Value = "选择   ";

            datagridviewCheckboxHeaderCell headerCell3 = new datagridviewCheckboxHeaderCell();
            headerCell3.OnCheckBoxClicked += new datagridviewcheckboxHeaderEventHander(ch_OnCheckBoxClicked);
            DataGridViewCheckBoxColumn checkboxHeader3 = dgv_subpool.Columns[1] as DataGridViewCheckBoxColumn;
            checkboxHeader3.HeaderCell = headerCell3;
            checkboxHeader3.Width = 70;
            checkboxHeader3.HeaderCell.Value = "选择   ";

            datagridviewCheckboxHeaderCell headerCell4 = new datagridviewCheckboxHeaderCell();
            headerCell4.OnCheckBoxClicked += new datagridviewcheckboxHeaderEventHander(ch_OnCheckBoxClicked);
            DataGridViewCheckBoxColumn checkboxHeader4 = dgv_subpay.Columns[1] as DataGridViewCheckBoxColumn;
            checkboxHeader4.HeaderCell = headerCell4;
            checkboxHeader4.Width = 70;
            checkboxHeader4.HeaderCell.Value = "选择   ";

            // Designer set these columns to Automatic sort. NotSortable stops a header click from
            // reordering rows.
            dgv_substock.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
            dgv_subsup.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
            dgv_subtax.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
            dgv_subpool.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
            dgv_subpay.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
        }
        /// <summary>
        /// The handler ignores which header was clicked and sets column 1 on every visible grid
        /// among the five. For a "G" subject, dgv_substock and dgv_subsup are both visible, so a
        /// click on either header sets both. Each change raises CellValueChanged and so sets
        /// NeedUpdateAbout.
        /// </summary>
        private void ch_OnCheckBoxClicked(object sender, datagridviewCheckboxHeaderEventArgs e)
        {
            // Hidden grids keep their boxes, so a later save of another link type is not affected.
            if (dgv_substock.Visible)
                foreach (DataGridViewRow r in dgv_substock.Rows)
                {
                    r.Cells[1].Value = 1;
                    if (e.CheckedState)
                        r.Cells[1].Value = 1;
                    else
                        r.Cells[1].Value = 0;
                }
            // Same rule for the supplier grid: it is set only while it is shown.
            if (dgv_subsup.Visible)
                foreach (DataGridViewRow r in dgv_subsup.Rows)
                {
                    r.Cells[1].Value = 1;
                    if (e.CheckedState)
                        r.Cells[1].Value = 1;
                    else
                        r.Cells[1].Value = 0;

                }
            // Payment grid, shown only for code "P".
            if (dgv_subpay.Visible)
                foreach (DataGridViewRow r in dgv_subpay.Rows)
                {
                    r.Cells[1].Value = 1;
                    if (e.CheckedState)
                        r.Cells[1].Value = 1;
                    else
                        r.Cells[1].Value = 0;

                }
            // Tax grid, shown for codes "T" and "S".
            if (dgv_subtax.Visible)
                foreach (DataGridViewRow r in dgv_subtax.Rows)
                {
                    r.Cells[1].Value = 1;
                    if (e.CheckedState)
                        r.Cells[1].Value = 1;
                    else
                        r.Cells[1].Value = 0;

                }
            // Business-mode grid, shown only for code "M".
            if (dgv_subpool.Visible)
                foreach (DataGridViewRow r in dgv_subpool.Rows)
                {
                    r.Cells[1].Value = 1;
                    if (e.CheckedState)
                        r.Cells[1].Value = 1;
                    else
                        r.Cells[1].Value = 0;

                }
        }

        /// <summary>
        /// The keys are the codes stored in subject_about. K and Y are offered only under
        /// "jalrevel", and only when their lists have rows.
        /// </summary>
        private void InitCombox()
        {
            // The keys are the codes stored in subject_about. Subject_Selection, SaveData and
            // GetUpdateAboutSql branch on these same letters.
            System.Collections.Generic.List<DataDisplayValue> liTmp = new System.Collections.Generic.List<DataDisplayValue>();
            liTmp.Add(new DataDisplayValue("N", "不关联"));
            liTmp.Add(new DataDisplayValue("I", "类别"));
            liTmp.Add(new DataDisplayValue("T", "进项税"));
            liTmp.Add(new DataDisplayValue("S", "销项税"));
            liTmp.Add(new DataDisplayValue("M", "经营方式"));
            liTmp.Add(new DataDisplayValue("P", "付款方式"));
            liTmp.Add(new DataDisplayValue("B", "仓库"));
            liTmp.Add(new DataDisplayValue("G", "供应商"));
            // The bank and money lists are read only in this version. They are kept in dtSubBank
            // and dtSubMoney, but within this form they only decide whether K and Y are offered.
            if (MideVelParm.VsersionSet == "jalrevel")
            {
                dtSubBank = MideVelDao.GetBankUserList(ref err);
                dtSubMoney = MideVelDao.GetMoneyProjectList(ref err);
                if (dtSubBank.Rows.Count > 0)
                {
                    liTmp.Add(new DataDisplayValue("K", "银联帐号"));
                }
                if (dtSubMoney.Rows.Count > 0)
                {
                    liTmp.Add(new DataDisplayValue("Y", "存款项目"));
                }
            }
            // Drives the subject grid's link combo. EditingControlShowing and
            // cBox_SelectedIndexChanged work with the ComboBox this column produces.
            Column7.DataSource = liTmp;
            Column7.ValueMember = "strKey";
            Column7.DisplayMember = "strDisplay";

            // Subject type names for the type column. Under XLS and BLD the members are named in
            // lower case, so they must match the column names of the table returned in those
            // versions.
            DataTable dtSubType = MideVelDao.GetSubProjectTypeList(ref err);
            Column4.DataSource = dtSubType;
            if (MideVelParm.VsersionSet == "XLS" || MideVelParm.VsersionSet == "BLD")
            {
                Column4.ValueMember = "SubType_ID".ToLower();
                Column4.DisplayMember = "SubType_Name".ToLower();
            }
            else
            {
                Column4.ValueMember = "SubType_ID";
                Column4.DisplayMember = "SubType_Name";
            }

            // Item type list for Column12, so the ProType_Id values in dgv_subpro show as names.
            DataTable dtProType = MideVelDao.GetProjectTypeList(ref err);
            Column12.DataSource = dtProType;
            if (MideVelParm.VsersionSet == "XLS" || MideVelParm.VsersionSet == "BLD")
            {
                Column12.ValueMember = "protype_id";
                Column12.DisplayMember = "protype_name";
            }
            else
            {
                Column12.ValueMember = "ProType_Id";
                Column12.DisplayMember = "ProType_Name";
            }

            // Item classes for Column24 in dgv_subcls, showing display_name for each item_clsno.
            DataTable dtItemCls = MideVelDao.GetItemClasslList(ref err);
            Column24.DataSource = dtItemCls;
            Column24.ValueMember = "item_clsno";
            Column24.DisplayMember = "display_name";

            // Base payment methods, so pay_way codes in dgv_subpay show as pay_name.
            DataTable dtPayWay = MideVelDao.GetBasePayList(ref err);
            Column37.DataSource = dtPayWay;
            Column37.ValueMember = "pay_way";
            Column37.DisplayMember = "pay_name";

            // Business-mode codes for dgv_subpool. These Y and K belong to a separate list from
            // the link codes above and do not clash with them.
            System.Collections.Generic.List<DataDisplayValue> liTmp2 = new System.Collections.Generic.List<DataDisplayValue>();
            liTmp2.Add(new DataDisplayValue("Y", "经销"));
            liTmp2.Add(new DataDisplayValue("D", "代销"));
            liTmp2.Add(new DataDisplayValue("K", "联营"));
            liTmp2.Add(new DataDisplayValue("Z", "租赁"));
            Column19.DataSource = liTmp2;
            Column19.ValueMember = "strKey";
            Column19.DisplayMember = "strDisplay";

        }

        /// <summary>
        /// 根据科目显示设置项目
        /// </summary>
        /// <param name="row"></param>
        /// <param name="subAbout">科目关联类型(为空时取该行的科目关联)</param>
        private void Subject_Selection(int row, string subAbout)
        {
            // Set first, so ShownSubjectId and the later saves refer to the row now on show.
            ClickedRow = row;
            // The name lookup works because FillData renamed the grid columns after the data
            // columns. DataGridView column names are matched without regard to case.
            string subID = dgv_subject.Rows[row].Cells["subject_id"].Value.ToString();
            // A caller may pass a code not yet written to the cell. cBox_SelectedIndexChanged does
            // this to preview the grids for a new choice.
            if (subAbout == "")
            {
                subAbout = dgv_subject.Rows[row].Cells["subject_about"].Value.ToString();
            }
            // The lower link grids are stacked at the same spot, so in most cases one is shown
            // under dgv_subpro. For "G", dgv_substock and dgv_subsup are both visible, and
            // dgv_subsup, added first to groupBox2, is in front.
            if (subAbout == "I")
            {
                dgv_subpro.Visible = true;
                dgv_subcls.Visible = true;
                dgv_subtax.Visible = false;
                dgv_subpool.Visible = false;
                dgv_subpay.Visible = false;
                dgv_substock.Visible = false;
                dgv_subsup.Visible = false;
            }
            else if (subAbout == "T" || subAbout == "S")
            {
                dgv_subpro.Visible = true;
                dgv_subcls.Visible = false;
                dgv_subtax.Visible = true;
                dgv_subpool.Visible = false;
                dgv_subpay.Visible = false;
                dgv_substock.Visible = false;
                dgv_subsup.Visible = false;

            }
            else if (subAbout == "M")
            {
                dgv_subpro.Visible = true;
                dgv_subcls.Visible = false;
                dgv_subtax.Visible = false;
                dgv_subpool.Visible = true;
                dgv_subpay.Visible = false;
                dgv_substock.Visible = false;
                dgv_subsup.Visible = false;
            }
            else if (subAbout == "P")
            {
                dgv_subpro.Visible = true;
                dgv_subcls.Visible = false;
                dgv_subtax.Visible = false;
                dgv_subpool.Visible = false;
                dgv_subpay.Visible = true;
                dgv_substock.Visible = false;
                dgv_subsup.Visible = false;
            }
            else if (subAbout == "B" || subAbout == "K" || subAbout == "Y")
            {
                dgv_subpro.Visible = true;
                dgv_subcls.Visible = false;
                dgv_subtax.Visible = false;
                dgv_subpool.Visible = false;
                dgv_subpay.Visible = false;
                dgv_substock.Visible = true;
                dgv_subsup.Visible = false;
            }
            else if (subAbout == "G")
            {
                dgv_subpro.Visible = true;
                dgv_subcls.Visible = false;
                dgv_subtax.Visible = false;
                dgv_subpool.Visible = false;
                dgv_subpay.Visible = false;
                dgv_substock.Visible = true;
                dgv_subsup.Visible = true;
            }
            else
            {
                dgv_subpro.Visible = true;
                dgv_subcls.Visible = false;
                dgv_subtax.Visible = false;
                dgv_subpool.Visible = false;
                dgv_subpay.Visible = false;
                dgv_substock.Visible = false;
                dgv_subsup.Visible = false;
            }

            // The item grid is reloaded for every code, including "N".
            dtSubPro = MideVelDao.GetSheetBaseConfig(subID, "07", ref err);
            FillData(dgv_subpro, dtSubPro, true);

            // Only the grid for the current code is reloaded. The other tables keep their last
            // content while hidden.
            if (subAbout == "T" || subAbout == "S")
            {
                dtSubTax = MideVelDao.GetSubTaxList(subID, ref err);
                FillData(dgv_subtax, dtSubTax, true);
            }
            if (subAbout == "M")
            {
                dtSubPool = MideVelDao.GetSubPoolList(subID, ref err);
                FillData(dgv_subpool, dtSubPool, true);
            }
            if (subAbout == "P")
            {
                dtSubPay = MideVelDao.GetSubPayList(subID, ref err);
                FillData(dgv_subpay, dtSubPay, true);
            }
            if (subAbout == "B" || subAbout == "K" || subAbout == "Y")
            {
                dtSubStock = MideVelDao.GetSubStockList(subID, ref err);
                FillData(dgv_substock, dtSubStock, true);
            }
            if (subAbout == "G")
            {
                dtSubSup = MideVelDao.GetSubSupList(subID, ref err);
                FillData(dgv_subsup, dtSubSup, true);
            }
            if (subAbout == "I")
            {
                dtSubCls = MideVelDao.GetSubClsList(subID, ref err);
                FillData(dgv_subcls, dtSubCls, true);
            }
            // The grids now hold database data for this subject, so every pending flag is dropped.
            // Callers that must keep a change set the flag again after this call.
            IniBoolParm();
        }

        /// <summary>
        /// The tree has a fixed root labelled 科目 at tree level 0. Subjects with Subject_Level 0
        /// become level-1 nodes, and deeper subjects hang below them, so a node's tree level is its
        /// Subject_Level plus one. Each node's Name is the subject ID, which the tree and add
        /// handlers use as a filter key.
        /// </summary>
        private void IniTreeView()
        {
            tv_subject.Nodes.Clear();
            // Unlike the other DAO calls here, this one takes no error argument.
            DataTable dtSubTree = MideVelDao.GetSubProjectTreeList();
            TreeNode ParentTN = new TreeNode();
            ParentTN.Text = "科目";
            tv_subject.Nodes.Add(ParentTN);

            foreach (DataRow dr in dtSubTree.Rows)
            {
                int Subject_Level = Convert.ToInt16(dr["Subject_Level"]);
                string Subject_ParentID = dr["Subject_ParentID"].ToString().Trim();
                string Subject_Type = dr["Subject_Type"].ToString().Trim();
                string Subject_ID = dr["Subject_ID"].ToString().Trim();
                string Subject_Name = dr["Subject_Name"].ToString().Trim();

                if (Subject_Level == 0)
                {
                    TreeNode rootNode = new TreeNode();
                    rootNode.Text = Subject_Name;
                    rootNode.Name = Subject_ID;
                    ParentTN.Nodes.Add(rootNode);
                    // Builds each branch depth-first before moving to the next level-0 row.
                    AddChild(dtSubTree, Subject_Level, Subject_ParentID, Subject_Type, Subject_ID, rootNode.Nodes);
                }
            }
            // Selecting the root on a created tree raises AfterSelect, which filters whatever
            // dtSubject holds then. Load and RefreshData reload and rebind right after.
            tv_subject.Nodes[0].Expand();
            tv_subject.SelectedNode = ParentTN;
        }

        /// <summary>
        /// Scans the whole table for each node, so building the tree costs about rows × nodes
        /// comparisons. A row becomes a child when its level is exactly one more and its parent
        /// matches nowSubID.
        /// </summary>
        private void AddChild(DataTable dt, int nowLevel, string nowParentID, string nowSubType, string nowSubID, TreeNodeCollection nodes)
        {
            foreach (DataRow dr in dt.Rows)
            {
                int Level = Convert.ToInt16(dr["Subject_Level"]);
                string ParentID = dr["Subject_ParentID"].ToString().Trim();
                string Subject_Type = dr["Subject_Type"].ToString().Trim();
                string strID = dr["Subject_ID"].ToString().Trim();
                string strName = dr["Subject_Name"].ToString().Trim();
                // A row with no parent is attached under its type. For example, a level-1 row with
                // type "1" and an empty parent goes under the level-0 node whose Subject_ID is
                // "1".
                if (ParentID == "")
                {
                    ParentID = Subject_Type;
                }
                if (Level == nowLevel + 1 && ParentID == nowSubID)
                {
                    TreeNode newNode = new TreeNode();
                    // The text shows the ID in brackets. Name keeps the bare ID for filtering.
                    newNode.Text = "[" + strID + "]" + strName;
                    newNode.Name = (strID);
                    nodes.Add(newNode);
                    AddChild(dt, Level, ParentID, Subject_Type, strID, newNode.Nodes);
                }
            }
        }

        /// <summary>
        /// Binds dt to a grid that keeps its designer columns. With blIniCol, designer column i is
        /// renamed to table column i, so each table must list its columns in the grid's designer
        /// order and must not have more columns than the grid. A null table returns early and
        /// leaves the grid's old binding in place.
        /// </summary>
        private void FillData(DataGridView dgv, DataTable dt, bool blIniCol)
        {
            if (dt == null)
            {
                return;
            }

            // Fixed layout of dgv_subpro's data under XLS and BLD. All three names must exist in
            // the table for the projection below.
            string[] cols = new string[] { "Subject_ID", "ProType_Id", "Sequence" };
            if (blIniCol)
            {

                if (MideVelParm.VsersionSet == "XLS" || MideVelParm.VsersionSet == "BLD")
                {
                    // An empty result with no columns gets the three columns, so the grid can
                    // still be bound and renamed.
                    if (dt.Columns.Count == 0 && dgv == dgv_subpro)
                    {
                        for (int i = 0; i < cols.Length; i++)
                        {
                            dt.Columns.Add(cols[i]);
                        }

                    }
                    if (dgv == dgv_subpro && dt.Columns.Count >= 1)
                    {
                        // dt now refers to a new projected table. The grid is bound to it and not
                        // to the caller's table, so dtSubPro and the grid's source are different
                        // objects here.
                        dt = dt.DefaultView.ToTable(false, cols);
                    }
                }


                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // DataPropertyName binds the column, and Name lets code address the cell by
                    // the data column's name.
                    dgv.Columns[i].DataPropertyName = dt.Columns[i].ColumnName;

                    dgv.Columns[i].Name = dt.Columns[i].ColumnName;
                }
            }

            // Set before DataSource, so the grid adds no columns of its own and keeps the designer
            // columns.
            dgv.AutoGenerateColumns = false;
            dgv.DataSource = dt;
        }



        /// <summary>
        /// A result of -1 (cancelled or failed save) or 2 (discarded, with the list already rebuilt
        /// by RefreshList) ends here. The tree selection has already moved at this point.
        /// </summary>
        private void tv_project_AfterSelect(object sender, TreeViewEventArgs e)
        {
            int answer = ShowNeedUpdate();
            if (answer == -1 || answer == 2)
            {
                return;
            }
            // The selection may already be gone when the handler runs. Then nothing is refiltered.
            TreeNode tn = tv_subject.SelectedNode;
            if (tn == null)
            {
                return;
            }
            int level = tn.Level;
            string key = tn.Name;
            DataRow[] rwsList = null;
            // Root: every subject. Level 1: the node's Name is a type code. Deeper: the node's
            // children plus the node's own subject, so the subject itself appears in its own list.
            if (level == 0)
            {
                rwsList = dtSubject.Select("1=1");
            }
            else if (level == 1)
            {
                rwsList = dtSubject.Select("subject_type ='" + SqlText(key) + "'");
            }
            else
            {
                rwsList = dtSubject.Select("subject_parentid ='" + SqlText(key) + "' or subject_id ='" + SqlText(key) + "'");
            }

            if (rwsList.Length != 0)
            {
                // The rows are copied, so edits in dtSubDetail never reach dtSubject.
                dtSubDetail = rwsList.CopyToDataTable();

            }
            else
            {
                // Clone gives the columns without rows, so the grid still gets named columns and
                // AddData can add a row.
                dtSubDetail = dtSubject.Clone();
            }
            FillData(dgv_subject, dtSubDetail, true);
            if (dtSubDetail.Rows.Count > 0)
            {
                Subject_Selection(0, "");
            }
            else
            {
                // With an empty list there is no subject to show links for.
                dgv_subpro.Visible = false;
                dgv_subcls.Visible = false;
                dgv_subtax.Visible = false;
                dgv_subpool.Visible = false;
                dgv_subpay.Visible = false;
                dgv_substock.Visible = false;
            }
            // Nothing from the previous list is pending after refiltering.
            IniBoolParm();



        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // While SaveData runs the form is not topmost, so its message boxes can come in front.
            // Afterwards TopMost is set to true whatever it was before.
            this.TopMost = false;
            SaveData("");
            this.TopMost = true;
        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Hands closing to the subscriber. Nothing here checks for unsaved changes.
            CloseFather();//触发事件
        }

        /// <summary>
        /// Trims only what is displayed; the bound value keeps any padding. For example, "1001  "
        /// is shown as "1001".
        /// </summary>
        private void DGV_CellFormatting(object sender, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value is string)
            {
                e.Value = e.Value.ToString().Trim();
            }
        }

        /// <summary>
        /// Writes a 1-based number into the row header: row index 0 shows "1".
        /// </summary>
        private void DGV_RowStateChanged(object sender, System.Windows.Forms.DataGridViewRowStateChangedEventArgs e)
        {
            int index = e.Row.Index + 1;
            e.Row.HeaderCell.Value = string.Format("{0}", index);
        }

        /// <summary>
        /// 维护核算项目
        /// </summary>
        private void dgv_subpro_DoubleClick(object sender, EventArgs e)
        {
            // With an empty subject list there is no subject to attach items to.
            if (dgv_subject.Rows.Count < 1)
            {
                return;
            }
            int rowIndex = dgv_subject.CurrentRow.Index;
            if (rowIndex < 0)
            {
                return;
            }

            // Items are stored under the subject ID, so a subject not yet inserted cannot take
            // them.
            if (dtSubDetail.Rows[rowIndex].RowState == DataRowState.Added)
            {
                MessageBox.Show("请保存当前的会计科目后再进行核算科目的设置", "提示信息");
                return;
            }

            string subID = dgv_subject.Rows[rowIndex].Cells["subject_id"].Value.ToString().Trim();



            // Builds a comma list of the item types already shown. For example, rows "01" and "03"
            // give ",01,03", trimmed to "01,03".
            string hasProType = "";
            for (int i = 0; i < dgv_subpro.Rows.Count; i++)
            {
                hasProType = hasProType + "," + dgv_subpro.Rows[i].Cells["protype_id"].Value.ToString().Trim();
            }
            if (hasProType.Length > 0) hasProType = hasProType.Substring(1);

            // The picker gets its mode, the subject, the current IDs and the current table. Its
            // result is used only when it returns OK.
            Km_SelectForm frm = new Km_SelectForm("ProjectType", subID, hasProType, dtSubPro);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                // Bound with blIniCol false, so the returned table must already match the renamed
                // columns. NeedUpdateSub makes GetUpdateSubSql rewrite every item row for this
                // subject.
                dtSubPro = frm.rtnDT;
                FillData(dgv_subpro, dtSubPro, false);
                NeedUpdateSub = true;
            }
        }

        /// <summary>
        /// 维护往来单位类别
        /// </summary>
        private void dgv_subcls_DoubleClick(object sender, EventArgs e)
        {
            // Same guard as the item picker. Unlike it, there is no check for an unsaved subject
            // here.
            if (dgv_subject.Rows.Count < 1)
            {
                return;
            }
            int rowIndex = dgv_subject.CurrentRow.Index;
            if (rowIndex < 0)
            {
                return;
            }
            // The subject whose classes are being picked is the current row's, which
            // Subject_Selection has shown in dgv_subcls.
            string subID = dgv_subject.Rows[rowIndex].Cells["subject_id"].Value.ToString().Trim();
            string hasProType = "";
            // Comma list of the class IDs already linked, built the same way as the item list.
            for (int i = 0; i < dgv_subcls.Rows.Count; i++)
            {
                hasProType = hasProType + "," + dgv_subcls.Rows[i].Cells["ItemCls_Id"].Value.ToString().Trim();
            }
            if (hasProType.Length > 0) hasProType = hasProType.Substring(1);

            // The same picker form, opened in "ItemClass" mode with the current class table.
            Km_SelectForm frm = new Km_SelectForm("ItemClass", subID, hasProType, dtSubCls);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                // Class links are part of the link table, so this sets NeedUpdateAbout and not
                // NeedUpdateSub.
                dtSubCls = frm.rtnDT;
                FillData(dgv_subcls, dtSubCls, false);
                NeedUpdateAbout = true;
            }
        }

        private void dgv_subject_CellClick(object sender, DataGridViewCellEventArgs e)
        {

        }


        /// <summary>
        /// TopMost is dropped during the delete for the same reason as in btnSave_Click.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            this.TopMost = false;
            DeleteData();
            this.TopMost = true;
        }
        /// <summary>
        /// 删除科目
        /// </summary>
        private void DeleteData()
        {
            // Nothing to delete without a current cell.
            if (dgv_subject.CurrentCell == null)
            {
                return;
            }
            int rowIndex = dgv_subject.CurrentCell.RowIndex;
            if (rowIndex < 0)
            {
                return;
            }
            // Only rows already stored are checked against the database. An unsaved new row can be
            // removed freely.
            if (dtSubDetail.Rows[rowIndex].RowState != DataRowState.Added)
            {
                string strNo = dgv_subject.Rows[rowIndex].Cells["subject_id"].Value.ToString().Trim();
                // "noid" keeps the lookups from running with an empty key.
                if (strNo == null || strNo == "")
                {
                    strNo = "noid";
                }

                // Refused when the lookup with code "25" returns rows. The message says the
                // subject has child subjects.
                if (MideVelDao.GetSheetBaseConfig(strNo, "25", ref err).Rows.Count > 0)
                {
                    MessageBox.Show("该科目存在有子科目，不允许删除！", "提示信息");
                    return;
                }

                // Refused when the lookup with code "26" returns rows. The message says the
                // subject is used in document settings.
                if (MideVelDao.GetSheetBaseConfig(strNo, "26", ref err).Rows.Count > 0)
                {
                    MessageBox.Show("该科目在单据设置中已被引用，不允许删除！", "提示信息");
                    return;
                }
            }

            if (MessageBox.Show("请确认是否删除当前选中行的数据？", "提示信息", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                if (dgv_subject.RowCount > 0)
                {
                    // Picks the row to show after deletion. For example, with 5 rows, deleting
                    // index 1 keeps index 1, which the next row takes over, and deleting index 4
                    // moves to index 3.
                    if (dgv_subject.RowCount > rowIndex + 1)
                    {
                        ClickedRow = rowIndex;
                    }
                    else
                    {
                        ClickedRow = rowIndex - 1;
                    }
                    // This also clears every flag, so NeedUpdateList is set again below to make
                    // the deletion visible to SaveData.
                    Subject_Selection(ClickedRow, "");
                }

                DataGridViewRow row = dgv_subject.Rows[rowIndex];
                if (row.Cells["subject_id"].Value.ToString() == "")//新增未保存就删除
                {
                    // The bound DataRow is deleted (the grid row goes with it). A row still in
                    // Added state leaves the table at once; others stay as Deleted for SaveData
                    // to turn into DELETE statements.
                    ((DataRowView)row.DataBoundItem).Row.Delete();
                    // An unsaved row leaves the table at once, so there is nothing to send. The
                    // flag only marks the list as changed for ShowNeedUpdate.
                    NeedUpdateList = true;
                }
                else
                {
                    ((DataRowView)row.DataBoundItem).Row.Delete();
                    NeedUpdateList = true;
                    // Sends the DELETE statements together with any other pending list edits.
                    // "del" only changes the success message.
                    SaveData("del");
                }

                // Keeps the highlight on the row that was shown after the deletion.
                if (dgv_subject.RowCount > 0 && !dgv_subject.Rows[ClickedRow].Selected)
                {
                    dgv_subject.Rows[ClickedRow].Selected = true;
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// 点击切换列表，删除取消判断是否需要刷新
        /// </summary>
        /// <returns></returns>
        private int ShowNeedUpdate()
        {
            // Return codes: 0 when nothing is pending, 1 when the save succeeded, -1 when the user
            // cancelled or the save failed, and 2 when changes were discarded and the list
            // rebuilt.
            if (NeedUpdateList | NeedUpdateSub | NeedUpdateAbout)
            {

                DialogResult dlgs = MessageBox.Show("当前行数据已经发生改变，是否保存？", "提示信息", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                if (dlgs == DialogResult.Yes)
                {
                    // SaveData also returns true when there was nothing to send.
                    if (SaveData(""))
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }

                }
                else if (dlgs == DialogResult.No)
                {
                    // Rebuilds from dtSubject, which drops unsaved rows and edits.
                    // Subject_Selection inside it clears the flags when rows remain.
                    RefreshList();
                    return 2;
                }
                else if (dlgs == DialogResult.Cancel)
                {
                    return -1;
                }
            }
            else
            {
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// 存储数据
        /// </summary>
        private bool SaveData(string type)
        {
            // SaveData returns false only on a validation stop or a failed Updata, and no
            // statement has been sent in either case.
            string strSql;
            string subID;
            string subAbout;
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
            // With list changes, every row of dtSubDetail is visited, and item and link SQL is
            // added only for the subject on show. Otherwise only the current row's item and link
            // SQL is built.
            if (NeedUpdateList)
            {
                dtSubDetail.GetChanges();
                // Index i is also passed to GetUpdateSubSql and GetUpdateAboutSql, which index
                // dtSubDetail.Rows, so rows and grid must stay in the same order.
                for (int i = 0; i < dtSubDetail.Rows.Count; i++)
                {
                    string subName = "";
                    string subType = "";
                    string subLvl = "";
                    string ParentID = "";

                    // A deleted row's current values cannot be read, so the ID and link code come
                    // from the Original version. The subject, its items and the link rows for its
                    // original code are removed. For "N" or an unknown code only the subject and
                    // its items are deleted.
                    if (dtSubDetail.Rows[i].RowState == DataRowState.Deleted)
                    {
                        subID = SqlText(dtSubDetail.Rows[i]["subject_id", DataRowVersion.Original].ToString().Trim());
                        subAbout = dtSubDetail.Rows[i]["subject_About", DataRowVersion.Original].ToString().Trim();
                        // Under XLS every delete is limited to the current customer's rows.
                        strSql = "delete Finance_t_Subject where subject_id='" + subID + "'" + (MideVelParm.VsersionSet == "XLS" ? " and Cust_Id='" + MideVelParm.XLSCustNo + "'" : "") + ";";
                        sbSql.Append(strSql);

                        strSql = "delete from Finance_t_Sub_Pro where subject_id='" + subID + "'";
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                        }
                        else
                        {
                            strSql += ";";
                        }
                        sbSql.Append(strSql);

                        if (subAbout == "T" || subAbout == "S")
                        {
                            strSql = "delete from Finance_t_Sub_Tax where subject_id='" + subID + "'";
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                            }
                            else
                            {
                                strSql += ";";
                            }
                            sbSql.Append(strSql);
                        }
                        else if (subAbout == "M")
                        {
                            strSql = "delete from Finance_t_Sub_Pool where subject_id='" + subID + "'";
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                            }
                            else
                            {
                                strSql += " ;";
                            }
                            sbSql.Append(strSql);
                        }
                        else if (subAbout == "P")
                        {
                            strSql = "delete from Finance_t_Sub_Pay where subject_id='" + subID + "'";
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                            }
                            else
                            {
                                strSql += ";";
                            }
                            sbSql.Append(strSql);
                        }
                        else if (subAbout == "I")
                        {
                            strSql = "delete from Finance_t_Sub_Cls where subject_id='" + subID + "'";
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                            }
                            else
                            {
                                strSql += ";";
                            }
                            sbSql.Append(strSql);
                        }
                        else if (subAbout == "B")
                        {
                            // Store, bank and money links share one table, so each delete is
                            // limited to its own branch_type.
                            strSql = "delete from Finance_t_Sub_Branch where subject_id='" + subID + "' and branch_type ='stock'";
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                            }
                            else
                            {
                                strSql += ";";
                            }
                            sbSql.Append(strSql);
                        }
                        else if (subAbout == "G")
                        {
                            strSql = "delete from Finance_t_Sub_SupCust where subject_id='" + subID + "'";
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                            }
                            else
                            {
                                strSql += ";";
                            }
                            sbSql.Append(strSql);
                        }
                        else if (subAbout == "K")
                        {
                            strSql = "delete from Finance_t_Sub_Branch where subject_id='" + subID + "' and branch_type ='bank'";
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                            }
                            else
                            {
                                strSql += ";";
                            }
                            sbSql.Append(strSql);
                        }
                        else if (subAbout == "Y")
                        {
                            strSql = "delete from Finance_t_Sub_Branch where subject_id='" + subID + "' and branch_type ='money'";
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                            }
                            else
                            {
                                strSql += ";";
                            }
                            sbSql.Append(strSql);
                        }

                    }
                    else
                    {
                        // Unchanged rows are checked as well, so one row with an empty ID, name or
                        // type anywhere in the list blocks the whole save and nothing is sent.
                        subID = SqlText(dtSubDetail.Rows[i]["subject_id"].ToString().Trim());
                        subAbout = SqlText(dtSubDetail.Rows[i]["subject_About"].ToString());
                        subName = SqlText(dtSubDetail.Rows[i]["subject_name"].ToString());
                        subType = SqlText(dtSubDetail.Rows[i]["subject_type"].ToString());
                        subLvl = SqlText(dtSubDetail.Rows[i]["subject_level"].ToString());
                        ParentID = SqlText(dtSubDetail.Rows[i]["subject_parentid"].ToString());
                        if (string.IsNullOrEmpty(subID))
                        {
                            MessageBox.Show("会计科目编码不能为空！", "提示信息");
                            return false;
                        }
                        if (string.IsNullOrEmpty(subName))
                        {
                            MessageBox.Show("会计科目名称不能为空", "提示信息");
                            return false;
                        }
                        if (string.IsNullOrEmpty(subType))
                        {
                            MessageBox.Show("科目类别不能为空", "提示信息");
                            return false;
                        }

                        // Only the name and link code are updated. ID, type and parent cannot be
                        // edited on saved rows (see dgv_subject_CellBeginEdit).
                        if (dtSubDetail.Rows[i].RowState == DataRowState.Modified)
                        {
                            strSql = "update Finance_t_Subject set subject_name = '" + subName + "',subject_About = '" + subAbout + "'  where subject_id ='" + subID + "'";
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                            }
                            else
                            {
                                strSql += ";";
                            }
                            sbSql.Append(strSql);
                            // These read the grids of the subject currently shown, so they are
                            // written only for that subject's row.
                            if (subID == ShownSubjectId())
                            {
                                sbSql.Append(GetUpdateSubSql(i));
                                sbSql.Append(GetUpdateAboutSql(i));
                            }

                        }
                        else if (dtSubDetail.Rows[i].RowState == DataRowState.Added)
                        {
                            // Inserts store the level and parent set by
                            // dgv_subject_CellValidating. Level stays "1" and parent stays empty
                            // when no parent was entered.
                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                strSql = "insert into  Finance_t_Subject (subject_id,subject_name,subject_type,subject_level,subject_parentid,subject_about,Cust_Id)  "
                                        + "values ('" + subID + "','" + subName + "','" + subType + "','" + subLvl + "','" + ParentID + "','" + subAbout + "','" + MideVelParm.XLSCustNo + "');";
                            }
                            else
                            {
                                strSql = "insert into  Finance_t_Subject (subject_id,subject_name,subject_type,subject_level,subject_parentid,subject_about)  "
                                       + "values ('" + subID + "','" + subName + "','" + subType + "','" + subLvl + "','" + ParentID + "','" + subAbout + "');";
                            }
                            sbSql.Append(strSql);
                            if (subID == ShownSubjectId())
                            {
                                sbSql.Append(GetUpdateSubSql(i));
                                sbSql.Append(GetUpdateAboutSql(i));
                            }
                        }

                    }
                }
            }
            else
            {
                // No list changes: only pending item and link edits of the current row are
                // written.
                if (dgv_subject.CurrentRow != null)
                {
                    sbSql.Append(GetUpdateSubSql(dgv_subject.CurrentRow.Index));
                    sbSql.Append(GetUpdateAboutSql(dgv_subject.CurrentRow.Index));
                }
            }

            // An empty batch sends nothing, shows no message and counts as success.
            if (sbSql.ToString() != "")
            {
                // One Updata call carries all statements.
                if (MideVelDao.Updata(sbSql.ToString(), ref err))
                {
                    // Deleted rows leave the table, and added or modified rows become Unchanged,
                    // so a second save does not repeat them.
                    dtSubDetail.AcceptChanges();
                    IniBoolParm();
                    // dtSubject is reread so later filtering sees the saved state. The grid keeps
                    // dtSubDetail, and the tree is not rebuilt here.
                    dtSubject = MideVelDao.GetSubProjectList("%", ref err); //刷新科目列表
                    XlsSubjectColumns();

                    if (type == "del")
                    {
                        MessageBox.Show("删除成功！", "提示信息");
                    }
                    else
                    {
                        MessageBox.Show("保存成功！", "提示信息");
                    }

                    // Runs only outside XLS and BLD. An error here only shows a message, and the
                    // save still returns true.
                    if (MideVelParm.VsersionSet != "XLS" && MideVelParm.VsersionSet != "BLD")
                    {
                        //清除多余的商品类别关联
                        MideVelDao.ClearMoreSubjectAbout(ref err);
                        if (err != "")
                        {
                            MessageBox.Show("清除多余的商品类别关联过程中出错！", "提示信息");
                        }
                    }
                }
                else
                {
                    // The error text from Updata is appended. Row states and flags are left as
                    // they were, so the user can correct and save again.
                    MessageBox.Show("保存失败！" + err, "提示信息");
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// 增加科目
        /// </summary>
        private void AddData()
        {
            // An empty subject_id is what DeleteData uses to recognise a row that was never saved.
            DataRow dr = dtSubDetail.NewRow();
            dr["subject_id"] = "";
            // The type follows the tree node. At level 1 the node's Name is the type, at level 2
            // its parent's Name is the type, and otherwise the last grid row's type is copied.
            TreeNode tn = tv_subject.SelectedNode;
            if (tn != null)
            {
                int level = tn.Level;
                string key = tn.Name;
                if (level == 1)
                {
                    dr["subject_type"] = key;
                }
                else if (level == 2)
                {
                    dr["subject_type"] = tn.Parent.Name;
                }
                else
                {
                    if (dgv_subject.RowCount > 0)
                    {
                        dr["subject_type"] = dgv_subject.Rows[dgv_subject.RowCount - 1].Cells["subject_type"].Value.ToString();
                    }
                }
            }
            // Every new row starts at level 1 with no link. Entering a parent in
            // dgv_subject_CellValidating later sets the level to the parent's level plus one.
            dr["subject_level"] = "1";
            dr["subject_about"] = "N";

            // Row state becomes Added. dgv_subject_CellBeginEdit, cBox_SelectedIndexChanged and
            // dgv_subpro_DoubleClick check this state.
            dtSubDetail.Rows.Add(dr);
            dgv_subject.DataSource = dtSubDetail;
            dgv_subject.ClearSelection();
            // Puts the cursor in the first column of the new row. Moving to it can raise RowEnter,
            // whose Subject_Selection clears the flags.
            dgv_subject.CurrentCell = dgv_subject.Rows[dgv_subject.RowCount - 1].Cells[0];
            dgv_subject.Rows[dgv_subject.RowCount - 1].Selected = true;
            // The new row is last in both the table and the grid.
            ClickedRow = dtSubDetail.Rows.Count - 1;
            // Set last, after the moves above that may have cleared it.
            NeedUpdateList = true;
        }
        private void dgv_subject_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Names come from FillData and are compared exactly, so they must be spelled as the
            // table's columns are.
            string strColumn = ((DataGridView)sender).Columns[e.ColumnIndex].Name;
            if (strColumn == "subject_id" || strColumn == "subject_type" || strColumn == "subject_parentid")
            {
                // ID, type and parent stay editable until the row is first saved.
                if (dtSubDetail.Rows[e.RowIndex].RowState == DataRowState.Added)
                {
                    e.Cancel = false;
                    return;
                }
                //不允许修改
                e.Cancel = true;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Writes pending item and link edits of the current row before the new row is added.
            // Subject list changes are not saved here.
            if (dgv_subject.CurrentRow != null)
            {
                string sql = GetUpdateSubSql(dgv_subject.CurrentRow.Index) + " " + GetUpdateAboutSql(dgv_subject.CurrentRow.Index);
                if (sql.Trim() != "")
                {


                    // On failure the add is abandoned and the flags stay set.
                    if (MideVelDao.Updata(sql, ref err))
                    {
                        NeedUpdateAbout = false;
                        NeedUpdateSub = false;
                    }
                    else
                    {
                        MessageBox.Show("更新失败！" + err, "提示信息");
                        return;
                    }
                }
            }
            // Adds the new row only after a successful write, or when there was nothing pending.
            AddData();
        }


        /// <summary>
        /// Any change in a link grid marks the link tables for rewriting.
        /// </summary>
        private void dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            NeedUpdateAbout = true;
        }
        private void dgv_subject_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Only the link column gets this handling. The row check skips header cells.
            if (dgv_subject.CurrentCell.OwningColumn.Name.ToLower() == "subject_about" && dgv_subject.CurrentCell.RowIndex != -1)
            {
                ComboBox cBox = e.Control as ComboBox;
                if (cBox != null)
                {
                    // Index at the start of editing. A choice the rules below refuse falls back to
                    // it.
                    comBoxIndex = cBox.SelectedIndex;
                }

                // The grid reuses one ComboBox as the editing control for every cell of the
                // column. So the handler is detached again in combox_Leave to keep it from firing
                // for other cells, and before it is attached, so that it is attached once.
                cBox.SelectedIndexChanged -= new EventHandler(cBox_SelectedIndexChanged);
                cBox.SelectedIndexChanged += new EventHandler(cBox_SelectedIndexChanged);//监视当前正在编辑的单元格下拉选项改变事件
            }
        }


        /// <summary>
        /// Runs on each change of the link combo while the subject_about cell is edited. It applies
        /// the level rules, previews the side grids for the chosen code and marks the list changed.
        /// The code reaches the cell itself only when editing ends.
        /// </summary>
        private void cBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cBox = sender as ComboBox;
            // At this point dgv_subject.CurrentRow is the row whose link cell is being edited.
            int rowIndex = dgv_subject.CurrentRow.Index;
            // Links need a saved subject ID. The handler is detached first, so resetting to index
            // 0, the "N" entry, does not run it again, and the method then continues with "N".
            if (dtSubDetail.Rows[rowIndex].RowState == DataRowState.Added)//行还未保存
            {
                cBox.SelectedIndexChanged -= new EventHandler(cBox_SelectedIndexChanged);
                MessageBox.Show("请保存当前的会计科目后再进行核算关联的设置", "提示信息");
                cBox.SelectedIndex = 0;

            }
            // Attached once, whatever number of selections are made.
            cBox.Leave -= new EventHandler(combox_Leave);
            cBox.Leave += new EventHandler(combox_Leave);

            if (cBox.SelectedValue != null)
            {
                string subName = dtSubDetail.Rows[rowIndex]["subject_name"].ToString();
                string subType = dtSubDetail.Rows[rowIndex]["subject_type"].ToString();
                string subLvl = dtSubDetail.Rows[rowIndex]["subject_level"].ToString();
                string ParentID = dtSubDetail.Rows[rowIndex]["subject_parentid"].ToString();

                string subAbout = cBox.SelectedValue.ToString();

                // A level-1 subject may not link item classes; levels above 1 may not link
                // business modes or payment methods. For example, choosing "M" on a level-2
                // subject shows the message and restores the earlier choice. Restoring the index
                // raises this handler again with the earlier value.
                if (subLvl == "1" && subAbout == "I")  //一级科目
                {
                    MessageBox.Show("第一级科目不允许设置与商品关联", "提示信息");
                    cBox.SelectedIndex = comBoxIndex;
                    return;
                }

                if (Convert.ToInt16(subLvl) > 1 && subAbout == "M")
                {
                    MessageBox.Show("非第一级科目不允许设置与经营方式关联", "提示信息");
                    cBox.SelectedIndex = comBoxIndex;
                    return;
                }

                if (Convert.ToInt16(subLvl) > 1 && subAbout == "P")
                {
                    MessageBox.Show("非第一级科目不允许设置与付款方式关联", "提示信息");
                    cBox.SelectedIndex = comBoxIndex;
                    return;
                }

                // Previews the grids for the new code, which also clears the flags, so
                // NeedUpdateList is set after the call.
                Subject_Selection(dgv_subject.CurrentRow.Index, subAbout);
                NeedUpdateList = true;
            }

        }
        /// <summary>
        /// Detached when the combo loses focus, so the reused editing control does not react to
        /// changes made in other cells.
        /// </summary>
        private void combox_Leave(object sender, EventArgs e)
        {
            (sender as ComboBox).SelectedIndexChanged -= new EventHandler(cBox_SelectedIndexChanged);
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        private void RefreshList()
        {
            // Rebuilds dtSubDetail from the last loaded list for the selected node, dropping
            // unsaved grid edits. Below the type level only direct children are taken. ClickedRow
            // is kept while in range; otherwise the first row is shown.
            TreeNode tn = tv_subject.SelectedNode;
            // No selected node: the list is left as it is.
            if (tn == null)
            {
                return;
            }
            int level = tn.Level;
            string key = tn.Name;
            DataRow[] rwsList = null;
            if (level == 0)
            {
                rwsList = dtSubject.Select("1=1");
            }
            else if (level == 1)
            {
                rwsList = dtSubject.Select("subject_type ='" + SqlText(key) + "'");
            }
            else
            {
                rwsList = dtSubject.Select("subject_parentid ='" + SqlText(key) + "'");
            }
            if (rwsList.Length != 0)
            {
                dtSubDetail = rwsList.CopyToDataTable();
            }
            else
            {
                dtSubDetail = dtSubject.Clone();
            }
            FillData(dgv_subject, dtSubDetail, true);
            if (dtSubDetail.Rows.Count > 0)
            {
                // For example, if ClickedRow is 7 but the rebuilt list has 5 rows, row 0 is shown.
                if (ClickedRow >= dtSubDetail.Rows.Count)
                {
                    Subject_Selection(0, "");
                }
                else
                {
                    Subject_Selection(ClickedRow, "");
                }
            }

        }

        /// <summary>
        /// Any edit in the subject grid, including the link code being committed, marks the list
        /// changed.
        /// </summary>
        private void dgv_subject_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            NeedUpdateList = true;
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        private void IniBoolParm()
        {
            // Called after data for the shown subject is reloaded or saved, when grids and
            // database agree.
            NeedUpdateSub = false;
            NeedUpdateList = false;
            NeedUpdateAbout = false;

        }

        /// <summary>
        /// RowEnter is raised before the new row becomes current, so SaveSubOther still writes the
        /// edits of the row being left.
        /// </summary>
        private void dgv_subject_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                return;
            }
            // If the write fails, the grids keep the old subject and the flags stay set.
            if (!SaveSubOther())
            {
                return;
            }

            Subject_Selection(e.RowIndex, "");
        }

        /// <summary>
        /// Returns SQL that replaces every item row of the subject at dtSubDetail index row with
        /// the rows now in dgv_subpro, or "" when NeedUpdateSub is clear. dgv_subpro must show that
        /// same subject.
        /// </summary>
        private string GetUpdateSubSql(int row)
        {
            string strSql = "";
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder();

            if (NeedUpdateSub)
            {
                string subID = SqlText(dtSubDetail.Rows[row]["subject_id"].ToString().Trim());
                // A subject without an ID gives no SQL, because the delete would be unkeyed.
                if (string.IsNullOrEmpty(subID))
                {
                    return strSql;
                }
                // Delete first, then insert one row per grid row, so removed items disappear.
                strSql = "delete from Finance_t_Sub_Pro where subject_id='" + subID + "'";
                if (MideVelParm.VsersionSet == "XLS")
                {
                    strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                }
                else
                {
                    strSql += ";";
                }
                sbSql.Append(strSql);
                for (int i = 0; i < dgv_subpro.Rows.Count; i++)
                {
                    string protypeID = SqlText(dgv_subpro.Rows[i].Cells["ProType_Id"].Value.ToString());
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSql = "insert into Finance_t_Sub_Pro (Subject_ID,ProType_Id,Sequence,Cust_Id) values ('" + subID + "','" + protypeID + "'," + (i + 1).ToString() + " ,'" + MideVelParm.XLSCustNo + "');";
                    }
                    else
                    {
                        // Sequence is the grid position plus one. For example, grid rows A then B
                        // are stored as (A,1) and (B,2).
                        strSql = "insert into Finance_t_Sub_Pro (Subject_ID,ProType_Id,Sequence) values ('" + subID + "','" + protypeID + "'," + (i + 1).ToString() + " );";
                    }

                    sbSql.Append(strSql);
                }
            }
            else
            {
                sbSql.Append("");
            }
            return sbSql.ToString();
        }

        /// <summary>
        /// Rewrites the link rows of the subject at index row from the visible link grid, choosing
        /// the table by the subject_about value held in dtSubDetail, or returns "" when
        /// NeedUpdateAbout is clear. Each branch deletes the subject's rows, then inserts one row
        /// per grid row, unchecked ones included with their is_select value.
        /// </summary>
        private string GetUpdateAboutSql(int row)
        {
            string strSql = "";
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
            if (NeedUpdateAbout)
            {
                string subID = SqlText(dtSubDetail.Rows[row]["subject_id"].ToString().Trim());
                // Read from the table, so a link code picked in the combo is used only after it
                // has been committed to the row.
                string subAbout = dtSubDetail.Rows[row]["subject_about"].ToString().Trim();
                if (string.IsNullOrEmpty(subID))
                {
                    return strSql;
                }
                // "N" has no link table, so nothing is written.
                if (subAbout == "N")
                {

                }
                else if (subAbout == "T" || subAbout == "S")
                {
                    // Input and output tax ("T" and "S") share Finance_t_Sub_Tax and dgv_subtax.
                    strSql = "delete from Finance_t_Sub_Tax where subject_id='" + subID + "'";
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                    }
                    else
                    {
                        strSql += ";";
                    }
                    sbSql.Append(strSql);
                    for (int i = 0; i < dgv_subtax.Rows.Count; i++)
                    {
                        // Cells are addressed by data column names, which FillData gave to the
                        // grid columns.
                        string TaxRate = SqlText(dgv_subtax.Rows[i].Cells["TaxRate"].Value.ToString());
                        string is_select = SqlText(dgv_subtax.Rows[i].Cells["is_select"].Value.ToString());
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSql = "insert into Finance_t_Sub_Tax (Subject_ID,TaxRate,is_select,Cust_Id) values ('" + subID + "','" + TaxRate + "','" + is_select + "','" + MideVelParm.XLSCustNo + "' );";
                        }
                        else
                        {
                            strSql = "insert into Finance_t_Sub_Tax (Subject_ID,TaxRate,is_select) values ('" + subID + "','" + TaxRate + "','" + is_select + "' );";
                        }

                        sbSql.Append(strSql);
                    }
                }
                else if (subAbout == "M")
                {
                    // Business modes ("M") come from dgv_subpool, with pool_flag holding the
                    // Column19 code.
                    strSql = "delete from Finance_t_Sub_Pool where subject_id='" + subID + "'";
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                    }
                    else
                    {
                        strSql += ";";
                    }
                    sbSql.Append(strSql);
                    for (int i = 0; i < dgv_subpool.Rows.Count; i++)
                    {
                        string pool_flag = SqlText(dgv_subpool.Rows[i].Cells["pool_flag"].Value.ToString());
                        string is_select = SqlText(dgv_subpool.Rows[i].Cells["is_select"].Value.ToString());
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSql = "insert into Finance_t_Sub_Pool (Subject_ID,pool_flag,is_select,Cust_Id) values ('" + subID + "','" + pool_flag + "','" + is_select + "','" + MideVelParm.XLSCustNo + "' );";
                        }
                        else
                        {
                            strSql = "insert into Finance_t_Sub_Pool (Subject_ID,pool_flag,is_select) values ('" + subID + "','" + pool_flag + "','" + is_select + "' );";
                        }
                        sbSql.Append(strSql);
                    }
                }
                else if (subAbout == "P")
                {
                    // Payment links ("P") come from dgv_subpay and also store the method name.
                    strSql = "delete from Finance_t_Sub_Pay where subject_id='" + subID + "'";
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                    }
                    else
                    {
                        strSql += ";";
                    }
                    sbSql.Append(strSql);
                    for (int i = 0; i < dgv_subpay.Rows.Count; i++)
                    {
                        string pay_way = SqlText(dgv_subpay.Rows[i].Cells["pay_way"].Value.ToString());
                        string pay_name = SqlText(dgv_subpay.Rows[i].Cells["pay_name"].Value.ToString());
                        string is_select = SqlText(dgv_subpay.Rows[i].Cells["is_select"].Value.ToString());
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSql = "insert into Finance_t_Sub_Pay (Subject_ID,pay_way,pay_name,is_select,Cust_Id) values ('" + subID + "','" + pay_way + "','" + pay_name + "','" + is_select + "','" + MideVelParm.XLSCustNo + "' );";
                        }
                        else
                        {
                            strSql = "insert into Finance_t_Sub_Pay (Subject_ID,pay_way,pay_name,is_select) values ('" + subID + "','" + pay_way + "','" + pay_name + "','" + is_select + "' );";
                        }
                        sbSql.Append(strSql);
                    }
                }
                else if (subAbout == "I")
                {
                    // Item classes ("I") come from dgv_subcls and also store the class name.
                    strSql = "delete from Finance_t_Sub_Cls where subject_id='" + subID + "'";
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                    }
                    else
                    {
                        strSql += ";";
                    }
                    sbSql.Append(strSql);

                    for (int i = 0; i < dgv_subcls.Rows.Count; i++)
                    {
                        string ItemCls_Id = SqlText(dgv_subcls.Rows[i].Cells["ItemCls_Id"].Value.ToString());
                        string ItemCls_Name = SqlText(dgv_subcls.Rows[i].Cells["ItemCls_Name"].Value.ToString());
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSql = "insert into Finance_t_Sub_Cls (Subject_ID,ItemCls_Id,ItemCls_Name,Cust_Id) values ('" + subID + "','" + ItemCls_Id + "','" + ItemCls_Name + "','" + MideVelParm.XLSCustNo + "' );";
                        }
                        else
                        {
                            strSql = "insert into Finance_t_Sub_Cls (Subject_ID,ItemCls_Id,ItemCls_Name) values ('" + subID + "','" + ItemCls_Id + "','" + ItemCls_Name + "' );";
                        }
                        sbSql.Append(strSql);
                    }
                }
                else if (subAbout == "B")
                {
                    // Stores ("B"), bank ("K") and money ("Y") links all read dgv_substock.
                    // Branch_Type 'stock', 'bank' or 'money' keeps their rows apart in
                    // Finance_t_Sub_Branch.
                    strSql = "delete from Finance_t_Sub_Branch where subject_id='" + subID + "' and branch_type ='stock'";
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                    }
                    else
                    {
                        strSql += ";";
                    }
                    sbSql.Append(strSql);
                    for (int i = 0; i < dgv_substock.Rows.Count; i++)
                    {
                        string Branch_NO = SqlText(dgv_substock.Rows[i].Cells["Branch_NO"].Value.ToString());
                        string Branch_Name = SqlText(dgv_substock.Rows[i].Cells["Branch_Name"].Value.ToString());
                        string is_select = SqlText(dgv_substock.Rows[i].Cells["is_select"].Value.ToString());
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSql = "insert into Finance_t_Sub_Branch (Branch_Type,Subject_ID,Branch_NO,Branch_Name,is_select,Cust_Id) values ('stock','" + subID + "','" + Branch_NO + "','" + Branch_Name + "','" + is_select + "','" + MideVelParm.XLSCustNo + "' );";
                        }
                        else
                        {
                            strSql = "insert into Finance_t_Sub_Branch (Branch_Type,Subject_ID,Branch_NO,Branch_Name,is_select) values ('stock','" + subID + "','" + Branch_NO + "','" + Branch_Name + "','" + is_select + "' );";
                        }
                        sbSql.Append(strSql);
                    }
                }
                else if (subAbout == "G")
                {
                    // Suppliers ("G") come from dgv_subsup.
                    strSql = "delete from Finance_t_Sub_SupCust where subject_id='" + subID + "'";
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                    }
                    else
                    {
                        strSql += ";";
                    }
                    sbSql.Append(strSql);
                    for (int i = 0; i < dgv_subsup.Rows.Count; i++)
                    {
                        string SupCust_No = SqlText(dgv_subsup.Rows[i].Cells["SupCust_no"].Value.ToString());
                        string SupCust_Name = SqlText(dgv_subsup.Rows[i].Cells["SupCust_Name"].Value.ToString());
                        string is_select = SqlText(dgv_subsup.Rows[i].Cells["is_select"].Value.ToString());
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSql = "insert into Finance_t_Sub_SupCust (Subject_ID,SupCust_no,SupCust_Name,is_select,Cust_Id) values ('" + subID + "','" + SupCust_No + "','" + SupCust_Name + "','" + is_select + "','" + MideVelParm.XLSCustNo + "' );";
                        }
                        else
                        {
                            strSql = "insert into Finance_t_Sub_SupCust (Subject_ID,SupCust_no,SupCust_Name,is_select) values ('" + subID + "','" + SupCust_No + "','" + SupCust_Name + "','" + is_select + "' );";
                        }
                        sbSql.Append(strSql);
                    }
                }
                else if (subAbout == "K")
                {
                    // Bank links ("K"): only branch_type 'bank' rows are replaced.
                    strSql = "delete from Finance_t_Sub_Branch where subject_id='" + subID + "' and branch_type ='bank'";
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                    }
                    else
                    {
                        strSql += ";";
                    }
                    sbSql.Append(strSql);
                    for (int i = 0; i < dgv_substock.Rows.Count; i++)
                    {
                        string Branch_NO = SqlText(dgv_substock.Rows[i].Cells["Branch_NO"].Value.ToString());
                        string Branch_Name = SqlText(dgv_substock.Rows[i].Cells["Branch_Name"].Value.ToString());
                        string is_select = SqlText(dgv_substock.Rows[i].Cells["is_select"].Value.ToString());
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSql = "insert into Finance_t_Sub_Branch (Branch_Type,Subject_ID,Branch_NO,Branch_Name,is_select,Cust_Id) values ('bank','" + subID + "','" + Branch_NO + "','" + Branch_Name + "','" + is_select + "','" + MideVelParm.XLSCustNo + "' );";
                        }
                        else
                        {
                            strSql = "insert into Finance_t_Sub_Branch (Branch_Type,Subject_ID,Branch_NO,Branch_Name,is_select) values ('bank','" + subID + "','" + Branch_NO + "','" + Branch_Name + "','" + is_select + "' );";
                        }
                        sbSql.Append(strSql);
                    }
                }
                else if (subAbout == "Y")
                {
                    // Money links ("Y"): only branch_type 'money' rows are replaced.
                    strSql = "delete from Finance_t_Sub_Branch where subject_id='" + subID + "' and branch_type ='money'";
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSql = strSql + " and Cust_Id='" + MideVelParm.XLSCustNo + "';";
                    }
                    else
                    {
                        strSql += ";";
                    }
                    sbSql.Append(strSql);
                    for (int i = 0; i < dgv_substock.Rows.Count; i++)
                    {
                        string Branch_NO = SqlText(dgv_substock.Rows[i].Cells["Branch_NO"].Value.ToString());
                        string Branch_Name = SqlText(dgv_substock.Rows[i].Cells["Branch_Name"].Value.ToString());
                        string is_select = SqlText(dgv_substock.Rows[i].Cells["is_select"].Value.ToString());
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSql = "insert into Finance_t_Sub_Branch (Branch_Type,Subject_ID,Branch_NO,Branch_Name,is_select,Cust_Id) values ('money','" + subID + "','" + Branch_NO + "','" + Branch_Name + "','" + is_select + "','" + MideVelParm.XLSCustNo + "' );";
                        }
                        else
                        {
                            strSql = "insert into Finance_t_Sub_Branch (Branch_Type,Subject_ID,Branch_NO,Branch_Name,is_select) values ('money','" + subID + "','" + Branch_NO + "','" + Branch_Name + "','" + is_select + "' );";
                        }
                        sbSql.Append(strSql);
                    }
                }
            }
            return sbSql.ToString();
        }

        //保存科目,核算科目，核算关联
        private bool SaveSubOther()
        {
            // Returns true when there is nothing to write or the write succeeded, and false after
            // showing the error. NeedUpdateList is never touched here.
            if (dgv_subject.CurrentRow != null)
            {
                // The two parts are joined with a space, so Trim tells whether either part
                // produced SQL.
                string sql = GetUpdateSubSql(dgv_subject.CurrentRow.Index) + " " + GetUpdateAboutSql(dgv_subject.CurrentRow.Index);
                if (sql.Trim() != "")
                {
                    if (MideVelDao.Updata(sql, ref err))
                    {
                        NeedUpdateAbout = false;
                        NeedUpdateSub = false;
                        return true;
                    }
                    else
                    {
                        MessageBox.Show("更新失败！" + err, "提示信息");
                        return false;
                    }

                }
            }
            return true;
        }
        private void dgv_subject_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Header cells have index -1 and are skipped.
            if (e.RowIndex > -1 && e.ColumnIndex > -1)
            {
                DataGridView dgv = (DataGridView)sender;
                if (dtSubDetail.Rows.Count == 0)
                {
                    return;
                }
                // Grid rows beyond the table are skipped, since the checks read dtSubDetail by the
                // same index.
                if (dtSubDetail.Rows.Count <= e.RowIndex)
                {
                    return;
                }
                string currCol = dgv.Columns[e.ColumnIndex].Name;
                if (currCol == "subject_id")
                {
                    // IDs are checked only while the row is unsaved, since saved IDs cannot be
                    // edited.
                    if (dtSubDetail.Rows[e.RowIndex].RowState == DataRowState.Added) //新行编辑中判断
                    {
                        string SubID = e.FormattedValue.ToString().Trim();

                        if (!string.IsNullOrEmpty(SubID))
                        {
                            // A lookup with code "34" that returns rows means the ID is taken.
                            // e.Cancel keeps the cursor in the cell.
                            DataTable SubDt = MideVelDao.GetSheetBaseConfig(SubID, "34", ref err);
                            if (SubDt.Rows.Count > 0)
                            {
                                e.Cancel = true;
                                MessageBox.Show("编码为[" + SubID + "]的科目已存在!", "提示信息");
                                return;
                            }

                        }
                    }
                }
                else if (currCol == "Subject_Name")
                {
                }
                else if (currCol == "subject_parentid")
                {

                    if (dtSubDetail.Rows[e.RowIndex].RowState == DataRowState.Added) //新行编辑中判断
                    {
                        string parentId = e.FormattedValue.ToString().Trim();
                        // An empty parent is accepted and leaves level and type as they are.
                        if (!string.IsNullOrEmpty(parentId))
                        {
                            DataTable parentDt = MideVelDao.GetSheetBaseConfig(parentId, "34", ref err);
                            // Here the same lookup must find the parent, otherwise the entry is
                            // refused.
                            if (parentDt.Rows.Count == 0)
                            {
                                e.Cancel = true;
                                MessageBox.Show("编码为[" + parentId + "]的科目不存在,不能做为上级科目", "提示信息");
                                return;
                            }
                            // The new subject takes the parent's type and sits one level below it.
                            // For example, a parent at level 2 with type "5" gives level 3 and
                            // type "5".
                            int level = Convert.ToInt16(parentDt.Rows[0]["subject_level"]);
                            string subType = parentDt.Rows[0]["subject_type"].ToString();
                            dgv_subject.Rows[e.RowIndex].Cells["subject_level"].Value = level + 1;
                            dgv_subject.Rows[e.RowIndex].Cells["subject_type"].Value = subType;
                            dgv_subject.Rows[e.RowIndex].Cells["subject_parentid"].Value = parentId;
                            // Written to the table as well, because SaveData reads level, type and
                            // parent from dtSubDetail.
                            dtSubDetail.Rows[e.RowIndex]["subject_level"] = level + 1;
                            dtSubDetail.Rows[e.RowIndex]["subject_type"] = subType;
                            dtSubDetail.Rows[e.RowIndex]["subject_parentid"] = parentId;


                            e.Cancel = false;
                            // Marks the list changed, so the new values are inserted on save.
                            NeedUpdateList = true;
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Reloads combos, tree and subject list as Load does, but adds no payment-link rows and
        /// attaches no handlers. The handlers from Load stay attached and are not doubled.
        /// </summary>
        public void RefreshData()
        {
            InitCombox();
            IniTreeView();

            dtSubject = MideVelDao.GetSubProjectList("%", ref err);
            XlsSubjectColumns();
            dtSubDetail = dtSubject.Copy();
            FillData(dgv_subject, dtSubDetail, true);

            // Subject_Selection clears the flags when there are rows. With no rows the side grids
            // keep their previous content.
            if (dtSubDetail.Rows.Count > 0)
            {
                Subject_Selection(0, "");
            }
        }

        /// <summary>
        /// The ID of the subject whose items and links the grids show (row ClickedRow).
        /// </summary>
        private string ShownSubjectId()
        {
            // Escaped the same way as the IDs in SaveData, so IDs containing quotes still compare
            // equal. When ClickedRow is out of range the result is "", which no saved row's ID
            // matches.
            return ClickedRow >= 0 && ClickedRow < dgv_subject.RowCount ? SqlText(Convert.ToString(dgv_subject.Rows[ClickedRow].Cells["subject_id"].Value).Trim()) : "";
        }

        /// <summary>
        /// Cuts dtSubject down to the columns of this form under XLS; used at load and after each
        /// reload of the subject list.
        /// </summary>
        private void XlsSubjectColumns()
        {
            // Other versions keep the columns the DAO returned.
            if (MideVelParm.VsersionSet == "XLS" )
            {
                string[] columns = new string[] { "subject_id", "subject_name", "subject_type", "subject_level", "subject_parentid", "subject_About" };
                // The projected table is new, and its rows start as Added.
                dtSubject = dtSubject.DefaultView.ToTable(false, columns);
                for (int i = 0; i < dtSubject.Rows.Count; i++)
                {
                    //记录未修改状态
                    dtSubject.Rows[i].AcceptChanges();
                }
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so a value fits inside a quoted SQL literal. For example,
            // a'b becomes a''b, and null becomes "".
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
