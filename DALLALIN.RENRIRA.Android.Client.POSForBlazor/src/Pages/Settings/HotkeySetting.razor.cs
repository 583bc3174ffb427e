/*
 * Renders a settings page with two hotkey tables, one for the cashier screen and one for checkout.
 * The user clicks a row and presses a key to assign it, and the page stores every row through
 * SettingBusiness.Instance.UpdateHookKeys. On initialization it loads the cached items by group,
 * then adds rows for cashier modules and payment types that have none yet. Edits change only the
 * two lists the page holds. A row click records its Id in selectedItemId, which the key handler
 * reads to find the item to change. Saving first rejects duplicate non-empty keys within each
 * list, while clear-all and restore-default overwrite every key and store the result at once.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    [Route("/setting-hotkey")]
    public class HotkeySetting:BasePage
    {
        /// <summary>
        /// Added as a bare attribute on every element so scoped style rules match; the raw markup
        /// strings embed it by hand because AddMarkupContent output bypasses AddAttribute.
        /// </summary>
        private const string CssScope = "b-s7j0z0dkig";

        /// <summary>
        /// Id of the row that receives key presses; while it is empty or matches no item, OnKeyDown
        /// finds nothing and returns.
        /// </summary>
        private string selectedItemId = string.Empty;

        /// <summary>
        /// Both lists are assigned in OnInitializedAsync before its first await, so they are set by
        /// the first render; lookups by Id search the cashier list first, then the settle list.
        /// </summary>
        private List<HookKeyItem> cashierHookKeyItems;
        private List<HookKeyItem> settleHookKeyItems;


        [Inject] BusinessDataService businessDataService { get; set; }

        /// <summary>
        /// Builds the page by hand with fixed sequence numbers per call site, which lets the
        /// renderer match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(0);
                header.AddAttribute(1, "Url", "setting-index");
                header.AddAttribute(2, "Title", "热键配置");
                header.CloseComponent();
            }));
            builder.AddAttribute(2, "Main", (RenderFragment)(main =>
            {
                main.OpenElement(0, "div");
                main.AddAttribute(1, "class", "m-set-main");
                main.AddAttribute(2, CssScope);

                main.OpenElement(3, "div");
                main.AddAttribute(4, "class", "m-set-main-left m-set-form");
                main.AddAttribute(5, CssScope);
                // Each group gets its own outer sequence (6 and 7) and opens a region, so the
                // sequence numbers inside RenderHookKeyGroup can restart at 0 for both calls
                // without clashing.
                RenderHookKeyGroup(main, 6, "收银界面", "height: calc(50% - 1rem);", cashierHookKeyItems);
                RenderHookKeyGroup(main, 7, "结账界面", "height: 50%", settleHookKeyItems);
                main.CloseElement();

                main.OpenElement(8, "div");
                main.AddAttribute(9, "class", "m-set-main-right");
                main.AddAttribute(10, CssScope);

                // Only the save button sets IsAsync; the clear and restore buttons do not.
                main.OpenComponent<BootstrapBlazor.Components.Button>(11);
                main.AddAttribute(12, "Color", BootstrapBlazor.Components.Color.Primary);
                main.AddAttribute(13, "IsAsync", true);
                main.AddAttribute(14, "Size", BootstrapBlazor.Components.Size.Large);
                main.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSave));
                main.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(0, "保存")));
                main.CloseComponent();

                main.OpenComponent<BootstrapBlazor.Components.Button>(17);
                main.AddAttribute(18, "Color", BootstrapBlazor.Components.Color.Primary);
                main.AddAttribute(19, "Size", BootstrapBlazor.Components.Size.Large);
                main.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearAll));
                main.AddAttribute(21, "ChildContent", (RenderFragment)(content => content.AddContent(0, "一键清除")));
                main.CloseComponent();

                main.OpenComponent<BootstrapBlazor.Components.Button>(22);
                main.AddAttribute(23, "Color", BootstrapBlazor.Components.Color.Primary);
                main.AddAttribute(24, "Size", BootstrapBlazor.Components.Size.Large);
                main.AddAttribute(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRest));
                main.AddAttribute(26, "ChildContent", (RenderFragment)(content => content.AddContent(0, "还原默认")));
                main.CloseComponent();

                main.CloseElement();
                main.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one labelled group: a static header table as markup, then a separate body table
        /// with one row per item, each with clear and restore-default actions.
        /// </summary>
        private void RenderHookKeyGroup(RenderTreeBuilder builder, int sequence, string label, string style, List<HookKeyItem> items)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-set-form-item");
            builder.AddAttribute(2, "style", style);
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, $"<div class=\"m-set-form-label\" {CssScope}>{label}</div>");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-set-form-control");
            builder.AddAttribute(7, CssScope);

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-fixed-header-table");
            builder.AddAttribute(10, CssScope);
            builder.AddMarkupContent(11,
                $"<div class=\"m-table-head\" {CssScope}><table {CssScope}><thead {CssScope}><tr {CssScope}>" +
                $"<th width=\"50%\" {CssScope}>功能说明</th>" +
                $"<th width=\"20%\" {CssScope}>热键</th>" +
                $"<th width=\"30%\" {CssScope}></th></tr></thead></table></div>");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-table-body");
            builder.AddAttribute(14, CssScope);
            builder.OpenElement(15, "table");
            builder.AddAttribute(16, CssScope);
            builder.OpenElement(17, "tbody");
            builder.AddAttribute(18, CssScope);

            // The same sequence numbers repeat on every iteration and rows carry no key, so the
            // renderer matches rows by position.
            foreach (var item in items)
            {
                builder.OpenElement(19, "tr");
                // Marks the row whose Id equals selectedItemId, which is how the user sees which
                // item the next key press will change.
                builder.AddAttribute(20, "class", selectedItemId == item.Id ? "selected" : "");
                // The lambda captures this iteration's item, so each row reports its own Id; the
                // event callback then re-renders the page and the selected class moves.
                builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectRow(item.Id)));
                // Key events reach a row only while it has focus, so the row also gets a tabindex
                // on the next line.
                builder.AddAttribute(22, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
                builder.AddAttribute(23, "tabindex", item.GetHashCode());
                builder.AddAttribute(24, CssScope);

                builder.OpenElement(25, "td");
                builder.AddAttribute(26, "width", "50%");
                builder.AddAttribute(27, CssScope);
                builder.AddContent(28, item.Module);
                builder.CloseElement();

                builder.OpenElement(29, "td");
                builder.AddAttribute(30, "width", "20%");
                builder.AddAttribute(31, CssScope);
                builder.AddContent(32, item.KeyCode);
                builder.CloseElement();

                builder.OpenElement(33, "td");
                builder.AddAttribute(34, "class", "btns");
                builder.AddAttribute(35, "width", "30%");
                builder.AddAttribute(36, CssScope);

                builder.OpenElement(37, "span");
                // Clearing sets the key to an empty string, which SaveBefore ignores when looking
                // for duplicates.
                builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ResetHookKey(item.Id, "")));
                builder.AddAttribute(39, CssScope);
                builder.AddContent(40, "清除 ");
                builder.CloseElement();

                builder.OpenElement(41, "span");
                // Restores this row's own DefaultKeyCode, taken from the module or payment type
                // when the row was created.
                builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ResetHookKey(item.Id, item.DefaultKeyCode)));
                builder.AddAttribute(43, CssScope);
                builder.AddContent(44, "恢复默认 ");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes, in order, tbody, table, the body div, the table wrapper, the form-control
            // div and the form-item div opened above.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            // The page works on copies of the cached items, so edits reach the cache only after
            // a successful save.
            cashierHookKeyItems = BusinessDataCache.Cache.HookKeyItems.FindAll(
                t => t.Group == HookKeyGroupEnum.CASHIER.ToStr()).DeepCloneByEmit();

            // Settle rows come from the CHECKOUT group only, so payment rows added below with a
            // different Group value are found here only if their stored Group matches.
            settleHookKeyItems = BusinessDataCache.Cache.HookKeyItems.FindAll(
                t => t.Group == HookKeyGroupEnum.CHECKOUT.ToStr()).DeepCloneByEmit();

            // 收银功能键：每个收银界面功能键一行（同结算方式），默认热键取功能键的快捷键，保存后收银界面按热键即执行该功能
            foreach (var module in BusinessDataCache.Cache.Modules.Where(m => m.Area == ModuleArea.fixemain.ToString()).OrderBy(m => m.OrderNo))
            {
                // A module already represented by a row (matched on Module equal to the module's
                // KeyCode) is skipped, so reopening the page after a save adds no duplicates.
                if (cashierHookKeyItems.Exists(x => x.Module == module.KeyCode))
                    continue;
                // New rows get a fresh id and an empty KeyCode, so the function has no hotkey
                // until the user assigns one or restores defaults.
                cashierHookKeyItems.Add(new HookKeyItem()
                {
                    KeyCode = string.Empty,
                    MenuType = HookKeyTypeEnum.菜单,
                    Group = HookKeyGroupEnum.CASHIER.ToStr(),
                    Module = module.KeyCode,
                    Id = SnowFlakeUtil.GetIdStr(),
                    DefaultKeyCode = module.Shortcut
                });
            }

            //结算方式数据
            var payTypes = BusinessDataCache.Cache.PayTypes;
            var tHookKeyItems = new List<HookKeyItem>();
            // With no cached payment types, the settle list stays as loaded.
            if (payTypes != null && payTypes.Count > 0)
            {
                // Payment types with any of these names never get a hotkey row.
                var noItems = new string[] { "现金", "微信","支付宝","银行卡","储值卡","抹零","人民币","代金券","银联云闪付" };

                foreach (var payMode in payTypes)
                {
                    if (noItems.Contains(payMode.Name))
                        continue;
                    // Skips a payment type that already has a PAY row with the same name in the
                    // loaded list.
                    if (settleHookKeyItems.Exists(x => x.MenuType == HookKeyTypeEnum.PAY && x.Module.Equals(payMode.Name)))
                        continue;

                    // New rows go into a separate list and are appended in one step after the
                    // loop.
                    tHookKeyItems.Add(new HookKeyItem()
                    {
                        KeyCode = string.Empty,
                        MenuType = HookKeyTypeEnum.PAY,
                        Group = "收银结账",
                        Module = payMode.Name,
                        Id = SnowFlakeUtil.GetIdStr(),
                        DefaultKeyCode = payMode.Shortcut
                    });
                }
            }

            if (tHookKeyItems.Count > 0)
            {
                settleHookKeyItems.AddRange(tHookKeyItems);
            }
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Finds the item by Id in either list and sets its key; an unknown Id changes nothing.
        /// </summary>
        void ResetHookKey(string id,string key)
        {
            HookKeyItem data = cashierHookKeyItems.Find(t => t.Id == id);
            if(data == null)
                data = settleHookKeyItems.Find(t => t.Id == id);
            if (data == null)
                return;
            data.KeyCode = key;
            StateHasChanged();
        }

        void OnSelectRow(string id)
        {
            selectedItemId = id;
        }

        /// <summary>
        /// Stores the pressed key's value, such as "F2", as the selected row's KeyCode.
        /// </summary>
        void OnKeyDown(KeyboardEventArgs ev)
        {
            // Presses with Ctrl, Alt or Shift held are ignored, so only single unmodified keys are
            // recorded.
            if (ev.CtrlKey || ev.AltKey || ev.ShiftKey)
                return;

            HookKeyItem data = cashierHookKeyItems.Find(t => t.Id == selectedItemId);
            if(data == null)
                data = settleHookKeyItems.Find(t => t.Id == selectedItemId);
            if (data == null)
                return;
            data.KeyCode = ev.Key;
            StateHasChanged();
        }

        /// <summary>
        /// Returns false after showing an error when a list holds the same non-empty key twice.
        /// Example: cashier keys F1, F1, "", "" form the groups F1 (2) and "" (2); the empty group
        /// is excluded, so "F1" is reported. Only keys within one list are compared, so the same
        /// key may appear once in each list.
        /// </summary>
        private async Task<bool> SaveBefore()
        {
            //验证双上设置 验证1必须是代单值
            var errorItems = cashierHookKeyItems.GroupBy(x => x.KeyCode).Where(x => !string.IsNullOrEmpty(x.Key) && x.Count() > 1).ToList();
            if (errorItems != null && errorItems.Count > 0)
            {
                var keys = errorItems.Select(x => x.Key).ToArray();
                var keyString = string.Join(",", keys);
                // Returning here means the settle list is not checked until the cashier duplicates
                // are resolved.
                await AlertDialog.ShowErrorMessage($"收银界面热键设置重复：{keyString}");
                return false;
            }

            //验证双上设置 验证1必须是代单值
            errorItems = settleHookKeyItems.GroupBy(x => x.KeyCode).Where(x => !string.IsNullOrEmpty(x.Key) && x.Count() > 1).ToList();
            if (errorItems != null && errorItems.Count > 0)
            {
                var keys = errorItems.Select(x => x.Key).ToArray();
                var keyString = string.Join(",", keys);
                await AlertDialog.ShowErrorMessage($"收银结账界面热键设置重复：{keyString}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops if validation fails, otherwise stamps every item with the current worker's number
        /// and stores both lists together behind a loading message.
        /// </summary>
        private async Task OnSave()
        {
            if (!await SaveBefore()) return;

            // The stamp is set on the page's items before the update runs, so it stays on them
            // even if the update fails.
            foreach (var item in cashierHookKeyItems)
            {
                item.ModifyUser = BusinessConsts.Worker.No;
            }
            foreach (var item in settleHookKeyItems)
            {
                item.ModifyUser = BusinessConsts.Worker.No;
            }

            await InvokeInLoading(async () =>
            {
                // Cashier items come first, then settle items, in one list for a single update
                // call.
                var items = new List<HookKeyItem>();
                items.AddRange(cashierHookKeyItems);
                items.AddRange(settleHookKeyItems);

                await SettingBusiness.Instance.UpdateHookKeys(items);

                await AlertDialog.ShowInfoMessage("保存成功！");
            }, null, null, "正在保存中,请稍候...");
        }

        /// <summary>
        /// After confirmation, blanks every key in both lists and stores them at once without
        /// SaveBefore, since empty keys never count as duplicates. Any exception, including from
        /// the dialog, is caught and shown as an error.
        /// </summary>
        private async Task OnClearAll()
        {
            try
            {
                //提示清空
                var dialogResult = await AlertDialog.ShowConfirm("确认要清除所有热键数据吗?");

                if (dialogResult != DialogResult.Yes)
                    return;

                //清空所有数据
                cashierHookKeyItems.ForEach(t => t.KeyCode = "");
                settleHookKeyItems.ForEach(t => t.KeyCode = "");

                // ModifyUser is not set on this path, unlike OnSave.
                var items = new List<HookKeyItem>();
                items.AddRange(cashierHookKeyItems);
                items.AddRange(settleHookKeyItems);

                await SettingBusiness.Instance.UpdateHookKeys(items);
                await AlertDialog.ShowInfoMessage("清除成功！");
                // Re-renders so both tables show the cleared keys.
                StateHasChanged();
            }catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage("一键清空热键发生异常:" + ex.Message);
            }
        }

        /// <summary>
        /// After confirmation, sets every key to its default and stores both lists without
        /// SaveBefore, so defaults that repeat within a list are saved as they are. It has no
        /// try/catch, so a failure from UpdateHookKeys passes to the caller.
        /// </summary>
        private async Task OnRest()
        {
            //提示还原
            var dialogResult = await AlertDialog.ShowConfirm("确认要还原所有热键数据吗?");

            if (dialogResult != DialogResult.Yes)
                return;

            //设置默认值
            cashierHookKeyItems.ForEach(t => t.KeyCode = t.DefaultKeyCode);
            settleHookKeyItems.ForEach(t => t.KeyCode = t.DefaultKeyCode);

            var items = new List<HookKeyItem>();
            items.AddRange(cashierHookKeyItems);
            items.AddRange(settleHookKeyItems);

            await SettingBusiness.Instance.UpdateHookKeys(items);
            await AlertDialog.ShowInfoMessage("还原成功！");
            // Re-renders so both tables show the restored defaults.
            StateHasChanged();
        }
    }
}
