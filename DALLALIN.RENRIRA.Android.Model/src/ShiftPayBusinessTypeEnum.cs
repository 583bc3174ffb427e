/*
 * Shift payment business types 1–4; zero has no name, so the default value matches no member.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     交班相关业务类型
/// </summary>
public enum ShiftPayBusinessTypeEnum
{
    销售 = 1,

    退货 = 2,

    会员卡充值 = 3,

    会员计次充值 = 4
}
