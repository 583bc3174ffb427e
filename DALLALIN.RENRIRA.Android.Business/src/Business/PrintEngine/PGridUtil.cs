/*
 * Turns a list of print item templates and their values into a PGrid of rows and cells for
 * printing. GetPrintGrid calls StartEditRow, then AddPrtItem for each template/value pair, then
 * EndEditRow. AddPrtItem drops empty items unless the template asks for them. It formats each
 * value with GetPrtItemValue into one or more fixed-width strings and hands them to
 * CreatePrintRowAndCell, which appends cells to the pending rows in _currentRows. A template with
 * NewLine set moves those pending rows into the grid. _currentRows is shared across these calls,
 * so StartEditRow must run before AddPrtItem, and EndEditRow flushes whatever is still pending.
 */
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    public class PGridUtil
    {
        /// <summary>
        /// Marker prefix for escape-command text: GetPrtItemValue prepends it for PrintEsc items,
        /// and PRow.AddCell checks for it to give the cell the PrintEsc type.
        /// </summary>
        public const string ESCCODEFLAG = "ESC_Code:";

        /// <summary>
        /// Builds a continuation row with the same cells, fonts and widths as the given row but
        /// blank text, so a wrapped item's extra lines keep the other columns aligned.
        /// </summary>
        protected PRow CopyPrintRowStyle(PRow prtRow)
        {
            //克隆一个行实例
            PRow prtRowClone = prtRow.DeepCloneByEmit();
            // Each cell's text becomes an empty string left-padded to that cell's Bn, so the cell
            // keeps its width with nothing printed in it.
            prtRowClone.Cl.ForEach(cell =>
            {
                string padChars = "";
                int byteLen = cell.Bn;
                cell.Txt = StringExpand.PadBLeft(padChars, byteLen, ' ');
            });
            return prtRowClone;
        }
        /// <summary>
        /// 获取打印表格
        /// </summary>
        /// <returns></returns>
        public PGrid GetPrintGrid(List<PrintItemTemplate> listPrintItem, List<object> listValue)
        {
            // listValue is read by the same index as listPrintItem, so it needs at least as many
            // entries. A shorter list throws at the indexer, outside AddPrtItem's try block.
            PGrid prtGrid = new PGrid();
            //启动编辑某行状态
            this.StartEditRow();
            for (int i = 0; i < listPrintItem.Count; i++)
            {
                PrintItemTemplate detailInfo = listPrintItem[i];
                AddPrtItem(prtGrid, detailInfo, listValue[i]);
            }
            //关闭编辑某行状态
            this.EndEditRow(prtGrid);
            return prtGrid;
        }

        /// <summary>
        /// 获取打印项值信息
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="title"></param>
        /// <param name="dataFormat"></param>
        /// <param name="prefix"></param>
        /// <param name="suffix"></param>
        /// <param name="byteLen"></param>
        /// <param name="fontSize"></param>
        /// <param name="align"></param>
        /// <param name="overCut"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public List<string> GetPrtItemValue(PrintItemType dataType, string title, string dataFormat, string prefix, string suffix, int byteLen, PrintItemFontSize fontSize, PrintItemAlign align, PrintItemCutType overCut, object value)
        {
            // Returns one string per printed line. Barcode, QrCode and PrintEsc items return a
            // single raw string. Every other type gets the title, prefix and suffix, then is cut
            // to the width and aligned; only the last line is padded.
            List<string> prtValueList = new List<string>();

            string prtPItemValue = string.Empty;
            // A non-blank title is followed by a colon, for example "Total:". The Spacing
            // alignment later splits on that colon.
            if (!string.IsNullOrWhiteSpace(title))
            {
                prtPItemValue += title + ':';
            }
            string itemValueStr = string.Empty;
            switch (dataType)
            {
                case PrintItemType.Text:
                    itemValueStr = value == null ? "" : value.ToString();
                    break;
                case PrintItemType.Number:
                    // A null number is formatted as zero instead of being dropped.
                    if (value == null) { value = 0; }
                    if (value.ToString() == "--")
                    {
                        itemValueStr = value.ToString();
                    }
                    else
                    {
                        if (value.TryToDecimal() == decimal.MinValue)
                        {
                            itemValueStr = "-";
                        }
                        // With no format, numbers use "#,##0.00", so 1234.5 prints as "1,234.50".
                        if (string.IsNullOrWhiteSpace(dataFormat))
                        {
                            dataFormat = "#,##0.00";
                        }
                        itemValueStr = string.Format("{0:" + dataFormat + "}", value);
                        if (string.IsNullOrEmpty(itemValueStr)) { itemValueStr = "0"; }
                        // A custom format such as "#.00" renders zero as ".00"; this turns it into
                        // "0.00".
                        if (itemValueStr.Equals(".00")) { itemValueStr = "0.00"; }
                    }

                    break;
                case PrintItemType.DateTime:
                    if (string.IsNullOrWhiteSpace(dataFormat))
                    {
                        dataFormat = "yyyy-MM-dd HH:mm:ss";
                    }
                    // Null values, or values that TryToDateTime turns into DateTime.MinValue or
                    // earlier, print as an empty value rather than a formatted date.
                    if (value == null || DateTime.Compare(value.TryToDateTime(DateTime.MinValue), DateTime.MinValue) <= 0)
                    {
                        itemValueStr = "";
                    }
                    else
                    {
                        itemValueStr = string.Format("{0:" + dataFormat + "}", value);
                    }
                    break;
                case PrintItemType.SplitLineType:
                    itemValueStr = value == null ? "" : value.ToString();
                    break;
                case PrintItemType.Image:
                    itemValueStr = string.Empty;
                    break;
                // Barcode and QR values leave early, so title, prefix, suffix, cutting and
                // alignment never apply to them.
                case PrintItemType.Barcode:
                    itemValueStr = value == null ? "" : value.ToString();
                    prtValueList.Add(itemValueStr);
                    return prtValueList;
                case PrintItemType.QrCode:
                    itemValueStr = value == null ? "" : value.ToString();
                    prtValueList.Add(itemValueStr);
                    return prtValueList;
                // The value must be non-null here, since ToString is called on it directly.
                case PrintItemType.PrintEsc:
                    itemValueStr = ESCCODEFLAG + value.ToString();
                    prtValueList.Add(itemValueStr);
                    return prtValueList;
                default:
                    break;
            }

            // Prefix and suffix are added only when there is a value, so an empty value prints
            // just the title, or nothing.
            if (!string.IsNullOrEmpty(itemValueStr))
            {
                prtPItemValue += prefix + itemValueStr + suffix;
            }

            // The byte budget is divided by the horizontal scale of the font, so wider characters
            // still fit the item's width. Integer division applies: width 32 gives 16 at double
            // width and 10 at triple width.
            switch (fontSize)
            {
                case PrintItemFontSize.DoubleWidth:
                case PrintItemFontSize.DoubleHeightWidth:
                    byteLen = byteLen / 2;
                    break;
                case PrintItemFontSize.ThreeWidth:
                case PrintItemFontSize.ThreeHeightWidth:
                    byteLen = byteLen / 3;
                    break;
                case PrintItemFontSize.FourHeightWidth:
                    byteLen = byteLen / 4;
                    break;
                case PrintItemFontSize.Normal:
                case PrintItemFontSize.DoubleHeight:
                default:
                    break;
            }
            //橫向超出部分處理
            switch (overCut)
            {
                // Overflow handling: every mode except ChangeLine yields exactly one string cut or
                // filled to byteLen by StringExpand.
                case PrintItemCutType.CutLeft:
                    prtValueList.Add(StringExpand.CutBLeftString(prtPItemValue, byteLen));
                    break;
                case PrintItemCutType.CutRight:
                    prtValueList.Add(StringExpand.CutBRightString(prtPItemValue, byteLen));
                    break;
                case PrintItemCutType.ChangeLine:
                    // The text is split on CR and LF first, so each source line is wrapped on its
                    // own and may add several strings.
                    string[] values = prtPItemValue.Split('\r', '\n');
                    foreach (var item in values)
                    {
                        prtValueList.AddRange(StringExpand.CutBRightStringArray(item, byteLen));
                    }
                    break;
                case PrintItemCutType.ShowOmit:
                    prtValueList.Add(StringExpand.FillRightOmit(prtPItemValue, byteLen));
                    break;
                default:
                    prtValueList.Add(StringExpand.CutBRightString(prtPItemValue, byteLen));
                    break;
            }

            char padBlCharater = ' ';
            char padBrCharater = ' ';
            // Only the last string of the list is aligned and padded; earlier wrapped lines stay
            // as the cut produced them.
            string curValue = prtValueList[prtValueList.Count - 1];
            switch (align)
            {
                case PrintItemAlign.Left:
                    curValue = StringExpand.PadBRight(curValue, byteLen, padBrCharater);
                    break;
                case PrintItemAlign.Center:
                    curValue = StringExpand.PadBSide(curValue, byteLen, padBrCharater);
                    break;
                case PrintItemAlign.Right:
                    curValue = StringExpand.PadBLeft(curValue, byteLen, padBlCharater);
                    break;
                case PrintItemAlign.Spacing:
                    // Spacing splits at the first colon only; any text after it, including further
                    // colons, stays in the value.
                    string[] vals = curValue.Split(new[] { ':' }, 2);
                    if (vals.Length > 1)
                    {
                        vals[0] = vals[0] + ":";
                        // The label keeps its colon and is right-padded to byteLen minus half of
                        // GetStringLen of the whole text, then the value follows. Text without a
                        // colon is left unpadded.
                        curValue = StringExpand.PadBRight(vals[0].ToString(), byteLen - StringExtend.GetStringLen(curValue) / 2, padBrCharater) + vals[1];
                    }
                    break;
                default:
                    curValue = StringExpand.PadBRight(curValue, byteLen, padBrCharater);
                    break;
            }
            // The aligned string replaces the last entry in place, so callers get the full list
            // with only its final line padded.
            prtValueList[prtValueList.Count - 1] = curValue;
            return prtValueList;
        }
        /// <summary>
        /// Uses the template's Width as the byte length and its ValueFormat as the format string.
        /// </summary>
        public List<string> GetPrtItemValue(PrintItemTemplate item, object value)
        {
            return GetPrtItemValue(item.ItemType, item.Title, item.ValueFormat, item.Prefix, item.Suffix, item.Width, item.FontSize, item.Align, item.CutType, value);
        }

        #region 修改表格行信息
        //缓存添加表格行值临时行
        private List<PRow> _currentRows { get; set; } = null;
        /// <summary>
        /// 启动编辑某行
        /// </summary>
        public void StartEditRow()
        {
            // Starts a fresh set of pending rows; _currentRows is null until this runs, so
            // AddPrtItem and EndEditRow depend on it.
            _currentRows = new List<PRow>();
        }
        /// <summary>
        /// 是否为空
        /// </summary>
        /// <param name="itemValue"></param>
        /// <param name="itemCode"></param>
        /// <param name="dataType"></param>
        /// <param name="picPath"></param>
        /// <returns></returns>
        public bool IsEmpty(object itemValue, string itemCode, PrintItemType dataType, string picPath)
        {
            // The Custom item code is never treated as empty, whatever its value.
            if (itemCode.Equals("Custom", StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }
            bool isEmpty = true;
            //默认打印项值为空
            switch (dataType)
            {
                case PrintItemType.Text:
                    isEmpty = (itemValue == null || string.IsNullOrWhiteSpace(itemValue.ToString()));
                    break;
                case PrintItemType.Number:

                    // For numbers the value must be non-null. "--" counts as present, and a value
                    // that TryToDecimal turns into zero counts as empty, so zero amounts are
                    // hidden unless IsPrintEmpty is set.
                    if (itemValue.ToString() == "--")
                    {
                        isEmpty = false;
                    }
                    else
                    {
                        isEmpty = itemValue.TryToDecimal() == decimal.Zero;
                    }
                    break;
                case PrintItemType.DateTime:
                    if (itemValue == null || DateTime.Compare(itemValue.TryToDateTime(DateTime.MinValue), DateTime.MinValue) <= 0)
                    {
                        isEmpty = true;
                    }
                    else
                    {
                        isEmpty = string.IsNullOrWhiteSpace(itemValue.ToString());
                    }
                    break;
                case PrintItemType.SplitLineType:
                    isEmpty = (itemValue == null || string.IsNullOrWhiteSpace(itemValue.ToString()));
                    break;
                case PrintItemType.Image:
                    //图片打印项以图片地址判断是否为空
                    isEmpty = string.IsNullOrWhiteSpace(picPath);
                    break;
                case PrintItemType.Barcode:
                    isEmpty = (itemValue == null || string.IsNullOrWhiteSpace(itemValue.ToString()));
                    break;
                case PrintItemType.QrCode:
                    isEmpty = (itemValue == null || string.IsNullOrWhiteSpace(itemValue.ToString()));
                    break;
            }
            // Types without a case here, such as PrintEsc, keep the default and count as empty.
            return isEmpty;
        }
        public bool IsEmpty(object itemValue, PrintItemTemplate detailInfo)
        {
            PrintItemType dataType = detailInfo.ItemType;
            string picPath = string.Empty;
            //默认打印项值为空
            if (dataType == PrintItemType.Image)
            {
                // For image items the value itself is used as the picture path, so emptiness
                // depends on that string.
                picPath = itemValue.ToString();
            }
            return IsEmpty(itemValue, detailInfo.ItemCode.ToString(), dataType, picPath);
        }
        /// <summary>
        /// 添加打印项值信息
        /// </summary>
        /// <param name="prtGrid"></param>
        /// <param name="detailInfo"></param>
        /// <param name="itemValue"></param>
        public void AddPrtItem(PGrid prtGrid, PrintItemTemplate detailInfo, object itemValue)
        {
            // The item type is captured before the try block so the finally block can restore it
            // even if formatting throws. A null template yields no captured type, and the null
            // dereference below is caught and logged.
            PrintItemType? itemType = detailInfo?.ItemType;
            try
            {
                //默认打印项值为空
                if (!detailInfo.IsPrintEmpty && IsEmpty(itemValue, detailInfo))
                {
                    // A skipped item that ends a line still flushes the pending rows with spacing
                    // 30, so hiding the last item of a line does not merge it with the next line.
                    if (detailInfo.NewLine == true)
                    {
                        _currentRows.ForEach((Action<PRow>)(row => row.Rs = 30));
                        prtGrid.Rl.AddRange(_currentRows);
                        _currentRows.Clear();
                    }
                    return;
                }
                if (IsPrintEsc(detailInfo))
                {
                    // This changes the shared template's type for this call only; the original
                    // type is restored when the call ends.
                    detailInfo.ItemType = PrintItemType.PrintEsc;
                }
                // Formatting reads the possibly switched ItemType, so a CutPaper item comes back
                // carrying the escape marker.
                List<string> listPrtValue = GetPrtItemValue(detailInfo, itemValue);

                string barCode = string.Empty;
                string qrCode = string.Empty;
                // Barcode cells get the raw value from GetPrtItemValue; QR cells take the value's
                // ToString. Both paths give the same text.
                if (detailInfo.ItemType == PrintItemType.Barcode)
                {
                    barCode = listPrtValue[0];
                }
                else if (detailInfo.ItemType == PrintItemType.QrCode)
                {
                    qrCode = itemValue.ToString();
                }

                string imgPath = string.Empty;
                if (detailInfo.ItemType == PrintItemType.Image)
                {
                    // Image items use the value as the picture path; their text from
                    // GetPrtItemValue is only the title and padding.
                    imgPath = itemValue.ToString();
                }
                // The template's Width serves as both the cell byte width Bn and the item width
                // Iw.
                CreatePrintRowAndCell(detailInfo.FontSize, detailInfo.FontColor, detailInfo.Width, detailInfo.Width, imgPath, detailInfo.Align, listPrtValue, barCode, qrCode);
                //只要有一个打印项是换行，换行行
                if (detailInfo.NewLine == true)
                {
                    // Rows are given spacing 30 and moved into the grid; pending rows are then
                    // cleared so the next item starts a new line.
                    int lineSpacing = 30;
                    _currentRows.ForEach((Action<PRow>)(row => row.Rs = lineSpacing));
                    prtGrid.Rl.AddRange(_currentRows);
                    _currentRows.Clear();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failing item is left out and the grid
                // build goes on with the next item.
                DALLALIN.RENRIRA.Android.Common.LogUtil.Error($"PGridUtil->AddPrtItem error", ex);
            }
            finally
            {
                if (itemType.HasValue)
                {
                    detailInfo.ItemType = itemType.Value;
                }
            }
        }

        /// <summary>
        /// 判断是否为切纸指令打印项
        /// </summary>
        /// <param name="detailInfo"></param>
        /// <returns></returns>
        private bool IsPrintEsc(PrintItemTemplate detailInfo)
        {
            // Only the CutPaper item code is treated as an escape command.
            if (detailInfo.ItemCode.ToString() == "CutPaper")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 创建表格行和单元
        /// </summary>
        /// <param name="fontSize"></param>
        /// <param name="fontColor"></param>
        /// <param name="byteWidth"></param>
        /// <param name="itemWidth"></param>
        /// <param name="picPath"></param>
        /// <param name="itemAlign"></param>
        /// <param name="listValue"></param>
        /// <param name="barCode"></param>
        /// <param name="qrCode"></param>
        /// <returns></returns>
        private void CreatePrintRowAndCell(PrintItemFontSize fontSize, PrintItemFontColor fontColor, int byteWidth, int itemWidth, string picPath, PrintItemAlign itemAlign, List<string> listValue, string barCode = "", string qrCode = "")
        {
            //无行时需创建行
            if (_currentRows.Count == 0)
            {
                _currentRows.Add(new PRow());
            }
            string valueItem = string.Empty;
            for (int i = 0; i < listValue.Count; i++)
            {
                valueItem = listValue[i];
                if (i == 0)
                {
                    // valueItem and picPath are cleared inside the lambda after the first row,
                    // which is what leaves the other rows blank.
                    _currentRows.ForEach((Action<PRow>)((r) =>
                    {
                        r.AddCell(valueItem, fontSize, fontColor, byteWidth, itemWidth, (int)itemAlign, picPath, barCode, qrCode);
                        valueItem = string.Empty;
                        picPath = string.Empty;
                    }));
                }
                else
                {
                    // Rows are added one at a time as i grows, so row i always exists before its
                    // last cell is written.
                    if (_currentRows.Count <= i) { _currentRows.Add(this.CopyPrintRowStyle(_currentRows[0])); }
                    _currentRows[i].Cl[_currentRows[i].Cl.Count - 1].Txt = valueItem;
                }
            }
        }
        /// <summary>
        /// 关闭编辑某行
        /// </summary>
        public void EndEditRow(PGrid prtGrid)
        {
            // Rows flushed here keep whatever spacing they already have, because Rs is not set to
            // 30 as it is in AddPrtItem.
            if (this._currentRows.Count > 0)
            {
                prtGrid.Rl.AddRange(_currentRows);
                this._currentRows.Clear();
            }
        }
        #endregion
    }

    [Serializable]
    public class PGrid
    {
        public List<PRow> Rl
        {
            get { return rows; }
            set { rows = value; }
        }

        public bool Deepen
        {
            get { return deepen; }
            set { deepen = value; }
        }
        protected List<PRow> rows = new List<PRow>();

        private bool deepen = true;

    }

    /// <summary>
    /// 表格的行的信息
    /// </summary>
    [Serializable]
    public class PRow
    {
        /// <summary>
        /// Row spacing; the getter returns 30 for any stored value below 10, so 0 or 5 both read
        /// back as 30.
        /// </summary>
        private int rs = 30;
        public int Rs
        {
            get { return rs < 10 ? 30 : rs; }
            set { rs = value; }
        }

        private List<PCell> cells = new List<PCell>();
        public List<PCell> Cl
        {
            get { return cells; }
            set { cells = value; }
        }
        /// <summary>
        /// 添加一个单元格的信息值
        /// </summary>
        /// <param name="text">单元格的值</param>
        public void AddCell(string text, PrintItemFontSize FontSize, PrintItemFontColor fontColor, int byteNum, int horizontalAlign)
        {
            // Adds a plain text cell with no image; Iw is left at zero.
            Cl.Add(new PCell()
            {
                Txt = text,
                Fst = FontSize,
                Fc = fontColor,
                Bn = byteNum,
                Img = string.Empty,
                Hl = (PrintItemAlign)horizontalAlign,
                CellType = PCellType.Text
            });
        }
        public void AddCell(string text, PrintItemFontSize FontSize, PrintItemFontColor fontColor, int byteNum, int itemWidth, int horizontalAlign, string imgPath, string barCode, string qrCode)
        {
            // The cell type is chosen in order: image path, then barcode, then QR code, then an
            // escape-marker prefix on the text, otherwise plain text.
            PCellType cellType = PCellType.Text;
            if (!string.IsNullOrWhiteSpace(imgPath))
            {
                cellType = PCellType.Image;
            }
            else if (!string.IsNullOrWhiteSpace(barCode))
            {
                cellType = PCellType.BarCode;
            }
            else if (!string.IsNullOrWhiteSpace(qrCode))
            {
                cellType = PCellType.QRCode;
            }
            else if (!string.IsNullOrWhiteSpace(text) && text.StartsWith(PGridUtil.ESCCODEFLAG)) //处理指令打印项
            {
                cellType = PCellType.PrintEsc;
            }
            Cl.Add(new PCell()
            {
                Txt = text,
                Fst = FontSize,
                Fc = fontColor,
                Bn = byteNum,
                Iw = itemWidth,
                Img = imgPath,
                Barcode = barCode,
                QRCode = qrCode,
                Hl = (PrintItemAlign)horizontalAlign,
                CellType = cellType
            });
        }
        /// <summary>
        /// 清空该行的单元格
        /// </summary>
        public void ClearCell(PCell cell)
        {
            // Removes every cell in the row.
            this.Cl.Clear();
        }
    }

    /// <summary>
    /// 表格的单元信息
    /// </summary>
    [Serializable]
    public class PCell
    {
        private string _text = string.Empty;
        /// <summary>
        /// 要打印的值，为空时按字节数补齐
        /// </summary>
        public string Txt   //要打印的值
        {
            get
            {
                // Null or empty text is replaced by spaces padded to Bn and stored, so later reads
                // return the padding too.
                if (string.IsNullOrEmpty(_text))
                {
                    _text = StringExpand.PadBRight(_text, Bn, ' ');
                }
                return _text;
            }
            set { _text = value; }
        }
        /// <summary>
        /// 表格单元类型：文本/图片/二维码/条码
        /// </summary>
        public PCellType CellType
        {
            get;
            set;
        }
        public string Img { get; set; }
        public string Barcode
        {
            get; set;
        }
        public string BarcodeValue => Barcode;
        public string QRCode
        {
            get; set;
        }
        public PrintItemAlign Hl { get; set; }
        //打印项字体大小


        private decimal _fontSize = 9;
        public decimal Fs
        {
            get
            {
                // Point size follows Fst: 18, 28 or 36 for the double, triple and quadruple
                // height-and-width sizes, and 9 for every other size, including DoubleWidth and
                // DoubleHeight.
                if (Fst == PrintItemFontSize.DoubleHeightWidth) { _fontSize = 18; }
                else if (Fst == PrintItemFontSize.ThreeHeightWidth) { _fontSize = 28; }
                else if (Fst == PrintItemFontSize.FourHeightWidth) { _fontSize = 36; }
                else { _fontSize = 9; }
                return _fontSize;
            }
        }
        public PrintItemFontSize Fst { get; set; } = PrintItemFontSize.Normal;

        private PrintItemFontColor _fontColor;
        public PrintItemFontColor Fc
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }
        public Microsoft.Maui.Graphics.Color GetFontColor()
        {
            Microsoft.Maui.Graphics.Color fontColor = Microsoft.Maui.Graphics.Colors.Black;
            // Only Red maps to red; every other colour value gives black.
            switch (_fontColor)
            {
                case PrintItemFontColor.Black:
                    fontColor = Microsoft.Maui.Graphics.Colors.Black;
                    break;
                case PrintItemFontColor.Red:
                    fontColor = Microsoft.Maui.Graphics.Colors.Red;
                    break;
            }
            return fontColor;
        }

        /// <summary>
        /// The cell's width in bytes, already divided for wide fonts by GetPrtItemValue; it is also
        /// the length that empty text is padded to.
        /// </summary>
        public int Bn { get; set; }
        //打印项宽度
        public int Iw { get; set; }

        public int GetCellTextBn()
        {
            // Multiplies the stored text's byte length by the font's horizontal scale, the reverse
            // of the division in GetPrtItemValue. For example, 5 bytes at ThreeWidth gives 15.
            // Empty text counts as written, not as padding.
            int textByteNum = _text.BLength();
            switch (Fst)
            {
                case PrintItemFontSize.DoubleWidth:
                case PrintItemFontSize.DoubleHeightWidth:
                    textByteNum = textByteNum * 2;
                    break;
                case PrintItemFontSize.ThreeWidth:
                case PrintItemFontSize.ThreeHeightWidth:
                    textByteNum = textByteNum * 3;
                    break;
                case PrintItemFontSize.FourHeightWidth:
                    textByteNum = textByteNum * 4;
                    break;
                case PrintItemFontSize.Normal:
                case PrintItemFontSize.DoubleHeight:
                default:
                    break;
            }
            return textByteNum;
        }
    }
}
