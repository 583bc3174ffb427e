/*
 * Renders a point-of-sale sales-flow report page: a left panel with the full detail of one
 * selected order and a right panel with filters, a paged order table and totals.
 * OnInitializedAsync fills the filter option lists and the pay type held in moling; the first
 * render then calls QueryOrders(1). QueryOrders fetches one page with the current filter fields,
 * stores the rows, totals and page count, and passes the first row to OnItemSelected.
 * OnItemSelected loads the full order into currentSelected and works out cardNo and
 * memberTotalAmount for BuildOrderDetail to show. RePrint and Refund act only on currentSelected,
 * from the footer buttons or the "p" and "r" shortcut keys, each behind a CheckAuthz check.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using DALLALIN.RENRIRA.Android.Business.Utils;
using static DALLALIN.RENRIRA.Android.Business.BusinessConsts;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    /// <summary>
    /// The page answers at this path; its header back link goes to report-index.
    /// </summary>
    [Route("/report-salelist")]
    public class ReportSaleList : BasePage
    {
        /// <summary>
        /// Added as a bare attribute on every element this page emits, including the hand-written
        /// markup strings, so that stylesheet rules keyed on this attribute match. Any element
        /// built without it loses those styles.
        /// </summary>
        private const string CssScope = "b-f6a16bzs6r";

        /// <summary>
        /// Number of pages, recomputed by QueryOrders from the total count; it feeds the Pagination
        /// component.
        /// </summary>
        private int pageCount = 1;
        /// <summary>
        /// One-based page currently shown; QueryOrders changes it only when given a page above
        /// zero.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// Rows per page, used both for the query and for the row numbers in the list.
        /// </summary>
        private int pageSize = 30;
        /// <summary>
        /// Starts true so the first render shows the spinner and an empty table body until
        /// QueryOrders has run; while true the search button is disabled.
        /// </summary>
        private bool isLoading = true;

        /// <summary>
        /// Shortcut key for reprint; shown in the reprint button label and registered in
        /// RegisterShortcutKey.
        /// </summary>
        private string printKey = "p";
        /// <summary>
        /// Shortcut key for refund; shown in the refund button label and registered in
        /// RegisterShortcutKey.
        /// </summary>
        private string returnKey = "r";

        #region 属性
        /// <summary>
        /// 订单列表
        /// </summary>
        private List<OrderObject> orders = new List<OrderObject>();

        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime beginTime = DateTime.Now.Date;

        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

        /// <summary>
        /// 配送方式
        /// </summary>
        private string postWay = "-1";

        /// <summary>
        /// 订单来源
        /// </summary>
        private string orderSource = "-1";

        /// <summary>
        /// 订单状态
        /// </summary>
        private string orderStatus = "-1";

        /// <summary>
        /// 收银员
        /// </summary>
        private string cashier = "";

        /// <summary>
        /// Built in OnInitializedAsync from the cached cashier list, with an "all" entry whose
        /// value is an empty string placed first.
        /// </summary>
        private IList<SelectedItem> cashiers;

        /// <summary>
        /// Options built from the display names of PostWay; a name that Enum.TryParse cannot turn
        /// back into a member gets the value "-1". OnInitializedAsync later inserts an "all" entry
        /// at index 0.
        /// </summary>
        private List<SelectedItem> postWays = typeof(PostWay).ShowNames().Select(t => { return new SelectedItem() { Text = $"{t}", Value = Enum.TryParse(t, out PostWay s) ? ((int)s).ToString() : "-1" }; }).ToList();
        /// <summary>
        /// Built the same way from OrderSource, including the "-1" fallback for names that do not
        /// parse.
        /// </summary>
        private List<SelectedItem> orderSources = typeof(OrderSource).ShowNames().Select(t => { return new SelectedItem() { Text = $"{t}", Value = Enum.TryParse(t, out OrderSource s) ? ((int)s).ToString() : "-1" }; }).ToList();
        /// <summary>
        /// Built the same way from OrderStatus; "-1" is also the value of the "all" entry inserted
        /// later.
        /// </summary>
        private List<SelectedItem> orderStatuses = typeof(OrderStatus).ShowNames().Select(t => { return new SelectedItem() { Text = $"{t}", Value = Enum.TryParse(t, out OrderStatus s) ? ((int)s).ToString() : "-1" }; }).ToList();

        /// <summary>
        /// 搜索单号
        /// </summary>
        private string keyword = string.Empty;

        /// <summary>
        /// 原价金额
        /// </summary>
        private decimal sumAmount = 0;

        /// <summary>
        /// 优惠金额
        /// </summary>
        private decimal sumDiscountAmount = 0;

        /// <summary>
        /// 售价金额
        /// </summary>
        private decimal sumReceivableAmount = 0;

        /// <summary>
        /// 当前行的信息
        /// </summary>
        private OrderObject currentSelected;

        /// <summary>
        /// 开启流水号
        /// </summary>
        private bool ticketsNumberEnable = BusinessDataCache.Cache.GlobalConfigBoolValue("tickets_number_enable", false);

        /// <summary>
        /// 会员卡号
        /// </summary>
        private string cardNo;

        /// <summary>
        /// 会员余额
        /// </summary>
        private decimal memberTotalAmount;

        /// <summary>
        /// 是否显示条码
        /// </summary>
        private bool showBarCode = BusinessDataCache.Cache.GlobalConfigBoolValue("show_barcode_enable", false);

        /// <summary>
        /// 抹零支付方式
        /// </summary>
        private PayMode moling;
        #endregion

        /// <summary>
        /// Builds the whole page by hand: a Layout with a Header fragment holding the back
        /// navigation and a Main fragment holding a Row with the detail panel and the list.
        /// Sequence numbers are fixed per source location so the renderer can diff frames between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "report-index");
                header.AddAttribute(4, "Title", "销售流水");
                header.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)(main =>
            {
                main.OpenElement(6, "div");
                main.AddAttribute(7, "class", "m-main");
                // An attribute added with no value, as done throughout, carries the scope marker
                // that the styles match on.
                main.AddAttribute(8, CssScope);
                main.OpenComponent<Row>(9);
                main.AddAttribute(10, "ItemsPerRow", ItemsPerRow.Three);
                main.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
                {
                    // The detail panel uses sequence numbers 12 to 233 and the list uses 237
                    // upward, so the nested Row below takes 234 to 236 without clashing inside the
                    // same builder.
                    BuildOrderDetail(content);
                    // The order list sits in a nested Row given ColSpan 3.
                    content.OpenComponent<Row>(234);
                    content.AddAttribute(235, "ColSpan", (int?)3);
                    content.AddAttribute(236, "ChildContent", (RenderFragment)BuildOrderList);
                    content.CloseComponent();
                }));
                main.CloseComponent();
                main.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// 左侧订单明细
        /// </summary>
        private void BuildOrderDetail(RenderTreeBuilder builder)
        {
            // Left panel: an info card with header fields, then a fixed-header item table with
            // totals and payments, then the reprint and refund buttons. With nothing selected
            // every field shows "-" or 0 and the table body is empty.
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "main-left");
            builder.AddAttribute(14, CssScope);

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "info-card");
            builder.AddAttribute(17, CssScope);

            // Each info row and column helper uses a block of consecutive sequence numbers
            // (OpenInfoRow three, AddInfoCol five), so the fixed start values are spaced to fit:
            // row at 18 takes 18 to 20, column at 21 takes 21 to 25, and the next row starts at
            // 26.
            OpenInfoRow(builder, 18);
            AddInfoCol(builder, 21, "单号：", currentSelected?.TradeNo ?? "-");
            builder.CloseElement();

            // This row appears only when the tickets_number_enable config value read at
            // construction is true.
            if (ticketsNumberEnable)
            {
                OpenInfoRow(builder, 26);
                AddInfoCol(builder, 29, "流水号：", currentSelected?.TradeNo ?? "-");
                builder.CloseElement();
            }

            OpenInfoRow(builder, 34);
            AddInfoCol(builder, 37, "收银员：", currentSelected?.WorkerNo ?? "-");
            AddInfoCol(builder, 43, "营业员：", currentSelected?.SalesCode ?? "-");
            builder.CloseElement();

            OpenInfoRow(builder, 49);
            AddInfoCol(builder, 52, "销售时间：", currentSelected?.FinishDate ?? "-");
            builder.CloseElement();

            builder.OpenComponent<Divider>(58);
            builder.CloseComponent();

            OpenInfoRow(builder, 60);
            // cardNo is set by OnItemSelected; it is ignored while nothing is selected so an old
            // value is never shown.
            AddInfoCol(builder, 63, "会员号：", currentSelected == null ? "-" : cardNo);
            builder.CloseElement();

            OpenInfoRow(builder, 69);
            AddInfoCol(builder, 72, "会员姓名：", currentSelected?.MemberName ?? "-");
            // decimal.MinValue is the marker OnItemSelected stores for a non-member order, so such
            // orders and an empty selection both show "-" instead of a number.
            object balance = currentSelected == null || memberTotalAmount == decimal.MinValue ? "-" : (object)memberTotalAmount;
            AddInfoCol(builder, 78, "会员余额：", balance);
            builder.CloseElement();

            OpenInfoRow(builder, 84);
            // Points fall back to 0 rather than "-" when no order is selected.
            AddInfoCol(builder, 87, "本次积分：", currentSelected?.AddPoint ?? 0m);
            AddInfoCol(builder, 93, "剩余积分：", currentSelected?.AftPoint ?? 0m);
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "m-fixed-header-table");
            builder.AddAttribute(101, CssScope);
            // Header cells are in a separate table from the body so the head can stay fixed while
            // the body scrolls; both use the same 40/20/20/20 column widths so the columns line
            // up.
            builder.AddMarkupContent(102, "<div class=\"m-table-head\" b-f6a16bzs6r><table b-f6a16bzs6r><thead b-f6a16bzs6r><tr b-f6a16bzs6r><th width=\"40%\" b-f6a16bzs6r>品名</th><th width=\"20%\" b-f6a16bzs6r>数量</th><th width=\"20%\" b-f6a16bzs6r>售价</th><th width=\"20%\" b-f6a16bzs6r>小计</th></tr></thead></table></div>");

            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "m-table-body");
            builder.AddAttribute(105, CssScope);
            builder.OpenElement(106, "table");
            builder.AddAttribute(107, CssScope);
            builder.AddMarkupContent(108, "<colgroup b-f6a16bzs6r><col style=\"width: 40%\" b-f6a16bzs6r><col style=\"width: 20%\" b-f6a16bzs6r><col style=\"width: 20%\" b-f6a16bzs6r><col style=\"width: 20%\" b-f6a16bzs6r></colgroup>");
            builder.OpenElement(109, "tbody");
            builder.AddAttribute(110, CssScope);

            // Item rows, totals and payments are drawn only for a selected order that has at least
            // one item.
            if (currentSelected != null && !currentSelected.Items.IsNullOrEmpty())
            {
                foreach (OrderItem item in currentSelected.Items)
                {
                    // Rows with RowType 删除 are left out of the table; they are still part of the
                    // order object.
                    if (item.RowType == OrderRowType.删除)
                    {
                        continue;
                    }

                    // All item rows reuse the same sequence numbers because they come from the
                    // same source lines inside the loop.
                    builder.OpenElement(111, "tr");
                    builder.AddAttribute(112, CssScope);
                    builder.OpenElement(113, "td");
                    builder.AddAttribute(114, CssScope);
                    builder.OpenElement(115, "div");
                    builder.AddAttribute(116, CssScope);
                    builder.AddContent(117, item.ProductName);
                    builder.CloseElement();
                    // The barcode line appears only when the show_barcode_enable config value is
                    // true.
                    if (showBarCode)
                    {
                        builder.OpenElement(118, "div");
                        builder.AddAttribute(119, CssScope);
                        builder.AddMarkupContent(120, "条码:");
                        builder.AddContent(121, item.BarCode);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    AddCell(builder, 123, item.Quantity);
                    AddCell(builder, 127, item.Price);
                    AddCell(builder, 131, item.TotalReceivableAmonut);
                    builder.CloseElement();

                    // Extra rows under an item each span all four columns and start with a short
                    // tag wrapped between Additional.Item1 and Additional.Item2; this one appears
                    // when there is a gift quantity or a gift reason.
                    if (item.GiftQuantity > 0 || !string.IsNullOrWhiteSpace(item.GiftReason))
                    {
                        AddRemarkRow(builder, 134, Additional.Item1 + "赠" + Additional.Item2 + item.GiftReason);
                    }

                    if (item.Promotions != null)
                    {
                        // Only promotions with OnlineFlag equal to 1 get a promotion remark row.
                        foreach (PromotionItem promotion in item.Promotions.FindAll(x => x.OnlineFlag == 1))
                        {
                            AddRemarkRow(builder, 140, Additional.Item1 + "促" + Additional.Item2 + promotion.Reason);
                        }

                        foreach (PromotionItem promotion in item.Promotions.FindAll(x => x.PromotionType == PromotionType.单品折扣 || x.PromotionType == PromotionType.单品折扣))
                        {
                            // The discount rate is multiplied by 10 before rounding to two places,
                            // so a DiscountRate of 0.85 is shown as 8.5 followed by 折.
                            string tag = promotion.PromotionType == PromotionType.单品折扣 ? "单折" : "折";
                            string text = Additional.Item1 + tag + Additional.Item2 + promotion.Reason;
                            text += string.Format("{0}折", OrderUtils.ToRound(promotion.DiscountRate * 10, 2).ToString());
                            AddRemarkRow(builder, 146, text);
                        }
                    }

                    // A bargain remark shows the reason and the item's SalePrice, rounded to two
                    // places, after 原.
                    if (!string.IsNullOrEmpty(item.BargainReason))
                    {
                        string text = Additional.Item1 + "议" + Additional.Item2 + item.BargainReason;
                        text += string.Format("原{0}", OrderUtils.ToRound(item.SalePrice, 2).ToString());
                        AddRemarkRow(builder, 152, text);
                    }

                    if (item.Flavors != null && item.Flavors.Count > 0)
                    {
                        // This row is written as raw markup, so FlavorNames is HTML-encoded first;
                        // without that, characters such as < in a flavor name would be read as
                        // tags.
                        builder.AddMarkupContent(158, "<tr b-f6a16bzs6r><td colspan=\"4\" b-f6a16bzs6r>" + System.Net.WebUtility.HtmlEncode(item.FlavorNames) + "</td></tr>");
                    }
                }

                // Summary row: total quantity on the left and the order's receivable amount in the
                // last column.
                builder.OpenElement(159, "tr");
                builder.AddAttribute(160, CssScope);
                builder.OpenElement(161, "td");
                builder.AddAttribute(162, CssScope);
                builder.AddMarkupContent(163, "共");
                builder.AddContent(164, currentSelected.TotalQuantity);
                builder.AddMarkupContent(165, "件");
                builder.CloseElement();
                builder.AddMarkupContent(167, "<td colspan=\"2\" style=\"text-align: right\" b-f6a16bzs6r>售价金额:</td>");
                AddCell(builder, 168, currentSelected.ReceivableAmount);
                builder.CloseElement();

                // AddTotalRow uses six sequence numbers (three of them through AddCell), so start
                // values such as 172 and 179 leave room between calls.
                AddTotalRow(builder, 172, "原价金额:", currentSelected.Amount);
                AddTotalRow(builder, 179, "优惠金额:", currentSelected.DiscountAmount);
                // The stored-change row is shown only for member orders, where IsMember equals
                // YesOrNoEnum.Y.
                if (currentSelected.IsMember == (int)YesOrNoEnum.Y)
                {
                    AddTotalRow(builder, 185, "存入零钱:", currentSelected.SmallChangeAmount);
                }

                builder.AddMarkupContent(191, "<tr b-f6a16bzs6r><td colspan=\"4\" b-f6a16bzs6r>付款详情:</td></tr>");
                if (!currentSelected.Pays.IsNullOrEmpty())
                {
                    foreach (OrderPay pay in currentSelected.Pays)
                    {
                        // A pay whose No matches the moling pay type is hidden unless its
                        // StatusDesc is "手工抹零"; when moling is null no pay is hidden here.
                        if (moling != null && moling.No.Equals(pay.No) && pay.StatusDesc != "手工抹零")
                        {
                            continue;
                        }

                        decimal payAmount = pay.InputAmount;
                        // For a shown pay with No "06", the order's MalingAmount is added to the
                        // displayed amount, so an input of 95.00 with a MalingAmount of 0.50 shows
                        // 95.50.
                        if (pay.No == "06" && currentSelected.MalingAmount != 0)
                        {
                            payAmount += currentSelected.MalingAmount;
                        }

                        builder.OpenElement(192, "tr");
                        builder.AddAttribute(193, CssScope);
                        builder.OpenElement(194, "td");
                        builder.AddAttribute(195, "colspan", "3");
                        builder.AddAttribute(196, "style", "text-align: right");
                        builder.AddAttribute(197, CssScope);
                        builder.AddContent(198, pay.Name);
                        builder.AddContent(199, ":");
                        builder.CloseElement();
                        AddCell(builder, 201, payAmount);
                        builder.CloseElement();
                    }

                    // A separate 抹零 row appears only when MalingAmount is non-zero and the order
                    // has a pay with No "06" whose StatusDesc is not "手工抹零".
                    OrderPay molingPay = currentSelected.Pays.Find(x => x.No == "06");
                    if (currentSelected.MalingAmount != 0 && molingPay != null && molingPay.StatusDesc != "手工抹零")
                    {
                        AddTotalRow(builder, 204, "抹零:", currentSelected.MalingAmount);
                    }
                }

                // A change row is shown only when ChangeAmount is non-zero.
                if (currentSelected.ChangeAmount != 0)
                {
                    AddTotalRow(builder, 210, "找零:", currentSelected.ChangeAmount);
                }
            }

            // These three calls close tbody, table and the m-table-body div, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Footer buttons; each label includes its shortcut key, for example 补打(p), and each
            // handler checks for a selected order itself.
            builder.OpenElement(217, "div");
            builder.AddAttribute(218, "class", "m-table-foot");
            builder.AddAttribute(219, CssScope);
            builder.OpenComponent<Button>(220);
            builder.AddAttribute(221, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RePrint));
            builder.AddAttribute(222, "ChildContent", (RenderFragment)(text =>
            {
                text.AddMarkupContent(223, "补打(");
                text.AddContent(224, printKey);
                text.AddContent(225, ")");
            }));
            builder.CloseComponent();
            builder.OpenComponent<Button>(227);
            builder.AddAttribute(228, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Refund));
            builder.AddAttribute(229, "ChildContent", (RenderFragment)(text =>
            {
                text.AddMarkupContent(230, "退单(");
                text.AddContent(231, returnKey);
                text.AddContent(232, ")");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the m-fixed-header-table div and then the main-left div opened at the start
            // of this method.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 右侧搜索与订单列表
        /// </summary>
        private void BuildOrderList(RenderTreeBuilder builder)
        {
            // Right panel: the filter bar, the scrollable order table with a totals footer and a
            // loading overlay, then pagination.
            builder.OpenElement(237, "div");
            builder.AddAttribute(238, "class", "main-right");
            builder.AddAttribute(239, CssScope);

            builder.OpenElement(240, "div");
            builder.AddAttribute(241, "class", "search-wrap");
            builder.AddAttribute(242, CssScope);

            // A quick date choice sets both ends of the range and reloads from page 1.
            builder.OpenComponent<QuickDateSelectComp>(243);
            builder.AddAttribute(244, "SelectedChanged", EventCallback.Factory.Create<(DateTime, DateTime)>(this, async t =>
            {
                beginTime = t.Item1;
                endTime = t.Item2;
                await QueryOrders(1);
            }));
            builder.CloseComponent();

            builder.OpenElement(246, "div");
            builder.AddAttribute(247, "class", "f-r-c-c");
            builder.AddAttribute(248, "style", "grid-column: span 3;");
            builder.AddAttribute(249, CssScope);
            builder.OpenComponent<DateTimePickerComp>(250);
            builder.AddAttribute(251, "Value", beginTime);
            // Changing the start time only updates beginTime; the list reloads on the next search,
            // filter change or end-time change.
            builder.AddAttribute(252, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
            builder.CloseComponent();
            builder.AddMarkupContent(254, "<div style=\"margin: 0 0.625rem;\" b-f6a16bzs6r>至</div>");
            builder.OpenComponent<DateTimePickerComp>(255);
            // Changing the end picker both stores endTime and reloads from page 1 through this
            // onchange handler.
            builder.AddAttribute(256, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => QueryOrders(1)));
            builder.AddAttribute(257, "Value", endTime);
            builder.AddAttribute(258, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Each select reloads page 1 when its value changes; the start values are seven apart
            // because AddFilterSelect uses six sequence numbers.
            AddFilterSelect(builder, 260, postWays, postWay, value => postWay = value, () => postWay);
            AddFilterSelect(builder, 267, orderSources, orderSource, value => orderSource = value, () => orderSource);
            AddFilterSelect(builder, 274, orderStatuses, orderStatus, value => orderStatus = value, () => orderStatus);
            AddFilterSelect(builder, 281, cashiers, cashier, value => cashier = value, () => cashier);

            builder.OpenComponent<BootstrapInput<string>>(288);
            builder.AddAttribute(289, "style", "grid-column: span 2;");
            builder.AddAttribute(290, "PlaceHolder", "单号/手机号");
            builder.AddAttribute(291, "Value", keyword);
            // The keyword is only stored as it is typed; the search button runs the query.
            builder.AddAttribute(292, "ValueChanged", EventCallback.Factory.Create<string>(this, value => keyword = value));
            builder.AddAttribute(293, "ValueExpression", (Expression<Func<string>>)(() => keyword));
            builder.CloseComponent();

            builder.OpenComponent<Button>(295);
            builder.AddAttribute(296, "Color", Color.Primary);
            builder.AddAttribute(297, "IsAsync", true);
            // Searching always goes back to page 1 with the current filters.
            builder.AddAttribute(298, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => QueryOrders(1)));
            builder.AddAttribute(299, "IsDisabled", isLoading);
            builder.AddAttribute(300, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(301, "搜索")));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(303, "div");
            builder.AddAttribute(304, "class", "m-table-wrapper");
            builder.AddAttribute(305, CssScope);
            builder.OpenElement(306, "div");
            builder.AddAttribute(307, "class", "m-table-container");
            builder.AddAttribute(308, CssScope);
            builder.OpenElement(309, "div");
            builder.AddAttribute(310, "class", "m-table-inner");
            builder.AddAttribute(311, CssScope);
            builder.OpenElement(312, "table");
            builder.AddAttribute(313, CssScope);
            // Ten column widths matching the ten header cells on the next line.
            builder.AddMarkupContent(314, "<colgroup b-f6a16bzs6r><col style=\"width: 3rem\" b-f6a16bzs6r><col style=\"width: 13.75rem\" b-f6a16bzs6r><col style=\"width: 5rem\" b-f6a16bzs6r><col style=\"width: 5rem\" b-f6a16bzs6r><col style=\"width: 5rem\" b-f6a16bzs6r><col style=\"width: 5rem\" b-f6a16bzs6r><col style=\"width: 5rem\" b-f6a16bzs6r><col style=\"width: 5rem\" b-f6a16bzs6r><col style=\"width: 9.375rem\" b-f6a16bzs6r><col style=\"width: 3.75rem\" b-f6a16bzs6r></colgroup>");
            builder.AddMarkupContent(315, "<thead b-f6a16bzs6r><tr b-f6a16bzs6r><th b-f6a16bzs6r>行号</th><th b-f6a16bzs6r>单号</th><th b-f6a16bzs6r>原价金额</th><th b-f6a16bzs6r>优惠金额</th><th b-f6a16bzs6r>售价金额</th><th b-f6a16bzs6r>订单状态</th><th b-f6a16bzs6r>配送方式</th><th b-f6a16bzs6r>订单来源</th><th b-f6a16bzs6r>创建时间</th><th b-f6a16bzs6r>状态</th></tr></thead>");

            builder.OpenElement(316, "tbody");
            builder.AddAttribute(317, CssScope);
            // While loading, the body stays empty and the overlay below is shown instead.
            if (!isLoading)
            {
                int rowNumber = 1;
                foreach (OrderObject order in orders)
                {
                    builder.OpenElement(318, "tr");
                    // The row whose Id matches the selected order gets the "selected" class;
                    // clicking a row loads that order into the detail panel.
                    builder.AddAttribute(319, "class", currentSelected?.Id == order.Id ? "selected" : "");
                    builder.AddAttribute(320, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => OnItemSelected(order)));
                    builder.AddAttribute(321, CssScope);
                    // The key lets the renderer match rows by order Id between renders; two rows
                    // with the same Id on one page would make Blazor throw for a duplicate key.
                    builder.SetKey(order.Id);
                    // Row numbers continue across pages: on page 3 with a page size of 30, the
                    // first row shows 61.
                    AddCell(builder, 322, (pageIndex - 1) * pageSize + rowNumber++);
                    AddCell(builder, 326, order.TradeNo);
                    AddCell(builder, 330, order.Amount);
                    AddCell(builder, 334, order.DiscountAmount);
                    AddCell(builder, 338, order.ReceivableAmount);
                    // Refunded orders get a yellow status cell showing the status; orders with
                    // status 退单失败 get a red cell with fixed text; all others use a plain cell.
                    if (order.OrderStatus == OrderStatus.已退单)
                    {
                        builder.OpenElement(341, "td");
                        builder.AddAttribute(342, "style", "background-color:yellow");
                        builder.AddAttribute(343, CssScope);
                        builder.AddContent(344, order.OrderStatus);
                        builder.CloseElement();
                    }
                    else if (order.OrderStatus == OrderStatus.退单失败)
                    {
                        builder.AddMarkupContent(345, "<td style=\"background-color:red\" b-f6a16bzs6r>退款失败</td>");
                    }
                    else
                    {
                        AddCell(builder, 346, order.OrderStatus);
                    }
                    AddCell(builder, 349, order.PostWay);
                    AddCell(builder, 353, order.OrderSource);
                    AddCell(builder, 357, order.FinishDate);
                    // Upload status shows 未上传 only for UploadStatusEnum.WAIT; any other value
                    // shows 已上传.
                    AddCell(builder, 361, order.UploadStatus == (int)UploadStatusEnum.WAIT ? "未上传" : "已上传");
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.OpenElement(365, "tfoot");
            builder.AddAttribute(366, CssScope);
            builder.OpenElement(367, "tr");
            builder.AddAttribute(368, CssScope);
            builder.AddMarkupContent(369, "<td b-f6a16bzs6r>合计</td><td b-f6a16bzs6r></td>");
            // The footer totals come from the summary returned with the query, shown with two
            // decimals, and stay 0 when the summary is absent.
            AddCell(builder, 370, sumAmount.ToFixedStr(2));
            AddCell(builder, 374, sumDiscountAmount.ToFixedStr(2));
            AddCell(builder, 378, sumReceivableAmount.ToFixedStr(2));
            builder.AddMarkupContent(381, "<td b-f6a16bzs6r></td><td b-f6a16bzs6r></td><td b-f6a16bzs6r></td><td b-f6a16bzs6r></td><td b-f6a16bzs6r></td>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // The loader overlay is drawn inside the table wrapper while isLoading is true.
            if (isLoading)
            {
                builder.OpenElement(382, "div");
                builder.AddAttribute(383, "class", "m-table-loader");
                builder.AddAttribute(384, CssScope);
                builder.OpenComponent<Spinner>(385);
                builder.CloseComponent();
                builder.AddMarkupContent(387, "<span b-f6a16bzs6r>数据加载中....</span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<Pagination>(389);
            builder.AddAttribute(390, "PageCount", pageCount);
            builder.AddAttribute(391, "PageIndex", pageIndex);
            // Page links call QueryOrders with the chosen page, which keeps the current filters.
            builder.AddAttribute(392, "OnPageLinkClick", new Func<int, Task>(OnPageLinkClick));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Opens an info-row div and leaves it open; the caller adds columns and must close it with
        /// CloseElement. Uses sequence to sequence + 2.
        /// </summary>
        private static void OpenInfoRow(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "info-row");
            builder.AddAttribute(sequence + 2, CssScope);
        }

        /// <summary>
        /// Writes a label and value as one info-col div. The label goes in as markup and the value
        /// as text. Uses sequence to sequence + 4.
        /// </summary>
        private static void AddInfoCol(RenderTreeBuilder builder, int sequence, string label, object value)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "info-col");
            builder.AddAttribute(sequence + 2, CssScope);
            builder.AddMarkupContent(sequence + 3, label);
            builder.AddContent(sequence + 4, value);
            builder.CloseElement();
        }

        /// <summary>
        /// Writes one td with the value as text content. Uses sequence to sequence + 2, so callers
        /// space their start values at least three apart.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, object value)
        {
            builder.OpenElement(sequence, "td");
            builder.AddAttribute(sequence + 1, CssScope);
            builder.AddContent(sequence + 2, value);
            builder.CloseElement();
        }

        /// <summary>
        /// Writes one full-width row (colspan 4) with the text as encoded content. Uses sequence to
        /// sequence + 5.
        /// </summary>
        private static void AddRemarkRow(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenElement(sequence, "tr");
            builder.AddAttribute(sequence + 1, CssScope);
            builder.OpenElement(sequence + 2, "td");
            builder.AddAttribute(sequence + 3, "colspan", "4");
            builder.AddAttribute(sequence + 4, CssScope);
            builder.AddContent(sequence + 5, text);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Writes a row with a right-aligned label spanning three columns and the value in the
        /// fourth. The label is inserted into markup unencoded, so it must be a fixed string. Uses
        /// sequence to sequence + 5.
        /// </summary>
        private static void AddTotalRow(RenderTreeBuilder builder, int sequence, string label, object value)
        {
            builder.OpenElement(sequence, "tr");
            builder.AddAttribute(sequence + 1, CssScope);
            builder.AddMarkupContent(sequence + 2, "<td colspan=\"3\" style=\"text-align: right\" b-f6a16bzs6r>" + label + "</td>");
            AddCell(builder, sequence + 3, value);
            builder.CloseElement();
        }

        /// <summary>
        /// Adds a string Select bound to one filter field: valueChanged stores the new value,
        /// valueExpression names the field for binding, and OnValueChanged reloads page 1. Uses
        /// sequence to sequence + 5.
        /// </summary>
        private void AddFilterSelect(RenderTreeBuilder builder, int sequence, IEnumerable<SelectedItem> items, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<Select<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Items", items);
            builder.AddAttribute(sequence + 2, "OnValueChanged", new Func<string, Task>(_ => QueryOrders(1)));
            builder.AddAttribute(sequence + 3, "Value", value);
            builder.AddAttribute(sequence + 4, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            builder.AddAttribute(sequence + 5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Data loads after the first render rather than during initialization, after a 100 ms
        /// delay. It then selects the first order, or nothing if the page is empty, and asks for a
        /// re-render through InvokeAsync.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await Task.Delay(100);
                await QueryOrders(1);
                await OnItemSelected(orders.FirstOrDefault());
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Runs before the first render, so the "all" options are already in the lists when the
        /// selects first draw. Each of them uses "-1", except cashiers, which uses an empty string.
        /// </summary>
        protected override Task OnInitializedAsync()
        {
            postWays.Insert(0, new SelectedItem() { Text = "全部配送方式", Value = "-1" });
            orderSources.Insert(0, new SelectedItem() { Text = "全部订单来源", Value = "-1" });
            orderStatuses.Insert(0, new SelectedItem() { Text = "全部状态", Value = "-1" });

            // Cashier options use the cashier's No as the value, which is what QueryOrders sends
            // as the cashier filter.
            cashiers = BusinessDataCache.Cache.GetAllCashier().Select(t => { return new SelectedItem { Text = t.Name, Value = t.No }; }).ToList();
            cashiers.Insert(0, new SelectedItem { Text = "全部收银员", Value = "" });

            //查询抹零支付方式
            moling = BusinessDataCache.Cache.PayTypes.Find(t => t.No == "06" && t.FrontFlag == 1);
            // moling may be null when no cached pay type matches; BuildOrderDetail checks for null
            // before using it.
            return base.OnInitializedAsync();
        }

        /// <summary>
        /// 校验退货授权
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task VerificationRefund(OrderObject order)
        {
            // Opens the online pay check dialog for the order's receivable amount as a sales
            // refund (IsRefund true). On success the callback shows a message and returns a quote
            // that links the pay log Id and pay number to this order's TradeNo. The dialog result
            // is discarded.
            _ = await AlertDialog.ShowDialog<OnlinePayCheckDialogComp, DialogResult>(new DialogCompOption()
            {
                Title = "退款核销",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["OnCheckSuccessCallback"] = new Func<ScanPayResult, Task<OnlinePayQuoteVModel>>(async data =>
                    {
                        await AlertDialog.ShowInfoMessage("核销成功！");
                        return new OnlinePayQuoteVModel()
                        {
                            OnlinePayLogId = data.OnlinePayLogId,
                            QuotePayNo = data.PayNo,
                            QuoteTradeNo = order.TradeNo
                        };
                    }),
                    ["Amount"] = order.ReceivableAmount,
                    ["BusType"] = OnLinePayBusTypeEnum.销售退款,
                    ["IsRefund"] = true,
                    ["TradeNo"] = order.TradeNo
                }
            });
        }

        /// <summary>
        /// Turning this on makes the base page accept the keys registered in RegisterShortcutKey.
        /// </summary>
        protected override bool EnabledShortcutKey => true;
        protected override void RegisterShortcutKey()
        {
            // Key handlers are routed through InvokeAsync so Refund and RePrint run on the
            // component's dispatcher, where they can show dialogs and re-render.
            AddShortcutKey(new Dictionary<string, Func<Task>>() {
                { returnKey, ()=> InvokeAsync(async ()=>{ await Refund(); }) },
                { printKey, ()=> InvokeAsync(async ()=>{ await RePrint(); }) }
            });
        }

        /// <summary>
        /// Pagination callback; QueryOrders stores the page index before fetching.
        /// </summary>
        private async Task OnPageLinkClick(int page)
        {
            await QueryOrders(page);
        }

        /// <summary>
        /// 加载数据表格
        /// </summary>
        /// <returns></returns>
        private Task QueryOrders(int page)
        {
            // The selection is cleared first, so if the query returns no rows the detail panel
            // shows the empty state.
            currentSelected = null;
            // A page of zero or below keeps the current pageIndex; Refund passes -1 to reload the
            // page the user is on.
            if (page > 0)
            {
                pageIndex = page;
            }
            isLoading = true;
            // Re-renders at once so the spinner shows and the search button is disabled during the
            // fetch.
            StateHasChanged();

            // Invoke comes from BasePage; the first delegate does the work and the last one clears
            // isLoading, re-renders and calls the initTable JavaScript function.
            return Invoke(async () =>
            {
                //查询销售单
                Tuple<List<OrderObject>, int, ReportBusiness.SaleFlowSummaryData> data = await ReportBusiness.Instance.QuerySaleFlow(
                pageIndex, pageSize, beginTime, endTime, keyword, postWay.ToStr(), orderStatus.ToStr(), orderSource.ToStr(), cashier.ToStr());

                sumAmount = data.Item3?.amount ?? 0;
                sumDiscountAmount = data.Item3?.discountAmount ?? 0;
                sumReceivableAmount = data.Item3?.receivableAmount ?? 0;

                orders = data.Item1;
                // Multiplying by 1M makes the division decimal before rounding up: 61 orders at 30
                // per page gives 3 pages, and 0 orders gives 0.
                pageCount = (int)Math.Ceiling(data.Item2 * 1M / pageSize);
                // Auto-selecting the first row keeps the detail panel in step with the list after
                // every reload.
                await OnItemSelected(orders.FirstOrDefault());
            }, null, async () =>
            {
                isLoading = false;
                StateHasChanged();
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }

        /// <summary>
        /// 切换中间列表当前行事件
        /// </summary>
        /// <param name="item"></param>
        private Task OnItemSelected(OrderObject item)
        {
            // Runs through BasePage.Invoke. A null item changes nothing, so the previous selection
            // and member fields stay as they are.
            return Invoke(async () =>
            {
                if (item != null)
                {
                    // The list rows are not used directly; the full order, with items and pays, is
                    // rebuilt from its Id.
                    var order = await OrderBusiness.Instance.BuilderOrderObject(item.Id);
                    currentSelected = order;
                    //还原card card没值
                    if (currentSelected != null && !string.IsNullOrWhiteSpace(currentSelected.MemberNo))
                    {
                        // For a member order, the last pay with No "02" is preferred: its
                        // CardAftAmount gives the balance and its CardFaceNo the card shown.
                        OrderPay memberPay = currentSelected.Pays.LastOrDefault(x => x.No == "02");
                        if (memberPay != null)
                        {
                            memberTotalAmount = memberPay.CardAftAmount;
                            cardNo = MemberBusiness.Instance.GetMemberCardNoShow(memberPay.CardFaceNo,
                             currentSelected.MemberNo, currentSelected.MemberMobileNo);
                        }
                        else
                        {
                            // Without such a pay, the card comes from the order itself and the
                            // balance from the member's default card. If the member or card is not
                            // found, memberTotalAmount keeps its previous value.
                            cardNo = MemberBusiness.Instance.GetMemberCardNoShow(currentSelected.CardFaceNo, currentSelected.MemberNo, currentSelected.MemberMobileNo);
                            var member = await MemberBusiness.Instance.GetMember(currentSelected.MemberNo);
                            if (member != null && member.DefaultCard != null)
                            {
                                memberTotalAmount = member.DefaultCard.TotalAmount;
                            }
                        }
                    }
                    else
                    {
                        // The MinValue marker makes BuildOrderDetail show "-" as the balance.
                        memberTotalAmount = decimal.MinValue;
                        cardNo = "-";
                    }
                }
            });
        }

        /// <summary>
        /// 订单补打
        /// </summary>
        private async Task RePrint()
        {
            // Works only on an order loaded by OnItemSelected; otherwise an error message is
            // shown.
            if (currentSelected == null)
            {
                await AlertDialog.ShowErrorMessage("请选择要操作的订单");
                return;
            }

            // The print work runs only if CheckAuthz accepts the POS_ReprintBill permission.
            await CheckAuthz(ModuleKeyCode.POS_ReprintBill, (a) =>
            {
                // Printing is started on a background task and not awaited, so the callback
                // returns at once. The order is flagged as a reprint before it is passed to the
                // printer helper.
                _ = Task.Run(() =>
                {
                    currentSelected.RePrint = true;

                    PrintHelper.PrintCheckoutTicket(PrintTicketEnum.结账单, currentSelected);
                });
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// 订单退货
        /// </summary>
        private async Task Refund()
        {
            // Refund needs a selected order that is not already in 已退单 status.
            if (currentSelected == null)
            {
                await AlertDialog.ShowErrorMessage("请选择要操作的订单");
                return;
            }

            if (currentSelected.OrderStatus == OrderStatus.已退单)
            {
                await AlertDialog.ShowErrorMessage("当前订单为退款单，请选择销售单");
                return;
            }

            // The refund dialog opens only if CheckAuthz accepts the POS_SalesReturn permission,
            // and it receives the selected order.
            await CheckAuthz(ModuleKeyCode.POS_SalesReturn, async (a) =>
            {
                var result = await AlertDialog.ShowDialog<RefundOrderDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "退货",
                    Size = Size.ExtraLarge,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        ["Order"] = currentSelected
                    }
                });
                // Closing the dialog with any result other than Yes leaves the list untouched.
                if (result != DialogResult.Yes)
                {
                    return;
                }

                // Passing -1 reloads the current page, so the refunded order's new status shows
                // and the first row is selected again.
                await QueryOrders(-1);
            });
        }
    }


}
