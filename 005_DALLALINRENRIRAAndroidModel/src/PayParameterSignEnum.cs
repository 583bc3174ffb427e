namespace DALLALIN.RENRIRA.Android.Model;

public enum PayParameterSignEnum
{
    /// <summary>
    /// Zero means no parameter sign.
    /// </summary>
    none = 0,
    subalipay = 1,
    subwxpay = 2,
    lorratec = 3
}
