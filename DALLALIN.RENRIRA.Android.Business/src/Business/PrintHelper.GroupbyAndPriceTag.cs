/*
 * Builds the variable data that the print engine fills into two kinds of output: group-buy order
 * receipts and product price-tag labels. For a receipt, BuilderGroupbyTicketVariable returns four
 * data sources in a fixed order: order header, member card, item list and payment list. Each
 * source is a VariableValue whose Value is a JSON-serialized dictionary, or a list of
 * dictionaries, keyed by @...@ placeholders. For labels, AddPrintPriceTicketLabelJob reads the
 * configured printer through GetPriceTicketPrinterObject and builds one #...# Hashtable per
 * printed copy with GetPrintProductMapData. It then reports the label ids to the API, turns the
 * maps into job data and enqueues each job on PrinterQueue.
 */
using Newtonsoft.Json;
using NLog;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 打印业务
    /// </summary>
    public static partial class PrintHelper
    {
        #region 打印小票
        /// <summary>
        /// 订单信息作为解析的值
        /// </summary>
        private static List<VariableValue> BuilderGroupbyTicketVariable(OrderObject orderObject, GroupbyOrder groupbyOrder)
        {
            //数据源
            var valuesList = new List<VariableValue>();

            #region 单据信息
            //第一个数据源为单据信息
            var orderValue = new VariableValue
            {
                Key = "默认数据源",
                DataType = DataType.Simple
            };
            // Dictionary.Add throws on a duplicate key, so each placeholder may be added only once
            // per dictionary; the PostWay switch below adds receiver keys in one branch only.
            Dictionary<string, string> orderItems = new Dictionary<string, string>();
            orderItems.Add("@序号@", orderObject.OrderNo);
            var tradeNo = orderObject.TradeNo;
            orderItems.Add("@票号@", tradeNo);
            orderItems.Add("@门店编码@", BusinessConsts.Store.Code);
            orderItems.Add("@门店名称@", BusinessConsts.Store.PrintName);
            orderItems.Add("@门店地址@", BusinessConsts.Store.Address);
            orderItems.Add("@门店电话@", BusinessConsts.Store.OrderTel);
            // Only a refunded order prints the refund title; every other status prints as a
            // group-buy checkout slip.
            if (orderObject.OrderStatus == OrderStatus.已退单)//退款单
            {
                orderItems.Add("@单据类型@","退款单");
            }
            else
            {
                orderItems.Add("@单据类型@", "拼团结账单");
            }
            orderItems.Add("@重打标识@", orderObject.RePrint.ToString());
            string salesInfo = "";
            // Sales staff show as "code-name", or as an empty string when no sales code is set, so
            // the template still finds the key.
            if (!string.IsNullOrEmpty(orderObject.SalesCode))
            {
                salesInfo = orderObject.SalesCode + "-" + orderObject.SalesName;
            }
            orderItems.Add("@营业员@", salesInfo);
            orderItems.Add("@收银员编码@", orderObject.WorkerNo);
            orderItems.Add("@收银员名称@", orderObject.WorkerName);
            orderItems.Add("@POS编码@", orderObject.PosNo);
            // Phone is preferred; Telphone is used only when Phone is null or empty.
            string buyerPhone = string.IsNullOrEmpty(groupbyOrder.Phone) ? groupbyOrder.Telphone : groupbyOrder.Phone;
            //是否取货
            string isSelfRecipient = "false";
            string isHomeDelivery = "false";
            // Pickup orders add pickup code, pickup time, receiver and phone, and delivery orders
            // add receiver, phone and address. Any other PostWay adds none of these keys, and both
            // flags stay "false".
            switch (groupbyOrder.PostWay)
            {
                case PostWay.自提:
                    isSelfRecipient = "true";
                    orderItems.Add("@提货码@", groupbyOrder.DeliveryCode);
                    orderItems.Add("@取货时间@", string.IsNullOrEmpty(groupbyOrder.ReceiptTime) ? "" : groupbyOrder.ReceiptTime);
                    orderItems.Add("@收货人@", groupbyOrder.Name);
                    orderItems.Add("@收货人电话@", buyerPhone);
                    break;
                case PostWay.配送:
                    isHomeDelivery = "true";
                    orderItems.Add("@收货人@", groupbyOrder.Name);
                    orderItems.Add("@收货人电话@", buyerPhone);
                    orderItems.Add("@收货地址@", groupbyOrder.ReceiptAddress);
                    break;
                default:
                    break;
            }
            // The flags are strings "true"/"false" because every value in these dictionaries is a
            // string.
            orderItems.Add("@是否自提取货@", isSelfRecipient);
            orderItems.Add("@是否商家配送@", isHomeDelivery);
            var remark = string.IsNullOrEmpty(orderObject.Remark) ? "" : orderObject.Remark;
            orderItems.Add("@备注@", remark);
            orderItems.Add("@是否打印票号条码@", "false");
            orderItems.Add("@是否打印票号二维码@", "false");
            // Amounts go through ToRound(2) before ToString, so the printed text follows the
            // rounded value rather than the stored precision.
            orderItems.Add("@商品总数@", orderObject.TotalQuantity.ToRound().ToString());
            orderItems.Add("@销售时间@",  orderObject.FinishDate);
            orderItems.Add("@消费金额@", orderObject.Amount.ToRound(2).ToString());
            orderItems.Add("@优惠金额@", orderObject.DiscountAmount.ToRound(2).ToString());
            orderItems.Add("@应收金额@", orderObject.ReceivableAmount.ToRound(2).ToString());
            orderItems.Add("@实收金额@", orderObject.PaidAmount.ToRound(2).ToString());
            orderItems.Add("@找零金额@", orderObject.ChangeAmount.ToRound(2).ToString());

            orderItems.Add("@抹零金额@", "0.00");
            orderItems.Add("@打印时间@", orderObject.FinishDate);
            // The header source must be first in valuesList; the list order is the data-source
            // order the template sees.
            orderValue.Value = JsonUtils.Serialize(orderItems);
            valuesList.Add(orderValue);
            #endregion

            #region 会员信息
            //会员信息
            var memberValue = new VariableValue
            {
                Key = "会员卡信息",
                DataType = DataType.Simple
            };
            // A fresh dictionary is required: reusing the serialized header dictionary would make
            // the Add calls below throw on keys that are already present.
            orderItems = new Dictionary<string, string>();
            // For non-members only the print flag is written, so member fields are absent rather
            // than empty.
            if (orderObject.IsMember == (int)YesOrNoEnum.Y)
            {
                orderItems.Add("@会员号@", MemberBusiness.Instance.GetMemberCardNoShow(orderObject.CardFaceNo, orderObject.MemberNo, orderObject.MemberMobileNo));
                orderItems.Add("@消费前积分@", orderObject.PrePoint.ToRound(2).ToString());
                orderItems.Add("@本次积分@", orderObject.AddPoint.ToRound(2).ToString());
                orderItems.Add("@当前积分@", orderObject.AftPoint.ToRound(2).ToString());
                // Deduction and balance are taken from the first pay line only, and fall back to 0
                // when there are no pay lines.
                decimal memberDeductionAmount = orderObject.Pays.Count > 0 ? orderObject.Pays[0].CardChangeAmount : 0;
                decimal memberBalance = orderObject.Pays.Count > 0 ? orderObject.Pays[0].CardAftAmount : 0;
                orderItems.Add("@扣款金额@", memberDeductionAmount.ToRound(2).ToString());
                orderItems.Add("@会员余额@", memberBalance.ToRound(2).ToString());

                orderItems.Add("@是否打印会员@", "true");
            }
            else
            {
                orderItems.Add("@是否打印会员@", "false");
            }

            memberValue.Value = JsonUtils.Serialize(orderItems);
            valuesList.Add(memberValue);
            #endregion

            #region 点单列表
            //第三个数据源为列表信息
            var orderListValue = new VariableValue
            {
                Key = "点单列表",
                DataType = DataType.List//列表
            };
            List<Dictionary<string, string>> printItems = new List<Dictionary<string, string>>();
            decimal quantity = 0;
            decimal amount = 0;
            decimal SumFavAmount = 0;
            // Items are printed in OrderNo order; group rows are skipped entirely, so neither
            // their own row nor their add-ons reach the list or the totals.
            foreach (OrderItem item in orderObject.Items.OrderBy(x => x.OrderNo))
            {
                if (item.RowType != OrderRowType.group)
                {
                    Dictionary<string, string> _orderItems = new Dictionary<string, string>();
                    string itemName = item.ProductName;
                    // A non-empty spec name is appended to the product name, wrapped between
                    // BusinessConsts.Additional.Item1 and Item2.
                    string specInfo = string.IsNullOrEmpty(item.SpecName) ? "" : BusinessConsts.Additional.Item1 + item.SpecName + BusinessConsts.Additional.Item2;
                    string finalItemName = itemName + specInfo;
                    // When the product has exactly one spec and the line setting
                    // pos_show_product_spec is "0", the spec suffix is dropped and only the plain
                    // product name is printed.
                    if (item.ProductExt != null && item.ProductExt.SpecList != null && item.ProductExt.SpecList.Count == 1)
                    {
                        var posShowSpec = BusinessDataCache.Cache.GetLineSalesSetting("pos_show_product_spec");
                        if (!string.IsNullOrEmpty(posShowSpec) && posShowSpec.Equals("0"))
                        {
                            finalItemName = itemName;
                        }
                    }
                    if (item.RowType == OrderRowType.group)
                    {
                        finalItemName = BusinessConsts.Additional.Item1 + "捆" + BusinessConsts.Additional.Item2 + finalItemName;
                    }
                    // The "kg" suffix is appended to the quantity text only when ShowKg() is true
                    // and the item is weighed (WeightFlag 1).
                    string kg = BusinessConsts.ShowKg() && item.WeightFlag == 1 ? "kg" : "";
                    // A trailing space is appended to every product name.
                    _orderItems.Add("@品名@", $"{finalItemName} ");
                    _orderItems.Add("@数量@", item.Quantity.ToRound().ToString() + kg);
                    _orderItems.Add("@单位@", item.ProductUnitName);

                    // The row shows the item's unit price and ReceivableAmount, while the totals
                    // below add TotalReceivableAmonut and TotalDiscountAmount instead.
                    var price = item.Price;
                    var totalReceiveAmount = item.ReceivableAmount;

                    if (item.RowType == OrderRowType.group)
                    {
                        _orderItems.Add("@单价@", "");
                        _orderItems.Add("@小计@", "");
                        _orderItems.Add("@优惠@", "");
                    }
                    else
                    {
                        _orderItems.Add("@单价@", price.ToRound().ToString());
                        _orderItems.Add("@小计@", totalReceiveAmount.ToRound(2).ToString());
                        _orderItems.Add("@优惠@", item.DiscountAmount.ToRound(2).ToString());
                    }
                    // The product row is added before its add-on rows, so add-ons print directly
                    // beneath the product they belong to.
                    printItems.Add(_orderItems);

                    #region 表征处理
                    int flag = 0;
                    // flag is always 0, so this condition reduces to item.Flavors != null; every
                    // add-on is listed, priced or not, and hasPricedFlavor has no effect on the outcome.
                    bool hasPricedFlavor = item.Flavors?.Exists(x => x.Price != 0) == true;
                    if ((flag == 0 || hasPricedFlavor) && item.Flavors != null)
                    {
                        foreach (var fav in item.Flavors)
                        {

                            //记录表征品名和价格
                            _orderItems = new Dictionary<string, string>();
                            // The two leading spaces indent the add-on name under its product.
                            _orderItems.Add("@品名@", $"  {fav.Name}");
                            _orderItems.Add("@数量@", fav.Quantity.ToRound(2).ToString());
                            _orderItems.Add("@单位@", "");

                            // Add-ons with a zero price print with blank price, subtotal and
                            // discount columns, but their quantity is still shown.
                            if (fav.Price != 0)
                            {
                                _orderItems.Add("@单价@", fav.Price.ToRound(2).ToString());
                                _orderItems.Add("@小计@", fav.Amount.ToRound(2).ToString());
                                _orderItems.Add("@优惠@", fav.DiscountAmount.ToRound(2).ToString());
                            }
                            else
                            {
                                _orderItems.Add("@单价@", string.Empty);
                                _orderItems.Add("@小计@", string.Empty);
                                _orderItems.Add("@优惠@", string.Empty);
                            }

                            printItems.Add(_orderItems);
                            //总数量、总金额
                            quantity = quantity + fav.Quantity;
                            amount = amount + fav.Amount;
                            SumFavAmount = SumFavAmount + fav.DiscountAmount;

                        }
                    }
                    #endregion

                    // Example: an item with Quantity 3, RefundQuantity 1 and one add-on of
                    // quantity 1 adds 1 + (3 - 1) = 3 to the total quantity.
                    if (item.RowType != OrderRowType.group)
                    {
                        //total
                        quantity = quantity + item.Quantity - item.RefundQuantity;
                        amount = amount + item.TotalReceivableAmonut;
                        SumFavAmount += item.TotalDiscountAmount;
                    }
                }
            }
            // The total row is always appended last, even when no item rows were added, and it has
            // no @单位@ key.
            Dictionary<string, string> totalItems = new Dictionary<string, string>();
            totalItems.Add("@品名@", "合计");
            totalItems.Add("@数量@", quantity.ToRound(2).ToString());
            totalItems.Add("@单价@", "");
            totalItems.Add("@小计@", amount.ToRound(2).ToString());
            totalItems.Add("@优惠@", SumFavAmount.ToRound(2).ToString());
            printItems.Add(totalItems);

            // The item list is serialized as a JSON array of dictionaries, one per printed row.
            orderListValue.Value = JsonUtils.Serialize(printItems);
            valuesList.Add(orderListValue);
            #endregion


            #region 支付方式
            //第四个数据源为结算记录
            var paymentListValue = new VariableValue
            {
                Key = "支付方式列表",
                DataType = DataType.List//列表
            };
            // The payment list gets a new list object because printItems was already serialized
            // into the item-list source.
            printItems = new List<Dictionary<string, string>>();
            var maling = OrderBusiness.GetMalingPayMode();
            // filterMaling is set to true here and not changed afterwards, so pay lines matching
            // the maling pay mode are excluded whenever that mode exists.
            var filterMaling = true;

            if (orderObject.Pays != null && orderObject.Pays.Count > 0)
            {
                foreach (var payLine in orderObject.Pays)
                {
                    // A pay line whose No equals the maling pay mode's No is left off the printed
                    // payment list.
                    if (filterMaling && maling != null && maling.No.Equals(payLine.No))
                    {

                    }
                    else
                    {
                        orderItems = new Dictionary<string, string>();
                        orderItems.Add("@支付名称@", payLine.Name ?? "");
                        orderItems.Add("@支付金额@", payLine.InputAmount.ToRound(2).ToString() ?? "");
                        orderItems.Add("@支付凭证@", payLine.VoucherNo ?? "");
                        printItems.Add(orderItems);
                    }
                }
                // If every pay line was filtered out, one blank row is added so the payment list
                // is never empty.
                if (printItems.Count == 0)
                {
                    orderItems = new Dictionary<string, string>();
                    orderItems.Add("@支付名称@", "");
                    orderItems.Add("@支付金额@", "");
                    orderItems.Add("@支付凭证@", "");
                    printItems.Add(orderItems);
                }
                // Any non-zero change is printed as an extra row after the payment rows.
                if (orderObject.ChangeAmount != 0)
                {
                    //生成付款方式
                    orderItems = new Dictionary<string, string>();
                    orderItems.Add("@支付名称@", "找零");
                    orderItems.Add("@支付金额@", orderObject.ChangeAmount.ToRound(2).ToString());
                    orderItems.Add("@支付凭证@", "");
                    printItems.Add(orderItems);
                }
            }
            else
            {
                // An order with a null or empty pay list prints a single "未支付" row with empty
                // amount and voucher.
                orderItems = new Dictionary<string, string>();
                orderItems.Add("@支付名称@", "未支付");
                orderItems.Add("@支付金额@", "");
                orderItems.Add("@支付凭证@", "");
                printItems.Add(orderItems);
            }
            paymentListValue.Value = JsonUtils.Serialize(printItems);
            valuesList.Add(paymentListValue);
            #endregion

            // Sources are returned in the order header, member, item list, payment list.
            return valuesList;
        }
        #endregion

        #region 打印价签
        /// <summary>
        /// 解析商品身上的价格信息作为解析的值
        /// </summary>
        /// <param name="pconfig"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        private static System.Collections.Hashtable GetPrintProductMapData(TicketForPricePrintItem.PriceTicketPrinterObject pconfig, ProductExt product)
        {
            // Keys are #...# placeholders; values keep their original types (decimal, string and
            // so on) rather than being converted to strings.
            System.Collections.Hashtable productMap = new System.Collections.Hashtable();
            ProductExtendInfo productExt = product.ExtendInfoData;
            productMap.Add("#Name#", product.Name);

            //是否按斤显示价格
            bool jinPriceFlag = pconfig.ConfigData.ContainsKey("weight_jin_price") ? pconfig.ConfigData["weight_jin_price"] == "1" : false;
            //按斤计价展示为
            string jinPriceUnit = pconfig.ConfigData.ContainsKey("weight_jin_price_unit") ? pconfig.ConfigData["weight_jin_price_unit"] : string.Empty;
            productMap.Add("#ValidDays#", product.ValidDays);
            // Only steelyard-weighed products can be priced per jin. With weight_jin_price "1",
            // each price is halved and rounded to 2 decimals, for example SalePrice 12.00 becomes
            // 6.00, and the unit becomes weight_jin_price_unit.
            if (product.WeightFlag == 1 && product.WeightWay == ProductWeightWay.Steelyard)
            {
                productMap.Add("#SalePrice#", jinPriceFlag ? DecimalUtils.ToRound(product.SalePrice / 2, 2) : product.SalePrice);
                productMap.Add("#VipPrice#", jinPriceFlag ? DecimalUtils.ToRound(product.VipPrice / 2, 2) : product.VipPrice);
                productMap.Add("#VipPrice2#", jinPriceFlag ? DecimalUtils.ToRound(product.VipPrice2 / 2, 2) : product.VipPrice2);
                productMap.Add("#VipPrice3#", jinPriceFlag ? DecimalUtils.ToRound(product.VipPrice3 / 2, 2) : product.VipPrice3);
                productMap.Add("#VipPrice4#", jinPriceFlag ? DecimalUtils.ToRound(product.VipPrice4 / 2, 2) : product.VipPrice4);
                productMap.Add("#SpecialPrice#", jinPriceFlag ? DecimalUtils.ToRound(product.SpecialPrice / 2, 2) : product.SpecialPrice);
                productMap.Add("#UnitName#", jinPriceFlag ? jinPriceUnit : product.UnitName);
            }
            else
            {
                // Non-weighed or non-steelyard products always print their prices and unit
                // unchanged, whatever the jin setting is.
                productMap.Add("#SalePrice#", product.SalePrice);
                productMap.Add("#VipPrice#", product.VipPrice);
                productMap.Add("#VipPrice2#", product.VipPrice2);
                productMap.Add("#VipPrice3#", product.VipPrice3);
                productMap.Add("#VipPrice4#", product.VipPrice4);
                productMap.Add("#SpecialPrice#", product.SpecialPrice);
                productMap.Add("#UnitName#", product.UnitName);
            }
            productMap.Add("#SpecialPriceLimitDateDesc#", product.SpecialPriceLimitDateDesc);
            productMap.Add("#SpecName#", product.SpecName);
            productMap.Add("#ProductArea#", product.ProductArea);
            productMap.Add("#BarCode#", product.BarCode);
            productMap.Add("#ShortName#", product.ShortName);
            productMap.Add("#BrandName#", product.BrandName);
            productMap.Add("#SupplierName#", product.SupplierName);
            productMap.Add("#SubNo#", product.SubNo);
            productMap.Add("#SpecCode#", product.SpecCode);

            // 补充
            productMap.Add("#safetyStandard#", product.ColorSizeFlag != 1 ? "" : productExt?.safetyStandard ?? "");
            productMap.Add("#executiveStandard#", product.ColorSizeFlag != 1 ? "" : productExt?.executiveStandard ?? "");
            productMap.Add("#shellFabric#", product.ColorSizeFlag != 1 ? "" : productExt?.shellFabric ?? "");
            productMap.Add("#lining#", product.ColorSizeFlag != 1 ? "" : productExt?.lining ?? "");
            productMap.Add("#season#", product.ColorSizeFlag != 1 ? "" : productExt?.season ?? "");
            productMap.Add("#colorSizeYear#", product.ColorSizeFlag != 1 ? "" : productExt?.year ?? "");
            productMap.Add("#texture#", product.ColorSizeFlag != 1 ? "" : productExt?.texture ?? "");

            return productMap;
        }
        /// <summary>
        /// 打印商品资料单
        /// </summary>
        /// <param name="product"></param>
        /// <param name="template">要打印的模板</param>
        /// <returns></returns>
        public static Task PrintPriceTicketLabelTest(ProductExt product, DALLALIN.RENRIRA.Android.Business.PrintEngine.PrintLabelTemplate template)
        {
            // The single product goes through the normal job path, so it prints only when its Ext1
            // print count is a positive number.
            return AddPrintPriceTicketLabelJob(new List<ProductExt>() { product }, template);
        }
        /// <summary>
        /// 获取已设置的价格打印机
        /// </summary>
        /// <param name="thorwException">没有已配置的打印机是否抛出异常</param>
        /// <returns></returns>
        public static TicketForPricePrintItem.PriceTicketPrinterObject GetPriceTicketPrinterObject(bool thorwException = true)
        {
            // The printer setting is a JSON string stored under the global config key
            // price_label_printer.
            var printerJson = BusinessDataCache.Cache.GlobalConfigStringValue("price_label_printer");
            // A blank setting either throws a MessageException or, with thorwException false,
            // returns null.
            if (StringExtend.IsNullOrWhiteSpace(printerJson))
            {
                if (thorwException)
                {
                    throw new MessageException("没有设置打印机");
                }
                return null;
            }
            // When deserialization yields null, it is thrown only if thorwException is true;
            // otherwise null is returned to the caller.
            var pconfig = Newtonsoft.Json.JsonConvert.DeserializeObject<TicketForPricePrintItem.PriceTicketPrinterObject>(printerJson);
            if (pconfig == null)
            {
                if (thorwException)
                {
                    throw new MessageException("没有设置打印机");
                }
            }
            return pconfig;
        }
        /// <summary>
        /// 添加商品价格标签打印任务
        /// </summary>
        /// <param name="selectedProducts"></param>
        public static async Task AddPrintPriceTicketLabelJob(List<ProductExt> selectedProducts, DALLALIN.RENRIRA.Android.Business.PrintEngine.PrintLabelTemplate template)
        {
            // Called with the default argument, so a missing printer setting throws before any
            // product is processed or any API call is made.
            var printerObject = GetPriceTicketPrinterObject();
            //商品价签信息 ，每个商品参数构成的列表
            var printProductList = new List<System.Collections.Hashtable>();
            var ids = new List<long>();
            foreach (var product in selectedProducts)
            {
                // Ext1 holds the number of copies to print; a value that is non-numeric, zero or
                // negative skips the product, and its label id is not collected either.
                var _printCount = StringExtend.ToInt(product.Ext1, 0);
                if (_printCount <= 0)
                {
                    continue;
                }
                // One map is built per copy, so a product with Ext1 "3" contributes three
                // identical entries to the print list.
                for (var i = 0; i < _printCount; i++)
                {
                    var printData = GetPrintProductMapData(printerObject, product);
                    printProductList.Add(printData);
                }
                // Non-zero label ids are collected once each, even when several products share the
                // same id.
                int id = StringExtend.ToInt(product.ProductPriceLabelTicket, 0);
                if (id != 0 && !ids.Contains(id))
                {
                    ids.Add(id);
                }
            }
            // Because ids are only collected for products with copies, a non-empty id list also
            // means there is something to print.
            if (ids.Any())
            {
                // The label count update is awaited before printing. If it throws, no job is
                // enqueued and the selection cache is kept.
                await new ProductPriceLabelApi().UpdatePriceLabelNum(ids);
            }
            // Returning here also skips clearing SelectedProductCache.
            if (printProductList.IsNullOrEmpty())
            {
                return;
            }
            // The printer config, the template and all copy maps are combined into job data by
            // GetPrintPriceTicketLabelJobData.
            var printJobDatas = GetPrintPriceTicketLabelJobData(printerObject, template, printProductList);
            if (!printJobDatas.IsNullOrEmpty())
            {
                foreach (var data in printJobDatas)
                {
                    // Each job is enqueued as a tuple tagged with PrintTicketEnum.JYCX_T37040,
                    // which is how the queue identifies this job type.
                    PrinterQueue.Instance.Enqueue(new Tuple<PrintTicketEnum, object>(PrintTicketEnum.JYCX_T37040, data));
                }
            }
            // The selection cache is cleared only after the jobs have been enqueued, so the same
            // selection is not printed again.
            TicketForPricePrintItem.SelectedProductCache.Clear();
        }
        #endregion
    }
}
