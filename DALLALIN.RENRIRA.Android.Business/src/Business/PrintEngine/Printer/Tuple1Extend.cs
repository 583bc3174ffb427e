/*
 * Serializable one-value wrapper. R1Parameter and QRCodeXParameter keep their template in Item1.
 */
using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class Tuple1Extend<T>
{
    [JsonProperty(PropertyName = "item1")]
    public T Item1 { get; set; }
}
