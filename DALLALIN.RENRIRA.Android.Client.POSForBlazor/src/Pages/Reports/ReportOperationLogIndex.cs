/*
 * Routed page that wraps the operation log reports in the shared Layout, with a back link to
 * report-index in the header and a Tab holding a summary tab and a detail tab in the main area.
 * The Tab instance is captured during rendering. After each render, the optional ReportType route
 * value picks which tab is active. Only the active tab is rendered and tab items load lazily, so
 * each report component is rendered only while its tab is active.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    /// <summary>
    /// 操作日志
    /// </summary>
    [Route("/report-log-index")]
    [Route("/report-log-index/{ReportType}")]
    public class ReportOperationLogIndex : BasePage
    {

        /// <summary>
        /// Optional route segment holding a one-based tab number: /report-log-index/2 selects the
        /// detail tab (index 1).
        /// </summary>
        [Parameter]
        public string ReportType { get; set; }

        protected override Task OnParametersSetAsync()
        {
            return base.OnParametersSetAsync();

        }
        /// <summary>
        /// Set by the reference capture below. It stays null until the first render has finished,
        /// which is why OnAfterRender checks it.
        /// </summary>
        Tab tab;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<GoBackNav>(2);
                headerBuilder.AddAttribute(3, "Url", "report-index");
                headerBuilder.AddAttribute(4, "Title", "操作日志");
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)(mainBuilder =>
            {
                mainBuilder.OpenComponent<Tab>(6);
                mainBuilder.AddAttribute(7, "IsOnlyRenderActiveTab", true);
                mainBuilder.AddAttribute(8, "IsLazyLoadTabItem", true);
                mainBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(tabBuilder =>
                {
                    tabBuilder.OpenComponent<TabItem>(10);
                    tabBuilder.AddAttribute(11, "Text", "操作日志汇总");
                    tabBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<ReportOperationLogSummary>(13);
                        itemBuilder.CloseComponent();
                    }));
                    tabBuilder.CloseComponent();

                    tabBuilder.OpenComponent<TabItem>(14);
                    tabBuilder.AddAttribute(15, "Text", "操作日志明细");
                    tabBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<ReportOperationLogDetail>(17);
                        itemBuilder.CloseComponent();
                    }));
                    tabBuilder.CloseComponent();
                }));
                // Captures the rendered Tab so that OnAfterRender can switch to the tab named by
                // the route.
                mainBuilder.AddComponentReferenceCapture(18, value => tab = (Tab)value);
                mainBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs after every render, not only the first, so the tab chosen by the route is applied
        /// again each time the page re-renders.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (tab != null)
            {
                // Converts the route text to a number and subtracts one to get the zero-based
                // index ActiveTab takes.
                tab.ActiveTab( ReportType.ToInt() - 1);
            }
            base.OnAfterRender(firstRender);
        }
        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }
    }
}
