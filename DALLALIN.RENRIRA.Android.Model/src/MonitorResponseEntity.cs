using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 监控响应包
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MonitorResponseEntity
    {
        /// <summary>
        /// 隶属租户编码
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 消息请求门店编码
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 消息请求门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        public string StoreName { get; set; }

        /// <summary>
        /// 消息请求POS终端机台号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        public string PosNo { get; set; }

        /// <summary>
        /// 回告消息主题
        /// </summary>
        [JsonProperty(PropertyName = "reqTopic")]
        public MqttNotifyTypeEnum ReqTopic { get; set; }

        /// <summary>
        /// 响应码
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }

        /// <summary>
        /// 响应消息
        /// </summary>
        [JsonProperty(PropertyName = "msg")]
        public string Message { get; set; }
    }
}
