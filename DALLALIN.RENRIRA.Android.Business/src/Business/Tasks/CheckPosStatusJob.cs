/*
 * Asks the server for this POS machine's status, using the logged-in store id and POS number, and
 * stores the answer in BusinessConsts.PosStatus; JobManager registers it every 1800 seconds.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace DALLALIN.RENRIRA.Android.Business.Tasks
{
    /// <summary>
    /// POS机状态查询
    /// </summary>
    public class CheckPosStatusJob : BaseJob
    {
        public override async Task Execute()
        {
            Console.WriteLine($"[{Thread.CurrentThread.ManagedThreadId}-{nameof(CheckPosStatusJob)}]{DateTime.Now.ToDateTimeString()}");
            try
            {
                Authc authc = BusinessDataCache.Cache.Authc;
                // Without Authc nothing is queried and PosStatus keeps its last value.
                if (authc != null)
                {
                    BusinessConsts.PosStatus = await new CommonApi().CheckPosStatus(new { storeId = authc.StoreId, posNo = authc.PosNo });
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the job loop goes on and PosStatus stays
                // unchanged.
                LogUtil.Error(e, "检测POS状态");
                Console.WriteLine($"[{Thread.CurrentThread.ManagedThreadId}-{nameof(CheckPosStatusJob)}]{e}");
            }
        }
    }
}
