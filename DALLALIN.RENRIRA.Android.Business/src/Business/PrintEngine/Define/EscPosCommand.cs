/*
 * Holds the ESC/POS byte sequences that drive a receipt printer, each stored as a comma-separated
 * list of decimal byte values so it can be overridden from JSON. The constructor fills in
 * defaults; with opt-in serialization only the marked properties are read, under short keys such
 * as "cut" or "doublew", and any key missing from the JSON keeps its default. The barcode, QR, and
 * feed sequences contain the letters n or m where ESC/POS expects a parameter byte.
 */
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Define
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class EscPosCommand
    {
        public EscPosCommand()
        {
            // 27 is ESC and 29 is GS; "27,64" is ESC @, which resets the printer's settings.
            InitCommand = "27,64";
            // Each size command is two three-byte commands, ESC ! and FS !, so single-byte and
            // double-byte characters change size together.
            NormalCommand = "27,33,2,28,33,2";
            DoubleWidthCommand = "27,33,32,28,33,4";
            DoubleHeightCommand = "27,33,16,28,33,8";
            // The combined values are sums of the single ones: 32+16 gives 48 and 4+8 gives 12.
            DoubleWidthHeightCommand = "27,33,48,28,33,12";
            CutPageCommand = "29,86,66";
            CashboxCommand = "27,112,0,48,192";
            // The last byte is the ASCII digit 0, 1 or 2 (48, 49, 50) for left, center and right.
            AlignLeftCommand = "27,97,48";
            AlignCenterCommand = "27,97,49";
            AlignRightCommand = "27,97,50";
            FeedBackCommand = "27,101,n";
            BeepCommand = "27,66";
            // m selects the barcode system and n gives the data length.
            BarcodeCommand = "29,107,m,n";
            BarcodeHeightCommand = "29,104,n";
            BarcodeLabelLocation = "29,72,n";
            // The sequences from here on are GS ( k; in this one n fills the low length byte and
            // the high length byte is fixed at 0.
            QrcodeStoreData = "29,40,107,n,0,49,80,48";
            // Here n is the module size, and in the next sequence it is the error correction
            // level.
            QrcodeSize = "29,40,107,3,0,49,67,n";
            QrcodeErrorCorrectionLevel = "29,40,107,3,0,49,69,n";
            // Prints the symbol saved by the store data sequence.
            QrcodePrint = "29,40,107,3,0,49,81,48";
        }

        /// <summary>
        /// 打印二维码命令
        /// </summary>
        [JsonProperty(PropertyName = "qrcodePrint")]
        public string QrcodePrint { get; set; }

        /// <summary>
        /// 设置纠错等级命令
        /// </summary>
        [JsonProperty(PropertyName = "qrcodeErrorCorrectionLevel")]
        public string QrcodeErrorCorrectionLevel { get; set; }

        /// <summary>
        /// 设置二维码大小命令
        /// </summary>
        [JsonProperty(PropertyName = "qrcodeSize")]
        public string QrcodeSize { get; set; }

        /// <summary>
        /// 存储二维码数据命令
        /// </summary>
        [JsonProperty(PropertyName = "qrcodeStoreData")]
        public string QrcodeStoreData { get; set; }

        /// <summary>
        /// 条码下方文字打印位置
        /// </summary>
        [JsonProperty(PropertyName = "barcodeLabelLocation")]
        public string BarcodeLabelLocation { get; set; }

        /// <summary>
        /// 条形码打印
        /// </summary>
        [JsonProperty(PropertyName = "barcode")]
        public string BarcodeCommand { get; set; }

        /// <summary>
        /// 条形码高度打印
        /// </summary>
        [JsonProperty(PropertyName = "barcodeHeight")]
        public string BarcodeHeightCommand { get; set; }

        /// <summary>
        /// 进纸命令----向后走纸
        /// </summary>
        [JsonProperty(PropertyName = "back")]
        public string FeedBackCommand { get; set; }

        /// <summary>
        /// 左对齐
        /// </summary>
        [JsonProperty(PropertyName = "left")]
        public string AlignLeftCommand { get; set; }

        /// <summary>
        /// 居中
        /// </summary>
        [JsonProperty(PropertyName = "center")]
        public string AlignCenterCommand { get; set; }

        /// <summary>
        /// 右对齐
        /// </summary>
        [JsonProperty(PropertyName = "right")]
        public string AlignRightCommand { get; set; }

        /// <summary>
        /// 初始化命令
        /// </summary>
        [JsonProperty(PropertyName = "init")]
        public string InitCommand { get; set; }

        /// <summary>
        /// 字体变大为标准2倍
        /// </summary>
        [JsonProperty(PropertyName = "doublew")]
        public string DoubleWidthCommand { get; set; }

        /// <summary>
        /// 切纸命令
        /// </summary>
        [JsonProperty(PropertyName = "cut")]
        public string CutPageCommand { get; set; }

        /// <summary>
        /// 字体变高为标准2倍
        /// </summary>
        [JsonProperty(PropertyName = "doubleh")]
        public string DoubleHeightCommand { get; set; }

        /// <summary>
        /// 字体变为标准
        /// </summary>
        [JsonProperty(PropertyName = "normal")]
        public string NormalCommand { get; set; }

        /// <summary>
        /// 字体变大为标准2倍高宽
        /// </summary>
        [JsonProperty(PropertyName = "double")]
        public string DoubleWidthHeightCommand { get; set; }

        /// <summary>
        /// 开钱箱命令
        /// </summary>
        [JsonProperty(PropertyName = "cashbox")]
        public string CashboxCommand { get; set; }

        /// <summary>
        /// 蜂鸣提示
        /// </summary>
        [JsonProperty(PropertyName = "beep")]
        public string BeepCommand { get; set; } = "27,66";//1B 42
    }
}
