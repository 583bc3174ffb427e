/*
 * Builds and switches the cashier page's toolbar and handles the actions that its buttons and the
 * order-detail grid trigger. InitToolBarItemList fills SubToolBarItemLists with four keyed menu
 * sets and shows the SP_LIST_NUM set. DownMenu and UpMenu swap toolBarItems between sets, and
 * SetTopMenuBindData hands the shown set to the parent's ToolBarItemLists. The handlers read and
 * write shared page state such as orderObject, selectedOrderItem, selectedRow, lotteryOrder and
 * BusinessConsts.CashierMenuItemMode, then either focus an input through ApplyQuantityChanged or
 * re-render. Dialog-based handlers put their work in an Action callback that runs only when the
 * dialog returns an Edit action, so the state it touches is read at that later moment.
 */
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class Index : BasePage, IDisposable
    {
        #region ToolBar条按钮定义

        /// <summary>
        /// 菜单控制
        /// </summary>
        private void InitToolBarItemList()
        {
            // 顶层菜单
            toolBarItems = new List<BarMenuItem>();

            #region 状态栏条菜单块
            // Each key maps to a list of menu rows, and only row 0 of each is read in this file.
            // The sets are rebuilt on every call, so the customer caption below comes from
            // orderCustomer at that moment. Any Text that HandleCustomerChoice wrote earlier is
            // replaced.
            SubToolBarItemLists[TOOLBAR_KEY.SP_LIST_NUM] = new List<List<BarMenuItem>>
            {
                //基本
                new List<BarMenuItem>()
                {

                    // A default-constructed item with no Id, Text or handler. One comes before the
                    // customer item and one after it, so the customer item is the middle of three
                    // entries in this row.
                    new BarMenuItem(),

                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.CUSTOMER_SELECT,
                        Text = orderCustomer == null ? "会员" : $"[{orderCustomer.No}]{orderCustomer.Name}",
                        Icon = "VipCustomerEdit",
                        IconFont = BootstrapBlazor.Components.IconFont.VipCustomerEdit,
                        ShowItemByPlatform = +PlatformEnum.Android +PlatformEnum.iOS,
                        ShowItemByRight = true,
                        IsDisabled =    false,
                        OnClientClick = EventCallback.Factory.Create(this,HandleCustomerChoice),
                        RightKey = "收银-选择会员"
                    },

                    new BarMenuItem(),
                }
            };

            // The set shown by DownMenu. An item's Id is what lookups such as the one in
            // HandleCustomerChoice match on, OnClientClick decides which handler runs, and
            // RightKey carries the permission name paired with the item.
            SubToolBarItemLists[TOOLBAR_KEY.SP_FUNC1] = new List<List<BarMenuItem>>
            {
                //基本
                new List<BarMenuItem>()
                {
                    // Save-order button. OrderSave asks for confirmation and then writes the
                    // current order to a saved-order file.
                    new BarMenuItem()
                    {
                        // Lookups by Id reach this button through CAL, whatever its caption says.
                        Id = TOOLBAR_KEY.CAL,
                        Text = "存 单",
                        Icon = "siju_wm_1_siju_socred",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS ,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,OrderSave),
                        RightKey = "收银-存单"
                    },
                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.CHANGETABLE,
                        Text = "取 单",
                        Icon = "siju_wm_1_siju_exit",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,OrderBack),
                        IsDisabled =    false,
                        RightKey = "收银-切换收银台"
                    },

                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.OPEN_MONEYBOX,
                        Text = "标 签",
                        Icon = "siju_wm_1_Print_page",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,OpenProductLabel),
                        IsDisabled =    false,
                        RightKey = "基础资料-商品-标签打印"
                    },

                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.QUANTITY,
                        Text = "数 量",
                        Icon = "siju_wm_1_daduliangche",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,OpenAmount),
                        RightKey = "收银-修改数量"
                    },
                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.PRICE,
                        Text = "金 额",
                        Icon = "siju_wm_1_siju_pass",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,OpentTotal),
                        RightKey = "收银-修改金额"
                    }
                }
            };

            // The set that holds the DOWN item. Pressing DOWN switches toolBarItems to the
            // SP_FUNC1 row.
            SubToolBarItemLists[TOOLBAR_KEY.SP_OPERATIOIN] = new List<List<BarMenuItem>>
            {
                //基本
                new List<BarMenuItem>()
                {
                    // Discount button. OpenDiscountRate needs a selected line, switches the menu
                    // mode to Discount and moves focus to the quantity input.
                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.DISCOUNT,
                        Text = "折 扣",
                        Icon = "siju_wm_1_image",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,OpenDiscountRate),
                        RightKey = "收银-修改折扣率"
                    },
                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.GIFT,
                        Text = "赠 品",
                        Icon = "siju_wm_1_siju_deviceed",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,OpenGift),
                        RightKey = "收银-商品赠送"
                    },
                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.DELETE,
                        Text = "删 除",
                        Icon = "siju_wm_1_siju_del",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,OpenRemove),
                        RightKey = "收银-删除所选商品"
                    },

                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.DOWN,
                        Text = "↓↓↓",
                        Icon = "",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = false,
                        OnClientClick = EventCallback.Factory.Create(this,DownMenu),
                    }
                }
            };

            // The set that holds the UP item, which switches back to the SP_LIST_NUM row. Its
            // other items open rounding, whole-order refund and payment.
            SubToolBarItemLists[TOOLBAR_KEY.SP_PAY] = new List<List<BarMenuItem>>
            {
                //基本
                new List<BarMenuItem>()
                {
                    new BarMenuItem()
                    {
                        // Rounding works only on a selected line whose quantity is fractional; see
                        // Rounding below.
                        Id = TOOLBAR_KEY.ROUND,
                        Text = "凑 整",
                        Icon = "siju_wm_1_siju_equip",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,Rounding),
                        RightKey = "收银-应收凑整"
                    },
                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.REFUND,
                        Text = "退 货",
                        Icon = "siju_wm_1_siju_refund",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,AddRefund),
                        RightKey = "收银-退货"
                    },
                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.PAY,
                        Text = "收 款",
                        Icon = "siju_wm_1_siju_equip_popup",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS,
                        ShowItemByRight = true,
                        OnClientClick = EventCallback.Factory.Create(this,AddPay),
                        RightKey = "收银-收款"
                    },
                    new BarMenuItem()
                    {
                        Id = TOOLBAR_KEY.UP,
                        Text = "↑↑↑",
                        Icon = "",
                        ShowItemByPlatform = +PlatformEnum.Android + PlatformEnum.iOS ,
                        ShowItemByRight = false ,
                        OnClientClick = EventCallback.Factory.Create(this,UpMenu),
                    }
                }
            };
            #endregion

            // The page starts on row 0 of the SP_LIST_NUM set. toolBarItems points at that same
            // list instance, so later Text changes made through toolBarItems also show in
            // SubToolBarItemLists.
            toolBarItems = SubToolBarItemLists[TOOLBAR_KEY.SP_LIST_NUM][0];
            // StateHasChanged is called directly here rather than through InvokeAsync, so this
            // method has to run on the component's render context.
            StateHasChanged();
        }

        /// <summary>
        /// 展开子菜单
        /// </summary>
        /// <returns></returns>
        private Task DownMenu()
        {
            // Only the reference is reassigned and nothing is copied, so later edits made through
            // toolBarItems change the SP_FUNC1 list itself.
            toolBarItems = SubToolBarItemLists[TOOLBAR_KEY.SP_FUNC1][0];

            // InvokeAsync is not awaited. The handler returns a completed task at once, and the
            // re-render waits in the component's dispatcher queue.
            InvokeAsync(StateHasChanged);
            return Task.CompletedTask;
        }

        /// <summary>
        /// 返回子菜单
        /// </summary>
        /// <returns></returns>
        private Task UpMenu()
        {
            // Mirror of DownMenu: it returns to the SP_LIST_NUM row that InitToolBarItemList shows
            // first.
            toolBarItems = SubToolBarItemLists[TOOLBAR_KEY.SP_LIST_NUM][0];

            InvokeAsync(StateHasChanged);
            return Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// 只为了绑定父组件属性
        /// </summary>
        private void SetTopMenuBindData()
        {
            // With no parent the method does nothing, and the parent's menus keep whatever they
            // held before.
            if (parent != null)
            {
                #region 绑定到首页菜单的显示变化处理
                // The parent's CurUrl is set to the fixed path "/index" before its menu is
                // replaced.
                parent.CurUrl = "/index";
                // The current toolBarItems is wrapped in a new outer list under SP_LIST_NUM. The
                // parent therefore holds the same BarMenuItem objects as this page, so caption
                // edits on either side show on both.
                parent.ToolBarItemLists[TOOLBAR_KEY.SP_LIST_NUM] = new List<List<BarMenuItem>> { toolBarItems };
                #endregion

            }
        }

        /// <summary>
        /// 初始化Grid里面的数据绑定
        /// </summary>
        /// <param name="isToolbarItemRefresh">桌台变了，只要没在buildTableMenu就可以为true,不为true则刷新所有菜单</param>
        private async Task InitDataBind(bool isToolbarItemRefresh = true)
        {
            // The parent menu binding runs first. The isToolbarItemRefresh argument is not read
            // anywhere in this method.
            SetTopMenuBindData();

            // The selection is cleared before the rows are reloaded, so no row, item or
            // multi-selection from the previous data survives a reload.
            selectedOrderItem = null;
            selectedRow = null;
            selectedOrderItems.Clear();

            //加载订单数据 
            me.orderDetails.Clear();
            // With a null or empty item list, me.orderDetails stays as the list just cleared.
            // Otherwise it is replaced by a new list.
            if (orderObject.Items != null && orderObject.Items.Count > 0)
            {
                // Newest first: an item with a later CreateDate is listed above an earlier one.
                // OrderByDescending is a stable sort, so items with equal CreateDate keep their
                // order from orderObject.Items.
                me.orderDetails = orderObject.Items.OrderByDescending(x => x.CreateDate).ToList();
            }


            // AfterSearch receives the page itself and runs only after the detail list is in
            // place.
            await AfterSearch(this);
        }

        private async Task FlashOrderDetails()
        {
            // StateHasChanged is routed through Shared.AppTools.InvokeAsync and awaited, so
            // callers continue only after that call completes.
            await Shared.AppTools.InvokeAsync(this, StateHasChanged);
        }

        private async Task SimulateKeyboardInput(string keyValue)
        {
            // Builds a script that writes keyValue into the element with id 'search' and then
            // dispatches a bubbling keydown whose keyCode and which are set to 13 (Enter).
            // JsonConvert.SerializeObject turns the text into a quoted, escaped JavaScript string
            // literal, so quotes in keyValue do not break the script; for example the text 12
            // becomes the literal "12".
            string jsCode = $"var el = document.getElementById('search');" +
                            $"el.value = {JsonConvert.SerializeObject(keyValue)};" +
                            $"var event = new KeyboardEvent('keydown', {{ bubbles: true }});" +
                            $"event.keyCode = event.which = 13; // Enter键的keyCode是13\n" +
                            $"el.dispatchEvent(event);";

            // The script goes to ShowJSAlertAsync. Every caller in this file passes either a
            // status text or a quantity, and each one becomes the search box's value followed by
            // an Enter keydown.
            await ShowJSAlertAsync(jsCode);
        }

        #region 行双击事件，更新明细
        /// <summary>
        /// 双击明细表格中的行，选中改行
        /// 明细表格单选
        /// success返回true,不再执行默认的success。
        /// </summary>
        /// <returns></returns>
        private async Task OnRowSelectByDoubleClick(IConvertible rowData)
        {
            // The double cast goes through object to reach OrderItem. A null row clears the
            // selection after sending its status text.
            if ((OrderItem)(object)rowData == null)
            {
                //明细数据的点击情况
                await SimulateKeyboardInput("清除空白行");
                selectedRow = null;
                selectedOrderItem = null;
                return;
            }

            // From here on the row is non-null. A status text is sent, and a 100 ms pause follows
            // before the selection checks.
            await SimulateKeyboardInput("判断选择了可编辑行");
            await Task.Delay(100);

            // 处理赠送
            if (selectedOrderItem != null && selectedOrderItem.CashierAction == CashierAction.Gift)
            {
                // The gift check reads the item that was selected before this click, not rowData.
                // The clicked row is still recorded as selectedOrderItem with no selectedRow, so
                // the next double-click on it is judged by its own CashierAction.
                await SimulateKeyboardInput("当前状态不可选中：赠送，退货的单据状态不可改");
                selectedRow = null;
                selectedOrderItem = (OrderItem)rowData;
                return;
            }
            else
            {
                // This is a reference comparison, so selecting takes two double-clicks. For
                // example, double-clicking rows A and then B leaves B as selectedOrderItem with no
                // selectedRow; double-clicking B again builds its TableRow and focuses the
                // quantity input.
                if (selectedOrderItem != rowData)
                {
                    await SimulateKeyboardInput("选中的商品信息不一致");
                    selectedRow = null;
                    selectedOrderItem = (OrderItem)rowData;
                    return;
                }
                else
                {
                    // 可编辑的明细
                    if (selectedRow != null)
                    {
                        // A set selectedRow means the editor for this row is already showing, so
                        // only the status text is sent.
                        await SimulateKeyboardInput("可编辑的明细，并且是已显示的表格行");
                    }
                    else
                    {
                        // The editor is not showing yet, so a TableRow is built for this row and
                        // the grid is re-rendered through FlashOrderDetails before focus moves.
                        await SimulateKeyboardInput("可编辑的明细，但是【非】已显示的表格行，重新赋值");
                        selectedRow = new TableRow(rowData);
                        await FlashOrderDetails();
                    }
                }

                // Both editing paths end here, with the quantity input focused.
                await SimulateKeyboardInput("设置数量焦点");
                await SetQuantityFocus();
            }
        }

        /// <summary>
        /// 单元格双击事件，更新行的选择状态
        /// 明细表格单选
        /// success返回true,不再执行默认的success。
        /// </summary>
        /// <returns></returns>
        private async Task OnSelectCell(ITableColumn? column, IConvertible rowData)
        {
            // Single-click counterpart of OnRowSelectByDoubleClick. A null row here also clears
            // me.specHelp, which the double-click path leaves alone.
            if ((OrderItem)(object)rowData == null)
            {
                //明细数据的点击情况
                selectedRow = null;
                selectedOrderItem = null;
                me.specHelp.Clear();
                return;
            }

            // 处理赠送
            if (selectedOrderItem != null && selectedOrderItem.CashierAction == CashierAction.Gift)
            {
                // As in the double-click handler, the test looks at the item selected before this
                // click. The clicked row is recorded anyway, and focus is not moved.
                selectedRow = null;
                selectedOrderItem = (OrderItem)rowData;

                await SimulateKeyboardInput("赠送的商品，不可修改，因此不进行焦点操作");
                return;
            }
            else
            {
                // A click on a different row only records it. No focus is set until the same row
                // is clicked again.
                if (selectedOrderItem != rowData)
                {
                    selectedRow = null;
                    selectedOrderItem = (OrderItem)rowData;

                    await SimulateKeyboardInput("改变了选中的值");
                    return;
                }
                else
                {
                    // 可编辑的明细
                    if (selectedRow != null)
                    {
                        // With the editor already showing, a click on the Id column replays the
                        // pending selectedSaleNum into the search box. A value of zero means
                        // nothing is sent.
                        if (column != null && column.PropertyName == "Id" && selectedSaleNum != 0)
                        {
                            await SimulateKeyboardInput(selectedSaleNum.ToString());
                        }
                    }
                    else
                    {
                        // The editor is not showing yet, so the TableRow is created before the
                        // pending number is replayed and the grid is re-rendered through
                        // FlashOrderDetails.
                        await SimulateKeyboardInput("可编辑的明细，但是【非】已显示的表格行，重新赋值");
                        selectedRow = new TableRow(rowData);

                        if (column != null && column.PropertyName == "Id" && selectedSaleNum != 0)
                        {
                            await SimulateKeyboardInput(selectedSaleNum.ToString());
                        }

                        await FlashOrderDetails();
                    }
                }

                // The column decides where focus goes: Id goes to quantity, No to code and Name to
                // name. A click on any other column, or a null column, leaves focus where it was.
                if (column != null)
                {
                    if (column.PropertyName == "Id")
                    {
                        // 点击序号单元格
                        await SetQuantityFocus();
                    }

                    if (column.PropertyName == "No")
                    {
                        // 点击编号单元格
                        await SetCodeFocus();
                    }

                    if (column.PropertyName == "Name")
                    {
                        // 点击名称单元格
                        await SetNameFocus();
                    }
                }
            }
        }
        #endregion

        #region 功能区域：开台，合台，拆台，转台
        // 开台
        private async Task AddOrder()
        {
            // 开台清除奖品信息
            lotteryOrder = null;

            // AddOrder is also called after a successful OrderSave, so saving an order clears
            // lotteryOrder before BuildTableMenu runs.
            await BuildTableMenu();
        }
        #endregion


        #region 功能区域：搜索，查看详情，加菜，退菜
        /// <summary>
        /// 选择的项目
        /// </summary>
        private async Task ChangeSelectedOrderItem()
        {
            // A selected item is required. Without one, a toast is shown and no dialog opens.
            if (selectedOrderItem == null)
            {
                await CurrentToast.Show("请选择商品信息");
                return;
            }
            // DialogEvent.Invoke is called synchronously with the ProductInfo type. A null result
            // means there is nothing to apply.
            var data = DialogEvent.Invoke(this, DialogMessageType.ProductInfo);
            if (data == null)
            {
                return;
            }
            await Task.Delay(100);
            // Only an OrderItem in ExtraParity replaces the selection and resets the menu mode.
            // Any other payload leaves selectedOrderItem and the mode as they were.
            if (data.ExtraParity is OrderItem data1)
            {
                selectedOrderItem = data1;
                BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Default;
                await SetCodeFocus();
            }
        }
        #endregion

        #region 功能区域：付款，赠送菜，打折，抹零

        /// <summary>
        /// Takes a row and returns at once without changing anything.
        /// </summary>
        public void SelectedRowStyle(DALLALIN.RENRIRA.Android.Model.DataModels.OrderItem row)
        {
            return;
        }

        private async Task HandleProductRowClick(DataGridRowMouseEventArgs<DALLALIN.RENRIRA.Android.Model.DataModels.OrderItem> args)
        {
            // Matches by BarCode among CashierAction.Sale lines only and takes the first match.
            // The clicked args.Item is not selected itself unless it is that match. A barcode with
            // no Sale line exits with the selection unchanged.
            var seaOrderItem = orderObject.Items.Where(x => x.BarCode == args.Item.BarCode && x.CashierAction == CashierAction.Sale).FirstOrDefault();
            if (seaOrderItem == null) return;
            // Toggle: clicking a line other than selectedRow selects the match. Clicking the line
            // that is already selectedRow deselects it, unless the clicked item is a 退货 line,
            // which stays selected.
            if (selectedRow == null || selectedRow.Id != seaOrderItem.Id)
            {
                selectedRow = new TableRow(seaOrderItem);
                selectedOrderItem = seaOrderItem;
            }
            else
            {
                if (args.Item.CashierAction == CashierAction.退货)
                {
                    selectedRow = new TableRow(seaOrderItem);
                    selectedOrderItem = seaOrderItem;
                    return;
                }
                selectedRow = null;
                selectedOrderItem = null;
            }
        }


        private async Task AddPayment(decimal payMoney)
        {
            // The amount is passed through to AddPay unchanged. ChooseVip uses this route to add
            // the member-account payment.
            await AddPay(payMoney);
        }

        // 添加赠送
        private async Task AddGift()
        {
            // The title and the limit depend on whether a line is selected. With a line, the title
            // becomes 赠送数量 and nums is its Quantity truncated toward zero by the int cast, so 2.7
            // gives 2. Without a line, nums stays 0.
            string strTitle = "助贴";
            var nums = 0;
            if (selectedOrderItem != null)
            {
                strTitle = "赠送数量";
                nums = (int)selectedOrderItem.Quantity;
            }

            // The Action runs when the keypad dialog returns. nums is captured here and is the
            // upper bound at that time, while selectedOrderItem is read again when the callback
            // runs.
            KeyCodeVModel keyCodeVModel = new KeyCodeVModel()
            {
                Title = strTitle,
                Value = nums.ToString(),
                Action = async (args) =>
                {
                    if (args.Action == TransparentAction.Edit && args.Data is KeyCodeVModel model)
                    {
                        // The keypad text must be a whole-number string for Convert.ToInt32; a
                        // null value converts to 0.
                        int newValue = Convert.ToInt32(model.Value);
                        // The cap applies only when a line is selected. For example, a line with
                        // quantity 3 accepts 0 to 3 and rejects 4.
                        if (selectedOrderItem != null && newValue > nums)
                        {
                            await CurrentToast.Show("赠送数量不能大于现有数量");
                            return;
                        }
                        if (selectedOrderItem != null)
                        {
                            // The whole line is marked Gift, with GiftQuantity set to the entered
                            // count and a fixed gift reason.
                            decimal giveawayNum = newValue;
                            selectedOrderItem.GiftQuantity = giveawayNum;
                            selectedOrderItem.CashierAction = CashierAction.Gift;
                            selectedOrderItem.GiftReason = "员工赠送";
                            await UpdateGridRow(selectedOrderItem);
                            // OrderComplete(false, false) recalculates the gift line and writes
                            // the power-off file, without taking the lottery path or the payment
                            // reset.
                            await OrderComplete(false, false);
                        }
                        else
                        {
                            // With no selected line, the entered number goes to AddOrderGive as an
                            // order-level amount. Its task is not awaited, so the re-render below
                            // can be queued before it completes.
                            AddOrderGive(newValue);
                        }
                        InvokeAsync(StateHasChanged);
                    }
                }
            };
            // The method returns after the dialog closes. The work is done in the Action above.
            await ShowButtonMiniDialog(keyCodeVModel);
        }

        //设置优惠券优惠信息
        private async Task AddOrderGive(decimal giveawayNum)
        {
            //判断是否切换了单据
            if (lotteryOrder != null && !lotteryOrder.PromotionInfo.Contains("赠送：" + giveawayNum))
            {
                // A cached lotteryOrder is kept only while its PromotionInfo contains 赠送： followed
                // by this same amount; otherwise it is dropped and rebuilt. For example, after a
                // call with 5 the PromotionInfo is 员工赠送：5, so a second call with 5 reuses the
                // object and a call with 6 rebuilds it.
                lotteryOrder = null;
            }
            //获取订单的会员、积分等所有信息
            if (lotteryOrder == null)
            {
                // GetLotteryOrder builds the order-level object from orderObject and
                // orderCustomer, with 员工赠送 as the reason. lotteryOrder is set only when the result
                // reports success.
                var resultLottery = await promotionBusiness.GetLotteryOrder(orderObject, orderCustomer, "员工赠送", false, null);
                if (resultLottery.IsSuccess)
                {
                    lotteryOrder = resultLottery.Data;
                    // The -1 written here is replaced straight after the block by the negated
                    // amount.
                    lotteryOrder.ServiceCost = -1;
                }
            }
            //将优惠券金额设置为负数
            lotteryOrder.ServiceCost = -giveawayNum;
            // ServiceCost now holds the negated amount, so 5 gives -5. The added LotteryDiscount
            // carries the amount as a positive DiscountMoney of 5, typed as 整单折扣. Each call
            // appends another LotteryDiscount to Promotions.
            lotteryOrder.PromotionInfo = "员工赠送：" + giveawayNum;
            lotteryOrder.Promotions.Add(new LotteryDiscount()
            {
                DiscountInfo = "员工赠送：" + giveawayNum,
                DiscountMoney = giveawayNum,
                DiscountType = (int)PromotionType.整单折扣
            });
            // PromotionOrderBack receives the updated lotteryOrder.
            await PromotionOrderBack(lotteryOrder);
        }

        //确定按钮点击
        private async Task OrderComplete(bool fromLottery, bool isPay = true)
        {
            // Any exception thrown in the block is caught and discarded, so callers carry on as if
            // it had completed.
            try
            {
                // The arguments travel to the callback as an object array. Indexes 0 and 1 must
                // match the order in which they are read back through BDAopParam.ReadArgs.
                object[] paras = new object[] { fromLottery, isPay };
                // The lambda is passed to ActionBDAop together with orderBusiness and paras, and
                // it returns args unchanged.
                ActionBDAop<IOrderBusiness>(orderBusiness, (thisObj, args) =>
                {
                    var fromLottery = (bool)((object[])BDAopParam.ReadArgs(args))[0];
                    var isPay = (bool)((object[])BDAopParam.ReadArgs(args))[1];


                    // A selected gift line has its amounts recalculated, and
                    // me.selectedOrderQuantity is reset to 1. With no selected line, the reset
                    // happens only when isPay is true. A selected non-gift line leaves both alone.
                    if (selectedOrderItem != null)
                    {
                        if (selectedOrderItem.CashierAction == CashierAction.Gift)
                        {
                            //赠送要重新计算金额
                            OrderBusiness.Calculate(selectedOrderItem);
                            me.selectedOrderQuantity = 1;
                        }
                    }
                    else
                    {
                        if (isPay) me.selectedOrderQuantity = 1;
                    }

                    OrderObject order = orderObject;

                    // Only a lottery completion with an existing lotteryOrder switches order over
                    // to it. Each of its items keeps only promotions whose PromotionType is 1, the
                    // order is passed to UpdateOrder, the mode and selection are cleared, and
                    // product:change is sent with the order.
                    if (fromLottery && lotteryOrder != null)
                    {
                        //已经买的商品计算的促销信息置回
                        lotteryOrder.Items.ForEach(c =>
                        {
                            c.Promotions.RemoveAll(x => x.PromotionType != 1);
                        });

                        order = lotteryOrder;
                        orderBusiness.UpdateOrder(order);
                        BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Default;
                        me.selectedOrderItem = null;
                        EventsManager.MsgEvent.Send("product:change", order);
                    }

                    // The power-off file is keyed by orderObject.Id but holds order, which on the
                    // lottery path is lotteryOrder.
                    me.orderBusiness.WritePowerOffOrderFile(orderObject.Id, order);
                    return args;
                }, paras);

                // After the callback, the mode is reset and a product:change without payload is
                // sent, so the lottery path sends two product:change messages.
                BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Default;
                EventsManager.MsgEvent.Send("product:change");
                // The order quantity sums Quantity over every line that is not 退货, gift lines
                // included. For example, lines of 2 and 1.5 plus a 退货 line of -1 give 3.5.
                orderObject.Quantity = orderObject.Items.Where(x => x.CashierAction != CashierAction.退货).Sum(x => x.Quantity);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reflection lookup of a property's text by exact, case-sensitive name. It returns
        /// string.Empty when no property matches.
        /// </summary>
        static string GetPropertyText<T>(T obj, string key) {
            string value_ = string.Empty;
            var props = PropertyEx.GetProperties(obj);
            foreach (var prop in props) {
                if (key == prop.Name) {
                    return prop.GetValue(obj).ToString() ?? string.Empty;
                }
            }
            return value_;
        }

        // 添加退货
        private async Task AddRefund()
        {
            // A confirmation comes first, and declining it leaves the order untouched.
            var result = await ButtonMessageBox("确定要退货吗？", "");
            if (!result) return;
            //这个要选择原因
            KeyCodeVModel keyCodeVModel = new KeyCodeVModel()
            {
                Title = "退货原因",
                Value = "",
                Action = async (args) =>
                {
                    // On Edit, the whole order becomes a 退货 order. The reason is stored, and the
                    // order's CashierAction is set before it is copied to the items.
                    if (args.Action == TransparentAction.Edit && args.Data is KeyCodeVModel model)
                    {
                        orderObject.RefundCause = model.Value;
                        orderObject.CashierAction = Model.CashierAction.退货;

                        // Items is null-checked, so an order without an item list still gets the
                        // reason and action. Each item takes the order's action and has its
                        // Quantity negated, so 3 becomes -3.
                        orderObject.Items?.ForEach(x=> {
                            x.CashierAction = orderObject.CashierAction;
                            x.Quantity = 0-x.Quantity;
                        });

                        // The grid is refreshed before the log line reads ReceivableAmount.
                        await UpdateGridAllRow();

                        var wmsLog = string.Format("门店:{0},[{1}]执行了[退货]操作,退货原因为[{2}],退货总金额为[{3}]",
                             BusinessConsts.Store.Name,
                             BusinessConsts.Worker.Name,
                             orderObject.RefundCause,
                             orderObject.ReceivableAmount);
                        // The entry is logged under ModuleKeyCode.B27_08 with the trade number and
                        // the receivable amount.
                        WriteBizLog(LogAction.Main, ModuleKeyCode.B27_08, wmsLog, "", orderObject.TradeNo, orderObject.ReceivableAmount);

                        BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Default;
                        EventsManager.MsgEvent.Send("product:change");
                        // The power-off file is rewritten with the order whose quantities are now
                        // negated.
                        orderBusiness.WritePowerOffOrderFile(orderObject.Id, orderObject);
                    }
                }
            };

            // ShowKeyCode opens the reason dialog. The Action above runs when the dialog returns
            // Edit.
            await ShowKeyCode(false, keyCodeVModel);
        }

        /// <summary>
        /// 退货项目排序布局
        /// </summary>
        /// <returns></returns>
        private async Task RefundItemSort()
        {
            //退货项目排序布局
            var refundItems = orderObject.Items.Where(x => x.CashierAction == CashierAction.退货).Select(x => x).ToList();
            // Walks the items, and at each position holding a 退货 line writes the next item from
            // refundItems, keeping their original order. The loop stops once refundItems is empty.
            // Positions without a 退货 line keep their items.
            if (refundItems.Count > 0)
            {
                for (int i = 0; i < orderObject.Items.Count; i++)
                {
                    if (orderObject.Items[i].CashierAction == CashierAction.退货)
                    {
                        orderObject.Items[i] = refundItems[0];
                        refundItems.RemoveAt(0);
                        if (refundItems.Count == 0) break;
                    }
                }
            }
        }

        private async Task OpenMoneyBox()
        {
            // Calls peripheral.OpenMoneyBox. A failed result shows its Msg as a toast and nothing
            // else.
            var result = await peripheral.OpenMoneyBox();
            if (!result.IsSuccess)
            {
                await CurrentToast.Show(result.Msg);
                return;
            }
        }
        #endregion


        #region 功能区域：切换主题

        /// <summary>
        /// Supplied by an ancestor through Blazor's cascading values and matched by its type,
        /// Func&lt;Task&gt;.
        /// </summary>
        [CascadingParameter]
        protected Func<Task> OnStateChanged { get; set; }



        #endregion

        #region 功能区域：键盘输入

        /// <summary>
        /// 状态栏显示条码输入
        /// </summary>
        private async Task ShowCodeInput()
        {
        }

        #endregion

        /// <summary>
        /// 根据搜索出来的结果快速加入算法
        /// </summary>
        /// <param name="orderItem">商品明细</param>
        /// <returns></returns>
        private async Task<bool> OpenQuantityDialog(OrderItem orderItem)
        {
            // Dialog for a line's quantity, prefilled with the current Quantity. The callback
            // checks an authorisation value in Value1 before it applies anything.
            AuthVModel authVModel = new AuthVModel()
            {
                Title = "商品数量",
                Value = orderItem.Quantity.ToString(),
                Action = async (args =>
                {
                    if (args.Action == TransparentAction.Edit && args.Data is KeyCodeVModel model)
                    {
                        // The check is skipped when Value1's text equals the session's WorkerNo.
                        // Otherwise Value1 is rounded to 2 decimals with the default to-even
                        // rounding, so 12.345 becomes 12.34, and passed to GetWorkerBy. A
                        // successful result stops with a toast unless its Data is the bool true,
                        // and a result with IsSuccess false lets the change through.
                        if (Session?.WorkerNo != model.Value1?.ToString())
                        {
                            model.Value1 = Math.Round(Convert.ToDecimal(model.Value1), 2);
                            var workers = await cashierBusiness.GetWorkerBy(model.Value1.ToString());
                            if (workers.IsSuccess && !(workers.Data as bool? ?? false))
                            {
                                await CurrentToast.Show("密码错误");
                                return;
                            }
                        }

                        // Empty or whitespace quantity text stops with a toast before anything
                        // changes.
                        if (string.IsNullOrWhiteSpace(model.Value))
                        {
                            await CurrentToast.Show("请填写数量");
                            return;
                        }
                        var newValue = Convert.ToDecimal(model.Value);
                        // On a 退货 order the entered figure is negated, so 2 becomes -2, in line
                        // with the negated quantities that AddRefund sets.
                        if (orderObject.CashierAction == CashierAction.退货)
                        {
                            newValue = -newValue;
                        }
                        // The line's action is brought in line with the order's, so a Sale line in
                        // a 退货 order becomes 退货 here.
                        if (orderItem.CashierAction != orderObject.CashierAction)
                        {
                            orderItem.CashierAction = orderObject.CashierAction;
                        }
                        orderItem.Quantity = newValue;
                        // Calculate recomputes the line after Quantity is set. AfterSearch then
                        // refreshes, quantity focus is restored and the page is re-rendered.
                        OrderBusiness.Calculate(orderItem);

                        await AfterSearch(this);
                        await SetQuantityFocus();
                        StateHasChanged();
                    }
                })
            };
            // Returns true only when the dialog result is the bool true. A null or any other value
            // gives false.
            var result = await ShowFullScreenDialog(false, authVModel);
            if (result != null && result is bool current)
            {
                return current;
            }
            return false;
        }

        /// <summary>
        /// 根据搜索出来的结果快速加入算法
        /// </summary>
        /// <param name="product">商品</param>
        /// <param name="joinType">加入方式：1默认是单品，2 【随机计量的】取数量来帮助的，比如小龙虾</param>
        /// <returns></returns>
        private async Task<bool> OpenWeightQuantityDialog(ProductExt product, OrderItemJoinType joinType)
        {
            // Uses the same authorisation step as OpenQuantityDialog, with the value starting at
            // 0. The entered weight becomes the quantity passed to AddGridRow4Spec along with
            // joinType.
            AuthVModel WeightQuantityVModel = new AuthVModel()
            {
                Title = "称重数量",
                Value = 0.ToString(),
                Action = async (args) =>
                {
                    if (args.Action == TransparentAction.Edit && args.Data is KeyCodeVModel model)
                    {
                        if (Session?.WorkerNo != model.Value1?.ToString())
                        {
                            model.Value1 = Math.Round(Convert.ToDecimal(model.Value1), 2);
                            var workers = await cashierBusiness.GetWorkerBy(model.Value1.ToString());
                            if (workers.IsSuccess && !(workers.Data as bool? ?? false))
                            {
                                await CurrentToast.Show("密码错误");
                                return;
                            }
                        }

                        // CalRealNo runs on product before the row is added.
                        ProductExtBusiness.CalRealNo(product);

                        // Only logs a marker on a pool thread; the await waits for that log call
                        // to finish.
                        await Task.Factory.StartNew(() =>
                        {
                            SimpleLog.Info("AddGridRow9");
                        });

                        var quantity = Convert.ToDecimal(model.Value);
                        // The sign here follows the menu mode 无单退货, not orderObject.CashierAction
                        // as in OpenQuantityDialog. For example, 0.5 becomes -0.5 in that mode.
                        if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.无单退货)
                        {
                            quantity = -quantity;
                        }
                        //这里会出现多个东西
                        await AddGridRow4Spec(product, quantity, joinType);
                        await InvokeAsync(StateHasChanged);
                        // A second re-render is queued 100 ms after the awaited one,
                        // fire-and-forget.
                        _ = Task.Delay(100).ContinueWith((x) =>
                        {
                            _ = InvokeAsync(StateHasChanged);
                        });
                    }
                }
            };
            var result = await ShowFullScreenDialog(false, WeightQuantityVModel);
            // As in OpenQuantityDialog, only a bool result is returned as is, and anything else
            // gives false.
            if (result != null && result is bool current)
            {
                return current;
            }
            return false;
        }


        #region 功能区域：数量，金额
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private async Task OpenAmount()
        {
            // A quantity edit needs a selected line whose action is neither Gift nor 退货.
            if (selectedOrderItem == null)
            {
                await CurrentToast.Show("请选择商品");
                return;
            }

            if (selectedOrderItem.CashierAction == CashierAction.Gift || selectedOrderItem.CashierAction == CashierAction.退货)
            {
                await CurrentToast.Show("赠送或退货情况下,不允许修改数量");
                return;
            }

            // UnitIsLong cast to PackTypeType picks the path. Weight items go through the
            // WeightData dialog and switch to Last mode when an OrderItem comes back. Other items
            // switch to Amount mode and focus the quantity input.
            if ((PackTypeType)selectedOrderItem.UnitIsLong == PackTypeType.Weight)
            {
                var data = DialogEvent.Invoke(this, DialogMessageType.WeightData);
                if (data == null) return;
                await Task.Delay(100);
                if (data.ExtraParity is OrderItem data1)
                {
                    selectedOrderItem = data1;
                    BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Last;
                }
            }
            else
            {
                // selectedSaleNum is reset, so a later Id-column click has no pending number to
                // replay.
                selectedSaleNum = 0;
                BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Amount;
                await ApplyQuantityChanged(selectedOrderItem);
            }
        }


        /// <summary>
        /// 过了权限的数量修改
        /// </summary>
        private async Task OpenAmount4Auth()
        {
            
        }

        /// <summary>
        /// 修改总额
        /// </summary>
        /// <returns></returns>
        private async Task OpentTotal()
        {
            if (selectedOrderItem == null)
            {
                await CurrentToast.Show("请选择商品");
                return;
            }

            // The limit reads me.selectedOrderQuantity, not the line's own Quantity. A value of 1
            // or less passes, while 1.5 is rejected.
            if (me.selectedOrderQuantity > 1M)
            {
                await CurrentToast.Show("修改金额只能针对数量为1的商品");
                return;
            }

            // The pending number and inputValue are cleared before the mode changes, so the new
            // total is entered from scratch.
            selectedSaleNum = 0;
            inputValue = string.Empty;
            BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.RowTotalPrice;
            await ApplyQuantityChanged(selectedOrderItem);
        }

        #endregion 功能区域：数量，金额结束


        #region 功能区域：改价，折扣
        /// <summary>
        /// 改价
        /// </summary>
        private async Task OpenDiscountPrice()
        {
            // Same pattern as OpentTotal but without the quantity limit: it clears the pending
            // input, sets CostPrice mode and focuses the quantity input.
            if (selectedOrderItem == null)
            {
                await CurrentToast.Show("请选择商品");
                return;
            }
            selectedSaleNum = 0;
            inputValue = string.Empty;
            BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.CostPrice;
            await ApplyQuantityChanged(selectedOrderItem);
        }

        /// <summary>
        /// 折扣
        /// </summary>
        private async Task OpenDiscountRate()
        {
            if (selectedOrderItem == null)
            {
                await CurrentToast.Show("请选择商品");
                return;
            }
            // The pending input is cleared before the menu switches to Discount mode.
            selectedSaleNum = 0;
            inputValue = string.Empty;
            BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Discount;
            await ApplyQuantityChanged(selectedOrderItem);
        }

        /// <summary>
        /// 赠品
        /// </summary>
        private async Task OpenGift()
        {

            if (selectedOrderItem == null)
            {
                await CurrentToast.Show("请选择商品");
                return;
            }

            // IsIn compares the integer value of the action, which rejects lines whose action is
            // Gift or 退货.
            if (Convert.ToInt32(selectedOrderItem.CashierAction).IsIn((int)CashierAction.Gift, (int)CashierAction.退货))
            {
                await CurrentToast.Show("赠送或退货的商品,不支持再次赠送操作");
                return;
            }

            selectedSaleNum = 0;
            inputValue = string.Empty;
            BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Gift;
            await ApplyQuantityChanged(selectedOrderItem);
        }

        private async Task<bool> HasEnoughAccess(CashierMenuItemModeEnum mode)
        {
            // CostPrice needs CanChangePrice and is false without a session or an access record.
            // Discount is true only when MaxDiscRate is below 1.0, so 0.9 passes and 1.0 fails,
            // and a missing value compares as false. Every other mode, RowTotalPrice included, is
            // allowed.
            if (mode == CashierMenuItemModeEnum.CostPrice)
            {
                return Session?.Access?.CanChangePrice ?? false;
            }
            if (mode == CashierMenuItemModeEnum.Discount)
            {
                return Session?.Access?.MaxDiscRate < 1.0M;
            }
            if (mode == CashierMenuItemModeEnum.RowTotalPrice)
            {
                return true;
            }
            return true;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        private async Task AttestOpenAmount(CashierMenuItemModeEnum mode, decimal discountRate)
        {
            // A refused mode stops with a toast before any state changes.
            if (!(await HasEnoughAccess(mode)))
            {
                await CurrentToast.Show("员工未授权此操作");
                return;
            }
            selectedSaleNum = 0;
            BusinessConsts.CashierMenuItemMode = mode;

            // Only Discount and RowTotalPrice retitle the first pay item and focus the input.
            // Other modes only set the menu mode. pay and PayItems[0] must exist on these two
            // paths.
            if (mode == CashierMenuItemModeEnum.Discount)
            {
                pay!.PayInput.PayItems[0].PayTitle = "折后金额";
                await ApplyQuantityChanged(selectedOrderItem);
            }
            else if (mode == CashierMenuItemModeEnum.RowTotalPrice)
            {
                pay!.PayInput.PayItems[0].PayTitle = "总价改";
                await ApplyQuantityChanged(selectedOrderItem);
            }
        }
        #endregion


        #region 功能区域：凑整
        /// <summary>
        /// 凑整
        /// </summary>
        /// <returns></returns>
        private async Task Rounding()
        {
            // Needs a selected line with a PackType other than 1 and a fractional Quantity. Either
            // refusal also resets Session.RoundTypeEnum to Default.
            if (selectedOrderItem == null)
            {
                await CurrentToast.Show("请选择商品");
                return;
            }

            if (selectedOrderItem.PackType == 1)
            {
                await CurrentToast.Show("整包商品不能设置凑整操作");
                Session.RoundTypeEnum = WeightRoundTypeEnum.Default;
                return;
            }

            // Whole quantities are rejected: 2.000 % 1 is 0, while 1.25 leaves 0.25 and passes.
            // The value goes through its text form before the test.
            if (decimal.Parse(selectedOrderItem.Quantity.ToString()) % 1 == 0)
            {
                await CurrentToast.Show("整包商品不能设置凑整操作");
                Session.RoundTypeEnum = WeightRoundTypeEnum.Default;
                return;
            }

            // The offered TotalMoney is rounded up to a whole number. For example, quantity 1.25
            // at price 3.30 gives 4.125, which is shown as 5.
            WeightPriceVModel weightPriceVModel = new WeightPriceVModel()
            {
                Price = selectedOrderItem.Price.ToString(),
                PackType = selectedOrderItem.PackType,
                Quantity = selectedOrderItem.Quantity.ToString(),
                TotalMoney = Math.Ceiling(selectedOrderItem.Quantity * selectedOrderItem.Price).ToString(),
                Title = "凑整",
                Action = async (args) =>
                {
                    // The dialog returns a tuple of round type, new weight, new row total and new
                    // price, in that order.
                    if (args.Action == TransparentAction.Edit && args.Data is Tuple<WeightRoundTypeEnum, decimal, decimal, decimal> data)
                    {
                        WeightRoundTypeEnum roundType = data.Item1;
                        decimal newWeight = data.Item2;
                        decimal newRowTotal = data.Item3;
                        decimal newPrice = data.Item4;
                        // A changed weight replaces Quantity and triggers a recalculation with the
                        // false flag before the price is examined.
                        if (newWeight != selectedOrderItem.Quantity)
                        {
                            // 数量变化计量类
                            selectedOrderItem.Quantity = newWeight;
                            OrderBusiness.Calculate(selectedOrderItem, false);
                        }

                        // 改价的处理
                        if (roundType == WeightRoundTypeEnum.IGoods && newPrice != selectedOrderItem.Price ||
                                newRowTotal != selectedOrderItem.ReceivableAmount)
                        {
                                // This branch runs when the round type is IGoods and the price
                                // changed, or whenever the row total differs from
                                // ReceivableAmount, because && binds tighter than ||. The new
                                // price is written and the line recalculated.
                                selectedOrderItem.Price = newPrice;
                                OrderBusiness.Calculate(selectedOrderItem, false);

                            // 改价加标记
                            decimal totalMoneyWave = Math.Round((newWeight * selectedOrderItem.Price) - newRowTotal, 4, MidpointRounding.AwayFromZero);

                            var roundedValue = OrderUtils.ToRound(newRowTotal / newWeight, 4);
                            // totalMoneyWave, computed above, is weight times the new price minus
                            // the target total, rounded to 4 places away from zero; for example
                            // 1.25 × 3.30 − 4.00 = 0.125. A non-zero gap records a 单品议价 promotion
                            // and a zero gap removes any such entry.
                            if (totalMoneyWave != 0)
                            {
                                //有差价
                                var promotionCostInfo = selectedOrderItem.Promotions?.Find(x => x.PromotionType == PromotionType.单品议价);
                                if (promotionCostInfo == null)
                                {
                                    // A new 单品议价 record is appended. An existing one is restamped
                                    // with the current worker and time.
                                    promotionCostInfo = promotionBusiness.NewPromotion(selectedOrderItem, PromotionType.单品议价);
                                    selectedOrderItem.Promotions.Add(promotionCostInfo);
                                }
                                else
                                {
                                    promotionCostInfo.CreateUser = BusinessConsts.Worker.No;
                                    promotionCostInfo.CreateDate = DateTimeUtil.GetNowFormat();
                                }

                                promotionCostInfo.OnlineFlag = 0;
                                promotionCostInfo.BargainPrice = newPrice;
                                promotionCostInfo.ReceivableAmount = newRowTotal;
                                promotionCostInfo.Reason = $"原价:{selectedOrderItem.SalePrice}";
                                promotionCostInfo.Enabled = false;
                                // When there is a price gap, every other promotion on the line is
                                // removed. Only the 单品议价 record stays, and it
                                // carries the old sale price as its reason.
                                selectedOrderItem.Promotions.RemoveAll(x => x.PromotionType != PromotionType.单品议价);
                            }
                            else
                            {
                                selectedOrderItem.Promotions.RemoveAll(x => x.PromotionType == PromotionType.单品议价);
                            }
                        }

                        // The grid row is updated with the true flag, then the rounding is logged
                        // under B27_12 with the line's identity.
                        await UpdateGridRow(selectedOrderItem, true);

                        var wmsLog = string.Format("门店:{0},[{1}]执行了[凑整]操作,凑整商品为[{2}],商品数量为[{3}],凑整后金额为[{4}]",
                            BusinessConsts.Store.Name,
                            BusinessConsts.Worker.Name,
                            selectedOrderItem.ProductName,
                            newWeight,
                            newRowTotal
                            );
                        WriteBizLog(LogAction.Main, ModuleKeyCode.B27_12, wmsLog, "", selectedOrderItem.TradeNo, selectedOrderItem.ReceivableAmount,
                            selectedOrderItem.BarCode, selectedOrderItem.SpecId, selectedOrderItem.ProductName, selectedOrderItem.SpecName);

                        // ApplyQuantityChanged re-renders and returns focus to the quantity input.
                        await ApplyQuantityChanged(selectedOrderItem);

                        await InvokeAsync(StateHasChanged);
                    }
                }
            };

            // A null or false dialog result resets the menu mode to Default. A true result keeps
            // the current mode.
            var result = await ShowFullScreenDialog(true, weightPriceVModel);
            if (result == null || result is false)
            {
                BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Default;
            }
        }


        /// <summary>
        /// 应用数量的变更
        /// </summary>
        /// <param name="product">商品</param>
        private async Task ApplyQuantityChanged(OrderItem product)
        {
            // Re-renders first and waits 100 ms, then moves focus. A null product gets only the
            // re-render and the pause.
            await AppTools.InvokeAsync(this, StateHasChanged);
            await Task.Delay(100);
            if (product != null)
            {
                await SetQuantityFocus();
            }
        }

        #endregion


        #region 会员设置
        private async Task HandleCustomerChoice()
        {
            // ChooseVip runs first. The caption is then edited in place on toolBarItems, so it
            // changes only when the CUSTOMER_SELECT item is in the row currently shown.
            await ChooseVip();

            if (orderCustomer != null)
            {
                var data = toolBarItems.Select(x => x).Where(x => x.Id == TOOLBAR_KEY.CUSTOMER_SELECT).ToList();
                if (data.Count > 0)
                {
                    // A customer with a blank No shows 散客. Otherwise the caption becomes the
                    // number in brackets, so No 1001 gives 【1001】, without the name that
                    // InitToolBarItemList shows.
                    if (string.IsNullOrWhiteSpace(orderCustomer.No)) data[0].Text = "散客";
                    else
                        data[0].Text = $"【{ orderCustomer.No }】";
                }

            }
            else
            {
                var data = toolBarItems.Select(x => x).Where(x => x.Id == TOOLBAR_KEY.CUSTOMER_SELECT).ToList();
                if (data.Count > 0)
                    data[0].Text = "会员";
            }

            // The re-render is queued and not awaited.
            InvokeAsync(StateHasChanged);
        }

        private async Task ChooseVip()
        {
            // The member row is added to the order before access rights are fetched and the QC001
            // total is read.
            await promotionBusiness.AddCustomerRow(orderObject, orderCustomer);
            // 处理用户的权限设置
            if (Session != null && Session.Access != null)
            {
                await shutDownBusiness.GetAccess(Session.WorkerNo, TransAction.IsCut);
            }
            // customerMoney starts as the QC001 row total. When lotteryOrder holds promotions, the
            // first 优惠券 discount replaces it and only a toast follows. Without them, a positive
            // total replaces the last QC001 pay item with a fresh payment of that amount.
            var customerMoney = GetRowTotalByPayMode(PayModeBusiness.QC001);
            if (lotteryOrder != null && lotteryOrder.Promotions != null)
            {
                var coupons = lotteryOrder.Promotions.Where(x => x.DiscountType == (int)PromotionType.优惠券).ToList();
                if (coupons.Count > 0)
                {
                    customerMoney = coupons[0].DiscountMoney;
                    // In an interpolated string, {{ and }} produce literal braces, so the message
                    // shows the remaining amount inside braces.
                    await CurrentToast.Show($"会员卡账{{{GetLeftCoupon(customerMoney, orderCustomer.Id)}元}}");
                }
            }
            else
            {
                if (customerMoney > decimal.Zero)
                {
                    // Only the last QC001 entry is removed, and any earlier ones stay.
                    var customerAccountOptions = pay.PayInput.PayItems.Where(x => x.PayModeNo == PayModeBusiness.QC001).LastOrDefault();
                    if (customerAccountOptions != null)
                    {
                        pay.PayInput.PayItems.Remove(customerAccountOptions);
                    }
                    await AddPayment(customerMoney);
                    await CurrentToast.Show($"会员卡使用{{{customerMoney}}}");
                }
            }
        }


        /// <summary>
        /// 挂单
        /// </summary>
        /// <returns></returns>
        private async Task OrderSave()
        {
            var result = await ButtonMessageBox("确认要存单吗？", "系统提示");
            if (!result) return;

            // An empty or null item list is rejected, even after the confirmation.
            if (orderObject.Items == null || orderObject.Items.Count == 0)
            {
                await CurrentToast.Show("没有挂单数据，不需要操作");
                return;
            }

            //获取存单记录最大ID
            var maxId = orderBusiness.GetMaxID();
            // The order takes GetMaxID's value as its Id before it is stamped with HangUpTime and
            // written.
            orderObject.Id = maxId;//创建时设置id最大值

            orderObject.HangUpTime = DateTimeUtil.GetNow();
            var saveFile = orderBusiness.WriteSaveOrderFile(orderObject);

            if (saveFile.IsSuccess)
            {
                await CurrentToast.Show("存单成功");
                // On success the page starts a new order through AddOrder, resets the mode,
                // broadcasts product:change with the save result and opens the saved-order dialog.
                // A failure shows the error and keeps the current order.
                await AddOrder();

                BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Default;
                EventsManager.MsgEvent.Send("product:change", saveFile);

                OpenSaveOrderDialog();
            }
            else
            {
                await CurrentToast.Show("存单出错" + saveFile.Msg);
            }
        }

        #endregion

        #region 可删除明细
        // 打开删除
        private async Task DeleteDetail()
        {
            // IsBatchDelete chooses between the multi-selection and the single selected line. In
            // both cases any Gift line blocks deletion before the confirmation box appears.
            if (BusinessConsts.IsBatchDelete)
            {
                // 批量删除
                if (selectedOrderItems.Count <= 0)
                {
                    await CurrentToast.Show("请选择需要删除的商品明细");
                    return;
                }

                var haveGift = selectedOrderItems.Where(x => x.CashierAction == CashierAction.Gift).Select(x => x).ToList();
                if (haveGift.Count > 0)
                {
                    await CurrentToast.Show("赠送商品不能删除,如需删除,请选择删除方式为[逐行]");
                    return;
                }
            }
            else
            {
                if (selectedOrderItem == null)
                {
                    await CurrentToast.Show("请选择商品");
                    return;
                }

                if (selectedOrderItem.CashierAction == CashierAction.Gift)
                {
                    await CurrentToast.Show("赠送商品不能删除");
                    return;
                }
            }
            var result = await ButtonMessageBox("确定要删除商品明细吗？", "系统提示");
            if (!result) return;

            if (BusinessConsts.IsBatchDelete)
            {
                // 批量删除
                foreach (var c in selectedOrderItems.ToList())
                {
                    // The loop iterates over a snapshot made by ToList, so RemoveGridRow may
                    // change selectedOrderItems while it runs.
                    await RemoveGridRow(c);
                }
            }
            else
            {
                // 逐行删除
                await RemoveGridRow(selectedOrderItem);
            }

            // The order quantity is recomputed as in OrderComplete, with 退货 lines left out.
            orderObject.Quantity = orderObject.Items.Where(x => x.CashierAction != CashierAction.退货).Sum(x => x.Quantity);
            _ = InvokeAsync(StateHasChanged);
        }
        #endregion


        #region 显示动态数字键盘,汇总行支付时使用
        /// <summary>
        /// 显示动态数字键盘
        /// </summary>         
        public async Task ShowDynamicKeyboard()
        {
            await ShowDynamicNumberKeyboardDialog();
        }
        #endregion


        #region 商品操作
        /// <summary>
        /// 商品标签
        /// </summary>
        public async Task OpenProductLabel(object target = null)
        {
            ProductExt curModel = null;
            // A ProductExt target is labelled as given. Otherwise the selected line's product is
            // looked up by ProductNo, and its Unit, SalePrice and SmallToCall are overwritten from
            // the line, so the label carries the line's price. A null lookup result still reaches
            // OpenProductLabelBoard.
            if (target is ProductExt model)
            {
                curModel = model;
            }
            else
            {
                if (selectedOrderItem == null)
                {
                    await CurrentToast.Show("请选择商品");
                    return;
                }
                curModel = productBusiness.GetProductBy(selectedOrderItem.ProductNo);
                if (curModel != null)
                {
                    curModel.Unit = selectedOrderItem.Unit;
                    curModel.SalePrice = selectedOrderItem.Price;
                    curModel.SmallToCall = selectedOrderItem.SmallToCall;
                }
            }

            await OpenProductLabelBoard(curModel);
        }


        /// <summary>
        /// 无条件的选择商品查询商品
        /// </summary>
        private async Task<OperateResult> ChooseProduct()
        {
            // Route_Url and Route_Master are static on BasePage. They are set before the dialog
            // opens and set again in the callback.
            BasePage.Route_Url = "cashierhome";
            BasePage.Route_Master = this;

            ProductChoiceVModel productChoiceVModel = new ProductChoiceVModel()
            {
                Title = "查询商品",
                Tips = BtnCodeHelp.CashierBtnProductHelp,
                ImageType = 1,
                Url = "/cashierhome",
                Action = async (args) =>
                {
                    BasePage.Route_Url = "cashierhome";
                    BasePage.Route_Master = this;

                    if (args.Action == TransparentAction.Edit && args.Data is OperateResult result)
                    {
                        OperateResult operateResult = result;
                        // A successful result whose Data is IConvertible is turned into text and
                        // run through BarcodeHandler with MobileCashier. The product handed to the
                        // callback is stored in productExt and logged with B27_02.
                        if (operateResult.IsSuccess && operateResult.Data is IConvertible convert)
                        {
                                BarcodeHandler barcode = new BarcodeHandler(convert.ToString(), BasisEnum.MobileCashier);
                                await barcode.ExecuteAsync((product) =>
                                {
                                    this.productExt = product;
                                    bizLog.WriteB27_02(product.No, product.Name);
                                });

                        }
                    }
                }
            };

            // Returns the dialog's OperateResult. ChoiceProduct below opens the same dialog with a
            // prefilled value and discards the result.
            return await ShowProductChoice(true, productChoiceVModel);

        }

        /// <summary>
        /// 选择商品
        /// </summary>
        public async Task ChoiceProduct(string keyValue)
        {
            BasePage.Route_Url = "cashierhome";
            BasePage.Route_Master = this;

            ProductChoiceVModel productChoiceVModel = new ProductChoiceVModel()
            {
                Title = "查询商品",
                Value = keyValue,
                Tips = BtnCodeHelp.CashierBtnProductHelp,
                Url = "cashierhome",
                ImageType = 1,
                Action = async (args) =>
                {
                    BasePage.Route_Url = "cashierhome";
                    BasePage.Route_Master = this;

                    if (args.Action == TransparentAction.Edit && args.Data is OperateResult result)
                    {
                        OperateResult operateResult = result;
                        if (operateResult.IsSuccess && operateResult.Data is IConvertible convert)
                        {
                            BarcodeHandler barcode = new BarcodeHandler(convert.ToString(), BasisEnum.MobileCashier);
                            await barcode.ExecuteAsync((product) =>
                            {
                                this.productExt = product;
                                bizLog.WriteB27_02(product.No, product.Name);
                            });

                        }
                    }
                }
            };

            await ShowProductChoice(false, productChoiceVModel);
        }

        #endregion

        #region 隐藏左侧菜单
        /// <summary>
        /// 显示菜单
        /// </summary>
        protected bool showMenu = true;
        #endregion


        #region 买一赠一
        public string GetActivityRaffleClass(PromotionGet promotion)
        {
            // The CSS class is productRaffleClick for the promotion that matches the selection by
            // Id, and productRafflen otherwise.
            if (selectedPromotionGET != null && promotion.Id == selectedPromotionGET.Id)
                return "productRaffleClick";
            else
                return "productRafflen";
        }

        public async Task ChangeActivitySelect(PromotionGet promotionGET)
        {
            // Toggle: picking a different promotion selects it, and picking the selected one again
            // clears it.
            if (selectedPromotionGET == null || promotionGET.Id != selectedPromotionGET.Id)
            {
                selectedPromotionGET = promotionGET;
            }
            else
            {
                selectedPromotionGET = null;
            }
            InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// 提交
        /// </summary>
        private async Task PostOnyGive()
        {
            // A selection is required. When IsEnabled returns false, the selection and
            // orderObjectRaffle are cleared and the grid is refreshed. Otherwise the order is
            // flagged IsPromotionGif and AddGiveEnd is applied.
            if (selectedPromotionGET == null)
            {
                await CurrentToast.Show("请选择买一赠一商品");
                return;
            }
            if (!IsEnabled())
            {
                await CurrentToast.Show("当前单据，非买一赠一的情况下，只允许赠送一件,请重新选择");
                orderObjectRaffle = null;
                selectedPromotionGET = null;
                await UpdateGridAllRow();
                return;
            }
            orderObject.IsPromotionGif = true;
            await promotionBusiness.AddGiveEnd(selectedPromotionGET, orderObject);

            // The toast wording depends on GiveDescription. A blank one gives the text for gifts
            // on a purchase quantity, including the selected count QuantityReal. A non-blank one
            // gives the 买一赠一 text.
            if (string.IsNullOrWhiteSpace(selectedPromotionGET.GiveDescription))
            {
                await CurrentToast.Show("购买指定商品达到指定数量赠送，"
                    + string.Format(
                        "商品{0},购买，赠送商品{1},赠送数量为{2}",
                        selectedPromotionGET.Description,
                        selectedPromotionGET.GiveDescription,
                        selectedPromotionGET.Quantity)
                    + ",已选择数量为" + selectedPromotionGET.QuantityReal);
            }
            else
            {
                await CurrentToast.Show("买任意商品送指定商品(买一赠一),"
                    + string.Format("赠送商品{0},赠送数量为{1}",
                                    selectedPromotionGET.GiveDescription,
                                    selectedPromotionGET.QuantityReal));
            }
        }

        /// <summary>
        /// 买一赠一的确定按钮是true  取消赠送（买一赠一）是false
        /// </summary>
        /// <returns></returns>
        private bool IsEnabled()
        {
            // No order or no items gives false. An order that already has a give product gives
            // true without the trial.
            if (orderObject == null || orderObject.Items == null || orderObject.Items.Count == 0) return false;
            if (orderObject.HasGiveProduct()) return true;

            // IsEnabled sets the live order's Enabled to 2 before it decides anything. The trial
            // works on a copy of the first item: the copy is marked as a gift, recalculated and
            // keeps only its 赠送 promotions, so the order's own item is left as it was.
            orderObject.Enabled = 2;

            var promotionItem = ObjectCopyUtil.DeepCloneByEmit(orderObject.Items[0]);
            promotionItem.CashierAction = CashierAction.Gift;
            OrderBusiness.Calculate(promotionItem);
            promotionItem.Promotions = promotionItem.Promotions.Where(x => x.PromotionType == PromotionType.赠送).Select(x => x).ToList();

            // A throwaway order with Id -666 that holds only the copied item.
            var order_ = new OrderObject()
            {
                Id = -666
            };

            order_.Add(promotionItem);

            //促销信息处理
            var promotionGiven = new PromotionGift()
            {
                Id = 0,
                Type = 3,
                Description = "买一赠一",
                WorkerNo = BusinessConsts.Worker.No,
                BrandNo = "",
                StoreNo = BusinessConsts.Store.No,
                GiveProduct = promotionItem.BarCode,
                Quantity = promotionItem.Quantity,
                Status = 1,

                PlanId = "",
                Class = "",
                Dept = "",
                ThemeNo = "",
                ProductActivityNo = "",
                LinkedPlanId = ""
            };
            var promotion = promotionBusiness.NewPromotion(order_.Items[0], PromotionType.赠送);
            promotion.Data = promotionGiven;

            // The result is true only when ProductGiftPromotionOperate, OrderTotal and HasChanged
            // all return false. Any one of them reporting true makes IsEnabled false.
            var x_ = promotionBusiness.ProductGiftPromotionOperate(order_, promotion);
            var y_ = promotionBusiness.OrderTotal();
            var z_ = promotionBusiness.HasChanged() || x_ || y_;
            return !z_;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private async Task ClickGift()
        {
            // An order without items clears the selection and the raffle order, then stops with a
            // toast.
            if (orderObject == null || orderObject.Items == null || orderObject.Items.Count == 0)
            {
                await CurrentToast.Show("当前单据没有商品信息，无法查询赠送信息");
                selectedPromotionGET = null;
                orderObjectRaffle = null;
                return;
            }

            //对单据商品排序
            OrderProductsClone = new OrderObject();
            // Moves the last item to the front and keeps the rest in order, so A, B, C becomes C,
            // A, B, and a single item A stays A. The clone shares the item objects with
            // orderObject.
            int j = orderObject.Items.Count;
            OrderProductsClone.AddRange(orderObject.Items.GetRange(0, j - 1));
            OrderProductsClone.Insert(0, orderObject.Items[j - 1]);
            OrderProductsClone.OrderType = orderObject.OrderType;
            OrderProductsClone.SaleType = orderObject.SaleType;
            OrderProductsClone.SalesType = orderObject.SalesType;

            OrderObject orderObjectB = OrderProductsClone;

            orderObjectRaffle = orderObjectB;
            var resultPromotionGif = await promotionBusiness.OrderGetPromotionGif(orderObjectB);
            var keyCodeVModel = new ActivityRaffleVModel();
            // IsSuccess is read by reflection as text, and exactly "False" stops without a
            // message. Data is then read by reflection and cast to IEnumerable<PromotionGet>.
            var value = GetPropertyText(resultPromotionGif, "IsSuccess");
            if (value != null && value == "False") return;
            IEnumerable<PromotionGet> getrow = (IEnumerable<PromotionGet>)resultPromotionGif.GetType().GetProperty("Data").GetValue(resultPromotionGif);

            // Null or empty data stops with a toast before the dialog opens.
            if (getrow == null || getrow.Count() == 0)
            {
                await CurrentToast.Show("当前没有赠送信息");
                return;
            }

            keyCodeVModel = new ActivityRaffleVModel()
            {
                Title = "赠送活动列表",
                Value = "",

                Action = async (args) =>
                {
                    // Confirming the dialog runs PostOnyGive and then queues a re-render.
                    if (args.Action == TransparentAction.Edit && args.Data is ActivityRaffleVModel model)
                    {
                        await PostOnyGive();
                        _ = InvokeAsync(StateHasChanged);
                    }
                }
            };
            await ShowActivityRaffle(true, keyCodeVModel);
        }
        #endregion

        #region 原价处理
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private async Task GetDiscount()
        {
            // After confirmation, the 单品议价 entries are removed and Price is reset to SalePrice
            // before Calculate and ProductChangePrice run. AfterSearch then refreshes and the mode
            // returns to Default. selectedOrderItem must be non-null here.
            bool result = await ButtonMessageBox("确定要恢复原价吗？", "系统提示");
            if (!result) return;
            selectedOrderItem.Promotions.RemoveAll(x => x.PromotionType == PromotionType.单品议价);
            selectedOrderItem.Price = selectedOrderItem.SalePrice;
            OrderBusiness.Calculate(selectedOrderItem);
            promotionBusiness.ProductChangePrice(selectedOrderItem);
            await AfterSearch(this);
            BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.Default;
        }
        #endregion
        #region 商品优惠
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private async Task GetProductGoods()
        {
            // Builds the same last-to-front clone as ClickGift and queries special offers with it.
            // Nothing happens when there are no items.
            if (orderObject?.Items == null || orderObject.Items.Count == 0) return;
            OrderProductsClone = new OrderObject();
            int j = orderObject.Items.Count;
            OrderProductsClone.AddRange(orderObject.Items.GetRange(0, j - 1));
            OrderProductsClone.Insert(0, orderObject.Items[j - 1]);
            OrderProductsClone.OrderType = orderObject.OrderType;
            OrderProductsClone.SaleType = orderObject.SaleType;
            OrderProductsClone.SalesType = orderObject.SalesType;

            var result = await promotionBusiness.OrderGetPromotionSpecialOffer(OrderProductsClone);
            var discountInfos = (List<DiscountInfo>?)(result.Data);
            // A null or empty offer list stops with a toast before the dialog opens.
            if (discountInfos == null || discountInfos.Count == 0)
            {
                await CurrentToast.Show("获取优惠商品数据为空");
                return;
            }

            ProductSelectVModel productSelectVModel = new ProductSelectVModel()
            {
                Title = "商品优惠",
                Value = "",
                Products = discountInfos,
                Action = async (args => {
                    // Confirming with a List<PromotionGetProduct> payload only re-renders the
                    // page.
                    if (args.Action == TransparentAction.Edit && args.Data is List<PromotionGetProduct>)
                    {
                        await InvokeAsync(StateHasChanged);
                    }
                })
            };

            await ShowProductMenu(false, productSelectVModel);
        }
        #endregion

    }
}
