/*
 * Defines the item interface and the enums the print engine uses to describe receipt items: type,
 * alignment, font size, overflow handling, colour, cell kind and item name. Several enums list
 * receipt-designer names as aliases that share a base member's value, so either name gives the
 * same number. Some aliases instead carry values of their own with no base name.
 */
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
        /// <summary>
        /// The base types use 0 to 7. Value 8 exists only as the alias 支付宝二维码.
        /// </summary>
        Text = 0,
        Number = 1,
        DateTime = 2,
        Image = 3,
        Barcode = 4,
        QrCode = 5,
        SplitLineType = 6,
        PrintEsc = 7,
        // 小票设计器使用的名称
        文本 = Text, 销售时间 = DateTime, Qr = QrCode, Qr码 = QrCode, 支付宝二维码 = 8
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
        Spacing = 3,
        // 小票设计器使用的名称
        LAlign = Left, 左对齐 = Left, 居中对齐 = Center, 右对齐 = Right
    }

    /// <summary>
    /// 打印项字号
    /// </summary>
    public enum PrintItemFontSize
    {
        /// <summary>
        /// BigNormal equals DoubleHeight but Bigger equals DoubleWidth, so the two designer names
        /// differ in direction.
        /// </summary>
        Normal = 0,
        DoubleWidth = 1,
        DoubleHeight = 2,
        DoubleHeightWidth = 3,
        ThreeWidth = 4,
        ThreeHeightWidth = 5,
        FourHeightWidth = 6,
        // 小票设计器使用的名称
        BigNormal = DoubleHeight, Bigger = DoubleWidth, DoubleBoth = DoubleHeightWidth, TwoByTwo = DoubleHeightWidth, FourByFour = FourHeightWidth,
        /// <summary>
        /// 一倍长高大 is normal size. 二倍长高大 is double in both directions, the same as TwoByTwo and
        /// DoubleBoth. 二倍长大 is double width only.
        /// </summary>
        一倍长高大 = Normal, 二倍长高大 = DoubleHeightWidth, 三倍长高大 = ThreeHeightWidth, 四倍长高大 = FourHeightWidth, 二倍长大 = DoubleWidth, 三倍长大 = ThreeWidth
    }

    /// <summary>
    /// 打印项超出宽度的处理方式
    /// </summary>
    public enum PrintItemCutType
    {
        /// <summary>
        /// The base modes use 0 to 3. Crlf (also 追加空行), CutOneByOne, SingleCut and 不处理 exist only
        /// as aliases, at 4 to 7. The factory checkout template's 折行 is ChangeLine.
        /// </summary>
        CutLeft = 0,
        CutRight = 1,
        ChangeLine = 2,
        ShowOmit = 3,
        // 小票设计器使用的名称
        CutL = CutLeft, CutR = CutRight, AutoWrap = ChangeLine, 折行 = ChangeLine, Ellipsis = ShowOmit, Crlf = 4, 追加空行 = Crlf, CutOneByOne = 5, SingleCut = 6, 不处理 = 7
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
        /// <summary>
        /// These numbers do not match PrintItemType: Image is 1 here but 3 there. A value from one
        /// enum therefore cannot be cast to the other.
        /// </summary>
        Text = 0,
        Image = 1,
        BarCode = 2,
        QRCode = 3,
        PrintEsc = 4,
        // 小票设计器使用的名称
        文本 = Text, 图片 = Image, 条码 = BarCode, 二维码 = QRCode
    }

    /// <summary>
    /// 打印项名称：与数据源（CheckoutDataSource 及其明细行）的属性同名，按名称取值
    /// </summary>
    public enum PrintItemNameEnums
    {
        /// <summary>
        /// AutoText is 0, and each later member is one more than the previous. Inserting or
        /// reordering a member shifts the number of every member after it, so anything stored by
        /// number would map to a different name.
        /// </summary>
        AutoText = 0,
        FlavorNames,
        StoreName, OrderType, Flow, PosNo, Cashier, CashierNo, SalePerson, OrderNo, SaleTime, Products, ProductCount,
        ReceivableAmount, SaleAmount, ConsumeAmount, Wipe, PayDetails, TickBarCode, TickQrCode, ProductSum, PlusConsume,
        VipName, Point, PointResidue, VipNo, GiftCards, GiftCardsResidue, SurplusConsume, SurplusAmount, SurplusAmountResidue,
        SmallChangeAmountResidue, SmallChangeAmount, MemberPhone, Title, HeadStoreName, TickFootMsg, Phone, Address,
        PrintTime, Remark, Occupation,
        BarCode, ProductName, Number, OldPrice, Total, Price,
        /// <summary>
        /// The designer names listed below are separate members, not aliases. For example, 会员姓名 has
        /// its own value, distinct from VipName.
        /// </summary>
        PaymentName, PayAmount, CouponName, CouponQuantity, CardNo, CardConsume, CardResidue,
        /// <summary>
        /// 切纸指令
        /// </summary>
        CutPaper,
        /// <summary>
        /// 自定义文本（不判空）
        /// </summary>
        Custom,
        // 小票设计器使用的名称
        IMEI号_商品明细, POS号, Plus优惠, 临时缓存, 优惠, 优惠券面额, 会员姓名, 会员手机号, 会员等级, 会员零钱, 会员零钱剩余, 储值卡消费, 剩余积分, 原价, 商品个数, 商品条码, 导购, 小票打印时间, 应收, 微信支付, 成交价, 成交金额, 扫码领取, 批发备注, 操作员, 支付宝支付, 支付方式名称, 数量, 日期自定义格式, 本次积分, 流水号, 礼品卡, 编号, 联系人电话, 订单完成, 课程数量, 送货地址, 门店, 零售价
    }
}
