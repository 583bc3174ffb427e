/*
 * A Blazor component that renders a product sales summary report by building its render tree by
 * hand: a row of filters, a table with header, rows and a totals row, a loading overlay and a
 * pager. On start it fills the brand and supplier drop-downs from the business cache, each with an
 * "all" entry first, builds the category tree, picks its first node and runs the first query. The
 * search button and the page links both go through QueryData, which reads the filter fields,
 * stores the rows, totals and page count, and then refreshes the view. Inputs write straight into
 * the component's fields through their ValueChanged callbacks, so a query sees whatever the inputs
 * last set.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports;

/// <summary>
/// 商品销售汇总表
/// </summary>
public class ReportSaleSummaryProduct : BaseComponent
{
    /// <summary>
    /// 样式作用域
    /// </summary>
    private const string CssScope = "b-t0lwr5ptug";

    /// <summary>
    /// 表头
    /// </summary>
    private static readonly string[] columnTitles =
    {
        "行号", "条码", "自编码", "商品名称", "销售数量", "退货数量", "赠送数量",
        "小计数量", "原价金额", "售价金额", "优惠金额", "退货金额", "小计金额", "赠送成本金额"
    };

    /// <summary>
    /// 开始时间
    /// </summary>
    protected DateTime beginTime = DateTime.Now.Date;

    /// <summary>
    /// 结束时间
    /// </summary>
    protected DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

    /// <summary>
    /// 商品类别
    /// </summary>
    protected List<TreeViewItem<TreeData>> productCategory = new List<TreeViewItem<TreeData>>();

    /// <summary>
    /// 商品品牌
    /// </summary>
    protected List<SelectedItem> productBrands = new List<SelectedItem>();

    /// <summary>
    /// 供应商
    /// </summary>
    protected List<SelectedItem> supplier = new List<SelectedItem>();

    /// <summary>
    /// 商品类别
    /// </summary>
    protected TreeData? category;

    /// <summary>
    /// 商品条码
    /// </summary>
    protected string? barCode;

    /// <summary>
    /// 自编码
    /// </summary>
    protected string? subNo;

    /// <summary>
    /// 商品名称
    /// </summary>
    protected string? productName;

    /// <summary>
    /// 商品品牌
    /// </summary>
    protected string? brandId;

    /// <summary>
    /// 供应商
    /// </summary>
    protected string? supplierId;

    /// <summary>
    /// 数据列表
    /// </summary>
    protected List<ReportSaleSummaryProductData>? listData = new List<ReportSaleSummaryProductData>();

    /// <summary>
    /// 统计后的数据
    /// </summary>
    protected ReportSaleSummaryProductData? summaryData;

    /// <summary>
    /// 页数
    /// </summary>
    protected int pageCount = 1;

    /// <summary>
    /// 页索引
    /// </summary>
    protected int pageIndex = 1;

    /// <summary>
    /// 页大小
    /// </summary>
    protected int pageSize = 30;

    /// <summary>
    /// 商品数据服务
    /// </summary>
    [Inject]
    BusinessDataService BusinessDataService { get; set; } = null;

    /// <summary>
    /// 是否正在加载数据
    /// </summary>
    protected bool isLoading = false;

    /// <summary>
    /// 渲染界面
    /// </summary>
    /// <param name="builder"></param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers here are fixed literals that Blazor uses to diff renders, so a new
        // element needs its own unused number rather than a renumbering of the others; each
        // element also gets CssScope as a valueless attribute so the scoped styles match it.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-tabs-content");
        builder.AddAttribute(2, CssScope);

        // 查询条件
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "search-wrap");
        builder.AddAttribute(5, CssScope);
        builder.OpenComponent<Row>(6);
        builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.Four);
        // The filter fields are rendered as the Row's child content, laid out four items per row.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildSearchFields);
        builder.CloseComponent();
        builder.CloseElement();

        // 数据表格
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "m-table-wrapper");
        builder.AddAttribute(11, CssScope);
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "m-table-container");
        builder.AddAttribute(14, CssScope);
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "m-table-inner");
        builder.AddAttribute(17, CssScope);
        builder.OpenElement(18, "table");
        builder.AddAttribute(19, CssScope);
        // Head, body and foot are written in that order inside the same table element, and each
        // helper opens and closes its own section.
        BuildTableHead(builder);
        BuildTableBody(builder);
        BuildTableFoot(builder);
        builder.CloseElement();
        // This closes the table and m-table-inner but leaves m-table-container open, so the loader
        // overlay below is placed inside the container.
        builder.CloseElement();

        // The overlay appears only while a query runs; the body helper also renders no rows in
        // that state.
        if (isLoading)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "m-table-loader");
            builder.AddAttribute(22, CssScope);
            builder.OpenComponent<Spinner>(23);
            builder.CloseComponent();
            builder.OpenElement(24, "span");
            builder.AddAttribute(25, CssScope);
            builder.AddContent(26, "数据加载中...");
            builder.CloseElement();
            builder.CloseElement();
        }

        // Closes m-table-container.
        builder.CloseElement();

        // 分页
        builder.OpenComponent<Pagination>(27);
        builder.AddAttribute(28, "PageCount", pageCount);
        builder.AddAttribute(29, "PageIndex", pageIndex);
        // A page link calls QueryData with the clicked page number, which becomes pageIndex.
        builder.AddAttribute(30, "OnPageLinkClick", new Func<int, Task>(QueryData));
        builder.CloseComponent();
        // Closes m-table-wrapper, so the pager sits inside the wrapper, below the table container.
        builder.CloseElement();

        // Closes the root m-tabs-content div opened first.
        builder.CloseElement();
    }

    /// <summary>
    /// 渲染查询条件
    /// </summary>
    /// <param name="builder"></param>
    private void BuildSearchFields(RenderTreeBuilder builder)
    {
        // 时间范围
        builder.OpenComponent<Row>(0);
        // The time range takes two of the four slots per row.
        builder.AddAttribute(1, "ColSpan", (int?)2);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildTimeRange);
        builder.CloseComponent();

        // 商品类别
        builder.OpenComponent<SelectTree<TreeData>>(3);
        builder.AddAttribute(4, "Items", productCategory);
        // Category children are loaded only when a node is expanded, through the data service's
        // handler.
        builder.AddAttribute(5, "OnExpandNodeAsync", new Func<TreeViewItem<TreeData>, Task<IEnumerable<TreeViewItem<TreeData>>>>(BusinessDataService.OnCategoryExpandNodeAsync));
        builder.AddAttribute(6, "Value", category);
        // Picking a category only stores it; nothing is queried until the search button is
        // pressed.
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<TreeData>(this, value => category = value));
        builder.AddAttribute(8, "ValueExpression", (Expression<Func<TreeData?>>)(() => category));
        builder.CloseComponent();

        // 商品品牌
        builder.OpenComponent<Select<string>>(9);
        builder.AddAttribute(10, "Items", productBrands);
        builder.AddAttribute(11, "Value", brandId);
        builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => brandId = value));
        builder.AddAttribute(13, "ValueExpression", (Expression<Func<string?>>)(() => brandId));
        builder.CloseComponent();

        // 供应商
        builder.OpenComponent<Select<string>>(14);
        builder.AddAttribute(15, "Items", supplier);
        builder.AddAttribute(16, "Value", supplierId);
        builder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => supplierId = value));
        builder.AddAttribute(18, "ValueExpression", (Expression<Func<string?>>)(() => supplierId));
        builder.CloseComponent();

        // 商品条码
        builder.OpenComponent<BootstrapInput<string>>(19);
        builder.AddAttribute(20, "PlaceHolder", "商品条码");
        builder.AddAttribute(21, "Value", barCode);
        builder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => barCode = value));
        builder.AddAttribute(23, "ValueExpression", (Expression<Func<string?>>)(() => barCode));
        builder.CloseComponent();

        // 自编码
        builder.OpenComponent<BootstrapInput<string>>(24);
        builder.AddAttribute(25, "PlaceHolder", "自编码");
        builder.AddAttribute(26, "Value", subNo);
        builder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => subNo = value));
        builder.AddAttribute(28, "ValueExpression", (Expression<Func<string?>>)(() => subNo));
        builder.CloseComponent();

        // 商品名称
        builder.OpenComponent<BootstrapInput<string>>(29);
        builder.AddAttribute(30, "PlaceHolder", "商品名称");
        builder.AddAttribute(31, "Value", productName);
        builder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => productName = value));
        builder.AddAttribute(33, "ValueExpression", (Expression<Func<string?>>)(() => productName));
        builder.CloseComponent();

        // 搜索按钮
        builder.OpenComponent<Button>(34);
        builder.AddAttribute(35, "Color", Color.Primary);
        builder.AddAttribute(36, "IsAsync", true);
        // The button goes through DoQuery, so a new search always starts again at page 1.
        builder.AddAttribute(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
        builder.AddAttribute(38, "ChildContent", (RenderFragment)(content => content.AddContent(0, "搜索")));
        builder.CloseComponent();
    }

    /// <summary>
    /// 渲染时间范围
    /// </summary>
    /// <param name="builder"></param>
    private void BuildTimeRange(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "f-r-c-c");
        builder.AddAttribute(2, CssScope);

        builder.OpenComponent<DateTimePickerComp>(3);
        builder.AddAttribute(4, "Value", beginTime);
        // Each picker writes its own field; the two dates are passed to the query as they stand.
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
        builder.CloseComponent();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "style", "margin: 0 0.625rem;");
        builder.AddAttribute(8, CssScope);
        builder.AddContent(9, "至");
        builder.CloseElement();

        builder.OpenComponent<DateTimePickerComp>(10);
        builder.AddAttribute(11, "Value", endTime);
        builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// 渲染表头
    /// </summary>
    /// <param name="builder"></param>
    private void BuildTableHead(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "thead");
        builder.AddAttribute(1, CssScope);
        builder.OpenElement(2, "tr");
        builder.AddAttribute(3, CssScope);
        // One header cell per title; the 14 titles match the 14 cells of each body row and the 1 +
        // 3 + 10 cells of the totals row.
        foreach (var title in columnTitles)
        {
            builder.OpenElement(4, "th");
            builder.AddAttribute(5, CssScope);
            builder.AddContent(6, title);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 渲染数据行
    /// </summary>
    /// <param name="builder"></param>
    private void BuildTableBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "tbody");
        builder.AddAttribute(1, CssScope);
        // Rows are left out while loading, so old rows vanish until the new result arrives.
        if (!isLoading && !listData.IsNullOrEmpty())
        {
            // rowNo restarts at 1 on each render and counts rows within the current page.
            int rowNo = 1;
            foreach (var item in listData!)
            {
                // The first cell turns the in-page row number into an overall number, e.g.
                // pageIndex 3 and pageSize 30 give 61 for the first row.
                var cells = new object?[]
                {
                    (pageIndex - 1) * pageSize + rowNo++,
                    item.barCode,
                    item.subNo,
                    item.productName,
                    item.quantity,
                    item.returnQuantity,
                    item.giftQuantity,
                    item.subQuantity,
                    item.baseTotalAmount,
                    item.totalReceivableAmount,
                    item.totalDiscountAmount,
                    item.returnAmount,
                    item.subAmount,
                    item.costgiftAmount
                };

                builder.OpenElement(2, "tr");
                builder.AddAttribute(3, CssScope);
                foreach (var cell in cells)
                {
                    builder.OpenElement(4, "td");
                    builder.AddAttribute(5, CssScope);
                    builder.AddContent(6, cell);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// 渲染合计行
    /// </summary>
    /// <param name="builder"></param>
    private void BuildTableFoot(RenderTreeBuilder builder)
    {
        // The ten totals line up with the last ten columns; when summaryData is null, as before a
        // query completes, each shows zero.
        var totals = new[]
        {
            summaryData?.quantity ?? decimal.Zero,
            summaryData?.returnQuantity ?? decimal.Zero,
            summaryData?.giftQuantity ?? decimal.Zero,
            summaryData?.subQuantity ?? decimal.Zero,
            summaryData?.baseTotalAmount ?? decimal.Zero,
            summaryData?.totalReceivableAmount ?? decimal.Zero,
            summaryData?.totalDiscountAmount ?? decimal.Zero,
            summaryData?.returnAmount ?? decimal.Zero,
            summaryData?.subAmount ?? decimal.Zero,
            summaryData?.costgiftAmount ?? decimal.Zero
        };

        builder.OpenElement(0, "tfoot");
        builder.AddAttribute(1, CssScope);
        builder.OpenElement(2, "tr");
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "td");
        builder.AddAttribute(5, CssScope);
        builder.AddContent(6, "合计");
        builder.CloseElement();

        // Three blank cells sit under barcode, self code and product name, after the "合计" label
        // cell under the row-number column.
        for (int i = 0; i < 3; i++)
        {
            builder.OpenElement(7, "td");
            builder.AddAttribute(8, CssScope);
            builder.CloseElement();
        }

        foreach (var total in totals)
        {
            builder.OpenElement(9, "td");
            builder.AddAttribute(10, CssScope);
            // Each decimal is boxed to object so the ToStr extension can format it as text.
            builder.AddContent(11, ((object)total).ToStr());
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 组件加载时调用
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        // 查询品牌信息
        this.productBrands = BusinessDataCache.Cache.Brands.DeepCloneByEmit().Select(t => new SelectedItem()
        {
            Text = t.Name,
            Value = t.Id
        }).ToList();
        // The "all brands" entry, with an empty Value, is inserted at index 0 after mapping, so it
        // is listed first.
        this.productBrands.Insert(0, new SelectedItem() { Value = string.Empty, Text = "全部品牌" });

        // 查询供应商信息
        this.supplier = BusinessDataCache.Cache.Suppliers.DeepCloneByEmit().Select(t => new SelectedItem()
        {
            Text = t.Name,
            Value = t.Id
        }).ToList();
        // Suppliers follow the same pattern, with the "all suppliers" entry put first.
        this.supplier.Insert(0, new SelectedItem() { Value = string.Empty, Text = "全部供应商" });

        // 查询商品类别
        this.productCategory = BusinessDataService.BuilderCategoryNodes("");
        // This expects BuilderCategoryNodes("") to return at least one node; the first node's
        // value becomes the default category sent with the first query.
        this.category = this.productCategory.FirstOrDefault()!.Value;

        // The base class finishes its initialization before the first query runs.
        await base.OnInitializedAsync();

        // 执行查询
        await this.DoQuery();
    }

    /// <summary>
    /// 查询按钮点击事件
    /// </summary>
    /// <returns></returns>
    protected Task DoQuery()
    {
        // Every search goes to page 1, so a narrower filter can't leave pageIndex past the new
        // page count.
        return this.QueryData(1);
    }

    /// <summary>
    /// 查询数据
    /// </summary>
    /// <param name="page"></param>
    /// <returns></returns>
    protected Task QueryData(int page)
    {
        // A page of zero or less keeps the current pageIndex, so QueryData(0) reruns the page
        // already shown.
        if (page > 0)
        {
            pageIndex = page;
        }

        // The flag is set and a render requested before the query is awaited, so the spinner shows
        // and the body is emptied at once.
        isLoading = true;

        // 渲染界面
        StateHasChanged();

        return this.Invoke(async () =>
        {
            // The query gets the current page, size and filters; with no category picked the key
            // becomes "", and the result tuple holds the rows, the total row count and the totals
            // row.
            var pageResult = await ReportBusiness.Instance.QueryReportSaleSummaryProduct(pageIndex, pageSize, new ReportSaleSummaryProductParam()
            {
                begin = this.beginTime,
                end = this.endTime,
                brandId = this.brandId,
                categoryId = this.category?.Key ?? "",
                productName = productName,
                productNo = barCode,
                subNo = subNo,
                supplierId = supplierId,
            });

            summaryData = pageResult.Item3;
            listData = pageResult.Item1;
            // The page count rounds the total up, e.g. 61 rows at 30 per page gives 61/30 ≈ 2.03,
            // rounded up to 3; zero rows gives a page count of 0.
            pageCount = (int)Math.Ceiling((decimal)pageResult.Item2 * 1M / pageSize);
        }, null, async () =>
        {
            // The second delegate handed to Invoke clears the flag, asks for a render so the rows
            // and pager update, and then calls into script.
            isLoading = false;

            // 渲染界面
            StateHasChanged();

            // The page script's initTable function is called after the render request, once per
            // query.
            await this.JSRuntime.InvokeVoidAsync("initTable");
        });
    }
}
