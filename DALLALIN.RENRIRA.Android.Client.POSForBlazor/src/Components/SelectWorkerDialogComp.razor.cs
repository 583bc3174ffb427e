/*
 * Dialog that lets the user pick a worker of one type from the cached worker list, with a text
 * search on number and name. OnSearch filters the cache and groups the matches into rows of four,
 * which a Virtualize component renders row by row. Clicking a worker raises SelectedWorkerChanged
 * for two-way binding and then closes the dialog with that worker as its result. The first search
 * runs at initialisation with an empty key, which lists every worker of the type.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System.Linq.Expressions;
using Button = BootstrapBlazor.Components.Button;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;

public class SelectWorkerDialogComp : BaseDialog<Worker>
{
    [Parameter]
    public Worker SelectedWorker { get; set; }
    [Parameter]
    public EventCallback<Worker> SelectedWorkerChanged { get; set; }
    /// <summary>
    /// Compared as text with each worker's Type, so the default 1 matches workers whose Type is
    /// "1".
    /// </summary>
    [Parameter]
    public int WorkerType { get; set; } = 1;
    private string key = string.Empty;

    /// <summary>
    /// The change callback is awaited before Close, so the bound value is updated before the
    /// dialog's caller receives the result.
    /// </summary>
    private async Task OnSelected(Worker worker)
    {
        await SelectedWorkerChanged.InvokeAsync(worker);
        await Close(worker);
    }
    /// <summary>
    /// Rows of up to four workers, replaced as a whole by each search.
    /// </summary>
    List<List<Worker>> pageWorkers;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "dialog-main");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "search-wrap");
        builder.OpenComponent<BootstrapInput<string>>(6);
        builder.AddAttribute(7, "IsTrim", true);
        builder.AddAttribute(8, "PlaceHolder", "请输入工号、姓名");
        builder.AddAttribute(9, "Value", key);
        // The key is only stored here; the list is not filtered until the search button is
        // pressed.
        builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { key = value; }));
        builder.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => key));
        builder.CloseComponent();
        builder.OpenComponent<Button>(12);
        builder.AddAttribute(13, "Text", "搜索");
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearch));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "worker-list");
        builder.OpenComponent<Virtualize<List<Worker>>>(17);
        builder.AddAttribute(18, "Items", pageWorkers);
        builder.AddAttribute(19, "ChildContent", (RenderFragment<List<Worker>>)(workers => rowBuilder =>
        {
            rowBuilder.OpenElement(20, "div");
            rowBuilder.AddAttribute(21, "class", "worker-row");
            // An empty row still renders its outer row div.
            if (workers.IsNullOrEmpty() is false)
            {
                foreach (var worker in workers)
                {
                    rowBuilder.OpenElement(22, "div");
                    // The highlight compares worker numbers, so a worker with the same No as the
                    // bound selection is marked.
                    rowBuilder.AddAttribute(23, "class", "worker-item " + (worker.No == SelectedWorker?.No ? "selected" : ""));
                    rowBuilder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnSelected(worker)));
                    rowBuilder.AddAttribute(25, "tabindex", worker.GetHashCode());
                    rowBuilder.OpenElement(26, "div");
                    rowBuilder.AddAttribute(27, "class", "item-name");
                    rowBuilder.AddContent(28, worker.Name);
                    rowBuilder.CloseElement();
                    rowBuilder.OpenElement(29, "div");
                    rowBuilder.AddAttribute(30, "class", "item-no");
                    rowBuilder.AddContent(31, worker.No);
                    rowBuilder.CloseElement();
                    rowBuilder.CloseElement();
                }
            }
            rowBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await OnSearch();
    }

    private Task OnSearch()
    {
        var allWorkers = BusinessDataCache.Cache.Workers;
        // Keeps workers of this type whose number or name contains the key; an empty key keeps all
        // of them. ToList makes a new list, so the removals below empty that copy and leave the
        // cached Workers untouched.
        allWorkers = allWorkers.Where(o => o.Type == this.WorkerType.ToString() && (key.IsNullOrEmpty() || o.No.Contains(key) || o.Name.Contains(key))).ToList();
        pageWorkers = new List<List<Worker>>();
        // Cuts the matches into rows of four: ten matches give rows of 4, 4 and 2, and no matches
        // give an empty list.
        while (allWorkers.Count > 0)
        {
            var result = allWorkers.Take(4).ToList();
            pageWorkers.Add(result);
            result.ForEach(o => allWorkers.Remove(o));
        }
        return Task.CompletedTask;
    }
}
