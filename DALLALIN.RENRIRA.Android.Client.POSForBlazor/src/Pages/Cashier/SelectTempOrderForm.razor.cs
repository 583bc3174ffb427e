/*
 * Shows a dialog listing the held cashier orders stored in the pos_order_temp table, with the item
 * lines of the selected one, and lets the cashier take an order back, reprint it or delete it.
 * OnInitializedAsync calls QueryOrder, which loads the rows newest first, selects the first one as
 * orderTemp and deserializes its OrderJson into order. ClickRow changes both fields when the user
 * picks another row. The render methods read orderTempList and order to build two tables by hand
 * with RenderTreeBuilder, marking every element with the CssScope attribute. Accept, OnPrint and
 * OnDelete all act on orderTemp and are reached both from buttons and from the shortcut keys set
 * up in RegisterShortcutKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using Button = BootstrapBlazor.Components.Button;
using Color = BootstrapBlazor.Components.Color;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

public class SelectTempOrderForm : BaseDialog<DialogResult>
{
    /// <summary>
    /// Receives a Select action carrying the held order's JSON when an order is taken back, or a
    /// Delete action with text "删除" and no payload after a deletion.
    /// </summary>
    [Parameter] public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

    /// <summary>
    /// 样式隔离属性
    /// </summary>
    private const string CssScope = "b-bui2p4963v";

    /// <summary>
    /// 关键词查询
    /// </summary>
    private string keyWord { get; set; } = string.Empty;

    private string footerText = string.Empty;

    /// <summary>
    /// 临时订单列表
    /// </summary>
    private List<OrderTemp> orderTempList { get; set; } = new();

    /// <summary>
    /// The selected held-order row; when it is null, Accept shows an error, OnPrint returns at once
    /// and OnDelete does nothing.
    /// </summary>
    private OrderTemp orderTemp;

    /// <summary>
    /// The deserialized contents of the selected row, read by the item table and by the row
    /// highlight. It starts as an empty OrderObject, so the item table renders with no rows before
    /// anything is loaded.
    /// </summary>
    private OrderObject order = new OrderObject();

    /// <summary>
    /// Guards the delete call in OnDelete.
    /// </summary>
    private object syncLock = new object();

    /// <summary>
    /// Builds an outer div holding the toolbar row, the order table and the item table in that
    /// order. Sequence numbers are constant literals, one per source position, so Blazor's diff can
    /// match elements between renders. The helper methods continue the numbering (9–42, 44–104,
    /// 106–138) so no number is reused across them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "search-wrap");
        builder.AddAttribute(5, CssScope);
        builder.OpenComponent<Row>(6);
        builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.Six);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderToolbar);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(43, "\r\n    ");
        RenderOrderTable(builder);
        builder.AddMarkupContent(105, "\r\n    ");
        RenderItemTable(builder);
        builder.CloseElement();
    }

    /// <summary>
    /// 搜索栏与操作按钮
    /// </summary>
    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Row>(9);
        builder.AddAttribute(10, "ColSpan", 3);
        // The search box binds keyWord two ways through Value, ValueChanged and ValueExpression.
        // Its OnSearch hands the typed text to QueryOrder, which reloads the list.
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(search =>
        {
            search.OpenComponent<Search>(12);
            search.AddAttribute(13, "IgnoreCase", true);
            search.AddAttribute(14, "IsLikeMatch", true);
            search.AddAttribute(15, "PlaceHolder", "搜索：单号、备注");
            search.AddAttribute(16, "OnSearch", new Func<string, Task>(QueryOrder));
            search.AddAttribute(17, "IsSelectAllTextOnFocus", false);
            search.AddAttribute(18, "Value", keyWord);
            search.AddAttribute(19, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => keyWord = value));
            search.AddAttribute(20, "ValueExpression", (Expression<Func<string>>)(() => keyWord));
            search.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(21, "\r\n            ");

        builder.OpenComponent<Button>(22);
        builder.AddAttribute(23, "Color", Color.Primary);
        // The label shows printKey, the same field registered as the print shortcut, so the button
        // text matches the key that triggers it.
        builder.AddAttribute(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnPrint)));
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(26, "补打(");
            content.AddContent(27, printKey);
            content.AddContent(28, ")");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(29, "\r\n            ");

        builder.OpenComponent<Button>(30);
        builder.AddAttribute(31, "Color", Color.Primary);
        // Accept takes MouseEventArgs only to fit the click callback; the Enter shortcut passes
        // null and Accept never reads the argument.
        builder.AddAttribute(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(Accept)));
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(34, "提取(Enter)");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(35, "\r\n            ");

        builder.OpenComponent<Button>(36);
        builder.AddAttribute(37, "Color", Color.Primary);
        builder.AddAttribute(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnDelete)));
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(40, "删除(");
            content.AddContent(41, delKey);
            content.AddContent(42, ")");
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// 挂单列表
    /// </summary>
    private void RenderOrderTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "m-table-container");
        builder.AddAttribute(46, CssScope);
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "m-table-inner");
        builder.AddAttribute(49, CssScope);
        builder.OpenElement(50, "table");
        builder.AddAttribute(51, CssScope);
        builder.AddMarkupContent(52,
            $"<colgroup {CssScope}>" +
            $"<col style=\"width: 16%\" {CssScope}>" +
            $"<col style=\"width: 19%\" {CssScope}>" +
            $"<col style=\"width: 25%\" {CssScope}>" +
            $"<col style=\"width: 10%\" {CssScope}>" +
            $"<col style=\"width: 10%\" {CssScope}>" +
            $"<col style=\"width: 10%\" {CssScope}>" +
            $"<col style=\"width: 10%\" {CssScope}>" +
            "</colgroup>");
        builder.AddMarkupContent(53,
            $"<thead {CssScope}><tr {CssScope}>" +
            $"<th {CssScope}>操作(Enter提取)</th>" +
            $"<th {CssScope}>日期</th>" +
            $"<th {CssScope}>单号</th>" +
            $"<th {CssScope}>备注</th>" +
            $"<th {CssScope}>订单金额</th>" +
            $"<th {CssScope}>商品数量</th>" +
            $"<th {CssScope}>收银员</th>" +
            "</tr></thead>");
        builder.OpenElement(54, "tbody");
        builder.AddAttribute(55, CssScope);
        // With a null or empty list the body stays empty, while the footer below still renders
        // totals of 0.
        if (!IEnumerableExtend.IsNullOrEmpty(orderTempList))
        {
            foreach (var item in orderTempList)
            {
                builder.OpenElement(56, "tr");
                // Highlights the row whose Id equals the Id of the deserialized order. After
                // QueryOrder both come from the first row, so that row starts highlighted.
                builder.AddAttribute(57, "class", item?.Id == order.Id ? "selected" : "");
                // A click anywhere in the row only selects it, through ClickRow, and refreshes the
                // item table.
                builder.AddAttribute(58, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(_ => ClickRow(item))));
                builder.AddAttribute(59, CssScope);
                // Keys rows by order Id so Blazor matches existing row elements to the same orders
                // after a search or a delete changes the list.
                builder.SetKey(item.Id);

                builder.OpenElement(60, "td");
                builder.AddAttribute(61, CssScope);
                builder.OpenElement(62, "div");
                // The red "提取" cell takes back this row's order: its click comes before the row's
                // own click, so it selects this row itself first.
                builder.AddAttribute(63, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(async e => { await ClickRow(item); await Accept(e); })));
                builder.AddAttribute(64, "style", "color:red;");
                builder.AddAttribute(65, CssScope);
                builder.AddMarkupContent(66, "提取");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(68, "td");
                builder.AddAttribute(69, CssScope);
                builder.AddContent(70, item.SaleDate);
                builder.CloseElement();

                builder.OpenElement(72, "td");
                builder.AddAttribute(73, CssScope);
                builder.AddContent(74, item.TradeNo);
                builder.CloseElement();

                builder.OpenElement(76, "td");
                builder.AddAttribute(77, CssScope);
                builder.AddContent(78, item.Memo);
                builder.CloseElement();

                builder.OpenElement(80, "td");
                builder.AddAttribute(81, CssScope);
                builder.AddContent(82, item.Paid);
                builder.CloseElement();

                builder.OpenElement(84, "td");
                builder.AddAttribute(85, CssScope);
                builder.AddContent(86, item.TotalQuantity);
                builder.CloseElement();

                builder.OpenElement(88, "td");
                builder.AddAttribute(89, CssScope);
                builder.AddContent(90, item.WorkerName);
                builder.CloseElement();

                builder.CloseElement();
            }
        }
        builder.CloseElement();

        builder.OpenElement(92, "tfoot");
        builder.AddAttribute(93, CssScope);
        builder.OpenElement(94, "tr");
        builder.AddAttribute(95, CssScope);
        // Four cells pad the footer so the two totals fall under the 订单金额 and 商品数量 columns.
        builder.AddMarkupContent(96,
            $"<td {CssScope}>合计</td>" +
            $"<td {CssScope}></td>" +
            $"<td {CssScope}></td>" +
            $"<td {CssScope}></td>");
        builder.OpenElement(97, "td");
        builder.AddAttribute(98, CssScope);
        // Sums over every listed row, not just the selected one; for example rows paid 12.50 and
        // 7.50 show 20.00. A null list shows 0.
        builder.AddContent(99, orderTempList?.Sum(t => t.Paid) ?? 0m);
        builder.CloseElement();
        builder.OpenElement(101, "td");
        builder.AddAttribute(102, CssScope);
        builder.AddContent(103, orderTempList?.Sum(t => t.TotalQuantity) ?? 0m);
        builder.CloseElement();
        builder.AddMarkupContent(104, $"<td {CssScope}></td>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 选中订单的商品明细
    /// </summary>
    private void RenderItemTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(106, "div");
        builder.AddAttribute(107, "class", "m-table-container");
        builder.AddAttribute(108, CssScope);
        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "class", "m-table-inner");
        builder.AddAttribute(111, CssScope);
        builder.OpenElement(112, "table");
        builder.AddAttribute(113, CssScope);
        builder.AddMarkupContent(114,
            $"<colgroup {CssScope}>" +
            $"<col style=\"width: 20%\" {CssScope}>" +
            $"<col style=\"width: 50%\" {CssScope}>" +
            $"<col style=\"width: 10%\" {CssScope}>" +
            $"<col style=\"width: 10%\" {CssScope}>" +
            $"<col style=\"width: 10%\" {CssScope}>" +
            "</colgroup>");
        builder.AddMarkupContent(115,
            $"<thead {CssScope}><tr {CssScope}>" +
            $"<th {CssScope}>条码</th>" +
            $"<th {CssScope}>商品</th>" +
            $"<th {CssScope}>数量</th>" +
            $"<th {CssScope}>售价</th>" +
            $"<th {CssScope}>小计</th>" +
            "</tr></thead>");
        builder.OpenElement(116, "tbody");
        builder.AddAttribute(117, CssScope);
        // The item table has rows only when an order is selected and it has items; otherwise only
        // the header is shown.
        if (order != null && !IEnumerableExtend.IsNullOrEmpty(order.Items))
        {
            foreach (var d in order.Items)
            {
                builder.OpenElement(118, "tr");
                builder.AddAttribute(119, CssScope);
                // Keys item rows by item Id so rows stay matched when a different order is
                // selected.
                builder.SetKey(d.Id);

                builder.OpenElement(120, "td");
                builder.AddAttribute(121, CssScope);
                builder.AddContent(122, d.BarCode);
                builder.CloseElement();

                builder.OpenElement(124, "td");
                builder.AddAttribute(125, CssScope);
                builder.AddContent(126, d.ProductName);
                builder.CloseElement();

                builder.OpenElement(128, "td");
                builder.AddAttribute(129, CssScope);
                builder.AddContent(130, d.Quantity);
                builder.CloseElement();

                builder.OpenElement(132, "td");
                builder.AddAttribute(133, CssScope);
                builder.AddContent(134, d.Price);
                builder.CloseElement();

                builder.OpenElement(136, "td");
                builder.AddAttribute(137, CssScope);
                // Shows the stored receivable subtotal of each line rather than computing quantity
                // times price.
                builder.AddContent(138, d.TotalReceivableAmonut);
                builder.CloseElement();

                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Runs the page's initTable script once after the first render. QueryOrder and
            // ClickRow call it again because they change the table rows.
            await JSRuntime.InvokeVoidAsync("initTable");
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // An empty keyword lists every held order and selects the newest one before the dialog
        // first shows.
        await QueryOrder("");
        await base.OnInitializedAsync();
    }

    protected override bool EnabledShortcutKey => true;

    /// <summary>
    /// These keys are used both as shortcut registrations and in the button labels, so changing one
    /// value updates both.
    /// </summary>
    private string delKey = "d";
    private string printKey = "p";

    protected override void RegisterShortcutKey()
    {
        // Each handler runs its work through InvokeAsync so that calls changing component state
        // run on the component's dispatcher, as Blazor requires.
        AddShortcutKey(new Dictionary<string, Func<Task>>
        {
            {
                BusinessConsts.CLOSE_KEY, () =>
                {
                    return InvokeAsync(async () =>
                    {
                        await Close(DialogResult.Close);
                    });
                }
            },
            {
                delKey, async () =>
                {
                    await InvokeAsync(async () =>
                    {
                        await OnDelete();
                        // Re-renders after deletion because OnDelete runs inside an authorization
                        // callback and its list reload is otherwise not followed by a UI refresh
                        // here.
                        StateHasChanged();
                    });
                }
            },
            {
                printKey, async () =>
                {
                    await InvokeAsync(async () =>
                    {
                        await OnPrint();
                    });
                }
            },
        });
        // Enter takes back the selected order, the same as the 提取 button, passing null for the
        // unused mouse argument.
        AddEnterKey(async () =>
        {
            await InvokeAsync(async () =>
            {
                await Accept(null);
            });
            await InvokeAsync(StateHasChanged);
        });
    }


    /// <summary>
    /// 补打
    /// </summary>
    private async Task OnPrint()
    {
        if (orderTemp == null)
        {
            return;
        }
        // Reprints from the selected row's stored JSON, deserialized fresh, rather than from the
        // order field.
        var orderObject = JsonUtils.Deserialize<OrderObject>(orderTemp.OrderJson)!;
        await OrderBusiness.Instance.DoPrintOrderTempTicket(orderObject, null, true);
    }

    /// <summary>
    /// 点击明细
    /// </summary>
    private async Task ClickRow(OrderTemp item)
    {
        try
        {
            // orderTemp is set before deserializing, so if OrderJson fails to parse, the clicked
            // row is still the target of Accept, Print and Delete while order keeps the previously
            // shown items.
            orderTemp = item;
            order = JsonUtils.Deserialize<OrderObject>(item.OrderJson)!;
            StateHasChanged();
            await JSRuntime.InvokeVoidAsync("initTable");
        }
        catch (Exception ex)
        {
            LogUtil.Error("取单明细获取异常:" + ex.Message);
        }
    }

    /// <summary>
    /// 选择挂单
    /// </summary>
    private async Task Accept(MouseEventArgs e)
    {
        // Nothing selected happens only when the list is empty, since QueryOrder selects the first
        // row whenever there is one.
        if (orderTemp == null)
        {
            await AlertDialog.ShowErrorMessage("没有选择要提取的订单");
            return;
        }

        // The parent receives the raw OrderJson first, and only then is the dialog closed, so the
        // parent handles the order while the dialog is still open.
        await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Select, null, orderTemp.OrderJson));
        await Close(DialogResult.Close);
    }

    /// <summary>
    /// 查询挂起的订单列表
    /// </summary>
    private async Task QueryOrder(string keyTxt = "")
    {
        try
        {
            // Storing the argument keeps the search box in step with the query; the initial call
            // and the call after a delete reset it to empty.
            keyWord = keyTxt;
            StringBuilder whereSql = new StringBuilder();
            var args = new List<object>();
            // "1=1" lets the optional keyword condition be appended with a leading "and" whether
            // or not it is present.
            whereSql.Append(" where 1=1 ");
            if (!string.IsNullOrEmpty(keyWord))
            {
                // The keyword goes in as bound parameters, not into the SQL text. Wrapping it in %
                // on both sides gives a substring match, e.g. "A12" binds "%A12%" to both
                // placeholders.
                whereSql.Append(" and tradeNo like ? or memo like ?");
                args.Add($"%{keyWord}%");
                args.Add($"%{keyWord}%");
            }

            // Newest first, so FirstOrDefault below picks the most recent held order.
            whereSql.Append(" order by saleDate desc");
            orderTempList = await OrderBusiness.Instance.Query<OrderTemp>(
                $"select * from pos_order_temp {whereSql.ToString()}", args.ToArray());
            // With no rows, orderTemp becomes null and order is reset to an empty object, which
            // clears the item table and the row highlight.
            orderTemp = orderTempList?.FirstOrDefault();
            if (orderTemp != null)
            {
                order = JsonUtils.Deserialize<OrderObject>(orderTemp.OrderJson);
            }
            else
            {
                order = new OrderObject();
            }

            StateHasChanged();
            await JSRuntime.InvokeVoidAsync("initTable");
        }
        catch (Exception e)
        {
            LogUtil.Error(e, "查询挂单列表异常");
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// 删除订单明细
    /// </summary>
    private async Task OnDelete()
    {
        // The delete steps are passed to CheckAuthz as a callback under the POSReverseOrder module
        // and its permission.
        await CheckAuthz(ModuleKeyCode.POSReverseOrder,
            PermissionUtils.GetModulePermission(ModuleKeyCode.POSReverseOrder), async (AuthVModel a) =>
            {
                // The local copy shadows the field and is null when no row is selected. It also
                // keeps the deleted order's data for the log after QueryOrder replaces the field.
                var order = orderTemp == null ? null : this.order;
                if (order != null)
                {
                    var result = await AlertDialog.ShowConfirm("操作提示", $"确认要删除该订单吗？",
                        true, true, Size.Small, "确认", "取消");
                    if (result == DialogResult.Yes)
                    {
                        lock (syncLock)
                        {
                            // Deletes the selected OrderTemp row through the business layer's
                            // database while holding syncLock.
                            OrderBusiness.Instance.GetDb().DeleteAsync(orderTemp);
                        }
                        // Reloads the list so the deleted row disappears and the selection moves
                        // to the newest remaining order before the parent is told of the deletion.
                        await QueryOrder();
                        await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Delete, "删除", null));
                        // The memo names the store, the worker and the deleted order's receivable
                        // amount. It is written to the local log and to the business log together
                        // with the trade number.
                        var memo = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[删除挂单]操作,订单总金额为[{order.ReceivableAmount}]";
                        LogUtil.Info(memo);
                        WriteBizLog(LogAction.Delete, ModuleKeyCode.POSReverseOrder, memo,
                            string.Empty, order.TradeNo, order.ReceivableAmount);
                    }
                }
            });
    }
}
