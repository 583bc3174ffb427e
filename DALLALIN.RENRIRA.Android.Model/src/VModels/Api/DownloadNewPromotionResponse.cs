using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载增量促销单返回数据
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DownloadNewPromotionResponse
    {
        /// <summary>
        /// 促销单
        /// </summary>
        [JsonProperty(PropertyName = "promotionList")]
        public List<PromotionTicket> PromotionList { get; set; }

        /// <summary>
        /// 商品黑名单
        /// </summary>
        [JsonProperty(PropertyName = "productBlackList")]
        public List<PromotionProductBlack> ProductBlackList { get; set; }

        /// <summary>
        /// 商品类别
        /// </summary>
        [JsonProperty(PropertyName = "productCategory")]
        public List<PromotionCategory> ProductCategory { get; set; }

        /// <summary>
        /// 商品品牌
        /// </summary>
        [JsonProperty(PropertyName = "productBrand")]
        public List<PromotionBrand> ProductBrand { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        [JsonProperty(PropertyName = "productList")]
        public List<PromotionProduct> ProductList { get; set; }

        /// <summary>
        /// 规则
        /// </summary>
        [JsonProperty(PropertyName = "ruleList")]
        public List<PromotionMixRule> RuleList { get; set; }

        /// <summary>
        /// 赠品
        /// </summary>
        [JsonProperty(PropertyName = "giftProductList")]
        public List<PromotionGiftProduct> GiftProductList { get; set; }
    }
}
