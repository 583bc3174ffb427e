/*
 * Performs settlement-stage work for a sales order: it sends an electronic receipt through the
 * remote API, turns per-line deposit quantities into a saved and printed deposit order, awards
 * member points, and checks an order's totals before settlement. The receipt and validation
 * methods report failure through a Tuple whose first item is the success flag and second a
 * message, rather than throwing. Deposit saving is serialized on a static semaphore, and the
 * member lookup in point calculation runs under asyncLock. A failed point top-up stores the member
 * as JSON in a pay log, and a later point calculation for the same trade number reads it back to
 * recover the member.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class OrderBusiness : BaseBusiness
    {
        /// <summary>
        /// 开线程发送支付结果信息
        /// </summary>
        public async Task<Tuple<bool, string, Dictionary<string, object>>> SendOrderTicket(OrderObject orderObject)
        {
            Tuple<bool, string, Dictionary<string, object>> result = null;
            try
            {
                // Any exception from the API call, the serialization or the logging is handled by
                // the catch below, which returns false with a fixed message and null data.
                var res = await new CommonApi().EOrderSend(orderObject);
                var ress = JsonUtils.Serialize(res);
                LogUtil.Info($"订单<{orderObject.TradeNo}>发送电子小票返回结果：" + ress);
                // Only Code 0 counts as success, and only then is Data returned. Any other code
                // passes the server's Msg through with null data.
                if (res.Code == 0)
                {
                    result = new Tuple<bool, string, Dictionary<string, object>>(true, res.Msg, res.Data);
                }
                else
                {
                    result = new Tuple<bool, string, Dictionary<string, object>>(false, res.Msg, null);
                }
                LogUtil.Info($"订单<{orderObject.TradeNo}>发送电子小票返回结果：" + JsonUtils.Serialize(res));
            }
            catch (Exception ex)
            {
                result = new Tuple<bool, string, Dictionary<string, object>>(false, "发送电子小票发生异常", null);
                LogUtil.Error(ex, "发送电子小票发生异常");
            }

            return result;
        }

        /// <summary>
        /// 保存订单
        /// </summary>
        private async Task SaveDepositOrder(OrderObject orderObject)
        {
            // The lock serializes deposit saving. It is taken before the clone and released in
            // finally, so a failure in any later step still releases it. It is not asyncLock: the
            // deposit numbers below take asyncLock themselves (GenerateSerialNumber).
            await depositLock.WaitAsync();            
            // The work runs on a deep clone taken after the lock is acquired, so this method reads
            // a snapshot and does not write to the caller's orderObject.
            var order = ObjectCopyUtil.DeepCloneByEmit(orderObject);
            try
            {
                //生成寄存单
                var depositNo = await GenerateDepositNo();
                // One timestamp is shared by the header's SetDate and every item's HappendTime, so
                // all rows of one deposit order carry the same time.
                var depositTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                var totalQuantity = 0M;
                var orderItems = new List<DepositOrderItem>();
                foreach (var item in order.Items)
                {
                    // Only lines with a positive deposit quantity become deposit items, and zero
                    // or negative quantities are skipped. Every item shares depositNo but gets its
                    // own batch number.
                    if (item.DepositQuantity > 0)
                    {
                        totalQuantity += item.DepositQuantity;
                        DepositOrderItem orderItem = new DepositOrderItem();
                        orderItem.ClientOrderId = order.Id;
                        orderItem.ClientTradeNo = order.TradeNo;
                        orderItem.DepositNo = depositNo;
                        orderItem.BusinessNo = await GenerateDepositBatchNo();
                        orderItem.HappendTime = depositTime;
                        // This reads order.Member.Id. If the order has no member, the exception is
                        // raised inside the try and logged by the catch, nothing is saved or
                        // printed, and the lock is still released.
                        orderItem.MemberId = order.Member.Id;
                        orderItem.MemberName = order.MemberName;
                        orderItem.StoreId = order.StoreId;
                        orderItem.StoreNo = order.StoreNo;
                        orderItem.StoreName = order.StoreName;
                        orderItem.WorkerId = BusinessConsts.Worker.Id;
                        orderItem.WorkerNo = order.WorkerNo;
                        orderItem.WorkerName = order.WorkerName;
                        orderItem.ProductId = item.ProductId;
                        orderItem.ProductNo = item.BarCode;
                        orderItem.ProductName = item.ProductName;
                        orderItem.SpecId = item.SpecId;
                        orderItem.SpecName = item.SpecName;
                        // Each item quantity is rounded on its own, while the header total at the
                        // end is summed from the unrounded quantities and rounded once.
                        orderItem.Quantity = ToRound(item.DepositQuantity);
                        orderItems.Add(orderItem);
                    }
                }
                // When no line has a deposit quantity, nothing is saved or printed, the upload
                // flag is left as it was, and only the lock release runs.
                if (orderItems.Count > 0)
                {
                    var depositOrder = new DepositOrder();
                    depositOrder.Id = SnowFlakeUtil.GetIdStr();
                    depositOrder.TenantId = BusinessDataCache.Cache.Authc.TenantId;
                    depositOrder.OrderId = order.Id;
                    depositOrder.TradeNo = order.TradeNo;
                    depositOrder.OrderNo = depositNo;
                    depositOrder.TotalQuantity = ToRound(totalQuantity);
                    depositOrder.StoreId = order.StoreId;
                    depositOrder.StoreNo = order.StoreNo;
                    depositOrder.StoreName = order.StoreName;
                    depositOrder.MemberId = order.Member.Id;
                    depositOrder.MemberName = order.MemberName;
                    depositOrder.Mobile = order.Member.Mobile;
                    depositOrder.CardNo = order.MemberNo==null? null : order.MemberNo;
                    depositOrder.CardfaceNo = order.CardFaceNo == null ? null : order.CardFaceNo;
                    depositOrder.WorkerId = BusinessConsts.Worker.Id;
                    depositOrder.WorkerNo = order.WorkerNo;
                    depositOrder.WorkerName = order.WorkerName;
                    depositOrder.PosNo = order.PosNo;
                    depositOrder.SetDate = depositTime;
                    depositOrder.Items = orderItems;
                    depositOrder.OrderJson = JsonUtils.Serialize(orderItems);
                    LogUtil.Info($"订单[{ order.TradeNo }]  开始保存寄存订单[{ depositOrder.OrderNo }]");
                    await Save(depositOrder);
                    LogUtil.Info($"订单[{ order.TradeNo }]  寄存订单[{ depositOrder.OrderNo }]保存成功！");
                    LogUtil.Info($"订单[{ order.TradeNo }]  寄存订单[{ depositOrder.OrderNo }]保存成功");
                    // This flag is set only after Save completes. If Save throws, the catch is
                    // reached first and the flag keeps its previous value.
                    BusinessConsts.UploadDepositData4Order = true; //开启上传寄存信息
                    //打印寄存小票
                    LogUtil.Info($"寄存订单[{ depositOrder.OrderNo }]开始打印" );
                    // Printing is awaited while the lock is held, so the next deposit save waits
                    // for the print to finish. A print failure lands in the same catch as a save
                    // failure, after the order has already been saved and flagged.
                    await Task.Run(async () =>
                    {
                        depositOrder.Items = orderItems;
                        await PrintHelper.PrintDepositTicket(PrintTicketEnum.寄存单, "寄存单", depositOrder);
                    });
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error($"订单[{ order.TradeNo }]寄存订单[order.OrderNo]失败[{ex}]");
            }
            finally
            {
                depositLock.Release();
            }
        }

        /// <summary>
        /// Static with a count of 1, so only one deposit save runs at a time across all
        /// OrderBusiness instances.
        /// </summary>
        private static readonly SemaphoreSlim depositLock = new SemaphoreSlim(1);

        /// <summary>
        /// 计算订单积分
        /// </summary>
        public async Task CalculatePoint(OrderObject orderObject)
        {
            //积分计算
            var point = 0M;
            // Tops up member points after settlement. currentMemberPay is true when a card payment
            // used the order's own member card, and such orders get no points here.
            var currentMemberPay = orderObject.Pays.Exists(x => x.No == BusinessConsts.PAYMODE_CODE_CARD && x.CardNo == orderObject.MemberNo);
            OnLinePayLog log = null;//优先用异步扫描去匹配会员信息，如果不为空将其重新设置到订单中去
            // The member is recovered only when the order has none. The pay log found here is kept
            // even if it is not used for recovery, and it is reused below as the log to update.
            if (orderObject.Member == null)
            {
                await asyncLock.WaitAsync();
                try
                {
                    log = await Get<OnLinePayLog>(x => x.TradeNo == orderObject.TradeNo);//没找到啥都不用做
                    if (log != null)
                    {
                        try
                        {
                            // Only a member-card log in the failed state is used. Its StatusDesc
                            // holds the member JSON written by the failure branch below. Parse
                            // errors are ignored, the member stays null, and the point step is
                            // skipped.
                            if (log.BusType == OnLinePayBusTypeEnum.会员卡支付 && log.PayStatus == OnLinePayPayStatusEnum.支付失败)
                            {
                                var member = JsonUtils.Deserialize<Member>(log.StatusDesc);
                                if (member != null)
                                    orderObject.Member = member;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                finally
                {
                    asyncLock.Release();
                }
            }

            // Points are awarded only when all three hold: the order was not paid with the
            // member's own card, AddPoint is not already positive (so a repeat call after a
            // successful top-up does nothing), and a member is known.
            if (!currentMemberPay && orderObject.AddPoint <= 0 && orderObject.Member != null)
            {
                var defaultMemberCard = orderObject.Member.DefaultCard;
                // If the rule call reports failure (Item1 false), point stays 0 and the zero-point
                // branch runs.
                Tuple<bool, string, decimal> pointRuleRes = await MemberBusiness.Instance.CalculateMemberOrderPoint(orderObject.Member, orderObject);
                if (pointRuleRes.Item1)
                {
                    point = pointRuleRes.Item3;
                }

                if (point > 0)
                {
                    //会员卡充值积分
                    int pointInt = decimal.ToInt32(point * 100);
                    // The point is sent in hundredths: 12.5 becomes 1250. decimal.ToInt32
                    // truncates, so 12.345 becomes 1234. The pay number joins the store code and
                    // trade number with an underscore, for example A1 and 123 give A1_123.
                    string payNo = string.Format("{0}_{1}", BusinessConsts.Store.Code, orderObject.TradeNo);
                    var onlinePayLogId = string.Empty;
                    // A new pay log is created only if none was found above. This is always the
                    // case when the order already had a member on entry, because the lookup is
                    // skipped then. Otherwise the existing log's id is reused, so a retry updates
                    // the same record.
                    if (log == null)
                        onlinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.会员卡支付, orderObject.TradeNo, payNo, 0, point, orderObject.MemberNo, PayChannelEnum.None, BusinessConsts.PAYMODE_CODE_CARD, "消费积分充值", null, "");
                    else
                        onlinePayLogId = log.Id;
                    // The default card's number is used, or null if the member has no default
                    // card.
                    var memberNo = defaultMemberCard?.CardNo;
                    // TotalAmount is 0, so this consumption carries only points.
                    MemberTradePayResponse pointRes = await MemberBusiness.Instance.MemberConsume(new MemberCardPayEntity
                    {
                        TradeNo = payNo,
                         MemberId = orderObject.Member.Id,
                        Mobile = null,
                        CardNo = memberNo,
                        IsNoPwd = false,
                        Passwd = "123456",
                        TotalAmount = 0,
                        PointValue = pointInt
                    });
                    // Any non-null response is treated as success. The order's point fields are
                    // filled from the response and converted from fen to yuan, for example
                    // PointValue 1250 becomes 12.5.
                    if (pointRes != null)
                    {
                        if (!string.IsNullOrWhiteSpace(onlinePayLogId))
                            await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.支付成功, pointRes.Status.ToString(), pointRes.VoucherNo);

                        orderObject.AddPoint = DecimalUtils.Fen2Yuan(pointRes.PointValue);
                        orderObject.PrePoint = DecimalUtils.Fen2Yuan(pointRes.PrePoint);
                        orderObject.AftPoint = DecimalUtils.Fen2Yuan(pointRes.AftPoint);
                        orderObject.AftAmount = DecimalUtils.Fen2Yuan(pointRes.AftAmount);
                        LogUtil.Info($"订单[{orderObject.TradeNo}]充值积分[{orderObject.AddPoint}]成功");
                    }
                    else
                    {
                        // On failure the member is stored as JSON in the log, which the member
                        // recovery step above can read back on a later call for the same trade
                        // number.
                        if (!string.IsNullOrWhiteSpace(onlinePayLogId))
                            await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.支付失败, JsonUtils.Serialize(orderObject.Member));
                        LogUtil.Error($"订单[{orderObject.TradeNo}]充值积分失败");
                    }
                }
                else
                {
                    // With zero points and no point-pay payment, the order records no added points
                    // and the member's current total as both before and after. If a point-pay
                    // payment exists, the fields are left as they are.
                    var hasAddPoint = orderObject.Pays.Exists(x => x.No == BusinessConsts.PAYMODE_CODE_POINTPAY);//支付宝口碑储值,没有进行积分规则赠送积分
                    if (!hasAddPoint)
                    {
                        orderObject.AddPoint = 0;
                        orderObject.PrePoint = orderObject.Member.TotalPoint;
                        orderObject.AftPoint = orderObject.Member.TotalPoint;
                        if (defaultMemberCard != null)
                            orderObject.AftAmount = defaultMemberCard.TotalAmount;
                    }
                }
            }
        } 

        /// <summary>
        /// Checks the order's totals and returns the first mismatch with the field name, or true.
        /// All comparisons use exact decimal equality. Rows of type 捆绑明 are left out of the order
        /// sums and the per-line checks, but they are counted in ItemCount.
        /// </summary>
        public Tuple<bool, string> OrderObjectCheckBeforSettle(OrderObject orderObject)
        {
            //开始逐行校验--金额相关，false
            var tempAll = orderObject.Pays.Sum(x => x.ChangeAmount);
            // The change, over and paid amounts must each equal the sum of that field over the
            // payments.
            if (orderObject.ChangeAmount != tempAll)
                return new Tuple<bool, string>(false, "订单找零金额<changeAmount>错误");
            tempAll = orderObject.Pays.Sum(x => x.OverAmount);
            if (orderObject.OverAmount != tempAll)
                return new Tuple<bool, string>(false, "订单溢收金额<overAmount>错误");
            tempAll = orderObject.Pays.Sum(x => x.PaidAmount);
            if (orderObject.PaidAmount != tempAll)
                return new Tuple<bool, string>(false, "订单实收金额<paidAmount>错误");
            var paidAll = tempAll;
            tempAll = orderObject.Items.FindAll(x => x.RowType != OrderRowType.捆绑明).Sum(x => x.TotalDiscountAmount);
            if (orderObject.DiscountAmount != tempAll)
                return new Tuple<bool, string>(false, "订单优惠金额<discountAmount>错误");
            // The receivable amount includes freight and is rounded to 2 places. The received
            // amount must equal the summed paid amount.
            tempAll = ToRound(orderObject.Items.FindAll(x => x.RowType != OrderRowType.捆绑明).Sum(x => x.TotalReceivableAmonut) + orderObject.FreightAmount, 2);
            if (orderObject.ReceivableAmount != tempAll)
                return new Tuple<bool, string>(false, "订单应收金额<receivableAmount>错误");
            if (orderObject.ReceivedAmount != paidAll)
                return new Tuple<bool, string>(false, "订单已收金额<receivedAmount>错误");
            tempAll = orderObject.Items.FindAll(x => x.RowType != OrderRowType.捆绑明).Sum(x => x.TotalAmount);
            if (orderObject.Amount != tempAll)
                return new Tuple<bool, string>(false, "订单消费金额<totalAmount>错误");

            // Non-weighted quantities are summed and rounded up, and each weighted row counts as
            // one. For example, 1 and 2.5 plus two weighted rows give 4 + 2 = 6. For a return, 移
            // -1 and -2.5 give Math.Ceiling(-3.5) = -3, and the weighted count is negated to -2,
            // for -5.
            var quantityInt = (decimal)Math.Ceiling(orderObject.Items.FindAll(x => x.RowType != OrderRowType.捆绑明 && x.WeightFlag == 0).Sum(m => m.Quantity));
            //称重类的商品只按商品进行统计，不计算数量
            var weightCnt = orderObject.Items.Count(x => x.RowType != OrderRowType.捆绑明 && x.WeightFlag == 1);
            if (orderObject.CashierAction == CashierAction.退货)
                weightCnt = 0 - weightCnt;
            if (orderObject.TotalQuantity != (quantityInt + weightCnt))
                return new Tuple<bool, string>(false, "订单商品总数<totalQuantity>错误");

            // ItemCount must equal every row, bundle rows included.
            if (orderObject.ItemCount != orderObject.Items.Count)
                return new Tuple<bool, string>(false, "订单商品明细行数<itemCount>错误");

            //再次校验订单明细
            foreach (var item in orderObject.Items)
            {
                if (item.RowType != OrderRowType.捆绑明)
                {
                    var productName = item.ProductName + item.SpecName; //此处根据需求计算，可能是：产品+规格，也可能是：产品-款号

                    // For example, 9.99 × 3 = 29.97. Package lines skip this check and the three
                    // derived checks below, but they are still checked for discount, flavor, gift
                    // and total discount.
                    var amountTemp = ToRound((item.SalePrice * item.Quantity), 2);
                    if (amountTemp != item.Amount && item.JoinType != OrderItemJoinType.Package)
                        return new Tuple<bool, string>(false, "商品" + productName + "<amount>错误");
                    var totalDiscountAmountTemp = 0M;
                    // The expected discount is the last promotion's DiscountAmount, or 0 when
                    // there are no promotions.
                    if (item.Promotions != null && item.Promotions .Any())
                        totalDiscountAmountTemp = item.Promotions.LastOrDefault().DiscountAmount;//商品子项只保留最后一个，其余合并到最后一个里面，所以使用LastOrDefault取出
                    if (item.DiscountAmount != totalDiscountAmountTemp)
                        return new Tuple<bool, string>(false, "商品" + productName + "<DiscountAmount>错误");
                    // A null Flavors list counts as 0 for all three flavor sums.
                    var flavorAmount = item.Flavors?.Sum(x => x.Amount) ?? 0;
                    if (item.FlavorAmount != flavorAmount)
                        return new Tuple<bool, string>(false, "商品" + productName + "<flavorAmount>错误");
                    var flavorDiscountAmount = item.Flavors?.Sum(x => x.DiscountAmount) ?? 0;
                    if (item.FlavorDiscountAmount != flavorDiscountAmount)
                        return new Tuple<bool, string>(false, "商品" + productName + "<flavorDiscountAmount>错误");
                    var flavorReceivableAmount = item.Flavors?.Sum(x => x.ReceivableAmount) ?? 0;
                    if (item.FlavorReceivableAmount != flavorReceivableAmount)
                        return new Tuple<bool, string>(false, "商品" + productName + "<flavorReceivableAmount>错误");
                    var giftAmount = ToRound(item.GiftQuantity * item.SalePrice, 2);
                    if (item.GiftAmount != giftAmount)
                        return new Tuple<bool, string>(false, "商品" + productName + "<giftAmount>错误");
                    // Worked example: amount 29.97, discount 2, flavor 1 and flavor discount 0.5
                    // need Receivable 27.97, TotalAmount 30.97, TotalDiscountAmount 2.5 and
                    // TotalReceivable 28.47.
                    if (item.JoinType != OrderItemJoinType.Package)
                    {
                        if (item.ReceivableAmount != (amountTemp - totalDiscountAmountTemp))
                            return new Tuple<bool, string>(false, "商品" + productName + "<receivableAmount>错误");
                        if (item.TotalAmount != (amountTemp + flavorAmount))
                            return new Tuple<bool, string>(false, "商品" + productName + "<totalAmount>错误");
                        if (item.TotalReceivableAmonut != (amountTemp + flavorAmount - item.TotalDiscountAmount))
                            return new Tuple<bool, string>(false, "商品" + productName + "<totalReceivableAmonut>错误");
                    }
                    if (item.TotalDiscountAmount != (totalDiscountAmountTemp + flavorDiscountAmount))
                        return new Tuple<bool, string>(false, "商品" + productName + "<totalDiscountAmount>错误");
                }
            }
            return new Tuple<bool, string>(true, "校验通过");
        }
    }
}
