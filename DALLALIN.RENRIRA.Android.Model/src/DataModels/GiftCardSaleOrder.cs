using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model.DataModels
{
    /// <summary>
    /// 礼品卡销售单
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_gift_card_sale_order")]
    public class GiftCardSaleOrder : BaseEntity
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string? TenantId { set; get; }
        /// <summary>
        /// 客户端ID
        /// </summary>
        [JsonProperty(PropertyName = "clientId")]
        [Ignore]
        public string? ClientId { set; get; }
        /// <summary>
        /// 服务器主键ID
        /// </summary>
        [JsonProperty(PropertyName = "serverId")]
        [Column("serverId")]
        public string? ServerId { set; get; }
        /// <summary>
        /// 交易单号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        [Column("tradeNo")]
        public string? TradeNo { set; get; }
        /// <summary>
        /// 礼品卡组ID
        /// </summary>
        [JsonProperty(PropertyName = "groupId")]
        [Column("groupId")]
        public string? GroupId { set; get; }
        /// <summary>
        /// 礼品卡组编号
        /// </summary>
        [JsonProperty(PropertyName = "groupNo")]
        [Column("groupNo")]
        public string? GroupNo { set; get; }
        /// <summary>
        /// 总数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        [Column("quantity")]
        public int Quantity { set; get; }
        /// <summary>
        /// 面值金额
        /// </summary>
        [JsonProperty(PropertyName = "faceAmount")]
        [Column("faceAmount")]
        public decimal FaceAmount { set; get; }
        /// <summary>
        /// 建议金额
        /// </summary>
        [JsonProperty(PropertyName = "adviceAmount")]
        [Column("adviceAmount")]
        public decimal AdviceAmount { set; get; }
        /// <summary>
        /// 实收金额
        /// </summary>
        [JsonProperty(PropertyName = "paidAmount")]
        [Column("paidAmount")]
        public decimal PaidAmount { set; get; }
        /// <summary>
        /// 实收描述
        /// </summary>
        [JsonProperty(PropertyName = "paidDesc")]
        [Column("paidDesc")]
        public string? PaidDesc { set; get; }
        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string? Description { set; get; }
        /// <summary>
        /// 销售人编码
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        [Column("workerNo")]
        public string? WorkerNo { set; get; }
        /// <summary>
        /// 店铺ID
        /// </summary>
        [JsonProperty(PropertyName = "shopId")]
        [Column("shopId")]
        public string? ShopId { set; get; }
        /// <summary>
        /// 店铺编号
        /// </summary>
        [JsonProperty(PropertyName = "shopNo")]
        [Column("shopNo")]
        public string? ShopNo { set; get; }
        /// <summary>
        /// 店铺名称
        /// </summary>
        [JsonProperty(PropertyName = "shopName")]
        [Column("shopName")]
        public string? ShopName { set; get; }
        /// <summary>
        /// 终端编号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string? PosNo { set; get; }
        /// <summary>
        /// 来源标识
        /// </summary>
        [JsonProperty(PropertyName = "sourceSign")]
        [Column("sourceSign")]
        public string? SourceSign { set; get; }
        /// <summary>
        /// 订单状态：0新单，1已确认，2已完成，3已取消
        /// </summary>
        [JsonProperty(PropertyName = "orderStatus")]
        [Column("orderStatus")]
        public int OrderStatus { set; get; }
        /// <summary>
        /// 付款状态: 0未付款, 1已付款
        /// </summary>
        [JsonProperty(PropertyName = "paymentStatus")]
        [Column("paymentStatus")]
        public int PaymentStatus { set; get; }
        /// <summary>
        /// 班次ID
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string? ShiftId { set; get; }
        /// <summary>
        /// 班次编码
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo")]
        [Column("shiftNo")]
        public string? ShiftNo { set; get; }
        /// <summary>
        /// 班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName")]
        [Column("shiftName")]
        public string? ShiftName { set; get; }

        /// <summary>
        /// 完成日期
        /// </summary>
        [JsonProperty(PropertyName = "finishDate")]
        [Column("finishDate")]
        public string FinishDate { set; get; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        /// <summary>
        /// 销售单项列表
        /// </summary>
        [JsonProperty(PropertyName = "orderItems")]
        [Ignore]
        public List<GiftCardSaleOrderItem> Items { set; get; }
        /// <summary>
        /// 销售支付列表
        /// </summary>
        [JsonProperty(PropertyName = "pays")]
        [Ignore]
        public List<GiftCardSaleOrderPay> Pays { set; get; }

    }
}
