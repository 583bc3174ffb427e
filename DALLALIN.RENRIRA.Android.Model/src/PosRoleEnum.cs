namespace DALLALIN.RENRIRA.Android.Model;

public enum PosRoleEnum
{
    /// <summary>
    /// Zero means no screen role.
    /// </summary>
    None = 0,

    /// <summary>
    ///     主屏
    /// </summary>
    master = 1,

    /// <summary>
    ///     副屏
    /// </summary>
    slave = 2
}
