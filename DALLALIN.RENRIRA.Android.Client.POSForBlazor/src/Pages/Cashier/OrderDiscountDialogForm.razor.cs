/*
 * Shows a dialog where the cashier enters a whole-order discount percentage and picks a reason,
 * checks it against the order and the sales settings, and reports the outcome to the parent
 * through OnAcceptClick. The markup is built by hand: a read-only input, a key-input component and
 * a numeric keyboard all feed discountValue, and a reason list feeds selectedReason. The confirm
 * button and Enter both run OnAccept, which calls BeforeAccept and then ValidateInputValue. Only
 * when these pass does it send the value and reason with Confirm and close. The restore-price
 * button and its shortcut send a zero tuple with Cancel instead.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

public class OrderDiscountDialogForm : BaseDialog<DialogResult>
{
    /// <summary>
    /// A value-less attribute added to every element so that the component's scoped CSS rules match
    /// the hand-built markup.
    /// </summary>
    private const string CssScope = "b-fsfy232u5s";

    [Parameter]
    public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

    [Parameter]
    public AuthVModel auth { get; set; }

    [Parameter]
    public OrderObject orderObject { get; set; }


    /// <summary>
    /// Loaded once in OnInitializedAsync and handed to ReasonControl as its data source.
    /// </summary>
    private List<BaseParameter> resonDataSource = new List<BaseParameter>();

    protected override async Task OnInitializedAsync()
    {
        resonDataSource = BaseParameterUtils.GetDetailReason("bargainDiscountReason");
        // Preselects the first reason. This stays null if the lookup returns null or an empty
        // list, and OnAccept then sends an empty reason.
        selectedReason = resonDataSource?.FirstOrDefault();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Raw percentage text; per the placeholder, "80" means the customer pays 80% of the amount.
    /// </summary>
    private string discountValue = "";

    /// <summary>
    /// Handler for the numeric keyboard. It replaces the whole string with what the keyboard sends.
    /// </summary>
    public Task ValueChanged(string value)
    {
        discountValue = value;
        return Task.CompletedTask;
    }

    #region 界面

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diffing can match frames between renders.
    /// They must stay constant and increasing within one builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "dialog-main m-row-height-full");
        builder.AddAttribute(5, CssScope);
        builder.OpenComponent<Row>(6);
        builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.One);
        // BuildMainContent runs as a separate RenderFragment, which is why its sequence numbers
        // restart at 0 without clashing with these.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildMainContent);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "m-dialog-footer");
        builder.AddAttribute(11, CssScope);
        BuildFooter(builder);
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// 折扣输入区与折扣原因区
    /// </summary>
    private void BuildMainContent(RenderTreeBuilder builder)
    {
        //左侧：折扣输入与数字键盘
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-main-left");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "input-wrap");
        builder.AddAttribute(5, CssScope);

        builder.OpenComponent<BootstrapInput<string>>(6);
        builder.AddAttribute(7, "Class", "m-bargain-input");
        // The input is read-only, so its text changes only through the key-input component and the
        // keyboard writing discountValue.
        builder.AddAttribute(8, "Readonly", true);
        builder.AddAttribute(9, "PlaceHolder", "请输入折扣,80表示打八折");
        builder.AddAttribute(10, "IsSelectAllTextOnFocus", true);
        builder.AddAttribute(11, "IsAutoFocus", true);
        builder.AddAttribute(12, "Min", "0");
        builder.AddAttribute(13, "Value", discountValue);
        builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, v => discountValue = v));
        // ValueChanged and ValueExpression together give the input a two-way binding on
        // discountValue.
        builder.AddAttribute(15, "ValueExpression", (Expression<Func<string>>)(() => discountValue));
        // The reference is kept so ValidateInputValue can focus the input and select its text.
        builder.AddComponentReferenceCapture(16, r => discountInput = (BootstrapInput<string>)r);
        builder.CloseComponent();

        builder.OpenComponent<KeyInputComp>(17);
        builder.AddAttribute(18, "Value", discountValue);
        builder.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<string>(this, v => discountValue = v));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "keyboard-wrap");
        builder.AddAttribute(22, CssScope);
        builder.OpenComponent<FloatNoKeyboardComp>(23);
        // The keyboard gets no Value, only a callback, so it cannot read the current text.
        builder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        //右侧：折扣原因与提示
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "dialog-main-right");
        builder.AddAttribute(27, CssScope);
        builder.AddMarkupContent(28, $"<div class=\"reason-title\" {CssScope}>折扣原因</div>");

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "reason-contain");
        builder.AddAttribute(31, CssScope);
        builder.OpenComponent<ReasonControl>(32);
        builder.AddAttribute(33, "DataSource", resonDataSource);
        builder.AddAttribute(34, "Selected", selectedReason);
        builder.AddAttribute(35, "SelectedChanged", EventCallback.Factory.Create<BaseParameter>(this, v => selectedReason = v));
        // The reference is needed by the Tab shortcut to hand key handling to the reason list.
        builder.AddComponentReferenceCapture(36, r => reason = (ReasonControl)r);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "m-tips");
        builder.AddAttribute(39, CssScope);
        builder.AddMarkupContent(40, $"<i class=\"fa-solid fa-circle-exclamation\" {CssScope}></i>");
        builder.OpenElement(41, "span");
        builder.AddAttribute(42, CssScope);
        builder.AddMarkupContent(43, "提示：按Enter确定,");
        // The key names come from the same BusinessConsts values that RegisterShortcutKey binds,
        // so the hint stays in step with the real keys.
        builder.AddContent(44, BusinessConsts.CLOSE_KEY);
        builder.AddMarkupContent(45, "键关闭窗口,");
        builder.AddContent(46, BusinessConsts.TAB_KEY);
        builder.AddMarkupContent(47, "键选择议价原因");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// 底部按钮
    /// </summary>
    private void BuildFooter(RenderTreeBuilder builder)
    {
        // BuildFooter writes into the root builder right after sequence 11, so its numbers start
        // at 100 to keep increasing without colliding.
        builder.OpenComponent<Button>(100);
        builder.AddAttribute(101, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAccept));
        builder.AddAttribute(102, "class", "btn-confirm");
        builder.AddAttribute(103, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(0, "确认(Enter)")));
        builder.CloseComponent();

        builder.OpenComponent<Button>(104);
        builder.AddAttribute(105, "Color", Color.Secondary);
        // Labelled as restoring the original price, this button runs OnCancel rather than just
        // closing.
        builder.AddAttribute(106, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(107, "ChildContent", (RenderFragment)(b =>
        {
            b.AddMarkupContent(0, "恢复原价(");
            b.AddContent(1, BusinessConsts.RESTORY_KEY);
            b.AddContent(2, ")");
        }));
        builder.CloseComponent();
    }

    #endregion


    /// <summary>
    /// 开启快捷键
    /// </summary>
    protected override bool EnabledShortcutKey => true;

    /// <summary>
    /// 注册快捷键
    /// </summary>
    protected override void RegisterShortcutKey()
    {
        // Each handler goes through InvokeAsync so it runs on the renderer's synchronization
        // context.
        AddShortcutKey(new Dictionary<string, Func<Task>>
        {
            //恢复原价
            [BusinessConsts.RESTORY_KEY] = () => InvokeAsync(async () => await OnCancel()),
            //关闭窗口
            [BusinessConsts.CLOSE_KEY] = () => InvokeAsync(async () => await Close(DialogResult.No)),
            //聚焦折扣原因
            [BusinessConsts.TAB_KEY] = () => InvokeAsync(async () =>
            {
                // Passes shortcut handling to ReasonControl. The reference is null until the list
                // has rendered once.
                await reason.RegisterShortcutKey();
                await InvokeAsync(StateHasChanged);
            })
        });


        //回车确认
        AddEnterKey(async () =>
        {
            // Enter follows the same path as the confirm button.
            await OnAccept();
            //刷新界面
            await InvokeAsync(StateHasChanged);
        });
    }

    #region 交互事件方法

    /// <summary>
    /// Whole-order discount type, used both to create the promotion and to find its entries on
    /// items.
    /// </summary>
    private PromotionType _source = PromotionType.整单折扣;
    private BaseParameter selectedReason;


    BootstrapInput<string> discountInput;

    ReasonControl reason;

    /// <summary>
    /// Runs the checks and, if they pass, notifies the parent and closes. It can also be re-entered
    /// from the authorization callback in BeforeAccept.
    /// </summary>
    public async Task OnAccept()
    {
        if (!await BeforeAccept())
        {
            return;
        }

        // This local shadows the ReasonControl field of the same name.
        string reason = selectedReason == null ? string.Empty : selectedReason.Name;

        // The parent receives the percentage, for example 80, not the 0.80 rate stored on the
        // promotion.
        var dicountVal = TryConvertUtil.ToDecimal(discountValue, decimal.Zero);
        await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Confirm, "", new Tuple<decimal, string>(dicountVal, reason)));

        // The dialog closes with DialogResult.No even on confirm, so the parent learns the outcome
        // from the TransparentAction.
        await Close(DialogResult.No);
    }

    /// <summary>
    /// 操作校验
    /// </summary>
    /// <returns></returns>
    private async Task<bool> BeforeAccept()
    {
        if (await ValidateInputValue()is false)
        {
            return false;
        }

        if (orderObject is null)
        {
            await AlertDialog.ShowErrorMessage("折扣当前不可用");
            return false;
        }

        var discount = TryConvertUtil.ToDecimal(discountValue, decimal.Zero);
        // Both ends are excluded. "0", "100", and text that falls back to decimal.Zero are
        // rejected, while "85.5" passes.
        if (discount <= 0 || discount >= 100)
        {
            await AlertDialog.ShowErrorMessage("折扣非法");
            return false;
        }


        // A missing setting counts as "0"; only "1" turns on the minimum-price check below.
        var noticeSetting =
            BusinessDataCache.Cache.GetLineSalesSetting("notice_salePrice_lt_minPrice") ?? "0";

        var newpromotion = PromotionBusiness.NewPromotion(orderObject, _source);

        newpromotion.OnlineFlag = 0;
        newpromotion.Reason = "店铺活动-整单折扣";
        newpromotion.Amount = orderObject.Amount;
        newpromotion.DiscountRate = OrderUtils.ToRound((discount / 100), 2);
        newpromotion.DiscountAmount = OrderUtils.ToRound(orderObject.Amount * newpromotion.DiscountRate, 2);
        newpromotion.Enabled = false;
        PromotionBusiness.Calculate(orderObject, newpromotion);

        // Looks only at each item's whole-order discount entry and compares its bargain price with
        // the item's minimum price. The first item below its minimum ends the check.
        foreach (var a in orderObject.Items)
        {
            decimal bargainprice = 0;
            if (a.Promotions is not null && a.Promotions.Any())
            {
                var p = a.Promotions.FirstOrDefault(x => x.PromotionType == PromotionType.整单折扣);
                if (p is not null)
                {
                    bargainprice = OrderUtils.ToRound(p.BargainPrice, 2);
                    //销售低于商品设置最低售价
                    if (bargainprice < a.MinPrice && noticeSetting == "1")
                    {
                        // Removes whole-order discount entries from the order and from every item
                        // before reporting, so a rejected attempt leaves none behind.
                        orderObject.Promotions.RemoveAll(x => x.PromotionType == PromotionType.整单折扣);
                        orderObject.Items.ForEach(x =>
                        {
                            x.Promotions?.RemoveAll(y => y.PromotionType == PromotionType.整单折扣);
                        });
                        await AlertDialog.ShowErrorMessage(
                            $"商品{a.ProductName}整单折扣后的售价金额为{bargainprice}\r\n商品最低售价<{a.MinPrice}>");
                        return false;
                    }
                }
            }
        }

        List<OrderItem> orderItemsList = new List<OrderItem>();
        var discountType =
            BusinessDataCache.Cache.GetLineSalesSetting("allow_order_discount_for_promotioned_product");
        // Only when the setting is exactly "0" are items carrying an online promotion collected.
        // Otherwise the list stays empty.
        if (!string.IsNullOrEmpty(discountType) && discountType.Equals("0"))
        {
            foreach (var a in orderObject.Items)
            {
                if (a.Promotions is not null && a.Promotions.Exists(x => x.PromotionType == PromotionType.线上促销))
                {
                    orderItemsList.Add(a);
                }
            }
        }

        // Rejects the discount when every item is a promoted one. An order with no items also
        // fails here, because 0 equals 0.
        if (orderItemsList.Count == orderObject.Items.Count)
        {
            await AlertDialog.ShowErrorMessage("当前订单中全为促销商品,不允许做整单折扣");
            return false;
        }

        // A discount below the operator's allowed rate needs authorization. The callback stores
        // the authorizing user's auth and re-runs OnAccept, so this attempt returns false. With
        // auth null the check is skipped.
        if (auth != null && discount < auth.DiscountRate)
        {
            string per = PermissionUtils.GetModulePermission(ModuleKeyCode.议价);
            await CheckAuthz(ModuleKeyCode.议价, per, discount, 0, async v =>
            {
                auth = v;
                await OnAccept();
            });
            return false;
        }

        return true;
    }


    /// <summary>
    /// 表单校验
    /// </summary>
    /// <returns></returns>
    private async Task<bool> ValidateInputValue()
    {
        // On empty input the read-only field is focused and its text selected, so the next
        // keyboard entry replaces it.
        if (string.IsNullOrEmpty(discountValue))
        {
            await AlertDialog.ShowErrorMessage("请输入折扣值...");
            await discountInput.FocusAsync();
            await discountInput.SelectAllTextAsync();
            return false;
        }

        return true;
    }

    private async Task OnCancel()
    {
        // A zero discount with an empty reason, sent with Cancel to ask the parent to restore the
        // original price.
        Tuple<decimal, string> selcted = new Tuple<decimal, string>(0, "");
        await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Cancel, "", selcted));
        await Close(DialogResult.No);
    }

    #endregion

}
