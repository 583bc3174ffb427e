/*
 * Exchanges a member's card for a new card number. The user enters a password and a new card
 * number through one keyboard-bound Value. Submit then checks the member and card state,
 * DES-encrypts the password if one was given, asks for confirmation and calls the member card
 * exchange API. On a zero response status it shows the display card number and balance, writes a
 * business log, starts receipt printing in the background, reports the new card number through
 * CardChanged and closes the dialog. Otherwise it shows the response message.
 */
using System.Text;
using Microsoft.AspNetCore.Components;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Business.Utils;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    public partial class CardExchangeDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 会员
        /// </summary>
        [Parameter]
        public Model.Member Member { get; set; }
        /// <summary>
        /// 会员卡
        /// </summary>
        [Parameter]
        public MemberCard Card { get; set; }
        /// <summary>
        /// 会员卡改变
        /// </summary>
        [Parameter]
        public EventCallback<MemberCard> CardChanged { get; set; }

        public override async Task Submit()
        {
            await Invoke(async () => 
            {
                CheckOnline();
                CheckTrainingMode();

                // The null checks for Member and Card come before Card.Status is read on the next
                // lines, and only a card whose status is MemberCardStatusEnum.正常 may be exchanged.
                ThrowMsgExIF(Member == null, "会员不能为空");
                ThrowMsgExIF(Card == null, "会员卡不能为空");
                ThrowMsgExIF(Card.Status != (int)MemberCardStatusEnum.正常, "会员卡态态非法");
                ThrowMsgExIF(newCardNo.IsNullOrEmpty(), "请输入新卡号");

                // When no password is typed, an empty string is sent instead of encrypted text, so
                // the API receives either the DES cipher text or nothing.
                string desPw;
                if (!password.IsNullOrEmpty())
                {
                    desPw = DesUtils.EncryptString(password);
                }
                else
                {
                    desPw = string.Empty;
                }

                DialogResult result = await AlertDialog.ShowConfirm("确认要执行换卡操作吗？", "操作提示", true, true, Size.Small, "确认", "取消");
                if (result == DialogResult.Yes)
                {
                    MemberApi api = new MemberApi();
                    MemberCardExchangeResponse response = await api.MemberCardExchange(Member.Id, desPw, Card.CardNo, newCardNo);
                    // Status 0 is the success case; any other status only shows response.Message
                    // and leaves the dialog open for another try.
                    if (response.Status == 0)
                    {
                        // The formatted card number is used for the message and the printed
                        // ticket, while the log and CardChanged use the raw response.CardNo.
                        string cardNo = MemberBusiness.Instance.GetMemberCardNoShow(response.FaceNo, response.CardNo, response.Mobile);
                        StringBuilder str = new StringBuilder();
                        str.AppendLine("会员：" + Member.Name);
                        str.AppendLine("会员新卡号：" + cardNo);
                        str.AppendLine("卡内余额:" + response.TotalAmount.ToFixedStr(2));
                        await AlertDialog.ShowInfoMessage(str.ToString());

                        //操作日志
                        string msg = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.Worker?.Name ?? string.Empty}]执行了[会员卡换卡]操作,会员手机号为[{Member.Mobile}],更换的卡号为[{response.CardNo}]";
                        WriteBizLog(LogAction.BaseData, ModuleKeyCode.MemberCardExchange, msg, string.Empty, string.Empty, 0);

                        // Printing is started without being awaited, so the dialog reports the new
                        // card and closes without waiting for the printer.
                        _ = Task.Run(async () => 
                        {
                            await PrintHelper.PrintVipCardExchange(PrintTicketEnum.会员卡换卡, Member, cardNo, OrderUtils.ToRound(response.TotalAmount).ToString());
                        });

                        // The callback gets a new MemberCard that carries only CardNo from the
                        // response; no other card fields are filled.
                        await CardChanged.InvokeAsync(new MemberCard() { CardNo = response.CardNo });
                        await Close(DialogResult.Close);
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage(response.Message);
                    }

                }
            });
        }

        private bool showPasswordKeyboard = true;
        private string password;
        private string newCardNo;
        /// <summary>
        /// One input value serves two fields: showPasswordKeyboard decides whether reads and writes
        /// go to password or newCardNo. The focus handlers below set that flag, so the field
        /// focused last receives keyboard input.
        /// </summary>
        private string Value
        {
            get => showPasswordKeyboard ? password : newCardNo;
            set
            {
                if (showPasswordKeyboard)
                {
                    password = value;
                }
                else
                {
                    newCardNo = value;
                }
            }
        }

        Button btnSubmit;

        private async Task OnFouceForPassword()
        {
            showPasswordKeyboard = true;

            await Task.CompletedTask;
        }

        private async Task OnFouceForNewCardNo()
        {
            showPasswordKeyboard = false;

            await Task.CompletedTask;
        }
    }
}
