/*
 * Describes one line of a point-of-sale order and carries it both to the SQLite table
 * pos_order_item and to JSON through Newtonsoft. With opt-in serialization, only members tagged
 * JsonProperty reach JSON, and members tagged Ignore stay out of the table. So the refund,
 * promotion, flavor and product-detail members travel in JSON but are never stored, and the two
 * JsonIgnore flavor-name properties go to neither. Several getters derive values from other
 * members on each read: the display name from product, spec and product details, the usable refund
 * quantity and amount from totals minus refunds, and two flavor summaries from the Flavors list.
 * The class also serves as its own equality comparer, matching items by Id alone.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
namespace DALLALIN.RENRIRA.Android.Model.DataModels;

/// <summary>
/// 订单明细
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[Serializable] //可序列化
[Table("pos_order_item")] //链接到数据库的表名
public class OrderItem : BaseEntity, IEqualityComparer<OrderItem>
{
    /// <summary>
    /// Backing value for the DisplayName setter only; the getter rebuilds and overwrites it on
    /// every read.
    /// </summary>
    private string _displayName;
    /// <summary>
    /// Zero means no override, and UsableRefundQuantity then computes its value instead of
    /// returning this field.
    /// </summary>
    private decimal _usableRefundQuantity;
    /// <summary>
    /// Zero means no override, and UsableRefundAmount then computes its value instead of returning
    /// this field.
    /// </summary>
    private decimal _usableRefundAmount;
    /// <summary>
    /// Compared with "0" in DisplayName; at this default, a product whose details list exactly one
    /// spec is shown without the spec suffix.
    /// </summary>
    private string posShowProductSpec = "0";

    /// <summary>
    /// Leaves the spec-display setting at "0", the value that hides a single spec in DisplayName.
    /// </summary>
    public OrderItem()
    {
    }

    /// <summary>
    /// Any value other than "0", including null or empty, keeps the spec in parentheses in
    /// DisplayName even when the product has only one spec.
    /// </summary>
    public OrderItem(string showProductSpec)
    {
        posShowProductSpec = showProductSpec;
    }

    [JsonProperty(PropertyName = "tenantId")]
    [Column("tenantId")]
    public string TenantId { set; get; }

    [JsonProperty(PropertyName = "orderId")]
    [Column("orderId")]
    public string OrderId { set; get; }

    [JsonProperty(PropertyName = "tradeNo")]
    [Column("tradeNo")]
    public string TradeNo { set; get; }

    [JsonProperty(PropertyName = "orderNo")]
    [Column("orderNo")]
    public int OrderNo { set; get; }

    [JsonProperty(PropertyName = "productId")]
    [Column("productId")]
    public string ProductId { set; get; }

    [JsonProperty(PropertyName = "productName")]
    [Column("productName")]
    public string ProductName { set; get; }

    [JsonProperty(PropertyName = "shortName")]
    [Column("shortName")]
    public string ShortName { set; get; }

    [JsonProperty(PropertyName = "specId")]
    [Column("specId")]
    public string SpecId { set; get; }

    [JsonProperty(PropertyName = "specName")]
    [Column("specName")]
    public string SpecName { set; get; }

    [JsonProperty(PropertyName = "displayName")]
    [Column("displayName")]
    public string DisplayName
    {
        // Builds the name fresh on each read: ProductName, plus SpecName in parentheses when
        // SpecName is non-empty, so "Tea" and "Large" give "Tea(Large)".
        get
        {
            var tempPspecName = "";
            var tempPname = "";
            tempPname = ProductName;
            tempPspecName = tempPname;
            if (!string.IsNullOrEmpty(SpecName))
            {
                tempPspecName += $"{"("}{SpecName}{")"}";
            }

            //前端显示商品名称下面附已选规格
            if (ProductExt != null && ProductExt.SpecList != null && ProductExt.SpecList.Count == 1)
            {
                // Reached only when ProductExt and its SpecList exist and the list holds exactly
                // one spec; with the setting "0" the suffix is dropped and "Tea(Large)" becomes
                // "Tea" again, while a list of two specs keeps it.
                if (!string.IsNullOrEmpty(posShowProductSpec) && posShowProductSpec.Equals("0"))
                {
                    tempPspecName = tempPname;
                }
            }
            // Storing into the field does not let a set value survive, because the next read
            // recomputes it.
            _displayName = tempPspecName;
            return _displayName;
        }
        // A value set here, for instance by deserialization, is replaced the next time the getter
        // runs.
        set
        {
            _displayName = value;
        }
    }

    [JsonProperty(PropertyName = "quantity")]
    [Column("quantity")]
    public decimal Quantity { set; get; }

    /// <summary>
    /// Sent in JSON under slaveNum but excluded from the table, like every member tagged Ignore.
    /// </summary>
    [JsonProperty(PropertyName = "slaveNum")]
    [Ignore]
    public decimal SlaveNum { get; set; }

    [JsonProperty(PropertyName = "weightContinue")]
    [Ignore]
    public bool WeightContinue { get; set; }

    /// <summary>
    /// Quantity already refunded, under the key and column rquantity; UsableRefundQuantity
    /// subtracts it from Quantity.
    /// </summary>
    [JsonProperty(PropertyName = "rquantity")]
    [Column("rquantity")]
    public decimal RefundQuantity { set; get; }

    [JsonProperty(PropertyName = "usableRefundQuantity")]
    [Ignore]
    public decimal UsableRefundQuantity
    {
        get
        {
            // A nonzero stored value wins; with zero, the remainder is derived, so Quantity 5 and
            // RefundQuantity 2 give 3. A stored zero therefore cannot be returned as such, and a
            // negative difference is passed through unchanged.
            if (_usableRefundQuantity != 0.0m)
            {
                return _usableRefundQuantity;
            }
            else
            {
                return Quantity - RefundQuantity;
            }
        }
        set
        {
            _usableRefundQuantity = value;
        }
    }

    /// <summary>
    /// Amount already refunded, under the key and column ramount; UsableRefundAmount subtracts it
    /// from the receivable total.
    /// </summary>
    [JsonProperty(PropertyName = "ramount")]
    [Column("ramount")]
    public decimal RefundAmount { set; get; }

    [JsonProperty(PropertyName = "depositQuantity")]
    [Ignore]
    public decimal DepositQuantity { set; get; }

    [JsonProperty(PropertyName = "usableRefundAmount")]
    [Ignore]
    public decimal UsableRefundAmount
    {
        get
        {
            // Same rule as UsableRefundQuantity: the nonzero stored value comes first, otherwise
            // TotalReceivableAmonut minus RefundAmount, so 30.00 receivable with 12.50 refunded
            // gives 17.50.
            if (_usableRefundAmount != 0.0m)
            {
                return _usableRefundAmount;
            }
            else
            {
                return TotalReceivableAmonut - RefundAmount;
            }
        }
        set
        {
            _usableRefundAmount = value;
        }
    }

    [JsonProperty(PropertyName = "orgItemId")]
    [Column("orgItemId")]
    public string OrgItemId { set; get; }

    [JsonProperty(PropertyName = "salePrice")]
    [Column("salePrice")]
    public decimal SalePrice { set; get; }

    [JsonProperty(PropertyName = "price")]
    [Column("price")]
    public decimal Price { set; get; }

    [JsonProperty(PropertyName = "bargainReason")]
    [Column("bargainReason")]
    public string BargainReason { set; get; }

    [JsonProperty(PropertyName = "discountPrice")]
    [Column("discountPrice")]
    public decimal DiscountPrice { set; get; }

    [JsonProperty(PropertyName = "isPlusPrice")]
    [Column("isPlusPrice")]
    public int IsPlusPrice { get; set; }

    /// <summary>
    /// From here through VipPrice5, every pricing member except VipPrice is JSON-only and never
    /// reaches the table.
    /// </summary>
    [JsonProperty(PropertyName = "exceedPlus")]
    [Ignore]
    public bool ExceedPlus { get; set; }

    [JsonProperty(PropertyName = "priceType")]
    [Ignore]
    public int PriceType { get; set; }
    [JsonProperty(PropertyName = "plusPrice")]
    [Ignore]
    public decimal PlusPrice { get; set; }
    [JsonProperty(PropertyName = "plusFlag")]
    [Ignore]
    public bool PlusFlag { get; set; }
    [JsonProperty(PropertyName = "validStartDate")]
    [Ignore]
    public string ValidStartDate { get; set; }
    [JsonProperty(PropertyName = "validendDate")]
    [Ignore]
    public string ValidendDate { get; set; }
    [JsonProperty(PropertyName = "vipPrice")]
    [Column("vipPrice")]
    public decimal VipPrice { set; get; }

    [JsonProperty(PropertyName = "vipPrice2")]
    [Ignore]
    public decimal VipPrice2 { get; set; }

    [JsonProperty(PropertyName = "vipPrice3")]
    [Ignore]
    public decimal VipPrice3 { get; set; }

    [JsonProperty(PropertyName = "vipPrice4")]
    [Ignore]
    public decimal VipPrice4 { get; set; }

    [JsonProperty(PropertyName = "vipPrice5")]
    [Ignore]
    public decimal VipPrice5 { get; set; }

    [JsonProperty(PropertyName = "otherPrice")]
    [Column("otherPrice")]
    public decimal OtherPrice { get; set; }

    [JsonProperty(PropertyName = "batchPrice")]
    [Column("batchPrice")]
    public decimal BatchPrice { get; set; }

    [JsonProperty(PropertyName = "postPrice")]
    [Column("postPrice")]
    public decimal PostPrice { get; set; }

    [JsonProperty(PropertyName = "purPrice")]
    [Column("purPrice")]
    public decimal PurPrice { get; set; }

    [JsonProperty(PropertyName = "minPrice")]
    [Column("minPrice")]
    public decimal MinPrice { get; set; }

    /// <summary>
    /// JSON-only, unlike the stored price columns above it.
    /// </summary>
    [JsonProperty(PropertyName = "purchaseSpec")]
    [Ignore]
    public decimal PurchaseSpec { set; get; }

    [JsonProperty(PropertyName = "giftQuantity")]
    [Column("giftQuantity")]
    public decimal GiftQuantity { set; get; }

    [JsonProperty(PropertyName = "giftAmount")]
    [Column("giftAmount")]
    public decimal GiftAmount { get; set; }

    [JsonProperty(PropertyName = "giftReason")]
    [Column("giftReason")]
    public string GiftReason { get; set; }

    [JsonProperty(PropertyName = "flavorCount")]
    [Column("flavorCount")]
    public int FlavorCount { get; set; }

    [JsonProperty(PropertyName = "flavorAmount")]
    [Column("flavorAmount")]
    public decimal FlavorAmount { get; set; }

    [JsonProperty(PropertyName = "flavorDiscountAmount")]
    [Column("flavorDiscountAmount")]
    public decimal FlavorDiscountAmount { get; set; }

    [JsonProperty(PropertyName = "flavorReceivableAmount")]
    [Column("flavorReceivableAmount")]
    public decimal FlavorReceivableAmount { get; set; }

    [JsonProperty(PropertyName = "flavorNames")]
    [Column("flavorNames")]
    public string FlavorNames { get; set; }

    [JsonProperty(PropertyName = "amount")]
    [Column("amount")]
    public decimal Amount { get; set; }

    [JsonProperty(PropertyName = "totalAmount")]
    [Column("totalAmount")]
    public decimal TotalAmount { get; set; }

    [JsonProperty(PropertyName = "discountAmount")]
    [Column("discountAmount")]
    public decimal DiscountAmount { get; set; }

    [JsonProperty(PropertyName = "receivableAmount")]
    [Column("receivableAmount")]
    public decimal ReceivableAmount { get; set; }

    [JsonProperty(PropertyName = "joinType")]
    [Column("joinType")]
    public OrderItemJoinType JoinType { get; set; }

    [JsonProperty(PropertyName = "labelAmount")]
    [Column("labelAmount")]
    public decimal LabelAmount { get; set; }

    [JsonProperty(PropertyName = "totalDiscountAmount")]
    [Column("totalDiscountAmount")]
    public decimal TotalDiscountAmount { get; set; }

    /// <summary>
    /// The C# name differs from the key and column totalReceivableAmount; UsableRefundAmount reads
    /// it by the C# name, so renaming the property means updating that getter.
    /// </summary>
    [JsonProperty(PropertyName = "totalReceivableAmount")]
    [Column("totalReceivableAmount")]
    public decimal TotalReceivableAmonut { get; set; }

    [JsonProperty(PropertyName = "shareCouponLeastCost")]
    [Column("shareCouponLeastCost")]
    public decimal ShareCouponLeastCost { set; get; }

    [JsonProperty(PropertyName = "couponAmount")]
    [Column("couponAmount")]
    public decimal CouponAmount { get; set; }

    [JsonProperty(PropertyName = "totalReceivableRemoveCouponAmount")]
    [Column("totalReceivableRemoveCouponAmount")]
    public decimal TotalReceivableRemoveCouponAmount { get; set; }

    [JsonProperty(PropertyName = "totalReceivableRemoveCouponLeastCost")]
    [Column("totalReceivableRemoveCouponLeastCost")]
    public decimal TotalReceivableRemoveCouponLeastCost { get; set; }

    [JsonProperty(PropertyName = "realPayAmount")]
    [Column("realPayAmount")]
    public decimal RealPayAmount { get; set; }

    [JsonProperty(PropertyName = "shareMemberId")]
    [Column("shareMemberId")]
    public string ShareMemberId { get; set; }

    [JsonProperty(PropertyName = "malingAmount")]
    [Column("malingAmount")]
    public decimal MalingAmount { get; set; }

    [JsonProperty(PropertyName = "discountRate")]
    [Column("discountRate")]
    public decimal DiscountRate { get; set; }
    [JsonProperty(PropertyName = "totalDiscountRate")]
    [Column("totalDiscountRate")]
    public decimal TotalDiscountRate { get; set; }
    [JsonProperty(PropertyName = "itemSource")]
    [Column("itemSource")]
    public OrderSource ItemSource { get; set; }

    [JsonProperty(PropertyName = "posNo")]
    [Column("posNo")]
    public string PosNo { get; set; }

    [JsonProperty(PropertyName = "chudaFlag")]
    [Column("chudaFlag")]
    public string ChudaFlag { set; get; }

    [JsonProperty(PropertyName = "chuda")]
    [Column("chuda")]
    public string Chuda { set; get; }

    [JsonProperty(PropertyName = "chudaQty")]
    [Column("chudaQty")]
    public decimal ChudaQty { set; get; }

    [JsonProperty(PropertyName = "chupinFlag")]
    [Column("chupinFlag")]
    public string ChupinFlag { set; get; }

    [JsonProperty(PropertyName = "chupin")]
    [Column("chupin")]
    public string Chupin { set; get; }

    [JsonProperty(PropertyName = "chupinQty")]
    [Column("chupinQty")]
    public decimal ChupinQty { set; get; }

    [JsonProperty(PropertyName = "chuDaLabelFlag")]
    [Column("chuDaLabelFlag")]
    public string ChuDaLabelFlag { set; get; }

    [JsonProperty(PropertyName = "chuDaLabel")]
    [Column("chuDaLabel")]
    public string ChuDaLabel { set; get; }

    [JsonProperty(PropertyName = "chuDaLabelQty")]
    [Column("chuDaLabelQty")]
    public decimal ChuDaLabelQty { set; get; }

    [JsonProperty(PropertyName = "cartDiscount")]
    [Column("cartDiscount")]
    public decimal CartDiscount { set; get; }

    [JsonProperty(PropertyName = "underline")]
    [Column("underline")]
    public int Underline { get; set; }

    [JsonProperty(PropertyName = "group")]
    [Column("group")]
    public string Group { get; set; }

    [JsonProperty(PropertyName = "parentId")]
    [Column("parentId")]
    public string ParentId { get; set; }

    [JsonProperty(PropertyName = "flavor")]
    [Column("flavor")]
    public int Flavor { get; set; }

    [JsonProperty(PropertyName = "scheme")]
    [Column("scheme")]
    public string Scheme { set; get; }

    [JsonProperty(PropertyName = "rowType")]
    [Column("rowType")]
    public OrderRowType RowType { get; set; }

    [JsonProperty(PropertyName = "suitId")]
    [Column("suitId")]
    public string SuitId { set; get; }

    [JsonProperty(PropertyName = "suitQuantity")]
    [Column("suitQuantity")]
    public decimal SuitQuantity { set; get; }

    [JsonProperty(PropertyName = "suitAddPrice")]
    [Column("suitAddPrice")]
    public decimal SuitAddPrice { set; get; }

    [JsonProperty(PropertyName = "suitAmount")]
    [Column("suitAmount")]
    public decimal SuitAmount { set; get; }

    /// <summary>
    /// Product details come from the JSON key product and are not stored; DisplayName reads their
    /// SpecList, and a null here keeps the spec suffix.
    /// </summary>
    [JsonProperty(PropertyName = "product")]
    [Ignore]
    public ProductExt ProductExt { set; get; }

    /// <summary>
    /// JSON-only, as is AttendPromotions below, so both lists are unset on items read back from the
    /// table.
    /// </summary>
    [JsonProperty(PropertyName = "promotions")]
    [Ignore]
    public List<PromotionItem> Promotions { set; get; }

    [JsonProperty(PropertyName = "attendPromotions")]
    [Ignore]
    public List<PromotionItem> AttendPromotions { set; get; }

    /// <summary>
    /// Source for LabelFlavorNames and CheckoutFlavorNames; it is JSON-only and has no initializer,
    /// so an item read back from the table comes with this list unset and both summaries return
    /// empty strings.
    /// </summary>
    [JsonProperty(PropertyName = "flavors")]
    [Ignore]
    public List<FlavorItem> Flavors { set; get; }

    [JsonProperty(PropertyName = "productType")]
    [Column("productType")]
    public int ProductType { get; set; }

    [JsonProperty(PropertyName = "barCode")]
    [Column("barCode")]
    public string BarCode { get; set; }

    [JsonProperty(PropertyName = "subNo")]
    [Column("subNo")]
    public string SubNo { get; set; }

    [JsonProperty(PropertyName = "batchNo")]
    [Column("batchNo")]
    public string BatchNo { get; set; }

    [JsonProperty(PropertyName = "productUnitId")]
    [Column("productUnitId")]
    public string ProductUnitId { get; set; }

    [JsonProperty(PropertyName = "productUnitName")]
    [Column("productUnitName")]
    public string ProductUnitName { get; set; }

    [JsonProperty(PropertyName = "categoryId")]
    [Column("categoryId")]
    public string CategoryId { get; set; }

    [JsonProperty(PropertyName = "categoryNo")]
    [Column("categoryNo")]
    public string CategoryNo { get; set; }

    [JsonProperty(PropertyName = "categoryName")]
    [Column("categoryName")]
    public string CategoryName { get; set; }

    [JsonProperty(PropertyName = "brandId")]
    [Column("brandId")]
    public string BrandId { get; set; }

    [JsonProperty(PropertyName = "brandName")]
    [Column("brandName")]
    public string BrandName { get; set; }

    [JsonProperty(PropertyName = "foreDiscount")]
    [Column("foreDiscount")]
    public int ForeDiscount { get; set; }

    [JsonProperty(PropertyName = "weightFlag")]
    [Column("weightFlag")]
    public int WeightFlag { get; set; }

    [JsonProperty(PropertyName = "weightWay")]
    [Column("weightWay")]
    public int WeightWay { get; set; }

    [JsonProperty(PropertyName = "foreBargain")]
    [Column("foreBargain")]
    public int ForeBargain { get; set; }

    [JsonProperty(PropertyName = "pointFlag")]
    [Column("pointFlag")]
    public int PointFlag { get; set; }

    [JsonProperty(PropertyName = "pointValue")]
    [Column("pointValue")]
    public decimal PointValue { get; set; }

    [JsonProperty(PropertyName = "foreGift")]
    [Column("foreGift")]
    public int ForeGift { get; set; }

    [JsonProperty(PropertyName = "promotionFlag")]
    [Column("promotionFlag")]
    public int PromotionFlag { get; set; }

    [JsonProperty(PropertyName = "stockFlag")]
    [Column("stockFlag")]
    public int StockFlag { get; set; }

    [JsonProperty(PropertyName = "batchStockFlag")]
    [Column("batchStockFlag")]
    public int BatchStockFlag { get; set; }

    [JsonProperty(PropertyName = "labelPrintFlag")]
    [Column("labelPrintFlag")]
    public int LabelPrintFlag { get; set; }

    [JsonProperty(PropertyName = "labelQty")]
    [Column("labelQty")]
    public decimal LabelQty { get; set; }

    [JsonProperty(PropertyName = "purchaseTax")]
    [Column("purchaseTax")]
    public decimal PurchaseTax { get; set; }

    [JsonProperty(PropertyName = "saleTax")]
    [Column("saleTax")]
    public decimal SaleTax { get; set; }

    [JsonProperty(PropertyName = "lyRate")]
    [Column("lyRate")]
    public decimal LyRate { get; set; }

    [JsonProperty(PropertyName = "supplierId")]
    [Column("supplierId")]
    public string SupplierId { get; set; }

    [JsonProperty(PropertyName = "supplierName")]
    [Column("supplierName")]
    public string SupplierName { get; set; }

    [JsonProperty(PropertyName = "managerType")]
    [Column("managerType")]
    public string ManagerType { get; set; }

    [JsonProperty(PropertyName = "addPoint")]
    [Column("addPoint")]
    public decimal AddPoint { get; set; }

    [JsonProperty(PropertyName = "refundPoint")]
    [Column("refundPoint")]
    public decimal RefundPoint { get; set; }

    [JsonProperty(PropertyName = "promotionInfo")]
    [Column("promotionInfo")]
    public string PromotionInfo { get; set; }

    /// <summary>
    /// Payment breakdown per item, carried in JSON only.
    /// </summary>
    [JsonProperty(PropertyName = "itemPayList")]
    [Ignore]
    public List<OrderItemPay> ItemPayList { get; set; }


    [JsonProperty(PropertyName = "ext1")]
    [Column("ext1")]
    public string Ext1 { get; set; }

    [JsonProperty(PropertyName = "ext2")]
    [Column("ext2")]
    public string Ext2 { get; set; }

    [JsonProperty(PropertyName = "ext3")]
    [Column("ext3")]
    public string Ext3 { get; set; }


    /// <summary>
    /// SplitFlag, StockQuantity and TempRate are JSON-only working values and are not stored.
    /// </summary>
    [JsonProperty(PropertyName = "splitFlag")]
    [Ignore]
    public bool SplitFlag { set; get; }

    [JsonProperty(PropertyName = "stockQuantity")]
    [Ignore]
    public decimal StockQuantity { set; get; }

    [JsonProperty(PropertyName = "tempRate")]
    [Ignore]
    public string TempRate { set; get; }

    /// <summary>
    /// Every new item starts with CashierAction.收银 until set; it is sent under the JSON key action
    /// and is not stored.
    /// </summary>
    CashierAction cashierAction = CashierAction.收银;
    [JsonProperty(PropertyName = "action")]
    [Ignore]
    public CashierAction CashierAction
    {
        set { cashierAction = value; }
        get { return cashierAction; }
    }
    /// <summary>
    /// Stamped with local time at construction in yyyy-MM-dd HH:mm:ss form; a value present in JSON
    /// or in the row replaces it.
    /// </summary>
    [JsonProperty(PropertyName = "saleDate")]
    [Column("saleDate")]
    public string SaleDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    /// <summary>
    /// Defaults the same way as SaleDate, formatted separately, so the two stamps can differ if
    /// construction crosses a second boundary.
    /// </summary>
    [JsonProperty(PropertyName = "finishDate")]
    [Column("finishDate")]
    public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    /// <summary>
    /// Starts empty rather than null, as do SalesCode and SalesName below.
    /// </summary>
    [JsonProperty(PropertyName = "remark")]
    [Column("remark")]
    public string Remark { get; set; } = string.Empty;
    /// <summary>
    /// 导购员：工号
    /// </summary>
    [JsonProperty(PropertyName = "salesCode")]
    [Column("salesCode")]
    public string SalesCode { get; set; } = string.Empty;
    /// <summary>
    /// 导购员：名称
    /// </summary>
    [JsonProperty(PropertyName = "salesName")]
    [Column("salesName")]
    public string SalesName { get; set; } = string.Empty;

    [JsonIgnore]
    [Ignore]
    public string LabelFlavorNames
    {
        // Returns an empty string when there are no flavors; otherwise it joins each flavor's
        // ToLabelString with commas and no spaces.
        get
        {
            if (Flavors == null || Flavors.Count == 0)
            {
                return "";
            }
            else
            {
                return string.Join(",", Flavors.ConvertAll<string>(m => m.ToLabelString()).ToArray());
            }
        }

    }

    [JsonIgnore]
    [Ignore]
    public string CheckoutFlavorNames
    {
        // Returns an empty string when there are no flavors; otherwise it builds one entry per
        // flavor in list order, adding price, multiplier and surcharge suffixes in that order.
        get
        {
            if (Flavors == null || Flavors.Count == 0)
            {
                return "";
            }
            List<string> listResult = new List<string>();
            Flavors.ForEach(f =>
            {
                string sName = f.Name;
                // With type fixed at 1, both type checks below pass, and only the amount tests
                // decide whether price suffixes are added.
                int type = 1;
                if (type != 0)
                {
                    // The unit price is added only when it is nonzero, so Name "Pearl" with Price
                    // 2 becomes "Pearl(￥2)".
                    if (f.Price != 0)
                    {
                        sName += $"(￥{f.Price})";
                    }
                }
                // The multiplier is added when Quantity exceeds 1, or, only if it does not, when
                // RefundQuantity exceeds 1; a BaseQuantity of 1 adds nothing either way, so
                // Quantity 3 with BaseQuantity 2 turns "Pearl(￥2)" into "Pearl(￥2)*2".
                if (f.Quantity > 1)
                {
                    if (f.BaseQuantity != 1)
                    {
                        //加料乘套餐份数
                        sName += "*" + Convert.ToString(f.BaseQuantity);
                    }
                }
                else if (f.RefundQuantity>1)
                {
                    if (f.BaseQuantity != 1)
                    {
                        //加料乘套餐份数
                        sName += "*" + Convert.ToString(f.BaseQuantity);
                    }
                }
                if (type != 0)
                {
                    // The surcharge comes last, so ReceivableAmount 4 finishes
                    // "Pearl(￥2)*2(加价:￥4)"; decimals print in the current culture and keep their
                    // scale, so 4.00 shows two places.
                    if (f.ReceivableAmount != 0)
                    {
                        sName += $"(加价:￥{f.ReceivableAmount})";
                    }
                }
                listResult.Add(sName);
            });
            // Entries are joined with commas and no spaces.
            return string.Join(",", listResult);
        }
    }

    /// <summary>
    /// Neither serialized nor stored, so it exists only on the in-memory object.
    /// </summary>
    [JsonIgnore]
    [Ignore]
    public bool Product18IsSteelyardPrice { get; set; }

    /// <summary>
    /// Two items count as equal when their Ids are equal, whatever their other fields hold; passing
    /// an instance as the comparer to LINQ methods such as Distinct therefore treats items sharing
    /// an Id as duplicates.
    /// </summary>
    public bool Equals(OrderItem x, OrderItem y)
    {
        return x.Id.Equals(y.Id);
    }

    /// <summary>
    /// Hashes only the Id to stay consistent with Equals; a null item or a null Id both give 0.
    /// </summary>
    public int GetHashCode(OrderItem obj)
    {
        if (obj == null)
            return 0;
        else
            return obj.Id?.GetHashCode() ?? 0;
    }
}
