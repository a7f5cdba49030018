/*
 * Builds the voucher import table for this target from an already converted DataTable and passes
 * it to the inherited ExportFile. Export converts the grid with GetDgvToTable and hands the result
 * to interface_file_t3_pj, which sets the column layout, adds a caption row of Chinese headings,
 * then maps each source row. Department and supplier codes are found by comparing the three
 * fclsname columns with class labels read from the project type list through MideVelDao, so that
 * lookup must finish before the row loop.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace midevel.GalreBex
{
    /// <summary>
    /// 用友T3财务通普及版
    /// </summary>
    public class YongYou_T3_Pj : MideVel_Class
    {
        /// <summary>
        /// Two parts split by '*': a display label, then this class's name.
        /// </summary>
        public static string FinanceType = "用友T3财务通普及版*YongYou_T3_Pj";
        public static string branchno = "";

        public override bool Export(DataGridView dgv)
        {
            // Returns true even when no file is written because the source table was empty.
            interface_file_t3_pj(GetDgvToTable(dgv));
            return true;
        }
        public override bool CreateGridView(ref DataGridView dgv)
        {
            base.CreateGridView(ref dgv);
            return false;
        }

         public void interface_file_t3_pj(DataTable dt)
        {

            // Both are inherited fields and are set before CreateDT builds the table from them;
            // each columnTypes entry is a column name, a type name and a length.
            headflag = "0";
            //clo是excel文件body中要生成的列
            columnTypes = new string[,] { { "fperiod", "String", "10" }, { "fgroup", "String", "10" }, { "fnum", "String", "40" }, { "pzno", "String", "20" }, { "rowno", "String", "20" }, { "zddate", "String", "20" }, { "fattchment", "String", "20" },
            { "fprepare", "String", "20" }, { "approver", "String", "20" },{ "jizhang", "String", "20" },{ "jizhang_flag", "String", "20" },{ "chuna", "String", "20" },{ "pz_flag", "String", "20" },{ "pz_column1", "String", "40" },{ "pz_column2", "String", "40" },{ "fexp", "String", "80" },   
            { "facctid", "String", "15"}, { "bizhong", "String", "20" }, { "fdebit", "String", "20" }, { "fcredit", "String", "20" },{ "waibi_debit", "String", "20" },{ "waibi_credit", "String", "20" },{ "huilv", "String", "20" },{ "qty_debit", "String", "20" },{ "qty_credit", "String", "20" },{ "settlestyleno", "String", "20" },{ "flowno", "String", "20" },{ "flow_date", "String", "20" },{ "partno", "String","20" },{ "operno", "String", "20" },{ "custno", "String", "20" },{ "supno", "String", "20" }
            };
            // The table is created before the empty check, so an empty source still runs CreateDT,
            // then shows a message and writes nothing.
            DataTable dtt = CreateDT(MideVelParm.FileName, columnTypes);
            if (dt.Rows.Count <= 0)
            {
                MessageBox.Show("没有有效数据可以生成接口文件！", "提示信息");
                return;
            }
            // This caption row becomes the first row of the exported table, ahead of all data
            // rows.
            DataRow dr = dtt.NewRow();
            dr["fperiod"] = "会计期间";
            dr["fgroup"] = "凭证类别字";
            dr["fnum"] = "凭证类别排序号";
            dr["pzno"] = "凭证编号";
            dr["rowno"] = "行号";
            dr["zddate"] = "制单日期";
            dr["fattchment"] = "附单据数";
            dr["fprepare"] = "制单人";
            dr["approver"] = "审核人";
            dr["jizhang"] = "记账人";
            dr["jizhang_flag"] = "记账标志";
            dr["chuna"] = "出纳人";
            dr["pz_flag"] = "凭证标志";
            dr["pz_column1"] = "凭证头自定义项1";
            dr["pz_column2"] = "凭证头自定义项2";
            dr["fexp"] = "摘要";
            dr["facctid"] = "科目编码";
            dr["bizhong"] = "币种";
            dr["fdebit"] = "借方金额";
            dr["fcredit"] = "贷方金额";
            dr["waibi_debit"] = "外币借方金额";
            dr["waibi_credit"] = "外币贷方金额";
            dr["huilv"] = "汇率";
            dr["qty_debit"] = "数量借方";
            dr["qty_credit"] = "数量贷方";
            dr["settlestyleno"] = "结算方式编码";
            dr["flowno"] = "票号";
            dr["flow_date"] = "票号发生日期";
            dr["partno"] = "部门编码";
            dr["operno"] = "职员编码";
            dr["custno"] = "客户编码";
            dr["supno"] = "供应商编码";
            dtt.Rows.Add(dr);


            string prtypevalue1 = "";
            string prtypevalue2 = "";
            string prtypevalue3 = "";
            string prtypevalue4 = "";

            // prtypevalue1 is passed by ref and then overwritten when an '01' entry exists;
            // prtypevalue2 to 4 stay empty when their id has no entry.
            DataTable prtypelist = MideVelDao.GetProjectTypeList(ref prtypevalue1);
            DataRow[] dlist;
            //职工预借款
            dlist = prtypelist.Select("ProType_id = '01'");
            if (dlist.Length > 0)
            {
                // Only the first matching entry is used, and its label is trimmed so it compares
                // with the trimmed fclsname values below.
                prtypevalue1 = dlist[0]["protype_voucher"].ToString().Trim();
            }
            //供应商
            dlist = prtypelist.Select("ProType_id = '02'");
            if (dlist.Length > 0)
            {
                prtypevalue2 = dlist[0]["protype_voucher"].ToString().Trim();
            }
            //客户
            dlist = prtypelist.Select("ProType_id = '03'");
            if (dlist.Length > 0)
            {
                prtypevalue3 = dlist[0]["protype_voucher"].ToString().Trim();
            }
            //部门
            dlist = prtypelist.Select("ProType_id = '04'");
            if (dlist.Length > 0)
            {
                prtypevalue4 = dlist[0]["protype_voucher"].ToString().Trim();
            }

            // fnums is not reset at the top of each iteration. It is cleared after partno and
            // after supno are set.
            string fnums = "", strAux = "";
            string fdate = "";
            // Today's date with no time part fills both zddate and flow_date on every row.
            fdate = DateTime.Today.ToString("yyyy-MM-dd");
            foreach (DataRow dr1 in dt.Rows)
            {
                DataRow dr0 = dtt.NewRow();
                dr0["fperiod"] = dr1["fperiod"].ToString();
                dr0["fgroup"] = dr1["fgroup"].ToString();
                dr0["fnum"] = dr1["fnum"].ToString();
                // Rows.Count is read before Add and includes the caption row, so if CreateDT
                // returns an empty table the first data row gets 1, the next 2, and so on.
                dr0["rowno"] = dtt.Rows.Count;
                dr0["zddate"] = fdate;
                strAux = dr1["fattchment"].ToString();
                // A blank attachment count is written as 0.
                if (string.IsNullOrWhiteSpace(strAux))
                {
                    strAux = "0";
                }
                dr0["fattchment"] = strAux;
                dr0["fprepare"] = dr1["fprepare"].ToString();
                dr0["fexp"] = dr1["fexp"].ToString();
                dr0["facctid"] = dr1["facctid"].ToString();
                dr0["fdebit"] = dr1["fdebit"].ToString();
                dr0["fcredit"] = dr1["fcredit"].ToString();
                dr0["settlestyleno"] = "";
                dr0["flowno"] = "";
                dr0["flow_date"] = fdate;

                // dt must have fclsname1..3 and fobjid1..3. A later column overrides an earlier
                // match, and within one column the department test runs after the customer test.
                // Example: fclsname1 is the customer label with fobjid1 C01 and fclsname3 is the
                // department label with fobjid3 D02, so partno becomes D02. A label left empty
                // matches an empty fclsname.
                for (int j = 1; j <= 3; j++)
                {
                    if (dr1["fclsname" + j].ToString().Trim() == prtypevalue3)
                    {
                        fnums = dr1["fobjid" + j].ToString().Trim();
                    }
                    if (dr1["fclsname" + j].ToString().Trim() == prtypevalue4)
                    {
                        fnums = dr1["fobjid" + j].ToString().Trim();
                    }
                }
                if (fnums=="")
                {
                    fnums = "";
                }
                dr0["partno"] = fnums;
                fnums = "";
                dr0["operno"] = "";
                dr0["custno"] = "";
                // For sheet types SO, RI and PS the supplier search is skipped; fnums is still
                // empty from the reset above, so supno is blank.
                if (MideVelParm.SheetType!="SO"&& MideVelParm.SheetType != "RI"&& MideVelParm.SheetType != "PS")
                {
                    for (int j = 1; j <= 3; j++)
                    {
                        // The last of columns 1 to 3 whose class equals the supplier label
                        // supplies the code.
                        if (dr1["fclsname" + j].ToString().Trim() == prtypevalue2)
                        {
                            fnums = dr1["fobjid" + j].ToString().Trim();
                        }
                    }
                    if (fnums=="")
                    {
                        fnums = "";
                    }
                }

                dr0["supno"] = fnums;
                fnums = "";

                dtt.Rows.Add(dr0);
            }

            // Columns never assigned in this loop, such as pzno and approver, are left unset here.
            ExportFile(dtt);

            return;

        }
    }
}
