/*
 * Writes each exception reported by a Blazor error boundary to the app log under the ErrorBoundary
 * tag and to the console, then completes synchronously.
 */
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common
{
    public class ErrorBoundaryLogger : IErrorBoundaryLogger
    {
     
        public ValueTask LogErrorAsync(Exception exception)
        {
            LogUtil.Error(exception, "ErrorBoundary");
            Console.WriteLine($"[ErrorBoundary]{exception.ToString()}");
            return ValueTask.CompletedTask;
        }
    }
}
