using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员积分退款结果对象
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberPointPayRefundResponse
    {
        /// <summary>
        /// 状态1成功 2失败
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// 返回信息
        /// </summary>
        [JsonProperty(PropertyName = "msg")]
        public string Msg { get; set; }

        /// <summary>
        /// 退款凭证号
        /// </summary>
        [JsonProperty(PropertyName = "refundVoucherNo")]
        public string RefundVoucherNo { get; set; }

        /// <summary>
        /// 退款交易凭证号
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
        /// 退款前积分
        /// </summary>
        [JsonProperty(PropertyName = "prePoint")]
        public int PrePoint { get; set; }


        /// <summary>
        /// 退款积分
        /// </summary>
        [JsonProperty(PropertyName = "pointValue")]
        public int PointValue { get; set; }

        /// <summary>
        /// 退款后积分
        /// </summary>
        [JsonProperty(PropertyName = "aftPoint")]
        public int AftPoint { get; set; }

        /// <summary>
        /// 退款时间
        /// </summary>
        [JsonProperty(PropertyName = "consumeDate")]
        public string ConsumeDate { get; set; }
    }
}
