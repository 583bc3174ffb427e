/*
 * Shows the "more" menu as a dialog. A fixed list of function entries is rendered as clickable
 * divs. A click closes the dialog and then passes the entry's ModuleKeyCode to OnAcceptClick. The
 * three flag parameters only change label text, adding 开 or 关, so the parent must pass their
 * current values for the labels to be right.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 主布局“更多”弹窗：选中一项后关闭弹窗，再把功能码回调给布局
    /// </summary>
    public class MoreForm : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        [Parameter]
        public EventCallback<ModuleKeyCode> OnAcceptClick { get; set; }

        [Parameter]
        public bool enableTicketPrint { get; set; }

        [Parameter]
        public bool enablePackageLabelPrint { get; set; }

        [Parameter]
        public bool enableWeightContinue { get; set; }

        private async Task OnAccept(ModuleKeyCode keyCode)
        {
            // Closing comes first and is awaited, so the parent receives the chosen code after the
            // dialog has been closed.
            await Close(BootstrapBlazor.Components.DialogResult.Close);
            await OnAcceptClick.InvokeAsync(keyCode);
        }

        /// <summary>
        /// The list is rebuilt on every read, so each render picks up the current flags; e.g.
        /// enableTicketPrint true gives 小票打印(开).
        /// </summary>
        private List<(ModuleKeyCode KeyCode, string Name)> Items => new()
        {
            (ModuleKeyCode.ADD_DEPOSIT, "新建寄存"),
            (ModuleKeyCode.TAKE_DEPOSIT, "寄存取货"),
            (ModuleKeyCode.SCRABBLE_SALE_OUT_CARD, "购买礼品卡"),
            (ModuleKeyCode.SCRABBLE_RECHARGE_OUT_CARD, "计次充值"),
            (ModuleKeyCode.SCRABBLE_DEDUCT_OUT_CARD, "计次消费"),
            (ModuleKeyCode.SALES_SUMMARY, "销售报表"),
            (ModuleKeyCode.PACKAGE_LABLE_PRINT, $"包装签打印({(enablePackageLabelPrint ? "开" : "关")})"),
            (ModuleKeyCode.WEIGHT_CONTINUE, $"连续称重({(enableWeightContinue ? "开" : "关")})"),
            (ModuleKeyCode.OPEN_TICKET, $"小票打印({(enableTicketPrint ? "开" : "关")})"),
            (ModuleKeyCode.CASH_BOX, "开钱箱"),
            (ModuleKeyCode.RE_PRINT, "重打小票"),
            (ModuleKeyCode.LOCK_SYSTEM, "锁屏"),
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "list");
            // Every item reuses sequence numbers 2 to 5. Each foreach iteration has its own item
            // variable, so each click handler passes its own KeyCode.
            foreach (var item in Items)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "item");
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAccept(item.KeyCode)));
                builder.AddContent(5, item.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
