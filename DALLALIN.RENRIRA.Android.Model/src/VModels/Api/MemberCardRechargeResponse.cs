using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员充值卡充值返回对象
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberCardRechargeResponse
    {
        /// <summary>
        /// 状态1成功 2失败
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
        /// <summary>
        /// 凭证号 用于POD退款或补登
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo")]
        public string VoucherNo { get; set; }

        /// <summary>
        /// 交易单号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }
        /// <summary>
        /// 卡面号
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo")]
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 充值前余额
        /// </summary>
        [JsonProperty(PropertyName = "preAmount")]
        public int PreAmount { get; set; }

        /// <summary>
        /// 实际充值金额
        /// </summary>
        [JsonProperty(PropertyName = "rechargeAmount")]
        public int RechargeAmount { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        [JsonProperty(PropertyName = "giftAmount")]
        public int GiftAmount { get; set; }

        /// <summary>
        /// 充值后余额
        /// </summary>
        [JsonProperty(PropertyName = "aftAmount")]
        public int AftAmount { get; set; }

        /// <summary>
        /// 充值前积分
        /// </summary>
        [JsonProperty(PropertyName = "prePoint")]
        public int PrePoint { get; set; }

        /// <summary>
        /// 赠送积分
        /// </summary>
        [JsonProperty(PropertyName = "giftPoint")]
        public int GiftPoint { get; set; }

        /// <summary>
        /// 支付后积分
        /// </summary>
        [JsonProperty(PropertyName = "aftPoint")]
        public int AftPoint { get; set; }

        /// <summary>
        /// 充值时间
        /// </summary>
        [JsonProperty(PropertyName = "rechargeDate")]
        public string RechargeDate { get; set; }

        /// <summary>
        /// 充值类型(线上0，门店1，免费2)
        /// </summary>
        [JsonProperty(PropertyName = "rechargeType")]
        public int RechargeType { get; set; }

        /// <summary>
        /// 赠送优惠券内容
        /// </summary>
        [JsonProperty(PropertyName = "giftCoupon")]
        public string GiftCoupon { get; set; }
    }
}
