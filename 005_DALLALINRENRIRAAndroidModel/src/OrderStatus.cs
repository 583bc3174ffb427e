using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderStatus
{
    /// <summary>
    /// Zero means awaiting payment.
    /// </summary>
    等待付款 = 0,
    已支付 = 1,
    已退单 = 2,
    已取消 = 3,
    已完成 = 4,
    部分退款 = 5,
    退单失败 = 6
}
