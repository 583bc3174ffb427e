/*
 * Handles three parts of the cashier page: quantities for weighed products, the member attached to
 * the current order, and manual quantity or gift edits on order rows. Weighed products take their
 * quantity from the shared WeightUtils.Instance scale reading before reaching AddGridRow4Spec. A
 * member chosen in the search dialog goes through ApplyMember. That clears the previous member,
 * sets the new one on orderObject, reprices every row through ApplyAllItemVipDiscount and
 * ApplyPlusDiscount, and then refreshes the display fields. Quantity dialogs and scale readings
 * all end in ApplyQuantityChanged, which reruns promotions, splits off any leftover quantity into
 * a new row, reprints the label and writes a business log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Timers;
using AndroidX.Core.Content;
using SQLite;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Services;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using Android.OS;
using Android.Bluetooth;
using Java.Util;
using Android.Content;
using Android.App;
using Android.Media;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Business.Utils;
using System.Runtime;
using DALLALIN.RENRIRA.Android.Common.Utils;
using Microsoft.Extensions.DependencyInjection;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class Index : BasePage, IDisposable
    {
        /// <summary>
        /// 点击称重商品时获取对应的数量
        /// </summary>
        /// <param name="product"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        private async Task AddGridRowGetWeight(ProductExt product, decimal quantity, OrderItemJoinType joinType, decimal labelAmount = 0)
        {
            // The caller's quantity is used as is unless the product is weighed (WeightFlag 1) and
            // the quantity is zero. Only then is the scale consulted.
            decimal weight = quantity;
            if (product.WeightFlag.Equals(1) && weight.Equals(decimal.Zero))
            {
                //重量自动获取
                if (product.WeightWay.Equals(1))
                {

                    //当前秤稳定中,暂停2秒后再次取值
                    if (WeightUtils.Instance.Status == Model.WeightStatusEnum.STABLIZE)
                    {
                        // While the scale is still settling, wait in WaitSteelyardStable so that
                        // the status read on the next line reflects a settled reading rather than
                        // a transient one.
                        await WaitSteelyardStable();
                    }
                    // The status is read once here, after any wait, and every branch below decides
                    // on this single value.
                    Model.WeightStatusEnum weightStatus = WeightUtils.Instance.Status;
                    // A setting of "1" lets the 待称重 status into the manual-entry branch. A setting
                    // of "0" refuses manual entry in that branch. An empty or missing setting does
                    // neither.
                    string allowEditQuantityForWeight = BusinessDataCache.Cache.GetLineSalesSetting("allow_edit_quantity_for_weight_product");
                    //可连续称重
                    if (weightStatus == Model.WeightStatusEnum.STABLE)
                    {
                        // Only a STABLE status uses the scale's weight as the row quantity.
                        weight = WeightUtils.Instance.Weight;
                        bool weightContinueFlag = false;
                        // With continuous weighing, the scale holds the combined weight of items
                        // already rung up. The weight already recorded for this product is
                        // subtracted, so that only the newly added part is sold. For example, a
                        // scale showing 1.500 with 1.200 already on the order gives a row of
                        // 0.300.
                        if (orderBusiness.WeightContinueSwitch())
                        {
                            //取当前商品低于当前步长的总重量
                            decimal totalWeight = this.orderBusiness.GetWeightProductTotalQuantity(this.orderObject);
                            weight -= totalWeight;
                            //连续称重，数量取称上的一部分
                            weightContinueFlag = true;
                            // Execution continues after this message, so a zero or negative
                            // difference also reaches the checks below.
                            if (weight <= decimal.Zero)
                            {
                                await AlertDialog.ShowErrorMessage($"连续称重:未取到当前商品重量,请等待稳定后重试!");
                            }
                        }
                        // Only a strictly positive weight produces a row. The weightContinueFlag
                        // tells AddGridRow4Spec whether the quantity is a difference from
                        // continuous weighing.
                        if (weight < decimal.Zero)
                        {
                            await AlertDialog.ShowErrorMessage($"失败！当前秤重量：{weight}");
                        }
                        else if (weight == decimal.Zero)
                        {
                            await AlertDialog.ShowErrorMessage($"请放称重商品");
                        }
                        else
                        {
                            await AddGridRow4Spec(product, weight, joinType, weightContinueFlag);
                        }
                    }
                    else if (weightStatus == Model.WeightStatusEnum.UNSTABLE || weightStatus == Model.WeightStatusEnum.称重中
                        || weightStatus == Model.WeightStatusEnum.STABLIZE
                        || (weightStatus == Model.WeightStatusEnum.待称重 && allowEditQuantityForWeight == "1"))
                    {
                        //配置允许手工修改数量
                        if (!string.IsNullOrEmpty(allowEditQuantityForWeight) && allowEditQuantityForWeight.Equals("0"))
                        {
                            // Manual entry is refused only when the setting is exactly "0". The
                            // caller is told the current scale status.
                            await AlertDialog.ShowErrorMessage($"当前秤状态为{weightStatus}，计重商品不允许手工修改数量");
                            return;
                        }
                        //授权
                        await CheckAuthz(Model.ModuleKeyCode.EditOrderItemQuantity, PermissionUtils.GetModulePermission(Model.ModuleKeyCode.EditOrderItemQuantity), async authModel =>
                        {
                            // This runs as the CheckAuthz callback for the EditOrderItemQuantity
                            // permission. The weight passed here is still the caller's zero
                            // quantity, because no stable reading was taken.
                            await AddGridRow4Spec(product, weight, joinType);
                        });
                    }
                    else
                    {
                        //其他状态
                        await AlertDialog.ShowErrorMessage($"失败！当前秤状态：{weightStatus}");
                    }
                }
                else
                {
                    // Weighed products whose WeightWay is not 1 skip the scale entirely and are
                    // added with the quantity as passed.
                    await AddGridRow4Spec(product, weight, joinType);
                }

            }
            else
            {
                // Non-weighed products, and weighed ones given an explicit quantity, arrive here.
                // This is the only path that forwards labelAmount.
                await AddGridRow4Spec(product, weight, joinType, false, labelAmount);
            }
        }

        /// <summary>
        /// Returns true only when showing the dialog throws. The accept callback treats the entered
        /// value as a cumulative scale total and subtracts the weight already recorded for the
        /// order.
        /// </summary>
        private async Task<bool> OpenWeightQuantityDialog(ProductExt product, OrderItemJoinType joinType)
        {
            bool isException = false;
            try
            {
                await AlertDialog.ShowDialog<QuantityDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption()
                {
                    Title = "选择数量",
                    Size = BootstrapBlazor.Components.Size.Medium,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        ["OnAcceptClick"] = EventCallback.Factory.Create<decimal>(this, async (value) =>
                        {
                            var weight = value;
                            var totalWeight = this.orderBusiness.GetWeightProductTotalQuantity(this.orderObject);
                            // For example, entering 2.0 when 1.5 is already recorded passes 0.5 to
                            // AddGridRowGetWeight. Because that value is non-zero, it skips the
                            // scale and goes straight to the last branch there. An entry not above
                            // the recorded total is rejected.
                            if (weight > totalWeight)
                            {
                                //取差值
                                weight = value - totalWeight;
                                await AddGridRowGetWeight(product, weight, joinType);
                            }
                            else
                            {
                                await AlertDialog.ShowErrorMessage($"称重数量有误，上次称重数量大于本次称重数量！");
                            }
                        }),
                        //初始值为空值，默认上次称重数量
                        ["Quantity"] = string.Empty,
                        //称重商品
                        ["WeightFlag"] = 1
                    }
                });
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "数量更改异常");
            }

            return isException;
        }

        /// <summary>
        /// 加载会员
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ShowVipInfo()
        {
            // Opens the member detail dialog for the current member and acts on the action it
            // returns. A null result does nothing.
            bool isException = false;
            try
            {
                var tranEvtArgs = await AlertDialog.ShowDialog<VipDetailInfo, TransparentEventArgs>(new DialogCompOption()
                {
                    Title = "会员详情",
                    Size = BootstrapBlazor.Components.Size.Large,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        ["member"] = this.orderObject.Member
                    }
                });
                if (tranEvtArgs != null)
                {
                    switch (tranEvtArgs.Action)
                    {
                        // Closing the member card removes the member and its discounts first, then
                        // calls MemberDefaultSales with null.
                        case TransparentAction.CLOSE_MEMMBER_CARD:
                            await CancelMember();
                            await MemberDefaultSales(null);
                            break;
                        // Querying another member requires the EntryVip permission. The member
                        // search dialog is opened from the authorization callback.
                        case TransparentAction.QUERY_MEMBER_INFO:
                            await CheckAuthz(ModuleKeyCode.EntryVip, PermissionUtils.GetModulePermission(ModuleKeyCode.EntryVip), async authModel =>
                            {
                                await this.LoadVip();
                            });
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                isException = false;
                LogUtil.Error(ex, "加载会员详细信息发生异常");
            }
            return isException;
        }
        /// <summary>
        /// 开单提示框（会员卡状态等）
        /// </summary>
        private MsgDialog ApplyMsgDialog => applyMsgDialog ??= new MsgDialog(AlertDialog);
        /// <summary>
        /// Backing field for ApplyMsgDialog, created on first use and then reused for every later
        /// member-status prompt.
        /// </summary>
        private MsgDialog? applyMsgDialog;

        /// <summary>
        /// 结束开单：消单（确认、授权后清空当前单据）
        /// </summary>
        private Task<bool> CancelOrder() => DoDestoryOrder();

        /// <summary>
        /// 加载会员
        /// </summary>
        /// <returns></returns>
        private async Task<bool> LoadVip(string param = null)
        {
            // Opens the member search dialog with an optional initial param. The accept callback
            // looks up the member, checks the card status and access type, and only then applies
            // the member and checks the point rule.
            bool isException = false;
            try
            {
                var submitArg = await AlertDialog.ShowDialog<SearchVipDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption()
                {
                    Title = "会员身份认证",
                    Size = BootstrapBlazor.Components.Size.Medium,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        ["OnAcceptClick"] = EventCallback.Factory.Create<TransparentEventArgs>(this, async (tranEvtArgs) => {
                            // The dialog's Message is the key handed to GetMember. No member found
                            // ends the callback with a notice.
                            var member = MemberBusiness.Instance.GetMember(tranEvtArgs.Message);
                            if (member == null)
                            {
                                await AlertDialog.ShowMessage("会员不存在");
                                return;
                            }
                            //会员卡状态处理
                            var memberStatusErrorMsg = MemberBusiness.Instance.CheckMemberStatus(member);
                            // A non-empty status message is spoken aloud and shown with two
                            // buttons. The 继续开单 button does nothing. The 结束开单 button calls
                            // CancelOrder.
                            if (!string.IsNullOrEmpty(memberStatusErrorMsg))
                            {
                                await TTSHelper.SpeekTextWithtSystemPlayer(memberStatusErrorMsg, PageRender.Instance);
                                ApplyMsgDialog.SetContent($"{memberStatusErrorMsg}");
                                ApplyMsgDialog.ShowClose("继续开单", () =>
                                    {
                                        return;

                                    });
                                ApplyMsgDialog.ShowClose("结束开单", async () =>
                                    {
                                        CancelOrder();
                                        return;

                                    });
                                ApplyMsgDialog.Show();
                                // Returning here means a member with a status problem is never
                                // applied, whichever button is pressed.
                                return;
                            }
                            // A lookup made with CHECKOUT_MEMBER access is refused while a member
                            // order is in progress.
                            if (tranEvtArgs.AccessType == AccessType.CHECKOUT_MEMBER)
                            {
                                await AlertDialog.ShowMessage("请先结束当前会员开单");
                                return;
                            }
                            // The member is applied to the order before CheckMemberPointRule runs
                            // for EntryVip.
                            await ApplyMember(member);
                            await MemberBusiness.Instance.CheckMemberPointRule(ModuleKeyCode.EntryVip);
                        }),
                        ["Param"] = param
                    }
                });
            }
            catch (Exception ex)
            {
                isException = false;
                LogUtil.Error(ex, "加载会员发生异常");
            }
            return isException;
        }

        private async Task ApplyMember(Model.Member member)
        {
            //当前订单已结款或已取消时重置订单
            if (orderObject == null || orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已取消)
            {
                // A missing, completed or cancelled order is reset first, so the member lands on
                // an order that can still be edited.
                await DestoryOrderObject(true, true);
            }
            // Removing the previous member first strips its member-level and plus promotions, so
            // the two members' discounts never stack.
            await CancelMember();
            //设置默认会员等级
            if (!string.IsNullOrEmpty(member.MemberLevelNo))
            {
                // The level is loaded so that ApplyVipDiscount can read MemberLevel.DiscountWay.
                // Without a level number, the member's existing MemberLevel is left as is.
                MemberLevel memberLevel = MemberBusiness.Instance.GetMemberLevel(member.MemberLevelNo);
                member.MemberLevel = memberLevel;
            }
            // MemberDefaultSales runs before the member is set on the order.
            await MemberDefaultSales(member);
            this.orderObject.Member = member;
            // The member must already be on the order here, because ApplyAllItemVipDiscount
            // returns early without a member and default card.
            await ApplyAllItemVipDiscount();
            await RefreshMemberInfo();
        }

        /// <summary>
        /// Copies the order's salesperson and member data into the page's display fields. With no
        /// member, those fields are cleared.
        /// </summary>
        private async Task RefreshMemberInfo(bool isCheckout = false)
        {
            if (this.orderObject == null)
            {
                return;
            }
            saleShow = orderObject.SalesName;
            // The member is also kept in the page's member field for later use.
            var member = this.member = orderObject.Member;
            if (null == member)
            {
                cardAftPointShow = string.Empty;
                cardNoShow = string.Empty;
                memberCardTotalAmountShow = string.Empty;
            }
            else
            {
                // Points and card balance are shown rounded to two decimals through
                // OrderUtils.ToRound.
                cardAftPointShow = OrderUtils.ToRound(member.TotalPoint, 2).ToString();
                var cardObj = member.DefaultCard;
                if (null != cardObj)
                {
                    cardNoShow = MemberBusiness.Instance.GetMemberCardNoShow(cardObj.CardFaceNo, cardObj.CardNo, member.Mobile, null);
                    memberCardTotalAmountShow = OrderUtils.ToRound(cardObj.TotalAmount, 2).ToString();
                    // List.Find returns null when no pay has No "02" and this card's CardNo.
                    var pay = orderObject.Pays.Find(x => x.No == "02" && x.CardNo == cardObj.CardNo);
                    // During checkout, the shown balance already deducts that pay. For example, a
                    // TotalAmount of 100 with a pay of 30.45 shows 69.55, and points come from the
                    // pay's CardAftPoint.
                    if (isCheckout && null != pay)
                    {
                        memberCardTotalAmountShow = OrderUtils.ToRound(cardObj.TotalAmount - pay.Amount, 2).ToString();
                        cardAftPointShow = OrderUtils.ToRound(pay.CardAftPoint, 2).ToString();
                    }
                }
            }
            // Outside checkout, every refresh writes the order through WritePowerOffOrderFile.
            if (!isCheckout)
            {
                //持久化订单
                orderBusiness.WritePowerOffOrderFile(orderObject.Id, orderObject);
            }
            // When EnableVice is on, the secondary screen is sent an ORDER_QRCODE notice with no
            // payload.
            if (BusinessConsts.EnableVice)
            {
                //副屏通知
                EventsManager.MsgEvent.Send(
                    "vice:order",
                    new Tuple<ViceNotifyType, object>(ViceNotifyType.ORDER_QRCODE, null));
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// 阶梯plus会员定价
        /// </summary>
        /// <param name="item"></param>
        /// <returns>放回是否应用会员价</returns>
        private bool ApplyPlusDiscount(OrderItem item, bool editQuantity = false)
        {
            // Returns true only when ApplyPlusPrice reports success. A member without a default
            // card, a non-plus member, or a member or product date outside its range leaves the
            // item untouched.
            bool isApplyPlusPrice = false;
            var reason = string.Empty;
            if (this.orderObject.Member == null || this.orderObject.Member?.DefaultCard == null) return false;

            if (this.orderObject.Member.IsPlus == 1
                 && OrderUtils.CheckPlusMemberDate(orderObject.Member, DateTime.Now)
                 && orderBusiness.CheckPlusProductDate(item))
            {
                // A quota of zero applies the plus price with no spending limit. A negative quota
                // matches neither branch, so nothing is applied.
                if(this.orderObject.Member.ConsumptionQuota == decimal.Zero)
                {
                    isApplyPlusPrice = this.orderBusiness.ApplyPlusPrice(item, this.orderObject.Member);
                }
                else if (this.orderObject.Member.ConsumptionQuota > decimal.Zero)
                {
                    // Sums the plus spending already on the order. Rows with a plus price and a
                    // plus promotion count their receivable amount.
                    decimal totalCountPrice = 0; //总金额
                    decimal singleCountPrice = 0; //当前商品金额
                    foreach (OrderItem orderItemss in orderObject.Items)
                    {
                        decimal singleItemPrice = 0;
                        if (orderItemss.IsPlusPrice == 1)//plus价格
                        {
                            if (orderItemss.Promotions.Exists(x => x.PromotionType == PromotionType.PLUS会员价优惠))
                            {
                                singleItemPrice += orderItemss.TotalReceivableAmonut;
                                totalCountPrice += orderItemss.TotalReceivableAmonut;
                            }
                        }
                        // Rows that went over the limit are counted at the row's own plus price
                        // times the row's own quantity.
                        if (orderItemss.ExceedPlus && orderItemss.IsPlusPrice == 1 &&singleItemPrice == decimal.Zero)//超出plus会员消费上限
                        {
                            totalCountPrice += orderItemss.ProductExt.PlusPrice * orderItemss.Quantity;
                        }


                    }

                    decimal sumPrice = 0;
                    // With editQuantity, the item is already among the order's rows, so its price
                    // is not added a second time.
                    if (editQuantity)
                    {
                        sumPrice = totalCountPrice + this.orderObject.Member.MonthPlusAmount;
                    }
                    else
                    {
                        // For example, a quota of 500, MonthPlusAmount of 420, order plus total of
                        // 60 and a new PlusPrice of 25 sum to 505. That exceeds the quota, so the
                        // item falls to the else branch.
                        sumPrice = totalCountPrice + item.ProductExt.PlusPrice + this.orderObject.Member.MonthPlusAmount;
                    }
                    
                    //小于会员消费金额上限
                    if (sumPrice <= this.orderObject.Member.ConsumptionQuota)
                    {
                        isApplyPlusPrice = this.orderBusiness.ApplyPlusPrice(item, this.orderObject.Member);
                    }
                    else//超出会员消费金额上限
                    {
                        // Over the quota, the plus promotion and flag are removed and the row is
                        // repriced. The row is marked ExceedPlus so the loop above counts it
                        // later, and it falls back to the member-level discount. This path returns
                        // false.
                        item.Promotions.RemoveAll(x => x.PromotionType == PromotionType.PLUS会员价优惠);
                        item.IsPlusPrice = 0;
                        //重新计算当前商品原价价格
                        OrderBusiness.Calculate(item);
                        //删除plus会员价格
                        item.ExceedPlus = true;
                        //重新定价vip价格
                        ApplyVipDiscount(item,false);
                        OrderBusiness.Calculate(item);//重新计算商品价格
                    }
                }                
            }
            return isApplyPlusPrice;
        }
        /// <summary>
        /// Detaches the member and refreshes the display fields, which also persists the order. It
        /// then strips member-level and plus promotions from every row and recalculates promotions
        /// for each row in turn before redrawing all rows.
        /// </summary>
        public async Task CancelMember()
        {
            orderObject.Member = null;
            orderObject.IsMember = (int)YesOrNoEnum.N;
            await RefreshMemberInfo();
            foreach (var orderItem in orderObject.Items)
            {
                // Rows with no promotion list skip the removal but are still recalculated.
                if (orderItem.Promotions != null)
                {
                    orderItem.Promotions.RemoveAll(x => x.PromotionType == PromotionType.会员等级优惠);
                    orderItem.Promotions.RemoveAll(x => x.PromotionType == PromotionType.PLUS会员价优惠);
                }
                // Promotions are recalculated and awaited before the grid is refreshed.
                await PromotionEngine.Calculate(orderObject, orderItem);
            }
            await UpdateGridAllRow();
        }

        /// <summary>
        /// 所有商品应用会员优惠
        /// </summary>
        public async Task ApplyAllItemVipDiscount()
        {
            // Without a member and default card, nothing is repriced.
            if (this.orderObject.Member == null || this.orderObject.Member?.DefaultCard == null) return;
            var effectFlag = false;
            decimal quantity = default;
            Model.DataModels.OrderItem applyItem = null;
            bool addItemFlag = false;
            // Rows are enumerated from newOrder but looked up in the live order by Id, and all
            // changes are made to the live row. Rows missing from the live order are skipped.
            var newOrder = ObjectCopyUtil.DeepCloneByEmit(orderObject);
            foreach (var item in newOrder.Items)
            {
                var newOrderItem = this.orderObject.Items.FirstOrDefault(x => x.Id == item.Id);
                if (newOrderItem != null)
                {
                    // The quantity is captured per row until the first split is found. After that
                    // it stays frozen at that row's quantity for the leftover row built after the
                    // loop.
                    if (!addItemFlag)
                    {
                        quantity = newOrderItem.Quantity;
                    }

                    // When Item1 is true, the row is redrawn: the whole grid when Item2 is true,
                    // which also counts as an effect, and only this row otherwise.
                    var promotionResult = await PromotionEngine.Calculate(orderObject, newOrderItem);
                    if (promotionResult.Item1)
                    {
                        if (promotionResult.Item2)
                        {
                            if (!effectFlag) effectFlag = true;
                            await RefreshGrid();
                        }
                        else
                        {
                            await UpdateGridRow(newOrderItem);
                        }
                    }
                    // A non-zero Item3 that differs from the row's quantity marks the row for a
                    // split. Only the last such row gets a leftover row after the loop.
                    if (promotionResult.Item3 != quantity && promotionResult.Item3 != decimal.Zero)
                    {
                        applyItem = newOrderItem;
                        addItemFlag = true;
                    }

                    // Order per row: promotions, member-level discount, recalculation, then the
                    // plus price with its own recalculation. This order lets the plus quota check
                    // see freshly calculated amounts.
                    var result = await ApplyVipDiscount(newOrderItem, false);
                    if (result)
                    {
                        effectFlag = result;
                    }
                    //计算优惠后的金额
                    OrderBusiness.Calculate(newOrderItem);
                    bool plusFlag = ApplyPlusDiscount(newOrderItem, true);
                    if (plusFlag)
                    {

                        effectFlag = plusFlag;
                        //计算优惠后的金额
                        OrderBusiness.Calculate(newOrderItem);
                    }
                }
            }
            // If any discount took effect, all rows are redrawn. Otherwise only the order totals
            // are recalculated.
            if (effectFlag)
            {
                await UpdateGridAllRow();
            }
            else
            {
                OrderBusiness.Calculate(orderObject);
            }

            if (applyItem != null)
            {
                //因为步长活动产生的数量余额需要重新生成新订单项
                ProductExt product = applyItem.ProductExt;
                // For example, a row of 5 that applyItem leaves at 4 gets a new PLU row of 1,
                // flagged with SplitFlag.
                var newItem = this.orderBusiness.NewOrderItem(this.orderObject, product, OrderItemJoinType.PLU);
                newItem.Quantity = quantity - applyItem.Quantity;
                newItem.SplitFlag = true; //拆分订单项标识
                await AddGridRow(product, newItem);
            }
        }

        /// <summary>
        /// 执行会员打折
        /// </summary>
        /// <param name="item"></param>
        /// <returns>返回是否执行打折成功</returns>
        private async Task<bool> ApplyVipDiscount(OrderItem item, bool updateGrid = true)
        {
            // Chooses the pricing call from the level's DiscountWay. Way 0, and any value not
            // listed, leaves the item unchanged and returns false.
            bool effectFlag = false;
            if (this.orderObject.Member == null || this.orderObject.Member?.DefaultCard == null) return false;
            Model.MemberLevel memberLevel = this.orderObject.Member.MemberLevel;
            if (memberLevel != null)
            {
                switch (memberLevel.DiscountWay)
                {
                    case 0:
                        break;
                    case 1:
                    case 5:
                    case 6:
                    case 7:
                    case 8: //除商品折扣，商品当前优惠，会员活动价。商品天天特价
                        effectFlag = orderBusiness.ApplyVipPrice(item, memberLevel, memberLevel.DiscountWay);
                        break;
                    case 2: //商品当前折扣，商品当前优惠，会员活动价。商品天天特价
                        string configValue = BusinessDataCache.Cache.GetLineSalesSetting("allow_vip_discount_for_bandiscount_product");
                        // For ways 2 and 3, a ForeDiscount of 0 combined with a setting of exactly
                        // "0" blocks the member discount. An empty setting does not block it.
                        if (item.ForeDiscount.Equals(0) && !string.IsNullOrEmpty(configValue) && configValue.Equals("0"))
                        {
                            LogUtil.Info("商品禁止打折，不享受会员折扣");
                            return false;
                        }
                        effectFlag = orderBusiness.ApplyVipPriceDiscount(item, memberLevel);
                        break;
                    case 3:
                        string configVal = BusinessDataCache.Cache.GetLineSalesSetting("allow_vip_discount_for_bandiscount_product");
                        if (item.ForeDiscount.Equals(0) && !string.IsNullOrEmpty(configVal) && configVal.Equals("0"))
                        {
                            LogUtil.Info("商品禁止打折，不享受会员折扣");
                            return false;
                        }
                        effectFlag = orderBusiness.ApplySalePriceDiscount(item, memberLevel);
                        break;
                    case 4:
                        effectFlag = orderBusiness.ApplyVipBatchPrice(item, memberLevel);
                        break;
                }
            }

            // The grid row is redrawn only when a discount applied and the caller asked for it.
            // Batch callers pass false and redraw once at the end.
            if (effectFlag && updateGrid)
            {
                //确保订单项是最新的
                await UpdateGridRow(item);
            }
            return effectFlag;
        }

        private async Task<bool> OpenGiftOrderItem(OrderItem orderItem)
        {
            // Returns true only when the dialog throws. Accepting passes the chosen quantity and
            // remark to ApplyGiftOrderItem. Cancelling redraws the row.
            bool isException = false;
            try
            {
                await AlertDialog.ShowDialog<GiftProductDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption()
                {
                    Title = "赠送原因",
                    Size = BootstrapBlazor.Components.Size.Medium,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        ["OnAcceptClick"] = EventCallback.Factory.Create<Tuple<decimal, string>>(this, async (quantityRemark) =>
                        {
                            await ApplyGiftOrderItem(orderItem, quantityRemark.Item1, quantityRemark.Item2);
                        }),
                        ["OnCancelClick"] = EventCallback.Factory.Create(this, async () =>
                        {
                            await UpdateGridRow(orderItem, true);
                        }),
                        ["OrderItem"] = orderItem
                    }
                });
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "赠送商品异常");
            }
            return isException;
        }

        private async Task<bool> OpenQuantityDialog(OrderItem orderItem)
        {
            bool isException = false;
            try
            {
                // Steelyard-weighed rows try the scale first. A stable positive reading sets the
                // quantity without a dialog and returns true. Return rows (退货) get the negated
                // weight.
                if (orderItem.WeightFlag == 1 && orderItem.WeightWay == ProductWeightWay.Steelyard)
                {
                    decimal weight = WeightUtils.Instance.Weight;
                    //如果是自动取重的计重商品
                    if (WeightUtils.Instance.Status == Model.WeightStatusEnum.STABLE && weight > decimal.Zero)
                    {
                        if (orderBusiness.WeightContinueSwitch())
                        {
                            //取当前商品低于当前步长的总重量
                            decimal totalWeight = orderBusiness.GetWeightProductTotalQuantity(orderObject, orderItem);
                            //开启连续称重
                            if (weight > totalWeight)
                            {
                                // For example, with continuous weighing, a scale at 2.0 and 1.4
                                // already recorded gives 0.6, or -0.6 for a return row. A reading
                                // not above the recorded weight shows an error and falls through
                                // to the setting check and the dialog.
                                decimal qua = weight - totalWeight;

                                if (orderItem.CashierAction == Model.CashierAction.退货)
                                {
                                    orderItem.Quantity = decimal.Zero - qua;
                                }
                                else
                                {
                                    orderItem.Quantity = qua;
                                }
                                await ApplyQuantityChanged(orderItem);
                                // The continuous path recalculates the row again after
                                // ApplyQuantityChanged. The plain scale path below does not.
                                OrderBusiness.Calculate(orderItem);
                                return true;
                            }
                            else
                            {
                                //异常
                                await AlertDialog.ShowErrorMessage($"失败！无法获取当前商品重量，问题可能是从秤上拿下的不是<{orderItem.ProductName}>！请确认！");
                            }
                        }
                        else
                        {
                            if (orderItem.CashierAction == Model.CashierAction.退货)
                            {
                                orderItem.Quantity = decimal.Zero - weight;
                            }
                            else
                            {
                                orderItem.Quantity = weight;
                            }
                            await ApplyQuantityChanged(orderItem);
                            return true;
                        }

                    }

                    //配置限制手工修改数量
                    string allowEditQuantityForWeight = BusinessDataCache.Cache.GetLineSalesSetting("allow_edit_quantity_for_weight_product");
                    // If the scale reading was not used, a setting of exactly "0" blocks the
                    // manual dialog for steelyard rows and returns false.
                    if (!string.IsNullOrEmpty(allowEditQuantityForWeight) && allowEditQuantityForWeight.Equals("0"))
                    {
                        await AlertDialog.ShowErrorMessage($"计重商品不允许手工修改数量");
                        return false;
                    }
                }
                // Every other case opens the quantity dialog, filled with the current quantity as
                // text and the row's WeightFlag.
                await AlertDialog.ShowDialog<QuantityDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption()
                {
                    Title = "选择数量",
                    Size = BootstrapBlazor.Components.Size.Medium,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        ["OnAcceptClick"] = EventCallback.Factory.Create<decimal>(this, async(value) =>
                        {
                            // The old quantity is kept so that ApplyQuantityChanged can restore it
                            // if stock refuses the sale.
                            var before = orderItem.Quantity;
                            orderItem.Quantity = value;
                            await ApplyQuantityChanged(orderItem, before);

                        }),
                        ["Quantity"] =orderItem.Quantity.ToString(),
                        ["WeightFlag"]=orderItem.WeightFlag
                    }
                });
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "数量更改异常");
            }

            return isException;
        }

        /// <summary>
        /// Applies a quantity already written to the row. Sale rows are checked against stock
        /// first. Promotions are then rerun, the row is split if a step promotion leaves a
        /// remainder, the label is reprinted, plus pricing is reapplied and a business log is
        /// written.
        /// </summary>
        private async Task ApplyQuantityChanged(OrderItem orderItem, decimal? before = null)
        {
            if (orderItem.CashierAction == Model.CashierAction.SALE) //销售
            {
                //检查库存：不允许销售时本行恢复原数量
                if (!await AllowSaleStock(orderItem.SpecId, orderItem.DisplayName, orderItem.Quantity))
                {
                    // Without a before value, as in the scale-driven callers, the refused quantity
                    // stays on the row.
                    orderItem.Quantity = before ?? orderItem.Quantity;
                    return;
                }
            }

            // The quantity is captured before the promotion engine runs, because the split below
            // is measured against it.
            var quantity = orderItem.Quantity;
            //重新计算价格
            var promotionResult = await PromotionEngine.Calculate(orderObject, orderItem);
            // When Item2 is true, the whole grid is redrawn, since promotions may have split
            // across rows. Otherwise only this row is redrawn.
            if (promotionResult.Item2)
            {
                //数量变化后拆分优惠活动，因为可能是步长活动导致
                await RefreshGrid();
            }
            else
            {
                //应用当前商品的促销
                await UpdateGridRow(orderItem);
            }
            // For example, a quantity of 7 with Item3 of 6 adds a new PLU row of 1, flagged with
            // SplitFlag.
            if (promotionResult.Item3 != quantity && promotionResult.Item3 != decimal.Zero)
            {
                //因为步长活动产生的数量余额需要重新生成新订单项
                var product = orderItem.ProductExt;
                var newItem = orderBusiness.NewOrderItem(orderObject, product, OrderItemJoinType.PLU);
                newItem.Quantity = quantity - promotionResult.Item3;
                newItem.SplitFlag = true; //拆分订单项标识
                await AddGridRow(product, newItem);
            }
            //重新打秤签
            if (orderItem.CashierAction != CashierAction.退货)
            {
                // Return rows are not relabelled. Every other action reprints the row's label.
                orderBusiness.PrintItemLabel(orderObject, orderItem);
            }

            //阶梯plus会员
            ApplyPlusDiscount(orderItem, true);
            //刷新应用vipPlus价格
            await UpdateGridRow(orderItem);
            //刷新数量和金额
            await ContactProduct(orderItem);

            // The log records the store, the worker, the product and the new quantity, and
            // WriteBizLog also receives the row's trade number, amount, barcode and spec.
            string logMessage = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[更改数量]操作,更改商品为[{orderItem.ProductName}],更改数量为[{orderItem.Quantity}]";
            WriteBizLog(
                LogAction.NORMAL,
                ModuleKeyCode.EditOrderItemQuantity,
                logMessage,
                "",
                orderItem.TradeNo,
                orderItem.ReceivableAmount,
                orderItem.BarCode,
                orderItem.SpecId,
                orderItem.ProductName,
                orderItem.SpecName);
        }
    }
}
