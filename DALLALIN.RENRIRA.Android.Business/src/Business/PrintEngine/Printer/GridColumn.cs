/*
 * Describes one column of a printed grid as a JSON-serializable value: the constructor sets every
 * property, opt-in serialization writes only the attributed properties under lowercase keys, and
 * equality depends on name and width alone.
 */
using System;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    /// <summary>
    /// 网格列类
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class GridColumn : IEquatable<GridColumn>
    {
        /// <summary>
        /// Optional arguments default to AlignStyle.居左 and row sequence 1, so callers need only
        /// pass index, name, width and length.
        /// </summary>
        public GridColumn(int index, string name, int width, int length, AlignStyle align = AlignStyle.居左, int rowSeq = 1)
        {
            Index = index;
            Name = name;
            Width = width;
            Length = length;
            AlignStyle = align;
            RowSeq = rowSeq;
        }

        /// <summary>
        /// 列序号
        /// </summary>
        [JsonProperty(PropertyName = "index")]
        public int Index { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 列宽
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        public int Width { get; set; }

        /// <summary>
        /// 截取长度
        /// </summary>
        [JsonProperty(PropertyName = "length")]
        public int Length { get; set; }

        /// <summary>
        /// 对齐风格
        /// </summary>
        [JsonProperty(PropertyName = "align")]
        public AlignStyle AlignStyle { get; set; }

        /// <summary>
        /// 行序
        /// </summary>
        [JsonProperty(PropertyName = "rowSeq")]
        public int RowSeq { get; set; } = 1;

        public bool Equals(GridColumn other)
        {
            if (other == null)
            {
                return false;
            }

            // Name is compared ordinally and case-sensitively, together with Width; Index, Length,
            // AlignStyle and RowSeq are ignored, so ("Qty", 10) columns at indexes 0 and 3 compare
            // equal. A null Name on this instance throws here.
            return Name.Equals(other.Name) && Width == other.Width;
        }
    }
}
