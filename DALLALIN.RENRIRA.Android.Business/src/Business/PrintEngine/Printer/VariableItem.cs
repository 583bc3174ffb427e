namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

/// <summary>
/// 变量下拉项
/// </summary>
public class VariableItem
{
    /// <summary>
    /// 变量Key
    /// </summary>
    public string Key { get; set; }
    /// <summary>
    /// 变量值
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// A new item starts with the placeholder key shown for "no variable bound", and an empty
    /// value.
    /// </summary>
    public VariableItem()
    {
        this.Key = "不绑定变量";
        this.Value = "";
    }

    public override string ToString()
    {
        return Key;
    }
}
