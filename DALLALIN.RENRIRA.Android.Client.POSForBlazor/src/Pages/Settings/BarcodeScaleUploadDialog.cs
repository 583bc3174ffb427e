/*
 * Uploads to each barcode scale the caller passes in and shows the status messages reported during
 * the upload as a scrolling list. On initialization the dialog subscribes OnReceiveMsg to the
 * "barcodescale_status:notify" event. After the first render it awaits DoUpload for each scale in
 * turn, and each notification raised meanwhile is appended to Msgs and re-rendered. Dispose
 * removes the subscription, and the close button ends the dialog with DialogResult.Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System.Linq.Expressions;
using static System.Collections.Specialized.BitVector32;
namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    public class BarcodeScaleUploadDialog : BaseDialog<DialogResult>, IDisposable
    {
        [Parameter]
        public List<BarcodeScaleItem> BarcodeScales { get; set; }

        [Parameter]
        public bool IsAllUpload { get; set; }

        /// <summary>
        /// Grows for the dialog's whole life in arrival order; nothing trims it.
        /// </summary>
        private List<string> Msgs = new List<string>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "height:25.0rem;overflow:scroll");
            foreach (var msg in Msgs)
            {
                builder.OpenElement(2, "div");
                builder.AddContent(3, msg);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<Button>(4);
            // Always closes with DialogResult.Yes, whatever the uploads reported.
            builder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(DialogResult.Yes)));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(7, "关闭")));
            builder.CloseComponent();
        }

        public void Dispose()
        {
            // Must match the registration in OnInitializedAsync so a disposed dialog stops
            // receiving and rendering messages.
            MsgEvent.RemoveListener("barcodescale_status:notify", OnReceiveMsg, null);
        }

        /// <summary>
        /// 方法用于处理组件呈现后的操作。如果是第一次呈现该组件，它会遍历 <see cref="BarcodeScales"/> 列表中的每一个条目，调用异步代码来上传条码秤数据。
        /// </summary>
        /// <param name="firstRender">
        /// 一个布尔值，表示此次渲染是否为组件第一次被呈现。
        /// </param>
        /// <returns>
        /// 返回一个任务，表示异步操作。
        /// </returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Scales are uploaded one after another, each awaited before the next, and
                // BarcodeScales must be set because a null list throws here. IsAllUpload is passed
                // unchanged to every upload.
                foreach (var item in BarcodeScales)
                {
                    await Invoke(async () => 
                    { 
                        await BarcodeScaleBusiness.Instance.DoUpload(item, IsAllUpload, true);
                    });
                }
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// 方法用于初始化组件。它首先移除与特定事件相关的监听器（如果存在），然后注册一个新的监听器来监听名为 "barcodescale_status:notify" 的事件，并执行异步任务 <see cref="OnReceiveMsg"/>。
        /// </summary>
        /// <returns>
        /// 返回一个任务，表示异步操作的完成。
        /// </returns>
        protected override async Task OnInitializedAsync()
        {
            // Removing first keeps a repeated initialization from registering the handler twice,
            // which would add each message twice.
            MsgEvent.RemoveListener("barcodescale_status:notify", OnReceiveMsg, null);
            MsgEvent.Receive("barcodescale_status:notify", OnReceiveMsg, null, false);
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 方法用于异步处理接收到的消息事件。它将消息数据添加到 `Msgs` 列表中，并在必要时触发 UI 更新。
        /// </summary>
        /// <param name="sender">
        /// 发送消息的对象。虽然在此方法中未使用，但它是标准事件处理器签名的一部分。
        /// </param>
        /// <param name="args">
        /// 包含消息相关信息的事件参数。
        /// </param>
        /// <returns>
        /// 返回一个任务，表示异步操作的完成。
        /// </returns>
        protected Task OnReceiveMsg(object sender, MsgEventArgs args)
        {
            var msg = args.Data.ToStr();
            // The event may be raised off the render thread, so the add and StateHasChanged run
            // through InvokeAsync on the component's dispatcher.
            return base.InvokeAsync(() => { Msgs.Add(msg); StateHasChanged(); });
        }
    }
}
