/*
 * Builds the list of PrintContent entries that a receipt printer receives, from template rows and
 * runtime data or from entries that already hold text. The template overloads, Parse and
 * Parse2TextContent, walk Rows in order and look up each row's data in args by DataSourceKey. They
 * substitute regex placeholders, wrap and align text to MaxLength or to column widths, and add
 * font and alignment commands decoded from the printer's EscPosCommand texts. The content-list
 * overloads, Parse and Parse2TextContent2, only add styling and the barcode, QR and bitmap
 * encodings to text that is already there. Barcodes, QR codes and bitmaps are sent either as
 * ESC/POS commands or as base64 raster data, drawn with ZXing or read from a file and packed by
 * ConvertToBpp. The Parse2Text variants use an EscPosCommand whose style, alignment and control
 * texts are blank.
 */
using Android.Content;
using Android.Graphics;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.Rendering;
namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    /// <summary>
    /// 打印模板
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class PrinterTemplate
    {
        /// <summary>
        /// Backing list for Rows. It starts empty and is never replaced, so Rows is never null.
        /// AddRow and JSON deserialization both add to this same list, because the property has no
        /// setter, and the list order is the print order.
        /// </summary>
        private List<RowTemplate> _rows = new List<RowTemplate>();

        /// <summary>
        /// 寄存器类型
        /// </summary>
        [JsonProperty(PropertyName = "pager")]
        public PagerType PagerType { get; set; }

        /// <summary>
        /// 打印最大字符数
        /// </summary>
        [JsonProperty(PropertyName = "maxlength")]
        public int MaxLength { get; set; }

        /// <summary>
        /// 打印模板
        /// </summary>
        [JsonProperty(PropertyName = "rows")]
        public List<RowTemplate> Rows => _rows;

        /// <summary>
        ///  添加模板
        /// </summary>
        /// <param name="row"></param>
        public void AddRow(RowTemplate row)
        {
            // The row is appended after the existing rows without any check. Parse and
            // Parse2TextContent emit rows in exactly this order.
            Rows.Add(row);
        }

        /// <summary>
        /// 解析模板
        /// </summary>
        /// <param name="pobject">打印机设置</param>
        /// <param name="args">参数列表</param>
        /// <param name="headerLine">首部行数</param>
        /// <param name="footerLine">尾部行数</param>
        /// <returns>打印内容</returns>
        public List<PrintContent> Parse2TextContent(PrinterObject pobject, List<VariableValue> args, int headerLine = 0, int footerLine = 0)
        {
            // A null printer object becomes a default instance. Only its barcode, QR and
            // image-mode flags matter in this method, because the command texts come from the
            // blank EscPosCommand built below.
            if (pobject == null)
            {
                pobject = new PrinterObject();
            }
            // A null argument list becomes empty, so every row takes its no-data path: Line and
            // Barcode rows render once unsubstituted, and QR and Bitmap rows print nothing.
            if (args == null)
            {
                args = new List<VariableValue>();
            }
            // Every control command is blank, so font and alignment steps add nothing and the
            // output is plain text. The barcode and QR command texts are not set here.
            EscPosCommand command = new EscPosCommand()
            {
                InitCommand = string.Empty,
                NormalCommand = string.Empty,
                DoubleWidthCommand = string.Empty,
                DoubleHeightCommand = string.Empty,
                DoubleWidthHeightCommand = string.Empty,
                CutPageCommand = string.Empty,
                CashboxCommand = string.Empty,
                AlignLeftCommand = string.Empty,
                AlignCenterCommand = string.Empty,
                AlignRightCommand = string.Empty,
                FeedBackCommand = string.Empty,
                BeepCommand = string.Empty
            };
            // Entries are collected as header padding, then template rows, then footer padding.
            // This text form adds no init, feed, cut or beep entries.
            List<PrintContent> printers = new List<PrintContent>();
            // A headerLine of zero or less adds no padding lines.
            for (int i = 0; i < headerLine; i++)
            {
                PrintContent pc = new PrintContent();
                pc.Format = RowFormat.Line;
                // In this text output, padding lines hold a single space, not an empty line.
                pc.Content = new StringBuilder().AppendLine(" ");
                pc.AlignStyle = AlignStyle.居左;
                pc.FontStyle = FontStyle.正常字体;
                pc.BitmapFile = string.Empty;
                printers.Add(pc);
            }
            // Rows are handled strictly in list order, and each case may add zero, one or several
            // entries. A RowFormat that is not listed in the switch adds nothing.
            foreach (var row in this.Rows)
            {
                switch (row.RowFormat)
                {
                    case RowFormat.Line:
                        // The row's Template is turned into a string and deserialized into the
                        // type that matches RowFormat, so a Line row must carry a
                        // LineTemplate-shaped JSON object.
                        LineTemplate lineTemplate = JSON.Deserialize<LineTemplate>(row.Template.ToString());
                        // Each data dictionary maps placeholder patterns to values, and each
                        // dictionary renders the template once.
                        List<Dictionary<string, string>> lineDatas = new List<Dictionary<string, string>>();
                        if (args.Exists(x => x.Key == lineTemplate.DataSourceKey))
                        {
                            // When several arguments share the key, the last one wins. A List
                            // value yields one output per element. Any other type is read as a
                            // single object.
                            VariableValue val = args.FindLast(x => x.Key == lineTemplate.DataSourceKey);
                            if (val.DataType == DataType.List)
                            {
                                lineDatas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                            }
                            else
                            {
                                var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                                lineDatas.Add(item);
                            }
                        }
                        // A Line row without matching data still prints once, with the template
                        // text unsubstituted.
                        if (!lineDatas.Any()) lineDatas.Add(new Dictionary<string, string>());
                        // In this text form each data row becomes its own PrintContent. Font and
                        // alignment are carried as fields on the entry, not as command text.
                        foreach (var item in lineDatas)
                        {
                            PrintContent print = new PrintContent();
                            print.Format = RowFormat.Line;
                            print.FontStyle = lineTemplate.FontStyle;
                            print.AlignStyle = lineTemplate.AlignStyle;
                            // ReplaceArgs wraps at MaxLength and pads according to alignment. A
                            // long value can therefore come back as several chunks separated by
                            // Environment.NewLine inside one entry.
                            print.Content = new StringBuilder(ReplaceArgs(lineTemplate.Content, item, this.MaxLength, lineTemplate.AlignStyle,
                                        lineTemplate.FontStyle, lineTemplate.LineStyle));
                            printers.Add(print);
                        }
                        break;
                    case RowFormat.Column:
                        // A Column row stores a JSON array of LineTemplates, used as left and
                        // right. Extra entries are ignored, and fewer than two throws
                        // ArgumentOutOfRangeException at the index.
                        List<LineTemplate> columnLineTemplate = JSON.Deserialize<List<LineTemplate>>(row.Template.ToString());
                        // MergeLineTemplate resolves each side's own data source from args. It
                        // returns one string per printed line, each starting with the left side's
                        // font command, which is blank here.
                        var contentlist = MergeLineTemplate(columnLineTemplate[0], columnLineTemplate[1], args, command);
                        foreach (var content in contentlist)
                        {
                            PrintContent print = new PrintContent();
                            print.Format = RowFormat.Column;
                            // The entry records the left template's font and alignment, matching
                            // the single font command that MergeLineTemplate puts in each line.
                            print.FontStyle = columnLineTemplate[0].FontStyle;
                            print.AlignStyle = columnLineTemplate[0].AlignStyle;
                            print.Content = new StringBuilder(content);
                            printers.Add(print);
                        }
                        break;
                    case RowFormat.Grid:
                        // The grid layout is rebuilt from the row's JSON on every call, so the
                        // column order and widths come from the template each time.
                        GridTemplate grid = JSON.Deserialize<GridTemplate>(row.Template.ToString());
                        List<Dictionary<string, string>> datas = new List<Dictionary<string, string>>();
                        if (args.Exists(x => x.Key == grid.DataSourceKey))
                        {
                            VariableValue val = args.FindLast(x => x.Key == grid.DataSourceKey);
                            if (val.DataType == DataType.List)
                            {
                                datas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                            }
                            else
                            {
                                var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                                datas.Add(item);
                            }
                        }
                        // With NotAllowEmpty, a grid with no data rows is left out entirely,
                        // header included.
                        if (grid.NotAllowEmpty && datas.Count == 0)
                            continue;
                        // The whole grid, including header, separators and every data row, is
                        // built into one StringBuilder and added as a single Grid entry.
                        PrintContent print1 = new PrintContent();
                        print1.Format = RowFormat.Grid;
                        StringBuilder sb = new StringBuilder();
                        // lineType is the single fill character for the grid's LineStyle. A space
                        // means that no separator is drawn under the header.
                        string lineType = ParseLineType(grid.LineStyle);
                        //Dictionary<rowindex,Dictionary< colindex, index>>
                        Dictionary<int, Dictionary<int, int>> dicLine = new Dictionary<int, Dictionary<int, int>>();
                        // dicIndex collects the right edges of the current sub-line's columns. It
                        // is stored in dicLine under its RowSeq when that sub-line ends.
                        Dictionary<int, int> dicIndex = new Dictionary<int, int>();
                        // dicIndexItem numbers the columns across all sub-lines, so the later
                        // lookup dic[colIndex] finds each column in its own sub-line's map.
                        int dicIndexItem = 0;
                        int itemIndex = 0;
                        bool notAllowHeader = grid.NotAllowHeader;
                        // The header font defaults to normal. When HeaderFontStyle is false the
                        // header takes the grid's data font; when it is true the header stays in
                        // normal font.
                        FontStyle headerStyle = FontStyle.正常字体;
                        #region 标头样式
                        if (!notAllowHeader)
                        {
                            if (!grid.HeaderFontStyle)
                            {
                                headerStyle = grid.FontStyle;
                            }
                            sb.Append(ParseFontStyle(headerStyle, command));
                        }
                        #endregion
                        // OrderBy is stable, so columns sharing a RowSeq keep their template
                        // order. Each RowSeq value becomes one printed sub-line per data row.
                        var columns = grid.Columns.OrderBy(x => x.RowSeq);

                        // loop holds the previous column's RowSeq, and -1 marks the start. A
                        // column whose RowSeq is -1 cannot be told apart from that start marker.
                        int loop = -1;

                        // newLineFlag turns true when the second sub-line starts and stays true.
                        // HeaderOneRow reads it to suppress the later header text.
                        bool newLineFlag = false;
                        foreach (var col in columns)
                        {
                            #region 换行
                            // When RowSeq changes, the previous sub-line's column end offsets are
                            // stored and the width counter restarts. The column index keeps
                            // counting across sub-lines.
                            if (loop != -1 && loop != col.RowSeq)
                            {
                                itemIndex = 0;
                                // Columns are sorted by RowSeq, so each RowSeq forms one
                                // contiguous run and is added to dicLine once. Dictionary.Add
                                // would throw on a repeated key.
                                dicLine.Add(loop, dicIndex);
                                dicIndex = new Dictionary<int, int>();
                                newLineFlag = true;
                            }
                            // The running width keeps growing until RowSeq changes, so each
                            // sub-line's offsets start again from zero.
                            loop = col.RowSeq;
                            #endregion

                            itemIndex += col.Length;
                            // The key is the global column position and the value is the
                            // cumulative right edge within its sub-line. Example: widths 8, 6, 10
                            // on one RowSeq give 8, 14, 24.
                            dicIndex.Add(dicIndexItem++, itemIndex);
                            #region 标头输出
                            // Column names go through ReplaceArgs with no data, so they are only
                            // wrapped and aligned within col.Length. The header text is built even
                            // when the header is not printed.
                            string header = ReplaceArgs(col.Name, null, col.Length, col.AlignStyle, headerStyle, LineStyle.不填充);

                            int hlength = GetPrintStringLength(header, headerStyle);
                            // ReplaceArgs can leave the text short of col.Length through rounding.
                            // A centred name of width 5 in an 8-wide column gets 1 pad on each
                            // side, width 7, so hSpace adds the missing 1. A negative gap adds
                            // nothing.
                            int hSpace = col.Length - hlength;
                            if (!notAllowHeader)
                            {
                                // With HeaderOneRow set, only the first RowSeq's column names are
                                // printed. Later sub-lines get no header text.
                                if (!newLineFlag || !grid.HeaderOneRow)
                                    sb.Append(header + "".PadRight(hSpace < 0 ? 0 : hSpace, Convert.ToChar(" ")));
                            }
                            #endregion
                        }
                        // The last sub-line's offsets are stored after the loop, because no RowSeq
                        // change follows it. With no columns at all, an empty map is stored under
                        // -1.
                        dicLine.Add(loop, dicIndex);
                        // The header line is ended only when header text was written. Otherwise
                        // the data or the separator starts on the first line.
                        if (!notAllowHeader)
                            sb.AppendLine("");
                        #region 标头下行
                        // The separator under the header is drawn only for a non-blank line style.
                        // It is always MaxLength characters long, in normal font.
                        if (!string.IsNullOrEmpty(lineType.Trim()))
                        {
                            //默认正常字体
                            sb.Append(ParseFontStyle(FontStyle.正常字体, command));
                            sb.AppendLine("".PadRight(MaxLength, Convert.ToChar(lineType)));
                        }
                        #endregion

                        #region 字段值输出
                        // Each data dictionary produces one printed line per RowSeq sub-line, and
                        // the last of these ends with a line break.
                        for (int i = 0; i < datas.Count; i++)
                        {
                            // With ContainsTotalRow, the last data row is treated as a total. It
                            // is skipped unless OutputTotalRow is set, and otherwise preceded by
                            // its own separator. That separator uses the line character even when
                            // it is a space.
                            if (grid.ContainsTotalRow && (i + 1) == datas.Count)
                            {
                                if (!grid.OutputTotalRow) continue;
                                sb.Append(ParseFontStyle(FontStyle.正常字体, command));
                                sb.AppendLine("".PadRight(MaxLength, Convert.ToChar(lineType)));
                            }
                            // colIndex is the column's position in the sorted sequence. It indexes
                            // both the offsets recorded in the header pass and dicGridlineIndex.
                            int colIndex = 0;
                            // dicGridlineIndex records, for each column of this data row, its
                            // right edge if it overflowed or 0 if it fitted. It is reset for every
                            // data row.
                            var dicGridlineIndex = new Dictionary<int, int>();
                            // dicLineIndex tracks the previous column's RowSeq within this data
                            // row, starting at -1, so no line break comes before the first column.
                            int dicLineIndex = -1;
                            #region 循环列
                            foreach (var col in columns)
                            {
                                // Offsets come from the header pass. The lookup by col.RowSeq
                                // therefore relies on the same ordered column sequence.
                                var dic = dicLine[col.RowSeq];
                                // A new RowSeq within one data row starts a new printed sub-line.
                                if (dicLineIndex != -1 && dicLineIndex != col.RowSeq)
                                {
                                    sb.AppendLine("");
                                }
                                dicLineIndex = col.RowSeq;

                                // AllowNewLine is also passed to ReplaceArgs as fullLine. In this
                                // branch values are therefore never wrapped and can be wider than
                                // col.Length.
                                if (grid.AllowNewLine)
                                {
                                    var itemText = ReplaceArgs(col.DataMember, grid.AllowNewLine, datas[i],
                                        col.Length, col.AlignStyle, grid.FontStyle, LineStyle.不填充);
                                    int itemlength = GetPrintStringLength(itemText, grid.FontStyle);
                                    // Under AllowNewLine, a value wider than its column goes on a
                                    // line of its own, not cut. Its indent is the recorded offset
                                    // of the previous column, which is 0 unless that column also
                                    // overflowed.
                                    if (itemlength > col.Length)
                                    {
                                        // Worked case with widths 8, 6 and 10 on one RowSeq: if
                                        // column 1 overflows, it is printed on its own line after
                                        // dicGridlineIndex[0] spaces, which is 0 when column 0
                                        // fitted. That line is then ended, and column 2 starts
                                        // indented by 14, the right edge of column 1.
                                        dicGridlineIndex[colIndex] = dic[colIndex];
                                    }
                                    else
                                    {
                                        dicGridlineIndex[colIndex] = 0;
                                    }
                                    if (dicGridlineIndex[colIndex] > 0)
                                    {
                                        int idx = colIndex == 0 ? 0 : dicGridlineIndex[colIndex - 1];
                                        sb.Append(ParseFontStyle(grid.FontStyle, command));

                                        sb.AppendLine("".PadLeft(idx, ' ') + itemText);
                                    }
                                    else
                                    {
                                        int idx = colIndex == 0 ? 0 : dicGridlineIndex[colIndex - 1];

                                        // The indent is written in normal font so that each space
                                        // takes a single column.
                                        sb.Append(ParseFontStyle(FontStyle.正常字体, command));

                                        sb.Append("".PadLeft(idx, ' '));
                                        int itemSpace = col.Length - itemlength;

                                        sb.Append(ParseFontStyle(grid.FontStyle, command));
                                        sb.Append(itemText);
                                        // Trailing spaces are emitted in normal font so that pad
                                        // width is measured in single columns.
                                        if (itemSpace > 0)
                                        {
                                            sb.Append(ParseFontStyle(FontStyle.正常字体, command));
                                            sb.Append("".PadRight(itemSpace < 0 ? 0 : itemSpace, ' '));
                                        }
                                    }
                                }
                                else
                                {
                                    // Without AllowNewLine, fullLine is false, so a value is cut
                                    // each time its running width reaches an exact multiple of
                                    // col.Length. The chunks are joined with Environment.NewLine
                                    // inside the cell text, so a long value runs on into the next
                                    // printed lines.
                                    var columnValue = ReplaceArgs(col.DataMember, grid.AllowNewLine, datas[i],
                                              col.Length, col.AlignStyle, grid.FontStyle, LineStyle.不填充);
                                    int columnVaulelength = GetPrintStringLength(columnValue, grid.FontStyle);
                                    // A negative gap from an overlong value gets no padding, so
                                    // the columns to its right move over by the overflow.
                                    int columnValueSpace = col.Length - columnVaulelength;
                                    sb.Append(ParseFontStyle(grid.FontStyle, command));
                                    sb.Append(columnValue);
                                    if (columnValueSpace > 0)
                                    {
                                        sb.Append(ParseFontStyle(FontStyle.正常字体, command));
                                        sb.Append("".PadRight(columnValueSpace < 0 ? 0 : columnValueSpace, ' '));
                                    }
                                }
                                // colIndex advances once per column, matching the numbering that
                                // dicIndexItem used in the header pass.
                                colIndex++;
                            }
                            #endregion
                            // Ends the last sub-line of this data row. Earlier sub-lines were
                            // ended when RowSeq changed.
                            sb.AppendLine("");
                        }
                        #endregion
                        // The grid entry gets no FontStyle or AlignStyle of its own, because fonts
                        // are written inline for each cell.
                        print1.Content = sb;
                        printers.Add(print1);
                        break;
                    case RowFormat.Barcode:
                        // Barcode rows are produced only when PrintBarcodeFlag is exactly 1. Any
                        // other value drops the row entirely.
                        if (pobject.PrintBarcodeFlag == 1)
                        {
                            // The barcode template supplies the value, the optional label text and
                            // the style, and each may contain placeholders.
                            BarcodeTemplate barcode = JSON.Deserialize<BarcodeTemplate>(row.Template.ToString());
                            List<Dictionary<string, string>> barcodeDatas = new List<Dictionary<string, string>>();
                            if (args.Exists(x => x.Key == barcode.DataSourceKey))
                            {
                                VariableValue val = args.FindLast(x => x.Key == barcode.DataSourceKey);
                                if (val.DataType == DataType.List)
                                {
                                    barcodeDatas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                                }
                                else
                                {
                                    var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                                    barcodeDatas.Add(item);
                                }
                            }
                            // A barcode row without matching data renders once against an empty
                            // dictionary, so a template that holds a literal digit string still
                            // prints.
                            if (!barcodeDatas.Any()) barcodeDatas.Add(new Dictionary<string, string>());
                            foreach (var item in barcodeDatas)
                            {
                                bool showLabel = barcode.ShowLable;
                                // Label and value are substituted with MaxLength as the width and
                                // no fill line, so ReplaceArgs pads them with spaces. The Trim
                                // calls below remove that padding before the value is checked and
                                // encoded.
                                string lablecontent = ReplaceArgs(barcode.LableContent, item, MaxLength,
                                    barcode.AlignStyle, barcode.FontStyle, LineStyle.不填充);
                                string barocodecontent = ReplaceArgs(barcode.Content, item, MaxLength,
                                    barcode.AlignStyle, barcode.FontStyle, LineStyle.不填充);
                                // An empty label falls back to the barcode value, so the text
                                // under an image barcode is never blank when a value exists.
                                if (string.IsNullOrEmpty(lablecontent.Trim()))
                                    lablecontent = barocodecontent.Trim();
                                // Only non-empty all-digit values become barcodes, because the
                                // code-set C packing needs digits. Any other value silently
                                // produces no barcode row.
                                if (!string.IsNullOrEmpty(barocodecontent.Trim()) && IsNumber(barocodecontent.Trim()))
                                {
                                    PrintContent print = new PrintContent();
                                    print.Format = RowFormat.Barcode;
                                    StringBuilder tmpp = new StringBuilder();
                                    // Font and alignment commands come before the barcode data so
                                    // the printer applies them to it.
                                    tmpp.Append(ParseFontStyle(barcode.FontStyle, command));
                                    switch (barcode.AlignStyle)
                                    {
                                        case AlignStyle.居左: tmpp.Append(ParseEscPosCommand(command.AlignLeftCommand)); break;
                                        case AlignStyle.居中: tmpp.Append(ParseEscPosCommand(command.AlignCenterCommand)); break;
                                        case AlignStyle.居右: tmpp.Append(ParseEscPosCommand(command.AlignRightCommand)); break;
                                    }
                                    // In image mode the text holds only the style commands and a
                                    // line break. The picture goes into BitmapFile as base64
                                    // raster data from BuilderBarcode, which is an empty string if
                                    // rendering failed.
                                    if (pobject.PrintBarcodeByImage == 1)
                                    {
                                        tmpp.AppendLine("");
                                        print.BitmapFile = BuilderBarcode(barocodecontent.Trim(), showLabel, lablecontent.Trim(), barcode.AlignStyle);
                                    }
                                    else
                                    {
                                        // The placeholder "n" in the configured command text is
                                        // replaced before parsing. The value 2 puts the
                                        // human-readable digits under the bars, and 0 omits them.
                                        tmpp.Append(ParseEscPosCommand(command.BarcodeLabelLocation.Replace("n", showLabel ? "2" : "0")));
                                        // The bar height is fixed at 100 dots for every printer.
                                        tmpp.Append(ParseEscPosCommand(command.BarcodeHeightCommand.Replace("n", "100")));
                                        // The GBK byte form computed here is not used further. The
                                        // barcode data comes from ParseNumber2Code.
                                        var list = System.Text.Encoding.GetEncoding("GBK").GetBytes(barocodecontent.Trim());
                                        //获取条码类型
                                        Tuple<int, string> tuple = ParseNumber2Code(barocodecontent.Trim());
                                        // "m" is replaced with 73 and "n" with the byte count from
                                        // ParseNumber2Code. That count must equal the length of
                                        // the "{B"/"{C" data appended next, or the printer will
                                        // consume the wrong number of bytes.
                                        tmpp.Append(ParseEscPosCommand(command.BarcodeCommand.Replace("m", "73").Replace("n", tuple.Item1.ToString())));
                                        tmpp.AppendLine(tuple.Item2);
                                    }
                                    print.Content = tmpp;
                                    printers.Add(print);
                                }

                            }
                        }
                        break;
                    case RowFormat.QRCode:
                        // QR rows are produced only when PrintQrcodeFlag is exactly 1.
                        if (pobject.PrintQrcodeFlag == 1)
                        {
                            // The QR template's Content holds the text to encode, with
                            // placeholders matched by the data keys below.
                            QRCodeTemplate qrcode = JSON.Deserialize<QRCodeTemplate>(row.Template.ToString());
                            List<Dictionary<string, string>> qrcodeDatas = new List<Dictionary<string, string>>();
                            if (args.Exists(x => x.Key == qrcode.DataSourceKey))
                            {
                                VariableValue val = args.FindLast(x => x.Key == qrcode.DataSourceKey);
                                if (val.DataType == DataType.List)
                                {
                                    qrcodeDatas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                                }
                                else
                                {
                                    var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                                    qrcodeDatas.Add(item);
                                }
                            }
                            // Unlike Line and Barcode rows, a QR row without matching data gets no
                            // default entry. Without data it prints nothing.
                            foreach (var item in qrcodeDatas)
                            {
                                // QR content is substituted by its own regex loop, not by
                                // ReplaceArgs, so it is never wrapped, aligned or padded to
                                // MaxLength.
                                string qrcodecontent = qrcode.Content;
                                // A null element in the data list leaves the template content
                                // unchanged, and that content is encoded as it stands.
                                if (item != null)
                                {
                                    foreach (var dic in item)
                                    {
                                        // Each data key is used as a case-insensitive regex
                                        // pattern against the content. Keys containing regex
                                        // metacharacters match as patterns, not as literal text.
                                        Regex regex = new Regex(dic.Key, RegexOptions.IgnoreCase);
                                        if (dic.Value != null)
                                        {
                                            // Replacement runs once per key in dictionary order.
                                            // If a replaced value contains another key's text, a
                                            // later key can rewrite it. "$" sequences in values
                                            // are read as substitution tokens by Regex.Replace.
                                            qrcodecontent = regex.Replace(qrcodecontent, dic.Value.ToString());
                                        }
                                    }
                                }
                                // Content that is empty or only whitespace after substitution
                                // produces no QR entry.
                                if (!string.IsNullOrEmpty(qrcodecontent.Trim()))
                                {
                                    // Each data row yields one QR entry, so a List value with
                                    // three elements prints three codes.
                                    PrintContent print = new PrintContent();
                                    print.Format = RowFormat.QRCode;
                                    StringBuilder tmpp = new StringBuilder();
                                    #region 样式
                                    tmpp.Append(ParseFontStyle(qrcode.FontStyle, command));
                                    switch (qrcode.AlignStyle)
                                    {
                                        case AlignStyle.居左: tmpp.Append(ParseEscPosCommand(command.AlignLeftCommand)); break;
                                        case AlignStyle.居中: tmpp.Append(ParseEscPosCommand(command.AlignCenterCommand)); break;
                                        case AlignStyle.居右: tmpp.Append(ParseEscPosCommand(command.AlignRightCommand)); break;
                                    }
                                    #endregion
                                    if (pobject.PrintBarcodeByImage == 1)
                                    {
                                        tmpp.AppendLine("");
                                        // Image mode encodes the content untrimmed, while the
                                        // command branch below trims it. SizeMode selects the
                                        // pixel size inside BuilderQRCode.
                                        print.BitmapFile = BuilderQRCode(qrcodecontent, qrcode.SizeMode);
                                    }
                                    else
                                    {
                                        // The length put into the store-data command is the
                                        // trimmed content length plus 3, as the adjacent note
                                        // describes. The content appended next must be that same
                                        // trimmed text.
                                        int length = qrcodecontent.Trim().Length + 3;//3种情况下使用SIZE + L + N
                                                                                     //数据长度L + I + N
                                        tmpp.Append(ParseEscPosCommand(command.QrcodeStoreData.Replace("n", length.ToString())));
                                        tmpp.Append(qrcodecontent.Trim());
                                        //03二维码模块大小  n 7
                                        tmpp.Append(ParseEscPosCommand(command.QrcodeSize.Replace("n", "7")));
                                        //纠错等级
                                        tmpp.Append(ParseEscPosCommand(command.QrcodeErrorCorrectionLevel.Replace("n", "49")));
                                        //启动打印二维码
                                        tmpp.AppendLine(ParseEscPosCommand(command.QrcodePrint));
                                    }
                                    print.Content = tmpp;
                                    printers.Add(print);
                                }
                            }
                        }
                        break;
                    case RowFormat.Bitmap:
                        // Bitmap rows are not gated by any printer flag in this method, unlike
                        // barcode and QR rows.
                        BitmapTemplate bitmap = JSON.Deserialize<BitmapTemplate>(row.Template.ToString());
                        List<Dictionary<string, string>> bitmapDatas = new List<Dictionary<string, string>>();
                        if (args.Exists(x => x.Key == bitmap.DataSourceKey))
                        {
                            VariableValue val = args.FindLast(x => x.Key == bitmap.DataSourceKey);
                            if (val.DataType == DataType.List)
                            {
                                bitmapDatas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                            }
                            else
                            {
                                var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                                bitmapDatas.Add(item);
                            }
                        }
                        // A bitmap row prints only when the data holds a key equal to
                        // bitmap.Content and its value is a path to an existing file.
                        foreach (var item in bitmapDatas)
                        {
                            // bitmap.Content names the data key that holds the file path. It is
                            // not text to print.
                            string filepath = string.Empty;
                            if (item.ContainsKey(bitmap.Content))
                            {
                                filepath = item[bitmap.Content];
                            }
                            if (!string.IsNullOrEmpty(filepath) && System.IO.File.Exists(filepath.Trim()))
                            {
                                PrintContent print = new PrintContent();
                                // Bitmap entries in the text output are tagged with the QRCode
                                // format, not Bitmap.
                                print.Format = RowFormat.QRCode;
                                print.FontStyle = bitmap.FontStyle;
                                print.AlignStyle = bitmap.AlignStyle;
                                print.Content = new StringBuilder();
                                // The image is decoded from the trimmed path and disposed right
                                // after conversion, so the entry keeps only the base64 string.
                                Bitmap img = BitmapFactory.DecodeFile(filepath.Trim());
                                // BitmapFile carries the base64 ESC * data, not the file path.
                                print.BitmapFile = ConvertToBpp(img);
                                img.Dispose();
                                printers.Add(print);
                            }
                        }
                        break;
                }
            }
            // Footer padding follows all template rows, and a footerLine of zero adds none.
            for (int i = 0; i < footerLine; i++)
            {
                PrintContent pc = new PrintContent();
                pc.Format = RowFormat.Line;
                pc.Content = new StringBuilder().AppendLine(" ");
                pc.AlignStyle = AlignStyle.居左;
                pc.FontStyle = FontStyle.正常字体;
                pc.BitmapFile = string.Empty;
                printers.Add(pc);
            }
            // The caller gets plain text entries, with image data only in BitmapFile. Nothing here
            // resets or cuts the printer.
            return printers;
        }

        /// <summary>
        /// 解析模板
        /// </summary>
        /// <param name="pobject">打印机设置</param>
        /// <param name="args">参数列表</param>
        /// <returns>打印内容</returns>
        public List<PrintContent> ParseEx(PrinterObject pobject, List<VariableValue> args)
        {
            // HeaderLines and FooterLines come from the printer settings, so pobject must not be
            // null here.
            return Parse(pobject, args, pobject.HeaderLines, pobject.FooterLines);
        }

        /// <summary>
        /// 解析模板
        /// </summary>
        /// <param name="pobject">打印机设置</param>
        /// <param name="args">参数列表</param>
        /// <param name="headerLine">首部行数</param>
        /// <param name="footerLine">尾部行数</param>
        /// <returns>打印内容</returns>
        public List<PrintContent> Parse(PrinterObject pobject, List<VariableValue> args, int headerLine = 0, int footerLine = 0)
        {
            // A null printer object becomes a default instance, and its EscPosCommand then
            // supplies every command text decoded below.
            if (pobject == null)
            {
                pobject = new PrinterObject();
            }
            if (args == null)
            {
                args = new List<VariableValue>();
            }
            // Entries are built in the exact order the printer should receive them. Moving the
            // init or the cut changes what the printer does.
            List<PrintContent> printers = new List<PrintContent>();
            // Output order is init, cash drawer, feed, header, rows, footer, cut, final newline,
            // then beep. Init resets the printer before anything else, and the beep sounds after
            // the cut.
            EscPosCommand command = pobject.EscPosCommand;
            //初始化命令
            PrintContent init = new PrintContent();
            init.Format = RowFormat.Line;
            // ParseEscPosCommand turns the comma-separated byte list into characters. A blank
            // InitCommand gives an empty entry, which is still added.
            init.Content = new StringBuilder().Append(ParseEscPosCommand(command.InitCommand));
            printers.Add(init);
            //开钱箱
            if (pobject.OpenCashbox)
            {
                PrintContent opencashbox = new PrintContent();
                opencashbox.Format = RowFormat.Line;
                opencashbox.Content = new StringBuilder().Append(ParseEscPosCommand(command.CashboxCommand));
                printers.Add(opencashbox);
            }
            //走纸
            if (pobject.FeedBackRow > 0)
            {
                // All the feed repetitions are combined into one Line entry.
                PrintContent feed = new PrintContent();
                feed.Format = RowFormat.Line;
                StringBuilder tmp = new StringBuilder();
                for (int i = pobject.FeedBackRow; i > 0; i--)
                {
                    // Each repetition issues the feed command with n = 1. FeedBackRow 3 sends it
                    // three times.
                    tmp.Append(ParseEscPosCommand(command.FeedBackCommand.Replace('n', '1')));
                }
                feed.Content = tmp;
                printers.Add(feed);
            }
            // Header padding lines here are empty lines, while the footer lines further down each
            // hold a single space.
            for (int i = 0; i < headerLine; i++)
            {
                PrintContent pc = new PrintContent();
                pc.Format = RowFormat.Line;
                pc.Content = new StringBuilder().AppendLine("");
                pc.AlignStyle = AlignStyle.居左;
                pc.FontStyle = FontStyle.正常字体;
                pc.BitmapFile = string.Empty;
                printers.Add(pc);
            }
            // Row handling below matches Parse2TextContent in its data lookup and layout, but uses
            // the printer's real command texts and groups output differently for Line and Column
            // rows.
            foreach (var row in this.Rows)
            {
                switch (row.RowFormat)
                {
                    case RowFormat.Line:
                        LineTemplate lineTemplate = JSON.Deserialize<LineTemplate>(row.Template.ToString());
                        List<Dictionary<string, string>> lineDatas = new List<Dictionary<string, string>>();

                        // As in the text variant, the last argument with the key wins, and a List
                        // value gives one rendering per element.
                        if (args.Exists(x => x.Key == lineTemplate.DataSourceKey))
                        {
                            VariableValue val = args.FindLast(x => x.Key == lineTemplate.DataSourceKey);
                            if (val.DataType == DataType.List)
                            {
                                lineDatas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                            }
                            else
                            {
                                var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                                lineDatas.Add(item);
                            }
                        }
                        // The data rows of one Line template are merged into a single
                        // PrintContent. Each row is preceded by its font command.
                        if (!lineDatas.Any()) lineDatas.Add(new Dictionary<string, string>());
                        {
                            // All renderings of this Line template share one PrintContent, so the
                            // entry's own FontStyle and AlignStyle fields are left at their
                            // defaults.
                            PrintContent print = new PrintContent();
                            print.Format = RowFormat.Line;
                            StringBuilder tmpp = new StringBuilder();
                            foreach (var item in lineDatas)
                            {
                                // The font command is written before every data row, so each
                                // rendered line starts with its own font command.
                                tmpp.Append(ParseFontStyle(lineTemplate.FontStyle, command));
                                // AppendLine ends each rendering. Wrapped chunks inside one
                                // rendering are already separated by Environment.NewLine.
                                tmpp.AppendLine(ReplaceArgs(lineTemplate.Content, item, this.MaxLength, lineTemplate.AlignStyle,
                                        lineTemplate.FontStyle, lineTemplate.LineStyle));
                            }
                            print.Content = tmpp;
                            printers.Add(print);
                        }
                        break;
                    case RowFormat.Column:
                        List<LineTemplate> columnLineTemplate = JSON.Deserialize<List<LineTemplate>>(row.Template.ToString());
                        // Every merged left/right line goes into one Column entry with one
                        // AppendLine each. Each line already begins with the left template's font
                        // command.
                        var contentlist = MergeLineTemplate(columnLineTemplate[0], columnLineTemplate[1], args, command);
                        {
                            // Even when the merge yields no lines, an empty Column entry is still
                            // added.
                            PrintContent print = new PrintContent();
                            print.Format = RowFormat.Column;
                            StringBuilder tmpp = new StringBuilder();
                            foreach (var item in contentlist)
                            {
                                tmpp.AppendLine(item);
                            }
                            print.Content = tmpp;
                            printers.Add(print);
                        }

                        break;
                    case RowFormat.Grid:
                        // The grid's data rows are looked up by DataSourceKey in the same way as
                        // every other row type.
                        GridTemplate grid = JSON.Deserialize<GridTemplate>(row.Template.ToString());
                        List<Dictionary<string, string>> datas = new List<Dictionary<string, string>>();
                        if (args.Exists(x => x.Key == grid.DataSourceKey))
                        {
                            VariableValue val = args.FindLast(x => x.Key == grid.DataSourceKey);
                            if (val.DataType == DataType.List)
                            {
                                datas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                            }
                            else
                            {
                                var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                                datas.Add(item);
                            }
                        }
                        // The grid is skipped only when NotAllowEmpty is set and there are no
                        // rows. This is the same rule as the text variant.
                        if (!grid.NotAllowEmpty || datas.Count != 0)
                        {
                            // The grid block below builds its text exactly as Parse2TextContent
                            // does, except that each font switch writes the printer's real command
                            // bytes.
                            PrintContent print1 = new PrintContent();
                            print1.Format = RowFormat.Grid;
                            StringBuilder sb = new StringBuilder();
                            // A space lineType suppresses the header separator. The total-row
                            // separator is still drawn with it, as a line of spaces.
                            string lineType = ParseLineType(grid.LineStyle);
                            //Dictionary<rowindex,Dictionary< colindex, index>>
                            Dictionary<int, Dictionary<int, int>> dicLine = new Dictionary<int, Dictionary<int, int>>();
                            Dictionary<int, int> dicIndex = new Dictionary<int, int>();
                            int dicIndexItem = 0;
                            int itemIndex = 0;
                            bool notAllowHeader = grid.NotAllowHeader;
                            FontStyle headerStyle = FontStyle.正常字体;
                            #region 标头样式
                            if (!notAllowHeader)
                            {
                                if (!grid.HeaderFontStyle)
                                {
                                    headerStyle = grid.FontStyle;
                                }
                                sb.Append(ParseFontStyle(headerStyle, command));
                            }
                            #endregion
                            // Sorting by RowSeq groups columns into sub-lines, and both passes
                            // over the columns depend on this same order.
                            var columns = grid.Columns.OrderBy(x => x.RowSeq);

                            int loop = -1;

                            bool newLineFlag = false;
                            foreach (var col in columns)
                            {
                                #region 换行
                                if (loop != -1 && loop != col.RowSeq)
                                {
                                    itemIndex = 0;
                                    dicLine.Add(loop, dicIndex);
                                    dicIndex = new Dictionary<int, int>();
                                    newLineFlag = true;
                                }
                                loop = col.RowSeq;
                                #endregion

                                itemIndex += col.Length;
                                dicIndex.Add(dicIndexItem++, itemIndex);
                                #region 标头输出
                                string header = ReplaceArgs(col.Name, null, col.Length, col.AlignStyle, headerStyle, LineStyle.不填充);

                                int hlength = GetPrintStringLength(header, headerStyle);
                                int hSpace = col.Length - hlength;
                                if (!notAllowHeader)
                                {
                                    if (!newLineFlag || !grid.HeaderOneRow)
                                        sb.Append(header + "".PadRight(hSpace < 0 ? 0 : hSpace, Convert.ToChar(" ")));
                                }
                                #endregion
                            }
                            // Stores the last sub-line's offsets. Every RowSeq the data pass looks
                            // up must already be in dicLine.
                            dicLine.Add(loop, dicIndex);
                            if (!notAllowHeader)
                                sb.AppendLine("");
                            #region 标头下行
                            if (!string.IsNullOrEmpty(lineType.Trim()))
                            {
                                //默认正常字体
                                sb.Append(ParseFontStyle(FontStyle.正常字体, command));
                                sb.AppendLine("".PadRight(MaxLength, Convert.ToChar(lineType)));
                            }
                            #endregion

                            #region 字段值输出
                            for (int i = 0; i < datas.Count; i++)
                            {
                                // The total-row rule depends on position: only the last dictionary
                                // in the data list is treated as the total.
                                if (grid.ContainsTotalRow && (i + 1) == datas.Count)
                                {
                                    if (!grid.OutputTotalRow) continue;
                                    sb.Append(ParseFontStyle(FontStyle.正常字体, command));
                                    sb.AppendLine("".PadRight(MaxLength, Convert.ToChar(lineType)));
                                }
                                int colIndex = 0;
                                var dicGridlineIndex = new Dictionary<int, int>();
                                int dicLineIndex = -1;
                                #region 循环列
                                foreach (var col in columns)
                                {
                                    // A RowSeq missing from dicLine would throw
                                    // KeyNotFoundException. The header pass adds every RowSeq it
                                    // sees, so this lookup always succeeds.
                                    var dic = dicLine[col.RowSeq];
                                    if (dicLineIndex != -1 && dicLineIndex != col.RowSeq)
                                    {
                                        sb.AppendLine("");
                                    }
                                    dicLineIndex = col.RowSeq;

                                    // In this Parse the cell text sits between real font commands,
                                    // so the padding added in normal font takes single-width
                                    // columns on the printer.
                                    if (grid.AllowNewLine)
                                    {
                                        var itemText = ReplaceArgs(col.DataMember, grid.AllowNewLine, datas[i],
                                            col.Length, col.AlignStyle, grid.FontStyle, LineStyle.不填充);
                                        int itemlength = GetPrintStringLength(itemText, grid.FontStyle);
                                        if (itemlength > col.Length)
                                        {
                                            dicGridlineIndex[colIndex] = dic[colIndex];
                                        }
                                        else
                                        {
                                            dicGridlineIndex[colIndex] = 0;
                                        }
                                        if (dicGridlineIndex[colIndex] > 0)
                                        {
                                            int idx = colIndex == 0 ? 0 : dicGridlineIndex[colIndex - 1];
                                            sb.Append(ParseFontStyle(grid.FontStyle, command));

                                            sb.AppendLine("".PadLeft(idx, ' ') + itemText);
                                        }
                                        else
                                        {
                                            int idx = colIndex == 0 ? 0 : dicGridlineIndex[colIndex - 1];

                                            sb.Append(ParseFontStyle(FontStyle.正常字体, command));

                                            sb.Append("".PadLeft(idx, ' '));
                                            int itemSpace = col.Length - itemlength;

                                            sb.Append(ParseFontStyle(grid.FontStyle, command));
                                            sb.Append(itemText);
                                            if (itemSpace > 0)
                                            {
                                                sb.Append(ParseFontStyle(FontStyle.正常字体, command));
                                                sb.Append("".PadRight(itemSpace < 0 ? 0 : itemSpace, ' '));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var columnValue = ReplaceArgs(col.DataMember, grid.AllowNewLine, datas[i],
                                                  col.Length, col.AlignStyle, grid.FontStyle, LineStyle.不填充);
                                        int columnVaulelength = GetPrintStringLength(columnValue, grid.FontStyle);
                                        int columnValueSpace = col.Length - columnVaulelength;
                                        sb.Append(ParseFontStyle(grid.FontStyle, command));
                                        sb.Append(columnValue);
                                        if (columnValueSpace > 0)
                                        {
                                            sb.Append(ParseFontStyle(FontStyle.正常字体, command));
                                            sb.Append("".PadRight(columnValueSpace < 0 ? 0 : columnValueSpace, ' '));
                                        }
                                    }
                                    colIndex++;
                                }
                                #endregion
                                // Each data row ends with a line break, so the grid text always
                                // ends with one when it has rows.
                                sb.AppendLine("");
                            }
                            #endregion

                            // One Grid entry holds the whole table, with its font commands
                            // embedded.
                            print1.Content = sb;
                            printers.Add(print1);
                        }
                        break;
                    case RowFormat.Barcode:
                        // Barcode handling matches the text variant, but the alignment and barcode
                        // commands come from the printer's settings.
                        if (pobject.PrintBarcodeFlag == 1)
                        {
                            BarcodeTemplate barcode = JSON.Deserialize<BarcodeTemplate>(row.Template.ToString());
                            List<Dictionary<string, string>> barcodeDatas = new List<Dictionary<string, string>>();
                            if (args.Exists(x => x.Key == barcode.DataSourceKey))
                            {
                                VariableValue val = args.FindLast(x => x.Key == barcode.DataSourceKey);
                                if (val.DataType == DataType.List)
                                {
                                    barcodeDatas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                                }
                                else
                                {
                                    var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                                    barcodeDatas.Add(item);
                                }
                            }
                            // An empty data set still renders once, so a literal numeric barcode
                            // in the template is printed.
                            if (!barcodeDatas.Any()) barcodeDatas.Add(new Dictionary<string, string>());
                            foreach (var item in barcodeDatas)
                            {
                                bool showLabel = barcode.ShowLable;
                                string lablecontent = ReplaceArgs(barcode.LableContent, item, MaxLength,
                                    barcode.AlignStyle, barcode.FontStyle, LineStyle.不填充);
                                string barocodecontent = ReplaceArgs(barcode.Content, item, MaxLength,
                                    barcode.AlignStyle, barcode.FontStyle, LineStyle.不填充);
                                if (string.IsNullOrEmpty(lablecontent.Trim()))
                                    lablecontent = barocodecontent.Trim();
                                if (!string.IsNullOrEmpty(barocodecontent.Trim()) && IsNumber(barocodecontent.Trim()))
                                {
                                    PrintContent print = new PrintContent();
                                    print.Format = RowFormat.Barcode;
                                    StringBuilder tmpp = new StringBuilder();
                                    tmpp.Append(ParseFontStyle(barcode.FontStyle, command));
                                    switch (barcode.AlignStyle)
                                    {
                                        case AlignStyle.居左: tmpp.Append(ParseEscPosCommand(command.AlignLeftCommand)); break;
                                        case AlignStyle.居中: tmpp.Append(ParseEscPosCommand(command.AlignCenterCommand)); break;
                                        case AlignStyle.居右: tmpp.Append(ParseEscPosCommand(command.AlignRightCommand)); break;
                                    }
                                    // Image mode needs PrintBarcodeByImage to be exactly 1. Any
                                    // other value sends the barcode as printer commands.
                                    if (pobject.PrintBarcodeByImage == 1)
                                    {
                                        tmpp.AppendLine("");
                                        print.BitmapFile = BuilderBarcode(barocodecontent.Trim(), showLabel, lablecontent.Trim(), barcode.AlignStyle);

                                    }
                                    else
                                    {
                                        // Replace changes every occurrence of its placeholder
                                        // letter, so the command texts use these letters only as
                                        // placeholders and otherwise list decimal byte values.
                                        tmpp.Append(ParseEscPosCommand(command.BarcodeLabelLocation.Replace("n", showLabel ? "2" : "0")));
                                        tmpp.Append(ParseEscPosCommand(command.BarcodeHeightCommand.Replace("n", "100")));
                                        var list = System.Text.Encoding.GetEncoding("GBK").GetBytes(barocodecontent.Trim());
                                        //获取条码类型
                                        Tuple<int, string> tuple = ParseNumber2Code(barocodecontent.Trim());
                                        tmpp.Append(ParseEscPosCommand(command.BarcodeCommand.Replace("m", "73").Replace("n", tuple.Item1.ToString())));
                                        tmpp.AppendLine(tuple.Item2);
                                    }
                                    print.Content = tmpp;
                                    printers.Add(print);

                                }

                            }
                        }
                        break;
                    case RowFormat.QRCode:
                        // QR output here matches the text variant, with real alignment and QR
                        // command texts from the printer.
                        if (pobject.PrintQrcodeFlag == 1)
                        {
                            QRCodeTemplate qrcode = JSON.Deserialize<QRCodeTemplate>(row.Template.ToString());
                            List<Dictionary<string, string>> qrcodeDatas = new List<Dictionary<string, string>>();
                            if (args.Exists(x => x.Key == qrcode.DataSourceKey))
                            {
                                VariableValue val = args.FindLast(x => x.Key == qrcode.DataSourceKey);
                                if (val.DataType == DataType.List)
                                {
                                    qrcodeDatas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                                }
                                else
                                {
                                    var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                                    qrcodeDatas.Add(item);
                                }
                            }
                            // Without matching data the list stays empty and no QR entry is
                            // produced.
                            foreach (var item in qrcodeDatas)
                            {
                                string qrcodecontent = qrcode.Content;
                                if (item != null)
                                {
                                    foreach (var dic in item)
                                    {
                                        Regex regex = new Regex(dic.Key, RegexOptions.IgnoreCase);
                                        if (dic.Value != null)
                                        {
                                            qrcodecontent = regex.Replace(qrcodecontent, dic.Value.ToString());
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(qrcodecontent.Trim()))
                                {
                                    PrintContent print = new PrintContent();
                                    print.Format = RowFormat.QRCode;
                                    StringBuilder tmpp = new StringBuilder();
                                    #region 样式
                                    tmpp.Append(ParseFontStyle(qrcode.FontStyle, command));
                                    switch (qrcode.AlignStyle)
                                    {
                                        case AlignStyle.居左: tmpp.Append(ParseEscPosCommand(command.AlignLeftCommand)); break;
                                        case AlignStyle.居中: tmpp.Append(ParseEscPosCommand(command.AlignCenterCommand)); break;
                                        case AlignStyle.居右: tmpp.Append(ParseEscPosCommand(command.AlignRightCommand)); break;
                                    }
                                    #endregion
                                    // In image mode the text carries only the style and a line
                                    // break, and the QR image is carried in BitmapFile.
                                    if (pobject.PrintBarcodeByImage == 1)
                                    {
                                        tmpp.AppendLine("");
                                        print.BitmapFile = BuilderQRCode(qrcodecontent, qrcode.SizeMode);
                                    }
                                    else
                                    {
                                        int length = qrcodecontent.Trim().Length + 3;//3种情况下使用SIZE + L + N
                                                                                     //数据长度L + I + N
                                        tmpp.Append(ParseEscPosCommand(command.QrcodeStoreData.Replace("n", length.ToString())));
                                        tmpp.Append(qrcodecontent.Trim());
                                        //03二维码模块大小  n 7
                                        tmpp.Append(ParseEscPosCommand(command.QrcodeSize.Replace("n", "7")));
                                        //纠错等级
                                        tmpp.Append(ParseEscPosCommand(command.QrcodeErrorCorrectionLevel.Replace("n", "49")));
                                        //启动打印二维码
                                        tmpp.AppendLine(ParseEscPosCommand(command.QrcodePrint));
                                    }
                                    print.Content = tmpp;
                                    printers.Add(print);
                                }
                            }
                        }
                        break;
                    case RowFormat.Bitmap:
                        // Bitmap rows need no printer flag in this overload, unlike the
                        // content-list Parse, which prints bitmaps only in image mode.
                        BitmapTemplate bitmap = JSON.Deserialize<BitmapTemplate>(row.Template.ToString());
                        List<Dictionary<string, string>> bitmapDatas = new List<Dictionary<string, string>>();
                        if (args.Exists(x => x.Key == bitmap.DataSourceKey))
                        {
                            VariableValue val = args.FindLast(x => x.Key == bitmap.DataSourceKey);
                            if (val.DataType == DataType.List)
                            {
                                bitmapDatas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                            }
                            else
                            {
                                var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                                bitmapDatas.Add(item);
                            }
                        }
                        foreach (var item in bitmapDatas)
                        {
                            string filepath = string.Empty;
                            if (item.ContainsKey(bitmap.Content))
                            {
                                filepath = item[bitmap.Content];
                            }
                            if (!string.IsNullOrEmpty(filepath) && System.IO.File.Exists(filepath.Trim()))
                            {
                                PrintContent print = new PrintContent();
                                // This entry is tagged Bitmap. Its text carries the font and
                                // alignment commands and a line break, and the raster data follows
                                // in BitmapFile.
                                print.Format = RowFormat.Bitmap;
                                StringBuilder tmpp = new StringBuilder();
                                #region 样式
                                tmpp.Append(ParseFontStyle(bitmap.FontStyle, command));
                                switch (bitmap.AlignStyle)
                                {
                                    case AlignStyle.居左: tmpp.Append(ParseEscPosCommand(command.AlignLeftCommand)); break;
                                    case AlignStyle.居中: tmpp.Append(ParseEscPosCommand(command.AlignCenterCommand)); break;
                                    case AlignStyle.居右: tmpp.Append(ParseEscPosCommand(command.AlignRightCommand)); break;
                                }
                                #endregion
                                // The line break after the alignment command lets the printer
                                // apply the alignment before the image data.
                                tmpp.AppendLine("");
                                print.Content = tmpp;
                                Bitmap img = BitmapFactory.DecodeFile(filepath.Trim());
                                print.BitmapFile = ConvertToBpp(img);
                                img.Dispose();
                                printers.Add(print);
                            }
                        }
                        break;
                }
            }
            // Footer padding comes after all rows and before the cut, so the padding lines are fed
            // out before the paper is cut.
            for (int i = 0; i < footerLine; i++)
            {
                PrintContent pc = new PrintContent();
                pc.Format = RowFormat.Line;
                pc.Content = new StringBuilder().AppendLine(" ");
                pc.AlignStyle = AlignStyle.居左;
                pc.FontStyle = FontStyle.正常字体;
                pc.BitmapFile = string.Empty;
                printers.Add(pc);
            }
            // The cut command is added only when CutPager is set. It follows the footer, so the
            // footer padding stays above the cut.
            if (pobject.CutPager)
            {
                PrintContent cutpage = new PrintContent();
                cutpage.Format = RowFormat.Line;
                cutpage.Content = new StringBuilder().Append(ParseEscPosCommand(command.CutPageCommand));
                printers.Add(cutpage);
            }
            // Always true here, because the init entry was added first.
            if (printers.Count > 0)
            {
                // The closing newline is a separate Line entry after the cut and before the beep.
                PrintContent wr = new PrintContent();
                wr.Format = RowFormat.Line;
                wr.Content = new StringBuilder().AppendLine("");
                printers.Add(wr);
            }
            // The beep is always the last entry when it is enabled.
            if (pobject.Beep)
            {
                PrintContent beep = new PrintContent();
                beep.Format = RowFormat.Line;
                beep.Content = new StringBuilder().Append(ParseEscPosCommand(command.BeepCommand));
                printers.Add(beep);
            }

            // The result starts with the init entry, so it is never empty.
            return printers;
        }

        /// <summary>
        /// 解析打印内容
        /// </summary>
        /// <param name="pobject">打印机设置</param>
        /// <param name="printContents">解析后打印内容</param>
        /// <returns>打印内容</returns>
        public List<PrintContent> Parse(PrinterObject pobject, List<PrintContent> printContents, int headerLine = 0, int footerLine = 0)
        {
            // Unlike the template Parse, a null printContents list is not replaced, and
            // enumerating it throws NullReferenceException.
            if (pobject == null)
            {
                pobject = new PrinterObject();
            }
            // The output list is new, but the entries added to it are the same objects as the
            // input entries, modified in place.
            List<PrintContent> printers = new List<PrintContent>();
            // This overload has no cash-drawer step. It adds init, feed, header padding, the
            // converted entries, footer padding, cut, newline and beep.
            EscPosCommand command = pobject.EscPosCommand;
            //初始化命令
            PrintContent init = new PrintContent();
            init.Format = RowFormat.Line;
            init.Content = new StringBuilder().Append(ParseEscPosCommand(command.InitCommand));
            printers.Add(init);

            //走纸
            if (pobject.FeedBackRow > 0)
            {
                PrintContent feed = new PrintContent();
                feed.Format = RowFormat.Line;
                StringBuilder tmp = new StringBuilder();
                for (int i = pobject.FeedBackRow; i > 0; i--)
                {
                    tmp.Append(ParseEscPosCommand(command.FeedBackCommand.Replace('n', '1')));
                }
                feed.Content = tmp;
                printers.Add(feed);
            }
            // As in the template Parse, header padding lines are empty and footer padding lines
            // hold a single space.
            for (int i = 0; i < headerLine; i++)
            {
                PrintContent pc = new PrintContent();
                pc.Format = RowFormat.Line;
                pc.Content = new StringBuilder().AppendLine("");
                pc.AlignStyle = AlignStyle.居左;
                pc.FontStyle = FontStyle.正常字体;
                pc.BitmapFile = string.Empty;
                printers.Add(pc);
            }
            // Only None, Line, Column, Grid, Barcode, QRCode and Bitmap entries are handled.
            // Entries of any other format are dropped. Handled entries are changed in place:
            // Content is replaced and, for images, BitmapFile too.
            foreach (var printContent in printContents)
            {
                // The Format of each incoming entry selects how its Content and BitmapFile are
                // rewritten.
                switch (printContent.Format)
                {
                    case RowFormat.None:
                    case RowFormat.Line:
                    case RowFormat.Column:
                    case RowFormat.Grid:
                        // The text is preceded by its font command. AlignStyle is not turned into
                        // a command for these text formats.
                        StringBuilder content = new StringBuilder();
                        content.Append(ParseFontStyle(printContent.FontStyle, command));
                        // A Grid entry as built by Parse2TextContent already ends each line with a
                        // break, so no extra one is added. The other text formats get one.
                        if (printContent.Format == RowFormat.Grid)
                        {
                            content.Append(printContent.Content.ToString());
                        }
                        else
                        {
                           content.AppendLine(printContent.Content.ToString());
                        }
                        printContent.Content = content;
                        printers.Add(printContent);
                        break;
                    case RowFormat.Barcode:
                        // When PrintBarcodeFlag is not 1, barcode entries are dropped from the
                        // output entirely.
                        if (pobject.PrintBarcodeFlag == 1)
                        {
                            StringBuilder tmp = new StringBuilder();
                            PrintContent print = new PrintContent();
                            print.Format = RowFormat.Barcode;
                            #region  模板样式
                            tmp.Append(ParseFontStyle(printContent.FontStyle, command));
                            switch (printContent.AlignStyle)
                            {
                                case AlignStyle.居左: tmp.Append(ParseEscPosCommand(command.AlignLeftCommand)); break;
                                case AlignStyle.居中: tmp.Append(ParseEscPosCommand(command.AlignCenterCommand)); break;
                                case AlignStyle.居右: tmp.Append(ParseEscPosCommand(command.AlignRightCommand)); break;
                            }
                            #endregion

                            // The barcode text always gets its label here. The label is the
                            // barcode value itself.
                            if (pobject.PrintBarcodeByImage == 1)
                            {
                                tmp.AppendLine("");
                                // The entry's Content is read as the barcode value and then
                                // replaced with the command text, so the same object comes in as
                                // data and leaves as output.
                                printContent.BitmapFile = BuilderBarcode(printContent.Content.ToString().Trim(), true, printContent.Content.ToString().Trim(), printContent.AlignStyle);
                            }
                            else
                            {
                                tmp.Append(ParseEscPosCommand(command.BarcodeLabelLocation.Replace("n", "2")));
                                tmp.Append(ParseEscPosCommand(command.BarcodeHeightCommand.Replace("n", "100")));
                                var list = System.Text.Encoding.GetEncoding("GBK").GetBytes(printContent.Content.ToString().Trim());
                                //获取条码类型
                                Tuple<int, string> tuple = ParseNumber2Code(printContent.Content.ToString().Trim());
                                tmp.Append(ParseEscPosCommand(command.BarcodeCommand.Replace("m", "73").Replace("n", tuple.Item1.ToString())));
                                tmp.AppendLine(tuple.Item2);
                            }
                            // After this assignment the entry's Content holds only command text;
                            // the original barcode value is no longer kept on the entry.
                            printContent.Content = tmp;
                            printers.Add(printContent);
                        }
                        break;
                    case RowFormat.QRCode:
                        // A new builder replaces the entry's Content, which held the QR text until
                        // this point.
                        StringBuilder qrContent = new StringBuilder();
                        // When QR printing is off, the entry is still added, but with empty
                        // content.
                        if (pobject.PrintQrcodeFlag == 1)
                        {
                            #region 样式
                            qrContent.Append(ParseFontStyle(printContent.FontStyle, command));
                            switch (printContent.AlignStyle)
                            {
                                case AlignStyle.居左: qrContent.Append(ParseEscPosCommand(command.AlignLeftCommand)); break;
                                case AlignStyle.居中: qrContent.Append(ParseEscPosCommand(command.AlignCenterCommand)); break;
                                case AlignStyle.居右: qrContent.Append(ParseEscPosCommand(command.AlignRightCommand)); break;
                            }
                            #endregion
                            if (pobject.PrintBarcodeByImage == 1)
                            {
                                qrContent.AppendLine("");
                                // Content-list QR codes always use the default size mode, and
                                // their content is passed untrimmed.
                                printContent.BitmapFile = BuilderQRCode(printContent.Content.ToString(), QRCodeSizeMode.默认);
                            }
                            else
                            {
                                int length = printContent.Content.ToString().Trim().Length + 3;//3种情况下使用SIZE + L + N
                                                                                               //数据长度L + I + N
                                qrContent.Append(ParseEscPosCommand(command.QrcodeStoreData.Replace("n", length.ToString())));
                                qrContent.Append(printContent.Content.ToString().Trim());
                                //03二维码模块大小  n 7
                                qrContent.Append(ParseEscPosCommand(command.QrcodeSize.Replace("n", "7")));
                                //纠错等级
                                qrContent.Append(ParseEscPosCommand(command.QrcodeErrorCorrectionLevel.Replace("n", "49")));
                                //启动打印二维码
                                qrContent.AppendLine(ParseEscPosCommand(command.QrcodePrint));
                            }
                        }
                        // The entry is added whether or not QR printing is on, keeping its
                        // position in the list.
                        printContent.Content = qrContent;
                        printers.Add(printContent);
                        break;
                    case RowFormat.Bitmap:
                        StringBuilder bt = new StringBuilder();
                        // Bitmaps print only in image mode. Otherwise the entry is dropped. On
                        // input, BitmapFile is a file path; afterwards it holds base64 ESC * data.
                        if (pobject.PrintBarcodeByImage == 1)
                        {
                            #region 样式
                            bt.Append(ParseFontStyle(printContent.FontStyle, command));
                            // Bitmaps are always centered, whatever AlignStyle the entry has.
                            bt.Append(ParseEscPosCommand(command.AlignCenterCommand));
                            #endregion
                            bt.AppendLine("");
                            // DecodeFile reads the image from the trimmed path. The bitmap is
                            // disposed right after ConvertToBpp, so BitmapFile ends up holding
                            // raster data, not a path.
                            Bitmap img = BitmapFactory.DecodeFile(printContent.BitmapFile.Trim());
                            printContent.BitmapFile = ConvertToBpp(img);
                            img.Dispose();
                            printContent.Content = bt;
                            printers.Add(printContent);
                        }
                        break;
                }
            }
            // Footer padding follows the converted entries and comes before the cut.
            for (int i = 0; i < footerLine; i++)
            {
                PrintContent pc = new PrintContent();
                pc.Format = RowFormat.Line;
                pc.Content = new StringBuilder().AppendLine(" ");
                pc.AlignStyle = AlignStyle.居左;
                pc.FontStyle = FontStyle.正常字体;
                pc.BitmapFile = string.Empty;
                printers.Add(pc);
            }
            // Cut, newline and beep end the list in the same order as in the template Parse.
            if (pobject.CutPager)
            {
                PrintContent cutpage = new PrintContent();
                cutpage.Format = RowFormat.Line;
                cutpage.Content = new StringBuilder().Append(ParseEscPosCommand(command.CutPageCommand));
                printers.Add(cutpage);
            }
            if (printers.Count > 0)
            {
                PrintContent wr = new PrintContent();
                wr.Format = RowFormat.Line;
                wr.Content = new StringBuilder().AppendLine("");
                printers.Add(wr);
            }
            if (pobject.Beep)
            {
                PrintContent beep = new PrintContent();
                beep.Format = RowFormat.Line;
                beep.Content = new StringBuilder().Append(ParseEscPosCommand(command.BeepCommand));
                printers.Add(beep);
            }

            return printers;
        }

        /// <summary>
        /// 解析打印内容
        /// </summary>
        /// <param name="pobject">打印机设置</param>
        /// <param name="printContents">解析后打印内容</param>
        /// <returns>打印内容</returns>
        public List<PrintContent> Parse2TextContent2(PrinterObject pobject, List<PrintContent> printContents, int headerLine = 0, int footerLine = 0)
        {
            // A null printer object becomes a default instance, whose flags still decide whether
            // barcodes, QR codes and bitmaps are produced.
            if (pobject == null)
            {
                pobject = new PrinterObject();
            }
            // The output list is new, but the entries in it are the same objects as the input
            // entries, changed in place.
            List<PrintContent> printers = new List<PrintContent>();
            // Blank commands make this a plain-text version of the content-list Parse. There is no
            // init, cash drawer, feed, cut or beep.
            EscPosCommand command = new EscPosCommand()
            {
                InitCommand = string.Empty,
                NormalCommand = string.Empty,
                DoubleWidthCommand = string.Empty,
                DoubleHeightCommand = string.Empty,
                DoubleWidthHeightCommand = string.Empty,
                CutPageCommand = string.Empty,
                CashboxCommand = string.Empty,
                AlignLeftCommand = string.Empty,
                AlignCenterCommand = string.Empty,
                AlignRightCommand = string.Empty,
                FeedBackCommand = string.Empty,
                BeepCommand = string.Empty
            };
            // Header lines are empty and footer lines hold a space, as in the other content-list
            // overload.
            for (int i = 0; i < headerLine; i++)
            {
                PrintContent pc = new PrintContent();
                pc.Format = RowFormat.Line;
                pc.Content = new StringBuilder().AppendLine("");
                pc.AlignStyle = AlignStyle.居左;
                pc.FontStyle = FontStyle.正常字体;
                pc.BitmapFile = string.Empty;
                printers.Add(pc);
            }
            // Per-format handling matches the content-list Parse, with blank style commands.
            // Entries are rewritten in place, and unhandled formats are dropped.
            foreach (var printContent in printContents)
            {
                switch (printContent.Format)
                {
                    case RowFormat.None:
                    case RowFormat.Line:
                    case RowFormat.Column:
                    case RowFormat.Grid:
                        StringBuilder content = new StringBuilder();
                        content.Append(ParseFontStyle(printContent.FontStyle, command));
                        if (printContent.Format == RowFormat.Grid)
                        {
                            content.Append(printContent.Content.ToString());
                        }
                        else
                        {
                           content.AppendLine(printContent.Content.ToString());
                        }
                        printContent.Content = content;
                        printers.Add(printContent);
                        break;
                    case RowFormat.Barcode:
                        // When PrintBarcodeFlag is not 1, barcode entries are left out.
                        if (pobject.PrintBarcodeFlag == 1)
                        {
                            StringBuilder tmp = new StringBuilder();
                            PrintContent print = new PrintContent();
                            print.Format = RowFormat.Barcode;
                            #region  模板样式
                            tmp.Append(ParseFontStyle(printContent.FontStyle, command));
                            switch (printContent.AlignStyle)
                            {
                                case AlignStyle.居左: tmp.Append(ParseEscPosCommand(command.AlignLeftCommand)); break;
                                case AlignStyle.居中: tmp.Append(ParseEscPosCommand(command.AlignCenterCommand)); break;
                                case AlignStyle.居右: tmp.Append(ParseEscPosCommand(command.AlignRightCommand)); break;
                            }
                            #endregion
                            if (pobject.PrintBarcodeByImage == 1)
                            {
                                tmp.AppendLine("");
                                // The label passed to BuilderBarcode is the barcode value itself,
                                // and it is always shown.
                                printContent.BitmapFile = BuilderBarcode(printContent.Content.ToString().Trim(), true, printContent.Content.ToString().Trim(), printContent.AlignStyle);
                            }
                            else
                            {
                                tmp.Append(ParseEscPosCommand(command.BarcodeLabelLocation.Replace("n", "2")));
                                tmp.Append(ParseEscPosCommand(command.BarcodeHeightCommand.Replace("n", "100")));
                                var list = System.Text.Encoding.GetEncoding("GBK").GetBytes(printContent.Content.ToString().Trim());
                                //获取条码类型
                                Tuple<int, string> tuple = ParseNumber2Code(printContent.Content.ToString().Trim());
                                tmp.Append(ParseEscPosCommand(command.BarcodeCommand.Replace("m", "73").Replace("n", tuple.Item1.ToString())));
                                tmp.AppendLine(tuple.Item2);
                            }
                            printContent.Content = tmp;
                            printers.Add(printContent);
                        }
                        break;
                    case RowFormat.QRCode:
                        StringBuilder qrContent = new StringBuilder();
                        if (pobject.PrintQrcodeFlag == 1)
                        {
                            #region 样式
                            qrContent.Append(ParseFontStyle(printContent.FontStyle, command));
                            switch (printContent.AlignStyle)
                            {
                                case AlignStyle.居左: qrContent.Append(ParseEscPosCommand(command.AlignLeftCommand)); break;
                                case AlignStyle.居中: qrContent.Append(ParseEscPosCommand(command.AlignCenterCommand)); break;
                                case AlignStyle.居右: qrContent.Append(ParseEscPosCommand(command.AlignRightCommand)); break;
                            }
                            #endregion
                            // In image mode no line break is added to the QR text here, unlike the
                            // other overloads.
                            if (pobject.PrintBarcodeByImage == 1)
                            {
                                printContent.BitmapFile = BuilderQRCode(printContent.Content.ToString(), QRCodeSizeMode.默认);
                            }
                            else
                            {
                                int length = printContent.Content.ToString().Trim().Length + 3;//3种情况下使用SIZE + L + N
                                                                                               //数据长度L + I + N
                                qrContent.Append(ParseEscPosCommand(command.QrcodeStoreData.Replace("n", length.ToString())));
                                qrContent.Append(printContent.Content.ToString().Trim());
                                //03二维码模块大小  n 7
                                qrContent.Append(ParseEscPosCommand(command.QrcodeSize.Replace("n", "7")));
                                //纠错等级
                                qrContent.Append(ParseEscPosCommand(command.QrcodeErrorCorrectionLevel.Replace("n", "49")));
                                //启动打印二维码
                                qrContent.AppendLine(ParseEscPosCommand(command.QrcodePrint));
                            }
                        }
                        // The QR entry is kept even when QR printing is off, with empty content.
                        printContent.Content = qrContent;
                        printers.Add(printContent);
                        break;
                    case RowFormat.Bitmap:
                        StringBuilder bt = new StringBuilder();
                        // Bitmaps are kept only in image mode. The style text before them is empty
                        // because the commands are blank, and no line break is added.
                        if (pobject.PrintBarcodeByImage == 1)
                        {
                            #region 样式
                            bt.Append(ParseFontStyle(printContent.FontStyle, command));
                            bt.Append(ParseEscPosCommand(command.AlignCenterCommand));
                            #endregion
                            // The path in BitmapFile is decoded and then replaced by the base64
                            // raster data.
                            var img = BitmapFactory.DecodeFile(printContent.BitmapFile.Trim());
                            printContent.BitmapFile = ConvertToBpp(img);
                            img.Dispose();
                            printContent.Content = bt;
                            printers.Add(printContent);
                        }
                        break;
                }
            }
            // Footer padding lines each hold a single space, like the other overloads.
            for (int i = 0; i < footerLine; i++)
            {
                PrintContent pc = new PrintContent();
                pc.Format = RowFormat.Line;
                pc.Content = new StringBuilder().AppendLine(" ");
                pc.AlignStyle = AlignStyle.居左;
                pc.FontStyle = FontStyle.正常字体;
                pc.BitmapFile = string.Empty;
                printers.Add(pc);
            }
            // No cut, beep or trailing newline is added in this text form.
            return printers;
        }

        /// <summary>
        /// 判断字符串中是否全是数字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool IsNumber(string str)
        {
            if (str == null || str.Length == 0) return false;

            // ASCII encoding gives exactly one byte per char, so each byte checked below stands
            // for one character of the input.
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] bytestr = ascii.GetBytes(str);

            // The method returns false at the first byte outside the digit range, so only a
            // non-empty string made entirely of digits passes.
            foreach (byte c in bytestr)
            {
                // Only ASCII '0' to '9' pass. ASCII encoding turns any non-ASCII char into '?', so
                // full-width digits are rejected. An empty or null string is rejected as well.
                if (c < 48 || c > 57)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 打开钱箱
        /// </summary>
        /// <param name="pobject">打印机设置</param>
        /// <returns>打开钱箱命令</returns>
        public PrintContent OpenCashbox(PrinterObject pobject)
        {
            // pobject is used directly with no null check, so unlike Parse this method needs a
            // printer object whose EscPosCommand is set.
            var command = pobject.EscPosCommand;
            PrintContent print = new PrintContent() { Format = RowFormat.Line };
            StringBuilder sb = new StringBuilder();
            // Init comes first so the drawer and cut commands run from a reset printer state.
            sb.Append(ParseEscPosCommand(command.InitCommand));
            // The result is a single Line entry with no newline, holding only the two decoded
            // commands.
            sb.Append(ParseEscPosCommand(command.CashboxCommand));
            print.Content = sb;
            return print;
        }

        /// <summary>
        ///  切刀
        /// </summary>
        /// <param name="pobject">打印机设置</param>
        /// <returns>开切刀命令</returns> 
        public PrintContent CutPager(PrinterObject pobject)
        {
            // Like OpenCashbox, this sends a reset followed by the cut command in one Line entry,
            // and it needs a non-null printer object.
            var command = pobject.EscPosCommand;
            PrintContent print = new PrintContent() { Format = RowFormat.Line };
            StringBuilder sb = new StringBuilder();
            sb.Append(ParseEscPosCommand(command.InitCommand));
            sb.Append(ParseEscPosCommand(command.CutPageCommand));
            print.Content = sb;
            return print;
        }

        /// <summary>
        ///  二维码图片转byte数组（支持3款打印机）
        /// </summary>
        /// <param name="content">二维码内容</param>
        /// <returns>转换后的byte数组</returns>
        private string BuilderQRCode(string content, QRCodeSizeMode size)
        {
            // An empty content returns null. Any encoding or bitmap failure is logged and returns
            // an empty string instead.
            if (content == string.Empty)
            {
                return null;
            }
            try
            {
                // options is always assigned before use. Its EncodingOptions type lets the switch
                // below set the size through the base class.
                EncodingOptions options = null;
                // PixelDataRenderer produces a raw pixel buffer with its width and height, which
                // is copied straight into an Android bitmap below.
                var barcodeWriter = new BarcodeWriter<PixelData>();
                barcodeWriter.Renderer = new ZXing.Rendering.PixelDataRenderer();
                // The content is encoded as UTF-8, and DisableECI leaves out the ECI marker that
                // would declare that character set in the symbol.
                options = new QrCodeEncodingOptions
                {
                    DisableECI = true,
                    CharacterSet = "UTF-8",
                    Width = 8,
                    Height = 8,
                    Margin = 0
                };
                // Only the exact empty string returns early, so whitespace-only content still
                // reaches the encoder.
                switch (size)
                {
                    // The initial 8×8 size is always overwritten here. An unknown mode falls back
                    // to 160×160.
                    case QRCodeSizeMode.大图: options.Width = 200; options.Height = 200; break;
                    case QRCodeSizeMode.小图: options.Width = 120; options.Height = 120; break;
                    case QRCodeSizeMode.默认:
                    default: options.Width = 160; options.Height = 160;
                        break;
                }
                barcodeWriter.Format = BarcodeFormat.QR_CODE;
                barcodeWriter.Options = options;
                // Write renders the QR code at the chosen size with no quiet zone, because Margin
                // is 0.
                var result = barcodeWriter.Write(content);
                // The bitmap is sized from the rendered result, not from the options, so its
                // dimensions match the pixel buffer that is copied in.
                global::Android.Graphics.Bitmap mBitmap = global::Android.Graphics.Bitmap.CreateBitmap(result.Width, result.Height, Bitmap.Config.Argb8888);
                // The renderer's bytes are copied as they are. ConvertToBpp then reduces each
                // pixel to a printed dot or a blank.
                mBitmap.CopyPixelsFromBuffer(Java.Nio.ByteBuffer.Wrap(result.Pixels));
                var base64 = ConvertToBpp(mBitmap);
                // Once converted, the Android bitmap is disposed and only the base64 string is
                // returned.
                mBitmap.Dispose();
                return base64;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller receives an empty string
                // in BitmapFile.
                LogUtil.Error("打印图片失败！", ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// 条码打印
        /// </summary>
        /// <param name="content"></param>
        /// <param name="showLabel"></param>
        /// <param name="lableContent"></param>
        /// <returns></returns>
        private string BuilderBarcode(string content, bool showLabel, string lableContent, AlignStyle align)
        {
            // There is no empty-content check here. Any exception from Write or the bitmap calls
            // is logged below, and an empty string is returned.
            var barcodeWriter = new BarcodeWriter<PixelData>();
            barcodeWriter.Renderer = new ZXing.Rendering.PixelDataRenderer();
            // The image path encodes the whole value as CODE_128 and leaves the code-set choice to
            // ZXing, without the {B and {C split that ParseNumber2Code builds.
            barcodeWriter.Format = BarcodeFormat.CODE_128;
            // Barcode images are fixed at 150×50 with margin 2. The label and alignment arguments
            // do not change the image.
            barcodeWriter.Options = new EncodingOptions
            {
                Width = 150,
                Height = 50,
                Margin = 2,
            };
            // Rendering and conversion share one try block, so a failure at any step gives the
            // same logged empty result.
            try
            {
                // For a 150×50 result, ConvertToBpp cuts the image into 3 bands of 24 rows, with
                // the last band only partly filled.
                var content1 = barcodeWriter.Write(content);
                global::Android.Graphics.Bitmap mBitmap = global::Android.Graphics.Bitmap.CreateBitmap(content1.Width, content1.Height, Bitmap.Config.Argb8888);
                mBitmap.CopyPixelsFromBuffer(Java.Nio.ByteBuffer.Wrap(content1.Pixels));
                var base64 = ConvertToBpp(mBitmap);
                mBitmap.Dispose();
                return base64;
            }
            catch (Exception ex)
            {
                LogUtil.Error("打印图片失败！", ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Reduces one pixel to 1 for a printed dot or 0 for blank. It reads the bitmap through
        /// GetPixel, one pixel at a time.
        /// </summary>
        private static byte px2Byte(int x, int y, Bitmap bit)
        {
            // Coordinates outside the bitmap count as white (0). This lets the last partial 24-row
            // band be filled without reading past the image.
            if (x < bit.Width && y < bit.Height)
            {
                byte b;
                // GetPixel returns a packed ARGB int, and the masks below pick out its colour
                // bytes.
                int pixel = bit.GetPixel(x, y);
                // Alpha is masked off, so a transparent pixel is judged only by its colour
                // channels.
                int red = (pixel & 0x00ff0000) >> 16; // 取高两位
                int green = (pixel & 0x0000ff00) >> 8; // 取中两位
                int blue = pixel & 0x000000ff; // 取低两位
                int gray = RGB2Gray(red, green, blue);
                // Pixels darker than mid-grey become a printed dot (1), lighter ones stay blank.
                // Pure red, for example, gives gray 76 and prints.
                if (gray < 128)
                {
                    b = 1;
                }
                else
                {
                    b = 0;
                }
                return b;
            }
            return 0;
        }

        /// <summary>
        /// Inputs are channel values from 0 to 255 supplied by px2Byte, so the result lies in the
        /// same range.
        /// </summary>
        private static int RGB2Gray(int r, int g, int b)
        {
            // Standard luma weights, truncated to int. White 255,255,255 gives 254 here because of
            // the truncation, which is still above the 128 threshold.
            return (int)(0.299 * r + 0.587 * g + 0.114 * b);
        }

        /// <summary>
        /// Packs a bitmap into ESC/POS raster commands in bands of 24 rows and returns them
        /// base64-encoded. The output starts with a line-spacing command, then one ESC * block and
        /// a line feed per band.
        /// </summary>
        private string ConvertToBpp(Bitmap bmp)
        {
            int width = bmp.Width;
            int height = bmp.Height;
            // The second term is the exact size needed. For 150×50 that is 3 + 3 × (5 + 450 + 1) =
            // 1371 bytes, but the first term gives 937 + 1000 = 1937, so 566 trailing bytes stay
            // zero.
            byte[] data = new byte[Math.Max((width * height) / 8 + 1000, 3 + (height + 23) / 24 * (width * 3 + 6))];
            // k is the write position and only moves forward. It ends at the exact byte count, but
            // the whole array is encoded.
            int k = 0;
            //设置行距
            data[k++] = 0x1B;
            data[k++] = 0x33;
            data[k++] = 0x00;

            // 写入图像数据
            // 一次打印24个像素的图像
            for (int j = 0; j < height / 24f; ++j)
            // 1 byte = 8 dot, 24dot = 3byte
            {
                // The float comparison gives ceil(height / 24) bands. A height of 50 gives bands
                // 0, 1 and 2, because 2 < 2.08.
                data[k++] = 0x1B; // 虚拟打印模式
                data[k++] = 0x2A; // 位图模式
                // Mode 33 is the 24-dot double-density bit-image mode. It is why every column
                // below emits exactly three bytes.
                data[k++] = 33; // 24点双密度
                // The column count goes out as low byte then high byte. A width of 300 gives nL =
                // 44 and nH = 1.
                data[k++] = (byte)(width % 256); // nL,180 dpi
                data[k++] = (byte)(width / 256); // nH
                // Columns run from left to right, and for each column three bytes cover the band's
                // 24 rows from top to bottom.
                for (int i = 0; i < width; i++)
                {
                    // 一次打印三列，三列数据，每一列的8位组成一个字节
                    for (int m = 0; m < 3; m++)
                    {
                        // The eight inner steps fill one byte from eight vertically adjacent
                        // pixels.
                        for (int n = 0; n < 8; n++)
                        {
                            // Each step doubles the byte and adds the new dot, so the first of the
                            // 8 rows ends in the high bit. Rows 1,0,1,0,0,0,0,0 give 128 + 32 =
                            // 160. The byte starts at zero because the array is newly allocated.
                            byte b = px2Byte(i, j * 24 + m * 8 + n, bmp);
                            // Each of the three bytes in a column packs 8 vertical dots. The bits
                            // come from rows j*24 + m*8 + n, so byte m of band j covers rows
                            // j*24+8m to j*24+8m+7.
                            data[k] += (byte)(data[k] + b);
                        }
                        // k moves to the next byte only after all 8 dots are packed.
                        k++;
                    }
                }
                // The line feed ends the band so the next ESC * starts one band lower. With zero
                // line spacing, the distance moved is just the band height.
                data[k++] = 10;// 换行
            }
            // The whole buffer, unused trailing zeros included, is encoded into the string that
            // callers store in PrintContent.BitmapFile.
            return Convert.ToBase64String(data);
        }
        /// <summary>
        /// Grid variant of ReplaceArgs. It performs the same substitution, padding and empty-line
        /// fill, but wrapping follows fullLine, and grid cells pass AllowNewLine as that flag.
        /// </summary>
        public string ReplaceArgs(string content, bool fullLine, Dictionary<string, string> args, int maxLength,
     AlignStyle alignStyle, FontStyle fontStyle, LineStyle lineStyle)
        {
            // Null data means no substitution, only layout.
            if (args == null)
            {
                args = new Dictionary<string, string>();
            }
            foreach (var kvp in args)
            {
                // Keys are regex patterns matched case-insensitively. Null values are skipped,
                // which leaves their placeholder text in place.
                Regex regex = new Regex(kvp.Key, RegexOptions.IgnoreCase);
                if (kvp.Value != null)
                {
                    content = regex.Replace(content, kvp.Value.ToString());
                }
            }
            // With fullLine true, the text is never wrapped and stays one line. With false, it is
            // cut whenever the running width is an exact multiple of maxLength.
            var result = GetPrintStringLength(content, fullLine, maxLength, fontStyle);
            int length = result.Item1;
            List<string> lststring = result.Item2;

            string newVal = string.Empty;
            for (int i = 0; i < lststring.Count; i++)
            {
                string item = lststring[i];
                // Each chunk's own width sets its padding, so a shorter last chunk gets more pad
                // than the full chunks before it.
                int length1 = GetPrintStringLength(item, fontStyle);
                int times = 0;

                // times is twice the column width of one fill character: 2 in single width and 4
                // in double width. Dividing by it converts free columns into pad characters.
                switch (fontStyle)
                {
                    case FontStyle.正常字体:
                    case FontStyle.倍高字体: times = 2; break;
                    case FontStyle.倍宽字体:
                    case FontStyle.倍宽倍高: times = 4; break;
                    default: times = 2; break;
                }
                int space = 0;
                string lineType = ParseLineType(lineStyle);

                switch (alignStyle)
                {
                    case AlignStyle.居左:
                        // This overload divides before multiplying, so odd leftovers are lost.
                        // maxLength 31 with width 12 gives 18 pads, where the other overload gives
                        // 19.
                        space = (maxLength - length1) / times * 2;
                        newVal += (item + "".PadRight(space < 0 ? 0 : space, Convert.ToChar(lineType)));
                        break;
                    case AlignStyle.居中:
                        // Centring uses the same divisor as the other overload, so both give the
                        // same number of pads on each side.
                        space = (maxLength - length1) / times;
                        newVal += "".PadLeft(space < 0 ? 0 : space, Convert.ToChar(lineType)) + item + "".PadRight(space < 0 ? 0 : space, Convert.ToChar(lineType));
                        break;
                    case AlignStyle.居右:
                        // Right alignment uses the same rounded pad count as left alignment,
                        // placed before the text.
                        space = (maxLength - length1) / times * 2;
                        newVal += "".PadLeft(space < 0 ? 0 : space, Convert.ToChar(lineType)) + item;
                        break;
                }
                // Wrapped chunks are joined with Environment.NewLine. ReplaceArgsEx splits on that
                // same separator, so the two must stay in step.
                if ((i + 1) != lststring.Count)
                {
                    newVal += System.Environment.NewLine;
                }
            }

            if (string.IsNullOrEmpty(newVal))
            {
                // The fill below is reached only when no chunk was produced, that is, when the
                // content is empty after substitution.
                int itimes = 0;
                switch (fontStyle)
                {
                    case FontStyle.正常字体:
                    case FontStyle.倍高字体: itimes = 2; break;
                    case FontStyle.倍宽字体:
                    case FontStyle.倍宽倍高: itimes = 4; break;
                    default: itimes = 2; break;
                }
                string lineType = ParseLineType(lineStyle);
                // Same empty-line fill as the other overload. Here it is computed as maxLength /
                // itimes * 2, so an odd maxLength loses one column in single width.
                newVal = "".PadRight(maxLength / itimes * 2, Convert.ToChar(lineType));
            }
            return newVal;
        }

        private Tuple<int, List<string>> GetPrintStringLength(string str, bool fullLine, int maxLength, FontStyle fontStyle)
        {
            // length is never reset here, unlike in the other splitter, so cuts fall at multiples
            // of maxLength in total width. A 2-column character can step over a multiple:
            // maxLength 5 with three CJK characters gives 2, 4, 6 and no cut until 10. maxLength 0
            // with fullLine false throws DivideByZeroException.
            int length = 0;
            List<string> lstrst = new List<string>();
            string strFlag = string.Empty;
            // Characters from U+0391 to U+FFE5, which covers Greek, CJK and full-width forms,
            // count as two columns. Everything else counts as one. Double-width fonts double both
            // counts.
            string pattern = @"^[\u0391-\uFFE5]+$";//全是汉字
            for (int i = 0; i < str.Length; i++)
            {
                // Each character is tested on its own against the pattern, one regex match per
                // character.
                string tempStr = str[i].ToString();
                if (Regex.IsMatch(tempStr, pattern))
                {
                    switch (fontStyle)
                    {
                        case FontStyle.正常字体:
                        case FontStyle.倍高字体: length += 2; break;
                        case FontStyle.倍宽字体:
                        case FontStyle.倍宽倍高: length += 4; break;
                        default: length += 2; break;
                    }
                }
                else
                {
                    switch (fontStyle)
                    {
                        case FontStyle.正常字体:
                        case FontStyle.倍高字体: length += 1; break;
                        case FontStyle.倍宽字体:
                        case FontStyle.倍宽倍高: length += 2; break;
                        default: length += 1; break;
                    }
                }
                strFlag += tempStr;
                //第一行换行，后面的行都不换行，左对齐右侧用下划线或空格补齐。
                if (!fullLine && length % maxLength == 0)
                {
                    // The chunk is closed at the multiple and the width count carries on, so later
                    // cuts stay on the same grid of multiples.
                    lstrst.Add(strFlag);
                    strFlag = "";
                }
            }
            if (!string.IsNullOrEmpty(strFlag))
            {
                lstrst.Add(strFlag);
            }
            // Item1 here is the full width of the whole string, not of the last chunk.
            return new Tuple<int, List<string>>(length, lstrst);
        }

        /// <summary>
        /// 合并LineTemplate模板
        /// </summary>
        /// <param name="left">左边</param>
        /// <param name="right">右边</param>
        /// <param name="args"></param>
        /// <returns></returns>
        public List<string> MergeLineTemplate(LineTemplate left, LineTemplate right, List<VariableValue> args, EscPosCommand command)
        {
            // args must not be null. The callers in this class replace a null list with an empty
            // one before calling.
            List<Dictionary<string, string>> datas = new List<Dictionary<string, string>>();
            if (args.Exists(x => x.Key == left.DataSourceKey))
            {
                VariableValue val = args.FindLast(x => x.Key == left.DataSourceKey);
                if (val.DataType == DataType.List)
                {
                    datas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                }
                else
                {
                    var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                    datas.Add(item);
                }
            }
            // Left and right each look up their own data source. The left side is rendered within
            // left.Length columns and the right within right.Length columns.
            List<string> leftstr = ReplaceArgsEx(left.Content, datas, left.Length, left.AlignStyle, left.FontStyle, left.LineStyle);
            Dictionary<int, string> regArgsLeft = new Dictionary<int, string>();
            for (int i = 0; i < leftstr.Count; i++)
            {
                regArgsLeft.Add(i, leftstr[i]);
            }

            // The data list is rebuilt for the right side, so its lookup does not depend on the
            // left side's data.
            datas = new List<Dictionary<string, string>>();
            if (args.Exists(x => x.Key == right.DataSourceKey))
            {
                VariableValue val = args.FindLast(x => x.Key == right.DataSourceKey);
                if (val.DataType == DataType.List)
                {
                    datas = JSON.Deserialize<List<Dictionary<string, string>>>(val.Value.ToString());
                }
                else
                {
                    var item = JSON.Deserialize<Dictionary<string, string>>(val.Value.ToString());
                    datas.Add(item);
                }
            }
            // Each right line is padded to right.Length by ReplaceArgs, with the right template's
            // own fill style.
            List<string> rightstr = ReplaceArgsEx(right.Content, datas, right.Length, right.AlignStyle, right.FontStyle, right.LineStyle);
            Dictionary<int, string> regArgsRight = new Dictionary<int, string>();
            for (int i = 0; i < rightstr.Count; i++)
            {
                regArgsRight.Add(i, rightstr[i]);
            }

            // Once the padding below is done, both lists have the same length, so leftstr[i] and
            // rightstr[i] share one printed line.
            List<string> strList = new List<string>();
            // The shorter side is padded with blank lines at the top, so both columns end on the
            // same printed line. Example: 3 left lines with 1 right line puts the right text on
            // the third line.
            int leftCount = leftstr.Count - rightstr.Count;
            if (leftCount > 0)
            {
                for (int i = 0; i < leftCount; i++)
                {
                    rightstr.Insert(0, "");
                }
            }
            else
            {
                for (int i = 0; i < Math.Abs(leftCount); i++)
                {
                    leftstr.Insert(0, "");
                }
            }

            // The loop runs over leftstr.Count, which equals rightstr.Count once the top padding
            // has been inserted.
            for (int i = 0; i < leftstr.Count; i++)
            {
                StringBuilder sb = new StringBuilder();
                #region 样式
                // Only the left template's font style is emitted for the merged line. The right
                // part prints in the same style.
                sb.Append(ParseFontStyle(left.FontStyle, command));
                // The left text comes first and is padded to left.Length, so the right text starts
                // at that column.
                sb.Append(leftstr[i]);
                sb.Append(rightstr[i]);
                #endregion
                strList.Add(sb.ToString());
            }
            return strList;
        }

        /// <summary>
        /// 替换传入的参数( 返回多行)
        /// </summary>
        /// <param name="content">需要替换的内容</param>
        /// <param name="maxLength">最大长度</param>
        /// <param name="args">参数列表</param>
        /// <returns>替换参数后的内容</returns>
        public List<string> ReplaceArgsEx(string content, List<Dictionary<string, string>> args, int maxLength, AlignStyle alignStyle,
            FontStyle fontStyle, LineStyle lineStyle)
        {
            List<string> newlist = new List<string>();
            // An empty data list gets one empty dictionary, which adds to the caller's list, so
            // the content is rendered once with no substitution.
            if (!args.Any())
            {
                args.Add(new Dictionary<string, string>());
            }
            // Each data row is rendered on its own with maxLength as the width, so several rows
            // stack up as separate lines.
            foreach (var item in args)
            {
                // ReplaceArgs pads each chunk to maxLength, so every line in the list has the same
                // width unless a chunk ran over.
                string newVal = ReplaceArgs(content, item, maxLength, alignStyle, fontStyle, lineStyle);
                if (newVal.Contains(System.Environment.NewLine))
                {
                    // Multi-line results are split into separate entries. Empty lines are dropped
                    // by RemoveEmptyEntries.
                    string[] tmp = newVal.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    newlist.AddRange(tmp);
                }
                else
                {
                    //默认字母
                    string lineType = ParseLineType(lineStyle);
                    if (string.IsNullOrEmpty(newVal))
                    {
                        // This fill runs only when ReplaceArgs returned an empty string. It pads
                        // to maxLength chars regardless of font width.
                        newVal = "".PadLeft(maxLength, Convert.ToChar(lineType));
                    }
                    // A single-line result is added as it is, padding included.
                    newlist.Add(newVal);
                }
            }
            return newlist;
        }

        /// <summary>
        /// 替换传入的参数
        /// </summary>
        /// <param name="content">需要替换的内容</param>
        /// <param name="maxLength">最大长度</param>
        /// <param name="args">参数列表</param>
        /// <returns>替换参数后的内容</returns>
        public string ReplaceArgs(string content, Dictionary<string, string> args, int maxLength, AlignStyle alignStyle, FontStyle fontStyle, LineStyle lineStyle)
        {
            // Null data means no substitution. This is how grid headers render column names as
            // plain text.
            if (args == null)
            {
                args = new Dictionary<string, string>();
            }
            foreach (var kvp in args)
            {
                // Example: key "name" with value "Tom" turns "Name: name" into "Tom: Tom", because
                // matching ignores case and replaces every occurrence. "$" in a value is read as a
                // substitution token.
                Regex regex = new Regex(kvp.Key, RegexOptions.IgnoreCase);
                if (kvp.Value != null)
                {
                    content = regex.Replace(content, kvp.Value.ToString());
                }
            }
            // The content is cut into chunks at least maxLength columns wide. Each chunk is padded
            // on its own, and the chunks are joined again with Environment.NewLine.
            var result = GetPrintStringLength(content, maxLength, fontStyle);
            int length = result.Item1;
            List<string> lststring = result.Item2;

            string newVal = string.Empty;
            for (int i = 0; i < lststring.Count; i++)
            {
                string item = lststring[i];
                // A chunk can end one column past maxLength when its last character is 2 wide. Its
                // space is then negative and clamped to 0, so it gets no padding.
                int length1 = GetPrintStringLength(item, fontStyle);
                int times = 0;

                switch (fontStyle)
                {
                    case FontStyle.正常字体:
                    case FontStyle.倍高字体: times = 2; break;
                    case FontStyle.倍宽字体:
                    case FontStyle.倍宽倍高: times = 4; break;
                    default: times = 2; break;
                }

                int space = 0;
                // The fill character comes from lineStyle. The grid and the substituted labels
                // pass the no-fill style, which gives spaces.
                string lineType = ParseLineType(lineStyle);
                switch (alignStyle)
                {
                    case AlignStyle.居左:
                        // times is 2 for single width and 4 for double width, so this yields the
                        // number of pad characters. Each pad is 2 columns when the font is double
                        // width. Example: maxLength 32 with item width 12 gives 20 pads; a
                        // double-width item of width 4 gives (32-4)*2/4 = 14 pads.
                        space = (maxLength - length1) * 2 / times;
                        newVal += (item + "".PadRight(space < 0 ? 0 : space, Convert.ToChar(lineType)));
                        break;
                    case AlignStyle.居中:
                        // Centering pads both sides with half the free width, rounded down.
                        // Example: maxLength 32 with item width 12 in single width gives 10 on
                        // each side. In double width, (32-4)/4 = 7 pads per side.
                        space = (maxLength - length1) / times;
                        newVal += "".PadLeft(space < 0 ? 0 : space, Convert.ToChar(lineType)) + item + "".PadRight(space < 0 ? 0 : space, Convert.ToChar(lineType));
                        break;
                    case AlignStyle.居右:
                        // Right alignment puts the same pad count as left alignment before the
                        // text.
                        space = (maxLength - length1) * 2 / times;
                        newVal += "".PadLeft(space < 0 ? 0 : space, Convert.ToChar(lineType)) + item;
                        break;
                }
                // No newline follows the last chunk, so a result with one chunk has no line break
                // at all.
                if ((i + 1) != lststring.Count)
                {
                    newVal += System.Environment.NewLine;
                }
            }

            // This runs only when the content was empty after substitution, because any character
            // produces at least one chunk.
            if (string.IsNullOrEmpty(newVal))
            {
                int itimes = 0;
                switch (fontStyle)
                {
                    case FontStyle.正常字体:
                    case FontStyle.倍高字体: itimes = 2; break;
                    case FontStyle.倍宽字体:
                    case FontStyle.倍宽倍高: itimes = 4; break;
                    default: itimes = 2; break;
                }
                //默认字母
                string lineType = ParseLineType(lineStyle);
                // An empty result becomes a full line of the fill character: maxLength chars in
                // single width, half as many in double width. With no line style, this is a line
                // of spaces.
                newVal = "".PadRight(maxLength * 2 / itimes, Convert.ToChar(lineType));
            }
            return newVal;
        }

        /// <summary>
        /// Width of a string in printer columns, counted as the splitters do but without cutting.
        /// "A中" is 3 columns in normal or double-height font and 6 in double width.
        /// </summary>
        private static int GetPrintStringLength(string str, FontStyle fontStyle)
        {
            int length = 0;
            string pattern = @"^[\u0391-\uFFE5]+$";//全是汉字
            // Each character is tested on its own against the pattern, so a mixed string is summed
            // character by character.
            for (int i = 0; i < str.Length; i++)
            {
                string tempStr = str[i].ToString();
                // The pattern is anchored to a single character here, so it matches exactly when
                // that character lies in the wide range.
                if (Regex.IsMatch(tempStr, pattern))
                {
                    switch (fontStyle)
                    {
                        case FontStyle.正常字体:
                        case FontStyle.倍高字体: length += 2; break;
                        case FontStyle.倍宽字体:
                        case FontStyle.倍宽倍高: length += 4; break;
                        default: length += 2; break;
                    }
                }
                else
                {
                    switch (fontStyle)
                    {
                        case FontStyle.正常字体:
                        case FontStyle.倍高字体: length += 1; break;
                        case FontStyle.倍宽字体:
                        case FontStyle.倍宽倍高: length += 2; break;
                        default: length += 1; break;
                    }
                }
            }
            return length;
        }

        /// <summary>
        /// Splitter used by the plain ReplaceArgs. It cuts once the running width reaches maxLength
        /// and then restarts the count. With maxLength 8 in normal font, "ABCDEFGHIJ" becomes
        /// "ABCDEFGH" and "IJ". With maxLength 0, every character becomes its own chunk.
        /// </summary>
        private Tuple<int, List<string>> GetPrintStringLength(string str, int maxLength, FontStyle fontStyle)
        {
            int length = 0;
            List<string> lstrst = new List<string>();
            string strFlag = string.Empty;
            string pattern = @"^[\u0391-\uFFE5]+$";//全是汉字
            for (int i = 0; i < str.Length; i++)
            {
                string tempStr = str[i].ToString();
                if (Regex.IsMatch(tempStr, pattern))
                {
                    switch (fontStyle)
                    {
                        case FontStyle.正常字体:
                        case FontStyle.倍高字体: length += 2; break;
                        case FontStyle.倍宽字体:
                        case FontStyle.倍宽倍高: length += 4; break;
                        default: length += 2; break;
                    }
                }
                else
                {
                    switch (fontStyle)
                    {
                        case FontStyle.正常字体:
                        case FontStyle.倍高字体: length += 1; break;
                        case FontStyle.倍宽字体:
                        case FontStyle.倍宽倍高: length += 2; break;
                        default: length += 1; break;
                    }
                }
                strFlag += tempStr;
                //第一行换行，后面的行都不换行，左对齐右侧用下划线或空格补齐。
                if (length >= maxLength)
                {
                    // Closing the chunk at or past maxLength means a 2-wide character at the
                    // boundary stays whole in the earlier chunk.
                    lstrst.Add(strFlag);
                    strFlag = "";
                    length = 0;
                }
            }
            // A final partial chunk is kept. An empty input gives an empty list.
            if (!string.IsNullOrEmpty(strFlag))
            {
                lstrst.Add(strFlag);
            }
            // Item1 is the width of the last chunk only, because the counter is reset after each
            // cut.
            return new Tuple<int, List<string>>(length, lstrst);
        }

        /// <summary>
        /// 参数转换成条码内容
        /// </summary>
        /// <param name="content">原始内容</param>
        /// <returns>条码内容</returns>
        private Tuple<int, string> ParseNumber2Code(string content)
        {
            // Builds the Code128 data for a digit string. An odd leading digit is sent in code set
            // B, and the rest go in code set C as one byte per digit pair. The returned count is
            // the byte length the barcode command needs. A value that is not all digits is sent
            // whole in code set B.
            if (content.Length > 0 && !IsNumber(content))
            {
                // Example: "AB12" gives "{BAB12" with count 4 + 2 = 6. The count uses GBK bytes,
                // so a 2-byte character adds 2.
                return new Tuple<int, string>(System.Text.Encoding.GetEncoding("GBK").GetByteCount(content) + 2, "{B" + content);
            }
            // index holds the exact byte count of everything appended to tmp.
            StringBuilder tmp = new StringBuilder();
            int index = 0;
            // An empty string skips all the steps and returns count 0 with empty data.
            if (content.Length > 0)
            {
                // Code set C needs an even number of digits, so an odd-length value peels off its
                // first digit. For example, "12345" becomes "{B1" (3 bytes), then "{C" (2 bytes),
                // then the bytes 23 and 45, for a count of 7.
                if (content.Length % 2 != 0)
                {
                    // The peeled digit goes out in code set B ahead of the pairs.
                    string first = content.Substring(0, 1);
                    content = content.Remove(0, 1);
                    tmp.Append("{B").Append(first);
                    index += 3;
                }
                // A single remaining digit, such as input "7", is sent only as "{B7" with count 3.
                // No "{C" switch is emitted for it.
                if (content.Length > 1)
                {
                    tmp.Append("{C");
                    index += 2;
                }
                List<byte> datas = new List<byte>();
                // Even-length example: "1234" gives "{C" followed by the bytes 12 and 34, for a
                // count of 4.
                while (content.Length > 1)
                {
                    // Pairs are taken from the front, so the digit order of the value is kept.
                    string second_four = content.Substring(0, 2);
                    content = content.Remove(0, 2);
                    // Each pair "00".."99" becomes one byte of value 0 to 99. The input must
                    // already be all digits, or Convert.ToByte throws. The callers check IsNumber
                    // first.
                    datas.Add(Convert.ToByte(second_four));
                    index += 1;
                }
                // The pair values are all below 0x80, so GBK decoding maps each byte to one char.
                // The bytes survive as characters in the returned string.
                tmp.Append(Encoding.GetEncoding("GBK").GetString(datas.ToArray()));
            }
            // Item1 goes into the barcode command's length placeholder, and Item2 is the data
            // appended right after that command.
            return new Tuple<int, string>(index, tmp.ToString());
        }

        /// <summary>
        /// 转换指令
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private string ParseEscPosCommand(string command)
        {
            // The command text is a comma-separated list of decimal byte values; for example,
            // "27,64" becomes two chars. Blank items are skipped, and an empty text gives an empty
            // string. A non-number throws FormatException, and a value over 255 throws
            // OverflowException.
            var datas = command.Split(',');
            // Example: "29, 86 ,1" gives three characters, because each item is trimmed. Empty
            // items such as those in ",," add nothing.
            List<byte> bytes = new List<byte>();
            foreach (var item in datas)
            {
                if (!string.IsNullOrEmpty(item.Trim()))
                {
                    // Each item must be a decimal number from 0 to 255, as Convert.ToByte
                    // requires.
                    bytes.Add(Convert.ToByte(item.Trim()));
                }
            }
            // GBK is available on .NET only after a code-pages encoding provider is registered.
            // Without it, GetEncoding throws.
            return Encoding.GetEncoding("GBK").GetString(bytes.ToArray());
        }

        /// <summary>
        /// 转换线条类型
        /// </summary>
        /// <param name="lineStyle"></param>
        /// <returns></returns>
        private string ParseLineType(LineStyle lineStyle)
        {
            // Unlisted styles fall back to a space. Callers pass this single character to
            // Convert.ToChar.
            string lineType = " ";
            switch (lineStyle)
            {
                case LineStyle.不填充: lineType = " "; break;
                case LineStyle.中划线: lineType = "-"; break;
                case LineStyle.双划线: lineType = "="; break;
                case LineStyle.井号线: lineType = "#"; break;
                case LineStyle.加号线: lineType = "+"; break;
                case LineStyle.星号线: lineType = "*"; break;
                case LineStyle.下划线: lineType = "_"; break;
            }
            // Callers use the returned character both for padding and for separator lines of
            // MaxLength characters.
            return lineType;
        }

        /// <summary>
        /// 转换字体样式
        /// </summary>
        /// <param name="fontStyle"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        private string ParseFontStyle(FontStyle fontStyle, EscPosCommand command)
        {
            // Any style not listed below gets the normal-font command.
            string content = ParseEscPosCommand(command.NormalCommand);
            // The normal command is always decoded first, so a malformed NormalCommand throws even
            // when another style is requested. With the blank commands of the text variants, every
            // style gives an empty string.
            switch (fontStyle)
            {
                case FontStyle.正常字体: content = ParseEscPosCommand(command.NormalCommand); break;
                case FontStyle.倍宽字体: content = ParseEscPosCommand(command.DoubleWidthCommand); break;
                case FontStyle.倍高字体: content = ParseEscPosCommand(command.DoubleHeightCommand); break;
                case FontStyle.倍宽倍高: content = ParseEscPosCommand(command.DoubleWidthHeightCommand); break;
            }
            // The string holds only the decoded command characters, with no line break.
            return content;
        }
    }
}
