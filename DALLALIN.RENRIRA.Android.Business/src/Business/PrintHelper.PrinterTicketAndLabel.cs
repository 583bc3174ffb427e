/*
 * Looks up the printer tickets configured for a ticket type in the business data cache and
 * attaches each one's printer. It also turns an order item into a map of label placeholders and
 * prints labels through a JSON template read from global config. Label data flows from
 * BuilderOrderItemLabelVariable's dictionary, through PrintLabel choosing a template by ticket
 * type, to DoPrintLabel, which parses the template for the printer and sends the content.
 * Exceptions in ticket lookup and label printing are logged instead of being thrown.
 */
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 打印小票类
    /// </summary>
    public static partial class PrintHelper
    {
        static Dictionary<string, decimal> dic = new()!;
        static string[] NeedNewLinePrintItemNames = new string[0];
        static string[] NeedSplitPrintItemNames = new string[] { "品名" };

        static readonly object _lockerTemplate = new object();

        /// <summary>
        /// Matches cached tickets by the enum member's name, so a stored PrintTicket string must
        /// equal that name exactly. Returns an empty list when the cache holds no tickets.
        /// </summary>
        public static List<PrinterTicket> GetPrinterTicket(PrintTicketEnum ticket)
        {
            List<PrinterTicket> printerTickets = new List<PrinterTicket>();
            try
            {
                List<PrinterTicket>? tickets = BusinessDataCache.Cache.PrinterTickets;
                if (tickets != null)
                {
                    printerTickets = tickets.FindAll(x => x.PrintTicket == ticket.ToString());
                }
                if (!printerTickets.IsNullOrEmpty())
                {
                    printerTickets.ForEach(r =>
                    {
                        // List.Find yields null when no cached printer item has this PrinterId, so
                        // a ticket can come back with a null PrinterItem.
                        r.PrinterItem = BusinessDataCache.Cache.PrinterItems.Find(t => t.Id == r.PrinterId);
                    });
                }


            }
            catch (Exception ex)
            {
                // After an exception, whatever list was built so far is returned, possibly with
                // some PrinterItem values not yet set.
                LogUtil.Error(ex, "加载打印单据列表异常");
            }
            return printerTickets;
        }
        /// <summary>
        /// 根据打印类型设置打印机的属性
        /// </summary>
        public static PrinterObject ConvertPrinterObject(PrinterTicket printerTicket, bool openCashbox = false)
        {
            // Relies on PrinterItem having been filled in, as GetPrinterTicket does; it can be
            // null when no printer matched.
            return ConvertPrinterObject(printerTicket.PrinterItem, openCashbox);

        }

        /// <summary>
        /// Keys are the template placeholders wrapped in '#'. Dictionary.Add throws on a repeated
        /// key, so each placeholder may be added only once on every branch.
        /// </summary>
        private static Dictionary<string, string> BuilderOrderItemLabelVariable(OrderItem item)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("#店铺名称#", BusinessConsts.Store.PrintName);
            dictionary.Add("#收银员#", BusinessConsts.Worker.Name); //收银员
            dictionary.Add("#外送电话#", BusinessConsts.Store.OrderTel);//外送电话
            dictionary.Add("#POS编码#", BusinessDataCache.Cache.Authc.PosNo);//POS编码
            dictionary.Add("#打印时间#", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));//打印时间

            string tradeNo = item.TradeNo;//小票号
            int QuittanceLimit = 2;
            if (QuittanceLimit > 0 && tradeNo.Length - QuittanceLimit > 0)
            {
                tradeNo = tradeNo.Substring(tradeNo.Length - QuittanceLimit);
            }
            dictionary.Add("#票号#", item.TradeNo.ToString());
            dictionary.Add("#条码#", item.BarCode);
            dictionary.Add("#商品序号#", item.OrderNo.ToString());
            dictionary.Add("#订单序号#", item.OrderNo.ToString());
            dictionary.Add("#规格#", item.SpecName);
            dictionary.Add("#品名#", item.ProductName);
            dictionary.Add("#单位#", item.ProductUnitName);
            dictionary.Add("#品牌#", item.BrandName);
            dictionary.Add("#价格#", OrderUtils.ToRound(item.Price).ToString());//price --商品单价
            // An empty string stands in when ProductExt is null; a non-null ProductExt must be a
            // Product, or the cast throws.
            string validDays = item.ProductExt != null ? ((Product)item.ProductExt).ValidDays.ToString() : string.Empty;
            dictionary.Add("#保质期#", validDays);//保质期
            //金额的四舍五入
            decimal amount = OrderUtils.ToRound(item.Quantity * item.Price, 2);
            // Weighed items get a generated 13-character barcode built from the item code, weight
            // mode, rounded amount and quantity; other items print their stored barcode unchanged.
            if (item.WeightFlag == 1)
            {
                dictionary.Add("#数量#", item.Quantity.ToString());//数量                
                // The amount is rounded to two places, e.g. 1.25 × 3.99 = 4.9875 prints as
                // "￥4.99".
                dictionary.Add("#金额#", $"￥{amount}");//金额
                //设置条码生成的barcode
                Tuple<bool, string?> barcode = OrderUtils.GeneratePrintBarcode(item.BarCode, item.WeightWay, amount, item.Quantity, 13);
                if (barcode.Item1)
                    dictionary.Add("#条形码#", barcode.Item2);
                else
                {
                    // On failure Item2 carries the text that is logged, and the label still prints
                    // with an empty barcode.
                    LogUtil.Error("生成条码错误<" + barcode.Item2 + ">");
                    dictionary.Add("#条形码#", string.Empty);
                }
            }
            else
            {
                dictionary.Add("#数量#", item.Quantity.ToString());//数量
                dictionary.Add("#金额#", $"￥{amount}");//金额
                dictionary.Add("#条形码#", item.BarCode);
            }
            string productArea = item.ProductExt != null ? ((Product)item.ProductExt).ProductArea : string.Empty;
            dictionary.Add("#产地#", productArea);//产地
            return dictionary;
        }

        /// <summary>
        /// Returns true only when an exception was caught; a missing template or a successful print
        /// both return false.
        /// </summary>
        private static async Task<bool> PrintLabel(PrintTicketEnum ticket, PrinterObject pobject, Dictionary<string, string> args, string busNo)
        {
            bool isException = false;
            try
            {
                string? config = null;
                // Only 包装价签 and 水吧贴杯签 have a template key. Any other ticket type leaves config
                // null and takes the warning path.
                switch (ticket)
                {
                    case PrintTicketEnum.包装价签:
                        config = BusinessDataCache.Cache.GlobalConfigStringValue("package_label_template");//打单包装标签
                        break;
                    case PrintTicketEnum.水吧贴杯签:
                        config = BusinessDataCache.Cache.GlobalConfigStringValue("water_label_template");//大摆锤打单
                        break;
                }
                // An empty or missing template string is treated like having no template: a
                // warning is logged and nothing is printed.
                if (!string.IsNullOrEmpty(config))
                {
                    PrintLabelTemplate label = JsonUtils.Deserialize<PrintLabelTemplate>(config);
                    // The tuple DoPrintLabel returns is not inspected here, so only a thrown
                    // exception changes this method's result.
                    await PrintHelper.DoPrintLabel(pobject, args, label);
                }
                else
                {
                    LogUtil.Warn(ticket.ToString() + "<" + busNo + ">标签没有打印,原因:未设置模板");
                }

            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "打印标签<" + ticket.ToString() + ">信息异常");
            }
            return isException;
        }


        /// <summary>
        /// 打印入口：其他界面调用，打印任意模板标签
        /// </summary>
        /// <param name="pobject">打印机</param>
        /// <param name="args">打印模板变量</param>
        /// <param name="surface">标签模板大小属性</param>
        public static async Task<Tuple<bool, string?>> DoPrintLabel(PrinterObject pobject, Dictionary<string, string> args, PrintLabelTemplate surface)
        {
            // Parse fills the template's placeholders from args and lays them out for this
            // printer; the resulting content list goes to the printer as-is, and its result tuple
            // is passed back to the caller.
            List<PrintContent> contents = surface.Parse(pobject, args);
            return await PrinterUtils.PrintContent(pobject, contents);
        }

    }
}
