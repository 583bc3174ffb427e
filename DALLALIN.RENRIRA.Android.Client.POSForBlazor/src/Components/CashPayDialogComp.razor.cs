/*
 * Shows a cash-payment dialog in which the cashier enters the amount received, either in a number
 * box or on a keypad, while the amount due, the amount received and the change are shown together.
 * Both inputs edit the one nullable ActualAmount. Each of their change handlers recomputes
 * ChangeAmount, which is not updated anywhere else. OnInitializedAsync pre-fills the received
 * amount with PayAmount, so the starting change of 0 is correct. Finishing on the keypad runs the
 * checks, passes the change to OnSuccess, and closes the dialog with Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;

public class CashPayDialogComp : BaseDialog<DialogResult>
{
    /// <summary>
    /// 样式隔离标识
    /// </summary>
    private const string CssScope = "b-yzxmwm8xl9";

    /// <summary>
    /// 付款金额
    /// </summary>
    [Parameter]
    public decimal PayAmount { get; set; }
  
    /// <summary>
    /// 回调事件
    /// </summary>
    [Parameter]
    public Func<decimal, Task> OnSuccess { get; set; }

    /// <summary>
    /// 实际付款金额
    /// </summary>
    string ActaulAmountValue
    {
        get
        {
            // A blank amount gives an empty keypad string instead of "0".
            if (!ActualAmount.HasValue) return string.Empty;

            var value = ActualAmount.Value.ToFixedStr(2);
            // Only strings that have a decimal point have their zeros trimmed, so 12.50 becomes
            // "12.5" and 12.00 becomes "12." and then "12", while 100 keeps its zeros.
            if (value.Contains("."))
            {
                value = value.TrimEnd('0');
            }
            value = value.TrimEnd('.');

            return value;
        }
        set
        {
            // Clearing the keypad makes the amount null, which OnFinished then rejects as not
            // entered.
            if (value.IsNullOrEmpty())
            {
                ActualAmount = null;
            }
            else
            {
                // Keypad text is parsed and passed through ToFixed(2) before it is stored.
                ActualAmount = value.ToDecimal().ToFixed(2);
            }
        }
    }

    /// <summary>
    /// 实际付款金额
    /// </summary>
    decimal? ActualAmount { get; set; }
    /// <summary>
    /// 找零金额
    /// </summary>
    decimal ChangeAmount { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        ActualAmount = PayAmount;
    }

    void OnActualAmountChanged()
    {
        // A null amount counts as 0, so a blank entry against 30 due gives a change of -30.
        ChangeAmount = ActualAmount.GetValueOrDefault() - PayAmount;
    }

    async Task OnFinished()
    {
        await Invoke(async () =>
        {
            // The checks run in order, and the first one that holds stops the handler before
            // OnSuccess and Close. For example, with 30 due, 25 received fails the third check and
            // 150 received fails the change limit.
            ThrowMsgExIF(!ActualAmount.HasValue, "请输入付款金额");
            ThrowMsgExIF(ActualAmount.Value <= 0, "付款金额非法，请输入大于零的金额");
            ThrowMsgExIF(ActualAmount.Value < PayAmount, "付款金额应大于等于应收金额");
            // This uses the change last computed by an input handler; it is not recomputed here.
            ThrowMsgExIF(ChangeAmount > 100, "找零金额不能大于100");

            if (OnSuccess != null)
            {
                // The callback receives the change, not the received amount, and is awaited before
                // the dialog closes.
                await OnSuccess(ChangeAmount);
            }

            await Close(DialogResult.Yes);
        });
    }

    /// <summary>
    /// 渲染弹窗内容
    /// </summary>
    /// <param name="builder"></param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");
        // A valueless scope attribute matches the scoped stylesheet's selectors; every element
        // here gets one.
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "dialog-main");
        builder.AddAttribute(5, CssScope);
        builder.OpenComponent<Row>(6);
        // The fragment renders with its own sequence numbers, so BuildMainContent starts again at
        // 0.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildMainContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 金额信息、输入框及键盘
    /// </summary>
    /// <param name="builder"></param>
    void BuildMainContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Card>(0);
        builder.AddAttribute(1, "BodyTemplate", (RenderFragment)BuildAmountInfo);
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "input-wrap");
        builder.AddAttribute(4, CssScope);
        builder.OpenComponent<BootstrapInputNumber<decimal?>>(5);
        // Shows at most two decimal places.
        builder.AddAttribute(6, "FormatString", "#0.##");
        builder.AddAttribute(7, "PlaceHolder", "请输入金额");
        builder.AddAttribute(8, "Value", ActualAmount);
        builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value =>
        {
            ActualAmount = value;
            OnActualAmountChanged();
        }));
        // Tells the input which property it is bound to.
        builder.AddAttribute(10, "ValueExpression", (Expression<Func<decimal?>>)(() => ActualAmount));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "keyboard-wrap");
        builder.AddAttribute(13, CssScope);
        builder.OpenComponent<FloatNoKeyboardFinishedComp>(14);
        // The keypad's finish action is the only path into validation and closing.
        builder.AddAttribute(15, "OnFinished", EventCallback.Factory.Create<string>(this, OnFinished));
        // The keypad shows the trimmed string form of the same amount.
        builder.AddAttribute(16, "Value", ActaulAmountValue);
        builder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
        {
            ActaulAmountValue = value;
            OnActualAmountChanged();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// 应收、实收、找零金额
    /// </summary>
    /// <param name="builder"></param>
    void BuildAmountInfo(RenderTreeBuilder builder)
    {
        BuildInfoRow(builder, "应收金额：", PayAmount);
        // A blank amount is shown as 0.
        BuildInfoRow(builder, "实收金额：", ActualAmount.GetValueOrDefault());
        BuildInfoRow(builder, "找零金额：", ChangeAmount);
    }

    /// <summary>
    /// 单行金额信息
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="label"></param>
    /// <param name="amount"></param>
    static void BuildInfoRow(RenderTreeBuilder builder, string label, decimal amount)
    {
        // The three calls reuse sequence numbers 0 to 8, which is allowed because each call builds
        // a separate sibling block.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "info-row");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "label");
        builder.AddAttribute(4, CssScope);
        builder.AddContent(5, label);
        builder.CloseElement();
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, CssScope);
        builder.AddContent(8, amount);
        builder.CloseElement();
        builder.CloseElement();
    }
}
