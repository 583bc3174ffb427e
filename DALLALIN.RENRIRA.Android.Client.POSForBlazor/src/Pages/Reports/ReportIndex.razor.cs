/*
 * Renders a report menu page: BuildRenderTree places a Layout whose Header slot holds a back
 * navigation to "index" and whose Main slot lists the static Sections table. BuildMain walks the
 * sections in order, writing a title div and a row of NavLink entries for each, with a Divider
 * between sections. All menu content comes from the read-only Sections array, so changing the menu
 * means editing that table only.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports
{
    [Route("/report-index")]
    public class ReportIndex : BasePage
    {
        /// <summary>
        /// Written as a bare, valueless attribute on every generated element, so CSS rules scoped
        /// to this attribute under Blazor's isolated-style convention also match this hand-built
        /// markup.
        /// </summary>
        private const string ScopeId = "b-2ohasu5lqs";

        /// <summary>
        /// Array order is display order. Each section's CssClass sets the style of its link row,
        /// and the third section uses a different class from the others. NavLink resolves hrefs
        /// without a leading slash against the app's base URI.
        /// </summary>
        private static readonly ReportSection[] Sections =
        {
            new ReportSection("销售", "report-name", new[]
            {
                new ReportLink("report-salelist", "销售流水"),
                new ReportLink("report-productsale", "商品销售流水"),
                new ReportLink("report-businessday", "营业日报"),
                new ReportLink("report-shiftrecord", "交班记录")
            }),
            new ReportSection("商品销售汇总", "report-name", new[]
            {
                new ReportLink("/report-salesum-index/1", "商品汇总"),
                new ReportLink("/report-salesum-index/2", "类别汇总"),
                new ReportLink("/report-salesum-index/3", "品牌汇总"),
                new ReportLink("/report-salesum-index/4", "供应商汇总"),
                new ReportLink("/report-salesum-index/5", "门店汇总")
            }),
            new ReportSection("收款流水", "report-name1", new[]
            {
                new ReportLink("/report-payflow-index/1", "交易收款流水"),
                new ReportLink("/report-payflow-index/2", "储值卡充值流水"),
                new ReportLink("/report-payflow-index/3", "Plus会员购买流水")
            }),
            new ReportSection("报表", "report-name", new[]
            {
                new ReportLink("report-deposit-index", "寄存报表"),
                new ReportLink("report-deposit-crosspick", "跨店取货")
            }),
            new ReportSection("其它", "report-name", new[]
            {
                new ReportLink("report-log-index", "操作日志"),
                new ReportLink("report-errorpay", "异常支付"),
                new ReportLink("report-giftcardsaleflow", "礼品卡销售")
            })
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The two RenderFragment delegates become Layout's Header and Main parameters, and
            // Layout decides where they appear.
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", new RenderFragment(BuildHeader));
            builder.AddAttribute(2, "Main", new RenderFragment(BuildMain));
            builder.CloseComponent();
        }

        private static void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GoBackNav>(0);
            builder.AddAttribute(1, "Url", "index");
            builder.AddAttribute(2, "Title", "报表");
            builder.CloseComponent();
        }

        private static void BuildMain(RenderTreeBuilder builder)
        {
            for (var i = 0; i < Sections.Length; i++)
            {
                var section = Sections[i];

                // Dividers go only between sections. With five sections, i=0 draws none and i=1 to
                // 4 draw one each, so there are four in total.
                if (i > 0)
                {
                    builder.OpenComponent<Divider>(0);
                    builder.CloseComponent();
                }

                // Sequence numbers are fixed per source position, not per loop pass. This lets the
                // renderer's diff pair the same element across iterations and re-renders, and
                // renumbering them per pass would break that matching.
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "report-title");
                builder.AddAttribute(3, ScopeId);
                builder.AddContent(4, section.Title);
                builder.CloseElement();

                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", section.CssClass);
                builder.AddAttribute(7, ScopeId);
                foreach (var link in section.Links)
                {
                    builder.OpenElement(8, "span");
                    builder.AddAttribute(9, ScopeId);
                    builder.OpenComponent<NavLink>(10);
                    builder.AddAttribute(11, "href", link.Href);
                    // The lambda captures link. A foreach gives a fresh variable on each pass, so
                    // each NavLink shows its own text.
                    builder.AddAttribute(12, "ChildContent", new RenderFragment(content => content.AddContent(0, link.Text)));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Immutable holder for one menu group. It stores the given links array as-is.
        /// </summary>
        private sealed class ReportSection
        {
            public ReportSection(string title, string cssClass, ReportLink[] links)
            {
                Title = title;
                CssClass = cssClass;
                Links = links;
            }

            public string Title { get; }

            public string CssClass { get; }

            public ReportLink[] Links { get; }
        }

        private sealed class ReportLink
        {
            public ReportLink(string href, string text)
            {
                Href = href;
                Text = text;
            }

            public string Href { get; }

            public string Text { get; }
        }
    }
}
