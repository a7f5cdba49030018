/*
 * Converts the voucher grid into the 67-column import layout of the 金蝶EAS interface and exports it
 * through the base class's ExportFile. GetDgvToTable first adds a row of Chinese captions and sets
 * headflag to "0". The DBF writer then takes field names from that row and skips it as data, while
 * the XLS writer puts it in the first sheet row. For each export, the company code comes from
 * MideVelParm and MideVelDao lookups, the four analysis-type names from MideVelDao, and the entry
 * numbers from the grid's row order. Fixed values fill currency, rate, quantity and flags.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
namespace midevel.GalreBex
{
    public class KingDee_EAS : MideVel_Class
    {
        /// <summary>
        /// Read by reflection in MideVel_Factory: the part before '*' is the display name and
        /// the part after must equal this class name, compared case-insensitively, or GetInstance
        /// cannot find it.
        /// </summary>
        public static string FinanceType = "金蝶EAS" + "*" + "KingDee_EAS";
        /// <summary>
        /// Static, so the branch chosen by the last export is shared by all instances.
        /// </summary>
        public static string branchno = "";

        public override bool Export(DataGridView dgv)
        {
            // The result of ExportFile, failure included, is ignored; Export always reports true.
            ExportFile(GetDgvToTable(dgv));
            return true;
        }

        public override bool CreateGridView(ref DataGridView dgv)
        {
            base.CreateGridView(ref dgv);
            return false;
        }

        public override DataTable GetDgvToTable(DataGridView dgv)
        {
            //生成金蝶EAS的dataTable对象table
            headflag = "0";
            DataTable table = new DataTable();

            string[] filecols = { "fcompany", "fdate", "foperdate", "fperiod", "fgroupid", "fnumber", "fserial", "fexplanation", "faccountnum", "fcoin"
                                 , "fexchangerate","fdirection","foriginalcurrency","fquantity","fprice","fdebit","fcredit","foper","fgzr","fshr"
                                 , "ffjsl","fgzbz","fjzpz","fscbz","fpzxh","funit","fckxx","fsfxjll","fxjll","fywbh"
                                 , "fjsfs","fjsh","ffzzzy","fhsxm1","fhsbm1","fhsmc1","fhsxm2","fhsbm2","fhsmc2","fhsxm3"
                                 , "fhsbm3","fhsmc3","fhsxm4","fhsbm4","fhsmc4","fhsxm5","fhsbm5","fhsmc5","fhsxm6","fhsbm6"
                                 , "fhsmc6","fhsxm7","fhsbm7","fhsmc7","fhsxm8","fhsbm8","fhsmc8","ffph","fhpzh","fkh"
                                 , "ffylb","fskr","fwl","fcwzz","fgys","fzzywrq","fdqr" };

            string[] filenames = { "公司", "记账日期", "业务日期", "会计期间", "凭证类型", "凭证号", "分录号", "摘要", "科目", "币种","汇率","方向","原币金额"
                                 , "数量","单价","借方金额","贷方金额","制单人","过账人","审核人","附件数量","过账标记","机制凭证模块","删除标记","凭证序号","单位"
                                 , "参考信息","是否有现金流量","现金流量标记","业务编号","结算方式","结算号","辅助账摘要","核算项目1","编码1","名称1","核算项目2","编码2","名称2","核算项目3"
                                 , "编码3","名称3","核算项目4","编码4","名称4","核算项目5","编码5","名称5","核算项目6","编码6"
                                 , "名称6","核算项目7","编码7","名称7","核算项目8","编码8","名称8","发票号","换票证号","客户"
                                 , "费用类别","收款人","物料","财务组织","供应商","辅助账业务日期","到期日" };

            // Row 0 holds each column's caption, paired with filecols by position; both arrays
            // have 67 entries.
            DataRow drow = table.NewRow();
            int i = 0;
            foreach (string column in filecols)
            {
                table.Columns.Add(column, typeof(string));
                drow[column] = filenames[i];
                i++;
            }
            table.Rows.Add(drow);
            string strErr = "";

            //多分公司
            if (MideVelParm.SubBranch == "%")
            {
                // A SubBranch of "%" is treated as branch "000".
                branchno = "000";
            }
            else
            {
                branchno = MideVelParm.SubBranch;
            }
            string companycode = branchno;

            // The company code is the project_id of the first type-03 project whose jxc_id is the
            // branch. Without a match, the branch number itself is used. Quotes are doubled for
            // the Select filter.
            DataRow[] pt_rows = MideVelDao.GetProjectListByType(ref strErr).Select("project_type='03' and jxc_id ='" + (branchno ?? "").Replace("'", "''") + "'");
            if (pt_rows.Length > 0)
            {
                companycode = pt_rows[0]["project_id"].ToString().Trim();
            }

            //往来单位大类
            string noPtname = "";
            string protypecust = "";
            string protypesupp = "";
            string protypedept = "";
            // These are the voucher names of project types 01 to 04. A missing type leaves its
            // name empty, and a blank class name in the grid then matches it.
            DataTable _projecttypelist = MideVelDao.GetProjectTypeList(ref strErr);

            pt_rows = _projecttypelist.Select("ProType_id = '01'");
            if (pt_rows.Length > 0)
            {
                noPtname = pt_rows[0]["protype_voucher"].ToString().Trim();
            }
            pt_rows = _projecttypelist.Select("ProType_id = '02'");
            if (pt_rows.Length > 0)
            {
                protypecust = pt_rows[0]["protype_voucher"].ToString().Trim();
            }
            pt_rows = _projecttypelist.Select("ProType_id = '03'");
            if (pt_rows.Length > 0)
            {
                protypesupp = pt_rows[0]["protype_voucher"].ToString().Trim();
            }
            pt_rows = _projecttypelist.Select("ProType_id = '04'");
            if (pt_rows.Length > 0)
            {
                protypedept = pt_rows[0]["protype_voucher"].ToString().Trim();
            }

            //获取dgv里的数据,拼写到对象table的中
            string fdate = "";
            string lastserial = "";
            string fserial = "";
            string fnumber = "";
            int fserialnum = 0;
            string djlb = "";

            // Both the posting date and the business date are today's date, not the grid's fdate.
            fdate = DateTime.Today.ToString("yyyy-MM-dd");
            // The last grid row is skipped. Cells are read with ToString, so a null cell throws.
            for (int i1 = 0; i1 < dgv.Rows.Count - 1; i1++)
            {
                drow = table.NewRow();
                drow["fcompany"] = companycode;                              //公司
                drow["fdate"] = fdate;                                      //记账日期
                drow["foperdate"] = fdate;                               //业务日期
                drow["fperiod"] = dgv.Rows[i1].Cells["fperiod"].Value.ToString();   //会计期间
                drow["fgroupid"] = dgv.Rows[i1].Cells["fgroup"].Value.ToString();                            //凭证类型
                fserial = dgv.Rows[i1].Cells["fnum"].Value.ToString();  //凭证号
                fnumber = "00000" + fserial;
                // The number is left-padded to five digits by keeping the last five characters:
                // "12" gives "00012", and "123456" gives "23456".
                drow["fnumber"] = fnumber.Substring(fnumber.Length - 5);            //凭证号
                // Entry numbers restart at 1 whenever the raw fnum differs from the previous
                // row's, so rows of one voucher must be adjacent: fnum 7, 7, 8, 7 gives 1, 2, 1,
                // 1.
                if (string.IsNullOrWhiteSpace(lastserial) || lastserial != fserial)        //分录号
                {
                    fserialnum = 1;
                }
                else if (!string.IsNullOrWhiteSpace(lastserial) && lastserial == fserial)
                {
                    fserialnum = fserialnum + 1;
                }
                lastserial = fserial;
                drow["fserial"] = fserialnum;                        //分录号
                drow["fexplanation"] = dgv.Rows[i1].Cells["fexp"].Value.ToString();   //摘要
                drow["faccountnum"] = dgv.Rows[i1].Cells["facctid"].Value.ToString(); //科目
                drow["fcoin"] = "CNY";                                              //币种
                drow["fexchangerate"] = "1";                                        //汇率

                // D maps to direction "1" with the debit as the original amount, and C maps to "0"
                // with the credit. Any other value is copied as the direction, and
                // foriginalcurrency stays unset.
                djlb = dgv.Rows[i1].Cells["fdc"].Value.ToString();
                if (djlb == "D")
                {
                    djlb = "1";
                    drow["foriginalcurrency"] = dgv.Rows[i1].Cells["fdebit"].Value.ToString();     //原币金额
                }
                else if (djlb == "C")
                {
                    djlb = "0";
                    drow["foriginalcurrency"] = dgv.Rows[i1].Cells["fcredit"].Value.ToString();    //原币金额
                }

                drow["fdirection"] = djlb;                                          //方向
                drow["fquantity"] = "0";                                            //数量
                drow["fprice"] = "0";                                                //单价
                drow["fdebit"] = dgv.Rows[i1].Cells["fdebit"].Value.ToString();//借方金额
                drow["fcredit"] = dgv.Rows[i1].Cells["fcredit"].Value.ToString();//贷方金额
                drow["foper"] = "";                                 //制单人
                drow["fgzr"] = "";                                  //过账人
                drow["fshr"] = "";                                  //审核人
                drow["ffjsl"] = "0";                                //附件数量
                drow["fgzbz"] = "FALSE";                            //过账标记
                drow["fjzpz"] = "";                                 //机制凭证模块
                drow["fscbz"] = "FALSE";                            //删除标记
                drow["fpzxh"] = "";                                 //凭证序号
                drow["funit"] = "";                                 //单位
                drow["fckxx"] = "";                                 //参考信息
                drow["fsfxjll"] = "";                               //是否有现金流量
                drow["fxjll"] = "";                                 //现金流量标记
                drow["fywbh"] = "";                                 //业务编号
                drow["fjsfs"] = "";                                 //结算方式
                drow["fjsh"] = "";                                  //结算号
                drow["ffzzzy"] = "";                                //辅助账摘要

                // Slots 2 and 3 are cleared before the loop, so an unmatched class leaves them
                // empty. Slot 1 is not cleared and stays DBNull when nothing matches.
                drow["fhsxm2"] = "";                                //核算项目2
                drow["fhsbm2"] = "";                                //编码2
                drow["fhsmc2"] = "";                                //名称2
                drow["fhsxm3"] = "";                                //核算项目3
                drow["fhsbm3"] = "";                                //编码3
                drow["fhsmc3"] = "";                                //名称3

                #region 往来明晰
                string fhsmc = "";
                string fhsbm = "";
                // All three analysis slots are checked, and each match fills the slot of the same
                // number. Slots 4–8 stay empty.
                for (int i2 = 1; i2 <= 3; i2++)
                {
                    fhsmc = dgv.Rows[i1].Cells["fclsname" + i2].Value.ToString().Trim();
                    fhsbm = dgv.Rows[i1].Cells["fobjid" + i2].Value.ToString().Trim();
                    // The checks run in this order and the first equal name wins: type 01 is
                    // labelled 客户, 02 供应商, 04 部门 and 03 公司.
                    if (fhsmc == noPtname)
                    {
                        drow["fhsxm" + i2] = "客户";
                        drow["fhsbm" + i2] = fhsbm;
                        drow["fhsmc" + i2] = fhsmc;
                    }
                    else if (fhsmc == protypecust)
                    {
                        drow["fhsxm" + i2] = "供应商";
                        drow["fhsbm" + i2] = fhsbm;
                        drow["fhsmc" + i2] = fhsmc;
                    }
                    else if (fhsmc == protypedept)
                    {
                        drow["fhsxm" + i2] = "部门";
                        drow["fhsbm" + i2] = fhsbm;
                        drow["fhsmc" + i2] = fhsmc;
                    }
                    else if (fhsmc == protypesupp)
                    {
                        drow["fhsxm" + i2] = "公司";
                        drow["fhsbm" + i2] = fhsbm;
                        drow["fhsmc" + i2] = fhsmc;
                    }
                }
                #endregion

                drow["fhsxm4"] = "";                                //核算项目4
                drow["fhsbm4"] = "";                                //编码4
                drow["fhsmc4"] = "";                                //名称4
                drow["fhsxm5"] = "";                                //核算项目5
                drow["fhsbm5"] = "";                                //编码5
                drow["fhsmc5"] = "";                                //名称5
                drow["fhsxm6"] = "";                                //核算项目6
                drow["fhsbm6"] = "";                                //编码6
                drow["fhsmc6"] = "";                                //名称6
                drow["fhsxm7"] = "";                                //核算项目7
                drow["fhsbm7"] = "";                                //编码7
                drow["fhsmc7"] = "";                                //名称7
                drow["fhsxm8"] = "";                                //核算项目8
                drow["fhsbm8"] = "";                                //编码8
                drow["fhsmc8"] = "";                                //名称8
                drow["ffph"] = "";                                  //发票号
                drow["fhpzh"] = "";                                 //换票证号
                drow["fkh"] = "";                                   //客户
                drow["ffylb"] = "";                                 //费用类别
                drow["fskr"] = "";                                  //收款人
                drow["fwl"] = "";                                   //物料
                drow["fcwzz"] = "";                                 //财务组织
                drow["fgys"] = "";                                  //供应商
                drow["fzzywrq"] = "";                               //辅助账业务日期
                drow["fdqr"] = "";                                  //到期日

                table.Rows.Add(drow);
            }

            return table;
        }
    }
}
