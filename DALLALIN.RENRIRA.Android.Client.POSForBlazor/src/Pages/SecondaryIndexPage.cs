/*
 * Renders a customer-facing mirror of the cashier's cart. The left side shows the item list, total
 * quantity, receivable and discount amounts, and member details. The right side shows a scrolling
 * caption over the selected product's image, an advert carousel or a fixed picture. Initialization
 * subscribes to two message channels, loads the unfinished order and reads the display settings,
 * caption text and advert pictures. Later "vice:order" messages swap the order or the selected
 * row, and "secondary:setting" messages reload the display settings. Each is followed by a
 * re-render that recomputes totals and images from these fields.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages;

[Microsoft.AspNetCore.Components.Route("/secondary-index")]
public class SecondaryIndexPage : BasePage
{
    /// <summary>
    /// Added as a valueless attribute to every element the page opens, and written literally inside
    /// each markup string, so the isolated stylesheet's selectors match. Changing it means changing
    /// every embedded literal too.
    /// </summary>
    private const string CssScope = "b-o497x10f6x";

    /// <summary>
    /// Starts as an empty order with a non-null item list, so rendering and the Items lookups in
    /// OrderNotify work before any order is loaded or notified.
    /// </summary>
    private OrderObject Order { get; set; } = new OrderObject { Items = new() };
    /// <summary>
    /// The highlighted cart row whose image can be shown. While it is null the product image is
    /// never rendered, and the adverts or fixed picture take its place.
    /// </summary>
    private OrderItem? CurOrderItem { get; set; }
    /// <summary>
    /// Seconds per carousel slide. GetSecondarySetting keeps it at 1 or more, and rendering
    /// multiplies it by 1000 to get milliseconds.
    /// </summary>
    private int LunboInterval { get; set; } = 3;
    /// <summary>
    /// Holds all enabled captions joined together. When it is empty the caption band is skipped
    /// even if ShowCaption is true.
    /// </summary>
    private string TollTxt { get; set; } = string.Empty;
    private SystemFont SystemFont { get; set; } = SystemFont.大字;
    /// <summary>
    /// Written only inside BuildRenderTree, where it is reset on every render.
    /// </summary>
    private decimal discountAmount;
    private List<string> AdImgs { get; set; } = new();
    /// <summary>
    /// The total is recomputed per line only when both this flag and SingleMaling are true.
    /// </summary>
    private bool ShowSingleMaling { get; set; }
    private bool SingleMaling { get; set; }
    private bool ShowProductImage { get; set; }
    private bool ShowCaption { get; set; }
    /// <summary>
    /// Maps product id to image URL as GetProductImg resolves them. Products without an image are
    /// not stored, so they are searched for again on each render.
    /// </summary>
    private Dictionary<string, string> DicProductImg { get; set; } = new();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        MsgEvent.Receive("vice:order", OrderNotify);
        // Settings can change while the page is open. StateHasChanged goes through InvokeAsync so
        // it runs on the component's dispatcher rather than on the message sender's thread.
        MsgEvent.Receive("secondary:setting", async (sender, args) =>
        {
            await GetSecondarySetting();
            await InvokeAsync(StateHasChanged);
        });

        // The cart the cashier has now (the one the cashier page saves), until the next notice.
        Order = OrderBusiness.Instance.LoadUnFinishedOrder() ?? Order;
        // Both flags default to false when the global config has no value for them.
        ShowSingleMaling = BusinessDataCache.Cache.GlobalConfigBoolValue("cart_show_single_maling", false);
        SingleMaling = BusinessDataCache.Cache.GlobalConfigBoolValue("malingSignleEnable", false);
        await GetSecondarySetting();
        await GetRollTxt();
        await GetAdImgs();
    }

    /// <summary>
    /// Leaves every display field unchanged when the config string is empty or deserializes to
    /// null, so defaults or earlier values stay. For example, PicLunboInterval 0 becomes 1, so
    /// slides change every second. The work is synchronous, and the returned task is always already
    /// completed.
    /// </summary>
    private Task GetSecondarySetting()
    {
        var cacheStr = BusinessDataCache.Cache.GlobalConfigStringValue("vicescreenParameter");
        ViceSettingParam? dtoModel = null;
        if (!string.IsNullOrEmpty(cacheStr))
        {
            dtoModel = JsonUtils.Deserialize<ViceSettingParam>(cacheStr);
        }
        if (dtoModel != null)
        {
            ShowProductImage = dtoModel.ShowProductImage;
            ShowCaption = dtoModel.ShowCaption;
            LunboInterval = dtoModel.PicLunboInterval;
            if (LunboInterval < 1)
            {
                LunboInterval = 1;
            }
            SystemFont = dtoModel.Font;
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Feeds only the caption's marquee element, where the returned class is appended after
    /// "marquee-word".
    /// </summary>
    private string GetFontStyle()
    {
        // Unknown font values fall back to the same class as the default SystemFont.大字.
        return SystemFont switch
        {
            SystemFont.小字 => "font-small",
            SystemFont.小字加粗 => "font-small-bold",
            SystemFont.正常 => "font-normal",
            SystemFont.正常加粗 => "font-normal-bold",
            SystemFont.大字 => "font-big",
            SystemFont.大字加粗 => "font-big-bold",
            SystemFont.超大 => "font-big-big",
            SystemFont.超大加粗 => "font-big-big-bold",
            SystemFont.巨无霸 => "font-large",
            SystemFont.巨无霸加粗 => "font-large-bold",
            _ => "font-big",
        };
    }

    private async Task GetRollTxt()
    {
        // Keeps only captions that are enabled and not deleted, ordered by OrderNo, so OrderNo
        // controls their order in the scrolling text.
        var cacheData = (await SettingBusiness.Instance.Query<AdvertCaption>(o => o.IsDelete == 0 && o.IsEnable == 1)).OrderBy(o => o.OrderNo).ToList();
        // The long run of spaces keeps neighbouring captions apart while they scroll.
        TollTxt = cacheData.Select(o => o.Content).JoinString("                      ");
    }

    private async Task GetAdImgs()
    {
        // Same filter as the captions: enabled, not deleted, then sorted by OrderNo, which becomes
        // the slide order.
        var query = await SettingBusiness.Instance.Query<AdvertPicture>(o => o.IsEnable == 1 && o.IsDelete == 0);
        query = query.OrderBy(o => o.OrderNo).ToList();
        // Storage addresses become displayable URLs through ImageUtil.GetImgUrl.
        AdImgs = query.Select(o => ImageUtil.GetImgUrl(o.StorageAddress)).ToList();
    }

    /// <summary>
    /// Returns the placeholder image when no row is selected, when the product is not in the
    /// can-sale list, or when it has no storage address.
    /// </summary>
    private string GetProductImg()
    {
        if (CurOrderItem == null)
        {
            return "images/no-product.png";
        }
        // A cache hit skips scanning GetCanSaleProduct on every render.
        if (DicProductImg.ContainsKey(CurOrderItem.ProductId))
        {
            return DicProductImg[CurOrderItem.ProductId];
        }
        var product = ProductBusiness.Instance.GetCanSaleProduct().FirstOrDefault(o => o.Id == CurOrderItem.ProductId);
        if (product != null && !product.StorageAddress.IsNullOrEmpty())
        {
            var imgUrl = ImageUtil.GetImgUrl(product.StorageAddress);
            DicProductImg[product.Id] = imgUrl;
            return imgUrl;
        }
        return "images/no-product.png";
    }

    /// <summary>
    /// Normally shows Order.ReceivableAmount. When single-line rounding is both shown and enabled,
    /// the total is instead rebuilt from non-gift rows, each adjusted by CalculateMaling and
    /// rounded on its own. Gift rows then add nothing.
    /// </summary>
    private decimal GetReceivableAmount()
    {
        var displayAmount = Order.ReceivableAmount;
        if (ShowSingleMaling && SingleMaling)
        {
            displayAmount = 0;
            Order?.Items.ForEach(item =>
            {
                if (item.RowType != OrderRowType.Gift)
                {
                    var noDisPrice = item.TotalReceivableAmonut;
                    // The adjustment is negated so that it reduces the row amount. For example, if
                    // a row totals 10.37 and CalculateMaling returns 0.37, totalDis is -0.37 and
                    // the row contributes ToRound(10.00).
                    var totalDis = OrderBusiness.Instance.CalculateMaling(noDisPrice, "malingSingleRule", "malingSignleEnable") * -1;
                    if (totalDis != 0)
                    {
                        noDisPrice += totalDis;
                    }
                    // Rounding each row before summing means this figure can differ from
                    // Order.ReceivableAmount.
                    displayAmount += OrderBusiness.ToRound(noDisPrice);
                }
            });
        }
        return displayAmount;
    }

    /// <summary>
    /// Returns an empty string unless the order has a member with a default card. How the number is
    /// displayed is left to MemberBusiness, which receives the face number, card number and mobile.
    /// </summary>
    private string GetCardNo()
    {
        if (Order.Member != null)
        {
            var member = Order.Member;
            var defaultCard = member.DefaultCard;
            if (defaultCard != null)
            {
                return MemberBusiness.Instance.GetMemberCardNoShow(defaultCard.CardFaceNo, defaultCard.CardNo, member.Mobile, null);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Expects args.Data to be a Tuple of ViceNotifyType and a payload. Each type updates Order,
    /// CurOrderItem or both, then the page re-renders. Types not listed change nothing but still
    /// re-render.
    /// </summary>
    private async Task OrderNotify(object? sender, MsgEventArgs args)
    {
        await Invoke(async () =>
        {
            var tmp = (args.Data as Tuple<ViceNotifyType, object>)!;
            var type = tmp.Item1;
            var data = tmp.Item2;
            switch (type)
            {
                case ViceNotifyType.ChangeOrderItem:
                    if (data is OrderItem temorderItem)
                    {
                        // The row is matched by Id inside this page's own Order. If the order does
                        // not yet contain that row, the selection becomes null.
                        CurOrderItem = Order.Items.FirstOrDefault(o => o.Id == temorderItem.Id);
                    }
                    break;
                case ViceNotifyType.AddOrder:
                    // A new order clears both the cart and the selection, so the right side falls
                    // back to adverts.
                    Order = new OrderObject { Items = new() };
                    CurOrderItem = null;
                    break;
                case ViceNotifyType.ChangeOrderItemAmount:
                    // After an amount change, the last row in the cart becomes the selection.
                    CurOrderItem = Order.Items.LastOrDefault();
                    break;
                case ViceNotifyType.RefreshListAmount:
                    if (data is OrderObject temorder)
                    {
                        // Replaces the whole order and leaves CurOrderItem as it was.
                        Order = temorder;
                    }
                    break;
                case ViceNotifyType.ChangeGiftAmount:
                    if (data is OrderItem tempUpdateItem)
                    {
                        // Uses the sent item directly, without looking it up in Order.
                        CurOrderItem = tempUpdateItem;
                    }
                    break;
                case ViceNotifyType.RefreshListAndGift:
                    if (data is OrderObject temporder2)
                    {
                        Order = temporder2;
                        // The first row is selected only when nothing was selected before.
                        CurOrderItem ??= Order.Items.FirstOrDefault();
                    }
                    break;
            }
            await InvokeAsync(StateHasChanged);
        }, null, null);
    }

    /// <summary>
    /// The render tree is built by hand with fixed sequence numbers, which let the renderer match
    /// frames between renders. New elements need their own numbers and should not shift existing
    /// ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "main");
        builder.AddAttribute(5, CssScope);

        // left side: cart list and totals
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "main-left");
        builder.AddAttribute(8, CssScope);
        builder.AddMarkupContent(9, "<div class=\"main-left-top\" b-o497x10f6x><img class=\"logo\" src=\"images/login/login.svg\" b-o497x10f6x></div>\r\n            ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "main-left-bot");
        builder.AddAttribute(12, CssScope);

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "cash-cart-list");
        builder.AddAttribute(15, CssScope);
        // The cart list receives the current order and selected row, and IsSecondary true.
        builder.OpenComponent<ShopingCartList>(16);
        builder.AddAttribute(17, "orderObject", Order);
        builder.AddAttribute(18, "SelectedItem", CurOrderItem);
        builder.AddAttribute(19, "IsSecondary", true);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n                ");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "cash-total");
        builder.AddAttribute(23, CssScope);

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "cash-total-con");
        builder.AddAttribute(26, CssScope);
        builder.OpenElement(27, "span");
        builder.AddAttribute(28, "class", "cash-total-title");
        builder.AddAttribute(29, CssScope);
        builder.AddMarkupContent(30, "\r\n                            总件数：");
        builder.OpenElement(31, "span");
        builder.AddAttribute(32, CssScope);
        builder.AddContent(33, Order.TotalQuantity);
        builder.CloseElement();
        builder.AddMarkupContent(34, "件\r\n                        ");
        builder.CloseElement();
        builder.AddMarkupContent(35, "\r\n                        ");
        builder.OpenElement(36, "span");
        builder.AddAttribute(37, "class", "cash-total-amount");
        builder.AddAttribute(38, CssScope);
        builder.AddMarkupContent(39, "¥");
        // Recomputed on every render, so rounding settings take effect as soon as the page
        // re-renders.
        builder.AddContent(40, GetReceivableAmount());
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(41, "\r\n                    ");

        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "cash-total-con");
        builder.AddAttribute(44, CssScope);
        builder.AddMarkupContent(45, "<span class=\"cash-total-title\" b-o497x10f6x>优惠金额：</span>\r\n                        ");
        builder.OpenElement(46, "span");
        builder.AddAttribute(47, "class", "cash-total-num");
        builder.AddAttribute(48, CssScope);
        discountAmount = 0;
        // Only positive discounts are shown; zero or negative values display as 0.
        if (Order.DiscountAmount > 0)
        {
            discountAmount = Order.DiscountAmount;
        }
        builder.AddMarkupContent(49, "                            ¥");
        builder.AddContent(50, discountAmount);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(51, "\r\n                ");

        builder.OpenComponent<Divider>(52);
        builder.CloseComponent();
        builder.AddMarkupContent(53, "\r\n                ");

        // member information
        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "cash-total");
        builder.AddAttribute(56, CssScope);

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "cash-total-con");
        builder.AddAttribute(59, CssScope);
        builder.AddMarkupContent(60, "<span class=\"cash-total-title\" b-o497x10f6x>会员号：</span>\r\n                        ");
        builder.OpenElement(61, "span");
        builder.AddAttribute(62, "class", "cash-total-num");
        builder.AddAttribute(63, CssScope);
        // Member fields render as blank, or as 0 points, when the order has no member.
        builder.AddContent(64, GetCardNo());
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(65, "\r\n                    ");

        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "cash-total-con");
        builder.AddAttribute(68, CssScope);
        builder.AddMarkupContent(69, "<span class=\"cash-total-title\" b-o497x10f6x>会员姓名：</span>\r\n                        ");
        builder.OpenElement(70, "span");
        builder.AddAttribute(71, "class", "cash-total-num");
        builder.AddAttribute(72, CssScope);
        builder.AddContent(73, Order.Member?.Name ?? string.Empty);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(74, "\r\n                    ");

        builder.OpenElement(75, "div");
        builder.AddAttribute(76, "class", "cash-total-con");
        builder.AddAttribute(77, CssScope);
        builder.AddMarkupContent(78, "<span class=\"cash-total-title\" b-o497x10f6x>会员积分：</span>\r\n                        ");
        builder.OpenElement(79, "span");
        builder.AddAttribute(80, "class", "cash-total-num");
        builder.AddAttribute(81, CssScope);
        builder.AddContent(82, Order.Member?.TotalPoint ?? 0m);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(83, "\r\n        ");

        // right side: captions, product image or adverts
        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "main-right");
        builder.AddAttribute(86, CssScope);
        // The caption band appears only when it is enabled and at least one caption was loaded.
        if (ShowCaption && !TollTxt.IsNullOrEmpty())
        {
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "main-right-top");
            builder.AddAttribute(89, CssScope);
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "marquee-container");
            builder.AddAttribute(92, CssScope);
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "marquee-word " + GetFontStyle());
            builder.AddAttribute(95, CssScope);
            builder.AddContent(96, TollTxt);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(97, "div");
        builder.AddAttribute(98, "class", "main-right-bottom");
        builder.AddAttribute(99, CssScope);
        // Precedence for the lower right area: the product image when it is enabled and a row is
        // selected, then the carousel when adverts exist, and otherwise the fixed picture.
        if (ShowProductImage && CurOrderItem != null)
        {
            builder.OpenElement(100, "img");
            builder.AddAttribute(101, "class", "img");
            builder.AddAttribute(102, "src", GetProductImg());
            builder.AddAttribute(103, CssScope);
            builder.CloseElement();
        }
        else if (!AdImgs.IsNullOrEmpty())
        {
            builder.OpenComponent<Carousel>(104);
            builder.AddAttribute(105, "Class", "carousel");
            builder.AddAttribute(106, "ShowControls", false);
            builder.AddAttribute(107, "ShowIndicators", false);
            // The same sequence numbers repeat on every loop pass, which is the expected pattern
            // for items emitted in a loop.
            builder.AddAttribute(108, "ChildContent", (RenderFragment)(carouselBuilder =>
            {
                foreach (var adImg in AdImgs)
                {
                    carouselBuilder.OpenComponent<CarouselItem>(109);
                    carouselBuilder.AddAttribute(110, "Caption", "First slide label");
                    // The interval is in milliseconds, so the default LunboInterval of 3 gives
                    // 3000.
                    carouselBuilder.AddAttribute(111, "Interval", LunboInterval * 1000);
                    carouselBuilder.AddAttribute(112, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenElement(113, "img");
                        itemBuilder.AddAttribute(114, "class", "img");
                        itemBuilder.AddAttribute(115, "src", adImg);
                        itemBuilder.AddAttribute(116, CssScope);
                        itemBuilder.CloseElement();
                    }));
                    carouselBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
        else
        {
            // Shown when there is neither a selected product image nor any advert.
            builder.AddMarkupContent(117, "<img class=\"img\" src=\"images/secondary.jpg\" b-o497x10f6x>");
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
