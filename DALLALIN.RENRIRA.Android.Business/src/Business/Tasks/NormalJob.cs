/*
 * Reloads the cached special prices of products on each run, using a static flag so that two
 * refreshes never overlap.
 */
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Tasks
{

    /// <summary>
    /// 常规定时任务，目前有商品特价信息的更新
    /// </summary>
    public class NormalJob : BaseJob
    {

        public override async Task Execute()
        {
            try
            {
                await UpdateProductSpecialPrice();
            }catch (Exception e)
            {
                LogUtil.Error(e, "normal定时任务异常");
            }
        }

        private static object _lock = new object();
        private static bool updateProductSpecialPriceRunning = false;
        public async Task UpdateProductSpecialPrice()
        {
            // The flag is checked once without the lock and again under _lock, so only one caller
            // sets it. A late caller returns at once instead of waiting.
            if (updateProductSpecialPriceRunning)
            {
                return;
            }
            lock (_lock)
            {
                if (updateProductSpecialPriceRunning)
                {
                    return;
                }
                updateProductSpecialPriceRunning = true;
            }
            var sw = Stopwatch.StartNew();
            try
            {
                //1. 加载商品特价信息
                DALLALIN.RENRIRA.Android.Business.ProductBusiness.UpdateCacheProductSpecialPrice();
                LogUtil.Info("特价商品缓存更新完成...");
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "定时更新商品库特价异常");
            }
            finally
            {
                // The flag is cleared in finally, so a failed refresh does not block later ones.
                updateProductSpecialPriceRunning = false;
                LogUtil.Info($"定时更新商品特价信息耗时：{sw.ElapsedMilliseconds}");
                sw.Stop();
            }
            // The refresh itself runs synchronously; this await only lets the method complete as a
            // Task.
            await Task.CompletedTask;
        }
    }
}
