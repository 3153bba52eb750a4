/*
 * Hosts the main menu: the constructor hands it the global menu, language, config and user data,
 * and after first render the window filters the menu by permissions, collects component folders
 * from form and window items, loads the form and window components, and starts dongle checking. A
 * menu click then opens the matching component modally, starts a program, or shows a message when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using AutoScale.Common;
using AutoScale.ComposeParts;
using AutoScale.MenuControl;
using ComponentParts;
using FilesOperation;

namespace AutoScale
{
    /// <summary>
    /// 主窗口：菜单，按菜单类型打开窗体组件、窗口组件或程序
    /// </summary>
    public partial class MainWindow : Window
    {
        private EncryptDogMtd encryptDogMtd;
        private AddInFormParts formParts;
        private AddInWindowParts windowParts;

        public MainWindow()
        {
            InitializeComponent();
            menu.xmlMenuList = GlobalParams.xmlMenuList;
            menu.dicLanguages = GlobalParams.dicLanguages;
            menu.dicConfig = GlobalParams.dicConfig;
            menu.dicLoginUser = GlobalParams.dicLoginUser;
            // Clicks from the menu control go to OpenMenu, which selects the action by the item's
            // Type.
            menu.MenuClick = OpenMenu;
        }

        /// <summary>
        /// 菜单已生成：应用权限，加载窗体和窗口组件，开始定时加密狗验证
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                GlobalParams.loading?.Close();
                // 同一个列表实例已交给控制器组件，所以就地更新
                GlobalParams.authList.Clear();
                GlobalParams.authList.AddRange(menu.GetAuthList(GlobalParams.xmlMenuList));
                menu.UpdateMenu(GlobalParams.authList);

                // Part paths must be collected before the two component loaders are built, since
                // both receive partPathList.
                AddPartPaths(GlobalParams.xmlMenuList);
                formParts = new AddInFormParts(GlobalParams.partPathList, GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser, GlobalParams.authList, BackEvent, GlobalParams.dicGlobalEvent, GlobalParams.GetExpiryDateDog);
                windowParts = new AddInWindowParts(GlobalParams.partPathList, GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser, GlobalParams.authList, BackEvent, GlobalParams.dicGlobalEvent);

                // Dongle checking starts only after the components load; an exception earlier in
                // this block skips it, because the whole block is only logged.
                encryptDogMtd = new EncryptDogMtd();
                encryptDogMtd.AppEncryptDogCheck();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 窗体菜单和窗口菜单的 MenuPath 是组件目录，类型码 1 为窗体、4 为窗口
        /// </summary>
        private void AddPartPaths(List<MenuParamModel> menuList)
        {
            // A null list is treated as empty, so leaves whose menuParamModels is null end the
            // recursion.
            foreach (MenuParamModel item in menuList ?? new List<MenuParamModel>())
            {
                // Only form and window items get a nonzero code; e.g. a form item with path "X"
                // becomes ("X", 1), while a program item gets 0 and is not added.
                int typeCode = item.Type == MenuType.MenuForm || item.Type == MenuType.MenuWindow ? (int)item.Type : 0;
                KeyValuePair<string, int> path = new KeyValuePair<string, int>(item.MenuPath, typeCode);
                if (typeCode > 0 && !string.IsNullOrEmpty(item.MenuPath) && !GlobalParams.partPathList.Contains(path))
                {
                    GlobalParams.partPathList.Add(path);
                }
                // Children are visited whatever the parent's type, so forms nested under plain
                // items are still found.
                AddPartPaths(item.menuParamModels);
            }
        }

        /// <summary>
        /// 组件回传的消息：标题、内容，以倒计时消息框显示
        /// </summary>
        private void BackEvent(params object[] args)
        {
            // Dispatcher.Invoke lets components call back from any thread while the message box is
            // created on the UI thread.
            Dispatcher.Invoke(new Action(() =>
            {
                // With two or more arguments the first is the title and the last the text; with
                // one argument the window title is used.
                new WMsgBox(args.Length > 1 ? args[0].ToString() : Title, args.Last().ToString()).Show();
            }));
        }

        private void OpenMenu(MenuItemTag item)
        {
            try
            {
                switch ((MenuType)item.Type)
                {
                    case MenuType.MenuForm:
                        // Components are matched by "name" metadata equal to the menu number; no
                        // match breaks out to the fallback message below.
                        ExportFactory<IFormManageCompose, IDictionary<string, object>> form = formParts?.ext_ConfigPartLists?.FirstOrDefault(o => o.Metadata.ContainsKey("name") && o.Metadata["name"] as string == item.MenuNo);
                        if (form == null)
                        {
                            break;
                        }
                        // A new export is created per click and disposed once the modal dialog
                        // closes.
                        using (ExportLifetimeContext<IFormManageCompose> export = form.CreateExport())
                        {
                            ((System.Windows.Forms.Form)export.Value).ShowDialog();
                        }
                        return;
                    case MenuType.MenuWindow:
                        ExportFactory<IWindowCompose, IDictionary<string, object>> window = windowParts?.ext_ConfigPartLists?.FirstOrDefault(o => o.Metadata.ContainsKey("name") && o.Metadata["name"] as string == item.MenuNo);
                        if (window == null)
                        {
                            break;
                        }
                        using (ExportLifetimeContext<IWindowCompose> export = window.CreateExport())
                        {
                            ((Window)export.Value).ShowDialog();
                        }
                        return;
                    case MenuType.MenuProgram:
                        // The program path is resolved against the application's base directory.
                        Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.MenuPath));
                        return;
                }
                // Reached for unmatched components and for menu types with no case, such as plain
                // items.
                new WMsgBox(item.Header.ToString(), item.MenuPath + " " + item.MenuNo + " ?").Show();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                new WMsgBox(item.Header.ToString(), ex.Message, true).Show();
            }
        }
    }
}
