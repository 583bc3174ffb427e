/*
 * Holds a downloaded batch of Supplier records, adding one list to BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载供应商返回数据
    /// </summary>
    public class DownloadSupplierResponse : BasePagerResponse
    {
        public List<Supplier> list { get; set; }
    }
}
