/*
 * Dialog for entering the reserve fund (imprest) of the current shift. ValueChanged stores the
 * typed text in a field. OnAccept runs from accept or the Enter key and checks, in turn,
 * connectivity, the amount and the shift. It then writes the new imprest both to the in-memory
 * shift and to the pos_shift_log table. On success the new-shift flag is cleared and the dialog
 * closes with a Yes result, while any failed check shows an error and leaves it open.
 */
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

public partial class ReserveFundForm : BaseDialog<DialogResult>
{
    /// <summary>
    /// Raw text set by ValueChanged, and null until that first call.
    /// </summary>
    private string amount;
    /// <summary>
    /// 是否启用快捷键
    /// </summary>
    protected override bool EnabledShortcutKey => true;

    /// <summary>
    /// 注册快捷键
    /// </summary>
    protected override void RegisterShortcutKey()
    {
        AddShortcutKey(new()
                       {
                           {
                               BusinessConsts.CLOSE_KEY,
                               async () =>
                               {
                                   await InvokeAsync(async () => await Close());
                               }
                           }
                       });
        AddEnterKey(async () =>
                    {
                        await InvokeAsync(async () =>
                                          {
                                              await OnAccept();
                                              StateHasChanged();
                                          });
                    });
    }

    public Task ValueChanged(string value)
    {
        amount = value;
        return Task.CompletedTask;
    }

    public async Task OnAccept()
    {
        await Invoke(async () =>
                     {
                         // The checks stop at the first failure, and each shows its own message.
                         if (!BusinessConsts.Online)
                         {
                             await AlertDialog.ShowErrorMessage("网络异常，请检查网络连接");
                             return;
                         }
                         if (amount.IsNullOrWhiteSpace())
                         {
                             await AlertDialog.ShowErrorMessage("请输入备用金");
                             return;
                         }
                         // Zero is allowed, and only a value below zero is refused.
                         if (amount.ToDecimal(-1)<CommonConsts.DECIMAL_ZERO)
                         {
                             await AlertDialog.ShowErrorMessage("备用金不能小于0");
                             return;
                         }
                         var shift = BusinessConsts.Shift;
                         if (shift is null)
                         {
                             await AlertDialog.ShowErrorMessage("交班信息不能为空");
                             return;
                         }

                         // The previous value is kept only for the log entry below.
                         var oldValue = shift.Imprest;
                         shift.Imprest = amount.ToDecimal();
                         shift.ModifyUser = BusinessConsts.Worker.No;
                         shift.ModifyDate = DateTimeUtil.GetNowFormat("yyyy-MM-dd HH:mm:ss");


                         LogUtil.Info($"员工[{BusinessConsts.Worker.No}] 修改前备用金金额{oldValue}  修改后别用金金额:{shift.Imprest}");
                         // The row is matched on the shift id, and the in-memory shift has already
                         // been changed before this call.
                         await OrderBusiness.Instance.Execute(
                             "UPDATE  pos_shift_log SET imprest=?,modifyUser=?,modifyDate=? WHERE id=?",
                             shift.Imprest.ToString(), shift.ModifyUser, shift.ModifyDate, shift.Id);
                         // Reached only if the update call returns without throwing, just before
                         // closing with Yes.
                         BusinessConsts.IsNewShift = false;
                         await Close(DialogResult.Yes);
                     });
    }
}
