using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

/// <summary>
/// 图片模板
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BitmapTemplate
{
    /// <summary>
    /// 绑定数据源的key
    /// </summary>
    [JsonProperty(PropertyName = "data")]
    public string DataSourceKey { get; set; }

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
    /// 内容
    /// 不接受具体内容
    /// </summary>
    [JsonProperty(PropertyName = "content")]
    public string Content { get; set; }

    /// <summary>
    /// 空格KEY值
    /// 图片参考行高
    /// </summary>
    [JsonProperty(PropertyName = "length")]
    public int Length { get; set; }
}
