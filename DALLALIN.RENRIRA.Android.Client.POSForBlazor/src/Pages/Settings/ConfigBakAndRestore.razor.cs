/*
 * Builds a settings page with two tabs. The first tab lists the current POS's backups and lets the
 * user create or delete one. The second lists backups filtered by store and restores chosen parts
 * of one of them. BuildRenderTree builds the page by hand and passes each tab body to BuildBakTab
 * or BuildRestoreTab. OnInitializedAsync loads both backup lists and the store options. Each
 * button handler checks the online flag, a selection and a confirm dialog, then calls
 * SettingBusiness inside InvokeInLoading and reloads the lists. Clicking a row stores that record
 * in restoreSelected or currentPosBakSelected, and the handlers read it from there.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    [Route("/setting-bakandrestore")]
    public class ConfigBakAndRestore : BasePage
    {
        /// <summary>
        /// Scope attribute added to every element this page emits, so scoped CSS rules match. The
        /// same literal is written inline in the raw markup strings below, so a change here must
        /// also be made there.
        /// </summary>
        private const string CssScope = "b-74l2gzglk8";

        /// <summary>
        /// The integer passed with each call is a Blazor sequence number. It must stay fixed for
        /// each source position so the renderer can diff between renders. Each RenderFragment
        /// lambda starts its own builder, and its numbers continue the outer count only by
        /// convention.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            // The Header slot gets a back-navigation bar that returns to the settings index.
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "setting-index");
                header.AddAttribute(4, "Title", "设置备份还原");
                header.CloseComponent();
            }));
            // The Main slot holds a Tab with two TabItems: backup, then restore. Their bodies come
            // from the two Build methods, wrapped as RenderFragment delegates.
            builder.AddAttribute(5, "Main", (RenderFragment)(main =>
            {
                main.OpenComponent<Tab>(6);
                main.AddAttribute(7, "ChildContent", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<TabItem>(8);
                    tabs.AddAttribute(9, "Text", "备份");
                    tabs.AddAttribute(10, "ChildContent", new RenderFragment(BuildBakTab));
                    tabs.CloseComponent();
                    tabs.AddMarkupContent(11, " ");
                    tabs.OpenComponent<TabItem>(12);
                    tabs.AddAttribute(13, "Text", "还原");
                    tabs.AddAttribute(14, "ChildContent", new RenderFragment(BuildRestoreTab));
                    tabs.CloseComponent();
                }));
                main.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the backup tab: a name input, a backup button and a delete button, then a table
        /// of listCurrentPosBaks and a note below it. Every Open call is matched by a CloseElement
        /// or CloseComponent, in reverse order.
        /// </summary>
        private void BuildBakTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "table-toolbar");
            builder.AddAttribute(5, CssScope);
            builder.OpenComponent<BootstrapInput<string>>(6);
            builder.AddAttribute(7, "style", "width: 18.75rem");
            builder.AddAttribute(8, "PlaceHolder", "请输入新备份的名称，不输入则默认生成");
            // Two-way binding: Value shows bakFileName, ValueChanged writes it back, and
            // ValueExpression lets the input component identify the bound field.
            builder.AddAttribute(9, "Value", bakFileName);
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bakFileName = value));
            builder.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => bakFileName));
            builder.CloseComponent();
            builder.AddMarkupContent(12, " ");
            builder.OpenComponent<Button>(13);
            builder.AddAttribute(14, "IsAsync", true);
            builder.AddAttribute(15, "Color", Color.Primary);
            builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateBakData));
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(18, "备份")));
            builder.CloseComponent();
            builder.AddMarkupContent(19, " ");
            builder.OpenComponent<Button>(20);
            builder.AddAttribute(21, "IsAsync", true);
            builder.AddAttribute(22, "Color", Color.Danger);
            builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteBakData));
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddContent(25, "删除")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "m-table-wrapper");
            builder.AddAttribute(28, "style", "height: calc(100% - 7.77083rem); margin-top: 1rem;");
            builder.AddAttribute(29, CssScope);
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "m-table-container");
            builder.AddAttribute(32, CssScope);
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "m-table-inner");
            builder.AddAttribute(35, CssScope);
            builder.OpenElement(36, "table");
            builder.AddAttribute(37, CssScope);
            builder.AddMarkupContent(38, "<colgroup b-74l2gzglk8><col style=\"width: 5%\" b-74l2gzglk8> <col style=\"width: 80%\" b-74l2gzglk8> <col style=\"width: 15%\" b-74l2gzglk8></colgroup>");
            builder.AddMarkupContent(39, "<thead b-74l2gzglk8><tr b-74l2gzglk8><th b-74l2gzglk8>行号</th> <th b-74l2gzglk8>文件名</th> <th b-74l2gzglk8>创建时间</th></tr></thead>");
            builder.OpenElement(40, "tbody");
            builder.AddAttribute(41, CssScope);
            // Rows are emitted only when the list has items. An empty list leaves the tbody empty,
            // with the header still shown.
            if (!listCurrentPosBaks.IsNullOrEmpty())
            {
                // Row numbers are counted here, not taken from the data. They start at 1 and
                // follow list order, so the first record shows 1 and the third shows 3.
                int rowNo = 1;
                foreach (var data in listCurrentPosBaks)
                {
                    builder.OpenElement(42, "tr");
                    // A row gets the "selected" class when its id matches the stored selection.
                    // The null-conditional makes every row unselected while nothing is chosen.
                    builder.AddAttribute(43, "class", currentPosBakSelected?.id == data.id ? "selected" : "");
                    // The callback is created with this component as receiver. After the click
                    // sets currentPosBakSelected, the page re-renders and the highlight moves to
                    // the clicked row.
                    builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => currentPosBakSelected = data));
                    builder.AddAttribute(45, CssScope);
                    // Keys each row by record id, so the diff matches rows by record rather than
                    // by position after the list is reloaded.
                    builder.SetKey(data.id);
                    builder.OpenElement(46, "td");
                    builder.AddAttribute(47, CssScope);
                    builder.AddContent(48, rowNo++);
                    builder.CloseElement();
                    builder.OpenElement(49, "td");
                    builder.AddAttribute(50, CssScope);
                    builder.AddContent(51, data.name);
                    builder.CloseElement();
                    builder.OpenElement(52, "td");
                    builder.AddAttribute(53, CssScope);
                    builder.AddContent(54, data.createDate.ToDateTimeString());
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            // Closes tbody, table, m-table-inner, m-table-container and m-table-wrapper, in that
            // order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(55, "<div style=\"margin-top: 1rem\" b-74l2gzglk8><p b-74l2gzglk8>注：最多只能备份5条；超过5条时，覆盖最早的备份。</p>\r\n                        <p b-74l2gzglk8>备份设置包括：基础设置、收银设置、打印设置、商品类别显示设置</p></div>");
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the restore tab: a store selector and a restore button, then a table of listBaks
        /// with store and POS number columns, then three checkboxes that pick which setting groups
        /// to restore.
        /// </summary>
        private void BuildRestoreTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "table-toolbar");
            builder.AddAttribute(5, CssScope);
            builder.OpenComponent<Select<string>>(6);
            builder.AddAttribute(7, "Items", (IEnumerable<SelectedItem>)stores);
            builder.AddAttribute(8, "Value", searchStoreId);
            // Choosing a store reloads listBaks for it. A null or blank value is sent as "0",
            // which is also the value of the all-stores option inserted in OnInitializedAsync. The
            // async EventCallback re-renders after the await, so the table shows the new list.
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
            {
                searchStoreId = value;
                listBaks = await SettingBusiness.Instance.QuerySettingBakData(searchStoreId.IsNullOrWhiteSpace() ? "0" : searchStoreId);
            }));
            builder.AddAttribute(10, "ValueExpression", (Expression<Func<string>>)(() => searchStoreId));
            builder.CloseComponent();
            builder.AddMarkupContent(11, " ");
            builder.OpenComponent<Button>(12);
            builder.AddAttribute(13, "IsAsync", true);
            builder.AddAttribute(14, "Color", Color.Primary);
            builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRestore));
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(17, "还原")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-table-wrapper");
            builder.AddAttribute(20, "style", "height: calc(100% - 5.45833rem); margin-top: 1rem;");
            builder.AddAttribute(21, CssScope);
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "m-table-container");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-table-inner");
            builder.AddAttribute(27, CssScope);
            builder.OpenElement(28, "table");
            builder.AddAttribute(29, CssScope);
            builder.AddMarkupContent(30, "<colgroup b-74l2gzglk8><col style=\"width: 5%\" b-74l2gzglk8> <col style=\"width: 15%\" b-74l2gzglk8> <col style=\"width: 7%\" b-74l2gzglk8> <col style=\"width: 58%\" b-74l2gzglk8> <col style=\"width: 15%\" b-74l2gzglk8></colgroup>");
            builder.AddMarkupContent(31, "<thead b-74l2gzglk8><tr b-74l2gzglk8><th b-74l2gzglk8>行号</th> <th b-74l2gzglk8>门店</th> <th b-74l2gzglk8>pos编号</th> <th b-74l2gzglk8>文件名</th> <th b-74l2gzglk8>创建时间</th></tr></thead>");
            builder.OpenElement(32, "tbody");
            builder.AddAttribute(33, CssScope);
            // The same row logic as the backup tab, but it reads listBaks and stores the clicked
            // record in restoreSelected. The two tabs therefore keep separate selections.
            if (!listBaks.IsNullOrEmpty())
            {
                int rowNo = 1;
                foreach (var data in listBaks)
                {
                    builder.OpenElement(34, "tr");
                    builder.AddAttribute(35, "class", restoreSelected?.id == data.id ? "selected" : "");
                    builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => restoreSelected = data));
                    builder.AddAttribute(37, CssScope);
                    builder.SetKey(data.id);
                    builder.OpenElement(38, "td");
                    builder.AddAttribute(39, CssScope);
                    builder.AddContent(40, rowNo++);
                    builder.CloseElement();
                    builder.OpenElement(41, "td");
                    builder.AddAttribute(42, CssScope);
                    builder.AddContent(43, data.storeName);
                    builder.CloseElement();
                    builder.OpenElement(44, "td");
                    builder.AddAttribute(45, CssScope);
                    builder.AddContent(46, data.posNo);
                    builder.CloseElement();
                    builder.OpenElement(47, "td");
                    builder.AddAttribute(48, CssScope);
                    builder.AddContent(49, data.name);
                    builder.CloseElement();
                    builder.OpenElement(50, "td");
                    builder.AddAttribute(51, CssScope);
                    builder.AddContent(52, data.createDate.ToDateTimeString());
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            // Closes tbody, table and the three wrapper divs of the restore table.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "tabs-footer");
            builder.AddAttribute(55, CssScope);
            builder.AddMarkupContent(56, "<span b-74l2gzglk8>选择要还原的设置：</span> ");
            // Each checkbox is bound two-way to one of baseSetting, cashSetting and printSetting.
            // OnRestore passes these three flags to RestoreSetting.
            builder.OpenComponent<Checkbox<bool>>(57);
            builder.AddAttribute(58, "DisplayText", "基础设置");
            builder.AddAttribute(59, "ShowAfterLabel", true);
            builder.AddAttribute(60, "Value", baseSetting);
            builder.AddAttribute(61, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => baseSetting = value));
            builder.AddAttribute(62, "ValueExpression", (Expression<Func<bool>>)(() => baseSetting));
            builder.CloseComponent();
            builder.AddMarkupContent(63, " ");
            builder.OpenComponent<Checkbox<bool>>(64);
            builder.AddAttribute(65, "DisplayText", "收银设置");
            builder.AddAttribute(66, "ShowAfterLabel", true);
            builder.AddAttribute(67, "Value", cashSetting);
            builder.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => cashSetting = value));
            builder.AddAttribute(69, "ValueExpression", (Expression<Func<bool>>)(() => cashSetting));
            builder.CloseComponent();
            builder.AddMarkupContent(70, " ");
            builder.OpenComponent<Checkbox<bool>>(71);
            builder.AddAttribute(72, "DisplayText", "打印设置");
            builder.AddAttribute(73, "ShowAfterLabel", true);
            builder.AddAttribute(74, "Value", printSetting);
            builder.AddAttribute(75, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => printSetting = value));
            builder.AddAttribute(76, "ValueExpression", (Expression<Func<bool>>)(() => printSetting));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// On the first render only, calls the JavaScript function initTable. The table elements
        /// exist in the DOM only after a render, and the firstRender check keeps the call from
        /// repeating on later renders.
        /// </summary>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
                await JSRuntime.InvokeVoidAsync("initTable");
        }


        /// <summary>
        /// Loads both backup lists and builds the store options from BusinessDataCache.
        /// searchStoreId is still null at this point, so the store query is sent with "0". If any
        /// step throws, the handler waits 500 ms and shows the exception message, and base
        /// initialization still runs afterwards.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            try
            {
                listBaks = await SettingBusiness.Instance.QuerySettingBakData(searchStoreId.IsNullOrWhiteSpace() ? "0" : searchStoreId);
                listCurrentPosBaks = await SettingBusiness.Instance.QueryCurrentPosBakData();
                stores = BusinessDataCache.Cache.Stores.Select(s => new SelectedItem
                {
                    Text = s.Name,
                    Value = s.Id
                }).ToList();
                // The all-stores entry is inserted at index 0, so it appears first in the
                // selector. Its value "0" matches the fallback used in every QuerySettingBakData
                // call.
                stores.Insert(0, new SelectedItem
                {
                    Text = "全部门店",
                    Value = "0"
                });
            }
            catch (Exception e)
            {
                await Task.Delay(500);
                await AlertDialog.ShowErrorMessage(e.Message);
            }
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Returns one page of listCurrentPosBaks for a table query. With PageIndex 2 and PageItems
        /// 10 it skips 10 and takes the next 10. TotalCount is always the full list count, so the
        /// pager can size itself.
        /// </summary>
        private Task<QueryData<BakPosLocalSettingResponse>> OnBakTablePageIndexChange(QueryPageOptions ev)
        {
            var items = listCurrentPosBaks.Skip((ev.PageIndex - 1) * ev.PageItems).Take(ev.PageItems);

            var data = new QueryData<BakPosLocalSettingResponse>()
            {
                Items = items,
                TotalCount = listCurrentPosBaks.Count,
                IsSorted = false,
                IsFiltered = false,
                IsSearch = false
            };
            return Task.FromResult(data);
        }
        /// <summary>
        /// Creates a backup. It stops with an error when BusinessConsts.Online is false, and stops
        /// silently unless the user confirms.
        /// </summary>
        private async Task OnCreateBakData()
        {
            var yes = BusinessConsts.Online;
            if (!yes)
            {
                await AlertDialog.ShowErrorMessage("网络异常，无法备份");
                return;
            }
            var result = await AlertDialog.ShowConfirm("您确定备份吗?", "操作提示", true, true, Size.Small, "确认", "取消");
            if (result != DialogResult.Yes)
                return;

            // Inside the loading overlay: fills a SettingCloudBakVModel from local settings,
            // serializes it with ToString and uploads it under bakFileName, which may be null or
            // empty. It then reloads both lists so the new backup appears in both tabs. The last
            // step waits one second before the overlay closes.
            await InvokeInLoading(async () =>
            {
                var settingBakData = new SettingCloudBakVModel();
                await settingBakData.InitSettingDataFromLocal();
                var data = settingBakData.ToString();
                await SettingBusiness.Instance.UploadSetting(data, bakFileName);
                listCurrentPosBaks = await SettingBusiness.Instance.QueryCurrentPosBakData();
                listBaks = await SettingBusiness.Instance.QuerySettingBakData(searchStoreId.IsNullOrWhiteSpace() ? "0" : searchStoreId);
                await Task.Delay(1000);
            }, null, null, "备份中，请稍候...");
        }
        /// <summary>
        /// Deletes the backup selected on the backup tab, after the online check, a selection check
        /// and a confirmation, in that order.
        /// </summary>
        private async Task OnDeleteBakData()
        {
            var yes = BusinessConsts.Online;
            if (!yes)
            {
                await AlertDialog.ShowErrorMessage("网络异常，无法备份");
                return;
            }
            // The selection is copied into a local before any await. A row click while a dialog is
            // open therefore cannot change which record gets deleted.
            var selectedItem = currentPosBakSelected;
            if (selectedItem == null)
            {
                await AlertDialog.ShowErrorMessage("请选择要删除的记录");
                return;
            }
            var result = await AlertDialog.ShowConfirm("您确定要删除吗?", "操作提示", true, true, Size.Small, "确认", "取消");
            if (result != DialogResult.Yes)
                return;

            await InvokeInLoading(async () =>
            {
                // The record id is converted with ToLong before deletion. Both lists are then
                // reloaded and StateHasChanged is called so the tables redraw.
                await SettingBusiness.Instance.DeleteSettingData(selectedItem.id.ToLong());
                listCurrentPosBaks = await SettingBusiness.Instance.QueryCurrentPosBakData();
                listBaks = await SettingBusiness.Instance.QuerySettingBakData(searchStoreId.IsNullOrWhiteSpace() ? "0" : searchStoreId);
                StateHasChanged();

            }, null, null, "删除中，请稍候...");
        }

        /// <summary>
        /// Prefix that a backup name must start with before it can be restored. StartsWith compares
        /// it case-sensitively against the whole prefix, including the pipe.
        /// </summary>
        private const string ANDROID_FLAG = "ANDROID|";
        /// <summary>
        /// Restores the selected backup. The checks run in this order: at least one checkbox
        /// ticked, online, a record selected, then a name prefix check. Each failed check shows its
        /// own error and returns before any confirmation.
        /// </summary>
        private async Task OnRestore()
        {
            if (!baseSetting && !cashSetting && !printSetting)
            {
                await AlertDialog.ShowErrorMessage("请勾选要还原的设置");
                return;
            }
            var yes = BusinessConsts.Online;
            if (!yes)
            {
                await AlertDialog.ShowErrorMessage("网络异常，无法还原");
                return;
            }

            var selectedItem = restoreSelected;
            if (selectedItem == null)
            {
                await AlertDialog.ShowErrorMessage("请选择要还原的记录");
                return;
            }
            // Backups whose name lacks ANDROID_FLAG are refused. For example, a name starting with
            // "ANDROID|" passes, while the same name without the pipe is rejected.
            if (!selectedItem.name.StartsWith(ANDROID_FLAG))
            {
                await AlertDialog.ShowErrorMessage("无法还原其它平台的设置");
                return;
            }

            // The confirmation text names the backup as store-POS-filename, so the user can check
            // the exact record before restoring.
            var result = await AlertDialog.ShowConfirm($"确定要原还[{selectedItem.storeName}-{selectedItem.posNo}-{selectedItem.name}]的备份吗?", "操作提示", true, true, Size.Small, "确认", "取消");
            if (result != DialogResult.Yes)
                return;

            await InvokeInLoading(async () =>
            {
                // Fetches the stored settings JSON by record id, turns it back into a
                // SettingCloudBakVModel and applies only the groups whose checkbox flag is true.
                var settingDataJson = (await SettingBusiness.Instance.QuerySettingData(selectedItem.id.ToLong())).settingData;
                var bakSettingData = SettingCloudBakVModel.ConvertToModel(settingDataJson);
                await bakSettingData.RestoreSetting(baseSetting, cashSetting, printSetting);

            }, null, null, "还原中，请稍候...");
            // The success message is shown once InvokeInLoading has returned, outside the loading
            // overlay.
            await AlertDialog.ShowInfoMessage("还原成功！");
        }
        [Inject]
        private BusinessDataService BusinessDataService { get; set; }

        /// <summary>
        /// Name typed for a new backup. It is bound to the input on the backup tab and passed
        /// unchanged to UploadSetting.
        /// </summary>
        private string bakFileName;

        /// <summary>
        /// Store filter for the restore tab. It stays null until a store is picked, and every query
        /// maps null or blank to "0".
        /// </summary>
        private string searchStoreId;

        /// <summary>
        /// The three restore flags start as true, so a restore applies every group unless the user
        /// unticks some.
        /// </summary>
        private bool baseSetting = true;
        private bool cashSetting = true;
        private bool printSetting = true;
        /// <summary>
        /// Selector options. This is null until OnInitializedAsync builds it from the store cache.
        /// </summary>
        private List<SelectedItem> stores;

        /// <summary>
        /// Both lists start empty rather than null, so renders that happen before loading finishes
        /// draw empty tables.
        /// </summary>
        private List<BakPosLocalSettingResponse> listBaks = new List<BakPosLocalSettingResponse>();
        private List<BakPosLocalSettingResponse> listCurrentPosBaks = new List<BakPosLocalSettingResponse>();

        /// <summary>
        /// The selected record on each tab. The handlers read these fields, and row clicks are the
        /// only thing that sets them.
        /// </summary>
        private BakPosLocalSettingResponse restoreSelected;
        private BakPosLocalSettingResponse currentPosBakSelected;
    }
}
