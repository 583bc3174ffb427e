/*
 * Shows the store's products in a paged, filterable table with a back-navigation header.
 * BuildRenderTree places the header and BuildMain, and BuildMain nests BuildSearchBar for the
 * filters, the product rows and the pager. Each filter change or search calls LoadStoreProducts,
 * which restarts at page 1, while a pager click calls QueryStoreProducts with the chosen page.
 * QueryStoreProducts reads the filter fields, sets isLoading and re-renders so the spinner
 * appears, then passes the query and a follow-up step to Invoke. The follow-up clears isLoading,
 * re-renders and calls the initTable script. OnInitializedAsync must fill the option lists and
 * price-visibility flags before the first query.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel;
using System.Linq.Expressions;
using System.Threading.Channels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    /// <summary>
    /// 门店商品
    /// </summary>
    [Route("/storeProducts")]
    public class StoreProducts : BasePage
    {      
        /// <summary>
        /// 样式隔离属性
        /// </summary>
        private const string CssScope = "b-amzng6r5wt";

        /// <summary>
        /// Column order here must match the order of the td cells written per product in BuildMain.
        /// Each tag repeats the CssScope value literally, as does the loader text, so changing
        /// CssScope means editing these strings too.
        /// </summary>
        private const string TableHead =
            "<thead b-amzng6r5wt><tr b-amzng6r5wt>" +
            "<th b-amzng6r5wt> 行号 </th>" +
            "<th b-amzng6r5wt> 商品名称 </th>" +
            "<th b-amzng6r5wt> 条码 </th>" +
            "<th b-amzng6r5wt> 自编码 </th>" +
            "<th b-amzng6r5wt> 品类名称 </th>" +
            "<th b-amzng6r5wt> 品牌 </th>" +
            "<th b-amzng6r5wt> 单位 </th>" +
            "<th b-amzng6r5wt> 规格 </th>" +
            "<th b-amzng6r5wt> 售价 </th>" +
            "<th b-amzng6r5wt> 会员价 </th>" +
            "<th b-amzng6r5wt> 最低售价 </th>" +
            "<th b-amzng6r5wt> 外送价 </th>" +
            "<th b-amzng6r5wt> 状态 </th>" +
            "<th b-amzng6r5wt> 类型 </th>" +
            "<th b-amzng6r5wt> 供应商名称 </th>" +
            "</tr></thead>";

        #region 查询参数
        [Inject]
        private NavigationManager navigationManager { get; set; }

        /// <summary>
        /// 业务数据缓存
        /// </summary>
        [Inject]
        private BusinessDataService BusinessDataService { get; set; }

        /// <summary>
        /// Filter option lists are filled once in OnInitializedAsync, while listData is replaced by
        /// every query with the rows of the current page.
        /// </summary>
        private List<SelectedItem> productBrands = new List<SelectedItem>();
        private List<TreeViewItem<TreeData>> productCategory = new List<TreeViewItem<TreeData>>();
        private List<SelectedItem> supplier = new List<SelectedItem>();              
        private List<ProductExt> listData = new List<ProductExt>();
        #endregion

        #region 查询条件
        /// <summary>
        /// Filter values are two-way bound to the search bar controls, and QueryStoreProducts reads
        /// them directly rather than taking them as arguments.
        /// </summary>
        private string keyword;       
        private string selectBrandId;
        private string selectSupplierId;
        private TreeData category;
        private List<SelectedItem> productStatus;
        /// <summary>
        /// Holds the chosen status text, which QueryStoreProducts turns into a number.
        /// </summary>
        private string selectStatus;
        /// <summary>
        /// Set to true when the worker lacks the matching price permission, and the cell is then
        /// left empty.
        /// </summary>
        bool hideOtherPrice = false;
        bool hideVipOrice = false;
        #endregion        

        /// <summary>
        /// pageIndex is 1-based, and pageCount is recomputed from the total count after each query.
        /// </summary>
        int pageSize = 50;
        int pageIndex = 1;
        int pageCount = 1;
        /// <summary>
        /// While true, table rows are not written and the spinner overlay is shown instead.
        /// </summary>
        bool isLoading = false;

        /// <summary>
        /// Sequence numbers are hard-coded and must stay fixed per position so the renderer can
        /// diff successive renders correctly.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "setting-index");
                header.AddAttribute(4, "Title", "门店商品");
                header.CloseComponent();
            }));
            // The main area is delegated to BuildMain, which reads the current page state on every
            // render.
            builder.AddAttribute(5, "Main", (RenderFragment)BuildMain);
            builder.CloseComponent();
        }

        /// <summary>
        /// 主体：查询条件、商品列表、分页
        /// </summary>
        private void BuildMain(RenderTreeBuilder main)
        {
            main.OpenElement(6, "div");
            main.AddAttribute(7, "class", "m-main");
            // Adds the scope attribute with no value so that scoped styles also match this
            // element, and every element below repeats it.
            main.AddAttribute(8, CssScope);

            main.OpenElement(9, "div");
            main.AddAttribute(10, "class", "search-wrap");
            main.AddAttribute(11, CssScope);
            main.OpenComponent<Row>(12);
            main.AddAttribute(13, "ItemsPerRow", ItemsPerRow.Three);
            // The search bar is rendered as the Row's child content with three controls per row.
            main.AddAttribute(14, "ChildContent", (RenderFragment)BuildSearchBar);
            main.CloseComponent();
            main.CloseElement();

            main.OpenElement(55, "div");
            main.AddAttribute(56, "class", "m-table-wrapper");
            main.AddAttribute(57, CssScope);
            main.OpenElement(58, "div");
            main.AddAttribute(59, "class", "m-table-container");
            main.AddAttribute(60, CssScope);
            main.OpenElement(61, "div");
            main.AddAttribute(62, "class", "m-table-inner");
            main.AddAttribute(63, CssScope);
            main.OpenElement(64, "table");
            main.AddAttribute(65, CssScope);
            main.AddMarkupContent(66, TableHead);
            main.OpenElement(67, "tbody");
            main.AddAttribute(68, CssScope);
            // During loading the tbody is left empty even if listData still holds the previous
            // page.
            if (!isLoading && !IEnumerableExtend.IsNullOrEmpty(listData))
            {
                // Counts rows within the current page only; the page offset is added below.
                int rowNumber = 1;
                foreach (var product in listData)
                {
                    main.OpenElement(69, "tr");
                    main.AddAttribute(70, CssScope);
                    main.OpenElement(71, "td");
                    main.AddAttribute(72, CssScope);
                    // Keeps numbering continuous across pages; on page 3 with a page size of 50
                    // the first row shows (3-1)*50+1 = 101.
                    main.AddContent(73, (pageIndex - 1) * pageSize + rowNumber++);
                    main.CloseElement();
                    main.OpenElement(75, "td");
                    main.AddAttribute(76, CssScope);
                    main.AddContent(77, product.Name);
                    main.CloseElement();
                    main.OpenElement(79, "td");
                    main.AddAttribute(80, CssScope);
                    main.AddContent(81, product.BarCode);
                    main.CloseElement();
                    main.OpenElement(83, "td");
                    main.AddAttribute(84, CssScope);
                    main.AddContent(85, product.SubNo);
                    main.CloseElement();
                    main.OpenElement(87, "td");
                    main.AddAttribute(88, CssScope);
                    main.AddContent(89, product.CategoryName);
                    main.CloseElement();
                    main.OpenElement(91, "td");
                    main.AddAttribute(92, CssScope);
                    main.AddContent(93, product.BrandName);
                    main.CloseElement();
                    main.OpenElement(95, "td");
                    main.AddAttribute(96, CssScope);
                    main.AddContent(97, product.UnitName);
                    main.CloseElement();
                    main.OpenElement(99, "td");
                    main.AddAttribute(100, CssScope);
                    main.AddContent(101, product.SpecName);
                    main.CloseElement();
                    main.OpenElement(103, "td");
                    main.AddAttribute(104, CssScope);
                    // The cast to object selects the general AddContent overload for the numeric
                    // price.
                    main.AddContent(105, (object)product.SalePrice);
                    main.CloseElement();
                    main.OpenElement(107, "td");
                    main.AddAttribute(108, CssScope);
                    // A null value renders an empty cell, so the column count still matches the
                    // header when VIP prices are hidden.
                    main.AddContent(109, hideVipOrice ? null : (object)product.VipPrice);
                    main.CloseElement();
                    main.OpenElement(111, "td");
                    main.AddAttribute(112, CssScope);
                    main.AddContent(113, (object)product.MinPrice);
                    main.CloseElement();
                    main.OpenElement(115, "td");
                    main.AddAttribute(116, CssScope);
                    // Same treatment as the VIP price cell, driven by the other-price permission
                    // flag.
                    main.AddContent(117, hideOtherPrice ? null : (object)product.OtherPrice);
                    main.CloseElement();
                    main.OpenElement(119, "td");
                    main.AddAttribute(120, CssScope);
                    main.AddContent(121, product.StatusStr);
                    main.CloseElement();
                    main.OpenElement(123, "td");
                    main.AddAttribute(124, CssScope);
                    main.AddContent(125, product.ManagerTypeStr);
                    main.CloseElement();
                    main.OpenElement(127, "td");
                    main.AddAttribute(128, CssScope);
                    main.AddContent(129, product.SupplierName);
                    main.CloseElement();
                    main.CloseElement();
                }
            }
            main.CloseElement();
            main.CloseElement();
            main.CloseElement();

            // The loader is written inside the table wrapper, after the table, while a query is
            // running.
            if (isLoading)
            {
                main.OpenElement(130, "div");
                main.AddAttribute(131, "class", "m-table-loader");
                main.AddAttribute(132, CssScope);
                main.OpenComponent<Spinner>(133);
                main.CloseComponent();
                main.AddMarkupContent(135, "<span b-amzng6r5wt>数据加载中....</span>");
                main.CloseElement();
            }
            main.CloseElement();

            // The pager reflects the pageCount and pageIndex of the last query, and a clicked page
            // number is passed straight to QueryStoreProducts.
            main.OpenComponent<Pagination>(137);
            main.AddAttribute(138, "PageCount", pageCount);
            main.AddAttribute(139, "PageIndex", pageIndex);
            main.AddAttribute(140, "OnPageLinkClick", new Func<int, Task>(QueryStoreProducts));
            main.CloseComponent();
            main.CloseElement();

            main.CloseElement();
        }

        /// <summary>
        /// 查询条件：类别、品牌、供应商、状态、关键字
        /// </summary>
        private void BuildSearchBar(RenderTreeBuilder bar)
        {
            bar.OpenComponent<SelectTree<TreeData>>(15);
            bar.AddAttribute(16, "Items", productCategory);
            bar.AddAttribute(17, "PlaceHolder", "请选择类别");
            // The selected node argument is ignored, and the reload reads the category field that
            // ValueChanged assigns.
            bar.AddAttribute(18, "OnValueChanged", new Func<TreeData, Task>(obj => LoadStoreProducts(string.Empty)));
            // Child categories are fetched on demand through BusinessDataService when a node is
            // expanded.
            bar.AddAttribute(19, "OnExpandNodeAsync", new Func<TreeViewItem<TreeData>, Task<IEnumerable<TreeViewItem<TreeData>>>>(BusinessDataService.OnCategoryExpandNodeAsync));
            bar.AddAttribute(20, "Value", category);
            bar.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<TreeData>(this, value => category = value));
            bar.AddAttribute(22, "ValueExpression", (Expression<Func<TreeData>>)(() => category));
            bar.CloseComponent();

            bar.OpenComponent<Select<string>>(24);
            bar.AddAttribute(25, "Items", productBrands);
            // LoadStoreProducts ignores the passed id and uses the bound selectBrandId field.
            bar.AddAttribute(26, "OnValueChanged", new Func<string, Task>(LoadStoreProducts));
            bar.AddAttribute(27, "Value", selectBrandId);
            bar.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectBrandId = value));
            bar.AddAttribute(29, "ValueExpression", (Expression<Func<string>>)(() => selectBrandId));
            bar.CloseComponent();

            bar.OpenComponent<Select<string>>(31);
            bar.AddAttribute(32, "Items", supplier);
            bar.AddAttribute(33, "OnValueChanged", new Func<string, Task>(LoadStoreProducts));
            bar.AddAttribute(34, "Value", selectSupplierId);
            bar.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectSupplierId = value));
            bar.AddAttribute(36, "ValueExpression", (Expression<Func<string>>)(() => selectSupplierId));
            bar.CloseComponent();

            bar.OpenComponent<Select<string>>(38);
            // Status options carry their display text as the value, so the query step has to map
            // the text to a number.
            bar.AddAttribute(39, "Items", productStatus);
            bar.AddAttribute(40, "OnValueChanged", new Func<string, Task>(LoadStoreProducts));
            bar.AddAttribute(41, "Value", selectStatus);
            bar.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectStatus = value));
            bar.AddAttribute(43, "ValueExpression", (Expression<Func<string>>)(() => selectStatus));
            bar.CloseComponent();

            bar.OpenComponent<Search>(45);
            bar.AddAttribute(46, "IgnoreCase", true);
            bar.AddAttribute(47, "IsLikeMatch", true);
            bar.AddAttribute(48, "PlaceHolder", "商品条码、自编码、名称、助记码");
            // The search text passed to LoadStoreProducts is ignored, and the query uses the bound
            // keyword field.
            bar.AddAttribute(49, "OnSearch", new Func<string, Task>(LoadStoreProducts));
            bar.AddAttribute(50, "IsSelectAllTextOnFocus", false);
            bar.AddAttribute(51, "Value", keyword);
            bar.AddAttribute(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => keyword = value));
            bar.AddAttribute(53, "ValueExpression", (Expression<Func<string>>)(() => keyword));
            bar.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // Projects the cached brands into options with the name as text and the id as value.
            productBrands = ObjectCopyUtil.DeepCloneByEmit(BusinessDataCache.Cache.Brands).Select(t => new SelectedItem()
            {
                Text = t.Name,
                Value = t.Id,
            }).ToList();

            // Suppliers are projected the same way as brands, from the cached supplier list.
            supplier = ObjectCopyUtil.DeepCloneByEmit(BusinessDataCache.Cache.Suppliers).Select(t => new SelectedItem()
            {
                Text = t.Name,
                Value = t.Id,
            }).ToList();         

            // The "all" entries go at index 0 with an empty value, so choosing them sets the bound
            // id to an empty string.
            productBrands.Insert(0, new SelectedItem { Value = string.Empty, Text = "全部品牌" });
            supplier.Insert(0, new SelectedItem { Value = string.Empty, Text = "全部供应商" });
            // The first entry has no case in the status switch, so it maps to -1 just like no
            // selection.
            productStatus = new List<string>() {  "全部状态", "正常", "停购", "停售" , "淘汰"}.Select(t => new SelectedItem()
            {
                Text = t,
                Value = t
            }).ToList();

            // An empty key builds the top-level category nodes, and deeper levels load through
            // OnCategoryExpandNodeAsync.
            productCategory = BusinessDataService.BuilderCategoryNodes(string.Empty);

            // A missing "otherprice" select permission hides the delivery price column.
            if (!BusinessDataCache.Cache.WorkerPriceAuth("otherprice", "select", "price"))
            {
                hideOtherPrice = true;
            }

            // A missing "vipprice" select permission hides the member price column.
            if (!BusinessDataCache.Cache.WorkerPriceAuth("vipprice", "select", "price"))
            {
                hideVipOrice = true;
            }

            await base.OnInitializedAsync();
        }

        private async Task LoadStoreProducts(string value)
        {
            // Any filter or keyword change restarts at page 1, so the result never points past the
            // new page count.
            await QueryStoreProducts(1);
        }

        private Task QueryStoreProducts(int page)
        {
            // A page of 0 or less leaves pageIndex unchanged and re-queries the current page.
            if (page > 0)
            {
                pageIndex = page;
            }
            // The flag is set and a render is requested before the query, so the spinner shows
            // while it runs.
            isLoading = true;
            StateHasChanged();
            return Invoke(async () =>
            {                
                // -1 stands for no status filter and is kept for an empty selection, the "all"
                // entry or any unmatched text.
                int selectStatusNum = -1;
                if (!string.IsNullOrEmpty(selectStatus))
                {
                    switch (selectStatus)
                    {
                        case "正常":
                            selectStatusNum = 1;
                            break;
                        case "停购":
                            selectStatusNum = 2;
                            break;
                        case "停售":
                            selectStatusNum = 3;
                            break;
                        case "淘汰":
                            selectStatusNum = 4;
                            break;
                        default:
                            break;
                    }
                }

                // A null category is sent as an empty key, and the brand, supplier and keyword
                // fields are passed as they stand, possibly null or empty.
                var (list, totalCount) = await SettingBusiness.Instance.QueryStoreProducts(pageIndex, pageSize, category?.Key??"", selectBrandId, selectSupplierId, selectStatusNum, keyword);                
                listData = list;
                // Rounds up so a partial page counts; 120 rows at 50 per page gives 2.4, which
                // becomes 3, and 0 rows gives 0.
                pageCount = (int)Math.Ceiling((decimal)totalCount * 1m / pageSize);               
            },
            null,
            async () =>
            {
                // The follow-up clears the loading flag and re-renders the rows first, then calls
                // the initTable script on the rendered table.
                isLoading = false;
                StateHasChanged();
                await JSRuntime.InvokeVoidAsync("initTable");
            }
            );
        }
    }
}
