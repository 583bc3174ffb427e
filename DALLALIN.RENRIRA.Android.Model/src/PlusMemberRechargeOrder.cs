namespace DALLALIN.RENRIRA.Android.Model
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using SQLite;

    /// <summary>
    /// Plus会员充值订单(PlusMemberRechargeOrder)实体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_plus_recharge_order")]
    public class PlusMemberRechargeOrder : BaseEntity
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
        /// 远端服务器单据唯一Id
        /// </summary>
        [JsonProperty(PropertyName = "serverId")]
        [Column("serverId")]
        public string ServerId { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public string StoreName { get; set; }

        /// <summary>
        /// 客户端Id
        /// </summary>
        [JsonProperty(PropertyName = "clientId")]
        [Ignore]
        public string ClientId { get; set; }

        /// <summary>
        /// 订单交易号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        [Column("tradeNo")]
        public string TradeNo { get; set; }

        /// <summary>
        /// 收银机编码
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo { get; set; }

        /// <summary>
        /// 售卡员编码
        /// </summary>
        [JsonProperty(PropertyName = "salesCode")]
        [Column("salesCode")]
        public string SalesCode { get; set; }

        /// <summary>
        /// 售卡员名称
        /// </summary>
        [JsonProperty(PropertyName = "salesName")]
        [Column("salesName")]
        public string SalesName { get; set; }

        /// <summary>
        /// 方案Id
        /// </summary>
        [JsonProperty(PropertyName = "plusProgrammeId")]
        [Column("plusProgrammeId")]
        public string PlusProgrammeId { get; set; }

        /// <summary>
        /// 方案详情Id
        /// </summary>
        [JsonProperty(PropertyName = "plusDetailId")]
        [Column("plusDetailId")]
        public string PlusDetailId { get; set; }

        /// <summary>
        /// 充值次数
        /// </summary>
        [JsonProperty(PropertyName = "payCount")]
        [Column("payCount")]
        public decimal PayCount { get; set; }

        /// <summary>
        /// 销售总金额
        /// </summary>
        [JsonProperty(PropertyName = "saleAmount")]
        [Column("saleAmount")]
        public decimal SaleAmount { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        [JsonProperty(PropertyName = "discountAmount")]
        [Column("discountAmount")]
        public decimal DiscountAmount { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        [JsonProperty(PropertyName = "paidAmount")]
        [Column("paidAmount")]
        public decimal PaidAmount { get; set; }

        /// <summary>
        /// 应收金额
        /// </summary>
        [JsonProperty(PropertyName = "receivableAmount")]
        [Column("receivableAmount")]
        public decimal ReceivableAmount { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        [Column("memberName")]
        public string MemberName { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        [Column("memberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// 会员手机号
        /// </summary>
        [JsonProperty(PropertyName = "memberMobileNo")]
        [Column("memberMobileNo")]
        public string MemberMobileNo { get; set; }

        /// <summary>
        /// 会员编码
        /// </summary>
        [JsonProperty(PropertyName = "memberNo")]
        [Column("memberNo")]
        public string MemberNo { get; set; }

        /// <summary>
        /// 卡面号
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo")]
        [Column("cardFaceNo")]
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 原始积分
        /// </summary>
        [JsonProperty(PropertyName = "prePoint")]
        [Column("prePoint")]
        public decimal PrePoint { get; set; }

        /// <summary>
        /// 增加积分
        /// </summary>
        [JsonProperty(PropertyName = "addPoint")]
        [Column("addPoint")]
        public decimal AddPoint { get; set; }

        /// <summary>
        /// 当前积分
        /// </summary>
        [JsonProperty(PropertyName = "aftPoint")]
        [Column("aftPoint")]
        public decimal AftPoint { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "remark")]
        [Column("remark")]
        public string Remark { get; set; }

        /// <summary>
        /// 订单完成时间
        /// </summary>
        [JsonProperty(PropertyName = "finishDate")]
        [Column("finishDate")]
        public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// 折扣率
        /// </summary>
        [JsonProperty(PropertyName = "discountRate")]
        [Column("discountRate")]
        public decimal DiscountRate { get; set; }

        /// <summary>
        /// 订单状态（1待批准 9 已完成）
        /// </summary>
        [JsonProperty(PropertyName = "orderStatus")]
        [Column("orderStatus")]
        public int OrderStatus { get; set; }

        /// <summary>
        /// 订单支付状态（1待付款 9已付款）
        /// </summary>
        [JsonProperty(PropertyName = "paymentStatus")]
        [Column("paymentStatus")]
        public int PaymentStatus { get; set; }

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
        /// 充值订单支付集合
        /// </summary>
        [JsonProperty(PropertyName = "pays")]
        [Ignore]
        public List<PlusMemberRechargePays> Pays { get; set; }

    }
}
