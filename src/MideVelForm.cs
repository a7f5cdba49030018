/*
 * Turns the staged document rows in dt_sheettmp for the selected sheet type into accounting
 * voucher entry rows in dt_export. Subject settings come from MideVelDao.GetSheetBaseConfig. Each
 * configured subject is expanded into detail subjects. For DB/CB sheets whose setting enables it,
 * each subject is processed a second time with dbflag set. Each detail subject gets a DataTable
 * filter built from its subject_about category, and that filter is ANDed with every condition
 * Account produces. Matching rows are grouped by consecutive sheetno, and each group yields one
 * entry row. That row carries a voucher number, an amount picked by subject_about, moneytype and
 * taxtype, a debit or credit side, and auxiliary-item columns. dt_export's existing rows feed both
 * numbering and merging, so entries accumulate across calls when transall keeps the table.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace midevel
{
    public partial class MideVelForm : Form
    {
        /// <summary>
        /// Returns false when no sheet type is selected, when the subject or sheet settings are
        /// empty, when no valid rows remain, or when a detail subject has no "05" settings. In that
        /// last case, rows already added to dt_export are kept. Otherwise it returns true, even if
        /// no entry was produced.
        /// </summary>
        private bool TranVoucher_Sheet()
        {
            //生成记账凭证
            DataTable Subject_Config, SheetSubject_Config;
            // Holds every valid row sorted at first, then is reassigned to the rows matching each
            // combined filter inside the subject loop.
            DataRow[] dr_sheets;
            // True only when GroupBySubject and OneVoucherNum are both YES. In that case fexp
            // holds the sheet name alone, so the merge step further down can match rows across
            // documents.
            bool isgroupbysubject = false;
            string error = "";
            // Amount of the current sheetno group as a two-decimal string; "0" makes the group
            // produce no entry.
            string strAmount = "0";
            // lastfexp and fexpnow hold the sheetno of the previous and current row, which is how
            // group boundaries are found.
            string lastfexp = "";
            string fexpnow = "";
            // Field reset on every call. It is set only when at least one valid row has a
            // non-empty item_clsno.
            itemcls_fliter = "";
            #region 获取参数
            // Convert.ToString gives an empty string for a null SelectedValue, so having no
            // selection ends the method with false.
            string sheetno = Convert.ToString(cbx_sheet.SelectedValue);
            if (string.IsNullOrWhiteSpace(sheetno))
            {
                return false;
            }
            // Only a single-sheet run clears the export grid and table. Under transall, rows from
            // earlier sheet types stay, and numbering continues from them.
            if (this.transall == false)
            {
                this.dgv_export.Rows.Clear();
                this.dt_export.Rows.Clear();
            }
            // Trimmed because sheetno is compared with "DB"/"CB" exactly and searched for inside
            // "SO/RI/SI".
            sheetno = sheetno.Trim();
            // The combo's display text. It goes into every fexp and is matched against the fixed
            // lists of transfer-type sheet names.
            string sheetname = cbx_sheet.Text.Trim();
            #endregion
            #region 科目和单据种类信息
            //单据材料类别1：单据设置 3单据科目列表 4
            Subject_Config = MideVelDao.GetSheetBaseConfig(sheetno, "03", ref error);
            SheetSubject_Config = MideVelDao.GetSheetBaseConfig(sheetno, "04", ref error);
            //客户，供应商，仓库，部门，姓名，类别，
            DataTable sheetmaintype=MideVelDao.GetSheetBaseConfig("%", "16", ref error);
            
            // Checked before Subject_Config. Under transall, both checks return false silently,
            // without a message box.
            if (SheetSubject_Config == null || SheetSubject_Config.Rows.Count <= 0)
            {
                if (this.transall == false)
                {
                    MessageBox.Show("单据科目列表数据没有数据！", "提示信息");
                    this.automsg = "单据科目列表数据没有数据！";
                }
                return false;
                
            }
            if (Subject_Config == null || Subject_Config.Rows.Count <= 0)
            {
                if (this.transall == false)
                {
                    MessageBox.Show("单据设置信息没有数据！", "提示信息");
                    this.automsg = "单据设置信息没有数据！";
                }
                return false;
            }
        
            #endregion
            //判断是否汇总某种科目,即同一科目一篇凭证，直接通过所有数据过滤条件获得相应的子表数据
            if (MideVelParm.GroupBySubject.ToUpper() == "YES" && MideVelParm.OneVoucherNum.ToUpper() == "YES")
            {
                // Both parameters are compared upper-cased, so "yes" and "Yes" also count.
                isgroupbysubject = true;
            }
            else
            {
                isgroupbysubject = false;
            }
            #region  获取基本需要的数据
            //item_clsno:filterclasslist,supcust_no:filterinoutbound,bank_no:banklist,moneytype:currencylist
            //currtype
            //pool_flag
            //taxrate
            //supcust_no
            //item_clsno
            //bank_no
            //money_no
            //根据单据编号循环

            //获取经销存过滤条件
            StringBuilder fliter_sql = new StringBuilder();

            // This empty table is replaced immediately by the copy on the next line.
            DataTable dt_sheettmpcopy = new DataTable();
            #endregion
            // Working on a copy means the row removals and department rewrites below never touch
            // dt_sheettmp itself.
            dt_sheettmpcopy=dt_sheettmp.Copy(); //20200619
            // Rows whose vaildata is "0" are dropped. After Remove, the next row shifts into index
            // i, so i-- makes the loop check it. For example, with rows A (vaildata 0) and B at
            // index 1, A is removed at i=0 and i returns to 0, where B now sits.
            for (int i = 0; i < dt_sheettmpcopy.Rows.Count; i++)
            {
                if (dt_sheettmpcopy.Rows[i]["vaildata"].ToString() == "0")
                {
                    dt_sheettmpcopy.Rows.Remove(dt_sheettmpcopy.Rows[i]);
                    i--;
                }
                else
                {
                    if (dt_sheettmpcopy.Rows[i]["item_clsno"].ToString() != "")
                    {
                        // Every valid non-empty item_clsno is appended as quoted text plus a
                        // comma; for example 01 and 02 give '01','02',.
                        fliter_sql.Append("'" + dt_sheettmpcopy.Rows[i]["item_clsno"].ToString() + "',");
                    }
                }
            }
            // Besides transall, autotrans also suppresses the message here.
            if (dt_sheettmpcopy.Rows.Count == 0)
            {
                if (this.transall == false && this.autotrans == false)
                {
                    MessageBox.Show("单据信息没有数据！", "提示信息");
                    this.automsg = "单据信息没有数据！";
                }
                return false;
            }
            if (fliter_sql.ToString().TrimEnd() != "")
            {
                // Drops the trailing comma, so '01','02', becomes jxc_id in ('01','02').
                itemcls_fliter = "jxc_id in (" + fliter_sql.ToString().TrimEnd().Substring(0, fliter_sql.ToString().TrimEnd().Length - 1) + ")";
            }
            // The filter "1=1" selects every row, sorted by sheetno and then item_no.
            dr_sheets = dt_sheettmpcopy.Select("1=1", "sheetno asc,item_no asc");

            string dept_jxcid, dept_projectid, fproject_type;


            // Each "16" mapping row whose project_type is '04' rewrites matching department codes
            // from jxc_id to project_id. Later department lookups therefore compare against
            // project_id. If one mapping's project_id equals another's jxc_id, a row can be
            // rewritten twice, depending on mapping order.
            foreach (DataRow rowx in sheetmaintype.Select("project_type = '04'"))
            {
                //机构调拨单，对部门对应机构进行相应的转换
                dept_jxcid = rowx["jxc_id"].ToString().Trim();
                dept_projectid = rowx["project_id"].ToString().Trim();
                //business branch
                foreach (DataRow row in dt_sheettmpcopy.Rows)
                {
                    if (dept_jxcid == row["department"].ToString())
                    {
                        row["department"] = dept_projectid;
                    }

                }
            }
            // "1" means each sheet-subject row is processed twice: once for the source side and
            // once with dbflag set.
            string dbflag = "0";
            // x counts or selects auxiliary-item column slots for the entry being built.
            int x = 0;
            // Running voucher number. It starts from the largest numorder already in dt_export, so
            // new documents continue that sequence.
            long fnum = 0;
            // Voucher word for every entry. It is replaced by Project_Word when the "37" settings
            // contain a row with the same voucher_word.
            string fgroup = Subject_Config.Rows[0]["voucher_word"].ToString();

            DataRow[] dr_projects=MideVelDao.GetSheetBaseConfig("%", "37", ref error).Select("voucher_word ='"+fgroup+"'");
            if (dr_projects.Length!=0)
            { 
                fgroup=dr_projects[0]["Project_Word"].ToString();
            }
            // Only DB and CB sheets read other1. Any value other than "1" becomes "0".
            if (sheetno == "DB" || sheetno == "CB")
            {
                dbflag = Subject_Config.Rows[0]["other1"].ToString().Trim();
                dbflag = dbflag == "1" ? "1" : "0";
            }
            else
            {
                dbflag = "0";
            }

            if (dt_export != null && dt_export.Rows.Count > 0)
            {
                // numorder must hold a boxed Int32 for this cast to succeed. The row sorted first
                // by numorder DESC has the highest number.
                fnum = (int)dt_export.Select(" 1=1 ", "numorder DESC")[0]["numorder"];
            }
            // One condition column. Account fills this table for each detail subject, and the same
            // instance is reused across subjects.
            DataTable dt_condition = new DataTable();
            dt_condition.Columns.Add("condition", typeof(string));

            int j = 0;
            // Added to the fetched settings table. Original rows get DBNull here, which reads as
            // empty and becomes "0" further down.
            SheetSubject_Config.Columns.Add("dbflag", typeof(string));
            if (dbflag == "1")
            {
                // Select returns a snapshot, so adding rows does not disturb this loop. Rows.Add
                // returns the new copy, which is then flagged "1". For example, three subject rows
                // become six, and the last three are flagged.
                foreach (DataRow row in SheetSubject_Config.Select(" 1=1 "))
                {
                    SheetSubject_Config.Rows.Add(row.ItemArray)["dbflag"] = "1";
                }
            }
            foreach (DataRow row in SheetSubject_Config.Rows)
            {
                // Blocks the calling thread for 10 ms for each subject row, and again after its
                // work.
                Thread.Sleep(10);
                j++;
                // Integer percent of subject rows reached. At the last row the bar shows 80, so
                // with four rows it reads 25, 50, 75 and then 80. The step after the inner work
                // sets the true value.
                if ((100 * j / SheetSubject_Config.Rows.Count) == 100)
                {
                    this.SetProgressBar(80);
                }
                else
                {
                    this.SetProgressBar(100 * j / SheetSubject_Config.Rows.Count);
                }
                // Subject from the sheet-subject settings. It is overwritten by each detail
                // subject id below.
                string subjectid = row["subject_id"].ToString();
                string direction = row["direction"].ToString();
                //金额类型

                string moneytype = row["moneytype"].ToString();
                // taxtype and moneytype together decide which total becomes the amount for non-T/S
                // subjects.
                string taxtype = row["taxtype"].ToString();
                string strdbflag = row["dbflag"].ToString();
                // Original settings rows have no dbflag value, so they count as source-side rows.
                if (string.IsNullOrWhiteSpace(strdbflag))
                {
                    strdbflag = "0";
                }
                //获取项目
                DataTable dt_projecttype = MideVelDao.GetSheetBaseConfig(subjectid, "15", ref error);
                // SubjectDetail receives the full "05" list and a copy of it by ref. Each row the
                // copy holds afterwards is processed below.
                Subject_Config = MideVelDao.GetSheetBaseConfig("%", "05", ref error);
                DataTable dt_subjectdet = Subject_Config.Copy();
                SubjectDetail(Subject_Config, ref dt_subjectdet, subjectid);

                foreach (DataRow rowdet in dt_subjectdet.Rows)
                {
                    string customfliter = "";
                    // Each detail row's subject_id is what appears in facctid and keys every
                    // per-subject settings lookup below.
                    subjectid = rowdet["subject_id"].ToString();
                    Subject_Config = MideVelDao.GetSheetBaseConfig(subjectid, "05", ref error);
                    // Returning here skips all remaining subjects. Entries already added to
                    // dt_export stay in place.
                    if (Subject_Config == null || Subject_Config.Rows.Count <= 0)
                    {
                        return false;
                    }
                    // subjectname is read but not used further in this method.
                    string subjectname = Subject_Config.Rows[0]["subject_name"].ToString();
                    // An empty subject_about skips the detail subject entirely. Otherwise it picks
                    // both the filter built below and the amount source.
                    string subject_about = Subject_Config.Rows[0]["subject_about"].ToString();
                    //subject_about字典有N,R,S,T,B,I,G
                    if (subject_about != "")
                    {
                        //N是其他：二级科目
                        if (subject_about != "S" || "SO/RI/SI".Contains(sheetno.ToUpper()))
                        {
                            // Together with the test above, this runs S subjects only when sheetno
                            // occurs in "SO/RI/SI", and T subjects only when it does not. Contains
                            // is a substring test, so "RI" matches and so would "O".
                            if (subject_about != "T" || !"SO/RI/SI".Contains(sheetno.ToUpper()))
                            {
                                // Category subjects restrict rows to the item_clsno values listed
                                // in the "08" settings. When no list exists, the subject produces
                                // nothing.
                                if (subject_about == "I")//类别
                                {
                                    DataTable dt_itemrow = MideVelDao.GetSheetBaseConfig(subjectid, "08", ref error);
                                    if (dt_itemrow == null || dt_itemrow.Rows.Count <= 0)
                                    {
                                        // Moves on to the next detail subject without creating
                                        // entries.
                                        continue;
                                    }
                                    StringBuilder item_clsno = new StringBuilder();
                                    item_clsno.Append("");
                                    foreach (DataRow rowx in dt_itemrow.Rows)
                                    {
                                        item_clsno.Append("'" + rowx["itemcls_id"].ToString() + "',");
                                    }
                                    // Drops the trailing comma, so '01','02', becomes item_clsno
                                    // in( '01','02').
                                    customfliter = "item_clsno in( " + item_clsno.ToString().Substring(0, item_clsno.ToString().Length - 1) + ")";
                                }
                                else if (subject_about == "B")//仓库
                                {
                                    DataTable branch_table = MideVelDao.GetSheetBaseConfig(subjectid, "27", ref error);
                                    if (branch_table == null || branch_table.Rows.Count <= 0)
                                    {
                                        continue;
                                    }
                                    // Only branches marked is_select '1' count. If none is marked,
                                    // customfliter stays empty and rows from every branch match.
                                    DataRow[] drs_branch = branch_table.Select("is_select ='1'");
                                    if (drs_branch.Length != 0)
                                    {
                                        StringBuilder branch_no_add = new StringBuilder();
                                        branch_no_add.Append("");
                                        // For the listed transfer-type sheets, a credit subject
                                        // filters by branch_no and a debit subject by d_branch_no.
                                        // Every other sheet always filters by branch_no.
                                        if (sheetname == "机构调拨单" || sheetname == "店内调拨单" || sheetname == "店间调拨单" || sheetname == "移仓单" || sheetname == "配送差异单" || sheetname == "领料单" || sheetname == "现裱入库单" || sheetname == "配送单" || sheetname == "配退单" || sheetname == "调拨差异单" || sheetname == "配退差异单" || sheetname == "调拨收货单" || sheetname == "配送收货单" || sheetname == "配退收货单" || sheetname == "调拨入库单")
                                        {
                                            if (direction == "贷")
                                            {
                                                foreach (DataRow rowx in drs_branch)
                                                {
                                                    branch_no_add.Append(" '" + rowx["branch_no"].ToString().Trim() + "',");
                                                }
                                                customfliter = "branch_no in ( " + branch_no_add.ToString().Substring(0, branch_no_add.ToString().Length - 1) + ")";
                                            }
                                            else
                                            {
                                                foreach (DataRow rowx in drs_branch)
                                                {
                                                    branch_no_add.Append(" '" + rowx["branch_no"].ToString().Trim() + "',");
                                                }
                                                customfliter = "d_branch_no in ( " + branch_no_add.ToString().Substring(0, branch_no_add.ToString().Length - 1) + ")";
                                            }
                                        }
                                        else
                                        {
                                            foreach (DataRow rowx in drs_branch)
                                            {
                                                branch_no_add.Append(" '" + rowx["branch_no"].ToString().Trim() + "',");
                                            }
                                            customfliter = "branch_no in ( " + branch_no_add.ToString().Substring(0, branch_no_add.ToString().Length - 1) + ")";
                                        }

                                    }
                                }
                                else if (subject_about == "G")//往来单位
                                {
                                    DataTable dt_supcust = MideVelDao.GetSheetBaseConfig(subjectid, "35", ref error);
                                    if (dt_supcust == null || dt_supcust.Rows.Count <= 0)
                                    {
                                        continue;
                                    }
                                    DataRow[] drs_supcust = dt_supcust.Select("is_select ='1'");
                                    // As with branches, if no partner is selected, the filter
                                    // stays empty and does not restrict rows.
                                    if (drs_supcust.Length != 0)
                                    {
                                        StringBuilder supcustno = new StringBuilder();
                                        supcustno.Append("");
                                        foreach (DataRow rowx in drs_supcust)
                                        {
                                            supcustno.Append(" '" + rowx["SupCust_no"].ToString().Trim() + "',");
                                        }
                                        customfliter = "SupCust_no in ( " + supcustno.ToString().Substring(0, supcustno.ToString().Length - 1) + ")";
                                    }
                                }
                                else if (subject_about == "P")//付款方式
                                {
                                    DataRow[] dr_paywaytable;

                                    DataTable dt_wayrow = MideVelDao.GetSheetBaseConfig(subjectid, "06", ref error);
                                    if (dt_wayrow == null || dt_wayrow.Rows.Count <= 0)
                                    {
                                        continue;
                                    }
                                     // Only pay_way rows marked is_select '1' go into the filter.
                                     // If there are none, no payment-method restriction applies.
                                     dr_paywaytable= dt_wayrow.Select("is_select ='1'");
                                    if (dr_paywaytable.Length != 0)
                                    {
                                        StringBuilder paywaystr = new StringBuilder();
                                        paywaystr.Append("");
                                        foreach (DataRow rowx in dr_paywaytable)
                                        {
                                            paywaystr.Append(" '" + rowx["pay_way"].ToString().Trim() + "',");
                                        }
                                        customfliter = "pay_way in ( " + paywaystr.ToString().Substring(0, paywaystr.ToString().Length - 1) + ")";
                                    }
                                }
                                else if (subject_about == "T" || subject_about == "S")//购销分录
                                {
                                    // T and S subjects use the same "09" tax-rate list. T compares
                                    // it with in_tax_rate, and S compares it with sale_tax_rate.
                                    DataTable dt_partner = MideVelDao.GetSheetBaseConfig(subjectid, "09", ref error);
                                    if (dt_partner == null || dt_partner.Rows.Count <= 0)
                                    {
                                        continue;
                                    }
                                    DataRow[] drs_partner = dt_partner.Select("is_select ='1'");
                                    // Unlike the branch and partner cases, having no selected rate
                                    // skips this subject.
                                    if (drs_partner.Length == 0)
                                    {
                                        continue;
                                    }
                                    StringBuilder taxrateno = new StringBuilder();
                                    taxrateno.Append("");
                                    foreach (DataRow rowx in drs_partner)
                                    {
                                        if (subject_about == "T")
                                        {

                                            // The rate is formatted as percent text, so a rate
                                            // that converts to 0.13 is compared as '13.00%'. The
                                            // column must hold that same text form.
                                            taxrateno.Append(" (in_tax_rate = '" + Km_ConverHelper.StrToDecimal(rowx["taxrate"].ToString()).ToString("0.00%") + "') or ");
                                        }
                                        else
                                        {
                                            taxrateno.Append(" (sale_tax_rate = '" + Km_ConverHelper.StrToDecimal(rowx["taxrate"].ToString()).ToString("0.00%") + "') or ");
                                        }
                                    }
                                    // Removing three characters strips the final "or ". For
                                    // example, " (a) or  (b) or " becomes " (a) or  (b) ".
                                    customfliter = "( " + taxrateno.ToString().Substring(0, taxrateno.ToString().Length - 3) + ")";
                                }
                                else if (subject_about == "M")//货币类型
                                {
                                    // Pool flags marked is_select '1' restrict rows by pool_flag.
                                    // If none is marked, there is no restriction.
                                    DataRow[] drpool = MideVelDao.GetSheetBaseConfig(subjectid, "14", ref error).Select("is_select ='1'");
                                    if (drpool.Length != 0)
                                    {
                                        StringBuilder pool_flag_no = new StringBuilder();
                                        pool_flag_no.Append("");
                                        foreach (DataRow rowx in drpool)
                                        {
                                            pool_flag_no.Append(" '" + rowx["pool_flag"].ToString() + "',");
                                        }
                                        customfliter = " pool_flag in ( " + pool_flag_no.ToString().Substring(0, pool_flag_no.ToString().Length - 1) + ")";
                                    }
                                }
                                else if (subject_about == "K")//银行
                                {
                                    // Bank subjects need at least one selected "30" row, and they
                                    // match bank_no with OR'd equality tests.
                                    DataTable dt_bank = MideVelDao.GetSheetBaseConfig(subjectid, "30", ref error);
                                    if (dt_bank == null || dt_bank.Rows.Count <= 0)
                                    {
                                        continue;
                                    }
                                    DataRow[] drs_bank = dt_bank.Select("is_select ='1'");
                                    if (drs_bank.Length == 0)
                                    {
                                        continue;
                                    }
                                    StringBuilder bank_no = new StringBuilder();
                                    bank_no.Append("");
                                    foreach (DataRow rowx in drs_bank)
                                    {
                                        bank_no.Append(" (bank_no = '" + rowx["bank_no"].ToString() + "') or ");
                                    }
                                    customfliter = "( " + bank_no.ToString().Substring(0, bank_no.ToString().Length - 3) + ")";
                                }
                                else if (subject_about == "Y")//币别
                                {
                                    // Reads the same "30" settings as bank subjects, but the OR'd
                                    // tests compare money_no.
                                    DataTable dt_bank = MideVelDao.GetSheetBaseConfig(subjectid, "30", ref error);
                                    if (dt_bank == null || dt_bank.Rows.Count <= 0)
                                    {
                                        continue;
                                    }
                                    DataRow[] drs_bank = dt_bank.Select("is_select ='1'");
                                    if (drs_bank.Length == 0)
                                    {
                                        continue;
                                    }
                                    StringBuilder money_type = new StringBuilder();
                                    money_type.Append("");
                                    foreach (DataRow rowx in drs_bank)
                                    {
                                        money_type.Append(" (money_no = '" + rowx["money_no"].ToString() + "') or ");
                                    }
                                    customfliter = "( " + money_type.ToString().Substring(0, money_type.ToString().Length - 3) + ")";
                                }
                                #region 科目逻辑
                                // Voucher number given to the entry being built. It comes from the
                                // parameters, from an existing entry of the same document, or from
                                // a newly incremented fnum.
                                long tnum = 0;
                                
                                DataTable dt_seq = MideVelDao.GetSheetBaseConfig(subjectid, "07", ref error);
                                // A settings table with no columns is passed, together with these
                                // five column names, to Km_SqlHelper.GetDataTable, and the result
                                // is used from here on.
                                if (dt_seq.Columns.Count <= 0)
                                {
                                    string[] column = { "Subject_ID", "ProType_Id", "Sequence", "other1", "other2" };
                                    dt_seq = Km_SqlHelper.GetDataTable(dt_seq, column);
                                }
                                // Account receives dt_condition by ref. Every row it holds after
                                // the call is combined with customfliter and run as one selection.
                                Account(ref dt_condition, dt_seq, sheetno);
                                string customfliternew = "";
                                int count_condition = 0;
                                foreach (DataRow rowx in dt_condition.Rows)
                                {
                                    count_condition++;
                                    // The second bar uses the same scheme: 80 at the last
                                    // condition, then the true percent after the condition's rows
                                    // are processed.
                                    if ((100 * count_condition / dt_condition.Rows.Count) == 100)
                                    {
                                        this.SetProgressBar2(80);
                                    }
                                    else
                                    {
                                        this.SetProgressBar2(100 * count_condition / dt_condition.Rows.Count);
                                    }
                                    // For example, a condition C and the filter branch_no in (
                                    // '01') combine into "C and branch_no in ( '01')".
                                    if (customfliter != "")
                                    {
                                        customfliternew = rowx["condition"].ToString() + " and " + customfliter;
                                    }
                                    else
                                    {
                                        customfliternew = rowx["condition"].ToString();
                                    }
                                    // Sorting by sheetno keeps each document's rows adjacent,
                                    // which the grouping loop below relies on.
                                    dr_sheets = dt_sheettmpcopy.Select(customfliternew, "sheetno asc,item_no asc");

                                    // Reset for each condition so totals never carry over from the
                                    // previous selection.
                                    strAmount = "0";
                                    lastfexp = "";
                                    fexpnow = "";
                                    decimal tax_cost = 0;
                                    decimal tax_amount = 0;
                                    decimal cost_amount = 0;
                                    decimal sheet_amount = 0;
                                    // Sums the four amount columns over runs of equal sheetno. For
                                    // example, sheetno A, A, B with tax_amount 1, 2, 5 gives an A
                                    // entry with 3 at the second row and a B entry with 5 at the
                                    // third.
                                    for (int i = 0; i < dr_sheets.Count(); i++)
                                    {
                                        fexpnow = dr_sheets[i]["sheetno"].ToString();
                                        // A sheetno equal to the previous row's extends the
                                        // running totals. A new sheetno restarts them from this
                                        // row.
                                        if (lastfexp == fexpnow)
                                        {
                                            tax_cost = tax_cost + Km_ConverHelper.StrToDecimal(dr_sheets[i]["tax_cost"]);
                                            tax_amount = tax_amount + Km_ConverHelper.StrToDecimal(dr_sheets[i]["tax_amount"]);
                                            cost_amount = cost_amount + Km_ConverHelper.StrToDecimal(dr_sheets[i]["cost_amount"]);
                                            sheet_amount = sheet_amount + Km_ConverHelper.StrToDecimal(dr_sheets[i]["sheet_amount"]);
                                        }
                                        else
                                        {
                                            tax_cost = Km_ConverHelper.StrToDecimal(dr_sheets[i]["tax_cost"]);
                                            tax_amount = Km_ConverHelper.StrToDecimal(dr_sheets[i]["tax_amount"]);
                                            cost_amount = Km_ConverHelper.StrToDecimal(dr_sheets[i]["cost_amount"]);
                                            sheet_amount = Km_ConverHelper.StrToDecimal(dr_sheets[i]["sheet_amount"]);
                                        }
                                        lastfexp = fexpnow;

                                        //下面的数据是否是重复了，如果重复通过fnum区分开来

                                        if ((i + 1) >= dr_sheets.Count() || fexpnow != dr_sheets[i + 1]["sheetno"].ToString())
                                        {
                                            // Runs once per document group: at the last selected
                                            // row, or when the next row has a different sheetno.
                                            DataRow newrow = dt_export.NewRow();
                                            // With OneVoucherNum YES, every entry uses the
                                            // parameter number. For one interface type,
                                            // NextVoucherNum goes into fnum; for any other, FNum
                                            // is copied into both fnum and tnum.
                                            if (MideVelParm.OneVoucherNum.ToUpper() == "YES")
                                            {
                                                if (MideVelParm.InterfaceType == "用友畅捷通T+12.1")
                                                {
                                                    fnum = MideVelParm.NextVoucherNum;
                                                }
                                                else
                                                {
                                                    fnum = MideVelParm.FNum;
                                                    tnum = fnum;
                                                }
                                            }
                                            else
                                            {
                                                bool isfind = false;
                                                //判断单号是否已经生成，如果已经生成的话，否则累加记录数量
                                                if (MideVelParm.NextVoucherNum != 0 && dt_export.Rows.Count <= 0)
                                                {
                                                    // The +1 below gives the first document this number.
                                                    fnum = MideVelParm.NextVoucherNum - 1;
                                                }
                                                // This branch only runs when OneVoucherNum is not
                                                // YES, so isgroupbysubject is false and every fexp
                                                // has the sheetname--sheetno form this scan compares
                                                // against. An existing entry for the same document
                                                // passes its fnum on.
                                                for (int tmpi = 0; tmpi < dt_export.Rows.Count; tmpi++)
                                                {
                                                    if (dt_export.Rows[tmpi]["fexp"].ToString() == (sheetname + "--" + fexpnow))
                                                    {
                                                        isfind = true;
                                                        tnum = Km_ConverHelper.StrToInt(dt_export.Rows[tmpi]["fnum"]);
                                                        break;
                                                    }
                                                }
                                                if (isfind == false)
                                                {
                                                    // For example, with NextVoucherNum 100 and an empty
                                                    // dt_export, the first document gets 100 and the
                                                    // next new document gets 101. A later subject entry
                                                    // for the first document finds that document's fexp
                                                    // and reuses 100.
                                                    fnum = fnum + 1;
                                                    tnum = fnum;
                                                }

                                            }
                                            // Period comes from the form's numeric control and is
                                            // the same for every entry in this run.
                                            newrow["fperiod"] = nud_fperiod.Value;
                                            newrow["fgroup"] = fgroup;
                                            // fnum is stored as text. numorder keeps the number,
                                            // and the start of the next run reads its maximum
                                            // back.
                                            newrow["fnum"] = tnum.ToString();
                                            newrow["numorder"] = tnum;
                                            if (isgroupbysubject)
                                            {
                                                // A sheet-name-only fexp is what lets the
                                                // GroupBySubject merge find earlier rows from other
                                                // documents.
                                                newrow["fexp"] = sheetname;
                                            }
                                            else
                                            {
                                                newrow["fexp"] = sheetname + "--" + fexpnow;
                                            }
                                            newrow["facctid"] = subjectid;
                                            // Date of the group's last row. Convert.ToDateTime
                                            // throws if oper_date cannot be converted.
                                            newrow["Fdate"] = Convert.ToDateTime(dr_sheets[i]["oper_date"]).ToString("yyyy-MM-dd");

                                            // T takes tax_cost and S takes tax_amount. Otherwise
                                            // moneytype C uses cost totals and D uses sheet
                                            // totals, with H meaning the full amount and W meaning
                                            // minus the tax. For example, C and W with cost_amount
                                            // 113 and tax_cost 13 give 100.00.
                                            if (subject_about == "T")
                                            {
                                                strAmount = tax_cost.ToString("0.00");
                                            }
                                            else if (subject_about == "S")
                                            {
                                                strAmount = tax_amount.ToString("0.00");
                                            }
                                            else if (moneytype == "C")
                                            {
                                                if (taxtype == "H")
                                                {
                                                    //含税金额=成本+进项税
                                                    strAmount = cost_amount.ToString("0.00");
                                                }
                                                else if (taxtype == "W")
                                                {
                                                    //无税金额=成本
                                                    strAmount = (cost_amount - tax_cost).ToString("0.00");
                                                }
                                                else
                                                {
                                                    // An unknown taxtype gives "0", so the zero check
                                                    // further down drops the entry.
                                                    strAmount = "0";
                                                }
                                            }
                                            else if (moneytype == "D")
                                            {
                                                if (taxtype == "H")
                                                {
                                                    strAmount = sheet_amount.ToString("0.00");
                                                }
                                                else if (taxtype == "W")
                                                {
                                                    strAmount = (sheet_amount - tax_amount).ToString("0.00");
                                                }
                                                else
                                                {
                                                    strAmount = "0";
                                                }
                                            }
                                            else
                                            {
                                                strAmount = "0";

                                            }
                                            
                                            //借贷方向
                                            if (direction == "借")
                                            {
                                                //需要区分处理，一个借方金额插入一条记录。
                                                newrow["fdebit"] = Km_ConverHelper.StrToDouble(strAmount).ToString("0.00");
                                                // The unused side is set to "0.00", and fdc records
                                                // the side as D or C.
                                                newrow["fcredit"] = "0.00";
                                                newrow["fdc"] = "D";
                                            }
                                            else
                                            {
                                                newrow["fdebit"] = "0.00";
                                                newrow["fcredit"] = Km_ConverHelper.StrToDouble(strAmount).ToString("0.00");
                                                newrow["fdc"] = "C";
                                                // Only credit entries get ftransid: sheetno
                                                // characters 0–1 followed by characters 6–13. For
                                                // example, "XY0001ABCDEFGH" becomes "XYABCDEFGH". A
                                                // sheetno shorter than 14 characters throws here.
                                                newrow["ftransid"] = fexpnow.Substring(0, 2) + fexpnow.Substring(6, 8);
                                            }
                                            // ffcyamt repeats the entry amount whichever side it
                                            // is on.
                                            newrow["ffcyamt"] = Km_ConverHelper.StrToDouble(strAmount).ToString("0.00");
                                            // The new row is never added. Any fnum increment
                                            // already made for this group is kept.
                                            if (Km_ConverHelper.StrToDouble(strAmount).ToString("0.00") == "0.00")//20200209 借贷金额为0，不生成凭证KC0033
                                            {
                                                continue;
                                            }
                                            // Reset for each entry. It ends up as the highest slot
                                            // to scan when building project_type.
                                            x = 0;
                                            //通过核算项目合在一起，形成抛框格式
                                            if (dt_seq != null && dt_seq.Rows.Count > 0)
                                            {
                                                string fprotype_name, fproject_word;
                                                string Fobjid, Fobjname;
                                                Fobjid = "";
                                                Fobjname = "";
                                                string FobjId = "";
                                                DataRow[] draditem;
                                                DataRow[] draditem_tmp;
                                                // Each sequence row names one auxiliary item type. A
                                                // type missing from the parent subject's type list
                                                // adds nothing.
                                                foreach (DataRow item in dt_seq.Rows)
                                                {
                                                    fproject_type = item["protype_id"].ToString().TrimEnd();
                                                    draditem = dt_projecttype.Select("protype_id ='" + fproject_type + "'");
                                                    if (draditem.Length != 0)
                                                    {
                                                        fprotype_name = draditem[0]["protype_name"].ToString().TrimEnd();//核算项目名称
                                                        fproject_word = draditem[0]["protype_voucher"].ToString().TrimEnd();//核算项目字
                                                        // Customers and suppliers both read supcust_no and
                                                        // supcust_name from the group's last row.
                                                        if (fprotype_name == "客户")//客户
                                                        {
                                                            Fobjid = dr_sheets[i]["supcust_no"].ToString().TrimEnd();
                                                            Fobjname = dr_sheets[i]["supcust_name"].ToString().TrimEnd();
                                                        }
                                                       else  if (fprotype_name == "供应商")//供应商
                                                        {
                                                            Fobjid = dr_sheets[i]["supcust_no"].ToString().TrimEnd();
                                                            Fobjname = dr_sheets[i]["supcust_name"].ToString().TrimEnd();
                                                        }
                                                        else if (fprotype_name == "仓库")//仓库
                                                        {
                                                            // For the transfer-type list with dbflag 1, a
                                                            // flagged copy takes the destination branch and an
                                                            // original takes the source. Without dbflag, credit
                                                            // takes the source and debit the destination.
                                                            if (sheetname == "机构调拨单" || sheetname == "店内调拨单" || sheetname == "店间调拨单" || sheetname == "移仓单" || sheetname == "配送差异单" || sheetname == "领料单" || sheetname == "现裱入库单" || sheetname == "配送单" || sheetname == "配退单" || sheetname == "调拨差异单" || sheetname == "配退差异单" || sheetname == "调拨收货单" || sheetname == "配送收货单" || sheetname == "配退收货单" || sheetname == "调拨入库单")
                                                            {
                                                                if (dbflag == "1")
                                                                {
                                                                    if (strdbflag == "1")
                                                                    {
                                                                        Fobjid = dr_sheets[i]["d_branch_no"].ToString().TrimEnd();
                                                                        Fobjname = dr_sheets[i]["d_branch_name"].ToString().TrimEnd();
                                                                    }
                                                                    else
                                                                    {
                                                                        Fobjid = dr_sheets[i]["branch_no"].ToString().TrimEnd();
                                                                        Fobjname = dr_sheets[i]["branch_name"].ToString().TrimEnd();
                                                                    }
                                                                }
                                                                else if (direction == "贷")
                                                                {
                                                                    Fobjid = dr_sheets[i]["branch_no"].ToString().TrimEnd();
                                                                    Fobjname = dr_sheets[i]["branch_name"].ToString().TrimEnd();
                                                                }
                                                                else
                                                                {
                                                                    Fobjid = dr_sheets[i]["d_branch_no"].ToString().TrimEnd();
                                                                    Fobjname = dr_sheets[i]["d_branch_name"].ToString().TrimEnd();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Fobjid = dr_sheets[i]["branch_no"].ToString().TrimEnd();
                                                                Fobjname = dr_sheets[i]["branch_name"].ToString().TrimEnd();
                                                            }
                                                        }
                                                        else if (fprotype_name == "部门")//部门
                                                        {
                                                            // With branchisdept "1", the department follows the
                                                            // same branch choice and is then mapped through
                                                            // sheetmaintype to its project_id. This branch's
                                                            // list lacks 调拨入库单.
                                                            if (branchisdept == "1")//取调出仓库
                                                            {
                                                                if (sheetname == "机构调拨单" || sheetname == "店内调拨单" || sheetname == "店间调拨单" || sheetname == "移仓单" || sheetname == "配送差异单" || sheetname == "领料单" || sheetname == "现裱入库单" || sheetname == "配送单" || sheetname == "配退单" || sheetname == "调拨差异单" || sheetname == "配退差异单" || sheetname == "调拨收货单" || sheetname == "配送收货单" || sheetname == "配退收货单")
                                                                {
                                                                    if (dbflag == "1")
                                                                    {
                                                                        if (strdbflag == "1")
                                                                        {
                                                                            Fobjid = dr_sheets[i]["d_branch_no"].ToString().TrimEnd();
                                                                            Fobjname = dr_sheets[i]["d_branch_name"].ToString().TrimEnd();
                                                                        }
                                                                        else
                                                                        {
                                                                            Fobjid = dr_sheets[i]["branch_no"].ToString().TrimEnd();
                                                                            Fobjname = dr_sheets[i]["branch_name"].ToString().TrimEnd();
                                                                        }
                                                                    }
                                                                    else if (direction == "贷")
                                                                    {
                                                                        Fobjid = dr_sheets[i]["branch_no"].ToString().TrimEnd();
                                                                        Fobjname = dr_sheets[i]["branch_name"].ToString().TrimEnd();

                                                                    }
                                                                    else
                                                                    {
                                                                        Fobjid = dr_sheets[i]["d_branch_no"].ToString().TrimEnd();
                                                                        Fobjname = dr_sheets[i]["d_branch_name"].ToString().TrimEnd();
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    Fobjid = dr_sheets[i]["branch_no"].ToString().TrimEnd();
                                                                    Fobjname = dr_sheets[i]["branch_name"].ToString().TrimEnd();
                                                                }
                                                                draditem_tmp = sheetmaintype.Select("jxc_id ='" + Fobjid + "' AND project_type ='" + fproject_type + "' ");
                                                                if (draditem_tmp.Length == 0)
                                                                {
                                                                    // Skips only this auxiliary item; the entry is still
                                                                    // built.
                                                                    continue;
                                                                }

                                                                Fobjid = draditem_tmp[0]["project_id"].ToString();
                                                                Fobjname = draditem_tmp[0]["jxc_name"].ToString();
                                                                FobjId = draditem_tmp[0]["project_id"].ToString();
                                                            }
                                                            else
                                                            {
                                                                // Without branchisdept, department already holds
                                                                // project_id after the rewrite near the top. Only
                                                                // the name is looked up.
                                                                FobjId = dr_sheets[i]["department"].ToString();
                                                                draditem_tmp = sheetmaintype.Select("project_id ='" + FobjId + "' AND project_type ='" + fproject_type + "' ");
                                                                if (draditem_tmp.Length == 0)
                                                                {
                                                                    continue;
                                                                }
                                                                Fobjname = draditem_tmp[0]["jxc_name"].ToString();
                                                            }
                                                        }
                                                        else if (fprotype_name == "类别")
                                                        {
                                                            Fobjid = dr_sheets[i]["item_clsno"].ToString().TrimEnd();
                                                            Fobjname = dr_sheets[i]["item_clsname"].ToString().TrimEnd();
                                                        }
                                                        else
                                                        {
                                                            // Item types other than the five names handled above
                                                            // fill no slot.
                                                            continue;
                                                        }
                                                        if (fprotype_name != "部门")
                                                        {
                                                            // Maps the source id and name to project_id. A
                                                            // second lookup then takes the name of the mapping
                                                            // whose jxc_id equals that project_id, when one
                                                            // exists.
                                                            draditem_tmp = sheetmaintype.Select("jxc_id ='" + Fobjid + "' AND jxc_name ='" + Fobjname + "'AND project_type ='" + fproject_type + "' ");
                                                            if (draditem_tmp.Length == 0)
                                                            {
                                                                continue;
                                                            }
                                                            FobjId = draditem_tmp[0]["project_id"].ToString();
                                                            DataRow[] dritems = sheetmaintype.Select("jxc_id ='" + FobjId + "'AND project_type ='" + fproject_type + "' ");
                                                            if (dritems != null && dritems.Length != 0)
                                                            {
                                                                Fobjname = dritems[0]["jxc_name"].ToString(); //取内码对应名称
                                                            }
                                                        }
                                                        // For these two interface types, each item type goes
                                                        // into a fixed column suffix. x is then set to 15 so
                                                        // the summary loop below scans slots 1 to 15.
                                                        if (MideVelParm.InterfaceType == "金蝶云星空" || MideVelParm.InterfaceType == "金蝶K3Cloud")
                                                        {
                                                            switch (fprotype_name)
                                                            {
                                                                case "客户":
                                                                    x = 6;
                                                                    break;
                                                                case "供应商":
                                                                    x = 4;
                                                                    break;
                                                                case "仓库":
                                                                    x = 11;
                                                                    break;
                                                                case "类别":
                                                                    x = 12;
                                                                    break;
                                                                case "部门":
                                                                    x = 5;
                                                                    break;
                                                                default:
                                                                    break;
                                                            }
                                                            // Writes the voucher word, mapped id and name into
                                                            // the suffix chosen by the switch.
                                                            newrow["fclsname" + x.ToString()] = fproject_word;
                                                            newrow["fobjid" + x.ToString()] = FobjId;
                                                            newrow["fobjname" + x.ToString()] = Fobjname;
                                                            x = 15;
                                                        }
                                                        else
                                                        {
                                                            // For other interface types, slots are numbered 1,
                                                            // 2, 3 in sequence order. They are written only when
                                                            // dt_export has the matching fobjid column.
                                                            x = x + 1;
                                                            if (dt_export.Columns.Contains("fobjid" + x.ToString()))
                                                            {
                                                                newrow["fclsname" + x.ToString()] = fproject_word;
                                                                newrow["fobjid" + x.ToString()] = FobjId;
                                                                newrow["fobjname" + x.ToString()] = Fobjname;
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                            // The summary becomes the project_type text, and the
                                            // GroupBySubject merge uses it as part of its key. For
                                            // example, one filled slot gives "[W-001-Name]".
                                            if (dt_seq.Rows.Count > 0)
                                            {
                                                StringBuilder project_type = new StringBuilder();
                                                for (int pi = 1; pi <= x; pi++)
                                                {
                                                    if (dt_export.Columns.Contains("fobjid" + x.ToString()))
                                                    {
                                                        if (newrow["fobjid" + pi.ToString()] != null && newrow["fobjid" + pi.ToString()].ToString() != "")
                                                        {
                                                            project_type.Append("[" + newrow["fclsname" + pi.ToString()].ToString().TrimEnd() + "-" + newrow["fobjid" + pi.ToString()].ToString().TrimEnd() + "-" + newrow["fobjname" + pi.ToString()].ToString().TrimEnd() + "]");
                                                        }
                                                    }
                                                }
                                                newrow["project_type"] = project_type.ToString();
                                            }
                                            else
                                            {
                                                // With no item sequence, project_type is empty, so
                                                // merging groups by subject and sheet name only.
                                                newrow["project_type"] = "";
                                            }

                                            // With cz_pingzheng YES, the branch code and name,
                                            // chosen the same way as for warehouses, are appended
                                            // to the voucher word.
                                            if (cz_pingzheng == "YES")//是否展示仓库
                                            {
                                                if (sheetname == "机构调拨单" || sheetname == "店内调拨单" || sheetname == "店间调拨单" || sheetname == "移仓单" || sheetname == "配送差异单" || sheetname == "领料单" || sheetname == "现裱入库单" || sheetname == "配送单" || sheetname == "配退单" || sheetname == "调拨差异单" || sheetname == "配退差异单" || sheetname == "调拨收货单" || sheetname == "配送收货单" || sheetname == "配退收货单")
                                                {
                                                    if (dbflag == "1")
                                                    {
                                                        if (strdbflag == "1")
                                                        {
                                                            cz_branch = dr_sheets[i]["d_branch_no"].ToString().TrimEnd() + dr_sheets[i]["d_branch_name"].ToString().TrimEnd();
                                                        }
                                                        else
                                                        {
                                                            cz_branch = dr_sheets[i]["branch_no"].ToString().TrimEnd() + dr_sheets[i]["branch_name"].ToString().TrimEnd();
                                                        }
                                                    }
                                                    else if (direction == "贷")
                                                    {
                                                        cz_branch = dr_sheets[i]["branch_no"].ToString().TrimEnd() + dr_sheets[i]["branch_name"].ToString().TrimEnd();

                                                    }
                                                    else
                                                    {
                                                        cz_branch = dr_sheets[i]["d_branch_no"].ToString().TrimEnd() + dr_sheets[i]["d_branch_name"].ToString().TrimEnd();
                                                    }
                                                }
                                                else
                                                {
                                                    cz_branch = dr_sheets[i]["branch_no"].ToString().TrimEnd() + dr_sheets[i]["branch_name"].ToString().TrimEnd();
                                                }
                                                // For example, voucher word G and branch 01Main give
                                                // G（01Main）, using full-width parentheses.
                                                newrow["fgroup"] = newrow["fgroup"] + "（" + cz_branch + "）";
                                            }


                                            // The row is added before the merge check so that
                                            // IndexOf can place it relative to earlier rows.
                                            dt_export.Rows.Add(newrow);

                                            // Looks for an earlier row with the same subject, a
                                            // sheet-name-only fexp and the same project_type. If
                                            // found, it adds this amount to that row's side and to
                                            // ffcyamt, and removes the new row. For example, 50.00
                                            // plus 20.00 gives 70.
                                            if (MideVelParm.GroupBySubject.ToUpper() == "YES")
                                            {
                                                string project_type = newrow["project_type"].ToString(); 
                                                for (int k = 0; k < dt_export.Rows.Count; k++)
                                                {
                                                    // The index test keeps the new row from matching
                                                    // itself, so only an earlier row can absorb it.
                                                    if (dt_export.Rows[k]["facctid"].ToString() == subjectid && dt_export.Rows[k]["fexp"].ToString() == sheetname && dt_export.Rows[k]["project_type"].ToString() == project_type && k < dt_export.Rows.IndexOf(newrow))
                                                    {
                                                        //解决汇总时，重复记录
                                                        if (direction == "借")
                                                        {
                                                            // fdebit and fcredit receive the decimal sum
                                                            // unformatted, while ffcyamt is formatted again to
                                                            // two decimals.
                                                            dt_export.Rows[k]["fdebit"] = Km_ConverHelper.StrToDecimal(strAmount) + Km_ConverHelper.StrToDecimal(dt_export.Rows[k]["fdebit"]);
                                                        }
                                                        else
                                                        {
                                                            dt_export.Rows[k]["fcredit"] = Km_ConverHelper.StrToDecimal(strAmount) + Km_ConverHelper.StrToDecimal(dt_export.Rows[k]["fcredit"]);
                                                        }
                                                        dt_export.Rows[k]["ffcyamt"] = (Km_ConverHelper.StrToDecimal(strAmount) + Km_ConverHelper.StrToDecimal(dt_export.Rows[k]["ffcyamt"])).ToString("0.00");
                                                        // Stops at the first match, so a new row is merged
                                                        // into at most one earlier row.
                                                        dt_export.Rows.Remove(newrow);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // After each condition, the second bar shows the true percent
                                    // and reaches 100 at the last condition.
                                    this.SetProgressBar2(100 * count_condition / dt_condition.Rows.Count);
                                }
                                #endregion
                            }
                        }
                    }
                }
                Thread.Sleep(10);
                // After each subject row, the first bar shows the true percent, replacing the 80
                // shown at the start of the last row.
                this.SetProgressBar(100 * j / SheetSubject_Config.Rows.Count);
            }
            // Reached after all subjects, whether or not any entry was added.
            return true;
        }
    }
}
