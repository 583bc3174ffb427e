/*
 * Turns a label template, read from JSON as control settings plus a list of positioned contents,
 * into one block of label-printer commands. Parse writes a header that clears the buffer and sets
 * label size, gap and direction from the control settings. It then adds one TEXT or BARCODE
 * command for each content marked for printing, replacing #key# placeholders with values from the
 * given dictionary. A footer that prints one label comes last. The commands are returned as the
 * single entry of a list of PrintContent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    /// <summary>
    /// 打印格式模板
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class PrintLabelTemplate
    {
        /// <summary>
        /// 打印模板控制参数
        /// </summary>
        [JsonProperty(PropertyName = "control")]
        public PrinterControl Control { get; set; }

        /// <summary>
        /// 打印模板内容
        /// </summary>
        [JsonProperty(PropertyName = "contentList")]
        public List<PrinterContent> ContentList { get; set; }
        /// <summary>
        /// 解析数据
        /// </summary>
        public List<PrintContent> Parse(PrinterObject printerObject, Dictionary<string, string> dic)
        {
            // Only a rotation of exactly 180 selects DIRECTION 0,0; any other rotation gives
            // DIRECTION 1,0.
            bool isReverse = printerObject.Rotation == 180;
            int dpi = printerObject.Dpi;
            int topPadding = Control.TopPadding;//顶部间距
            int leftPadding = Control.LeftPadding; //左侧间距
            StringBuilder header = new StringBuilder();
            header.AppendLine("CLS");
            // Label width, height and gap come straight from the control settings in millimetres.
            // The gap uses LabelRowLength with a zero offset.
            header.AppendLine($"SIZE {Control.BqWidth} mm,{Control.BqHeight} mm");
            header.AppendLine($"GAP {Control.LabelRowLength} mm,0 mm");
            if (isReverse)
            {
                header.AppendLine($"DIRECTION 0,0");
            }
            else
            {
                header.AppendLine($"DIRECTION 1,0");
            }

            StringBuilder footer = new StringBuilder();
            footer.AppendLine($"PRINT 1");
            footer.AppendLine($"EOP");


            // Every TEXT command uses this one quoted font name; size changes come only from the
            // multipliers below.
            string font = "\"TSS24.BF2\"";
            //需要打印的文字

            List<PrinterContent> printerText = ContentList.FindAll(x => x.PrintFlag == true);
            if (printerText == null) { return null; }

            StringBuilder content = new StringBuilder();
            foreach (var item in printerText)
            {
                int xMulti = 1; //X轴放大倍数默认一倍
                int yMulti = 1; //y轴放大倍数默认一倍
                // Font codes set scale: 2 doubles width, 3 doubles height, 4 doubles both, 5
                // triples both, and any other code prints at 1x1.
                switch (item.FontSize)
                {
                    case 2:
                        xMulti = 2;
                        break;
                    case 3:
                        yMulti = 2;
                        break;
                    case 4:
                        xMulti = 2;
                        yMulti = 2;
                        break;
                    case 5:
                        xMulti = 3;
                        yMulti = 3;
                        break;
                }
                //表示内容离左的距离
                int textX = DpiUtils.MillimetersToDots(dpi, item.X) + DpiUtils.MillimetersToDots(dpi, Convert.ToDouble(leftPadding));

                //表示内容离上的距离
                int textY = DpiUtils.MillimetersToDots(dpi, item.Y) + DpiUtils.MillimetersToDots(dpi, Convert.ToDouble(topPadding));


                // Shared prefix for text output; its rotation argument is always 0, while barcodes
                // use the item's own Rotation.
                string textTemplate = $"TEXT {textX},{textY},{font},0,{xMulti},{yMulti},";

                // The lazy pattern matches each placeholder on its own, so a text like "#a# and
                // #b#" is looked up as two keys.
                MatchCollection matchCollection = Regex.Matches(item.Text, @"#(.*?)#");

                // Without placeholders the item's text is printed literally.
                if (matchCollection.Count > 0)
                {

                    string textValue = item.Text;
                    // Only the first placeholder decides whether the item becomes a barcode, even
                    // when the text holds several.
                    string plkey = matchCollection[0].Value;
                    foreach (Match match in matchCollection)
                    {
                        // Lookup keys include the hash marks, for example "#name#". A missing key
                        // or an empty value replaces the placeholder with an empty string.
                        textValue = textValue.Replace(match.Value, dic.ContainsKey(match.Value) && !string.IsNullOrEmpty(dic[match.Value]) ? dic[match.Value] : string.Empty);
                    }

                    // A barcode item with an empty resolved value adds no command at all.
                    if (plkey == "#条形码#")
                    {
                        //增加条形码(默认打印128码)
                        //print_barcode_13设为true时，13位条码按EAN13打印
                        if (!string.IsNullOrEmpty(textValue))
                        {
                            // EAN13 is used only when the print_barcode_13 setting is on and the
                            // value has exactly 13 characters; a 12-character value, or any value
                            // with the setting off, prints as code 128.
                            bool print_barcode_13 = BusinessDataCache.Cache.GlobalConfigBoolValue("print_barcode_13" , false);
                            string barcodeType = "128";
                            if (print_barcode_13 && textValue.Length==13)
                            {
                                barcodeType = "EAN13";
                            }
                            // Placed at the same dot position as text would be. The item's
                            // Rotation is passed through, and the numbers 60, 1, 2 and 4 are fixed
                            // for every barcode.
                            string barcodeText = $"BARCODE {textX},{textY},\"{barcodeType}\",{60},{1},{item.Rotation},{2},{4},\"{textValue}\"";
                            content.AppendLine(barcodeText);
                        }
                    }
                    else
                    {
                        // The resolved value is wrapped in double quotes as the last argument of
                        // the TEXT command.
                        content.Append(textTemplate).AppendLine($"\"{textValue}\"");
                    }
                }
                else
                {
                    content.Append(textTemplate).AppendLine($"\"{item.Text}\"");
                }
            }



            // Order matters: the header must set size and direction before the content commands,
            // and the footer's print command comes last.
            StringBuilder printOrder = new StringBuilder();
            printOrder.Append(header);
            printOrder.Append(content);
            printOrder.Append(footer);

            List<PrintContent> printContentList = new List<PrintContent>();
            PrintContent printContent = new PrintContent();
            printContent.Content = printOrder;
            // All commands go into one PrintContent with RowFormat.None, so the whole label is
            // sent as a single block.
            printContent.Format = RowFormat.None;
            printContentList.Add(printContent);
            return printContentList;
        }
    }



    /// <summary>
    /// 打印机的控制类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class PrinterControl
    {
        /// <summary>
        /// 纸带列数
        /// </summary>
        [JsonProperty(PropertyName = "labelColumnNum")]
        public int LabelColumnNum { get; set; }

        /// <summary>
        ///  标签间空隙纵向长度
        /// </summary>
        [JsonProperty(PropertyName = "labelRowLength")]
        public decimal LabelRowLength { get; set; }

        /// <summary>
        ///  标签间空隙横向长度（双列机）
        /// </summary>
        [JsonProperty(PropertyName = "labelColumnLength")]
        public decimal LabelColumnLength { get; set; }

        /// <summary>
        /// 标签宽度
        /// </summary>
        [JsonProperty(PropertyName = "bqWidth")]
        public decimal BqWidth { get; set; }

        /// <summary>
        /// 标签高度
        /// </summary>
        [JsonProperty(PropertyName = "bqHeight")]
        public decimal BqHeight { get; set; }

        /// <summary>
        /// 条形码宽度
        /// </summary>
        [JsonProperty(PropertyName = "barcodeLineWidth")]
        public decimal BarcodeLineWidth { get; set; }

        /// <summary>
        /// 条形码高度
        /// </summary>
        [JsonProperty(PropertyName = "barcodeHeight")]
        public decimal BarcodeHeight { get; set; }

        /// <summary>
        /// 左侧边距
        /// </summary>
        [JsonProperty(PropertyName = "leftPadding")]
        public int LeftPadding { get; set; }

        /// <summary>
        /// 顶部边距
        /// </summary>
        [JsonProperty(PropertyName = "topPadding")]
        public int TopPadding { get; set; }

        /// <summary>
        /// 是否打印边框
        /// </summary>
        [JsonProperty(PropertyName = "printBorder")]
        public bool PrintBorder { get; set; }

        /// <summary>
        /// 商品名字超长换行
        /// </summary>
        [JsonProperty(PropertyName = "productNameNewLine")]
        public bool ProductNameNewLine { get; set; }
    }

    /// <summary>
    /// 打印模板内容
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class PrinterContent
    {
        /// <summary>
        /// 打印内容横坐标
        /// </summary>
        [JsonProperty(PropertyName = "x")]
        public int X { get; set; }

        /// <summary>
        /// 打印内容纵坐标
        /// </summary>
        [JsonProperty(PropertyName = "y")]
        public int Y { get; set; }

        /// <summary>
        /// 打印内容宽度
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        public int Width { get; set; }

        /// <summary>
        /// 打印内容高度
        /// </summary>
        [JsonProperty(PropertyName = "Height")]
        public int Height { get; set; }

        /// <summary>
        /// 字体大小
        /// </summary>
        [JsonProperty(PropertyName = "font")]
        public int FontSize { get; set; }

        /// <summary>
        /// 打印内容方向
        /// </summary>
        [JsonProperty(PropertyName = "rotation")]
        public string Rotation { get; set; }

        /// <summary>
        /// 打印内容类型
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// 打印项名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 打印存储字段
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        /// <summary>
        /// 是否打印
        /// </summary>
        [JsonProperty(PropertyName = "printFlag")]
        public bool PrintFlag { get; set; }
    }


}
