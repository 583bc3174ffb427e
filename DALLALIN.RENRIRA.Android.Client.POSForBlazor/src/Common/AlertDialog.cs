/*
 * Shows toast messages plus confirmation, authorisation and loading dialogs, using a pool of
 * dialog hosts that pages register. Messages go straight to the MessageService. Every dialog goes
 * through ShowDialog, which takes a host from the queue and renders the requested component into
 * it with the caller's parameters plus a TaskCompletionSource, then awaits that source for the
 * result. The host goes back into the queue when the call ends, so each dialog open at the same
 * time needs its own registered host. ShowLoading and ClosingLoading only forward to delegates
 * that a page registers, and do nothing until one is registered.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System.Collections.Concurrent;
using Button = BootstrapBlazor.Components.Button;
using Color = BootstrapBlazor.Components.Color;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;

public class AlertDialog
{
    private readonly MessageService _messageService;
    private Func<string, Task> _showLoadingDialog;
    private Func<Task> _closeLoadingDialog;
    /// <summary>
    /// Hosts free for use. A host is out of the queue while its dialog is showing, so an empty
    /// queue means every registered host is busy or none has been registered.
    /// </summary>
    private ConcurrentQueue<DialogComp> _queueDialog = new ConcurrentQueue<DialogComp>();

    public AlertDialog(MessageService messageService)
    {
        _messageService = messageService;
    }

    /// <summary>
    /// Makes a host available to ShowDialog. Hosts are handed out first in, first out, and a
    /// returned host goes to the back.
    /// </summary>
    public void RegisterDialog(DialogComp dialogComp)
    {
        _queueDialog.Enqueue(dialogComp);
    }

    public void UnRegisterDialog(DialogComp dialogComp)
    {
        // Only this host leaves the pool; the hosts of another page (a reloaded browser page) stay.
        _queueDialog = new ConcurrentQueue<DialogComp>(_queueDialog.Where(d => d != dialogComp));
    }

    /// <summary>
    /// Only one show delegate is kept; a later registration replaces the earlier one.
    /// </summary>
    public void RegisterShowLoading(Func<string, Task> func)
    {
        _showLoadingDialog = func;
    }

    /// <summary>
    /// Only one close delegate is kept; a later registration replaces the earlier one.
    /// </summary>
    public void RegisterCloseLoading(Func<Task> func)
    {
        _closeLoadingDialog = func;
    }

    public Task ShowErrorMessage(string msg)
    {
        return _messageService.Show(new MessageOption()
        {
            Content = msg,
            Icon = "fa-solid fa-circle-info",
            Color = BootstrapBlazor.Components.Color.Danger
        });
    }

    /// <summary>
    /// Logs the full exception, then shows only its Message text in the same danger style as the
    /// string overload.
    /// </summary>
    public Task ShowErrorMessage(Exception ex)
    {
        LogUtil.Error(ex);
        return _messageService.Show(new MessageOption()
        {
            Content = ex.Message,
            Icon = "fa-solid fa-circle-info",
            Color = BootstrapBlazor.Components.Color.Danger
        });
    }

    /// <summary>
    /// 提示消息
    /// </summary>
    public Task ShowMessage(string msg) => ShowInfoMessage(msg);

    /// <summary>
    /// Same toast as the error variants but in the primary colour.
    /// </summary>
    public Task ShowInfoMessage(string msg)
    {
        return _messageService.Show(new MessageOption()
        {
            Content = msg,
            Icon = "fa-solid fa-circle-info",
            Color = BootstrapBlazor.Components.Color.Primary
        });
    }


    /// <summary>
    /// The component gets the text as Message. The other overload passes a MessageFragment instead
    /// and has the same title, button and size defaults.
    /// </summary>
    public async Task<DialogResult> ShowConfirm(string msg, string title = "操作提示", bool showCancel = true, bool showConfirm = true, Size size = Size.Small, string confirmText = "确认", string cancelText = "取消")
    {
        DialogCompOption option = new DialogCompOption()
        {
            Title = title,
            Size = size,
            ComponentParamters = new Dictionary<string, object>
            {
                ["Message"] = msg,
                ["ShowCancel"] = showCancel,
                ["ConfirmText"] = confirmText,
                ["CancelText"] = cancelText,
                ["ShowConfirm"] = showConfirm
            }
        };
        return await ShowDialog<ConfirmDialogComp, DialogResult>(option);
    }

    public async Task<DialogResult> ShowConfirm(RenderFragment messageFragment, string title = "操作提示", bool showCancel = true, bool showConfirm = true, Size size = Size.Small, string confirmText = "确认", string cancelText = "取消")
    {
        DialogCompOption option = new DialogCompOption()
        {
            Title = title,
            Size = size,
            ComponentParamters = new Dictionary<string, object>
            {
                ["MessageFragment"] = messageFragment,
                ["ShowCancel"] = showCancel,
                ["ConfirmText"] = confirmText,
                ["CancelText"] = cancelText,
                ["ShowConfirm"] = showConfirm
            }
        };
        return await ShowDialog<ConfirmDialogComp, DialogResult>(option);
    }

    /// <summary>
    /// Does nothing until a page has registered a show delegate.
    /// </summary>
    public async Task ShowLoading(string msg)
    {
        if (_showLoadingDialog != null)
        {
            await this._showLoadingDialog.Invoke(msg);
        }
    }

    /// <summary>
    /// Does nothing until a page has registered a close delegate.
    /// </summary>
    public async Task ClosingLoading()
    {
        if (_closeLoadingDialog != null)
        {
            await this._closeLoadingDialog.Invoke();
        }
    }

    /// <summary>
    /// Opens AuthDialogComp at medium size with the key code in the title, and passes the expected
    /// discount rate and free amount through as parameters. The result is whatever AuthVModel the
    /// component completes its ReturnTask with.
    /// </summary>
    public async Task<AuthVModel> ShowAuthDialog(ModuleKeyCode keyCode, string permissionCode, decimal expectDiscountRate, decimal expectFreeAmount)
    {
        DialogCompOption option = new DialogCompOption()
        {
            Title = $"授权[{keyCode}]",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object>
            {
                ["KeyCode"] = keyCode,
                ["PermissionCode"] = permissionCode,
                ["ExpectDiscountRate"] = expectDiscountRate,
                ["ExpectFreeAmount"] = expectFreeAmount
            }
        };
        return await ShowDialog<AuthDialogComp, AuthVModel>(option);
    }

    /// <summary>
    /// Shows a headerless loading dialog and runs func only once the dialog has rendered. The
    /// finally block closes the dialog with DialogResult.No, so the awaited task ends when func
    /// ends. An exception from func is logged and shown as an error toast instead of reaching the
    /// caller. A null func just opens and closes the dialog.
    /// </summary>
    public async Task Loading(Func<Task> func, string message = "加载中...")
    {
        DialogCompOption option = new DialogCompOption()
        {
            ShowHeader = false,
            Size = Size.ExtraSmall,
            ComponentParamters = new Dictionary<string, object>
            {
                ["Message"] = message                
            }
        };

        await ShowDialog<LoadingComp, DialogResult>(option, async (self) =>
        {
            try
            {
                if (func != null)
                {
                    await func();
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessage(ex);
            }
            finally
            {
                if (self != null)
                {
                    await self.Close(DialogResult.No);
                }
            }
        });
    }

    /// <summary>
    /// Counts the dialogs currently open through ShowDialog and is used as their z-index. The first
    /// dialog gets 1 and a dialog opened from inside it gets 2; the count drops as each one closes.
    /// </summary>
    private int _dialogIndex = 0;

    public async Task<Result> ShowDialog<Dialog, Result>(DialogCompOption option) where Dialog : BaseDialog<Result>
    {
        return await ShowDialog<Dialog, Result>(option, null);
    }

    /// <summary>
    /// Takes a free host, or throws a message exception when the pool is empty, then renders Dialog
    /// into it. The result comes from the ReturnTask parameter: the await at the end does not
    /// return until something completes that source.
    /// </summary>
    public async Task<Result> ShowDialog<Dialog, Result>(DialogCompOption option, Func<Dialog, Task> funAfterShow) where Dialog : BaseDialog<Result>
    {

        _queueDialog.TryDequeue(out DialogComp dialog);
        if (dialog == null)
        {
            throw MessageException.GetException("对话框已用完");
        }

        try
        {
            this._dialogIndex++;
            var returnTask = new TaskCompletionSource<Result>();
            Dialog dialogComp = default(Dialog);
            // A missing parameter dictionary is replaced so that ReturnTask can always be added. A
            // ReturnTask key the caller put in is overwritten.
            option.ComponentParamters = option.ComponentParamters ?? new Dictionary<string, object>();
            option.ComponentParamters["ReturnTask"] = returnTask;
            option.ZIndex = _dialogIndex;

            // Completed by the component reference capture below, so funAfterShow receives the
            // live component instance rather than the default null.
            var returnTaskAfterRender = new TaskCompletionSource<bool>();

            // A caller-supplied BodyTemplate is used as it is. Otherwise the template opens Dialog
            // and sets every dictionary entry, ReturnTask included, as a component parameter.
            if (option.BodyTemplate == null)
            {
                option.BodyTemplate = (builder) =>
                {
                    int index = 0;
                    builder.OpenComponent(index++, typeof(Dialog));
                    if (option.ComponentParamters != null)
                    {
                        foreach (var item in option.ComponentParamters)
                        {
                            builder.AddAttribute(index++, item.Key, item.Value);
                        }
                    }
                    builder.AddComponentReferenceCapture(index++, (com) =>
                    {
                        dialogComp = (Dialog)com;
                        returnTaskAfterRender.TrySetResult(true);
                    });
                    builder.CloseComponent();
                };
            }

            // The close button calls Close with no argument. A click before the component
            // reference has been captured does nothing.
            if (option.ShowHeader && option.ShowHeaderCloseButton)
            {
                option.HeaderToolbarTemplate = builder =>
                {
                    var index = 0;
                    builder.OpenComponent(index++, typeof(Button));
                    builder.AddAttribute(index++, nameof(Color), Color.None);
                    builder.AddAttribute(index++, "class", "btn-close");
                    builder.AddAttribute(index++, "aria-label", "Close");
                    builder.AddAttribute(index++, nameof(Button.OnClick), EventCallback.Factory.Create<MouseEventArgs>(option, async (e) =>
                    {
                        if (dialogComp != null)
                        {
                            await dialogComp.Close();
                        }
                    }));
                    builder.CloseComponent();
                };
            }

            await dialog.Show(option);
            // The callback runs only after the component has been captured and the option's
            // ShowTask has completed with true.
            if (funAfterShow != null)
            {
                if (await returnTaskAfterRender.Task)
                {
                    if (await option.ShowTask.Task)
                    {
                        await funAfterShow(dialogComp);
                    }
                }
            }

            return await returnTask.Task;
        }
        finally
        {
            // The host goes back into the pool (unless its page has gone meanwhile) and the z-order
            // counter drops even when the dialog throws.
            if (!dialog.IsDisposed)
            {
                _queueDialog.Enqueue(dialog);
            }
            this._dialogIndex--;
        }
    }
}
