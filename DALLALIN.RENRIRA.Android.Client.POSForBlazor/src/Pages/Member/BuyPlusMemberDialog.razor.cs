/*
 * Sells a PLUS membership to a member at the point of sale. On start it offers the cached pay
 * types flagged for PLUS and front use, queries the member's purchase schemes, selects the first
 * one and builds a text description of it. Choosing a pay mode validates the state and writes an
 * order plus one pay record locally in a transaction. It then routes by pay-mode code to a
 * scan-pay dialog, a member-card dialog or straight to recharge. Each path marks the local order
 * paid, then DoRecharge posts it to the server and, on status "0", stores the server id, logs,
 * prints and closes; Member, Card, Scheme and PayMode are state shared by all these steps.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    public partial class BuyPlusMemberDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Its Id drives the scheme query at start, and Submit replaces it with the result of a
        /// lookup.
        /// </summary>
        [Parameter]
        public Model.Member Member { get; set; }

        /// <summary>
        /// May be null; the order and pay then store an empty card face number, and CheckData only
        /// checks the card's status when a card is present.
        /// </summary>
        [Parameter]
        public MemberCard Card { get; set; } 

        /// <summary>
        /// Schemes returned for the current member, reloaded whenever Member changes.
        /// </summary>
        List<PlusMemberRechargeScheme> Schemes { get; set; } = new List<PlusMemberRechargeScheme>();

        /// <summary>
        /// Search text handed to GetMember by Submit.
        /// </summary>
        private string Keyword { get; set; }

        /// <summary>
        /// The selected scheme; it is null when the query returns none, which empties the
        /// description and makes CheckData fail.
        /// </summary>
        private PlusMemberRechargeScheme Scheme { get; set; }

        private string SchemeDesc { get; set; }

        private List<PayMode> PayModes { get; set; } = new List<PayMode>();

        /// <summary>
        /// Its No decides which payment path OnPayModeChanged takes.
        /// </summary>
        private PayMode PayMode { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Pay modes come from the local cache synchronously before the scheme query is
            // awaited.
            LoadPayMode();
            await LoadPlusMemberScheme();
        }

        private void LoadPayMode()
        {
            // Only types with both PlusFlag and FrontFlag equal to 1 are offered.
            PayModes = (from o in BusinessDataCache.Cache.PayTypes
             where o.PlusFlag == 1 && o.FrontFlag == 1
             select o).ToList();
        }

        private async Task LoadPlusMemberScheme()
        {
            var api = new MemberApi() ;
            // Needs Member to be set already, since its Id is dereferenced here.
            Schemes = await api.PlusMemberRechargeSchemeQuery(Member.Id);
            // Defaults to the first scheme, or null for an empty list.
            Scheme = Schemes.FirstOrDefault();
            BuildSchemeDesc();
        }

        private void BuildSchemeDesc()
        {
            if (Scheme == null)
            {
                SchemeDesc = string.Empty;
                return;
            }
            // A PurchaseTimes of 0 is treated as no limit by writing 999999 into the scheme object
            // itself, so the later BuyTimes >= PurchaseTimes check in CheckData sees the replaced
            // value too.
            if(Scheme.PurchaseTimes==0)
            {
                Scheme.PurchaseTimes = 999999;
            }
            // For example BuyTimes 3 and PurchaseTimes 3 show only the limit notice and no quota
            // or coupon text.
            if (Scheme.BuyTimes>= Scheme.PurchaseTimes)
            {
                SchemeDesc = "*******温馨提示*******\r\n该方案已达限购次数,请选择其他购买方案";
                return;
            }

            // seq numbers only the gift sections that apply, in the order coupon, package, fixed
            // coupon, fixed package; with only IsCoupon and IsCouponFixed set they become 1 and 2.
            var seq = 0;
            StringBuilder desc = new StringBuilder();
            //消费限额
            if(Scheme.ConsumptionQuota>0)
            {
                // The quota paragraph appears only for a positive quota, with the amount rounded
                // by OrderUtils.ToRound.
                desc.AppendLine($"*******PLUS价格商品消费限额*******\r\nPLUS会员有效期间,可购买PLUS价格商品的累计消费限额为{OrderUtils.ToRound(Scheme.ConsumptionQuota)}元,超过这个额度,则不再享受PLUS价格");
            }
            // When all four gift flags are 0 the text ends here with a no-coupon line, after any
            // quota paragraph already added.
            if (Scheme.IsCoupon == 0 && Scheme.IsCouponPackage == 0 && Scheme.IsCouponFixed == 0 && Scheme.IsCouponPackageFixed == 0)
            {
                desc.AppendLine("*******暂无PLUS会员优惠券*******");
                SchemeDesc = desc.ToString();
                return;
            }
            desc.AppendLine("*******PLUS会员优惠券说明*******");
            //会员优惠券
            if (Scheme.IsCoupon == 1)
            {
                // A gift day of 0 means the coupons are given right after purchase; otherwise, for
                // example, 7 produces a line saying they come 7 days after purchase.
                if (Scheme.CouponGiftDay == 0)
                {
                    desc.AppendLine($"{seq+1}.购买后立即赠送优惠券");
                }
                else
                {
                    desc.AppendLine($"{seq + 1}.购买后{Scheme.CouponGiftDay}天赠送优惠券");
                }
                // The coupon list is added only when GiftCoupon is not null.
                if(Scheme.GiftCoupon!=null)
                {
                    desc.AppendLine("*******优惠券描述*******");
                    foreach (var item in Scheme.GiftCoupon) 
                    {
                        desc.AppendLine($"{item.CouponName}   数量：{item.Quantity}");
                    }
                  
                }
                seq++;
            }
            //会员券包
            if (Scheme.IsCouponPackage == 1)
            {
                if (Scheme.CouponPackageGiftDay == 0)
                {
                    desc.AppendLine($"{seq + 1}.购买后立即赠送券包");
                }
                else
                {
                    desc.AppendLine($"{seq + 1}.购买后{Scheme.CouponPackageGiftDay}天赠送券包");
                }

                desc.AppendLine("*******券包描述*******");
                // Each package line is followed by one line for every coupon in its Details.
                foreach (var item in Scheme.GiftCouponPackage)
                {
                    desc.AppendLine($"{item.PackageName}   数量：{item.Quantity}");
                    foreach (var detailCoupon in item.Details)
                    {
                        desc.AppendLine($"{detailCoupon.CouponName}   数量：{item.Quantity}");
                    }

                }
                seq++;

            }
            //固定会员优惠券
            if (Scheme.IsCouponFixed == 1)
            {

                // CouponDay is the day of the month on which the fixed coupons are sent.
                desc.AppendLine($"{seq + 1}.每月固定{Scheme.CouponDay}号送券");
                desc.AppendLine("*******优惠券描述*******");
                foreach (var item in Scheme.GiftCouponFixed)
                {
                    desc.AppendLine($"{item.CouponName}   数量：{item.Quantity}");
                }
                seq++;
            }
            //固定会员券包
            if (Scheme.IsCouponPackageFixed == 1)
            {
                desc.AppendLine($"{seq + 1}.每月固定{Scheme.CouponPackageDay}号赠送券包");
                desc.AppendLine("*******券包描述*******");
                foreach (var item in Scheme.GiftCouponPackageFixed)
                {
                    desc.AppendLine($"{item.PackageName}   数量：{item.Quantity}");
                    foreach (var detailCoupon in item.Details)
                    {
                        desc.AppendLine($"{detailCoupon.CouponName}   数量：{item.Quantity}");
                    }

                }
                seq++;
            }

            SchemeDesc = desc.ToString();
        }

        /// <summary>
        /// Looks up the member by Keyword, takes the first card with Status 1 (null if none), and
        /// reloads the schemes so Scheme and its description follow the new member.
        /// </summary>
        public override async Task Submit()
        {
             await InvokeInLoading(async ()=>
             {
                 var member = await MemberBusiness.Instance.GetMember(Keyword, true);
                 Member = member;
                 this.Card = member.CardList.FirstOrDefault(o=>o.Status==1);
                 await LoadPlusMemberScheme();
             });     
        }

        /// <summary>
        /// Runs the whole purchase when the pay mode changes; CheckData throws before anything is
        /// saved if the state is invalid.
        /// </summary>
        private async Task OnPayModeChanged()
        {
            await InvokeInLoading(async () =>
            {
                CheckData();
                // Only codes outside the five routed ones ask for confirmation, since those five
                // open their own payment dialogs; if the user declines, no order is saved.
                if (this.PayMode.No is not ("04" or "05" or "09" or "0405" or "02")
                    && await AlertDialog.ShowConfirm("确认购买plus会员吗？", "操作提示", true, true, BootstrapBlazor.Components.Size.Small, "确认", "取消") != DialogResult.Yes)
                {
                    return;
                }
              
                    // The order is saved before any payment so that the payment callbacks can find
                    // it again by TradeNo.
                    var order =await SavePlusRechargeOrder();
                
                    switch (this.PayMode.No) 
                    {
                        case "04":
                        case "05":
                        case "09":
                        case "0405":
                            await OnlinePay(order);
                            break;
                        case "02":
                            await CardPay(order);
                            break;
                        // Any other code goes straight to recharge with the order exactly as
                        // saved.
                        default:
                            await DoRecharge(order);
                            break;
                }
               
            });
        }

        /// <summary>
        /// Shows the scan-pay dialog; the pay number joins store number and trade number with an
        /// underscore, e.g. store "S1" and trade "123" give "S1_123".
        /// </summary>
        private async Task OnlinePay(PlusMemberRechargeOrder order)
        {
            var payNo = $"{BusinessConsts.StoreNo}_{order.TradeNo}";
            var dialogResult = await AlertDialog.ShowDialog<ScanPayDialogComp, DialogResult>(new DialogCompOption()
            {
                Size = BootstrapBlazor.Components.Size.Medium,
                Title = "扫码支付",
                ComponentParamters = new Dictionary<string, object>
                {
                    ["BusType"] = OnLinePayBusTypeEnum.购买PLUS会员,
                    ["BusNo"] = order.TradeNo,
                    ["PayNo"] = payNo,
                    ["PayAmount"] = order.PaidAmount,
                    ["OnPaySuccessCallback"] = (Func<ScanPayResult, Task<OnlinePayQuoteVModel>>)(async result =>
                    {
                        // Reassigns the captured order so DoRecharge receives the reloaded row
                        // carrying its updated pay.
                        order = await UpdateOrderStatusForPaySuccessByScanPay(result);
                        await DoRecharge(order);
                        return new OnlinePayQuoteVModel()
                        {
                            OnlinePayLogId = result.OnlinePayLogId,
                            QuotePayNo = result.PayNo,
                            QuoteTradeNo=order.TradeNo
                        };
                    })
                }
            });
        }

        /// <summary>
        /// Shows the card-pay dialog with two callbacks: a passed check consumes from the card and
        /// then marks the order paid, while pay success only marks it paid; both then recharge.
        /// UnReceivedAmount is the full PaidAmount because a single pay covers the order.
        /// </summary>
        private async Task CardPay(PlusMemberRechargeOrder order)
        {
            var payNo = $"{BusinessConsts.StoreNo}_{order.TradeNo}";
            var dialogResult = await AlertDialog.ShowDialog<CardPayDialogComp, DialogResult>(new DialogCompOption()
            {
                Size = BootstrapBlazor.Components.Size.Medium,
                Title = "会员卡支付",
                Class= "m-dialog-width-auto",
                ComponentParamters = new Dictionary<string, object>
                {
                    ["Member"]=Member,
                    ["Card"]=Card,
                    ["BusType"] = OnLinePayBusTypeEnum.购买PLUS会员,
                    ["BusNo"] = order.TradeNo,
                    ["PayNo"] = payNo,
                    ["PayAmount"] = order.PaidAmount,
                    ["UnReceivedAmount"] = order.PaidAmount,
                    ["OnCheckSuccessCallback"] = (Func<MemberCardPayEntity, Task>)(async entity =>
                    {
                        await OnCheckSuccessCallback(order, entity);
                    }),
                    ["OnPaySuccessCallback"] = (Func<ScanPayResult, Task<OnlinePayQuoteVModel>>)(async result =>
                    {
                        await OnPaySuccessCallback(order);
                        return new OnlinePayQuoteVModel()
                        {
                            OnlinePayLogId = result.OnlinePayLogId,
                            QuotePayNo = result.PayNo,
                            QuoteTradeNo=result.TradeNo
                        };
                    })
                }
            });
        }

        private async Task OnCheckSuccessCallback(PlusMemberRechargeOrder order,MemberCardPayEntity entity)
        {
            // The consumption runs before the order is marked paid; if it throws, the local order
            // stays unpaid.
            await MemberBusiness.Instance.MemberConsume(entity);
            order = await UpdateOrderStatusForPaySuccessByCardPay(order.TradeNo);
            await DoRecharge(order);
        }

        private async Task OnPaySuccessCallback(PlusMemberRechargeOrder order)
        {
            order = await UpdateOrderStatusForPaySuccessByCardPay(order.TradeNo);
            await DoRecharge(order);
        }

        /// <summary>
        /// Posts the order to the server and reads the reply by the keys msg, status, serverId and
        /// tradeNo.
        /// </summary>
        private async Task DoRecharge(PlusMemberRechargeOrder order)
        {
            var api = new MemberApi();
            var data = await api.PlusMemberRecharge(order);

            // Only a status of "0" saves the server id and finished status and leads to the log,
            // receipt and closing of the dialog.
            var msg = data["msg"].ToStr();
            if (data["status"].ToString() == "0")
            {
                var serverId = data["serverId"].ToString();
            
                // Stores serverId, the finished status and the finish time on the local order.
                await FinishedOrderRechargeStatus(order.TradeNo, serverId);  
                // The trade number from the server reply, not the local TradeNo, is what gets
                // shown and printed.
                var newTradeNo = data["tradeNo"];
                //操作日志
                var remark = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[购买PLUS会员]操作,PLUS会员手机号为[{Member.Mobile}],卡号为[{Card?.CardNo??string.Empty}]";
                this.WriteBizLog(LogAction.Add, Model.ModuleKeyCode.MemberPlusRecharge, remark);
                if (order != null)
                {
                    // Printing is started without awaiting, so the success message and the close
                    // do not wait for it.
                    _ = Task.Run(async () =>
                    {
                        await PrintHelper.PrintPlusRechargeTicket(PrintTicketEnum.购买PLUS会员, newTradeNo.ToString(), order,Scheme,Member);

                    });
                }

                await AlertDialog.ShowInfoMessage($"购买成功，单号：{newTradeNo}");
                await Close(DialogResult.Close);
            }
            else
            {
                // Any other status shows the server message and keeps the dialog open, with the
                // local order still unfinished.
                await AlertDialog.ShowErrorMessage(msg);
            }
        }

        /// <summary>
        /// In one transaction sets the order's payment status to 1 and stamps its pay record with
        /// the cached card pay mode; it throws if the mode, order or pay is missing.
        /// </summary>
        public async Task<PlusMemberRechargeOrder> UpdateOrderStatusForPaySuccessByCardPay(string tradeNo)
        {
            var mode = BusinessDataCache.Cache.GetCardPayMode();
            ThrowMsgExIF(mode == null, "不支持的支付方式");
            
            PlusMemberRechargeOrder order = null;
            await MemberBusiness.Instance.ExecuteForTran(db =>
            {
                // The pay time is taken inside the transaction.
                var now = DateTime.Now.ToDateTimeString();
                order = db.Find<PlusMemberRechargeOrder>(o => o.TradeNo == tradeNo);
                ThrowMsgExIF(order == null, "购买订单不能为空");
                
                order.PaymentStatus = 1;//消费单状态，0处理中，1完成

                db.Update(order);

                var pay = db.Find<PlusMemberRechargePays>(o => o.TradeNo == tradeNo);
                ThrowMsgExIF(pay == null, "购买订单支付记录不能为空");
                pay.No = mode.No;
                pay.Name = mode.Name;
                pay.Status = 1;
                pay.PayTime = now;
                pay.IncomeFlag = mode.IncomeFlag;
                pay.PointFlag = mode.PointFlag;
                
                db.Update(pay);

                // Pays is replaced with a list holding only this updated record, so DoRecharge
                // sends exactly one pay.
                order.Pays = new List<PlusMemberRechargePays>();
                order.Pays.Add(pay);
            });
            return order;
        }

        /// <summary>
        /// Works like the card path, but the pay mode comes from the result's PayType, and amounts,
        /// channel and voucher details are copied from the gateway result rather than from the
        /// scheme price.
        /// </summary>
        public async Task<PlusMemberRechargeOrder> UpdateOrderStatusForPaySuccessByScanPay(ScanPayResult payResult)
        {
            var payMode = BusinessDataCache.Cache.GetPayMode(payResult.PayType);
            ThrowMsgExIF(payMode == null, "不支持的支付方式");
            var now = DateTime.Now.ToDateTimeString();
            PlusMemberRechargeOrder order = null;
            await MemberBusiness.Instance.ExecuteForTran(db =>
            {
                order = db.Find<PlusMemberRechargeOrder>(o => o.TradeNo == payResult.TradeNo);
                ThrowMsgExIF(order == null, "购买订单不能为空");
                order.PaymentStatus = 1;//消费单状态，0处理中，1完成

                db.Update(order);

                var pay = db.Find<PlusMemberRechargePays>(o => o.TradeNo == payResult.TradeNo);
                ThrowMsgExIF(pay == null, "购买订单支付记录不能为空");
                pay.No = payMode.No;
                pay.Name = payMode.Name;
                pay.Amount = payResult.PaidAmount;
                pay.PaidAmount = payResult.PaidAmount;
                pay.PlatformDiscount = payResult.PlatformDiscount;
                pay.PlatformPaid = payResult.PlatformPaid;
                pay.PayNo = payResult.PayNo;
                pay.ChannelNo = payResult.ChannelNo;
                pay.PayChannel = payResult.PayChannel;
                pay.VoucherNo = payResult.VoucherNo;
                pay.Status = 1;
                pay.StatusDesc = payResult.StatusDesc;
                if (payResult.Subscribe != null)
                {
                    // Subscribe is text in the result and is parsed only when present; a
                    // non-numeric value makes int.Parse throw.
                    pay.Subscribe = int.Parse(payResult.Subscribe);
                }
                pay.AccountName = payResult.AccountName;
                pay.BankType = payResult.BankType;
                pay.PayTime = now;
                pay.IncomeFlag = payMode.IncomeFlag;
                pay.PointFlag = payMode.PointFlag;

                db.Update(pay);

                order.Pays = new List<PlusMemberRechargePays>();
                order.Pays.Add(pay);
            });
            return order;
        }

        /// <summary>
        /// Called only after the server accepts the recharge; marks the local order finished.
        /// </summary>
        public async Task<PlusMemberRechargeOrder> FinishedOrderRechargeStatus(string tradeNo, string serverId)
        {
            var now = DateTime.Now.ToDateTimeString();
            PlusMemberRechargeOrder order = null;
            await MemberBusiness.Instance.ExecuteForTran(db =>
            {
                order = db.Find<PlusMemberRechargeOrder>(o => o.TradeNo == tradeNo);
                ThrowMsgExIF(order == null, "购买订单不能为空");
                order.ServerId = serverId;
                order.OrderStatus = (int)PlusMemberRechargeOrderStatus.Finished;
                order.FinishDate = now;
                db.Update(order);
            });
            return order;
        }

        /// <summary>
        /// Builds the order and its single pay from Member, Card, Scheme, PayMode and
        /// BusinessConsts, and inserts both in one transaction.
        /// </summary>
        private async Task<PlusMemberRechargeOrder> SavePlusRechargeOrder()
        {
            // Codes not in NEED_PAY_MODE_NOS count as paid at once, so the order and pay start as
            // paid; the others start unpaid until a callback updates them.
            var paid = !BusinessConsts.NEED_PAY_MODE_NOS.Contains(this.PayMode.No);
            PlusMemberRechargeOrder rechargeOrder = new PlusMemberRechargeOrder();
            // Id and ClientId share one snowflake id, while TradeNo gets a separate one that the
            // later updates use as their lookup key.
            rechargeOrder.Id = SnowFlakeUtil.GetIdStr();
            rechargeOrder.ClientId = rechargeOrder.Id;
            rechargeOrder.TenantId = BusinessConsts.TenantId;

            rechargeOrder.TradeNo = SnowFlakeUtil.GetIdStr();
            rechargeOrder.StoreId = BusinessConsts.StoreId;
            rechargeOrder.StoreNo = BusinessConsts.StoreNo;
            rechargeOrder.StoreName = BusinessConsts.StoreName;
            rechargeOrder.PosNo = BusinessConsts.PosNo; 

            rechargeOrder.MemberId = Member.Id;
            rechargeOrder.MemberName = Member.Name;
            rechargeOrder.MemberMobileNo = Member.Mobile;
            rechargeOrder.MemberNo = Member.No;
            rechargeOrder.CardFaceNo = Card?.CardFaceNo??string.Empty;

            rechargeOrder.PlusDetailId = Scheme.Id;
            rechargeOrder.PlusProgrammeId = Scheme.TicketId;
            rechargeOrder.OrderStatus = (int)PlusMemberRechargeOrderStatus.Unfinished;
            rechargeOrder.PaymentStatus = paid ? (int)PlusMemberRechargeOrderPaymentStatus.Finished : (int)PlusMemberRechargeOrderPaymentStatus.Unfinished;
            rechargeOrder.PayCount =1;
            rechargeOrder.SaleAmount = Scheme.SalePrice;
            rechargeOrder.ReceivableAmount = Scheme.Price;
            rechargeOrder.PaidAmount= Scheme.Price;
            // DiscountAmount is SalePrice minus Price, e.g. a sale price of 199 and a price of 99
            // give 100.
            rechargeOrder.DiscountAmount = rechargeOrder.SaleAmount - rechargeOrder.ReceivableAmount;
            rechargeOrder.PrePoint = Member.TotalPoint;
            rechargeOrder.AddPoint = 0;
            // No points are added, so AftPoint equals PrePoint.
            rechargeOrder.AftPoint = rechargeOrder.PrePoint + rechargeOrder.AddPoint;

            rechargeOrder.ShiftId = BusinessConsts.Shift.Id;
            rechargeOrder.ShiftNo = BusinessConsts.Shift.No;
            rechargeOrder.ShiftName = BusinessConsts.Shift.Name;

            rechargeOrder.CreateUser = BusinessConsts.WorkerNo;

            List<PlusMemberRechargePays> pays = new List<PlusMemberRechargePays>();
            PlusMemberRechargePays pay = new PlusMemberRechargePays();
            pay.Id = SnowFlakeUtil.GetIdStr();
            pay.ClientId = pay.Id;
            // The pay is linked to the order through OrderId, ClientOrderId and the shared
            // TradeNo.
            pay.OrderId = rechargeOrder.Id;
            pay.ClientOrderId = rechargeOrder.ClientId;
            pay.TenantId = BusinessConsts.TenantId;

            pay.TradeNo = rechargeOrder.TradeNo;
            pay.StoreId = BusinessConsts.Store.Id;
            pay.StoreNo = BusinessConsts.StoreNo;
            pay.StoreName = BusinessConsts.StoreName;

            pay.OrderNo = 1;
            pay.No = PayMode.No;
            pay.Name = PayMode.Name;
            pay.Amount = Scheme.Price;
            pay.PaidAmount = Scheme.Price;
            pay.PayTime = DateTime.Now.ToDateTimeString();
            pay.CardNo = Member.CardNo;
            pay.MemberMobileNo = Member.Mobile;
            pay.CardFaceNo = Card?.CardFaceNo ?? string.Empty;
            pay.ShiftId = BusinessConsts.Shift.Id;
            pay.ShiftNo = BusinessConsts.Shift.No;
            pay.ShiftName = BusinessConsts.Shift.Name;
            pay.Status = paid ? (int)PlusMemberRechargePaysStatus.Paid : (int)PlusMemberRechargePaysStatus.Unpay;
            pay.StatusDesc = string.Empty;
            pay.PointFlag = PayMode.PointFlag;
            pay.IncomeFlag=PayMode.IncomeFlag;

            pay.CreateUser = BusinessConsts.WorkerNo;

            pays.Add(pay);

            rechargeOrder.Pays = pays;
            await MemberBusiness.Instance.ExecuteForTran(db =>
            {
                db.Insert(rechargeOrder);
                db.Insert(pay);
            });
            return rechargeOrder;
        }

        /// <summary>
        /// Throws on the first rule that fails; the training-mode and online checks run first.
        /// </summary>
        private void CheckData()
        {
            this.CheckTrainingMode();
            this.CheckOnline();
            // The null checks on Member and Scheme come before any Scheme property is read.
            ThrowMsgExIF(Member == null, "会员不能为空");
            ThrowMsgExIF(Scheme == null, "plus购买方案不能为空");
            // Compares against PurchaseTimes, which BuildSchemeDesc may already have replaced with
            // 999999.
            ThrowMsgExIF(Scheme.BuyTimes >= Scheme.PurchaseTimes, "该方案已达限购次数,请选择其他购买方案");
            ThrowMsgExIF(Card != null && Card.Status != (int)MemberCardStatusEnum.正常, "会员卡状态非法");
            ThrowMsgExIF(Scheme.Price <= 0, "付款金额非法，必须大于零");
            ThrowMsgExIF(PayMode == null, "请选择支付方式");
        }
    }
}
