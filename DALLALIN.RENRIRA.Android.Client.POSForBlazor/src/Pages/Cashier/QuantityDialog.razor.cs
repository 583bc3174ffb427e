/*
 * Dialog for editing a sale line's quantity. The quantity is kept as a string and can be stepped
 * up or down by one. On accept it must be above zero, and it is then passed as a decimal to the
 * caller's accept callback before the dialog closes. Cancel runs the caller's cancel callback and
 * then closes. The Enter key follows the same accept path.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

public partial class QuantityDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Set to true only in OnInitializedAsync, for a non-weighed item when the decimal-quantity
    /// setting is missing or "1".
    /// </summary>
    private bool disable = false;
    /// <summary>
    /// 要销售的数量
    /// </summary>
    [Parameter]
    public string Quantity { get; set; } = string.Empty;

    /// <summary>
    /// 称重标识
    /// </summary>
    [Parameter]
    public int WeightFlag { get; set; } = 1;

    /// <summary>
    /// 确认按钮回调
    /// </summary>
    [Parameter]
    public EventCallback<decimal> OnAcceptClick { get; set; }

    /// <summary>
    /// 取消按钮回调
    /// </summary>
    [Parameter]
    public EventCallback OnCancelClick { get; set; }

    /// <summary>
    /// 减少
    /// </summary>
    /// <returns></returns>
    private Task Subtract()
    {
        // Steps down only when the value is at least one, so the buttons never push it below zero:
        // "2.5" becomes "1.5", while "0.5" stays as it is.
        if (!string.IsNullOrWhiteSpace(Quantity) && Quantity.ToDecimal() >= CommonConsts.DECIMAL_ONE)
        {
            Quantity = (Quantity.ToDecimal() - CommonConsts.DECIMAL_ONE).ToStr();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// 增加
    /// </summary>
    /// <returns></returns>
    private Task Increase()
    {
        // An empty or whitespace quantity stays as it is rather than starting from zero.
        if (!string.IsNullOrWhiteSpace(Quantity))
        {
            Quantity = (Quantity.ToDecimal() + CommonConsts.DECIMAL_ONE).ToStr();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// 确定
    /// </summary>
    public async Task OnAccept()
    {
        // If validation fails, a message is shown and the dialog stays open without firing the
        // callback.
        if (await ValidateInputValue())
        {
            // The caller is notified before Close, so it receives the value while the dialog is
            // still open.
            await OnAcceptClick.InvokeAsync(TryConvertUtil.ToDecimal(Quantity, 3));
            await Close();
        }
    }

    /// <summary>
    /// 取消
    /// </summary>
    /// <returns></returns>
    private async Task OnCancel()
    {
        await OnCancelClick.InvokeAsync();
        await Close();
    }

    /// <summary>
    /// 验证输入值
    /// </summary>
    private async Task<bool> ValidateInputValue()
    {
        // Zero and negative quantities are refused: "0" or "-1" fails, "0.5" passes.
        if (TryConvertUtil.ToDecimal(Quantity, CommonConsts.DECIMAL_ZERO) <= CommonConsts.DECIMAL_ZERO)
        {
            await AlertDialog.ShowInfoMessage("不允许销售数量为零...");
            return false;
        }
        return true;
    }

    #region 快捷键

    /// <summary>
    /// 是否启用快捷键
    /// </summary>
    protected override bool EnabledShortcutKey => true;

    /// <summary>
    /// 注册快捷键
    /// </summary>
    protected override void RegisterShortcutKey()
    {
        AddShortcutKey(new()
        {
            {
                BusinessConsts.CLOSE_KEY,
                async () =>
                {
                    // The close key closes the dialog straight away without running OnCancelClick,
                    // unlike OnCancel.
                    await InvokeAsync(async () => await Close());
                }
            }
        });
        AddEnterKey(async () =>
        {
            // InvokeAsync runs the accept on the component's dispatcher, and StateHasChanged then
            // asks for a re-render.
            await InvokeAsync(async () =>
            {
                await OnAccept();
                StateHasChanged();
            });
        });
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // WeightFlag 0 marks a non-weighed item, and the default of 1 skips this setting lookup.
        if (WeightFlag == 0)
        {
            var treatment = BusinessDataCache.Cache.GetLineSalesSetting("order_nonweighing_product_cannot_decimal_quantity");
            if (string.IsNullOrEmpty(treatment) || treatment.Equals("1"))
            {
                disable = true;
            }
        }
        await base.OnInitializedAsync();
    }


    #endregion
}
