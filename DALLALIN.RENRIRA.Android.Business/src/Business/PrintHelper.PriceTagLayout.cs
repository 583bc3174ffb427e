/*
 * Prints business documents and price-tag labels on whichever printers are configured for a ticket
 * type. The ticket printers (package label, deposit, point exchange and times recharge) share one
 * pattern: look up the printers for the ticket, skip any whose copy count is zero, convert each to
 * a PrinterObject, then for every copy rebuild the template variables and hand them to PrintLabel
 * or PrintTicket. Exceptions are caught and logged, so callers never see a failure. The price-tag
 * part turns a label template and rows of data into TSC command text, placing several labels side
 * by side across a row and emitting one print job per filled row. Helpers measure and split text,
 * counting wide characters as two units.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model;
using System.Text;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using System.Collections;
using System.Text.RegularExpressions;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using System.Threading;
using DALLALIN.RENRIRA.Android.Business.Utils;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 打印帮助
    /// </summary>
    public static partial class PrintHelper
    {
        #region 打印包装标签
        /// <summary>
        /// 打印包装标签
        /// </summary>
        /// <param name="ticketType"></param>
        /// <param name="item"></param>
        public static async Task PrintOrderItemPackageLabel(PrintTicketEnum ticket, OrderItem item)
        {
            // One try block wraps every printer and every copy, so an exception on one printer
            // also skips all printers after it; the error is only logged.
            try
            {
                var printers = GetPrinterTicket(ticket);
                if (printers != null && printers.Count > 0)
                {
                    foreach (var printer in printers)
                    {
                        // Only an exact zero is logged and skipped; a negative count also prints
                        // nothing, because the copy loop below never runs.
                        if (printer.Copies == 0)
                        {
                            LogUtil.Warn($"打印包装标签打印份数设置为<{printer.Copies}>，忽略本次打印");
                            continue;
                        }
                        // Conversion happens once per printer and the same PrinterObject is reused
                        // for all of its copies.
                        var printerObject = ConvertPrinterObject(printer);
                        for (int i = 0; i < printer.Copies; i++)
                        {
                            // LabelQty is raised before the variables are built, so each copy is
                            // built from a new count. The change stays on the caller's OrderItem:
                            // two printers with 2 copies each leave LabelQty 4 higher than before
                            // the call.
                            if (item.WeightFlag == 1)
                            {
                                item.LabelQty += 1;
                                var variables = BuilderOrderItemLabelVariable(item);
                                await PrintLabel(ticket, printerObject, variables, item.TradeNo);
                            }
                            else
                            {
                                item.LabelQty += 1;
                                var variables = BuilderOrderItemLabelVariable(item);
                                await PrintLabel(ticket, printerObject, variables, item.TradeNo);
                            }

                        }
                    }
                }
                else
                {
                    LogUtil.Warn("包装标签打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "打印包装标签发生异常");
            }
        }
        #endregion

        #region 转换打印对象

        /// <summary>
        /// Copies a PrinterItem's connection settings, ESC/POS command strings and print flags into
        /// a new PrinterObject for the print engine. Enum.Parse throws on a null or unknown name,
        /// and every caller in this class catches and logs it.
        /// </summary>
        public static PrinterObject ConvertPrinterObject(PrinterItem printer, bool openCashbox = false)
        {
            PrinterObject obj = new PrinterObject();
            obj.Id = printer.Id;
            obj.Name = printer.Name;
            obj.BrandName = printer.BrandName;
            // The port type is parsed only for PortOrDriver 0 or 2; for any other value PortType
            // keeps the PrinterObject's initial value. DynamicLibrary below is parsed
            // unconditionally, so it must always hold a valid name.
            if (printer.PortOrDriver == 0 || printer.PortOrDriver == 2)
            {
                obj.PortType = (PortType)Enum.Parse(typeof(PortType), printer.Port);
            }
            obj.DynamicLibrary = (DynamicLibrary)Enum.Parse(typeof(DynamicLibrary), printer.DynamicLibrary);
            obj.PageWidth = printer.PageWidth;
            // Every connection setting is stored in Data whatever the port type, with the baud
            // rate as a string, so the engine can choose the entry it needs.
            obj.Data["port"] = printer.SerialPort;
            obj.Data["baud"] = Convert.ToString(printer.BaudRate);
            obj.Data["lpt"] = printer.ParallelPort;
            obj.Data["drive"] = printer.DriverName;
            obj.Data["ip"] = printer.IpAddress;

            //set command
            obj.EscPosCommand.InitCommand = printer.InitCommand;
            obj.EscPosCommand.NormalCommand = printer.NormalCommand;
            obj.EscPosCommand.DoubleHeightCommand = printer.DoubleHeightCommand;
            obj.EscPosCommand.DoubleWidthCommand = printer.DoubleWidthCommand;
            obj.EscPosCommand.DoubleWidthHeightCommand = printer.DoubleWidthHeightCommand;
            obj.EscPosCommand.CutPageCommand = printer.CutPageCommand;
            obj.EscPosCommand.CashboxCommand = printer.CashboxCommand;
            obj.EscPosCommand.AlignCenterCommand = printer.AlignCenterCommand;
            obj.EscPosCommand.AlignLeftCommand = printer.AlignLeftCommand;
            obj.EscPosCommand.AlignRightCommand = printer.AlignRightCommand;
            obj.EscPosCommand.BeepCommand = printer.BeepCommand;
            obj.EscPosCommand.FeedBackCommand = printer.FeedBackCommand;
            obj.FeedBackRow = printer.BackLines;
            obj.PrintBarcodeFlag = printer.PrintBarcodeFlag;
            obj.PrintBarcodeByImage = printer.PrintBarcodeByImage;
            obj.PrintQrcodeFlag = printer.PrintQrcodeFlag;

            //set cut ,beep flag
            if (printer.CutType == "不切")
                obj.CutPager = false;
            else
                obj.CutPager = true;

            // Same rule as cutting: only the exact text "不蜂鸣" disables the beep.
            if (printer.BeepType == "不蜂鸣")
                obj.Beep = false;
            else
                obj.Beep = true;

            // Every call in this file uses the default, so these tickets never ask for the cash
            // drawer to open.
            obj.OpenCashbox = openCashbox;
            obj.HeaderLines = printer.HeaderLines;
            obj.FooterLines = printer.FooterLines;
            obj.Rotation = printer.Rotation;

            return obj;
        }
        #endregion

        #region 打印交班单
        /// <summary>
        /// 打印单据
        /// </summary>
        public static async Task PrintDepositTicket(PrintTicketEnum ticket, string title, DepositOrder order)
        {
            try
            {
                // Same per-printer, per-copy flow as the package label, but it prints a ticket
                // keyed by the deposit order number.
                var printers = GetPrinterTicket(ticket);
                if (printers != null && printers.Count > 0)
                {
                    foreach (var printer in printers)
                    {
                        if (printer.Copies == 0)
                        {
                            LogUtil.Warn($"交班单打印份数设置为<{printer.Copies}>，忽略本次打印");
                            continue;
                        }
                        var printerObject = ConvertPrinterObject(printer);
                        for (int i = 0; i < printer.Copies; i++)
                        {
                            var variables = BuilderDepositTicketVariable(order, title);
                            await PrintTicket(ticket, printerObject, variables, order.OrderNo);
                            // Thread.Sleep blocks the calling thread for Delay seconds after every
                            // copy, including the last one. A Delay of 2 adds 2000 ms per copy, so
                            // 3 copies wait 6 seconds in total.
                            Thread.Sleep(printer.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("交班单打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "打印交班单发生异常");
            }
        }

        private static List<VariableValue> BuilderDepositTicketVariable(DepositOrder order, string title)
        {
            var variables = new List<VariableValue>();
            var simplevar = new VariableValue { Key = "默认数据源", DataType = DataType.Simple };
            var data = new Dictionary<string, string>();
            data.Add("@单据类型@", title);
            data.Add("@门店名称@", BusinessConsts.Store.PrintName);
            data.Add("@寄存单号@", order.OrderNo);
            data.Add("@顾客姓名@", MemberBusiness.Instance.GetMemberNameShow(order.MemberName));
            data.Add("@手机号@", MemberBusiness.Instance.GetMemberMobileShow(order.Mobile));
            data.Add("@寄存时间@", order.SetDate);
            // The salesperson placeholder is always set to an empty string, so templates that use
            // it print nothing there.
            data.Add("@营业员@", string.Empty);
            data.Add("@收银员名称@", order.WorkerName);
            data.Add("@消费单号@", order.TradeNo);
            data.Add("@打印时间@", DateTimeUtil.GetNowFormat());

            simplevar.Value = JsonUtils.Serialize(data);
            variables.Add(simplevar);
            var listvar = new VariableValue { Key = "商品列表", DataType = DataType.List };
            var products = new List<Dictionary<string, string>>();
            // When Items is null or empty the list is serialized with no entries, but it is still
            // added, so the template always receives both variables.
            if (order.Items != null && order.Items.Count > 0)
            {
                foreach (var item in order.Items)
                {
                    var d = new Dictionary<string, string>();
                    d.Add("@品名@", item.ProductName);
                    d.Add("@规格@", item.SpecName);
                    d.Add("@数量@", item.Quantity.ToString());
                    products.Add(d);
                }
            }
            listvar.Value = JsonUtils.Serialize(products);
            variables.Add(listvar);
            return variables;
        }
        #endregion

        #region 打印会员兑换金额小票
        /// <summary>
        /// 打印会员兑换金额小票
        /// </summary>
        public static async Task PrintVipRechargeAmount(PrintTicketEnum ticket, MemberPointExchange order, string exchangeMode, string exchangeRatio, Member member)
        {
            try
            {
                // Prints the point-exchange receipt on each configured printer using the same
                // skip, convert and copy loop as the other tickets.
                var printers = GetPrinterTicket(ticket);
                if (printers != null && printers.Count > 0)
                {
                    foreach (var printer in printers)
                    {
                        if (printer.Copies == 0)
                        {
                            LogUtil.Warn($"会员兑换储值打印份数设置为<{printer.Copies}>，忽略本次打印");
                            continue;
                        }
                        var printerObject = ConvertPrinterObject(printer);
                        for (int i = 0; i < printer.Copies; i++)
                        {
                            var variables = BuilderVipRechargeAmountVariable(order, exchangeMode, exchangeRatio, member);
                            // No order number is passed here, unlike the other ticket calls.
                            await PrintTicket(ticket, printerObject, variables);
                            Thread.Sleep(printer.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("会员兑换储值打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "打印会员兑换储值发生异常");
            }
        }

        /// <summary>
        /// Builds only the simple variable. Store, worker and POS come from BusinessConsts; the
        /// amounts and points come from the exchange response.
        /// </summary>
        private static List<VariableValue> BuilderVipRechargeAmountVariable(MemberPointExchange response, string exchangeMode, string exchangeRatio, Member member)
        {
            var variables = new List<VariableValue>();
            var simplevar = new VariableValue { Key = "默认数据源", DataType = DataType.Simple };
            var data = new Dictionary<string, string>();//默认数据源
            data.Add("@门店名称@", BusinessConsts.Store.PrintName);
            data.Add("@门店编码@", BusinessConsts.StoreNo);
            data.Add("@收银员编码@", BusinessConsts.Worker.No);
            data.Add("@收银员名称@", BusinessConsts.Worker.Name);
            data.Add("@POS编码@", BusinessConsts.PosNo);
            // member and member.DefaultCard are dereferenced directly; a null there throws
            // NullReferenceException, which the caller's catch logs, and nothing is printed.
            data.Add("@会员号@", MemberBusiness.Instance.GetMemberCardNoShow(member.DefaultCard.CardFaceNo, member.DefaultCard.CardNo, member.Mobile, null));
            data.Add("@打印时间@", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            data.Add("@会员姓名@", member.Name);
            data.Add("@兑换方式@", exchangeMode);
            data.Add("@兑换比率@", exchangeRatio);
            // Each amount is a string parsed with decimal.Parse under the current culture; a null
            // or non-numeric value throws before anything prints. Values are rounded to 2 places
            // by OrderUtils.ToRound before being formatted.
            data.Add("@会员兑换前金额@", OrderUtils.ToRound(decimal.Parse(response.PreTotalAmount), 2).ToString());
            data.Add("@会员兑换后金额@", OrderUtils.ToRound(decimal.Parse(response.AftTotalAmount), 2).ToString());
            data.Add("@会员兑换前积分@", OrderUtils.ToRound(decimal.Parse(response.PreTotalPoint), 2).ToString());
            data.Add("@会员兑换后积分@", OrderUtils.ToRound(decimal.Parse(response.AftTotalPoint), 2).ToString());
            data.Add("@兑换积分@", OrderUtils.ToRound(decimal.Parse(response.ShouldPoint), 2).ToString());
            data.Add("@兑换金额@", OrderUtils.ToRound(decimal.Parse(response.ShouldAmount), 2).ToString());
            simplevar.Value = JsonUtils.Serialize(data);
            variables.Add(simplevar);
            return variables;
        }
        #endregion

        #region 打印计次充值小票
        /// <summary>
        /// 打印计次充值单据
        /// </summary>
        public static async Task PrintVipTimesRechargeTicket(PrintTicketEnum ticket, MemberTimesRechargeOrder order)
        {
            try
            {
                // Same flow as the other tickets, keyed by the recharge trade number; the
                // variables come from BuilderVipTimeRechargeTicketVariable.
                var printers = GetPrinterTicket(ticket);
                if (printers != null && printers.Count > 0)
                {
                    foreach (var printer in printers)
                    {
                        if (printer.Copies == 0)
                        {
                            LogUtil.Warn($"会员计次充值单打印份数设置为<{printer.Copies}>，忽略本次打印");
                            continue;
                        }
                        var printerObject = ConvertPrinterObject(printer);
                        for (int i = 0; i < printer.Copies; i++)
                        {
                            var variables = BuilderVipTimeRechargeTicketVariable(order);
                            await PrintTicket(ticket, printerObject, variables, order.TradeNo);
                            Thread.Sleep(printer.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("计次充值打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "打印计次充值发生异常");
            }
        }
        #endregion

        #region 打印票面标签
        /// <summary>
        /// 打印票面标签
        /// </summary>
        private static List<Tuple<TicketForPricePrintItem.PriceTicketPrinterObject, List<PrintContent>>> GetPrintPriceTicketLabelJobData(TicketForPricePrintItem.PriceTicketPrinterObject printer, PrintLabelTemplate template, List<Hashtable> dataList)
        {
            // Groups dataList into rows of LabelColumnNum labels. Each finished row becomes one
            // TSC job: a shared header (CLS, SIZE, GAP, DIRECTION and an optional BOX), then the
            // TEXT and BARCODE lines for each label, then PRINT 1 and EOP. An empty dataList
            // returns an empty list.
            var printTasks = new List<Tuple<TicketForPricePrintItem.PriceTicketPrinterObject, List<PrintContent>>>();
            try
            {
                // Template sizes are in millimetres. LabelRowLength is used as the GAP between
                // rows of labels, and LabelColumnLength as the horizontal gap between columns.
                decimal dateWidth = template.Control.LabelRowLength;
                decimal label50JuliXA = template.Control.LabelColumnLength;
                decimal label50Width = template.Control.BqWidth;
                decimal label50Heigth = template.Control.BqHeight;

                int barcodeHeight = (int)template.Control.BarcodeHeight;
                //当前行数
                int Line = 1;
                int label50NumA = template.Control.LabelColumnNum;

                bool isBoxA = template.Control.PrintBorder;

                ZXing.BarcodeFormat printBarcodeType = ZXing.BarcodeFormat.CODE_128;
                // On a failed parse TryParse stores the enum's default value, not the CODE_128
                // initializer. Convert2TscBarcode returns "128" for any value it does not list.
                Enum.TryParse(printer.BarcodeFormat, out printBarcodeType);
                string barcodeType = Convert2TscBarcode(printBarcodeType);

                // Separate formats apply to 8- and 13-character codes, chosen below by content
                // length.
                ZXing.BarcodeFormat printBarcodeType8 = ZXing.BarcodeFormat.CODE_128;
                Enum.TryParse(printer.BarcodeFormat8, out printBarcodeType8);
                string barcodeType8 = Convert2TscBarcode(printBarcodeType8);

                ZXing.BarcodeFormat printBarcodeType13 = ZXing.BarcodeFormat.CODE_128;
                Enum.TryParse(printer.BarcodeFormat13, out printBarcodeType13);
                string barcodeType13 = Convert2TscBarcode(printBarcodeType13);
                int padingLeft = template.Control.LeftPadding;
                int padingTop = template.Control.TopPadding;
                int barcodeLineWidth = (int)template.Control.BarcodeLineWidth;
                
                // The printer's Dpi drives every millimetre-to-dot conversion, and Bqxz is added
                // to the rotation of every element.
                var strPageWidth = printer.Dpi;
                var rotation = printer.Bqxz;

                StringBuilder boxTemplateBuilder = new StringBuilder();
                // The header is built once and prepended to every job, so every job has the same
                // full-row size even when its row is only partly filled.
                boxTemplateBuilder.AppendLine("CLS");

                // The page width covers the whole row of labels: for 40 mm labels in 3 columns
                // with a 2 mm gap, w = 40*3 + 2*2 = 124 mm.
                var w = label50Width * label50NumA + label50JuliXA * (label50NumA - 1);
                boxTemplateBuilder.AppendLine($"SIZE {w } mm,{label50Heigth} mm");
                boxTemplateBuilder.AppendLine($"GAP {dateWidth.ToString()} mm,0 mm");
                boxTemplateBuilder.AppendLine($"DIRECTION 1,0");
                // The border is drawn once at the origin, sized to a single label (its width and
                // height in dots, minus the 4-dot line width), so only the first column gets a
                // box.
                if (isBoxA)
                {
                    int lineWidth = 4;
                    int lineWidth1 = DpiUtils.MillimetersToDots((int)strPageWidth, Convert.ToDouble(label50Width)) - lineWidth;
                    int lineWidth2 = DpiUtils.MillimetersToDots((int)strPageWidth, Convert.ToDouble(label50Heigth)) - lineWidth;
                    boxTemplateBuilder.AppendLine(string.Format("BOX 0, 0,{0},{1},{2},{3}", lineWidth1, lineWidth2, lineWidth, 0));
                }
                var textFont = "\"TSS24.BF2\"";
                var fontone = new StringBuilder();
                // The trailer that ends each job is fixed and appended after the label commands.
                var twoJob = new StringBuilder();
                twoJob.AppendLine($"PRINT 1");
                twoJob.AppendLine($"EOP");
                foreach (Hashtable dataItem in dataList)
                {
                    // A deep copy is taken for each data row, because the placeholder replacement
                    // below rewrites item.Text; without it the first row's values would remain in
                    // the template for the rows that follow.
                    List<PrinterContent> dataItems = ObjectCopyUtil.DeepCloneByEmit(template.ContentList);
                    foreach (var item in dataItems)
                    {
                        // The pattern is lazy. A text holding two placeholders, such as "#A# x
                        // #B#", yields one match per placeholder.
                        MatchCollection matchCollection1 = Regex.Matches(item.Text, @"#(.*?)#");
                        // The match includes the # delimiters. It is first translated through
                        // AllParamTable when listed there, then looked up in the row. A missing or
                        // null value is replaced with an empty string. Replace swaps every
                        // occurrence, so a repeated placeholder is filled on its first match.
                        for (int i = 0; i < matchCollection1.Count; i++)
                        {
                            string match = matchCollection1[i].ToString();
                            string key = matchCollection1[i].ToString();
                            if (TicketForPricePrintItem.AllParamTable.ContainsKey(key))
                            {
                                key = TicketForPricePrintItem.AllParamTable[key].ToString();
                            }
                            if (dataItem.ContainsKey(key) && dataItem[key] != null)
                            {
                                item.Text = item.Text.Replace(match, dataItem[key].ToString());
                            }
                            else
                            {
                                item.Text = item.Text.Replace(match, "");
                            }
                        }
                    }
                    foreach (var itemChild in dataItems)
                    {
                        // FontSize sets the multipliers: 2 doubles the width, 3 doubles the
                        // height, 4 doubles both, 5 triples both, and any other value leaves 1x1.
                        int textWidth = 1;
                        int textHeight = 1;
                        switch (itemChild.FontSize)
                        {
                            case 2: textWidth = 2; break;
                            case 3: textHeight = 2; break;
                            case 4: { textWidth = 2; textHeight = 2; } break;
                            case 5: { textWidth = 3; textHeight = 3; } break;
                        }

                        // x adds the element's own offset, the widths and gaps of the labels
                        // before this column, and the left padding. Each term is converted
                        // separately. Example: column 2, X 5, width 40, gap 2, padding 1 gives
                        // 5+40+2+1 = 48 mm before conversion. y does not depend on the column,
                        // because the labels of a row sit side by side.
                        double x = DpiUtils.MillimetersToDots((int)strPageWidth, Convert.ToDouble(itemChild.X)) +
                                 DpiUtils.MillimetersToDots((int)strPageWidth, Convert.ToDouble((Line - 1) * label50Width)) +
                                 DpiUtils.MillimetersToDots((int)strPageWidth, Convert.ToDouble(label50JuliXA * (Line - 1))) + DpiUtils.MillimetersToDots((int)strPageWidth, Convert.ToDouble(padingLeft));
                        double y = DpiUtils.MillimetersToDots((int)strPageWidth, Convert.ToDouble(itemChild.Y)) + DpiUtils.MillimetersToDots((int)strPageWidth, Convert.ToDouble(padingTop));

                        // The value comes from the row key "#BarCode#". A missing key yields null,
                        // and Convert.ToString of null is empty, so no BARCODE line is emitted.
                        if (itemChild.Name == "条码(一维码)")
                        {
                            string content = Convert.ToString(dataItem[$"#{"BarCode"}#"]);

                            string barcodeTypeTemp = barcodeType;
                            if (!string.IsNullOrEmpty(content))
                            {
                                // The length picks the format: 8 characters use the 8 setting, 13
                                // use the 13 setting, and anything else uses the general one.
                                switch (content.Length)
                                {
                                    case 8:
                                        barcodeTypeTemp = barcodeType8;
                                        break;
                                    case 13:
                                        barcodeTypeTemp = barcodeType13;
                                        break;
                                    default:
                                        barcodeTypeTemp = barcodeType;
                                        break;
                                }

                                // Rotation wraps past a full turn: an element rotation of 270 plus
                                // a printer rotation of 180 gives 450 % 360 = 90.
                                int itemRotation = itemChild.Rotation.ToInt(0);
                                itemRotation += rotation;
                                itemRotation %= 360;

                                // The fields are x, y, barcode type, height, 1 for the
                                // human-readable line, rotation, narrow width, wide width 4, and
                                // the quoted content.
                                fontone.Append($"BARCODE {x},{y},\"{barcodeTypeTemp}\",{barcodeHeight},{1},{itemRotation},{barcodeLineWidth},{4},\"{content}\"");
                                fontone.Append("\n");
                            }
                        }
                        else if (itemChild.Name == "自编码(一维码)")
                        {
                            // Same handling as the main barcode, but the value comes from the
                            // "#SubNo#" key.
                            string content = Convert.ToString(dataItem[$"#{"SubNo"}#"]);

                            string barcodeTypeTemp = barcodeType;
                            if (!string.IsNullOrEmpty(content))
                            {
                                switch (content.Length)
                                {
                                    case 8:
                                        barcodeTypeTemp = barcodeType8;
                                        break;
                                    case 13:
                                        barcodeTypeTemp = barcodeType13;
                                        break;
                                    default:
                                        barcodeTypeTemp = barcodeType;
                                        break;
                                }

                                int itemRotation = itemChild.Rotation.ToInt(0);
                                itemRotation += rotation;
                                itemRotation %= 360;

                                fontone.Append($"BARCODE {x.ToString()},{y.ToString()},\"{barcodeTypeTemp}\",{barcodeHeight.ToString()},{1},{itemRotation.ToString()},{barcodeLineWidth.ToString()},{4}").Append($",\"{content}\"");
                                fontone.Append("\n");

                            }
                        }
                        else if (itemChild.Name == "规格码(一维码)")
                        {
                            // Same handling again, with the value from the "#SpecCode#" key.
                            string content = Convert.ToString(dataItem[$"#{"SpecCode"}#"]);
                            string barcodeTypeTemp = barcodeType;
                            if (!string.IsNullOrEmpty(content))
                            {
                                switch (content.Length)
                                {
                                    case 8:
                                        barcodeTypeTemp = barcodeType8;
                                        break;
                                    case 13:
                                        barcodeTypeTemp = barcodeType13;
                                        break;
                                    default:
                                        barcodeTypeTemp = barcodeType;
                                        break;
                                }

                                int itemRotation = itemChild.Rotation.ToInt(0);
                                itemRotation += rotation;
                                itemRotation %= 360;

                                fontone.Append($"BARCODE {x.ToString()},{y.ToString()},\"{barcodeTypeTemp}\",{barcodeHeight.ToString()},{1},{itemRotation.ToString()},{barcodeLineWidth.ToString()},{4}").Append($",\"{content}\"");
                                fontone.Append("\n");

                            }
                        }
                        else if (NeedNewLinePrintItemNames.Contains(itemChild.Name) && template.Control.ProductNameNewLine)
                        {
                            //商品名称 规格名称 换行模式
                            int num = label50NumA > 1 ? label50NumA - 1 : label50NumA;
                            int maxLength = DpiUtils.GetStrNumOneRow((int)strPageWidth, Convert.ToDouble(((double)label50Width - padingLeft) / num)) - 1;


                            // The text is measured in width units, with wide characters counting
                            // 2. When it is too long it is cut into chunks, and each chunk goes on
                            // its own TEXT line.
                            if (GetPrintStringLength(itemChild.Text) > maxLength)
                            {
                                var productNames = GetStringSplit(itemChild.Text, maxLength);
                                var strdump = 0;
                                // Each wrapped line steps down 27 dots times the height
                                // multiplier; with textHeight 2 the lines are 54 dots apart.
                                var newrh = textHeight * 27;
                                foreach (var productName in productNames)
                                {
                                    fontone.Append($"TEXT {x.ToString()},{(y + (newrh * strdump)).ToString()},").Append(textFont).Append($",{0},{textWidth.ToString()},{textHeight.ToString()},");
                                    fontone.AppendLine($"\"{productName}\"");
                                    strdump++;
                                }
                            }
                            else
                            {
                                fontone.Append($"TEXT {x.ToString()},{y.ToString()},").Append(textFont).Append($",{rotation.ToString()},{textWidth.ToString()},{textHeight.ToString()},");
                                fontone.AppendLine($"\"{itemChild.Text}\"");
                            }
                        }
                        else if (NeedSplitPrintItemNames.Contains(itemChild.Name))
                        {
                            //商品名称规格名称
                            int maxLength = DpiUtils.GetStrNumOneRow((int)strPageWidth, Convert.ToDouble(((double)label50Width - padingLeft))) - 1;

                            if (GetPrintStringLength(itemChild.Text) > maxLength)
                            {
                                // Only the first chunk is emitted, so over-long text is cut to one
                                // row; strdump stays 0, so y is unchanged.
                                var productNames = GetStringSplit(itemChild.Text, maxLength);
                                var strdump = 0;
                                var newrh = textHeight * 27;
                                fontone.Append($"TEXT {x.ToString()},{(y + (newrh * strdump)).ToString()},").Append(textFont).Append($",{0},{textWidth.ToString()},{textHeight.ToString()},");
                                fontone.AppendLine($"\"{productNames[0]}\"");
                            }
                            else
                            {
                                fontone.Append($"TEXT {x.ToString()},{y.ToString()},").Append(textFont).Append($",{rotation.ToString()},{textWidth.ToString()},{textHeight.ToString()},");
                                fontone.AppendLine($"\"{itemChild.Text}\"");
                            }
                        }
                        else
                        {
                            // Any other element is printed as one TEXT line with the printer
                            // rotation, without measuring or wrapping.
                            fontone.Append($"TEXT {x.ToString()},{y.ToString()},").Append(textFont).Append($",{rotation.ToString()},{textWidth.ToString()},{textHeight.ToString()},");
                            fontone.Append($"\"{itemChild.Text}\"");
                            fontone.Append("\n");
                        }
                    }

                    // A row is flushed when it has LabelColumnNum labels or when the current row
                    // is the list's last entry. The test compares Hashtable references, so it is
                    // true for any position holding that same instance. Example: 5 rows with 2
                    // columns give jobs of 2, 2 and 1 labels.
                    if (Line == label50NumA || dataItem == dataList[dataList.Count - 1])
                    {
                        StringBuilder jobSb = new StringBuilder();
                        jobSb.Append(boxTemplateBuilder);
                        jobSb.Append(fontone);
                        jobSb.Append(twoJob);

                        List<PrintContent> ptemp = new List<PrintContent>();
                        PrintContent p = new PrintContent();
                        p.Content = jobSb;
                        p.Format = RowFormat.None;
                        ptemp.Add(p);
                        printTasks.Add(new Tuple<TicketForPricePrintItem.PriceTicketPrinterObject, List<PrintContent>>(printer, ptemp));
                        // The label commands are cleared and the column counter reset, so the next
                        // row starts at column 1 with an empty body.
                        fontone.Clear();
                        Line = 1;
                    }
                    else
                    {
                        Line++;
                    }
                }
            }
            catch (Exception exc)
            {
                // A failure stops the loop, and the jobs completed before it are still returned.
                LogUtil.Error(exc, "指令打印异常");
            }
            return printTasks;
        }
        /// <summary>
        /// 计算字符串的长度 一个汉字长度为2
        /// </summary>
        /// <param name="str">要计算的字符串</param>
        /// <returns>字符串的长度</returns>
        private static int GetPrintStringLength(string str)
        {
            // Each character in the range U+0391 to U+FFE5 counts 2, every other character counts
            // 1, and null counts 0. Example: "可乐500ml" measures 2+2+5 = 9.
            int strlen = 0;
            str = str == null ? "" : str;
            string chineseRegex = "^[\\u0391-\\uFFE5]+$";
            for (int i = 0; i < str.Length; i++)
            {
                bool isMatch = Regex.IsMatch(str[i].ToString(), chineseRegex);
                if (isMatch)
                {
                    strlen += 2;
                }
                else
                {
                    strlen += 1;
                }
            }
            return strlen;
        }

        /// <summary>
        /// 根据指定长度截取字符串，返回一个字符串数组
        /// </summary>
        /// <param name="str"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        private static List<string> GetStringSplit(string str, int maxLength)
        {
            // Takes chunks from the current index until the end of the string is reached. Example:
            // "可乐500ml" with maxLength 4 gives "可乐", "500m", "l". Each chunk holds at least one
            // character while text remains, so the loop always ends.
            var stringList = new List<string>();
            var index = 0;
            while (true)
            {

                var strLength = GetCompleteStringLength(str, index, maxLength);
                stringList.Add(str.Substring(index, strLength));
                if ((index + strLength) >= str.Length)
                    break;
                else
                    index = index + strLength;
            }
            return stringList;
        }

        /// <summary>
        /// 计算字符串的长度 一个汉字长度为2
        /// </summary>
        /// <param name="str">要计算的字符串</param>
        /// <param name="len">要计算长度</param>
        /// <returns>实际的字符串长度</returns>
        private static int GetCompleteStringLength(string str, int start, int length)
        {
            // Returns how many characters from start fit within length width units. A wide
            // character that would pass the limit is left for the next chunk: with limit 5, "ab可乐"
            // returns 3 ("ab可", width 4).
            int strlen = 0;
            str = str == null ? "" : str;
            // If start is past the end, the whole string is measured instead; GetStringSplit never
            // passes such an index.
            if (str.Length >= start)
            {
                str = str.Substring(start);
            }
            string chineseRegex = "^[\\u0391-\\uFFE5]+$";
            for (int i = 0; i < str.Length; i++)
            {
                // A limit of 0 or less breaks at once and returns the whole remainder, so the text
                // becomes one chunk.
                if (strlen >= length)
                {
                    break;
                }
                bool isMatch = Regex.IsMatch(str[i].ToString(), chineseRegex);
                if (isMatch)
                {
                    if (strlen + 2 > length)
                    {
                        // Returning at least 1 makes sure something is taken: with limit 1, a wide
                        // character first in the text is returned alone, even though it measures
                        // 2.
                        return Math.Max(i, 1);
                    }
                    else
                    {
                        strlen += 2;
                    }
                }
                else
                {
                    strlen += 1;
                }
                if (strlen == length)
                {
                    return i + 1;
                }
            }
            return str.Length;
        }

        /// <summary>
        /// Maps a ZXing format to the barcode type name used in the TSC BARCODE command; any format
        /// not listed, such as QR_CODE, becomes "128".
        /// </summary>
        private static string Convert2TscBarcode(ZXing.BarcodeFormat barcodeFormatVal)
        {
            string barcodeType = "128";
            switch (barcodeFormatVal)
            {
                case ZXing.BarcodeFormat.CODE_128:
                    barcodeType = "128"; break;
                case ZXing.BarcodeFormat.CODE_39:
                    barcodeType = "39"; break;
                case ZXing.BarcodeFormat.CODABAR:
                    barcodeType = "CODA"; break;
                case ZXing.BarcodeFormat.CODE_93:
                    barcodeType = "93"; break;
                case ZXing.BarcodeFormat.EAN_13:
                    barcodeType = "EAN13"; break;
                case ZXing.BarcodeFormat.EAN_8:
                    barcodeType = "EAN8"; break;
                case ZXing.BarcodeFormat.UPC_A:
                    barcodeType = "UPCA"; break;
                case ZXing.BarcodeFormat.UPC_E:
                    barcodeType = "UPCE"; break;
            }
            return barcodeType;
        }
        #endregion
    }
}
