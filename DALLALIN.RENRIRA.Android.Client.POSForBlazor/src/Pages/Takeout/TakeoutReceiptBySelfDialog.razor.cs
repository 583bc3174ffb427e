/*
 * Confirms customer self-pickup of a takeout or group-buy order by checking a pickup code the
 * operator types in. BuildRenderTree tests the runtime type of Order to show a summary and an item
 * table, drawn by two helpers inside render regions, while a text input writes the typed code into
 * receiptCode. Submit requires an online device and a non-blank code, then picks a receive method
 * by order type. That method calls the takeout API with the order id and the code. Status "0"
 * closes the dialog with Yes; otherwise any server message is shown and the dialog stays open for
 * another try.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Button = BootstrapBlazor.Components.Button;
using Color = BootstrapBlazor.Components.Color;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Takeout
{
    public class TakeoutReceiptBySelfDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Typed as BaseEntity so one dialog serves both order kinds; any other subtype renders no
        /// summary and no items, and Submit answers it with the unsupported-type message.
        /// </summary>
        [Parameter]
        public BaseEntity Order { get; set; }

        /// <summary>
        /// Pickup code written by the input's ValueChanged callback and read by both receive
        /// methods; it is null until the first edit, which Submit treats as blank.
        /// </summary>
        string receiptCode;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "search-wrap m-form");
            // The two type tests are independent, so for a TakeoutOrder or GroupbyOrder exactly
            // one block renders, and for any other type neither does.
            if (Order is TakeoutOrder takeoutSummary)
            {
                // The region gives RenderOrderSummary its own sequence-number scope, so its
                // numbers starting at 0 cannot clash with the numbers used in this method; regions
                // 6 and 7 keep the two call sites apart when Blazor diffs renders.
                builder.OpenRegion(6);
                RenderOrderSummary(builder, takeoutSummary.TradeNo, takeoutSummary.Name, takeoutSummary.Phone);
                builder.CloseRegion();
            }
            if (Order is GroupbyOrder groupbySummary)
            {
                builder.OpenRegion(7);
                RenderOrderSummary(builder, groupbySummary.TradeNo, groupbySummary.Name, groupbySummary.Phone);
                builder.CloseRegion();
            }
            builder.OpenComponent<Row>(8);
            builder.AddAttribute(9, "ItemsPerRow", ItemsPerRow.One);
            builder.AddAttribute(10, "RowType", RowType.Inline);
            // Sequence numbers 12 to 21 belong to this fragment; the pickup time uses 14 or 15
            // depending on order type, so a change of type between renders is diffed as different
            // content rather than an edit.
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(12, "div");
                content.AddMarkupContent(13, "约定提货时间:");
                if (Order is GroupbyOrder groupbyReceipt)
                {
                    content.AddContent(14, groupbyReceipt.ReceiptTime);
                }
                if (Order is TakeoutOrder takeoutReceipt)
                {
                    content.AddContent(15, takeoutReceipt.ReceiptTime);
                }
                content.CloseElement();
                content.OpenComponent<BootstrapInput<string>>(16);
                content.AddAttribute(17, "ShowLabel", (bool?)true);
                content.AddAttribute(18, "DisplayText", "提货码:");
                content.AddAttribute(19, "Value", receiptCode);
                // Manual two-way binding: ValueChanged stores each edit in receiptCode, and
                // ValueExpression points the input at that same field.
                content.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => receiptCode = value));
                content.AddAttribute(21, "ValueExpression", (Expression<Func<string>>)(() => receiptCode));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "m-fixed-header-table");
            // The header sits in its own table, so its 40/20/20/20 percent widths must match the
            // td widths set in RenderOrderItems for the columns to line up.
            builder.AddMarkupContent(24, "<div class=\"m-table-head\"><table><thead><tr><th width=\"40%\">商品名称</th><th width=\"20%\">数量</th><th width=\"20%\">单价</th><th width=\"20%\">金额</th></tr></thead></table></div>");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-table-body");
            builder.OpenElement(27, "table");
            builder.OpenElement(28, "tbody");
            if (Order is TakeoutOrder takeoutItems)
            {
                builder.OpenRegion(29);
                RenderOrderItems(builder, takeoutItems.Items);
                builder.CloseRegion();
            }
            if (Order is GroupbyOrder groupbyItems)
            {
                builder.OpenRegion(30);
                RenderOrderItems(builder, groupbyItems.Items);
                builder.CloseRegion();
            }
            // These five calls close, in order, tbody, table, m-table-body, m-fixed-header-table
            // and dialog-main; the footer that follows opens directly inside dialog-content.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "m-dialog-footer");
            builder.OpenComponent<Button>(33);
            builder.AddAttribute(34, "Color", Color.Secondary);
            // Cancel closes with DialogResult.Close, which callers can tell apart from the Yes
            // returned after a successful pickup.
            builder.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Close(DialogResult.Close)));
            builder.AddAttribute(36, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(37, "取消")));
            builder.CloseComponent();
            builder.OpenComponent<Button>(38);
            builder.AddAttribute(39, "Color", Color.Primary);
            builder.AddAttribute(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(41, "IsAsync", true);
            builder.AddAttribute(42, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(43, "确定")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one Row with two items per row holding trade number, contact name and phone; its
        /// sequence numbers 0 to 11 are local, so it has to be called inside a region.
        /// </summary>
        void RenderOrderSummary(RenderTreeBuilder builder, string tradeNo, string name, string phone)
        {
            builder.OpenComponent<Row>(0);
            builder.AddAttribute(1, "ItemsPerRow", ItemsPerRow.Two);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(3, "div");
                content.AddMarkupContent(4, "订单单号:");
                content.AddContent(5, tradeNo);
                content.CloseElement();
                content.OpenElement(6, "div");
                content.AddMarkupContent(7, "联系人:");
                content.AddContent(8, name);
                content.CloseElement();
                content.OpenElement(9, "div");
                content.AddMarkupContent(10, "联系电话:");
                content.AddContent(11, phone);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes one tr per item with name, quantity, unit price and line total; numeric values
        /// are cast to object so AddContent renders their string form, and an empty sequence leaves
        /// the tbody empty.
        /// </summary>
        void RenderOrderItems(RenderTreeBuilder builder, IEnumerable<OrderItem> items)
        {
            foreach (var item in items)
            {
                builder.OpenElement(0, "tr");
                builder.OpenElement(1, "td");
                builder.AddAttribute(2, "width", "40%");
                builder.AddContent(3, item.DisplayName);
                builder.CloseElement();
                builder.OpenElement(4, "td");
                builder.AddAttribute(5, "width", "20%");
                builder.AddContent(6, (object)item.Quantity);
                builder.CloseElement();
                builder.OpenElement(7, "td");
                builder.AddAttribute(8, "width", "20%");
                builder.AddContent(9, (object)item.Price);
                builder.CloseElement();
                builder.OpenElement(10, "td");
                builder.AddAttribute(11, "width", "20%");
                builder.AddContent(12, (object)item.TotalReceivableAmonut);
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }

        public async override Task Submit()
        {
            // Connectivity is checked first, so an offline device gets the network message even
            // when the code is also empty.
            if (!BusinessConsts.Online)
            {
                await AlertDialog.ShowErrorMessage("网络异常，请检查网络");
                return;
            }

            if (string.IsNullOrWhiteSpace(receiptCode))
            {
                await AlertDialog.ShowErrorMessage("请输入提货码");
                return;
            }

            // Invoke receives the work and, as a second callback, one that closes the loading
            // indicator the receive methods open.
            await Invoke(async () =>
            {
                // tips names the order kind and, once the type is known, its trade number; it is
                // used only for the error log entry.
                string tips = (Order as TakeoutOrder != null) ? "微店订单提货" : "拼团订单提货";

                try
                {
                    TakeoutOrder torder = Order as TakeoutOrder;
                    if (torder != null)
                    {
                        tips += " 单号：" + torder.TradeNo;
                        await TakeoutOrderReceive();

                        // Returning here after the receive call means the unsupported-type message
                        // below is reached only when Order is neither type.
                        return;
                    }
                    else
                    {
                        GroupbyOrder porder = Order as GroupbyOrder;
                        if (porder != null)
                        {
                            tips += " 单号：" + porder.TradeNo;
                            await GroupbyOrderReceive();
                            return;
                        }
                    }

                    await AlertDialog.ShowErrorMessage($"不支持的订单类型");
                }
                catch (Exception ex)
                {
                    // The exception is logged with the tips prefix and then passed back out to
                    // Invoke.
                    LogUtil.Error(ex, $"{tips} 发货失败");
                    throw ex;
                }
            }, async () =>
            {
                await AlertDialog.ClosingLoading();
            });
        }

        /// <summary>
        /// Shows a loading indicator, sends the group-buy pickup with the order id and code, and
        /// closes with Yes on status "0"; otherwise it shows "msg" if present, else "message", else
        /// nothing, and the dialog stays open.
        /// </summary>
        async Task GroupbyOrderReceive()
        {
            await AlertDialog.ShowLoading("处理中...");
            // The second argument is always an empty string.
            var response = await (new TakeoutApi()).GroupbyOrderReceiptBySelf(Order.Id, string.Empty, receiptCode);
            if (response["status"].ToString().Equals("0"))
            {
                await Close(DialogResult.Yes);
            }
            else if (response.ContainsKey("msg"))
            {
                await AlertDialog.ShowErrorMessage(ObjectExtend.ToStr(response["msg"]));
            }
            else if (response.ContainsKey("message"))
            {
                await AlertDialog.ShowErrorMessage(ObjectExtend.ToStr(response["message"]));
            }
        }

        /// <summary>
        /// Same response handling as GroupbyOrderReceive.
        /// </summary>
        async Task TakeoutOrderReceive()
        {
            await AlertDialog.ShowLoading("处理中...");
            // Takeout counterpart: TakeoutOrderReceiptBySelf is called with the same three
            // arguments as the group-buy call.
            var response = await (new TakeoutApi()).TakeoutOrderReceiptBySelf(Order.Id, string.Empty, receiptCode);
            if (response["status"].ToString().Equals("0"))
            {
                await Close(DialogResult.Yes);
            }
            else if (response.ContainsKey("msg"))
            {
                await AlertDialog.ShowErrorMessage(ObjectExtend.ToStr(response["msg"]));
            }
            else if (response.ContainsKey("message"))
            {
                await AlertDialog.ShowErrorMessage(ObjectExtend.ToStr(response["message"]));
            }
        }
    }
}
