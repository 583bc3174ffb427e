/*
 * Runs a data download inside a modal and shows its running log in a text area. Download callbacks
 * come from a background task and append to a locked list of lines, then ask for a re-render
 * through InvokeAsync, so each render shows the joined text. With IsAutoDownload set, an
 * incremental download starts after the first render and the dialog closes itself on success.
 * Otherwise, buttons start a full or incremental download or close the dialog, and all of them are
 * disabled while IsBegin is true. After a successful download, IsCachedData also loads the cache,
 * and each loaded part is logged.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.PlatformConfiguration;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Dialogs;

public class DownLoadDialog : BaseDialog<DialogResult>
{
    [Inject]
    private BusinessDataService BusinessDataService { get; set; }

    /// <summary>
    /// 信息
    /// </summary>
    private List<string> MessageDetails { get; set; } = new List<string>();

    /// <summary>
    ///  信息
    /// </summary>
    private  string Message
    {
        get
        {
            lock (MessageDetails)
            {
                // Rebuilt on every render, for example ["A", "B"] becomes "A" + newline + "B".
                return MessageDetails.JoinString( Environment.NewLine);
            }
        }
    }

    private void AddMessage(string msg)
    {
        lock (MessageDetails)
        {
            MessageDetails.Add(msg);
        }
    }

    /// <summary>
    /// True from the start of BeginDownload until it finishes, and it disables every footer button.
    /// </summary>
    private bool IsBegin { get; set; }
    private int Progress { get; set; }

    [Parameter] 
    public bool IsCachedData { get; set; }

    [Parameter]
    public bool IsAutoDownload { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        //是自动下载，则开始下载数据
        if (firstRender && IsAutoDownload)
        {
            await BeginDownload(false);
        }
    }

    private async Task BeginDownload(bool isDownAll)
    {
        // Set before the first await so that the re-render a click triggers at that await already
        // shows the buttons disabled.
        IsBegin = true;

        // Captured by the lambda because closing needs both the download outcome and Invoke's own
        // result.
        var isDownloaded = false;
        var result = await Invoke(async () =>
        {
            //1 下载数据
            isDownloaded = await Task.Run(() => DownloadData(isDownAll));
            if (isDownloaded && IsCachedData)
            {
                //2 加载缓存数据
                AddMessage($"加载数据开始...");
                await BusinessDataCache.LoadCache(MessageNotify);
                AddMessage($"加载数据结束...");
            }
        });

        //是自动下载且下载成功，关闭模态窗口
        if (result && isDownloaded && IsAutoDownload)
        {
            await Close();
        }

        IsBegin = false;

    }

    /// <summary>
    /// 下载数据
    /// </summary>
    /// <param name="isDownAll">是否全量下载</param>
    /// <returns></returns>
    private async Task<bool> DownloadData(bool isDownAll)
    {
        // Only the completion callback sets this flag, and an empty message means success. If that
        // callback never runs, the method returns false.
        var isDownLoadSuccess = false;
        AddMessage($"下载数据开始...");
        // Passes three callbacks in order: per-step progress, completion with its message, and
        // free-text status messages.
        await BusinessDataService.DownloadData(isDownAll, UpdateProgressAsync, async (isOk, msg) =>
        {
            isDownLoadSuccess = StringExtend.IsNullOrEmpty(msg);
            if (!isDownLoadSuccess)
            {
                AddMessage(msg);
                AddMessage($"下载数据失败...");
            }
            else
            {
                // On success, a 100% line is logged regardless of the last progress value
                // reported.
                AddMessage($"正在下载数据，当前进度：100%");
                AddMessage($"下载数据完成...");
            }

            await InvokeAsync(StateHasChanged);
        }, UpdateMessageAsync);

        return isDownLoadSuccess;
    }

    /// <summary>
    /// Each report adds a new log line rather than replacing a value, so progress 42 adds a line
    /// ending in "42%".
    /// </summary>
    private  async void UpdateProgressAsync(int progress)
    {
        AddMessage($"正在下载数据，当前进度：{progress}%");
        await InvokeAsync(StateHasChanged);
    }

    private  async void UpdateMessageAsync(string msg)
    {
        // Blank messages are dropped, so they neither add empty lines nor cause a render.
        if (!msg.IsNullOrWhiteSpace())
        {
            AddMessage(msg);
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Progress callback for LoadCache: each non-blank name is logged as a loading line, and the
    /// render request is started but not awaited.
    /// </summary>
    private void MessageNotify(string msg)
    {
        if (!msg.IsNullOrWhiteSpace())
        {
            AddMessage($"正在加载{msg}数据");
            InvokeAsync(StateHasChanged);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-container");
        builder.AddAttribute(2, "b-nxbgq20lie");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "dialog-header");
        builder.AddAttribute(5, "b-nxbgq20lie");
        builder.AddContent(6, Title);
        builder.CloseElement();
        builder.AddMarkupContent(7, "\r\n    ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "dialog-main");
        builder.AddAttribute(10, "b-nxbgq20lie");
        builder.OpenComponent<Textarea>(11);
        builder.AddAttribute(12, "rows", "10");
        // The whole joined log is passed on each render, and IsAutoScroll is turned on.
        builder.AddAttribute(13, "Value", Message);
        builder.AddAttribute(14, "IsAutoScroll", true);
        builder.CloseComponent();
        builder.CloseElement();

        //非自动下载，显示操作按钮
        if (!IsAutoDownload)
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "dialog-footer");
            builder.AddAttribute(17, "b-nxbgq20lie");

            builder.OpenComponent<BootstrapBlazor.Components.Button>(18);
            // true requests a full download, while the next button passes false for incremental.
            builder.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BeginDownload(true)));
            builder.AddAttribute(20, "IsDisabled", IsBegin);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(22, "全量下载")));
            builder.CloseComponent();
            builder.AddMarkupContent(23, "\r\n            ");

            builder.OpenComponent<BootstrapBlazor.Components.Button>(24);
            builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BeginDownload(false)));
            builder.AddAttribute(26, "IsDisabled", IsBegin);
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(28, "增量下载")));
            builder.CloseComponent();
            builder.AddMarkupContent(29, "\r\n            ");

            builder.OpenComponent<BootstrapBlazor.Components.Button>(30);
            builder.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            // Close is disabled too, so the dialog cannot be closed from here while a download
            // runs.
            builder.AddAttribute(32, "IsDisabled", IsBegin);
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(34, "关闭")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
