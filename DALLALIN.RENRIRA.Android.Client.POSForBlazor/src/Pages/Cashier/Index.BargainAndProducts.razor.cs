/*
 * Handles single-item price bargaining, training-mode switching, product category filtering,
 * search input, hotkeys and cart row refreshes for the cashier page. Both bargain dialogs hand the
 * order item, authorization and a bargain source to BargainDialog. The operator's choice comes
 * back through an OnAcceptClick callback, which changes the item and then calls UpdateGridRow.
 * UpdateGridRow recalculates the item, can select it through SetCutItem, makes sure it has a grid
 * row through RefreshRow, and then recalculates the whole order and refreshes the summary. Search
 * text typed into BindSearchText either starts a keyword search or, once cleared, re-runs
 * CategoryClick to bring back the category list. The shared products and allProducts lists are
 * replaced by assignment rather than edited in place.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.AISteelyard;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 主题
    /// </summary>
    public partial class Index : BasePage, IDisposable
    {
        /// <summary>
        ///  单品议价
        /// </summary>
        /// <param name="orderItem"></param>
        /// <param name="authc">授权信息</param>
        /// <param name="source">议价场景</param>
        private async Task<bool> OpenBargainDialog(OrderItem orderItem, AuthVModel authc, BargainSource source)
        {
            // This flag is the method's return value. True means an exception was caught while
            // building or showing the dialog. It does not mean the operator cancelled, so a normal
            // close returns false.
            var isException = false;
            try
            {
                // The dictionary keys are the parameter names handed to BargainDialog. The
                // callback closes over orderItem, so every change it makes lands directly on the
                // cart's item object.
                var dialogOption = new DialogCompOption()
                {
                    Title = "单品议价",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object?>()
                    {
                        { "OnAcceptClick",EventCallback.Factory.Create<TransparentEventArgs>(this, async (args) =>
                            {
                                // Restore undoes a bargain. Bargain applies a new price. Any other
                                // action leaves the item untouched and does not refresh the row.
                                switch (args.Action)
                                {
                                    case TransparentAction.Restore:
                                        //撤销议价
                                        if (orderItem.Promotions != null)
                                        {
                                            // Only entries of type 单品议价 are removed, so the item's
                                            // other promotions stay. If no such entry exists,
                                            // Price and BargainReason are left as they are, but
                                            // the row is still refreshed below.
                                            if (orderItem.Promotions.Exists(x => x.PromotionType == PromotionType.单品议价))
                                            {
                                                orderItem.Promotions.RemoveAll(x => x.PromotionType == PromotionType.单品议价);
                                                orderItem.Price = orderItem.SalePrice;
                                                orderItem.BargainReason = null;
                                            }
                                        }
                                        // The refresh runs even when nothing was undone, and it
                                        // always reselects the item through SetCutItem.
                                        await UpdateGridRow(orderItem, true, true);
                                        break;
                                    case TransparentAction.Bargain:
                                        // The dialog's data is read as a tuple of (new unit price,
                                        // reason, receivable amount), in that order.
                                        var model = args.Data as Tuple<decimal, string, decimal>;
                                        var price = model.Item1;
                                        var reason = model.Item2;
                                        var receivablePrice= model.Item3;
                                        // This value is passed as setItemFlag to UpdateGridRow. A
                                        // zero-priced item that gets its first price is
                                        // recalculated without being reselected through
                                        // SetCutItem, while an already priced item is reselected.
                                        var isExistSalePrice=true;//是否存在零价商品售价
                                        // Submitting the item's current Price again does nothing:
                                        // no row update, no log entry and no customer-display
                                        // update.
                                        if (price != orderItem.Price)
                                        {
                                            string logInfo = string.Empty;
                                            // A sale price of zero means the item has no list
                                            // price. The bargain price therefore becomes its
                                            // SalePrice and VipPrice directly, and no promotion
                                            // entry is made. For example, an item at 0 bargained
                                            // to 12.50 ends with SalePrice and VipPrice at 12.50
                                            // and no 单品议价 entry.
                                            if (orderItem.SalePrice == 0)
                                            {
                                                isExistSalePrice = false;
                                                orderItem.SalePrice = price;
                                                orderItem.VipPrice = price;
                                                logInfo = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[单品改价]操作,改价商品(零价)为[{orderItem.ProductName}],改价原因为[{reason}],改价后单价为[{price}]";
                                            }
                                            else
                                            {
                                                // For a priced item, the bargain is stored as a 单品议价
                                                // promotion entry. An existing entry is reused and
                                                // restamped with the current worker number and time.
                                                // Otherwise PromotionBusiness.NewPromotion builds
                                                // one and it is appended.
                                                PromotionItem promotion = null;
                                                if (orderItem.Promotions != null)
                                                {
                                                    if (orderItem.Promotions.Exists(x => x.PromotionType == PromotionType.单品议价))
                                                    {
                                                        promotion = orderItem.Promotions.Find(x => x.PromotionType == PromotionType.单品议价);
                                                        promotion.CreateUser = BusinessConsts.Worker.No;
                                                        promotion.CreateDate = DateTimeUtil.GetNowFormat();
                                                    }
                                                    else
                                                    {
                                                        promotion = PromotionBusiness.NewPromotion(orderItem, PromotionType.单品议价);
                                                        orderItem.Promotions.Add(promotion);
                                                    }
                                                }
                                                else
                                                {
                                                    //商品促销还不存在，新建议价信息
                                                    promotion = PromotionBusiness.NewPromotion(orderItem, PromotionType.单品议价);
                                                    orderItem.Promotions.Add(promotion);
                                                }
                                                // Each bargain, whether new or reused, sets
                                                // OnlineFlag to 0 and Enabled to false, and
                                                // overwrites the price, reason and receivable amount
                                                // taken from the dialog. The item's own Price field
                                                // is not assigned in this branch.
                                                promotion.OnlineFlag = 0;
                                                promotion.BargainPrice = price;
                                                promotion.Reason = reason;
                                                promotion.Enabled = false;
                                                promotion.ReceivableAmount = receivablePrice;
                                                logInfo = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[单品改价]操作,改价商品为[{orderItem.ProductName}],改价原因为[{reason}],改价后单价为[{price}]";
                                            }
                                            // The item is recalculated before the log is written,
                                            // so the ReceivableAmount recorded below already
                                            // reflects the new price.
                                            await UpdateGridRow(orderItem, true, isExistSalePrice);
                                            // The audit entry stores the trade number, the
                                            // recalculated receivable amount, the barcode and the
                                            // spec of the changed item, under the
                                            // PromotionItemUpdate module code.
                                            WriteBizLog(LogAction.Update, ModuleKeyCode.PromotionItemUpdate, logInfo, "", orderItem.TradeNo, orderItem.ReceivableAmount, orderItem.BarCode, orderItem.SpecId, orderItem.ProductName, orderItem.SpecName);
                                            // When AmountDisplayType is 1, the customer display
                                            // shows this item's discounted price. Any other value
                                            // shows the whole order's receivable amount instead.
                                            if (GuestShowUtils.Instance.AmountDisplayType == 1)
                                            {
                                                await GuestShowUtils.Instance.DisplayData(CustomerDisplayType.SaleOfProduct, orderItem.DiscountPrice.ToString());
                                            }
                                            else
                                            {
                                                await GuestShowUtils.Instance.DisplayData(CustomerDisplayType.OrderAmount, orderObject.ReceivableAmount.ToString());
                                            }
                                        }
                                        break;
                                }
                            }
                            )
                        },
                        { "orderItem",orderItem},
                        { "auth",authc},
                        { "Source",source},

                    }
                };
                // All changes to the item happen in the callback above. This call only opens the
                // dialog and awaits it.
                await AlertDialog.ShowDialog<BargainDialog, DialogResult>(dialogOption);
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "议价异常");
            }
            return isException;
        }

        #region 使用条码称重售价设置的值为零价时（重量，售价）发起单品议价
        /// <summary>
        ///  条码称重售价为0的情况下
        ///  单品议价
        /// </summary>
        /// <param name="orderItem"></param>
        /// <param name="authc">授权信息</param>
        /// <param name="realMoney">称重结算金额</param>
        private async Task<bool> OpenWeightBargainDialog(OrderItem orderItem, AuthVModel authc, decimal realMoney)
        {
            // As in OpenBargainDialog, this returns true only when an exception was caught while
            // showing the dialog.
            var isException = false;
            try
            {
                var dialogOption = new DialogCompOption()
                {
                    Title = "单品议价",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object?>()
                    {
                        { "OnAcceptClick",EventCallback.Factory.Create<TransparentEventArgs>(this, async (args) =>
                            {
                                // Only the Bargain action is handled here. Restore and any other
                                // action leave the weighed item unchanged.
                                if (args.Action == TransparentAction.Bargain)
                                {
                                    // The third tuple element, the receivable amount, is not read
                                    // here. The scale's settled total, realMoney, is held fixed
                                    // instead.
                                    var model = args.Data as Tuple<decimal, string, decimal>;
                                    var price = model.Item1;
                                    var reason = model.Item2;
                                    orderItem.SalePrice = price;
                                    orderItem.VipPrice = price;
                                    // Quantity is worked back from the fixed total and the new
                                    // unit price, rounded to 3 decimals. For example, realMoney
                                    // 25.00 at price 12.50 gives 2.000, and at price 30 it gives
                                    // 0.833, so the line total stays close to what the scale
                                    // charged.
                                    orderItem.Quantity = OrderUtils.ToRound(realMoney / price, 3);
                                    // setItemFlag is true, so unlike the zero-price branch of
                                    // OpenBargainDialog, the weighed item becomes the selected
                                    // row.
                                    await UpdateGridRow(orderItem, true, setItemFlag: true);
                                    var logInfo = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[单品改价]操作,改价商品(零价)为[{orderItem.ProductName}],改价原因为[{reason}],改价后单价为[{price}]";
                                    WriteBizLog(LogAction.Update, ModuleKeyCode.PromotionItemUpdate, logInfo, "", orderItem.TradeNo, orderItem.ReceivableAmount, orderItem.BarCode, orderItem.SpecId, orderItem.ProductName, orderItem.SpecName);
                                }

                            }
                            )
                        },
                        { "orderItem",orderItem},
                        { "auth",authc},
                        { "Source",BargainSource.FromCommonPrice}
                    }
                };
                // The source passed to the dialog is always BargainSource.FromCommonPrice,
                // whatever the caller's context.
                await AlertDialog.ShowDialog<BargainDialog, DialogResult>(dialogOption);
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "条码称重售价为0的商品单品议价异常");
            }
            return isException;
        }
        #endregion

        #region 练习模式变更
        /// <summary>
        /// 练习模式变更
        /// </summary>
        private void TrainingModeChange()
        {
            // Only 练习模式 and Spetial are re-evaluated. Both become 练习模式 when the global
            // training_mode_enable setting is true, and Normal otherwise. Any other mode, such as
            // 快速盘点, is kept as it is.
            switch (BusinessConsts.CashierMenuItemMode)
            {
                case CashierMenuItemModeEnum.练习模式:
                case CashierMenuItemModeEnum.Spetial:
                    BusinessConsts.CashierMenuItemMode = (BusinessDataCache.Cache.GlobalConfigBoolValue("training_mode_enable", false))
                        ? CashierMenuItemModeEnum.练习模式
                        : CashierMenuItemModeEnum.Normal;
                    break;
            }

            // The order records the mode as its enum name string, so each order carries the mode
            // it was taken in.
            orderObject.MenuItemMode = BusinessConsts.CashierMenuItemMode.ToString();
            // The first call only clears isFirstLoad. Every later call broadcasts "product:change"
            // with no payload.
            if (isFirstLoad == false)
            {
                EventsManager.MsgEvent.Send("product:change", null, null);
            }
            if (isFirstLoad) isFirstLoad = false;
        }

        /// <summary>
        /// 练习模式下不能使用的功能 ，true时不可使用
        /// </summary>
        /// <returns></returns>
        public async Task<bool> TrainingModeEnable()
        {
            // Callers use a true result to stop. The error message has already been shown by then,
            // so the caller only needs to return.
            if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
            {
                await AlertDialog.ShowErrorMessage("练习模式不能使用此功能！");
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 选中订单项时，计算该项处于设置列表中的序号
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task SetCutItem(OrderItem item)
        {
            // The selection is stored even when item is null. A null item makes the weighing panel
            // re-initialise and is also sent to the vice screen.
            selectedOrderItem = item;

            // The weighing panel is only touched while the scale is started. It is bound to the
            // item when both the component and the item exist. Otherwise InitUi resets it, if the
            // component exists.
            if (WeightUtils.Instance.StartingFlag)
            {
                if (weightComp != null && item != null)
                {
                    weightComp.BindUi(item);
                }
                else
                {
                    weightComp?.InitUi();
                }
            }
            //通过VICE副屏显示订单项
            if (BusinessConsts.EnableVice)
            {
                // The vice screen receives the selected item wrapped with
                // ViceNotifyType.OrderItem.
                EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object>(ViceNotifyType.OrderItem, selectedOrderItem), null);
            }
            // Nothing here is awaited; the method is async so callers can await it like the other
            // row steps.
            await Task.CompletedTask;
        }
        /// <summary>
        /// 商品分类选择
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private Task CategoryClick((ProductCategory? main, ProductCategory? sub, List<ProductCategory>? subs) p)
        {
            // The selection is stored before filtering, so BindSearchText and RefereshProductList
            // can later re-apply the same category.
            subSelectedCategory = p.sub;
            mainCategorySelected = p.main;
            subCategorys = p.subs;

            // 热卖商品的虚拟分类：商品取自热卖商品（同商品变动后的刷新）
            if ((subSelectedCategory ?? mainCategorySelected)?.Id == "15638590767")
            {
                // The effective category is the sub-category if one is set, else the main one.
                // When its id equals the fixed id checked above, the list comes from
                // LoadHotSellingProductAsync rather than allProducts.
                return LoadHotSellingProductAsync();
            }
            // A sub-category with a blank Id falls back to the main category. Filtering happens in
            // memory on allProducts with Contains, so a product matches when the id appears
            // anywhere in its CategoryPath string, not only as a prefix.
            if (subSelectedCategory != null && !string.IsNullOrWhiteSpace(subSelectedCategory.Id))
            {
                products = allProducts.FindAll(t => t.CategoryPath.Contains(subSelectedCategory.Id));
            }
            else if (mainCategorySelected != null)
            {
                products = allProducts.FindAll(t => t.CategoryPath.Contains(mainCategorySelected.Id));
            }
            // When neither category is set, products keeps whatever list it already had.
            return Task.CompletedTask;
        }
        /// <summary>
        /// 获取或设置搜索商品关键字
        /// </summary>
        private string BindSearchText
        {
            get => SearchText;
            set
            {
                //是否只清空搜索框
                if (isOnlyClearSearchText == true)
                {
                    // This branch is used when a product click clears the box. The text is set
                    // directly, skipping character validation and scan detection, so _scaningFlag
                    // and the product list stay as they were.
                    SearchText = value;
                    return;
                }
                // Only the last character of the new text is checked. With allow_lowercase_check
                // off, "6901A" is accepted but "690a" and "6901-" are rejected. A rejected change
                // leaves SearchText at its previous value.
                var allowLowercase = BusinessDataCache.Cache.GlobalConfigBoolValue("allow_lowercase_check", false);
                var regexStr = "[0-9A-Z]+";
                if (allowLowercase)
                {
                    regexStr = "[0-9a-zA-Z]+";
                }
                Regex regex = new Regex(regexStr);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (!regex.IsMatch(value.LastOrDefault().ToString()))
                    {
                        return;
                    }
                }

                // Scanner input is detected by growth in one update. Going from "" to a 13-digit
                // barcode grows by 13, so it counts as scanning. Typing "69" then "690" grows by
                // 1, so it counts as manual. A deletion gives a negative difference, which also
                // counts as manual.
                _scaningFlag = (value.Length - SearchText.Length) > 1;
                SearchText = value;
                System.Console.WriteLine($"当前搜索字符:{SearchText},是否扫描：{this._scaningFlag}");

                // Manual typing updates the list live. Scanned text waits until Enter triggers
                // OnSearchEnter.
                if (!_scaningFlag)//非扫描模式下让分类实时反馈到UI
                {
                    if (SearchText.IsNullOrWhiteSpace())
                    {
                        // Clearing the box by hand restores the list of the currently selected
                        // category, including the hot-selling case.
                        CategoryClick((mainCategorySelected, subSelectedCategory, subCategorys));//刷新商品列表
                        return;
                    }
                    // Non-empty manual text runs a search through OnSearchKeywordChanged without
                    // waiting for Enter.
                    OnSearchKeywordChanged();
                }
            }
        }
        /// <summary>
        /// 搜索商品关键字改变时
        /// </summary>
        /// <returns></returns>
        private async Task OnSearchKeywordChanged()
        {
            // false is passed here for live typing. The Enter-key path in OnSearchEnter passes
            // true.
            await Enter2Search(false);
        }
        /// <summary>
        /// 获取顶部标签选项快捷键
        /// </summary>
        private void BindKeyCode()
        {
            // Only hotkeys in the CashierFeatureButton group are read. Entries with a blank
            // KeyCode are skipped. A later entry for the same module overwrites an earlier one.
            var keyItems = BusinessDataCache.Cache.HookKeyItems.Where(x => x.Group == HookKeyGroupEnum.CashierFeatureButton.ToString()).ToList();
            foreach (var hookItem in keyItems)
            {
                var keyCD = hookItem.KeyCode;
                if (string.IsNullOrWhiteSpace(keyCD)) continue;
                ModuleKeyCode module = default;
                // If the module name does not parse, module keeps the enum's default value before
                // the switch.
                Enum.TryParse(hookItem.Module, out module);
                switch (module)
                {
                    case ModuleKeyCode.SetFixedFunctionKey:
                        gdKeycode = keyCD;
                        break;
                    case ModuleKeyCode.SetQDFunctionKey:
                        qdKeycode = keyCD;
                        break;
                }
            }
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
            var keyItems = BusinessDataCache.Cache.HookKeyItems.Where(x => x.Module == ModuleKeyCode.SetPauseKey.ToString() || x.Module == ModuleKeyCode.SetCollectKey.ToString()).ToList();
            Dictionary<string, Func<Task>> hookActionStrings = new Dictionary<string, Func<Task>>();
            foreach (var hookItem in keyItems)
            {
                var keyCD = hookItem.KeyCode;
                if (string.IsNullOrWhiteSpace(keyCD)) continue;
                hookActionStrings[keyCD] = async () =>
                {
                    switch (hookItem.Module)
                    {
                        case var module when module == ModuleKeyCode.SetPauseKey.ToString():

                            break; // 确保结束每个case
                        default:
                            break;
                    }
                    await Task.CompletedTask;
                };
            }
            // 热键配置的收银界面热键：按下即如点了对应的收银功能键
            foreach (var hookItem in BusinessDataCache.Cache.HookKeyItems.Where(x => x.Group == HookKeyGroupEnum.CASHIER.ToStr() && !string.IsNullOrWhiteSpace(x.KeyCode)))
            {
                // A CASHIER-group hotkey is linked to the module whose KeyCode equals the hotkey's
                // Module text. Pressing it runs OnMenuMouseDown for that module through
                // InvokeAsync. Hotkeys with no matching module are skipped. A key already in the
                // dictionary is overwritten by a later entry.
                var module = BusinessDataCache.Cache.Modules.Find(m => m.KeyCode == hookItem.Module);
                if (module != null) hookActionStrings[hookItem.KeyCode] = () => InvokeAsync(() => OnMenuMouseDown(module));
            }
            // All collected keys are registered together. Enter is registered on its own and
            // always goes to OnSearchEnter.
            AddShortcutKey(hookActionStrings);
            AddEnterKey(async () =>
            {
                await OnSearchEnter();
            });
        }

        /// <summary>
        /// 按Enter键搜索商品方法(非扫描枪输入)
        /// </summary>
        /// <returns></returns>
        private async Task OnSearchEnter()
        {
            // With manual typing, Enter on an empty box is ignored. After a scan, Enter always
            // searches, even on empty text.
            if (this._scaningFlag == false)
            {
                if (string.IsNullOrWhiteSpace(this.SearchText))
                {
                    return;
                }
                await Enter2Search(true);
            }
            else
            {
                await Enter2Search(true);
            }
        }
        /// <summary>
        /// 点击商品执行的动作
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private async Task DoProductClick(Tuple<ProductExt, OrderItemJoinType> param)
        {
            // The join type is passed through unchanged to AddGridRow.
            var product = param.Item1;
            var joinType = param.Item2;

            var useCategorySettings = BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySettingEnable", false);
            var useCategorySales = BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySalesEnable", false);

            //当前商品所属分类不在可销售商品分类之列，则不能销售(当开启使用分类设置分类列表) 需要执行不显示且不允许销售操作
            if (!IEnumerableExtend.IsNullOrEmpty(selectedCategoryIds) && useCategorySettings && useCategorySales && !selectedCategoryIds.Contains(product.CategoryId))
            {
                // Sale is blocked only when both config flags are on and selectedCategoryIds is
                // non-empty without the product's CategoryId. An empty selection list lets every
                // product through.
                await AlertDialog.ShowInfoMessage($"当前搜索商品[{product.Name}]所属分类[{product.CategoryId}]设置为不显示并且不允许销售！");
                return;
            }

            if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.Spetial)
            {
                // Spetial mode lasts for one product: adding any product switches it back to
                // Normal.
                BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Normal;
            }
            await AddGridRow(product, 0, joinType);
            // Products are only marked for the AI candidate list once its hashes are ready.
            if (this.AIHashInited)
            {
                //归档这个商品，会使得这个商品减少出现在AI候选列表中的概率，以此给其他不常使用的商品更多的机会出现在候选列表
                AISteelyardUtil.MarkProduct(product);
            }
            //搜索出的商品列表需要重置滚动条位置到最上方
            await ScrollToSelectedItem();

            //为了方便用户连续扫码，扫码后清空搜索框，让鼠标焦点直接定位到搜索框
            try
            {
                // The flag makes the setter only blank the text, without re-running CategoryClick.
                // The finally block resets the flag even if the setter throws, so later typing is
                // validated normally again.
                isOnlyClearSearchText = true;
                BindSearchText = string.Empty;
            }
            finally
            {
                isOnlyClearSearchText = false;
            }
        }

        /// <summary>
        /// 刷新商品列表
        /// </summary>
        /// <returns></returns>
        private async Task RefereshProductList()
        {
            try
            {
                // allProducts is always reloaded. The visible list is reloaded only when no order
                // exists, the order is empty, the search box is blank, or the order is waiting for
                // payment or suspended.
                allProducts = ProductBusiness.Instance.GetPosCanSaleProduct();
                this.productChangeTask = false;
                if (this.orderObject == null ||
                    this.orderObject.Items.Count == 0 ||
                    string.IsNullOrWhiteSpace(this.SearchText) ||
                    this.orderObject.OrderStatus == OrderStatus.等待付款 ||
                    this.orderObject.OrderStatus == OrderStatus.Suspend)
                {
                    var categoryPath = string.Empty;
                    var category = this.subSelectedCategory ?? this.mainCategorySelected;
                    if (category != null)
                    {
                        // The hot-selling id is handled as in CategoryClick. Any other category
                        // reloads through LoadProduct using its Path. When no category is
                        // selected, products is left as it was.
                        if (category.Id == "15638590767")
                        {
                            await LoadHotSellingProductAsync();
                        }
                        else
                        {
                            categoryPath = category.Path;
                            await LoadProduct(categoryPath);
                        }
                    }

                    this.productChangeTask = false;
                    LogUtil.Info(">>>>>>>>>>> 商品变动完成");
                    return;
                }
                // When an order is being taken with text in the search box, the visible list is
                // not replaced. productChangeTask is set to true to record that the refresh was
                // skipped.
                this.productChangeTask = true;
                LogUtil.Info(">>>>>>>>>>> 商品变动失败，正在点单...");
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "刷新商品发生异常");
            }
        }

        /// <summary>
        /// 加载热销商品
        /// </summary>
        /// <returns></returns>
        private Task LoadHotSellingProductAsync()
        {
            // The work runs on the thread pool inside Invoke and its result replaces products. If
            // the cache returns null, products becomes null. When ShowWeight is 1, only items with
            // WeightFlag 1 are kept before sorting by the configured sort type.
            return Invoke(() =>
            {
                return Task.Run(async () =>
                {
                    var prods = await ProductBusiness.Instance.CacheHotSellingProduct();
                    if (prods != null)
                    {
                        var productSetModel = ProductBusiness.Instance.GetProductSetting();
                        if (productSetModel != null)
                        {
                            if (productSetModel.ShowWeight == 1)
                            {
                                prods = prods.FindAll(x => x.WeightFlag == 1);
                            }
                            prods = ProductBusiness.Instance.ProductSortType(prods, productSetModel.ProductSortType);
                        }
                    }
                    this.products = prods;
                });
            });
        }

        /// <summary>
        /// 商品列表中的过滤
        /// </summary>
        /// <param name="categoryPath"></param>
        /// <returns></returns>
        private Task LoadProduct(string categoryPath)
        {
            return Invoke(() =>
            {
                return Task.Run(() =>
                {
                    //取当前收银员负责分类下的商品
                    List<ProductExt> prods = new List<ProductExt>();

                    // In 快速盘点 mode, all sale products are filtered to stock-tracked, composite and
                    // assembly items, with no weight filter or sorting. The other modes use the
                    // POS-saleable list with the product settings' weight filter and sort.
                    if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.快速盘点)//库存商品模式
                    {
                        prods = DALLALIN.RENRIRA.Android.Business.ProductBusiness.Instance.GetCanSaleProduct();//获取所有销售商品
                        if (prods != null)
                        {
                            prods = prods.FindAll(x => x.StockFlag == 1 || x.Type == (int)ProductType.Composite || x.Type == (int)ProductType.Assembly);
                        }
                    }
                    else
                    {
                        prods = DALLALIN.RENRIRA.Android.Business.ProductBusiness.Instance.GetPosCanSaleProduct();
                        var productSetModel = ProductBusiness.Instance.GetProductSetting();
                        if (productSetModel != null)
                        {
                            if (productSetModel.ShowWeight == 1)
                            {
                                prods = prods.FindAll(x => x.WeightFlag == 1);
                            }
                            prods = ProductBusiness.Instance.ProductSortType(prods, productSetModel.ProductSortType);
                        }
                    }

                    List<ProductExt> filterProdList = null;
                    if (prods != null)
                    {
                        // An empty path means no category filter. Otherwise a prefix match on
                        // CategoryPath is used, so a parent path also lists its descendants: path
                        // "01" matches both "01" and "0102".
                        if (string.IsNullOrEmpty(categoryPath))
                        {
                            filterProdList = prods;
                        }
                        else
                        {
                            filterProdList = prods.Where(p => p.CategoryPath.StartsWith(categoryPath)).ToList();
                        }
                    }

                    // products becomes null when no source list was loaded.
                    this.products = filterProdList;
                });
            });
        }

        /// <summary>
        /// Each item is recalculated with refreshOrder false, so the order itself is recalculated
        /// only once, in finally, even if one item throws. Every item passes through SetCutItem,
        /// which leaves the last item in the cart selected.
        /// </summary>
        public async Task UpdateGridAllRow()
        {
            if (orderObject == null)
            {
                return;
            }
            try
            {
                foreach (var orderItem in orderObject.Items)
                {
                    await UpdateGridRow(orderItem, false, true);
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
        /// 更新购物车（指定订单项）
        /// </summary>
        /// <param name="orderItem"></param>
        public async Task UpdateGridRow(OrderItem orderItem, bool refreshOrder = true, bool setItemFlag = true)
        {
            // A null item returns at once, with no order recalculation and no vice notification.
            if (orderItem == null)
            {
                return;
            }
            try
            {
                // The steps run in order: item totals, then optional selection, then making sure
                // the row exists. The finally block recalculates the order and summary whenever
                // refreshOrder is true, even after an error, and always notifies the vice screen.
                OrderBusiness.Calculate(orderItem, false);
                if (setItemFlag)
                    await SetCutItem(orderItem);
                await RefreshRow(orderItem);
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
                //通过VICE副屏显示订单项
                if (BusinessConsts.EnableVice)
                {
                    EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object>(ViceNotifyType.OrderItem, orderItem), null);
                }
            }
        }

        /// <summary>
        /// 刷新指定订单的订单项
        /// </summary> 
        /// <param name="orderItem"></param>
        /// <returns></returns>
        private async Task RefreshRow(OrderItem orderItem)
        {
            // A row counts as present when any item has the same ProductId, even if it is a
            // different OrderItem instance. When none is found, a non-freebie item is added
            // through AddGridRow with its ProductExt, and a freebie is never added here.
            var foundOrderItem = orderObject.Items.Find(x => x.ProductId == orderItem.ProductId);
            if (foundOrderItem == null)
            {
                if (orderItem.RowType != OrderRowType.Freebie)
                {
                    await AddGridRow(orderItem.ProductExt, orderItem);
                }
                return;
            }
            // For a freebie that already has a row, DiscountAmount is cleared after the item's own
            // recalculation. This runs before UpdateGridRow recalculates the whole order.
            if (orderItem.RowType == OrderRowType.Freebie)
            {
                orderItem.DiscountAmount = 0;
            }
        }
    }
}
