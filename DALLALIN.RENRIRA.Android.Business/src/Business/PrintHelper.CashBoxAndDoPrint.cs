/*
 * Builds the variable sets for Plus-member recharge and card-exchange tickets, prints checkout,
 * card-exchange, shift and test tickets, and opens a cash drawer through a receipt printer. The
 * public print methods share one path: GetPrinterTicket returns the configured ticket entries, and
 * each entry with copies set becomes a printer object via ConvertPrinterObject. For every copy the
 * method builds variables or content and passes them to PrintTicket. PrintTicket picks given
 * content or a cached template, and DoPrint parses it and sends it through
 * PrinterUtils.PrintContent. OpenCashBox reads BusinessDataCache global config, finds the printer
 * by Id and hands off to OpenCashBoxByPrinter, which sends raw ESC/POS bytes. PrintCheckoutTicket
 * opens the drawer before checking the ticket print switch, so the drawer can open even when
 * ticket printing is off.
 */
using NLog.Filters;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System.Security.Cryptography;
using System.Text;
using static DALLALIN.RENRIRA.Android.Business.BusinessConsts;
namespace DALLALIN.RENRIRA.Android.Business
{


    public static partial class PrintHelper
    {
        /// <summary>
        /// 生成Plus会员充值单打印变量
        /// &lt;param name="tradeNo">充值的订单编号&lt;/param>
        /// &lt;param name="response">充值订单信息&lt;/param>
        /// &lt;param name="scheme">充值方案信息&lt;/param>
        /// &lt;param name="member">会员信息&lt;/param>
        /// &lt;returns>&lt;/returns>
        /// </summary>
        private static List<VariableValue> BuilderPlusRechargeTicketVariable(string tradeNo, PlusMemberRechargeOrder response, PlusMemberRechargeScheme scheme, Member member)
        {
            // Returns two data sources: "默认数据源", a JSON dictionary of single values, and "赠送优惠券",
            // a JSON list of rows, one per gift coupon or package name with its count.
            List<VariableValue> variables = new List<VariableValue>();

            var dataSource = new VariableValue();
            dataSource.Key = "默认数据源";
            dataSource.DataType = DataType.Simple;//简单类型文本模式
                                                  //基本打印变量
            Dictionary<string, string> variableValue = new Dictionary<string, string>();
            // Dictionary.Add throws ArgumentException on a repeated key, so each key here must be
            // added only once; the pay-name key further down is set through the indexer instead.
            variableValue.Add("@门店名称@", BusinessConsts.Store.PrintName);
            variableValue.Add("@门店编码@", BusinessConsts.StoreNo);
            variableValue.Add("@收银员编码@", BusinessConsts.WorkerNo);
            variableValue.Add("@收银员名称@", BusinessConsts.WorkerName);
            variableValue.Add("@POS编码@", BusinessConsts.PosNo);
            variableValue.Add("@充值单号@", tradeNo);
            // Card number and mobile come from the recharge response, not from the member
            // argument; only the balance and Plus end date below use the member.
            variableValue.Add("@会员卡号@", MemberBusiness.Instance.GetMemberCardNoShow(response.CardFaceNo, response.MemberNo, response.MemberMobileNo));
            variableValue.Add("@手机号码@", MemberBusiness.Instance.GetMemberMobileShow(response.MemberMobileNo));
            variableValue.Add("@打印时间@", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            variableValue.Add("@会员姓名@", MemberBusiness.Instance.GetMemberNameShow(response.MemberName));

            // The new Plus end date counts EffectiveDay from today when the member has no stored
            // end date, and otherwise extends the stored end date. Example: EffectiveDay 30 with
            // no stored date gives today + 30 days; with a stored end date, that date + 30 days.
            string endDate = null;
            if(member.PlusEndDateStr == null)
            {
                endDate = DateTime.Now.AddDays(scheme.EffectiveDay).ToString("yyyy-MM-dd");
            }else
            {
                // Convert.ToDateTime throws FormatException on text it cannot parse; nothing here
                // catches it, so the exception reaches the caller of this builder.
                endDate = Convert.ToDateTime(member.PlusEndDateStr).AddDays(scheme.EffectiveDay).ToString("yyyy-MM-dd");
            }
            variableValue.Add("@plus会员到期时间@", endDate);

            // Pay names are joined with commas in payment order: pays "现金" then "微信" give "现金,微信".
            // With an empty Pays list the key is never added, so the template receives no @支付方式@
            // value.
            foreach (PlusMemberRechargePays pay in response.Pays)
            {
                variableValue["@支付方式@"] = variableValue.TryGetValue("@支付方式@", out var payNames) ? payNames + "," + pay.Name : pay.Name;
            }
            variableValue.Add("@支付项目@", scheme.DetailName);
            // @支付金额@ and @实收金额@ are both filled from PaidAmount, so the two always print the same
            // figure.
            variableValue.Add("@支付金额@", StringUtils.GetString(response.PaidAmount));
            variableValue.Add("@应收金额@", StringUtils.GetString(response.ReceivableAmount));//yqk

            variableValue.Add("@实收金额@", StringUtils.GetString(response.PaidAmount));//ssje
            variableValue.Add("@优惠金额@", StringUtils.GetString(response.DiscountAmount));

            // The remaining balance is read from the member object passed in, while remaining
            // points come from the response's AftPoint.
            variableValue.Add("@会员剩余金额@", StringUtils.GetString(member.TotalAmount));
            variableValue.Add("@会员剩余积分@", StringUtils.GetString(response.AftPoint));

            // The flag is "false" only when all four coupon switches are 0; any other value gives
            // "true". The list sections below, however, run only on a value of exactly 1.
            if (scheme.IsCoupon == 0 && scheme.IsCouponPackage == 0 && scheme.IsCouponFixed == 0 && scheme.IsCouponPackageFixed == 0)
            {
                variableValue.Add("@是否打印优惠券@", "false");
            }
            else
            {
                variableValue.Add("@是否打印优惠券@", "true");
            }


            dataSource.Value = JsonUtils.Serialize(variableValue);
            variables.Add(dataSource);

            //列表变量
            var couponList = new VariableValue();
            couponList.Key = "赠送优惠券";
            couponList.DataType = DataType.List;
            var serviceItemList = new List<Dictionary<string, string>>();

            if (scheme.IsCoupon == 1)//电子券
            {
                // GroupBy on CouponName turns repeated gifts into one row with a count. Example:
                // three gifts named A and one named B give rows (A, 3) and (B, 1), in order of
                // first appearance.
                var giftCouponGroups = scheme.GiftCoupon.GroupBy(x => x.CouponName);
                foreach (var group in giftCouponGroups)
                {
                    string couponType = group.Key;
                    int couponNum = group.Count();
                    Dictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("@优惠券类型@", couponType);
                    values.Add("@优惠券数量@", couponNum.ToString());
                    values.Add("@是否打印优惠券@", "true");
                    serviceItemList.Add(values);
                }
            }
          

            if (scheme.IsCouponPackage == 1)//电子券包
            {
                // First one row per package name with the number of packages of that name, then
                // rows for the coupons inside each package.
                var giftCouponPackageGroups = scheme.GiftCouponPackage.GroupBy(x => x.PackageName);
                foreach (var packageGroup in giftCouponPackageGroups)//券包数量
                {
                    string couponType = packageGroup.Key;
                    int couponNum = packageGroup.Count();
                    Dictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("@优惠券类型@", couponType);
                    values.Add("@优惠券数量@", couponNum.ToString());
                    values.Add("@是否打印优惠券@", "true");
                    serviceItemList.Add(values);
                }
                // This loop goes over every package, not over the name groups. Two packages with
                // the same name therefore give one package row with count 2, plus a separate set
                // of coupon rows for each package, so the same coupon name can appear more than
                // once.
                foreach (var packageGroup in scheme.GiftCouponPackage)// 券包下的优惠券
                {
                    var couponGroups = packageGroup.Details.GroupBy(x => x.CouponName);
                    foreach (var group in couponGroups)
                    {
                        string couponType = group.Key;
                        int couponNum = group.Count();
                        Dictionary<string, string> values = new Dictionary<string, string>();
                        values.Add("@优惠券类型@", couponType);
                        values.Add("@优惠券数量@", couponNum.ToString());
                        values.Add("@是否打印优惠券@", "true");
                        serviceItemList.Add(values);
                    }
                }
            }
            //加载固定优惠券类型
            if (scheme.IsCouponFixed == 1)
            {
                // Fixed coupons are grouped by CouponName in the same way as the electronic
                // coupons above, and their rows are appended after them.
                var giftCouponGroups = scheme.GiftCouponFixed.GroupBy(x => x.CouponName);
                foreach (var group in giftCouponGroups)
                {
                    string couponType = group.Key;
                    int couponNum = group.Count();
                    Dictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("@优惠券类型@", couponType);
                    values.Add("@优惠券数量@", couponNum.ToString());
                    values.Add("@是否打印优惠券@", "true");
                  
                    serviceItemList.Add(values);
                }
            }
            if (scheme.IsCouponPackageFixed == 1)
            {
                // Fixed packages follow the same two-step pattern as the electronic packages:
                // package-name rows first, then coupon rows per package.
                var giftCouponPackageGroups = scheme.GiftCouponPackageFixed.GroupBy(x => x.PackageName);
                foreach (var packageGroup in giftCouponPackageGroups)//券包数量
                {
                    string couponType = packageGroup.Key;
                    int couponNum = packageGroup.Count();
                    Dictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("@优惠券类型@", couponType);
                    values.Add("@优惠券数量@", couponNum.ToString());
                    values.Add("@是否打印优惠券@", "true");
                    serviceItemList.Add(values);
                }
                foreach (var packageGroup in scheme.GiftCouponPackageFixed)
                {
                    var couponGroups = packageGroup.Details.GroupBy(x => x.CouponName);
                    foreach (var group in couponGroups)
                    {
                        string couponType = group.Key;
                        int couponNum = group.Count();
                        Dictionary<string, string> values = new Dictionary<string, string>();
                        values.Add("@优惠券类型@", couponType);
                        values.Add("@优惠券数量@", couponNum.ToString());
                        values.Add("@是否打印优惠券@", "true");
                        serviceItemList.Add(values);
                    }
                }
            }

            // When no coupon switch is on, the list gets one row holding only the "false" flag, so
            // it is never serialized empty.
            if (scheme.IsCoupon == 0 && scheme.IsCouponPackage == 0 && scheme.IsCouponFixed == 0 && scheme.IsCouponPackageFixed == 0)
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                values.Add("@是否打印优惠券@", "false");
                serviceItemList.Add(values);
            }

            // Serialized after all four sections have run, so row order is electronic coupons,
            // electronic packages, fixed coupons, fixed packages.
            couponList.Value = JsonUtils.Serialize(serviceItemList);
            variables.Add(couponList);

            return variables;
        }



