using System;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 取货查询
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DepositTakeInfo : BaseEntity
    {
        /// <summary>
        /// 存取编号
        /// </summary>
        [JsonProperty(PropertyName = "depositNo")]
        public string DepositNo { get; set; }

        /// <summary>
        /// 操作工号
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        public string WorkerNo { get; set; }

        /// <summary>
        /// 提存消耗ID
        /// </summary>
        [JsonProperty(PropertyName = "pickId")]
        public string PickId { get; set; }

        /// <summary>
        /// 会员名称
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        public string MemberName { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        [JsonProperty(PropertyName = "happendTime")]
        public string HappendTime { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// 销售交易流水号
        /// </summary>
        [JsonProperty(PropertyName = "clientTradeNo")]
        public string ClientTradeNo { get; set; }

        /// <summary>
        /// 提存编号
        /// </summary>
        [JsonProperty(PropertyName = "pickNo")]
        public string PickNo { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// 商品规格ID
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        public string SpecId { get; set; }

        /// <summary>
        /// 提存支付方式前剩余数量
        /// </summary>
        [JsonProperty(PropertyName = "beforeRquantity")]
        public object BeforeRquantity { get; set; }

        /// <summary>
        /// 存取记录ID
        /// </summary>
        [JsonProperty(PropertyName = "depositId")]
        public string DepositId { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [JsonProperty(PropertyName = "workerId")]
        public string WorkerId { get; set; }

        /// <summary>
        /// 店铺id
        /// </summary>
        [JsonProperty(PropertyName = "clientId")]
        public string ClientId { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        public object Quantity { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// 零售单ID
        /// </summary>
        [JsonProperty(PropertyName = "clientOrderId")]
        public string ClientOrderId { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 存取详情ID
        /// </summary>
        [JsonProperty(PropertyName = "itemDepositId")]
        public string ItemDepositId { get; set; }

        /// <summary>
        /// 实际数量
        /// </summary>
        [JsonProperty(PropertyName = "cquantity")]
        public object Cquantity { get; set; }

        /// <summary>
        /// 商品规格
        /// </summary>
        [JsonProperty(PropertyName = "specName")]
        public string SpecName { get; set; }

        /// <summary>
        /// 提存使用数量
        /// </summary>
        [JsonProperty(PropertyName = "aquantity")]
        public object Aquantity { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        [JsonProperty(PropertyName = "workerName")]
        public string WorkerName { get; set; }

        /// <summary>
        /// 提存支付方式后剩余
        /// </summary>
        [JsonProperty(PropertyName = "afterRquantity")]
        public object AfterRquantity { get; set; }
    }
}
