namespace midevel
{
    partial class MideVelSetForm_Page2
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.dgv_subsup = new System.Windows.Forms.DataGridView();
            this.Column22 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column48 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column51 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column49 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column50 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column52 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column53 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgv_subcls = new System.Windows.Forms.DataGridView();
            this.dgv_substock = new System.Windows.Forms.DataGridView();
            this.Column41 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column42 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column47 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column43 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column44 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column45 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column46 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgv_subpool = new System.Windows.Forms.DataGridView();
            this.Column16 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column17 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column18 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column19 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column20 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column21 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgv_subtax = new System.Windows.Forms.DataGridView();
            this.Column28 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column29 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column30 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column31 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column32 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column33 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgv_subpay = new System.Windows.Forms.DataGridView();
            this.Column34 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column35 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column36 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column37 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column38 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column39 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column40 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgv_subpro = new System.Windows.Forms.DataGridView();
            this.Column11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column12 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column13 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column14 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column15 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgv_subject = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column7 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tv_subject = new System.Windows.Forms.TreeView();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column23 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column24 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column25 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column26 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column27 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subsup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subcls)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_substock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subpool)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subtax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subpay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subpro)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subject)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(19, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(533, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "温馨提醒：只有最末级的子科目才能关联商品类别，只有第一级科目可以关联付款方式和经营方式！";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.Red;
            this.label2.Location = new System.Drawing.Point(22, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(395, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "         同一个一级科目下的所有最末级子科目不能关联相同的商品类别";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(723, 13);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(64, 31);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "保存(&S)";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(793, 13);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(64, 31);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "关闭(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnDelete);
            this.groupBox1.Controls.Add(this.btnAdd);
            this.groupBox1.Controls.Add(this.btnClose);
            this.groupBox1.Controls.Add(this.btnSave);
            this.groupBox1.Location = new System.Drawing.Point(12, -3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(882, 55);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(653, 13);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(64, 31);
            this.btnDelete.TabIndex = 5;
            this.btnDelete.Text = "删除(&D)";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(583, 13);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(64, 31);
            this.btnAdd.TabIndex = 4;
            this.btnAdd.Text = "新增(&A)";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.dgv_subsup);
            this.groupBox2.Controls.Add(this.dgv_subcls);
            this.groupBox2.Controls.Add(this.dgv_substock);
            this.groupBox2.Controls.Add(this.dgv_subpool);
            this.groupBox2.Controls.Add(this.dgv_subtax);
            this.groupBox2.Controls.Add(this.dgv_subpay);
            this.groupBox2.Controls.Add(this.dgv_subpro);
            this.groupBox2.Controls.Add(this.dgv_subject);
            this.groupBox2.Controls.Add(this.tv_subject);
            this.groupBox2.Location = new System.Drawing.Point(13, 51);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(881, 491);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            // 
            // dgv_subsup
            // 
            this.dgv_subsup.AllowUserToAddRows = false;
            this.dgv_subsup.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_subsup.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_subsup.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_subsup.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column22,
            this.Column48,
            this.Column51,
            this.Column49,
            this.Column50,
            this.Column52,
            this.Column53});
            this.dgv_subsup.Location = new System.Drawing.Point(692, 236);
            this.dgv_subsup.Name = "dgv_subsup";
            this.dgv_subsup.RowHeadersVisible = false;
            this.dgv_subsup.RowTemplate.Height = 23;
            this.dgv_subsup.Size = new System.Drawing.Size(182, 246);
            this.dgv_subsup.TabIndex = 8;
            // 
            // Column22
            // 
            this.Column22.HeaderText = "Column22";
            this.Column22.Name = "Column22";
            this.Column22.Visible = false;
            // 
            // Column48
            // 
            this.Column48.FalseValue = "0";
            this.Column48.HeaderText = "选择";
            this.Column48.IndeterminateValue = "0";
            this.Column48.Name = "Column48";
            this.Column48.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column48.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column48.TrueValue = "1";
            this.Column48.Width = 60;
            // 
            // Column51
            // 
            this.Column51.HeaderText = "科目编码";
            this.Column51.Name = "Column51";
            this.Column51.Visible = false;
            // 
            // Column49
            // 
            this.Column49.HeaderText = "供应商";
            this.Column49.Name = "Column49";
            this.Column49.Visible = false;
            // 
            // Column50
            // 
            this.Column50.FillWeight = 120F;
            this.Column50.HeaderText = "供应商";
            this.Column50.Name = "Column50";
            this.Column50.Visible = false;
            this.Column50.Width = 120;
            // 
            // Column52
            // 
            this.Column52.HeaderText = "供应商";
            this.Column52.Name = "Column52";
            this.Column52.ReadOnly = true;
            this.Column52.Width = 200;
            // 
            // Column53
            // 
            this.Column53.HeaderText = "Column53";
            this.Column53.Name = "Column53";
            this.Column53.Visible = false;
            // 
            // dgv_subcls
            // 
            this.dgv_subcls.AllowUserToAddRows = false;
            this.dgv_subcls.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_subcls.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_subcls.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_subcls.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column23,
            this.Column24,
            this.Column25,
            this.Column26,
            this.Column27});
            this.dgv_subcls.Location = new System.Drawing.Point(692, 238);
            this.dgv_subcls.Name = "dgv_subcls";
            this.dgv_subcls.RowHeadersVisible = false;
            this.dgv_subcls.RowTemplate.Height = 23;
            this.dgv_subcls.Size = new System.Drawing.Size(183, 246);
            this.dgv_subcls.TabIndex = 5;
            this.dgv_subcls.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DGV_CellFormatting);
            this.dgv_subcls.DoubleClick += new System.EventHandler(this.dgv_subcls_DoubleClick);
            // 
            // dgv_substock
            // 
            this.dgv_substock.AllowUserToAddRows = false;
            this.dgv_substock.BackgroundColor = System.Drawing.Color.White;
            this.dgv_substock.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_substock.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_substock.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column41,
            this.Column42,
            this.Column47,
            this.Column43,
            this.Column44,
            this.Column45,
            this.Column46});
            this.dgv_substock.Location = new System.Drawing.Point(692, 236);
            this.dgv_substock.Name = "dgv_substock";
            this.dgv_substock.RowHeadersVisible = false;
            this.dgv_substock.RowTemplate.Height = 23;
            this.dgv_substock.Size = new System.Drawing.Size(183, 246);
            this.dgv_substock.TabIndex = 7;
            // 
            // Column41
            // 
            this.Column41.HeaderText = "Column41";
            this.Column41.Name = "Column41";
            this.Column41.Visible = false;
            // 
            // Column42
            // 
            this.Column42.FalseValue = "0";
            this.Column42.FillWeight = 55F;
            this.Column42.HeaderText = "选择";
            this.Column42.IndeterminateValue = "0";
            this.Column42.Name = "Column42";
            this.Column42.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column42.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column42.TrueValue = "1";
            this.Column42.Width = 55;
            // 
            // Column47
            // 
            this.Column47.HeaderText = "科目编码";
            this.Column47.Name = "Column47";
            this.Column47.Visible = false;
            // 
            // Column43
            // 
            this.Column43.HeaderText = "门店";
            this.Column43.Name = "Column43";
            this.Column43.Visible = false;
            // 
            // Column44
            // 
            this.Column44.HeaderText = "门店";
            this.Column44.Name = "Column44";
            this.Column44.Visible = false;
            this.Column44.Width = 120;
            // 
            // Column45
            // 
            this.Column45.HeaderText = "门店";
            this.Column45.Name = "Column45";
            this.Column45.ReadOnly = true;
            this.Column45.Width = 200;
            // 
            // Column46
            // 
            this.Column46.HeaderText = "Column46";
            this.Column46.Name = "Column46";
            this.Column46.Visible = false;
            // 
            // dgv_subpool
            // 
            this.dgv_subpool.AllowUserToAddRows = false;
            this.dgv_subpool.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_subpool.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_subpool.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_subpool.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column16,
            this.Column17,
            this.Column18,
            this.Column19,
            this.Column20,
            this.Column21});
            this.dgv_subpool.Location = new System.Drawing.Point(692, 236);
            this.dgv_subpool.Name = "dgv_subpool";
            this.dgv_subpool.RowHeadersVisible = false;
            this.dgv_subpool.RowTemplate.Height = 23;
            this.dgv_subpool.Size = new System.Drawing.Size(183, 246);
            this.dgv_subpool.TabIndex = 6;
            this.dgv_subpool.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DGV_CellFormatting);
            // 
            // Column16
            // 
            this.Column16.HeaderText = "Column16";
            this.Column16.Name = "Column16";
            this.Column16.Visible = false;
            // 
            // Column17
            // 
            this.Column17.FalseValue = "0";
            this.Column17.HeaderText = "选择";
            this.Column17.IndeterminateValue = "0";
            this.Column17.Name = "Column17";
            this.Column17.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column17.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column17.TrueValue = "1";
            this.Column17.Width = 55;
            // 
            // Column18
            // 
            this.Column18.HeaderText = "科目编码";
            this.Column18.Name = "Column18";
            this.Column18.Visible = false;
            this.Column18.Width = 180;
            // 
            // Column19
            // 
            this.Column19.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.Column19.HeaderText = "经营方式";
            this.Column19.Name = "Column19";
            this.Column19.ReadOnly = true;
            this.Column19.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column19.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column19.Width = 120;
            // 
            // Column20
            // 
            this.Column20.HeaderText = "Column20";
            this.Column20.Name = "Column20";
            this.Column20.Visible = false;
            // 
            // Column21
            // 
            this.Column21.HeaderText = "Column21";
            this.Column21.Name = "Column21";
            this.Column21.Visible = false;
            // 
            // dgv_subtax
            // 
            this.dgv_subtax.AllowUserToAddRows = false;
            this.dgv_subtax.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_subtax.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_subtax.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_subtax.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column28,
            this.Column29,
            this.Column30,
            this.Column31,
            this.Column32,
            this.Column33});
            this.dgv_subtax.Location = new System.Drawing.Point(692, 236);
            this.dgv_subtax.Name = "dgv_subtax";
            this.dgv_subtax.RowHeadersVisible = false;
            this.dgv_subtax.RowTemplate.Height = 23;
            this.dgv_subtax.Size = new System.Drawing.Size(183, 246);
            this.dgv_subtax.TabIndex = 4;
            this.dgv_subtax.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DGV_CellFormatting);
            // 
            // Column28
            // 
            this.Column28.HeaderText = "Column28";
            this.Column28.Name = "Column28";
            this.Column28.Visible = false;
            // 
            // Column29
            // 
            this.Column29.FalseValue = "0";
            this.Column29.HeaderText = "选择";
            this.Column29.IndeterminateValue = "0";
            this.Column29.Name = "Column29";
            this.Column29.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column29.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column29.TrueValue = "1";
            this.Column29.Width = 55;
            // 
            // Column30
            // 
            this.Column30.HeaderText = "科目编码";
            this.Column30.Name = "Column30";
            this.Column30.Visible = false;
            // 
            // Column31
            // 
            dataGridViewCellStyle1.NullValue = null;
            this.Column31.DefaultCellStyle = dataGridViewCellStyle1;
            this.Column31.HeaderText = "税率";
            this.Column31.Name = "Column31";
            this.Column31.Width = 120;
            // 
            // Column32
            // 
            this.Column32.HeaderText = "Column32";
            this.Column32.Name = "Column32";
            this.Column32.Visible = false;
            // 
            // Column33
            // 
            this.Column33.HeaderText = "Column33";
            this.Column33.Name = "Column33";
            this.Column33.Visible = false;
            // 
            // dgv_subpay
            // 
            this.dgv_subpay.AllowUserToAddRows = false;
            this.dgv_subpay.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_subpay.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_subpay.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_subpay.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column34,
            this.Column35,
            this.Column36,
            this.Column37,
            this.Column38,
            this.Column39,
            this.Column40});
            this.dgv_subpay.Location = new System.Drawing.Point(692, 236);
            this.dgv_subpay.Name = "dgv_subpay";
            this.dgv_subpay.RowHeadersVisible = false;
            this.dgv_subpay.RowTemplate.Height = 23;
            this.dgv_subpay.Size = new System.Drawing.Size(183, 246);
            this.dgv_subpay.TabIndex = 3;
            this.dgv_subpay.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DGV_CellFormatting);
            // 
            // Column34
            // 
            this.Column34.HeaderText = "Column34";
            this.Column34.Name = "Column34";
            this.Column34.Visible = false;
            // 
            // Column35
            // 
            this.Column35.FalseValue = "0";
            this.Column35.HeaderText = "选择";
            this.Column35.IndeterminateValue = "0";
            this.Column35.Name = "Column35";
            this.Column35.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column35.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column35.TrueValue = "1";
            this.Column35.Width = 55;
            // 
            // Column36
            // 
            this.Column36.HeaderText = "科目编码";
            this.Column36.Name = "Column36";
            this.Column36.Visible = false;
            // 
            // Column37
            // 
            this.Column37.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.Column37.HeaderText = "付款方式";
            this.Column37.Name = "Column37";
            this.Column37.ReadOnly = true;
            this.Column37.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column37.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column37.Width = 120;
            // 
            // Column38
            // 
            this.Column38.HeaderText = "Column38";
            this.Column38.Name = "Column38";
            this.Column38.Visible = false;
            // 
            // Column39
            // 
            this.Column39.HeaderText = "Column39";
            this.Column39.Name = "Column39";
            this.Column39.Visible = false;
            // 
            // Column40
            // 
            this.Column40.HeaderText = "Column40";
            this.Column40.Name = "Column40";
            this.Column40.Visible = false;
            // 
            // dgv_subpro
            // 
            this.dgv_subpro.AllowUserToAddRows = false;
            this.dgv_subpro.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_subpro.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_subpro.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_subpro.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column11,
            this.Column12,
            this.Column13,
            this.Column14,
            this.Column15});
            this.dgv_subpro.Location = new System.Drawing.Point(692, 16);
            this.dgv_subpro.Name = "dgv_subpro";
            this.dgv_subpro.RowHeadersVisible = false;
            this.dgv_subpro.RowTemplate.Height = 23;
            this.dgv_subpro.Size = new System.Drawing.Size(183, 216);
            this.dgv_subpro.TabIndex = 2;
            this.dgv_subpro.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DGV_CellFormatting);
            this.dgv_subpro.DoubleClick += new System.EventHandler(this.dgv_subpro_DoubleClick);
            // 
            // Column11
            // 
            this.Column11.HeaderText = "Column11";
            this.Column11.Name = "Column11";
            this.Column11.Visible = false;
            this.Column11.Width = 180;
            // 
            // Column12
            // 
            this.Column12.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.Column12.HeaderText = "核算项目(双击选择)";
            this.Column12.Name = "Column12";
            this.Column12.ReadOnly = true;
            this.Column12.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column12.Width = 180;
            // 
            // Column13
            // 
            this.Column13.HeaderText = "Column13";
            this.Column13.Name = "Column13";
            this.Column13.Visible = false;
            // 
            // Column14
            // 
            this.Column14.HeaderText = "Column14";
            this.Column14.Name = "Column14";
            this.Column14.Visible = false;
            // 
            // Column15
            // 
            this.Column15.HeaderText = "Column15";
            this.Column15.Name = "Column15";
            this.Column15.Visible = false;
            // 
            // dgv_subject
            // 
            this.dgv_subject.AllowUserToAddRows = false;
            this.dgv_subject.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_subject.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv_subject.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgv_subject.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_subject.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column6,
            this.Column7,
            this.Column8,
            this.Column9,
            this.Column10});
            this.dgv_subject.Location = new System.Drawing.Point(174, 16);
            this.dgv_subject.Name = "dgv_subject";
            this.dgv_subject.RowHeadersVisible = false;
            this.dgv_subject.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToFirstHeader;
            this.dgv_subject.RowTemplate.Height = 23;
            this.dgv_subject.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_subject.Size = new System.Drawing.Size(512, 468);
            this.dgv_subject.TabIndex = 1;
            this.dgv_subject.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgv_subject_CellBeginEdit);
            this.dgv_subject.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DGV_CellFormatting);
            this.dgv_subject.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgv_subject_CellValidating);
            this.dgv_subject.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgv_subject_EditingControlShowing);
            this.dgv_subject.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_subject_RowEnter);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "会计科目编码";
            this.Column1.Name = "Column1";
            // 
            // Column3
            // 
            this.Column3.HeaderText = "会计科目名称";
            this.Column3.Name = "Column3";
            this.Column3.Width = 120;
            // 
            // Column4
            // 
            this.Column4.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.Column4.HeaderText = "科目类别";
            this.Column4.Name = "Column4";
            this.Column4.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column4.Width = 80;
            // 
            // Column5
            // 
            this.Column5.HeaderText = "科目等级";
            this.Column5.Name = "Column5";
            this.Column5.Visible = false;
            // 
            // Column6
            // 
            this.Column6.HeaderText = "上级科目";
            this.Column6.Name = "Column6";
            this.Column6.Width = 80;
            // 
            // Column7
            // 
            this.Column7.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.Column7.HeaderText = "科目关联";
            this.Column7.Name = "Column7";
            this.Column7.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column7.Width = 130;
            // 
            // Column8
            // 
            this.Column8.HeaderText = "其它1";
            this.Column8.Name = "Column8";
            this.Column8.Visible = false;
            // 
            // Column9
            // 
            this.Column9.HeaderText = "其它2";
            this.Column9.Name = "Column9";
            this.Column9.Visible = false;
            // 
            // Column10
            // 
            this.Column10.HeaderText = "新行";
            this.Column10.Name = "Column10";
            this.Column10.Visible = false;
            // 
            // tv_subject
            // 
            this.tv_subject.Location = new System.Drawing.Point(7, 16);
            this.tv_subject.Name = "tv_subject";
            this.tv_subject.Size = new System.Drawing.Size(161, 466);
            this.tv_subject.TabIndex = 0;
            this.tv_subject.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tv_project_AfterSelect);
            // 
            // Column2
            // 
            this.Column2.Name = "Column2";
            // 
            // Column23
            // 
            this.Column23.HeaderText = "Column23";
            this.Column23.Name = "Column23";
            this.Column23.Visible = false;
            // 
            // Column24
            // 
            this.Column24.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.Column24.HeaderText = "商品类别(双击选择)";
            this.Column24.Name = "Column24";
            this.Column24.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column24.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column24.Width = 170;
            // 
            // Column25
            // 
            this.Column25.HeaderText = "Column25";
            this.Column25.Name = "Column25";
            this.Column25.Visible = false;
            // 
            // Column26
            // 
            this.Column26.HeaderText = "Column26";
            this.Column26.Name = "Column26";
            this.Column26.Visible = false;
            // 
            // Column27
            // 
            this.Column27.HeaderText = "Column27";
            this.Column27.Name = "Column27";
            this.Column27.Visible = false;
            // 
            // MideVelSetForm_Page2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(904, 547);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Name = "MideVelSetForm_Page2";
            this.Load += new System.EventHandler(this.MideVelSetForm_Page2_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subsup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subcls)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_substock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subpool)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subtax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subpay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subpro)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_subject)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.DataGridView dgv_subject;
        private System.Windows.Forms.TreeView tv_subject;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.DataGridView dgv_subpro;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column7;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column8;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column9;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column10;
        private System.Windows.Forms.DataGridView dgv_subpool;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column16;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column17;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column18;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column19;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column20;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column21;
        private System.Windows.Forms.DataGridView dgv_subcls;
        private System.Windows.Forms.DataGridView dgv_subtax;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column28;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column29;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column30;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column31;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column32;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column33;
        private System.Windows.Forms.DataGridView dgv_subpay;
        private System.Windows.Forms.DataGridView dgv_substock;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column34;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column35;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column36;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column37;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column38;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column39;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column40;
        private System.Windows.Forms.DataGridView dgv_subsup;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column11;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column12;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column13;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column14;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column15;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column22;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column48;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column51;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column49;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column50;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column52;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column53;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column41;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column42;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column47;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column43;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column44;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column45;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column46;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column23;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column24;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column25;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column26;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column27;
    }
}
