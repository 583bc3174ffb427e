#pragma warning disable IDE1006
namespace DALLALIN.RENRIRA.Android.Model
{
    using Newtonsoft.Json;
    using SQLite;
    using System;

    /// <summary>
    /// 临时订单数据(OrderTemp)实体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_order_temp")]
    public class OrderTemp : BaseEntity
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
        /// 订单编码
        /// </summary>
        [JsonProperty(PropertyName = "orderId")]
        [Column("orderId")]
        public string OrderId { get; set; }

        /// <summary>
        /// 订单交易号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        [Column("tradeNo")]
        public string TradeNo { get; set; }
        /// <summary>
        /// 桌号
        /// </summary>
        [JsonProperty(PropertyName = "tableNo")]
        [Column("tableNo")]
        public string TableNo { get; set; }

        /// <summary>
        /// 桌号名称
        /// </summary>
        [JsonProperty(PropertyName = "tableName")]
        [Column("tableName")]
        public string TableName { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        [JsonProperty(PropertyName = "paid")]
        [Column("paid")]
        public decimal Paid { get; set; }

        /// <summary>
        /// 整单数量
        /// </summary>
        [JsonProperty(PropertyName = "totalQuantity")]
        [Column("totalQuantity")]
        public decimal TotalQuantity { get; set; }

        /// <summary>
        /// 收银员工号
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
        /// 收银机编号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo { get; set; }

        /// <summary>
        /// 营业日期
        /// </summary>
        [JsonProperty(PropertyName = "saleDate")]
        [Column("saleDate")]
        public string SaleDate { get; set; }

        /// <summary>
        /// 详细数据(json)
        /// </summary>
        [JsonProperty(PropertyName = "orderJson")]
        [Column("orderJson")]
        public string OrderJson { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; }
    }
}
