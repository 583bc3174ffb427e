/*
 * Renders a dialog listing electronic coupons, collects the ones the cashier picks and hands them
 * back to the owning page. BuildRenderTree draws each coupon as a tile whose style comes from its
 * Enable and Selected flags and whose label comes from its discount type. Clicking a tile, or
 * matching a typed coupon number through CheckingCoupons, goes through OnElecCouponTouchClick,
 * which adds the coupon to _selectCoupons and notifies the parent. Accepting by button or Enter
 * sends the order with the collected list and closes; cancelling or the close shortcut only
 * closes. Nothing here ever removes a coupon from _selectCoupons.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public class ElecCouponForm : BaseDialog<DialogResult>
    {
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }
        [Parameter]
        public OrderObject orderObject { get; set; }
        [Parameter]
        public List<ElecCoupon> elecCoupons { get; set; }
        [Parameter]
        public EventCallback<ElecCoupon> OnElecCouponClick { get; set; }
        /// <summary>
        /// Grows across clicks for the life of this dialog instance and holds at most one entry per
        /// CouponNo.
        /// </summary>
        public List<ElecCoupon> _selectCoupons = new List<ElecCoupon>();//已选优惠券
        private string searchText = string.Empty;

        /// <summary>
        /// 界面布局
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "coupon-list");
            // The parent must supply elecCoupons; a null list makes this foreach throw.
            foreach (var item in elecCoupons)
            {
                string amountText;
                string stateClass;
                // A disabled coupon gets coupon-disable whatever its Selected flag says.
                if (item.Enable)
                {
                    stateClass = item.Selected ? "coupon-select" : "coupon-default";
                }
                else
                {
                    stateClass = "coupon-disable";
                }
                // For an amount coupon, a DiscountValue of 20 shows as "￥20". For any other type
                // the value is divided by 10 first, so 85 becomes 8.5 before DecimalUtils.ToRound
                // and is shown with "折".
                if (item.DiscountType == (int)DiscountTypeEnum.AMOUNT)
                {
                    amountText = "￥" + DecimalUtils.ToRound(item.DiscountValue).ToString();
                }
                else
                {
                    amountText = DecimalUtils.ToRound(item.DiscountValue / 10m).ToString() + "折";
                }
                var descText = item.CouponNo + "->" + item.FitRangeDes;

                // The same sequence numbers are reused on every loop pass, which is the usual
                // pattern for loops in a hand-built render tree.
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "coupon-item");
                // Each pass captures its own item, so every tile reports the coupon it shows.
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnElecCouponTouchClick(item)));
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "coupon-amount " + stateClass);
                builder.AddContent(11, amountText);
                builder.CloseElement();
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "coupon-desc " + stateClass);
                builder.AddContent(14, descText);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "m-dialog-footer");
            builder.OpenComponent<Button>(17);
            builder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAcceptTouchClick));
            builder.AddAttribute(19, "Text", "确定(Enter)");
            builder.CloseComponent();
            builder.OpenComponent<Button>(20);
            builder.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBtnCancelTouchClick));
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(23, "返回")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task OnElecCouponTouchClick(ElecCoupon coupon)
        {
            // This component never sets Selected itself. Disabled or already-selected coupons are
            // not added, but the parent is still notified on every click.
            if (coupon.Enable && !coupon.Selected)
            {
                // Duplicates are detected by CouponNo rather than by reference.
                var Existed = _selectCoupons.Find(x => x.CouponNo.Equals(coupon.CouponNo));
                if (Existed == null)
                    _selectCoupons.Add(coupon);
            }
            await OnElecCouponClick.InvokeAsync(coupon);
        }

        /// <summary>
        /// 设置是否启用快捷键
        /// </summary>
        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// 重载方法实现快捷键
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            // The close action is wrapped in InvokeAsync so it runs on the component's dispatcher.
            AddShortcutKey(new Dictionary<string, Func<Task>>()
            {
                { BusinessConsts.CLOSE_KEY, () => InvokeAsync(async () => await Close(DialogResult.Close))}
            });
            // Enter does the same as the accept button, then requests a re-render.
            AddEnterKey(async () =>
            {
                await OnAcceptTouchClick();
                await InvokeAsync(StateHasChanged);
            });
        }
        /// <summary>
        /// 监听回车发出的输入事件，按券号选中优惠券
        /// </summary>
        /// <param name="keyWord"></param>
        /// <returns></returns>
        private async Task OnEnterClick(string keyWord)
        {
            if (!string.IsNullOrEmpty(keyWord))
            {
                await CheckingCoupons(keyWord);
            }
        }
        /// <summary>
        /// 检测并操作优惠券
        /// </summary>
        /// <param name="couponNo"></param>
        /// <returns></returns>
        public async Task<Tuple<bool, string>> CheckingCoupons(string couponNo)
        {
            Tuple<bool, string> reuslt = null;
            try
            {
                // Every unselected coupon with the number is gathered first. If two share a
                // number, the parent is called for both, but only the first is added to
                // _selectCoupons because of the CouponNo duplicate check.
                var coupons = new List<ElecCoupon>();
                foreach (var item in elecCoupons)
                {
                    if (couponNo.Equals(item.CouponNo) && !item.Selected)
                    {
                        coupons.Add(item);
                    }
                }
                if (coupons.Count > 0)
                {
                    foreach (var model in coupons)
                    {
                        await OnElecCouponTouchClick(model);
                    }
                }
                else
                {
                    reuslt = new Tuple<bool, string>(false, "优惠券不存在"); ;
                }
            }
            catch (Exception ex)
            {
                reuslt = new Tuple<bool, string>(false, "操作失败"); ;
                LogUtil.Error(ex, $"选中优惠券[{couponNo}]异常");
            }
            return reuslt;
        }

        private async Task OnAcceptTouchClick()
        {
            // The tuple holds a reference to the live _selectCoupons list, not a snapshot.
            var tuple = new Tuple<OrderObject, List<ElecCoupon>>(orderObject, _selectCoupons);
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.SELECT_COUPON, "", tuple));
            // The dialog closes only after the parent's accept handler has finished.
            await Close(DialogResult.Close);
        }
        private async Task OnBtnCancelTouchClick()
        {
            await Close(DialogResult.Close);
        }
    }
}
