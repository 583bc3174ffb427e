using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 电子券请求接口返回数据
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ElecCouponResponse
    {
        /// <summary>
        /// 当前页码
        /// </summary>
        [JsonProperty(PropertyName = "pageNumber")]
        public int PageNumber { get; set; }

        /// <summary>
        /// 每页数量
        /// </summary>
        [JsonProperty(PropertyName = "pageSize")]
        public int PageSize { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        [JsonProperty(PropertyName = "totalCount")]
        public string TotalCount { get; set; }

        /// <summary>
        /// 总页数
        /// </summary>
        [JsonProperty(PropertyName = "pageCount")]
        public string PageCount { get; set; }

        /// <summary>
        /// 电子券数据列表
        /// </summary>
        [JsonProperty(PropertyName = "list")]
        public List<ElecCoupon> list { get; set; }
    }
}
