/*
 * Creates new promotion records in memory, either for one order line or for a whole order. Each
 * record gets a fresh SnowFlakeUtil id, the source's tenant, order and trade identifiers, the
 * current worker number and a formatted creation time.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;


namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class PromotionBusiness
    {
        /// <summary>
        /// 生成订单项促销单
        /// </summary>
        public static PromotionItem NewPromotion(OrderItem orderItem, PromotionType promotionType = PromotionType.None)
        {
            var promotion = new PromotionItem();
            promotion.Id = SnowFlakeUtil.GetId().ToString();
            promotion.TenantId = orderItem.TenantId;
            promotion.OrderId = orderItem.OrderId;
            promotion.TradeNo = orderItem.TradeNo;
            // The item's own Id becomes ItemId, while OrderId comes from the item's OrderId, so
            // the promotion is tied to one line of its order.
            promotion.ItemId = orderItem.Id;
            promotion.PromotionType = promotionType;
            // Only WechatOrder gets the literal 1; every other type, including the default None,
            // is marked OFFLINE.
            if (promotionType == PromotionType.WechatOrder)
            {
                promotion.OnlineFlag = 1;
            }
            else
            {
                promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
            }
            promotion.CreateUser = BusinessConsts.Worker.No;
            promotion.CreateDate = DateTimeUtil.GetNowFormat();

            return promotion;
        }

        /// <summary>
        /// 生成订单促销单
        /// </summary>
        public static PromotionOrder NewPromotion(OrderObject orderObject, PromotionType promotionType = PromotionType.None)
        {
            // At order level OrderId is the order's own Id, and ItemId and OnlineFlag are left at
            // their defaults.
            var promotion = new PromotionOrder()
            {
                Id = SnowFlakeUtil.GetId().ToString(),
                TenantId = orderObject.TenantId,
                OrderId = orderObject.Id,
                TradeNo = orderObject.TradeNo,
                PromotionType = promotionType,
                CreateUser = BusinessConsts.Worker.No,
                CreateDate = DateTimeUtil.GetNowFormat()
            };

            return promotion;
        }
    }
}
