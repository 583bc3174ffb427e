/*
 * Builds the whole checkout dialog with RenderTreeBuilder calls. The left column holds the cart
 * list, the order totals and four order-action buttons. The middle column holds the amount
 * figures, the recorded payments, the payment-method tiles, an amount box with an on-screen
 * keypad, and the footer buttons. The right column holds member details, coupons and a
 * receipt-print checkbox. Displayed values are read from fields of the partial class, and each
 * clickable element is wired to a method of the same class, so a user action leaves through a
 * handler and returns as changed fields on the next render. Inside this method's callbacks, the
 * only fields assigned directly are amountText, enableTicketPrint and inputAmount.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class CheckoutDialog : Shared.BaseDialog<DialogResult>, IDisposable
    {
        /// <summary>
        /// Runs on every render, so each value shown reflects the fields at that moment. Handlers
        /// are bound with this component as the receiver, so with ComponentBase's default event
        /// handling the dialog re-renders once a handler's task completes. Open and Close calls
        /// must nest exactly. Each sequence number must stay unique and tied to its call site,
        /// because the renderer compares frames between renders by those numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The valueless b-ci9h269rpt attribute repeated on every element is the scope marker
            // that the component's isolated stylesheet selectors match. An element added without
            // it is not styled by those scoped rules.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "dialog-content");
            __builder.AddAttribute(2, "b-ci9h269rpt");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "dialog-main");
            __builder.AddAttribute(5, "b-ci9h269rpt");
            // Left column: the cart table on top, then the totals block, then the action buttons.
            // All three close together before the middle column opens.
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "dialog-main-left");
            __builder.AddAttribute(8, "b-ci9h269rpt");
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "cart-table");
            __builder.AddAttribute(11, "b-ci9h269rpt");
            // The cart list gets the whole orderObject and the dialog's current selectedOrderItem.
            // The highlighted row is therefore held by this dialog and passed down on each render,
            // not kept inside the list.
            __builder.OpenComponent<DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components.ShopingCartList>(12);
            __builder.AddAttribute(13, "orderObject", (object) orderObject);
            // A row click in the list comes back as the clicked OrderItem and is handed to
            // SetCutItem. Any change to selectedOrderItem made there shows up in the list on the
            // next render.
            __builder.AddAttribute(14, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DALLALIN.RENRIRA.Android.Model.DataModels.OrderItem>((object) this, new System.Func<DALLALIN.RENRIRA.Android.Model.DataModels.OrderItem, System.Threading.Tasks.Task>(SetCutItem)));
            __builder.AddAttribute(15, "SelectedItem", (object) selectedOrderItem);
            __builder.CloseComponent();
            __builder.CloseElement();
            // Whitespace-only markup that reproduces the spacing between blocks. It affects inline
            // layout only, not behaviour.
            __builder.AddMarkupContent(16, "\r\n            ");
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "cart-total");
            __builder.AddAttribute(19, "b-ci9h269rpt");
            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "class", "cart-num");
            __builder.AddAttribute(22, "b-ci9h269rpt");
            __builder.OpenElement(23, "div");
            __builder.AddAttribute(24, "b-ci9h269rpt");
            __builder.AddMarkupContent(25, "总件数：");
            // When orderObject is null, the ?. yields null and AddContent renders empty text. The
            // label then appears with no number, and the same holds for Amount and
            // ReceivableAmount further down.
            __builder.AddContent(26, orderObject?.TotalQuantity);
            __builder.AddMarkupContent(27, "件");
            __builder.CloseElement();
            __builder.AddMarkupContent(28, "\r\n                    ");
            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "b-ci9h269rpt");
            __builder.AddMarkupContent(31, "总数量：");
            // numberCount is a separate field from orderObject.TotalQuantity. The two figures are
            // rendered independently of each other, and only this one is shown without any
            // fallback.
            __builder.AddContent(32, numberCount);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(33, "\r\n                ");
            __builder.OpenElement(34, "div");
            __builder.AddAttribute(35, "class", "cart-amount");
            __builder.AddAttribute(36, "b-ci9h269rpt");
            __builder.OpenElement(37, "div");
            __builder.AddAttribute(38, "class", "ellipsis");
            __builder.AddAttribute(39, "b-ci9h269rpt");
            __builder.AddMarkupContent(40, "原价金额：");
            // Amount is written exactly as stored, with no rounding. This differs from the
            // discount and maling rows below.
            __builder.AddContent(41, orderObject?.Amount);
            __builder.CloseElement();
            __builder.AddMarkupContent(42, "\r\n                    ");
            __builder.OpenElement(43, "div");
            __builder.AddAttribute(44, "class", "ellipsis");
            __builder.AddAttribute(45, "b-ci9h269rpt");
            __builder.AddMarkupContent(46, "优惠金额：");
            // DiscountAmount is first passed through TryConvertUtil.ToDecimal, which also receives
            // null when orderObject is null. It is then cut to 2 decimal places by
            // OrderBusiness.ToRound, so a stored 3.456 shows with only two decimals, using
            // whatever rounding mode ToRound applies.
            __builder.AddContent(47, OrderBusiness.ToRound(TryConvertUtil.ToDecimal(orderObject?.DiscountAmount), 2));
            __builder.CloseElement();
            __builder.AddMarkupContent(48, "\r\n                    ");
            __builder.OpenElement(49, "div");
            __builder.AddAttribute(50, "class", "ellipsis");
            __builder.AddAttribute(51, "b-ci9h269rpt");
            __builder.AddMarkupContent(52, "抹零金额：");
            // MalingAmount takes the same convert-then-round-to-2-places path as the discount row,
            // so both rows always show at most two decimals.
            __builder.AddContent(53, OrderBusiness.ToRound(TryConvertUtil.ToDecimal(orderObject?.MalingAmount), 2));
            __builder.CloseElement();
            __builder.AddMarkupContent(54, "\r\n                    ");
            __builder.OpenElement(55, "div");
            __builder.AddAttribute(56, "class", "ellipsis");
            __builder.AddAttribute(57, "b-ci9h269rpt");
            __builder.AddMarkupContent(58, "应收金额：");
            __builder.AddContent(59, orderObject?.ReceivableAmount);
            __builder.CloseElement();
            // Closes cart-amount; the next Close ends cart-total. The following div holds the
            // action buttons.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(60, "\r\n            ");
            // Each action button passes a different ModuleKeyCode to the one OnOrderOperateClick
            // method. A new order action needs only another button with its own code, not another
            // handler.
            __builder.OpenElement(61, "div");
            __builder.AddAttribute(62, "class", "action-btns");
            __builder.AddAttribute(63, "b-ci9h269rpt");
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(64);
            // The lambda ignores the MouseEventArgs. The module code is fixed per button when the
            // callback is built on each render.
            __builder.AddAttribute(65, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => OnOrderOperateClick(ModuleKeyCode.OrderDelete))));
            __builder.AddAttribute(66, "ChildContent", (RenderFragment) ((__builder2) =>
            {
                // The static label is followed by destoryOrderText as plain text. The same
                // label-plus-suffix pattern is used with gdText, discountText and bargainText on
                // the next buttons.
                __builder2.AddMarkupContent(67, "消单");
                __builder2.AddContent(68, destoryOrderText);
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(69, "\r\n                    ");
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(70);
            __builder.AddAttribute(71, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => OnOrderOperateClick(ModuleKeyCode.OrderSuspend))));
            __builder.AddAttribute(72, "ChildContent", (RenderFragment) ((__builder2) =>
            {
                __builder2.AddMarkupContent(73, "挂单");
                __builder2.AddContent(74, gdText);
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(75, "\r\n                    ");
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(76);
            __builder.AddAttribute(77, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => OnOrderOperateClick(ModuleKeyCode.Discount))));
            __builder.AddAttribute(78, "ChildContent", (RenderFragment) ((__builder2) =>
            {
                __builder2.AddMarkupContent(79, "折扣");
                __builder2.AddContent(80, discountText);
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(81, "\r\n                    ");
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(82);
            __builder.AddAttribute(83, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => OnOrderOperateClick(ModuleKeyCode.PriceBargain))));
            __builder.AddAttribute(84, "ChildContent", (RenderFragment) ((__builder2) =>
            {
                __builder2.AddMarkupContent(85, "议价");
                __builder2.AddContent(86, bargainText);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(87, "\r\n            ");
            // Middle column: header card with receivable and unreceived figures, main card with
            // payments, methods and keypad, then the footer buttons.
            __builder.OpenElement(88, "div");
            __builder.AddAttribute(89, "class", "dialog-main-mid");
            __builder.AddAttribute(90, "b-ci9h269rpt");
            __builder.OpenElement(91, "div");
            __builder.AddAttribute(92, "class", "mid-header-card");
            __builder.AddAttribute(93, "b-ci9h269rpt");
            __builder.OpenElement(94, "div");
            __builder.AddAttribute(95, "class", "text-row");
            __builder.AddAttribute(96, "b-ci9h269rpt");
            __builder.AddMarkupContent(97, "<span b-ci9h269rpt>应收：</span>\r\n                        ");
            __builder.OpenElement(98, "span");
            __builder.AddAttribute(99, "b-ci9h269rpt");
            // receivableAmount is a dialog field rendered independently of
            // orderObject.ReceivableAmount on the left. The two figures are kept in step only by
            // whatever code sets them.
            __builder.AddContent(100, receivableAmount);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(101, "\r\n                    ");
            __builder.OpenElement(102, "div");
            __builder.AddAttribute(103, "class", "text-row");
            __builder.AddAttribute(104, "b-ci9h269rpt");
            __builder.AddMarkupContent(105, "<span b-ci9h269rpt>未收：</span>\r\n                        ");
            __builder.OpenElement(106, "span");
            // The inline red colour is applied only to the unreceived figure, and later to the
            // change figure, not through the stylesheet.
            __builder.AddAttribute(107, "style", "color: red;");
            __builder.AddAttribute(108, "b-ci9h269rpt");
            __builder.AddContent(109, unReceivedAmount);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(110, "\r\n                ");
            __builder.OpenElement(111, "div");
            __builder.AddAttribute(112, "class", "mid-main-card");
            __builder.AddAttribute(113, "b-ci9h269rpt");
            __builder.OpenElement(114, "div");
            __builder.AddAttribute(115, "class", "details-wrap");
            __builder.AddAttribute(116, "b-ci9h269rpt");
            __builder.OpenElement(117, "div");
            __builder.AddAttribute(118, "class", "received-details");
            __builder.AddAttribute(119, "b-ci9h269rpt");
            __builder.OpenElement(120, "div");
            __builder.AddAttribute(121, "class", "received-header");
            __builder.AddAttribute(122, "b-ci9h269rpt");
            __builder.AddMarkupContent(123, "<div class=\"title\" b-ci9h269rpt>已收</div>\r\n                                ");
            __builder.OpenElement(124, "div");
            __builder.AddAttribute(125, "class", "amount");
            __builder.AddAttribute(126, "b-ci9h269rpt");
            // receivedAmount is its own field, written as is. It is not summed here from the
            // payment rows listed below it.
            __builder.AddContent(127, receivedAmount);
            __builder.CloseElement();
            // The clear-all button appears only when IEnumerableExtend.IsNullOrEmpty reports false
            // for orderObject?.Pays. A null orderObject yields a null argument, so this check
            // decides the null-order case too.
            if (!IEnumerableExtend.IsNullOrEmpty<DALLALIN.RENRIRA.Android.Model.DataModels.OrderPay>((System.Collections.Generic.IEnumerable<DALLALIN.RENRIRA.Android.Model.DataModels.OrderPay>) orderObject?.Pays))
            {
                __builder.OpenElement(128, "div");
                __builder.AddAttribute(129, "class", "delete-btn");
                // orderObject.Pays is read when the click happens, not at render time. The whole
                // list instance itself is passed to OnPayItemDeleted, so one call covers every
                // recorded payment.
                __builder.AddAttribute(130, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<Microsoft.AspNetCore.Components.Web.MouseEventArgs, System.Threading.Tasks.Task>) (async (e) => await OnPayItemDeleted(orderObject.Pays))));
                __builder.AddAttribute(131, "b-ci9h269rpt");
                __builder.AddMarkupContent(132, "<i class=\"fa-solid fa-times-circle\" b-ci9h269rpt></i>");
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(133, "\r\n                        ");
            __builder.OpenElement(134, "div");
            __builder.AddAttribute(135, "class", "received-list");
            __builder.AddAttribute(136, "b-ci9h269rpt");
            // With no order or a null Pays list, the received-list div is emitted empty. No rows
            // and no per-row delete buttons appear.
            if (orderObject?.Pays != null)
            {
                foreach (OrderPay pay in orderObject.Pays)
                {
                    // Every row reuses the same sequence numbers. The renderer matches rows by
                    // position on each pass because no key is set.
                    __builder.OpenElement(137, "div");
                    __builder.AddAttribute(138, "class", "received-item");
                    __builder.AddAttribute(139, "b-ci9h269rpt");
                    __builder.OpenElement(140, "div");
                    __builder.AddAttribute(141, "class", "name");
                    __builder.AddAttribute(142, "b-ci9h269rpt");
                    __builder.AddContent(143, pay.Name);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(144, "\r\n                                        ");
                    __builder.OpenElement(145, "div");
                    __builder.AddAttribute(146, "class", "amount");
                    __builder.AddAttribute(147, "b-ci9h269rpt");
                    // pay.Amount is written unformatted, so its text follows the value's default
                    // ToString output.
                    __builder.AddContent(148, pay.Amount);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(149, "\r\n                                        ");
                    __builder.OpenElement(150, "div");
                    __builder.AddAttribute(151, "class", "delete-btn");
                    // A one-element list is built around this row's pay, so single-row and
                    // clear-all deletes share OnPayItemDeleted's list parameter. The foreach
                    // variable is fresh per iteration, so each button refers to its own payment.
                    __builder.AddAttribute(152, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<Microsoft.AspNetCore.Components.Web.MouseEventArgs, System.Threading.Tasks.Task>) (async (e) => await OnPayItemDeleted(new List<OrderPay>()
                    {
              pay
                    }))));
                    __builder.AddAttribute(153, "b-ci9h269rpt");
                    __builder.AddMarkupContent(154, "<i class=\"fa-solid fa-times-circle\" b-ci9h269rpt></i>");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(155, "\r\n                    ");
            __builder.OpenElement(156, "div");
            __builder.AddAttribute(157, "class", "give-details");
            __builder.AddAttribute(158, "b-ci9h269rpt");
            // The 找零 label is static markup, and only the amount span after it changes between
            // renders.
            __builder.AddMarkupContent(159, "<span b-ci9h269rpt>找零</span>\r\n                        ");
            __builder.OpenElement(160, "span");
            __builder.AddAttribute(161, "style", "color: red;");
            __builder.AddAttribute(162, "b-ci9h269rpt");
            // changeAmount is shown in red like the unreceived figure. It is taken from the field
            // and not computed from the payments here.
            __builder.AddContent(163, changeAmount);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(164, "\r\n                ");
            __builder.OpenElement(165, "div");
            __builder.AddAttribute(166, "class", "pay-wrap");
            __builder.AddAttribute(167, "b-ci9h269rpt");
            __builder.OpenElement(168, "div");
            __builder.AddAttribute(169, "class", "pay-method-list");
            __builder.AddAttribute(170, "b-ci9h269rpt");
            // Each entry of payModeList becomes one tile, in list order. The switch only picks the
            // icon and label text. Every tile, including the default one, calls PayItemChange with
            // that entry's own payMode.No.
            foreach (PayMode payMode in payModeList)
            {
                // An exact ordinal string match: a code such as "2" or " 02" does not hit "02" and
                // falls to the default tile. Example: codes "01" then "12" give the rmb.png tile
                // labelled from PayTypeEnum.现金, then a self.png tile showing that mode's Name.
                switch (payMode.No)
                {
                    case "02":
                        __builder.OpenElement(171, "div");
                        __builder.AddAttribute(172, "class", "pay-method-item");
                        // payMode is the per-iteration foreach variable, so the captured lambda
                        // sends the code of the tile that was clicked, not the last mode in the
                        // list.
                        __builder.AddAttribute(173, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(174, "b-ci9h269rpt");
                        __builder.AddMarkupContent(175, "<img src=\"images/cashier/payType/card.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(176, "span");
                        __builder.AddAttribute(177, "b-ci9h269rpt");
                        // The tile text comes from ShowShortcut on the enum value, not from
                        // payMode.Name. A renamed payment mode with a recognised code keeps the
                        // label derived from PayTypeEnum.
                        __builder.AddContent(178, ShowShortcut(PayTypeEnum.储值卡));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        // continue ends this case and moves to the next pay mode. Nothing follows
                        // the switch inside the loop body, so it acts the same as break here.
                        continue;
                    // Codes "05" and "04" share one tile. Both show the image and shortcut label
                    // of PayTypeEnum.扫码支付, but each still passes its own code.
                    case "05":
                    case "04":
                        __builder.OpenElement(179, "div");
                        __builder.AddAttribute(180, "class", "pay-method-item");
                        __builder.AddAttribute(181, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(182, "b-ci9h269rpt");
                        __builder.AddMarkupContent(183, "<img src=\"images/cashier/payType/wxzfb.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(184, "span");
                        __builder.AddAttribute(185, "b-ci9h269rpt");
                        __builder.AddContent(186, ShowShortcut(PayTypeEnum.扫码支付));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        continue;
                    case "09":
                        __builder.OpenElement(187, "div");
                        __builder.AddAttribute(188, "class", "pay-method-item");
                        __builder.AddAttribute(189, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(190, "b-ci9h269rpt");
                        __builder.AddMarkupContent(191, "<img src=\"images/cashier/payType/yunshanfu.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(192, "span");
                        __builder.AddAttribute(193, "b-ci9h269rpt");
                        __builder.AddContent(194, ShowShortcut(PayTypeEnum.银联云闪付));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        continue;
                    // Code "01" uses rmb.png with the shortcut text for PayTypeEnum.现金.
                    case "01":
                        __builder.OpenElement(195, "div");
                        __builder.AddAttribute(196, "class", "pay-method-item");
                        __builder.AddAttribute(197, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(198, "b-ci9h269rpt");
                        __builder.AddMarkupContent(199, "<img src=\"images/cashier/payType/rmb.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(200, "span");
                        __builder.AddAttribute(201, "b-ci9h269rpt");
                        __builder.AddContent(202, ShowShortcut(PayTypeEnum.现金));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        continue;
                    // Code "06" uses moling.png with the shortcut text for PayTypeEnum.抹零.
                    case "06":
                        __builder.OpenElement(203, "div");
                        __builder.AddAttribute(204, "class", "pay-method-item");
                        __builder.AddAttribute(205, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(206, "b-ci9h269rpt");
                        __builder.AddMarkupContent(207, "<img src=\"images/cashier/payType/moling.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(208, "span");
                        __builder.AddAttribute(209, "b-ci9h269rpt");
                        __builder.AddContent(210, ShowShortcut(PayTypeEnum.抹零));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        continue;
                    case "03":
                        __builder.OpenElement(211, "div");
                        __builder.AddAttribute(212, "class", "pay-method-item");
                        __builder.AddAttribute(213, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(214, "b-ci9h269rpt");
                        __builder.AddMarkupContent(215, "<img src=\"images/cashier/payType/unionPay.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(216, "span");
                        __builder.AddAttribute(217, "b-ci9h269rpt");
                        __builder.AddContent(218, ShowShortcut(PayTypeEnum.银行卡));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        continue;
                    case "07":
                        __builder.OpenElement(219, "div");
                        __builder.AddAttribute(220, "class", "pay-method-item");
                        __builder.AddAttribute(221, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(222, "b-ci9h269rpt");
                        __builder.AddMarkupContent(223, "<img src=\"images/cashier/payType/discount.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(224, "span");
                        __builder.AddAttribute(225, "b-ci9h269rpt");
                        __builder.AddContent(226, ShowShortcut(PayTypeEnum.代金券));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        continue;
                    // Code "08" uses point.png with the shortcut text for PayTypeEnum.积分付款.
                    case "08":
                        __builder.OpenElement(227, "div");
                        __builder.AddAttribute(228, "class", "pay-method-item");
                        __builder.AddAttribute(229, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(230, "b-ci9h269rpt");
                        __builder.AddMarkupContent(231, "<img src=\"images/cashier/payType/point.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(232, "span");
                        __builder.AddAttribute(233, "b-ci9h269rpt");
                        __builder.AddContent(234, ShowShortcut(PayTypeEnum.积分付款));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        continue;
                    case "10":
                        __builder.OpenElement(235, "div");
                        __builder.AddAttribute(236, "class", "pay-method-item");
                        __builder.AddAttribute(237, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(238, "b-ci9h269rpt");
                        __builder.AddMarkupContent(239, "<img src=\"images/cashier/payType/giftCard.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(240, "span");
                        __builder.AddAttribute(241, "b-ci9h269rpt");
                        __builder.AddContent(242, ShowShortcut(PayTypeEnum.礼品卡));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        continue;
                    // Code "11" uses smallChamgeAmount.png with the shortcut text for
                    // PayTypeEnum.会员零钱. It is the last recognised code before the default tile.
                    case "11":
                        __builder.OpenElement(243, "div");
                        __builder.AddAttribute(244, "class", "pay-method-item");
                        __builder.AddAttribute(245, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(246, "b-ci9h269rpt");
                        __builder.AddMarkupContent(247, "<img src=\"images/cashier/payType/smallChamgeAmount.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(248, "span");
                        __builder.AddAttribute(249, "b-ci9h269rpt");
                        __builder.AddContent(250, ShowShortcut(PayTypeEnum.会员零钱));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        continue;
                    // Any code not listed above, including null, lands here. It shows the generic
                    // self.png icon and the mode's own Name with no shortcut text, but it still
                    // calls PayItemChange with its code.
                    default:
                        __builder.OpenElement(251, "div");
                        __builder.AddAttribute(252, "class", "pay-method-item");
                        __builder.AddAttribute(253, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => PayItemChange(payMode.No))));
                        __builder.AddAttribute(254, "b-ci9h269rpt");
                        __builder.AddMarkupContent(255, "<img src=\"images/cashier/payType/self.png\" b-ci9h269rpt>\r\n                                            ");
                        __builder.OpenElement(256, "span");
                        __builder.AddAttribute(257, "b-ci9h269rpt");
                        __builder.AddContent(258, payMode.Name);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        continue;
                }
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(259, "\r\n                    ");
            // The amount area pairs the bound input box with the touch keypad beneath it. Both
            // edit the same amountText value.
            __builder.OpenElement(260, "div");
            __builder.AddAttribute(261, "class", "pay-amount");
            __builder.AddAttribute(262, "b-ci9h269rpt");
            __builder.OpenElement(263, "div");
            __builder.AddAttribute(264, "class", "input-box");
            __builder.AddAttribute(265, "b-ci9h269rpt");
            // Readonly stops direct typing. The box still auto-focuses and selects all text on
            // focus, and its binding writes any value it raises back into amountText.
            __builder.OpenComponent<BootstrapBlazor.Components.BootstrapInput<string>>(266);
            __builder.AddAttribute(267, "class", "mid-amount-right");
            __builder.AddAttribute(268, "IsSelectAllTextOnFocus", (object) true);
            __builder.AddAttribute(269, "IsAutoFocus", (object) true);
            __builder.AddAttribute(270, "Readonly", (object) true);
            __builder.AddAttribute(271, "Value", (object) amountText);
            // The inferred callback assigns the new string straight into amountText. No validation
            // or conversion happens on this path.
            __builder.AddAttribute(272, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback((object) this, __value => amountText = __value, amountText)));
            // ValueExpression names amountText as the bound field, which BootstrapBlazor's input
            // uses to identify the field it edits.
            __builder.AddAttribute(273, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>) (() => amountText));
            // inputAmount is set only after this render is applied. It is null before the first
            // render completes, so code that focuses or reads the input must run after that.
            __builder.AddComponentReferenceCapture(274, (__value) => inputAmount = (BootstrapInput<string>) __value);
            __builder.CloseComponent();
            __builder.AddMarkupContent(275, "\r\n                            ");
            // KeyInputComp receives the same amountText with CheckRangeText enabled. Unlike the
            // input above, its changes go to OnAmountValueChanged instead of being assigned to
            // amountText directly.
            __builder.OpenComponent<DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components.KeyInputComp>(276);
            __builder.AddAttribute(277, "CheckRangeText", (object) true);
            __builder.AddAttribute(278, "Value", (object) amountText);
            __builder.AddAttribute(279, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object) this, new System.Func<string, System.Threading.Tasks.Task>(OnAmountValueChanged)));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(280, "\r\n                        ");
            // Keys are emitted in reading order: 7 8 9 backspace, 4 5 6 清空, 1 2 3 完成, then 0 00
            // and the decimal point. 完成 carries row-span-2, so under the keyborard grid it spans
            // two rows beside the last two rows of keys.
            __builder.OpenElement(281, "div");
            __builder.AddAttribute(282, "class", "keyborard");
            __builder.AddAttribute(283, "b-ci9h269rpt");
            __builder.OpenElement(284, "div");
            // Every key calls OnKbTouchClick with a token string. OnKbTouchClick must recognise
            // each literal used here: the single digits, "00", ".", "back", "clear" and "accept".
            __builder.AddAttribute(285, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("7")));
            __builder.AddAttribute(286, "b-ci9h269rpt");
            __builder.AddContent(287, "7");
            __builder.CloseElement();
            __builder.AddMarkupContent(288, "\r\n                            ");
            __builder.OpenElement(289, "div");
            __builder.AddAttribute(290, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("8")));
            __builder.AddAttribute(291, "b-ci9h269rpt");
            __builder.AddContent(292, "8");
            __builder.CloseElement();
            __builder.AddMarkupContent(293, "\r\n                            ");
            __builder.OpenElement(294, "div");
            __builder.AddAttribute(295, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("9")));
            __builder.AddAttribute(296, "b-ci9h269rpt");
            __builder.AddContent(297, "9");
            __builder.CloseElement();
            __builder.AddMarkupContent(298, "\r\n                            ");
            __builder.OpenElement(299, "div");
            // The backspace key is built with EventCallback.Factory, while the other keys pass a
            // plain Func<Task>. Both forms are accepted for onclick and both end in
            // OnKbTouchClick, here with the token "back".
            __builder.AddAttribute(300, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (async () => await OnKbTouchClick("back"))));
            __builder.AddAttribute(301, "b-ci9h269rpt");
            // Static icon markup for the backspace key. Only its click token carries meaning.
            __builder.AddMarkupContent(302, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"16\" height=\"16\" fill=\"currentColor\" class=\"bi bi-backspace-fill\" viewBox=\"0 0 16 16\" b-ci9h269rpt><path d=\"M15.683 3a2 2 0 0 0-2-2h-7.08a2 2 0 0 0-1.519.698L.241 7.35a1 1 0 0 0 0 1.302l4.843 5.65A2 2 0 0 0 6.603 15h7.08a2 2 0 0 0 2-2V3zM5.829 5.854a.5.5 0 1 1 .707-.708l2.147 2.147 2.146-2.147a.5.5 0 1 1 .707.708L9.39 8l2.146 2.146a.5.5 0 0 1-.707.708L8.683 8.707l-2.147 2.147a.5.5 0 0 1-.707-.708L7.976 8 5.829 5.854z\" b-ci9h269rpt></path></svg>");
            __builder.CloseElement();
            __builder.AddMarkupContent(303, "\r\n                            ");
            __builder.OpenElement(304, "div");
            __builder.AddAttribute(305, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("4")));
            __builder.AddAttribute(306, "b-ci9h269rpt");
            __builder.AddContent(307, "4");
            __builder.CloseElement();
            __builder.AddMarkupContent(308, "\r\n                            ");
            __builder.OpenElement(309, "div");
            __builder.AddAttribute(310, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("5")));
            __builder.AddAttribute(311, "b-ci9h269rpt");
            __builder.AddContent(312, "5");
            __builder.CloseElement();
            __builder.AddMarkupContent(313, "\r\n                            ");
            __builder.OpenElement(314, "div");
            __builder.AddAttribute(315, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("6")));
            __builder.AddAttribute(316, "b-ci9h269rpt");
            __builder.AddContent(317, "6");
            __builder.CloseElement();
            __builder.AddMarkupContent(318, "\r\n                            ");
            __builder.OpenElement(319, "div");
            // The 清空 key sends "clear". It is a named token like "back" and "accept", not a digit.
            __builder.AddAttribute(320, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("clear")));
            __builder.AddAttribute(321, "b-ci9h269rpt");
            __builder.AddMarkupContent(322, "清空");
            __builder.CloseElement();
            __builder.AddMarkupContent(323, "\r\n                            ");
            __builder.OpenElement(324, "div");
            __builder.AddAttribute(325, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("1")));
            __builder.AddAttribute(326, "b-ci9h269rpt");
            __builder.AddContent(327, "1");
            __builder.CloseElement();
            __builder.AddMarkupContent(328, "\r\n                            ");
            __builder.OpenElement(329, "div");
            __builder.AddAttribute(330, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("2")));
            __builder.AddAttribute(331, "b-ci9h269rpt");
            __builder.AddContent(332, "2");
            __builder.CloseElement();
            __builder.AddMarkupContent(333, "\r\n                            ");
            __builder.OpenElement(334, "div");
            __builder.AddAttribute(335, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("3")));
            __builder.AddAttribute(336, "b-ci9h269rpt");
            __builder.AddContent(337, "3");
            __builder.CloseElement();
            __builder.AddMarkupContent(338, "\r\n                            ");
            __builder.OpenElement(339, "div");
            __builder.AddAttribute(340, "class", "row-span-2 primary");
            // The 完成 key sends "accept". Under its static caption it shows the compText field,
            // re-rendered with the rest of the dialog.
            __builder.AddAttribute(341, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("accept")));
            __builder.AddAttribute(342, "b-ci9h269rpt");
            __builder.AddMarkupContent(343, "<div b-ci9h269rpt>完成</div>\r\n                                ");
            __builder.OpenElement(344, "div");
            __builder.AddAttribute(345, "b-ci9h269rpt");
            __builder.AddContent(346, compText);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(347, "\r\n                            ");
            __builder.OpenElement(348, "div");
            __builder.AddAttribute(349, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("0")));
            __builder.AddAttribute(350, "b-ci9h269rpt");
            __builder.AddContent(351, "0");
            __builder.CloseElement();
            __builder.AddMarkupContent(352, "\r\n                            ");
            __builder.OpenElement(353, "div");
            // "00" is sent as one token, so a single press must append two zeros. For example,
            // "12" becomes "1200" if OnKbTouchClick appends the token as it is.
            __builder.AddAttribute(354, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick("00")));
            __builder.AddAttribute(355, "b-ci9h269rpt");
            __builder.AddContent(356, "00");
            __builder.CloseElement();
            __builder.AddMarkupContent(357, "\r\n                            ");
            __builder.OpenElement(358, "div");
            // The decimal point is sent as its own token. Whether a second point is refused is
            // left to OnKbTouchClick.
            __builder.AddAttribute(359, "onclick", (System.MulticastDelegate) new System.Func<System.Threading.Tasks.Task>(async () => await OnKbTouchClick(".")));
            __builder.AddAttribute(360, "b-ci9h269rpt");
            __builder.AddContent(361, ".");
            __builder.CloseElement();
            // Closes the keypad grid, then pay-amount, pay-wrap and mid-main-card, in that order.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(362, "\r\n            ");
            // Footer buttons of the middle column, each with its static caption followed by a
            // *Text suffix field.
            __builder.OpenElement(363, "div");
            __builder.AddAttribute(364, "class", "mid-footer-card");
            __builder.AddAttribute(365, "b-ci9h269rpt");
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(366);
            // BackClick is awaited inside the lambda, so the button's callback task completes only
            // after BackClick does.
            __builder.AddAttribute(367, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (async () => await BackClick())));
            __builder.AddAttribute(368, "ChildContent", (RenderFragment) ((__builder2) =>
            {
                __builder2.AddMarkupContent(369, "返回");
                __builder2.AddContent(370, backText);
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(371, "\r\n                    ");
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(372);
            // Both the cash-box and remark buttons use the Warning colour. The back button keeps
            // the default colour.
            __builder.AddAttribute(373, "Color", (object) BootstrapBlazor.Components.Color.Warning);
            __builder.AddAttribute(374, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (async () => await OpenCashboxClick())));
            __builder.AddAttribute(375, "ChildContent", (RenderFragment) ((__builder2) =>
            {
                __builder2.AddMarkupContent(376, "开钱箱");
                __builder2.AddContent(377, cashBoxText);
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(378, "\r\n                    ");
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(379);
            __builder.AddAttribute(380, "Color", (object) BootstrapBlazor.Components.Color.Warning);
            // OrderRemark is bound as a method group taking no arguments. The MouseEventArgs is
            // dropped by the factory overload for Func<Task>.
            __builder.AddAttribute(381, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, new System.Func<System.Threading.Tasks.Task>(OrderRemark)));
            __builder.AddAttribute(382, "ChildContent", (RenderFragment) ((__builder2) =>
            {
                __builder2.AddMarkupContent(383, "备注");
                __builder2.AddContent(384, remarkText);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(385, "\r\n            ");
            // Right column: a member card with details and a recharge button, recharge activities,
            // the coupons usable on this order, and the print option.
            __builder.OpenElement(386, "div");
            __builder.AddAttribute(387, "class", "dialog-main-right");
            __builder.AddAttribute(388, "b-ci9h269rpt");
            __builder.OpenElement(389, "div");
            __builder.AddAttribute(390, "class", "member-card");
            __builder.AddAttribute(391, "b-ci9h269rpt");
            __builder.AddMarkupContent(392, "<div class=\"member-card-title\" b-ci9h269rpt>会员信息</div>\r\n                    ");
            __builder.OpenElement(393, "div");
            __builder.AddAttribute(394, "class", "member-card-main");
            __builder.AddAttribute(395, "b-ci9h269rpt");
            __builder.OpenElement(396, "div");
            __builder.AddAttribute(397, "class", "member-info");
            __builder.AddAttribute(398, "b-ci9h269rpt");
            __builder.OpenElement(399, "div");
            __builder.AddAttribute(400, "class", "info-row");
            __builder.AddAttribute(401, "b-ci9h269rpt");
            __builder.OpenElement(402, "span");
            __builder.AddAttribute(403, "b-ci9h269rpt");
            __builder.AddMarkupContent(404, "卡号：");
            // GetMemberCardNoShow receives the card's face number, card number, the member's
            // mobile and a null fourth argument, each null when defaultCard or member is missing.
            // Its result is passed through MemberFormat.
            __builder.AddContent(405, MemberFormat(MemberBusiness.Instance.GetMemberCardNoShow(defaultCard?.CardFaceNo, defaultCard?.CardNo, member?.Mobile, (string) null)));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(406, "\r\n                            ");
            __builder.OpenElement(407, "div");
            __builder.AddAttribute(408, "class", "info-row");
            __builder.AddAttribute(409, "b-ci9h269rpt");
            __builder.OpenElement(410, "span");
            __builder.AddAttribute(411, "b-ci9h269rpt");
            __builder.AddMarkupContent(412, "姓名：");
            // Name and level each go through MemberFormat, which receives null when member is
            // null, so member-less display depends on that method.
            __builder.AddContent(413, MemberFormat(member?.Name));
            __builder.CloseElement();
            __builder.AddMarkupContent(414, "\r\n                                ");
            __builder.OpenElement(415, "span");
            __builder.AddAttribute(416, "b-ci9h269rpt");
            __builder.AddMarkupContent(417, "等级：");
            __builder.AddContent(418, MemberFormat(member?.MemberLevelName));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(419, "\r\n                            ");
            __builder.OpenElement(420, "div");
            __builder.AddAttribute(421, "class", "info-row");
            __builder.AddAttribute(422, "b-ci9h269rpt");
            __builder.OpenElement(423, "span");
            __builder.AddAttribute(424, "b-ci9h269rpt");
            __builder.AddMarkupContent(425, "积分：");
            // TotalPoint is handed to MemberFormat as is. The stored-value balance next to it is
            // turned into a string with TryConvertUtil.ToString first.
            __builder.AddContent(426, MemberFormat(member?.TotalPoint));
            __builder.CloseElement();
            __builder.AddMarkupContent(427, "\r\n                                ");
            __builder.OpenElement(428, "span");
            __builder.AddAttribute(429, "b-ci9h269rpt");
            __builder.AddMarkupContent(430, "储值：");
            // defaultCard?.TotalAmount is null without a default card. That null goes through
            // TryConvertUtil.ToString before MemberFormat.
            __builder.AddContent(431, MemberFormat(TryConvertUtil.ToString(defaultCard?.TotalAmount)));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(432, "\r\n                            ");
            __builder.OpenElement(433, "div");
            __builder.AddAttribute(434, "class", "info-row");
            __builder.AddAttribute(435, "b-ci9h269rpt");
            __builder.OpenElement(436, "span");
            __builder.AddAttribute(437, "b-ci9h269rpt");
            __builder.AddMarkupContent(438, "零钱：");
            // SmallChangeAmount is formatted by MemberFormat like the other member fields. It is
            // the last info row before the recharge button.
            __builder.AddContent(439, MemberFormat(member?.SmallChangeAmount));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(440, "\r\n                            ");
            // The recharge button is emitted whether or not a member is loaded. Any member check
            // is left to OpenRechargeForm.
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(441);
            __builder.AddAttribute(442, "class", "charge-btn");
            __builder.AddAttribute(443, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, new System.Func<System.Threading.Tasks.Task>(OpenRechargeForm)));
            __builder.AddAttribute(444, "ChildContent", (RenderFragment) ((__builder2) =>
            {
                __builder2.AddMarkupContent(445, "充值");
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(446, "\r\n                        ");
            __builder.OpenElement(447, "div");
            __builder.AddAttribute(448, "class", "member-item");
            __builder.AddAttribute(449, "b-ci9h269rpt");
            __builder.AddMarkupContent(450, "<div class=\"member-item-title\" b-ci9h269rpt>充值活动</div>\r\n                            ");
            __builder.OpenElement(451, "div");
            __builder.AddAttribute(452, "class", "menber-item-content");
            __builder.AddAttribute(453, "b-ci9h269rpt");
            __builder.OpenElement(454, "div");
            __builder.AddAttribute(455, "class", "more-btn");
            __builder.AddAttribute(456, "b-ci9h269rpt");
            // The more-coupons button opens OnMoreCouponTouchClick. It is the only control in this
            // markup tied to coupons beyond the two listed below.
            __builder.OpenComponent<BootstrapBlazor.Components.Button>(457);
            __builder.AddAttribute(458, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, new System.Func<System.Threading.Tasks.Task>(OnMoreCouponTouchClick)));
            // The button is disabled according to IEnumerableExtend.IsNullOrEmpty(elecCoupons).
            // The check reads the full list, not the two shown.
            __builder.AddAttribute(459, "IsDisabled", (object) IEnumerableExtend.IsNullOrEmpty<DALLALIN.RENRIRA.Android.Model.ElecCoupon>((System.Collections.Generic.IEnumerable<DALLALIN.RENRIRA.Android.Model.ElecCoupon>) elecCoupons));
            __builder.AddAttribute(460, "ChildContent", (RenderFragment) ((__builder2) =>
            {
                __builder2.AddMarkupContent(461, "更多券");
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(462, "\r\n                        ");
            __builder.OpenElement(463, "div");
            __builder.AddAttribute(464, "class", "member-item");
            __builder.AddAttribute(465, "b-ci9h269rpt");
            __builder.AddMarkupContent(466, "<div class=\"member-item-title\" b-ci9h269rpt>本单可用优惠券</div>\r\n                            ");
            __builder.OpenElement(467, "div");
            __builder.AddAttribute(468, "class", "menber-item-content");
            __builder.AddAttribute(469, "b-ci9h269rpt");
            __builder.OpenElement(470, "div");
            __builder.AddAttribute(471, "class", "coupon-list");
            __builder.AddAttribute(472, "b-ci9h269rpt");
            // The field is copied to a local once, so the null test and Take(2) work on the same
            // list even if the field is reassigned during this render.
            List<DALLALIN.RENRIRA.Android.Model.ElecCoupon> elecCouponList = elecCoupons;
            IEnumerable<DALLALIN.RENRIRA.Android.Model.ElecCoupon> shownElecCoupons;
            if (elecCouponList == null)
            {
                shownElecCoupons = Enumerable.Empty<DALLALIN.RENRIRA.Android.Model.ElecCoupon>();
            }
            else
            {
                // Only the first two coupons are shown. For example, five coupons give two rows,
                // the first and second in list order, and a null list gives an empty sequence, so
                // the loop emits nothing.
                shownElecCoupons = elecCouponList.Take<DALLALIN.RENRIRA.Android.Model.ElecCoupon>(2);
            }
            foreach (DALLALIN.RENRIRA.Android.Model.ElecCoupon elecCoupon in shownElecCoupons)
            {
                // These strings are recomputed per coupon on every render and are not stored back
                // onto the coupon.
                string valueStr = string.Empty;
                string descStr = string.Empty;
                string stateClass = "";
                // Enable takes priority: a disabled coupon gets coupon-disable even when Selected
                // is true. Enabled coupons get coupon-select or coupon-default from Selected.
                if (elecCoupon.Enable)
                {
                    if (elecCoupon.Selected)
                        stateClass = "coupon-select";
                    else
                        stateClass = "coupon-default";
                }
                else
                    stateClass = "coupon-disable";
                // DiscountType is compared as an int against DiscountTypeEnum.AMOUNT. Every other
                // value, whatever it is, falls to the rate branch.
                if (elecCoupon.DiscountType == (int)DiscountTypeEnum.AMOUNT)
                {
                    decimal num = DecimalUtils.ToRound(elecCoupon.DiscountValue);
                    // Amount coupons show the ￥ sign before the rounded value. For example, a
                    // DiscountValue of 20 shows as ￥ followed by DecimalUtils.ToRound(20).
                    valueStr = "￥" + num.ToString();
                }
                else
                    valueStr = DecimalUtils.ToRound(elecCoupon.DiscountValue / new Decimal(10)).ToString() + "折";
                // The description joins CouponNo and FitRangeDes with "->". A null part is treated
                // as an empty string by string concatenation, leaving the arrow in place.
                descStr = elecCoupon.CouponNo + "->" + elecCoupon.FitRangeDes;
                __builder.OpenElement(473, "div");
                __builder.AddAttribute(474, "class", "coupon-item");
                // Every shown coupon gets the click handler whatever its state class, disabled
                // ones included. Any refusal for a disabled coupon has to come from
                // OnElecCouponClick.
                __builder.AddAttribute(475, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (System.Func<System.Threading.Tasks.Task>) (() => OnElecCouponClick(elecCoupon))));
                __builder.AddAttribute(476, "b-ci9h269rpt");
                __builder.OpenElement(477, "div");
                // The state class is appended to both the amount and the description divs, so the
                // stylesheet can colour the two halves of the coupon together.
                __builder.AddAttribute(478, "class", "coupon-amount " + stateClass);
                __builder.AddAttribute(479, "b-ci9h269rpt");
                __builder.AddContent(480, valueStr);
                __builder.CloseElement();
                __builder.AddMarkupContent(481, "\r\n                                        ");
                __builder.OpenElement(482, "div");
                __builder.AddAttribute(483, "class", "coupon-desc " + stateClass);
                __builder.AddAttribute(484, "b-ci9h269rpt");
                __builder.AddContent(485, descStr);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // Closes coupon-list, then the content div and the coupon member-item, before the 更多优惠
            // section opens.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(486, "\r\n                    ");
            __builder.OpenElement(487, "div");
            __builder.AddAttribute(488, "class", "member-item");
            __builder.AddAttribute(489, "b-ci9h269rpt");
            __builder.AddMarkupContent(490, "<div class=\"member-item-title\" b-ci9h269rpt>更多优惠</div>\r\n                        ");
            __builder.OpenElement(491, "div");
            __builder.AddAttribute(492, "class", "menber-item-content");
            __builder.AddAttribute(493, "b-ci9h269rpt");
            // The checkbox caption is built once per render from the static 打印小票 text plus
            // printText.
            string str2 = "打印小票" + printText;
            // ShowAfterLabel places the caption after the box. The inline style adds only the top
            // margin.
            __builder.OpenComponent<BootstrapBlazor.Components.Checkbox<bool>>(494);
            __builder.AddAttribute(495, "style", (object) "margin-top: 1.25rem");
            __builder.AddAttribute(496, "ShowAfterLabel", (object) true);
            __builder.AddAttribute(497, "DisplayText", (object) str2);
            __builder.AddAttribute(498, "Value", (object) enableTicketPrint);
            // Toggling the checkbox writes the new bool straight into enableTicketPrint. No
            // handler method runs on this change.
            __builder.AddAttribute(499, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback((object) this, __value => enableTicketPrint = __value, enableTicketPrint)));
            __builder.AddAttribute(500, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<bool>>) (() => enableTicketPrint));
            __builder.CloseComponent();
            // Closing chain: the content div, the 更多优惠 member-item, member-card-main, member-card,
            // dialog-main-right, dialog-main and finally dialog-content, matching the opens in
            // reverse.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
