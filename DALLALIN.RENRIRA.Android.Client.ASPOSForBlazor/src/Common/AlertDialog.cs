/*
 * Shows toast messages through the BootstrapBlazor MessageService and shows modal dialogs through
 * a pool of registered DialogComp hosts, returning each dialog's result as an awaitable task.
 * Hosts join the pool through RegisterDialog. Each ShowDialog call takes one host and builds a
 * body that renders the requested component with the option's parameters plus a
 * TaskCompletionSource under "ReturnTask". It then shows the dialog, awaits that source and puts
 * the host back in a finally block. ShowConfirm and Loading fill in option sets on top of
 * ShowDialog, and Loading runs a caller's delegate once the dialog has rendered.
 */
using System.Collections.Concurrent;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Common;

public class AlertDialog
{
    /// <summary>
    /// Toast service used by the ShowErrorMessage and ShowInfoMessage overloads; dialogs do not use
    /// it.
    /// </summary>
    private readonly MessageService _messageService;

    /// <summary>
    /// Idle hosts waiting for a dialog; a host is out of the queue while it displays one, so the
    /// number of dialogs open at once can't exceed the number registered.
    /// </summary>
    private ConcurrentQueue<DialogComp> _queueDialog = new();

    /// <summary>
    /// Number of dialogs currently open, used as the z-index so a dialog opened over another sorts
    /// above it, e.g. first dialog 1, a nested one 2.
    /// </summary>
    private int _dialogIndex;

    public AlertDialog(MessageService messageService)
    {

        _messageService = messageService;
    }

    /// <summary>
    /// Hosts are handed out in the order they were registered, as the pool is a FIFO queue.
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

    public Task ShowErrorMessage(string msg)
    {
        return _messageService.Show(new()
        {
            Content = msg,
            Icon = "fa-solid fa-circle-info",
            Color = Color.Danger
        });
    }

    /// <summary>
    /// The full exception goes to the log, while the toast shows only its Message.
    /// </summary>
    public Task ShowErrorMessage(Exception ex)
    {
        LogUtil.Error(ex);
        return _messageService.Show(new()
        {
            Content = ex.Message,
            Icon = "fa-solid fa-circle-info",
            Color = Color.Danger
        });
    }

    public Task ShowInfoMessage(string msg)
    {
        return _messageService.Show(new()
        {
            Content = msg,
            Icon = "fa-solid fa-circle-info",
            Color = Color.Primary
        });
    }

    public async Task<DialogResult> ShowConfirm(string msg, string title = "操作提示",
        bool showCancel = true, bool showConfirm = true, BootstrapBlazor.Components.Size size = BootstrapBlazor.Components.Size.Small,
        string confirmText = "确认", string cancelText = "取消")
    {
        // Each key becomes a component attribute by name in ShowDialog's body template.
        var option = new DialogCompOption()
        {
            Title = title,
            Size = size,
            ComponentParamters = new()
            {
                ["Message"] = msg,
                ["ShowCancel"] = showCancel,
                ["ConfirmText"] = confirmText,
                ["CancelText"] = cancelText,
                ["ShowConfirm"] = showConfirm,
            }
        };

        // Goes through the one-argument overload, which forces the custom class, hides the host
        // header and copies Title into the parameters.
        return await ShowDialog<ConfirmDialogComp, DialogResult>(option);
    }

