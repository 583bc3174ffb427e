/*
 * Shows a cashier dialog that loads store notices from NoticeApi, displays one at a time and asks
 * the server to mark each shown notice as read. On initialization, GetStoreNoticeList fetches the
 * list off the UI thread. Back on the dispatcher, it replaces noticeDetailInfo, and BindNoticeData
 * shows and marks the first notice. The fields publisher, documentText, nowNotice and
 * btnNextVisialble are shared state: the binding and click handlers write them and BuildRenderTree
 * reads them. The buttons and the shortcut keys in RegisterShortcutKey call the same handlers;
 * reading closes the dialog, and next steps to the following notice.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

/// <summary>
/// Dialog built in code rather than markup, closed with a BootstrapBlazor DialogResult; its private
/// fields carry the notice list and the current notice between the render, bind and click handlers.
/// </summary>
public class NoticeForm : BaseDialog<BootstrapBlazor.Components.DialogResult>
{
    /// <summary>
    /// 样式隔离标识
    /// </summary>
    const string CssScope = "b-eeirhzpr4y";

    /// <summary>
    /// 确认回调事件
    /// </summary>
    [Parameter]
    public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

    /// <summary>
    /// One NoticeApi per dialog instance serves both the list fetch and every read mark.
    /// </summary>
    NoticeApi noticeApi = new NoticeApi();

    /// <summary>
    /// 消息集合
    /// </summary>
    List<NoticeDetailInfo> noticeDetailInfo = new List<NoticeDetailInfo>();

    /// <summary>
    /// 当前消息
    /// </summary>
    NoticeDetailInfo nowNotice = new NoticeDetailInfo();

    /// <summary>
    /// 当前消息发布人
    /// </summary>
    string publisher = string.Empty;

    /// <summary>
    /// 当前消息发布时间
    /// </summary>
    string sendTime = string.Empty;

    /// <summary>
    /// 当前消息内容信息
    /// </summary>
    string documentText = string.Empty;

    /// <summary>
    /// 下一条是否显示
    /// </summary>
    bool btnNextVisialble = false;

    /// <summary>
    /// 页面布局
    /// </summary>
    /// <param name="builder"></param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each element also gets CssScope as a valueless attribute, so stylesheet rules scoped to
        // that attribute apply to this markup.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "dialog-header");
        builder.AddAttribute(5, CssScope);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, CssScope);
        builder.AddContent(8, publisher);
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, CssScope);
        // The second header cell shows the current notice's SendTime as the model holds it; the
        // null-conditional keeps it empty if nowNotice is null.
        builder.AddContent(11, nowNotice?.SendTime);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "dialog-main");
        builder.AddAttribute(14, CssScope);
        builder.OpenElement(15, "iframe");
        // srcdoc makes the iframe render documentText as its own separate HTML document.
        builder.AddAttribute(16, "srcdoc", documentText);
        builder.AddAttribute(17, "style", "width:100%; height: 100%;");
        builder.AddAttribute(18, CssScope);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "m-dialog-footer");
        builder.AddAttribute(21, CssScope);

        builder.OpenComponent<Button>(22);
        // Creating the callback with this as receiver makes the component re-render after the
        // handler finishes, which is how field changes from the handlers reach the screen.
        builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReadTouchClick));
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
        {
            // The label ends with the shortcut key name in parentheses, the same key that
            // RegisterShortcutKey maps to this action.
            content.AddMarkupContent(25, "已阅(");
            content.AddContent(26, BusinessConsts.RESTORY_KEY);
            content.AddContent(27, ")");
        }));
        builder.CloseComponent();

        // The next button exists only while btnNextVisialble is true; its sequence numbers stay
        // fixed either way, so the diff still matches the rest of the footer.
        if (btnNextVisialble)
        {
            builder.OpenComponent<Button>(28);
            builder.AddAttribute(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNextTouchClick));
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(31, "下一条(");
                content.AddContent(32, BusinessConsts.TAB_KEY);
                content.AddContent(33, ")");
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 页面初始化
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        // The list must load first: when it returns, the first notice is already shown and its
        // read mark has been requested.
        await GetStoreNoticeList();
        await base.OnInitializedAsync();
    }
    /// <summary>
    /// 绑定消息内容
    /// </summary>
    /// <returns></returns>
    private async Task BindNoticeData()
    {
        // An empty list binds nothing, leaving the display strings empty and nowNotice a blank
        // NoticeDetailInfo.
        if (noticeDetailInfo.Count > 0)
        {
            if(noticeDetailInfo.Count > 1)
            {
                btnNextVisialble = true;
            }
            else
            {
                btnNextVisialble = false;
            }
            // Here the argument to ReadNotice is nowNotice itself, so on success that notice is
            // removed from the list yet stays current, which makes OnNextTouchClick's IndexOf
            // return -1 afterwards.
            BindWebBrowser(noticeDetailInfo[0]);
            nowNotice = noticeDetailInfo[0];
            await ReadNotice(nowNotice);
        }
    }

    protected override bool EnabledShortcutKey => true;

    protected override void RegisterShortcutKey()
    {
        AddShortcutKey(new Dictionary<string, Func<Task>>
        {
            {
                BusinessConsts.CLOSE_KEY, () => {
                    // Each handler is marshalled through InvokeAsync so it runs on the component's
                    // dispatcher; the close key shuts the dialog without marking anything.
                    return InvokeAsync(async () => {
                        await Close(BootstrapBlazor.Components.DialogResult.No);
                    });
                }
            },
            {
                BusinessConsts.TAB_KEY, () => {
                return InvokeAsync(async () => {
                        await OnNextTouchClick();
                    });
                }
            },
            {
                BusinessConsts.RESTORY_KEY, () => {
                    return InvokeAsync(async () => {
                        await OnReadTouchClick();
                    });
                }
            }
        });
    }

    private void BindWebBrowser(NoticeDetailInfo newNotice)
    {
        publisher = "发送人：" + newNotice.Publisher;
        sendTime = DateTimeUtil.TransDate2Human(newNotice.SendTime);
        // Theme fills the first paragraph and Content the indented grey one, with rules between;
        // both are inserted as given, so any HTML they contain renders as markup.
        documentText = String.Format("<html><body><p><font face='微软雅黑'>{0}</font></p><hr/><p style='text-indent:2em'><font size='3' color='#696969' face='微软雅黑'>{1}</font></p><hr/></html></body>", newNotice.Theme, newNotice.Content);
    }

    /// <summary>
    /// 查看消息
    /// </summary>
    /// <returns></returns>
    private async Task OnReadTouchClick()
    {
        // With no argument, this re-marks the current notice. ReadNotice catches its own errors,
        // so the dialog closes with No whatever the server answers.
        await ReadNotice();
        await Close(BootstrapBlazor.Components.DialogResult.No);
    }

    /// <summary>
    /// 阅读消息
    /// </summary>
    /// <returns></returns>
    private async Task ReadNotice(NoticeDetailInfo? notice = null)
    {
        try
        {
            List<string> recipientIds = new();
            // The server call marks the notice passed in, or the current notice when none is; a
            // notice passed in becomes current only after the server confirms the mark, and stays
            // not current if the call fails.
            recipientIds.Add((notice ?? nowNotice).RecipientID);
            if (recipientIds != null && recipientIds.Count > 0)
            {
                // Task.Run keeps the network call off the dispatcher; awaiting it lets exceptions
                // thrown inside reach the catch below.
                await Task.Run(async () =>
                {
                    LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "开始标记已读消息");
                    var ret = await noticeApi.StoreNoticeRead(recipientIds);
                    if (ret != null)
                    {
                        // Success is judged only by Item3's text being "1"; any other value logs
                        // Item2 as the reason.
                        if (ret.Item3.ToString() == "1")
                        {
                            // On success the notice that was current, which has been shown and
                            // marked before, is removed from the list before the argument becomes
                            // current.
                            noticeDetailInfo.Remove(nowNotice);
                            if (notice != null)
                            {
                                nowNotice = notice;
                            }
                            // The caller is told after every confirmed read, so it can refresh its
                            // unread-notice state while the dialog stays open.
                            // This runs on a pool thread, so the caller's handler is posted back to the dispatcher.
                            await InvokeAsync(() => OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.HasNewState_StoreNotice, "", null)));
                            // By this point nowNotice is the newly current notice, so its ID is
                            // the one logged.
                            LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "标记已读消息成功。消息ID为" + nowNotice.ID);
                        }
                        else
                        {
                            LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "标记已读消息失败。原因为" + ret.Item2);
                        }
                    }
                    else
                    {
                        LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "执行标记已读消息失败");
                    }
                });
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error(ex, "标记已读消息发生异常");
        }
    }

    /// <summary>
    /// 下一条
    /// </summary>
    /// <returns></returns>
    private async Task OnNextTouchClick()
    {
        // IndexOf yields -1 when the current notice was already removed by a successful read, so
        // index + 1 then points at the list's first entry.
        int index = noticeDetailInfo.IndexOf(nowNotice);
        if (index + 1 < noticeDetailInfo.Count && noticeDetailInfo[index + 1] != null)
        {
            BindWebBrowser(noticeDetailInfo[index + 1]);
            await ReadNotice(noticeDetailInfo[index + 1]);
        }
        // index is taken before ReadNotice and the count after it. Example with A,B: after A's
        // successful mark the list is [B] and index is -1; B is shown and marked, and -1 + 2
        // equals count 1, so the button hides. If A's mark failed, the list is [A,B], index is 0,
        // and 0 + 2 equals 2, which also hides it.
        if (index + 2 == noticeDetailInfo.Count)
        {
            btnNextVisialble = false;
        }
    }

    /// <summary>
    /// 获取门店消息
    /// </summary>
    private async Task GetStoreNoticeList()
    {
        try
        {
            int noticeStatus = 0;
            // The whole fetch runs inside the base class's InvokeInLoading with the text "加载中...".
            await InvokeInLoading(async () =>
            {
                await InvokeAsync(async () =>
                {
                    // The server request runs on a pool thread so the dispatcher is free while it
                    // waits.
                    await Task.Run(async () =>
                    {
                        LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "开始接收门店消息列表");
                        var ret = await noticeApi.StoreNoticeList(noticeStatus);
                        if (ret != null)
                        {
                            var noticeList = ret.ListData;
                            // A null ListData changes nothing, so the dialog opens with no notice
                            // bound.
                            if (noticeList != null)
                            {
                                // The list swap and BindNoticeData touch component state and
                                // render fields, so they are posted back to the dispatcher.
                                await InvokeAsync(async () =>
                                {
                                    // The server's order decides which notice appears first and
                                    // which ones next reaches.
                                    noticeDetailInfo = noticeList;
                                    await BindNoticeData();
                                    LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "接收门店消息列表成功");
                                });
                            }
                        }
                        else
                        {
                            LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "执行门店接收消息列表失败。");
                        }
                    });
                });
            }, null, null, "加载中...");
        }
        catch (Exception ex)
        {
            // Failures are only logged; the dialog still opens, showing whatever was bound before
            // the error.
            LogUtil.Error(ex, "收银员:" + BusinessConsts.Worker.No + "门店接收消息列表发生异常");
        }
    }
}
