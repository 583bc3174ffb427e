/*
 * Shows a paged sales summary by supplier for a date range and an optional supplier filter. On
 * initialization it fills the supplier dropdown from the cached supplier list and then runs a
 * first query for page 1. QueryData sends the page index, page size and filter to the report
 * business layer, then stores the rows, the totals row and the page count.
 */
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports;

public partial class ReportSaleSummarySupplier : BaseComponent
{
    #region 变量

    private DateTime beginTime;
    private DateTime endTime;
    private string supplierId;
    private List<SelectedItem> supplier;
    private List<ReportSaleSummarySupplierData> listData;

    //汇总数据
    private ReportSaleSummarySupplierData? summaryData;
    private int pageCount;
    private int pageIndex;
    private int pageSize;
    private bool isLoading;

    #endregion 变量

    #region 注入

    [Inject]
    private BusinessDataService BusinessDataService { set; get; }

    #endregion

    #region 构造函数

    public ReportSaleSummarySupplier()
    {
        beginTime = DateTime.Now.Date;
        // End of today: midnight of the next day minus one second, so it is 23:59:59 of the
        // current date.
        endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        supplier = new List<SelectedItem>();
        listData = new List<ReportSaleSummarySupplierData>();
        pageCount = 1;
        pageIndex = 1;
        pageSize = 30;
    }

    #endregion

    #region 生命周期

    protected override async Task OnInitializedAsync()
    {
        supplier = BusinessDataCache.Cache.Suppliers.DeepCloneByEmit().Select(t => new SelectedItem
        {
            Text = t.Name,
            Value = t.Id
        }).ToList();
        // The first entry has an empty value and is labelled as all suppliers.
        supplier.Insert(0, new SelectedItem
        {
            Value = String.Empty,
            Text = "全部供应商"
        });
        await base.OnInitializedAsync();
    
        await DoQuery();
    }
    #endregion    
    
    #region 业务处理
    
    /// <summary>
    /// 查询处理
    /// </summary>
    /// <returns></returns>
    private Task DoQuery()
    {
        return QueryData(1);
    }

    private Task QueryData(int page)
    {
        // A page of zero or less keeps the current pageIndex, so the current page is queried
        // again.
        if (page > 0)
        {
            pageIndex = page;
        }
        isLoading = true;
        // Re-render now so the loading state shows before the query is awaited.
        StateHasChanged();
        return Invoke(async () =>
        {
            var pagerInfo = await ReportBusiness.Instance.QueryReportSaleSummaryCategory(pageIndex, pageSize,
                new ReportSaleSummarySupplierParam
                {
                    begin = beginTime,
                    end = endTime,
                    supplierId = supplierId,
                });
            summaryData = pagerInfo.Item3;
            listData = pagerInfo.Item1;
            // Item2 is the total row count; multiplying by 1M gives decimal division, so 61 rows
            // at 30 per page gives 2.03, which rounds up to 3 pages.
            pageCount = (int)Math.Ceiling(pagerInfo.Item2 * 1M / pageSize);
        }, null, async () =>
        {
            isLoading = false;
            StateHasChanged();
            await JSRuntime.InvokeVoidAsync("initTable");
        });
    } 
    #endregion
}
