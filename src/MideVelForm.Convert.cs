/*
 * Turns business sheets into voucher lines, balances and totals them, and records which sheets
 * were converted. The convert button picks a worker by sheet type (item sale, any type containing
 * "PA", or other sheets) and runs it on a background thread; UI steps before and after are
 * marshalled back with Invoke. dt_export holds the voucher lines and dgv_export shows them row for
 * row, so balancing edits both at the same index. The transall flag stops a batch run from
 * clearing results or balancing after each sheet type. Later methods build department/class filter
 * conditions, write Finance_t_Voucher records, and sync Finance_t_Project.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace midevel
{
	public partial class MideVelForm : Form
	{
		/// <summary>
		/// Needs dt_export to exist and a non-blank sheet type; otherwise it shows a message or
		/// returns without doing anything. The create-file button is enabled as soon as the thread
		/// starts, before its worker has finished.
		/// </summary>
		private void btn__tran_Click(object sender, EventArgs e)
		{
			if (dt_export == null)
			{
				MessageBox.Show("财务软件版本未初始化，请到设置检查财务软件版本！", "温馨提示");
				return;
			}
			if (cbx_sheet.SelectedValue == null)
			{
				return;
			}
			string sheettype = cbx_sheet.SelectedValue.ToString();
			if (string.IsNullOrWhiteSpace(sheettype))
			{
				return;
			}
			// A single run starts from empty results and resets both progress bars to 0..100. In a
			// batch run rows build up across sheet types, so nothing is cleared here.
			if (!transall)
			{
				dgv_export.Rows.Clear();
				dt_export.Rows.Clear();
				progressBar1.Value = 0;
				progressBar1.Step = 1;
				progressBar1.Visible = true;
				progressBar1.BringToFront();
				progressBar1.Maximum = 100;
				progressBar2.Value = 0;
				progressBar2.Step = 1;
				progressBar2.Visible = true;
				progressBar2.BringToFront();
				progressBar2.Maximum = 100;
			}
			sheettype = sheettype.Trim();
			// The "itemsale" check ignores case. Every type that is not item sale and contains
			// "PA" in any case takes the PA worker, and all other types take the generic sheet
			// worker.
			if (sheettype.ToLower() == "itemsale")
			{
				// Only the TranVoucher_* call runs on the worker thread. Grid and button changes
				// go through Invoke because controls belong to the UI thread. Balancing runs after
				// the worker returns, and only when this is not a batch run.
				Thread thread2 = new Thread((ThreadStart)delegate
				{
					this.Invoke(new Action(delegate
					{
						dgv_export.DataSource = null;
						SetNotEnable("");
					}));
					TranVoucher_Sale();
					this.Invoke(new Action(delegate
					{
						if (!transall)
						{
							DealResultBalance();
						}
						SetEnable();
					}));
				});
				// A background thread does not keep the process alive if the form closes
				// mid-conversion.
				thread2.IsBackground = true;
				thread2.Start();
			}
			else if (sheettype.ToUpper().Contains("PA"))
			{
				Thread thread = new Thread((ThreadStart)delegate
				{
					this.Invoke(new Action(delegate
					{
						SetNotEnable("");
					}));
					TranVoucher_PA();
					this.Invoke(new Action(delegate
					{
						if (!transall)
						{
							DealResultBalance();
						}
						SetEnable();
					}));
				});
				thread.IsBackground = true;
				thread.Start();
			}
			else
			{
				Thread thread3 = new Thread((ThreadStart)delegate
				{
					this.Invoke(new Action(delegate
					{
						SetNotEnable("");
					}));
					TranVoucher_Sheet();
					this.Invoke(new Action(delegate
					{
						if (!transall)
						{
							DealResultBalance();
						}
						SetEnable();
					}));
				});
				thread3.IsBackground = true;
				thread3.Start();
			}
			btn__createfile.Enabled = true;
		}

		/// <summary>
		/// Warns when subjects tied to ItemSale config "04" have pay-way ("06") or pool ("14")
		/// config rows not marked is_select = '1'. Subject ids come from expanding each "04"
		/// subject against the "05" subject table.
		/// </summary>
		private void CheckPoolPay()
		{
			DataTable dtsubs = null;
			DataTable dtsubsSubject = null;
			DataTable dtsubsfilter = null;
			DataTable dtsubsPayWay = null;
			DataTable dtsubsPool = null;
			string err = "";
			string subjectid = "";
			StringBuilder sb = new StringBuilder();
			dtsubs = MideVelDao.GetSheetBaseConfig("ItemSale", "04", ref err);
			dtsubsSubject = MideVelDao.GetSheetBaseConfig("%", "05", ref err);
			dtsubsfilter = MideVelDao.GetSheetBaseConfig("%", "05", ref err);
			dtsubsPayWay = MideVelDao.GetSheetBaseConfig("%", "06", ref err);
			dtsubsPool = MideVelDao.GetSheetBaseConfig("%", "14", ref err);
			foreach (DataRow dr in dtsubs.Rows)
			{
				subjectid = dr["Subject_Id"].ToString();
				// Each subject starts from a fresh copy of the full "05" table, so the rows
				// SubjectDetail leaves in the copy belong to that subject alone. Every id still in
				// the copy is added to the quoted list.
				dtsubsfilter = dtsubsSubject.Copy();
				SubjectDetail(dtsubsSubject, ref dtsubsfilter, subjectid);
				foreach (DataRow datarow in dtsubsfilter.Rows)
				{
					sb.Append("'" + datarow["Subject_Id"].ToString().TrimEnd() + "',");
				}
			}
			string subwhere = "";
			if (sb.ToString() != "")
			{
				// Drops the trailing comma. For example, "'1001','1002'," becomes "'1001','1002'",
				// ready for an IN clause.
				subwhere = sb.ToString().Substring(0, sb.ToString().Length - 1);
			}
			// One unselected matching row is enough to warn. When the list or the config table is
			// empty, no warning is shown.
			if (subwhere != "" && dtsubsPayWay.Rows.Count > 0 && dtsubsPayWay.Select(" (Subject_id in (" + subwhere + ") and is_select <> '1') ").Length != 0)
			{
				MessageBox.Show("您设置的会计科目没有关联所有的付款方式，可能会导致借贷不平衡！", "提示信息");
			}
			if (subwhere != "" && dtsubsPool.Rows.Count > 0 && dtsubsPool.Select(" (Subject_id in (" + subwhere + ") and is_select <> '1') ").Length != 0)
			{
				MessageBox.Show("您设置的会计科目没有关联所有的经营方式，可能会导致借贷不平衡", "提示信息");
			}
		}

		/// <summary>
		/// Runs on the UI thread after conversion. It sorts and numbers the lines, repairs a
		/// debit/credit gap under 1, and appends a total row to both grid and table.
		/// </summary>
		private void DealResultBalance()
		{
			if (dt_export != null && dt_export.Rows.Count > 0)
			{
				progressBar2.Visible = true;
				progressBar2.BringToFront();
				// ToTable swaps dt_export for a sorted copy. After this, table row i matches grid
				// row i, and the balancing passes below depend on that.
				dt_export.DefaultView.Sort = "numorder asc,fexp asc";
				dt_export = dt_export.DefaultView.ToTable();
				dgv_export.Rows.Clear();
				decimal total_debitamt = 0m;
				decimal total_creditamt = 0m;
				for (int i = 0; i < dt_export.Rows.Count; i++)
				{
					// Percent done, using integer division. For example, with 4 rows the bar shows
					// 25, 50, 75 and 100.
					SetProgressBar2(100 * (i + 1) / dt_export.Rows.Count);
					int n = dgv_export.Rows.Add();
					// Grid column j is assumed to line up with table column j. The numorder cell
					// is left empty in the grid.
					for (int j = 0; j < dt_export.Columns.Count; j++)
					{
						if (dt_export.Columns[j].ColumnName != "numorder")
						{
							if (dt_export.Columns[j].ColumnName == "flow_no")
							{
								// flow_no is rewritten as 1..n after sorting, in both grid and
								// table.
								dgv_export.Rows[n].Cells[j].Value = (i + 1).ToString();
								dt_export.Rows[i][j] = (i + 1).ToString();
							}
							else
							{
								dgv_export.Rows[n].Cells[j].Value = dt_export.Rows[i][j].ToString();
								if (dt_export.Columns[j].ColumnName == "fdebit")
								{
									total_debitamt += Km_ConverHelper.StrToDecimal(dt_export.Rows[i][j]);
								}
								else if (dt_export.Columns[j].ColumnName == "fcredit")
								{
									total_creditamt += Km_ConverHelper.StrToDecimal(dt_export.Rows[i][j]);
								}
							}
						}
					}
				}
				// Only a non-zero gap smaller than 1 is adjusted. For example, debit 100.35
				// against credit 100.00 gives a gap of 0.35, while a gap of 1 or more is left as
				// is.
				if (total_debitamt != total_creditamt && Math.Abs(total_debitamt - total_creditamt) < 1)
				{
					string acctid = "";
					string subjectresult = "";
					// First pass: runs only when the debit total has cents. It finds the first
					// line whose subject has "05" config with subject_about S or T and whose debit
					// has cents, and subtracts the gap from it. For example, 10.35 minus 0.35
					// becomes 10.00. Then it stops.
					if (Math.Abs(total_debitamt % 1) > 0)
					{
						for (int m = 0; m < dgv_export.Rows.Count; m++)
						{
							// The subject config is looked up again for every row scanned.
							acctid = dgv_export.Rows[m].Cells["facctid"].Value.ToString().Trim();
							DataTable dtsubjects = MideVelDao.GetSheetBaseConfig(acctid, "05", ref subjectresult);
							if (dtsubjects.Rows.Count > 0 && dtsubjects.Select("subject_id='" + acctid + "' and (subject_about='S' or subject_about='T') ").Length != 0)
							{
								decimal debtamt = Km_ConverHelper.StrToDecimal(dgv_export.Rows[m].Cells["fdebit"].Value);
								if (Math.Abs(debtamt % 1) > 0)
								{
									// The grid cell and its dt_export line take the same value.
									// The totals below are re-read from the grid.
									dgv_export.Rows[m].Cells["fdebit"].Value = debtamt - (total_debitamt - total_creditamt);
									dt_export.Rows[m]["fdebit"] = dgv_export.Rows[m].Cells["fdebit"].Value.ToString();
									break;
								}
							}
						}
					}
					// Re-sums debit from the grid. If the totals still differ, a second pass adds
					// the gap to the first matching credit line that has cents. For example, with
					// debit 100 and credit 99.65, a credit of 20.65 becomes 21.00.
					total_debitamt = 0m;
					for (int l = 0; l < dgv_export.Rows.Count; l++)
					{
						total_debitamt += Km_ConverHelper.StrToDecimal(dgv_export.Rows[l].Cells["fdebit"].Value);
					}
					if (total_debitamt != total_creditamt)
					{
						for (int j2 = 0; j2 < dgv_export.Rows.Count; j2++)
						{
							acctid = dgv_export.Rows[j2].Cells["facctid"].Value.ToString().Trim();
							DataTable dtsubjects2 = MideVelDao.GetSheetBaseConfig(acctid, "05", ref subjectresult);
							if (dtsubjects2.Rows.Count > 0 && dtsubjects2.Select("subject_id='" + acctid + "' and (subject_about='S' or subject_about='T') ").Length != 0)
							{
								decimal creditamt = Km_ConverHelper.StrToDecimal(dgv_export.Rows[j2].Cells["fcredit"].Value);
								if (Math.Abs(creditamt % 1) > 0)
								{
									dgv_export.Rows[j2].Cells["fcredit"].Value = creditamt + (total_debitamt - total_creditamt);
									dt_export.Rows[j2]["fcredit"] = dgv_export.Rows[j2].Cells["fcredit"].Value.ToString();
									break;
								}
							}
						}
					}
				}
				// Final totals are read from the grid so they include any adjustment. After the
				// appended total row, dt_export has one more row than there are voucher lines.
				total_debitamt = 0m;
				total_creditamt = 0m;
				for (int i2 = 0; i2 < dgv_export.Rows.Count; i2++)
				{
					total_debitamt += Km_ConverHelper.StrToDecimal(dgv_export.Rows[i2].Cells["fdebit"].Value);
					total_creditamt += Km_ConverHelper.StrToDecimal(dgv_export.Rows[i2].Cells["fcredit"].Value);
				}
				int rowindex = dgv_export.Rows.Add();
				dgv_export.Rows[rowindex].Cells["flow_no"].Value = "合计";
				dgv_export.Rows[rowindex].Cells["fdebit"].Value = total_debitamt.ToString();
				dgv_export.Rows[rowindex].Cells["fcredit"].Value = total_creditamt.ToString();
				dgv_export.Rows[rowindex].DefaultCellStyle.Font = new Font("宋体", 9f, FontStyle.Bold);
				progressBar2.Visible = false;
				progressBar1.Visible = false;
				DataRow newrow = dt_export.NewRow();
				newrow["flow_no"] = "合计";
				newrow["fdebit"] = total_debitamt.ToString();
				newrow["fcredit"] = total_creditamt.ToString();
				dt_export.Rows.Add(newrow);
			}
		}

		/// <summary>
		/// Prints a copy of dt_export with known columns given Chinese headers. Every other column
		/// is removed, so dt_export itself keeps its schema.
		/// </summary>
		private void btn_print_Click(object sender, EventArgs e)
		{
			if (dt_export != null && dt_export.Rows.Count > 0)
			{
				DataTable dt = dt_export.Copy();
				int columncount = dt.Columns.Count;
				for (int i = 0; i < dt.Columns.Count; i++)
				{
					if (dt.Columns[i].ColumnName == "flow_no")
					{
						dt.Columns[i].ColumnName = "序号";
					}
					else if (dt.Columns[i].ColumnName == "fperiod")
					{
						dt.Columns[i].ColumnName = "期间";
					}
					else if (dt.Columns[i].ColumnName == "fgroup")
					{
						dt.Columns[i].ColumnName = "字";
					}
					else if (dt.Columns[i].ColumnName == "fnum")
					{
						dt.Columns[i].ColumnName = "号";
					}
					else if (dt.Columns[i].ColumnName == "fexp")
					{
						dt.Columns[i].ColumnName = "摘要";
					}
					else if (dt.Columns[i].ColumnName == "facctid")
					{
						dt.Columns[i].ColumnName = "科目";
					}
					else if (dt.Columns[i].ColumnName == "fdebit")
					{
						dt.Columns[i].ColumnName = "借方金额";
					}
					else if (dt.Columns[i].ColumnName == "fcredit")
					{
						dt.Columns[i].ColumnName = "贷方金额";
					}
					else if (dt.Columns[i].ColumnName == "project_type")
					{
						dt.Columns[i].ColumnName = "核算项目";
					}
					else if (!"/序号/期间/字/号/摘要/科目/借方金额/贷方金额/核算项目/".Contains("/" + dt.Columns[i].ColumnName + "/"))
					{
						dt.Columns.Remove(dt.Columns[i].ColumnName);
						// Removing a column shifts later columns down, so the scan starts again
						// near the front. The loop's increment means it resumes at index 1.
						i = 0;
						columncount = dt.Columns.Count;
					}
				}
				PrintHelper ph = new PrintHelper();
				ph.PrintDataTable(dt);
			}
		}

		private void btn_Liulan_Click(object sender, EventArgs e)
		{
			MideVelCntForm mideVelCntForm = new MideVelCntForm();
			mideVelCntForm.ShowDialog();
		}

		/// <summary>
		/// Records each converted sheet in Finance_t_Voucher with the picker date. It deletes and
		/// then inserts, so converting again replaces the earlier record rather than adding
		/// another. In XLS mode both statements are limited to the configured Cust_Id.
		/// </summary>
		private void AlreadyConvert()
		{
			string sheettype = cbx_sheet.SelectedValue.ToString();

			string sheetno = "";
			string sheetnoold = "";
			string err = "";
			string date;
			StringBuilder sb = new StringBuilder();
			if (string.IsNullOrWhiteSpace(sheettype))
			{
				return;
			}
			sheettype = sheettype.Trim();
			date = dateTimePicker3.Value.ToString("yyyy-MM-dd");
			// Only XLS mode normalises a lower-case "itemsale". Elsewhere, the comparison below
			// needs the exact "ItemSale" spelling, and anything else takes the detail-grid branch.
			if (MideVelParm.VsersionSet == "XLS" && sheettype.ToLower() == "itemsale")
			{
				sheettype = "ItemSale";
			}
			if (sheettype == "ItemSale")
			{
				for (int i = 0; i < dt_saletmp.Rows.Count; i++)
				{
					string sheetdate = dt_saletmp.Rows[i]["sheet_date"].ToString();
					// Skips rows with no date, subtotal (小计) rows, and rows with no branch.
					if (sheetdate != "" && !sheetdate.Contains("小计") && dt_saletmp.Rows[i]["branch_no_s"].ToString().Trim() != "")
					{
						// The sheet number is "PS" + branch + the date's year, month and day
						// digits, taken from fixed positions. A date written yyyy-MM-dd for branch
						// 01 gives "PS01yyyyMMdd". The date text must be at least 10 characters.
						sheetno = "PS" + dt_saletmp.Rows[i]["branch_no_s"].ToString().Trim() + sheetdate.Substring(0, 4) + sheetdate.Substring(5, 2) + sheetdate.Substring(8, 2);
						// Only a repeat of the previous row's number is skipped. A repeat further
						// down emits another delete/insert pair, which still leaves just one
						// record.
						if (sheetnoold != sheetno)
						{
							if (MideVelParm.VsersionSet == "XLS")
							{
								sb.Append("delete Finance_t_Voucher where sheet_no ='" + SqlEscape(sheetno) + "'  and Cust_Id='" + SqlEscape(MideVelParm.XLSCustNo) + "';");
								sb.Append("insert into Finance_t_Voucher(sheet_no,voucher_date,oper_id,oper_date,Cust_Id)  Values('" + SqlEscape(sheetno) + "','" + date + "','通用财务软件接口','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlEscape(MideVelParm.XLSCustNo) + "');");
							}
							else
							{
								sb.Append("delete Finance_t_Voucher where sheet_no ='" + SqlEscape(sheetno) + "';");
								sb.Append("insert into Finance_t_Voucher(sheet_no,voucher_date,oper_id,oper_date)   Values('" + SqlEscape(sheetno) + "','" + date + "','通用财务软件接口','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "');");
							}
							sheetnoold = sheetno;
						}
					}
				}
			}
			else
			{
				for (int j = 0; j < dgv_detail.Rows.Count; j++)
				{
					sheetno = dgv_detail.Rows[j].Cells["sheetno"].Value.ToString();
					if (sheetno != "" && !sheetno.Contains("小计") && sheetnoold != sheetno)
					{
						if (MideVelParm.VsersionSet == "XLS")
						{
							sb.Append("delete Finance_t_Voucher where sheet_no ='" + SqlEscape(sheetno) + "'  and Cust_Id='" + SqlEscape(MideVelParm.XLSCustNo) + "';");
							sb.Append("insert into Finance_t_Voucher(sheet_no,voucher_date,oper_id,oper_date,Cust_Id)  Values('" + SqlEscape(sheetno) + "','" + date + "','通用财务软件接口','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlEscape(MideVelParm.XLSCustNo) + "');");
						}
						else
						{
							sb.Append("delete Finance_t_Voucher where sheet_no ='" + SqlEscape(sheetno) + "';");
							sb.Append("insert into Finance_t_Voucher(sheet_no,voucher_date,oper_id,oper_date)   Values('" + SqlEscape(sheetno) + "','" + date + "','通用财务软件接口','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "');");
						}
						sheetnoold = sheetno;
					}
				}
			}
			// All statements go to the database in one Updata call. Success disables file
			// creation; failure shows the error text.
			if (sb.ToString() != "")
			{
				if (MideVelDao.Updata(sb.ToString(), ref err))
				{
					btn__createfile.Enabled = false;
				}
				else
				{
					MessageBox.Show("保存已转入凭证记录失败！" + err, "提示信息");
				}
			}
		}

		/// <summary>
		/// Batch conversion of every sheet type. It clears results once and sets transall. The new
		/// thread immediately Invokes, so SetNotEnable, TranALL and SetEnable all run on the UI
		/// thread. transall is not reset here.
		/// </summary>
		private void btn_transall_Click(object sender, EventArgs e)
		{
			if (dt_export == null)
			{
				MessageBox.Show("财务类型未初始化，请检查是否有设置财务类型！", "温馨提示");
				return;
			}
			MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
			if (MessageBox.Show("确认进行[所有业务类型]单据批量转凭证?", "提示信息", buttons) == DialogResult.OK)
			{
				dt_export.Rows.Clear();
				dgv_export.Rows.Clear();
				transall = true;
				progressBar1.Value = 0;
				progressBar1.Step = 1;
				progressBar1.Visible = true;
				progressBar1.BringToFront();
				progressBar1.Maximum = 100;
				progressBar2.Value = 0;
				progressBar2.Step = 1;
				progressBar2.Visible = true;
				progressBar2.BringToFront();
				progressBar2.Maximum = 100;
				Thread thread = new Thread((ThreadStart)delegate
				{
					this.Invoke(new Action(delegate
					{
						SetNotEnable("");
						TranALL();
						SetEnable();
					}));
				});
				thread.IsBackground = true;
				thread.Start();
			}
		}

		private void checkBox_auto_CheckedChanged(object sender, EventArgs e)
		{
			// Stores the auto-convert setting as the strings "YES"/"NO", which SearchDetail
			// compares against.
			MideVelParm.AutoTran = checkBox_auto.Checked ? "YES" : "NO";
			if (checkBox_auto.Checked)
			{
				btn__tran.Location = new Point(1000, 43);
			}
			else
			{
				btn__tran.Location = new Point(194, 43);
			}
		}

		/// <summary>
		/// Returns false, with the message also saved in automsg, when no sheet type is chosen.
		/// Otherwise it returns the result of the sale or sheet search.
		/// </summary>
		private bool SearchDetail()
		{
			bool returnValue = true;
			if (cbx_sheet.SelectedValue == null)
			{
				MessageBox.Show("请先选择单据类型！", "提示信息");
				automsg = "请先选择单据类型！";
				returnValue = false;
				return returnValue;
			}
			string sheettype = cbx_sheet.SelectedValue.ToString();
			if (sheettype == "")
			{
				MessageBox.Show("请先选择单据类型！", "提示信息");
				automsg = "请先选择单据类型！";
				returnValue = false;
				return returnValue;
			}
			sheettype = sheettype.Trim();
			// dt_saletmp is replaced before every search, so AlreadyConvert later sees only this
			// search's sale rows.
			dt_saletmp = new DataTable();
			if (sheettype.ToLower() == "itemsale")
			{
				sheettype = "ItemSale";
			}
			if (sheettype == "ItemSale")
			{
				returnValue = SearchSaleDetail();
			}
			else
			{
				returnValue = SearchSheetDetail();
			}
			// When auto-convert is on, a finished search clicks convert itself. Batch runs are
			// left out so they do not trigger extra conversions.
			if (MideVelParm.AutoTran == "YES" && !transall)
			{
				btn__tran.PerformClick();
			}
			return returnValue;
		}

		/// <summary>
		/// Fills dtcondition, which must have a "condition" column, with every combination of
		/// department and item-class filters. Type 1 filters are departments, or " 1 = 1 " if there
		/// are none; type 2 filters are item classes. Departments D1, D2 and classes C1..C3 give 6
		/// conditions, such as " department ='D1' and  item_clsno ='C1'". ItemSale uses the _s
		/// column names.
		/// </summary>
		private void Account(ref DataTable dtcondition, DataTable dtsubpro, string sheet_type)
		{
			int filter_type = 0;
			string err = "";
			DataRow[] clsRows = null;
			DataTable newfilter = new DataTable();
			DataColumn filtercol = new DataColumn("filter");
			DataColumn typecol = new DataColumn("type");
			newfilter.Columns.Add(filtercol);
			newfilter.Columns.Add(typecol);
			DataTable dt_deptproject = new DataTable();
			DataTable dt_clsproject = new DataTable();
			dtcondition.Rows.Clear();
			if (dtsubpro.Rows.Count > 0)
			{
				// Department projects load only when dtsubpro has protype_id '04', and class rows
				// only when it has '05'. Class rows are further limited by itemcls_fliter.
				if (dtsubpro.Select("protype_id = '04' ").Length != 0)
				{
					dt_deptproject = MideVelDao.GetSheetBaseConfig(sheet_type, "17", ref err);
				}
				if (dtsubpro.Select("protype_id = '05' ").Length != 0)
				{
					dt_clsproject = MideVelDao.GetSheetBaseConfig("%", "29", ref err);
					clsRows = dt_clsproject.Select(itemcls_fliter);
				}
				else
				{
					clsRows = null;
				}
			}
			if (dt_deptproject != null && dt_deptproject.Rows.Count > 0)
			{
				filter_type++;
				foreach (DataRow dr in dt_deptproject.Rows)
				{
					DataRow newdr = newfilter.NewRow();
					if (sheet_type == "ItemSale")
					{
						newdr["filter"] = " department_s ='" + dr["project_id"].ToString().Trim() + "'";
					}
					else
					{
						newdr["filter"] = " department ='" + dr["project_id"].ToString().Trim() + "'";
					}
					newdr["type"] = filter_type;
					newfilter.Rows.Add(newdr);
				}
			}
			else
			{
				filter_type++;
				DataRow newdr2 = newfilter.NewRow();
				newdr2["filter"] = " 1 = 1 ";
				newdr2["type"] = filter_type;
				newfilter.Rows.Add(newdr2);
			}
			if (clsRows != null && clsRows.Length != 0)
			{
				filter_type++;
				foreach (DataRow dr2 in clsRows)
				{
					DataRow newdr3 = newfilter.NewRow();
					if (sheet_type == "ItemSale")
					{
						newdr3["filter"] = " item_clsno_s ='" + dr2["jxc_id"].ToString().Trim() + "'";
					}
					else
					{
						newdr3["filter"] = " item_clsno ='" + dr2["jxc_id"].ToString().Trim() + "'";
					}
					newdr3["type"] = filter_type;
					newfilter.Rows.Add(newdr3);
				}
			}
			foreach (DataRow dr3 in newfilter.Select("type='1'"))
			{
				List<string> filter1 = new List<string>();
				List<string> filter2 = new List<string>();
				filter1.Add(dr3["filter"].ToString());
				// Each pass extends every filter from the previous pass with each filter of the
				// next type. With no class rows, filter_type stays 1, the loop never runs, and the
				// department filter is used alone.
				for (int k = 2; k <= filter_type; k++)
				{
					if (filter2.Count > 0)
					{
						filter1 = new List<string>();
						foreach (string f2 in filter2)
						{
							filter1.Add(f2);
						}
						filter2 = new List<string>();
					}
					foreach (string f1 in filter1)
					{
						foreach (DataRow dr4 in newfilter.Select("type='" + k + "'"))
						{
							filter2.Add(f1 + " and " + dr4["filter"].ToString());
						}
					}
				}
				if (filter2.Count == 0)
				{
					filter2.Add(dr3["filter"].ToString());
				}
				foreach (string filterstr in filter2)
				{
					DataRow newdr4 = dtcondition.NewRow();
					newdr4["condition"] = filterstr;
					dtcondition.Rows.Add(newdr4);
				}
			}
		}

		/// <summary>
		/// Returns the n-th field, counting from 1. For example, ("a|b|c", '|', 2) gives "b", and n
		/// = 4 gives "". n must be at least 1.
		/// </summary>
		public string Finance_Xsubs(string s, char c, int n)
		{
			string[] parts = s.Split(c);
			if (n > parts.Length)
			{
				return "";
			}
			return parts[n - 1];
		}

		private void MideVelForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Ends the whole process, including any conversion thread still running.
			Environment.Exit(0);
		}

		/// <summary>
		/// An empty handler stops the grid from showing its default error dialog when a cell value
		/// cannot be formatted.
		/// </summary>
		private void dgv_export_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
		}

		/// <summary>
		/// Syncs Finance_t_Project with the current project list. It inserts new
		/// jxc_id/project_type pairs and updates the name on changed ones. In both cases bl_project
		/// is then set to true in MideVel.ini.
		/// </summary>
		private void InitProject()
		{
			string filter = "";
			string sqlnew = "";
			string value = "";
			string err = "";
			int rowindex = 0;
			DataTable dtold = MideVelDao.GetProjectListByType(ref err);
			DataTable dtnew = MideVelDao.GetAllProjectList(ref err);
			// With no stored list, an empty table with the new list's schema plus an ID column is
			// used, so every project becomes an insert.
			if (dtold == null)
			{
				dtold = dtnew.Clone();
				if (!dtold.Columns.Contains("ID") || !dtold.Columns.Contains("id"))
				{
					dtold.Columns.Add("ID");
				}
			}
			// With 5000 or more projects, syncing is skipped entirely, but the INI flag is still
			// set to true.
			if (dtnew.Rows.Count >= 5000)
			{
				MideVelIniFile mideVelIniFileProject = new MideVelIniFile(Environment.CurrentDirectory + "\\MideVel.ini");
				mideVelIniFileProject.WriteString("app_env", "bl_project", "true");
				return;
			}
			if (dtold.Rows.Count > 0)
			{
				for (int t = 0; t < dtold.Rows.Count; t++)
				{
					// Marks the loaded rows Unchanged, so only edits and additions made below show
					// up as Modified or Added.
					dtold.Rows[t].AcceptChanges();
				}
			}
			if (dtnew.Rows.Count > 0)
			{
				for (int n = 0; n < dtnew.Rows.Count; n++)
				{
					filter = "(jxc_id='" + dtnew.Rows[n]["jxc_id"].ToString().Trim() + "' and ";
					filter = filter + "project_type='" + dtnew.Rows[n]["project_type"].ToString().Trim() + "') ";
					if (dtold.Rows.Count > 0)
					{
						DataRow[] drfilter = dtold.Select(filter);
						if (drfilter.Length != 0)
						{
							// Names are compared ignoring case. A row is edited only when the name
							// differs; then project_id is filled from jxc_id if blank, and
							// other1/other2 are copied.
							if (drfilter[0]["jxc_name"].ToString().ToLower() != dtnew.Rows[n]["jxc_name"].ToString().ToLower())
							{
								DataRow[] drfilter2 = dtold.Select(filter);
								rowindex = dtold.Rows.IndexOf(drfilter2[0]);
								dtold.Rows[rowindex]["jxc_name"] = dtnew.Rows[n]["jxc_name"].ToString();
								if (dtold.Rows[rowindex]["project_id"].ToString().Trim().Length == 0 || dtold.Rows[rowindex]["project_id"].ToString().Trim() == "")
								{
									dtold.Rows[rowindex]["project_id"] = dtnew.Rows[n]["jxc_id"].ToString();
								}
								dtold.Rows[rowindex]["other1"] = dtnew.Rows[n]["other1"].ToString();
								dtold.Rows[rowindex]["other2"] = dtnew.Rows[n]["other2"].ToString();
							}
						}
						else
						{
							DataRow newdr = dtold.NewRow();
							newdr["jxc_id"] = dtnew.Rows[n]["jxc_id"].ToString().Trim();
							newdr["jxc_name"] = dtnew.Rows[n]["jxc_name"].ToString();
							newdr["project_type"] = dtnew.Rows[n]["project_type"].ToString();
							newdr["project_id"] = dtnew.Rows[n]["jxc_id"].ToString();
							newdr["other1"] = dtnew.Rows[n]["other1"].ToString();
							newdr["other2"] = dtnew.Rows[n]["other2"].ToString();
							dtold.Rows.Add(newdr);
						}
					}
					else
					{
						DataRow newdr2 = dtold.NewRow();
						newdr2["jxc_id"] = dtnew.Rows[n]["jxc_id"].ToString().Trim();
						newdr2["jxc_name"] = dtnew.Rows[n]["jxc_name"].ToString();
						newdr2["project_type"] = dtnew.Rows[n]["project_type"].ToString();
						newdr2["project_id"] = dtnew.Rows[n]["jxc_id"].ToString();
						newdr2["other1"] = dtnew.Rows[n]["other1"].ToString();
						newdr2["other2"] = dtnew.Rows[n]["other2"].ToString();
						dtold.Rows.Add(newdr2);
					}
				}
				dtold.GetChanges();
				for (int m = 0; m < dtold.Rows.Count; m++)
				{
					sqlnew = "";
					string id = dtold.Rows[m]["ID"].ToString();
					string project_id = dtold.Rows[m]["project_id"].ToString();
					string jxc_name = dtold.Rows[m]["jxc_name"].ToString();
					// Modified rows update only project_id and jxc_name by ID. Added rows insert
					// all fields. Unchanged rows produce no SQL.
					if (dtold.Rows[m].RowState == DataRowState.Modified)
					{
						sqlnew = "update Finance_t_Project set project_id = '" + SqlEscape(project_id) + "',jxc_name='" + SqlEscape(jxc_name) + "' where ID =" + id;
						if (MideVelParm.VsersionSet == "XLS")
						{
							sqlnew = sqlnew + " and Cust_Id='" + SqlEscape(MideVelParm.XLSCustNo) + "';";
						}
						else
						{
							sqlnew += ";";
						}
					}
					if (dtold.Rows[m].RowState == DataRowState.Added)
					{
						if (MideVelParm.VsersionSet == "XLS")
						{
							sqlnew = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2,Cust_Id)  Values( '" + SqlEscape(dtold.Rows[m]["jxc_id"].ToString()) + "','" + SqlEscape(dtold.Rows[m]["jxc_name"].ToString()) + "','" + SqlEscape(dtold.Rows[m]["project_type"].ToString()) + "','" + SqlEscape(dtold.Rows[m]["project_id"].ToString()) + "','" + SqlEscape(dtold.Rows[m]["other1"].ToString()) + "','" + SqlEscape(dtold.Rows[m]["other2"].ToString()) + "','" + SqlEscape(MideVelParm.XLSCustNo) + "');";
						}
						else
						{
							sqlnew = " insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2)  Values( '" + SqlEscape(dtold.Rows[m]["jxc_id"].ToString()) + "','" + SqlEscape(dtold.Rows[m]["jxc_name"].ToString()) + "','" + SqlEscape(dtold.Rows[m]["project_type"].ToString()) + "','" + SqlEscape(dtold.Rows[m]["project_id"].ToString()) + "','" + SqlEscape(dtold.Rows[m]["other1"].ToString()) + "','" + SqlEscape(dtold.Rows[m]["other2"].ToString()) + "');";
						}
					}
					if (sqlnew != "")
					{
						value += sqlnew;
					}
				}
			}
			// All statements run in one call. Even when it fails, the INI flag below is still set
			// to true.
			if (value != "" && !MideVelDao.Updata(value, ref err))
			{
				MessageBox.Show("初始化核算项目失败！", "提示信息");
			}
			MideVelIniFile mideVelIniFileProject2 = new MideVelIniFile(Environment.CurrentDirectory + "\\MideVel.ini");
			mideVelIniFileProject2.WriteString("app_env", "bl_project", "true");
		}

		/// <summary>
		/// Doubles single quotes so values can sit inside quoted SQL literals, and turns null into
		/// "". For example, a'b becomes a''b.
		/// </summary>
		private static string SqlEscape(string value)
		{
			return (value ?? "").Replace("'", "''");
		}
	}
}
