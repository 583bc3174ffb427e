/*
 * Rejects a takeout order, either by refusing the order itself or by refusing a customer return,
 * chosen by whether the order's ReturnStatus is nonzero. BuildRenderTree shows the trade number, a
 * reason picker captured into reasonControl, and a free-text description bound to refundReason.
 * Submit checks connectivity, joins the description with the picked reason, and calls one of two
 * API methods. On success it shows a confirmation and closes with Yes; on a failure response it
 * shows the server message, and on an exception it logs and shows a generic failure.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Button = BootstrapBlazor.Components.Button;
using Color = BootstrapBlazor.Components.Color;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Takeout
{
    public class TakeoutRejectDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Assigned by the reference capture during rendering, so it is set only after the first
        /// render; Submit reads SelectedReason through it.
        /// </summary>
        private ReasonSelectComp reasonControl;

        [Parameter]
        public TakeoutOrder Order { get; set; }

        /// <summary>
        /// Free-text description, null until typed; Submit puts it in front of the picked reason.
        /// </summary>
        string refundReason;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main m-form");
            builder.OpenComponent<Row>(4);
            // Each markup label is followed by a nested Row with ColSpan 3 that holds its value or
            // input.
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.Three);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(form =>
            {
                form.AddMarkupContent(7, "<div class=\"m-form-label\">单号：</div>");
                form.OpenComponent<Row>(8);
                form.AddAttribute(9, "ColSpan", (int?)3);
                form.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(11, "div");
                    content.AddAttribute(12, "class", "m-form-value");
                    // Null-conditional access lets the dialog render with no Order set, showing an
                    // empty trade number.
                    content.AddContent(13, Order?.TradeNo);
                    content.CloseElement();
                }));
                form.CloseComponent();

                form.AddMarkupContent(14, "<div class=\"m-form-label\">拒单原因:</div>");
                form.OpenComponent<Row>(15);
                form.AddAttribute(16, "ColSpan", (int?)3);
                form.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<ReasonSelectComp>(18);
                    content.AddAttribute(19, "ReasonCode", "takeoutRejectReason");
                    // The picker has no value binding here, so this captured reference is the only
                    // way Submit reaches the chosen reason.
                    content.AddComponentReferenceCapture(20, component => reasonControl = (ReasonSelectComp)component);
                    content.CloseComponent();
                }));
                form.CloseComponent();

                form.AddMarkupContent(21, "<div class=\"m-form-label\">描述:</div>");
                form.OpenComponent<Row>(22);
                form.AddAttribute(23, "ColSpan", (int?)3);
                form.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<BootstrapInput<string>>(25);
                    content.AddAttribute(26, "PlaceHolder", "请输入退款原因");
                    content.AddAttribute(27, "Value", refundReason);
                    content.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => refundReason = value));
                    content.AddAttribute(29, "ValueExpression", (Expression<Func<string>>)(() => refundReason));
                    content.CloseComponent();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "m-dialog-footer");
            builder.OpenComponent<Button>(32);
            builder.AddAttribute(33, "Color", Color.Secondary);
            builder.AddAttribute(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Close(DialogResult.Close)));
            builder.AddAttribute(35, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(36, "取消")));
            builder.CloseComponent();
            builder.OpenComponent<Button>(37);
            builder.AddAttribute(38, "Color", Color.Primary);
            builder.AddAttribute(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(40, "IsAsync", true);
            builder.AddAttribute(41, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(42, "确定")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }

        public async override Task Submit()
        {
            // Decided before Invoke from ReturnStatus: 0 means reject the order, any other value
            // means reject a return request.
            var isReturnOperate = Order.ReturnStatus != 0;
            await Invoke(async () =>
            {
                string tips = isReturnOperate ? "拒绝退货" : "拒单";
                try
                {
                    if (!BusinessConsts.Online)
                    {
                        await AlertDialog.ShowErrorMessage("网络异常，请检查网络");
                        return;
                    }
                    var id = Order.Id;
                    // Example: description "out of stock" and picked reason "Busy" give "out of
                    // stock,Busy"; with no description the result is ",Busy"; with nothing picked,
                    // the description alone, possibly null, is used.
                    string reason = refundReason;
                    if (reasonControl.SelectedReason != null)
                    {
                        var reasonStr = reasonControl.SelectedReason.Name;
                        reason = string.Format("{0},{1}", reason, reasonStr);
                    }
                    // The return path sends only the id; the combined reason reaches the API only
                    // on plain rejection.
                    if (isReturnOperate)
                    {
                        await TakeoutOrderReturnReject(id);
                    }
                    else
                    {
                        await TakeoutOrderReject(id, reason);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with the trade number and shown as a failure message
                    // rather than passed on.
                    LogUtil.Error(ex, $"外卖订单[{Order.TradeNo}]{tips}失败");
                    await AlertDialog.ShowErrorMessage($"{tips}失败");
                }
            }, async () =>
            {
                await AlertDialog.ClosingLoading();
            });
        }

        /// <summary>
        /// Shows a loading indicator and calls TakeoutOrderReturn with 2; status "0" shows a
        /// confirmation and closes with Yes, otherwise "msg" or "message" is shown and the dialog
        /// stays open.
        /// </summary>
        async Task TakeoutOrderReturnReject(string orderId)
        {
            await AlertDialog.ShowLoading("处理中...");
            var response = await (new TakeoutApi()).TakeoutOrderReturn(orderId, 2);
            if (response["status"].ToString().Equals("0"))
            {
                await AlertDialog.ShowInfoMessage("拒绝退货成功");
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
        /// Here success is status "1", not the "0" the return path expects; on other statuses the
        /// "msg" or "message" text is shown, and with neither nothing is shown and the dialog stays
        /// open.
        /// </summary>
        async Task TakeoutOrderReject(string orderId, string reason)
        {
            await AlertDialog.ShowLoading("处理中...");
            var response = await (new TakeoutApi()).TakeoutOrderReject(orderId, reason);
            if (response["status"].ToString().Equals("1"))
            {
                await AlertDialog.ShowInfoMessage("拒单成功");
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
