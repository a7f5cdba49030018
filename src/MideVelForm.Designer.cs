namespace midevel
{
    partial class MideVelForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.cbx_sheet = new System.Windows.Forms.ComboBox();
            this.dtp_from = new System.Windows.Forms.DateTimePicker();
            this.dtp_to = new System.Windows.Forms.DateTimePicker();
            this.cb_selectbranch = new System.Windows.Forms.Button();
            this.tb_branchno = new System.Windows.Forms.TextBox();
            this.cbx_supcust = new System.Windows.Forms.ComboBox();
            this.btn_select = new System.Windows.Forms.Button();
            this.cbx_all = new System.Windows.Forms.CheckBox();
            this.checkBox_auto = new System.Windows.Forms.CheckBox();
            this.dgv_sheet = new System.Windows.Forms.DataGridView();
            this.check_mk = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.sheet_no = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oper_date = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.branch_name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sheet_amount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgv_detail = new System.Windows.Forms.DataGridView();
            this.sheetno = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgv_sale = new System.Windows.Forms.DataGridView();
            this.dateTimePicker3 = new System.Windows.Forms.DateTimePicker();
            this.nud_fperiod = new System.Windows.Forms.NumericUpDown();
            this.btn__tran = new System.Windows.Forms.Button();
            this.btn_transall = new System.Windows.Forms.Button();
            this.btn_auto = new System.Windows.Forms.Button();
            this.label_autotips = new System.Windows.Forms.Label();
            this.cbx_datatype = new System.Windows.Forms.ComboBox();
            this.btn__createfile = new System.Windows.Forms.Button();
            this.btn_print = new System.Windows.Forms.Button();
            this.btn_Liulan = new System.Windows.Forms.Button();
            this.lb_filetips = new System.Windows.Forms.Label();
            this.dgv_export = new System.Windows.Forms.DataGridView();
            this.flow_no = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fperiod = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fgroup = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fnum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fexp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.facctid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fdebit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fcredit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.project_type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.btn_set = new System.Windows.Forms.Button();
            this.btn_close = new System.Windows.Forms.Button();
            this.btn_kee = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_sheet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_detail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_sale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_export)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_fperiod)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1 查询条件
            // 
            this.groupBox1.Text = "查询条件";
            this.groupBox1.Location = new System.Drawing.Point(8, 4);
            this.groupBox1.Size = new System.Drawing.Size(1180, 78);
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label1, this.cbx_sheet, this.label2, this.dtp_from, this.label3, this.dtp_to, this.cb_selectbranch,
                this.tb_branchno, this.label4, this.cbx_supcust, this.btn_select, this.cbx_all, this.checkBox_auto });
            this.label1.Text = "单据类型";
            this.label1.Location = new System.Drawing.Point(10, 24);
            this.label1.AutoSize = true;
            this.cbx_sheet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbx_sheet.Location = new System.Drawing.Point(72, 20);
            this.cbx_sheet.Size = new System.Drawing.Size(170, 22);
            this.cbx_sheet.SelectedIndexChanged += new System.EventHandler(this.cbx_sheet_SelectedIndexChanged);
            this.label2.Text = "日期从";
            this.label2.Location = new System.Drawing.Point(252, 24);
            this.label2.AutoSize = true;
            this.dtp_from.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtp_from.Location = new System.Drawing.Point(300, 20);
            this.dtp_from.Size = new System.Drawing.Size(120, 22);
            this.dtp_from.ValueChanged += new System.EventHandler(this.dtp_ValueChanged);
            this.label3.Text = "到";
            this.label3.Location = new System.Drawing.Point(426, 24);
            this.label3.AutoSize = true;
            this.dtp_to.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtp_to.Location = new System.Drawing.Point(448, 20);
            this.dtp_to.Size = new System.Drawing.Size(120, 22);
            this.dtp_to.ValueChanged += new System.EventHandler(this.dtp_ValueChanged);
            this.cb_selectbranch.Text = "选择门店";
            this.cb_selectbranch.Location = new System.Drawing.Point(580, 18);
            this.cb_selectbranch.Size = new System.Drawing.Size(80, 26);
            this.cb_selectbranch.Click += new System.EventHandler(this.cb_selectbranch_Click);
            this.tb_branchno.Multiline = true;
            this.tb_branchno.ReadOnly = true;
            this.tb_branchno.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_branchno.Location = new System.Drawing.Point(666, 14);
            this.tb_branchno.Size = new System.Drawing.Size(190, 56);
            this.label4.Text = "供应商/客户";
            this.label4.Location = new System.Drawing.Point(10, 52);
            this.label4.AutoSize = true;
            this.cbx_supcust.Location = new System.Drawing.Point(86, 48);
            this.cbx_supcust.Size = new System.Drawing.Size(156, 22);
            this.cbx_supcust.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cbx_supcust_KeyDown);
            this.cbx_supcust.TextChanged += new System.EventHandler(this.cbx_supcust_TextChanged);
            this.cbx_supcust.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cbx_supcust_MouseClick);
            this.cbx_supcust.MouseLeave += new System.EventHandler(this.cbx_supcust_MouseLeave);
            this.cbx_supcust.SelectedIndexChanged += new System.EventHandler(this.dtp_ValueChanged);
            this.btn_select.Text = "查询";
            this.btn_select.Location = new System.Drawing.Point(870, 18);
            this.btn_select.Size = new System.Drawing.Size(80, 26);
            this.btn_select.Click += new System.EventHandler(this.btn_select_Click);
            this.cbx_all.Text = "全选";
            this.cbx_all.Location = new System.Drawing.Point(960, 22);
            this.cbx_all.AutoSize = true;
            this.cbx_all.CheckedChanged += new System.EventHandler(this.cbx_all_CheckedChanged);
            this.checkBox_auto.Text = "自动转凭证";
            this.checkBox_auto.Location = new System.Drawing.Point(1030, 22);
            this.checkBox_auto.AutoSize = true;
            this.checkBox_auto.CheckedChanged += new System.EventHandler(this.checkBox_auto_CheckedChanged);
            // 
            // groupBox2 单据列表
            // 
            this.groupBox2.Text = "单据列表";
            this.groupBox2.Location = new System.Drawing.Point(8, 86);
            this.groupBox2.Size = new System.Drawing.Size(400, 250);
            this.groupBox2.Controls.Add(this.dgv_sheet);
            this.dgv_sheet.AllowUserToAddRows = false;
            this.dgv_sheet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_sheet.RowHeadersVisible = false;
            this.dgv_sheet.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.check_mk, this.sheet_no, this.oper_date, this.branch_name, this.sheet_amount });
            this.check_mk.HeaderText = "选择";
            this.check_mk.Name = "check_mk";
            this.check_mk.TrueValue = "1";
            this.check_mk.FalseValue = "0";
            this.check_mk.Width = 40;
            this.sheet_no.HeaderText = "单据号";
            this.sheet_no.Name = "sheet_no";
            this.sheet_no.ReadOnly = true;
            this.sheet_no.Width = 120;
            this.oper_date.HeaderText = "日期";
            this.oper_date.Name = "oper_date";
            this.oper_date.ReadOnly = true;
            this.branch_name.HeaderText = "门店";
            this.branch_name.Name = "branch_name";
            this.branch_name.ReadOnly = true;
            this.sheet_amount.HeaderText = "金额";
            this.sheet_amount.Name = "sheet_amount";
            this.sheet_amount.ReadOnly = true;
            // 
            // groupBox3 单据明细
            // 
            this.groupBox3.Text = "单据明细";
            this.groupBox3.Location = new System.Drawing.Point(414, 86);
            this.groupBox3.Size = new System.Drawing.Size(774, 250);
            this.groupBox3.Controls.Add(this.dgv_detail);
            this.groupBox3.Controls.Add(this.dgv_sale);
            this.dgv_detail.AllowUserToAddRows = false;
            this.dgv_detail.ReadOnly = true;
            this.dgv_detail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_detail.Columns.Add(this.sheetno);
            this.sheetno.HeaderText = "单据号";
            this.sheetno.Name = "sheetno";
            this.sheetno.DataPropertyName = "sheetno";
            this.dgv_sale.AllowUserToAddRows = false;
            this.dgv_sale.ReadOnly = true;
            this.dgv_sale.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_sale.Visible = false;
            // 
            // groupBox4 凭证
            // 
            this.groupBox4.Text = "转凭证";
            this.groupBox4.Location = new System.Drawing.Point(8, 340);
            this.groupBox4.Size = new System.Drawing.Size(700, 80);
            this.groupBox4.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label5, this.dateTimePicker3, this.label6, this.nud_fperiod, this.btn__tran, this.btn_transall });
            this.label5.Text = "凭证日期";
            this.label5.Location = new System.Drawing.Point(10, 22);
            this.label5.AutoSize = true;
            this.dateTimePicker3.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker3.Location = new System.Drawing.Point(72, 18);
            this.dateTimePicker3.Size = new System.Drawing.Size(120, 22);
            this.label6.Text = "会计期间";
            this.label6.Location = new System.Drawing.Point(10, 50);
            this.label6.AutoSize = true;
            this.nud_fperiod.Minimum = 1;
            this.nud_fperiod.Maximum = 12;
            this.nud_fperiod.Value = 1;
            this.nud_fperiod.Location = new System.Drawing.Point(72, 46);
            this.nud_fperiod.Size = new System.Drawing.Size(60, 22);
            this.btn__tran.Text = "转凭证";
            this.btn__tran.Location = new System.Drawing.Point(194, 43);
            this.btn__tran.Size = new System.Drawing.Size(90, 28);
            this.btn__tran.Click += new System.EventHandler(this.btn__tran_Click);
            this.btn_transall.Text = "所有业务类型";
            this.btn_transall.Location = new System.Drawing.Point(292, 43);
            this.btn_transall.Size = new System.Drawing.Size(110, 28);
            this.btn_transall.Click += new System.EventHandler(this.btn_transall_Click);
            this.btn_auto.Text = "自动定时转凭证";
            // 定时转凭证运行时各分组被锁定，停止按钮直接放在窗体上
            this.btn_auto.Location = new System.Drawing.Point(8, 720);
            this.btn_auto.Size = new System.Drawing.Size(120, 28);
            this.btn_auto.Click += new System.EventHandler(this.btn_auto_Click);
            this.label_autotips.Text = "定时转凭证运行中";
            this.label_autotips.Location = new System.Drawing.Point(140, 727);
            this.label_autotips.AutoSize = true;
            this.label_autotips.Visible = false;
            // 
            // groupBox5 生成文件
            // 
            this.groupBox5.Text = "接口文件";
            this.groupBox5.Location = new System.Drawing.Point(714, 340);
            this.groupBox5.Size = new System.Drawing.Size(474, 80);
            this.groupBox5.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.cbx_datatype, this.btn__createfile, this.btn_print, this.btn_Liulan, this.lb_filetips });
            this.cbx_datatype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbx_datatype.Items.AddRange(new object[] { ".DBF", ".TXT", ".XLS", ".CSV" });
            this.cbx_datatype.Location = new System.Drawing.Point(10, 46);
            this.cbx_datatype.Size = new System.Drawing.Size(80, 22);
            this.btn__createfile.Text = "生成文件";
            this.btn__createfile.Location = new System.Drawing.Point(100, 43);
            this.btn__createfile.Size = new System.Drawing.Size(90, 28);
            this.btn__createfile.Click += new System.EventHandler(this.btn__createfile_Click);
            this.btn_print.Text = "打印";
            this.btn_print.Location = new System.Drawing.Point(198, 43);
            this.btn_print.Size = new System.Drawing.Size(80, 28);
            this.btn_print.Click += new System.EventHandler(this.btn_print_Click);
            this.btn_Liulan.Text = "浏览";
            this.btn_Liulan.Location = new System.Drawing.Point(286, 43);
            this.btn_Liulan.Size = new System.Drawing.Size(80, 28);
            this.btn_Liulan.Click += new System.EventHandler(this.btn_Liulan_Click);
            this.lb_filetips.Text = "正在生成接口文件...";
            this.lb_filetips.Location = new System.Drawing.Point(10, 20);
            this.lb_filetips.AutoSize = true;
            this.lb_filetips.Visible = false;
            // 
            // groupBox6 凭证数据
            // 
            this.groupBox6.Text = "凭证数据";
            this.groupBox6.Location = new System.Drawing.Point(8, 424);
            this.groupBox6.Size = new System.Drawing.Size(1180, 290);
            this.groupBox6.Controls.Add(this.progressBar1);
            this.groupBox6.Controls.Add(this.progressBar2);
            this.groupBox6.Controls.Add(this.dgv_export);
            this.dgv_export.AllowUserToAddRows = false;
            this.dgv_export.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_export.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.flow_no, this.fperiod, this.fgroup, this.fnum, this.fexp, this.facctid, this.fdebit, this.fcredit, this.project_type });
            this.dgv_export.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgv_export_DataError);
            this.flow_no.HeaderText = "序号";
            this.flow_no.Name = "flow_no";
            this.flow_no.Width = 50;
            this.fperiod.HeaderText = "期间";
            this.fperiod.Name = "fperiod";
            this.fperiod.Width = 50;
            this.fgroup.HeaderText = "字";
            this.fgroup.Name = "fgroup";
            this.fgroup.Width = 60;
            this.fnum.HeaderText = "号";
            this.fnum.Name = "fnum";
            this.fnum.Width = 50;
            this.fexp.HeaderText = "摘要";
            this.fexp.Name = "fexp";
            this.fexp.Width = 260;
            this.facctid.HeaderText = "科目";
            this.facctid.Name = "facctid";
            this.facctid.Width = 120;
            this.fdebit.HeaderText = "借方金额";
            this.fdebit.Name = "fdebit";
            this.fcredit.HeaderText = "贷方金额";
            this.fcredit.Name = "fcredit";
            this.project_type.HeaderText = "核算项目";
            this.project_type.Name = "project_type";
            this.project_type.Width = 300;
            this.progressBar1.Location = new System.Drawing.Point(300, 120);
            this.progressBar1.Size = new System.Drawing.Size(580, 20);
            this.progressBar1.Visible = false;
            this.progressBar2.Location = new System.Drawing.Point(300, 146);
            this.progressBar2.Size = new System.Drawing.Size(580, 20);
            this.progressBar2.Visible = false;
            // 
            // btn_set, btn_close
            // 
            this.btn_set.Text = "设置";
            this.btn_set.Location = new System.Drawing.Point(1000, 720);
            this.btn_set.Size = new System.Drawing.Size(90, 28);
            this.btn_set.Click += new System.EventHandler(this.btn_set_Click);
            this.btn_kee.Text = "金蝶云星空设置";
            this.btn_kee.Location = new System.Drawing.Point(870, 720);
            this.btn_kee.Size = new System.Drawing.Size(122, 28);
            this.btn_kee.Click += new System.EventHandler(this.btn_kee_Click);
            this.btn_close.Text = "退出";
            this.btn_close.Location = new System.Drawing.Point(1098, 720);
            this.btn_close.Size = new System.Drawing.Size(90, 28);
            this.btn_close.Click += new System.EventHandler(this.btn_close_Click);
            this.timer1.Interval = 60000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // MideVelForm
            // 
            this.ClientSize = new System.Drawing.Size(1196, 756);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.groupBox1, this.groupBox2, this.groupBox3, this.groupBox4, this.groupBox5, this.groupBox6, this.btn_auto, this.label_autotips, this.btn_kee, this.btn_set, this.btn_close });
            this.Text = "财务接口";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.MideVelForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MideVelForm_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_sheet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_detail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_sale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_export)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_fperiod)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.ComboBox cbx_sheet;
        private System.Windows.Forms.DateTimePicker dtp_from;
        private System.Windows.Forms.DateTimePicker dtp_to;
        private System.Windows.Forms.Button cb_selectbranch;
        private System.Windows.Forms.TextBox tb_branchno;
        private System.Windows.Forms.ComboBox cbx_supcust;
        private System.Windows.Forms.Button btn_select;
        private System.Windows.Forms.CheckBox cbx_all;
        private System.Windows.Forms.CheckBox checkBox_auto;
        private System.Windows.Forms.DataGridView dgv_sheet;
        private System.Windows.Forms.DataGridViewCheckBoxColumn check_mk;
        private System.Windows.Forms.DataGridViewTextBoxColumn sheet_no;
        private System.Windows.Forms.DataGridViewTextBoxColumn oper_date;
        private System.Windows.Forms.DataGridViewTextBoxColumn branch_name;
        private System.Windows.Forms.DataGridViewTextBoxColumn sheet_amount;
        private System.Windows.Forms.DataGridView dgv_detail;
        private System.Windows.Forms.DataGridViewTextBoxColumn sheetno;
        private System.Windows.Forms.DataGridView dgv_sale;
        private System.Windows.Forms.DateTimePicker dateTimePicker3;
        private System.Windows.Forms.NumericUpDown nud_fperiod;
        private System.Windows.Forms.Button btn__tran;
        private System.Windows.Forms.Button btn_transall;
        private System.Windows.Forms.Button btn_auto;
        private System.Windows.Forms.Label label_autotips;
        private System.Windows.Forms.ComboBox cbx_datatype;
        private System.Windows.Forms.Button btn__createfile;
        private System.Windows.Forms.Button btn_print;
        private System.Windows.Forms.Button btn_Liulan;
        private System.Windows.Forms.Label lb_filetips;
        private System.Windows.Forms.DataGridView dgv_export;
        private System.Windows.Forms.DataGridViewTextBoxColumn flow_no;
        private System.Windows.Forms.DataGridViewTextBoxColumn fperiod;
        private System.Windows.Forms.DataGridViewTextBoxColumn fgroup;
        private System.Windows.Forms.DataGridViewTextBoxColumn fnum;
        private System.Windows.Forms.DataGridViewTextBoxColumn fexp;
        private System.Windows.Forms.DataGridViewTextBoxColumn facctid;
        private System.Windows.Forms.DataGridViewTextBoxColumn fdebit;
        private System.Windows.Forms.DataGridViewTextBoxColumn fcredit;
        private System.Windows.Forms.DataGridViewTextBoxColumn project_type;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.Button btn_set;
        private System.Windows.Forms.Button btn_close;
        private System.Windows.Forms.Button btn_kee;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
    }
}
