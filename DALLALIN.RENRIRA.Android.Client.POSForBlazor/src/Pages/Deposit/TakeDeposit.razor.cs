/*
 * A Blazor dialog for finding deposit orders and picking up their stored items, with the render
 * tree built by hand. DoQuery sorts the keyword into one search field and loads matching orders
 * into the upper table. Clicking a row runs OnOrderSelected, which fills the lower table with that
 * order's items. Ticking an item puts a deep clone of it into selectedDepositItems, and the
 * quantity input edits that clone. Submit checks each clone against its remaining quantity and
 * asks for confirmation. It then sends the order and clones to DepositBusiness, going through a
 * member password dialog first when the system setting asks for one.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Linq.Expressions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Deposit
{
    public class TakeDeposit : BaseDialog<DialogResult>
    {
        // Scope attribute used by the component's isolated stylesheet
        private const string CssScope = "b-n8lemwipnq";

        /// <summary>
        /// Passed as the page arguments to both the order list and the item queries. This class
        /// never changes them, so each query asks for the first page of up to 200 rows.
        /// </summary>
        private int pageNum = 1;
        private int pageSize = 200;
        private string? keyword;
        /// <summary>
        /// Items of selectedOrder as returned by DepositOrderInfo. The lower table lists these, and
        /// they are never edited in place.
        /// </summary>
        private List<DepositOrderItem>? depositItems;
        /// <summary>
        /// Deep clones of the ticked items, each carrying the pickup quantity the user entered. It
        /// is null until the first search or order click replaces it with a new list.
        /// </summary>
        private List<DepositOrderItem>? selectedDepositItems;
        /// <summary>
        /// Orders from the last successful search, shown in the upper table.
        /// </summary>
        private List<DepositOrder>? depositOrders;
        /// <summary>
        /// Returned by ShouldRender, so while false the component skips re-rendering.
        /// </summary>
        private bool shouldRender = true;
        /// <summary>
        /// Highlighted in the upper table and sent with the selection on pickup.
        /// </summary>
        private DepositOrder? selectedOrder;

        /// <summary>
        /// Sequence numbers are fixed per place in the code, and rows inside loops reuse the same
        /// numbers, which is what Blazor's diffing expects. The literal markup blocks repeat the
        /// CssScope value by hand, so a change to the constant must also be made inside those
        /// strings.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");
            builder.AddAttribute(5, CssScope);

            // search bar
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "search-wrap");
            builder.AddAttribute(8, CssScope);
            builder.OpenComponent<BootstrapInput<string>>(9);
            // The input is typed as number in the browser, but the keyword stays a string because
            // DoQuery inspects its characters and length.
            builder.AddAttribute(10, "type", "number");
            builder.AddAttribute(11, "PlaceHolder", "订单号、寄存单号、手机号");
            builder.AddAttribute(12, "Value", keyword);
            // This only stores the text; nothing is queried until the search button runs DoQuery.
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => keyword = value));
            builder.AddAttribute(14, "ValueExpression", (Expression<Func<string?>>)(() => keyword));
            builder.CloseComponent();
            builder.AddMarkupContent(15, " ");
            builder.OpenComponent<Button>(16);
            builder.AddAttribute(17, "IsAsync", true);
            builder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoQuery));
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(20, "搜索")));
            builder.CloseComponent();
            builder.CloseElement();

            // deposit orders
            builder.AddMarkupContent(21, " ");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "m-table-container");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-table-inner");
            builder.AddAttribute(27, CssScope);
            builder.OpenElement(28, "table");
            builder.AddAttribute(29, CssScope);
            builder.AddMarkupContent(30,
                "<colgroup b-n8lemwipnq>" +
                "<col style=\"width: 20%\" b-n8lemwipnq>" +
                "<col style=\"width: 20%\" b-n8lemwipnq>" +
                "<col style=\"width: 15%\" b-n8lemwipnq>" +
                "<col style=\"width: 15%\" b-n8lemwipnq>" +
                "<col style=\"width: 15%\" b-n8lemwipnq>" +
                "<col style=\"width: 15%\" b-n8lemwipnq>" +
                "</colgroup>");
            builder.AddMarkupContent(31,
                "<thead b-n8lemwipnq><tr b-n8lemwipnq>" +
                "<th b-n8lemwipnq>寄存单号</th>" +
                "<th b-n8lemwipnq>销售单号</th>" +
                "<th b-n8lemwipnq>寄存时间</th>" +
                "<th b-n8lemwipnq>会员名称</th>" +
                "<th b-n8lemwipnq>会员手机号</th>" +
                "<th b-n8lemwipnq>寄存门店</th>" +
                "</tr></thead>");
            builder.OpenElement(32, "tbody");
            builder.AddAttribute(33, CssScope);
            if (!depositOrders.IsNullOrEmpty())
            {
                foreach (var order in depositOrders)
                {
                    // The row whose Id matches the selected order gets the selected class; with no
                    // selection, every row gets an empty class.
                    var rowClass = order.Id == selectedOrder?.Id ? "selected" : "";
                    builder.OpenElement(34, "tr");
                    // The lambda captures the loop variable, so each row's click passes its own
                    // order.
                    builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnOrderSelected(order)));
                    builder.AddAttribute(36, "class", rowClass);
                    builder.AddAttribute(37, CssScope);
                    // AddCell uses three sequence numbers (td, scope attribute, content), so the
                    // calls step by four: 38, 42, 46 and so on, with gaps that keep each cell's
                    // numbers apart.
                    AddCell(builder, 38, order.OrderNo);
                    AddCell(builder, 42, order.TradeNo);
                    AddCell(builder, 46, order.SetDate);
                    AddCell(builder, 50, order.MemberName);
                    AddCell(builder, 54, order.Mobile);
                    AddCell(builder, 58, order.StoreName);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // deposit order items
            builder.AddMarkupContent(61, " ");
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "m-table-container");
            builder.AddAttribute(64, CssScope);
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "m-table-inner");
            builder.AddAttribute(67, CssScope);
            builder.OpenElement(68, "table");
            builder.AddAttribute(69, CssScope);
            builder.AddMarkupContent(70,
                "<colgroup b-n8lemwipnq>" +
                "<col style=\"width: 7%\" b-n8lemwipnq>" +
                "<col style=\"width: 15%\" b-n8lemwipnq>" +
                "<col style=\"width: 32%\" b-n8lemwipnq>" +
                "<col style=\"width: 8%\" b-n8lemwipnq>" +
                "<col style=\"width: 8%\" b-n8lemwipnq>" +
                "<col style=\"width: 10%\" b-n8lemwipnq>" +
                "<col style=\"width: 12%\" b-n8lemwipnq>" +
                "<col style=\"width: 8%\" b-n8lemwipnq>" +
                "</colgroup>");
            builder.AddMarkupContent(71,
                "<thead b-n8lemwipnq><tr b-n8lemwipnq>" +
                "<th b-n8lemwipnq>行号</th>" +
                "<th b-n8lemwipnq>编码/条码</th>" +
                "<th b-n8lemwipnq>品名</th>" +
                "<th b-n8lemwipnq>规格</th>" +
                "<th b-n8lemwipnq>寄存数量</th>" +
                "<th b-n8lemwipnq>已取货数量</th>" +
                "<th b-n8lemwipnq>取货数量</th>" +
                "<th b-n8lemwipnq>是否取货</th>" +
                "</tr></thead>");
            builder.OpenElement(72, "tbody");
            builder.AddAttribute(73, CssScope);
            if (!depositItems.IsNullOrEmpty())
            {
                // Row numbers restart at 1 on every render and show the list position, not any
                // stored line number.
                var rowNo = 1;
                foreach (var item in depositItems)
                {
                    builder.OpenElement(74, "tr");
                    builder.AddAttribute(75, CssScope);
                    AddCell(builder, 76, rowNo++);
                    AddCell(builder, 80, item.ProductNo);
                    AddCell(builder, 84, item.ProductName);
                    AddCell(builder, 88, item.SpecName);
                    AddCell(builder, 92, item.DepositQuantity);
                    AddCell(builder, 96, item.ReceiveQuantity);

                    builder.OpenElement(100, "td");
                    builder.AddAttribute(101, CssScope);
                    // Only ticked items get an editable quantity, bound to the clone in
                    // selectedDepositItems and not to the listed item. Unticked rows show the
                    // item's own Quantity as plain text.
                    var selectedItem = selectedDepositItems.Find(t => t.Id == item.Id);
                    if (selectedItem != null)
                    {
                        builder.OpenComponent<BootstrapInputNumber<decimal>>(102);
                        builder.AddAttribute(103, "Step", "1");
                        builder.AddAttribute(104, "ShowButton", true);
                        builder.AddAttribute(105, "MinusIcon", "fa-solid fa-minus");
                        builder.AddAttribute(106, "PlusIcon", "fa-solid fa-plus");
                        builder.AddAttribute(107, "Value", selectedItem.Quantity);
                        // OnValueChanged is used instead of a two-way binding so
                        // OnItemQuantityChanged can clamp the value before it is kept.
                        builder.AddAttribute(108, "OnValueChanged", new Func<decimal, Task>(v => OnItemQuantityChanged(selectedItem, v)));
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.AddContent(109, item.Quantity);
                    }
                    builder.CloseElement();

                    builder.OpenElement(111, "td");
                    builder.AddAttribute(112, CssScope);
                    // Fully picked-up items get no checkbox and cannot be selected. For example,
                    // deposit 3 and received 3 leaves the cell empty, while received 2 shows the
                    // checkbox.
                    if (item.ReceiveQuantity < item.DepositQuantity)
                    {
                        builder.OpenComponent<Checkbox<bool>>(113);
                        // The checked state is recomputed from the selection list on each render,
                        // not stored per row.
                        builder.AddAttribute(114, "Value", selectedDepositItems.Exists(t => t.Id == item.Id));
                        builder.AddAttribute(115, "OnValueChanged", new Func<bool, Task>(isChecked => OnItemSelected(item, isChecked)));
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // footer
            builder.AddMarkupContent(116, " ");
            builder.OpenElement(117, "div");
            builder.AddAttribute(118, "class", "m-dialog-footer");
            builder.AddAttribute(119, CssScope);
            builder.OpenComponent<Button>(120);
            builder.AddAttribute(121, "Color", Color.Secondary);
            builder.AddAttribute(122, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(DialogResult.Close)));
            builder.AddAttribute(123, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(124, "退出")));
            builder.CloseComponent();
            builder.AddMarkupContent(125, " ");
            builder.OpenComponent<Button>(126);
            builder.AddAttribute(127, "Color", Color.Warning);
            builder.AddAttribute(128, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectAll));
            // Select-all stays disabled until at least one item is ticked, because it is off
            // whenever the selection is null or empty.
            builder.AddAttribute(129, "IsDisabled", selectedDepositItems.IsNullOrEmpty());
            builder.AddAttribute(130, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(131, "全选")));
            builder.CloseComponent();
            builder.AddMarkupContent(132, " ");
            builder.OpenComponent<Button>(133);
            builder.AddAttribute(134, "Color", Color.Primary);
            builder.AddAttribute(135, "IsAsync", true);
            builder.AddAttribute(136, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            // The pickup button is disabled under the same condition, and Submit checks again in
            // case it is called anyway.
            builder.AddAttribute(137, "IsDisabled", selectedDepositItems.IsNullOrEmpty());
            builder.AddAttribute(138, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(139, "取货")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Writes one scoped td holding the value. It takes sequence, sequence + 1 and sequence +
        /// 2, so the next call must start at least three higher.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, object? value)
        {
            builder.OpenElement(sequence, "td");
            builder.AddAttribute(sequence + 1, CssScope);
            builder.AddContent(sequence + 2, value);
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The JavaScript function initTable is called only after the first render here.
            // DoQuery calls it again after each search that gets past its input checks.
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
                await JSRuntime.InvokeVoidAsync("initTable");
        }

        public override async Task Submit()
        {
            // The selection is null before any search or order click, and IsNullOrEmpty covers
            // that as well as an empty list.
            if (selectedDepositItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请选择要取货的商品");
                return;
            }

            // The first failing item stops the whole submission with its own message, so nothing
            // is sent until every selected item passes.
            foreach (var depositItem in selectedDepositItems)
            {
                var productName = depositItem.ProductName;
                var depositQuantity = depositItem.DepositQuantity;
                var receiveQuantity = depositItem.ReceiveQuantity;
                var quantity = depositItem.Quantity;

                // Example: deposit 5, already received 2, entered 4. Since 4 + 2 > 5, the message
                // reports 5 - 2 = 3 as the remaining quantity, passed through OrderUtils.ToRound
                // with 3.
                if (quantity + receiveQuantity > depositQuantity)
                {
                    var enableReceiveQuantity = depositQuantity - receiveQuantity;
                    enableReceiveQuantity = OrderUtils.ToRound(enableReceiveQuantity, 3);
                    await AlertDialog.ShowErrorMessage($"商品[{productName}]剩余可取货数量[{enableReceiveQuantity}]");
                    return;
                }
                else if (quantity <= 0)
                {
                    await AlertDialog.ShowErrorMessage($"商品[{productName}]取货数量非法");
                    return;
                }
            }

            var ret = await AlertDialog.ShowConfirm("确认取货？", "操作提示");
            // Any answer other than Yes, including closing the prompt, submits nothing.
            if (ret != DialogResult.Yes) return;

            //是否启用了会员密码，这样在生成订单的时候会检测是否需要输入会员密码校验
            var memberDepositPwdFlag = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "depositPwdFlag");
            // Only the exact value "1" turns on the password check; a missing, empty or other
            // value goes straight to pickup.
            if (!string.IsNullOrEmpty(memberDepositPwdFlag) && memberDepositPwdFlag.Equals("1"))
            {
                // On this path the pickup is made from the dialog's accept callback, and only when
                // it reports CheckMember with true. Cancelling or failing verification submits
                // nothing.
                await VerificationMember();
            }
            else
            {
                await TakeDepositOrder();
            }
        }

        /// <summary>
        /// Sends the selected order and the cloned items with their entered quantities. Errors
        /// thrown by the call are shown as the exception message and are not rethrown.
        /// </summary>
        private async Task TakeDepositOrder()
        {
            try
            {
                var res = await DepositBusiness.Instance.TakeDeposit(selectedOrder, selectedDepositItems);
                if (res == true)
                {
                    await AlertDialog.ShowInfoMessage("取货成功");

                    // After a successful pickup the same keyword is searched again to refresh the
                    // tables. DoQuery then clears the selected order, its items and the selection.
                    if (!string.IsNullOrWhiteSpace(keyword))
                        await DoQuery();
                }
                else
                    await AlertDialog.ShowErrorMessage("取货失败");

            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Opens VerificationMemberForm, passing the order's member id and an accept callback. Any
        /// exception raised while opening or awaiting the dialog is logged and not shown to the
        /// user.
        /// </summary>
        private async Task<bool> VerificationMember()
        {
            var isSuccess = false;
            try
            {
                var args = new Dictionary<string, object>()
                {
                    ["OnAcceptClick"] = EventCallback.Factory.Create<TransparentEventArgs>(this,
                        async (args) =>
                        {
                            // Both conditions are required: the action must be CheckMember (what
                            // VerificationMemberForm sends once the password is accepted) and Data
                            // must be a bool. Any other payload is ignored and no pickup happens.
                            if (args.Action == TransparentAction.CheckMember && args.Data is bool retSuccess)
                            {
                                if (retSuccess)
                                {
                                    await TakeDepositOrder();
                                }
                            }
                        }),
                    ["MemberId"] = selectedOrder.MemberId
                };

                var opt = new DialogCompOption
                {
                    Title = "会员密码校验",
                    Size = Size.Medium,
                    ComponentParamters = args
                };
                await AlertDialog.ShowDialog<VerificationMemberForm, DialogResult>(opt);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打开输入会员密码窗口发生异常");
            }

            return isSuccess;
        }

        protected override bool ShouldRender()
        {
            return shouldRender;
        }

        /// <summary>
        /// The keyword is checked against deposit number and trade number patterns first, then by
        /// MemberBusiness.JudgeCardWay. Exactly one of the five search strings is filled, and the
        /// rest stay empty.
        /// </summary>
        private async Task DoQuery()
        {
            // This check also guards charArray[0] below, which would fail on an empty string.
            if (string.IsNullOrWhiteSpace(keyword))
            {
                await AlertDialog.ShowErrorMessage("请输入查询条件");
                return;
            }

            var depositNo = "";
            var tradeNo = "";
            var mobile = "";
            var cardNo = "";
            var cardFaceNo = "";
            bool valid = false;

            char[] charArray = keyword.ToCharArray();
            char firstChar = charArray[0];
            // A deposit number starts with 9 and has 15 or 21 characters, so a 16-character value
            // starting with 9 does not match and goes on to the member check.
            if (firstChar.ToString().Equals("9"))
            {
                if (charArray.Length == 21 || charArray.Length == 15)
                {
                    valid = true;
                    depositNo = keyword;
                }
            }

            // A trade number starts with 1 and has exactly 19 characters. Shorter values starting
            // with 1 fall through to JudgeCardWay.
            if (firstChar.ToString().Equals("1") && charArray.Length == 19)
            {
                valid = true;
                tradeNo = keyword;
            }

            // JudgeCardWay runs only when neither pattern matched. Any result other than the three
            // handled kinds leaves valid false.
            if (!valid)
            {
                var cardWay = MemberCardNoType.Unknown;
                cardWay = MemberBusiness.JudgeCardWay(BusinessConsts.TenantId, keyword);
                switch (cardWay)
                {
                    case MemberCardNoType.卡面号:
                        valid = true;
                        cardFaceNo = keyword;
                        break;
                    case MemberCardNoType.Mobile:
                        valid = true;
                        mobile = keyword;
                        break;
                    case MemberCardNoType.CardNo:
                        valid = true;
                        cardNo = keyword;
                        break;
                    default:
                        break;
                }
            }

            if (!valid)
            {
                await AlertDialog.ShowErrorMessage("参数错误，请输入完整单号或者合法手机号");
                return;
            }

            // The previous order, its items and the selection are cleared before the new results
            // load, so no selection can point at an order from an earlier search.
            selectedOrder = null;
            // The item list is cleared in place rather than replaced, so it is left null when it
            // was never loaded.
            depositItems?.Clear();
            selectedDepositItems = new List<DepositOrderItem>();

            await this.Invoke(async () =>
            {
                var res = await new DepositOrderApi()
                .DepositOrderList(depositNo, tradeNo, mobile, cardNo, cardFaceNo,
                pageNum, pageSize);

                // The lower table stays empty after a search until an order row is clicked.
                depositOrders = res.ListData;

                if (depositOrders.IsNullOrEmpty())
                {
                    depositItems?.Clear();
                    await AlertDialog.ShowErrorMessage("查询单据信息不存在或者已全部取货");
                }
            }, null);

            // Re-renders before initTable runs, so the script sees the new table rows.
            this.StateHasChanged();
            await JSRuntime.InvokeVoidAsync("initTable");

        }

        /// <summary>
        /// Adds a clone of every item that still has quantity left and is not already selected.
        /// Items already ticked keep their edited quantities. The button is enabled only when the
        /// selection exists, so Add is not reached on a null list from here.
        /// </summary>
        private Task OnSelectAll()
        {
            if (depositItems == null)
                return Task.CompletedTask;

            foreach (var item in depositItems)
            {
                if (item.ReceiveQuantity < item.DepositQuantity && !selectedDepositItems.Exists(t => t.Id == item.Id))
                {
                    selectedDepositItems.Add(ObjectCopyUtil.DeepCloneByEmit(item));
                }
            }

            return Task.CompletedTask;
        }

        private async Task OnOrderSelected(DepositOrder order)
        {
            // An order without an order number cannot be looked up, so the click only shows an
            // error and leaves the current selection.
            if (order.OrderNo.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("查询指定寄存单信息单号不能为空");
                return;
            }

            // Clicking the already selected row does nothing, so the ticked items and their edited
            // quantities survive.
            if (selectedOrder?.Id == order?.Id)
            {
                return;
            }

            selectedOrder = order;
            // Switching orders drops the previous selection before the new items load, because
            // clones from one order must not be submitted with another.
            selectedDepositItems = new List<DepositOrderItem>();
            await this.Invoke(async () =>
            {
                depositItems = await new DepositOrderApi().DepositOrderInfo(order.OrderNo, String.Empty, string.Empty, string.Empty, string.Empty,
                pageNum, pageSize);
            }, null);
        }

        /// <summary>
        /// Checking an item adds a deep clone, which keeps edits to its quantity off the listed
        /// item. Unchecking removes every entry with that Id.
        /// </summary>
        private Task OnItemSelected(DepositOrderItem item, bool isChecked)
        {
            if (isChecked == true)
            {
                // The Exists check keeps at most one clone per item Id.
                if (!selectedDepositItems.Exists(t => t.Id == item.Id))
                {
                    selectedDepositItems.Add(ObjectCopyUtil.DeepCloneByEmit(item));
                }
            }
            else
            {
                selectedDepositItems.RemoveAll(t => t.Id == item.Id);
            }

            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets the clone's quantity and resets it to the remaining amount when out of range.
        /// Example: deposit 5, received 2, remaining 3. Entering 4 or 0 sets 3, while entering 2
        /// keeps 2.
        /// </summary>
        private Task OnItemQuantityChanged(DepositOrderItem item, decimal value)
        {
            var depositQuantity = item.DepositQuantity;
            var receiveQuantity = item.ReceiveQuantity;
            var newQuantity = value;

            item.Quantity = value;
            shouldRender = false;

            var enableReceiveQuantity = depositQuantity - receiveQuantity;
            enableReceiveQuantity = OrderUtils.ToRound(enableReceiveQuantity, 3);

            // The range test uses the raw difference, but the reset value is the one passed
            // through ToRound.
            if (newQuantity <= 0 || newQuantity > (depositQuantity - receiveQuantity))
            {
                item.Quantity = enableReceiveQuantity;
            }

            // shouldRender is back to true before StateHasChanged, so that call renders the
            // clamped quantity.
            shouldRender = true;
            StateHasChanged();
            return Task.CompletedTask;
        }
    }
}
