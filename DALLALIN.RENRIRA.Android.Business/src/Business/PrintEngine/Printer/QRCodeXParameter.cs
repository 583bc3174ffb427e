using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

/// <summary>
/// 模板扩展
/// 一维数组转二维数组
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class QRCodeXParameter
{
    /// <summary>
    /// 模板
    /// </summary>
    [JsonProperty(PropertyName = "template")]
    public Tuple1Extend<QRCodeXTemplate> Template { get; set; }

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
    /// 尺寸
    /// </summary>
    [JsonProperty(PropertyName = "size")]
    public QRCodeSizeMode SizeMode { get; set; }
}
