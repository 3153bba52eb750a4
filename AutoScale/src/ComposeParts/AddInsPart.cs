/*
 * Uses MEF to find plug-in parts and hands them to the host, with one class for each kind of part.
 * Every class except AddInParts does all its work in its constructor. It builds an
 * AggregateCatalog from its own assembly plus plug-in folders under the application base
 * directory, and creates a CompositionContainer. Some classes then register host objects under
 * string contract names. Each class either stores lazy exports in ext_ConfigPartLists or fills
 * that property through [ImportMany]. Exceptions are logged and swallowed, so ext_ConfigPartLists
 * can be left null and callers must check it before enumerating.
 */
using AutoScale.MenuControl;
using ComponentParts;
using FilesOperation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Windows;

namespace AutoScale.ComposeParts
{
    #region "参数设定"
    /// <summary>
    /// Shared location of the menu-role plug-in. It holds a folder relative to the application base
    /// directory and the exact file name that the three directory catalogs below load from it.
    /// </summary>
    public class AddInParts
    {
        #region "菜单权限组件"
        public static readonly string menuPartsPath = "ComposeParts\\MenuRole";
        public static readonly string menuPartsExe = "MenuRole.exe";
        #endregion
    }
    #endregion

    #region "配置参数组件"
    public class AddInConfigParts
    {
        #region "扩展设置"
        /// <summary>
        /// Each Lazy wraps one IAppSettingCompose export together with its metadata dictionary. The
        /// part is only created when Value is first read, using the container built in the
        /// constructor.
        /// </summary>
        public IEnumerable<Lazy<IAppSettingCompose, IDictionary<string, object>>> ext_ConfigPartLists { get; set; }
        public AddInConfigParts()
        {
            try
            {
                AggregateCatalog catalog = new AggregateCatalog();
                catalog.Catalogs.Add(new AssemblyCatalog(typeof(AddInConfigParts).Assembly));
                // The plug-in folder is optional; when it is missing, only exports from this
                // assembly are found. The path is the base directory string with the relative
                // folder appended directly.
                if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + AddInParts.menuPartsPath))
                {
                    // The search pattern is a literal file name, so any other assembly in that
                    // folder is ignored.
                    catalog.Catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory + AddInParts.menuPartsPath, AddInParts.menuPartsExe));
                }

                var container = new CompositionContainer(catalog);
                // Asking for IDictionary<string, object> metadata gives each export its metadata
                // as a dictionary. No part is constructed at this point.
                ext_ConfigPartLists = container.GetExports<IAppSettingCompose, IDictionary<string, object>>();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so ext_ConfigPartLists keeps its
                // default of null.
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
    }
    #endregion

    #region "多语言组件"
    public class AddInMultilingualParts
    {
        #region "扩展设置"
        /// <summary>
        /// Same discovery as AddInConfigParts but for IActionCompose exports. No host values are
        /// registered in this container.
        /// </summary>
        public IEnumerable<Lazy<IActionCompose, IDictionary<string, object>>> ext_ConfigPartLists { get; set; }
        public AddInMultilingualParts()
        {
            try
            {
                AggregateCatalog catalog = new AggregateCatalog();
                catalog.Catalogs.Add(new AssemblyCatalog(typeof(AddInMultilingualParts).Assembly));
                if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + AddInParts.menuPartsPath))
                {
                    catalog.Catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory + AddInParts.menuPartsPath, AddInParts.menuPartsExe));
                }

                var container = new CompositionContainer(catalog);
                ext_ConfigPartLists = container.GetExports<IActionCompose, IDictionary<string, object>>();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
    }
    #endregion

    #region "菜单数据组件"
    public class AddInMenuData
    {
        #region "扩展设置"
        public IEnumerable<Lazy<IActionCompose, IDictionary<string, object>>> ext_ConfigPartLists { get; set; }
        public AddInMenuData(Dictionary<string, string> dicConfig)
        {
            try
            {
                AggregateCatalog catalog = new AggregateCatalog();
                catalog.Catalogs.Add(new AssemblyCatalog(typeof(AddInMenuData).Assembly));
                if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + AddInParts.menuPartsPath))
                {
                    catalog.Catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory + AddInParts.menuPartsPath, AddInParts.menuPartsExe));
                }

                var container = new CompositionContainer(catalog);
                // Registers dicConfig under the contract name "SystemConfig", so a part importing
                // that name receives this dictionary. The registration happens before the exports
                // are requested.
                AttributedModelServices.ComposeExportedValue(container, "SystemConfig", dicConfig);
                ext_ConfigPartLists = container.GetExports<IActionCompose, IDictionary<string, object>>();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
    }
    #endregion

    #region "窗体组件"
    public class AddInFormParts
    {
        #region "扩展设置"
        /// <summary>
        /// ComposeParts(this) at the end of the constructor fills this property. Unlike Lazy, an
        /// ExportFactory returns a new IFormManageCompose instance, with its own lifetime handle,
        /// on every CreateExport call.
        /// </summary>
        [ImportMany(typeof(IFormManageCompose))]
        public IEnumerable<ExportFactory<IFormManageCompose, IDictionary<string, object>>> ext_ConfigPartLists { get; set; }

        /// <summary>
        /// Kept in a field, while the other classes use local containers. This way the instance
        /// holds a reference to the container behind its ExportFactory entries after construction.
        /// </summary>
        CompositionContainer container;
        public AddInFormParts(List<KeyValuePair<string, int>> Catalogs, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser, List<MenuParamModel> authList, IComposeEvent.ActionParamsEventArgs backEvent, DictionaryEx<string, Hashtable> dicGlobalEvent, IComposeEvent.ActionReturnEventArgs getExpiryDateDog)
        {
            try
            {
                AggregateCatalog catalog = new AggregateCatalog();
                catalog.Catalogs.Add(new AssemblyCatalog(typeof(AddInFormParts).Assembly));
                foreach (KeyValuePair<string, int> item in Catalogs)
                {
                    // Each Catalogs entry pairs a folder path, relative to the base directory,
                    // with a menu type value. Only MenuForm entries whose folder exists are
                    // scanned, and every *.exe in them is loaded. For example, ("Forms\\A",
                    // (int)MenuType.MenuForm) adds a catalog, but the same path tagged MenuWindow
                    // is skipped. A folder listed twice is added twice.
                    if (item.Value == (int)MenuType.MenuForm && Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + item.Key))
                    {
                        catalog.Catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory + item.Key, "*.exe"));
                    }
                }

                container = new CompositionContainer(catalog);
                // Each host object is exported under a fixed contract name, and plug-in imports
                // must use these exact strings. All of them are registered before
                // ComposeParts(this) runs.
                AttributedModelServices.ComposeExportedValue(container, "SystemConfig", dicConfig);
                AttributedModelServices.ComposeExportedValue(container, "Languages", dicLanguages);
                AttributedModelServices.ComposeExportedValue(container, "FormLanguages", dicFormLanguages);
                AttributedModelServices.ComposeExportedValue(container, "LoginUser", dicLoginUser);
                AttributedModelServices.ComposeExportedValue(container, "AuthList", authList);
                AttributedModelServices.ComposeExportedValue(container, "BackEvent", backEvent);
                AttributedModelServices.ComposeExportedValue(container, "GlobalEvent", dicGlobalEvent);
                AttributedModelServices.ComposeExportedValue(container, "GetExpiryDateDog", getExpiryDateDog);

                // Satisfies this object's [ImportMany] property from the catalogs and the values
                // registered above.
                container.ComposeParts(this);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
    }
    #endregion

    #region "窗口组件"
    public class AddInWindowParts
    {
        #region "扩展设置"
        [ImportMany(typeof(IWindowCompose))]
        public IEnumerable<ExportFactory<IWindowCompose, IDictionary<string, object>>> ext_ConfigPartLists { get; set; }
        public AddInWindowParts(List<KeyValuePair<string, int>> Catalogs, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicWindowLanguages, Dictionary<string, string> dicLoginUser, List<MenuParamModel> authList, IComposeEvent.ActionParamsEventArgs backEvent, DictionaryEx<string, Hashtable> dicGlobalEvent)
        {
            try
            {
                AggregateCatalog catalog = new AggregateCatalog();
                catalog.Catalogs.Add(new AssemblyCatalog(typeof(AddInWindowParts).Assembly));
                foreach (KeyValuePair<string, int> item in Catalogs)
                {
                    // Same selection rule as AddInFormParts, but only MenuWindow entries are
                    // scanned.
                    if (item.Value == (int)MenuType.MenuWindow && Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + item.Key))
                    {
                        catalog.Catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory + item.Key, "*.exe"));
                    }
                }

                // The container is only a local here, and no "GetExpiryDateDog" value is
                // registered in it.
                var container = new CompositionContainer(catalog);
                AttributedModelServices.ComposeExportedValue(container, "SystemConfig", dicConfig);
                AttributedModelServices.ComposeExportedValue(container, "Languages", dicLanguages);
                // The window language tables are exported under the same "FormLanguages" contract
                // name that the form container uses, so a plug-in reads them through that name.
                AttributedModelServices.ComposeExportedValue(container, "FormLanguages", dicWindowLanguages);
                AttributedModelServices.ComposeExportedValue(container, "LoginUser", dicLoginUser);
                AttributedModelServices.ComposeExportedValue(container, "AuthList", authList);
                AttributedModelServices.ComposeExportedValue(container, "BackEvent", backEvent);
                AttributedModelServices.ComposeExportedValue(container, "GlobalEvent", dicGlobalEvent);

                container.ComposeParts(this);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
    }
    #endregion

    #region "类组件"
    public class AddInClassParts
    {
        #region "扩展设置"
        public IEnumerable<Lazy<IActionCompose, IDictionary<string, object>>> ext_ConfigPartLists { get; set; }
        public AddInClassParts(List<KeyValuePair<string, int>> Catalogs, Dictionary<string, string> dicConfigs, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser, List<MenuParamModel> authList, IComposeEvent.ActionParamsEventArgs backEvent, DictionaryEx<string, Hashtable> dicGlobalEvent)
        {
            try
            {
                AggregateCatalog catalog = new AggregateCatalog();
                // Exports come from the assembly that contains AddInFormParts, plus every existing
                // folder whose catalog value equals 2.
                catalog.Catalogs.Add(new AssemblyCatalog(typeof(AddInFormParts).Assembly));
                foreach (KeyValuePair<string, int> item in Catalogs)
                {
                    if (item.Value == 2 && Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + item.Key))
                    {
                        catalog.Catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory + item.Key, "*.exe"));
                    }
                }

                var container = new CompositionContainer(catalog);
                AttributedModelServices.ComposeExportedValue(container, "SystemConfig", dicConfigs);
                AttributedModelServices.ComposeExportedValue(container, "Languages", dicLanguages);
                AttributedModelServices.ComposeExportedValue(container, "FormLanguages", dicFormLanguages);
                AttributedModelServices.ComposeExportedValue(container, "LoginUser", dicLoginUser);
                AttributedModelServices.ComposeExportedValue(container, "AuthList", authList);
                AttributedModelServices.ComposeExportedValue(container, "BackEvent", backEvent);
                AttributedModelServices.ComposeExportedValue(container, "GlobalEvent", dicGlobalEvent);

                // Returns lazy IActionCompose exports. The host values registered above are
                // already in the container by the time any Value is read.
                ext_ConfigPartLists = container.GetExports<IActionCompose, IDictionary<string, object>>();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
    }
    #endregion
}
