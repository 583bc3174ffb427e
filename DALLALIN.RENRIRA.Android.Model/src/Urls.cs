/*
 * Keeps an API endpoint for each tenant in pos_urls and mirrors it to JSON under the same key
 * names. The endpoint is split into protocol, url and context path. Enable and UserDefined are
 * ints rather than booleans, so what they mean as flags depends on the values callers store.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    [JsonObject(MemberSerialization.OptIn), Serializable, Table("pos_urls")]
    public class Urls : BaseEntity
    {
        [JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty(PropertyName = "apiType"), Column("apiType")]
        public string ApiType { get; set; }

        [JsonProperty(PropertyName = "protocol"), Column("protocol")]
        public string Protocol { get; set; }

        /// <summary>
        /// Url is stored apart from Protocol and ContextPath. This class does not join them, so any
        /// full address is assembled by the code that uses it.
        /// </summary>
        [JsonProperty(PropertyName = "url"), Column("url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "contextPath"), Column("contextPath")]
        public string ContextPath { get; set; }

        [JsonProperty(PropertyName = "userDefined"), Column("userDefined")]
        public int UserDefined { get; set; }

        [JsonProperty(PropertyName = "enable"), Column("enable")]
        public int Enable { get; set; }

        [JsonProperty(PropertyName = "memo"), Column("memo")]
        public string Memo { get; set; }

        /// <summary>
        /// Ext1 to Ext3 are declared nullable, unlike the other string columns in this class, so
        /// absent values are expected here.
        /// </summary>
        [JsonProperty(PropertyName = "ext1"), Column("ext1")]
        public string? Ext1 { get; set; }

        [JsonProperty(PropertyName = "ext2"), Column("ext2")]
        public string? Ext2 { get; set; }

        [JsonProperty(PropertyName = "ext3"), Column("ext3")]
        public string? Ext3 { get; set; }
    }
}
