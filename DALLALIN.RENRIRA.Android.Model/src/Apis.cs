/*
 * Maps one row of the pos_apis SQLite table, and the matching JSON object, to a class holding
 * per-tenant settings for an interface of a given ApiType. Because of MemberSerialization.OptIn,
 * only members marked JsonProperty are read or written as JSON, while each Column attribute names
 * the table column. The primary key and audit columns come from BaseEntity.
 */
using Newtonsoft.Json;
using SQLite;
namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_apis")]
    public class Apis : BaseEntity
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 接口类型
        /// </summary>
        [JsonProperty(PropertyName = "apiType")]
        [Column("apiType")]
        public string ApiType { get; set; }

        /// <summary>
        /// AppKey and AppSecret are plain string columns; BaseEntity.ToString serializes them along
        /// with every other opted-in property.
        /// </summary>
        [JsonProperty(PropertyName = "appKey")]
        [Column("appKey")]
        public string AppKey { get; set; }

        [JsonProperty(PropertyName = "appSecret")]
        [Column("appSecret")]
        public string AppSecret { get; set; }

        [JsonProperty(PropertyName = "locale")]
        [Column("locale")]
        public string Locale { get; set; }

        [JsonProperty(PropertyName = "format")]
        [Column("format")]
        public string Format { get; set; }

        [JsonProperty(PropertyName = "client")]
        [Column("client")]
        public string Client { get; set; }

        [JsonProperty(PropertyName = "version")]
        [Column("version")]
        public string Version { get; set; }

        /// <summary>
        /// Routing is kept as an integer in both JSON and the table; this class assigns no meaning
        /// to its values.
        /// </summary>
        [JsonProperty(PropertyName = "routing")]
        [Column("routing")]
        public int Routing { get; set; }

        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; }
    }
}
