/*
 * Lets the user pick one or more adjust-price tickets from a searchable list and returns the
 * picked tickets as the dialog's result. BuildRenderTree builds the markup by hand and chains the
 * search bar, the ticket table and the footer. Initialization and the search button both run
 * Query, which replaces the ticket list and empties the selection. Each row's checkbox reads from
 * and writes to the shared selected list through ChangeSelected. Submit hands that list to Close
 * only when it is non-empty, and after the first render a script function named initTable is
 * called once.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Linq.Expressions;
using static System.Collections.Specialized.BitVector32;
namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    public class BarcodeScaleImportAdjustPriceDialog : BaseDialog<List<AdjustPriceTicketResponse>>
    {
        /// <summary>
        /// Added as a valueless attribute to every element this component renders, so style rules
        /// scoped to that attribute reach the hand-built markup.
        /// </summary>
        private const string CssScope = "b-vgx48xth9y";
        private static readonly string[] ColumnWidths = { "2.5rem", "11rem", "10rem", "6.25rem", "10rem", "6.25rem", "10rem" };
        private static readonly string[] ColumnTitles = { "", "单号", "生效时间", "制单人", "制单时间", "备注", "审核日期" };

        private DateTime beginTime = DateTime.Now.Date;
        /// <summary>
        /// The default range covers only today: midnight today plus one day minus one second, so it
        /// runs from 00:00:00 to 23:59:59 of the current date.
        /// </summary>
        private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        private string sn;
        private List<AdjustPriceTicketResponse> tickets = new List<AdjustPriceTicketResponse>();
        private List<AdjustPriceTicketResponse> selected = new List<AdjustPriceTicketResponse>();
        /// <summary>
        /// Filled once when the dialog instance is created and keyed by SpecId; ToDictionary throws
        /// if two returned products share a SpecId.
        /// </summary>
        private Dictionary<string, ProductExt> allProducts = ProductBusiness.Instance.GetPosCanSaleProduct().ToDictionary(k => k.SpecId, v => v);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");
            builder.AddAttribute(5, CssScope);
            BuildSearch(builder);
            BuildTable(builder);
            builder.CloseElement();
            BuildFooter(builder);
            builder.CloseElement();
        }

        private void BuildSearch(RenderTreeBuilder builder)
        {
            // A region restarts sequence numbering, so each Build method can number its own frames
            // from 0 without clashing with the numbers its caller uses.
            builder.OpenRegion(10);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "search-wrap");
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<Row>(3);
            builder.AddAttribute(4, "ItemsPerRow", ItemsPerRow.Three);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<Row>(0);
                row.AddAttribute(1, "ColSpan", (int?)2);
                row.AddAttribute(2, "ChildContent", (RenderFragment)BuildDateRange);
                row.CloseComponent();

                row.OpenComponent<BootstrapInput<string>>(3);
                row.AddAttribute(4, "PlaceHolder", "单号");
                row.AddAttribute(5, "Value", sn);
                // Two-way binding: typing only updates sn, and no search runs until the button is
                // pressed.
                row.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => sn = value));
                row.AddAttribute(7, "ValueExpression", (Expression<Func<string>>)(() => sn));
                row.CloseComponent();

                row.OpenComponent<Button>(8);
                row.AddAttribute(9, "IsAsync", true);
                // Query reads sn, beginTime and endTime as they stand at click time, so edits to
                // the input or pickers take effect only when this is pressed.
                row.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Query));
                row.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(12, "查询")));
                row.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildDateRange(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "f-r-c-c");
            builder.AddAttribute(2, CssScope);

            builder.OpenComponent<Components.DateTimePickerComp>(3);
            builder.AddAttribute(4, "Value", beginTime);
            // A picker change only stores the new value and does not trigger a search; the end
            // picker below behaves the same way.
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => beginTime = value));
            builder.CloseComponent();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "margin: 0 0.625rem;");
            builder.AddAttribute(8, CssScope);
            builder.AddContent(9, "至");
            builder.CloseElement();

            builder.OpenComponent<Components.DateTimePickerComp>(10);
            builder.AddAttribute(11, "Value", endTime);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => endTime = value));
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void BuildTable(RenderTreeBuilder builder)
        {
            builder.OpenRegion(20);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-table-wrapper");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-table-container");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-table-inner");
            builder.AddAttribute(8, CssScope);
            builder.OpenElement(9, "table");
            builder.AddAttribute(10, CssScope);

            builder.OpenElement(11, "colgroup");
            builder.AddAttribute(12, CssScope);
            // Both arrays have seven entries, matching the checkbox cell plus the six value cells
            // BuildTicketRow emits, so each header lines up with a width. Reusing the same
            // sequence numbers on every loop pass is the normal pattern for loops in a render
            // tree.
            foreach (var width in ColumnWidths)
            {
                builder.OpenElement(13, "col");
                builder.AddAttribute(14, "style", $"width: {width}");
                builder.AddAttribute(15, CssScope);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(16, "thead");
            builder.AddAttribute(17, CssScope);
            builder.OpenElement(18, "tr");
            builder.AddAttribute(19, CssScope);
            foreach (var title in ColumnTitles)
            {
                builder.OpenElement(20, "th");
                builder.AddAttribute(21, CssScope);
                builder.AddContent(22, title);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(23, "tbody");
            builder.AddAttribute(24, CssScope);
            // With no tickets the tbody stays empty rather than rendering Virtualize over an empty
            // source.
            if (!tickets.IsNullOrEmpty())
            {
                // Virtualize renders only the rows currently in view, and each visible item's row
                // is produced by BuildTicketRow.
                builder.OpenComponent<Virtualize<AdjustPriceTicketResponse>>(25);
                builder.AddAttribute(26, "Items", tickets);
                builder.AddAttribute(27, "ChildContent", (RenderFragment<AdjustPriceTicketResponse>)(item => row => BuildTicketRow(row, item)));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildTicketRow(RenderTreeBuilder builder, AdjustPriceTicketResponse item)
        {
            builder.OpenElement(0, "tr");
            builder.AddAttribute(1, CssScope);
            // Keying by Id keeps each rendered row tied to its ticket when a new query replaces
            // the list, so a checkbox's state does not slide onto a different ticket.
            builder.SetKey(item.Id);

            builder.OpenElement(2, "td");
            builder.AddAttribute(3, CssScope);
            builder.OpenComponent<Checkbox<bool>>(4);
            // Checked state is looked up in selected by Id on every render rather than stored in
            // the row, so the StateHasChanged call in ChangeSelected is what refreshes it.
            builder.AddAttribute(5, "Value", selected.Exists(t => t.Id == item.Id));
            builder.AddAttribute(6, "OnValueChanged", new Func<bool, Task>(state => ChangeSelected(item, state)));
            builder.CloseComponent();
            builder.CloseElement();

            AddCell(builder, 7, item.Sn);
            AddCell(builder, 8, item.ValidDate);
            AddCell(builder, 9, item.SetMan);
            AddCell(builder, 10, item.SetDate);
            AddCell(builder, 11, item.Memo);
            AddCell(builder, 12, item.CheckDate);

            builder.CloseElement();
        }

        private static void AddCell(RenderTreeBuilder builder, int sequence, object value)
        {
            // The caller's sequence opens a region, so the td, its attribute and its content can
            // reuse 0 to 2 in every cell; for example, the Sn cell is region 7 and the CheckDate
            // cell is region 12.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, CssScope);
            builder.AddContent(2, value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenRegion(30);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-dialog-footer");
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<Button>(3);
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, "确定")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 方法在组件首次渲染后执行初始化操作。如果这是首次渲染，它会调用 JavaScript 函数 `initTable`。
        /// </summary>
        /// <param name="firstRender">
        /// 一个布尔值，表示此次渲染是否为组件的首次渲染。
        /// </param>
        /// <returns>
        /// 返回一个任务，表示异步操作的完成。
        /// </returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Runs only once, after the table markup first exists in the page.
                await JSRuntime.InvokeVoidAsync("initTable");
            }
        }

        /// <summary>
        /// 方法在组件初始化时被调用。它首先执行查询操作，然后调用基类的 `OnInitializedAsync` 方法。
        /// </summary>
        /// <returns>
        /// 返回一个任务，表示异步操作的完成。
        /// </returns>
        protected override async Task OnInitializedAsync()
        {
            // The first search uses the default today range and an empty ticket number, and it
            // finishes before the base initialization runs.
            await Query();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 方法用于查询调价单信息。它通过调用 API 获取符合条件的调价单列表，并初始化选中调价单集合。
        /// </summary>
        /// <returns>
        /// 返回一个任务，表示异步操作的完成。
        /// </returns>
        private Task Query()
        {
            return InvokeInLoading(async () =>
            {
                // The result replaces the list wholesale. sn and the fixed arguments are passed
                // straight to the API, and the DateTime bounds are turned into strings by the
                // ToDateMinString and ToDateMaxString extensions.
                var res = await new AdjustPriceApi().TicketList(sn, string.Empty, 1, 1, 200, this.beginTime.ToDateMinString(), this.endTime.ToDateMaxString());
                tickets = res.ListData;
                // Selection is reset on every query, so tickets picked in an earlier search are
                // never returned after the list changes.
                selected = new List<AdjustPriceTicketResponse>();
            }, null, null, "正在查询中，请稍候...");
        }

        /// <summary>
        /// 方法用于根据传入的状态值更改调价单项目的选中状态。
        /// </summary>
        /// <param name="item">
        /// 要改变选中状态的调价单项目。
        /// </param>
        /// <param name="state">
        /// 表示是否将项目设置为选中状态的布尔值。`true` 表示选中，`false` 表示未选中。
        /// </param>
        /// <returns>
        /// 返回一个已完成的任务。
        /// </returns>
        private Task ChangeSelected(AdjustPriceTicketResponse item, bool state)
        {
            if (state)
            {
                // This guard keeps selected free of duplicate Ids if the same row reports checked
                // twice.
                if (!selected.Exists(t => t.Id == item.Id))
                {
                    selected.Add(item);
                }
            }
            else
            {
                // Removes by Id, so every entry with that Id is dropped, not just this object.
                selected.RemoveAll(t => t.Id == item.Id);
            }
            // Re-renders so the checkbox, whose value is read from selected, matches the list.
            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 方法用于异步提交选中的调价单。如果选中的调价单列表为空，则显示错误消息；否则关闭对话框并返回选中的调价单列表。
        /// </summary>
        /// <returns>
        /// 返回一个任务，表示异步操作的完成。
        /// </returns>
        public override async Task Submit()
        {
            // An empty selection shows an error and leaves the dialog open, and nothing is
            // returned.
            if (selected.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请选择调价单！");
                return;
            }
            // The caller receives the selected list itself as the dialog result.
            await Close(selected);
        }
    }
}
