/*
 * Holds a downloaded batch of WorkerModule records on top of BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载pos用户模块返回数据
    /// </summary>
    public class DownloadPosWorkerModuleResponse : BasePagerResponse
    {
        /// <summary>
        /// Nothing initializes it, so it is null until assigned.
        /// </summary>
        public List<WorkerModule> list { get; set; }
    }
}
