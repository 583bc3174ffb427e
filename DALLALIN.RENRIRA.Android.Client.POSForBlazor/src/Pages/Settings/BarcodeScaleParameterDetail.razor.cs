/*
 * Edits a single barcode scale's settings (brand, name, up to three IP addresses, port and three
 * option flags) and the list of weighed products whose scale codes are sent to it. On start it
 * builds a map of saleable weighed products keyed by product Id. It then either loads the saved
 * scale named by EditId or prepares a new default one. The render methods bind form controls
 * directly to private fields, and Save copies those fields back into barcodeScale while turning
 * selectedProducts and hiddenItems into item records. Loading, searching and restoring all go
 * through InitEditBarCodeSale, which rebuilds selectedProducts from stored items; the product
 * pickers add copies through AddProducts.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Dialogs;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Linq.Expressions;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    /// <summary>
    /// Without EditId the page starts a new scale; with it, the page loads that saved scale. Save
    /// also sets EditId afterwards, which makes the Delete and Restore buttons appear on the next
    /// render.
    /// </summary>
    [Route("/setting-barcodescale-detail")]
    [Route("/setting-barcodescale-detail/{EditId}")]
    public class BarcodeScaleParameterDetail : BasePage
    {
        /// <summary>
        /// Used only by Delete, to return to the scale list page after a removal.
        /// </summary>
        [Inject]
        private NavigationManager navigationManager { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        private string scaleBrand = BarCodeScaleBrandEnum.MT.ToString();
        /// <summary>
        /// The three option flags are bound to checkboxes and written to barcodeScale as 1 or 0
        /// only by InitDefaultBarcodeScale and Save, so toggling them changes nothing stored until
        /// Save runs.
        /// </summary>
        private bool enableHotKey = true;
        private bool autoFillSteelyardCode = true;
        private bool dowProPromoPrice = true;
        /// <summary>
        /// Id of the scale being edited; empty or whitespace means a new scale, and every load path
        /// returns early or falls back to defaults in that case.
        /// </summary>
        [Parameter]
        public string EditId { get; set; }
        /// <summary>
        /// 已选择的商品
        /// </summary>
        private List<ProductExt> selectedProducts = new List<ProductExt>();
        /// <summary>
        /// Default for new scales; when loading a saved scale, the stored Port string is converted
        /// with ToInt and 4100 is passed as the fallback, not this value.
        /// </summary>
        private int port = 4001;
        /// <summary>
        /// 编辑状态时，条码秤已保存的商品
        /// </summary>
        private List<BarcodeScaleItemProduct> barCodeItems = new List<BarcodeScaleItemProduct>();
        /// <summary>
        /// 搜索时未显示的已保存商品
        /// </summary>
        private List<BarcodeScaleItemProduct> hiddenItems = new List<BarcodeScaleItemProduct>();
        /// <summary>
        /// 可以台秤商品字典
        /// </summary>
        private Dictionary<string, ProductExt> saleProductMapping = new Dictionary<string, ProductExt>();


        /// <summary>
        /// Bound to the name input and required by Save.
        /// </summary>
        string name;
        /// <summary>
        /// Applied only when the search button runs InitEditBarCodeSale, not while typing.
        /// </summary>
        string keywords;

        /// <summary>
        /// Row last clicked; the table highlights rows whose SpecId matches it, and DeleteSelected
        /// removes by its Id.
        /// </summary>
        private ProductExt currentSelected;

        /// <summary>
        /// Up to three scale addresses; Save joins the valid ones with commas and loading splits
        /// the stored string back into these fields in order.
        /// </summary>
        private string ip1;
        private string ip2;
        private string ip3;

        /// <summary>
        /// Entity being edited; it is set in OnInitializedAsync, and Save, Delete and DoUpload all
        /// act on this instance.
        /// </summary>
        private BarcodeScaleItem barcodeScale;

        /// <summary>
        /// 页面布局
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers in these builders are fixed constants so Blazor's diff can match
            // frames between renders; keep each one unchanged and unique within its builder scope
            // when editing.
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "setting-barcodescale-index");
                header.AddAttribute(4, "Title", "条码秤配置");
                header.CloseComponent();
            }));
            // The main area is drawn by BuildMain, which puts the form and table in a left column
            // and the action buttons in a right column.
            builder.AddAttribute(5, "Main", (RenderFragment)BuildMain);
            builder.CloseComponent();
        }

        private void BuildMain(RenderTreeBuilder builder)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-set-main");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-set-main-left");
            BuildSearchForm(builder);
            BuildProductTable(builder);
            builder.CloseElement();
            BuildActions(builder);
            builder.CloseElement();
        }

        /// <summary>
        /// 条码秤参数与搜索栏
        /// </summary>
        /// <param name="builder"></param>
        private void BuildSearchForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "search-wrap m-form");

            // First row: brand selector and scale name, one item per row.
            builder.OpenComponent<Row>(15);
            builder.AddAttribute(16, "ItemsPerRow", ItemsPerRow.One);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenElement(18, "div");
                row.AddAttribute(19, "class", "m-form-item");
                row.AddMarkupContent(21, "<div class=\"m-form-label\">品牌：</div>");
                row.OpenComponent<Select<string>>(22);
                row.AddAttribute(23, "style", "width: 15rem;");
                // Options are the enum member names, leaving out the name of the enum's default
                // value, so that value cannot be picked.
                row.AddAttribute(24, "Items", Enum.GetNames(typeof(BarCodeScaleBrandEnum))
                    .Where(t => t != default(BarCodeScaleBrandEnum).ToStr())
                    .Select(t => new SelectedItem { Text = t, Value = t }));
                row.AddAttribute(25, "Value", scaleBrand);
                row.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<string>(this, v => scaleBrand = v));
                row.AddAttribute(27, "ValueExpression", (Expression<Func<string>>)(() => scaleBrand));
                row.CloseComponent();
                row.CloseElement();

                row.OpenElement(29, "div");
                row.AddAttribute(30, "class", "m-form-item");
                row.AddMarkupContent(32, "<div class=\"m-form-label\">条码秤名称：</div>");
                row.OpenComponent<BootstrapInput<string>>(33);
                row.AddAttribute(34, "style", "width: 15rem;");
                row.AddAttribute(35, "PlaceHolder", "条码秤名称");
                row.AddAttribute(36, "Value", name);
                row.AddAttribute(37, "ValueChanged", EventCallback.Factory.Create<string>(this, v => name = v));
                row.AddAttribute(38, "ValueExpression", (Expression<Func<string>>)(() => name));
                row.CloseComponent();
                row.CloseElement();
            }));
            builder.CloseComponent();

            // Second row, four items per row, holds the three option checkboxes.
            builder.OpenComponent<Row>(40);
            builder.AddAttribute(41, "ItemsPerRow", ItemsPerRow.Four);
            builder.AddAttribute(42, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<Checkbox<bool>>(43);
                row.AddAttribute(44, "class", "m-form-checkbox");
                row.AddAttribute(45, "DisplayText", "启用传输热键");
                row.AddAttribute(46, "ShowAfterLabel", true);
                row.AddAttribute(47, "Value", enableHotKey);
                row.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => enableHotKey = v));
                row.AddAttribute(49, "ValueExpression", (Expression<Func<bool>>)(() => enableHotKey));
                row.CloseComponent();

                row.OpenComponent<Checkbox<bool>>(51);
                row.AddAttribute(52, "class", "m-form-checkbox");
                row.AddAttribute(53, "DisplayText", "自动填充秤内码");
                row.AddAttribute(54, "ShowAfterLabel", true);
                row.AddAttribute(55, "Value", autoFillSteelyardCode);
                row.AddAttribute(56, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => autoFillSteelyardCode = v));
                row.AddAttribute(57, "ValueExpression", (Expression<Func<bool>>)(() => autoFillSteelyardCode));
                row.CloseComponent();

                row.OpenComponent<Checkbox<bool>>(59);
                row.AddAttribute(60, "class", "m-form-checkbox");
                row.AddAttribute(61, "DisplayText", "下传商品促销价");
                row.AddAttribute(62, "ShowAfterLabel", true);
                row.AddAttribute(63, "Value", dowProPromoPrice);
                row.AddAttribute(64, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => dowProPromoPrice = v));
                row.AddAttribute(65, "ValueExpression", (Expression<Func<bool>>)(() => dowProPromoPrice));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            // Inline row with the three address inputs, the port number and the test button; the
            // addresses are not checked as they are typed, only by IsValidIp in Save and TestIp.
            builder.OpenComponent<Row>(67);
            builder.AddAttribute(68, "RowType", RowType.Inline);
            builder.AddAttribute(69, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenElement(70, "div");
                row.AddAttribute(71, "class", "m-form-item");
                row.AddMarkupContent(73, "<div class=\"m-form-label\">IP地址(最多3个)：</div>");
                row.OpenElement(74, "div");
                row.AddAttribute(75, "class", "f-r-c-c");

                row.OpenComponent<IpAddress>(77);
                row.AddAttribute(78, "style", "width: 11rem;");
                row.AddAttribute(79, "Value", ip1);
                row.AddAttribute(80, "ValueChanged", EventCallback.Factory.Create<string>(this, v => ip1 = v));
                row.AddAttribute(81, "ValueExpression", (Expression<Func<string>>)(() => ip1));
                row.CloseComponent();

                row.OpenComponent<IpAddress>(83);
                row.AddAttribute(84, "style", "width: 11rem; margin-left: 1rem;");
                row.AddAttribute(85, "Value", ip2);
                row.AddAttribute(86, "ValueChanged", EventCallback.Factory.Create<string>(this, v => ip2 = v));
                row.AddAttribute(87, "ValueExpression", (Expression<Func<string>>)(() => ip2));
                row.CloseComponent();

                row.OpenComponent<IpAddress>(89);
                row.AddAttribute(90, "style", "width: 11rem; margin-left: 1rem;");
                row.AddAttribute(91, "Value", ip3);
                row.AddAttribute(92, "ValueChanged", EventCallback.Factory.Create<string>(this, v => ip3 = v));
                row.AddAttribute(93, "ValueExpression", (Expression<Func<string>>)(() => ip3));
                row.CloseComponent();

                row.AddMarkupContent(95, "<label class=\"m-form-label\" style=\"width: auto; margin-left: 1rem;\">端口：</label>");
                row.OpenComponent<BootstrapInputNumber<int>>(96);
                row.AddAttribute(97, "style", "width: 5rem;");
                row.AddAttribute(98, "Value", port);
                row.AddAttribute(99, "ValueChanged", EventCallback.Factory.Create<int>(this, v => port = v));
                row.AddAttribute(100, "ValueExpression", (Expression<Func<int>>)(() => port));
                row.CloseComponent();

                // Tests every address that passes IsValidIp, using the current port value, even if
                // it has not been saved.
                row.OpenComponent<Button>(102);
                row.AddAttribute(103, "style", "margin-left: 1rem;");
                row.AddAttribute(104, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TestIp));
                row.AddAttribute(105, "ChildContent", (RenderFragment)(content => content.AddContent(106, "测试地址")));
                row.CloseComponent();

                row.CloseElement();
                row.CloseElement();
            }));
            builder.CloseComponent();

            // Search row; keywords match barcode, SubNo, name or Rem of the products in
            // saleProductMapping.
            builder.OpenComponent<Row>(108);
            builder.AddAttribute(109, "RowType", RowType.Inline);
            builder.AddAttribute(110, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenElement(111, "div");
                row.AddAttribute(112, "class", "m-form-item");
                row.OpenComponent<BootstrapInput<string>>(114);
                row.AddAttribute(115, "style", "width: 15rem;");
                row.AddAttribute(116, "PlaceHolder", "条码、自编码、名称、助记码");
                row.AddAttribute(117, "Value", keywords);
                row.AddAttribute(118, "ValueChanged", EventCallback.Factory.Create<string>(this, v => keywords = v));
                row.AddAttribute(119, "ValueExpression", (Expression<Func<string>>)(() => keywords));
                row.CloseComponent();

                row.OpenComponent<Button>(121);
                row.AddAttribute(122, "style", "margin-left: 1rem;");
                // Searching reloads the stored items, so unsaved table edits are discarded; on a
                // new scale (no EditId) the reload returns at once and the table is left as it is.
                row.AddAttribute(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchProducts));
                row.AddAttribute(124, "ChildContent", (RenderFragment)(content => content.AddContent(125, "搜索")));
                row.CloseComponent();
                row.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// 已选商品列表
        /// </summary>
        /// <param name="builder"></param>
        private void BuildProductTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(127, "div");
            builder.AddAttribute(128, "class", "m-table-wrapper");
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "m-table-container");
            builder.OpenElement(133, "div");
            builder.AddAttribute(134, "class", "m-table-inner");
            builder.OpenElement(136, "table");
            // Column widths for the table; the header below defines the visible column titles.
            builder.AddMarkupContent(138, "<colgroup><col style=\"width: 6%\">"
                + "<col style=\"width: 12%\">"
                + "<col style=\"width: 12%\">"
                + "<col style=\"width: 16%\">"
                + "<col style=\"width: 12%\">"
                + "<col style=\"width: 12%\">"
                + "<col style=\"width: 7%\">"
                + "<col style=\"width: 7%\">"
                + "<col style=\"width: 9%\">"
                + "<col style=\"width: 7%\"></colgroup>");
            builder.AddMarkupContent(139, "<thead><tr><th>序号</th>"
                + "<th>秤内码</th>"
                + "<th>条码</th>"
                + "<th>品名</th>"
                + "<th>自编码</th>"
                + "<th>简称</th>"
                + "<th>零售价</th>"
                + "<th>促销价</th>"
                + "<th>保质期</th>"
                + "<th>称重方式</th>"
                + "<th>单位</th></tr></thead>");
            builder.OpenElement(140, "tbody");
            // The body stays empty when nothing is selected, so no Virtualize component is
            // created.
            if (!selectedProducts.IsNullOrEmpty())
            {
                var index = 1;
                // Pairs each product with its 1-based position, rebuilt on every render; the third
                // product in the list gets Index 3. The counter advances as ToList runs the
                // Select.
                List<(ProductExt Product, int Index)> rows = selectedProducts.Select(t => (t, index++)).ToList();
                // Virtualize renders only the rows near the visible part of the scrolling
                // container.
                builder.OpenComponent<Virtualize<(ProductExt Product, int Index)>>(142);
                builder.AddAttribute(143, "Items", rows);
                builder.AddAttribute(144, "ChildContent", (RenderFragment<(ProductExt Product, int Index)>)(item => row =>
                {
                    row.OpenElement(145, "tr");
                    // Rows are compared by SpecId, so the highlight follows the product even after
                    // the list is rebuilt with new copies.
                    row.AddAttribute(146, "class", currentSelected?.SpecId == item.Product.SpecId ? "selected" : "");
                    row.AddAttribute(147, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectRow(item.Product)));
                    // Keying rows by SpecId lets Blazor keep each row's input bound to the same
                    // product when rows are added or removed; AddProducts skips products whose
                    // SpecId is already listed.
                    row.SetKey(item.Product.SpecId);

                    row.OpenElement(149, "td");
                    row.AddContent(151, item.Index);
                    row.CloseElement();

                    row.OpenElement(153, "td");
                    // Editable scale code; UseInputEvent sends every keystroke through
                    // OnChangeSteelyardCode, which writes the value into the product with this
                    // SpecId.
                    row.OpenComponent<BootstrapInput<string>>(155);
                    row.AddAttribute(156, "type", "number");
                    row.AddAttribute(157, "Value", item.Product.SteelyardCode);
                    row.AddAttribute(158, "UseInputEvent", true);
                    row.AddAttribute(159, "OnValueChanged", (Func<string, Task>)(v => OnChangeSteelyardCode(v, item.Product.SpecId)));
                    row.CloseComponent();
                    row.CloseElement();

                    row.OpenElement(161, "td");
                    row.AddContent(163, item.Product.BarCode);
                    row.CloseElement();

                    row.OpenElement(165, "td");
                    row.AddContent(167, item.Product.Name);
                    row.CloseElement();

                    row.OpenElement(169, "td");
                    row.AddContent(171, item.Product.SubNo);
                    row.CloseElement();

                    row.OpenElement(173, "td");
                    row.AddContent(175, item.Product.ShortName);
                    row.CloseElement();

                    row.OpenElement(177, "td");
                    row.AddContent(179, item.Product.SalePrice);
                    row.CloseElement();

                    row.OpenElement(181, "td");
                    row.AddContent(183, item.Product.SpecialPrice);
                    row.CloseElement();

                    row.OpenElement(185, "td");
                    row.AddContent(187, item.Product.ValidDays);
                    row.CloseElement();

                    row.OpenElement(189, "td");
                    row.AddContent(191, item.Product.WeightWayName);
                    row.CloseElement();

                    row.OpenElement(193, "td");
                    row.AddContent(195, item.Product.UnitName);
                    row.CloseElement();

                    row.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 右侧操作按钮
        /// </summary>
        /// <param name="builder"></param>
        private void BuildActions(RenderTreeBuilder builder)
        {
            // Right column of action buttons; each goes through AddButton with a distinct region
            // sequence.
            builder.OpenElement(197, "div");
            builder.AddAttribute(198, "class", "m-set-main-right");
            // Save and Delete pass IsAsync to the BootstrapBlazor button while their handlers
            // await dialogs and storage.
            AddButton(builder, 200, "保存", Save, true);
            // Delete and Restore need a stored scale, so they appear only once EditId is set.
            if (!string.IsNullOrWhiteSpace(EditId))
            {
                AddButton(builder, 205, "删除条码秤", Delete, true);
            }
            // The same upload dialog handles both modes; the flag chooses a full or incremental
            // transfer.
            AddButton(builder, 210, "全部下传", () => DoUpload(true));
            AddButton(builder, 215, "增量下传", () => DoUpload(false));
            if (!string.IsNullOrWhiteSpace(EditId))
            {
                AddButton(builder, 219, "清除副本", Restore);
            }
            builder.OpenComponent<Divider>(223);
            builder.CloseComponent();
            AddButton(builder, 225, "调价商品", SelectAdjustPriceProduct);
            AddButton(builder, 230, "选择商品", SelectProducts);
            AddButton(builder, 235, "删除商品", DeleteSelected);
            AddButton(builder, 240, "清空", ClearAllSelected);
            builder.CloseElement();
        }

        /// <summary>
        /// OpenRegion gives each button its own sequence space, so the inner numbers 0 to 4 can
        /// repeat across calls while the outer sequence argument must differ per call.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick, bool isAsync = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Button>(0);
            if (isAsync)
            {
                builder.AddAttribute(1, "IsAsync", true);
            }
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(4, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Calls the JavaScript function initTable once, after the first render, when the table
        /// markup is already in the DOM.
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
        /// The product map has to be built first, because InitEditBarCodeSale turns stored items
        /// into table rows through it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Grouping by Id before ToDictionary avoids the duplicate-key exception; when two
            // products share an Id, only the first one is kept.
            saleProductMapping = ProductBusiness.Instance.GetPosCanSaleProduct().Where(t => t.WeightFlag == 1).GroupBy(g => g.Id).ToDictionary(k => k.Key, v => v.FirstOrDefault());
            if (!string.IsNullOrWhiteSpace(EditId))
            {
                await InitEditBarCodeSale();
            }
            else
            {
                InitDefaultBarcodeScale();
            }
        }
        /// <summary>
        /// 搜索
        /// </summary>
        /// <returns></returns>
        private async Task SearchProducts()
        {
            // Reuses the full edit load, so the keyword filter is applied to freshly read stored
            // items.
            await InitEditBarCodeSale();
        }
        /// <summary>
        /// Only records the selection; the event callback's re-render then applies the highlight.
        /// </summary>
        private Task OnSelectRow(ProductExt product)
        {
            currentSelected = product;
            return Task.CompletedTask;
        }
        /// <summary>
        /// 初始化默认配置
        /// </summary>
        private void InitDefaultBarcodeScale()
        {
            // A new entity with the field defaults copied in; name and addresses stay unset until
            // Save fills them.
            barcodeScale = new BarcodeScaleItem();
            barcodeScale.BrandName = scaleBrand;
            barcodeScale.EnableHotKey = enableHotKey ? 1 : 0;
            barcodeScale.EnableFillScaleCode = autoFillSteelyardCode ? 1 : 0;
            barcodeScale.EnableDownloadPromotionPrice = dowProPromoPrice ? 1 : 0;
            barcodeScale.Port = port.ToString();
        }
        /// <summary>
        /// 初始化修改的数据
        /// </summary>
        /// <returns></returns>
        private async Task InitEditBarCodeSale()
        {
            // A new scale has nothing stored to load.
            if (string.IsNullOrWhiteSpace(EditId))
            {
                return;
            }
            // Reads all scales and picks the one with this Id; if none matches, the page falls
            // back to a default new scale.
            barcodeScale = (await BarcodeScaleBusiness.Instance.List()).Find(t => t.Id == EditId);
            if (barcodeScale == null)
            {
                InitDefaultBarcodeScale();
                return;
            }
            else
            {
                // Clearing before the reload keeps repeated searches or restores from piling up
                // rows or hidden items.
                currentSelected = null;
                selectedProducts.Clear();
                hiddenItems.Clear();
                // Stored items are read again on every call, so Restore and Search both start from
                // the saved state.
                barCodeItems = await BarcodeScaleBusiness.Instance.ListItems(barcodeScale);
                if (!barCodeItems.IsNullOrEmpty())
                {
                    // Substring match on barcode, SubNo, name and Rem; string.Contains is ordinal
                    // and case-sensitive, so keyword "12" matches barcode "6901234" but "ab" does
                    // not match "AB".
                    if (!string.IsNullOrWhiteSpace(keywords))
                    {
                        List<string> producIds = saleProductMapping.Where(t => (!string.IsNullOrWhiteSpace(t.Value.BarCode) && t.Value.BarCode.Contains(keywords)) ||
                           (!string.IsNullOrWhiteSpace(t.Value.SubNo) && t.Value.SubNo.Contains(keywords)) ||
                           (!string.IsNullOrWhiteSpace(t.Value.Name) && t.Value.Name.Contains(keywords)) ||
                           (!string.IsNullOrWhiteSpace(t.Value.Rem) && t.Value.Rem.Contains(keywords))).Select(t => t.Value.Id).ToList();
                        // allItems keeps the full list so the items left out by the filter can be
                        // kept in hiddenItems.
                        var allItems = barCodeItems;
                        barCodeItems = barCodeItems.FindAll(x => producIds.Contains(x.ProductId));
                        hiddenItems = allItems.Except(barCodeItems).ToList();
                    }
                    // Items whose product is no longer in saleProductMapping are skipped; they end
                    // up in neither selectedProducts nor hiddenItems, so the next Save writes no
                    // record for them.
                    foreach (var item in barCodeItems)
                    {
                        if (saleProductMapping.ContainsKey(item.ProductId))
                        {
                            // Only one row is made per product Id, even if several stored items
                            // point to that product.
                            if (!selectedProducts.Exists(t => t.Id == item.ProductId))
                            {
                                // A deep copy keeps saleProductMapping unchanged, because Save
                                // compares the row's code against the mapping's code to set
                                // HandCodeFlag.
                                var product = ObjectCopyUtil.DeepCloneByEmit(saleProductMapping[item.ProductId]);
                                // HandCodeFlag 1 marks a code the user typed in, which is put back
                                // here; otherwise the product's current SteelyardCode is shown.
                                if (item.HandCodeFlag == 1)
                                {
                                    product.SteelyardCode = item.SteelyardCode;
                                }
                                selectedProducts.Add(product);
                            }
                        }
                    }
                }
                // Form fields are filled from the stored entity only when it was found,
                // overwriting whatever the user had changed.
                port = barcodeScale.Port.ToInt(4100);
                name = barcodeScale.Name;
                scaleBrand = barcodeScale.BrandName;
                enableHotKey = barcodeScale.EnableHotKey == 1;
                autoFillSteelyardCode = barcodeScale.EnableFillScaleCode == 1;
                dowProPromoPrice = barcodeScale.EnableDownloadPromotionPrice == 1;
                var ips = barcodeScale.IpAddress?.Split(",", StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
                if (ips.Length > 0)
                {
                    ip1 = ips[0];
                }
                if (ips.Length > 1)
                {
                    ip2 = ips[1];
                }
                if (ips.Length > 2)
                {
                    ip3 = ips[2];
                }
            }
        }
        /// <summary>
        /// 还原
        /// </summary>
        /// <returns></returns>
        private async Task Restore()
        {
            // After confirmation, reloads the saved scale and its items, discarding unsaved edits
            // to the form and the table.
            if (await AlertDialog.ShowConfirm("确定还原当前修改吗？", "操作提示") != DialogResult.Yes)
            {
                return;
            }
            await InitEditBarCodeSale();
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        private async Task Save()
        {
            // Checks run in order (brand, then name, then addresses), and the first failure shows
            // its message and stops.
            if (string.IsNullOrWhiteSpace(scaleBrand))
            {
                await AlertDialog.ShowErrorMessage("请选择品牌");
                return;
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                await AlertDialog.ShowErrorMessage("请输入条码秤名称");
                return;
            }
            var ipDic = new List<string>();
            if (IsValidIp(ip1))
            {
                ipDic.Add(ip1);
            }
            if (IsValidIp(ip2))
            {
                ipDic.Add(ip2);
            }
            if (IsValidIp(ip3))
            {
                ipDic.Add(ip3);
            }
            if (ipDic.Count == 0)
            {
                await AlertDialog.ShowErrorMessage("请输入正确的IP地址");
                return;
            }
            // The entity is updated before the item checks inside Invoke, so it keeps these values
            // even if a duplicate or missing product stops the save.
            barcodeScale.Name = name;
            barcodeScale.IpAddress = string.Join(",", ipDic);
            barcodeScale.BrandName = scaleBrand;
            barcodeScale.EnableHotKey = enableHotKey ? 1 : 0;
            barcodeScale.EnableFillScaleCode = autoFillSteelyardCode ? 1 : 0;
            barcodeScale.EnableDownloadPromotionPrice = dowProPromoPrice ? 1 : 0;
            barcodeScale.Port = port.ToString();
            await Invoke(async () =>
            {
                // Blank codes are ignored; if two rows both use code "123", the count is 2 and the
                // MessageException names 123 before BarcodeScaleBusiness.Save is reached.
                var repet = selectedProducts.Where(t => !string.IsNullOrWhiteSpace(t.SteelyardCode)).GroupBy(g => g.SteelyardCode).ToDictionary(k => k.Key, v => v.Count());
                foreach (var item in repet.Keys)
                {
                    if (repet[item] > 1)
                    {
                        throw new MessageException($"当前编辑的秤内码【{item}】存在重复");
                    }
                }
                // Builds one new item record per selected row, with a fresh snowflake Id and the
                // current worker and time.
                var barItems = selectedProducts.Select(t =>
                {
                    // A product missing from the map triggers a single reload of saleable weighed
                    // products; if it is still missing, the save stops with a message naming the
                    // product.
                    if (!saleProductMapping.ContainsKey(t.Id))
                    {
                        saleProductMapping.Clear();
                        saleProductMapping = ProductBusiness.Instance.GetPosCanSaleProduct().Where(t => t.WeightFlag == 1).GroupBy(g => g.Id).ToDictionary(k => k.Key, v => v.FirstOrDefault());
                        if (!saleProductMapping.ContainsKey(t.Id))
                        {
                            throw new MessageException("商品[" + t.Name + "]不存在");
                        }
                    }
                    // The previous record with the same SpecId decides TransCount: it is carried
                    // over only when code, name, price, weigh mode, valid days, barcode and unit
                    // are all unchanged, and it becomes 0 for new rows or any change. HandCodeFlag
                    // is 1 when the row's code differs from the product's own code, for example
                    // "88" against "10023".
                    var entity = barCodeItems.Find(b => b.SpecId == t.SpecId);
                    return new BarcodeScaleItemProduct
                    {
                        BarCode = t.BarCode,
                        CreateDate = DateTime.Now.ToDateTimeString(),
                        CreateUser = BusinessConsts.Worker.Name,
                        HandCodeFlag = (t.SteelyardCode != saleProductMapping[t.Id].SteelyardCode) ? 1 : 0,
                        Id = SnowFlakeUtil.GetIdStr(),
                        ModifyDate = DateTime.Now.ToDateTimeString(),
                        ModifyUser = BusinessConsts.Worker.Name,
                        Name = t.Name,
                        ProductId = t.Id,
                        ScaleItemId = barcodeScale.Id,
                        ShortName = t.ShortName,
                        SpecId = t.SpecId,
                        SteelyardCode = t.SteelyardCode,
                        TenantId = t.TenantId,
                        TransCount = entity == null
                        || entity.SteelyardCode != t.SteelyardCode
                        || entity.Name != t.Name
                        || entity.TransPrice != t.SalePrice
                        || entity.WeightWay != t.WeightFlag
                        || entity.ValidDays != t.ValidDays
                        || entity.BarCode != t.BarCode
                        || entity.UnitName != t.UnitName
    ? 0
                        : entity.TransCount,
                        TransPrice = t.SalePrice,
                        UnitName = t.UnitName,
                        ValidDays = t.ValidDays,
                        WeightWay = t.WeightWay
                    };
                }).ToList();
                // Items hidden by the search are appended unchanged unless a selected row already
                // has their SpecId.
                barItems.AddRange(hiddenItems.Where(h => !barItems.Exists(b => b.SpecId == h.SpecId)).ToList());
                // Stores the entity and the full item list; EditId then takes the entity Id so the
                // edit-only buttons show.
                await BarcodeScaleBusiness.Instance.Save(barcodeScale, barItems);
                EditId = barcodeScale.Id;
                await AlertDialog.ShowInfoMessage("保存成功！");
                StateHasChanged();
            });
        }

        /// <summary>
        /// 修改编码
        /// </summary>
        /// <param name="steelyardCode"></param>
        /// <param name="specId"></param>
        /// <returns></returns>
        private Task OnChangeSteelyardCode(string steelyardCode, string specId)
        {
            // Looks the row up by SpecId; a code for a row that no longer exists is ignored.
            var prodcut = selectedProducts.Find(t => t.SpecId == specId);
            if (prodcut != null)
            {
                prodcut.SteelyardCode = steelyardCode;
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        private async Task Delete()
        {
            // Asks for confirmation, shows a loading overlay around the delete, then returns to
            // the list page without a full page reload.
            if (await AlertDialog.ShowConfirm("确定要删除吗？", "操作提示") != DialogResult.Yes)
            {
                return;
            }
            await AlertDialog.ShowLoading("正在删除中...");
            await BarcodeScaleBusiness.Instance.Delete(barcodeScale);
            await AlertDialog.ClosingLoading();
            navigationManager.NavigateTo("setting-barcodescale-index", false);
        }
        /// <summary>
        /// 选择调价单
        /// </summary>
        /// <returns></returns>
        private async Task SelectAdjustPriceProduct()
        {
            // The dialog returns the chosen adjustment tickets; a null or empty result does
            // nothing.
            List<AdjustPriceTicketResponse> tickets = await AlertDialog.ShowDialog<BarcodeScaleImportAdjustPriceDialog, List<AdjustPriceTicketResponse>>(new DialogCompOption()
            {
                Title = "选择调价单",
                Size = BootstrapBlazor.Components.Size.Large
            });
            if (!tickets.IsNullOrEmpty())
            {
                await AlertDialog.ShowLoading("加载调价单商品明细，请稍候...");
                await Invoke(async () =>
                {
                    var products = new List<ProductExt>();
                    foreach (var ticket in tickets)
                    {
                        // Reads only the first page of 1000 detail lines per ticket, so lines
                        // beyond the 1000th are not added.
                        var details = (await new DALLALIN.RENRIRA.Android.Business.Apis.AdjustPriceApi().TicketDetailList(ticket.Id, 1, 1000)).ListData;
                        // Keeps lines whose product is in the map and weighed; each line becomes a
                        // fresh copy of that product.
                        foreach (var item in details.Where(t => saleProductMapping.ContainsKey(t.ProductId) && saleProductMapping[t.ProductId].WeightFlag == 1).ToList())
                        {
                            var product = ObjectCopyUtil.DeepCloneByEmit(saleProductMapping[item.ProductId]);
                            product.BatchPrice = item.NewBatchPrice;
                            // A type containing "salePrice" is checked first and takes the new
                            // sale price, then "vipPrice" takes the new VIP price, and any other
                            // type falls back to the new sale price.
                            if (ticket.Type.Contains("salePrice"))
                            {
                                product.SalePrice = item.NewSalePrice;
                            }
                            else if (ticket.Type.Contains("vipPrice"))
                            {
                                product.SalePrice = item.NewVipPrice;
                            }
                            else
                            {
                                product.SalePrice = item.NewSalePrice;
                            }
                            products.Add(product);
                        }
                    }
                    if (!products.IsNullOrEmpty())
                    {
                        // AddProducts skips products already listed by SpecId, so existing rows
                        // keep their old prices.
                        AddProducts(products);
                    }
                }, null, () => AlertDialog.ClosingLoading());
                StateHasChanged();
            }
        }
        /// <summary>
        /// 选择商品
        /// </summary>
        /// <returns></returns>
        private async Task SelectProducts()
        {
            // The dialog is limited to weighed products and hands back its choice through
            // OnSelectedResult instead of a return value.
            await AlertDialog.ShowDialog<SelectProductDialog, DialogResult>(new DialogCompOption()
            {
                Title = "选择商品",
                Size = BootstrapBlazor.Components.Size.ExtraLarge,
                ComponentParamters = new Dictionary<string, object>() {
                { "IsSelectSpecProduct",false},
                { "IsWeightProdct",true},
                {"OnSelectedResult",EventCallback.Factory.Create<List<ProductExt>>(this, (products) =>
                    {
                        AddProducts(products);
                        StateHasChanged();
                        return Task.CompletedTask;
                    })
                }
            }
            });
        }
        /// <summary>
        /// 添加商品
        /// </summary>
        /// <param name="products"></param>
        private void AddProducts(List<ProductExt> products)
        {
            // Copies each new product, fills its scale code if enabled, and appends it; products
            // whose SpecId is already listed are skipped, so adding the same list twice adds
            // nothing.
            foreach (var product in products)
            {
                if (!selectedProducts.Exists(t => t.SpecId == product.SpecId))
                {
                    var entity = ObjectCopyUtil.DeepCloneByEmit(product);
                    AutoFillSteelyardCode(entity);
                    selectedProducts.Add(entity);
                }
            }
        }
        /// <summary>
        /// 自动填充秤内码
        /// </summary>
        /// <param name="product"></param>
        private void AutoFillSteelyardCode(ProductExt product)
        {
            // Runs only for a blank code with auto-fill on. Leading zeros are stripped, and
            // barcodes of 6 or more digits take the last 5: "0002101234567" becomes "2101234567"
            // and then "34567". If the last five are "00000", the first five are used, so
            // "1234500000" gives "12345". Leading zeros are then stripped again ("01234" becomes
            // "1234"). Shorter barcodes are used whole, and a null barcode gives an empty code.
            if (string.IsNullOrWhiteSpace(product.SteelyardCode) && autoFillSteelyardCode)
            {
                var regex = new Regex("^0+");
                var length = 5; //默认测试长度5
                var barcode = regex.Replace(product.BarCode ?? "", "");
                if (barcode.Length >= length + 1)
                {
                    product.SteelyardCode = barcode.Substring(barcode.Length - length, length);
                    if (product.SteelyardCode.Equals("00000"))
                    {
                        product.SteelyardCode = barcode.Substring(0, length);
                    }
                    product.SteelyardCode = regex.Replace(product.SteelyardCode, "");
                }
                else
                {
                    product.SteelyardCode = barcode;
                }
            }
        }
        /// <summary>
        /// 移除商品
        /// </summary>
        /// <returns></returns>
        private async Task DeleteSelected()
        {
            // Removes every row sharing the selected product Id; currentSelected is not cleared
            // afterwards.
            if (currentSelected == null)
            {
                await AlertDialog.ShowErrorMessage("请选择要删除的商品");
                return;
            }
            selectedProducts.RemoveAll(t => t.Id == currentSelected.Id);
        }
        /// <summary>
        /// 清空所有已选中的商品
        /// </summary>
        /// <returns></returns>
        private async Task ClearAllSelected()
        {
            if (await AlertDialog.ShowConfirm("确定要清空已选商品吗？", "操作提示") != DialogResult.Yes)
            {
                return;
            }
            // Only empties the table; stored items change on the next Save, which still appends
            // any search-hidden items.
            selectedProducts.Clear();
        }
        /// <summary>
        /// 测试是否能连接ip
        /// </summary>
        /// <returns></returns>
        private async Task TestIp()
        {
            // Shows an error when no address is valid but still continues, and every valid address
            // is then tested in turn with the same port, each reporting its own result.
            if (!IsValidIp(ip1) && !IsValidIp(ip2) && !IsValidIp(ip3))
            {
                await AlertDialog.ShowErrorMessage("请至少输入一个正确的IP地址");
            }
            if (IsValidIp(ip1))
            {
                await AlertDialog.ShowLoading("正在测试[" + ip1 + "]");
                if (await BarcodeScaleBusiness.TestBarCodeScaleIp(ip1, port))
                {
                    await AlertDialog.ShowInfoMessage("[" + ip1 + "]连接正常");
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("无法连接[" + ip1 + "]");
                }
            }
            if (IsValidIp(ip2))
            {
                await AlertDialog.ShowLoading("正在测试[" + ip2 + "]");
                if (await BarcodeScaleBusiness.TestBarCodeScaleIp(ip2, port))
                {
                    await AlertDialog.ShowInfoMessage("[" + ip2 + "]连接正常");
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("无法连接[" + ip2 + "]");
                }
            }
            if (IsValidIp(ip3))
            {
                await AlertDialog.ShowLoading("正在测试[" + ip3 + "]");
                if (await BarcodeScaleBusiness.TestBarCodeScaleIp(ip3, port))
                {
                    await AlertDialog.ShowInfoMessage("[" + ip3 + "]连接正常");
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("无法连接[" + ip3 + "]");
                }
            }
            // One overlay close at the end covers the loading messages opened for each tested
            // address.
            await AlertDialog.ClosingLoading();
        }
        /// <summary>
        /// 验证ip地址是否正确
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool IsValidIp(string str)
        {
            try
            {
                if (str.IsNullOrWhiteSpace())
                {
                    return false;
                }
                // Only addresses starting with "192.168." (or this machine, 127.*) are accepted.
                // After that prefix check, IPAddress.TryParse must also succeed. Null, blank and
                // any exception all give false.
                if (!str.StartsWith("192.168.") && !str.StartsWith("127."))
                {
                    return false;
                }
                if (IPAddress.TryParse(str, out var _))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// 下传
        /// </summary>
        /// <param name="all">是否全部下传</param>
        /// <returns></returns>
        private async Task DoUpload(bool all)
        {
            // Upload needs a stored scale Id, so a new scale must be saved first.
            if (barcodeScale.Id.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("请选保存！");
                return;
            }
            if (await AlertDialog.ShowConfirm("确定要下传吗？", "操作提示") != DialogResult.Yes)
            {
                return;
            }
            // The upload dialog gets a one-scale list and the full or incremental flag, and
            // performs the transfer itself.
            var parameters = new Dictionary<string, object> { { "BarcodeScales", new List<BarcodeScaleItem>() { barcodeScale } }, { "IsAllUpload", all } };
            await AlertDialog.ShowDialog<BarcodeScaleUploadDialog, DialogResult>(new DialogCompOption()
            {
                Title = "数据下传",
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = parameters
            });
        }
    }
}
