#pragma warning disable IDE1006
namespace DALLALIN.RENRIRA.Android.Model
{
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// 会员插件描述(PayPlugInfo)实体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class PayPlugInfo
    {
        /// <summary>
        /// 说明
        /// </summary>
        [JsonProperty(PropertyName = "info")]
        public string Info { get; set; }
    }
}
