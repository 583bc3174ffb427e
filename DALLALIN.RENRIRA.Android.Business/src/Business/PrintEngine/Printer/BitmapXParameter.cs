/*
 * Pairs a Tuple1Extend-wrapped BitmapXTemplate with a FontStyle and an AlignStyle; under opt-in
 * serialization only these three marked properties reach the JSON, as "template", "font" and
 * "align".
 */
using Newtonsoft.Json;
using System;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class BitmapXParameter
    {
        [JsonProperty(PropertyName = "template")]
        public Tuple1Extend<BitmapXTemplate> Template { get; set; }

        [JsonProperty(PropertyName = "font")]
        public FontStyle FontStyle { get; set; }

        [JsonProperty(PropertyName = "align")]
        public AlignStyle AlignStyle { get; set; }
    }
}
