using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 上传订单返回数据类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class UploadOrderResponse : UploadResponse
    {
        #region 0313扩展
        /// <summary>
        /// 销售单号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        public string? TradeNo { set; get; }
        #endregion
    }
}
