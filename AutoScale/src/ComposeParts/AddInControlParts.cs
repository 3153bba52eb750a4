/*
 * Loads plug-in assemblies with MEF and hands them the host's shared state. The constructor
 * gathers .exe assemblies from the listed subfolders of the application base directory, registers
 * the host dictionaries and lists as named exports, then composes itself so control plug-ins
 * arrive as factories and custom plug-ins as lazy exports. Errors anywhere are logged and
 * swallowed, which can leave both plug-in collections null.
 */
using ComponentParts;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using static ComponentParts.IComposeEvent;

namespace AutoScale.ComposeParts
{
    public class AddInControlParts
    {
        /// <summary>
        /// 控件插件导出工厂集合，可以用 CreateExport() 生成组件实例
        /// </summary>
        [ImportMany(typeof(IControlCompose))]
        public IEnumerable<ExportFactory<IControlCompose, IDictionary<string, object>>> ext_ControlPartLists { get; set; }
        /// <summary>
        /// 自定义插件集合（Lazy延迟实例化，元数据为IDictionary<string,object>）
        /// </summary>
        public IEnumerable<Lazy<ICustomCompose, IDictionary<string, object>>> ext_CustomPartLists { get; set; }
        /// <summary>
        /// Catalogs holds folder names relative to the application base directory; every other
        /// argument is registered in the container under a fixed contract name such as
        /// "SystemConfig" or "CheckDog".
        /// </summary>
        public AddInControlParts(string[] Catalogs, Dictionary<string, string> systemConfig, Dictionary<string, System.Collections.Hashtable> LanguageDic,
            Dictionary<string, System.Collections.Hashtable> dicFormLanguages, Dictionary<string, string> loginUser, List<MenuParamModel> authList, ActionReturnParamsEventArgs CheckDog, DictionaryEx<string, System.Collections.Hashtable> dicGlobalEvent, Dictionary<string, System.Collections.Hashtable> SystemRealParams)
        {
            try
            {
                //按程序目录下的子目录加载插件程序集
                var devParts = new AggregateCatalog();
                // Each name is appended directly to the base directory path; folders that do not
                // exist are skipped, and only *.exe files in the folder itself are scanned, so
                // .dll files there are not loaded.
                foreach(var catalog in Catalogs)
                {
                    if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + catalog))
                    {
                        devParts.Catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory + catalog, "*.exe"));
                    }
                }
                // With no existing folders the catalog is empty, and both plug-in collections end
                // up empty rather than null.
                var container = new CompositionContainer(devParts);

                //导出共享参数
                AttributedModelServices.ComposeExportedValue<Dictionary<string, string>>(container, "SystemConfig", systemConfig);
                // Each value is exported under its contract name, so parts importing that name
                // receive the host's own object, and changes made on either side are seen by both.
                AttributedModelServices.ComposeExportedValue<Dictionary<string, string>>(container, "LoginUser", loginUser);
                AttributedModelServices.ComposeExportedValue<Dictionary<string, System.Collections.Hashtable>>(container, "Languages", LanguageDic);
                AttributedModelServices.ComposeExportedValue<Dictionary<string, System.Collections.Hashtable>>(container, "FormLanguages", dicFormLanguages);
                AttributedModelServices.ComposeExportedValue<DictionaryEx<string, System.Collections.Hashtable>>(container, "GlobalEvent", dicGlobalEvent);
                AttributedModelServices.ComposeExportedValue<List<MenuParamModel>>(container, "AuthList", authList);
                AttributedModelServices.ComposeExportedValue<ActionReturnParamsEventArgs>(container, "CheckDog", CheckDog);
                AttributedModelServices.ComposeExportedValue<Dictionary<string, System.Collections.Hashtable>>(container, "SystemRealParams", SystemRealParams);

                // Fills the [ImportMany] control factories.
                container.ComposeParts(this);
                //获取自定义插件集合，实例按Lazy延迟创建
                ext_CustomPartLists = container.GetExports<ICustomCompose, IDictionary<string, object>>();
            }
            catch (Exception ex)
            {
                // The exception ends construction quietly; the object still exists, and callers
                // see null for any collection not yet assigned.
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.Both);
            }
        }
    }
}
