/*
 * Builds the factory receipt templates for each document type and paper width, and stores each one
 * as a Config row in the print-template group unless its key already exists. Checkout slips use
 * the CheckoutPrintTemplate area model, built by sale(width) and wrapped in SalesOrderTemplate.
 * Every other document is a designer surface of single-line controls, built by row, rows and
 * surface. Those controls carry @key@ placeholders, and a line bound to a list source is repeated
 * for each element. Checkout widths are 32, 40 and 42 characters; the other documents use 32 for
 * 58 mm paper and 48 for 80 mm paper.
 */
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Template;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using static DALLALIN.RENRIRA.Android.Business.BusinessConsts.PrintTemplate;

namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class InitBusiness
    {
        /// <summary>
        /// 出厂打印模版（pos_config 组 GroupPrintTemplate，键为 {单据}_通用模版_{纸宽}）：没有时写入。
        /// 未在小票设计里保存模版时，结账单、交班单、寄存单、挂单、微信订单小票和各会员单据按它们打印。
        /// </summary>
        private static async Task InitPrintTemplates(SQLite.SQLiteAsyncConnection db)
        {
            // sale returns the JSON of one checkout template for a given number of characters per
            // line. Every item width in it is derived from that number.
            string sale(int width)
            {
                // Every item wraps, aligns left and prints at normal size. NewLine defaults to
                // true, and only the product quantity and price items pass false.
                PrintItemTemplate item(PrintItemNameEnums code, string title, int w, bool newLine = true, PrintItemType type = PrintItemType.文本) => new PrintItemTemplate
                {
                    ItemCode = code, Title = title, Width = w, NewLine = newLine, ItemType = type, CutType = PrintItemCutType.折行,
                    Align = PrintItemAlign.左对齐, FontSize = PrintItemFontSize.一倍长高大
                };
                // area builds one PrintArea. loop names the data-source list property the area
                // runs over (Products, PayDetails), and it is empty for areas printed once.
                PrintArea area(int sortIndex, string loop, params PrintItemTemplate[] items) => new PrintArea { SortIndex = sortIndex, LoopDataSourceProperty = loop, Items = items.ToList() };
                // 商品循环区须在第 5 个（PrintPage 按下标 4 取它），前面依次为小票头、区域 1 至 3
                var template = new CheckoutPrintTemplate();
                // The empty areas at -1, 2 and 3 hold the slots in front of the product loop.
                template.PrintAreas.Add(area(-1, ""));
                template.PrintAreas.Add(area(1, "", item(PrintItemNameEnums.门店, "", width), item(PrintItemNameEnums.编号, "单号", width),
                    item(PrintItemNameEnums.操作员, "收银员", width)));
                template.PrintAreas.Add(area(2, ""));
                template.PrintAreas.Add(area(3, ""));
                // The product columns always add up to the width. For 32, quantity and price get
                // 32/3 = 10 each and the amount gets 32 - 20 = 12. For 40 the split is 13, 13, 14,
                // and for 42 it is 14, 14, 14.
                template.PrintAreas.Add(area(4, "Products", item(PrintItemNameEnums.IMEI号_商品明细, "", width), item(PrintItemNameEnums.数量, "", width / 3, false),
                    item(PrintItemNameEnums.成交价, "", width / 3, false), item(PrintItemNameEnums.成交金额, "", width - width / 3 * 2)));
                // The 应收 item prints under the title 实付.
                template.PrintAreas.Add(area(5, "", item(PrintItemNameEnums.商品个数, "", width), item(PrintItemNameEnums.应收, "实付", width)));
                template.PrintAreas.Add(area(6, "PayDetails", item(PrintItemNameEnums.支付方式名称, "", width)));
                // 会员区：空项不打印，非会员销售没有姓名，积分为数值项，0 即为空
                template.PrintAreas.Add(area(7, "", item(PrintItemNameEnums.会员姓名, "会员姓名", width),
                    item(PrintItemNameEnums.本次积分, "本次积分", width, type: PrintItemType.Number), item(PrintItemNameEnums.剩余积分, "剩余积分", width, type: PrintItemType.Number)));
                // PrintCharLength records the same width the item widths above were computed from.
                return JsonUtils.Serialize(new SalesOrderTemplate { PrintCharLength = width, Template = template });
            }
            // 设计器模版：每行一个单行控件，数据源缺省为“默认数据源”，列表数据源的行按列表逐条输出
            // condition：数据源里该 @键@ 为 false 时不打印这一行
            DesignerControls row(string line, string source = "默认数据源", string condition = "") => new DesignerControls
            {
                ControlType = ControlType.单行模版,
                Template = JSON.Serialize(new R1Parameter { Template = new() { Item1 = new R1Template(null) { DataSourceKey = source, Var1 = new VariableItem { Value = line },
                    Condition = new VariableItem { Value = condition } } } })
            };
            // rows makes one unconditional line on the default source for each string.
            IEnumerable<DesignerControls> rows(params string[] lines) => lines.Select(l => row(l));
            // 会员单据的表头：单据名、门店、收银员与 POS（Builder...Variable 填的键）
            string[] member(string title) => new[] { title, "门店:@门店名称@", "收银员:@收银员编码@ @收银员名称@", "POS:@POS编码@" };
            // surface sets the paper type, registers an empty default data source and keeps the
            // rows in the given order.
            string surface(PagerType pager, IEnumerable<DesignerControls> rows) => JSON.Serialize(new DesignerSurface
            {
                PagerType = pager, DataSource = new() { ["默认数据源"] = new() }, DesignerControls = rows.ToList()
            });
            // 收款对账：每种收款方式一行（收款方式 笔数 金额），最后一行为合计
            var shift = rows("@单据类型@", "门店:@门店@", "POS:@pos编号@", "收银员:@收银员@", "上机时间:@上机时间@", "交班时间:@交班时间@")
                .Append(row("@收款方式@ @笔数@ @收款金额@", "收款对账"))
                .Concat(rows("应上交现金:@应上交现金@", "手工缴款金额:@手工缴款金额@", "差异金额:@差异金额@", "备注:@备注@", "打印时间:@打印时间@"));
            // Every recharge line reads the default source, so nothing on this slip repeats.
            var recharge = new[] { "会员卡充值", "门店:@门店名称@", "收银员:@收银员名称@", "充值单号:@充值单号@", "会员卡号:@会员卡号@", "会员姓名:@会员姓名@",
                "支付方式:@支付方式@", "充值金额:@充值金额@", "赠送金额:@赠送金额@", "充值前余额:@充值前余额@", "充值后余额:@充值后余额@", "打印时间:@打印时间@" }.Select(l => row(l));
            // One line per entry of 商品列表 sits between the header and the print time.
            var deposit = new[] { "@单据类型@", "门店:@门店名称@", "寄存单号:@寄存单号@", "顾客:@顾客姓名@ @手机号@", "寄存时间:@寄存时间@", "收银员:@收银员名称@" }
                .Select(l => row(l)).Append(row("@品名@ @规格@ x@数量@", "商品列表")).Append(row("打印时间:@打印时间@"));
            // 会员卡错冲小票、购买PLUS会员、会员兑换储值/礼品、退卡、换卡、计次充值/消费（BuilderVip...Variable 等）
            var reverse = rows("会员卡错冲小票", "收银员:@收银员@", "收银机:@收银机@", "业务单号:@业务单号@", "卡号:@卡号@", "姓名:@姓名@", "手机号:@手机号@",
                "实际实收金额:@实际实收金额@", "实际赠送金额:@实际赠送金额@", "操作前卡内余额:@操作前卡内余额@", "操作后卡内余额:@操作后卡内余额@", "备注:@备注@", "打印时间:@打印时间@");
            // The coupon line reads the 赠送优惠券 list and prints only when @是否打印优惠券@ is true.
            var plus = rows(member("购买PLUS会员").Concat(new[] { "充值单号:@充值单号@", "会员卡号:@会员卡号@", "会员姓名:@会员姓名@", "手机号码:@手机号码@",
                "支付项目:@支付项目@", "支付方式:@支付方式@", "应收金额:@应收金额@", "优惠金额:@优惠金额@", "实收金额:@实收金额@", "PLUS会员到期:@plus会员到期时间@",
                "会员剩余金额:@会员剩余金额@", "会员剩余积分:@会员剩余积分@" }).ToArray())
                .Append(row("赠送 @优惠券类型@ x@优惠券数量@", "赠送优惠券", "@是否打印优惠券@")).Append(row("打印时间:@打印时间@"));
            var amount = rows(member("会员兑换储值").Concat(new[] { "会员号:@会员号@", "会员姓名:@会员姓名@", "兑换方式:@兑换方式@", "兑换比率:@兑换比率@",
                "兑换积分:@兑换积分@", "兑换金额:@兑换金额@", "兑换前积分:@会员兑换前积分@", "兑换后积分:@会员兑换后积分@", "兑换前金额:@会员兑换前金额@",
                "兑换后金额:@会员兑换后金额@", "打印时间:@打印时间@" }).ToArray());
            // The title comes from @单据类型@, so one layout serves several gift-exchange documents.
            // One line is printed per gift in 兑换礼品列表.
            var gift = rows(member("@单据类型@").Concat(new[] { "会员号:@会员号@", "会员姓名:@会员姓名@", "兑换前积分:@会员兑换前积分@", "兑换积分:@会员兑换积分@",
                "兑换后积分:@会员兑换后积分@" }).ToArray()).Append(row("@商品名称@ x@兑换数量@ 积分:@积分@", "兑换礼品列表")).Append(row("打印时间:@打印时间@"));
            var refund = rows(member("会员卡退卡").Concat(new[] { "会员号:@会员号@", "会员姓名:@会员姓名@", "注销卡号:@会员注销卡号@", "退款金额:@退款金额@",
                "打印时间:@打印时间@" }).ToArray());
            var exchange = rows(member("会员卡换卡").Concat(new[] { "会员姓名:@会员姓名@", "旧卡号:@会员旧卡号@", "新卡号:@会员新卡号@", "卡内余额:@卡内余额@",
                "打印时间:@打印时间@" }).ToArray());
            var timesRecharge = rows(member("会员计次充值").Concat(new[] { "充值单号:@充值单号@", "凭证号:@凭证号@", "会员姓名:@会员姓名@", "手机号码:@手机号码@",
                "充值项目:@充值项目@", "支付方式:@支付方式@", "支付金额:@支付金额@", "充值次数:@充值次数@", "赠送次数:@赠送次数@", "剩余次数:@剩余次数@",
                "备注:@备注@", "打印时间:@打印时间@" }).ToArray());
            // One line is printed per entry of 计次消费汇总, followed by the remark and the print time.
            var timesConsume = rows(member("会员计次消费").Concat(new[] { "会员姓名:@会员姓名@", "会员电话:@会员电话@", "消费时间:@消费时间@" }).ToArray())
                .Append(row("@编号@ @项目@ 本次:@本次消费@ 剩余:@剩余次数@", "计次消费汇总")).Concat(rows("备注:@备注@", "打印时间:@打印时间@"));
            // 挂单（BuilderTicketVariable）与微信订单小票（BuilderTakeoutTicketVariable、BuilderGroupbyTicketVariable）：点单列表、支付方式列表
            var hang = rows("@单据类型@", "门店:@门店名称@", "单号:@票号@", "收银员:@收银员编码@ @收银员名称@", "POS:@POS编码@")
                .Append(row("@品名@ x@数量@ @单价@ @小计@", "点单列表")).Concat(rows("商品总数:@商品总数@", "消费金额:@消费金额@", "优惠金额:@优惠金额@"))
                .Append(row("备注:@备注@", condition: "@是否打印备注@"));
            // The pickup code and pickup time lines depend on @是否自提取货@, and the delivery time and
            // address lines depend on @是否商家配送@. A given order thus prints only the lines for its
            // fulfilment kind.
            var online = rows("@单据类型@", "门店:@门店名称@", "单号:@票号@", "收银员:@收银员名称@")
                .Append(row("提货码:@提货码@", condition: "@是否自提取货@")).Append(row("取货时间:@取货时间@", condition: "@是否自提取货@"))
                .Append(row("送货时间:@送货时间@", condition: "@是否商家配送@")).Append(row("收货地址:@收货地址@", condition: "@是否商家配送@"))
                .Concat(rows("收货人:@收货人@ @收货人电话@", "备注:@备注@")).Append(row("@品名@ x@数量@ @单价@ @小计@", "点单列表"))
                .Concat(rows("商品总数:@商品总数@", "消费金额:@消费金额@", "优惠金额:@优惠金额@", "实收金额:@实收金额@"))
                .Append(row("@支付名称@ @支付金额@", "支付方式列表")).Append(row("打印时间:@打印时间@"));
            // The keys come from BusinessConsts.PrintTemplate through the static import. Checkout
            // has three widths; every other document has 58 and 80.
            var templates = new Dictionary<string, string>
            {
                [结账单_通用模版_58] = sale(32), [结账单_通用模版_76] = sale(40), [结账单_通用模版_80] = sale(42),
                [交班单_通用模版_58] = surface(PagerType._32_, shift), [交班单_通用模版_80] = surface(PagerType._48_, shift),
                [会员卡充值_通用模版_58] = surface(PagerType._32_, recharge), [会员卡充值_通用模版_80] = surface(PagerType._48_, recharge),
                [寄存单_通用模版_58] = surface(PagerType._32_, deposit), [寄存单_通用模版_80] = surface(PagerType._48_, deposit),
                [会员卡错冲小票_通用模版_58] = surface(PagerType._32_, reverse), [会员卡错冲小票_通用模版_80] = surface(PagerType._48_, reverse),
                [购买PLUS会员_通用模版_58] = surface(PagerType._32_, plus), [购买PLUS会员_通用模版_80] = surface(PagerType._48_, plus),
                [会员兑换储值_通用模版_58] = surface(PagerType._32_, amount), [会员兑换储值_通用模版_80] = surface(PagerType._48_, amount),
                [会员兑换礼品_通用模版_58] = surface(PagerType._32_, gift), [会员兑换礼品_通用模版_80] = surface(PagerType._48_, gift),
                [会员卡退卡_通用模版_58] = surface(PagerType._32_, refund), [会员卡退卡_通用模版_80] = surface(PagerType._48_, refund),
                [会员卡换卡_通用模版_58] = surface(PagerType._32_, exchange), [会员卡换卡_通用模版_80] = surface(PagerType._48_, exchange),
                [会员计次充值_通用模版_58] = surface(PagerType._32_, timesRecharge), [会员计次充值_通用模版_80] = surface(PagerType._48_, timesRecharge),
                [会员计次消费_通用模版_58] = surface(PagerType._32_, timesConsume), [会员计次消费_通用模版_80] = surface(PagerType._48_, timesConsume),
                [挂单_通用模版_58] = surface(PagerType._32_, hang), [挂单_通用模版_80] = surface(PagerType._48_, hang),
                [微信订单小票_通用模版_58] = surface(PagerType._32_, online), [微信订单小票_通用模版_80] = surface(PagerType._48_, online)
            };
            foreach (var (key, value) in templates)
            {
                // Any row with this key counts as present, whatever its group. Saved templates are
                // therefore never overwritten, and each missing key is filled in on its own.
                if (await db.Table<Config>().Where(c => c.Keys == key).CountAsync() > 0) continue;
                // Rows are inserted one at a time, so if a run stops part-way, the earlier rows
                // stay and the rest are added on the next run.
                await db.InsertAsync(new Config { Id = SnowFlakeUtil.GetIdStr(), Group = GroupPrintTemplate, Keys = key, Values = value });
            }
        }
    }
}
