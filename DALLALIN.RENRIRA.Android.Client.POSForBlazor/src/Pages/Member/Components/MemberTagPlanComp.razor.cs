/*
 * Shows the catalogue of member tags, grouped by tag group, inside a card, and lets the user turn
 * each tag on or off for the bound member. Tags and groups are read once from BusinessDataCache
 * during initialization. Each render walks the groups, filters the tags that belong to each one,
 * and highlights those the member already holds. A click calls SelectOrNotTag with the opposite of
 * the state shown. That method edits Member.TagList in place and then raises MemberChanged with
 * the same Member object.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components
{
    /// <summary>
    /// 设置会员标签的组件
    /// </summary>
    public class MemberTagPlanComp : BaseComponent
    {
        /// <summary>
        /// Emitted as a bare attribute on every rendered element so the component's scoped style
        /// rules, which select on that attribute, match.
        /// </summary>
        private const string CssScope = "b-r6od687mei";

        /// <summary>
        /// Read to decide which tags are highlighted and mutated directly on click; when null,
        /// nothing is highlighted and clicks do nothing.
        /// </summary>
        [Parameter] public Model.Member? Member { get; set; }

        /// <summary>
        /// When this is MemberOperation.View, clicks are ignored, making the tags read-only.
        /// </summary>
        [Parameter] public MemberOperation Operation { get; set; }

        /// <summary>
        /// Raised after each accepted click with the same, already mutated Member instance, not a
        /// copy.
        /// </summary>
        [Parameter] public EventCallback<Model.Member> MemberChanged { get; set; } 

        /// <summary>
        /// Filled from the cache in OnInitializedAsync; empty until then, so the first render may
        /// show no groups.
        /// </summary>
        private List<MemberTag> tags = new();
        
        private List<MemberTagGroup> tagGroups = new();

        /// <summary>
        /// The card has a fixed header text, and its body is produced by BuildTagGroups.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Card>(0);
            builder.AddAttribute(1, "Class", "m-card");
            builder.AddAttribute(2, "style", "height: 100%;");
            builder.AddAttribute(3, "HeaderTemplate", (RenderFragment)(header => header.AddContent(4, "会员标签")));
            builder.AddAttribute(5, "BodyTemplate", (RenderFragment)BuildTagGroups);
            builder.CloseComponent();
        }

        private void BuildTagGroups(RenderTreeBuilder builder)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "tag-group-list");
            builder.AddAttribute(8, CssScope);

            // Groups render in the cache list's order, and tags within a group keep the tags list
            // order.
            foreach (var group in tagGroups)
            {
                // Tags whose GroupId matches no group in tagGroups are never shown.
                var groupTags = tags.Where(o => o.GroupId == group.Id).ToList();
                // A group with no tags is skipped entirely, heading included.
                if (groupTags.Count > 0)
                {
                    builder.OpenElement(9, "div");
                    builder.AddAttribute(10, "class", "tag-group-item");
                    builder.AddAttribute(11, CssScope);

                    builder.OpenElement(12, "h2");
                    builder.AddAttribute(13, CssScope);
                    builder.AddContent(14, group.Name);
                    builder.CloseElement();

                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "tag-list");
                    builder.AddAttribute(17, CssScope);

                    foreach (var tag in groupTags)
                    {
                        // Highlighting matches member tags by Name, while SelectOrNotTag adds and
                        // removes by Id.
                        var isSelected = Member?.TagList?.Exists(o => o.Name == tag.Name) ?? false;
                        var color = isSelected ? BootstrapBlazor.Components.Color.Primary : BootstrapBlazor.Components.Color.Secondary;

                        builder.OpenComponent<Tag>(18);
                        builder.AddAttribute(19, "Class", "tag-item");
                        builder.AddAttribute(20, "Color", color);
                        // isSelected is fixed at render time; the click passes its inverse, so
                        // clicking a highlighted tag removes it and clicking a grey one adds it.
                        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectOrNotTag(tag, !isSelected)));
                        builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddContent(23, tag.Name)));
                        builder.CloseComponent();
                    }

                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        
            tags = BusinessDataCache.Cache.MemberTags;
            tagGroups = BusinessDataCache.Cache.MemberTagGroups;
        }

        private async Task SelectOrNotTag(MemberTag tag,bool isSelect)
        {
            // Checked before the null check, so view mode ignores clicks even when a member is
            // bound.
            if (Operation == MemberOperation.View)
            {
                return;
            }

            if (Member == null)
            {
                return;
            }

            // Created lazily so the Add below has a list to work on.
            if (Member.TagList == null)
            {
                Member.TagList = new List<MemberTag>();
            }

            if (isSelect)
            {
                // Adding is skipped when a tag with the same Id is already present, so the list
                // holds no duplicates by Id.
                if (Member.TagList.Exists(o => o.Id == tag.Id) == false)
                {
                    Member.TagList.Add(tag);
                }
            }
            else
            {
                if (Member.TagList.Exists(o => o.Id == tag.Id))
                {
                    // Removes every entry with this Id, not just the first one.
                    Member.TagList.RemoveAll(o => o.Id == tag.Id);
                }
            }

            // Raised even when the list did not change, for example when the tag was already
            // present.
            await MemberChanged.InvokeAsync(Member);
        }
    }
}
