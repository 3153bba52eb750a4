/*
 * Menu data as a tree of nodes plus the kind of each node, which decides what a click does.
 */
using System.Collections.Generic;

namespace ComponentParts
{
    /// <summary>
    /// 菜单类型
    /// </summary>
    public enum MenuType
    {
        MenuItem = 0,
        /// <summary>
        /// MainWindow uses these numeric values as component type codes, 1 for form folders and 4
        /// for window folders, so changing them changes those codes.
        /// </summary>
        MenuForm = 1,
        MenuWindow = 4,
        MenuProgram = 8
    }

    /// <summary>
    /// 菜单节点：菜单文件的一项，子菜单在 menuParamModels
    /// </summary>
    public class MenuParamModel
    {
        public string MenuNo { get; set; }
        public string RoleNo { get; set; }
        public string MenuText { get; set; }
        public string WordCode { get; set; }
        public int Sort { get; set; }
        public string IsValid { get; set; }
        public MenuType Type { get; set; }
        public string MenuPath { get; set; }
        public string IsDisplay { get; set; }
        public string IsEnable { get; set; }
        /// <summary>
        /// Null here means no children; MainWindow's traversal treats it as empty.
        /// </summary>
        public List<MenuParamModel> menuParamModels { get; set; }
    }
}
