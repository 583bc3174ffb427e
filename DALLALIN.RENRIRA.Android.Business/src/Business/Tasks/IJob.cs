namespace DALLALIN.RENRIRA.Android.Business.Tasks
{
    /// <summary>
    /// 后台任务
    /// </summary>
    public interface IJob
    {
        /// <summary>
        /// 执行时间间隔(秒)
        /// </summary>
        int Ticket { get; set; }

        /// <summary>
        /// 执行任务
        /// </summary>
        Task Run();
    }
}
