/*
 * Layout without menus: wraps each page's Body in one div with class normal-layout, so pages using
 * it share one container.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared
{
    /// <summary>
    /// 无菜单的简单布局：启动页、登录、锁屏、数据下载、升级
    /// </summary>
    public class NormalLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "normal-layout");
            builder.AddContent(2, Body);
            builder.CloseElement();
        }
    }
}
