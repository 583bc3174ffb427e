/*
 * Shows a dialog with a list of store notices on the left and the selected notice's body on the
 * right. Buttons and shortcut keys refresh the list or delete the selected notice.
 * GetStoreNoticeList fetches notices on a worker thread, then replaces the list and selection on
 * the component's dispatcher; with refresh set it also activates the first entry.
 * OnOrderGridActivated fills the detail fields through BindWebBrowser and, for an unread entry,
 * marks it read on the server and reloads. Deletion is allowed only for read entries, needs
 * confirmation, then removes the row and reloads. The render methods read the shared fields
 * noticeDetailInfo, nowNotice, publisher and documentText.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using BootstrapBlazor.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 门店消息主页面面板
    /// </summary>
    public class NoticeDetailListForm : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        /// <summary>
        /// 门店消息api接口对象
        /// </summary>
        private NoticeApi noticeApi = new NoticeApi();

        /// <summary>
        /// 门店消息列表
        /// </summary>
        private List<NoticeDetailInfo> noticeDetailInfo = new List<NoticeDetailInfo>();

        /// <summary>
        /// 当前门店消息
        /// </summary>
        private NoticeDetailInfo nowNotice = new NoticeDetailInfo();

        /// <summary>
        /// 发送人
        /// </summary>
        private string publisher = string.Empty;

        /// <summary>
        /// 发送时间
        /// </summary>
        private string sendTime = string.Empty;

        /// <summary>
        /// 主体正文内容
        /// </summary>
        private string documentText = string.Empty;

        //删快捷键
        private string delKey = "d";

        /// <summary>
        /// 用于赋值更新按钮的对象
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// 渲染门店消息面板
        /// </summary>
        /// <param name="builder">渲染树构建器</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so Blazor's diff can match elements between
            // renders. BuildMainRow supplies the Row's content, so the list and detail pane are
            // rebuilt from the current fields on each render.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main");
            builder.OpenComponent<Row>(4);
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.Two);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildMainRow);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 渲染左侧消息列表与右侧消息详情
        /// </summary>
        /// <param name="builder">渲染树构建器</param>
        private void BuildMainRow(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-left");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "notice-list");
            // Each loaded notice becomes one clickable item. The loop reuses sequence numbers 4 to
            // 10 for every item, which Blazor accepts because they come from the same source
            // position. With an empty list only the footer buttons appear.
            foreach (NoticeDetailInfo item in noticeDetailInfo)
            {
                builder.OpenElement(4, "div");
                // An item gets the selected class when its ID equals the current notice's. The
                // null check matters because nowNotice becomes null after the only entry is
                // deleted.
                builder.AddAttribute(5, "class", "notice-item " + (nowNotice?.ID == item.ID ? "selected" : ""));
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    // Clicking goes through OnOrderGridActivated, which rebinds the detail pane
                    // and may mark the notice read.
                    await OnOrderGridActivated(item);
                }));
                builder.OpenElement(7, "div");
                builder.AddContent(8, item.Theme);
                builder.CloseElement();
                builder.OpenElement(9, "div");
                builder.AddContent(10, item.SendTime);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "m-dialog-footer");
            builder.OpenComponent<Button>(13);
            builder.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRefreshTouchClick));
            // The caption shows the refresh shortcut key from BusinessConsts, the same key
            // registered in RegisterShortcutKey.
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(refreshBuilder =>
            {
                refreshBuilder.AddContent(0, "刷新(");
                refreshBuilder.AddContent(1, BusinessConsts.RESTORY_KEY);
                refreshBuilder.AddContent(2, ")");
            }));
            builder.CloseComponent();
            builder.OpenComponent<Button>(16);
            builder.AddAttribute(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                // The current notice's read flag is passed as a string so OnDeleteTouchClick can
                // reject unread notices. When nowNotice is null, both arguments are null and
                // nothing happens.
                await OnDeleteTouchClick(nowNotice?.RecipientID, nowNotice?.ReadFlag.ToString());
            }));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(deleteBuilder =>
            {
                deleteBuilder.AddContent(0, "删除(");
                deleteBuilder.AddContent(1, delKey);
                deleteBuilder.AddContent(2, ")");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // The detail pane is a second Row spanning two columns, built by BuildNoticeDetail.
            builder.OpenComponent<Row>(19);
            builder.AddAttribute(20, "ColSpan", (int?)2);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)BuildNoticeDetail);
            builder.CloseComponent();
        }

        /// <summary>
        /// 渲染当前消息详情
        /// </summary>
        /// <param name="builder">渲染树构建器</param>
        private void BuildNoticeDetail(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-right");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "notice-detail-header");
            builder.OpenElement(4, "div");
            // The header takes publisher as prepared by BindWebBrowser, but reads the send time
            // directly from nowNotice.
            builder.AddContent(5, publisher);
            builder.CloseElement();
            builder.OpenElement(6, "div");
            builder.AddContent(7, nowNotice?.SendTime);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<Card>(8);
            builder.AddAttribute(9, "style", "margin-top: 1.25rem; flex: 1");
            builder.AddAttribute(10, "BodyTemplate", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.OpenElement(0, "div");
                bodyBuilder.AddAttribute(1, "class", "notice-detail-inner");
                bodyBuilder.OpenElement(2, "div");
                bodyBuilder.AddAttribute(3, "class", "notice-title");
                bodyBuilder.AddContent(4, nowNotice?.Theme);
                bodyBuilder.CloseElement();
                bodyBuilder.OpenComponent<Divider>(5);
                bodyBuilder.CloseComponent();
                bodyBuilder.OpenElement(6, "div");
                bodyBuilder.AddAttribute(7, "class", "notice-main");
                // The notice body is rendered as a separate document through srcdoc. An empty
                // sandbox attribute applies every sandbox restriction, so scripts and forms in the
                // content do not run.
                bodyBuilder.OpenElement(8, "iframe");
                bodyBuilder.AddAttribute(9, "style", "width:100%; height: 100%");
                bodyBuilder.AddAttribute(10, "srcdoc", documentText);
                bodyBuilder.AddAttribute(11, "sandbox", "");
                bodyBuilder.AddAttribute(12, "align", "middle");
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// 组件初始化
        /// </summary>
        /// <returns>组件初始化任务</returns>
        protected override async Task OnInitializedAsync()
        {
            // The initial load goes through the refresh path. Opening the dialog therefore shows
            // the refresh message and activates the first notice, marking it read if it was
            // unread.
            await OnRefreshTouchClick();
            await base.OnInitializedAsync();
        }


        /// <summary>
        /// 刷新按钮触发
        /// </summary>
        /// <returns></returns>
        private async Task OnRefreshTouchClick()
        {
            // Every manual refresh reloads with refresh set, so the success message and
            // first-entry activation follow each one.
            await GetStoreNoticeList(true);
        }

        /// <summary>
        /// 重写是否启动快捷键方法
        /// </summary>
        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// 重写注册快捷键方法
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            // Each handler is wrapped in InvokeAsync so the action runs on the component's
            // dispatcher. The delete key passes the same arguments as the delete button, so it
            // follows the same read-only-notices rule.
            AddShortcutKey(new Dictionary<string, Func<Task>>
            {
                {
                    BusinessConsts.CLOSE_KEY,() => InvokeAsync(async () =>
                        {
                            // 关闭
                            await Close(DialogResult.No);
                        })
                },
                {
                    BusinessConsts.RESTORY_KEY,() => InvokeAsync(async () =>
                        {
                            //刷新
                            await OnRefreshTouchClick();
                        })
                },
                {
                    delKey,() => InvokeAsync(async()=>
                    {
               
                        await OnDeleteTouchClick(nowNotice?.RecipientID, nowNotice?.ReadFlag.ToString());


                    }) 
                },

            });
        }


        /// <summary>
        /// 标记已读按钮触发
        /// </summary>
        /// <returns></returns>
        private async Task OnReadTouchClick(NoticeDetailInfo noticeDetailInfo)
        {
            try
            {
                List<string> recipientIds;
                // Only unread notices (ReadFlag 0) are sent to the server; any other flag returns
                // without a call.
                if (noticeDetailInfo.ReadFlag == 0)
                {
                    recipientIds = new List<string>();
                    recipientIds.Add(noticeDetailInfo.RecipientID);
                    if (recipientIds != null && recipientIds.Count > 0)
                    {
                        // The server call runs on a worker thread. The list reload it triggers
                        // sends its own state changes back through InvokeAsync.
                        await Task.Run(async () =>
                        {
                            LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "开始标记已读消息");
                            Tuple<int, string, string> data = await noticeApi.StoreNoticeRead(recipientIds);

                            if (data != null)
                            {
                                // Success means Item1 is 0 and Item3 is "1". Only then is the list
                                // reloaded, without refresh, so no message is shown. The selection
                                // stays on the same ID, now carrying the updated read flag.
                                if (data.Item1 == 0 && data.Item3 == "1")
                                {
                                    await GetStoreNoticeList();
                                    LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "标记已读消息成功。消息ID为" + nowNotice.ID);
                                }
                                else
                                {
                                    LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "标记已读消息失败。原因为" + data.Item2);
                                }
                            }
                            else
                            {
                                LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "执行标记已读消息失败");
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the awaited worker task, is only logged, and
                // the notice stays unread in the list.
                LogUtil.Error(ex, "标记已读消息发生异常");
            }
        }

        /// <summary>
        /// 删除按钮触发
        /// </summary>
        /// <returns></returns>
        private async Task OnDeleteTouchClick(string recipientID, string readFlag)
        {
            List<string> recipientIds;
            try
            {


                // Deletion requires readFlag to be "1". An unread notice or a null flag ends the
                // method without a prompt.
                if (readFlag == "1")
                {
      

                    recipientIds = new List<string>();
                    recipientIds.Add(recipientID);
                    if (recipientIds != null && recipientIds.Count > 0)
                    {
                        // Nothing is sent to the server unless the user confirms in this dialog.
                        DialogResult result = await AlertDialog.ShowConfirm("确认要删除公告吗？", "操作提示", true, true, Size.Small, "确认", "取消");
                        if (result == DialogResult.Yes)
                        {
                            await InvokeAsync(async () =>
                            {
                                // The request runs on a worker thread and shows the progress
                                // message from there. The result is handled back on the dispatcher
                                // so DeleteGridRow can change the list and selection.
                                await Task.Run(async () =>
                                {
                                    await AlertDialog.ShowInfoMessage("正在删除...");
                                    LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "开始删除已读消息");
                                    Tuple<int, string, string> data = await noticeApi.StoreNoticeDelete(recipientIds);

                                    if (data != null)
                                    {
                                        await InvokeAsync(async () =>
                                        {
                                            // This uses the same success rule as marking read:
                                            // Item1 is 0 and Item3 is "1". Any other combination
                                            // is only logged with the reason in Item2.
                                            if (data.Item3 == "1" && data.Item1 == 0)
                                            {
                                                await DeleteGridRow();
                                                LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "删除已读消息成功。消息ID为" + nowNotice.ID);

                                            }
                                            else
                                            {
                                                LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "删除已读消息失败。原因为" + data.Item2);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "执行删除已读消息失败");
                                    }
                                });
                            });
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions from the confirmation, the request or the row removal are logged here
                // and the list is left as it was.
                LogUtil.Error(ex, "收银员:" + BusinessConsts.Worker.No + "删除已读消息发生异常");
            }

        }

        /// <summary>
        /// 删除公告列表数据，并更新公告
        /// </summary>
        /// <returns></returns>
        private async Task DeleteGridRow()
        {
                // With no current notice, nothing is removed and no reload happens.
                if (nowNotice != null)
                {
                        // The next selection is a neighbour of the deleted row: the following one
                        // when it is first, otherwise the preceding one. For [A,B,C], deleting B
                        // picks A, deleting A picks B, and deleting the only entry leaves null. If
                        // nowNotice is not in the list, index is -1 and the selection becomes
                        // null.
                        int index = noticeDetailInfo.IndexOf(nowNotice);
                        NoticeDetailInfo tempNotice = null;
                        if (index == 0)
                        {
                            if (noticeDetailInfo.Count > 1)
                            {
                                tempNotice = noticeDetailInfo[index + 1];
                            }
                        }
                        else if (index > 0)
                        {
                            tempNotice = noticeDetailInfo[index - 1];
                        }
                        noticeDetailInfo.Remove(nowNotice);
                        nowNotice = tempNotice;
                        // The list is then reloaded with refresh set. This replaces the local
                        // list, shows the success message and activates the first reloaded entry
                        // when there is one.
                        await GetStoreNoticeList(true);

                // When the reload leaves no notices, the detail pane shows a placeholder built
                // from an otherwise empty notice.
                if (noticeDetailInfo == null || noticeDetailInfo.Count == 0)
                {
    
                    NoticeDetailInfo newNotice = new NoticeDetailInfo();
                    newNotice.Content = "暂无新公告！";
                    BindWebBrowser(newNotice);

                }

            }


        }

        private void BindWebBrowser(NoticeDetailInfo newNotice)
        {
            // Fills the fields the detail pane renders. Only the title is HTML-encoded; the
            // content is inserted into the page as markup.
            publisher = "发送人：" + newNotice.Publisher;
            sendTime = newNotice.SendTime;
            string title = WebUtility.HtmlEncode(newNotice.Theme);
            string content = newNotice.Content;
            // Title and content fill placeholders 0 and 1 of a fixed HTML page that becomes the
            // iframe's srcdoc.
            documentText = string.Format("<html><body><p><font face='微软雅黑'>{0}</font></p><hr/><p style='text-indent:2em'><font size='3' color='#696969' face='微软雅黑'>{1}</font></p><hr/></body></html>", title, content);
        }

        /// <summary>
        /// 获取门店消息列表
        /// </summary>
        /// <param name="refresh">是否为刷新操作</param>
        /// <returns>门店消息列表任务</returns>
        private async Task GetStoreNoticeList(bool refresh = false)
        {
            try
            {
                int noticeStatus = 2;//消息状态默认查询已发送 2
                // The request runs on a worker thread. Every change to the list, the selection and
                // the dialogs goes back through InvokeAsync.
                await Task.Run(async () =>
                {
                    LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "开始接收门店消息列表");
                    var dataResult = await noticeApi.StoreNoticeList(noticeStatus);
                    // A null list is treated as a failed call and leaves the current list
                    // untouched. An empty list is accepted and triggers the placeholder.
                    List<NoticeDetailInfo> noticeList = dataResult.ListData;

                    if (noticeList != null)
                    {
                        await InvokeAsync(async () =>
                        {
                            foreach (var item in noticeList)
                            {
                                // Send times are converted to display form once here, so both the
                                // list items and the header show the converted value.
                                item.SendTime = DateTimeUtil.TransDate2Human(item.SendTime);
                            }

                            // The whole list is replaced rather than merged. The selection is
                            // moved to the reloaded entry with the same ID, so its read flag is
                            // current.
                            noticeDetailInfo = noticeList;
                            nowNotice = noticeList.Find(x => x.ID == nowNotice?.ID) ?? nowNotice;

                            if (noticeDetailInfo == null || noticeDetailInfo.Count == 0)
                            {
         
                                NoticeDetailInfo newNotice = new NoticeDetailInfo();
                                newNotice.Content = "暂无新公告！";
                                BindWebBrowser(newNotice);

                            }

                            // With refresh set, the first reloaded notice is activated.
                            // FirstOrDefault gives null on an empty list, which
                            // OnOrderGridActivated ignores.
                            if (refresh)
                            {
                                await AlertDialog.ShowInfoMessage("刷新成功");

                                await OnOrderGridActivated(noticeDetailInfo.FirstOrDefault());
                            }

                            LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "接收门店消息列表成功");
                        });
                    }
                    else
                    {
                        LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "执行门店接收消息列表失败。");
                    }
                });

            }
            catch (Exception ex)
            {
                // Failures are only logged, including the exception a null dataResult raises, and
                // the previous list and selection stay.
                LogUtil.Error(ex, "收银员:" + BusinessConsts.Worker.No + "门店接收消息列表发生异常");
            }


        }

        /// <summary>
        /// 选择切换数据绑定
        /// </summary>
        /// <returns></returns>
        private async Task OnOrderGridActivated(NoticeDetailInfo noticeDetail)
        {
            // A null notice, such as the one an empty list yields, leaves everything unchanged.
            if (noticeDetail != null)
            {
                string noticeID = noticeDetail.ID.ToString();
                // The notice is looked up again by ID in the current list, so the detail pane and
                // selection use the list's own instance. A notice no longer in the list is
                // ignored.
                var note = noticeDetailInfo.Find(x => x.ID == noticeID);
                if (note != null)
                {
                    BindWebBrowser(note);
                    nowNotice = note;
                    //标记已读
                    if (note.ReadFlag == 0)
                    {
                        // Activating an unread notice marks it read on the server, and on success
                        // the list is reloaded.
                        await OnReadTouchClick(noticeDetail);
                    }
                }
            }


        }


    }
}
