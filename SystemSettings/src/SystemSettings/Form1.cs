/*
 * Host window that builds the shared configuration, checks login permissions and opens the two
 * settings dialogs. Load copies every appSettings entry into _systemConfig and adds a default
 * user. It then calls LoadLogin, and the window closes when no form codes are permitted. Menu
 * items are shown by their Tag code, and each click opens its dialog modally with the same three
 * dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SystemSettings.Common;
namespace SystemSettings
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// 设置
        /// </summary>
        public Dictionary<string, string> _systemConfig = new Dictionary<string, string>();
        /// <summary>
        /// 登陆者
        /// </summary>
        public Dictionary<string, string> _loginUser = new Dictionary<string, string>();
        /// <summary>
        /// 语言设置
        /// </summary>
        private Dictionary<string, Hashtable> _languageDic = new Dictionary<string, Hashtable>();
        private List<string> roleList = new List<string>();

        LoginFrom frm = new LoginFrom();
        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                foreach (string key in ConfigurationManager.AppSettings.AllKeys)
                {
                    if (key == "connstring")
                    {
                        // Only the connstring entry is stored decrypted; every other setting is
                        // copied as text.
                        _systemConfig.Add(key, Mtd.Decrypt("DECRYPTION_KEY_PLACEHOLDER", ConfigurationManager.AppSettings[key]));
                    }
                    else
                    {
                        _systemConfig.Add(key, ConfigurationManager.AppSettings[key]);
                    }
                }
                this._loginUser.Add("UserName", "default");
                this._loginUser.Add("UserNo", "default");
                // Set after the loop, so it overrides any ComponentName from the config file.
                this._systemConfig["ComponentName"] = "Component";

                //加载登陆页面
                frm.LoadLogin(_systemConfig, _languageDic);
                //没有权限
                if (frm.LoginFrm == null || frm.LoginFrm.FrmAutoList == null || frm.LoginFrm.FrmAutoList.Count <= 0)
                {
                    // Reached when LoadLogin left LoginFrm null or gave it no permitted form
                    // codes.
                    MessageBox.Show("没有权限操作");
                    this.Close();
                    return;
                }

                //有权限的菜单
                foreach (ToolStripMenuItem ti in menuStrip1.Items)
                {
                    // An item is shown only if its Tag, such as "M050", matches a code in
                    // FrmAutoList; an item without a Tag throws, and the catch exits the
                    // application.
                    ti.Visible = frm.LoginFrm.FrmAutoList.Where(w => w == ti.Tag.ToString()).Count() > 0;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Any load error shows the message and ends the application.
                Application.Exit();
            }

        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            using (PCDataBackRestore dataBackRestore = new PCDataBackRestore(_systemConfig, _loginUser, _languageDic))
            {
                dataBackRestore.ShowDialog();
            }
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog after ShowDialog returns; the dialog receives
            // this form's dictionary instances.
            using (DBDataClear dataClear = new DBDataClear(_systemConfig, _loginUser, _languageDic))
            {
                dataClear.ShowDialog();
            }
        }
    }
}
