/*
 * Turns the voucher rows shown in a DataGridView into an Excel import file built from a template
 * workbook. Export copies the grid into a DataTable and passes it to Interface_File_Kdc_160. That
 * method builds the target path from the shared MideVelParm settings, calls writeexcel_kdc_160 and
 * reports the outcome in a message box. The writer opens the template through Excel interop and
 * fills one sheet row per data row, taking account names and analysis-type codes from MideVelDao
 * lookups. It then saves the workbook under the target name and quits Excel in a finally block.
 * MideVelParm must be filled in before Export is called.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace midevel.GalreBex
{
    /// <summary>
    /// Exporter that overrides Export from MideVel_Class. Its other two public methods are the
    /// steps Export runs, in order.
    /// </summary>
    public class KingCPro_v160 : MideVel_Class
    {
        /// <summary>
        /// 金蝶云专业版V16.0导出选项
        /// </summary>
        public static string FinanceType = "金蝶云专业版V16.0*KingCPro_v160";

        /// <summary>
        /// Always returns true. Success or failure reaches the user only through the message boxes
        /// shown by Interface_File_Kdc_160, which also catches exceptions from the writer.
        /// </summary>
        public override bool Export(DataGridView dgv)
        {
            //从接口表中获得接口数据
            DataTable dt = GetDgvToTable(dgv);

            //1.生成金蝶云专业版V16.0接口文件
            Interface_File_Kdc_160(dt);

            return true;
        }

        /// <summary>
        /// 生成金蝶云专业版V16.0接口文件
        /// </summary>
        /// <param name="dt">数据表</param>
        public void Interface_File_Kdc_160(DataTable dt)
        {
            string as_msg = "";

            //拼接接口文件的文件名
            string v_filename = MideVelParm.FilePath + MideVelParm.FileName + MideVelParm.FileType.ToLower();

            try
            {
                //根据模版文件和ao_ipt中的参数来生成接口文件
                if (writeexcel_kdc_160(dt, v_filename, ref as_msg) == 1)
                {
                    MessageBox.Show("接口文件名为：" + v_filename + "\n\n接口文件生成成功！", "提示信息");
                }
                else
                {
                    MessageBox.Show("凭证信息写入模版失败,错误信息为:" + as_msg, "提示信息");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("凭证信息写入模版失败,错误信息为:" + ex.Message, "提示信息");
            }
        }

        /// <summary>
        /// 将接口表数据生成金蝶云专业版V16.0接口文件
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <param name="sfile">接口文件名</param>
        /// <param name="as_msg">错误信息</param>
        /// <returns>返回小于0：失败,大于0：成功</returns>
        public int writeexcel_kdc_160(DataTable dt, string sfile, ref string as_msg)
        {
            // Returns -1 only when the template file is missing or Excel could not be created. It
            // returns 1 in every other case, including when InterfaceType does not match and
            // nothing is written at all.
            string v_filename;

            string ls_msg = "";
            string scoin_id = "";
            string sacctid = "";
            string fvouchercloseflag = "";
            string snum = "";
            string sold = "";

            // The counter is incremented before each write, so data starts at sheet row 2 and row
            // 1 keeps whatever the template holds there.
            int i_row = 1;
            // Entry number within one voucher, written to column 32. It is zero-based and reset
            // whenever fnum changes.
            int i_seq = 0;//分录行数

            Decimal qty;
            qty = 0;

            // When InterfaceType does not match this exact label, no file is produced, yet the
            // method still returns 1.
            if (MideVelParm.InterfaceType == "金蝶云专业版V16.0")
            {
                // The template is read from the current working directory, not from
                // MideVelParm.FilePath. Only a copy is saved, under sfile.
                v_filename = System.Environment.CurrentDirectory + @"\金蝶云专业版151凭证模板.xls";

                if (!File.Exists(v_filename))
                {
                    as_msg = v_filename + "模版文件不存在!";

                    return -1;
                }

                //科目list
                DataTable dt_subject = MideVelDao.GetSheetBaseConfig("%", "05", ref ls_msg);

                string expclass_custtype = "";
                string expclass_suptype = "";
                string expclass_stafftype = "";
                string expclass_warehousetype = "";

                //核算项目类型list
                DataTable dt_projecttype_list = MideVelDao.GetProjectTypeList(ref ls_msg);
                //客户核算
                DataRow[] dra = dt_projecttype_list.Select("ProType_id = '01'");
                if (dra.Length > 0)
                {
                    expclass_custtype = dra[0]["protype_voucher"].ToString().Trim();
                }
                //供应商核算
                dra = dt_projecttype_list.Select("ProType_id = '02'");
                if (dra.Length > 0)
                {
                    expclass_suptype = dra[0]["protype_voucher"].ToString().Trim();
                }
                //部门核算
                dra = dt_projecttype_list.Select("ProType_id = '03'");
                if (dra.Length > 0)
                {
                    expclass_warehousetype = dra[0]["protype_voucher"].ToString().Trim();
                }
                //职员核算
                dra = dt_projecttype_list.Select("ProType_id = '04'");
                if (dra.Length > 0)
                {
                    expclass_stafftype = dra[0]["protype_voucher"].ToString().Trim();
                }

                // Excel runs hidden, with alerts and overwrite prompts turned off, so Open and
                // SaveAs never stop for a dialog.
                Microsoft.Office.Interop.Excel.Application xApplication = new Microsoft.Office.Interop.Excel.Application();
                xApplication.Visible = false;
                xApplication.DisplayAlerts = false;
                xApplication.AlertBeforeOverwriting = false;

                if (xApplication == null)
                {
                    as_msg = "创建连接Excel应用失败！";

                    return -1;
                }

                Microsoft.Office.Interop.Excel.Workbook xWorkBook = null;
                Microsoft.Office.Interop.Excel.Worksheet xWorkSheet = null;

                try
                {
                xWorkBook = xApplication.Workbooks.Open(v_filename);
                // The template must contain a sheet named page1; every cell below is written to
                // it.
                xWorkSheet = xWorkBook.Sheets["page1"] as Microsoft.Office.Interop.Excel.Worksheet;

                for (int ids_rowIndex = 0; ids_rowIndex < dt.Rows.Count; ids_rowIndex++)
                {
                    i_row++;

                    xWorkSheet.Cells[i_row, 1] = MideVelParm.VoucherDate;
                    // Year column: the first four characters of VoucherDate, parsed as an integer.
                    // A shorter or non-numeric value throws, and the exception ends up in the
                    // caller's catch.
                    xWorkSheet.Cells[i_row, 2] = Convert.ToInt32(MideVelParm.VoucherDate.Substring(0, 4));
                    xWorkSheet.Cells[i_row, 3] = dt.Rows[ids_rowIndex]["fperiod"];
                    xWorkSheet.Cells[i_row, 4] = dt.Rows[ids_rowIndex]["fgroup"].ToString().Trim();

                    snum = dt.Rows[ids_rowIndex]["fnum"].ToString().Trim();

                    xWorkSheet.Cells[i_row, 5] = snum;

                    sacctid = dt.Rows[ids_rowIndex]["facctid"].ToString().Trim();

                    // Quotes in the account code are doubled so the DataTable filter stays valid.
                    // When no subject matches, FirstOrDefault gives null and the name becomes an
                    // empty string.
                    scoin_id = dt_subject.Select("Subject_ID='" + sacctid.Replace("'", "''") + "'").Select(r => r["Subject_Name"].ToString().Trim()).FirstOrDefault() ?? "";

                    // The leading apostrophe makes Excel store the code as text, so leading zeros
                    // survive.
                    xWorkSheet.Cells[i_row, 6] = "'" + sacctid;
                    xWorkSheet.Cells[i_row, 7] = scoin_id;
                    xWorkSheet.Cells[i_row, 8] = "RMB";
                    xWorkSheet.Cells[i_row, 9] = "人民币";

                    // For sheet type RO every amount is negated. For example, debit 100 and credit
                    // 0 give column 10 = -100, column 11 = -100 and column 12 = 0.
                    if (MideVelParm.SheetType == "RO")
                    {
                        qty = -(Convert.ToDecimal(dt.Rows[ids_rowIndex]["fcredit"]) + Convert.ToDecimal(dt.Rows[ids_rowIndex]["fdebit"]));
                        xWorkSheet.Cells[i_row, 10] = qty;
                        xWorkSheet.Cells[i_row, 11] = -Convert.ToDecimal(dt.Rows[ids_rowIndex]["fdebit"]);
                        xWorkSheet.Cells[i_row, 12] = -Convert.ToDecimal(dt.Rows[ids_rowIndex]["fcredit"]);
                    }
                    else
                    {
                        qty = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fcredit"]) + Convert.ToDecimal(dt.Rows[ids_rowIndex]["fdebit"]);
                        xWorkSheet.Cells[i_row, 10] = qty;
                        xWorkSheet.Cells[i_row, 11] = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fdebit"]);
                        xWorkSheet.Cells[i_row, 12] = Convert.ToDecimal(dt.Rows[ids_rowIndex]["fcredit"]);
                    }

                    xWorkSheet.Cells[i_row, 13] = dt.Rows[ids_rowIndex]["fprepare"].ToString().Trim();
                    xWorkSheet.Cells[i_row, 14] = "";
                    xWorkSheet.Cells[i_row, 15] = "";
                    xWorkSheet.Cells[i_row, 16] = "";
                    xWorkSheet.Cells[i_row, 17] = "";
                    xWorkSheet.Cells[i_row, 18] = "*";
                    xWorkSheet.Cells[i_row, 19] = "";

                    xWorkSheet.Cells[i_row, 20] = dt.Rows[ids_rowIndex]["fexp"].ToString().Trim();
                    xWorkSheet.Cells[i_row, 21] = 0;
                    xWorkSheet.Cells[i_row, 22] = "";
                    xWorkSheet.Cells[i_row, 23] = 0;
                    xWorkSheet.Cells[i_row, 24] = "";
                    xWorkSheet.Cells[i_row, 25] = DateTime.Now.ToString("yyyy-MM-dd");
                    xWorkSheet.Cells[i_row, 26] = "";
                    xWorkSheet.Cells[i_row, 27] = 0;
                    // The zero-based index of the row within dt, so the first data row writes 0.
                    xWorkSheet.Cells[i_row, 28] = ids_rowIndex;
                    xWorkSheet.Cells[i_row, 29] = "";
                    xWorkSheet.Cells[i_row, 30] = "";
                    xWorkSheet.Cells[i_row, 31] = 1;

                    // Consecutive rows with the same fnum count up. For example, fnum 7, 7, 8
                    // gives 0, 1, 0, so rows must arrive grouped by voucher number for entries to
                    // be numbered per voucher.
                    if (sold == "" || sold != snum)
                    {
                        i_seq = 0;
                    }
                    else if (sold != "" && sold == snum)
                    {
                        i_seq = i_seq + 1;
                    }

                    // sold is recorded here because the loop below reuses snum for object ids.
                    sold = snum;

                    xWorkSheet.Cells[i_row, 32] = i_seq;

                    fvouchercloseflag = "";

                    // Each of the three object slots whose class code matches a known type adds a
                    // ",label---id---name" piece. Slots that match no type add nothing.
                    for (int j = 1; j <= 3; j++)
                    {
                        sacctid = dt.Rows[ids_rowIndex]["fclsname" + j.ToString()].ToString().Trim();
                        snum = dt.Rows[ids_rowIndex]["fobjid" + j.ToString()].ToString().Trim();
                        scoin_id = dt.Rows[ids_rowIndex]["fobjname" + j.ToString()].ToString().Trim();

                        if (sacctid == expclass_custtype)
                        {
                            fvouchercloseflag = fvouchercloseflag + ",客户---" + snum + "---" + scoin_id;
                        }
                        else if (sacctid == expclass_suptype)
                        {
                            fvouchercloseflag = fvouchercloseflag + ",供应商---" + snum + "---" + scoin_id;
                        }
                        else if (sacctid == expclass_stafftype)
                        {
                            fvouchercloseflag = fvouchercloseflag + ",部门---" + snum + "---" + scoin_id;
                        }
                        else if (sacctid == expclass_warehousetype)
                        {
                            fvouchercloseflag = fvouchercloseflag + ",仓库---" + snum + "---" + scoin_id;
                        }
                    }

                    // Drops the leading comma. For example, ",A---1---x,B---2---y" becomes
                    // "A---1---x,B---2---y", and an empty string stays empty.
                    if (fvouchercloseflag.Length > 1)
                    {
                        fvouchercloseflag = fvouchercloseflag.Substring(1, fvouchercloseflag.Length - 1);
                    }

                    xWorkSheet.Cells[i_row, 33] = fvouchercloseflag;
                    xWorkSheet.Cells[i_row, 34] = 0;
                    xWorkSheet.Cells[i_row, 35] = "";
                    xWorkSheet.Cells[i_row, 36] = "";
                }

                // Writes the filled copy to sfile, leaving the template file untouched. With
                // alerts off, an existing file at that path is replaced without a prompt.
                xWorkBook.SaveAs(sfile);
                xWorkBook.Close();

                // Quit runs in the finally block, also when an exception is thrown earlier.
                }
                finally
                {
                    xApplication.Quit();
                }

            }

            return 1;
        }
    }
}
