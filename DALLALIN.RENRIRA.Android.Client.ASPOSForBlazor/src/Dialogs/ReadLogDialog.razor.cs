/*
 * Shows a text file in a dialog, read in chunks of 102400 characters on demand. The first chunk is
 * read after the first render, and each load-more click appends the next chunk to a StringBuilder
 * that feeds a read-only textarea. One StreamReader stays open between clicks, and a short read
 * marks the end by setting currentIndex to int.MaxValue. At the end the reader is closed and the
 * load-more button disappears, while Dispose closes a reader left open.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Dialogs;

public class ReadLogDialog: BaseDialog<DialogResult>, IDisposable
{
    /// <summary>
    /// Holds every chunk read so far and is rendered in full each time.
    /// </summary>
    private StringBuilder fileContent=new StringBuilder();

    [Parameter]
    public string FilePath { get; set; }

    /// <summary>
    /// Used only as an end marker: 0 means more may remain, and int.MaxValue means the file is
    /// finished.
    /// </summary>
    private int currentIndex = 0;

    private bool shouldRender = true;
    private StreamReader? reader;

    public void Dispose()
    {
        // The reader is nulled after closing, so a second Dispose call does nothing.
        if (reader != null)
        {
            reader.Close();
            reader.Dispose();
            reader = null;
        }
    }

    protected override bool ShouldRender() => shouldRender;

    private Task ReadFile()
    {
        return Invoke(async () =>
        {
            if (currentIndex==int.MaxValue)
            {
                return;
            }

            // Renders are suppressed while a chunk is read, then turned back on just before
            // StateHasChanged.
            shouldRender = false;
            if (reader == null)
            {
                // GBK is the default encoding, but true lets a byte-order mark in the file
                // override it.
                reader = new StreamReader(FilePath, Encoding.GetEncoding("GBK"), true);
            }

            int readLength = 102400;
            char[] chars = new char[readLength];
            var count = await reader.ReadAsync(chars, 0, chars.Length);
            // For a 250000-character file, the reads return 102400, 102400, then 45200, which ends
            // it. For a file of exactly 204800, the third read returns 0 and also ends it.
            if (count< readLength)
            {
                currentIndex = int.MaxValue;


                reader.Close();
                reader.Dispose();
                reader = null;
            }
            // Appends only count characters, so the unused end of the buffer from a short read is
            // left out.
            fileContent.Append(chars, 0, count);

            shouldRender = true;
            StateHasChanged(); // 重新渲染页面
        });
    }


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await ReadFile();
        }

        await base.OnAfterRenderAsync(firstRender);

    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-container");
        builder.AddAttribute(2, "b-qdwt4waps7");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "dialog-header");
        builder.AddAttribute(5, "b-qdwt4waps7");
        builder.AddContent(6, Title);
        builder.CloseElement();
        builder.AddMarkupContent(7, "\r\n    ");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "dialog-main");
        builder.AddAttribute(10, "b-qdwt4waps7");
        builder.OpenElement(11, "textarea");
        builder.AddAttribute(12, "readonly", "readonly");
        builder.AddAttribute(13, "b-qdwt4waps7");
        builder.AddContent(14, fileContent.ToString());
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(15, "\r\n    ");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "dialog-footer");
        builder.AddAttribute(18, "b-qdwt4waps7");

        //未读完，显示加载更多
        if (currentIndex != int.MaxValue)
        {
            builder.OpenComponent<BootstrapBlazor.Components.Button>(19);
            builder.AddAttribute(20, "IsAsync", true);
            builder.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReadFile));
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(23, "加载更多")));
            builder.CloseComponent();
        }

        builder.OpenComponent<BootstrapBlazor.Components.Button>(24);
        builder.AddAttribute(25, "Text", "关闭");
        builder.AddAttribute(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
