using System.ComponentModel;
using System.Windows.Forms;

namespace midevel
{
    public partial class Km_SelectForm:System.Windows.Forms.Form
    {
          private System.Windows.Forms.DataGridViewTextBoxColumn textColumnNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn textColumnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn textColumnOther;
        /// <summary>
        ///  必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.dgv_select = new System.Windows.Forms.DataGridView();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tv_itemcls = new System.Windows.Forms.TreeView();
            this.lb_tip = new System.Windows.Forms.Label();
            this.choose = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_select)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgv_select
            // 
            this.dgv_select.AllowUserToAddRows = false;
            this.dgv_select.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_select.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_select.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_select.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.choose});
            this.dgv_select.Location = new System.Drawing.Point(7, 11);
            this.dgv_select.Name = "dgv_select";
            this.dgv_select.RowHeadersVisible = false;
            this.dgv_select.RowTemplate.Height = 23;
            this.dgv_select.Size = new System.Drawing.Size(375, 300);
            this.dgv_select.TabIndex = 0;
            this.dgv_select.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_select_CellClick);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(79, 332);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(83, 29);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定(&S)";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(209, 332);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(83, 29);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tv_itemcls);
            this.groupBox1.Controls.Add(this.dgv_select);
            this.groupBox1.Location = new System.Drawing.Point(5, 1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(388, 323);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // tv_itemcls
            // 
            this.tv_itemcls.CheckBoxes = true;
            this.tv_itemcls.Location = new System.Drawing.Point(5, 10);
            this.tv_itemcls.Name = "tv_itemcls";
            this.tv_itemcls.Size = new System.Drawing.Size(377, 307);
            this.tv_itemcls.TabIndex = 4;
            this.tv_itemcls.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tv_itemcls_AfterCheck);
            // 
            // lb_tip
            // 
            this.lb_tip.AutoSize = true;
            this.lb_tip.ForeColor = System.Drawing.Color.Blue;
            this.lb_tip.Location = new System.Drawing.Point(5, 376);
            this.lb_tip.Name = "lb_tip";
            this.lb_tip.Size = new System.Drawing.Size(239, 12);
            this.lb_tip.TabIndex = 4;
            this.lb_tip.Text = "支持选择多仓库查询，需要升级ERP对应版本";
            // 
            // choose
            // 
            this.choose.FalseValue = "0";
            this.choose.HeaderText = "  选择";
            this.choose.IndeterminateValue = "0";
            this.choose.Name = "choose";
            this.choose.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.choose.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.choose.TrueValue = "1";
            this.choose.Width = 65;
            // 
            // Km_SelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(404, 395);
            this.Controls.Add(this.lb_tip);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Km_SelectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "查询窗口";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Km_ScaleForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_select)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dgv_select;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private GroupBox groupBox1;
        private DataGridViewCheckBoxColumn choose;
        private TreeView tv_itemcls;
        private Label lb_tip;
        
    }
}
