/*
 * Maps one product category record both to the SQLite table pos_product_category and to a JSON
 * object, with each property using the same name as its column and as its JSON key. The class
 * holds the category's identity (tenant, parent, name, code, path), display settings (visibility,
 * sort order) and counters such as the product count.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// OptIn means Json.NET writes and reads only properties marked JsonProperty. Every property
    /// declared here has one, and each JsonProperty name equals its Column name, so a JSON key such
    /// as "returnRate" lands in the column of the same name.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_product_category")]
    public class ProductCategory : BaseEntity
    {
        /// <summary>
        /// Public parameterless constructor that sqlite-net and Json.NET use to create instances
        /// before filling properties; property initializers such as Visiable = true run before
        /// either library sets values.
        /// </summary>
        public ProductCategory()
        {
        }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string? TenantId { get; set; }


        /// <summary>
        /// Defaults to true, so a new category, or JSON that omits "visiable", comes out visible; a
        /// database row overwrites it with its stored value.
        /// </summary>
        [JsonProperty(PropertyName = "visiable")]
        [Column("visiable")]
        public bool Visiable { get; set; } = true;


        /// <summary>
        /// 父Id
        /// </summary>
        [JsonProperty(PropertyName = "parentId")]
        [Column("parentId")]
        public string ParentId { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }


        /// <summary>
        /// 分类编号
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        [Column("code")]
        public string Code {  get; set; }

        /// <summary>
        /// 类别路径
        /// </summary>
        [JsonProperty(PropertyName = "path")]
        [Column("path")]
        public string Path { get; set; }
        /// <summary>
        /// 类别
        /// </summary>
        [JsonProperty(PropertyName = "categoryType")]
        [Column("categoryType")]
        public int CategoryType { get; set; }

        /// <summary>
        /// 英文助记码
        /// </summary>
        [JsonProperty(PropertyName = "english")]
        [Column("english")]
        public string English { get; set; }

        /// <summary>
        /// 扣点收取比率（返利）
        /// </summary>
        [JsonProperty(PropertyName = "returnRate")]
        [Column("returnRate")]
        public int ReturnRate { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }

        /// <summary>
        /// 排序字段
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }
        /// <summary>
        /// 商品数
        /// </summary>
        [JsonProperty(PropertyName = "products")]
        [Column("products")]
        public int Products { get; set; }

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
