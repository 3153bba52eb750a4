/*
 * Base form for the exported settings dialogs: it carries the shared config, user and language
 * dictionaries, blocks the system close command and fixes size options when Load fires.
 * formInitialize copies connstring, DBIP and Language into the static Mtd settings. It loads the
 * word mapping and language table into Mtd only while they are still empty, then applies the
 * language to the form. Subclasses call it from their Load handler and use GetFrmMappingCtrlName
 * to look up localized messages with a fallback text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using SystemSettings.Common;
using System.Resources;

namespace SystemSettings
{
    public partial class FrmTemp : Form, ComponentParts.IFormManageCompose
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
        public Dictionary<string, Hashtable> _languageDic = new Dictionary<string, Hashtable>();

        /// <summary>
        /// Helper that loads the word mapping and applies language texts to a form.
        /// </summary>
        protected global::FrmTemp.PublicFrmTemp publicFrmTemp = new global::FrmTemp.PublicFrmTemp();
    

        public FrmTemp()
        {
            InitializeComponent();
            // Set before the form is shown: a modal form is placed before its Load handlers run.
            this.StartPosition = FormStartPosition.CenterParent;
            // Subscribed in the base constructor, so it runs before Load handlers that subclasses
            // attach in their own InitializeComponent.
            this.Load += new System.EventHandler(this.AfterLoad);
        }

        #region 屏蔽ALT+F4点击时间
        /// <summary>
        /// 屏蔽ALT+F4点击时间
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            //WM_SYSCOMMAND消息
            if (m.Msg == 0x0112)
            {
                int wParam = (int)m.WParam;
                if (wParam == 0xF060)  //0xF060 = SC_CLOSE 
                {
                    // Zeroing the command before base.WndProc means no close command reaches
                    // default handling, so the form stays open on Alt+F4.
                    m.WParam = System.IntPtr.Zero;
                }
            }
            base.WndProc(ref m);
        }
        #endregion

        #region 页面初始化
        protected void AfterLoad(object sender, EventArgs e)
        {
            this.AutoSize = false;
            this.AutoScroll = false;
            this.MaximizeBox = false;
        }
        #endregion

        #region 多语设定
        /// <summary>
        /// 获取文字代码
        /// </summary>
        /// <param name="ctrlName">文字Key</param>
        /// <param name="msg">默认值</param>
        /// <returns></returns>
        protected string GetFrmMappingCtrlName(string ctrlName, string msg)
        {
            // With no mapping loaded, the default text is returned unchanged.
            if (Mtd.listWordLangMapping.Count <= 0)
            {
                return msg;
            }
            // Control names match case-insensitively, so "w0895" finds an entry named "W0895"; the
            // first match wins.
            string wordCode = Mtd.listWordLangMapping.Where(w => w.ControlName.ToLower() == ctrlName.ToLower()).Select(s => s.WordCode).FirstOrDefault();
            if (string.IsNullOrEmpty(wordCode))
            {
                return msg;
            }
            // The word code is resolved with msg as the fallback text.
            return Mtd.GetWordByCode(wordCode, msg);
        }
        #endregion

        #region 窗体初始化
        /// <summary>
        /// 窗体初始化
        /// </summary>
        public void formInitialize()
        {
            if (_systemConfig.Count > 0)
            {
                // Each missing key shows its own message box, but initialization continues.
                if (KeyTips(_systemConfig, "connstring"))
                {
                    Mtd.ConnString = _systemConfig["connstring"];
                }
                if (KeyTips(_systemConfig, "DBIP"))
                {
                    Mtd.DBIP = _systemConfig["DBIP"];
                }
                if (KeyTips(_systemConfig, "Language"))
                {
                    Mtd.Language = _systemConfig["Language"];
                }
            }
            // The mapping lives in static Mtd state, so it is loaded once and reused by later
            // forms.
            if (Mtd.listWordLangMapping.Count <= 0)
            {
                Mtd.listWordLangMapping = publicFrmTemp.LoadFormWordMapping(Mtd.AssemblyDirectory);
            }
            if (Mtd.languageDic.Count <= 0)
            {
                // The first form to initialize while Mtd.languageDic is empty supplies its own
                // dictionary.
                Mtd.languageDic = _languageDic;
            }
            // Applied on every call with whatever Mtd.Language holds, including a value left by an
            // earlier form.
            publicFrmTemp.SetFormLanguage(this, Mtd.Language, Mtd.listWordLangMapping, Mtd.languageDic);
        }
        /// <summary>
        /// 检测配置项是否存在
        /// </summary>
        /// <param name="keyValues">配置集合</param>
        /// <param name="key">检测key</param>
        /// <returns></returns>
        private bool KeyTips(Dictionary<string, string> keyValues, string key)
        {
            if (keyValues.ContainsKey(key))
            {
                return true;
            }
            MessageBox.Show("缺少系统配置项【" + key + "】");
            return false;
        }
        #endregion
    }
}
