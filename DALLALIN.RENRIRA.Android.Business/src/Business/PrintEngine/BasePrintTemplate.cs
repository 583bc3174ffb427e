using System.Collections.Generic;
namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    /// <summary>
    /// 打印机模板
    /// </summary>
    public abstract class BasePrintTemplate
    {
        /// <summary>
        /// 打印区域
        /// </summary>
        public virtual List<PrintArea> PrintAreas { get; set; } = new List<PrintArea>();
    }
    /// <summary>
    /// 打印区域
    /// </summary>
    public class PrintArea
    {
        /// <summary>
        /// 区域的打印项
        /// </summary>
        public List<PrintItemTemplate> Items { get; set; }
        /// <summary>
        /// 排序序号
        /// </summary>
        public int SortIndex { get; set; }

        /// <summary>
        /// 数据源列表属性-循环多行数据时使用
        /// </summary>
        public string LoopDataSourceProperty { get; set; }
        /// <summary>
        /// 平均分布-多次打印小票区域映射
        /// </summary>
        public bool AvgSpacing { get; set; }
    }
}
