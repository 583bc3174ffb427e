/*
 * Handles cashier-screen actions for the page: it reads scale barcodes into weighed order lines,
 * offers to create a product for an unknown code, and opens the dialogs for remarks, returns,
 * shift handover, spec choice, item discount, weight rounding and salesperson choice. Most dialog
 * methods pass an OnAcceptClick callback to AlertDialog.ShowDialog, and the dialog calls it with a
 * TransparentEventArgs whose Action and Data decide how the order line changes. Changes reach the
 * grid through AddGridRow or UpdateGridRow. The methods share orderObject, selectedOrderItem and
 * salesTemp with the rest of the page. Line-sales settings from BusinessDataCache switch several
 * branches.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Dialogs;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Reports;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 收银界面
    /// </summary>
    public partial class Index : BasePage
    {
        /// <summary>
        /// Splits a scale barcode into fixed fields: five characters from index 2 select the
        /// product, and five from index 7 carry an amount or a weight. The product is handled here
        /// only when its WeightFlag is 1. barcodeType "12" treats the second field as money; any
        /// other type treats it as weight or count. The three degree arguments must be 0 to 3.
        /// </summary>
        private async Task SearchBarcodeProduct13(string inputVal, List<ProductExt> productList, string barcodeType, int barcodeMoneyDegree, int barcodeWeightDegree, int barcodeCountWeightDegree)
        {
            // Compared with BarCode by exact string match. Input shorter than 12 characters makes
            // Substring throw before any lookup.
            string barcode = inputVal.Substring(2, 5);

            var p = productList.FirstOrDefault(x => barcode.Equals(x.BarCode));

            // A missing product or one with another WeightFlag falls through to the quick-create
            // path with the five-character code.
            if (p != null && p.WeightFlag == 1)
            {
                if (barcodeType == "12")
                {
                    string money = inputVal.Substring(7, 5);

                    decimal realMoney = 0;

                    // The precision is checked before StringUtils.FormatDegree applies it. A bad
                    // setting stops the scan with an error and adds no line.
                    if (barcodeMoneyDegree >= 0 && barcodeMoneyDegree <= 3)
                    {
                        realMoney = StringUtils.FormatDegree(money, barcodeMoneyDegree);
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage("条码金额精度设置错误：" + barcodeMoneyDegree.ToString());
                        return;
                    }

                    // A product with a special price derives its weight from the amount. A product
                    // without one goes to the bargain dialog below.
                    if (p.SpecialPrice > 0)
                    {                        
                        // With this setting at "1" the unit price is SalePrice. Otherwise it is
                        // SpecialPrice. A zero SalePrice falls back to SpecialPrice on the next
                        // line.
                        bool confPullPrice = BusinessDataCache.Cache.GetLineSalesSetting("get_special_price_when_barcode13") == "1";

                        decimal unitSpecialPrice = confPullPrice ? p.SalePrice : p.SpecialPrice;

                        if (unitSpecialPrice == 0) unitSpecialPrice = p.SpecialPrice;

                        int degree = 3;

                        decimal weight;

                        // Tries 3, 4, then 5 decimals and keeps the first weight that multiplies
                        // back to the amount at 2 decimals. Example: 15.00 / 9.98 at 3 decimals is
                        // 1.503, and 1.503 × 9.98 = 14.99994, which rounds to 15.00, so the loop
                        // stops. If no precision matches, the 5-decimal weight is kept.
                        do
                        {
                            weight = OrderUtils.ToRound(realMoney / unitSpecialPrice, degree);
                            ++degree;
                        } while (degree <= 5 && DecimalUtils.ToRound(weight * unitSpecialPrice, 2) != realMoney);

                        // This path covers the setting being off, or being on with equal prices. A
                        // setting that is on with different prices takes the else branch, which
                        // adds the weight as a WeightUpdate line with no label amount.
                        if (!confPullPrice || (confPullPrice && p.SalePrice == p.SpecialPrice))
                        {
                            // No precision reproduced the label amount, so the line is built by
                            // hand. The amount printed on the label is then pinned as the line's
                            // price.
                            if (DecimalUtils.ToRound(weight * unitSpecialPrice, 2) != realMoney)
                            {
                                // A line needs an open order. With no order, or a paid one, a new
                                // order is created first.
                                if (this.orderObject == null || this.orderObject.OrderStatus == OrderStatus.已支付 || this.orderObject.OrderStatus == OrderStatus.已支付)
                                {
                                    await DestoryOrderObject(forced: true, newOrder: true);
                                }

                                // The line works on a deep copy, so the promotion edits below do
                                // not touch the cached product in productList.
                                ProductExt tempProduct = ObjectCopyUtil.DeepCloneByEmit<ProductExt>(p);

                                var unitOrderItem = this.orderBusiness.NewOrderItem(this.orderObject, tempProduct, OrderItemJoinType.Inquire);

                                unitOrderItem.Quantity = weight;
                                unitOrderItem.LabelAmount = realMoney;

                                // The row is added first. The promotion changes below are then
                                // pushed with UpdateGridRow.
                                await AddGridRow(p, unitOrderItem);

                                // 针对条码中带有价格的商品设置改价为秤内价 
                                PromotionItem modifyPriceItem = null;
                                // An existing WeightProductSpecialPrice promotion is reused and
                                // restamped with the current worker and time. Otherwise a new one
                                // is created, and so is the list when it is null.
                                if (unitOrderItem.Promotions != null)
                                {
                                    if (unitOrderItem.Promotions.Exists(x => x.PromotionType == PromotionType.WeightProductSpecialPrice))
                                    {
                                        modifyPriceItem = unitOrderItem.Promotions.Find(x => x.PromotionType == PromotionType.WeightProductSpecialPrice);
                                        modifyPriceItem.CreateUser = BusinessConsts.Worker.No;
                                        modifyPriceItem.CreateDate = DateTimeUtil.GetNowFormat();
                                    }
                                    else
                                    {
                                        modifyPriceItem = PromotionBusiness.NewPromotion(unitOrderItem, PromotionType.WeightProductSpecialPrice);
                                        unitOrderItem.Promotions.Add(modifyPriceItem);
                                    }
                                }
                                else
                                {
                                    modifyPriceItem = PromotionBusiness.NewPromotion(unitOrderItem, PromotionType.WeightProductSpecialPrice);
                                    unitOrderItem.Promotions = new List<PromotionItem>();
                                    unitOrderItem.Promotions.Add(modifyPriceItem);
                                }

                                // 设置详细信息
                                modifyPriceItem.OnlineFlag = 0;
                                modifyPriceItem.BargainPrice = p.SpecialPrice;
                                modifyPriceItem.Reason = "以秤内价格为准";
                                modifyPriceItem.Enabled = false;

                                // Drops every other promotion type and clears AttendPromotions.
                                // Only the scale price then applies to this line.
                                unitOrderItem.Promotions.RemoveAll(x => x.PromotionType != PromotionType.WeightProductSpecialPrice);

                                unitOrderItem.AttendPromotions = null;

                                await UpdateGridRow(unitOrderItem, true, true);
                            }
                            else
                            {
                                // The computed weight reproduces the amount exactly, so an
                                // ordinary line with the label amount is enough.
                                await AddGridRow(p, weight, OrderItemJoinType.Inquire, realMoney);
                            }
                        }
                        else
                        {
                            await AddGridRow(p, weight, OrderItemJoinType.WeightUpdate, 0);
                        }
                    }
                    else
                    {
                        if (this.orderObject == null || this.orderObject.OrderStatus == OrderStatus.已支付 || this.orderObject.OrderStatus == OrderStatus.已支付)
                        {
                            await DestoryOrderObject(forced: true, newOrder: true);
                        }

                        // No special price is set, so the amount is kept as LabelAmount. The price
                        // is then settled in the weight bargain dialog after the P013 permission
                        // check.
                        var newOrderItem = orderBusiness.NewOrderItem(this.orderObject, p, OrderItemJoinType.Inquire);

                        if (newOrderItem != null)
                        {
                            newOrderItem.LabelAmount = realMoney;

                            await CheckAuthz(ModuleKeyCode.P013, PermissionUtils.GetModulePermission(ModuleKeyCode.P013), async (a) =>
                            {
                                await OpenWeightBargainDialog(newOrderItem, a, realMoney);
                            });
                        }
                    }

                    // 还原之前选中订单行的计价方式
                    if (p.SpecialPrice != p.SalePrice)
                    {
                        if (this.selectedOrderItem != null && this.selectedOrderItem.AttendPromotions != null && !this.selectedOrderItem.AttendPromotions.Any())
                        {
                            this.selectedOrderItem.Quantity = realMoney / p.SalePrice;

                            await UpdateGridRow(this.selectedOrderItem, true, true);
                        }
                    }
                }
                else
                {
                    // Not a money barcode: the same field is read as a quantity, scaled by the
                    // precision that matches the product's WeightWay.
                    string money = inputVal.Substring(7, 5);

                    decimal realMoney = 0;

                    switch (p.WeightWay)
                    {
                        case 1:

                            if (barcodeWeightDegree >= 0 && barcodeWeightDegree <= 3)
                            {
                                realMoney = StringUtils.FormatDegree(money, barcodeWeightDegree);

                                // With this flag set, the scaled value is doubled and rounded to 3
                                // decimals. Example: 0.750 becomes 1.500.
                                if (this._weightResult2UnitJin)
                                {
                                    realMoney = OrderUtils.ToRound(realMoney * 2, 3);
                                }
                            }
                            else
                            {
                                await AlertDialog.ShowErrorMessage("条码重量精度设置错误：" + barcodeWeightDegree.ToString());
                                return;
                            }
                            break;

                        // WeightWay 2 uses the count precision. Any other WeightWay matches no
                        // case and leaves the quantity at 0.
                        case 2:
                            if (barcodeCountWeightDegree >= 0 && barcodeCountWeightDegree <= 3)
                            {
                                realMoney = StringUtils.FormatDegree(money, barcodeCountWeightDegree);
                            }
                            else
                            {
                                await AlertDialog.ShowErrorMessage("计数商品重量精确度设置错误：" + barcodeCountWeightDegree.ToString());
                                return;
                            }
                            break;
                    }

                    // The quantity is added as a WeightUpdate line with no label amount.
                    await AddGridRow(p, realMoney, OrderItemJoinType.WeightUpdate, 0);


                }

                // 还原之前选中订单行的计价方式
                if (p.SpecialPrice == p.SalePrice)
                {
                    if (this.selectedOrderItem.AttendPromotions.Any())
                    {
                        this.selectedOrderItem.AttendPromotions = null;

                        this.selectedOrderItem.Promotions.RemoveAll(x => x.PromotionType == PromotionType.单品议价);

                        await UpdateGridRow(this.selectedOrderItem, true, true);
                    }
                }
            }
            else
            {
                await QuickCreateProduct(barcode);               
            }
        }

        /// <summary>
        /// Only numeric input is handled; anything else returns silently. The
        /// pos_product_quick_create setting decides between the create prompt and a plain not-found
        /// notice.
        /// </summary>
        private async Task QuickCreateProduct(string inputVal, bool scanFlag = true)
        {
            if (!inputVal.IsNumber())
                return;

            bool opFlag = false;// 是否直接打开新增画面
            var scanNotFound = BusinessDataCache.Cache.GetLineSalesSetting("pos_product_quick_create");
            if (!string.IsNullOrEmpty(scanNotFound) && scanNotFound.Equals("1"))
            {
                // Declining clears SearchText and ends here, so neither the create dialog nor the
                // not-found notice is shown.
                var dlgRet = await AlertDialog.ShowConfirm($"条码为[{inputVal}]的商品不存在\r\n是否新增商品？", "操作提醒", true, true, Size.Small, "确认", "取消");

                if (dlgRet == DialogResult.Yes)
                {
                    opFlag = true;
                }
                else
                {
                    SearchText = string.Empty;
                    return;
                }
            }

            if (opFlag)
            {
                // The code is passed into the create dialog as inputVal. A non-null product it
                // returns is added to the order as a touch click.
                var model = await AlertDialog.ShowDialog<ProductCreateNewDialog, ProductExt>(new DialogCompOption()
                {
                    Title = "新建商品档案",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        { "inputVal" , inputVal }
                    }
                });

                if (model != null)
                {
                    await DoProductClick(new Tuple<ProductExt, OrderItemJoinType>(model, OrderItemJoinType.触摸点击));
                }
            }
            else
            {
                await AlertDialog.ShowConfirm($"商品[{inputVal}]不存在，请确认输入的编号是否正确！", "提示", true, false, Size.Small, "确认", "关闭");
            }
        }

        /// <summary>
        /// Opens the input dialog prefilled with the current order remark. It reads
        /// orderObject.Remark, so an order must exist when this is called.
        /// </summary>
        private async Task OpenDescription()
        {
            var remark = await AlertDialog.ShowDialog<InputDialog, string>(new DialogCompOption()
            {
                Title = "备注",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>()
                {
                    { "Input" , this.orderObject.Remark }
                }
            });

            // A null result leaves the remark unchanged. Text longer than 128 characters is cut to
            // its first 128.
            if (remark != null)
            {
                if (remark.Length > 128)
                {
                    remark = remark.Substring(0, 128);
                }

                this.orderObject.Remark = remark;
            }
        }

        /**************************退货开始*********************/

        public async Task Refund()
        {
            // An order is created first, because the switch below reads CashierAction from it.
            if (this.orderObject == null)
            {
                await DestoryOrderObject(forced: true, newOrder: true);
            }

            switch (this.orderObject.CashierAction)
            {
                case CashierAction.Sale:

                    var confRefundOrder = BusinessDataCache.Cache.GetLineSalesSetting("order_return_refOrder");

                    // A sale already in progress can be turned into a return without a receipt,
                    // unless order_return_refOrder is "1", which blocks this. An empty or
                    // non-pending order opens the return dialog instead.
                    if (this.orderObject.OrderStatus == OrderStatus.等待付款 && this.orderObject.ItemCount >0)
                    {
                        if (!string.IsNullOrEmpty(confRefundOrder) && confRefundOrder.Equals("1")) 
                        {
                            await AlertDialog.ShowErrorMessage($"当前不能进行无单退货");
                            return;
                        }

                        await SelectRefundReason(orderObject);
                    }
                    else
                    {
                        await OpenRefund();
                    }
                    break;
                case CashierAction.退货:
                    // While a return with items is in progress, only an info message is shown and
                    // no dialog opens.
                    if (this.orderObject.OrderStatus == OrderStatus.等待付款 && this.orderObject.ItemCount > 0)
                    {
                        await AlertDialog.ShowInfoMessage("您正在进行退货操作...");
                    }
                    else
                    {
                        await OpenRefund();
                    }

                    break;
            }
        }

        /// <summary>
        /// 退货 (the dialog's accept) turns the current order into a no-receipt return with the
        /// chosen reason, after a P011 permission check. No falls back to the plain refund dialog.
        /// </summary>
        private async Task<bool> SelectRefundReason(OrderObject orderObject)
        {
            // Exceptions from the dialog are caught here and logged, and the value in isException
            // is returned.
            bool isException = false;

            try
            {
                await AlertDialog.ShowDialog<SelectRefundDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "选择退款原因",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object>
                        {
                            { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) => {
                                // SelectRefundDialog hands over the chosen reason's name and the 退货 action.
                                var reason = args.KeyCode;
                                switch(args.Action)
                                {
                                    case TransparentAction.退货:

                                        if (orderObject == null)
                                        {
                                            await AlertDialog.ShowInfoMessage("请选择一张售出的订单...");
                                            return;
                                        }
                                        else
                                        {
                                            // A cancelled order with a negative receivable amount
                                            // is a return that has not finished. It blocks
                                            // starting another one.
                                            if (orderObject.OrderStatus == OrderStatus.已取消 && orderObject.ReceivableAmount < 0)
                                            {
                                                await AlertDialog.ShowInfoMessage("当前存在未完成的退货【" + orderObject.TradeNo + "】");
                                                return;
                                            }
                                        }

                                        // OpenRefund(reason, orderObject) runs only once the P011
                                        // check passes its callback.
                                        await CheckAuthz(ModuleKeyCode.P011, PermissionUtils.GetModulePermission(ModuleKeyCode.P011), async (a) =>
                                        {
                                            await OpenRefund(reason, orderObject);
                                        });
                                        break;

                                    case TransparentAction.No:
                                        await OpenRefund();
                                        break;
                                }

                            })
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                isException = false;

                LogUtil.Error(ex, "选无单退货理由发生异常");
            }

            return isException;
        }

        /// <summary>
        /// 打开退货弹出框
        /// </summary>
        /// <returns></returns>
        private async Task<bool> OpenRefund()
        {
            // Returns true only when RefundOrderDialog closes with Yes. Other results give false,
            // and exceptions are logged.
            DialogResult? dr = DialogResult.No;

            bool isException = false;

            try
            {
                // Order is null and FromPage is 2. The dialog is expected to look up the original
                // order itself.
                dr = await AlertDialog.ShowDialog<RefundOrderDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "退货",
                    Size = Size.ExtraLarge,
                    ComponentParamters = new Dictionary<string, object>
                        {
                            { "Order", null },
                            { "FromPage", 2 }
                           , { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) =>
                               {
                                   if (args.Action == TransparentAction.Yes)
                                   {
                                       var refundTradeNo = args.Data as string;
                                   }
                                   // 无单退货 turns the current (empty) order into a no-order return
                                   // with the chosen reason, as SelectRefundReason does.
                                   else if (args.Action == TransparentAction.RefundNotOrder)
                                   {
                                       await CheckAuthz(ModuleKeyCode.P011, PermissionUtils.GetModulePermission(ModuleKeyCode.P011), async (a) =>
                                       {
                                           await OpenRefund(args.KeyCode, orderObject);
                                       });
                                   }

                               })
                             }
                        }
                });

                if (dr != DialogResult.Yes)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                isException = false;

                LogUtil.Error(ex, "加载退货界面发生异常");
            }

            return isException;
        }

        #region 交班

        /// <summary>
        /// 打开交班弹出框
        /// </summary>
        /// <returns></returns>
        private async Task<bool> OpenShiftOver()
        {
            // Returns true only when showing ShiftOverDialog throws; the exception is logged. The
            // dialog's own result is not examined.
            bool isException = false;

            try
            {
                await AlertDialog.ShowDialog<ShiftOverDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "交班",
                    Size = Size.Large
                });
            }
            catch (Exception e)
            {
                isException = true;
                LogUtil.Error(e, "交班异常");
            }

            return isException;
        }

        /// <summary>
        /// 打开选规格的弹出框逻辑
        /// </summary>
        /// <param name="master"></param>
        /// <returns></returns>
        private async Task<bool> SelectSpecForm(OrderItem master, ProductExt productExt, bool isModify)
        {
            bool isException = false;

            try
            {
                var product = productExt;

                var dr = await AlertDialog.ShowDialog<SelectSpecDialog, DialogResult>(new DialogCompOption()
                {
                    Title = $"选择规格：{product.Name}",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object>
                        {
                            { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) => {
                                // Data is expected to be the chosen ProductSpec. AcceptSelectSpec
                                // receives it with the dialog's action, which decides add versus
                                // update.
                                var newItem = args.Data as ProductSpec;
                                await AcceptSelectSpec(master, newItem, product, args.Action);
                            })
                            }
                            ,{ "ProductExt", master.ProductExt } 
                            ,{ "IsModify" , TryConvertUtil.ToBool(isModify) }
                            ,{ "SpecId" , master.SpecId }
                            ,{ "PriceType" , PriceTypeEnum.Ordinary }
                         }
                });

            }
            catch (Exception ex)
            {
                isException = false;

                LogUtil.Error(ex, "选规格发生异常");
            }

            return isException;
        }

        /// <summary>
        /// 确认选中规格
        /// </summary>
        /// <param name="master"></param>
        /// <param name="newItem"></param>
        /// <param name="product"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public async Task AcceptSelectSpec(OrderItem master, ProductSpec newItem, ProductExt product, TransparentAction action)
        {
            master.ProductExt.SalePrice = newItem.SalePrice;
            master.ProductExt.PurPrice = newItem.PurPrice;
            master.ProductExt.MinPrice = newItem.MinPrice;
            master.ProductExt.VipPrice = newItem.VipPrice;
            master.ProductExt.VipPrice2 = newItem.VipPrice2;
            master.ProductExt.VipPrice3 = newItem.VipPrice3;
            master.ProductExt.VipPrice4 = newItem.VipPrice4;
            master.ProductExt.VipPrice5 = newItem.VipPrice5;
            master.ProductExt.BatchPrice = newItem.BatchPrice;
            master.ProductExt.OtherPrice = newItem.OtherPrice;
            master.ProductExt.PlusFlag = newItem.PlusFlag;
            master.ProductExt.PlusPrice = newItem.PlusPrice;
            master.ProductExt.ValidStartDate = newItem.ValidStartDate;
            master.ProductExt.ValidendDate = newItem.ValidendDate;
            master.ProductExt.PostPrice = newItem.PostPrice;
            master.ProductExt.SpecId = newItem.Id;
            master.ProductExt.PurchaseSpec = newItem.PurchaseSpec;
            master.ProductExt.SpecName = newItem.Specification;


            master.Price = newItem.SalePrice;
            master.SalePrice = newItem.SalePrice;
            master.DiscountPrice = newItem.SalePrice;
            master.VipPrice = newItem.VipPrice;
            master.VipPrice2 = newItem.VipPrice2;
            master.VipPrice3 = newItem.VipPrice3;
            master.VipPrice4 = newItem.VipPrice4;
            master.VipPrice5 = newItem.VipPrice5;
            master.OtherPrice = newItem.OtherPrice;
            master.PlusFlag = newItem.PlusFlag;
            master.PurPrice = newItem.PurPrice;
            master.MinPrice = newItem.MinPrice;
            master.BatchPrice = newItem.BatchPrice;
            master.PostPrice = newItem.PostPrice;
            master.PlusPrice = newItem.PlusPrice;
            master.ValidStartDate = newItem.ValidStartDate;
            master.ValidendDate = newItem.ValidendDate;
            master.SpecId = newItem.Id;
            master.PurchaseSpec = newItem.PurchaseSpec;
            master.SpecName = newItem.Specification;
            master.Promotions = new List<PromotionItem>();

            switch (action)
            {
                case TransparentAction.AddProduct:
                case TransparentAction.Add:
                case TransparentAction.ADD_PRODUCTSPEC:
                    // The add actions go through AddGridRow4ZeroPrice with the product and the
                    // prepared line. The modify actions only refresh the existing row.
                    await AddGridRow4ZeroPrice(product, master);
                    break;
                case TransparentAction.Modify:
                case TransparentAction.MODIFY_PRODUCTSPEC:
                    await UpdateGridRow(master, true, true);
                    break;
            }
        }

        #endregion

        #region 单品折扣

        /// <summary>
        /// 打开折扣
        /// </summary>
        /// <returns></returns>
        private async Task<bool> OpenDiscountDialog(OrderItem orderItem, AuthVModel authc)
        {
            bool isException = false;

            try
            {
                await AlertDialog.ShowDialog<DiscountDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "折扣",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object>
                        {
                            { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) => {
                                switch (args.Action)
                                {
                                    case TransparentAction.Accept:
                                        // 前台商品折扣，按商品的售价折扣
                                        var data = args.Data as Tuple<decimal, string>;
                                        // The dialog returns a percentage, turned into a 2-decimal
                                        // rate. Example: 85 gives 0.85, and a Price of 20.00 gives
                                        // a discount price of 17.00.
                                        var discountRate = (data.Item1 / 100).ToRound(2);
                                        var reason = data.Item2;

                                        var selectDiscountPromotion = orderItem.Promotions.Find(x => x.PromotionType == PromotionType.单品折扣);

                                        var discountPrice = (orderItem.Price * discountRate).ToRound(2);
                                        var isDiscountPrice = BusinessDataCache.Cache.GetLineSalesSetting("allow_manual_discount_for_product");
                                        // With allow_manual_discount_for_product at "1", an
                                        // earlier 单品折扣 is removed first. The rate is then applied
                                        // to SalePrice instead of the current Price.
                                        if  (orderItem.Promotions != null && isDiscountPrice == "1")
                                        {
                                            orderItem.Promotions.Remove(selectDiscountPromotion);
                                            discountPrice = (orderItem.SalePrice * discountRate).ToRound(2); // 非手动选中折扣时，按明细的销售价折扣
                                        }
                                        
                                        // A discount that would not lower the current Price is
                                        // refused and the line is kept. Example: Price 10.00 with
                                        // rate 0.95 of SalePrice 12.00 gives 11.40, so it is
                                        // refused.
                                        if (orderItem.Price <= discountPrice)
                                        {
                                            await AlertDialog.ShowInfoMessage($"折扣价格<{discountPrice}>比当前价格高，维持当前优惠");
                                            return;
                                        }

                                        // A fresh 单品折扣 promotion is added after the
                                        // checks. When the setting is off, an earlier one is not
                                        // removed first.
                                        selectDiscountPromotion = PromotionBusiness.NewPromotion(orderItem, PromotionType.单品折扣);

                                        // The new promotion is added before its fields are set. It
                                        // holds the rate and the rounded price, and is marked
                                        // offline and disabled like the other manual prices here.
                                        orderItem.Promotions.Add(selectDiscountPromotion);                                       
                                        selectDiscountPromotion.OnlineFlag = 0;
                                        selectDiscountPromotion.Reason = reason;
                                        selectDiscountPromotion.DiscountRate = discountRate;
                                        selectDiscountPromotion.BargainPrice = discountPrice;
                                        selectDiscountPromotion.Enabled = false;

                                        await UpdateGridRow(orderItem, true, true);

                                        // 增加单品操作记录
                                        var log = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[单品折扣]操作,折扣商品为[{orderItem.ProductName}],折扣原因为[{reason}],折扣为[{data.Item1}],折扣后单价为[{discountPrice}]";
                                        // Logged under P008 with the line's trade number, amount,
                                        // barcode and spec for audit.
                                        this.WriteBizLog(LogAction.New, ModuleKeyCode.P008, log, "", orderItem.TradeNo, orderItem.ReceivableAmount, orderItem.BarCode, orderItem.SpecId, orderItem.ProductName, orderItem.SpecName);

                                        // AmountDisplayType 1 shows the line's DiscountPrice as a
                                        // message on the customer display. Any other value shows
                                        // the order's receivable amount.
                                        if (GuestShowUtils.Instance.AmountDisplayType == 1)
                                        {
                                            await GuestShowUtils.Instance.DisplayData(CustomerDisplayType.Msg,orderItem.DiscountPrice.ToString());
                                        }
                                        else
                                        {
                                            await GuestShowUtils.Instance.DisplayData(CustomerDisplayType.Amount, orderObject.ReceivableAmount.ToString());
                                        }
                                        break;

                                    case TransparentAction.Cancel:
                                        // Cancel removes every 单品折扣 on the line and refreshes it,
                                        // even when none was present.
                                        if (orderItem.Promotions != null)
                                        {
                                            if (orderItem.Promotions.Exists(x => x.PromotionType == PromotionType.单品折扣))
                                            {
                                                orderItem.Promotions.RemoveAll(x => x.PromotionType == PromotionType.单品折扣);                                                
                                            }
                                        }

                                        await UpdateGridRow(orderItem, true, true);
                                        break;
                                }
                            })

                        }
                        ,
                        { "orderItem" , orderItem }
                        ,{ "auth" , authc }
                    }
                });

            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "折扣异常");
            }

            return isException;
        }

        #endregion

        #region 数量
        /// <summary>
        /// 打开数量更改
        /// </summary>
        /// <returns></returns>
        private async Task<bool> OpenWeightRoundDialog(OrderItem orderItem)
        {
            bool isException = false;

            try
            {
                await AlertDialog.ShowDialog<WeightRoundDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "凑整",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object>
                        {
                            { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) => {
                                switch (args.Action)
                                {
                                    case TransparentAction.称重凑整:
                                        // 对话框回传（凑整方式, 重量, 凑整金额, 单价）：按重量计，凑整金额折成单价记为本行议价
                                        var round = (Tuple<WeightRoundTypeEnum, decimal, decimal, decimal>)args.Data;
                                        // Quantity becomes the weight. The rounded amount turns
                                        // into a 4-decimal 单品议价 price. Example: an amount of 10.00
                                        // over 0.523 gives 19.1205.
                                        orderItem.Quantity = round.Item2;
                                        // Creates the promotion list when it is null. An existing
                                        // 单品议价 is reused, so repeated rounding overwrites one
                                        // entry instead of stacking.
                                        orderItem.Promotions ??= new List<PromotionItem>();
                                        var promotion = orderItem.Promotions.Find(x => x.PromotionType == PromotionType.单品议价);
                                        if (promotion == null)
                                            orderItem.Promotions.Add(promotion = PromotionBusiness.NewPromotion(orderItem, PromotionType.单品议价));
                                        promotion.OnlineFlag = 0;
                                        promotion.Enabled = false;
                                        promotion.Reason = "凑整";
                                        promotion.BargainPrice = OrderUtils.ToRound(round.Item3 / round.Item2, 4);
                                        await UpdateGridRow(orderItem, true, true);
                                        break;
                                }
                            })

                        }
                        ,
                        { "OrderItem" , orderItem  }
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
        #endregion

        #region 营业员
        /// <summary>
        /// 打开选营业员的
        /// </summary>
        /// <param name="product"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        private async Task<bool> SelectSalesForm(ProductExt product = null, decimal quantity = 0, OrderItemJoinType joinType = default, decimal labelAmount = 0)
        {
            bool isException = false;

            try
            {
                // The dialog preselects the selected line's salesperson if it has one. Otherwise
                // it uses the order's. The worker is then looked up by No in the cached worker
                // list.
                var _selectedSales = (this.selectedOrderItem == null || string.IsNullOrWhiteSpace(this.selectedOrderItem.SalesCode)) ? this.orderObject?.SalesCode : this.selectedOrderItem.SalesCode;

                Worker worker = null;

                if (!string.IsNullOrWhiteSpace(_selectedSales))
                {
                    worker = BusinessDataCache.Cache.Workers.Find(x => x.No == _selectedSales);
                }


                await AlertDialog.ShowDialog<SelectSalesDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "选择营业员",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object>
                        {
                            { "OnAcceptClick", EventCallback.Factory.Create<TransparentEventArgs>(this, async (TransparentEventArgs args) => {
                                // Only a Worker in Data is handled. An order is created first when
                                // there is none or the current one is paid.
                                if (args.Data is Worker)
                                {
                                    if (this.orderObject == null || this.orderObject.OrderStatus == OrderStatus.已支付 || this.orderObject.OrderStatus == OrderStatus.已支付)
                                    {
                                        await DestoryOrderObject(forced: true, newOrder: true);
                                    }

                                    // salesTemp is cleared on each choice and set only when a
                                    // product is waiting. This lets AddGridRowGetWeight attach the
                                    // chosen worker to the new line.
                                    salesTemp = null;
                                    var selectWorker = args.Data as Worker;
                                    // With a pending product, and the order not in exchange-goods
                                    // mode, the worker is picked before the product and the line
                                    // is added now. Otherwise SettingSaleMan applies the worker
                                    // directly.
                                    if (product != null && !this.orderObject.ExchangeGoods)
                                    {
                                        salesTemp = selectWorker;
                                        await AddGridRowGetWeight(product, quantity, joinType, labelAmount);
                                        await this.RefreshGrid();
                                        LogUtil.Info($"先选择导购({salesTemp.Name})，后选择商品<{product.Name}>");
                                    }
                                    else
                                    {
                                        await SettingSaleMan(selectWorker);
                                    }                                    
                                }
                            })

                        }
                        ,
                        { "Selected" , worker }
                    }
                });

            }
            catch (Exception ex)
            {
                // Any exception while showing the dialog is logged and reported as true.
                isException = true;
                LogUtil.Error(ex, "选导购发生异常");
            }

            return isException;
        }

        #endregion
    }
}
