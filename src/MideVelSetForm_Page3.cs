/*
 * Edits, for each sheet type, the voucher word and the list of subject lines used to build
 * vouchers, and writes the changes back as one SQL script. On load, the combo boxes and grid
 * column lists are filled, then the tree of sheet types is built and its first node selected. Each
 * node selection reloads the master and detail tables from MideVelDao, replacing any unsaved
 * edits. Add and Delete change only the in-memory detail table. Save compares the master row with
 * the voucher word combo and the auto-io checkbox, reads each detail row's RowState, sends all
 * statements to MideVelDao.Updata in one call and reloads the sheet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace midevel
{
    public partial class MideVelSetForm_Page3 : Form
    {
        /// <summary>
        /// Built once, when the class is first used, from the process's current working directory,
        /// so the ini path follows whatever directory was current at that moment.
        /// </summary>
        public static string IniFileStr = System.Environment.CurrentDirectory + "\\" + "MideVel.ini"; 


        public delegate void ChildClose();
        /// <summary>
        /// Raised by the Close button; the hosting form subscribes to it to close or hide this
        /// page.
        /// </summary>
        public event ChildClose CloseFather;

        /// <summary>
        /// Shared out-parameter for the DAO calls; after a failed save its text is appended to the
        /// error message.
        /// </summary>
        string err = "";

        /// <summary>
        /// Master config rows of the selected sheet type; row 0 supplies the stored voucher word
        /// and the other1 auto flag. Replaced on every node selection.
        /// </summary>
        DataTable dtSheetMaster = new DataTable();
        /// <summary>
        /// Detail subject lines of the selected sheet, bound to dgv_sheet; its RowStates decide
        /// which INSERT, UPDATE and DELETE statements Save writes.
        /// </summary>
        DataTable dtSheetDetail = new DataTable();
        DataTable dtSheetShow = new DataTable();

        /// <summary>
        /// Subject list loaded once in InitCombox and used as the data source of the subject combo
        /// column.
        /// </summary>
        public DataTable dtSubjectID;
        
        public static List<DataDisplayValue> lstVoucherWord; //凭证字的下拉列表
        public static List<DataDisplayValue> lstDirection; // 方向的下拉列表 
        public static List<DataDisplayValue> lstMoneyType; //金额类型的下拉列表 
        public static List<DataDisplayValue> lstTaxType; //税务类型的下拉列表
        
        public MideVelSetForm_Page3()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The combo lists are filled before the tree, because building the tree selects the first
        /// node and AfterSelect then binds grid rows and sets cBox_voucher_word.SelectedValue,
        /// which need those lists in place.
        /// </summary>
        private void MideVelSetForm_Page3_Load(object sender, EventArgs e)
        {
            this.InitCombox();
            this.InitTreeView();
        }

        /// <summary>
        /// 初始化各个下拉菜单
        /// </summary>
        public void InitCombox()
        {
            // With the flag checkbox hidden, the voucher word combo stays a DropDownList on this
            // page, so only words from the loaded list can be chosen.
            cbx_flag.Visible = false;
            //设置凭证字是否可以手动输入
            cBox_voucher_word.DropDownStyle = ComboBoxStyle.DropDownList;

            #region 初始化凭证字
            //填充cBox_voucher_word 的 下拉
            string strErr = "";
            // The voucher_word column serves as both display and value, so AfterSelect can select
            // an item by the stored word text. On a null or empty result the combo is left unbound
            // and empty.
            DataTable wDataTable = MideVelDao.GetSheetBaseConfig("%", "37", ref strErr);
            if (wDataTable != null && wDataTable.Rows.Count > 0)
            {
                //加载凭证字
                cBox_voucher_word.DataSource = wDataTable;
                cBox_voucher_word.DisplayMember = "voucher_word";
                cBox_voucher_word.ValueMember = "voucher_word";
            }
            #endregion

            #region 初始化下拉菜单
            //将借贷方向静态定义到一个集合中,以便可以反复使用,这个集合仅仅是为了方便在DataGridView中赋值使用
            lstDirection = new List<DataDisplayValue>();
            // Key and display are the same text, so the direction character itself is what the
            // detail table stores and what btnAdd_Click writes as the default.
            lstDirection.Add(new DataDisplayValue("借", "借"));
            lstDirection.Add(new DataDisplayValue("贷", "贷"));
            Column5.DataSource = lstDirection;
            Column5.ValueMember = "strKey";
            Column5.DisplayMember = "strDisplay";

            //将凭证金额类型静态定义到一个集合中,以便可以反复使用,这个集合仅仅是为了方便在DataGridView中赋值使用
            lstMoneyType = new List<DataDisplayValue>();
            // The table stores the one-letter key (D or C); the grid shows the text.
            lstMoneyType.Add(new DataDisplayValue("D", "单据金额"));
            lstMoneyType.Add(new DataDisplayValue("C", "成本金额"));
            Column6.DataSource = lstMoneyType;
            Column6.ValueMember = "strKey";
            Column6.DisplayMember = "strDisplay";

            //将凭证税务类型静态定义到一个集合中,以便可以反复使用,这个集合仅仅是为了方便在DataGridView中赋值使用
            lstTaxType = new List<DataDisplayValue>();
            // A single-space item gives rows whose tax type is a space a matching entry.
            lstTaxType.Add(new DataDisplayValue(" ", " "));
            lstTaxType.Add(new DataDisplayValue("H", "含税"));
            lstTaxType.Add(new DataDisplayValue("W", "未税"));
            Column7.DataSource = lstTaxType;
            Column7.ValueMember = "strKey";
            Column7.DisplayMember = "strDisplay";

            //科目下拉 将科目的初始化过程分离出来，一次性加载。
           dtSubjectID = MideVelDao.GetSheetBaseConfig("%", "05", ref err);
            // Only in XLS mode is display_name built here, e.g. Subject_ID 1001 with name Cash
            // becomes "[1001]Cash", and Subject_About is upper-cased; other modes rely on the
            // query already returning display_name, since Column4 binds to it in every mode.
            if (dtSubjectID.Rows.Count > 0 && MideVelParm.VsersionSet == "XLS")
            {
                if (!dtSubjectID.Columns.Contains("display_name"))
                {
                    dtSubjectID.Columns.Add("display_name");
                }

                for(int i=0;i<dtSubjectID.Rows.Count;i++)
                {
                    dtSubjectID.Rows[i]["Subject_About"] = dtSubjectID.Rows[i]["Subject_About"].ToString().ToUpper() ;
                    dtSubjectID.Rows[i]["display_name"] ="["+ dtSubjectID.Rows[i]["Subject_ID"].ToString()+"]"+dtSubjectID.Rows[i]["Subject_Name"].ToString();
                }
            }
            
          
            // Cells of the subject column hold Subject_ID values and show display_name.
            Column4.DataSource = dtSubjectID;
            Column4.ValueMember = "Subject_ID";
            Column4.DisplayMember = "display_name";
            #endregion


        }
        /// <summary>
        /// 初始化单据类型的节点
        /// </summary>
        public void InitTreeView()
        {
            //清空节点
            tv_sheet.Nodes.Clear();
            // Each row becomes one root node; the node's Name holds the trimmed Sheet_id, which
            // AfterSelect, btnAdd_Click and btnSave_Click use as the sheet key.
            DataTable wDataTable = MideVelDao.GetSheetTypeList(ref err);

            //加载单据类别
            for (int i = 0; i < wDataTable.Rows.Count; i++)
            {
                TreeNode NewNode = new TreeNode();
                NewNode.Name = wDataTable.Rows[i]["Sheet_id"].ToString().Trim();
                NewNode.Text = wDataTable.Rows[i]["description"].ToString().Trim();
                tv_sheet.Nodes.Add(NewNode);
            }

            //所有单据类型节点展开
            tv_sheet.ExpandAll();

            //如果有根节点，就默认选中第一个节点
            if (wDataTable.Rows.Count>0)
            {
                // Setting SelectedNode raises AfterSelect, which loads the first sheet's
                // configuration into the page.
                tv_sheet.SelectedNode = tv_sheet.Nodes[0];
            }
        }

        /// <summary>
        /// 当选择树形节点之后,加载单据信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tv_sheet_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The event args are not used, since btnSave_Click calls this handler with null after
            // a save; the node is read from the tree.
            TreeNode SelectedNode= tv_sheet.SelectedNode;
            if (SelectedNode==null)
            {
               return;

            }
            //获得单据类型
            string strSheetID = SelectedNode.Name;

            //通过主表获得单据的头信息
            dtSheetMaster = MideVelDao.GetSheetMasterConfig(strSheetID, ref err);

            //通过从表获得单据的明细信息
            dtSheetDetail = MideVelDao.GetSheetDetailConfig(strSheetID, ref err);

         
             #region 调整为BOS标准化列名
              // In XLS and BLD modes the detail table is cut down to exactly nine columns, in the
              // same order as the grid's Column1 to Column9, because FillData pairs grid and table
              // columns by index: subject_id lands in the subject combo, direction, moneyType and
              // taxtype in the next three.
              if (dtSheetDetail != null && dtSheetDetail.Rows.Count > 0)
            {
                if (MideVelParm.VsersionSet == "XLS" || MideVelParm.VsersionSet == "BLD")
                {
                    if (!dtSheetDetail.Columns.Contains("other1"))
                    {
                        dtSheetDetail.Columns.Add("other1");
                    }
                    if (!dtSheetDetail.Columns.Contains("other2"))
                    {
                        dtSheetDetail.Columns.Add("other2");
                    }
                    //如果查询结果的列名为单据,这里转换了一下.
                    //仅保留下列字段
                    string[] arrCol = { "flow_id", "sheet_id", "sequence", "subject_id", "direction", "moneyType", "taxtype", "other1", "other2" };
                    // ToTable(false, ...) keeps every row, duplicates included, and lists only the
                    // named columns in this order.
                    dtSheetDetail = dtSheetDetail.DefaultView.ToTable(false, arrCol);

                    // Sheet_ID, TaxType and MoneyType are upper-cased so that lower-case stored
                    // values match the upper-case keys of the combo lists.
                    for (int i = 0; i < dtSheetDetail.Rows.Count; i++)
                    {
                        dtSheetDetail.Rows[i]["Sheet_ID"] = dtSheetDetail.Rows[i]["Sheet_ID"].ToString().ToUpper();
                        dtSheetDetail.Rows[i]["TaxType"] = dtSheetDetail.Rows[i]["TaxType"].ToString().ToUpper();
                        dtSheetDetail.Rows[i]["MoneyType"] = dtSheetDetail.Rows[i]["MoneyType"].ToString().ToUpper();
                        // Accepting each row after the rewrite leaves it Unchanged, so Save does
                        // not turn this normalisation into an UPDATE or INSERT for every row.
                        dtSheetDetail.Rows[i].AcceptChanges();
                    }
                }
            }
            #endregion

            //这个单据信息填充到数据界面中
            FillData(dgv_sheet, dtSheetDetail, true);

            //设置界面上的单据名信息
            lbSheet.Text= SelectedNode.Text;


            //单据类型下拉菜单应该选择那个项目
            if (dtSheetMaster != null && dtSheetMaster.Rows.Count > 0)
            {

                // other1 and other2 are added when the query lacks them, so the read of other1
                // below finds the column; such rows then read as empty.
                if (!dtSheetMaster.Columns.Contains("other1"))
                {
                    dtSheetMaster.Columns.Add("other1");
                }
                if (!dtSheetMaster.Columns.Contains("other2"))
                {
                    dtSheetMaster.Columns.Add("other2");
                }
                //单据类型下拉菜单应该选择那个项目
                string strVouchWord = dtSheetMaster.Rows[0]["Voucher_Word"].ToString().Trim();

                //调出调入单的凭证字加上一个标识位 是否自动凭证调入仓库科目

                string strMasterSheetID = dtSheetMaster.Rows[0]["Sheet_ID"].ToString().Trim();
                // other1 of the master row holds the auto-io flag; "1" means checked, any other
                // value unchecked.
                string strAuto_CHK = dtSheetMaster.Rows[0]["other1"].ToString().Trim();
                // Only the DB and CB sheet types show the auto-io checkbox; for every other type
                // it is hidden.
                if (strMasterSheetID == "DB" || strMasterSheetID == "CB")
                {
                    cBox_auto_io.Visible = true;
                    if (strAuto_CHK == "1")
                    {
                        cBox_auto_io.Checked = true;
                    }
                    else
                    {
                        cBox_auto_io.Checked = false;
                    }
                }
                else
                {
                    cBox_auto_io.Visible = false;
                }

                cBox_voucher_word.SelectedValue = strVouchWord;
            }
            else
            {
                // No config row exists yet, so the fifth voucher word is preselected, or the last
                // one of a shorter list.
                cBox_voucher_word.SelectedIndex = Math.Min(4, cBox_voucher_word.Items.Count - 1);
            }
        }

        /// <summary>
        /// 填充数据到界面中
        /// </summary>
        /// <param name="dgv"></param>
        /// <param name="dt">要填充的数据源</param>
        /// <param name="blIniCol">是否更新字段属性</param>
        private void FillData(DataGridView dgv, DataTable dt, bool blIniCol)
        {
            //如果没有数据就放弃执行
            if (dt == null)
            {
                // On a null table the grid keeps its previous binding and rows.
                return;
            }

            
            // Each grid column is renamed and rebound to the table column at the same index, so
            // the table must list its columns in the grid's column order and have no more than
            // nine of them.
            if (blIniCol)
            {
                //设置数据表中的每个列名
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // After this the designer names Column1 to Column9 are replaced by the table's
                    // column names.
                    dgv.Columns[i].DataPropertyName = dt.Columns[i].ColumnName;
                    dgv.Columns[i].Name = dt.Columns[i].ColumnName;
                }
            } 

            // 关闭自动创建列
            dgv.AutoGenerateColumns = false;

            //设置数据源为空
            dgv.DataSource = null;

            //设置数据源
            dgv.DataSource = dt;
        }

        /// <summary>
        /// 关闭按钮被 点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Raises CloseFather.
            CloseFather();
        }


        /// <summary>
        /// dgv显示数据时候处理空格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DGV_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Trims padded strings for display only; the value in the bound table is not changed.
            if (e.Value is string)
            {
                e.Value = e.Value.ToString().Trim();
            }
        }

        /// <summary>
        /// DGV状态改变的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DGV_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // The row header shows the 1-based position, e.g. the row at index 0 shows "1". It is
            // set again on each row state change.
            int intAdd = e.Row.Index + 1;
            //给定序号列赋值
            e.Row.HeaderCell.Value = string.Format("{0}", intAdd);
        }

        /// <summary>
        /// 是否按单据类别设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbx_flag_CheckedChanged(object sender, EventArgs e)
        {
            // When checked, the combo becomes editable, so free text up to its MaxLength of 4
            // characters can be typed; when cleared it returns to list-only.
            if (cbx_flag.Checked)
            {
                cBox_voucher_word.DropDownStyle=ComboBoxStyle.DropDown ;
                cBox_voucher_word.Focus();
            }
            else
            {
                cBox_voucher_word.DropDownStyle = ComboBoxStyle.DropDownList;
            }

            //我们将这个选项写下来,下次运行单证的时候.可以方便的起到读档的作用
            MideVelIniFile WriteIni = new MideVelIniFile(MideVelSetForm_Page3.IniFileStr);
            // Stored as "True" or "False" both in MideVelParm and under key WordFlag in section
            // app_env of the ini file.
            MideVelParm.WordFlag = cbx_flag.Checked.ToString();
            WriteIni.IniWriteValue("app_env", "WordFlag", MideVelParm.WordFlag);
        }

        /// <summary>
        /// 新增一行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (tv_sheet.SelectedNode == null)
            {
                return;
            }

            string strSheetId = tv_sheet.SelectedNode.Name;

            // Rows.Add() appends an Added row, so Save emits an INSERT for it; Flow_ID is left
            // empty.
            DataRow Adr = dtSheetDetail.Rows.Add();
            Adr["Sheet_Id"] = strSheetId; //这个单据的头记录

            // The sequence is the row count after the add, deleted rows still in the table
            // included, e.g. three existing rows give the new row "4".
            Adr["Sequence"] = dtSheetDetail.Rows.Count.ToString();

            // The empty subject makes Save refuse to write until a subject is chosen for this row.
            Adr["Subject_Id"] = "";
            Adr["Direction"] = "借";
            Adr["MoneyType"] = "D";
            // Default new line: debit direction, sheet amount (D), tax-inclusive (H).
            Adr["TaxType"] = "H"; //含税


            dgv_sheet.DataSource = dtSheetDetail;
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (dgv_sheet.CurrentCell==null)
            {
                return;
            }
            //判断当前行是否被选中
            if (dgv_sheet.CurrentCell.RowIndex<0)
            {
                return;
            }

            // The grid row is mapped back to its DataRow through DataBoundItem. Delete removes an
            // Added row outright; an existing row is marked Deleted, drops out of the grid's view
            // and stays in the table so Save can emit its DELETE.
            DataGridViewRow Dgrow = dgv_sheet.Rows[dgv_sheet.CurrentCell.RowIndex];

            //删除这行（删除绑定的数据行，保存时生成 delete）
            ((DataRowView)Dgrow.DataBoundItem).Row.Delete();
        }


        #region save
        /// <summary>
        /// 是否存在数据更新
        /// </summary>
        /// <returns></returns>
        private bool NeedUpdate()
        {
            if (dtSheetDetail.GetChanges() != null)
            {
                MessageBox.Show("数据已经发生改变，是否提交 ？", "提示");
            }
            return true;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private static string SqlEscape(string strValue)
        {
            // Doubles each single quote so the value can be placed inside a quoted SQL literal,
            // e.g. a'b becomes a''b; null becomes an empty string.
            return strValue == null ? "" : strValue.Replace("'", "''");
        }

        /// <summary>
        /// 保存数据到数据中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            string strSQL;

           
            // Collects every statement from the master and detail loops; all of them are run
            // together in a single Updata call at the end.
            string strSQLStore = "";

            DataTable dtChanges = dtSheetMaster.GetChanges(); //头信息
            DataTable dtChanges2 = dtSheetDetail.GetChanges();//明细信息


            //当前树节点为空,退出
            if (tv_sheet.SelectedNode==null)
            {
                // Nothing is written, detail rows included, unless a node is selected and the
                // sheet has at least one master row.
                return;
            }

            //主信息表中没有记录退出
            if (dtSheetMaster.Rows.Count<1)
            {
                return ;
            }
            string strSheetID = SqlEscape(tv_sheet.SelectedNode.Name);
            string strCustNo = SqlEscape(Convert.ToString(MideVelParm.XLSCustNo));

            //保存数据
            for (int i = 0; i < dtSheetMaster.Rows.Count; i++)
            {
                strSQL = "";

                string strInputVoucher = cBox_voucher_word.Text.Trim();
                string strAuto_chk = "";

                // The auto flag is "1" or "0" only for DB and CB sheets and empty for the rest, so
                // for other sheets the other1 comparison below is made against "".
                if (dtSheetMaster.Rows[i]["Sheet_ID"].ToString().Trim() == "DB" || dtSheetMaster.Rows[i]["Sheet_ID"].ToString().Trim() == "CB")
                {
                    strAuto_chk = cBox_auto_io.Checked ? "1" : "0";
                }
                else
                {
                    strAuto_chk = "";
                }
                
                // A changed voucher word replaces the master row with a DELETE and then an INSERT,
                // with AllToOne_Code set to 'N' and the current auto flag; in XLS mode both are
                // limited to the current Cust_Id.
                if (dtSheetMaster.Rows[i]["Voucher_Word"].ToString().Trim() != strInputVoucher)
                {
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSQL = "delete from Finance_t_Sheet_BaseConfig ";
                        strSQL = strSQL + " WHERE Sheet_ID = '" + strSheetID + "' and Cust_Id='" + strCustNo + "';";

                        strSQL = strSQL + "INSERT INTO Finance_t_Sheet_BaseConfig"
                        + "(Sheet_ID,Voucher_Word,AllToOne_Code,other1,Cust_Id) VALUES "
                            + "('" + strSheetID + "','" + SqlEscape(strInputVoucher) + "','N','" + strAuto_chk + "','" + strCustNo + "' ); ";
                    }
                    else
                    {
                        strSQL = "delete from Finance_t_Sheet_BaseConfig ";
                        strSQL = strSQL + " WHERE Sheet_ID = '" + strSheetID + "';";

                        strSQL = strSQL + " INSERT INTO Finance_t_Sheet_BaseConfig"
                        + "(Sheet_ID,Voucher_Word,AllToOne_Code,other1) VALUES "
                            + "('" + strSheetID + "','" + SqlEscape(strInputVoucher) + "','N','" + strAuto_chk + "' );";
                    }

                }
                else if (dtSheetMaster.Rows[i]["other1"].ToString().Trim() != strAuto_chk) //只改变自动生成调入仓库科目
                {
                    strSQL = strSQL + "update Finance_t_Sheet_BaseConfig set other1='" + strAuto_chk + "' where  Sheet_ID = '" + strSheetID + "' ";
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSQL = strSQL + " and Cust_Id='" + strCustNo + "';";
                    }
                    else
                    {
                        strSQL = strSQL + " ;";
                    }
                }

                if (strSQL != "")
                {
                    strSQLStore = strSQLStore + strSQL;
                }
            }

            
            // Detail rows are handled by RowState: Deleted gives a DELETE, Modified an UPDATE,
            // Added an INSERT, and Unchanged rows give no SQL.
            for (int i = 0; i < dtSheetDetail.Rows.Count; i++)
            {
                string strFlow_Id;
                strSQL = "";

                if (dtSheetDetail.Rows[i].RowState == DataRowState.Deleted)
                {
                    // A Deleted row's current values cannot be read, so its Flow_ID comes from the
                    // Original version.
                    strFlow_Id = SqlEscape(dtSheetDetail.Rows[i]["Flow_ID", DataRowVersion.Original].ToString());
                    strSQL = "delete from Finance_t_Sheet_SubjectConfig";
                    strSQL = strSQL + " where Flow_ID='" + strFlow_Id + "'";
                    if (MideVelParm.VsersionSet == "XLS")
                    {
                        strSQL = strSQL + " and Cust_Id='" + strCustNo + "';";
                    }
                    else
                    {
                        strSQL = strSQL + " ;";
                    }
                }
                else
                {
                    string strSheet_Id = SqlEscape(dtSheetDetail.Rows[i]["Sheet_Id"].ToString());
                    string strSequence = SqlEscape(dtSheetDetail.Rows[i]["Sequence"].ToString());
                    string strSubject_ID = SqlEscape(dtSheetDetail.Rows[i]["Subject_Id"].ToString());
                    string strDirection = SqlEscape(dtSheetDetail.Rows[i]["Direction"].ToString());
                    string strMoneyType = SqlEscape(dtSheetDetail.Rows[i]["MoneyType"].ToString());
                    string strTaxType = SqlEscape(dtSheetDetail.Rows[i]["TaxType"].ToString());

                    // One row without a subject stops the whole save with a message; since SQL is
                    // only run after both loops, nothing from this save is written.
                    if (string.IsNullOrEmpty(strSubject_ID))
                    {
                        MessageBox.Show("科目不允许为空", "提示信息");
                        return;
                    }

                    if (dtSheetDetail.Rows[i].RowState == DataRowState.Modified)
                    {
                        strFlow_Id = SqlEscape(dtSheetDetail.Rows[i]["Flow_ID"].ToString());
                        strSQL = "update Finance_t_Sheet_SubjectConfig set Sheet_Id = '" + strSheet_Id + "',"
                        + "Sequence = '" + strSequence + "',"
                        + "Subject_Id = '" + strSubject_ID + "',"
                        + "Direction= '" + strDirection + "',"
                        + "MoneyType ='" + strMoneyType + "', "
                        + "TaxType= '" + strTaxType + "' "
                        + " where Flow_ID =" + strFlow_Id;
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSQL = strSQL + " and Cust_Id='" + strCustNo + "';";
                        }
                        else
                        {
                            strSQL = strSQL + " ;";
                        }
                    }
                    else if (dtSheetDetail.Rows[i].RowState == DataRowState.Added)
                    {
                        // The INSERT omits Flow_ID; in XLS mode Cust_Id is added to the column
                        // list and values.
                        if (MideVelParm.VsersionSet == "XLS")
                        {
                            strSQL = "insert into  Finance_t_Sheet_SubjectConfig (Sheet_Id ,Sequence ,Subject_Id,Direction ,MoneyType ,TaxType,Cust_Id)  values "
                            + "('" + strSheet_Id + "','" + strSequence + "','" + strSubject_ID + "','" + strDirection + "','" + strMoneyType + "','" + strTaxType + "','" + strCustNo + "');";
                        }
                        else
                        {
                            strSQL = "insert into  Finance_t_Sheet_SubjectConfig (Sheet_Id ,Sequence ,Subject_Id,Direction ,MoneyType ,TaxType)  values "
                               + "('" + strSheet_Id + "','" + strSequence + "','" + strSubject_ID + "','" + strDirection + "','" + strMoneyType + "','" + strTaxType + "'); ";
                        }
                    }
                }


                if (strSQL != "")
                {
                    strSQLStore = strSQLStore + strSQL;
                }
            }
                                       

                //执行更新数据
                if (strSQLStore!="")
                {
                    // TopMost is cleared for the database call and the message boxes and then set
                    // to true again, whatever it was before.
                    TopMost = false;
                    if (MideVelDao.Updata(strSQLStore, ref err))
                    {
                        // On success the row states are cleared before the sheet is reloaded. On
                        // failure they are kept, so the next Save builds the same statements again
                        // plus any further edits.
                        dtSheetDetail.AcceptChanges();
                        // The sheet is read again, so new rows get their Flow_ID for later edits.
                        tv_sheet_AfterSelect(tv_sheet, null);
                        MessageBox.Show("保存成功！", "提示信息");
                    }
                    else//执行失败
                    {
                        MessageBox.Show("保存失败！" + err, "提示信息");
                    }
                    TopMost = true; ;

                }
        }
        #endregion

        /// <summary>
        /// Reloads the combo lists and the tree, which reselects the first sheet type and drops any
        /// unsaved edits.
        /// </summary>
        public void RefreshData()
        {
            this.InitCombox();
            this.InitTreeView();
        }

        /// <summary>
        /// Because a handler is attached, the grid shows no default error dialog for data errors
        /// such as a combo cell whose value is not in its list; the error is ignored.
        /// </summary>
        private void dgv_sheet_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }
    }
}
