/*
 * Turns the cashier search box text into an action: parsing an electronic-scale barcode, adding a
 * matched product to the order, listing candidates, paying with a scanned code or creating a
 * product on the spot. Enter2Search reads SearchText together with the shared _scaningFlag and
 * _lastInputValue state, then loads the sale product list, optionally narrowed for the 快速盘点 menu
 * mode. Codes of 13 or 18 characters that start with the configured scale prefix are validated and
 * passed to SearchBarcodeProduct13 or SearchBarcodeProduct18. Other input is matched against
 * product fields: a single hit goes to DoProductClick, several are left in products (capped at
 * 50), and none falls back to quick pay or QuickCreateProduct. SearchBarcodeProduct18 splits an
 * 18-character code into product code, money and weight, and adds the line with a scale price
 * promotion when the derived unit price differs from the product's SpecialPrice.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System.Diagnostics;
using System.Linq.Expressions;
using Json = Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class Index : BasePage,IDisposable
    {
        /// <summary>
        /// isEnter is true for a confirmed entry (Enter or scan end) and false for live filtering
        /// while typing; several branches only act, or only clear the box, when it is true.
        /// </summary>
        private async Task Enter2Search(bool isEnter)
        {
            // Set only when the input was consumed; the finally block clears the search box only
            // in that case, so rejected input stays visible for correction.
            bool _isSuccess = false;
            try 
            {
                // Read but not used further in this method.
                var canClickWhenNoData = BusinessDataCache.Cache.GlobalConfigBoolValue("allow_touch_search_check");

                // During scanning a new code can be appended to the previous one; removing the
                // last input keeps only the new code, e.g. "690123690456" with _lastInputValue
                // "690123" becomes "690456" (Replace removes every occurrence).
                if (!string.IsNullOrEmpty(_lastInputValue) && _scaningFlag)
                {
                    SearchText = SearchText.ToDBC().Replace(_lastInputValue, string.Empty);
                    _lastInputValue = string.Empty;
                }

                var inputVal = SearchText.ToDBC().Trim();

                // Blank input does nothing and leaves the product list as it is.
                if (inputVal.Length == 0)
                {
                    return;
                }

                //先过滤掉禁用的商品
                List<ProductExt> productList = new();

                // In the 快速盘点 mode only stock-tracked products (StockFlag 1) and Composite or
                // Assembly types can be found.
                if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.快速盘点)
                {
                    productList = ProductBusiness.Instance.GetCanSaleProduct();
                    if(productList != null)
                    {
                        productList = productList.FindAll(x => x.StockFlag == 1 || x.Type == (int)ProductType.Composite || x.Type == (int)ProductType.Assembly);
                    }
                }
                else
                {
                    productList = ProductBusiness.Instance.GetCanSaleProduct();
                }

                if (productList == null)
                {
                    return;
                }


                // The stopwatch is restarted before the general filter, so the logged time covers
                // only product filtering.
                Stopwatch searchSt = new Stopwatch();
                searchSt.Start();

                var ean13PrefixStr = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_identification");//电子秤条码前缀
                // Only 13- or 18-character input that also starts with the configured scale prefix
                // is treated as a scale barcode; any other input, including a 13-digit code
                // without the prefix, falls through to the normal search.
                if (inputVal.Length == 13 || inputVal.Length == 18)
                {
                    if (!string.IsNullOrEmpty(ean13PrefixStr) && inputVal.StartsWith(ean13PrefixStr))
                    {
                        // Scale barcodes are never parsed during live typing, only on a confirmed
                        // entry.
                        if (!isEnter)
                        {
                            return;
                        }
                        //电子秤条码校验 默认12开头的金额码，后续如果有区分重量码和金额码的话 重量码需要用07开头
                        //1-3位：12（定值）和07（定值，表示重量码）分别是金额码和重量码，SC-Scan Code。
                        var steelyard_code_type = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_type");//重量/金额 条码类型
                        // The type decides field order in 18-character codes: "12" puts money
                        // first, "07" puts weight first.
                        if (steelyard_code_type != "12" && steelyard_code_type != "07")
                        {
                            await AlertDialog.ShowErrorMessage("无法识别金额码12、重量码07，当前设置为：" + steelyard_code_type);
                            return;
                        }

                        var barcodeMoneyDegree_temp = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_amount");//金额精确度
                        var barcodeWeightDegree_temp = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_weight");//重量精确度
                        var barcodeCountWeightDegree_temp = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "count_product_weight");//计数商品重量精确度

                        // Money and weight precision are required and abort with an error;
                        // count-product weight precision is optional and defaults to "0" below.
                        if (string.IsNullOrEmpty(barcodeMoneyDegree_temp))
                        {
                            await AlertDialog.ShowErrorMessage("失败！未设置条码金额精度");
                            return;
                        }
                        if (string.IsNullOrEmpty(barcodeWeightDegree_temp))
                        {
                            await AlertDialog.ShowErrorMessage("失败！未设置条码重量精度");
                            return;
                        }

                        if (string.IsNullOrEmpty(barcodeCountWeightDegree_temp))
                        {
                            barcodeCountWeightDegree_temp = "0";
                        }

                        // Precision values are only range-checked (0 to 3) later, inside the
                        // barcode handlers.
                        int barcodeMoneyDegree = TryConvertUtil.ToInt(barcodeMoneyDegree_temp);//金额精确度
                        int barcodeWeightDegree = TryConvertUtil.ToInt(barcodeWeightDegree_temp);//重量精确度
                        int barcodeCountWeightDegree = TryConvertUtil.ToInt(barcodeCountWeightDegree_temp);//计数商品重量精确度


                        if (inputVal.Length == 13)
                        {
                            // With the check enabled, the first 12 digits go to
                            // CalculateEAN13LastNum and the result must equal the 13th character;
                            // on mismatch the box is cleared here, because _isSuccess is still
                            // false.
                            if (BusinessDataCache.Cache.GlobalConfigBoolValue("EAN13_last_num_check"))
                            {
                                //EAN是否合法校验位
                                int checkNum = orderBusiness.CalculateEAN13LastNum(inputVal.Substring(0, 12));
                                if (checkNum.ToString() != inputVal.Substring(12, 1))
                                {
                                    await AlertDialog.ShowErrorMessage("商品条码校验不合法，请确认扫描的条码是否正确！");
                                    SearchText = string.Empty;
                                    return;
                                }
                            }
                            // Flagged before the await so the box is cleared even if the handler
                            // throws or shows its own error.
                            _isSuccess = true;
                            await SearchBarcodeProduct13(inputVal, productList, steelyard_code_type, barcodeMoneyDegree, barcodeWeightDegree, barcodeCountWeightDegree);
                        }
                        else if (inputVal.Length == 18)
                        {
                            var getAmountWhenSteelyard18 = BusinessDataCache.Cache.GetLineSalesSetting("get_barcode_price_when_barcode18");
                            bool isSteelyardPrice = false;
                            // Only the exact setting value "1" enables keeping the scale's own
                            // price for 18-character codes.
                            if (!string.IsNullOrEmpty(getAmountWhenSteelyard18) && getAmountWhenSteelyard18.Equals("1"))
                            {
                                isSteelyardPrice = true;
                            }
                            _isSuccess = true;
                            await SearchBarcodeProduct18(inputVal, productList, steelyard_code_type, barcodeMoneyDegree, barcodeWeightDegree, isSteelyardPrice, barcodeCountWeightDegree);
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage("称重条码非法，位数：" + inputVal.Length);
                        }
                        _isSuccess = true;
                        return;
                    }
                }

                searchSt.Restart();
                //过滤商品
                List<ProductExt> filterProduct = new List<ProductExt>();
                // A scan first tries only AllCode, the product's combined code field; the broad
                // match below runs only when this finds nothing or when the input was typed.
                if (_scaningFlag)
                {
                    filterProduct = productList.FindAll(x => x.AllCode.Contains(inputVal));
                }

                if (filterProduct.Count == 0)
                {
                    // Exact Rem matches are moved to the front of the result and taken out of
                    // productList so the broad filter cannot add them a second time.
                    var remMatchList = productList.FindAll(x => x.Rem == inputVal);
                    if (remMatchList != null && remMatchList.Any())
                    {
                        remMatchList.ForEach(x => productList.Remove(x));
                    }
                    filterProduct.AddRange(remMatchList);

                    // Broad match on SpecCode, SubNo, Name, ShortName, AllCode and Rem
                    // (case-insensitive), plus color/size SpecCode compared against lower-cased
                    // input.
                    var toFilterList = productList.FindAll(x =>
                  (string.IsNullOrEmpty(x.SpecCode) == false && x.SpecCode.Contains(inputVal))
                  || (string.IsNullOrEmpty(x.SubNo) == false && x.SubNo.Contains(inputVal))
                  || x.Name.Contains(inputVal)
                  || (string.IsNullOrEmpty(x.ShortName) == false && x.ShortName.Contains(inputVal))
                  || (string.IsNullOrEmpty(x.AllCode) == false && x.AllCode.Contains(inputVal))
                  || (string.IsNullOrEmpty(x.Rem) == false && x.Rem.ToUpper().Contains(inputVal.ToUpper())) || (x.ColorSizeFlag == 1 && string.IsNullOrWhiteSpace(x.SpecCode) == false && x.SpecCode.Contains(inputVal.ToLower())));
                    if (toFilterList != null && toFilterList.Any())
                    {
                        filterProduct.AddRange(toFilterList);
                    }
                }
                if (!_scaningFlag)
                {
                    var style = ProductBusiness.Instance.GetProductSetting();
                }

                LogUtil.Info($"搜索商品耗时:{searchSt.ElapsedMilliseconds}ms");
                searchSt.Restart();
                // Sorting by WeightFlag descending lists weighed products ahead of the others.
                if (filterProduct != null && filterProduct.Count > 0)
                {
                    filterProduct = filterProduct.OrderByDescending(x => x.WeightFlag).ToList();
                    if (filterProduct.Count > 1)
                    {
                        // On a confirmed entry with several hits, the list is narrowed stage by
                        // stage and the first stage that yields exactly one product wins; each
                        // stage filters the full filterProduct, not the previous stage's result.
                        if (isEnter)
                        {
                            List<ProductExt> result = null;
                            //寻找所有小票码一致的商品
                            result = filterProduct.FindAll(x => x.AllCode.Contains(string.Format(",{0},", inputVal)));
                            if (result.Count != 1)
                            {
                                //智能拼音编辑
                                //存在多个商品的情况下，输入完整助记符也可搜索，如：kele，输入kele搜索
                                result = filterProduct.FindAll(x => !string.IsNullOrEmpty(x.Rem) && x.Rem.ToUpper().Contains(inputVal.ToUpper()));
                            }
                            if (result.Count != 1)
                            {
                                //通过编码匹配（商品编码一致的商品，找两个直接不需要选择）
                                result = filterProduct.FindAll(x => inputVal.Equals(x.SubNo));
                            }
                            if (result.Count != 1)
                            {
                                result = filterProduct.FindAll(x => x.ColorSizeFlag == 1 && string.IsNullOrWhiteSpace(x.SpecCode) == false && x.SpecCode.Contains(string.Format(",{0},", inputVal.ToLower())));
                            }
                            // If no stage produces exactly one product, the candidates are shown
                            // for the user to choose from.
                            if (result != null && result.Count == 1)
                            {
                                if (result[0].ColorSizeFlag == 1)
                                {
                                    // The product is deep-cloned so setting SelectedSpec does not
                                    // alter the object held in the product list.
                                    ProductExt productCopy = ObjectCopyUtil.DeepCloneByEmit(result[0]);
                                    if (productCopy.SpecList.Count > 1)
                                    {
                                        // A spec is preselected only when exactly one spec code
                                        // contains the input; otherwise it is left for the later
                                        // selection step.
                                        var findResult = productCopy.SpecList.FindAll(t => string.IsNullOrWhiteSpace(t.SpecCode) == false && t.SpecCode.ToLower().Contains(inputVal.ToLower()));
                                        if (findResult.Count == 1)
                                        {
                                            productCopy.SelectedSpec = findResult[0];
                                        }
                                    }
                                    // QuickCode marks the line as added from the search box.
                                    await DoProductClick(new Tuple<ProductExt, OrderItemJoinType>(productCopy, OrderItemJoinType.QuickCode));
                                }
                                else
                                {
                                    await DoProductClick(new Tuple<ProductExt, OrderItemJoinType>(result[0], OrderItemJoinType.QuickCode));
                                }
                                _isSuccess = true;
                            }
                            else
                            {
                                // The candidates become the displayed list instead of adding
                                // anything, and _isSuccess stays false so the text remains.
                                products = filterProduct;
                            }
                        }
                        else
                        {
                            products = filterProduct;
                        }
                    }
                    else
                    {
                        if (isEnter)
                        {
                            // The category restriction applies only when both settings are on and
                            // a category selection exists; a product outside the selected
                            // categories is refused with a message.
                            var db = BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySettingEnable");
                            var dd = BusinessDataCache.Cache.GlobalConfigBoolValue("CategorySalesEnable");
                            if (!IEnumerableExtend.IsNullOrEmpty(selectedCategoryIds) && db && dd && !selectedCategoryIds.Contains(filterProduct[0].CategoryId))
                            {
                                await AlertDialog.ShowInfoMessage($"当前搜索商品[{filterProduct[0].Name}]所属分类[{filterProduct[0].CategoryId}]设置为不显示并且不允许销售！");
                                return;
                            }

                            // Same spec preselection as in the multi-match branch, on a clone of
                            // the single hit.
                            if (filterProduct[0].ColorSizeFlag == 1)
                            {
                                ProductExt productCopy = ObjectCopyUtil.DeepCloneByEmit(filterProduct[0]);
                                if (productCopy.SpecList.Count > 1)
                                {
                                    var findResult = productCopy.SpecList.FindAll(t => string.IsNullOrWhiteSpace(t.SpecCode) == false && t.SpecCode.ToLower().Contains(inputVal.ToLower()));
                                    if (findResult.Count == 1)
                                    {
                                        productCopy.SelectedSpec = findResult[0];
                                    }
                                }
                                await DoProductClick(new Tuple<ProductExt, OrderItemJoinType>(productCopy, OrderItemJoinType.QuickCode));
                            }
                            else
                            {
                                await DoProductClick(new Tuple<ProductExt, OrderItemJoinType>(filterProduct[0], OrderItemJoinType.QuickCode));
                            }
                            _isSuccess = true;
                        }
                        else
                        {
                            products = filterProduct;
                        }
                    }

                }
                else
                {
                    // With no product match, input of at least 16 characters on a confirmed entry
                    // may be a payment code when quick scan pay is enabled.
                    if (inputVal.Length >= 16 && isEnter)
                    {
                        bool isQuickPay = BusinessDataCache.Cache.GlobalConfigBoolValue("quick_scan_pay");
                        if (isQuickPay)
                        {
                            // A found pay mode checks out the order with that mode's No and the
                            // scanned value, and the box is cleared directly here because
                            // _isSuccess is false on this path.
                            PayMode payMode = orderBusiness.GetSearchValuePayMode(inputVal);
                            if (payMode != null)
                            {
                                await CheckOut4Table(payMode.No, inputVal);
                                SearchText = string.Empty;
                                return;
                            }
                        }
                    }

                    // An unknown scanned code opens quick product creation and counts as handled;
                    // typed input confirmed with Enter does the same with false but keeps the
                    // text; live typing just empties the list.
                    if (_scaningFlag)
                    {
                        await QuickCreateProduct(inputVal, true);
                        _isSuccess = true;
                    }
                    else if (isEnter)
                    {
                        await QuickCreateProduct(inputVal, false);
                    }
                    else
                    {
                        products.Clear();
                    }
                }

                // At most 50 products are kept for display, whichever branch filled the list.
                products = products.Take(50).ToList();


                searchSt.Stop();
                searchSt = null;
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; the finally block still clears the box if
                // the input was already consumed.
                LogUtil.Error(ex, "商品搜索异常");
            }
            finally
            {
                if (_isSuccess)
                {
                    SearchText = string.Empty;
                    // 重绘后输入组件（KeyInputComp）的值随之清空，下一次扫码不会接在这次的条码后面
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// Layout of an 18-character code: characters 2 to 6 hold the product BarCode, 7 to 11 and
        /// 12 to 16 hold money and weight in the order set by barcodeType; the last character is
        /// not read.
        /// </summary>
        private async Task SearchBarcodeProduct18(string inputVal, List<ProductExt> productList, string barcodeType, int barcodeMoneyDegree, int barcodeWeightDegree,bool isSteelyardPrice, int barcodeCountWeightDegree)
        {
            var barcode = inputVal.Substring(2, 5);
            var p = productList.FirstOrDefault(x => barcode.Equals(x.BarCode));
            // A code that matches no product, or matches one that is not weighed (WeightFlag not
            // 1), goes to quick product creation with the 5-character product code.
            if (p != null && p.WeightFlag == 1)
            {
                #region 金额、重量、金额/重量=单价
                var money = string.Empty;
                var weight = string.Empty;
                // Any type other than "12" is read as weight-first; Enter2Search only lets "12"
                // and "07" through.
                if (barcodeType == "12")
                {
                    money = inputVal.Substring(7, 5);
                    weight = inputVal.Substring(12, 5);
                }
                else
                { 
                    weight = inputVal.Substring(7, 5);
                    money = inputVal.Substring(12, 5);
                }
                decimal realMoney;//金额是一样的
                // Precision outside 0 to 3 aborts before anything is added to the order.
                if (barcodeMoneyDegree >= 0 && barcodeMoneyDegree <= 3)
                {
                    realMoney = money.FormatDegree(barcodeMoneyDegree);
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("条码金额精度设置错误：" + barcodeMoneyDegree);
                    return;
                }
                decimal realWeight = 0;
                // WeightWay 1 reads the field with the weight precision, WeightWay 2 with the
                // count-product precision.
                switch (p.WeightWay)
                {
                    case 1:
                        //重量码 重量单位
                        if (barcodeWeightDegree >= 0 && barcodeWeightDegree <= 3)
                        {
                            realWeight = weight.FormatDegree(barcodeWeightDegree);
                            //解析数值设置0.01需要*2 变成两位浮点数 转化为斤 防止被四舍五入
                            if (_weightResult2UnitJin)
                            {
                                // Doubling converts the parsed weight to jin, e.g. 0.750 becomes
                                // 1.500, rounded to 3 decimals.
                                realWeight = (realWeight * 2).ToRound(3);
                            }
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage("条码重量精度设置错误：" + barcodeWeightDegree);
                            return;
                        }
                        break;
                    case 2:
                        if (barcodeCountWeightDegree >= 0 && barcodeCountWeightDegree <= 3)
                        {
                            realWeight = weight.FormatDegree(barcodeCountWeightDegree);
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage("计数商品重量精确度设置错误：" + barcodeCountWeightDegree);
                            return;
                        }
                        break;
                }
                // Unit price is money divided by weight, rounded to 2 decimals; e.g. 10.50 over
                // 0.5 gives 21.00.
                var price = (realMoney / realWeight).ToRound(2);
                //标记当前价格
                weightRoundPrice = 0;
                //计算单价和秤里的单价不同 就修改 否则就不改
                if (price != p.SpecialPrice)
                {
                    // weightRoundPrice is reset on every scan and holds the derived price only
                    // when it differs from SpecialPrice.
                    weightRoundPrice = price;
                    // An order in Cashiering or 已支付 state is passed to DestoryOrderObject before
                    // the new line is created from orderObject.
                    if (orderObject.OrderStatus == OrderStatus.Cashiering || orderObject.OrderStatus == OrderStatus.已支付)
                    {
                        await DestoryOrderObject(true, true);
                    }
                    //使用的深表copy
                    ProductExt p1 = ObjectCopyUtil.DeepCloneByEmit(p);

                    // The line's quantity is the parsed weight and its LabelAmount the money
                    // printed on the label.
                    OrderItem orderItem = orderBusiness.NewOrderItem(orderObject, p1, barcodeType == "12" ? OrderItemJoinType.扫描金额码 : OrderItemJoinType.扫描数量码);
                    orderItem.Quantity = realWeight;
                    orderItem.LabelAmount = realMoney;
                    // The line is added first; its Price is then compared with the scale price,
                    // since the added line's price may differ from the derived one.
                    await AddGridRow(p, orderItem);
                    //无促销 电子秤单价
                    if ((orderItem.Price != price && (!OrderUtils.SkipWeigthPrice(orderItem))| isSteelyardPrice))
                    {
                        // When the price differs and either the line is not excluded by
                        // SkipWeigthPrice or the scale-price setting is on, a Steelyard promotion
                        // carrying the scale price is attached.
                        PromotionItem item = null;
                        // An existing Steelyard promotion is reused with updated creator and time,
                        // so a line never holds two of them.
                        if (orderItem.Promotions != null && orderItem.Promotions.Exists(x => x.PromotionType == PromotionType.Steelyard))
                        {
                            item = orderItem.Promotions.Find(x => x.PromotionType == PromotionType.Steelyard);
                            item.CreateUser = BusinessConsts.Worker.No;
                            item.CreateDate = DateTimeUtil.GetNowFormat();
                        }
                        else
                        {
                            item = PromotionBusiness.NewPromotion(orderItem, PromotionType.Steelyard);
                            orderItem.Promotions.Add(item);
                        }
                        item.OnlineFlag = 0;
                        item.BargainPrice = price;
                        item.Reason = "以秤内价格为准";
                        item.Enabled = false;
                        // All other promotions are removed and AttendPromotions is cleared so only
                        // the scale price applies to this line.
                        orderItem.Promotions.RemoveAll(x => x.PromotionType != PromotionType.Steelyard);
                        orderItem.AttendPromotions = null;

                        orderItem.Product18IsSteelyardPrice = isSteelyardPrice;
                        // The row is refreshed after the promotion change so the grid shows the
                        // scale price.
                        await UpdateGridRow(orderItem, true, true);
                    }
                }
                else//单价不变 直接加商品
                {
                    // When the derived price equals SpecialPrice the line is added directly with
                    // weight, join type and label amount, with no scale promotion.
                    await AddGridRow(p, realWeight, barcodeType == "12" ? OrderItemJoinType.扫描金额码 : OrderItemJoinType.扫描数量码, realMoney);
                }
                #endregion
            }
            else
            {
                // Only the 5-character product code is passed on, not the full scanned value.
                await QuickCreateProduct(barcode, true);
            }
        }
    }
}
