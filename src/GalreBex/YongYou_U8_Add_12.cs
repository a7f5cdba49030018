/*
 * Builds an in-memory voucher table and hands it to the inherited ExportFile instead of writing
 * text itself. Interface_File_u8_add_12 sets the inherited headflag, xlstablename and columnTypes
 * fields and creates the table with CreateDT. For non-DBF files it adds a caption row, then maps
 * each grid row to one voucher row. Up to three class/object pairs are routed into the customer,
 * supplier, department or project columns by category name. Once ExportFile returns, the last
 * voucher number seen is saved to MideVel.ini; an empty grid only produces a message.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Linq;

namespace midevel.GalreBex
{
    public class YongYou_U8_Add_12 : MideVel_Class
    {
        /// <summary>
        /// Display label and class name joined by '*'.
        /// </summary>
        public static string FinanceType = "用友U8+V12.0*YongYou_U8_Add_12";

        /// <summary>
        /// Returns true even when no file results; for example, an empty grid only shows a message
        /// and still returns true.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            Interface_File_u8_add_12(GetDgvToTable(dgv));
            return true;
        }

        /// <summary>
        /// 生成用友U8+12.0的接口文件
        /// </summary>
        /// <param name="dt"></param>
        public void Interface_File_u8_add_12(DataTable dt)
        {
            // The caption row is added as a data row below, so those files are written without a
            // header; a DBF file takes the column names as its field names.
            headflag = MideVelParm.FileType == ".DBF" ? "1" : "0";//0-文件不带表头,1-文件带表头
            // The sheet name and the column list are set on inherited fields before export. Every
            // column is declared as String, mostly of length 20, with wider ones for the account
            // (40), note (30) and the summary, project and cash-flow project (60).
            xlstablename = "Sheet1";
            //字段名称,数据类型,长度
            columnTypes = new string[,] { { "fid", "String", "20" }, 
            { "fyear", "String", "20" }, 
            { "fperiod", "String", "20" }, 
            { "fdate", "String", "20" }, 
            { "fgroup", "String", "20" }, 
            { "fnum", "String", "20" }, 
            { "fprepare", "String", "20" }, 
            { "fattchment", "String", "20" }, 
            { "fother1", "String", "20" }, 
            { "fother2", "String", "20" }, 
            { "facctid", "String", "40" }, 
            { "fexp", "String", "60" }, 
            { "fpool_flag", "String", "20" }, 
            { "fnote", "String", "30" }, 
            { "fnote_date", "String", "20" }, 
            { "fcyid", "String", "20" }, 
            { "frate", "String", "20" }, 
            { "fprice", "String", "20" }, 
            { "fdebit_qty", "String", "20" }, 
            { "fcredit_qty", "String", "20" }, 
            { "fdebit_currency", "String", "20" }, 
            { "fcredit_currency", "String", "20" }, 
            { "fdebit", "String", "20" }, 
            { "fcredit", "String", "20" }, 
            { "fbranch", "String", "20" }, 
            { "fstaff", "String", "20" }, 
            { "fcust", "String", "20" }, 
            { "fsup", "String", "20" }, 
            { "fproject_type", "String", "20" }, 
            { "fproject", "String", "60" }, 
            { "forder_man", "String", "20" }, 
            { "fcolumn1", "String", "20" }, 
            { "fcolumn2", "String", "20" }, 
            { "fcolumn3", "String", "20" }, 
            { "fcolumn4", "String", "20" }, 
            { "fcolumn5", "String", "20" }, 
            { "fcolumn6", "String", "20" }, 
            { "fcolumn7", "String", "20" }, 
            { "fcolumn8", "String", "20" }, 
            { "fcolumn9", "String", "20" }, 
            { "fcolumn10", "String", "20" }, 
            { "fcolumn11", "String", "20" }, 
            { "fcolumn12", "String", "20" }, 
            { "fcolumn13", "String", "20" }, 
            { "fcolumn14", "String", "20" }, 
            { "fcolumn15", "String", "20" }, 
            { "fcolumn16", "String", "20" }, 
            { "fcash_project", "String", "60" }, 
            { "fcash_debit", "String", "20" }, 
            { "fcash_credit", "String", "20" } };

            //创建凭证文件表结构
            DataTable dtFile = CreateDT(MideVelParm.FileName, columnTypes);
            // An empty grid skips everything below, including the ini update, and ends with the
            // message in the else branch.
            if (dt.Rows.Count > 0)
            {
                // Starts from zero rows so the caption row, when added, is the table's first row.
                dtFile.Rows.Clear();
                // Each caption is stored under the column it labels, so the caption row lines up
                // with the data rows beneath it.
                if (MideVelParm.FileType != ".DBF")
                {
                    DataRow drr = dtFile.NewRow();
                    drr["fid"] = "凭证ID";
                    drr["fyear"] = "会计年";
                    drr["fperiod"] = "会计期间";
                    drr["fdate"] = "制单日期";
                    drr["fgroup"] = "凭证类别";
                    drr["fnum"] = "凭证号";
                    drr["fprepare"] = "制单人";
                    drr["fattchment"] = "所附单据数";
                    drr["fother1"] = "备注1";
                    drr["fother2"] = "备注2";
                    drr["facctid"] = "科目编码";
                    drr["fexp"] = "摘要";
                    drr["fpool_flag"] = "结算方式编码";
                    drr["fnote"] = "票据号";
                    drr["fnote_date"] = "票据日期";
                    drr["fcyid"] = "币种名称";
                    drr["frate"] = "汇率";
                    drr["fprice"] = "单价";
                    drr["fdebit_qty"] = "借方数量";
                    drr["fcredit_qty"] = "贷方数量";
                    drr["fdebit_currency"] = "原币借方";
                    drr["fcredit_currency"] = "原币贷方";
                    drr["fdebit"] = "借方金额";
                    drr["fcredit"] = "贷方金额";
                    drr["fbranch"] = "部门编码";
                    drr["fstaff"] = "职员编码";
                    drr["fcust"] = "客户编码";
                    drr["fsup"] = "供应商编码";
                    drr["fproject_type"] = "项目大类编码";
                    drr["fproject"] = "项目编码";
                    drr["forder_man"] = "业务员";
                    drr["fcolumn1"] = "自定义项1";
                    drr["fcolumn2"] = "自定义项2";
                    drr["fcolumn3"] = "自定义项3";
                    drr["fcolumn4"] = "自定义项4";
                    drr["fcolumn5"] = "自定义项5";
                    drr["fcolumn6"] = "自定义项6";
                    drr["fcolumn7"] = "自定义项7";
                    drr["fcolumn8"] = "自定义项8";
                    drr["fcolumn9"] = "自定义项9";
                    drr["fcolumn10"] = "自定义项10";
                    drr["fcolumn11"] = "自定义项11";
                    drr["fcolumn12"] = "自定义项12";
                    drr["fcolumn13"] = "自定义项13";
                    drr["fcolumn14"] = "自定义项14";
                    drr["fcolumn15"] = "自定义项15";
                    drr["fcolumn16"] = "自定义项16";
                    drr["fcash_project"] = "现金流量项目";
                    drr["fcash_debit"] = "现金流量借方金额";
                    drr["fcash_credit"] = "现金流量贷方金额";
                    dtFile.Rows.Add(drr);
                }

                //判断需要哪几种核算类别!
                string sAR = "";
                string sAP = "";
                string sOTH = "";
                string sFS = "";

                string sAct = "", sCLS = "", SOBJ = "";

                // Category names for ids 01 to 04 are trimmed to match the trimmed row values. In
                // the loop below, 01 feeds fcust, 02 feeds fsup, 04 feeds fbranch and 03 feeds the
                // project columns.
                DataTable dtProType = MideVelDao.GetProjectTypeList(ref sAct);
                DataRow[] typeRows = dtProType.Select("ProType_id = '01'");
                if (typeRows.Length > 0)
                    sAR = typeRows[0]["protype_voucher"].ToString().Trim();
                typeRows = dtProType.Select("ProType_id = '02'");
                if (typeRows.Length > 0)
                    sAP = typeRows[0]["protype_voucher"].ToString().Trim();
                typeRows = dtProType.Select("ProType_id = '03'");
                if (typeRows.Length > 0)
                    sFS = typeRows[0]["protype_voucher"].ToString().Trim();
                typeRows = dtProType.Select("ProType_id = '04'");
                if (typeRows.Length > 0)
                    sOTH = typeRows[0]["protype_voucher"].ToString().Trim();

                foreach (DataRow dr in dt.Rows)
                {
                    DataRow dr0 = dtFile.NewRow();
                    //字段处理start
                    dr0["fid"] = dr["fnum"].ToString();
                    // Convert.ToDateTime throws on a value that is not a date, ending the whole
                    // export before ExportFile runs and before the ini is written.
                    dr0["fyear"] = Convert.ToDateTime(dr["fdate"]).ToString("yyyy");
                    dr0["fperiod"] = dr["fperiod"].ToString();
                    // The voucher date written is the date of the grid row.
                    dr0["fdate"] = Convert.ToDateTime(dr["fdate"]).ToString("yyyy-MM-dd");
                    dr0["fgroup"] = dr["fgroup"].ToString();

                    sAct = "0000" + dr["fnum"].ToString();
                    // Overwritten on every row, so after the loop it holds the last row's number:
                    // rows numbered 3, 5 and 4 leave 4, the value later written to the ini.
                    MideVelParm.NextVoucherNum = Km_ConverHelper.StrToLong(dr["fnum"].ToString());

                    // Last four characters of the zero-padded number: "12" becomes "000012", and
                    // then "0012".
                    dr0["fnum"] = sAct.Substring(sAct.Length - 4, 4);

                    dr0["fprepare"] = dr["fprepare"].ToString();

                    dr0["facctid"] = dr["facctid"].ToString();
                    dr0["fexp"] = dr["fexp"].ToString();
                    // DataRow column lookup falls back to a case-insensitive match when no exact
                    // name exists, so "Fcyid" sets the fcyid column.
                    dr0["Fcyid"] = "人民币";
                    dr0["fdebit"] = dr["fdebit"].ToString();
                    dr0["fcredit"] = dr["fcredit"].ToString();

                    // Each pair goes to the first category in the chain whose name it equals, and
                    // a pair matching none is ignored. Pairs are processed 1 to 3, so if two pairs
                    // match the same category, the later one's object code remains.
                    for (int i = 1; i <= 3; i++)
                    {
                        sCLS = dr["fclsname" + i].ToString().Trim();
                        SOBJ = dr["fobjid" + i].ToString().Trim();
                        if (sCLS == sAR)
                        {
                            dr0["fcust"] = SOBJ;
                        }
                        else if (sCLS == sAP)
                        {
                            dr0["fsup"] = SOBJ;
                        }
                        else if (sCLS == sOTH)
                        {
                            dr0["fbranch"] = SOBJ;
                        }
                        else if (sCLS == sFS)
                        {
                            // The project columns get a fixed project-type code together with the
                            // object code.
                            dr0["fproject_type"] = "97";
                            dr0["fproject"] = SOBJ;
                        }

                    }

                    dtFile.Rows.Add(dr0);

                }

                // For non-DBF files the count includes the caption row, so one grid row gives 2
                // and is exported. A DBF table holds data rows only, so a single grid row gives 1,
                // and then nothing is exported or saved.
                if (dtFile.Rows.Count > 1)
                {
                    ExportFile(dtFile);
                    // The ini path is built from Environment.CurrentDirectory, the process working
                    // directory, and the number is written only after ExportFile returns without
                    // throwing.
                    MideVelIniFile ini = new MideVelIniFile(Environment.CurrentDirectory + "\\MideVel.ini");
                    ini.IniWriteValue("app_env", "NextVoucherNum", MideVelParm.NextVoucherNum.ToString());
                }

            }
            else
            {
                MessageBox.Show("没有有效数据可以生成接口文件！", "提示信息");
            }

        }
    }

}
