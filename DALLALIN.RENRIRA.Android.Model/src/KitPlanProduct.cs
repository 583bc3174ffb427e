/*
 * Maps one product in a kit plan to the SQLite table pos_kit_plan_product and to JSON under
 * matching names. The row names its product by the ProductId string. The rest is three pairs, each
 * an int flag beside a text value, plus three extension strings.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 套餐方案商品
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_kit_plan_product")]
    public class KitPlanProduct : BaseEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public KitPlanProduct() : base()
        {

        }

        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public String TenantId
        {
            get;set;
        }

        /// <summary>
        /// 产品id
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        [Column("productId")]
        public String ProductId
        {
            get;set;
        }

        /// <summary>
        /// 必选出品
        /// </summary>
        [JsonProperty(PropertyName = "chudaFlag")]
        [Column("chudaFlag")]
        public int ChudaFlag
        {
            // ChudaFlag has no initializer, so a new row starts at 0. The class does not tie it to
            // Chuda, so a name can be kept while the flag is 0, or the reverse.
            get;set;
        }

        /// <summary>
        /// 出品名称
        /// </summary>
        [JsonProperty(PropertyName = "chuda")]
        [Column("chuda")]
        public String Chuda
        {
            get;set;
        }

        /// <summary>
        /// 可选加价
        /// </summary>
        [JsonProperty(PropertyName = "chupinFlag")]
        [Column("chupinFlag")]
        public int ChupinFlag
        {
            // ChupinFlag pairs with Chupin the same way: they are two independent columns that
            // callers must keep consistent.
            get;set;
        }

        /// <summary>
        /// 加价名称
        /// </summary>
        [JsonProperty(PropertyName = "chupin")]
        [Column("chupin")]
        public String Chupin
        {
            get;set;
        }

        /// <summary>
        /// 标签
        /// </summary>
        [JsonProperty(PropertyName = "labelFlag")]
        [Column("labelFlag")]
        public int LabelFlag
        {
            // LabelFlag and LabelValue follow the same pattern, an int flag beside a text value,
            // with no rule in this class linking them.
            get;set;
        }

        /// <summary>
        /// 标签名称
        /// </summary>
        [JsonProperty(PropertyName = "labelValue")]
        [Column("labelValue")]
        public String LabelValue
        {
            get;set;
        }

        /// <summary>
        /// 扩展值1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public String Ext1
        {
            // Ext1 to Ext3 carry no fixed meaning here and are stored and sent as given.
            get;set;
        }

        /// <summary>
        /// 扩展值2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public String Ext2
        {
            get;set;
        }

        /// <summary>
        /// 扩展值3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public String Ext3
        {
            get;set;
        }
    }
}
