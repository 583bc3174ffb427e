/*
 * Applies one PromotionItem to one OrderItem. It records the item's starting price and gross
 * amount on the promotion, rewrites the item's Price to the promotion's price, and fills in the
 * promotion's discount, discount rate and receivable amount. A switch on PromotionType picks the
 * formula. Offline and ordinaryVipReduce go through a second switch on PromotionPlan, and only the
 * listed plan codes are processed. Every handled case stamps the promotion with the current worker
 * number and a formatted time. Both objects are changed in place, so a second call with the same
 * item starts from the already rewritten Price.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

using System;

namespace DALLALIN.RENRIRA.Android.Business;

public partial class OrderBusiness:BaseBusiness
{
    /// <summary>
    /// Neither argument is null-checked, so both must be non-null. Unhandled types and plans fall
    /// to a default and leave both objects unchanged.
    /// </summary>
    private static void CalculateItem(OrderItem master, PromotionItem promotion)
    {
        switch (promotion.PromotionType)
        {
            case PromotionType.单品折扣:
            case PromotionType.整单折扣://整单折扣分摊到商品
            case PromotionType.PartRetailAdvancePayment:
            case PromotionType.None:
                // The quantity is net of refunds. For example, Quantity 5 with RefundQuantity 2
                // gives 3.
                decimal quantity = (master.Quantity - master.RefundQuantity);
                LogUtil.Info($"参与折扣的数量<{quantity}>,折扣率<{promotion.DiscountRate}>");

                // This reads master.Price before it is overwritten two lines below. Swapping the
                // two steps would base Amount on the promotion price. For example, 3 × 10.00 gives
                // 30.00.
                promotion.Amount = (quantity * master.Price).ToRound(2);
                promotion.Price = master.Price;

                // In this branch the new price is rounded to two places. Several later cases
                // assign BargainPrice unrounded.
                master.Price = promotion.BargainPrice.ToRound(2);

                // The discount is measured against the item's existing Amount, which this method
                // does not recompute. With Amount 30, BargainPrice 8 and quantity 3, the discount
                // is 30 − 24 = 6.
                if (master.JoinType == OrderItemJoinType.FixPrice)
                {
                    promotion.DiscountAmount = master.Amount - (promotion.BargainPrice * quantity).ToRound(2);
                }
                else
                {
                    promotion.DiscountAmount = master.Amount - (promotion.BargainPrice * quantity).ToRound(2);
                }

                // Only the zero-SalePrice case is handled here. Otherwise the promotion keeps
                // whatever DiscountRate it already carried.
                if (master.SalePrice == 0)
                {
                    promotion.DiscountRate = 0;
                }

                // Continuing the example, the receivable is 30 − 6 = 24, taken from master.Amount
                // rather than promotion.Amount.
                promotion.ReceivableAmount = master.Amount - promotion.DiscountAmount;
                promotion.ModifyUser = BusinessConsts.Worker.No;
                promotion.ModifyDate = Common.DateTimeUtil.GetNowFormat();
                break;
            case PromotionType.单品议价:
            case PromotionType.CustomerOrder:
                decimal quantity2 = (master.Quantity - master.RefundQuantity);
                LogUtil.Info($"参与议价的数量<{quantity2}>,议价金额<{promotion.BargainPrice}>");

                // Unlike the discount branch, the gross amount here uses SalePrice rather than the
                // current Price.
                promotion.Amount = (quantity2 * master.SalePrice).ToRound(2);
                promotion.Price = master.Price;

                master.Price = promotion.BargainPrice.ToRound(2);

                // For example, Amount 30, BargainPrice 8 and quantity 3 give a DiscountAmount of 6
                // before any Ext1 adjustment below.
                promotion.DiscountAmount = master.Amount - (promotion.BargainPrice * quantity2).ToRound(2);
                master.BargainReason = promotion.Reason;

                if (master.SalePrice == 0)
                {
                    promotion.DiscountRate = 0;
                }
                else
                {
                    // The raw ratio is BargainPrice over SalePrice, for example 8 / 10 = 0.8,
                    // before ToDiscountPrice is applied.
                    promotion.DiscountRate = (promotion.BargainPrice / master.SalePrice).ToDiscountPrice();
                }

                // This is the absolute difference between the gross amount and the discount.
                decimal totalDiscount = promotion.Amount - promotion.DiscountAmount;
                if (totalDiscount < 0)
                    totalDiscount *= -1;

                if (promotion.PromotionType == PromotionType.单品议价)
                {
                    // The comparison uses the promotion's ReceivableAmount as it came in, since
                    // this branch has not recomputed it yet.
                    decimal singleDiscount = totalDiscount - promotion.ReceivableAmount;
                    if (singleDiscount != 0)
                    {
                        // On Cancel, the difference is added to the discount and saved as text in
                        // Ext1. Later calls with other actions subtract that saved value again, so
                        // Ext1 carries the adjustment from one call to the next.
                        if (master.CashierAction == CashierAction.Cancel)
                        {
                            promotion.DiscountAmount += singleDiscount;
                            promotion.Ext1 = singleDiscount.ToString();
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(promotion.Ext1))
                            {
                                promotion.DiscountAmount -= promotion.Ext1.ToDecimal();
                            }
                        }
                    }
                }
                else
                {
                    // For CustomerOrder, any saved Ext1 amount is subtracted on 退货 and added for
                    // every other action.
                    if (!string.IsNullOrWhiteSpace(promotion.Ext1))
                    {
                        if (master.CashierAction == CashierAction.退货)
                        {
                            promotion.DiscountAmount -= promotion.Ext1.ToDecimal();
                        }
                        else
                        {
                            promotion.DiscountAmount += promotion.Ext1.ToDecimal();
                        }
                    }
                }



                // ReceivableAmount is recomputed only when Reason equals this exact text.
                // Otherwise it keeps its incoming value.
                if (promotion.Reason == "以秤内价格为准")
                    promotion.ReceivableAmount = promotion.Amount - promotion.DiscountAmount;
                promotion.ModifyUser = BusinessConsts.Worker.No;
                promotion.ModifyDate = Common.DateTimeUtil.GetNowFormat();
                break;
            case PromotionType.单品抹零:
                // For this type, the gross amount is the item's Amount, not quantity times price.
                promotion.Amount = master.Amount;
                promotion.Price = master.Price;

                master.Price = promotion.BargainPrice;

                decimal singleCentQuantity = (master.Quantity - master.RefundQuantity);
                LogUtil.Info($"参与单品抹零的数量<{singleCentQuantity}>,指定优惠价格<{promotion.BargainPrice}>");
                // For example, quantity 3, SalePrice 10 and BargainPrice 9.5 give a discount of
                // 1.50.
                promotion.DiscountAmount = (singleCentQuantity * (master.SalePrice - promotion.BargainPrice)).ToRound(2);

                // The remaining payable amount, for example 30 − 1.5 = 28.5, is passed with two
                // configuration key names. A non-zero result is added on top of the price
                // discount.
                decimal malingPrice = Instance.CalculateMaling(promotion.Amount - promotion.DiscountAmount, "malingSingleRule", "malingSignleEnable");
                if (malingPrice != 0)
                {
                    promotion.DiscountAmount += malingPrice;
                }

                if (master.SalePrice == 0)
                {
                    promotion.DiscountRate = 0;
                }
                else
                {
                    promotion.DiscountRate = (promotion.BargainPrice / master.SalePrice).ToDiscountPrice();
                }
                // The receivable therefore reflects both the price cut and any amount added by
                // CalculateMaling.
                promotion.ReceivableAmount = promotion.Amount - promotion.DiscountAmount;
                promotion.ModifyUser = BusinessConsts.Worker.No;
                promotion.ModifyDate = Common.DateTimeUtil.GetNowFormat();
                break;
            case PromotionType.会员等级优惠:
                decimal quantity3 = (master.Quantity - master.RefundQuantity);
                LogUtil.Info($"参与等级优惠的数量<{quantity3}>,优惠价格<{promotion.BargainPrice}>");

                // Amount reads the current Price before the line below replaces it.
                promotion.Amount = (quantity3 * master.Price).ToRound(2);
                promotion.Price = master.Price;

                master.Price = promotion.BargainPrice;

                // The discount is per-unit SalePrice minus BargainPrice, times the net quantity.
                // For example, 3 × (10 − 9) = 3.00.
                promotion.DiscountAmount = (quantity3 * (master.SalePrice - promotion.BargainPrice)).ToRound(2);
                if (master.SalePrice == 0)
                {
                    promotion.DiscountRate = 0;
                }
                else
                {
                    promotion.DiscountRate = (promotion.BargainPrice / master.SalePrice).ToDiscountPrice();
                }

                promotion.ReceivableAmount = promotion.Amount - promotion.DiscountAmount;
                promotion.ModifyUser = BusinessConsts.Worker.No;
                promotion.ModifyDate = Common.DateTimeUtil.GetNowFormat();
                break;
            case PromotionType.PLUS会员价优惠:
                decimal quantity4 = (master.Quantity - master.RefundQuantity);
                LogUtil.Info($"参与PLUS会员价优惠的数量<{quantity4}>,优惠价格<{promotion.BargainPrice}>");

                // This uses the same formula as the previous case: Amount comes from the old
                // Price, and the discount comes from SalePrice.
                promotion.Amount = (quantity4 * master.Price).ToRound(2);
                promotion.Price = master.Price;

                master.Price = promotion.BargainPrice;

                promotion.DiscountAmount = (quantity4 * (master.SalePrice - promotion.BargainPrice)).ToRound(2);
                if (master.SalePrice == 0)
                {
                    promotion.DiscountRate = 0;
                }
                else
                {
                    promotion.DiscountRate = (promotion.BargainPrice / master.SalePrice).ToDiscountPrice();
                }

                promotion.ReceivableAmount = promotion.Amount - promotion.DiscountAmount;
                promotion.ModifyUser = BusinessConsts.Worker.No;
                promotion.ModifyDate = Common.DateTimeUtil.GetNowFormat();
                break;
            case PromotionType.Combine:
                // Refunds are not subtracted for Combine, so the full quantity is used.
                decimal quantity5 = (master.Quantity);
                LogUtil.Info($"参与捆绑商品分摊的数量<{quantity5}>,优惠价格<{promotion.BargainPrice}>");

                promotion.Amount = (quantity5 * master.Price).ToRound(2);
                promotion.Price = master.Price;

                master.Price = promotion.BargainPrice;

                // The discount is rounded to four places here, not two, so shares from a bundle
                // keep finer precision.
                promotion.DiscountAmount = (quantity5 * (master.SalePrice - promotion.BargainPrice)).ToRound(4);
                if (master.SalePrice == 0)
                {
                    promotion.DiscountRate = 0;
                }
                else
                {
                    promotion.DiscountRate = (promotion.BargainPrice / master.SalePrice).ToDiscountPrice();
                }

                promotion.ReceivableAmount = promotion.Amount - promotion.DiscountAmount;
                promotion.ModifyUser = BusinessConsts.Worker.No;
                promotion.ModifyDate = Common.DateTimeUtil.GetNowFormat();
                break;
            case PromotionType.WetCent:
                // Here DiscountAmount is an input, the amount to spread onto this item, and it is
                // not recalculated.
                decimal quantity6 = (master.Quantity);
                LogUtil.Info($"参与抹零分摊的数量<{quantity6}>,抹零金额<{promotion.DiscountAmount}>");
                promotion.Amount = master.ReceivableAmount;
                promotion.Price = master.Price;

                // The new unit price is the receivable left after the discount, divided by
                // quantity and rounded to four places. For example, (10.05 − 0.05) / 2 = 5.0000. A
                // zero quantity gives 0 instead of dividing.
                master.Price = master.Quantity == 0 ? 0 : ((master.ReceivableAmount - promotion.DiscountAmount) / master.Quantity).ToRound(4);
                promotion.BargainPrice = master.Price;

                // The rate compares the new price with the old one saved in promotion.Price just
                // above.
                if (promotion.Price == 0)
                {
                    promotion.DiscountRate = 0;
                }
                else
                {
                    promotion.DiscountRate = (promotion.BargainPrice / promotion.Price).ToDiscountPrice();
                }

                promotion.ReceivableAmount = promotion.Amount - promotion.DiscountAmount;
                promotion.ModifyUser = BusinessConsts.Worker.No;
                promotion.ModifyDate = Common.DateTimeUtil.GetNowFormat();
                break;
            case PromotionType.Offline:
            case PromotionType.ordinaryVipReduce://整单促销方案分摊到商品（PromotionBusiness.Calculate）
                // Only the plan codes listed below are applied. Any other plan exits through the
                // default case with no changes.
                switch (promotion.PromotionPlan)
                {
                    case "b_t_s_ryx":
                    case "c_t_s_ryx":
                    case "p_t_s_ryx":
                    case "p_t_s_zjtj":
                    case "p_t_s_fullquantity":
                    case "p_d_s_fullmoney":
                    case "b_d_s_fullmoney":
                    case "c_d_s_fullmoney":
                    case "a_d_s_fullmoney":
                    case "p_d_s_fullquantity":
                    case "b_d_s_fullquantity":
                    case "c_d_s_fullquantity":
                    case "a_d_s_fullquantity":
                    case "p_d_s_zjzk":
                    case "b_d_s_zjzk":
                    case "c_d_s_zjzk":
                    case "a_d_s_zjzk":
                    case "p_f_s_npmgiftproduct":
                    case "b_f_s_npmgiftproduct":
                    case "c_f_s_npmgiftproduct":
                    case "a_f_s_npmgiftproduct":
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
                    case "cab_d_m_zjzk":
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
                        decimal quantity7 = (master.Quantity - master.RefundQuantity);
                        LogUtil.Info($"参与线上优惠<{promotion.PromotionPlan}>的数量<{quantity7}>,优惠价格<{promotion.BargainPrice}>");

                        // Net quantity times the not-yet-replaced Price gives the gross amount.
                        promotion.Amount = (quantity7 * master.Price).ToRound(2);
                        promotion.Price = master.Price;
                        // Fixed-price items take the discount from their existing Amount. Others
                        // use the per-unit difference between SalePrice and BargainPrice.
                        if (master.JoinType == OrderItemJoinType.FixPrice)
                        {
                            promotion.DiscountAmount = master.Amount - (promotion.BargainPrice * quantity7).ToRound(2);
                        }
                        else
                        {
                            promotion.DiscountAmount = (quantity7 * (master.SalePrice - promotion.BargainPrice)).ToRound(2);
                        }

                        if (master.SalePrice == 0)
                        {
                            promotion.DiscountRate = 0;
                        }
                        else
                        {
                            // The rate for these plans divides by SalePrice, the same value the
                            // zero check uses. master.Price still holds the pre-promotion
                            // price here because it is only overwritten further down.
                            promotion.DiscountRate = (promotion.BargainPrice / master.SalePrice).ToDiscountPrice();
                        }

                        // A saved Ext1 amount is subtracted on 退货 and added otherwise, the same
                        // way as in the CustomerOrder case.
                        if (!string.IsNullOrWhiteSpace(promotion.Ext1))
                        {
                            if (master.CashierAction == CashierAction.退货)
                            {
                                promotion.DiscountAmount -= promotion.Ext1.ToDecimal();
                            }
                            else
                            {
                                promotion.DiscountAmount += promotion.Ext1.ToDecimal();
                            }
                        }

                        // The price is overwritten only after Amount has read the
                        // old value. Moving this line earlier would change it.
                        master.Price = promotion.BargainPrice;

                        // The receivable is computed after the Ext1 adjustment, so it includes
                        // that amount.
                        promotion.ReceivableAmount = promotion.Amount - promotion.DiscountAmount;
                        promotion.ModifyUser = BusinessConsts.Worker.No;
                        promotion.ModifyDate = Common.DateTimeUtil.GetNowFormat();
                        // This is the only case that attaches the promotion to the item. The
                        // Equals check stops repeat calls from adding a matching promotion twice.
                        if (!master.Promotions.Exists(x => x.Equals(promotion)))
                        {
                            master.Promotions.Add(promotion);
                        }
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }

}
