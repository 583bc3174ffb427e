/*
 * Routed page that shows payment-flow reports in three tabs: trade payments, stored-value card
 * recharges and plus membership purchases, under a header that navigates back to report-index. The
 * optional ReportType route segment chooses the tab. A reference to the Tab component is captured
 * while rendering, and after each render the tab at ReportType minus one is activated.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    [Route("/report-payflow-index")]
    [Route("/report-payflow-index/{ReportType}")]
    public class ReportPayFlowIndex : BasePage
    {
        /// <summary>
        /// 1-based tab number taken from the route; "1" is the first tab and "3" the third.
        /// </summary>
        [Parameter]
        public string ReportType { get; set; }

        Tab tab;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "report-index");
                header.AddAttribute(4, "Title", "收款流水");
                header.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)(main =>
            {
                main.OpenComponent<Tab>(6);
                // Asks the Tab to render only the active item and to load items lazily, so report
                // components on hidden tabs are not built up front.
                main.AddAttribute(7, "IsOnlyRenderActiveTab", true);
                main.AddAttribute(8, "IsLazyLoadTabItem", true);
                main.AddAttribute(9, "ChildContent", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<TabItem>(10);
                    tabs.AddAttribute(11, "Text", "交易收款流水");
                    tabs.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<ReportPayFlowTrade>(13);
                        content.CloseComponent();
                    }));
                    tabs.CloseComponent();

                    tabs.OpenComponent<TabItem>(14);
                    tabs.AddAttribute(15, "Text", "储值卡充值流水");
                    tabs.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<ReportPayFlowRecharge>(17);
                        content.CloseComponent();
                    }));
                    tabs.CloseComponent();

                    tabs.OpenComponent<TabItem>(18);
                    tabs.AddAttribute(19, "Text", "plus会员购买流水");
                    tabs.AddAttribute(20, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<ReportPayFlowRechargePlus>(21);
                        content.CloseComponent();
                    }));
                    tabs.CloseComponent();
                }));
                // Stores the Tab instance for OnAfterRender; it is set during rendering, so it is
                // already available in the first OnAfterRender call.
                main.AddComponentReferenceCapture(22, value => tab = (Tab)value);
                main.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override Task OnParametersSetAsync()
        {
            return base.OnParametersSetAsync();
        }

        /// <summary>
        /// Runs after every render of this page, so ActiveTab is called again with the route value
        /// each time the page re-renders.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (tab != null)
            {
                // For "/report-payflow-index/2", 2 - 1 = 1 selects the second tab, the
                // stored-value card recharge flow.
                tab.ActiveTab(ReportType.ToInt() - 1);
            }

            base.OnAfterRender(firstRender);
        }

        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }
    }
}
