/*
 * Holds a printer brand's preset, stored in the SQLite table pos_printer_brand and carried as
 * JSON: connection type, page width, serial settings, paper margins in lines, and a full set of
 * command strings. Unlike Printer, every command here has a default written as comma-separated
 * decimal numbers, and type starts at 1, dpi at 200 and delay at 1 ms. The feed command default,
 * unlike the others, is not made only of digits and commas. Two brands are equal when their Id
 * values match, so List<T> lookups such as Contains and IndexOf, which use IEquatable, match by Id
 * alone even after other fields change.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 打印机厂商
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    [Table("pos_printer_brand")]
    public class PrinterBrand : BaseEntity, IEquatable<PrinterBrand>
    {
        /// <summary>
        /// 商家Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        [JsonProperty(PropertyName = "brandName")]
        [Column("brandName")]
        public string BrandName { get; set; }

        /// <summary>
        /// 连接端口
        /// </summary>
        [JsonProperty(PropertyName = "port")]
        [Column("port")]
        public string Port { get; set; }

        /// <summary>
        /// 驱动程序的动态链接库文件
        /// </summary>
        [JsonProperty(PropertyName = "dynamic")]
        [Column("dynamic")]
        public string DynamicLibrary { get; set; }

        /// <summary>
        /// 单据宽度
        /// </summary>
        [JsonProperty(PropertyName = "pageWidth")]
        [Column("pageWidth")]
        public int PageWidth { get; set; }

        /// <summary>
        /// 类型：1-USB 2-网络 3-蓝牙 4-COM口 5-长链接sockect
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public int Type { get; set; } = 1;

        /// <summary>
        /// 打印编码
        /// </summary>
        [JsonProperty(PropertyName = "dpi")]
        [Column("dpi")]
        public int Dpi { get; set; } = 200;

        /// <summary>
        /// 波特率（COM口时有效）
        /// </summary>
        [JsonProperty(PropertyName = "baudRate")]
        [Column("baudRate")]
        public int BaudRate { get; set; } = 9600;


        /// <summary>
        /// 数据位
        /// </summary>
        [JsonProperty(PropertyName = "dataBit")]
        [Column("dataBit")]
        public int DataBit { get; set; } = 8;

        /// <summary>
        /// 切纸方式：1-全切 2-半切
        /// </summary>
        [JsonProperty(PropertyName = "cutType")]
        [Column("cutType")]
        public string CutType { get; set; }

        /// <summary>
        /// 纸头高度
        /// </summary>
        [JsonProperty(PropertyName = "headerLines")]
        [Column("headerLines")]
        public int HeaderLines { get; set; }

        /// <summary>
        /// 纸尾高度
        /// </summary>
        [JsonProperty(PropertyName = "footerLines")]
        [Column("footerLines")]
        public int FooterLines { get; set; }

        /// <summary>
        /// 切纸回退高度
        /// </summary>
        [JsonProperty(PropertyName = "backLines")]
        [Column("backLines")]
        public int BackLines { get; set; }

        /// <summary>
        /// 初始化指令
        /// </summary>
        [JsonProperty(PropertyName = "init")]
        [Column("init")]
        public string InitCommand { get; set; } = "27,64";

        /// <summary>
        /// 横向打印
        /// </summary>
        [JsonProperty(PropertyName = "doubleWidth")]
        [Column("doubleWidth")]
        public string DoubleWidthCommand { get; set; } = "27,33,32,28,33,4";

        /// <summary>
        /// 切纸指令
        /// </summary>
        [JsonProperty(PropertyName = "cutPage")]
        [Column("cutPage")]
        public string CutPageCommand { get; set; } = "29,86,66";

        /// <summary>
        /// 纵向打印
        /// </summary>
        [JsonProperty(PropertyName = "doubleHeight")]
        [Column("doubleHeight")]
        public string DoubleHeightCommand { get; set; } = "27,33,16,28,33,8";

        /// <summary>
        /// 普通打印
        /// </summary>
        [JsonProperty(PropertyName = "normal")]
        [Column("normal")]
        public string NormalCommand { get; set; } = "27,33,2,28,33,2";
        /// <summary>
        /// 横纵向打印
        /// </summary>
        [JsonProperty(PropertyName = "doubleWidthHeight")]
        [Column("doubleWidthHeight")]
        public string DoubleWidthHeightCommand { get; set; } = "27,33,48,28,33,12";

        /// <summary>
        /// 钱箱指令
        /// </summary>
        [JsonProperty(PropertyName = "cashbox")]
        [Column("cashbox")]
        public string CashboxCommand { get; set; } = "27,112,48,100,100";

        /// <summary>
        /// 左对齐指令
        /// </summary>
        [JsonProperty(PropertyName = "alignLeft")]
        [Column("alignLeft")]
        public string AlignLeftCommand { get; set; } = "27,97,48";
        /// <summary>
        /// 中对齐指令
        /// </summary>
        [JsonProperty(PropertyName = "alignCenter")]
        [Column("alignCenter")]
        public string AlignCenterCommand { get; set; } = "27,97,49";
        /// <summary>
        /// 右对齐指令
        /// </summary>
        [JsonProperty(PropertyName = "alignRight")]
        [Column("alignRight")]
        public string AlignRightCommand { get; set; } = "27,97,50";
        /// <summary>
        /// 进纸指令
        /// </summary>
        [JsonProperty(PropertyName = "feed")]
        [Column("feed")]
        public string FeedBackCommand { get; set; } = "27,101,n";
        /// <summary>
        /// 蜂鸣指令
        /// </summary>
        [JsonProperty(PropertyName = "beep")]
        [Column("beep")]
        public string BeepCommand { get; set; } = "27,66";

        /// <summary>
        /// 发送命令后的延迟(ms)
        /// </summary>
        [JsonProperty(PropertyName = "delay")]
        [Column("delay")]
        public int Delay { get; set; } = 1;

        /// <summary>
        /// Memo starts as an empty string rather than null, unlike the other text fields here, so a
        /// new brand writes an empty memo to JSON and to the column.
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; } = string.Empty;


        /// <summary>
        /// Int flag stored as given; it starts at 0 and this class attaches no meaning to its
        /// values.
        /// </summary>
        [JsonProperty(PropertyName = "userDefined")]
        [Column("userDefined")]
        public int UserDefined { get; set; }

        /// <summary>
        /// Extra text slot, null until set and not read by this class.
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// Second extra slot, same handling as Ext1.
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// Third extra slot, same handling as Ext1 and Ext2.
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// Compares brands by Id only, so two objects with the same Id are equal even when names,
        /// ports or commands differ; for example, a brand loaded from the table and an edited copy
        /// of it with the same Id compare equal. List&lt;T&gt;.Contains, IndexOf and Remove reach
        /// this method through IEquatable.
        /// </summary>
        public bool Equals(PrinterBrand other)
        {
            // A null argument is never equal, and the early return keeps other.Id from being read
            // on a null reference.
            if (other == null) return false;
            // Id is declared on BaseEntity, so what == means here depends on the type Id has
            // there.
            return this.Id == other.Id;
        }


        /// <summary>
        /// Returns the brand name, so a picker or log that calls ToString shows it.
        /// </summary>
        public override string ToString()
        {
            // BrandName has no default, so an unnamed brand gives null here.
            return BrandName;
        }

    }
}
