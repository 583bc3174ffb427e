using SQLite;
using Newtonsoft.Json;
namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 广告媒体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_advert_media")]
    public class AdvertMedia : BaseEntity
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 媒体类型
        /// </summary>
        [JsonProperty(PropertyName = "mediaType")]
        [Column("mediaType")]
        public int MediaType { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        [Column("width")]
        public int Width { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        [JsonProperty(PropertyName = "height")]
        [Column("height")]
        public int Height { get; set; }

        /// <summary>
        /// 资源名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 存储类型
        /// 网络地址:Uri
        /// 网络文件：File
        /// </summary>
        [JsonProperty(PropertyName = "storageType")]
        [Column("storageType")]
        public string StorageType { get; set; }

        /// <summary>
        /// 资源地址
        /// </summary>
        [JsonProperty(PropertyName = "storageAddress")]
        [Column("storageAddress")]
        public string StorageAddress { get; set; }

        /// <summary>
        /// 本地地址
        /// </summary>
        [JsonProperty(PropertyName = "localAddress")]
        [Column("localAddress")]
        public string LocalAddress { get; set; }

        /// <summary>
        /// 备用字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 备用字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 	备用字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
    }
}
