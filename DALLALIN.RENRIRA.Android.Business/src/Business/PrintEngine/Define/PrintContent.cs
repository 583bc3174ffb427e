/*
 * One printable row for the print engine, combining a format, text, an optional bitmap path,
 * alignment and font style. With opt-in serialization only the marked members are written to JSON.
 */
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using System.Text;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Define
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class PrintContent
    {
        /// <summary>
        /// 打印类型
        /// </summary>
        [JsonProperty(PropertyName = "format")]
        public RowFormat Format { get; set; }

        /// <summary>
        /// 打印内容
        /// </summary>
        public StringBuilder Content { get; set; }

        /// <summary>
        /// 打印内容（序列化用文本）
        /// </summary>
        [JsonProperty(PropertyName = "content")]
        private string ContentText
        {
            // Content itself has no JSON mark, so its text travels through this private property;
            // a null builder serializes as null.
            get { return Content == null ? null : Content.ToString(); }
            // Deserializing wraps the text in a new StringBuilder, and null stays null.
            set { Content = value == null ? null : new StringBuilder(value); }
        }

        /// <summary>
        /// 打印图片路径
        /// </summary>
        [JsonProperty(PropertyName = "bitmapFile")]
        public string BitmapFile { get; set; }

        /// <summary>
        /// 对齐方式
        /// </summary>
        [JsonProperty(PropertyName = "alignStyle")]
        public AlignStyle AlignStyle { get; set; }


        /// <summary>
        /// 字体样式
        /// </summary>
        [JsonProperty(PropertyName = "fontStyle")]
        public FontStyle FontStyle { get; set; }

    }
}
