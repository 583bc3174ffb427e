/*
 * Lists gateway order states where several names share one number, so every spelling maps to the
 * same code; only the first name of each value carries a Mark label.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;

namespace VelviNix
{
    /// <summary>
    /// 网关订单状态（按数值传输与签名）；同值的成员是调用方使用的别名
    /// </summary>
    public enum OrderStaus
    {
        [Mark("支付成功")] PaySuccess = 1,
        PYSUCCESS = 1,
        PAIED = 1,
        Paied = 1,

        [Mark("支付中")] Paying = 2,
        USERPAYING = 2,
        PYPENDDING = 2,
        WaitInput = 2,

        [Mark("支付失败")] PayFail = 3,
        PYFAILED = 3,
        PayFailure = 3,

        [Mark("支付取消")] PayCancel = 4,
        REVOKED = 4,

        [Mark("支付异常")] PYERROR = 5,

        [Mark("退款中")] Refunding = 6,

        [Mark("退款成功")] RefundSuccess = 7,
        REFUNDED = 7,

        [Mark("退款失败")] RefundFail = 8,
    }
}
