/*
 * Lets the cashier apply an electronic coupon to an order in one of two modes chosen by a
 * checkbox: a plain amount, or a coupon code looked up through MemberBusiness. BindUi runs at
 * initialization; it closes the dialog if no order was passed, otherwise it restores the last mode
 * from the global config. OnSearchCheckedChanged sets the placeholder and saves the mode each time
 * it runs. Text from the input box, the KeyInputComp and the on-screen keyboard all lands in
 * valueText. Accept, reached by the button or Enter, validates that text and raises OnAcceptClick
 * with UserInputElecCoupon and an (amount, coupon) tuple before closing.
 */
using BootstrapBlazor.Components;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Business;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System.Text;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System.Linq;
using System.Linq.Expressions;
using Button = BootstrapBlazor.Components.Button;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public class SearchElecCouponForm : BaseDialog<DialogResult>
    {
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }


        /// <summary>
        /// Shared target of the text input, KeyInputComp and FloatNoKeyboardComp; Accept reads it.
        /// </summary>
        private string valueText = string.Empty;
        private string placeHoder = string.Empty;

        /// <summary>
        /// 订单对象
        /// </summary>
        [Parameter]
        public OrderObject orderObject { get; set; }
        /// <summary>
        /// 交易金额
        /// </summary>
        [Parameter]
        public decimal amount { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor can diff renders. The input box and
        /// KeyInputComp are both bound to valueText, so a change from either shows in the other on
        /// re-render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-header");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "input-wrap");

            builder.OpenComponent<BootstrapInput<string>>(6);
            builder.AddAttribute(7, "PlaceHolder", placeHoder);
            builder.AddAttribute(8, "IsAutoFocus", true);
            builder.AddAttribute(9, "Value", valueText);
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { valueText = value; }));
            builder.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => valueText));
            builder.CloseComponent();

            builder.OpenComponent<KeyInputComp>(12);
            builder.AddAttribute(13, "Value", valueText);
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { valueText = value; }));
            builder.CloseComponent();

            builder.CloseElement();

            // Checked means code search, unchecked means amount entry. OnValueChanged calls
            // OnSearchCheckedChanged to refresh the placeholder and persist the choice.
            builder.OpenComponent<Checkbox<bool>>(15);
            builder.AddAttribute(16, "ShowAfterLabel", true);
            builder.AddAttribute(17, "DisplayText", "查询(s)");
            builder.AddAttribute(18, "OnValueChanged", new Func<bool, Task>(async _ => { await OnSearchCheckedChanged(); }));
            builder.AddAttribute(19, "Value", checkd);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { checkd = value; }));
            builder.AddAttribute(21, "ValueExpression", (Expression<Func<bool>>)(() => checkd));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "dialog-main");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "keyboard-wrap");
            // On-screen keyboard; its value goes to valueText through ValueChanged.
            builder.OpenComponent<FloatNoKeyboardComp>(26);
            builder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "m-dialog-footer");
            builder.OpenComponent<Button>(30);
            builder.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => { await Accept(); }));
            builder.AddAttribute(32, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(33, "确定(Enter)");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await BindUi();
            await base.OnInitializedAsync();
        }

        protected override bool EnabledShortcutKey => true;

        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(
                new Dictionary<string, Func<Task>>
                {
                    {
                        BusinessConsts.CLOSE_KEY,
                        () => InvokeAsync(async () => { await Close(); })
                    },
                    {
                        searchKey,
                        () => InvokeAsync(async () =>
                        {
                            checkd = !checkd;
                            await InvokeAsync(StateHasChanged);
                        })
                    }
                }
            );
            // Enter runs the same Accept as the button, then requests a re-render.
            AddEnterKey(async () =>
            {
                await Accept();
                await InvokeAsync(StateHasChanged);
            });
        }

        /// <summary>
        /// Handler for the on-screen keyboard: it replaces the whole current text with the value it
        /// receives.
        /// </summary>
        private async Task ValueChanged(string value)
        {
            valueText = value;
            await Task.CompletedTask;
        }


        /// <summary>
        /// Rejects a missing order with an error and closes. Otherwise it reads search_coupon_check
        /// (default "0"), so the dialog opens in the mode last saved by OnSearchCheckedChanged.
        /// </summary>
        public async Task BindUi()
        {
            if (null == orderObject)
            {
                await AlertDialog.ShowErrorMessage("订单不能为空");
                await Close();
                return;
            }
            var jsonSetting = BusinessDataCache.Cache.GlobalConfigStringValue("search_coupon_check", "0");
            checkd = jsonSetting == "1";
            // Called here so the placeholder matches the restored mode; it also writes the same
            // value back to config.
            await OnSearchCheckedChanged();
        }

        /// <summary>
        /// Every exception in either mode, including decimal.Parse failing on non-numeric text, is
        /// caught and only logged, leaving the dialog open with no message.
        /// </summary>
        private async Task Accept()
        {
            try
            {
                // This local copy shadows the field, so the whole method works on the text as it
                // was when Accept began, even if input events change the field during the awaits.
                string valueText = this.valueText;
                if (string.IsNullOrEmpty(valueText))
                {
                    await AlertDialog.ShowErrorMessage("请输入信息");
                    return;
                }
                // Amount mode: the text is parsed as a decimal and checked against amount. For
                // example, with amount 50, "60" is rejected and "30" raises the event with (30,
                // null).
                if (!checkd)
                {
                    if (decimal.Parse(valueText) > amount)
                    {
                        //不用搜索，直接金额超限
                        await AlertDialog.ShowErrorMessage("已超过订单剩余金额");
                        return;
                    }
                    await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.UserInputElecCoupon, null, new Tuple<decimal, ElecCoupon>(decimal.Parse(valueText), null)));
                    await Close();
                    return;
                }
                // Code mode. If the lookup returns null, nothing is shown and the dialog stays
                // open.
                var json = await MemberBusiness.Instance.ElecCouponList(null, valueText, 1, 1, 1);
                if (null != json)
                {
                    var couponList = json.list;
                    List<ElecCoupon> weiyongCouponList = new();
                    string message = string.Empty;
                    if (couponList != null && couponList.Count > 0)
                    {
                        // A message is set only when CheckCouponEffect returns true and exactly
                        // one coupon is then disabled. That coupon's Reason is the message shown
                        // when no coupon is usable.
                        if (MemberBusiness.Instance.CheckCouponEffect(couponList, orderObject))
                        {
                            weiyongCouponList = couponList.FindAll(x => x.Enable == false);
                            if (weiyongCouponList != null && weiyongCouponList.Count == 1)
                            {
                                message = weiyongCouponList.First().Reason;
                            }
                        }
                        // Overwrites the disabled list: from here on, weiyongCouponList holds the
                        // enabled coupons, whatever CheckCouponEffect returned.
                        weiyongCouponList = couponList.FindAll(x => x.Enable == true);
                    }
                    if (weiyongCouponList != null && weiyongCouponList.Count > 0)
                    {
                        //优惠券信息
                        StringBuilder sb = new StringBuilder();
                        // The confirmation text and the applied coupon are taken from
                        // couponList[0], the first returned coupon, not from the filtered list.
                        sb.AppendLine(string.Format("代金券名称：{0}", couponList[0].CouponName == null ? couponList[0].Name : couponList[0].CouponName));
                        string couponMoneyStr = "";
                        if (couponList[0].DiscountType == (int)DiscountTypeEnum.AMOUNT)
                        {
                            couponMoneyStr = string.Format("￥{0}", DecimalUtils.ToRound(couponList[0].DiscountValue));
                        }
                        else
                        {
                            // Non-amount coupons show DiscountValue divided by 10. For example, 85
                            // becomes 8.5 before DecimalUtils.ToRound and is shown followed by 折.
                            couponMoneyStr = string.Format("{0}折", DecimalUtils.ToRound(couponList[0].DiscountValue / 10));
                        }
                        sb.AppendLine(string.Format("代金券面值：{0}", couponMoneyStr));
                        sb.AppendLine("");
                        sb.Append("是否确认使用该代金券?");
                        // Declining either confirmation falls through without closing, so the
                        // cashier can enter another code.
                        if (await AlertDialog.ShowConfirm(sb.ToString(), "代金券使用", true, true) == DialogResult.Yes)
                        {
                            // An amount coupon worth more than the remaining amount needs a second
                            // confirmation and is passed with amount as its value. For example,
                            // amount 30 with a 50 coupon passes (30, coupon).
                            if (couponList[0].DiscountType == (int)DiscountTypeEnum.AMOUNT && amount < couponList[0].DiscountValue)
                            {
                                //如果优惠券面值超过剩余待支付金额
                                if (await AlertDialog.ShowConfirm("该优惠券面值已超出剩余金额，是否确认使用？", "操作提示", true, true) == DialogResult.Yes)
                                {
                                    await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.UserInputElecCoupon, null, new Tuple<decimal, ElecCoupon>(amount, couponList[0])));
                                    await Close();
                                    return;
                                }
                            }
                            else
                            {
                                // Otherwise the coupon's own DiscountValue is passed, including
                                // for discount-rate coupons.
                                await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.UserInputElecCoupon, null, new Tuple<decimal, ElecCoupon>(couponList[0].DiscountValue, couponList[0])));
                                await Close();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // A single disabled coupon's Reason is shown in preference to the generic
                        // not-found message.
                        if (!string.IsNullOrEmpty(message))
                        {
                            await AlertDialog.ShowErrorMessage(message);
                            return;
                        }
                        await AlertDialog.ShowErrorMessage("不存在此优惠券");
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "查询优惠券异常");
            }
        }

        /// <summary>
        /// Bound in RegisterShortcutKey; the checkbox label shows the same letter as fixed text.
        /// </summary>
        private string searchKey = "s";
        /// <summary>
        /// Keeps the placeholder and the saved search_coupon_check setting in step with checkd. The
        /// value written here is the one BindUi reads the next time the dialog opens.
        /// </summary>
        private async Task OnSearchCheckedChanged()
        {
            if (checkd)
            {
                placeHoder = "请输入券码";
            }
            else
            {
                placeHoder = "请输入金额";
            }
            await BusinessDataCache.Cache.SaveConfig("operate_remember", "search_coupon_check", checkd ? "1" : "0");
        }

        /// <summary>
        /// True means code-search mode. BindUi sets it from config, and the checkbox and the search
        /// key change it.
        /// </summary>
        bool checkd;
    }
}
