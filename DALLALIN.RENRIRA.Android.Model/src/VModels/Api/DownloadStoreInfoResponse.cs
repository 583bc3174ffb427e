/*
 * Holds a downloaded batch of StoreInfo records on top of BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载门店信息返回数据
    /// </summary>
    public class DownloadStoreInfoResponse : BasePagerResponse
    {
        /// <summary>
        /// Nothing initializes it, so it is null until assigned.
        /// </summary>
        public List<StoreInfo> list { get; set; }
    }
}
