namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
/// Zero is the fill mode, so it is what a default value gives.
/// </summary>
public enum ImageType
{
    填充 = 0,
    同比例 = 1
}
