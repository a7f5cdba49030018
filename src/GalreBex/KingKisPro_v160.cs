/*
 * Turns the grid's ledger rows into a voucher-import table for the target finance package. Export
 * copies the DataGridView into a DataTable through GetDgvToTable and passes it to
 * Interface_File_Kd160. That method builds a table from the columnTypes schema, adds a row of
 * Chinese column captions, maps each source row to one output row and hands the result to
 * ExportFile. Account names come from the subject table returned by MideVelDao.GetSheetBaseConfig,
 * matched on the trimmed account code. Nothing is exported when the source has no rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace midevel.GalreBex
{
	public class KingKisPro_v160 : MideVel_Class
	{

		/// <summary>
		/// Display label and class name joined by '*'; the part after the asterisk matches this
		/// class's name.
		/// </summary>
		public static string FinanceType = "金蝶KIS专业版V16.0*KingKisPro_v160";


		public override bool Export(DataGridView dgv)
		{
			// Sets the inherited headflag before the table is built and exported; the Ultimate
			// exporter does not set it.
			headflag = "0";
			//明细帐（总帐）
			Interface_File_Kd160(GetDgvToTable(dgv));
			return true;
		}

		/// <summary>
		/// 生成金蝶kis专业版v16.0接口文件
		/// </summary>
		public void Interface_File_Kd160(DataTable dt)
		{
			//序号
			Int32 serialNo = 0;
			//科目代码，科目名称
			string Code="", Name = "";

            // Each triple is column name, type name and length, with the length empty for
            // non-string types. CreateDT builds the output table from these triples, so every
            // column assigned below must be listed here.
            columnTypes = new string[,] { { "fposted", "String", "80" },
                                  { "fchecked", "String", "80" },
                                  { "fprepared", "String", "80" },
                                  { "fdate", "DateTime", "" },
                                  { "fperiod", "Decimal", "" },
                                  { "fgroup", "String", "10" },
                                  { "fexp", "String", "80" },
                                  { "facctid", "String", "40" },
                                  { "facctname", "String", "80" },
                                  { "fcoin", "String", "10" },
                                  { "fexchrate", "Decimal", "" },
                                  { "famount", "Decimal", ""},
                                  { "fdebit", "Decimal", "" },
                                  { "fcredit", "Decimal", "" },
                                  { "fmanager", "String", "80" },
                                  { "fapprover", "String", "80" },
                                  { "fcashier", "String", "80" },
                                  { "fchecker", "String", "80" },
                                  { "foper", "String", "80" },
                                  { "fhandler", "String", "80" },
                                  { "fmemo", "String", "80" },
                                  { "fsettle", "String", "80" },
                                  { "fsettleno", "String", "80" },
                                  { "fqty", "Decimal","" },
                                  { "fprice", "Decimal", "" },
                                  { "freference", "String", "80" },
                                  { "ftransdate", "DateTime", "" },
                                  { "ftrans", "String", "80" },
                                  { "fattchment", "Decimal", "" },
                                  { "fserialno", "Int32","" },
                                  { "funitname", "String", "80" },
                                  { "fparameter", "String", "80" }
                         };

			//创建凭证字的DataTable目录
			DataTable MaxVoucherNumDt = CreateDT(MideVelParm.FileName, columnTypes);

			// The output table already exists at this point, but with no source rows the user only
			// gets a message and ExportFile is never called.
			if (dt.Rows.Count <= 0)
			{
				MessageBox.Show("没有有效数据可以生成接口文件！", "提示信息");
				return;
			}
			else
			{
				string sMsg = "";
				//科目基础信息
				DataTable dtSubBase = MideVelDao.GetSheetBaseConfig("%", "05", ref sMsg);
				//项目类型设置
				DataTable dtProType = MideVelDao.GetProjectTypeList(ref sMsg);

				DataRow[] drpt = dtProType.Select("ProType_id = '01'");
				if (drpt.Length > 0)
				{
					string ncust = drpt[0]["protype_voucher"].ToString();
				}

				drpt = dtProType.Select("ProType_id = '02'");
				if (drpt.Length > 0)
				{
					string nsup = drpt[0]["protype_voucher"].ToString();
				}

				drpt = dtProType.Select("ProType_id = '03'");
				if (drpt.Length > 0)
				{
					string ndept = drpt[0]["protype_voucher"].ToString();
				}

				drpt = dtProType.Select("ProType_id = '04'");
				if (drpt.Length > 0)
				{
					string nstock = drpt[0]["protype_voucher"].ToString();
				}



				// The first row holds Chinese column captions rather than data, so the table
				// handed to ExportFile starts with this row ahead of the vouchers.
				DataRow captionRow = MaxVoucherNumDt.NewRow();
				captionRow["fposted"] = "审核";
				captionRow["fchecked"] = "复核";
				captionRow["fprepared"] = "过账";
				captionRow["fdate"] = "日期";
				captionRow["fperiod"] = "会计期间";
				captionRow["fgroup"] = "凭证字号";
				captionRow["fexp"] = "摘要";
				captionRow["facctid"] = "科目代码";
				captionRow["facctname"] = "科目名称";
				captionRow["fcoin"] = "币别";
				captionRow["fexchrate"] = "汇率";
				captionRow["famount"] = "原币金额";
				captionRow["fdebit"] = "借方";
				captionRow["fcredit"] = "贷方";
				captionRow["fmanager"] = "制单";
				captionRow["fapprover"] = "审核人";
				captionRow["fcashier"] = "出纳人";
				captionRow["fchecker"] = "核准";
				captionRow["foper"] = "过账人";
				captionRow["fhandler"] = "经办";
				captionRow["fmemo"] = "批注";
				captionRow["fsettle"] = "结算方式";
				captionRow["fsettleno"] = "结算号";
				captionRow["fqty"] = "数量";
				captionRow["fprice"] = "单价";
				captionRow["freference"] = "参考信息";
				captionRow["ftransdate"] = "业务日期";
				captionRow["ftrans"] = "往来业务";
				captionRow["fattchment"] = "附件数";
				captionRow["fserialno"] = "序号";
				captionRow["funitname"] = "系统模块";
				captionRow["fparameter"] = "业务描述";

				MaxVoucherNumDt.Rows.Add(captionRow);

				for (int i = 0; i < dt.Rows.Count; i++)
				{
					// Incremented before use, so the first data row gets serial 1 and the caption
					// row gets none.
					serialNo++;
					DataRow dr = dt.Rows[i];

					DataRow rows = MaxVoucherNumDt.NewRow();

					rows["fposted"] = "";
					rows["fchecked"] = "";
					rows["fprepared"] = "";
					rows["fdate"] = MideVelParm.VoucherDate;  //凭证日期
					rows["fperiod"] = dr["fperiod"];           //会计期间
					// Voucher word and number are joined with a hyphen, so group "A" and number 12
					// give "A-12".
					rows["fgroup"] = dr["fgroup"] + "-" + dr["fnum"];         //凭证字号
					rows["fexp"] = dr["fexp"];

					Code = dr["facctid"].ToString().Trim();

					// The trimmed code goes into the filter inside quotes. The first matching
					// subject supplies the name, and a code with no match leaves the name empty.
					DataRow[] drs = dtSubBase.Select("Subject_ID='" + Code + "'");
					if (drs != null && drs.Length > 0)
					{
						Name = drs[0]["Subject_Name"].ToString().Trim();
					}
					else
					{
						Name = "";
					}

					rows["facctid"] = Code;
					rows["facctname"] = Name;
					// Currency is fixed and the rate is 1, so the original amount equals the local
					// debit or credit.
					rows["fcoin"] = "人民币";       //币别
					rows["fexchrate"] = "1";   //汇率
					// The original-currency amount follows the direction flag. "D" takes the debit
					// and "C" the credit, so fdc "C" with credit 50 gives 50. Any other flag
					// leaves famount unset.
					if (dr["fdc"].ToString() == "D")
					{
						rows["famount"] = dr["fdebit"];    //原币金额
					}
					else if (dr["fdc"].ToString() == "C")
					{
						rows["famount"] = dr["fcredit"];
					}
					rows["fdebit"] = dr["fdebit"];     //借方
					rows["fcredit"] = dr["fcredit"];     //贷方
					rows["fmanager"] = "";
					rows["fapprover"] = "";
					rows["fcashier"] = "";
					rows["fchecker"] = "";
					rows["foper"] = "";
					rows["fhandler"] = "";
					rows["fmemo"] = "";
					rows["fsettle"] = "";
					rows["fsettleno"] = "";
					rows["fqty"] = "0";    //数量
					rows["fprice"] = "0";        //单价
					rows["freference"] = "0";  //参考信息
					// Business date is the moment of export, not the voucher date used for fdate.
					rows["ftransdate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
					rows["ftrans"] = "";
					rows["fattchment"] = 0;  //附件数
					rows["fserialno"] = serialNo;
					rows["funitname"] = "";
					rows["fparameter"] = "";

					MaxVoucherNumDt.Rows.Add(rows);
				}
				// The caption row and all data rows reach ExportFile together, in the order they
				// were added.
				ExportFile(MaxVoucherNumDt);

			}

		}
	}
}
