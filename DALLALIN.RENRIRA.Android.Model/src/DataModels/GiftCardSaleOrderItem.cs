using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model.DataModels
{
    /// <summary>
    /// 订单项明细
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_gift_card_sale_order_item")]
    public class GiftCardSaleOrderItem : BaseEntity
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
        public string? TenantId { get; set; }
        /// <summary>
        /// 销售单id
        /// </summary>
        [JsonProperty(PropertyName = "orderId"), Column("orderId")]
        public string? OrderId { get; set; }
        /// <summary>
        /// 子订单id
        /// </summary>
        [JsonProperty(PropertyName = "clientItemId")]
        [Ignore]
        public string? ClientItemId { get; set; }

        /// <summary>
        /// 客户端单号
        /// </summary>
        [JsonProperty(PropertyName = "clientOrderId")]
        [Ignore]
        public string? ClientOrderId { get; set; }

        /// <summary>
        /// 交易单号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo"), Column("tradeNo")]
        public string? TradeNo { get; set; }
        /// <summary>
        /// 项目单号组ID
        /// </summary>
        [JsonProperty(PropertyName = "groupId"), Column("groupId")]
        public string? GroupId { get; set; }
        /// <summary>
        /// 项目单号组编号
        /// </summary>
        [JsonProperty(PropertyName = "groupNo"), Column("groupNo")]
        public string? GroupNo { get; set; }
        /// <summary>
        /// 项目方案ID
        /// </summary>
        [JsonProperty(PropertyName = "planId"), Column("planId")]
        public string? PlanId { get; set; }

        /// <summary>
        /// 项目方案编号
        /// </summary>
        [JsonProperty(PropertyName = "planNo"), Column("planNo")]
        public string? PlanNo { get; set; }
        /// <summary>
        /// 卡券ID
        /// </summary>
        [JsonProperty(PropertyName = "cardId"), Column("cardId")]
        public string? CardId { get; set; }
        /// <summary>
        /// 卡券号
        /// </summary>
        [JsonProperty(PropertyName = "cardNo"), Column("cardNo")]
        public string? CardNo { get; set; }
        /// <summary>
        /// 卡券编号（实物卡）
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo"), Column("cardFaceNo")]
        public string? CardFaceNo { get; set; }

        /// <summary>
        /// 面值
        /// </summary>
        [JsonProperty(PropertyName = "faceAmount"), Column("faceAmount")]
        public decimal FaceAmount { get; set; }

        /// <summary>
        /// 建议价格
        /// </summary>
        [JsonProperty(PropertyName = "advicePrice"), Column("advicePrice")]
        public decimal AdvicePrice { get; set; }
        /// <summary>
        /// 定价（实际售卖价）
        /// </summary>
        [JsonProperty(PropertyName = "price"), Column("price")]
        public decimal Price { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty(PropertyName = "description"), Column("description")]
        public string? Description { get; set; }
        /// <summary>
        /// 员工编号
        /// </summary>
        [JsonProperty(PropertyName = "workerNo"), Column("workerNo")]
        public string? WorkerNo { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        [JsonProperty(PropertyName = "shopId"), Column("shopId")]
        public string? ShopId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        [JsonProperty(PropertyName = "shopNo"), Column("shopNo")]
        public string? ShopNo { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "shopName"), Column("shopName")]
        public string? ShopName { get; set; }
        /// <summary>
        /// 电脑编号
        /// </summary>
        [JsonProperty(PropertyName = "posNo"), Column("posNo")]
        public string? PosNo { get; set; }
        /// <summary>
        /// 销售来源渠道：pos
        /// </summary>
        [JsonProperty(PropertyName = "sourceSign"), Column("sourceSign")]
        public string? SourceSign { get; set; }
        /// <summary>
        /// 订单状态：0：未结算、1已结算
        /// </summary>
        [JsonProperty(PropertyName = "orderStatus"), Column("orderStatus")]
        public int OrderStatus { get; set; }
        /// <summary>
        /// 支付状态：0:待付款、1：部分付款、2：预付款、3：已付款、99其它
        /// </summary>
        [JsonProperty(PropertyName = "paymentStatus"), Column("paymentStatus")]
        public int PaymentStatus { get; set; }
        /// <summary>
        /// 班次ID
        /// </summary>
        [JsonProperty(PropertyName = "shiftId"), Column("shiftId")]
        public string? ShiftId { get; set; }
        /// <summary>
        /// 班次编号
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo"), Column("shiftNo")]
        public string? ShiftNo { get; set; }
        /// <summary>
        /// 班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName"), Column("shiftName")]
        public string? ShiftName { get; set; }
        /// <summary>
        /// 完成日期
        /// </summary>
        [JsonProperty(PropertyName = "finishDate"), Column("finishDate")]
        public string? FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }
}
