/*
 * Data classes for payment and card-pay results, staff authorisation, scanned sale input, shift
 * handover, device settings and server replies. Apart from PayParameterVModel.Check, none of them
 * holds logic. The two classes marked JsonObject(OptIn) serialize only their JsonProperty members,
 * under the camel-case keys given. The others carry no Json attributes, so Newtonsoft would use
 * every public property under its own name.
 */
using DALLALIN.RENRIRA.Android.Common;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels;

/// <summary>
/// 线上支付结果
/// </summary>
public class OnlinePayResultVModel
{
    public string OnlinePayLogId { get; set; }
    public string PayNo { get; set; }
    public string ThirdPayNo { get; set; }
    public string BusNo { get; set; }
    public decimal PayAmount { get; set; }
    public PayMode PayMode { get; set; }
    /// <summary>
    /// 支付网关业务是否受理成功
    /// </summary>
    public bool BusinessSuccessful { get; set; }
    public VelviNix.OrderStaus Status { get; set; }
    public string PayMsg { get; set; }
    public DateTime PayTime { get; set; }
    /// <summary>
    /// 支付中，需要继续查询
    /// </summary>
    public bool IsNeedQuery { get; set; }
}

/// <summary>
/// 会员卡支付查询结果
/// </summary>
public class CardPayResultVModel
{
    public string OnlinePayLogId { get; set; }
    public string PayNo { get; set; }
    public string ThirdPayNo { get; set; }
    public string BusNo { get; set; }
    public decimal PayAmount { get; set; }
    public PayMode PayMode { get; set; }
    /// <summary>
    /// Unlike OnlinePayResultVModel, this result keeps the member card reply itself in
    /// CardPayResponse and has no IsNeedQuery flag, so a pending state cannot be signalled through
    /// this type.
    /// </summary>
    public Api.MemberTradePayResponse CardPayResponse { get; set; }
    public bool BusinessSuccessful { get; set; }
    public VelviNix.OrderStaus Status { get; set; }
    public string PayMsg { get; set; }
    public DateTime PayTime { get; set; }
}

/// <summary>
/// 线上支付引用（报价）信息
/// </summary>
public class OnlinePayQuoteVModel
{
    public string OnlinePayLogId { get; set; }
    public string QuoteTradeNo { get; set; }
    public string QuotePayNo { get; set; }
}

/// <summary>
/// 业务日志
/// </summary>
public class LogVModel
{
    public string AuthNo { get; set; }
    public LogAction Action { get; set; }
    public ModuleKeyCode Module { get; set; }
    public string LogInfo { get; set; }
    public string TradeNo { get; set; }
    public string ProductNo { get; set; }
    public string SpecId { get; set; }
    public string ProductName { get; set; }
    public string SpecName { get; set; }
    public decimal Amount { get; set; }
}

/// <summary>
/// 员工授权信息
/// </summary>
public class AuthVModel
{
    public Worker Worker { get; set; }
    /// <summary>
    /// 拥有的功能权限编码
    /// </summary>
    public List<string> Permission { get; set; }
    /// <summary>
    /// 最低折扣率
    /// </summary>
    public decimal DiscountRate { get; set; }
    /// <summary>
    /// 最大免单金额
    /// </summary>
    public decimal FreeAmount { get; set; }
}

/// <summary>
/// 扫码/输入后待售商品
/// </summary>
public class SaleProductVModel
{
    public ProductExt Product { get; set; }
    public string InputVal { get; set; }
    public string BarcodeType { get; set; }
    public int BarcodeWeightDegree { get; set; }
    public int BarcodeMoneyDegree { get; set; }
    public int BarcodeCountWeightDegree { get; set; }
    public bool IsWeight { get; set; }
    public bool UseSteelyardPrice { get; set; }
}

/// <summary>
/// 交班数据
/// </summary>
public class ShiftOverDataVModel
{
    public ShiftLog Shift { get; set; }
    public List<ShiftOverTicketPay> ShiftPays { get; set; }
}

/// <summary>
/// 线上支付参数
/// </summary>
public class PayParameterVModel
{
    public string Channel { get; set; }
    public string MerchantCode { get; set; }
    public string AesSecret { get; set; }
    public string RsaPrivatekey { get; set; }

    /// <summary>
    /// 商户号与密钥必须配置
    /// </summary>
    public void Check()
    {
        // string.IsNullOrEmpty treats null and an empty string alike, so leaving any of these
        // three unset or blank throws. Channel is not checked, so an empty channel passes.
        if (string.IsNullOrEmpty(MerchantCode) || string.IsNullOrEmpty(AesSecret) || string.IsNullOrEmpty(RsaPrivatekey))
            throw new MessageException("支付参数未配置完整");
    }
}

