/*
 * Shared base for the POS Blazor components. It runs async work behind one error policy: a
 * MessageException is shown to the user and logged as a warning, and any other exception is shown
 * and logged as an error, optionally under a loading overlay. It checks operator permissions and
 * falls back to an authorization dialog, caching modules already granted. It registers shortcut
 * keys through KeyService, writes business logs and provides guard helpers whose MessageException
 * is then caught by the Invoke wrappers.
 */
using System.Linq.Expressions;
using Android.Views;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared
{
    public class BaseComponent : BootstrapComponentBase
    {
        [Inject] protected AlertDialog AlertDialog { get; set; }
        [Inject] protected KeyService KeyService { get; set; }

        /// <summary>
        /// Module codes already authorized for this component instance. CheckAuthzUseRightMapping
        /// adds a code only after a successful check, so later checks for that module skip
        /// CheckAuthz.
        /// </summary>
        protected HashSet<ModuleKeyCode> CurrentRoleRightMapping = new HashSet<ModuleKeyCode>();

        /// <summary>
        /// Times a synchronous action and prints the title and elapsed value to the console. If the
        /// action throws, the exception propagates and nothing is printed.
        /// </summary>
        protected void InvokeInWatch(Action action, string title = "")
        {
            var now = System.Diagnostics.Stopwatch.GetTimestamp();
            action();
            var ms = System.Diagnostics.Stopwatch.GetElapsedTime(now).Milliseconds;
            System.Console.WriteLine($"[{title}]总耗时：{ms}ms");
        }

        /// <summary>
        /// Async variant: the timestamp is read after the awaited task completes, so the measured
        /// span covers the whole asynchronous work.
        /// </summary>
        protected async Task InvokeInWatch(Func<Task> func, string title = "")
        {
            var now = System.Diagnostics.Stopwatch.GetTimestamp();
            await func();
            var ms = System.Diagnostics.Stopwatch.GetElapsedTime(now).Milliseconds;
            System.Console.WriteLine($"[{title}]总耗时：{ms}ms");
        }
        /// <summary>
        /// 带Loading和异常处理的方式调用异步方法
        /// </summary>
        /// <param name="func"></param>
        /// <param name="catchFunc">异常后执行</param>
        /// <param name="finallyAction">最后必须执行</param>
        /// <param name="loadingMsg"></param>
        /// <returns></returns>
        protected async Task InvokeInLoading(Func<Task> func, Func<Task>? catchFunc = null, Func<Task> finallyAction = null, string loadingMsg = "执行中，请稍后...")
        {
            // All handling happens inside the delegate given to Loading, so failures are reported
            // there and the returned Task completes normally after a handled exception.
            await AlertDialog.Loading(async () =>
            {
                try
                {
                    await func?.Invoke();
                }
                catch (MessageException mex)
                {
                    await AlertDialog.ShowErrorMessage(mex.Message);
                    LogUtil.Warn(mex.ToString());
                    // The error message is awaited before catchFunc runs. If catchFunc itself
                    // throws, that exception escapes, but finallyAction still runs.
                    if (catchFunc != null)
                        await catchFunc();
                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage(ex.Message);
                    LogUtil.Error(ex);
                    if (catchFunc != null)
                        await catchFunc();
                }
                finally
                {
                    // Runs after success or after a handled failure, for example to reset UI
                    // state.
                    if (finallyAction != null)
                        await finallyAction();
                }
            }, loadingMsg);
        }
        /// <summary>
        /// Same error policy as InvokeInLoading but without the loading overlay.
        /// </summary>
        protected async Task Invoke(Func<Task> func, Func<Task>? catchFunc = null, Func<Task> finallyAction = null)
        {
            try
            {
                await func?.Invoke();
            }
            catch (MessageException mex)
            {
                await AlertDialog.ShowErrorMessage(mex.Message);
                LogUtil.Warn(mex.ToString());
                if (catchFunc != null)
                    await catchFunc();
            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage(ex.Message);
                LogUtil.Error(ex);
                if (catchFunc != null)
                    await catchFunc();
            }
            finally
            {
                if (finallyAction != null)
                    await finallyAction();
            }
        }
        /// <summary>
        /// Returns the result of func. After a handled exception, or when func is null, it returns
        /// default(T), so callers that must tell failure apart from a default result should use
        /// catchFunc.
        /// </summary>
        protected async Task<T> Invoke<T>(Func<Task<T>> func, Func<Task> catchFunc = null, Func<Task> finallyAction = null)
        {
            try
            {
                if (func != null)
                    return await func.Invoke();
            }
            catch (MessageException mex)
            {
                await AlertDialog.ShowErrorMessage(mex.Message);
                LogUtil.Warn(mex.ToString());
                if (catchFunc != null)
                    await catchFunc();
            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage(ex.Message);
                LogUtil.Error(ex);
                if (catchFunc != null)
                    await catchFunc();
            }
            finally
            {
                if (finallyAction != null)
                    await finallyAction();
            }
            return default;
        }
        /// <summary>
        /// Returns at once for a cached module. Otherwise it checks the module's default
        /// permission. On success, either by the operator's own rights or by dialog authorization,
        /// the module is cached and the component re-rendered. A cancelled dialog caches nothing,
        /// so the next call asks again.
        /// </summary>
        protected async Task CheckAuthzUseRightMapping(ModuleKeyCode moduleKeyCode)
        {
            if (CurrentRoleRightMapping.Contains(moduleKeyCode)) return;
            await CheckAuthz(moduleKeyCode, b =>
            {
                CurrentRoleRightMapping.Add(moduleKeyCode);
                this.StateHasChanged();
                return Task.CompletedTask;
            });
        }
        /// <summary>
        /// Unlike the other overloads, these callbacks are passed to KeyService as given, without
        /// wrapping in InvokeAsync.
        /// </summary>
        protected void AddShortcutKey(Dictionary<string, Func<Task>> shortcutKeys)
        {
            KeyService.RegisterShortcutKey(shortcutKeys);
        }
        /// <summary>
        /// The enum name becomes the key string, so it shares the key space with the string
        /// overload. InvokeAsync runs the callback through this component's dispatcher.
        /// </summary>
        protected void AddShortcutKey(Keycode keycode, Func<Task> func)
        {
            KeyService.RegisterShortcutKey(keycode.ToString(), async () => await InvokeAsync(func));
        }
        protected void AddShortcutKey(string key, Func<Task> func)
        {
            KeyService.RegisterShortcutKey(key, async () => await InvokeAsync(func));
        }
        protected void AddEnterKey(Func<Task> callback)
        {
            KeyService.RegisterEnterKey(async () => await InvokeAsync(callback));
        }
        /// <summary>
        /// Throws a MessageException when BusinessConsts.Online is false. Inside an Invoke wrapper
        /// this surfaces as an error dialog.
        /// </summary>
        protected void CheckOnline()
        {
            if (!BusinessConsts.Online)
            {
                ThrowMsgEx("未联网，无法操作");
            }
        }
        /// <summary>
        /// Throws a MessageException when the cashier menu mode is the training mode.
        /// </summary>
        protected void CheckTrainingMode()
        {
            if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
            {
                ThrowMsgEx("练习模式下不能执行当前操作");
            }
        }
        /// <summary>
        /// 校验当前操作员是否有指定权限
        /// </summary>
        /// <param name="callback">授权成功后的回调函数</param>
        /// <returns></returns>
        protected async Task CheckAuthz(ModuleKeyCode keyCode, Func<AuthVModel, Task> callback)
        {
            // Looks up the permission code mapped to the module, then delegates with
            // decimal.MaxValue for both expected limits.
            var permissionCode = PermissionUtils.GetModulePermission(keyCode);
            await CheckAuthz(keyCode, permissionCode, decimal.MaxValue, decimal.MaxValue, callback);
        }
        /// <summary>
        /// 校验当前操作员是否有指定权限
        /// </summary>
        /// <param name="permissionCode">权限，支持：折扣率，还可以指定折扣率，免单</param>
        /// <param name="callback">授权成功后的回调函数</param>
        /// <returns></returns>
        protected async Task CheckAuthz(ModuleKeyCode keyCode, string permissionCode, Func<AuthVModel, Task> callback)
        {
            // Passes decimal.MaxValue for both limits, the same values the module-only overload
            // uses.
            await CheckAuthz(keyCode, permissionCode, decimal.MaxValue, decimal.MaxValue, callback);
        }
        /// <summary>
        /// 校验当前操作员是否有指定权限，返回执行结果（确定：true，其他：false）
        /// </summary>
        /// <param name="permissionCode">权限，支持：折扣率，还可以指定折扣率，免单</param>
        /// <param name="expectDiscountRate">预期折扣率（要输入的折扣率比该值小的时候才会校验）</param>
        /// <param name="expectFreeAmount">预期免单金额（要输入的免单金额比该值大的时候才会校验）</param>
        /// <param name="callback">授权成功后的回调函数</param>
        /// <returns></returns>
        protected async Task<bool> CheckAuthz(ModuleKeyCode keyCode, string permissionCode, decimal expectDiscountRate, decimal expectFreeAmount, Func<AuthVModel, Task> callback)
        {
            // The auth model starts from the current operator's own discount rate, free amount and
            // permissions, and CheckPermission judges the request against it.
            Worker? currentWorker = BusinessConsts.Worker;
            var authInfo = new AuthVModel()
            {
                DiscountRate = currentWorker.MaxDiscountRate,
                FreeAmount = currentWorker.MaxFreeAmount,
                Permission = currentWorker.Permission,
                Worker = currentWorker
            };
            // On success the callback receives the current operator's auth info.
            if (WorkerBusiness.Instance.CheckPermission(permissionCode, authInfo, expectDiscountRate, expectFreeAmount, out var noPermissionTips))
            {
                //1、有权限
                if (callback != null)
                    await callback(authInfo);
                return true;
            }

            //2、没有权限
            authInfo = await AlertDialog.ShowAuthDialog(keyCode, permissionCode, expectDiscountRate, expectFreeAmount);
            // A non-null result from the dialog carries the authorizing operator's info, and the
            // callback gets that instead of the current operator's. Null, as on cancel, returns
            // false without calling the callback.
            if (authInfo != null)
            {
                //3、抛出异常（WorkerBusiness.Instance.CheckPermission）的操作员被修改了，相应的业务通过回调函数进行处理
                if (callback != null)
                    await callback(authInfo);
                return true;
            }
            return false;
        }
        #region WriteLog
        /// <summary>
        /// Hands the model to LogBusiness.Instance.WriteAsync without awaiting anything, so this
        /// method returns synchronously.
        /// </summary>
        protected void WriteBizLog(LogVModel logVModel)
        {
            LogBusiness.Instance.WriteAsync(logVModel);
        }
        /// <summary>
        /// Convenience overload. Unset optional fields become empty strings and an amount of 0.
        /// </summary>
        protected void WriteBizLog(LogAction action, ModuleKeyCode module, string logInfo, string authNo = "", string tradeNo = "", decimal amount = 0m, string productNo = "", string specId = "", string productName = "", string specName = "")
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

        #region ThrowMsgEx

        /// <summary>
        /// Throws the exception built by MessageException.GetException. The Invoke wrappers catch
        /// this type and show its message.
        /// </summary>
        protected void ThrowMsgEx(string msg)
        {
            throw MessageException.GetException(msg);
        }
        /// <summary>
        /// Throws only when isThrow is true, e.g. ThrowMsgExIF(qty &lt;= 0, msg) for a quantity of
        /// 0.
        /// </summary>
        protected void ThrowMsgExIF(bool isThrow, string msg)
        {
            if (isThrow)
            {
                ThrowMsgEx(msg);
            }
        }
        #endregion
    }
}
