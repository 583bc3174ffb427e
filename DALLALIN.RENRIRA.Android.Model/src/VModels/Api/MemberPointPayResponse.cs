using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员积分消费返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberPointPayResponse : BaseResponse
    {
        /// <summary>
        /// 状态1成功 2失败
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// 交易凭证号
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo")]
        public string VoucherNo { get; set; }


        /// <summary>
        /// 交易单号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }

        /// <summary>
        /// 会员id
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// 会员手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }


        /// <summary>
        /// 会员卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }

        /// <summary>
        /// 会员卡面号
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo")]
        public string CardFaceNo { get; set; }



        /// <summary>
        /// 会员姓名
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }


        /// <summary>
        /// 交易金额
        /// </summary>
        [JsonProperty(PropertyName = "totalAmount")]
        public int TotalAmount { get; set; }


        /// <summary>
        /// 消费前积分
        /// </summary>
        [JsonProperty(PropertyName = "prePoint")]
        public int PrePoint { get; set; }


        /// <summary>
        /// 消费积分
        /// </summary>
        [JsonProperty(PropertyName = "pointValue")]
        public int PointValue { get; set; }

        /// <summary>
        /// 消费后积分
        /// </summary>
        [JsonProperty(PropertyName = "aftPoint")]
        public int AftPoint { get; set; }

        /// <summary>
        /// 消费时间
        /// </summary>
        [JsonProperty(PropertyName = "consumeDate")]
        public string ConsumeDate { get; set; }
    }
}
