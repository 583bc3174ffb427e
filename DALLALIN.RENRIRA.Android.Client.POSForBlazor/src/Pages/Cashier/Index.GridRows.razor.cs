/*
 * Builds, merges, converts and removes the cashier page's order rows, and checks stock before a
 * row is added or the order is checked out. A new product starts in AddGridRow4Spec, which creates
 * an OrderItem and sends it either to spec selection or to AddGridRow4ZeroPrice. That method picks
 * between a bargain dialog, gift marking and AddGridRow4RowMerge, which either bumps an existing
 * row or adds a new one. All methods edit the shared orderObject.Items list in place, and
 * ContactProduct holds _contactToMainProduct set while it adds the converted master row.
 * AllowSaleStock serves BeforeAddGridRow and BeforeCheckOut, and its CalculateStockFlag result
 * lets checkout skip a second stock pass.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class Index : BasePage
    {
        /// <summary>
        /// 关联商品【赠送】
        /// </summary>
        /// <param name="master"></param>
        /// <returns></returns>
        public async Task ContactProduct(OrderItem master)
        {
            // The flag is true only while a conversion below is adding rows, so a call made during
            // that window returns without doing anything.
            if (!_contactToMainProduct)
            {
                string PromotionType = BusinessDataCache.Cache.GetLineSalesSetting("auto_transfer_binding_product_when_sale");
                string IsAuto = BusinessDataCache.Cache.GetLineSalesSetting("auto_add_quantity_when_sale");
                // Conversion runs only when both settings are exactly "1"; a null, empty or any
                // other value skips it.
                if (!string.IsNullOrEmpty(IsAuto) && IsAuto.Equals("1") && !string.IsNullOrEmpty(PromotionType) && PromotionType.Equals("1"))
                {
                    List<ProductContact> listProductContacts = BusinessDataCache.Cache.ProductContacts;
                    if (master.Promotions != null)
                    {
                        //改动价不允许转换
                        if (master.Promotions.Exists(x => x.PromotionType != Model.PromotionType.单品议价))
                        {
                            // Any promotion other than 单品议价 on the triggering row cancels the
                            // conversion; a null Promotions list counts as none.
                            return;
                        }
                    }
                    //赠送数量变更时，能否转为关联赠送，不在转（从大往小匹配直到匹配最上层，最外层为一致的总赠送）
                    if (listProductContacts.Exists(x => x.SlaveSpecId == master.SpecId))
                    {

                        // One slave spec can belong to several contacts, so every contact naming
                        // it is collected before one is chosen.
                        List<ProductContact> contacts = listProductContacts.FindAll(x => x.SlaveSpecId == master.SpecId);

                        // The choice follows the cached list order: the last contact whose
                        // SlaveNum is not above the row quantity wins. For example, contacts
                        // listed with SlaveNum 2 then 5 and a quantity of 6 pick the 5 one, while
                        // a quantity of 1 picks none and ends the method.
                        ProductContact slaveProduct = contacts.LastOrDefault(x => x.SlaveNum <= master.Quantity);
                        if (slaveProduct != null)
                        {
                            // Every contact sharing the chosen master forms the set, and each
                            // slave in it must be present in the order in at least its SlaveNum.
                            List<ProductContact> masterList = listProductContacts.FindAll(x => x.MasterSpecId == slaveProduct.MasterSpecId);//获取从属商品集合

                            if (masterList != null && masterList.Count > 0)
                            {
                                List<OrderItem> addItem = new List<OrderItem>();

                                List<OrderItem> contactOrderItems = new List<OrderItem>();

                                int matchNumer = 0;

                                foreach (ProductContact con in masterList)
                                {
                                    // Only the first order row with the slave spec is looked at,
                                    // even if the spec appears on several rows.
                                    OrderItem conOrderItem = orderObject.Items.FirstOrDefault(x => x.SpecId == con.SlaveSpecId);//是否在订单存在
                                    if (conOrderItem != null && conOrderItem.Quantity >= con.SlaveNum)
                                    {
                                        if (conOrderItem.Promotions != null)
                                        {
                                            //改动价则不允许交换
                                            if (conOrderItem.Promotions.Exists(x => x.PromotionType != Model.PromotionType.单品议价))
                                            {
                                                // This return leaves the whole method, not just the
                                                // loop, so one slave row with such a promotion stops
                                                // the conversion before any row is removed.
                                                return;
                                            }
                                        }
                                        matchNumer++;
                                        // SlaveNum is written onto the order row so the multiple
                                        // computation and the remainder step below can read it per
                                        // row.
                                        conOrderItem.SlaveNum = con.SlaveNum;
                                        addItem.Add(conOrderItem);
                                    }
                                }
                                // matchNumer counts the same rows as addItem, so this holds only
                                // when every slave of the set was found with enough quantity.
                                if (matchNumer == masterList.Count && addItem.Count > 0)//从属商品都在订单中存在
                                {
                                    // Rows above their SlaveNum each give floor(quantity /
                                    // SlaveNum) and the smallest wins; any row exactly at SlaveNum
                                    // caps the multiple at 1. For example, A at 7 with SlaveNum 2
                                    // and B at 9 with SlaveNum 3 give 3, but B at exactly 3 gives
                                    // 1.
                                    decimal contactQuantity = 1;//计算赠送数量，为倍数
                                    int mj = 0;
                                    bool itemEqualFlag = false;//是否存在数量和从属数量一致的情况
                                    foreach (OrderItem item in addItem)
                                    {
                                        //存在
                                        if (item.Quantity > item.SlaveNum)//非正常倍数相加
                                        {
                                            // The multiple is rounded down to whole sets. For
                                            // example, 7 of an item against a slave count of 2
                                            // gives 3, and the rest stays as a separate row.
                                            decimal contactMulQuantity = Math.Floor(item.Quantity / item.SlaveNum);
                                            // Checking itemEqualFlag keeps a cap of 1 set by an
                                            // earlier equal row from being replaced by a larger
                                            // multiple.
                                            if (mj == 0 && !itemEqualFlag)
                                            {
                                                contactQuantity = contactMulQuantity;

                                            }
                                            else
                                            {
                                                if (contactQuantity > contactMulQuantity)
                                                {
                                                    //赠送的匹配数量更小（即该商品匹配的倍数更小）
                                                    contactQuantity = contactMulQuantity;
                                                }
                                            }
                                            mj++;
                                        }
                                        else
                                        {
                                            itemEqualFlag = true;
                                            if (contactQuantity > 1)
                                            {
                                                contactQuantity = 1;
                                            }
                                        }
                                        contactOrderItems.Add(item);
                                    }
                                    //新增关联主商品
                                    ProductExt transferItem = ProductBusiness.Instance.GetPosCanSaleProduct().FirstOrDefault(x => x.SpecId == slaveProduct.MasterSpecId);
                                    // If the master spec is not among the sellable products, the
                                    // method returns before any order row is touched.
                                    if (transferItem == null)
                                    {
                                        return;
                                    }
                                    // The guard is raised just before rows are removed and added,
                                    // and it is cleared at the end of this block.
                                    _contactToMainProduct = true;
                                    //先移除挑选出的从属项，再新增转换后的
                                    if (contactOrderItems.Count > 0)
                                    {
                                        //移除添加的商品及从属的赠品
                                        foreach (OrderItem item in contactOrderItems)
                                        {
                                            // Each slave row is removed whole, including any
                                            // quantity beyond the set; that surplus is added back
                                            // below as a fresh row.
                                            orderObject.Items.Remove(item);
                                        }
                                        // The master product is added with the computed multiple
                                        // as its quantity, as a Split join without weight
                                        // continuation.
                                        await AddGridRow4Spec(transferItem,
                                            contactQuantity,
                                            OrderItemJoinType.Split, false);
                                    }

                                    foreach (var item in addItem)
                                    {
                                        //改变量其他从属商品
                                        if (item.Quantity > (item.SlaveNum * contactQuantity))
                                        {
                                            // The surplus is the row quantity minus SlaveNum times
                                            // the multiple; for example, A at 7 with SlaveNum 2
                                            // and multiple 3 comes back as a row of 1, built from
                                            // the removed row's product.
                                            await AddGridRow4Spec(item.ProductExt,
                                                item.Quantity - (item.SlaveNum * contactQuantity)
                                                , OrderItemJoinType.Split, false);
                                        }
                                    }
                                    _contactToMainProduct = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the row may be added. Composite and assembly products always go through
        /// the stock check, and other products only when they are a sale with StockFlag 1.
        /// </summary>
        private async Task<bool> BeforeAddGridRow(OrderItem master)
        {
            // AddGridRow前置判断
            bool isContinue = false;
            string allowStockMessage = $"【{master.DisplayName}】";
            if (master.ProductType == (int)ProductType.Composite || master.ProductType == (int)ProductType.Assembly)
            {
                isContinue = true;
                // The bindings come from the sellable product with the row's ProductId; if none is
                // found, the stock check still runs with the plain name message.
                ProductExt product = ProductBusiness.Instance.GetPosCanSaleProduct().Find(c => c.Id == master.ProductId);
                if (product != null && product.BindingList != null && product.BindingList.Any())
                {
                    List<ProductExt> bindings = product.BindingList;
                    allowStockMessage += "包含的捆绑或混售商品【";
                    foreach (var item in bindings)
                    {
                        // A binding with StockFlag 0 refuses the add at once, with no stock query
                        // and no message from this method.
                        if (item.StockFlag == 0)
                        {
                            return false;
                        }
                        allowStockMessage += item.ShortName;
                        // The bracket closes after the element that equals the last binding, so
                        // bindings X and Y give 【X,Y】 after the row's own name.
                        allowStockMessage += item.Equals(bindings.LastOrDefault()) ? "】" : ",";
                    }
                }
            }
            // The quantity checked is the sum of existing rows with this spec plus the new row's
            // quantity, with a quantity of 0 counted as 1. For example, existing rows of 2 and 3
            // and a new row of 0 check 6.
            if ((master.CashierAction == CashierAction.Sale
                && master.StockFlag == 1)
                || isContinue)
            {
                //获取当前规格编号 数量以便查库存
                var allowSaleStock = await AllowSaleStock(master.SpecId, allowStockMessage,
                    orderObject.Items.FindAll(x => x.SpecId == master.SpecId).Sum(y => y.Quantity)
                    + (master.Quantity == 0 ? 1 : master.Quantity));
                return allowSaleStock;
            }
            return true;
        }

        /// <summary>
        /// 删除商品
        /// 新增边条规则影响-当商品被边条促销影响，被边条所使用的件数无法删除
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<bool> RemoveOrderItem(OrderItem item)
        {
            // The result is true when an exception was caught, so true means the removal failed.
            bool isException = false, isNeedUpdateAll = false;
            try
            {
                if (item != null)
                {
                    // The item's own row and every row whose ParentId is the item's Id are removed
                    // together.
                    List<OrderItem> removelist = orderObject.Items.FindAll(x => x.Id == item.Id || x.ParentId == item.Id);
                    if (removelist.Count > 0)
                    {
                        foreach (var row in removelist)
                        {
                            orderObject.Items.Remove(row);
                            // A removed row is also taken out of the weight-continue list so that
                            // list keeps no rows that are gone from the order.
                            if (orderObject.WeightContinueItems.Exists(x => x.Id == row.Id))
                            {
                                orderObject.WeightContinueItems.Remove(row);
                            }
                            //日志
                            var logmsg = $"门店:{BusinessConsts.Store.Name}," +
                                $"[{BusinessConsts.Worker.Name}]执行了" +
                                $"[删除单品]操作," +
                                $"删除商品为[{item.ProductName}]," +
                                $"数量为[{item.Quantity}]," +
                                $"金额为[{item.ReceivableAmount}]";
                            // The log message and fields use the requested item, not the current
                            // row, so each removed child row logs the parent's name, quantity and
                            // amount.
                            WriteBizLog(LogAction.Delete, ModuleKeyCode.DeleteItemForOrder, logmsg, string.Empty, item.TradeNo
                                , item.ReceivableAmount, item.BarCode, item.SpecId, item.ProductName, item.SpecName);
                            #region 副屏通知

                            if (BusinessConsts.EnableVice)
                            {
                                EventsManager.MsgEvent.Send("vice:order", new Tuple<ViceNotifyType, object>(ViceNotifyType.DeleteItem, row));
                            }

                            #endregion

                            // The row's quantity is read before the promotion recalculation runs
                            // for this row.
                            decimal quantity = row.Quantity;
                            // When Item3 of the result is neither 0 nor the full row quantity, the
                            // difference is added back as a new split row. For example, a row of 5
                            // with Item3 of 2 returns a row of 3.
                            var calc = await PromotionEngine.Calculate(orderObject, row);
                            if (calc.Item2 && !isNeedUpdateAll)
                            {
                                //只需执行一次整单刷新
                                isNeedUpdateAll = true;
                            }
                            //判断移除后是否离开促销需要拆分
                            if (calc.Item3 != quantity && calc.Item3 != 0)
                            {
                                var prodx = row.ProductExt;
                                var orderItem = orderBusiness.NewOrderItem(orderObject, prodx, OrderItemJoinType.Split);
                                orderItem.Quantity = quantity - calc.Item3;
                                orderItem.SplitFlag = true;
                                await AddGridRow(prodx, orderItem);
                            }
                        }
                    }
                }
                else
                {
                    // A null item throws here; the catch below logs it and the method returns
                    // true.
                    throw new MessageException("orderItem参数不能为空");
                }
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "删除单品异常");
            }
            finally
            {
                // The full grid refresh runs on every path, including after an exception.
                await RefreshGrid(true);
            }
            return isException;
        }

        private async Task RefreshGrid(bool isNeedUpdateAll = true)
        {
            // true renumbers and redraws every row; false only recalculates the order totals and
            // the summary.
            if (isNeedUpdateAll)
            {
                RefreshOrderNo();
                await UpdateGridAllRow();
            }
            else
            {
                OrderBusiness.Calculate(orderObject);
                await RefreshSummary();
            }
        }

        /// <summary>
        /// 刷新点单列表显示序号（不重新修改SORT属性）
        /// </summary>
        protected void RefreshOrderNo()
        {
            try
            {
                int order = 0;
                foreach (var item in orderObject.Items)
                {
                    // 捆绑主 rows get no number and don't advance the counter, so rows [normal, 捆绑主,
                    // normal] are numbered 1, unchanged, 2.
                    if (item.RowType != OrderRowType.捆绑主)
                    {
                        order++;
                        item.OrderNo = order;
                    }
                }
            }
            catch (Exception er)
            {
                LogUtil.Error(er, "刷新点单列表显示序号发生异常");
            }
        }

        /// <summary>
        /// 选择商品后添加行
        /// </summary>
        /// <param name="product"></param>
        /// <param name="quantity">数量</param>
        /// <param name="joinType"></param>
        /// <param name="weightContinue"></param>
        /// <param name="labelAmount"></param>
        /// <returns></returns>
        public async Task AddGridRow4Spec(ProductExt product, decimal quantity, OrderItemJoinType joinType, bool weightContinue = false, decimal labelAmount = 0)
        {
            //调用前的状态控制放到对应的逻辑中去
            var master = orderBusiness.NewOrderItem(orderObject, product, joinType);
            // The weight-continue setting is copied onto the new row before any branch below uses
            // it.
            master.WeightContinue = weightContinue;
            // A quantity of 0 or less keeps the quantity set by NewOrderItem.
            if (quantity > 0)
            {
                master.Quantity = quantity;
            }
            // The label amount is kept only for 扫描金额码 joins; other join types ignore the argument.
            if (joinType == OrderItemJoinType.扫描金额码)
            {
                master.LabelAmount = labelAmount;

            }
            //如果存在多个规格，弹出规格选择框
            if (product.SpecList != null && product.SpecList.Count > 1)
            {
                // With several specs, a spec already chosen is applied directly; otherwise the
                // spec dialog opens and the row is not added here.
                if (product.SelectedSpec != null)
                {
                    //已经选择了规格 
                    await AcceptSelectSpec(master, product.SelectedSpec, product, TransparentAction.Add);
                }
                else
                {
                    //规格没选择 说明第一次 弹窗 选规格
                    await SelectSpecForm(master, product, false);
                }
            }
            else
            {
                //不存在多规格， 显示最大单位规格
                await AddGridRow4ZeroPrice(product, master);
            }
        }

        /// <summary>
        /// 特殊商品零价处理（当商品零价的时候，配置将允许提交的单品默认为赠品，允许超出零价商品设置为赠品）
        /// </summary>
        /// <param name="product"></param>
        /// <param name="master"></param>
        /// <returns></returns>
        public async Task AddGridRow4ZeroPrice(ProductExt product, OrderItem master)
        {
            // Zero and negative prices both take the special path.
            if (product.SalePrice <= 0)
            {
                string allowOutForZero = BusinessDataCache.Cache.GetLineSalesSetting("allow_out_for_salePrice_zero");
                // Only the exact value "0" sends the row through authorization and then the
                // bargain dialog; any other value, null included, goes to the gift setting.
                if (allowOutForZero == "0")
                {
                    await CheckAuthz(ModuleKeyCode.BargainForService, PermissionUtils.GetModulePermission(ModuleKeyCode.BargainForService),
                        async (v) =>
                        {
                            //处理商品零价
                            await OpenBargainDialog(master, v, BargainSource.AddGridRow);
                            await Task.CompletedTask;
                        }
                    );
                }
                else
                {
                    //赠品处理
                    string giftForZero = BusinessDataCache.Cache.GetLineSalesSetting("gift_for_sale_zero");
                    // "0" treats the zero-price row like a normally priced one, so it may merge
                    // into an existing row.
                    if (giftForZero == "0")//0是，1否
                    {
                        await AddGridRow4RowMerge(product, master);
                    }
                    else//持续零价的时候， 将提交的商品设置为赠送
                    {
                        // The row is added first, then its whole quantity is marked as a gift and
                        // the row is updated.
                        await AddGridRow(product, master);
                        //赠送
                        master.GiftQuantity = master.Quantity;
                        master.GiftReason = "零价商品";
                        await UpdateGridRow(master, true, true);
                    }
                }
            }
            else
            {
                await AddGridRow4RowMerge(product, master);// 商品合并
            }
        }

        /// <summary>
        /// The row is added as new only when no existing row took the quantity.
        /// </summary>
        private async Task AddGridRow4RowMerge(ProductExt product, OrderItem master)
        {
            if (!await MergeSameProduct(product, master))
            {
                await AddGridRow(product, master);
            }
        }

        /// <summary>
        /// 相同商品一行体现
        /// </summary>
        /// <param name="product"></param>
        /// <param name="master"></param>
        /// <returns></returns>
        private async Task<bool> MergeSameProduct(ProductExt product, OrderItem master)
        {
            // Merging is on unless the setting is exactly "0". Weighed items always get a new row,
            // and so do items added with a quantity other than 1 (the add-product action adds only 1).
            if (BusinessDataCache.Cache.GetLineSalesSetting("auto_add_quantity_when_sale") != "0" && master.WeightFlag != 1 && master.Quantity == 1)
            {
                //订单已存在相同商品（除称重），相同行合并数量
                string specId = product.SpecId;
                // The first row with the same spec is the merge target, whatever its promotions or
                // gift state.
                OrderItem sameItem = orderObject.Items.FirstOrDefault(x => x.SpecId == specId);
                if (sameItem != null)
                {
                    // The existing row becomes the current row and the add-product action then
                    // runs against it, so no new row appears; returning true stops the caller from
                    // adding one.
                    await SetCutItem(sameItem);
                    await MenuAction(ModuleKeyCode.AddProduct, PermissionUtils.GetModulePermission(ModuleKeyCode.AddProduct));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 订单结账前检查（目前有库存销售检查）
        /// </summary>
        /// <returns></returns>
        private async Task<bool> BeforeCheckOut()
        {
            // 检查是否存在订单
            if (orderObject == null)
            {
                // Each failed check shows its own message and returns false so checkout stops at
                // the first problem.
                await AlertDialog.ShowErrorMessage("还没有点单哦...");
                return false;
            }
            //检查订单是否已结账（防止重复结账）
            if (orderObject.OrderStatus == OrderStatus.已完成 || orderObject.OrderStatus == OrderStatus.已完成)
            {
                await AlertDialog.ShowErrorMessage("订单已结账，不能再次结账哦");
                return false;
            }
            //检查订单点单列表是否有待点单品
            if (orderObject.Items == null || orderObject.Items.Count == 0)
            {
                await AlertDialog.ShowErrorMessage("请先点单");
                return false;
            }
            // The per-row stock pass runs only when the setting is on and no earlier
            // AllowSaleStock call has already set CalculateStockFlag.
            bool AddProductCheckStock = BusinessDataCache.Cache.GlobalConfigBoolValue("add_product_check_stock", false);
            if (!orderObject.CalculateStockFlag && AddProductCheckStock)
            {
                //检查是否存在有库存的商品并且超过库存销售
                foreach (var item in orderObject.Items)
                {
                    // Each sale row with StockFlag 1 checks the total of its spec, so a spec
                    // spread over several rows is checked once per row.
                    if (item.CashierAction == CashierAction.Sale
                        && item.StockFlag == 1)
                    {
                        //获取当前规格编号 数量以便查库存
                        var allowSaleStock = await AllowSaleStock(item.SpecId, item.DisplayName,
                           orderObject.Items.FindAll(x => x.SpecId == item.SpecId).Sum(y => y.Quantity));
                        if (!allowSaleStock)
                        {
                            // The first refusal ends the pass and blocks checkout.
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 判断当前商品是否能继续销售（负库存）- 挑选数量
        /// </summary>
        /// <param name="specId">规格编号</param>
        /// <param name="productName">商品名称</param>
        /// <param name="selectQuantity">挑选数量</param>
        /// <returns></returns>
        private async Task<bool> AllowSaleStock(string specId, string productName, decimal selectQuantity)
        {
            bool allowSale = true;//标记

            //------加载选项设置
            if (!BusinessDataCache.Cache.GlobalConfigBoolValue("add_product_check_stock", false))
            {
                //门店配置参数add_product_check_stock为true（默认为false）才进行检查
                return allowSale;
            }

            // Offline, an error is shown and the result is marked false.
            if (!BusinessConsts.Online)
            {
                //非在线状态
                await AlertDialog.ShowErrorMessage("网络异常，无法检测商品库存");
                allowSale = false;
            }

            //------指定的零售商品在缺货时是否提示
            string notifyFlag = BusinessDataCache.Cache.GetLineSalesSetting("notice_stock_ltOreq_zero");
            // Stock is queried only when this setting is exactly "1"; with any other value no
            // quantity comparison happens.
            if (!string.IsNullOrEmpty(notifyFlag) && notifyFlag.Equals("1"))
            {
                //查询库存
                decimal stockFromServer = await StockBusiness.Instance.GetProductStockQuantity(specId);
                // Stock exactly equal to the selected quantity passes; for example, a stock of 3
                // against a selection of 5 gives -2 and is short.
                var i = stockFromServer - selectQuantity;
                if (i < 0)
                {
                    //------判断决定是否可以销售
                    string disallowSale = BusinessDataCache.Cache.GetLineSalesSetting("disallow_sale_stock");
                    // When disallow is "1" the message is shown and the sale is refused whatever
                    // the answer; otherwise only Yes allows it.
                    if (!string.IsNullOrEmpty(disallowSale) && disallowSale.Equals("1"))
                    {
                        await AlertDialog.ShowConfirm($"商品{productName}库存剩余数量为{OrderBusiness.ToRound(stockFromServer)}，库存不足，不允许销售！");
                        allowSale = false;
                    }
                    else
                    {
                        var dialog = await AlertDialog.ShowConfirm($"请注意：商品{productName}库存剩余数量为{OrderBusiness.ToRound(stockFromServer)}，已不足销售！");
                        if (dialog == DialogResult.Yes)
                        {
                            allowSale = true; //点确定允许销售
                        }
                        else
                        {
                            allowSale = false; //点取消或关闭弹窗不允许销售
                        }
                    }
                }
            }

            //标记为库存扣减（已计算）- 下次结账不必重新计算
            if (allowSale)
            {
                // A true result marks the order's stock as checked, so BeforeCheckOut skips its
                // per-row pass.
                orderObject.CalculateStockFlag = true;
            }
            return allowSale;
        }
    }
}
