/*
 * Holds a downloaded batch of ProductCategory records on top of BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载商品分类返回数据
    /// </summary>
    public class DownloadProductCategoryResponse : BasePagerResponse
    {
        /// <summary>
        /// Nothing initializes it, so it is null until assigned.
        /// </summary>
        public List<ProductCategory> list { get; set; }
    }
}
