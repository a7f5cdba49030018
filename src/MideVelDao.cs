/*
 * Runs every query and update the program makes against its finance and POS tables, and returns
 * each read as a DataTable that is sure to contain its listed columns. When the version setting is
 * XLS or BLD, reads go to Km_SqlHelper's web calls by numeric query code and certain code columns
 * are upper-cased; otherwise parameterized SQL runs directly. Reads pass through Result, which
 * copies Km_SqlHelper.errormsg into the caller's err and adds any missing columns, so callers can
 * bind grids without null checks. Display then rewrites chosen columns as "[code]name" for pickers
 * and grids.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace midevel
{
    /// <summary>
    /// 数据访问：XLS/BLD 版经 Web 服务（Km_SqlHelper.BaseQueryData/BaseUpdateData/DetailQueryData，
    /// SQL 取自 BSBaseIni 的 sql_env 节），其它版本直连 SQL Server（参数化 SQL）。
    /// 每次返回新的 DataTable；无数据时返回保留全部列的空表。
    /// </summary>
    public static class MideVelDao
    {
        private static bool IsWeb
        {
            // This is read on every call, so a change to MideVelParm.VsersionSet applies to the
            // next query.
            get { return MideVelParm.VsersionSet == "XLS" || MideVelParm.VsersionSet == "BLD"; }
        }

        /// <summary>
        /// 网络版写入时 GetSqlToJson 把编码转成了小写，读回时还原为大写
        /// </summary>
        private static readonly string[] UpperCodes = { "subject_about", "moneytype", "taxtype", "direction" };

        /// <summary>
        /// Builds a table with no rows whose columns are named by the trimmed comma list, each
        /// typed string by default. For example, "a, b" gives columns a and b.
        /// </summary>
        private static DataTable Empty(string columns)
        {
            DataTable dt = new DataTable();
            foreach (string c in columns.Split(','))
                dt.Columns.Add(c.Trim());
            return dt;
        }

        /// <summary>
        /// err is overwritten with whatever Km_SqlHelper.errormsg holds, even when a table came
        /// back. A null table becomes the empty table; an existing table gains string columns for
        /// any listed names it lacks, matched case-insensitively by Contains, so binding code can
        /// index every listed name.
        /// </summary>
        private static DataTable Result(DataTable dt, string columns, ref string err)
        {
            err = Km_SqlHelper.errormsg;
            if (dt == null)
                return Empty(columns);
            foreach (string c in columns.Split(','))
                if (!dt.Columns.Contains(c.Trim()))
                    dt.Columns.Add(c.Trim());
            return dt;
        }

        private static DataTable Sql(string columns, ref string err, string sql, params SqlParameter[] parms)
        {
            return Result(Km_SqlHelper.QueryData(sql, parms), columns, ref err);
        }

        private static DataTable Web(string arg, string code, string columns, ref string err)
        {
            // The service chooses its SQL by code, with arg as its parameter.
            DataTable dt = Km_SqlHelper.BaseQueryData(arg, code);
            if (dt != null)
            {
                foreach (DataColumn col in dt.Columns)
                {
                    // Only string columns named in UpperCodes, compared in lower case, are
                    // rewritten in every row, so a direction of "d" becomes "D". A DBNull in such
                    // a column becomes an empty string.
                    if (UpperCodes.Contains(col.ColumnName.ToLower()) && col.DataType == typeof(string))
                        foreach (DataRow row in dt.Rows)
                            row[col] = row[col].ToString().ToUpper();
                }
            }
            return Result(dt, columns, ref err);
        }

        /// <summary>
        /// 显示名称 "[编码]名称" 写入 target 列
        /// </summary>
        private static DataTable Display(DataTable dt, string target, string no, string name)
        {
            // Overwrites target in every row. Target may be the name column itself, as in
            // GetBranchList, because name is read before the write. For example, code "01" and
            // name " Main " give "[01]Main"; a DBNull code gives "[]".
            foreach (DataRow row in dt.Rows)
                row[target] = "[" + row[no].ToString().Trim() + "]" + row[name].ToString().Trim();
            return dt;
        }

        private static SqlParameter P(string name, object value)
        {
            // A null value is sent as an empty string, so the parameter always has a value and
            // compares against '' rather than NULL.
            return new SqlParameter(name, value ?? "");
        }

        #region 单据与科目设置
        public static DataTable GetSheetBaseConfig(string arg, string code, ref string err)
        {
            string columns;
            string sql;
            // Each code fixes both the web query code and the matching SQL. Its column list names
            // the SQL aliases, so direct and web results share one shape.
            switch (code)
            {
                case "03":
                    columns = "sheet_id,voucher_word,alltoone_code,other1";
                    sql = "select Sheet_ID as sheet_id,Voucher_Word as voucher_word,AllToOne_Code as alltoone_code,other1 from Finance_t_Sheet_BaseConfig where Sheet_ID = @arg";
                    break;
                case "04":
                    columns = "sheet_id,sequence,subject_id,direction,moneytype,taxtype";
                    sql = "select Sheet_Id as sheet_id,Sequence as sequence,Subject_Id as subject_id,Direction as direction,MoneyType as moneytype,TaxType as taxtype from Finance_t_Sheet_SubjectConfig where Sheet_Id = @arg order by Sequence";
                    break;
                case "05":
                    columns = "subject_id,subject_name,subject_about,subject_parentid,subject_level,subject_type,display_name";
                    // display_name starts as a copy of subject_id and is replaced below with
                    // "[id]name".
                    sql = "select subject_id,subject_name,subject_about,subject_parentid,subject_level,subject_type,subject_id as display_name from Finance_t_Subject where subject_id like @arg order by subject_id";
                    break;
                case "06":
                    columns = "Subject_id,is_select,pay_way,pay_name";
                    // Codes 05, 06 and 14 use like, so arg may carry % wildcards; the other
                    // parameterized codes compare exactly.
                    sql = "select Subject_ID as Subject_id,is_select,pay_way,pay_name from Finance_t_Sub_Pay where Subject_ID like @arg";
                    break;
                case "07":
                    columns = "Subject_ID,ProType_Id,Sequence,other1,other2";
                    sql = "select Subject_ID,ProType_Id,Sequence,other1,other2 from Finance_t_Sub_Pro where Subject_ID = @arg order by Sequence";
                    break;
                case "08":
                    columns = "itemcls_id,itemcls_name";
                    sql = "select ItemCls_Id as itemcls_id,ItemCls_Name as itemcls_name from Finance_t_Sub_Cls where Subject_ID = @arg";
                    break;
                case "09":
                    columns = "is_select,taxrate";
                    sql = "select is_select,TaxRate as taxrate from Finance_t_Sub_Tax where Subject_ID = @arg";
                    break;
                case "14":
                    columns = "is_select,pool_flag";
                    sql = "select is_select,pool_flag from Finance_t_Sub_Pool where Subject_ID like @arg";
                    break;
                case "15":
                    columns = "protype_id,protype_name,protype_voucher";
                    sql = "select t.ProType_Id as protype_id,t.ProType_Name as protype_name,t.protype_voucher from Finance_t_Sub_Pro p inner join Finance_t_ProjectType t on t.ProType_Id = p.ProType_Id where p.Subject_ID = @arg order by p.Sequence";
                    break;
                case "16":
                    columns = "project_type,jxc_id,jxc_name,project_id";
                    // Codes 16, 17, 29 and 37 take no parameter; the @arg passed below goes unused
                    // in their SQL.
                    sql = "select project_type,jxc_id,jxc_name,project_id from Finance_t_Project";
                    break;
                case "17":
                    columns = "project_id";
                    sql = "select project_id from Finance_t_Project where project_type = '04'";
                    break;
                case "25":
                    columns = "subject_id";
                    sql = "select subject_id from Finance_t_Subject where subject_parentid = @arg";
                    break;
                case "26":
                    columns = "sheet_id";
                    sql = "select Sheet_Id as sheet_id from Finance_t_Sheet_SubjectConfig where Subject_Id = @arg";
                    break;
                case "27":
                    columns = "is_select,branch_no";
                    sql = "select is_select,Branch_NO as branch_no from Finance_t_Sub_Branch where Subject_ID = @arg and Branch_Type = 'stock'";
                    break;
                case "29":
                    columns = "jxc_id,project_id";
                    sql = "select jxc_id,project_id from Finance_t_Project where project_type = '05'";
                    break;
                case "30":
                    columns = "is_select,bank_no,money_no";
                    // The same Branch_NO is returned twice, as bank_no and as money_no, so both
                    // columns hold the code whatever the branch type.
                    sql = "select is_select,Branch_NO as bank_no,Branch_NO as money_no from Finance_t_Sub_Branch where Subject_ID = @arg and Branch_Type in ('bank','money')";
                    break;
                case "34":
                    columns = "subject_level,subject_type";
                    sql = "select subject_level,subject_type from Finance_t_Subject where subject_id = @arg";
                    break;
                case "35":
                    columns = "is_select,SupCust_no";
                    sql = "select is_select,SupCust_no from Finance_t_Sub_SupCust where Subject_ID = @arg";
                    break;
                case "37":
                    columns = "voucher_word,Project_Word,word_name,sequence,other1";
                    sql = "select voucher_word,Project_Word,word_name,sequence,other1 from Finance_t_VoucherWord order by sequence";
                    break;
                default:
                    // An unknown code returns a one-column empty table and makes no web or SQL
                    // call.
                    err = "未知的查询类别" + code;
                    return Empty("id");
            }
            // In web mode the switch only validates the code; the SQL text is used only in direct
            // mode.
            DataTable dt = IsWeb ? Web(arg, code, columns, ref err) : Sql(columns, ref err, sql, P("@arg", arg));
            // Only code 05 gets the display rewrite, and it is applied in both modes.
            return code == "05" ? Display(dt, "display_name", "subject_id", "subject_name") : dt;
        }

        public static DataTable GetSheetTypeList(ref string err)
        {
            const string columns = "Sheet_id,description";
            // List queries with no filter send "%" as the web argument.
            if (IsWeb) return Web("%", "40", columns, ref err);
            return Sql(columns, ref err, "select Sheet_id,description from Finance_t_SheetType order by sequence");
        }

        public static DataTable GetSheetMasterConfig(string sheetId, ref string err)
        {
            const string columns = "Sheet_ID,Voucher_Word,other1";
            if (IsWeb) return Web(sheetId, "41", columns, ref err);
            return Sql(columns, ref err, "select Sheet_ID,Voucher_Word,other1 from Finance_t_Sheet_BaseConfig where Sheet_ID = @id", P("@id", sheetId));
        }

        public static DataTable GetSheetDetailConfig(string sheetId, ref string err)
        {
            const string columns = "flow_id,sheet_id,sequence,subject_id,direction,moneyType,taxtype,other1,other2";
            // moneyType here has a capital T, unlike code 04, yet Web still upper-cases it because
            // it lowercases names before the UpperCodes check.
            if (IsWeb) return Web(sheetId, "42", columns, ref err);
            return Sql(columns, ref err, "select flow_id,Sheet_Id as sheet_id,Sequence as sequence,Subject_Id as subject_id,Direction as direction,MoneyType as moneyType,TaxType as taxtype,other1,other2 from Finance_t_Sheet_SubjectConfig where Sheet_Id = @id order by Sequence", P("@id", sheetId));
        }
        #endregion

        #region 核算项目
        public static DataTable GetProjectTypeList(ref string err)
        {
            const string columns = "ProType_Id,ProType_Name,protype_voucher";
            if (IsWeb) return Web("%", "43", columns, ref err);
            return Sql(columns, ref err, "select ProType_Id,ProType_Name,protype_voucher from Finance_t_ProjectType order by ProType_Id");
        }

        public static DataTable GetProjectListByType(ref string err)
        {
            const string columns = "ID,jxc_id,jxc_name,project_type,project_id,other1,other2";
            if (IsWeb) return Web("%", "44", columns, ref err);
            return Sql(columns, ref err, "select ID,jxc_id,jxc_name,project_type,project_id,other1,other2 from Finance_t_Project order by project_type,jxc_id");
        }

        /// <summary>
        /// 进销存档案：01 客户 02 供应商 03 仓库 04 部门 05 类别
        /// </summary>
        public static DataTable GetAllProjectList(ref string err)
        {
            const string columns = "jxc_id,jxc_name,project_type,other1,other2";
            if (IsWeb) return Web("%", "45", columns, ref err);
            // Five POS master lists are unioned without ordering, with supcust_flag splitting
            // pos_supcust into the 01 and 02 sets. Here other1 and other2 are always empty.
            return Sql(columns, ref err,
                "select supcust_no as jxc_id,supcust_name as jxc_name,'01' as project_type,'' as other1,'' as other2 from pos_supcust where supcust_flag = 'C'"
                + " union all select supcust_no,supcust_name,'02','','' from pos_supcust where supcust_flag = 'S'"
                + " union all select branch_no,branch_name,'03','','' from pos_branch"
                + " union all select dept_no,dept_name,'04','','' from pos_department"
                + " union all select item_clsno,item_clsname,'05','','' from pos_item_cls");
        }

        public static DataTable GetBranchList(ref string err)
        {
            const string columns = "jxc_id,jxc_name";
            DataTable dt = IsWeb ? Web("%", "46", columns, ref err)
                : Sql(columns, ref err, "select branch_no as jxc_id,branch_name as jxc_name from pos_branch order by branch_no");
            // 门店选择框显示 "[编码]名称"，主窗口从中取出编码和名称
            return Display(dt, "jxc_name", "jxc_id", "jxc_name");
        }

        public static DataTable GetItemClasslList(ref string err)
        {
            const string columns = "item_clsno,item_clsname,display_name,is_select";
            // is_select is the constant '0', so every class starts unselected.
            DataTable dt = IsWeb ? Web("%", "47", columns, ref err)
                : Sql(columns, ref err, "select item_clsno,item_clsname,item_clsno as display_name,'0' as is_select from pos_item_cls order by item_clsno");
            return Display(dt, "display_name", "item_clsno", "item_clsname");
        }

        public static DataTable GetBasePayList(ref string err)
        {
            const string columns = "pay_way,pay_name,is_select";
            if (IsWeb) return Web("%", "48", columns, ref err);
            return Sql(columns, ref err, "select pay_way,pay_name,'0' as is_select from pos_payway order by pay_way");
        }

        public static DataTable GetBankUserList(ref string err)
        {
            const string columns = "bank_no,bank_name";
            if (IsWeb) return Web("%", "49", columns, ref err);
            return Sql(columns, ref err, "select bank_no,bank_name from pos_bank order by bank_no");
        }

        public static DataTable GetMoneyProjectList(ref string err)
        {
            const string columns = "money_no,money_name";
            if (IsWeb) return Web("%", "50", columns, ref err);
            return Sql(columns, ref err, "select money_no,money_name from pos_money order by money_no");
        }
        #endregion

        #region 会计科目
        public static DataTable GetSubProjectList(string subjectId, ref string err)
        {
            const string columns = "subject_id,subject_name,subject_type,subject_level,subject_parentid,subject_About,other1,other2,newrow";
            if (IsWeb) return Web(subjectId, "51", columns, ref err);
            // newrow is '0' for rows loaded here. subject_About still counts for upper-casing in
            // web mode because the name is compared in lower case.
            return Sql(columns, ref err, "select subject_id,subject_name,subject_type,subject_level,subject_parentid,subject_about as subject_About,other1,other2,'0' as newrow from Finance_t_Subject where subject_id like @id order by subject_id", P("@id", subjectId));
        }

        /// <summary>
        /// 科目树：0 级为科目类别，其下为科目
        /// </summary>
        public static DataTable GetSubProjectTreeList()
        {
            // There is no err parameter, so any error message is dropped and the caller sees only
            // an empty table.
            string err = "";
            const string columns = "Subject_Level,Subject_ParentID,Subject_Type,Subject_ID,Subject_Name";
            if (IsWeb) return Web("%", "52", columns, ref err);
            // order by 1,4 sorts by level and then id, so all level-0 subject-type rows, with an
            // empty parent, come before the subjects.
            return Sql(columns, ref err,
                "select 0 as Subject_Level,'' as Subject_ParentID,SubType_ID as Subject_Type,SubType_ID as Subject_ID,SubType_Name as Subject_Name from Finance_t_SubjectType"
                + " union all select subject_level,subject_parentid,subject_type,subject_id,subject_name from Finance_t_Subject order by 1,4");
        }

        public static DataTable GetSubProjectTypeList(ref string err)
        {
            const string columns = "SubType_ID,SubType_Name";
            if (IsWeb) return Web("%", "53", columns, ref err);
            return Sql(columns, ref err, "select SubType_ID,SubType_Name from Finance_t_SubjectType order by SubType_ID");
        }

        /// <summary>
        /// 科目关联的候选：POS 单据行和销售中出现的税率（经营方式、门店、往来单位同理），
        /// is_select 取该科目已存的行，没有时为 '0'；列序即表格按位置读取的顺序
        /// </summary>
        public static DataTable GetSubTaxList(string subId, ref string err)
        {
            const string columns = "ID,is_select,Subject_ID,TaxRate,other1,other2";
            if (IsWeb) return Web(subId, "54", columns, ref err);
            // The derived table r unions four rate columns, so each distinct rate appears once.
            // The left join keeps rates with no saved row, giving ID 0, is_select '0' and empty
            // others, and @id fills Subject_ID. The saved TaxRate is cast to decimal(6,4) before
            // it is compared with r.TaxRate.
            return Sql(columns, ref err, "select coalesce(s.ID,0) as ID,coalesce(s.is_select,'0') as is_select,@id as Subject_ID,r.TaxRate,coalesce(s.other1,'') as other1,coalesce(s.other2,'') as other2"
                + " from (select in_tax_rate as TaxRate from pos_sheet_detail union select sale_tax_rate from pos_sheet_detail union select item_pmrate from pos_sale union select item_smrate from pos_sale) r"
                + " left join Finance_t_Sub_Tax s on s.Subject_ID = @id and cast(s.TaxRate as decimal(6,4)) = r.TaxRate order by r.TaxRate", P("@id", subId));
        }

        public static DataTable GetSubPoolList(string subId, ref string err)
        {
            const string columns = "ID,is_select,Subject_ID,pool_flag,other1,other2";
            if (IsWeb) return Web(subId, "55", columns, ref err);
            // Pool flags follow the same pattern. A NULL pool_flag in r never matches a saved row,
            // because = does not match NULL.
            return Sql(columns, ref err, "select coalesce(s.ID,0) as ID,coalesce(s.is_select,'0') as is_select,@id as Subject_ID,r.pool_flag,coalesce(s.other1,'') as other1,coalesce(s.other2,'') as other2"
                + " from (select pool_flag from pos_sheet_detail union select pool_flag from pos_sale) r"
                + " left join Finance_t_Sub_Pool s on s.Subject_ID = @id and s.pool_flag = r.pool_flag order by r.pool_flag", P("@id", subId));
        }

        public static DataTable GetSubPayList(string subId, ref string err)
        {
            const string columns = "ID,is_select,Subject_ID,pay_way,pay_name,other1,other2";
            if (IsWeb) return Web(subId, "56", columns, ref err);
            // Only rows already saved for the subject come back here, unlike the tax, pool, stock
            // and supplier lists.
            return Sql(columns, ref err, "select ID,is_select,Subject_ID,pay_way,pay_name,other1,other2 from Finance_t_Sub_Pay where Subject_ID = @id order by pay_way", P("@id", subId));
        }

        public static DataTable GetSubStockList(string subId, ref string err)
        {
            const string columns = "ID,is_select,Subject_ID,Branch_NO,Branch_Name,display_name,other1";
            // Every POS branch is listed. The join also requires Branch_Type 'stock', so bank or
            // money rows for the same branch are not picked up.
            DataTable dt = IsWeb ? Web(subId, "57", columns, ref err)
                : Sql(columns, ref err, "select coalesce(s.ID,0) as ID,coalesce(s.is_select,'0') as is_select,@id as Subject_ID,b.branch_no as Branch_NO,b.branch_name as Branch_Name,b.branch_name as display_name,coalesce(s.other1,'') as other1"
                    + " from pos_branch b left join Finance_t_Sub_Branch s on s.Subject_ID = @id and s.Branch_Type = 'stock' and s.Branch_NO = b.branch_no order by b.branch_no", P("@id", subId));
            // display_name becomes "[Branch_NO]Branch_Name".
            return Display(dt, "display_name", "Branch_NO", "Branch_Name");
        }

        public static DataTable GetSubSupList(string subId, ref string err)
        {
            const string columns = "ID,is_select,Subject_ID,SupCust_no,SupCust_Name,display_name,other1";
            DataTable dt = IsWeb ? Web(subId, "58", columns, ref err)
                : Sql(columns, ref err, "select coalesce(s.ID,0) as ID,coalesce(s.is_select,'0') as is_select,@id as Subject_ID,p.supcust_no as SupCust_no,p.supcust_name as SupCust_Name,p.supcust_name as display_name,coalesce(s.other1,'') as other1"
                    + " from pos_supcust p left join Finance_t_Sub_SupCust s on s.Subject_ID = @id and s.SupCust_no = p.supcust_no order by p.supcust_no", P("@id", subId));
            // display_name becomes "[SupCust_no]SupCust_Name".
            return Display(dt, "display_name", "SupCust_no", "SupCust_Name");
        }

        public static DataTable GetSubClsList(string subId, ref string err)
        {
            const string columns = "ID,ItemCls_Id,Subject_ID,ItemCls_Name,other1";
            if (IsWeb) return Web(subId, "59", columns, ref err);
            return Sql(columns, ref err, "select ID,ItemCls_Id,Subject_ID,ItemCls_Name,other1 from Finance_t_Sub_Cls where Subject_ID = @id order by ItemCls_Id", P("@id", subId));
        }

        /// <summary>
        /// 删除已不再关联商品类别（subject_about 不是 I）的科目的类别关联
        /// </summary>
        public static void ClearMoreSubjectAbout(ref string err)
        {
            // This goes through Updata, so web mode sends the statement as an update batch. The
            // boolean result is ignored and only err reports a failure.
            Updata("delete from Finance_t_Sub_Cls where Subject_ID not in (select subject_id from Finance_t_Subject where subject_about = 'I');", ref err);
        }
        #endregion

        #region 单据
        /// <summary>
        /// mode M：未转凭证的单据列表；D：单据明细（err 传入 "branch" 时返回单据的仓库）；
        /// S：未转凭证的商品销售明细；G：收银付款汇总。supcust 非空时 M 只列该供应商/客户的单据
        /// </summary>
        public static DataTable GetSheetList(string mode, string branch, string sheetType, string sheetNo, string dateFrom, string dateTo, ref string err, string supcust = "")
        {
            // err is also an input flag: "branch" switches to the branch lookup for one sheet, and
            // err is then overwritten with the outcome.
            bool branchOnly = err == "branch";
            if (IsWeb)
            {
                // Web mode sends "B" in place of mode for the branch lookup and trims only the
                // dates.
                DataTable web = Km_SqlHelper.DetailQueryData(branchOnly ? "B" : mode, branch, sheetType, sheetNo, dateFrom.Trim(), dateTo.Trim());
                // errormsg is read before the supplier filter. That filter loops over a Select()
                // snapshot, so rows can be removed mid-loop, and it compares the trimmed code
                // without regard to case.
                err = Km_SqlHelper.errormsg;
                // 服务不接受供应商参数：返回了 supcust_no 时在此过滤
                if (mode == "M" && supcust != "" && web != null && web.Columns.Contains("supcust_no"))
                    foreach (DataRow row in web.Select())
                        if (!string.Equals(row["supcust_no"].ToString().Trim(), supcust, StringComparison.OrdinalIgnoreCase))
                            web.Rows.Remove(row);
                // Columns are chosen by the same rule as in direct mode.
                return Result(web, SheetListColumns(mode, branchOnly), ref err);
            }
            string from = dateFrom.Trim();
            // The upper bound is made exclusive by adding one day: a dateTo of day D becomes D+1
            // as yyyy-MM-dd, so oper_date < @to keeps every time on day D. Text that does not
            // parse as a date makes Convert.ToDateTime throw.
            string to = dateTo.Trim() == "" ? "" : Convert.ToDateTime(dateTo.Trim()).AddDays(1).ToString("yyyy-MM-dd");
            // Branch codes are placed into the SQL text rather than passed as parameters;
            // BranchFilter doubles single quotes.
            string branchSql = BranchFilter(branch, "m.branch_no");
            // One parameter array serves every case, and each statement ignores the parameters it
            // does not use.
            SqlParameter[] parms = { P("@type", sheetType), P("@no", sheetNo), P("@from", from), P("@to", to), P("@supcust", supcust) };
            string columns = SheetListColumns(mode, branchOnly);
            DataTable dt;
            // branchOnly overrides mode, so case B runs whatever mode was passed.
            switch (branchOnly ? "B" : mode)
            {
                case "M":
                    // check_mk '0' gives each row an unticked selection flag. Sheets already in
                    // Finance_t_Voucher are left out, and an empty @supcust turns off the supplier
                    // condition.
                    dt = Sql(columns, ref err,
                        "select '0' as check_mk,m.sheet_no,m.oper_date,m.branch_no,b.branch_name,m.sheet_amount from pos_sheet_master m left join pos_branch b on b.branch_no = m.branch_no"
                        + " where m.sheet_type = @type and m.oper_date >= @from and m.oper_date < @to" + branchSql + " and (@supcust = '' or m.supcust_no = @supcust)"
                        + " and not exists (select 1 from Finance_t_Voucher v where v.sheet_no = m.sheet_no) order by m.sheet_no", parms);
                    break;
                case "B":
                    dt = Sql(columns, ref err,
                        "select m.branch_no,b.branch_name,m.sheet_no from pos_sheet_master m left join pos_branch b on b.branch_no = m.branch_no where m.sheet_no = @no", parms);
                    break;
                case "D":
                    dt = Sql(columns, ref err,
                        "select '1' as vaildata,m.sheet_no as sheetno,d.item_no,m.oper_date,d.item_clsno,c.item_clsname,m.department,m.supcust_no,s.supcust_name,"
                        + "m.branch_no,b.branch_name,m.d_branch_no,db.branch_name as d_branch_name,d.tax_cost,d.tax_amount,d.cost_amount,d.sheet_amount,"
                        + "d.in_tax_rate,d.sale_tax_rate,d.pool_flag,m.pay_way,m.bank_no,m.money_no"
                        + " from pos_sheet_master m inner join pos_sheet_detail d on d.sheet_no = m.sheet_no"
                        + " left join pos_item_cls c on c.item_clsno = d.item_clsno left join pos_supcust s on s.supcust_no = m.supcust_no"
                        + " left join pos_branch b on b.branch_no = m.branch_no left join pos_branch db on db.branch_no = m.d_branch_no"
                        + " where m.sheet_no = @no order by d.item_no", parms);
                    // After the query, rate columns become percentage text in a new table.
                    dt = FormatRates(dt, "in_tax_rate", "sale_tax_rate");
                    break;
                case "S":
                    // A branch's sales for one day count as converted once Finance_t_Voucher holds
                    // sheet_no 'PS' plus the branch plus the date without dashes. For example,
                    // branch 001 on day YYYY-MM-DD gives PS001YYYYMMDD.
                    dt = Sql(columns, ref err,
                        "select substring(s.oper_date,1,10) as sheet_date,s.oper_date as oper_date_s,s.branch_no as branch_no_s,b.branch_name as branch_name_s,s.item_no as item_no_s,"
                        + "s.item_clsno as item_clsno_s,c.item_clsname as item_clsname_s,s.department as department_s,s.supcust_no as sup_no_s,p.supcust_name as sup_name_s,"
                        + "s.sale_amt as sale_amt_s,s.sale_cost as sale_cost_s,s.tax_sale as tax_sale_s,s.tax_cost as tax_cost_s,s.item_pmrate as item_pmrate_s,"
                        + "s.item_smrate as item_smrate_s,s.pool_flag as pool_flag_s,s.bank_no as bank_no_s,s.money_no as money_no_s"
                        + " from pos_sale s left join pos_branch b on b.branch_no = s.branch_no left join pos_item_cls c on c.item_clsno = s.item_clsno"
                        + " left join pos_supcust p on p.supcust_no = s.supcust_no"
                        + " where s.oper_date >= @from and s.oper_date < @to" + BranchFilter(branch, "s.branch_no")
                        + " and not exists (select 1 from Finance_t_Voucher v where v.sheet_no = concat('PS', s.branch_no, replace(substring(s.oper_date,1,10),'-','')))"
                        + " order by s.oper_date,s.branch_no,s.item_no", parms);
                    dt = FormatRates(dt, "item_pmrate_s", "item_smrate_s");
                    break;
                case "G":
                    // Payments are summed per pay way, day and branch, and order by 2,4,1 sorts by
                    // day, branch and then pay way.
                    dt = Sql(columns, ref err,
                        "select p.pay_way,substring(p.oper_date,1,10) as oper_date,sum(p.pay_amount) as pay_amount,p.branch_no from pos_payflow p"
                        + " where p.oper_date >= @from and p.oper_date < @to" + BranchFilter(branch, "p.branch_no")
                        + " group by p.pay_way,substring(p.oper_date,1,10),p.branch_no order by 2,4,1", parms);
                    break;
                default:
                    // An unknown mode gets an empty table with the detail columns, because
                    // SheetListColumns falls back to that list.
                    err = "未知的查询方式" + mode;
                    return Empty(columns);
            }
            return dt;
        }

        private static string SheetListColumns(string mode, bool branchOnly)
        {
            // branchOnly is checked first, so mode is ignored for the branch lookup. Any mode
            // other than M, S and G, D included, gets the detail column list.
            if (branchOnly) return "branch_no,branch_name,sheet_no";
            switch (mode)
            {
                case "M": return "check_mk,sheet_no,oper_date,branch_no,branch_name,sheet_amount";
                case "S": return "sheet_date,oper_date_s,branch_no_s,branch_name_s,item_no_s,item_clsno_s,item_clsname_s,department_s,sup_no_s,sup_name_s,sale_amt_s,sale_cost_s,tax_sale_s,tax_cost_s,item_pmrate_s,item_smrate_s,pool_flag_s,bank_no_s,money_no_s";
                case "G": return "pay_way,oper_date,pay_amount,branch_no";
                default: return "vaildata,sheetno,item_no,oper_date,item_clsno,item_clsname,department,supcust_no,supcust_name,branch_no,branch_name,d_branch_no,d_branch_name,tax_cost,tax_amount,cost_amount,sheet_amount,in_tax_rate,sale_tax_rate,pool_flag,pay_way,bank_no,money_no";
            }
        }

        /// <summary>
        /// branch 为 "%" 或空时不过滤，否则是逗号分隔的门店编码（只含编码字符）
        /// </summary>
        private static string BranchFilter(string branch, string column)
        {
            // "*" also means all branches.
            if (string.IsNullOrEmpty(branch) || branch == "%" || branch == "*")
                return "";
            // Each code is trimmed, single quotes are doubled and empty entries are dropped. For
            // example, " 01, ,02" gives " and col in ('01','02')", and a list of commas alone adds
            // no filter.
            string[] nos = branch.Split(',').Select(b => b.Trim().Replace("'", "''")).Where(b => b != "").ToArray();
            return nos.Length == 0 ? "" : " and " + column + " in ('" + string.Join("','", nos) + "')";
        }

        /// <summary>
        /// 税率（0.13）显示为 "13.00%"，与科目税率过滤条件一致
        /// </summary>
        private static DataTable FormatRates(DataTable dt, params string[] columns)
        {
            // Clone copies only the schema. The rate columns are retyped to string while the copy
            // has no rows, because DataType cannot change once data exists.
            DataTable copy = dt.Clone();
            foreach (string c in columns) copy.Columns[c].DataType = typeof(string);
            foreach (DataRow row in dt.Rows)
            {
                DataRow nr = copy.NewRow();
                foreach (DataColumn col in dt.Columns)
                    nr[col.ColumnName] = columns.Contains(col.ColumnName) ? (object)Km_ConverHelper.StrToDecimal(row[col]).ToString("0.00%") : row[col];
                copy.Rows.Add(nr);
            }
            return copy;
        }
        #endregion

        #region 更新
        /// <summary>
        /// 执行一批以分号分隔的语句
        /// </summary>
        public static bool Updata(string batch, ref string err)
        {
            // Web mode treats an empty returned string as success; direct mode uses the boolean
            // and then reads errormsg.
            if (IsWeb)
            {
                err = Km_SqlHelper.BaseUpdateData(batch);
                return err == "";
            }
            bool ok = Km_SqlHelper.UpdateData(batch);
            err = Km_SqlHelper.errormsg;
            return ok;
        }

        /// <summary>
        /// 定时转凭证的连接登记：connetinfo 检查是否已有其它程序登记，addconnet 登记本机，delconnet 删除
        /// </summary>
        public static bool GetConnectInfo(string type, ref string msg)
        {
            // Every operation is keyed on this machine's name.
            SqlParameter host = P("@host", Environment.MachineName);
            DataTable dt;
            switch (type)
            {
                case "connetinfo":
                    // A null table means the query failed. Any row means another host is
                    // registered, and only the first such host is named in the message.
                    dt = Km_SqlHelper.SqlQuery_long(type, "select host_name from Finance_t_Connect where host_name <> @host", host);
                    if (dt == null)
                    {
                        msg = Km_SqlHelper.errormsg;
                        return false;
                    }
                    if (dt.Rows.Count > 0)
                    {
                        msg = "已有其它电脑[" + dt.Rows[0]["host_name"].ToString().Trim() + "]在执行定时转凭证，不能重复启动！";
                        return false;
                    }
                    msg = "";
                    return true;
                case "addconnet":
                    // The delete before the insert keeps a single row for this host, and the
                    // trailing select makes the batch return a table. login_time is stored as
                    // local-time text.
                    dt = Km_SqlHelper.SqlQuery_long(type, "delete from Finance_t_Connect where host_name = @host; insert into Finance_t_Connect(host_name,login_time) values(@host,@time); select host_name from Finance_t_Connect where host_name = @host", host, P("@time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                    break;
                case "delconnet":
                    dt = Km_SqlHelper.SqlQuery_long(type, "delete from Finance_t_Connect where host_name = @host; select host_name from Finance_t_Connect where host_name = @host", host);
                    break;
                default:
                    msg = "未知的连接操作" + type;
                    return false;
            }
            // For add and delete the result is true whenever a table came back, and msg is
            // whatever errormsg holds.
            msg = Km_SqlHelper.errormsg;
            return dt != null;
        }

        /// <summary>
        /// 用友V8 直接写入财务库 GL_accvouch，每条凭证分录一行；成功返回空串
        /// </summary>
        public static string UpadteToDatabase(DataTable dt)
        {
            // line numbers the entries within a voucher. It restarts at 1 whenever the fgroup|fnum
            // key changes from the previous row, so one voucher's rows must be consecutive: keys
            // A|1, A|1, A|2 get 1, 2, 1.
            int line = 0;
            string lastVoucher = "";
            foreach (DataRow row in dt.Rows)
            {
                string voucher = row["fgroup"] + "|" + row["fnum"];
                line = voucher == lastVoucher ? line + 1 : 1;
                lastVoucher = voucher;
                // Numeric fields go through the lenient converters, so a blank or non-numeric
                // period, voucher number, attachment count or amount is written as 0.
                bool ok = Km_SqlHelper.UpdateData_Other(
                    "insert into GL_accvouch(iperiod,csign,ino_id,inid,dbill_date,idoc,cbill,cdigest,ccode,md,mc) values(@iperiod,@csign,@ino_id,@inid,@dbill_date,@idoc,@cbill,@cdigest,@ccode,@md,@mc)",
                    P("@iperiod", Km_ConverHelper.StrToInt(row["fperiod"])), P("@csign", row["fgroup"].ToString()), P("@ino_id", Km_ConverHelper.StrToInt(row["fnum"])),
                    P("@inid", line), P("@dbill_date", row["fdate"].ToString()), P("@idoc", Km_ConverHelper.StrToInt(row["fattchment"])),
                    P("@cbill", row["fprepare"].ToString()), P("@cdigest", row["fexp"].ToString()), P("@ccode", row["facctid"].ToString()),
                    P("@md", Km_ConverHelper.StrToDecimal(row["fdebit"])), P("@mc", Km_ConverHelper.StrToDecimal(row["fcredit"])));
                // Stops at the first failed row and returns its error text, or a fixed message
                // when errormsg is empty; rows before it have already been sent.
                if (!ok)
                    return Km_SqlHelper.errormsg == "" ? "写入财务数据库失败！" : Km_SqlHelper.errormsg;
            }
            return "";
        }
        #endregion
    }
}
