/*
 * Shows a dialog where an operator searches online payment or refund log records by trade number
 * and manually settles (核销) a record whose result was never confirmed. On init the search keyword
 * is set from TradeNo and OnLinePayLogBusiness.Query fills Logs, which BuildLogTable renders with
 * an action cell only where IsShowOpr allows. Clicking the action runs DoCheck: CheckData
 * validates first, then DoCheckOnline either accepts an already-successful log or queries the
 * payment service for its pay type and writes the new pay status. On success it passes a
 * ScanPayResult to OnCheckSuccessCallback, saves the returned quote status and re-queries the
 * list. Refund mode requires TradeNo and makes the search box read-only.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    public  class OnlinePayCheckDialogComp : Shared.BaseDialog<DialogResult>
    {
        /// <summary>
        /// The JS function "initTable" runs only on the first render, so re-renders after each
        /// query don't set it up again. It runs after render rather than in init because the table
        /// markup must already be in the DOM.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await base.JSRuntime.InvokeVoidAsync("initTable", new object[0]);
            }
         }


        [Parameter]
       public OnLinePayBusTypeEnum BusType { get; set; }

        [Parameter]
       public decimal Amount { get; set; }

        [Parameter]
        public bool IsRefund { get; set; }

        [Parameter]
        public string TradeNo { get; set; }

        [Parameter]
        public string PayTypeNo { get; set; }

        /// <summary>
        /// Takes the ScanPayResult built from the confirmed log and returns a quote view model that
        /// UpdatePayLogQuoteStatus then saves. When this is null, the success paths update only the
        /// pay status, leave the quote status alone and skip the re-query.
        /// </summary>
        [Parameter]
        public Func<ScanPayResult,Task<OnlinePayQuoteVModel>> OnCheckSuccessCallback { get; set; }

        /// <summary>
        /// DoQuery replaces this whole list on each query; the table treats null or empty as no
        /// rows.
        /// </summary>
        List<OnLinePayLog> Logs { get ; set ; } = new List<OnLinePayLog>();

        /// <summary>
        /// Pay type codes that get an action button in payment mode; IsShowOpr reads this list and
        /// DoCheckOnline switches on the same codes, so both must change together.
        /// </summary>
        List<string> SupportPayQueryPayType = new List<string>() { "04", "05", "09", "02" } ;
        /// <summary>
        /// Refund-mode counterpart; it has no "02" because DoCheckOnline has no refund query branch
        /// for that code.
        /// </summary>
        List<string> SupportRefundQueryPayType = new List<string>() { "04", "05", "09" };

        /// <summary>
        /// Search text, bound two-way to the input and passed to the log query.
        /// </summary>
        string keyword = string.Empty;
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Refund mode can't search freely, so a missing TradeNo shows an error and closes the
            // dialog; the return skips the initial query.
            if(IsRefund && StringExtend.IsNullOrEmpty(TradeNo))
            {
                await AlertDialog.ShowErrorMessage("退款手动核销需传参数TradeNo");
                await this.Close(DialogResult.Close);
                return;
            }
            // In refund mode the input is read-only, so every search there stays on TradeNo.
            keyword = TradeNo;
            await DoQuery();
        }

        /// <summary>
        /// The search button is wired to Submit, so submitting the dialog just re-runs the query
        /// with the current keyword.
        /// </summary>
        public override async Task Submit()
        {
            await DoQuery();
        }

        async Task DoQuery()
        {
            // The query is filtered by BusType, the keyword and PayTypeNo, and its result replaces
            // Logs.
            await Invoke(async () =>
            {
                Logs = await OnLinePayLogBusiness.Instance.Query(BusType, keyword, PayTypeNo);
            });
        }


        async Task DoCheck(OnLinePayLog log)
        {
            await Invoke(async () =>
            {
                // CheckData throws on a rule failure before any remote query, so a rejected record
                // never reaches DoCheckOnline.
                CheckData(log);
                await DoCheckOnline(log);
            });
        }

        async Task DoCheckOnline(OnLinePayLog log)
        {
            // A log already marked successful locally needs no remote query: it goes straight to
            // the callback and quote-status update.
            if (log.PayStatus == OnLinePayPayStatusEnum.成功)
            {
                if (this.OnCheckSuccessCallback != null)
                {
                    var scanPay = OnLinePayLogBusiness.Instance.TransPaylog2ScanPay(log);
                    var vm = await this.OnCheckSuccessCallback(scanPay);
                    await OnLinePayLogBusiness.Instance.UpdatePayLogQuoteStatus(vm);
                    await DoQuery();
                }
                await AlertDialog.ShowInfoMessage($"核销成功");
                await this.InvokeAsync(StateHasChanged);
            }
            else
            {         
                // In refund mode only codes 04, 05 and 09 query the refund status; any other code
                // does nothing and shows no message.
                if(this.IsRefund)
                {
                    switch(log.PayTypeNo)
                    {
                        case "04":
                        case "05":
                        case "09":
                            await DoCheckOnlineForOnlineRefund(log);
                            break;                       
                        default :
                            break;
                    }
                  
                }
                else
                {
                    // Payment mode uses the online query for 04, 05 and 09 and the card query for
                    // 02; other codes do nothing.
                    switch (log.PayTypeNo)
                    {
                        case "04":
                        case "05":
                        case "09":
                            await DoCheckOnlineForOnlinePay(log);
                            break;
                        case "02":
                            await DoCheckOnlineForCardPay(log);
                            break;
                        default:
                            break;
                    }
                }   
            }
        }

        
        async Task DoCheckOnlineForOnlinePay(OnLinePayLog log)
        {
            string id = log.Id;
            OnlinePayResultVModel result = await OnLinePayBusiness.Instance.OnLinePayQuery(id);
            // PAIED marks the log successful with the third-party number. The returned log
            // replaces the local one, so the ScanPayResult carries the updated fields. Any other
            // status records a failure with PayMsg and shows it.
            if (result.Status == VelviNix.OrderStaus.PAIED)
            {
                log = await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(result.OnlinePayLogId,OnLinePayPayStatusEnum.成功,result.PayMsg,result.ThirdPayNo);
                if (this.OnCheckSuccessCallback != null)
                {
                    var scanPay = OnLinePayLogBusiness.Instance.TransPaylog2ScanPay(log);
                    var vm = await this.OnCheckSuccessCallback(scanPay);
                    await OnLinePayLogBusiness.Instance.UpdatePayLogQuoteStatus(vm);
                    await DoQuery();
                }
                await AlertDialog.ShowInfoMessage($"核销成功");
                await this.InvokeAsync(StateHasChanged);
            }
            else
            {
                await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(result.OnlinePayLogId, OnLinePayPayStatusEnum.失败, result.PayMsg);
                await AlertDialog.ShowErrorMessage($"核销失败，" + result.PayMsg);
            }
        }

        async Task DoCheckOnlineForCardPay(OnLinePayLog log)
        {
            string id = log.Id;
            CardPayResultVModel result = await OnLinePayBusiness.Instance.CardPayQuery(id);
            if (result.Status == VelviNix.OrderStaus.PAIED)
            {
                log = await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(result.OnlinePayLogId, OnLinePayPayStatusEnum.成功, result.PayMsg,result.ThirdPayNo);
                if (this.OnCheckSuccessCallback != null)
                {
                    var scanPay = OnLinePayLogBusiness.Instance.TransPaylog2ScanPay(log);
                    // Card payments also carry the member-card details from the query response;
                    // the voucher number comes from the local log instead. Unlike the online
                    // branch, this success path shows no confirmation message.
                    scanPay.MemberCardPayEntity = new MemberCardPayEntity
                    {
                        CardFaceNo = result.CardPayResponse.CardFaceNo,
                        CardNo = result.CardPayResponse.CardNo,
                        MemberId = result.CardPayResponse.MemberId,
                        MemberName = result.CardPayResponse.Name,
                        Memo = result.CardPayResponse.Memo,
                        Mobile = result.CardPayResponse.Mobile,
                        OrderPaymentStatus = result.CardPayResponse.Status.ToString(),
                        PointValue = result.CardPayResponse.PointValue,
                        TotalAmount = result.CardPayResponse.TotalAmount,
                        TradeNo = result.CardPayResponse.TradeNo,
                        VoucherNo = log.VoucheNo
                    };
                    var vm = await this.OnCheckSuccessCallback(scanPay);
                    await OnLinePayLogBusiness.Instance.UpdatePayLogQuoteStatus(vm);
                    await DoQuery();
                }
            }
            else
            {
                await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(result.OnlinePayLogId, OnLinePayPayStatusEnum.失败, result.PayMsg);
                await AlertDialog.ShowErrorMessage($"核销失败，" + result.PayMsg);
            }
        }

        async Task DoCheckOnlineForOnlineRefund(OnLinePayLog log)
        {
            string id = log.Id;
            OnlinePayResultVModel result = await OnLinePayBusiness.Instance.OnLinePayRefundQuery(id);
            // A refund counts as settled only when the query reports REVOKED; the log's pay status
            // is then set to success, the same as for payments.
            if (result.Status == VelviNix.OrderStaus.REVOKED)
            {
                log = await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(result.OnlinePayLogId, OnLinePayPayStatusEnum.成功, result.PayMsg, result.ThirdPayNo);
                if (this.OnCheckSuccessCallback != null)
                {
                    var scanPay = OnLinePayLogBusiness.Instance.TransPaylog2ScanPay(log);
                    var vm = await this.OnCheckSuccessCallback(scanPay);
                    await OnLinePayLogBusiness.Instance.UpdatePayLogQuoteStatus(vm);
                    await DoQuery();
                }
            }
            else
            {
                await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(result.OnlinePayLogId, OnLinePayPayStatusEnum.失败, result.PayMsg);
                await AlertDialog.ShowErrorMessage($"核销失败，" + result.PayMsg);
            }
        }

        /// <summary>
        /// Rules apply only in payment mode; refunds skip them all. A record already quoted (已核销)
        /// is rejected, and so is a failed record unless its pay type is "02", whose status is
        /// re-queried from the card service. The amounts must match exactly: with Amount 50.00 and
        /// a log PayAmount of 49.90, this throws a message quoting both values.
        /// </summary>
        void CheckData(OnLinePayLog log)
        {
            if (!IsRefund)
            {
                ThrowMsgExIF(log.QuoteStatus == OnlinePayQuoteStatusEnum.已核销, $"支付单已被引用");
                ThrowMsgExIF(log.PayStatus == OnLinePayPayStatusEnum.失败 && log.PayTypeNo != "02", "核销失败！该笔支付没有成功！");
                ThrowMsgExIF(log.PayAmount != Amount, $"核销失败！金额不一致！待核销金额为{Amount}元，选择的记录金额为{log.PayAmount}元");
            }
        }

        /// <summary>
        /// Returns true only for records still awaiting a quote (待引用) whose pay type is in the list
        /// for the current mode. Failed records are hidden unless the type is "02". For example, a
        /// pending "02" record shows in payment mode but not in refund mode, because "02" isn't in
        /// SupportRefundQueryPayType.
        /// </summary>
        bool IsShowOpr(OnLinePayLog log)
        {
            if(log.QuoteStatus == OnlinePayQuoteStatusEnum.待引用)
            {
                if(log.PayStatus == OnLinePayPayStatusEnum.失败 && log.PayTypeNo != "02")
                {
                    return false ;
                }
                if(!IsRefund && SupportPayQueryPayType.Contains(log.PayTypeNo))
                {
                    return true;
                }
                if(IsRefund &&  SupportRefundQueryPayType.Contains(log.PayTypeNo))
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The markup is built by hand with fixed sequence numbers, one per source location, so
        /// Blazor's diff can match elements between renders; reusing a number for a different
        /// element would confuse it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main");
            BuildSearchArea(builder);
            BuildLogTable(builder);
            builder.CloseElement();
            builder.CloseElement();
        }

        void BuildSearchArea(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "search-wrap");
            builder.OpenComponent<Row>(12);
            builder.AddAttribute(13, "ItemsPerRow", ItemsPerRow.One);
            // The row's child content holds the search input with its button and, below them, a
            // red help note.
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(15, "div");
                content.AddAttribute(16, "class", "search-input");

                content.OpenComponent<BootstrapInput<string>>(17);
                // Refund mode locks the input so the search can't leave the required TradeNo.
                content.AddAttribute(18, "Readonly", IsRefund);
                content.AddAttribute(19, "PlaceHolder", "搜索：单号");
                content.AddAttribute(20, "Value", keyword);
                // ValueChanged writes the typed text back to keyword, and ValueExpression gives
                // the input the bound field, making the binding two-way.
                content.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => keyword = value));
                content.AddAttribute(22, "ValueExpression", (Expression<Func<string>>)(() => keyword));
                content.CloseComponent();

                content.OpenComponent<Button>(23);
                content.AddAttribute(24, "Text", "搜索");
                content.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                content.CloseComponent();

                content.CloseElement();

                content.OpenElement(26, "div");
                content.AddAttribute(27, "style", "color:red");
                content.AddContent(28, "核销说明:正常发起支付,但是没有查询到扫码支付成功状态,可以使用此功能进行支付核销！");
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        void BuildLogTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "m-table-container");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "m-table-inner");
            builder.OpenElement(44, "table");

            builder.OpenElement(45, "colgroup");
            // Eight widths for the eight header columns below; they add up to 100%
            // (6+23+10+21+10+10+10+10).
            foreach (var width in new[] { "6%", "23%", "10%", "21%", "10%", "10%", "10%", "10%" })
            {
                builder.OpenElement(46, "col");
                builder.AddAttribute(47, "style", $"width: {width}");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(50, "thead");
            builder.OpenElement(51, "tr");
            // The method and status column titles change between payment and refund wording to
            // match IsRefund.
            var headers = new[]
            {
                "行号",
                "单号",
                "金额",
                "时间",
                IsRefund ? "退款方式" : "支付方式",
                IsRefund ? "退款状态" : "支付状态",
                "是否使用",
                "操作"
            };
            foreach (var header in headers)
            {
                builder.OpenElement(52, "th");
                builder.AddContent(53, header);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(60, "tbody");
            // A null or empty Logs leaves the body with no rows.
            if (!IEnumerableExtend.IsNullOrEmpty(Logs))
            {
                // The row number starts again at 1 on every render, so it follows the current list
                // order, not anything stored.
                int rowNo = 1;
                foreach (var log in Logs)
                {
                    builder.OpenElement(61, "tr");
                    // Keying rows by log.Id lets the diff keep rows matched when Logs is replaced;
                    // Blazor throws if two rows share a key, so Ids must be unique in a result.
                    builder.SetKey(log.Id);

                    builder.OpenElement(62, "td");
                    builder.AddContent(63, rowNo++);
                    builder.CloseElement();

                    builder.OpenElement(64, "td");
                    builder.AddContent(65, log.TradeNo);
                    builder.CloseElement();

                    builder.OpenElement(66, "td");
                    builder.AddContent(67, log.PayAmount);
                    builder.CloseElement();

                    builder.OpenElement(68, "td");
                    // CreateDate is parsed from text to a DateTime and then formatted again for
                    // display.
                    builder.AddContent(69, DateTimeExtend.ToDateTimeString(StringExtend.ToDateTime(log.CreateDate)));
                    builder.CloseElement();

                    builder.OpenElement(70, "td");
                    builder.AddContent(71, log.PayTypeName);
                    builder.CloseElement();

                    builder.OpenElement(72, "td");
                    builder.AddContent(73, log.PayStatus);
                    builder.CloseElement();

                    builder.OpenElement(74, "td");
                    builder.AddContent(75, log.QuoteStatus);
                    builder.CloseElement();

                    builder.OpenElement(76, "td");
                    // The action cell is always rendered, even when empty, so every row keeps
                    // eight columns.
                    if (IsShowOpr(log))
                    {
                        builder.OpenElement(77, "div");
                        // C# foreach gives each iteration its own log variable, so every row's
                        // click settles its own record.
                        builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DoCheck(log)));
                        // The label reads 退款 in refund mode and 核销 otherwise, matching the mode
                        // DoCheck runs in.
                        builder.AddContent(79, IsRefund ? "退款" : "核销");
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
