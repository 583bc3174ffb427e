/*
 * Runs a paged report of deposit records. On first load it builds the store and worker dropdown
 * lists from a shared cache, then queries page one. Each query sends the date range and filters to
 * the deposit API, keeps the returned rows and works out the page count. After loading, it
 * re-renders and calls the script-side initTable. Selecting a row parses that row's Ext1 JSON into
 * a detail list.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.Devices;
using Newtonsoft.Json.Linq;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    public partial class ReportDepositHistory : BaseComponent
    {
        [Inject]
        private BusinessDataService BusinessDataService { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime beginTime = DateTime.Now.Date;
        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        /// <summary>
        /// 门店下拉框
        /// </summary>
        private List<SelectedItem> stores;
        /// <summary>
        /// 员工下拉框
        /// </summary>
        private IList<SelectedItem> workers;

        /// <summary>
        /// These filter fields are sent to the API unchanged. The all-stores entry carries "0" and
        /// the all-workers entry carries "", and fields never set are sent as null.
        /// </summary>
        private string storeId;
        private string worker;
        private string ticketNo;
        private string mobile;
        private string status;
        /// <summary>
        /// 当前选中的行
        /// </summary>
        private DepositRecordInfo currentSelected = null;
        /// <summary>
        /// 选中行的寄存单明细
        /// </summary>
        private List<DepositRecordDetail> currentSelectedDetails = null;
        /// <summary>
        /// 数据列表
        /// </summary>
        private List<DepositRecordInfo> listData = new List<DepositRecordInfo>();

        /// <summary>
        /// 总页码数
        /// </summary>
        private int pageCount = 1;
        /// <summary>
        /// 当前页码
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// 每页记录数
        /// </summary>
        private int pageSize = 30;
        /// <summary>
        /// 是否加载中
        /// </summary>
        private bool isLoading;


        protected override async Task OnInitializedAsync ()
        {
            // When the current store number is "0000", only the cached store whose Id matches
            // BusinessConsts.StoreId is offered; otherwise every cached store is listed.
            this.stores = (BusinessConsts.StoreNo == "0000" ? BusinessDataCache.Cache.Stores.FindAll(t => t.Id == BusinessConsts.StoreId) : BusinessDataCache.Cache.Stores).Select(t => new SelectedItem
            {
                Text = t.Name,
                Value = t.Id
            }).ToList();
            // Inserted at index 0 so the all-stores choice sits at the top of the dropdown.
            this.stores.Insert(0, new SelectedItem()
            {
                Text = "全部门店",
                Value = "0"
            });

            // The null-conditional chain falls back to an empty list, so the Insert below always
            // has a list even when the cache returns null.
            this.workers = (await BusinessDataCache.Cache.GetAllWorkers())?.Select(t => new SelectedItem() { Text = t.Name, Value = t.No })?.ToList() ?? new List<SelectedItem>();
            this.workers.Insert(0, new SelectedItem()
            {
                Text = "全部员工",
                Value = ""
            });

            await base.OnInitializedAsync();
            // The first query runs only after both dropdown lists are built.
            await this.DoQuery();
        }

        private Task DoQuery () => QueryData(1);

        private Task QueryData (int page)
        {
            // The selection is cleared because the rows it points to are about to be replaced, and
            // the loading flag is shown before the request starts.
            currentSelected = null;
            this.pageIndex = page;
            this.isLoading = true;
            StateHasChanged();

            return Invoke(async () =>
            {
                DepositOrderApi depositOrderApi = new DepositOrderApi();
                // StartTime is sent as a date only, while EndTime keeps its time (23:59:59 by
                // default) so the whole last day is included. Status text maps to "0", "1" or "2",
                // and any other value, null included, sends "".
                var res = await depositOrderApi.DepositRecordRpt(new DepositRecordParam
                {
                    PageNumber = pageIndex,
                    PageSize = pageSize,

                    StartTime = beginTime.ToDateString(),
                    EndTime = endTime.ToDateTimeString(),

                    WorkerNo = worker,
                    StoreId = storeId,
                    TradeNo = ticketNo,
                    Mobile = mobile,

                    DepositType = status switch
                    {
                        "未取货" => "0",
                        "部分取货" => "1",
                        "已取货" => "2",

                        _ => "",
                    }
                });
                this.listData = res.ListData;
                // For example, totalCount 61 with pageSize 30 gives 61 / 30 ≈ 2.03, which rounds
                // up to 3 pages; a total of 0 gives 0 pages.
                this.pageCount = (int)Math.Ceiling((decimal)res.totalCount * (decimal.One) / this.pageSize);
            }, finallyAction: async () =>
            {
                // The loading flag is cleared and a re-render requested before initTable is called
                // on the page script.
                this.isLoading = false;
                StateHasChanged();
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }

        /// <summary>
        /// 选中表格中的一行
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private Task OnItemSelected (DepositRecordInfo item)
        {
            this.currentSelected = item;
            // The details are reset to a new empty list on every call, so a null item leaves no
            // stale details from the previous row.
            this.currentSelectedDetails = new List<DepositRecordDetail>();
            if (item != null)
            {
                // Ext1 must hold JSON array text; the cast to JArray throws if it parses to any
                // other token.
                currentSelectedDetails = ((JArray)JToken.Parse(currentSelected.Ext1.ToString())).ToObject<List<DepositRecordDetail>>();
            }
            return Task.CompletedTask;
        }
    }
}
