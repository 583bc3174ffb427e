/*
 * Declares seven response types, each adding to BasePagerResponse a list of one promotion-related
 * entity. Between them they cover the same element types that DownloadNewPromotionResponse bundles
 * into a single object: tickets, product blacklist entries, categories, brands, products, mix
 * rules and gift products.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载促销单基础信息返回数据
    /// </summary>
    public class DownloadPromotionTicketResponse : BasePagerResponse
    {
        /// <summary>
        /// Same element type as PromotionList in DownloadNewPromotionResponse.
        /// </summary>
        public List<PromotionTicket> list { get; set; }
    }
}

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载促销商品黑名单返回数据
    /// </summary>
    public class DownloadPromotionProductBlackResponse : BasePagerResponse
    {
        /// <summary>
        /// Same element type as ProductBlackList in DownloadNewPromotionResponse.
        /// </summary>
        public List<PromotionProductBlack> list { get; set; }
    }
}

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载促销单-品牌关联返回数据
    /// </summary>
    public class DownloadPromotionBrandResponse : BasePagerResponse
    {
        /// <summary>
        /// Same element type as ProductBrand in DownloadNewPromotionResponse.
        /// </summary>
        public List<PromotionBrand> list { get; set; }
    }
}

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载促销品类返回数据
    /// </summary>
    public class DownloadPromotionCategoryResponse : BasePagerResponse
    {
        /// <summary>
        /// Same element type as ProductCategory in DownloadNewPromotionResponse.
        /// </summary>
        public List<PromotionCategory> list { get; set; }
    }
}

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载促销商品返回数据
    /// </summary>
    public class DownloadPromotionProductResponse : BasePagerResponse
    {
        /// <summary>
        /// Same element type as ProductList in DownloadNewPromotionResponse.
        /// </summary>
        public List<PromotionProduct> list { get; set; }
    }
}

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载促销规则返回数据
    /// </summary>
    public class DownloadPromotionMixRuleResponse : BasePagerResponse
    {
        /// <summary>
        /// Same element type as RuleList in DownloadNewPromotionResponse.
        /// </summary>
        public List<PromotionMixRule> list { get; set; }
    }
}

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载促销赠品返回数据
    /// </summary>
    public class DownloadPromotionGiftProductResponse : BasePagerResponse
    {
        /// <summary>
        /// Same element type as GiftProductList in DownloadNewPromotionResponse.
        /// </summary>
        public List<PromotionGiftProduct> list { get; set; }
    }
}
