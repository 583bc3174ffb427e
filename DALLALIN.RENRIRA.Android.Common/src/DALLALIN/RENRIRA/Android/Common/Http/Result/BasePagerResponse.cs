namespace DALLALIN.RENRIRA.Android.Common.Http.Result
{
    /// <summary>
    /// 分页下载返回数据的基类
    /// </summary>
    public class BasePagerResponse
    {
        /// <summary>
        /// 总记录数
        /// </summary>
        public int totalCount { get; set; }
    }
}
