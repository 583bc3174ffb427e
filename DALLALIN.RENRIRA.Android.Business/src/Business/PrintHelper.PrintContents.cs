/*
 * Builds receipt print data for the point-of-sale app, either as rendered PrintContent rows or as
 * printer byte chunks. GetPrintContents is the main path: it copies an order and loads a
 * SalesOrderTemplate through GetSalesOrderTemplate. It then turns items, pays, member cards, gift
 * cards and coupons into checkout row lists, adds or removes template print areas, and renders
 * everything through PrintPage. GetPrintTicketData and GetDoPrint take a DesignerSurface template
 * or a prebuilt PrintContent list and pass the parsed rows to PrinterUtils.GetPrintContent to get
 * bytes. ChangeOpenTicketPrintSwitch flips the stored ticket-print flag. All of these read shared
 * configuration from BusinessDataCache.Cache and store, worker and shift data from BusinessConsts.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Template;
using DALLALIN.RENRIRA.Android.Business.Utils;

namespace DALLALIN.RENRIRA.Android.Business
{
    public static partial class PrintHelper
    {

        /// <summary>
        /// 屏蔽或开启小票打印
        /// </summary>
        public static async Task ChangeOpenTicketPrintSwitch()
        {
            try
            {
                // The flag defaults to true when no value is stored, so the first call on a fresh
                // configuration turns printing off.
                bool enableTicketPrint = BusinessDataCache.Cache.GlobalConfigBoolValue("ticketPrintEnable", true);
                // Saves the inverse of the current value: true is written as "0" and false as "1",
                // so each call flips the switch.
                await BusinessDataCache.Cache.SaveConfig("ticketPrint", "ticketPrintEnable", enableTicketPrint ? "0" : "1");
                // Only the switch to off is written to the business log; turning printing back on
                // leaves no log entry.
                if (enableTicketPrint)
                {
                    string content = string.Format("门店:{0},[{1}]执行了[打印关闭]操作", BusinessConsts.Store.Name, BusinessConsts.Worker.Name);
                    LogBusiness.Instance.Write(LogAction.OTHER, ModuleKeyCode.PRINT_CLOSE, content, "", "", 0, "", "", "", "");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller cannot tell whether the
                // toggle was saved.
                LogUtil.Error(ex, "屏蔽或开启小票打印发生异常");

            }
        }

        /// <summary>
        /// Picks the template source. When prebuilt contents are given, an empty DesignerSurface is
        /// created only so GetDoPrint gets past its null check, and GetDoPrint then takes its
        /// printContents branch. Otherwise the surface is deserialized from the general template
        /// key for the ticket and page width, for example "{ticket}_通用模版_80" for an 80 page width.
        /// </summary>
        private static Tuple<bool, string, List<byte[]>> GetPrintTicketData(PrintTicketEnum ticket, PrinterObject pobject,
        List<VariableValue> args, string busNo, List<PrintContent>? printContents = null)
        {
            Tuple<bool, string, List<byte[]>> result = new Tuple<bool, string, List<byte[]>>(false, null, null);
            try
            {
                DesignerSurface surface = null;
                if (printContents != null)
                {
                    surface = new DesignerSurface();

                    result = GetDoPrint(pobject, args, surface, printContents);
                }
                else
                {
                    string printKeyName = $"{ticket}_通用模版_{pobject.PageWidth}";


                    // If deserialization yields null, GetDoPrint returns false with the "模板为空"
                    // message instead of throwing.
                    surface = JSON.Deserialize<DesignerSurface>(BusinessDataCache.Cache.GetConfigStringValue(printKeyName));

                    result = GetDoPrint(pobject, args, surface);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, $"打印单据<{ticket.ToString()}>信息异常");
                // Unlike the toggle method, errors here are logged and then rethrown to the
                // caller.
                throw;
            }
            return result;
        }
        /// <summary>
        /// Returns a tuple of success flag, message and byte chunks. The surface is only checked
        /// for null; the data comes either from parsing the surface with args or from printContents
        /// when those are given.
        /// </summary>
        public static Tuple<bool, string, List<byte[]>> GetDoPrint(PrinterObject pobject,
    List<VariableValue> args, DesignerSurface surface, List<PrintContent>? printContents = null)
        {
            Tuple<bool, string, List<byte[]>> result = new Tuple<bool, string, List<byte[]>>(true, null, null);
            // A null surface is the only case that produces false here, with the "模板为空" message
            // built further down.
            if (surface != null)
            {
                PrinterTemplate template = null;


                if (surface.DataSource != null)
                {
                    // Parse only runs when the surface has a DataSource; otherwise template stays
                    // null for the branches below.
                    template = surface.Parse(args);
                }
                List<PrintContent> prints = null;
                // This one brand name selects text-content parsing. The parsed list is then
                // cleared and result keeps its initial (true, null, null) value, so no byte chunks
                // come back for this printer type.
                if (pobject.BrandName == "托利多iSmart或FreshWayPC秤")
                {
                    if (printContents == null)
                    {
                        prints = template.Parse2TextContent(pobject, args, 0, 0);
                    }
                    else
                    {

                        prints = new PrinterTemplate().Parse2TextContent2(pobject, printContents, 0, 0);
                    }
                    prints.Clear();

                }
                else
                {
                    // For every other printer, rows come from the template's ParseEx with args, or
                    // from a new PrinterTemplate parsing the prebuilt contents with zero offsets.
                    // PrinterUtils then converts the rows into the returned tuple.
                    if (printContents == null)
                    {
                        prints = template.ParseEx(pobject, args);
                    }
                    else
                    {
                        prints = new PrinterTemplate().Parse(pobject, printContents, 0, 0);
                    }
                    result = PrinterUtils.GetPrintContent(pobject, prints);
                }

            }
            else
            {
                result = new Tuple<bool, string, List<byte[]>>(false, "模板为空", null);
            }
            return result;
        }


        /// <summary>
        /// 获取打印模版
        /// </summary>
        /// <returns></returns>
        public static SalesOrderTemplate? GetSalesOrderTemplate(PrintTicketEnum ticket, int pageWidth)
        {
            // The tenant-specific key is tried first, for example "Print_{ticket}_{TenantId}_58"
            // for a 58 page width. A blank stored value or one that deserializes to null falls
            // through to the general template.
            string printKeyName = $"Print_{ticket.ToStr()}_{BusinessConsts.TenantId}_{pageWidth}";
            string printTemplateStr = BusinessDataCache.Cache.GetConfigStringValue(printKeyName);
            if (!string.IsNullOrWhiteSpace(printTemplateStr))
            {
                var tempSalesOrderTemplate = JsonUtils.Deserialize<SalesOrderTemplate>(printTemplateStr);
                if (tempSalesOrderTemplate != null)
                {
                    return tempSalesOrderTemplate;
                }
            }
            // The fallback uses the same general key format as GetPrintTicketData. The result can
            // still be null when neither key holds a usable template.
            printKeyName = $"{ticket}_通用模版_{pageWidth}";
            var printTemplateStr2 = BusinessDataCache.Cache.GetConfigStringValue(printKeyName);
            var salesOrderTemplate = JsonUtils.Deserialize<SalesOrderTemplate>(printTemplateStr2);

            return salesOrderTemplate;
        }
        /// <summary>
        /// 获得打印小票
        /// </summary>
        private static async Task<List<PrintContent>?> GetPrintContents(OrderObject orderObjects,
        PrintTicketEnum ticket, PrinterObject pobject)
        {
            // Items are removed and Pays, Member and CouponList are assigned further down. All of
            // that is done on the object returned by DeepCloneByEmit, not on orderObjects.
            var orderObject = ObjectCopyUtil.DeepCloneByEmit(orderObjects);
            decimal cardChangeAmount;

            var tickParamer = GetSalesOrderTemplate(ticket, pobject.PageWidth);
            int width = 0;
            #region 计算行字符长度
            // Default characters per line come from paper width: 80 gives 42, 76 gives 40, and any
            // other width gives 32. A positive PrintCharLength on the template replaces this
            // value.
            width = pobject.PageWidth == 80 ? 42 :
                pobject.PageWidth == 76 ? 40 : 32;
            #endregion
            // With no template under either key, no receipt content is produced and the caller
            // gets null.
            if (tickParamer == null)
            {
                return null;
            }
            else
            {
                if (tickParamer.PrintCharLength > 0) width = tickParamer.PrintCharLength;
            }
            //构造商品项集合
            List<CheckoutProductItem> productItems = new List<CheckoutProductItem>();
            if (orderObject.Items != null)
            {
                // Package and step-taste products act as parents. Any other line in the same Group
                // with a different ProductType is removed, so only the parent line prints. For
                // example, a package in group 3 with two component lines in group 3 prints as one
                // line.
                var uniqueItems = new List<OrderItem>();
                orderObject.Items.ForEach(x =>
                {
                    if (x.ProductType == (int)ProductTypeEnum.PackageProduct || x.ProductType == (int)ProductTypeEnum.StepTasteProduct)
                    {
                        uniqueItems.Add(x);
                    }
                });
                if (uniqueItems.Any())
                {
                    uniqueItems.ForEach(x =>
                    {
                        // Groups are compared by their string form. Lines of the same ProductType
                        // as the parent are kept even when they share its group.
                        orderObject.Items.FindAll(c => c.ProductType != x.ProductType && c.Group.ToString() == x.Group.ToString())
                        .ForEach(d =>
                        {
                            orderObject.Items.Remove(d);
                        });
                    });
                }
                uniqueItems.Clear();
                orderObject.Items.ForEach(x =>
                {
                    // The discount label converts the rate to the "折" form. For example,
                    // TotalDiscountRate 0.2 gives (1 - 0.2) * 10 = 8, which prints as "(8折)". The
                    // label only appears when ShowDiscount is on and the rate is nonzero.
                    string discount = BusinessConsts.ShowDiscount() && (x.TotalDiscountRate != 0) ? $"({OrderUtils.ToRound((1 - x.TotalDiscountRate) * 10, 2).ToDecimal()}折)" : "";
                    string gift = BusinessDataCache.Cache.GlobalConfigBoolValue("show_gift_enable", false) && !string.IsNullOrWhiteSpace(x.GiftReason) ? "（赠送）" : "";
                    //打印商品规格信息
                    string spec = string.Empty;
                    // The spec name is shown when the line sales setting is "1" or the product has
                    // more than one spec. It is wrapped in the BusinessConsts.Additional
                    // delimiters, and an empty SpecName prints nothing.
                    if (BusinessDataCache.Cache.GetLineSalesSetting("pos_show_product_spec") == "1" || (x.ProductExt.SpecList != null && x.ProductExt.SpecList.Count > 1))
                    {
                        spec = string.IsNullOrEmpty(x.SpecName) ? "" : BusinessConsts.Additional.Item1 + x.SpecName + BusinessConsts.Additional.Item2;
                    }
                    string unit = (BusinessDataCache.Cache.GlobalConfigIntValue("print_product_unit_enable", 0) == 1 ? BusinessConsts.Additional.Item1 + x.ProductUnitName + BusinessConsts.Additional.Item2 : "");
                    //用于打印零头分
                    decimal receivable = x.TotalReceivableAmonut;
                    // CalculateMaling is negated here. When it returns a nonzero amount, the line
                    // total becomes receivable + extTotal instead of the receivable amount.
                    decimal extTotal = OrderBusiness.Instance.CalculateMaling(receivable, "malingSingleRule", "malingSignleEnable") * -1m;
                    // When order numbers are shown, each product name is prefixed with the line's
                    // OrderNo and a dot.
                    string orderNo = BusinessConsts.ShowOrderNo() ? $"{x.OrderNo}." : "";
                    // The "kg" suffix is only added for weighed lines when show_kg_enable is set.
                    string kgUnit = BusinessDataCache.Cache.GlobalConfigBoolValue("show_kg_enable", false) && x.WeightFlag == 1 ? "kg" : "";

                    // These two flags only affect weighed lines (WeightFlag 1). With
                    // not_print_qty_price_enable, quantity, original price and price all print as
                    // "--". With print_product_price_enable, price shows SalePrice instead of the
                    // discounted Price. Non-weighed lines always show Quantity and Price rounded
                    // to 2 places.
                    bool noPrintQtyPrice = BusinessDataCache.Cache.GlobalConfigBoolValue("not_print_qty_price_enable", false);
                    bool priceNoDiscount = BusinessDataCache.Cache.GlobalConfigBoolValue("print_product_price_enable", false);
                    productItems.Add(new CheckoutProductItem()
                    {
                        BarCode = x.BarCode,
                        Number = x.WeightFlag == 1 ? noPrintQtyPrice ? "--" : x.Quantity.ToString() + kgUnit : x.Quantity.ToString() + kgUnit,
                        OldPrice = x.WeightFlag == 1 ? noPrintQtyPrice ? "--" : x.SalePrice.ToString() : x.SalePrice.ToString(),
                        Price = x.WeightFlag == 1 ? noPrintQtyPrice ? "--" : priceNoDiscount ? DecimalUtils.ToRound(x.SalePrice, 2).ToString() : DecimalUtils.ToRound(x.Price, 2).ToString() : DecimalUtils.ToRound(x.Price, 2).ToString(),
                        ProductName = orderNo + x.ProductName + spec + unit + discount + gift,
                        Total = DecimalUtils.ToRound(extTotal == 0 ? x.TotalReceivableAmonut : receivable + extTotal, 2),
                        FlavorNames = x.CheckoutFlavorNames
                    });

                });
            }
            //构建付款项集合
            List<CheckoutPayItems> payItems = new List<CheckoutPayItems>();
            if (orderObject.Pays != null)
            {
                // Each payment row is the payment name, a space and its input amount rounded to 2
                // places.
                orderObject.Pays.ForEach(x =>
                {
                    payItems.Add(new CheckoutPayItems()
                    {
                        PaymentName = x.No == BusinessConsts.PAYMODE_CODE_GIFTCARD ? x.Name + " " + DecimalUtils.ToRound(x.InputAmount, 2).ToString() : x.Name + " " + DecimalUtils.ToRound(x.InputAmount, 2).ToString()
                    });
                });
            }
            // A positive change amount adds one more payment row labelled "找零"; zero or negative
            // change adds nothing.
            if (orderObject.ChangeAmount > 0)
            {
                payItems.Add(new CheckoutPayItems() { PaymentName = $"找零 {DecimalUtils.ToRound(orderObject.ChangeAmount, 2)}" });
            }

            List<VipSurplusAmountResidueItems> cardBalance = new List<VipSurplusAmountResidueItems>();
            cardChangeAmount = 0m;
            string? smallChangeAmount = "0.00";
            string? smallChangeAmountResidue = "0.00";
            string memberPhone = orderObject.MemberMobileNo;
            string card = string.Empty;

            List<CheckoutCouponItems> couponItems = new List<CheckoutCouponItems>();

            #region 有无会员，处理打印项
            // 打印区域
            List<PrintArea> printAreas = new List<PrintArea>();
            bool hasMemberInfo = true;
            // 无会员，删除区域
            // 无储值卡支付，删除区域
            foreach (var item in tickParamer.Template.PrintAreas)
            {
                // Areas 7 and 9 are dropped only when MemberNo is null, and hasMemberInfo goes
                // false only in that case. A template without areas 7 or 9 keeps hasMemberInfo
                // true even for a non-member order. The member block below then relies on its own
                // MemberNo blank checks.
                if (item.SortIndex == 7 || item.SortIndex == 9)
                {
                    if (orderObject.MemberNo == null)
                    {
                        hasMemberInfo = false;
                        printAreas.Add(item);
                    }
                }

                // Area 8 is dropped when no payment has No "10" (the same code used for gift cards
                // below). Pays are loaded here when the order arrived without them.
                if (item.SortIndex == 8)
                {
                    if (orderObject.Pays == null)
                    {
                        orderObject.Pays = await OrderBusiness.Instance.Query<OrderPay>(x => x.OrderId == orderObject.Id);
                    }
                    var payobj = orderObject.Pays.Find(x => x.No == BusinessConsts.PAYMODE_CODE_GIFTCARD);
                    if (payobj == null)
                    {
                        printAreas.Add(item);
                    }
                }

            }
            // Areas are collected first and removed after the loop, because removing from
            // PrintAreas while the foreach is enumerating it would throw.
            printAreas.ForEach(x =>
            {
                tickParamer.Template.PrintAreas.Remove(x);
            });
            //移除掉会员并且需要填充数据
            if (hasMemberInfo)
            {
                printAreas.Clear();
                if (!string.IsNullOrWhiteSpace(orderObject.MemberNo))
                {
                    // When the lookup returns null (offline or not found), a placeholder Member
                    // with zero small change is used. This keeps the later reads of
                    // Member.SmallChangeAmount and Member.TotalAmount working.
                    orderObject.Member = await QueryMemberInfo(orderObject);
                    if (orderObject.Member == null)
                        orderObject.Member = new Member() { SmallChangeAmount = 0 };

                }
                // Pays are reloaded from storage when missing or empty, because card balances
                // below are read from them.
                if (orderObject.Pays == null || !orderObject.Pays.Any())
                {
                    orderObject.Pays = await OrderBusiness.Instance.Query<OrderPay>(x => x.OrderId == orderObject.Id);
                }
                // Stored-value card payments add their Amount into cardChangeAmount. A
                // 16-character card number has characters 5 to 9 masked, for example
                // "1234567890123456" becomes "12345*****123456". Numbers of any other length print
                // unmasked.
                var memberCardPays = orderObject.Pays.Where(x => x.No == BusinessConsts.PAYMODE_CODE_CARD).ToList();
                if (memberCardPays != null && memberCardPays.Any())
                {
                    memberCardPays.ForEach(o =>
                    {
                        cardChangeAmount += o.Amount;
                        string maskedCardNo = o.CardNo;
                        string substr = maskedCardNo.Length == 16 ? maskedCardNo.Substring(5, 5) : "";
                        if (!string.IsNullOrEmpty(substr))
                        {
                            maskedCardNo = maskedCardNo.Replace(substr, "*****");
                        }
                        cardBalance.Add(new VipSurplusAmountResidueItems()
                        {
                            CardNo = maskedCardNo,//会员卡/手机号
                            SurplusAmountResidue = OrderUtils.ToRound(o.CardAftAmount).ToString()
                        });
                    });
                }
                else
                {
                    // Without any card payment, the member's number and total balance are shown as
                    // the single balance row.
                    if (!string.IsNullOrWhiteSpace(orderObject.MemberNo))
                    {
                        cardBalance.Add(new VipSurplusAmountResidueItems()
                        {
                            CardNo = orderObject.MemberNo,//会员卡/手机号
                            SurplusAmountResidue = OrderBusiness.ToRound(orderObject.Member.TotalAmount).ToString()
                        });
                    }
                }

                // Small change used and remaining are only filled for members; otherwise both stay
                // "0.00".
                if (!string.IsNullOrWhiteSpace(orderObject.MemberNo))
                {
                    smallChangeAmount = orderObject.SmallChangeAmount.ToString();
                    smallChangeAmountResidue = orderObject.Member.SmallChangeAmount.ToString();
                }

                // Coupons are fetched only when the order carries no list; an empty list is not
                // refetched.
                if (orderObject.CouponList == null)
                {
                    orderObject.CouponList = await GetElecCouponList(orderObject);
                }
                if (orderObject.CouponList != null && orderObject.CouponList.Any())
                {

                    // Coupons with Selected false are grouped by name into one row each. For
                    // example, three coupons named "A" give "A3张" with quantity 3.
                    var ss = orderObject.CouponList.FindAll(x => x.Selected == false);
                    if (ss != null && ss.Count > 0)
                    {
                        var couponList = ss.GroupBy(x => x.Name);
                        foreach (var item in couponList)
                        {
                            string itemname = item.Key;
                            int num = item.Count();
                            CheckoutCouponItems citem = new CheckoutCouponItems();
                            citem.CouponName = itemname + num + "张";
                            citem.CouponQuantity = num;
                            couponItems.Add(citem);
                        }

                    }
                }
            }

            #endregion
            List<GiftCardItems> giftCards = new List<GiftCardItems>();
            // Each gift-card payment prints the face number, or the card number when no face
            // number is set. A 16-character number keeps only its last two characters after "***".
            // The amount is appended as spent/remaining: pre 100 and after 70 give "***56：30/70".
            if (orderObject.Pays != null && orderObject.Pays.Exists(x => x.No == BusinessConsts.PAYMODE_CODE_GIFTCARD))
            {

                var cardPays = orderObject.Pays.Where(x => x.No == BusinessConsts.PAYMODE_CODE_GIFTCARD).ToList();
                cardPays?.ForEach(x =>
                {
                    card = !string.IsNullOrWhiteSpace(x.CardFaceNo) ? x.CardFaceNo : x.CardNo;
                    string substr = card.Length == 16 ? card.Substring(0, 14) : "";
                    if (!string.IsNullOrEmpty(substr))
                    {
                        card = card.Replace(substr, "***");
                    }

                    var tmp = x.CardAftAmount;
                    card = card + "：" + (x.CardPreAmount - tmp).ToString() + "/" + tmp.ToString();
                    giftCards.Add(new GiftCardItems()
                    {
                        CardNo = card
                    });
                });
            }

            //添加补打项
            if (orderObject.RePrint)
            {
                // The reprint banner pads "(补打)" with '*' using (width - 4) / 2; width 42 gives
                // 19. SortIndex -2 is used for this added area.
                int sidePadding = (width - 4) / 2;
                tickParamer.Template.PrintAreas.Add(new PrintArea()
                {
                    Items = new List<PrintItemTemplate>(){
                        new PrintItemTemplate() {
                            Align = PrintItemAlign.Center,
                            CutType = PrintItemCutType.CutRight,
                            DefaultValue =("(补打)").PadBSide(sidePadding,'*'),
                            ItemType = PrintItemType.Text,
                            ItemCode = PrintItemNameEnums.AutoText,
                            FontSize = PrintItemFontSize.DoubleHeightWidth,
                            NewLine = true,
                            Width = width
                        }
                    },
                    LoopDataSourceProperty = "",
                    SortIndex = -2
                });
            }

            // 添加背景图和微信小程序码
            var printImg = BusinessDataCache.Cache.PrintImags.ToList();
            // One image item and one text item built from the same settings are used for both
            // images. The Type 1 image is placed with index -99 and the Type 2 image with index
            // 13. The second call gets a deep copy of the item list so the two areas do not share
            // item objects.
            if (printImg != null && printImg.Count > 0)
            {
                PrintItemTemplate print = new PrintItemTemplate()
                {
                    Align = PrintItemAlign.Center,
                    CutType = PrintItemCutType.CutRight,
                    DefaultValue = string.Empty,
                    ItemType = PrintItemType.Image,
                    ItemCode = PrintItemNameEnums.AutoText,
                    FontSize = PrintItemFontSize.DoubleWidth,
                    NewLine = true,
                    Width = width
                };

                PrintItemTemplate temptext = ObjectCopyUtil.DeepCloneByEmit(print);
                temptext.ItemType = PrintItemType.Text;


                List<PrintItemTemplate> items = new List<PrintItemTemplate>()
                {
                    print,
                    temptext
                };

                var backgroundImg = printImg.FirstOrDefault(x => x.Type == 1);
                await BuildImags(tickParamer, backgroundImg, items, -99);

                items = ObjectCopyUtil.DeepCloneByEmit(items);
                var qqyr = printImg.FirstOrDefault(x => x.Type == 2);
                await BuildImags(tickParamer, qqyr, items, 13);
            }

            // Salesperson names start with the order-level name. Item salespeople are then added
            // when their code differs from the order's or the order has no name. Joined with
            // commas, this gives "A,B" for order A and an item sold by B. Repeated item
            // salespeople are not merged.
            string saleNames = orderObject.SalesName ?? "";
            if (!string.IsNullOrWhiteSpace(saleNames))
            {
                saleNames += ",";
            }
            orderObject.Items?.ForEach(x =>
            {
                if (!string.IsNullOrWhiteSpace(x.SalesName))
                {
                    if (x.SalesCode != orderObject.SalesCode || string.IsNullOrWhiteSpace(orderObject.SalesName))
                    {
                        saleNames = saleNames + x.SalesName + ",";
                    }
                }
            });
            if (!string.IsNullOrWhiteSpace(saleNames))
            {
                // Drops the trailing comma left by the appends above.
                saleNames = saleNames.Substring(0, saleNames.Length - 1);
            }
            #region 拼接操作员和收银员
            // The slash is used only when both cashier number and name are enabled. Otherwise only
            // the enabled part is printed, or nothing at all.
            string separator = tickParamer.CashierNo && tickParamer.Cashier ? "/" : string.Empty;
            string cashierNo = tickParamer.CashierNo ? BusinessConsts.Worker.No : string.Empty;
            string cashier = tickParamer.Cashier ? BusinessConsts.Worker.Name : string.Empty;
            string czryAndSkyNo = cashierNo + separator + cashier;
            #endregion

            // The data source, the template with its edited areas and the line width are combined
            // here. ConsumeAmount is clamped so a non-positive discount prints as 0, and PrintTime
            // is taken from the device clock at render time.
            PrintPage ppage = new PrintPage(new CheckoutDataSource()
            {
                StoreName = BusinessConsts.Store.PrintName,
                Address = BusinessConsts.Store.Address,
                GiftCards = giftCards,
                HeadSoreNameBold = true,
                TickQrCode = orderObject.TradeNo,
                HeadStoreNameFontSize = 20,
                Cashier = czryAndSkyNo,
                ConsumeAmount = orderObject.DiscountAmount > 0 ? orderObject.DiscountAmount : 0,
                Flow = orderObject.OrderNo,
                HeadStoreName = tickParamer.HeadStoreName,
                OrderNo = orderObject.TradeNo,
                OrderType = PrintTicketEnum.Checkout.ToString(),
                PayDetails = payItems,
                Phone = BusinessConsts.Store.OrderTel,
                PlusConsume = orderObject.PlusDiscountAmount,
                Point = orderObject.AddPoint.ToString(),
                PointResidue = orderObject.AftPoint.ToString(),
                PrintTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                ProductCount = $"共{orderObject.TotalQuantity}件商品",
                Products = productItems,
                ProductSum = OrderUtils.ToRound(orderObject.Items?.Sum(x => x.Quantity) ?? 0, 2),
                ReceivableAmount = DecimalUtils.ToRound(orderObject.ReceivableAmount, 2),
                Remark = orderObject.Remark ?? "",
                CashierNo = "",
                SaleAmount = orderObject.Amount,
                SalePerson = saleNames,
                SurplusAmount = cardChangeAmount.ToString(),
                SurplusAmountResidue = cardBalance,
                SurplusConsume = couponItems,
                TickBarCode = orderObject.TradeNo,
                TickFootMsg = tickParamer.TickFootMsg ?? "",
                Title = PrintTicketEnum.Checkout.ToString(),
                VipName = MemberBusiness.Instance.GetMemberNameShow(orderObject.MemberName),
                VipNo = MemberBusiness.Instance.GetMemberCardNoShow(orderObject.CardFaceNo, orderObject.MemberNo, orderObject.MemberMobileNo),
                Wipe = orderObject.MalingAmount,
                SmallChangeAmount = smallChangeAmount,
                SmallChangeAmountResidue = smallChangeAmountResidue,
                MemberPhone = MemberBusiness.Instance.GetMemberMobileShow(memberPhone),
                PosNo = BusinessConsts.Shift.PosNo,
                SaleTime = orderObject.FinishDate,
            }, tickParamer.Template, width);
            return ppage.GetPrintContent();
        }


        /// <summary>
        /// Offline mode skips the remote lookup and returns null. Online, the member is the second
        /// item of the query result, or null when the result itself is null.
        /// </summary>
        private static async Task<Member?> QueryMemberInfo(OrderObject orderObject)
        {
            Member? queryMember = null;
            if (!BusinessConsts.Online)
            {
                return queryMember;
            }
            var result = await MemberBusiness.Instance.QueryMemberInfo(orderObject.MemberNo, false);
            return result?.Item2;
        }

        private static async Task<List<ElecCoupon>?> GetElecCouponList(OrderObject orderObject)
        {
            // Returns the list from the coupon query result, or null when the call returns no
            // result.
            var result = await MemberBusiness.Instance.ElecCouponList(orderObject.MemberId, null, 1, 1, 500);
            return result?.list;
        }
    }
}
