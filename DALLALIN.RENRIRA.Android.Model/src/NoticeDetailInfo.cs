/*
 * Carries one notification item exchanged as JSON, with opt-in serialization so that only
 * JsonProperty-marked properties are read or written. It has no table mapping and no base class.
 * Type and ReadFlag are plain integers whose codes nothing here checks, so an unexpected code
 * passes through unchanged. SendTime and CreatDate stay as strings and are never parsed into
 * dates.
 */
using System;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// MQTT通知系统响应结果实体
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class NoticeDetailInfo
    {
        /// <summary>
        /// Public parameterless constructor that Newtonsoft.Json uses to create the object before
        /// filling its properties from JSON.
        /// </summary>
        public NoticeDetailInfo()
        {
        }

        /// <summary>
        /// 消息编号唯一编码流水号
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        /// <summary>
        /// 推送目标编号
        /// </summary>
        [JsonProperty(PropertyName = "recipientId")]
        public string RecipientID { get; set; }

        /// <summary>
        /// 主题
        /// </summary>
        [JsonProperty(PropertyName = "theme")]
        public string Theme { get; set; }

        /// <summary>
        /// 消息类型0业务通知1运营通知
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public int Type { get; set; }

        /// <summary>
        /// 内容1特价、2新品、3会员日、4做生日、5做节日、6做积分、7升级提醒、8欠费提醒
        /// </summary>
        [JsonProperty(PropertyName = "content")]
        public string Content { get; set; }

        /// <summary>
        /// 发布人
        /// </summary>
        [JsonProperty(PropertyName = "publisher")]
        public string Publisher { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        [JsonProperty(PropertyName = "sendTime")]
        public string SendTime { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonProperty(PropertyName = "creatDate")]
        public string CreatDate { get; set; }

        /// <summary>
        /// 阅读标志（0未阅读，1已阅读未回执，2已阅读已回执）
        /// </summary>
        [JsonProperty(PropertyName = "readFlag")]
        public int ReadFlag { get; set; }

    }
}
