/*
 * Describes one configured printer for JSON storage: its identity, port type, DynamicLibrary mode,
 * page width, Dpi, an EscPosCommand, per-port connection settings and output flags such as
 * cutting, beep and cash box. The constructor builds a ready default, and connection settings live
 * in the Data dictionary under the string constants below rather than in separate properties.
 * PrinterUtils reads PrintBarcodeByImage when it builds bytes and finds the cached printer by Id.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class PrinterObject : IEquatable<PrinterObject>
{
    public PrinterObject()
    {
        Id = "";
        Name = "";
        DynamicLibrary = DynamicLibrary.通用打印模式;
        PageWidth = 80;
        Dpi = 203;
        // Every connection constant gets an entry here, so all seven keys are present on a new
        // object. Equals later relies on matching keys in both dictionaries.
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add(COM_PORT_NAME, "COM1");
        data.Add(COM_PORT_BAUD, "19200");
        data.Add(LPT_NAME, "LPT1");
        data.Add(USB_PID, "0");
        data.Add(USB_VID, "0");
        data.Add(NET_IP_ADDRESS, "127.0.0.1");
        data.Add(DRIVE_NAME, "None");
        Data = data;
        EscPosCommand = new EscPosCommand();
    }

    [JsonProperty(PropertyName = "id")]
    public string Id { get; set; }

    [JsonProperty(PropertyName = "name")]
    public string Name { get; set; }

    [JsonProperty(PropertyName = "brandName")]
    public string BrandName { get; set; }

    [JsonProperty(PropertyName = "port")]
    public PortType PortType { get; set; }

    [JsonProperty(PropertyName = "dynamic")]
    public DynamicLibrary DynamicLibrary { get; set; }

    [JsonProperty(PropertyName = "width")]
    public int PageWidth { get; set; }

    [JsonProperty(PropertyName = "dpi")]
    public int Dpi { get; set; }

    /// <summary>
    /// Get-only, so the dictionary built in the constructor cannot be replaced, only its entries
    /// changed.
    /// </summary>
    [JsonProperty(PropertyName = "data")]
    public Dictionary<string, string> Data { get; }
    [JsonProperty(PropertyName = "command")]
    public EscPosCommand EscPosCommand { get; set; }

    [JsonProperty(PropertyName = "cutpager")]
    public bool CutPager { get; set; }

    [JsonProperty(PropertyName = "beep")]
    public bool Beep { get; set; }

    [JsonProperty(PropertyName = "cashbox")]
    public bool OpenCashbox { get; set; }

    [JsonProperty(PropertyName = "feedBack")]
    public int FeedBackRow { get; set; }

    [JsonProperty(PropertyName = "headerLines")]
    public int HeaderLines { get; set; }

    [JsonProperty(PropertyName = "footerLines")]
    public int FooterLines { get; set; }

    [JsonProperty(PropertyName = "rotation")]
    public int Rotation { get; set; }

    [JsonProperty(PropertyName = "printBarcodeFlag")]
    public int PrintBarcodeFlag { get; set; }

    [JsonProperty(PropertyName = "printQrcodeFlag")]
    public int PrintQrcodeFlag { get; set; }

    /// <summary>
    /// PrinterUtils treats only the value 1 as "also send the barcode or QR image". Any other value
    /// skips the image for those rows.
    /// </summary>
    [JsonProperty(PropertyName = "printBarcodeByImage")]
    public int PrintBarcodeByImage { get; set; }

    public const string COM_PORT_NAME = "port";//ＣＯＭ１
    public const string COM_PORT_BAUD = "baud";//波特率
    public const string LPT_NAME = "lpt";//lpt1
    public const string USB_PID = "pid";//0
    public const string USB_VID = "vid";//0
    public const string NET_IP_ADDRESS = "ip";//127.0.0.1
    public const string DRIVE_NAME = "drive";//驱动名称

    /// <summary>
    /// Returns true only when both Data dictionaries have the same count, every key of this one
    /// maps to an equal string in other, and PortType, Name and Id match. BrandName, page, Dpi and
    /// flag settings are not compared. Example: same Id, Name and port, but baud "9600" against
    /// "19200", gives false.
    /// </summary>
    public bool Equals(PrinterObject other)
    {
        if (other == null) return false;

        if (this.Data.Keys.Count != other.Data.Keys.Count) { return false; }

        foreach (var key in this.Data.Keys)
        { if (!this.Data[key].Equals(other.Data[key])) { return false; } }

        if (this.PortType == other.PortType && this.Name == other.Name && this.Id == other.Id)
        {
            return true;
        }
        return false;
    }

    public override string ToString()
    {
        return Name;
    }
}
