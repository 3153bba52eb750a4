/*
 * MEF-exported components that feed a host from local files. They supply appSettings as a
 * dictionary, the multilingual word bank and the form-to-word mapping from MultiLanguageXml, and a
 * nested menu tree from an XML menu file. Each call reloads its source, so edits made on disk show
 * up on the next call. MenuFiles resolves relative file names against the folder of this assembly,
 * not the working directory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Xml;
using ComponentParts;

namespace MenuRole
{
    /// <summary>
    /// 配置参数组件：程序配置文件的 appSettings
    /// </summary>
    [Export(typeof(IAppSettingCompose))]
    [ExportMetadata("name", "AppSettingConfig")]
    public class AppSettingConfig : IAppSettingCompose
    {
        public Dictionary<string, string> GetAppSettings()
        {
            Dictionary<string, string> dicConfig = new Dictionary<string, string>();
            // Builds a fresh copy on each call, so callers may change it without touching the
            // configuration.
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                dicConfig[key] = ConfigurationManager.AppSettings[key];
            }
            return dicConfig;
        }
    }

    /// <summary>
    /// 多语言组件：MultiLanguageXml 下的字库与窗体字码映射
    /// </summary>
    [Export(typeof(IActionCompose))]
    [ExportMetadata("name", "Multilingual")]
    public class Multilingual : IActionCompose
    {
        /// <summary>
        /// 语言 → (字码 → 文本)
        /// </summary>
        public Dictionary<string, Hashtable> GetMultilingual()
        {
            Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();
            // Each Word element is one language's text for the code held on its parent element.
            foreach (XmlElement word in MenuFiles.Load(Path.Combine("MultiLanguageXml", "MultiLanguageWordBank.xml")).GetElementsByTagName("Word"))
            {
                string language = word.GetAttribute("LanguageCode");
                if (!dicLanguages.ContainsKey(language))
                {
                    dicLanguages.Add(language, new Hashtable());
                }
                // A repeated language and code pair keeps the last text read; a missing attribute
                // is read as an empty string.
                dicLanguages[language][((XmlElement)word.ParentNode).GetAttribute("Code")] = word.GetAttribute("LanguageText");
            }
            return dicLanguages;
        }

        /// <summary>
        /// 窗体名 → (控件名 → 字码)
        /// </summary>
        public object Action(params object[] args)
        {
            // The arguments are ignored; for example, a Form named F1 with a child whose
            // ControlName is b1 and WordCode is W1 yields F1 → {b1: W1}.
            Dictionary<string, Hashtable> dicFormLanguages = new Dictionary<string, Hashtable>();
            foreach (XmlElement form in MenuFiles.Load(Path.Combine("MultiLanguageXml", "MultiLanguageFormWordMapping.xml")).GetElementsByTagName("Form"))
            {
                Hashtable controls = new Hashtable();
                // Every child of a Form must be an element, because the loop casts each node to
                // XmlElement.
                foreach (XmlElement control in form.ChildNodes)
                {
                    controls[control.GetAttribute("ControlName")] = control.GetAttribute("WordCode");
                }
                // A repeated form name replaces the earlier mapping.
                dicFormLanguages[form.GetAttribute("Name")] = controls;
            }
            return dicFormLanguages;
        }
    }

    /// <summary>
    /// 菜单数据组件：菜单文件(配置 MenuDataFile，默认 MenuData.xml)的菜单树
    /// </summary>
    [Export(typeof(IActionCompose))]
    [ExportMetadata("name", "MenuData")]
    public class MenuData : IActionCompose
    {
        /// <summary>
        /// Filled by the MEF container under the contract name SystemConfig; when it is absent or
        /// has no MenuDataFile entry, MenuData.xml is used.
        /// </summary>
        [Import("SystemConfig")]
        public Dictionary<string, string> SystemConfig { get; set; }

        /// <summary>
        /// Contributes no words to the multilingual dictionary.
        /// </summary>
        public Dictionary<string, Hashtable> GetMultilingual()
        {
            return new Dictionary<string, Hashtable>();
        }

        public object Action(params object[] args)
        {
            string file = SystemConfig != null && SystemConfig.ContainsKey("MenuDataFile") ? SystemConfig["MenuDataFile"] : "MenuData.xml";
            return ReadMenus(MenuFiles.Load(file).DocumentElement);
        }

        /// <summary>
        /// Recursive: each element's child elements become its menuParamModels, so the nesting in
        /// the file is the menu tree; text and comment nodes are skipped.
        /// </summary>
        private List<MenuParamModel> ReadMenus(XmlElement parent)
        {
            List<MenuParamModel> menus = new List<MenuParamModel>();
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement menu = node as XmlElement;
                if (menu == null)
                {
                    continue;
                }
                // Sort must be integer text and Type must name a MenuType member, otherwise
                // Convert.ToInt32 or Enum.Parse throws and the whole load fails; all other
                // attributes are kept as raw strings and are empty when missing.
                menus.Add(new MenuParamModel
                {
                    MenuNo = menu.GetAttribute("MenuNo"),
                    RoleNo = menu.GetAttribute("RoleNo"),
                    MenuText = menu.GetAttribute("MenuText"),
                    WordCode = menu.GetAttribute("WordCode"),
                    Sort = Convert.ToInt32(menu.GetAttribute("Sort")),
                    IsValid = menu.GetAttribute("IsValid"),
                    Type = (MenuType)Enum.Parse(typeof(MenuType), menu.GetAttribute("Type")),
                    MenuPath = menu.GetAttribute("MenuPath"),
                    IsDisplay = menu.GetAttribute("IsDisplay"),
                    IsEnable = menu.GetAttribute("IsEnable"),
                    menuParamModels = ReadMenus(menu)
                });
            }
            return menus;
        }
    }

    /// <summary>
    /// 组件的数据文件在 MenuRole.exe 所在目录
    /// </summary>
    static class MenuFiles
    {
        public static XmlDocument Load(string fileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Path.Combine returns fileName itself when it is rooted, so an absolute MenuDataFile
            // path is honoured.
            xmlDoc.Load(Path.Combine(Path.GetDirectoryName(typeof(MenuFiles).Assembly.Location), fileName));
            return xmlDoc;
        }
    }
}
