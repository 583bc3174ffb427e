/*
 * Renders a Blazor dialog for creating a product, building its render tree by hand: a one-column
 * Row of labelled, two-way bound inputs and a footer with save, save-and-continue and cancel
 * buttons. On initialization it fills the supplier and unit lists from BusinessDataCache and loads
 * the category tree. When a barcode arrives through inputVal, or the barcode box loses focus,
 * CommonApi.SearchNewProduct is asked about it. A hit either loads an existing server product and
 * locks the form through isDisabled, or applies server defaults. Saving runs BeforeAccept, builds
 * a string map for ProductBusiness.Instance.CreateNewProduct, then either closes with the result
 * or clears the form for the next product.
 */
namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

using System.Linq.Expressions;

/// <summary>
/// Dialog over ProductExt; saving closes it with the value CreateNewProduct returned, and
/// cancelling closes it with null.
/// </summary>
public class ProductCreateNewDialog : BaseDialog<ProductExt>
{
    [Inject]
    private BusinessDataService BusinessDataService { get; set; } = default!;
    /// <summary>
    /// Category tree shown by the SelectTree; GetTreeData searches it when a default category id
    /// has to be matched.
    /// </summary>
    private List<TreeViewItem<TreeData>> productCategory = new();

    /// <summary>
    /// Each list gets a leading '请选择' entry with an empty Value, so an empty id means nothing is
    /// chosen; BeforeAccept rejects an empty unit for a new product.
    /// </summary>
    private List<SelectedItem> suppliers = new();
    private List<SelectedItem> units = new();
    private string unitId = string.Empty;
    private string supplierId = string.Empty;
    /// <summary>
    /// Pricing mode held as its display text; Accept turns it into the weightFlag and weightWay
    /// codes, so these three strings must match the switch there.
    /// </summary>
    private string weightWay = "普通";
    private List<SelectedItem> weightWays = new List<string>() { "普通", "计重","计数" }.Select(t => new SelectedItem() { Text = t, Value = t }).ToList();
    private string barCode;
    private string productName;
    private TreeData category = new TreeData();
    private string productArea;
    /// <summary>
    /// Prices stay as the raw text of number inputs; BeforeAccept checks them and Accept parses
    /// them when the save map is built.
    /// </summary>
    private string price; 
    private string purPrice; 
    private string memberPrice; 
    private bool stockFlag = true;
    private decimal initStock;
    private int validDays;
    /// <summary>
    /// Key for save-and-continue; it is registered in RegisterShortcutKey and also shown in that
    /// button's caption.
    /// </summary>
    private string saveAndInsertKey = "n";
    /// <summary>
    /// Server product loaded by SearchProduct. While it is set, BeforeAccept skips the category and
    /// unit checks and Accept uses its CategoryId when no category is chosen.
    /// </summary>
    private ProductExt _product;
    /// <summary>
    /// Raw productInfoMap from the lookup; when set, its productId and specId go into the save map.
    /// </summary>
    private Dictionary<string, string> _productInfoMap;
    /// <summary>
    /// Server defaults for a barcode the server has no product for; kept so SetDefaultProductInfo
    /// can apply them again after save-and-continue.
    /// </summary>
    private Dictionary<string, string> _productDefault = new Dictionary<string, string>();

