/*
 * Keeps a sales receipt layout as one flat settings object that Newtonsoft writes to and reads
 * from JSON, each member under the name given in its JsonProperty. Many members are on/off
 * switches for receipt sections. Six item columns (barcode, product, quantity, original price,
 * subtotal, unit price) each add a header text, width, alignment, cut mode and new-line switch.
 * Blank header texts fall back to a fixed label, and that label is what gets saved. Apart from
 * ChkPrintTime and TickSize, which have initializers, a value-typed member missing from the JSON
 * keeps its C# default, such as false or 0.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using System;
using System.ComponentModel;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Template
{
    /// <summary>
    /// The JSON form depends only on the JsonProperty marks under opt-in mode, so a new member
    /// added without one is left out of saved templates without any error.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class SalesOrderTemplate
    {
        /// <summary>
        /// DisplayName holds a second string key that differs from the JSON name. Newtonsoft
        /// ignores it, so changing it does not alter saved files. PrintCharLength is 0 when the
        /// JSON lacks the key.
        /// </summary>
        [JsonProperty(PropertyName = "PrintCharLength")]
        [DisplayName("numberCharLength")]
        public int PrintCharLength { get; set; }

        /// <summary>
        /// 是否显示店铺名称
        /// </summary>
        [JsonProperty(PropertyName = "StoreName")]
        [DisplayName("chkStoreName")]
        public bool StoreName { get; set; }

        /// <summary>
        /// 是否显示单据类型（销售单）
        /// </summary>
        [JsonProperty(PropertyName = "OrderType")]
        [DisplayName("chkOrderType")]
        public bool OrderType { get; set; }

        /// <summary>
        /// 是否"显示流程"
        /// </summary>
        [JsonProperty(PropertyName = "Flow")]
        [DisplayName("chkFlow")]
        public bool Flow { get; set; }

        /// <summary>
        /// 是否显示收银员
        /// </summary>
        [JsonProperty(PropertyName = "Cashier")]
        [DisplayName("chkCashier")]
        public bool Cashier { get; set; }

        /// <summary>
        /// 是否显示收银员编号
        /// </summary>
        [JsonProperty(PropertyName = "CashierNo")]
        [DisplayName("chkCashierNo")]
        public bool CashierNo { get; set; }

        /// <summary>
        /// 是否显示机号
        /// </summary>
        [JsonProperty(PropertyName = "PosNo")]
        [DisplayName("chkPosNo")]
        public bool PosNo { get; set; }

        /// <summary>
        /// 是否"显示流水号"
        /// </summary>
        [JsonProperty(PropertyName = "OrderNo")]
        [DisplayName("chkOrderNo")]
        public bool OrderNo { get; set; }

        /// <summary>
        /// 是否显示营业员
        /// </summary>
        [JsonProperty(PropertyName = "SalePerson")]
        [DisplayName("chkPerson")]
        public bool SalePerson { get; set; }

        /// <summary>
        /// 是否显示时间
        /// </summary>
        [JsonProperty(PropertyName = "SaleTime")]
        [DisplayName("chkSaleTime")]
        public bool SaleTime { get; set; }

        /// <summary>
        /// When the JSON lacks this key, the enum keeps its zero value, whichever SelfDesignerEnum
        /// member that is.
        /// </summary>
        [JsonProperty(PropertyName = "DesignerStyle")]
        [DisplayName("comboxDesigner")]
        public SelfDesignerEnum DesignerStyle { get; set; }

        /// <summary>
        /// 表头
        /// </summary>
        [JsonProperty(PropertyName = "TableTitle")]
        [DisplayName("txtTableTitle")]
        public string TableTitle { get; set; }

        /// <summary>
        /// 是否显示单据条码
        /// </summary>
        [JsonProperty(PropertyName = "BarCode")]
        [DisplayName("chkOrderCode")]
        public bool BarCode { get; set; }

        /// <summary>
        /// 条码表头
        /// </summary>
        private string _barcodeHead = string.Empty;

        /// <summary>
        /// Newtonsoft reads this getter when writing, so a blank header is saved as the fallback
        /// label. After a save and reload, the backing field holds that label instead of an empty
        /// string.
        /// </summary>
        [JsonProperty(PropertyName = "BarCodeHead")]
        [DisplayName("txtBarCode")]
        public string BarCodeHead
        {
            get
            {
                // Null, empty and whitespace-only values all count as unset. For example, setting
                // "  " reads back as the fallback, while "SKU" reads back unchanged.
                if (string.IsNullOrWhiteSpace(_barcodeHead))
                {
                    return "条码";
                }
                return _barcodeHead;
            }
            // The setter stores the value as given, blank or null included, so the fallback is
            // decided on each read rather than here.
            set
            {
                _barcodeHead = value;
            }
        }

        /// <summary>
        /// Column widths are plain integers with no range check in this class. A missing JSON value
        /// leaves 0.
        /// </summary>
        [JsonProperty(PropertyName = "BarCodeWidth")]
        [DisplayName("numberBarcodeWidth")]
        public int BarCodeWidth { get; set; }

        /// <summary>
        /// Alignment, cut and new-line settings are stored independently of the BarCode switch, so
        /// they stay in the JSON even while that column is turned off.
        /// </summary>
        [JsonProperty(PropertyName = "BarCodeAlign")]
        [DisplayName("cmbBarcodeAlign")]
        public PrintItemAlign BarCodeAlign { get; set; }

        [JsonProperty(PropertyName = "BarCodeCut")]
        [DisplayName("cmbBarcodeCut")]
        public PrintItemCutType BarCodeCut { get; set; }

        [JsonProperty(PropertyName = "BarCodeNewLine")]
        [DisplayName("chkBarCodeNewLine")]
        public bool BarCodeNewLine { get; set; }

        /// <summary>
        /// 是否显示商品
        /// </summary>
        [JsonProperty(PropertyName = "ProductName")]
        [DisplayName("chkProductName")]
        public bool ProductName { get; set; }

        /// <summary>
        /// The field starts as string.Empty, so until a value is set the getter yields the fallback
        /// label.
        /// </summary>
        private string _productNameHead = string.Empty;

        /// <summary>
        /// Follows the same fallback pattern as BarCodeHead. Changing the fallback text here also
        /// changes what is saved for a blank product header.
        /// </summary>
        [JsonProperty(PropertyName = "ProductNameHead")]
        [DisplayName("txtProductName")]
        public string ProductNameHead
        {
            get
            {
                // The check reads the backing field, so code inside this class that needs the raw,
                // possibly blank value must use _productNameHead, not the property.
                if (string.IsNullOrWhiteSpace(_productNameHead))
                {
                    return "品名";
                }
                return _productNameHead;
            }
            set
            {
                _productNameHead = value;
            }
        }

        [JsonProperty(PropertyName = "ProductNameWidth")]
        [DisplayName("numberProductWidth")]
        public int ProductNameWidth { get; set; }

        [JsonProperty(PropertyName = "ProductAlign")]
        [DisplayName("cmbProductAlign")]
        public PrintItemAlign ProductAlign { get; set; }

        [JsonProperty(PropertyName = "ProductCut")]
        [DisplayName("cmbProductCut")]
        public PrintItemCutType ProductCut { get; set; }

        [JsonProperty(PropertyName = "ProductNewLine")]
        [DisplayName("chkProductNewLine")]
        public bool ProductNewLine { get; set; }

        /// <summary>
        /// 是否显示数量
        /// </summary>
        [JsonProperty(PropertyName = "Number")]
        [DisplayName("chkNumber")]
        public bool Number { get; set; }

        /// <summary>
        /// 数量表头
        /// </summary>
        private string _quantityHead = string.Empty;

        /// <summary>
        /// This header belongs to the column switched by Number and sized by NumberWidth, even
        /// though its own name says Quantity.
        /// </summary>
        [JsonProperty(PropertyName = "QuantityHead")]
        [DisplayName("txtQuantity")]
        public string QuantityHead
        {
            get
            {
                // A JSON null for QuantityHead reaches the setter as null, and this check then
                // turns it into the fallback label on read.
                if (string.IsNullOrWhiteSpace(_quantityHead))
                {
                    return "数量";
                }
                return _quantityHead;
            }
            set
            {
                _quantityHead = value;
            }
        }

        [JsonProperty(PropertyName = "NumberWidth")]
        [DisplayName("numberWidth")]
        public int NumberWidth { get; set; }

        [JsonProperty(PropertyName = "NumberAlign")]
        [DisplayName("cmbNumberAlign")]
        public PrintItemAlign NumberAlign { get; set; }

        [JsonProperty(PropertyName = "NumberCut")]
        [DisplayName("cmbNumberCut")]
        public PrintItemCutType NumberCut { get; set; }

        [JsonProperty(PropertyName = "NumberNewLine")]
        [DisplayName("chkNumberNewLine")]
        public bool NumberNewLine { get; set; }

        /// <summary>
        /// 是否显示原价
        /// </summary>
        [JsonProperty(PropertyName = "OldPrice")]
        [DisplayName("chkOriginPrice")]
        public bool OldPrice { get; set; }
        /// <summary>
        /// 原价表头
        /// </summary>
        private string _oldPriceHead = string.Empty;

        /// <summary>
        /// Uses the same fallback rule as the other headers. Only the getter substitutes the label;
        /// _oldPriceHead itself keeps whatever was assigned.
        /// </summary>
        [JsonProperty(PropertyName = "OldPriceHead")]
        [DisplayName("txtOldPrice")]
        public string OldPriceHead
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_oldPriceHead))
                {
                    return "原价";
                }
                return _oldPriceHead;
            }
            set
            {
                _oldPriceHead = value;
            }
        }
        /// <summary>
        /// OldPriceWidth, OldPriceAlign, OldPriceCut and OldPriceNewLine are kept even when
        /// OldPrice is false, and all four are saved under their own keys.
        /// </summary>
        [JsonProperty(PropertyName = "OldPriceWidth")]
        [DisplayName("numberOriginPriceWidth")]
        public int OldPriceWidth { get; set; }

        [JsonProperty(PropertyName = "OldPriceAlign")]
        [DisplayName("cmbOldPriceAlign")]
        public PrintItemAlign OldPriceAlign { get; set; }

        [JsonProperty(PropertyName = "OldPriceCut")]
        [DisplayName("cmbOldPriceCut")]
        public PrintItemCutType OldPriceCut { get; set; }

        [JsonProperty(PropertyName = "OldPriceNewLine")]
        [DisplayName("chkOldPriceNewLine")]
        public bool OldPriceNewLine { get; set; }

        /// <summary>
        /// 是否显示合计
        /// </summary>
        [JsonProperty(PropertyName = "Total")]
        [DisplayName("chkTotal")]
        public bool Total { get; set; }

        /// <summary>
        /// 合计表头
        /// </summary>
        private string _totlaHead = string.Empty;

        /// <summary>
        /// Storage is the field _totlaHead. Any rename of the property must keep the JSON key
        /// "TotalHead", or saved templates lose this header on load.
        /// </summary>
        [JsonProperty(PropertyName = "TotalHead")]
        [DisplayName("txtTotal")]
        public string TotalHead
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_totlaHead))
                {
                    return "小计";
                }
                return _totlaHead;
            }
            set
            {
                _totlaHead = value;
            }
        }

        /// <summary>
        /// Unlike its neighbours, TotalCount is a decimal with no DisplayName, and nothing in this
        /// class computes it. Whatever value is assigned is saved as is.
        /// </summary>
        [JsonProperty(PropertyName = "TotalCount")]
        public decimal TotalCount { get; set; }

        [JsonProperty(PropertyName = "TotalWidth")]
        [DisplayName("numberTotalWidth")]
        public int TotalWidth { get; set; }

        /// <summary>
        /// TotalAlign, TotalCut and TotalNewLine default to their zero or false values when absent
        /// from the JSON, the same as the other columns' settings.
        /// </summary>
        [JsonProperty(PropertyName = "TotalAlign")]
        [DisplayName("cmbTotalAlign")]
        public PrintItemAlign TotalAlign { get; set; }

        [JsonProperty(PropertyName = "TotalCut")]
        [DisplayName("cmbTotalCut")]
        public PrintItemCutType TotalCut { get; set; }

        [JsonProperty(PropertyName = "TotalNewLine")]
        [DisplayName("chkTotalNewLine")]
        public bool TotalNewLine { get; set; }

        /// <summary>
        /// 是否显示单价
        /// </summary>
        [JsonProperty(PropertyName = "Price")]
        [DisplayName("chkPrice")]
        public bool Price { get; set; }

        /// <summary>
        /// 单价表头
        /// </summary>
        private string _priceHead = string.Empty;

        /// <summary>
        /// Uses the same fallback pattern. Together with the five headers above, this makes six
        /// header properties that never return a blank string.
        /// </summary>
        [JsonProperty(PropertyName = "PriceHead")]
        [DisplayName("txtPrice")]
        public string PriceHead
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_priceHead))
                {
                    return "单价";
                }
                return _priceHead;
            }
            set
            {
                _priceHead = value;
            }
        }

        /// <summary>
        /// PriceWidth is an integer with no check against PrintCharLength or TickSize in this
        /// class, so keeping the columns within one line is left to the caller.
        /// </summary>
        [JsonProperty(PropertyName = "PriceWidth")]
        [DisplayName("numberPriceWidth")]
        public int PriceWidth { get; set; }

        [JsonProperty(PropertyName = "PriceAlign")]
        [DisplayName("cmbPriceAlign")]
        public PrintItemAlign PriceAlign { get; set; }

        [JsonProperty(PropertyName = "PriceCut")]
        [DisplayName("cmbPriceCut")]
        public PrintItemCutType PriceCut { get; set; }

        [JsonProperty(PropertyName = "PriceNewLine")]
        [DisplayName("chkPriceNewLine")]
        public bool PriceNewLine { get; set; }

        /// <summary>
        /// 是否显示商品汇总
        /// </summary>
        [JsonProperty(PropertyName = "ProductCount")]
        [DisplayName("chkProductCount")]
        public bool ProductCount { get; set; }

        /// <summary>
        /// 是否显示应收金额
        /// </summary>
        [JsonProperty(PropertyName = "ReceivableAmount")]
        [DisplayName("chkReceivableAmount")]
        public bool ReceivableAmount { get; set; }

        /// <summary>
        /// 是否显示销售金额
        /// </summary>
        [JsonProperty(PropertyName = "SaleAmount")]
        [DisplayName("chkSaleAmount")]
        public bool SaleAmount { get; set; }

        /// <summary>
        /// 是否显示消费金额
        /// </summary>
        [JsonProperty(PropertyName = "ConsumeAmount")]
        [DisplayName("chkConsumeAmount")]
        public bool ConsumeAmount { get; set; }

        /// <summary>
        /// 是否显示抹零
        /// </summary>
        [JsonProperty(PropertyName = "Wipe")]
        [DisplayName("chkWipe")]
        public bool Wipe { get; set; }

        /// <summary>
        /// 是否显示付款明细 
        /// </summary>
        [JsonProperty(PropertyName = "PayDetails")]
        [DisplayName("chkPayDetails")]
        public bool PayDetails { get; set; }

        [JsonProperty(PropertyName = "QRCodeSizeMode")]
        [DisplayName("cmbBarCode")]
        public QRCodeSizeMode QRCodeSizeMode { get; set; }


        /// <summary>
        /// BarCodeType is an enum, not a bool like the BarCode column switch. The OrderBarCodeWidth
        /// and OrderBarCodeAlign values below are separate from the column's BarCodeWidth and
        /// BarCodeAlign.
        /// </summary>
        [JsonProperty(PropertyName = "BarCodeType")]
        [DisplayName("cmbBarCode")]
        public PrintItemType BarCodeType { get; set; }

        [JsonProperty(PropertyName = "OrderBarCodeWidth")]
        [DisplayName("numberOrderBarCodeWidth")]
        public int OrderBarCodeWidth { get; set; }

        /// <summary>
        /// OrderBarCodeAlign uses the same PrintItemAlign type as the column alignments, but it is
        /// saved under its own key.
        /// </summary>
        [JsonProperty(PropertyName = "OrderBarCodeAlign")]
        [DisplayName("cmbCodeAlign")]
        public PrintItemAlign OrderBarCodeAlign { get; set; }

        /// <summary>
        /// 是否显示商品合计
        /// </summary>
        [JsonProperty(PropertyName = "ProductSum")]
        [DisplayName("chkProductSum")]
        public bool ProductSum { get; set; }

        /// <summary>
        /// 是否显示本单消费赠送
        /// </summary>
        [JsonProperty(PropertyName = "PlusConsume")]
        [DisplayName("chkPlusConsume")]
        public bool PlusConsume { get; set; }

        ///<summary>
        ///是否显示会员姓名
        ///</summary>
        [JsonProperty(PropertyName = "VipName")]
        [DisplayName("chkVipName")]
        public bool VipName { get; set; }

        /// <summary>
        /// 是否显示积分信息
        /// </summary>
        [JsonProperty(PropertyName = "Point")]
        [DisplayName("chkPoint")]
        public bool Point { get; set; }

        /// <summary>
        /// PointResidue is a separate switch from Point. Either can be true without the other,
        /// since nothing here links them.
        /// </summary>
        [JsonProperty(PropertyName = "PointResidue")]
        [DisplayName("chkPointResidue")]
        public bool PointResidue { get; set; }

        /// <summary>
        /// 是否显示会员卡号
        /// </summary>
        [JsonProperty(PropertyName = "VipNo")]
        [DisplayName("chkVipNo")]
        public bool VipNo { get; set; }

        /// <summary>
        /// 是否显示余额
        /// </summary>
        [JsonProperty(PropertyName = "Card")]
        [DisplayName("chkCard")]
        public bool Card { get; set; }

        /// <summary>
        /// 是否显示余额详情
        /// </summary>
        [JsonProperty(PropertyName = "CardResidue")]
        [DisplayName("chkCardResidue")]
        public bool CardResidue { get; set; }

        /// <summary>
        /// 本单消费
        /// </summary>
        [JsonProperty(PropertyName = "SurplusConsume")]
        [DisplayName("chkSurplusConsume")]
        public bool SurplusConsume { get; set; }

        /// <summary>
        /// 是否显示消费金额
        /// </summary>
        [JsonProperty(PropertyName = "SurplusAmount")]
        [DisplayName("chkSurplusAmount")]
        public bool SurplusAmount { get; set; }

        /// <summary>
        /// 是否显示消费金额详情
        /// </summary>
        [JsonProperty(PropertyName = "SurplusAmountResidue")]
        [DisplayName("chkSurplusAmountResidue")]
        public bool SurplusAmountResidue { get; set; }

        /// <summary>
        /// 是否显示小票详情
        /// </summary>
        [JsonProperty(PropertyName = "SmallChange")]
        [DisplayName("chkSmallChange")]
        public bool SmallChange { get; set; }

        /// <summary>
        /// 是否显示小票详情
        /// </summary>
        [JsonProperty(PropertyName = "SmallChangeResidue")]
        [DisplayName("chkSmallChangeResidue")]
        public bool SmallChangeResidue { get; set; }

        /// <summary>
        /// 是否显示本单会员
        /// </summary>
        [JsonProperty(PropertyName = "MemberPhone")]
        [DisplayName("chkMemberPhone")]
        public bool MemberPhone { get; set; }

        /// <summary>
        /// Initialized to true, so a template built in code, or read from JSON without this key,
        /// keeps the switch on. Only an explicit false in the JSON turns it off.
        /// </summary>
        [JsonProperty(PropertyName = "ChkPrintTime")]
        [DisplayName("chkPrintTime")]
        public bool ChkPrintTime { get; set; } = true;

        /// <summary>
        /// Initialized to a fixed PagerType member, which likewise stays when the JSON lacks the
        /// key. The other enum properties here fall back to their zero value instead.
        /// </summary>
        [JsonProperty(PropertyName = "TickSize")]
        [DisplayName("TickSize")]
        public PagerType TickSize { get; set; } = PagerType.每行32个字符_58纸;

        /// <summary>
        /// 小票表头行数
        /// </summary>
        [JsonProperty(PropertyName = "TickHeadRows")]
        [DisplayName("numberTickHeadRows")]
        public int TickHeadRows { get; set; }

        /// <summary>
        /// 小票表尾行数
        /// </summary>
        [JsonProperty(PropertyName = "TickFootRows")]
        [DisplayName("numberTickFootRows")]
        public int TickFootRows { get; set; }

        /// <summary>
        /// 是否显示标题
        /// </summary>
        [JsonProperty(PropertyName = "Title")]
        [DisplayName("chkTitle")]
        public bool Title { get; set; }

        /// <summary>
        /// 标题信息
        /// </summary>
        [JsonProperty(PropertyName = "TitleMsg")]
        [DisplayName("txtTitle")]
        public string TitleMsg { get; set; }

        /// <summary>
        /// TitleFontSize and TitleBold apply to the title settings and are saved separately from
        /// the store-name font settings.
        /// </summary>
        [JsonProperty(PropertyName = "TitleFontSize")]
        [DisplayName("cmbTitleFont")]
        public PrintItemFontSize TitleFontSize { get; set; }

        [JsonProperty(PropertyName = "StoreFontSize")]
        [DisplayName("cmbStoreFont")]
        public PrintItemFontSize StoreFontSize { get; set; }

        [JsonProperty(PropertyName = "TitleBold")]
        [DisplayName("chkTitleBold")]
        public bool TitleBold { get; set; }

        /// <summary>
        /// 店铺名称
        /// </summary>
        [JsonProperty(PropertyName = "HeadStoreName")]
        [DisplayName("txtStoreName")]
        public string HeadStoreName { get; set; }

        /// <summary>
        /// StoreFontSize and HeadStoreNameFontSize are two distinct PrintItemFontSize settings,
        /// each saved under its own key, and nothing here keeps them equal.
        /// </summary>
        [JsonProperty(PropertyName = "HeadStoreNameFontSize")]
        [DisplayName("numberStoreFontSize")]
        public PrintItemFontSize HeadStoreNameFontSize { get; set; }

        /// <summary>
        /// The JSON key matches the property name letter for letter, so renaming either one without
        /// the other stops saved templates from loading this value.
        /// </summary>
        [JsonProperty(PropertyName = "HeadSoreNameBold")]
        [DisplayName("chkStoreNameBold")]
        public bool HeadSoreNameBold { get; set; }

        /// <summary>
        /// 是否显示备注
        /// </summary>
        [JsonProperty(PropertyName = "FootMsg")]
        [DisplayName("chkFootMsg")]
        public bool FootMsg { get; set; }

        /// <summary>
        /// Unlike the column headers, text fields such as TickFootMsg have no fallback: null or
        /// blank text is saved and read back as is.
        /// </summary>
        [JsonProperty(PropertyName = "TickFootMsg")]
        [DisplayName("txtFootMsg")]
        public string TickFootMsg { get; set; }

        /// <summary>
        /// 是否显示电话
        /// </summary>
        [JsonProperty(PropertyName = "Phone")]
        [DisplayName("chkPhone")]
        public bool Phone { get; set; }

        /// <summary>
        /// PhoneMsg is stored whether or not the Phone switch is on.
        /// </summary>
        [JsonProperty(PropertyName = "PhoneMsg")]
        [DisplayName("txtPhone")]
        public string PhoneMsg { get; set; }

        /// <summary>
        /// 是否显示地址
        /// </summary>
        [JsonProperty(PropertyName = "Address")]
        [DisplayName("chkAddress")]
        public bool Address { get; set; }

        [JsonProperty(PropertyName = "AddressMsg")]
        [DisplayName("txtAddress")]
        public string AddressMsg { get; set; }

        /// <summary>
        /// 是否显示备注
        /// </summary>
        [JsonProperty(PropertyName = "Remark")]
        [DisplayName("chkRemark")]
        public bool Remark { get; set; }

        /// <summary>
        /// RemarkMsg pairs with the Remark switch, while FootMsg and TickFootMsg form a separate
        /// pair. Each text keeps its value regardless of its switch.
        /// </summary>
        [JsonProperty(PropertyName = "RemarkMsg")]
        [DisplayName("txtRemark")]
        public string RemarkMsg { get; set; }

        /// <summary>
        /// No initializer creates this nested object, so it stays null unless assigned or present
        /// in the JSON. It also carries no DisplayName, unlike most members.
        /// </summary>
        [JsonProperty(PropertyName = "Template")]
        public CheckoutPrintTemplate Template { get; set; }
    }
}
