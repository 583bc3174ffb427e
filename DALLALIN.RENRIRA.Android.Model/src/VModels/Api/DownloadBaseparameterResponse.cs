/*
 * Holds a downloaded batch of BaseParameter records on top of BasePagerResponse.
 */
using DALLALIN.RENRIRA.Android.Common.Http.Result;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 下载基础参数返回数据
    /// </summary>
    public class DownloadBaseparameterResponse : BasePagerResponse
    {
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public List<BaseParameter> list { get; set; } //基础参数
    }
}
