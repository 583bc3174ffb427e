/*
 * Shows a log file's text by reading it in chunks of 100 KiB characters after the first render and
 * appending each chunk to fileContent. The reader stays open between reads. It is closed once a
 * short read marks the end of the file, or when the component is disposed.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings;

public partial class ReadSystemLog : IDisposable
{
    [Parameter]
    public string FilePath { get; set; }

    private StringBuilder fileContent = new StringBuilder();
    
    /// <summary>
    /// Set to int.MaxValue once the end of the file is reached, which makes any later ReadFile call
    /// return at once.
    /// </summary>
    private int currentIndex;

    private StreamReader? reader;

    private bool shouldRender = true;

    public void Dispose()
    {
        if (reader != null)
        {
            reader.Close();
            reader.Dispose();
            reader = null;
        }
    }

    protected override bool ShouldRender() => shouldRender;
    

    private Task ReadFile() => Invoke(async () =>
    {
        if (currentIndex == int.MaxValue)
            return;
        // Holds off rendering while the chunk is read and turns it back on just before
        // StateHasChanged.
        shouldRender = false;
        if (reader == null)
        {
            reader = new System.IO.StreamReader(FilePath, Encoding.GetEncoding("GBK"), true);
        }

        var readLength = 100 * 1024;
        char[] chars = new char[readLength];
        var readCount = await reader.ReadAsync(chars, 0, chars.Length);
        // Treats a count below the buffer size as the end of the file.
        if (readCount < readLength)
        {
            currentIndex = int.MaxValue;
            reader.Close();
            reader.Dispose();
            reader = null;
        }

       fileContent.Append(chars, 0, readCount);
       shouldRender = true;
       StateHasChanged();
    });
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await ReadFile();
        }

        await base.OnAfterRenderAsync(firstRender);
    }
    
}
