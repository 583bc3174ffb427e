using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

/// <summary>
/// 模板【一行两列】
/// 一维数组转二维数组
/// </summary> 
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class R2Parameter
{
    /// <summary>
    /// 模板
    /// </summary>
    [JsonProperty(PropertyName = "template")]
    public Tuple2Extend<R2Template, R2Template> Template { get; set; }

    /// <summary>
    /// 样式
    /// </summary>
    [JsonProperty(PropertyName = "font")]
    public FontStyle FontStyle { get; set; }

    /// <summary>
    /// 背景色
    /// </summary>
    [JsonProperty(PropertyName = "color")]
    public Microsoft.Maui.Graphics.Color BackColor { get; set; }
    /// <summary>
    /// 行分割线
    /// </summary>
    [JsonProperty(PropertyName = "line")]
    public LineStyle LineStyle { get; set; }

}
