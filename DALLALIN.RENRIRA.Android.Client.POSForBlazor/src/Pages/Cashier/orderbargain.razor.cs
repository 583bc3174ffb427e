/*
 * Shows a bargain dialog where the cashier types a target amount for the whole order and picks a
 * reason, then reports the result to the parent through OnAcceptClick. The text box, KeyInputComp
 * and the floating number keyboard all write the same bargainValue string, and ReasonControl
 * writes selectedReason. Accepting, by button or Enter, runs BeforeBargain, which tries the amount
 * against orderObject, line sales settings and the cashier's discount rate before OnAccept raises
 * BargainOK. The restore key or button raises BargainCancel instead, and the close key only
 * closes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 议价窗口
    /// </summary>
    public class OrderBargainDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Receives BargainOK with a Tuple of (signed amount, reason name) from OnAccept, or
        /// BargainCancel with (0, "") from OnCancel.
        /// </summary>
        [Parameter] public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// Order being bargained; BeforeBargain runs PromotionBusiness.Calculate on it and may
        /// remove 单品议价 promotions from it and its items, so the parent sees those changes even when
        /// validation fails.
        /// </summary>
        [Parameter] public OrderObject orderObject { get; set; }

        /// <summary>
        /// Its DiscountRate is the lowest sale percentage accepted without CheckAuthz; the
        /// CheckAuthz callback replaces it with the auth it returns.
        /// </summary>
        [Parameter] public AuthVModel auth { get; set; }

        /// <summary>
        /// Filled in OnInitializedAsync from the "bargainDiscountReason" entries and handed to
        /// ReasonControl.
        /// </summary>
        List<BaseParameter> resonDataSource = new List<BaseParameter>();

        /// <summary>
        /// Starts as the first reason, or null when the list is empty or null; a null reason is
        /// sent as an empty name.
        /// </summary>
        BaseParameter selectedReason;
        /// <summary>
        /// Raw text of the target amount, parsed with ToDecimal only when accepting, so any typed
        /// text is kept until then.
        /// </summary>
        string bargainValue = "";
        private PromotionType _source = PromotionType.单品议价;

        /// <summary>
        /// Left column holds the amount inputs and keyboard; the right column holds the reason list
        /// and the key tips; the footer holds the confirm and restore buttons.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, "b-9ca9xjugpi");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main m-row-height-full");
            builder.AddAttribute(5, "b-9ca9xjugpi");
            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.One);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(9, "div");
                content.AddAttribute(10, "class", "dialog-main-left");
                content.AddAttribute(11, "b-9ca9xjugpi");
                content.OpenElement(12, "div");
                content.AddAttribute(13, "class", "input-wrap");
                content.AddAttribute(14, "b-9ca9xjugpi");
                // Both this input and KeyInputComp below push changes into bargainValue, so
                // whichever is edited last wins.
                content.OpenComponent<BootstrapInput<string>>(15);
                content.AddAttribute(16, "class", "m-bargain-input");
                content.AddAttribute(17, "IsAutoFocus", true);
                content.AddAttribute(18, "PlaceHolder", "请输入议价金额");
                content.AddAttribute(19, "IsSelectAllTextOnFocus", true);
                content.AddAttribute(20, "IsSelectAllTextOnEnter", true);
                content.AddAttribute(21, "min", "0");
                content.AddAttribute(22, "Value", bargainValue);
                content.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bargainValue = value));
                content.AddAttribute(24, "ValueExpression", (Expression<Func<string>>)(() => bargainValue));
                content.CloseComponent();
                content.AddMarkupContent(25, "\r\n                    ");
                content.OpenComponent<KeyInputComp>(26);
                content.AddAttribute(27, "Value", bargainValue);
                content.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bargainValue = value));
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(29, "\r\n                ");
                content.OpenElement(30, "div");
                content.AddAttribute(31, "class", "keyboard-wrap");
                content.AddAttribute(32, "b-9ca9xjugpi");
                // The keyboard has no Value binding; it only pushes text through the ValueChanged
                // method.
                content.OpenComponent<FloatNoKeyboardComp>(33);
                content.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(35, "\r\n            ");
                content.OpenElement(36, "div");
                content.AddAttribute(37, "class", "dialog-main-right");
                content.AddAttribute(38, "b-9ca9xjugpi");
                content.AddMarkupContent(39, "<div class=\"reason-title\" b-9ca9xjugpi>议价原因</div>\r\n                ");
                content.OpenElement(40, "div");
                content.AddAttribute(41, "class", "reason-contain");
                content.AddAttribute(42, "b-9ca9xjugpi");
                content.OpenComponent<ReasonControl>(43);
                content.AddAttribute(44, "DataSource", resonDataSource);
                content.AddAttribute(45, "Selected", selectedReason);
                content.AddAttribute(46, "SelectedChanged", EventCallback.Factory.Create<BaseParameter>(this, value => selectedReason = value));
                // The captured control is what the TAB shortcut calls; the field stays null until
                // this component has rendered.
                content.AddComponentReferenceCapture(47, value => reason = (ReasonControl)value);
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(48, "\r\n                ");
                content.OpenElement(49, "div");
                content.AddAttribute(50, "class", "m-tips");
                content.AddAttribute(51, "b-9ca9xjugpi");
                content.AddMarkupContent(52, "<i class=\"fa-solid fa-circle-exclamation\" b-9ca9xjugpi></i>\r\n                    ");
                content.OpenElement(53, "span");
                content.AddAttribute(54, "b-9ca9xjugpi");
                content.AddMarkupContent(55, "提示：按Enter确定,");
                content.AddContent(56, BusinessConsts.CLOSE_KEY);
                content.AddMarkupContent(57, "键关闭窗口,");
                content.AddContent(58, BusinessConsts.TAB_KEY);
                content.AddMarkupContent(59, "键选择议价原因");
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(60, "\r\n    ");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "m-dialog-footer");
            builder.AddAttribute(63, "b-9ca9xjugpi");
            builder.OpenComponent<Button>(64);
            // Confirm runs the same OnAccept path as the Enter key.
            builder.AddAttribute(65, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAccept));
            builder.AddAttribute(66, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(67, "确认(Enter)");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(68, "\r\n        ");
            builder.OpenComponent<Button>(69);
            builder.AddAttribute(70, "Color", Color.Secondary);
            // Restore original price does not just close: OnCancel first raises BargainCancel so
            // the parent can undo the bargain.
            builder.AddAttribute(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
            builder.AddAttribute(72, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(73, "恢复原价(");
                content.AddContent(74, BusinessConsts.RESTORY_KEY);
                content.AddContent(75, ")");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Loaded before the first render so ReasonControl can show the default selection right
            // away.
            resonDataSource = BaseParameterUtils.GetDetailReason("bargainDiscountReason");

            selectedReason = resonDataSource?.FirstOrDefault();

            await base.OnInitializedAsync();
        }

        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// Each handler goes through InvokeAsync so it runs on the component's dispatcher; the
        /// close key closes without raising any event, and TAB passes control to the reason list's
        /// own shortcuts.
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(new Dictionary<string, Func<Task>>(){
                {BusinessConsts.RESTORY_KEY, () => InvokeAsync(async()  =>{
                    await OnCancel();
                }) },
                {BusinessConsts.CLOSE_KEY, () => InvokeAsync(async()=>{
                    await Close(DialogResult.Close);
                }) },
                {BusinessConsts.TAB_KEY, () => InvokeAsync(async()=>{
                    await reason.RegisterShortcutKey();
                }) }
            });
            // After OnAccept the dialog re-renders, which matters when validation fails and the
            // dialog stays open.
            AddEnterKey(async () =>
            {
                await OnAccept();
                await InvokeAsync(StateHasChanged);
            });
        }

        ReasonControl reason;

        /// <summary>
        /// Callback for the floating keyboard; it replaces the whole text rather than appending.
        /// </summary>
        public Task ValueChanged(string value)
        {
            this.bargainValue = value;
            return Task.CompletedTask;
        }

        /// <summary>
        /// BeforeBargain may show an error, or hand off to CheckAuthz, which calls OnAccept again
        /// once authorized, so returning here leaves the dialog open.
        /// </summary>
        public async Task OnAccept()
        {
            if (!await BeforeBargain()) return;

            decimal amount = bargainValue.ToDecimal();
            // On a return (退货) the amount is sent negative; typing 80 sends -80.
            if (orderObject.CashierAction == CashierAction.退货)
            {
                amount *= -1;
            }

            var reasonName = selectedReason != null ? selectedReason.Name : string.Empty;

            // The parent unpacks this tuple as (amount, reason name).
            var tuple = new System.Tuple<decimal, string>(amount, reasonName);

            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.BargainOK, "", tuple));

            await Close(DialogResult.Close);
        }

        /// <summary>
        /// 校验可行性
        /// </summary>
        /// <returns></returns>
        private async Task<bool> BeforeBargain()
        {
            if (!await ValidateInputValue()) return false;

            // Checked after the amount check, so an empty amount is reported before a missing
            // order.
            if (orderObject == null)
            {
                await AlertDialog.ShowErrorMessage("议价当前不可用");
                return false;
            }

            decimal bargainAmount = bargainValue.ToDecimal(0);

            if (bargainAmount < 0)
            {
                await AlertDialog.ShowErrorMessage("议价非法");
                return false;
            }

            decimal disAmount = 0;

            // Trial promotion for the target: with Amount 200 and target 150, DiscountRate is 0.75
            // (a fraction rounded to 2 places) and DiscountAmount is 50; an order Amount of 0
            // gives DiscountRate 100.
            var bargain = PromotionBusiness.NewPromotion(orderObject, PromotionType.单品议价);
            bargain.OnlineFlag = 0; bargain.BargainPrice = bargainAmount; bargain.Reason = "店铺活动-整单议价"; bargain.Enabled = false;
            if (orderObject.Amount == 0)
                bargain.DiscountRate = 100;
            else
                bargain.DiscountRate = (bargainAmount / orderObject.Amount).ToRound(2);
            bargain.DiscountAmount = (orderObject.Amount - bargainAmount).ToRound(2);
            bargain.Enabled = false;

            // Applies the trial promotion to orderObject; the loop below reads the per-item 单品议价
            // promotions present after this call.
            PromotionBusiness.Calculate(orderObject, bargain);

            foreach (var item in orderObject.Items)
            {
                // Items with a member level discount (会员等级优惠) add their DiscountAmount to
                // disAmount and skip the minimum price check.
                if (item.Promotions.Exists(x => x.PromotionType == PromotionType.会员等级优惠))
                {
                    disAmount += item.DiscountAmount;
                    continue;
                }

                // The check is on only when the setting is "1" (case ignored); a missing setting
                // counts as "0".
                bool orderSalePriceLessThanMinPrice = string.Equals(BusinessDataCache.Cache.GetLineSalesSetting("notice_salePrice_lt_minPrice") ?? "0", "1", StringComparison.OrdinalIgnoreCase);

                var reasonName = selectedReason != null ? selectedReason.Name : string.Empty;

                decimal barainValue = 0;
                if (item.Promotions != null && item.Promotions.Any())
                {
                    var bgitem = item.Promotions.FirstOrDefault(x => x.PromotionType == PromotionType.单品议价);

                    if (bgitem != null)
                    {
                        barainValue = bgitem.BargainPrice.ToRound(2);

                        // Only on a sale: if an item's bargained price falls below its MinPrice,
                        // every 单品议价 promotion is stripped from the order and all items before the
                        // error is shown.
                        if (barainValue < item.MinPrice && orderSalePriceLessThanMinPrice && orderObject.CashierAction == CashierAction.Sale)
                        {
                            orderObject.Promotions.RemoveAll(x => x.PromotionType == PromotionType.单品议价);
                            orderObject.Items.ForEach(x => x.Promotions.RemoveAll(y => y.PromotionType == PromotionType.单品议价));
                            var message = $"商品{item.ProductName}整单议价后的售价金额为{barainValue}\r\n商品最低售价<{item.MinPrice}>";

                            await AlertDialog.ShowErrorMessage(message);
                            return false;
                        }
                    }
                }
            }

            // Gives the target the same sign that OnAccept will send, before comparing it with the
            // order amounts.
            if (orderObject.CashierAction == CashierAction.退货)
            {
                bargainAmount *= -1;
            }

            // Example: Amount 200 and member discounts of 20 make a target of 180 invalid.
            if (bargainAmount == orderObject.Amount - disAmount)
            {
                await AlertDialog.ShowErrorMessage("议价金额不能等于销售金额");
                return false;
            }

            var sale_order_discount_allow_discount2 = BusinessDataCache.Cache.GetLineSalesSetting("allow_order_bargin_for_banbargin_product");

            // Example: if items with ForeBargain 0 total 120, a target of 100 is refused and the
            // message shows 120 rounded.
            if (sale_order_discount_allow_discount2 == "0")
            {
                // 除了不可议价的商品其余允许总的议价金额
                decimal totalAllowbargainAmount = orderObject.Items.Where(x => x.ForeBargain == 0).Sum(x => x.TotalAmount);

                if (bargainAmount < totalAllowbargainAmount)
                {
                    await AlertDialog.ShowErrorMessage("失败！最低议价金额为：" + OrderUtils.ToRound(totalAllowbargainAmount).ToString());
                    return false;
                }
            }

            var sale_order_discount_allow_discount = BusinessDataCache.Cache.GetLineSalesSetting("allow_order_discount_for_promotioned_product");

            // With the setting "0", a single item carrying an online promotion (线上促销) blocks the
            // whole bargain.
            if (!string.IsNullOrEmpty(sale_order_discount_allow_discount) && sale_order_discount_allow_discount.Equals("0"))
            {
                foreach (var item in orderObject.Items)
                {
                    if (item.Promotions.Exists(x => x.PromotionType == PromotionType.线上促销))
                    {
                        await AlertDialog.ShowErrorMessage($"当前订单中包含促销商品,不允许做整单议价");
                        return false;
                    }
                }
            }

            // Target as a percentage of the order: Amount 200 and target 150 give 75; Amount 0
            // gives 100.
            decimal cursalePrice;
            if (orderObject.Amount == 0)
            {
                cursalePrice = 100;
            }
            else
            {
                cursalePrice = OrderUtils.ToRound(bargainAmount / orderObject.Amount * 100);
            }

            // Example: with auth.DiscountRate 80, a 75 percent target needs CheckAuthz; a result
            // of 0 skips it.
            if (cursalePrice < auth.DiscountRate && cursalePrice != 0)
            {
                // On success the callback stores the new auth, strips the trial 单品议价 promotions,
                // recalculates the order and reruns OnAccept, which passes this check if the new
                // DiscountRate is at or below the percentage.
                await CheckAuthz(ModuleKeyCode.Cashier_OrderSpecialDiscount,
                         PermissionUtils.GetModulePermission(ModuleKeyCode.Cashier_OrderSpecialDiscount), cursalePrice, 0, async auth =>
                         {
                             this.auth = auth;
                             orderObject.Promotions.RemoveAll(x => x.PromotionType == PromotionType.单品议价);
                             orderObject.Items.ForEach(x => x.Promotions.RemoveAll(y => y.PromotionType == PromotionType.单品议价));
                             OrderBusiness.Calculate(orderObject);
                             await OnAccept();
                         });
                // Returns false so the current OnAccept stops; the accepted result comes only from
                // the rerun inside the callback.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 校验输入价格
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ValidateInputValue()
        {
            // Any value that ToDecimal(0) reads as zero is refused before the order is looked at.
            if (bargainValue.ToDecimal(0) == 0)
            {
                await AlertDialog.ShowErrorMessage("请输入议价金额...");
                return false;
            }
            return true;
        }

        private async Task OnCancel()
        {
            // Zero and an empty reason mark a cancel; the parent tells it apart from a result by
            // BargainCancel.
            var tuple = new System.Tuple<decimal, string>(0, "");
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.BargainCancel, "", tuple));

            await Close(DialogResult.Close);
        }
    }
}
