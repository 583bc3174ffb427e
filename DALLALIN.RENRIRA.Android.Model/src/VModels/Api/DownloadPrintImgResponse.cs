/*
 * Holds a downloaded batch of PrintImg records on top of BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载打印图片返回数据
    /// </summary>
    public class DownloadPrintImgResponse : BasePagerResponse
    {
        /// <summary>
        /// Nothing initializes it, so it is null until assigned.
        /// </summary>
        public List<PrintImg> list { get; set; }
    }
}
