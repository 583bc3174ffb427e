/*
 * Maps one plus-price line to the SQLite table pos_product_plus and to JSON. Each row belongs to a
 * ticket identified by TicketId, TicketNo and SubNo. For one product and spec, it records the sale
 * and member prices together with PlusDiscount, PlusPrice and the validity window. Its JSON keys
 * plusPrice, validStartDate and validendDate are the same as those on ProductExt, so the same key
 * names appear in both shapes.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// Every property carries JsonProperty and Column with the same name, so a row read from SQLite
    /// serializes to JSON with identical keys. The validity dates are plain strings, so any
    /// comparison between them depends on their text format, and nothing in this class parses them.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_product_plus")]
    public class ProductPlus : BaseEntity
    {
        /// <summary>
        /// Parameterless constructor for sqlite-net and Json.NET; decimal prices start at 0 and
        /// strings start at null until a row or JSON fills them.
        /// </summary>
        public ProductPlus()
        {
        }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 单据头Id
        /// </summary>
        [JsonProperty(PropertyName = "ticketId")]
        [Column("ticketId")]
        public string TicketId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [JsonProperty(PropertyName = "ticketNo")]
        [Column("ticketNo")]
        public string TicketNo { get; set; }


        /// <summary>
        /// 子单据编号
        /// </summary>
        [JsonProperty(PropertyName = "subNo")]
        [Column("subNo")]
        public string SubNo { get; set; }


        /// <summary>
        /// 商品Id
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        [Column("productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        [JsonProperty(PropertyName = "productNo")]
        [Column("productNo")]
        public string ProductNo { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [JsonProperty(PropertyName = "productName")]
        [Column("productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// 会员价
        /// </summary>
        [JsonProperty(PropertyName = "vipPrice")]
        [Column("vipPrice")]
        public decimal VipPrice { get; set; }



        /// <summary>
        /// 零售价
        /// </summary>
        [JsonProperty(PropertyName = "salePrice")]
        [Column("salePrice")]
        public decimal SalePrice { get; set; }



        /// <summary>
        /// 出价
        /// </summary>
        [JsonProperty(PropertyName = "plusDiscount")]
        [Column("plusDiscount")]
        public decimal PlusDiscount { get; set; }


        /// <summary>
        /// 优惠差额
        /// </summary>
        [JsonProperty(PropertyName = "plusPrice")]
        [Column("plusPrice")]
        public decimal PlusPrice { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }

        /// <summary>
        /// 规格Id
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        [Column("specId")]
        public string SpecId { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        [JsonProperty(PropertyName = "specName")]
        [Column("specName")]
        public string SpecName { get; set; }


        /// <summary>
        /// 优惠差价开始生效日期
        /// </summary>
        [JsonProperty(PropertyName = "validStartDate")]
        [Column("validStartDate")]
        public string ValidStartDate { get; set; }

        /// <summary>
        /// 优惠差价结束生效日期
        /// </summary>
        [JsonProperty(PropertyName = "validendDate")]
        [Column("validendDate")]
        public string ValidendDate { get; set; }

        /// <summary>
        /// 备用1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 备用2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 备用3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
    }
}
