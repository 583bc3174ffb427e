namespace DALLALIN.RENRIRA.Android.Model
{
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// 支付渠道(Paychannel)实体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class Paychannel : BaseEntity
    {
        /// <summary>
        /// 租户编码
        /// </summary>
        [JsonProperty(PropertyName = "tenantCode")]
        public string TenantCode { get; set; }

        /// <summary>
        /// 类型（1微信 2支付宝 3云闪付 63聚合）
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public int Type { get; set; }

        /// <summary>
        /// 标记 wx ali yl
        /// </summary>
        [JsonProperty(PropertyName = "sign")]
        public string Sign { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        public string Memo { get; set; }

        /// <summary>
        /// 状态（0正常 1停用）
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
    }
}
