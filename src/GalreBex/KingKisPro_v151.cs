/*
 * Turns the grid's voucher rows into a wide, typed table with fifteen auxiliary-item slots and
 * writes it out through the base class. Export feeds GetDgvToTable's result to
 * Interface_File_Kd151, which creates the table from columnTypes and looks up the class names of
 * project types 01 to 04. Each source row becomes one target row holding voucher header fields, a
 * per-voucher line counter, a debit/credit direction flag and fixed defaults. Up to three
 * auxiliary items are packed into the first free slots under the labels 客户, 供应商, 仓库 or 部门. Slots 4
 * to 15 are cleared before each row is added, and ExportFile writes the result.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace midevel.GalreBex
{
    /// <summary>
    /// Export class for KIS Professional V15.1. It builds a typed table from columnTypes, fills one row for
    /// each source line, and puts up to three auxiliary items into the category slots by type.
    /// </summary>
    public class KingKisPro_v151 : MideVel_Class
    {
        public static string FinanceType = "金蝶KIS专业版版V15.1*KingKisPro_v151";//定义系统、软件类型
        #region 金蝶KIS导出--KingKisPro_v151
        /// <summary>
        /// Returns true even when the conversion stops early because there are no rows.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            this.Interface_File_Kd151(this.GetDgvToTable(dgv));
            return true;
        }
        /// <summary>
        /// 金蝶KIS导出
        /// </summary>
        /// <param name="dt"></param>
        public void Interface_File_Kd151(DataTable dt)
        {
            // entryid and lastfnum number lines within a voucher, and index is the export-wide
            // serial. sitem, sgroup, sbranchname and stemp hold the current auxiliary item's class
            // name, code and name, and the slot label being tested.
            long entryid = 0;
            Int32 index = 0;
            String t = "";
            String lastfnum = "";
            string sbranchname = "", sitem = "", sgroup = "", stemp = "";
            // Each columnTypes entry gives a column name, a type name and a length. CreateDT builds mydt
            // from these, and every name assigned below, matched without regard to case as the
            // DataTable does, must be listed here.
            columnTypes = new String[,] {{"fdate","DateTime",""},
            {"ftransdate","DateTime",""},
            {"fperiod","Decimal",""},
            {"fgroup","String","10"},
            {"fnum","Decimal",""},
            {"fentryid","Decimal",""},
            {"fexp","String","80"},
            {"facctid","String","40"},
            {"fclsname1","String","80"},
            {"fobjid1","String","80"},
            {"fobjname1","String","80"},
            {"fclsname2","String","80"},
            {"fobjid2","String","80"},
            {"fobjname2","String","80"},
            {"fclsname3","String","80"},
            {"fobjid3","String","80"},
            {"fobjname3","String","80"},
            {"fclsname4","String","80"},
            {"fobjid4","String","80"},
            {"fobjname4","String","80"},
            {"fclsname5","String","80"},
            {"fobjid5","String","80"},
            {"fobjname5","String","80"},
            {"fclsname6","String","80"},
            {"fobjid6","String","80"},
            {"fobjname6","String","80"},
            {"fclsname7","String","80"},
            {"fobjid7","String","80"},
            {"fobjname7","String","80"},
            {"fclsname8","String","80"},
            {"fobjid8","String","80"},
            {"fobjname8","String","80"},
            {"fclsname9","String","80"},
            {"fobjid9","String","80"},
            {"fobjname9","String","80"},
            {"fclsname10","String","80"},
            {"fobjid10","String","80"},
            {"fobjname10","String","80"},
            {"fclsname11","String","80"},
            {"fobjid11","String","80"},
            {"fobjname11","String","80"},
            {"fclsname12","String","80"},
            {"fobjid12","String","80"},
            {"fobjname12","String","80"},
            {"fclsname13","String","80"},
            {"fobjid13","String","80"},
            {"fobjname13","String","80"},
            {"fclsname14","String","80"},
            {"fobjid14","String","80"},
            {"fobjname14","String","80"},
            {"fclsname15","String","80"},
            {"fobjid15","String","80"},
            {"fobjname15","String","80"},
            {"ftransid","String","80"},
            {"fcyid","String","80"},
            {"fexchrate","Decimal",""}, 
            {"fdc","String","1"},
            {"ffcyamt","Decimal",""},
            {"fqty","Decimal",""},
            {"fprice","Decimal",""},
            {"fdebit","Decimal",""},
            {"fcredit","Decimal",""},
            {"fsettlcode","String","80"},
            {"fsettleno","String","40"},
            {"fprepare","String","80"},
            {"fpay","String","80"},
            {"fcash","String","80"},
            {"fposter","String","80"},
            {"fchecker","String","80"},
            {"fattchment","Decimal",""},
            {"fposted","String","10"},
            {"fmodule","String","10"},
            {"fdeleted","String","10"},
            {"fserialno","Int32",""},
            {"funitname","String","80"},
            {"freference","String","80"},
            {"fcashflow","Int32",""},
            {"fhandler","String","5"}};
            // The table is created before this check; an empty source shows a message and returns
            // without calling ExportFile.
            DataTable mydt = this.CreateDT(MideVelParm.FileName, columnTypes);
            if (dt.Rows.Count <= 0)
            {
                MessageBox.Show("没有有效数据可以生成接口文件！", "提示信息");
                return;
            }

            //获取客商的凭证

            String FItemClassTypeID1 = "", FItemClassTypeID2 = "", FItemClassTypeID3 = "", FItemClassTypeID4 = "";
            // sbranchname receives the call's by-reference output but is overwritten with each
            // item's name inside the loop, so that output is not used afterwards. Each ID is
            // trimmed here, and the loop trims each source class name too, so padding on either
            // side does not block a match.
            DataTable dtTable = MideVelDao.GetProjectTypeList(ref sbranchname);
            DataRow[] row = dtTable.Select("ProType_id = '01'");
            if (row.Length > 0)
                FItemClassTypeID1 = row[0]["protype_voucher"].ToString().Trim();

            row = dtTable.Select("ProType_id = '02'");
            if (row.Length > 0)
                FItemClassTypeID2 = row[0]["protype_voucher"].ToString().Trim();

            row = dtTable.Select("ProType_id = '03'");
            if (row.Length > 0)
                FItemClassTypeID3 = row[0]["protype_voucher"].ToString().Trim();

            row = dtTable.Select("ProType_id = '04'");
            if (row.Length > 0)
                FItemClassTypeID4 = row[0]["protype_voucher"].ToString().Trim();

            foreach (DataRow dr in dt.Rows)
            {
                index++;
                DataRow mydr = mydt.NewRow();
                mydr["fdate"] = MideVelParm.VoucherDate;
                // ftransdate is the time of export, not the voucher date; the text is converted
                // into the DateTime column on assignment.
                mydr["ftransdate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                mydr["fperiod"] = dr["fperiod"];
                mydr["fgroup"] = dr["fgroup"];
                t = dr["fnum"].ToString();
                mydr["fnum"] = t;
                // Restarts at 0 when the voucher number differs from the previous row's and counts
                // up while it repeats, so fnum values 3, 3, 3, 4 give fentryid 0, 1, 2, 0.
                if (lastfnum == "" || lastfnum != t)
                {
                    entryid = 0;
                }
                else if (lastfnum != "" && lastfnum == t)
                {
                    entryid = entryid + 1;
                }
                lastfnum = t;
                mydr["fentryid"] = entryid;
                mydr["fexp"] = dr["fexp"];
                mydr["facctid"] = dr["facctid"];

                mydr["ftransid"] = "";
                mydr["Fcyid"] = "RMB";
                // fexchrate is a Decimal column, so the text "1" is converted to the number on
                // assignment.
                mydr["fexchrate"] = "1";
                // Direction flag: D becomes 1 with the debit as the amount, and C becomes 0 with
                // the credit. Any other value leaves both fdc and ffcyamt without a value.
                if (dr["fdc"].ToString() == "D")
                {
                    mydr["fdc"] = "1";
                    mydr["ffcyamt"] = dr["fdebit"];
                }
                else if (dr["fdc"].ToString() == "C")
                {
                    mydr["fdc"] = "0";
                    mydr["ffcyamt"] = dr["fcredit"];
                }
                mydr["fqty"] = 0;
                mydr["fprice"] = 0;
                mydr["fdebit"] = dr["fdebit"];
                mydr["fcredit"] = dr["fcredit"];
                mydr["fsettlcode"] = "*";
                mydr["fsettleno"] = "";
                mydr["fprepare"] = dr["fprepare"];
                mydr["fposter"] = "";
                mydr["fchecker"] = "";
                mydr["fattchment"] = 0;
                mydr["fposted"] = "false";
                mydr["fmodule"] = "";
                mydr["fdeleted"] = "false";
                // fserialno is the 1-based position of the row in the whole export, taken from
                // index.
                mydr["fserialno"] = index;
                mydr["funitname"] = "";
                mydr["freference"] = "";
                mydr["fcashflow"] = 0;
                mydr["fhandler"] = "";
                // Packs up to three source items into target slots 1 to 3, and the first target
                // slot still free is chosen for each non-empty source class name. A new row holds
                // DBNull, whose ToString is an empty string, and IndexOf of an empty string is 0,
                // so an empty slot passes the test. A slot already holding a label such as 客户
                // gives an index above 0, so the next slot is tried. A value absent from the list
                // gives -1 and also counts as free.
                for (Int32 i = 1; i <= 3; i++)
                {
                    sitem = dr["fclsname" + i.ToString()].ToString().Trim();
                    sgroup = dr["fobjid" + i.ToString()].ToString().Trim();
                    sbranchname = dr["fobjname" + i.ToString()].ToString().Trim();
                    if (sitem == "") continue;
                    stemp = mydr["fclsname1"].ToString().Trim();
                    // Worked case: source slot 1 is type 02 and source slot 3 is type 01. Item 1
                    // finds slot 1 empty and writes 供应商. Item 3 finds 供应商 at index 4 in the label
                    // list, moves on, and writes 客户 into slot 2. A source item matching no ID
                    // writes nothing and leaves the slot free for the next item.
                    if ("/客户/供应商/部门/仓库/".IndexOf(stemp) <= 0)
                    {
                        // Type ID to label: 01 gives 客户, 02 gives 供应商, 03 gives 仓库 and 04 gives
                        // 部门. The checks run in that order, so if two IDs are equal the earlier
                        // label wins.
                        if (sitem == FItemClassTypeID1)
                        {
                            mydr["fclsname1"] = "客户";
                            mydr["fobjid1"] = sgroup;
                            mydr["fobjname1"] = sbranchname;
                        }
                        else if (sitem == FItemClassTypeID2)
                        {
                            mydr["fclsname1"] = "供应商";
                            mydr["fobjid1"] = sgroup;
                            mydr["fobjname1"] = sbranchname;
                        }
                        else if (sitem == FItemClassTypeID3)
                        {
                            mydr["fclsname1"] = "仓库";
                            mydr["fobjid1"] = sgroup;
                            mydr["fobjname1"] = sbranchname;
                        }
                        else if (sitem == FItemClassTypeID4)
                        {
                            mydr["fclsname1"] = "部门";
                            mydr["fobjid1"] = sgroup;
                            mydr["fobjname1"] = sbranchname;
                        }
                    }
                    else
                    {
                        // Slot 1 already holds a label, so the same test and mapping are applied
                        // to slot 2.
                        stemp = mydr["fclsname2"].ToString().Trim();
                        if ("/客户/供应商/部门/仓库/".IndexOf(stemp) <= 0)
                        {
                            if (sitem == FItemClassTypeID1)
                            {
                                mydr["fclsname2"] = "客户";
                                mydr["fobjid2"] = sgroup;
                                mydr["fobjname2"] = sbranchname;
                            }
                            else if (sitem == FItemClassTypeID2)
                            {
                                mydr["fclsname2"] = "供应商";
                                mydr["fobjid2"] = sgroup;
                                mydr["fobjname2"] = sbranchname;
                            }
                            else if (sitem == FItemClassTypeID3)
                            {
                                mydr["fclsname2"] = "仓库";
                                mydr["fobjid2"] = sgroup;
                                mydr["fobjname2"] = sbranchname;
                            }
                            else if (sitem == FItemClassTypeID4)
                            {
                                mydr["fclsname2"] = "部门";
                                mydr["fobjid2"] = sgroup;
                                mydr["fobjname2"] = sbranchname;
                            }
                        }
                        else
                        {
                            // Slots 1 and 2 both hold labels; slot 3 is the last candidate and
                            // there is no branch beyond it.
                            stemp = mydr["fclsname3"].ToString().Trim();
                            if ("/客户/供应商/部门/仓库/".IndexOf(stemp) <= 0)
                            {
                                if (sitem == FItemClassTypeID1)
                                {
                                    mydr["fclsname3"] = "客户";
                                    mydr["fobjid3"] = sgroup;
                                    mydr["fobjname3"] = sbranchname;
                                }
                                else if (sitem == FItemClassTypeID2)
                                {
                                    mydr["fclsname3"] = "供应商";
                                    mydr["fobjid3"] = sgroup;
                                    mydr["fobjname3"] = sbranchname;
                                }
                                else if (sitem == FItemClassTypeID3)
                                {
                                    mydr["fclsname3"] = "仓库";
                                    mydr["fobjid3"] = sgroup;
                                    mydr["fobjname3"] = sbranchname;
                                }
                                else if (sitem == FItemClassTypeID4)
                                {
                                    mydr["fclsname3"] = "部门";
                                    mydr["fobjid3"] = sgroup;
                                    mydr["fobjname3"] = sbranchname;
                                }
                            }
                        }
                    }
                }
                // Runs after the packing loop, so it cannot disturb slots 1 to 3. Slots 4 to 15
                // are written as empty strings on every row, while any of slots 1 to 3 that
                // received no item keep DBNull.
                mydr["fclsname4"] = "";
                mydr["fobjid4"] = "";
                mydr["fobjname4"] = "";
                mydr["fclsname5"] = "";
                mydr["fobjid5"] = "";
                mydr["fobjname5"] = "";
                mydr["fclsname6"] = "";
                mydr["fobjid6"] = "";
                mydr["fobjname6"] = "";
                mydr["fclsname7"] = "";
                mydr["fobjid7"] = "";
                mydr["fobjname7"] = "";
                mydr["fclsname8"] = "";
                mydr["fobjid8"] = "";
                mydr["fobjname8"] = "";
                mydr["fclsname9"] = "";
                mydr["fobjid9"] = "";
                mydr["fobjname9"] = "";
                mydr["fclsname10"] = "";
                mydr["fobjid10"] = "";
                mydr["fobjname10"] = "";
                mydr["fclsname11"] = "";
                mydr["fobjid11"] = "";
                mydr["fobjname11"] = "";
                mydr["fclsname12"] = "";
                mydr["fobjid12"] = "";
                mydr["fobjname12"] = "";
                mydr["fclsname13"] = "";
                mydr["fobjid13"] = "";
                mydr["fobjname13"] = "";
                mydr["fclsname14"] = "";
                mydr["fobjid14"] = "";
                mydr["fobjname14"] = "";
                mydr["fclsname15"] = "";
                mydr["fobjid15"] = "";
                mydr["fobjname15"] = "";

                mydt.Rows.Add(mydr);
            }
            this.ExportFile(mydt);
        }
        #endregion
    }
}
