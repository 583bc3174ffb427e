using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 礼品卡实体对象（用于礼品卡支付时列表请求传参）
    /// </summary>
    public class GiftCardPayEntity
    {
        /// <summary>
        /// 交易流水号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemberId { get; set; }

        /// <summary>
        /// 卡面号
        /// </summary>
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 卡编号
        /// </summary>
        public string CardNo { get; set; }

        /// <summary>
        /// 是否免密 1:免密 0非免密
        /// </summary>
        public bool IsNoPwd { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Passwd { get; set; }

        /// <summary>
        /// 支付金额，交易总金额
        /// </summary>
        public int TotalAmount { get; set; }

        /// <summary>
        /// 礼品卡备注 (订单备注)
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 支付状态 
        /// </summary>
        public string OrderPaymentStatus { get; set; }
    }
}
