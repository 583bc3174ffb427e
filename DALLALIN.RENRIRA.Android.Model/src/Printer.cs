/*
 * Stores one printer's setup, read and written both as JSON and as rows of the SQLite table
 * pos_printer: connection type and port, paper width, serial settings, USB ids, and the command
 * strings for each print style, the cash drawer and cutting. Serial fields start at 9600 baud, 8
 * data bits and 1 stop bit, while the command strings have no defaults and stay null until set.
 * JSON keys and columns do not always share a name: DynamicLibrary is driver in JSON but dynamic
 * as a column, so code matching on raw keys must use the right one for each side.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 打印机
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    [Table("pos_printer")]
    public class Printer : BaseEntity
    {
        /// <summary>
        /// 商家Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 打印机名
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 驱动程序的动态链接库文件
        /// </summary>
        [JsonProperty(PropertyName = "driver")]
        [Column("dynamic")]
        public string DynamicLibrary { get; set; }

        /// <summary>
        /// 类型：1-USB 2-网络 3-蓝牙 4-COM口
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public int Type { get; set; }

        /// <summary>
        /// 连接端口
        /// </summary>
        [JsonProperty(PropertyName = "port")]
        [Column("port")]
        public string Port { get; set; }

        /// <summary>
        /// 单据宽度
        /// </summary>
        [JsonProperty(PropertyName = "pageWidth")]
        [Column("pageWidth")]
        public int PageWidth { get; set; }


        /// <summary>
        /// 波特率（COM口时有效）
        /// </summary>
        [JsonProperty(PropertyName = "baudRate")]
        [Column("baudRate")]
        public int BaudRate { get; set; } = 9600;


        /// <summary>
		/// 数据位 7或8
		/// </summary>
		[JsonProperty(PropertyName = "dataNum")]
        [Column("dataNum")]
        public int DataBit { get; set; } = 8;

        /// <summary>
		/// 停止位 1,1.5或2
		/// </summary>
		[JsonProperty(PropertyName = "stopNum")]
        [Column("stopNum")]
        public int StopBit { get; set; } = 1;

        /// <summary>
        /// 检验位
        /// </summary>
        [JsonProperty(PropertyName = "checkNum")]
        [Column("checkNum")]
        public int CheckBit { get; set; }

        /// <summary>
        /// 产品型号USBPID
        /// </summary>
        [JsonProperty(PropertyName = "pid")]
        [Column("pid")]
        public int Pid { get; set; }

        /// <summary>
        /// 产品型号VID
        /// </summary>
        [JsonProperty(PropertyName = "vid")]
        [Column("vid")]
        public int Vid { get; set; }


        /// <summary>
        /// 初始化指令
        /// </summary>
        [JsonProperty(PropertyName = "initCode")]
        [Column("initCode")]
        public string InitCommand { get; set; }

        /// <summary>
        /// 横向打印
        /// </summary>
        [JsonProperty(PropertyName = "zbkCode")]
        [Column("zbkCode")]
        public string DoubleWidthCommand { get; set; }

        /// <summary>
        /// 切纸指令
        /// </summary>
        [JsonProperty(PropertyName = "cutCode")]
        [Column("cutCode")]
        public string CutPageCommand { get; set; }

        /// <summary>
        /// 纵向打印
        /// </summary>
        [JsonProperty(PropertyName = "ztbgCode")]
        [Column("ztbgCode")]
        public string DoubleHeightCommand { get; set; }

        /// <summary>
        /// 普通打印
        /// </summary>
        [JsonProperty(PropertyName = "ptztCode")]
        [Column("ptztCode")]
        public string NormalCommand { get; set; }
        /// <summary>
        /// 横纵向打印
        /// </summary>
        [JsonProperty(PropertyName = "bkbgCode")]
        [Column("bkbgCode")]
        public string DoubleWidthHeightCommand { get; set; }

        /// <summary>
        /// 钱箱指令
        /// </summary>
        [JsonProperty(PropertyName = "moneyCode")]
        [Column("moneyCode")]
        public string CashboxCommand { get; set; }


        /// <summary>
        /// Int flag with no initializer, so it starts at 0; nothing in this class gives other
        /// values a meaning.
        /// </summary>
        [JsonProperty(PropertyName = "userDefined")]
        [Column("userDefined")]
        public int UserDefined { get; set; }

        /// <summary>
        /// Free text note, null until set.
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; }

        /// <summary>
        /// Extra text slot with matching JSON key and column; this class does not read it.
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// Second extra slot, handled the same as Ext1.
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// Third extra slot, handled the same as Ext1 and Ext2.
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// Returns only the printer name, so any list or log that shows a Printer through ToString
        /// displays that name, and two printers with the same name look alike there.
        /// </summary>
        public override string ToString()
        {
            // Name has no default, so this returns null for a printer whose name was never set.
            return Name;
        }

    }
}
