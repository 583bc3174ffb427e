/*
 * Shows a bottom drawer with the order's quantity and receivable amount, two payment-mode choices
 * and a countdown, and reports the chosen mode code to the parent. A one-second
 * System.Timers.Timer is created stopped in OnInitializedAsync; Open starts it and Close stops it.
 * Each tick lowers CurSecond and re-renders the footer, and the drawer closes when the count
 * reaches zero. Open and Close both push IsOpen to the parent through IsOpenChanged. Clicking the
 * backdrop or a payment item also closes the drawer; an item click first raises OnSelectedPayMode.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System.Timers;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    public class PayModeDrawer : BaseComponent, IDisposable
    {
        [Parameter]
        public EventCallback<bool> IsOpenChanged { get; set; }

        [Parameter]
        public OrderObject Order { get; set; }

        [Parameter]
        public EventCallback<string> OnSelectedPayMode { get; set; }

        public bool IsOpen { get; set; }

        /// <summary>
        /// Countdown length in seconds. Open copies it into CurSecond, so 120 one-second ticks pass
        /// before the drawer closes itself.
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
        /// Runs on a timer thread, so both the close and the re-render go through InvokeAsync to
        /// reach the renderer's dispatcher. Starting from 120, the 120th tick brings CurSecond to 0
        /// and calls Close; every earlier tick only redraws the remaining seconds.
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
        /// Resets the countdown before the parent is told the drawer is open and before the timer
        /// starts, so the first render shows the full 120 seconds. Requires OnInitializedAsync to
        /// have run and Dispose not to have run, since _timer is dereferenced with the
        /// null-forgiving operator.
        /// </summary>
        public async Task Open()
        {
            CurSecond = _maxSecond;

            IsOpen = true;
            await IsOpenChanged.InvokeAsync(IsOpen);
            _timer!.Enabled = true;
        }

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

        /// <summary>
        /// The parent receives the mode code while the drawer is still open. Close follows only
        /// after that callback completes.
        /// </summary>
        private async Task OnPayModeClick(string payModeNo)
        {
            await OnSelectedPayMode.InvokeAsync(payModeNo);
            await Close();
        }

        /// <summary>
        /// Releases the timer and clears the field, so the countdown cannot be restarted
        /// afterwards.
        /// </summary>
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
            builder.AddAttribute(1, "Height", "100.75rem");
            builder.AddAttribute(2, "IsBackdrop", true);
            builder.AddAttribute(3, "ShowBackdrop", true);
            builder.AddAttribute(4, "Placement", Placement.Bottom);
            builder.AddAttribute(5, "OnClickBackdrop", new Func<Task>(OnClickBackdrop));
            builder.AddAttribute(6, "IsOpen", IsOpen);
            // A change raised by the Drawer itself only updates the local IsOpen and is not passed
            // on to IsOpenChanged.
            builder.AddAttribute(7, "IsOpenChanged", EventCallback.Factory.Create<bool>(this, value => IsOpen = value));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(9, "div");
                content.AddAttribute(10, "class", "drawer-content");
                content.AddAttribute(11, "b-2y9vqg7m06");

                content.OpenElement(12, "div");
                content.AddAttribute(13, "class", "drawer-header");
                content.AddAttribute(14, "b-2y9vqg7m06");
                content.OpenElement(15, "div");
                content.AddAttribute(16, "class", "pay-count");
                content.AddAttribute(17, "b-2y9vqg7m06");
                content.AddMarkupContent(18, "应付(共");
                // A null Order renders zero for both quantity and amount.
                content.AddContent(19, Order?.TotalQuantity ?? decimal.Zero);
                content.AddMarkupContent(20, "件)");
                content.CloseElement();
                content.AddMarkupContent(21, "\r\n            ");
                content.OpenElement(22, "div");
                content.AddAttribute(23, "class", "pay-amount");
                content.AddAttribute(24, "b-2y9vqg7m06");
                content.AddMarkupContent(25, "￥");
                content.AddContent(26, Order?.ReceivableAmount ?? decimal.Zero);
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(27, "\r\n        ");

                content.OpenElement(28, "div");
                content.AddAttribute(29, "class", "drawer-main");
                content.AddAttribute(30, "b-2y9vqg7m06");
                content.AddMarkupContent(31, "<div class=\"title\" b-2y9vqg7m06>请选择支付方式</div>\r\n            ");
                content.OpenElement(32, "div");
                content.AddAttribute(33, "class", "pay-method");
                content.AddAttribute(34, "b-2y9vqg7m06");
                content.OpenElement(35, "div");
                content.AddAttribute(36, "class", "item");
                // Each payment item passes a fixed mode-code literal to OnPayModeClick. The
                // closure captures that literal rather than any shared state.
                content.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPayModeClick("0405")));
                content.AddAttribute(38, "tabindex", "1");
                content.AddAttribute(39, "b-2y9vqg7m06");
                content.AddMarkupContent(40, "<img src=\"images/scanningcode_icon.png\" b-2y9vqg7m06>\r\n                    ");
                content.AddMarkupContent(41, "<span b-2y9vqg7m06>扫码支付</span>");
                content.CloseElement();
                content.AddMarkupContent(42, "\r\n                ");
                content.OpenElement(43, "div");
                content.AddAttribute(44, "class", "item");
                content.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPayModeClick("02")));
                content.AddAttribute(46, "tabindex", "1");
                content.AddAttribute(47, "b-2y9vqg7m06");
                content.AddMarkupContent(48, "<img src=\"images/storedvalue_icon.png\" b-2y9vqg7m06>\r\n                    ");
                content.AddMarkupContent(49, "<span b-2y9vqg7m06>储值卡支付</span>");
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(50, "\r\n        ");

                content.OpenElement(51, "div");
                content.AddAttribute(52, "class", "drawer-footer");
                content.AddAttribute(53, "b-2y9vqg7m06");
                content.AddMarkupContent(54, "请在");
                content.OpenElement(55, "span");
                content.AddAttribute(56, "style", "color: #D01C27");
                content.AddAttribute(57, "b-2y9vqg7m06");
                // CurSecond is read at render time, which is why each timer tick calls
                // StateHasChanged to refresh this number.
                content.AddContent(58, CurSecond);
                content.AddMarkupContent(59, "秒");
                content.CloseElement();
                content.AddMarkupContent(60, "内完成支付");
                content.CloseElement();

                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
