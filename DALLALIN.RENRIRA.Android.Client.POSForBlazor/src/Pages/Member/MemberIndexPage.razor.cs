/*
 * Renders the member lookup screen: a left panel with add and manage buttons, a search box fed by
 * several key-entry components, and a right panel that shows the chosen member and card. A search
 * reads Query, asks MemberBusiness for the member, picks a card directly or through a dialog, and
 * pushes the pair into MemberInfoPlanComp through two-way bindings on selectMember and selectCard.
 * When the module route supplies a query, the search runs during initialization and then calls the
 * info panel's NavTo for that module once. Query serves as both the route parameter and the live
 * search text.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member 
{
    /// <summary>
    /// Both routes reach the same page. The second adds an integer Module; a non-zero Module makes
    /// a successful search navigate straight into that module.
    /// </summary>
    [Route("/member-index/{Query?}")]
    [Route("/member-index-module/{Module:int}/{Query?}")]
    public class MemberIndexPage : BasePage
    {
        /// <summary>
        /// Set by the component reference capture during rendering. QueryMember uses it to forward
        /// the selection to a module.
        /// </summary>
        private MemberInfoPlanComp refMemInfoPlan;

        private DALLALIN.RENRIRA.Android.Model.Member selectMember;

        private MemberCard selectCard;

        /// <summary>
        /// Read from the line sales setting in OnInitializedAsync. While true, the InputQuery
        /// setter drops every write, so the input components cannot change Query.
        /// </summary>
        private bool disabledPrintMemberWhenRecharge;

        /// <summary>
        /// The integers passed to the builder are sequence numbers that Blazor uses to diff
        /// renders. Each must stay unique and keep its position, so new elements need fresh numbers
        /// rather than a renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "main-left");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "left-header");

            builder.OpenComponent<BootstrapBlazor.Components.Button>(6);
            builder.AddAttribute(7, "Text", "新增会员");
            builder.AddAttribute(8, "Size", BootstrapBlazor.Components.Size.Large);
            builder.AddAttribute(9, "IsAsync", true);
            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.AddMember)));
            builder.AddAttribute(11, "Icon", "fa-solid fa-plus-circle");
            builder.AddAttribute(12, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.CloseComponent();

            builder.OpenComponent<BootstrapBlazor.Components.Button>(13);
            builder.AddAttribute(14, "Text", "会员管理");
            builder.AddAttribute(15, "Size", BootstrapBlazor.Components.Size.Large);
            builder.AddAttribute(16, "IsAsync", true);
            builder.AddAttribute(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.MgrMember)));
            builder.AddAttribute(18, "Icon", "fa-solid fa-user");
            builder.AddAttribute(19, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "left-content");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "search-wrap");

            // The text box is read-only. Its value comes from KeyInputComp and the on-screen
            // number keyboard, which bind to the same InputQuery.
            builder.OpenComponent<BootstrapInput<string>>(24);
            builder.AddAttribute(25, "Readonly", true);
            builder.AddAttribute(26, "PlaceHolder", "搜索：卡号、电子卡号、手机号");
            builder.AddAttribute(27, "Value", this.InputQuery);
            builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { this.InputQuery = value; }));
            builder.AddAttribute(29, "ValueExpression", (Expression<Func<string>>)(() => this.InputQuery));
            builder.CloseComponent();

            builder.OpenComponent<KeyInputComp>(30);
            builder.AddAttribute(31, "Value", this.InputQuery);
            builder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { this.InputQuery = value; }));
            builder.CloseComponent();

            builder.OpenComponent<BootstrapBlazor.Components.Button>(33);
            builder.AddAttribute(34, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddAttribute(35, "Size", BootstrapBlazor.Components.Size.Large);
            builder.AddAttribute(36, "IsAsync", true);
            builder.AddAttribute(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.QueryMember)));
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddContent(39, "搜索(Enter)");
            }));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "keyboard-wrap");

            builder.OpenComponent<IntNoKeyboardComp>(42);
            builder.AddAttribute(43, "Value", this.InputQuery);
            builder.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { this.InputQuery = value; }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "main-right");

            // Member and Card are bound two-way, so a member or card chosen inside the panel flows
            // back into the page's fields, and a new search replaces what the panel shows.
            builder.OpenComponent<MemberInfoPlanComp>(47);
            builder.AddAttribute(48, "style", "height: 100%;");
            builder.AddAttribute(49, "ShowBtn", true);
            builder.AddAttribute(50, "Member", this.selectMember);
            builder.AddAttribute(51, "MemberChanged", EventCallback.Factory.Create<DALLALIN.RENRIRA.Android.Model.Member>(this, (DALLALIN.RENRIRA.Android.Model.Member value) => { this.selectMember = value; }));
            builder.AddAttribute(52, "Card", this.selectCard);
            builder.AddAttribute(53, "CardChanged", EventCallback.Factory.Create<MemberCard>(this, (MemberCard value) => { this.selectCard = value; }));
            // Stores the rendered panel instance in refMemInfoPlan so code can call its methods
            // directly.
            builder.AddComponentReferenceCapture(54, value => { this.refMemInfoPlan = (MemberInfoPlanComp)value; });
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 输入的值
        /// </summary>
        private string InputQuery
        {
            // The getter reads Query, so every input shows the same text that QueryMember searches
            // with.
            get
            {
                return this.Query;
            }
            set
            {
                if (!this.disabledPrintMemberWhenRecharge)
                {
                    this.Query=value;
                }
            }
        }

        [Parameter]
        public string Query 
        {
            get;
            set;
        }

        [Parameter]
        public int Module
        {
            get;
            set;
        }
        /// <summary>
        /// With a query from the route, the search runs at once. With only a non-zero Module, the
        /// user sees an info prompt to search first. The recharge print setting is read after this,
        /// so it has no effect on the initial search.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (!this.Query.IsNullOrEmpty())
            {
                await this.QueryMember();
            }
            else if (this.Module!= 0)
            {
                await AlertDialog.ShowInfoMessage("请先搜索会员");
            }
            // A missing setting counts as "0", so the flag is true only when the setting is
            // exactly "1".
            this.disabledPrintMemberWhenRecharge = (BusinessDataCache.Cache.GetLineSalesSetting("disabled_print_member_when_recharge") ?? "0" )== "1";
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }
        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// Enter runs the same search as the button. The key handler then requests a re-render
        /// itself through InvokeAsync so that the new selection appears.
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            this.AddEnterKey(async () =>
            {
                await this.QueryMember();
                await this.InvokeAsync(new Action(this.StateHasChanged));
            });
        }

        private async Task QueryMember()
        {
            // Clears the previous selection first, so a blank query or a failed lookup leaves the
            // right panel empty instead of showing an old member.
            this.SetSelect(null, null);
            if (this.Query.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("请输入搜索条件");
                return;
            }
            await this.Invoke(async () =>
            {
                // The lookup runs inside the Invoke wrapper, after the online check. A member that
                // is not found is signalled by throwing MessageException.
                this.CheckOnline();

                (MemberCardNoType cardNoType, DALLALIN.RENRIRA.Android.Model.Member member) = await MemberBusiness.Instance.QueryMemberInfo(this.Query, false);
                if (member == null)
                {
                    throw MessageException.GetException("不存在此会员");
                }
                // Picks the card from the card count. With no cards, only the member is set. With
                // one card, that card is chosen automatically. With several, the dialog chooses,
                // and the selection is set only when the dialog fires its callback.
                if (member.CardList.IsNullOrEmpty())
                {
                    this.SetSelect(member, null);
                }
                else if (member.CardList.Count == 1)
                {
                    this.SetSelect(member, member.CardList.First());
                }
                else
                {
                    await this.ShowSelectCardDialog(member);
                }
                // Clears the search text after a successful lookup, so the next Enter needs new
                // input.
                this.Query = string.Empty;

                if (this.Module != 0)
                {
                    // Runs only for a non-zero Module. Module is then reset to 0, so later
                    // searches on this page stay on the page instead of navigating again. The card
                    // passed can be null when the member has none or no card was picked in the
                    // dialog.
                    await this.refMemInfoPlan.NavTo(this.Module, this.selectMember, this.selectCard);
                    this.Module = 0;
                }
            });
        }

        private async Task ShowSelectCardDialog(DALLALIN.RENRIRA.Android.Model.Member member)
        {
            // The dialog receives the member and a SelectCardChanged callback. The callback
            // captures member, so whichever card is chosen is paired with that member through
            // SetSelect.
            await AlertDialog.ShowDialog<SelectMemberCardDialogComp, DialogResult>(new DialogCompOption() { Title = "选择会员卡", Size = Size.Medium, ComponentParamters = new Dictionary<string, object>() { { "SelectCardChanged", EventCallback.Factory.Create<MemberCard>(this, (MemberCard v) =>
            {
                SetSelect(member, v);
            }) }, { "Member", member } } });
        }

        private void SetSelect(DALLALIN.RENRIRA.Android.Model.Member member, DALLALIN.RENRIRA.Android.Model.MemberCard card)
        {
            this.selectMember = member;
            this.selectCard = card;
        }

        private async Task AddMember()
        {
            await this.Invoke(async () =>
            {
                // The mobile number comes from the authentication dialog. An empty or null result
                // means nothing is navigated. For example, "123" leads to "/member-edit/123/True",
                // because the bool interpolates as "True".
                var mobile = await AlertDialog.ShowDialog<MobileAuthDialogComp, string>(new DialogCompOption() { Size = Size.Medium, Title = "手机号码认证" });
                if (!mobile.IsNullOrEmpty())
                {
                    NavigationManager.NavigateTo($"/member-edit/{mobile}/{true}", false, false);
                }
            });
        }

        private async Task MgrMember()
        {
            await this.Invoke(async () =>
            {
                // Navigation to the member query page is passed as the callback to CheckAuthz
                // along with the member-query module key, and the callback itself does no further
                // checks.
                await this.CheckAuthz(ModuleKeyCode.Member_MemberQuery, (auth) =>
                {
                    NavigationManager.NavigateTo("/member-query", false, false);
                    return Task.CompletedTask;
                });
            });
        }

        [Inject]
        private NavigationManager NavigationManager { get; set; }
    }
}
