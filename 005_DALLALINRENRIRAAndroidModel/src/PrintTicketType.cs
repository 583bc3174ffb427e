namespace DALLALIN.RENRIRA.Android.Model;

public enum PrintTicketType
{
    /// <summary>
    /// Values 2 and 3 are not used.
    /// </summary>
    None = 0,

    前台小票 = 1,

    标签 = 4
}
