/*
 * Shows a grid of product tiles, each with an image, name, price and a 新/促 corner badge, and
 * clicking a tile raises OnClick. Style settings come from a JSON global config read in
 * OnInitializedAsync. OnParametersSetAsync then sorts Products, wraps each one with its click
 * action, and splits the list into blocks of colCount into productList. BuildRenderTree draws
 * those blocks through the static ProductDisplay fragment. Above 100 products it draws them
 * through a Virtualize component that pages productList via LoadProducts. The shouldRender flag,
 * set from a hash of the inputs, stops unchanged parameters from rebuilding or re-rendering the
 * grid.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared
{
    /// <summary>
    /// Renders its tree by hand in BuildRenderTree rather than from Razor markup. Every field below
    /// must be set before OnParametersSetAsync splits the products into rows.
    /// </summary>
    public class ProductInfo : ComponentBase
    {
        /// <summary>
        /// Picks which ProductExt price field each tile shows (see the switch in ProductDisplay)
        /// and is part of the change hash.
        /// </summary>
        [Parameter]
        public PriceTypeEnum priceType { get; set; }

        private string plusPriceText = string.Empty;
        private string priceText = string.Empty;
        /// <summary>
        /// These defaults (5 columns, 4 rows, 16px) hold unless GetProductStyle finds an enabled
        /// style config that overrides them.
        /// </summary>
        private int colCount = 5;// 列数
        private int rowCount = 4;// 行数
        private int fontSize = 16;// 商品字体大小
        private string showProductImageStyle = "fill"; // 图片显示风格fill/contain
        private Alignment alignment = Alignment.Left;
        private SystemFont systemFont = SystemFont.正常;
        [Parameter]
        public List<ProductExt> Products { get; set; }
        [Parameter]
        public DALLALIN.RENRIRA.Android.Model.Member member { get; set; }
        /// <summary>
        /// These three initializers read BusinessDataCache once for each component instance, so
        /// config changes made later are not seen by a live component.
        /// </summary>
        private string newProductDayStr = BusinessDataCache.Cache.GetLineSystemSet("PRODUCT", "product_newProductDay");
        private string productParameter = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GlobalConfigStringValue("ProductStyleParameter");
        /// <summary>
        /// When false, GetProductStyle ignores productParameter and every display flag keeps its
        /// default.
        /// </summary>
        private bool enableProductStyle = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GlobalConfigBoolValue("ProductStyleEnable", false);
        private bool hidePrice = false;  // 隐藏商品价格
        private bool showBarcode = false;  // 显示商品条码
        private bool showUsejin = false;    // 显示商品使用斤
        private bool showUnit = false;   // 显示单位
        private int newProductDay; // 新品天数
        private string showPriceType;// 显示价格
        private bool showPicture = false; // 展示商品图片
        private bool mallFlag = false;
        private ProductOrderByType sortType; // 排序
        private ImageType showPictureType;  // 图片填充类型  
        /// <summary>
        /// Each inner list is one block of up to colCount tiles rendered as a single product-list
        /// row; it is rebuilt only when the change hash differs.
        /// </summary>
        private List<List<ProductExtDetailData>> productList = new List<List<ProductExtDetailData>>();
        // 用于虚拟化的组件引用
        private Virtualize<List<ProductExtDetailData>> virtualizeComponent;

        // 虚拟滚动开启阈值
        private const int USE_VIRTUAL_LIST_COUNT = 100;
        // 添加商品列表的哈希值缓存
        private int lastProductHashCode = 0;

        /// <summary>
        /// Pairs a product with the handler its tile's onclick runs, so the handler is created once
        /// per rebuild and not on every render.
        /// </summary>
        public class ProductExtDetailData
        {
            public ProductExt Product { get; set; }
            /// <summary>
            /// An Action, so the Task returned by OnClick.InvokeAsync is not awaited by the click.
            /// </summary>
            public Action ClickAction { get; set; }
        }

        /// <summary>
        /// Static lambda field: it cannot read instance state, so every setting arrives in the
        /// 14-item tuple. In order: price type, hide price, jin, price-auth key, show unit, show
        /// barcode, image fit, font px, font enum, show picture, member, new-product days, rows,
        /// cols.
        /// </summary>
        private RenderFragment<(List<ProductExtDetailData> products, (PriceTypeEnum, bool, bool, string, bool, bool, string, int, SystemFont, bool, Member, int, int, int)
            productParam)> ProductDisplay = data =>
    {
        var (products, config) = data;
        // priceText is declared outside the product loop, so it keeps its last value between
        // tiles; when prices are hidden (Item2) it is never set and stays empty for every tile.
        var priceText = string.Empty;
        var plusPriceText = string.Empty;
        // Local mallFlag is fixed at false here, so the mall-specific price rounding and spec-name
        // branches below do not run.
        var mallFlag = false;
        // An empty or null block still yields an empty div, so each caller always gets a fragment.
        if (products.IsNullOrEmpty())
        {
            return builder => { builder.AddMarkupContent(0, "<div></div>"); };
        }

        return builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "product-list");
            // Each row takes 1/rowCount of the container height, e.g. 4 rows gives calc((100% +
            // 0.5rem) / 4).
            builder.AddAttribute(2, "style", $"height: calc((100% + 0.5rem) / {config.Item13})");

            foreach (var item in products)
            {
                var product = item.Product;
                var salePrice = 0M;

                // Maps the price type to a ProductExt field. MemberPrice uses SalePrice, and an
                // enum value not listed leaves salePrice at 0.
                switch (config.Item1)
                {
                    case PriceTypeEnum.SalePrice:
                        salePrice = product.SalePrice;
                        break;
                    case PriceTypeEnum.配送价:
                        salePrice = product.PostPrice;
                        break;
                    case PriceTypeEnum.PurPrice:
                        salePrice = product.PurPrice;
                        break;
                    case PriceTypeEnum.最低售价:
                        salePrice = product.MinPrice;
                        break;
                    case PriceTypeEnum.BatchPrice:
                        salePrice = product.BatchPrice;
                        break;
                    case PriceTypeEnum.外送价:
                        salePrice = product.OtherPrice;
                        break;
                    case PriceTypeEnum.会员价:
                        salePrice = product.VipPrice;
                        break;
                    case PriceTypeEnum.MemberPrice:
                        salePrice = product.SalePrice;
                        break;
                }

                if (!config.Item2)
                {
                    // For a weighed steelyard product with the jin option on, the price is halved
                    // and rounded, e.g. 30.00 becomes 15.00.
                    if (config.Item3 && product.WeightFlag == 1 && product.WeightWay == ProductWeightWay.Steelyard)
                        salePrice = (salePrice / 2).ToRound();

                    if (mallFlag)
                        salePrice = DALLALIN.RENRIRA.Android.Business.Utils.OrderUtils.ToRound(salePrice);

                    decimal v = salePrice.ToRound();
                    var value = v.ToString();

                    // When a price-auth key is given and WorkerPriceAuth denies "select"/"price",
                    // the tile shows just "￥" with no number.
                    if (!string.IsNullOrEmpty(config.Item4)
                        && !BusinessDataCache.Cache.WorkerPriceAuth(config.Item4, "select", "price"))
                    {
                        value = "";
                    }

                    priceText = string.Format("￥{0}", value);
                }

                // Name gets an optional "(unit)" suffix, then is cut to 20 characters plus "...",
                // e.g. a 25-char name becomes the first 20 chars followed by "...".
                var productName = product.Name;
                if (mallFlag && !string.IsNullOrEmpty(product.SpecName))//开启混合销售优化，且是商城商品的话
                {
                    productName = string.Format("{0}{1}({2})", "", productName, product.SpecName);
                }
                if (config.Item5 && !string.IsNullOrEmpty(product.UnitName))
                {
                    productName = string.Format("{0}({1})", productName, product.UnitName);
                }
                productName = string.Format("{0}{1}", "", productName.Length > 20 ? productName.Substring(0, 20) + "..." : productName);

                var type = string.Empty;
                // Badge rule: created within newProductDay days gives 新 (新促 if also on promotion);
                // otherwise a current promotion gives 促. Example: created 3 days ago with 7 days
                // set means createTime+7 is 4 days ahead, so 新.
                var createTime = TryConvertUtil.ToDateTime(product.CreateDate);
                createTime = createTime.AddDays(config.Item12);
                if (createTime.CompareTo(DateTime.Now) >= 0)
                {
                    if (product.PromotionNow)
                        type = "新促";
                    else
                        type = "新";
                }
                else if (product.PromotionNow)
                    type = "促";

                if (product.PlusFlag)
                {
                    // Set only when PlusFlag is true, and it is shown below only under that same
                    // flag, so a value left over from an earlier tile is never displayed.
                    plusPriceText = string.Format("￥{0}", product.PlusPrice.ToRound());
                }

                // Converts the pixel size to rem at a 16px base, e.g. 20 gives 1.25 and 12 gives
                // 0.75.
                var fontSize = TryConvertUtil.ToDecimal(config.Item8 / 16M, 3);

                // 商品项
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "product-item");
                // Tile width is a 1/colCount share of the row plus 0.5rem, minus 0.5rem, e.g. with
                // 5 columns calc((100% + 0.5rem) / 5 - 0.5rem).
                builder.AddAttribute(6, "style", $"width: calc((100% + 0.5rem) / {config.Item14} - 0.5rem)");
                // The ClickAction made in GetProductDetailData is bound as the tile's click
                // handler.
                builder.AddAttribute(7, "onclick", item.ClickAction);

                // 商品图片
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "product-img");
                builder.OpenElement(10, "img");
                builder.AddAttribute(11, "style", $"object-fit: {config.Item7}");
                // With a stored image and pictures enabled, the URL is forced to https and given
                // an OSS x-oss-process query (auto-orient, fit to width 704, quality 80, jpg);
                // otherwise a local placeholder image is used.
                builder.AddAttribute(12, "src", (!string.IsNullOrEmpty(product.StorageAddress) && config.Item10) ? (product.StorageAddress.Replace("http://", "https://") + "?x-oss-process=image/auto-orient,1/resize,m_lfit,w_704/quality,q_80/format,jpg") : "images/no-product.png");
                builder.CloseElement();
                builder.CloseElement();

                // 商品信息
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "product-info");

                // Barcode line appears only when the show-barcode option is on.
                if (config.Item6)
                {
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "bar-code ellipsis");
                    builder.AddContent(17, product.BarCode);
                    builder.CloseElement();
                }

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "name ellipsis-two-line");
                // Bold is chosen when the font enum's name contains 加粗, so each 加粗 variant in
                // SystemFont renders bold and the rest at weight 100.
                builder.AddAttribute(20, "style", $"font-size:" + fontSize + "rem; font-weight:" + (config.Item9.ToString().Contains("加粗") ? "bold" : "100"));
                builder.AddContent(21, productName);
                builder.CloseElement();

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "price");
                // The plus icon and plus price need both the product's PlusFlag and a non-null
                // member.
                if (product.PlusFlag && config.Item11 != null)
                {
                    builder.AddMarkupContent(24, "<img class=\"plus-icon\" src=\"images/member/plus-icon.png\">\r\n                            ");
                    builder.OpenElement(25, "span");
                    builder.AddAttribute(26, "class", "plus-price");
                    builder.AddContent(27, plusPriceText);
                    builder.CloseElement();
                }

                builder.OpenElement(28, "span");
                builder.AddContent(29, priceText);
                builder.CloseElement();
                builder.CloseElement();
                // Closes the price div and then the product-info div, leaving only the
                // product-item open for the badge.
                builder.CloseElement();

                // The corner badge is emitted only when one of 新, 新促 or 促 was chosen.
                if (!string.IsNullOrWhiteSpace(type))
                {
                    builder.OpenElement(30, "div");
                    builder.AddAttribute(31, "class", "promotion-angle");
                    builder.OpenElement(32, "div");
                    builder.AddContent(33, type);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            builder.CloseElement();
        };
    };

        [Microsoft.AspNetCore.Components.Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Parameter]
        public EventCallback<Tuple<ProductExt, OrderItemJoinType>> OnClick { get; set; }

        /// <summary>
        /// Renders nothing when Products is null or empty; otherwise it renders from productList,
        /// which OnParametersSetAsync fills.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Products.IsNullOrEmpty())
            {
                // Built in the order ProductDisplay reads its tuple items (Item1 to Item14);
                // reordering either side changes which setting each item means.
                var productParam = (priceType, hidePrice, showUsejin, showPriceType, showUnit, showBarcode, showProductImageStyle,
                    fontSize, systemFont, showPicture, member, newProductDay, rowCount, colCount);

                // The threshold counts products, but Virtualize pages rows, e.g. 101 products at 5
                // columns give 21 rows.
                if (Products.Count > USE_VIRTUAL_LIST_COUNT)
                {
                    // 数据量大时使用虚拟滚动
                    builder.OpenComponent<Virtualize<List<ProductExtDetailData>>>(0);
                    // Rows are fetched on demand from productList through LoadProducts instead of
                    // all being rendered.
                    builder.AddAttribute(1, "ItemsProvider", new ItemsProviderDelegate<List<ProductExtDetailData>>(LoadProducts));
                    builder.AddAttribute(2, "OverscanCount", 5);
                    // Each row Virtualize hands over is drawn with the same ProductDisplay used in
                    // the non-virtual path.
                    builder.AddAttribute(3, "ChildContent", (RenderFragment<List<ProductExtDetailData>>)(products => childBuilder =>
                    {
                        childBuilder.AddContent(4, ProductDisplay((products, productParam)));
                    }));
                    // Captures the Virtualize instance so OnParametersSetAsync can call
                    // RefreshDataAsync; it stays null until this branch has rendered once.
                    builder.AddComponentReferenceCapture(5, value => virtualizeComponent = (Virtualize<List<ProductExtDetailData>>)value);
                    builder.CloseComponent();
                    return;
                }

                // With 100 products or fewer, every row is added directly in one pass.
                foreach (var row in productList)
                {
                    builder.AddContent(6, ProductDisplay((row, productParam)));
                }
            }
        }

        /// <summary>
        /// Lets OnParametersSetAsync stop renders when the change hash is unchanged.
        /// </summary>
        protected override bool ShouldRender()
        {
            return shouldRender;
        }

        /// <summary>
        /// GetProductStyle runs first because colCount and the other style fields it sets are used
        /// when OnParametersSetAsync splits the products into rows.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await GetProductStyle();
            // An unset or unparsable newProductDay counts as 0 days (ToInt's own default, int.MinValue, overflows AddDays).
            newProductDay = TryConvertUtil.ToInt(newProductDayStr, 0);
            await base.OnInitializedAsync();
        }

        // 添加一个标志来跟踪是否需要重新渲染
        private bool shouldRender = true;

        /// <summary>
        /// Rebuilds productList only when the hash of Products, member and priceType changes, then
        /// refreshes whichever view (virtual or direct) is in use.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // 先基类参数重设置
            await base.OnParametersSetAsync();

            // Sorting, wrapping and row splitting all happen only in this non-empty branch.
            if (Products != null && Products.Count > 0)
            {
                // 计算哈希值判断 Products 是否发生变化
                var currentHashCode = HashCode.Combine(Products, member, priceType);
                // List hash codes come from object identity. The grid is rebuilt only when a
                // different list instance, member or price type arrives. Changes made inside the
                // same list are not picked up.
                shouldRender = (lastProductHashCode != currentHashCode);
                if (shouldRender)
                {
                    lastProductHashCode = currentHashCode;
                }
                else
                {
                    // Parameters are unchanged: nothing is rebuilt, and ShouldRender returns false
                    // for this update.
                    return;
                }

            // 耗时数据加工
            switch (sortType)
            {
                // Sorting replaces Products with a new list, but the hash was taken from the
                // parent's instance before sorting, so the same list passed again still matches.
                case ProductOrderByType.按条码排序:
                    Products = Products.OrderBy(x => x.BarCode).ToList();
                    break;
                case ProductOrderByType.按售价降序排序:
                    Products = Products.OrderByDescending(x => x.SalePrice).ToList();
                    break;
                case ProductOrderByType.按售价升序排序:
                    Products = Products.OrderBy(x => x.SalePrice).ToList();
                    break;
            }

            // Timing of the wrap-and-split step; spTime is measured but not used afterwards.
            var sw = Stopwatch.GetTimestamp();
            var productGroups = new List<ProductExtDetailData>();

            foreach (var product in Products)
            {
                // deepCopy is false, so each tile holds the caller's own ProductExt instance.
                productGroups.Add(GetProductDetailData(product, false));
            }

            // colCount sets how many products go into each row block.
            productList = productGroups.GetBlockList(colCount);
            var spTime = Stopwatch.GetElapsedTime(sw).TotalMilliseconds;
        }
            else
            {
                // 清空列表
                productList.Clear();
                // An empty or null list always clears the rows and forces a render.
                shouldRender = true;
            }

            // Skipped when the hash matched, because that path returned early.
            if (shouldRender)
            {
                // 刷新虚拟化组件
                if (Products?.Count > USE_VIRTUAL_LIST_COUNT)
                {
                    // On the first parameter set nothing has rendered yet, so the reference is
                    // null and the refresh is skipped.
                    if (virtualizeComponent != null)
                    {
                        await virtualizeComponent.RefreshDataAsync();
                        StateHasChanged();
                    }
                }
                else
                {
                    // Calls the page's setterScrollTop function with the id productListId and "0".
                    // This branch also runs when Products is empty or null.
                    await JSRuntime.InvokeVoidAsync("setterScrollTop", new object[] { "productListId", "0" });
                    StateHasChanged();
                }
            }

        }

        // 实际读取数据方法
        private ValueTask<ItemsProviderResult<List<ProductExtDetailData>>> LoadProducts(ItemsProviderRequest request)
        {
            // Counts rows, not products, because productList holds blocks of colCount items.
            var totalCount = productList.Count;

            // Rows left from StartIndex, capped at the request, e.g. 30 rows, start 25, count 10
            // gives 5. A start past the end gives a negative count, and Take then returns no rows.
            var numProducts = Math.Min(request.Count, totalCount - request.StartIndex);


            return ValueTask.FromResult(new ItemsProviderResult<List<ProductExtDetailData>>(
                productList
                    .Skip(request.StartIndex)
                    .Take(numProducts)
                    .ToList(),
                totalCount
            ));
        }

        /// <summary>
        /// Wraps a product with its click handler. With deepCopy, the product is rebuilt field by
        /// field and SpecList gets new ProductSpec objects, but other list fields such as
        /// BindingList and PromotionList still share the source's instances.
        /// </summary>
        private ProductExtDetailData GetProductDetailData(ProductExt product, bool deepCopy = true)
        {
            var detail = new ProductExtDetailData();
            if (deepCopy)
            {
                detail.Product = new()
                {
                    AllCode = product.AllCode,
                    AllowEditSup = product.AllowEditSup,
                    BarCode = product.BarCode,
                    BatchPrice = product.BatchPrice,
                    BatchStockFlag = product.BatchStockFlag,
                    BindingList = product.BindingList,
                    BranchPrice = product.BranchPrice,
                    BrandId = product.BrandId,
                    BrandName = product.BrandName,
                    CategoryId = product.CategoryId,
                    CategoryName = product.CategoryName,
                    CategoryNo = product.CategoryNo,
                    CategoryPath = product.CategoryPath,
                    ColorIds = product.ColorIds,
                    ColorSizeFlag = product.ColorSizeFlag,
                    CreateDate = product.CreateDate,
                    CreateUser = product.CreateUser,
                    Ext1 = product.Ext1,
                    ExtendInfo = product.ExtendInfo,
                    ForeBargain = product.ForeBargain,
                    ForeDiscount = product.ForeDiscount,
                    ForeGift = product.ForeGift,
                    Id = product.Id,
                    isBag = product.isBag,
                    IsDefault = product.IsDefault,
                    LabelPrintFlag = product.LabelPrintFlag,
                    LyRate = product.LyRate,
                    MallFlag = product.MallFlag,
                    ManagerType = product.ManagerType,
                    ManagerTypeStr = product.ManagerTypeStr,
                    MinPrice = product.MinPrice,
                    ModifyDate = product.ModifyDate,
                    ModifyUser = product.ModifyUser,
                    Name = product.Name,
                    No = product.No,
                    OtherNo = product.OtherNo,
                    OtherPrice = product.OtherPrice,
                    Pager = product.Pager,
                    PlusFlag = product.PlusFlag,
                    PlusPrice = product.PlusPrice,
                    PointFlag = product.PointFlag,
                    PointValue = product.PointValue,
                    PosSellFlag = product.PosSellFlag,
                    PostPrice = product.PostPrice,
                    ProductArea = product.ProductArea,
                    ProductPriceLabelTicket = product.ProductPriceLabelTicket,
                    PromotionFlag = product.PromotionFlag,
                    PromotionList = product.PromotionList,
                    PromotionNow = product.PromotionNow,
                    PurchaseControl = product.PurchaseControl,
                    PurchaserCycle = product.PurchaserCycle,
                    PurchaseSpec = product.PurchaseSpec,
                    PurchaseTax = product.PurchaseTax,
                    PurPrice = product.PurPrice,
                    QuickInventoryFlag = product.QuickInventoryFlag,
                    Rem = product.Rem,
                    ReturnRate = product.ReturnRate,
                    ReturnType = product.ReturnType,
                    SalePrice = product.SalePrice,
                    SaleTax = product.SaleTax,
                    SelectedSpec = product.SelectedSpec,
                    ShortName = product.ShortName,
                    SizeIds = product.SizeIds,
                    SlaveNum = product.SlaveNum,
                    SpecCode = product.SpecCode,
                    SpecialPrice = product.SpecialPrice,
                    SpecialPriceLimitDateDesc = product.SpecialPriceLimitDateDesc,
                    SpecId = product.SpecId,
                    SpecList = new List<ProductSpec>(),
                    SpecName = product.SpecName,
                    SpecNoRule = product.SpecNoRule,
                    SpNum = product.SpNum,
                    Status = product.Status,
                    StatusStr = product.StatusStr,
                    SteelyardCode = product.SteelyardCode,
                    StockFlag = product.StockFlag,
                    StockQuantity = product.StockQuantity,
                    StorageAddress = product.StorageAddress,
                    StorageType = product.StorageType,
                    SubNo = product.SubNo,
                    SupplierId = product.SupplierId,
                    SupplierName = product.SupplierName,
                    SupplierNo = product.SupplierNo,
                    TenantId = product.TenantId,
                    Type = product.Type,
                    UnitId = product.UnitId,
                    UnitName = product.UnitName,
                    ValidDays = product.ValidDays,
                    ValidendDate = product.ValidendDate,
                    ValidStartDate = product.ValidStartDate,
                    VipPrice = product.VipPrice,
                    VipPrice2 = product.VipPrice2,
                    VipPrice3 = product.VipPrice3,
                    VipPrice4 = product.VipPrice4,
                    VipPrice5 = product.VipPrice5,
                    WeightFlag = product.WeightFlag,
                    WeightWay = product.WeightWay
                };

                // The copy starts with an empty SpecList, so a null or empty source list leaves it
                // empty rather than null.
                if(!product.SpecList.IsNullOrEmpty())
                {
                    foreach(var spec in product.SpecList)
                    {
                        detail.Product.SpecList.Add(new ProductSpec()
                        {
                            BatchPrice = spec.BatchPrice,
                            BatchPrice2 = spec.BatchPrice2,
                            BatchPrice3 = spec.BatchPrice3,
                            BatchPrice4 = spec.BatchPrice4,
                            BatchPrice5 = spec.BatchPrice5,
                            BatchPrice6 = spec.BatchPrice6,
                            BatchPrice7 = spec.BatchPrice7,
                            BatchPrice8 = spec.BatchPrice8,
                            ColorId = spec.ColorId,
                            CreateDate = spec.CreateDate,
                            CreateUser = spec.CreateUser,
                            Id = spec.Id,
                            isBag = spec.isBag,
                            IsDefault = spec.IsDefault,
                            LowerLimit = spec.LowerLimit,
                            MinPrice = spec.MinPrice,
                            ModifyDate = spec.ModifyDate,
                            ModifyUser= spec.ModifyUser,
                            OtherPrice = spec.OtherPrice,
                            Pager = spec.Pager,
                            PlusFlag= spec.PlusFlag,
                            PlusPrice = spec.PlusPrice,
                            PostPrice = spec.PostPrice,
                            ProductId = spec.ProductId,
                            PurchaseSpec= spec.PurchaseSpec,
                            PurPrice= spec.PurPrice,
                            SalePrice = spec.SalePrice,
                            SizeId= spec.SizeId,
                            SpecCode = spec.SpecCode,
                            Specification = spec.Specification,
                            SpecNo= spec.SpecNo,
                            Status= spec.Status,
                            StorageAddress= spec.StorageAddress,
                            StorageType = spec.StorageType,
                            TenantId = spec.TenantId,
                            TopLimit= spec.TopLimit,
                            ValidendDate= spec.ValidendDate,
                            ValidStartDate= spec.ValidStartDate,
                            VipPrice = spec.VipPrice,
                            VipPrice2 = spec.VipPrice2,
                            VipPrice3 = spec.VipPrice3,
                            VipPrice4 = spec.VipPrice4,
                            VipPrice5 = spec.VipPrice5
                        });
                    } 
                }
            }
            else
            {
                // Without deepCopy the detail shares the caller's object, so later changes to it
                // show in the tile.
                detail.Product = product;
            }
            // Each click passes DeepCloneByEmit of detail.Product, not detail.Product itself, with
            // OrderItemJoinType.Manual.
            detail.ClickAction = () => OnClick.InvokeAsync(new Tuple<ProductExt, OrderItemJoinType>(detail.Product.DeepCloneByEmit(),
                OrderItemJoinType.Manual));
            return detail;
        }

        /// <summary>
        /// Applies the ProductStyleParameter JSON to the display fields. If the feature is off or
        /// the JSON gives a null model, every default is kept.
        /// </summary>
        private async Task GetProductStyle()
        {
            if (enableProductStyle)
            {
                // productParameter is read once when the component is created.
                var model = JsonUtils.Deserialize<ProductStyleParam>(productParameter);
                if (model != null)
                {
                    // The integer flags count as on only when exactly 1.
                    hidePrice = model.HidePrice == 1; // 是否隐藏价格
                    showBarcode = model.ShowBarcode == 1; // 是否显示条码
                    showUsejin = model.ShowUsejin == 1;	// 是否显示斤
                    showUnit = model.ShowUnit == 1; // 是否显示单位
                    // Columns and Rows are taken as given, with no range check.
                    colCount = model.Columns;// 列数
                    rowCount = model.Rows; //  行数
                    showPicture = model.ShowPicture == 1;// 是否显示图片
                    sortType = model.ProductSortType; //  排序
                    showPictureType = model.ShowPictureType; // 图片填充类型
                    // StretchingFilling maps to CSS object-fit fill; every other image type maps
                    // to contain.
                    showProductImageStyle = showPictureType == ImageType.StretchingFilling ? "fill" : "contain";
                    systemFont = model.Font; //  字体
                    // fontSize must follow systemFont because ConvertFontSize maps that enum to
                    // pixels.
                    fontSize = ConvertFontSize(systemFont);
                }
            }
             await Task.CompletedTask;
        }

        /// <summary>
        /// Maps each font size and its bold twin to the same pixel size: 12, 16, 20, 26 or 35.
        /// </summary>
        private int ConvertFontSize(SystemFont font)
        {
            // An enum value not listed keeps the current fontSize, by default 16.
            var fontSize = this.fontSize;
            switch (font)
            {
                case SystemFont.小字:
                case SystemFont.小字加粗:
                    fontSize = 12;
                    break;
                case SystemFont.正常:
                case SystemFont.正常加粗:
                    fontSize = 16;
                    break;
                case SystemFont.大字:
                case SystemFont.大字加粗:
                    fontSize = 20;
                    break;
                case SystemFont.超大:
                case SystemFont.超大加粗:
                    fontSize = 26;
                    break;
                case SystemFont.巨无霸:
                case SystemFont.巨无霸加粗:
                    fontSize = 35;
                    break;
            }
            return fontSize;
        }
    }
}
