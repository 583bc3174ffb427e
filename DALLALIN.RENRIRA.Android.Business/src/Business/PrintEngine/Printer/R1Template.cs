/*
 * Holds one single-column row template: a condition, two bound variables joined by prefix, middle
 * and suffix text, plus font, alignment and a percent share. The variable lists in DataSource are
 * not serialized. Only the key, the texts, the variables, the style and Percent go to JSON.
 * R1Parameter wraps one of these in Tuple1Extend.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

/// <summary>
/// 一行一列
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class R1Template
{
    /// <summary>
    /// Shares the caller's dictionary rather than copying it, so changes made through either
    /// reference are seen by both.
    /// </summary>
    private Dictionary<string, List<VariableItem>> _dataSource;
    /// <summary>
    /// 绑定数据源
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, List<VariableItem>> DataSource
    {
        get => _dataSource;
        set => _dataSource = value;
    }
    /// <summary>
    /// 绑定数据源的key
    /// </summary>
    [JsonProperty(PropertyName = "data")]
    public string DataSourceKey { get; set; }

    /// <summary>
    ///条件变量
    /// </summary>
    [JsonProperty(PropertyName = "condition")]
    public VariableItem Condition { get; set; }

    /// <summary>
    /// 模板1前缀
    /// </summary>
    [JsonProperty(PropertyName = "prefix")]
    public string Prefix { get; set; }

    /// <summary>
    /// 变量1
    /// </summary>
    [JsonProperty(PropertyName = "var1")]
    public VariableItem Var1 { get; set; }

    /// <summary>
    /// 模板1中缀
    /// </summary>
    [JsonProperty(PropertyName = "middle")]
    public string Middle { get; set; }

    /// <summary>
    /// 变量2
    /// </summary>
    [JsonProperty(PropertyName = "var2")]
    public VariableItem Var2 { get; set; }

    /// <summary>
    /// 模板1后缀
    /// </summary>
    [JsonProperty(PropertyName = "suffix")]
    public string Suffix { get; set; }

    /// <summary>
    /// 右侧数据样式
    /// </summary>
    [JsonProperty(PropertyName = "font")]
    public FontStyle FontStyle { get; set; }
    /// <summary>
    /// 左右对齐方式
    /// </summary>
    [JsonProperty(PropertyName = "align")]
    public AlignStyle AlignStyle { get; set; }

    /// <summary>
    /// 百分比
    /// </summary>
    [JsonProperty(PropertyName = "percent")]
    public decimal Percent { get; set; }

    public R1Template(Dictionary<string, List<VariableItem>> dataSource)
    {
        this._dataSource = dataSource;

        // The default key 默认数据源 is the same one QRCodeXTemplate and R2Template start with.
        this.DataSourceKey = "默认数据源";
        // The text parts start as empty strings rather than null.
        this.Prefix = string.Empty;
        this.Middle = string.Empty;
        this.Suffix = string.Empty;
        // Each VariableItem starts with Key 不绑定变量 and an empty Value.
        this.Var1 = new VariableItem();
        this.Var2 = new VariableItem();
        this.Condition = new VariableItem();

        // A single-column template starts at 100, against 50 for each R2Template.
        this.Percent = 100;
    }
}
