/*
 * Sends exceptions caught by Blazor error boundaries to the application log under an
 * "ErrorBoundary" tag and to the console.
 */
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Common;

public class ErrorBoundaryLogger : IErrorBoundaryLogger
{
    public ValueTask LogErrorAsync(Exception exception)
    {
        LogUtil.Error(exception, "ErrorBoundary");
        Console.WriteLine($"[ErrorBoundary]{exception}");
        return ValueTask.CompletedTask;
    }
}
