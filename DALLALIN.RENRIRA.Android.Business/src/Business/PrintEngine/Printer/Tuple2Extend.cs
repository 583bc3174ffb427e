/*
 * Serializable two-value wrapper written as item1 and item2. R2Parameter stores its two R2Template
 * columns here.
 */
using Newtonsoft.Json;



namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class Tuple2Extend<T1, T2>
{
    [JsonProperty(PropertyName = "item1")]
    public T1 Item1 { get; set; }
    [JsonProperty(PropertyName = "item2")]
    public T2 Item2 { get; set; }
}
