/*
 * Holds a downloaded batch of Worker records, adding one list to BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载当前员工返回数据
    /// </summary>
    public class DownloadWorkerResponse : BasePagerResponse
    {
        public List<Worker> list { get; set; }
    }
}
