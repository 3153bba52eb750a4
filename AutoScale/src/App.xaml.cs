/*
 * Starts the WPF application and loads its add-ins before the main window opens. The constructor
 * hooks Startup to App_Startup, and OnStartup installs logging handlers for unhandled exceptions
 * from the dispatcher, from unobserved tasks and from the app domain. App_Startup refuses to run a
 * second copy, first by comparing executable paths of same-named processes and then through a
 * named mutex. It then shows the loading window and runs its steps in a fixed order: log cleanup,
 * dongle init, configuration, languages, menu data and the scale controller. The order matters
 * because later steps read tables that earlier steps store on GlobalParams.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Windows;
using System.Xml;
using System.IO;
using System.Collections;
using ComponentParts;
using AutoScale.Common;
using AutoScale.Common.Mtd;
using AutoScale.ComposeParts;

using FilesOperation;

namespace AutoScale
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created with initial ownership and kept in a field for the application's lifetime, so
        /// the name "AutoScale" stays claimed while this instance runs.
        /// </summary>
        private Mutex mutex;
        /// <summary>
        /// The menu-data add-in found by LoadMenuData, kept after its menu list has been read.
        /// </summary>
        private ComponentParts.IActionCompose MenuDataCompose;

        public App()
        {
            Startup += new StartupEventHandler(App_Startup);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Raises Startup, so App_Startup runs to completion before RegisterEvents installs the
            // global handlers below.
            base.OnStartup(e);
            RegisterEvents();
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                Process current = Process.GetCurrentProcess();
                // Every other process with this executable's process name is compared by full file
                // path. A copy launched from another folder passes this test and is stopped by the
                // mutex below instead.
                foreach (Process process in Process.GetProcessesByName(current.ProcessName))
                {
                    if (process.Id != current.Id)
                    {
                        // Location is converted to backslashes before an exact, case-sensitive
                        // comparison with MainModule.FileName. Reading MainModule of a process
                        // that can't be inspected throws, which lands in the catch below and skips
                        // the rest of startup.
                        if (Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                        {
                            MessageBox.Show("程序已打开", "P", MessageBoxButton.OK, MessageBoxImage.Hand);
                            Environment.Exit(0);
                            return;
                        }
                    }
                }

                bool ret;
                // ret (createdNew) is false when another process already holds a mutex with this
                // name.
                mutex = new Mutex(true, "AutoScale", out ret);

                if (!ret)
                {
                    MessageBox.Show("程序已打开", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Environment.Exit(0);
                }
                // Stored on GlobalParams and shown before the load steps below run.
                GlobalParams.loading = new Loading();
                GlobalParams.loading.Show();

                //清理log日志
                ClearLogs();
                // 加载dll,获取加密狗授权
                GlobalParams.InitLoadDog();
                //加载配置文件Compose
                LoadConfig();
                //加载多语言文件Compose
                LoadMultilingual();
                //加载菜单数据文件Compose
                LoadMenuData();
                //初始化寄存器Compose                
                LoadScaleController();
                // Each Load step logs its own errors, so a failing add-in still lets MainWindow
                // open, with that step's GlobalParams value possibly unset.
                StartupUri = new Uri("MainWindow.xaml", UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                // An exception caught here, for instance from the process scan, leaves StartupUri
                // unset, so MainWindow is not opened.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TYPE_SOFTWAREERROR);
            }
        }

        private void RegisterEvents()
        {
            try
            {
                // UI-thread exceptions, unobserved task exceptions and any remaining app-domain
                // exceptions each get their own logging handler.
                DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
                TaskScheduler.UnobservedTaskException += new EventHandler<UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            }
            catch { }
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                Log.GetIns().WriteErrorLog(e.Exception, Log.LogType.TYPE_SOFTWAREERROR);
                // Marking it handled keeps the application running after a UI-thread exception
                // instead of ending it.
                e.Handled = true;
            }
            catch { }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                // Each inner exception is logged as a new Exception whose Source carries its type,
                // source and message on separate lines.
                foreach (var ex in e.Exception.InnerExceptions)
                {
                    string source = string.Format("异常类型：{0}{1}来自：{2}{3}异常内容：{4}", ex.GetType(), Environment.NewLine, ex.Source, Environment.NewLine, ex.Message);
                    Log.GetIns().WriteErrorLog(new Exception() { Source = source }, Log.LogType.TYPE_SOFTWAREERROR);
                    Log.GetIns().WriteErrorLog(e.Exception, Log.LogType.TYPE_SOFTWAREERROR);
                }
                // Marks the aggregate as observed, so the runtime's unobserved-exception policy
                // treats it as handled.
                e.SetObserved();
            }
            catch { }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // Only records ExceptionObject as text in Source; unlike the dispatcher handler,
                // there is no flag here that keeps the process alive.
                Log.GetIns().WriteErrorLog(new Exception() { Source = "Unhandled exception." + e.ExceptionObject }, Log.LogType.TYPE_SOFTWAREERROR);
            }
            catch { }
        }

        /// <summary>
        /// log清理
        /// </summary>
        public void ClearLogs()
        {
            try
            {
                // Stays zero if LogDirs.xml has no days element, in which case any file created
                // before the present moment is deleted.
                TimeSpan Days = new TimeSpan();
                List<string> fileDirs = new List<string>();
                List<string> fileNames = new List<string>();
                // Without LogDirs.xml in the base directory nothing is cleaned.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "LogDirs.xml"))
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(AppDomain.CurrentDomain.BaseDirectory + "LogDirs.xml");
                    // ChildNodes[1] is the document's second top-level node, which is the root
                    // element when the file starts with an XML declaration. Its days and dirs
                    // children drive the cleanup.
                    foreach (XmlNode xn in xml.ChildNodes[1])
                    {
                        if (xn.Name.Equals("days"))
                        {
                            // Whole days only. A non-numeric value throws, and the catch ends the
                            // cleanup before anything is deleted.
                            Days = new TimeSpan(Convert.ToInt32(xn.InnerText), 0, 0, 0);
                        }
                        else if (xn.Name.Equals("dirs"))
                        {
                            foreach (XmlNode sn in xn.ChildNodes)
                            {
                                // Each entry is a folder relative to the base directory; folders
                                // that do not exist are skipped.
                                if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + sn.InnerText))
                                {
                                    fileDirs.Add(AppDomain.CurrentDomain.BaseDirectory + sn.InnerText);
                                }
                            }
                        }
                    }

                    foreach (string fileDir in fileDirs)
                    {
                        // Selects files recursively by creation time. With days = 7, a file
                        // created 8 days ago is 8 days old, which is more than 7, so it is
                        // deleted; a file created 6 days ago stays.
                        fileNames.AddRange(Directory.GetFiles(fileDir, "*", SearchOption.AllDirectories).Where(o => DateTime.Now - new FileInfo(o).CreationTime > Days).ToList());
                    }

                    foreach (string fileDir in fileNames)
                    {
                        // A file that cannot be deleted throws into the catch, which stops the
                        // remaining deletions and the empty-folder pass.
                        File.Delete(fileDir);
                    }
                    foreach (string dir in fileDirs)
                    {
                        // Runs after the file deletions so that folders they emptied can be
                        // removed.
                        DeleteEmptyDir(dir, fileDirs);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 删除空的文件夹
        /// </summary>
        /// <param name="path">需要删除的文件夹的路径</param>
        /// <param name="ltDirs">文件夹列表</param>
        public static void DeleteEmptyDir(string path, List<string> ltDirs)
        {
            try
            {
                // Subfolders are handled first, so a folder whose subfolders were all removed is
                // empty by the time its own Delete runs. Directory.Delete without recursion throws
                // for a folder that still holds anything, and the catch swallows that, so only
                // empty folders go.
                string[] strDirs = Directory.GetDirectories(path);
                //使用递归以找出所有子文件夹的子文件夹
                for (int i = 0; i < strDirs.Length; i++)
                    DeleteEmptyDir(strDirs[i], ltDirs);
                // A configured root is kept, even once its subfolders are gone.
                foreach (string dir in ltDirs)
                {
                    if (path == dir)
                        return;
                }
                //删除空文件夹
                Directory.Delete(path);
            }
            catch { }

        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        protected void LoadConfig()
        {
            try
            {
                // The container's ext_ConfigPartLists is searched for the part with metadata name
                // AppSettingConfig. If several parts match, the last one's settings win.
                AddInConfigParts myAddInConfigParts = new AddInConfigParts();
                if (myAddInConfigParts != null && myAddInConfigParts.ext_ConfigPartLists != null)
                {
                    foreach (var v in myAddInConfigParts.ext_ConfigPartLists)
                    {
                        if (v.Metadata["name"] as string == "AppSettingConfig")
                        {
                            ComponentParts.IAppSettingCompose myCompose = v.Value;
                            // dicConfig is read later by LoadMenuData and LoadScaleController, so
                            // this step must run before them.
                            if (myCompose != null)
                                GlobalParams.dicConfig = myCompose.GetAppSettings();
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, Log.LogType.TYPE_SOFTWAREERROR);
            }
        }

        /// <summary>
        /// 加载多语言文件
        /// </summary>
        protected void LoadMultilingual()
        {
            try
            {
                // Only the part named Multilingual is used, and it supplies both language tables.
                AddInMultilingualParts myAddInMultilingualParts = new AddInMultilingualParts();
                if (myAddInMultilingualParts != null && myAddInMultilingualParts.ext_ConfigPartLists != null)
                {
                    foreach (var v in myAddInMultilingualParts.ext_ConfigPartLists)
                    {
                        if (v.Metadata["name"] as string == "Multilingual")
                        {
                            ComponentParts.IActionCompose myCompose = v.Value;
                            if (myCompose != null)
                            {
                                GlobalParams.dicLanguages = myCompose.GetMultilingual();
                                // Action with argument 0 must return a Dictionary<string,
                                // Hashtable>. Any other type makes the cast throw, which is
                                // logged, leaving dicLanguages already set but dicFormLanguages
                                // not.
                                GlobalParams.dicFormLanguages = (Dictionary<string, Hashtable>)myCompose.Action(new Object[] { 0 });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TYPE_SOFTWAREERROR);
            }
        }

        protected void LoadMenuData()
        {
            try
            {
                // Built from dicConfig, so LoadConfig must have run first.
                AddInMenuData myAddInMenuDataCompose = new AddInMenuData(GlobalParams.dicConfig);
                if (myAddInMenuDataCompose == null || myAddInMenuDataCompose.ext_ConfigPartLists == null)
                    return;
                foreach (var v in myAddInMenuDataCompose.ext_ConfigPartLists)
                {
                    if (v.Metadata["name"] as string != "MenuData") continue;
                    MenuDataCompose = v.Value;
                    if (MenuDataCompose == null) continue;
                    // The as cast yields null when the part returns something other than
                    // List<MenuParamModel>. With several MenuData parts, the last one overwrites
                    // both MenuDataCompose and xmlMenuList.
                    GlobalParams.xmlMenuList = MenuDataCompose.Action(new object[] { "" }) as List<MenuParamModel>;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TYPE_SOFTWAREERROR);
            }
        }
        /// <summary>
        /// 加载寄存器Compose
        /// </summary>
        protected void LoadScaleController()
        {
            try
            {
                // The loader receives the values the GlobalParams fields hold at this point,
                // including the configuration and language tables loaded above, which is why this
                // step runs last.
                GlobalParams.ControlParts = new AddInControlParts(new string[] { @"ComposeParts\ScaleController" }
                                                                   , GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser, GlobalParams.authList, GlobalParams.SystemRunDog, GlobalParams.dicGlobalEvent, GlobalParams.SystemRealParams);
                // Reading Value creates the scale controller; the first add-in found is kept.
                GlobalParams.controllerCompose = GlobalParams.ControlParts.ext_CustomPartLists?.FirstOrDefault()?.Value;
            }
            catch(Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TYPE_SOFTWAREERROR);
            }
        }
    }
}
