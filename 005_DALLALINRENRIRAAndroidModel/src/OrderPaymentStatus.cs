namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderPaymentStatus
{
    /// <summary>
    /// Zero means unpaid.
    /// </summary>
    未付款 = 0,
    已付款 = 1,
    部分付款 = 2,
    付款失败 = 3
}
