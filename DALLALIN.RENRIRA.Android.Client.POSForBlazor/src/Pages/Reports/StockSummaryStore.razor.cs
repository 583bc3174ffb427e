/*
 * Loads a per-store stock summary report. On initialization it fills the brand and store dropdowns
 * and the category tree, sets isPriceAuth from a worker price-authority check, then runs the first
 * query. Each query sets a loading flag, requests page one from the stock API using the current
 * filter fields, keeps the returned rows, then clears the flag and calls the JavaScript
 * "initTable" function.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    public partial class StockSummaryStore : BaseComponent
    {
        [Inject] private BusinessDataService BusinessDataService { get; set; } = default!;

        private string barCodeStore;
        
        private string subNoStore;
        
        private string productNameStore;

        private string remStore;

        private string minLimitStore;

        private string maxLimitStore;

        private List<TreeViewItem<TreeData>> productCategory = new List<TreeViewItem<TreeData>>();
        private TreeData categoryStore;
        

        private List<SelectedItem> productBrands = new List<SelectedItem>();
        private string brandStore;

        private List<SelectedItem> stores = new List<SelectedItem>();
        private string storeStore;

        private bool isNonzeroStore = false;

        private bool isPriceAuth = false;

        private int pageSize = 30;

        private bool isLoading = false;
        private List<object> listData = new List<object>();

        protected override async Task OnInitializedAsync()
        {
            // Brand options come from a deep clone of the cached brand list, and an "all brands"
            // entry with an empty value is inserted at the front.
            productBrands = ObjectCopyUtil.DeepCloneByEmit(BusinessDataCache.Cache.Brands).Select(t => new SelectedItem()
            {
                Text = t.Name,
                Value = t.Id
            }).ToList();
            productBrands.Insert(0, new SelectedItem() { Value = string.Empty, Text = "全部品牌" });

            var workerAreaInfos = await BusinessDataCache.Cache.LoadAreaStoreList();
            stores = workerAreaInfos.Select(s => new SelectedItem()
            {
                Text = s.Name,
                Value = s.Id
            }).ToList();
            // The first loaded store becomes the default filter, or null when the list is empty.
            storeStore = stores.FirstOrDefault()?.Value;

            productCategory = BusinessDataService.BuilderCategoryNodes("");

            if (BusinessDataCache.Cache.WorkerPriceAuth("costprice", "select", "price")) isPriceAuth = true;
            
            await DoQueryStoreStock();

            await base.OnInitializedAsync();
        }

        Task DoQueryStoreStock()
        {
            return QueryStoreStock();
        }

        Task QueryStoreStock()
        {
            isLoading = true;
            // Re-rendering here lets the loading state show before the API call starts.
            base.StateHasChanged();

            return base.Invoke(async () =>
            {
                // A null category is sent as an empty string and the non-zero flag as 1 or 0. Only
                // page 1 is requested, with pageSize rows (30 unless changed).
                BasePagerResponseData<object> stockPagerData = await new StockApi().StockSummaryStore<object>(remStore, productNameStore, categoryStore?.Key ?? "", brandStore,
                    barCodeStore,subNoStore,isNonzeroStore ? 1 : 0,minLimitStore,maxLimitStore, 1, pageSize, storeStore);
                listData = stockPagerData.ListData;
            },null, async () =>
            {
                // This callback clears the loading flag and re-renders, so the rows exist in the
                // page before initTable is invoked.
                isLoading = false;
                base.StateHasChanged();
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }
    }
}
