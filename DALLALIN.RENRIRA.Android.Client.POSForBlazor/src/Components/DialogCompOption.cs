using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;

/// <summary>
/// 组件类弹窗
/// </summary>
public class DialogCompOption
{
    /// <summary>
    /// order值
    /// </summary>
    public int ZIndex { get; set; }
    /// <summary>
    /// 获取/设置 弹窗标题
    /// </summary>
    public string Title { get; set; } = string.Empty;
    /// <summary>
    /// 获取/设置 弹窗标题栏样式
    /// </summary>
    public string Class { get; set; } = string.Empty;

    /// <summary>
    /// 获取/设置 弹窗大小 默认 ExtraExtraLarge
    /// </summary>
    public Size Size { get; set; } = Size.ExtraExtraLarge;

    /// <summary>
    /// 是否支持内部按钮响应键盘事件 默认 false 支持
    /// </summary>
    public bool IsKeyboard { get; set; } = false;

    /// <summary>
    /// 是否显示遮罩 默认 false
    /// </summary>
    public bool IsBackdrop { get; set; }

    /// <summary>
    /// 获取/设置 是否显示标题头 默认 true 显示
    /// </summary>
    public bool ShowHeader { get; set; } = true;

    /// <summary>
    /// 获取/设置 是否支持 Header 里面的关闭按钮 默认 true
    /// </summary>
    public bool ShowHeaderCloseButton { get; set; } = true;

    /// <summary>
    /// 显示完成通知
    /// </summary>
    public TaskCompletionSource<bool> ShowTask = new TaskCompletionSource<bool>();

    /// <summary>
    /// 完成显示回调
    /// </summary>
    public Func<Task> OnShownAsync { get; set; }
    /// <summary>
    /// 完成关闭回调
    /// </summary>
    public Func<Task> OnCloseAsync { get; set; }

    /// <summary>
    /// 组件参数
    /// </summary>
    public Dictionary<string, object> ComponentParamters { get; set; }

    /// <summary>
    /// 内容区
    /// </summary>
    public RenderFragment BodyTemplate { get; set; }
    /// <summary>
    /// 标题区
    /// </summary>
    public RenderFragment HeaderToolbarTemplate { get; set; }

    /// <summary>
    /// 转换特性
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, object> ToAttributes()
    {
        // Centered, no footer, no maximize button, no header close button and no full-screen size
        // are fixed values here. Class, Title, Size, ShowHeader and the two templates come from
        // this object, and the other settings are not placed in the dictionary.
        Dictionary<string, object> attributes = new()
        {
            ["Class"] = Class,
            ["Title"] = Title,
            ["Size"] = Size,
            ["IsCentered"] = true,
            ["ShowHeader"] = ShowHeader,
            ["ShowFooter"] = false,
            ["ShowMaximizeButton"] = false,
            ["ShowHeaderCloseButton"] = false,
            ["FullScreenSize"] = FullScreenSize.None,
            ["BodyTemplate"] = BodyTemplate,
            ["HeaderToolbarTemplate"] = HeaderToolbarTemplate,
        };

        // A new dictionary is built on each call, so callers can change it without touching these
        // options.
        return attributes;
    }
}
