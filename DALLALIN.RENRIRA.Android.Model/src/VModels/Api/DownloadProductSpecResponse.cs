/*
 * Holds a downloaded batch of ProductSpec records, the element type DownloadNewProductResponse
 * carries as ProductSpecs.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载规格返回数据
    /// </summary>
    public class DownloadProductSpecResponse : BasePagerResponse
    {
        public List<ProductSpec> list { get; set; }
    }
}
