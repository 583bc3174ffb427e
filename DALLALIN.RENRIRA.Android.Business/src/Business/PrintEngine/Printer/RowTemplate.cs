/*
 * Pairs a row format with its template. The template is kept as a plain object, so any template
 * type fits.
 */
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

/// <summary>
/// 表格一行模板
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class RowTemplate
{
    [JsonProperty(PropertyName = "format")]
    public RowFormat RowFormat { get; set; }

    [JsonProperty(PropertyName = "template")]
    public object Template { get; set; }
}
