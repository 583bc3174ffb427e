/*
 * Records one hot-selling product for a store and maps it to the SQLite table
 * pos_product_hotselling and to JSON under matching names. Unlike most entities here, it declares
 * no constructor, so the implicit one runs the base constructor. A row points at its product only
 * through the ProductId string.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 热销商品实体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_product_hotselling")]
    public class HotSelling : BaseEntity
    {
        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public String TenantId
        {
            get; set;
        }
        /// <summary>
        /// 门店id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public String StoreId
        {
            get; set;
        }
        /// <summary>
        /// 商品id
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        [Column("productId")]
        public String ProductId
        {
            get; set;
        }
        /// <summary>
        /// 排序号
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo
        {
            // An int, so ordering by it is numeric and 2 comes before 10. MakeCategory.OrderNo is
            // a string and sorts differently.
            get; set;
        }
        /// <summary>
        /// 本地标记(默认值1新增热销，0，远程服务器推送增加，-1，远程服务器推送删除)
        /// </summary>
        [JsonProperty(PropertyName = "localFlag")]
        [Column("localFlag")]
        public int LocalFlag
        {
            // The property has no initializer, so a new object holds 0. Any other value named in
            // the summary must be assigned by the code that creates the row.
            get; set;
        }
        /// <summary>
        /// 扩展值1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public String Ext1
        {
            get; set;
        }
        /// <summary>
        /// 扩展值2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public String Ext2
        {
            get; set;
        }
        /// <summary>
        /// 扩展值3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public String Ext3
        {
            get; set;
        }
    }
}
