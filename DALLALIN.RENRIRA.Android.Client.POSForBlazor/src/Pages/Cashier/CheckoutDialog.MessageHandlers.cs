/*
 * Handles message events for the checkout dialog: removing a set of payments, replacing the whole
 * order, and refreshing coupons. Each handler reads MsgEventArgs.Data and acts only when it has
 * the expected type. Changes go to the shared orderObject, and the component then refreshes its
 * summary or redraws.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class CheckoutDialog : BaseDialog<DialogResult>, IDisposable
    {
        private async Task MyChange(MsgEventArgs args)
        {
            if (args.Data is List<OrderPay> payList)
            {
                // The loop works on a deep copy of the list the sender passed.
                var payfromList = ObjectCopyUtil.DeepCloneByEmit(payList);
                foreach (var  pay in payfromList)
                {
                    // Only a payment already on the order is removed. Recalculation and the
                    // summary refresh then run once for each removed payment.
                    if (orderObject.Pays.FindIndex(t=>t.Id==pay.Id) >= 0) { 
                        orderObject.Pays.RemoveAll(y => y.Id == pay.Id);
                        if (BusinessDataCache.Cache.PayRealAmount() && orderObject.PayRealAmountFlag) OrderBusiness.Calculate(orderObject);//可调整实收金额计算   2023-8-28 上午
                        await RefreshSummary();
                    }
                    // Every item that has a pay list loses its allocations for this payment id and
                    // has its amounts recalculated.
                    orderObject.Items.ForEach(x =>
                    {
                        if (x.ItemPayList != null)
                        {
                            x.ItemPayList.RemoveAll(y => y.PayId == pay.Id);
                            OrderBusiness.Calculate(x, false);//2023-7-8 上午 优惠券支付方式影响明细实收金额
                        }
                    });
                    // For pay No "07" with a coupon id, the payment's coupon and the matching
                    // loaded electronic coupon are both unselected.
                    if (pay.No == "07" && !string.IsNullOrEmpty(pay.CouponId))
                    {
                        pay.Coupon.Selected = false;
                        // Find returns null when no matching coupon is loaded; there is then
                        // nothing to unselect.
                        var elecCoupon = this.elecCoupons.Find(x => x.CouponId == pay.CouponId);
                        if (elecCoupon != null) elecCoupon.Selected = false;
                    }
                    // PayItemChange runs for every payment in the list, whether or not it was on
                    // the order.
                    await PayItemChange(pay);
                }
            }
        }

        /// <summary>
        /// 重新加载
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private async Task Refreshall(MsgEventArgs args)
        {
            // The tuple's coupon is not used here, and the member is taken from the new order.
            if (args.Data is Tuple<OrderObject, ElecCoupon> arg)
            {
                this.member = arg.Item1.Member;
                this.orderObject = arg.Item1;
                await InvokeAsync(StateHasChanged);
            }
        }
        private async Task RefreshCoupon(MsgEventArgs args)
        {
            // RefreshUi receives null when Data is not an OrderObject.
            await this.RefreshUi(args.Data as OrderObject, string.Empty, string.Empty, true);
            await InvokeAsync(StateHasChanged);
        }
    }
}
