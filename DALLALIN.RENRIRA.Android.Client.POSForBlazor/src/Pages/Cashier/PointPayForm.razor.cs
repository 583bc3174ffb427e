/*
 * Runs a dialog that pays part of an order's balance with member points. On start it works out a
 * percent exchange rate from two MEMBER system settings, then fills the points field with the
 * smaller of two values: the member's total points, or the points that would cover the balance.
 * Typing in the points field, the Enter key and save all check those limits again. Save then runs
 * a password or no-password check, encrypts a credential, closes the dialog and passes the points,
 * amount, rate, URL-encoded password and a no-password flag to the parent through
 * OnAcceptButtonClick.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System.Web;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class PointPayForm
    {
        [Parameter]
        public OrderObject? orderObject { get; set; }
        [Parameter]
        public decimal blance { get; set; }

        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptButtonClick { get; set; }

        /// <summary>
        /// Holds the money value of 100 points. It stays zero when either setting is missing or the
        /// points setting is not positive, and BeforeSave then refuses to pay.
        /// </summary>
        private decimal exchangeRate;
        private bool btnDisabled;
        private BootstrapInput<string> pointInput = default!;
        private BootstrapInput<string> pwdInput = default!;

        private string blanceText = string.Empty;
        private string amountText = string.Empty;
        private string rateText = string.Empty;
        private string pointText = string.Empty;
        private string pwdText = string.Empty;
        private List<LineSystemSet> systemSets = BusinessDataCache.Cache.SystemSetting;
        private Model.Member? member = new Model.Member();

        protected override async Task OnInitializedAsync()
        {
            member = orderObject?.Member;
            string? pointConsumeValue = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "pointConsumeValue");
            string? pointConsumeMoneyValue = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "pointConsumeMoneyValue");
            if (!string.IsNullOrEmpty(pointConsumeValue) && !string.IsNullOrEmpty(pointConsumeMoneyValue))
            {
                decimal point = TryConvertUtil.ToDecimal(pointConsumeValue);
                if (point > 0)
                {
                    decimal money = TryConvertUtil.ToDecimal(pointConsumeMoneyValue);
                    // Example: 100 points worth 1 in money gives 1 / 100 * 100 = 1, shown as "1%".
                    exchangeRate = OrderBusiness.ToRound(money / point * 100, 2);
                    rateText = string.Format("{0}%", exchangeRate);
                }
            }
            await BindUi();
            await base.OnInitializedAsync();
        }

        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// 注册快捷键
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            // 注册快捷键
            AddShortcutKey(new Dictionary<string, Func<Task>>()
            {
                { BusinessConsts.CLOSE_KEY, () => InvokeAsync(async () => {
                    await Close(DialogResult.Close);
                })}
            });

            // 注册回车键
            AddEnterKey(async () =>
            {
                // Enter follows the same path as the save button. The re-render goes through
                // InvokeAsync so it runs on the component's dispatcher.
                await OnButtonSaveClick();
                await InvokeAsync(StateHasChanged);
            });
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // This runs after every render, not only the first, so the points text is selected
            // again each time the dialog redraws.
            await pointInput.SelectAllTextAsync();
        }

        public async Task BindUi()
        {
            // member comes from orderObject in OnInitializedAsync, so with no member on the order
            // the dialog shows an error and closes before any amount is worked out.
            if (member == null)
            {
                await AlertDialog.ShowErrorMessage("请先刷会员");
                await Close(DialogResult.Close);
                return;
            }
            blanceText = blance.ToString();
            // Example: a balance of 25 at rate 1 gives a maximum of 2500 points, so a member
            // holding 1800 points gets 1800 prefilled.
            decimal maxPoint = CalculateMaxPoint(TryConvertUtil.ToDecimal(blanceText, decimal.Zero), exchangeRate);
            if (maxPoint < member.TotalPoint)
            {
                pointText = maxPoint.ToString();
            }
            else
            {
                pointText = member.TotalPoint.ToString();
            }
            await OnPointValueChange(pointText);
        }

        /// <summary>
        /// 积分输入监听
        /// </summary>
        private async Task OnPointValueChange(string value)
        {
            if (member == null)
            {
                amountText = string.Empty;
                await AlertDialog.ShowErrorMessage("会员不存在");
            }
            decimal point = TryConvertUtil.ToDecimal(value);
            decimal maxPoint = CalculateMaxPoint(TryConvertUtil.ToDecimal(blanceText), exchangeRate);
            // Too many points resets the text to the limit and returns without updating
            // amountText, so the amount shown still belongs to the last accepted value.
            if (point > maxPoint)
            {
                pointText = maxPoint.ToString();
                await pointInput.SelectAllTextAsync();
                await AlertDialog.ShowErrorMessage(string.Format("最大支付积分:{0}", maxPoint));
                return;
            }
            // The comparison with a nullable value is false when member is null, so this branch
            // needs a member.
            if (point > member?.TotalPoint)
            {
                pointText = member.TotalPoint.ToString();
                await pointInput.SelectAllTextAsync();
                await AlertDialog.ShowErrorMessage(string.Format("会员剩余积分:{0}", member.TotalPoint));
                return;
            }
            decimal amount = CalculateAmount(point, exchangeRate);
            amountText = amount.ToString();
        }

        //最大支付积分
        private decimal CalculateMaxPoint(decimal balance, decimal rate)
        {
            if (rate != decimal.Zero && balance > decimal.Zero)
            {
                // rate is a percent, so the balance is divided by rate / 100. The result is
                // rounded to two decimals and can therefore be a fractional point count.
                return OrderBusiness.ToRound(balance / (rate / 100), 2);
            }
            return decimal.Zero;
        }

        //兑换金额
        private decimal CalculateAmount(decimal point, decimal rate)
        {
            if (point > decimal.Zero)
            {
                // Example: 2500 points at rate 1 gives 2500 * 1 / 100 = 25.
                return OrderBusiness.ToRound((point * rate) / 100, 2);
            }
            return decimal.Zero;
        }

        private async Task<bool> BeforeSave()
        {
            if (member == null)
            {
                await pointInput.SelectAllTextAsync();
                await AlertDialog.ShowErrorMessage("会员不能为空");
                return false;
            }

            if (exchangeRate == decimal.Zero)
            {
                await pointInput.SelectAllTextAsync();
                await AlertDialog.ShowErrorMessage("兑换比率不能为空");
                return false;
            }

            // These checks repeat those in OnPointValueChange, so save stops on any point value
            // that is not positive, above the balance limit, or above the member's points.
            decimal point = TryConvertUtil.ToDecimal(pointText);
            if (point <= decimal.Zero)
            {
                await pointInput.SelectAllTextAsync();
                await AlertDialog.ShowErrorMessage("支付积分必须大于零");
                return false;
            }

            // 判断是否是练习模式
            CheckTrainingMode();

            decimal maxPoint = CalculateMaxPoint(TryConvertUtil.ToDecimal(blanceText, decimal.Zero), exchangeRate);
            if (point > maxPoint)
            {
                pointText = maxPoint.ToString();
                await pointInput.SelectAllTextAsync();
                await AlertDialog.ShowErrorMessage(string.Format("最大支付积分:{0}", maxPoint));
                return false;
            }
            if (point > member?.TotalPoint)
            {
                pointText = member.TotalPoint.ToString();
                await pointInput.SelectAllTextAsync();
                await AlertDialog.ShowErrorMessage(string.Format("会员剩余积分:{0}", member.TotalPoint));
                return false;
            }
            // A typed password skips the no-password check. OnButtonSaveClick later encrypts it
            // with DES instead.
            if (!string.IsNullOrEmpty(pwdText))
            {
                return true;
            }
            if (!await CheckNP(point))
            {
                return false;
            }
            return true;
        }

        private async Task<bool> CheckNP(decimal exchangePoint)
        {
            bool success = false;
            string msg = "";

            //储值卡、次数卡 支持免密，不需要密码
            if (member?.JudgeCardType == 2)
            {
                // For card type 2 the check goes on only when noPasswordFlag is "1". Otherwise
                // focus moves to the password field and the method returns false with no message.
                string? flag = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "noPasswordFlag");
                //充值卡允许不需要密码支付
                if (!string.IsNullOrEmpty(flag) && flag.Equals("1"))
                {
                    success = true;
                }
                else
                {
                    await pwdInput.FocusAsync();
                    return false;
                }
            }
            // The amount is compared with the member's no-password limit. IsNoPwd of 0 or an
            // amount above NpAmount asks for a password; anything else passes.
            decimal amount = CalculateAmount(exchangePoint, exchangeRate);
            //判断是否免密
            if (member?.IsNoPwd == 0)
            {
                success = false;
                msg = "请输入支付密码";
            }
            else if (amount > member?.NpAmount)
            {
                success = false;
                msg = "支付金额大于免密金额，请输入支付密码";
            }
            else
            {
                success = true;
            }
            // On failure the password field gets focus, so the next Enter submits with the typed
            // password and skips this check.
            if (!success)
            {
                await pwdInput.FocusAsync();
                await AlertDialog.ShowErrorMessage(msg);
            }
            return success;
        }

        private async Task OnButtonSaveClick()
        {
            try
            {
                if (!await BeforeSave())
                {
                    return;
                }
                // The button is disabled only after validation passes, and it is enabled again
                // only in the catch block.
                btnDisabled = true;
                decimal exchangePoint = TryConvertUtil.ToDecimal(pointText);
                decimal amount = CalculateAmount(exchangePoint, exchangeRate);
                bool isNoPwd = false;
                string password = pwdText;
                if (string.IsNullOrEmpty(password))
                {
                    // With no password, the payment is marked no-password and the point count
                    // times 100 is encrypted with RSA instead. For example, 2500 points gives the
                    // text "250000".
                    isNoPwd = true;
                    password = RSAFromPkcs8.encryptData(((exchangePoint * 100).ToString()), "MIGfMA0GCSsCILm7SFKRVUSZF9UOKWWEtAEEfQFdTCNObyC0ZS6V8WFjAr18eDbZ63nvetut8N8op+biaL7clBLxU7nWvCcehT0VuLhLf8P+0mk7SYZ9a5TX+8dmNsv1EOQgWtjF4sEVxBTv5JnMBQxCLLIA9cqMycAU0xur6TJ/ZDdlv5aulCVHsdYZKE/06bSFA7pCCaF+QwmTBOISHSGG", "UTF-8");
                }
                else
                {
                    // A typed password is encrypted with DesUtils, and the no-password flag stays
                    // false.
                    password = DesUtils.EncryptString(password);
                }
                //关闭当前窗口
                await Close(DialogResult.Close);
                //执行支付
                await OnAcceptButtonClick.InvokeAsync(new TransparentEventArgs(TransparentAction.PointPayFormClose, null,
                    new Tuple<decimal, decimal, decimal, string, bool>(exchangePoint, amount, exchangeRate, HttpUtility.UrlEncode(password), isNoPwd)));
            }
            catch (Exception ex)
            {
                // Any exception, including one from closing the dialog or from the parent's
                // callback, enables the button again, shows a generic error and logs the
                // exception.
                btnDisabled = false;
                await AlertDialog.ShowErrorMessage("操作异常");
                LogUtil.Error(ex, "操作异常");
            }
        }
    }
}
