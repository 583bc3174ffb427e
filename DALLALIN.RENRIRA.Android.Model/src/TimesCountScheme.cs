/*
 * Carries a counted-service scheme as JSON only. It has no SQLite attributes and does not derive
 * from BaseEntity, so it is not mapped to a table. Under opt-in serialization, only the properties
 * marked with JsonProperty are read or written.
 */
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model
{
    [JsonObject(MemberSerialization.OptIn), Serializable]
    public class TimesCountScheme
    {
        [JsonProperty(PropertyName = "id")]
        public string? Id { get; set; }

        [JsonProperty(PropertyName = "tenantId")]
        public string? TenantId { get; set; }

        [JsonProperty(PropertyName = "no")]
        public string? No { get; set; }

        [JsonProperty(PropertyName ="name")]
        public string? Name { get; set; }

        // 关联计次方案ID
        [JsonProperty(PropertyName = "projectId")]
        public string? ProjectId { get; set; }

        // 计次方案类型 1服务卡 2充值卡
        [JsonProperty(PropertyName = "type")]
        public int Type { get; set; }

        // 计次方案金额
        [JsonProperty(PropertyName = "amount")]
        public decimal Amount { get; set; }

        // 总次数
        [JsonProperty(PropertyName = "totalCount")]
        public int TotalCount { get; set; }

        // 有效期天数
        [JsonProperty(PropertyName = "validiteDays")]
        public int ValiditeDays { get; set; }

        // 计次启动卡 开启后开卡无需消费 开卡金额即为新次数（作废原卡剩余次数）
        [JsonProperty(PropertyName = "startUserFlag")]
        public int StartUserFlag { get; set; }

        // 描述
        [JsonProperty(PropertyName = "description")]
        public string? Description { get; set; }
        /// <summary>
        /// Pager has no JsonProperty, so opt-in serialization neither reads nor writes it. It keeps
        /// only whatever value code sets on the object.
        /// </summary>
        public int Pager { get; set; }
    }
}
