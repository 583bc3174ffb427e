using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum RechargeStatusEnum
{
    /// <summary>
    /// Zero means not recharged yet.
    /// </summary>
    未充值 = 0,
    已充值 = 1,
    已作废 = 2
}
