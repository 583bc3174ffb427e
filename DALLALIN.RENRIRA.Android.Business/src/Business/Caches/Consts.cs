namespace DALLALIN.RENRIRA.Android.Business.Caches
{
    /// <summary>
    /// 缓存/查询常量
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// 默认分页大小
        /// </summary>
        public const int DEFAULT_PAGESIZE = 100;
    }
}
