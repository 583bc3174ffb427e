/*
 * Runs one of four member card actions, chosen by the KeyCode parameter: loss, unloss, freeze or
 * unfreeze. KeyCode is mapped to a sign code and a button caption. Submit checks online and
 * training state, rejects an unmapped KeyCode and checks that the card's status allows the action.
 * It then DES-encrypts any password, asks the user to confirm and sends card number, password and
 * sign to MemberCardManager. After that call returns it shows a success message, writes a business
 * log keyed by KeyCode and closes the dialog.
 */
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
    public partial class CardManagerDialog : BaseDialog<DialogResult>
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
        /// 操作类型
        /// </summary>
        [Parameter]
        public ModuleKeyCode KeyCode { get; set; }

        /// <summary>
        /// sign
        /// </summary>
        private string Sign
        {
            // Maps the four card actions to the codes sent to the API: loss 3, unloss 4, freeze 5,
            // unfreeze 6. Any other KeyCode yields an empty string, which Submit rejects before
            // any request is made.
            get
            {
                string result = string.Empty;
                switch (KeyCode)
                {
                    case ModuleKeyCode.MemberCardLoss:
                        result = "3";
                        break;
                    case ModuleKeyCode.MemberCardUnLoss:
                        result = "4";
                        break;
                    case ModuleKeyCode.MemberCardFreeze:
                        result = "5";
                        break;
                    case ModuleKeyCode.MemberCardUnFreeze:
                        result = "6";
                        break;
                }   

                return result;
            }
        }

        private string BtnText
        {
            // Builds the button caption for the same four actions; any other KeyCode gives an
            // empty caption.
            get
            {
                string result = string.Empty;

                switch (KeyCode)
                {
                    case ModuleKeyCode.MemberCardLoss:
                        result = "挂失(Enter)";
                        break;
                    case ModuleKeyCode.MemberCardUnLoss:
                        result = "解挂(Enter)";
                        break;
                    case ModuleKeyCode.MemberCardFreeze:
                        result = "冻结(Enter)";
                        break;
                    case ModuleKeyCode.MemberCardUnFreeze:
                        result = "解冻(Enter)";
                        break;
                }

                return result;
            }
        }


        public override async Task Submit()
        {
            await Invoke(async () => 
            {
                CheckOnline();

                CheckTrainingMode();

                string sign = Sign;
                // The message includes KeyCode so an unsupported action can be identified from the
                // prompt.
                ThrowMsgExIF(sign.IsNullOrEmpty(), "操作类型不对，当前操作:" + KeyCode.ToString());

                // Runs after the sign check, so CheckParam only ever receives one of the four
                // codes.
                CheckParam(sign);

                // Without a password the API gets an empty string instead of cipher text.
                string desPw = string.Empty;
                if (!password.IsNullOrEmpty())
                {
                    desPw = DesUtils.EncryptString(password);
                }

                DialogResult result = await AlertDialog.ShowConfirm("确认要执行当前操作吗？", "操作提示", true, true, Size.Small, "确认", "取消");
                if (result == DialogResult.Yes)
                {
                    await new MemberApi().MemberCardManager(Card.CardNo, desPw, sign);

                    await AlertDialog.ShowInfoMessage("操作成功");

                    //操作日志
                    string msg = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[{KeyCode.ToString()}]操作,会员手机号为[{Member.Mobile}],会员卡号为[{Card.CardNo}]";
                    WriteBizLog(LogAction.BaseData, KeyCode, msg, string.Empty, string.Empty, 0);

                    await Close(DialogResult.Close);
                }
            });
        }

        /// <summary>
        /// Applies status rules per action. Unfreeze (6) accepts 正常 or 冻结, and unloss (4) accepts
        /// 正常 or 挂失. Loss (3) and freeze (5) fall to the default case and need 正常. For example,
        /// KeyCode MemberCardFreeze gives sign 5, so a card that is already 冻结 fails, with its
        /// StatusDesc in the message.
        /// </summary>
        private void CheckParam(string sign)
        {
            // Member and Card are checked for null before Card.Status is read in the switch below.
            ThrowMsgExIF(Member == null, "会员不能为空");
            ThrowMsgExIF(Card == null, "会员卡不能为空");
            switch (sign)
            {
                case "6":
                    ThrowMsgExIF(Card.Status != (int)MemberCardStatusEnum.正常 && Card.Status != (int)MemberCardStatusEnum.冻结, "会员卡状态非法,当前状态为" + Card.StatusDesc);
                    break;
                case "4":
                    ThrowMsgExIF(Card.Status != (int)MemberCardStatusEnum.正常 && Card.Status != (int)MemberCardStatusEnum.挂失, "会员卡状态非法,当前状态为" + Card.StatusDesc);
                    break;
                default:
                    ThrowMsgExIF(Card.Status != (int)MemberCardStatusEnum.正常, "会员卡状态非法,当前状态为" + Card.StatusDesc);
                    break;
            }
        }


        /// <summary>
        /// Holds the typed password; Submit encrypts it only when it is not empty.
        /// </summary>
        private string password;
    }
}
