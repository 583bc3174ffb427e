namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 业务公共成员（PrintHelper.MemberTickets 以 using static 引入）
    /// </summary>
    public static class BusinessPublics
    {
    }
}