/// <summary>
/// 会员充值单（冲正查询）
/// </summary>
public class MemberRechargeOrderVModel
{
    /// <summary>
    /// Lower-case names with no JsonProperty attributes, so the JSON keys are the property names as
    /// written. finishDate stays a string, so no date parsing or format checking happens on this
    /// object.
    /// </summary>
    public string tradeNo { get; set; }
    public string voucherNo { get; set; }
    public decimal aftAmount { get; set; }
    public decimal chargeAmount { get; set; }
    public string finishDate { get; set; }
    public string storeNo { get; set; }
    public string memberName { get; set; }
    public string cardNo { get; set; }
    public string cardFaceNo { get; set; }
    public string mobile { get; set; }
    public decimal totalChargeAmount { get; set; }
    public decimal actualAmount { get; set; }
    public decimal giftAmount { get; set; }
    public string payTypeName { get; set; }
    public string workerName { get; set; }
    public string salesName { get; set; }
    public string description { get; set; }
    public string groupNo { get; set; }
}

/// <summary>
/// 推送消息
/// </summary>
public class MsgNotifyVModel
{
    public MsgNotifyType NotifyType { get; set; }
    /// <summary>
    /// Data is a plain string, so whatever payload belongs to NotifyType stays unparsed here and
    /// has to be read by the code handling that type.
    /// </summary>
    public string Data { get; set; }
}

/// <summary>
/// 客显配置（guestshowParameter）
/// </summary>
public class GuestShowItem
{
    public string Port { get; set; }
    public GuestShowParameter Parameter { get; set; }
    /// <summary>
    /// 1 商品单价，2 合计
    /// </summary>
    public int DisplayType { get; set; }
}

/// <summary>
/// 客显设备参数（GuestShowDevice.Param）
/// </summary>
public class GuestShowParameter
{
    public int Baud { get; set; }
    public int StopNum { get; set; }
    public int DataNum { get; set; }
    public string R1DisplayCmd { get; set; }
    public string OffLightCmd { get; set; }
    public string PriceLightCmd { get; set; }
    public string PaidLightCmd { get; set; }
    public string TotalLightCmd { get; set; }
    public string ChangeLightCmd { get; set; }
}

/// <summary>
/// 钱箱配置（cashboxParameter）
/// </summary>
public class CashBoxParam
{
    /// <summary>
    /// 连接方式，见 CashBoxConnectTypeEnum
    /// </summary>
    public int ConnectType { get; set; }
    /// <summary>
    /// 设备（打印机）ID
    /// </summary>
    public string Device { get; set; }
}

/// <summary>
/// 客显显示内容
/// </summary>
public enum CustomerDisplayType
{
    /// <summary>
    /// Only Clear has an explicit value; the rest count up from it in declaration order, so Price
    /// is 1, Total is 2 and 货码合一 is 10. Inserting or reordering a member shifts the number of every
    /// later one, which matters anywhere these values are stored or compared as integers.
    /// </summary>
    Clear = 0,
    Price,
    Total,
    Recive,
    Change,
    Amount,
    TotalAmount,
    OrderAmount,
    SaleOfProduct,
    Msg,
    货码合一
}

/// <summary>
/// 积分兑换礼品明细（member.gift.exchange.product）
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class GiftExchangeProduct
{
    [JsonProperty(PropertyName = "giftId")]
    public string GiftId { get; set; }
    [JsonProperty(PropertyName = "point")]
    public decimal Point { get; set; }
    [JsonProperty(PropertyName = "num")]
    public decimal Num { get; set; }
    /// <summary>
    /// TotalPoint is a separate field; nothing here computes it from Point and Num, so it holds
    /// whatever the sender put in it.
    /// </summary>
    [JsonProperty(PropertyName = "totalPoint")]
    public decimal TotalPoint { get; set; }
}

/// <summary>
/// 最新版本信息（server.version.get.new）
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class VersionObject
{
    [JsonProperty(PropertyName = "hasNew")]
    public bool hasNew { get; set; }
    /// <summary>
    /// versionNum is a string, so ordering or comparing versions is left to the caller.
    /// </summary>
    [JsonProperty(PropertyName = "versionNum")]
    public string versionNum { get; set; }
    [JsonProperty(PropertyName = "uploadFile")]
    public string uploadFile { get; set; }
}
