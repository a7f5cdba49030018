/*
 * Converts grid rows into an all-string table with a caption row and writes it out through the
 * base class's ExportFile. GetDgvToTable pairs field codes with captions by position and copies
 * voucher fields straight from the grid. It puts today's date into zddate and flow_date and
 * numbers rows with one running counter. Export sets headflag to "0" before building the table.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace midevel.GalreBex
{
    public class YongYou_Tong_TType : MideVel_Class
    {
        public static string FinanceType = "用友通T系列*YongYou_Tong_TType";//定义系统、软件类型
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
            // false is returned whatever the base call does.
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
            // Codes and captions pair by position, so brr needs at least as many entries as arr or
            // the caption loop throws.
            String[] arr = { "fperiod", "fgroup", "fnum", "pzno", "rowno", "zddate", "fattchment", "fprepare", "approver", "jizhang", "jizhang_flag", "chuna", "pz_flag", "pz_column1", "pz_column2", "fexp", "facctid", "bizhong", "fdebit", "fcredit", "waibi_debit", "waibi_credit", "huilv", "qty_debit", "qty_credit", "settlestyleno", "flowno", "flow_date", "partno", "operno", "custno", "supno" };
            String[] brr = { "会计期间", "凭证类别字", "凭证类别排序号", "凭证编号", "行号", "制单日期", "附单据数", "制单人", "审核人", "记账人", "记账标志", "出纳人", "凭证标志", "凭证头自定义项1", "凭证头自定义项2", "摘要", "科目编码", "币种", "借方金额", "贷方金额", "外币借方金额", "外币贷方金额", "汇率", "数量借方", "数量贷方", "结算方式编码", "票号", "票号发生日期", "部门编码", "职员编码", "客户编码", "供应商编码" };
            DataRow ndr = dt.NewRow();
            Int32 n = 0;
            foreach (String column in arr)
            {
                dt.Columns.Add(column, typeof(string));
                ndr[column] = brr[n];
                n++;
            }
            dt.Rows.Add(ndr);

            String joudate = "";
            // iCount starts at 1 and is never reset, so rowno runs 1, 2, 3 across the whole export
            // rather than per voucher.
            Int32 iCount = 1;
            String fattchment = "";

            joudate = DateTime.Today.ToString("yyyy-MM-dd");
            // The grid's last row is not read, and each cell read must hold a non-null Value
            // because ToString is called on it.
            for (int i = 0; i < dgv.Rows.Count - 1; i++)
            {
                DataRow dRow = dt.NewRow();
                dRow["fperiod"] = dgv.Rows[i].Cells["fperiod"].Value.ToString();
                dRow["fgroup"] = dgv.Rows[i].Cells["fgroup"].Value.ToString();
                // pzno is never assigned, so it stays DBNull in every data row.
                dRow["fnum"] = dgv.Rows[i].Cells["fnum"].Value.ToString();
                dRow["rowno"] = iCount;
                iCount++;
                dRow["zddate"] = joudate;
                fattchment = dgv.Rows[i].Cells["fattchment"].Value.ToString();
                // Blank attachment counts become 0.
                if (string.IsNullOrWhiteSpace(fattchment))
                {
                    fattchment = "0";
                }
                dRow["fattchment"] = fattchment;

                dRow["fprepare"] = dgv.Rows[i].Cells["fprepare"].Value.ToString();
                dRow["fexp"] = dgv.Rows[i].Cells["fexp"].Value.ToString();
                //科目代码
                dRow["facctid"] = dgv.Rows[i].Cells["facctid"].Value.ToString();

                dRow["fdebit"] = dgv.Rows[i].Cells["fdebit"].Value.ToString();
                dRow["fcredit"] = dgv.Rows[i].Cells["fcredit"].Value.ToString();
                dRow["settlestyleno"] = "";
                dRow["flowno"] = "";
                dRow["flow_date"] = joudate;
                dRow["partno"] = "";
                dRow["operno"] = "";
                dRow["custno"] = "";
                // supno takes the first slot's object code without checking its class name.
                dRow["supno"] = dgv.Rows[i].Cells["fobjid1"].Value.ToString();

                dt.Rows.Add(dRow);
            }
            return dt;
        }
        #endregion

    }
}