    /// <summary>
    /// Same as the string overload, but the body is a RenderFragment passed as "MessageFragment".
    /// </summary>
    public async Task<DialogResult> ShowConfirm(RenderFragment messageFragment, string title = "操作提示",
        bool showCancel = true, bool showConfirm = true, BootstrapBlazor.Components.Size size = BootstrapBlazor.Components.Size.Small,
        string confirmText = "确认", string cancelText = "取消")
    {
        var option = new DialogCompOption()
        {
            Title = title,
            Size = size,
            ComponentParamters = new()
            {
                ["MessageFragment"] = messageFragment,
                ["ShowCancel"] = showCancel,
                ["ConfirmText"] = confirmText,
                ["CancelText"] = cancelText,
                ["ShowConfirm"] = showConfirm,
            }
        };

        return await ShowDialog<ConfirmDialogComp, DialogResult>(option);
    }
    public async Task Loading(Func<Task?> func, string message = "加载中...")
    {
        // Calls the two-argument overload directly, so the "m-loading" class and Large size are
        // not overwritten.
        var option = new DialogCompOption()
        {
            ShowHeader = false,
            Size = BootstrapBlazor.Components.Size.Large,
            Class = "m-loading",
            ComponentParamters = new()
            {
                ["Message"] = message
            }
        };

        // The callback runs only after the dialog has rendered; exceptions from func become an
        // error toast instead of propagating, and the finally closes the loading dialog whether
        // func succeeded, threw or was null.
        await ShowDialog<LoadingComp, DialogResult>(option, async self =>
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
                        await self.Close(DialogResult.Close);
                    }
                }
            });
    }

    /// <summary>
    /// 显示对话框
    /// </summary>
    public async Task<Result> ShowDialog<Dialog, Result>(DialogCompOption option) where Dialog : BaseDialog<Result>
    {
        // Any class or header setting from the caller is overridden; the component receives Title
        // as a parameter and draws the title itself.
        option.Class = "m-dialog-custom";
        option.ShowHeader = false;
        option.ComponentParamters = option.ComponentParamters ?? new();
        option.ComponentParamters["Title"] = option.Title;
        return await ShowDialog<Dialog, Result>(option, null);
    }

    /// <summary>
    /// 显示对话框
    /// </summary>
    /// <param name="funAfterShow">对话框显示完之后的回调方法</param>
    /// <exception cref="MessageException"></exception>
    public async Task<Result> ShowDialog<Dialog, Result>(DialogCompOption option, Func<Dialog, Task>? funAfterShow) where Dialog : BaseDialog<Result>
    {
        //尝试获取空对话框对象
        _queueDialog.TryDequeue(out var dialog);
        // Thrown when every registered host is busy or none were registered.
        if (dialog == null)
        {
            throw MessageException.GetException("对话框已用完");
        }

        try
        {
            _dialogIndex++;

            //创建返回的异步任务
            var returnTask = new TaskCompletionSource<Result>();

            //弹出窗对象
            Dialog dialogComp = default(Dialog);

            option.ComponentParamters = option.ComponentParamters ?? new();
            // The await at the end of this method returns whatever result the dialog component
            // sets on this source.
            option.ComponentParamters["ReturnTask"] = returnTask;

            option.ZIndex = _dialogIndex;

            // Completed by the reference capture in the generated body, which tells funAfterShow
            // that dialogComp is assigned.
            var returnTaskAfterRender = new TaskCompletionSource<bool>();
            // A caller-supplied BodyTemplate is kept as is; only when none is given is the
            // requested component rendered here.
            if (option.BodyTemplate == null)
            {
                option.BodyTemplate = builder =>
                {
                    // Sequence numbers rise by one per render call within this fragment.
                    var index = 0;
                    builder.OpenComponent(index++, typeof(Dialog));
                    if (option.ComponentParamters != null)
                    {
                        foreach (var parameter in option.ComponentParamters)
                        {
                            builder.AddAttribute(index++, parameter.Key, parameter.Value);
                        }
                    }
                    builder.AddComponentReferenceCapture(index++, c => 
                    {
                        dialogComp = (Dialog)c;
                        returnTaskAfterRender.TrySetResult(true);
                    }); 
                    builder.CloseComponent();
                };
            }
            // The one-argument overload sets ShowHeader to false, so this close button appears
            // only for callers of the two-argument form.
            if (option.ShowHeader == true && option.ShowHeaderCloseButton == true)
            {
                option.HeaderToolbarTemplate = builder =>
                {
                    var index = 0;
                    builder.OpenComponent(index++, typeof(BootstrapBlazor.Components.Button));
                    builder.AddAttribute(index++, "Color", BootstrapBlazor.Components.Color.None);
                    builder.AddAttribute(index++, "class", "btn-close");
                    builder.AddAttribute(index++, "aria-label", "Close");
                    builder.AddAttribute(index++, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(option, async e => 
                    {
                        // dialogComp stays null until the reference capture runs, so an early
                        // click does nothing.
                        if (dialogComp != null)
                        {
                            await dialogComp.Close();
                        }
                    }));
                    builder.CloseComponent();
                };
            }

            await dialog.Show(option);
            // funAfterShow runs only after the component reference is captured and option.ShowTask
            // yields true.
            if (funAfterShow != null)
            {
                //等待所有参数注入
                if (await returnTaskAfterRender.Task)
                {
                    //对话框已经注入参数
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
            // The host returns to the pool and the open count drops even when showing the dialog
            // or the callback throws.
            _queueDialog.Enqueue(dialog);
            _dialogIndex--;
        }
    }
}
