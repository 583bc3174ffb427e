/*
 * Creates a member with a card, opens a new card for an existing member, or edits member details,
 * for the phone number in the route. On init, LoadMember looks up the member and picks the
 * operation: an unknown number gets a blank member and NewMemberCard, and a known number gets
 * NewCard if isAdd is true, otherwise EditMember. The page shows a back header, a base-info
 * editor, a submit button and a tag panel; both child components hand member changes back through
 * MemberChanged. Submit refreshes the base info and then dispatches on the operation. Each success
 * path logs the action and goes back to member-index/{Key}.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    /// <summary>
    /// 会员编辑(包含开户、开卡、会员信息修改)
    /// </summary>
    [Route("/member-edit/{mobile}/{isAdd:bool}/{key?}")]
    public class MemberEditPage : BasePage
    {
        /// <summary>样式作用域</summary>
        private const string CssScope = "b-t9gxmog1vz";

        /// <summary>
        /// 会员手机号码
        /// </summary>
        [Parameter, EditorRequired]
        public string Mobile { get; set; }

        /// <summary>
        /// 是否新增
        /// </summary>
        [Parameter]
        public bool IsAdd { get; set; }

        /// <summary>
        /// 缓存Key
        /// </summary>
        [Parameter]
        public string Key { get; set; }

        /// <summary>
        /// 返回地址
        /// </summary>
        private string ReturnUrl => $"member-index/{Key}";

        /// <summary>
        /// NewMemberCard gets a fixed Chinese title. Every other operation shows its enum member
        /// name through ToString.
        /// </summary>
        private string Title {
            get {
                if (operation == MemberOperation.NewMemberCard) return "会员卡开户";
                return operation.ToString();
            }
        }
        /// <summary>
        /// The button reads "开户" (open account) only when creating a member, and "保存" (save)
        /// otherwise.
        /// </summary>
        private string BtnText{
            get {
                if (operation == MemberOperation.NewMemberCard) return "开户";
                return "保存";
            }
        }

        /// <summary>会员</summary>
        private Model.Member member;
        /// <summary>会员卡列表</summary>
        private List<MemberCard> cards;
        /// <summary>会员基本信息</summary>
        private MemberBaseInfoComp refBaseInfo;
        /// <summary>返回</summary>
        private GoBackNav refBackNav;
        /// <summary>操作模式</summary>
        private MemberOperation operation;

        /// <summary>
        /// 界面
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequences 2–5 are used in BuildHeader and 7–31 in BuildMain, which is why this
            // method jumps from 1 to 6.
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)BuildHeader);
            builder.AddAttribute(6, "Main", (RenderFragment)BuildMain);
            builder.CloseComponent();
        }

        /// <summary>
        /// 顶部返回导航
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GoBackNav>(2);
            builder.AddAttribute(3, "Url", ReturnUrl);
            builder.AddAttribute(4, "Title", Title);
            // The captured reference is what the success paths use to call GoBack. It is set only
            // after the header has rendered.
            builder.AddComponentReferenceCapture(5, value => refBackNav = (GoBackNav)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// 主体：左侧基本信息，右侧标签
        /// </summary>
        private void BuildMain(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-main");
            builder.AddAttribute(9, CssScope);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "main-left");
            builder.AddAttribute(12, CssScope);
            // member stays null until LoadMember finishes, so the base-info editor is not rendered
            // before then. refBaseInfo, which Submit calls first, is set only once the editor has
            // rendered.
            if (member != null)
            {
                builder.OpenComponent<MemberBaseInfoComp>(13);
                builder.AddAttribute(14, "style", "flex: 1;");
                builder.AddAttribute(15, "Operation", operation);
                builder.AddAttribute(16, "Member", member);
                builder.AddAttribute(17, "MemberChanged", EventCallback.Factory.Create<Model.Member>(this, value => member = value));
                builder.AddComponentReferenceCapture(18, value => refBaseInfo = (MemberBaseInfoComp)value);
                builder.CloseComponent();
            }
            builder.OpenComponent<Button>(19);
            builder.AddAttribute(20, "style", "width: 100%; margin-top: 1.25rem;");
            builder.AddAttribute(21, "Text", BtnText);
            builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(23, "\r\n            ");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "main-right");
            builder.AddAttribute(26, CssScope);
            // Unlike the base-info editor, the tag panel is rendered even before loading, so it
            // can receive a null Member.
            builder.OpenComponent<MemberTagPlanComp>(27);
            builder.AddAttribute(28, "Operation", operation);
            builder.AddAttribute(29, "Member", member);
            builder.AddAttribute(30, "MemberChanged", EventCallback.Factory.Create<Model.Member>(this, value => member = value));
            builder.CloseComponent();
            builder.AddMarkupContent(31, "\u0011\r\n            ");
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Loading goes through Invoke, the same wrapper used for the dialog's submit.
            await Invoke(LoadMember);
        }

        /// <summary>
        /// 加载会员资料
        /// </summary>
        private async Task LoadMember()
        {
            ThrowMsgExIF(Mobile.IsNullOrEmpty(), "手机号不能为空");
            // Example: if isAdd is true and the number is found, the operation is NewCard. If
            // isAdd is true and the number is not found, the block below replaces it with
            // NewMemberCard. The route flag only decides between NewCard and EditMember.
            operation = IsAdd ? MemberOperation.NewCard : MemberOperation.EditMember;
            member = await MemberBusiness.Instance.GetMember(Mobile, false, false);
            if (member == null){
                member = new Model.Member();
                member.Mobile = Mobile;
                // A new member starts with Sex set to 1 and only the route's phone number filled
                // in.
                member.Sex = 1;
                operation = MemberOperation.NewMemberCard;
            }
            // cards is never null after loading. It falls back to an empty list when the member
            // has no card list.
            cards = member.CardList??new List<MemberCard>();
            // Triggers a render, which shows the base-info editor now that member is set.
            StateHasChanged();
        }

        /// <summary>
        /// 确认操作
        /// </summary>
        private async Task Submit()
        {
            await InvokeInLoading(async () => {
                CheckOnline();
                CheckTrainingMode();
                // Runs before the switch, so each branch works on member after the base-info
                // editor has refreshed it.
                await refBaseInfo.RefreshMember();
                // Only these three operations are handled. Any other value makes Submit do nothing
                // past the refresh.
                switch (operation)
                {
                    case MemberOperation.NewMemberCard: await SubmitForOpenMember(); break;
                    case MemberOperation.NewCard: await SubmitForOpenCard(); break;
                    case MemberOperation.EditMember: await SubmitForModifyMember(); break;
                }
            });
        }


        /// <summary>
        /// 提供：开户
        /// </summary>
        private async Task SubmitForOpenMember()
        {
            // Stamps the current store, terminal type and worker on the member before it is sent.
            // SubmitForModifyMember does the same.
            member.ShopId = BusinessConsts.StoreId;
            member.ShopNo = BusinessConsts.StoreNo;
            member.SourceNo = BusinessConsts.CurrentTerminalType;
            member.WorkerNo = BusinessConsts.WorkerNo;
            var result = await new MemberApi().OpenNewMember(member);
            // The response is read by string keys. Here status "0" means success, and msg carries
            // the failure reason.
            string status = result["status"];
            string msg = result["msg"];
            if ("0".Equals(status))
            {
                var cardNo = result["cardNo"];
                if (result["cardMedium"] == "3"){
                    await AlertDialog.ShowInfoMessage("开户成功，卡号：" + cardNo);
                }
                else{
                    await AlertDialog.ShowInfoMessage("开户成功，卡号：" + cardNo);
                }                
                var _content = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[会员卡开户]操作,会员手机号为[{member.Mobile}],会员卡号为[{cardNo}]";
                WriteBizLog(LogAction.Add, ModuleKeyCode.CM_002_01, _content);
                // Key is filled from the new card number only when the route had none. ReturnUrl
                // reads Key each time it is used, so with an empty Key and card number N, GoBack
                // goes to member-index/N.
                if (Key.IsNullOrEmpty()) Key = cardNo;
                refBackNav.GoBack(ReturnUrl);
            }
            else
            {
                await AlertDialog.ShowInfoMessage("开户失败，原因：" + msg);
            }
        }

        /// <summary>
        /// 会员开卡
        /// </summary>
        private async Task SubmitForOpenCard()
        {
            // Sends the member's Id, read through the BaseEntity cast, along with the card number,
            // type, password, description and credit amount taken from member.
            Dictionary<string, object> response = await new MemberApi().OpenNewCard(((BaseEntity)member).Id, member.CardNo, member.CardTypeId, member.Password, member.Description, member.CreditAmount, member.Mobile);
            // The response values are objects, so status is turned into a string and compared with
            // "0".
            if (response["status"].ToString().Equals("0"))
            {
                await AlertDialog.ShowInfoMessage($"开卡成功,卡号:{response["cardNo"]}");
                var _content = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[会员开卡]操作,开户的会员手机号为[{member.Mobile}],会员卡号为[{response["cardNo"]}]";
                WriteBizLog(LogAction.Add, ModuleKeyCode.CM_002_01, _content);
                if(Key.IsNullOrEmpty()) Key = response["cardNo"].ToString();
                refBackNav.GoBack(ReturnUrl);
            }
            else
            {
                await AlertDialog.ShowInfoMessage($"开卡失败，原因：{response["msg"]}");
            }
        }

        /// <summary>
        /// 修改会员资料
        /// </summary>
        private async Task SubmitForModifyMember()
        {
            member.ShopId = BusinessConsts.StoreId;
            member.ShopNo = BusinessConsts.StoreNo;
            member.SourceNo = BusinessConsts.CurrentTerminalType;
            member.WorkerNo = BusinessConsts.WorkerNo;
            var response = await new MemberApi().UpdateMember(member);
            // This path treats status "1" as success, unlike the "0" used by the two opening
            // paths. Key is left as it is, so the return URL is unchanged.
            if (response["status"].ToString().Equals("1"))
            {
                await AlertDialog.ShowInfoMessage("操作成功");
                var _content = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[会员信息修改]操作,修改的会员手机号为[{member.Mobile}]";
                WriteBizLog(LogAction.Add, ModuleKeyCode.CM_002_04, _content);
                refBackNav.GoBack(ReturnUrl);
            }
            else
            {
                // On failure the page stays open with the member's edits kept, so the user can
                // correct them and submit again.
                await AlertDialog.ShowInfoMessage("操作失败，原因：" + response["msg"]);
            }
        }
    }
}
