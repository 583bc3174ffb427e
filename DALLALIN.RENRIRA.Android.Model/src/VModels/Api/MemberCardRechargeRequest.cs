using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员充值卡充值请求
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberCardRechargeRequest
    {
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
        /// 实际充值金额
        /// </summary>
        [JsonProperty(PropertyName = "rechargeAmount")]
        public int RechargeAmount { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        [JsonProperty(PropertyName = "actualAmount")]
        public int ActualAmount { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        [JsonProperty(PropertyName = "giftAmount")]
        public int GiftAmount { get; set; }

        /// <summary>
        /// 赠送积分
        /// </summary>
        [JsonProperty(PropertyName = "giftPoint")]
        public int GiftPoint { get; set; }

        /// <summary>
        /// 免费标识
        /// </summary>
        [JsonProperty(PropertyName = "freeFlag")]
        public int FreeFlag { get; set; }


        /// <summary>
        /// 支付类型编号
        /// </summary>
        [JsonProperty(PropertyName = "payTypeNo")]
        public string PayTypeNo { get; set; }
        /// <summary>
        /// 支付方式名称
        /// </summary>
        [JsonProperty(PropertyName = "payTypeName")]
        public string PayTypeName { get; set; }

        /// <summary>
        /// 营销方案id
        /// </summary>
        [JsonProperty(PropertyName = "schemeId")]
        public string SchemeId { get; set; }

        /// <summary>
        //描述
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// 销售人员工号
        /// </summary>
        [JsonProperty(PropertyName = "salesCode")]
        public string SalesCode { get; set; }


        /// <summary>
        /// 销售人员名称
        /// </summary>
        [JsonProperty(PropertyName = "salesName")]
        public string SalesName { get; set; }
    }
}
