/*
 * Loads the per-language word table, then runs a modal login. LoadLogin fills languageDic from the
 * XML word bank and builds a D_Config from the connstring and DBIP entries of systemConfig. It
 * then shows LoginFrm, which loads the level list when it is constructed and works out FrmAutoList
 * on a passing login. Only a form that closed with OK is published through the LoginFrm property,
 * and any exception from loading or construction is logged, not raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using AutoScale.DAL;
using AutoScale.DAL.AWS;
using AutoScale.Model.XML;
using FilesOperation;

namespace SystemSettings
{
    /// <summary>
    /// 登录：载入语言，显示登录窗口；登录通过后 LoginFrm.FrmAutoList 为可打开的菜单。
    /// 未登录、取消或出错时 LoginFrm 为 null。
    /// </summary>
    public class LoginFrom
    {
        public LoginFrm LoginFrm { get; private set; }

        public void LoadLogin(Dictionary<string, string> systemConfig, Dictionary<string, Hashtable> languageDic)
        {
            try
            {
                foreach (WordCodeModel word in new D_WordBank_XML().GetWordCodeDetail())
                {
                    if (!languageDic.ContainsKey(word.LanguageCode))
                    {
                        languageDic.Add(word.LanguageCode, new Hashtable());
                    }
                    // The indexer assigns rather than adds, so if one language has the same code
                    // twice, the text read last is kept.
                    languageDic[word.LanguageCode][word.Code] = word.LanguageText;
                }
                // A missing key passes null for that argument instead of throwing.
                D_Config config = new D_Config(systemConfig.ContainsKey("connstring") ? systemConfig["connstring"] : null, systemConfig.ContainsKey("DBIP") ? systemConfig["DBIP"] : null);
                LoginFrm form = new LoginFrm(config);
                // ShowDialog blocks until the window closes; closing it any way other than a
                // passing login leaves the property as it was.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    LoginFrm = form;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
            }
        }
    }

    /// <summary>
    /// 登录窗口：选择级别、输入密码
    /// </summary>
    public class LoginFrm : Form
    {
        private readonly D_Config config;
        private readonly ComboBox cmbLevel = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 80, Top = 15, Width = 160 };
        private readonly TextBox txtPassword = new TextBox { PasswordChar = '*', Left = 80, Top = 50, Width = 160 };

        /// <summary>
        /// 可打开的菜单(t_SYS_MenuLevel.MenuName)
        /// </summary>
        public List<string> FrmAutoList { get; private set; }

        /// <summary>
        /// 级别在构造时读出，读不到时抛出
        /// </summary>
        public LoginFrm(D_Config config)
        {
            this.config = config;
            Text = "登录";
            ClientSize = new System.Drawing.Size(260, 125);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Button btnLogin = new Button { Text = "登录", Left = 80, Top = 85 };
            btnLogin.Click += btnLogin_Click;
            Controls.AddRange(new Control[] { new Label { Text = "级别", Left = 15, Top = 18, Width = 60 }, cmbLevel, new Label { Text = "密码", Left = 15, Top = 53, Width = 60 }, txtPassword, btnLogin });
            AcceptButton = btnLogin;
            // Binding happens in the constructor, so an exception from GetLevels leaves the
            // constructor and is logged by LoadLogin.
            cmbLevel.DataSource = config.GetLevels();
            cmbLevel.DisplayMember = "LevelName";
            cmbLevel.ValueMember = "id";
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // SelectedValue is the id column of the chosen row; with nothing selected the
                // login is treated like a wrong password and the dialog stays open.
                if (cmbLevel.SelectedValue == null || !config.UserLogin(cmbLevel.SelectedValue.ToString(), txtPassword.Text))
                {
                    MessageBox.Show("密码错误");
                    return;
                }
                // The cast needs the bound source to yield DataRowView items; the rank compared
                // below is LevelID, not id.
                int level = Convert.ToInt32(((DataRowView)cmbLevel.SelectedItem)["LevelID"]);
                // Keeps each menu whose LevelID is at most the user's: with level 2, menus at
                // levels 0, 1 and 2 are listed and level 3 is not.
                FrmAutoList = config.GetMenuLevels(true).AsEnumerable().Where(r => Convert.ToInt32(r["LevelID"]) <= level).Select(r => r["MenuName"].ToString()).ToList();
                // Setting DialogResult closes the modal window and makes ShowDialog return OK.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Errors are only shown, and the dialog stays open for another try.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
