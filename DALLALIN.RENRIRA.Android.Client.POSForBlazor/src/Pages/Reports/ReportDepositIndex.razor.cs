/*
 * Renders a page, reachable with or without a ReportType route segment, that puts a back link to
 * report-index in the layout header and a BootstrapBlazor Tab holding four report components in
 * the main area. During rendering the Tab instance is captured into the tab field. After each
 * render, ReportType is used to pick the active tab.
 */
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    [Route("/report-deposit-index")]
    [Route("/report-deposit-index/{ReportType}")]
    public class ReportDepositIndex : BasePage
    {
        /// <summary>
        /// Null until the reference capture in BuildRenderTree runs. OnAfterRender reads it to
        /// switch tabs.
        /// </summary>
        private Tab tab;

        /// <summary>
        /// Filled from the second route as a one-based tab position, so "1" selects the first tab
        /// item.
        /// </summary>
        [Parameter] public string ReportType { get; set; }

        /// <summary>
        /// The sequence numbers are fixed literals so the renderer can match items across renders.
        /// They must stay unique and in source order within the method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "report-index");
                header.AddAttribute(4, "Title", "寄存查询");
                header.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)(main =>
            {
                main.OpenComponent<Tab>(6);
                // Together with the lazy-load attribute below, this keeps the Tab from building
                // every report component up front.
                main.AddAttribute(7, "IsOnlyRenderActiveTab", true);
                main.AddAttribute(8, "IsLazyLoadTabItem", true);
                main.AddAttribute(9, "ChildContent", (RenderFragment)(items =>
                {
                    // Item order matters because ReportType selects by position: "3" picks the
                    // third item, ReportDepositProductSum.
                    items.OpenComponent<TabItem>(10);
                    items.AddAttribute(11, "Text", "寄存记录");
                    items.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<ReportDepositHistory>(13);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    items.OpenComponent<TabItem>(15);
                    items.AddAttribute(16, "Text", "取货记录");
                    items.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<ReportDepositTakeHistory>(18);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    items.OpenComponent<TabItem>(20);
                    items.AddAttribute(21, "Text", "寄存商品存取汇总");
                    items.AddAttribute(22, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<ReportDepositProductSum>(23);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    items.OpenComponent<TabItem>(25);
                    items.AddAttribute(26, "Text", "商品寄存数量");
                    items.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<ReportDepositProductQty>(28);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();
                }));
                main.AddComponentReferenceCapture(29, value => tab = (Tab)value);
                main.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override Task OnParametersSetAsync()
        {
            return base.OnParametersSetAsync();
        }
        protected override void OnAfterRender(bool firstRender)
        {
            // firstRender is not checked, so this runs after every render and sets the active tab
            // again each time.
            if (tab != null)
                tab.ActiveTab(ReportType.ToInt(0) - 1);
            base.OnAfterRender(firstRender);
        }
        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }
    }
}
