/*
 * Turns the voucher rows of a DataGridView into a table of import rows and passes it to
 * ExportFile. Export sets headflag and hands the grid's table to Interface_File_jdy. That method
 * sets columnTypes for 26 columns, creates the output table with CreateDT and adds a caption row.
 * It then adds one row per source row, looking up account names in the sheet configuration and
 * choosing auxiliary codes by matching the fclsname1 to fclsname3 columns against the project type
 * names.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace midevel.GalreBex
{
    #region 类说明
    /***************************************************************
    *类名：KingJdy
    *命名空间：midevel.GalreBex
    *功能：金蝶精斗云模块
    *时间:2021/11/13 10:00:00
    ****************************************************************/
    #endregion
    public class KingJdy : MideVel_Class
    {
        public static string FinanceType = "金蝶精斗云*KingJdy";
        /// <summary>
        /// 生成文件总入口
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            headflag = "0";//0导出初始表头，N自定义
            Interface_File_jdy(GetDgvToTable(dgv));
            return true;
        }

        /// <summary>
        /// 生成的文件pingzh
        /// </summary>
        public void Interface_File_jdy(DataTable dt)
        {
            int record_Num = 0;
            string facctid = "";
            string fexp = "";
            string fgroupid = "";
            string fnumber = "";
            int fserial_num = 1;
            // fserialnum numbers the entries within a voucher starting from 0, and fexp holds the
            // previous row's fnum for that comparison.
            int fserialnum = 0;
            string objid = "";
            columnTypes = new string[,]{  { "fdate", "DateTime", "" },       
                { "fgroupid", "String", "10" },       
                { "fnumber", "String", "10" },     
                { "fattchment", "String", "10" },  
                { "fserialno", "Int32", "" },       
                { "fexp", "String", "80" },       
                { "facctid", "String", "40" },           
                { "facctname", "String", "80" },       
                { "fdebit", "Decimal", "" },      
                { "fcredit", "Decimal", "" },     
                { "fcust", "String", "40" },       
                { "fsup", "String", "40" },       
                { "fstaff", "String", "40" },       
                { "fproject", "String", "40" },       
                { "fbranch", "String", "40" },       
                { "fstorage", "String", "40" },       
                { "flimit", "String", "40" },       
                { "fclsname", "String", "80" },       
                { "fobjid", "String", "80" },       
                { "fclsname1", "String", "80" },       
                { "fobjid1", "String", "80" },     
                { "fqty", "Decimal", "" },       
                { "fprice", "Decimal", "" },  
                { "famount", "Decimal", "" }, 
                { "fcoin", "String", "10" },
                { "fexchrate", "String", "80" } };

            DataTable dat = CreateDT(MideVelParm.FileName, columnTypes);
            if (dt.Rows.Count <= 0)
            {
                MessageBox.Show("没有有效数据可以生成接口文件！", "提示信息");
                return;
            }
            string SheetType = "";
            string projectType01Voucher = "";
            string projectType02Voucher = "";
            string projectType03Voucher = "";
            string projectType04Voucher = "";
            // dttmp supplies the Subject_ID to Subject_Name lookup used for the facctname column.
            DataTable dttmp = MideVelDao.GetSheetBaseConfig("%", "05", ref SheetType);
            //获取醒目在服务器配置的辅助核算项类型
            DataTable projectTypeList = MideVelDao.GetProjectTypeList(ref SheetType);
            DataRow[] projectTypeRow = projectTypeList.Select("ProType_id = '01'");//客戶
            if (projectTypeRow.Length > 0)
            {
                projectType01Voucher = projectTypeRow[0]["protype_voucher"].ToString().Trim();
            }
            projectTypeRow = projectTypeList.Select("ProType_id = '02'");//供应商
            if (projectTypeRow.Length > 0)
            {
                projectType02Voucher = projectTypeRow[0]["protype_voucher"].ToString().Trim();
            }
            projectTypeRow = projectTypeList.Select("ProType_id = '03'");//职员
            if (projectTypeRow.Length > 0)
            {
                projectType03Voucher = projectTypeRow[0]["protype_voucher"].ToString().Trim();
            }
            projectTypeRow = projectTypeList.Select("ProType_id = '04'");//部门
            if (projectTypeRow.Length > 0)
            {
                projectType04Voucher = projectTypeRow[0]["protype_voucher"].ToString().Trim();
            }


            //表头
            DataRow row = dat.NewRow();
            // The first row added holds the column captions, so the exported data begins with this
            // header and the source rows follow it.
            row["fdate"] = "日期";       
            row["fgroupid"] = "凭证字";
            row["fnumber"] = "凭证号";
            row["fattchment"] = "附件数";
            row["fserialno"] = "分录序号";
            row["fexp"] = "摘要";
            row["facctid"] = "科目代码";
            row["facctname"] = "科目名称";
            row["fdebit"] = "借方金额";
            row["fcredit"] = "贷方金额";
            row["fcust"] = "客户";
            row["fsup"] = "供应商";
            row["fstaff"] = "职员";
            row["fproject"] = "项目";
            row["fbranch"] = "部门";
            row["fstorage"] = "存货";
            row["flimit"] = "是否限定";
            row["fclsname"] = "自定义辅助核算类别";
            row["fobjid"] = "自定义辅助核算编码";
            row["fclsname1"] = "自定义辅助核算类别1";
            row["fobjid1"] = "自定义辅助核算编码1";
            row["fqty"] = "数量";
            row["fprice"] = "单价";
            row["famount"] = "原币金额";
            row["fcoin"] = "币别";
            row["fexchrate"] = "汇率";
            dat.Rows.Add(row);
            foreach (DataRow drr in dt.Rows)
            {
                record_Num++;
                objid = "";
                row = dat.NewRow();
                // Every row gets the same date, MideVelParm.VoucherDate, rather than the source
                // row's own fdate.
                row["fdate"] = MideVelParm.VoucherDate;
                row["fgroupid"] = drr["fgroup"];
                fgroupid = drr["fnum"].ToString().Trim();
                row["fnumber"] = fgroupid;
                row["fattchment"] = "";
                // Entry numbers restart at 0 whenever fnum differs from the previous row's fnum
                // and otherwise count up; fnum values 5, 5, 5, 6 give 0, 1, 2, 0. Only adjacent
                // rows share a sequence.
                if (fexp == "" || fexp != fgroupid)
                {
                    fserialnum = 0;
                }
                else if (fexp != "" && fexp == fgroupid)
                {
                    fserialnum = fserialnum + 1;
                }
                fexp = fgroupid;
                row["fserialno"] = fserialnum;
                row["fexp"] = drr["fexp"];
                facctid = drr["facctid"].ToString().Trim();
                // Single quotes in the account code are doubled so the Select filter stays a valid
                // string literal. An account missing from dttmp gets an empty name.
                DataRow[] rowtmp = dttmp.Select("Subject_ID='" + facctid.Replace("'", "''") + "'");
                if (rowtmp != null && rowtmp.Length > 0)
                {
                    fnumber = rowtmp[0]["Subject_Name"].ToString().Trim();
                }
                else
                {
                    fnumber = "";
                }
                row["facctid"] = facctid;
                row["facctname"] = fnumber;
                row["fdebit"] = drr["fdebit"];
                row["fcredit"] = drr["fcredit"];

                // Sheet types SO, RI and PS fill the customer column and every other sheet type
                // fills the supplier column, so a row never gets both. Only pairs 1 to 3 are
                // checked and the last match wins: the customer type in fclsname1 and fclsname3
                // gives fobjid3. With no match the column is left empty.
                if (MideVelParm.SheetType == "SO" || MideVelParm.SheetType == "RI" || MideVelParm.SheetType == "PS")//需要客戶辅助核算
                {
                    for (fserial_num = 1; fserial_num <= 3; fserial_num++)
                    {
                        if (drr["fclsname" + fserial_num ?? ""].ToString().Trim() == projectType01Voucher)
                        {
                            objid = drr["fobjid" + fserial_num ?? ""].ToString().Trim();
                        }
                    }
                }
                row["fcust"] = objid;
                objid = "";
                if (MideVelParm.SheetType != "SO" && MideVelParm.SheetType != "RI" && MideVelParm.SheetType != "PS")//需要供应商辅助核算
                {
                    for (fserial_num = 1; fserial_num <= 3; fserial_num++)
                    {
                        if (drr["fclsname" + fserial_num ?? ""].ToString().Trim() == projectType02Voucher)
                        {
                            objid = drr["fobjid" + fserial_num ?? ""].ToString().Trim();
                        }
                    }
                }
                row["fsup"] = objid;
                row["fstaff"] = "";//职员

                row["fproject"] = "";//项目
                objid = "";
                // The department column takes the code of any of the first three pairs whose
                // category equals either the 03 or the 04 type name. A later pair overrides an
                // earlier one, and within one pair the 04 test runs second.
                for (fserial_num = 1; fserial_num <= 3; fserial_num++)
                {
                    if (drr["fclsname" + fserial_num ?? ""].ToString().Trim() == projectType03Voucher)
                    {
                        objid = drr["fobjid" + fserial_num ?? ""].ToString().Trim();
                    }
                    if (drr["fclsname" + fserial_num ?? ""].ToString().Trim() == projectType04Voucher)
                    {
                        objid = drr["fobjid" + fserial_num ?? ""].ToString().Trim();
                    }
                }
                row["fbranch"] = objid;//部门

                row["fstorage"] = "";//存货
                row["flimit"] = "";
                row["fclsname"] = "";
                row["fobjid"] = "";
                row["fclsname1"] = "0";
                row["fobjid1"] = "0";
                row["fqty"] = "0";//数量
                row["fprice"] = "0";//单价
                // The original-currency amount is debit plus credit; debit 120 and credit 0 give
                // "120". Convert.ToDecimal throws on a DBNull or non-numeric cell, which stops the
                // export before ExportFile runs.
                row["famount"] = (Convert.ToDecimal(drr["fcredit"]) + Convert.ToDecimal(drr["fdebit"])).ToString();
                row["fcoin"] = "人民币";
                row["fexchrate"] = "1";
                dat.Rows.Add(row);
            }
            // ExportFile receives the caption row plus one row per source row.
            ExportFile(dat);
        }
    }
}
