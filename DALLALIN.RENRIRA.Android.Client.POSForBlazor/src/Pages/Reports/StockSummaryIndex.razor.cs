/*
 * Maps the route /report-stocksummary to a page whose main layout area holds a tab strip of five
 * stock-summary reports (product, store, brand, category and warehouse product), each its own
 * component. The Tab is set to lazy-load its items and to render only the active one. Each report
 * builds its own filters and queries.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    [Route("/report-stocksummary")]
    public class StockSummaryIndex : BasePage
    {
        [Inject]
        private BusinessDataService BusinessDataService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            builder.AddAttribute(1, "Main", (RenderFragment)(main =>
            {
                main.OpenComponent<BootstrapBlazor.Components.Tab>(2);
                main.AddAttribute(3, "IsOnlyRenderActiveTab", true);
                main.AddAttribute(4, "IsLazyLoadTabItem", true);
                main.AddAttribute(5, "ChildContent", (RenderFragment)(tabs =>
                {
                    // Each AddTabItem call uses three sequence numbers, so the tab sequences step
                    // by 3.
                    AddTabItem<StockSummaryProduct>(tabs, 6, "商品汇总");
                    AddTabItem<StockSummaryStore>(tabs, 9, "门店汇总");
                    AddTabItem<StockSummaryBrand>(tabs, 12, "品牌汇总");
                    AddTabItem<StockSummaryCategory>(tabs, 15, "品类汇总");
                    AddTabItem<StockSummaryWarehouse>(tabs, 18, "仓库商品汇总");
                }));
                main.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one TabItem with the given caption, whose content is TComponent rendered with no
        /// parameters. The inner sequence 0 belongs to the nested fragment, so it does not clash
        /// with the outer numbers.
        /// </summary>
        private static void AddTabItem<TComponent>(RenderTreeBuilder builder, int sequence, string text) where TComponent : IComponent
        {
            builder.OpenComponent<BootstrapBlazor.Components.TabItem>(sequence);
            builder.AddAttribute(sequence + 1, "Text", text);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<TComponent>(0);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
