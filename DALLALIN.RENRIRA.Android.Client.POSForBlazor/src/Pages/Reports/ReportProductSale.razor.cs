/*
 * Renders a paged report of product sale lines: a filter bar, a 24-column table with a totals
 * footer, and a pager, all emitted through RenderTreeBuilder calls instead of Razor markup. On
 * first load the filter lists for brands, suppliers, categories, cashiers and salespeople are
 * filled from BusinessDataCache and BusinessDataService, and the first page is queried at once.
 * Each filter is a field updated through a ValueChanged callback, and nothing is sent until the
 * search button or a pager link reaches QueryData. QueryData copies the filters into a
 * QueryProductSaleParam, asks ReportBusiness for one page, and stores the rows, totals and page
 * count that the table builders read on the next render. The isLoading flag is set before the
 * query and cleared afterwards, and while it is set the body is empty and a spinner is shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    [Route("/report-productsale")]
    public class ReportProductSale : BasePage
    {
        /// <summary>
        /// Header texts, 24 in all. The first heads the row-number column, which has no data key,
        /// so title i+1 sits above ColumnKeys[i]. Reordering one array without the other puts every
        /// cell under the wrong header, and BuildTableFoot assumes this same 24-column layout.
        /// </summary>
        private static readonly string[] ColumnTitles =
        {
            "行号", "销售单号", "销售时间", "销售方式", "条码", "自编码", "商品名称", "单位", "规格", "原价", "售价", "销售数量",
            "原价金额", "售价金额", "优惠金额", "优惠方式", "优惠率", "促销方案编号", "会员编号", "会员名称", "手机号", "门店区域",
            "门店编号", "门店名称"
        };

        /// <summary>
        /// DataTable column names read for each row, in display order after the row number: 23 keys
        /// against 24 titles.
        /// </summary>
        private static readonly string[] ColumnKeys =
        {
            "tradeNo", "finishDate", "saleType", "barCode", "subNo", "productName", "productUnitName", "specName",
            "price", "discountPrice", "quantity", "totalAmount", "totalReceivableAmount", "discountMoney",
            "promotionInfo", "proDiscountRate", "promotionNo", "memberNo", "memberName", "memberMobileNo", "areaName",
            "storeNo", "storeName"
        };

        /// <summary>
        /// The default range is today. It starts at midnight and ends at the next midnight minus
        /// one second, which is 23:59:59 today, so the whole day is included.
        /// </summary>
        private DateTime beginTime = DateTime.Now.Date;
        private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        private List<TreeViewItem<TreeData>> productCategory = new List<TreeViewItem<TreeData>>();
        private IList<SelectedItem>? cashiers;
        private IList<SelectedItem>? saleMans;
        private List<SelectedItem> productBrands = new List<SelectedItem>();
        private List<SelectedItem> supplier = new List<SelectedItem>();
        private TreeData? category;
        private string? barCode;
        private string? subNo;
        private string? productName;
        private string? tradeNo;
        private string? memberInfo;
        private string? brandId;
        private string? supplierId;
        private string? cashier;
        private string? saleMan;
        private PromotionType promotionType = PromotionType.None;
        private string? saleType;
        /// <summary>
        /// A 1-based page shown by the pager and sent to the query. It also offsets the row numbers
        /// on later pages.
        /// </summary>
        private int pageIndex = 1;
        private int pageSize = 30;
        /// <summary>
        /// The total page count reported by the last query. It stays zero until the first query
        /// finishes.
        /// </summary>
        private int pageCount;
        private DataTable? dataTable;
        private ReportBusiness.SaleProductSaleSummaryData? summary;
        /// <summary>
        /// Set at the start of QueryData and cleared in its completion delegate. While it is true
        /// the table body renders with no rows and the spinner overlay is drawn.
        /// </summary>
        private bool isLoading;

        [Inject]
        private BusinessDataService BusinessDataService { get; set; } = default!;

        private DataTableDynamicContext? PageDynamicContext { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The Layout component takes two render fragments. The header is a back-navigation bar
            // pointing to the report index, and the main part holds the filters, the table and the
            // pager.
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)BuildHeader);
            builder.AddAttribute(2, "Main", (RenderFragment)BuildMain);
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GoBackNav>(0);
            builder.AddAttribute(1, "Url", "report-index");
            builder.AddAttribute(2, "Title", "商品销售流水");
            builder.CloseComponent();
        }

        private void BuildMain(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-main");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "search-wrap");
            builder.OpenComponent<Row>(4);
            // The search area places four fields per row, and BuildSearchFields supplies them.
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildSearchFields);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-table-wrapper");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-table-container");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "m-table-inner");
            builder.OpenElement(13, "table");
            // Head, body and foot are separate fragments, so each one numbers its own frames from
            // zero.
            builder.AddContent(14, (RenderFragment)BuildTableHead);
            builder.AddContent(15, (RenderFragment)BuildTableBody);
            builder.AddContent(16, (RenderFragment)BuildTableFoot);
            builder.CloseElement();
            builder.CloseElement();
            // The loader sits inside the container next to the table, so it covers the table area
            // only while a query runs.
            if (isLoading)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "m-table-loader");
                builder.OpenComponent<Spinner>(19);
                builder.CloseComponent();
                builder.AddMarkupContent(20, "<span>数据加载中...</span>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenComponent<Pagination>(21);
            builder.AddAttribute(22, "PageCount", pageCount);
            builder.AddAttribute(23, "PageIndex", pageIndex);
            // A pager click calls QueryData with the chosen page. It reuses whatever the filter
            // fields hold at that moment, including edits not yet searched.
            builder.AddAttribute(24, "OnPageLinkClick", new Func<int, Task>(QueryData));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildSearchFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Row>(0);
            // The date-range sub-row gets ColSpan 2 so the two pickers share one wider slot in the
            // four-per-row grid.
            builder.AddAttribute(1, "ColSpan", (int?)2);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildDateRange);
            builder.CloseComponent();

            builder.OpenComponent<SelectTree<TreeData>>(3);
            builder.AddAttribute(4, "Items", productCategory);
            // Child categories are loaded on demand through the service when a node is expanded.
            // Items starts with only the nodes built in OnInitializedAsync.
            builder.AddAttribute(5, "OnExpandNodeAsync", (Func<TreeViewItem<TreeData>, Task<IEnumerable<TreeViewItem<TreeData>>>>)BusinessDataService.OnCategoryExpandNodeAsync);
            builder.AddAttribute(6, "Value", category);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<TreeData>(this, value => { category = value; }));
            builder.AddAttribute(8, "ValueExpression", (Expression<Func<TreeData?>>)(() => category));
            builder.CloseComponent();

            // Each helper call uses five sequence numbers, from sequence to sequence+4. The
            // starting numbers are spaced by ten so every frame in this builder keeps a distinct,
            // stable number between renders.
            AddStringSelect(builder, 10, productBrands, brandId, value => { brandId = value; }, () => brandId);
            AddStringSelect(builder, 20, supplier, supplierId, value => { supplierId = value; }, () => supplierId);
            AddStringSelect(builder, 30, cashiers, cashier, value => { cashier = value; }, () => cashier);
            AddStringSelect(builder, 40, saleMans, saleMan, value => { saleMan = value; }, () => saleMan);

            builder.OpenComponent<Select<PromotionType>>(50);
            // The options come from the enum's names, and the None entry gets placeholder text.
            // Each option's value is the name string, bound to a Select over PromotionType.
            builder.AddAttribute(51, "Items", typeof(PromotionType).ShowNames().Select(t => new SelectedItem
            {
                Text = t == "None" ? "请选择优惠方式" : ObjectExtend.ToStr(t),
                Value = ObjectExtend.ToStr(t)
            }));
            builder.AddAttribute(52, "Value", promotionType);
            builder.AddAttribute(53, "ValueChanged", EventCallback.Factory.Create<PromotionType>(this, value => { promotionType = value; }));
            builder.AddAttribute(54, "ValueExpression", (Expression<Func<PromotionType>>)(() => promotionType));
            builder.CloseComponent();

            // Text and value are the same string, so the chosen label itself is copied into
            // saleType. Until an option is picked, saleType stays null.
            AddStringSelect(builder, 60,
                new List<string> { "全部", "销售", "赠送", "退货" }.Select(t => new SelectedItem { Text = t, Value = t }),
                saleType, value => { saleType = value; }, () => saleType);

            AddInput(builder, 70, "商品条码", barCode, value => { barCode = value; }, () => barCode);
            AddInput(builder, 80, "自编码", subNo, value => { subNo = value; }, () => subNo);
            AddInput(builder, 90, "商品名称", productName, value => { productName = value; }, () => productName);
            AddInput(builder, 100, "销售单号", tradeNo, value => { tradeNo = value; }, () => tradeNo);
            AddInput(builder, 110, "会员、手机", memberInfo, value => { memberInfo = value; }, () => memberInfo);

            builder.OpenComponent<BootstrapBlazor.Components.Button>(120);
            builder.AddAttribute(121, "style", "width:6.25rem");
            builder.AddAttribute(122, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddAttribute(123, "IsAsync", true);
            // The button runs asynchronously. DoQuery always restarts at page 1, so a new search
            // does not keep a page number left over from the previous result.
            builder.AddAttribute(124, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DoQuery)));
            builder.AddAttribute(125, "ChildContent", (RenderFragment)(content => content.AddContent(0, "搜索")));
            builder.CloseComponent();
        }

        private void BuildDateRange(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "f-r-c-c");
            builder.OpenComponent<DatePickerComp>(2);
            builder.AddAttribute(3, "Value", beginTime);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { beginTime = value; }));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "<div style=\"margin: 0 0.625rem;\">至</div>");
            builder.OpenComponent<DatePickerComp>(6);
            builder.AddAttribute(7, "Value", endTime);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { endTime = value; }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a two-way bound string Select: Value shows the field, the setter writes the choice
        /// back, and ValueExpression names the field. items may be null, as cashiers and saleMans
        /// are until OnInitializedAsync assigns them.
        /// </summary>
        private void AddStringSelect(RenderTreeBuilder builder, int sequence, IEnumerable<SelectedItem>? items, string? value, Action<string> setter, Expression<Func<string?>> valueExpression)
        {
            builder.OpenComponent<Select<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Items", items);
            builder.AddAttribute(sequence + 2, "Value", value);
            builder.AddAttribute(sequence + 3, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddAttribute(sequence + 4, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Applies the same five-frame pattern as AddStringSelect to a free-text input with a
        /// placeholder.
        /// </summary>
        private void AddInput(RenderTreeBuilder builder, int sequence, string placeHolder, string? value, Action<string> setter, Expression<Func<string?>> valueExpression)
        {
            builder.OpenComponent<BootstrapInput<string>>(sequence);
            builder.AddAttribute(sequence + 1, "PlaceHolder", placeHolder);
            builder.AddAttribute(sequence + 2, "Value", value);
            builder.AddAttribute(sequence + 3, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddAttribute(sequence + 4, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        private void BuildTableHead(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "thead");
            builder.OpenElement(1, "tr");
            foreach (var title in ColumnTitles)
            {
                // Fixed sequence numbers inside the loop are the usual pattern, because Blazor
                // matches repeated frames by their order.
                builder.OpenElement(2, "th");
                builder.AddContent(3, title);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildTableBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "tbody");
            if (!isLoading && dataTable != null)
            {
                int rowNumber = 1;
                foreach (DataRow row in dataTable.Rows)
                {
                    builder.OpenElement(1, "tr");
                    builder.OpenElement(2, "td");
                    // Row numbers continue across pages. For example, on page 3 with 30 rows per
                    // page the first row shows (3 - 1) * 30 + 1 = 61.
                    builder.AddContent(3, (pageIndex - 1) * pageSize + rowNumber++);
                    builder.CloseElement();
                    foreach (var column in ColumnKeys)
                    {
                        builder.OpenElement(4, "td");
                        // QueryProductSale carries no promotion number or store area: those cells stay empty
                        builder.AddContent(5, dataTable.Columns.Contains(column) ? row[column] : null);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        private void BuildTableFoot(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "tfoot");
            if (summary != null)
            {
                builder.OpenElement(1, "tr");
                // Eight blank cells and the label cell fill columns 1 to 9. The five totals after
                // them fall under columns 10 to 14: original price, sale price, quantity, original
                // amount and sale amount.
                for (int i = 0; i < 8; i++)
                {
                    builder.OpenElement(2, "td");
                    builder.CloseElement();
                }
                builder.AddMarkupContent(3, "<td>合计</td>");
                builder.OpenElement(4, "td");
                // Each total is rounded to two places with OrderBusiness.ToRound before display.
                builder.AddContent(5, OrderBusiness.ToRound(summary.salePrice, 2));
                builder.CloseElement();
                builder.OpenElement(6, "td");
                builder.AddContent(7, OrderBusiness.ToRound(summary.discountPrice, 2));
                builder.CloseElement();
                builder.OpenElement(8, "td");
                builder.AddContent(9, OrderBusiness.ToRound(summary.quantity, 2));
                builder.CloseElement();
                builder.OpenElement(10, "td");
                builder.AddContent(11, OrderBusiness.ToRound(summary.totalAmount, 2));
                builder.CloseElement();
                builder.OpenElement(12, "td");
                builder.AddContent(13, OrderBusiness.ToRound(summary.totalReceivableAmount, 2));
                builder.CloseElement();
                builder.OpenElement(14, "td");
                // The discount total starts under the discount-amount column, the 15th, and spans
                // ten columns, so the footer also ends at 24.
                builder.AddAttribute(15, "colspan", "10");
                builder.AddContent(16, OrderBusiness.ToRound(summary.totalDiscountAmount, 2));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Brand and supplier options are read from BusinessDataCache with Id as the value. An
            // entry with an empty value is inserted first as the default choice.
            productBrands = BusinessDataCache.Cache.Brands.DeepCloneByEmit().Select(t => new SelectedItem
            {
                Text = t.Name,
                Value = t.Id
            }).ToList();
            productBrands.Insert(0, new SelectedItem { Value = string.Empty, Text = "全部品牌" });
            supplier = BusinessDataCache.Cache.Suppliers.DeepCloneByEmit().Select(t => new SelectedItem
            {
                Text = t.Name,
                Value = t.Id
            }).ToList();
            supplier.Insert(0, new SelectedItem { Value = string.Empty, Text = "全部供应商" });

            // Category nodes are built from an empty key, and the first node's value becomes the
            // initial selection. As a result, the first query already sends that category's Key.
            productCategory = BusinessDataService.BuilderCategoryNodes("");
            category = productCategory.FirstOrDefault()!.Value;
            // Cashier and salesperson options use the worker number as value. A placeholder with
            // an empty value is inserted at index 0.
            cashiers = BusinessDataCache.Cache.GetAllCashier().Select(t => new SelectedItem
            {
                Text = t.Name,
                Value = t.No
            }).ToList();
            cashiers.Insert(0, new SelectedItem { Text = "请选择收银员", Value = "" });
            saleMans = BusinessDataCache.Cache.GetAllSales().Select(t => new SelectedItem
            {
                Text = t.Name,
                Value = t.No
            }).ToList();
            saleMans.Insert(0, new SelectedItem { Text = "请选择导购", Value = "" });
            await base.OnInitializedAsync();

            // The first page is fetched during initialisation with today's range, the first
            // category and every other filter unset.
            await DoQuery();
        }

        private Task DoQuery()
        {
            return QueryData(1);
        }

        private Task QueryData(int page)
        {
            // A page of zero or less keeps the current pageIndex, so such a call re-runs the query
            // for the page already shown.
            if (page > 0)
            {
                pageIndex = page;
            }
            isLoading = true;
            // Rendering here, before the awaited work, lets the spinner appear and the old rows
            // disappear while the query is in flight.
            StateHasChanged();

            // Invoke, from BasePage, receives the query as its first delegate and a completion
            // delegate as its last. The completion delegate is the one that clears isLoading.
            return Invoke(async () =>
            {
                // Each filter is copied as it stands now, so unselected options send their empty
                // or null values. A null category becomes an empty string.
                var param = new QueryProductSaleParam
                {
                    tradeNo = tradeNo,
                    brandId = brandId,
                    memberInfo = memberInfo,
                    productNo = barCode,
                    subNo = subNo,
                    categoryId = category?.Key ?? "",
                    productName = productName,
                    workerNo = cashier,
                    saleNo = saleMan,
                    saleType = saleType,
                    promotionType = promotionType,
                    startTime = beginTime,
                    endTime = endTime,
                    supplierId = supplierId
                };
                // The returned tuple holds the rows, the totals and the page count. All three are
                // stored together so the body, footer and pager render from the same query.
                var result = await ReportBusiness.Instance.QueryProductSale(param, pageIndex, pageSize);
                pageCount = result.Item3;
                dataTable = result.Item1;
                summary = result.Item2;
            }, null, async () =>
            {
                isLoading = false;
                StateHasChanged();
                // After the loading flag is cleared and a render is requested, the JavaScript
                // function initTable is called on the rendered table.
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
    }
}
