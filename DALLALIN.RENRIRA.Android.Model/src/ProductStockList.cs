using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// Opt-in serialization: only members marked JsonProperty are written or read, so a new
    /// property without the attribute never reaches the JSON.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ProductStockList
    {
        /// <summary>
        /// 主键
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 门店id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        public long StoreId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        public string StoreNo { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        public string StoreName { get; set; }
        /// <summary>
        /// 商品id
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        public long ProductId { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        [JsonProperty(PropertyName = "subNo")]
        public string SubNo { get; set; }
        /// <summary>
        /// 规格id
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        public long SpecId { get; set; }
        /// <summary>
        /// 商品规格名称
        /// </summary>
        [JsonProperty(PropertyName = "specName")]
        public string SpecName { get; set; }
        /// <summary>
        /// 单位Id
        /// </summary>
        [JsonProperty(PropertyName = "unitId")]
        public long UnitId { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [JsonProperty(PropertyName = "purchaseSpec")]
        public string PurchaseSpec { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        [JsonProperty(PropertyName = "unitNmae")]
        public string UnitName { get; set; }
        /// <summary>
        /// 商品分类路径
        /// </summary>
        [JsonProperty(PropertyName = "categoryPath")]
        public string CategoryPath { get; set; }
        /// <summary>
        /// 商品分类
        /// </summary>
        [JsonProperty(PropertyName = "categoryId")]
        public long CategoryId { get; set; }
        /// <summary>
        /// 品牌id
        /// </summary>
        [JsonProperty(PropertyName = "brandId")]
        public long BandId { get; set; }
        /// <summary>
        /// 供应商id
        /// </summary>
        [JsonProperty(PropertyName = "supplierId")]
        public long SupplierId { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        public decimal Quantity { get; set; }

        /// <summary>
        /// 成本金额
        /// </summary>
        [JsonProperty(PropertyName = "costAmount")]
        public decimal CostAmount { get; set; }

        /// <summary>
        /// 零售金额
        /// </summary>
        [JsonProperty(PropertyName = "saleAmount")]
        public decimal SaleAmount { get; set; }
    }
}
