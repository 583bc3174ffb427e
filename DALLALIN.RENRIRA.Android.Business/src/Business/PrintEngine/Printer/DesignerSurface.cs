/*
 * Converts a saved designer layout into a PrinterTemplate. Parse walks the control list in order,
 * deserializes each control's Template string according to its ControlType, and appends one
 * RowTemplate for each control whose display condition passes. ParseCondition makes that decision
 * by looking up the condition variable in the runtime arguments for the control's data source. A
 * control is dropped only when that value reads "false" in any letter case. The numeric value of
 * PagerType serves as the full row length, two-column rows split it by percentage, and grid
 * controls are always emitted.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    /// <summary>
    /// 设计器参数
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DesignerSurface
    {
        /// <summary>
        /// 版本号
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public int Version { get; set; } = 1;

        /// <summary>
        /// 纸张类型
        /// </summary>
        [JsonProperty(PropertyName = "pager")]
        public PagerType PagerType { get; set; }

        /// <summary>
        /// 打印宽度
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        public int Width { get; set; }

        /// <summary>
        /// 数据源列表
        /// </summary>
        [JsonProperty(PropertyName = "dataSource")]
        public Dictionary<string, Dictionary<string, string>> DataSource { get; set; }

        /// <summary>
        /// 控件列表
        /// </summary>
        [JsonProperty(PropertyName = "controls")]
        public List<DesignerControls> DesignerControls { get; set; }

        /// <summary>
        /// 判断显示条件
        /// </summary>
        /// <returns></returns>
        public bool ParseCondition(VariableItem var, string dataSourceKey, List<VariableValue> args)
        {
            // The default is to show the control; every path that finds no usable value keeps
            // true.
            bool result = true;
            List<Dictionary<string, string>> dsList = new List<Dictionary<string, string>>();
            // With no argument for this data source, dsList stays empty and the condition below
            // cannot fail.
            if (args.Exists(x => x.Key == dataSourceKey))
            {
                // If several arguments share the key, the last one added wins.
                VariableValue vv = args.FindLast(x => x.Key == dataSourceKey);
                // A List value is read as many rows; any other type is read as a single row and
                // wrapped in a one-element list, so both shapes are searched the same way.
                if (vv.DataType == DataType.List)
                {
                    dsList = JSON.Deserialize<List<Dictionary<string, string>>>(vv.Value.ToString());
                }
                else
                {
                    Dictionary<string, string> dataSource = JSON.Deserialize<Dictionary<string, string>>(vv.Value.ToString());
                    dsList.Add(dataSource);
                }
            }
            // Exists looks across every row, and the value itself is read from the first row that contains it.
            if (var != null && dsList.Exists(x => x.ContainsKey(var.Value)))
            {
                // Looks the row up again with Find, because Exists only returned a boolean.
                string argValue = dsList.Find(x => x.ContainsKey(var.Value))[var.Value];
                // The comparison ignores case: "False" or "FALSE" also hide the control, while any
                // other value, including an empty string, leaves it shown.
                if ("false".Equals(argValue.ToLower()))
                {
                    result = false;
                }
            }
            // Example: var.Value "showTax" and a row {"showTax":"False"} return false; a var of
            // null, or a row set without "showTax", returns true.
            return result;
        }

        /// <summary>
        /// 转换为打印模板
        /// </summary>
        /// <returns></returns>
        public PrinterTemplate Parse(List<VariableValue> args)
        {
            // Rows are appended in the same order as DesignerControls, so the designer's list
            // order is the print order.
            PrinterTemplate template = new PrinterTemplate();
            template.PagerType = PagerType;
            // The numeric value of the paper type is used directly as the maximum row length, and
            // the full-width rows below reuse it as their Length.
            template.MaxLength = (int)PagerType;
            foreach (DesignerControls designer in DesignerControls)
            {
                ControlType ct = designer.ControlType;
                string str = designer.Template;
                // A ControlType with no case below adds no row and raises no error.
                switch (ct)
                {
                    case ControlType.单行模版:
                        #region 处理单行模版
                        // Only Item1 of the single-line template is used; the outer parameter
                        // supplies the font, alignment and line style.
                        R1Parameter r1Parameter = JSON.Deserialize<R1Parameter>(str);
                        R1Template r1Template = r1Parameter.Template.Item1;
                        // A failed condition drops the whole row, so nothing is printed for this
                        // control.
                        if (ParseCondition(r1Template.Condition, r1Template.DataSourceKey, args))
                        {
                            RowTemplate rowTemplate = new RowTemplate();
                            rowTemplate.RowFormat = RowFormat.Line;
                            LineTemplate lineTemplate = new LineTemplate();
                            lineTemplate.DataSourceKey = r1Template.DataSourceKey;
                            lineTemplate.FontStyle = r1Parameter.FontStyle;
                            lineTemplate.AlignStyle = r1Parameter.AlignStyle;
                            lineTemplate.LineStyle = r1Parameter.LineStyle;
                            lineTemplate.Length = (int)PagerType;
                            // The content is the five parts joined with no separators. For
                            // example, Prefix "A", Var1 "x", Middle "-", Var2 "y" and Suffix ""
                            // give "Ax-y". Var1 and Var2 must be present because their Value is
                            // read.
                            string vars = string.Format("{0}{1}{2}{3}{4}", r1Template.Prefix, r1Template.Var1.Value, r1Template.Middle, r1Template.Var2.Value, r1Template.Suffix);
                            lineTemplate.Content = vars;
                            rowTemplate.Template = JSON.Serialize(lineTemplate);
                            template.AddRow(rowTemplate);
                        }
                        #endregion
                        break;
                    case ControlType.两列模版:
                        #region 处理两列模版
                        // Both columns are checked separately, and the row is emitted if either
                        // one passes.
                        R2Parameter r2Parameter = JSON.Deserialize<R2Parameter>(str);
                        R2Template r2Template1 = r2Parameter.Template.Item1;
                        bool parse1 = ParseCondition(r2Template1.Condition, r2Template1.DataSourceKey, args);
                        R2Template r2Template2 = r2Parameter.Template.Item2;
                        bool parse2 = ParseCondition(r2Template2.Condition, r2Template2.DataSourceKey, args);
                        if (parse1 || parse2)
                        {
                            RowTemplate rowTemplate = new RowTemplate();
                            rowTemplate.RowFormat = RowFormat.Column;
                            List<LineTemplate> lineTemplates = new List<LineTemplate>();
                            LineTemplate lineTemplate = new LineTemplate();
                            lineTemplate.DataSourceKey = r2Template1.DataSourceKey;
                            lineTemplate.FontStyle = r2Parameter.FontStyle;
                            lineTemplate.AlignStyle = r2Template1.AlignStyle;
                            lineTemplate.LineStyle = r2Parameter.LineStyle;
                            // The first column's width is the row length times Percent divided by
                            // 100, and Convert.ToInt32 then rounds it half to even. For example,
                            // length 48 at 55% gives 26.4, which becomes 26.
                            int Length = Convert.ToInt32((decimal)(int)PagerType * r2Template1.Percent / 100m);
                            // The width is then cut down to a multiple of 4 for the double-width
                            // styles, or to a multiple of 2 otherwise. So 26 stays 26 with a
                            // normal font but becomes 24 with a double-width font.
                            switch (lineTemplate.FontStyle)
                            {
                                case FontStyle.倍宽字体:
                                case FontStyle.倍宽倍高:
                                    lineTemplate.Length = (Length / 4) * 4;
                                    break;
                                default:
                                    lineTemplate.Length = (Length / 2) * 2;
                                    break;
                            }
                            // Keeps the trimmed width so the second column can be given exactly
                            // what is left of the row.
                            Length = lineTemplate.Length;
                            string var1 = string.Format("{0}{1}{2}{3}{4}", r2Template1.Prefix, r2Template1.Var1.Value, r2Template1.Middle, r2Template1.Var2.Value, r2Template1.Suffix);
                            // A column whose condition failed still keeps its width with empty
                            // text, so the other column stays in its position.
                            lineTemplate.Content = parse1 ? var1 : "";
                            lineTemplates.Add(lineTemplate);

                            lineTemplate = new LineTemplate();
                            lineTemplate.DataSourceKey = r2Template2.DataSourceKey;
                            lineTemplate.FontStyle = r2Parameter.FontStyle;
                            lineTemplate.AlignStyle = r2Template2.AlignStyle;
                            lineTemplate.LineStyle = r2Parameter.LineStyle;
                            // The second column takes the rest of the row; with length 48 and a
                            // first column of 24, it gets 24, so the two always add up to the full
                            // length.
                            lineTemplate.Length = (int)PagerType - Length;
                            string var2 = string.Format("{0}{1}{2}{3}{4}", r2Template2.Prefix, r2Template2.Var1.Value, r2Template2.Middle, r2Template2.Var2.Value, r2Template2.Suffix);
                            lineTemplate.Content = parse2 ? var2 : "";
                            lineTemplates.Add(lineTemplate);

                            // A two-column row stores both column templates as one serialized
                            // list, with the first column before the second.
                            rowTemplate.Template = JSON.Serialize(lineTemplates);
                            template.AddRow(rowTemplate);
                        }
                        #endregion
                        break;
                    case ControlType.表格模版:
                        #region 处理表格模版
                        // Grid controls have no display condition and always produce a row. Font
                        // and line style come from the outer parameter, and the remaining flags
                        // come from its Template.
                        GridXParameter gridXParameter = JSON.Deserialize<GridXParameter>(str);
                        RowTemplate gridRowTemplate = new RowTemplate();
                        gridRowTemplate.RowFormat = RowFormat.Grid;
                        GridTemplate gridTemplate = new GridTemplate();
                        gridTemplate.DataSourceKey = gridXParameter.Template.DataSourceKey;
                        gridTemplate.ContainsTotalRow = gridXParameter.Template.ContainsTotalRow;
                        gridTemplate.AllowNewLine = gridXParameter.Template.AllowNewLine;
                        gridTemplate.OutputTotalRow = gridXParameter.Template.OutputTotalRow;
                        gridTemplate.FontStyle = gridXParameter.FontStyle;
                        gridTemplate.LineStyle = gridXParameter.LineStyle;
                        gridTemplate.NotAllowEmpty = gridXParameter.Template.NotAllowEmpty;
                        gridTemplate.NotAllowHeader = gridXParameter.Template.NotAllowHeader;
                        gridTemplate.HeaderFontStyle = gridXParameter.Template.HeaderFontStyle;
                        gridTemplate.HeaderOneRow = gridXParameter.Template.HeaderOneRow;
                        // Columns are added in list order, not in the order of their Index values.
                        foreach (var col in gridXParameter.Template.Columns)
                        {
                            // Each column's Index must exist in RowTemplates; if it does not, the
                            // dictionary indexer throws and Parse stops.
                            var gridRow = gridXParameter.Template.RowTemplates[col.Index];
                            // The column pairs its own name, alignment, length and RowSeq with the
                            // cell content taken from the matching row template.
                            gridTemplate.AddColumn(new ColumnTempate(col.Name, col.AlignStyle, gridRow.Content, col.Length, col.RowSeq));
                        }
                        gridRowTemplate.Template = JSON.Serialize(gridTemplate);
                        template.AddRow(gridRowTemplate);
                        #endregion
                        break;
                    case ControlType.条码模版:
                        #region 处理条码模版
                        // A barcode row uses Var1 as the encoded content and Var2 as the label
                        // text. ShowLabel controls whether that label is shown.
                        BarCodeXParameter barCodeXParameter = JSON.Deserialize<BarCodeXParameter>(str);
                        BarCodeXTemplate barCodeXTemplate = barCodeXParameter.Template.Item1;
                        if (ParseCondition(barCodeXTemplate.Condition, barCodeXTemplate.DataSourceKey, args))
                        {
                            RowTemplate rowTemplate = new RowTemplate();
                            rowTemplate.RowFormat = RowFormat.Barcode;
                            BarcodeTemplate barcodeTemplate = new BarcodeTemplate();
                            barcodeTemplate.DataSourceKey = barCodeXTemplate.DataSourceKey;
                            barcodeTemplate.FontStyle = barCodeXParameter.FontStyle;
                            barcodeTemplate.AlignStyle = barCodeXParameter.AlignStyle;
                            barcodeTemplate.Length = (int)PagerType;
                            barcodeTemplate.ShowLable = barCodeXTemplate.ShowLabel;
                            barcodeTemplate.Content = barCodeXTemplate.Var1.Value;
                            barcodeTemplate.LableContent = barCodeXTemplate.Var2.Value;
                            rowTemplate.Template = JSON.Serialize(barcodeTemplate);
                            template.AddRow(rowTemplate);
                        }
                        #endregion
                        break;
                    case ControlType.二维码模版:
                        #region 处理二维码模版
                        // A QR code row spans the full row length, takes its content from Var1,
                        // and copies SizeMode from the outer parameter.
                        QRCodeXParameter qrCodeXParameter = JSON.Deserialize<QRCodeXParameter>(str);
                        QRCodeXTemplate qrCodeXTemplate = qrCodeXParameter.Template.Item1;
                        if (ParseCondition(qrCodeXTemplate.Condition, qrCodeXTemplate.DataSourceKey, args))
                        {
                            RowTemplate rowTemplate = new RowTemplate();
                            rowTemplate.RowFormat = RowFormat.QRCode;
                            QRCodeTemplate qrCodeTemplate = new QRCodeTemplate();
                            qrCodeTemplate.DataSourceKey = qrCodeXTemplate.DataSourceKey;
                            qrCodeTemplate.FontStyle = qrCodeXParameter.FontStyle;
                            qrCodeTemplate.AlignStyle = qrCodeXParameter.AlignStyle;
                            qrCodeTemplate.SizeMode = qrCodeXParameter.SizeMode;
                            qrCodeTemplate.Length = (int)PagerType;
                            qrCodeTemplate.Content = qrCodeXTemplate.Var1.Value;
                            rowTemplate.Template = JSON.Serialize(qrCodeTemplate);
                            template.AddRow(rowTemplate);
                        }
                        #endregion
                        break;
                    case ControlType.位图模版:
                        #region 处理位图模版
                        // A bitmap row spans the full row length and takes its content only from
                        // Var1.
                        BitmapXParameter bitmapXParameter = JSON.Deserialize<BitmapXParameter>(str);
                        BitmapXTemplate bitmapXTemplate = bitmapXParameter.Template.Item1;
                        if (ParseCondition(bitmapXTemplate.Condition, bitmapXTemplate.DataSourceKey, args))
                        {
                            RowTemplate rowTemplate = new RowTemplate();
                            rowTemplate.RowFormat = RowFormat.Bitmap;
                            BitmapTemplate bitmapTemplate = new BitmapTemplate();
                            bitmapTemplate.DataSourceKey = bitmapXTemplate.DataSourceKey;
                            bitmapTemplate.FontStyle = bitmapXParameter.FontStyle;
                            bitmapTemplate.AlignStyle = bitmapXParameter.AlignStyle;
                            bitmapTemplate.Length = (int)PagerType;
                            bitmapTemplate.Content = bitmapXTemplate.Var1.Value;
                            rowTemplate.Template = JSON.Serialize(bitmapTemplate);
                            template.AddRow(rowTemplate);
                        }
                        #endregion
                        break;
                }
            }
            // If no condition passes and there are no grids, the template has no rows, but
            // PagerType and MaxLength are still set.
            return template;
        }
    }
}
