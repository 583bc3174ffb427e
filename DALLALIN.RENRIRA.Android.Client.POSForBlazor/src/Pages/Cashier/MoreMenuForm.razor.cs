using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public class MoreMenuForm : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        /// <summary>
        /// 数据源（默认集合）
        /// </summary>
        private List<Module> DataSource = new List<Module>();

        /// <summary>
        /// 接受按钮回调方法
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// 接受按钮方法回调
        /// </summary>
        private async Task OnAccept(Module m)
        {
            // Closing comes before the callback, so the chosen function runs after the dialog is
            // gone.
            await Close(BootstrapBlazor.Components.DialogResult.Close);
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.BusinessEvent, "", m));
        }

        protected override async Task OnInitializedAsync()
        {
            // The keys of the shortcut panel (area fixemain) beyond the ones it shows. FindAll returns a new list, so the sort below does not reorder the shared cache.
            var modules = BusinessDataCache.Cache.Modules.FindAll(x => x.Area == ModuleArea.fixemain.ToString());
            // List.Sort is unstable, so modules with equal OrderNo may come out in any order.
            modules.Sort((x, y) => { return x.OrderNo.CompareTo(y.OrderNo); });
            // The first ShortcutMaxCount - 1 cashier modules in order are skipped, and the rest
            // are listed here. With a count of 5, modules 1–4 are skipped and this list starts at
            // the fifth. With too few modules, the list is empty.
            DataSource = modules.Skip(BusinessConsts.ShortcutMaxCount - 1).ToList();
            // The key the panel shows right after 更多 (the shortcutcls module, e.g. 结账) is not listed again.
            var pinned = BusinessDataCache.Cache.Modules.Find(x => x.Area == ModuleArea.shortcutcls.ToString());
            DataSource.RemoveAll(x => x.KeyCode == pinned?.KeyCode);
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 菜单列表
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "list");
            foreach (var item in DataSource)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "item");
                // The foreach variable is fresh on each pass, so every item's handler passes its
                // own module.
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAccept(item)));
                builder.AddContent(5, item.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
