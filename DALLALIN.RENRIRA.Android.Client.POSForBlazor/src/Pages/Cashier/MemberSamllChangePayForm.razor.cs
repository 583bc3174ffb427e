/*
 * A cashier dialog that pays part or all of an order's amount due from the member's small-change
 * balance. OnInitializedAsync takes the member from orderObject and prefills the pay field with
 * the smaller of payAmount and that balance. BindUi then fills the display fields, or closes the
 * dialog when there is no order or no member. Keyboard input passes through ValueChanged, which
 * caps the field at payAmount. Confirming by button or Enter runs OnKBTouchClick, which calls
 * BeforeAccept to set PaymentVerify and, only when that ends true, closes the dialog and passes
 * the amount to OnAcceptClick.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 会员积分抵扣零钱支付
    /// </summary>
    public class MemberSmallChangePayForm : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Scope attribute added to every element so its isolated CSS applies; the same value is
        /// also written inline in the label markup strings, so both must change together.
        /// </summary>
        private const string CssScope = "b-ezu6e7fq0h";

        [Parameter] public EventCallback<decimal> OnAcceptClick { get; set; }

        [Parameter] public OrderObject? orderObject { get; set; }

        [Parameter] public decimal payAmount { get; set; }

        /// <summary>
        /// Text of the amount to take from the balance, shared by the read-only input, KeyInputComp
        /// and the number keyboard, and parsed again on confirm.
        /// </summary>
        private string currentPayText = string.Empty;

        private string cardNo = string.Empty;

        private string smallChangeAmount = string.Empty;

        /// <summary>
        /// 现金付款验证
        /// </summary>
        private bool PaymentVerify = false;

        /// <summary>
        /// Replaced in OnInitializedAsync with orderObject's member, which may be null; BindUi
        /// checks for that before reading it.
        /// </summary>
        private Model.Member member = new Model.Member();

        /// <summary>
        /// Captured during render so BeforeAccept can refocus and select the field when the balance
        /// is too low; it stays null until the first render.
        /// </summary>
        private BootstrapInput<string>? currentPayInput;

        /// <summary>
        /// Builds four Row components: the first holds the amount due and the pay field, and the
        /// others hold the member number, the balance and the number keyboard. The footer button
        /// follows them. Each builder call keeps a fixed sequence number so Blazor's diff can match
        /// frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main m-form");
            builder.AddAttribute(5, CssScope);

            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.One);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenElement(9, "div");
                rowBuilder.AddAttribute(10, "class", "m-form-item");
                rowBuilder.AddAttribute(11, CssScope);
                rowBuilder.AddMarkupContent(12, "<div class=\"m-form-label\" b-ezu6e7fq0h>应付：</div>\r\n                ");
                rowBuilder.OpenElement(13, "div");
                rowBuilder.AddAttribute(14, "class", "m-form-value");
                rowBuilder.AddAttribute(15, "style", "font-size: 2rem; color: red;");
                rowBuilder.AddAttribute(16, CssScope);
                // Shows payAmount as BindUi left it, rounded to two places.
                rowBuilder.AddContent(17, payAmount);
                rowBuilder.CloseElement();
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(18, "\r\n            ");

                rowBuilder.OpenElement(19, "div");
                rowBuilder.AddAttribute(20, "class", "m-form-item");
                rowBuilder.AddAttribute(21, CssScope);
                rowBuilder.AddMarkupContent(22, "<div class=\"m-form-label\" b-ezu6e7fq0h>现付：</div>\r\n                ");
                rowBuilder.OpenElement(23, "div");
                rowBuilder.AddAttribute(24, "class", "input-wrap");
                rowBuilder.AddAttribute(25, CssScope);

                rowBuilder.OpenComponent<BootstrapInput<string>>(26);
                rowBuilder.AddAttribute(27, "style", "font-size: 1.2rem; color: red;");
                // Read-only, so the amount changes only through the keyboard components below.
                rowBuilder.AddAttribute(28, "Readonly", true);
                rowBuilder.AddAttribute(29, "Value", currentPayText);
                rowBuilder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => currentPayText = value));
                rowBuilder.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => currentPayText));
                rowBuilder.AddComponentReferenceCapture(32, component => currentPayInput = (BootstrapInput<string>)component);
                rowBuilder.CloseComponent();
                rowBuilder.AddMarkupContent(33, "\r\n                    ");

                // KeyInputComp reads and writes currentPayText directly, so its updates are stored
                // without the cap in ValueChanged; the limits are enforced in BeforeAccept.
                rowBuilder.OpenComponent<KeyInputComp>(34);
                rowBuilder.AddAttribute(35, "Value", currentPayText);
                rowBuilder.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => currentPayText = value));
                rowBuilder.CloseComponent();
                rowBuilder.CloseElement();
                rowBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(37, "\r\n        ");

            builder.OpenComponent<Row>(38);
            builder.AddAttribute(39, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenElement(40, "div");
                rowBuilder.AddAttribute(41, "class", "m-form-item");
                rowBuilder.AddAttribute(42, CssScope);
                rowBuilder.AddMarkupContent(43, "<div class=\"m-form-label\" b-ezu6e7fq0h>会员编号：</div>\r\n                ");
                rowBuilder.OpenElement(44, "div");
                rowBuilder.AddAttribute(45, "class", "m-form-value");
                rowBuilder.AddAttribute(46, CssScope);
                rowBuilder.AddContent(47, cardNo);
                rowBuilder.CloseElement();
                rowBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(48, "\r\n        ");

            builder.OpenComponent<Row>(49);
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenElement(51, "div");
                rowBuilder.AddAttribute(52, "class", "m-form-item");
                rowBuilder.AddAttribute(53, CssScope);
                rowBuilder.AddMarkupContent(54, "<div class=\"m-form-label\" b-ezu6e7fq0h>零钱余额：</div>\r\n                ");
                rowBuilder.OpenElement(55, "div");
                rowBuilder.AddAttribute(56, "class", "m-form-value");
                rowBuilder.AddAttribute(57, CssScope);
                rowBuilder.AddContent(58, smallChangeAmount);
                rowBuilder.CloseElement();
                rowBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(59, "\r\n        ");

            builder.OpenComponent<Row>(60);
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenElement(62, "div");
                rowBuilder.AddAttribute(63, "class", "keyboard-wrap");
                rowBuilder.AddAttribute(64, CssScope);
                rowBuilder.OpenComponent<FloatNoKeyboardComp>(65);
                // Keyboard output goes to ValueChanged, which applies the cap at payAmount; this
                // keyboard is given no Value binding.
                rowBuilder.AddAttribute(66, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
                rowBuilder.CloseComponent();
                rowBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(67, "\r\n    ");

            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "m-dialog-footer");
            builder.AddAttribute(70, CssScope);
            builder.OpenComponent<BootstrapBlazor.Components.Button>(71);
            builder.AddAttribute(72, "Text", "确定(Enter)");
            // The button and the Enter key share OnKBTouchClick, so both run the same checks.
            builder.AddAttribute(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async e => await OnKBTouchClick()));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // member becomes null here when there is no order or no member. The prefill is then
            // skipped, and BindUi reports the problem and closes the dialog.
            member = orderObject?.Member; if (member != null)
            {
                // Prefill with the smaller of amount due and balance, rounded to two places: with
                // payAmount 30, a balance of 12.3 gives 12.3 and a balance of 50 gives 30.
                currentPayText = payAmount > member.SmallChangeAmount ? OrderBusiness.ToRound(member.SmallChangeAmount, 2).ToString() : OrderBusiness.ToRound(payAmount, 2).ToString();
            }

            // BindUi runs before the base initialization and may close the dialog at once.
            await BindUi();
            await base.OnInitializedAsync();
        }

        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// CLOSE_KEY closes without paying. Enter runs the same confirm path as the button and then
        /// requests a re-render so any change to currentPayText shows.
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(new Dictionary<string, Func<Task>>
            {
                { BusinessConsts.CLOSE_KEY, () => InvokeAsync(async () => await Close(DialogResult.Close)) },
            });

            AddEnterKey(async () =>
            {
                await OnKBTouchClick();
                await InvokeAsync(StateHasChanged);
            });
        }


        //输入检测
        private async Task ValueChanged(string value)
        {
            // Caps the entry at the amount due: with payAmount 50, an input of 60 becomes 50 and
            // PaymentVerify is cleared. The member balance is not checked here but in
            // BeforeAccept.
            if (TryConvertUtil.ToDecimal(value) > payAmount)
            {
                currentPayText = payAmount.ToString();
                PaymentVerify = false;
            }
            else
            {
                currentPayText = value;
            }

            await Task.CompletedTask;
        }


        /// <summary>
        /// Runs three checks in order: the amount must be above zero, not above payAmount, and not
        /// above the member's small-change balance. Each failure shows an error and returns with
        /// PaymentVerify false.
        /// </summary>
        private async Task BeforeAccept()
        {
            // Cleared first so a result from an earlier attempt cannot carry over.
            PaymentVerify = false;

            CheckOnline();

            decimal _currentPay = TryConvertUtil.ToDecimal(currentPayText);
            if (_currentPay <= 0)
            {
                await AlertDialog.ShowErrorMessage($"现付金额[{_currentPay}]必须大于零");
                PaymentVerify = false;
                return;
            }

            // Compares against payAmount as rounded by BindUi.
            if (payAmount < _currentPay)
            {
                await AlertDialog.ShowErrorMessage($"现付金额[{currentPayText}]不能大于应付金额[{payAmount}]");
                PaymentVerify = false;
                return;
            }

            //比较会员零钱余额
            var member = orderObject.Member;
            // The balance is read from orderObject's member at confirm time and is not rounded:
            // with a balance of 12.345, a pay of 12.35 fails this check.
            decimal _memberSamllChange = member.SmallChangeAmount;
            if (_currentPay > _memberSamllChange)
            {
                await AlertDialog.ShowErrorMessage($"当前会员零钱账户余额不足！\r\n账户余额：{_memberSamllChange}  现付：{_currentPay}");
                PaymentVerify = false;
                // Refocuses and selects the field so the cashier can re-enter the amount at once.
                await currentPayInput.FocusAsync();
                await currentPayInput.SelectAllTextAsync();
                return;
            }

            // Reached only when all three checks pass; OnKBTouchClick reads this flag right after
            // the call.
            PaymentVerify = true;
        }

        private async Task OnKBTouchClick()
        {
            CheckTrainingMode();

            // Parsed before BeforeAccept runs. BeforeAccept does not change currentPayText, so
            // this is the same amount it validates.
            decimal _currentPay = TryConvertUtil.ToDecimal(currentPayText);

            await BeforeAccept();
            if (PaymentVerify)
            {
                // The dialog is closed before OnAcceptClick receives the amount, so the payment
                // handler runs after Close has completed.
                await Close(DialogResult.Close);
                await OnAcceptClick.InvokeAsync(_currentPay);
            }
        }

        //绑定视图
        public async Task BindUi()
        {
            // Either failure shows an error and closes the dialog; cardNo and smallChangeAmount
            // then keep their empty defaults.
            if (orderObject == null)
            {
                await AlertDialog.ShowErrorMessage("订单不能为空");
                await Close(DialogResult.Close);
                return;
            }

            if (member == null)
            {
                await AlertDialog.ShowErrorMessage("请先刷会员");
                await Close(DialogResult.Close);
                return;
            }

            cardNo = member.No;
            // The balance is rounded to two places for display only; BeforeAccept compares against
            // the unrounded value.
            smallChangeAmount = OrderBusiness.ToRound(member.SmallChangeAmount, 2).ToString();

            payAmount = OrderBusiness.ToRound(payAmount, 2);
            // Recomputes the prefill from the rounded payAmount, giving the same min-of-two rule
            // as OnInitializedAsync.
            currentPayText = payAmount > member.SmallChangeAmount ? OrderBusiness.ToRound(member.SmallChangeAmount, 2).ToString() : OrderBusiness.ToRound(payAmount, 2).ToString();
        }
    }
}