        /// <summary>
        /// 打印会员卡换卡
        //单据
        /// </summary>
        /// <param name="member">会员信息</param>
        /// <param name="newCardNo">新会员卡号</param>
        /// <returns></returns>
        public static async Task PrintVipCardExchange(PrintTicketEnum ticket,
            Member member, string newCardNo, string totalAmount)
        {
            // Any exception, including one thrown while building variables, is logged and not
            // rethrown, so callers cannot see a failed print.
            try
            {
                //收银小票、销售小票、扎帐小票…
                var tickets = PrintHelper.GetPrinterTicket(ticket);
                if (tickets != null && tickets.Count > 0)
                {
                    foreach (var ticketItem in tickets)
                    {
                        // Only a copy count of exactly 0 logs a warning; a negative count also
                        // prints nothing, because the loop below runs zero times.
                        if (ticketItem.Copies == 0)
                        {
                            LogUtil.Warn($"会员卡换卡打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        var pobject = PrintHelper.ConvertPrinterObject(ticketItem);
                        //份数
                        for (int i = 0; i < ticketItem.Copies; i++)
                        {
                            // Variables are rebuilt for each copy, so @打印时间@ carries the moment
                            // each copy is built.
                            var args = BuilderVipCardExchangeVariable(member, newCardNo, totalAmount);
                            // PrintTicket's return value is discarded; a missing template or a
                            // print error only shows up in the log.
                            await PrintHelper.PrintTicket(ticket, pobject, args, null);
                            // Delay is in seconds (×1000 for milliseconds). Thread.Sleep blocks
                            // the current thread after every copy, the last one included; a Delay
                            // of 2 with 3 copies adds 6 seconds.
                            Thread.Sleep(ticketItem.PrinterItem.Delay * 1000);
                        }

                    }
                }
                else
                {
                    LogUtil.Warn($"会员卡换卡打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印会员卡换卡发生异常");
            }
        }

        /// <summary>
        /// 会员卡换卡变量参数
        /// </summary>
        /// <param name="member"></param>
        /// <param name="newCardNo"></param>
        /// <returns></returns>
        private static List<VariableValue> BuilderVipCardExchangeVariable(Member member, string newCardNo, string totalAmount)
        {
            List<VariableValue> variables = new List<VariableValue>();

            var dataSource = new VariableValue();
            dataSource.Key = "默认数据源";
            dataSource.DataType = DataType.Simple;//简单类型文本模式
                                                  //基本打印变量
            Dictionary<string, string> variableValue = new Dictionary<string, string>();
            variableValue.Add("@门店名称@", BusinessConsts.Store.PrintName);
            variableValue.Add("@门店编码@", BusinessConsts.StoreNo);
            // Cashier number and name come from BusinessConsts.Worker here, while the recharge
            // builder reads WorkerNo and WorkerName.
            variableValue.Add("@收银员编码@", BusinessConsts.Worker.No);
            variableValue.Add("@收银员名称@", BusinessConsts.Worker.Name);
            variableValue.Add("@POS编码@", BusinessConsts.PosNo);
            // @会员号@ and @会员旧卡号@ are built from the same DefaultCard values and the mobile number,
            // so both print the card that DefaultCard holds when this runs.
            variableValue.Add("@会员号@", MemberBusiness.Instance.GetMemberCardNoShow(member.DefaultCard.CardFaceNo, member.DefaultCard.CardNo, member.Mobile));
            variableValue.Add("@打印时间@", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            variableValue.Add("@会员姓名@", member.Name);
            variableValue.Add("@会员旧卡号@", MemberBusiness.Instance.GetMemberCardNoShow(member.DefaultCard.CardFaceNo, member.DefaultCard.CardNo, member.Mobile));
            variableValue.Add("@会员新卡号@", newCardNo);

            // The balance is printed exactly as the caller formatted it; no number formatting
            // happens here.
            variableValue.Add("@卡内余额@", totalAmount);


            dataSource.Value = JsonUtils.Serialize(variableValue);
            variables.Add(dataSource);

            return variables;
        }

        /// <summary>
        /// 打印本地数据库生成的小票
        //结账小票
        /// </summary>
        /// <param name="ticket"></param>
        /// <param name="pcontent"></param>
        /// <returns></returns>
        public static async Task<Tuple<bool, string>> PrintTestTicket(PrintTicketEnum ticket, List<PrintContent> pcontent)
        {
            Tuple<bool, string> result = null;
            try
            {
                // Only the first configured ticket entry is used. Its copy count and delay are
                // ignored, and the content goes straight to DoPrint without a template.
                var tickets = PrintHelper.GetPrinterTicket(ticket);
                if (tickets != null && tickets.Count > 0)
                {
                    result = await PrintHelper.DoPrint(ConvertPrinterObject(tickets.First()), pcontent);
                }
                else
                {
                    LogUtil.Warn($"结账单打印机没有配置，忽略本次打印");
                    // Both the "no printer" case and the exception case return false with a
                    // message the caller can show, unlike the other print methods, which only log.
                    result = new Tuple<bool, string>(false, "结账单打印机没有配置");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印结账单发生异常");
                result = new Tuple<bool, string>(false, "打印结账单发生异常");
            }
            return result;
        }

        /// <summary>
        /// 打开钱箱
        //开钱箱打印维护
        /// </summary>
        /// <param name="orderObject"></param>
        /// <returns></returns>
        public static async Task<Tuple<bool, string>> OpenCashBox(OrderObject orderObject = null)
        {
            // Each configuration problem is logged as an error and returned as (false, message);
            // success and failure of the actual print come from OpenCashBoxByPrinter.
            try
            {
                //钱箱开关
                var cashboxEnable = BusinessDataCache.Cache.GlobalConfigBoolValue("cashboxEnable", false);
                if (!cashboxEnable)
                {
                    var msg = $"未开启钱箱配置";
                    LogUtil.Error(msg);
                    return new Tuple<bool, string>(false, msg);
                }

                var cashboxValue = BusinessDataCache.Cache.GlobalConfigStringValue("cashboxParameter");
                if (string.IsNullOrEmpty(cashboxValue))
                {
                    var msg = $"启用钱箱，但未配置钱箱";
                    LogUtil.Error(msg);
                    return new Tuple<bool, string>(false, msg);
                }

                // If the stored text deserializes to null, reading Device throws; the catch below
                // turns that into the general "打开钱箱发生异常" result.
                var cashbox = JsonUtils.Deserialize<CashBoxParam>(cashboxValue);
                var device = cashbox.Device;//设备ID
                // ConnectType is stored as a number and cast to the enum; any value without a case
                // lands in default and is reported as unsupported.
                var connectType = (CashBoxConnectTypeEnum)cashbox.ConnectType;
                switch (connectType)
                {
                    case CashBoxConnectTypeEnum.Printer:
                        if (string.IsNullOrEmpty(device))
                        {
                            var msg = $"设置通过收银打印机连接，但未选择打印设备";
                            LogUtil.Error(msg);
                            return new Tuple<bool, string>(false, msg);
                        }
                        var printers = BusinessDataCache.Cache.PrinterItems;
                        if (printers == null || printers.Count == 0)
                        {
                            var msg = $"设置通过收银打印机连接，但未配置对应打印机";
                            LogUtil.Error(msg);
                            return new Tuple<bool, string>(false, msg);
                        }
                        // The device field must equal a cached printer's Id exactly; the first
                        // match is used.
                        var printer = printers.FirstOrDefault(x => x.Id == device);
                        if (printer == null)
                        {
                            var msg = $"设置通过收银打印机连接，但找不到对应打印机";
                            LogUtil.Error(msg);
                            return new Tuple<bool, string>(false, msg);
                        }
                        return await OpenCashBoxByPrinter(printer, orderObject);
                    // The Cashbox connect type and unknown types return false without writing a
                    // log entry.
                    case CashBoxConnectTypeEnum.Cashbox:
                        var msg0 = $"暂未支持该种钱箱配置";
                        return new Tuple<bool, string>(false, msg0);
                    default:
                        var msg1 = $"暂未支持该种钱箱配置";
                        return new Tuple<bool, string>(false, msg1);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打开钱箱发生异常");
                return new Tuple<bool, string>(false, "打开钱箱发生异常");
            }
        }

        /// <summary>
        /// 通过打印机打开钱箱
        /// </summary>
        /// <param name="printer"></param>
        /// <returns></returns>
        public static Task<Tuple<bool, string>> OpenCashBoxByPrinter(PrinterItem printer, OrderObject orderObject = null)
        {
            // The initialize command always goes first, so the printer receives at least this
            // command even when the drawer is not opened.
            List<PrintContent> pcontent = new List<PrintContent>();

            var pobject = ConvertPrinterObject(printer, true);
            var command = pobject.EscPosCommand;

            //通过打印机打开钱箱 USB方式和串口方式
            var content = new PrintContent();
            content.Format = RowFormat.Line;
            content.Content = new StringBuilder().Append(ParseEscPosCommand(command.InitCommand));

            pcontent.Add(content);

            // needOpenBox is true when no order is given, when PayTypes is null, or when the order
            // has no pays. Otherwise it is true only if some pay's No matches a pay type with
            // MoneyBoxFlag 1. Example: types 01 (flag 1) and 02 (flag 0); pays [02] give false,
            // pays [02, 01] give true.
            var needOpenBox = false;
            if (orderObject != null)
            {
                if (BusinessDataCache.Cache.PayTypes != null && orderObject.Pays.Count > 0)
                {
                    Dictionary<string, object> _nonBoxTypes = new();
                    var paytypes = BusinessDataCache.Cache.PayTypes;
                    foreach (var type in paytypes)
                    {
                        if (type.MoneyBoxFlag == 1)
                        {
                            // Add throws if two flagged pay types share a No; the exception
                            // propagates here and is caught in OpenCashBox when called from there.
                            _nonBoxTypes.Add(type.No, type);
                        }
                    }
                    foreach (var pay in orderObject.Pays)
                    {
                        if (_nonBoxTypes.ContainsKey(pay.No))
                        {
                            needOpenBox = true; //支持非现金开钱箱
                            break;
                        }
                    }
                }
                else
                {
                    needOpenBox = true;
                }
            }
            else
            {
                needOpenBox = true;
            }

            // The drawer command is added only when the printer's OpenCashbox setting and the
            // payment check above both allow it.
            if (pobject.OpenCashbox && needOpenBox)
            {
                //v2.28.6 修改输入口令,切换到统一格式 "动作指令,获取设备状态的指令"
                var cashboxCommand = ParseEscPosCommand(command.CashboxCommand);
                //开钱箱
                var contentCashbox = new PrintContent();
                contentCashbox.Format = RowFormat.Line;
                contentCashbox.Content = new StringBuilder().Append(cashboxCommand);
                pcontent.Add(contentCashbox);

                // The log text includes the raw command characters. LogBusiness stores this entry
                // locally as an OperatorCashbox action.
                var context = $"门店:{Store.Name},[{BusinessConsts.Worker.Name}]执行了[开钱箱]操作{cashboxCommand}";
                //这里保存日志到本地 pc端获取拉取日志
                LogBusiness.Instance.Write(LogAction.OperatorCashbox, ModuleKeyCode.OpenMoneyBoxButton, context);
            }

            // The task is returned without awaiting, so exceptions raised while printing surface
            // to whoever awaits it.
            return PrinterUtils.PrintContent(pobject, pcontent);
        }

        /// <summary>
        /// 转换不可见字符
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private static string ParseEscPosCommand(string command)
        {
            // Turns a comma-separated list of decimal byte values into a string, one character per
            // byte. Example: "1, 2,3" gives bytes 1, 2 and 3; spaces around values are trimmed.
            var args = command.Split(',');
            List<byte> bytes = new List<byte>();
            foreach (var arg in args)
            {
                // Convert.ToByte throws FormatException on text that is not a number, including an
                // empty command (Split yields one empty entry), and OverflowException on values
                // outside 0–255. A null command throws NullReferenceException.
                bytes.Add(Convert.ToByte(arg.Trim()));
            }
            // Values 0–127 map one-to-one to characters. Higher values go through
            // Encoding.Default, which on .NET Core and later is UTF-8.
            return System.Text.Encoding.Default.GetString(bytes.ToArray());
        }
        /// <summary>
        /// 打印结账小票
        //结账小票
        /// </summary>
        /// <param name="orderObject"></param>
        /// <returns></returns>
        public static async Task PrintCheckoutTicket(PrintTicketEnum ticket, OrderObject orderObject)
        {
            try
            {
                var tickets = PrintHelper.GetPrinterTicket(ticket);
                if (tickets != null && tickets.Count > 0)
                {
                    // The drawer opens only on a first print, never on a reprint, and only when a
                    // checkout printer is configured. OpenCashBox's result is ignored here.
                    if (!orderObject.RePrint)
                    {
                        await OpenCashBox(orderObject);
                    }
                    //小票打印开关
                    var ticketPrintEnable = BusinessDataCache.Cache.GlobalConfigBoolValue("ticketPrintEnable", true);
                    if (!ticketPrintEnable)
                    {
                        LogUtil.Info($"打印销售单开关关闭，忽略本次打印");
                        return;
                    }

                    foreach (var ticketItem in tickets)
                    {
                        // A zero copy count skips that printer but lets the loop continue with the
                        // other configured printers.
                        if (ticketItem.Copies == 0)
                        {
                            LogUtil.Warn($"结账单打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        var pobject = PrintHelper.ConvertPrinterObject(ticketItem);
                        //份数
                        for (int i = 0; i < ticketItem.Copies; i++)
                        {
                            // The content is rebuilt for each copy and always uses the 结账单
                            // layout, whatever ticket was requested. A null result skips that copy
                            // without the delay.
                            var content = await GetPrintContents(orderObject, PrintTicketEnum.结账单, pobject);
                            if (content == null)
                            {
                                LogUtil.Warn("没有设置打印模板");
                            }
                            else
                            {
                                // The prepared content is passed, so PrintTicket skips the
                                // template lookup; args are null and TradeNo is only used in log
                                // messages.
                                await PrintHelper.PrintTicket(ticket, pobject, null, orderObject.TradeNo, content);

                                Thread.Sleep(ticketItem.PrinterItem.Delay * 1000);
                            }

                        }
                    }
                }
                else
                {
                    LogUtil.Warn($"结账单打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印结账单发生异常");
            }
        }

        /// <summary>
        /// 指定打印单据
        /// </summary>
        /// <param name="ticket"></param>
        /// <param name="pobject"></param>
        /// <param name="args"></param>
        /// <param name="busNo"></param>
        /// <param name="printContents"></param>
        /// <returns></returns>
        private static async Task<bool> PrintTicket(PrintTicketEnum ticket, PrinterObject pobject,
            List<VariableValue> args, string busNo = null, List<PrintContent> printContents = null)
        {
            // Returns true only when an exception was caught. A successful print and a missing
            // template both return false, and DoPrint's own result is discarded.
            bool isException = false;
            try
            {
                DesignerSurface surface = null;
                //优先使用设置的打印内容
                if (printContents != null)
                {
                    // An empty surface is created because DoPrint prints nothing when the surface
                    // is null. With no DataSource set, the template parse is skipped and the given
                    // content is used.
                    surface = new DesignerSurface();
                    await DoPrint(pobject, args, surface, printContents);
                }
                else
                {

                    // The template is looked up in the config cache by ticket name and page width.
                    // Example: ticket 交班单 at width 80 looks for "交班单_通用模版_80".
                    var printId = $"{ticket}_通用模版_{pobject.PageWidth}";
                    var printContent = BusinessDataCache.Cache.GetConfigStringValue(printId);
                    if (!string.IsNullOrWhiteSpace(printContent))
                    {
                        surface = JSON.Deserialize<DesignerSurface>(printContent);
                        await DoPrint(pobject, args, surface, null);
                    }
                    else
                    {
                        LogUtil.Warn($"{ticket.ToString()}<{busNo}>没有打印,原因:没有找到模板");
                    }
                }
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, $"打印单据<{ticket.ToString()}>信息异常");
            }
            return isException;
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="pobject"></param>
        /// <param name="pcontent"></param>
        /// <returns></returns>
        public static async Task<Tuple<bool, string>> DoPrint(PrinterObject pobject, List<PrintContent> pcontent)
        {
            // The result starts as success, so for the brand that is skipped below, (true, null)
            // is returned without anything being sent.
            Tuple<bool, string> printResult = new Tuple<bool, string>(true, null);

            //设定了301的新打印接口 不走这里--走服务器接口
            if (pobject.BrandName == "托利多iSmart或FreshWayPC秤")
            {

            }
            else
            {
                // The raw content is laid out for this printer before it is sent.
                pcontent = new PrinterTemplate().Parse(pobject, pcontent, 0, 0);
                //全部以表格模式打印
                printResult = await PrinterUtils.PrintContent(pobject, pcontent);
            }
            return printResult;
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="pobject">打印机对象</param>
        /// <param name="args">模板TAG打印数据源</param>
        /// <param name="surface">打印模板</param>
        /// <param name="printContents">设置的打印内容</param>
        /// <returns></returns>
        public static async Task<Tuple<bool, string>> DoPrint(PrinterObject pobject,
            List<VariableValue> args, DesignerSurface surface, List<PrintContent> printContents = null)
        {
            // Returns (false, null) only when there is no surface. Otherwise the result comes from
            // PrinterUtils.PrintContent, or stays (true, null) for the skipped brand.
            Tuple<bool, string> printResult = new Tuple<bool, string>(true, null);
            if (surface != null)
            {
                PrinterTemplate reportTemplate = null;
                // The template is bound to the variables only when the surface declares a data
                // source.
                if (surface.DataSource != null)
                {
                    reportTemplate = surface.Parse(args);
                }

                List<PrintContent> pcontent = null;

                //设定了301的新打印接口 不走这里--走服务器接口
                if (pobject.BrandName == "托利多iSmart或FreshWayPC秤")
                {
                    // For this brand the content is still built, which runs the parsing, but the
                    // list is cleared right after, so nothing is sent to the printer.
                    if (printContents != null)
                    {
                        pcontent = new PrinterTemplate().Parse2TextContent2(pobject, printContents, 0, 0);
                    }
                    else
                    {
                        pcontent = reportTemplate.Parse2TextContent(pobject, args, 0, 0);
                    }

                    //不做接口拼装打印 直接发文件
                    pcontent.Clear();
                }
                else
                {
                    // Given content takes priority over the template; ParseEx lays out the
                    // template together with its variables.
                    if (printContents != null)
                    {
                        pcontent = new PrinterTemplate().Parse(pobject, printContents, 0, 0);
                    }
                    else
                    { 
                        pcontent = reportTemplate.ParseEx(pobject, args);
                    }
                    //全部以表格模式打印
                    printResult = await PrinterUtils.PrintContent(pobject, pcontent);
                }
            }
            else
            {
                printResult = new Tuple<bool, string>(false, null);
            }
            return printResult;
        }



        /// <summary>
        /// 打印交班小票
        /// </summary>
        /// <param name="title"></param>
        /// <param name="shiftOrder"></param>
        /// <returns></returns>
        public static async Task<bool> PrintShiftTicket(string title, ShiftOverTicket shiftOrder)
        {
            // Unlike the other print methods, this one rethrows after logging, so callers must
            // handle exceptions themselves.
            var ticket = PrintTicketEnum.交班单;
            // Holds PrintTicket's exception flag from the last copy printed, so true means that
            // copy threw. It stays false when no printer is configured.
            bool result = false;
            try
            {
                //获取设置要打印的打印机
                var tickets = PrintHelper.GetPrinterTicket(ticket);
                if (tickets != null && tickets.Count > 0)
                {
                    foreach (var ticketItem in tickets)
                    {
                        if (ticketItem.Copies == 0)
                        {
                            LogUtil.Warn($"寄存单打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        var pobject = PrintHelper.ConvertPrinterObject(ticketItem);
                        //份数
                        for (int i = 0; i < ticketItem.Copies; i++)
                        {
                            // Variables are rebuilt for each copy, and there is no delay between
                            // copies here, unlike the checkout and card-exchange paths.
                            var args = BuilderShiftTicketVariable(shiftOrder, title, pobject);
                            result = await PrintHelper.PrintTicket(ticket, pobject, args, shiftOrder.No);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn($"交班单打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印交班单发生异常");
                throw;
            }
            return result;
        }

    }

}
