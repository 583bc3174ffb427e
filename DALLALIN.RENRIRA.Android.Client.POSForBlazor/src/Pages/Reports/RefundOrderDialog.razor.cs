/*
 * Shows a refund dialog for one sale: a table of the sale's refundable lines with editable
 * quantities and checkboxes, a side panel for finding another sale by trade number and choosing a
 * reason, and footer buttons to confirm, close or switch to a refund without a sale. Quantities,
 * amounts and the checked set are three collections keyed by line Id. OnInitializedAsync or
 * SearchOrder fills them, the row inputs and shortcuts change them, and the renderer and DoRefund
 * read them. DoRefund checks the selection and hands off to BeginRefund. BeginRefund builds a
 * negative return order from the checked lines and splits the refund over the original payments
 * with CalculatePay. It then asks for confirmation, makes the remote refund that matches each
 * payment, refunds member points if no card refund did, and passes both orders to
 * SaveRefundOrderObject. returnStatus blocks a second refund while one runs and disables the
 * confirm button.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using Microsoft.JSInterop.Infrastructure;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System.Web;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    /// <summary>
    /// Dialog component whose result type is DialogResult, with its render tree written by hand in
    /// BuildRenderTree. It closes with DialogResult.Yes after a saved refund or a hand-off to the
    /// no-order flow, and with DialogResult.Close from the close shortcut.
    /// </summary>
    public class RefundOrderDialog : BaseDialog<DialogResult>
    {
        #region 参数依赖注入

        /// <summary>
        /// The sale being refunded. It may be null or have no lines, and rendering, init, SelectAll
        /// and DoRefund each check for that. SearchOrder replaces it with the order rebuilt from
        /// the trade number the user looked up.
        /// </summary>
        [Parameter]
        public OrderObject Order { get; set; }


        /// <summary>
        /// Raised only by ToIndexRefund. It carries the chosen reason name with the RefundNotOrder
        /// action, so the parent can start a refund without a sale before this dialog closes with
        /// Yes.
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// 0：销售向导，1：查询退款，2：销售页退款
        /// </summary>
        [Parameter]
        public int FromPage { get; set; }

        #endregion

        #region 变量

        /// <summary>
        /// Set by the component reference capture in BuildSidePanel, so it stays null until the
        /// first render. Both refund paths read the reason name from its SelectedReason, and the
        /// Tab shortcut forwards to it.
        /// </summary>
        private ReasonSelectComp reasonControl;
        /// <summary>
        /// True while a refund is running. DoRefund refuses a second call while it is set, and the
        /// confirm button is disabled by it. BeginRefund's finally block clears it, as does the
        /// callback DoRefund passes to Invoke.
        /// </summary>
        private bool returnStatus;

        /// <summary>
        /// Refund quantity per line Id, with no entries for SuitHead rows. Each entry starts at the
        /// line's UsableRefundQuantity and OnRefundQuantityChanged caps it there. BeginRefund takes
        /// the quantity to refund for each checked line from this map.
        /// </summary>
        private Dictionary<string, decimal> refundQuantityMapping = new Dictionary<string, decimal>();
        /// <summary>
        /// Refund amount per line Id, kept at quantity times price by OnRefundQuantityChanged. Only
        /// the table cells and the footer total read it; BeginRefund works out amounts again from
        /// quantity and price.
        /// </summary>
        private Dictionary<string, decimal> refundAmountMapping = new Dictionary<string, decimal>();

        /// <summary>
        /// Ids of the lines ticked for refund. SelectAll replaces the whole set rather than editing
        /// it, so code must read the field each time and not keep a reference. Only non-SuitHead
        /// Ids get in, because only those lines get checkboxes or are picked by SelectAll.
        /// </summary>
        private HashSet<string> checkedMapping = new HashSet<string>();

        /// <summary>
        /// Controls whether the no-order refund button is drawn. OnInitializedAsync sets it from
        /// the line sales setting order_return_refOrder.
        /// </summary>
        private bool allowNoOrderRefund = true;
        #endregion

        #region 快捷键命令

        /// <summary>
        /// Keys that RegisterShortcutKey binds to check-all, invert, no-order refund and confirm.
        /// The r and e keys also appear in the captions of their buttons.
        /// </summary>
        private string checkAll_Key = "a";
        private string checkReves_Key = "n";
        private string noOrderRefund_Key = "r";
        private string enter_Key = "e";


        /// <summary>
        /// Value bound to the operation dropdown. It starts on the first item, 操作, which OpSelect
        /// acts on by doing nothing, and afterwards it keeps the last choice made.
        /// </summary>
        private string opValue = "操作";
        #endregion

        protected override bool EnabledShortcutKey => true;

        #region 界面

        /// <summary>
        /// Lays out a two-per-row grid: the item table in a row spanning two columns, then the side
        /// panel, then a footer of buttons. The no-order button is drawn only when FromPage is 2
        /// and allowNoOrderRefund is true. Its r shortcut is registered either way, so the checks
        /// inside ToIndexRefund are what guard that path.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main");
            builder.OpenComponent<Row>(4);
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.Two);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(mainBuilder =>
            {
                mainBuilder.OpenComponent<Row>(0);
                mainBuilder.AddAttribute(1, "ColSpan", (int?)2);
                mainBuilder.AddAttribute(2, "ChildContent", (RenderFragment)BuildItemTable);
                mainBuilder.CloseComponent();
                BuildSidePanel(mainBuilder);
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-dialog-footer");
            if (FromPage == 2 && allowNoOrderRefund)
            {
                builder.OpenComponent<BootstrapBlazor.Components.Button>(9);
                builder.AddAttribute(10, "Color", BootstrapBlazor.Components.Color.Warning);
                builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToIndexRefund));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(0, "无单退货");
                    buttonBuilder.AddContent(1, noOrderRefund_Key);
                }));
                builder.CloseComponent();
            }
            builder.OpenComponent<BootstrapBlazor.Components.Button>(13);
            builder.AddAttribute(14, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoRefund));
            // Disabled while returnStatus is true, so the button cannot start a second refund
            // while BeginRefund is still running.
            builder.AddAttribute(16, "IsDisabled", returnStatus);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(0, "确定");
                buttonBuilder.AddContent(1, enter_Key);
            }));
            builder.CloseComponent();
            builder.OpenComponent<BootstrapBlazor.Components.Button>(18);
            builder.AddAttribute(19, "Color", BootstrapBlazor.Components.Color.Secondary);
            builder.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(0, "退出");
                buttonBuilder.AddContent(1, BusinessConsts.CLOSE_KEY);
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 商品明细表格
        /// </summary>
        private void BuildItemTable(RenderTreeBuilder builder)
        {
            // Only a completed sale from neither delivery source gets item rows. A sale from one
            // of those sources, or with any other status, gets a single message row instead. The
            // footer totals are drawn in every case, from the mappings and checkedMapping.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-left");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-table-wrapper");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-table-container");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-table-inner");
            builder.OpenElement(8, "table");
            builder.AddMarkupContent(9, "<colgroup><col style=\"width: 7%;\"><col style=\"width: 16%;\"><col style=\"width: 33%\"><col style=\"width: 14%;\"><col style=\"width: 10%;\"><col style=\"width: 10%;\"><col style=\"width: 10%;\"></colgroup>");
            builder.AddMarkupContent(10, "<thead><tr><th>行号</th><th>条码</th><th>品名</th><th>退数量</th><th>售价</th><th>退金额</th><th>是否退</th></tr></thead>");
            builder.OpenElement(11, "tbody");
            if (Order != null && !Order.Items.IsNullOrEmpty())
            {
                // A sale from either of these two sources gets a message naming its source and no
                // item rows, even if it is completed.
                if (Order.OrderSource == OrderSource.MeiTuan || Order.OrderSource == OrderSource.ELeMe)
                {
                    builder.OpenElement(12, "tr");
                    builder.AddContent(13, "当前为");
                    builder.AddContent(14, Order.OrderSource.ToStr());
                    builder.AddContent(15, "订单，暂不支持退货操作");
                    builder.CloseElement();
                }
                else if (Order.OrderStatus == OrderStatus.已退单)
                {
                    builder.AddMarkupContent(16, "<tr>已退单不能再次进行退单，请确认！</tr>");
                }
                else if (Order.OrderStatus != OrderStatus.已完成)
                {
                    builder.AddMarkupContent(17, "<tr>当前订单状态不支持退单！</tr>");
                }
                else
                {
                    // rowNo counts only the rows drawn, so skipping SuitHead lines leaves no gap
                    // in the numbers. For example, lines A, a SuitHead and B are shown as 1 and 2.
                    int rowNo = 1;
                    foreach (var item in Order.Items)
                    {
                        // SuitHead lines are never drawn and have no entries in the mappings, so
                        // the indexers below would throw for them.
                        if (item.RowType == OrderRowType.SuitHead)
                        {
                            continue;
                        }
                        builder.OpenElement(18, "tr");
                        builder.OpenElement(19, "td");
                        builder.AddContent(20, rowNo);
                        builder.CloseElement();
                        builder.OpenElement(21, "td");
                        builder.AddContent(22, item.BarCode);
                        builder.CloseElement();
                        builder.OpenElement(23, "td");
                        builder.AddContent(24, item.ProductName);
                        builder.CloseElement();
                        builder.OpenElement(25, "td");
                        builder.OpenComponent<BootstrapInputNumber<decimal>>(26);
                        builder.AddAttribute(27, "style", "width: 100%");
                        builder.AddAttribute(28, "Min", "0");
                        // The indexer needs an entry for each drawn line. OnInitializedAsync and
                        // SearchOrder add one for every non-SuitHead line of the current order.
                        builder.AddAttribute(29, "Value", refundQuantityMapping[item.Id]);
                        builder.AddAttribute(30, "OnValueChanged", new Func<decimal, Task>(value => OnRefundQuantityChanged(item, value)));
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.OpenElement(31, "td");
                        builder.AddContent(32, item.Price);
                        builder.CloseElement();
                        builder.OpenElement(33, "td");
                        builder.AddContent(34, refundAmountMapping[item.Id]);
                        builder.CloseElement();
                        builder.OpenElement(35, "td");
                        builder.OpenComponent<Checkbox<bool>>(36);
                        builder.AddAttribute(37, "Value", checkedMapping.Contains(item.Id));
                        builder.AddAttribute(38, "OnValueChanged", new Func<bool, Task>(isChecked => OnItemChecked(item, isChecked)));
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.CloseElement();
                        rowNo++;
                    }
                }
            }
            builder.CloseElement();
            builder.OpenElement(39, "tfoot");
            builder.OpenElement(40, "tr");
            builder.OpenElement(41, "td");
            builder.AddAttribute(42, "colspan", "7");
            builder.AddAttribute(43, "style", "font-size: 1.2rem;");
            builder.OpenElement(44, "span");
            builder.AddContent(45, "退金额：");
            // The footer sums only checked lines. With A at quantity 2 and amount 20.00, B at 1
            // and 5.00, and only A checked, it shows 20.00 and 2. Entries left from an earlier
            // order after SearchOrder are never in checkedMapping, so they are not counted.
            builder.AddContent(46, refundAmountMapping.Where(t => checkedMapping.Contains(t.Key)).Sum(t => t.Value));
            builder.CloseElement();
            builder.OpenElement(47, "span");
            builder.AddAttribute(48, "style", "margin-left: 1rem;");
            builder.AddContent(49, "退数量：");
            builder.AddContent(50, refundQuantityMapping.Where(t => checkedMapping.Contains(t.Key)).Sum(t => t.Value));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 右侧操作区
        /// </summary>
        private void BuildSidePanel(RenderTreeBuilder builder)
        {
            // The search box writes only to searchTradeNo, while the value it shows comes from
            // Order.TradeNo. Pressing 查找 before typing therefore searches with searchTradeNo still
            // null, which SearchOrder turns into an empty string.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-right");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "search-input");
            builder.OpenComponent<BootstrapInput<string>>(4);
            builder.AddAttribute(5, "PlaceHolder", "请输入销售单号");
            builder.AddAttribute(6, "Value", Order?.TradeNo ?? "");
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, v => searchTradeNo = v));
            builder.CloseComponent();
            builder.OpenComponent<BootstrapBlazor.Components.Button>(7);
            builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchOrder));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(0, "查找");
            }));
            builder.CloseComponent();
            builder.OpenComponent<Select<string>>(9);
            // OpSelect gets the item text. 全选 checks every line, 反选 inverts the selection, 全不选
            // clears it, and 操作 does nothing.
            builder.AddAttribute(10, "Items", new List<string>() { "操作", "全选", "反选", "全不选" }.Select(t => new SelectedItem() { Text = t, Value = t }));
            builder.AddAttribute(11, "OnValueChanged", new Func<string, Task>(v => OpSelect(v)));
            builder.AddAttribute(12, "Value", opValue);
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => { opValue = value; })));
            builder.AddAttribute(14, "ValueExpression", (Expression<Func<string>>)(() => opValue));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "reason-wrap");
            builder.AddMarkupContent(17, "<div class=\"reason-title\">原因：</div>");
            builder.OpenComponent<ReasonSelectComp>(18);
            // ReasonCode picks which reason list the selector loads. The captured reference is
            // where ToIndexRefund and BeginRefund read the reason from.
            builder.AddAttribute(19, "ReasonCode", "refundReason");
            builder.AddComponentReferenceCapture(20, value => reasonControl = (ReasonSelectComp)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-tips");
            builder.AddMarkupContent(23, "<i class=\"fa-solid fa-circle-exclamation\"></i>");
            builder.OpenElement(24, "span");
            builder.AddContent(25, "提示：按");
            builder.AddContent(26, BusinessConsts.CLOSE_KEY);
            builder.AddContent(27, "键关闭窗口,");
            builder.AddContent(28, BusinessConsts.TAB_KEY);
            builder.AddContent(29, "键选择退货原因");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        #endregion

        /// <summary>
        /// Calls the JavaScript function initTable once, after the first render, when the table
        /// markup is already in the page.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                 await JSRuntime.InvokeVoidAsync("initTable");
            }
        }


        /// <summary>
        /// Each handler runs through InvokeAsync, so it executes on the component's dispatcher. The
        /// Tab handler dereferences reasonControl, which is only set after the first render. The r
        /// handler is registered whatever FromPage is.
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(new Dictionary<string, Func<Task>>() {
                { BusinessConsts.CLOSE_KEY,() => InvokeAsync(async () => await Close(DialogResult.Close)) },
                { checkAll_Key,() => InvokeAsync(async () => await SelectAll()) },
                { checkReves_Key,() => InvokeAsync(async () => await SelectAll(true)) },
                {noOrderRefund_Key,()=>InvokeAsync(async ()=> await ToIndexRefund())},
                {BusinessConsts.TAB_KEY,()=>InvokeAsync(async ()=>await reasonControl.RegisterShortcutKey())},
                {enter_Key,()=>InvokeAsync(async ()=>await DoRefund())}

                });
        }

        /// <summary>
        /// Fills every non-SuitHead line with its full refundable quantity and amount, so each row
        /// opens at its maximum and only needs ticking. No-order refund is allowed unless the
        /// setting order_return_refOrder is exactly "1"; an empty value or any other value allows
        /// it.
        /// </summary>
        protected override Task OnInitializedAsync()
        {
            if (Order != null && !Order.Items.IsNullOrEmpty())
            {
                foreach (var item in Order.Items)
                {
                    if (item.RowType == OrderRowType.SuitHead)
                    {
                        continue;
                    }
                    refundQuantityMapping[item.Id] = item.UsableRefundQuantity;
                    refundAmountMapping[item.Id] = item.UsableRefundAmount;
                }
            }

            string allow = BusinessDataCache.Cache.GetLineSalesSetting("order_return_refOrder");
            allowNoOrderRefund = string.IsNullOrEmpty(allow) || !allow.Equals("1");
            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Last text typed into the search box. It stays null until the user types.
        /// </summary>
        private string searchTradeNo;

        /// <summary>
        /// 查找：按销售单号取本机的销售单，可退数量、金额置为最大
        /// </summary>
        private async Task SearchOrder()
        {
            // Queries the local pos_order table by tradeNo as a bound parameter and takes the
            // first row. A missing sale and a sale already refunded both get the same not-found
            // message. The row found supplies only its Id; BuilderOrderObject rebuilds the full
            // order with its lines.
            var found = (await OrderBusiness.Instance.Query<OrderObject>("select * from pos_order where tradeNo = ?", searchTradeNo ?? "")).FirstOrDefault();
            if (found == null || found.OrderStatus == OrderStatus.已退单)
            {
                await AlertDialog.ShowErrorMessage($"未找到销售单[{searchTradeNo}]");
                return;
            }
            Order = await OrderBusiness.Instance.BuilderOrderObject(found.Id);
            // The old selection is cleared, but mapping entries from the previous order stay.
            // Nothing reads them, because the footer and DoRefund only use checked Ids. The
            // button's EventCallback re-renders the table with the new Order afterwards.
            checkedMapping.Clear();
            foreach (var item in Order.Items.Where(x => x.RowType != OrderRowType.SuitHead))
            {
                refundQuantityMapping[item.Id] = item.UsableRefundQuantity;
                refundAmountMapping[item.Id] = item.UsableRefundAmount;
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private async Task SelectAll(bool reverse=false)
        {
            // With reverse false, every non-SuitHead line is checked. With reverse true, the set
            // becomes the lines that were not checked: lines A, B and C with A checked give B and
            // C. The Where over checkedMapping is deferred, but ToHashSet runs it before the field
            // is replaced, so it reads the old set.
            if (Order != null && !Order.Items.IsNullOrEmpty())
            {
                var items = Order.Items.Where(t => t.RowType != OrderRowType.SuitHead);
                if (reverse)
                {
                    items=items.Where(t=>!checkedMapping.Contains(t.Id));
                }

                checkedMapping = items.Select(t => t.Id).ToHashSet();
            }

            await Task.CompletedTask;
        }


        /// <summary>
        /// Starts a refund without a sale by handing the chosen reason to the parent and closing
        /// with Yes. It is refused in practice mode, and when order_return_refOrder is "1", which
        /// is the same test that hides the button. The r shortcut reaches this method even when the
        /// button is hidden.
        /// </summary>
        private async Task ToIndexRefund()
        {
            //练习模式下无法退货
            if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
            {
                await AlertDialog.ShowErrorMessage("练习模式下不执行无单退货！");
                return;
            }
            string isCanToSearchItem = BusinessDataCache.Cache.GetLineSalesSetting("order_return_refOrder");
            if (!string.IsNullOrEmpty(isCanToSearchItem) && isCanToSearchItem.Equals("1"))
            {
                await AlertDialog.ShowErrorMessage("当前不能进行无单退货，请搜索订单退货！！");
                return;
            }

            var resone = reasonControl.SelectedReason?.Name ?? "";
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.RefundNotOrder, resone, CashierAction.退货));
            await Close(DialogResult.Yes);
        }

        /// <summary>
        /// 退货
        /// </summary>
        private async Task DoRefund()
        {
            // The checks run in this order. No order or no lines returns silently. A refund
            // already running, an empty selection, or a zero total quantity over the checked lines
            // each shows an error. Only after all of them is returnStatus set and BeginRefund
            // started.
            if (Order == null || Order.Items.IsNullOrEmpty())
            {
                return;
            }

            if (returnStatus)
            {
                await AlertDialog.ShowErrorMessage("请不要重复操作"); return;
            }

            if (checkedMapping.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请选择要退货的商品"); return;
            }
            // refundItems holds the checked lines as returned by DeepCloneByEmit. BeginRefund uses
            // only their Id and Price, reads each quantity from refundQuantityMapping, and finds
            // the sale line again by Id.
            var refundItems = ObjectCopyUtil.DeepCloneByEmit(Order.Items.FindAll(t => checkedMapping.Contains(t.Id)));

            // A selection whose checked quantities sum to zero or less is refused here. A
            // zero-quantity line checked together with others still reaches BeginRefund.
            if (refundQuantityMapping.Where(t=>checkedMapping.Contains(t.Key)).Sum(t=>t.Value)<=0)
            {
                await AlertDialog.ShowErrorMessage("没有需要退货的商品"); return;
            }
            returnStatus = true;
            // Invoke gets the refund work and a callback that clears returnStatus and closes the
            // loading overlay. BeginRefund also clears returnStatus in its own finally block.
            await Invoke(async () => await BeginRefund(refundItems), null, async () => { returnStatus = false; await AlertDialog.ClosingLoading(); });
        }
        private async Task BeginRefund(List<OrderItem> refundItems)
        {
            // Works on orgOrderObject, the DeepCloneByEmit result of Order, and on
            // returnOrderObject, a new order. In order it builds the negative lines, checks
            // deposits, splits the refund over payments, asks for confirmation, refunds each
            // payment remotely, refunds points, adds a zero payment if there is none, recalculates
            // and saves. Every early return shows a message and leaves the dialog open.
            try
            {
                var orgOrderObject = ObjectCopyUtil.DeepCloneByEmit(this.Order);
                var returnOrderObject = OrderBusiness.Instance.NewOrderObject();
                // CreateOrderTradeNo(4, false) returns a tuple. Item3 becomes the trade number
                // only when Item1 is true; otherwise the order keeps whatever NewOrderObject gave
                // it.
                var result = await OrderBusiness.Instance.CreateOrderTradeNo(4, false);
                if (result.Item1)
                {
                    returnOrderObject.TradeNo = result.Item3;
                }

                returnOrderObject.OrderNo = orgOrderObject.OrderNo;

                returnOrderObject.CashierAction = CashierAction.退货;
                returnOrderObject.OrgTradeNo = orgOrderObject.TradeNo;

                // The return order is marked refunded from the start. A payment failure further
                // down switches it to 退单失败, and that status later decides the printing and the
                // final message.
                returnOrderObject.OrderStatus = OrderStatus.已退单;
                returnOrderObject.PaymentStatus = OrderPaymentStatus.Refund;
                returnOrderObject.RefundCause = reasonControl?.SelectedReason?.Name ?? "";

                returnOrderObject.IsMember = orgOrderObject.IsMember;
                returnOrderObject.MemberMobileNo = orgOrderObject.MemberMobileNo;
                returnOrderObject.MemberName = orgOrderObject.MemberName;
                returnOrderObject.MemberId = orgOrderObject.MemberId;
                returnOrderObject.MemberNo = orgOrderObject.MemberNo;
                returnOrderObject.CardFaceNo = orgOrderObject.CardFaceNo;

                //构建退整单中商品
                foreach (var item in refundItems)
                {
                    decimal refundQuantity = this.refundQuantityMapping[item.Id];
                    decimal price = item.Price;
                    // The default refund for a line is quantity times unit price passed through
                    // ToFixed(2). For example, 3 at 8.50 gives 25.50.
                    var refundAmount = (refundQuantity * price).ToFixed(2);


                    var id = item.Id;
                    //退首个原始商品时，数量对应退总金额而非单个金额乘数量(打包连续折扣)
                    if (orgOrderObject.Items.Exists(x => x.Id == id))
                    {
                        var oldOrderItem = orgOrderObject.Items.Find(x => x.Id == id);
                        // For example, a Fold line that sold 3 units priced 10.00 for a total of
                        // 25.00 refunds 25.00 when all 3 come back, not 30.00. Returning 2 of them
                        // still gives 20.00.
                        if (oldOrderItem.JoinType == OrderItemJoinType.Fold && oldOrderItem.Quantity == refundQuantity)
                        {
                            refundAmount = oldOrderItem.Amount;
                        }
                        var newOrderItem = ObjectCopyUtil.DeepCloneByEmit(oldOrderItem);
                        // The return line gets a fresh Id. OrgItemId keeps the sale line's Id,
                        // which CalculatePay uses to find the original line and its payment
                        // shares.
                        newOrderItem.Id = SnowFlakeUtil.GetIdStr();
                        newOrderItem.CashierAction = CashierAction.退货;
                        newOrderItem.RefundQuantity = 0;
                        newOrderItem.RefundAmount = 0;
                        newOrderItem.ItemPayList = new List<OrderItemPay>();
                        newOrderItem.OrderId = returnOrderObject.Id;
                        newOrderItem.TradeNo = returnOrderObject.TradeNo;
                        newOrderItem.OrgItemId = id;//原销售单的订单项id
                        newOrderItem.AddPoint = 0;
                        newOrderItem.RefundPoint = 0;
                        newOrderItem.PromotionInfo = string.Empty;
                        // Return lines carry negative quantities and amounts. Returning 2 at price
                        // 8.00 gives Quantity -2 and Amount -16.00, and LabelAmount is negated the
                        // same way.
                        newOrderItem.Quantity = 0 - refundQuantity;
                        newOrderItem.Amount = 0 - refundAmount;
                        newOrderItem.LabelAmount = 0 - newOrderItem.LabelAmount;
                        newOrderItem.Flavors = ObjectCopyUtil.DeepCloneByEmit(oldOrderItem.Flavors);
                        if (newOrderItem.Flavors != null)
                        foreach (var itemFlavor in newOrderItem.Flavors)
                        {
                            //id自成规则，重新减buy
                            itemFlavor.Id = SnowFlakeUtil.GetIdStr();
                            itemFlavor.OrderId = returnOrderObject.Id;
                            itemFlavor.TradeNo = returnOrderObject.TradeNo;
                            itemFlavor.ItemId = newOrderItem.Id;
                            // Flavor quantities scale with the refund: a BaseQuantity of 0.5 with
                            // 2 units returned gives -1.
                            itemFlavor.Quantity = 0 - itemFlavor.BaseQuantity * refundQuantity;
                            itemFlavor.CreateDate = DateTimeUtil.GetNowFormat();
                            itemFlavor.CreateUser = BusinessConsts.Worker.No;
                        }
                        // A sale line with nothing left to refund is skipped here, after its copy
                        // is built but before it is added, so it adds no line. The check uses
                        // RefundQuantity before the increment further down.
                        if (oldOrderItem.Quantity - oldOrderItem.RefundQuantity <= 0)
                        {
                            continue;
                        }

                        // shareRatio scales the sale line's promotions to the refunded part.
                        // Returning 2 of 5 gives 0.4, so a promotion Amount of 10 becomes -4 and
                        // its DiscountAmount is scaled the same way.
                        var shareRatio = refundQuantity / oldOrderItem.Quantity;
                        //折扣
                        newOrderItem.Promotions = ObjectCopyUtil.DeepCloneByEmit(oldOrderItem.Promotions);
                        foreach (var promotion in newOrderItem.Promotions)
                        {
                            promotion.Id = SnowFlakeUtil.GetIdStr();
                            promotion.OrderId = returnOrderObject.Id;
                            promotion.TradeNo = returnOrderObject.TradeNo;
                            promotion.ItemId = newOrderItem.Id;
                            promotion.Amount = (0 - promotion.Amount) * shareRatio;
                            promotion.DiscountAmount = (0 - promotion.DiscountAmount) * shareRatio;
                            promotion.CreateDate = DateTimeUtil.GetNowFormat();
                            promotion.CreateUser = BusinessConsts.Worker.No;
                        }

                        // Calculate runs on the line only after its quantity, amount and
                        // promotions are set, and then the line is added to the return order.
                        OrderBusiness.Calculate(newOrderItem);
                        returnOrderObject.Items.Add(newOrderItem);

                        // orgOrderObject records the refund on its line here. These totals go to
                        // SaveRefundOrderObject as part of the original order, and CalculatePay
                        // checks them to decide whether a refund is full.
                        oldOrderItem.RefundQuantity += refundQuantity;
                        oldOrderItem.RefundAmount += refundAmount;

                        //套餐
                        if (oldOrderItem.RowType == OrderRowType.捆绑主)
                        {
                            // For a bundle head, each child with this ParentId and Group is
                            // returned as well, at SalePrice and scaled by SuitQuantity. Returning
                            // 2 bundles with a child of SuitQuantity 3 and SalePrice 4.00 gives
                            // that child Quantity -6 and Amount -24.00.
                            var childs = orgOrderObject.Items.FindAll(x => x.ParentId == id && x.Group == oldOrderItem.Group);
                            foreach (var suitOldOrderItem in childs)
                            {
                                var suitItem = ObjectCopyUtil.DeepCloneByEmit(suitOldOrderItem);
                                suitItem.Id = SnowFlakeUtil.GetIdStr();
                                suitItem.RefundQuantity = 0;
                                suitItem.RefundAmount = 0;
                                suitItem.OrderId = returnOrderObject.Id;
                                suitItem.TradeNo = returnOrderObject.TradeNo;
                                suitItem.OrgItemId = suitOldOrderItem.Id;
                                suitItem.AddPoint = 0;
                                suitItem.RefundPoint = 0;
                                suitItem.PromotionInfo = string.Empty;
                                suitItem.Price = suitItem.SalePrice;
                                suitItem.Quantity = (0 - refundQuantity) * suitItem.SuitQuantity;
                                suitItem.Amount = suitItem.Quantity * suitItem.Price;
                                // A child that was already fully refunded is skipped here, after
                                // its copy is built, so nothing is added for it.
                                if (suitOldOrderItem.Quantity - suitOldOrderItem.RefundQuantity <= 0)
                                {
                                    continue;
                                }

                                //折扣
                                suitItem.Promotions = ObjectCopyUtil.DeepCloneByEmit(suitOldOrderItem.Promotions);
                                foreach (var promotion in suitItem.Promotions)
                                {
                                    promotion.Id = SnowFlakeUtil.GetIdStr();
                                    promotion.OrderId = returnOrderObject.Id;
                                    promotion.TradeNo = returnOrderObject.TradeNo;
                                    promotion.ItemId = suitItem.Id;
                                    promotion.Amount = (0 - promotion.Amount) * shareRatio;
                                    promotion.DiscountAmount = (0 - promotion.DiscountAmount) * shareRatio;
                                    promotion.CreateDate = DateTimeUtil.GetNowFormat();
                                    promotion.CreateUser = BusinessConsts.Worker.No;
                                }

                                OrderBusiness.Calculate(suitItem);
                                returnOrderObject.Items.Add(suitItem);
                                // The child's Quantity and Amount are negative, so negating them
                                // adds 6 and 24.00 to the child's refunded totals in the example
                                // above.
                                suitOldOrderItem.RefundQuantity += 0 - suitItem.Quantity;
                                suitOldOrderItem.RefundAmount += 0 - suitItem.Amount;
                            }
                        }
                    }
                }
                // Reached when every checked line was either missing from the sale or already
                // fully refunded.
                if (returnOrderObject.Items.Count == 0)
                {
                    await AlertDialog.ShowErrorMessage("请选择可退数量大于0的销售记录");
                    return;
                }

                // When the sale has a deposit order, the refund needs the network. It is refused
                // if any return line's SpecId still has a positive deposit quantity.
                var depositOrderId = await ReportBusiness.Instance.GetDepositNoByOrderId(orgOrderObject.Id);
                if (!string.IsNullOrWhiteSpace(depositOrderId))
                {
                    if (!BusinessConsts.Online)
                    {
                        await AlertDialog.ShowErrorMessage("当前网络异常，不能操作");
                        return;
                    }
                    int pageIndex = 0;
                    while (true)
                    {
                        try
                        {
                            // ++pageIndex makes the first request ask for page 1, with 100 rows
                            // per page. Each return line is looked up in that page by SpecId.
                            var deposit = await new DepositOrderApi().DepositOrderInfo(depositOrderId, string.Empty, string.Empty, string.Empty, string.Empty, ++pageIndex, 100);
                            foreach (var refundItem in returnOrderObject.Items)
                            {
                                var depositOrder = deposit.Find(t => t.SpecId == refundItem.SpecId);
                                if (depositOrder != null && depositOrder.Quantity > 0)
                                {
                                    await AlertDialog.ShowErrorMessage($"商品[{refundItem.ProductName}]还有寄存数量:{depositOrder.Quantity},不能退货");
                                    return;
                                }
                            }
                            break;
                        }
                        catch (Exception ex)
                        {
                            // A deposit query that throws stops the refund with the error message,
                            // before any payment is touched.
                            await AlertDialog.ShowErrorMessage($"查询寄存数据错误:{ex.Message}");
                            return;
                        }
                    }
                }

                // Order numbers and totals are refreshed before PaidAmount is read, so refundPay,
                // the negated PaidAmount, reflects the lines just built.
                OrderBusiness.Instance.RefreshItemOrderNo(returnOrderObject);
                OrderBusiness.Calculate(returnOrderObject);

                var refundPay = decimal.Zero - returnOrderObject.PaidAmount;
                // Pays is emptied so that the payment loop below builds it from nothing.
                returnOrderObject.Pays = new List<OrderPay>();

                // allPays holds one negative payment per original payment, built from the lines'
                // payment shares. When the sale lines carry no shares it is empty, and the loop
                // below instead spreads refundPay over the sale's payments in order.
                var allPays = CalculatePay(returnOrderObject, orgOrderObject);
                var lineBuilder = new StringBuilder();
                string splitChar = "|";
                if (allPays != null && allPays.Count > 0)
                {
                    // The confirmation lists one line per payment No, with the summed negative
                    // PaidAmount made positive: two 05 payments of -20 and -5 show as one line
                    // with 25. Each entry ends in |, and the renderer drops the last one before
                    // splitting.
                    foreach (var group in allPays.GroupBy(x => x.No))
                    {
                        var list = group.ToList();
                        var firstP = list.FirstOrDefault();
                        lineBuilder.Append($"{ firstP.Name} {list.Sum(p => p.PaidAmount) * -1}{splitChar}");
                    }
                }

                RenderFragment builder = (builder) =>
                {
                    int index = 0;
                    builder.OpenElement(index++, "div");
                    builder.AddAttribute(index++, "style", "text-align:left");
                    builder.AddContent(index++, "退款明细：");
                    builder.OpenElement(index++, "div");
                    string payLine = lineBuilder.ToString();
                    if (!string.IsNullOrEmpty(payLine))
                    {
                        string[] lines = payLine.Substring(0, payLine.Length - 1).Split(splitChar);
                        for (int j = 0; j < lines.Length; j++)
                        {
                            builder.OpenElement(index++, "div");
                            builder.AddAttribute(index++, "style", "text-align:center");
                            builder.AddContent(index++, lines[j].ToString());
                            builder.CloseElement();
                        }
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                };

                // Any answer but Yes ends the refund here, before any remote call or save. The
                // changes already made to orgOrderObject and to the payment lists are not saved.
                var confirm = await AlertDialog.ShowConfirm(builder, "确认退单", true, true, BootstrapBlazor.Components.Size.Small, "确认", "取消");
                if (confirm != DialogResult.Yes)
                {
                    return;
                }

                // The candidates are the sale's payments with money left to refund or a nonzero
                // Amount, sorted by OrderNo so refunds follow payment order. Each p is the
                // DeepCloneByEmit copy that becomes the return payment; oldPay is the sale's own
                // entry, and its RefundAmount goes up.
                var cloneOrgOrderObject = ObjectCopyUtil.DeepCloneByEmit(orgOrderObject.Pays.FindAll(x => x.PaidAmount - x.RefundAmount > 0 || x.Amount != 0));
                cloneOrgOrderObject.Sort((x, y) => x.OrderNo.CompareTo(y.OrderNo));
                decimal nowAmount = refundPay;
                bool isChangePoint = false;
                foreach (var p in cloneOrgOrderObject)
                {
                    OrderPay newPay = null;
                    if (allPays != null && allPays.Count > 0)
                    {
                        // When allPays is not empty, only payments that received a share are
                        // refunded, with that share's Id and amount. Otherwise p gets a new Id and
                        // its amount comes from the running nowAmount.
                        newPay = allPays.FirstOrDefault(x => x.OrgPayId == p.Id);
                        if (newPay == null) continue;
                    }
                    var oldPay = orgOrderObject.Pays.FirstOrDefault(x => x.Id == p.Id);

                    // tenderedAmt holds the sale payment's PayNo. The member, gift card and
                    // aggregate refund calls receive it as the original transaction number.
                    var tenderedAmt = oldPay.PayNo;

                    p.OrderId = returnOrderObject.Id;
                    p.TradeNo = returnOrderObject.TradeNo;
                    p.PayTime = DateTimeUtil.GetNowFormat();
                    p.CreateDate = DateTimeUtil.GetNowFormat();
                    p.CreateUser = BusinessConsts.Worker.No;
                    if (newPay != null)
                    {
                        p.Id = newPay.Id;
                        p.Amount = newPay.PaidAmount;
                        var paidAmount = p.PaidAmount - p.RefundAmount;
                        // The share is capped at what is left on the payment: a share of -30
                        // against 20 remaining gives Amount -20. nowAmount then drops by the
                        // positive refund.
                        if (paidAmount < 0 - p.Amount)
                        {
                            p.Amount = 0 - paidAmount;
                        }
                        nowAmount -= 0 - p.Amount;
                    }
                    else
                    {
                        p.Id = SnowFlakeUtil.GetIdStr();
                        // Without shares, refundPay is spent over the payments in order. With
                        // nowAmount at 50 and remainders of 30 then 40, the first payment gets -30
                        // and nowAmount becomes 20. The second gets -20 and nowAmount becomes -20,
                        // so it returns its remainder minus the overshoot.
                        var tempAmount = p.PaidAmount - p.RefundAmount;
                        nowAmount -= tempAmount;
                        if (nowAmount >= 0)
                        {
                            p.Amount = 0 - tempAmount;
                        }
                        else
                        {
                            p.Amount = 0 - (tempAmount + nowAmount);
                        }
                    }
                    // From here InputAmount and PaidAmount equal the negative Amount, and
                    // RefundAmount starts again at 0 for the new payment.
                    p.InputAmount = p.Amount;
                    p.PaidAmount = p.Amount;
                    p.RefundAmount = 0;
                    if (p.FaceAmount != 0)
                    {
                        // With a face value, OverAmount = -FaceAmount - PaidAmount. A face value
                        // of 20 with PaidAmount -15 gives -5.
                        p.OverAmount = 0 - p.FaceAmount - p.PaidAmount;
                    }
                    p.OrgPayId = oldPay.Id;
                    // oldPay.RefundAmount goes up by the positive refund, for example by 15 when
                    // PaidAmount is -15.
                    oldPay.RefundAmount += p.PaidAmount * -1;

                    string refundNo;
                    var refundMoney = p.PaidAmount * -1;
                    refundNo = $"{BusinessConsts.StoreNo}_{returnOrderObject.TradeNo}{BusinessConsts.NextPayNoSuffix}";//退款单号由门店号＋退货交易单号生成
                    // Each case handles one payment No remotely. break leaves only the switch, so
                    // p is still added to Pays even when a case skips its call. Nos with no case,
                    // and aggregate types on other channels, get no remote call.
                    switch (p.No)
                    {
                        case "02"://会员卡
                            {
                                await AlertDialog.ShowLoading("正在退会员卡金额积分");

                                // Yuan become fen through a truncating cast: 12.345 gives 1234.
                                var totalAmount = (int)(refundMoney * 100);
                                decimal changeMemberPoint = 0;
                                // Points are refunded along with the card money only when the sale
                                // payment changed points. isChangePoint then makes the code skip
                                // the separate point refund after the loop.
                                if (p.CardChangePoint > 0)
                                {
                                    isChangePoint = true;
                                    changeMemberPoint = OrderUtils.CalculateRefundMemberPoint(orgOrderObject, returnOrderObject);
                                }
                                // Convert.ToInt32 rounds to the nearest integer, ties to even,
                                // unlike the cast above. So 1.015 points give 102 and 1.005 points
                                // give 100.
                                var memberPoint = Convert.ToInt32(changeMemberPoint * 100);
                                if (totalAmount > 0 || changeMemberPoint > 0)
                                {

                                    var BizData = new { refundTradeNo = refundNo, tradeNo = tenderedAmt, reason = returnOrderObject.RefundCause, totalAmount = totalAmount, memberPoint = memberPoint, marketRefundNo = p.VoucherNo };

                                    // The pay log row is written before the call and updated to
                                    // success or failure after it. The points are logged as a
                                    // negative value.
                                    var onLinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.B, returnOrderObject.TradeNo, refundNo, p.PaidAmount, changeMemberPoint * -1, orgOrderObject.MemberNo, PayChannelEnum.N, p.No, p.Name, null, JsonUtils.Serialize(BizData));

                                    Exception exception = null;
                                    // The remote call sits inside the try. An exception thrown by
                                    // it marks the order RETURNFAILED like any other failure.
                                    try
                                    {
                                        var response = await new MemberApi().MemberRefund(refundNo, tenderedAmt, returnOrderObject.RefundCause, totalAmount, memberPoint, p.VoucherNo);
                                        // A null response neither marks success nor throws. The
                                        // log keeps the status it was saved with, and the order is
                                        // not marked failed.
                                        if (response != null)
                                        {
                                            await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onLinePayLogId, OnLinePayPayStatusEnum.PaySuccess, response.Status.ToString(), response.VoucherNo);

                                            // Fen2Yuan converts the fen values from the response.
                                            // A nonzero point change is stored negated on the
                                            // return order as AddPoint, together with the balances
                                            // before and after.
                                            var point = DecimalUtils.Fen2Yuan(response.PointValue);
                                            if (point != 0)
                                            {
                                                returnOrderObject.AddPoint = 0 - point;
                                                returnOrderObject.PrePoint = DecimalUtils.Fen2Yuan(response.PrePoint);
                                                returnOrderObject.AftPoint = DecimalUtils.Fen2Yuan(response.AftPoint);
                                                returnOrderObject.AftAmount = DecimalUtils.Fen2Yuan(response.AftAmount);
                                            }
                                            var total = DecimalUtils.Fen2Yuan(response.TotalAmount);
                                            p.AccountName = response.Name;
                                            p.CardNo = response.CardNo;
                                            p.CardFaceNo = response.CardFaceNo;
                                            p.CardPreAmount = DecimalUtils.Fen2Yuan(response.PreAmount);
                                            p.CardChangeAmount = total;
                                            p.CardAftAmount = DecimalUtils.Fen2Yuan(response.AftAmount);
                                            p.CardPrePoint = DecimalUtils.Fen2Yuan(response.PrePoint);
                                            p.CardChangePoint = DecimalUtils.Fen2Yuan(response.PointValue);
                                            p.CardAftPoint = DecimalUtils.Fen2Yuan(response.AftPoint);
                                            p.PayNo = refundNo;
                                            // orgOrderObject.RefundPoint grows by the points
                                            // refunded here, and that total is passed to
                                            // SaveRefundOrderObject.
                                            orgOrderObject.RefundPoint = orgOrderObject.RefundPoint + point;
                                            LogUtil.Info(string.Format("订单[{0}]退款[{1}]积分[{2}]成功", returnOrderObject.TradeNo, p.PaidAmount, returnOrderObject.AddPoint));
                                            await AlertDialog.ShowInfoMessage("会员卡金额积分退款成功");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        exception = ex;
                                    }
                                    if (exception != null)
                                    {
                                        // A failure does not stop the loop. The order is marked
                                        // 退单失败, saved, and the success receipt is skipped.
                                        returnOrderObject.OrderStatus = OrderStatus.退单失败;
                                        await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onLinePayLogId, OnLinePayPayStatusEnum.PayFail, exception.Message);
                                        LogUtil.Error(string.Format("订单[{0}]退款[{1}]退积分失败，原因{2}", returnOrderObject.TradeNo, p.PaidAmount, exception.Message));
                                        await AlertDialog.ShowInfoMessage("会员卡退款失败:" + exception.Message);
                                        exception = null;
                                    }
                                }
                                break;

                            }
                        case "10"://礼品卡
                            {
                                await AlertDialog.ShowLoading("正在退礼品卡金额");


                                var totalAmount = (int)(refundMoney * 100);

                                // When the amount in fen is zero or less the case ends without a
                                // call, and p is still added.
                                if (totalAmount <= 0)
                                {
                                    break;
                                }

                                var bizData = new BaseRefundParameter { RefundTradeNo = refundNo, TradeNo = tenderedAmt, Reason = returnOrderObject.RefundCause, TotalAmount = totalAmount, MarketRefundNo = p.VoucherNo };

                                var onLinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.B, returnOrderObject.TradeNo, refundNo, p.PaidAmount, 0, orgOrderObject.MemberNo, PayChannelEnum.N, p.No, p.Name, null, JsonUtils.Serialize(bizData));

                                Exception exception = null;
                                try
                                {
                                    var response = await new MemberApi().GiftCardRefund(refundNo, tenderedAmt, returnOrderObject.RefundCause, totalAmount, p.VoucherNo);
                                    if (response != null)
                                    {
                                        await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onLinePayLogId, OnLinePayPayStatusEnum.PaySuccess, response.Status.ToString(), response.VoucherNo);

                                        var total = DecimalUtils.Fen2Yuan(response.TotalAmount);
                                        p.CardNo = response.CardNo;
                                        p.CardFaceNo = response.CardFaceNo;
                                        p.CardPreAmount = DecimalUtils.Fen2Yuan(response.PreAmount);
                                        p.CardChangeAmount = total;
                                        p.CardAftAmount = DecimalUtils.Fen2Yuan(response.AftAmount);
                                        p.PayNo = refundNo;
                                        LogUtil.Info(string.Format("订单[{0}]礼品卡退款[{1}]成功", returnOrderObject.TradeNo, p.PaidAmount));
                                        await AlertDialog.ShowInfoMessage("礼品卡金额退款成功");
                                    }
                                }
                                catch (Exception ex)
                                {

                                    exception = ex;
                                }
                                if (exception != null)
                                {
                                    returnOrderObject.OrderStatus = OrderStatus.退单失败;
                                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onLinePayLogId, OnLinePayPayStatusEnum.PayFail, exception.Message);

                                    LogUtil.Error(string.Format("订单[{0}]礼品卡退款[{1}]失败，原因{2}", returnOrderObject.TradeNo, p.PaidAmount, exception.Message));
                                    await AlertDialog.ShowErrorMessage("礼品卡退款失败:" + exception.Message);
                                    exception = null;
                                }
                                break;
                            }
                        case "08": //积分
                            {
                                await AlertDialog.ShowLoading("正在处理积分支付退款");

                                var totalAmount = (int)(refundMoney * 100);
                                decimal changeMemberPoint = 0;

                                // A points payment is keyed on the points the sale spent, not on
                                // money, and zero or fewer points skip the call. changeMemberPoint
                                // stays 0, so the pay log records no points.
                                var memberPoint = (int)(p.CardChangePoint * 100);
                                if (memberPoint <= 0)
                                {
                                    break;
                                }

                                var BizData = new { refundTradeNo = refundNo, tradeNo = tenderedAmt, reason = returnOrderObject.RefundCause, totalAmount = totalAmount, marketRefundNo = p.VoucherNo, memberPoint = memberPoint, memberId = orgOrderObject.MemberId, refundMarketNo = p.VoucherNo };
                                var onLinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.B, returnOrderObject.TradeNo, refundNo, p.PaidAmount, changeMemberPoint, orgOrderObject.MemberNo, PayChannelEnum.N, p.No, p.Name, null, JsonUtils.Serialize(BizData));

                                Exception exception = null;
                                try
                                {
                                    var response = await new MemberApi().MemberPointPayRefund(refundNo, tenderedAmt, returnOrderObject.RefundCause, totalAmount, memberPoint, orgOrderObject.MemberId, p.VoucherNo);
                                    if (response != null)
                                    {
                                        await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onLinePayLogId, OnLinePayPayStatusEnum.PaySuccess, response.Status.ToString(), response.VoucherNo);

                                        var point = DecimalUtils.Fen2Yuan(response.PointValue);
                                        // Unlike the card case, AddPoint takes the returned point
                                        // value as it is, without negation.
                                        returnOrderObject.AddPoint = point;
                                        returnOrderObject.PrePoint = DecimalUtils.Fen2Yuan(response.PrePoint);
                                        returnOrderObject.AftPoint = DecimalUtils.Fen2Yuan(response.AftPoint);
                                        var total = DecimalUtils.Fen2Yuan(response.TotalAmount);
                                        p.AccountName = response.Name;
                                        p.CardNo = response.CardNo;
                                        p.CardFaceNo = response.CardFaceNo;
                                        p.CardChangeAmount = total;
                                        p.CardPrePoint = DecimalUtils.Fen2Yuan(response.PrePoint);
                                        p.CardChangePoint = DecimalUtils.Fen2Yuan(response.PointValue);
                                        p.CardAftPoint = DecimalUtils.Fen2Yuan(response.AftPoint);
                                        p.PayNo = refundNo;
                                        LogUtil.Info(string.Format("订单[{0}]退款[{1}]积分[{2}]成功", returnOrderObject.TradeNo, p.PaidAmount, returnOrderObject.AddPoint));
                                        await AlertDialog.ShowInfoMessage("会员积分支付退款成功");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                }
                                if (exception != null)
                                {

                                    returnOrderObject.OrderStatus = OrderStatus.退单失败;
                                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onLinePayLogId, OnLinePayPayStatusEnum.PayFail, exception.Message);

                                    LogUtil.Error(string.Format("订单[{0}]退款[{1}]退积分失败，原因{2}", returnOrderObject.TradeNo, p.PaidAmount, exception.Message));
                                    await AlertDialog.ShowInfoMessage("会员积分支付退款失败:" + exception.Message);
                                    exception = null;
                                }

                                break;
                            }
                        case "11"://会员零钱
                            {

                                await AlertDialog.ShowLoading("正在处理会员零钱支付退款");

                                // A change refund passes refundMoney in yuan rather than
                                // converting it to fen, and skips the call for zero or less.
                                if (refundMoney <= 0)
                                {
                                    break;
                                }
                                var BizData = new { refundTradeNo = refundNo, tradeNo = tenderedAmt, reason = returnOrderObject.RefundCause, memberId = orgOrderObject.MemberId, refundMarketNo = p.VoucherNo, bizAmount = refundMoney };
                                var onLinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.B, returnOrderObject.TradeNo, refundNo, p.PaidAmount, 0, orgOrderObject.MemberNo, PayChannelEnum.N, p.No, p.Name, null, JsonUtils.Serialize(BizData));

                                Exception exception = null;
                                try
                                {
                                    var response = await new MemberApi().MemberChangeSmallAmountRefund(refundNo, returnOrderObject.RefundCause, refundMoney, orgOrderObject.MemberId, p.VoucherNo);
                                    if (response != null)
                                    {
                                        await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onLinePayLogId, OnLinePayPayStatusEnum.PaySuccess, response.Status.ToString(), response.VoucherNo);

                                        p.PayNo = refundNo;
                                        LogUtil.Info(string.Format("订单[{0}]会员零钱退款[{1}]成功", returnOrderObject.TradeNo, p.PaidAmount));
                                        await AlertDialog.ShowInfoMessage("会员零钱金额退款成功");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                }
                                if (exception != null)
                                {
                                    returnOrderObject.OrderStatus = OrderStatus.退单失败;
                                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onLinePayLogId, OnLinePayPayStatusEnum.PayFail, exception.Message);

                                    LogUtil.Error(string.Format("订单[{0}]会员零钱退款[{1}]失败，原因{2}", returnOrderObject.TradeNo, p.PaidAmount, exception.Message));
                                    await AlertDialog.ShowInfoMessage("会员零钱退款失败:" + exception.Message);
                                    exception = null;
                                }
                                break;
                            }
                        // Only the LORRATEC channel is refunded in these three cases. On any other
                        // channel, 04 and 05 do nothing and 09 shows an unsupported-channel
                        // message; none of these marks the order failed.
                        case "04":  //支付宝金额退款
                            /****聚合退款****/
                            if (p.PayChannel == PayChannelEnum.LORRATEC)
                            {
                                await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.B, returnOrderObject.TradeNo, refundNo, p.PaidAmount, 0, string.Empty, p.PayChannel, p.No, p.Name);
                                var refundResult = await LORRATECRefundTyepCommon(refundNo, "支付宝", tenderedAmt, refundMoney, p, returnOrderObject);
                                if (!refundResult)
                                {
                                    returnOrderObject.OrderStatus = OrderStatus.退单失败;
                                }
                            }
                            break;
                        case "05":  //微信
                             /****聚合退款****/
                            if (p.PayChannel == PayChannelEnum.LORRATEC)
                            {
                                var refundResult = await LORRATECRefundTyepCommon(refundNo, "微信", tenderedAmt, refundMoney, p, returnOrderObject);
                                if (!refundResult)
                                {
                                    returnOrderObject.OrderStatus = OrderStatus.退单失败;
                                }
                            }
                            break;
                        case "09":  //银联
                             /****聚合退款****/
                            if (p.PayChannel == PayChannelEnum.LORRATEC)
                            {
                                var refundResult = await LORRATECRefundTyepCommon(refundNo, "银联云闪付", tenderedAmt, refundMoney, p, returnOrderObject);
                                if (!refundResult)
                                {
                                    returnOrderObject.OrderStatus = OrderStatus.退单失败;
                                }
                            }
                            else
                            {
                                await AlertDialog.ShowErrorMessage("不支持的通道");
                            }
                            break;
                        default:
                            break;
                    }
                    returnOrderObject.Pays.Add(p);

                    // The loop stops once the return payments cover refundPay. With refundPay at
                    // 50 and Amounts of -30 and -20, the sum reaches zero after the second
                    // payment.
                    if (returnOrderObject.Pays.Sum(x => x.Amount) + refundPay == 0)
                    {
                        break;
                    }
                }

                // When no card payment refunded points and the sale still has refundable points,
                // those points are refunded on their own. The call uses store-prefixed numbers
                // without the suffix, a money amount of 0 and no voucher.
                if (!isChangePoint && orgOrderObject.UsableRefundPoint > 0)
                {
                    var refundMemberPoint = OrderUtils.CalculateRefundMemberPoint(orgOrderObject, returnOrderObject);
                    if (refundMemberPoint > 0)
                    {
                        await AlertDialog.ShowLoading("正在退会员积分");

                        var orgRefundTradeNo = $"{BusinessConsts.StoreNo}_{orgOrderObject.TradeNo}";
                        var pointRefundNo = $"{BusinessConsts.StoreNo}_{returnOrderObject.TradeNo}";
                        var memberPoint = Convert.ToInt32(refundMemberPoint * 100);

                        var onLinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.C, returnOrderObject.TradeNo, pointRefundNo, decimal.Zero, refundMemberPoint, orgOrderObject.MemberNo, PayChannelEnum.N, "02", "退会员积分", null, "");

                        Exception exception = null;
                        try
                        {
                            var response = await new MemberApi().MemberRefund(pointRefundNo, orgRefundTradeNo, returnOrderObject.RefundCause, 0, memberPoint, null);
                            if (response != null)
                            {
                                await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onLinePayLogId, OnLinePayPayStatusEnum.PaySuccess, response.Status.ToString(), response.VoucherNo);

                                var point = DecimalUtils.Fen2Yuan(response.PointValue);
                                returnOrderObject.AddPoint = point * -1;
                                returnOrderObject.PrePoint = DecimalUtils.Fen2Yuan(response.PrePoint);
                                returnOrderObject.AftPoint = DecimalUtils.Fen2Yuan(response.AftPoint);
                                returnOrderObject.AftAmount = DecimalUtils.Fen2Yuan(response.AftAmount);

                                orgOrderObject.RefundPoint = orgOrderObject.RefundPoint + point;
                                LogUtil.Info(string.Format("订单[{0}]退积分[{1}]成功", returnOrderObject.TradeNo, returnOrderObject.AddPoint));
                            }
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }
                        // A points failure is logged and shown, but the order is not marked
                        // 退单失败.
                        if (exception != null)
                        {
                            await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onLinePayLogId, OnLinePayPayStatusEnum.PayFail, exception.Message);

                            LogUtil.Error(string.Format("订单[{0}]退积分失败，原因{1}", returnOrderObject.TradeNo, exception.Message));
                            await AlertDialog.ShowInfoMessage("退会员积分:" + exception.Message);
                            exception = null;
                        }
                    }
                }
                // A return with no payments gets a zero-amount row for pay mode 01, so the order
                // still has a payment. Its OrderNo is 1 because the list is empty.
                if (returnOrderObject.Pays.Count == 0)
                {
                    var payMode = OrderBusiness.GetPayMode("01");
                    if (payMode != null)
                    {
                        var row = new OrderPay()
                        {
                            Id = SnowFlakeUtil.GetIdStr(),
                            TenantId = BusinessConsts.TenantId,
                            TradeNo = returnOrderObject.TradeNo,
                            OrderId = returnOrderObject.Id,
                            OrderNo = returnOrderObject.Pays.Count + 1,
                            No = payMode.No,
                            Name = payMode.Name,
                            Amount = 0,
                            InputAmount = 0,
                            PaidAmount = 0,
                            OverAmount = 0,
                            ChangeAmount = 0,
                            PlatformDiscount = 0,
                            PlatformPaid = 0,
                            PayNo = null,
                            Status = 1,
                            PayTime = DateTimeUtil.GetNowFormat(),
                            IncomeFlag = payMode.IncomeFlag,
                            PointFlag = payMode.PointFlag,
                            ShiftId = BusinessConsts.Shift.Id,
                            ShiftNo = BusinessConsts.Shift.No,
                            ShiftName = BusinessConsts.Shift.Name,

                            CreateUser = BusinessConsts.Worker.No,
                            CreateDate = DateTimeUtil.GetNowFormat(),
                        };

                        returnOrderObject.Pays.Add(row);
                    }
                    else
                    {
                        LogUtil.Info("因为没有现金支付方式，导致构建价格为零的orderPay失败");
                    }
                }
                // 重新计算
                OrderBusiness.Calculate(returnOrderObject);

                // BuilderMalingPayMode runs only when there is exactly one payment and its No is
                // not 06.
                if (returnOrderObject.Pays.Count == 1 && returnOrderObject.Pays[0].No != "06")
                {
                    OrderBusiness.Instance.BuilderMalingPayMode(returnOrderObject);
                }
                //计算项目的支付分摊
                OrderBusiness.Instance.BuilderItemPayShared(returnOrderObject);

                var isSuccess = true;
                // If any payment case set 退单失败 the result counts as a failure. The order is still
                // saved with that status.
                if (returnOrderObject.OrderStatus == OrderStatus.退单失败)
                {
                    isSuccess = false;
                }
                // When SaveRefundOrderObject returns false, printing, the message, the business
                // log and the close follow. When it returns true, the save error is shown and the
                // dialog stays open.
                var saveFailed = await OrderBusiness.Instance.SaveRefundOrderObject(orgOrderObject, returnOrderObject);
                if (!saveFailed)
                {
                    #region --打印销售单--

                    if (isSuccess)
                    {
                        // The ticket prints on a thread-pool task that is not awaited, so the
                        // success message shows without waiting for the printer. A failed refund
                        // prints nothing.
                        Task.Run(PrintCheckoutTicket);
                    }
                    if (isSuccess)
                    {
                        await AlertDialog.ShowInfoMessage("退货成功");
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage("退货失败");
                    }
                    void PrintCheckoutTicket()
                    {
                        PrintHelper.PrintCheckoutTicket(PrintTicketEnum.结账单,returnOrderObject);
                    }
                    #endregion
                    // The business log names the sale's trade number and records the return
                    // order's own number and amount.
                    string log = string.Format("门店:{0},[{1}]执行了[退货]操作,更改订单为[{2}]", BusinessConsts.StoreName, BusinessConsts.Worker.Name, returnOrderObject.OrgTradeNo);
                    WriteBizLog(LogAction.UPDATE, ModuleKeyCode.SalesReportPage, log, tradeNo: returnOrderObject.TradeNo, amount: returnOrderObject.Amount);
                    // The dialog closes with Yes after every save that takes this path, including
                    // one where a payment failed.
                    await Close(DialogResult.Yes);
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("订单保存异常，请联系管理员");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and shown, and the dialog stays open. finally still
                // clears returnStatus.
                LogUtil.Error(ex, "退货处理异常");
                await AlertDialog.ShowErrorMessage("退货处理异常:" + ex.Message);
            }
            finally
            {
                returnStatus = false;
            }
        }
        /// <summary>
        /// 聚合退款判断
        /// </summary>
        /// <param name="refundPayNo">退款单号</param>
        /// <param name="payType">支付类型</param>
        /// <param name="oldPayNo">原支付单号</param>
        /// <param name="tempRefundAmount">退款金额</param>
        /// <param name="p">退款支付方式</param>
        /// <param name="refundOrderObject">退款单</param>
        /// <returns></returns>
        private async Task<bool> LORRATECRefundTyepCommon(string refundPayNo, string payType, string oldPayNo, decimal tempRefundAmount, OrderPay p, OrderObject refundOrderObject)
        {
            #region 聚合支付调用退款
            // Returns false when the aggregate refund reports failure or throws, and true
            // otherwise; the caller marks the order failed on false. Yuan2FenToInt converts the
            // amount to fen before the call.
            await AlertDialog.ShowLoading($"正在进行{payType}退款");
            try
            {

            int refundAmount = DecimalUtils.Yuan2FenToInt(tempRefundAmount);
            string onlinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(OnLinePayBusTypeEnum.B, refundPayNo, oldPayNo, p.PaidAmount, 0, string.Empty, p.PayChannel, p.No, p.Name);
            // Underscores are removed after the log row is saved. The log keeps the underscored
            // number, while the API call and p.PayNo get the stripped one: S01_R9 becomes S01R9.
            refundPayNo = refundPayNo.Replace("_", "");
            var result = await VelviNix.LORRATECApi.RefundPayResult(oldPayNo, refundPayNo, (int)refundAmount, p.No);

            // The result tuple carries success, a message and the gateway response. On failure the
            // log gets the response code and message, or the plain message when there is no
            // response, and the message is shown.
            if (!result.Item1)
            {
                if (result.Item3 != null)
                {
                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.PayFail, $"{result.Item3.resp_code}{result.Item3.resp_msg ?? result.Item3.result_msg}", result.Item3.out_refund_no);
                }
                else
                {
                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.PayFail, $"{result.Item2}");
                }
                await AlertDialog.ShowErrorMessage(result.Item2);
                return result.Item1;
            }
            else
            {
                p.PayNo = refundPayNo;
                var response = result.Item3;
                // The success log and the quote update happen only when resp_code and result_code
                // are both "0". A success result with other codes still returns true and leaves
                // the pay log as saved.
                if (response != null && "0".Equals(response.resp_code) && "0".Equals(response.result_code))
                {
                    LogUtil.Info(string.Format("订单[{0}]收到聚好付支付({1})退款成功,退款订单ID为[{2}],退款结果:<{3}>", oldPayNo, response.order_no ?? "", "T" + refundPayNo, JsonUtils.Serialize(response)));
                    await OnLinePayLogBusiness.Instance.UpdatePayLogPayStatus(onlinePayLogId, OnLinePayPayStatusEnum.PaySuccess, response.resp_code, refundPayNo, response.out_refund_no);//退款成功
                    // The refund order takes up the log (its save, unlike a sale's, looks no log
                    // up by number), so a refund that went through is no abnormal payment.
                    await OnLinePayLogBusiness.Instance.UpdatePayLogQuoteStatus(new OnlinePayQuoteVModel { OnlinePayLogId = onlinePayLogId, QuotePayNo = refundPayNo, QuoteTradeNo = refundOrderObject.TradeNo });
                }
            }
            return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, $"{payType}退款异常");
                await AlertDialog.ShowErrorMessage($"{payType}退款失败:" + ex.Message);
                return false;
            }
            #endregion
        }

        /// <summary>
        /// 计算退账金额支付
        /// </summary>
        /// <param name="refundOrderObject">新的退款对象</param>
        /// <param name="orgOrderObject">原订单</param>
        /// <returns></returns>
        private List<OrderPay> CalculatePay(OrderObject refundOrderObject, OrderObject orgOrderObject)
        {
            // For each return line, walks the sale line's payment shares in order and takes from
            // each one until the line's refund is covered. The entries it makes are then merged
            // into one per original payment.
            List<OrderPay> payList = new List<OrderPay>();
            foreach (var item in refundOrderObject.Items)
            {
                if (item.RowType == OrderRowType.SuitHead)
                {
                    continue;
                }
                // refundBalance is the positive amount this line must recover: the negated
                // receivable of the negative return line.
                var refundBalance = decimal.Zero - item.TotalReceivableAmonut;
                var oldItem = orgOrderObject.Items.FirstOrDefault(x => x.Id == item.OrgItemId);
                if (oldItem != null && !oldItem.ItemPayList.IsNullOrEmpty())
                {
                    bool isFullAmount = false;//被退的原始订单可退数量等于已经退过的退款数量，则返回原始订单的分摊金额
                    // BeginRefund has already added this refund to RefundQuantity. A refund that
                    // completes the line therefore counts as full and takes every remaining share,
                    // whatever the balance.
                    if (oldItem.Quantity == oldItem.RefundQuantity)
                    {
                        isFullAmount = true;
                    }
                    foreach (var pay in oldItem.ItemPayList)
                    {
                        var tempAmount = pay.ShareAmount - pay.RefundAmount;
                        if (tempAmount == 0)
                        {
                            continue;
                        }
                        decimal refundAmount = refundBalance;
                        // Otherwise each share gives at most the balance left. A balance of 25
                        // over shares with 20 and 10 remaining takes 20, then 5, then stops.
                        if (tempAmount < refundBalance)
                        {
                            refundAmount = tempAmount;
                        }
                        if (isFullAmount)
                        {
                            refundAmount = tempAmount;
                        }
                        refundBalance -= refundAmount;
                        var tempPay = new OrderPay()
                        {
                            Id = SnowFlakeUtil.GetIdStr(),
                            OrgPayId = pay.PayId,
                            No = pay.No,
                            Name = pay.Name,
                            CouponId = pay.CouponId,
                            CouponNo = pay.CouponNo,
                            SourceSign = pay.SourceSign,
                            CouponName = pay.CouponName,
                            FaceAmount = pay.FaceAmount,
                            CouponLeastCost = pay.ShareCouponLeastCost,
                        };
                        var tempItemPay = new OrderItemPay()
                        {
                            Id = SnowFlakeUtil.GetIdStr(),
                            TenantId = item.TenantId,
                            OrderId = item.OrderId,
                            TradeNo = item.TradeNo,
                            ItemId = item.Id,
                            No = pay.No,
                            Name = pay.Name,
                            ProductId = item.ProductId,
                            SpecId = item.SpecId,
                            CouponId = tempPay.CouponId,
                            CouponNo = tempPay.CouponNo,
                            SourceSign = tempPay.SourceSign,
                            CouponName = tempPay.CouponName,
                            FaceAmount = tempPay.FaceAmount,
                            ShareAmount = 0 - refundAmount,
                            ShareCouponLeastCost = tempPay.CouponLeastCost,
                            RefundAmount = 0,
                        };
                        //预结算的时候无小票，没有PaidAmount，需要补充
                        tempPay.PaidAmount += (0 - refundAmount);
                        tempItemPay.PayId = tempPay.Id;
                        payList.Add(tempPay);
                        // The new item share goes onto the return line, and the sale share's
                        // RefundAmount rises, so a later refund of the same line starts from what
                        // is left.
                        item.ItemPayList.Add(tempItemPay);
                        pay.RefundAmount += refundAmount;
                        if (!isFullAmount && refundBalance <= 0)
                        {
                            break;
                        }
                    }
                }
            }
            var result = new List<OrderPay>();

            // Entries from several lines against the same original payment merge into one: the
            // first entry's fields with PaidAmount summed. For example, -12 and -8 become -20
            // under the first entry's Id.
            foreach (var group in payList.GroupBy(x => x.OrgPayId))
            {
                var tempP = group.ToList();
                var firstP = ObjectCopyUtil.DeepCloneByEmit(tempP.FirstOrDefault());
                firstP.PaidAmount = tempP.Sum(x => x.PaidAmount);
                result.Add(firstP);
            }

            return result;
        }

        /// <summary>
        /// 数量发生变化
        /// </summary>
        /// <param name="item"></param>
        /// <param name="quantity"></param>
        private Task OnRefundQuantityChanged(OrderItem item, decimal quantity)
        {
            // Caps the typed value at UsableRefundQuantity and stores the matching amount without
            // rounding. With 3 usable and 5 typed it keeps 3, and at price 12.50 the amount is
            // 37.50. Values under the cap are kept as typed; the only lower limit is the input's
            // Min.
            var refundQuantity = quantity;
            if (quantity >= item.UsableRefundQuantity)
            {
                refundQuantity = item.UsableRefundQuantity;
            }
            refundQuantityMapping[item.Id] = refundQuantity;
            var refundAmount = refundQuantity * item.Price;
            refundAmountMapping[item.Id] = refundAmount;
            return Task.CompletedTask;
        }

        /// <summary>
        /// 商品选择中处理
        /// </summary>
        /// <param name="item"></param>
        /// <param name="isChecked"></param>
        /// <returns></returns>
        private async Task OnItemChecked(OrderItem item, bool isChecked)
        {

            // Adds or removes the line's Id in checkedMapping. SelectAll may later replace the set
            // with a new one.
            if (isChecked)
            {
                if (!checkedMapping.Contains(item.Id))
                {
                    checkedMapping.Add(item.Id);
                }
            }
            else
            {
                checkedMapping.Remove(item.Id);
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// 选择操作
        /// </summary>
        /// <param name="op"></param>
        /// <returns></returns>
        private async Task OpSelect(string op)
        {
            // The choice runs on a Task.Run task inside InvokeInLoading, and the last callback
            // re-renders through InvokeAsync. Contains("全选") matches only the 全选 item, because 全不选
            // does not contain that text.
            await InvokeInLoading(async () =>
              {

                  await Task.Run(async () =>
                  {
                      if (op.Contains("全选"))
                      {
                          await SelectAll();
                      }
                      else if (op == "反选")
                      {
                          await SelectAll(true);
                      }
                      else if (op == "全不选")
                      {
                          checkedMapping.Clear();
                      }
                  });
              }, null, async () => await InvokeAsync(StateHasChanged), "执行中，请稍后...");
        }
        [Inject]
        NavigationManager navigationManager { get; set; }
    }
}
