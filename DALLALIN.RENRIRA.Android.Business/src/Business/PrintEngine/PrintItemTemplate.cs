namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    /// <summary>
    /// 打印项模板
    /// </summary>
    public class PrintItemTemplate
    {
        /// <summary>
        /// 打印项
        /// </summary>
        public PrintItemNameEnums ItemCode { get; set; }

        /// <summary>
        /// 打印项标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 文本类型打印项默认字号大小
        /// </summary>
        public PrintItemFontSize FontSize { get; set; } = PrintItemFontSize.Normal;

        /// <summary>
        /// 默认打印项宽度
        /// </summary>
        public int Width { get; set; } = 32;

        /// <summary>
        /// 默认是否为换行打印项
        /// </summary>
        public bool NewLine { get; set; } = true;

        /// <summary>
        /// 打印项前缀
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// 打印项后缀
        /// </summary>
        public string Suffix { get; set; }

        /// <summary>
        /// 数值类默认格式
        /// </summary>
        public string ValueFormat { get; set; } = string.Empty;

        /// <summary>
        ///默认打印项对象超出部分"裁剪左边"
        /// </summary>
        public PrintItemCutType CutType { get; set; } = PrintItemCutType.CutLeft;

        /// <summary>
        /// 默认字体颜色
        /// </summary>
        public PrintItemFontColor FontColor { get; set; }

        /// <summary>
        /// 默认打印项值
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// 打印项对象默认水平对齐方式
        /// </summary>
        public PrintItemAlign Align { get; set; }

        /// <summary>
        /// 打印项类型
        /// </summary>
        public PrintItemType ItemType { get; set; }

        /// <summary>
        /// 是否打印空项
        /// </summary>
        public bool IsPrintEmpty { get; set; } = false;

        /// <summary>
        /// 显示排序
        /// </summary>
        public int Sort { get; set; } = 0;


        /// <summary>
        /// 返回一个打印项模板实体
        /// </summary>
        /// <param name="item"></param>
        /// <param name="title"></param>
        /// <param name="printItemType"></param>
        /// <returns></returns>
        public static PrintItemTemplate CreateItemTemplate(PrintItemNameEnums item, string title, PrintItemType printItemType)
        {
            // Other settings keep their defaults: width 32, new line, cut left, and empty items
            // skipped.
            return new PrintItemTemplate()
            {
                ItemCode = item,
                ItemType = printItemType,
                Title = title
            };
        }
        /// <summary>
        ///  返回一个打印项模板实体, 类型为Text
        /// </summary>
        /// <param name="item"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static PrintItemTemplate CreateItemTemplate(PrintItemNameEnums item, string title)
        {
            return new PrintItemTemplate()
            {
                ItemCode = item,
                ItemType = PrintItemType.Text,
                Title = title
            };
        }
        /// <summary>
        ///  返回一个打印项模板实体, 类型为Text,标题为空
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static PrintItemTemplate CreateItemTemplate(PrintItemNameEnums item)
        {
            return new PrintItemTemplate()
            {
                ItemCode = item,
                ItemType = PrintItemType.Text,
                Title = string.Empty
            };
        }
    }
}
