/*
 * Holds a downloaded batch of Warehouse records on top of BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载仓库返回数据
    /// </summary>
    public class DownloadWarehouseResponse : BasePagerResponse
    {
        /// <summary>
        /// Nothing initializes it, so it is null until assigned.
        /// </summary>
        public List<Warehouse> list { get; set; }
    }
}
