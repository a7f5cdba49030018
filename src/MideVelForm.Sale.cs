/*
 * Turns the sale rows in dt_saletmp into accounting voucher lines in dt_export for the sheet type
 * picked in cbx_sheet. The method loads the sheet's payment list and its configuration tables
 * through MideVelDao, calls CheckPoolPay, then reads dt_saletmp. It walks every configured subject
 * and each of its detail subjects, builds a row filter from the subject's kind, and gets filter
 * conditions from Account. It then sums the matching sale rows by date and writes one debit or
 * credit line per group, merging lines that share subject and auxiliary items. Form fields hold
 * the shared state: dt_export, dt_saletmp, itemcls_fliter, the transall and autotrans flags, and
 * the two progress bars.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace midevel
{
    public partial class MideVelForm : Form
    {
        /// <summary>
        /// Returns false when no sheet type is selected, when subject or sheet settings are
        /// missing, when dt_saletmp is empty, or when a detail subject has no base row; otherwise
        /// true, even if no line was written.
        /// </summary>
        private bool TranVoucher_Sale()
		{
			// Passed by ref to every MideVelDao call so each can report a message.
			string msg = "";
			// Reset first so a filter from an earlier run stays empty when this run finds no item
			// classes.
			this.itemcls_fliter = "";
			string sheetType = Convert.ToString(this.cbx_sheet.SelectedValue);
			bool result;
			if (string.IsNullOrWhiteSpace(sheetType))
			{
				result = false;
			}
			else
			{
				// In a transall run, lines from earlier calls stay in dt_export and numbering
				// continues from them; otherwise the export table and its grid start empty.
				if (!this.transall)
				{
					this.dt_export.Rows.Clear();
					this.dgv_export.Rows.Clear();
				}
				sheetType = sheetType.Trim();
				// XLS 版单据类型为小写的 itemsale，按销售数据（_s 列）处理
				string sheetCode = sheetType.ToLower() == "itemsale" ? "ItemSale" : sheetType;
				string sheetName = this.cbx_sheet.Text;
				// Both bounds keep a trailing space after the date and are passed to GetSheetList
				// as text.
				string dateFrom = this.dtp_from.Value.ToString("yyyy-MM-dd ");
				string dateTo = this.dtp_to.Value.ToString("yyyy-MM-dd ");
				// A branch setting of "*" becomes "%", the same value this method passes to
				// GetSheetBaseConfig to ask for all entries.
				string branchFilter = (this.branchnos == "*") ? "%" : this.branchnos;
				branchFilter = branchFilter.Trim();
				sheetType = sheetType.Trim();
				// The sheet list supplies the pay_way, oper_date, branch_no and pay_amount columns
				// that payment subjects read; a null result becomes an empty table so the Select
				// calls below still work.
				DataTable sheetList = MideVelDao.GetSheetList("G", branchFilter, sheetType, "", dateFrom, dateTo, ref msg);
				if (sheetList == null)
				{
					sheetList = new DataTable();
				}
				// By default every sheet-list row counts as a payment row; each payment subject
				// replaces this set with its own pay-way filter.
				DataRow[] payRows = sheetList.Select("1=1");
				// Config 03 gives the sheet settings (voucher_word is read from row 0), 04 gives
				// the subjects to post, and 16 gives the map from business codes to accounting
				// project ids.
				DataTable sheetConfig = MideVelDao.GetSheetBaseConfig(sheetType, "03", ref msg);
				DataTable subjectList = MideVelDao.GetSheetBaseConfig(sheetType, "04", ref msg);
				DataTable projectMap = MideVelDao.GetSheetBaseConfig("%", "16", ref msg);
				if (subjectList == null || subjectList.Rows.Count <= 0)
				{
					if (!this.transall)
					{
						MessageBox.Show("单据科目列表数据没有数据！", "提示信息");
					}
					result = false;
				}
				else if (sheetConfig == null || sheetConfig.Rows.Count <= 0)
				{
					if (!this.transall)
					{
						MessageBox.Show("单据设置信息没有数据！", "提示信息");
					}
					result = false;
				}
				else
				{
					// CheckPoolPay runs before dt_saletmp is read, and the row count is taken
					// after it returns.
					this.CheckPoolPay();
					if (this.dt_saletmp.Rows.Count == 0)
					{
						// The message is suppressed in both batch and automatic modes; the method
						// still returns false.
						if (!this.transall && !this.autotrans)
						{
							MessageBox.Show("单据信息没有数据！", "提示信息");
						}
						result = false;
					}
					else
					{
						StringBuilder clsBuilder = new StringBuilder();
						for (int i = 0; i < this.dt_saletmp.Rows.Count; i++)
						{
							// Rows with an empty sheet_date and subtotal rows (sheet_date
							// containing 小计) add no item class.
							if (Convert.ToString(this.dt_saletmp.Rows[i]["sheet_date"]) != "" && !Convert.ToString(this.dt_saletmp.Rows[i]["sheet_date"]).Contains("小计"))
							{
								for (int j = 0; j < this.dt_saletmp.Columns.Count; j++)
								{
									if (this.dt_saletmp.Columns[j].ColumnName == "item_clsno_s" && Convert.ToString(this.dt_saletmp.Rows[i][j]) != "")
									{
										// Each class code is wrapped in single quotes and followed
										// by a comma, giving text such as '01','02', which is
										// turned into a list below.
										clsBuilder.Append("'" + Convert.ToString(this.dt_saletmp.Rows[i][j]) + "',");
									}
								}
							}
						}
						if (clsBuilder.ToString().TrimEnd() != "")
						{
							// Builds a DataTable filter such as jxc_id in ('01','02'); the
							// Substring drops the trailing comma. TrimEnd trims whitespace only,
							// so the comma is still the last character.
							this.itemcls_fliter = "jxc_id in (" + clsBuilder.ToString().TrimEnd().Substring(0, clsBuilder.ToString().TrimEnd().Length - 1) + ")";
						}
						// This sorted set is replaced by a per-condition selection before any line
						// is written.
						DataRow[] saleRows = this.dt_saletmp.Select("1=1", "oper_date_s asc,branch_no_s asc,item_no_s asc");
						// Rewrites department_s in dt_saletmp in place, from the business code
						// (jxc_id) to the project id of every type-04 mapping. Mappings apply in
						// table order, so if one mapping's project id equals a later mapping's
						// jxc_id, the later one rewrites the value again. Department lookups
						// further down search by project_id for this reason.
						DataRow[] deptMaps = projectMap.Select("project_type = '04'");
						for (int k = 0; k < deptMaps.Length; k++)
						{
							DataRow mapRow = deptMaps[k];
							string jxcId = mapRow["jxc_id"].ToString().Trim();
							string deptProjectId = mapRow["project_id"].ToString().Trim();
							DataRow[] allSales = this.dt_saletmp.Select("1=1");
							for (int l = 0; l < allSales.Length; l++)
							{
								DataRow saleRow = allSales[l];
								if (jxcId == saleRow["department_s"].ToString())
								{
									saleRow["department_s"] = deptProjectId;
								}
							}
						}
						int projectCount = 0;
						long lastVoucherNum = 0L;
						// The voucher word comes from the first sheet-settings row and is swapped
						// for Project_Word when config 37 has a row with the same voucher_word.
						string voucherWord = sheetConfig.Rows[0]["voucher_word"].ToString();
						DataRow[] wordRows = MideVelDao.GetSheetBaseConfig("%", "37", ref msg).Select("voucher_word ='" + voucherWord + "'");
						if (wordRows.Length != 0)
						{
							voucherWord = wordRows[0]["Project_Word"].ToString();
						}
						// Numbering continues from the highest numorder already in dt_export,
						// which only has rows when transall kept earlier output.
						if (this.dt_export != null && this.dt_export.Rows.Count > 0)
						{
							lastVoucherNum = (int)this.dt_export.Select(" 1 = 1", "numorder DESC")[0]["numorder"];
						}
						// One string column of row-filter conditions, filled by Account for each
						// detail subject and reused across all subjects.
						DataTable conditionTable = new DataTable();
						conditionTable.Columns.Add("condition", typeof(string));
						int subjectIndex = 0;
						foreach (DataRow subjectRow in subjectList.Rows)
						{
							subjectIndex++;
							// Integer percent, held at 80 on the last subject until its work ends.
							// With 4 subjects the bar shows 25, 50, 75, then 80, and it moves to
							// 100 after the last subject finishes.
							if (100 * subjectIndex / subjectList.Rows.Count == 100)
							{
								SetProgressBar(80);
							}
							else
							{
								SetProgressBar(100 * subjectIndex / subjectList.Rows.Count);
							}
							string subjectId = subjectRow["subject_id"].ToString();
							string direction = subjectRow["direction"].ToString();
							string moneyType = subjectRow["moneytype"].ToString();
							string taxType = subjectRow["taxtype"].ToString();
							// Auxiliary type definitions for the top subject; lines for its detail
							// subjects resolve protype names from this table.
							DataTable protypeList = MideVelDao.GetSheetBaseConfig(subjectId, "15", ref msg);
							DataTable subjectTable = MideVelDao.GetSheetBaseConfig("%", "05", ref msg);
							DataTable subjectDetails = subjectTable.Copy();
							// SubjectDetail gets the full subject table, a copy of it by ref, and
							// the top subject id; whatever rows it leaves in subjectDetails are
							// the subjects posted below.
							this.SubjectDetail(subjectTable, ref subjectDetails, subjectId);
							subjectDetails.Select("1=1", "subject_id asc");
							foreach (DataRow detailRow in subjectDetails.Rows)
							{
								string filter = "";
								// From here subjectId names the detail subject, and that id is
								// written to facctid and used to merge lines.
								subjectId = detailRow["subject_id"].ToString();
								subjectTable = MideVelDao.GetSheetBaseConfig(subjectId, "05", ref msg);
								if (subjectTable == null || subjectTable.Rows.Count <= 0)
								{
									// Returning here leaves the lines already added to dt_export
									// in place.
									result = false;
									return result;
								}
								subjectTable.Rows[0]["subject_name"].ToString();
								string subjectAbout = subjectTable.Rows[0]["subject_about"].ToString();
								// Subjects with no subject_about are skipped. S subjects run only
								// when "ITEMSALE" contains the upper-cased sheet type, as for
								// itemsale or ItemSale.
								if (subjectAbout != "" && (subjectAbout != "S" || "ItemSale".ToUpper().Contains(sheetType.ToUpper())))
								{
									DataTable filterConfig;
									DataRow[] selectedRows;
									int i;
									if (subjectAbout == "I")
									{
										filterConfig = MideVelDao.GetSheetBaseConfig(subjectId, "08", ref msg);
										if (filterConfig == null || filterConfig.Rows.Count <= 0)
										{
											continue;
										}
										StringBuilder builder = new StringBuilder();
										builder.Append("");
										foreach (DataRow clsRow in filterConfig.Rows)
										{
											builder.Append("'" + clsRow["itemcls_id"].ToString() + "',");
										}
										filter = "item_clsno_s in( " + builder.ToString().Substring(0, builder.ToString().Length - 1) + ")";
									}
									else if (subjectAbout == "B")
									{
										// B subjects limit rows to the branches flagged is_select
										// in config 27. If none is flagged, filter stays empty and
										// all rows pass.
										filterConfig = MideVelDao.GetSheetBaseConfig(subjectId, "27", ref msg);
										if (filterConfig == null || filterConfig.Rows.Count <= 0)
										{
											continue;
										}
										selectedRows = filterConfig.Select("is_select ='1'");
										if (selectedRows.Length != 0)
										{
											StringBuilder builder = new StringBuilder();
											builder.Append("");
											for (i = 0; i < selectedRows.Length; i++)
											{
												DataRow branchRow = selectedRows[i];
												builder.Append(" (branch_no_s = '" + branchRow["branch_no"].ToString() + "') or ");
											}
											// Dropping the last three characters removes the
											// trailing "or ", so one branch gives ( (branch_no_s =
											// 'x') ).
											filter = "( " + builder.ToString().Substring(0, builder.ToString().Length - 3) + ")";
										}
									}
									else if (subjectAbout == "T" || subjectAbout == "S")
									{
										// T subjects match item_pmrate_s and S subjects match
										// item_smrate_s against the selected rates in config 09. A
										// rate of 0.13 is formatted as "13.00%", so the sale data
										// must carry rates in that text form.
										filterConfig = MideVelDao.GetSheetBaseConfig(subjectId, "09", ref msg);
										if (filterConfig == null || filterConfig.Rows.Count <= 0)
										{
											continue;
										}
										selectedRows = filterConfig.Select("is_select ='1'");
										if (selectedRows.Length == 0)
										{
											continue;
										}
										StringBuilder builder = new StringBuilder();
										builder.Append("");
										for (i = 0; i < selectedRows.Length; i++)
										{
											DataRow rateRow = selectedRows[i];
											if (subjectAbout == "T")
											{
												builder.Append(" (item_pmrate_s = '" + Km_ConverHelper.StrToDecimal(rateRow["taxrate"].ToString()).ToString("0.00%") + "') or ");
											}
											else
											{
												builder.Append(" (item_smrate_s = '" + Km_ConverHelper.StrToDecimal(rateRow["taxrate"].ToString()).ToString("0.00%") + "') or ");
											}
										}
										filter = "( " + builder.ToString().Substring(0, builder.ToString().Length - 3) + ")";
									}
									else if (subjectAbout == "M")
									{
										// M subjects limit rows to the pool flags selected in
										// config 14; an empty selection leaves no filter.
										filterConfig = MideVelDao.GetSheetBaseConfig(subjectId, "14", ref msg);
										selectedRows = filterConfig.Select("is_select ='1'");
										if (selectedRows.Length != 0)
										{
											StringBuilder builder = new StringBuilder();
											builder.Append("");
											for (i = 0; i < selectedRows.Length; i++)
											{
												DataRow poolRow = selectedRows[i];
												builder.Append(" '" + poolRow["pool_flag"].ToString() + "',");
											}
											filter = " pool_flag_s in ( " + builder.ToString().Substring(0, builder.ToString().Length - 1) + ")";
										}
									}
									else if (subjectAbout == "P")
									{
										// P subjects do not filter sale rows; they pick the
										// payment rows whose amounts replace the sale totals.
										bool hasPoolPay = false;
										filterConfig = MideVelDao.GetSheetBaseConfig(subjectId, "06", ref msg);
										if (filterConfig == null || filterConfig.Select("is_select ='1'").Length == 0)
										{
											continue;
										}
										if (filterConfig != null)
										{
											DataRow[] payWays = filterConfig.Select("is_select ='1'");
											if (payWays.Length != 0)
											{
												StringBuilder builder = new StringBuilder();
												string payFilter = "";
												builder.Append("");
												for (i = 0; i < payWays.Length; i++)
												{
													DataRow payWayRow = payWays[i];
													// XD, or pay way 1 when VsersionSet is BLD, also
													// brings in every two-character pay way that starts
													// with X or T, except TG and TA. XA and T5 qualify;
													// TG and X12 do not.
													if (payWayRow["pay_way"].ToString().Trim() == "XD" || (MideVelParm.VsersionSet == "BLD" && payWayRow["pay_way"].ToString().Trim() == "1"))
													{
														hasPoolPay = true;
													}
													builder.Append(" '" + payWayRow["pay_way"].ToString() + "',");
												}
												payFilter = " pay_way in ( " + builder.ToString().Substring(0, builder.ToString().Length - 1) + ")";
												if (hasPoolPay)
												{
													payFilter += "  or (len(TRIM(pay_way))=2 and (SUBSTRING(pay_way,1,1)='X'or SUBSTRING(pay_way,1,1)='T') and (pay_way not in ('TG','TA')))";
												}
												// payRows is a method-level variable, set here for
												// each payment subject; a subject with no pay way
												// selected is skipped above.
												payRows = sheetList.Select(payFilter, "pay_way asc ");
											}
										}
									}
									else if (subjectAbout == "K")
									{
										// K subjects match bank_no_s and Y subjects match
										// money_no_s, and both read their choices from config 30.
										filterConfig = MideVelDao.GetSheetBaseConfig(subjectId, "30", ref msg);
										if (filterConfig == null || filterConfig.Rows.Count <= 0)
										{
											continue;
										}
										selectedRows = filterConfig.Select("is_select ='1'");
										if (selectedRows.Length == 0)
										{
											continue;
										}
										StringBuilder builder = new StringBuilder();
										builder.Append("");
										for (i = 0; i < selectedRows.Length; i++)
										{
											DataRow bankRow = selectedRows[i];
											builder.Append(" (bank_no_s = '" + bankRow["bank_no"].ToString() + "') or ");
										}
										filter = "( " + builder.ToString().Substring(0, builder.ToString().Length - 3) + ")";
									}
									else if (subjectAbout == "Y")
									{
										filterConfig = MideVelDao.GetSheetBaseConfig(subjectId, "30", ref msg);
										if (filterConfig == null || filterConfig.Rows.Count <= 0)
										{
											continue;
										}
										selectedRows = filterConfig.Select("is_select ='1'");
										if (selectedRows.Length == 0)
										{
											continue;
										}
										StringBuilder builder = new StringBuilder();
										builder.Append("");
										for (i = 0; i < selectedRows.Length; i++)
										{
											DataRow moneyRow = selectedRows[i];
											builder.Append(" (money_no_s = '" + moneyRow["money_no"].ToString() + "') or ");
										}
										filter = "( " + builder.ToString().Substring(0, builder.ToString().Length - 3) + ")";
									}
									// Reset for each detail subject. The number used for its lines
									// depends on the OneVoucherNum setting below.
									long voucherNum = 0L;
									DataTable subjectProtypes = MideVelDao.GetSheetBaseConfig(subjectId, "07", ref msg);
									// Account fills conditionTable from this subject's auxiliary
									// types and sheetCode; each condition is run as its own pass
									// over the sale rows.
									this.Account(ref conditionTable, subjectProtypes, sheetCode);
									string condition = "";
									int conditionIndex = 0;
									foreach (DataRow conditionRow in conditionTable.Rows)
									{
										// The 1 ms pause runs once per condition and is applied on
										// every pass.
										System.Threading.Thread.Sleep(1);
										conditionIndex++;
										if (100 * conditionIndex / conditionTable.Rows.Count == 100)
										{
											SetProgressBar2(80);
										}
										else
										{
											SetProgressBar2(100 * conditionIndex / conditionTable.Rows.Count);
										}
										if (filter != "")
										{
											condition = conditionRow["condition"].ToString() + " and " + filter;
										}
										else
										{
											condition = conditionRow["condition"].ToString();
										}
										// Each pass combines the Account condition, the subject
										// filter, and a non-empty sheet_date. The date-first sort
										// is what lets the summing below group rows by date.
										condition += " and sheet_date <> ''";
										saleRows = this.dt_saletmp.Select(condition, "sheet_date asc,branch_no_s asc,item_no_s asc");
										string lastDate = "";
										string sheetDate = "";
										double saleAmt = 0.0;
										double saleCost = 0.0;
										double taxSale = 0.0;
										double taxCost = 0.0;
										string amount = "0";
										for (int m = 0; m < saleRows.Count<DataRow>(); m++)
										{
											sheetDate = saleRows[m]["sheet_date"].ToString();
											// Amounts add up over rows on the same date when the
											// subject has no auxiliary types. With auxiliary types,
											// a row after one that wrote a line starts a fresh total.
											if (lastDate == sheetDate && (subjectProtypes.Rows.Count == 0 || saleRows[m - 1]["item_no_s"].ToString().Trim() == ""))
											{
												saleAmt += Km_ConverHelper.StrToDouble(saleRows[m]["sale_amt_s"]);
												taxCost += Km_ConverHelper.StrToDouble(saleRows[m]["tax_cost_s"]);
												taxSale += Km_ConverHelper.StrToDouble(saleRows[m]["tax_sale_s"]);
												saleCost += Km_ConverHelper.StrToDouble(saleRows[m]["sale_cost_s"]);
											}
											else
											{
												saleAmt = Km_ConverHelper.StrToDouble(saleRows[m]["sale_amt_s"]);
												taxCost = Km_ConverHelper.StrToDouble(saleRows[m]["tax_cost_s"]);
												taxSale = Km_ConverHelper.StrToDouble(saleRows[m]["tax_sale_s"]);
												saleCost = Km_ConverHelper.StrToDouble(saleRows[m]["sale_cost_s"]);
											}
											lastDate = sheetDate;
											amount = "0";
											// A line is written at the last row, at the last row
											// of a date, or at each row with an item number when
											// the subject has auxiliary types. With no auxiliary
											// types, three rows on one date with sale_amt_s 10, 20
											// and 30 give one line based on 60.
											if (m + 1 >= saleRows.Count<DataRow>() || sheetDate != saleRows[m + 1]["sheet_date"].ToString() || (subjectProtypes.Rows.Count != 0 && saleRows[m]["item_no_s"].ToString().Trim() != ""))
											{
												string sheetNo = "PS" + saleRows[m]["branch_no_s"].ToString().Trim() + sheetDate.Substring(0, 4) + sheetDate.Substring(5, 2) + sheetDate.Substring(8, 2);
												// With OneVoucherNum set to YES, every line of the
												// run shares one configured number instead of being
												// counted from the export.
												if (MideVelParm.OneVoucherNum.ToUpper() == "YES")
												{
													if (MideVelParm.InterfaceType == "用友畅捷通T+12.1")
													{
														lastVoucherNum = MideVelParm.NextVoucherNum;
													}
													else
													{
														lastVoucherNum = MideVelParm.FNum;
														voucherNum = lastVoucherNum;
													}
												}
												else
												{
													// NextVoucherNum seeds the count only while
													// dt_export is empty. lastVoucherNum is never
													// increased here, so every line of this call gets
													// the same number, lastVoucherNum + 1, which is
													// NextVoucherNum on an empty export.
													if (MideVelParm.NextVoucherNum != 0L && this.dt_export.Rows.Count <= 0)
													{
														lastVoucherNum = MideVelParm.NextVoucherNum - 1L;
													}
													voucherNum = lastVoucherNum + 1L;
												}
												DataRow entry = this.dt_export.NewRow();
												entry["numorder"] = voucherNum;
												entry["fperiod"] = this.nud_fperiod.Value;
												entry["fgroup"] = voucherWord;
												entry["fnum"] = voucherNum.ToString();
												entry["fexp"] = "前台销售";
												entry["facctid"] = subjectId;
												entry["Fdate"] = Convert.ToDateTime(saleRows[m]["sheet_date"]).ToString("yyyy-MM-dd");
												// Amount choice: T posts tax on cost, S posts tax on
												// sales, and P posts the payments dated the same
												// day. Otherwise moneytype C posts cost and D posts
												// sales, with taxtype H for gross and W for net. For
												// example, sale_amt 113 and tax_sale 13 under D/W
												// gives 100.
												if (subjectAbout == "T")
												{
													amount = taxCost.ToString();
												}
												else if (subjectAbout == "S")
												{
													amount = taxSale.ToString();
												}
												else if (subjectAbout == "P")
												{
													foreach (DataRow payRow in payRows)
													{
														// The payment date and sheet_date are compared as
														// plain strings, so they must have identical text to
														// match.
														if (payRow["oper_date"].ToString() == sheetDate)
														{
															amount = (Km_ConverHelper.StrToDouble(amount) + Km_ConverHelper.StrToDouble(payRow["pay_amount"])).ToString();
														}
													}
												}
												else if (moneyType == "C")
												{
													if (taxType == "H")
													{
														amount = saleCost.ToString();
													}
													else if (taxType == "W")
													{
														amount = (saleCost - taxCost).ToString();
													}
													else
													{
														amount = "0";
													}
												}
												else if (moneyType == "D")
												{
													if (taxType == "H")
													{
														amount = saleAmt.ToString();
													}
													else if (taxType == "W")
													{
														amount = (saleAmt - taxSale).ToString();
													}
													else
													{
														amount = "0";
													}
												}
												else
												{
													amount = "0";
												}
												// 借 marks a debit subject; any other direction is
												// posted as a credit.
												if (direction == "借")
												{
													entry["fdebit"] = Km_ConverHelper.StrToDouble(amount).ToString("0.00");
													entry["fcredit"] = "0.00";
													entry["fdc"] = "D";
												}
												else
												{
													entry["fdebit"] = "0.00";
													entry["fcredit"] = Km_ConverHelper.StrToDouble(amount).ToString("0.00");
													entry["fdc"] = "C";
												}
												entry["ffcyamt"] = Km_ConverHelper.StrToDouble(amount).ToString("0.00");
												// A line whose amount rounds to 0.00 is not added;
												// for example, 0.004 produces no line.
												if (Km_ConverHelper.StrToDouble(amount).ToString("0.00") != "0.00")
												{
													projectCount = 0;
													// Each auxiliary type of the subject fills one
													// numbered set of fclsname, fobjid and fobjname
													// columns. A type with no definition, no matching
													// object in the project map, or an unknown name is
													// skipped.
													if (subjectProtypes != null && subjectProtypes.Rows.Count > 0)
													{
														string objId = "";
														string projectId = "";
														foreach (DataRow protypeRow in subjectProtypes.Rows)
														{
															string protypeId = protypeRow["protype_id"].ToString().TrimEnd();
															DataRow[] protypeRows = protypeList.Select("protype_id ='" + protypeId + "'");
															if (protypeRows.Length != 0)
															{
																string protypeName = protypeRows[0]["protype_name"].ToString().TrimEnd();
																string protypeVoucher = protypeRows[0]["protype_voucher"].ToString().TrimEnd();
																string objName;
																// Customer (客户) and supplier (供应商) both read the
																// sup_no_s and sup_name_s columns; warehouse (仓库)
																// reads the branch and category (类别) reads the item
																// class.
																if (protypeName == "客户")
																{
																	objId = saleRows[m]["sup_no_s"].ToString().TrimEnd();
																	objName = saleRows[m]["sup_name_s"].ToString().TrimEnd();
																}
																else if (protypeName == "供应商")
																{
																	objId = saleRows[m]["sup_no_s"].ToString().TrimEnd();
																	objName = saleRows[m]["sup_name_s"].ToString().TrimEnd();
																}
																else if (protypeName == "仓库")
																{
																	objId = saleRows[m]["branch_no_s"].ToString().TrimEnd();
																	objName = saleRows[m]["branch_name_s"].ToString().TrimEnd();
																}
																else if (protypeName == "类别")
																{
																	objId = saleRows[m]["item_clsno_s"].ToString().TrimEnd();
																	objName = saleRows[m]["item_clsname_s"].ToString().TrimEnd();
																}
																else
																{
																	if (protypeName != "部门")
																	{
																		continue;
																	}
																	// department_s already holds a project id from the
																	// remapping step, so the map is searched by
																	// project_id and only the name is taken from it.
																	projectId = saleRows[m]["department_s"].ToString();
																	DataRow[] deptRows = projectMap.Select("project_id ='" + projectId + "' AND project_type ='" + protypeId + "' ");
																	if (deptRows.Length == 0)
																	{
																		continue;
																	}
																	objName = deptRows[0]["jxc_name"].ToString();
																}
																if (protypeName != "部门")
																{
																	// Other types need a map row with the same code, the
																	// same name and the same type id to get their
																	// project id.
																	protypeRows = projectMap.Select("jxc_id ='" + objId + "' AND jxc_name ='" + objName + "'AND project_type ='" + protypeId + "' ");
																	if (protypeRows.Length == 0)
																	{
																		continue;
																	}
																	projectId = protypeRows[0]["project_id"].ToString();
																}
																// For the Kingdee interfaces each type has a fixed
																// slot (customer 6, supplier 4, warehouse 11,
																// category 12, department 5). projectCount is then
																// set to 15 so the summary below checks slots 1
																// through 15.
																if (MideVelParm.InterfaceType == "金蝶云星空" || MideVelParm.InterfaceType == "金蝶K3Cloud")
																{
																	if (protypeName == "客户")
																	{
																		projectCount = 6;
																	}
																	else if (protypeName == "供应商")
																	{
																		projectCount = 4;
																	}
																	else if (protypeName == "仓库")
																	{
																		projectCount = 11;
																	}
																	else if (protypeName == "类别")
																	{
																		projectCount = 12;
																	}
																	else if (protypeName == "部门")
																	{
																		projectCount = 5;
																	}
																	entry["fclsname" + projectCount.ToString()] = protypeVoucher;
																	entry["fobjid" + projectCount.ToString()] = projectId;
																	entry["fobjname" + projectCount.ToString()] = objName;
																	projectCount = 15;
																}
																else
																{
																	// Other interfaces number slots from 1 in the order
																	// types are found, and a slot is written only if
																	// dt_export has that column.
																	projectCount++;
																	if (this.dt_export.Columns.Contains("fobjid" + projectCount.ToString()))
																	{
																		entry["fclsname" + projectCount.ToString()] = protypeVoucher;
																		entry["fobjid" + projectCount.ToString()] = projectId;
																		entry["fobjname" + projectCount.ToString()] = objName;
																	}
																}
															}
														}
													}
													if (subjectProtypes.Rows.Count > 0)
													{
														// Builds a key such as [cls-id-name][cls-id-name]
														// from the filled slots; the merge below and the
														// warehouse check for payments both read it.
														StringBuilder projectBuilder = new StringBuilder();
														for (int n = 1; n <= projectCount; n++)
														{
															if (this.dt_export.Columns.Contains("fobjid" + projectCount.ToString()) && entry["fobjid" + n.ToString()] != null && entry["fobjid" + n.ToString()].ToString() != "")
															{
																projectBuilder.Append("[" + entry["fclsname" + n.ToString()].ToString().TrimEnd() + "-" + entry["fobjid" + n.ToString()].ToString().TrimEnd() + "-" + entry["fobjname" + n.ToString()].ToString().TrimEnd() + "]");
															}
														}
														entry["project_type"] = projectBuilder.ToString();
													}
													else
													{
														entry["project_type"] = "";
													}
													// With cz_pingzheng set to YES, the branch code and
													// name are added to the voucher word in full-width
													// parentheses, and cz_branch keeps the last such
													// value.
													if (cz_pingzheng == "YES")
													{
														cz_branch = saleRows[m]["branch_no_s"].ToString().TrimEnd() + saleRows[m]["branch_name_s"].ToString().TrimEnd();
														entry["fgroup"] = entry["fgroup"] + "（" + cz_branch + "）";
													}
													this.dt_export.Rows.Add(entry);
													string project_type = entry["project_type"].ToString();
													// When an earlier export row has the same subject,
													// the text 前台销售 and the same project key, the amount
													// is added to that row and the new line is removed.
													// Date and voucher word are not compared, so lines
													// on different days merge. For example, 50.00 then
													// 30.00 leave one row of 80.00 carrying the first
													// row's date.
													for (int r = 0; r < this.dt_export.Rows.Count; r++)
													{
														if (this.dt_export.Rows[r]["facctid"].ToString() == subjectId && this.dt_export.Rows[r]["fexp"].ToString() == "前台销售" && this.dt_export.Rows[r]["project_type"].ToString() == project_type && r < this.dt_export.Rows.IndexOf(entry))
														{
															if (direction == "借")
															{
																this.dt_export.Rows[r]["fdebit"] = Math.Round(Km_ConverHelper.StrToDouble(amount) + Km_ConverHelper.StrToDouble(this.dt_export.Rows[r]["fdebit"]), 2);
															}
															else
															{
																this.dt_export.Rows[r]["fcredit"] = Math.Round(Km_ConverHelper.StrToDouble(amount) + Km_ConverHelper.StrToDouble(this.dt_export.Rows[r]["fcredit"]), 2);
															}
															this.dt_export.Rows[r]["ffcyamt"] = (Km_ConverHelper.StrToDouble(amount) + Km_ConverHelper.StrToDouble(this.dt_export.Rows[r]["ffcyamt"])).ToString("0.00");
															this.dt_export.Rows.Remove(entry);
															break;
														}
													}
													// For a payment subject, each of its rows keyed to a
													// warehouse gets its debit or credit overwritten
													// with the sum of pay_amount over all payment rows
													// for that branch, on every date. ffcyamt keeps the
													// summed sale-side value.
													if (subjectAbout == "P")
													{
														string branchId = "";
														string payTotal = "";
														for (int r = 0; r < this.dt_export.Rows.Count; r++)
														{
															if (this.dt_export.Rows[r]["facctid"].ToString() == subjectId && this.dt_export.Rows[r]["fexp"].ToString() == "前台销售" && this.dt_export.Rows[r]["project_type"].ToString().Contains("仓库"))
															{
																for (int p = 1; p <= projectCount; p++)
																{
																	// Slots are scanned up to the current projectCount;
																	// when several slots are named 仓库, the highest one
																	// wins.
																	if (this.dt_export.Columns.Contains("fobjid" + projectCount.ToString()) && this.dt_export.Rows[r]["fclsname" + p.ToString()] != null && this.dt_export.Rows[r]["fclsname" + p.ToString()].ToString().Trim() == "仓库")
																	{
																		branchId = this.dt_export.Rows[r]["fobjid" + p.ToString()].ToString().TrimEnd();
																	}
																}
																if (branchId != "")
																{
																	payTotal = "0";
																	foreach (DataRow payRow in payRows)
																	{
																		if (payRow["branch_no"].ToString().Trim() == branchId)
																		{
																			payTotal = (Km_ConverHelper.StrToDouble(payTotal) + Km_ConverHelper.StrToDouble(payRow["pay_amount"])).ToString();
																		}
																	}
																	if (direction == "借")
																	{
																		this.dt_export.Rows[r]["fdebit"] = Math.Round(Km_ConverHelper.StrToDouble(payTotal), 2);
																	}
																	else
																	{
																		this.dt_export.Rows[r]["fcredit"] = Math.Round(Km_ConverHelper.StrToDouble(payTotal), 2);
																	}
																}
															}
														}
													}
												}
											}
										}
										// Called after each condition's rows are processed, so the
										// second bar reaches 100 after the last condition.
										this.SetProgressBar2(100 * conditionIndex / conditionTable.Rows.Count);
									}
								}
							}
							System.Threading.Thread.Sleep(10);
							// Moves the main bar past the 80 hold, reaching 100 after the final
							// subject.
							this.SetProgressBar(100 * subjectIndex / subjectList.Rows.Count);
						}
						// Reached after all subjects, whether or not any lines were added.
						result = true;
					}
				}
			}
			return result;
        }
    }
}
