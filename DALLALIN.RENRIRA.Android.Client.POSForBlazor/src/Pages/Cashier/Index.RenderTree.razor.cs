/*
 * Builds the cashier home page's markup in code through BuildRenderTree, and declares the display
 * strings and state the page reads while rendering. The layout is an optional weighing strip, then
 * a left column, a middle shortcut menu and a right column. The left column holds order-status
 * banners, the search input, cashier and member details, the cart, totals and the hold/retrieve
 * buttons. The right column holds categories, products, and either a return-mode exit button or AI
 * recognition results. Clicks are routed back into this partial class through EventCallbacks to
 * handlers such as SetCutItem, Gd, Qd, CategoryClick and DoProductClick. The weighing control and
 * the soft keyboard are captured as component references during one render and are read on later
 * renders.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 收银首页
    /// </summary>
    public partial class Index : BasePage, IDisposable
    {
        /// <summary>
        /// Shared business singleton taken from OrderBusiness.Instance. In this render code it is
        /// used only for the plus-member date check that decides whether the member icon appears.
        /// </summary>
        OrderBusiness orderBusiness = OrderBusiness.Instance;
        string _lastInputValue = string.Empty;//上次输入值

        /// <summary>
        /// 显示值
        /// </summary>
        string SearchText = string.Empty;

        /// <summary>
        /// 退挂显示
        /// </summary>
        string malingAmount = string.Empty;

        /// <summary>
        /// 卡号
        /// </summary>
        string cardNoShow = string.Empty;

        /// <summary>
        /// 储值
        /// </summary>
        string memberCardTotalAmountShow = string.Empty;

        /// <summary>
        /// 消费后积分
        /// </summary>
        string cardAftPointShow = string.Empty;

        /// <summary>
        /// 收银员
        /// </summary>
        string cashierNameShow = string.Empty;

        /// <summary>
        /// 导购
        /// </summary>
        string saleShow = "";

        /// <summary>
        /// 总数量
        /// </summary>
        string totalQuantity = "0";

        /// <summary>
        /// 合计
        /// </summary>
        string receivableAmount = "0.00";

        /// <summary>
        /// 数量
        /// </summary>
        string numberCount = "0.00";
        #region 一级分类
        /// <summary>
        /// 一级分类ids
        /// </summary>
        List<string> selectedCategoryIds = JsonConvert.DeserializeObject<List<string>>(BusinessDataCache.Cache.GlobalConfigStringValue("CategorySettingShowIds")) ?? new List<string>();
        #endregion
        #region 挂单
        /// <summary>
        /// 挂单
        /// </summary>
        string gdKeycode = string.Empty;
        /// <summary>
        /// 取单
        /// </summary>
        string qdKeycode = string.Empty;
        #endregion
        #region 首次加载标识
        bool isFirstLoad = true;//首次加载标识
        #endregion

        /// <summary>
        /// 样式隔离标识
        /// </summary>
        const string CssScope = "b-fn8u680q3w";

        /// <summary>
        /// 页面布局
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Root element of the page. The bare CssScope attribute is added to every element the
            // builder opens, so the page's scoped CSS rules match them. Sequence numbers are fixed
            // literals, one per source position, so Blazor's diff can pair old and new frames. A
            // number must not be reused or computed, even inside branches that are skipped.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, CssScope);

            // 称重区域
            if (WeightUtils.Instance.StartingFlag)
            {
                // The weighing strip exists only while WeightUtils.Instance.StartingFlag is true.
                // The reference capture assigns weightComp only after this branch has rendered, so
                // code reading weightComp cannot rely on it when the flag was off at the last
                // render.
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "main-top");
                builder.AddAttribute(5, CssScope);
                builder.OpenComponent<Components.WeightControl>(6);
                builder.AddComponentReferenceCapture(7, component => weightComp = (Components.WeightControl)component);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(8, "div");
            // With the weighing flag on, the class becomes "index is-weight", so CSS can shrink
            // the main area under the strip. With the flag off, it is "index " with a trailing
            // space.
            builder.AddAttribute(9, "class", "index " + (WeightUtils.Instance.StartingFlag ? "is-weight" : ""));
            builder.AddAttribute(10, CssScope);

            // 左侧：订单信息
            builder.OpenElement(11, "div");
            // Left column. It is shown for every order state, and the banners below depend on
            // orderObject being non-null.
            builder.AddAttribute(12, "class", "main-left");
            builder.AddAttribute(13, CssScope);
            // A no-receipt return is marked by CashierAction.退货. It adds a banner above the order
            // details, independent of whether the order is completed.
            if (orderObject != null && orderObject.CashierAction == CashierAction.退货)
            {
                // The literal markup strings carry the same scope attribute as the CssScope
                // constant. Changing the constant without changing these strings would stop scoped
                // styles from applying to them.
                builder.AddMarkupContent(14, "<div class=\"complete-tip\" b-fn8u680q3w>无单退货</div>");
            }
            if (orderObject != null)
            {
                // Text of the completion banner, replaced below in practice mode. Example: a
                // completed order in practice mode shows the "练习模式" banner at 22% from the top and
                // also the "测试版" completion tip.
                string completeTip = "已结账";
                // The practice-mode banner depends only on the global menu mode and a non-null
                // order. It appears even when the order is not yet completed.
                if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
                {
                    completeTip = "测试版";
                    builder.AddMarkupContent(15, "<div class=\"complete-tip\" style=\"top: 22%\" b-fn8u680q3w> 练习模式 </div>");
                }
                // Only a completed order shows the settlement summary: receivable, received and
                // change, taken from needPayAmount, realPayAmount and changeAmount.
                if (orderObject.OrderStatus == OrderStatus.已完成)
                {
                    builder.OpenElement(16, "div");
                    builder.AddAttribute(17, "class", "complete-tip");
                    builder.AddAttribute(18, CssScope);
                    builder.AddContent(19, completeTip);
                    builder.CloseElement();
                    builder.AddMarkupContent(20, " ");

                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "class", "complete-change");
                    builder.AddAttribute(23, CssScope);
                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, "class", "change-amount");
                    builder.AddAttribute(26, CssScope);

                    // 应收
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, CssScope);
                    builder.AddMarkupContent(29, "<span b-fn8u680q3w>应收</span> ");
                    builder.OpenElement(30, "span");
                    builder.AddAttribute(31, "class", "imp");
                    builder.AddAttribute(32, CssScope);
                    builder.AddMarkupContent(33, "￥");
                    builder.AddContent(34, needPayAmount);
                    builder.CloseElement();
                    // malingAmount is rendered as a second highlighted span after the receivable
                    // amount, and only when it holds non-whitespace text.
                    if (!StringExtend.IsNullOrWhiteSpace(malingAmount))
                    {
                        builder.OpenElement(35, "span");
                        builder.AddAttribute(36, "class", "imp");
                        builder.AddAttribute(37, CssScope);
                        builder.AddContent(38, malingAmount);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(39, " ");

                    // 收款
                    builder.OpenElement(40, "div");
                    builder.AddAttribute(41, CssScope);
                    builder.AddMarkupContent(42, "<span b-fn8u680q3w>收款</span> ");
                    builder.OpenElement(43, "span");
                    builder.AddAttribute(44, "class", "imp");
                    builder.AddAttribute(45, CssScope);
                    builder.AddMarkupContent(46, "￥");
                    builder.AddContent(47, realPayAmount);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(48, " ");

                    // 找零
                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, CssScope);
                    builder.AddMarkupContent(51, "<span b-fn8u680q3w>找零</span> ");
                    builder.OpenElement(52, "span");
                    builder.AddAttribute(53, "class", "imp");
                    builder.AddAttribute(54, CssScope);
                    builder.AddMarkupContent(55, "￥");
                    builder.AddContent(56, changeAmount);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            // 搜索框
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "cash-search");
            builder.AddAttribute(59, CssScope);
            // The search box is read-only, so it only displays BindSearchText. ValueChanged and
            // ValueExpression reproduce what @bind-Value would generate, and BootstrapInput uses
            // the expression to identify the bound field.
            builder.OpenComponent<BootstrapInput<string>>(60);
            builder.AddAttribute(61, "PlaceHolder", "条码/助记码/支付码");
            builder.AddAttribute(62, "Readonly", true);
            builder.AddAttribute(63, "Value", BindSearchText);
            builder.AddAttribute(64, "ValueChanged", EventCallback.Factory.Create<string>(this, value => BindSearchText = value));
            builder.AddAttribute(65, "ValueExpression", (Expression<Func<string>>)(() => BindSearchText));
            builder.CloseComponent();
            builder.AddMarkupContent(66, " ");
            // The key-input component is bound to the same BindSearchText. Whatever it reports
            // through ValueChanged updates the property that the read-only box above displays.
            builder.OpenComponent<KeyInputComp>(67);
            builder.AddAttribute(68, "Value", BindSearchText);
            builder.AddAttribute(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => BindSearchText = value));
            builder.CloseComponent();
            // keyboard is assigned by the reference capture at the end of this method, which
            // happens after the component renders. On the page's first render it is therefore
            // still null and this toggle button is missing until a later render.
            if (keyboard != null)
            {
                builder.OpenComponent<BootstrapBlazor.Components.Button>(70);
                builder.AddAttribute(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowKeyboard));
                builder.AddAttribute(72, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    // The label is read from keyboard.IsOpened at render time. It changes only
                    // when the page re-renders after ShowKeyboard runs.
                    childBuilder.AddContent(73, keyboard.IsOpened ? "关闭键盘" : "打开键盘");
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.AddMarkupContent(74, " ");

            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "cash-main");
            builder.AddAttribute(77, CssScope);

            // 收银员/会员信息
            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "cash-info");
            builder.AddAttribute(80, CssScope);

            // First info row: cashier name and sales guide, both plain strings from the fields
            // above. The ellipsis class is applied to every value span in these rows.
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "cash-info-row");
            builder.AddAttribute(83, CssScope);
            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "cash-info-col");
            builder.AddAttribute(86, CssScope);
            builder.AddMarkupContent(87, "<label b-fn8u680q3w>收银员</label> ");
            builder.OpenElement(88, "span");
            builder.AddAttribute(89, "class", "ellipsis");
            builder.AddAttribute(90, CssScope);
            builder.AddContent(91, cashierNameShow);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(92, " ");
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "cash-info-col");
            builder.AddAttribute(95, CssScope);
            builder.AddMarkupContent(96, "<label b-fn8u680q3w>导购</label> ");
            builder.OpenElement(97, "span");
            builder.AddAttribute(98, "class", "ellipsis");
            builder.AddAttribute(99, CssScope);
            builder.AddContent(100, saleShow);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(101, " ");

            // Second info row: member name and card number. A null member renders an empty name,
            // because member?.Name yields null and AddContent writes nothing for it.
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "cash-info-row");
            builder.AddAttribute(104, CssScope);
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "cash-info-col");
            builder.AddAttribute(107, CssScope);
            builder.AddMarkupContent(108, "<label b-fn8u680q3w>会员</label> ");
            builder.OpenElement(109, "span");
            builder.AddAttribute(110, "class", "ellipsis");
            builder.AddAttribute(111, CssScope);
            builder.AddContent(112, member?.Name);
            builder.CloseElement();
            // The plus icon needs two things. member.IsPlus must equal 1, and CheckPlusMemberDate
            // must accept orderObject?.Member at the current time. The flag and the date check
            // read different objects, member and orderObject.Member.
            if (member?.IsPlus == 1)
            {
                if (orderBusiness.CheckPlusMemberDate(orderObject?.Member, DateTime.Now))
                {
                    builder.AddMarkupContent(113, "<img class=\"member-icon\" src=\"/images/member/plus-icon.png\" b-fn8u680q3w>");
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(114, " ");
            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "cash-info-col");
            builder.AddAttribute(117, CssScope);
            builder.AddMarkupContent(118, "<label b-fn8u680q3w>卡号</label> ");
            builder.OpenElement(119, "span");
            builder.AddAttribute(120, "class", "ellipsis");
            builder.AddAttribute(121, CssScope);
            builder.AddContent(122, cardNoShow);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(123, " ");

            // Third info row: points after consumption and stored-value balance. Both are
            // preformatted strings, rendered as they are.
            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "cash-info-row");
            builder.AddAttribute(126, CssScope);
            builder.OpenElement(127, "div");
            builder.AddAttribute(128, "class", "cash-info-col");
            builder.AddAttribute(129, CssScope);
            builder.AddMarkupContent(130, "<label b-fn8u680q3w>积分</label> ");
            builder.OpenElement(131, "span");
            builder.AddAttribute(132, "class", "ellipsis");
            builder.AddAttribute(133, CssScope);
            builder.AddContent(134, cardAftPointShow);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(135, " ");
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "cash-info-col");
            builder.AddAttribute(138, CssScope);
            builder.AddMarkupContent(139, "<label b-fn8u680q3w>储值</label> ");
            builder.OpenElement(140, "span");
            builder.AddAttribute(141, "class", "ellipsis");
            builder.AddAttribute(142, CssScope);
            builder.AddContent(143, memberCardTotalAmountShow);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(144, " ");

            // 购物车
            builder.OpenElement(145, "div");
            builder.AddAttribute(146, "class", "cash-cart-list");
            builder.AddAttribute(147, CssScope);
            // The cart receives the whole order and the currently selected item for highlighting.
            // A click on an item is delivered to SetCutItem with that OrderItem.
            builder.OpenComponent<ShopingCartList>(148);
            builder.AddAttribute(149, "orderObject", orderObject);
            builder.AddAttribute(150, "OnClick", EventCallback.Factory.Create<OrderItem>(this, SetCutItem));
            builder.AddAttribute(151, "SelectedItem", selectedOrderItem);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(152, " ");

            // 合计
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "cash-total");
            builder.AddAttribute(155, CssScope);

            // Total row: item count from totalQuantity and the amount from receivableAmount. Both
            // are strings, so all formatting is done by whatever code assigns them.
            builder.OpenElement(156, "div");
            builder.AddAttribute(157, "class", "cash-total-row");
            builder.AddAttribute(158, CssScope);
            builder.OpenElement(159, "span");
            builder.AddAttribute(160, "class", "cash-total-title");
            builder.AddAttribute(161, CssScope);
            builder.AddMarkupContent(162, " 总件数：");
            builder.OpenElement(163, "span");
            builder.AddAttribute(164, CssScope);
            builder.AddContent(165, totalQuantity);
            builder.CloseElement();
            builder.AddMarkupContent(166, "件 ");
            builder.CloseElement();
            builder.AddMarkupContent(167, " ");
            builder.OpenElement(168, "span");
            builder.AddAttribute(169, "class", "cash-total-amount ellipsis");
            builder.AddAttribute(170, CssScope);
            builder.AddMarkupContent(171, "¥");
            builder.AddContent(172, receivableAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(173, " ");

            // Second total row shows numberCount, which starts as "0.00" and is separate from the
            // item count above.
            builder.OpenElement(174, "div");
            builder.AddAttribute(175, "class", "cash-total-row");
            builder.AddAttribute(176, CssScope);
            builder.AddMarkupContent(177, "<span class=\"cash-total-title\" b-fn8u680q3w>总数量</span> ");
            builder.OpenElement(178, "span");
            builder.AddAttribute(179, "class", "cash-total-num ellipsis");
            builder.AddAttribute(180, CssScope);
            builder.AddContent(181, numberCount);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(182, " ");

            // 挂单/取单
            builder.OpenElement(183, "div");
            builder.AddAttribute(184, "class", "cash-total-btn");
            builder.AddAttribute(185, CssScope);
            // Hold button. Clicks go to Gd, and gdKeycode is appended to the label so the assigned
            // shortcut key appears next to it.
            builder.OpenComponent<BootstrapBlazor.Components.Button>(186);
            builder.AddAttribute(187, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Gd));
            builder.AddAttribute(188, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddMarkupContent(189, "挂单");
                childBuilder.AddContent(190, gdKeycode);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(191, " ");
            // Retrieve button. Clicks go to Qd, and qdKeycode is appended to its label.
            builder.OpenComponent<BootstrapBlazor.Components.Button>(192);
            builder.AddAttribute(193, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Qd));
            builder.AddAttribute(194, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddMarkupContent(195, " 取单");
                childBuilder.AddContent(196, qdKeycode);
                // The red badge appears only when gdNum is positive. Example: gdNum = 3 shows a
                // badge reading 3, while gdNum = 0 shows no badge at all.
                if (gdNum > 0)
                {
                    childBuilder.OpenComponent<Badge>(197);
                    childBuilder.AddAttribute(198, "Color", BootstrapBlazor.Components.Color.Danger);
                    childBuilder.AddAttribute(199, "Class", "btn-badge");
                    childBuilder.AddAttribute(200, "ChildContent", (RenderFragment)(badgeBuilder =>
                    {
                        badgeBuilder.AddContent(201, gdNum);
                    }));
                    childBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(202, " ");

            // 中间：快捷菜单
            builder.OpenElement(203, "div");
            builder.AddAttribute(204, "class", "main-mid");
            builder.AddAttribute(205, CssScope);
            // The middle column holds only the shortcut menu. A mouse-down on a menu entry passes
            // its Module to OnMenuMouseDown.
            builder.OpenComponent<ShortcutControl>(206);
            builder.AddAttribute(207, "OnMouseDown", EventCallback.Factory.Create<Module>(this, OnMenuMouseDown));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(208, " ");

            // 右侧：分类与商品
            builder.OpenElement(209, "div");
            builder.AddAttribute(210, "class", "main-right");
            builder.AddAttribute(211, CssScope);
            builder.OpenElement(212, "div");
            builder.AddAttribute(213, "class", "main-right-top");
            builder.AddAttribute(214, CssScope);
            // Category bar. A click delivers a three-part tuple of two ProductCategory values and
            // a list of them to CategoryClick.
            builder.OpenComponent<ProductCategoryControl>(215);
            builder.AddAttribute(216, "OnClick", EventCallback.Factory.Create<(ProductCategory, ProductCategory, List<ProductCategory>)>(this, CategoryClick));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(217, " ");

            builder.OpenElement(218, "div");
            builder.AddAttribute(219, "class", "main-right-bottom");
            // The product list height subtracts more space when subCategorys has entries. Example:
            // with sub-categories present the style is "height: calc(100% - 7.1875rem);",
            // otherwise "height: calc(100% - 4.375rem);". A null subCategorys counts as empty.
            builder.AddAttribute(220, "style", "height: calc(100% - " + (subCategorys != null && subCategorys.Any() ? "7.1875rem" : "4.375rem") + ");");
            builder.AddAttribute(221, "id", "productListId");
            builder.AddAttribute(222, CssScope);
            // The product grid gets the current products and the order's member. Each click
            // arrives at DoProductClick as a product with its OrderItemJoinType.
            builder.OpenComponent<ProductInfo>(223);
            builder.AddAttribute(224, "Products", products);
            builder.AddAttribute(225, "OnClick", EventCallback.Factory.Create<Tuple<ProductExt, OrderItemJoinType>>(this, DoProductClick));
            builder.AddAttribute(226, "member", orderObject?.Member);
            builder.CloseComponent();
            builder.CloseElement();

            // These two panels never appear together. During a no-receipt return the exit button
            // is shown even if AIHashInited is true, and the AI panel appears only outside return
            // mode.
            if (orderObject?.CashierAction == CashierAction.退货)
            {
                builder.OpenElement(227, "div");
                builder.AddAttribute(228, "class", "not-order-return-container");
                builder.AddAttribute(229, CssScope);
                // Leaving return mode is done by running the same menu action as the
                // Cashier_PosMenuBar2_612 menu key with an empty argument, not through a dedicated
                // handler.
                builder.OpenComponent<BootstrapBlazor.Components.Button>(230);
                builder.AddAttribute(231, "Text", "退出无单退货");
                builder.AddAttribute(232, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MenuAction(ModuleKeyCode.Cashier_PosMenuBar2_612, "")));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (AIHashInited)
            {
                builder.OpenElement(233, "div");
                builder.AddAttribute(234, "class", "ai-container");
                builder.AddAttribute(235, CssScope);
                builder.AddMarkupContent(236, "<div class=\"ai-title\" b-fn8u680q3w>AI识别结果</div> ");
                builder.OpenElement(237, "div");
                builder.AddAttribute(238, "class", "ai-product-wrap");
                builder.AddAttribute(239, CssScope);
                // AI recognition results use the same DoProductClick callback as the product grid.
                // A recognized product is therefore added through the same path as a tapped one.
                builder.OpenComponent<RecognizeResultProduct>(240);
                builder.AddAttribute(241, "OnClick", EventCallback.Factory.Create<Tuple<ProductExt, OrderItemJoinType>>(this, DoProductClick));
                builder.AddAttribute(242, "member", orderObject?.Member);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            // These closes end the right column, then the index container, then the root page
            // element, in that order.
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(243, "\r\n");

            // 软键盘
            builder.OpenComponent<KeyboardComp>(244);
            builder.AddComponentReferenceCapture(245, component => keyboard = (KeyboardComp)component);
            builder.CloseComponent();
        }
    }
}
