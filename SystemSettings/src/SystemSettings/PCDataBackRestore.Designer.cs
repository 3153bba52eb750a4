namespace SystemSettings
{
    partial class PCDataBackRestore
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
            this.lblDBIP = new System.Windows.Forms.Label();
            this.txtDBIP = new System.Windows.Forms.TextBox();
            this.grpDataBase = new System.Windows.Forms.GroupBox();
            this.lblBackupFolder = new System.Windows.Forms.Label();
            this.txtBackupFolder = new System.Windows.Forms.TextBox();
            this.btnBackup = new System.Windows.Forms.Button();
            this.lblFile = new System.Windows.Forms.Label();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.btnRestore = new System.Windows.Forms.Button();
            this.lblServerFile = new System.Windows.Forms.Label();
            this.txtServerFile = new System.Windows.Forms.TextBox();
            this.btnUpload = new System.Windows.Forms.Button();
            this.btnDownload = new System.Windows.Forms.Button();
            this.dgvDataBase = new System.Windows.Forms.DataGridView();
            this.chkChoose = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.DBName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DBFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.grpDataBase.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataBase)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDBIP
            // 
            this.lblDBIP.Location = new System.Drawing.Point(15, 9);
            this.lblDBIP.Name = "lblDBIP";
            this.lblDBIP.Size = new System.Drawing.Size(200, 12);
            this.lblDBIP.TabIndex = 0;
            this.lblDBIP.Text = "数据库服务器";
            // 
            // txtDBIP
            // 
            this.txtDBIP.Location = new System.Drawing.Point(15, 24);
            this.txtDBIP.Name = "txtDBIP";
            this.txtDBIP.Size = new System.Drawing.Size(481, 21);
            this.txtDBIP.TabIndex = 1;
            this.txtDBIP.ReadOnly = true;
            // 
            // grpDataBase
            // 
            this.grpDataBase.Location = new System.Drawing.Point(12, 51);
            this.grpDataBase.Name = "grpDataBase";
            this.grpDataBase.Size = new System.Drawing.Size(487, 150);
            this.grpDataBase.TabIndex = 2;
            this.grpDataBase.Text = "数据库选择";
            this.grpDataBase.Controls.Add(this.dgvDataBase);
            // 
            // lblBackupFolder
            // 
            this.lblBackupFolder.Location = new System.Drawing.Point(15, 212);
            this.lblBackupFolder.Name = "lblBackupFolder";
            this.lblBackupFolder.Size = new System.Drawing.Size(80, 12);
            this.lblBackupFolder.TabIndex = 3;
            this.lblBackupFolder.Text = "备份目录";
            // 
            // txtBackupFolder
            // 
            this.txtBackupFolder.Location = new System.Drawing.Point(100, 208);
            this.txtBackupFolder.Name = "txtBackupFolder";
            this.txtBackupFolder.Size = new System.Drawing.Size(300, 21);
            this.txtBackupFolder.TabIndex = 4;
            this.txtBackupFolder.Text = "D:\\Program Files\\DataAndDebugBackup";
            // 
            // btnBackup
            // 
            this.btnBackup.Location = new System.Drawing.Point(415, 206);
            this.btnBackup.Name = "btnBackup";
            this.btnBackup.Size = new System.Drawing.Size(81, 25);
            this.btnBackup.TabIndex = 5;
            this.btnBackup.Text = "备份";
            this.btnBackup.Click += new System.EventHandler(this.btnBackup_Click);
            // 
            // lblFile
            // 
            this.lblFile.Location = new System.Drawing.Point(15, 243);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(80, 12);
            this.lblFile.TabIndex = 6;
            this.lblFile.Text = "备份文件";
            // 
            // txtFile
            // 
            this.txtFile.Location = new System.Drawing.Point(100, 239);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(300, 21);
            this.txtFile.TabIndex = 7;
            // 
            // btnRestore
            // 
            this.btnRestore.Location = new System.Drawing.Point(415, 237);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Size = new System.Drawing.Size(81, 25);
            this.btnRestore.TabIndex = 8;
            this.btnRestore.Text = "还原";
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // lblServerFile
            // 
            this.lblServerFile.Location = new System.Drawing.Point(15, 274);
            this.lblServerFile.Name = "lblServerFile";
            this.lblServerFile.Size = new System.Drawing.Size(80, 12);
            this.lblServerFile.TabIndex = 9;
            this.lblServerFile.Text = "服务端文件";
            // 
            // txtServerFile
            // 
            this.txtServerFile.Location = new System.Drawing.Point(100, 270);
            this.txtServerFile.Name = "txtServerFile";
            this.txtServerFile.Size = new System.Drawing.Size(214, 21);
            this.txtServerFile.TabIndex = 10;
            // 
            // btnUpload
            // 
            this.btnUpload.Location = new System.Drawing.Point(324, 268);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(81, 25);
            this.btnUpload.TabIndex = 11;
            this.btnUpload.Text = "上传";
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // btnDownload
            // 
            this.btnDownload.Location = new System.Drawing.Point(415, 268);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(81, 25);
            this.btnDownload.TabIndex = 12;
            this.btnDownload.Text = "下载";
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // dgvDataBase
            // 
            this.dgvDataBase.AllowUserToAddRows = false;
            this.dgvDataBase.AllowUserToDeleteRows = false;
            this.dgvDataBase.BackgroundColor = System.Drawing.Color.White;
            this.dgvDataBase.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.chkChoose,
            this.DBName,
            this.DBFileName});
            this.dgvDataBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvDataBase.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvDataBase.MultiSelect = false;
            this.dgvDataBase.Name = "dgvDataBase";
            this.dgvDataBase.RowHeadersVisible = false;
            // 
            // chkChoose
            // 
            this.chkChoose.HeaderText = "选择";
            this.chkChoose.Name = "chkChoose";
            this.chkChoose.Width = 60;
            // 
            // DBName
            // 
            this.DBName.DataPropertyName = "DBName";
            this.DBName.HeaderText = "数据库";
            this.DBName.Name = "DBName";
            this.DBName.ReadOnly = true;
            this.DBName.Width = 110;
            // 
            // DBFileName
            // 
            this.DBFileName.DataPropertyName = "FileName";
            this.DBFileName.HeaderText = "数据库路径";
            this.DBFileName.Name = "DBFileName";
            this.DBFileName.ReadOnly = true;
            this.DBFileName.Width = 290;
            // 
            // PCDataBackRestore
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(511, 305);
            this.Controls.Add(this.lblDBIP);
            this.Controls.Add(this.txtDBIP);
            this.Controls.Add(this.grpDataBase);
            this.Controls.Add(this.lblBackupFolder);
            this.Controls.Add(this.txtBackupFolder);
            this.Controls.Add(this.btnBackup);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.btnRestore);
            this.Controls.Add(this.lblServerFile);
            this.Controls.Add(this.txtServerFile);
            this.Controls.Add(this.btnUpload);
            this.Controls.Add(this.btnDownload);
            this.Name = "PCDataBackRestore";
            this.Text = "单机数据备份还原";
            this.Load += new System.EventHandler(this.PCDataBackRestore_Load);
            this.grpDataBase.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataBase)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblDBIP;
        private System.Windows.Forms.TextBox txtDBIP;
        private System.Windows.Forms.GroupBox grpDataBase;
        private System.Windows.Forms.Label lblBackupFolder;
        private System.Windows.Forms.TextBox txtBackupFolder;
        private System.Windows.Forms.Button btnBackup;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Button btnRestore;
        private System.Windows.Forms.Label lblServerFile;
        private System.Windows.Forms.TextBox txtServerFile;
        private System.Windows.Forms.Button btnUpload;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.DataGridView dgvDataBase;
        private System.Windows.Forms.DataGridViewCheckBoxColumn chkChoose;
        private System.Windows.Forms.DataGridViewTextBoxColumn DBName;
        private System.Windows.Forms.DataGridViewTextBoxColumn DBFileName;
    }
}
