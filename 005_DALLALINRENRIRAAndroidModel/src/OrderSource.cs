namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderSource
{
    /// <summary>
    /// Online sources start at 20, leaving room below.
    /// </summary>
    收银台 = 0,
    网店 = 20,
    拼团 = 21,
    团餐 = 22
}
