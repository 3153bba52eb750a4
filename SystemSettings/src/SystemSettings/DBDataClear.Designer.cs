namespace SystemSettings
{
    partial class DBDataClear
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理正在使用的所有资源。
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBDataClear));
            this.grpClearDB = new System.Windows.Forms.GroupBox();
            this.dgvClearDataBase = new System.Windows.Forms.DataGridView();
            this.chkChoose = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.DBName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DBFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtClearDBIP = new System.Windows.Forms.TextBox();
            this.lblClearDBIP = new System.Windows.Forms.Label();
            this.lblClearDate = new System.Windows.Forms.Label();
            this.cmbClearDate = new System.Windows.Forms.ComboBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.lblDate = new System.Windows.Forms.Label();
            this.grpClearDB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvClearDataBase)).BeginInit();
            this.SuspendLayout();
            // 
            // grpClearDB
            // 
            this.grpClearDB.Controls.Add(this.dgvClearDataBase);
            this.grpClearDB.Location = new System.Drawing.Point(12, 61);
            this.grpClearDB.Name = "grpClearDB";
            this.grpClearDB.Size = new System.Drawing.Size(487, 150);
            this.grpClearDB.TabIndex = 25;
            this.grpClearDB.TabStop = false;
            this.grpClearDB.Text = "待清理数据库选择";
            // 
            // dgvClearDataBase
            // 
            this.dgvClearDataBase.AllowUserToAddRows = false;
            this.dgvClearDataBase.AllowUserToDeleteRows = false;
            this.dgvClearDataBase.AllowUserToResizeRows = false;
            this.dgvClearDataBase.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvClearDataBase.BackgroundColor = System.Drawing.Color.White;
            this.dgvClearDataBase.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvClearDataBase.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.chkChoose,
            this.DBName,
            this.DBFileName});
            this.dgvClearDataBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvClearDataBase.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvClearDataBase.Location = new System.Drawing.Point(3, 17);
            this.dgvClearDataBase.MultiSelect = false;
            this.dgvClearDataBase.Name = "dgvClearDataBase";
            this.dgvClearDataBase.RowHeadersVisible = false;
            this.dgvClearDataBase.RowHeadersWidth = 65;
            this.dgvClearDataBase.RowTemplate.Height = 23;
            this.dgvClearDataBase.Size = new System.Drawing.Size(481, 130);
            this.dgvClearDataBase.TabIndex = 1;
            this.dgvClearDataBase.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvClearDataBase_CellClick);
            // 
            // chkChoose
            // 
            this.chkChoose.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.chkChoose.HeaderText = "选择";
            this.chkChoose.Name = "chkChoose";
            this.chkChoose.Width = 60;
            // 
            // DBName
            // 
            this.DBName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.DBName.DataPropertyName = "DBName";
            this.DBName.HeaderText = "数据库";
            this.DBName.Name = "DBName";
            this.DBName.ReadOnly = true;
            this.DBName.Width = 110;
            // 
            // DBFileName
            // 
            this.DBFileName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.DBFileName.DataPropertyName = "FileName";
            this.DBFileName.HeaderText = "数据库路径";
            this.DBFileName.Name = "DBFileName";
            this.DBFileName.ReadOnly = true;
            this.DBFileName.Width = 260;
            // 
            // txtClearDBIP
            // 
            this.txtClearDBIP.Location = new System.Drawing.Point(15, 24);
            this.txtClearDBIP.Name = "txtClearDBIP";
            this.txtClearDBIP.ReadOnly = true;
            this.txtClearDBIP.Size = new System.Drawing.Size(481, 21);
            this.txtClearDBIP.TabIndex = 27;
            this.txtClearDBIP.Text = "127.0.0.1\\SQLEXPRESS";
            this.txtClearDBIP.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.txtClearDBIP_MouseDoubleClick);
            this.txtClearDBIP.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txtClearDBIP_MouseDown);
            // 
            // lblClearDBIP
            // 
            this.lblClearDBIP.AutoSize = true;
            this.lblClearDBIP.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblClearDBIP.Location = new System.Drawing.Point(13, 9);
            this.lblClearDBIP.Name = "lblClearDBIP";
            this.lblClearDBIP.Size = new System.Drawing.Size(101, 12);
            this.lblClearDBIP.TabIndex = 26;
            this.lblClearDBIP.Text = "本地数据库服务名";
            // 
            // lblClearDate
            // 
            this.lblClearDate.AutoSize = true;
            this.lblClearDate.Location = new System.Drawing.Point(13, 222);
            this.lblClearDate.Name = "lblClearDate";
            this.lblClearDate.Size = new System.Drawing.Size(125, 12);
            this.lblClearDate.TabIndex = 28;
            this.lblClearDate.Text = "数据清理日期范围(月)";
            // 
            // cmbClearDate
            // 
            this.cmbClearDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbClearDate.FormattingEnabled = true;
            this.cmbClearDate.Location = new System.Drawing.Point(15, 237);
            this.cmbClearDate.Name = "cmbClearDate";
            this.cmbClearDate.Size = new System.Drawing.Size(74, 20);
            this.cmbClearDate.TabIndex = 29;
            this.cmbClearDate.SelectedIndexChanged += new System.EventHandler(this.cmbClearDate_SelectedIndexChanged);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(417, 270);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 30;
            this.btnClear.Text = "确定(&O)";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // lblDate
            // 
            this.lblDate.AutoSize = true;
            this.lblDate.Location = new System.Drawing.Point(105, 240);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new System.Drawing.Size(167, 12);
            this.lblDate.TabIndex = 31;
            this.lblDate.Text = "（{0}个月之前数据将被清理）";
            // 
            // DBDataClear
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(504, 322);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.cmbClearDate);
            this.Controls.Add(this.lblClearDate);
            this.Controls.Add(this.txtClearDBIP);
            this.Controls.Add(this.lblClearDBIP);
            this.Controls.Add(this.grpClearDB);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "DBDataClear";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "单机数据库数据清理";
            this.Load += new System.EventHandler(this.DBDataClear_Load);
            this.grpClearDB.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvClearDataBase)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox grpClearDB;
        private System.Windows.Forms.DataGridView dgvClearDataBase;
        private System.Windows.Forms.TextBox txtClearDBIP;
        private System.Windows.Forms.Label lblClearDBIP;
        private System.Windows.Forms.Label lblClearDate;
        private System.Windows.Forms.ComboBox cmbClearDate;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Label lblDate;
        private System.Windows.Forms.DataGridViewCheckBoxColumn chkChoose;
        private System.Windows.Forms.DataGridViewTextBoxColumn DBName;
        private System.Windows.Forms.DataGridViewTextBoxColumn DBFileName;
    }
}
