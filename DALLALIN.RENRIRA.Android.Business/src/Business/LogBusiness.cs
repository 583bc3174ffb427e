/*
 * Turns POS operation events into stored log records. Callers use the shared instance and call
 * Write with separate fields. Write wraps them in a view model and saves it on a background task.
 * The model-based Write fills in tenant, store, terminal and worker data from the login cache
 * before inserting.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Business;
public class LogBusiness : BaseBusiness
{
    private static object _lock = new();
    private static LogBusiness _instance = null;
    /// <summary>
    /// Double-checked locking creates at most one instance, even when first accessed from several
    /// threads at once.
    /// </summary>
    public static LogBusiness Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new LogBusiness();
                    }
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns at once. The record is written on a thread-pool task, so callers never wait on the
    /// insert.
    /// </summary>
    public void Write(LogAction action, ModuleKeyCode module, string logInfo, string authNo = "", string tradeNo = "", decimal amount = 0, string productNo = "", string specId = "", string productName = "", string specName = "")
    {
        var logVModel = new LogVModel
        {
            Action = action,
            Amount = amount,
            ProductNo = productNo,
            SpecId = specId,
            SpecName = specName,
            AuthNo = authNo,
            LogInfo = logInfo,
            Module = module,
            ProductName = productName,
            TradeNo = tradeNo
        };
        //异步写入
        WriteAsync(logVModel);
    }
    /// <summary>
    /// Writes nothing when the cashier menu is in single-item mode or when no login data is cached.
    /// </summary>
    public void Write(LogVModel logVModel)
    {
        //单商品不记录日志
        if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.SingleItem)
            return;

        var authc = BusinessDataCache.Cache.Authc;
        if (authc == null)
            return;
        var worker = BusinessConsts.Worker;
        var log = new Log();
        log.Id = SnowFlakeUtil.GetIdStr();
        log.TenantId = authc.TenantId;
        log.StoreId = authc.StoreId;
        log.StoreNo = authc.StoreNo;
        log.StoreName = authc.StoreName;
        log.PosNo = authc.PosNo;
        log.WorkerNo = worker?.No ?? string.Empty;
        log.WorkerName = worker?.Name;
        // An empty or null AuthNo falls back to the current worker's number. With no worker, that
        // number is the empty string.
        log.AuthNo = (logVModel.AuthNo ?? "").IsNullOrEmpty() ? log.WorkerNo : logVModel.AuthNo;
        log.Action = logVModel.Action.ToString();
        log.Module = logVModel.Module.ToString();
        log.Memo = logVModel.LogInfo;
        log.TradeNo = logVModel.TradeNo;
        log.ProductNo = logVModel.ProductNo;
        log.SpecId = logVModel.SpecId;
        log.Amount = logVModel.Amount;
        log.ProductName = logVModel.ProductName;
        log.SpecName = logVModel.SpecName;
        log.UploadStatus = -1;
        Insert(log);
    }
    public void WriteAsync(LogVModel logVModel)
    {
        // The task is never awaited, so an exception is caught here and logged instead of being
        // lost.
        Task.Run(() =>
        {
            try
            {
                Write(logVModel);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "记录pos日志异常");
            }
        });
    }
}
