/*
 * Holds a downloaded batch of PayMode records, adding one list to BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载支付方式返回数据
    /// </summary>
    public class DownloadPayModeResponse : BasePagerResponse
    {
        /// <summary>
        /// Nothing initializes it, so it is null until assigned.
        /// </summary>
        public List<PayMode> list { get; set; }
    }
}
