/*
 * Holds the settings of one configured printer, stored in the pos_printer_item table and exchanged
 * as opt-in JSON under the column names. Its properties cover how to reach the device (port,
 * driver kind, serial, parallel and network addresses, baud rate, data bits, driver name), ticket
 * width in characters, extra header, footer and back lines, barcode and QR code flags, and status.
 * Printer commands are kept as comma-separated decimal text. Property initializers give a new
 * instance defaults such as BaudRate 9600, DataBit 8, Dpi 200, Type 1 and Delay 1, and
 * Newtonsoft.Json keeps an initializer value whenever its key is absent from the JSON.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Common.Utils;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 打印机
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_printer_item")]
    public class PrinterItem : BaseEntity, IEquatable<PrinterItem>
    {
        /// <summary>
        /// 租户
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }
        /// <summary>
        /// 收银机号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        [JsonProperty(PropertyName = "brandId")]
        [Column("brandId")]
        public string BrandId { get; set; }
        /// <summary>
        /// 品牌名称
        /// </summary>
        [JsonProperty(PropertyName = "brandName")]
        [Column("brandName")]
        public string BrandName { get; set; }
        /// <summary>
        /// 打印机类型 pos:pos打印机 normal:普通打印机 label:标签打印机 其他：预留
        /// </summary>
        [JsonProperty(PropertyName = "ticketType")]
        [Column("ticketType")]
        public string TicketType { get; set; } = "前台小票";
        /// <summary>
        /// 打印机名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// 打印机端口 根据驱动类型
        /// </summary>
        [JsonProperty(PropertyName = "port")]
        [Column("port")]
        public string Port { get; set; }
        /// <summary>
        /// 打印机驱动类型 0:调用驱动类 1:动态库 2:ESC/POS协议
        /// </summary>
        [JsonProperty(PropertyName = "portOrDriver")]
        [Column("portOrDriver")]
        public int PortOrDriver { get; set; }
        /// <summary>
        /// 动态库名 app内置动态库,存储绝对路径或相对于app内置动态库文件夹的路径
        /// </summary>
        [JsonProperty(PropertyName = "dynamic")]
        [Column("dynamic")]
        public string DynamicLibrary { get; set; }
        /// <summary>
        /// 页宽，指小票横向可使用宽度，以字符为单位。 80mm打印机(推荐42)
        /// </summary>
        [JsonProperty(PropertyName = "pageWidth")]
        [Column("pageWidth")]
        public int PageWidth { get; set; }
        /// <summary>
        /// 切单类型 0:切刀切纸  1:划线
        /// </summary>
        [JsonProperty(PropertyName = "cutType")]
        [Column("cutType")]
        public string CutType { get; set; }
        /// <summary>
        /// 蜂鸣类型 1:出错 2:订单 3:确认 4:取消 5:结款 6:条码
        /// </summary>
        [JsonProperty(PropertyName = "beepType")]
        [Column("beepType")]
        public string BeepType { get; set; }
        /// <summary>
        /// 串口(只适用于打印机驱动打印)
        /// </summary>
        [JsonProperty(PropertyName = "serialPort")]
        [Column("serialPort")]
        public string SerialPort { get; set; }
        /// <summary>
        /// 并口(只适用于打印机驱动打印)
        /// </summary>
        [JsonProperty(PropertyName = "parallelPort")]
        [Column("parallelPort")]
        public string ParallelPort { get; set; }
        /// <summary>
        /// 网口(只适用于打印机驱动打印)
        /// </summary>
        [JsonProperty(PropertyName = "ipAddress")]
        [Column("ipAddress")]
        public string IpAddress { get; set; }

        /// <summary>
        /// 波特率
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
        /// 驱动程序名称 CH340,PL2303,USB,COM
        /// </summary>
        [JsonProperty(PropertyName = "driverName")]
        [Column("driverName")]
        public string DriverName { get; set; }
        /// <summary>
        /// 打印机类型：1，针式，2票据，3标签
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public int Type { get; set; } = 1;

        /// <summary>
        /// dpi
        /// </summary>
        [JsonProperty(PropertyName = "dpi")]
        [Column("dpi")]
        public int Dpi { get; set; } = 200;

        /// <summary>
        /// 初始化
        /// </summary>
        [JsonProperty(PropertyName = "init")]
        [Column("init")]
        public string InitCommand { get; set; } = "27,64";
        /// <summary>
        /// 倍宽命令
        /// </summary>
        [JsonProperty(PropertyName = "doubleWidth")]
        [Column("doubleWidth")]
        public string DoubleWidthCommand { get; set; } = "27,33,32,28,33,4";
        /// <summary>
        /// 切单
        /// </summary>
        [JsonProperty(PropertyName = "cutPage")]
        [Column("cutPage")]
        public string CutPageCommand { get; set; } = "29,86,66";
        /// <summary>
        /// 倍高
        /// </summary>
        [JsonProperty(PropertyName = "doubleHeight")]
        [Column("doubleHeight")]
        public string DoubleHeightCommand { get; set; } = "27,33,16,28,33,8";
        /// <summary>
        /// 常规
        /// </summary>
        [JsonProperty(PropertyName = "normal")]
        [Column("normal")]
        public string NormalCommand { get; set; } = "27,33,2,28,33,2";
        /// <summary>
        /// 字体放大
        /// </summary>
        [JsonProperty(PropertyName = "doubleWidthHeight")]
        [Column("doubleWidthHeight")]
        public string DoubleWidthHeightCommand { get; set; } = "27,33,48,28,33,12";
        /// <summary>
        /// 钱箱
        /// </summary>
        [JsonProperty(PropertyName = "cashbox")]
        [Column("cashbox")]
        public string CashboxCommand { get; set; } = "27,112,48,100,100";
        /// <summary>
        /// 左对齐
        /// </summary>
        [JsonProperty(PropertyName = "alignLeft")]
        [Column("alignLeft")]
        public string AlignLeftCommand { get; set; } = "27,97,48";
        /// <summary>
        /// 居中
        /// </summary>
        [JsonProperty(PropertyName = "alignCenter")]
        [Column("alignCenter")]
        public string AlignCenterCommand { get; set; } = "27,97,49";
        /// <summary>
        /// 右对齐
        /// </summary>
        [JsonProperty(PropertyName = "alignRight")]
        [Column("alignRight")]
        public string AlignRightCommand { get; set; } = "27,97,50";
        /// <summary>
        /// 走纸多打几行
        /// </summary>
        [JsonProperty(PropertyName = "feed")]
        [Column("feed")]
        public string FeedBackCommand { get; set; } = "27,101,n";
        /// <summary>
        /// 蜂鸣器
        /// </summary>
        [JsonProperty(PropertyName = "beep")]
        [Column("beep")]
        public string BeepCommand { get; set; } = "27,66";

        /// <summary>
        /// 延迟打印，只针对小票机，标签机不适用
        /// </summary>
        [JsonProperty(PropertyName = "delay")]
        [Column("delay")]
        public int Delay { get; set; } = 1;

        /// <summary>
        /// 端口信息 
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; } = string.Empty;
        /// <summary>
        /// 小票打印头多几行，理论上部分打印机不支持该功能。0：打印内容前不入换行
        /// </summary>
        [JsonProperty(PropertyName = "headerLines")]
        [Column("headerLines")]
        public int HeaderLines { get; set; }
        /// <summary>
        /// 小票打印尾部多几行，一般用于撕纸，有些需要走纸固定行数才能撕单。需要上层实现，此参数仅供参考
        /// </summary>
        [JsonProperty(PropertyName = "footerLines")]
        [Column("footerLines")]
        public int FooterLines { get; set; }
        /// <summary>
        /// 小票打印尾部多几行，上方参数不适用时需要手动多走几行纸张。0：打印内容后不多走几行纸张
        /// </summary>
        [JsonProperty(PropertyName = "backLines")]
        [Column("backLines")]
        public int BackLines { get; set; }
        /// <summary>
        /// 打印内容旋转
        /// </summary>
        [JsonProperty(PropertyName = "rotation")]
        [Column("rotation")]
        public int Rotation { get; set; }
        /// <summary>
        /// 1:打印条码 0标签打印机，打印内容文本中包含条码标志，则直接打印条码， 1标签打印机，打印内容文本中包含条码标志，则直接打印条码。目前
        /// </summary>
        [JsonProperty(PropertyName = "printBarcodeFlag")]
        [Column("printBarcodeFlag")]
        public int PrintBarcodeFlag { get; set; }
        /// <summary>
        /// 1:打印二维码 0标签打印机，打印内容文本中包含二维码标志，则直接打印二维码， 1标签打印机，打印内容文本中包含二维码标志，则直接打印二维码。目前只有
        /// </summary>
        [JsonProperty(PropertyName = "printQrcodeFlag")]
        [Column("printQrcodeFlag")]
        public int PrintQrcodeFlag { get; set; }
        /// <summary>
        /// 1:强制以图片方式打印条码 1:以图片方式打印条码,条码都是是不美观的，因为条码放大会失真，为了解决这个问题，设置该选项可以强制条码按图片方式打印，图片可以通过处理变得更美。 生成条码图片工具类：BarcodeUtility
        /// </summary>
        [JsonProperty(PropertyName = "printBarcodeByImage")]
        [Column("printBarcodeByImage")]
        public int PrintBarcodeByImage { get; set; }
        /// <summary>
        /// 自定义打印机 0否，1-标签打印机厂商自定义打印机驱动(需要厂商在layer模块接口实现，打印机名规则是"9110#xx.xx.xx.xx"(打印机品牌#端口)，测试位置 dll/PrinterDriverSample类)
        /// </summary>
        [JsonProperty(PropertyName = "userDefined")]
        [Column("userDefined")]
        public int UserDefined { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }
        /// <summary>
        /// 状态描述
        /// </summary>
        [JsonProperty(PropertyName = "statusDesc")]
        [Column("statusDesc")]
        public string StatusDesc { get; set; }

        /// <summary>
        /// 预留1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 预留2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 预留3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        #region 方法重载
        /// <summary>
        /// Value equality over three fields only: Port, Name and the Id inherited through
        /// BaseEntity. Every other setting, such as IpAddress, BaudRate, Type or any command
        /// string, is ignored, so two items with the same port, name and Id compare equal even if
        /// one has BaudRate 9600 and the other 115200. As the IEquatable&lt;PrinterItem&gt;
        /// implementation, it is what EqualityComparer&lt;PrinterItem&gt;.Default calls, so
        /// List.Contains and IndexOf match printers by these three fields.
        /// </summary>
        public bool Equals(PrinterItem other)
        {
            // A null argument returns false before any of its properties are read, so the
            // comparisons below never dereference null, and an item is never equal to null.
            if(other == null)
            {
                return false;
            }
            // Strings compare with ==, which is ordinal and case-sensitive and treats two nulls as
            // equal. Two items whose Port is null and whose Name and Id match are equal, while the
            // Names "Kitchen" and "kitchen" are not. Since Name defaults to string.Empty and Port
            // to null, two freshly created items with the same Id compare equal. The && chain
            // checks Port first and stops at the first field that differs.
            return this.Port == other.Port &&
                this.Name == other.Name &&
                this.Id == other.Id;
        }

        /// <summary>
        /// 方便展示
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns Name as is, so list displays and string interpolation show the printer name.
            // A new item shows an empty string because Name starts as string.Empty, and a Name
            // explicitly set to null is returned as null.
            return this.Name;
        }
        #endregion

    }
}
