namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
/// Groups run 0 to 5 with no gaps.
/// </summary>
public enum LineSystemSetGroupEnum
{
    DISPATCH = 0,
    MEMBER = 1,
    PRODUCT = 2,
    PURCHASE = 3,
    SYSTEM = 4,
    WHOLESALE = 5
}
