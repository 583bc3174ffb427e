/*
 * Builds a sale-receipt print template from the current tickParamer settings and renders a preview
 * of it as absolutely positioned HTML rows in the page's sbPreview buffer. RefreshPaint first
 * settles a working character width, printSize. It then creates PrintItemTemplate items, many made
 * with DeepCloneByEmit from an earlier item and then given new fields, and groups them into
 * PrintArea sections whose contents depend on tickParamer flags. Several item instances, such as
 * lineDefault and line2, sit in more than one area, so a later change to one of them shows up
 * everywhere it is used. The finished template is stored on tickParamer and combined with InitData
 * output in a PrintPage. That page is turned into a PGrid and walked row by row to emit the
 * preview markup.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    public partial class TicketForSaleSetting : BasePage
    {

        /// <summary>
        /// Regenerates the whole preview synchronously on every call and returns an already
        /// completed task; nothing is awaited. The order of steps matters: widths must be fixed
        /// before items are built, all areas must exist before PrintPage lays them out, and
        /// sbPreview is rewritten only after the grid has been produced.
        /// </summary>
        private Task RefreshPaint()
        {
            // Runs before any field of tickParamer is read, so every branch below sees the values
            // it prepares.
            BuildTickParamer();
            //纸张宽度对应的字符数
            int printSize;
            // Only paper sizes whose integer value is 32, 40, 42 or 48 are used directly as the
            // character width; any other TickSize, for example one whose integer value is 58,
            // falls back to 32.
            switch ((int)tickParamer.TickSize)
            {
                case 32:
                case 40:
                case 42:
                case 48:
                    printSize = (int)tickParamer.TickSize;
                    break;
                default:
                    printSize = 32;
                    break;
            }
            // An unset character length of zero takes the width chosen above and is written back,
            // so a size of 42 with PrintCharLength 0 leaves PrintCharLength at 42.
            if (tickParamer.PrintCharLength == 0)
            {
                tickParamer.PrintCharLength = printSize;
            }
            // When this check passes, the configured PrintCharLength replaces printSize, and every
            // width below, including the dash count of the separator rule, uses that value.
            if (tickParamer.PrintCharLength > printSize - betweenSpace || tickParamer.PrintCharLength < printSize + betweenSpace)
            {
                printSize = tickParamer.PrintCharLength;
            }
            // Root object that collects every PrintArea built below; it ends up both on
            // tickParamer and inside the PrintPage used for the preview.
            var template = new CheckoutPrintTemplate();
            //分割线
            var lineDefault = new PrintItemTemplate
            {
                Align = PrintItemAlign.居中对齐,
                NewLine = true,
                Width = printSize,
                ItemType = PrintItemType.文本,
                ItemCode = PrintItemNameEnums.订单完成,
                DefaultValue = "-".PadRight(printSize, '-')
            };
            // line2 is a spacer: a single-space value with IsPrintEmpty set so the row is still
            // emitted. The same instance serves as the blank row after the sale label, the blank
            // row before the footer message and every head and foot padding row. lineDefault above
            // is a dash rule exactly printSize wide (32 dashes at width 32) and is shared by areas
            // 2, 3, 5, 7, 9, 13 and 14.
            var line2 = lineDefault.DeepCloneByEmit();
            line2.DefaultValue = " ";
            line2.IsPrintEmpty = true;

            //标题
            var title = new PrintItemTemplate
            {
                Align = PrintItemAlign.居中对齐,
                CutType = PrintItemCutType.折行,
                NewLine = true,
                Width = printSize,
                FontSize = tickParamer.TitleFontSize,
                ItemType = PrintItemType.文本,
                ItemCode = PrintItemNameEnums.订单完成,
                IsPrintEmpty = true,
                DefaultValue = tickParamer.TitleMsg
            };

            //门店
            var store = new PrintItemTemplate
            {
                Align = PrintItemAlign.居中对齐,
                CutType = PrintItemCutType.折行,
                NewLine = true,
                Width = printSize,
                FontSize = tickParamer.StoreFontSize,
                ItemType = PrintItemType.文本,
                ItemCode = PrintItemNameEnums.门店,
                IsPrintEmpty = true,
                DefaultValue = BusinessConsts.Store.PrintName
            };

            //销售小票
            var sale = store.DeepCloneByEmit();
            // sale is cloned from store and keeps its centred, wrapping, full-width layout but
            // prints at single size; its text is the enum member name obtained through ToString
            // rather than a data field.
            sale.FontSize = PrintItemFontSize.一倍长高大;
            sale.ItemCode = PrintItemNameEnums.订单完成;
            sale.DefaultValue = PrintTicketEnum.SaleType退货单.ToString();
            //流水号
            var flow = store.DeepCloneByEmit();
            // flow is cloned from store and switched to a titled, left-aligned, double-size line;
            // posCode, guide, number, cashier and time are then cloned from it step by step, so
            // each keeps the fields set here unless it overrides them.
            flow.FontSize = PrintItemFontSize.二倍长高大;
            flow.ItemCode = PrintItemNameEnums.流水号;
            flow.Title = "流水号";
            flow.NewLine = true;
            flow.CutType = PrintItemCutType.折行;
            flow.Align = PrintItemAlign.左对齐;
            //Pos号
            var posCode = flow.DeepCloneByEmit();
            posCode.ItemCode = PrintItemNameEnums.POS号;
            posCode.FontSize = PrintItemFontSize.一倍长高大;
            posCode.Title = "Pos号";

            //导购                
            var guide = posCode.DeepCloneByEmit();
            // guide differs from posCode only in title and item code, so both share font and width
            // settings when they go through AdaptiveLayout together.
            guide.Title = "导购";
            guide.ItemCode = PrintItemNameEnums.导购;
            //单号
            var number = posCode.DeepCloneByEmit();
            // number resets its width to the full printSize and forces a new line; cashier and
            // time are cloned from number, so all three sit on full-width lines of their own.
            number.Title = "单号";
            number.ItemCode = PrintItemNameEnums.编号;
            number.ItemType = PrintItemType.文本;
            number.Width = printSize;
            number.Align = PrintItemAlign.左对齐;
            number.NewLine = true;
            //收银员
            var cashier = number.DeepCloneByEmit();
            cashier.ItemCode = PrintItemNameEnums.操作员;
            cashier.Title = "收银员";
            //销售时间
            var time = number.DeepCloneByEmit();
            time.Title = "销售时间";
            // time uses the 销售时间 item type with the custom date-format code, so its value comes
            // from the sale time rather than from a plain text field.
            time.ItemType = PrintItemType.销售时间;
            time.ItemCode = PrintItemNameEnums.日期自定义格式;

            // posGuideList holds only posCode and guide, the items handed to
            // PrintHelper.AdaptiveLayout. They are the same instances placed in singelGuidList, so
            // whatever widths that call assigns also apply in area1, while singelGuidList fixes
            // the print order of the header.
            var posGuideList = new List<PrintItemTemplate>();
            var singelGuidList = new List<PrintItemTemplate>();
            //title area
            if (tickParamer.Title)
            {
                singelGuidList.Add(title);
            }
            if (tickParamer.StoreName)
            {
                singelGuidList.Add(store);
            }
            if (tickParamer.OrderType)
            {
                // The order-type label is always followed by the blank spacer line2.
                singelGuidList.Add(sale);
                singelGuidList.Add(line2);
            }
            if (tickParamer.Flow)
            {
                singelGuidList.Add(flow);

            }
            if (tickParamer.PosNo)
            {
                singelGuidList.Add(posCode);
                posGuideList.Add(posCode);
            }
            if (tickParamer.SalePerson)
            {
                singelGuidList.Add(guide);
                posGuideList.Add(guide);
            }
            // Either cashier flag adds the same single cashier item, so enabling both still prints
            // it once.
            if (tickParamer.Cashier || tickParamer.CashierNo)
            {
                singelGuidList.Add(cashier);
            }
            if (tickParamer.OrderNo)
            {
                singelGuidList.Add(number);
            }
            if (tickParamer.SaleTime)
            {
                singelGuidList.Add(time);
            }
            //自适应各个项的宽度
            PrintHelper.AdaptiveLayout(posGuideList, printSize);
            // Fixed header area. An empty LoopDataSourceProperty marks the areas that are not
            // repeated; area4, area6, area8, area12 and areaCoupon below name a source property
            // instead.
            var area1 = new PrintArea()
            {
                Items = singelGuidList,
                LoopDataSourceProperty = "",
                SortIndex = 1
            };
            // area two
            var items = new List<PrintItemTemplate>();
            // colNum counts the enabled product columns, from zero to six, and drives the shared
            // heading width below.
            int colNum = 0;//根据具体表头来计算每个表头项所占的列数
            // itemheader is the product-name heading. With barcodes on, its text joins the name
            // and barcode headings with a slash, because the barcode gets no heading item of its
            // own. itemheader2 to itemheader5 take their alignment from the matching data columns.
            var itemheader = new PrintItemTemplate
            {
                ItemCode = PrintItemNameEnums.订单完成,
                Align = tickParamer.ProductAlign,
                NewLine = false,
                CutType = PrintItemCutType.不处理,
                ItemType = PrintItemType.文本,
                FontSize = PrintItemFontSize.一倍长高大,
                DefaultValue = tickParamer.BarCode ? tickParamer.ProductNameHead + "/" + tickParamer.BarCodeHead : tickParamer.ProductNameHead
            };
            var itemheader2 = itemheader.DeepCloneByEmit();
            itemheader2.DefaultValue = tickParamer.QuantityHead;
            itemheader2.Align = tickParamer.NumberAlign;
            var itemheader3 = itemheader.DeepCloneByEmit();
            itemheader3.DefaultValue = tickParamer.PriceHead;
            itemheader3.Align = tickParamer.PriceAlign;
            var itemheader4 = itemheader.DeepCloneByEmit();
            itemheader4.DefaultValue = tickParamer.OldPriceHead;
            itemheader4.Align = tickParamer.OldPriceAlign;
            var itemheader5 = itemheader.DeepCloneByEmit();
            itemheader5.DefaultValue = tickParamer.TotalHead;
            itemheader5.Align = tickParamer.TotalAlign;
            // The rule is added first, so items is never empty and the LastOrDefault calls below
            // always find an item.
            items.Add(lineDefault);//分割线
            if (tickParamer.ProductName)
            {
                colNum++;
                items.Add(itemheader);//商品名称
            }
            // BarCode adds to the column count but adds no heading item; its share of the width is
            // folded into the name heading below.
            if (tickParamer.BarCode)
            {
                colNum++;//商品条码
            }
            if (tickParamer.Number)
            {
                colNum++;//数量
                items.Add(itemheader2);
            }
            if (tickParamer.Price)
            {
                colNum++;//价格
                items.Add(itemheader3);
            }
            if (tickParamer.OldPrice)
            {
                colNum++;//原价
                items.Add(itemheader4);
            }
            if (tickParamer.Total)
            {
                colNum++;//小计
                items.Add(itemheader5);
            }


            // The integer division already truncates, so Floor changes nothing more, and Math.Max
            // keeps the divisor at 1 when no column is enabled. Example: printSize 42 with five
            // columns gives 42 / 5 = 8.
            int itemwidth = (int)Math.Floor(StringExtend.GetDecimal(printSize / Math.Max(colNum, 1)));

            //个别机型会剩余一个字符宽度，导致换行，给它多加一个
            if (printSize >= 42 && colNum < 6)
            {
                // The extra character applies only from width 42 upward and only when fewer than
                // all six columns are on: 42 / 5 = 8 becomes 9, while 32 / 5 = 6 stays 6.
                itemwidth += 1;
            }

            //漫星机器，商品名称长度取两倍，保证字段不压到下面的条码
            itemheader.Width = tickParamer.BarCode ? itemwidth * 2 : itemwidth;
            itemheader2.Width = itemwidth;
            itemheader3.Width = itemwidth;
            itemheader4.Width = itemwidth;
            itemheader5.Width = itemwidth;

            // Forces the final heading onto a new line; if no column flag is on, the last item is
            // the shared lineDefault, whose NewLine is already true.
            items.LastOrDefault().NewLine = true;//每行最后一个字段都换行
            //如果是宽80纸张，每行最后一个字段的宽度要加上纸张少的2个字符
            if (tickParamer.TickSize == PagerType.rollWidth80_ChineseCount32 ||
                tickParamer.TickSize == PagerType.rollWidth76_ChineseCount32)
            {

                // Adjusts the last item so that the widths in items add up to twice the integer
                // TickSize value T: with a width sum S and a last width L, the new last width is L
                // − (S − 2T), and the total becomes 2T. The sum includes lineDefault's printSize
                // width. When no heading is enabled, the last item is lineDefault itself, so its
                // width changes in every area that reuses it.
                items.LastOrDefault().Width -= items.Sum(x => x.Width) - (int)tickParamer.TickSize * 2;
            }
            var area2 = new PrintArea
            {
                Items = items,
                LoopDataSourceProperty = "",
                SortIndex = 2
            };
            //area three 
            var area3 = new PrintArea
            {
                Items = new List<PrintItemTemplate> { lineDefault },
                LoopDataSourceProperty = "",
                SortIndex = 3
            };


            //商品循环
            //商品名称
            var productName = new PrintItemTemplate
            {
                ItemCode = PrintItemNameEnums.IMEI号_商品明细,
                Width = tickParamer.ProductNameWidth,
                Align = tickParamer.ProductAlign,
                NewLine = tickParamer.ProductNewLine,
                CutType = tickParamer.ProductCut,
                ItemType = PrintItemType.文本,
                FontSize = PrintItemFontSize.一倍长高大,
                Sort = 0
            };
            //商品条码
            var productBarCode = productName.DeepCloneByEmit();
            // productBarCode and the other per-product columns take width, alignment, new-line and
            // cut behaviour directly from tickParamer, while Sort gives each column a fixed slot
            // from 0 for the name to 5 for the total.
            productBarCode.ItemCode = PrintItemNameEnums.商品条码;
            productBarCode.ItemType = PrintItemType.文本;
            productBarCode.Width = tickParamer.BarCodeWidth;
            productBarCode.Align = tickParamer.BarCodeAlign;
            productBarCode.NewLine = tickParamer.BarCodeNewLine;
            productBarCode.CutType = tickParamer.BarCodeCut;
            productBarCode.Sort = 1;
            //数量
            var productQuantity = productName.DeepCloneByEmit();
            productQuantity.ItemCode = PrintItemNameEnums.数量;
            productQuantity.Width = tickParamer.NumberWidth;
            productQuantity.Align = tickParamer.NumberAlign;
            productQuantity.NewLine = tickParamer.NumberNewLine;
            productQuantity.CutType = tickParamer.NumberCut;
            productQuantity.Sort = 2;
            //原价
            var productOldPrice = productName.DeepCloneByEmit();
            // Sort places old price at 3 and price at 4, the reverse of the order in which
            // itemsLoop and the area2 headings add them.
            productOldPrice.ItemCode = PrintItemNameEnums.零售价;
            productOldPrice.Width = tickParamer.OldPriceWidth;
            productOldPrice.Align = tickParamer.OldPriceAlign;
            productOldPrice.NewLine = tickParamer.OldPriceNewLine;
            productOldPrice.CutType = tickParamer.OldPriceCut;
            productOldPrice.Sort = 3;
            //价格
            var productPrice = productName.DeepCloneByEmit();
            productPrice.ItemCode = PrintItemNameEnums.成交价;
            productPrice.CutType = PrintItemCutType.追加空行;
            productPrice.Width = tickParamer.PriceWidth;
            productPrice.Align = tickParamer.PriceAlign;
            productPrice.NewLine = tickParamer.PriceNewLine;
            productPrice.CutType = tickParamer.PriceCut;
            productPrice.Sort = 4;
            //合计
            var productTotal = productName.DeepCloneByEmit();
            productTotal.NewLine = true;
            productTotal.Width = tickParamer.TotalWidth;
            productTotal.ItemCode = PrintItemNameEnums.成交金额;
            productTotal.CutType = PrintItemCutType.追加空行;
            productTotal.Align = tickParamer.TotalAlign;
            productTotal.NewLine = tickParamer.TotalNewLine;
            productTotal.CutType = tickParamer.TotalCut;
            productTotal.Sort = 5;

            var itemsLoop = new List<PrintItemTemplate>();
            // Chooses the leading product columns: name alone, barcode alone, or both. The else
            // branch also covers both flags being off, so the loop always starts with at least one
            // item and the NewLine assignment below never meets an empty list.
            if (tickParamer.ProductName && !tickParamer.BarCode)
            {
                itemsLoop.Add(productName);
            }
            else if (!tickParamer.ProductName && tickParamer.BarCode)
            {
                itemsLoop.Add(productBarCode);
            }
            else
            {
                itemsLoop.Add(productName);
                itemsLoop.Add(productBarCode);
            }
            //如果商品换行或出现多条信息
            if (!tickParamer.BarCode && tickParamer.ProductNewLine)
            {

                // When the name ends its own line and no barcode follows, this empty placeholder
                // with the name heading's width takes the name's slot on the next line, so the
                // following columns are pushed right by that width.
                itemsLoop.Add(new PrintItemTemplate
                {
                    ItemCode = PrintItemNameEnums.临时缓存,//不存在的编码，为结算表体循环回车换行使用
                    Width = itemheader.Width,
                    NewLine = false,
                    Title = "",
                    IsPrintEmpty = true
                });
            }
            // Numeric columns follow in quantity, price, old price, total order, matching the
            // order of their headings in area2.
            if (tickParamer.Number)
            {
                itemsLoop.Add(productQuantity);
            }
            if (tickParamer.Price)
            {
                itemsLoop.Add(productPrice);
            }
            if (tickParamer.OldPrice)
            {
                itemsLoop.Add(productOldPrice);
            }
            if (tickParamer.Total)
            {
                itemsLoop.Add(productTotal);
            }
            // The last product column always ends the printed line, whatever its own NewLine
            // setting.
            itemsLoop.LastOrDefault().NewLine = true;
            // Unlike the fixed areas, area4 names Products as its LoopDataSourceProperty, the
            // source property whose entries this row of columns is repeated for.
            var area4 = new PrintArea
            {
                Items = itemsLoop,
                LoopDataSourceProperty = "Products",
                SortIndex = 4
            };
            //area five
            //商品个数
            var productCount = cashier.DeepCloneByEmit();
            // productCount is cloned from cashier, so it keeps that single-size layout, but with
            // the title cleared and the full printSize width.
            productCount.ItemCode = PrintItemNameEnums.商品个数;
            productCount.ItemType = PrintItemType.文本;
            productCount.Align = PrintItemAlign.左对齐;
            productCount.Width = printSize;
            productCount.NewLine = true;
            productCount.Title = "";
            //应收金额
            var payable = new PrintItemTemplate
            {
                ItemCode = PrintItemNameEnums.应收,
                ItemType = PrintItemType.文本,
                Title = "实付",
                CutType = PrintItemCutType.折行,
                IsPrintEmpty = true,
                Align = PrintItemAlign.左对齐,
            };
            //原价
            var res = payable.DeepCloneByEmit();
            // res, fav and all are cloned from payable, and none of the four has a Width set here;
            // when enabled, they get widths only through the AdaptiveLayout call below.
            res.ItemCode = PrintItemNameEnums.原价;
            res.Title = "原价";
            //优惠
            var fav = payable.DeepCloneByEmit();
            fav.ItemCode = PrintItemNameEnums.优惠;
            fav.Title = "优惠";

            //商品数量
            var all = payable.DeepCloneByEmit();
            all.ItemCode = PrintItemNameEnums.课程数量;
            all.Title = "总数量";
            var col5List = new List<PrintItemTemplate>
            {
                lineDefault
            };
            // col5List is what prints; area5Only collects just the enabled summary fields, so the
            // rule and the pay-details heading stay out of the layout call.
            var area5Only = new List<PrintItemTemplate>();
            if (tickParamer.ProductCount)
            {
                col5List.Add(productCount);
                area5Only.Add(productCount);
            }
            if (tickParamer.ProductSum)
            {
                col5List.Add(all);
                area5Only.Add(all);
            }
            if (tickParamer.ReceivableAmount)
            {
                col5List.Add(payable);
                area5Only.Add(payable);
            }
            if (tickParamer.SaleAmount)
            {
                col5List.Add(res);
                area5Only.Add(res);
            }
            if (tickParamer.ConsumeAmount)
            {
                col5List.Add(fav);
                area5Only.Add(fav);
            }
            // payDetails is a full-width fixed heading. It is added after a second use of
            // lineDefault only when PayDetails is on, and it also serves as the clone source for
            // the gift-card heading and the coupon title.
            var payDetails = res.DeepCloneByEmit();//付款详情
            payDetails.Align = PrintItemAlign.左对齐;
            payDetails.Width = printSize;
            payDetails.ItemType = PrintItemType.文本;
            payDetails.ItemCode = PrintItemNameEnums.订单完成;
            payDetails.DefaultValue = "付款详情";
            payDetails.Title = "";
            payDetails.NewLine = true;
            if (tickParamer.PayDetails)
            {
                col5List.Add(lineDefault);
                col5List.Add(payDetails);
            }
            // Same layout call as for area1, applied with printSize to the enabled summary fields;
            // productCount is among them when enabled, even though its width was already set to
            // printSize above.
            PrintHelper.AdaptiveLayout(area5Only, printSize);
            var area5 = new PrintArea
            {
                Items = col5List,
                LoopDataSourceProperty = "",
                SortIndex = 5
            };


            //area 6 付款详情循环
            var col6List = new List<PrintItemTemplate>();
            if (tickParamer.PayDetails)
            {
                var payDetailHeader = payable.DeepCloneByEmit();//付款
                payDetailHeader.ItemCode = PrintItemNameEnums.支付方式名称;
                payDetailHeader.ItemType = PrintItemType.文本;
                payDetailHeader.NewLine = false;
                payDetailHeader.Align = PrintItemAlign.左对齐;
                payDetailHeader.Title = "";
                payDetailHeader.DefaultValue = "";
                // One payment-method name per PayDetails entry, half the line wide: 16 at width
                // 32, 21 at 42. Of all the areas, only this one sets AvgSpacing.
                payDetailHeader.Width = printSize / 2;
                col6List.Add(payDetailHeader);
            }
            var area6 = new PrintArea
            {
                Items = col6List,
                LoopDataSourceProperty = "PayDetails",
                SortIndex = 6,
                AvgSpacing = true
            };

            //会员
            //会员姓名
            var vipName = "会员姓名";
            // Each label string is used twice: as the fixed text of a left-hand label item and as
            // input to GetItemSpacing, so a label and its value on the same row get widths
            // computed from the same text.
            var vipCode = "会员号";
            var plus = "Plus优惠";//Plus优惠
            var bal = "会员零钱存入";
            var balRes = "会员零钱剩余";//会员零钱剩余
            var mobile = "会员手机号"; //会员手机号     
            var cardSpent = "储值卡消费";
            var cardBal = "储值卡余额";
            var pointBal = "本次积分";
            var pointRes = "剩余积分";
            var cardTitle = "礼品卡消费(本次/剩余)";
            // vipcodeHeader is the right-aligned value item and the clone source for the other
            // value headers. It ends its line, while each matching label item below does not, so a
            // label and its value share one row.
            var vipcodeHeader = payable.DeepCloneByEmit();//会员号
            vipcodeHeader.ItemCode = PrintItemNameEnums.会员等级;
            vipcodeHeader.ItemType = PrintItemType.文本;
            vipcodeHeader.Title = "";
            vipcodeHeader.DefaultValue = "";
            vipcodeHeader.NewLine = true;
            // Each value header's width comes from GetItemSpacing with the label text, printSize
            // and right alignment; its label item uses the same text with left alignment.
            vipcodeHeader.Width = PrintHelper.GetItemSpacing(vipCode, printSize, PrintItemAlign.右对齐);
            vipcodeHeader.Align = PrintItemAlign.右对齐;
            vipcodeHeader.CutType = PrintItemCutType.折行;

            var vipNameHeader = vipcodeHeader.DeepCloneByEmit();//会员姓名 
            vipNameHeader.ItemCode = PrintItemNameEnums.会员姓名;
            vipNameHeader.Width = PrintHelper.GetItemSpacing(vipName, printSize, PrintItemAlign.右对齐);
            var pointBalHeader = vipcodeHeader.DeepCloneByEmit();//本次积分 
            pointBalHeader.ItemCode = PrintItemNameEnums.本次积分;
            pointBalHeader.Width = PrintHelper.GetItemSpacing(pointBal, printSize, PrintItemAlign.右对齐);
            var pointResHeader = vipcodeHeader.DeepCloneByEmit();//剩余积分 
            pointResHeader.ItemCode = PrintItemNameEnums.剩余积分;
            pointResHeader.Width = PrintHelper.GetItemSpacing(pointRes, printSize, PrintItemAlign.右对齐);
            var cardSpentHeader = vipcodeHeader.DeepCloneByEmit();//储值卡消费 
            cardSpentHeader.ItemCode = PrintItemNameEnums.储值卡消费;
            cardSpentHeader.Width = PrintHelper.GetItemSpacing(cardSpent, printSize, PrintItemAlign.右对齐);
            var cardTitleHeader = vipcodeHeader.DeepCloneByEmit();//礼品卡
            cardTitleHeader.ItemCode = PrintItemNameEnums.礼品卡;
            cardTitleHeader.Align = PrintItemAlign.右对齐;
            cardTitleHeader.NewLine = true;
            // The gift-card value is right-aligned in printSize − 22 characters, which pairs with
            // the 22-wide vipBlank in area8 to fill the line: 22 + 10 at width 32, 22 + 20 at
            // width 42.
            cardTitleHeader.Width = printSize - 22;
            var plusHeader = vipcodeHeader.DeepCloneByEmit();//Plus优惠 
            plusHeader.ItemCode = PrintItemNameEnums.Plus优惠;
            plusHeader.Width = PrintHelper.GetItemSpacing(plus, printSize, PrintItemAlign.右对齐);
            var balHeader = vipcodeHeader.DeepCloneByEmit();//会员零钱
            balHeader.ItemCode = PrintItemNameEnums.会员零钱;
            balHeader.Width = PrintHelper.GetItemSpacing(bal, printSize, PrintItemAlign.右对齐);
            var balResHeader = vipcodeHeader.DeepCloneByEmit();//会员零钱剩余 
            balResHeader.ItemCode = PrintItemNameEnums.会员零钱剩余;
            balResHeader.Width = PrintHelper.GetItemSpacing(balRes, printSize, PrintItemAlign.右对齐);
            var mobileHeader = vipcodeHeader.DeepCloneByEmit();//会员手机号 
            mobileHeader.ItemCode = PrintItemNameEnums.会员手机号;
            mobileHeader.Width = PrintHelper.GetItemSpacing(mobile, printSize, PrintItemAlign.右对齐);


            // Label items print their own DefaultValue text left-aligned, use the same fixed 订单完成
            // code as the other constant texts, and keep NewLine false so the value header follows
            // on the same row.
            var vipcodePrint = new PrintItemTemplate
            {
                Align = PrintItemAlign.左对齐,
                CutType = PrintItemCutType.追加空行,
                DefaultValue = vipCode,
                ItemCode = PrintItemNameEnums.订单完成,
                NewLine = false,
                Width = PrintHelper.GetItemSpacing(vipCode, printSize, PrintItemAlign.左对齐)
            };
            var vipNamePrint = vipcodePrint.DeepCloneByEmit();//会员姓名 
            vipNamePrint.DefaultValue = vipName;
            vipNamePrint.Width = PrintHelper.GetItemSpacing(vipName, printSize, PrintItemAlign.左对齐);
            var pointBalPrint = vipcodePrint.DeepCloneByEmit();//本次积分 
            pointBalPrint.DefaultValue = pointBal;
            pointBalPrint.Width = PrintHelper.GetItemSpacing(pointBal, printSize, PrintItemAlign.左对齐);
            var pointResPrint = vipcodePrint.DeepCloneByEmit();//剩余积分 
            pointResPrint.DefaultValue = pointRes;
            pointResPrint.Width = PrintHelper.GetItemSpacing(pointRes, printSize, PrintItemAlign.左对齐);
            var cardSpentPrint = vipcodePrint.DeepCloneByEmit();//储值卡消费 
            cardSpentPrint.DefaultValue = cardSpent;
            cardSpentPrint.Width = PrintHelper.GetItemSpacing(cardSpent, printSize, PrintItemAlign.左对齐);
            var cardBalPrint = vipcodePrint.DeepCloneByEmit();//储值卡余额 
            // cardBalPrint, unlike the other labels, ends its line and has no value header in
            // col7; the matching values come from the SurplusAmountResidue loop in area8.
            cardBalPrint.NewLine = true;
            cardBalPrint.DefaultValue = cardBal;
            cardBalPrint.Width = PrintHelper.GetItemSpacing(cardBal, printSize, PrintItemAlign.左对齐);
            var plusPrint = vipcodePrint.DeepCloneByEmit();//Plus优惠 
            plusPrint.DefaultValue = plus;
            plusPrint.Width = PrintHelper.GetItemSpacing(plus, printSize, PrintItemAlign.左对齐);
            var balPrint = vipcodePrint.DeepCloneByEmit();//会员零钱 
            balPrint.DefaultValue = bal;
            balPrint.Width = PrintHelper.GetItemSpacing(bal, printSize, PrintItemAlign.左对齐);
            var balResPrint = vipcodePrint.DeepCloneByEmit();//会员零钱剩余
            balResPrint.DefaultValue = balRes;
            balResPrint.Width = PrintHelper.GetItemSpacing(balRes, printSize, PrintItemAlign.左对齐);
            var mobilePrint = vipcodePrint.DeepCloneByEmit();//会员手机号 
            mobilePrint.DefaultValue = mobile;
            mobilePrint.Width = PrintHelper.GetItemSpacing(mobile, printSize, PrintItemAlign.左对齐);
            var vipBlank = payable.DeepCloneByEmit();//储值卡余额 
            vipBlank.ItemCode = PrintItemNameEnums.临时缓存;//不存在的编码，输出一空格
            vipBlank.ItemType = PrintItemType.文本;
            vipBlank.NewLine = false;
            vipBlank.Align = PrintItemAlign.左对齐;
            // vipBlank is a 22-wide empty cell with the 临时缓存 code; it sits before the gift-card
            // value in area8 and is the clone source for cardBlank.
            vipBlank.Width = 22;
            vipBlank.Title = "";
            var col7 = new List<PrintItemTemplate>();
            col7.Add(lineDefault);
            // Pairs each label and value item with the flag that enables it, with every label
            // listed next to its value. Each key is a distinct instance; a repeated key would make
            // the initializer's Add throw ArgumentException.
            foreach (var x in new Dictionary<PrintItemTemplate, bool>
            {
                { vipcodePrint,tickParamer.VipNo},{vipcodeHeader,tickParamer.VipNo},
                { mobilePrint,tickParamer.MemberPhone},{mobileHeader,tickParamer.MemberPhone},
                { vipNamePrint,tickParamer.VipName},{vipNameHeader,tickParamer.VipName},
                { pointBalPrint,tickParamer.Point},{pointBalHeader,tickParamer.Point},
                { pointResPrint,tickParamer.PointResidue},{pointResHeader,tickParamer.PointResidue},
                { plusPrint,tickParamer.PlusConsume},{plusHeader,tickParamer.PlusConsume},
                { balPrint,tickParamer.SmallChange},{balHeader,tickParamer.SmallChange},
                { balResPrint,tickParamer.SmallChangeResidue},{balResHeader,tickParamer.SmallChangeResidue},
                { cardSpentPrint,tickParamer.SurplusAmount},{cardSpentHeader,tickParamer.SurplusAmount},
                { cardBalPrint,tickParamer.SurplusAmountResidue}

            })
            {
                if (x.Value)
                {
                    col7.Add(x.Key);
                }
            }
            // A list holding only the rule means no member field is enabled, so it is emptied and
            // no lone separator prints.
            if (col7.Count == 1)
            {
                col7.Clear();
            }
            var area7 = new PrintArea
            {
                Items = col7,
                LoopDataSourceProperty = "",
                SortIndex = 7
            };
            var col8 = new List<PrintItemTemplate>();
            if (tickParamer.SurplusAmountResidue)
            {
                col8.Add(vipBlank);//储值卡余额 
                col8.Add(cardTitleHeader);
            }
            // area8 repeats SortIndex 7 from area7 and is added to PrintAreas right after it; for
            // each SurplusAmountResidue entry it prints the blank cell and then the value.
            var area8 = new PrintArea
            {
                Items = col8,
                LoopDataSourceProperty = "SurplusAmountResidue",
                SortIndex = 7
            };

            //礼品卡循环
            var col9 = new List<PrintItemTemplate>();
            var col9Needhide = new List<PrintItemTemplate>();
            // The rule and the gift-card heading go into fixed area9. cardBlank goes into area12,
            // which loops over GiftCards and prints one centred full-width line per card. Both
            // areas share SortIndex 8.
            if (tickParamer.Card)
            {
                col9.Add(lineDefault);
                if (tickParamer.Card)
                {
                    var giftHeader = payDetails.DeepCloneByEmit();//礼品卡
                    giftHeader.DefaultValue = cardTitle;
                    col9.Add(giftHeader);

                    var cardBlank = vipBlank.DeepCloneByEmit();
                    cardBlank.Align = PrintItemAlign.居中对齐;
                    cardBlank.Width = printSize;
                    cardBlank.NewLine = true;
                    col9Needhide.Add(cardBlank);
                }
            }
            var area9 = new PrintArea
            {
                Items = col9,
                LoopDataSourceProperty = "",
                SortIndex = 8
            };
            var area12 = new PrintArea
            {
                Items = col9Needhide,
                LoopDataSourceProperty = "GiftCards",
                SortIndex = 8
            };



            //area 13
            //优惠券循环
            var col13 = new List<PrintItemTemplate>();
            // Coupon title: a titled, empty-valued full-width line cloned from payDetails, printed
            // after a rule only when SurplusConsume is on.
            var payDetails1 = payDetails.DeepCloneByEmit();
            payDetails1.Align = PrintItemAlign.左对齐;
            payDetails1.ItemType = PrintItemType.文本;
            payDetails1.ItemCode = PrintItemNameEnums.订单完成;
            payDetails1.DefaultValue = "";
            payDetails1.Title = "剩余优惠券";
            payDetails1.NewLine = true;
            payDetails1.Width = printSize;
            if (tickParamer.SurplusConsume)
            {
                col13.Add(lineDefault);
                col13.Add(payDetails1);
            }
            var areaCouponTitle = new PrintArea
            {
                Items = col13,
                LoopDataSourceProperty = "",
                SortIndex = 9
            };


            //优惠券循环
            var col13c = new List<PrintItemTemplate>();
            if (tickParamer.SurplusConsume)
            {
                // One centred full-width coupon-amount line per SurplusConsume entry; when the
                // flag is off, both this loop area and the title area are empty.
                var payDetails2 = res.DeepCloneByEmit();//优惠券面额
                payDetails2.ItemCode = PrintItemNameEnums.优惠券面额;
                payDetails2.NewLine = true;
                payDetails2.Align = PrintItemAlign.居中对齐;
                payDetails2.Width = printSize;
                payDetails2.Title = "";
                col13c.Add(payDetails2);
            }
            var areaCoupon = new PrintArea
            {
                Items = col13c,
                LoopDataSourceProperty = "SurplusConsume",
                SortIndex = 10
            };

            //area 14
            //二维码
            var col14 = new List<PrintItemTemplate>();

            // No flag controls the code area: the rule, the 微信支付 QR item and the 支付宝 code item are
            // added to col14 on every call.
            var qrArea = res.DeepCloneByEmit();
            qrArea.Width = printSize;
            qrArea.ItemType = PrintItemType.Qr码;
            qrArea.Align = tickParamer.OrderBarCodeAlign;
            // Maps the QR size setting: 一倍大 to 一倍长高大, 三倍大 to 三倍长高大, any other value to 二倍长高大. The
            // preview below divides the QR height according to this font size.
            qrArea.FontSize = tickParamer.QRCodeSizeMode == QRCodeSizeMode.一倍大 ? PrintItemFontSize.一倍长高大 :
                (tickParamer.QRCodeSizeMode == QRCodeSizeMode.三倍大 ? PrintItemFontSize.三倍长高大 : PrintItemFontSize.二倍长高大);
            qrArea.NewLine = true;
            qrArea.ItemCode = PrintItemNameEnums.微信支付;
            qrArea.Title = "";

            var zfbArea = qrArea.DeepCloneByEmit();
            zfbArea.ItemType = PrintItemType.支付宝二维码;
            zfbArea.ItemCode = PrintItemNameEnums.支付宝支付;
            col14.Add(lineDefault);
            col14.Add(qrArea);
            col14.Add(zfbArea);

            var area18 = new PrintArea
            {
                Items = col14,
                LoopDataSourceProperty = "",
                SortIndex = 11
            };

            //area 15
            var col15 = new List<PrintItemTemplate>();
            // The footer lines are all cloned from phoneHeader: full width, left-aligned,
            // wrapping, titled, each on its own line; only the remark is set to double size.
            var phoneHeader = posCode.DeepCloneByEmit();//电话 
            phoneHeader.ItemCode = PrintItemNameEnums.联系人电话;
            phoneHeader.CutType = PrintItemCutType.折行;
            phoneHeader.Width = printSize;
            phoneHeader.Align = PrintItemAlign.左对齐;
            phoneHeader.NewLine = true;
            phoneHeader.DefaultValue = "";
            phoneHeader.Title = "电话";
            var addressHeader = phoneHeader.DeepCloneByEmit();//地址 
            addressHeader.Title = "地址";
            addressHeader.ItemCode = PrintItemNameEnums.送货地址;
            var printTimeHeader = phoneHeader.DeepCloneByEmit();//打印时间 
            printTimeHeader.ItemCode = PrintItemNameEnums.小票打印时间;
            printTimeHeader.Title = "打印时间";
            var batchremarksHeader = phoneHeader.DeepCloneByEmit();//备注 
            batchremarksHeader.ItemCode = PrintItemNameEnums.批发备注;
            batchremarksHeader.FontSize = PrintItemFontSize.二倍长高大;
            batchremarksHeader.Title = "备注";
            batchremarksHeader.Align = PrintItemAlign.左对齐;
            var qrHeader = phoneHeader.DeepCloneByEmit();//扫码领取 
            qrHeader.DefaultValue = "";
            qrHeader.Align = PrintItemAlign.居中对齐;
            qrHeader.Title = "";
            qrHeader.ItemCode = PrintItemNameEnums.扫码领取;
            qrHeader.NewLine = false;
            qrHeader.CutType = PrintItemCutType.折行;
            qrHeader.IsPrintEmpty = false;
            qrHeader.NewLine = true;
            if (tickParamer.Phone)
            {
                col15.Add(phoneHeader);
            }
            if (tickParamer.Address)
            {
                col15.Add(addressHeader);
            }
            if (tickParamer.ChkPrintTime)
            {
                col15.Add(printTimeHeader);
            }
            if (tickParamer.Remark)
            {
                col15.Add(batchremarksHeader);
            }
            // The spacer is added regardless of flags, so the footer area is never empty.
            col15.Add(line2);//空行
            if (tickParamer.FootMsg)
            {
                col15.Add(qrHeader);
            }
            var area17 = new PrintArea
            {
                Items = col15,
                LoopDataSourceProperty = "",
                SortIndex = 12
            };
            //小票头空白行
            var tempHead = new List<PrintItemTemplate>();
            // Adds TickHeadRows references to the same spacer; zero or a negative count adds none.
            // The head and foot areas carry SortIndex −1 and 999.
            for (int i = 0; i < tickParamer.TickHeadRows; i++)
            {
                tempHead.Add(line2);
            }

            var areaHead = new PrintArea
            {
                Items = tempHead,
                LoopDataSourceProperty = "",
                SortIndex = -1
            };
            //小票尾空白行
            var tempFoot = new List<PrintItemTemplate>();
            for (int i = 0; i < tickParamer.TickFootRows; i++)
            {
                tempFoot.Add(line2);
            }

            var areaFoot = new PrintArea
            {
                Items = tempFoot,
                LoopDataSourceProperty = "",
                SortIndex = 999
            };
            #region 区域细化
            //小票头
            template.PrintAreas.Add(areaHead);
            template.PrintAreas.Add(area1);
            template.PrintAreas.Add(area2);
            template.PrintAreas.Add(area3);
            template.PrintAreas.Add(area4);
            template.PrintAreas.Add(area5);
            template.PrintAreas.Add(area6);
            template.PrintAreas.Add(area18);
            template.PrintAreas.Add(area7);
            template.PrintAreas.Add(area8);
            template.PrintAreas.Add(area9);
            template.PrintAreas.Add(area12);
            template.PrintAreas.Add(areaCouponTitle);
            template.PrintAreas.Add(areaCoupon);
            template.PrintAreas.Add(area17);
            template.PrintAreas.Add(areaFoot);

            #endregion

            #region 数据集注入
            // InitData builds the print data source from the same tickParamer that shaped the
            // template.
            var printSource = InitData(tickParamer);
            #endregion
            tickParamer.Template = template;
            // printSize is passed again, so the grid is laid out at the same character width the
            // items were sized for.
            PrintPage previewpage = new PrintPage(printSource, template, printSize);

            //获取Grid并预览
            PGrid grid = new PGrid();
            List<PrintContent> pl = null;
            // GetGrid fills grid by reference; pl starts as null and is passed by reference as
            // well.
            previewpage.GetGrid(ref grid, ref pl);
            // Cleared before rows are appended, so each call replaces the whole preview rather
            // than adding to it.
            sbPreview.Clear();

            // Each grid row becomes a relative div whose height starts at 18px and is set by its
            // cells; the cells inside are placed absolutely at a running x offset.
            grid.Rl.ForEach(row =>
            {
                var sbRow = new StringBuilder();
                // x is the pixel offset of the next text cell; it moves 6px per character unit at
                // normal size.
                var x = 0;
                var itemHeiht = 18;
                row.Cl.ForEach(cell =>
                {
                    switch (cell.CellType)
                    {
                        case PCellType.文本:
                            var itemFontsizeTemp = 12;
                            var itemHtTemp = 18;
                            var xtemp = x;
                            // Text cells use 12px font with 6px per unit. Example at normal size
                            // with 5 units: span width 5 × 6 + 10 = 40px, and x advances by 30px.
                            var itemWidth = StringExtend.GetStringLen(cell.Txt);
                            // At double size the unit count is doubled and then multiplied by 6 ×
                            // 2. So 5 units give itemWidth 10, a 70px span, an x advance of 120px,
                            // 24px font and a 36px height. Triple and quadruple sizes follow the
                            // same pattern with 3 and 4.
                            if (cell.Fst == PrintItemFontSize.二倍长大 || cell.Fst == PrintItemFontSize.二倍长高大)
                            {
                                itemFontsizeTemp = 24;
                                itemHtTemp *= 2;
                                itemWidth *= 2;
                                x += itemWidth * 6 * 2;
                            }
                            else if (cell.Fst == PrintItemFontSize.三倍长大 || cell.Fst == PrintItemFontSize.三倍长高大)
                            {
                                itemFontsizeTemp = 36;
                                itemHtTemp *= 3;
                                itemWidth *= 3;
                                x += itemWidth * 6 * 3;
                            }
                            else if (cell.Fst == PrintItemFontSize.四倍长高大)
                            {
                                itemFontsizeTemp = 48;
                                itemHtTemp *= 4;
                                itemWidth *= 4;
                                x += itemWidth * 6 * 4;
                            }
                            else
                            {
                                x += (int)(itemWidth * 6);
                            }
                            sbRow.Append($"<span style=\"position:absolute;top:0.0rem;font-size:{itemFontsizeTemp}px; width:{(itemWidth * 6) + 10}px;left:{xtemp}px\"><pre>{cell.Txt}</pre></span>");
                            // For text, the row height only grows, keeping the tallest text cell
                            // seen so far.
                            itemHeiht = Math.Max(itemHeiht, itemHtTemp);
                            break;
                        case PCellType.图片:
                            break;
                        case PCellType.条码:
                            try
                            {
                                // Barcode and QR cells assign the row height outright instead of
                                // taking the maximum, so they replace any height set by earlier
                                // cells; an empty code leaves a 2px row.
                                itemHeiht = 2;
                                if (!string.IsNullOrWhiteSpace(cell.Barcode))
                                {
                                    string hl = "left";
                                    if (cell.Hl == PrintItemAlign.右对齐)
                                    {
                                        hl = "right";
                                    }
                                    else if (cell.Hl == PrintItemAlign.居中对齐)
                                    {
                                        hl = "center";
                                    }
                                    itemHeiht = 30;
                                    // The barcode image is a fixed sample file in a span printSize
                                    // × 6.62px wide, for example 211.84px at width 32, aligned by
                                    // the cell's Hl; the row ends up 36px high.
                                    sbRow.Append($"<span style=\"position:absolute;top:0.0rem; width:{printSize * 6.62f}px;left:{0}px;height:{itemHeiht}px;text-align:{hl};\"> <img style=\"height:{itemHeiht}px;width:9.375rem;\" src=\"./images/barcode_0123456789.svg\" /></span>");
                                    itemHeiht += 6;
                                }
                            }
                            catch
                            {
                            }
                            break;
                        case PCellType.二维码:
                            try
                            {
                                itemHeiht = 2;
                                if (!string.IsNullOrWhiteSpace(cell.QRCode))
                                {
                                    string hl = "left";
                                    if (cell.Hl == PrintItemAlign.右对齐)
                                    {
                                        hl = "right";
                                    }
                                    else if (cell.Hl == PrintItemAlign.居中对齐)
                                    {
                                        hl = "center";
                                    }
                                    // At width 32 the height is 32 × 6.62 − 30 = 181.84, truncated
                                    // to 181. 一倍长高大 halves it to 90, 三倍长高大 divides it to 60, and
                                    // any other size keeps 181. The 6px is added after the image
                                    // markup is written.
                                    itemHeiht = (int)(printSize * 6.62f - 30);
                                    if (cell.Fst == PrintItemFontSize.一倍长高大)
                                    {
                                        itemHeiht = itemHeiht / 2;
                                    }
                                    else if (cell.Fst == PrintItemFontSize.三倍长高大)
                                    {
                                        itemHeiht = itemHeiht / 3;
                                    }
                                    sbRow.Append($"<span style=\"position:absolute;top:0.0rem; width:{printSize * 6.62f}px;left:{0}px;height:{itemHeiht}px;text-align:{hl};\"> <img style=\"height:{itemHeiht}px;width:{itemHeiht}px;\" src=\"./images/qrcode_0123456789.svg\" /></span>");
                                    itemHeiht += 6;
                                }
                            }
                            catch
                            {
                            }
                            break;
                        default:
                            break;
                    }
                });

                // Overflow is hidden, so cells taller than the row height are clipped at the row's
                // bottom edge.
                sbPreview.Append($"<div style=\"position:relative;overflow:hidden;clear:both;height:{itemHeiht}px\">");
                sbPreview.Append(sbRow.ToStr());
                sbPreview.Append("</div>");
            });


            return Task.CompletedTask;
        }

    }
}
