using SQLite;
using Newtonsoft.Json;
namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 广告说明表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_advert_caption")]
    public class AdvertCaption : BaseEntity
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 文字说明内容
        /// </summary>
        [JsonProperty(PropertyName = "content")]
        [Column("content")]
        public string Content { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty(PropertyName = "isEnable")]
        [Column("isEnable")]
        public int IsEnable { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 删除标记
        /// 0：正常
        /// 1：删除
        /// 
        /// 该字段仅用于客户端软删除标记，更新和新增对该字段无效果
        /// </summary>
        [JsonProperty(PropertyName = "isDelete")]
        [Column("isDelete")]
        public int IsDelete { get; set; }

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
