/*
 * Builds a table of text columns in a voucher-import layout from the rows of a grid and writes it
 * out. Export sets headflag to "0" and passes GetDgvToTable's result to ExportFile. GetDgvToTable
 * creates one string column per field code, adds a first row of captions, then copies each grid
 * row and derives some fields along the way. These are a voucher-type number from the group text,
 * a line number within each run of equal voucher numbers, and today's date in three date fields.
 * It also takes a supplier code only when the first auxiliary class matches project type 02, and
 * sets fixed flag values.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace midevel.GalreBex
{
    public class YongYou_T3_Pj_New : MideVel_Class
    {
        public static string FinanceType = "用友T3(新版)*YongYou_T3_Pj_New";//定义系统、软件类型
        public static string branchno = "";//接口文件是否要查分支机构代码
        #region 用友T3导出

        public override bool Export(DataGridView dgv)
        {
            headflag = "0";
            this.ExportFile(this.GetDgvToTable(dgv));
            return true;
        }
        /// <summary>
        /// 生成表格
        /// </summary>
        /// <param name="dgv"></param>
        /// <returns>Boolean</returns>
        public override Boolean CreateGridView(ref DataGridView dgv)
        {
            base.CreateGridView(ref dgv);
            // The base result is discarded and false is returned in every case.
            return false;
        }
        /// <summary>
        /// 转换datagridview到datatable
        /// </summary>
        /// <param name="dgv"></param>
        /// <returns>DataTable</returns>
        public override DataTable GetDgvToTable(DataGridView dgv)
        {
            DataTable dt = new DataTable();
            // Field codes in arr and captions in brr are paired by position; brr needs at least as
            // many entries as arr, or the caption loop throws IndexOutOfRangeException.
            String[] arr = {"fperiod","fgroup","fnum","pzno","rowno","zddate","fattchment","fprepare","approver","jizhang","jizhang_flag","chuna","pz_flag","pz_column1","pz_column2","fexp","facctid","bizhong","fdebit","fcredit","waibi_debit","waibi_credit","huilv","qty_debit","qty_credit","settle_no","ticket_no","ticket_date","bm_no","zy_no","cust_no","sup_no","project_no","probig_no","yw_no","relative_no","lq_flag","wl_flag" ,"hx_flag", "wbpz_no", "wbpz_year", "wbpz_sys", "wbpz_ver", "wbpz_date", "wbpz_qj", "wbpz_type", "wbpz_ywno", "date","flag", "wbpz_sheet", "pz_eidt", "pz_delete", "pz_jebz", "flsz", "flkm", "flskkm", "flwl", "flbm", "flxm", "flwlbs","zdy1","zdy2","zdy3","zdy4","zdy5","zdy6","zdy7","zdy8","zdy9","zdy10","xjxm","xjjf","xjdf"};
            String[] brr = {"会计期间", "凭证类别字", "凭证类别排序号", "凭证编号", "行号", "制单日期", "附单据数", "制单人", "审核人", "记账人", "记账标志", "出纳人", "凭证标志", "凭证头自定义项1", "凭证头自定义项2", "摘要", "科目编码", "币种", "借方金额", "贷方金额", "外币借方金额", "外币贷方金额", "汇率", "数量借方", "数量贷方", "结算方式编码", "票号", "票号发生日期", "部门编码", "职员编码", "客户编码", "供应商编码", "项目编码", "项目大类编码", "业务员", "对方科目编码", "银行帐两清标志", "往来帐两清标志","是否核销", "外部凭证帐套号", "外部凭证会计年度", "外部凭证系统名称", "外部凭证系统版本号", "外部凭证制单日期", "外部凭证会计期间", "外部凭证业务类型", "外部凭证业务号", "日期", "标志", "外部凭证单据号", "凭证是否可修改", "凭证分录是否可增删", "凭证合计金额是否保值", "分录数值是否可修改", "分录科目是否可修改", "分录受控科目可用状态", "分录往来项是否可修改", "分录部门是否可修改", "分录项目是否可修改", "分录往来项是否必输","自定义字段1","自定义字段2","自定义字段3","自定义字段4","自定义字段5","自定义字段6","自定义字段7","自定义字段8","自定义字段9","自定义字段10","现金项目编号","现金借方","现金贷方"};
            DataRow ndr = dt.NewRow();
            Int32 n = 0;
            foreach (String column in arr)
            {
                dt.Columns.Add(column, typeof(string));
                ndr[column] = brr[n];
                n++;
            }
            // The caption row is added first, so it precedes every data row in the exported table.
            dt.Rows.Add(ndr);
            
            String joudate = "";
            String fattchment = "", fzbm = "", fno = "";
            Int32 iCount = 0;
            //获取客商的凭证
            String FItemClassTypeID = "";
            String stype = "";
            // Only project type 02 is looked up; if no such row exists, FItemClassTypeID stays
            // empty.
            DataRow[] row1 = MideVelDao.GetProjectTypeList(ref stype).Select("ProType_id = '02'");
            if (row1.Length > 0)
            {
                FItemClassTypeID = row1[0]["protype_voucher"].ToString().Trim();
            }

            // Taken once before the loop, so every row gets the same date in zddate, ticket_date
            // and wbpz_date.
            joudate = DateTime.Today.ToString("yyyy-MM-dd");
            // Stops one short of Rows.Count, so the grid's last row is never copied. Each cell
            // read must hold a non-null Value, since ToString is called on it directly.
            for (int i = 0; i < dgv.Rows.Count - 1; i++)
            {
                DataRow dRow = dt.NewRow();
                dRow["fperiod"] = dgv.Rows[i].Cells["fperiod"].Value.ToString();

                fzbm = dgv.Rows[i].Cells["fgroup"].Value.ToString();
                dRow["fgroup"] = fzbm;
                // Maps the group text to a type number, stored in fnum while fgroup keeps the
                // text: 记账 gives 1, 现付 or 银付 gives 2, 现收 or 银收 gives 3, and anything else gives 4.
                if (fzbm == "记账")
                {
                    fzbm = "1";
                }else if (fzbm == "现付" || fzbm == "银付")
                {
                    fzbm = "2";
                }
                else if (fzbm == "现收" || fzbm == "银收")
                {
                    fzbm = "3";
                }
                else
                {
                    fzbm = "4";
                }
                dRow["fnum"] = fzbm;

                fzbm = dgv.Rows[i].Cells["fnum"].Value.ToString();
                // rowno counts lines within a run of equal voucher numbers. The first row seeds
                // fno, and a change of number resets iCount before the increment, so numbers 7, 7,
                // 8 give rowno 1, 2, 1.
                if (string.IsNullOrWhiteSpace(fno))
                {
                    fno = fzbm;
                }
                if (fno != fzbm)
                {
                    iCount = 0;
                    fno = fzbm;
                }
                iCount++;
                dRow["pzno"] = dgv.Rows[i].Cells["fnum"].Value.ToString();
                dRow["rowno"] = iCount.ToString();
                dRow["zddate"] = joudate;
                fattchment = dgv.Rows[i].Cells["fattchment"].Value.ToString();
                // A blank attachment count is written as 0.
                if (string.IsNullOrWhiteSpace(fattchment))
                {
                    fattchment = "0";
                }
                dRow["fattchment"] = fattchment;

                dRow["fprepare"] = dgv.Rows[i].Cells["fprepare"].Value.ToString();
                dRow["jizhang_flag"] = "0";
                dRow["fexp"] = dgv.Rows[i].Cells["fexp"].Value.ToString();
                //科目代码
                dRow["facctid"] = dgv.Rows[i].Cells["facctid"].Value.ToString();

                dRow["fdebit"] = dgv.Rows[i].Cells["fdebit"].Value.ToString();
                dRow["fcredit"] = dgv.Rows[i].Cells["fcredit"].Value.ToString();
                dRow["waibi_debit"] = "0";
                dRow["waibi_credit"] = "0";
                dRow["huilv"] = "0";
                dRow["qty_debit"] = "0";
                dRow["qty_credit"] = "0";
                dRow["ticket_date"] = joudate;

                // Only the first auxiliary slot is checked, and its code is kept only when its
                // class name equals the type 02 ID.
                if (dgv.Rows[i].Cells["fclsname1"].Value.ToString() == FItemClassTypeID)
                {
                    dRow["sup_no"] = dgv.Rows[i].Cells["fobjid1"].Value.ToString();
                }
                else
                {
                    dRow["sup_no"] = "";
                }
                // relative_no repeats the row's own account code.
                dRow["relative_no"] = dgv.Rows[i].Cells["facctid"].Value.ToString();
                dRow["hx_flag"] = "0";
                dRow["wbpz_date"] = joudate;
                dRow["wbpz_sheet"] = "0";
                dRow["pz_eidt"] = "1";
                dRow["pz_delete"] = "0";
                dRow["pz_jebz"] = "0";
                dRow["flsz"] = "1";
                dRow["flkm"] = "1";
                dRow["flwl"] = "1";
                dRow["flbm"] = "1";
                dRow["flxm"] = "1";
                dRow["flwlbs"] = "0";
                dt.Rows.Add(dRow);
            }
            return dt;
        }
        #endregion

    }
}
