/*
 * A keyed value tagged with its DataType, written as key, type and data. Value is a plain object,
 * so its JSON shape follows its runtime type. ToString returns that JSON.
 */
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class VariableValue
{
    /// <summary>
    /// 索引
    /// </summary>
    [JsonProperty(PropertyName = "key")]
    public string Key { get; set; }
    /// <summary>
    /// 数据类型
    /// </summary>
    [JsonProperty(PropertyName = "type")]
    public DataType DataType { get; set; }

    /// <summary>
    /// 数据
    /// </summary>
    [JsonProperty(PropertyName = "data")]
    public object Value { get; set; }
    public override string ToString()
    {
        return JSON.Serialize(this);
    }
}
