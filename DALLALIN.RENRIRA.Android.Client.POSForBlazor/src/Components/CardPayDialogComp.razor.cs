/*
 * A Blazor dialog that lets a cashier pay part or all of a bill with a member's stored-value card,
 * and top up that card with a small recharge plan when its balance falls short. A member and card
 * either arrive as parameters or are found by keyword through QueryMember, which then runs
 * ChangeCard and LoadMemberSmallRecharge to pick a card and offer plans. Submit validates the
 * amount, card and password, asks the server to check the consumption, and hands the built
 * MemberCardPayEntity to the caller's callback. Recharge saves a local recharge order first, then
 * pays by scan dialog or directly, and updates that order after each step.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Linq.Expressions;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    /// <summary>
    /// Renders its UI in code through BuildRenderTree and returns a DialogResult through
    /// BaseDialog's Close.
    /// </summary>
    public class CardPayDialogComp : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Optional preset member; when null together with Card, the cashier must look one up by
        /// keyword before paying.
        /// </summary>
        [Parameter]
        public Member Member { get; set; }

        /// <summary>
        /// Card currently used for payment; switching between null and non-null changes both the
        /// panel layout and where keypad input goes.
        /// </summary>
        [Parameter]
        public MemberCard Card { get; set; }

        /// <summary>
        /// Business type of the payment; the 换货退款 value locks the editable paid amount.
        /// </summary>
        [Parameter]
        public OnLinePayBusTypeEnum BusType { get; set; }

        /// <summary>
        /// Business number passed to the manual verification dialog as its trade number.
        /// </summary>
        [Parameter]
        public string BusNo { get; set; }

        /// <summary>
        /// Base payment number; GetMemberCardPayEntity appends a two-digit suffix to it to form the
        /// trade number.
        /// </summary>
        [Parameter]
        public string PayNo { get; set; }

        /// <summary>
        /// 应付金额
        /// </summary>
        [Parameter]
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 未收金额
        /// </summary>
        [Parameter]
        public decimal UnReceivedAmount { get; set; }

        /// <summary>
        /// Points value in yuan-style decimals; it is sent multiplied by 100 and truncated to an
        /// int.
        /// </summary>
        [Parameter]
        public decimal PointValue { get; set; }

        /// <summary>
        /// Card numbers already used in this payment session; QueryMember refuses any card found
        /// here, and null means none used.
        /// </summary>
        [Parameter]
        public List<string> UsedCardNos { get; set; }

        /// <summary>
        /// Current sale order; used for the per-card payment cap and to decide whether a looked-up
        /// member can be applied to the sale.
        /// </summary>
        [Parameter]
        public OrderObject Order { get; set; }

        /// <summary>
        /// Called by the manual verification dialog on success; its returned quote is passed back
        /// to that dialog.
        /// </summary>
        [Parameter]
        public Func<ScanPayResult, Task<OnlinePayQuoteVModel>> OnPaySuccessCallback { get; set; }

        /// <summary>
        /// Receives the pay entity after the server consumption check passes, just before this
        /// dialog closes.
        /// </summary>
        [Parameter]
        public Func<MemberCardPayEntity, Task> OnCheckSuccessCallback { get; set; }
        
        /// <summary>
        /// Applies a looked-up member to the sale; invoked only when the auto-use setting is on and
        /// the cashier confirms.
        /// </summary>
        [Parameter]
        public Func<Member, Task> OnApplyMemberCallback { get; set; }

        /// <summary>
        /// 拼接尾号后的支付流水号
        /// </summary>
        private string PayNoNew { get; set; }

        /// <summary>
        /// Set when QueryMember applied the member and closed the dialog, so Submit stops instead
        /// of continuing with payment.
        /// </summary>
        private bool memberApplied = false;

        /// <summary>
        /// Backing field for Keyword; Submit reads this field directly when it triggers a lookup.
        /// </summary>
        private string keyword = string.Empty;
        /// <summary>
        /// While disabledPrintMemberWhenMemberPay is true every write is ignored and the old
        /// keyword is kept.
        /// </summary>
        private string Keyword { get => keyword; set => keyword = disabledPrintMemberWhenMemberPay ? keyword : value; }

        /// <summary>
        /// Plain password as typed on the keypads; it is encrypted only when the pay entity is
        /// built.
        /// </summary>
        private string Password { get; set; } = string.Empty;

        /// <summary>
        /// Routes keypad input: with no card it edits the lookup keyword, once a card is chosen it
        /// edits the password instead.
        /// </summary>
        private string KeyInput { get => Card == null ? Keyword : Password; set { if (Card == null) { Keyword = value; } else { Password = value; } } }

        /// <summary>
        /// 现付金额
        /// </summary>
        private decimal PaidAmount { get; set; }

        /// <summary>
        /// 是否可以修改现付金额
        /// </summary>
        private bool CanUpdatePaidAmount { get; set; }

        /// <summary>
        /// 是否显示小额充值
        /// </summary>
        private bool IsShowSmallRecharge { get; set; }

        /// <summary>
        /// 是否免密
        /// </summary>
        private bool IsNp { get; set; }

        /// <summary>
        /// 小额充值储值卡支付小票打印
        /// 1: 关闭
        /// 0：打开
        /// </summary>
        private bool disabledPrintMemberWhenMemberPay = false;

        /// <summary>
        /// 小额充值
        /// </summary>
        private List<MemberSmallRecharge> SmallRecharges { get; set; }

        /// <summary>
        /// 当前选中的方案
        /// </summary>
        private MemberSmallRecharge SmallRecharge { get; set; }

        /// <summary>
        /// Pay modes offered for a small recharge, filled by LoadPayMode.
        /// </summary>
        private List<PayMode> PayModes { get; set; }

        /// <summary>
        /// Pay mode picked for the recharge; CheckDataForRecharage rejects a recharge while it is
        /// null.
        /// </summary>
        private PayMode PayMode { get; set; }

        /// <summary>
        /// Cash received for a recharge; reset to the plan amount whenever a plan is selected.
        /// </summary>
        private decimal RechargePayAmount { get; set; }

        /// <summary>
        /// Change due on a recharge, computed as received minus the selected plan amount.
        /// </summary>
        private decimal RechargeReturnAmount { get; set; }

        private decimal GiftAmount { get; set; }

        /// <summary>
        /// Order matters: ChangeCard may swap a preset card before LoadMemberSmallRecharge decides
        /// whether that card needs a top-up.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await ChangeCard();
            await LoadMemberSmallRecharge();
            // An exchange refund must be paid at the exact amount, so the paid-amount input is
            // disabled for it.
            if (BusType == OnLinePayBusTypeEnum.换货退款)
            {
                CanUpdatePaidAmount = false;
            }
            else
            {
                CanUpdatePaidAmount = true;
            }
            LoadPayMode();
            // PaidAmount starts equal to PayAmount and may then be lowered together with it by the
            // card's payment cap.
            PaidAmount = PayAmount;
            CardAllowPayAmount();
            // Read after the lookups above, so the Keyword write guard is off during
            // initialisation; a missing setting counts as "0".
            disabledPrintMemberWhenMemberPay = (BusinessDataCache.Cache.GetLineSalesSetting("disabled_print_member_when_memberPay") ?? "0") == "1";
        }

        /// <summary>
        /// Looks up a member by phone, card number or pay code and makes the member's first card
        /// the payment card. Each check throws a message exception that InvokeInLoading shows,
        /// leaving Member and Card unchanged. On success it may instead apply the member to the
        /// sale and close the dialog; otherwise it runs the card switch and the small-recharge load
        /// for the new card.
        /// </summary>
        private async Task QueryMember(string cardKeyword)
        {
            await InvokeInLoading(async () =>
            {
                ThrowMsgExIF(cardKeyword.IsNullOrEmpty(), "查询关键字不能为空");

                var member = await MemberBusiness.Instance.GetMember(cardKeyword);
                // Only the first card in the list is taken; ChangeCard below may replace it with a
                // card that can cover the amount.
                var card = member.CardList.FirstOrDefault();
                ThrowMsgExIF(card == null, "当前会员在本门店暂无储值金额,请使用其他方式付款");
                ThrowMsgExIF(card.IsStoredValue == 0, "当前卡类型没有开启储值功能，不允许储值卡支付");
                // A null UsedCardNos makes this test false, so the card is allowed.
                ThrowMsgExIF(UsedCardNos?.Contains(card.CardNo) ?? false, $"储值卡[{card.CardNo}]已使用");

                Member = member;
                Card = card;

                // Applying a member is offered only for a sale whose order has no member yet,
                // because doing so recalculates promotions and the amount due.
                if(BusType == OnLinePayBusTypeEnum.Sale && Order != null && Order.Member == null)
                {
                    var cardPayAutoUseMemberInfo = BusinessDataCache.Cache.GetLineSalesSetting("card_pay_auto_use_member_info") ?? "0";
                    if(cardPayAutoUseMemberInfo == "1" && OnApplyMemberCallback != null)
                    {
                        if((await AlertDialog.ShowConfirm("会员消费将重新计算促销及应收金额！","操作提示")) == DialogResult.Yes)
                        {
                            await OnApplyMemberCallback(Member);
                            // Flag is set before Close so that Submit, which awaits this method,
                            // can stop after it returns.
                            memberApplied = true;
                            await Close(DialogResult.Close);
                            return;
                        }
                        
                    }
                }
                // Reached when the member was not applied: either the setting is off, the callback
                // is missing, or the cashier declined.
                await ChangeCard();
                await LoadMemberSmallRecharge();

            }, null, null, "执行中，请稍后...");
        }

       /// <summary>
       /// When the stored_value_card_def_pay_all setting is "1" and the member has more than one
       /// card, offers to switch to a card that can cover PayAmount on its own. Example: PayAmount
       /// 100, current card 60 balance + 10 credit = 70, other cards covering 120 and 150; the card
       /// with 150 is offered because the richest qualifying card is chosen. A null Member makes
       /// the count comparison false, so nothing happens.
       /// </summary>
       private async Task ChangeCard()
       {
            var cardPayDefPayAll = (BusinessDataCache.Cache.GetLineSalesSetting("stored_value_card_def_pay_all") ?? "0") == "1";
            if (Member?.CardList.Count > 1 && Card != null && cardPayDefPayAll)
            {
                if (PayAmount > Card.TotalAmount + Card.CreditAmount)
                {
                    var canUseCard = Member.CardList.Where(o => (o.TotalAmount + o.CreditAmount) >= PayAmount).OrderByDescending(o => o.TotalAmount + o.CreditAmount).FirstOrDefault();
                    if(canUseCard != null)
                    {
                        if((await AlertDialog.ShowConfirm("当前会员卡余额不足,是否切换到其他卡完成剩余支付?","操作提示",true)) == DialogResult.Yes)
                        {
                            Card = canUseCard;
                            StateHasChanged();
                        }
                    }
                }
            }
       }

        /// <summary>
        /// Confirm button handler. A typed but not yet queried keyword is looked up first; then
        /// CheckData validates, the entity is built and checked by the server, the caller is
        /// notified, and the dialog closes. Any thrown message exception aborts the chain before
        /// Close.
        /// </summary>
        public override async Task Submit()
        {
            await InvokeInLoading(async () =>
            {
                // Covers the case where the cashier typed a keyword and pressed confirm without
                // pressing the query button.
                if (!string.IsNullOrWhiteSpace(Keyword) && Member == null)
                {
                    await QueryMember(keyword);
                    if (memberApplied)
                    {
                        return;
                    }
                }

                await CheckData();

                var payMode = BusinessDataCache.Cache.GetCardPayMode();
                var entity = GetMemberCardPayEntity();
                // Runs before the caller's callback, so the caller only ever receives an entity
                // the server has accepted.
                await MemberBusiness.Instance.MemberConsumeCheck(entity);

                if(OnCheckSuccessCallback != null)
                {
                    await OnCheckSuccessCallback(entity);
                }

                await Close(DialogResult.Close);

            }, null, null, "执行中，请稍后...");
        }

        /// <summary>
        /// Builds the payment entity from the current member, card and amounts, and sets PayNoNew
        /// as a side effect. Example: PayNo "P100" with a suffix of 3 gives trade number "P10003",
        /// since the suffix is left-padded with zeros to two characters. In no-password mode the
        /// password field carries the RSA-encrypted fen amount; otherwise it carries the
        /// DES-encrypted typed password.
        /// </summary>
        private MemberCardPayEntity GetMemberCardPayEntity()
        {
            this.PayNoNew = PayNo + BusinessConsts.NextPayNoSuffix.ToString().PadLeft(2, '0');
            var paidAmount = DecimalUtils.Yuan2FenToInt(PaidAmount);

            string psw = Password;
            if (IsNp)
            {
                //公钥加密
                string publicKey = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCbDALFcsZ4HY4W6SFnMp54wSkI38bykero6P3wn+yypS7icSRxE1yFvXlhsU4GzQbRm6W+7xc9TVA7s9DA+3vkVrj7IKRsVxcL4rFVhWXt2XyYTYmWZKJI2zoVafQF1qeo6QO/CIkdt3zyyXYCggKSCX/65yFYD3gTYbN+QyiFBQIDAQAB";

                // 明文加密
                psw = RSAFromPkcs8.encryptData(paidAmount.ToString(), publicKey, "UTF-8");
            }
            else
            {
                // Normal mode: the typed password, possibly empty when the member has none, is
                // encrypted with DesUtils.
                psw = DesUtils.EncryptString(psw);
            }
            
            return new MemberCardPayEntity()
            {
                TradeNo = PayNoNew,
                MemberId = Member.Id,
                MemberName = Member.Name,
                Mobile = Member.Mobile,
                CardNo = Card.CardNo,
                CardFaceNo = Card.CardFaceNo,
                IsNoPwd = IsNp,
                Passwd = psw,
                TotalAmount = paidAmount,
                PointValue = (PointValue * 100).ToInt(),
                MemCard = Card
            };
        }

        /// <summary>
        /// Validation for Submit; each ThrowMsgExIF stops the chain with a message. The null checks
        /// on Member and Card come before the balance check that reads Card, so that check never
        /// dereferences a null card.
        /// </summary>
        private async Task CheckData()
        {
          
            CheckTrainingMode();

            CheckOnline();

            ThrowMsgExIF(this.PaidAmount <= 0, "现付金额必须大于0");
            ThrowMsgExIF(this.PayAmount < this.PaidAmount, "现付金额不能大于应付金额");
            ThrowMsgExIF(this.Member == null, "会员不能为空");
            ThrowMsgExIF(this.Card == null, "会员卡不能为空");
            // Balance includes credit: a card with 60 balance and 20 credit accepts a paid amount
            // of up to 80.
            ThrowMsgExIF(this.PaidAmount > this.Card.TotalAmount + this.Card.CreditAmount, "当前卡账户余额不足");
           
            // May lower PayAmount and PaidAmount to the card's cap after the balance check,
            // overriding an amount the cashier typed.
            CardAllowPayAmount();

            // Decided last because it needs the final PaidAmount compared against the member's
            // no-password limit.
            this.IsNp = await CheckNP();
            // A password is required only when the payment is not password-free and the member has
            // a password set.
            ThrowMsgExIF(!this.IsNp && this.Member.Password.IsNullOrEmpty() == false && this.Password.IsNullOrEmpty() == true, "请输入6位密码！");
        }

        /// <summary>
        /// Applies the per-card payment cap returned by MemberBusiness for this card and order.
        /// Example: a cap result of (true, 80) with PayAmount 100 sets both PayAmount and
        /// PaidAmount to 80; with PayAmount 50 nothing changes, and a false first item means no
        /// cap.
        /// </summary>
        private void CardAllowPayAmount()
        {
            var tip = MemberBusiness.Instance.GetCardAllowPayAmount(this.Card, Order);
            if (tip.Item1)
            {
                if (PayAmount > tip.Item2)
                {
                    PayAmount = tip.Item2;
                    PaidAmount = PayAmount;
                }
            }
        }

        /// <summary>
        /// Decides whether this payment may skip the password. For members whose JudgeCardType is 2
        /// the MEMBER noPasswordFlag system setting must be "1", or the answer is false at once.
        /// The final answer then rests on the member's own flag and limit: with IsNoPwd 1 and
        /// NpAmount 50, paying 30 is password-free and paying 60 is not. A true result is announced
        /// to the cashier before returning.
        /// </summary>
        private async Task<bool> CheckNP()
        {
            var res = false;
            if (this.Member.JudgeCardType == 2) //实体卡
            {
                var npFlag = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "noPasswordFlag");
                if (!string.IsNullOrEmpty(npFlag) && npFlag.Equals("1"))
                {
                    res = true;
                }
                else
                {
                    return res;
                }
            }

            if (this.Member.IsNoPwd == 1)
            {
                if (this.Member.NpAmount >= this.PaidAmount)
                {
                    res = true;
                }
                else
                {
                    res = false;
                }
            }
            else
            {
                res = false;
            }

            if (res == true)
            {
                await AlertDialog.ShowErrorMessage("符合免密支付，请回车或点击确定");
            }

            return res;
        }

        /// <summary>
        /// Manual verification: opens the online pay check dialog for this business number with pay
        /// type "02". When that dialog reports success, the caller's OnPaySuccessCallback runs and
        /// this dialog closes with Yes; the quote returned to the check dialog is null when no
        /// callback is set.
        /// </summary>
        public async Task Check()
        {
            await base.Invoke(async () =>
            {
                await AlertDialog.ShowDialog<OnlinePayCheckDialogComp, DialogResult>(new DialogCompOption
                {
                    Title = "储值卡支付核销",
                    Size = BootstrapBlazor.Components.Size.Large,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        { "BusType",BusType },
                        { "Amount",PayAmount },
                        { "TradeNo",BusNo },
                        { "PayTypeNo","02" },
                        {
                            "OnCheckSuccessCallback",new Func<ScanPayResult,Task<OnlinePayQuoteVModel>>(async result =>
                            {
                                OnlinePayQuoteVModel quote = null;
                                if(OnPaySuccessCallback != null)
                                {
                                    quote =  await OnPaySuccessCallback(result);
                                }
                                await Close(DialogResult.Yes);
                                return quote;
                            })
                        }
                    }
                });
            });
        }

        /// <summary>
        /// 小额充值
        /// </summary>
        /// <returns></returns>
        private async Task Recharge()
        {
            // Order matters: the recharge order and its pay record are saved locally before any
            // payment, so later steps can find them by trade number.
            await InvokeInLoading(async () =>
            {
                this.CheckDataForRecharage();
                var request = this.GetMemberSmallRechargeRequest();
                await this.SaveSmallRechargeOrder(request);
                string[] onlinePayCodes = new string[]
                {
                        "04",
                        "05",
                        "09",
                        "0405"
                };
                // Pay modes in this list are paid through the scan dialog, and the recharge runs
                // only after that payment succeeds; all others recharge immediately.
                if (onlinePayCodes.Contains(this.PayMode.No))
                {
                    await DoOnlinePayForSmallRecharge(request);
                }
                else
                {
                    await DoSmallRecharge(request);
                }

            }, null, null, "执行中，请稍后...");
        }

        /// <summary>
        /// Opens the scan-pay dialog for the plan's recharge amount, with a pay number built as
        /// store number, underscore, then trade number. On successful payment the saved order is
        /// marked paid before the server recharge runs, and the returned quote links the online pay
        /// log to the recharge trade number.
        /// </summary>
        private async Task DoOnlinePayForSmallRecharge(MemberSmallRechargeRequest request)
        {
            var payNo = BusinessConsts.StoreNo + "_" + request.TradeNo;
            await this.AlertDialog.ShowDialog<ScanPayDialogComp, DialogResult>(new DialogCompOption
            {
                Size = BootstrapBlazor.Components.Size.Medium,
                Title = "扫码支付",
                ComponentParamters = new Dictionary<string, object>()
                {
                    { "BusType",OnLinePayBusTypeEnum.会员小额充值 },
                    { "BusNo",request.TradeNo },
                    { "PayNo",payNo },
                    { "PayAmount",this.SmallRecharge.RechargeAmount },
                    {
                        "OnPaySuccessCallback",new Func<ScanPayResult,Task<OnlinePayQuoteVModel>>(async result =>
                        {
                            await UpdateSmallRechargeStatusAfterPay(result);
                            await DoSmallRecharge(request);
                           
                            return new OnlinePayQuoteVModel()
                            {
                                OnlinePayLogId = result.OnlinePayLogId,
                                QuotePayNo = result.PayNo,
                                QuoteTradeNo= request.TradeNo,
                            };
                        })
                    }
                }
            });
        }

        /// <summary>
        /// Sends the recharge to the server, records the result on the local order, logs the
        /// action, prints a ticket in the background, refreshes the member, and shows a summary.
        /// Amounts in the response are in fen and are turned into yuan for display and storage.
        /// </summary>
        private async Task DoSmallRecharge(MemberSmallRechargeRequest request)
        {
            //请求 服务端小额充值
            var response = await MemberBusiness.Instance.MemberCardSmallRecharge(request);

            var rechargeAmountYuan = DecimalUtils.Fen2Yuan(response.RechargeAmount);
            var giftAmountYuan = DecimalUtils.Fen2Yuan(response.GiftAmount);
            var giftPointYuan = DecimalUtils.Fen2Yuan(response.GiftPoint);
            var aftAmountYuan = DecimalUtils.Fen2Yuan(response.AftAmount);
            var aftPointYuan = DecimalUtils.Fen2Yuan(response.AftPoint);

            // 小额充值成功后 更新小额充值影响信息
            var order = await this.UpdateSmallRechargeStatusAfterRecharge(response);

            var msg = new StringBuilder();
            msg.AppendLine($"会员：{response.Name}");
            msg.AppendLine($"卡号：{response.CardNo}");
            msg.AppendLine($"充值金额：{rechargeAmountYuan}");
            msg.AppendLine($"赠送金额：{giftAmountYuan}");
            msg.AppendLine($"账户余额：{aftAmountYuan}   剩余积分：{aftPointYuan}");

            #region 构建小票活动信息
            // Gift coupons arrive as a JSON string; they are attached only to the in-memory order
            // so the printed ticket can list them.
            if (!string.IsNullOrEmpty(response.GiftCoupon))
            {
                var coupons = JsonUtils.Deserialize<List<ElecCoupon>>(response.GiftCoupon);
                order.CouponList = coupons;
            }

            #endregion

            var action = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[会员卡小额充值]操作,会员手机号为[{response.Mobile}],充值卡号为[{response.CardNo}],充值金额为[{DecimalUtils.Fen2Yuan(response.RechargeAmount)}]";
            WriteBizLog(LogAction.ADD, ModuleKeyCode.VipSmallAmount, action, "", response.TradeNo, DecimalUtils.Fen2Yuan(response.RechargeAmount));

            if (order != null)
            {
                // 打印小额充值小票
                _ = Task.Run(async () =>
               {
                   await PrintHelper.PrintVipRechargeTicket(PrintTicketEnum.会员卡充值, order);
               });
            }

            // Reloads the member by card number so balances reflect the top-up; this also reruns
            // ChangeCard and LoadMemberSmallRecharge and may offer to apply the member to the
            // sale.
            await this.QueryMember(Card.CardNo);
            await AlertDialog.ShowInfoMessage(msg.ToString());
        }

        /// <summary>
        /// 更新小额充值单的支付状态
        /// </summary>
        /// <param name="scanPayResult"></param>
        /// <returns></returns>
        public async Task UpdateSmallRechargeStatusAfterPay(ScanPayResult scanPayResult)
        {
            // Resolves the pay mode from the scan result's pay type, and refuses pay types that
            // are not in the cached list.
            var mode = BusinessDataCache.Cache.GetPayMode(scanPayResult.PayType);
            ThrowMsgExIF(mode == null, "不支持的支付方式");

            // Both the order and its pay record are found by the scan result's trade number and
            // updated within one ExecuteForTran call; a missing row throws and stops the update.
            await MemberBusiness.Instance.ExecuteForTran(db =>
            {
                var datetimeStr = DateTime.Now.ToDateTimeString();
                //更新充值单支付状态
                var order = db.Find<CardRechargeOrder>(o => o.TradeNo == scanPayResult.TradeNo);
                ThrowMsgExIF(order == null, "充值订单找不到");

                order.PayStatus = OrderPaymentStatus.PAID;
                db.Update(order);

                //更新充值单支付记录
                var payRecord = db.Find<CardRechargeOrderPay>(o => o.TradeNo == scanPayResult.TradeNo);
                ThrowMsgExIF(payRecord == null, "充值订单支付记录找不到");
                // The pay record saved before payment is overwritten with the mode actually used
                // and the amounts and channel data from the scan result.
                payRecord.No = mode.No;
                payRecord.Name = mode.Name;
                payRecord.Amount = scanPayResult.PaidAmount;
                payRecord.InputAmount = scanPayResult.PaidAmount;
                payRecord.PaidAmount = scanPayResult.PaidAmount;
                payRecord.OverAmount = 0.00M;
                payRecord.ChangeAmount = 0.00M;
                payRecord.PlatformDiscount = scanPayResult.PlatformDiscount;
                payRecord.PlatformPaid = scanPayResult.PlatformPaid;
                payRecord.PayNo = scanPayResult.PayNo;
                payRecord.ChannelNo = scanPayResult.ChannelNo;
                payRecord.PayChannel = scanPayResult.PayChannel;
                payRecord.VoucherNo = scanPayResult.VoucherNo;
                payRecord.Status = 1;
                payRecord.StatusDesc = scanPayResult.StatusDesc;
                payRecord.Subscribe = scanPayResult.Subscribe;
                payRecord.AccountName = scanPayResult.AccountName;
                payRecord.BankType = scanPayResult.BankType;
                payRecord.PayTime = datetimeStr;
                payRecord.IncomeFlag = mode.IncomeFlag;
                payRecord.PointFlag = mode.PointFlag;
                db.Update(payRecord);
            });
        }

        /// <summary>
        /// 更新小额充值单的充值状态
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public async Task<CardRechargeOrder> UpdateSmallRechargeStatusAfterRecharge(MemberCardRechargeResponse response)
        {
            // Converts every fen amount in the response to yuan before storing it on the order.
            var preAmountYuan = DecimalUtils.Fen2Yuan(response.PreAmount);
            var rechargeAmountYuan = DecimalUtils.Fen2Yuan(response.RechargeAmount);
            var giftAmountYuan = DecimalUtils.Fen2Yuan(response.GiftAmount);
            var prePointYuan = DecimalUtils.Fen2Yuan(response.PrePoint);
            var giftPointYuan = DecimalUtils.Fen2Yuan(response.GiftPoint);
            var aftAmountYuan = DecimalUtils.Fen2Yuan(response.AftAmount);
            var aftPointYuan = DecimalUtils.Fen2Yuan(response.AftPoint);
            // Declared outside the lambda so the order found inside ExecuteForTran can be
            // returned.
            CardRechargeOrder order = null;
            await MemberBusiness.Instance.ExecuteForTran(db =>
            {
                var datetimeStr = DateTime.Now.ToDateTimeString();
                //查找小额充值单
                order = db.Find<CardRechargeOrder>(o => o.TradeNo == response.TradeNo);
                ThrowMsgExIF(order == null, "充值订单找不到");
                order.VoucherNo = response.VoucherNo;
                order.PreAmount = preAmountYuan;
                order.ChargeAmount = rechargeAmountYuan;
                order.ActualAmount = rechargeAmountYuan;
                // Total credited is the recharge plus the gift, both in yuan.
                order.TotalChargeAmount = rechargeAmountYuan + giftAmountYuan;
                order.GiftAmount = giftAmountYuan;
                order.AftAmount = aftAmountYuan;
                order.PrePoint = prePointYuan;
                order.GiftPoint = giftPointYuan;
                order.AftPoint = aftPointYuan;
                order.CouponDetail = response.GiftCoupon;
                order.GiftDetail = null;
                order.RechargeStatus = RechargeStatusEnum.SUCCESS;
                order.FinishDate = datetimeStr;
                order.RequestMessage = null; //充值成功后清空请求信息
                db.Update(order);

                //查找小额充值单付款记录
                var orderPay = db.Find<CardRechargeOrderPay>(o => o.TradeNo == response.TradeNo);
                ThrowMsgExIF(orderPay == null, "充值订单支付记录找不到");
                orderPay.FinishDate = datetimeStr;
                db.Update(orderPay);

                // Set after the order's Update call, so these pay mode values are not part of that
                // update; they serve the returned object used for the ticket.
                order.PayTypeNo = orderPay.No;
                order.PayTypeName = orderPay.Name;
            });
            return order;
        }

        /// <summary>
        /// 小额充值参数检查
        /// </summary>
        /// <exception cref="MsgException"></exception>
        private void CheckDataForRecharage()
        {
            this.CheckTrainingMode();

            this.CheckOnline();

            ThrowMsgExIF(this.Card == null, "会员卡不能为空");
            ThrowMsgExIF(this.Card.Status != (int)MemberCardStatusEnum.正常, "会员卡状态非法");
            ThrowMsgExIF(this.Card.IsStoredValue == 0, "当前卡类型没有开启储值功能，不允许小额充值");
            ThrowMsgExIF(this.SmallRecharge == null, "小额充值方案不能为空，请选择方案");
            ThrowMsgExIF(this.RechargePayAmount < this.SmallRecharge.RechargeAmount, "实收金额不能小于充值金额");
            ThrowMsgExIF(this.PayMode == null, "请选择支付方式");
        }

        /// <summary>
        /// 获取小额充值请求对象
        /// </summary>
        /// <returns></returns>
        private MemberSmallRechargeRequest GetMemberSmallRechargeRequest()
        {
            // Recharge and actual amounts both use the plan amount, not the cash received; any
            // excess is change and is never sent. A fresh snowflake id becomes the trade number
            // that links the local order, its pay record and the server call.
            return new MemberSmallRechargeRequest
            {
                TradeNo = SnowFlakeUtil.GetIdStr(),
                CardNo = Card.CardNo,
                RechargeAmount = DecimalUtils.Yuan2FenToInt(SmallRecharge.RechargeAmount),
                ActualAmount = DecimalUtils.Yuan2FenToInt(SmallRecharge.RechargeAmount),
                GiftAmount = DecimalUtils.Yuan2FenToInt(SmallRecharge.GiftAmount),
                SchemeId = SmallRecharge.SchemeId,
                SchemeDetailId = SmallRecharge.SchemeDetailId,
                PayTypeNo = PayMode.No,
                PayTypeName = PayMode.Name,
            };
        }

        /// <summary>
        /// 保存充值单,无论是否免支付,先保存充值单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<CardRechargeOrder> SaveSmallRechargeOrder(MemberSmallRechargeRequest request)
        {
            var needPayMode = !BusinessConsts.NEED_PAY_MODE_NOS.Contains(PayMode.No);
            var rechargeOrder = new CardRechargeOrder
            {
                Id = SnowFlakeUtil.GetIdStr(),
                TenantId = BusinessConsts.TenantId,
                TradeNo = request.TradeNo,
                MemberId = Member.Id,
                MemberNo = Member.No,
                MemberName = Member.Name,
                Mobile = Member.Mobile,
                CardNo = Card.CardNo,
                CardFaceNo = Card.CardFaceNo,
                SchemeId = SmallRecharge.SchemeId,
                SchemeNo = SmallRecharge.SchemeNo,
                PayStatus = needPayMode ? OrderPaymentStatus.PAID : OrderPaymentStatus.UNPAID,
                RechargeStatus = RechargeStatusEnum.WAIT,
                PreAmount = Card.TotalAmount,
                ChargeAmount = SmallRecharge.RechargeAmount,
                ActualAmount = SmallRecharge.RechargeAmount,
                GiftAmount = SmallRecharge.GiftAmount,
                TotalChargeAmount = SmallRecharge.RechargeAmount + SmallRecharge.GiftAmount,
                PrePoint = Member.TotalPoint,
                RequestMessage = JsonConvert.SerializeObject(request),
                WorkerNo = BusinessConsts.WorkerNo,
                WorkerName = BusinessConsts.WorkerName,
                StoreId = BusinessConsts.StoreId,
                StoreNo = BusinessConsts.StoreNo,
                StoreName = BusinessConsts.StoreName,
                PosNo = BusinessConsts.PosNo,
                ShiftId = BusinessConsts.ShiftId,
                ShiftNo = BusinessConsts.ShiftNo,
                ShiftName = BusinessConsts.ShiftName,
                CreateUser = BusinessConsts.WorkerNo,
            };
            var pay = new CardRechargeOrderPay
            {
                Id = SnowFlakeUtil.GetIdStr(),
                TenantId = BusinessConsts.TenantId,
                TradeNo = rechargeOrder.TradeNo,
                OrderId = rechargeOrder.Id,
                OrderNo = 1,
                No = PayMode.No,
                Name = PayMode.Name,
                Amount = rechargeOrder.ChargeAmount,
                InputAmount = rechargeOrder.ChargeAmount,
                PaidAmount = rechargeOrder.ChargeAmount,
                OverAmount = 0M,
                ChangeAmount = 0M,
                Status = needPayMode ? 1 : 0,
                StatusDesc = string.Empty,
                PointFlag = PayMode.PointFlag,
                IncomeFlag = PayMode.IncomeFlag,
                ShiftId = BusinessConsts.ShiftId,
                ShiftNo = BusinessConsts.ShiftNo,
                ShiftName = BusinessConsts.ShiftName,
                CreateUser = BusinessConsts.WorkerNo,
            };
            await MemberBusiness.Instance.ExecuteForTran(db =>
            {
                db.Insert(rechargeOrder);
                db.Insert(pay);
            });
            return rechargeOrder;
        }

        /// <summary>
        /// Keeps only pay types whose RechargeFlag and FrontFlag are both 1.
        /// </summary>
        private void LoadPayMode()
        {
            this.PayModes = BusinessDataCache.Cache.PayTypes.Where(o => o.RechargeFlag == 1 && o.FrontFlag == 1).ToList();
        }

        /// <summary>
        /// 加载小额充值方案
        /// </summary>
        /// <returns></returns>
        private async Task LoadMemberSmallRecharge()
        {
            if (this.Member == null || this.Card == null)
            {
                IsShowSmallRecharge = false;
                return;
            }

            if (this.PayAmount <= (this.Card.TotalAmount + this.Card.CreditAmount))
            {
                IsShowSmallRecharge = false;
                return;
            }
            await Invoke(async () =>
            {
                CheckOnline();
                var smallRecharge = await MemberBusiness.Instance.GetMemberSmallRecharge(Card.CardNo, PayAmount);
                if (!smallRecharge.MarketingList.IsNullOrEmpty())
                {
                    IsShowSmallRecharge = true;
                    SmallRecharges = smallRecharge.MarketingList;
                    await OnSmallRechargeSelected(SmallRecharges.FirstOrDefault());
                }
                else
                {
                    IsShowSmallRecharge = false;
                }
            });
        }

        /// <summary>
        /// 1 切换充值方案
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private Task OnSmallRechargeSelected(MemberSmallRecharge item)
        {
            this.SmallRecharge = item;
            this.RechargePayAmount = item.RechargeAmount;
            return Task.CompletedTask;
        }

        /// <summary>
        /// 2 切换了实收金额
        /// </summary>
        /// <returns></returns>
        private Task OnRechargePayAmountChanged()
        {
            var payAmount = this.RechargePayAmount;
            var rechargeAmount = this.SmallRecharge?.RechargeAmount;
            this.RechargeReturnAmount = (payAmount - rechargeAmount) ?? 0;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Lays out the recharge panel beside the pay panel, widening the dialog only when the
        /// recharge panel is shown. Each helper runs inside its own region, so it may number its
        /// own frames from 0 without clashing with the numbers used here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, "style", "width: " + (IsShowSmallRecharge ? "47.5rem" : "31.67rem"));

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");

            builder.OpenRegion(5);
            BuildSmallRechargePanel(builder);
            builder.CloseRegion();

            builder.OpenRegion(6);
            BuildPayPanel(builder);
            builder.CloseRegion();

            builder.CloseElement();

            builder.OpenRegion(7);
            BuildFooter(builder);
            builder.CloseRegion();

            builder.AddMarkupContent(8, "<div class=\"m-tips\"><i class=\"fa-solid fa-circle-info\"></i> <span>客户已付款，收银系统没有结账，请点击手工核销</span></div>");
            builder.CloseElement();
        }

        /// <summary>
        /// 小额充值区域
        /// </summary>
        private void BuildSmallRechargePanel(RenderTreeBuilder builder)
        {
            // Always rendered and hidden through CSS display, so the layout stays the same whether
            // or not plans are shown.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-left");
            builder.AddAttribute(2, "style", "display: " + (IsShowSmallRecharge ? "flex" : "none"));

            builder.OpenComponent<BootstrapBlazor.Components.Card>(3);
            builder.AddAttribute(4, "Class", "m-card");
            builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)(header => header.AddContent(0, "充值活动")));
            builder.AddAttribute(6, "BodyTemplate", (RenderFragment)BuildSmallRechargeList);
            builder.CloseComponent();

            builder.OpenComponent<BootstrapBlazor.Components.Card>(7);
            builder.AddAttribute(8, "style", "margin-top: 1.25rem; flex: 1");
            builder.AddAttribute(9, "BodyTemplate", (RenderFragment)BuildRechargeForm);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// One clickable tile per plan showing its recharge and gift amounts; the tile whose
        /// SchemeDetailId matches the selection is marked selected.
        /// </summary>
        private void BuildSmallRechargeList(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "recharge-list");
            if (!SmallRecharges.IsNullOrEmpty())
            {
                foreach (var item in SmallRecharges)
                {
                    builder.OpenElement(2, "div");
                    builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSmallRechargeSelected(item)));
                    builder.AddAttribute(4, "class", "recharge-item " + (item.SchemeDetailId == SmallRecharge?.SchemeDetailId ? "selected" : ""));
                    builder.AddAttribute(5, "tabindex", item.GetHashCode());
                    builder.OpenElement(6, "span");
                    builder.AddContent(7, $"充{item.RechargeAmount}送{item.GiftAmount}");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Received and change inputs stay disabled until a plan is selected; the change input is
        /// read-only and is only updated through OnRechargePayAmountChanged.
        /// </summary>
        private void BuildRechargeForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Row>(0);
            builder.AddAttribute(1, "RowType", RowType.Inline);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<BootstrapInputNumber<decimal>>(0);
                content.AddAttribute(1, "ShowLabel", (bool?)true);
                content.AddAttribute(2, "DisplayText", "实收：");
                content.AddAttribute(3, "Min", "0");
                content.AddAttribute(4, "IsDisabled", SmallRecharge == null);
                content.AddAttribute(5, "FormatString", "#0.##");
                content.AddAttribute(6, "Value", RechargePayAmount);
                // Recomputes the change every time the received amount is edited.
                content.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<decimal>(this, async value =>
                {
                    RechargePayAmount = value;
                    await OnRechargePayAmountChanged();
                }));
                content.AddAttribute(8, "ValueExpression", (Expression<Func<decimal>>)(() => RechargePayAmount));
                content.CloseComponent();

                content.OpenComponent<BootstrapInputNumber<decimal>>(9);
                content.AddAttribute(10, "ShowLabel", (bool?)true);
                content.AddAttribute(11, "DisplayText", "找零：");
                content.AddAttribute(12, "Min", "0");
                content.AddAttribute(13, "IsDisabled", SmallRecharge == null);
                content.AddAttribute(14, "readonly", "readonly");
                content.AddAttribute(15, "FormatString", "#0.##");
                content.AddAttribute(16, "Value", RechargeReturnAmount);
                content.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => RechargeReturnAmount = value));
                content.AddAttribute(18, "ValueExpression", (Expression<Func<decimal>>)(() => RechargeReturnAmount));
                content.CloseComponent();
            }));
            builder.CloseComponent();

            // The pay mode picker is left out entirely when no recharge pay modes are loaded.
            if (!PayModes.IsNullOrEmpty())
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "paymode-wrap");
                builder.OpenComponent<DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components.PayModeComp>(5);
                builder.AddAttribute(6, "IsMergeScanPay", true);
                builder.AddAttribute(7, "PayModes", PayModes);
                builder.AddAttribute(8, "SelectedMode", PayMode);
                builder.AddAttribute(9, "SelectedModeChanged", EventCallback.Factory.Create<PayMode>(this, value => PayMode = value));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "btn-wrap");
            builder.OpenComponent<BootstrapBlazor.Components.Button>(12);
            builder.AddAttribute(13, "Text", "充值");
            builder.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Recharge));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// 储值卡支付区域
        /// </summary>
        private void BuildPayPanel(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-right");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "pay-form m-form m-form-label-align-right");

            builder.OpenRegion(4);
            // Shows the unreceived amount as the amount due, while the paid-amount input below is
            // capped by PayAmount.
            BuildFormItem(builder, "应付：", UnReceivedAmount, "font-size: 2rem; color: red;");
            builder.CloseRegion();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-form-item");
            builder.AddMarkupContent(7, "<div class=\"m-form-label\">现付：</div>");
            builder.OpenComponent<BootstrapInputNumber<decimal>>(8);
            builder.AddAttribute(9, "style", "flex: 1; font-size: 1.2rem; color: red;");
            builder.AddAttribute(10, "IsDisabled", !CanUpdatePaidAmount);
            builder.AddAttribute(11, "Min", "0");
            builder.AddAttribute(12, "Max", PayAmount.ToString());
            builder.AddAttribute(13, "Value", PaidAmount);
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => PaidAmount = value));
            builder.AddAttribute(15, "ValueExpression", (Expression<Func<decimal>>)(() => PaidAmount));
            builder.CloseComponent();
            builder.CloseElement();

            // With no card the cashier types a keyword and queries; with a card the member's
            // details and a password field are shown.
            if (Card == null)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "m-form-item column-span-2");
                builder.OpenComponent<BootstrapInput<string>>(18);
                builder.AddAttribute(19, "style", "flex: 1;");
                builder.AddAttribute(20, "IsTrim", true);
                builder.AddAttribute(21, "PlaceHolder", "手机号、卡号、付款码");
                builder.AddAttribute(22, "Value", Keyword);
                builder.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Keyword = value));
                builder.AddAttribute(24, "ValueExpression", (Expression<Func<string>>)(() => Keyword));
                builder.CloseComponent();
                builder.OpenComponent<BootstrapBlazor.Components.Button>(25);
                builder.AddAttribute(26, "style", "margin-left: 0.625rem; width: 6.25rem;");
                builder.AddAttribute(27, "Text", "查询");
                builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => QueryMember(Keyword)));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenRegion(29);
                BuildFormItem(builder, "卡号：", Card.CardNo, null);
                builder.CloseRegion();

                builder.OpenRegion(30);
                BuildFormItem(builder, "会员姓名：", Member.Name, null);
                builder.CloseRegion();

                builder.OpenRegion(31);
                BuildFormItem(builder, "卡内余额：", Card.TotalAmount, null);
                builder.CloseRegion();

                builder.OpenRegion(32);
                BuildFormItem(builder, "信用额度：", Card.CreditAmount, null);
                builder.CloseRegion();

                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "m-form-item column-span-2");
                builder.AddMarkupContent(35, "<div class=\"m-form-label\">密码：</div>");
                builder.OpenComponent<BootstrapInput<string>>(36);
                builder.AddAttribute(37, "style", "flex: 1;");
                // The password box is read-only, so the password is entered through the keypads
                // below, which write it via KeyInput.
                builder.AddAttribute(38, "Readonly", true);
                builder.AddAttribute(39, "PlaceHolder", "请输入6位密码");
                builder.AddAttribute(40, "type", "password");
                builder.AddAttribute(41, "IsTrim", true);
                builder.AddAttribute(42, "Value", Password);
                builder.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Password = value));
                builder.AddAttribute(44, "ValueExpression", (Expression<Func<string>>)(() => Password));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(45, "<div class=\"m-form-item column-span-2\"><div class=\"m-form-label\">付款提示：</div><div class=\"m-form-value\" style=\"color: red;\"><i class=\"fa-solid fa-share-alt\"></i> <span style=\"margin-left: 0.3125rem; \">请输入6位密码</span></div></div>");
            }

            builder.CloseElement();

            // Both keypads bind KeyInput, so the same keys fill the keyword before a card is
            // chosen and the password after.
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "keyboard-wrap");
            builder.OpenComponent<FloatNoKeyboardComp>(48);
            builder.AddAttribute(49, "Value", KeyInput);
            builder.AddAttribute(50, "ValueChanged", EventCallback.Factory.Create<string>(this, value => KeyInput = value));
            builder.CloseComponent();
            builder.OpenComponent<KeyInputComp>(51);
            builder.AddAttribute(52, "Value", KeyInput);
            builder.AddAttribute(53, "ValueChanged", EventCallback.Factory.Create<string>(this, value => KeyInput = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Static helper for one label and value row; the label is inserted as raw markup, while
        /// the value goes through AddContent and is rendered as text.
        /// </summary>
        private static void BuildFormItem(RenderTreeBuilder builder, string label, object value, string style)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-form-item");
            builder.AddMarkupContent(2, $"<div class=\"m-form-label\">{label}</div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-form-value");
            if (style != null)
            {
                builder.AddAttribute(5, "style", style);
            }
            builder.AddContent(6, value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Footer buttons: cancel closes with Close, confirm runs Submit, and manual verification
        /// runs Check.
        /// </summary>
        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-dialog-footer");

            builder.OpenComponent<BootstrapBlazor.Components.Button>(2);
            builder.AddAttribute(3, "Color", BootstrapBlazor.Components.Color.Secondary);
            builder.AddAttribute(4, "Text", "取消");
            builder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(DialogResult.Close)));
            builder.AddAttribute(6, "IsAsync", true);
            builder.CloseComponent();

            builder.OpenComponent<BootstrapBlazor.Components.Button>(7);
            builder.AddAttribute(8, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddAttribute(9, "Text", "确定(Enter)");
            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(11, "IsAsync", true);
            builder.CloseComponent();

            builder.OpenComponent<BootstrapBlazor.Components.Button>(12);
            builder.AddAttribute(13, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddAttribute(14, "Text", "手工核销");
            builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Check));
            builder.AddAttribute(16, "IsAsync", true);
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
