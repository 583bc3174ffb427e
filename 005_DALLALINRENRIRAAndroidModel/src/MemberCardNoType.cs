namespace DALLALIN.RENRIRA.Android.Model;

public enum MemberCardNoType
{
    /// <summary>
    /// Zero stands for an unknown number kind, so a default value is not a real kind.
    /// </summary>
    未知 = 0,
    真实卡号 = 1,
    手机号 = 2,
    电子卡号 = 3,
    卡面号 = 4,
    会员编号 = 5
}
