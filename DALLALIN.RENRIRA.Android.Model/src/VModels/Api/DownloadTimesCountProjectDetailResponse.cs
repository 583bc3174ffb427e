/*
 * Holds a downloaded batch of TimesCountProjectDetail records, adding one list to
 * BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载次数卡详情返回数据
    /// </summary>
    public class DownloadTimesCountProjectDetailResponse : BasePagerResponse
    {
        public List<TimesCountProjectDetail> list { get; set; }
    }
}
