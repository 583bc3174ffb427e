/*
 * Data classes mapped with Newtonsoft.Json that describe one designer control and the grid-table
 * settings that the designer surface turns into print rows. DesignerControls holds a control's
 * kind, position, size, colour and a Template string whose JSON shape depends on that kind. For
 * grid controls that string is read back as GridXParameter. GridXParameter wraps a GridXTemplate
 * together with the font, alignment and line style. GridXTemplate keeps an ordered column list
 * plus row templates keyed by integer, which DesignerSurface.Parse joins through each column's
 * Index. Because of MemberSerialization.OptIn, only members marked JsonProperty take part in JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    /// <summary>
    /// 设计单控件
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DesignerControls
    {
        /// <summary>
        /// 控件类型
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public ControlType ControlType { get; set; }

        /// <summary>
        /// 显示文本
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        /// <summary>
        /// X坐标
        /// </summary>
        [JsonProperty(PropertyName = "x")]
        public int X { get; set; }

        /// <summary>
        /// Y坐标
        /// </summary>
        [JsonProperty(PropertyName = "y")]
        public int Y { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        public int Width { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        [JsonProperty(PropertyName = "height")]
        public int Height { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        [JsonProperty(PropertyName = "color")]
        public Microsoft.Maui.Graphics.Color BackColor { get; set; }

        /// <summary>
        /// 控件参数
        /// </summary>
        [JsonProperty(PropertyName = "template")]
        public string Template { get; set; }
    }

    #region 定义GridX参数

    /// <summary>
    /// 定义GridX参数
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class GridXParameter
    {
        /// <summary>
        /// 表格模版
        /// </summary>
        [JsonProperty(PropertyName = "template")]
        public GridXTemplate Template { get; set; }

        /// <summary>
        /// 文字字体样式
        /// </summary>
        [JsonProperty(PropertyName = "font")]
        public FontStyle FontStyle { get; set; }

        /// <summary>
        /// 文本对齐方式
        /// </summary>
        [JsonProperty(PropertyName = "align")]
        public AlignStyle AlignStyle { get; set; }

        /// <summary>
        /// 横线样式
        /// </summary>
        [JsonProperty(PropertyName = "line")]
        public LineStyle LineStyle { get; set; }
    }

    /// <summary>
    /// 表格模版
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class GridXTemplate
    {
        /// <summary>
        /// Created once in the constructor and exposed through the getter-only Columns property, so
        /// callers add to this list rather than replace it.
        /// </summary>
        private List<GridColumn> columns;
        /// <summary>
        /// Row templates keyed by integer; DesignerSurface.Parse looks each column's Index up here,
        /// so every column needs an entry under its Index.
        /// </summary>
        private Dictionary<int, GridRowTemplate> rows;
        /// <summary>
        /// Runtime variable lists by data-source name; this field is reached only through
        /// DataSource, which is JsonIgnore and so is not written to JSON.
        /// </summary>
        private Dictionary<string, List<VariableItem>> _dataSource;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dataSource"></param>
        public GridXTemplate(Dictionary<string, List<VariableItem>> dataSource)
        {
            this._dataSource = dataSource;
            // The key gets a fixed default name, so a template built here never starts with a null
            // DataSourceKey.
            this.DataSourceKey = "默认数据源";
            this.columns = new List<GridColumn>();
            this.rows = new Dictionary<int, GridRowTemplate>();
        }

        /// <summary>
        /// 数据源配置
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, List<VariableItem>> DataSource
        {
            // Returns the dictionary passed to the constructor or set later, not a copy.
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        /// <summary>
        /// 内容对齐方式
        /// </summary>
        [JsonProperty(PropertyName = "align")]
        public AlignStyle AlignStyle { get; set; }

        /// <summary>
        /// 数据源名称
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public string DataSourceKey { get; set; }

        /// <summary>
        /// 定义列
        /// </summary>
        [JsonProperty(PropertyName = "columns")]
        public List<GridColumn> Columns
        {
            // Each call returns the same list instance made in the constructor.
            get { return this.columns; }
        }

        /// <summary>
        /// 数据包含汇总行
        /// </summary>
        [JsonProperty(PropertyName = "contains")]
        public bool ContainsTotalRow { get; set; }

        /// <summary>
        /// 输出汇总行
        /// </summary>
        [JsonProperty(PropertyName = "output")]
        public bool OutputTotalRow { get; set; }

        /// <summary>
        /// 允许列内自动换行
        /// </summary>
        [JsonProperty(PropertyName = "newline")]
        public bool AllowNewLine { get; set; }

        /// <summary>
        /// 不允许输出空行
        /// </summary>
        [JsonProperty(PropertyName = "empty")]
        public bool NotAllowEmpty { get; set; }

        /// <summary>
        /// 行模版
        /// </summary>
        [JsonProperty(PropertyName = "rows")]
        public Dictionary<int, GridRowTemplate> RowTemplates
        {
            // Each call returns the same dictionary instance made in the constructor, so entries
            // added through it persist on the template.
            get { return this.rows; }
        }

        /// <summary>
        /// 不打印表头
        /// </summary>
        [JsonProperty(PropertyName = "header")]
        public bool NotAllowHeader { get; set; }

        /// <summary>
        /// 表头使用文本样式
        /// </summary>
        [JsonProperty(PropertyName = "headerFont")]
        public bool HeaderFontStyle { get; set; }

        /// <summary>
        /// 表头一行显示
        /// </summary>
        [JsonProperty(PropertyName = "headerOneRow")]
        public bool HeaderOneRow { get; set; }

        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Hands the whole template to the JSON.Serialize helper and returns its result.
            return JSON.Serialize(this);
        }
    }

    /// <summary>
    /// 行模版
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class GridRowTemplate : IEquatable<GridRowTemplate>
    {
        /// <summary>
        /// 构建对象
        /// </summary>
        /// <param name="name"></param>
        /// <param name="content"></param>
        /// <param name="width"></param>
        public GridRowTemplate(string name, string content, int width)
        {
            // Stores the three values as given, with no validation, so a null name or content is
            // kept.
            this.Name = name;
            this.Content = content;
            this.Width = width;
        }

        /// <summary>
        /// 列名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 列模版内容
        /// </summary>
        [JsonProperty(PropertyName = "content")]
        public string Content { get; set; }

        /// <summary>
        /// 列的宽度
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        public int Width { get; set; }

        /// <summary>
        /// Two row templates count as equal when their Content and Width match; Name is left out,
        /// so ("A", "{x}", 8) equals ("B", "{x}", 8).
        /// </summary>
        public bool Equals(GridRowTemplate other)
        {
            // A null argument is never equal, and returning here avoids dereferencing it below.
            if (other == null)
            {
                return false;
            }
            // Content uses string equality, which is case-sensitive and ordinal, and the widths
            // must match exactly.
            return this.Content.Equals(other.Content) && this.Width == other.Width;
        }
    }

    #endregion
}
