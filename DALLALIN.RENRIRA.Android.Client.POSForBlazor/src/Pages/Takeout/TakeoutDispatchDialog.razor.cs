/*
 * Collects dispatch details for a takeout or group-buy order and submits them to the dispatch API.
 * Initialization builds the list of eligible dispatch workers and copies the order's address.
 * Submit checks the connection, the tracking number and the chosen worker, then sends the call
 * that matches the order's runtime type. A successful status closes the dialog with
 * DialogResult.Yes; otherwise the server message is shown and the dialog stays open.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using Microsoft.JSInterop;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Takeout
{
    public partial class TakeoutDispatchDialog : BaseDialog<DialogResult>
    {
        [Parameter]
        public BaseEntity Order { get; set; }
        /// <summary>
        /// Only 0 maps to "自提" in Submit; any other value, including this initial 5, maps to "快递".
        /// </summary>
        int expressType = 5;

        IEnumerable<SelectedItem> workerItems;
        string workerId;
        string expressNo;
        string address;
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
                await JSRuntime.InvokeVoidAsync("initTable");
        }
        protected override async Task OnInitializedAsync()
        {
            // Only workers whose Type string contains "1" can be chosen, and a lone match is
            // preselected.
            var workdd = BusinessDataCache.Cache.Workers.FindAll(t => t.Type.Contains("1"));
            if (workdd.Count == 1)
            {
                workerId = workdd.FirstOrDefault()?.Id;
            }
            workerItems = workdd.Select(t => new SelectedItem { Value = t.Id, Text = t.Name });
            // Address stays null unless Order is a TakeoutOrder or a GroupbyOrder.
            if (Order is TakeoutOrder aa)
            {
                address = aa.Address;
            }
            if (Order is GroupbyOrder vv)
            {
                address = vv.Address;
            }
            await base.OnInitializedAsync();
        }
        public override async Task Submit()
        {
            if (!BusinessConsts.Online)
            {
                await AlertDialog.ShowErrorMessage("网络异常，请检查网络");
                return;
            }
            // Example: with expressType 5 the name sent is "快递".
            var expressName = expressType == 0 ? "自提" : "快递";
            if (string.IsNullOrWhiteSpace(expressNo))
            {
                await AlertDialog.ShowErrorMessage("请输入快递单号");
                return;
            }
            if (string.IsNullOrWhiteSpace(workerId))
            {
                await AlertDialog.ShowErrorMessage("请选择发货人");
                return;
            }
            // If the id is not in the cache, worker is null and a null worker number is sent.
            var worker = BusinessDataCache.Cache.Workers.Find(t => t.Id == workerId);
            await base.Invoke(async () =>
            {
                // The tip labels the log entry if dispatch throws, and the trade number is
                // appended below.
                string tips = Order is TakeoutOrder ? "微店订单发货" : "拼团订单发货";
                try
                {
                    if (Order is TakeoutOrder torder)
                    {
                        tips += " 单号：" + torder.TradeNo;
                        await TakeoutOrderDispatch(torder.Id, expressName, expressNo, workerId, worker?.No);
                    }
                    else if (Order is GroupbyOrder greoder)
                    {
                        tips += " 单号：" + greoder.TradeNo;
                        await GroupbyOrderDispatch(greoder.Id, expressName, expressNo, workerId, worker?.No);
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage("不支持的订单类型");
                    }
                }
                catch (Exception ex)
                {
                    // Logs the failure with the order kind and trade number, then rethrows.
                    LogUtil.Error(ex, tips + " 发货失败");
                    throw ex;
                }
            }, null, async () =>
            {
                // Closes the loading overlay that the dispatch helpers open before their API call.
                await AlertDialog.ClosingLoading();
            });
        }

        private async Task GroupbyOrderDispatch(string orderId, string expressName, string expressNo, string workerId, string workerNo)
        {
            await AlertDialog.ShowLoading("处理中...");
            Dictionary<string, object> result = await new TakeoutApi().GroupbyOrderDispatch(orderId, expressName, expressNo, workerId, workerNo);
            // Group-buy dispatch treats status "0" as success, unlike takeout dispatch. If the
            // reply has neither "msg" nor "message", nothing is shown.
            if (result["status"].ToString().Equals("0"))
                await this.Close(DialogResult.Yes);
            else if (result.ContainsKey("msg"))
                await AlertDialog.ShowErrorMessage(ObjectExtend.ToStr(result["msg"]));
            else if (result.ContainsKey("message"))
                await AlertDialog.ShowErrorMessage(ObjectExtend.ToStr(result["message"]));
        }

        private async Task TakeoutOrderDispatch(string orderId, string expressName, string expressNo, string workerId, string workerNo)
        {
            await AlertDialog.ShowLoading("处理中...");
            Dictionary<string, object> result = await new TakeoutApi().TakeoutOrderDispatch(orderId, expressName, expressNo, workerId, workerNo);
            // Takeout dispatch treats status "1" as success. A reply with no "status" key throws,
            // and Submit logs and rethrows that error.
            if (result["status"].ToString().Equals("1"))
                await this.Close(DialogResult.Yes);
            else if (result.ContainsKey("msg"))
                await AlertDialog.ShowErrorMessage(ObjectExtend.ToStr(result["msg"]));
            else if (result.ContainsKey("message"))
                await AlertDialog.ShowErrorMessage(ObjectExtend.ToStr(result["message"]));
        }

    }
}
