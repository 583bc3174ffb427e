using System.Collections.Generic;
namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    /// <summary>
    /// Field bag for the checkout receipt; most amounts are strings so they print exactly as
    /// supplied, while decimal fields need formatting by the template.
    /// </summary>
    public class CheckoutDataSource : BaseDataSource
    {
        /// <summary>
        /// 门店
        /// </summary>
        public string StoreName { get; set; }
        /// <summary>
        /// 单据类型  1:零售
        /// </summary>
        public string OrderType { get; set; }
        /// <summary>
        /// 行流
        /// </summary>
        public string Flow { get; set; }
        /// <summary>
        /// 机号-终端号
        /// </summary>
        public string PosNo { get; set; }
        /// <summary>
        /// 收银员
        /// </summary>
        public string Cashier { get; set; }
        /// <summary>
        /// 收银员编号
        /// </summary>
        public string CashierNo { get; set; }
        /// <summary>
        /// 营业员
        /// </summary>
        public string SalePerson { get; set; }
        /// <summary>
        /// 零售单号
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// 零售时间
        /// </summary>
        public string SaleTime { get; set; }
        /// <summary>
        /// 商品项
        /// </summary>
        public List<CheckoutProductItem> Products { get; set; }
        /// <summary>
        /// 商品总数量
        /// </summary>
        public string ProductCount { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal ReceivableAmount { get; set; }
        /// <summary>
        /// 商品总金额
        /// </summary>
        public decimal SaleAmount { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal ConsumeAmount { get; set; }
        /// <summary>
        /// 抹零
        /// </summary>
        public decimal Wipe { get; set; }
        /// <summary>
        /// 付款详情
        /// </summary>
        public List<CheckoutPayItems> PayDetails { get; set; }
        /// <summary>
        /// 小票条码字符串
        /// </summary>
        public string TickBarCode { get; set; }
        /// <summary>
        /// 小票二维码字符串
        /// </summary>
        public string TickQrCode { get; set; }
        /// <summary>
        /// 商品总金额
        /// </summary>
        public decimal ProductSum { get; set; }
        /// <summary>
        /// Kept separate from ConsumeAmount and SaleAmount; its role is not shown in these types.
        /// </summary>
        public decimal PlusConsume { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string VipName { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        public string Point { get; set; }
        /// <summary>
        /// 积分余额
        /// </summary>
        public string PointResidue { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string VipNo { get; set; } = null;
        /// <summary>
        /// 消费后会员储蓄类型-储蓄余额
        /// </summary>
        public List<GiftCardItems> GiftCards { get; set; }
        /// <summary>
        /// 消费后会员储蓄类型-储蓄余额
        /// </summary>
        public List<GiftCardItems> GiftCardsResidue { get; set; }
        /// <summary>
        /// 优惠券
        /// </summary>
        public List<CheckoutCouponItems> SurplusConsume { get; set; }
        /// <summary>
        /// 储值
        /// </summary>
        public string SurplusAmount { get; set; }
        /// <summary>
        /// 消费后储值余额
        /// </summary>
        public List<VipSurplusAmountResidueItems> SurplusAmountResidue { get; set; }
        /// <summary>
        /// 代金券
        /// </summary>
        public string SmallChangeAmountResidue { get; set; }
        /// <summary>
        /// Paired with SmallChangeAmountResidue; both are plain strings with no format rule here.
        /// </summary>
        public string SmallChangeAmount { get; set; }
        /// <summary>
        /// 会员电话
        /// </summary>
        public string MemberPhone { get; set; }
        /// <summary>
        /// 企业小票抬头-只支持10字节
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Applies to Title only; HeadStoreName has its own bold flag.
        /// </summary>
        public bool TitleBold { get; set; }
        /// <summary>
        /// 门店小票抬头-只支持10字节
        /// </summary>
        public string HeadStoreName { get; set; }
        /// <summary>
        /// 门店小票抬头字体大小
        /// <para>支持1~8整数大小</para>
        /// </summary>
        public int HeadStoreNameFontSize { get; set; }
        /// <summary>
        /// Spelled "Sore" as it stands; renaming it breaks any binding that looks the property up
        /// by name.
        /// </summary>
        public bool HeadSoreNameBold { get; set; }
        /// <summary>
        /// 小票脚注
        /// </summary>
        public string TickFootMsg { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// 企业地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 打印时间
        /// </summary>
        public string PrintTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// Defaults to empty rather than null, unlike the other strings, so templates can print it
        /// without a null check.
        /// </summary>
        public string Occupation { get; set; } = "";
    }
    /// <summary>
    /// 结算信息-商品
    /// </summary>
    public class CheckoutProductItem
    {
        /// <summary>
        ///  商品条码
        /// </summary>
        public string BarCode { get; set; }
        /// <summary>
        /// 商品名字
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 商品原价-字符串型
        /// </summary>
        public string OldPrice { get; set; }
        /// <summary>
        /// 每个商品总金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        public string Price { get; set; }
        /// <summary>
        /// No default here, unlike the receipt-level Occupation, so it may be null.
        /// </summary>
        public string Occupation { get; set; }
        /// <summary>
        /// 规格名
        /// </summary>
        public string FlavorNames { get; set; }
    }
    /// <summary>
    /// 结算信息-支付详情
    /// </summary>
    public class CheckoutPayItems
    {
        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentName { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayAmount { get; set; }
    }
    /// <summary>
    /// Quantity is an int, so a template printing it must convert it to text.
    /// </summary>
    public class CheckoutCouponItems
    {
        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string CouponName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int CouponQuantity { get; set; }
    }
    /// <summary>
    /// The residue is a string because it may hold an indicator instead of a number, per its own
    /// note.
    /// </summary>
    public class VipSurplusAmountResidueItems
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 余额-字符串-因为此处的数值有可能给的是一个字符指示
        /// </summary>
        public string SurplusAmountResidue { get; set; }
    }
    /// <summary>
    /// Used both for consumption (GiftCards) and remaining balance (GiftCardsResidue) lists.
    /// </summary>
    public class GiftCardItems
    {
        /// <summary>
        /// 会员关联卡号
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 消费
        /// </summary>
        public string CardConsume { get; set; }
        /// <summary>
        /// 余额
        /// </summary>
        public string CardResidue { get; set; }
    }
}
