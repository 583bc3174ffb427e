/*
 * Renders the interface settings page for product display and category visibility, building its
 * component tree in code rather than markup. OnInitializedAsync calls BindUI, which fills the
 * private fields from the cached global configuration, and the form controls are bound to those
 * fields through Value/ValueChanged pairs, so edits only change page state until the save button
 * runs OnSave. The category table shows categorys, a filtered view of allCategorys that
 * SearchCategory builds from the selected tree node and the search keyword. selectedCategorys
 * holds the chosen category ids separately from that filter. OnSave turns the fields into Config
 * entities, saves them in two groups (productStyle first, CategorySettingGroup second), then shows
 * a confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    /// <summary>
    /// The page answers at /setting-uistyle; the header's back navigation points to setting-index.
    /// </summary>
    [Route("/setting-uistyle")]
    public class UIStyleSetting : BasePage
    {
        /// <summary>
        /// Master switch for the product sub-form: it decides whether the sub-form is rendered and
        /// whether OnSave writes ProductStyleParameter.
        /// </summary>
        private bool productStyleEnable;
        /// <summary>
        /// Holds an ImageType name; it stays null unless BindUI loads a saved parameter.
        /// </summary>
        private string imageStyle;
        /// <summary>
        /// These six flags are stored as 1 or 0 in ProductStyleParam, and BindUI treats only 1 as
        /// true.
        /// </summary>
        private bool hidePrice;
        private bool showBarcode;
        private bool showUsejin;
        private bool showWeight;
        private bool showUnit;
        private bool showPicture;
        /// <summary>
        /// Master switch for the category part; OnSave writes CategorySettingShowIds only while it
        /// is on.
        /// </summary>
        private bool categorySettingEnable;
        private bool categorySalesEnable;
        /// <summary>
        /// Search text bound to the Search box; SearchCategory reads it from here, not from the
        /// OnSearch argument.
        /// </summary>
        private string keyword;
        /// <summary>
        /// Tree node last selected through TreeView's ValueChanged; used as the tree filter when a
        /// search runs.
        /// </summary>
        private TreeData selectedTreeData;

        /// <summary>
        /// The defaults below remain when no saved ProductStyleParameter exists or it deserializes
        /// to null.
        /// </summary>
        private string fontStyle = SystemFont.大字.ToStr();
        private int rows = 5;
        private int columns = 5;
        /// <summary>
        /// Holds an enum name, matching the RadioList item values produced by GetEnumItems, so
        /// OnSave can parse it back.
        /// </summary>
        private string productOrderByType = ProductOrderByType.PriceAsc.ToStr();
        /// <summary>
        /// Nodes for the category TreeView, built in BindUI.
        /// </summary>
        private List<TreeViewItem<TreeData>> productCategory = new List<TreeViewItem<TreeData>>();
        /// <summary>
        /// Rows currently shown in the table; BindUI points it at allCategorys and SearchCategory
        /// replaces it with filtered lists.
        /// </summary>
        private List<ProductCategory> categorys = new List<ProductCategory>();
        /// <summary>
        /// Ids of the categories to show, kept apart from the current filter so rows hidden by a
        /// search keep their state.
        /// </summary>
        private List<string> selectedCategorys = new List<string>();

        /// <summary>
        /// Full category list that every filter in SearchCategory starts from; it is never
        /// reassigned after BindUI.
        /// </summary>
        private List<ProductCategory> allCategorys = new List<ProductCategory>();

        [Inject]
        private AlertDialog AlertDialog { get; set; }
        [Inject]
        private BusinessDataService businessDataService { get; set; }

        /// <summary>
        /// Sequence numbers identify each frame's position in the source so Blazor's diff can match
        /// frames between renders; they must stay constant per call site, and each RenderFragment
        /// lambda starts its own numbering at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(0);
                header.AddAttribute(1, "Url", "setting-index");
                header.AddAttribute(2, "Title", "界面设置");
                header.CloseComponent();
            }));
            // BuildMain runs each time Layout renders its Main fragment.
            builder.AddAttribute(2, "Main", (RenderFragment)BuildMain);
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out a left form with a product section and a category section, and a right column
        /// with the save button; each Open must match one Close, and the closes after each
        /// conditional block must stay in step with the opens inside it.
        /// </summary>
        private void BuildMain(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-set-main");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-set-main-left m-set-form m-form");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-set-form-item");
            builder.AddMarkupContent(6, "<div class=\"m-set-form-label\">商品设置 </div>");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-set-form-control");
            // Each helper receives the current value, a setter that writes the field, and the
            // expression identifying the bound field.
            BuildCheckboxItem(builder, 9, "启用商品设置", productStyleEnable, v => productStyleEnable = v, () => productStyleEnable);
            // The sub-form is rendered only while enabled; hiding it keeps the field values, so
            // switching it back on shows them unchanged.
            if (productStyleEnable)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "set-sub-form");
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "set-sub-form-left");
                // The helpers open a region at the given sequence, so the numbers inside each
                // helper restart at 0 without clashing with this method's numbers.
                BuildSelectItem(builder, 14, "商品字体样式： ", typeof(SystemFont), fontStyle, v => fontStyle = v, () => fontStyle);
                BuildSelectItem(builder, 15, "图片显示方式： ", typeof(ImageType), imageStyle, v => imageStyle = v, () => imageStyle);
                BuildNumberItem(builder, 16, "商品显示行数： ", rows, v => rows = v, () => rows);
                BuildNumberItem(builder, 17, "每行显示数量： ", columns, v => columns = v, () => columns);
                builder.CloseElement();
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "set-sub-form-right");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "style", "float: left;");
                BuildCheckboxItem(builder, 22, "不显示商品价格", hidePrice, v => hidePrice = v, () => hidePrice);
                BuildCheckboxItem(builder, 23, "显示商品条码", showBarcode, v => showBarcode = v, () => showBarcode);
                BuildCheckboxItem(builder, 24, "称重商品显示市斤价格", showUsejin, v => showUsejin = v, () => showUsejin);
                BuildCheckboxItem(builder, 25, "点单界面只显示称重商品", showWeight, v => showWeight = v, () => showWeight);
                BuildCheckboxItem(builder, 26, "显示商品单位", showUnit, v => showUnit = v, () => showUnit);
                BuildCheckboxItem(builder, 27, "显示商品图片", showPicture, v => showPicture = v, () => showPicture);
                builder.CloseElement();
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "style", "float: left; margin-left: 1rem;");
                builder.OpenComponent<GroupBox>(30);
                builder.AddAttribute(31, "Title", "商品排序设置");
                builder.AddAttribute(32, "style", "width: 16.25rem;");
                builder.AddAttribute(33, "ChildContent", (RenderFragment)(content =>
                {
                    // Numbering restarts at 0 because this content is a separate RenderFragment.
                    content.OpenComponent<RadioList<string>>(0);
                    content.AddAttribute(1, "Items", GetEnumItems(typeof(ProductOrderByType)));
                    content.AddAttribute(2, "Value", productOrderByType);
                    // Picking a radio item stores its enum name in productOrderByType.
                    content.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, v => productOrderByType = v));
                    content.AddAttribute(4, "ValueExpression", (Expression<Func<string>>)(() => productOrderByType));
                    content.CloseComponent();
                }));
                builder.CloseComponent();
                // These closes end the floated div, set-sub-form-right and set-sub-form, in that
                // order.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes m-set-form-control and m-set-form-item of the product section.
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "m-set-form-item");
            builder.AddMarkupContent(36, "<div class=\"m-set-form-label\">类别设置 </div>");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "m-set-form-control");
            BuildCheckboxItem(builder, 39, "启用类别设置", categorySettingEnable, v => categorySettingEnable = v, () => categorySettingEnable);
            if (categorySettingEnable)
            {
                // This flag is saved on every OnSave whether or not the section is shown.
                BuildCheckboxItem(builder, 40, "不显示的类别，不允许销售", categorySalesEnable, v => categorySalesEnable = v, () => categorySalesEnable);
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "m-set-form-sub-item");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "tree-table");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "tree-wrap");
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "tree-inner");
                builder.OpenComponent<TreeView<TreeData>>(49);
                builder.AddAttribute(50, "Items", productCategory);
                // A clicked node is passed straight to SearchCategory, which filters on it;
                // selectedTreeData is updated separately through ValueChanged.
                builder.AddAttribute(51, "OnTreeItemClickAsync", new Func<TreeViewItem<TreeData>, Task>(SearchCategory));
                // Child nodes come from the static BusinessDataService.OnCategoryExpandNodeAsync,
                // not from the injected instance.
                builder.AddAttribute(52, "OnQueryAsync", new Func<TreeViewItem<TreeData>, Task<IEnumerable<TreeViewItem<TreeData>>>>(BusinessDataService.OnCategoryExpandNodeAsync));
                builder.AddAttribute(53, "Value", selectedTreeData);
                builder.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<TreeData>(this, v => selectedTreeData = v));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "table-wrap");
                builder.OpenComponent<Search>(57);
                builder.AddAttribute(58, "IsAutoFocus", false);
                builder.AddAttribute(59, "PlaceHolder", "类别名称、类别编号");
                // The argument k is ignored: passing null makes SearchCategory take the node from
                // selectedTreeData and the text from keyword.
                builder.AddAttribute(60, "OnSearch", new Func<string, Task>(k => SearchCategory(null)));
                builder.AddAttribute(61, "ShowClearButton", true);
                builder.AddAttribute(62, "IsSelectAllTextOnFocus", false);
                builder.AddAttribute(63, "Value", keyword);
                builder.AddAttribute(64, "ValueChanged", EventCallback.Factory.Create<string>(this, v => keyword = v));
                builder.AddAttribute(65, "ValueExpression", (Expression<Func<string>>)(() => keyword));
                builder.CloseComponent();
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "m-fixed-header-table");
                builder.AddAttribute(68, "style", "height: calc(100% - 3.1875rem); margin-top: 1rem; ");
                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "m-table-head");
                builder.OpenElement(71, "table");
                builder.OpenElement(72, "thead");
                builder.OpenElement(73, "tr");
                builder.OpenElement(74, "th");
                builder.AddAttribute(75, "width", "15%");
                builder.OpenComponent<Checkbox<bool>>(76);
                builder.AddAttribute(77, "style", "height: 2.5rem; line-height: 2.5rem;");
                // IsSelectAll is evaluated on each render, so the header box reflects the rows
                // currently shown; with no rows it reports true, since TrueForAll over an empty
                // list is true.
                builder.AddAttribute(78, "Value", IsSelectAll());
                builder.AddAttribute(79, "OnValueChanged", new Func<bool, Task>(cv => SelectAll(cv)));
                builder.AddAttribute(80, "ShowAfterLabel", true);
                builder.AddAttribute(81, "DisplayText", "全选/反选");
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(82, "<th width=\"20%\">编码</th>");
                builder.AddMarkupContent(83, "<th width=\"65%\">名称</th>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(84, "div");
                builder.AddAttribute(85, "class", "m-table-body");
                builder.OpenElement(86, "table");
                // 数据行
                builder.OpenElement(87, "tbody");
                // With no rows the Virtualize component is not created and tbody stays empty.
                if (!categorys.IsNullOrEmpty())
                {
                    // Virtualize renders only the rows in view, taking them from categorys; the
                    // list passed here changes whenever SearchCategory filters.
                    builder.OpenComponent<Virtualize<ProductCategory>>(88);
                    builder.AddAttribute(89, "Items", categorys);
                    builder.AddAttribute(90, "ChildContent", (RenderFragment<ProductCategory>)(item => row =>
                    {
                        row.OpenElement(0, "tr");
                        // The key ties each row to its category id, so when the filter changes a
                        // row's checkbox component moves with its category instead of being reused
                        // by position.
                        row.SetKey(item.Id);
                        row.OpenElement(1, "td");
                        row.AddAttribute(2, "width", "15%");
                        row.OpenComponent<Checkbox<bool>>(3);
                        // The checked state is recomputed from selectedCategorys on each render
                        // rather than held by the checkbox.
                        row.AddAttribute(4, "Value", IsSelected(item));
                        row.AddAttribute(5, "OnValueChanged", new Func<bool, Task>(cv => ChangeSelectedCategory(item, cv)));
                        row.CloseComponent();
                        row.CloseElement();
                        row.OpenElement(6, "td");
                        row.AddAttribute(7, "width", "20%");
                        row.AddContent(8, item.Code);
                        row.CloseElement();
                        row.OpenElement(9, "td");
                        row.AddAttribute(10, "width", "65%");
                        row.AddContent(11, item.Name);
                        row.CloseElement();
                        row.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                // These closes end tbody, table, m-table-body, m-fixed-header-table, table-wrap,
                // tree-table and m-set-form-sub-item.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes m-set-form-control and m-set-form-item of the category section, then the left
            // column.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "m-set-main-right");
            builder.OpenComponent<Button>(93);
            builder.AddAttribute(94, "Color", Color.Primary);
            builder.AddAttribute(95, "IsAsync", true);
            builder.AddAttribute(96, "Size", Size.Large);
            // OnSave is awaited by the button, so it covers both config saves and the confirmation
            // dialog.
            builder.AddAttribute(97, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSave));
            builder.AddAttribute(98, "ChildContent", (RenderFragment)(content => content.AddContent(0, "保存")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps a labelled Checkbox in a form row; the region keeps its inner sequence numbers
        /// apart from the caller's, so the helper can be called many times with one caller sequence
        /// each.
        /// </summary>
        private void BuildCheckboxItem(RenderTreeBuilder builder, int sequence, string displayText, bool value, Action<bool> valueChanged, Expression<Func<bool>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-set-form-sub-item");
            builder.OpenComponent<Checkbox<bool>>(2);
            builder.AddAttribute(3, "Class", "m-form-checkbox");
            builder.AddAttribute(4, "DisplayText", displayText);
            builder.AddAttribute(5, "ShowAfterLabel", true);
            builder.AddAttribute(6, "Value", value);
            // Creating the callback with this as receiver makes the page re-render after the
            // setter runs.
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<bool>(this, valueChanged));
            builder.AddAttribute(8, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a labelled Select whose options are the names of enumType, so the bound string
        /// holds an enum name.
        /// </summary>
        private void BuildSelectItem(RenderTreeBuilder builder, int sequence, string label, Type enumType, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-set-form-sub-item");
            builder.AddMarkupContent(2, $"<label>{label}</label>");
            builder.OpenComponent<Select<string>>(3);
            builder.AddAttribute(4, "Items", GetEnumItems(enumType));
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a labelled numeric input with plus and minus arrows; Max and Min are passed as
        /// the strings "20" and "2".
        /// </summary>
        private void BuildNumberItem(RenderTreeBuilder builder, int sequence, string label, int value, Action<int> valueChanged, Expression<Func<int>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-set-form-sub-item");
            builder.AddMarkupContent(2, $"<label>{label}</label>");
            builder.OpenComponent<BootstrapInputNumber<int>>(3);
            builder.AddAttribute(4, "ShowArrow", true);
            builder.AddAttribute(5, "ArrowDownIcon", "fa-solid fa-minus");
            builder.AddAttribute(6, "ArrowUpIcon", "fa-solid fa-plus");
            builder.AddAttribute(7, "Max", "20");
            builder.AddAttribute(8, "Min", "2");
            builder.AddAttribute(9, "Value", value);
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<int>(this, valueChanged));
            builder.AddAttribute(11, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Maps each enum name to an item whose Text and Value are both that name; for example the
        /// member PriceAsc becomes Text and Value "PriceAsc". Enum.GetNames lists names in order of
        /// their underlying values.
        /// </summary>
        private static IEnumerable<SelectedItem> GetEnumItems(Type enumType)
        {
            return Enum.GetNames(enumType).Select(t => new SelectedItem() { Text = t.ToString(), Value = t.ToString() });
        }

        /// <summary>
        /// BindUI completes without yielding, so the loaded field values are already in place when
        /// the page first renders.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await BindUI();
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// Reads every setting from BusinessDataCache.Cache; the only await is on a completed task,
        /// so the method finishes synchronously.
        /// </summary>
        private async Task BindUI()
        {
            productStyleEnable = BusinessDataCache.Cache.GlobalConfigBoolValue("ProductStyleEnable", false);
            var productStyleConfig = BusinessDataCache.Cache.GlobalConfigStringValue("ProductStyleParameter");
            // A blank parameter, or one that deserializes to null, leaves the field defaults in
            // place, and imageStyle then stays null.
            if(!string.IsNullOrWhiteSpace(productStyleConfig))
            {
                var productStyle = JsonUtils.Deserialize<ProductStyleParam>(productStyleConfig);
                if(productStyle is not null)
                {
                    fontStyle = productStyle.Font.ToString();
                    imageStyle = productStyle.ShowPictureType.ToString();
                    columns = productStyle.Columns.ToString().ToInt(4);
                    rows = productStyle.Rows.ToString().ToInt(4);
                    // Integer flags map to true only when equal to 1; for example HidePrice 0 or 2
                    // both give false.
                    hidePrice = productStyle.HidePrice == 1;
                    showBarcode = productStyle.ShowBarcode == 1;
                    showUsejin = productStyle.ShowUsejin == 1;
                    showWeight = productStyle.ShowWeight == 1;
                    showUnit = productStyle.ShowUnit == 1;
                    showPicture = productStyle.ShowPicture == 1;
                    // The enum value is stored by name, the same form the RadioList items use.
                    productOrderByType = productStyle.ProductSortType.ToString();
                }
            }
            categorySettingEnable = BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySettingEnable", false);
            categorySalesEnable = BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySalesEnable", false);
            // Tree nodes come from BuilderCategoryNodes called with an empty string.
            productCategory = businessDataService.BuilderCategoryNodes("");
            // categorys starts as the same list as allCategorys; SearchCategory later assigns new
            // FindAll results to categorys and leaves allCategorys whole.
            allCategorys = ObjectCopyUtil.DeepCloneByEmit(BusinessDataCache.Cache.Catgories);
            categorys = allCategorys;
            // CategorySettingShowIds holds a JSON array of category ids, the same form OnSave
            // writes.
            var selectedIds = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(BusinessDataCache.Cache.GlobalConfigStringValue("CategorySettingShowIds"));
            // No saved ids, or an empty array, means every category counts as selected; for
            // example saving with no category checked writes [] and the next load shows all of
            // them checked.
            if(selectedIds.IsNullOrEmpty())
            {
                selectedCategorys = categorys.Select(t => t.Id).ToList();
            }
            else
            {
                selectedCategorys = selectedIds;
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// Linear search of the selected ids, run once per visible row on each render.
        /// </summary>
        private bool IsSelected(ProductCategory category)
        {
            return selectedCategorys.Exists(id => id == category.Id);
        }
        private bool IsSelectAll()
        {
            // Only the rows currently shown count; ids of categories hidden by the filter do not.
            return categorys.TrueForAll(t => selectedCategorys.Contains(t.Id));
        }
        /// <summary>
        /// For example, with selected [A, C] and shown rows [A, B], selecting gives [A, C, B] and
        /// clearing gives [C].
        /// </summary>
        private Task SelectAll(bool selected)
        {
            if (selected)
            {
                // Selecting all adds the ids of the rows currently shown to the selection.
                // Clearing removes only those ids and keeps the ids of categories hidden by the
                // current filter.
                selectedCategorys = selectedCategorys.Union(categorys.Select(t => t.Id)).ToList();
            }
            else
            {
                // RemoveAll edits the list in place, whereas the Union branch builds a new list.
                selectedCategorys.RemoveAll(id => categorys.Exists(t => t.Id == id));
            }
            // Re-render so the row boxes and the header box pick up the new selection.
            StateHasChanged();

            return Task.CompletedTask;
        }
        /// <summary>
        /// Applies one row's checkbox change to selectedCategorys.
        /// </summary>
        private Task ChangeSelectedCategory(ProductCategory category, bool state)
        {
            if (state)
            {
                // The existence check keeps ids unique when a box is checked.
                if (!selectedCategorys.Exists(id => id == category.Id))
                {
                    selectedCategorys.Add(category.Id);
                }
            }
            else
            {
                // RemoveAll drops every copy of the id, including duplicates a saved list may
                // contain.
                selectedCategorys.RemoveAll(id => id == category.Id);
            }
            // Re-render so the header box, computed by IsSelectAll, follows the row change.
            StateHasChanged();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Runs two SaveConfig calls one after the other and shows the success message only after
        /// both complete; an exception from either save skips everything after it.
        /// </summary>
        private async Task OnSave()
        {
            var entities = new List<Config>();
            // When disabled, only ProductStyleEnable with value 0 is sent; no
            // ProductStyleParameter entity is built, so the edited product values are not written.
            if (productStyleEnable)
            {
                var param = new ProductStyleParam();
                SystemFont font = SystemFont.大字;
                // When parsing fails, Enum.TryParse assigns default(SystemFont), the zero value,
                // to the out variable. That replaces the 大字 initializer, so the initializer
                // is not a fallback. The same holds for the ImageType and ProductOrderByType
                // parses below. imageStyle is null until a saved parameter is loaded, so in that
                // case its parse fails.
                Enum.TryParse(fontStyle, out font);
                param.Font = font;
                // Rows and columns are saved as the raw field values.
                param.Columns = columns;
                param.Rows = rows;
                // Booleans become 1 or 0, the form BindUI reads back with == 1.
                param.HidePrice = hidePrice ? 1 : 0;
                param.ShowBarcode = showBarcode ? 1 : 0;
                param.ShowUsejin = showUsejin ? 1 : 0;
                param.ShowWeight = showWeight ? 1 : 0;
                param.ShowUnit = showUnit ? 1 : 0;
                param.ShowPicture = showPicture ? 1 : 0;
                ImageType msgType = ImageType.NoCorp;
                Enum.TryParse(imageStyle, out msgType);
                param.ShowPictureType = msgType;

                ProductOrderByType productOrderType = ProductOrderByType.PriceAsc;
                // productOrderByType receives names either from the RadioList items or from the
                // loaded enum's ToString.
                Enum.TryParse(productOrderByType, out productOrderType);
                param.ProductSortType = productOrderType;

                Config config = new Config();
                // Each Config gets a fresh id from SnowFlakeUtil on every save.
                config.Id = SnowFlakeUtil.GetIdStr();
                config.Group = "productStyle";
                config.TenantId = BusinessConsts.TenantId;
                config.Keys = "ProductStyleParameter";
                // The parameter object is stored as a JSON string, the form BindUI deserializes
                // with JsonUtils.
                config.Values = JsonUtils.Serialize(param);
                entities.Add(config);
                config = new Config();
                config.Id = SnowFlakeUtil.GetIdStr();
                config.Group = "productStyle";
                config.TenantId = BusinessConsts.TenantId;
                config.Keys = "ProductStyleEnable";
                config.Values = "1";
                entities.Add(config);
            }
            else
            {
                Config config = new Config();
                config.Id = SnowFlakeUtil.GetIdStr();
                config.Group = "productStyle";
                config.TenantId = BusinessConsts.TenantId;
                config.Keys = "ProductStyleEnable";
                config.Values = "0";
                entities.Add(config);
            }
            // The product group is saved before entities is replaced with a new list for the
            // category group.
            await SettingBusiness.Instance.SaveConfig(entities, "productStyle");
            entities = new List<Config>();
            // Both category flags are sent on every save, whatever the switch state.
            var cateConfig = new Config()
            {
                Id = SnowFlakeUtil.GetIdStr(),
                Group = "CategorySettingGroup",
                TenantId = BusinessConsts.TenantId,
                Keys = "CategorySettingEnable",
                Values = categorySettingEnable ? "1" : "0"
            };
            entities.Add(cateConfig);
            cateConfig = new Config()
            {
                Id = SnowFlakeUtil.GetIdStr(),
                Group = "CategorySettingGroup",
                TenantId = BusinessConsts.TenantId,
                Keys = "CategorySalesEnable",
                Values = categorySalesEnable ? "1" : "0"
            };
            entities.Add(cateConfig);

            // The selected ids are sent only while the category setting is enabled, serialized as
            // a JSON array of strings.
            if (categorySettingEnable)
            {
                cateConfig = new Config()
                {
                    Id = SnowFlakeUtil.GetIdStr(),
                    Group = "CategorySettingGroup",
                    TenantId = BusinessConsts.TenantId,
                    Keys = "CategorySettingShowIds",
                    Values = Newtonsoft.Json.JsonConvert.SerializeObject(selectedCategorys)
                };
                entities.Add(cateConfig);
            }
            // The category entities go out as a separate save under CategorySettingGroup.
            await SettingBusiness.Instance.SaveConfig(entities, "CategorySettingGroup");

            // The message appears only after both awaited saves have returned.
            await AlertDialog.ShowInfoMessage("保存成功");
        }

        /// <summary>
        /// Filters allCategorys first by tree node, then by keyword, and stores the result in
        /// categorys for the table.
        /// </summary>
        private Task SearchCategory(TreeViewItem<TreeData> treeData)
        {
            TreeData key = null;
            // A null item means the call came from the search box, so the node selected earlier is
            // used.
            if (treeData == null)
            {
                key = selectedTreeData;
            }
            else
            {
                key = treeData.Value;
            }
            // No node, a null key or an empty key string clears the tree filter.
            if (key == null || key.Key == null || key.Key.ToStr() == "")
            {
                categorys = allCategorys;
            }
            else
            {
                // Keeps categories whose Path contains the node key as a substring; FindAll
                // returns a new list, leaving allCategorys intact.
                categorys = allCategorys.FindAll(t => t.Path.Contains(key.Key.ToStr()));
            }
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                // The keyword narrows the tree result further with case-sensitive Contains on Code
                // or Name; for example keyword "01" keeps a category coded "A010".
                categorys = categorys.FindAll(t => t.Code.Contains(keyword) || t.Name.Contains(keyword));
            }
            // Re-render so the table and the header checkbox use the new rows.
            StateHasChanged();

            return Task.CompletedTask;
        }
    }
}
