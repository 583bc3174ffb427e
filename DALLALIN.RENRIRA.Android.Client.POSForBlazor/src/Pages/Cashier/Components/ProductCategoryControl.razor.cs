/*
 * Builds a two-level product category picker from the cached category list. InitProductCategory
 * deep-copies the cache, optionally keeps only configured ids, and drops categories that no
 * sellable product belongs to. BindMainCategory then takes the top-level entries, optionally puts
 * a virtual hot-selling entry first, selects the first entry and fills its sub-categories. The
 * selection handlers update the selected pair, raise the matching change callback and then OnClick
 * with main, sub and the sub list. Rendering is gated by shouldRender: a parameter update turns it
 * off, and only a real selection change turns it back on.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Business.EventsManager;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;

public partial class ProductCategoryControl
{
    private List<ProductCategory> _dataSource = new();

    [Parameter] public EventCallback<ProductCategory> SubCategorySelectedChanged { get; set; }

    [Parameter] public EventCallback<ProductCategory> MainCategorySelectedChanged { get; set; }

    /// <summary>
    /// 选中类别后回调事件
    /// </summary>
    [Parameter]
    public EventCallback<(ProductCategory mainCategory, ProductCategory subCategory, List<ProductCategory> subCategorys)>
        OnClick
    {
        get;
        set;
    }

    List<ProductCategory> mainCategory = new();
    List<ProductCategory> subCategory = new();

    /// <summary>
    /// Read once at construction; a null deserialization result becomes an empty list, which
    /// InitProductCategory treats as "no filter".
    /// </summary>
    List<string>? selectedCategoryIds =
        JsonConvert.DeserializeObject<List<string>>(BusinessDataCache.Cache.GlobalConfigStringValue(
            "CategorySettingShowIds")) ?? new List<string>();

    // 一级类别选中项
    private ProductCategory? mainCategorySelected;

    // 二级类别选中项
    private ProductCategory? subCategorySelected;


    bool shouldRender = true;

    /// <summary>
    /// Blazor consults this before each re-render, so a parent refresh does not redraw the picker
    /// unless a handler has set the flag back to true.
    /// </summary>
    protected override bool ShouldRender() => shouldRender;

    protected override Task OnParametersSetAsync()
    {
        shouldRender = false;
        return base.OnParametersSetAsync();
    }

    #region 事件委托处理

    protected override async Task OnInitializedAsync()
    {
        await InitProductCategory();
        // Reports the initial selection to the parent once loading is done; subSelected is still
        // null at this point.
        await OnClick.InvokeAsync((mainCategorySelected, subCategorySelected, subCategory));
        await base.OnInitializedAsync();
    }

    private async void HotSellingProductChangeEventNotify(object sender, MsgEventArgs args)
    {
        await InitProductCategory();
    }

    #endregion

    #region 业务逻辑

    private async Task BindMainCategory(List<ProductCategory> _categorys)
    {
        List<ProductCategory> _mainCategory = null;
        if (_categorys != null)
        {
            // Top-level categories are those with a null or empty ParentId.
            _mainCategory = _categorys.FindAll(x => string.IsNullOrEmpty(x.ParentId));
            int enableHotSelling = BusinessDataCache.Cache.GlobalConfigIntValue("hotSellingProductEnable", 0);
            // A value of 1 or 2 inserts the virtual entry at index 0. It then becomes the default
            // selection, and BindSubCategory clears its sub list.
            if (enableHotSelling == 1 || enableHotSelling == 2)
            {
                //插入热卖商品的虚拟分类Id
                ProductCategory hot = new();
                hot.Name = "热卖商品";
                hot.Id = "15638590767";
                _mainCategory.Insert(0, hot);
            }
        }

        if (_mainCategory != null)
        {
            this.mainCategory = _mainCategory;
            if (_mainCategory.Count > 0)
            {
                var _categoryFirst = _mainCategory[0];
                // The first entry decides which sub-categories are shown initially.
                BindSubCategory(_categoryFirst);
            }

            mainCategorySelected = _mainCategory.FirstOrDefault();
            await MainCategorySelectedChanged.InvokeAsync(mainCategorySelected);
        }
    }

    private void BindSubCategory(ProductCategory entity)
    {
        List<ProductCategory> _subCategory = null;
        if (_dataSource != null)
            _subCategory = _dataSource.FindAll(x => x.Path.Contains(entity.Id + ","));
        // The virtual hot-selling entry has no children, so the list is emptied in place and left
        // as the same object.
        if (entity.Id == "15638590767")
        {
            subCategory?.Clear();
            return;
        }


        // When _dataSource is null, the previous sub list is kept.
        if (_subCategory != null)
        {
            this.subCategory = _subCategory;
        }
    }

    /// <summary>
    /// True only when ProductStyleEnable is on and the ProductStyleParameter JSON has ShowWeight
    /// equal to 1; a missing or unparsable parameter gives false.
    /// </summary>
    private bool ShowWeight()
    {
        var result = false;
        bool enable = BusinessDataCache.Cache.GlobalConfigBoolValue("ProductStyleEnable", false);
        if (enable)
        {
            ProductStyleParam param = JsonUtils.Deserialize<ProductStyleParam>(BusinessDataCache.Cache
                .GlobalConfigStringValue("ProductStyleParameter"));
            if (param != null)
            {
                result = param.ShowWeight == 1;
            }
        }

        return result;
    }

    #endregion

    #region UI控制

    private async Task OnMainCategoryCheckedChanged(ProductCategory category)
    {
        // Re-clicking the current category, or two null ids, skips both the render and the
        // callbacks.
        if (mainCategorySelected?.Id == category?.Id)
        {
            shouldRender = false;
            return;
        }

        shouldRender = true;

        mainCategorySelected = category;
        // The old sub selection belongs to the previous main category, so it is dropped before the
        // new sub list is bound.
        subCategorySelected = null;
        subCategory.Clear();

        BindSubCategory(category);

        await MainCategorySelectedChanged.InvokeAsync(category);
        await OnClick.InvokeAsync((mainCategorySelected, subCategorySelected, subCategory));
    }

    private async Task OnSubCategoryCheckedChanged(ProductCategory category)
    {
        // Same no-op rule as the main handler: an unchanged id means no render and no callbacks.
        if (category?.Id == subCategorySelected?.Id)
        {
            shouldRender = false;
            return;
        }

        shouldRender = true;

        subCategorySelected = category;
        await SubCategorySelectedChanged.InvokeAsync(category);
        await OnClick.InvokeAsync((mainCategorySelected, subCategorySelected, subCategory));
    }

    public async Task InitProductCategory()
    {
        // The deep copy keeps the filtering and in-place removals below from altering the shared
        // cache.
        _dataSource = ObjectCopyUtil.DeepCloneByEmit(BusinessDataCache.Cache.Catgories);

        //配置商品选择分类
        if (BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySettingEnable", false) &&
            !selectedCategoryIds.IsNullOrEmpty())
        {
            // Applies only when the setting is on and at least one id is configured; ids not
            // listed are dropped.
            _dataSource = _dataSource.Where(x => selectedCategoryIds.Contains(x.Id))?.ToList();
        }

        // Prunes categories in place before the main and sub lists are derived from them.
        SelectProductCategory(_dataSource);
        await BindMainCategory(_dataSource);
    }

    private void SelectProductCategory(List<ProductCategory> categoryList)
    {
        List<ProductCategory> deleteList = new List<ProductCategory>();
        List<ProductExt> ProductList = ProductBusiness.Instance.GetPosCanSaleProduct();
        // When weight display is on, only products with WeightFlag 1 count toward keeping a
        // category.
        if (ShowWeight())
        {
            ProductList = ProductList.FindAll(x => x.WeightFlag == 1);
        }

        if (categoryList != null && categoryList.Count > 0)
        {
            foreach (var cate in categoryList)
            {
                // A category survives if any counted product has its id somewhere in CategoryPath
                // as a substring.
                if (!ProductList.Exists(x => x.CategoryPath.Contains(cate.Id)))
                {
                    deleteList.Add(cate);
                }
            }
        }

        // Removal happens after the loop because removing from a List during foreach would throw.
        if (deleteList.Count > 0)
        {
            foreach (var item in deleteList)
            {
                categoryList.Remove(item);
            }
        }
    }

    #endregion
}
