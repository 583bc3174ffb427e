/*
 * WeChat Pay trade states numbered 0–6. The default value 0 is SUCCESS, not NONE (-1).
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum WxPayTradeState
{
    NONE = -1,

    SUCCESS = 0,

    REFUND = 1,

    NOTPAY = 2,

    CLOSED = 3,

    REVOKED = 4,

    USERPAYING = 5,

    PAYERROR = 6
}
