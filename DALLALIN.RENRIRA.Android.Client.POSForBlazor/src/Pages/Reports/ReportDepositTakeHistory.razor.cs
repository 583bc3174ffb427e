/*
 * Backs a report page that lists the history of deposit pickups, filtered by store, worker,
 * product, mobile number, order numbers and a date range. On initialization it fills the store and
 * worker dropdowns, each with a leading "all" entry, and then loads the first page. Every query
 * goes through QueryData. QueryData sets the page, marks the page as loading and re-renders, then
 * calls DepositTakeHistory with the current filter fields. It stores the returned rows and works
 * out the page count. The last callback passed to Invoke clears the loading flag, re-renders and
 * calls the JavaScript function initTable.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports;

public partial class ReportDepositTakeHistory : BaseComponent
{
    #region 注入服务

    [Inject]
    private BusinessDataService BusinessDataService { get; set; }

    #endregion 注入服务

    #region Data

    private DateTime beginTime = DateTime.Now.Date; //开始时间

    /// <summary>
    /// The default end is the last second of today, for example 23:59:59, so the default range
    /// covers the whole current day.
    /// </summary>
    private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1); //结束时间

    private List<SelectedItem> stores;

    private IList<SelectedItem> workers;

    #region Query

    private string storeId;//门店Id

    private string workerNo; // 员工

    private string productName; // 商品名称

    private string barCode; // 商品条码

    private string mobile; // 手机号

    private string takeNo; //取货单号

    private string depositNo; //寄存单号

    #endregion Query

    private List<DepositTakeInfo> listData = new List<DepositTakeInfo>(); // 列表对象

    private int pageCount = 1;

    private int pageIndex = 1;

    private int pageSize = 30;

    private bool isLoading;

    #endregion Data

    #region OnInit

    protected override async Task OnInitializedAsync()
    {
        // 门店
        stores = BusinessConsts.StoreNo == "0000"
            ? BusinessDataCache.Cache.Stores.FindAll(t => t.Id == BusinessConsts.StoreId)
                .Select(t => new SelectedItem { Text = t.Name, Value = t.Id }).ToList()
            : BusinessDataCache.Cache.Stores.Select(t => new SelectedItem { Text = t.Name, Value = t.Id }).ToList();
        // When StoreNo equals "0000" the list holds only the current store, otherwise every cached
        // store; the "all stores" entry with value "0" is inserted first in both cases.
        stores.Insert(0, new SelectedItem { Text = "全部门店", Value = "0" });

        // 员工
        workers = (await BusinessDataCache.Cache.GetAllWorkers())?.Select(t => new SelectedItem
        {
            Text = t.Name,
            Value = t.No
        })?.ToList() ?? new List<SelectedItem>();
        // A null worker result falls back to an empty list, so this insert still works; an empty
        // value stands for all workers.
        workers.Insert(0, new SelectedItem { Text = "全部员工", Value = "" });

        await base.OnInitializedAsync();

        // The query runs after both dropdowns are filled.
        await DoQuery();
    }

    #endregion OnInit

    /// <summary>
    /// 查询数据
    /// </summary>
    /// <returns></returns>
    private Task DoQuery()
    {
        // A new search always restarts at page 1.
        return QueryData(1);
    }

    /// <summary>
    /// 查询数据
    /// </summary>
    /// <param name="page"></param>
    /// <returns></returns>
    private Task QueryData(int page)
    {
        pageIndex = page;
        isLoading = true;
        StateHasChanged();
        return Invoke(
              async () =>
              {
                  // The begin time is sent as a date string and the end time as a date-time
                  // string.
                  var basePagerResponseData = await new DepositOrderApi().DepositTakeHistory(storeId, takeNo, depositNo, workerNo, mobile, barCode, productName,
                      beginTime.ToDateString(), endTime.ToDateTimeString(), pageIndex, pageSize);
                  listData = basePagerResponseData.ListData;

                  // Multiplying by 1M forces decimal division, so a partial page counts as a page:
                  // a total of 61 with a page size of 30 gives 2.03, which rounds up to 3 pages,
                  // and a total of 0 gives 0.
                  pageCount = (int)Math.Ceiling(basePagerResponseData.totalCount * 1M / pageSize);
              },
              null,
              async () =>
              {
                  isLoading = false;
                  StateHasChanged();

                  // initTable is called only after the new rows have been re-rendered.
                  await JSRuntime.InvokeVoidAsync("initTable");
              });
    }
}
