/*
 * A WPF user control that turns a hierarchical menu definition into MenuItemTag items, translates
 * their headers and applies per-user display and enable flags. The host must fill xmlMenuList,
 * dicLanguages, dicConfig and dicLoginUser before the control loads. The Loaded handler then
 * builds the tree, creating every item disabled. GetAuthList merges a permission list into a copy
 * of xmlMenuList. UpdateMenu walks the built items by MenuNo to apply such a list, and it is the
 * only step here that enables items. Clicks on form, window and program items are forwarded
 * through the MenuClick callback.
 */
using ComponentParts;
using FilesOperation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoScale.MenuControl
{
    /// <summary>
    /// ucMenu.xaml 的交互逻辑
    /// </summary>
    public partial class ucMenu : UserControl
    {
        #region "属性"
        /// <summary>
        /// The menu definition tree read by GenerateMenu and GetAuthList. It must be set before
        /// Loaded fires, and GetAuthList returns an empty list while it is null.
        /// </summary>
        public List<MenuParamModel> xmlMenuList;
        public Dictionary<string, Hashtable> dicLanguages;
        /// <summary>
        /// Read for its "Language" key, which names the table to use in dicLanguages. It is read
        /// again on every lookup, so changing it and then calling UpdateMenu retranslates headers
        /// and moves check marks.
        /// </summary>
        public Dictionary<string, string> dicConfig;
        /// <summary>
        /// Only the "UserName" key is read; a null dictionary or a missing key gives an empty name.
        /// </summary>
        public Dictionary<string, string> dicLoginUser;
        #endregion

        #region "依赖属性"
        /// <summary>
        /// A dependency property, so the user label can act as a binding source and updates
        /// whenever GenerateMenu or UpdateMenu assigns it.
        /// </summary>
        public static readonly DependencyProperty LoginUserNameProperty = DependencyProperty.Register("LoginUserName", typeof(string), typeof(ucMenu), new PropertyMetadata());
        public string LoginUserName
        {
            get => (string)GetValue(LoginUserNameProperty);
            set => SetValue(LoginUserNameProperty, value);
        }
        #endregion

        #region "构造函数"
        /// <summary>
        /// The top-level items, recreated on every GenerateMenu call and used as mRoot's
        /// ItemsSource. Nested items live in their parent's Items collection instead.
        /// </summary>
        List<MenuItemTag> menuItems;
        /// <summary>
        /// Receives the clicked MenuItemTag. It is null-checked at call time, so it may be left
        /// unset.
        /// </summary>
        public Action<MenuItemTag> MenuClick;
        public ucMenu()
        {
            InitializeComponent();
        }
        #endregion

        #region "事件"
        #region "版本号:打开Win任务栏"
        private void AppVer_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Sends a key down immediately followed by a key up for the left Windows key, so the
            // key is not left held.
            KeyboardSend.KeyDown(System.Windows.Forms.Keys.LWin);
            KeyboardSend.KeyUp(System.Windows.Forms.Keys.LWin);
        }
        #endregion

        #region "加载完成事件"
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                AppVer.Text = string.Format("v:{0}[{1}]", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), System.IO.File.GetLastWriteTime(GetType().Assembly.Location).ToString("yyyyMMdd"));
                GenerateMenu();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
        #endregion

        #region "菜单生成"
        /// <summary>
        /// 菜单生成
        /// </summary>
        private void GenerateMenu()
        {
            try
            {
                // The list is replaced on every call, so a repeated Loaded does not add a second
                // copy. When xmlMenuList is null or empty, mRoot keeps its previous ItemsSource.
                menuItems = new List<MenuItemTag>();
                if (xmlMenuList != null && xmlMenuList.Count > 0)
                {
                    SetMenuItem(xmlMenuList, null);
                    mRoot.ItemsSource = menuItems;
                }
                //当前用户
                string strUserName = dicLoginUser != null && dicLoginUser.ContainsKey("UserName") ? dicLoginUser["UserName"] : string.Empty;
                // Falls back to the literal prefix when no translation exists for the code
                // "UserName".
                LoginUserName = GetWordByCode("UserName", "当前用户 ") + strUserName;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Recursively converts definitions into MenuItemTag nodes. menuItem is the parent node to
        /// attach to, or null for the top level.
        /// </summary>
        private void SetMenuItem(List<MenuParamModel> menuParamModels, MenuItemTag menuItem)
        {
            try
            {
                foreach (var item in menuParamModels)
                {
                    // A definition of any other type is skipped together with all its children.
                    if (item.Type == MenuType.MenuItem || item.Type == MenuType.MenuForm || item.Type == MenuType.MenuWindow || item.Type == MenuType.MenuProgram)
                    {
                        MenuItemTag _MenuItem = new MenuItemTag();
                        _MenuItem.Name = item.MenuNo;
                        _MenuItem.Header = GetWordByCode(item.WordCode, item.MenuText);
                        _MenuItem.Visibility = Visibility.Visible;
                        // Every item starts disabled; only UpdateMenu, applying an auth entry
                        // whose IsEnable is "1", turns it on.
                        _MenuItem.IsEnabled = false;

                        _MenuItem.MenuNo = item.MenuNo;
                        _MenuItem.MenuText = item.MenuText;
                        _MenuItem.WordCode = item.WordCode;
                        _MenuItem.IsDisplay = item.IsDisplay;
                        _MenuItem.IsEnable = item.IsEnable;
                        _MenuItem.Sort = item.Sort;
                        _MenuItem.IsValid = item.IsValid;
                        _MenuItem.Type = (int)item.Type;
                        _MenuItem.MenuPath = item.MenuPath;

                        if (item.menuParamModels != null && item.menuParamModels.Count > 0)
                        {
                            // Children are sorted by Sort before recursing, while the top level
                            // keeps whatever order xmlMenuList has. Children are attached to
                            // _MenuItem before _MenuItem itself is added.
                            SetMenuItem(item.menuParamModels.OrderBy(o => o.Sort).ToList(), _MenuItem);
                        }
                        // MenuItem entries get no click handler and act only as containers.
                        if (item.Type == MenuType.MenuForm || item.Type == MenuType.MenuWindow || item.Type == MenuType.MenuProgram)
                        {
                            _MenuItem.Click += MenuItemTag_Click;
                        }

                        if (!string.IsNullOrEmpty(_MenuItem.WordCode))
                        {
                            string strLanguage = dicConfig != null && dicConfig.ContainsKey("Language") ? dicConfig["Language"] : string.Empty;
                            // An item is checked when its WordCode equals the configured language.
                            // For example, with Language "en", the item whose WordCode is "en" is
                            // checked and every other item with a WordCode is unchecked.
                            _MenuItem.IsChecked = (strLanguage == _MenuItem.WordCode);
                        }

                        // Only items whose IsValid is exactly "1" are added. An invalid parent
                        // drops its whole subtree, because its children were attached only to it.
                        if (_MenuItem.IsValid == "1")
                        {
                            if (menuItem != null)
                            {
                                menuItem.Items.Add(_MenuItem);
                            }
                            else
                            {
                                menuItems.Add(_MenuItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void MenuItemTag_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast yields null for any sender that is not a MenuItemTag, and that null is
            // passed on to MenuClick.
            var menuItemTag = sender as MenuItemTag;
            this.MenuClick?.Invoke(menuItemTag);
        }
        #endregion

        #region "菜单权限设定"
        /// <summary>
        /// 获取权限列表
        /// </summary>
        public List<MenuParamModel> GetAuthList(List<MenuParamModel> menuAuthModels)
        {
            // If xmlMenuList is null, SetAuthMenu logs the exception from its loop and this list
            // comes back empty.
            List<MenuParamModel> authList = new List<MenuParamModel>();
            try
            {
                SetAuthMenu(xmlMenuList, menuAuthModels, ref authList);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
            return authList;
        }

        /// <summary>
        /// 菜单权限设定
        /// </summary>
        private void SetAuthMenu(List<MenuParamModel> menuXmlList, List<MenuParamModel> menuAuthModels, ref List<MenuParamModel> authList)
        {
            try
            {
                // Copies each definition and, when an auth entry has the same MenuNo, takes its
                // RoleNo, IsDisplay and IsEnable; if several entries match, the last one wins. For
                // example, definition A with IsDisplay "1" and auth entry A with IsDisplay "0"
                // gives a copy with "0".
                foreach (var item in menuXmlList)
                {
                    MenuParamModel _authParam = new MenuParamModel();
                    // Children default to an empty list. A definition with no matching auth entry,
                    // or whose match has no children, therefore loses its subtree in the result.
                    _authParam.menuParamModels = new List<MenuParamModel>();
                    _authParam.MenuNo = item.MenuNo;
                    _authParam.RoleNo = item.RoleNo;
                    _authParam.MenuText = item.MenuText;
                    _authParam.WordCode = item.WordCode;
                    _authParam.Sort = item.Sort;
                    _authParam.IsValid = item.IsValid;
                    _authParam.Type = item.Type;
                    _authParam.MenuPath = item.MenuPath;
                    _authParam.IsDisplay = item.IsDisplay;
                    _authParam.IsEnable = item.IsEnable;

                    foreach (var itemAuth in menuAuthModels)
                    {
                        if (item.MenuNo == itemAuth.MenuNo)
                        {
                            _authParam.RoleNo = itemAuth.RoleNo;
                            _authParam.IsDisplay = itemAuth.IsDisplay;
                            _authParam.IsEnable = itemAuth.IsEnable;
                            // Recurses only when both sides have children, so nested definitions
                            // are matched only against the matching auth entry's own children.
                            if (item.menuParamModels != null && item.menuParamModels.Count > 0 && 
                                itemAuth.menuParamModels != null && itemAuth.menuParamModels.Count > 0)
                            {
                                List<MenuParamModel> _AuthList = new List<MenuParamModel>();
                                SetAuthMenu(item.menuParamModels, itemAuth.menuParamModels, ref _AuthList);
                                _authParam.menuParamModels = _AuthList;
                            }
                        }
                    }
                    // Every definition is kept, matched or not, and an unmatched one keeps its own
                    // display and enable flags. An exception partway through leaves only the
                    // entries added so far.
                    authList.Add(_authParam);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

        #region "菜单更新"
        /// <summary>
        /// 菜单组件更新：以权限列表为基础
        /// </summary>
        public void UpdateMenu(List<MenuParamModel> authMenuList)
        {
            try
            {
                //当前用户
                string strUserName = dicLoginUser != null && dicLoginUser.ContainsKey("UserName") ? dicLoginUser["UserName"] : string.Empty;
                // The user label is refreshed before the empty-list check, so it updates even when
                // no auth list is given.
                LoginUserName = GetWordByCode("UserName", "当前用户 ") + strUserName;
                if (authMenuList == null || authMenuList.Count <= 0)
                {
                    return;
                }
                // Auth entries are applied to the items currently under mRoot, matched one level
                // at a time.
                SetUpdateMenu(authMenuList, mRoot.Items, strUserName);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 菜单逐一组件更新
        /// </summary>
        private void SetUpdateMenu(List<MenuParamModel> authMenuList, ItemCollection items, string userName)
        {
            try
            {
                if (authMenuList == null || authMenuList.Count <= 0)
                {
                    return;
                }
                // Each auth entry is compared by MenuNo against every item at this level. Items
                // with no matching entry keep their current header, flags and visibility.
                foreach (var itemAuth in authMenuList)
                {
                    // The foreach casts every element to MenuItemTag. Any other element type
                    // throws InvalidCastException, which is logged and ends the update at this
                    // level.
                    foreach (MenuItemTag item in items)
                    {
                        if (itemAuth.MenuNo == item.MenuNo)
                        {
                            item.Header = GetWordByCode(item.WordCode, item.MenuText);
                            item.IsDisplay = itemAuth.IsDisplay;
                            item.IsEnable = itemAuth.IsEnable;
                            // Only an IsDisplay of exactly "1" shows the item; any other value,
                            // including null, collapses it.
                            item.Visibility = itemAuth.IsDisplay == "1" ? Visibility.Visible : Visibility.Collapsed;
                            // Trim is used for IsEnable but not for IsDisplay, so " 1" enables an
                            // item but still hides it. A null IsEnable disables the item.
                            item.IsEnabled = itemAuth.IsEnable?.Trim() == "1";

                            if (!string.IsNullOrEmpty(item.WordCode))
                            {
                                string strLanguage = dicConfig != null && dicConfig.ContainsKey("Language") ? dicConfig["Language"] : string.Empty;
                                // Recomputed here so that a language change in dicConfig moves the
                                // check mark.
                                item.IsChecked = (strLanguage == item.WordCode);
                            }
                            // Descends only when both the auth entry and the item have children.
                            if (itemAuth.menuParamModels != null && itemAuth.menuParamModels.Count > 0 && 
                                item.Items != null && item.Items.Count > 0)
                            {
                                SetUpdateMenu(itemAuth.menuParamModels, item.Items, userName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

        #region "关联组件"
        /// <summary>
        /// Looks up wordCode in the table for the configured language and returns msg when the
        /// language, the table or the entry is missing. For example, Language "en" with
        /// dicLanguages["en"]["UserName"] = "User " returns "User ", while with no "en" table it
        /// returns msg.
        /// </summary>
        private string GetWordByCode(string wordCode, string msg)
        {
            try
            {
                string strLanguage = dicConfig != null && dicConfig.ContainsKey("Language") ? dicConfig["Language"] : string.Empty;
                if (string.IsNullOrEmpty(strLanguage) || dicLanguages == null || dicLanguages.Count <= 0 || !dicLanguages.ContainsKey(strLanguage))
                {
                    return msg;
                }
                Hashtable hash = dicLanguages[strLanguage];
                if (hash == null || hash.Count <= 0)
                {
                    return msg;
                }
                // A null wordCode makes Hashtable.ContainsKey throw ArgumentNullException, which
                // the catch below turns into msg.
                return hash.ContainsKey(wordCode) && hash[wordCode] != null ? hash[wordCode].ToString() : msg;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return msg;
            }
        }
        #endregion
    }
}
