/*
 * How a member card number was entered. Auto, AllCard, ScanCode and Unknown all equal 未知 (0), so a
 * stored 0 cannot tell them apart.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum MemberCardNoType
{
    未知 = 0,
    真实卡号 = 1,
    手机号 = 2,
    电子卡号 = 3,
    卡面号 = 4,
    会员编号 = 5,
    // 调用方使用的名称（同值别名或新值）
    Unknown = 未知,
    Auto = 未知,
    AllCard = 未知,
    ScanCode = 未知,
    CardNo = 真实卡号,
    MemberCardNo = 真实卡号,
    Mobile = 手机号,
    Cellphone = 手机号,
    SurfaceCode = 卡面号,
    memberNo = 会员编号,

}
