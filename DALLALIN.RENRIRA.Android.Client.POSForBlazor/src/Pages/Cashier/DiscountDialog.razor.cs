/*
 * Collects a discount percentage and a reason for one order item in a cashier dialog, then reports
 * the outcome to the parent through OnAcceptClick and closes. The render tree binds a text input,
 * a key-input component and an on-screen keyboard to the shared discountValue string. It also
 * captures the reason picker so the Tab shortcut can reach it. Accepting runs the BeforeAccept
 * checks in order: a nonzero value, an order item, a range strictly between 0 and 100, the minimum
 * price when that setting is on, and finally authorization. The restore button and its shortcut
 * send a Cancel action carrying a zero tuple instead.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 折扣对话框
    /// </summary>
    public class DiscountDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Filled in OnInitializedAsync; it starts as an empty list so a render before loading
        /// still has a data source.
        /// </summary>
        private List<BaseParameter> resonDataSource = new();
        /// <summary>
        /// Defaults to the first loaded reason; when none exists it stays null and OnAccept sends
        /// an empty string in its place.
        /// </summary>
        private BaseParameter? selectedReason;
        /// <summary>
        /// Assigned only by the component reference capture during rendering, so the Tab shortcut
        /// relies on the dialog having rendered first.
        /// </summary>
        private ReasonControl reason;

        /// <summary>
        /// The label embeds the same key constant that RegisterShortcutKey maps to OnCancel, so the
        /// button text shows the working shortcut.
        /// </summary>
        private string restoreText = $"恢复原价({BusinessConsts.RESTORY_KEY})";

        /// <summary>
        /// 确认按钮回调
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// 授权认证
        /// </summary>
        [Parameter]
        public AuthVModel auth { get; set; }

        /// <summary>
        /// 订单项
        /// </summary>
        [Parameter]
        public OrderItem orderItem { get; set; }

        /// <summary>
        /// 界面
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main");
            builder.OpenComponent<Row>(4);
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.One);
            // The inputs and the reason panel are rendered by BuildMainContent as the
            // single-column child content of the Row.
            builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildMainContent);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-dialog-footer");
            builder.OpenComponent<Button>(9);
            // The Accept button and the Enter key both go through OnAccept, so both run the same
            // validation.
            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAccept));
            builder.AddAttribute(11, "Text", "确认(Enter)");
            builder.CloseComponent();
            builder.OpenComponent<Button>(12);
            builder.AddAttribute(13, "Text", restoreText);
            builder.AddAttribute(14, "Color", Color.Secondary);
            // The secondary button is labelled as restore and calls OnCancel, which notifies the
            // parent with a Cancel action before closing.
            builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 主体内容:输入区与折扣原因
        /// </summary>
        /// <param name="builder"></param>
        private void BuildMainContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-left");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "input-wrap");
            // The input and KeyInputComp both write discountValue, so whichever changes it last
            // decides the value later parsed by OnAccept.
            builder.OpenComponent<BootstrapInput<string>>(4);
            builder.AddAttribute(5, "class", "m-bargain-input");
            builder.AddAttribute(6, "IsAutoFocus", true);
            builder.AddAttribute(7, "PlaceHolder", "请输入折扣,80表示打八折");
            builder.AddAttribute(8, "IsSelectAllTextOnFocus", true);
            builder.AddAttribute(9, "IsSelectAllTextOnEnter", true);
            // This is only an HTML attribute on a string input; the real range check happens in
            // BeforeAccept.
            builder.AddAttribute(10, "min", "0");
            builder.AddAttribute(11, "Value", discountValue);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => discountValue = value));
            builder.AddAttribute(13, "ValueExpression", (Expression<Func<string>>)(() => discountValue));
            builder.CloseComponent();
            builder.OpenComponent<KeyInputComp>(14);
            builder.AddAttribute(15, "Value", discountValue);
            builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => discountValue = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "keyboard-wrap");
            builder.OpenComponent<FloatNoKeyboardComp>(19);
            // Keyboard output goes through ValueChanged, which replaces discountValue with the
            // whole string it receives.
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "dialog-main-right");
            builder.AddMarkupContent(23, "<div class=\"reason-title\">折扣原因</div>");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "reason-contain");
            builder.OpenComponent<ReasonControl>(26);
            builder.AddAttribute(27, "DataSource", resonDataSource);
            builder.AddAttribute(28, "Selected", selectedReason);
            builder.AddAttribute(29, "SelectedChanged", EventCallback.Factory.Create<BaseParameter>(this, value => selectedReason = value));
            // Keeps the rendered ReasonControl in the reason field for the Tab shortcut handler.
            builder.AddComponentReferenceCapture(30, value => reason = (ReasonControl)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "m-tips");
            builder.AddMarkupContent(33, "<i class=\"fa-solid fa-circle-exclamation\"></i>");
            builder.OpenElement(34, "span");
            builder.AddMarkupContent(35, "提示：按Enter确定,");
            builder.AddContent(36, BusinessConsts.CLOSE_KEY);
            builder.AddMarkupContent(37, "键关闭窗口,");
            builder.AddContent(38, BusinessConsts.TAB_KEY);
            builder.AddMarkupContent(39, "键选择议价原因");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected async override Task OnInitializedAsync()
        {
            // Loads the reasons stored under the "bargainDiscountReason" parameter key.
            resonDataSource = BaseParameterUtils.GetDetailReason("bargainDiscountReason");
            // The null-conditional leaves selectedReason null if no list comes back.
            selectedReason = resonDataSource?.FirstOrDefault();
            await base.OnInitializedAsync();
        }
        string discountValue = "";

        PromotionType _source = PromotionType.会员等级优惠;

        /// <summary>
        /// 启用快捷键
        /// </summary>
        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// 注册快捷键
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            // Each handler is wrapped in InvokeAsync so it runs on the component's dispatcher even
            // when the key event arrives from outside it.
            AddShortcutKey(new Dictionary<string, Func<Task>>() {
                { BusinessConsts.RESTORY_KEY, async () => await InvokeAsync(async () => { await OnCancel(); }) },
                { BusinessConsts.CLOSE_KEY, async () => await InvokeAsync(async () => { await Close(); }) },
                { BusinessConsts.TAB_KEY, async () => await InvokeAsync(async () => {
                    // Hands keyboard focus to the reason picker; the re-render that follows shows
                    // its new selection.
                    await reason.RegisterShortcutKey();
                    await InvokeAsync(StateHasChanged);
                 }) }
            });
            // Enter runs the full accept path and then re-renders, so an alert or a blocked accept
            // is shown at once.
            AddEnterKey(async () => { await OnAccept(); await InvokeAsync(StateHasChanged); });
        }

        /// <summary>
        /// 折扣值改变事件
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Task ValueChanged(string value)
        {
            discountValue = value;
            return Task.CompletedTask;
        }

        /// <summary>
        /// 确认
        /// </summary>
        /// <returns></returns>
        public async Task OnAccept()
        {
            //验证通过
            if (!await BeforeAccept())
            {
                return;
            }

            // The reason's Name is sent as the second tuple item.
            string resonId = (selectedReason == null ? string.Empty : selectedReason.Name);

            // For example, input "85" becomes 85m; the parse fallback of 0 cannot reach here
            // because ValidateInputValue already rejected zero.
            var result = new Tuple<decimal, string>(TryConvertUtil.ToDecimal(discountValue, decimal.Zero), resonId);
            // The parent gets the result before Close runs, while the dialog is still open.
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Accept, "", result));
            await Close();
        }

        /// <summary>
        /// 确认前,数据验证
        /// </summary>
        /// <returns></returns>
        private async Task<bool> BeforeAccept()
        {
            //公共验证
            if (!await ValidateInputValue())
            {
                return false;
            }

            // Without an order item, the minimum-price check below would have no SalePrice or
            // MinPrice to read.
            if (orderItem == null)
            {
                await AlertDialog.ShowInfoMessage("折扣当前不可用");
                return false;
            }


            var discount = TryConvertUtil.ToDecimal(discountValue, decimal.Zero);
            // The bounds are exclusive: 80 passes, while 0, 100 and negative values are rejected.
            if (discount <= 0 || discount >= 100)
            {
                await AlertDialog.ShowInfoMessage("折扣非法");
                return false;
            }

            // For example, a SalePrice of 50 with a discount of 80 gives 50 * 80 / 100 = 40.
            var salePrice = orderItem.SalePrice * discount / 100;
            // A missing setting falls back to "0", which turns the minimum-price check off; only
            // "1" turns it on.
            var noticeSetting = BusinessDataCache.Cache.GetLineSalesSetting("notice_salePrice_lt_minPrice") ?? "0";
            //判断价格是否正确
            if (salePrice < orderItem.MinPrice && noticeSetting == "1")
            {
                await AlertDialog.ShowInfoMessage($"折扣价格不能小于商品最低售价<{orderItem.MinPrice}>");
                return false;
            }

            //验证折扣权限
            if (auth != null && discount < auth.DiscountRate)
            {
                // The current attempt stops by returning false. On success the callback stores the
                // returned auth and calls OnAccept again, which passes this step if the new
                // DiscountRate is not above the discount.
                await CheckAuthz(ModuleKeyCode.PwdAuthority_Discount, "10011",
                    discount, 0, async (AuthVModel auth) =>
                    {
                        this.auth = auth;
                        await OnAccept();
                    });
                return false;
            }
            return true;
        }

        private async Task<bool> ValidateInputValue()
        {
            // Blank or non-numeric text converts to 0, so it also triggers this message.
            if (TryConvertUtil.ToDecimal(discountValue, decimal.Zero) == 0)
            {
                await AlertDialog.ShowInfoMessage("请输入折扣值...");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <returns></returns>
        private async Task OnCancel()
        {
            // A zero discount and an empty reason, with the Cancel action, tell the parent to
            // restore the original price.
            var result = new Tuple<decimal, string>(0, "");
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Cancel, "", result));
            await Close();
        }

        /// <summary>
        /// 关闭请求
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public Task OnClose(DialogResult result)
        {
            // Completes immediately without reading the result.
            return Task.CompletedTask;
        }
    }
}
