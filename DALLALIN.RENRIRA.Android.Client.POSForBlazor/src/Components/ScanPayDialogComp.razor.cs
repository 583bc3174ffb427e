/*
 * A Blazor payment dialog that takes a customer's scanned payment code, picks a pay mode from the
 * code's first two digits, sends the payment and reports the outcome to the caller. Each input
 * control writes AuthCode and reruns OnAuthCodeChanged, so PayMode and the logo follow every edit;
 * if the dialog opens with a recognisable code it pays at once. Accept uses _isPaying to block
 * overlapping attempts, runs the checks, calls Pay and then branches to success, polling or
 * failure. Polling runs OnPayQuery's loop on a background task and brings results back with
 * InvokeAsync. Success updates the pay log, closes the dialog and hands a ScanPayResult to
 * OnPaySuccessCallback, whose quote is written back; the manual check button reaches the same
 * callback through a separate dialog.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    public class ScanPayDialogComp : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Set for the whole of Accept, so a second Enter or button press during a payment returns
        /// at once instead of starting another gateway call.
        /// </summary>
        private bool _isPaying = false;
        /// <summary>
        /// Rebuilt by Pay on every attempt from PayNo plus a two-digit suffix.
        /// </summary>
        private string _payNoForOnline = string.Empty;
        /// <summary>
        /// Remaining queries in the current polling round; it counts down once per loop pass and is
        /// shown as seconds in the status line.
        /// </summary>
        private int _leaveTimes = 0;
        /// <summary>
        /// Seconds between queries. The status text labels _leaveTimes as seconds, which only holds
        /// while this stays 1.
        /// </summary>
        private readonly int _queryInterval = 1;
        /// <summary>
        /// Queries per round: 60 passes at 1 second each, so the first "query again?" prompt comes
        /// after about a minute.
        /// </summary>
        private readonly int _queryTimes = 60;
        /// <summary>
        /// Switches the status line from the scan prompt to the countdown while OnPayQuery runs.
        /// </summary>
        private bool _isShowQueryInfo = false;

        [Parameter]
        public OnLinePayBusTypeEnum BusType { get; set; }

        [Parameter]
        public string BusNo { get; set; }

        [Parameter]
        public string PayNo { get; set; }

        [Parameter]
        public decimal PayAmount { get; set; }

        [Parameter]
        public string AuthCode { get; set; }

        /// <summary>
        /// Runs after a confirmed payment and after a successful manual check; the quote it returns
        /// is written back through UpdatePayLogQuoteStatus on the scan path.
        /// </summary>
        [Parameter]
        public Func<ScanPayResult, Task<OnlinePayQuoteVModel>> OnPaySuccessCallback { get; set; }

        /// <summary>
        /// Receives the result when the gateway rejects the payment or the cashier gives up
        /// polling; the dialog stays open in both cases.
        /// </summary>
        [Parameter]
        public Func<ScanPayResult, Task> OnPayFailedCallback { get; set; }

        private PayMode PayMode { get; set; }

        /// <summary>
        /// Built from the pay mode number, e.g. a PayMode.No of "04" gives "images/payMode/04.png".
        /// It is empty when no mode was detected, and the render adds the img element only when
        /// PayMode is set.
        /// </summary>
        private string PayLogo
        {
            get
            {
                if (PayMode != null)
                {
                    return $"images/payMode/{PayMode.No}.png";
                }
                return string.Empty;
            }
        }

        private PayChannelEnum PayChannel
        {
            get
            {
                return PayChannelEnum.百富ScanPayV3;
            }
        }

        private PayParameterSignEnum PaySign
        {
            get
            {
                return PayParameterSignEnum.Scan主扫;
            }
        }

        /// <summary>
        /// A code passed in as a parameter goes through the same normalisation and detection as
        /// typed input. Accept gets isInit true so CheckData skips the code checks, which the
        /// PayMode test here already covers.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await this.OnAuthCodeChanged();
            //如果传入进来就有付款码，就直接进行支付
            if (PayMode != null)
            {
                await this.Accept(true);
            }
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 付款码发生变化，就自动验证是什么付款方式
        /// </summary>
        private async Task OnAuthCodeChanged()
        {
            // Normalised with ToDBC before detection, so GetPayMode sees the converted text rather
            // than the raw input.
            if (!AuthCode.IsNullOrEmpty())
            {
                AuthCode = AuthCode.ToDBC();
            }
            // Recomputed on every change, so a code that is too short or has an unknown prefix
            // clears PayMode back to null.
            PayMode = GetPayMode(AuthCode);
            await Task.CompletedTask;
        }

        public override async Task Submit()
        {
            await this.Accept();
        }

        /// <summary>
        /// Called by Submit and by OnInitializedAsync. After the guarded work it always clears
        /// AuthCode and re-renders, ready for the next scan.
        /// </summary>
        private async Task Accept(bool isInit = false)
        {
            if (_isPaying == true)
            {
                return;
            }
            _isPaying = true;
            await this.AlertDialog.Loading(async () =>
            {
                await this.Invoke(async () =>
                {
                    // These checks run before Pay, so the gateway is only called once the online,
                    // training mode and parameter rules have passed.
                    this.CheckOnline();
                    this.CheckTrainingMode();
                    this.CheckData(isInit);
                    var payResult = await this.Pay();
                    // A paid result, a result still needing a query and any other result map to
                    // success, polling and failure, in that order of precedence.
                    if (payResult.Status == VelviNix.OrderStaus.Paied)
                    {
                        await this.OnPaySuccess(payResult);
                    }
                    else if (payResult.IsNeedQuery == true)//未知支付状态需要查询支付结果
                    {
                        await this.AlertDialog.ShowInfoMessage("查询支付结果");
                        await this.OnPayQuery(payResult.OnlinePayLogId);
                    }
                    else//非接口返回需要查询，支付失败
                    {
                        await this.OnPayFailed(payResult);
                    }
                }, null, null);
            }, "支付中，请稍后...");
            // Runs only after the loading wrapper returns, so the code is kept during polling and
            // cleared afterwards whatever the outcome.
            AuthCode = string.Empty;
            StateHasChanged();
            _isPaying = false;
        }

        /// <summary>
        /// The log is marked paid before the dialog closes and the caller is told; PayMode.Name is
        /// read for the message while PayMode is still set.
        /// </summary>
        private async Task OnPaySuccess(OnlinePayResultVModel payResult)
        {
            await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(payResult.OnlinePayLogId, OnLinePayPayStatusEnum.已支付, payResult.PayMsg, payResult.ThirdPayNo, "", "");
            await this.AlertDialog.ShowInfoMessage($"{PayMode.Name}支付成功");
            var scanRes = this.GetScanPayResult(payResult);
            // The dialog is closed with Yes before OnPaySuccessCallback runs, so the caller's
            // follow-up work happens after the dialog is gone.
            await this.Close(DialogResult.Yes);
            if (this.OnPaySuccessCallback != null)
            {
                var quoteRes = await this.OnPaySuccessCallback(scanRes);
                //返回核销结果
                await OnLinePayLogBusiness.Instance.UpdatePayLogQuoteStatus(quoteRes);
            }
        }

        private async Task OnPayFailed(OnlinePayResultVModel payResult)
        {
            // 支付网关已明确拒绝（无需再查询）：记为支付失败，否则本单再次付款会被当作“正在进行的支付”；
            // 放弃查询时结果仍未知（IsNeedQuery），保留为支付中，留待手工核销
            if (!payResult.IsNeedQuery)
            {
                await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(payResult.OnlinePayLogId, OnLinePayPayStatusEnum.失败, payResult.PayMsg);
            }
            // The dialog is not closed on failure, so the cashier can scan again within the same
            // dialog.
            await AlertDialog.ShowErrorMessage($"{PayMode.Name}支付失败，[{payResult.PayMsg}]");
            var scanRes = this.GetScanPayResult(payResult);
            if (this.OnPayFailedCallback != null)
            {
                await this.OnPayFailedCallback(scanRes);
            }
        }

        /// <summary>
        /// PayType comes from PayMode.No, so this needs a detected PayMode. TradeNo takes the
        /// business number, and ChannelNo and VoucherNo both carry the third-party number.
        /// </summary>
        private ScanPayResult GetScanPayResult(OnlinePayResultVModel payResult)
        {
            var scanRes = new ScanPayResult
            {
                OnlinePayLogId = payResult.OnlinePayLogId,
                IsSucc = payResult.Status == VelviNix.OrderStaus.Paied,
                StatusDesc = payResult.PayMsg,
                TradeNo = payResult.BusNo,
                PayNo = payResult.PayNo,
                PaidAmount = payResult.PayAmount,
                PayChannel = PayChannelEnum.百富ScanPayV3,
                PayType = PayMode.No,
                ChannelNo = payResult.ThirdPayNo,
                VoucherNo = payResult.ThirdPayNo,
                PayTime = payResult.PayTime
            };
            return scanRes;
        }

        /// <summary>
        /// 等待支付结果
        /// </summary>
        /// <returns></returns>
        private async Task OnPayQuery(string onlinePayLogId)
        {
            // Each call starts a fresh round of 60 queries and switches the status line to the
            // countdown before the first wait.
            _leaveTimes = _queryTimes;
            _isShowQueryInfo = true;
            await this.InvokeAsync(this.StateHasChanged);
            // The loop runs off the render thread, so each UI update and each success or failure
            // handler is routed back through InvokeAsync.
            await Task.Run(async () =>
            {               
                while (true)
                {
                    // The wait comes before the decrement and query, so the first query happens
                    // one interval after polling starts.
                    await Task.Delay(_queryInterval * 1000);
                    _leaveTimes--;
                    await this.InvokeAsync(this.StateHasChanged);
                    // Queries by pay log id rather than by pay number, so it checks the same log
                    // entry that Pay created.
                    var payResult = await OnLinePayBusiness.Instance.OnLinePayQuery(onlinePayLogId);
                    if (payResult.Status == VelviNix.OrderStaus.Paied)
                    {
                        await this.InvokeAsync(async () =>
                        {
                            await this.OnPaySuccess(payResult);
                        });
                        break;//退出查询状态,程序进入到支付成功状态
                    }
                    else if (payResult.IsNeedQuery == false)//不需要继续查询，支付失败
                    {
                        await InvokeAsync(async () =>
                        {
                            await this.OnPayFailed(payResult);
                        });
                        break;//退出查询状态,程序进入到支付失败状态
                    }
                    //如果查询次数用完
                    else if (_leaveTimes <= 0)
                    {
                        // Only reached when the last query still needs a query and the countdown
                        // hit zero. Yes starts another 60-query round; any other answer ends
                        // polling.
                        var confirm = await AlertDialog.ShowConfirm("未查询到支付结果,系统无法确认本单已经支付！\r\n是否再次查询？", "支付结果", true, true, Size.Small, "确认", "取消");
                        if (confirm == DialogResult.Yes)
                        {
                            _leaveTimes = _queryTimes;
                        }
                        else
                        {
                            // Giving up passes a result whose IsNeedQuery is still true, so
                            // OnPayFailed leaves the log in the paying state for a later manual
                            // check.
                            await this.InvokeAsync(async () =>
                            {
                                await this.OnPayFailed(payResult);
                            });
                            break;//彻底放弃查询，程序进入到支付失败状态
                        }
                    }
                }
            });
            // Reached after any of the three break paths, restoring the scan prompt.
            _isShowQueryInfo = false;
            await this.InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// The business number, pay number and amount are always checked. The code and mode checks
        /// apply only to manual submits, because the init path only pays after a PayMode was found.
        /// </summary>
        private void CheckData(bool isInit = false)
        {
            this.CheckParameter();
            //判断付款码是否有效
            if (!isInit)
            {
                ThrowMsgExIF(AuthCode.IsNullOrEmpty(), "请扫描或输入付款码...");
                ThrowMsgExIF(PayMode == null, "支付码不合法或尚未适配...");
            }
        }

        /// <summary>
        /// A zero or negative amount is rejected, e.g. 0.00M fails the check and 0.01M passes.
        /// </summary>
        private void CheckParameter()
        {
            this.ThrowMsgExIF(BusNo.IsNullOrEmpty(), $"没有业务单号，不能进行支付");
            this.ThrowMsgExIF(PayNo.IsNullOrEmpty(), $"没有支付单号，不能进行支付");
            this.ThrowMsgExIF(PayAmount <= 0.00M, $"收款金额必须大于0");
        }

        /// <summary>
        /// 手工核销
        /// </summary>
        /// <returns></returns>
        private async Task Check()
        {
            // Opens the check dialog with this order's type, amount and business number and a
            // fixed pay type number of "04". Success is routed back through
            // OnCheckSuccessCallback.
            await this.AlertDialog.ShowDialog<OnlinePayCheckDialogComp, DialogResult>(new DialogCompOption()
            {
                Title = "在线支付核销",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["BusType"] = this.BusType,
                    ["Amount"] = this.PayAmount,
                    ["TradeNo"] = this.BusNo,
                    ["PayTypeNo"] = "04",
                    ["OnCheckSuccessCallback"] = new Func<ScanPayResult, Task<OnlinePayQuoteVModel>>(async (result) =>
                    {
                        return await OnCheckSuccessCallback(result);
                    })
                }
            });
        }

        /// <summary>
        /// 核销成功回调处理
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private async Task<OnlinePayQuoteVModel?> OnCheckSuccessCallback(ScanPayResult result)
        {
            // Stays null when no success callback was supplied; this dialog is closed with Yes
            // either way.
            OnlinePayQuoteVModel? quote = null;
            if (OnPaySuccessCallback != null)
            {
                //返回核销结果
                quote = await OnPaySuccessCallback(result);
            }
            await this.Close(DialogResult.Yes);
            return quote;
        }

        private async Task<OnlinePayResultVModel> Pay()
        {
            // Appends the shared suffix, zero-padded to two digits, e.g. PayNo "P001" with a
            // suffix of 3 gives "P00103". PadLeft never truncates, so 123 would give "P001123".
            this._payNoForOnline = this.PayNo + BusinessConsts.NextPayNoSuffix.ToString().PadLeft(2, '0');
            return await OnLinePayBusiness.Instance.OnLinePay(BusType, BusNo, _payNoForOnline, AuthCode, PayAmount, PayMode);
        }

        /// <summary>
        /// 获取付款码类型
        /// </summary>
        /// <param name="authCode"></param>
        /// <returns></returns>
        private PayMode GetPayMode(string authCode)
        {
            PayMode payMode = null;
            //根据付款码前缀确定支付方式
            if (!string.IsNullOrEmpty(authCode) && authCode.Length >= 16)
            {
                // Only codes of at least 16 characters are matched, on their first two characters:
                // "10" to "19" map to mode "05", "25" to "30" to "04" and "62" to "09". For
                // example "134…" resolves through GetPayMode("05"), while "20…" or any shorter
                // code leaves null.
                switch (authCode.Substring(0, 2))
                {
                    case "10":
                    case "11":
                    case "12":
                    case "13":
                    case "14":
                    case "15":
                    case "16":
                    case "17":
                    case "18":
                    case "19":
                        payMode = BusinessDataCache.Cache.GetPayMode("05");
                        break;
                    case "30":
                    case "25":
                    case "26":
                    case "27":
                    case "28":
                    case "29":
                        payMode = BusinessDataCache.Cache.GetPayMode("04");
                        break;
                    case "62":
                        payMode = BusinessDataCache.Cache.GetPayMode("09");
                        break;
                }
            }
            // Null also when the cache returns no mode for the number.
            return payMode;
        }

        /// <summary>
        /// Lays out the amount row, the code row, the logo and status row, the on-screen keyboard,
        /// the footer buttons and the tip. Sequence numbers must stay fixed for each position so
        /// Blazor can diff renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "dialog-content");
            __builder.AddAttribute(2, "b-ot29b05gn8");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "dialog-main m-form");
            __builder.AddAttribute(5, "b-ot29b05gn8");
            __builder.OpenComponent<BootstrapBlazor.Components.Row>(6);
            __builder.AddAttribute(7, "ItemsPerRow", BootstrapBlazor.Components.ItemsPerRow.Three);
            __builder.AddAttribute(8, "ChildContent",
              (RenderFragment)((__builder2) => {
                  __builder2.AddMarkupContent(9, "<div class=\"m-form-label\" b-ot29b05gn8>付款金额：</div>\r\n            ");
                  __builder2.OpenComponent<BootstrapBlazor.Components.Row>(10);
                  __builder2.AddAttribute(11, "ColSpan", (System.Nullable<System.Int32>)(2));
                  __builder2.AddAttribute(12, "ChildContent",
                  (RenderFragment)((__builder3) => {
                      __builder3.OpenElement(13, "div");
                      __builder3.AddAttribute(14, "class", "m-form-value");
                      __builder3.AddAttribute(15, "style", "color:red; font-size: 1.8rem; font-weight:bold");
                      __builder3.AddAttribute(16, "b-ot29b05gn8");
                      // The amount is rendered as the raw decimal value with no currency
                      // formatting.
                      __builder3.AddContent(17, PayAmount);
                      __builder3.CloseElement();
                  }
                  ));
                  __builder2.CloseComponent();
              }
              )
              );
            __builder.CloseComponent();
            __builder.AddMarkupContent(18, "\r\n        ");
            __builder.OpenComponent<BootstrapBlazor.Components.Row>(19);
            __builder.AddAttribute(20, "ItemsPerRow", BootstrapBlazor.Components.ItemsPerRow.Three);
            __builder.AddAttribute(21, "ChildContent",
              (RenderFragment)((__builder2) => {
                  __builder2.AddMarkupContent(22, "<div class=\"m-form-label\" b-ot29b05gn8>付款码：</div>\r\n            ");
                  __builder2.OpenComponent<BootstrapBlazor.Components.Row>(23);
                  __builder2.AddAttribute(24, "ColSpan", (System.Nullable<System.Int32>)(2));
                  __builder2.AddAttribute(25, "ChildContent",
                  (RenderFragment)((__builder3) => {
                      __builder3.OpenComponent<BootstrapBlazor.Components.BootstrapInput<System.String>>(26);
                      __builder3.AddAttribute(27, "IsTrim", true);
                      // The text box is read-only; codes arrive through its bound value,
                      // KeyInputComp or the on-screen keyboard.
                      __builder3.AddAttribute(28, "Readonly", true);
                      __builder3.AddAttribute(29, "PlaceHolder", "请扫描客户的付款码");
                      __builder3.AddAttribute(30, "Value", AuthCode);
                      // Like the other two ValueChanged handlers, this writes AuthCode and then
                      // reruns detection, keeping PayMode in step with the displayed code.
                      __builder3.AddAttribute(31, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, async (System.String __value) => { AuthCode = __value; await OnAuthCodeChanged(); }));
                      __builder3.AddAttribute(32, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.String>>)(() => AuthCode));
                      __builder3.CloseComponent();
                      __builder3.AddMarkupContent(33, "\r\n                ");
                      __builder3.OpenComponent<KeyInputComp>(34);
                      __builder3.AddAttribute(35, "Value", AuthCode);
                      __builder3.AddAttribute(36, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, async (System.String __value) => { AuthCode = __value; await OnAuthCodeChanged(); }));
                      __builder3.CloseComponent();
                  }
                  ));
                  __builder2.CloseComponent();
              }
              )
              );
            __builder.CloseComponent();
            __builder.AddMarkupContent(37, "\r\n        ");
            __builder.OpenComponent<BootstrapBlazor.Components.Row>(38);
            __builder.AddAttribute(39, "ItemsPerRow", BootstrapBlazor.Components.ItemsPerRow.Three);
            __builder.AddAttribute(40, "ChildContent",
              (RenderFragment)((__builder2) => {
                  __builder2.OpenElement(41, "div");
                  __builder2.AddAttribute(42, "class", "m-form-label");
                  __builder2.AddAttribute(43, "b-ot29b05gn8");
                  // The logo appears only once a pay mode has been detected from the current code.
                  if (PayMode != null)
                  {
                      __builder2.OpenElement(44, "img");
                      __builder2.AddAttribute(45, "src", PayLogo);
                      __builder2.AddAttribute(46, "b-ot29b05gn8");
                      __builder2.CloseElement();
                  }
                  __builder2.CloseElement();
                  __builder2.AddMarkupContent(47, "\r\n            ");
                  __builder2.OpenComponent<BootstrapBlazor.Components.Row>(48);
                  __builder2.AddAttribute(49, "ColSpan", (System.Nullable<System.Int32>)(2));
                  __builder2.AddAttribute(50, "ChildContent",
                  (RenderFragment)((__builder3) => {
                      __builder3.OpenElement(51, "div");
                      __builder3.AddAttribute(52, "class", "m-form-value");
                      __builder3.AddAttribute(53, "b-ot29b05gn8");
                      // During polling this shows the remaining count, e.g. "…,45秒" after 15
                      // passes of a 60-query round.
                      __builder3.AddContent(54, !_isShowQueryInfo ? "请扫描顾客出示的付款码" : $"请等待支付结果,{_leaveTimes}秒");
                      __builder3.CloseElement();
                  }
                  ));
                  __builder2.CloseComponent();
              }
              )
              );
            __builder.CloseComponent();
            __builder.AddMarkupContent(55, "\r\n        ");
            __builder.OpenElement(56, "div");
            __builder.AddAttribute(57, "class", "keyboard-wrap");
            __builder.AddAttribute(58, "b-ot29b05gn8");
            __builder.OpenComponent<IntNoKeyboardComp>(59);
            __builder.AddAttribute(60, "Value", AuthCode);
            __builder.AddAttribute(61, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, async (System.String __value) => { AuthCode = __value; await OnAuthCodeChanged(); }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(62, "\r\n    ");
            __builder.OpenElement(63, "div");
            __builder.AddAttribute(64, "class", "m-dialog-footer");
            __builder.AddAttribute(65, "b-ot29b05gn8");
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(66);
            __builder.AddAttribute(67, "IsAsync", true);
            __builder.AddAttribute(68, "Text", "支付(Enter)");
            // Calls Submit, which goes through the same guarded Accept path as the initial
            // auto-payment.
            __builder.AddAttribute(69, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Submit));
            __builder.CloseComponent();
            __builder.AddMarkupContent(70, "\r\n        ");
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(71);
            __builder.AddAttribute(72, "IsAsync", true);
            __builder.AddAttribute(73, "Text", "手工核销");
            // Lets the cashier settle an order the gateway has charged but this dialog could not
            // confirm.
            __builder.AddAttribute(74, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Check));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(75, "\r\n    ");
            // Tells the cashier (in Chinese) to use manual check when the customer has paid but
            // the till has not closed the sale.
            __builder.AddMarkupContent(76, "<div class=\"m-tips\" b-ot29b05gn8><i class=\"fa-solid fa-circle-exclamation\" b-ot29b05gn8></i>\r\n        <span b-ot29b05gn8>客户已付款，收银系统没有结账，请点击手工核销</span></div>");
            __builder.CloseElement();
        }
    }
}
