/*
 * Code-behind for a dialog that adds points to a member or deducts them. Typed text is parsed into
 * a nullable decimal amount. A preview of the member's total after adjustment is recomputed
 * whenever the amount, the add/deduct choice or the component parameters change. Submit checks
 * online state, training mode, the member, card status and amount, then asks for confirmation. It
 * then calls the member API, shows a summary, writes a business log and closes the dialog.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member;
/// <summary>
/// 积分调整
/// </summary>
public partial class PointAdjustDialog
{
    /// <summary>
    /// 会员
    /// </summary>
    [Parameter] public Model.Member Member { get; set; }

    /// <summary>
    /// 会员卡
    /// </summary>
    [Parameter] public MemberCard Card { get; set; }

    /// <summary>
    /// Null means no amount has been entered; Submit rejects null and any value of zero or less.
    /// </summary>
    private decimal? adjustPoint = null;

    private string AdjustPointValue
    {
        get
        {
            if (adjustPoint == null) return string.Empty;
            return adjustPoint?.ToKeepStr();
        }
        set
        {
            if (StringExtend.IsNullOrWhiteSpace(value))
            {
                adjustPoint = null;
            }
            else
            {
                // Text that fails to parse leaves the previous amount in place, but the preview
                // below is still recomputed.
                if (decimal.TryParse(value, out decimal point))
                {
                    adjustPoint = point.ToKeep(2);
                }
            }

            OnAfterAdjustPointChanged();
        }
    }

    Task Oninput(ChangeEventArgs e)
    {
        AdjustPointValue = e.Value?.ToString();
        return Task.CompletedTask;
    }

    private IEnumerable<SelectedItem>? radioItems;
    private SelectedItem? selectedRadioItem;

    List<string> reasonList = new List<string>();

    private decimal afterAdjustPoint = 0M;
    private string selectReason = "";
    private string customReason = "";

    Task OnReasonClick(string reason)
    {
        selectReason = reason;
        return Task.CompletedTask;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        radioItems = new SelectedItem[]
        {
            new SelectedItem("1", "增加积分"),
            new SelectedItem("2", "扣除积分"),
        };

        // Only the Name of each reason under the "pointAdjustReason" key is kept, for use as a
        // selectable preset reason.
        reasonList = BaseParameterUtils.GetDetailReason("pointAdjustReason").Select(o => o.Name).ToList();
    }

    private Task OnRadioItemChanged(IEnumerable<SelectedItem> values, SelectedItem val)
    {
        // The preview reads the choice from selectedRadioItem, not from the handler's arguments.
        OnAfterAdjustPointChanged();
        return Task.CompletedTask;
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // The Member parameter may have changed, so the preview is rebuilt against its current
        // TotalPoint.
        OnAfterAdjustPointChanged();
    }

    private void OnAfterAdjustPointChanged()
    {
        // With nothing selected the mode counts as "1" (add), the same default Submit uses.
        string p = selectedRadioItem?.Value ?? "1";
        // For example, with TotalPoint 100 and amount 30, mode "1" gives 130 and mode "2" gives
        // 70.
        afterAdjustPoint = (Member?.TotalPoint ?? 0M) + ((p == "1" ? 1 : -1) * (adjustPoint ?? 0M));
    }

    public async override Task Submit()
    {
        await Invoke(async () =>
        {
            CheckOnline();
            CheckTrainingMode();

            ThrowMsgExIF(Member == null, "会员不能为空");
            ThrowMsgExIF(Card != null && Card.Status != (int)MemberCardStatusEnum.正常, "会员卡态态非法");
            ThrowMsgExIF(adjustPoint.GetValueOrDefault() <= 0, "调整积分必须大于0");

            // A deduction larger than the current total shows an error and returns with the dialog
            // still open.
            if ((selectedRadioItem?.Value ?? "1") == "2" && adjustPoint > Member.TotalPoint)
            {
                await AlertDialog.ShowErrorMessage($"剩余积分不足 扣减[{adjustPoint.GetValueOrDefault()}]，当前剩余[{Member.TotalPoint}]");
                return;
            }

            // The custom text comes first, then a comma and the preset reason; with no custom text
            // the result starts with a comma.
            var adjustReason = $"{customReason}";
            if (!selectReason.IsNullOrEmpty())
            {
                adjustReason = $"{adjustReason},{selectReason}";
            }

            // The API receives 1 for an increase and 0 for a deduction.
            int type = (selectedRadioItem?.Value ?? "1") == "1" ? 1 : 0;
            var opr = type == 1 ? "增加" : "扣减";
            var res = await AlertDialog.ShowConfirm($"确认[{opr}]{adjustPoint.Value}积分", "操作提示");

            // Any answer other than Yes sends nothing and leaves the dialog open.
            if (res == DialogResult.Yes)
            {
                MemberPointAdjustResponse result = await new MemberApi().MemberPointAdjust(Member.Id, adjustReason, type, adjustPoint.Value);

                var sb = new StringBuilder();
                sb.AppendLine($"会员：{Member.Name}");
                sb.AppendLine($"操作：{opr}{adjustPoint.Value}");
                // The "before" figure is the local Member value, while the remaining figure comes
                // from the API response.
                sb.AppendLine($"操作前积分：{Member.TotalPoint}   剩余积分：{result.TotalPoint}");

                await AlertDialog.ShowInfoMessage(sb.ToString());

                string msg = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[积分调整]操作,会员号为[{Member.Mobile}],调整操作为[{opr}],调整积分为[{adjustPoint.Value}]";

                WriteBizLog(LogAction.Update, ModuleKeyCode.member_table, msg);

                await Close(DialogResult.Close);
            }
        });
    }
}
