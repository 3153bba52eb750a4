/*
 * A WPF menu item that also carries its menu record's fields, so a click handler can act on the
 * item alone.
 */
using System.Windows.Controls;

namespace AutoScale.MenuControl
{
    /// <summary>
    /// 菜单项，带菜单数据的各字段
    /// </summary>
    public class MenuItemTag : MenuItem
    {
        public string MenuNo { get; set; }
        public string MenuText { get; set; }
        public string WordCode { get; set; }
        public string IsDisplay { get; set; }
        public string IsEnable { get; set; }
        public int Sort { get; set; }
        public string IsValid { get; set; }
        /// <summary>
        /// Type is an int; OpenMenu casts it to MenuType.
        /// </summary>
        public int Type { get; set; }
        public string MenuPath { get; set; }
    }
}
