/*
 * Holds a downloaded batch of WorkerRole records on top of BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载POS角色返回数据
    /// </summary>
    public class DownloadWorkerRoleResponse : BasePagerResponse
    {
        /// <summary>
        /// Nothing initializes it, so it is null until assigned.
        /// </summary>
        public List<WorkerRole> list { get; set; }
    }
}
