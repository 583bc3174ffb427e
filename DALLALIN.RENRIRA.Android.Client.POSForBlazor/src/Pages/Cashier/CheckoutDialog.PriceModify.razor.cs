/*
 * Applies a negotiated price adjustment to the checkout order and handles payment-screen hotkeys.
 * PriceModify first reconciles consignment rows in the order's item list by removing deleteRows
 * and appending addRows. It then records the adjustment as a 单品议价 promotion copied from the
 * dialog's current promotion and recalculates it over effectRows. ActionHootkey maps a hotkey's
 * Module text to a remark, return, accept or payment action, and looks up any other text among the
 * cached pay types. Both methods work on the dialog's shared orderObject.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    ///<summary>
    /// 结算对话框
    ///</summary>
    public partial class CheckoutDialog
    {
        /// <summary>
        /// 调整价格
        /// </summary>
        /// <param name="discountAmount"></param>
        /// <param name="effectAmount"></param>
        /// <param name="rows"></param>
        /// <returns></returns>
        protected void PriceModify(decimal discountAmount, decimal effectAmount, List<OrderItem> rows)
        {
            #region 代销商品的特殊处理
            //促销后一定要把调整到的代销商品先减掉
            //如果代销商品设定成可以调整，则代销商品会作为一条新的商品记录进行调整，产生的调整金额会被吸收，导致调整的金额对不上
            if (deleteRows.Count > 0 && discountAmount > 0)
            {
                // Only when a positive discount is applied is the order flagged as split and every
                // item whose Id matches a deleteRows entry dropped.
                orderObject.isSplit = true;
                orderObject.orderObject.Items.RemoveAll(x => deleteRows.Exists(y => y.Id == x.Id));
            }

            if (addRows.Count > 0)
            {
                if (orderObject.orderObject.Items.Count() > 0)
                {
                    #region Dic过滤
                    // Maps each ProductId to its first item; the ContainsKey guard stops duplicate
                    // ProductIds from making Add throw.
                    Dictionary<string, OrderItem> dic = new Dictionary<string, OrderItem>();
                    orderObject.orderObject.Items.ForEach(x =>
                    {
                        if (!dic.ContainsKey(x.ProductId))
                            dic.Add(x.ProductId, x);
                    });
                    #endregion
                    // The whole addRows list is appended at most once. A row is skipped only if
                    // its product is already in the order and the order's total quantity has
                    // reached quantity. The first row that is not skipped appends all rows and
                    // ends the loop. Example: with rows A and B, where A is present and the total
                    // is 5 against a quantity of 5, A is skipped and B triggers appending both A
                    // and B.
                    foreach (var pp in addRows)
                    {
                        if (dic.ContainsKey(pp.ProductId))
                            if (orderObject.orderObject.Items.Sum(x => x.Quantity) >= quantity) continue;
                        orderObject.orderObject.Items.AddRange(addRows);
                        break;
                    }
                    dic.Clear();
                }
                else
                {
                    // With no existing items the rows are appended without any check.
                    orderObject.orderObject.Items.AddRange(addRows);
                }
            }
            #endregion

            // The adjustment is recorded as a 单品议价 promotion copying the source promotion's
            // identity, schedule and scope.
            PromotionOrder pm = PromotionBusiness.NewPromotion(orderObject.orderObject, PromotionType.单品议价);
            pm.OnlineFlag = 1;
            pm.Reason = pro.Reason;
            pm.Enabled = true;
            pm.PromotionId = pro.PromotionId;
            pm.PromotionMode = pro.PromotionMode;

            pm.ScopeType = pro.ScopeType;
            pm.PromotionSn = pro.PromotionSn;
            pm.PromotionPlan = pro.PromotionPlan;
            pm.ScheduleId = pro.ScheduleId;
            pm.ScheduleSn = pro.ScheduleSn;

            pm.GiftFlag = false; //不再用GiftFlag，而是直接写入实际金额
            pm.EffectItems = effectRows;
            // effectAmount must be non-zero, because decimal division by zero throws. Example: a
            // discount of 20 over an effect amount of 100 passes 0.2 to the conversion.
            pm.DiscountRate = OrderBusiness.Convert2CalculateRate(discountAmount / effectAmount);
            pm.DiscountAmount = discountAmount;
            pm.Amount = finalAmount;
            orderObject.orderObject.Promotions.Add(pm);

            // Recalculates the order for the new promotion, using the same rows that were assigned
            // to EffectItems.
            PromotionBusiness.Calculate(orderObject.orderObject, pm, effectRows);
        }

        /// <summary>
        /// 执行快捷功能键
        /// </summary>
        /// <param name="hookItem"></param>
        protected async Task ActionHootkey(HookKeyItem? hookItem)
        {
            // A null hotkey does nothing except refresh the view.
            if (hookItem != null)
            {
                // Only payment-menu hotkeys are handled; other menu types go straight to the
                // refresh.
                switch (hookItem.MenuType)
                {
                    case HookKeyTypeEnum.支付:
                        switch (hookItem.Module)
                        {
                            case "备注":
                                await OrderRemark();
                                break;

                            case "返回":
                                {
                                    // While an accept is in progress the method returns early and
                                    // also skips the refresh.
                                    if (isAccepting) return; //不做任何操作
                                    // Online payment state is reset before the form closes, and
                                    // then the parent is notified with SelectAndGoBack, carrying
                                    // the order.
                                    OrderBusiness.Instance.RestoreOnlinePayToInit(orderObject);
                                    await CloseForm();
                                    await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.SelectAndGoBack, "返回", orderObject));
                                }
                                break;

                            case "现金":
                                // For looked-up modes, an error message is shown instead of adding
                                // a payment when GetPayMode returns null.
                                var cash = OrderBusiness.GetPayMode("01", false);
                                if (cash == null)
                                    await AlertDialog.ShowErrorMessage("未启用现金支付");
                                else
                                    await AddPay(cash);
                                break;

                            case "扫码支付":
                                // This mode is built with only No set instead of being looked up,
                                // so no enabled check runs here before AddPay.
                                var scanv1 = new PayMode() { No = "0405" };
                                await AddPay(scanv1);
                                break;

                            case "银行卡":
                                var bank = OrderBusiness.GetPayMode("03", false);
                                if (bank == null)
                                    await AlertDialog.ShowErrorMessage("未启用银行卡支付");
                                else
                                    await AddPay(bank);
                                break;

                            case "储值卡":
                                await AddCodeCardPay(false);
                                break;

                            case "其他":
                                var scanv2 = new PayMode() { No = "-99" };
                                await AddPay(scanv2);
                                break;

                            case "完成":
                                // Routes through the same handler as the on-screen keypad's accept
                                // key.
                                await OnKbTouchClick("accept");
                                break;

                            case "会员零钱":
                                var money = OrderBusiness.GetPayMode("11", false);
                                if (money == null)
                                    await AlertDialog.ShowErrorMessage("未启用会员零钱支付");
                                else
                                    await AddPay(money);
                                break;

                            default:
                                {
                                    List<PayMode> list = BusinessDataCache.Cache.PayTypes;
                                    if (list is { Count: > 0 })
                                    {
                                        // Falls back to the first cached pay type whose Name
                                        // exactly matches the module text; if none matches,
                                        // nothing is added.
                                        var cut = list.FirstOrDefault(x => x.Name.Equals(hookItem.Module));
                                        if (cut != null)
                                            await AddPay(cut);
                                    }
                                }
                                break;
                        }
                        break;
                }
            }
            StateHasChanged();
        }
    }
}
