/*
 * Builds a voucher-import table for the Ultimate edition of the target finance package from the
 * grid's ledger rows. Export copies the DataGridView into a DataTable, and
 * Interface_File_KISUltimate maps each source row to one output row before handing the table to
 * ExportFile. The protype_voucher values of project types 01 to 04 are read first, so that each
 * row's three class slots can be folded into a single FItem string. Entry IDs count within runs of
 * rows that share a voucher number, so the input must keep each voucher's lines together. Unlike
 * the professional exporter, there is no caption row and no check for empty input.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace midevel.GalreBex
{
	internal class KingKis_Ultimate : MideVel_Class
	{

		/// <summary>
		/// Uses the same label*class-name form as the other exporter's FinanceType.
		/// </summary>
		public static string FinanceType = "金蝶KIS旗舰版*KingKis_Ultimate";

		public override bool Export(DataGridView dgv)
		{
			//明细帐（总帐）
			Interface_File_KISUltimate(GetDgvToTable(dgv));
			return true;
		}

		/// <summary>
		/// 生成金蝶KIS旗舰版接口文件
		/// </summary>
		public void Interface_File_KISUltimate(DataTable dt)
		{
			// The sclstype, sclsid and sclsname variables hold the current class slot. The scus,
			// ssup, sdept and sstock variables hold the voucher values of project types 01 to 04
			// and stay empty when a type is missing.
			string sclstype = "";
			string scus = "";
			string ssup = "";
			string sdept = "";
			string sstock = "";
			string sclsid = "";
			string sclsname = "";
			string item = "";
			// lastfnum carries the previous row's voucher number across iterations, so ID can
			// count entries within a voucher.
			string fnum = "", code, name, lastfnum = "";
			int ID = 0;
			decimal famount = 0;

            // Each triple is name, type and length, passed to CreateDT. FTransDate is a string
            // column here, so it receives a formatted date rather than a DateTime.
            columnTypes = new string[,] { { "FDate", "DateTime", "" },
                                 {"FYear", "Decimal", "" } ,
                                 { "FPeriod", "Decimal", "" },
                                 { "FGroupID", "String", "10" },
                                 { "FNumber", "Decimal", "" },
                                 { "FAccountNum", "String", "80" },
                                 { "FAccountName", "String", "80" },
                                 { "FCurrencyNum", "String", "80" },
                                 { "FCurrencyName", "String", "80" },
                                 { "FAmountFor", "Decimal", "" },
                                 { "FDebit", "Decimal", "" },
                                 { "FCredit", "Decimal", "" },
                                 { "FPreparerID", "String", "80" },
                                 { "FCheckerID", "String", "80" },
                                 { "FApproveID", "String", "80" },
                                 { "FCashierID", "String", "80" },
                                 { "FHandler", "String", "80" },
                                 { "FSettleTypeID", "String", "80" },
                                 { "FSettleNo", "String", "80" },
                                 { "FExplanation", "String", "80" },
                                 { "FQuantity", "Decimal", "" },
                                 { "FMeasureUnitID", "String", "80" },
                                 { "FUnitPrice", "Decimal", "" },
                                 { "FReference", "String", "80" },
                                 { "FTransDate", "String", "80" },
                                 { "FTransNo", "String", "80" },
                                 { "FAttachments", "Decimal", "" },
                                 { "FSerialNum", "Decimal", "" },
                                 { "FObjectName", "String", "80" },
                                 { "FParameter", "String", "80" },
                                 { "FExchangeRate", "Decimal", ""},
                                 { "FEntryID", "Decimal", "" },
                                 {"FItem","String","200"},
                                 {"FPosted","Decimal",""},
                                 {"FInternalInd","String","80"},//预约号
                                 {"FCashFlow","String","80"}//现金流量
                        };

			DataTable MaxVoucherNumDt = CreateDT(MideVelParm.FileName, columnTypes);

			string sMsg = "";
			//科目基础信息
			DataTable dtSubBase = MideVelDao.GetSheetBaseConfig("%", "05", ref sMsg);
			//项目类型设置
			DataTable dtProType = MideVelDao.GetProjectTypeList(ref sMsg);

			//cus
			DataRow[] drpt = dtProType.Select("ProType_id = '01'");
			if (drpt.Length > 0)
			{
				scus = drpt[0]["protype_voucher"].ToString().Trim();
			}
			//sup
			drpt = dtProType.Select("ProType_id = '02'");
			if (drpt.Length > 0)
			{
				ssup = drpt[0]["protype_voucher"].ToString().Trim();
			}
			//dept
			drpt = dtProType.Select("ProType_id = '03'");
			if (drpt.Length > 0)
			{
				sdept = drpt[0]["protype_voucher"].ToString().Trim();
			}
			//stock
			drpt = dtProType.Select("ProType_id = '04'");
			if (drpt.Length > 0)
			{
				sstock = drpt[0]["protype_voucher"].ToString().Trim();
			}

			// Empties the table CreateDT returned, so only rows added in the loop reach
			// ExportFile. With no source rows, an empty table is still exported.
			MaxVoucherNumDt.Rows.Clear();

			for (int i = 0; i < dt.Rows.Count; i++)
			{
				DataRow rows = MaxVoucherNumDt.NewRow();
				rows["FDate"] = MideVelParm.VoucherDate;
				// The year is the first four characters of VoucherDate. That string must begin
				// with a four-digit year, or Substring or Convert.ToInt32 throws.
				rows["FYear"] = Convert.ToInt32(MideVelParm.VoucherDate.Substring(0, 4));
				rows["FPeriod"] = dt.Rows[i]["fperiod"];
				rows["FGroupID"] = dt.Rows[i]["fgroup"].ToString().Trim();

				fnum = dt.Rows[i]["fnum"].ToString().Trim();
				rows["FNumber"] = fnum;
				code = dt.Rows[i]["facctid"].ToString().Trim();

				// An account code with no match in the subject table exports with an empty name.
				name = dtSubBase.Select("Subject_ID='" + code.Replace("'", "''") + "'").Select(r => r["Subject_Name"].ToString().Trim()).FirstOrDefault() ?? "";

				rows["FAccountNum"] = code;
				rows["FAccountName"] = name;

				rows["FCurrencyNum"] = "RMB";
				rows["FCurrencyName"] = "人民币";

				// The original amount is credit plus debit, which for a one-sided line is just
				// that side: debit 120 and credit 0 give 120. A DBNull in either column makes
				// Convert.ToDecimal throw.
				famount =Convert.ToDecimal(dt.Rows[i]["fcredit"]) + Convert.ToDecimal(dt.Rows[i]["fdebit"]);

				rows["FAmountFor"] = famount;
				rows["FDebit"] = Convert.ToDecimal(dt.Rows[i]["fdebit"]);
				rows["FCredit"] = Convert.ToDecimal(dt.Rows[i]["fcredit"]);
				// The preparer is taken from the source's fprepare column; the other reviewer and
				// approver fields stay blank.
				rows["FPreparerID"] = dt.Rows[i]["fprepare"].ToString().Trim();
				rows["FCheckerID"] = "";
				rows["FApproveID"] = "";
				rows["FCashierID"] = "";
				rows["FHandler"] = "";
				rows["FSettleTypeID"] = "*";
				rows["FSettleNo"] = "";
				rows["FExplanation"] = dt.Rows[i]["fexp"].ToString().Trim();
				rows["FQuantity"] = 0;
				rows["FMeasureUnitID"] = "";
				rows["FUnitPrice"] = 0;
				rows["FReference"] = "";
				// Business date is today's date at export time, formatted without a time part.
				rows["FTransDate"] = DateTime.Now.ToString("yyyy-MM-dd");
				rows["FTransNo"] = "";
				rows["FAttachments"] = 0;
				// The serial number is the zero-based source row index, unlike the professional
				// exporter's count that starts at 1.
				rows["FSerialNum"] = i;
				rows["FObjectName"] = "";
				rows["FParameter"] = "";
				rows["FExchangeRate"] = 1;

				// Only fnum is compared, so voucher numbers 5, 5, 7, 5 in consecutive rows give
				// entry IDs 0, 1, 0, 0. A voucher whose lines are not adjacent restarts at 0.
				if (lastfnum == "" || lastfnum != fnum)
				{
					ID = 0;
				}
				else if (lastfnum != "" && lastfnum == fnum)
				{
					ID++;
				}

				lastfnum = fnum;
				rows["FEntryID"] = ID;
				// Reset for each row, so class entries from one row never carry into the next.
				item = "";

				// The three class slots are matched in order; an empty slot, or one matching none
				// of the four types, adds nothing.
				for (int j = 1; j <= 3; j++)
				{
					sclstype = dt.Rows[i]["fclsname" + j.ToString()].ToString().Trim();
					sclsid = dt.Rows[i]["fobjid" + j.ToString()].ToString().Trim();
					sclsname = dt.Rows[i]["fobjname" + j.ToString()].ToString().Trim();
					// Empty types are skipped before any comparison, so a project-type value that
					// stayed empty can never match.
					if (sclstype == "") continue;

					// Branches are tried in order, so if two project types share a voucher value,
					// the earlier branch wins.
					if (sclstype == scus)
					{
						item = item + "||客户---" + sclsid + "---" + sclsname ?? "";
						continue;
					}
					else if (sclstype == ssup)
					{
						item = item + "||供应商---" + sclsid + "---" + sclsname ?? "";
						continue;
					}
					else if (sclstype == sstock)
					{
						item = item + "||部门---" + sclsid + "---" + sclsname ?? "";
						continue;
					}
					else if (sclstype == sdept)
					{
						item = item + "||仓库---" + sclsid + "---" + sclsname ?? "";
						continue;
					}
				}
				// Each match adds a leading "||". Dropping the first two characters leaves entries
				// joined by "||", so two matches become "label---id---name||label---id---name".
				if (item.Length > 2)
				{
					item = item.Substring(2, item.Length - 2);
				}

				rows["FItem"] = item;
				rows["FPosted"] = 0;
				rows["FInternalInd"] = "";
				rows["FCashFlow"] = "";

				MaxVoucherNumDt.Rows.Add(rows);
			}
			// The finished table goes to ExportFile with data rows only, in source order.
			ExportFile(MaxVoucherNumDt);

		}
	}
}
