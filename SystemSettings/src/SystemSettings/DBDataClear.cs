/*
 * Lets the user pick databases on a local SQL Server instance and delete their data older than a
 * chosen number of months, after first backing them up. On Load, the base formInitialize runs, the
 * server name is read from the DBIP setting, the month list is bound and the grid is filled from
 * the business object bm. The server box stays read-only until it is right-clicked; a double-click
 * locks it again and reloads the grid. The clear button checks that the server is local, collects
 * the ticked rows and asks for confirmation. It then runs DataBaseClear inside frmWaitingBox,
 * whose constructor blocks until the work ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Windows.Forms;
using SystemSettings.BLL;
using FilesOperation;

namespace SystemSettings
{
    /// <summary>
    /// 单机数据库数据清理
    /// </summary>
    [Export(typeof(ComponentParts.IFormManageCompose))]
    [ExportMetadata("name", "MI0509")]
    public partial class DBDataClear : FrmTemp
    {
        /// <summary>
        /// Business object that lists the server's databases and performs the backup, data clear
        /// and file clear steps.
        /// </summary>
        B_DBDataClear bm = new B_DBDataClear();  //业务类
        DataRow[] dr;

        #region 变量
        private string DBFilePath = String.Empty;      //备份文件路径
        private string msg = String.Empty;             //提示信息
        /// <summary>
        /// Set in btnClear_Click before the waiting box starts, because DataBaseClear reads it from
        /// the delegate that frmWaitingBox runs asynchronously.
        /// </summary>
        private int ClearMonth;                        //清理月份
        /// <summary>
        /// Keeps the lblDate text with its {0} placeholder, so each selection is formatted from the
        /// template rather than from text that is already formatted.
        /// </summary>
        private string lblClearDateText = string.Empty;//日期（以月份为单位）
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        public DBDataClear()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="systemConfig">系统配置</param>
        /// <param name="loginUser">登录者</param>
        [ImportingConstructor]
        public DBDataClear([Import("SystemConfig", typeof(Dictionary<string, string>))]Dictionary<string, string> systemConfig,
            [Import("LoginUser", typeof(Dictionary<string, string>))]Dictionary<string, string> loginUser,
            [Import("Languages", typeof(Dictionary<string, Hashtable>))]Dictionary<string, Hashtable> languages)
        {
            // The MEF imports fill the dictionaries declared in FrmTemp; they must be set here,
            // before Load, because formInitialize and the DBIP lookup read _systemConfig.
            InitializeComponent();
            _systemConfig = systemConfig;
            _loginUser = loginUser;
            _languageDic = languages;
        }

        #region 画面加载
        private void DBDataClear_Load(object sender, EventArgs e)
        {
            try
            {
                // Runs first so the shared Mtd settings and the form's language are in place
                // before any text or query below.
                formInitialize();
                //数据源选项初始化
                txtClearDBIP.Text = _systemConfig.ContainsKey("DBIP") ? _systemConfig["DBIP"] : "127.0.0.1\\SQLEXPRESS";
                // Must run before ClearDateBind: binding the combo selects a value, which raises
                // SelectedIndexChanged and overwrites lblDate.Text.
                lblClearDateText = lblDate.Text;
                ClearDateBind();
                //待备份数据库绑定
                dgvClearDataBaseBind();
            }
            catch (Exception ex)
            {
                // Load errors are both logged and shown, and the form stays open.
                FilesOperation.Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 数据库服务器地址输入框事件
        /// <summary>
        /// 数据库服务器地址输入框右键修改事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtClearDBIP_MouseDown(object sender, MouseEventArgs e)
        {
            // A right-click is the only way to unlock the server name for editing.
            if (e.Button == MouseButtons.Right)
            {
                txtClearDBIP.ReadOnly = false;
            }
        }
        /// <summary>
        /// 数据库服务器地址输入框双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtClearDBIP_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Acts only when the box was unlocked, so a double-click on the locked box does
                // nothing and the grid is reloaded once per edit.
                if (!txtClearDBIP.ReadOnly)
                {
                    txtClearDBIP.ReadOnly = true;
                    //待备份数据库绑定
                    dgvClearDataBaseBind();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 待备份数据库列表事件
        /// <summary>
        /// 待备份数据库列表单元格单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvClearDataBase_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Header clicks arrive with -1 indexes and are ignored.
                if (e.RowIndex == -1 || e.ColumnIndex == -1)
                {
                    return;
                }
                // Only clicks in the checkbox column read the path; DBFileName is bound to the
                // FileName field of the table.
                if (e.ColumnIndex == 0)
                {
                    DBFilePath = dgvClearDataBase.Rows[e.RowIndex].Cells["DBFileName"].Value.ToString();
                    // Keeps the folder part: "D:\Data\Sales.mdf" becomes "D:\Data". A value
                    // without a backslash makes LastIndexOf return -1, Substring throws, and the
                    // catch shows the message.
                    DBFilePath = DBFilePath.Substring(0, DBFilePath.LastIndexOf("\\"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 清理时间区间下拉框事件
        /// <summary>
        /// 清理时间区间下拉框SelectedIndexChanged事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbClearDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (cmbClearDate.SelectedValue == null)
                {
                    return;
                }
                // With "06" selected, the template yields "（06个月之前数据将被清理）".
                lblDate.Text = string.Format(lblClearDateText, cmbClearDate.SelectedValue.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 数据清理按钮事件
        private void btnClear_Click(object sender, EventArgs e)
        {
            try
            {
                msg = string.Empty;
                //isLocalSer 首先判断是否是本地服务器名称
                if (!isLocalSer(txtClearDBIP.Text.Trim()))
                {
                    msg = GetFrmMappingCtrlName("W0815", "{0},非本地服务名");
                    msg = string.Format(msg, lblClearDBIP.Text);
                    MessageBox.Show(msg);
                    return;
                }

                //判断是否勾选需要备份数据库
                ArrayList DataBaseNameList = GetDataBaseBackupList();

                // An empty list also results when GetDataBaseBackupList fails, because it returns
                // an empty list after logging.
                if (DataBaseNameList.Count == 0)
                {
                    msg = GetFrmMappingCtrlName("W0895", "请选择待清理数据库");
                    MessageBox.Show(msg);
                    return;
                }
                msg = GetFrmMappingCtrlName("W0896", "数据库清理操作不可逆，是否确定清理?");
                if (MessageBox.Show(msg, "Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                // Values are zero-padded strings, so "06" converts to 6; this runs on the UI
                // thread before the worker reads ClearMonth.
                ClearMonth = Convert.ToInt32(cmbClearDate.SelectedValue.ToString());

                // Captured by the lambda and written on the worker; it can be read below because
                // the frmWaitingBox constructor returns only after the work has completed and
                // EndInvoke has run.
                bool isDataSuc = true;
                //等待数据清理处理结束
                new frmWaitingBox(new EventHandler<EventArgs>((obj, args) =>
                {
                    isDataSuc = DataBaseClear(DataBaseNameList);
                }));

                // False when backup, data clear or file clear reported failure, or when
                // DataBaseClear caught an exception.
                if (isDataSuc)
                {
                    msg = GetFrmMappingCtrlName("W0140", "执行成功");
                    MessageBox.Show(msg);
                }
                else
                {
                    msg = GetFrmMappingCtrlName("W0172", "执行失败");
                    MessageBox.Show(msg);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 清理部分方法
        /// <summary>
        /// 清理月份下拉框绑定
        /// </summary>
        public void ClearDateBind()
        {
            try
            {
                // Items come in the order 36, 24, then 12 down to 1; values below 10 are
                // zero-padded, giving "09" through "01".
                DataTable dt = new DataTable();
                dt.Columns.Add("ClearDate", typeof(string));
                DataRow dr = dt.NewRow();
                dr["ClearDate"] = "36";
                dt.Rows.Add(dr);

                dr = dt.NewRow();
                dr["ClearDate"] = "24";
                dt.Rows.Add(dr);

                for (int i = 12; i >= 1; i--)
                {
                    dr = dt.NewRow();
                    if (i < 10)
                    {
                        dr["ClearDate"] = "0" + i.ToString();
                    }
                    else
                    {
                        dr["ClearDate"] = i.ToString();
                    }                    
                    dt.Rows.Add(dr);
                }

                // ValueMember and DisplayMember use the same single column, so the shown text is
                // also the value that is later parsed to months.
                cmbClearDate.DataSource = dt;
                cmbClearDate.ValueMember = "ClearDate";
                cmbClearDate.DisplayMember = "ClearDate";
                // Defaults to 12 months; the index change formats lblDate once through
                // SelectedIndexChanged.
                cmbClearDate.SelectedValue = "12";
            }
            catch (Exception ex)
            {
                // Failures here are only logged, not shown.
                FilesOperation.Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
            }
        }
        /// <summary>
        /// 待备份数据库绑定
        /// </summary>
        private void dgvClearDataBaseBind()
        {
            try
            {
                //数据库连接判断
                if (string.IsNullOrWhiteSpace(txtClearDBIP.Text.Trim()))
                {
                    // An empty server name leaves the grid as it was.
                    return;
                }
                dbHelper.DB.DBIP = txtClearDBIP.Text.Trim();
                //获取数据库列表
                DataTable dt = bm.GetSysDataBase();

                //数据库列表绑定
                dgvClearDataBase.AutoGenerateColumns = false;
                // No columns are generated, so only the three designer columns appear. DBName and
                // DBFileName bind by their DataPropertyName, while chkChoose has none and stays
                // unbound, so ticks are lost on each rebind.
                dgvClearDataBase.DataSource = dt;
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the grid keeps its previous contents.
                FilesOperation.Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
            }
        }
        /// <summary>
        /// 是否是本地服务名
        /// </summary>
        /// <param name="DBIP"></param>
        /// <returns></returns>
        private bool isLocalSer(string DBIP)
        {
            bool isLocal = false;
            try
            {
                if (DBIP.Contains("127.0.0.1"))
                {
                    isLocal = true;
                }
                else
                {
                    isLocal = false;
                }                
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
            }
            return isLocal;
        }
        /// <summary>
        /// 获取需清理的数据库列表
        /// </summary>
        /// <returns>需清理的数据库列表</returns>
        private ArrayList GetDataBaseBackupList()
        {
            try
            {
                ArrayList DataBaseNameList = new ArrayList();
                foreach (DataGridViewRow dgvr in dgvClearDataBase.Rows)
                {
                    // An untouched checkbox cell holds null; a ticked one holds true, whose text
                    // "True" converts back to a boolean.
                    if (dgvr.Cells["chkChoose"].Value != null && Convert.ToBoolean(dgvr.Cells["chkChoose"].Value.ToString()))
                    {
                        DataBaseNameList.Add(dgvr.Cells["DBName"].Value.ToString());
                    }
                }
                return DataBaseNameList;
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
                // On any failure an empty list is returned, which the caller reports as no
                // selection.
                return new ArrayList();
            }
        }
        /// <summary>
        /// 数据库清理操作
        /// </summary>
        /// <param name="DataBaseNameList">需备份数据库列表</param>
        /// <returns>返回true或false</returns>
        private bool DataBaseClear(ArrayList DataBaseNameList)
        {
            try
            {
                bool isSucBackup = false;
                bool isSucClear = false;
                bool isSucFileClear = false;
                // With an empty list nothing runs and the method returns false.
                if (DataBaseNameList.Count > 0)
                {
                    string filePath = @"D:\Program Files\DataAndDebugBackup";
                    // Makes sure the backup folder exists and ends with a separator before the
                    // backup call.
                    filePath = GetFilePath(filePath);

                    //1、备份数据库
                    isSucBackup = bm.DBBackup(DataBaseNameList, filePath);

                    // Data is cleared only after a successful backup; the file clear then runs
                    // whatever the data clear returned.
                    if (isSucBackup)
                    {
                        //2、清理数据库数据
                        isSucClear = bm.DBDataClear(DataBaseNameList, ClearMonth);

                        //3、清理数据备份文件
                        isSucFileClear = bm.DBFileClear(DataBaseNameList);
                    }
                }

                // Success needs all three steps to report true.
                if (isSucBackup && isSucClear && isSucFileClear)
                {
                    return true;
                }
                return false;

            }
            catch (Exception ex)
            {
                // The exception text goes to msg, and the caller sees false.
                msg = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// 判断路径是否存在，如不存在则创建
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>返回路径（）</returns>
        private string GetFilePath(string filePath)
        {
            string fileNewPath = filePath;
            try
            {
                //存放备份文件的文件夹不存在则自动创建
                if (!System.IO.Directory.Exists(fileNewPath))
                {
                    // CreateDirectory also creates any missing parent folders.
                    System.IO.Directory.CreateDirectory(fileNewPath);
                }
                // Appends the separator: "...\DataAndDebugBackup" becomes
                // "...\DataAndDebugBackup\".
                if (fileNewPath[fileNewPath.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                {
                    fileNewPath += System.IO.Path.DirectorySeparatorChar;
                }            
            }
            catch (Exception ex)
            {
                // On failure the path is returned as far as it was built, possibly without the
                // trailing separator.
                FilesOperation.Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);                
            }
            return fileNewPath;
        }
        #endregion
    }
}
