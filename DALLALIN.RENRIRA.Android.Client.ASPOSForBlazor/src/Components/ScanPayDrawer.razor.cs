/*
 * Shows a bottom drawer asking the customer to present a payment code, with the order's quantity,
 * the receivable amount and a countdown before it closes on its own. It derives directly from
 * ComponentBase and offers no choice or result callback; the parent only learns the open and
 * closed states through IsOpenChanged. A stopped one-second timer is created during
 * initialization, and Open resets the countdown to _maxSecond and starts it. Each tick lowers
 * CurSecond and re-renders. Close stops the timer, whether it is reached at zero, on a backdrop
 * click or from the parent.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System.Timers;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    public class ScanPayDrawer : ComponentBase, IDisposable
    {
        [Parameter]
        public EventCallback<bool> IsOpenChanged { get; set; }

        [Parameter]
        public OrderObject Order { get; set; }

        public bool IsOpen { get; set; }

        /// <summary>
        /// Seconds the countdown starts from each time Open is called.
        /// </summary>
        private int _maxSecond = 120;
        private int CurSecond { get; set; }

        private System.Timers.Timer? _timer;

        protected override async Task OnInitializedAsync()
        {
            _timer = new System.Timers.Timer();
            _timer.Interval = 1000;
            _timer.Enabled = false;
            _timer.Elapsed += _timer_Elapsed;

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Timer callbacks arrive off the renderer's thread, so InvokeAsync moves Close and
        /// StateHasChanged onto the dispatcher. With _maxSecond at 120, the drawer closes on the
        /// 120th tick.
        /// </summary>
        private async void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CurSecond--;

            if (CurSecond == 0)
            {
                await InvokeAsync(Close);
            }
            else
            {
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Open and Close dereference _timer with the null-forgiving operator, so they are usable
        /// only between initialization and Dispose.
        /// </summary>
        public async Task Open()
        {
            CurSecond = _maxSecond;

            IsOpen = true;
            await IsOpenChanged.InvokeAsync(IsOpen);
            _timer!.Enabled = true;
        }

        /// <summary>
        /// Stopping the timer leaves CurSecond where it was; the next Open sets it back to
        /// _maxSecond.
        /// </summary>
        public async Task Close()
        {
            IsOpen = false;
            await IsOpenChanged.InvokeAsync(IsOpen);
            _timer!.Enabled = false;
        }

        public async Task OnClickBackdrop()
        {
            await Close();
        }

        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Drawer>(0);
            builder.AddAttribute(1, "Height", "96.125rem");
            builder.AddAttribute(2, "IsBackdrop", true);
            builder.AddAttribute(3, "ShowBackdrop", true);
            builder.AddAttribute(4, "Placement", Placement.Bottom);
            builder.AddAttribute(5, "OnClickBackdrop", new Func<Task>(OnClickBackdrop));
            builder.AddAttribute(6, "IsOpen", IsOpen);
            // Changes started by the Drawer update only the local IsOpen and are not forwarded to
            // IsOpenChanged.
            builder.AddAttribute(7, "IsOpenChanged", EventCallback.Factory.Create<bool>(this, value => IsOpen = value));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(9, "div");
                content.AddAttribute(10, "class", "drawer-content");
                content.AddAttribute(11, "b-dx29zd3fyu");
                content.AddMarkupContent(12, "<div class=\"drawer-header\" b-dx29zd3fyu>请扫描付款码</div>\r\n        ");

                content.OpenElement(13, "div");
                content.AddAttribute(14, "class", "drawer-main");
                content.AddAttribute(15, "b-dx29zd3fyu");
                content.OpenElement(16, "div");
                content.AddAttribute(17, "class", "pay-count");
                content.AddAttribute(18, "b-dx29zd3fyu");
                content.AddMarkupContent(19, "应付(共");
                // A missing Order shows zero for both quantity and amount.
                content.AddContent(20, Order?.TotalQuantity ?? decimal.Zero);
                content.AddMarkupContent(21, "件)");
                content.CloseElement();
                content.AddMarkupContent(22, "\r\n            ");
                content.OpenElement(23, "div");
                content.AddAttribute(24, "class", "pay-amount");
                content.AddAttribute(25, "b-dx29zd3fyu");
                content.AddMarkupContent(26, "￥");
                content.AddContent(27, Order?.ReceivableAmount ?? decimal.Zero);
                content.CloseElement();
                content.AddMarkupContent(28, "\r\n            <img class=\"image\" src=\"images/scan_code.png\" b-dx29zd3fyu>");
                content.CloseElement();
                content.AddMarkupContent(29, "\r\n        ");

                content.OpenElement(30, "div");
                content.AddAttribute(31, "class", "drawer-footer");
                content.AddAttribute(32, "b-dx29zd3fyu");
                content.AddMarkupContent(33, "请在");
                content.OpenElement(34, "span");
                content.AddAttribute(35, "style", "color: #D01C27");
                content.AddAttribute(36, "b-dx29zd3fyu");
                // Redrawn after each tick through StateHasChanged, showing the seconds left.
                content.AddContent(37, CurSecond);
                content.AddMarkupContent(38, "秒");
                content.CloseElement();
                content.AddMarkupContent(39, "内完成支付");
                content.CloseElement();

                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
