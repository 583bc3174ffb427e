/*
 * Result types for the clear-learning-data dialog. AlertResult carries only the dialog result, and
 * ConfirmResult adds the selected product ids. Both are passed through the Response callback,
 * which is typed on the base class.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings.Peripheral
{
    public partial class AISteelyardnClearData
    {
        /// <summary>
        /// 清除结果回调：清除全部为 AlertResult，清除选中为带商品ID的 ConfirmResult
        /// </summary>
        [Parameter]
        public Func<AlertResult, Task> Response { get; set; }
    }

    public class AlertResult
    {
        public AlertResult(DialogResult result)
        {
            Result = result;
        }

        public DialogResult Result { get; }
    }

    public class ConfirmResult : AlertResult
    {
        public ConfirmResult(DialogResult result, List<string> ids) : base(result)
        {
            Ids = ids;
        }

        public List<string> Ids { get; }
    }
}
