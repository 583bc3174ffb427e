/*
 * Prints order paperwork through the configured printers: held-order vouchers, one cup label per
 * unit of each flagged item, and a helper that downloads a picture and appends it to a sales
 * template as a print area. PrintOrderLabel keeps the items flagged for labels and hands them to
 * InstallLabelList, which expands them into one placeholder dictionary per label. It then sends
 * the whole label set to every printer once per configured copy, and only afterwards marks the
 * items as printed. PrintHangCheckoutTicket rebuilds the ticket variables for each copy and
 * rewrites the document-type field in the default data source. The helper and both public methods
 * catch and log any exception instead of throwing.
 */
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Template;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System.Net;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 打印帮助类
    /// </summary>
    public static partial class PrintHelper
    {
        #region 私有方法

        /// <summary>
        /// 抓取图片
        /// </summary>
        /// <param name="tickParamer"></param>
        /// <param name="printImg"></param>
        /// <param name="items"></param>
        /// <param name="sortIndex"></param>
        /// <returns></returns>
        private static async Task BuildImags(SalesOrderTemplate tickParamer, PrintImg printImg, List<PrintItemTemplate> items, int sortIndex)
        {
            try
            {
                if (printImg != null && !string.IsNullOrEmpty(printImg.StorageAddress) && printImg.StorageAddress.Contains("/"))
                {
                    string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, BusinessConsts.PrintImgPath);
                    if (!Directory.Exists(directory)) //如果文件夹不存在则检查并新建文件夹
                    {
                        Directory.CreateDirectory(directory);
                    }
                    string fileName = printImg.StorageAddress.Substring(printImg.StorageAddress.LastIndexOf('/') + 1);
                    string picturePath = Path.Combine(directory, fileName);
                    // The local copy is keyed by file name alone, so two addresses ending in the
                    // same name share one cached file and the second is never downloaded.
                    if (!File.Exists(picturePath)) //如果文件不存在则抓取
                    {
                        using (WebClient webClient = new WebClient())
                        {
                            await webClient.DownloadFileTaskAsync(printImg.StorageAddress, picturePath);
                        }
                    }
                    // Checked again so that the print area is added only when a local file
                    // actually exists after the download attempt.
                    if (File.Exists(picturePath)) //如果文件存在则放打印图片信息
                    {
                        // The items list needs at least two entries: the first gets the local
                        // image path and the second the description. A shorter list throws, and
                        // the catch below logs it.
                        items[0].DefaultValue = picturePath;
                        items[1].DefaultValue = printImg.Description;
                        tickParamer.Template.PrintAreas.Add(new PrintArea()
                        {
                            Items = items,
                            LoopDataSourceProperty = "",
                            SortIndex = sortIndex,
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed download or missing item is only logged, so the template is simply
                // printed without the image area.
                LogUtil.Error("打印图片异常:" + ex.Message);
            }
        }

        #endregion 私有方法

        #region 公共打印方法

        public static async Task PrintHangCheckoutTicket(PrintTicketEnum ticket, OrderObject orderObject, bool isRePrint = false)
        {
            try
            {   //打印小票
                List<PrinterTicket> printerList = GetPrinterTicket(ticket);
                if (printerList != null && printerList.Count > 0)
                {
                    foreach (PrinterTicket pt in printerList)
                    {
                        // A copy count of zero skips the printer. A negative count also prints
                        // nothing, because the loop below never runs.
                        if (pt.Copies == 0)
                        {
                            LogUtil.Warn("挂单打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        PrinterObject pobject = ConvertPrinterObject(pt);

                        for (int i = 0; i < pt.Copies; i++)
                        {
                            // The variables are rebuilt for every copy, so the voucher edit below
                            // is applied to a fresh set each time.
                            var keyValues = BuilderTicketVariable(orderObject);
                            foreach (var item in keyValues)
                            {
                                // Only the first entry with this key is changed. Its value is JSON
                                // for a string dictionary, and its "@单据类型@" field is set to the
                                // held-voucher title, with a reprint suffix when isRePrint is
                                // true.
                                if (item.Key == "默认数据源")
                                {
                                    Dictionary<string, string> dicData = JsonUtils.Deserialize<Dictionary<string, string>>(item.Value.ToString());
                                    dicData["@单据类型@"] = "挂单凭证" + (isRePrint ? "(补打)" : "");
                                    // The edited dictionary is serialized back into the same
                                    // entry, and the break stops the search after the first match.
                                    item.Value = JsonUtils.Serialize(dicData);
                                    break;
                                }
                            }
                            await PrintTicket(ticket, pobject, keyValues, orderObject.TradeNo);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("挂单打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印挂单发生异常");
            }
        }

        /// <summary>
        /// 打印标签
        /// </summary>
        /// <param name="ticket">单据条型</param>
        /// <param name="orderObject">订单数据</param>
        /// <param name="updateDbPrintNum">是否更新数据库打印数量</param>
        /// <returns></returns>
        public static async Task PrintOrderLabel(PrintTicketEnum ticket, OrderObject orderObject, bool updateDbPrintNum = true)
        {
            try
            {
                //需要打印的菜品
                List<OrderItem> printLabelItems = orderObject.Items.FindAll(x => x.LabelPrintFlag == 1);
                // Only items whose LabelPrintFlag equals 1 are considered for labels.
                if (printLabelItems.Count == 0)
                {
                    LogUtil.Info("订单[" + orderObject.TradeNo + "]没有需要打印的贴杯标签");
                    return;
                }
                var labelList = InstallLabelList(ticket, orderObject, printLabelItems);
                // This can still be empty when items are flagged, e.g. on a normal print where
                // every flagged item has ChuDaLabelQty equal to or above its Quantity.
                if (labelList.Item1.Count == 0)
                {
                    LogUtil.Info("订单[" + orderObject.TradeNo + "]没有需要打印的贴杯标签2");
                    return;
                }

                #region 打印贴杯标签

                //打印小票
                List<PrinterTicket> printerList = GetPrinterTicket(ticket);
                if (printerList != null && printerList.Count > 0)
                {
                    foreach (PrinterTicket pt in printerList)
                    {
                        if (pt.Copies == 0)
                        {
                            LogUtil.Warn("打印贴杯标签打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        PrinterObject pobject = ConvertPrinterObject(pt);

                        // Each copy repeats the full label sequence, e.g. 2 copies of 3 labels
                        // gives 6 prints on that printer.
                        for (int i = 0; i < pt.Copies; i++)
                        {
                            foreach (var label in labelList.Item1)
                            {
                                await PrintLabel(ticket, pobject, label, orderObject.TradeNo);
                            }
                        }
                    }
                    //前面打印都正常，才更新数据
                    if (labelList.Item2.Count > 0)
                    {
                        // Reached only if no print threw, because an exception jumps to the catch.
                        // LabelQty is set in memory even when updateDbPrintNum is false.
                        foreach (var printItem in labelList.Item2)
                        {
                            printItem.LabelQty = printItem.Quantity;
                        }
                        if (updateDbPrintNum)
                        {
                            //更新数据库状态
                            await OrderBusiness.Instance.Update(labelList.Item2);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("标签打印机没有配置，忽略本次打印");
                }

                #endregion 打印贴杯标签
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印标签发生异常");
            }
        }

        /// <summary>
        /// 安装标签数据
        /// </summary>
        /// <param name="ticket"></param>
        /// <param name="order"></param>
        /// <param name="printLabelItems"></param>
        /// <returns></returns>
        private static Tuple<List<Dictionary<string, string>>, List<OrderItem>> InstallLabelList(PrintTicketEnum ticket, OrderObject order,
            List<OrderItem> printLabelItems)
        {
            //获取标签明细
            List<Dictionary<string, string>> labelList = new List<Dictionary<string, string>>();

            //计算打印杯贴的总量
            decimal printLabelNum = 0;
            // On a reprint every unit gets a label. Otherwise units already labelled are
            // subtracted, e.g. Quantity 3 with ChuDaLabelQty 1 gives 2. This total becomes the
            // denominator of "#商品序号#".
            if (order.RePrint)
            {
                printLabelNum = printLabelItems.Sum(x => x.Quantity);
            }
            else
            {
                printLabelNum = printLabelItems.Sum(x => x.Quantity - x.ChuDaLabelQty);
            }

            string tradeNo = order.TradeNo;
            int length = 2;
            // Keeps only the last two characters of a trade number longer than two, e.g. "A1234"
            // becomes "34". Shorter numbers are used as they are.
            if (length > 0 && tradeNo.Length - length > 0)
            {
                tradeNo = tradeNo.Substring(tradeNo.Length - length);
            }

            string templateFormat = "MM-dd HH:mm";
            var storeTel = BusinessConsts.Store.OrderTel; //使用订单电话作为门店电话
            // Passed as the decimal-place count to FormatDataSwitch when the label price is
            // formatted.
            var priceDecimalNum = 0;

            //进行数据转换
            string cashierName = string.Empty;
            if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
            {
                cashierName = "!练习!";
            }

            List<OrderItem> lstPrintItem = new List<OrderItem>(); //处理挂单贴杯问题
            int k = 1;
            foreach (var item in printLabelItems)
            {
                decimal price = 0;
                if (item.Quantity != 0)
                {
                    // Unit price spreads the flavour amount over the quantity, e.g. Price 12 and
                    // FlavorAmount 4 over 2 units gives 14. A zero quantity leaves the price at 0
                    // and avoids dividing by zero.
                    price = StringUtils.GetDecimal(StringUtils.FormatDataSwitch((item.Price + item.FlavorAmount / item.Quantity), priceDecimalNum));
                }

                //判断是否打印
                bool isPrint = false;

                //计算打印杯贴的数量
                decimal labelNum = 0;

                //判断是否为挂单打印
                if (order.RePrint)
                {
                    labelNum = item.Quantity;
                }
                else
                {
                    labelNum = item.Quantity - item.ChuDaLabelQty;
                }

                // labelNum is a decimal, so a fractional count rounds up, e.g. 1.5 yields labels
                // for i = 0 and 1. A zero or negative count yields none.
                for (int i = 0; i < labelNum; i++)
                {
                    var label = new Dictionary<string, string>();
                    label["#桌号#"] = order.TableName;
                    label["#营业模式#"] = order.PostWay.ToString(); //订单模式：1堂食,2外卖,3零售,4预订
                    // k counts across all items, so two items needing 2 and 1 labels are numbered
                    // [1/3], [2/3] and [3/3].
                    label["#商品序号#"] = string.Format("[{0}/{1}]", k, printLabelNum);
                    label["#订单序号#"] = order.OrderNo;
                    if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
                    {
                        //练习打印时，订单号二维码设置为999，方便收银服务端识别订单删除
                        label["#订单序号#"] = "999";
                    }

                    // Runs after the practice-mode override, so on a reprint the order number gets
                    // a leading dot even in practice mode.
                    if (order.RePrint)
                    {
                        label["#订单序号#"] = "." + order.OrderNo;
                    }

                    label["#店铺名称#"] = BusinessConsts.Store.PrintName;
                    label["#金额#"] = string.Format("￥{0}", price);
                    label["#价格#"] = string.Format("￥{0}", price);
                    label["#票号#"] = tradeNo;
                    label["#做法#"] = item.LabelFlavorNames;
                    string productName = item.ShortName;
                    if (!string.IsNullOrEmpty(item.SpecName))
                    {
                        productName = string.Format("{0}[{1}]", item.ShortName, item.SpecName);
                    }

                    label["#条码#"] = item.BarCode;
                    // In practice mode every product name carries the practice marker prefix.
                    label["#品名#"] = cashierName + productName;
                    label["#单位#"] = item.ProductUnitName;
                    label["#数量#"] = "1";
                    label["#品牌#"] = item.BrandName;
                    // The finish date is printed as month-day and hour:minute.
                    label["#打印时间#"] = Convert.ToDateTime(order.FinishDate).ToString(templateFormat);
                    k++;
                    labelList.Add(label);
                    isPrint = true;
                }

                // An item is returned once however many labels it produced, so the caller can mark
                // it as printed.
                if (isPrint)
                {
                    lstPrintItem.Add(item);
                }
            }

            // Item1 holds the label placeholder maps in print order. Item2 holds the order items
            // that produced at least one label.
            return new Tuple<List<Dictionary<string, string>>, List<OrderItem>>(labelList, lstPrintItem);
        }
        #endregion 公共打印方法
    }
}
