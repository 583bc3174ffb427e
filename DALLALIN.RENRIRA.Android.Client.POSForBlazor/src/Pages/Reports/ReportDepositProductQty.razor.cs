/*
 * Renders a report page by hand through RenderTreeBuilder: a filter bar (date range, store,
 * category tree, brand, barcode, name and self-code inputs plus a search button) above a paged
 * table of remaining deposit quantities per product. OnInitializedAsync fills the store, brand and
 * category option lists from cached business data and then runs the first query with the default
 * filters. Each query sets the loading flag and page, re-renders, and calls the deposit API with
 * the current filter fields. It then stores the rows and page count, and in a finally action
 * clears the flag, re-renders and calls the JavaScript function "initTable". Filter fields change
 * only through the inputs' ValueChanged callbacks, so edits take effect on the next search or page
 * click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using BootstrapBlazor.Components;  // 引入UI组件的命名空间
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    /// <summary>
    /// Derives from BaseComponent, which supplies the JSRuntime and the Invoke helper used by
    /// QueryData.
    /// </summary>
    public class ReportDepositProductQty : BaseComponent
    {
        /// <summary>
        /// Used only in OnInitializedAsync, to build the category tree nodes.
        /// </summary>
        [Inject]
        private BusinessDataService BusinessDataService { get; set; }
        
        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime beginTime;

        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime endTime;
        
        /// <summary>
        /// 商品类别
        /// </summary>
        private List<TreeViewItem<TreeData>> productCategory;
        
        /// <summary>
        /// 商品品牌
        /// </summary>
        private List<SelectedItem> productBrands;
        
        /// <summary>
        /// 已选商品类别
        /// </summary>
        private TreeData category;
        
        /// <summary>
        /// 门店列表
        /// </summary>
        private List<SelectedItem> stores;
        
        /// <summary>
        /// 选中门店编号
        /// </summary>
        private string storeId;
        
        /// <summary>
        /// 商品名称
        /// </summary>
        private string productName;
        
        /// <summary>
        /// 商品条码
        /// </summary>
        private string barCode;
        
        /// <summary>
        /// 商品编码
        /// </summary>
        private string subNo;
        
        /// <summary>
        /// 品牌编号
        /// </summary>
        private string brandId;
        
        /// <summary>
        /// 列表数据
        /// </summary>
        private List<DepositProductInfo> listData;
        
        /// <summary>
        /// 总页数
        /// </summary>
        private int pageCount;
        
        /// <summary>
        /// 当前页码
        /// </summary>
        private int pageIndex;
        
        /// <summary>
        /// 每页记录数
        /// </summary>
        private int pageSize;
        
        /// <summary>
        /// 是否正在加载
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Sets the defaults that the first query in OnInitializedAsync runs with: today's full
        /// day, page 1, 30 rows per page.
        /// </summary>
        public ReportDepositProductQty()
        {
            beginTime = DateTime.Now.Date;
            // Midnight of tomorrow minus one second gives 23:59:59 today, so the range covers the
            // whole current day.
            endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            productCategory = new List<TreeViewItem<TreeData>>();
            productBrands = new List<SelectedItem>();
            listData = new List<DepositProductInfo>();
            
            // Starting at 1 lets the Pagination component show a single page before any response
            // arrives.
            pageCount = 1;
            pageIndex = 1;
            // pageSize is sent to the API and is also the divisor for the page count and the base
            // for row numbers, so all three stay consistent.
            pageSize = 30;
        }

        /// <summary>
        /// The sequence numbers are fixed literals so the renderer can match frames between
        /// renders; when editing, keep each one unique and unchanged rather than computing them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");

            // 查询条件
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "search-wrap");
            builder.OpenComponent<Row>(4);
            // Lays the filter controls out four to a row.
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<Row>(7);
                // The date pair spans two of the four slots.
                rowBuilder.AddAttribute(8, "ColSpan", (int?)2);
                rowBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(timeBuilder =>
                {
                    timeBuilder.OpenElement(10, "div");
                    timeBuilder.AddAttribute(11, "class", "f-r-c-c");

                    timeBuilder.OpenComponent<DateTimePickerComp>(12);
                    timeBuilder.AddAttribute(13, "Value", beginTime);
                    // The callback only stores the value; nothing is queried until the search
                    // button or a page link is clicked.
                    timeBuilder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
                    timeBuilder.CloseComponent();

                    timeBuilder.AddMarkupContent(15, "<div style=\"margin: 0 0.625rem;\">至</div>");

                    timeBuilder.OpenComponent<DateTimePickerComp>(16);
                    timeBuilder.AddAttribute(17, "Value", endTime);
                    timeBuilder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
                    timeBuilder.CloseComponent();

                    timeBuilder.CloseElement();
                }));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<Select<string>>(19);
                // stores is assigned in OnInitializedAsync before its first await, so the list
                // exists when this builds.
                rowBuilder.AddAttribute(20, "Items", (IEnumerable<SelectedItem>)stores);
                rowBuilder.AddAttribute(21, "Value", storeId);
                rowBuilder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => storeId = value));
                rowBuilder.AddAttribute(23, "ValueExpression", (Expression<Func<string>>)(() => storeId));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<SelectTree<TreeData>>(24);
                rowBuilder.AddAttribute(25, "Items", productCategory);
                // A null category means no category filter; QueryData then sends an empty key.
                rowBuilder.AddAttribute(26, "Value", category);
                rowBuilder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<TreeData>(this, value => category = value));
                rowBuilder.AddAttribute(28, "ValueExpression", (Expression<Func<TreeData>>)(() => category));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<Select<string>>(29);
                rowBuilder.AddAttribute(30, "Items", (IEnumerable<SelectedItem>)productBrands);
                // brandId starts null; choosing the "全部品牌" entry sets it to an empty string.
                rowBuilder.AddAttribute(31, "Value", brandId);
                rowBuilder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => brandId = value));
                rowBuilder.AddAttribute(33, "ValueExpression", (Expression<Func<string>>)(() => brandId));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<BootstrapInput<string>>(34);
                rowBuilder.AddAttribute(35, "PlaceHolder", "商品条码");
                rowBuilder.AddAttribute(36, "Value", barCode);
                rowBuilder.AddAttribute(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => barCode = value));
                rowBuilder.AddAttribute(38, "ValueExpression", (Expression<Func<string>>)(() => barCode));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<BootstrapInput<string>>(39);
                rowBuilder.AddAttribute(40, "PlaceHolder", "商品名称");
                rowBuilder.AddAttribute(41, "Value", productName);
                rowBuilder.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => productName = value));
                rowBuilder.AddAttribute(43, "ValueExpression", (Expression<Func<string>>)(() => productName));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<BootstrapInput<string>>(44);
                rowBuilder.AddAttribute(45, "PlaceHolder", "商品自编码");
                rowBuilder.AddAttribute(46, "Value", subNo);
                rowBuilder.AddAttribute(47, "ValueChanged", EventCallback.Factory.Create<string>(this, value => subNo = value));
                rowBuilder.AddAttribute(48, "ValueExpression", (Expression<Func<string>>)(() => subNo));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<Button>(49);
                rowBuilder.AddAttribute(50, "Color", Color.Primary);
                // With IsAsync the button awaits the Task returned by DoQuery.
                rowBuilder.AddAttribute(51, "IsAsync", true);
                // Search always goes through DoQuery, so it restarts at page 1.
                rowBuilder.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
                rowBuilder.AddAttribute(53, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddMarkupContent(54, "搜索");
                }));
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // 列表
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "m-table-wrapper");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "m-table-container");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "m-table-inner");
            builder.OpenElement(61, "table");
            builder.AddMarkupContent(62,
                "<thead><tr>" +
                "<th>行号</th>" +
                "<th>门店编号</th>" +
                "<th>门店名称</th>" +
                "<th>商品条码</th>" +
                "<th>商品名称</th>" +
                "<th>自编码</th>" +
                "<th>规格</th>" +
                "<th>剩余寄存数量</th>" +
                "<th>商品类别</th>" +
                "<th>商品品牌</th>" +
                "</tr></thead>");
            builder.OpenElement(63, "tbody");
            // While loading the body stays empty and the loader below is shown instead, so rows
            // from the previous page are not shown beside the spinner.
            if (!isLoading && !listData.IsNullOrEmpty())
            {
                var rowNo = 1;
                foreach (var item in listData)
                {
                    builder.OpenElement(64, "tr");
                    // Keying rows by item Id lets the renderer match rows by identity when a new
                    // page replaces the list.
                    builder.SetKey(item.Id);

                    builder.OpenElement(65, "td");
                    // Numbers continue across pages: on page 3 with 30 per page the first row
                    // shows (3 - 1) * 30 + 1 = 61.
                    builder.AddContent(66, (pageIndex - 1) * pageSize + rowNo++);
                    builder.CloseElement();

                    builder.OpenElement(67, "td");
                    builder.AddContent(68, item.StoreNo);
                    builder.CloseElement();

                    builder.OpenElement(69, "td");
                    builder.AddContent(70, item.StoreName);
                    builder.CloseElement();

                    builder.OpenElement(71, "td");
                    builder.AddContent(72, item.ProductNo);
                    builder.CloseElement();

                    builder.OpenElement(73, "td");
                    builder.AddContent(74, item.ProductName);
                    builder.CloseElement();

                    builder.OpenElement(75, "td");
                    builder.AddContent(76, item.SubNo);
                    builder.CloseElement();

                    builder.OpenElement(77, "td");
                    builder.AddContent(78, item.SpecName);
                    builder.CloseElement();

                    builder.OpenElement(79, "td");
                    builder.AddContent(80, item.Cquantity);
                    builder.CloseElement();

                    builder.OpenElement(81, "td");
                    builder.AddContent(82, item.CategoryName);
                    builder.CloseElement();

                    builder.OpenElement(83, "td");
                    builder.AddContent(84, item.BrandName);
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The loader sits inside the table wrapper and is removed when the finally action
            // clears isLoading.
            if (isLoading)
            {
                builder.OpenElement(85, "div");
                builder.AddAttribute(86, "class", "m-table-loader");
                builder.OpenComponent<Spinner>(87);
                builder.CloseComponent();
                builder.AddMarkupContent(88, "<span>数据加载中...</span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<Pagination>(89);
            builder.AddAttribute(90, "PageCount", pageCount);
            builder.AddAttribute(91, "PageIndex", pageIndex);
            // The clicked page number goes straight to QueryData, keeping the current filter
            // values.
            builder.AddAttribute(92, "OnPageLinkClick", new Func<int, Task>(QueryData));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// All option lists are built synchronously before the first await, then the initial query
        /// runs.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //1.1. 查询类别
            productCategory = BusinessDataService.BuilderCategoryNodes("");
            //1.2. 查询品牌
            productBrands = BusinessDataCache.Cache.Brands.DeepCloneByEmit().Select(t => new SelectedItem()
            {
                Text = t.Name,
                Value = t.Id
            }).ToList();
            // The "全部品牌" entry is put first with an empty Value.
            productBrands.Insert(0, new SelectedItem()
            {
                Value = string.Empty,
                Text = "全部品牌"
            });
            
            //1.3. 查询门店
            stores = (BusinessConsts.StoreNo == "0000"
                    ? BusinessDataCache.Cache.Stores.FindAll(t => t.Id == BusinessConsts.StoreId)
                    : BusinessDataCache.Cache.Stores)
                .Select(t => new SelectedItem()
                {
                    Text = t.Name,
                    Value = t.Id
                }).ToList();
            // The list above holds only the cached store whose Id equals BusinessConsts.StoreId
            // when BusinessConsts.StoreNo is "0000", otherwise every cached store; in both cases a
            // "全部门店" entry with Value "0" is put first.
            stores.Insert(0, new SelectedItem()
            {
                Text = "全部门店",
                Value = "0"
            });

           // The base initialization is awaited before the first query is started.
           await base.OnInitializedAsync();
           await DoQuery();
        }
        
        /// <summary>
        /// Resetting to page 1 keeps a new search from asking for a page beyond the new result
        /// count.
        /// </summary>
        private Task DoQuery() => QueryData(1);

        private Task QueryData(int page)
        {
            // pageIndex is set before the call because it is sent as the requested page and used
            // for row numbering.
            isLoading = true;
            pageIndex = page;
            
            // Re-rendering here replaces the table body with the loader while the request is
            // pending.
            StateHasChanged();

            // The request runs inside the inherited Invoke helper with no catch function and a
            // finally action that ends the loading state.
            return Invoke(async () =>
            {

                // A missing category is sent as an empty string; the begin time goes through
                // ToDateString and the end time through ToDateTimeString.
                var response = await new DepositOrderApi().DepositProductQty(
                    storeId, category?.Key??"", brandId, barCode, productName, subNo,
                    beginTime.ToDateString(), endTime.ToDateTimeString(),
                    pageIndex, pageSize
                );

                // The response replaces the whole list, so only the requested page is held.
                listData = response.ListData;
                // Multiplying by decimal.One forces decimal division before rounding up: 61 rows
                // at 30 per page gives 2.03, so 3 pages; 60 rows gives exactly 2; 0 rows gives 0.
                pageCount = (int)Math.Ceiling(response.totalCount * decimal.One / pageSize);
            }, catchFunc: null, finallyAction: async () =>
            {
                // Clearing the flag lets the rows render again and removes the loader.
                isLoading = false;
                
                // The re-render is requested before the table script runs, since the script is
                // called right after.
                StateHasChanged();
                
                // Calls the page's JavaScript function "initTable" after every query, including
                // the first one from OnInitializedAsync.
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
    }
}
