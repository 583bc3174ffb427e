namespace DALLALIN.RENRIRA.Android.Model;

public enum MemberOperation
{
    /// <summary>
    /// Zero means no member operation is pending.
    /// </summary>
    None = 0,
    新增会员 = 1,
    修改会员信息 = 2,
    会员开卡 = 3
}
