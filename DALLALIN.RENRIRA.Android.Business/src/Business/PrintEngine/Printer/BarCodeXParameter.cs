/*
 * Pairs a Tuple1Extend-wrapped BarCodeXTemplate with a FontStyle and an AlignStyle; under opt-in
 * serialization only these three marked properties reach the JSON, as "template", "font" and
 * "align".
 */
using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class BarCodeXParameter
    {
        [JsonProperty(PropertyName = "template")]
        public Tuple1Extend<BarCodeXTemplate> Template { get; set; }

        [JsonProperty(PropertyName = "font")]
        public FontStyle FontStyle { get; set; }

        [JsonProperty(PropertyName = "align")]
        public AlignStyle AlignStyle { get; set; }
    }
}
