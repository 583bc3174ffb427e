/*
 * Holds a downloaded batch of StoreProduct records, the element type DownloadNewProductResponse
 * carries as StoreProducts.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载门店商品返回数据
    /// </summary>
    public class DownloadStoreProductResponse : BasePagerResponse
    {
        public List<StoreProduct> list { get; set; }
    }
}
