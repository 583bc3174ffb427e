/*
 * Holds a downloaded batch of ProductBrand records, adding one list to BasePagerResponse.
 */
using System.Collections.Generic;
using DALLALIN.RENRIRA.Android.Common.Http.Result;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载商品品牌返回数据
    /// </summary>
    public class DownProductBrandResponse : BasePagerResponse
    {
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public List<ProductBrand> list { get; set; }
    }
}
