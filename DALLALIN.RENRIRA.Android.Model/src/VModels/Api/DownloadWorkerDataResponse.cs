/*
 * Holds a downloaded batch of WorkerData records on top of BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载当班员工数据范围返回数据
    /// </summary>
    public class DownloadWorkerDataResponse : BasePagerResponse
    {
        /// <summary>
        /// Nothing initializes it, so it is null until assigned.
        /// </summary>
        public List<WorkerData> list { get; set; }
    }
}
