/*
 * Loads and edits the receipt layout that the retail checkout prints, for the paper size and
 * designer style chosen on the page. OnInitializedAsync reads the saved paper size from global
 * config and then calls InitUI, RefreshUI and RefreshPaint in that order. InitUI either loads the
 * template saved for the current width as JSON or builds one in place through DefaultTemplate,
 * which calls CommonPrintTemplate for the general style. RefreshUI then copies the template into
 * the page's bound fields. The page-size and style handlers repeat InitUI(false) and RefreshUI.
 * All of these methods share the tickParamer, pageType and designerStyle fields.
 */
using System;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Template;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    /// <summary>
    /// 零售小票模板页面
    /// </summary>
    public partial class TicketForSaleSetting : BasePage
    {
        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // Copy the page's current pageType into the template first, so the template still has
            // a size when no size is stored in config.
            tickParamer.TickSize = pageType;
            string tickSize = BusinessDataCache.Cache.GlobalConfigStringValue("sale_tick_print_size");
            // An empty or whitespace config value keeps the pageType the page already has; only a
            // stored value replaces it.
            if (string.IsNullOrWhiteSpace(tickSize))
            {
                tickSize = tickParamer.TickSize.ToString();
            }
            else
            {
                // Enum.Parse accepts either a member name or a numeric string. A string that is
                // neither makes it throw, and the throw ends initialization before any template is
                // loaded.
                pageType = (PagerType)Enum.Parse(typeof(PagerType), tickSize);
                tickParamer.TickSize = pageType;
            }
            // Passing true makes InitUI adopt the DesignerStyle stored in a saved template into
            // designerStyle, so the style selector starts on the saved style.
            InitUI(true);
            // RefreshUI must run after InitUI because it reads from tickParamer, which InitUI may
            // have replaced.
            RefreshUI();
            // The preview is awaited only after the template and its bound fields have both been
            // set.
            await RefreshPaint();
            await base.OnInitializedAsync();

        }

        /// <summary>
        /// isInit is true only on first load; the two change handlers pass false. The method may
        /// swap tickParamer for a new object, so callers must set TickSize, and DesignerStyle if it
        /// matters, before calling it, because the storage key and the defaults both read those
        /// values.
        /// </summary>
        private void InitUI(bool isInit)
        {
            // The paper width in mm (58, 76 or 80), as the print side looks the design up.
            int size = GetPaperWidth(tickParamer.TickSize);
            // There is one saved template per receipt type, tenant and width, so each paper size
            // keeps its own layout. The key reads Print_<结账单>_<tenant>_<size>, the key the checkout print reads.
            string gloabkey = string.Format("Print_{0}_{1}_{2}", ObjectExtend.ToStr(PrintTicketEnum.结账单), BusinessConsts.TenantId, size);
            // An empty or missing value for this key means no layout has been saved for this
            // width, and the else branch builds defaults instead.
            string templateJosn = BusinessDataCache.Cache.GlobalConfigStringValue(gloabkey);
            if (!string.IsNullOrWhiteSpace(templateJosn))
            {
                // Deserializing replaces the whole tickParamer object, so the TickSize and
                // DesignerStyle the caller set are lost at this point unless they are restored
                // below.
                tickParamer = JsonUtils.Deserialize<SalesOrderTemplate>(templateJosn);
                if (isInit)
                {
                    // On first load the stored style drives the page, so the designer selector
                    // shows the style the layout was saved with.
                    designerStyle = tickParamer.DesignerStyle;
                }
                else
                {
                    // After a user change, the on-screen page size and style win over the values
                    // stored in the JSON.
                    tickParamer.TickSize = pageType;
                    // Only the style value is overwritten here; the column widths and flags still
                    // come from the saved JSON. On a style change, a width that already has a
                    // saved layout therefore keeps that layout's columns and does not get the new
                    // style's defaults.
                    tickParamer.DesignerStyle = designerStyle;
                }
            }
            else
            {
                // DefaultTemplate changes the existing object in place, so the TickSize and
                // DesignerStyle set by the caller survive and choose the column widths.
                DefaultTemplate();
            }
        }
        /// <summary>
        /// 更新界面
        /// </summary>
        private void RefreshUI()
        {
            // One-way copy from the template into the page's bound fields; nothing is written back
            // to tickParamer here.
            chkOrderType = tickParamer.OrderType;
            chkFlow = tickParamer.Flow;
            chkCashier = tickParamer.Cashier;
            chkCashierNo = tickParamer.CashierNo;
            numberCharLength = tickParamer.PrintCharLength;
            chkOrderNo = tickParamer.OrderNo;
            chkPerson = tickParamer.SalePerson;
            chkPosNo = tickParamer.PosNo;
            chkSaleTime = tickParamer.SaleTime;
            chkProductName = tickParamer.ProductName;
            txtProductName = tickParamer.ProductNameHead;
            numberProductWidth = tickParamer.ProductNameWidth;
            cmbProductCut = tickParamer.ProductCut;
            cmbProductAlign = tickParamer.ProductAlign;
            chkProductNewLine = tickParamer.ProductNewLine;

            // Each item column is copied as a group of six values: a show flag, a header text, a
            // width, a cut mode, an alignment and a new-line flag. The same pattern follows for
            // quantity, price, original price and total.
            chkOrderCode = tickParamer.BarCode;
            txtBarCode = tickParamer.BarCodeHead;
            numberBarCodeWidth = tickParamer.BarCodeWidth;
            cmbBarCodeCut = tickParamer.BarCodeCut;
            cmbBarCodeAlign = tickParamer.BarCodeAlign;
            chkBarCodeNewLine = tickParamer.BarCodeNewLine;

            chkNumber = tickParamer.Number;
            txtQuantity = tickParamer.QuantityHead;
            numberQuantityWidth = tickParamer.NumberWidth;
            cmbNumberCut = tickParamer.NumberCut;
            cmbNumberAlign = tickParamer.NumberAlign;
            chkNumberNewLine = tickParamer.NumberNewLine;

            chkPrice = tickParamer.Price;
            txtPrice = tickParamer.PriceHead;
            numberPriceWidth = tickParamer.PriceWidth;
            cmbPriceCut = tickParamer.PriceCut;
            cmbPriceAlign = tickParamer.PriceAlign;
            chkPriceNewLine = tickParamer.PriceNewLine;

            chkOriginPrice = tickParamer.OldPrice;
            txtOldPrice = tickParamer.OldPriceHead;
            numberOriginPriceWidth = tickParamer.OldPriceWidth;
            cmbOriginPriceCut = tickParamer.OldPriceCut;
            cmbOriginPriceAlign = tickParamer.OldPriceAlign;
            chkOriginPriceNewLine = tickParamer.OldPriceNewLine;

            chkTotal = tickParamer.Total;
            txtTotal = tickParamer.TotalHead;
            numberTotalWidth = tickParamer.TotalWidth;
            cmbTotalCut = tickParamer.TotalCut;
            cmbTotalAlign = tickParamer.TotalAlign;
            chkTotalNewLine = tickParamer.TotalNewLine;

            chkProductCount = tickParamer.ProductCount;
            chkReceivableAmount = tickParamer.ReceivableAmount;
            chkSaleAmount = tickParamer.SaleAmount;
            chkProductSum = tickParamer.ProductSum;
            chkWipe = tickParamer.Wipe;
            chkConsumeAmount = tickParamer.ConsumeAmount;
            chkPayDetails = tickParamer.PayDetails;
            // The order barcode size mode and its alignment are copied separately from the
            // per-item barcode column above.
            cmbBarCode = tickParamer.QRCodeSizeMode;
            cmbCodeAlign = tickParamer.OrderBarCodeAlign;
            chkPlusConsume = tickParamer.PlusConsume;
            chkVipName = tickParamer.VipName;
            chkVipNo = tickParamer.VipNo;
            chkSurplusConsume = tickParamer.SurplusConsume;
            chkCard = tickParamer.Card;
            chkMemberPhone = tickParamer.MemberPhone;
            chkPoint = tickParamer.Point;
            chkSurplusAmount = tickParamer.SurplusAmount;
            chkSmallChange = tickParamer.SmallChange;
            chkPointResidue = tickParamer.PointResidue;
            chkSurplusAmountResidue = tickParamer.SurplusAmountResidue;
            chkSmallChangeResidue = tickParamer.SmallChangeResidue;

            // The header block is loaded from here on: the header row count, the store-name flag
            // and the store font.
            numberTickHeadRows = tickParamer.TickHeadRows;
            chkStoreName = tickParamer.StoreName;
            // The store name text comes from the current store's PrintName, not from the template,
            // so a template never supplies this field.
            txtStoreName = BusinessConsts.Store.PrintName;
            cmbStoreFont = tickParamer.StoreFontSize;

            // The footer block is loaded from here on: the footer row count, the title, phone,
            // address, remark, print time and footer message.
            numberTickFootRows = tickParamer.TickFootRows;
            chkTitle = tickParamer.Title;
            txtTitle = tickParamer.TitleMsg;
            cmbTitleFont = tickParamer.TitleFontSize;
            chkPhone = tickParamer.Phone;
            chkAddress = tickParamer.Address;
            chkRemark = tickParamer.Remark;

            chkPrintTime = tickParamer.ChkPrintTime;
            chkFootMsg = tickParamer.FootMsg;
            txtFootMsg = tickParamer.TickFootMsg;
        }
        /// <summary>
        /// Sets shared defaults first, then lets the designer-style switch below override the
        /// column flags and widths. Fields that no switch case touches, such as the header rows and
        /// the totals flags, are the same for every style.
        /// </summary>
        private void DefaultTemplate()
        {
            tickParamer.StoreName = true;
            // The characters per line are taken straight from the underlying numeric value of the
            // PagerType member.
            tickParamer.PrintCharLength = (int)tickParamer.TickSize;
            tickParamer.OrderNo = true;
            tickParamer.OrderType = true;
            tickParamer.Flow = true;
            tickParamer.SaleTime = true;
            tickParamer.Cashier = true;
            tickParamer.Card = true;
            tickParamer.CardResidue = true;
            tickParamer.HeadSoreNameBold = true;
            // HeadStoreName is set to empty here; the visible store name is loaded separately from
            // the store in RefreshUI.
            tickParamer.HeadStoreName = "";
            tickParamer.PayDetails = true;
            tickParamer.PlusConsume = true;
            tickParamer.SmallChange = true;
            tickParamer.MemberPhone = true;
            tickParamer.Point = true;
            tickParamer.PointResidue = true;
            tickParamer.SalePerson = true;
            tickParamer.TitleBold = true;
            tickParamer.VipName = true;
            tickParamer.VipNo = true;
            tickParamer.Wipe = true;

            tickParamer.ProductNewLine = true;
            tickParamer.ProductName = true;
            tickParamer.BarCode = false;
            tickParamer.Number = true;
            tickParamer.NumberNewLine = false;
            tickParamer.Price = true;
            tickParamer.PriceNewLine = false;
            tickParamer.OldPrice = false;
            tickParamer.Total = true;
            tickParamer.TotalNewLine = true;

            tickParamer.SurplusConsume = true;
            tickParamer.TickFootRows = 2;
            tickParamer.TickHeadRows = 1;
            tickParamer.Phone = true;
            tickParamer.Address = true;
            tickParamer.Remark = true;

            tickParamer.FootMsg = true;
            tickParamer.ConsumeAmount = true;
            tickParamer.ReceivableAmount = true;
            tickParamer.SaleAmount = true;
            tickParamer.SurplusAmount = true;
            tickParamer.SurplusAmountResidue = true;
            tickParamer.ProductCount = true;
            tickParamer.ProductSum = true;
            tickParamer.PosNo = true;

            // These widths are kept only when TickSize matches none of the four PagerType cases in
            // the style switches. Every listed size overrides at least the product, quantity,
            // price and total widths.
            tickParamer.ProductNameWidth = 51;
            tickParamer.NumberWidth = 23;
            tickParamer.PriceWidth = 16;
            tickParamer.TotalWidth = 13;
            tickParamer.BarCodeWidth = 15;
            tickParamer.OldPriceWidth = 10;
            tickParamer.OrderBarCodeWidth = 20;
            tickParamer.BarCodeType = PrintItemType.QrCode;
            tickParamer.HeadStoreNameFontSize = PrintItemFontSize.FourByFour;
            tickParamer.ProductCut = PrintItemCutType.CutOneByOne;
            tickParamer.NumberCut = PrintItemCutType.CutLeft;
            tickParamer.TotalCut = PrintItemCutType.CutLeft;
            tickParamer.PriceCut = PrintItemCutType.CutLeft;

            tickParamer.ProductAlign = PrintItemAlign.LAlign;
            tickParamer.BarCodeAlign = PrintItemAlign.LAlign;
            tickParamer.NumberAlign = PrintItemAlign.LAlign;
            tickParamer.BarCodeAlign = PrintItemAlign.LAlign;
            tickParamer.PriceAlign = PrintItemAlign.LAlign;
            tickParamer.TotalAlign = PrintItemAlign.LAlign;
            tickParamer.OrderBarCodeAlign = PrintItemAlign.Center;
            tickParamer.QRCodeSizeMode = QRCodeSizeMode.Big;

            tickParamer.TitleFontSize = PrintItemFontSize.FourByFour;
            tickParamer.StoreFontSize = PrintItemFontSize.TwoByTwo;
            // Each style decides which item columns show and how wide they are for each paper
            // size. A value outside the listed styles falls through to the same general template
            // as Style3.
            switch (tickParamer.DesignerStyle)
            {
                // Style0 shows product, quantity, price and total, without barcode or original
                // price. ProductNewLine stays true from the shared defaults above.
                case SelfDesignerEnum.Style0:
                    tickParamer.ProductName = true;
                    tickParamer.BarCode = false;
                    tickParamer.Number = true;
                    tickParamer.Price = true;
                    tickParamer.OldPrice = false;
                    tickParamer.Total = true;
                    switch (tickParamer.TickSize)
                    {
                        // Example: for Style0 on EightPointColumn, the widths are name 32,
                        // quantity 7, price 7 and total 8, so the three number columns add up to
                        // 22.
                        case PagerType.EightPointColumn:
                            tickParamer.ProductNameWidth = 32;
                            tickParamer.NumberWidth = 7;
                            tickParamer.PriceWidth = 7;
                            tickParamer.TotalWidth = 8;
                            break;
                        case PagerType.BluetoothCall:
                            tickParamer.ProductNameWidth = 35;
                            tickParamer.NumberWidth = 9;
                            tickParamer.PriceWidth = 7;
                            tickParamer.TotalWidth = 6;
                            break;
                        case PagerType.PaperCounter:
                            tickParamer.ProductNameWidth = 42;
                            tickParamer.NumberWidth = 12;
                            tickParamer.PriceWidth = 12;
                            tickParamer.TotalWidth = 10;
                            break;
                        case PagerType.StandSecondaryCall:
                            tickParamer.ProductNameWidth = 48;
                            tickParamer.NumberWidth = 13;
                            tickParamer.PriceWidth = 13;
                            tickParamer.TotalWidth = 10;
                            break;
                    }
                    break;
                // Style1 adds the item barcode column to the Style0 set and keeps the product on
                // its own line with one-by-one cutting.
                case SelfDesignerEnum.Style1:
                    tickParamer.ProductName = true;
                    tickParamer.BarCode = true;
                    tickParamer.Number = true;
                    tickParamer.Price = true;
                    tickParamer.OldPrice = false;
                    tickParamer.Total = true;
                    tickParamer.ProductCut = PrintItemCutType.CutOneByOne;
                    tickParamer.ProductNewLine = true;
                    switch (tickParamer.TickSize)
                    {
                        // On EightPointColumn, the total column is moved to its own line and the
                        // quantity is centred.
                        case PagerType.EightPointColumn:
                            tickParamer.ProductNameWidth = 32;
                            tickParamer.BarCodeWidth = 12;
                            tickParamer.NumberWidth = 7;
                            tickParamer.PriceWidth = 6;
                            tickParamer.TotalWidth = 5;
                            tickParamer.TotalNewLine = true;
                            tickParamer.NumberAlign = PrintItemAlign.Center;
                            break;
                        case PagerType.BluetoothCall:
                            tickParamer.ProductNameWidth = 35;
                            tickParamer.NumberWidth = 6;
                            tickParamer.BarCodeWidth = 15;
                            tickParamer.PriceWidth = 6;
                            tickParamer.TotalWidth = 6;
                            break;
                        case PagerType.PaperCounter:
                            tickParamer.ProductNameWidth = 42;
                            tickParamer.NumberWidth = 8;
                            tickParamer.BarCodeWidth = 21;
                            tickParamer.PriceWidth = 9;
                            tickParamer.TotalWidth = 8;
                            break;
                        // StandSecondaryCall gives the total 18 and moves it to its own line,
                        // unlike the other sizes in Style1.
                        case PagerType.StandSecondaryCall:
                            tickParamer.ProductNameWidth = 48;
                            tickParamer.NumberWidth = 9;
                            tickParamer.BarCodeWidth = 20;
                            tickParamer.PriceWidth = 10;
                            tickParamer.TotalWidth = 18;
                            tickParamer.TotalNewLine = true;
                            break;
                    }
                    break;
                // Style2 prints the original price and turns off ProductNewLine, so the product
                // name shares the row with the number columns. That is why the name widths here
                // are single digits to low teens instead of 32 to 48.
                case SelfDesignerEnum.Style2:
                    tickParamer.ProductName = true;
                    tickParamer.BarCode = false;
                    tickParamer.Number = true;
                    tickParamer.Price = true;
                    tickParamer.OldPrice = true;
                    tickParamer.Total = true;
                    tickParamer.ProductNewLine = false;
                    switch (tickParamer.TickSize)
                    {
                        // Example: on EightPointColumn the five columns are 6, 6, 6, 7 and 5,
                        // which is 30 in total.
                        case PagerType.EightPointColumn:
                            tickParamer.ProductNameWidth = 6;
                            tickParamer.NumberWidth = 6;
                            tickParamer.OldPriceWidth = 6;
                            tickParamer.PriceWidth = 7;
                            tickParamer.TotalWidth = 5;
                            break;
                        case PagerType.BluetoothCall:
                            tickParamer.ProductNameWidth = 7;
                            tickParamer.NumberWidth = 7;
                            tickParamer.PriceWidth = 6;
                            tickParamer.OldPriceWidth = 7;
                            tickParamer.BarCodeWidth = 9;
                            tickParamer.TotalWidth = 5;
                            break;
                        case PagerType.PaperCounter:
                            tickParamer.ProductNameWidth = 11;
                            tickParamer.NumberWidth = 7;
                            tickParamer.PriceWidth = 8;
                            tickParamer.OldPriceWidth = 8;
                            tickParamer.TotalWidth = 13;
                            break;
                        // Every column in Style2 on StandSecondaryCall is 10 wide, which is 50 in
                        // total across the five columns.
                        case PagerType.StandSecondaryCall:
                            tickParamer.ProductNameWidth = 10;
                            tickParamer.NumberWidth = 10;
                            tickParamer.PriceWidth = 10;
                            tickParamer.OldPriceWidth = 10;
                            tickParamer.TotalWidth = 10;
                            break;
                    }
                    break;
                // Style3 and the default case share the general template, so any unlisted style
                // value gives the same layout as Style3.
                case SelfDesignerEnum.Style3:
                    //通用模板
                    CommonPrintTemplate();
                    break;
                default:
                    //通用模板
                    CommonPrintTemplate();
                    break;
            }
        }

        /// <summary>
        /// Turns on all six item columns, including barcode and original price, and sets their
        /// widths by paper size. It does not change ProductNewLine, so the value left by the caller
        /// stays in place; from DefaultTemplate that value is true.
        /// </summary>
        private void CommonPrintTemplate()
        {
            tickParamer.ProductName = true;
            tickParamer.BarCode = true;
            tickParamer.Number = true;
            tickParamer.Price = true;
            tickParamer.OldPrice = true;
            tickParamer.Total = true;
            // A TickSize outside these four cases leaves the widths as they were before this
            // method, which from DefaultTemplate are the shared fallback widths.
            switch (tickParamer.TickSize)
            {
                case PagerType.EightPointColumn:
                    tickParamer.ProductNameWidth = 9;
                    tickParamer.BarCodeWidth = 10;
                    tickParamer.NumberWidth = 5;
                    tickParamer.PriceWidth = 5;
                    tickParamer.OldPriceWidth = 5;
                    tickParamer.TotalWidth = 5;
                    break;
                case PagerType.BluetoothCall:
                    tickParamer.ProductNameWidth = 8;
                    tickParamer.BarCodeWidth = 9;
                    tickParamer.NumberWidth = 6;
                    tickParamer.PriceWidth = 7;
                    tickParamer.OldPriceWidth = 6;
                    tickParamer.TotalWidth = 6;
                    break;
                // Example: on PaperCounter the widths are 9, 7, 14, 7, 7 and 6, which adds up to
                // 50 across the six columns.
                case PagerType.PaperCounter:
                    tickParamer.ProductNameWidth = 9;
                    tickParamer.NumberWidth = 7;
                    tickParamer.BarCodeWidth = 14;
                    tickParamer.PriceWidth = 7;
                    tickParamer.OldPriceWidth = 7;
                    tickParamer.TotalWidth = 6;
                    break;
                case PagerType.StandSecondaryCall:
                    tickParamer.ProductNameWidth = 10;
                    tickParamer.NumberWidth = 7;
                    tickParamer.BarCodeWidth = 16;
                    tickParamer.OldPriceWidth = 8;
                    tickParamer.TotalWidth = 10;
                    tickParamer.PriceWidth = 9;
                    break;
            }
        }

        /// <summary>
        /// The item argument is not read; the new size is taken from the pageType field, which must
        /// already hold the selected value when this runs.
        /// </summary>
        private Task OnPageSizeChanged(PagerType item)
        {
            // Must come before InitUI, because InitUI builds the storage key from
            // tickParamer.TickSize and DefaultTemplate picks its widths from it.
            tickParamer.TickSize = pageType;
            // Passing false keeps the newly chosen size and style even when a saved layout for the
            // new width is loaded.
            InitUI(false);
            RefreshUI();
            return Task.CompletedTask;
        }
        private Task OnDesignerStyleChanged(SelfDesignerEnum item)
        {
            // Set before InitUI so that, when no layout is saved for the current width,
            // DefaultTemplate switches on the newly chosen style.
            tickParamer.DesignerStyle = designerStyle;
            InitUI(false);
            RefreshUI();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Runs the preview refresh through the InvokeInLoading helper, passing the wait text and
        /// null for its two other arguments.
        /// </summary>
        private async Task RefreshPaintInLoading()
        {
            await InvokeInLoading(async () =>
            {
                await RefreshPaint();
            }, null, null, "预览刷新，请稍后");
        }
    }
}
