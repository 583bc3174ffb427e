/*
 * Runs a cashier dialog that takes payment from a gift card against a fixed amount due, and
 * reports the outcome to the caller through OnAcceptClick. Control starts in OnInitializedAsync,
 * which rejects missing order or payment numbers and non-positive amounts. Each confirm, from the
 * button, the Enter key or a card read, goes through OnAccept, which calls BeforeAccept to
 * validate the amount and card and then submits a consume check. BeforeAccept either looks the
 * card up through QueryGiftCardInfo, offering activation if needed, or checks the balance of an
 * already loaded card. It records its outcome in the shared PaymentVerify and isNp flags, and a
 * password card needs a second confirm once the password is typed.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web;
using static Android.Content.ClipData;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{ 
    /// <summary>
    /// Builds its markup in code rather than in Razor, so every visible field is a private field
    /// read during rendering and changed by the validation methods.
    /// </summary>
    public class GiftCardPayForm : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        /// <summary>
        /// 当前界面展示索引
        /// </summary>
        private int showIndex = 1;
        /// <summary>
        /// 当前支付金额
        /// </summary>
        private string currentPayText = string.Empty;
        /// <summary>
        /// 支付码
        /// </summary>
        private string payCodeText = string.Empty;
        /// <summary>
        /// 支付密码
        /// </summary>
        private string pwdPlaceHoder = "请输入6位密码";
        /// <summary>
        /// Cleared by RefreshUi each time a card is loaded, so a password typed for an earlier card
        /// is never sent with a new one.
        /// </summary>
        private string pwdText = string.Empty;
        /// <summary>
        /// 提示语
        /// </summary>
        private string payInfo = "请输入密码";
        /// <summary>
        /// 背景色块
        /// </summary>
        private string backColor = "#eee";
        /// <summary>
        /// Set at the start of an accept and cleared when validation or submission fails, so a
        /// second Enter or click during a submission is rejected with a warning.
        /// </summary>
        private bool paying { get; set; }

        /// <summary>
        /// 当前礼品卡
        /// </summary>
        private GiftCard giftCard;
        /// <summary>
        /// 现付输入框
        /// </summary>
        private BootstrapInput<string> currentPayInput;
        /// <summary>
        /// 付款码输入框
        /// </summary>
        private BootstrapInput<string> payCodeInput;

        #region [支付参数]
        /// <summary>
        /// Overwritten on each submission with the original number plus a suffix; the original is
        /// kept in payNoOri.
        /// </summary>
        [Parameter]
        public string payNo { get; set; }
        [Parameter]
        public List<string> cardList { get; set; }
        [Parameter]
        public decimal payAmount { get; set; }
        [Parameter]
        public string busNo { get; set; }
        /// <summary>
        /// Card numbers already used on this order; QueryGiftCardInfo rejects a looked-up card
        /// whose CardNo is in this list.
        /// </summary>
        [Parameter]
        public List<string>? usedCardList { get; set; }
        /// <summary>
        /// Receives Success with the submitted GiftCardPayEntity after a passed consume check, or
        /// Canel with a null payload when the dialog cancels.
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }
        #endregion

        #region [界面]
        /// <summary>
        /// Sequence numbers restart at zero inside each RenderFragment lambda because every lambda
        /// writes to its own builder. Both the card panel and the pay-code panel are always emitted
        /// and only hidden by CSS, so the input references captured here remain usable while their
        /// panel is hidden.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main m-form");

            //应付、现付
            builder.OpenComponent<Row>(4);
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.One);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenElement(0, "div");
                row.AddAttribute(1, "class", "m-form-item");
                row.AddMarkupContent(2, "<div class=\"m-form-label\">应付：</div>");
                row.OpenElement(3, "div");
                row.AddAttribute(4, "class", "m-form-value");
                row.AddAttribute(5, "style", "font-size: 2rem; color: red;");
                row.AddContent(6, payAmount);
                row.CloseElement();
                row.CloseElement();

                row.OpenElement(7, "div");
                row.AddAttribute(8, "class", "m-form-item");
                row.AddMarkupContent(9, "<div class=\"m-form-label\">现付：</div>");
                row.OpenComponent<BootstrapInput<string>>(10);
                row.AddAttribute(11, "style", "font-size: 1.2rem; color: red;");
                // Focusing this input sets index 0, so the on-screen keypad then edits the
                // current-pay amount through currentSelect.
                row.AddAttribute(12, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, () => { index = 0; }));
                row.AddAttribute(13, "Value", currentPayText);
                row.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { currentPayText = value; }));
                row.AddAttribute(15, "ValueExpression", (Expression<Func<string>>)(() => currentPayText));
                row.AddComponentReferenceCapture(16, component => { currentPayInput = (BootstrapInput<string>)component; });
                row.CloseComponent();
                row.CloseElement();
            }));
            builder.CloseComponent();

            //礼品卡信息及密码
            builder.OpenElement(7, "div");
            // The card panel is visible only when showIndex is 0, which RefreshUi sets once a card
            // has been loaded.
            builder.AddAttribute(8, "style", "display:" + (showIndex == 0 ? "block" : "none") + "; margin-top: 1rem;");

            builder.OpenComponent<Row>(9);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenElement(0, "div");
                row.AddAttribute(1, "class", "m-form-item");
                row.AddMarkupContent(2, "<div class=\"m-form-label\">卡号：</div>");
                row.OpenElement(3, "div");
                row.AddAttribute(4, "class", "m-form-value");
                row.AddContent(5, giftCard?.CardNo);
                row.CloseElement();
                row.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Row>(11);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenElement(0, "div");
                row.AddAttribute(1, "class", "m-form-item");
                row.AddMarkupContent(2, "<div class=\"m-form-label\">卡内余额：</div>");
                row.OpenElement(3, "div");
                row.AddAttribute(4, "class", "m-form-value");
                row.AddContent(5, giftCard?.Amount);
                row.CloseElement();
                row.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Row>(13);
            builder.AddAttribute(14, "RowType", RowType.Inline);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<BootstrapInput<string>>(0);
                row.AddAttribute(1, "ShowLabel", (bool?)true);
                row.AddAttribute(2, "DisplayText", "密码：");
                row.AddAttribute(3, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, () => { index = 1; }));
                row.AddAttribute(4, "PlaceHolder", pwdPlaceHoder);
                // Locked while a submission is in flight and unlocked again if the consume check
                // fails.
                row.AddAttribute(5, "IsDisabled", pwdIsDisable);
                row.AddAttribute(6, "type", "password");
                row.AddAttribute(7, "Value", pwdText);
                row.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { pwdText = value; }));
                row.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => pwdText));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "m-tips");
            builder.AddMarkupContent(18, "<i class=\"fa-solid fa-circle-exclamation\"></i>");
            builder.OpenElement(19, "span");
            builder.AddMarkupContent(20, "付款提示：");
            builder.AddContent(21, payInfo);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //付款码
            builder.OpenElement(22, "div");
            // The pay-code panel is visible when showIndex is 1, its initial value, and RefreshUi
            // returns to it whenever no card is loaded.
            builder.AddAttribute(23, "style", "display:" + (showIndex == 1 ? "block" : "none") + "; margin-top: 1rem;");

            builder.OpenComponent<Row>(24);
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenElement(0, "div");
                row.AddAttribute(1, "class", "m-form-item");
                row.AddMarkupContent(2, "<div class=\"m-form-label\"><i class=\"fa-solid fa-qrcode\"></i><span>付款码：</span></div>");
                row.OpenComponent<BootstrapInput<string>>(3);
                row.AddAttribute(4, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, () => { index = 2; }));
                row.AddAttribute(5, "IsTrim", true);
                row.AddAttribute(6, "Value", payCodeText);
                row.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { payCodeText = value; }));
                row.AddAttribute(8, "ValueExpression", (Expression<Func<string>>)(() => payCodeText));
                row.AddComponentReferenceCapture(9, component => { payCodeInput = (BootstrapInput<string>)component; });
                row.CloseComponent();
                row.CloseElement();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(26, "<div class=\"m-tips\"><i class=\"fa-solid fa-circle-exclamation\"></i><span>操作提示：请刷礼品卡或输入礼品卡号</span></div>");
            builder.CloseElement();

            //数字键盘
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "keyboard-wrap");
            builder.OpenComponent<FloatNoKeyboardComp>(29);
            // The keypad reads and writes currentSelect, which routes the value to whichever of
            // the three inputs was focused last.
            builder.AddAttribute(30, "Value", currentSelect);
            builder.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { currentSelect = value; }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            //底部按钮
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "m-dialog-footer");
            builder.OpenComponent<Button>(34);
            builder.AddAttribute(35, "Text", "确定");
            // The same accept path is also reached by the Enter key and by a successful card read.
            builder.AddAttribute(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAccept("accept")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }
        #endregion

        protected override async Task OnInitializedAsync()
        {
            // Each failed precondition shows an error and then cancels, which notifies the caller
            // and closes the dialog before anything else is set up.
            if (string.IsNullOrEmpty(busNo))
            {
                await AlertDialog.ShowErrorMessage($"没有业务单号，不能进行支付");
                await CancelPay();
                return;
            }
            if (string.IsNullOrEmpty(payNo))
            {
                await AlertDialog.ShowErrorMessage($"没有支付单号，不能进行支付");
                await CancelPay();
                return;
            }

            if (payAmount <= 0)
            {
                await AlertDialog.ShowErrorMessage($"收款金额必须大于0");
                await CancelPay();
                return;
            }

            // Keeps the incoming payment number so every retry builds its suffixed number from the
            // original instead of stacking suffixes.
            payNoOri = payNo;
            currentSelect = currentPayText;
            // The due amount is pre-filled as the current payment, rounded to two decimals by
            // OrderBusiness.ToRound.
            currentPayText = OrderBusiness.ToRound(payAmount, 2).ToString();
            ChangeBgUi(ScanPayBgEnum.Init);
            // When no pay mode comes back, the dialog stays open, but every accept stops in
            // BeforeAccept with the same error.
            CurrentPayMode = OrderBusiness.GetPayMode("10", false);
            if (CurrentPayMode == null)
            {
                await AlertDialog.ShowErrorMessage($"未启用礼品卡支付...");
                PaymentVerify = false;
            }
            await base.OnInitializedAsync();
        }


        #region [快捷键]

        /// <summary>
        /// 重写以便启用
        /// </summary>
        protected override bool EnabledShortcutKey => true;
        /// <summary>
        /// 默认ESC退出
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            // The close key closes the dialog directly without invoking OnAcceptClick, unlike
            // CancelPay.
            AddShortcutKey(new()
            {
                { BusinessConsts.CLOSE_KEY, () => InvokeAsync(async()=> {
                    await Close(BootstrapBlazor.Components.DialogResult.Close);
                }) }
            });
            // The key handler runs outside a render event, so StateHasChanged is dispatched
            // through InvokeAsync to redraw after the accept.
            AddEnterKey(async () =>
            {
                await OnAccept("accept");
                await InvokeAsync(StateHasChanged);
            });
        }
        #endregion

        /// <summary>
        /// 当前选中值
        /// </summary>
        public string currentSelect
        {
            get
            {
                // Maps the focused-input index to its backing text: 0 is the current payment, 1 is
                // the password and 2 is the pay code; any other index reads as empty.
                switch (index)
                {
                    case 0:
                        return currentPayText;
                    case 1:
                        return pwdText;
                    case 2:
                        return payCodeText;
                    default:
                        return string.Empty;
                }
            }
            set
            {
                // Writes to an index outside 0 to 2 are silently ignored.
                switch (index)
                {
                    case 0:
                        currentPayText = value;
                        break;
                    case 1:
                        pwdText = value;
                        break;
                    case 2:
                        payCodeText = value;
                        break;
                }
            }
        }
        /// <summary>
        /// 现付金额变更
        /// </summary>
        private async Task OnValueChanged(string value)
        {
            // When the typed amount exceeds the amount due, RefreshUi resets it. For example, with
            // 50 due and 60 typed, it becomes 50 with no card loaded, or 30 with a loaded card
            // whose balance is 30.
            if (TryConvertUtil.ToDecimal(currentPayText) > payAmount)
            {
                await RefreshUi();
            }
        }
        /// <summary>
        /// 验证
        /// </summary>
        bool PaymentVerify = false;
        /// <summary>
        /// 备份支付ID
        /// </summary>
        string payNoOri = "";
        /// <summary>
        /// 不能免密支付
        /// </summary>
        bool isNp = false;
        /// <summary>
        /// 当前支付方式
        /// </summary>
        PayMode? CurrentPayMode = null;
        /// <summary>
        /// 支付前预处理
        /// </summary>
        private async Task BeforeAccept()
        {
            // Both flags start false on every call, so a result from an earlier attempt never
            // carries over. The checks then run in order: pay mode, amount greater than zero,
            // amount not above the amount due, and finally the card.
            PaymentVerify = false;
            isNp = false;
            CheckOnline();
            if (CurrentPayMode == null)
            {
                await AlertDialog.ShowErrorMessage($"未启用礼品卡支付...");
                PaymentVerify = false;
                return;
            }
            decimal currentPay = TryConvertUtil.ToDecimal(currentPayText);
            if (currentPay <= 0)
            {
                await AlertDialog.ShowErrorMessage($"现付金额[{currentPay}]必须大于零");
                PaymentVerify = false;
                return;
            }
            // For example, with 50 due, a current payment of 60 stops here, while 50 or 20 goes on
            // to the card checks.
            if (payAmount < currentPay)
            {
                await AlertDialog.ShowErrorMessage($"现付金额[{currentPay}]不能大于应付金额[{payAmount}]");
                PaymentVerify = false;
                return;
            }
            //开始卡号验证
            if (giftCard == null)
            {
                //没有读卡，需要输入卡密码，触发查询该卡信息
                if (string.IsNullOrEmpty(payCodeText))
                {
                    // With neither a loaded card nor a pay code there is nothing to look up, so
                    // the message is shown both in the tip line and in an error dialog.
                    string massage = "请刷礼品卡、输入礼品卡号...";
                    ShowMessage(massage);
                    PaymentVerify = false;
                    await AlertDialog.ShowErrorMessage(massage);
                }
                else
                {
                    // The first accept with only a pay code just loads the card. PaymentVerify
                    // ends true only for a card without a password, so a password card needs the
                    // cashier to type the password and accept again.
                    await QueryGiftCardInfo(payCodeText);
                }
            }
            else
            {
                /**此处逻辑：
                 * 1. 查询卡信息后 判断卡余额是否大于支付金额，应用激活功能时，要判断是否已经支付过，否则会给客户造成财产损失
                 *    比如：第三方没有限制对于已经激活的卡片，用户在第三方使用后，本地没有相关记录的处理
                 * 2. 如果卡余额不足，提示重新输入
                 * 3. 如果余额支持，判断免密条件是否符合
                 * 4. 输入密码或免密判断符合后，进入到支付环节
                 */
                ShowMessage("");

                if (giftCard != null)
                {
                    //2. 如果卡余额不足，提示重新输入
                    if (currentPay > giftCard.Amount)
                    {
                        // Focusing the amount input and selecting all its text lets the cashier
                        // type a lower amount directly.
                        await AlertDialog.ShowErrorMessage($"当前礼品卡账户余额不足！\r\n账户余额：{giftCard.Amount}   现付：{currentPay}");
                        PaymentVerify = false;
                        await currentPayInput.FocusAsync();
                        await currentPayInput.SelectAllTextAsync();
                        return;
                    }
                }
                else
                {
                    await AlertDialog.ShowErrorMessage($"找不到礼品卡");
                    PaymentVerify = false;
                    return;
                }
                //3. 如果余额支持，判断免密条件是否符合
                if (await CheckNP())
                {
                    // A card without a password passes without checking pwdText, and isNp switches
                    // the submission to the no-password form.
                    isNp = true;
                    PaymentVerify = true;
                }
                else if (string.IsNullOrEmpty(pwdText))
                {
                    // A password card with an empty password stops here, and the submission is not
                    // attempted.
                    PaymentVerify = false;
                    await AlertDialog.ShowErrorMessage("请输入6位密码！");
                    return;
                }
                else
                {
                    // 需密码的卡：已输入密码即进入支付环节（密码由礼品卡支付校验核对）
                    PaymentVerify = true;
                }
            }
        }

        private async Task QueryGiftCardInfo(string value)
        {
            try
            {
                // A null result is treated as an unknown card, and any thrown exception is logged
                // and shown. PaymentVerify then stays false, as BeforeAccept left it.
                var rcard = await MemberBusiness.Instance.QueryGiftCardInfo(value);
                if (rcard != null)
                {
                    //1. 查询卡信息后 判断卡余额是否大于支付金额，应用激活功能时，要判断是否已经支付过，否则会给客户造成财产损失
                    //   比如：第三方没有限制对于已经激活的卡片，用户在第三方使用后，本地没有相关记录的处理
                    if (rcard.ActiveFlag == 0)
                    {
                        // After a successful activation, the same value is queried again, and that
                        // second pass does the used-card, balance and password checks. When
                        // activation is declined or fails, the method returns with no card loaded.
                        if (await ActivateGiftCard(value))
                        {
                            await QueryGiftCardInfo(value);
                        }
                        return;
                    }
                    if (usedCardList != null)
                    {
                        // Matching is by the card number returned from the lookup, not by the
                        // typed pay code.
                        if (usedCardList.Contains(rcard.CardNo))
                        {
                            PaymentVerify = false;
                            await AlertDialog.ShowErrorMessage($"礼品卡[{rcard.CardNo}]已使用");
                            return;
                        }
                    }
                    decimal currentPay = TryConvertUtil.ToDecimal(currentPayText);
                    // A zero-balance card is rejected before it is stored, so giftCard stays null
                    // and the pay-code panel stays visible.
                    if (rcard.Amount == 0)
                    {
                        await AlertDialog.ShowErrorMessage($"当前礼品卡账户余额不足！\r\n账户余额：{rcard.Amount}   现付：{currentPay}");
                        PaymentVerify = false;
                        return;
                    }
                    else
                    {
                        // The only place giftCard is assigned, so a card counts as loaded only
                        // after it has passed activation, the used-card check and the zero-balance
                        // check.
                        giftCard = rcard;
                    }
                    // RefreshUi switches to the card panel, caps the current payment at the lower
                    // of the balance and the amount due, and clears the password, so the amount is
                    // read again afterwards.
                    await RefreshUi();
                    currentPay = TryConvertUtil.ToDecimal(currentPayText);
                    //2. 如果卡余额不足，提示重新输入
                    if (currentPay > rcard.Amount)
                    {
                        await AlertDialog.ShowErrorMessage($"当前礼品卡账户余额不足！\r\n账户余额：{rcard.Amount}   现付：{currentPay}");
                        PaymentVerify = false;
                        return;
                    }
                    //3. 如果余额支持，判断免密条件是否符合
                    if (await CheckNP())
                    {
                        isNp = true;
                        PaymentVerify = true;
                    }
                    else
                    {
                        // For a password card the lookup ends unverified, and the next accept
                        // takes the loaded-card branch of BeforeAccept with the typed password.
                        PaymentVerify = false;
                        return;
                    }
                }
                else
                {
                    await AlertDialog.ShowErrorMessage($"找不到礼品卡");
                    PaymentVerify = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "查询礼品卡发生异常");
                await AlertDialog.ShowErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// 激活礼品卡信息
        /// </summary>
        /// <param name="value"></param>
        /// <returns>true= ok</returns>
        private async Task<bool> ActivateGiftCard(string value)
        {
            // Returns true only when the cashier confirms and the activation call returns a
            // non-null result; a declined prompt, a null result or an exception all return false.
            bool activateFlag = false;

            try
            {
                // The prompt has its own yes and cancel buttons; only a Yes answer leads to the
                // activation call.
                var result = await AlertDialog.ShowConfirm("该礼品卡尚未激活,是否激活使用？", "激活提醒", true, true, Size.Small, "确认", "取消");
                if (result == BootstrapBlazor.Components.DialogResult.Yes)
                {
                    var ret = await MemberBusiness.Instance.ActivateGiftCard(value);
                    if (ret != null)
                    {
                        activateFlag = true;
                    }
                    else
                    {
                        PaymentVerify = false;
                    }
                }
                else
                {
                    // On decline, the pay-code text is focused and selected so a different card
                    // can be entered at once.
                    await payCodeInput.FocusAsync();
                    await payCodeInput.SelectAllTextAsync();
                    PaymentVerify = false;
                }
            }
            catch (Exception ex)
            {
                // The exception detail goes only to the log; the cashier sees a generic activation
                // failure.
                LogUtil.Error(ex, "激活礼品卡发生异常");
                await AlertDialog.ShowErrorMessage($"激活礼品卡失败");
            }

            return activateFlag;
        }
        /// <summary>
        /// 判断免密支付
        /// </summary>
        private async Task<bool> CheckNP()
        {
            // No-password status comes only from the loaded card's IsNoPwd being 1. Without a
            // loaded card the result is false.
            bool result = false;
            //3. 如果余额支持，判断免密条件是否符合
            if (giftCard != null && giftCard.IsNoPwd == 1)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            //4. 输入密码或免密判断符合后，进入到支付环节
            if (result)
            {
                pwdPlaceHoder = "符合免密支付，请回车或点击确定";
                ShowMessage(pwdPlaceHoder);
                // Both outcomes update the placeholder and tip line and also show a dialog, so the
                // cashier is told which path applies before confirming.
                await AlertDialog.ShowErrorMessage(pwdPlaceHoder);
            }
            else
            {
                pwdPlaceHoder = "请输入6位密码";
                ShowMessage(pwdPlaceHoder, true);
                await AlertDialog.ShowErrorMessage(pwdPlaceHoder);
            }

            return result;
        }

        /// <summary>
        /// 刷新UI
        /// </summary>
        private async Task RefreshUi()
        {
            // Recalculates the amount text and panel from giftCard. Callers re-read currentPayText
            // afterwards because this method may change it.
            if (giftCard == null)
            {
                //显示第2页
                showIndex = 1;
                currentPayText = payAmount.ToString();
            }
            else
            {
                showIndex = 0;
                if (giftCard.Amount >= 0)
                {
                    // The amount is the lower of the balance and the amount due. For example, with
                    // 50 due, a balance of 30 gives "30" and a balance of 80 gives "50".
                    currentPayText = (giftCard.Amount < payAmount) ? giftCard.Amount.ToString() : payAmount.ToString();
                }
                else
                {
                    // A negative balance yields a zero amount, which BeforeAccept then rejects as
                    // not greater than zero.
                    currentPayText ="0.00";
                }
                // Clearing the password here means a newly loaded card always needs its own
                // password.
                pwdText = string.Empty;
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// 确认支付
        /// </summary>
        /// <param name="value"></param>
        private async Task OnAccept(string value)
        {
            // Every path that leaves paying set to true is a successful submission; each
            // validation or submission failure resets it so the cashier can retry.
            try
            {
                switch (value)
                {
                    case "cancel":
                        await CancelPay();
                        break;
                    case "accept":
                        CheckTrainingMode();
                        // This guard, together with setting paying before the awaited validation,
                        // blocks a second accept while the first is still awaiting dialogs or
                        // network calls.
                        if (paying)
                        {
                            string messageInfo = "正在支付，重复操作，被拦截";
                            LogUtil.Warn(messageInfo);
                            await AlertDialog.ShowErrorMessage(messageInfo);
                            return;
                        }
                        paying = true;
                        await BeforeAccept();
                        // Read after the check, which lowers the amount to a looked-up card's balance.
                        decimal _currentPay = TryConvertUtil.ToDecimal(currentPayText);
                        // All three conditions must hold, so a failed validation, a missing pay
                        // mode or an unloaded card all fall to the else branch without submitting.
                        if (PaymentVerify && CurrentPayMode != null && giftCard != null)
                        {
                            // Each submission gets a fresh trade number built from the original
                            // payment number, so a retry after a failed check does not reuse the
                            // previous one.
                            payNo = payNoOri + BusinessConsts.NextPayNoSuffix;
                            pwdIsDisable = true;
                            // The amount is sent in cents. For example, 12.34 gives 1234, and any
                            // fraction beyond two decimals is truncated by Decimal.ToInt32.
                            int total = Decimal.ToInt32(_currentPay * 100);
                            string passwd = pwdText;
                            // In no-password mode, the value sent in the password field is the
                            // RSA-encrypted cents amount; otherwise it is the typed password
                            // encrypted with DesUtils.
                            if (isNp)
                            {
                                //[提交验证参数前，按RSA加密一次]
                                passwd = RSAFromPkcs8.encryptData(total.ToString(), "MIGfMA0GCSsCILm7SFKRVUSZF9UOKWWEtAEEfQFdTCNObyC0ZS6V8WFjAr18eDbZ63nvetut8N8op+biaL7clBLxU7nWvCcehT0VuLhLf8P+0mk7SYZ9a5TX+8dmNsv1EOQgWtjF4sEVxBTv5JnMBQxCLLIA9cqMycAU0xur6TJ/ZDdlv5aulCVHsdYZKE/06bSFA7pCCaF+QwmTBOISHSGG", "UTF-8");
                            }
                            else
                            {
                                //[提交验证参数前，按DES加密一次]
                                passwd = DesUtils.EncryptString(passwd);
                            }
                            // The password value is URL-encoded before it is placed in the entity,
                            // and IsNoPwd tells the receiver which of the two forms it carries.
                            GiftCardPayEntity entity = new GiftCardPayEntity
                            {
                                TradeNo = payNo,
                                CardNo = giftCard.CardNo,
                                CardFaceNo = giftCard.FaceNo,
                                IsNoPwd = isNp,
                                Passwd = HttpUtility.UrlEncode(passwd),
                                TotalAmount = total
                            };
                            // A non-null result counts as success; a null result is treated as a
                            // failed payment.
                            var deal = await MemberBusiness.Instance.GiftCardConsumeCheck(entity);
                            if (deal !=null)
                            {
                                //提交支付成功
                                await Close(BootstrapBlazor.Components.DialogResult.Close);
                                // The dialog is closed first and the caller is then notified with
                                // the same entity that was submitted.
                                await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Success, "success", entity));
                            }
                            else
                            {
                                // Unlocks both the repeat guard and the password input and marks
                                // the background as failed, so the same card can be retried.
                                paying = false;
                                pwdIsDisable = false;
                                ChangeBgUi(ScanPayBgEnum.Fail);
                                await AlertDialog.ShowErrorMessage("支付失败");
                            }
                        }
                        else
                        {
                            // Validation did not pass, and BeforeAccept has already shown why, so
                            // only the repeat guard is released here.
                            paying = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from validation or submission is shown to the cashier as its raw
                // message.
                await AlertDialog.ShowErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// 取消支付
        /// </summary>
        private async Task CancelPay()
        {
            //取消支付
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Canel, "", null));
            // The caller is notified with the Canel action before the dialog closes.
            await Close(BootstrapBlazor.Components.DialogResult.Close);
        }
        /// <summary>
        /// 设置提示信息
        /// </summary>
        /// <param name="message">提示内容</param>
        /// <param name="error">是否是错误提示</param>
        protected void ShowMessage(string message, bool error = false)
        {
            // payInfo feeds the tip line of the card panel; the error flag is set only when a
            // password is required.
            isErrorMsg = error;
            payInfo = message;
        }
        /// <summary>
        /// 更新背景
        /// </summary>
        /// <param name="type"></param>
        private void ChangeBgUi(ScanPayBgEnum type)
        {
            // Init and any other unlisted value fall to the default colour.
            switch (type)
            {
                case ScanPayBgEnum.Paying:
                    backColor = "#00BA0E";
                    break;
                case ScanPayBgEnum.Succ:
                    backColor = "green";
                    break;
                case ScanPayBgEnum.Fail:
                    backColor = "red";
                    break;
                case ScanPayBgEnum.Disconnection:
                    backColor = "red";
                    break;
                default:
                    backColor = "#555";
                    break;
            }
        }
        /// <summary>
        /// 读卡点击触发
        /// </summary>
        private async Task OnReadCardTouchClick()
        {
            try
            {
                //触发读卡
                var responseResult = CardDeviceFactory.GetCardDeviceApi().ReadCardNo();
                // Item1 reports success; Item2 holds the card number on success and the error text
                // on failure.
                if (responseResult.Item1)
                {
                    //读卡成功，触发支付
                    payCodeText = responseResult.Item2;
                    // A successful read fills the pay code and immediately runs the full accept
                    // path, so one read can load a no-password card and submit it.
                    await OnAccept("accept");
                }
                else
                {
                    await AlertDialog.ShowErrorMessage(responseResult.Item2);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "读卡发生异常");
                await AlertDialog.ShowErrorMessage($"读卡发生异常");
            }

        }

        /// <summary>
        /// Bound to the password input's IsDisabled attribute during rendering.
        /// </summary>
        bool pwdIsDisable = false;
        /// <summary>
        /// 支付错误标志
        /// </summary>
        bool isErrorMsg = false;
        /// <summary>
        /// 输入框索引
        /// </summary>
        int index = 0;
    }
}
