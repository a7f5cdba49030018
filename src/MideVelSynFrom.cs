/*
 * Shows a small always-on-top progress window that, once loaded, copies the inventory system's
 * accounting projects into the Finance_t_Project table on a background thread. The Load handler
 * captures the UI synchronization context and starts the worker. InitProject compares each source
 * row against the existing project rows of the same type, collects insert or update statements
 * into one batch, and saves the batch through MideVelDao. Progress, the row counter and the
 * TopMost switching around message boxes are all passed back to the UI thread. When the worker
 * returns, returns is set to "1" and the window is closed.
 */
namespace midevel
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Threading;
    using System.Windows.Forms;
    /// <summary>
    ///  描述：核算项目档案与进销存同步
    /// </summary>
    public class MideVelSynFrom : Form
    {
        private IContainer components = null;
        private Label label1;
        private ProgressBar progressBar1;
        private Label lb_num;
        /// <summary>
        /// Receives error text from the MideVelDao calls, which take it by reference.
        /// </summary>
        private string err = "";
        /// <summary>
        /// Stays "0" until the sync thread finishes, then becomes "1"; InitProject returns 1 or -1,
        /// both non-zero, so either outcome sets it.
        /// </summary>
        public string returns = "0";
        /// <summary>
        /// Source project rows; InitProject replaces this table, and its lambdas read its row count
        /// for the counter label.
        /// </summary>
        private DataTable dtProject = new DataTable();
        /// <summary>The UI thread's context, through which the sync worker changes the window.</summary>
        private SynchronizationContext ui;

        public MideVelSynFrom()
        {
            this.InitializeComponent();
        }
        private delegate void SetPos(int ipos);
        /// <summary>
        /// Sets the progress bar from any thread: off the UI thread it calls itself again through
        /// Invoke, which blocks the worker until the UI thread has applied the value.
        /// </summary>
        private void SetProgressBar(int ipos) //序号
        {
            if (this.InvokeRequired)
            {
                SetPos set = new SetPos(SetProgressBar);
                this.Invoke(set, new object[] { ipos });
            }
            else
            {
                this.progressBar1.Value = ipos;
            }

        }

        /// <summary>
        /// Doubles each single quote so that a value such as O'Neil is written as O''Neil and stays
        /// inside the quoted SQL literal; null gives an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// 2016-1-23
        /// 介绍：初始化项目核算基础数据(贸易总代分析)
        /// </summary>
        /// <returns></returns>
        private int InitProject()
        {
            // Returns -1 when saving the batch fails or an exception is thrown, otherwise 1; with
            // no source rows nothing is written and the success message still appears.
            string strWhere = "";//查询条件
            string ProjectType = "";//项目类型

            string sqlBatch = "";
            string sql = "";//执行删除，修改，新增和的sql语句

            int index = 0;
            int jj = 0;
            // The existing Finance_t_Project rows in dtTbProject are the target; dtProject holds
            // the inventory-side rows to copy into it.
            DataTable dtTbProject = MideVelDao.GetProjectListByType(ref err);//核算项目表
            dtProject = MideVelDao.GetAllProjectList(ref err);//进销存核算项目

            // With no existing rows, the target takes the source table's schema plus an ID column,
            // so the lookups and new rows below have the columns they use.
            if (dtTbProject == null)//如果没有基础 核算项目数据，就拷贝创建一个表
            {
                dtTbProject = dtProject.Clone();
                if (!dtTbProject.Columns.Contains("ID") || !dtTbProject.Columns.Contains("id"))
                {
                    dtTbProject.Columns.Add("ID");
                }
            }
            // Marks the loaded rows unchanged, so only rows added or edited in the loop count as
            // changes of the table.
            dtTbProject.AcceptChanges();

            if (dtProject.Rows.Count > 0) //进销存核算项目数据大于0条，就同步基础核算项目
            {
                try
                {
                    // The row-count check above matters here, since CopyToDataTable throws on an
                    // empty set; sorting by project_type puts the rows of one type next to each
                    // other for the grouping below.
                    dtProject = dtProject.Select("1=1", "project_type asc").CopyToDataTable();//按项目类型排序
                    DataTable dtRows = null;
                    Thread.Sleep(10);

                    for (int i = 0; i < dtProject.Rows.Count; i++)
                    {
                        jj++;

                        // Integer percentage of rows seen, except that the last row shows 80
                        // instead of 100; 100 is set only after the batch is saved. With 4 rows
                        // the bar shows 25, 50, 75, then 80.
                        if ((100 * (jj) / dtProject.Rows.Count) == 100)
                        {
                            SetProgressBar(80);
                        }
                        else
                        {
                            SetProgressBar((100 * (jj) / dtProject.Rows.Count));
                        }

                        // Send runs on the UI thread and waits for it, so the label shows the
                        // zero-based index, 0/4 to 3/4 for 4 rows, before the next row starts.
                        ui.Send(s => this.lb_num.Text = (i).ToString() + "/" + dtProject.Rows.Count, null);

                        // Cleared for each row, so a row that needs no change adds nothing to the
                        // batch; the filter matches a target row by jxc_id and project_type
                        // together.
                        sql = "";
                        //根据ID、项目类型、内码管控
                        strWhere = "(jxc_id='" + dtProject.Rows[i]["jxc_id"].ToString().Trim() + "' and ";
                        strWhere += "project_type='" + dtProject.Rows[i]["project_type"].ToString().Trim() + "') ";

                        // Because the rows are sorted by type, the target rows of a type are
                        // copied once, when the type changes. dtRows is that copy, so rows added
                        // to dtTbProject later in the loop are not in it. dtRows stays null when
                        // the target has no rows of that type.
                        if (ProjectType != dtProject.Rows[i]["project_type"].ToString().Trim() || i == 0) //如果项目类型没相等，就选中新的DtaTable
                        {
                            dtRows = null;
                            ProjectType = dtProject.Rows[i]["project_type"].ToString().Trim();

                            if (dtTbProject.Select("project_type='" + ProjectType + "'").Length > 0)
                            {
                                dtRows = dtTbProject.Select("project_type='" + ProjectType + "'").CopyToDataTable();
                            }
                        }
                        if (dtRows != null)
                        {
                            DataRow[] dr = dtRows.Select(strWhere);

                            if (dr.Length > 0)
                            {
                                // Names are compared ignoring case; only a different name leads to
                                // an update, which also rewrites project_id, other1 and other2 in
                                // the in-memory row.
                                if (dr[0]["jxc_name"].ToString().ToLower() != dtProject.Rows[i]["jxc_name"].ToString().ToLower())
                                {
                                    // The match was found in the copy, so the row to edit is
                                    // looked up again in dtTbProject itself.
                                    DataRow[] rows = dtTbProject.Select(strWhere);
                                    index = dtTbProject.Rows.IndexOf(rows[0]);
                                    dtTbProject.Rows[index]["jxc_name"] = dtProject.Rows[i]["jxc_name"].ToString();
                                    dtTbProject.Rows[index]["project_id"] = dtProject.Rows[i]["jxc_id"].ToString();
                                    dtTbProject.Rows[index]["other1"] = dtProject.Rows[i]["other1"].ToString();
                                    dtTbProject.Rows[index]["other2"] = dtProject.Rows[i]["other2"].ToString();

                                    string id = dtTbProject.Rows[index]["ID"].ToString();
                                    string project_id = dtTbProject.Rows[index]["project_id"].ToString();//进销存ID
                                    string jxc_name = dtTbProject.Rows[index]["jxc_name"].ToString();
                                    // The UPDATE keys on the ID without quotes. In XLS mode it is
                                    // also limited to the configured customer number, and each
                                    // statement ends with ";" so the statements can be joined into
                                    // one batch.
                                    sql = "update Finance_t_Project set project_id ='" + EscapeSql(project_id) + "',jxc_name='" + EscapeSql(jxc_name) + "' where ID =" + id;

                                    if (MideVelParm.VsersionSet == "XLS")
                                    {
                                        sql = sql + " and Cust_Id='" + EscapeSql(MideVelParm.XLSCustNo) + "';";
                                    }
                                    else
                                    {
                                        sql += ";";
                                    }
                                }
                            }
                            else
                            {
                                // No target row has this jxc_id and type, so a new row is added in
                                // memory, its project_id is set to the source jxc_id, and an
                                // INSERT is built; XLS mode adds the Cust_Id column.
                                DataRow newRow = dtTbProject.NewRow();
                                newRow["jxc_id"] = dtProject.Rows[i]["jxc_id"].ToString().Trim();
                                newRow["jxc_name"] = dtProject.Rows[i]["jxc_name"].ToString();
                                newRow["project_type"] = dtProject.Rows[i]["project_type"].ToString();
                                newRow["project_id"] = dtProject.Rows[i]["jxc_id"].ToString();
                                newRow["other1"] = dtProject.Rows[i]["other1"].ToString();
                                newRow["other2"] = dtProject.Rows[i]["other2"].ToString();
                                dtTbProject.Rows.Add(newRow);

                                if (MideVelParm.VsersionSet == "XLS")
                                {
                                    sql = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2,Cust_Id) "
                                                    + " values( '" + EscapeSql(newRow["jxc_id"].ToString()) + "','" + EscapeSql(newRow["jxc_name"].ToString()) + "','" + EscapeSql(newRow["project_type"].ToString())
                                                            + "','" + EscapeSql(newRow["project_id"].ToString()) + "','" + EscapeSql(newRow["other1"].ToString())
                                                            + "','" + EscapeSql(newRow["other2"].ToString()) + "','" + EscapeSql(MideVelParm.XLSCustNo) + "');";
                                }
                                else
                                {
                                    sql = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2) "
                                                   + " values( '" + EscapeSql(newRow["jxc_id"].ToString()) + "','" + EscapeSql(newRow["jxc_name"].ToString()) + "','" + EscapeSql(newRow["project_type"].ToString())
                                                           + "','" + EscapeSql(newRow["project_id"].ToString()) + "','" + EscapeSql(newRow["other1"].ToString())
                                                           + "','" + EscapeSql(newRow["other2"].ToString()) + "');";
                                }
                            }
                        }
                        else
                        {
                            // The same insert as above, used when the target has no rows of this
                            // type at all.
                            DataRow newRow = dtTbProject.NewRow();
                            newRow["jxc_id"] = dtProject.Rows[i]["jxc_id"].ToString().Trim();
                            newRow["jxc_name"] = dtProject.Rows[i]["jxc_name"].ToString();
                            newRow["project_type"] = dtProject.Rows[i]["project_type"].ToString();
                            newRow["project_id"] = dtProject.Rows[i]["jxc_id"].ToString();
                            newRow["other1"] = dtProject.Rows[i]["other1"].ToString();
                            newRow["other2"] = dtProject.Rows[i]["other2"].ToString();
                            dtTbProject.Rows.Add(newRow);

                            if (MideVelParm.VsersionSet == "XLS")
                            {
                                sql = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2,Cust_Id) "
                                                + " values( '" + EscapeSql(newRow["jxc_id"].ToString()) + "','" + EscapeSql(newRow["jxc_name"].ToString()) + "','" + EscapeSql(newRow["project_type"].ToString())
                                                        + "','" + EscapeSql(newRow["project_id"].ToString()) + "','" + EscapeSql(newRow["other1"].ToString())
                                                        + "','" + EscapeSql(newRow["other2"].ToString()) + "','" + EscapeSql(MideVelParm.XLSCustNo) + "');";
                            }
                            else
                            {
                                sql = "insert into  Finance_t_Project (jxc_id,jxc_name,project_type,project_id,other1,other2) "
                                               + " values( '" + EscapeSql(newRow["jxc_id"].ToString()) + "','" + EscapeSql(newRow["jxc_name"].ToString()) + "','" + EscapeSql(newRow["project_type"].ToString())
                                                       + "','" + EscapeSql(newRow["project_id"].ToString()) + "','" + EscapeSql(newRow["other1"].ToString())
                                                       + "','" + EscapeSql(newRow["other2"].ToString()) + "');";
                            }
                        }
                        if (sql != "")
                        {
                            sqlBatch += sql;
                        }
                    }
                    // 做表的增量修改
                    dtTbProject.GetChanges();
                    // All collected statements go to MideVelDao.Updata in one call; an empty batch
                    // skips the call and counts as success.
                    if (sqlBatch != "" && MideVelDao.Updata(sqlBatch, ref err) == false)
                    {
                        // The window is TopMost, so it is lowered while the message box shows and
                        // raised again afterwards.
                        ui.Send(s => this.TopMost = false, null);
                        MessageBox.Show("核算项目同步保存失败！", "提示信息");
                        ui.Send(s => this.TopMost = true, null);
                        return -1;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the loop or the save reports its message and ends the sync
                    // with -1.
                    ui.Send(s => this.TopMost = false, null);
                    MessageBox.Show("核算项目同步异常！" + ex.Message, "提示信息");
                    ui.Send(s => this.TopMost = true, null);
                    return -1;
                }
            }
            // The final counter shows total/total, for example 4/4.
            ui.Send(s => lb_num.Text = dtProject.Rows.Count.ToString() + "/" + dtProject.Rows.Count.ToString(), null);
            if (dtProject.Rows.Count > 0)
            {
                // After a successful save jj equals the row count, so this sets the bar to 100.
                SetProgressBar((100 * (jj) / dtProject.Rows.Count));
            }
            ui.Send(s => this.TopMost = false, null);
            MessageBox.Show("核算项目同步成功！", "提示信息");
            ui.Send(s => this.TopMost = true, null);
            return 1;
        }

        // 2015-10-13
        // 描述：加载操作
        private void MideVelSynFrom_Load(object sender, EventArgs e)
        {
            // Sets up the bar for 0–100 percent and captures the UI thread's context before the
            // worker starts, since the worker's Send and Post calls depend on it.
            int rtn = 0;
            this.progressBar1.Value = 0;
            this.progressBar1.Step = 1;
            this.progressBar1.Visible = true;
            this.progressBar1.BringToFront();
            this.progressBar1.Maximum = 100;
            ui = SynchronizationContext.Current;
            // The thread is marked as background, so an open sync does not keep the process alive
            // on exit; InitProject runs entirely on this thread.
            new Thread(() =>
            {
                rtn = InitProject();
                if (rtn != 0)
                {
                    returns = "1";
                    // The window is closed on the UI thread through its synchronization context, which
                    // needs no handle of this window: Close does nothing harmful if it is already gone.
                    ui.Post(s => this.Close(), null);
                }
            }) { IsBackground = true }.Start();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fixed tool window that is TopMost and has no control box; the Load handler is
        /// attached here, so showing the form starts the sync.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lb_num = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("宋体", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(1, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(561, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "正在同步中，请稍后。。。。。";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(-3, -1);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(572, 26);
            this.progressBar1.TabIndex = 1;
            // 
            // lb_num
            // 
            this.lb_num.ForeColor = System.Drawing.Color.Blue;
            this.lb_num.Location = new System.Drawing.Point(462, 30);
            this.lb_num.Name = "lb_num";
            this.lb_num.Size = new System.Drawing.Size(100, 23);
            this.lb_num.TabIndex = 2;
            this.lb_num.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MideVelSynFrom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(565, 57);
            this.ControlBox = false;
            this.Controls.Add(this.lb_num);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "MideVelSynFrom";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "同步数据";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MideVelSynFrom_Load);
            this.ResumeLayout(false);

        }
    }
}
