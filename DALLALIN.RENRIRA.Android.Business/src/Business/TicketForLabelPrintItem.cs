/*
 * Holds the catalogue of elements a label print layout can contain and fills their placeholders
 * with sample values for test prints. The static constructor builds the PrintItem list, where each
 * entry has a template Text made of #name# tokens, and sorts it by SortIndex. GetTestItemText then
 * replaces every token known to testItemMapping.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class TicketForLabelPrintItem : BaseBusiness
    {
        /// <summary>
        /// 所有的小票打印元素
        /// </summary>
        public static readonly List<PrintItem> AllPrintItems = new List<PrintItem>();

        /// <summary>
        /// One element of a label layout: its template text plus font size, position and rotation.
        /// Every default entry starts at size 1, position (1,1) and rotation 0.
        /// </summary>
        public class PrintItem
        {
            /// <summary>
            /// 需要打印的元素名称
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// 元素内容
            /// </summary>
            public string Text { get; set; }
            /// <summary>
            /// 元素字号大小
            /// </summary>
            public int FontSize { get; set; }
            /// <summary>
            /// 元素左右偏移量
            /// </summary>
            public int X { get; set; }
            /// <summary>
            /// 元素上下偏移量
            /// </summary>
            public int Y { get; set; }
            /// <summary>
            /// 元素排版方法
            /// </summary>
            public int Rotation { get; set; }
            /// <summary>
            /// 元素排序索引(升序)
            /// </summary>
            public int SortIndex { get; set; }
        }

        /// <summary>
        /// 所有的小票打印元素的测试文本值
        /// </summary>
        private static Dictionary<string, string> testItemMapping = new Dictionary<string, string>
        {
            { "#订单序号#", "188" },
            { "#票号#", DateTime.Now.ToString("yyyyMMddHHmmss") },
            { "#条码#", "6988888888888" },
            { "#商品序号#", "8" },
            { "#品名#", "测试商品" },
            { "#单位#", "个" },
            { "#做法#", "多糖" },
            { "#数量#", "1" },
            { "#品牌#", "测试" },
            { "#价格#", "1.88" },
            { "#保质期#", "180" },
            { "#金额#", "1.88" },
            { "#产地#", "中国" },
            { "#店铺名称#", "测试名称" },
            { "#收银员#", "收银员" },
            { "#打印时间#", DateTimeExtend.ToDateTimeString(DateTime.Now) },
            { "#电话#", "138xxxxxxxx" }
        };

        /// <summary>
        /// Static field initializers run before this body, so testItemMapping is already filled.
        /// Its #票号# and #打印时间# values are computed once, when the type is first used, so every test
        /// print in a session shows that same moment.
        /// </summary>
        static TicketForLabelPrintItem()
        {
            // Replaces the list assigned by the field initializer; a static readonly field may
            // still be assigned inside the static constructor. Entries that set no SortIndex
            // default to 0.
            AllPrintItems = new List<PrintItem>
            {
                new PrintItem{ Name = "订单序号", Text = "#订单序号#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "票号", Text = "#票号#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "条码", Text = "#条码#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "商品序号", Text = "#商品序号#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "品名", Text = "#品名#", FontSize = 1, X = 1, Y = 1, Rotation = 0,SortIndex= -99 },
                new PrintItem{ Name = "单位", Text = "单位:#单位#", FontSize = 1, X = 1, Y = 1, Rotation = 0,SortIndex = -98 },
                new PrintItem{ Name = "做法", Text = "#做法#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "数量 ", Text = "#数量#", FontSize = 1, X = 1, Y = 1, Rotation = 0,SortIndex = -97 },
                new PrintItem{ Name = "品牌", Text = "品牌:#品牌#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "价格", Text = "价格:#价格#", FontSize = 1, X = 1, Y = 1, Rotation = 0,SortIndex = -96 },
                new PrintItem{ Name = "保质期", Text = "保质期:#保质期#天", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "金额", Text = "#金额#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "产地", Text = "产地:#产地#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "店铺名称", Text = "#店铺名称#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "收银员", Text = "收银员:#收银员#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "打印时间", Text = "#打印时间#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "电话", Text = "电话:#外送电话#", FontSize = 1, X = 1, Y = 1, Rotation = 0 },
                new PrintItem{ Name = "条形码", Text = "#条形码#", FontSize = 1, X = 1, Y = 1, Rotation = 0 ,SortIndex = 100},
                new PrintItem{ Name = "自定1", Text = "", FontSize = 1, X = 1, Y = 1, Rotation = 0  },
                new PrintItem{ Name = "自定2", Text = "", FontSize = 1, X = 1, Y = 1, Rotation = 0  },
                new PrintItem{ Name = "自定3", Text = "", FontSize = 1, X = 1, Y = 1, Rotation = 0  },
                new PrintItem{ Name = "自定4", Text = "", FontSize = 1, X = 1, Y = 1, Rotation = 0  }
            };
            // OrderBy is stable, so entries with index 0 keep their declaration order. The result
            // is 品名 (-99), 单位 (-98), 数量 (-97) and 价格 (-96) first, then the 0 entries from 订单序号 to
            // 自定4, and 条形码 (100) last.
            AllPrintItems = AllPrintItems.OrderBy(t => t.SortIndex).ToList();
        }

        public static string GetTestItemText(PrintItem item)
        {
            string text = item.Text;
            foreach (var key in testItemMapping.Keys)
            {
                // Each mapping key is replaced everywhere in the text: for example, "保质期:#保质期#天"
                // becomes "保质期:180天". Tokens missing from the mapping, such as #条形码# or #外送电话#,
                // stay as written, and the empty custom texts come back empty.
                text = text.Replace(key, testItemMapping[key]);
            }
            return text;
        }
    }
}
