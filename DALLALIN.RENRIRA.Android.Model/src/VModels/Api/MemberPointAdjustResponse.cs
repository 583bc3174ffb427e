using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员积分调整返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberPointAdjustResponse
    {

        /// <summary>
        /// 调整后积分
        /// </summary>
        [JsonProperty(PropertyName = "totalPoint")]
        public decimal TotalPoint { get; set; }
    }
}
