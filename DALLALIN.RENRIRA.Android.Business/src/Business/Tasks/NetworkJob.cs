/*
 * Each run asks CommonApi whether the server is reachable and stores the answer in
 * BusinessConsts.Online, which the upload jobs check before sending.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Tasks
{
    /// <summary>
    /// 网络监测任务
    /// </summary>
    public class NetworkJob : BaseJob
    {
        public override async Task Execute()
        {
            Console.WriteLine($"[{Thread.CurrentThread.ManagedThreadId}-{nameof(NetworkJob)}]{DateTime.Now.ToDateTimeString()}");
            try
            {
                BusinessConsts.Online =await new CommonApi().IsAvailable();
            }
            catch (Exception e)
            {
                // On an exception, Online keeps its previous value.
                LogUtil.Error(e, "检测网络状况任务异常");
            }
        }
    }
}
