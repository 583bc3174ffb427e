namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
/// Zero is F, so a default value is F rather than no value.
/// </summary>
public enum FileType
{
    F = 0,
    D = 1
}
