/*
 * Renders a report page of paid plus-membership purchases with a search bar, a fourteen-column
 * table and a pager, building the render tree by hand with fixed sequence numbers. The search
 * controls only update private fields through their ValueChanged callbacks, and nothing is fetched
 * until initialization, the search button or a page link calls QueryData. QueryData sets the page
 * and the loading flag, asks MemberApi for one page of rows, then stores the rows and the derived
 * page count. Its completion callback clears the flag, rerenders and calls the JavaScript function
 * initTable, while BuildRenderTree reads that shared state to show either rows or the loader.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    public class ReportPayFlowRechargePlus : BaseComponent
    {
        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string Scope = "b-t3k0kkfv7z";

        /// <summary>
        /// 表头列名
        /// </summary>
        private static readonly string[] ColumnTitles =
        {
            "行号", "购买时间", "购买门店名称", "会员姓名", "手机号", "权益详情编号", "权益详情名称",
            "售价金额", "实付金额", "会员天数", "方案名称", "方案编号", "生效开始时间", "生效结束时间"
        };

        [Inject]
        private Data.BusinessDataService BusinessDataService { get; set; }

        /// <summary>
        /// 只看本机构购买
        /// </summary>
        private bool currentStoreBuy = false;
        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime beginTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime endTime;
        /// <summary>
        /// 天数
        /// </summary>
        private string days = string.Empty;
        /// <summary>
        /// 会员信息
        /// </summary>
        private string memberInfo = string.Empty;

        /// <summary>
        /// Holds only the current page's rows and is replaced by each query.
        /// </summary>
        private List<ReportPayFlowRechargePlusData> listData = new();
        /// <summary>
        /// 总页数
        /// </summary>
        private int pageCount = 1;
        /// <summary>
        /// 当前页
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// 每页条数
        /// </summary>
        private int pageSize = 30;

        /// <summary>
        /// While true the table body renders no rows and the spinner overlay appears.
        /// </summary>
        private bool isLoading = false;

        public ReportPayFlowRechargePlus()
        {
            // The default range is all of today, for example 00:00:00 through 23:59:59, though
            // only the date part reaches the API.
            beginTime = DateTime.Now.Date;
            endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");
            builder.AddAttribute(2, Scope);

            // 查询条件
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "search-wrap m-form");
            builder.AddAttribute(5, Scope);
            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildSearchBar);
            builder.CloseComponent();
            builder.CloseElement();

            // 数据表格
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "m-table-wrapper");
            builder.AddAttribute(53, Scope);
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "m-table-container");
            builder.AddAttribute(56, Scope);
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "m-table-inner");
            builder.AddAttribute(59, Scope);
            builder.OpenElement(60, "table");
            builder.AddAttribute(61, Scope);
            builder.AddMarkupContent(62, BuildHeaderMarkup());
            builder.OpenElement(63, "tbody");
            builder.AddAttribute(64, Scope);
            // Rows are hidden while loading, so the previous page's data does not show beside the
            // spinner.
            if (!isLoading && !listData.IsNullOrEmpty())
            {
                int rowNo = 1;
                foreach (var item in listData)
                {
                    builder.OpenElement(65, "tr");
                    builder.AddAttribute(66, Scope);
                    // Row numbers continue across pages: on page 3 with 30 rows per page, the
                    // first row shows (3-1)*30+1 = 61.
                    AddCell(builder, 67, (pageIndex - 1) * pageSize + rowNo++);
                    // Cell sequence numbers step by four because AddCell uses sequence, sequence+1
                    // and sequence+2, which keeps every slot distinct.
                    AddCell(builder, 71, item.operateTime);
                    AddCell(builder, 75, item.storeName);
                    AddCell(builder, 79, item.memberName);
                    AddCell(builder, 83, item.mobile);
                    AddCell(builder, 87, item.plusDetailNo);
                    AddCell(builder, 91, item.plusDetailName);
                    AddCell(builder, 95, item.saleAmount);
                    AddCell(builder, 99, item.paidAmount);
                    AddCell(builder, 103, item.validiteDays);
                    AddCell(builder, 107, item.programmeName);
                    AddCell(builder, 111, item.programmeNo);
                    AddCell(builder, 115, item.startDate);
                    AddCell(builder, 119, item.endDate);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (isLoading)
            {
                builder.OpenElement(122, "div");
                builder.AddAttribute(123, "class", "m-table-loader");
                builder.AddAttribute(124, Scope);
                builder.OpenComponent<Spinner>(125);
                builder.CloseComponent();
                builder.AddMarkupContent(127, $"<span {Scope}>数据加载中...</span>");
                builder.CloseElement();
            }
            // This closes the table container; the pager below still sits inside the wrapper div
            // opened with sequence 51.
            builder.CloseElement();

            // 分页
            builder.OpenComponent<Pagination>(129);
            builder.AddAttribute(130, "PageCount", pageCount);
            builder.AddAttribute(131, "PageIndex", pageIndex);
            // A page link calls QueryData with the clicked page and keeps the current search
            // fields.
            builder.AddAttribute(132, "OnPageLinkClick", new Func<int, Task>(QueryData));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildSearchBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Row>(9);
            builder.AddAttribute(10, "ColSpan", (int?)2);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildDateRange);
            builder.CloseComponent();

            builder.OpenComponent<Checkbox<bool>>(24);
            builder.AddAttribute(25, "class", "m-form-checkbox");
            builder.AddAttribute(26, "DisplayText", "只显示本店购买的plus会员");
            builder.AddAttribute(27, "ShowAfterLabel", true);
            builder.AddAttribute(28, "Value", currentStoreBuy);
            // The binding only updates the field, and the new value takes effect at the next
            // search or page change.
            builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => currentStoreBuy = value));
            builder.AddAttribute(30, "ValueExpression", (Expression<Func<bool>>)(() => currentStoreBuy));
            builder.CloseComponent();

            builder.OpenComponent<BootstrapInput<string>>(32);
            builder.AddAttribute(33, "PlaceHolder", "手机号、姓名");
            builder.AddAttribute(34, "Value", memberInfo);
            builder.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => memberInfo = value));
            builder.AddAttribute(36, "ValueExpression", (Expression<Func<string>>)(() => memberInfo));
            builder.CloseComponent();

            builder.OpenComponent<BootstrapInput<string>>(38);
            builder.AddAttribute(39, "PlaceHolder", "购买天数");
            builder.AddAttribute(40, "Value", days);
            builder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => days = value));
            builder.AddAttribute(42, "ValueExpression", (Expression<Func<string>>)(() => days));
            builder.CloseComponent();

            builder.OpenComponent<Button>(44);
            builder.AddAttribute(45, "Color", Color.Primary);
            builder.AddAttribute(46, "IsAsync", true);
            // Search goes through DoQuery, so a new filter always starts at page 1.
            builder.AddAttribute(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DoQuery)));
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(49, "搜索")));
            builder.CloseComponent();
        }

        private void BuildDateRange(RenderTreeBuilder builder)
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "f-r-c-c");
            builder.AddAttribute(14, Scope);
            builder.OpenComponent<DatePickerComp>(15);
            builder.AddAttribute(16, "Value", beginTime);
            builder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
            builder.CloseComponent();
            // Raw markup does not get the scope attribute automatically, so Scope is written into
            // the string by hand.
            builder.AddMarkupContent(19, $"<div style=\"margin: 0 0.625rem;\" {Scope}>至</div>");
            builder.OpenComponent<DatePickerComp>(20);
            builder.AddAttribute(21, "Value", endTime);
            builder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the header as one raw HTML string from ColumnTitles, which are constants.
        /// </summary>
        private static string BuildHeaderMarkup()
        {
            var markup = new StringBuilder();
            markup.Append($"<thead {Scope}><tr {Scope}>");
            foreach (var title in ColumnTitles)
            {
                markup.Append($"<th {Scope}>{title}</th>");
            }
            markup.Append("</tr></thead>");
            return markup.ToString();
        }

        private static void AddCell(RenderTreeBuilder builder, int sequence, object value)
        {
            builder.OpenElement(sequence, "td");
            builder.AddAttribute(sequence + 1, Scope);
            // The value is rendered as its text form, so dates and amounts appear in their default
            // format.
            builder.AddContent(sequence + 2, value);
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Loads the first page for today's range as soon as the component initializes.
            await DoQuery();
        }
        private Task DoQuery() => QueryData(1);
        private Task QueryData(int page)
        {
            // pageIndex is set before the request, so both the API call and the row numbering use
            // the requested page.
            pageIndex = page;
            isLoading = true;
            // Rerenders now so the spinner appears while the request runs.
            StateHasChanged();
            return Invoke(async () =>
            {
                // Only dates are sent, so any picked time of day is dropped, and the default begin
                // and end both format to today.
                var beginTimeStr = beginTime.ToString("yyyy-MM-dd");
                var endTimeStr = endTime.ToString("yyyy-MM-dd");
                var storeId = currentStoreBuy ? BusinessConsts.StoreId : "";
                var listData = await new MemberApi().PayFlowRechargePlus(storeId, memberInfo, days,
                    beginTimeStr, endTimeStr, pageIndex, pageSize);
                this.listData = listData.ListData;
                // The page count rounds up: 61 rows at 30 per page gives ceiling(2.03) = 3, and a
                // total of 0 gives 0. The 1m factor makes the division decimal instead of integer.
                pageCount = (int)Math.Ceiling(listData.totalCount * 1m / pageSize);
            },null,async () => {
                isLoading = false;
                StateHasChanged();
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
    }
}
