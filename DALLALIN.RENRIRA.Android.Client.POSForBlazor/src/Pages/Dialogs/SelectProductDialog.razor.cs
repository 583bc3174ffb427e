/*
 * Shows a product picker dialog with a virtualized list, filtered by keyword and by a tree of
 * categories, brands or suppliers. On initialization it builds the tree for the current search
 * type, then runs a query that loads every matching product into an in-memory list. The Virtualize
 * component pages through that list via LoadProducts. Clicking a tree node or searching by keyword
 * sets a property/value pair and queries again, which also clears the selection. Selected products
 * are kept in a separate list keyed by SpecId, changed row by row or in bulk, and OnOk hands that
 * list to the caller before closing with Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Dialogs;

public sealed partial class SelectProductDialog : BaseDialog<DialogResult>, IDisposable
{
    /// <summary>
    /// 单选、多选 操作控件绑定值属性
    /// </summary>
    string opValue = "操作";

    /// <summary>
    /// 是否允许多选
    /// </summary>
    [Parameter] public bool IsMultipleSelect { get; set; } = true;

    /// <summary>
    /// 返回选择产品 事件
    /// </summary>
    [Parameter]
    public EventCallback<List<ProductExt>> OnSelectedResult { get; set; }

    /// <summary>
    /// 选择规格商品
    /// </summary>
    [Parameter]
    public bool IsSelectSpecProduct { get; set; }

    /// <summary>
    /// 是否仅加载称重商品
    /// </summary>
    [Parameter]
    public bool IsWeightProdct { get; set; }

    /// <summary>
    /// 关键字搜索
    /// </summary>
    private string keyword;
    /// <summary>
    /// 搜索选择：类别、品牌、系列、供应商
    /// </summary>
    private string searchType = "类别";

    /// <summary>
    /// 类型：类别、品牌、系列、供应商
    /// </summary>
    private List<TreeViewItem<TreeData>> searchCategories = new List<TreeViewItem<TreeData>>();

    /// <summary>
    /// 类型：类别、品牌、系列、供应商所选的属性
    /// </summary>
    private string searchProperty = "";

    /// <summary>
    /// 类型：类别、品牌、系列、供应商所选的属性值
    /// </summary>
    private string searchValue = string.Empty;

    /// <summary>
    /// 当前虚拟化组件
    /// </summary>
    private Virtualize<ProductExt> virtualizeComponent;

    /// <summary>
    /// 当前选中的类型
    /// </summary>
    private TreeData selectedTreeData;
    /// <summary>
    /// 当前选中的商品列表项
    /// </summary>
    private List<ProductExt> currentSelectedItems = new List<ProductExt>();

    /// <summary>
    /// 虚拟化数据加载数据源
    /// </summary>
    private List<ProductExt> currentItems = new List<ProductExt>();

    /// <summary>
    /// Empties the selection list and drops its reference when the component is torn down.
    /// </summary>
    public void Dispose()
    {
        currentSelectedItems.Clear();
        currentSelectedItems = null;
    }



    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // initTable is a JavaScript function called only after the first render, once the DOM
            // exists; later renders skip it.
            await JSRuntime.InvokeVoidAsync("initTable");
        }

    }

    protected override async Task OnInitializedAsync()
    {
        await BindSearchCategoryUI();
        // The tree filter fields start empty, so this first query is narrowed only by the keyword
        // and the spec/weight flags.
        await Query();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// 绑定类别、品牌、系列、供应商树形控件Ui
    /// </summary>
    private async Task BindSearchCategoryUI()
    {
        // Only three search types have a branch; any other value leaves the previous tree in
        // place.
        if (searchType == "类别")
        {
            searchCategories = businessDataService.BuilderCategoryNodes("");
        }
        else if (searchType == "品牌")
        {
            searchCategories = businessDataService.BuilderTreeItemBrandNodes();
        }
        else if (searchType == "供应商")
        {
            searchCategories = businessDataService.BuilderTreeItemSupplierNodes();
        }
        // Cleared so that a later keyword search does not reuse a node from the tree that was just
        // replaced.
        selectedTreeData = null;
    }

    /// <summary>
    /// 操作下拉框值改变
    /// </summary>
    /// <param name="op"></param>
    private Task SelectProducts(string op)
    {

        //必须使用 Task.Run来包装同步方法 ,使用await Task.Yield() 不能够。因为对于await Task.Yield()这行语句，它会将操作调度给执行await Task.Yield()的线程池线程执行。 但是涉及到UI操作必须是主线程，这个画面冻结的原因.
        return InvokeInLoading(() => Task.Run(() =>
        {
            // Items are matched by SpecId. For example, with A, B and C loaded and A selected, 反选
            // removes A and adds B and C.
            if (op == "全选")
            {
                currentSelectedItems.Clear();
                foreach (var item in currentItems) currentSelectedItems.Add(item);
            }
            else if (op == "反选")
            {
                foreach (var item in currentItems)
                {
                    var result = currentSelectedItems.Find(t => t.SpecId == item.SpecId);
                    if (result != null) currentSelectedItems.Remove(result);
                    else currentSelectedItems.Add(item);
                }
            }
            else if (op == "全不选")
            {
                currentSelectedItems.Clear();
            }

            // This body runs on a thread-pool thread, so the re-render goes back through
            // InvokeAsync; that task is not awaited.
            InvokeAsync(StateHasChanged);
        }), null, null, "执行中，请稍后...");
    }

    /// <summary>
    /// 使用asp.net core 虚拟化组件加载数据
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    private ValueTask<ItemsProviderResult<ProductExt>> LoadProducts(ItemsProviderRequest request)
    {
        var totalCount = currentItems.Count;
        // Serves one window of the in-memory list. For example, with 100 items, StartIndex 90 and
        // Count 20, min(20, 10) gives 10 items; totalCount lets Virtualize size the whole scroll
        // range.
        var numProducts = Math.Min(request.Count,
                                   totalCount - request.StartIndex);
        var products = currentItems.Skip(request.StartIndex)
                                   .Take(numProducts).ToList();

        return ValueTask.FromResult(new ItemsProviderResult<ProductExt>(
            products, totalCount));
    }

    /// <summary>
    /// 选择或取消商品
    /// </summary>
    /// <param name="product"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    private Task ChangeSelectedCategory(ProductExt product, bool state)
    {
        if (state)
        {
            // Checking SpecId first keeps a row that is ticked twice from being added twice.
            if (!currentSelectedItems.Exists(t => t.SpecId == product.SpecId))
            {
                currentSelectedItems.Add(product);
            }
        }
        else
        {
            // Removes every entry with this SpecId, not only the first match.
            currentSelectedItems.RemoveAll(t => t.SpecId == product.SpecId);
        }

        StateHasChanged();

        return Task.CompletedTask;
    }

    /// <summary>
    /// 确定选择商品
    /// </summary>
    /// <returns></returns>
    private async Task OnOk()
    {
        // The callback is awaited before Close, so the caller has the selection before the dialog
        // result is returned.
        await OnSelectedResult.InvokeAsync(currentSelectedItems);
        await Close(DialogResult.Yes);
    }

    /// <summary>
    /// 搜索类型改变
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    private async Task SearchTypeChanged(string a)
    {
        // The argument is not used; the tree is rebuilt from the searchType field. The product
        // list and filter stay as they are until the next search.
        await BindSearchCategoryUI();
    }

    /// <summary>
    /// 查询商品
    /// </summary>
    /// <param name="treeItem"></param>
    /// <returns></returns>
    private Task SearchProducts(TreeViewItem<TreeData>? treeItem)
    {
        // A null treeItem means a keyword search, which falls back to the last stored tree node.
        TreeData? data = null;
        //通过 输入关键字 查询
        if (treeItem == null) data = selectedTreeData;
        //树控件点击查询
        else data = treeItem.Value;
        //初始化参数
        searchProperty = "";
        searchValue = string.Empty;
        // With no node, both filter fields stay empty and only the keyword applies. For example, a
        // brand node with Key 7 gives brandId and "7".
        if (data != null)
        {
            if (searchType == "类别") searchProperty = "categoryId";
            else if (searchType == "品牌") searchProperty = "brandId";
            else if (searchType == "供应商") searchProperty = "supplierId";
            searchValue = data.Key.ToStr();
        }
        return Query();
    }

    /// <summary>
    /// 查询
    /// </summary>
    /// <returns></returns>
    private Task Query()
    {
        return Invoke(async () =>
        {
            //初始化已经选择项
            currentSelectedItems.Clear();
            //初始化虚拟化数据源
            currentItems = await SettingBusiness.Instance.SearchSelectProducts(0, int.MaxValue, searchProperty, searchValue, keyword, IsSelectSpecProduct, IsWeightProdct);
            //重新加载虚拟化数据
            if (virtualizeComponent != null)
            {
                // Makes Virtualize call LoadProducts again against the new list; the reference is
                // null before the component has rendered.
                await virtualizeComponent.RefreshDataAsync();
            }
            // Re-renders so the cleared selection and the new list are shown.
            StateHasChanged();
        });
    }

    /// <summary>
    /// Supplies the node trees for the category, brand and supplier searches.
    /// </summary>
    [Inject]
    private BusinessDataService businessDataService { get; set; }
}
