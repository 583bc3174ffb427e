/*
 * Gives each scheduled job a time gate and a lock shared by all jobs. Run first asks NeedRun
 * whether the interval has passed, then waits on the static semaphore, calls the subclass's
 * Execute and stamps LastRunTime once it ends. Because the semaphore is static, Execute calls of
 * all subclasses run one at a time.
 */
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Tasks
{
    /// <summary>
    /// 任务基类
    /// </summary>
    public abstract class BaseJob : BaseBusiness, IJob
    {

        /// <summary>
        /// 上次执行时间
        /// </summary>
        protected DateTime LastRunTime = DateTime.MinValue;

        /// <summary>
        /// 执行时间间隔(秒)
        /// </summary>
        public int Ticket { get; set; }


        /// <summary>
        /// 线程锁
        /// </summary>
        static SemaphoreSlim asyncLock = new SemaphoreSlim(1);

        /// <summary>
        /// 是否需要执行
        /// </summary>
        /// <returns></returns>
        private bool NeedRun()
        {
            // No job runs until the business cache has been loaded.
            if (BusinessDataCache.Cache == null)
            {
                return false;
            }
            // LastRunTime starts at DateTime.MinValue, so the first check passes. With Ticket 20
            // and a run that ended 15 seconds ago, the check fails until 5 more seconds pass.
            if ((DateTime.Now - LastRunTime).TotalSeconds >= Ticket)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 执行任务
        /// </summary>
        public async Task Run()
        {
            if (NeedRun())
            {
                await asyncLock.WaitAsync();
                try
                {
                    await Execute();
                }
                finally
                {
                    // The time is stamped in finally, so a failing Execute also waits a full
                    // Ticket before its next try. The interval counts from the end of the run, not
                    // its start.
                    asyncLock.Release();
                    //执行完成后重置执行时间
                    LastRunTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// 任务执行方法
        /// </summary>
        public abstract Task Execute();

        /// <summary>
        /// 停止任务
        /// </summary>
        public virtual void Stop()
        {
        }
    }
}
