/*
 * Keeps the form's batch work together: it fills database connection defaults in MideVel.ini from
 * the registry, enables and disables the form's controls during long runs, converts every sheet
 * type listed in cbx_sheet into voucher data on request or once a day from a timer, and handles
 * branch selection and supplier/customer lookup. Each sheet goes through the same order: select it
 * in cbx_sheet with cbx_all checked, call SearchDetail, then TranVoucher_Sale, TranVoucher_PA or
 * TranVoucher_Sheet, and then DealResultBalance. The conversion code needs dt_export to be set
 * before it runs. The autotrans flag is shared between the timer and btn_auto_Click, and a
 * non-empty automsg after a failed call ends the timed run.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using midevel.GalreBex;

namespace midevel
{
    public partial class MideVelForm : Form
    {
        /// <summary>
        /// Looks up MideVelParm.VsersionSet, picks a registry subkey for it, and copies connection
        /// values from there into the ini file. The version is written on every call. Server and
        /// database are filled only when they are empty, so values the user already set are kept.
        /// Any exception is swallowed, so the ini file can be left partly written.
        /// </summary>
        private void GetDbConnectParm()
        {
            string sServer = string.Empty;
            string sInstance = string.Empty;
            // The ini path here is built from the process's current directory, while timer1_Tick
            // builds it from MideVelParm.FileDir. Both reach the same file only when those two
            // directories are the same.
            string strPath = System.Environment.CurrentDirectory + "\\MideVel.ini";
            // An empty file is created first so that the ini reads and writes below have a file to
            // work on.
            if (!File.Exists(strPath)) //如果文件不存在，就创建文件
            {

                FileStream fs1 = File.Create(strPath);

                fs1.Close();

                fs1.Dispose();

            }
            MideVelIniFile km_Iniop = new MideVelIniFile(strPath); //实例化IniFiles对象
            string strsys_type = MideVelParm.VsersionSet;
            // Every case uses the same HKEY_LOCAL_MACHINE hive. Only the subkey changes, and all
            // later registry reads use that pair.
            switch (strsys_type)
            {
                case "STD":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\kmstd\\8.0";
                    break;
                case "MNP":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\迷你POS";
                    break;
                case "PRO":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmjxc\\pro";
                    break;
                case "ADV":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmjxc\\adv";
                    break;
                case "ADV9":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmadv\\9.0";
                    break;
                case "ZY":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\kmzy\\8.0";
                    break;
                case "ZY9":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\kmzy\\9.0";
                    break;
                case "ES":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\kmes\\10.0";
                    break;
                case "TOU":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\kmtou\\8.0";
                    break;
                case "FZV8":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\kmfz\\8.0";
                    break;
                case "HB":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\kmhb\\9.0";
                    break;
                case "YYV8":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\kmyy\\8.0";
                    break;
                case "CY_YS":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmcy\\5.0";
                    break;
                case "CY_MSGC":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmcy\\MSGC";
                    break;
                case "CY_MCBZ":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmcy\\MC";
                    break;
                case "CY_MCPJ":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmcy\\MCDJ";
                    break;
                case "CY_KSF":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmcy\\KSF";
                    break;
                case "MYD":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmmyd\\9.0";
                    break;
                case "CY_YS_V8":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmcy\\8.0";
                    break;
                case "ESV11":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\KMES\\11.0";
                    break;
                case "CZV11":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\KMCZ\\11.0";
                    break;
                case "CXV9":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "SOFTWARE\\KM\\KMCX\\9.0";
                    break;
                case "MYDV11":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmmyd\\11.0";
                    break;
                case "ADV10":
                    sServer = "HKEY_LOCAL_MACHINE";
                    sInstance = "Software\\KM\\kmadv\\10.0";
                    break;
                // A version with no case here, such as "BLD" or "XLS", returns at once. The ini
                // file may have just been created, but nothing is written to it.
                default:
                    return;
            }
            try
            {
                km_Iniop.IniWriteValue("app_env", "VsersionSet", MideVelParm.VsersionSet);
                if (km_Iniop.ReadString("app_env", "SeverNameSet", "") == "")
                {
                    km_Iniop.IniWriteValue("app_env", "SeverNameSet", km_Iniop.GetRegistryValue(sServer, sInstance, "SERVERNAME")); //初始服务器
                }
                if (km_Iniop.ReadString("app_env", "DatabaseSet", "") == "")
                {
                    km_Iniop.IniWriteValue("app_env", "DatabaseSet", km_Iniop.GetRegistryValue(sServer, sInstance, "DATABASE")); //初始数据库
                }

                // The port is replaced when it is empty or when it is "1433". For example, an ini
                // value of 1433 with a registry server_port of 2433 becomes 2433, while any other
                // stored port is kept.
                if (km_Iniop.ReadString("app_env", "PortSet", "") == "" || km_Iniop.ReadString("app_env", "PortSet", "") == "1433")
                {
                    km_Iniop.IniWriteValue("app_env", "PortSet", km_Iniop.GetRegistryValue(sServer, sInstance, "server_port")); //初始端口
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Undoes SetNotEnable by enabling the same controls, always including btn_auto. The stop
        /// branch of btn_auto_Click calls it.
        /// </summary>
        private void SetEnable()
        {
            Km_ConverHelper.SetControlEnabled(dtp_to, true);
            Km_ConverHelper.SetControlEnabled(cbx_sheet, true);
            Km_ConverHelper.SetControlEnabled(cbx_all, true);
            Km_ConverHelper.SetControlEnabled(dgv_sheet, true);
            Km_ConverHelper.SetControlEnabled(dateTimePicker3, true);
            Km_ConverHelper.SetControlEnabled(nud_fperiod, true);
            Km_ConverHelper.SetControlEnabled(btn_select, true);
            Km_ConverHelper.SetControlEnabled(btn__tran, true);
            Km_ConverHelper.SetControlEnabled(checkBox_auto, true);
            Km_ConverHelper.SetControlEnabled(btn_transall, true);
            Km_ConverHelper.SetControlEnabled(btn_set, true);
            Km_ConverHelper.SetControlEnabled(btn_close, true);
            Km_ConverHelper.SetControlEnabled(dgv_sale, true);
            Km_ConverHelper.SetControlEnabled(cbx_datatype, true);
            Km_ConverHelper.SetControlEnabled(btn__createfile, true);
            Km_ConverHelper.SetControlEnabled(btn_print, true);
            Km_ConverHelper.SetControlEnabled(btn_Liulan, true);
            Km_ConverHelper.SetControlEnabled(dgv_export, true);
            Km_ConverHelper.SetControlEnabled(groupBox1, true);
            Km_ConverHelper.SetControlEnabled(groupBox6, true);
            Km_ConverHelper.SetControlEnabled(groupBox2, true);
            Km_ConverHelper.SetControlEnabled(groupBox3, true);
            Km_ConverHelper.SetControlEnabled(dgv_detail, true);
            Km_ConverHelper.SetControlEnabled(groupBox4, true);
            Km_ConverHelper.SetControlEnabled(groupBox5, true);
            Km_ConverHelper.SetControlEnabled(btn_auto, true);
        }
        /// <summary>
        /// Disables the controls that SetEnable turns back on. Passing "timer" leaves btn_auto
        /// usable so the timed run can still be stopped; any other value disables it as well.
        /// </summary>
        private void SetNotEnable(string opertype)
        {
            Km_ConverHelper.SetControlEnabled(dtp_to, false);
            Km_ConverHelper.SetControlEnabled(cbx_sheet, false);
            Km_ConverHelper.SetControlEnabled(cbx_all, false);
            Km_ConverHelper.SetControlEnabled(dgv_sheet, false);
            Km_ConverHelper.SetControlEnabled(dateTimePicker3, false);
            Km_ConverHelper.SetControlEnabled(nud_fperiod, false);
            Km_ConverHelper.SetControlEnabled(btn_select, false);
            Km_ConverHelper.SetControlEnabled(btn__tran, false);
            Km_ConverHelper.SetControlEnabled(checkBox_auto, false);
            Km_ConverHelper.SetControlEnabled(btn_transall, false);
            Km_ConverHelper.SetControlEnabled(btn_set, false);
            Km_ConverHelper.SetControlEnabled(btn_close, false);
            Km_ConverHelper.SetControlEnabled(dgv_sale, false);
            Km_ConverHelper.SetControlEnabled(cbx_datatype, false);
            Km_ConverHelper.SetControlEnabled(btn__createfile, false);
            Km_ConverHelper.SetControlEnabled(btn_print, false);
            Km_ConverHelper.SetControlEnabled(btn_Liulan, false);
            Km_ConverHelper.SetControlEnabled(dgv_export, false);
            Km_ConverHelper.SetControlEnabled(groupBox1, false);
            Km_ConverHelper.SetControlEnabled(groupBox6, false);
            Km_ConverHelper.SetControlEnabled(groupBox2, false);
            Km_ConverHelper.SetControlEnabled(groupBox3, false);
            Km_ConverHelper.SetControlEnabled(dgv_detail, false);
            Km_ConverHelper.SetControlEnabled(groupBox4, false);
            Km_ConverHelper.SetControlEnabled(groupBox5, false);
            if (opertype != "timer")
            {
                Km_ConverHelper.SetControlEnabled(btn_auto, false);
            }
        }
        /// <summary>
        /// Runs every sheet in cbx_sheet through selection, SearchDetail and the matching voucher
        /// conversion, and then balances the results once at the end. The early returns leave the
        /// loop without calling DealResultBalance and without clearing transall.
        /// </summary>
        private void TranALL()
        {
            for (int i = 0; i < cbx_sheet.Items.Count; i++)
            {
                DataRowView drv = (DataRowView)cbx_sheet.Items[i];
                // Setting SelectedValue from the item's Sheet_id makes this item the current sheet
                // that SearchDetail and the conversions read.
                cbx_sheet.SelectedValue = drv["Sheet_id"].ToString();
                cbx_all.Checked = true;
                SearchDetail();
                // A null dt_export stops the whole run, not just this sheet, because no sheet can
                // be converted without it.
                if (dt_export == null)
                {
                    MessageBox.Show("财务类型未初始化，请检查是否有设置财务类型！", "温馨提示");
                    return;
                }
                //计算单据并参凭证数据
                if (cbx_sheet.SelectedValue == null) return;
                string strSheet_id = cbx_sheet.SelectedValue.ToString();
                if (string.IsNullOrWhiteSpace(strSheet_id)) return;
                strSheet_id = strSheet_id.Trim();
                // "itemsale" in any letter case goes to the sales path. Any other id containing
                // "PA" in any letter case goes to the PA path.
                if (strSheet_id.ToLower() == "itemsale")
                    strSheet_id = "ItemSale";
                if (strSheet_id == "ItemSale") //销售凭证数据处理
                {
                    TranVoucher_Sale();
                }
                else if (strSheet_id.ToUpper().Contains("PA"))
                {
                    TranVoucher_PA();
                }
                else
                {
                    TranVoucher_Sheet();
                }
                // The create-file button is enabled once at least one sheet has been converted.
                btn__createfile.Enabled = true;
            }
            // DealResultBalance runs once after all sheets here. The timer path calls it after
            // each sheet instead.
            DealResultBalance();

            transall = false;
        }

        /// <summary>
        /// 检查凭证数据借贷是否平衡
        /// </summary>
        /// <returns></returns>
        private int Check_trans_money()
        {
            //使用DataGridView读取合计行的借贷金额
            string strSheet_id = cbx_sheet.SelectedValue.ToString().Trim();
            //检查要生成的凭证数据汇总金额是否平衡
            double debit = Math.Round(Km_ConverHelper.StrToDouble(dgv_export.Rows[dgv_export.RowCount - 1].Cells["fdebit"].Value), 2);
            // The last row of dgv_export is read as the totals row. Both sides are rounded to two
            // decimals before they are compared, so 100.004 and 100.001 both become 100.00 and
            // count as balanced. The grid must hold at least one row; with none, the index is -1
            // and the row access throws.
            double credit = Math.Round(Km_ConverHelper.StrToDouble(dgv_export.Rows[dgv_export.RowCount - 1].Cells["fcredit"].Value), 2);
            if (debit != credit)
            {
                MessageBox.Show("当前凭证数据借贷不平，不能生成凭证文件！\n\n请检查设置是否正确！", "提示");
                // Returns -1 after the warning when the totals differ, and 1 when they match.
                return -1;
            }

            return 1;

        }
        //选择(添加，删除)门店
        private void cb_selectbranch_Click(object sender, EventArgs e)
        {
            // Opens the selection dialog with the current selection. On OK it rebuilds branchnos
            // as a comma-separated list of numbers and the text box as one branch name per line,
            // and then sets MideVelParm.SubBranch and SubBranchName.
            string branch = "";
            Km_SelectForm km_select = new Km_SelectForm("Branch", this.isbranchall, branchnos, dt_branch);
            if (km_select.ShowDialog() == DialogResult.OK)
            {
                dt_branch = km_select.rtnDT;
                // When the dialog returns no rows, branchnos keeps its old value but tb_branchno
                // is still set to the empty branch text.
                if (dt_branch.Rows.Count > 0)
                {
                    branchnos = "";

                    for (int i = 0; i < dt_branch.Rows.Count; i++)
                    {
                        // Rows with a blank branch_no are left out of both the number list and the
                        // name list.
                        if (dt_branch.Rows[i]["branch_no"].ToString().Trim() != "")
                        {
                            branchnos = branchnos + dt_branch.Rows[i]["branch_no"].ToString().Trim() + ",";
                            branch = branch + dt_branch.Rows[i]["branch_name"].ToString().Trim() + "\r\n";
                        }
                    }

                }
                // Removes the trailing comma, so "01,02," becomes "01,02".
                branchnos = branchnos.TrimEnd(',');
                tb_branchno.Text = branch;

                // When the selection includes the "*" entry shown as "[*]", SubBranch becomes "%"
                // and the branch name is cleared.
                if (branchnos.Contains("*") && branch.Contains("[*]"))
                {
                    MideVelParm.SubBranch = "%";
                    MideVelParm.SubBranchName = "";
                }
                else
                {
                    branch = Finance_Xsubs(branch, '\r', 1);
                    // A ']' at position 0 or no ']' at all skips this block, so SubBranch and
                    // SubBranchName keep their previous values.
                    if (branch.IndexOf("]") > 0)
                    {
                        // Substring starts at 1 to skip the first character, and its length comes
                        // from the position of ']' in branch itself, not in the piece being cut.
                        MideVelParm.SubBranch = (Finance_Xsubs(branch, ']', 1).Substring(1, branch.IndexOf(']') - 1));
                        MideVelParm.SubBranchName = Finance_Xsubs(branch, ']', 2);
                    }
                }
                // The sheet list is reloaded so it reflects the new branch selection.
                SearchSheet();
            }
        }
        //自动定时生成（完成定时解锁+生成）
        private void btn_auto_Click(object sender, EventArgs e)
        {
            string strReturnMsg = "";
            // The button text decides whether this click starts or stops the timer. This literal
            // must match the one set when starting.
            if (btn_auto.Text == "停止定时转凭证")
            {
                // Stopping is refused while a timed pass is running. timer1_Tick clears autotrans
                // before it calls this method, so its own stop requests go through.
                if (autotrans)
                {
                    MessageBox.Show("数据正在生成凭证中，请稍后再停止！", "温馨提示");
                    return;
                }
                // Only versions other than "BLD" and "XLS" register a connection record. Stopping
                // removes the record that starting added.
                if (MideVelParm.VsersionSet != "BLD" && MideVelParm.VsersionSet != "XLS")
                {
                    MideVelDao.GetConnectInfo("delconnet", ref strReturnMsg); //删除连接信息
                }
                SetEnable();
                autotrans = false;
                timer1.Stop();
                btn_auto.Text = "自动定时转凭证";
            }
            else
            {
                label_autotips.Visible = false;
                if (dt_export == null)
                {
                    MessageBox.Show("财务类型未初始化，请检查是否有设置财务类型！", "温馨提示");
                    return;
                }

                if (MideVelParm.VsersionSet != "BLD" && MideVelParm.VsersionSet != "XLS")
                {
                    // The "connetinfo" check must succeed before a connection is added. If it
                    // fails, its message is shown and the timer is not started.
                    if (MideVelDao.GetConnectInfo("connetinfo", ref strReturnMsg))
                    {
                        MideVelDao.GetConnectInfo("addconnet", ref strReturnMsg); //增加连接信息
                    }
                    else
                    {
                        MessageBox.Show(strReturnMsg, "提示信息");
                        return;
                    }


                }


                // "timer" keeps btn_auto enabled so the same button can stop the run.
                SetNotEnable("timer");
                btn_auto.Text = "停止定时转凭证";
                timer1.Start();
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            bool retbool = false;
            // Reads the time of the last completed pass from the ini file in MideVelParm.FileDir.
            string strPath = MideVelParm.FileDir + "\\MideVel.ini";
            MideVelIniFile km_Iniop = new MideVelIniFile(strPath); //实例化IniFiles对象
            string strtimerexec = km_Iniop.ReadString("app_env", "timerexec", "");
            if (strtimerexec != "")
            {
                try
                {
                    // One pass a day: the last pass (timerexec) must be earlier than today's
                    // AutoTimer, and the time must be at or past AutoTimer (string check below).
                    if (Convert.ToDateTime(strtimerexec) < Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd") + " " + MideVelParm.AutoTimer))
                    {
                        // Comparing the text only works because "HH:mm" is zero-padded and fixed
                        // width. AutoTimer must use the same form; "9:00" would sort after
                        // "10:00".
                        if (string.Compare(DateTime.Now.ToString("HH:mm"), MideVelParm.AutoTimer) >= 0)
                        {
                            retbool = true;
                        }
                    }
                }
                catch
                {
                    // If the stored time or AutoTimer cannot be parsed, a pass is run anyway.
                    retbool = true;
                }
            }
            else if (string.Compare(DateTime.Now.ToString("HH:mm"), MideVelParm.AutoTimer) >= 0)
            {
                retbool = true;
            }

            // autotrans blocks a second pass from starting while one is running. Stopping the
            // timer keeps ticks from arriving during the long loop.
            if (retbool == true && autotrans == false)
            {
                autotrans = true;
                // The time stamp is taken when the pass starts but is only written after every day
                // is done. A pass that ends early through btn_auto_Click is therefore not
                // recorded.
                strtimerexec = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                timer1.Stop();
                //按照外部应用程序，以前一天的开始计算
                int autoDays = Km_ConverHelper.StrToInt(MideVelParm.AutoDay);
                // Starts autoDays + 1 days back and moves forward one day at a time, for autoDays
                // days. With AutoDay "3", the pass covers 4, 3 and 2 days before now. With 0, no
                // day is processed, but timerexec is still recorded.
                DateTime dt = DateTime.Now.AddDays(-1 * (autoDays + 1));
                for (int i = 1; i <= autoDays; i++)
                {
                    //重新刷新日期
                    dtp_from.Value = dt;
                    // All date controls and the period are set to the same single day, so each
                    // pass covers one day per sheet.
                    dtp_to.Value = dt;
                    dateTimePicker3.Value = dt;
                    nud_fperiod.Value = dt.Month;

                    for (int k = 0; k < cbx_sheet.Items.Count; k++)
                    {
                        DataRowView drv = (DataRowView)cbx_sheet.Items[k];
                        cbx_sheet.SelectedValue = drv["Sheet_id"].ToString();
                        cbx_all.Checked = true;

                        //计算单据并参凭证数据
                        if (cbx_sheet.SelectedValue == null) continue;
                        string strSheet_id = cbx_sheet.SelectedValue.ToString();
                        if (string.IsNullOrWhiteSpace(strSheet_id)) continue;
                        automsg = "";
                        // A failure with a non-empty automsg stops the timer through the stop
                        // branch of btn_auto_Click and shows label_autotips. A failure with an
                        // empty automsg only skips this sheet.
                        if (!SearchDetail())
                        {
                            if (automsg != "")
                            {
                                autotrans = false;
                                label_autotips.Visible = true;
                                btn_auto_Click(null, null);
                                return;
                            }
                            continue;
                        }
                        strSheet_id = strSheet_id.Trim();
                        // Same sheet-id handling as TranALL: "itemsale" in any letter case, then
                        // an id containing "PA", then every other sheet.
                        if (strSheet_id.ToLower() == "itemsale")
                            strSheet_id = "ItemSale";
                        automsg = "";
                        if (strSheet_id == "ItemSale") //销售凭证数据处理
                        {
                            if (!TranVoucher_Sale())
                            {
                                if (automsg != "")
                                {
                                    autotrans = false;
                                    label_autotips.Visible = true;
                                    btn_auto_Click(null, null);
                                    return;
                                }
                                continue;
                            }
                        }
                        else if (strSheet_id.ToUpper().Contains("PA"))
                        {
                            if (!TranVoucher_PA())
                            {
                                if (automsg != "")
                                {
                                    autotrans = false;
                                    label_autotips.Visible = true;
                                    btn_auto_Click(null, null);
                                    return;
                                }
                                continue;
                            }
                        }
                        else
                        {
                            if (!TranVoucher_Sheet())
                            {
                                if (automsg != "")
                                {
                                    autotrans = false;
                                    label_autotips.Visible = true;
                                    btn_auto_Click(null, null);
                                    return;
                                }
                                continue;
                            }
                        }
                        // Unlike TranALL, balancing and file creation happen after each sheet,
                        // because each sheet and day produces its own file.
                        DealResultBalance();

                        // msgnoshow is set only around the unattended file creation and is reset
                        // right after it.
                        MideVel_Factory.finance.msgnoshow = true;
                        btn__createfile_Click(null, null);
                        MideVel_Factory.finance.msgnoshow = false;

                        MideVelLog.WriteLog(dt.ToString("yyyy-MM-dd") + "[" + strSheet_id + "]上传云！", "");
                    }
                    dt = dt.AddDays(1);
                }

                // Recording the start time of the pass means the time check skips later ticks
                // until AutoTimer on the next day.
                km_Iniop.WriteString("app_env", "timerexec", strtimerexec);

                autotrans = false;
                timer1.Start();
            }
        }

        private void cbx_supcust_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter selects the first item whose text starts with the typed code. Text is
            // wrapped in brackets unless it already starts with '[' and has a ']' after it, so
            // "A01" is searched as "[A01]".
            if (cbx_supcust.Focused && e.KeyCode == Keys.Enter && cbx_supcust.Items.Count > 0)
            {
                string v1 = cbx_supcust.Text;
                if (v1.IndexOf("]") <= 0 || v1.IndexOf("[") != 0)
                {
                    v1 = "[" + v1 + "]";
                }
                // FindString matches a prefix without regard to letter case and returns -1 when
                // nothing matches, which clears the selection.
                cbx_supcust.SelectedIndex = cbx_supcust.FindString(v1);
            }
        }

        private void cbx_supcust_TextChanged(object sender, EventArgs e)
        {
            // Uses the same bracket wrapping and lookup as the Enter key, but runs on every change
            // to the text.
            if (cbx_supcust.Items.Count > 0)
            {
                string v1 = cbx_supcust.Text;
                if (v1.IndexOf("]") <= 0 || v1.IndexOf("[") != 0)
                {
                    v1 = "[" + v1 + "]";
                }
                cbx_supcust.SelectedIndex = cbx_supcust.FindString(v1);
            }
        }

        private void cbx_supcust_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicking switches the box to an editable DropDown so a code can be typed.
            cbx_supcust.DropDownStyle = ComboBoxStyle.DropDown;
        }

        private void cbx_supcust_MouseLeave(object sender, EventArgs e)
        {
            // Leaving switches it back to DropDownList, which allows only list items.
            cbx_supcust.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        #region 代码生成器自动生成的代码（请勿修改）
        /// <summary>
        /// Disposes the designer's components container only on an explicit dispose, and then lets
        /// the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
