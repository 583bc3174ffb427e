/*
 * Partial CheckoutDialog code that turns each kind of tender into an OrderPay record on
 * orderObject.Pays: member points, gift card, coupon, member wallet change and scanned-code
 * payment. Each adder looks up its pay mode by code, copies the tenant, shift and worker context
 * from the shared caches, and appends the record without recomputing totals. CalculateOrderPays
 * must run afterwards, because BeforeAddPayType reads the ReceivedAmount it sets. Coupon changes
 * go through PayItemChange, then RefreshCalculateCoupon, which runs DealDiscountCoupon before
 * DealCouponPayMode. Both keep orderObject.Promotions, Pays and item pay lists in step with the
 * Selected flags in elecCoupons.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class CheckoutDialog: IDisposable
    {

        /// <summary>
        /// Read only by BackClick: while it is true, the back action returns at once and leaves the
        /// order and dialog as they are.
        /// </summary>
        private bool isAccepting = false;

        /// <summary>
        /// 增加积分支付方式
        /// </summary>
        private async Task<bool> AddPointPayType(decimal point, decimal amount, decimal exchangeRate, string pwd, bool isNoPwd)
        {
            // Stays false both on a normal add and when the pay mode is missing; only the catch
            // block sets it to true.
            var ret = false;
            try
            {
                // Pay mode code "08" is the points tender. If it is not configured, the user is
                // alerted and no record is added.
                var payMode = OrderBusiness.GetPayMode("08");
                if (payMode == null)
                {
                    await AlertDialog.ShowErrorMessage("不支持的支付方式");
                    return false;
                }
                // OrderNo is the next position in Pays, so with two tenders already present this
                // one gets 3. PointAmountRate is exchangeRate divided by 100 and passed to
                // ToRound(2), so an exchangeRate of 150 gives 1.5. Card and account fields are
                // read from orderObject.Member and its DefaultCard, so a member must already be
                // attached to the order.
                var pay = new OrderPay
                {
                    Id = SnowFlakeUtil.GetIdStr(),
                    TenantId = BusinessDataCache.Cache.Authc.TenantId,
                    TradeNo = orderObject.TradeNo,
                    OrderId = orderObject.Id,
                    OrderNo = orderObject.Pays.Count + 1,
                    No = payMode.No,
                    Name = payMode.Name,
                    Amount = amount,
                    InputAmount = amount,
                    PaidAmount = amount,
                    OverAmount = 0.00m,
                    ChangeAmount = 0.00m,
                    PlatformDiscount = 0.00m,
                    PlatformPaid = amount,
                    UseConfirmed = isNoPwd,
                    Pwd = pwd,
                    PayNo = orderObject.TradeNo,
                    ChannelNo = null,
                    PayChannel = (PayChannelEnum)(-1),
                    VoucherNo = null,
                    Status = 0,
                    AccountName = orderObject.Member.Name,
                    CardNo = orderObject.Member.DefaultCard.CardNo,
                    CardFaceNo = orderObject.Member.DefaultCard.CardFaceNo,
                    CardChangePoint = point,
                    PointAmountRate = (exchangeRate / 100).ToRound(2),//积分转换比例为积分/100
                    PayTime = DateTimeUtil.GetNowFormat(),
                    IncomeFlag = payMode.IncomeFlag,
                    PointFlag = payMode.PointFlag,
                    ShiftId = BusinessConsts.Shift.Id,
                    ShiftNo = BusinessConsts.Shift.No,
                    ShiftName = BusinessConsts.Shift.Name,
                    CreateUser = BusinessConsts.Worker.No,
                    CreateDate = DateTimeUtil.GetNowFormat(),
                };
                // The record is only appended. ReceivedAmount and ChangeAmount change only when
                // CalculateOrderPays runs.
                orderObject.Pays.Add(pay);
            }
            catch (Exception ex)
            {
                // Any exception from building or adding the record is logged and reported to the
                // caller as true; nothing is added in that case.
                ret = true;
                LogUtil.Error(ex, "添加积分支付异常");
            }
            return ret;
        }

        /// <summary>
        /// 增加礼品卡支付方式
        /// </summary>
        private async Task<bool> AddGiftCardPayType(Model.VModels.Api.GiftCardPayEntity result)
        {
            // Same return rule as the points adder: false after a normal add, a null result or a
            // missing pay mode, and true only after a caught exception.
            var ret = false;
            try
            {
                // A null gift card result adds nothing and still returns false.
                if (result != null)
                {
                    var payMode = OrderBusiness.GetPayMode("10");
                    if (payMode == null)
                    {
                        await AlertDialog.ShowErrorMessage("不支持的支付方式");
                        return false;
                    }
                    // The card service reports TotalAmount in the unit that DecimalUtils.Fen2Yuan
                    // takes, so every amount field on the record, CardChangeAmount included, holds
                    // the converted value.
                    decimal payAmount = DecimalUtils.Fen2Yuan(result.TotalAmount);
                    // PayNo carries the card service's own trade number, not the order's.
                    // UseConfirmed is the inverse of the result's IsNoPwd flag.
                    var pay = new OrderPay
                    {
                        Id = SnowFlakeUtil.GetIdStr(),
                        TenantId = BusinessDataCache.Cache.Authc.TenantId,
                        TradeNo = orderObject.TradeNo,
                        OrderId = orderObject.Id,
                        OrderNo = orderObject.Pays.Count + 1,
                        No = payMode.No,
                        Name = payMode.Name,
                        Amount = payAmount,
                        InputAmount = payAmount,
                        PaidAmount = payAmount,
                        OverAmount = 0.00m,
                        ChangeAmount = 0.00m,
                        PlatformDiscount = 0.00m,
                        PlatformPaid = payAmount,
                        PayNo = result.TradeNo,
                        ChannelNo = null,
                        PayChannel = (PayChannelEnum)(-1),
                        Status = 0,
                        CardNo = result.CardNo,
                        CardFaceNo = result.CardFaceNo,
                        CardChangeAmount = DecimalUtils.Fen2Yuan(result.TotalAmount),
                        Pwd = result.Passwd,
                        UseConfirmed = !result.IsNoPwd,
                        IncomeFlag = payMode.IncomeFlag,
                        PointFlag = payMode.PointFlag,
                        ShiftId = BusinessConsts.Shift.Id,
                        ShiftNo = BusinessConsts.Shift.No,
                        ShiftName = BusinessConsts.Shift.Name,
                        CreateUser = BusinessConsts.Worker.No,
                        CreateDate = DateTimeUtil.GetNowFormat(),
                    };
                    // As with the other adders, the order totals are left for CalculateOrderPays.
                    orderObject.Pays.Add(pay);
                }
            }
            catch (Exception ex)
            {
                // A caught exception returns true after logging, and no gift card record remains
                // added.
                ret = true;
                LogUtil.Error(ex, "添加礼品卡支付方式异常");
            }
            return ret;
        }

        /// <summary>
        /// 增加优惠券支付方式
        /// </summary>
        private async Task<bool> AddCouponPayType(Tuple<decimal, ElecCoupon> coupon)
        {
            // The discount-coupon branch returns the result of ApplyDiscountCoupon. Every other
            // path returns false unless an exception is caught.
            var ret = false;
            try
            {
                // The pay mode check comes before the null check on the coupon, so a missing "07"
                // mode is reported first.
                var payMode = OrderBusiness.GetPayMode("07");
                if (payMode == null)
                {
                    await AlertDialog.ShowErrorMessage("不支持的支付方式");
                    return false;
                }
                // A null tuple is rejected with a message and adds nothing.
                if (coupon == null)
                {
                    await AlertDialog.ShowErrorMessage("优惠券信息为空");
                    return false;
                }
                // Coupons with DiscountType 2 become an order discount through MemberBusiness, not
                // a tender, so no OrderPay is created for them.
                if (coupon.Item2 != null && coupon.Item2.DiscountType == 2)
                {
                    //折扣券
                    return MemberBusiness.Instance.ApplyDiscountCoupon(orderObject, coupon.Item2).Item1;
                }
                else
                {
                    // The amount comes from Item1, not from the coupon's own values. PlatformPaid
                    // is 0 here, so unlike the other tenders this record reports nothing paid
                    // through a platform.
                    var pay = new OrderPay
                    {
                        Id = SnowFlakeUtil.GetIdStr(),
                        TenantId = BusinessDataCache.Cache.Authc.TenantId,
                        TradeNo = orderObject.TradeNo,
                        OrderId = orderObject.Id,
                        OrderNo = orderObject.Pays.Count + 1,
                        No = payMode.No,
                        Name = payMode.Name,
                        Amount = coupon.Item1,
                        InputAmount = coupon.Item1,
                        PaidAmount = coupon.Item1,
                        OverAmount = 0.00m,
                        ChangeAmount = 0.00m,
                        PlatformDiscount = 0.00m,
                        PlatformPaid = 0.00m,
                        PayNo = null,
                        Status = (int)VoucherPayStatus.Success,
                        PayTime = DateTimeUtil.GetNowFormat(),
                        IncomeFlag = payMode.IncomeFlag,
                        PointFlag = payMode.PointFlag,
                        ShiftId = BusinessConsts.Shift.Id,
                        ShiftNo = BusinessConsts.Shift.No,
                        ShiftName = BusinessConsts.Shift.Name,
                        CreateUser = BusinessConsts.Worker.No,
                        CreateDate = DateTimeUtil.GetNowFormat(),
                    };
                    // A plain amount without an ElecCoupon is recorded as Success right away. With
                    // a coupon attached, the status drops back to Unpaid and the coupon's id,
                    // name, number and face value are copied onto the record.
                    if (coupon.Item2 != null)
                    {
                        pay.Status = (int)VoucherPayStatus.Unpaid;
                        pay.Coupon = coupon.Item2;
                        pay.CouponId = coupon.Item2.CouponId;
                        pay.CouponName = coupon.Item2.CouponName;
                        pay.CouponNo = coupon.Item2.CouponNo;
                        pay.FaceAmount = coupon.Item2.DiscountValue;
                    }
                    // A coupon record added here carries CouponNo, so a later DealCouponPayMode
                    // pass can delete it if that coupon is no longer selected.
                    orderObject.Pays.Add(pay);
                }
            }
            catch (Exception ex)
            {
                ret = true;
                LogUtil.Error(ex, "添加代金券支付异常");
            }
            return ret;
        }

        /// <summary>
        /// 增加会员钱包零钱支付方式
        /// </summary>
        private async Task<bool> AddMemberSmallChangePayType(decimal amount)
        {
            // Returns false when nothing is added, including a zero amount, and true only after a
            // caught exception.
            var ret = false;
            try
            {
                // Zero is skipped without looking up the pay mode. Negative amounts pass this
                // check and are recorded as given.
                if (amount != 0.00m)
                {
                    var payMode = OrderBusiness.GetPayMode("11");
                    if (payMode == null)
                    {
                        await AlertDialog.ShowErrorMessage("不支持的支付方式");
                        return false;
                    }
                    // PayNo is built from the store code, an underscore, and then the trade number
                    // followed by BusinessConsts.NextPayNoSuffix.
                    var pay = new OrderPay
                    {
                        Id = SnowFlakeUtil.GetIdStr(),
                        TenantId = BusinessDataCache.Cache.Authc.TenantId,
                        TradeNo = orderObject.TradeNo,
                        OrderId = orderObject.Id,
                        OrderNo = orderObject.Pays.Count + 1,
                        No = payMode.No,
                        Name = payMode.Name,
                        Amount = amount,
                        InputAmount = amount,
                        PaidAmount = amount,
                        OverAmount = 0.00m,
                        ChangeAmount = 0.00m,
                        PlatformDiscount = 0.00m,
                        PlatformPaid = amount,
                        PayNo = $"{BusinessConsts.Store.Code}_{orderObject.TradeNo + BusinessConsts.NextPayNoSuffix}",
                        ChannelNo = null,
                        PayChannel = (PayChannelEnum)(-1),
                        Status = 0,
                        CardChangeAmount = amount,
                        IncomeFlag = payMode.IncomeFlag,
                        PointFlag = payMode.PointFlag,
                        ShiftId = BusinessConsts.Shift.Id,
                        ShiftNo = BusinessConsts.Shift.No,
                        ShiftName = BusinessConsts.Shift.Name,
                        CreateUser = BusinessConsts.Worker.No,
                        CreateDate = DateTimeUtil.GetNowFormat(),
                    };
                    // CardChangeAmount equals the amount, so the record states how much wallet
                    // change it uses.
                    orderObject.Pays.Add(pay);
                }
            }
            catch (Exception ex)
            {
                ret = true;
                LogUtil.Error(ex, "添加会员零钱支付方式异常");
            }
            return ret;
        }

        /// <summary>
        /// 增加刷码支付方式
        /// </summary>
        private async Task<bool> AddMPayType(ScanPayResult result)
        {
            // No record is added for a null or unsuccessful result, and the method then returns
            // false.
            var ret = false;
            try
            {
                // Only a successful scan produces a record. Failed scans are dropped silently,
                // with no alert from this method.
                if (result != null && result.IsSucc)
                {
                    // The pay mode comes from the scan result's PayType, not from a fixed code, so
                    // each payment channel maps to its own configured mode.
                    var payMode = OrderBusiness.GetPayMode(result.PayType);
                    if (payMode == null)
                    {
                        await AlertDialog.ShowErrorMessage("不支持的支付方式");
                        return false;
                    }
                    // Status 1 here, against 0 in the other adders. Platform discount,
                    // platform-paid amount, channel and voucher data are copied straight from the
                    // scan result.
                    var pay = new OrderPay
                    {
                        Id = SnowFlakeUtil.GetIdStr(),
                        TenantId = BusinessDataCache.Cache.Authc.TenantId,
                        TradeNo = orderObject.TradeNo,
                        OrderId = orderObject.Id,
                        OrderNo = orderObject.Pays.Count + 1,
                        No = payMode.No,
                        Name = payMode.Name,
                        Amount = result.PaidAmount,
                        InputAmount = result.PaidAmount,
                        PaidAmount = result.PaidAmount,
                        OverAmount = 0.00m,
                        ChangeAmount = 0.00m,
                        PlatformDiscount = result.PlatformDiscount,
                        PlatformPaid = result.PlatformPaid,
                        PayNo = result.PayNo,
                        ChannelNo = result.ChannelNo,
                        PayChannel = result.PayChannel,
                        VoucherNo = result.VoucherNo,
                        Status = 1,
                        StatusDesc = result.StatusDesc,
                        Subscribe = result.Subscribe,
                        AccountName = result.AccountName,
                        BankType = result.BankType,
                        PayTime = DateTimeUtil.GetNowFormat(),
                        IncomeFlag = payMode.IncomeFlag,
                        PointFlag = payMode.PointFlag,
                        ShiftId = BusinessConsts.Shift.Id,
                        ShiftNo = BusinessConsts.Shift.No,
                        ShiftName = BusinessConsts.Shift.Name,
                        CreateUser = BusinessConsts.Worker.No,
                        CreateDate = DateTimeUtil.GetNowFormat(),
                    };
                    // Nothing here stops the same scan result being added twice if the method is
                    // called again with it.
                    orderObject.Pays.Add(pay);
                }
            }
            catch (Exception ex)
            {
                ret = true;
                LogUtil.Error(ex, "添加扫码支付方式异常");
            }
            return ret;
        }

        /// <summary>
        /// 计算支付方式总额
        /// </summary>
        private void CalculateOrderPays()
        {
            // A null order leaves all totals untouched.
            if (orderObject != null)
            {
                //会收金额
                orderObject.ReceivedAmount = orderObject.Pays.Sum(x => x.PaidAmount);
                //实收金额(旧版本没有IncomeFlag，IncomeFlag默认为0，实收将为0元)
                orderObject.RealPayAmount = orderObject.Pays.FindAll(x => x.IncomeFlag == 1).Sum(x => x.PaidAmount);
                //找零 = 所有支付方式实际支付的金额总和 - 订单实际开单金额(并且把负值转为正值) 
                var totalInput = Math.Abs(orderObject.Pays.Sum(x => x.InputAmount));
                // The sum and the order amount are compared as absolute values, so refund orders
                // with negative amounts work the same way. Paid 112.5 against tenders of 100 and
                // 20 gives totalInput 120 and change 7.5. Paid -50 against inputs of -60 gives
                // change 10.
                var orderPaid = Math.Abs(orderObject.PaidAmount);
                // Change is never negative: when the input falls short of the order amount, it is
                // set to 0.
                if (totalInput > orderPaid)
                {
                    orderObject.ChangeAmount = totalInput - orderPaid;
                }
                else
                {
                    orderObject.ChangeAmount = 0.00m;
                }
            }
        }

        /// <summary>
        /// 添加收款方式之前的检测
        /// </summary>
        private async Task<bool> BeforeAddPayType()
        {
            //检测订单对象的真确性
            if (orderObject.OrderStatus != OrderStatus.等待付款)
            {
                // Tenders may be added only while the order is waiting for payment. Any other
                // status is rejected with a message.
                await AlertDialog.ShowErrorMessage("订单状态非法，不能进行付款");
                return false;
            }
            //如果收款金额大于或等于应收 则不允许再录入收款方式
            var paidAmount = Math.Abs(orderObject.PaidAmount);
            // ReceivedAmount is whatever the last CalculateOrderPays set, so that call must follow
            // each add for this check to be current.
            var orderPaid = Math.Abs(orderObject.ReceivedAmount);
            // Equal counts as fully paid. With PaidAmount 80 and ReceivedAmount 80, no further
            // tender is allowed and the user is told to settle.
            if (orderPaid >= paidAmount)
            {
                await AlertDialog.ShowErrorMessage("已满足结账条件，可以直接结账");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs when a tender line changes. Only coupon tenders (code "07") lead to a coupon
        /// refresh; other codes do nothing.
        /// </summary>
        private async Task PayItemChange(OrderPay pay)
        {
            // "07" is the same pay mode code the coupon adders use.
            if (pay.No == "07")
            {
                await RefreshCalculateCoupon();
            }
        }

        /// <summary>
        /// 刷新优惠券
        /// </summary>
        private async Task RefreshCalculateCoupon()
        {
            // Any failure in the steps below is logged and shown as a single error message. Steps
            // that ran before the failure keep their effects.
            try
            {
                // Discount promotions are settled before coupon tenders, so the tenders are built
                // against prices that already include coupon discounts.
                await DealDiscountCoupon();
                await DealCouponPayMode();
                // Runs after both passes, so CheckCouponEffect sees the final promotions and pays.
                MemberBusiness.Instance.CheckCouponEffect(elecCoupons, orderObject);
                // The "coupon:refresh" message has no payload, so listeners must read the new
                // state themselves.
                EventsManager.MsgEvent.Send("coupon:refresh", null);
                await UpdateGridAllRow();
            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage("更新优惠券信息异常");
                LogUtil.Error(ex, "刷新优惠券异常");
            }
        }

        /// <summary>
        /// Adds a promotion for each selected discount coupon not yet applied. Promotions are
        /// removed only when no discount coupon is selected at all.
        /// </summary>
        private async Task DealDiscountCoupon()
        {
            // A null coupon list is treated as empty, which clears all discount coupons below.
            var discountCoupons = elecCoupons == null ? new List<ElecCoupon>() : elecCoupons.FindAll(x => x.Selected && x.DiscountType == 2);
            // A discount coupon that is deselected while another stays selected keeps its
            // promotion through this branch.
            if (discountCoupons.Count > 0)
            {
                foreach (var coupon in discountCoupons)
                {
                    // Matching is by CouponNo, so a coupon already in Promotions is not applied
                    // twice on repeated refreshes.
                    var exists = orderObject.Promotions.FirstOrDefault(x => coupon.CouponNo == x.CouponNo);
                    if (exists == null)
                    {
                        // The grid is refreshed after each new coupon, so item rows show each
                        // discount as it is applied.
                        MemberBusiness.Instance.ApplyDiscountCoupon(orderObject, coupon);
                        await UpdateGridAllRow();
                    }
                }
            }
            else
            {
                //移除所有的折扣
                orderObject.Promotions.RemoveAll(x => x.PromotionType == PromotionType.优惠券);
                // Item-level copies of the discount coupons are removed too, so item prices and
                // the order total stay in step (a whole-order discount stays).
                orderObject.Items.ForEach(x => x.Promotions.RemoveAll(y => y.PromotionType == PromotionType.优惠券));
                await UpdateGridAllRow();
            }
        }
        /// <summary>
        /// Removes coupon tenders whose coupons were deselected, then adds a tender for each newly
        /// selected amount coupon.
        /// </summary>
        private async Task DealCouponPayMode()
        {
            // Any selected coupon counts here, discount coupons included. Those are skipped
            // further down.
            var selectedCoupons = elecCoupons == null ? new List<ElecCoupon>() : elecCoupons.FindAll(x => x.Selected);
            if (selectedCoupons.Count > 0)
            {
                // Only coupon tenders carrying a CouponNo are candidates for removal. Tenders
                // added without a coupon object keep no CouponNo and are never removed by this
                // step.
                var currPays = orderObject.Pays.FindAll(x => x.No == "07" && !string.IsNullOrEmpty(x.CouponNo));
                if (currPays.Count > 0)
                {
                    //剔除未选中的优惠券支付方式
                    List<OrderPay> delPayList = currPays.FindAll(x => !selectedCoupons.Exists(y => y.CouponNo == x.CouponNo));
                    if (delPayList != null && delPayList.Count > 0)
                    {
                        // Removal is by pay Id, so two records with the same coupon number are
                        // both removed.
                        orderObject.Pays.RemoveAll(x => delPayList.Exists(y => y.Id == x.Id));
                        // Item-level allocations pointing at the removed pays are dropped as well,
                        // so no item keeps a share of a tender that no longer exists.
                        orderObject.Items.ForEach(x => x.ItemPayList.RemoveAll(y => delPayList.Exists(z => z.Id == y.PayId)));
                        await UpdateGridAllRow();
                    }
                }
            }
            if (selectedCoupons != null && selectedCoupons.Count > 0)
            {
                //添加优惠券支付方式
                foreach (var coupon in selectedCoupons)
                {
                    // Discount coupons were handled as promotions in DealDiscountCoupon, so they
                    // get no tender.
                    if (coupon.DiscountType == 2)
                    {
                        //折扣券
                        continue;
                    }
                    // This first check looks only at "07" tenders. The next check widens it to any
                    // pay with the same coupon number.
                    var exists = orderObject.Pays.Exists(x => x.No == "07" && x.CouponNo == coupon.CouponNo);
                    if (!exists && coupon.DiscountType == (int)DiscountTypeEnum.AMOUNT)
                    {
                        // A coupon number already used on a tender of any pay mode blocks a second
                        // record, so the coupon is never spent twice.
                        exists = orderObject.Pays.FirstOrDefault(x => x.CouponNo == coupon.CouponNo) != null;
                        if (!exists)
                        {
                            //没有支付，进行优惠
                            var payMode = OrderBusiness.GetPayMode("07");
                            // Returning here skips every coupon after this one in the loop, not
                            // just the current one.
                            if (payMode == null)
                            {
                                await AlertDialog.ShowErrorMessage("没有代金券支付方式");
                                return;
                            }
                            // The face value (DiscountValue) is taken as the full tender amount.
                            // Status 0 and a PayNo equal to the order's trade number mark it as
                            // not yet used at the coupon service.
                            var pay = new OrderPay
                            {
                                Id = SnowFlakeUtil.GetIdStr(),
                                TenantId = BusinessDataCache.Cache.Authc.TenantId,
                                TradeNo = orderObject.TradeNo,
                                OrderId = orderObject.Id,
                                OrderNo = orderObject.Pays.Count + 1,
                                No = payMode.No,
                                Name = payMode.Name,
                                CouponId = coupon.CouponId,
                                CouponNo = coupon.CouponNo,
                                SourceSign = coupon.SourceSign,
                                CouponName = coupon.Name,
                                FaceAmount = coupon.DiscountValue,
                                CouponLeastCost = coupon.LeastCost,
                                Amount = coupon.DiscountValue,
                                InputAmount = coupon.DiscountValue,
                                PaidAmount = coupon.DiscountValue,
                                OverAmount = 0.00m,
                                ChangeAmount = 0.00m,
                                PlatformDiscount = 0.00m,
                                PlatformPaid = 0.00m,
                                PayNo = orderObject.TradeNo,
                                PayChannel = (PayChannelEnum)(-1),
                                Status = 0,
                                IncomeFlag = payMode.IncomeFlag,
                                PointFlag = payMode.PointFlag,
                                ShiftId = BusinessConsts.Shift.Id,
                                ShiftNo = BusinessConsts.Shift.No,
                                ShiftName = BusinessConsts.Shift.Name,
                                CreateUser = BusinessConsts.Worker.No,
                                CreateDate = DateTimeUtil.GetNowFormat(),
                                Coupon = coupon,
                            };
                            // The pay is added before ApplyMoneyCoupon, so the business method can
                            // find the pay by its Id among the order's pays.
                            orderObject.Pays.Add(pay);
                            // Presumably spreads the coupon amount over the order's items. Its
                            // effect is not visible here beyond receiving both the order and the
                            // new pay.
                            MemberBusiness.Instance.ApplyMoneyCoupon(orderObject, pay);
                        }
                    }
                }
            }
            else
            {
                // With nothing selected, coupon tenders are cleared by CouponId, not by the
                // CouponNo test used above.
                orderObject.Pays.RemoveAll(x => x.No == "07" && !string.IsNullOrEmpty(x.CouponId));
            }
        }

        /// <summary>
        /// 打开钱箱点击
        /// </summary>
        private async Task OpenCashboxClick()
        {
            // The permission for the cash-drawer module is looked up first and passed to
            // MenuAction, which decides whether the drawer opens.
            await this.MenuAction(ModuleKeyCode.OpenCashBox, PermissionUtils.GetModulePermission(ModuleKeyCode.OpenCashBox));
        }

        /// <summary>
        /// 返回点击
        /// </summary>
        private async Task BackClick()
        {
            // Blocks leaving the dialog while a payment is being accepted.
            if (isAccepting) return;
            //有支付记录的要还原状态
            OrderBusiness.Instance.RestoreOnlinePayToInit(orderObject);
            // The online-pay state is restored before the form closes, so the order handed back
            // carries no half-finished online payments.
            await CloseForm();
            // The parent form gets the order back with an InputForm action, so it can resume
            // editing the same order.
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.InputForm, "返回", orderObject));
        }
    }
}
