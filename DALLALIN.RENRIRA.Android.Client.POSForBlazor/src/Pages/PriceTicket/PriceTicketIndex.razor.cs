/*
 * Runs a label-printing page. The user builds a list of product specs, each with a print count,
 * and then queues the list for printing with a label template read from global config. Items come
 * from a searchable, category-filtered product grid, a product picker, imported documents,
 * recently created products or current promotions. Every add path goes through SelectProduct or
 * AddProducts, which allow one entry per SpecId and keep the count as a string in Ext1. New
 * entries are priced by CalculatePromotionProducts, which tests each cached promotion against
 * specDate through CheckPromotionDate. The selection is shared with a static cache:
 * OnInitializedAsync takes the cached list, and Dispose writes a DeepCloneByEmit copy back when
 * the page is torn down.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Dialogs;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.PriceTicket
{
    /// <summary>
    /// Routable page. Dispose runs when the user navigates away, and that is when the current
    /// selection is written back to the shared cache.
    /// </summary>
    [Route("/priceticket-index")]
    public class PriceTicketIndex : BasePage, IDisposable
    {
        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, which is filled in only after
        /// a render completes. It is therefore null during the first render, and BuildSearch leaves
        /// out the keyboard toggle until a later render.
        /// </summary>
        private KeyboardComp keyboard = null!;
        /// <summary>
        /// Subcategories of the last clicked main category, as reported by ProductCategoryControl.
        /// When this list is non-empty, the product list is made shorter to leave room for the
        /// extra category row.
        /// </summary>
        private List<ProductCategory>? subCategorys;
        /// <summary>
        /// 选择的子商品分类
        /// </summary>
        private ProductCategory? subSelectedCategory;
        /// <summary>
        /// Main category from the last category click. It is used as the product filter only when
        /// no subcategory is selected.
        /// </summary>
        private ProductCategory? mainCategorySelected;

        //搜索输入
        private string searchText = string.Empty;
        //选中的商品
        private List<ProductExt> selectedProducts = new List<ProductExt>();

        /// <summary>
        /// Day that promotions are tested against when special prices are computed. It starts at
        /// today's midnight and is changed by the toolbar date picker. Prices are set only when an
        /// item enters the selection, so a change affects items added afterwards, not items already
        /// in the list.
        /// </summary>
        private DateTime specDate = DateTime.Now.Date;

        //为了在时间上区分扫码枪的输入时间和手工输入
        private string lastSearchText = string.Empty;

        /// <summary>
        /// Products shown in the grid. This is allProducts itself after init, or a filtered view
        /// set by the search and category handlers.
        /// </summary>
        private List<ProductExt>? products;
        /// <summary>
        /// Full product list, loaded once on init. Searches and category clicks always filter from
        /// this list, never from the current view, so a search does not narrow an earlier category
        /// filter.
        /// </summary>
        private List<ProductExt>? allProducts;

        [Inject]
        private NavigationManager navigationManager { get; set; } = null!;

        #region --- 页面布局
        /// <summary>
        /// Lays out the page as a Layout with a back-navigation header and BuildMain as the body.
        /// It then places KeyboardComp after the layout and captures its instance into keyboard, so
        /// the search area can toggle it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "setting-index");
                header.AddAttribute(4, "Title", "标签打印");
                header.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)BuildMain);
            builder.CloseComponent();

            builder.OpenComponent<KeyboardComp>(6);
            builder.AddComponentReferenceCapture(7, value => this.keyboard = (KeyboardComp)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the main area: the toolbar on top, then a two-column container. The left column
        /// holds the search box and the selected-items table; the right column holds the category
        /// and product browser. Each helper opens and closes its own elements, so the call order
        /// here is also the on-screen order.
        /// </summary>
        private void BuildMain(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-main");
            BuildToolbar(builder);

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "main-container");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "main-left");
            BuildSearch(builder);
            BuildCart(builder);
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "main-right");
            BuildProductArea(builder);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 顶部操作栏
        /// </summary>
        private void BuildToolbar(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "search-wrap");

            // Both navigation buttons leave the page, which disposes it and stores the current
            // selection in the shared cache, so the list is still there when the user comes back.
            builder.OpenComponent<Button>(2);
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.navigationManager.NavigateTo("priceticket-setting")));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(b => b.AddContent(5, "设置")));
            builder.CloseComponent();

            builder.OpenComponent<Button>(6);
            builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.navigationManager.NavigateTo("priceticket-design")));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(b => b.AddContent(9, "标签设计")));
            builder.CloseComponent();

            builder.OpenComponent<Button>(10);
            builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectProduct));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(b => b.AddContent(13, "选择商品")));
            builder.CloseComponent();

            // Choosing an entry calls ImportTicket with an item whose Value is the same text as
            // its label. IsFixedButtonText keeps the button text unchanged after each pick, so the
            // dropdown works as a menu of import actions rather than as a selector.
            builder.OpenComponent<Dropdown<string>>(14);
            builder.AddAttribute(15, "OnSelectedItemChanged", new Func<SelectedItem, Task>(ImportTicket));
            builder.AddAttribute(16, "Items", new List<string> { "采购入库单", "调价单", "价签申请单" }.Select(t => new SelectedItem { Text = t, Value = t }));
            builder.AddAttribute(17, "IsFixedButtonText", true);
            builder.AddAttribute(18, "FixedButtonText", "导入单据");
            builder.AddAttribute(19, "Value", "导入单据");
            builder.CloseComponent();

            builder.OpenComponent<Button>(20);
            // IsAsync makes the button wait for the awaited handler, so the import finishes before
            // the button can be used again.
            builder.AddAttribute(21, "IsAsync", true);
            builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportNewProduct));
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(b => b.AddContent(24, "引入新品")));
            builder.CloseComponent();

            builder.OpenComponent<Button>(25);
            builder.AddAttribute(26, "IsAsync", true);
            builder.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportPromotionProduct));
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(b => b.AddContent(29, "引入特价")));
            builder.CloseComponent();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "f-r-c-c");
            builder.AddMarkupContent(32, "<label>特价日期：</label>");
            // The chosen date goes into specDate, which CheckPromotionDate uses as the day to test
            // promotions against for items added from then on.
            builder.OpenComponent<DatePickerComp>(33);
            builder.AddAttribute(34, "style", "width: 9.375rem;");
            builder.AddAttribute(35, "Value", this.specDate);
            builder.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, (DateTime v) => { this.specDate = v; }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(37, "div");
            builder.AddContent(38, "已选商品数量：");
            // Counts selected rows, one per spec, not the total number of labels. The label total
            // is summed from the Ext1 counts in OnPrint.
            builder.AddContent(39, this.selectedProducts?.Count ?? 0);
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 搜索框
        /// </summary>
        private void BuildSearch(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "search-input");

            // The Search box and KeyInputComp below are both bound to searchText. The oninput
            // handler with IsOnInputTrigger runs the filter as the value changes.
            builder.OpenComponent<Search>(2);
            builder.AddAttribute(3, "Placeholder", "条码/助记码");
            builder.AddAttribute(4, "readonly", "readonly");
            builder.AddAttribute(5, "IsOnInputTrigger", true);
            builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSearchKeywordChanged));
            builder.AddAttribute(7, "Value", this.searchText);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, (string v) => { this.searchText = v; }));
            builder.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => this.searchText));
            builder.CloseComponent();

            builder.OpenComponent<KeyInputComp>(10);
            builder.AddAttribute(11, "Value", this.searchText);
            // The text is stored before the filter runs, because OnSearchKeywordChanged reads
            // searchText rather than taking the value as an argument.
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string v) =>
            {
                this.searchText = v;
                await OnSearchKeywordChanged();
            }));
            builder.CloseComponent();

            // Rendered only after the keyboard reference has been captured. The label reflects
            // IsOpened at render time.
            if (this.keyboard != null)
            {
                builder.OpenComponent<Button>(13);
                builder.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowKeyboard));
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(b => b.AddContent(16, this.keyboard.IsOpened ? "关闭键盘" : "打开键盘")));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// 已选商品列表
        /// </summary>
        private void BuildCart(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-fixed-header-table");
            builder.AddMarkupContent(2, "<div class=\"m-table-head\"><table><thead><tr><th>商品</th>"
                + "<th style=\"width: 2.8125rem\">售价</th>"
                + "<th style=\"width: 6.75rem\">打印数</th>"
                + "<th style=\"width: 2.8125rem\">操作</th></tr></thead></table></div>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-table-body");
            builder.AddAttribute(5, "id", "cartList");
            builder.OpenElement(6, "table");
            builder.OpenElement(7, "tbody");
            // When the selection is null or empty, the table body stays empty. Each row is keyed
            // by SpecId so the renderer matches rows to products when items are added, removed or
            // reordered. This relies on SpecId being unique in the selection, which SelectProduct
            // and AddProducts maintain.
            if (!this.selectedProducts.IsNullOrEmpty())
            {
                foreach (var product in this.selectedProducts)
                {
                    builder.OpenElement(8, "tr");
                    builder.AddAttribute(9, "class", "cart-item");
                    builder.SetKey(product.SpecId);

                    builder.OpenElement(10, "td");
                    builder.OpenElement(11, "div");
                    builder.AddContent(12, product.Name);
                    builder.AddContent(13, !product.SpecName.IsNullOrWhiteSpace() ? "(" + product.SpecName + ")" : "");
                    builder.CloseElement();
                    builder.OpenElement(14, "div");
                    builder.AddContent(15, product.BarCode);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(16, "td");
                    builder.AddAttribute(17, "style", "width: 2.8125rem");
                    builder.AddContent(18, product.SalePrice);
                    builder.CloseElement();

                    builder.OpenElement(19, "td");
                    builder.AddAttribute(20, "style", "width: 6.75rem");
                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "class", "number-input-wrap");
                    builder.OpenElement(23, "div");
                    // The minus cell asks for the current count less one. OnChangePrintNumber
                    // ignores values at or below zero, so a count of 1 stays at 1, and a row can
                    // only be taken out with the delete cell.
                    builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChangePrintNumber(product, product.Ext1.ToInt(0) - 1)));
                    builder.AddContent(25, "-");
                    builder.CloseElement();
                    // Shows the count parsed from the Ext1 string, or 0 when Ext1 is not a number.
                    // Edits are written back through OnChangePrintNumber, and Min and Max bound
                    // what this input accepts.
                    builder.OpenComponent<BootstrapInputNumber<int>>(26);
                    builder.AddAttribute(27, "Min", "1");
                    builder.AddAttribute(28, "Max", "99");
                    builder.AddAttribute(29, "UseAutoScrollIntoView", true);
                    builder.AddAttribute(30, "IsAutoFocus", false);
                    builder.AddAttribute(31, "IsSelectAllTextOnFocus", true);
                    builder.AddAttribute(32, "Value", product.Ext1.ToInt(0));
                    builder.AddAttribute(33, "OnValueChanged", new Func<int, Task>(v => OnChangePrintNumber(product, v)));
                    builder.CloseComponent();
                    builder.OpenElement(34, "div");
                    // The plus cell passes the current count plus one through the same handler,
                    // which only rejects values at or below zero.
                    builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChangePrintNumber(product, product.Ext1.ToInt(0) + 1)));
                    builder.AddContent(36, "+");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(37, "td");
                    builder.AddAttribute(38, "style", "width: 2.8125rem");
                    builder.OpenElement(39, "div");
                    // Removes the entry with this row's SpecId and scrolls the table to the row
                    // above it.
                    builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteSelected(product)));
                    builder.AddContent(41, "删除");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "m-table-foot");

            builder.OpenComponent<Button>(44);
            builder.AddAttribute(45, "style", "width: 4.375rem;");
            builder.AddAttribute(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAll));
            builder.AddAttribute(47, "ChildContent", (RenderFragment)(b => b.AddContent(48, "清空")));
            builder.CloseComponent();

            builder.OpenComponent<Button>(49);
            builder.AddAttribute(50, "style", "width: 7.75rem;");
            builder.AddAttribute(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BatchSetPrintNum));
            builder.AddAttribute(52, "ChildContent", (RenderFragment)(b => b.AddContent(53, "批量设置打印数")));
            builder.CloseComponent();

            builder.OpenComponent<Button>(54);
            builder.AddAttribute(55, "style", "width: 4.375rem;");
            // Print sums the counts, asks for confirmation and empties the selection once the job
            // has been queued.
            builder.AddAttribute(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPrint));
            builder.AddAttribute(57, "ChildContent", (RenderFragment)(b => b.AddContent(58, "打印")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 商品分类及商品列表
        /// </summary>
        private void BuildProductArea(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "product-category-wrap");
            // The control reports a tuple of main category, subcategory and subcategory list,
            // which CategoryClick unpacks in that order.
            builder.OpenComponent<ProductCategoryControl>(2);
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<(ProductCategory?, ProductCategory?, List<ProductCategory>?)>(this, CategoryClick));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "product-list-wrap");
            // The list height leaves room for the category header: 7.1875rem when a subcategory
            // row is present, 4.375rem otherwise.
            builder.AddAttribute(6, "style", "height: calc(100% - " + (this.subCategorys != null && this.subCategorys.Any() ? "7.1875rem" : "4.375rem") + ");");
            builder.AddAttribute(7, "id", "productListId");
            builder.OpenComponent<ProductInfo>(8);
            builder.AddAttribute(9, "Products", this.products);
            // ProductInfo passes the clicked product together with an OrderItemJoinType.
            // DoProductClick uses only the product.
            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<Tuple<ProductExt, OrderItemJoinType>>(this, DoProductClick));
            builder.CloseComponent();
            builder.CloseElement();
        }
        #endregion

        /// <summary>
        /// Loads the sellable products once and shows all of them. The selection is taken from the
        /// static cache by reference, so entries restored from a previous visit appear at once.
        /// Edits here change that same list until Dispose replaces the cache.
        /// </summary>
        protected override Task OnInitializedAsync()
        {
            // GetPosCanSaleProduct supplies the browsing grid, while ImportNewProduct and
            // ImportPromotionProduct draw from GetCanSaleProduct.
            this.allProducts = ProductBusiness.Instance.GetPosCanSaleProduct();
            this.products = this.allProducts;
            //从单据导入的商品不用选择
            this.selectedProducts = TicketForPricePrintItem.SelectedProductCache;
            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Stores the result of DeepCloneByEmit on the selection in the static cache when the page
        /// is torn down. The next instance of the page starts from that list.
        /// </summary>
        public void Dispose()
        {
            TicketForPricePrintItem.SelectedProductCache = ObjectCopyUtil.DeepCloneByEmit(this.selectedProducts);
        }

        /// <summary>
        /// Flips the keyboard's IsOpened flag. The event callback re-renders the page afterwards,
        /// which updates the toggle button's label.
        /// </summary>
        private Task ShowKeyboard()
        {
            if (this.keyboard != null)
            {
                this.keyboard.IsOpened = !this.keyboard.IsOpened;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Filters allProducts by the search text, matched as a substring of the barcode or the
        /// name. When exactly one product matches and the text grew by more than one character
        /// since the last input, the input is treated as a scan: the product is added to the
        /// selection and the box is cleared. Example: from an empty box, a scanner delivering a
        /// 13-digit code grows the text by 13 and adds the single match; typing the same code by
        /// hand grows it by 1 each time and only filters. Empty or whitespace text leaves the
        /// current product view as it is.
        /// </summary>
        async Task OnSearchKeywordChanged()
        {
            var sv = this.searchText;
            if (!string.IsNullOrWhiteSpace(sv))
            {
                this.products = this.allProducts!.FindAll(t => t.BarCode.Contains(sv) || t.Name.Contains(sv));
                // lastSearchText holds the value left after the previous call, so the length
                // difference measures how much text arrived in one input event.
                if (this.products.Count == 1 && sv.Length - this.lastSearchText.Length > 1)
                {
                    // A scanned product with several specs still opens the spec picker before it
                    // is added.
                    await DoProductClick(Tuple.Create(this.products.First(), OrderItemJoinType.扫描条码));
                    this.searchText = string.Empty;
                }
            }
            // Stored after a possible clear, so after an automatic add the next comparison starts
            // from an empty string.
            this.lastSearchText = this.searchText;
        }

        /// <summary>
        /// Stores the clicked category state. It filters allProducts to products whose CategoryPath
        /// contains the subcategory id, or the main category id when no subcategory is chosen. If
        /// both are null, the current product view is left unchanged. The subcategory list is kept
        /// for the layout height in BuildProductArea.
        /// </summary>
        Task CategoryClick((ProductCategory?, ProductCategory?, List<ProductCategory>?) p)
        {
            this.subSelectedCategory = p.Item2;
            this.mainCategorySelected = p.Item1;
            this.subCategorys = p.Item3;
            if (this.subSelectedCategory != null)
            {
                // Matching on CategoryPath with Contains is wider than the CategoryId match that
                // the promotion rules use.
                this.products = this.allProducts!.FindAll(t => t.CategoryPath.Contains(subSelectedCategory.Id));
            }
            else
            {
                if (this.mainCategorySelected != null)
                {
                    this.products = this.allProducts!.FindAll(t => t.CategoryPath.Contains(this.mainCategorySelected.Id));
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds a clicked or scanned product. A product with more than one spec first opens the
        /// spec picker, and the product is added inside OnAcceptClick, so closing the dialog
        /// without accepting adds nothing. A product with zero or one spec goes straight to
        /// SelectProduct, which adds the spec or raises its count.
        /// </summary>
        private async Task DoProductClick(Tuple<ProductExt, OrderItemJoinType> param)
        {
            var product = param.Item1;
            if (product.SpecList.Count > 1)
            {
                await AlertDialog.ShowDialog<SelectSpecDialog, DialogResult>(new DialogCompOption
                {
                    Title = $"选择规格：{product.Name}",
                    Size = BootstrapBlazor.Components.Size.Medium,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        ["OnAcceptClick"] = EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) =>
                        {
                            var selectedOne = args.Data as ProductSpec;
                            // The accepted spec's id, name and every price field are written onto
                            // a DeepCloneByEmit copy of the product, so the selection entry and
                            // its label carry the chosen spec's values rather than the product's
                            // defaults.
                            var productExt = ObjectCopyUtil.DeepCloneByEmit(product);
                            productExt.SpecId = selectedOne.Id;
                            productExt.SalePrice = selectedOne.SalePrice;
                            productExt.PurPrice = selectedOne.PurPrice;
                            productExt.MinPrice = selectedOne.MinPrice;
                            productExt.VipPrice = selectedOne.VipPrice;
                            productExt.VipPrice2 = selectedOne.VipPrice2;
                            productExt.VipPrice3 = selectedOne.VipPrice3;
                            productExt.VipPrice4 = selectedOne.VipPrice4;
                            productExt.VipPrice5 = selectedOne.VipPrice5;
                            productExt.BatchPrice = selectedOne.BatchPrice;
                            productExt.OtherPrice = selectedOne.OtherPrice;
                            productExt.PlusFlag = selectedOne.PlusFlag;
                            productExt.PlusPrice = selectedOne.PlusPrice;
                            productExt.ValidStartDate = selectedOne.ValidStartDate;
                            productExt.ValidendDate = selectedOne.ValidendDate;
                            productExt.PostPrice = selectedOne.PostPrice;
                            productExt.SpecId = selectedOne.Id;
                            productExt.PurchaseSpec = selectedOne.PurchaseSpec;
                            productExt.SpecName = selectedOne.Specification;
                            await SelectProduct(productExt);
                        }),
                        ["ProductExt"] = product,
                        ["IsModify"] = false,
                        ["SpecId"] = product.SpecId,
                        ["PriceType"] = PriceTypeEnum.LsPrice
                    }
                });
            }
            else
            {
                await SelectProduct(product);
            }
        }

        /// <summary>
        /// Removes the entry and scrolls so the row above the removed one is at the top. Example:
        /// removing the row at index 3 scrolls to index 2; removing the first row gives -1, which
        /// is raised to 0.
        /// </summary>
        private async Task DeleteSelected(ProductExt product)
        {
            var nextIndex = this.selectedProducts.FindIndex(x => x.SpecId == product.SpecId);
            nextIndex--;
            if (nextIndex == -1)
            {
                nextIndex = 0;
            }
            // RemoveAll drops every entry with this SpecId, though the add paths keep at most one.
            this.selectedProducts.RemoveAll(t => t.SpecId == product.SpecId);
            await ScrollShopCar(nextIndex);
        }

        /// <summary>
        /// Adds one label for the product's spec. If the spec is already selected, its Ext1 count
        /// goes up by one, for example "2" becomes "3". Otherwise the promotion price is computed
        /// on the passed product, a DeepCloneByEmit copy is taken with a count of "1", and the copy
        /// is appended. In both cases the table is then scrolled to the entry.
        /// </summary>
        private async Task SelectProduct(ProductExt product)
        {
            var exists = this.selectedProducts.Find(t => t.SpecId == product.SpecId);
            if (exists != null)
            {
                exists.Ext1 = (exists.Ext1.ToInt(0) + 1).ToStr();
            }
            else
            {
                // Runs before the copy is taken, so the SpecialPrice and SpecialPriceLimitDateDesc
                // it sets are present when the copy is made. The single-item overload wraps the
                // product in a list of its own, so a blacklist hit removes it only from that
                // temporary list and the product is still added.
                CalculatePromotionProducts(product);
                exists = ObjectCopyUtil.DeepCloneByEmit(product);
                exists.Ext1 = "1";
                this.selectedProducts.Add(exists);
            }
            // The index is looked up after the add so the scroll targets the entry's position; for
            // a new entry that is the end of the list.
            var index = this.selectedProducts.FindIndex(x => x.SpecId == exists.SpecId);
            await ScrollShopCar(index);
        }

        /// <summary>
        /// 购物车滚动
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private async Task ScrollShopCar(int index)
        {
            // Puts row index at the top of the table by summing the heights of the rows before it.
            // Example: heights 40, 40 and 50 with index 2 give 40 + 40 = 80.
            var scrollTop = 0;
            // Heights come from the JavaScript function getCartItemHeights for the element with id
            // cartList. If none come back, scrollTop stays 0 and the table is scrolled to the top.
            var heights = await this.JSRuntime.InvokeAsync<List<int>>("getCartItemHeights", "cartList");
            if (heights != null && heights.Any() && heights.Count >= index)
            {
                for (int i = 0; i < heights.Count; i++)
                {
                    if (i >= index)
                    {
                        break;
                    }
                    scrollTop += heights[i];
                }
            }
            await this.JSRuntime.InvokeVoidAsync("setterScrollTop", "cartList", scrollTop);
        }

        /// <summary>
        /// Stores the new print count as a string in Ext1. Zero and negative values are ignored and
        /// the previous count stays.
        /// </summary>
        private async Task OnChangePrintNumber(ProductExt product, int number)
        {
            if (number <= 0)
            {
                return;
            }
            product.Ext1 = number.ToStr();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Asks for confirmation and empties the selection only on Yes; any other answer keeps the
        /// list.
        /// </summary>
        private async Task ClearAll()
        {
            var result = await AlertDialog.ShowConfirm("确定要清空已选商品吗？");
            if (result != DialogResult.Yes)
            {
                return;
            }
            this.selectedProducts.Clear();
        }

        /// <summary>
        /// Opens the batch dialog, which returns an int, and sets every selected entry's count to
        /// that value. A result of zero or less changes nothing.
        /// </summary>
        private async Task BatchSetPrintNum()
        {
            var num = await AlertDialog.ShowDialog<PriceTicketBatchSetPrintNum, int>(new DialogCompOption
            {
                Title = "批量修改打印数量",
                Size = BootstrapBlazor.Components.Size.Medium
            });
            var number = num;
            if (number > 0)
            {
                this.selectedProducts.ForEach(t => t.Ext1 = number.ToStr());
                StateHasChanged();
            }
        }

        /// <summary>
        /// 选择商品
        /// </summary>
        /// <returns></returns>
        private async Task OnSelectProduct()
        {
            // Opens the product picker with spec selection enabled. The chosen list goes to
            // AddProducts, which skips specs already selected, and the page is then re-rendered.
            await AlertDialog.ShowDialog<SelectProductDialog, DialogResult>(new DialogCompOption
            {
                Title = "选择商品",
                Size = BootstrapBlazor.Components.Size.ExtraLarge,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["IsSelectSpecProduct"] = true,
                    ["OnSelectedResult"] = EventCallback.Factory.Create<List<ProductExt>>(this, (List<ProductExt> v) =>
                    {
                        AddProducts(v);
                        StateHasChanged();
                    })
                }
            });
        }

        /// <summary>
        /// 批量加入商品
        /// </summary>
        /// <param name="products"></param>
        /// <param name="calcPromotion">加入时是否计算促销特价商品</param>
        private void AddProducts(List<ProductExt> products, bool calcPromotion = true)
        {
            // A null or empty input leaves the selection unchanged.
            if (products.IsNullOrEmpty())
            {
                return;
            }
            // Built from the selection before the loop and extended as items are added, so an entry
            // whose SpecId is already present is skipped.
            var existSpecIds = this.selectedProducts.IsNullOrEmpty()
                                ? new HashSet<string>()
                                : this.selectedProducts.Select(t => t.SpecId).ToHashSet();
            var newProducts = new List<ProductExt>();
            foreach (var item in products)
            {
                // HashSet.Add returns false for a SpecId already seen, so duplicates are dropped
                // both against the selection and within the input itself; the first occurrence
                // wins.
                if (existSpecIds.Add(item.SpecId))
                {
                    // Normalises the count: an Ext1 that parses as a number is kept, and anything
                    // else becomes 1. Example: "3" stays "3", and an empty Ext1 becomes "1".
                    item.Ext1 = item.Ext1.ToInt(1).ToStr();
                    newProducts.Add(item);
                }
            }
            // Runs on the very list that is appended next. Products on an active promotion's
            // blacklist are removed from newProducts here and never enter the selection, and the
            // remaining products get their special price set in place.
            CalculatePromotionProducts(newProducts);
            // Stores the given objects themselves. ImportNewProduct and ImportPromotionProduct
            // pass the result of DeepCloneByEmit, while the product picker's list is passed as it
            // comes.
            this.selectedProducts.AddRange(newProducts);
        }

        /// <summary>
        /// 引入新品
        /// </summary>
        /// <returns></returns>
        private async Task ImportNewProduct()
        {
            // Reads the number of days a product counts as new from the line system setting. A
            // missing or unparsable value gives -1 and stops with an error message; 0 passes the
            // check.
            var syssetting = BusinessDataCache.Cache.GetLineSystemSet("PRODUCT", "product_newProductDay");
            var newProductDay = syssetting.ToInt(-1);
            if (newProductDay < 0)
            {
                await AlertDialog.ShowErrorMessage("未定义新品时长");
                return;
            }

            //根据时长筛选
            var canImports = ProductBusiness.Instance.GetCanSaleProduct().FindAll(t => t.PosSellFlag == 1 && t.CreateDate.ToDateTime().AddDays(newProductDay) >= DateTime.Now);
            this.AddProducts(ObjectCopyUtil.DeepCloneByEmit(canImports));
        }

        /// <summary>
        /// 导入单据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task ImportTicket(SelectedItem item)
        {
            // Each of the three dropdown entries opens its own import dialog that returns a
            // product list; any other value does nothing. A null or empty list adds nothing.
            if (item.Value == "采购入库单")
            {
                //选择采购入库单
                var dlgResult= await AlertDialog.ShowDialog<PriceTicketImportPurchaseReceipt, List<ProductExt>>(new DialogCompOption
                {
                    Title = "导入采购入库单",
                    Size = BootstrapBlazor.Components.Size.ExtraExtraLarge
                });
                if (!dlgResult.IsNullOrEmpty())
                {
                    this.AddProducts(dlgResult);
                    // This handler reaches the dropdown as a plain Func rather than an
                    // EventCallback, so the page is not re-rendered on its own and StateHasChanged
                    // is needed to show the added rows.
                    StateHasChanged();
                }
            }
            else if (item.Value == "调价单")
            {
                //选择调价单
                var dlgResult=await AlertDialog.ShowDialog<PriceTicketImportAdjustPrice, List<ProductExt>>(new DialogCompOption
                {
                    Title = "导入调价单",
                    Size = BootstrapBlazor.Components.Size.ExtraExtraLarge
                });
                if (!dlgResult.IsNullOrEmpty())
                {
                    this.AddProducts(dlgResult);
                    StateHasChanged();
                }
            }
            else if (item.Value == "价签申请单")
            {
                //选择价签申请单
                var dlgResult=await AlertDialog.ShowDialog<PriceTicketImportPriceLabel, List<ProductExt>>(new DialogCompOption
                {
                    Title = "导入价签申请单",
                    Size = BootstrapBlazor.Components.Size.ExtraExtraLarge
                });
                if (!dlgResult.IsNullOrEmpty())
                {
                    this.AddProducts(dlgResult);
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// 导入特价商品
        /// </summary>
        /// <returns></returns>
        private async Task ImportPromotionProduct()
        {
            // Evaluates every sellable product against the cached promotions for specDate. The
            // returned list holds only products that received a special price, each spec once.
            var productList = ProductBusiness.Instance.GetCanSaleProduct();
            // CalculatePromotionProducts may remove blacklisted products from productList as it
            // runs.
            var promotionProductList = this.CalculatePromotionProducts(productList);
            if (promotionProductList.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("暂无特价商品");
                return;
            }
            // The priced products are passed through DeepCloneByEmit and added through
            // AddProducts, which skips specs already in the selection.
            this.AddProducts(ObjectCopyUtil.DeepCloneByEmit(promotionProductList), false);
        }

        #region  --以下是计算特价的代码--
        /// <summary>
        /// 计算特价促销商品
        /// </summary>
        /// <param name="product"></param>
        private void CalculatePromotionProducts(ProductExt product)
        {
            if (product == null)
            {
                return;
            }
            CalculatePromotionProducts(new List<ProductExt> { product });
        }

        /// <summary>
        /// 计算特价促销商品
        /// </summary>
        /// <param name="productList"></param>
        private List<ProductExt> CalculatePromotionProducts(List<ProductExt> productList)
        {
            var result = new List<ProductExt>();
            try
            {
                var promotionList = BusinessDataCache.Cache.PromotionEntitys;
                //是否已有该商品促销设置
                if (promotionList != null && promotionList.Count > 0)
                {
                    //循环促销单、判断促销日期、判断促销黑名单商品、更新特价
                    foreach (var promotion in promotionList)
                    {
                        var ticket = promotion.Ticket;
                        //已确定此促销单在有效期内
                        var iscanpull = CheckPromotionDate(ticket, this.specDate);
                        if (iscanpull)
                        {
                            var productBlacks = promotion.ProductBlacks;
                            if (productBlacks != null && productBlacks.Count > 0)
                            {
                                foreach (var black in productBlacks)
                                {
                                    //如果现有商品中包含黑名单中的商品，从当前商品数据中移除
                                    if (productList.Exists(x => x.SpecId == black.SpecId))
                                    {
                                        productList.Remove(productList.FirstOrDefault(x => x.SpecId == black.SpecId));
                                    }
                                }
                            }
                            var products = promotion.Products;
                            var mixRules = promotion.MixRules;
                            var categorys = promotion.Categorys;
                            var brands = promotion.Brands;
                            // Type codes not handled below fall to default and price nothing.
                            switch (ticket.Type)
                            {
                                // Each promotion product whose SpecId is in productList gets
                                // Discount percent of its SalePrice, floored at MinPrice. Example:
                                // Discount 80 on SalePrice 10 gives 8; with MinPrice 9 the price
                                // becomes 9.
                                case "p_d_s_zjzk":
                                    {
                                        if (products != null && products.Count > 0)
                                        {
                                            foreach (var pro in products)
                                            {
                                                var product = productList.FirstOrDefault(x => x.SpecId == pro.SpecId);
                                                if (product != null)
                                                {
                                                    //计算折扣后的特价
                                                    decimal y = pro.Discount / 100 * product.SalePrice;
                                                    // MinPrice is a floor for every price this method
                                                    // sets.
                                                    if (y < product.MinPrice)
                                                    {
                                                        y = product.MinPrice;
                                                    }
                                                    // If an earlier promotion already priced this spec,
                                                    // only a lower price replaces it; otherwise the
                                                    // product itself is priced and added. Example: 8.5
                                                    // from one ticket and then 8 from another leaves 8,
                                                    // together with the second ticket's date text.
                                                    var existsProduct = result.FirstOrDefault(x => x.SpecId == product.SpecId);
                                                    if (existsProduct != null)
                                                    {
                                                        //修改特价比较小的特价
                                                        if (existsProduct.SpecialPrice > y)
                                                        {
                                                            existsProduct.SpecialPrice = y;
                                                            existsProduct.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        product.SpecialPrice = y;
                                                        product.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                        result.Add(product);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // Every product with a listed BrandId gets that brand entry's
                                // Discount percent of SalePrice, with the same floor and the same
                                // lowest-price merge.
                                case "b_d_s_zjzk":
                                    {
                                        if (brands != null && brands.Count > 0)
                                        {
                                            foreach (var bra in brands)
                                            {
                                                var pros = productList.FindAll(x => x.BrandId == bra.BrandId);
                                                if (pros != null && pros.Count > 0)
                                                {
                                                    foreach (var product in pros)
                                                    {
                                                        //计算折扣后的特价
                                                        decimal y = bra.Discount / 100 * product.SalePrice;
                                                        if (y < product.MinPrice)
                                                        {
                                                            y = product.MinPrice;
                                                        }
                                                        var existsProduct = result.FirstOrDefault(x => x.SpecId == product.SpecId);
                                                        if (existsProduct != null)
                                                        {
                                                            //修改特价比较小的特价
                                                            if (existsProduct.SpecialPrice > y)
                                                            {
                                                                existsProduct.SpecialPrice = y;
                                                                existsProduct.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            product.SpecialPrice = y;
                                                            product.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                            result.Add(product);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // Matches on the product's own CategoryId only, so a product
                                // qualifies only when its CategoryId equals a listed category.
                                case "c_d_s_zjzk":
                                    {
                                        if (categorys != null && categorys.Count > 0)
                                        {
                                            foreach (var cate in categorys)
                                            {
                                                var pros = productList.FindAll(x => x.CategoryId == cate.CategoryId);
                                                if (pros != null && pros.Count > 0)
                                                {
                                                    foreach (var product in pros)
                                                    {
                                                        //计算折扣后的特价
                                                        decimal y = cate.Discount / 100 * product.SalePrice;
                                                        if (y < product.MinPrice)
                                                        {
                                                            y = product.MinPrice;
                                                        }
                                                        var existsProduct = result.FirstOrDefault(x => x.SpecId == product.SpecId);
                                                        if (existsProduct != null)
                                                        {
                                                            //修改特价比较小的特价
                                                            if (existsProduct.SpecialPrice > y)
                                                            {
                                                                existsProduct.SpecialPrice = y;
                                                                existsProduct.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            product.SpecialPrice = y;
                                                            product.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                            result.Add(product);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // Only the first mix rule is read, and its Discount is applied to
                                // every product in productList.
                                case "a_d_s_zjzk":
                                    {
                                        if (mixRules != null && mixRules.Count > 0)
                                        {
                                            var mix = mixRules[0];
                                            var discount = mix.Discount;
                                            foreach (var product in productList)
                                            {
                                                //计算折扣后的特价
                                                decimal y = discount / 100 * product.SalePrice;
                                                if (y < product.MinPrice)
                                                {
                                                    y = product.MinPrice;
                                                }
                                                var existsProduct = result.FirstOrDefault(x => x.SpecId == product.SpecId);
                                                if (existsProduct != null)
                                                {
                                                    //修改特价比较小的特价
                                                    if (existsProduct.SpecialPrice > y)
                                                    {
                                                        existsProduct.SpecialPrice = y;
                                                        existsProduct.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                    }
                                                }
                                                else
                                                {
                                                    product.SpecialPrice = y;
                                                    product.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                    result.Add(product);
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // The promotion's SpecialPrice is used as given rather than
                                // derived from SalePrice, and it is still floored at MinPrice.
                                case "p_t_s_zjtj":
                                    {
                                        if (products != null && products.Count > 0)
                                        {
                                            foreach (var pro in products)
                                            {
                                                var product = productList.FirstOrDefault(x => x.SpecId == pro.SpecId);
                                                if (product != null)
                                                {
                                                    //计算折扣后的特价
                                                    decimal y = pro.SpecialPrice;
                                                    if (y < product.MinPrice)
                                                    {
                                                        y = product.MinPrice;
                                                    }
                                                    var existsProduct = result.FirstOrDefault(x => x.SpecId == product.SpecId);
                                                    if (existsProduct != null)
                                                    {
                                                        //修改特价比较小的特价
                                                        if (existsProduct.SpecialPrice > y)
                                                        {
                                                            existsProduct.SpecialPrice = y;
                                                            existsProduct.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        product.SpecialPrice = y;
                                                        product.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                        result.Add(product);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // A product qualifies only if its CategoryId is listed and a brand
                                // entry exists with that same CategoryId and the product's
                                // BrandId; that brand entry's Discount is used. With no brand
                                // entries, this promotion prices nothing.
                                case "cab_d_m_zjzk":
                                    {
                                        if (categorys != null && categorys.Count > 0)
                                        {
                                            foreach (var cate in categorys)
                                            {
                                                var pros = productList.FindAll(x => x.CategoryId == cate.CategoryId);
                                                if (pros != null && pros.Count > 0)
                                                {
                                                    if (brands != null && brands.Count > 0)
                                                    {
                                                        // Brand entries are narrowed to this category first,
                                                        // so the same brand can carry different discounts in
                                                        // different categories.
                                                        var braData = brands.FindAll(x => x.CategoryId == cate.CategoryId);
                                                        foreach (var product in pros)
                                                        {
                                                            var bra = braData.FirstOrDefault(x => x.BrandId == product.BrandId);
                                                            if (bra != null)
                                                            {
                                                                //计算折扣后的特价
                                                                decimal y = bra.Discount / 100 * product.SalePrice;
                                                                if (y < product.MinPrice)
                                                                {
                                                                    y = product.MinPrice;
                                                                }
                                                                var existsProduct = result.FirstOrDefault(x => x.SpecId == product.SpecId);
                                                                if (existsProduct != null)
                                                                {
                                                                    //修改特价比较小的特价
                                                                    if (existsProduct.SpecialPrice > y)
                                                                    {
                                                                        existsProduct.SpecialPrice = y;
                                                                        existsProduct.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    product.SpecialPrice = y;
                                                                    product.SpecialPriceLimitDateDesc = ticket.ValidDateDesc;
                                                                    result.Add(product);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                //出错时，不影响打印
                LogUtil.Error(ex, "计算促销特价商品时发生异常");
            }
            return result;
        }

        /// <summary>
        /// 判断促销单是否可以执行（时间及类型判断）
        /// </summary>
        /// <param name="ticket"></param>
        /// <param name="compareTime"></param>
        /// <returns></returns>
        private static bool CheckPromotionDate(PromotionTicket ticket, DateTime compareTime)
        {
            // Decides whether a promotion ticket applies on compareTime. Member-only tickets are
            // rejected. The date range, the daily time window and the day-of-month or weekday list
            // are then checked in turn, and the first failing check returns false. Date and time
            // fields are joined as text and parsed with Convert.ToDateTime, so a malformed value
            // throws, and the caller's catch then ends the whole calculation.
            if (ticket.OnlyMemberFlag == (int)OnlyMemberFlagEnum.Need)
            {
                //会员促销不处理
                return false;
            }

            var isre = true;
            var t = compareTime;
            //选择时间不在促销有效期范围内，返回false
            if (ticket.StartTime.CompareTo(ticket.EndTime) > 0)
            {
                // For such a window, the range ends at EndTime on the day after EndDate, so the
                // last night's hours still count. Example: an EndTime of 06:00 gives an end of
                // 06:00 on the day after EndDate.
                var start = Convert.ToDateTime(string.Format("{0} 00:00:00", ticket.StartDate));
                var end = Convert.ToDateTime($"{ticket.EndDate} {ticket.EndTime}");
                var tend = end.AddDays(1);
                if (t.CompareTo(start) < 0 || t.CompareTo(tend) > 0)
                {
                    return false;
                }
            }
            else
            {
                // Otherwise the range covers StartDate from midnight through EndDate at 23:59:59.
                // Example: a compareTime at midnight of EndDate passes, and midnight of the
                // following day fails.
                var start = Convert.ToDateTime(string.Format("{0} 00:00:00", ticket.StartDate));
                var end = Convert.ToDateTime(string.Format("{0} 23:59:59", ticket.EndDate));
                if (t.CompareTo(start) < 0 || t.CompareTo(end) > 0)
                {
                    return false;
                }
            }
            //选择时间不在促销时间范围内，返回false
            if (ticket.StartTime.CompareTo(ticket.EndTime) > 0)
            {
                // The window is anchored on the chosen date and ends on the next day. Only the
                // date part is compared, because the chosen date carries no time of day.
                var start = Convert.ToDateTime($"{t:yyyy-MM-dd} {ticket.StartTime}");
                var end = Convert.ToDateTime($"{t.AddDays(1):yyyy-MM-dd} {ticket.EndTime}");
                if (t.Date.CompareTo(start.Date) < 0 || t.Date.CompareTo(end.Date) > 0)
                {
                    return false;
                }
            }
            else
            {
                // specDate is taken at midnight, DateTime.Now.Date, so only the date part is
                // compared and a window that does not start at 00:00 still counts for that day.
                var start = Convert.ToDateTime($"{t:yyyy-MM-dd} {ticket.StartTime}");
                var end = Convert.ToDateTime($"{t:yyyy-MM-dd} {ticket.EndTime}");
                if (t.Date.CompareTo(start.Date) < 0 || t.Date.CompareTo(end.Date) > 0)
                {
                    return false;
                }
            }
            //选择星期或月不在促销范围内，返回false
            switch (ticket.DayType)
            {
                case "M":
                    //按月促销
                    var valmonth = ticket.ValidMonth;
                    if (string.IsNullOrEmpty(valmonth))
                    {
                        LogUtil.Error($"促销档期<{ticket.ScheduleSn}>方案<{ticket.Sn}>未设置每月值，无效促销");
                        return false;
                    }
                    // ValidMonth is a comma-separated list compared as text against the day
                    // number. Example: "1,15" matches the 15th.
                    var monthArr = valmonth.Split(',');
                    var dayofmonth = t.Day;
                    if (!(monthArr.Contains(dayofmonth.ToString())))
                    {
                        return false;
                    }
                    break;
                case "W":
                    //按周促销
                    var valweek = ticket.ValidWeek;
                    if (string.IsNullOrEmpty(valweek))
                    {
                        LogUtil.Error($"促销档期<{ticket.ScheduleSn}>方案<{ticket.Sn}>未设置每周值，无效促销");
                        return false;
                    }
                    // DayOfWeek formatted with "d" gives 0 for Sunday through 6 for Saturday.
                    // Sunday is remapped to 7, so the list uses 1 for Monday through 7 for Sunday.
                    // Example: ValidWeek "6,7" matches Saturday and Sunday.
                    var dayofweek = Convert.ToInt32(t.DayOfWeek.ToString("d"));
                    if (dayofweek == 0)
                    {
                        dayofweek = 7;
                    }
                    var weekArr = valweek.Split(',');
                    if (!(weekArr.Contains(dayofweek.ToString())))
                    {
                        return false;
                    }
                    break;
                case "N":
                    //每天促销
                    break;
                default:
                    break;
            }
            return isre;
        }
        #endregion

        #region --- 以下是打印相关函数
        /// <summary>
        /// 打印
        /// </summary>
        /// <returns></returns>
        private async Task OnPrint()
        {
            // The template is read first, so a missing or unreadable template throws
            // MessageException before the count is checked or any dialog is shown.
            var template = GetPrinterTemplate();
            // The total is the sum of every entry's Ext1 count, and an unparsable count counts as
            // 0.
            var printNum = this.selectedProducts.Sum(t=>t.Ext1.ToInt(0));
            if (printNum == 0)
            {
                await AlertDialog.ShowErrorMessage("请选择要打印的商品");
                return;
            }
            // Integer division estimates half a second per label, rounded down. Example: 5 labels
            // show 2 seconds.
            var estimated = printNum / 2;
            var result = await AlertDialog.ShowConfirm($"本次打印{printNum}张，预计耗时{estimated}秒，打印开始后不要结束App,确定要打印吗？");
            if (result != DialogResult.Yes)
            {
                return;
            }
            await AlertDialog.ShowLoading("正在处理数据中，请稍候...");
            // The selection is cleared only after AddPrintPriceTicketLabelJob completes, so if
            // queuing throws, the list stays. The loading overlay is closed through finallyAction.
            await Invoke(async () =>
            {
                await PrintHelper.AddPrintPriceTicketLabelJob(this.selectedProducts, template);
                this.selectedProducts.Clear();
                await AlertDialog.ShowInfoMessage("已加入打印队列");
            }, finallyAction: async () =>
            {
                await AlertDialog.ClosingLoading();
            });
        }

        /// <summary>
        /// Reads the label template JSON from the global config key price_label_template and
        /// deserialises it. A blank value, or JSON that deserialises to null, throws
        /// MessageException with the same message.
        /// </summary>
        private PrintLabelTemplate GetPrinterTemplate(bool enableFlag = true)
        {
            var retunValue = new PrintLabelTemplate();
            var price_label_template = BusinessDataCache.Cache.GlobalConfigStringValue("price_label_template");
            if (string.IsNullOrWhiteSpace(price_label_template))
            {
                throw new MessageException("未设置模板");
            }
            retunValue = JsonUtils.Deserialize<PrintLabelTemplate>(price_label_template);
            if (retunValue == null)
            {
                throw new MessageException("未设置模板");
            }
            return retunValue;
        }
        #endregion
    }
}
