/*
 * Shows the refund figures for a member card, collects a password and, once the user confirms,
 * submits the card refund. BuildRenderTree lays out a main row and a footer with two buttons.
 * BuildMainContent and BuildAmountBody fill the main row, and AddInfoRow writes each amount line.
 * All three password inputs read and write the one password field, so a change from any of them
 * reaches the others on the next render. Submit checks state and asks for confirmation. It then
 * calls MemberBusiness.Instance.CardRefund, writes a business log, shows the refund, closes the
 * dialog and starts printing without waiting for it.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    /// <summary>
    ///  会员卡退卡
    /// </summary>
    public class CardRefundDialog : BaseDialog<DialogResult>
    {
        /// <summary>样式作用域</summary>
        private const string CssScope = "b-1cevq6al28";

        /// <summary>会员</summary>
        [Parameter] public Model.Member Member { get; set; }
        /// <summary>当前卡</summary>
        [Parameter] public MemberCard Card { get; set; }
        /// <summary>退卡检核结果</summary>
        [Parameter] public MemberCardCancelCheckResponse Data { get; set; }

        /// <summary>
        /// Holds the password for the refund. It starts as null, is set only through the
        /// ValueChanged callbacks below, and is passed unchanged to CardRefund.
        /// </summary>
        private string password;

        /// <summary>
        /// 界面
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers must stay fixed for each source position so the renderer can match
            // frames between renders. Numbers 9–89 are used by the fragments that are passed into
            // Row and Card, which is why this method jumps from 8 to 90.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            // The two-argument AddAttribute adds a valueless attribute that carries the scope
            // marker. The CSS scoped to this dialog matches on that marker.
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main m-row-height-full");
            builder.AddAttribute(5, CssScope);
            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.One);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildMainContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(90, "\r\n    ");
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "m-dialog-footer");
            builder.AddAttribute(93, CssScope);
            builder.OpenComponent<Button>(94);
            builder.AddAttribute(95, "Color", Color.Primary);
            // IsAsync makes the button wait for Submit's task, so it stays busy while the refund
            // runs.
            builder.AddAttribute(96, "IsAsync", true);
            builder.AddAttribute(97, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(98, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(99, "退卡余额(Enter)")));
            builder.CloseComponent();
            builder.AddMarkupContent(100, "\r\n        ");
            builder.OpenComponent<Button>(101);
            builder.AddAttribute(102, "Color", Color.Secondary);
            // Cancel closes with DialogResult.Close. A successful refund also closes with Close,
            // so the caller cannot tell the two apart by result alone.
            builder.AddAttribute(103, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Close(DialogResult.Close)));
            builder.AddAttribute(104, "IsAsync", true);
            builder.AddAttribute(105, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(106, "取消")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 主体：左侧金额与提示，右侧会员信息与键盘
        /// </summary>
        private void BuildMainContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "dialog-main-left");
            builder.AddAttribute(11, CssScope);
            // The type is fully qualified because, inside this class, the bare name Card refers to
            // the MemberCard property and not to the BootstrapBlazor component.
            builder.OpenComponent<BootstrapBlazor.Components.Card>(12);
            builder.AddAttribute(13, "BodyTemplate", (RenderFragment)BuildAmountBody);
            builder.CloseComponent();
            builder.AddMarkupContent(65, "\r\n                ");
            builder.OpenComponent<BootstrapBlazor.Components.Card>(66);
            builder.AddAttribute(67, "style", "margin-top: 1rem;");
            // The notice says that gifted balance is not refunded and a fee may be charged. The
            // scope marker is written into the raw markup so that scoped styles still apply to it.
            builder.AddAttribute(68, "BodyTemplate", (RenderFragment)(body => body.AddMarkupContent(69,
                $"<div class=\"tips\" {CssScope}><p {CssScope}>温馨提示：</p>\r\n                            <p {CssScope}>退卡余额操作赠送余额不会退还给会员，并有可能收取部分手续费，请告知会员！</p></div>")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(70, "\r\n            ");
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "dialog-main-right");
            builder.AddAttribute(73, CssScope);
            builder.OpenComponent<BootstrapBlazor.Components.Card>(74);
            builder.AddAttribute(75, "BodyTemplate", (RenderFragment)(body =>
            {
                // The member panel gets the same Member and Card parameters that were passed to
                // the dialog.
                body.OpenComponent<MemberInfoPartComp_1>(76);
                body.AddAttribute(77, "Member", Member);
                body.AddAttribute(78, "Card", Card);
                body.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(79, "\r\n                ");
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "keyboard-wrap");
            builder.AddAttribute(82, CssScope);
            // The keypad and the key input both write into password. Each callback re-renders the
            // dialog, which pushes the new value to the other input and to the readonly password
            // box.
            builder.OpenComponent<IntNoKeyboardComp>(83);
            builder.AddAttribute(84, "Value", password);
            builder.AddAttribute(85, "ValueChanged", EventCallback.Factory.Create<string>(this, value => password = value));
            builder.CloseComponent();
            builder.AddMarkupContent(86, "\r\n                    ");
            builder.OpenComponent<KeyInputComp>(87);
            builder.AddAttribute(88, "Value", password);
            builder.AddAttribute(89, "ValueChanged", EventCallback.Factory.Create<string>(this, value => password = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 金额明细与密码输入
        /// </summary>
        private void BuildAmountBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "info-main");
            builder.AddAttribute(16, CssScope);
            // Data and Card are read here without null checks, so both must be set before the
            // first render. The null checks in Submit run only later, on click.
            AddInfoRow(builder, 17, "实收金额：", Data.GlobalAmount);
            builder.AddMarkupContent(24, "\r\n                            ");
            builder.OpenComponent<Divider>(25);
            builder.CloseComponent();
            builder.AddMarkupContent(26, "\r\n                            ");
            // The gifted amount comes from the card itself, while the other three rows come from
            // the check response in Data.
            AddInfoRow(builder, 27, "赠送金额：", Card.GiftAmount);
            builder.AddMarkupContent(34, "\r\n                            ");
            builder.OpenComponent<Divider>(35);
            builder.CloseComponent();
            builder.AddMarkupContent(36, "\r\n                            ");
            AddInfoRow(builder, 37, "扣款金额：", Data.DeductionAmount);
            builder.AddMarkupContent(44, "\r\n                            ");
            builder.OpenComponent<Divider>(45);
            builder.CloseComponent();
            builder.AddMarkupContent(46, "\r\n                            ");
            // The refund row is the only one given a style. Its value is red.
            AddInfoRow(builder, 47, "退款金额：", Data.RefundAmount, "color: red;");
            builder.AddMarkupContent(55, "\r\n                            ");
            builder.OpenComponent<Divider>(56);
            builder.CloseComponent();
            builder.AddMarkupContent(57, "\r\n                            ");
            builder.OpenComponent<BootstrapInput<string>>(58);
            // The box is readonly, so only the keypad and the key input below can change the
            // password. The box just shows it masked.
            builder.AddAttribute(59, "Readonly", true);
            builder.AddAttribute(60, "type", "password");
            builder.AddAttribute(61, "PlaceHolder", "请输入密码");
            builder.AddAttribute(62, "Value", password);
            builder.AddAttribute(63, "ValueChanged", EventCallback.Factory.Create<string>(this, value => password = value));
            // ValueExpression tells BootstrapInput which field its value is bound to, alongside
            // Value and ValueChanged.
            builder.AddAttribute(64, "ValueExpression", (Expression<Func<string>>)(() => password));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// 金额行
        /// </summary>
        private static void AddInfoRow(RenderTreeBuilder builder, int sequence, string label, decimal amount, string valueStyle = null)
        {
            // OpenRegion gives this helper its own sequence space, so its inner numbers 0–7 cannot
            // clash with the caller's. Each caller passes one sequence (17, 27, 37, 47) and leaves
            // a gap after it.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "info-row");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, $"<label {CssScope}>{label}</label>\r\n                                ");
            builder.OpenElement(4, "span");
            // Sequence 5 is emitted only when a style is given. Skipping it is allowed because
            // sequences only need to increase within the region.
            if (valueStyle != null) builder.AddAttribute(5, "style", valueStyle);
            builder.AddAttribute(6, CssScope);
            builder.AddContent(7, amount.ToFixed(2));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 确认操作
        /// </summary>
        public override async Task Submit()
        {
            // The checks run in this order. The null check on Card comes before the read of
            // Card.Status.
            await Invoke(async () => {
                CheckOnline();
                CheckTrainingMode();
                ThrowMsgExIF(Member == null, "会员不能为空");
                ThrowMsgExIF(Card == null, "会员卡不能为空");
                ThrowMsgExIF(Card.Status != (int)MemberCardStatusEnum.正常, "会员卡态态非法");
                // Only a Yes answer goes on to the refund. Any other answer leaves the dialog open
                // and nothing is sent.
                if (await AlertDialog.ShowConfirm("确认要执行退卡操作吗？", "操作提示", true, true) == DialogResult.Yes)
                {
                    // The amount shown and printed after success is RefundMoney from this
                    // response, not Data.RefundAmount from the check.
                    var refund = await MemberBusiness.Instance.CardRefund(Member, Card, password);
                    // If no worker is set, the log shows empty brackets in place of the name.
                    string _content = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.Worker?.Name ?? string.Empty}]执行了[会员卡退卡]操作,会员手机号为[{Member.Mobile}],退卡卡号为[{Card.CardNo}]";
                    WriteBizLog(LogAction.Add, ModuleKeyCode.CM_002_03, _content);
                    await AlertDialog.ShowInfoMessage($"操作成功，应退款：{refund.RefundMoney}");
                    // The dialog closes before printing starts.
                    await Close(DialogResult.Close);
                    // Printing runs on Task.Run and is not awaited, so Submit completes without
                    // waiting for the print, and exceptions raised while printing do not reach it.
                    _ = Task.Run(async () => {
                        await PrintHelper.PrintVipCardRefund(PrintTicketEnum.会员卡退卡, Member, Card.CardNo, refund.RefundMoney.ToString());
                    });
                }
            });
        }
    }
}
