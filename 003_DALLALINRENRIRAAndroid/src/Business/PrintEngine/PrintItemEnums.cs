namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    /// <summary>
    /// 打印项
    /// </summary>
    public interface IPrintItem
    {
        /// <summary>
        /// 打印项键（数据源属性名）
        /// </summary>
        string ItemKey { get; }

        /// <summary>
        /// 循环区域当前行的数据源
        /// </summary>
        object LoopItemDataSource { get; }

        /// <summary>
        /// 所属打印页
        /// </summary>
        PrintPage PrintPage { get; }
    }

    /// <summary>
    /// 打印项类型
    /// </summary>
    public enum PrintItemType
    {
        Text = 0,
        Number = 1,
        DateTime = 2,
        Image = 3,
        Barcode = 4,
        QrCode = 5,
        SplitLineType = 6,
        PrintEsc = 7
    }

    /// <summary>
    /// 打印项水平对齐
    /// </summary>
    public enum PrintItemAlign
    {
        Left = 0,
        Center = 1,
        Right = 2,
        /// <summary>
        /// 两端分散
        /// </summary>
        Spacing = 3
    }

    /// <summary>
    /// 打印项字号
    /// </summary>
    public enum PrintItemFontSize
    {
        Normal = 0,
        DoubleWidth = 1,
        DoubleHeight = 2,
        DoubleHeightWidth = 3,
        ThreeWidth = 4,
        ThreeHeightWidth = 5,
        FourHeightWidth = 6
    }

    /// <summary>
    /// 打印项超出宽度的处理方式
    /// </summary>
    public enum PrintItemCutType
    {
        CutLeft = 0,
        CutRight = 1,
        ChangeLine = 2,
        ShowOmit = 3
    }

    /// <summary>
    /// 打印项字体颜色
    /// </summary>
    public enum PrintItemFontColor
    {
        Black = 0,
        Red = 1
    }

    /// <summary>
    /// 打印单元格类型
    /// </summary>
    public enum PCellType
    {
        Text = 0,
        Image = 1,
        BarCode = 2,
        QRCode = 3,
        PrintEsc = 4
    }

    /// <summary>
    /// 打印项名称：与数据源（CheckoutDataSource 及其明细行）的属性同名，按名称取值
    /// </summary>
    public enum PrintItemNameEnums
    {
        AutoText = 0,
        FlavorNames,
        StoreName, OrderType, Flow, PosNo, Cashier, CashierNo, SalePerson, OrderNo, SaleTime, Products, ProductCount,
        ReceivableAmount, SaleAmount, ConsumeAmount, Wipe, PayDetails, TickBarCode, TickQrCode, ProductSum, PlusConsume,
        VipName, Point, PointResidue, VipNo, GiftCards, GiftCardsResidue, SurplusConsume, SurplusAmount, SurplusAmountResidue,
        SmallChangeAmountResidue, SmallChangeAmount, MemberPhone, Title, HeadStoreName, TickFootMsg, Phone, Address,
        PrintTime, Remark, Occupation,
        BarCode, ProductName, Number, OldPrice, Total, Price,
        PaymentName, PayAmount, CouponName, CouponQuantity, CardNo, CardConsume, CardResidue,
        /// <summary>
        /// 切纸指令
        /// </summary>
        CutPaper,
        /// <summary>
        /// 自定义文本（不判空）
        /// </summary>
        Custom
    }
}
