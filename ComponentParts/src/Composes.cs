using System.Collections;
using System.Collections.Generic;

namespace ComponentParts
{
    /// <summary>
    /// 配置参数组件契约：导出名 "AppSettingConfig"
    /// </summary>
    public interface IAppSettingCompose
    {
        Dictionary<string, string> GetAppSettings();
    }

    /// <summary>
    /// 动作组件契约：多语言 "Multilingual"、菜单数据 "MenuData" 与类组件
    /// </summary>
    public interface IActionCompose
    {
        /// <summary>
        /// 语言 → (字码 → 文本)
        /// </summary>
        Dictionary<string, Hashtable> GetMultilingual();

        object Action(params object[] args);
    }

    /// <summary>
    /// 自定义组件契约（秤控制器插件）
    /// </summary>
    public interface ICustomCompose
    {
    }

    /// <summary>
    /// 控件组件契约
    /// </summary>
    public interface IControlCompose
    {
    }

    /// <summary>
    /// 窗体组件契约，由 WinForms 窗体实现
    /// </summary>
    public interface IFormManageCompose
    {
    }

    /// <summary>
    /// 窗口组件契约，由 WPF 窗口实现
    /// </summary>
    public interface IWindowCompose
    {
    }

    /// <summary>
    /// 宿主与组件之间传递的回调
    /// </summary>
    public interface IComposeEvent
    {
        delegate void ActionParamsEventArgs(params object[] args);

        delegate object ActionReturnEventArgs();

        delegate object ActionReturnParamsEventArgs(params object[] args);
    }

    /// <summary>
    /// 宿主与组件共享的全局事件参数字典
    /// </summary>
    public class DictionaryEx<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
