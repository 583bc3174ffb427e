/*
 * Dialog that turns a member's points into stored value. It reads the point-to-money ratio from
 * the cached system settings when it opens. It recalculates the points to use and the money they
 * give whenever the entry or the fixed/percentage mode changes. On submit it validates, handles
 * the password or no-password path, asks for confirmation and calls the member API. It then shows
 * and logs the server's result, starts a background print and closes. The fields pointValue,
 * exchangePoint and exchangeMoney carry the figures between these steps.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using System.Text;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    public partial class PointExchangeAmountDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 会员
        /// </summary>
        [Parameter]
        public DALLALIN.RENRIRA.Android.Model.Member Member { get; set; }
        /// <summary>
        /// 会员卡
        /// </summary>
        [Parameter]
        public DALLALIN.RENRIRA.Android.Model.MemberCard Card { get; set; }

        /// <summary>
        /// When true, keyboard input goes to the password instead of the point entry.
        /// </summary>
        private bool showPasswordKeyboard = false;

        private string placeHolder = "请输入兑换积分";
        private string password = string.Empty;

        /// <summary>
        /// Null means nothing has been entered. In percentage mode this holds the percent, not a
        /// point count.
        /// </summary>
        private decimal? pointValue;

        private IEnumerable<SelectedItem> radioItems;
        private SelectedItem selectedRadioItem;

        private string PointValue
        {
            get => pointValue.HasValue ? pointValue.Value.ToKeepStr() : string.Empty;
            set
            {
                // Blank input clears the value. Text that fails to parse keeps the previous value,
                // but the exchange figures are recalculated either way.
                if (value.IsNullOrWhiteSpace())
                    pointValue = null;
                else
                {
                    if (decimal.TryParse(value, out var _point))
                        pointValue = _point.ToKeep();
                }
                PointValueChanged();
            }
        }

        private string KeyboardInput
        {
            // Routes the one on-screen keyboard to whichever field is active, so password digits
            // and point digits never mix.
            get => showPasswordKeyboard ? password : PointValue;
            set
            {
                if (showPasswordKeyboard)
                    password = value;
                else
                    PointValue = value;
            }
        }

        #region 兑换比例

        decimal pointSetValue = 0;//积分兑换比例
        decimal moneySetValue = 0;//金额兑换比例

        decimal exchangePoint = 0;//兑换的积分
        decimal exchangeMoney = 0;//兑换的价值

        string ExchangePercent
        {
            get
            {
                // A zero point ratio would divide by zero, so 0% is shown instead.
                if (pointSetValue == 0) return "0%";
                // Example: moneySetValue 1 and pointSetValue 100 give 1 * 100 / 100 = 1, formatted
                // to two decimals with a percent sign.
                return ((moneySetValue * 100 / pointSetValue).ToFixedStr(2)) + "%";
            }
        }

        #endregion

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            radioItems = new SelectedItem[]
            {
                new SelectedItem("0","使用固定积分"),
                new SelectedItem("1", "使用剩余积分百分比")
            };
            // The ratios are read once, when the dialog opens, and every later calculation uses
            // these fields.
            GetPointAndMoneyValue();
        }

        private void GetPointAndMoneyValue()
        {
            var list = BusinessDataCache.Cache.SystemSetting;

            var pointItem = list.Find(x => x.SetKey.Equals("pointConsumeValue"));//储值兑换积分比例
            var moneyItem = list.Find(x => x.SetKey.Equals("pointConsumeMoneyValue"));//兑换储值比例

            // A missing setting falls back to "0". ExchangePercent, PointValueChanged and Submit
            // each treat that as a zero ratio.
            pointSetValue = (pointItem?.SetValue ?? "0").ToDecimal();
            moneySetValue = (moneyItem?.SetValue ?? "0").ToDecimal();
        }

        private Task OnRadioItemChanged(IEnumerable<SelectedItem> values, SelectedItem val)
        {
            // Clearing the entry also runs PointValueChanged through the setter. The zeroing below
            // makes sure no figure from the previous mode is left over.
            PointValue = string.Empty;
            placeHolder = val?.Value == "0"
                ? "请输入兑换积分"
                : "请输入兑换积分比例";

            exchangePoint = exchangeMoney=0;
            return Task.CompletedTask;
        }

        private void PointValueChanged()
        {
            // When no radio item is selected, the fixed-points mode "0" is used.
            if ((selectedRadioItem?.Value ?? "0") == "0")
                exchangePoint = pointValue.GetValueOrDefault();
            else
                exchangePoint = (((Member?.TotalPoint ?? 0) * pointValue.GetValueOrDefault() / 100)).ToFixed(2);

            // Caps the points at the member's balance, so a fixed entry of 800 against 500 points
            // becomes 500.
            exchangePoint = Math.Min(exchangePoint, Member?.TotalPoint ?? 0);

            // Example: 100 points with moneySetValue 1 and pointSetValue 100 give 100 * 1 / 100 =
            // 1.00 in stored value.
            exchangeMoney = pointSetValue == 0 ? 0 : (exchangePoint * moneySetValue / pointSetValue).ToFixed(2);

        }

        /// <summary>
        /// 免密签账 true为免密 false为需要密码
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CheckNP()
        {
            // Returns whether the exchange may go ahead without a password. A card with
            // JudgeCardType 2 is refused at once unless the "noPasswordFlag" setting is "1". After
            // that, any member whose IsNoPwd is 0 is refused. Each refusal shows an error message
            // first.
            bool result = true;
            string errorMsg = "";

            //背书会员卡判断
            if (Member.JudgeCardType == 2)
            {
                //是否开启会员卡无密码消费
                var noPasswordFlag = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "noPasswordFlag");

                if (!string.IsNullOrEmpty(noPasswordFlag) && noPasswordFlag.Equals("1"))
                {
                    result = true;
                }
                else
                {
                    //背书会员卡支付必须输入密码
                    await AlertDialog.ShowErrorMessage("请输入支付密码");
                    return false;
                }
            }
            //手机验证码流程
            if (Member.IsNoPwd == 0)
            {
                result = false;
                errorMsg = "请输入支付密码";
            }
            if (!result)
            {
                await AlertDialog.ShowErrorMessage(errorMsg);
            }
            return result;
        }

        public override async Task Submit()
        {
            await Invoke(
                async () =>
                {
                    // These guards run before anything is sent. Card is checked for null before
                    // its Status is read.
                    CheckOnline();
                    CheckTrainingMode();
                    ThrowMsgExIF(Member == null, "会员不能为空");
                    ThrowMsgExIF(Card == null, "无会员卡不能进行操作");
                    ThrowMsgExIF(Card.Status != (int)MemberCardStatusEnum.正常, "会员卡态态非法");

                    ThrowMsgExIF(pointSetValue == 0||moneySetValue==0, $"兑换比率不能为0");
                    // This also rejects an empty entry, or a ratio small enough that the money
                    // rounds to 0.
                    ThrowMsgExIF(exchangePoint <= 0 || exchangeMoney <= 0, $"兑换积分或兑换金额不能为0");
                    ThrowMsgExIF(exchangePoint> (Member?.TotalPoint??0), $"剩余积分不够");

                    var pwdDes = password;
                    var isNoPwd = 0;
                    // A typed password is DES-encrypted. Without one, CheckNP must allow the
                    // no-password path.
                    if (!pwdDes.IsNullOrEmpty())
                    {
                        pwdDes = DesUtils.EncryptString(pwdDes);
                    }
                    else
                    {
                        if(!await CheckNP())
                        {
                            return;
                        }
                        isNoPwd = 1;
                        // In the no-password path, the point value text is RSA-encrypted with the
                        // embedded public key and goes in the password argument, and isNoPwd is 1.
                        pwdDes = DALLALIN.RENRIRA.Android.Common.RSAFromPkcs8.encryptData(pointValue.ToString(), "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCbDALFcsZ4HY4W6SFnMp54wSkI38bykero6P3wn+yypS7icSRxE1yFvXlhsU4GzQbRm6W+7xc9TVA7s9DA+3vkVrj7IKRsVxcL4rFVhWXt2XyYTYmWZKJI2zoVafQF1qeo6QO/CIkdt3zyyXYCggKSCX/65yFYD3gTYbN+QyiFBQIDAQAB", "UTF-8");
                    }
                    var content = $"确认使用{exchangePoint}积分兑换储值";
                    if (await AlertDialog.ShowConfirm(content)==DialogResult.Yes)
                    {
                        var type=(selectedRadioItem?.Value ?? "0").ToInt();
                        // Fixed mode sends the capped point count with type 0. Percentage mode
                        // sends the raw percent with type 1.
                        var response = await new MemberApi().MemberGiftExchangeAmount(Card.CardNo, pwdDes, type == 0 ? exchangePoint : pointValue.GetValueOrDefault(), type, string.Empty, isNoPwd);

                        StringBuilder successSb = new StringBuilder();
                        successSb.AppendLine($"会员：{Member.Name}");
                        // The message shows the server's ShouldPoint and ShouldAmount rather than
                        // the local estimate.
                        successSb.AppendLine($"使用积分:{response.ShouldPoint}");
                        successSb.AppendLine($"兑换金额:{response.ShouldAmount}");

                        await AlertDialog.ShowInfoMessage(successSb.ToString());

                        var bizLog = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[兑换储值]操作,会员号为[{this.Member.Mobile}],使用积分为[{response.ShouldPoint}],兑换金额为[{response.ShouldAmount}]";
                        WriteBizLog(LogAction.营销, ModuleKeyCode.KC000360, bizLog);

                        // The print is not awaited, so the dialog closes while printing may still
                        // run, and print errors do not reach Invoke.
                        _ = Task.Run(async () =>
                        {
                            await DALLALIN.RENRIRA.Android.Business.PrintHelper.PrintVipRechargeAmount(PrintTicketEnum.会员兑换储值, response, selectedRadioItem.Text, ExchangePercent, Member);
                        });
                        await Close(DialogResult.Close);
                    }
                }
                );
        }
    }
}
