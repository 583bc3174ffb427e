using System;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 礼品卡全额退款返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class GiftCardTradeRefundResponse
    {
        /// <summary>
        /// 状态代号
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        [JsonProperty(PropertyName = "msg")]
        public string Msg { get; set; }

        /// <summary>
        /// 退款凭证号
        /// </summary>
        [JsonProperty(PropertyName = "refundVoucherNo")]
        public string RefundVoucherNo { get; set; }

        /// <summary>
        /// 消耗凭证号
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo")]
        public string VoucherNo { get; set; }

        /// <summary>
        /// 交易流水号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }

        /// <summary>
        /// 会员id
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// 权益卡编号
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }

        /// <summary>
        /// 权益卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo")]
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 累计消耗总额（服务器计算后的消耗总额，与前端传递支付金额比较）
        /// </summary>
        [JsonProperty(PropertyName = "preAmount")]
        public int PreAmount { get; set; }

        /// <summary>
        /// 总计余额
        /// </summary>
        [JsonProperty(PropertyName = "totalAmount")]
        public int TotalAmount { get; set; }

        /// <summary>
        /// 累计消费数量
        /// </summary>
        [JsonProperty(PropertyName = "aftAmount")]
        public int AftAmount { get; set; }

        /// <summary>
        /// 消费日期
        /// </summary>
        [JsonProperty(PropertyName = "consumeDate")]
        public string ConsumeDate { get; set; }
    }
}
