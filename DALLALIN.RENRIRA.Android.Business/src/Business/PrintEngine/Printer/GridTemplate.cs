using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;


/// <summary>
/// 表格模板
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class GridTemplate
{
    /// <summary>
    /// 绑定数据源的key
    /// </summary>
    [JsonProperty(PropertyName = "data")]
    public string DataSourceKey { get; set; }

    /// <summary>
    /// Created once and never replaced, so the getter-only Columns always returns this same list.
    /// </summary>
    private List<ColumnTempate> _columns = new List<ColumnTempate>();
    /// <summary>
    /// 表格列
    /// </summary>
    [JsonProperty(PropertyName = "columns")]
    public List<ColumnTempate> Columns => _columns;

    /// <summary>
    /// Columns may be spread over several rows, grouped by each column's RowSeq.
    /// </summary>
    public void AddColumn(ColumnTempate column)
    {
        // Appends without checking for duplicates, so adding the same column twice prints it
        // twice.
        Columns.Add(column);
    }

    /// <summary>
    /// 表格分割线
    /// </summary>
    [JsonProperty(PropertyName = "line")]
    public LineStyle LineStyle { get; set; }

    /// <summary>
    /// 表格样式
    /// </summary>
    [JsonProperty(PropertyName = "font")]
    public FontStyle FontStyle { get; set; }

    /// <summary>
    /// 是否有合计行
    /// </summary>
    [JsonProperty(PropertyName = "contains")]
    public bool ContainsTotalRow { get; set; }

    /// <summary>
    /// 合计行客户端默认是否输出
    /// </summary>
    [JsonProperty(PropertyName = "output")]
    public bool OutputTotalRow { get; set; }

    /// <summary>
    /// 表格中是否禁止换行
    /// </summary>
    [JsonProperty(PropertyName = "newline")]
    public bool AllowNewLine { get; set; }

    /// <summary>
    /// 表格中是否禁止输出空行
    /// </summary>
    [JsonProperty(PropertyName = "empty")]
    public bool NotAllowEmpty { get; set; }

    /// <summary>
    /// 表格是否禁止输出表头
    /// </summary>
    [JsonProperty(PropertyName = "header")]
    public bool NotAllowHeader { get; set; }

    /// <summary>
    /// 表格头样式
    /// </summary>
    [JsonProperty(PropertyName = "headerFont")]
    public bool HeaderFontStyle { get; set; }

    /// <summary>
    /// 表格头是否只输出一行
    /// </summary>
    [JsonProperty(PropertyName = "headerOneRow")]
    public bool HeaderOneRow { get; set; }
}
