namespace DALLALIN.RENRIRA.Android.Model;

public enum SystemFont
{
    /// <summary>
    /// Values start at 1; each even-to-bold pair follows its plain size.
    /// </summary>
    小字 = 1,
    正常 = 2,
    大字 = 3,
    超大 = 4,
    小字加粗 = 5,
    正常加粗 = 6,
    大字加粗 = 7,
    超大加粗 = 8,
    巨无霸 = 9,
    巨无霸加粗 = 10
}
