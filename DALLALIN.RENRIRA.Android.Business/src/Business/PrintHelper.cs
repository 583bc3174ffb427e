/*
 * Helpers that turn order data into printer jobs, plus two layout helpers. The takeout and
 * group-buy ticket methods look up the configured printers for a ticket type. When a cash or bank
 * payment is present on a first print, they open the cash box once. They then print each
 * configured copy with a per-printer pause in between. The takeout builder packs the order into
 * four named variables, two single dictionaries and two lists, each serialized to JSON. Their keys
 * are @-wrapped placeholders that the ticket template fills in. Every public entry point catches
 * its own exceptions and logs them, so callers never see a print failure.
 */
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Reflection.Emit;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Model.VModels;
using Newtonsoft.Json;
using static Microsoft.Maui.ApplicationModel.Permissions;
using System.Linq.Expressions;
using static DALLALIN.RENRIRA.Android.Business.PrintHelper;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 打印服务工具
    /// </summary>
    public static partial class PrintHelper
    {
        /// <summary>
        /// 文本偏移量
        /// </summary>
        /// <param name="text"></param>
        /// <param name="printSize"></param>
        /// <param name="align"></param>
        /// <returns></returns>
        public static int GetItemSpacing(string text, int printSize, PrintItemAlign align = PrintItemAlign.Right)
        {
            // Length as measured by the GetStringLen extension, not necessarily the raw char
            // count.
            int textLen = text.GetStringLen();

            // Right alignment returns the padding left over on the line, and any other alignment
            // returns the text length itself. Example: a text length of 10 on a printSize of 32
            // gives 22 for Right and 10 for Left.
            return align == PrintItemAlign.Right ? printSize - textLen : textLen;
        }

        /// <summary>
        /// 自定义打印排版
        /// </summary>
        public static void AdaptiveLayout(List<PrintItemTemplate> templateList, int printSize)
        {
            // Lays items out two per line, in pairs. Example with three items and printSize 32:
            // item 0 is Left, width 16, no new line; item 1 is Right, width 16, new line; item 2
            // is Left, width 16, and gets a new line because it is last.
            for (int i = 0; i < templateList.Count; i++)
            {
                var item = templateList[i];

                // The second item of each pair (odd index) ends the line, and only that item is
                // right-aligned.
                item.NewLine = (i + 1) % 2 == 0;
                item.Align = item.NewLine ? PrintItemAlign.Right : PrintItemAlign.Left;

                // A single item stays left-aligned and keeps its existing Width, because the
                // half-width split is only applied when there are at least two items.
                if (templateList.Count == 1)
                {
                    item.Align = PrintItemAlign.Left;
                }
                else
                {
                    item.Width = printSize / 2;
                }

                //最后一个数据 Line==true
                if (i == templateList.Count - 1)
                {
                    item.NewLine = true;
                }
            }
        }

        /// <summary>
        /// 快速盘点单
        /// </summary>
        /// <param name="ticket"></param>
        /// <param name="title"></param>
        /// <param name="order"></param>
        /// <param name="ticketNo"></param>
        /// <param name="dic"></param>
        public static void PrintQuickInventoryTicket(PrintTicketEnum ticket, string title, OrderObject order, string ticketNo,Dictionary<string, decimal> dic)
        {
            try
            {
                var configList = GetPrinterTicket(ticket);

                if (configList != null && configList.Count > 0)
                {
                    foreach (var itemConfig in configList)
                    {
                        // A copy count of zero skips that printer and logs a warning. A negative
                        // count also prints nothing, because the loop below never runs, but it
                        // logs no warning.
                        if (itemConfig.Copies == 0)
                        {
                            LogUtil.Warn("快速盘点单打印份数设置为<0>，忽略本次打印");
                            continue;
                        }

                        var printer = ConvertPrinterObject(itemConfig);
                        for (var i = 0; i < itemConfig.Copies; i++)
                        {
                            var variables = BuilderQuickInventoryTicketVariable(order, title, ticketNo, dic);

                            // Delay is in seconds. A Delay of 2 blocks the calling thread for 2000
                            // ms after every copy.
                            Thread.Sleep(itemConfig.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("快速盘点单打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印快速盘点单发生异常");
            }
        }

        /// <summary>
        /// 创建快速盘点单变量
        /// </summary>
        /// <param name="order"></param>
        /// <param name="title"></param>
        /// <param name="ticketNo"></param>
        /// <param name="beforeStockList"></param>
        /// <returns></returns>
        private static List<VariableValue> BuilderQuickInventoryTicketVariable(OrderObject order, string title, string ticketNo, Dictionary<string, decimal> beforeStockList)
        {
            var result = new List<VariableValue>();

            return result;
        }

        /// <summary>
        /// 屏蔽或开启预包装标签打印
        /// </summary>
        /// <returns></returns>
        public static async Task ChangeOpenPackageLabelPrintSwitch()
        {
            try
            {
                //屏蔽或开启预包装标签打印
                bool switchValue = BusinessDataCache.Cache.GlobalConfigBoolValue("packageLabelPrintEnable", true);
                // Writes the opposite value, so the call toggles the flag: a current value of true
                // stores "0" and false stores "1". Calling this twice restores the original state.
                await BusinessDataCache.Cache.SaveConfig("operate_remember", "packageLabelPrintEnable", switchValue ? "0" : "1");

                // The refresh must follow the save so the cached enable flag reflects the value
                // just written.
                BusinessConsts.RefreshEnablePrintPackageLabel();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "屏蔽或开启预包装标签打印发生异常");
            }
        }

        /// <summary>
        /// 测试打印包装标签
        /// </summary>
        /// <returns></returns>
        public static async Task<Tuple<bool, string>> PrintTestLabel(PrintTicketEnum ticket, OrderItem item, PrintLabelTemplate surface)
        {
            Tuple<bool, string> result = null;
            try
            {
                // Returns a (success, message) tuple. A configuration failure or an exception both
                // yield false with a message rather than throwing.
                var configList = GetPrinterTicket(ticket);

                if (configList != null && configList.Count > 0)
                {
                    // A test print uses only the first configured printer and prints once,
                    // ignoring the Copies and Delay settings.
                    var printer = ConvertPrinterObject(configList.FirstOrDefault());
                    var variables = BuilderOrderItemLabelVariable(item);

                    // The label path uses the per-item label variables and the supplied template
                    // surface instead of the ticket path. The tuple returned by DoPrintLabel is
                    // passed back as-is.
                    result = await DoPrintLabel(printer, variables, surface);
                }
                else
                {
                    LogUtil.Warn("包装标签打印机没有配置，忽略本次打印");

                    result = new Tuple<bool, string>(false, "包装标签打印机没有配置");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "测试打印包装标签发生异常");

                result = new Tuple<bool, string>(false, "打印标签发生异常");
            }

            return result;
        }

        #region 外卖打印

        /// <summary>
        /// 外卖结账单
        /// </summary>
        /// <param name="orderObject"></param>
        /// <param name="takeoutOrder"></param>
        public static async Task PrintTakeoutOrderTicket(PrintTicketEnum ticket, OrderObject orderObject, TakeoutOrder takeoutOrder)
        {
            try
            {
                var configList = GetPrinterTicket(ticket);
                if (configList != null && configList.Count > 0)
                {
                    // The cash box opens once per call, before any copies are printed, and only
                    // for non-reprints. Pays must be non-null; otherwise Exists throws and the
                    // catch below logs the error.
                    if (orderObject.Pays.Exists(m => m.No == BusinessConsts.PAYMODE_CODE_CASH || m.No == BusinessConsts.PAYMODE_CODE_BANK) && !orderObject.RePrint)
                        OpenCashBox();
                    foreach (var itemConfig in configList)
                    {
                        if (itemConfig.Copies == 0)
                        {
                            continue;
                        }

                        var printer = ConvertPrinterObject(itemConfig);

                        for (var i = 0; i < itemConfig.Copies; i++)
                        {
                            // Variables are rebuilt for every copy, so each copy reflects the
                            // order state at the moment it is printed.
                            var variables = BuilderTakeoutTicketVariable(orderObject, takeoutOrder);
                            // The trade number is passed along with the ticket type, printer and
                            // variables for this copy.
                            await PrintTicket(ticket, printer, variables, orderObject.TradeNo);
                            Thread.Sleep(itemConfig.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("外卖结账单打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印外卖结账单发生异常");
            }
        }

        /// <summary>
        /// 创建外卖结账单变量
        /// </summary>
        /// <param name="orderObject"></param>
        /// <param name="takeoutOrder"></param>
        /// <returns></returns>
        private static List<VariableValue> BuilderTakeoutTicketVariable(OrderObject orderObject, TakeoutOrder takeoutOrder)
        {
            // Output is four variables in a fixed order: default data, member card info, item list
            // and payment list. Dictionary.Add throws on a duplicate key, so each placeholder may
            // be added only once per dictionary.
            var result = new List<VariableValue>();

            var variable = new VariableValue();
            variable.Key = "默认数据源";
            variable.DataType = DataType.Simple;

            var dataSource = new Dictionary<string, string>();

            dataSource.Add("@序号@", orderObject.OrderNo);
            var tradeNo = orderObject.TradeNo;
            dataSource.Add("@票号@", tradeNo);
            dataSource.Add("@门店编码@", BusinessConsts.Store.Code);
            dataSource.Add("@门店名称@", BusinessConsts.Store.PrintName);
            dataSource.Add("@门店地址@", BusinessConsts.Store.Address);
            dataSource.Add("@门店电话@", BusinessConsts.Store.OrderTel);
            // A refunded order is labelled as a refund slip; any other status prints as a normal
            // checkout ticket.
            if (orderObject.OrderStatus == OrderStatus.已退单)
            {
                dataSource.Add("@单据类型@", "退款单");
            }
            else
            {
                dataSource.Add("@单据类型@", "微店结账单");
            }

            dataSource.Add("@重打标识@", orderObject.RePrint.ToString());

            string saleuser = "";
            if (!string.IsNullOrEmpty(orderObject.SalesCode))
            {
                saleuser = orderObject.SalesCode + "-" + orderObject.SalesName;
            }

            dataSource.Add("@营业员@", saleuser);
            dataSource.Add("@收银员编码@", orderObject.WorkerNo);
            dataSource.Add("@收银员名称@", orderObject.WorkerName);
            dataSource.Add("@POS编码@", orderObject.PosNo);
            //外卖平台订单基本信息
            var customer = string.IsNullOrEmpty(takeoutOrder.Phone) ? takeoutOrder.Telphone : takeoutOrder.Phone;
            string isPickUp = "false";
            string isDelivery = "false";
            // Only pick-up and home-delivery add their own fields. Any other PostWay adds neither
            // set and leaves both flags "false".
            switch (takeoutOrder.PostWay)
            {
                case PostWay.PickUp:
                    isPickUp = "true";
                    // A refunded pick-up order still prints the pick-up fields but reports the
                    // flag as "false". The same rule applies to delivery below.
                    if (orderObject.OrderStatus == OrderStatus.已退单)
                    {
                        isPickUp = "false";
                    }
                    dataSource.Add("@提货码@", takeoutOrder.DeliveryCode);
                    dataSource.Add("@取货时间@", takeoutOrder.ReceiptTime);
                    dataSource.Add("@收货人@", takeoutOrder.Name);
                    dataSource.Add("@收货人电话@", customer);
                    break;

                case PostWay.HomeDelivery:
                    isDelivery = "true";
                    if (orderObject.OrderStatus == OrderStatus.已退单)
                    {
                        isDelivery = "false";
                    }
                    dataSource.Add("@收货人@", takeoutOrder.Name);
                    // Example shape: a date, a space, then start-end, for instance "2024-01-01
                    // 10:00-12:00" when those are the stored strings.
                    dataSource.Add("@送货时间@", $"{takeoutOrder.DeliveryDate} {takeoutOrder.DeliveryStartTime}-{takeoutOrder.DeliveryEndTime}");
                    dataSource.Add("@收货人电话@", customer);
                    dataSource.Add("@收货地址@", takeoutOrder.ReceiptAddress);
                    break;
            }
            dataSource.Add("@是否自提取货@", isPickUp);
            dataSource.Add("@是否商家配送@", isDelivery);

            string remark = string.IsNullOrEmpty(orderObject.Remark) ? "" : orderObject.Remark;
            dataSource.Add("@备注@", remark);
            dataSource.Add("@是否打印票号条码@", "true");
            dataSource.Add("@是否打印票号二维码@", "false");
            dataSource.Add("@商品总数@", orderObject.TotalQuantity.ToRound().ToString());
            // For refunds the total is recomputed from the takeout items' quantities. The old key
            // is removed first because Add would throw on a duplicate.
            if (orderObject.OrderStatus == OrderStatus.已退单)
            {
                dataSource.Remove("@商品总数@");
                dataSource.Add("@商品总数@", takeoutOrder.Items.Sum(x => x.Quantity).ToRound().ToString());
            }
            dataSource.Add("@销售时间@", orderObject.FinishDate);
            dataSource.Add("@消费金额@", orderObject.Amount.ToRound(2).ToString() ?? "");
            dataSource.Add("@优惠金额@", orderObject.DiscountAmount.ToRound(2).ToString() ?? "");
            dataSource.Add("@应收金额@", orderObject.ReceivableAmount.ToRound(2).ToString() ?? "");
            dataSource.Add("@实收金额@", orderObject.PaidAmount.ToRound(2).ToString() ?? "");
            dataSource.Add("@运费金额@", orderObject.FreightAmount.ToRound(2).ToString() ?? "");
            dataSource.Add("@找零金额@", orderObject.ChangeAmount.ToRound(2).ToString() ?? "");
            dataSource.Add("@抹零金额@", "0.00");
            dataSource.Add("@打印时间@", orderObject.FinishDate);

            variable.Value = JsonUtils.Serialize(dataSource);
            result.Add(variable);

            variable = new VariableValue();
            variable.Key = "会员卡信息";
            variable.DataType = DataType.Simple;

            dataSource = new Dictionary<string, string>();
            // IsMember is stored as an int and compared against the Y enum value.
            if (orderObject.IsMember == (int)YesOrNoEnum.Y)
            {
                dataSource.Add("@会员号@", MemberBusiness.Instance.GetMemberCardNoShow(orderObject.CardFaceNo, orderObject.MemberNo, orderObject.MemberMobileNo, null));
                dataSource.Add("@消费前积分@", orderObject.PrePoint.ToRound().ToString());
                dataSource.Add("@本次积分@", orderObject.AddPoint.ToRound().ToString());
                dataSource.Add("@当前积分@", orderObject.AftPoint.ToRound().ToString());

                decimal aftAmount = 0;
                // With card payments, the deducted amount and remaining balance are the sums over
                // all card pay rows. Otherwise the deduction is zero and the balance comes from
                // the order's AftAmount.
                if (orderObject.Pays.Exists(m => m.No == BusinessConsts.PAYMODE_CODE_CARD))
                {
                    aftAmount = orderObject.Pays.Where(m => m.No == BusinessConsts.PAYMODE_CODE_CARD).Sum(x => x.CardAftAmount);
                    decimal sumCardChangeAmount = orderObject.Pays.Where(m => m.No == BusinessConsts.PAYMODE_CODE_CARD).Sum(x => x.CardChangeAmount);
                    dataSource.Add("@扣款金额@", sumCardChangeAmount.ToRound().ToString());
                    dataSource.Add("@会员余额@", aftAmount.ToRound().ToString());
                }
                else
                {
                    dataSource.Add("@扣款金额@", decimal.Zero.ToRound().ToString());
                    dataSource.Add("@会员余额@", orderObject.AftAmount.ToRound().ToString());
                }

                dataSource.Add("@是否打印会员@", "true");
            }
            else
            {
                dataSource.Add("@是否打印会员@", "false");
            }

            variable.Value = JsonUtils.Serialize(dataSource);
            result.Add(variable);

            // The item list becomes a JSON array of row dictionaries, and the template repeats one
            // line per row.
            variable = new VariableValue();
            variable.Key = "点单列表";
            variable.DataType = DataType.List;

            var array = new List<Dictionary<string, string>>();
            decimal sumNum = 0, sumAmt = 0, sumDisAmt = 0;
            // Items print in OrderNo order. Assembly rows are skipped entirely and add nothing to
            // the totals.
            foreach (var item in orderObject.Items.OrderBy(x => x.OrderNo))
            {
                if (item.RowType == OrderRowType.Assembly)
                {
                    continue;
                }

                var dict = new Dictionary<string, string>();

                var productName = item.ProductName;
                // A non-empty spec name is wrapped in the two configured delimiters and appended
                // to the product name.
                string spec = string.IsNullOrEmpty(item.SpecName) ? "" : BusinessConsts.Additional.Item1 + item.SpecName + BusinessConsts.Additional.Item2;
                var name = productName + spec;

                // Only products with exactly one spec can drop the spec suffix, and only when the
                // line setting is exactly "0".
                if (item.ProductExt != null && item.ProductExt.SpecList != null && item.ProductExt.SpecList.Count == 1)
                {
                    string printSpecInfo = BusinessDataCache.Cache.GetLineSalesSetting("pos_show_product_spec");
                    if (!string.IsNullOrEmpty(printSpecInfo) && printSpecInfo.Equals("0"))
                    {
                        name = productName;
                    }
                }

                // The kg suffix is appended only when kg display is on and the item is weighed
                // (WeightFlag 1).
                string kgUnit = BusinessConsts.ShowKg() && item.WeightFlag == 1 ? "kg" : "";
                decimal salingPrice = item.Price;
                decimal amount = item.ReceivableAmount;

                dict.Add("@品名@", name);
                // A trailing space is appended to every barcode.
                dict.Add("@条码@", item.BarCode + " ");
                dict.Add("@数量@", item.Quantity.ToRound().ToString() + kgUnit);
                dict.Add("@单位@", item.ProductUnitName);
                dict.Add("@单价@", salingPrice.ToRound().ToString() ?? "");
                dict.Add("@小计@", amount.ToRound(2).ToString() ?? "");
                dict.Add("@优惠@", item.DiscountAmount.ToRound(2).ToString() ?? "");

                array.Add(dict);

                // Each flavor becomes its own indented row under its product. Zero-priced flavors
                // leave the price, subtotal and discount cells blank but still add their quantity
                // and amounts to the totals.
                if (item.Flavors != null)
                {
                    foreach (var flavorItem in item.Flavors)
                    {
                        var jsons = new Dictionary<string, string>();
                        jsons.Add("@品名@", "  " + flavorItem.Name);
                        jsons.Add("@数量@", flavorItem.Quantity.ToRound(2).ToString() ?? "");
                        jsons.Add("@单位@", "");
                        if (flavorItem.Price != decimal.Zero)
                        {
                            jsons.Add("@单价@", flavorItem.Price.ToRound(2).ToString() ?? "");
                            jsons.Add("@小计@", flavorItem.Amount.ToRound(2).ToString() ?? "");
                            jsons.Add("@优惠@", flavorItem.DiscountAmount.ToRound(2).ToString() ?? "");
                        }
                        else
                        {
                            jsons.Add("@单价@", string.Empty);
                            jsons.Add("@小计@", string.Empty);
                            jsons.Add("@优惠@", string.Empty);
                        }
                        array.Add(jsons);
                        sumNum += flavorItem.Quantity;
                        sumAmt += flavorItem.Amount;
                        sumDisAmt += flavorItem.DiscountAmount;
                    }
                }

                // Totals use the net quantity, while the item row shows the gross quantity.
                // Example: quantity 3 with 1 refunded adds 2. Amounts use the Total* fields, not
                // the ReceivableAmount shown on the row.
                sumNum += (item.Quantity - item.RefundQuantity);
                sumAmt += item.TotalReceivableAmonut;
                sumDisAmt += item.TotalDiscountAmount;
            }

            // The total row carries no barcode or unit keys, so those cells are filled only for
            // product rows.
            var dict1 = new Dictionary<string, string>();

            dict1.Add("@品名@", "合计");
            dict1.Add("@数量@", sumNum.ToRound(2).ToString() ?? "");
            dict1.Add("@单价@", "");
            dict1.Add("@小计@", sumAmt.ToRound(2).ToString() ?? "");
            dict1.Add("@优惠@", sumDisAmt.ToRound(2).ToString() ?? "");

            array.Add(dict1);

            variable.Value = JsonUtils.Serialize(array);
            result.Add(variable);

            variable = new VariableValue();
            variable.Key = "支付方式列表";
            variable.DataType = DataType.List;

            array = new List<Dictionary<string, string>>();

            // Pay rows whose No matches the rounding pay mode are left out of the printed list.
            var malingPay = OrderBusiness.GetMalingPayMode();
            var first = true;
            if (orderObject.Pays != null && orderObject.Pays.Count > 0)
            {
                foreach (var pay in orderObject.Pays)
                {
                    if (first && malingPay != null && malingPay.No.Equals(pay.No))
                    {
                        continue;
                    }

                    var dict = new Dictionary<string, string>();

                    dict.Add("@支付名称@", pay.Name ?? "");
                    dict.Add("@支付金额@", pay.InputAmount.ToRound(2).ToString() ?? "");
                    dict.Add("@支付凭证@", pay.VoucherNo ?? "");

                    array.Add(dict);
                }

                // If every pay was filtered out, one blank row keeps the list from being empty.
                if (array.Count == 0)
                {
                    var dict = new Dictionary<string, string>();

                    dict.Add("@支付名称@", "");
                    dict.Add("@支付金额@", "");
                    dict.Add("@支付凭证@", "");

                    array.Add(dict);
                }

                // A non-zero change amount is appended as an extra row after the payments.
                if (orderObject.ChangeAmount != decimal.Zero)
                {
                    var dict = new Dictionary<string, string>();

                    dict.Add("@支付名称@", "找零");
                    dict.Add("@支付金额@", orderObject.ChangeAmount.ToRound(2).ToString() ?? "");
                    dict.Add("@支付凭证@", "");

                    array.Add(dict);
                }
            }
            else
            {
                // With null or empty Pays a single "unpaid" row is printed instead.
                var dict = new Dictionary<string, string>();

                dict.Add("@支付名称@", "未支付");
                dict.Add("@支付金额@", "");
                dict.Add("@支付凭证@", "");

                array.Add(dict);
            }

            variable.Value = JsonUtils.Serialize(array);
            result.Add(variable);

            return result;
        }

        #endregion

        #region 拼团打印

        /// <summary>
        /// 拼团结账单
        /// </summary>
        /// <param name="orderObject"></param>
        /// <param name="groupbyOrder"></param>
        public static async Task PrintGroupbyOrderTicket(PrintTicketEnum ticket, OrderObject orderObject, GroupbyOrder groupbyOrder)
        {
            try
            {
                var configList = GetPrinterTicket(ticket);
                if (configList != null && configList.Count > 0)
                {
                    // Same flow as the takeout ticket: open the cash box once for a first print
                    // with cash or bank payment, then print each printer's copies with its
                    // per-copy delay.
                    if (orderObject.Pays.Exists(m => m.No == BusinessConsts.PAYMODE_CODE_CASH || m.No == BusinessConsts.PAYMODE_CODE_BANK) && !orderObject.RePrint)
                        OpenCashBox();
                    foreach (var itemConfig in configList)
                    {
                        if (itemConfig.Copies == 0)
                        {
                            continue;
                        }

                        var printer = ConvertPrinterObject(itemConfig);

                        for (var i = 0; i < itemConfig.Copies; i++)
                        {
                            // Variables come from the group-buy builder and are rebuilt for every
                            // copy.
                            var variables = BuilderGroupbyTicketVariable(orderObject, groupbyOrder);
                            await PrintTicket(ticket, printer, variables, orderObject.TradeNo);
                            Thread.Sleep(itemConfig.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("拼团结账单打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印拼团结账单发生异常");
            }
        }
        #endregion
    }
}
