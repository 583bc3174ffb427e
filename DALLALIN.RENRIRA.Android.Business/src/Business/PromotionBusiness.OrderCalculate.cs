/*
 * Spreads an order-level promotion across an order's lines by giving each eligible line a
 * PromotionItem that holds a per-line bargain price. Calculate switches on the promotion type.
 * 整单折扣 and 整单议价 scale each eligible line's price by the order rate and write the summed discount
 * back onto the PromotionOrder. 单品议价 and Manual split a fixed amount by each line's share, and the
 * last line takes the remainder. ordinaryVipReduce does the same split over a caller-supplied item
 * list, and only for the listed plan codes. Which lines qualify depends on row type, per-line
 * flags and line sales settings read from BusinessDataCache, and rounding leftovers are kept as
 * text in Ext1 of the first line's matching promotion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Business;

public partial class PromotionBusiness
{

    /// <summary>
    /// Mutates the order's lines and promotionOrder in place and returns nothing. itemList is read
    /// only by the ordinaryVipReduce branch; the other branches take their lines from
    /// orderObject.Items. Promotion types with no case here leave everything unchanged.
    /// </summary>
    public static void Calculate(OrderObject orderObject, PromotionOrder promotionOrder,
        List<OrderItem> itemList = null)
    {
        try
        {
            switch (promotionOrder.PromotionType)
            {
                case PromotionType.整单折扣:
                    // 捆绑明 rows are skipped, and only lines with ForeDiscount == 1 take part.
                    var items = orderObject.Items.FindAll(x => x.RowType != OrderRowType.捆绑明 && x.ForeDiscount == 1);
                    var rate = promotionOrder.DiscountRate;
                    decimal discountAmount = 0;
                    foreach (var item in items)
                    {
                        // A re-applied discount replaces the line's earlier one and starts from the undiscounted price.
                        if (item.Promotions.RemoveAll(x => x.PromotionType == promotionOrder.PromotionType) > 0) OrderBusiness.Calculate(item, false);
                        var promotion = NewPromotion(item, promotionOrder.PromotionType);
                        item.Promotions.Add(promotion);
                        promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                        promotion.Reason = promotionOrder.Reason;
                        // Example: Price 10.00 at rate 0.85 gives a BargainPrice of 8.50.
                        promotion.BargainPrice = (item.Price * rate).ToRound(2);
                        promotion.DiscountRate = rate;
                        promotion.Enabled = false;
                        promotion.RelationId = promotionOrder.Id;

                        // Refunded units carry no discount. Continuing the example, Quantity 3
                        // with RefundQuantity 1 leaves 2 units, which adds (10.00 - 8.50) * 2 =
                        // 3.00 to the order discount.
                        var quantity = item.Quantity - item.RefundQuantity;
                        discountAmount += ((item.Price - promotion.BargainPrice) * quantity).ToRound(2);
                    }
                    // DiscountAmount is overwritten with the total of the lines just priced, not
                    // added to it.
                    promotionOrder.DiscountAmount = discountAmount;
                    break;
                
                case PromotionType.整单议价:
                    var itemsC = orderObject.Items;
                    // Lines already carrying 整单立减 are excluded so the two order
                    // discounts do not stack.
                    itemsC = orderObject.Items.FindAll(x => !x.Promotions.Exists(y => y.PromotionType == PromotionType.整单立减) && x.RowType != OrderRowType.捆绑明);
                    // When this setting is "0", only ForeDiscount == 1 lines stay. For any other
                    // value, lines flagged against discount also take the bargain rate.
                    if (BusinessDataCache.Cache.GetLineSalesSetting("allow_order_bargin_for_bandiscount_product")=="0")
                    {
                        itemsC = itemsC.FindAll(x => x.ForeDiscount == 1);
                    }

                    string allow_order_discount_for_promotioned_product = BusinessDataCache.Cache.GetLineSalesSetting("allow_order_discount_for_promotioned_product");
                    // A missing or empty setting keeps lines that already have ordinaryVipReduce.
                    // Only the exact value "0" drops them.
                    if (!string.IsNullOrEmpty(allow_order_discount_for_promotioned_product) && allow_order_discount_for_promotioned_product.Equals("0"))
                    {
                        itemsC = itemsC.FindAll(x => !x.Promotions.Exists(y => y.PromotionType == PromotionType.ordinaryVipReduce));
                    }
                    var rateC = promotionOrder.DiscountRate;
                    decimal discountAmountC = 0;
                    foreach (var item in itemsC)
                    {
                        PromotionItem promotion = null;
                        //验证悬浮单优惠
                        if (item.Promotions != null)
                        {
                            // This mirrors the 整单折扣 branch: an earlier promotion of the same type
                            // is removed and the line is recalculated before the new promotion is
                            // added.
                            if (item.Promotions.Exists(x => x.PromotionType == promotionOrder.PromotionType))
                            {
                                item.Promotions.RemoveAll(x => x.PromotionType == promotionOrder.PromotionType);
                                OrderBusiness.Calculate(item, false);
                            }
                        }
                        promotion = NewPromotion(item, promotionOrder.PromotionType);
                        item.Promotions.Add(promotion);
                        promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                        promotion.Reason = promotionOrder.Reason;
                        promotion.BargainPrice = (item.Price * rateC).ToRound(2);
                        promotion.DiscountRate = rateC;
                        promotion.Enabled = false;
                        promotion.RelationId = promotionOrder.Id;

                        var quantity = item.Quantity - item.RefundQuantity;
                        discountAmountC += ((item.Price - promotion.BargainPrice) * quantity).ToRound(2);

                    }

                    promotionOrder.DiscountAmount = discountAmountC;
                    break;
                // 单品议价 and Manual share this branch. It apportions promotionOrder.DiscountAmount
                // rather than applying a rate.
                case PromotionType.单品议价://整单议价
                case PromotionType.Manual:
                    var itemsM = orderObject.Items;

                    //实付金额配置
                    string allow_manual_discount_for_product = BusinessDataCache.Cache.GetLineSalesSetting("allow_manual_discount_for_product");
                    // When no line carries SeasonPrice or BargainCombination, the setting is
                    // forced to "1". So "0" can only hold below when such lines exist.
                    var seasonalEvents = orderObject.Items.FindAll(x => x.Promotions.Exists(y => y.PromotionType == PromotionType.SeasonPrice || y.PromotionType == PromotionType.BargainCombination));
                    if (seasonalEvents == null || !seasonalEvents.Any())
                    {
                        allow_manual_discount_for_product = "1";
                    }
                    //可能优惠单品数量
                    var discount = orderObject.Items.FindAll(x => x.Promotions.Exists(y => y.PromotionType == PromotionType.整单立减));
                    decimal discounts = 0;
                    if (discount != null && discount.Count > 0)
                    {
                        //剔除已经在整单优惠减过的金额
                        discounts = discount.Sum(x => x.DiscountAmount);
                    }
                    // This subtracts what lines with 整单立减 already discount. Those lines
                    // are also excluded from itemsM below.
                    promotionOrder.DiscountAmount = promotionOrder.DiscountAmount - discounts;

                    itemsM = orderObject.Items.FindAll(x => !x.Promotions.Exists(y => y.PromotionType == PromotionType.整单立减) && x.RowType != OrderRowType.捆绑明);
                    // This uses a different setting key and the ForeBargain flag, unlike the
                    // ForeDiscount filter in 整单议价.
                    if (BusinessDataCache.Cache.GetLineSalesSetting("allow_order_bargin_for_banbargin_product") == "0")
                    {
                        itemsM = itemsM.FindAll(x => x.ForeBargain == 1);
                    }

                    string allow_order_discount_for_promotioned_productM = BusinessDataCache.Cache.GetLineSalesSetting("allow_order_discount_for_promotioned_product");
                    if (!string.IsNullOrEmpty(allow_order_discount_for_promotioned_productM) && allow_order_discount_for_promotioned_productM.Equals("0"))
                    {
                        itemsM = itemsM.FindAll(x => !x.Promotions.Exists(y => y.PromotionType == PromotionType.ordinaryVipReduce));
                    }
                    var amountRemain = promotionOrder.DiscountAmount;
                    decimal discountAmountM = 0;
                    //调整误差使用
                    int count = 0;
                    decimal bargainAmountM = 0;
                    //应收总和
                    var receivableAmountSum = itemsM.Sum(x => x.ReceivableAmount);
                    // With the setting at "0", a receivable sum above the target price and a
                    // seasonal or combination line present, the amount to spread becomes the gap.
                    // Example: receivable 120.00 and BargainPrice 100.00 give amountRemain 20.00.
                    if (allow_manual_discount_for_product == "0" && receivableAmountSum > promotionOrder.BargainPrice)
                    {
                        if (itemsM.Exists(X => X.Promotions.Exists(y => y.PromotionType == PromotionType.SeasonPrice || y.PromotionType == PromotionType.BargainCombination)))
                        {
                            amountRemain = receivableAmountSum - promotionOrder.BargainPrice;
                        }
                    }
                    // The absolute value of MalingAmount is added whatever its sign. For example,
                    // -0.30 adds 0.30 to the amount to spread.
                    amountRemain = amountRemain + Math.Abs(orderObject.MalingAmount);//加上抹零金额
                    foreach (var item in itemsM)
                    {
                        count++;
                        if (allow_manual_discount_for_product == "1")
                        {
                            // Under "1", SeasonPrice promotions are dropped so the manual price
                            // replaces them.
                            item.Promotions.RemoveAll(x => x.PromotionType == PromotionType.SeasonPrice);
                        }
                        decimal amount = 0;
                        // The last line in itemsM gets whatever the earlier shares did not use.
                        // This absorbs rounding and any share lost to lines outside itemsM.
                        if (count >= itemsM.Count)
                        {
                            amount = amountRemain - discountAmountM;
                        }
                        else
                        {
                            // Under "1" the share uses the line's Amount over the whole order's
                            // Amount, which can include lines not in itemsM. Otherwise it uses
                            // ReceivableAmount over the itemsM receivable sum. Example:
                            // amountRemain 10.00, Amount 30 of 100 gives 3.00.
                            var rateM = allow_manual_discount_for_product == "1" ? item.Amount / orderObject.Amount : item.ReceivableAmount / receivableAmountSum;
                            amount = OrderUtils.ToRound(amountRemain * rateM, 2);
                        }
                        // A line whose share is zero or negative, while the order discount is not
                        // negative, gets no promotion. Its whole ReceivableAmount counts toward
                        // the bargain total as it stands.
                        if (promotionOrder.DiscountAmount >= 0 && amount <= 0)
                        {
                            bargainAmountM += item.ReceivableAmount;
                        }
                        else
                        {
                            //单位价格
                            var quantityM = item.Quantity - item.RefundQuantity;
                            // The unit discount is kept to 4 decimals so that quantity times price
                            // stays close to the share. A zero remaining quantity (fully refunded)
                            // gets no unit discount.
                            var discountPriceM = quantityM == 0 ? 0 : (amount / quantityM).ToRound(4);//保存4位小数
                            item.Promotions.RemoveAll(x => x.PromotionType == promotionOrder.PromotionType);
                            var promotion = NewPromotion(item, promotionOrder.PromotionType);
                            promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                            promotion.Reason = promotionOrder.Reason;
                            // The price is taken from SalePrice, not Price as in the rate
                            // branches. Example: share 3.00 over 3 units gives a unit discount of
                            // 1.0000, so SalePrice 12.00 becomes 11.0000.
                            promotion.BargainPrice = item.SalePrice - discountPriceM;
                            bargainAmountM += OrderUtils.ToRound(promotion.BargainPrice * quantityM, 2);
                            item.Promotions.Add(promotion);
                            promotion.Enabled = false;
                            promotion.RelationId = promotionOrder.Id;
                            // This equals the unit discount times the remaining quantity, rounded
                            // to 2 places, so it can differ from the share by the 4-decimal
                            // rounding.
                            var discountAmountV = ((item.SalePrice - promotion.BargainPrice) * quantityM).ToRound(2);
                            discountAmountM += discountAmountV;
                        }
                    }
                    //金额重新调整
                    discountAmountM += promotionOrder.BargainPrice - bargainAmountM;
                    //调整到第一位
                    if (amountRemain - discountAmountM != 0)
                    {
                        if (itemsM.FirstOrDefault().Promotions.Any())
                        {
                            var promotions = itemsM.FirstOrDefault().Promotions.Where(t => t.PromotionType == promotionOrder.PromotionType).FirstOrDefault();
                            if (promotions != null)
                            {
                                promotions.Ext1 = (amountRemain - discountAmountM).ToString();
                            }

                        }
                    }
                    break;
                case PromotionType.ordinaryVipReduce:
                    // Only the plan codes listed below are apportioned. Any other PromotionPlan
                    // leaves the lines untouched.
                    switch (promotionOrder.PromotionPlan)
                    {
                        case "p_t_s_ryx":
                        case "b_t_s_ryx":
                        case "c_t_s_ryx":
                        case "p_d_s_fullmoney":
                        case "b_d_s_fullmoney":
                        case "c_d_s_fullmoney":
                        case "a_d_s_fullmoney":
                        case "p_d_s_fullquantity":
                        case "b_d_s_fullquantity":
                        case "c_d_s_fullquantity":
                        case "a_d_s_fullquantity":
                        case "p_f_s_singlensm":
                        case "p_f_s_doublensm":
                        case "b_f_s_singlensm":
                        case "b_f_s_doublensm":
                        case "c_f_s_singlensm":
                        case "c_f_s_doublensm":
                        case "a_f_s_singlensm":
                        case "a_f_s_doublensm":
                        case "c_d_m_rxz":
                        case "b_d_m_rxz":
                        case "p_d_m_rxz":
                        case "cab_d_m_fullquantity":
                        case "cab_d_m_fullmoney":
                        case "cob_d_m_fullquantity":
                        case "cob_d_m_fullmoney":
                        case "cab_t_m_ryx":
                        case "cob_t_m_ryx":
                        case "cab_f_m_npmgiftproduct":
                        case "cab_f_m_singlensm":
                        case "cab_f_m_doublensm":
                        case "cab_f_m_quantitygiftproduct":
                        case "cob_f_m_npmgiftproduct":
                        case "cob_f_m_singlensm":
                        case "cob_f_m_doublensm":
                        case "cob_f_m_quantitygiftproduct":
                        case "b_f_s_giftlowerproduct":
                        case "c_f_s_giftlowerproduct":
                        case "a_f_s_giftlowerproduct":
                        case "p_f_m_giftlowerproduct":
                        case "cab_f_m_giftlowerproduct":
                        case "cob_f_m_giftlowerproduct":
                        case "p_t_s_doubleprice":
                        case "c_t_s_doubleprice":
                        case "b_t_s_doubleprice":
                        case "p_t_s_tjzh":
                            // With no itemList there is nothing to spread over, so the branch ends
                            // without changes.
                            if (itemList == null)
                            {
                                break;
                            }
                            decimal discountAmountB = promotionOrder.DiscountAmount;
                            decimal discountAddAmount = 0;
                            int discountCount = 0;
                            // The shares use TotalAmount over the whole itemList, including 捆绑明
                            // rows, even though those rows are never priced.
                            var sumamount = itemList.Sum(x => x.TotalAmount);
                            foreach (var item in itemList)
                            {
                                // The counter also advances for 捆绑明 rows. The remainder branch
                                // therefore runs only when the final row in itemList is not a 捆绑明
                                // row.
                                discountCount++;
                                if (item.RowType != OrderRowType.捆绑明)
                                {
                                    decimal amount = 0;
                                    if (discountCount >= itemList.Count)
                                    {
                                        amount = discountAmountB - discountAddAmount;
                                    }
                                    else
                                    {
                                        var rateB = item.TotalAmount / sumamount;
                                        amount = DecimalUtils.ToRound(discountAmountB * rateB, 2) ;
                                    }
                                    if (amount > 0)
                                    {
                                        var quantity = item.Quantity - item.RefundQuantity;
                                        // The unit discount here is rounded to 2 places, not 4 as
                                        // in the Manual branch. Example: 5.00 over 3 units gives
                                        // 1.67.
                                        var discountPrice = DecimalUtils.ToRound(amount / quantity, 2);
                                        PromotionItem promotion = null;
                                        //验证悬浮单优惠
                                        if (item.Promotions != null)
                                        {
                                            if (item.Promotions.Exists(x => x.PromotionType == promotionOrder.PromotionType))
                                            {
                                                // Unlike the other branches, an existing promotion
                                                // of this type is reused and updated rather than
                                                // removed and rebuilt.
                                                promotion = item.Promotions.Find(x => x.PromotionType == promotionOrder.PromotionType);
                                            }
                                        }
                                        if (promotion == null)
                                        {
                                            promotion = NewPromotion(item, promotionOrder.PromotionType);
                                            item.Promotions.Add(promotion);
                                        }
                                        // These promotions are enabled and get the plan, schedule
                                        // and serial identifiers copied from the order promotion.
                                        // The rate and manual branches leave those unset.
                                        promotion.OnlineFlag = 1;
                                        promotion.Reason = promotionOrder.Reason;
                                        promotion.BargainPrice = item.SalePrice - discountPrice;
                                        promotion.Enabled = true;
                                        promotion.RelationId = promotionOrder.Id;
                                        promotion.PromotionId = promotionOrder.PromotionId;
                                        promotion.PromotionMode = promotionOrder.PromotionMode;
                                        promotion.ScopeType = promotionOrder.ScopeType;
                                        promotion.PromotionSn = promotionOrder.PromotionSn;
                                        promotion.PromotionPlan = promotionOrder.PromotionPlan;
                                        promotion.ScheduleId = promotionOrder.ScheduleId;
                                        promotion.ScheduleSn = promotionOrder.ScheduleSn;
                                        var item3 = item.Promotions.Where(x => x.PromotionType == promotion.PromotionType).FirstOrDefault();
                                        // item3 is the first promotion of this type on the line,
                                        // which is the one just set. With several rows its Amount
                                        // is the line total at the bargain price. With a single
                                        // row it is the whole order discount.
                                        if (item3 != null && itemList.Count > 1)
                                        {
                                             promotion.Amount = (item3.BargainPrice * item.Quantity).ToRound(2);
                                        }
                                        else
                                        {
                                            promotion.Amount = promotionOrder.DiscountAmount;
                                        
                                        }

                                        // The discount actually applied is rebuilt from prices, so
                                        // the last row's remainder absorbs the rounding from the
                                        // 2-place unit prices.
                                        discountAddAmount += DecimalUtils.ToRound((item.SalePrice - promotion.BargainPrice) * quantity, 2);


                                        if (item.AttendPromotions != null)
                                        {
                                            item.AttendPromotions.Clear();
                                        }
                                        // AttendPromotions is replaced with a DeepCloneByEmit copy
                                        // of this type's promotions on the line.
                                        item.AttendPromotions = ObjectCopyUtil.DeepCloneByEmit<List<PromotionItem>>(item.Promotions.FindAll(x => x.PromotionType == promotion.PromotionType));

                                        // This uses full Quantity, not Quantity minus
                                        // RefundQuantity. Other promotions are removed when any
                                        // of them differ from ordinaryVipReduce.
                                        if ((discountPrice * item.Quantity) > item.DiscountAmount)
                                        {
                                            if (item.Promotions.Exists(x => x.PromotionType != PromotionType.ordinaryVipReduce))
                                            {
                                                item.Promotions.RemoveAll(x => x.PromotionType != promotionOrder.PromotionType);
                                            }
                                        }
                                    }
                                }

                            }
                            // As in the Manual branch, any unapplied difference is recorded as
                            // text in Ext1 of the first itemList row's promotion, if that row has
                            // one of this type.
                            if (promotionOrder.DiscountAmount - discountAddAmount != 0)
                            {
                                var promotions = itemList.FirstOrDefault().Promotions.Where(t => t.PromotionType == promotionOrder.PromotionType).FirstOrDefault();
                                if (promotions != null)
                                {
                                    promotions.Ext1 = (promotionOrder.DiscountAmount - discountAddAmount).ToString();
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged and swallowed. Lines changed before the failure keep their
            // changes, and DiscountAmount may not yet be updated.
            LogUtil.Error(ex, "整单优惠分摊发生异常");
        }
    }
}
