using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 增量下载商品返回数据
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DownloadNewProductResponse
    {
        /// <summary>
        /// 商品信息
        /// </summary>
        [JsonProperty(PropertyName = "product")]
        public List<Product> Products { get; set; }

        /// <summary>
        /// 商品国条码
        /// </summary>
        [JsonProperty(PropertyName = "productCode")]
        public List<ProductCode> ProductCodes { get; set; }

        /// <summary>
        /// 商品联系货号
        /// </summary>
        [JsonProperty(PropertyName = "productContact")]
        public List<ProductContact> ProductContacts { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [JsonProperty(PropertyName = "productSpec")]
        public List<ProductSpec> ProductSpecs { get; set; }

        /// <summary>
        /// 门店商品
        /// </summary>
        [JsonProperty(PropertyName = "storeProduct")]
        public List<StoreProduct> StoreProducts { get; set; }
    }
}
