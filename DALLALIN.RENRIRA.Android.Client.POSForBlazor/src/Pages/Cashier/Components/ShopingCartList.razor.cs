/*
 * Renders the cashier's shopping cart as a table with a fixed header. The header is its own table,
 * and the body table gives each non-deleted order item its own tbody, holding a main row plus
 * optional detail rows. BuildRenderTree writes the shared frame and calls BuildItem for each item.
 * BuildItem writes the product row, using CalculateSignleMaling for the subtotal and Additional
 * for tag prefixes, then adds gift, online promotion, member, sales staff, discount, bargain and
 * flavor rows in that order. A click anywhere in an item's tbody raises OnClick with that item,
 * and the parent's SelectedItem decides which tbody is highlighted.
 */
using System;
using System.Linq;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components
{
    public class ShopingCartList : ComponentBase
    {
        /// <summary>
        /// Scope attribute added to each element and also written inside the literal markup
        /// strings, so this component's scoped CSS applies to them; the constant and those literals
        /// must change together.
        /// </summary>
        private const string ScopeId = "b-12vydmoy11";

        /// <summary>
        /// 选中行
        /// </summary>
        [Parameter]
        public OrderItem SelectedItem { get; set; }

        /// <summary>
        /// When true, the bargain row is shown only if the item's Price is below its SalePrice;
        /// when false, it shows whenever a bargain reason exists.
        /// </summary>
        [Parameter]
        public bool IsSecondary { get; set; }

        /// <summary>
        /// 是否开启单品抹零
        /// </summary>
        private bool singleMaling = BusinessDataCache.Cache.GlobalConfigBoolValue("malingSignleEnable", false);


        /// <summary>
        /// 当前购物车
        /// </summary>
        [Parameter]
        public OrderObject orderObject { get; set; } = new OrderObject();

        /// <summary>
        /// 明细点击
        /// </summary>
        [Parameter]
        public EventCallback<OrderItem> OnClick { get; set; } = new EventCallback<OrderItem>();

        private string lastHashCode = "";
        private bool shouldRender = true;
        /// <summary>
        /// Blazor calls this before re-rendering after parameter changes or events, and skips the
        /// render when it returns false, so the flag gates every refresh of the cart.
        /// </summary>
        protected override bool ShouldRender()
        {
            return shouldRender;
        }
        /// <summary>
        /// Wraps a short tag between the two parts of BusinessConsts.Additional, e.g.
        /// Additional("赠") yields Item1 + "赠" + Item2; detail rows use it to prefix their titles.
        /// </summary>
        private string Additional(string content)
        {
            return BusinessConsts.Additional.Item1 + content + BusinessConsts.Additional.Item2;
        }

        /// <summary>
        /// 小计合并抹零
        /// </summary>
        /// <param name="totalAmount"></param>
        /// <returns></returns>
        private decimal CalculateSignleMaling(decimal totalAmount)
        {
            // Starts at zero so the total passes through unchanged and unrounded when single-item
            // maling is off; singleMaling is read from global config once, when the component is
            // created, so later config changes need a new instance.
            decimal subMalingAmount = 0m;

            if (singleMaling)
            {
                //金额抹零
                subMalingAmount = OrderBusiness.Instance.CalculateMaling(totalAmount, "malingSingleRule", "malingSignleEnable") * -1;

                // CalculateMaling's amount is negated so adding it lowers the subtotal: if it
                // returns 0.30 for 12.30, subMalingAmount is -0.30 and ToRound(12.00) is returned.
                // A zero result returns the original total without rounding.
                if (subMalingAmount != decimal.Zero)
                {
                    totalAmount += subMalingAmount;
                    return OrderBusiness.ToRound(totalAmount);
                }
            }
            return totalAmount;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Outer div holds the static header table and a scrolling body div (id cartList) with
            // the item table; the three CloseElement calls at the end close the table, the body
            // div and the outer div in that order.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-fixed-header-table");
            builder.AddAttribute(2, ScopeId);
            // Header widths 38/18/22/22 must match the colgroup below so columns of the two
            // separate tables line up.
            builder.AddMarkupContent(3, "<div class=\"m-table-head\" b-12vydmoy11><table b-12vydmoy11><thead b-12vydmoy11><tr b-12vydmoy11><th width=\"38%\" b-12vydmoy11>品名</th>\r\n                    <th width=\"18%\" b-12vydmoy11>数量</th>\r\n                    <th width=\"22%\" b-12vydmoy11>售价</th>\r\n                    <th width=\"22%\" b-12vydmoy11>小计</th></tr></thead></table></div>\r\n    ");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-table-body");
            builder.AddAttribute(6, "id", "cartList");
            builder.AddAttribute(7, ScopeId);
            builder.OpenElement(8, "table");
            builder.AddAttribute(9, ScopeId);
            builder.AddMarkupContent(10, "<colgroup b-12vydmoy11><col style=\"width: 38%\" b-12vydmoy11>\r\n                <col style=\"width: 18%\" b-12vydmoy11>\r\n                <col style=\"width: 22%\" b-12vydmoy11>\r\n                <col style=\"width: 22%\" b-12vydmoy11></colgroup>");
            // With no order object only the header and an empty body table are rendered.
            if (orderObject != null)
            {
                foreach (OrderItem item in orderObject.Items)
                {
                    // Deleted rows remain in Items but are not displayed.
                    if (item.RowType == OrderRowType.Deleted)
                    {
                        continue;
                    }
                    BuildItem(builder, item);
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sequence numbers are fixed per source position and repeat for every item and every
        /// promotion in the loops; Blazor's diff relies on that, so new elements need new numbers
        /// instead of renumbering existing ones.
        /// </summary>
        private void BuildItem(RenderTreeBuilder builder, OrderItem item)
        {
            // One tbody per item lets the main row and all its detail rows share one click
            // handler, one selection class and one key.
            builder.OpenElement(11, "tbody");
            // Only the item whose Id equals SelectedItem's Id gets "selected"; the others keep
            // just the base class plus a trailing space.
            builder.AddAttribute(12, "class", "cart-item-wrap " + (SelectedItem?.Id == item.Id ? "selected" : ""));
            // The lambda captures this item, so a click anywhere in the tbody hands that item to
            // the parent; the callback is bound to this component, which Blazor re-renders after
            // the handler.
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnClick.InvokeAsync(item)));
            builder.AddAttribute(14, ScopeId);
            // Keying by Id lets Blazor match tbody elements to items across renders, so adding or
            // removing an item doesn't reuse another item's DOM; Blazor rejects duplicate sibling
            // keys, so listed Ids must be distinct.
            builder.SetKey(item.Id);

            builder.OpenElement(15, "tr");
            builder.AddAttribute(16, "class", "cart-item");
            builder.AddAttribute(17, ScopeId);
            builder.OpenElement(18, "td");
            builder.AddAttribute(19, ScopeId);
            string displayName = item.DisplayName;
            // With order numbers on, OrderNo 3 and DisplayName "Cola" give "3.Cola".
            if (BusinessConsts.ShowOrderNo())
            {
                displayName = item.OrderNo.ToString() + "." + item.DisplayName;
            }
            // The barcode line sits above the name and appears only when the setting is on and the
            // item has a barcode.
            if (BusinessConsts.ShowBarcode() && !string.IsNullOrEmpty(item.BarCode))
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, ScopeId);
                builder.AddContent(22, item.BarCode);
                builder.CloseElement();
            }
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, ScopeId);
            builder.AddContent(25, displayName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(26, "\r\n                            ");
            builder.OpenElement(27, "td");
            builder.AddAttribute(28, ScopeId);
            builder.AddContent(29, item.Quantity);
            builder.CloseElement();
            builder.AddMarkupContent(30, "\r\n                            ");
            builder.OpenElement(31, "td");
            builder.AddAttribute(32, "class", "ellipsis");
            builder.AddAttribute(33, ScopeId);
            builder.AddContent(34, item.Price);
            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n                            ");
            builder.OpenElement(36, "td");
            builder.AddAttribute(37, "class", "ellipsis");
            builder.AddAttribute(38, ScopeId);
            // The displayed subtotal is adjusted by single-item maling; the item's
            // TotalReceivableAmonut itself is not changed.
            builder.AddContent(39, CalculateSignleMaling(item.TotalReceivableAmonut));
            builder.CloseElement();
            builder.CloseElement();

            //赠品
            if (item.GiftQuantity > decimal.Zero || !string.IsNullOrEmpty(item.GiftReason))
            {
                // The gift row appears when the gift quantity is positive or a gift reason is set;
                // after an empty cell its third cell shows the item's Quantity.
                string giftTitle = string.Format("{0}{1}", Additional("赠"), item.GiftReason);
                builder.OpenElement(40, "tr");
                builder.AddAttribute(41, "class", "cart-item-dis");
                builder.AddAttribute(42, ScopeId);
                builder.OpenElement(43, "td");
                builder.AddAttribute(44, ScopeId);
                builder.AddContent(45, giftTitle);
                builder.CloseElement();
                builder.AddMarkupContent(46, "\r\n                                <td b-12vydmoy11></td>\r\n                                ");
                builder.OpenElement(47, "td");
                builder.AddAttribute(48, ScopeId);
                builder.AddContent(49, item.Quantity);
                builder.CloseElement();
                builder.AddMarkupContent(50, "\r\n                                <td b-12vydmoy11></td>");
                builder.CloseElement();
            }

            //线上促销
            if (item.Promotions.Exists(x => x.OnlineFlag == 1))
            {
                // One row per promotion with OnlineFlag 1, in Promotions order; the third cell
                // shows the rounded promotion Price after 原.
                foreach (PromotionItem promotion in item.Promotions.FindAll(x => x.OnlineFlag == 1))
                {
                    string promotionTitle = string.Format("{0}{1}", Additional("促"), promotion.Reason);
                    string promotionPrice = string.Format("原{0}", OrderBusiness.ToRound(promotion.Price).ToString());
                    // For plans containing the "zjzk" marker the bargain ratio is appended, and
                    // the Price > 0 check keeps the division from failing: BargainPrice 8 over
                    // Price 10 gives 8 / 10 * 10 = 8, so the cell reads "原10(8折)", subject to
                    // ToRound's formatting.
                    if (promotion.PromotionPlan.Contains("zjzk") && promotion.Price > decimal.Zero)
                    {
                        promotionPrice += $"({DecimalUtils.ToRound(promotion.BargainPrice / promotion.Price * 10m, 2)}折)";
                    }
                    builder.OpenElement(51, "tr");
                    builder.AddAttribute(52, "class", "cart-item-dis");
                    builder.AddAttribute(53, ScopeId);
                    builder.OpenElement(54, "td");
                    builder.AddAttribute(55, ScopeId);
                    builder.AddContent(56, promotionTitle);
                    builder.CloseElement();
                    builder.AddMarkupContent(57, "\r\n                                    <td b-12vydmoy11></td>\r\n                                    ");
                    builder.OpenElement(58, "td");
                    builder.AddAttribute(59, ScopeId);
                    builder.AddContent(60, promotionPrice);
                    builder.CloseElement();
                    builder.AddMarkupContent(61, "\r\n                                    <td b-12vydmoy11></td>");
                    builder.CloseElement();
                }
            }

            //会员优惠
            if (item.Promotions.Exists(x => x.PromotionType == PromotionType.会员等级优惠 || x.PromotionType == PromotionType.PLUS会员价优惠))
            {
                // One row per member-level or PLUS promotion; its price cell shows the item's
                // SalePrice, not the promotion's price.
                foreach (PromotionItem promotion in item.Promotions.FindAll(x => x.PromotionType == PromotionType.会员等级优惠 || x.PromotionType == PromotionType.PLUS会员价优惠))
                {
                    string memberTitle = "会员优惠";
                    if (promotion.PromotionType == PromotionType.PLUS会员价优惠)
                    {
                        memberTitle = "plus会员优惠";
                    }
                    builder.OpenElement(62, "tr");
                    builder.AddAttribute(63, "class", "cart-item-dis");
                    builder.AddAttribute(64, ScopeId);
                    builder.OpenElement(65, "td");
                    builder.AddAttribute(66, ScopeId);
                    builder.AddContent(67, memberTitle);
                    builder.CloseElement();
                    builder.AddMarkupContent(68, "\r\n                                    <td b-12vydmoy11></td>\r\n                                    ");
                    builder.OpenElement(69, "td");
                    builder.AddAttribute(70, ScopeId);
                    builder.AddContent(71, string.Format("原{0}", OrderBusiness.ToRound(item.SalePrice).ToString()));
                    builder.CloseElement();
                    builder.AddMarkupContent(72, "\r\n                                    <td b-12vydmoy11></td>");
                    builder.CloseElement();
                }
            }

            //导购
            if (!string.IsNullOrWhiteSpace(item.SalesCode))
            {
                // SalesCode "S01" yields "导购 S01 " followed by SalesName; a blank or
                // whitespace-only code hides the row even if a name is set.
                string salesText = "导购 " + item.SalesCode + " " + item.SalesName;
                builder.OpenElement(73, "tr");
                builder.AddAttribute(74, "class", "cart-item-dis");
                builder.AddAttribute(75, ScopeId);
                builder.OpenElement(76, "td");
                // Spanning all four columns gives the sales text the whole row width.
                builder.AddAttribute(77, "colspan", "4");
                builder.AddAttribute(78, ScopeId);
                builder.AddContent(79, salesText);
                builder.CloseElement();
                builder.CloseElement();
            }

            //折扣
            if (item.Promotions != null)
            {
                if (item.Promotions.Exists(x => x.PromotionType == PromotionType.单品折扣 || x.PromotionType == PromotionType.单品折扣))
                {
                    foreach (PromotionItem promotion in item.Promotions.FindAll(x => x.PromotionType == PromotionType.单品折扣 || x.PromotionType == PromotionType.单品折扣))
                    {
                        string discountTag = Additional("折");
                        if (promotion.PromotionType == PromotionType.单品折扣)
                        {
                            discountTag = Additional("单折");
                        }
                        string discountTitle = string.Format("{0}{1}", discountTag, promotion.Reason);
                        // DiscountRate is scaled by 10, so 0.85 becomes 8.5 and shows as "8.5折"
                        // after ToRound.
                        string discountRate = string.Format("{0}折", OrderBusiness.ToRound(promotion.DiscountRate * 10m).ToString());
                        builder.OpenElement(80, "tr");
                        builder.AddAttribute(81, "class", "cart-item-dis");
                        builder.AddAttribute(82, ScopeId);
                        builder.OpenElement(83, "td");
                        builder.AddAttribute(84, ScopeId);
                        builder.AddContent(85, discountTitle);
                        builder.CloseElement();
                        builder.AddMarkupContent(86, "\r\n                                    <td b-12vydmoy11></td>\r\n                                    ");
                        builder.OpenElement(87, "td");
                        builder.AddAttribute(88, ScopeId);
                        builder.AddContent(89, discountRate);
                        builder.CloseElement();
                        builder.AddMarkupContent(90, "\r\n                                    <td b-12vydmoy11></td>");
                        builder.CloseElement();
                    }
                }
            }

            //议价
            if (!string.IsNullOrEmpty(item.BargainReason))
            {
                // && binds tighter than ||, so this reads as (Price below SalePrice and
                // IsSecondary) or not IsSecondary.
                if (item.Price < item.SalePrice && IsSecondary || !IsSecondary)
                {
                    string bargainReasons = string.Join(",", new string[] { item.BargainReason });
                    string bargainTitle = string.Format("{0}{1}", Additional("议"), bargainReasons);
                    builder.OpenElement(91, "tr");
                    builder.AddAttribute(92, "class", "cart-item-dis");
                    builder.AddAttribute(93, ScopeId);
                    builder.OpenElement(94, "td");
                    builder.AddAttribute(95, ScopeId);
                    builder.AddContent(96, bargainTitle);
                    builder.CloseElement();
                    builder.AddMarkupContent(97, "\r\n                                <td b-12vydmoy11></td>\r\n                                ");
                    builder.OpenElement(98, "td");
                    builder.AddAttribute(99, ScopeId);
                    // The third cell shows the rounded SalePrice as the price before bargaining.
                    builder.AddContent(100, string.Format("原{0}", OrderBusiness.ToRound(item.SalePrice).ToString()));
                    builder.CloseElement();
                    builder.AddMarkupContent(101, "\r\n                                <td b-12vydmoy11></td>");
                    builder.CloseElement();
                }
            }

            //口味
            if (item.Flavors != null && item.Flavors.Count > 0)
            {
                // The flavor row puts FlavorNames in the first cell and pads with three empty
                // cells to keep four columns.
                builder.OpenElement(102, "tr");
                builder.AddAttribute(103, "class", "cart-item-dis");
                builder.AddAttribute(104, ScopeId);
                builder.OpenElement(105, "td");
                builder.AddAttribute(106, ScopeId);
                builder.AddContent(107, item.FlavorNames);
                builder.CloseElement();
                builder.AddMarkupContent(108, "\r\n                                <td b-12vydmoy11></td>\r\n                                <td b-12vydmoy11></td>\r\n                                <td b-12vydmoy11></td>");
                builder.CloseElement();
            }
            // Closes the tbody opened at the start of BuildItem, so every detail row stays inside
            // the item's clickable, keyed block.
            builder.CloseElement();
        }
    }
}
