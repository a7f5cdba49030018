/*
 * Turns the loaded business sheet rows into accounting voucher lines and then writes the finished
 * lines out as an interface file. TranVoucher_PA reads the valid rows of dt_sheettmp, settings
 * fetched through MideVelDao and the checked rows of dgv_sheet. It expands each configured subject
 * into its leaf subjects with SubjectDetail and appends a line to dt_export for each condition,
 * branch mapping and sheet number, merging lines when grouping by subject. On the create-file
 * click, Set_vouch_entry drops zero lines from dgv_export and fills entry ids, currency and
 * interface-specific fields. Check_trans_money must then return 1 before
 * MideVel_Factory.finance.Export writes the file. dt_export, dt_sheettmp, itemcls_fliter and the
 * MideVelParm settings are state shared with the rest of the form.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using midevel.GalreBex;

namespace midevel
{
    public partial class MideVelForm : Form
    {
        #region 转换成凭证
        /// <summary>
        /// PS/IA
        /// </summary>
        /// <returns></returns>
        private bool TranVoucher_PA()
        {
            // Returns false when no sheet type is selected, when the subject list or base settings
            // are empty, when no valid sheet row remains, or when a leaf subject has no account
            // row; otherwise it returns true after appending lines to dt_export. Lines already in
            // dt_export survive only when transall is set, and new voucher numbers then continue
            // after the highest numorder among them.
            DataTable dt_SheetBaseConfig = new DataTable();
            DataTable dt_SheetSubject = new DataTable();
            DataTable dt_SheetAccount = new DataTable();
            DataTable dt_jxc_project = new DataTable();
            DataTable dt_SheetAccountValue = new DataTable();
            DataTable dt_ExportField = new DataTable();
            DataRow[] drSheets;
            bool ClsGroup;

            string msg = "";
            // itemcls_fliter is a shared field, so it is emptied before any early return and set
            // again below only when some valid row has an item class; a filter from an earlier
            // call never carries over.
            itemcls_fliter = ""; // 于是否根据模块生成凭证，则指定过滤模块
            // Convert.ToString turns a null SelectedValue into an empty string, so having no
            // selection returns false before any table is touched.
            string sheetId = Convert.ToString(cbx_sheet.SelectedValue);
            if (string.IsNullOrWhiteSpace(sheetId)) return false;

            // Without transall both the export table and its grid are emptied, so numbering for
            // this sheet type starts again from the first voucher.
            if (!transall)
            {
                dt_export.Rows.Clear();
                dgv_export.Rows.Clear();
            }

            sheetId = sheetId.Trim();
            // sheetName is the displayed text of the sheet type; it starts every fexp key and
            // decides which warehouse rule applies to the auxiliary items.
            string sheetName = cbx_sheet.Text;

            //按科目合并汇总
            //获取交易类别
            //去除当天没有生成单据的的交易类别
            //获取 其父级 指定交易类 
            //替换部门
            //开始生成

            dt_SheetBaseConfig = MideVelDao.GetSheetBaseConfig(sheetId, "03", ref msg);
            // The code-04 table drives the subject loop, row 0 of the code-03 table supplies the
            // voucher word, and the code-16 rows are used for department replacement and every
            // auxiliary item lookup.
            dt_SheetSubject = MideVelDao.GetSheetBaseConfig(sheetId, "04", ref msg);
            dt_jxc_project = MideVelDao.GetSheetBaseConfig("%", "16", ref msg);
            // The subject list is checked before the base settings, so when both are empty only
            // the subject message appears; with transall set both failures return without a
            // message.
            if (dt_SheetSubject == null || dt_SheetSubject.Rows.Count <= 0)
            {
                if (!transall) MessageBox.Show("单据科目列表数据没有数据！", "提示信息");
                return false;
            }
            if (dt_SheetBaseConfig == null || dt_SheetBaseConfig.Rows.Count <= 0)
            {
                if (!transall) MessageBox.Show("单据设置信息没有数据！", "提示信息");
                return false;
            }

            // ClsGroup shortens the fexp key that groups lines into vouchers to sheet name and
            // branch, so every sheet of one branch shares a voucher; otherwise the sheet number is
            // also part of the key and each sheet gets its own voucher.
            if (MideVelParm.GroupBySubject.ToUpper() == "YES" || MideVelParm.OneVoucherNum.ToUpper() == "YES")
            {
                ClsGroup = true;
            }
            else
            {
                ClsGroup = false;
            }

            //dt_sheettmp已经在查询时按单号排序
            StringBuilder stritemclsno = new StringBuilder();
            // Works on a copy so that dropping invalid rows and rewriting department codes leaves
            // dt_sheettmp itself unchanged for the rest of the form.
            DataTable dt_sheettmpcopy = dt_sheettmp.Copy();
            for (int i = 0; i < dt_sheettmpcopy.Rows.Count; i++)
            {
                // Rows whose vaildata is "0" are removed; i-- keeps the index on the row that
                // moved into the removed slot so no row is skipped.
                if (dt_sheettmpcopy.Rows[i]["vaildata"].ToString() == "0")
                {
                    dt_sheettmpcopy.Rows.Remove(dt_sheettmpcopy.Rows[i]);
                    i--;
                }
                else if (dt_sheettmpcopy.Rows[i]["item_clsno"].ToString() != "")
                {
                    // Each class is quoted and followed by a comma, e.g. 'C1','C2',; a class that
                    // appears on several rows is listed once per row.
                    stritemclsno.Append("'" + dt_sheettmpcopy.Rows[i]["item_clsno"].ToString() + "',");
                }
            }
            if (dt_sheettmpcopy.Rows.Count == 0)
            {
                if (!transall && !autotrans) MessageBox.Show("单据信息没有数据！", "提示信息");
                return false;
            }
            //满足条件则进一步增加类别的过滤条件
            if (stritemclsno.ToString().TrimEnd() != "")
            {
                // Cuts the trailing comma, e.g. 'C1','C2', becomes jxc_id in ('C1','C2').
                itemcls_fliter = "jxc_id in (" + stritemclsno.ToString().TrimEnd().Substring(0, stritemclsno.ToString().TrimEnd().Length - 1) + ")";
            }

            //获取仓库的映射信息表
            DataTable dtStockAccountMap = new DataTable();
            // The later voucher loop walks these mapping rows, so a sheet whose number has no
            // branch row here produces no voucher line at all.
            dtStockAccountMap.Columns.Add("branch_no", typeof(string));
            dtStockAccountMap.Columns.Add("branch_name", typeof(string));
            dtStockAccountMap.Columns.Add("sheet_no", typeof(string));

            #region 仓库映射信息.
            for (int i = 0; i < dgv_sheet.Rows.Count; i++)
            {
                // check_mk must hold a value in every grid row; only rows where it reads "1"
                // contribute branch mappings.
                if (dgv_sheet.Rows[i].Cells["check_mk"].Value.ToString().ToLower() == "1")
                {
                    // msg is set to "branch" only for this call. This makes GetSheetList
                    // return branch rows for each checked sheet, and it is cleared again so that
                    // later configuration calls start with an empty message.
                    msg = "branch";
                    DataTable dtStockVoucher = MideVelDao.GetSheetList("D", "", sheetId, dgv_sheet.Rows[i].Cells["sheet_no"].Value.ToString(), "", "", ref msg);
                    msg = "";
                    if (dtStockVoucher != null && dtStockVoucher.Rows.Count > 0)
                    {
                        foreach (DataRow drS in dtStockVoucher.Rows)
                        {
                            DataRow dr1 = dtStockAccountMap.NewRow();
                            dr1["branch_no"] = drS["branch_no"];
                            dr1["branch_name"] = drS["branch_name"];
                            dr1["sheet_no"] = drS["sheet_no"];
                            dtStockAccountMap.Rows.Add(dr1);
                        }
                    }
                }
            }
            // The order by sheetno, then item_no, is required by the per-sheet totalling below;
            // each condition row selects its own rows in that order.
            drSheets = dt_sheettmpcopy.Select("1=1", "sheetno asc,item_no asc");
            #endregion
            string jxcId, projectType;
            // For each mapping row with project_type '04', department codes in the copied rows
            // equal to its jxc_id are replaced by its project_id; the 部门 auxiliary item later
            // matches the department against project_id for that reason.
            foreach (DataRow dr in dt_jxc_project.Select("project_type = '04'"))
            {
                jxcId = dr["jxc_id"].ToString().Trim();
                projectType = dr["project_id"].ToString().Trim();

                foreach (DataRow dr2 in dt_sheettmpcopy.Rows)
                {
                    if (jxcId == dr2["department"].ToString())
                    {
                        dr2["department"] = projectType;
                    }
                }
            }
            #region 遍历科目
            long voucherNumber = 0;
            // The voucher word comes from the first base-settings row; a code-37 row with the same
            // voucher_word replaces it with its Project_Word, otherwise the word is used
            // unchanged.
            string fGroup = dt_SheetBaseConfig.Rows[0]["voucher_word"].ToString();
            DataRow[] drTransType = MideVelDao.GetSheetBaseConfig("%", "37", ref msg).Select("voucher_word ='" + fGroup + "'");
            if (drTransType.Length != 0) fGroup = drTransType[0]["Project_Word"].ToString();
            if (dt_export != null && dt_export.Rows.Count > 0)
            {
                // Numbering continues after the highest numorder already present, e.g. existing
                // lines up to voucher 7 make the next new voucher 8.
                voucherNumber = (int)dt_export.Select(" 1=1 ", "numorder DESC")[0]["numorder"];
            }
            // dt_condition is handed by ref to Account for every leaf subject; its single column
            // holds a DataTable filter expression applied to the copied sheet rows.
            DataTable dt_condition = new DataTable();
            dt_condition.Columns.Add("condition", typeof(string));

            int SheetNo = 0;
            foreach (DataRow dr in dt_SheetSubject.Rows)
            {
                SheetNo++;
                // On the last subject the outer bar shows 80 until that subject is done and is
                // then set to 100; with 3 subjects it reads 33, 66, then 80, then 100.
                if (100 * SheetNo / dt_SheetSubject.Rows.Count == 100)
                    SetProgressBar(80);
                else
                    SetProgressBar(100 * SheetNo / dt_SheetSubject.Rows.Count);
                // direction, moneytype and taxtype come from the configured subject and apply to
                // every leaf subject it expands into.
                string subjectid = dr["subject_id"].ToString();
                string subject_direction = dr["direction"].ToString();
                string subject_moneytype = dr["moneytype"].ToString();
                string subject_taxtype = dr["taxtype"].ToString();

                //辅助项：用于确定自动转为凭证的科目、方向
                dt_ExportField = MideVelDao.GetSheetBaseConfig(subjectid, "15", ref msg);
                //单据的科目
                dt_SheetAccount = MideVelDao.GetSheetBaseConfig("%", "05", ref msg);
                //智能筛选
                DataTable dt_Subjects = dt_SheetAccount.Copy();
                //智能判断应付账款和应收账款的科目
                SubjectDetail(dt_SheetAccount, ref dt_Subjects, subjectid);
                // SubjectDetail left the leaf subjects under the configured subject in
                // dt_Subjects, or the subject itself when it has no children, and nothing when it
                // is not in the code-05 table; dt_SheetAccount is reused below for one subject at
                // a time.
                foreach (DataRow dr1 in dt_Subjects.Rows)
                {
                    string filter = "";
                    // subjectid is reassigned here, so from now on it names the leaf subject that
                    // is written to facctid and compared during merging.
                    subjectid = dr1["subject_id"].ToString();
                    dt_SheetAccount = MideVelDao.GetSheetBaseConfig(subjectid, "05", ref msg);
                    // A leaf subject without an account row stops the whole conversion with false,
                    // while lines already added to dt_export stay there.
                    if (dt_SheetAccount == null || dt_SheetAccount.Rows.Count <= 0) return false;
                    string subjectname = dt_SheetAccount.Rows[0]["subject_name"].ToString();

                    //自动生成机制
                    string subject_about = dt_SheetAccount.Rows[0]["subject_about"].ToString();
                    // subject_about chooses how a subject is applied: empty skips it, S runs only
                    // for sheet types whose upper-cased id is contained in the text SO/RI, and T
                    // only for the others.
                    if (subject_about == "") continue;
                    if (subject_about == "S")
                    {
                        if (!"SO/RI".Contains(sheetId.ToUpper())) continue;
                    }
                    if (subject_about == "T")
                    {
                        if ("SO/RI".Contains(sheetId.ToUpper())) continue;
                    }

                    DataTable dt;
                    if (subject_about == "I")
                    {
                        dt = MideVelDao.GetSheetBaseConfig(subjectid, "08", ref msg);
                        if (dt == null || dt.Rows.Count <= 0) continue;

                        StringBuilder strItemno = new StringBuilder();
                        strItemno.Append("");
                        foreach (DataRow dr2 in dt.Rows)
                        {
                            strItemno.Append("'" + dr2["itemcls_id"].ToString() + "',");
                        }
                        filter = "item_clsno in( " + strItemno.ToString().Substring(0, strItemno.ToString().Length - 1) + ")";
                    }
                    else if (subject_about == "B")
                    {
                        // B filters on the branches marked is_select '1' under code 27; when none
                        // is marked, filter stays empty and the subject takes every row of each
                        // condition.
                        dt = MideVelDao.GetSheetBaseConfig(subjectid, "27", ref msg);
                        if (dt == null || dt.Rows.Count <= 0) continue;
                        DataRow[] drs = dt.Select("is_select ='1'");
                        if (drs.Length != 0)
                        {
                            StringBuilder strbranch = new StringBuilder();
                            strbranch.Append("");
                            foreach (DataRow dr2 in drs)
                            {
                                strbranch.Append(" (branch_no = '" + dr2["branch_no"].ToString() + "') or ");
                            }
                            // Removing the last three characters drops the trailing "or " after
                            // the final clause, e.g. ( (branch_no = '01') or  (branch_no = '02')
                            // ).
                            filter = "( " + strbranch.ToString().Substring(0, strbranch.ToString().Length - 3) + ")";
                        }
                    }
                    else if (subject_about == "T" || subject_about == "S")
                    {
                        // Selected tax rates from code 09 become text matches on the rate columns:
                        // T compares in_tax_rate and S compares sale_tax_rate. The 0.00% format
                        // multiplies by 100, so a rate converting to 0.13 is matched as '13.00%'.
                        dt = MideVelDao.GetSheetBaseConfig(subjectid, "09", ref msg);
                        if (dt == null || dt.Rows.Count <= 0) continue;
                        DataRow[] drs = dt.Select("is_select ='1'");
                        if (drs.Length == 0) continue;
                        StringBuilder strtaxrate = new StringBuilder();
                        strtaxrate.Append("");
                        foreach (DataRow dr2 in drs)
                        {
                            if (subject_about == "T")
                                strtaxrate.Append(" (in_tax_rate = '" + Km_ConverHelper.StrToDecimal(dr2["taxrate"].ToString()).ToString("0.00%") + "') or ");
                            else
                                strtaxrate.Append(" (sale_tax_rate = '" + Km_ConverHelper.StrToDecimal(dr2["taxrate"].ToString()).ToString("0.00%") + "') or ");
                        }
                        filter = "( " + strtaxrate.ToString().Substring(0, strtaxrate.ToString().Length - 3) + ")";
                    }
                    else if (subject_about == "K")
                    {
                        // K filters on the bank_no of rows marked is_select '1' under code 30;
                        // with no marked row the subject is skipped.
                        dt = MideVelDao.GetSheetBaseConfig(subjectid, "30", ref msg);
                        if (dt == null || dt.Rows.Count <= 0) continue;
                        DataRow[] drs = dt.Select("is_select ='1'");
                        if (drs.Length == 0) continue;
                        StringBuilder strbankno = new StringBuilder();
                        strbankno.Append("");
                        foreach (DataRow dr2 in drs)
                        {
                            strbankno.Append(" (bank_no = '" + dr2["bank_no"].ToString() + "') or ");
                        }
                        filter = "( " + strbankno.ToString().Substring(0, strbankno.ToString().Length - 3) + ")";
                    }
                    else if (subject_about == "M")
                    {
                        // M filters on pool_flag values marked under code 14; with none marked,
                        // filter stays empty and the subject takes every row of each condition.
                        DataRow[] drs = MideVelDao.GetSheetBaseConfig(subjectid, "14", ref msg).Select("is_select ='1'");
                        if (drs.Length != 0)
                        {
                            StringBuilder strpool = new StringBuilder();
                            strpool.Append("");
                            foreach (DataRow dr2 in drs)
                            {
                                strpool.Append(" '" + dr2["pool_flag"].ToString() + "',");
                            }
                            filter = " pool_flag in ( " + strpool.ToString().Substring(0, strpool.ToString().Length - 1) + ")";
                        }
                    }
                    else if (subject_about == "Y")
                    {
                        // Y reads the same code-30 table as K but filters on money_no; with no
                        // marked row the subject is skipped.
                        dt = MideVelDao.GetSheetBaseConfig(subjectid, "30", ref msg);
                        if (dt == null || dt.Rows.Count <= 0) continue;
                        DataRow[] drs = dt.Select("is_select ='1'");
                        if (drs.Length == 0) continue;
                        StringBuilder strSubmoneyno = new StringBuilder();
                        strSubmoneyno.Append("");
                        foreach (DataRow dr2 in drs)
                        {
                            strSubmoneyno.Append(" (money_no = '" + dr2["money_no"].ToString() + "') or ");
                        }
                        filter = "( " + strSubmoneyno.ToString().Substring(0, strSubmoneyno.ToString().Length - 3) + ")";
                    }

                    long fnum = 0;
                    // The code-07 rows are the auxiliary item types of this subject; they feed
                    // Account and decide which auxiliary columns each line fills.
                    dt_SheetAccountValue = MideVelDao.GetSheetBaseConfig(subjectid, "07", ref msg);

                    // Account fills dt_condition with the base conditions for this subject. Each
                    // condition row produces its own set of voucher lines.
                    Account(ref dt_condition, dt_SheetAccountValue, sheetId);

                    int rownumber2 = 0;
                    foreach (DataRow dr2 in dt_condition.Rows)
                    {
                        rownumber2++;
                        // Same progress rule as the outer bar: the last condition shows 80 until
                        // the bar is set to the full percentage after its lines are built.
                        if (100 * rownumber2 / dt_condition.Rows.Count == 100)
                            SetProgressBar2(80);
                        else
                            SetProgressBar2(100 * rownumber2 / dt_condition.Rows.Count);

                        string filter1;
                        // The subject filter is joined to the condition with and, e.g. a condition
                        // C and a bank filter give C and ( (bank_no = '01') ).
                        if (filter != "")
                        {
                            filter1 = dr2["condition"].ToString() + " and " + filter;
                        }
                        else
                        {
                            filter1 = dr2["condition"].ToString();
                        }
                        // Only the sheet rows that meet this condition are totalled for it.
                        drSheets = dt_sheettmpcopy.Select(filter1, "sheetno asc,item_no asc");
                        // Totals and names are reset for each condition; within a condition the
                        // totals restart whenever a new sheet number begins.
                        string sheetnobak = "";
                        string strSheetNo = "";
                        string branch_no1 = "";
                        string branch_name1 = "";
                        string sheet_no1 = "";
                        string projectid = "";
                        decimal tax_cost = 0, tax_amount = 0, cost_amount = 0, sheet_amount = 0;
                        string strAmount = "0";
                        // Each mapping row picks the rows of its own sheet number, so a sheet
                        // mapped to two branches is totalled twice and yields one line per branch
                        // with the same amounts.
                        foreach (DataRow dr3 in dtStockAccountMap.Rows)
                        {
                            branch_no1 = dr3["branch_no"].ToString();
                            branch_name1 = dr3["branch_name"].ToString();
                            sheet_no1 = dr3["sheet_no"].ToString();
                            // Clearing sheetnobak makes the first matching row start fresh totals
                            // rather than add to those left by the previous mapping row.
                            sheetnobak = "";
                            for (int j = 0; j < drSheets.Count(); j++)
                            {
                                strSheetNo = drSheets[j]["sheetno"].ToString();
                                if (sheet_no1 != strSheetNo) continue;
                                // Example: two rows of sheet S1 with cost_amount 60 and 40 leave
                                // cost_amount 100 when the second row is reached.
                                if (sheetnobak == strSheetNo && sheet_no1 == strSheetNo)
                                {
                                    tax_cost += Km_ConverHelper.StrToDecimal(drSheets[j]["tax_cost"]);
                                    tax_amount += Km_ConverHelper.StrToDecimal(drSheets[j]["tax_amount"]);
                                    cost_amount += Km_ConverHelper.StrToDecimal(drSheets[j]["cost_amount"]);
                                    sheet_amount += Km_ConverHelper.StrToDecimal(drSheets[j]["sheet_amount"]);
                                }
                                else
                                {
                                    tax_cost = Km_ConverHelper.StrToDecimal(drSheets[j]["tax_cost"]);
                                    tax_amount = Km_ConverHelper.StrToDecimal(drSheets[j]["tax_amount"]);
                                    cost_amount = Km_ConverHelper.StrToDecimal(drSheets[j]["cost_amount"]);
                                    sheet_amount = Km_ConverHelper.StrToDecimal(drSheets[j]["sheet_amount"]);
                                }
                                sheetnobak = strSheetNo;
                                // This is the last line of the current sheet number when it is the
                                // final row or the next row has another sheet number. It relies on
                                // drSheets being sorted by sheetno, so that all lines
                                // of one sheet are next to each other; without that sort one sheet
                                // would produce several voucher lines.
                                if ((j + 1) >= drSheets.Count() || (strSheetNo != drSheets[j + 1]["sheetno"].ToString()))//同一单号循环结束
                                {
                                    DataRow voucherRow;

                                    // With OneVoucherNum set the number is not counted here but
                                    // taken from MideVelParm: NextVoucherNum for the interface
                                    // type 用友畅捷通T+12.1, otherwise FNum, which is also copied into
                                    // fnum.
                                    if (MideVelParm.OneVoucherNum.ToUpper() == "YES")
                                    {
                                        if (MideVelParm.InterfaceType == "用友畅捷通T+12.1")
                                        {
                                            voucherNumber = MideVelParm.NextVoucherNum;
                                        }
                                        else
                                        {
                                            voucherNumber = MideVelParm.FNum;
                                            fnum = voucherNumber;
                                        }
                                    }
                                    else
                                    {
                                        bool isExist = false;
                                        for (int i = 0; i < dt_export.Rows.Count; i++)
                                        {
                                            // When vouchers are numbered per sheet, a sheet/branch
                                            // pair (a branch when grouped by subject) that already
                                            // has a row in dt_export reuses that voucher number. A
                                            // new pair takes the next number after the highest
                                            // existing one.
                                            if (dt_export.Rows[i]["fexp"].ToString() == (ClsGroup ? sheetName + "--" + branch_no1 : sheetName + "--" + strSheetNo + "--" + branch_no1))
                                            {
                                                isExist = true;
                                                fnum = Km_ConverHelper.StrToInt(dt_export.Rows[i]["fnum"]);
                                                break;
                                            }
                                        }
                                        // Example: with 7 as the highest number and a new key,
                                        // this line gets 8; later lines with the same key find 8
                                        // through the scan above.
                                        if (!isExist)
                                        {
                                            voucherNumber++;
                                            fnum = voucherNumber;
                                        }
                                    }

                                    voucherRow = dt_export.NewRow();
                                    // numorder is the column the start of this method sorts on to
                                    // continue numbering; fnum carries the same number as text.
                                    voucherRow["numorder"] = fnum;
                                    // The accounting period comes from the nud_fperiod control,
                                    // and the voucher word from the lookup before the subject
                                    // loop.
                                    voucherRow["fperiod"] = this.nud_fperiod.Value;
                                    voucherRow["fgroup"] = fGroup;
                                    voucherRow["fnum"] = fnum.ToString();

                                    if (ClsGroup)
                                    {
                                        voucherRow["fexp"] = sheetName + "--" + branch_no1;
                                    }
                                    else
                                    {
                                        //每张单据做为一个分录。
                                        voucherRow["fexp"] = sheetName + "--" + strSheetNo + "--" + branch_no1;
                                    }

                                    voucherRow["facctid"] = subjectid;
                                    // The date is taken from the last row of the sheet, formatted
                                    // yyyy-MM-dd; oper_date must be convertible to a DateTime.
                                    voucherRow["Fdate"] = Convert.ToDateTime(drSheets[j]["oper_date"]).ToString("yyyy-MM-dd");
                                    // T lines take the summed tax_cost and S lines tax_amount.
                                    // Others take cost_amount for moneytype C or sheet_amount for
                                    // D, whole when taxtype is H or minus tax_cost when W; e.g.
                                    // cost_amount 113 and tax_cost 13 with W give 100.00. Any
                                    // other setting gives 0.
                                    if (subject_about == "T")
                                        strAmount = tax_cost.ToString("0.00");
                                    else if (subject_about == "S")
                                        strAmount = tax_amount.ToString("0.00");
                                    else
                                    {
                                        if (subject_moneytype == "C")
                                        {
                                            if (subject_taxtype == "H")
                                                strAmount = cost_amount.ToString("0.00");
                                            else if (subject_taxtype == "W")
                                                strAmount = (cost_amount - tax_cost).ToString("0.00");
                                            else
                                                strAmount = "0";
                                        }
                                        else if (subject_moneytype == "D")
                                        {
                                            if (subject_taxtype == "H")
                                                strAmount = sheet_amount.ToString("0.00");
                                            else if (subject_taxtype == "W")
                                                strAmount = (sheet_amount - tax_cost).ToString("0.00");
                                            else
                                                strAmount = "0";
                                        }
                                        else
                                        {
                                            strAmount = "0";
                                        }
                                    }

                                    // Any direction other than 借 is treated as credit. Credit
                                    // lines also get ftransid from the first two characters of the
                                    // sheet number plus eight characters from index 6, so a sheet
                                    // number must be at least 14 characters long or Substring
                                    // throws.
                                    if (subject_direction == "借")
                                    {
                                        voucherRow["fdebit"] = Km_ConverHelper.StrToDouble(strAmount).ToString("0.00");
                                        voucherRow["fcredit"] = "0.00";
                                        voucherRow["fdc"] = "D";
                                    }
                                    else
                                    {
                                        voucherRow["fdebit"] = "0.00";
                                        voucherRow["fcredit"] = Km_ConverHelper.StrToDouble(strAmount).ToString("0.00");
                                        voucherRow["fdc"] = "C";
                                        voucherRow["ftransid"] = strSheetNo.Substring(0, 2) + strSheetNo.Substring(6, 8);
                                    }
                                    // ffcyamt repeats the amount whichever side it lands on, in
                                    // the same 0.00 format.
                                    voucherRow["ffcyamt"] = Km_ConverHelper.StrToDouble(strAmount).ToString("0.00");

                                    // slot tracks the highest auxiliary column used by this line;
                                    // the merge-key loop below reads columns 1 to slot.
                                    int slot = 0;
                                    if (dt_SheetAccountValue != null && dt_SheetAccountValue.Rows.Count > 0)
                                    {
                                        string obj_no = "";
                                        string obj_name = "";
                                        foreach (DataRow accountRow in dt_SheetAccountValue.Rows)
                                        {
                                            string protype_id = accountRow["protype_id"].ToString().TrimEnd();
                                            // Only item types also configured under code 15 for
                                            // the subject are used; protype_name chooses where the
                                            // object comes from and protype_voucher is written as
                                            // the column's class name.
                                            DataRow[] drSheetBase = dt_ExportField.Select("protype_id ='" + protype_id + "'");
                                            if (drSheetBase.Length == 0) continue;
                                            string protype_name = drSheetBase[0]["protype_name"].ToString().TrimEnd();
                                            string protype_voucher = drSheetBase[0]["protype_voucher"].ToString().TrimEnd();
                                            if (protype_name == "客户")
                                            {
                                                // 客户 and 供应商 both read supcust_no and supcust_name
                                                // from the sheet row.
                                                obj_no = drSheets[j]["supcust_no"].ToString().TrimEnd();
                                                obj_name = drSheets[j]["supcust_name"].ToString().TrimEnd();
                                            }
                                            else if (protype_name == "供应商")
                                            {
                                                obj_no = drSheets[j]["supcust_no"].ToString().TrimEnd();
                                                obj_name = drSheets[j]["supcust_name"].ToString().TrimEnd();
                                            }
                                            else if (protype_name == "仓库")
                                            {
                                                // For these transfer-type sheet names the credit
                                                // side uses the source branch_no and the debit side
                                                // the d_branch_no columns.
                                                if (sheetName == "机构调拨单" || sheetName == "店内调拨单"
                                                    || sheetName == "店间调拨单" || sheetName == "移仓单" || sheetName == "配送差异单"
                                                    || sheetName == "领料单" || sheetName == "现裱入库单" || sheetName == "配送单"
                                                    || sheetName == "配退单" || sheetName == "调拨差异单" || sheetName == "配退差异单")
                                                {
                                                    if (subject_direction == "贷")
                                                    {
                                                        obj_no = drSheets[j]["branch_no"].ToString().TrimEnd();
                                                        obj_name = drSheets[j]["branch_name"].ToString().TrimEnd();
                                                    }
                                                    else
                                                    {
                                                        obj_no = drSheets[j]["d_branch_no"].ToString().TrimEnd();
                                                        obj_name = drSheets[j]["d_branch_name"].ToString().TrimEnd();
                                                    }
                                                }
                                                else if (sheetName == "商品变价单" || sheetName == "成本变价单")
                                                {
                                                    // Price-change sheets take the branch from the
                                                    // mapping row built from dgv_sheet instead of the
                                                    // sheet row.
                                                    obj_no = branch_no1;
                                                    obj_name = branch_name1;
                                                }
                                                else
                                                {
                                                    obj_no = drSheets[j]["branch_no"].ToString().TrimEnd();
                                                    obj_name = drSheets[j]["branch_name"].ToString().TrimEnd();
                                                }
                                            }
                                            else if (protype_name == "类别")
                                            {
                                                obj_no = drSheets[j]["item_clsno"].ToString().TrimEnd();
                                                obj_name = drSheets[j]["item_clsname"].ToString().TrimEnd();
                                            }
                                            else if (protype_name == "部门")
                                            {
                                                // department already holds a project_id after the
                                                // replacement at the start, so it is matched against
                                                // project_id and only the name is looked up; the row
                                                // must also have the item's protype_id as
                                                // project_type.
                                                projectid = drSheets[j]["department"].ToString();
                                                DataRow[] projectRows = dt_jxc_project.Select("project_id ='" + projectid + "' AND project_type ='"
                                                    + protype_id + "' ");
                                                if (projectRows.Length == 0) continue;
                                                obj_name = projectRows[0]["jxc_name"].ToString();
                                            }
                                            else
                                            {
                                                continue;
                                            }

                                            // For the other types the project id is found by
                                            // matching both code and name within the item's type;
                                            // with no match the item is left off this line.
                                            if (protype_name != "部门")
                                            {
                                                DataRow[] projectRows = dt_jxc_project.Select("jxc_id ='" + obj_no + "' AND jxc_name ='"
                                                    + obj_name + "'AND project_type ='" + protype_id + "' ");
                                                if (projectRows.Length == 0) continue;
                                                projectid = projectRows[0]["project_id"].ToString();
                                            }
                                            // For 金蝶云星空 and 金蝶K3Cloud each type has a fixed
                                            // column: 客户 6, 供应商 4, 仓库 11, 类别 12, 部门 5. slot is
                                            // then set to 15 so the merge key scans every column
                                            // up to 15.
                                            if (MideVelParm.InterfaceType == "金蝶云星空" || MideVelParm.InterfaceType == "金蝶K3Cloud")
                                            {
                                                switch (protype_name)
                                                {
                                                    case "客户":
                                                        slot = 6;
                                                        break;
                                                    case "供应商":
                                                        slot = 4;
                                                        break;
                                                    case "仓库":
                                                        slot = 11;
                                                        break;
                                                    case "类别":
                                                        slot = 12;
                                                        break;
                                                    case "部门":
                                                        slot = 5;
                                                        break;
                                                }
                                                voucherRow["fclsname" + slot.ToString()] = protype_voucher;
                                                voucherRow["fobjid" + slot.ToString()] = projectid;
                                                voucherRow["fobjname" + slot.ToString()] = obj_name;
                                                slot = 15;
                                            }
                                            else
                                            {
                                                // Other interfaces fill columns 1, 2, 3 and onward
                                                // in the order items match; a number with no column
                                                // in dt_export is skipped but still counted.
                                                slot++;
                                                if (dt_export.Columns.Contains("fobjid" + slot.ToString()))
                                                {
                                                    voucherRow["fclsname" + slot.ToString()] = protype_voucher;
                                                    voucherRow["fobjid" + slot.ToString()] = projectid;
                                                    voucherRow["fobjname" + slot.ToString()] = obj_name;
                                                }
                                            }
                                        }
                                    }
                                    //按辅助项和顺序生成科目表中，科目对应下的辅助项列
                                    if (dt_SheetAccountValue.Rows.Count > 0)
                                    {
                                        StringBuilder strfzx = new StringBuilder();
                                        // slot is the highest slot used. The loop builds a
                                        // text such as "[class-id-name][class-id-name]" from every
                                        // filled slot, and this text is later used as the merge
                                        // key.
                                        for (int f = 1; f <= slot; f++)
                                        {
                                            // Missing or empty columns are skipped, so two lines
                                            // with the same filled items get the same key whatever
                                            // their slot order.
                                            if (dt_export.Columns.Contains("fobjid" + f.ToString()) && voucherRow["fobjid" + f.ToString()] != null &&
                                                voucherRow["fobjid" + f.ToString()].ToString() != "")
                                            {
                                                strfzx.Append("[" + voucherRow["fclsname" + f.ToString()].ToString().TrimEnd()
                                                    + "-" + voucherRow["fobjid" + f.ToString()].ToString().TrimEnd()
                                                    + "-" + voucherRow["fobjname" + f.ToString()].ToString().TrimEnd() + "]");
                                            }
                                        }
                                        voucherRow["project_type"] = strfzx.ToString();
                                    }
                                    else
                                    {
                                        voucherRow["project_type"] = "";
                                    }
                                    // The line is added before merging because the merge compares
                                    // row positions with IndexOf(voucherRow) to find an earlier
                                    // line.
                                    dt_export.Rows.Add(voucherRow);

                                    //合并
                                    if (MideVelParm.GroupBySubject.ToUpper() == "YES")
                                    {
                                        // With GroupBySubject, the first earlier line with the
                                        // same subject, the fexp of sheet name and branch, and the
                                        // same auxiliary key takes this amount and the new line is
                                        // removed; e.g. 100.00 then 50.00 leave one line of 150.
                                        string projectText = voucherRow["project_type"].ToString();
                                        for (int f = 0; f < dt_export.Rows.Count; f++)
                                        {
                                            if (dt_export.Rows[f]["facctid"].ToString() == subjectid && dt_export.Rows[f]["fexp"].ToString() == sheetName + "--" + branch_no1 && dt_export.Rows[f]["project_type"].ToString() == projectText && f < dt_export.Rows.IndexOf(voucherRow))
                                            {
                                                if (subject_direction == "借")
                                                {
                                                    dt_export.Rows[f]["fdebit"] = Km_ConverHelper.StrToDecimal(strAmount) + Km_ConverHelper.StrToDecimal(dt_export.Rows[f]["fdebit"]);
                                                }
                                                else
                                                {
                                                    dt_export.Rows[f]["fcredit"] = Km_ConverHelper.StrToDecimal(strAmount) + Km_ConverHelper.StrToDecimal(dt_export.Rows[f]["fcredit"]);
                                                }
                                                dt_export.Rows[f]["ffcyamt"] = (Km_ConverHelper.StrToDecimal(strAmount) + Km_ConverHelper.StrToDecimal(dt_export.Rows[f]["ffcyamt"])).ToString("0.00");
                                                dt_export.Rows.Remove(voucherRow);
                                                break;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        SetProgressBar2(100 * rownumber2 / dt_condition.Rows.Count);
                    }
                }
                System.Threading.Thread.Sleep(20);
                SetProgressBar(100 * SheetNo / dt_SheetSubject.Rows.Count);
            }
            #endregion
            return true;
        }

        /// <summary>
        /// 智能判定那个科目为贷方，那个科目为借方
        /// </summary>
        /// <param name="dt">未处理的科目表</param>
        /// <param name="dt2">已处理的科目表</param>
        /// <param name="subjectid">科目编码</param>
        private void SubjectDetail(DataTable dt, ref DataTable dt2, string subjectid)
        {
            // Replaces rows of dt2 by their children from dt until no row has a child, leaving the
            // leaf subjects under subjectid. A non-empty id first resets dt2 to that subject's
            // row; recursive calls pass "" to keep the current dt2. Example: 2202 with children
            // 220201 and 220202, where 220201 has child 22020101, ends as 220202 and 22020101. dt2
            // must share dt's column layout because rows are copied by ItemArray.
            DataRow[] drs;
            if (subjectid != "")
            {
                dt2.Rows.Clear();
                drs = dt.Select("subject_id = '" + subjectid + "'");
                if (drs.Length != 0)
                {
                    dt2.Rows.Add(drs[0].ItemArray);
                }
            }
            // Each pass takes a fresh snapshot of dt2, since the table changes as soon as one row
            // is expanded.
            DataRow[] drs2 = dt2.Select("1=1");
            for (int i = 0; i < drs2.Length; i++)
            {
                DataRow dr = drs2[i];
                // Each row of the pass is checked for children in turn.
                subjectid = dr["subject_id"].ToString();
                drs = dt.Select("subject_parentid = '" + subjectid + "'");
                // The first row that has children is removed and its children appended, then a new
                // pass starts and this one returns; when no row has children the loop simply ends
                // with leaves only.
                if (dr["subject_id"].ToString() == subjectid && drs.Length != 0)
                {
                    dt2.Rows.Remove(dr);
                    i--;

                    if (drs.Length != 0)
                    {
                        for (int j = 0; j < drs.Length; j++)
                        {
                            dt2.Rows.Add(drs[j].ItemArray);
                        }
                    }

                    SubjectDetail(dt, ref dt2, "");
                    return;
                }

            }
        }
        /// <summary>
        /// 根据输出接口类型，完善dgv_export每行数据（仅内部处理）：
        /// 1、凭证号相同 则凭证记录ID加1
        /// 2、赋币种RMB
        /// 3、赋汇率
        /// </summary>
        public void Set_vouch_entry()
        {
            // Walks dgv_export in order, removing zero lines and numbering the entries of each
            // voucher; fIDtemp holds the fnum of the last kept line and fentryid the next entry
            // number.
            int fIDtemp = 0; int fIDnow;
            int fentryid = 0;

            for (int i = 0; i < dgv_export.Rows.Count; i++)
            {
                #region 删除分录内的合计行
                // Rows whose flow_no is 合计 are left untouched and do not change the entry
                // numbering.
                if (dgv_export.Rows[i].Cells["flow_no"].Value.ToString() != "合计")
                {
                    #region 删除当前行，指定条件（贷方为0）
                    // A credit line whose trimmed fcredit text is exactly "0", or a debit line
                    // whose fdebit text is, is removed; i-- keeps the loop on the row that moved
                    // up.
                    if (Convert.ToString(dgv_export.Rows[i].Cells["fdc"].Value).Trim() == "C")
                    {
                        if (Convert.ToString(dgv_export.Rows[i].Cells["fcredit"].Value).Trim() == "0")//-0.00的情况下与0相等
                        {
                            dgv_export.Rows.RemoveAt(i);
                            i--; continue;
                        }
                    }
                    else //指定删除（借方方0）
                    {
                        if (Convert.ToString(dgv_export.Rows[i].Cells["fdc"].Value).Trim() == "D")
                        {
                            if (Convert.ToString(dgv_export.Rows[i].Cells["fdebit"].Value).Trim() == "0")//-0.00的情况下与0相等
                            {
                                dgv_export.Rows.RemoveAt(i);
                                i--; continue;
                            }
                        }
                    }
                    #endregion

                    // fserialno is reset only when the grid has that column, since not every
                    // interface layout includes it.
                    if (dgv_export.Columns.Contains("fserialno"))
                    {
                        dgv_export.Rows[i].Cells["fserialno"].Value = 0;
                    }

                    #region 系统参数：财务接口类型处理流程
                    // For these Kingdee K3 and KIS interface types the posting date ftransdate
                    // copies the line's fdate.
                    if (MideVelParm.InterfaceType == "金蝶K3 V9.x" || MideVelParm.InterfaceType == "金蝶K3 V10.x" ||
                        MideVelParm.InterfaceType == "金蝶K3 V9.x" ||
                        MideVelParm.InterfaceType == "金蝶K3 V12.0.0" || MideVelParm.InterfaceType == "金蝶K3 V12.1.0" ||
                        MideVelParm.InterfaceType == "金蝶KIS专业版V12.3" || MideVelParm.InterfaceType == "金蝶K3V14.2" ||
                        MideVelParm.InterfaceType == "金蝶K3 旗舰版4.2"
                        )
                    {
                        dgv_export.Rows[i].Cells["ftransdate"].Value = dgv_export.Rows[i].Cells["fdate"].Value;//记账日期=制单日期
                    }
                    // && binds tighter than ||, so this runs for 用友U8 when acexport_u8 is not
                    // v3.5, and for 用友2005 with any version; credit lines then get their date text
                    // in ftransid in place of the value built from the sheet number.
                    if (MideVelParm.InterfaceType == "用友U8" && MideVelParm.acexport_u8 != "v3.5" || MideVelParm.InterfaceType == "用友2005")
                    {
                        //贷方显示行项目日期
                        if (Convert.ToString(dgv_export.Rows[i].Cells["fdc"].Value).Trim() == "C")
                        {
                            dgv_export.Rows[i].Cells["ftransid"].Value = Convert.ToDateTime(dgv_export.Rows[i].Cells["fdate"].Value).ToString("yyyy-MM-dd");
                        }
                    }
                    //日期为空时取凭证日期
                    if (string.IsNullOrWhiteSpace(dgv_export.Rows[i].Cells["fdate"].Value.ToString()))
                    {
                        dgv_export.Rows[i].Cells["fdate"].Value = MideVelParm.VoucherDate;
                    }

                    //币种名称
                    if (MideVelParm.InterfaceType == "金蝶K3V14.2")
                    {
                        dgv_export.Rows[i].Cells["fexrttype"].Value = "1";//币种名称
                    }

                    // For 金蝶K3 V12.1.0 fixed values are written for currency type, settlement
                    // code, posted and deleted flags, cash flow and serial number.
                    if (MideVelParm.InterfaceType == "金蝶K3 V12.1.0")
                    {
                        dgv_export.Rows[i].Cells["fexrttype"].Value = "1";//币种名称
                        dgv_export.Rows[i].Cells["fsettlcode"].Value = "*";//结算号
                        dgv_export.Rows[i].Cells["fposted"].Value = 1;//是否过账
                        dgv_export.Rows[i].Cells["fdeleted"].Value = 0;//是否删除
                        dgv_export.Rows[i].Cells["fexrttype"].Value = 1;//汇率类型
                        dgv_export.Rows[i].Cells["fcashflow"].Value = 0;//是否指定现金流量
                        dgv_export.Rows[i].Cells["fserialno"].Value = 0;
                    }
                    #endregion
                    #region 4、赋凭证分录ID和汇率币种
                    //3、赋凭证分录ID:同一张凭证号ID相同，不同则加1（这里一定要舍掉小数）
                    fIDnow = Km_ConverHelper.StrToInt(dgv_export.Rows[i].Cells["fnum"].Value.ToString());
                    // Lines of one voucher must be adjacent: the entry id restarts at 0 whenever
                    // fnum differs from the previous kept line, e.g. fnum 1, 1, 2, 1 gives entries
                    // 0, 1, 0, 0.
                    if (fIDtemp != fIDnow)
                    {
                        fentryid = 0;
                        fIDtemp = fIDnow;
                    }
                    dgv_export.Rows[i].Cells["fentryid"].Value = fentryid;

                    //汇率币种
                    dgv_export.Rows[i].Cells["fcyid"].Value = "RMB";
                    dgv_export.Rows[i].Cells["fexchrate"].Value = 1;
                    dgv_export.Rows[i].Cells["fprepare"].Value = MideVelParm.gs_opername;
                    dgv_export.Rows[i].Cells["fmodule"].Value = "";
                    fentryid++;
                    #endregion
                }
                #endregion
            }
        }

        //操作：根据凭证dt，系统设置的财务连接类型、存储格式等实时生成一个文件到固定目录（./ACDATA）
        private void btn__createfile_Click(object sender, EventArgs e)
        {
            // Checks that there are rows and an interface type, picks a free file name in ACDATA
            // under the current directory, completes the rows with Set_vouch_entry and exports
            // only when Check_trans_money returns 1. A successful export runs AlreadyConvert and
            // reloads the sheet list through cbx_sheet_SelectedIndexChanged.
            if (dgv_export.Rows.Count <= 0)
            {
                if (!autotrans) MessageBox.Show("没有有效数据可以生成接口文件！", "提示信息");
                return;
            }
            MideVelParm.FileType = cbx_datatype.Text.Trim();
            // cbx_datatype chooses the file type stored in MideVelParm; an empty choice falls back
            // to .DBF.
            if (MideVelParm.FileType.Length <= 0) MideVelParm.FileType = ".DBF";
            if (MideVelParm.InterfaceType.Length <= 0)
            {
                // Unlike the empty-grid check above, this message shows even when autotrans is
                // set.
                MessageBox.Show("请先选择财务接口类型！", "提示信息");
                return;
            }
            MideVelParm.FilePath = Environment.CurrentDirectory + "\\ACDATA\\";
            // CreateDirectory creates ACDATA when it is missing and returns the existing folder
            // otherwise.
            DirectoryInfo dirinfo = Directory.CreateDirectory(MideVelParm.FilePath);
            if (!dirinfo.Exists) dirinfo.Create();
            this.lb_filetips.Visible = true;
            // The file name is a time stamp to the second; an export in the same second as an earlier
            // file gets _2, _3, ... so that it does not overwrite that file.
            MideVelParm.FileName = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            // The stamp is 15 characters long, so Substring(0, 15) strips a previous suffix before
            // the next number is added: yyyyMMdd_HHmmss, then yyyyMMdd_HHmmss_2, then _3; any
            // extension counts as taken.
            for (int n = 2; Directory.GetFiles(MideVelParm.FilePath, MideVelParm.FileName + ".*").Length > 0; n++)
                MideVelParm.FileName = MideVelParm.FileName.Substring(0, 15) + "_" + n;
            MideVelParm.VoucherDate = dateTimePicker3.Value.ToString("yyyy-MM-dd");
            // Runs before the balance check and the export so that both see rows without zero
            // lines and with entry ids, currency and dates filled.
            Set_vouch_entry();

            //检查平衡性
            if (Check_trans_money() != 1) return;

            // Export receives the grid itself; lb_filetips is hidden after the export whether it
            // succeeded or not.
            if (MideVel_Factory.finance.Export(dgv_export))
            {
                AlreadyConvert();

                cbx_sheet_SelectedIndexChanged(sender, e);
            }

            lb_filetips.Visible = false;

        }

        #endregion
    }
}
