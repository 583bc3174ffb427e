/*
 * Holds the state for a settings page, routed at /setting-ticketforsale, that configures printed
 * sale receipts. It covers on/off flags for each printable item, cut and alignment choices for
 * each line-item column, QR code size and alignment, and header and footer rows, text and font
 * sizes. The class inherits from BasePage and declares only private fields with their starting
 * values, and no methods.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Template;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings;

[Route("/setting-ticketforsale")]
public partial class TicketForSaleSetting : BasePage
{
    #region 小票单据设置
    /// <summary>
    /// Every flag without an initializer starts false, so a fresh page has all these receipt items
    /// switched off.
    /// </summary>
    private bool chkOrderType;
    private bool chkFlow;
    private bool chkCashier;
    private bool chkCashierNo;
    private bool chkOrderNo;
    private bool chkPerson;
    private bool chkPosNo;
    private bool chkSaleTime;
    #endregion

    #region 单品小票设置
    private bool chkProductName;
    private SelfDesignerEnum designerStyle;
    /// <summary>
    /// Product name and barcode default to AutoWrap, while number, price, original price and total
    /// default to SingleCut. Each alignment field has no initializer, so it starts at its enum's
    /// zero value.
    /// </summary>
    private PrintItemCutType cmbProductCut = PrintItemCutType.AutoWrap;
    private PrintItemAlign cmbProductAlign;
    private bool chkProductNewLine;

    private bool chkOrderCode;
    private PrintItemCutType cmbBarCodeCut = PrintItemCutType.AutoWrap;
    private PrintItemAlign cmbBarCodeAlign;
    private bool chkBarCodeNewLine;

    private bool chkNumber;
    private PrintItemCutType cmbNumberCut = PrintItemCutType.SingleCut;
    private PrintItemAlign cmbNumberAlign;
    private bool chkNumberNewLine;

    private bool chkPrice;
    private PrintItemCutType cmbPriceCut = PrintItemCutType.SingleCut;
    private PrintItemAlign cmbPriceAlign;
    private bool chkPriceNewLine;

    private bool chkOriginPrice;
    private PrintItemCutType cmbOriginPriceCut = PrintItemCutType.SingleCut;
    private PrintItemAlign cmbOriginPriceAlign;
    private bool chkOriginPriceNewLine;

    private bool chkTotal;
    private PrintItemCutType cmbTotalCut = PrintItemCutType.SingleCut;
    private PrintItemAlign cmbTotalAlign;
    private bool chkTotalNewLine;
    #endregion

    #region 小票统计设置
    private bool chkProductCount;
    private bool chkReceivableAmount;
    private bool chkSaleAmount;
    #endregion

    #region 明细支付设置
    private bool chkProductSum;
    private bool chkWipe;
    private bool chkConsumeAmount;
    private bool chkPayDetails;
    #endregion

    #region 小票二维码设置
    /// <summary>
    /// Neither QR code field is initialized, so both begin at their enum's zero value rather than a
    /// chosen default.
    /// </summary>
    private QRCodeSizeMode cmbBarCode;
    private PrintItemAlign cmbCodeAlign;
    #endregion

    #region 会员信息设置
    private bool chkPlusConsume;
    private bool chkVipName;
    private bool chkVipNo;
    private bool chkSurplusConsume;
    private bool chkCard;
    private bool chkMemberPhone;
    private bool chkPoint;
    private bool chkSurplusAmount;
    private bool chkSmallChange;
    private bool chkPointResidue;
    private bool chkSurplusAmountResidue;
    private bool chkSmallChangeResidue;
    #endregion

    #region 小票头部设置
    /// <summary>
    /// Header row count starts at 2; nothing in this class limits the range of this int.
    /// </summary>
    private int numberTickHeadRows = 2;
    private bool chkStoreName;
    /// <summary>
    /// Default store name text; its chkStoreName flag starts false, like every uninitialized bool
    /// here.
    /// </summary>
    private string txtStoreName = "< 单位名称 >";
    private PrintItemFontSize cmbStoreFont = PrintItemFontSize.Bigger;
    #endregion

    #region 小票尾部设置
    /// <summary>
    /// Footer row count starts at 3; like the header count, it is an unbounded int.
    /// </summary>
    private int numberTickFootRows = 3;
    private bool chkTitle;
    private string txtTitle = "零售/销售小票";
    private PrintItemFontSize cmbTitleFont = PrintItemFontSize.BigNormal;

    private bool chkPhone;
    private bool chkAddress;
    private bool chkRemark;
    private bool chkPrintTime;
    private bool chkFootMsg;
    /// <summary>
    /// Default footer message; its chkFootMsg flag starts false.
    /// </summary>
    private string txtFootMsg = "开发单位:Example Soft";
    #endregion

}
