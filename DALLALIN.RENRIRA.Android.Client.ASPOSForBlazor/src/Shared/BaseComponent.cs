/*
 * Gives Blazor components shared helpers: timing wrappers that print elapsed milliseconds to the
 * console, and Invoke wrappers that run an async delegate, show any exception's message through
 * the injected AlertDialog, log it, then run optional catch and finally callbacks. Business
 * failures are raised as MessageException through ThrowMsgEx, so CheckOnline and CheckSysTime feed
 * into the same wrappers: a check that fails inside Invoke becomes a dialog message and a false or
 * default result. Business log entries are handed to LogBusiness without waiting.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Common;
using System.Diagnostics;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using System;
using Microsoft.Maui.Devices.Sensors;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared
{
    /// <summary>
    /// 组件基类
    /// </summary>
    public class BaseComponent : BootstrapBlazor.Components.BootstrapComponentBase
    {
        [Inject]
        protected AlertDialog AlertDialog { get; set; }

        [Inject]
        protected KeyService KeyService { get; set; } = null;

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Starts empty and nothing in this class fills it, so subclasses must populate it before
        /// relying on it.
        /// </summary>
        protected HashSet<ModuleKeyCode> CurrentRoleRightMapping = new HashSet<ModuleKeyCode>();

        /// <summary>
        /// 执行并输出耗时
        /// </summary>
        /// <param name="action"></param>
        protected void InvokeInWatch(Action action, string title = "")
        {
            // Timing starts here. If the action throws, the exception passes through and no time
            // is printed.
            long timestamp = Stopwatch.GetTimestamp();
            action.Invoke();
            // The cast truncates fractional milliseconds, so 12.7 ms prints as 12ms.
            var time = (long)Stopwatch.GetElapsedTime(timestamp).TotalMilliseconds;
            Console.WriteLine($"[{title}]总耗时：{time}ms");
        }
        /// <summary>
        /// 执行并输出耗时
        /// </summary>
        /// <param name="action"></param>
        protected async Task InvokeInWatch(Func<Task> func, string title = "")
        {
            long timestamp = Stopwatch.GetTimestamp();
            await func.Invoke();
            var time = (long)Stopwatch.GetElapsedTime(timestamp).TotalMilliseconds;
            Console.WriteLine($"[{title}]总耗时：{time}ms");
        }
        /// <summary>
        /// 执行并输出耗时
        /// </summary>
        /// <param name="action"></param>
        protected async Task<T> InvokeInWatch<T>(Func<Task<T>> func, string title = "")
        {
            long timestamp = Stopwatch.GetTimestamp();
            T result = await func.Invoke();
            var time = (long)Stopwatch.GetElapsedTime(timestamp).TotalMilliseconds;
            Console.WriteLine($"[{title}]总耗时：{time}ms");
            return result;
        }

        /// <summary>
        /// 为 loading中的任务，添加状态
        /// 适用于跳转到下一页时候的操作
        /// </summary>
        /// <param name="action"></param>
        /// <param name="catchAction"></param>
        protected async Task<bool> InvokeInLoading(Func<Task> func, Func<Task> catchFunc = null, Func<Task> finallyAction = null, string loadingMsg = "执行中，请稍后...")
        {
            // Stays false unless func completes. The lambda below sets it, and it is read after
            // Loading's task finishes.
            bool isOk = false;
            await AlertDialog.Loading(async () =>
            {
                try
                {
                    await func?.Invoke();
                    isOk = true;
                }
                catch (MessageException mex)
                {
                    // MessageException is caught before Exception, so business messages are logged
                    // as warnings while any other error is logged as an error with the exception.
                    await AlertDialog.ShowErrorMessage(mex.Message);
                    LogUtil.Warn(mex.ToString());
                    if (catchFunc is not null) await catchFunc.Invoke();
                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage(ex.Message);
                    LogUtil.Error(ex);
                    if (catchFunc is not null) await catchFunc.Invoke();
                }
                finally
                {
                    // Runs after catchFunc on failure, or straight after func on success.
                    if (finallyAction is not null) await finallyAction.Invoke();
                }
            }, loadingMsg);

            return isOk;
        }


        /// <summary>
        /// 执行含有业务捕获的异常
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        protected async Task<bool> Invoke(Func<Task> func, Func<Exception, Task> catchFunc = null, Func<Task> finallyAction = null)
        {
            // Same flow as InvokeInLoading without the loading overlay, except that catchFunc
            // receives the caught exception.
            bool isOk = false;
            try
            {
                await func?.Invoke();
                isOk = true;
            }
            catch (MessageException mex)
            {
                await AlertDialog.ShowErrorMessage(mex.Message);
                LogUtil.Warn(mex.ToString());
                if (catchFunc is not null) await catchFunc.Invoke(mex);
            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage(ex.Message);
                LogUtil.Error(ex);
                if (catchFunc is not null) await catchFunc.Invoke(ex);
            }
            finally
            {
                if (finallyAction is not null) await finallyAction.Invoke();
            }
            return isOk;
        }


        /// <summary>
        /// 执行含有业务，捕获异常的操作
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <param name="catchFunc"></param>
        /// <returns></returns>
        protected async Task<T> Invoke<T>(Func<Task<T>> func, Func<Task> catchFunc = null, Func<Task> finallyAction = null)
        {
            try
            {
                // The finally block still runs before this value reaches the caller.
                return await func?.Invoke();
            }
            catch (MessageException mex)
            {
                await AlertDialog.ShowErrorMessage(mex.Message);
                LogUtil.Warn(mex.ToString());
                if (catchFunc is not null) await catchFunc.Invoke();
            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage(ex.Message);
                LogUtil.Error(ex);
                if (catchFunc is not null) await catchFunc.Invoke();
            }
            finally
            {
                if (finallyAction is not null) await finallyAction.Invoke();
            }
            // Reached only after a caught exception, so callers get default(T), such as null or 0,
            // which cannot be told apart from a real default result.
            return default;
        }
        /// <summary>
        /// 检查是否有联网
        /// </summary>
        protected void CheckOnline()
        {
            // The clock check runs only when online, so an offline device reports the offline
            // message rather than the time error.
            if (!BusinessConsts.Online) ThrowMsgEx("未联网，无法操作");
            CheckSysTime();
        }

        /// <summary>
        /// 判断时间是否正确
        /// </summary>
        private void CheckSysTime()
        {
            if (!BusinessConsts.IsSysTimeRight) ThrowMsgEx("系统时间不正确");
        }
        #region 日志记录

        protected void WriteBizLog(LogVModel logVModel)
        {
             // The returned task is not awaited, so this method returns without waiting for the
             // write.
             LogBusiness.Instance.WriteAsync(logVModel); //异步记录
        }

        /// <summary>
        /// Optional fields default to empty strings and an amount of 0.
        /// </summary>
        protected void WriteBizLog(LogAction action, ModuleKeyCode module, string logInfo, string authNo = "", string tradeNo = "", decimal amount = 0, string productNo = "", string specId = "", string productName = "", string specName = "")
        {
            WriteBizLog(new LogVModel()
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
            });
        }


        #endregion


        /// <summary>
        /// Business-rule failures in this class go through here, producing the MessageException
        /// that the Invoke wrappers log as a warning.
        /// </summary>
        protected void ThrowMsgEx(string msg)
        {
            throw MessageException.GetException(msg);
        }

        /// <summary>
        /// ThrowMsgExIF(count == 0, msg) throws only when count is 0; otherwise it returns with no
        /// effect.
        /// </summary>
        protected void ThrowMsgExIF(bool isThrow, string msg)
        {
            if (isThrow)
                ThrowMsgEx(msg);
        }

    }
}
