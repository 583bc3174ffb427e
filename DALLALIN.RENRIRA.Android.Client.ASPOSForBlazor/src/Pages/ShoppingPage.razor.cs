/*
 * Runs the shopping screen for an order that is already in progress. It resumes the unfinished
 * order, adds products from scanned or typed barcodes and scale labels, and prices each row with
 * promotions, member level pricing and plus pricing. It settles by scan payment, with polling, or
 * by a manual check against earlier pay logs. Scanner input enters through OnScanCallback and is
 * routed by the drawer flags. Product adds run DoInsert, AddGridRowWithQuantity, AddGridRow4Spec,
 * then the zero-price and merge checks, and end in AddGridRow. The methods share orderObject and
 * selectedOrderItem, so the row one step selects is the row later clerk and bundle logic act on.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Dialogs;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using VelviNix;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Linq;
using BootstrapBlazor.Components;


namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Pages
{
    /// <summary>
    /// Reached at the /shopping route. OnInitializedAsync resumes the stored unfinished order.
    /// Opening this route without one shows an error and sends the user to the start screen.
    /// </summary>
    [Route("/shopping")]
    public class ShoppingPgae : BaseOrderPage
    {
        /// <summary>
        /// Attribute name that BuildRenderTree and RenderGoodsList add to every element and markup
        /// fragment they build, so that style rules keyed on this attribute match the hand-built
        /// markup.
        /// </summary>
        private const string CssScope = "b-bzmptuarhv";

        /// <summary>
        /// Resolves scanned text into a result that CheckQrAuth tests for being a worker code or an
        /// authorisation code. Cancelling an order and the manual check both depend on it.
        /// </summary>
        [Inject] private QrCodeService QrCodeService { get; set; }
        /// <summary>
        /// Categories allowed for sale are read once when the page is created. An unset value gives
        /// an empty list, which turns category blocking off.
        /// </summary>
        private List<string> selectedCategoryIds = JsonConvert.DeserializeObject<List<string>>(BusinessDataCache.Cache.GlobalConfigStringValue("CategorySettingShowIds")) ?? new List<string>();
        /// <summary>
        /// Used by DoMemberLogin to look up a member from the entered or scanned value. ApplyMember
        /// reads member levels through MemberBusiness.Instance directly rather than through this
        /// property.
        /// </summary>
        private MemberBusiness MemberBusiness { get; set; } = MemberBusiness.Instance;
        /// <summary>
        /// Read once when the page is created, with true as the default. DoCheckOut copies it onto
        /// the order as IsPrint just before finishing, so a setting change reaches only a new page
        /// instance.
        /// </summary>
        private bool enableTicketPrint = BusinessDataCache.Cache.GlobalConfigBoolValue("ticketPrintEnable", true);

        /// <summary>
        /// Both drawer references are filled by the reference captures in BuildRenderTree. They
        /// stay null until the first render, and DoSettle and OnSelectedPayMode call Open and Close
        /// on them.
        /// </summary>
        private PayModeDrawer _refPayModeDrawer;
        private ScanPayDrawer _refOnlinePayDrawer;

        /// <summary>
        /// Snapshot of the order taken with DeepCloneByEmit just before a payment or a manual
        /// check. The error handlers in OnScanCallback put it back as orderObject and write it to
        /// the power-off order file.
        /// </summary>
        private OrderObject orderCopyBeforeSettle;
        /// <summary>
        /// Row count seen at the previous render. OnAfterRenderAsync compares the current count
        /// with it to decide whether to scroll the goods list to the bottom.
        /// </summary>
        private int lastOrderItemCount;

        /// <summary>
        /// Toggled by ShowMemberOrAdd when a member with a default card is already on the order.
        /// </summary>
        private bool IsShowMemberInfo { get; set; }
        /// <summary>
        /// True while the worker authorisation drawer is open. OnScanCallback then sends the next
        /// scan to WorkerAuth instead of treating it as a product or payment code.
        /// </summary>
        private bool IsCancelOrder { get; set; }
        /// <summary>
        /// Written by the pay mode drawer through its IsOpenChanged callback in BuildRenderTree.
        /// </summary>
        private bool IsSelectPayMode { get; set; }
        /// <summary>
        /// Written by the scan pay drawer through IsOpenChanged. While it is true, OnScanCallback
        /// treats the next scan as a payment code for SelectedPayMode.
        /// </summary>
        private bool IsScanPay { get; set; }

        /// <summary>
        /// Holds only the pay mode number chosen in OnSelectedPayMode. AddPay switches on that
        /// number and reads no other field of it.
        /// </summary>
        private PayMode SelectedPayMode { get; set; }

        /// <summary>
        /// 是否属于商品设置关联
        /// </summary>
        private bool _contactToMainProduct = false;
        /// <summary>
        /// Set in OnInitializedAsync from the steelyard unit setting. When true, steelyard weights
        /// read from 13- and 18-digit scale labels are doubled and rounded to 3 places.
        /// </summary>
        private bool _weightResult2UnitJin = false;
        protected override async Task OnInitializedAsync()
        {
            _weightResult2UnitJin = BusinessDataCache.Cache.GlobalConfigBoolValue("steelyard_unit_use_jin", false);
            // Resumes the unfinished order. Without one, the page sends the user back to the start
            // screen.
            var order = orderBusiness.LoadUnFinishedOrder();
            if (order == null)
            {
                await AlertDialog.ShowErrorMessage("找不到任何订单");
                // NavigateTo does not end this method. orderObject is not assigned and BagProducts
                // stays null in this branch, and base.OnInitializedAsync still runs below.
                NavigationManager.NavigateTo("start", false);
            }
            else
            {
                orderObject = order;
                // A member stored on the resumed order is applied again. This clears and
                // recomputes member pricing on every row, and MemberDefaultSales may set or clear
                // the clerk.
                if (orderObject.Member != null)
                {
                    await ApplyMember(orderObject.Member);
                }

                // Bag products are loaded once here and passed to the bag dialog each time
                // ShowBagDialog opens it.
                BagProducts = ProductBusiness.Instance.QueryBagProduct();
            }

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Pending clerk set by SelectSalesForm. Once it is set, RefreshSales applies it again
        /// after each AddGridRow, and no code on this page sets it back to null.
        /// </summary>
        private DALLALIN.RENRIRA.Android.Model.Worker salesTemp = null;

        /// <summary>
        /// Filled in OnInitializedAsync only when an unfinished order exists. ShowBagDialog passes
        /// it to the dialog as the BagProducts parameter.
        /// </summary>
        private List<ProductExt> BagProducts { get; set; }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender)
            {
                // A null order or a null item list counts as zero rows, so clearing the order does
                // not throw here.
                var orderItemCount = orderObject?.Items?.Count ?? 0;
                // Scrolls to the bottom only when the row count grew, so quantity changes do not
                // move the list.
                if (orderItemCount > lastOrderItemCount)
                {
                    await JSRuntime.InvokeVoidAsync("scrollBottom", "goods-list");
                }

                // Saved after every later render, also when rows were removed. The next add is
                // then compared with the lower count and still scrolls.
                lastOrderItemCount = orderItemCount;
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Opens a numeric input dialog for the clerk number. The dialog's OnSubmit callback
        /// returns the bool from DoSetSaleWorker for each entered value.
        /// </summary>
        private async Task ShowSaleWorkerDialog()
        {
            await AlertDialog.ShowDialog<IntNoKeyboardDialog, DialogResult>(new DialogCompOption()
            {
                Title = "选择导购",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>()
                {
                    {"PlaceHolder", "请输入导购员编号"},
                    {"OnSubmit", new Func<string, Task<bool>>(async (string val) =>
                    {
                        return await DoSetSaleWorker(val);
                    })},
                }
            });
        }

        /// <summary>
        /// Calling SettingSaleMan with no worker clears the clerk from the selected row, and from
        /// the order header under sales type 1, then refreshes the whole grid. Declining the
        /// confirmation changes nothing.
        /// </summary>
        private async Task CancelSaleWorker()
        {
            await Invoke(async () =>
            {
                var r = await AlertDialog.ShowConfirm("是否确定取消导购", "操作提示", true, true, Size.Small, "确认", "取消");
                if (r == DialogResult.Yes)
                {
                    await SettingSaleMan();
                }

                return orderObject;
            });
        }

        /// <summary>
        /// Refuses an empty number, then looks the worker up in the cached worker list by exact No.
        /// The result is true only when Invoke hands back a non-null order.
        /// </summary>
        private async Task<bool> DoSetSaleWorker(string workerNo)
        {
            return await Invoke(async () =>
            {
                ThrowMsgExIF(workerNo.IsNullOrEmpty(), "导购员编号不能为空");
                // Takes the first cached worker with this number when numbers repeat.
                var sYuan= BusinessDataCache.Cache.Workers.FirstOrDefault(o => o.No == workerNo);
                ThrowMsgExIF(sYuan == null, "该导购员找不到");
                await SettingSaleMan(sYuan);
                return orderObject;
            }) != null;
        }

        /// <summary>
        /// Only raises the flag. The WorkerAuthDrawer opens from IsOpen on the next render, and the
        /// cancellation itself waits for a worker code scanned through OnScanCallback.
        /// </summary>
        private Task ShowCancelOrderDialog()
        {
            IsCancelOrder = true;
            return Task.CompletedTask;
        }

        private async Task WorkerAuth(string scanValue)
        {
            await Invoke(async () =>
            {
                // The order is cleared only after a valid worker code and a confirmation. The
                // drawer flag is reset whether or not the shopper confirms. An invalid code throws
                // first, so in that case the flag is left set.
                CheckQrAuth(scanValue);
                var r = await AlertDialog.ShowConfirm("取消交易将清空商品列表", "操作提示", true, true, Size.Small, "确认", "取消");
                if (r == DialogResult.Yes)
                {
                    DoCancelOrder();
                }
                IsCancelOrder = false;
            });
        }

        /// <summary>
        /// The stored unfinished order is cancelled before the field is cleared. The markup and
        /// OnAfterRenderAsync read orderObject through null checks, so a render after this does not
        /// fail.
        /// </summary>
        private void DoCancelOrder()
        {
            orderBusiness.CancelUnFinishedOrder();
            orderObject = null;
            NavigationManager.NavigateTo("start", false);
        }

        /// <summary>
        /// With a member that has a default card, this only toggles the info flag. Otherwise it
        /// opens the member login dialog. Both member areas in the footer call this handler.
        /// </summary>
        private async Task ShowMemberOrAdd()
        {
            if (orderObject?.Member?.DefaultCard != null)
            {
                IsShowMemberInfo = !IsShowMemberInfo;
            }
            else
            {
                await AlertDialog.ShowDialog<IntNoKeyboardDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "会员登录",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        {"PlaceHolder", "支持手输、扫电子会员码"},
                        {"OnSubmit", new Func<string, Task<bool>>(async (string val) =>
                        {
                            return await DoMemberLogin(val);
                        })},
                    }
                });
            }
        }

        /// <summary>
        /// Refuses an empty value, then looks the member up with flags true and false. A member
        /// without a default card is refused before ApplyMember, so it is not applied to the order
        /// here.
        /// </summary>
        private async Task<bool> DoMemberLogin(string val)
        {
            return await InvokeInLoading(async () =>
            {
                ThrowMsgExIF(val.IsNullOrEmpty(), "请输入电子会员码");
                // The entered value can be typed or scanned, and it is passed to GetMember
                // unchanged.
                var member = await this.MemberBusiness.GetMember(val, true, false);
                ThrowMsgExIF(member.DefaultCard == null, "当前会员没有卡");
                await ApplyMember(member);
                return orderObject;
            }) != null;
        }

        /// <summary>
        /// The dialog returns the chosen bag product, or null when it closes without a choice. The
        /// bag is added by its barcode through Insert, the same path a scanned barcode takes.
        /// </summary>
        private async Task ShowBagDialog()
        {
            var scanValue = await AlertDialog.ShowDialog<BagDialog, ProductExt>(new DialogCompOption()
            {
                Title = "添加购物袋",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>()
                {
                    {"BagProducts", BagProducts}
                }
            });
            if (scanValue != null)
            {
                await Insert(scanValue.BarCode);
            }
        }
        
        /// <summary>
        /// Typed barcodes go through Insert, so they get the same scale-label parsing, category
        /// rules and stock checks as scanned ones.
        /// </summary>
        private async Task ShowBarCodeDialog()
        {
            await AlertDialog.ShowDialog<IntNoKeyboardDialog, DialogResult>(new DialogCompOption()
            {
                Title = "手动输入商品条码",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>()
                {
                    {"PlaceHolder", "请输入商品包装上的条形码"},
                    {"OnSubmit", new Func<string, Task<bool>>(async (string val) =>
                    {
                        return await Insert(val);
                    })},
                }
            });
        }

        /// <summary>
        /// BeforeSettle validates the order first. A thrown message ends the Invoke body before the
        /// pay mode drawer opens.
        /// </summary>
        private async Task DoSettle()
        {
            await Invoke(async () =>
            {
                await BeforeSettle();

                await _refPayModeDrawer.Open();
            });
            
        }

        /// <summary>
        /// 添加支付记录
        /// </summary>
        /// <param name="mode"></param>
        /// <exception cref="MsgException"></exception>
        private async Task AddPay(PayMode mode, string inputVal = "")
        {
            // A null mode throws here, before mode.No is read by the switch.
            ThrowMsgExIF(mode == null, "支付方式不能为空");
            //根据支付方式No进行转发
            switch (mode.No)
            {
                case "02":
                    ThrowMsgEx("暂不支持会员卡支付");
                    break;
                case "0405":
                    //检测留痕记录
                    if (!await CheckIsNeedPay()) //已有支付成功记录
                    {
                        // CheckIsNeedPay returns false only after PaySuccessCallback has already
                        // run for an earlier log, so nothing more is charged here.
                        break;
                    }
                    await OnlinePay(inputVal);
                    break;
                default:
                    ThrowMsgEx("未支持的支付方式[" + mode.No + "]");
                    break;
            }
        }
        
        /// <summary>
        /// 聚合-扫码支付
        /// </summary>
        /// <param name="inputVal"></param>
        private async Task OnlinePay(string inputVal)
        {
            ThrowMsgExIF(inputVal.IsNullOrEmpty(), "请扫描或输入付款码...");
            var payMode = GetPayMode(inputVal);
            ThrowMsgExIF(payMode == null, "请出示微信或支付宝付款码");

            // A new snowflake id is made for each attempt and passed as the pay log id.
            // OnPayFailed and OnPaySuccess later update the log by the id the result carries.
            var payLogId = SnowFlakeUtil.GetId().ToString();
            // The amount sent is ReceivableAmount. PaySuccessCallback later requires the paid
            // amount to equal this exact value.
            var result = await OnLinePayBusiness.Instance.OnLinePay(OnLinePayBusTypeEnum.销售, orderObject.TradeNo,
                payLogId, inputVal, orderObject.ReceivableAmount, payMode);

            if (result.Status == OrderStaus.PaySuccess)
            {
                await OnPaySuccess(result);
            }
            else if (result.IsNeedQuery)
            {
                // The info message is awaited before polling starts, so the first query waits
                // until it closes.
                await AlertDialog.ShowInfoMessage("查询支付结果");
                await OnPayQuery(result.OnlinePayLogId);
            }
            else
            {
                await OnPayFailed(result);
            }
        }
        
        /// <summary>
        /// 微信支付查询
        /// </summary>
        /// <param name="onlinePayLogId"></param>
        /// <returns></returns>
        private async Task OnPayQuery(string onlinePayLogId)
        {
            // The timeout counts tries, not seconds. With an interval of 1, each try waits 1000 ms
            // before querying, so the two match.
            var _queryTimeout = 60;
            int _leaveTimes;
            var _queryInterval = 1;
            _leaveTimes = _queryTimeout;
            // Polls once a second for up to 60 tries, which is about one minute. It ends on
            // success, on a result that needs no more querying, or when the tries run out. A
            // timeout is reported through OnPayFailed, which throws.
            await Task.Run(async () =>
            {
                // The loop ends only through the three branches below. A result that still needs a
                // query before the tries run out loops again. An exception thrown by OnPayFailed
                // leaves the loop and is rethrown by the awaited Task.Run.
                bool isGoOn = true;
                while (isGoOn)
                {
                    await Task.Delay(_queryInterval * 1000);
                    // The counter goes down before the query, so the 60th query is the last one.
                    // Its result is still checked for success before the timeout branch is
                    // reached.
                    _leaveTimes--;
                    var res = await OnLinePayBusiness.Instance.OnLinePayQuery(onlinePayLogId);
                    // The log id is written to the console on every try, which traces each poll of
                    // one payment.
                    System.Console.WriteLine($"OnPayQuery，onlinePayLogId:{onlinePayLogId}");
                    if (res.Status == OrderStaus.PaySuccess)
                    {
                        await OnPaySuccess(res);
                        isGoOn = false;
                    }
                    else if (!res.IsNeedQuery)
                    {
                        await OnPayFailed(res);
                        isGoOn = false;
                    }
                    else if (_leaveTimes <= 0) //超时没有查询到结果
                    {
                        await OnPayFailed(res);
                        isGoOn = false;
                    }
                }

            });
        }
        
        /// <summary>
        /// 支付失败,退出界面，刷新支付按钮 
        /// </summary>
        /// <param name="payResult"></param>
        private async Task OnPayFailed(OnlinePayResultVModel payResult)
        {
            // Writes the log id, status and message to the console before the log is updated or
            // the error is thrown.
            System.Console.WriteLine(
                $"OnPayFailed，onlinePayLogId:{payResult.OnlinePayLogId},status:{payResult.Status},msg:{payResult.PayMsg}");

            // Only final results mark the log as Failure. A log that is still Paying or WaitInput
            // stays open, so CheckIsNeedPay and ManualCheck can query it again later.
            if (!new List<OrderStaus>() { OrderStaus.Paying, OrderStaus.WaitInput }.Contains(payResult.Status))
            {
                await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(payResult.OnlinePayLogId,
                    OnLinePayPayStatusEnum.失败, payResult.PayMsg);
            }

            // Always throws. Callers treat this as the end of the payment attempt, and the
            // caller's error handler restores the order copy.
            ThrowMsgEx("支付失败，异常：" + payResult.PayMsg);
        }

        /// <summary>
        /// 支付成功，退出界面，添加收款记录，增加留痕记录,请求核销,查询支付状态并判断是否成功
        /// </summary>
        /// <param name="payResult"></param>
        private async Task OnPaySuccess(OnlinePayResultVModel payResult)
        {
            System.Console.WriteLine($"OnPaySuccess，onlinePayLogId:{payResult.OnlinePayLogId}");

            await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(payResult.OnlinePayLogId,
                OnLinePayPayStatusEnum.成功, payResult.PayMsg, payResult.ThirdPayNo);
    
            var scanPayResult = GetScanPayResult(payResult);
            
            await PaySuccessCallback(scanPayResult);
        }

        /// <summary>
        /// Maps an online pay result field by field. IsSucc is true only for PaySuccess, and
        /// AddMPayType adds a record only when it is set. The third-party number fills both
        /// ChannelNo and VoucherNo, and PayChannel is one fixed enum value.
        /// </summary>
        private ScanPayResult GetScanPayResult(OnlinePayResultVModel payResult)
        {
            return new ScanPayResult()
            {
                OnlinePayLogId = payResult.OnlinePayLogId,
                IsSucc = payResult.Status ==  OrderStaus.PaySuccess,
                StatusDesc = payResult.PayMsg,
                TradeNo = payResult.BusNo,
                PayNo = payResult.PayNo,
                PaidAmount = payResult.PayAmount,
                PayChannel = PayChannelEnum.聚好付, 
                PayType = payResult.PayMode.No,
                ChannelNo = payResult.ThirdPayNo,
                VoucherNo = payResult.ThirdPayNo,
                PayTime = payResult.PayTime,
            };
        }

        /// <summary>
        /// 根据付款码前缀判断支付方式
        /// </summary>
        private PayMode GetPayMode(string authCode)
        {
            // Stays null unless one of the listed prefixes matches. OnlinePay then throws its
            // message asking for a wallet payment code.
            PayMode mode = null;
            // Codes shorter than 16 characters, or with an unlisted two-digit prefix, return null,
            // which the caller reports as an unsupported code.
            if (!string.IsNullOrEmpty(authCode) && authCode.Length >= 16)
            {
                // The first two digits choose the wallet pay mode.
                switch (authCode.Substring(0, 2))
                {
                    case "10":
                    case "11":
                    case "12":
                    case "13":
                    case "14":
                    case "15":
                    case "16":
                    case "17":
                    case "18":
                    case "19":
                    {
                        // Prefixes 10 to 19 map to cached pay mode 05. The caller's null check
                        // handles the case where the cache gives no mode.
                        mode = BusinessDataCache.Cache.GetPayMode("05");
                        break;
                    }
                    case "30":
                    case "25":
                    case "26":
                    case "27":
                    case "28":
                    case "29":
                    {
                        // Prefixes 25 to 30 map to cached pay mode 04. These two mode numbers are
                        // also the only ones CheckIsNeedPay and ManualCheck look for in pay logs.
                        mode = BusinessDataCache.Cache.GetPayMode("04");
                        break;
                    } 
                }
            }
            return mode;
        }

        private async Task<bool> CheckIsNeedPay()
        {
            // The default is true. Pay again unless an earlier log for this trade is already paid,
            // or an open offline log queries as paid.
            var isNeedPay = true;
            // Loads this trade's sale pay logs, then drops failed logs and those of other pay
            // types, so a failed attempt does not hold back a new payment.
            var payLogs =
                (await OnLinePayLogBusiness.Instance.QueryPayLogRecord(OnLinePayBusTypeEnum.销售,orderObject.TradeNo))
                .Where(x =>
                    x.PayStatus !=  OnLinePayPayStatusEnum.失败 && (x.PayTypeNo == "05" ||
                                                                       x.PayTypeNo == "04"))
                .ToList();
            if (!payLogs.IsNullOrEmpty())
            {
                // When several success logs exist, only the first one is used to finish the order.
                var paySuccessLog = payLogs.Where(x => x.PayStatus == OnLinePayPayStatusEnum.成功).FirstOrDefault();
                if (paySuccessLog == null)
                {
                    // Only an Initial log whose quote status is Offline is queried again. Other
                    // open logs do not block a new payment.
                    var isWaitingPay = payLogs.Where(x =>
                        x.PayStatus == OnLinePayPayStatusEnum.初始 &&
                        x.QuoteStatus == OnlinePayQuoteStatusEnum.Offline).FirstOrDefault();
                    if (isWaitingPay != null)
                    {
                        var res = await DoCheckOnlineForOnlinePay(isWaitingPay);
                        isNeedPay = !res;
                    }
                }
                else
                {
                    // The order is finished from the stored success log through
                    // PaySuccessCallback, with no new query to the pay service.
                    var scanPayResult = OnLinePayLogBusiness.Instance.TransPaylog2ScanPay(paySuccessLog);
                    await PaySuccessCallback(scanPayResult);
                    isNeedPay = false;
                }
            }

            return isNeedPay;
        }

        /// <summary>
        /// 手动核销 
        /// </summary>
        private async Task<bool> ManualCheck()
        {
            var isSuccess = false;
            var payLogs =
                (await OnLinePayLogBusiness.Instance.QueryPayLogRecord(OnLinePayBusTypeEnum.销售,orderObject.TradeNo))
                .Where(x => x.PayTypeNo == "05" || x.PayTypeNo == "04")
                .ToList();
            if (!payLogs.IsNullOrEmpty())
            {
                var paySuccessLog = payLogs.Where(x => x.PayStatus == OnLinePayPayStatusEnum.成功).FirstOrDefault();
                if (paySuccessLog == null)
                {
                    foreach (var opayLog in payLogs)
                    {
                        // DoCheckOnlineForOnlinePay finishes the order itself when the query
                        // reports success, so this loop only records the result and stops.
                        if (await DoCheckOnlineForOnlinePay(opayLog))
                        {
                            isSuccess = true;

                            break;
                        }

                        // Short pause between queries when several logs are checked one after
                        // another.
                        await Task.Delay(100);
                    }
                }
                else
                {
                    var scanPayResult = OnLinePayLogBusiness.Instance.TransPaylog2ScanPay(paySuccessLog);
                    await PaySuccessCallback(scanPayResult);
                    isSuccess = true;
                }
            }
            else
            {
                // Having no log at all is an error, not a plain false result.
                ThrowMsgEx("没有支付记录");
            }

            return isSuccess;
        }

        /// <summary>
        /// 聚合支付手动核销
        /// </summary>
        /// <param name="log"></param>
        private async Task<bool> DoCheckOnlineForOnlinePay(OnLinePayLog log)
        {
            var onlinePayLogId = log.Id;
            var result = await OnLinePayBusiness.Instance.OnLinePayQuery(onlinePayLogId);
            System.Console.WriteLine($"DoCheckOnlineForOnlinePay，onlinePayLogId:{onlinePayLogId}，status:{result.Status},msg:{result.PayMsg}");
            // Only PaySuccess and PayFailure update the log. Any other status leaves it as it is
            // and returns false.
            if (result.Status == OrderStaus.PaySuccess)
            {
                // The updated log is used to build the pay result, so the third-party number set
                // here is carried into the order's pay record.
                log = await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(result.OnlinePayLogId,
                    OnLinePayPayStatusEnum.成功,
                    result.PayMsg, result.ThirdPayNo);
                var scanPayResult = OnLinePayLogBusiness.Instance.TransPaylog2ScanPay(log);
                await PaySuccessCallback(scanPayResult);

                return true;
            }
            else if (result.Status == OrderStaus.PayFailure)
            {
                // A final failure is written to the log, so the next CheckIsNeedPay filters this
                // log out.
                await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(result.OnlinePayLogId,
                    OnLinePayPayStatusEnum.失败, result.PayMsg);
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 支付结果
        /// </summary>
        /// <param name="data"></param>
        /// <exception cref="MsgException"></exception>
        private async Task PaySuccessCallback(ScanPayResult data)
        {
            // The amount paid must exactly equal the amount receivable. A partial or over payment
            // stops here, before any pay record is added or the order is finished.
            ThrowMsgExIF(data.PaidAmount != orderObject.ReceivableAmount,
                $"核销失败！金额不一致！待核销金额为{orderObject.ReceivableAmount}元，支付金额为{data.PaidAmount}元");

            // Order matters here. The pay record is added first, then line amounts are
            // recalculated (when real-amount pricing is on), then totals, and only then is the
            // order finished. Finishing reads the totals computed before it.
            await AddMPayType(data); //添加支付记录自动处理

            // The line amounts are recalculated only when the cached setting asks for pricing by
            // the amount actually received. Otherwise the lines keep their current amounts and
            // only order totals change.
            if (BusinessDataCache.Cache.PayRealAmount()) //如果是根据实收金额计算
            {
                OrderBusiness.Calculate(orderObject); //计算明细实收
            }

            CalculateOrderPays(); //计算订单总实收金额

            // If finishing fails, DoCheckOut throws and the quote status below is not updated. The
            // caller's error handler then restores the order snapshot.
            await DoCheckOut(); //调用平台结账接口//结账保存到本地数据库中

            //还是要调一下退款+核销的接口，处理一下关联关系
            await OnLinePayLogBusiness.Instance.UpdatePayLogQuoteStatus(new OnlinePayQuoteVModel()
            {
                OnlinePayLogId = data.OnlinePayLogId,
                QuotePayNo = data.PayNo, //和支付payNo一致
                QuoteTradeNo = orderObject.TradeNo //和订单號相同
            });
        }

        /// <summary>
        /// 计算实收金额
        /// </summary>
        private void CalculateOrderPays()
        {
            // Does nothing when there is no order.
            if (orderObject != null)
            {
                // ReceivedAmount counts every pay record. RealPayAmount counts only records whose
                // pay mode has IncomeFlag 1.
                orderObject.ReceivedAmount = orderObject.Pays.Sum(x => x.PaidAmount);
                orderObject.RealPayAmount = orderObject.Pays.FindAll(x => x.IncomeFlag == 1)
                    .Sum(x => x.PaidAmount);
                // Change is only what was tendered beyond the amount paid. It is never negative.
                var inputAmount = Math.Abs(orderObject.Pays.Sum(x => x.InputAmount));
                // Change compares the total tendered with the order's PaidAmount, not with the
                // ReceivedAmount just computed. For example, 100 tendered against a paid amount of
                // 86.50 gives 13.50 change.
                var payAmount = Math.Abs(orderObject.PaidAmount);
                if (inputAmount > payAmount)
                {
                    orderObject.ChangeAmount = inputAmount - payAmount;
                }
                else
                {
                    orderObject.ChangeAmount = 0;
                }
            }
        }

        /// <summary>
        /// 结账
        /// </summary>
        private async Task DoCheckOut()
        {
            // The print flag is set on the order before it is passed to OrderObjectFinished.
            orderObject.IsPrint = enableTicketPrint;
            // OrderObjectFinished returns a pair of a success flag and a message. When the flag is
            // false the message is thrown, which stops PaySuccessCallback.
            var result = await orderBusiness.OrderObjectFinished(orderObject, true);
            if (result.Item1)
            {
                // The power-off recovery file and cached stock are cleared only after the order is
                // saved as finished.
                orderBusiness.DeletePowerOffOrderFile();
                // The business log records the store, the worker and the receivable amount under
                // the cashier settle module, with the trade number.
                var logText = string.Format("门店:{0},[{1}]执行了[结账]操作,结账总金额为[{2}]", BusinessConsts.Store.Name,
                    BusinessConsts.Worker.Name, orderObject.ReceivableAmount);
                WriteBizLog(LogAction.Operator, ModuleKeyCode.CashierSettle, logText, "", orderObject.TradeNo,
                    orderObject.ReceivableAmount);
                StockBusiness.Instance.ClearProductStockData();
            }
            else
            {
                ThrowMsgEx(result.Item2);
            }
        }

        /// <summary>
        /// 根据支付对象,执行操作
        /// </summary>
        private Task AddMPayType(ScanPayResult result)
        {
            // A null or unsuccessful result adds nothing and returns without error. By then
            // PaySuccessCallback's amount check has already passed.
            if (result != null && result.IsSucc)
            {
                bool checkPayMode = false;
                // Looks up the pay mode by the result's pay type with the check flag off, and
                // refuses an unknown type. The record takes its number, name, income flag and
                // point flag from that mode.
                var payMode = OrderBusiness.GetPayMode(result.PayType, checkPayMode);
                ThrowMsgExIF(payMode == null, "不支持的支付方式");

                var orderPay = new OrderPay();
                orderPay.Id = SnowFlakeUtil.GetIdStr();
                orderPay.TenantId = BusinessDataCache.Cache.Authc.TenantId;

                orderPay.TradeNo = orderObject.TradeNo;
                orderPay.OrderId = orderObject.Id;
                // Pay records are numbered in the order they are added, starting at 1.
                orderPay.OrderNo = orderObject.Pays.Count() + 1;

                orderPay.No = payMode.No;
                orderPay.Name = payMode.Name;
                // Amount, input amount and paid amount are all the paid amount, with no overpay
                // and no change. PaySuccessCallback has already required the paid amount to equal
                // the receivable amount.
                orderPay.Amount = result.PaidAmount;
                orderPay.InputAmount = result.PaidAmount;
                orderPay.PaidAmount = result.PaidAmount;

                orderPay.OverAmount = 0.00M;
                orderPay.ChangeAmount = 0.00M;

                orderPay.PlatformDiscount = result.PlatformDiscount;
                orderPay.PlatformPaid = result.PlatformPaid;
                orderPay.PayNo = result.PayNo;
                orderPay.ChannelNo = result.ChannelNo;
                orderPay.PayChannel = result.PayChannel;
                orderPay.VoucherNo = result.VoucherNo;

                orderPay.Status = (int)VoucherPayStatus.Success;
                orderPay.StatusDesc = result.StatusDesc;
                orderPay.Subscribe = result.Subscribe;
                orderPay.AccountName = result.AccountName;
                orderPay.BankType = result.BankType;
                // The record's pay time is the local time now, not the PayTime carried on the
                // result.
                orderPay.PayTime = DateTimeUtil.GetNowFormat(); ;

                orderPay.IncomeFlag = payMode.IncomeFlag;
                orderPay.PointFlag = payMode.PointFlag;

                // Shift and creator come from the current shift and the logged-in worker.
                orderPay.ShiftId = BusinessConsts.Shift.Id;
                orderPay.ShiftNo = BusinessConsts.Shift.No;
                orderPay.ShiftName = BusinessConsts.Shift.Name;

                orderPay.CreateUser = BusinessConsts.Worker.No;
                orderPay.CreateDate = DateTimeUtil.GetNowFormat();

                // Member fields are filled only when a member is on the order. A member without a
                // default card gets empty card numbers instead of null.
                var member = orderObject.Member;
                if (member != null)
                {
                    orderPay.MemberId = member.Id;
                    orderPay.MemberMobileNo = member.Mobile;

                    var card = member.DefaultCard;
                    orderPay.CardNo = card?.CardNo ?? string.Empty;
                    orderPay.CardFaceNo = card?.CardFaceNo ?? string.Empty;
                }

                // The record goes into the in-memory order, which DoCheckOut then passes to
                // OrderObjectFinished.
                orderObject.Pays.Add(orderPay);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// 结账前订单校验
        /// </summary>
        /// <exception cref="MsgException"></exception>
        private async Task BeforeSettle()
        {
            // The checks run in this order: an order exists, it is not already paid or finished,
            // it has rows, and the receivable total is above zero.
            ThrowMsgExIF(orderObject == null, "还没有点单哦...");
            ThrowMsgExIF(orderObject.OrderStatus == OrderStatus.已支付 || orderObject.OrderStatus == OrderStatus.已完成,
                "订单已结账，不能再次结账哦");
            ThrowMsgExIF(orderObject.Items.IsNullOrEmpty(), "请选择要购买的商品");
            // A zero or negative total cannot be settled, so an all-gift order stops here.
            ThrowMsgExIF(orderObject.ReceivableAmount <= 0, "支付金额必须大于0");

            // The whole-order stock check runs only when stock checking is on and no per-item
            // check has set CalculateStockFlag yet.
            var posCheckStockFlagIsOpen = BusinessDataCache.Cache.GlobalConfigBoolValue("add_product_check_stock", false);
            if (posCheckStockFlagIsOpen && !orderObject.CalculateStockFlag && posCheckStockFlagIsOpen)
            {
                // Each stock-tracked row is checked against the summed quantity of its spec, so a
                // spec spread over several rows is checked once per row with the same sum.
                foreach (var item in orderObject.Items)
                {
                    if (item.StockFlag == 1)
                    {
                        // Quantities of every row with the same spec are summed, because split and
                        // merged rows of one product share the stock.
                        var sum = orderObject.Items
                            .FindAll(x => x.SpecId == item.SpecId)
                            .Sum(y => y.Quantity);
                        await AllowSaleStock(item.SpecId, item.DisplayName, sum);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the pay mode drawer first. Any number other than 0405 then throws, leaving the
        /// user on the shopping screen. For 0405 the number is stored, and the scan pay drawer
        /// opens; that drawer's IsOpenChanged callback writes IsScanPay.
        /// </summary>
        private async Task OnSelectedPayMode(string payModeNo)
        {
            await Invoke(async () =>
            {
                await _refPayModeDrawer.Close();
                // Only pay mode "0405" continues to the scan-pay drawer.
                ThrowMsgExIF(payModeNo != "0405", "该支付方式暂不支持");
                SelectedPayMode = new PayMode() {No = payModeNo};
                //选择聚合支付后打开扫码支付抽屉
                await _refOnlinePayDrawer.Open();
            });
        }

        /// <summary>
        /// 扫码相机回调
        /// </summary>
        /// <param name="inputVal"></param>
        private async Task OnScanCallback(string inputVal)
        {
            // Scanner input is routed by screen state, checked in this order: cancel
            // authorisation, scan payment, the "renrira:" prefix for a staff check code, and
            // otherwise a product barcode.
            if (IsCancelOrder)
            {
                // While the authorisation drawer is open, every scan goes to WorkerAuth, a product
                // barcode included.
                await WorkerAuth(inputVal);
            }
            else if(IsScanPay)
            {
                // The scan pay drawer is closed before paying. The scanned value is passed to
                // AddPay unchanged as the payment code.
                await _refOnlinePayDrawer.Close();
                await InvokeInLoading(async () =>
                {
                    // A deep copy is taken before payment, and the error handler puts it back,
                    // in the saved cart too. This way a failed payment does not leave a half-added
                    // pay record or recalculated totals on the order.
                    orderCopyBeforeSettle = ObjectCopyUtil.DeepCloneByEmit(orderObject); 
                    await AddPay(SelectedPayMode, inputVal);
                    // This is reached only when AddPay did not throw. It also runs when
                    // CheckIsNeedPay found an existing success, because that path finishes the
                    // order itself.
                    NavigationManager.NavigateTo("/pay-success/" + orderObject.Id);
                    System.Console.WriteLine("正常结账");
                },() =>
                {
                    orderObject = orderCopyBeforeSettle; 
                    orderBusiness.WritePowerOffOrderFile(orderObject.Id, orderObject);
                    System.Console.WriteLine("异常结账");
                    return Task.CompletedTask;
                },null, "支付中，请稍后...");
            }
            else if (inputVal.StartsWith("renrira:"))
            {
                // The scan must resolve as an authorisation code, not a worker code, before a
                // manual check is offered.
                if (!await Invoke(() => { CheckQrAuth(inputVal, true); return Task.CompletedTask; })) return;
                // This is reached only after CheckQrAuth passed inside Invoke. When Invoke reports
                // false, the method returns before any confirmation.
                var r = await AlertDialog.ShowConfirm("核销订单完成交易", "操作提示", true, true, Size.Small, "确认", "取消");
                if (r == DialogResult.Yes)
                {
                    await InvokeInLoading(async () =>
                    {
                        // Same rollback as scan payment. ManualCheck can add a pay record and
                        // recalculate before it fails.
                        orderCopyBeforeSettle = ObjectCopyUtil.DeepCloneByEmit(orderObject);
                        // A false result means no log reported success. Having no pay log at all
                        // throws instead and goes to the error handler, which restores the
                        // snapshot.
                        if (!await ManualCheck())
                        {
                            await AlertDialog.ShowErrorMessage("核销失败，没有找到支付成功的记录");
                        }
                        else
                        {
                            NavigationManager.NavigateTo("/pay-success/" + orderObject.Id);
                        }
                    },() =>
                    {
                        orderObject = orderCopyBeforeSettle;  
                        orderBusiness.WritePowerOffOrderFile(orderObject.Id, orderObject);
                        return Task.CompletedTask;
                    },null, "核销中，请稍后...");
                }
            }
            else
            {
                // Any other text is treated as a product barcode and gets Insert's empty-input
                // check.
                await Insert(inputVal);
            }
        }

        /// <summary>
        /// Throws unless the text resolves and is the requested kind: an authorisation code when
        /// checkAuthCode is true, and a worker code otherwise. The message for an unresolved code
        /// also depends on the flag.
        /// </summary>
        private void CheckQrAuth(string inputVal, bool checkAuthCode = false)
        {
            var qrResult = QrCodeService.Resolve(inputVal);
            ThrowMsgExIF(qrResult == null, checkAuthCode ? "非法核销码" : "非法员工码");
            ThrowMsgExIF(checkAuthCode && !qrResult.IsAuthCode, "不是核销码");
            ThrowMsgExIF(!checkAuthCode && !qrResult.IsWorkerCode, "不是员工码");
        }

        /// <summary>
        /// 界面接收输入框的值
        /// </summary>
        /// <param name="barCode"></param>
        private async Task<bool> Insert(string barCode)
        {
            // Empty or whitespace input is refused before DoInsert. The bool result is what the
            // barcode dialog gets back through OnSubmit.
            return await Invoke(async () =>
            {
                ThrowMsgExIF(barCode.IsNullOrWhiteSpace(), "商品条码不能为空");
                await DoInsert(barCode);
                return orderObject;
            }) != null;
        }

        /// <summary>
        /// 处理登记商品业务逻辑
        /// </summary>
        /// <param name="inputVal"></param>
        /// <exception cref="MsgException"></exception>
        private async Task DoInsert(string inputVal)
        {
            // Every lookup below works on the list of products this POS can sell. An empty list
            // refuses any barcode with one message.
            var posCanSaleProducts = ProductBusiness.Instance.GetPosCanSaleProduct();
            if (!posCanSaleProducts.IsNullOrEmpty())
            {
                //获取13位条码标识
                var barcodeRule13Flag = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD",
                    "electronic_code_identification"); //13位条码的标识
                //13位条码，开头标识+5位商品编码+剩余8位
                //18位条码，开头标识+5位商品编码+8位数量（金额或重量）+5位金额或重量

                if ((inputVal.Length == 13 || inputVal.Length == 18) &&
                    !string.IsNullOrEmpty(barcodeRule13Flag) && inputVal.StartsWith(barcodeRule13Flag))
                {
                    // The label type setting decides how the data fields are read. Any value other
                    // than 12 or 07 throws before any field is parsed.
                    var barcodeType = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_type");
                    // Only types "12" and "07" are handled. "12" reads the first data field as an
                    // amount, and anything else reads it as a weight or quantity.
                    if (barcodeType != "12" && barcodeType != "07")
                    {
                        ThrowMsgEx("无法识别金额码12、重量码07，当前设置为：" + barcodeType);
                    }

                    // The amount and weight precision settings are required and throw when unset.
                    // The count-weight precision defaults to 0 when unset.
                    var barcodeMoneyDegree = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD",
                        "electronic_code_amount"); //金额
                    var barcodeWeightDegree = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD",
                        "electronic_code_weight"); //重量
                    var barcodeCountWeightDegree =
                        BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "count_product_weight"); //计数商品重量

                    if (string.IsNullOrEmpty(barcodeMoneyDegree))
                        ThrowMsgEx("失败！未设置条码金额精度");
                    if (string.IsNullOrEmpty(barcodeWeightDegree))
                        ThrowMsgEx("失败！未设置条码重量精度");
                    if (string.IsNullOrEmpty(barcodeCountWeightDegree))
                        barcodeCountWeightDegree = "0";

                    // The precision settings are the number of decimal places applied to the digit
                    // fields. Only 0 to 3 are accepted later.
                    var moneyDegree = barcodeMoneyDegree.ToInt();
                    var weightDegree = barcodeWeightDegree.ToInt();
                    var countWeightDegree = barcodeCountWeightDegree.ToInt();

                    // The check digit covers the first 12 characters and is compared with the
                    // 13th, only when the global EAN13 check is on.
                    if (inputVal.Length == 13)
                    {
                        //长度13位的金额码或重量码
                        //                           条码+5位商品编码+8位金额或重量数据+1位检验码(商品编码和数据码合起来)
                        if (BusinessDataCache.Cache.GlobalConfigBoolValue("EAN13_last_num_check", false)) //检验码是否开启
                        {
                            var lastNum = orderBusiness.CalculateEAN13LastNum(inputVal.Substring(0, 12));
                            if (lastNum.ToString() != inputVal.Substring(12, 1))
                            {
                                ThrowMsgEx("商品条码校验不合法，请确认扫描的条码是否正确！");
                            }
                        }

                        await SearchBarcodeProduct13(inputVal, posCanSaleProducts, barcodeType, moneyDegree,
                            weightDegree, countWeightDegree);
                    }
                    else if (inputVal.Length == 18)
                    {
                        //长度18位的金额码或重量码
                        //                    条码+5位商品编码+8位金额或重量数据+5位金额或重量数据
                        var barcode18IsSteelyard =
                            BusinessDataCache.Cache.GetLineSalesSetting(
                                "get_barcode_price_when_barcode18"); //是否去取秤体内金额、重量
                        // Only the value 1 asks for the scale's own price. Anything else,
                        // including an unset value, leaves isSteelyard18 false.
                        var isSteelyard18 = false;
                        if (!string.IsNullOrEmpty(barcode18IsSteelyard) && barcode18IsSteelyard.Equals("1"))
                        {
                            isSteelyard18 = true;
                        }

                        await SearchBarcodeProduct18(inputVal, posCanSaleProducts, barcodeType, moneyDegree,
                            weightDegree, isSteelyard18, countWeightDegree);
                    }
                    else
                        ThrowMsgEx($"称重条码非法，位数：{inputVal.Length}");
                }
                else
                {
                    //完全匹配
                    var barcodeProducts = posCanSaleProducts.FindAll(x => x.AllCode.Split(',').Contains(inputVal));
                    // Other input must equal one of the comma-separated codes in a product's
                    // AllCode. No match and more than one match both throw the same not-found
                    // message.
                    ThrowMsgExIF(barcodeProducts.IsNullOrEmpty(), "商品不存在");
                    ThrowMsgExIF(barcodeProducts.Count > 1, "商品不存在"); //完全匹配时
                    // Both switches are read on every scan, unlike selectedCategoryIds, which is
                    // read once per page.
                    var categorySettingEnable =
                        BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySettingEnable", false);
                    var categorySalesEnable = BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySalesEnable", false);
                    // Category blocking applies only when a category list is set and both category
                    // switches are on.
                    if (!selectedCategoryIds.IsNullOrEmpty() && categorySettingEnable && categorySalesEnable &&
                        !selectedCategoryIds.Contains(barcodeProducts[0].CategoryId))
                    {
                        ThrowMsgEx(
                            $"当前搜索商品[{barcodeProducts[0].Name}]所属分类[{barcodeProducts[0].CategoryId}]设置为不显示并且不允许销售！");
                    }

                    // Products with ColorSizeFlag 1 are cloned so that SelectedSpec can be set for
                    // this scan.
                    if (barcodeProducts[0].ColorSizeFlag == 1)
                    {
                        var product = ObjectCopyUtil.DeepCloneByEmit(barcodeProducts[0]);
                        // For multi-spec products, a single spec code containing the input
                        // (ignoring case) is preselected on a copy, so the cached product is left
                        // unchanged.
                        if (product.SpecList.Count > 1)
                        {
                            // For example, input "ab1" matches spec codes "AB1-RED" and "xab1";
                            // two matches leave SelectedSpec unset.
                            var list = product.SpecList.FindAll(t =>
                                !string.IsNullOrWhiteSpace(t.SpecCode) && t.SpecCode.ToLower().Contains(inputVal.ToLower()));
                            if (list.Count == 1)
                            {
                                product.SelectedSpec = list[0];
                            }
                        }

                        // Both paths go through DoProductClick, which repeats the category check
                        // and adds with quantity 0, so NewOrderItem's default quantity applies. A
                        // weighed product throws there, since a zero quantity is refused for it.
                        await DoProductClick(product, OrderItemJoinType.ScanCode);
                    }
                    else
                    {
                        await DoProductClick(barcodeProducts[0], OrderItemJoinType.ScanCode);
                    }
                }
            }
            else
            {
                ThrowMsgEx("未找到可销售的商品");
            }
        }


        /// <summary>
        /// 数量+
        /// </summary>
        /// <param name="item"></param>
        private async Task Increment(OrderItem item)
        {
            await Invoke(async () =>
            {
                await DoIncrement(item);
                return orderObject;
            });
        }

        /// <summary>
        /// Runs the checks, then asks the order business for the rows affected by one more unit,
        /// and reprices each with plus pricing first and promotions after. A promotion that touches
        /// other rows causes one full refresh after the loop; otherwise each row is refreshed
        /// alone.
        /// </summary>
        private async Task DoIncrement(OrderItem item)
        {
            // The row is stored as selectedOrderItem before the checks, so it stays selected even
            // when a check below throws.
            this.selectedOrderItem = item;
            ThrowMsgExIF(orderObject.OrderStatus == OrderStatus.已支付 || orderObject.OrderStatus == OrderStatus.已完成, "订单已结账");

            ThrowMsgExIF(selectedOrderItem == null, "您没有选择要操作的商品");
            // Any gift quantity on the row blocks the increment.
            ThrowMsgExIF(selectedOrderItem.GiftQuantity > 0, "您没有选择要操作的商品");
            ThrowMsgExIF(selectedOrderItem.RowType == OrderRowType.捆绑明, "套餐明细不能单独修改数量");
            ThrowMsgExIF(selectedOrderItem.JoinType == OrderItemJoinType.扫描金额码, "扫描金额码的商品不允许修改数量");

            // Stock is checked for the new quantity before it changes, so a refusal leaves the row
            // untouched.
            await AllowSaleStock(selectedOrderItem.SpecId, selectedOrderItem.DisplayName, selectedOrderItem.Quantity + 1);

            var incrementItems = orderBusiness.QuantityPlus(orderObject, selectedOrderItem);
            var isNeedUpdateAll = false;
            foreach (var orderItem in incrementItems)
            {
                // Plus pricing runs as for a new item, adding one unit's plus price to the quota
                // test.
                ApplyPlusDiscount(orderItem, false);

                var quantity = orderItem.Quantity;
                var promotionResult = await PromotionBusiness.Calculate(orderObject, orderItem);
                // Item2 set means the promotion changed more than this row, so the whole grid is
                // refreshed once after the loop instead of this row alone.
                if (promotionResult.Item2)
                {
                    if (!isNeedUpdateAll)
                    {
                        isNeedUpdateAll = true;
                    }
                }
                else
                {
                    await UpdateGridRow(orderItem);
                }

                // Item3 is the quantity the promotion kept on this row. If it differs from the
                // row's quantity and is not zero, the remainder becomes a new split row. For
                // example, a row of 5 with 3 kept adds a row of 2.
                if (promotionResult.Item3 != quantity && promotionResult.Item3 != 0)
                {
                    var product = orderItem.ProductExt;
                    var newOrderItem = orderBusiness.NewOrderItem(orderObject, product, OrderItemJoinType.SplitAdd);
                    newOrderItem.Quantity = quantity - promotionResult.Item3;
                    newOrderItem.SplitFlag = true;
                    await AddGridRow(product, newOrderItem);
                }

                // Bundle linking runs once per affected row, always on selectedOrderItem, not on
                // orderItem.
                await ContactProduct(selectedOrderItem);

                var logText = string.Format("门店:{0},[{1}]执行了[数量加]操作,更改商品为[{2}]", BusinessConsts.Store.Name, BusinessConsts.Worker.Name,
                    orderItem.ProductName);
                // The business log records each affected row with its trade number, amount,
                // barcode and spec.
                WriteBizLog(LogAction.Operator, ModuleKeyCode.CashierPlusQty, logText, "", orderItem.TradeNo, orderItem.ReceivableAmount, orderItem.BarCode, orderItem.SpecId, orderItem.ProductName, orderItem.SpecName);
            }

            if (isNeedUpdateAll)
            {
                await RefreshGrid(true);
            }
        }

        /// <summary>
        /// 数量-
        /// </summary>
        /// <param name="item"></param>
        private async Task Subtract(OrderItem item)
        {
            await Invoke(async () =>
            {
                await DoSubtract(item);
                return orderObject;
            });
        }

        /// <summary>
        /// Unlike DoIncrement, there is no stock check and no plus pricing here. Promotions run for
        /// each row QuantityMinus returns, and the selected row is refreshed last in every case.
        /// </summary>
        private async Task DoSubtract(DALLALIN.RENRIRA.Android.Model.DataModels.OrderItem item)
        {
            this.selectedOrderItem = item;
            ThrowMsgExIF(selectedOrderItem == null, "您没有选择要操作的商品");
            ThrowMsgExIF(orderObject.OrderStatus == OrderStatus.已支付 || orderObject.OrderStatus == OrderStatus.已完成,
                "订单已结账");
            // Any gift quantity on the row blocks the decrement.
            ThrowMsgExIF(selectedOrderItem.GiftQuantity > 0, "已赠送的商品记录不可更改数量");
            ThrowMsgExIF(selectedOrderItem.RowType == OrderRowType.捆绑明, "套餐明细不能单独修改数量");
            ThrowMsgExIF(selectedOrderItem.JoinType == OrderItemJoinType.扫描金额码, "扫描金额码的商品不允许修改数量"); //扫描金额码的商品不允许修改数量

            var decrementItems = orderBusiness.QuantityMinus(orderObject, selectedOrderItem);
            var isNeedUpdateAll = false;
            foreach (var orderItem in decrementItems)
            {
                // This path calls PromotionEngine.Calculate, and split remainders are not added
                // here.
                var promotionResult = await PromotionEngine.Calculate(orderObject, orderItem);
                if (promotionResult.Item2 && !isNeedUpdateAll)
                {
                    isNeedUpdateAll = true;
                }

                await ContactProduct(selectedOrderItem);

                var logText = string.Format("门店:{0},[{1}]执行了[数量减]操作,更改商品为[{2}]", BusinessConsts.Store.Name, BusinessConsts.Worker.Name,
                    orderItem.ProductName);
                WriteBizLog(LogAction.Operator, ModuleKeyCode.CashierMinusQty, logText, "", orderItem.TradeNo,
                    orderItem.ReceivableAmount, orderItem.BarCode, orderItem.SpecId, orderItem.ProductName,
                    orderItem.SpecName);
            }

            if (isNeedUpdateAll)
            {
                await RefreshGrid(true);
            }

            // Runs even after a full refresh, so the selected row is recalculated and selected
            // again before the order totals.
            await UpdateGridRow(selectedOrderItem);
        }

        /// <summary>
        /// 删除单个商品
        /// </summary>
        /// <param name="item"></param>
        private async Task Delete(OrderItem item)
        {
            await Invoke(async () =>
            {
                await DoDelete(item);
                return orderObject;
            });
        }

        /// <summary>
        /// The order status is checked before the null check on the row, so a paid order refuses
        /// the delete first.
        /// </summary>
        private async Task DoDelete(OrderItem item)
        {
            this.selectedOrderItem = item;
            ThrowMsgExIF(orderObject.OrderStatus == OrderStatus.已支付 || orderObject.OrderStatus == OrderStatus.已完成,
                "订单已结账");

            ThrowMsgExIF(selectedOrderItem == null, "您没有选择要操作的商品");
            ThrowMsgExIF(selectedOrderItem.RowType == OrderRowType.捆绑明, "不允许单独删除套餐明细");

            // Before removing the row, picks the neighbour to select afterwards: the next row when
            // deleting the first row, otherwise the previous one. Nothing is selected when the
            // last remaining row is deleted.
            var currentIndex = orderObject.Items.IndexOf(selectedOrderItem);
            OrderItem currentItem = null;
            // IndexOf gives -1 for a row that is no longer in the list, which leaves nothing to
            // select.
            if (currentIndex == 0)
            {
                if (orderObject.Items.Count > 1)
                {
                    currentItem = orderObject.Items[currentIndex + 1];
                }
            }
            else if (currentIndex > 0)
            {
                currentItem = orderObject.Items[currentIndex - 1];
            }

            // RemoveOrderItem also removes child rows and reruns promotions. The neighbour picked
            // above is selected afterwards.
            await RemoveOrderItem(selectedOrderItem);
            await SetCutItem(currentItem);
        }

        /// <summary>
        /// A full refresh renumbers rows and recalculates every row. Otherwise only the order
        /// totals are recalculated.
        /// </summary>
        private async Task RefreshGrid(bool isNeedUpdateAll)
        {
            if (isNeedUpdateAll)
            {
                RefreshOrderNo();
                await UpdateGridAllRow();
            }
            else
            {
                OrderBusiness.Calculate(orderObject);
                await RefreshSummary();
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, so a numbering failure does not stop the operation that
        /// called it.
        /// </summary>
        protected void RefreshOrderNo()
        {
            try
            {
                var orderNo = 0;
                // Package detail rows keep their number and do not count, so visible rows are
                // numbered 1, 2, 3 and so on.
                foreach (var row in orderObject.Items)
                {
                    if (row.RowType != OrderRowType.捆绑明)
                    {
                        orderNo++;
                        row.OrderNo = orderNo;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "刷新点单列表显示序号发生异常");
            }
        }

        /// <summary>
        /// 检查库存
        /// </summary>
        private async Task AllowSaleStock(string specId, string productName, decimal selectQuantity)
        {
            // Every stock check is off unless this global setting is true. When it is on,
            // CheckOnline runs before any stock lookup.
            var posCheckStockFlagIsOpen = BusinessDataCache.Cache.GlobalConfigBoolValue("add_product_check_stock", false);
            if (posCheckStockFlagIsOpen)
            {
                CheckOnline();
                // The stock lookup runs only when the notice setting is 1. Otherwise no shortage
                // is reported, yet CalculateStockFlag is still set below.
                var isNoticeStockLtOreqZero = BusinessDataCache.Cache.GetLineSalesSetting("notice_stock_ltOreq_zero"); //库存不足是否提示
                if (!string.IsNullOrEmpty(isNoticeStockLtOreqZero) && isNoticeStockLtOreqZero.Equals("1"))
                {
                    // For example, a stock of 3 against a requested 4 gives -1, which throws one
                    // of the two messages.
                    var stockQuantity = await StockBusiness.Instance.GetProductStockQuantity(specId);
                    // A shortage always throws. The setting only chooses between the "not allowed"
                    // and "please note" messages.
                    if (stockQuantity - selectQuantity < 0)
                    {
                        var isDisallowSaleStockZltZero =
                            BusinessDataCache.Cache.GetLineSalesSetting("disallow_sale_stock"); //是否禁止销售
                        if (!string.IsNullOrEmpty(isDisallowSaleStockZltZero) && isDisallowSaleStockZltZero.Equals("1"))
                        {
                            ThrowMsgEx(string.Format("商品[{0}]库存剩余数量为{1}，库存不足，不允许销售！", productName,
                                OrderBusiness.ToRound(stockQuantity)));
                        }
                        else
                        {
                            ThrowMsgEx(string.Format("请注意：商品[{0}]库存剩余数量为{1}，已不足销售！", productName,
                                OrderBusiness.ToRound(stockQuantity)));
                        }
                    }
                }

                // Set once a check has run, so BeforeSettle skips the whole-order stock check
                // afterwards.
                orderObject.CalculateStockFlag = true;
            }
        }


        /// <summary>
        /// 应用会员加价购
        /// </summary>
        /// <param name="item"></param>
        /// <param name="editQuantity"></param>
        /// <returns></returns>
        private bool ApplyPlusDiscount(OrderItem item, bool editQuantity = false)
        {
            // Returns whether plus pricing was applied. The over-quota branch below returns false
            // even though it changes the row.
            var discountEffect = false;

            if (orderObject.Member == null)
            {
                return discountEffect;
            }

            if (orderObject.Member?.DefaultCard == null)
            {
                return discountEffect;
            }

            // Plus pricing needs IsPlus 1, a member date valid for now, and the product date check
            // on the row. If any of them fails, false is returned and the row is unchanged.
            if (orderObject.Member.IsPlus == 1 &&
                OrderUtils.CheckPlusMemberDate(orderObject.Member, DateTime.Now)
                && orderBusiness.CheckPlusProductDate(item) // 如果已经是加价购商品不用检查是否在加价商品目录内
               )
            {
                // A quota of 0 means unlimited plus pricing. A positive quota caps this month's
                // plus spending. A negative quota applies nothing.
                if (orderObject.Member.ConsumptionQuota == 0)
                {
                    //无限制
                    discountEffect = orderBusiness.ApplyPlusPrice(item, orderObject.Member);
                }
                else if (orderObject.Member.ConsumptionQuota > 0)
                {
                    decimal sumQuota = 0;
                    // Adds the plus-priced amounts already in the order. Rows that went over the
                    // limit are counted again at plus price times quantity.
                    foreach (OrderItem it in orderObject.Items)
                    {
                        // singelSum marks whether this row was already counted by its plus
                        // promotion, so the over-limit addition below skips it.
                        decimal singelSum = 0;
                        if (it.IsPlusPrice == 1)
                        {
                            if (it.Promotions.Exists(x => x.PromotionType == PromotionType.PLUS会员价优惠))
                            {
                                singelSum += it.TotalReceivableAmonut;
                                sumQuota += it.TotalReceivableAmonut;
                            }
                        }

                        if (it.ExceedPlus && it.IsPlusPrice == 1 && singelSum == 0)
                        {
                            sumQuota += item.ProductExt.PlusPrice * item.Quantity;
                        }
                    }

                    var totalSum = default(decimal); // 加上本次添加的

                    // When quantities are being re-applied, the item is already in the sum. For a
                    // new item, one unit's plus price is added on top.
                    if (editQuantity)
                    {
                        // For example, with a quota of 500, 420 spent this month and 60 already in
                        // the order, a new item at 30 gives 510, which takes the over-quota
                        // branch.
                        totalSum = sumQuota + orderObject.Member.MonthPlusAmount;
                    }
                    else
                    {
                        totalSum = sumQuota + item.ProductExt.PlusPrice + orderObject.Member.MonthPlusAmount;
                    }

                    if (totalSum <= orderObject.Member.ConsumptionQuota)
                    {
                        discountEffect = orderBusiness.ApplyPlusPrice(item, orderObject.Member);
                    }
                    else
                    {
                        //超限制，该商品走会员折扣的流程
                        item.Promotions.RemoveAll(x => x.PromotionType == PromotionType.PLUS会员价优惠);
                        item.IsPlusPrice = 0;
                        OrderBusiness.Calculate(item, false);
                        item.ExceedPlus = true;
                        ApplyVipDiscount(item, false);
                        OrderBusiness.Calculate(item, false);
                    }
                }
            }

            return discountEffect;
        }

        /// <summary>
        /// 应用会员促销价、折扣、批发价
        /// </summary>
        /// <param name="item"></param>
        private async Task<bool> ApplyVipDiscount(OrderItem item, bool updateGrid = true)
        {
            // Returns whether member level pricing was applied. Without a member, a default card
            // or a member level it returns false, and the row is unchanged.
            var effectFlag = false;
            if (orderObject.Member == null)
            {
                return false;
            }

            if (orderObject.Member?.DefaultCard == null)
            {
                return false;
            }

            //需要查询是否设置了会员促销价、会员折扣率，否则沿用商品的等级折扣
            var memberLevel = orderObject.Member.MemberLevel; //没有等级，没有促销功能
            if (memberLevel != null)
            {
                // Discount ways 1 and 5 to 8 all use the member price path. Ways 2 and 3 are
                // skipped for rows that ban discounts when the line setting is "0". Way 0 and
                // unknown values apply nothing.
                switch (memberLevel.DiscountWay)
                {
                    // 会员价促销价批发价共用会员价,其他需要什么价就改为对应的逻辑即可
                    case 0: //不参与折扣
                        break;
                    case 1:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        // These ways share the member price method and pass the way number on.
                        effectFlag = orderBusiness.ApplyVipPrice(item, memberLevel, memberLevel.DiscountWay);
                        break;
                    case 2:
                        // Ways 2 and 3 refuse only when the row's ForeDiscount is 0 and the
                        // setting is exactly 0. An unset setting lets the discount through.
                        var posDiscountProductFlag =
                            BusinessDataCache.Cache.GetLineSalesSetting("allow_vip_discount_for_bandiscount_product");
                        if (item.ForeDiscount == 0 && !string.IsNullOrEmpty(posDiscountProductFlag) &&
                            posDiscountProductFlag.Equals("0"))
                        {
                            LogUtil.Info("商品禁止打折，不享受会员折扣");
                            // The early return also skips the grid update for this row.
                            return false;
                        }

                        effectFlag = orderBusiness.ApplyVipPriceDiscount(item, memberLevel);
                        break;
                    case 3:
                        var posDiscountProductFlag1 =
                            BusinessDataCache.Cache.GetLineSalesSetting("allow_vip_discount_for_bandiscount_product");
                        if (item.ForeDiscount == 0 && !string.IsNullOrEmpty(posDiscountProductFlag1) &&
                            posDiscountProductFlag1.Equals("0"))
                        {
                            LogUtil.Info("商品禁止打折，不享受会员折扣");
                            return false;
                        }

                        effectFlag = orderBusiness.ApplySalePriceDiscount(item, memberLevel);
                        break;
                    case 4:
                        // Way 4 uses the member batch price method.
                        effectFlag = orderBusiness.ApplyVipBatchPrice(item, memberLevel);
                        break;
                }
            }

            // Callers that recalculate the row themselves pass updateGrid false, so the row is
            // refreshed only when asked and something changed.
            if (effectFlag && updateGrid)
            {
                await UpdateGridRow(item);
            }

            return effectFlag;
        }


        /// <summary>
        /// 刷新界面
        /// </summary>
        /// <param name="orderItem"></param>
        public async Task UpdateGridRow(OrderItem orderItem, bool refreshOrder = true, bool setItemFlag = true)
        {
            if (orderItem == null)
            {
                return;
            }

            try
            {
                // The row is recalculated before it is selected and refreshed. Errors in these
                // steps are logged, not thrown.
                OrderBusiness.Calculate(orderItem, false);
                if (setItemFlag)
                {
                    await SetCutItem(orderItem);
                }

                await RefreshRow(orderItem);
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "更新购物车列表行数据发生异常");
            }
            finally
            {
                // The order totals are recalculated even when the row update failed, unless
                // refreshOrder is false. UpdateGridAllRow passes false and computes totals once at
                // the end.
                if (refreshOrder)
                {
                    OrderBusiness.Calculate(orderObject);
                    await RefreshSummary();
                }
            }
        }

        /// <summary>
        /// 设置当前选择要操作的商品
        /// </summary>
        /// <param name="item"></param>
        private async Task SetCutItem(OrderItem item)
        {
            // Only records the row. No render is requested here.
            this.selectedOrderItem = item;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Completes at once. The totals shown are read from orderObject when the page renders.
        /// </summary>
        private Task RefreshSummary()
        {
            return Task.CompletedTask;
        }

        private async Task RefreshRow(OrderItem orderItem)
        {
            // Rows are matched by product id, not row id. A row whose product is not yet in the
            // order is treated as new and added, unless it is a package detail row.
            var objItem = orderObject.Items.Find(x => x.ProductId == orderItem.ProductId);
            if (objItem == null) //新增的行
            {
                if (orderItem.RowType != OrderRowType.捆绑明)
                {
                    await AddGridRow(orderItem.ProductExt, orderItem);
                }
            }
            else
            {
                if (orderItem.RowType == OrderRowType.捆绑明)
                {
                    // Package detail rows already in the order have their discount amount set to
                    // 0.
                    orderItem.DiscountAmount = 0;
                }
            }
        }

        /// <summary>
        /// 单品加入购物车
        /// </summary>
        public async Task<bool> AddGridRow(ProductExt product, OrderItem master)
        {
            // The stock check runs before the row is built. A shortage throws out of AddGridRow
            // before anything is added.
            var res = await BeforeAddGridRow(master);
            if (!res)
            {
                return false;
            }

            // The stopwatch feeds only the timing log lines.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var allSucess = false;
            var appearInsertUpdate = false;
            Tuple<bool, bool, decimal> promotionResult = null;
            var orginQuantity = 0M;
            var splitItem = default(OrderItem);
            dynamic exception = null;
            try
            {
                // AddMalingPromotion runs on the master row before GenerateOrderItem builds the
                // rows to insert from it.
                orderBusiness.AddMalingPromotion(master);
                var rlt = orderBusiness.GenerateOrderItem(orderObject, product, master);
                
                LogUtil.Info($"addgridrow 耗时1：{watch.ElapsedMilliseconds}");
                // A false first value stops the add with no rows inserted. The finally block still
                // recalculates, renumbers and refreshes.
                if (!rlt.Item1)
                {
                    return false;
                }

                var insertItems = rlt.Item3;
                foreach (var item in insertItems)
                {
                    // The row is added before promotions are calculated, because the engine looks
                    // at the whole order.
                    orderObject.Items.Add(item);
                    // orginQuantity and promotionResult are overwritten for each inserted row, so
                    // the split below uses the values of the last row.
                    orginQuantity = item.Quantity;
                    promotionResult = await PromotionEngine.Calculate(orderObject, item);
                    LogUtil.Info($"addgridrow 耗时3：{watch.ElapsedMilliseconds}");
                    if (promotionResult.Item2 && !appearInsertUpdate)
                    {
                        appearInsertUpdate = true;
                    }

                    //刷新界面行,如果split为true，那么拆分出来的数量不一定是我们预设的数量
                    if (promotionResult.Item3 != orginQuantity && promotionResult.Item3 != 0)
                    {
                        splitItem = item;
                    }

                    // Member level pricing runs after promotions. The row is then recalculated
                    // before plus pricing, which reads its amounts.
                    ApplyVipDiscount(item, false);
                    LogUtil.Info($"addgridrow 耗时5：{watch.ElapsedMilliseconds}");
                    OrderBusiness.Calculate(item, false);
                    var effect = ApplyPlusDiscount(item, false);
                    LogUtil.Info($"addgridrow 耗时7：{watch.ElapsedMilliseconds}");
                    if (effect)
                    {
                        OrderBusiness.Calculate(item, false);
                    }

                    // Each inserted row becomes the selected row in turn, so after the loop the
                    // last one is selected.
                    await SetCutItem(item);
                    
                    //称重商品
                    if (item.WeightContinue)
                    {
                        // Rows with WeightContinue are also tracked in WeightContinueItems, and
                        // RemoveOrderItem takes them out again.
                        orderObject.WeightContinueItems.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                // The error is kept and rethrown after the finally block. This lets totals,
                // numbering, split rows and the screen refresh still run for the rows already
                // added.
                exception = e;
                LogUtil.Error(e, "单品加入购物车异常");
            }
            finally
            {
                try
                {
                    if (appearInsertUpdate)
                    {
                        OrderBusiness.Calculate(orderObject);
                        await UpdateGridAllRow();
                        LogUtil.Info($"addgridrow 耗时104：{watch.ElapsedMilliseconds}");
                    }
                    else
                    {
                        OrderBusiness.Calculate(orderObject);
                    }

                    // allSucess turns true once totals succeed, even if the insert loop threw. The
                    // stored error is still rethrown at the end.
                    allSucess = true;

                    LogUtil.Info($"addgridrow 总耗时：{watch.ElapsedMilliseconds}");
                }
                catch (Exception e)
                {
                    LogUtil.Error(e);
                }

                // Numbering runs outside the inner try, after the totals.
                RefreshOrderNo();

                // The split remainder is added through a recursive AddGridRow, using the quantity
                // from the last row whose promotion split it.
                if (splitItem != null)
                {
                    var productExt = splitItem.ProductExt;
                    var newOrderItem =
                        orderBusiness.NewOrderItem(orderObject, productExt, OrderItemJoinType.SplitAdd); //拆分出来的
                    newOrderItem.Quantity = orginQuantity - promotionResult.Item3;
                    newOrderItem.SplitFlag = true;
                    await AddGridRow(productExt, newOrderItem);
                }

                // Bundle linking runs after every add, on whichever row was selected last.
                await ContactProduct(this.selectedOrderItem);
                // RefreshSales applies the pending clerk and refreshes the whole grid when one is
                // set.
                await RefreshSales();
                await RefreshSummary();
                // The render request is passed through InvokeAsync so that StateHasChanged runs on
                // the renderer's context.
                await base.InvokeAsync(() => StateHasChanged());

                if (exception != null)
                {
                    // Rethrowing the stored exception object this way makes its stack trace start
                    // here.
                    throw exception;
                }
            }

            return allSucess;
        }

        /// <summary>
        /// 刷新导购员设置
        /// </summary>
        private async Task RefreshSales()
        {
            // Nothing happens until SelectSalesForm has set salesTemp. From then on it is applied
            // after every AddGridRow.
            if (salesTemp != null)
            {
                await SettingSaleMan(salesTemp);
                await RefreshGrid(true);
            }
        }

        /// <summary>
        /// With a worker, the selected row gets it under sales type 0, and the header gets it under
        /// sales type 1 or for a member's clerk. The header is cleared again when every row carries
        /// its own clerk. With no worker, the selected row and, under type 1 or for a member, the
        /// header are cleared. The grid is always refreshed at the end.
        /// </summary>
        private async Task SettingSaleMan(Worker sales = null, bool isMember = false)
        {
            //为空时，表示取消导购员，不为空时，表示设置导购员
            if (sales != null)
            {
                ///赋值到当前选择的明细行
                if (this.selectedOrderItem != null)
                {
                    foreach (var orderItem in orderObject.Items)
                    {
                        // The isMember flag skips per-row assignment, so a member's clerk goes
                        // only to the order header.
                        if (orderItem.Id == selectedOrderItem.Id && !isMember)
                        {
                            // Sales type 0 assigns the clerk per row. Any other type clears the
                            // row clerk, and type 1 sets the clerk on the order header.
                            if (BusinessConsts.SalesType == 0)
                            {
                                orderItem.SalesCode = selectedOrderItem.SalesCode = sales.No;
                                orderItem.SalesName = selectedOrderItem.SalesName = sales.Name;
                            }
                            else
                            {
                                orderItem.SalesCode = selectedOrderItem.SalesCode = string.Empty;
                                orderItem.SalesName = selectedOrderItem.SalesName = string.Empty;
                            }
                            break;
                        }
                    }
                }

                //强制赋值到主单
                if (BusinessConsts.SalesType == 1 || isMember)
                {
                    // For example, under sales type 0 with isMember true, the selected row is
                    // skipped and only the header gets the member's clerk.
                    orderObject.SalesName = sales.Name;
                    orderObject.SalesCode = sales.No;
                }

                // 判断是否有订单项内有导购， 如果有就将主单内的导购置空
                var orderItems = orderObject.Items.FindAll(x => !string.IsNullOrWhiteSpace(x.SalesCode)).ToList();
                // If every row has its own clerk, the order-level clerk is cleared.
                if (orderItems != null && orderItems.Count == orderObject.Items.Count && orderObject.Items.Count > 0)
                {
                    orderObject.SalesName = string.Empty;
                    orderObject.SalesCode = string.Empty;
                }
            }
            else
            {
                ///赋值到当前选择的明细行
                if (this.selectedOrderItem != null && !isMember)
                {
                    foreach (var orderItem in orderObject.Items)
                    {
                        if (orderItem.Id == selectedOrderItem.Id)
                        {
                            orderItem.SalesCode = selectedOrderItem.SalesCode = string.Empty;
                            orderItem.SalesName = selectedOrderItem.SalesName = string.Empty;
                            break;
                        }
                    }
                }

                //强制赋值到主单
                if (BusinessConsts.SalesType == 1 || isMember)
                {
                    orderObject.SalesName = string.Empty;
                    orderObject.SalesCode = string.Empty;
                }
            }

            await RefreshGrid(true);
        }

        /// <summary>
        /// 捆绑关联其他被绑定商品
        /// </summary>
        /// <param name="master"></param>
        public async Task ContactProduct(OrderItem master)
        {
            //条件二，如果已经参与促销，则不能再联动捆绑设置
            //条件三，储存选择的物品的数量及商品
            //开启开关

            if (!_contactToMainProduct)
            {
                // Bundle linking needs both the binding setting and the auto-merge setting at 1,
                // and it is skipped while a bundle add is already running.
                var contactProductFlag = BusinessDataCache.Cache.GetLineSalesSetting("auto_transfer_binding_product_when_sale");
                var posCombinedSalesFlag = BusinessDataCache.Cache.GetLineSalesSetting("auto_add_quantity_when_sale");
                if (!string.IsNullOrEmpty(posCombinedSalesFlag) && posCombinedSalesFlag.Equals("1") &&
                    !string.IsNullOrEmpty(contactProductFlag) && contactProductFlag.Equals("1"))
                {
                    var contacts = BusinessDataCache.Cache.ProductContacts;
                    if (master.Promotions != null)
                    {
                        // A row with any promotion other than member discount stops bundling
                        // entirely.
                        if (master.Promotions.Exists(x => x.PromotionType != PromotionType.会员等级优惠))
                        {
                            return;
                        }
                    }

                    // The row's spec must appear as SlaveSpecId in some rule. Every rule of that
                    // rule's MasterSpecId must then be met by rows already in the order.
                    if (contacts.Exists(x => x.SlaveSpecId == master.SpecId))
                    {
                        var contactsBySlave = contacts.FindAll(x => x.SlaveSpecId == master.SpecId);
                        // Picks the last bundle rule whose required count fits the scanned row's
                        // quantity.
                        var slaveProduct = contactsBySlave.LastOrDefault(x => x.SlaveNum <= master.Quantity);
                        if (slaveProduct != null)
                        {
                            // All rules with the same MasterSpecId make up the bundle's list of
                            // component specs.
                            var contact = contacts.FindAll(x => x.MasterSpecId == slaveProduct.MasterSpecId);
                            if (contact != null && contact.Count > 0)
                            {
                                var addItem = new List<OrderItem>();
                                var removeItems = new List<OrderItem>();
                                var condition = 0;
                                foreach (var con in contact)
                                {
                                    // Only the first row of each component spec is checked against
                                    // that rule's SlaveNum.
                                    var item = orderObject.Items.FirstOrDefault(x => x.SpecId == con.SlaveSpecId);
                                    if (item != null && item.Quantity >= con.SlaveNum)
                                    {
                                        if (item.Promotions != null)
                                        {
                                            if (item.Promotions.Exists(x => x.PromotionType != PromotionType.会员等级优惠))
                                            {
                                                return;
                                            }
                                        }

                                        //加入任何促销都不联动捆绑
                                        condition = condition + 1;
                                        // SlaveNum is written onto the row for the bundle count
                                        // and the surplus calculation below.
                                        item.SlaveNum = con.SlaveNum;
                                        addItem.Add(item);
                                    }
                                }

                                // Bundles only when every component row of the master spec is
                                // present in enough quantity.
                                if (condition == contact.Count && addItem.Count > 0)
                                {
                                    ///计算最多可以有多少捆绑设置
                                    var contactQuantity = 1M;
                                    // Counts the components that allowed more than one set.
                                    var item = 0;
                                    var isOne = false;
                                    foreach (var orderItem in addItem)
                                    {
                                        if (orderItem.Quantity > orderItem.SlaveNum)
                                        {
                                            // The bundle count is the smallest number of whole sets
                                            // the quantities make. Any component at or below its
                                            // required count caps the count at 1. For example, 7
                                            // and 4 against 2 each gives 2.
                                            var num = Math.Floor(orderItem.Quantity / orderItem.SlaveNum);
                                            if (item == 0 && !isOne)
                                            {
                                                contactQuantity = num;
                                            }
                                            else if (contactQuantity > num)
                                            {
                                                contactQuantity = num;
                                            }

                                            item = item + 1;
                                        }
                                        else
                                        {
                                            isOne = true;
                                            if (contactQuantity > 1)
                                            {
                                                contactQuantity = 1;
                                            }
                                        }

                                        // Every component row is removed, surplus or not. Surplus
                                        // units are added back afterwards.
                                        removeItems.Add(orderItem);
                                    }

                                    // This flag stops the AddGridRow calls below from running
                                    // bundle linking again, which would loop.
                                    _contactToMainProduct = true;
                                    //添加捆绑商品
                                    if (removeItems.Count > 0)
                                    {
                                        //1.移除已加入购物车的商品
                                        foreach (var remItem in removeItems)
                                        {
                                            orderObject.Items.Remove(remItem);
                                        }

                                        //2.添加捆绑商品
                                        var productExt = ProductBusiness.Instance.GetPosCanSaleProduct()
                                            .FirstOrDefault(x => x.SpecId == slaveProduct.MasterSpecId);
                                        // The bundle product, found by MasterSpecId, is added with
                                        // the computed count as a split-add row, through the
                                        // zero-price and merge checks.
                                        await AddGridRow4Spec(productExt, contactQuantity, OrderItemJoinType.SplitAdd);
                                    }

                                    //3.添加多余的商品数量，到购物车
                                    foreach (var orderItem in addItem)
                                    {
                                        // Anything beyond what the bundles use is added back as
                                        // its own row. For example, 6 units with 2 bundles of 2
                                        // leaves 2 units.
                                        if (orderItem.Quantity > orderItem.SlaveNum * contactQuantity) //多余商品
                                        {
                                            await AddGridRow4Spec(orderItem.ProductExt,
                                                orderItem.Quantity - orderItem.SlaveNum * contactQuantity,
                                                OrderItemJoinType.SplitAdd);
                                        }
                                    }
                                    _contactToMainProduct = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据商品ID添加购物车
        /// </summary>
        /// <param name="product"></param>
        public async Task AddGridRow4Spec(ProductExt product, decimal quantity, OrderItemJoinType joinType,
            bool weightContinue = false, decimal labelAmount = 0)
        {
            // A new row is built from the product with the given join type and weight flag, then
            // passed through the zero-price check.
            var master = orderBusiness.NewOrderItem(orderObject, product, joinType);
            master.WeightContinue = weightContinue;
            // A zero quantity keeps the default quantity from NewOrderItem.
            if (quantity > 0)
            {
                master.Quantity = quantity;
            }

            if (joinType == OrderItemJoinType.扫描金额码)
            {
                // A label amount is kept only for amount-label rows.
                master.LabelAmount = labelAmount;
            }

            await AddGridRow4ZeroPrice(product, master);
        }

        /// <summary>
        /// 能否卖零价商品
        /// </summary>
        public async Task AddGridRow4ZeroPrice(ProductExt product, OrderItem master)
        {
            if (product.SalePrice <= 0) //可能是称重码和金额码扫描出来的0元商品
            {
                // Zero-price items are refused when setting "0" is set. Otherwise, with gift
                // setting "0", they are added normally. In all other cases they are added and the
                // whole quantity is given away.
                if (BusinessDataCache.Cache.GetLineSalesSetting("allow_out_for_salePrice_zero") == "0")
                {
                    ThrowMsgEx("不允许销售零价商品");
                }
                else if (BusinessDataCache.Cache.GetLineSalesSetting("gift_for_sale_zero") == "0")
                {
                    await AddGridRow4RowMerge(product, master);
                }
                else
                {
                    // In the gift case merging is skipped and the whole quantity is marked as
                    // gift. DoIncrement and DoSubtract then refuse to change that row's quantity.
                    await AddGridRow(product, master);
                    master.GiftQuantity = master.Quantity;
                    master.GiftReason = "零价商品"; //赠送原因
                    await UpdateGridRow(master);
                }
            }
            else
            {
                await AddGridRow4RowMerge(product, master);
            }
        }

        /// <summary>
        /// A new row is added only when no existing row of the same spec was incremented.
        /// </summary>
        private async Task AddGridRow4RowMerge(ProductExt product, OrderItem master)
        {
            if (!await MergeSameProduct(product, master))
            {
                await AddGridRow(product, master);
            }
        }

        private async Task<bool> MergeSameProduct(ProductExt product, OrderItem master)
        {
            // Rows are not merged when auto-merge is "0", when the item is weighed, or when it comes
            // with a quantity other than 1 (the increment below adds only 1). Otherwise the
            // existing row of the same spec is incremented instead of adding a new row.
            if (BusinessDataCache.Cache.GetLineSalesSetting("auto_add_quantity_when_sale") == "0")
            {
                return false;
            }

            if (master.WeightFlag == 1 || master.Quantity != 1)
            {
                return false;
            }

            var specId = product.SpecId;
            // Matches the first row of the spec, whatever its row type. DoIncrement's checks then
            // apply, so merging into a gift row or a package detail row throws.
            var item = orderObject.Items.FirstOrDefault(x => x.SpecId == specId);
            if (item != null)
            {
                await SetCutItem(item);
                await DoIncrement(item);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks stock only for Increment actions on stock-tracked rows, and returns true in every
        /// other case. A shortage surfaces as a thrown message, not a false result.
        /// </summary>
        private async Task<bool> BeforeAddGridRow(OrderItem master)
        {
            if (master.CashierAction == CashierAction.Increment && master.StockFlag == 1)
            {
                // A zero quantity is counted as 1 for the stock check.
                var sum = orderObject.Items.FindAll(x => x.SpecId == master.SpecId).Sum(y => y.Quantity);
                // For example, with 2 units of the spec already in the order and a new row of
                // quantity 0, the check asks for 3.
                await AllowSaleStock(master.SpecId, master.DisplayName,
                    sum + (master.Quantity == 0 ? 1 : master.Quantity));
            }

            return true;
        }

        /// <summary>
        /// 刷新界面列表
        /// </summary>
        public async Task UpdateGridAllRow()
        {
            if (orderObject == null)
            {
                return;
            }

            try
            {
                // Each row is recalculated with refreshOrder false. The totals are computed once
                // in the finally block.
                foreach (var item in orderObject.Items)
                {
                    await UpdateGridRow(item, false);
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "更新购物车整个列表数据发生异常");
            }
            finally
            {
                OrderBusiness.Calculate(orderObject);
                await RefreshSummary();
            }
        }


        /// <summary>
        /// 13位条码查找商品
        /// </summary>
        /// <param name="inputVal"></param>
        /// <param name="productList"></param>
        /// <param name="barcodeType"></param>
        /// <param name="barcodeMoneyDegree"></param>
        /// <param name="barcodeWeightDegree"></param>
        /// <param name="barcodeCountWeightDegree"></param>
        private async Task SearchBarcodeProduct13(string inputVal, List<ProductExt> productList, string barcodeType,
            int barcodeMoneyDegree, int barcodeWeightDegree, int barcodeCountWeightDegree)
        {
            // The product code is the 5 characters after the 2-character flag. For example,
            // "2112345006508" gives product code "12345" and data "00650". This assumes the flag
            // is 2 characters long.
            var barcode = inputVal.Substring(2, 5);
            // The 5 characters are compared exactly with each product's BarCode. A match that is
            // not a weighed product is refused with the same not-found message.
            var p = productList.FirstOrDefault(x => barcode.Equals(x.BarCode));
            if (p != null && p.WeightFlag == 1)
            {
                if (barcodeType == "12") //单价*重量
                {
                    // Five data digits after the product code. With money precision 2, "00650"
                    // reads as 6.50.
                    var barcode13 = inputVal.Substring(7, 5);
                    decimal realPayAmount = 0;
                    decimal realQuantity = 0;
                    // A precision outside 0 to 3 shows an error and returns without throwing, so
                    // Insert still reports success.
                    if (barcodeMoneyDegree >= 0 && barcodeMoneyDegree <= 3) //金额精度在1-3位小数
                    {
                        realPayAmount = barcode13.FormatDegree(barcodeMoneyDegree);
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage("条码金额精度设置错误：" + barcodeMoneyDegree);
                        return;
                    }

                    // A zero or negative special price cannot turn an amount into a quantity, so
                    // such items are refused.
                    if (p.SpecialPrice <= 0)
                    {
                        //称料金额
                        var newOrderItem =
                            orderBusiness.NewOrderItem(orderObject, p,
                                OrderItemJoinType.扫描金额码);
                        // Items with no positive special price are refused. The row built here is
                        // not added to the order.
                        if (newOrderItem != null)
                        {
                            newOrderItem.LabelAmount = realPayAmount;
                            ThrowMsgEx("不允许销售零价商品");
                        }
                    }
                    else
                    {
                        // Only the value 1 prices by the sale price. An unset value uses the
                        // special price.
                        var getSpecPrice = BusinessDataCache.Cache.GetLineSalesSetting("get_special_price_when_barcode13");
                        // Setting "1" prices by the sale price, and otherwise by the special
                        // price. A zero price falls back to the special price so the division
                        // below has a divisor.
                        var getPrice = getSpecPrice == "1" ? p.SalePrice : p.SpecialPrice; //如果未设置按照秤体内金额处理
                        if (getPrice == 0)
                        {
                            getPrice = p.SpecialPrice;
                        }

                        var w = 3;
                        // Tries 3, then 4, then 5 decimal places for the quantity, and stops at
                        // the first one where quantity times unit price rounds back to the label
                        // amount. For example, 10.00 at 3.00 a unit gives 3.333, and 3.333 × 3.00
                        // = 9.999, which rounds to 10.00, so the loop stops at 3 places.
                        do
                        {
                            realQuantity = OrderUtils.ToRound(realPayAmount / getPrice, w);
                            w++;
                        } while (w <= 5 && (realQuantity * getPrice).ToRound() != realPayAmount);

                        // When the sale price is used and differs from the special price, the row
                        // is added as a free-code row without a label amount.
                        if (getSpecPrice != "1" || (getSpecPrice == "1" && p.SalePrice == p.SpecialPrice))
                        {
                            //添加到购物车中
                            if ((realQuantity * getPrice).ToRound() != realPayAmount)
                            {
                                // Reached when no quantity up to 5 places reproduces the label
                                // amount. A row is built from a clone of the product with the
                                // computed quantity and the label amount.
                                var p1 = ObjectCopyUtil.DeepCloneByEmit(p);
                                var orderItem =
                                    orderBusiness.NewOrderItem(orderObject, p1,
                                        OrderItemJoinType.扫描金额码);
                                orderItem.Quantity = realQuantity;
                                orderItem.LabelAmount = realPayAmount;
                                // AddGridRow gets the cached product and the row built from its
                                // clone.
                                await AddGridRow(p, orderItem); //添加到购物车列表中
                                PromotionItem orderItemPromotion = null;
                                // An existing member single price promotion is reused and stamped
                                // with the current worker and time. Otherwise a new one is created
                                // and added.
                                if (orderItem.Promotions != null)
                                {
                                    if (orderItem.Promotions.Exists(x =>
                                        x.PromotionType == PromotionType.MemberSinglePrice))
                                    {
                                        orderItemPromotion =
                                            orderItem.Promotions.Find(x =>
                                                x.PromotionType == PromotionType.MemberSinglePrice);
                                        orderItemPromotion.CreateUser = BusinessConsts.Worker.No;
                                        orderItemPromotion.CreateDate = DateTimeUtil.GetNowFormat();
                                    }
                                    else
                                    {
                                        orderItemPromotion =
                                            PromotionBusiness.NewPromotion(orderItem,
                                                PromotionType.MemberSinglePrice);
                                        orderItem.Promotions.Add(orderItemPromotion);
                                    }
                                }
                                else
                                {
                                    orderItemPromotion =
                                        PromotionBusiness.NewPromotion(orderItem, PromotionType.MemberSinglePrice);
                                    orderItem.Promotions.Add(orderItemPromotion);
                                }

                                // The override is marked offline and disabled, uses the special
                                // price as the bargain price, and states that the scale price
                                // applies.
                                orderItemPromotion.OnlineFlag = 0;
                                orderItemPromotion.BargainPrice = p.SpecialPrice;
                                orderItemPromotion.Reason = "以秤内价格为准";
                                orderItemPromotion.Enabled = false;

                                // Every other promotion is dropped so that only the scale-price
                                // override affects this row.
                                orderItem.Promotions.RemoveAll(
                                    x => x.PromotionType != PromotionType.MemberSinglePrice);
                                orderItem.AttendPromotions = null;

                                await UpdateGridRow(orderItem);
                            }
                            else
                            {
                                // When the quantity reproduces the label amount, the normal add
                                // path is used with that amount as the label amount.
                                await AddGridRowWithQuantity(p, realQuantity, OrderItemJoinType.扫描金额码,
                                    realPayAmount); //添加到购物车列表中
                            }
                        }
                        else
                        {
                            await AddGridRowWithQuantity(p, realQuantity, OrderItemJoinType.扫描数量码, 0);
                        }
                    }
                }
                else //数量*重量
                {
                    // Weight labels read the same five data characters as amount labels.
                    var barcode13 = inputVal.Substring(7, 5);
                    decimal realQuantity = 0;
                    // Weight ways other than Steelyard and CountWeight leave the quantity at 0,
                    // which AddGridRowGetWeight then refuses for weighed products.
                    switch (p.WeightWay)
                    {
                        case ProductWeightWay.Steelyard:
                            if (barcodeWeightDegree >= 0 && barcodeWeightDegree <= 3) //重量精度在1-3位小数
                            {
                                realQuantity = barcode13.FormatDegree(barcodeWeightDegree);
                                if (_weightResult2UnitJin)
                                {
                                    // Scale readings are doubled when the jin unit setting is on.
                                    // For example, 0.500 becomes 1.000.
                                    realQuantity = OrderUtils.ToRound(realQuantity * 2, 3);
                                }
                            }
                            else
                            {
                                await AlertDialog.ShowErrorMessage("条码重量精度设置错误：" + barcodeWeightDegree);
                                return;
                            }

                            break;
                        case ProductWeightWay.CountWeight:
                            if (barcodeCountWeightDegree >= 0 && barcodeCountWeightDegree <= 3) //金额精度在1-3位小数
                            {
                                realQuantity = barcode13.FormatDegree(barcodeCountWeightDegree);
                            }
                            else
                            {
                                await AlertDialog.ShowErrorMessage("计数商品重量精确度设置错误：" + barcodeCountWeightDegree);
                                return;
                            }

                            break;
                    }

                    // The quantity goes through the normal add path, which refuses a weighed
                    // product with quantity 0.
                    await AddGridRowWithQuantity(p, realQuantity, OrderItemJoinType.扫描数量码, 0);
                }
            }
            else
            {
                ThrowMsgEx("商品不存在");
            }
        }

        /// <summary>
        /// 18位条码查找商品
        /// </summary>
        /// <param name="inputVal"></param>
        /// <param name="productList"></param>
        /// <param name="barcodeType"></param>
        /// <param name="barcodeMoneyDegree"></param>
        /// <param name="barcodeWeightDegree"></param>
        /// <param name="isSteelyardPrice"></param>
        /// <param name="barcodeCountWeightDegree"></param>
        private async Task SearchBarcodeProduct18(string inputVal, List<ProductExt> productList, string barcodeType,
            int barcodeMoneyDegree, int barcodeWeightDegree, bool isSteelyardPrice, int barcodeCountWeightDegree)
        {
            var barcode = inputVal.Substring(2, 5); //商品编号
            // As for 13-digit labels, the product must match the 5-character code exactly and be
            // weighed.
            var p = productList.FirstOrDefault(x => barcode.Equals(x.BarCode));
            if (p != null && p.WeightFlag == 1)
            {
                var barcodeAmount = String.Empty;
                var barcodeWeight = String.Empty;
                // In 18-digit labels the two 5-digit fields swap places by type. Type "12" puts
                // the amount first and the weight second, and other types put the weight first.
                if (barcodeType == "12") //单价*重量
                {
                    barcodeAmount = inputVal.Substring(7, 5);
                    barcodeWeight = inputVal.Substring(12, 5);
                }
                else
                {
                    barcodeWeight = inputVal.Substring(7, 5);
                    barcodeAmount = inputVal.Substring(12, 5);
                }

                decimal realPayAmount = 0;
                // A precision outside 0 to 3 shows an error and returns, so nothing is added.
                if (barcodeMoneyDegree >= 0 && barcodeMoneyDegree <= 3) //金额精度在1-3位小数
                {
                    realPayAmount = barcodeAmount.FormatDegree(barcodeMoneyDegree);
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("条码金额精度设置错误：" + barcodeMoneyDegree);
                    return;
                }

                decimal realQuantity = 0;
                // Weight ways other than Steelyard and CountWeight leave the quantity at 0.
                switch (p.WeightWay)
                {
                    case ProductWeightWay.Steelyard:
                        if (barcodeWeightDegree >= 0 && barcodeWeightDegree <= 3) //重量精度在1-3位小数
                        {
                            realQuantity = barcodeWeight.FormatDegree(barcodeWeightDegree);
                            if (_weightResult2UnitJin) //自定义计重方式为斤时，重量2倍→斤
                            {
                                realQuantity = OrderUtils.ToRound(realQuantity * 2, 3);
                            }
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage("条码重量精度设置错误：" + barcodeWeightDegree);
                            return;
                        }

                        break;
                    case ProductWeightWay.CountWeight:
                        if (barcodeCountWeightDegree >= 0 && barcodeCountWeightDegree <= 3) //金额精度在1-3位小数
                        {
                            realQuantity = barcodeWeight.FormatDegree(barcodeCountWeightDegree);
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage("计数商品重量精确度设置错误：" + barcodeCountWeightDegree);
                            return;
                        }

                        break;
                }

                // The unit price comes from the label: amount divided by weight, rounded to 2
                // places. For example, 12.60 over 0.450 gives 28.00. A zero weight makes this
                // division throw.
                decimal price = OrderUtils.ToRound(realPayAmount / realQuantity, 2);
                // A derived price equal to the special price needs no override, so the row is
                // added normally in the else branch below.
                if (price != p.SpecialPrice)
                {
                    // A clone of the product builds the row. Its join type follows the label type:
                    // amount label for 12 and quantity label otherwise.
                    var p1 = ObjectCopyUtil.DeepCloneByEmit(p);
                    var orderItem =
                        orderBusiness.NewOrderItem(orderObject, p1,
                            barcodeType == "12"
                                ? OrderItemJoinType.扫描金额码
                                : OrderItemJoinType.扫描数量码);
                    orderItem.Quantity = realQuantity;
                    orderItem.LabelAmount = realPayAmount;
                    await AddGridRow(p, orderItem); //添加到购物车列表中
                    // The price is overridden only when the row still differs from the label
                    // price, and either the row is not skipped for weight pricing or the line
                    // setting asks for the scale's own price.
                    if (orderItem.Price != price &&
                        (!OrderUtils.SkipWeigthPrice(orderItem) || isSteelyardPrice))
                    {
                        //如果商品价格不等于秤内价格，且限价没有限制的情况下会处理为一致价格，后续限价类型冲突时需要处理
                        PromotionItem orderItemPromotion = null;
                        // An existing member single price promotion is reused and stamped with the
                        // current worker and time. Otherwise a new one is created and added.
                        if (orderItem.Promotions != null)
                        {
                            if (orderItem.Promotions.Exists(x => x.PromotionType == PromotionType.MemberSinglePrice))
                            {
                                orderItemPromotion =
                                    orderItem.Promotions.Find(x => x.PromotionType == PromotionType.MemberSinglePrice);
                                orderItemPromotion.CreateUser = BusinessConsts.Worker.No;
                                orderItemPromotion.CreateDate = DateTimeUtil.GetNowFormat();
                            }
                            else
                            {
                                orderItemPromotion =
                                    PromotionBusiness.NewPromotion(orderItem,
                                        PromotionType.MemberSinglePrice);
                                orderItem.Promotions.Add(orderItemPromotion);
                            }
                        }
                        else
                        {
                            orderItemPromotion =
                                PromotionBusiness.NewPromotion(orderItem, PromotionType.MemberSinglePrice);
                            orderItem.Promotions.Add(orderItemPromotion);
                        }

                        orderItemPromotion.OnlineFlag = 0;
                        // The bargain price is the price derived from the label, where the
                        // 13-digit path uses the special price.
                        orderItemPromotion.BargainPrice = price;
                        orderItemPromotion.Reason = "以秤内价格为准";
                        orderItemPromotion.Enabled = false;

                        // Every other promotion is dropped so that only the scale-price override
                        // affects this row.
                        orderItem.Promotions.RemoveAll(x => x.PromotionType != PromotionType.MemberSinglePrice);
                        orderItem.AttendPromotions = null;

                        // Records whether the scale price was requested, so later calculation of
                        // this row can tell which price source applies.
                        orderItem.Product18IsSteelyardPrice = isSteelyardPrice;
                        await UpdateGridRow(orderItem);
                    }
                }
                else
                {
                    // When the derived price equals the special price, the label amount is still
                    // passed on, so the row keeps it.
                    await AddGridRowWithQuantity(p, realQuantity,
                        barcodeType == "12" ? OrderItemJoinType.扫描金额码 : OrderItemJoinType.扫描数量码,
                        realPayAmount);
                }
            }
            else
            {
                ThrowMsgEx("商品不存在");
            }
        }

        /// <summary>
        /// 根据商品ID和数量添加行
        /// </summary>
        /// <param name="product"></param>
        /// <param name="quantity"></param>
        /// <param name="joinType"></param>
        private async Task AddGridRowWithQuantity(ProductExt product, decimal quantity, OrderItemJoinType joinType,
            decimal labelAmount = 0)
        {
            // The data authorisation check on the product throws its message when it refuses.
            var ret = DALLALIN.RENRIRA.Android.Business.OrderBusiness.Instance.CheckDataAuth(product);
            if (!ret.Item1)
            {
                ThrowMsgEx(ret.Item2);
            }

            // The later steps receive the result of DeepCloneByEmit, not the product from the
            // product list.
            var newProduct = ObjectCopyUtil.DeepCloneByEmit(product);
            // When a clerk is required, SelectSaleManEnable may add the product itself; it is then
            // not added again here.
            if (await SelectSaleManEnable(newProduct, quantity, joinType, labelAmount)) return;
            LogUtil.Info($"选择商品<{newProduct.Name}>");
            await AddGridRowGetWeight(newProduct, quantity, joinType, labelAmount);
        }

        /// <summary>
        /// 是否需要选择导购员
        /// </summary>
        private async Task<bool> SelectSaleManEnable(ProductExt product, decimal quantity, OrderItemJoinType joinType,
            decimal labelAmount = 0)
        {
            var orderWorkerNoNotNull =
                BusinessDataCache.Cache.GetLineSalesSetting("order_worker_notNull"); //收银时促销员字段不可为空
            // This applies only when the required-clerk setting is 1 and the order header has no
            // clerk name.
            if (!string.IsNullOrEmpty(orderWorkerNoNotNull) && orderWorkerNoNotNull.Equals("1") &&
                string.IsNullOrEmpty(orderObject.SalesName))
            {
                return await SelectSalesForm(product, quantity, joinType, labelAmount);
            }

            return false;
        }

        /// <summary>
        /// 选择导购员
        /// </summary>
        /// <returns></returns>
        private async Task<bool> SelectSalesForm(ProductExt product, decimal quantity, OrderItemJoinType joinType,
            decimal labelAmount = 0)
        {
            // The logged-in worker becomes the clerk, and no selection dialog is shown here.
            var curSales = BusinessConsts.Worker;
            // When the clerk field is required and empty, the current worker becomes the pending
            // clerk. The product is then added through AddGridRowGetWeight, and RefreshSales
            // applies that clerk on each later add.
            if (product != null && !orderObject.ExchangeGoods)
            {
                salesTemp = curSales;
                await AddGridRowGetWeight(product, quantity, joinType, labelAmount);
                await RefreshGrid(true); //刷新界面
                LogUtil.Info($"先选择导购({salesTemp.Name})，后选择商品<{product.Name}>");
                return true;
            }
            else
            {
                // For exchange orders or a null product, the worker is set directly and false is
                // returned, so the caller adds the product itself.
                await SettingSaleMan(curSales, false);
            }

            return false;
        }

        /// <summary>
        /// 添加商品
        /// </summary>
        /// <param name="product"></param>
        /// <param name="quantity"></param>
        /// <param name="joinType"></param>
        /// <param name="labelAmount"></param>
        /// <exception cref="MsgException"></exception>
        private async Task AddGridRowGetWeight(ProductExt product, decimal quantity, OrderItemJoinType joinType,
            decimal labelAmount = 0)
        {
            // The quantity is passed on unchanged, and a non-weighed product with 0 keeps
            // NewOrderItem's default quantity.
            decimal realQuantity = quantity;
            // A weighed product with zero quantity is refused, since there is nothing to price.
            if (product.WeightFlag == 1 && realQuantity == 0) //期待输入重量的情况
            {
                ThrowMsgEx("称重商品，数量不能为0");
            }
            else
            {
                await AddGridRow4Spec(product, realQuantity, joinType, false, labelAmount);
            }
        }

        /// <summary>
        /// Repeats the category rule for every product click and adds with quantity 0, which leaves
        /// the row's default quantity in place.
        /// </summary>
        private async Task DoProductClick(ProductExt product, OrderItemJoinType joinType)
        {
            if (!selectedCategoryIds.IsNullOrEmpty() &&
                BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySettingEnable", false) &&
                BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySalesEnable", false) && !selectedCategoryIds.Contains(product.CategoryId))
            {
                ThrowMsgEx($"当前搜索商品[{product.Name}]所属分类[{product.CategoryId}]设置为不显示并且不允许销售！");
            }

            await AddGridRowWithQuantity(product, 0, joinType);
        }

        public async Task RemoveOrderItem(OrderItem item)
        {
            var isNeedUpdateAll = false;
            // Deleting a row also removes its child rows, such as package details.
            var deleteRows = orderObject.Items.FindAll(x => x.Id == item.Id || x.ParentId == item.Id);
            if (deleteRows.Count > 0)
            {
                foreach (var row in deleteRows)
                {
                    orderObject.Items.Remove(row);
                    if (orderObject.WeightContinueItems.Exists(x => x.Id == row.Id))
                    {
                        orderObject.WeightContinueItems.Remove(row);
                    }

                    // The log text uses the details of the row passed in for each removed row, so
                    // a package is logged once per row with the parent's data.
                    var logText = string.Format("门店:{0},[{1}]执行了[删除单品]操作,删除商品为[{2}],数量为[{3}],金额为[{4}]",
                        BusinessConsts.Store.Name, BusinessConsts.Worker.Name, item.ProductName, item.Quantity,
                        item.ReceivableAmount);
                    WriteBizLog(LogAction.Operator, ModuleKeyCode.CashierDelItem, logText, "", item.TradeNo,
                        item.ReceivableAmount, item.BarCode, item.SpecId, item.ProductName,
                        item.SpecName);
                    var quantity = row.Quantity;
                    // Promotions are recalculated after each removal, and a split remainder is
                    // added back as its own split-add row.
                    var promotionResult = await PromotionEngine.Calculate(orderObject, row);
                    if (promotionResult.Item2 && !isNeedUpdateAll)
                    {
                        isNeedUpdateAll = true;
                    }

                    if (promotionResult.Item3 != quantity && promotionResult.Item3 != 0)
                    {
                        var product = row.ProductExt;
                        var newOrderItem = orderBusiness.NewOrderItem(orderObject, product, OrderItemJoinType.SplitAdd);
                        newOrderItem.Quantity = quantity - promotionResult.Item3;
                        newOrderItem.SplitFlag = true;
                        await AddGridRow(product, newOrderItem);
                    }
                }
            }

            await RefreshGrid(true);
        }


        #region 会员相关

        /// <summary>
        /// 为收银单赋值会员
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        private async Task ApplyMember(Member member)
        {
            // Any earlier member's discounts are cleared before the new member is applied, so they
            // do not stack.
            await CancelMember();

            // The level is looked up only when a level number is set. Otherwise MemberLevel keeps
            // what the member object had, and ApplyVipDiscount skips level pricing when it is
            // null.
            if (!string.IsNullOrEmpty(member.MemberLevelNo))
            {
                var memberLevel = MemberBusiness.Instance.GetMemberLevel(member.MemberLevelNo);
                member.MemberLevel = memberLevel;
            }

            // The clerk is set from the member before the member is stored on the order.
            await MemberDefaultSales(member);
            orderObject.Member = member;
            // Every row is repriced for the new member before the member info refresh.
            await ApplyAllItemVipDiscount();
            await RefreshMemberInfo();
        }

        private async Task MemberDefaultSales(Member member)
        {
            // The member's linked clerk is used only when no clerk is set yet and the line setting
            // is "1".
            if (string.IsNullOrEmpty(orderObject.SalesCode))
            {
                var memberWorkerNoFlag = BusinessDataCache.Cache.GetLineSalesSetting("order_worker_default_vipRelation_worker");
                if (!string.IsNullOrEmpty(memberWorkerNoFlag) &&
                    memberWorkerNoFlag.Equals("1"))
                {
                    Worker sales = null;
                    if (member != null && member.SalesClerk != null)
                    {
                        // Looks the clerk up by worker number. A missing worker leaves sales null,
                        // which SettingSaleMan treats as clearing the clerk.
                        var c = await orderBusiness.Query<Worker>(x => x.No == member.SalesClerk);
                        sales = c?.FirstOrDefault();
                    }

                    await SettingSaleMan(sales, true);
                }
            }
            else
            {
                // When a clerk is already set, only a null member clears the header clerk.
                if (member == null)
                {
                    await SettingSaleMan(null, true);
                }
            }
        }

        /// <summary>
        /// 会员重新计算折扣
        /// </summary>
        public async Task ApplyAllItemVipDiscount()
        {
            if (orderObject.Member == null)
            {
                return;
            }

            if (orderObject.Member?.DefaultCard == null)
            {
                return;
            }

            // effectFlag collects whether any promotion or member pricing changed the grid. It
            // chooses between a full refresh and a totals recalculation at the end.
            var effectFlag = false;
            var quantity = 0M;
            OrderItem applyItem = null;
            var addItemFlag = false;
            // Loops over a copy, because promotions and splits change orderObject.Items during the
            // loop. Rows that have since been removed are skipped.
            var copyOrder = DALLALIN.RENRIRA.Android.Common.ObjectCopyUtil.DeepCloneByEmit(orderObject);
            foreach (var item in copyOrder.Items)
            {
                var newOrderItem = orderObject.Items.FirstOrDefault(x => x.Id == item.Id);
                if (newOrderItem == null) continue;
                // The quantity is recorded only until the first split. The split remainder later
                // uses that quantity minus the split row's current quantity.
                if (addItemFlag == false)
                {
                    quantity = newOrderItem.Quantity;
                }

                // When Item1 is true, Item2 chooses between an immediate full refresh and a
                // refresh of this row alone.
                var promotionResult = await PromotionEngine.Calculate(orderObject, newOrderItem);
                if (promotionResult.Item1)
                {
                    if (promotionResult.Item2)
                    {
                        if (effectFlag == false)
                        {
                            effectFlag = true;
                        }

                        await RefreshGrid(true);
                    }
                    else
                    {
                        await UpdateGridRow(newOrderItem);
                    }
                }

                if (promotionResult.Item3 != quantity && promotionResult.Item3 != 0)
                {
                    applyItem = newOrderItem;
                    addItemFlag = true;
                }

                // Member level pricing runs without a grid update. Plus pricing then runs in edit
                // mode, since the row is already in the quota sum.
                var discountEffect = await ApplyVipDiscount(newOrderItem, false); // 如果数量没有变化且仅避免拆分那么不需要更新
                if (discountEffect)
                {
                    effectFlag = discountEffect;
                }

                OrderBusiness.Calculate(newOrderItem, false);
                var plusEffect = ApplyPlusDiscount(newOrderItem, true);
                if (plusEffect)
                {
                    effectFlag = plusEffect;
                    OrderBusiness.Calculate(newOrderItem, false);
                }
            }

            if (effectFlag)
            {
                await UpdateGridAllRow();
            }
            else
            {
                OrderBusiness.Calculate(orderObject);
            }

            // Only one split row is added, for the last row that split. For example, a row of 5
            // where the promotion keeps 3 adds a split row of 2.
            if (applyItem != null)
            {
                var product = applyItem.ProductExt;
                var newOrderItem = orderBusiness.NewOrderItem(orderObject, product, OrderItemJoinType.SplitAdd);
                newOrderItem.Quantity = quantity - applyItem.Quantity;
                newOrderItem.SplitFlag = true;
                await AddGridRow(product, newOrderItem);
            }
        }

        /// <summary>
        /// 取消会员
        /// </summary>
        public async Task CancelMember()
        {
            // Member and plus-price promotions are removed from every row, and the rows are
            // recalculated at normal pricing.
            orderObject.Member = null;
            // The order's member flag is reset before rows are repriced, so promotions run without
            // member pricing.
            orderObject.IsMember = (int)YesOrNoEnum.N;
            await RefreshMemberInfo();
            // ToList loops over a snapshot, because AddGridRow adds split rows to Items during the
            // loop.
            foreach (var item in orderObject.Items.ToList())
            {
                if (item.Promotions != null)
                {
                    item.Promotions.RemoveAll(x => x.PromotionType == PromotionType.会员等级优惠);
                    item.Promotions.RemoveAll(x => x.PromotionType == PromotionType.PLUS会员价优惠);
                }

                // As in ApplyAllItemVipDiscount, the part a buying limit cut off goes to a split row.
                var quantity = item.Quantity;
                var promotionResult = await PromotionEngine.Calculate(orderObject, item);
                if (promotionResult.Item3 != quantity && promotionResult.Item3 != 0)
                {
                    var newOrderItem = orderBusiness.NewOrderItem(orderObject, item.ProductExt, OrderItemJoinType.SplitAdd);
                    newOrderItem.Quantity = quantity - promotionResult.Item3;
                    newOrderItem.SplitFlag = true;
                    await AddGridRow(item.ProductExt, newOrderItem);
                }
            }

            // A full refresh recalculates every row and the order totals after all promotions ran.
            await UpdateGridAllRow();
        }

        /// <summary>
        /// Completes at once. The member area is drawn from orderObject.Member when the page
        /// renders.
        /// </summary>
        private Task RefreshMemberInfo(bool isCheckout = false)
        {
            return Task.CompletedTask;
        }

        #endregion

        #region 界面

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The page is built as a header, the goods list, a footer with member and settle
            // areas, then the scan input and three drawers. Sequence numbers are fixed per call
            // site, so the renderer can match frames between renders.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "shopping-container");
            // Each element gets the scoped CSS attribute so the component's scoped styles apply to
            // hand-built markup.
            builder.AddAttribute(2, CssScope);

            // 顶部：导购、取消交易
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, CssScope);
            builder.AddMarkupContent(5, $"<div class=\"header-left\" {CssScope}><img class=\"logo\" src=\"images/logo.png\" {CssScope}></div>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "header-right");
            builder.AddAttribute(8, CssScope);
            // With no clerk the clerk button is shown. With a clerk set, its code is shown, and
            // clicking it asks whether to cancel the clerk.
            if (orderObject?.SalesCode?.IsNullOrEmpty() ?? true)
            {
                builder.OpenComponent<Button>(9);
                builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowSaleWorkerDialog));
                builder.AddAttribute(11, "Text", "导购");
                builder.AddAttribute(12, "IsAsync", true);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelSaleWorker));
                builder.AddAttribute(15, "tabindex", "1");
                builder.AddAttribute(16, CssScope);
                builder.AddMarkupContent(17, "导购：");
                builder.AddContent(18, orderObject?.SalesCode);
                builder.CloseElement();
            }
            builder.OpenComponent<Button>(19);
            builder.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowCancelOrderDialog));
            builder.AddAttribute(21, "Text", "取消交易");
            builder.AddAttribute(22, "IsAsync", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // 商品列表
            builder.OpenElement(24, "main");
            builder.AddAttribute(25, CssScope);
            builder.OpenComponent<Scroll>(26);
            builder.AddAttribute(27, "id", "goods-list");
            // RenderGoodsList draws the rows inside the Scroll component whose id
            // OnAfterRenderAsync passes to the scroll script.
            builder.AddAttribute(28, "ChildContent", (RenderFragment)RenderGoodsList);
            builder.CloseComponent();
            builder.CloseElement();

            // 底部：会员、购物袋、条码、结账
            builder.OpenElement(36, "footer");
            builder.AddAttribute(37, CssScope);
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "toolbar");
            builder.AddAttribute(40, CssScope);
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "toolbar-left");
            builder.AddAttribute(43, CssScope);
            builder.AddMarkupContent(44, $"<img class=\"member-avatar\" src=\"images/default_my_icon.png\" {CssScope}>");
            // Member details and the popover appear only for a member with a default card.
            // Otherwise a login area calls the same ShowMemberOrAdd handler.
            if (orderObject?.Member?.DefaultCard != null)
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "id", "member-trigger");
                builder.AddAttribute(47, "class", "member-info");
                builder.AddAttribute(48, "tabindex", "1");
                builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowMemberOrAdd));
                builder.AddAttribute(50, CssScope);
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, CssScope);
                builder.AddContent(53, orderObject.Member.Name);
                builder.CloseElement();
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, CssScope);
                builder.AddContent(57, orderObject.Member.Mobile);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "id", "member-popover");
                builder.AddAttribute(61, "class", "member-popover");
                builder.AddAttribute(62, CssScope);
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "member-popover-inner");
                builder.AddAttribute(65, CssScope);
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "name");
                builder.AddAttribute(68, CssScope);
                builder.AddContent(69, orderObject?.Member?.Name);
                builder.CloseElement();
                builder.OpenComponent<Button>(71);
                builder.AddAttribute(72, "id", "member-hide");
                builder.AddAttribute(73, "class", "cancel-btn");
                builder.AddAttribute(74, "Text", "取消会员");
                // The cancel button calls CancelMember, which reprices every row at normal
                // pricing.
                builder.AddAttribute(75, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelMember));
                builder.AddAttribute(76, "IsAsync", true);
                builder.CloseComponent();
                builder.OpenElement(78, "div");
                builder.AddAttribute(79, CssScope);
                builder.AddMarkupContent(80, "卡号：");
                builder.AddContent(81, orderObject?.Member?.DefaultCard?.CardNo);
                builder.CloseElement();
                builder.OpenElement(83, "div");
                builder.AddAttribute(84, CssScope);
                builder.AddMarkupContent(85, "积分：");
                builder.AddContent(86, (object)orderObject?.Member?.TotalPoint);
                builder.CloseElement();
                builder.OpenElement(88, "div");
                builder.AddAttribute(89, CssScope);
                builder.AddMarkupContent(90, "余额：");
                builder.AddContent(91, (object)orderObject?.Member?.DefaultCard?.TotalAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "member-info");
                builder.AddAttribute(94, "tabindex", "1");
                builder.AddAttribute(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowMemberOrAdd));
                builder.AddAttribute(96, CssScope);
                builder.AddMarkupContent(97, $"<div {CssScope}>会员登录</div>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "toolbar-right");
            builder.AddAttribute(101, CssScope);
            builder.OpenComponent<Button>(102);
            builder.AddAttribute(103, "Icon", "images/gwd_icon.png");
            builder.AddAttribute(104, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowBagDialog));
            builder.AddAttribute(105, "IsAsync", true);
            builder.AddAttribute(106, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(107, "购物袋")));
            builder.CloseComponent();
            builder.OpenComponent<Button>(109);
            builder.AddAttribute(110, "Icon", "images/txm_icon.png");
            builder.AddAttribute(111, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowBarCodeDialog));
            builder.AddAttribute(112, "IsAsync", true);
            builder.AddAttribute(113, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(114, "输入条码")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(116, "div");
            builder.AddAttribute(117, "class", "settle-wrapper");
            builder.AddAttribute(118, CssScope);
            builder.OpenElement(119, "div");
            builder.AddAttribute(120, "class", "settle-info");
            builder.AddAttribute(121, CssScope);
            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "settle-amount");
            builder.AddAttribute(124, CssScope);
            builder.OpenElement(125, "span");
            builder.AddAttribute(126, CssScope);
            builder.AddMarkupContent(127, "￥");
            // The totals are read straight from orderObject and show 0 without an order.
            builder.AddContent(128, orderObject?.ReceivableAmount ?? 0M);
            builder.CloseElement();
            builder.OpenElement(130, "span");
            builder.AddAttribute(131, CssScope);
            builder.AddMarkupContent(132, "（");
            builder.AddContent(133, orderObject?.TotalQuantity ?? 0M);
            builder.AddMarkupContent(134, "件）");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "settle-preferential");
            builder.AddAttribute(138, CssScope);
            builder.AddMarkupContent(139, $"<span {CssScope}>已优惠</span>");
            builder.OpenElement(140, "span");
            builder.AddAttribute(141, CssScope);
            builder.AddContent(142, (object)orderObject?.DiscountAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<Button>(144);
            builder.AddAttribute(145, "class", "settle-btn");
            builder.AddAttribute(146, "Text", "结账");
            builder.AddAttribute(147, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoSettle));
            builder.AddAttribute(148, "IsAsync", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 扫码输入、员工授权、支付方式、扫码支付
            builder.OpenComponent<ScanInputComp>(150);
            // Every scanner input reaches OnScanCallback, which routes it by the drawer flags.
            builder.AddAttribute(151, "OnScanCallback", EventCallback.Factory.Create<string>(this, OnScanCallback));
            builder.CloseComponent();

            builder.OpenComponent<WorkerAuthDrawer>(153);
            // IsOpen follows IsCancelOrder, and the drawer writes changes back through
            // IsOpenChanged.
            builder.AddAttribute(154, "IsOpen", IsCancelOrder);
            builder.AddAttribute(155, "IsOpenChanged", EventCallback.Factory.Create<bool>(this, value => IsCancelOrder = value));
            builder.CloseComponent();

            builder.OpenComponent<PayModeDrawer>(157);
            // Both pay drawers get the current order. Their references are captured for DoSettle
            // and OnSelectedPayMode.
            builder.AddAttribute(158, "Order", orderObject);
            builder.AddAttribute(159, "IsOpenChanged", EventCallback.Factory.Create<bool>(this, b => IsSelectPayMode = b));
            builder.AddAttribute(160, "OnSelectedPayMode", EventCallback.Factory.Create<string>(this, OnSelectedPayMode));
            builder.AddComponentReferenceCapture(161, value => _refPayModeDrawer = (PayModeDrawer)value);
            builder.CloseComponent();

            builder.OpenComponent<ScanPayDrawer>(163);
            builder.AddAttribute(164, "Order", orderObject);
            builder.AddAttribute(165, "IsOpenChanged", EventCallback.Factory.Create<bool>(this, b => IsScanPay = b));
            builder.AddComponentReferenceCapture(166, value => _refOnlinePayDrawer = (ScanPayDrawer)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// 购物车商品列表
        /// </summary>
        private void RenderGoodsList(RenderTreeBuilder builder)
        {
            // Package detail rows are hidden. Only top-level rows get quantity buttons.
            if (!(orderObject?.Items?.IsNullOrEmpty() ?? true))
            {
                foreach (var item in orderObject.Items)
                {
                    if (item.RowType != OrderRowType.捆绑明)
                    {
                        // Each visible row gets a GoodsInfoComp wired to Increment, Subtract and
                        // Delete, and each of these runs its work inside Invoke.
                        builder.OpenComponent<GoodsInfoComp>(29);
                        builder.AddAttribute(30, "OrderItem", item);
                        builder.AddAttribute(31, "OnIncrement", EventCallback.Factory.Create<OrderItem>(this, Increment));
                        builder.AddAttribute(32, "OnSubtract", EventCallback.Factory.Create<OrderItem>(this, Subtract));
                        builder.AddAttribute(33, "OnDelete", EventCallback.Factory.Create<OrderItem>(this, Delete));
                        builder.CloseComponent();
                    }
                }
            }
            else
            {
                // Shown when there is no order or it has no rows, prompting a barcode scan.
                builder.AddMarkupContent(34, $"<div class=\"empty\" {CssScope}><div class=\"empty-title\" {CssScope}>请扫描商品条码</div>\r\n                    <img class=\"empty-image\" src=\"images/empty.png\" {CssScope}></div>");
            }
        }

        #endregion
    }
}
