/*
 * Renders a store sales summary report: two date pickers bound the period, a search button runs
 * the query, and a table shows one row per returned record. On start and on each search, DoQuery
 * sets isLoading and redraws, so the rows are hidden and a spinner shows. It then fetches the list
 * through ReportBusiness, clears the flag, redraws and calls the "initTable" script. The pickers
 * write straight into beginTime and endTime, so each query uses the dates last chosen.
 */
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    /// <summary>
    /// 销售汇总-门店汇总（本机门店一行合计）
    /// </summary>
    public class ReportSaleSummaryStore : BaseComponent
    {
        /// <summary>
        /// The default period starts at midnight today.
        /// </summary>
        private DateTime beginTime = DateTime.Now.Date;
        /// <summary>
        /// The period ends one second before the next midnight, for example 23:59:59 today, so the
        /// whole day is included.
        /// </summary>
        private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        /// <summary>
        /// Starts as an empty list rather than null, so a render before the first query shows only
        /// the header.
        /// </summary>
        private List<ReportSaleSummaryStoreData> listData = new List<ReportSaleSummaryStoreData>();
        /// <summary>
        /// While true, the table body stays empty and the loader block is drawn under the table.
        /// </summary>
        private bool isLoading;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "search-wrap");
            builder.OpenComponent<Row>(4);
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(searchBuilder =>
            {
                searchBuilder.OpenComponent<Row>(7);
                searchBuilder.AddAttribute(8, "ColSpan", (int?)2);
                searchBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(dateBuilder =>
                {
                    dateBuilder.OpenElement(10, "div");
                    dateBuilder.AddAttribute(11, "class", "f-r-c-c");
                    dateBuilder.OpenComponent<DateTimePickerComp>(12);
                    dateBuilder.AddAttribute(13, "Value", beginTime);
                    // Choosing a date only stores it; no query runs until the search button is
                    // pressed.
                    dateBuilder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
                    dateBuilder.CloseComponent();
                    dateBuilder.AddMarkupContent(15, "<div style=\"margin: 0 0.625rem;\">至</div>");
                    dateBuilder.OpenComponent<DateTimePickerComp>(16);
                    dateBuilder.AddAttribute(17, "Value", endTime);
                    dateBuilder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
                    dateBuilder.CloseComponent();
                    dateBuilder.CloseElement();
                }));
                searchBuilder.CloseComponent();

                searchBuilder.OpenComponent<Button>(19);
                searchBuilder.AddAttribute(20, "Color", Color.Primary);
                searchBuilder.AddAttribute(21, "IsAsync", true);
                // DoQuery takes no parameters, so the mouse event arguments are not passed on.
                searchBuilder.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
                searchBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(24, "搜索")));
                searchBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-table-wrapper");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "m-table-container");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-table-inner");
            builder.OpenElement(31, "table");
            builder.AddMarkupContent(32,
                "<thead><tr><th>行号</th><th>门店编码</th><th>门店名称</th><th>销售数量</th><th>退货数量</th><th>赠送数量</th>" +
                "<th>小计数量</th><th>原价金额</th><th>售价金额</th><th>优惠金额</th><th>退货金额</th><th>小计金额</th><th>赠送成本金额</th></tr></thead>");
            builder.OpenElement(33, "tbody");
            // Rows are drawn only when loading has finished and the list has items; an empty
            // result leaves only the header row.
            if (!isLoading && !listData.IsNullOrEmpty())
            {
                // The row number is counted here, starting at 1 for the first record, and not
                // taken from the data.
                int rowNumber = 1;
                foreach (var item in listData)
                {
                    builder.OpenElement(34, "tr");
                    // The cells follow the same order as the header columns, so a new column must
                    // be added to both.
                    foreach (var cell in new object[] { rowNumber++, item.storeNo, item.storeName, item.quantity, item.returnQuantity, item.giftQuantity,
                        item.subQuantity, item.baseTotalAmount, item.totalReceivableAmount, item.totalDiscountAmount, item.returnAmount, item.subAmount, item.costgiftAmount })
                    {
                        // Every cell in every row reuses sequence numbers 34 to 36, since they
                        // come from the same place in the code.
                        builder.OpenElement(35, "td");
                        builder.AddContent(36, cell);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            if (isLoading)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "m-table-loader");
                builder.OpenComponent<Spinner>(39);
                builder.CloseComponent();
                builder.AddMarkupContent(40, "<span>数据加载中...</span>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The first load uses the default range of today.
            await DoQuery();
        }

        private Task DoQuery()
        {
            // The flag is set and a redraw requested before the fetch so that the spinner appears
            // while it runs.
            isLoading = true;
            StateHasChanged();
            // The first delegate loads the data and the third clears the flag, redraws and
            // initialises the table script.
            return Invoke(async () =>
            {
                // The page values 1 and 30 are fixed, and only the chosen begin and end times vary
                // between queries.
                listData = await ReportBusiness.Instance.QueryReportSaleSummaryStore(1, 30, new ReportSaleSummaryStoreParam
                {
                    begin = beginTime,
                    end = endTime
                });
            }, null, async () =>
            {
                isLoading = false;
                StateHasChanged();
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
    }
}
