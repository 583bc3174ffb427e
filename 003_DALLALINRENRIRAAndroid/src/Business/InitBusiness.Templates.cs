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
        /// 未在小票设计里保存模版时，结账单、交班单、会员卡充值和寄存单按它们打印。
        /// </summary>
        private static async Task InitPrintTemplates(SQLite.SQLiteAsyncConnection db)
        {
            string sale(int width)
            {
                PrintItemTemplate item(PrintItemNameEnums code, string title, int w, bool newLine = true) => new PrintItemTemplate
                {
                    ItemCode = code, Title = title, Width = w, NewLine = newLine, ItemType = PrintItemType.文本, CutType = PrintItemCutType.折行,
                    Align = PrintItemAlign.左对齐, FontSize = PrintItemFontSize.一倍长高大
                };
                PrintArea area(int sortIndex, string loop, params PrintItemTemplate[] items) => new PrintArea { SortIndex = sortIndex, LoopDataSourceProperty = loop, Items = items.ToList() };
                // 商品循环区须在第 5 个（PrintPage 按下标 4 取它），前面依次为小票头、区域 1 至 3
                var template = new CheckoutPrintTemplate();
                template.PrintAreas.Add(area(-1, ""));
                template.PrintAreas.Add(area(1, "", item(PrintItemNameEnums.门店, "", width), item(PrintItemNameEnums.编号, "单号", width),
                    item(PrintItemNameEnums.操作员, "收银员", width)));
                template.PrintAreas.Add(area(2, ""));
                template.PrintAreas.Add(area(3, ""));
                template.PrintAreas.Add(area(4, "Products", item(PrintItemNameEnums.IMEI号_商品明细, "", width), item(PrintItemNameEnums.数量, "", width / 3, false),
                    item(PrintItemNameEnums.成交价, "", width / 3, false), item(PrintItemNameEnums.成交金额, "", width - width / 3 * 2)));
                template.PrintAreas.Add(area(5, "", item(PrintItemNameEnums.商品个数, "", width), item(PrintItemNameEnums.应收, "实付", width)));
                template.PrintAreas.Add(area(6, "PayDetails", item(PrintItemNameEnums.支付方式名称, "", width)));
                return JsonUtils.Serialize(new SalesOrderTemplate { PrintCharLength = width, Template = template });
            }
            // 设计器模版：每行一个单行控件，数据源缺省为“默认数据源”，列表数据源的行按列表逐条输出
            DesignerControls row(string line, string source = "默认数据源") => new DesignerControls
            {
                ControlType = ControlType.单行模版,
                Template = JSON.Serialize(new R1Parameter { Template = new() { Item1 = new R1Template(null) { DataSourceKey = source, Var1 = new VariableItem { Value = line } } } })
            };
            string surface(PagerType pager, IEnumerable<DesignerControls> rows) => JSON.Serialize(new DesignerSurface
            {
                PagerType = pager, DataSource = new() { ["默认数据源"] = new() }, DesignerControls = rows.ToList()
            });
            var shift = new[] { "@单据类型@", "门店:@门店@", "POS:@pos编号@", "收银员:@收银员@", "上机时间:@上机时间@", "交班时间:@交班时间@",
                "应上交现金:@应上交现金@", "手工缴款金额:@手工缴款金额@", "差异金额:@差异金额@", "备注:@备注@", "打印时间:@打印时间@" }.Select(l => row(l));
            var recharge = new[] { "会员卡充值", "门店:@门店名称@", "收银员:@收银员名称@", "充值单号:@充值单号@", "会员卡号:@会员卡号@", "会员姓名:@会员姓名@",
                "支付方式:@支付方式@", "充值金额:@充值金额@", "赠送金额:@赠送金额@", "充值前余额:@充值前余额@", "充值后余额:@充值后余额@", "打印时间:@打印时间@" }.Select(l => row(l));
            var deposit = new[] { "@单据类型@", "门店:@门店名称@", "寄存单号:@寄存单号@", "顾客:@顾客姓名@ @手机号@", "寄存时间:@寄存时间@", "收银员:@收银员名称@" }
                .Select(l => row(l)).Append(row("@品名@ @规格@ x@数量@", "商品列表")).Append(row("打印时间:@打印时间@"));
            var templates = new Dictionary<string, string>
            {
                [结账单_通用模版_58] = sale(32), [结账单_通用模版_76] = sale(40), [结账单_通用模版_80] = sale(42),
                [交班单_通用模版_58] = surface(PagerType._32_, shift), [交班单_通用模版_80] = surface(PagerType._48_, shift),
                [会员卡充值_通用模版_58] = surface(PagerType._32_, recharge), [会员卡充值_通用模版_80] = surface(PagerType._48_, recharge),
                [寄存单_通用模版_58] = surface(PagerType._32_, deposit), [寄存单_通用模版_80] = surface(PagerType._48_, deposit)
            };
            foreach (var (key, value) in templates)
            {
                if (await db.Table<Config>().Where(c => c.Keys == key).CountAsync() > 0) continue;
                await db.InsertAsync(new Config { Id = SnowFlakeUtil.GetIdStr(), Group = GroupPrintTemplate, Keys = key, Values = value });
            }
        }
    }
}
