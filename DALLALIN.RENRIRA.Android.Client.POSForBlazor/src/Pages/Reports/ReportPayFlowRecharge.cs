/*
 * Shows a paged report of payment records, with a filter bar, a results table with a totals
 * footer, and a pager, and gets its data from ReportBusiness. On start it fills the cashier, sales
 * and payment-type drop-downs from cached business data, then runs a first query for page 1. Each
 * filter input writes straight into a private field through a two-way binding. The search button
 * and the pager both lead to QueryData, which reads those fields at call time, stores the rows,
 * summary and page count, and re-renders. The isLoading flag is set and cleared by QueryData and
 * read by the table body, so rows are hidden while a query runs.
 */
#pragma warning disable 1591

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    #line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.AspNetCore.Components.Rendering;
    using global::Microsoft.AspNetCore.Components.Web;
    using global::Microsoft.JSInterop;
    using global::BootstrapBlazor.Components;
    using global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
    using global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
    using global::DALLALIN.RENRIRA.Android.Model;
    using global::DALLALIN.RENRIRA.Android.Common;
    using global::DALLALIN.RENRIRA.Android.Business;
    /// <summary>
    /// QueryData relies on the Invoke and JSRuntime members; this class does not declare them, so
    /// they come through BaseComponent.
    /// </summary>
    public class ReportPayFlowRecharge : DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared.BaseComponent
    {
        #pragma warning disable 1998
        /// <summary>
        /// Builds the whole page on every render: search bar, table and pager. The integer passed
        /// to each builder call is a sequence number that Blazor's diff uses to match frames
        /// between renders. Each call site keeps its own fixed number, so numbers must stay unique
        /// and unchanged when markup is edited.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "m-tabs-content");
            __builder.AddAttribute(2, "b-3cib498z92");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "search-wrap");
            __builder.AddAttribute(5, "b-3cib498z92");
            // The outer Row places its children four to a row. The date-range block below asks for
            // two of those slots through ColSpan 2, and each later control takes one.
            __builder.OpenComponent<global::BootstrapBlazor.Components.Row>(6);
            __builder.AddAttribute(7, "ItemsPerRow", (object)global::BootstrapBlazor.Components.ItemsPerRow.Four);
            __builder.AddAttribute(8, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::BootstrapBlazor.Components.Row>(9);
                __builder2.AddAttribute(10, "ColSpan", 
#nullable restore
#line (5,43)-(5,44) 20 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
2

#line default
#line hidden
#nullable disable
                );
                __builder2.AddAttribute(11, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenElement(12, "div");
                    __builder3.AddAttribute(13, "class", "f-r-c-c");
                    __builder3.AddAttribute(14, "b-3cib498z92");
                    // Two-way binding to beginTime: Value pushes the field into the picker, and
                    // ValueChanged writes the picked date back, so the next query uses the new
                    // start.
                    __builder3.OpenComponent<global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components.DateTimePickerComp>(15);
                    __builder3.AddAttribute(16, "Value", 
#nullable restore
#line (6,56)-(6,65) 21 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
beginTime

#line default
#line hidden
#nullable disable
                    );
                    __builder3.AddAttribute(17, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.DateTime>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => beginTime = __value, 
#nullable restore
#line (6,56)-(6,65) 21 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
beginTime

#line default
#line hidden
#nullable disable
                    )));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(18, "\r\n                    ");
                    // The literal text between the two pickers separates the start and end of the
                    // range.
                    __builder3.AddMarkupContent(19, "<div style=\"margin: 0 0.625rem;\" b-3cib498z92>至</div>\r\n                    ");
                    // Bound to endTime in the same way as the start picker. Both values go into
                    // the query unchanged.
                    __builder3.OpenComponent<global::DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components.DateTimePickerComp>(20);
                    __builder3.AddAttribute(21, "Value", 
#nullable restore
#line (8,56)-(8,63) 23 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
endTime

#line default
#line hidden
#nullable disable
                    );
                    __builder3.AddAttribute(22, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.DateTime>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => endTime = __value, 
#nullable restore
#line (8,56)-(8,63) 23 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
endTime

#line default
#line hidden
#nullable disable
                    )));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(23, "\r\n            ");
                // Cashier drop-down. Items come from the cashiers list built in
                // OnInitializedAsync. The Value, ValueChanged and ValueExpression trio binds the
                // selection into cashier, and ValueExpression tells the component which field it
                // is bound to.
                __builder2.OpenComponent<global::BootstrapBlazor.Components.Select<string>>(24);
                __builder2.AddAttribute(25, "Items", 
#nullable restore
#line (11,36)-(11,44) 27 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
cashiers

#line default
#line hidden
#nullable disable
                );
                __builder2.AddAttribute(26, "Value", 
#nullable restore
#line (11,58)-(11,67) 27 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
cashier

#line default
#line hidden
#nullable disable
                );
                __builder2.AddAttribute(27, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => cashier = __value, 
#nullable restore
#line (11,58)-(11,67) 27 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
cashier

#line default
#line hidden
#nullable disable
                )));
                __builder2.AddAttribute(28, "ValueExpression", (global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>>)(() => 
#nullable restore
#line (11,86)-(11,95) 27 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
cashier

#line default
#line hidden
#nullable disable
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(29, "\r\n            ");
                // Sales drop-down, using the same binding pattern as the cashier select: saleMans
                // supplies the options and saleMan receives the choice, which is later sent as
                // saleWorker.
                __builder2.OpenComponent<global::BootstrapBlazor.Components.Select<string>>(30);
                __builder2.AddAttribute(31, "Items", 
#nullable restore
#line (12,36)-(12,44) 28 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
saleMans

#line default
#line hidden
#nullable disable
                );
                __builder2.AddAttribute(32, "Value", 
#nullable restore
#line (12,58)-(12,66) 28 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
saleMan

#line default
#line hidden
#nullable disable
                );
                __builder2.AddAttribute(33, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => saleMan = __value, 
#nullable restore
#line (12,58)-(12,66) 28 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
saleMan

#line default
#line hidden
#nullable disable
                )));
                __builder2.AddAttribute(34, "ValueExpression", (global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>>)(() => 
#nullable restore
#line (12,85)-(12,93) 28 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
saleMan

#line default
#line hidden
#nullable disable
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(35, "\r\n            ");
                // Payment-type drop-down. payTypes supplies the options and payType receives the
                // selected value for the query.
                __builder2.OpenComponent<global::BootstrapBlazor.Components.Select<string>>(36);
                __builder2.AddAttribute(37, "Items", 
#nullable restore
#line (13,36)-(13,44) 29 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
payTypes

#line default
#line hidden
#nullable disable
                );
                __builder2.AddAttribute(38, "Value", 
#nullable restore
#line (13,58)-(13,66) 29 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
payType

#line default
#line hidden
#nullable disable
                );
                __builder2.AddAttribute(39, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => payType = __value, 
#nullable restore
#line (13,58)-(13,66) 29 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
payType

#line default
#line hidden
#nullable disable
                )));
                __builder2.AddAttribute(40, "ValueExpression", (global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>>)(() => 
#nullable restore
#line (13,85)-(13,93) 29 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
payType

#line default
#line hidden
#nullable disable
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(41, "\r\n            ");
                // Free-text trade-number filter, bound into tradeNo. The text is passed to the
                // query exactly as typed.
                __builder2.OpenComponent<global::BootstrapBlazor.Components.BootstrapInput<string>>(42);
                __builder2.AddAttribute(43, "PlaceHolder", "单号");
                __builder2.AddAttribute(44, "Value", 
#nullable restore
#line (14,63)-(14,71) 30 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
tradeNo

#line default
#line hidden
#nullable disable
                );
                __builder2.AddAttribute(45, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => tradeNo = __value, 
#nullable restore
#line (14,63)-(14,71) 30 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
tradeNo

#line default
#line hidden
#nullable disable
                )));
                __builder2.AddAttribute(46, "ValueExpression", (global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>>)(() => 
#nullable restore
#line (14,90)-(14,98) 30 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
tradeNo

#line default
#line hidden
#nullable disable
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(47, "\r\n            ");
                // Member lookup text, bound into memberInfo and sent to the query as vipInfo.
                __builder2.OpenComponent<global::BootstrapBlazor.Components.BootstrapInput<string>>(48);
                __builder2.AddAttribute(49, "PlaceHolder", "手机号、卡号");
                __builder2.AddAttribute(50, "Value", 
#nullable restore
#line (15,63)-(15,73) 31 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
memberInfo

#line default
#line hidden
#nullable disable
                );
                __builder2.AddAttribute(51, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => memberInfo = __value, 
#nullable restore
#line (15,63)-(15,73) 31 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
memberInfo

#line default
#line hidden
#nullable disable
                )));
                __builder2.AddAttribute(52, "ValueExpression", (global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>>)(() => 
#nullable restore
#line (15,98)-(15,108) 31 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
memberInfo

#line default
#line hidden
#nullable disable
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(53, "\r\n            ");
                // Search button. With IsAsync true the button awaits the Task returned by DoQuery.
                // OnClick always restarts from page 1.
                __builder2.OpenComponent<global::BootstrapBlazor.Components.Button>(54);
                __builder2.AddAttribute(55, "Color", global::BootstrapBlazor.Components.Color.Primary);
                __builder2.AddAttribute(56, "IsAsync", 
#nullable restore
#line (16,100)-(16,106) 32 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
true

#line default
#line hidden
#nullable disable
                );
                __builder2.AddAttribute(57, "OnClick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line (16,109)-(16,117) 32 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
DoQuery

#line default
#line hidden
#nullable disable
                ));
                __builder2.AddAttribute(58, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddMarkupContent(59, "搜索");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(60, "\r\n    ");
            __builder.OpenElement(61, "div");
            __builder.AddAttribute(62, "class", "m-table-wrapper");
            __builder.AddAttribute(63, "b-3cib498z92");
            __builder.OpenElement(64, "div");
            __builder.AddAttribute(65, "class", "m-table-container");
            __builder.AddAttribute(66, "b-3cib498z92");
            __builder.OpenElement(67, "div");
            __builder.AddAttribute(68, "class", "m-table-inner");
            __builder.AddAttribute(69, "b-3cib498z92");
            __builder.OpenElement(70, "table");
            __builder.AddAttribute(71, "b-3cib498z92");
            // The header declares 13 columns. The body rows and the footer must each add up to the
            // same count, or the cells stop lining up.
            __builder.AddMarkupContent(72, "<thead b-3cib498z92><tr b-3cib498z92><th b-3cib498z92>\r\n                                行号\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                单号\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                收款时间\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                会员姓名\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                手机号\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                会员卡号\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                会员编号\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                充值金额\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                实收金额\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                收款方式\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                收银员\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                导购\r\n                            </th>\r\n                            <th b-3cib498z92>\r\n                                备注\r\n                            </th></tr></thead>\r\n                    ");
            __builder.OpenElement(73, "tbody");
            __builder.AddAttribute(74, "b-3cib498z92");
#nullable restore
#line (117,21)-(143,25) 93 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
                            // Body rows render only when no query is running and listData has
                            // entries. QueryData sets isLoading and re-renders before fetching, so
                            // the previous page's rows vanish during a load even though listData
                            // still holds them.
                            if (!isLoading && !listData.IsNullOrEmpty())
                            {
                                // xh restarts at 1 on each render and counts rows within the
                                // current page only.
                                int xh = 1;
                                foreach (var item in listData)
                                {

#line default
#line hidden
#nullable disable
                __builder.OpenElement(75, "tr");
                __builder.AddAttribute(76, "b-3cib498z92");
                __builder.OpenElement(77, "td");
                __builder.AddAttribute(78, "b-3cib498z92");
                // Absolute row number across pages. Example: pageIndex 3 and pageSize 30 give 2 *
                // 30 + 1 = 61 for the first row and 90 for the thirtieth. The post-increment
                // advances xh after its value is used.
                __builder.AddContent(79, 
#nullable restore
#line (119,61)-(119,95) 95 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
(pageIndex - 1) * pageSize + xh++

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(80, "\r\n                                        ");
                __builder.OpenElement(81, "td");
                __builder.AddAttribute(82, "b-3cib498z92");
                __builder.AddContent(83, 
#nullable restore
#line (120,73)-(120,90) 96 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.tradeNo

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(84, "\r\n                                        ");
                __builder.OpenElement(85, "td");
                __builder.AddAttribute(86, "b-3cib498z92");
                // finishDate and the other fields are written with AddContent's default text
                // conversion, with no explicit format here.
                __builder.AddContent(87, 
#nullable restore
#line (121,73)-(121,93) 97 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.finishDate

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(88, "\r\n                                        ");
                __builder.OpenElement(89, "td");
                __builder.AddAttribute(90, "b-3cib498z92");
                __builder.AddContent(91, 
#nullable restore
#line (122,73)-(122,94) 98 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.memberName

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(92, "\r\n                                        ");
                __builder.OpenElement(93, "td");
                __builder.AddAttribute(94, "b-3cib498z92");
                __builder.AddContent(95, 
#nullable restore
#line (123,73)-(123,90) 99 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.mobile

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(96, "\r\n                                        ");
                __builder.OpenElement(97, "td");
                __builder.AddAttribute(98, "b-3cib498z92");
                __builder.AddContent(99, 
#nullable restore
#line (124,73)-(124,90) 100 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.cardNo

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(100, "\r\n                                        ");
                __builder.OpenElement(101, "td");
                __builder.AddAttribute(102, "b-3cib498z92");
                __builder.AddContent(103, 
#nullable restore
#line (125,73)-(125,92) 101 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.memberNo

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(104, "\r\n                                        ");
                __builder.OpenElement(105, "td");
                __builder.AddAttribute(106, "b-3cib498z92");
                // Charge amount for the row. It sits in column 8, under the footer's first amount
                // cell.
                __builder.AddContent(107, 
#nullable restore
#line (126,73)-(126,103) 102 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.totalChargeAmount

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(108, "\r\n                                        ");
                __builder.OpenElement(109, "td");
                __builder.AddAttribute(110, "b-3cib498z92");
                // Actual amount for the row. It sits in column 9, under the footer's second amount
                // cell.
                __builder.AddContent(111, 
#nullable restore
#line (127,73)-(127,97) 103 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.actualAmount

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(112, "\r\n                                        ");
                __builder.OpenElement(113, "td");
                __builder.AddAttribute(114, "b-3cib498z92");
                __builder.AddContent(115, 
#nullable restore
#line (128,73)-(128,92) 104 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.payName

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(116, "\r\n                                        ");
                __builder.OpenElement(117, "td");
                __builder.AddAttribute(118, "b-3cib498z92");
                __builder.AddContent(119, 
#nullable restore
#line (129,73)-(129,95) 105 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.workerName

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(120, "\r\n                                        ");
                __builder.OpenElement(121, "td");
                __builder.AddAttribute(122, "b-3cib498z92");
                __builder.AddContent(123, 
#nullable restore
#line (130,73)-(130,94) 106 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.salesName

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(124, "\r\n                                        ");
                __builder.OpenElement(125, "td");
                __builder.AddAttribute(126, "b-3cib498z92");
                __builder.AddContent(127, 
#nullable restore
#line (131,73)-(131,97) 107 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
item.description

#line default
#line hidden
#nullable disable
                );
                // The thirteenth cell closes, matching the header's column count.
                __builder.CloseElement();
                __builder.CloseElement();
#nullable restore
#line (132,52)-(133,30) 109 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
                                }
                            }

#line default
#line hidden
#nullable disable
            __builder.CloseElement();
            __builder.AddMarkupContent(128, "\r\n                    ");
            // Footer layout: one label cell, one cell spanning columns 2 to 7, two amount cells
            // under columns 8 and 9, and four empty cells for columns 10 to 13, so 1 + 6 + 2 + 4 =
            // 13.
            __builder.OpenElement(129, "tfoot");
            __builder.AddAttribute(130, "b-3cib498z92");
            __builder.OpenElement(131, "tr");
            __builder.AddAttribute(132, "b-3cib498z92");
            __builder.AddMarkupContent(133, "<td b-3cib498z92>合计</td>\r\n                            ");
            __builder.OpenElement(134, "td");
            // colspan 6 is what pushes the two total cells under the charge and actual amount
            // columns. Changing the header columns means changing this span as well.
            __builder.AddAttribute(135, "colspan", "6");
            __builder.AddAttribute(136, "b-3cib498z92");
#nullable restore
#line (141,75)-(141,109) 144 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
// summaryData is null until a query has stored one, and ?? 0 makes the count read as 0 in that
// case.
__builder.AddContent(137, $"{summaryData?.totalCount ?? 0}笔");

#line default
#line hidden
#nullable disable
            __builder.CloseElement();
            __builder.AddMarkupContent(138, "\r\n                            ");
            __builder.OpenElement(139, "td");
            __builder.AddAttribute(140, "b-3cib498z92");
            // A null summary falls back to 0M before the ToStr extension formats it for display.
            __builder.AddContent(141, 
#nullable restore
#line (148,41)-(148,80) 145 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
(summaryData?.totalChargeAmount ?? 0M).ToStr()

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            __builder.AddMarkupContent(142, "\r\n                            ");
            __builder.OpenElement(143, "td");
            __builder.AddAttribute(144, "b-3cib498z92");
            // Same fallback for the actual-amount total: 0M when no summary has been stored.
            __builder.AddContent(145, 
#nullable restore
#line (151,41)-(151,69) 147 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
(summaryData?.actualAmount ?? 0M).ToStr()

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            // The four empty cells fill columns 10 to 13 so the footer row matches the header.
            __builder.AddMarkupContent(146, "\r\n                            <td b-3cib498z92></td>\r\n                            <td b-3cib498z92></td>\r\n                            <td b-3cib498z92></td>\r\n                            <td b-3cib498z92></td>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(147, "\r\n        ");
            // The pager shows pageCount pages with pageIndex highlighted. A page-link click calls
            // QueryData with the clicked number, and QueryData reuses the current filter fields.
            // Filter edits made since the last search therefore also apply when paging.
            __builder.OpenComponent<global::BootstrapBlazor.Components.Pagination>(148);
            __builder.AddAttribute(149, "PageCount", 
#nullable restore
#line (158,30)-(158,39) 149 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
pageCount

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(150, "PageIndex", 
#nullable restore
#line (158,51)-(158,61) 149 "D:\Code\GitHub\RENRIRA_ERP_Core_A\POSForBlazor\Pages\Reports\ReportPayFlowRecharge.razor"
pageIndex

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(151, "OnPageLinkClick", (object)(global::System.Func<System.Int32, System.Threading.Tasks.Task>)QueryData);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        #pragma warning restore 1998

        /// <summary>
        /// Midnight at the start of today, local time.
        /// </summary>
        private DateTime beginTime = DateTime.Now.Date;
        /// <summary>
        /// The last second of today. Example: tomorrow at 00:00:00 minus one second gives today at
        /// 23:59:59, so the default range covers the whole current day.
        /// </summary>
        private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        /// <summary>
        /// Option lists for the three drop-downs. Each is built once in OnInitializedAsync and
        /// starts with a catch-all entry.
        /// </summary>
        private IList<SelectedItem> cashiers;
        private IList<SelectedItem> saleMans;
        private IList<SelectedItem> payTypes;
        /// <summary>
        /// Selected filter values. They hold null until the matching input's ValueChanged callback
        /// writes them.
        /// </summary>
        private string cashier;
        private string saleMan;
        private string tradeNo;
        private string memberInfo;
        private string payType;
        /// <summary>
        /// Rows of the current page. The list starts empty and is replaced, not appended to, by
        /// each query.
        /// </summary>
        private List<ReportPayFlowRechargeData> listData = new List<ReportPayFlowRechargeData>();
        /// <summary>
        /// Totals for the whole filtered result, not just this page. The value is taken from the
        /// third tuple item of the query result.
        /// </summary>
        private ReportPayFlowRechargeSummaryData summaryData;
        /// <summary>
        /// Total number of pages. It starts at 1 and is recomputed from the record count after each
        /// query.
        /// </summary>
        private int pageCount = 1;
        private int pageIndex = 1;
        /// <summary>
        /// Fixed page size. It is used both for the query slice and for the row-number formula, so
        /// the two stay consistent.
        /// </summary>
        private int pageSize = 30;
        /// <summary>
        /// True from the start of QueryData until its completion delegate runs. While true, the
        /// table body renders no rows.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Fills the filter options, then loads the first page of results.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Each cached cashier becomes an option with Name as the visible text and No as the
            // value. The cashier field therefore ends up holding a No, not a name.
            cashiers = BusinessDataCache.Cache.GetAllCashier().Select(t => new SelectedItem { Text = t.Name, Value = t.No }).ToList();
            // Inserting at index 0 puts the catch-all option first, with an empty value.
            cashiers.Insert(0, new SelectedItem { Text = "全员收银员", Value = "" });
            saleMans = BusinessDataCache.Cache.GetAllSales().Select(t => new SelectedItem { Text = t.Name, Value = t.No }).ToList();
            saleMans.Insert(0, new SelectedItem { Text = "全部导购", Value = "" });
            // Payment types come from OrderBusiness instead of the cache and are mapped in the
            // same Name/No way.
            payTypes = OrderBusiness.GetEnableForePayMode().Select(t => new SelectedItem { Text = t.Name, Value = t.No }).ToList();
            payTypes.Insert(0, new SelectedItem { Text = "全部收款方式", Value = "" });
            // The base initialisation is awaited before the first query runs.
            await base.OnInitializedAsync();
            // Runs the initial search with the default range of today and no other filters.
            await DoQuery();
        }

        /// <summary>
        /// Always queries page 1, so a new search never keeps a page index beyond the new result's
        /// page count.
        /// </summary>
        private Task DoQuery()
        {
            return QueryData(1);
        }

        /// <summary>
        /// Runs the report query for a page and stores the rows, the totals and the page count. A
        /// page of 0 or less keeps the current pageIndex, which reloads the current page.
        /// </summary>
        private Task QueryData(int page)
        {
            if (page > 0)
            {
                pageIndex = page;
            }
            // Setting the flag and re-rendering before the fetch clears the table body while the
            // query runs.
            isLoading = true;
            StateHasChanged();
            // Invoke receives the fetch delegate, null, and a completion delegate. The completion
            // delegate is the only place in this class where isLoading goes back to false.
            return Invoke(async () =>
            {
                // Filter fields are read here, at call time. pageIndex and pageSize choose which
                // slice of the result comes back.
                var result = await ReportBusiness.Instance.QueryReportPayRechargeTrade(pageIndex, pageSize, new ReportPayFlowRechargeParam
                {
                    begin = beginTime,
                    end = endTime,
                    cashier = cashier,
                    payType = payType,
                    saleWorker = saleMan,
                    tradeNo = tradeNo,
                    vipInfo = memberInfo
                });
                // Result tuple: Item1 is the page's rows, Item2 is the total record count, and
                // Item3 is the summary.
                summaryData = result.Item3;
                listData = result.Item1;
                // Multiplying by 1M forces decimal division, so Ceiling rounds a partial page up.
                // Example: 61 records / 30 = 2.03, which gives 3 pages; 60 gives 2; 0 gives 0.
                pageCount = (int)Math.Ceiling(result.Item2 * 1M / pageSize);
            }, null, async () =>
            {
                // Clearing the flag lets the body loop render the new rows on the next render.
                isLoading = false;
                StateHasChanged();
                // The JavaScript function initTable is called after the re-render has been
                // requested.
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }

        [global::Microsoft.AspNetCore.Components.InjectAttribute] private BusinessDataService BusinessDataService { get; set; }
    }
}
#pragma warning restore 1591
