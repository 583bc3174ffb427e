/*
 * Holds a downloaded batch of ProductUnit records on top of BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载商品单位返回数据
    /// </summary>
    public class DownloadProductUnitResponse : BasePagerResponse
    {
        /// <summary>
        /// Nothing initializes it, so it is null until assigned.
        /// </summary>
        public List<ProductUnit> list { get; set; }
    }
}
