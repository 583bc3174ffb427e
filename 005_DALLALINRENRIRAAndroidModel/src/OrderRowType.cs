using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderRowType
{
    /// <summary>
    /// Values start at 1; bundle head and bundle detail follow.
    /// </summary>
    普通 = 1,
    捆绑主 = 2,
    捆绑明 = 3
}
