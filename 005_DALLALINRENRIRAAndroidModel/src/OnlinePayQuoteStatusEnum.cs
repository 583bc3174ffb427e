using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum OnlinePayQuoteStatusEnum
{
    /// <summary>
    /// Zero means the quote is not used yet.
    /// </summary>
    未使用 = 0,
    已使用 = 1
}
