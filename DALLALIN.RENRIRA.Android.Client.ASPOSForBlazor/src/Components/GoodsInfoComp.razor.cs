/*
 * Backs one line of an order: it picks a short marker for the item and hands the item back to the
 * parent through three callbacks. The component never changes quantities itself. Increment,
 * subtract and delete each pass the bound OrderItem to the matching parent handler.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model.DataModels;

#pragma warning disable 1591
namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    /// <summary>
    /// 开单商品明细
    /// </summary>
    public partial class GoodsInfoComp : BaseComponent
    {
        [Parameter]
        public OrderItem? OrderItem { get; set; }

        [Parameter]
        public EventCallback<OrderItem> OnIncrement { get; set; }

        [Parameter]
        public EventCallback<OrderItem> OnSubtract { get; set; }

        [Parameter]
        public EventCallback<OrderItem> OnDelete { get; set; }


        /// <summary>
        /// 获取标识符（还有折、网的标识）
        /// </summary>
        /// <returns></returns>
        private string GetSign()
        {
            // Checks run in a fixed priority: gift, then online promotion, then the two integral
            // types, then the two discount types. An item with a gift quantity of 2 and a discount
            // promotion shows the gift marker. If nothing matches, the result is an empty string.
            if (OrderItem.GiftQuantity > 0)
            {
                return "赠";
            }
            if (OrderItem.Promotions.Exists(x => x.OnlineFlag == 1))
            {
                return "促";
            }
            if (OrderItem.Promotions.Exists(x => x.PromotionType == Model.PromotionType.Integral1 || x.PromotionType == Model.PromotionType.Integral2))
            {
                return "会员";
            }
            if (OrderItem.Promotions.Exists(x => x.PromotionType == Model.PromotionType.Discount1 || x.PromotionType == Model.PromotionType.Discount2))
            {
                return "折";
            }

            return string.Empty;
        }

        /// <summary>
        /// 增加商品数量
        /// </summary>
        /// <returns></returns>
        private async Task Increment()
        {
            // If the parent bound no handler, InvokeAsync on the default EventCallback completes
            // without doing anything.
            await this.OnIncrement.InvokeAsync(this.OrderItem);
        }

        /// <summary>
        /// 减少商品数量
        /// </summary>
        /// <returns></returns>
        private async Task Subtract()
        {
            await this.OnSubtract.InvokeAsync(this.OrderItem);
        }

        private async Task Delete()
        {
            await this.OnDelete.InvokeAsync(this.OrderItem);
        }
    }
}
