/*
 * Describes one table column for JSON storage: its header name, alignment, the bound data member,
 * a length and the row it belongs to. RowSeq starts at 1 both from the property initializer and
 * from the constructor's default argument.
 */
using Newtonsoft.Json;
namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

/// <summary>
/// 列模板
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ColumnTempate
{
    /// <summary>
    /// 表格列名
    /// </summary>
    [JsonProperty(PropertyName = "name")]
    public string Name { get; set; }

    /// <summary>
    /// 单列对齐方式
    /// </summary>
    [JsonProperty(PropertyName = "align")]
    public AlignStyle AlignStyle { get; set; }

    /// <summary>
    /// 绑定变量
    /// </summary>
    [JsonProperty(PropertyName = "vars")]
    public string DataMember { get; set; }

    /// <summary>
    /// 长度
    /// </summary>
    [JsonProperty(PropertyName = "length")]
    public int Length { get; set; }
    /// <summary>
    /// 所属行
    /// </summary>
    [JsonProperty(PropertyName = "rowSeq")]
    public int RowSeq { get; set; } = 1;

    /// <summary>
    /// The constructor is the only one. Leaving out rowSeq puts the column on row 1, the same value
    /// the initializer gives.
    /// </summary>
    public ColumnTempate(string name, AlignStyle alignStyle, string dataMember, int length, int rowSeq =1)
    {
        this.Name = name;
        this.AlignStyle = alignStyle;
        this.DataMember = dataMember;
        this.Length = length;
        this.RowSeq = rowSeq;
    }
}
