/*
 * Shows a paged member list filtered by level, card status, keyword and whether only cards opened
 * at the current store are shown. Initialization reads that store flag from cached config, builds
 * both dropdowns with an "all" entry first, then runs the first search. Every search goes through
 * QueryData, which sets the page, raises the loading flag, calls MemberBusiness and recomputes the
 * page count from the shared pageIndex, pageSize and filter properties. Changes to the store
 * filter are saved back to the config key read at start-up.
 */
using System.Threading.Tasks;
using System.Web;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using ZXing;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member;

/// <summary>
/// 会员查询列表页面
/// </summary>
[Route("/member-query")]
public partial class MemberQueryPage
{
    private List<MemberListResponse> listData = new ();

    /// <summary>
    /// 请求中
    /// </summary>
    private bool isLoading = false;

    private int pageCount = 1;

    private int pageIndex = 1;

    private int pageSize = 30;

    private string ReturnUrl => "member-index";

    /// <summary>
    /// 仅显示当前门店开的会员卡
    /// </summary>
    private bool ShowCurrentStore { get; set; } = false;

    /// <summary>
    /// 只显示当前门店开的会员卡
    /// </summary>
    private bool OnlyShowCurrentStore { get; set; } = false;

    #region 通用字段

    /// <summary>
    /// 会员等级 下拉列表
    /// </summary>
    private List<SelectedItem> MemberLevels { get; set; } = null!;

    /// <summary>
    /// 选择的会员等级
    /// </summary>
    private SelectedItem? SelectedMemberLevel { get; set; }

    /// <summary>
    /// 会员卡状态 下拉列表
    /// </summary>
    private List<SelectedItem> MemberStatus { get; set; } = null!;

    /// <summary>
    /// 选择的会员卡状态
    /// </summary>
    private SelectedItem? SelectedMemberStatus { get; set; }

    /// <summary>
    /// 查询关键词
    /// </summary>
    private string? Keyword { get; set; }

    #endregion

    #region override

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // 是否仅显示当前门店开户的会员卡
        ShowCurrentStore = BusinessDataCache.Cache.GlobalConfigStringValue("show_only_store_member", "0") == "1";
        // Store-only mode applies only when the line setting is "1" and the store number is not
        // "0000"; it then forces ShowCurrentStore on regardless of the saved choice.
        OnlyShowCurrentStore = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "currentStoreMember") == "1" &&
                               BusinessConsts.StoreNo != "0000";
        if (OnlyShowCurrentStore)
        {
            ShowCurrentStore = true;
        }

        // 会员等级 下拉列表
        MemberLevels = BusinessDataCache.Cache.MemberLevels.Select(o => new SelectedItem()
        {
            Text = o.Name,
            Value = o.Id
        }).ToList();
        // An empty value means all levels, matching the empty-string fallback QueryData sends when
        // nothing is selected.
        MemberLevels.Insert(0, new SelectedItem()
        {
            Text = "全部会员等级",
            Value = string.Empty
        });

        // 会员卡状态 下拉列表
        MemberStatus = Enum.GetValues(typeof(MemberCardStatusEnum)).Cast<object>().Select(x => new SelectedItem()
        {
            Value = Convert.ToInt32(x).ToString(),
            Text = x.ToString()
        }).ToList();
        // "-1" means all statuses, the same value QueryData passes as the conversion default.
        MemberStatus.Insert(0, new SelectedItem()
        {
            Value = "-1",
            Text = "全部会员卡状态"
        });

        await Search();
    }

    #endregion

    #region 表格-相关

    private Task Search()
    {
        return QueryData(1);
    }

    /// <summary>
    /// 获取表格数据
    /// </summary>
    private Task QueryData(int page)
    {
        // A page of 0 or less keeps the current pageIndex, so the same page is queried again.
        if (page > 0)
        {
            pageIndex = page;
        }

        isLoading = true;
        // Requests a render before the query so the loading state is visible while it runs.
        StateHasChanged();

        return Invoke(async () =>
        {
            var res = await MemberBusiness.Instance.QueryMemberList((SelectedMemberLevel?.Value ?? string.Empty), Keyword, pageIndex,
                pageSize, ShowCurrentStore == true ? 1 : 0, TryConvertUtil.ToInt(SelectedMemberStatus?.Value, -1));
            listData = res.ListData;
            // Multiplying by decimal.One avoids integer division: 61 members with pageSize 30
            // gives 2.033…, rounded up to 3 pages.
            pageCount = (int) Math.Ceiling(res.totalCount * decimal.One / pageSize);
        }, finallyAction: async () =>
        {
            isLoading = false;
            StateHasChanged();
            // initTable is invoked after the list is replaced and a re-render is requested.
            await JSRuntime.InvokeVoidAsync("initTable");
        });
    }

    /// <summary>
    /// 会员卡过滤当前门店开户变更
    /// </summary>
    /// <returns></returns>
    private Task OnValueChanged()
    {
        // Saves under the key read in OnInitializedAsync so the choice is restored next time. This
        // only saves the setting and does not run a new search.
        return BusinessDataCache.Cache.SaveConfig("operate_remember", "show_only_store_member", ShowCurrentStore ? "1" : "0");
    }

    #endregion
}
