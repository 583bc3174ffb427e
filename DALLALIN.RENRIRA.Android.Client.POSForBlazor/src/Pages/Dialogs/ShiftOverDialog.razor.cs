/*
 * Closes out the current cash shift from a dialog. Initialization loads shift data into a single
 * OverShiftBusiness instance, and later calls reuse it for the shift id, the close-out and the
 * ticket. OverShift runs three checks in order and stops at the first one that blocks: an
 * unfinished order, held orders (checked only when a line setting is "1"), and refunded orders in
 * this shift, which need user confirmation. It then runs a permission check, closes the shift,
 * prints the ticket, runs two upload jobs and closes the dialog with Yes. PrintTicket prints a
 * preview ticket without closing the shift.
 */
using System.Diagnostics.CodeAnalysis;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Tasks;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Dialogs
{
    public partial class ShiftOverDialog : BaseDialog<DialogResult>
    {
        [NotNull] private string? memo;

        private decimal amount;

        private OverShiftBusiness service;

        private bool isShifting;

        /// <summary>
        /// Starts true and turns false only after the shift data has been loaded.
        /// </summary>
        private bool isLoading = true;

        protected override async Task OnInitializedAsync()
        {
            service = new OverShiftBusiness();
            await Invoke(async () =>
            {
                await service.GetShiftOverData();
            });
            isLoading = false;
            await base.OnInitializedAsync();
        }

        public async Task OverShift()
        {
            //判断未完结订单
            OrderObject order = OrderBusiness.Instance.LoadUnFinishedOrder();
            // An order blocks the handover only if it exists, has items and is not completed, so
            // an empty leftover order does not block.
            if (order != null && !order.Items.IsNullOrEmpty() && order.OrderStatus != OrderStatus.已完成)
            {
                await AlertDialog.ShowErrorMessage("订单未完成,不允许交班！");
                return;
            }
            //判断会话挂单
            string? have_order_temp_cannot_shift = BusinessDataCache.Cache.GetLineSalesSetting("have_order_temp_cannot_shift");
            int upOrderGdNum = 0;
            // UpdateGdNum runs only when the setting equals "1"; otherwise upOrderGdNum stays 0
            // and the held-order check passes.
            if (!string.IsNullOrEmpty(have_order_temp_cannot_shift) && have_order_temp_cannot_shift.Equals("1"))
            {
                upOrderGdNum = await OrderBusiness.Instance.UpdateGdNum();
            }
            if (upOrderGdNum > 0)
            {
                await AlertDialog.ShowErrorMessage("当前存在挂单,不允许交班！");
                return;
            }

            //判断退款订单
            List<OrderObject>? refInvalidOrers = null;
            refInvalidOrers = await OrderBusiness.Instance.Query<OrderObject>();
            // Keeps only refunded orders whose ShiftId matches the shift loaded in
            // OnInitializedAsync.
            refInvalidOrers = refInvalidOrers?.Where(x => x.OrderStatus == OrderStatus.已退单 && x.ShiftId == service.Shift?.Id)?.ToList();
            if (refInvalidOrers != null && refInvalidOrers.Any())
            {
                var confirm = await AlertDialog.ShowConfirm("当前交班订单中存在需要核销退款的订单，可能导致后台收银数据统计误差（可前往交易查询-销售流水 查看待核销的退款单），是否继续交班？", "提示", true, true, Size.Small, "确认", "取消");
                if (confirm != DialogResult.Yes) return; ;
            }

            // Raised for the whole authorized close-out, then reset both in the Invoke callback
            // and after CheckAuthz returns.
            isShifting = true;
            await CheckAuthz(ModuleKeyCode.交班, async a =>
            {
                await Invoke(async () =>
                {
                    ShiftOverTicket ticket = await service.OverShift(memo, amount);
                    await PrintHelper.PrintShiftTicket("交班单", ticket);
                    // The flag is set before the two upload jobs are executed.
                    BusinessConsts.UploadData4ShiftOverTicket = true;
                    await JobManager.GetJob(typeof(LowerLevelUploadJob))?.Execute();
                    await JobManager.GetJob(typeof(OrderUploadJob))?.Execute();
                    await Close(DialogResult.Yes);
                }, null, () =>
                {
                    isShifting = false;
                    return Task.CompletedTask;
                });
            });
            isShifting = false;
        }

        private async Task PrintTicket()
        {
            // BuildTicket returns a tuple, and only its first item, the ticket, is used; no shift
            // state is closed here.
            var ticket = (await service.BuildTicket(memo, amount)).Item1;
            if (await PrintHelper.PrintShiftTicket("交班单(预打印)", ticket))
            {
                await AlertDialog.ShowInfoMessage("打印成功！");
            }
        }
    }
}
