#pragma warning disable IDE1006
namespace DALLALIN.RENRIRA.Android.Model
{
    using Newtonsoft.Json;
    using SQLite;
    using System;

    /// <summary>
    /// 线上支付日志(OnLinePayLog)实体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_online_pay_log")]
    public class OnLinePayLog : BaseEntity
    {
        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        [JsonProperty(PropertyName = "busType")]
        [Column("busType")]
        public OnLinePayBusTypeEnum BusType { get; set; }

        /// <summary>
        /// 订单交易号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        [Column("tradeNo")]
        public string TradeNo { get; set; }

        /// <summary>
        /// 收银支付流水号
        /// </summary>
        [JsonProperty(PropertyName = "payNo")]
        [Column("payNo")]
        public string PayNo { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        [JsonProperty(PropertyName = "payAmount")]
        [Column("payAmount")]
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 抵扣积分额
        /// </summary>
        [JsonProperty(PropertyName = "point")]
        [Column("point")]
        public decimal Point { get; set; }

        /// <summary>
        /// 积分比率
        /// </summary>
        [JsonProperty(PropertyName = "pointAmountRate")]
        [Column("pointAmountRate")]
        public decimal PointAmountRate { get; set; }

        /// <summary>
        /// 支付条码
        /// </summary>
        [JsonProperty(PropertyName = "authCode")]
        [Column("authCode")]
        public string AuthCode { get; set; }

        /// <summary>
        /// 收款密码
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        [Column("password")]
        public string Password { get; set; }

        /// <summary>
        /// 支付渠道 1微信 2支付宝 3银联
        /// </summary>
        [JsonProperty(PropertyName = "payChannel")]
        [Column("payChannel")]
        public PayChannelEnum PayChannel { get; set; }

        /// <summary>
        /// 支付类型编号
        /// </summary>
        [JsonProperty(PropertyName = "payTypeNo")]
        [Column("payTypeNo")]
        public string PayTypeNo { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        [JsonProperty(PropertyName = "payTypeName")]
        [Column("payTypeName")]
        public string PayTypeName { get; set; }

        /// <summary>
        /// 收银凭证号
        /// </summary>
        [JsonProperty(PropertyName = "voucheNo")]
        [Column("voucheNo")]
        public string VoucheNo { get; set; }

        /// <summary>
        /// 支付状态（-1初始状态 0支付中5取消 11支付失败 21支付成功）
        /// </summary>
        [JsonProperty(PropertyName = "payStatus")]
        [Column("payStatus")]
        public OnLinePayPayStatusEnum PayStatus { get; set; }

        /// <summary>
        /// 支付状态描述
        /// </summary>
        [JsonProperty(PropertyName = "statusDesc")]
        [Column("statusDesc")]
        public string StatusDesc { get; set; }

        /// <summary>
        /// 报价状态（0报价中 1报价完成）
        /// </summary>
        [JsonProperty(PropertyName = "quoteStatus")]
        [Column("quoteStatus")]
        public OnlinePayQuoteStatusEnum QuoteStatus { get; set; }

        /// <summary>
        /// 报价交易号
        /// </summary>
        [JsonProperty(PropertyName = "quoteTradeNo")]
        [Column("quoteTradeNo")]
        public string QuoteTradeNo { get; set; }

        /// <summary>
        /// 报价支付流水号
        /// </summary>
        [JsonProperty(PropertyName = "quotePayNo")]
        [Column("quotePayNo")]
        public string QuotePayNo { get; set; }

        /// <summary>
        /// 当班交易流水号
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string ShiftId { get; set; }

        /// <summary>
        /// 班次编码
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo")]
        [Column("shiftNo")]
        public string ShiftNo { get; set; }

        /// <summary>
        /// 班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName")]
        [Column("shiftName")]
        public string ShiftName { get; set; }

        /// <summary>
        /// 收银人编号
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        [Column("workerNo")]
        public string WorkerNo { get; set; }

        /// <summary>
        /// 收银员姓名
        /// </summary>
        [JsonProperty(PropertyName = "workerName")]
        [Column("workerName")]
        public string WorkerName { get; set; }

        /// <summary>
        /// 报价人编码
        /// </summary>
        [JsonProperty(PropertyName = "quoteWorkerNo")]
        [Column("quoteWorkerNo")]
        public string QuoteWorkerNo { get; set; }

        /// <summary>
        /// 报价员姓名
        /// </summary>
        [JsonProperty(PropertyName = "quoteWorkerName")]
        [Column("quoteWorkerName")]
        public string QuoteWorkerName { get; set; }

        /// <summary>
        /// 报价时间
        /// </summary>
        [JsonProperty(PropertyName = "quoteDate")]
        [Column("quoteDate")]
        public string QuoteDate { get; set; }

        /// <summary>
        /// 来源终端号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }
    }
}
