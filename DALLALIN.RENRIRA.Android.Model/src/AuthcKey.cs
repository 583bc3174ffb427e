using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 授权访问值
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class AuthcKey
    {
        /// <summary>
        /// 授权码的ID
        /// </summary>
        [JsonProperty(PropertyName = "activeCodeId")]
        public string ActiveCodeId { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        [JsonProperty(PropertyName = "activeCode")]
        public string ActiveCode { get; set; }

        /// <summary>
        /// 激活日期
        /// </summary>
        [JsonProperty(PropertyName = "activeDate")]
        public string ActiveDate { get; set; }

        /// <summary>
        /// 代理商ID
        /// </summary>
        [JsonProperty(PropertyName = "agentId")]
        public string AgentId { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        [JsonProperty(PropertyName = "expiryDate")]
        public string ExpiryDate { get; set; }

        /// <summary>
        /// 试用天数
        /// </summary>
        [JsonProperty(PropertyName = "trialDays")]
        public int TrialDays { get; set; }

        /// <summary>
        /// 试用标记
        /// </summary>
        [JsonProperty(PropertyName = "trialFlag")]
        public int TrialFlag { get; set; }

        /// <summary>
        /// 试用截止日期
        /// </summary>
        [JsonProperty(PropertyName = "trialDeadline")]
        public string TrialDeadline { get; set; }

        /// <summary>
        /// 最大离线天数
        /// </summary>
        [JsonProperty(PropertyName = "maxOfflineDay")]
        public int MaxOfflineDay { get; set; }

        /// <summary>
        /// 提醒天数
        /// </summary>
        [JsonProperty(PropertyName = "remindDay")]
        public int RemindDay { get; set; }

        /// <summary>
        /// 是否合法的key
        /// </summary>
        [JsonProperty(PropertyName = "validKey")]
        public string ValidKey { get; set; }

        /// <summary>
        /// 状态
        /// 1：首次激活
        /// 2：续费
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// 系统版本
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }
    }
}
