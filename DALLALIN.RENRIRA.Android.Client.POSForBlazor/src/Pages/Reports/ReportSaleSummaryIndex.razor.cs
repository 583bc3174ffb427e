/*
 * Hosts the sales summary reports as five lazily loaded tabs: product, category, brand, supplier
 * and store. The Tab reference is captured during rendering, and after each render the tab
 * matching the ReportType route value is activated. The route value counts from 1, so "2" selects
 * the category tab.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using Layout = BootstrapBlazor.Components.Layout;
using Tab = BootstrapBlazor.Components.Tab;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    /// <summary>
    /// 销售汇总首页
    /// </summary>
    [Route("/report-salesum-index")]
    [Route("/report-salesum-index/{ReportType}")]
    public class ReportSaleSummaryIndex : BasePage
    {
        /// <summary>
        /// 报表类型
        /// </summary>
        [Parameter]
        public string ReportType { get; set; }

        Tab tab { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "report-index");
                header.AddAttribute(4, "Title", "销售汇总");
                header.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)(main =>
            {
                main.OpenComponent<Tab>(6);
                // With both flags set, only the visible report is rendered and each is created
                // when first opened, so a report's own initial query runs only when its tab is
                // shown.
                main.AddAttribute(7, "IsOnlyRenderActiveTab", true);
                main.AddAttribute(8, "IsLazyLoadTabItem", true);
                main.AddAttribute(9, "ChildContent", (RenderFragment)(items =>
                {
                    AddTabItem<ReportSaleSummaryProduct>(items, 10, "商品汇总");
                    AddTabItem<ReportSaleSummaryCategory>(items, 13, "类别汇总");
                    AddTabItem<ReportSaleSummaryBrand>(items, 16, "品牌汇总");
                    AddTabItem<ReportSaleSummarySupplier>(items, 19, "供应商汇总");
                    AddTabItem<ReportSaleSummaryStore>(items, 22, "门店汇总");
                }));
                // The captured Tab is null until the first render finishes, which is why
                // OnAfterRender checks it.
                main.AddComponentReferenceCapture(25, value => tab = (Tab)value);
                main.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// 添加报表标签页
        /// </summary>
        private static void AddTabItem<TComponent>(RenderTreeBuilder builder, int sequence, string text) where TComponent : IComponent
        {
            // Each tab uses three sequence numbers from sequence, so callers step by 3. The report
            // component inside uses 0 because it lives in its own fragment.
            builder.OpenComponent<TabItem>(sequence);
            builder.AddAttribute(sequence + 1, "Text", text);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<TComponent>(0);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override Task OnParametersSetAsync()
        {
            return base.OnParametersSetAsync();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // Runs after every render, not only the first, so the tab named by ReportType is
            // re-activated each time the page renders.
            if(tab != null)
            {//如果有启动指定表
                tab.ActiveTab(ReportType.ToInt() - 1);//激活选择的表
            }

            base.OnAfterRender(firstRender);
        }

        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }
    }
}
