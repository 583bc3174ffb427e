/*
 * Describes one times-card recharge: which member bought how many uses of which project under
 * which scheme, what was owed and paid, and where and by whom it was sold. It is a row of
 * pos_member_times_recharge_order and a JSON object with matching names, and opt-in serialization
 * leaves any property without JsonProperty out of JSON. Payment progress and recharge progress are
 * tracked separately, in PayStatus and RechargeStatus. The individual payments are kept as
 * MemberTimesRechargeOrderPay rows. The last three properties exist only in JSON and are not
 * stored in the table.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 次卡充值主表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_times_recharge_order")]
    public class MemberTimesRechargeOrder : BaseEntity
    {
        /// <summary>
        /// 完成时间
        /// </summary>
        [JsonProperty(PropertyName = "finishDate")]
        [Column("finishDate")]
        public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// Parameterless constructor used by sqlite-net and Newtonsoft.Json. Before its body runs,
        /// the FinishDate initializer stamps the local time as year-month-day followed by 24-hour
        /// hours, minutes and seconds. A value from the table or from JSON then replaces it. A new
        /// order therefore carries its creation time until a finish time is written. An order built
        /// from JSON that lacks finishDate keeps the time it was deserialized.
        /// </summary>
        public MemberTimesRechargeOrder()
        {
        }

        /// <summary>
        /// 租户编码
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        [Column("tradeNo")]
        public string TradeNo { get; set; }

        /// <summary>
        /// 来源订单号
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo")]
        [Column("voucherNo")]
        public string VoucherNo { get; set; }

        /// <summary>
        /// 会员档案ID
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        [Column("memberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// 会员名称
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        [Column("memberName")]
        public string MemberName { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        [Column("mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 项目类型：CASH=现金项目，CARD=次卡项目
        /// </summary>
        [JsonProperty(PropertyName = "projectType")]
        [Column("projectType")]
        public int ProjectType { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        [JsonProperty(PropertyName = "projectId")]
        [Column("projectId")]
        public string ProjectId { get; set; }

        /// <summary>
        /// 项目编号
        /// </summary>
        [JsonProperty(PropertyName = "projectNo")]
        [Column("projectNo")]
        public string ProjectNo { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        [JsonProperty(PropertyName = "projectName")]
        [Column("projectName")]
        public string ProjectName { get; set; }

        /// <summary>
        /// 项目价格
        /// </summary>
        [JsonProperty(PropertyName = "projectPrice")]
        [Column("projectPrice")]
        public decimal ProjectPrice { get; set; }

        /// <summary>
        /// 充值次数
        /// </summary>
        [JsonProperty(PropertyName = "rechargeQuantity")]
        [Column("rechargeQuantity")]
        public int RechargeQuantity { get; set; }

        /// <summary>
        /// 赠送次数
        /// </summary>
        [JsonProperty(PropertyName = "giftQuantity")]
        [Column("giftQuantity")]
        public int GiftQuantity { get; set; }

        /// <summary>
        /// 有效期天数
        /// </summary>
        [JsonProperty(PropertyName = "validiteDays")]
        [Column("validiteDays")]
        public int ValiditeDays { get; set; }

        /// <summary>
        /// 布尔值0或1
        /// </summary>
        [JsonProperty(PropertyName = "startUserFlag")]
        [Column("startUserFlag")]
        public int StartUserFlag { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        [JsonProperty(PropertyName = "endDate")]
        [Column("endDate")]
        public string EndDate { get; set; }

        /// <summary>
        /// 方案ID
        /// </summary>
        [JsonProperty(PropertyName = "schemeId")]
        [Column("schemeId")]
        public string SchemeId { get; set; }

        /// <summary>
        /// 方案编号
        /// </summary>
        [JsonProperty(PropertyName = "schemeNo")]
        [Column("schemeNo")]
        public string SchemeNo { get; set; }

        /// <summary>
        /// 方案名称
        /// </summary>
        [JsonProperty(PropertyName = "schemeName")]
        [Column("schemeName")]
        public string SchemeName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }

        /// <summary>
        /// 应收金额
        /// </summary>
        [JsonProperty(PropertyName = "receivableAmount")]
        [Column("receivableAmount")]
        public decimal ReceivableAmount { get; set; }

        /// <summary>
        /// 实收金额
        /// </summary>
        [JsonProperty(PropertyName = "actualAmount")]
        [Column("actualAmount")]
        public decimal ActualAmount { get; set; }

        /// <summary>
        /// 支付状态 NOT-未支付，OVER-完成支付，REFUND-退款中，CANCEL-已取消
        /// </summary>
        [JsonProperty(PropertyName = "payStatus")]
        [Column("payStatus")]
        public OrderPaymentStatus PayStatus { get; set; }

        /// <summary>
        /// 充值状态 不需要充值=0，待充值=1，成功=2，充值失败=3
        /// </summary>
        [JsonProperty(PropertyName = "rechargeStatus")]
        [Column("rechargeStatus")]
        public RechargeStatusEnum RechargeStatus { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "requestMessage")]
        [Column("requestMessage")]
        public string RequestMessage { get; set; }

        /// <summary>
        /// Code of the salesperson whose name is held in SalesName. The two are set independently,
        /// and nothing here keeps them matching.
        /// </summary>
        [JsonProperty(PropertyName = "salesCode")]
        [Column("salesCode")]
        public string SalesCode { get; set; }

        /// <summary>
        /// 营业员
        /// </summary>
        [JsonProperty(PropertyName = "salesName")]
        [Column("salesName")]
        public string SalesName { get; set; }

        /// <summary>
        /// Number of the service worker named in WorkerName. The attributes are listed in the
        /// opposite order from the other properties, which has no effect on either mapping.
        /// </summary>
        [Column("workerNo")]
        [JsonProperty(PropertyName = "workerNo")]
        public string WorkerNo { get; set; }

        /// <summary>
        /// 服务人员
        /// </summary>
        [JsonProperty(PropertyName = "workerName")]
        [Column("workerName")]
        public string WorkerName { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 门店编号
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
        /// 机台号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo { get; set; }

        /// <summary>
        /// 班次记录ID
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string ShiftId { get; set; }

        /// <summary>
        /// 班次记录单号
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
        /// Marked Ignore, so there is no column for it and it only travels through JSON. An order
        /// loaded from the table has 0 here until the value is set again.
        /// </summary>
        [JsonProperty(PropertyName = "totalQuantity")]
        [Ignore]
        public int TotalQuantity { get; set; }

        /// <summary>
        /// Payment type code that travels only in JSON for this order. It is null on an order read
        /// from SQLite; payments that are stored in the table go to the separate pay table instead.
        /// </summary>
        [JsonProperty(PropertyName = "payTypeNo")]
        [Ignore]
        public string PayTypeNo { get; set; }

        /// <summary>
        /// Display name paired with PayTypeNo. It is likewise JSON-only and is null on orders read
        /// from the table.
        /// </summary>
        [JsonProperty(PropertyName = "payTypeName")]
        [Ignore]
        public string PayTypeName { get; set; }
    }
}
