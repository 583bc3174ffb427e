/*
 * Handlers for the cashier page that start its actions by hand: running a module's menu action,
 * opening the refund, weighing, discount, bargain, gift, VIP, spec and sales dialogs, zeroing the
 * scale, switching continuous weighing, opening the barcode scale PDF, and recording transparent
 * events. They work on page state shared with the rest of the class, mainly hookItem,
 * selectedOrderItem, orderObject and loadBarSetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System.Web;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class Index : BasePage, IDisposable
    {
        /// <summary>
        /// Resolves hookItem.Module to a ModuleKeyCode, looks up that module's permission, and
        /// passes both to MenuAction, then re-renders so the action's changes show.
        /// </summary>
        private async Task AsyncTestKey()
        {
            // 测试功能
            var moduleKeyCode = ModuleKeyCode.SKU_COL_CLEAR;
            // TryParse always overwrites the initial value, so SKU_COL_CLEAR never reaches
            // MenuAction. A name that fails to parse does nothing, and numeric strings also parse.
            if (Enum.TryParse<ModuleKeyCode>(hookItem.Module, out moduleKeyCode))
            {
                // A module that parses as UNKONW is skipped, so no permission lookup or action
                // runs for it.
                if (moduleKeyCode != ModuleKeyCode.UNKONW)
                {
                    var modulePermission = PermissionUtils.GetModulePermission(moduleKeyCode);
                    await MenuAction(moduleKeyCode, modulePermission);
                    // 刷新页面
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// 测试退货
        /// </summary>
        /// <returns></returns>
        private async Task AsyncTestRefund(AuthVModel? authVModel)
        {
            await Refund();
        }

        /// <summary>
        /// 测试称重
        /// </summary>
        /// <returns></returns>
        private async Task AsyncTestWeight(AuthVModel? authVModel)
        {
            var b = await OpenWeightRoundDialog(selectedOrderItem);
        }

        private async Task AsyncTestDiscount(AuthVModel? authVModel)
        {
            var result = await OpenDiscountDialog(selectedOrderItem, authVModel);
        }

        private async Task AsyncTestBargain(AuthVModel? authVModel)
        {
            var result = await OpenBargainDialog(selectedOrderItem, authVModel, BargainSource.INPUT);
        }

        private async Task AsyncTestGift(AuthVModel? authVModel)
        {
            var result = await OpenGiftOrderItem(selectedOrderItem);
        }

        private async Task AsyncTestVip(AuthVModel? authVModel)
        {
            var l = await LoadVip();
        }

        private async Task AsyncTestSpec(AuthVModel? authVModel)
        {
            // Reads ProductExt from selectedOrderItem, so an item must be selected before this
            // runs.
            var t = await SelectSpecForm(selectedOrderItem, selectedOrderItem.ProductExt);
        }

        private async Task AsyncTestSales(AuthVModel? authVModel)
        {
            var r = await SelectSalesForm();
        }

        private async Task AsyncTestClear(AuthVModel? authVModel)
        {
            // ClearZero starts the zeroing, and the task below reads its outcome later.
            WeightUtils.Instance.ClearZero();
            // StartNew with an async delegate returns a Task<Task>. Awaiting it waits only for the
            // inner task to reach Task.Delay, so the handler returns at once while the delay and
            // logging run on.
            await Task.Factory.StartNew(AsyncTestClearTask);
        }
        private async Task AsyncTestClearTask()
        {
            // The 0.5 s wait comes before ClearZeroResult is read, so the log records whatever the
            // flag holds at that moment.
            await Task.Delay(500);//延迟0.5s执行
            var result = WeightUtils.Instance.ClearZeroResult ? "清零成功" : "清零失败";
            var msg = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[清零]操作,结果为:{result}";
            // Writes an operator log under WEIGHT_CLEAR that names the store, the worker and the
            // success or failure text.
            WriteBizLog(LogAction.OPERATOR, ModuleKeyCode.WEIGHT_CLEAR, msg);
        }


        /// <summary>
        /// 启动连续称重，将当前商品参加连续称重。
        /// </summary>
        /// <param name="authVModel"></param>
        private async Task AsyncTestContinueWeight(AuthVModel? authVModel)
        {
            // Toggles the switch, then empties the recorded items, so items weighed in the
            // previous mode are dropped whether the switch turns on or off.
            await Task.Run(async () =>
            {
                // 开启、关闭连续称重
                await OrderBusiness.ChangeWeightContinueSwitch();
                // 清空已记录的重量商品
                orderObject.WeightContinueItems = new List<OrderItem>();
            });
        }

        private async Task ContinueWeightTest(AuthVModel? authVModel)
        {
            // Clears the recorded items without touching the switch. The result text tells the
            // cashier to lift the current product and start continuous weighing again.
            orderObject.WeightContinueItems = new List<OrderItem>();
            result = "可拿下当前商品后重新进行连续称重！";
            await Task.CompletedTask;
        }

        /// <summary>
        /// 远视打开函数
        /// </summary>
        /// <param name="authVModel"></param>
        private async Task AsyncTestDistanceVision(AuthVModel? authVModel)
        {
            // 第一步,判断远视模块是否打开（不让用户打开或者用户可以自己在设置里面打开）
            var isGoon = await CheckVisionSetting();
            // Stops silently when CheckVisionSetting returns false.
            if (!isGoon)
                return;

            // 第二步,判断能否读取到远视链接，读不到报错
            if (string.IsNullOrEmpty(loadBarSetting.DistanceVisionSetting.DistanceVisionAddress))
            {
                ToastError($"远视条码秤", "请设置【远视条码秤地址】");
                return;
            }

            var url = loadBarSetting.DistanceVisionSetting.DistanceVisionAddress;
            // Only the lower-cased ending is checked. For example, "doc.PDF" passes, but
            // "doc.pdf?v=1" fails.
            if (!url.ToLower().EndsWith(".pdf"))
            {
                ToastError($"远视条码秤", "【远视条码秤地址】不是可以识别的.pdf地址，请检查配置");
                return;
            }

            // 验证完成，打开远视文档
            await base.OpenDistanceVision(new DistanceVisionDialogEntity()
            {
                Title = "远视",
                Url = url
            });
        }

        /// <summary>
        /// 打开TransparentEvent 非显示的页面内容。
        /// </summary>
        /// <param name="args"></param>
        private async Task AsyncTestTransparentEvent(TransparentEventArgs args)
        {
            // 检查是否重复触发
            if (orderObject.TransparentEvents.Any(x => x.Type == args.Type))
                return;
            TransparentEvents.Add(args);
        }

        private async Task AsyncTestVisibleTransparentEvent(AuthVModel arg)
        {
            // Loads only the "ProductAd" event type.
            await loadTransparentEvent(new List<string>() {"ProductAd"});
            await Task.CompletedTask;
        }

        private async Task AsyncLoopTransparentEvent(TransparentEventArgs args)
        {
            // Keeps one event for each Type, so a repeat of a Type already in
            // orderObject.TransparentEvents is ignored.
            if (orderObject.TransparentEvents.Any(x => x.Type == args.Type))
                return;
            orderObject.TransparentEvents.Add(args);
            await Task.CompletedTask;
        }
    }
}
