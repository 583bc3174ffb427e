/*
 * Recharge target: 充值 (0), 应用会员 (1) or 开户会员 (2); the default is 0.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum ReloadTarget
{
    充值 = 0,
    应用会员 = 1,
    开户会员 = 2
}
