/*
 * Backs up and restores local databases and moves backup files to and from a file service. On load
 * the form points dbHelper at the configured server and lists the databases from B_DBDataClear in
 * a grid. Backup and restore take the ticked rows from GetChosenDataBases and run through
 * RunWaiting, which turns the outcome into a success or failure message. Upload and download use
 * UpDownloadClient, with txtFile as the local path and txtServerFile holding the machine-name/file
 * path that an upload fills in and a download reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using SystemSettings.BLL;
using FilesOperation;

namespace SystemSettings
{
    /// <summary>
    /// 单机数据备份还原：本地数据库备份到文件、从备份文件还原，备份文件上传到文件服务和从文件服务取回
    /// </summary>
    public partial class PCDataBackRestore : FrmTemp
    {
        B_DBDataClear bm = new B_DBDataClear();  //业务类
        private string msg = String.Empty;             //提示信息

        public PCDataBackRestore(Dictionary<string, string> systemConfig, Dictionary<string, string> loginUser, Dictionary<string, Hashtable> languages)
        {
            InitializeComponent();
            _systemConfig = systemConfig;
            _loginUser = loginUser;
            _languageDic = languages;
        }

        private void PCDataBackRestore_Load(object sender, EventArgs e)
        {
            try
            {
                formInitialize();
                // Falls back to the local SQLEXPRESS instance when systemConfig has no DBIP entry.
                txtDBIP.Text = _systemConfig.ContainsKey("DBIP") ? _systemConfig["DBIP"] : "127.0.0.1\\SQLEXPRESS";
                // DB's parameterless constructor reads the static DB.DBIP, so DB objects built
                // that way after this line use this server.
                dbHelper.DB.DBIP = txtDBIP.Text.Trim();
                // Only the designer columns show, filled through their DataPropertyName values
                // DBName and FileName.
                dgvDataBase.AutoGenerateColumns = false;
                dgvDataBase.DataSource = bm.GetSysDataBase();
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 勾选的数据库
        /// </summary>
        private ArrayList GetChosenDataBases()
        {
            ArrayList names = new ArrayList();
            foreach (DataGridViewRow dgvr in dgvDataBase.Rows)
            {
                // A checkbox that was never touched holds null and counts as unticked; otherwise
                // its text, such as True, is parsed.
                if (dgvr.Cells["chkChoose"].Value != null && Convert.ToBoolean(dgvr.Cells["chkChoose"].Value.ToString()))
                {
                    names.Add(dgvr.Cells["DBName"].Value.ToString());
                }
            }
            return names;
        }

        /// <summary>
        /// 在等待框中执行，显示成功或失败
        /// </summary>
        private void RunWaiting(Func<bool> work)
        {
            bool isSuc = false;
            new frmWaitingBox(new EventHandler<EventArgs>((obj, args) =>
            {
                try
                {
                    // An exception here is logged and leaves isSuc false, so the user sees the
                    // failure message.
                    isSuc = work();
                }
                catch (Exception ex)
                {
                    FilesOperation.Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
                }
            }));
            // isSuc is read as soon as the frmWaitingBox constructor returns.
            MessageBox.Show(isSuc ? GetFrmMappingCtrlName("W0140", "执行成功") : GetFrmMappingCtrlName("W0172", "执行失败"));
        }

        private void btnBackup_Click(object sender, EventArgs e)
        {
            ArrayList names = GetChosenDataBases();
            if (names.Count == 0)
            {
                MessageBox.Show(GetFrmMappingCtrlName("W0895", "请选择数据库"));
                return;
            }
            // Trailing slashes are trimmed and one separator is added, so D:\Backup\ and D:\Backup
            // both become D:\Backup\.
            string folder = txtBackupFolder.Text.Trim().TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            RunWaiting(() =>
            {
                // Creating the folder inside the work means a failure here is logged and reported
                // like a failed backup; an existing folder is left as it is.
                Directory.CreateDirectory(folder);
                return bm.DBBackup(names, folder);
            });
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            ArrayList names = GetChosenDataBases();
            // Restore needs exactly one ticked database and an existing backup file.
            if (names.Count != 1 || !File.Exists(txtFile.Text.Trim()))
            {
                MessageBox.Show("请选择一个数据库和它的备份文件");
                return;
            }
            if (MessageBox.Show("还原将覆盖数据库 " + names[0] + "，是否确定?", "Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }
            string file = txtFile.Text.Trim();
            RunWaiting(() => bm.DBRestore(names[0].ToString(), file));
        }

        /// <summary>
        /// 备份文件分块上传到文件服务(本机名为服务端目录)，再登记上传记录
        /// </summary>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            string file = txtFile.Text.Trim();
            if (!File.Exists(file))
            {
                MessageBox.Show("备份文件不存在");
                return;
            }
            decimal fileSize = 0;
            // The machine name serves as the server-side tag, and fileSize is filled through ref
            // for the registration call.
            msg = UpDownloadClient.UploadFileChunks(Environment.MachineName, file, 1024, ref fileSize);
            if (msg.ToUpper() == "SUC")
            {
                msg = UpDownloadClient.SaveUploadFilesInfo(Environment.MachineName, Path.GetFileName(file), fileSize);
                // Set after any successful chunk upload, whatever the registration returned:
                // machine PC01 and file C:\b\db.bak give PC01/db.bak.
                txtServerFile.Text = Environment.MachineName + "/" + Path.GetFileName(file);
            }
            // The comparison ignores case; on failure the reply of the step that failed is shown
            // as it is.
            MessageBox.Show(msg.ToUpper() == "SUC" ? GetFrmMappingCtrlName("W0140", "执行成功") : msg);
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            try
            {
                // txtServerFile takes the same machine-name/file form that an upload writes.
                UpDownloadClient.Download(txtServerFile.Text.Trim(), txtFile.Text.Trim());
                MessageBox.Show(GetFrmMappingCtrlName("W0140", "执行成功"));
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
