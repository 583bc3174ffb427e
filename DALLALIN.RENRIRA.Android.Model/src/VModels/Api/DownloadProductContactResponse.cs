/*
 * Holds a downloaded batch of ProductContact records, the element type DownloadNewProductResponse
 * carries as ProductContacts.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载商品联系货号返回数据
    /// </summary>
    public class DownloadProductContactResponse : BasePagerResponse
    {
        public List<ProductContact> list { get; set; }
    }
}
