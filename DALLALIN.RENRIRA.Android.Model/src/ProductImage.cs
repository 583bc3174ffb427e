/*
 * Maps one product image record to the SQLite table pos_product_image and to JSON. Each record
 * links the image to a tenant, a product and optionally a spec, and holds its pixel size, storage
 * mode, stored content or path, MIME type and display order.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// Opt-in JSON, with matching column names on every property. StorageType decides how
    /// StorageAddress must be read, so readers check StorageType before treating StorageAddress as
    /// a path. Length is a string, so a byte count has to be parsed before any arithmetic on it.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_product_image")]
    public class ProductImage : BaseEntity
    {
        /// <summary>
        /// Parameterless constructor for sqlite-net and Json.NET; Width, Height, StorageType and
        /// OrderNo start at 0 until a row or JSON sets them.
        /// </summary>
        public ProductImage()
        {
        }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        [Column("productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// 规格Id，若第二个字段数据不为空，那么是规格图片，否则是SPU图片
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        [Column("specId")]
        public string SpecId { get; set; }

        /// <summary>
        /// 宽度，单位为像素
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        [Column("width")]
        public int Width { get; set; }

        /// <summary>
        /// 高度，单位为像素
        /// </summary>
        [JsonProperty(PropertyName = "height")]
        [Column("height")]
        public int Height { get; set; }

        /// <summary>
        /// 存储类型，1表示文件存储，字段storageAddress存储的是文件路径；2表示数据库存储，字段storageAddress存储的是文件数据
        /// </summary>
        [JsonProperty(PropertyName = "storageType")]
        [Column("storageType")]
        public int StorageType { get; set; }

        /// <summary>
        /// 存储地址
        /// </summary>
        [JsonProperty(PropertyName = "storageAddress")]
        [Column("storageAddress")]
        public string StorageAddress { get; set; }

        /// <summary>
        /// 长度，单位为字节
        /// </summary>
        [JsonProperty(PropertyName = "length")]
        [Column("length")]
        public string Length { get; set; }

        /// <summary>
        /// 格式，image/jpeg、image/png/image/gif等
        /// </summary>
        [JsonProperty(PropertyName = "mimeType")]
        [Column("mimeType")]
        public string MimeType { get; set; }

        /// <summary>
        /// 排序字段
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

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
