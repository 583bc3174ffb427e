/*
 * Lets the user edit the sales receipt print template, save it, reset it to the default, and print
 * a sample receipt from it. The page's checkbox, combo and text fields are copied into the shared
 * tickParamer model by BuildTickParamer. SaveTicket serializes that model under a key built from
 * the tenant and the paper width. PrintTest feeds made-up checkout data from InitData, together
 * with tickParamer.Template, to PrintPage and sends the result to the printer off the UI thread.
 * ResetTicket clears the stored template for the current paper width and restores the defaults.
 */
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Template;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using Printer = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    /// <summary>
    /// 销售小票设置
    /// </summary>
    public partial class TicketForSaleSetting : BasePage
    {
        /// <summary>
        /// Tolerance in characters around the paper's nominal width; InitData uses a custom
        /// PrintCharLength only when it falls strictly inside this margin.
        /// </summary>
        private int betweenSpace = 10;

        //表格设置
        private int numberCharLength = (int)Printer.PagerType._32_;//打印字符长度
        /// <summary>
        /// Initial paper type, matching the 32-character default of numberCharLength.
        /// </summary>
        private Printer.PagerType pageType = Printer.PagerType._32_;
        //商品
        private string txtProductName = "品名";//商品
        /// <summary>
        /// Default column width for the product column, copied into ProductNameWidth by
        /// BuildTickParamer; the other column widths below follow the same pattern.
        /// </summary>
        private int numberProductWidth = 32;//商品

        //条码
        private string txtBarCode = "条码";//订单条码
        private int numberBarCodeWidth = 32;//条码

        //数字
        private string txtQuantity = "数量";//数量
        private int numberQuantityWidth = 32;//数量

        //价格
        private string txtPrice = "单价";//单价
        private int numberPriceWidth = 32;//单价

        //原价
        private string txtOldPrice = "原价";//原价
        private int numberOriginPriceWidth = 32;//原价

        //金额
        private string txtTotal = "原价";//金额
        private int numberTotalWidth = 32;//金额

        //所有下拉选择选项
        private IEnumerable<SelectedItem> allCutTypes = new List<PrintItemCutType>() { (PrintItemCutType.CutL), (PrintItemCutType.CutR), (PrintItemCutType.Crlf), (PrintItemCutType.Ellipsis) }
            .Select(t => new SelectedItem()
            {
                Text = t switch
                {
                    PrintItemCutType.CutL => "截断左端",
                    PrintItemCutType.CutR => "截断右端",
                    PrintItemCutType.Crlf => "换行",
                    PrintItemCutType.Ellipsis => "省略号",
                    _ => ""
                },
                Value = t.ToStr(),
            });

        /// <summary>
        /// Built the same way as allCutTypes: Value is the enum's ToStr() form and Text is its
        /// label. The empty fallback label is never reached for the three listed values.
        /// </summary>
        private IEnumerable<SelectedItem> allAlignTypes = new List<PrintItemAlign>() { (PrintItemAlign.Left), (PrintItemAlign.Center), (PrintItemAlign.Right) }
            .Select(t => new SelectedItem()
            {
                Text = t switch
                {
                    PrintItemAlign.Left => "左对齐",
                    PrintItemAlign.Center => "居中对齐",
                    PrintItemAlign.Right => "右对齐",
                    _ => ""
                },
                Value = t.ToStr(),
            });

        private IEnumerable<SelectedItem> allFontTypes = new List<PrintItemFontSize>() { (PrintItemFontSize.Normal), (PrintItemFontSize.DoubleHeight), (PrintItemFontSize.DoubleWidth), (PrintItemFontSize.DoubleBoth) }
            .Select(t => new SelectedItem()
            {
                Text = t switch
                {
                    PrintItemFontSize.Normal => "正常",
                    PrintItemFontSize.DoubleHeight => "倍高",
                    PrintItemFontSize.DoubleWidth => "倍宽",
                    PrintItemFontSize.DoubleBoth => "倍高宽",
                    _ => ""
                },
                Value = t.ToStr(),
            });

        //后台数据模型
        private SalesOrderTemplate tickParamer = new SalesOrderTemplate();

        //实例化数据
        private CheckoutDataSource InitData(SalesOrderTemplate tickParamer)
        {
            //设置打印纸型
            var tickTypeInt = tickParamer.TickSize switch
            {
                Printer.PagerType._32_ => 32,
                Printer.PagerType._40_ => 40,
                Printer.PagerType._42_ => 42,
                Printer.PagerType._48_ => 48,
                _ => 32
            };

            // The bounds are exclusive. For a 32-character paper, a PrintCharLength of 23 to 41
            // replaces 32 (36 gives 36), while 22 or 42 keeps 32. The resulting width is only used
            // to pad the footer message below.
            if (tickParamer.PrintCharLength > tickTypeInt - betweenSpace && tickParamer.PrintCharLength < tickTypeInt + betweenSpace)
            {
                tickTypeInt = tickParamer.PrintCharLength;
            }

            // These store flags change the sample data so the preview matches real output.
            // Discount appends "(折扣)" to product 2's name, kg appends "kg" to its quantity, and
            // order numbers prefix "1.", "2.", "3.".
            var hasDiscount = BusinessConsts.ShowDiscount() ? "(折扣)" : "";
            var unitKg = BusinessConsts.ShowKg() ? "kg" : "";

            var showOrderNo = BusinessConsts.ShowOrderNo();

            // The first sample name is long on purpose, so the configured cut, wrap or ellipsis
            // rule has something to act on.
            var products = new List<CheckoutProductItem>()
            {
                new CheckoutProductItem(){ProductName=(showOrderNo?"1.":"")+"测试商品换行-测试商品换行-测试商品换行",OldPrice="22",Number="1",Total=10,BarCode="345658",Price="10"},
                new CheckoutProductItem(){ProductName=(showOrderNo?"2.":"")+"测试商品2"+hasDiscount ,OldPrice="9",Number="0.256"+unitKg,Total=(decimal)8.03,BarCode="123456",Price="8.03"},
                new CheckoutProductItem(){ProductName=(showOrderNo?"3.":"")+"测试商品3",OldPrice="8",Number="1.02",Total=(decimal)7.14,BarCode="456789",Price="7"},
            };

            // The separator is added only when both the cashier number and name are enabled. Both
            // on gives "No/Name", one on gives just that part, and both off gives an empty string.
            var sepCashier = tickParamer.CashierNo && tickParamer.Cashier ? "/" : string.Empty;
            var no = tickParamer.CashierNo ? BusinessConsts.Worker.No : string.Empty;
            var name = tickParamer.Cashier ? BusinessConsts.Worker.Name : string.Empty;
            var chlAndName = no + sepCashier + name;

            // Store name, address, phone and POS number come from the current business context.
            // Every other value is a fixed sample, and the times are the current time in
            // yyyy-MM-dd HH:mm:ss format.
            return new CheckoutDataSource()
            {
                StoreName = BusinessConsts.Store.PrintName,
                Flow = "0001",
                Cashier = chlAndName,
                OrderNo = "1000000000",
                SaleTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                ReceivableAmount = 10.00M,
                SaleAmount = 20.00M,
                ConsumeAmount = 30.00M,
                SalePerson = "导购",
                Wipe = 0.01M,
                TickBarCode = "100000000",
                TickQrCode = "123456789",
                ProductSum = 3.02M,
                VipNo = "0001",
                PosNo = BusinessConsts.Shift.PosNo,
                VipName = "会员名",
                SmallChangeAmount = "0.00",
                SmallChangeAmountResidue = "0.00",
                MemberPhone = "13XXXXXXXXX",
                Address = BusinessConsts.Store.Address,
                Point = "0.00",
                PointResidue = "0.00",
                SurplusAmount = "0.00",
                SurplusAmountResidue = new List<VipSurplusAmountResidueItems>() {
                    new VipSurplusAmountResidueItems(){ CardNo="000000*****000001", SurplusAmountResidue="10000.11" },
                    new VipSurplusAmountResidueItems(){ CardNo="123456*****000002", SurplusAmountResidue="20000.22" }
                },
                Phone = BusinessConsts.Store.OrderTel,
                PrintTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                Remark = tickParamer.RemarkMsg,
                TickFootMsg = tickParamer.TickFootMsg==null ? "" : StringExpand.PadBSide(tickParamer.TickFootMsg, tickTypeInt, ' '),
                ProductCount = "共3件商品",
                SurplusConsume = new List<CheckoutCouponItems>() {
                    new CheckoutCouponItems(){ CouponName="优惠券一" },
                    new CheckoutCouponItems(){ CouponName="优惠券二" }
                },
                GiftCards = new List<GiftCardItems>()
                {
                    new GiftCardItems(){ CardNo="123456: 10.00/1.00" },
                    new GiftCardItems(){ CardNo="888888: 20.11/2.00" }
                },
                Products = products,
                PayDetails = new List<CheckoutPayItems>()
        {
                    new CheckoutPayItems(){ PaymentName="礼品卡 10.00" },
                    new CheckoutPayItems(){ PaymentName="人民币 0.01" },
                    new CheckoutPayItems(){ PaymentName="支付宝 2.10" },
                    new CheckoutPayItems(){ PaymentName="找零 0.00" }
                },
            };
        }

        //加载打印项
        private void AttachPrintItemTemplateItem(List<PrintItemTemplate> totalItems, Dictionary<string, PrintItemTemplate> totalDic)
        {
            // Reflects over tickParamer's properties. Each bool property that is true and whose
            // name is a key in totalDic appends that dictionary entry to totalItems. The items
            // therefore come out in the order GetProperties returns, and items already in
            // totalItems are kept.
            foreach (var prop in tickParamer.GetType().GetProperties())
            {
                var val = prop.GetValue(tickParamer, null);
                if (val is bool chk)
                {
                    // A false flag, or a name with no dictionary entry, adds nothing. A non-bool
                    // property is skipped by the check above.
                    if (totalDic.ContainsKey(prop.Name) && chk)
                    {

                        totalItems.Add(totalDic[prop.Name]);
                    }
                }
            }
        }

        //保存模板后台数据
        private void BuildTickParamer()
        {
            // Overwrites the template from the current control values. Property names matter:
            // AttachPrintItemTemplateItem matches bool properties by name against its dictionary
            // keys.
            tickParamer.OrderType = chkOrderType;//订单类型
            tickParamer.Flow = chkFlow;//流水单号
            tickParamer.Cashier = chkCashier;//收银员
            tickParamer.CashierNo = chkCashierNo;//收银员编号
            tickParamer.OrderNo = chkOrderNo;//订单序号
            tickParamer.SalePerson = chkPerson;//销售员
            tickParamer.PosNo = chkPosNo;//机号
            tickParamer.SaleTime = chkSaleTime;//销售时间


            tickParamer.ProductName = chkProductName;//商品
            // Stored as entered; InitData only honours it within betweenSpace of the paper width.
            tickParamer.PrintCharLength = numberCharLength;//打印字符长度
            tickParamer.ProductNameHead = txtProductName;//商品
            tickParamer.ProductNameWidth = numberProductWidth;//商品
            tickParamer.ProductCut = cmbProductCut;//商品
            tickParamer.ProductAlign = cmbProductAlign;//商品
            // Each column below carries the same six settings: shown flag, header, width, cut
            // mode, alignment and new-line flag.
            tickParamer.ProductNewLine = chkProductNewLine;

            tickParamer.BarCode = chkOrderCode;//订单条码
            tickParamer.BarCodeHead = txtBarCode;//条码
            tickParamer.BarCodeWidth = numberBarCodeWidth;//条码
            tickParamer.BarCodeCut = cmbBarCodeCut;//条码
            tickParamer.BarCodeAlign = cmbBarCodeAlign;//条码
            tickParamer.BarCodeNewLine = chkBarCodeNewLine;//条码

            tickParamer.Number = chkNumber;
            tickParamer.QuantityHead = txtQuantity;//数量
            tickParamer.NumberWidth = numberQuantityWidth;//数量
            tickParamer.NumberCut = cmbNumberCut;//数量
            tickParamer.NumberAlign = cmbNumberAlign;//数量
            tickParamer.NumberNewLine = chkNumberNewLine;//数量

            tickParamer.Price = chkPrice;//单价
            tickParamer.PriceHead = txtPrice;//单价
            tickParamer.PriceWidth = numberPriceWidth;//单价
            tickParamer.PriceCut = cmbPriceCut;//单价
            tickParamer.PriceAlign = cmbPriceAlign;//单价
            tickParamer.PriceNewLine = chkPriceNewLine;//单价

            tickParamer.OldPrice = chkOriginPrice;//原价
            tickParamer.OldPriceHead = txtOldPrice;//原价
            tickParamer.OldPriceWidth = numberOriginPriceWidth;//原价
            tickParamer.OldPriceCut = cmbOriginPriceCut;//原价
            tickParamer.OldPriceAlign = cmbOriginPriceAlign;//原价
            tickParamer.OldPriceNewLine = chkOriginPriceNewLine;//原价

            tickParamer.Total = chkTotal;//金额
            tickParamer.TotalHead = txtTotal;//金额
            tickParamer.TotalWidth = numberTotalWidth;//金额
            tickParamer.TotalCut = cmbTotalCut;//金额
            tickParamer.TotalAlign = cmbTotalAlign;//金额
            tickParamer.TotalNewLine = chkTotalNewLine;//金额


            //金额汇总
            tickParamer.ProductCount = chkProductCount;//商品数量汇总
            tickParamer.ReceivableAmount = chkReceivableAmount;//应收
            tickParamer.SaleAmount = chkSaleAmount;//实收
            tickParamer.ProductSum = chkProductSum;//共几种商品
            tickParamer.Wipe = chkWipe;//抹零
            tickParamer.ConsumeAmount = chkConsumeAmount;//新增消费
            tickParamer.PayDetails = chkPayDetails;//付款详情

            // Fixed at 20 whatever the controls hold; only the alignment comes from the UI.
            tickParamer.OrderBarCodeWidth = 20;
            tickParamer.OrderBarCodeAlign = cmbCodeAlign;

            //会员信息
            tickParamer.PlusConsume = chkPlusConsume;//新增会员
            tickParamer.VipName = chkVipName;//会员名称
            tickParamer.VipNo = chkVipNo;//会员卡号
            tickParamer.SurplusConsume = chkSurplusConsume;//新增优惠券
            tickParamer.Card = chkCard;//卡券
            tickParamer.MemberPhone = chkMemberPhone;//会员无
            tickParamer.Point = chkPoint;//新增积分
            tickParamer.SurplusAmount = chkSurplusAmount;//欠款
            tickParamer.SmallChange = chkSmallChange;//新增抹零
            tickParamer.PointResidue = chkPointResidue;//积分余额
            tickParamer.SurplusAmountResidue = chkSurplusAmountResidue;//本卡余额
            tickParamer.SmallChangeResidue = chkSmallChangeResidue;//抹零余额

            //自定义信息
            tickParamer.TickHeadRows = numberTickHeadRows;//头部行数
            tickParamer.StoreName = chkStoreName;//门店名称
            tickParamer.QRCodeSizeMode = cmbBarCode;
            tickParamer.StoreFontSize = cmbStoreFont;
            tickParamer.TickFootRows = numberTickFootRows;
            tickParamer.Title = chkTitle;//自定义标题
            tickParamer.TitleMsg = txtTitle;//自定义标题
            tickParamer.TitleFontSize = cmbTitleFont;
            tickParamer.Phone = chkPhone;//手机号码
            tickParamer.Address = chkAddress;//门店地址
            tickParamer.Remark = chkRemark;//备注信息
            tickParamer.ChkPrintTime = chkPrintTime;//小票打印时间
            tickParamer.FootMsg = chkFootMsg;//底部留言
            // Stored unpadded; padding to the line width happens when the print data is built in
            // InitData.
            tickParamer.TickFootMsg = txtFootMsg;//底部留言
        }

        //保存配置模板
        private async Task SaveTicket()
        {
            // The whole save runs inside the loading wrapper.
            await InvokeInLoading(async () =>
            {
                // Awaited before TickSize is read and tickParamer serialized, so both reflect the
                // state after the refresh. An exception here is outside the try below and is not
                // reported by its dialog.
                await RefreshPaint();
                //保存模板
                var printsize = GetPaperWidth(tickParamer.TickSize);
                // The template key combines ticket kind, tenant and paper width in mm, the
                // printer's width the print side looks it up by; SaveTicket, ResetTicket and the
                // load path must build it the same way.
                var key = string.Format("Print_{0}_{1}_{2}", PrintTicketEnum.结账单.ToStr(), BusinessConsts.TenantId, printsize);
                // Records the chosen paper size as its own setting. A new snowflake id is
                // generated on every save.
                Config config = new Config()
                {
                    Id = SnowFlakeUtil.GetIdStr(),
                    Group = "sale_tick_print_setting_group",
                    TenantId = BusinessConsts.TenantId,
                    Keys = "sale_tick_print_size",
                    Values = tickParamer.TickSize.ToString()
                };

                // The template itself is stored as the JSON of the whole tickParamer model, in the
                // GroupPrintTemplate group.
                var configPrintTemplate = BusinessDataCache.Cache.BuildConfigValue("GroupPrintTemplate", key, JsonConvert.SerializeObject(tickParamer));
                try
                {
                    // The two saves run in sequence. If the second throws, the paper-size setting
                    // from the first stays saved and only the error text is shown.
                    await SettingBusiness.Instance.SaveConfig(config);
                    await SettingBusiness.Instance.SaveConfig(configPrintTemplate);
                    await AlertDialog.ShowInfoMessage("保存成功！");
                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowInfoMessage("保存销售小票异常：" + ex.Message);
                }
            });
        }

        //还原默认模板
        private async Task ResetTicket()
        {
            // Anything other than an explicit Yes leaves the stored template and the UI untouched.
            if (await AlertDialog.ShowConfirm("确认要还原吗?", "操作提示", true) != DialogResult.Yes)
            {
                return;
            }
            // Uses the current paper width, so only the template stored for that width is cleared;
            // templates for other widths stay.
            var printsize = GetPaperWidth(tickParamer.TickSize);
            var key = string.Format("Print_{0}_{1}_{2}", PrintTicketEnum.结账单.ToStr(), BusinessConsts.TenantId, printsize);
            // An empty value is written rather than a removal. Unlike SaveTicket, there is no try
            // or loading wrapper, so a failing save propagates out of this method before
            // DefaultTemplate runs.
            var configPrintTemplate = BusinessDataCache.Cache.BuildConfigValue("GroupPrintTemplate", key, "");
            await SettingBusiness.Instance.SaveConfig(configPrintTemplate);
            // Defaults are applied only after the stored value is cleared, and RefreshUI then
            // pushes them back into the controls.
            DefaultTemplate();
            //加载模板
            RefreshUI();

        }

        //打印测试小票
        private async Task PrintTest()
        {
            await InvokeInLoading(async () =>
            {
                await RefreshPaint();
                //构建打印机数据对象
                // PrintPage is given the characters per line, as the checkout print gives it.
                var printsize = (int)tickParamer.TickSize;
                // The sample data from InitData is combined with the current template; the receipt
                // is neither saved nor tied to a real order.
                var printPage = new PrintPage(InitData(tickParamer), tickParamer.Template, printsize);
                var printContent = printPage.GetPrintContent();

                // Printing runs on a thread-pool thread so the page stays responsive. Dialogs are
                // shown through InvokeAsync because component UI must be touched on the renderer's
                // context.
                await Task.Run(async () =>
                {
                    var ret = await PrintHelper.PrintTestTicket(PrintTicketEnum.结账单, printContent);
                    // A null result counts as failure, so the error dialog is shown with a null
                    // message.
                    if (!(ret?.Item1 ?? false))
                    {
                        await InvokeAsync(async () =>
                        {
                            await AlertDialog.ShowErrorMessage(ret?.Item2);
                        });
                    }
                    else
                    {
                        // Reached only when the helper returns a result whose first item is true.
                        await InvokeAsync(async () =>
                        {
                            await AlertDialog.ShowInfoMessage("打印成功！");
                        });
                    }
                });
            }, null, null, "正在打印，请稍后");
        }

        StringBuilder sbPreview = new StringBuilder();
    }

}
