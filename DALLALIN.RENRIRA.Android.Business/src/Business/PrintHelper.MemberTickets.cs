/*
 * Builds the template data for member-related receipts and sends them to the configured printers.
 * The receipts cover card recharge, time recharge, card error correction, counted consumption,
 * gift exchange, card refund and Plus membership purchase. Each public print method asks
 * GetPrinterTicket for the printers set up for the ticket type. For every printer with copies, it
 * converts the printer once, then builds fresh variables and awaits PrintTicket for each copy,
 * pausing for the printer's configured delay. Each builder returns a list of VariableValue: a
 * "默认数据源" simple source holding one JSON object of @-wrapped placeholders, plus named list sources
 * holding JSON arrays of row dictionaries.
 */
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static DALLALIN.RENRIRA.Android.Business.BusinessPublics;

namespace DALLALIN.RENRIRA.Android.Business
{
    public static partial class PrintHelper
    {
        #region 会员时长充值单
        /// <summary>
        /// 生成会员时长充值单
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static List<VariableValue> BuilderVipTimeRechargeTicketVariable(MemberTimesRechargeOrder response)
        {
            // Produces only the simple data source for the time-recharge ticket. Keys are template
            // placeholders wrapped in @ and must match the template text exactly. Dictionary.Add
            // throws on a duplicate key, so each placeholder is added once. Store and cashier
            // fields come from the global BusinessConsts state, so they reflect whoever is logged
            // in when printing happens.
            var result = new List<VariableValue>();
            var simpleModel = new VariableValue()
            {
                Key = "默认数据源",
                DataType = DataType.Simple
            };
            var dic = new Dictionary<string, string>();
            dic.Add("@门店名称@", BusinessConsts.Store.PrintName);
            dic.Add("@门店编码@", BusinessConsts.StoreNo);
            dic.Add("@收银员编码@", BusinessConsts.Worker.No);
            dic.Add("@收银员名称@", BusinessConsts.Worker.Name);
            dic.Add("@POS编码@", BusinessConsts.PosNo);
            dic.Add("@充值单号@", response.TradeNo);
            dic.Add("@凭证号@", response.VoucherNo);
            // Mobile number and member name go through the MemberBusiness display helpers rather
            // than being printed raw, and the same helpers are used by the other member tickets.
            dic.Add("@手机号码@", MemberBusiness.Instance.GetMemberMobileShow(response.Mobile));
            dic.Add("@打印时间@", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            dic.Add("@会员姓名@", MemberBusiness.Instance.GetMemberNameShow(response.MemberName));
            dic.Add("@备注@", response.Description);
            dic.Add("@充值项目@", response.ProjectName);
            dic.Add("@支付方式@", response.PayTypeName);
            // Amounts and quantities are turned into text by StringUtils.GetString, so the
            // template receives strings, not numbers.
            dic.Add("@支付金额@", StringUtils.GetString(response.ActualAmount));
            dic.Add("@充值次数@", StringUtils.GetString(response.RechargeQuantity));
            dic.Add("@赠送次数@", StringUtils.GetString(response.GiftQuantity));
            // The remaining-count placeholder is filled from TotalQuantity, the order's total
            // after this recharge.
            dic.Add("@剩余次数@", StringUtils.GetString(response.TotalQuantity));
            // The whole dictionary becomes a single JSON object stored in Value; the template
            // engine reads the placeholders back from that string.
            simpleModel.Value = JsonUtils.Serialize(dic);
            result.Add(simpleModel);
            return result;
        }
        #endregion

        #region 会员卡错冲单
        /// <summary>
        /// 打印会员卡错冲单
        /// </summary>
        public static async Task PrintVipRechargeErrorTicket(PrintTicketEnum ticket, Dictionary<string, object> dic)
        {
            // The try covers configuration lookup, data building and printing. Any exception,
            // including a missing key in dic, is logged and swallowed, so the awaited Task still
            // completes normally and the caller cannot tell a failed print from a successful one.
            try
            {
                //打印小票第一步：查询机器配置需要打印票据信息
                var printTickets = GetPrinterTicket(ticket);
                // A null or empty printer configuration means nothing is printed; only a warning
                // is logged.
                if (printTickets != null && printTickets.Count > 0)
                {
                    foreach (var t in printTickets)
                    {
                        // Zero copies is skipped with a warning. A negative count also prints
                        // nothing, because the copy loop never runs, but it logs no warning.
                        if (t.Copies == 0)
                        {
                            LogUtil.Warn("会员卡错冲单打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        //打印小票第二步：转换开发语言打印机对象
                        var pObj = ConvertPrinterObject(t);
                        // The printer object is converted once per printer and reused for every
                        // copy. The variables are rebuilt inside the loop, so each copy gets its
                        // own print time. After each await, Thread.Sleep blocks the current thread
                        // for Delay seconds, even after the last copy. For example, Copies 3 with
                        // Delay 2 gives three prints and six seconds of waiting; Delay 0 gives no
                        // pause.
                        for (var i = 0; i < t.Copies; i++)
                        {
                            //打印小票第三步：准备打印数据，构建打印报表数据源，可能包含比较多数据组装工作
                            var variables = BuilderVipRechargeErrorTicketVariable(dic);

                            //打印小票第五步：打印小票
                            await PrintTicket(ticket, pObj, variables, dic["orderNo"].ToString());

                            //第七步：按配置的延时秒数等待
                            System.Threading.Thread.Sleep(t.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    // This is reached only when GetPrinterTicket returns null or an empty list,
                    // not when every configured printer has zero copies.
                    LogUtil.Warn("会员卡错冲打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged here and not rethrown.
                LogUtil.Error(ex, "打印会员卡错冲单发生异常");
            }
        }
        /// <summary>
        /// Reads the keys phone, memberName, cardNo, remark, amount, giftAmount, preAmount,
        /// aftAmount and orderNo from the caller's dictionary. A missing key throws
        /// KeyNotFoundException, and a null value throws on ToString. Either way, the print
        /// method's catch logs the error and no copy is printed. Values are printed as their
        /// ToString text, with no number formatting applied here.
        /// </summary>
        private static List<VariableValue> BuilderVipRechargeErrorTicketVariable(Dictionary<string, object> dic)
        {
            var result = new List<VariableValue>();
            var simpleModel = new VariableValue()
            {
                Key = "默认数据源",
                DataType = DataType.Simple
            };
            var dataDic = new Dictionary<string, string>();
            // This ticket uses its own placeholder names, such as @收银员@ and @收银机@, and not the
            // @收银员名称@ and @POS编码@ names of the other tickets. The template for this ticket type
            // must use these names.
            dataDic.Add("@收银员@", BusinessConsts.Worker.Name);
            dataDic.Add("@收银机@", BusinessConsts.PosNo);
            dataDic.Add("@手机号@", dic["phone"].ToString());
            dataDic.Add("@姓名@", dic["memberName"].ToString());
            dataDic.Add("@卡号@", dic["cardNo"].ToString());
            dataDic.Add("@备注@", dic["remark"].ToString());
            dataDic.Add("@实际实收金额@", dic["amount"].ToString());
            dataDic.Add("@实际赠送金额@", dic["giftAmount"].ToString());
            dataDic.Add("@操作前卡内余额@", dic["preAmount"].ToString());
            dataDic.Add("@操作后卡内余额@", dic["aftAmount"].ToString());
            // The same orderNo entry is also passed by PrintVipRechargeErrorTicket as the extra
            // argument to PrintTicket.
            dataDic.Add("@业务单号@", dic["orderNo"].ToString());
            dataDic.Add("@打印时间@", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            simpleModel.Value = JsonUtils.Serialize(dataDic);
            result.Add(simpleModel);
            return result;
        }
        #endregion

        #region 计次消费单
        /// <summary>
        /// 会员计次消费单
        /// </summary>
        /// <param name="ticket"></param>
        /// <param name="consumeTimesData"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public static async Task PrintConsumeTimesTicket(PrintTicketEnum ticket, MemberConsumeTimesResponse consumeTimesData, string description)
        {
            // Follows the same configure, convert, build-per-copy, print and delay sequence as the
            // other print methods. Here PrintTicket is called without an order number.
            try
            {
                //打印小票第一步：查询机器配置需要打印票据信息
                var printTickets = GetPrinterTicket(ticket);
                if (printTickets != null && printTickets.Count > 0)
                {
                    foreach (var t in printTickets)
                    {
                        if (t.Copies == 0)
                        {
                            LogUtil.Warn("会员计次消费打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        //打印小票第二步：转换开发语言打印机对象
                        var pObj = ConvertPrinterObject(t);
                        // With Copies 2 and Delay 1, the consumption data is rebuilt twice, two
                        // tickets are printed, and the thread sleeps one second after each.
                        for (var i = 0; i < t.Copies; i++)
                        {
                            //打印小票第三步：准备打印数据，构建打印报表数据源，可能包含比较多数据组装工作
                            var variables = BuilderConsumeTimesVariable(consumeTimesData, description);

                            //打印小票第五步：打印小票
                            await PrintTicket(ticket, pObj, variables);

                            //第七步：按配置的延时秒数等待
                            System.Threading.Thread.Sleep(t.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("会员计次消费打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印会员计次消费发生异常");
            }
        }

        /// <summary>
        /// When consumeTimesData is null, an empty list is returned. PrintConsumeTimesTicket still
        /// calls PrintTicket with it, so the template then gets no data sources at all.
        /// </summary>
        private static List<VariableValue> BuilderConsumeTimesVariable(MemberConsumeTimesResponse consumeTimesData, string description)
        {
            var result = new List<VariableValue>();
            if (consumeTimesData != null)
            {
                var simpleModel = new VariableValue()
                {
                    Key = "默认数据源",
                    DataType = DataType.Simple
                };
                var dic = new Dictionary<string, string>();
                dic.Add("@门店名称@", BusinessConsts.Store.PrintName);//门店名称
                dic.Add("@POS编码@", BusinessConsts.PosNo);//POS机号
                dic.Add("@门店编码@", BusinessConsts.StoreNo);//门店编码
                dic.Add("@收银员编码@", BusinessConsts.Worker.No);//收银员编码
                dic.Add("@收银员名称@", BusinessConsts.Worker.Name);//收银员名称
                // Print time is formatted by DateTimeExtend.ToDateTimeString here, while the other
                // builders in this class use an explicit "yyyy-MM-dd HH:mm:ss" format.
                dic.Add("@打印时间@", DateTimeExtend.ToDateTimeString(DateTime.Now));//打印时间
                dic.Add("@会员ID@", consumeTimesData.MemberId);//ID
                dic.Add("@会员姓名@", MemberBusiness.Instance.GetMemberNameShow(consumeTimesData.Name));//会员姓名
                dic.Add("@会员电话@", MemberBusiness.Instance.GetMemberMobileShow(consumeTimesData.Mobile));//会员电话
                dic.Add("@消费时间@", consumeTimesData.ConsumeDate);//消费时间
                // The remark comes from the description argument, not from the response object.
                dic.Add("@备注@", description);//备注
                simpleModel.Value = JsonUtils.Serialize(dic);
                result.Add(simpleModel);

                // The second source, "计次消费汇总", is a list: one row per consumed project followed by
                // a single total row. Every row uses the same four placeholder keys, so the
                // template can lay them out as one table.
                var listModel = new VariableValue()
                {
                    Key = "计次消费汇总",
                    DataType = DataType.List,
                };
                var list = new List<Dictionary<string, string>>();
                // A null ConsumeProjectList throws here and the caller logs it. An empty list
                // yields just the total row showing 0 and 0.
                foreach (var item in consumeTimesData.ConsumeProjectList)
                {
                    var detailDic = new Dictionary<string, string>();
                    detailDic.Add("@编号@", item.ProjectNo);
                    detailDic.Add("@项目@", item.ProjectName);
                    detailDic.Add("@本次消费@", item.ConsumeQuantity.ToString());
                    detailDic.Add("@剩余次数@", item.AftQuantity.ToString());
                    list.Add(detailDic);
                }

                // Totals sum over all projects. For example, two projects consuming 1 and 2 with 5
                // and 3 left give a total row of 3 consumed and 8 remaining.
                var consumeQuantitySum = consumeTimesData.ConsumeProjectList.Sum(x => x.ConsumeQuantity);
                var aftQuantitySum = consumeTimesData.ConsumeProjectList.Sum(x => x.AftQuantity);

                var detailDic2 = new Dictionary<string, string>();
                // The total row puts the label "合计" in the number column and leaves the project
                // name blank.
                detailDic2.Add("@编号@", "合计");
                detailDic2.Add("@项目@", "");
                detailDic2.Add("@本次消费@", consumeQuantitySum.ToString() ?? "");
                detailDic2.Add("@剩余次数@", aftQuantitySum.ToString() ?? "");
                list.Add(detailDic2);

                listModel.Value = JsonUtils.Serialize(list);
                result.Add(listModel);
            }
            return result;
        }
        #endregion

        #region 会员兑换礼品单
        /// <summary>
        /// Same print loop as the other tickets. All four data arguments are handed unchanged to
        /// the builder on every copy.
        /// </summary>
        public static async Task PrintVipRechargeGift(PrintTicketEnum ticket, MemberPointExchange order, List<GiftExchangeProduct> productList, List<MemberGiftInfo> infoList, Member member)
        {
            try
            {
                //打印小票第一步：查询机器配置需要打印票据信息
                var printTickets = GetPrinterTicket(ticket);
                if (printTickets != null && printTickets.Count > 0)
                {
                    foreach (var t in printTickets)
                    {
                        if (t.Copies == 0)
                        {
                            LogUtil.Warn("会员兑换礼品打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        //打印小票第二步：转换开发语言打印机对象
                        var pObj = ConvertPrinterObject(t);
                        // Variables are rebuilt per copy, so each copy's print time is read at its
                        // own build.
                        for (var i = 0; i < t.Copies; i++)
                        {
                            //打印小票第三步：准备打印数据，构建打印报表数据源，可能包含比较多数据组装工作
                            var variables = BuilderVipRechargeGiftVariable(order, productList, infoList, member);

                            //打印小票第五步：打印小票
                            await PrintTicket(ticket, pObj, variables);

                            //第七步：按配置的延时秒数等待
                            System.Threading.Thread.Sleep(t.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("会员兑换礼品打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印会员兑换礼品发生异常");
            }
        }

        /// <summary>
        /// member and member.DefaultCard are dereferenced without a check, so a member without a
        /// default card throws and the caller logs it. Exchange rows and totals are derived only
        /// from infoList.
        /// </summary>
        private static List<VariableValue> BuilderVipRechargeGiftVariable(MemberPointExchange response, List<GiftExchangeProduct> productList, List<MemberGiftInfo> infoList, Member member)
        {
            var result = new List<VariableValue>();
            var simpleModel = new VariableValue()
            {
                Key = "默认数据源",
                DataType = DataType.Simple
            };
            var dic = new Dictionary<string, string>();
            dic.Add("@门店名称@", BusinessConsts.Store.PrintName);//门店名称
            dic.Add("@门店编码@", BusinessConsts.StoreNo);//门店编码
            dic.Add("@收银员编码@", BusinessConsts.Worker.No);//收银员编码
            dic.Add("@收银员名称@", BusinessConsts.Worker.Name);//收银员名称
            dic.Add("@POS编码@", BusinessConsts.PosNo);//POS机号
            dic.Add("@单据类型@", "会员兑换礼品");//单据类型
            // The four display flags are fixed as the text "false" for this ticket type, not taken
            // from the order.
            dic.Add("@是否自提取货@", "false");//是否自提取货
            dic.Add("@是否商家配送@", "false");//是否商家配送
            dic.Add("@是否打印备注@", "false");//是否打印备注
            dic.Add("@是否打印订单编号@", "false");//是否打印订单编号
            // The member number is chosen by GetMemberCardNoShow from the default card's face
            // number, card number and mobile.
            dic.Add("@会员号@", MemberBusiness.Instance.GetMemberCardNoShow(member.DefaultCard.CardFaceNo, member.DefaultCard.CardNo, member.Mobile));//会员号
            dic.Add("@打印时间@", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));//打印时间
            dic.Add("@会员姓名@", member.Name);//会员姓名
            // The exchanged points are Point × Quantity summed over all gifts, passed through
            // ToRound(2). For example, one gift at 50 points × 2 plus one at 30 × 1 gives 130.
            dic.Add("@会员兑换积分@", infoList.Sum(x => x.Point * x.Quantity).ToRound(2).ToString());//会员兑换积分
            // The before and after points arrive as strings and go through decimal.Parse. A null
            // string throws ArgumentNullException and non-numeric text throws FormatException;
            // both end in the caller's catch. Parsing uses the current culture's number format.
            dic.Add("@会员兑换前积分@", decimal.Parse(response.PreTotalPoint).ToRound(2).ToString());//会员兑换前积分
            dic.Add("@会员兑换后积分@", decimal.Parse(response.AftTotalPoint).ToRound(2).ToString());//会员兑换后积分
            simpleModel.Value = JsonUtils.Serialize(dic);
            result.Add(simpleModel);

            var listModel = new VariableValue()
            {
                Key = "兑换礼品列表",
                DataType = DataType.List,
            };
            var list = new List<Dictionary<string, string>>();
            // Each gift row shows that line's points, which is unit points times quantity, not the
            // unit points.
            foreach (var item in infoList)
            {
                var detailDic = new Dictionary<string, string>();
                detailDic.Add("@商品名称@", item.Name);
                detailDic.Add("@积分@", (item.Point * item.Quantity).ToRound(2).ToString());
                detailDic.Add("@兑换数量@", item.Quantity.ToString());
                list.Add(detailDic);
            }

            // The total row recomputes the same sum used for @会员兑换积分@, so the header figure and
            // the table total agree. Quantity is the plain sum of Quantity values, so 2 + 1 gives
            // 3.
            var point = infoList.Sum(x => x.Point * x.Quantity).ToRound(2);
            var quantity = infoList.Sum(x => x.Quantity);

            var detailDic2 = new Dictionary<string, string>();
            detailDic2.Add("@商品名称@", "合计");
            detailDic2.Add("@积分@", point.ToString() ?? "");
            detailDic2.Add("@兑换数量@", quantity.ToString() ?? "");
            list.Add(detailDic2);

            listModel.Value = JsonUtils.Serialize(list);
            result.Add(listModel);
            return result;
        }
        #endregion

        #region 会员退卡单
        /// <summary>
        /// The refund amount arrives already as text and is printed exactly as passed; no
        /// formatting or parsing happens on this path.
        /// </summary>
        public static async Task PrintVipCardRefund(PrintTicketEnum ticket, Member member, string cardNo, string amount)
        {
            try
            {
                //打印小票第一步：查询机器配置需要打印票据信息
                var printTickets = GetPrinterTicket(ticket);
                if (printTickets != null && printTickets.Count > 0)
                {
                    foreach (var t in printTickets)
                    {
                        if (t.Copies == 0)
                        {
                            // As in the other print methods, this zero-copy warning fires only for
                            // exactly zero copies.
                            LogUtil.Warn("会员卡退卡打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        //打印小票第二步：转换开发语言打印机对象
                        var pObj = ConvertPrinterObject(t);
                        for (var i = 0; i < t.Copies; i++)
                        {
                            //打印小票第三步：准备打印数据，构建打印报表数据源，可能包含比较多数据组装工作
                            var variables = BuilderVipCardRefundVariable(member, cardNo, amount);

                            //打印小票第五步：打印小票
                            await PrintTicket(ticket, pObj, variables);

                            //第七步：按配置的延时秒数等待
                            System.Threading.Thread.Sleep(t.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("会员卡退卡打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印会员卡退卡发生异常");
            }
        }
        /// <summary>
        /// Only the simple data source is produced for the refund ticket. member.DefaultCard is
        /// dereferenced without a check, so a member without a default card throws before printing.
        /// </summary>
        private static List<VariableValue> BuilderVipCardRefundVariable(Member member, string cardNo, string amount)
        {
            var result = new List<VariableValue>();
            var simpleModel = new VariableValue()
            {
                Key = "默认数据源",
                DataType = DataType.Simple
            };
            var dic = new Dictionary<string, string>();
            dic.Add("@门店名称@", BusinessConsts.Store.PrintName);
            dic.Add("@门店编码@", BusinessConsts.StoreNo);
            // Cashier number and name come from BusinessConsts.WorkerNo and WorkerName here,
            // whereas some other builders in this class read BusinessConsts.Worker.No and
            // Worker.Name.
            dic.Add("@收银员编码@", BusinessConsts.WorkerNo);
            dic.Add("@收银员名称@", BusinessConsts.WorkerName);
            dic.Add("@POS编码@", BusinessConsts.PosNo);
            dic.Add("@会员号@", MemberBusiness.Instance.GetMemberCardNoShow(member.DefaultCard.CardFaceNo, member.DefaultCard.CardNo, member.Mobile));//会员号
            dic.Add("@打印时间@", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            dic.Add("@会员姓名@", member.Name);
            // The cancelled-card field shows the card passed in for this refund, by its face number
            // when the member's card list holds it.
            dic.Add("@会员注销卡号@", MemberBusiness.Instance.GetMemberCardNoShow(member.CardList?.Find(x => x.CardNo == cardNo)?.CardFaceNo, cardNo, member.Mobile));//会员号
            // Placed as given, so an empty or null amount prints as such.
            dic.Add("@退款金额@", amount);

            simpleModel.Value = JsonUtils.Serialize(dic);
            result.Add(simpleModel);
            return result;
        }
        #endregion

        #region 会员充值单

        /// <summary>
        /// 打印会员卡充值单
        /// </summary>
        public static async Task PrintVipRechargeTicket(PrintTicketEnum ticket, CardRechargeOrder order)
        {
            // Passes order.TradeNo to PrintTicket as the order number for each copy.
            try
            {
                //打印小票第一步：查询机器配置需要打印票据信息
                var printTickets = GetPrinterTicket(ticket);
                if (printTickets != null && printTickets.Count > 0)
                {
                    foreach (var t in printTickets)
                    {
                        if (t.Copies == 0)
                        {
                            LogUtil.Warn("会员充值单打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        //打印小票第二步：转换开发语言打印机对象
                        var pObj = ConvertPrinterObject(t);
                        // The order is rebuilt into variables for every copy, so the @打印时间@ value
                        // can differ between copies.
                        for (var i = 0; i < t.Copies; i++)
                        {
                            //打印小票第三步：准备打印数据，构建打印报表数据源，可能包含比较多数据组装工作
                            var variables = BuilderVipRechargeTicketVariable(order);

                            //打印小票第五步：打印小票
                            await PrintTicket(ticket, pObj, variables, order.TradeNo);

                            //第七步：按配置的延时秒数等待
                            System.Threading.Thread.Sleep(t.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("会员卡充值打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印会员卡充值单发生异常");
            }
        }
        /// <summary>
        /// 生成打印的数据
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static List<VariableValue> BuilderVipRechargeTicketVariable(CardRechargeOrder response)
        {
            // Produces the card-recharge simple source plus a "赠送优惠券" list source. The list always
            // holds at least one row.
            var result = new List<VariableValue>();
            var simpleModel = new VariableValue()
            {
                Key = "默认数据源",
                DataType = DataType.Simple
            };
            var dic = new Dictionary<string, string>();
            dic.Add("@门店名称@", BusinessConsts.Store.PrintName);
            dic.Add("@门店编码@", BusinessConsts.StoreNo);
            dic.Add("@收银员编码@", BusinessConsts.WorkerNo);
            dic.Add("@收银员名称@", BusinessConsts.WorkerName);
            dic.Add("@POS编码@", BusinessConsts.PosNo);
            dic.Add("@充值单号@", response.TradeNo);
            dic.Add("@门店电话@", BusinessConsts.Store.Tel);
            dic.Add("@充值门店@", BusinessConsts.Store.PrintName);
            dic.Add("@凭证号@", response.VoucherNo);
            // The card number shown is chosen by GetMemberCardNoShow from face number, card number
            // and mobile, as on the gift and refund tickets.
            dic.Add("@会员卡号@", MemberBusiness.Instance.GetMemberCardNoShow(response.CardFaceNo, response.CardNo, response.Mobile));
            dic.Add("@手机号码@", MemberBusiness.Instance.GetMemberMobileShow(response.Mobile));
            dic.Add("@打印时间@", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            dic.Add("@会员姓名@", MemberBusiness.Instance.GetMemberNameShow(response.MemberName));
            // Member type and card type are always printed blank on this ticket.
            dic.Add("@会员类型@", "");
            dic.Add("@卡类型@", "");
            // The reprint mark is whatever RePrint's ToString gives, so the template must compare
            // against that text.
            dic.Add("@重打标识@", response.RePrint.ToString());
            // A null description becomes an empty string so the placeholder still exists in the
            // JSON.
            dic.Add("@备注@", response.Description == null ? "" : response.Description);
            dic.Add("@支付方式@", response.PayTypeName);
            dic.Add("@充值前余额@", StringUtils.GetString(response.PreAmount));
            dic.Add("@充值金额@", StringUtils.GetString(response.ChargeAmount));
            dic.Add("@赠送金额@", StringUtils.GetString(response.GiftAmount));
            dic.Add("@充值后余额@", StringUtils.GetString(response.AftAmount));
            dic.Add("@充值前积分@", StringUtils.GetString(response.PrePoint));
            dic.Add("@赠送积分@", StringUtils.GetString(response.GiftPoint));
            dic.Add("@充值后积分@", StringUtils.GetString(response.AftPoint));
            dic.Add("@会员编号@", response.MemberNo);
            // The gift flag is added only when GiftDetail is null. When gift details exist, the
            // key is absent from the JSON rather than set to "true", so the template sees a
            // missing placeholder.
            if (response.GiftDetail == null)
            {
                dic.Add("@是否赠品@", "false");
            }

            simpleModel.Value = JsonUtils.Serialize(dic);
            result.Add(simpleModel);

            var listModel = new VariableValue()
            {
                Key = "赠送优惠券",
                DataType = DataType.List,
            };
            var list = new List<Dictionary<string, string>>();
            // One row per coupon, each flagged "true" for the gift-coupon marker.
            if (response.CouponList != null && response.CouponList.Count > 0)
            {
                foreach (var item in response.CouponList)
                {
                    var detailDic = new Dictionary<string, string>();
                    // The coupon is serialized and read back as a string dictionary to get its
                    // name and quantity by their JSON property names. Those lookups therefore
                    // depend on how JsonUtils names properties. A missing key throws
                    // KeyNotFoundException, which aborts the whole print through the caller's
                    // catch.
                    var itemDic = JsonUtils.Deserialize<Dictionary<string, string>>(JsonUtils.Serialize(item));
                    var str = "";
                    // Discount type 1 shows a currency amount, so 10 prints as ￥10. Any other type
                    // is treated as a discount rate divided by ten, so 80 prints as 8折.
                    if (item.DiscountType == 1)
                    {
                        str = "￥" + item.DiscountValue.ToString();
                    }
                    else
                    {
                        str = (item.DiscountValue / 10).ToString() + "折";
                    }
                    detailDic.Add("@优惠券类型@", itemDic["couponName"]);
                    detailDic.Add("@优惠券面额@", str);
                    detailDic.Add("@优惠券数量@", itemDic["quantity"]);
                    // The usage-limit column is always blank.
                    detailDic.Add("@使用限制@", "");
                    detailDic.Add("@是否赠券@", "true");
                    list.Add(detailDic);
                }
            }
            else
            {

                // Without coupons the list still gets a single row, holding only @是否赠券@ = "false",
                // so the template can hide the coupon section.
                var detailDic = new Dictionary<string, string>();
                detailDic.Add("@是否赠券@", "false");
                list.Add(detailDic);
                dic.Add("@是否优惠券@", "false");
            }
            listModel.Value = JsonUtils.Serialize(list);
            result.Add(listModel);
            return result;
        }
        #endregion

        #region 会员充值plus会员单
        /// <summary>
        /// The tradeNo argument goes to BuilderPlusRechargeTicketVariable, while the order number
        /// handed to PrintTicket is order.TradeNo.
        /// </summary>
        public static async Task PrintPlusRechargeTicket(PrintTicketEnum ticket, string tradeNo, PlusMemberRechargeOrder order, PlusMemberRechargeScheme scheme, Member member)
        {
            try
            {
                //打印小票第一步：查询机器配置需要打印票据信息
                var printTickets = GetPrinterTicket(ticket);
                if (printTickets != null && printTickets.Count > 0)
                {
                    foreach (var t in printTickets)
                    {
                        // Zero copies for this printer logs a warning and moves on to the next
                        // configured printer.
                        if (t.Copies == 0)
                        {
                            LogUtil.Warn("购买Plus会员单打印份数设置为<0>，忽略本次打印");
                            continue;
                        }
                        //打印小票第二步：转换开发语言打印机对象
                        var pObj = ConvertPrinterObject(t);
                        // The builder runs once per copy with the same four arguments. After each
                        // print, the thread sleeps for the printer's Delay seconds.
                        for (var i = 0; i < t.Copies; i++)
                        {
                            //打印小票第三步：准备打印数据，构建打印报表数据源，可能包含比较多数据组装工作
                            var variables = BuilderPlusRechargeTicketVariable(tradeNo, order, scheme, member);

                            //打印小票第五步：打印小票
                            await PrintTicket(ticket, pObj, variables, order.TradeNo);

                            //第七步：按配置的延时秒数等待
                            System.Threading.Thread.Sleep(t.PrinterItem.Delay * 1000);
                        }
                    }
                }
                else
                {
                    LogUtil.Warn("购买plus会员打印机没有配置，忽略本次打印");
                }
            }
            catch (Exception ex)
            {
                // Failures in building, converting or printing end here. They are logged only, so
                // the purchase flow that awaits this method continues regardless.
                LogUtil.Error(ex, "打印购买plus会员单发生异常");
            }
        }
        #endregion
    }
}
