namespace DALLALIN.RENRIRA.Android.Model;

public enum ModuleFont
{
    /// <summary>
    /// Zero uses the default size; the rest run small to large.
    /// </summary>
    默认 = 0,
    小字 = 1,
    正常 = 2,
    大字 = 3
}
