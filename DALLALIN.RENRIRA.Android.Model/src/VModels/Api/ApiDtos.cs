/*
 * Defines the JSON request and response shapes exchanged with the back end. They cover member
 * payments, refunds and recharges, promotion sales, terminal registration, settings backup and
 * store config, data versions, hot sellers, deposits, cross-store pickups, price, label and
 * receipt tickets, and PLUS recharge reports. Every class uses opt-in serialization, so
 * Newtonsoft.Json reads and writes only properties with JsonProperty, and each PropertyName sets
 * the wire key independently of the C# name. The classes hold data only and have no behaviour.
 */
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员储值消费返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberTradePayResponse
    {
        /// <summary>
        /// Status is a plain int, so a reply that omits it leaves 0 and cannot be told apart from a
        /// real 0.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
        /// <summary>
        /// Identifiers and card numbers stay strings, which keeps leading zeros and long digit runs
        /// intact.
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo")]
        public string VoucherNo { get; set; }
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }
        [JsonProperty(PropertyName = "memberId")]
        public string MemberId { get; set; }
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }
        [JsonProperty(PropertyName = "cardFaceNo")]
        public string CardFaceNo { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Amounts and points here are int, while the small-change classes use decimal, so the two
        /// families do not share a numeric type for money.
        /// </summary>
        [JsonProperty(PropertyName = "totalAmount")]
        public int TotalAmount { get; set; }
        [JsonProperty(PropertyName = "aftAmount")]
        public int AftAmount { get; set; }
        [JsonProperty(PropertyName = "prePoint")]
        public int PrePoint { get; set; }
        [JsonProperty(PropertyName = "pointValue")]
        public int PointValue { get; set; }
        [JsonProperty(PropertyName = "aftPoint")]
        public int AftPoint { get; set; }
        /// <summary>
        /// ConsumeDate keeps the raw text the server sends; nothing here parses or checks its
        /// format.
        /// </summary>
        [JsonProperty(PropertyName = "consumeDate")]
        public string ConsumeDate { get; set; }
        [JsonProperty(PropertyName = "memo")]
        public string Memo { get; set; }
        /// <summary>
        /// PreAmount is declared last, but Newtonsoft matches by key name, so declaration order
        /// only affects the order of written output.
        /// </summary>
        [JsonProperty(PropertyName = "preAmount")]
        public int PreAmount { get; set; }
    }

    /// <summary>
    /// 会员储值消费退款返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberTradeRefundResponse
    {
        /// <summary>
        /// Mirrors the pay response without member id, mobile, consume date or memo; the shared
        /// fields use the same wire keys, so they can be copied one to one.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
        [JsonProperty(PropertyName = "voucherNo")]
        public string VoucherNo { get; set; }
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }
        [JsonProperty(PropertyName = "cardFaceNo")]
        public string CardFaceNo { get; set; }
        /// <summary>
        /// All amount and point fields are int and stay 0 when their key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "totalAmount")]
        public int TotalAmount { get; set; }
        [JsonProperty(PropertyName = "preAmount")]
        public int PreAmount { get; set; }
        [JsonProperty(PropertyName = "aftAmount")]
        public int AftAmount { get; set; }
        [JsonProperty(PropertyName = "prePoint")]
        public int PrePoint { get; set; }
        [JsonProperty(PropertyName = "pointValue")]
        public int PointValue { get; set; }
        [JsonProperty(PropertyName = "aftPoint")]
        public int AftPoint { get; set; }
    }

    /// <summary>
    /// 会员零钱消费返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberSmallChangePayResponse : BaseResponse
    {
        /// <summary>
        /// This is the one class here derived from BaseResponse, so its JSON can also fill any
        /// JsonProperty members declared there.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
        [JsonProperty(PropertyName = "voucherNo")]
        public string VoucherNo { get; set; }
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }
        [JsonProperty(PropertyName = "memberId")]
        public string MemberId { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }
        /// <summary>
        /// ChangeAmount is decimal, so fractional amounts keep exact decimal digits instead of
        /// binary floating-point rounding.
        /// </summary>
        [JsonProperty(PropertyName = "changeAmount")]
        public decimal ChangeAmount { get; set; }
    }

    /// <summary>
    /// 会员零钱消费退款返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberSmallChangeRefundResponse
    {
        /// <summary>
        /// Only status and the two reference numbers have properties, so any balance or card fields
        /// in a reply have nowhere to land.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
        [JsonProperty(PropertyName = "voucherNo")]
        public string VoucherNo { get; set; }
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }
    }

    /// <summary>
    /// 会员计次充值请求
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberRechargeTimesRequest
    {
        /// <summary>
        /// Outgoing shape for a times-card recharge; each property has a fixed wire key, and the
        /// int and decimal fields carry 0 unless set.
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }
        [JsonProperty(PropertyName = "memberId")]
        public string MemberId { get; set; }
        [JsonProperty(PropertyName = "projectId")]
        public string ProjectId { get; set; }
        /// <summary>
        /// RechargeQuantity and GiftQuantity are whole counts, while ProjectPrice and ActualAmount
        /// are decimal money values.
        /// </summary>
        [JsonProperty(PropertyName = "rechargeQuantity")]
        public int RechargeQuantity { get; set; }
        [JsonProperty(PropertyName = "projectPrice")]
        public decimal ProjectPrice { get; set; }
        [JsonProperty(PropertyName = "actualAmount")]
        public decimal ActualAmount { get; set; }
        [JsonProperty(PropertyName = "giftQuantity")]
        public int GiftQuantity { get; set; }
        /// <summary>
        /// FreeFlag is an int, not a bool, so it goes on the wire as a number.
        /// </summary>
        [JsonProperty(PropertyName = "freeFlag")]
        public int FreeFlag { get; set; }
        [JsonProperty(PropertyName = "payTypeNo")]
        public string PayTypeNo { get; set; }
        [JsonProperty(PropertyName = "payTypeName")]
        public string PayTypeName { get; set; }
        [JsonProperty(PropertyName = "schemeId")]
        public string SchemeId { get; set; }
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        [JsonProperty(PropertyName = "salesCode")]
        public string SalesCode { get; set; }
        [JsonProperty(PropertyName = "salesName")]
        public string SalesName { get; set; }
        /// <summary>
        /// The wire key is validiteDays exactly as written; the C# name may change, but the
        /// PropertyName text must match what the server expects.
        /// </summary>
        [JsonProperty(PropertyName = "validiteDays")]
        public int ValiditeDays { get; set; }
    }

    /// <summary>
    /// 会员计次充值返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberRechargeTimesResponse
    {
        /// <summary>
        /// Quantities come back under the same keys as the request (rechargeQuantity,
        /// giftQuantity), so the two can be compared field by field.
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }
        [JsonProperty(PropertyName = "voucherNo")]
        public string VoucherNo { get; set; }
        [JsonProperty(PropertyName = "rechargeQuantity")]
        public int RechargeQuantity { get; set; }
        [JsonProperty(PropertyName = "giftQuantity")]
        public int GiftQuantity { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "projectName")]
        public string ProjectName { get; set; }
    }

    /// <summary>
    /// 会员零钱充值请求
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberSmallRechargeRequest
    {
        /// <summary>
        /// Identifies the member by card number rather than member id, unlike the times-card
        /// request.
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }
        /// <summary>
        /// RechargeAmount, ActualAmount and GiftAmount are decimal, and this class does no
        /// arithmetic between them, so the caller must keep any relation between them.
        /// </summary>
        [JsonProperty(PropertyName = "rechargeAmount")]
        public decimal RechargeAmount { get; set; }
        [JsonProperty(PropertyName = "actualAmount")]
        public decimal ActualAmount { get; set; }
        [JsonProperty(PropertyName = "giftAmount")]
        public decimal GiftAmount { get; set; }
        [JsonProperty(PropertyName = "payTypeNo")]
        public string PayTypeNo { get; set; }
        [JsonProperty(PropertyName = "payTypeName")]
        public string PayTypeName { get; set; }
        [JsonProperty(PropertyName = "schemeId")]
        public string SchemeId { get; set; }
        /// <summary>
        /// Of the shown request classes, only this one carries SchemeDetailId next to SchemeId.
        /// </summary>
        [JsonProperty(PropertyName = "schemeDetailId")]
        public string SchemeDetailId { get; set; }
    }

    /// <summary>
    /// 促销已售数量
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class QueryPromotionSaleQuantityResponse
    {
        /// <summary>
        /// Sold quantities are decimal and may be fractional; an absent key leaves 0.
        /// </summary>
        [JsonProperty(PropertyName = "dayQuantity")]
        public decimal DayQuantity { get; set; }
        [JsonProperty(PropertyName = "totalQuantity")]
        public decimal TotalQuantity { get; set; }
    }

    /// <summary>
    /// 终端注册返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class RegiserResponse
    {
        /// <summary>
        /// Returned on terminal registration, with tenant, store and terminal identities plus the
        /// app key pair.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }
        [JsonProperty(PropertyName = "storeId")]
        public string StoreId { get; set; }
        [JsonProperty(PropertyName = "storeNo")]
        public string StoreNo { get; set; }
        [JsonProperty(PropertyName = "storeName")]
        public string StoreName { get; set; }
        [JsonProperty(PropertyName = "posId")]
        public string PosId { get; set; }
        [JsonProperty(PropertyName = "posNo")]
        public string PosNo { get; set; }
        [JsonProperty(PropertyName = "appKey")]
        public string AppKey { get; set; }
        /// <summary>
        /// AppKey and AppSecret are ordinary string properties, so serializing this object again
        /// writes them out with the rest.
        /// </summary>
        [JsonProperty(PropertyName = "appSecret")]
        public string AppSecret { get; set; }
    }

    /// <summary>
    /// 本地设置备份
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class BakPosLocalSettingResponse
    {
        /// <summary>
        /// Property names are lowercase and identical to the wire keys, unlike most classes here.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
        /// <summary>
        /// name, storeName and posNo describe the backup as text, while the settings themselves are
        /// in settingData.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string name { get; set; }
        [JsonProperty(PropertyName = "storeName")]
        public string storeName { get; set; }
        [JsonProperty(PropertyName = "posNo")]
        public string posNo { get; set; }
        /// <summary>
        /// createDate is parsed to DateTime by Newtonsoft, and an absent key leaves
        /// default(DateTime).
        /// </summary>
        [JsonProperty(PropertyName = "createDate")]
        public DateTime createDate { get; set; }
        /// <summary>
        /// settingData is kept as one opaque string, and this class does not parse its contents.
        /// </summary>
        [JsonProperty(PropertyName = "settingData")]
        public string settingData { get; set; }
    }

    /// <summary>
    /// 门店配置
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class StoreConfigResponse
    {
        /// <summary>
        /// Both enable fields are ints rather than bools, so each flag arrives as a number.
        /// </summary>
        [JsonProperty(PropertyName = "enabledColorSize")]
        public int EnabledColorSize { get; set; }
        [JsonProperty(PropertyName = "enableGuestShow")]
        public int EnableGuestShow { get; set; }
        /// <summary>
        /// ExpireDate is parsed to DateTime, unlike the ticket classes below, which keep their
        /// dates as strings.
        /// </summary>
        [JsonProperty(PropertyName = "expireDate")]
        public DateTime ExpireDate { get; set; }
        /// <summary>
        /// AlertMsgs stays null when its key is absent, so callers must check it before iterating.
        /// </summary>
        [JsonProperty(PropertyName = "alertMsgs")]
        public List<string> AlertMsgs { get; set; }
        /// <summary>
        /// The wire key is hZGImage with a lowercase h; Newtonsoft falls back to case-insensitive
        /// matching when reading, but writes this exact text.
        /// </summary>
        [JsonProperty(PropertyName = "hZGImage")]
        public string HZGImage { get; set; }
    }

    /// <summary>
    /// 数据版本
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CheckDataVersionResponse
    {
        /// <summary>
        /// Pairs the server's dataVersion with a localDataVersion for one tenant and data type; all
        /// are strings, and nothing here parses them as numbers.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public string tenantId { get; set; }
        [JsonProperty(PropertyName = "dataType")]
        public string dataType { get; set; }
        [JsonProperty(PropertyName = "dataVersion")]
        public string dataVersion { get; set; }
        [JsonProperty(PropertyName = "localDataVersion")]
        public string localDataVersion { get; set; }
    }

    /// <summary>
    /// 数据版本检查返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DateVersionCheckResponse
    {
        /// <summary>
        /// Type and DataVersion use wire keys like those of CheckDataVersionResponse; Data is null
        /// when its key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
        [JsonProperty(PropertyName = "dataVersion")]
        public string DataVersion { get; set; }
        /// <summary>
        /// 需要下载的商品id
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public List<string> Data { get; set; }
    }

    /// <summary>
    /// 自动热卖商品
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class AutoHotSellingResponse
    {
        /// <summary>
        /// Wraps a single list key of HotSelling items; the list is null when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "list")]
        public List<HotSelling> list { get; set; }
    }

    /// <summary>
    /// 寄存商品
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DepositProductInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "storeNo")]
        public string StoreNo { get; set; }
        [JsonProperty(PropertyName = "storeName")]
        public string StoreName { get; set; }
        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo { get; set; }
        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }
        [JsonProperty(PropertyName = "subNo")]
        public string SubNo { get; set; }
        [JsonProperty(PropertyName = "specName")]
        public string SpecName { get; set; }
        /// <summary>
        /// DepositQuantity, ReciveQuantity and Cquantity are independent decimals, and this class
        /// computes no remainder from them.
        /// </summary>
        [JsonProperty(PropertyName = "depositQuantity")]
        public decimal DepositQuantity { get; set; }
        /// <summary>
        /// The wire key is reciveQuantity exactly as written; changing the PropertyName text would
        /// stop the value from being read.
        /// </summary>
        [JsonProperty(PropertyName = "reciveQuantity")]
        public decimal ReciveQuantity { get; set; }
        [JsonProperty(PropertyName = "cquantity")]
        public decimal Cquantity { get; set; }
        [JsonProperty(PropertyName = "categoryName")]
        public string CategoryName { get; set; }
        [JsonProperty(PropertyName = "brandName")]
        public string BrandName { get; set; }
    }

    /// <summary>
    /// 跨店取货记录
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CrossPickList
    {
        /// <summary>
        /// dStoreName and storeName are two store names that differ only by the d prefix, in both
        /// the wire key and the property name.
        /// </summary>
        [JsonProperty(PropertyName = "dStoreName")]
        public string DStoreName { get; set; }
        [JsonProperty(PropertyName = "storeName")]
        public string StoreName { get; set; }
        /// <summary>
        /// DepositNo and PickNo are two separate document numbers carried as strings.
        /// </summary>
        [JsonProperty(PropertyName = "depositNo")]
        public string DepositNo { get; set; }
        [JsonProperty(PropertyName = "pickNo")]
        public string PickNo { get; set; }
        /// <summary>
        /// happendTime stays a string read from the key spelled exactly that way, with no date
        /// parsing.
        /// </summary>
        [JsonProperty(PropertyName = "happendTime")]
        public string HappendTime { get; set; }
        [JsonProperty(PropertyName = "memberName")]
        public string MemberName { get; set; }
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }
        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo { get; set; }
        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }
        [JsonProperty(PropertyName = "unitName")]
        public string UnitName { get; set; }
        /// <summary>
        /// Quantity is decimal, and its unit comes as separate text in UnitName.
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        public decimal Quantity { get; set; }
    }

    /// <summary>
    /// 跨店取货查询
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CrossPickParam
    {
        /// <summary>
        /// Query shape for cross-store pickups, paged by PageSize and PageNumber, which go out as 0
        /// if unset.
        /// </summary>
        [JsonProperty(PropertyName = "pageSize")]
        public int PageSize { get; set; }
        [JsonProperty(PropertyName = "pageNumber")]
        public int PageNumber { get; set; }
        [JsonProperty(PropertyName = "dStoreId")]
        public string DStoreId { get; set; }
        [JsonProperty(PropertyName = "pStoreId")]
        public string PStoreId { get; set; }
        /// <summary>
        /// StartTime and EndTime are strings, so the caller formats the dates before sending.
        /// </summary>
        [JsonProperty(PropertyName = "startTime")]
        public string StartTime { get; set; }
        [JsonProperty(PropertyName = "endTime")]
        public string EndTime { get; set; }
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }
        /// <summary>
        /// TabSign is sent as plain text, and its allowed values are not constrained here.
        /// </summary>
        [JsonProperty(PropertyName = "tabSign")]
        public string TabSign { get; set; }
    }

    /// <summary>
    /// 调价单
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class AdjustPriceTicketResponse
    {
        /// <summary>
        /// This ticket header shares its nine keys with the price-label and purchase-receipt
        /// headers, so one mapping pattern fits all three.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "sn")]
        public string Sn { get; set; }
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
        /// <summary>
        /// ValidDate, SetDate and CheckDate are strings and are not parsed to dates.
        /// </summary>
        [JsonProperty(PropertyName = "validDate")]
        public string ValidDate { get; set; }
        [JsonProperty(PropertyName = "setMan")]
        public string SetMan { get; set; }
        [JsonProperty(PropertyName = "setDate")]
        public string SetDate { get; set; }
        [JsonProperty(PropertyName = "checkUser")]
        public string CheckUser { get; set; }
        [JsonProperty(PropertyName = "checkDate")]
        public string CheckDate { get; set; }
        [JsonProperty(PropertyName = "memo")]
        public string Memo { get; set; }
    }

    /// <summary>
    /// 调价单明细
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class AdjustPriceTicketDetailResponse
    {
        /// <summary>
        /// Lines identify the product by id and spec id, and also carry its number and names.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }
        [JsonProperty(PropertyName = "specId")]
        public string SpecId { get; set; }
        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo { get; set; }
        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }
        [JsonProperty(PropertyName = "specName")]
        public string SpecName { get; set; }
        /// <summary>
        /// The three new prices are independent decimals; a zero may be a real zero price or an
        /// absent key.
        /// </summary>
        [JsonProperty(PropertyName = "newSalePrice")]
        public decimal NewSalePrice { get; set; }
        [JsonProperty(PropertyName = "newVipPrice")]
        public decimal NewVipPrice { get; set; }
        [JsonProperty(PropertyName = "newBatchPrice")]
        public decimal NewBatchPrice { get; set; }
    }

    /// <summary>
    /// 价签单
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ProductPriceLabelTicketResponse
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "sn")]
        public string Sn { get; set; }
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
        [JsonProperty(PropertyName = "validDate")]
        public string ValidDate { get; set; }
        [JsonProperty(PropertyName = "setMan")]
        public string SetMan { get; set; }
        [JsonProperty(PropertyName = "setDate")]
        public string SetDate { get; set; }
        [JsonProperty(PropertyName = "checkUser")]
        public string CheckUser { get; set; }
        [JsonProperty(PropertyName = "checkDate")]
        public string CheckDate { get; set; }
        [JsonProperty(PropertyName = "memo")]
        public string Memo { get; set; }
        /// <summary>
        /// Adds ticket number, store, print count and creator fields to the shared nine-field
        /// header.
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        public string No { get; set; }
        [JsonProperty(PropertyName = "storeNo")]
        public string StoreNo { get; set; }
        [JsonProperty(PropertyName = "storeName")]
        public string StoreName { get; set; }
        /// <summary>
        /// PrintNum is an int and stays 0 when its key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "printNum")]
        public int PrintNum { get; set; }
        [JsonProperty(PropertyName = "createUser")]
        public string CreateUser { get; set; }
        [JsonProperty(PropertyName = "createDate")]
        public string CreateDate { get; set; }
    }

    /// <summary>
    /// 价签单明细
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ProductPriceLabelTicketDetailResponse
    {
        /// <summary>
        /// Uses the same product reference fields as the adjust-price detail, plus TicketId and
        /// Quantity.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }
        [JsonProperty(PropertyName = "specId")]
        public string SpecId { get; set; }
        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo { get; set; }
        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }
        [JsonProperty(PropertyName = "specName")]
        public string SpecName { get; set; }
        [JsonProperty(PropertyName = "ticketId")]
        public string TicketId { get; set; }
        /// <summary>
        /// Quantity is decimal, the same type as the other detail classes' quantity fields.
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        public decimal Quantity { get; set; }
    }

    /// <summary>
    /// 采购收货单
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class PurchaseReceiptTicketResponse
    {
        /// <summary>
        /// Has the same nine header fields as the adjust-price ticket and no extra members.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "sn")]
        public string Sn { get; set; }
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
        [JsonProperty(PropertyName = "validDate")]
        public string ValidDate { get; set; }
        [JsonProperty(PropertyName = "setMan")]
        public string SetMan { get; set; }
        [JsonProperty(PropertyName = "setDate")]
        public string SetDate { get; set; }
        [JsonProperty(PropertyName = "checkUser")]
        public string CheckUser { get; set; }
        [JsonProperty(PropertyName = "checkDate")]
        public string CheckDate { get; set; }
        [JsonProperty(PropertyName = "memo")]
        public string Memo { get; set; }
    }

    /// <summary>
    /// 采购收货单明细
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class PurchaseReceiptTicketDetailResponse
    {
        /// <summary>
        /// Uses the same product reference fields as the other detail lines, with quantities under
        /// qty and receiveQuantity.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }
        [JsonProperty(PropertyName = "specId")]
        public string SpecId { get; set; }
        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo { get; set; }
        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }
        [JsonProperty(PropertyName = "specName")]
        public string SpecName { get; set; }
        /// <summary>
        /// Qty and ReceiveQuantity are separate decimals, and this class neither compares them nor
        /// derives a difference.
        /// </summary>
        [JsonProperty(PropertyName = "qty")]
        public decimal Qty { get; set; }
        [JsonProperty(PropertyName = "receiveQuantity")]
        public decimal ReceiveQuantity { get; set; }
    }

    /// <summary>
    /// PLUS会员充值流水
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ReportPayFlowRechargePlusData
    {
        /// <summary>
        /// Report row whose C# names match the wire keys exactly; times and dates are strings and
        /// amounts are decimal.
        /// </summary>
        [JsonProperty(PropertyName = "operateTime")]
        public string operateTime { get; set; }
        [JsonProperty(PropertyName = "storeName")]
        public string storeName { get; set; }
        [JsonProperty(PropertyName = "memberName")]
        public string memberName { get; set; }
        [JsonProperty(PropertyName = "mobile")]
        public string mobile { get; set; }
        [JsonProperty(PropertyName = "plusDetailNo")]
        public string plusDetailNo { get; set; }
        [JsonProperty(PropertyName = "plusDetailName")]
        public string plusDetailName { get; set; }
        /// <summary>
        /// saleAmount and paidAmount are both decimal, and any difference between them is not
        /// computed here.
        /// </summary>
        [JsonProperty(PropertyName = "saleAmount")]
        public decimal saleAmount { get; set; }
        [JsonProperty(PropertyName = "paidAmount")]
        public decimal paidAmount { get; set; }
        /// <summary>
        /// validiteDays uses the same wire key as the times-card request.
        /// </summary>
        [JsonProperty(PropertyName = "validiteDays")]
        public int validiteDays { get; set; }
        [JsonProperty(PropertyName = "programmeName")]
        public string programmeName { get; set; }
        [JsonProperty(PropertyName = "programmeNo")]
        public string programmeNo { get; set; }
        [JsonProperty(PropertyName = "startDate")]
        public string startDate { get; set; }
        [JsonProperty(PropertyName = "endDate")]
        public string endDate { get; set; }
    }
}
