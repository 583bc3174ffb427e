using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using System;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

/// <summary>
/// 模板【一行一列】
/// 一维数组转二维数组
/// </summary> 
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class R1Parameter
{
    /// <summary>
    /// 模板
    /// </summary>
    [JsonProperty(PropertyName = "template")]
    public Tuple1Extend<R1Template> Template { get; set; }

    /// <summary>
    /// 样式
    /// </summary>
    [JsonProperty(PropertyName = "font")]
    public FontStyle FontStyle { get; set; }
    /// <summary>
    /// 左右对齐方式
    /// </summary>
    [JsonProperty(PropertyName = "align")]
    public AlignStyle AlignStyle { get; set; }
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
