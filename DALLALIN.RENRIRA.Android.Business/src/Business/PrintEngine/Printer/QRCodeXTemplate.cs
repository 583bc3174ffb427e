/*
 * Holds the settings of one QR code entry: a data-source key, a condition variable and one bound
 * variable. The DataSource dictionary is marked JsonIgnore, so only the key, the condition and
 * var1 are written. ToString returns that JSON text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class QRCodeXTemplate
{
    private Dictionary<string,List<VariableItem>> _dataSource;
    /// <summary>
    /// 绑定数据源
    /// </summary>
    [JsonIgnore]
    public Dictionary<string,List<VariableItem>> DataSource 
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
    /// 变量1
    /// </summary>
    [JsonProperty(PropertyName = "var1")]
    public VariableItem Var1 { get; set; }

    /// <summary>
    /// Starts with the key 默认数据源 and new VariableItem instances, whose Key defaults to 不绑定变量.
    /// </summary>
    public QRCodeXTemplate(Dictionary<string, List<VariableItem>> dataSource)
    {
        this._dataSource = dataSource;

        this.DataSourceKey = "默认数据源";
        this.Var1 = new VariableItem();
        this.Condition = new VariableItem();
    }

    public override string ToString()
    {
        return JSON.Serialize(this);
    }
}
