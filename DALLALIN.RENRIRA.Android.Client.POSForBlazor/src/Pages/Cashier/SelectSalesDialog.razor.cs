/*
 * Lets the cashier pick a salesperson (a Worker) and choose whether that pick applies to the whole
 * order or to a single item. On initialization it builds the two radio options and fills the list
 * from the cached workers through OnSearch. The render tree shows a search box, a key hint, the
 * worker rows and the mode radio list. Shortcut keys switch the mode, move the highlight with Tab,
 * rerun the search or close the dialog. Enter, a row click or a single search hit writes the mode
 * into the static BusinessConsts.SalesType, raises OnAcceptClick with the worker and closes the
 * dialog.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public class SelectSalesDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Selectad
        /// </summary>
        [Parameter]
        public Worker? Selected { get; set; }

        /// <summary>
        /// Raised on acceptance with TransparentAction.Enter, an empty string and the chosen
        /// worker, just before the dialog closes.
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }


        /// <summary>
        /// The radio item whose Value ("1" or "0") is written to BusinessConsts.SalesType on
        /// accept; OnInitializedAsync sets it before any accept can run.
        /// </summary>
        private SelectedItem selectedType = default!;

        private string searchTxt = string.Empty;

        private List<Worker> dataSource = new();

        private List<SelectedItem> items = new();

        /// <summary>
        /// These letters are both registered as shortcut keys and shown in the button and radio
        /// labels, so changing one changes both.
        /// </summary>
        private string chkOrderKey = "z";
        private string chkSignleKey = "d";
        private string searchKey = "s";
        /// <summary>
        /// Bound to the RadioList value and seeded from the shared static mode when the dialog is
        /// created.
        /// </summary>
        private string SalesType = BusinessConsts.SalesType.ToString();

        /// <summary>
        /// 界面布局
        /// </summary>
        /// <param name="builder"></param>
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
            // Enter in the search box accepts the highlighted worker; the typed text is only
            // applied by the search button or the search key.
            builder.AddAttribute(8, "OnEnterAsync", new Func<string, Task>(async _ => await Accept(Selected)));
            builder.AddAttribute(9, "PlaceHolder", "请输入工号、姓名");
            builder.AddAttribute(10, "Value", searchTxt);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => searchTxt = value));
            builder.AddAttribute(12, "ValueExpression", (Expression<Func<string>>)(() => searchTxt));
            builder.CloseComponent();
            builder.OpenComponent<BootstrapBlazor.Components.Button>(13);
            builder.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnSearch()));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(16, "搜索(");
                content.AddContent(17, searchKey);
                content.AddContent(18, ")");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-tips");
            builder.AddMarkupContent(21, "<i class=\"fa-solid fa-circle-exclamation\"></i>");
            builder.OpenElement(22, "span");
            builder.AddContent(23, "提示：按");
            builder.AddContent(24, BusinessConsts.TAB_KEY);
            builder.AddContent(25, "键进行切换导购，再按“Enter”确定");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "list");
            foreach (var item in dataSource)
            {
                builder.OpenElement(28, "div");
                // Highlight matches on No, so the row is marked even when Selected is a different
                // instance with the same number.
                builder.AddAttribute(29, "class", "item " + (Selected?.No == item.No ? "selected" : ""));
                // Clicking a row accepts that worker at once, whatever is highlighted.
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Accept(item)));
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "item-name");
                builder.AddContent(33, item.Name);
                builder.CloseElement();
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "item-no");
                builder.AddContent(36, item.No);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<RadioList<string>>(37);
            builder.AddAttribute(38, "Class", "m-radio-border-none");
            builder.AddAttribute(39, "Items", items);
            // Keeps selectedType in step with mouse picks, since the bound SalesType string alone
            // does not feed Accept.
            builder.AddAttribute(40, "OnSelectedChanged", new Func<IEnumerable<SelectedItem>, string, Task>(OnSelectedChanged));
            builder.AddAttribute(41, "Value", SalesType);
            builder.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SalesType = value));
            builder.AddAttribute(43, "ValueExpression", (Expression<Func<string>>)(() => SalesType));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        private Task OnSelectedChanged(IEnumerable<SelectedItem> values, string val)
        {
            selectedType = values.FirstOrDefault()!;
            return Task.CompletedTask;
        }

        /// <summary>
        /// OnInitializedAsync 方法
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            items.Add(new SelectedItem()
            {
                GroupName = "SalesType",
                Text = "整单营业员" + "(" + this.chkOrderKey + ")",
                Value = "1",
            });
            items.Add(new SelectedItem()
            {
                GroupName = "SalesType",
                Text = "单品营业员" + "(" + chkSignleKey + ")",
                Value = "0",
            });

            // Example: a shared mode of 1 gives "1" and picks the first item, whole order; any
            // other value picks the last, single item.
            selectedType = SalesType == "1" ? items.FirstOrDefault()! : items.LastOrDefault()!;
            // searchTxt is still empty here, so this only loads and highlights workers and cannot
            // auto-accept.
            await OnSearch();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 快捷键注册
        /// </summary>
        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// 注册快捷键方法
        /// </summary>
        /// <returns></returns>
        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(new Dictionary<string, Func<Task>>()
            {
                [BusinessConsts.CLOSE_KEY] = () => InvokeAsync(async () => await Close(DialogResult.Close)),
                [chkSignleKey] = () => InvokeAsync(async () =>
                {
                    // Updates the static mode, the bound string and selectedType together so the
                    // radio list and a later Accept agree.
                    BusinessConsts.SalesType = 0;
                    SalesType = BusinessConsts.SalesType.ToString();
                    selectedType = items.LastOrDefault()!;
                    await InvokeAsync(StateHasChanged);
                }),
                [chkOrderKey] = () => InvokeAsync(async () =>
                {
                    // Same as the single-item key but sets mode 1 and the first radio item.
                    BusinessConsts.SalesType = 1;
                    SalesType = BusinessConsts.SalesType.ToString();
                    selectedType = items.FirstOrDefault()!;
                    await InvokeAsync(StateHasChanged);
                }),
                [BusinessConsts.TAB_KEY] = () => InvokeAsync(async () =>
                {
                    if (dataSource.Count == 0)
                    {
                        return;
                    }

                    // IndexOf returns -1 when Selected is null or not in the list, which makes the
                    // next index 0. With 3 workers and index 2, the highlight wraps back to 0.
                    int index = dataSource.IndexOf(Selected!);
                    if (index + 1 < dataSource.Count)
                    {
                        index++;
                    }
                    else
                    {
                        index = 0;
                    }

                    Selected = dataSource[index];
                    await InvokeAsync(StateHasChanged);
                }),
                [this.searchKey] = () => InvokeAsync(async () =>
                {
                    await OnSearch();
                    await InvokeAsync(StateHasChanged);
                }),
            });
            // Enter accepts the highlighted worker; with none highlighted Accept shows an error
            // instead.
            AddEnterKey(async () =>
            {
                await Accept(Selected);
                await InvokeAsync(StateHasChanged);
            });
        }

        private async Task Accept(Worker? worker)
        {
            if (worker is not null)
            {
                // A radio Value of "0" maps to mode 0, and any other value maps to 1.
                BusinessConsts.SalesType = selectedType.Value == "0" ? 0 : 1;
                await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Enter, "", worker));
                await Close(DialogResult.Close);
            }
            else
            {
                // The dialog stays open so the cashier can pick again.
                await AlertDialog.ShowErrorMessage("请选择一个导购");
            }
        }

        private async Task OnSearch()
        {
            // Works only from the in-memory cache; when it is null the current list and highlight
            // are left unchanged.
            var wokerData = BusinessDataCache.Cache.Workers;

            if (wokerData == null)
            {
                return;
            }

            // With no text, only workers whose Type contains "1" are listed.
            this.dataSource = wokerData.FindAll(x => x.Type.Contains("1"));

            if (!string.IsNullOrEmpty(this.searchTxt))
            {
                // With text, the list is replaced by cached workers whose number or name contains
                // it as a substring.
                this.dataSource = wokerData.FindAll(x => x.No.Contains(this.searchTxt) || x.Name.Contains(this.searchTxt));
            }

            // Exactly one match for typed text is treated as an accept: the mode is stored, the
            // worker is passed on and the dialog closes without waiting for Enter.
            if (this.dataSource != null && !string.IsNullOrEmpty(this.searchTxt) && this.dataSource.Count == 1)
            {
                BusinessConsts.SalesType = selectedType.Value == "0" ? 0 : 1;
                await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Enter, "", this.dataSource.FirstOrDefault()!));
                await Close(DialogResult.Close);
                return;
            }

            if (this.dataSource != null && this.dataSource.Count > 0)
            {
                // An existing highlight is kept; the first worker is highlighted only when none is
                // set.
                this.Selected ??= this.dataSource.FirstOrDefault();
            }
            else
            {
                // No match clears both the list and the highlight, so Enter then reports that no
                // worker is selected.
                this.Selected = null;
                this.dataSource = new();
                await AlertDialog.ShowInfoMessage("此营业员不存在");
            }
        }
    }
}
