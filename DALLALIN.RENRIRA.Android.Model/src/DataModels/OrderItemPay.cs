/*
 * Describes one payment row tied to an order line item, kept in the SQLite table
 * pos_order_item_pay and exchanged as JSON. Serialization is opt-in, so Json.NET reads and writes
 * only members that carry JsonProperty. Each such member also maps to a column of the same name.
 * The identifier fields (OrderId, TradeNo, ItemId, ProductId, SpecId, PayId, CouponId) are plain
 * strings, and no key or relation between tables is declared here.
 */
using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model.DataModels
{
    /// <summary>
    /// 订单子表 POS订单明细付款表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [SQLite.Table("pos_order_item_pay")]
    public class OrderItemPay:BaseEntity
    {
        

        /// <summary>
        /// TenantId and the other string fields have no initializer, so they stay null until code,
        /// Json.NET or a table load assigns them.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [SQLite.Column("tenantId")]
        public string TenantId { get; set; }
        [JsonProperty(PropertyName = "orderId")]
        [SQLite.Column("orderId")]
        public string OrderId { get; set; }
        [JsonProperty(PropertyName = "tradeNo")]
        [SQLite.Column("tradeNo")]
        public string TradeNo { get; set; }
        [JsonProperty(PropertyName = "itemId")]
        [SQLite.Column("itemId")]
        public string ItemId { get; set; }
        [JsonProperty(PropertyName = "productId")]
        [SQLite.Column("productId")]
        public string ProductId { get; set; }
        [JsonProperty(PropertyName = "specId")]
        [SQLite.Column("specId")]
        public string SpecId { get; set; }
        [JsonProperty(PropertyName = "payId")]
        [SQLite.Column("payId")]
        public string PayId { get; set; }
        [JsonProperty(PropertyName = "no")]
        [SQLite.Column("no")]
        public string No { get; set; }
        [JsonProperty(PropertyName = "name")]
        [SQLite.Column("name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "couponId")]
        [SQLite.Column("couponId")]
        public string CouponId { get; set; }
        [JsonProperty(PropertyName = "couponNo")]
        [SQLite.Column("couponNo")]
        public string CouponNo { get; set; }
        [JsonProperty(PropertyName = "sourceSign")]
        [SQLite.Column("sourceSign")]
        public string SourceSign { get; set; }
        [JsonProperty(PropertyName = "couponName")]
        [SQLite.Column("couponName")]
        public string CouponName { get; set; }
        /// <summary>
        /// The coupon amounts are decimal, so a payload that omits them leaves 0, not null.
        /// </summary>
        [JsonProperty(PropertyName = "faceAmount")]
        [SQLite.Column("faceAmount")]
        public decimal FaceAmount { get; set; }
        [JsonProperty(PropertyName = "shareCouponLeastCost")]
        [SQLite.Column("shareCouponLeastCost")]
        public decimal ShareCouponLeastCost { get; set; }
        [JsonProperty(PropertyName = "shareAmount")]
        [SQLite.Column("shareAmount")]
        public decimal ShareAmount { get; set; }
        /// <summary>
        /// The C# name RefundAmount differs from its JSON and column name "ramount", so raw SQL and
        /// hand-built JSON must use "ramount".
        /// </summary>
        [JsonProperty(PropertyName = "ramount")]
        [SQLite.Column("ramount")]
        public decimal RefundAmount { get; set; }
        /// <summary>
        /// The default is the local clock at construction as 24-hour text, so a row built at 2:05
        /// pm holds 14:05:00 as its time part. A JSON payload without finishDate keeps that
        /// construction time instead of leaving the field empty.
        /// </summary>
        [JsonProperty(PropertyName = "finishDate")]
        [SQLite.Column("finishDate")]
        public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        [JsonProperty(PropertyName = "ext1")]
        [SQLite.Column("ext1")]
        public string Ext1 { get; set; }
        [JsonProperty(PropertyName = "ext2")]
        [SQLite.Column("ext2")]
        public string Ext2 { get; set; }
        [JsonProperty(PropertyName = "ext3")]
        [SQLite.Column("ext3")]
        public string Ext3 { get; set; }
    }
}
