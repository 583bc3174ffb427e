/*
 * Resets and prices order lines for a point-of-sale cart, and builds numbered business documents.
 * GenerateOrderItem clears a line's suit, flavor, gift and discount fields and sets the quantity's
 * sign from the cashier action. Calculate then works on that line in place: it applies promotions,
 * may swap in a cheaper attended promotion, prices flavor sub-items and rolls up totals, coupon
 * shares and paid amounts. Each Generate...No method joins a prefix digit, a local timestamp, the
 * POS number from BusinessDataCache and a four-digit sequence. GenerateSerialNumber keeps that
 * sequence as a per-key counter in the Config table and holds asyncLock while it reads, increments
 * and saves it.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 正在处理的订单
    /// </summary>
    public partial class OrderBusiness : BaseBusiness
    {
        /// <summary>
        /// 商品加入购物车
        /// </summary>
        /// <param name="orderObject"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public Tuple<bool, string, List<OrderItem>> GenerateOrderItem(OrderObject orderObject, ProductExt product, OrderItem master, bool quickQuantity = false)
        {
            // The result starts as a failure with an empty list. After a full reset, the list
            // holds just the master line.
            bool success = false;
            string message = string.Empty;
            List<OrderItem> result = new List<OrderItem>();
            try
            {
                // Clearing the suit fields and setting RowType to normal turns master into an
                // ordinary row, even if it was part of a suit before.
                master.SuitId = "";
                master.SuitAddPrice = 0;
                master.SuitQuantity = 0;
                master.SuitAmount = 0;
                master.RowType = OrderRowType.普通;
                master.DiscountAmount = 0;
                master.Underline = 1;

                //和菜谱
                master.Flavor = 0;

                //关联上级菜单
                master.ParentId = "";

                //订单归组
                master.Group = master.Id;

                master.Scheme = "";

                //口味金额
                master.FlavorAmount = 0;

                //口味折扣金额
                master.FlavorDiscountAmount = 0;

                //口味应收金额
                master.FlavorReceivableAmount = 0;

                //口味名称
                master.FlavorNames = "";

                //操作类型
                master.CashierAction = orderObject.CashierAction;

                // A refund action makes the quantity negative. A quantity of 0 becomes -1, and any
                // other value is negated, so 3 becomes -3.
                if (master.CashierAction == CashierAction.退货)
                {
                    if (master.Quantity == 0)
                    {
                        master.Quantity = -1;
                    }
                    else
                    {
                        master.Quantity = 0 - master.Quantity;
                    }
                }
                else if (master.Quantity == 0)
                {
                    // For other actions a zero quantity defaults to 1. With quickQuantity it stays
                    // 0 instead.
                    master.Quantity = 1;
                    if (quickQuantity)
                    {
                        master.Quantity = 0;
                    }
                }

                //退货数量
                master.RefundQuantity = 0;


                //赠送数量
                master.GiftQuantity = 0;
                //赠送原因
                master.GiftReason = string.Empty;

                master.IsPlusPrice = 0;

                // master is changed in place and also returned in the list, so the caller's object
                // holds the reset fields too.
                result.Add(master);
                success = true;
                message = "执行成功";

            }
            catch (Exception ex)
            {
                success = false;
                message = "单品点单处理发生异常";
                // Exceptions are logged and reported through the tuple rather than rethrown.
                // Because Add is the last step that can fail, result is empty in that case.
                LogUtil.Error(message + ex.Message);
            }
            return Tuple.Create(success, message, result);
        }

        /// <summary>
        /// The pay number is prefix 2, then yyMMddHHmm local time (ten digits), the POS number, and
        /// a four-digit sequence from the pay_no counter in the business group.
        /// </summary>
        public async Task<string> GeneratePayNo()
        {
            string Num = DateTime.Now.ToString("yyMMddHHmm");
            string PosNo = BusinessDataCache.Cache.Authc.PosNo;
            string Seq = await GenerateSerialNumber(4, "business", "pay_no");
            return string.Format("{0}{1}{2}{3}", 2, Num, PosNo, Seq);
        }


        /// <summary>
        /// The shift number uses the same layout with prefix 3 and its own shift_no counter.
        /// </summary>
        public async Task<string> GenerateShiftNo()
        {
            string Num = DateTime.Now.ToString("yyMMddHHmm");
            string PosNo = BusinessDataCache.Cache.Authc.PosNo;
            string Seq = await GenerateSerialNumber(4, "business", "shift_no");
            return string.Format("{0}{1}{2}{3}", 3, Num, PosNo, Seq);
        }

        /// <summary>
        /// The recharge, PLUS member recharge and gift card sale numbers all draw from the
        /// recharge_no counter. They differ only in their prefixes 5, 7 and 8, so one sequence
        /// advances across all three.
        /// </summary>
        public async Task<string> GenerateRechargeNo()
        {
            string Num = DateTime.Now.ToString("yyMMddHHmm");
            string PosNo = BusinessDataCache.Cache.Authc.PosNo;
            string Seq = await GenerateSerialNumber(4, "business", "recharge_no");
            return string.Format("{0}{1}{2}{3}", 5, Num, PosNo, Seq);
        }

        public async Task<string> GeneratePlusMemberRechargeNo()
        {
            string Num = DateTime.Now.ToString("yyMMddHHmm");
            string PosNo = BusinessDataCache.Cache.Authc.PosNo;
            string Seq = await GenerateSerialNumber(4, "business", "recharge_no");
            return string.Format("{0}{1}{2}{3}", 7, Num, PosNo, Seq);
        }

        public async Task<string> GenerateSaleGiftCardNo()
        {
            string Num = DateTime.Now.ToString("yyMMddHHmm");
            string PosNo = BusinessDataCache.Cache.Authc.PosNo;
            string Seq = await GenerateSerialNumber(4, "business", "recharge_no");
            return string.Format("{0}{1}{2}{3}", 8, Num, PosNo, Seq);
        }
        /// <summary>
        /// The deposit number uses a timestamp down to the second (yyMMddHHmmss, twelve digits) and
        /// prefix 9.
        /// </summary>
        public async Task<string> GenerateDepositNo()
        {
            string Num = DateTime.Now.ToString("yyMMddHHmmss");
            string PosNo = BusinessDataCache.Cache.Authc.PosNo;
            string Seq = await GenerateSerialNumber(4, "business", "deposit_no");
            return string.Format("{0}{1}{2}{3}", 9, Num, PosNo, Seq);
        }

        /// <summary>
        /// The deposit batch number has no prefix digit: just seconds-precision time, the POS
        /// number and the deposit_batch_no sequence.
        /// </summary>
        public async Task<string> GenerateDepositBatchNo()
        {
            string Num = DateTime.Now.ToString("yyMMddHHmmss");
            string PosNo = BusinessDataCache.Cache.Authc.PosNo;
            string Seq = await GenerateSerialNumber(4, "business", "deposit_batch_no");
            return string.Format("{0}{1}{2}", Num, PosNo, Seq);
        }

        /// <summary>
        /// 生成
        /// </summary>
        /// <returns></returns>
        public async Task<string> GenerateSerialNumber(int len, string group, string key)
        {
            // Holding asyncLock across the read, increment and save stops two concurrent callers
            // from reading the same stored value and issuing the same sequence.
            await asyncLock.WaitAsync();
            try
            {
                Config? configList = (await Query<Config>(x => x.Group == group && x.Keys == key)).FirstOrDefault();
                int tempSeq = 0;
                if (configList != null)
                {
                    // A stored value that fails to parse leaves tempSeq at 0. The counter wraps: a
                    // stored 9999 resets to 0, so the next value issued is 0001.
                    int.TryParse(configList.Values, out tempSeq);
                    if (tempSeq >= 9999)
                    {
                        tempSeq = 0;
                    }
                }
                else
                {
                    // The first use of a group and key creates a Config row with a snowflake id,
                    // so the first sequence issued is 1.
                    configList = new Config
                    {
                        Id = SnowFlakeUtil.GetId().ToString(),
                        TenantId = BusinessConsts.Worker.TenantId,
                        Group = group,
                        Keys = key
                    };
                }
                Interlocked.Increment(ref tempSeq);
                // The number is left-padded with zeros to len digits, so 7 with len 4 gives
                // "0007". Longer numbers are not truncated.
                string Seq = tempSeq.ToString().PadLeft(len, '0');
                configList.Values = Seq;
                await Save(configList);
                return Seq;

            }
            catch (Exception ex)
            {
                LogUtil.Error("生成系统流水号异常" + ex.Message);
                // On failure a fixed padded value is returned and nothing is saved. The finally
                // block still releases the lock.
                return "120".PadLeft(len, '0');
            }
            finally
            {
                asyncLock.Release();
            }
        }

        /// <summary>
        /// Recomputes every derived amount on an order line in place. With allOrder true, the
        /// line-sales setting allow_order_discount_for_promotioned_product equal to "1" makes the
        /// line ignore its attended promotions.
        /// </summary>
        public static void Calculate(OrderItem master, bool allOrder = false)
        {
            //销售金额
            master.Amount = ToRound(master.Quantity * master.SalePrice, 2);
            // Price restarts from SalePrice on each run, so repeated calls do not stack promotion
            // prices. CalculateItem adjusts it afterwards.
            master.Price = master.SalePrice;
            master.BargainReason = null;


            //实际应减的金额
            decimal _effectiveQuantity = master.Quantity - master.RefundQuantity;

            // The gift quantity is capped at quantity minus refunded quantity. For example,
            // quantity 5, refund 2 and gift 4 give an effective quantity of 3, so the gift
            // quantity becomes 3 and the gift amount is 3 × SalePrice.
            if (Math.Abs(master.GiftQuantity) > decimal.Zero)
            {
                //计算实际可赠数量=数量-退货数量
                decimal _giftQuantity = _effectiveQuantity > master.GiftQuantity ? master.GiftQuantity : _effectiveQuantity;
                LogUtil.Info($"扣除退菜后,可赠数量:{_giftQuantity}");
                string _greason = master.GiftReason;
                PromotionItem? _gift = null;
                //判断有没赠送对象


                if (master.Promotions != null && master.Promotions.Exists(x => x.PromotionType == PromotionType.赠送))
                {
                    LogUtil.Info($"已经赠送，重新修改赠送对象");
                    _gift = master.Promotions.Find(x => x.PromotionType == PromotionType.赠送);
                }
                else
                {
                    LogUtil.Info($"新建赠送对象");
                    _gift = PromotionBusiness.NewPromotion(master, PromotionType.赠送);
                    master.Promotions.Add(_gift);
                }
                LogUtil.Info($"赠送对象<{_gift}>");
                master.GiftQuantity = _giftQuantity;
                //计算赠品金额
                master.GiftAmount = ToRound(master.GiftQuantity * master.SalePrice, 2);
                //计算赠品后价格置为0
                master.Price = 0;
                // The gift promotion carries the whole gift amount as its discount, with a bargain
                // price of zero.
                _gift.Reason = _greason;
                _gift.BargainPrice = decimal.Zero;
                _gift.DiscountAmount = master.GiftAmount;
                _gift.CreateUser = BusinessConsts.Worker.No;
                _gift.CreateDate = DateTimeUtil.GetNowFormat();
            }
            else
            {
                //赠送数量
                master.GiftQuantity = decimal.Zero;
                master.GiftAmount = decimal.Zero;
                master.GiftReason = string.Empty;
                if (master.Promotions != null)
                {
                    if (master.Promotions.Exists(x => x.PromotionType == PromotionType.赠送))
                    {
                        master.Promotions.RemoveAll(x => x.PromotionType == PromotionType.赠送);
                    }
                 
                }
            }


            // A gift on the main item removes every non-gift promotion, so later steps see only
            // the gift.
            if (Math.Abs(master.GiftQuantity) > decimal.Zero && master.Promotions != null)
            {
                //主商品赠品动作与其他促销动作互斥
                master.Promotions.RemoveAll(x => x.PromotionType != PromotionType.赠送);
            }

            // IsPlusPrice is only ever set to 1 here, when the product carries the PLUS flag and a
            // PLUS member price promotion is present. Otherwise it keeps its earlier value.
            if (master.ProductExt != null && master.ProductExt.PlusFlag)
            {
                if (master.Promotions.Exists(x => x.PromotionType == PromotionType.PLUS会员价优惠))
                {
                    master.IsPlusPrice = 1;
                }
            }
            //应用促销方案
            if (master.Promotions != null && master.Promotions.Count > 0)
            {
                // Promotions are applied in CreateDate order. ToList iterates a new list, so
                // CalculateItem may change master.Promotions without breaking the loop.
                master.Promotions.OrderBy(x => x.CreateDate).ToList().ForEach(x =>
                {
                    CalculateItem(master, x);
                });
            }

            var promotions = master.AttendPromotions;
            if (allOrder)
            {
                //判断是否允许订单折扣，通用和单品会员互斥
                string promotion = BusinessDataCache.Cache.GetLineSalesSetting("allow_order_discount_for_promotioned_product");
                if (!string.IsNullOrEmpty(promotion) && promotion.Equals("1"))
                {
                    promotions = null;
                }
            }

            //计算优惠活动后价格
            if (promotions != null && promotions.Count > 0)
            {
                //优惠后过滤非启用促销
                List<PromotionItem> enablePromotions = promotions.FindAll(x => x.Enabled);

                if (enablePromotions != null && enablePromotions.Count > 0)
                {
                    var promotionDatas = enablePromotions.GroupBy(x => x.PromotionType);

                    //计算优惠率
                    PromotionItem? lastPromotion = null;
                    // lastPromotion ends up as the lowest-bargain-price entry of the last type
                    // group in first-appearance order, not the cheapest overall. For example,
                    // groups A:[8,6] and B:[7] pick 7.
                    foreach (var item in promotionDatas)
                    {
                        lastPromotion = item.ToList().OrderBy(x => x.BargainPrice).First();
                    }
                    // The attended promotion is considered only when its bargain price beats the
                    // current Price.
                    if (lastPromotion.BargainPrice < master.Price)
                    {


                        // A better attended promotion replaces the applied ones only when no
                        // order-member, recommend-coupon or bargain (whole-order bargain share)
                        // promotion is present; the price is reset first so CalculateItem starts
                        // from SalePrice.
                        if (master.Promotions?.Count(x => x.PromotionType == PromotionType.OrderMember || x.PromotionType == PromotionType.RecommendCoupon || x.PromotionType == PromotionType.单品议价) == 0)
                        {
                            // Applied promotions are discarded and Price resets to SalePrice, so
                            // CalculateItem applies the chosen promotion alone.
                            master.Promotions = new List<PromotionItem>();
                            master.Price = master.SalePrice;
                            master.BargainReason = null;
                            CalculateItem(master, lastPromotion);
                        }

                    }

                }
            }

            // Flavors are priced for every row type except bundle detail rows.
            if (master.Flavors != null && master.RowType != OrderRowType.捆绑明)
            {
                //计算子菜谱
                master.Flavors.ForEach(x =>
                {
                    // Flavor quantity follows the effective quantity. For example, BaseQuantity 2
                    // with an effective quantity of 3 gives 6. At a price of 1.5, QtyFlag 2
                    // charges 3 × 1.5 = 4.50, QtyFlag 3 charges 6 × 1.5 = 9.00, and any other flag
                    // charges 0.
                    x.OrderItemQuantity = _effectiveQuantity;
                    x.Quantity = x.BaseQuantity * x.OrderItemQuantity;
                    //计价方式 1不计价,2按主菨数量,3按子菜数量 
                    switch (x.QtyFlag)
                    {
                        case 1:
                            x.Amount = 0;
                            break;
                        case 2:
                            x.Amount = ToRound(x.OrderItemQuantity * x.Price, 2);
                            break;
                        case 3:
                            x.Amount = ToRound(x.Quantity * x.Price, 2);
                            break;
                        default:
                            x.Amount = 0;
                            break;
                    }
                });
                //口味信息
                master.FlavorNames = (master.Flavors == null || master.Flavors.Count == 0) ? "" : string.Join(",", master.Flavors.ConvertAll<string>(m => m.ToString()).ToArray());
                //口味原价总金额
                master.FlavorAmount = master.Flavors?.Sum(x => x.Amount) ?? 0;
                //口味优惠金额
                master.FlavorDiscountAmount = master.Flavors?.Sum(x => x.DiscountAmount) ?? 0;
                //口味应收总金额
                master.FlavorReceivableAmount = master.Flavors?.Sum(x => x.ReceivableAmount) ?? 0;
            }

            //优惠信息
            master.PromotionInfo = (master.Promotions == null || master.Promotions.Count == 0) ? "" : string.Join(",", master.Promotions.ConvertAll<string>(m => m.ToDescString()).ToArray());

            //优惠最后的折扣金额
            if (master.Promotions != null && master.Promotions.Any())
            {
                // Only the last promotion in the list sets DiscountAmount; amounts are not summed.
                // If that last promotion is an order member or recommend coupon, promotions of
                // every other type are removed.
                var lastPromotion = master.Promotions.LastOrDefault();
                if (lastPromotion.PromotionType == PromotionType.OrderMember || lastPromotion.PromotionType == PromotionType.RecommendCoupon)
                {
                    //会员/推荐券与商品促销活动活动不共享
                    master.Promotions.RemoveAll(x => x.PromotionType != lastPromotion.PromotionType);
                }
                master.DiscountAmount = lastPromotion.DiscountAmount;
            }
            else
            {
                master.DiscountAmount = decimal.Zero;
            }

            // Both branches compute the same receivable: amount minus discount.
            if (master.JoinType == OrderItemJoinType.Merge)
            {
                master.ReceivableAmount = master.Amount - master.DiscountAmount;
            }
            else
            {
                //计算应收=主商品销售金额-促销后
                master.ReceivableAmount = master.Amount - master.DiscountAmount;
            }
            //退货增强

            if (master.CashierAction == CashierAction.退货 && master.JoinType == OrderItemJoinType.Merge)
            {
                // For a merged refund line, Amount becomes the negated LabelAmount. The exception
                // is a line that has a promotion with that reason text or an online flag of 1. The
                // receivable is then forced negative in every case.
                if (!master.Promotions.Exists(x => x.Reason == "以秤内价格为准" || x.OnlineFlag==1))
                {
                    master.Amount = 0 - Math.Abs(master.LabelAmount);
                }
                //整单退货/合并单退货不需要算折扣
                master.ReceivableAmount = 0 - Math.Abs(master.ReceivableAmount);
            }

            //主商品折扣率
            master.DiscountRate = master.Amount == decimal.Zero ? decimal.Zero : ToRound(master.DiscountAmount / master.Amount, 4);

            //包含口味信息的总的销售金额=商品销售金额+口味总金额
            master.TotalAmount = master.Amount + master.FlavorAmount;
            //包含口味信息的优惠金额=商品优惠金额+口味优惠总金额
            master.TotalDiscountAmount = master.DiscountAmount + master.FlavorDiscountAmount;
            //包含口味信息的应收金额=商品应收金额+口味优惠总金额
            master.TotalReceivableAmonut = master.ReceivableAmount + master.FlavorReceivableAmount;

            //优惠券金额
            master.CouponAmount = master.ItemPayList.FindAll(x => x.No == BusinessConsts.PAYMODE_CODE_COUPON).Sum(x => x.ShareAmount);

            //扣减优惠券后的应收金额
            master.TotalReceivableRemoveCouponAmount = master.TotalReceivableAmonut - master.CouponAmount;



            //优惠券最低消费金额
            master.ShareCouponLeastCost = master.ItemPayList.FindAll(x => x.No == BusinessConsts.PAYMODE_CODE_COUPON)?.Sum(x => x.ShareCouponLeastCost) ?? 0;


            //扣减优惠券最低消费金额后的应收金额
            master.TotalReceivableRemoveCouponLeastCost = master.TotalReceivableAmonut - master.ShareCouponLeastCost;

            //实付金额为类型为收款
            List<PayMode>? payModeList = BusinessDataCache.Cache.PayTypes;
            // RealPayAmount sums the shares of pay modes whose IncomeFlag is 1. When PayTypes is
            // null, the previous value is left unchanged.
            if (payModeList != null)
            {
                master.RealPayAmount = master.ItemPayList.FindAll(x => payModeList.FirstOrDefault(y => y.No == x.No && y.IncomeFlag == 1) != null).Sum(x => x.ShareAmount);
            }

            //包含口味信息的主商品折扣率
            master.TotalDiscountRate = master.TotalAmount == decimal.Zero ? decimal.Zero : ToRound(master.TotalDiscountAmount / master.TotalAmount, 4);


            //全部折扣
            master.CartDiscount = master.TotalDiscountAmount;


            //计算折扣后价格
            master.DiscountPrice = master.Price;
            //计算抹零金额
            master.MalingAmount = master.Promotions == null || master.Promotions.Count == 0 ? decimal.Zero : master.Promotions.FindAll(x => x.PromotionType == PromotionType.抹零分摊).Sum(x => x.DiscountAmount);

            ((BaseEntity)master).ModifyUser = BusinessConsts.Worker.No;
            ((BaseEntity)master).ModifyDate = DateTimeUtil.GetNowFormat();
        }


        /// <summary>
        /// Returns true when the item is not weight-priced. Otherwise it returns true only for an
        /// attended promotion with the "直接特价" reason, or for a member level promotion among the
        /// applied ones.
        /// </summary>
        public static bool SkipWeigthPrice(OrderItem orderItem)
        {
            //是否计价
            if (orderItem.WeightFlag == 0)
            {
                return true;
            }

            //是否存在直接特价和会员优惠
            if (orderItem.AttendPromotions == null || orderItem.AttendPromotions.Count == 0)
            {
                // Both promotion lists being empty means no promotion overrides the weight price,
                // so the answer is false. For example, WeightFlag 1 with no promotions returns
                // false.
                if (orderItem.Promotions == null || orderItem.Promotions.Count == 0)
                {
                    return false;
                }
            }
            //直接特价判断
            if (orderItem.AttendPromotions != null && orderItem.AttendPromotions.Exists(t => t.Reason == "直接特价"))
            {
                return true;
            }
            if (orderItem.Promotions != null)
            {
                // With no direct special price, the result depends only on whether a member level
                // promotion has been applied.
                return orderItem.Promotions.Exists(t => t.PromotionType == PromotionType.会员等级优惠);
            }

            return false;
        }
    }


}
