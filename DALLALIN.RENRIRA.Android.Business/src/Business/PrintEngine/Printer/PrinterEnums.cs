/*
 * Declares the printer-level enums: font style, alignment, separator line, row format, template
 * data type, QR size, paper type, designer control type, port type, driver and custom style. Many
 * members are Chinese or English aliases that share one value.
 */
namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    /// <summary>
    /// 字体样式
    /// </summary>
    public enum FontStyle
    {
        正常字体 = 0,
        倍宽字体 = 1,
        倍高字体 = 2,
        倍宽倍高 = 3
    }

    /// <summary>
    /// 对齐方式
    /// </summary>
    public enum AlignStyle
    {
        居左 = 0,
        居中 = 1,
        居右 = 2,
        Left = 居左,
        LEFT = 居左,
        Center = 居中,
        CENTER = 居中,
        Right = 居右
    }

    /// <summary>
    /// 分隔线样式
    /// </summary>
    public enum LineStyle
    {
        不填充 = 0,
        中划线 = 1,
        双划线 = 2,
        井号线 = 3,
        加号线 = 4,
        星号线 = 5,
        下划线 = 6
    }

    /// <summary>
    /// 打印行格式
    /// </summary>
    public enum RowFormat
    {
        /// <summary>
        /// Normal is an alias of None, so both are 0.
        /// </summary>
        None = 0,
        Line = 1,
        Column = 2,
        Grid = 3,
        Barcode = 4,
        QRCode = 5,
        Bitmap = 6,
        /// <summary>
        /// 普通文本行
        /// </summary>
        Normal = None
    }

    /// <summary>
    /// 模版变量数据类型
    /// </summary>
    public enum DataType
    {
        Simple = 0,
        List = 1
    }

    /// <summary>
    /// 二维码大小
    /// </summary>
    public enum QRCodeSizeMode
    {
        /// <summary>
        /// 一倍大 and Medium equal 默认. 三倍大 is its own value, 3, with no base name.
        /// </summary>
        默认 = 0,
        大图 = 1,
        小图 = 2,
        // 小票设计器使用的名称
        Medium = 默认, Large = 大图, Small = 小图, Big = 大图, 一倍大 = 默认, 三倍大 = 3
    }

    /// <summary>
    /// 纸张类型
    /// </summary>
    public enum PagerType
    {
        /// <summary>
        /// For most members the value is the characters per line: _32_ is 32 and _48_ is 48, the
        /// pair used for 58 and 80 mm designer templates. rollWidth76_ChineseCount32 and
        /// rollWidth80_ChineseCount32 are 4 and 5, which are not character counts.
        /// </summary>
        每行32个字符_58纸 = 32,
        // 小票设计器使用的名称（值为每行字符数）
        _32_ = 每行32个字符_58纸, _40_ = 40, _42_ = 42, _48_ = 48, Char32 = _32_, Char40 = _40_, Char42 = _42_, Char48 = _48_,
        rollWidth76_ChineseCount32 = 4, rollWidth80_ChineseCount32 = 5, BluetoothCall = _40_, StandSecondaryCall = _48_, PaperCounter = _42_, EightPointColumn = _32_
    }

    /// <summary>
    /// 设计器控件类型
    /// </summary>
    public enum ControlType
    {
        单行模版 = 0,
        两列模版 = 1,
        表格模版 = 2,
        条码模版 = 3,
        二维码模版 = 4,
        位图模版 = 5
    }

    /// <summary>
    /// 打印机端口类型
    /// </summary>
    public enum PortType
    {
        /// <summary>
        /// 网口, Net, NET, LAN and Ethernet are all 0. Turning the number back into text gives a
        /// single name for all of them.
        /// </summary>
        网口 = 0,
        USB = 1,
        串口 = 2,
        蓝牙 = 3,
        Net = 网口,
        NET = 网口,
        LAN = 网口,
        Ethernet = 网口,
        Usb = USB,
        Serial = 串口,
        SerialPort = 串口,
        Bluetooth = 蓝牙
    }

    /// <summary>
    /// 打印驱动
    /// </summary>
    public enum DynamicLibrary
    {
        /// <summary>
        /// All three driver names are 0.
        /// </summary>
        通用打印模式 = 0,
        libPosPrinter = 通用打印模式,
        DL_None = 通用打印模式
    }

    /// <summary>
    /// 自定义小票样式
    /// </summary>
    public enum SelfDesignerEnum
    {
        Style0 = 0,
        Style1 = 1,
        Style2 = 2,
        Style3 = 3,
        Style4 = 4
    }
}
