using System;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 存取记录详情
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DepositRecordDetail : DepositRecordInfo
    {
        /// <summary>
        /// 存取记录ID
        /// </summary>
        [JsonProperty(PropertyName = "depositId")]
        public string DepositId { get; set; }

        /// <summary>
        /// 关联业务编号
        /// </summary>
        [JsonProperty(PropertyName = "businessNo")]
        public string BusinessNo { get; set; }

        /// <summary>
        /// 存取详情ID
        /// </summary>
        [JsonProperty(PropertyName = "itemDepositId")]
        public string ItemDepositId { get; set; }

        /// <summary>
        /// 会员编码
        /// </summary>
        [JsonProperty(PropertyName = "memberNo")]
        public string MemberNo { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// 商品规格ID
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        public string SpecId { get; set; }

        /// <summary>
        /// 商品规格名称
        /// </summary>
        [JsonProperty(PropertyName = "specName")]
        public string SpecName { get; set; }

        /// <summary>
        /// 存取前数量
        /// </summary>
        [JsonProperty(PropertyName = "beforeQuantity")]
        public string BeforeQuantity { get; set; }

        /// <summary>
        /// 实际数量
        /// </summary>
        [JsonProperty(PropertyName = "cquantity")]
        public string CQuantity { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        public string Quantity { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        [JsonProperty(PropertyName = "happendTime")]
        public string HappendTime { get; set; }

        /// <summary>
        /// 库存标识
        /// </summary>
        [JsonProperty(PropertyName = "stockFlag")]
        public string StockFlag { get; set; }

        /// <summary>
        /// 开卡数量
        /// </summary>
        [JsonProperty(PropertyName = "saleQuantity")]
        public string SaleQuantity { get; set; }
    }
}
