namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// A plain parameter holder with no JSON or table attributes.
    /// </summary>
    public class LORRATECQueryParams
    {
        /// <summary>
        /// Paired with PayAmount and PayTypeNo to identify the payment being queried.
        /// </summary>
        public string PayNo { get; set; }

        /// <summary>
        /// A decimal amount, so it avoids floating-point rounding.
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string PayTypeNo { get; set; }

        /// <summary>
        /// 交易单Id
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 是否支付异常
        /// </summary>
        public bool ErrorPayFlag { get; set; } = true;

        /// <summary>
        /// 业务类型
        /// </summary>
        public OnLinePayBusTypeEnum BusType { get; set; }

    }
}
