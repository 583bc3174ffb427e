/*
 * Mall interface integrations; None (0) is also the default value.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum MarketInterfaceTypeEnum
{
    None = 0,
    金蝶EAS = 1,
    正大创新 = 2,
    离线会员 = 3
}
