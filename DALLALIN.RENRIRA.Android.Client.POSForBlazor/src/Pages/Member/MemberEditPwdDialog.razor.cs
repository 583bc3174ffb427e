/*
 * Runs a dialog for changing a member's password, entered through three password fields and an
 * on-screen numeric keyboard. The property behind the keyboard reads and writes whichever field
 * last received focus, using a shared index that each field's focus handler sets. Submit checks
 * the session, the member and card, and the three entries. It then sends the old and new
 * passwords, each encrypted, through the member API. Finally it reacts to the returned status by
 * logging and showing the message, or by showing an error.
 */
#pragma warning disable CA1416

using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    public class MemberEditPwdDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Added with no value to every plain element this dialog renders, so that rules in the
        /// component's scoped stylesheet match them.
        /// </summary>
        private const string CssScope = "b-vfm768bei8";

        /// <summary>
        /// 会员
        /// </summary>
        [Parameter]
        public DALLALIN.RENRIRA.Android.Model.Member? Member { get; set; }

        /// <summary>
        /// 会员卡：由上一界面传递进来
        /// </summary>
        [Parameter]
        public MemberCard? Card { get; set; }

        /// <summary>
        /// Selects the field the keyboard edits: 0 old, 1 new, 2 confirm. It starts at 0, so
        /// keyboard input goes to the old password until another field is focused.
        /// </summary>
        public int PwdIndex { get; set; } = 0;

        public string OldPwd { get; set; } = string.Empty;
        public string NewPwd { get; set; } = string.Empty;
        public string ReNewPwd { get; set; } = string.Empty;
        /// <summary>
        /// Routes keyboard reads and writes through PwdIndex, so one keyboard component serves all
        /// three fields. Any index other than 0 to 2 reads as empty and ignores writes.
        /// </summary>
        public string Password
        {
           
            get
            {
                switch (PwdIndex)
                {
                    case 0: return OldPwd;
                    case 1: return NewPwd;
                    case 2: return ReNewPwd;
                    default: return string.Empty;
                }
            }
            set
            {
                switch (PwdIndex)
                {
                    case 0: OldPwd = value; break;
                    case 1: NewPwd = value; break;
                    case 2: ReNewPwd = value; break;
                    default: break;
                }
            }
        }



        public override async Task Submit()
        {
            await InvokeInLoading(async () =>
            {
                CheckOnline();
                CheckTrainingMode();
                // These checks run in this order, after the online and training-mode checks. The
                // old password itself is not checked for emptiness here.
                ThrowMsgExIF(Member == null, "会员不能为空");
                ThrowMsgExIF(Card != null && Card.Status != (int)MemberCardStatusEnum.正常, "会员卡状态非法");

                ThrowMsgExIF(NewPwd.IsNullOrEmpty(), "新密码不能为空");
                ThrowMsgExIF(ReNewPwd.IsNullOrEmpty(), "确认密码不能为空");
                // string.Equals is an ordinal, case-sensitive comparison. For example, old
                // "123456" and new "123456" hit this message before the confirmation match is
                // checked.
                ThrowMsgExIF(OldPwd.Equals(NewPwd), "新密码不能与原密码一样");
                ThrowMsgExIF(!NewPwd.Equals(ReNewPwd), "两次输入密码不一致");

                // Both passwords go to the API encrypted through DesUtils; the confirmation entry
                // is never sent. The reply is read as a dictionary keyed by field name.
                Dictionary<string, object> result=await new MemberApi().MemberEditPassword(Member, DesUtils.EncryptString(OldPwd), DesUtils.EncryptString(NewPwd));
                var status = result["status"].ToString();
                // A status of "0" is treated as success. The success branch reads the text from
                // "message", while the other branch reads it from "msg".
                if (status == "0")
                {
                    var msg = result["message"].ToStr();

                    // The log line records the store, the operator and the member's mobile number.
                    // Member is non-null here because of the check above.
                    var bizContent = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[修改密码]操作,修改密码的会员号为[{Member.Mobile}]";
                    WriteBizLog(LogAction.INSERT, ModuleKeyCode.Member, bizContent);

                    await AlertDialog.ShowInfoMessage(msg);
                    // The dialog is closed with DialogResult.No after a successful change, the
                    // same result the cancel button returns.
                    await Close(DialogResult.No);
                }
                else
                {
                    var msg = result["msg"].ToStr();
                    await AlertDialog.ShowErrorMessage(msg);
                }
                    
            },
          loadingMsg: "执行中，请稍后...");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main m-row-height-full");
            builder.AddAttribute(5, CssScope);
            // Row lays out RenderMain's content in one item per row.
            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.One);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderMain);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(9, "\r\n    ");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-dialog-footer");
            builder.AddAttribute(12, CssScope);

            builder.OpenComponent<Button>(13);
            builder.AddAttribute(14, "Color", Color.Primary);
            builder.AddAttribute(15, "IsAsync", true);
            // Submit is wrapped as the click callback. With IsAsync the button reflects the
            // running task.
            builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "保存 (Enter)")));
            builder.CloseComponent();

            builder.AddMarkupContent(18, "\r\n        ");

            builder.OpenComponent<Button>(19);
            builder.AddAttribute(20, "Color", Color.Secondary);
            builder.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(async () => await Close(DialogResult.No))));
            builder.AddAttribute(22, "IsAsync", true);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "取消")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the left column, holding the member info card and the password card, and the
        /// right column holding the keyboard.
        /// </summary>
        private void RenderMain(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-left");
            builder.AddAttribute(2, CssScope);

            builder.OpenComponent<BootstrapBlazor.Components.Card>(3);
            builder.AddAttribute(4, "BodyTemplate", (RenderFragment)RenderMemberInfo);
            builder.CloseComponent();

            builder.AddMarkupContent(5, "\r\n                ");

            builder.OpenComponent<BootstrapBlazor.Components.Card>(6);
            builder.AddAttribute(7, "style", "margin-top: 1.25rem; flex: 1;");
            builder.AddAttribute(8, "BodyTemplate", (RenderFragment)RenderPasswordInputs);
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(9, "\r\n            ");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "dialog-main-right");
            builder.AddAttribute(12, CssScope);
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "keyboard-wrap");
            builder.AddAttribute(15, CssScope);
            builder.OpenComponent<IntNoKeyboardComp>(16);
            // The keyboard shows the currently selected field's value, because Password is
            // evaluated on each render. After a focus change re-renders the dialog, the keyboard
            // therefore displays the newly focused field.
            builder.AddAttribute(17, "Value", Password);
            // Keyboard edits land in the field chosen by PwdIndex through the Password setter.
            builder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Password = value; }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderMemberInfo(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MemberInfoPartComp_1>(0);
            builder.AddAttribute(1, "Member", Member);
            builder.AddAttribute(2, "Card", Card);
            builder.CloseComponent();
        }

        private void RenderPasswordInputs(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "input-wrap");
            builder.AddAttribute(2, CssScope);

            // Each input sits in its own region because RenderPasswordInput reuses sequence
            // numbers 0 to 7 on every call. Regions give each call a separate sequence space, so
            // the diffing does not confuse the three inputs.
            builder.OpenRegion(3);
            RenderPasswordInput(builder, "原密码", 0, OldPwd, value => { OldPwd = value; }, () => OldPwd);
            builder.CloseRegion();

            builder.AddMarkupContent(4, "\r\n                            ");

            builder.OpenRegion(5);
            RenderPasswordInput(builder, "新密码", 1, NewPwd, value => { NewPwd = value; }, () => NewPwd);
            builder.CloseRegion();

            builder.AddMarkupContent(6, "\r\n                            ");

            builder.OpenRegion(7);
            RenderPasswordInput(builder, "确认密码", 2, ReNewPwd, value => { ReNewPwd = value; }, () => ReNewPwd);
            builder.CloseRegion();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders one password input bound two-way to a field. It also records that field's index
        /// in PwdIndex when the input gains focus, so the keyboard then targets it.
        /// </summary>
        private void RenderPasswordInput(RenderTreeBuilder builder, string placeHolder, int pwdIndex, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<BootstrapInput<string>>(0);
            builder.AddAttribute(1, "type", "password");
            builder.AddAttribute(2, "IsTrim", true);
            builder.AddAttribute(3, "PlaceHolder", placeHolder);
            // An EventCallback created against this component re-renders the dialog after PwdIndex
            // changes, which updates the keyboard's Value.
            builder.AddAttribute(4, "Focus", EventCallback.Factory.Create(this, () => { PwdIndex = pwdIndex; }));
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            // Supplies the expression identifying the bound field, which the input component
            // expects alongside Value and ValueChanged.
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

    }
}
