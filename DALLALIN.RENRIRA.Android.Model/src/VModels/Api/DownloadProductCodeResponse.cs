/*
 * Holds a downloaded batch of ProductCode records, the element type DownloadNewProductResponse
 * carries as ProductCodes.
 */
using System.Collections.Generic;
using DALLALIN.RENRIRA.Android.Common.Http.Result;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载商品国条码返回数据
    /// </summary>
    public class DownloadProductCodeResponse : BasePagerResponse
    {
        public List<ProductCode> list { get; set; }
    }
}
