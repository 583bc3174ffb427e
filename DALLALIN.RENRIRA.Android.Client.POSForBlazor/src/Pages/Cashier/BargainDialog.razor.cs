/*
 * Shows a cashier dialog for changing one order line, either as a new unit price or as a new line
 * subtotal, along with a reason picked from the bargain discount reason list. The typed amount is
 * kept in bargainValue, which the read-only input, the key-input component and the on-screen
 * number keyboard all write to. A radio list or the n shortcut decides whether that amount is a
 * price or a subtotal. Accepting runs BeforeBargain's checks (non-zero, not negative, minimum
 * price, and discount rate against the operator's authority), then sends the parent a Bargain
 * event with unit price, reason and subtotal, and closes. Restoring instead sends a Restore event
 * so the parent can put the original price back.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BusinessConsts = DALLALIN.RENRIRA.Android.Business.BusinessConsts;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// The parent gets results only through OnAcceptClick; every close path in this class passes
    /// DialogResult.Close.
    /// </summary>
    public class BargainDialog : BaseDialog<DialogResult>
    {
        [Parameter]
        public BargainSource Source { get; set; } = BargainSource.Price;
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }
        /// <summary>
        /// The line being changed; its Quantity, MinPrice, SalePrice and CashierAction drive every
        /// conversion and check, and a null value makes accept stop with an alert.
        /// </summary>
        [Parameter]
        public OrderItem orderItem { get; set; }
        /// <summary>
        /// Operator credentials; DiscountRate is the lowest percentage of SalePrice allowed without
        /// authorization, and it is replaced by the credentials returned from CheckAuthz.
        /// </summary>
        [Parameter]
        public AuthVModel auth { get; set; }
        /// <summary>
        /// Amount text shared by the input, KeyInputComp and the keyboard; it is parsed only on
        /// accept.
        /// </summary>
        private string bargainValue = "";
        private PromotionType _source = PromotionType.Price;
        /// <summary>
        /// Always holds one of the two instances in items, so the reference comparison in the
        /// placeholder and the first/last toggle both work.
        /// </summary>
        private SelectedItem selectedType;
        private List<SelectedItem> items = new List<SelectedItem>();
        private BaseParameter selectedReason;
        private List<BaseParameter> resonDataSource = new List<BaseParameter>();
        /// <summary>
        /// Scope attribute added to each element so the component's scoped styles match.
        /// </summary>
        private const string CssScope = "b-f87b0ls56e";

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
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildMainContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-dialog-footer");
            builder.AddAttribute(11, CssScope);
            builder.OpenComponent<Button>(12);
            // The button and the Enter key share OnAccept, so both run the same validation.
            builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAccept));
            builder.AddAttribute(14, "Text", "确认(Enter)");
            builder.CloseComponent();
            builder.OpenComponent<Button>(15);
            builder.AddAttribute(16, "Text", restoreText);
            builder.AddAttribute(17, "Color", Color.Secondary);
            builder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// A separate RenderFragment, so its sequence numbers start again at 0 without clashing
        /// with BuildRenderTree.
        /// </summary>
        private void BuildMainContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-left");
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<RadioList<SelectedItem>>(3);
            builder.AddAttribute(4, "Class", "m-radio-horizontal m-radio-border-none m-radio-padding-none");
            builder.AddAttribute(5, "Items", (IEnumerable<SelectedItem>)items);
            builder.AddAttribute(6, "Value", selectedType);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<SelectedItem>(this, value => selectedType = value));
            builder.AddAttribute(8, "ValueExpression", (Expression<Func<SelectedItem>>)(() => selectedType));
            builder.CloseComponent();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "input-wrap");
            builder.AddAttribute(11, CssScope);
            builder.OpenComponent<BootstrapInput<string>>(12);
            builder.AddAttribute(13, "Class", "m-bargain-input");
            // Read-only, so the amount can only change through KeyInputComp and the on-screen
            // keyboard.
            builder.AddAttribute(14, "Readonly", true);
            // Compares by reference with the first item: Price shows the unit price prompt, and
            // Subtotal shows the subtotal prompt.
            builder.AddAttribute(15, "PlaceHolder", selectedType == items.FirstOrDefault() ? "请输入商品销售单价" : "请输入商品小计金额");
            builder.AddAttribute(16, "IsSelectAllTextOnFocus", true);
            builder.AddAttribute(17, "IsAutoFocus", true);
            builder.AddAttribute(18, "Min", "0");
            builder.AddAttribute(19, "Value", bargainValue);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bargainValue = value));
            builder.AddAttribute(21, "ValueExpression", (Expression<Func<string>>)(() => bargainValue));
            builder.CloseComponent();
            builder.OpenComponent<KeyInputComp>(22);
            builder.AddAttribute(23, "Value", bargainValue);
            builder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bargainValue = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "keyboard-wrap");
            builder.AddAttribute(27, CssScope);
            builder.OpenComponent<FloatNoKeyboardComp>(28);
            // The keyboard only reports new text; ValueChanged stores it.
            builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "dialog-main-right");
            builder.AddAttribute(32, CssScope);
            builder.AddMarkupContent(33, $"<div class=\"reason-title\" {CssScope}>议价原因</div>");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "reason-contain");
            builder.AddAttribute(36, CssScope);
            builder.OpenComponent<ReasonControl>(37);
            builder.AddAttribute(38, "DataSource", resonDataSource);
            builder.AddAttribute(39, "Selected", selectedReason);
            builder.AddAttribute(40, "SelectedChanged", EventCallback.Factory.Create<BaseParameter>(this, value => selectedReason = value));
            // Keeps the ReasonControl instance for the Tab shortcut, which has nothing to use
            // until the first render.
            builder.AddComponentReferenceCapture(41, value => reason = (ReasonControl)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "m-tips");
            builder.AddAttribute(44, CssScope);
            builder.AddMarkupContent(45, $"<i class=\"fa-solid fa-circle-exclamation\" {CssScope}></i>");
            builder.OpenElement(46, "span");
            builder.AddAttribute(47, CssScope);
            builder.AddMarkupContent(48, "提示：按");
            // Tip text is built from the real shortcut values, so it stays correct if those keys
            // change.
            builder.AddContent(49, spaceKey);
            builder.AddMarkupContent(50, "键切换 \"改价格\" 或 \"改小计\"，再按Enter确定,按");
            builder.AddContent(51, BusinessConsts.CLOSE_KEY);
            builder.AddMarkupContent(52, "键关闭窗口,");
            builder.AddContent(53, BusinessConsts.TAB_KEY);
            builder.AddMarkupContent(54, "键选择议价原因");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The order matters: Price must be first and Subtotal last, because the toggle and the
            // placeholder use FirstOrDefault and LastOrDefault.
            items.Add(new SelectedItem()
            {
                GroupName = "BargainSource",
                Text = BargainSource.Price.ToString(),
                Value = BargainSource.Price.ToString()
            });
            items.Add(new SelectedItem()
            {
                GroupName = "BargainSource",
                Text = BargainSource.Subtotal.ToString(),
                Value = BargainSource.Subtotal.ToString()
            });
            selectedType = items.FirstOrDefault();
            // If no reasons load, selectedReason stays null and OnAccept sends an empty reason.
            resonDataSource = BaseParameterUtils.GetDetailReason("bargainDiscountReason");
            selectedReason = resonDataSource?.FirstOrDefault();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Turns on the base dialog's shortcut handling, which RegisterShortcutKey fills in.
        /// </summary>
        protected override bool EnabledShortcutKey => true;
        /// <summary>
        /// The mode toggle key; the same value is shown in the tip text.
        /// </summary>
        private string spaceKey = "n";
        private string restoreText = $"恢复原价({BusinessConsts.RESTORY_KEY})";
        private ReasonControl reason;

        protected override void RegisterShortcutKey()
        {
            // Each handler goes through InvokeAsync so state changes run on the component's
            // dispatcher.
            AddShortcutKey(new Dictionary<string, Func<Task>>()
            {
                { BusinessConsts.RESTORY_KEY, () => InvokeAsync(async () => await OnCancel()) },
                { BusinessConsts.CLOSE_KEY, () => InvokeAsync(async () => await Close(DialogResult.Close)) },
                { spaceKey, () => InvokeAsync(async () =>
                {
                    // Subtotal switches to the first item (Price), and anything else switches to
                    // the last (Subtotal).
                    selectedType = selectedType.Value == BargainSource.Subtotal.ToString() ? items.FirstOrDefault() : items.LastOrDefault();
                    await InvokeAsync(StateHasChanged);
                })},
                { BusinessConsts.TAB_KEY, () => InvokeAsync(async () =>
                {
                    // Hands keyboard focus to the reason list's own shortcuts.
                    await reason.RegisterShortcutKey();
                    await InvokeAsync(StateHasChanged);
                }) }
            });
            // Enter submits through the same path as the accept button.
            AddEnterKey(async () =>
            {
                await OnAccept();
                await InvokeAsync(StateHasChanged);
            });
        }
        /// <summary>
        /// Returns a Task so it fits the keyboard's ValueChanged callback.
        /// </summary>
        public Task ValueChanged(string value)
        {
            bargainValue = value;
            return Task.CompletedTask;
        }

        public async Task OnAccept()
        {
            // BeforeBargain may have opened an authorization prompt; that prompt re-enters
            // OnAccept by itself, so this call just stops.
            if (!await BeforeBargain())
                return;
            // A null reason becomes an empty string.
            var reason = selectedReason == null ? string.Empty : selectedReason.Name;
            //议价金额
            var originalValue = bargainValue.ToDecimal();
            decimal discountedValue = originalValue;
            // In subtotal mode the entered amount is the subtotal and the unit price is derived
            // from it. In price mode the entered amount is the unit price.
            if(selectedType.Text == BargainSource.Subtotal.ToString())
            {
                discountedValue = OrderUtils.ToRound(originalValue / orderItem.Quantity, 4);
                // If four places do not rebuild the subtotal, five are used. For example, subtotal
                // 1 with quantity 300 gives 0.0033, and 0.0033 × 300 = 0.99 ≠ 1, so 0.00333 is
                // used instead.
                if(DecimalUtils.ToRound(discountedValue * orderItem.Quantity, 2) != originalValue)
                {
                    discountedValue = OrderUtils.ToRound(originalValue / orderItem.Quantity, 5);
                }
                // On a return line, a negative unit price is sent as positive.
                if(orderItem.CashierAction == CashierAction.退货 && discountedValue < 0)
                {
                    discountedValue *= -1;
                }
            }
            else
            {
                // In price mode the unit price stays as entered, and the subtotal becomes price ×
                // quantity (for example 12.5 × 4 = 50).
                originalValue *= orderItem.Quantity;
            }
            // Tuple order is unit price, reason, subtotal; the parent reads it under
            // TransparentAction.Bargain.
            var Data = new Tuple<decimal, string, decimal>(discountedValue, reason, originalValue);
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Bargain, "", Data));
            await Close(DialogResult.Close);
        }

        private async Task<bool> BeforeBargain()
        {
            // The input check runs first, so an empty or zero amount alerts before anything reads
            // orderItem.
            if (!await ValidateInputValue())
                return false;
            if (orderItem == null)
            {
                await AlertDialog.ShowErrorMessage("改价当前不可用");
                return false;
            }
            var value = bargainValue.ToDecimal(0);
            if (value < 0)
            {
                await AlertDialog.ShowErrorMessage("改价非法");
                return false;
            }
            if (value == 0)
            {
                await AlertDialog.ShowErrorMessage($"改价金额必须大于0");
                return false;
            }
            // A missing setting counts as "0", so the minimum price is enforced in price mode only
            // when the setting is exactly "1".
            var noticeSetting = BusinessDataCache.Cache.GetLineSalesSetting("notice_salePrice_lt_minPrice") ?? "0";
            // Here value is still the raw entry, so this check only acts in price mode; subtotal
            // mode is checked below after conversion.
            if (value < orderItem.MinPrice)
            {
                if (selectedType.Text == BargainSource.Price.ToString() && noticeSetting == "1")
                {
                    await AlertDialog.ShowErrorMessage($"售价金额不能小于商品最低售价<{orderItem.MinPrice}>");
                    return false;
                }
            }
            var numbers = orderItem.Quantity;
            if(selectedType.Text== BargainSource.Subtotal.ToString())
            {
                // The subtotal is turned into a unit price for the rate below; on a return line
                // it is flipped back to positive. Only sales lines are checked against MinPrice.
                value = OrderUtils.ToRound(value / numbers, 4);
                if (orderItem.CashierAction == CashierAction.退货 && value < 0)
                {
                    value *= -1;
                }
                if (orderItem.CashierAction == CashierAction.Sales && value < orderItem.MinPrice)
                {
                    // The message shows the subtotal floor (MinPrice × Quantity), while the
                    // comparison above uses the derived unit price.
                    await AlertDialog.ShowErrorMessage($"小计金额不能小于商品最低小计<{orderItem.MinPrice* orderItem.Quantity}>");
                    return false;
                }
            }
            decimal rate;
            if (orderItem.SalePrice != 0)
            {
                // Rate is the new unit price as a percentage of SalePrice. For example, 15 against
                // a sale price of 20 gives 75.
                rate = value / orderItem.SalePrice * 100;
            }
            else
            {
                // With no sale price the rate is maximal, so the authorization check below never
                // triggers.
                rate = decimal.MaxValue;
            }
            // If 75 is below a DiscountRate of 80, the operator needs authorization. The callback
            // stores the authorizing credentials and re-runs OnAccept, which then passes this
            // check when their rate allows it.
            if (rate < auth.DiscountRate)
            {
                await CheckAuthz(ModuleKeyCode.Discount, PermissionUtils.GetModulePermission(ModuleKeyCode.Discount),
                 rate, 0, async (AuthVModel auth) =>
                 {
                     this.auth = auth;
                     await OnAccept();
                 });
                // Returns false so this accept stops; only the authorization callback can complete
                // the bargain.
                return false;
            }
            return true;
        }

        private async Task<bool> ValidateInputValue()
        {
            // Text that does not parse counts as 0 and is rejected like an empty entry.
            if (bargainValue.ToDecimal(0) == 0)
            {
                await AlertDialog.ShowErrorMessage("请输入议价金额...");
                return false;
            }
            return true;
        }

        private async Task OnCancel()
        {
            // Restore carries a two-value tuple of zero and an empty reason, unlike the
            // three-value tuple that Bargain sends.
            var Data = new Tuple<decimal, string>(0, "");
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Restore, "", Data));
            await Close(DialogResult.Close);
        }
    }
}
