/*
 * Runs the checkout dialog's setup, its keyboard shortcuts and the order edits that go with them.
 * Initialization subscribes to order and member change messages, totals the item quantities, binds
 * the order's member and coupons, loads the pay modes, and then refreshes the UI with the pay mode
 * and input value it was given. After the first render, the dialog offers the whole-order
 * promotions. Shortcuts come from the cached hook-key settings: GetHotKey fills hookKeyItems, the
 * label texts and payTypeDic, and RegisterShortcutKey must call it before it maps each key to an
 * action. The remaining helpers split items, recalculate rows and the order summary, and assign
 * gift quantities and promotion amounts on orderObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 订单结算
    /// </summary>
    public partial class CheckoutDialog : BaseDialog<DialogResult>, IDisposable
    {
        /// <summary>
        /// Total quantity shown for the order. It adds every item except rows of type 捆绑明, and the
        /// sum is rounded through OrderBusiness.ToRound.
        /// </summary>
        private decimal numberCount;

        /// <summary>
        /// Set once during initialization from the cached global config key ticketPrintEnable, with
        /// true passed as the second argument.
        /// </summary>
        private bool enableTicketPrint;

        /// <summary>
        /// Order row that pay-mode shortcuts pass to InputValueChange. It starts as the first item,
        /// or null when there are none, and SetCutItem changes it.
        /// </summary>
        private OrderItem selectedOrderItem;

        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// Passed together with InputValue to RefreshUi at the end of initialization, so the dialog
        /// can open with a pay mode and amount already chosen.
        /// </summary>
        [Parameter]
        public string PayModeNo { get; set; }

        [Parameter]
        public string InputValue { get; set; }

        /// <summary>
        /// Removes the same two listeners that OnInitializedAsync registers, so order or member
        /// change messages sent after disposal no longer call this dialog's handlers.
        /// </summary>
        public void Dispose()
        {
            EventsManager.MsgEvent.RemoveListener(BusinessConsts.SETTLE_ORDER_CHANGE, OrderChangeEventNotify);
            EventsManager.MsgEvent.RemoveListener(BusinessConsts.MEMBER_INFO_CHANGE, MemberChangeEventNotify);
        }

        /// <summary>
        /// OnInitializedAsync
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // Each listener is removed right before it is added, so running initialization again
            // keeps one registration of the handler rather than stacking a second.
            EventsManager.MsgEvent.RemoveListener(BusinessConsts.SETTLE_ORDER_CHANGE, OrderChangeEventNotify);
            EventsManager.MsgEvent.Receive(BusinessConsts.SETTLE_ORDER_CHANGE, OrderChangeEventNotify);
            EventsManager.MsgEvent.RemoveListener(BusinessConsts.MEMBER_INFO_CHANGE, MemberChangeEventNotify);
            EventsManager.MsgEvent.Receive(BusinessConsts.MEMBER_INFO_CHANGE, MemberChangeEventNotify);

            // FirstOrDefault gives null when the order has no items. A pay-mode shortcut pressed
            // before any row is chosen then passes null to InputValueChange.
            selectedOrderItem = orderObject.Items?.FirstOrDefault();

            decimal totalNumber = 0;
            // Example: items with quantities 2 and 1.5 plus a 捆绑明 row of 3 give a total of 3.5.
            // The bundle detail row is skipped so that it is not counted on top of its parent.
            foreach (var item in orderObject?.Items ?? new List<OrderItem>())
            {
                if (item.RowType != OrderRowType.捆绑明)
                {
                    totalNumber += item.Quantity;
                }
            }

            this.numberCount = OrderBusiness.ToRound(totalNumber);

            enableTicketPrint = BusinessDataCache.Cache.GlobalConfigBoolValue("ticketPrintEnable", true);

            // The member and coupons are bound before the pay modes are loaded and before
            // RefreshUi, so the first refresh already sees the order's member.
            await BindMember();

            InitPayModes();

            await RefreshUi(orderObject, PayModeNo, InputValue);

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// OnAfterRenderAsync
        /// </summary>
        /// <param name="firstRender">是否第一次渲染</param>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs only on the first render, so the JS keyboard registration and the promotion
            // prompt happen once per dialog instance. The promotion callback goes through
            // InvokeAsync because it may run outside the render context. Its task is discarded.
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("registerKeyboardNoFocus");
                // 本单满足的整单促销：选择促销方案/赠品
                await OpenSelectPromotion(PromotionBusiness.OrderPromotions(orderObject), () => _ = InvokeAsync(RefreshSummary));
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Copies the member from the order. defaultCard falls back to a new empty MemberCard, so
        /// later code can read card fields without a null check. Coupons are then loaded with
        /// LoadElecCoupon. Nothing changes when orderObject is null.
        /// </summary>
        private async Task BindMember()
        {
            if (orderObject != null)
            {
                member = orderObject.Member;
                defaultCard = member?.DefaultCard ?? new MemberCard();
                await LoadElecCoupon();
            }
        }

        /// <summary>
        /// Rebuilds hookKeyItems from the cache: the FuncKey group, then the CHECKOUT group, plus
        /// SettleKeyPlus entries whose ModuleName, Module or AliasName is one of the three codes
        /// listed. It also sets the label texts and payTypeDic as side effects. The returned string
        /// is always empty.
        /// </summary>
        private string GetHotKey()
        {
            string cutValue = string.Empty;

            hookKeyItems = BusinessDataCache.Cache.HookKeyItems.Where(x => x.Group == HookKeyGroupEnum.FuncKey.ToString()).ToList();

            var plus = new List<string>()
            {
                ModuleKeyCode.GD_HYK.ToString(),
                ModuleKeyCode.GD_JXS.ToString(),
                ModuleKeyCode.Settle_DYSJXX.ToString(),
            };
            var otherKeyItems = BusinessDataCache.Cache.HookKeyItems.Where(x => x.Group == HookKeyGroupEnum.CHECKOUT.ToStr()||
            (x.Group==HookKeyGroupEnum.SettleKeyPlus.ToString()&&(plus.Contains(x.ModuleName)|| plus.Contains(x.Module)|| plus.Contains(x.AliasName)))).ToList();

            if (otherKeyItems != null && otherKeyItems.Any()) hookKeyItems.AddRange(otherKeyItems);

            // Labels use only KeyCode. An item that has only a DefaultKeyCode shows an empty
            // label, even though RegisterShortcutKey still binds that default key.
            hookKeyItems?.ForEach(hootKey =>
            {
                ModuleKeyCode hookModuleKeyCode = 0;
                // If parsing fails, hookModuleKeyCode keeps the default enum value.
                Enum.TryParse(hootKey.Module, out hookModuleKeyCode);
                string start = string.Empty;

                if (!string.IsNullOrWhiteSpace(hootKey.KeyCode))
                {
                    start = hootKey.KeyCode ?? "";
                }
                
                //功能按钮快捷键
                if (hootKey.MenuType == HookKeyTypeEnum.FuncButton)
                {
                    switch (hookModuleKeyCode)
                    {
                        case ModuleKeyCode.Settle_ZD:
                            destoryOrderText = start ?? "";
                            break;
                        case ModuleKeyCode.Settle_ZKYH:
                            bargainText = start ?? "";
                            break;
                        case ModuleKeyCode.Settle_ZHJEGT:
                            discountText = start ?? "";
                            break;
                        case ModuleKeyCode.GD_JXS:
                            cashBoxText = start ?? "";
                            break;
                        case ModuleKeyCode.GD_HYK:
                            gdText = start ?? "";
                            break;
                        case ModuleKeyCode.Settle_DYSJXX:
                            printText = start ?? "";
                            break;
                    }
                }
                else //结算或订单
                {
                    // When Module names a PayTypeEnum other than None, its key text is stored
                    // under the Module string, which ShowShortcut later looks up by enum name. If
                    // several items share a module, the first one wins, because later ones are
                    // skipped by ContainsKey.
                    PayTypeEnum type=0;
                    Enum.TryParse(hootKey.Module, out type);
                    if (type != PayTypeEnum.None)
                    {
                        if (!payTypeDic.ContainsKey(hootKey.Module))
                        {
                            payTypeDic.Add(hootKey.Module, start);
                        }
                    }

                    // These literal module names match the text commands that RegisterShortcutKey
                    // handles with OrderRemark, ClickCancel and FinishView.
                    switch (hootKey.Module)
                    {
                        case "备注":
                            remarkText = start.Trim() ?? "";
                            break;
                        case "返回":
                            backText = start ?? "";
                            break;
                        case "完成":
                            compText = start ?? "";
                            break;
                    }
                }
            });
            return cutValue;
        }

        /// <summary>
        /// Builds a button caption from the pay type's enum name followed directly by its shortcut
        /// text. Example: if payTypeDic maps that name to "F3", the caption is the name with F3
        /// appended and no separator. A missing entry leaves shortcutnumber null, and the bare name
        /// is returned.
        /// </summary>
        private string ShowShortcut(PayTypeEnum payType)
        {
            string text = payType.ToString();

            string shortcutnumber=string.Empty;

            if(payTypeDic!=null) payTypeDic.TryGetValue(payType.ToString(),out shortcutnumber);
            if (!string.IsNullOrWhiteSpace(shortcutnumber)) {
              
                text = $"{text}{shortcutnumber}";
            }
            return text;
        }

        /// <summary>
        /// 是否启用快捷键
        /// </summary>
        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// 注册快捷键
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            // Keyed by key text. When two hook items resolve to the same key, only the first one
            // encountered gets the binding.
            var keys = new Dictionary<string, Func<Task>>();
            // This call must come before the loop, because it repopulates hookKeyItems, which the
            // loop reads.
            GetHotKey();

            foreach (var item in hookKeyItems)
            {
                // The effective key is KeyCode, or DefaultKeyCode when KeyCode is blank. Items
                // with neither get no shortcut.
                var key = item.KeyCode;
                if (string.IsNullOrWhiteSpace(key))
                {
                    key = item.DefaultKeyCode;
                }
                if (!string.IsNullOrWhiteSpace(key))
                {
                    if (!keys.ContainsKey(key))
                    {
                        keys.Add(key, async () =>
                        {
                            // Any exception thrown by a handler is caught and discarded, so a
                            // failing shortcut changes nothing visible beyond what it had already
                            // done.
                            try
                            {
                                ModuleKeyCode hookModuleKeyCode = 0;
                                // Enum.IsDefined with a string accepts only an exact,
                                // case-sensitive member name. Numeric module strings therefore
                                // take the pay-mode and text-command path below.
                                bool blool = item.Module != null && Enum.IsDefined(typeof(ModuleKeyCode), item.Module) && Enum.TryParse(item.Module, out hookModuleKeyCode);
                                if (blool)
                                {
                                    switch (hookModuleKeyCode)
                                    {
                                        case ModuleKeyCode.Settle_ZD:
                                        case ModuleKeyCode.Settle_GT:
                                            await Trash();
                                            return;
                                        case ModuleKeyCode.Settle_ZKYH:
                                            await Cutdown();
                                            return;
                                        case ModuleKeyCode.Settle_ZHJEGT:
                                            await CutSum();
                                            return;
                                        case ModuleKeyCode.GD_JXS:
                                            await OpenCashdrawer();
                                            return;
                                        case ModuleKeyCode.GD_HYK:
                                            await ChangeMemmber();
                                            return;
                                        // Each press flips print between empty and "print". It
                                        // uses break rather than return, but the effect is the
                                        // same because nothing follows the switch.
                                        case ModuleKeyCode.Settle_DYSJXX:
                                            if (!string.IsNullOrWhiteSpace(print))
                                            {
                                                print = string.Empty;
                                            }
                                            else
                                            {
                                                print = "print";
                                            }
                                           
                                            
                                            break;
                                         case ModuleKeyCode.GD_DZQ:
                                            await GetElecCoupon();
                                            return;

                                    }
                                }
                                else
                                {
                                    /**结算方式快捷键**/
                                    var payModeNo = item.Module;
                                    // A module matching a pay mode name (as the hotkey settings store it) is
                                    // treated as a payment before it is checked against the text commands.
                                    var payModelData = payModeList?.Find(item => item.Name == payModeNo);
                                    if (payModelData != null)
                                    {
                                        // Hands the matched pay mode to the same handler used for
                                        // entered amounts, together with the currently selected
                                        // row.
                                        await InputValueChange(selectedOrderItem, payModelData);
                                    }
                                    else
                                    {
                                        switch (item.Module)
                                        {
                                            case "削减":
                                                await RedRemove();
                                                return;
                                            case "增加":
                                                await RedAdd();
                                                return;
                                            case "备注":
                                                await OrderRemark();
                                                return;
                                            case "返回":
                                                await ClickCancel();
                                                return;
                                            case "完成":
                                                await FinishView();
                                                return;
                                            
                                        }
                                    }
                                }
                            }
                            catch { }
                        });
                    }
                }
            }
           
            // A key comes outside a UI event: it runs on the dialog's render context and the dialog then rerenders.
            foreach (var k in keys) AddShortcutKey(k.Key, async () => { await k.Value(); StateHasChanged(); });
            // Enter always runs Finish, whatever the hook-key settings say. Unlike the mapped
            // keys, this handler does not call StateHasChanged afterwards.
            AddEnterKey(async () =>
            {
                await Finish();
            });
        }

        /// <summary>
        /// Sets the row used by pay-mode shortcuts. It returns a completed task so it can serve as
        /// an async UI callback.
        /// </summary>
        private Task SetCutItem(OrderItem item)
        {
            selectedOrderItem = item;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads the enabled pay modes sorted by OrderNo. When codes "05" and "04" both appear,
        /// only the one later in that order is kept out of the list.
        /// </summary>
        private void InitPayModes()
        {
            payModeList = OrderBusiness.GetEnableForePayMode()?.OrderBy(x => x.OrderNo)?.ToList();

            //查看是否存在暂缓结算
            if (payModeList != null)
            {
                var pays = payModeList.Where(x => x.No == "05" || x.No == "04").ToList();
                // The test counts rows, so it also fires when there are two rows with the same
                // code. Example: "04" with OrderNo 3 and "05" with OrderNo 7 results in the "05"
                // row being removed.
                if (pays.Count == 2)
                {
                    payModeList.Remove(pays.LastOrDefault());
                }
            }
        }

        /// <summary>
        /// Opens InputDialog prefilled with the current remark. A null result leaves the remark
        /// unchanged, and an empty string clears it.
        /// </summary>
        private async Task OrderRemark()
        {
            var result = await AlertDialog.ShowDialog<InputDialog, string>(new POSForBlazor.Components.DialogCompOption
            {
                Title = "备注",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["Input"] = orderObject.Remark
                }
            });

            if (result != null)
            {
                // Remarks are capped at 128 characters. A 200-character entry keeps only its first
                // 128.
                if (result.Length > 128)
                {
                    result = result.Substring(0, 128);
                }
                orderObject.Remark = result;
            }
        }
        /// <summary>
        /// 批量拆分订单项
        /// </summary>
        /// <param name="item"></param>
        /// <param name="quantitys"></param>
        /// <returns></returns>
        private Tuple<bool, string, List<OrderItem>> SplitOrderItem(OrderItem item, params decimal[] quantitys)
        {
            // Returns a tuple of success flag, message and new rows. The original item is not
            // modified by this method.
            Tuple<bool, string, List<OrderItem>> result = null;
            try
            {
                var list = quantitys.ToList();
                var totalNum = list.Sum();
                // A zero total fails, as does a total above the item quantity. A total below it
                // gets the remainder as one extra part. Example: quantity 10 split as (3, 4) gives
                // parts 3, 4 and 3.
                if (totalNum == decimal.Zero)
                {
                    return new Tuple<bool, string, List<OrderItem>>(false, "拆分数量不能为0", null);
                }
                if (totalNum > item.Quantity)
                {
                    return new Tuple<bool, string, List<OrderItem>>(false, "拆分总数超出订单项总数", null);
                }
                if (totalNum < item.Quantity)
                {
                    list.Add(item.Quantity - totalNum);
                }
                var pro = item.ProductExt;
                var orderItems = new List<OrderItem>();

                foreach (var i in list)
                {
                    // Each part is built from the item's ProductExt and JoinType. Every row
                    // generated for a part receives that part's quantity and is recalculated.
                    // Parts whose generation fails are skipped, and the result still reports
                    // success.
                    var orderItem = OrderBusiness.Instance.NewOrderItem(orderObject, pro, item.JoinType);
                    var resultTuple = OrderBusiness.Instance.GenerateOrderItem(orderObject, pro, orderItem, false);
                    if (resultTuple.Item1)
                    {
                        var list2 = resultTuple.Item3;
                        list2.ForEach(x =>
                        {
                            x.Quantity = i;
                            OrderBusiness.Calculate(x, false);
                        });
                        orderItems.AddRange(list2);
                    }
                }
                result = new Tuple<bool, string, List<OrderItem>>(true, "拆分成功", orderItems);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "拆分订单项异常");
                result = new Tuple<bool, string, List<OrderItem>>(false, "拆分订单项异常", null);
            }
            return result;
        }
        /// <summary>
        /// Recalculates each row without a whole-order pass. The order total and summary are then
        /// recalculated once in finally, which happens even if a row throws.
        /// </summary>
        private async Task UpdateGridAllRow()
        {
            if (orderObject is null)
            {
                return;
            }
            try
            {
                if (orderObject != null)
                {
                    foreach (var item in orderObject.Items)
                    {
                        await UpdateGridRow(item, false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "更新购物车整个列表数据发生异常");
            }
            finally
            {
                OrderBusiness.Calculate(orderObject);
                await RefreshSummary();
            }
        }

        /// <summary>
        /// Recalculates one row. Unless refreshOrder is false, it also recalculates the order and
        /// refreshes the summary. When EnableVice is set, a vice:order NewProduct message is sent
        /// in finally, so it goes out even after an error and once per row during UpdateGridAllRow.
        /// </summary>
        private async Task UpdateGridRow(OrderItem orderItem, bool refreshOrder = true)
        {
            if (orderItem is null)
            {
                return;
            }

            try
            {
                OrderBusiness.Calculate(orderItem, false);
                RefreshRow(orderItem);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "更新购物车列表行数据发生异常");
            }
            finally
            {
                if (refreshOrder)
                {
                    OrderBusiness.Calculate(orderObject);
                    await RefreshSummary();
                }

                if (BusinessConsts.EnableVice)
                {
                    EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object>(ViceNotifyType.NewProduct, orderItem));
                }
            }

            await Task.CompletedTask;
        }

        private void RefreshRow(OrderItem orderItem)
        {
            var barcode = orderItem.DisplayName;
            if (!BusinessConsts.ShowBarcode())
            {
                if (BusinessConsts.ShowOrderNo())
                {
                    barcode = orderItem.OrderNo.ToString() + "." + barcode;
                }
            }
            var quantity = orderItem.Quantity;
            var returnQuantity = orderItem.RefundQuantity;
            var giveQuantity = orderItem.GiftQuantity;
            var productUnitName = orderItem.ProductUnitName;
            var price = orderItem.Price;
            var totalAmount = orderItem.TotalReceivableAmonut;
            orderItem.DiscountAmount = orderItem.DiscountAmount;

            // Rows of type 捆绑明 always leave here with a DiscountAmount of zero.
            if (orderItem.RowType == OrderRowType.捆绑明)
            {
                orderItem.DiscountAmount = decimal.Zero;
            }
        }

        /// <summary>
        /// Attaches an online promotion to newItem. It copies the identifiers from the order
        /// promotion, cast to PromotionItem, and sets a per-unit bargain price rounded to 2
        /// decimals. Example: addAmount 10 over quantity 3 gives 3.33. A zero quantity makes the
        /// decimal division throw.
        /// </summary>
        private static void AddPromotion(PromotionOrder promotionOrder, OrderItem newItem, decimal addAmount)
        {
            decimal promotionPrice = OrderBusiness.ToRound(addAmount / newItem.Quantity, 2);

            var newPromotionItem = PromotionBusiness.NewPromotion(newItem, PromotionType.线上促销);
            newItem.Promotions.Add(newPromotionItem);

            newPromotionItem.Enabled = true;
            newPromotionItem.PromotionId = ((PromotionItem)promotionOrder).PromotionId;
            newPromotionItem.PromotionMode = ((PromotionItem)promotionOrder).PromotionMode;
            newPromotionItem.ScopeType = ((PromotionItem)promotionOrder).ScopeType;
            newPromotionItem.PromotionSn = ((PromotionItem)promotionOrder).PromotionSn;
            newPromotionItem.PromotionPlan = ((PromotionItem)promotionOrder).PromotionPlan;
            newPromotionItem.ScheduleId = ((PromotionItem)promotionOrder).ScheduleId;
            newPromotionItem.ScheduleSn = ((PromotionItem)promotionOrder).ScheduleSn;
            newPromotionItem.OnlineFlag = 1;
            newPromotionItem.BargainPrice = promotionPrice;
            newPromotionItem.Reason = ((PromotionItem)promotionOrder).Reason;
            newPromotionItem.Enabled = false;
        }

        /// <summary>
        /// Marks the cheapest effect items as gifts, up to a count taken from the promotion entity.
        /// Returns true only when an exception occurred.
        /// </summary>
        private bool GiftLowPriceProduct(PromotionOrder promotion)
        {
            bool errorFlag = false;
            try
            {
                var entity = promotion.PromotionEntity;
                decimal giftNum = decimal.Zero;

                // Effects are sorted ascending by price, so the gift goes to the cheapest products
                // first.
                var effects = promotion.EffectItems.OrderBy(x => x.Price).ToList();

                var scopeType = ((PromotionItem)promotion).ScopeType;
                // Scope types A, P, CAB and COB take the gift count from the first mix rule, C
                // from the first category and B from the first brand. Any other scope leaves the
                // count at 0, and nothing is gifted.
                switch (scopeType)
                {
                    case "A":
                    case "P":
                    case "CAB":
                    case "COB":
                        var mixRules = entity.MixRules;
                        if (mixRules != null && mixRules.Count > 0)
                        {
                            giftNum = mixRules[0].Quantity;
                        }
                        break;
                    case "C":
                        var categorys = entity.Categorys;
                        if (categorys != null && categorys.Count > 0)
                        {
                            giftNum = categorys[0].GiftProNumLimit;
                        }
                        break;
                    case "B":
                        var brands = entity.Brands;
                        if (brands != null && brands.Count > 0)
                        {
                            giftNum = brands[0].GiftProNumLimit;
                        }
                        break;
                }

                if (giftNum > decimal.Zero && effects != null && effects.Count > 0)
                {
                    var effect = effects.First();
                    if (effect != null)
                    {
                        // If the cheapest row matches the gift count, the whole row is gifted. If
                        // it is larger, the row is reduced and a new Gift-joined row for the gift
                        // count is added to the order. If it is smaller, the loop below spreads
                        // the gift across rows.
                        if (effect.Quantity == giftNum)
                        {
                            effect.GiftQuantity = giftNum;
                            effect.GiftReason = "买满多少个商品送低价商品";
                        }
                        else if (effect.Quantity > giftNum)
                        {
                            effect.Quantity = effect.Quantity - giftNum;
                            var proext = effect.ProductExt;
                            var orderItem = OrderBusiness.Instance.NewOrderItem(orderObject, proext, OrderItemJoinType.Gift);
                            orderItem.Quantity = giftNum;
                            var newResult = OrderBusiness.Instance.GenerateOrderItem(orderObject, proext, orderItem, false);
                            if (newResult.Item1)
                            {
                                var lList = newResult.Item3;
                                foreach (var l in lList)
                                {
                                    if (l.RowType == OrderRowType.普通 || l.RowType == OrderRowType.MemberRightItem)
                                    {
                                        l.GiftQuantity = giftNum;
                                        l.GiftReason = "买满多少个商品送低价商品";
                                    }
                                    OrderBusiness.Calculate(l, false);
                                    orderObject.Items.Add(l);
                                }
                                OrderBusiness.Calculate(orderObject);
                            }
                        }
                        else
                        {
                            // Example: a gift count of 5 with quantities 2, 1 and 4 gifts 2, then
                            // 1, leaving 2. The third row is cut to 2 and a new gift row of 2 is
                            // added. If the rows run out first, the remaining count is simply not
                            // gifted.
                            var leftQuick = giftNum;
                            for (int i = 0; i < effects.Count; i++)
                            {
                                var giftRow = effects[i];
                                if (giftRow.Quantity < leftQuick)
                                {
                                    //赠送行项小于赠送则赠送正常赠送
                                    effects[i].GiftQuantity = giftRow.Quantity;
                                    effects[i].GiftReason = "买满多少个商品送低价商品";
                                    leftQuick = leftQuick - giftRow.Quantity;
                                }
                                else if (giftRow.Quantity == leftQuick)
                                {
                                    effects[i].GiftQuantity = giftRow.Quantity;
                                    effects[i].GiftReason = "买满多少个商品送低价商品";
                                    break;
                                }
                                else
                                {
                                    effects[i].Quantity = effects[i].Quantity - leftQuick;
                                    var proext = effects[i].ProductExt;
                                    var orderItem = OrderBusiness.Instance.NewOrderItem(orderObject, proext, OrderItemJoinType.Gift);
                                    orderItem.Quantity = leftQuick;
                                    var newResult = OrderBusiness.Instance.GenerateOrderItem(orderObject, proext, orderItem, false);
                                    if (!newResult.Item1)
                                    {
                                        break;
                                    }
                                    foreach (var m in newResult.Item3)
                                    {
                                        if (m.RowType == OrderRowType.普通 || m.RowType == OrderRowType.MemberRightItem)
                                        {
                                            m.GiftQuantity = leftQuick;
                                            m.GiftReason = "买满多少个商品送低价商品";
                                        }

                                        OrderBusiness.Calculate(m, false);
                                        orderObject.Items.Add(m);
                                    }
                                    OrderBusiness.Calculate(orderObject);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorFlag = true;
                LogUtil.Error(ex, "整单促销赠送低价商品发生异常");
            }
            return errorFlag;
        }
        
        /// <summary>
        /// Static, so this running total is shared by every dialog instance and call. The cap in
        /// CalculatePromotionGiftAmount is correct only when the total starts at zero for each
        /// allocation.
        /// </summary>
        private static decimal promotionTotal = 0;
        /// <summary>
        /// 添加商品数量和金额相关
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="selectGiftProducts"></param>
        /// <param name="promotionEntity"></param>
        /// <param name="newItem"></param>
        /// <returns></returns>
        private static decimal CalculatePromotionGiftAmount(List<PromotionGiftProduct> selectGiftProducts, OrderItem newItem, PromotionEntity promotionEntity, decimal amount)
        {
            // With one gift, or with no match or a zero price sum, the whole amount is returned.
            // With several gifts, the amount is shared in proportion to SalePrice. Example: amount
            // 10 and prices 6 and 4 give 6 for the product priced 6.
            decimal moneyPrice = amount;
            if (selectGiftProducts.Count() > 1)
            {
                //重新计算平摊单价:根据商品原价重新计算平摊
                decimal sumGiftTotalPrice = selectGiftProducts.Sum(x => x.Product.SalePrice);
                foreach (var x in promotionEntity.GiftProducts)
                {
                    if (newItem.ProductId == x.ProductId && sumGiftTotalPrice > decimal.Zero)
                    {
                        moneyPrice = x.Product.SalePrice / sumGiftTotalPrice * amount;
                        break;
                    }
                }
            }
            promotionTotal += moneyPrice;
            promotionTotal = OrderBusiness.ToRound(promotionTotal, 2);

            // Keeps the allocated shares from exceeding amount. Example: a running total of 8 from
            // earlier calls, an amount of 10 and a share of 6 give a total of 14, so 4 is
            // subtracted and 2 is returned. The returned share itself is not rounded.
            if (promotionTotal > amount) moneyPrice -= (promotionTotal - amount);

            return moneyPrice;
        }
    }
}