    [Parameter]
    public string inputVal { get; set; }
    [Parameter]
    public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }
    /// <summary>
    /// Set once an existing server product is loaded; it disables every field and the stock
    /// checkbox until save-and-continue clears it.
    /// </summary>
    private bool isDisabled;

    /// <summary>
    /// Uses fixed sequence numbers; the fields are supplied as the Row's ChildContent through
    /// BuildFields. Both save buttons are async, and cancel closes with null.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "dialog-main");
        builder.OpenComponent<Row>(4);
        builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.One);
        builder.AddAttribute(6, "RowType", RowType.Inline);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildFields);
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-dialog-footer");
        builder.OpenComponent<Button>(10);
        builder.AddAttribute(11, "IsAsync", true);
        builder.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(content => content.AddContent(0, "保存(Enter)")));
        builder.CloseComponent();
        builder.OpenComponent<Button>(14);
        builder.AddAttribute(15, "IsAsync", true);
        builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SumbitContinue)));
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(0, $"保存并新增({saveAndInsertKey})")));
        builder.CloseComponent();
        builder.OpenComponent<Button>(18);
        builder.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => Close(null))));
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(content => content.AddContent(0, $"取消({BusinessConsts.CLOSE_KEY})")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Fields are added in a fixed order, each in its own region numbered 0 to 11 by AddField, so
    /// the inner sequence numbers can repeat between fields.
    /// </summary>
    private void BuildFields(RenderTreeBuilder builder)
    {
        // The barcode box is numeric and trimmed, and losing focus starts a server lookup with the
        // typed code.
        AddField<BootstrapInput<string>, string>(builder, 0, "商品条码：", barCode, v => barCode = v, () => barCode, b =>
        {
            b.AddAttribute(3, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, new Func<Task>(BarcodeBlur)));
            b.AddAttribute(4, "type", "number");
            b.AddAttribute(5, "IsTrim", true);
        });
        AddField<BootstrapInput<string>, string>(builder, 1, "商品名称：", productName, v => productName = v, () => productName, b => b.AddAttribute(5, "IsTrim", true));
        AddField<SelectTree<TreeData>, TreeData>(builder, 2, "商品类别：", category, v => category = v, () => category, b => b.AddAttribute(6, "Items", productCategory));
        AddField<Select<string>, string>(builder, 3, "商品单位：", unitId, v => unitId = v, () => unitId, b => b.AddAttribute(6, "Items", units));
        AddField<BootstrapInput<string>, string>(builder, 4, "零售价：", price, v => price = v, () => price, b => b.AddAttribute(4, "type", "number"));
        AddField<BootstrapInput<string>, string>(builder, 5, "进货价：", purPrice, v => purPrice = v, () => purPrice, b => b.AddAttribute(4, "type", "number"));
        AddField<BootstrapInput<string>, string>(builder, 6, "会员价：", memberPrice, v => memberPrice = v, () => memberPrice, b => b.AddAttribute(4, "type", "number"));
        AddField<BootstrapInputNumber<decimal>, decimal>(builder, 7, "初始库存：", initStock, v => initStock = v, () => initStock);
        AddField<Select<string>, string>(builder, 8, "计价方式：", weightWay, v => weightWay = v, () => weightWay, b => b.AddAttribute(6, "Items", weightWays));
        AddField<Select<string>, string>(builder, 9, "供应商：", supplierId, v => supplierId = v, () => supplierId, b => b.AddAttribute(6, "Items", suppliers));
        AddField<BootstrapInput<string>, string>(builder, 10, "产地：", productArea, v => productArea = v, () => productArea);
        AddField<BootstrapInputNumber<int>, int>(builder, 11, "保质期：", validDays, v => validDays = v, () => validDays);
        // The stock checkbox is built directly rather than through AddField because it shows its
        // text after the box; it still follows isDisabled.
        builder.OpenComponent<Checkbox<bool>>(12);
        builder.AddAttribute(13, "ShowAfterLabel", true);
        builder.AddAttribute(14, "DisplayText", "是否管理库存");
        builder.AddAttribute(15, "IsDisabled", isDisabled);
        builder.AddAttribute(16, "Value", stockFlag);
        builder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(v => stockFlag = v)));
        builder.AddAttribute(18, "ValueExpression", (Expression<Func<bool>>)(() => stockFlag));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds one labelled component bound two ways through Value, ValueChanged and ValueExpression.
    /// Callers add extra attributes through addAttributes using numbers 3 to 6, which sit between
    /// the fixed label numbers and IsDisabled at 7.
    /// </summary>
    private void AddField<TComponent, TValue>(RenderTreeBuilder builder, int sequence, string displayText, TValue value, Action<TValue> valueChanged, Expression<Func<TValue>> valueExpression, Action<RenderTreeBuilder>? addAttributes = null)
        where TComponent : IComponent
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TComponent>(0);
        builder.AddAttribute(1, "ShowLabel", (bool?)true);
        builder.AddAttribute(2, "DisplayText", displayText);
        addAttributes?.Invoke(builder);
        builder.AddAttribute(7, "IsDisabled", isDisabled);
        builder.AddAttribute(8, "Value", value);
        builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<TValue>(this, valueChanged));
        builder.AddAttribute(10, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Copies the typed barcode into inputVal first, since SearchProduct looks up only that value,
    /// and leaves init true so a default category can be applied.
    /// </summary>
    private async Task BarcodeBlur()
    {
        inputVal = barCode;
        await this.SearchProduct();
    }
    protected override bool EnabledShortcutKey => true;
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }
    /// <summary>
    /// The close key cancels and saveAndInsertKey triggers save-and-continue, each run through
    /// InvokeAsync on the component's dispatcher. Enter saves and then asks for a re-render.
    /// </summary>
    protected override void RegisterShortcutKey()
    {
        this.AddShortcutKey(new Dictionary<string, Func<Task>>()
        {
            { BusinessConsts.CLOSE_KEY, async () =>
                {
                    await this.InvokeAsync(async () =>
                    {
                        await this.Close(null);
                    });
                }
            },
            { this.saveAndInsertKey, async () =>
                {
                    await this.InvokeAsync(async () =>
                    {
                        await this.SumbitContinue();
                    });
                } 
            }
        });
        this.AddEnterKey(async () =>
        {

            await this.Submit();
            await InvokeAsync(StateHasChanged);
        });
    }
    /// <summary>
    /// Cached suppliers and units are deep-cloned before they are turned into list items. With no
    /// incoming barcode the category defaults to the last top-level tree node; otherwise the lookup
    /// sets the fields.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        this.suppliers = BusinessDataCache.Cache.Suppliers.DeepCloneByEmit().Select(t => new SelectedItem() { Text = t.Name, Value = t.Id }).ToList();
        this.suppliers.Insert(0, new SelectedItem() { Value = string.Empty, Text = "请选择" });
        this.units = BusinessDataCache.Cache.Units.DeepCloneByEmit().Select(t => new SelectedItem() { Text = t.Name, Value = t.Id }).ToList();
        this.units.Insert(0, new SelectedItem() { Value = string.Empty, Text = "请选择" });
        productCategory = BusinessDataService.BuilderAllCategoryNodes();
        // The barcode box starts out with the code that was handed in.
        barCode = inputVal;
        if (!string.IsNullOrWhiteSpace(inputVal))
        {
            await this.SearchProduct();
        }
        else
        {
            category = productCategory.LastOrDefault().Value;
        }
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Returns silently for a blank code and shows an error without calling the server when
    /// offline. The loading overlay shown first is closed in finallyAction, whatever the lookup
    /// does; init is passed on to SetDefaultProductInfo.
    /// </summary>
    private async Task SearchProduct(bool init = true)
    {
        if (string.IsNullOrWhiteSpace(inputVal))
        {
            return;
        }
        if (!BusinessConsts.Online)
        {
            await this.AlertDialog.ShowErrorMessage("网络异常，请检查网络连接");
            return;
        }
        await this.AlertDialog.ShowLoading("查询中...");
        await Invoke(async () =>
        {
            CommonApi commonApi = new CommonApi();
            var result = await commonApi.SearchNewProduct(inputVal);
            // Three outcomes: an existing product (productId and productDefault both present), a
            // new product that may come with defaults, or nothing found at all.
            if (result != null && result.ContainsKey("productInfoMap") && result["productInfoMap"] != null)
            {
                // The name key is read with the indexer, so the map has to contain it.
                var productInfo = JsonUtils.Deserialize<Dictionary<string, string>>(result["productInfoMap"].ToString());
                this.productName = productInfo["name"];
                // The unit is matched by name against the cache; with no match unitId is empty and
                // the '请选择' entry shows.
                this.unitId = BusinessDataCache.Cache.Units.Find(t => t.Name == productInfo["unit"])?.Id ?? "";
                // Existing product: the form is filled from its productDefault and the map is kept
                // so the save refers to it.
                if (productInfo.ContainsKey("productId") && productInfo["productId"] != null && productInfo.TryGetValue("productDefault", out var productDefault))
                {
                    var product = JsonUtils.Deserialize<ProductExt>(productDefault);
                    await this.AlertDialog.ShowErrorMessage("服务端已存在该商品，请点击保存上架该商品!");
                    this._product = product;
                    this._productInfoMap = productInfo;
                    this.price = product.SalePrice.ToStr();
                    this.purPrice = product.PurPrice.ToStr();
                    this.memberPrice = product.VipPrice.ToStr();
                    // A StockFlag of 1 means stock is managed.
                    this.stockFlag = product.StockFlag == 1;
                    this.supplierId = product.SupplierId;
                    this.productArea = product.ProductArea;
                    // WeightWay 1 maps to 计重 and 2 to 计数. Any other value maps to 普通.
                    if (product.WeightWay == ProductWeightWay.Steelyard)
                    {
                        this.weightWay = "计重";
                    }
                    else if (product.WeightWay == ProductWeightWay.CountWeight)
                    {
                        this.weightWay = "计数";
                    }
                    else
                    {
                        this.weightWay = "普通";
                    }
                    // Locks the fields so the server product is saved as loaded.
                    this.isDisabled = true;
                }
                else
                {
                    await this.AlertDialog.ShowInfoMessage("服务端未存在该商品，请手动新建!");
                    if (productInfo.ContainsKey("productDefault"))
                    {
                        // Stored in the field so save-and-continue can apply the same defaults
                        // again.
                        _productDefault = JsonUtils.Deserialize<Dictionary<string, string>>(productInfo["productDefault"].ToString());
                        SetDefaultProductInfo(init);
                    }
                }
            }
            else
            {
                await this.AlertDialog.ShowErrorMessage("云端未查询到该商品，请手动新建!");
            }
        }
        , finallyAction: async () =>
        {
            await this.AlertDialog.ClosingLoading();
        }
        );
    }

    /// <summary>
    /// All keys are read before any field is assigned, so a missing key leaves the form untouched
    /// and the exception is only logged. An empty or null map does nothing.
    /// </summary>
    private void SetDefaultProductInfo(bool init)
    {
        try
        {
            if (_productDefault == null || _productDefault.Count == 0)
            {
                return;
            }
            string catId = _productDefault["categoryId"];
            string defaultUnitId = _productDefault["unitId"];
            string defaultSupplierId = _productDefault["supplierId"];
            string defSalePrice = _productDefault["salePrice"];
            string defVipPrice = _productDefault["vipPrice"];
            string defPurPrice = _productDefault["purPrice"];
            string defStockFlag = _productDefault["stockFlag"];
            string defWeightWay = _productDefault["weightWay"];
            string defWeightFlag = _productDefault["weightFlag"];
            // The default unit id is kept only when the cache contains it; otherwise unitId
            // becomes empty.
            unitId = BusinessDataCache.Cache.Units.Find(t => t.Id == defaultUnitId)?.Id ?? "";
            price = defSalePrice;
            purPrice = defPurPrice;
            memberPrice = defVipPrice;
            stockFlag = defStockFlag == "1";
            supplierId = defaultSupplierId;
            
            // A weightFlag of '0' means 普通 whatever weightWay says; otherwise weightWay '1' gives
            // 计重 and any other value gives 计数. Example: weightFlag '1' with weightWay '2' gives
            // 计数.
            if (defWeightFlag == "0")
            {
                weightWay = "普通";
            }
            else
            {
                if (defWeightWay == "1")
                {
                    weightWay = "计重";
                }
                else
                {
                    weightWay = "计数";
                }
            }
            // The category is set only when init is true, so after save-and-continue (init false)
            // the previous category stays. The first top-level subtree that holds the id wins.
            if (init && !catId.IsNullOrEmpty())
            {
                foreach (var item in productCategory)
                {
                    var _category = this.GetTreeData(item, catId);

                    if (_category != null)
                    {
                        category = _category;
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error(ex, "设置默认值错误");
        }
    }

    /// <summary>
    /// Depth-first search for the node whose Key equals the id, checking a node before its
    /// children; null means no match. Example: with root A holding child B, a search for B checks
    /// A, then finds B.
    /// </summary>
    private TreeData GetTreeData(TreeViewItem<TreeData> item, string defaultCategoryId)
    {
        var data = item.Value.Key == defaultCategoryId ? item.Value : null;
        if (data != null)
        {
            return data;
        }
        if (!item.Items.IsNullOrEmpty())
        {
            foreach (var _item in item.Items)
            {
                data = this.GetTreeData(_item, defaultCategoryId);
                if (data != null)
                {
                    return data;
                }
            }
        }
        return null;
    }
 
 
    /// <summary>
    /// Save and close: Accept with isNew false closes the dialog on success.
    /// </summary>
    public override async Task Submit()
    {
        await this.Accept();
    }

    /// <summary>
    /// Save and keep the dialog open for the next product.
    /// </summary>
    public async Task SumbitContinue()
    {
        await this.Accept(true);
    }

    /// <summary>
    /// Validates first, then builds the save map inside a loading overlay. Each price is parsed
    /// with 0 as the fallback and passed through ToFixedStr(2).
    /// </summary>
    private async Task Accept(bool isNew = false)
    {
        if (!await BeforeAccept())
        {
            return;
        }
        await InvokeInLoading(async () =>
        {
            Dictionary<string, string> dics = new Dictionary<string, string>();
            dics["barcode"] = barCode;
            dics["name"] = productName;
            dics["salePrice"] = StringExtend.ToDecimal(price, 0).ToFixedStr(2);
            dics["purPrice"] = StringExtend.ToDecimal(purPrice, 0).ToFixedStr(2);
            dics["vipPrice"] = StringExtend.ToDecimal(memberPrice, 0).ToFixedStr(2);
            dics["unitId"] = unitId;
            // With no category chosen, the loaded server product's category is used.
            if (category != null)
            {
                dics["categoryId"] = category.Key;
            }
            else
            {
                dics["categoryId"] = this._product.CategoryId;
            }
            dics["supplierId"] = supplierId;
            // The inverse of the mapping in SetDefaultProductInfo: 普通 gives flag 0 and way 0, 计重
            // gives 1 and 1, 计数 gives 1 and 2.
            dics["weightFlag"] = weightWay == "普通" ? "0" : "1";
            dics["weightWay"] = weightWay switch
            {
                "普通" => "0",
                "计重" => "1",
                _ => "2"
            };
            dics["validDays"] = validDays.ToInt().ToStr();
            dics["productArea"] = this.productArea;
            // The initial stock is checked and sent only when stock is managed; a negative value
            // stops the save with a message.
            if (stockFlag)
            {
                if (this.initStock < 0)
                {
                    await this.AlertDialog.ShowErrorMessage("勾选管理库存后必需填写大于等于0的初始化库存数量");
                    return;
                }
                dics["dicSpecInitQuantity"] = initStock.ToStr();
            }

            dics["stockFlag"] = stockFlag ? "1" : "0";
            // The lookup map is set only for an existing server product, so productId and specId
            // are sent just in that case.
            if (this._productInfoMap != null)
            {
                dics["productId"] = this._productInfoMap["productId"];
                dics["specId"] = this._productInfoMap["specId"];
            }

            var result = await ProductBusiness.Instance.CreateNewProduct(dics);
            if (result != null)
            {
                await this.AlertDialog.ShowInfoMessage("保存成功！");
                // Clears the entry fields and the loaded product, unlocks the form, then applies
                // the stored defaults again without changing the category. productArea, validDays,
                // initStock, supplierId and weightWay are not cleared here, so they keep their
                // values unless the defaults overwrite them.
                if (isNew)
                {
                    barCode = "";
                    productName = "";
                    price = "";
                    stockFlag = false;
                    this.unitId = string.Empty;
                    this.memberPrice = string.Empty;
                    this.purPrice = string.Empty;
                    this._product = null;
                    this._productInfoMap = null;
                    this.isDisabled = false;
                    this.SetDefaultProductInfo(false);
                }
                else
                {
                    await Close(result);
                }
            }
            else
            {
                await this.AlertDialog.ShowErrorMessage("保存失败！");

            }
        });
    }

    /// <summary>
    /// 商品创建校验
    /// </summary>
    /// <returns></returns>
    private async Task<bool> BeforeAccept()
    {
        // Checks run in a fixed order and stop at the first failure, which is shown as a message:
        // connection, barcode, name, category and unit (only when no server product is loaded),
        // then prices, then duplicates.
        if (!BusinessConsts.Online)
        {
            await this.AlertDialog.ShowErrorMessage("网络异常，请检查网络连接");
            return false;
        }
        if (string.IsNullOrEmpty(barCode))
        {
            await this.AlertDialog.ShowErrorMessage("请输入商品条码！");
            return false;
        }

        if (string.IsNullOrEmpty(productName))
        {
            await this.AlertDialog.ShowErrorMessage("请输入商品名称！");
            return false;
        }
        if (this._product == null)
        {
            if (category == null)
            {
                await this.AlertDialog.ShowErrorMessage("请选择商品类别！");
                return false;
            }
            if (StringExtend.IsNullOrWhiteSpace(unitId))
            {
                await this.AlertDialog.ShowErrorMessage("请选择商品单位！");
                return false;
            }
        }
        if (string.IsNullOrEmpty(price))
        {
            await this.AlertDialog.ShowErrorMessage("请输入商品零售价！");
            return false;
        }

        // A retail price below zero fails; purchase and member prices are checked only when they
        // are filled in.
        if (price.ToDecimal(-1) < 0)
        {
            await this.AlertDialog.ShowErrorMessage("零售价输入错误！");
            return false;
        }
        if (!purPrice.IsNullOrWhiteSpace()&&purPrice.ToDecimal(-1) < 0)
        {
            await this.AlertDialog.ShowErrorMessage("进货价输入错误！");
            return false;
        }
        if (!memberPrice.IsNullOrWhiteSpace()&& memberPrice.ToDecimal(-1) < 0)
        {
            await this.AlertDialog.ShowErrorMessage("会员价输入错误！");
            return false;
        }
        // Rejects a barcode that exactly matches one of the products GetPosCanSaleProduct returns.
        if (ProductBusiness.Instance.GetPosCanSaleProduct().FirstOrDefault(x => x.BarCode == barCode) != null)
        {
            await this.AlertDialog.ShowErrorMessage("商品条码已存在！");
            return false;
        }
        return true;
    }
}
