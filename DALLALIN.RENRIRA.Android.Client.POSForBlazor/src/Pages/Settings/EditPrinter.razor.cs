/*
 * Blazor page for adding or editing one printer and choosing which ticket kinds are routed to it.
 * OnInitializedAsync first lists the USB, serial and Bluetooth devices. When an EditId is given,
 * it then loads the cached printer and its tickets into the bound fields through InitDatas;
 * otherwise it only loads the brand list. GetPrinter checks the form with SaveBefore and builds a
 * PrinterItem from the fields and the chosen brand's command set. SavePrinter stores that item
 * with a ticket list built from the checkboxes, TestPrinter sends a short sample to it without
 * saving, and DeletePrinter removes the item loaded for editing. The selected ticket type decides
 * which checkbox fields count and which brand type is offered.
 */
using System.Text;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings;

[Route("/edit-printer")]
[Route("/edit-printer/{EditId}")]
public partial class EditPrinter : BasePage
{
    /// <summary>
    /// Used after saving, deleting or a failed edit lookup to go back to the "printer-manager"
    /// page.
    /// </summary>
    [Inject] private NavigationManager navigationManager { get; set; } = default!;
    [Inject] private BusinessDataService BusinessDataService { get; set; } = default!;

    /// <summary>
    /// Values are rotation angles in degrees kept as strings; GetPrinter turns the selection into
    /// item.Rotation with ToInt, and InitDatas turns it back with ToStr.
    /// </summary>
    private List<SelectedItem> tagRotations = new()
    {
        new SelectedItem() {Text = "不旋转", Value = "0"},
        new SelectedItem() {Text = "旋转180度", Value = "180"},
    };

    private string selectedTagRotation = "0";

    /// <summary>
    /// Values are PrintTicketType names, so every ticket-type check in this page is a string
    /// comparison against ToString() of the enum member.
    /// </summary>
    private List<SelectedItem> printerTicketType = new()
    {
        new SelectedItem() {Text = "前台小票", Value = PrintTicketType.Ticket_Receipt.ToString()},
        new SelectedItem() {Text = "标签", Value = PrintTicketType.Ticket_Label.ToString()},
    };

    /// <summary>
    /// Starts as the receipt type, so a new printer is offered brands of Type 1 by
    /// ChangePrinterBrands.
    /// </summary>
    private string selectedPrinterTicketType = PrintTicketType.Ticket_Receipt.ToString();

    /// <summary>
    /// Values are PortType names; this matches InitDatas, which parses the stored item.Port back
    /// with Enum.Parse.
    /// </summary>
    private List<SelectedItem> printerPorts = new()
    {
        new SelectedItem() {Text = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.USB.ToString(), Value = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.USB.ToString()},
        new SelectedItem() {Text = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.Ethernet.ToString(), Value = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.Ethernet.ToString()},
        new SelectedItem() {Text = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.Serial.ToString(), Value = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.Serial.ToString()},
        new SelectedItem() {Text = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.Bluetooth.ToString(), Value = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.Bluetooth.ToString()},
    };

    /// <summary>
    /// The selected port decides which single address field GetPrinter copies: IP, USB driver,
    /// serial port or Bluetooth driver.
    /// </summary>
    private DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType selectedPrinterPort = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.USB;

    private string printerName = "打印机";
    private string printerIp;

    private string printerBrand;
    /// <summary>
    /// Filled by ChangePrinterBrands and null until it runs; it holds brand Ids as values, which
    /// GetPrinter looks up again in the cache.
    /// </summary>
    private List<SelectedItem> printerBrands;
    private string printerBeep = "蜂鸣";

    /// <summary>
    /// Choices 0 through 20, which makes 21 entries.
    /// </summary>
    private List<int> printEmptyLines = new()
    {
        0,
        1,
        2,
        3,
        4,
        5,
        6,
        7,
        8,
        9,
        10,
        11,
        12,
        13,
        14,
        15,
        16,
        17,
        18,
        19,
        20
    };

    /// <summary>
    /// Kept as text and converted with Convert.ToInt32 in GetPrinter, so text that is not a whole
    /// number throws there.
    /// </summary>
    private string printPageWidth = "80";

    private string printCutType = "全切";

    /// <summary>
    /// Each bool from here to 水吧贴杯签 stands for one ticket name routed to this printer. InitDatas
    /// sets them from cached PrinterTickets, and SavePrinter turns each true one into a
    /// PrinterTicket. Only the receipt group counts for receipt printers, and only 包装价签 and 水吧贴杯签
    /// count for label printers.
    /// </summary>
    private bool 结账单;
    /// <summary>
    /// Copies of the 结账单 ticket; the other tickets are saved with one copy.
    /// </summary>
    private int printCheckOutQuantity = 1;
    private bool 交班单;
    private bool 挂单;
    private bool 寄存单;
    private bool 营业日报;
    private bool 会员卡充值;
    private bool 会员卡退卡;
    private bool 会员卡换卡;
    private bool 会员计次充值;
    private bool 会员计次消费;
    private bool 会员兑换礼品;
    private bool 会员兑换储值;
    private bool 微信订单小票;
    private bool 快速盘点单;
    private bool 购买PLUS会员;
    private bool 配送退货单;
    private bool 会员卡错冲小票;
    private bool 报损单;
    private bool 商品汇总;
    private bool 包装价签;
    private bool 水吧贴杯签;
    private bool printBarcodeFlag;
    private bool printBarcodeByImage;
    private bool printQrcodeFlag;
    private int printDelay;
    private int printHeaderLines;
    private int printBackLines;
    private int printFooterLines;

    /// <summary>
    /// The cached printer when editing and null when adding. GetPrinter uses it to choose between a
    /// clone and a new item, and DeletePrinter passes it on.
    /// </summary>
    private PrinterItem _printerItem;
    [Parameter] public string EditId { get; set; }
    private IEnumerable<SelectedItem> serialDeviceList;
    private IEnumerable<SelectedItem> usbDeviceList;
    private IEnumerable<SelectedItem> bluetoothDeviceList;
    private string serialDeviceName;
    private string usbDeviceName;
    private string bluetoothDeviceName;
    /// <summary>
    /// Nullable so it stays null until OnInitializedAsync asks whether Bluetooth is open.
    /// </summary>
    private bool? bluetoothStatus;

    /// <summary>
    /// Device lists are filled before the edit lookup, so they are ready even if the lookup fails
    /// and the page navigates away.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        //USB打印机
        usbDeviceList = USBPrinter.GetAllUsbPrinters().Select(t => new SelectedItem()
        {
            Text = t,
            Value = t
        });
        //串口打印机
        var serialDevices = await DeviceManager.GetTtyDevicesPath();
        // Each device path becomes both the text and the value of its option, so the stored
        // SerialPort is the raw path.
        serialDeviceList = serialDevices.Select(t => new SelectedItem()
        {
            Text = t,
            Value = t
        });
        //蓝牙打印机
        bluetoothStatus = BluetoothPrinter.IsBluetoothOpen();
        // Paired Bluetooth printers are only queried when the adapter reports open; otherwise
        // bluetoothDeviceList stays null.
        if (bluetoothStatus.HasValue && bluetoothStatus.Value)
        {
            serialDevices = await BluetoothPrinter.GetAllBluetoothPrinters();
            // The null-conditional operator leaves the list null if GetAllBluetoothPrinters
            // returns null.
            bluetoothDeviceList = serialDevices?.Select(t => new SelectedItem()
            {
                Text = t,
                Value = t
            });
        }

        //编辑
        if (!string.IsNullOrWhiteSpace(EditId))
        {
            // The lookup runs against the in-memory BusinessDataCache, and Find yields the first
            // printer with a matching Id or null.
            _printerItem = BusinessDataCache.Cache.PrinterItems.Find(t => t.Id == EditId);
            if (_printerItem == null)
            {
                // The early return skips base.OnInitializedAsync as well as InitDatas.
                await AlertDialog.ShowErrorMessage("编辑的数据不存在");
                navigationManager.NavigateTo("printer-manager", false, false);
                return;
            }

            // InitDatas ends by calling ChangePrinterBrands, so both branches load the brand list.
            InitDatas(_printerItem);
        }
        else
            ChangePrinterBrands();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="item"></param>
    private void InitDatas(PrinterItem item)
    {
        printerName = item.Name;
        // The ticket type is restored first, because both the checkbox branch below and
        // ChangePrinterBrands depend on it.
        selectedPrinterTicketType = item.TicketType;
        printerBrand = item.BrandId;
        if (!string.IsNullOrWhiteSpace(printerBrand))
        {
            var brand = BusinessDataCache.Cache.PrinterBrands.Find(t => t.Id == printerBrand);
        }

        serialDeviceName = item.SerialPort;
        // USB and Bluetooth share the DriverName field, so both device names load from it;
        // GetPrinter writes back only the one for the selected port.
        usbDeviceName = item.DriverName;
        bluetoothDeviceName = item.DriverName;
        // Enum.Parse throws if the stored Port is not exactly a PortType name.
        selectedPrinterPort = Enum.Parse<PortType>(item.Port);
        printPageWidth = item.PageWidth.ToStr();
        printCutType = item.CutType;
        printerBeep = item.BeepType;
        selectedTagRotation = item.Rotation.ToStr();
        // Flags are stored as integers; only 1 reads as true, and any other value reads as false.
        printBarcodeFlag = item.PrintBarcodeFlag == 1;
        printBarcodeByImage = item.PrintBarcodeByImage == 1;
        printQrcodeFlag = item.PrintQrcodeFlag == 1;
        printerIp = item.IpAddress;
        printHeaderLines = item.HeaderLines;
        printFooterLines = item.FooterLines;
        printBackLines = item.BackLines;
        printDelay = item.Delay;
        // Collects every ticket row linked to this printer; the checkboxes below are set by
        // matching the ticket name exactly.
        var printTickets = BusinessDataCache.Cache.PrinterTickets.FindAll(t => t.PrinterId == item.Id);
        if (selectedPrinterTicketType == PrintTicketType.Ticket_Receipt.ToString())
        {
            var checkoutPrintTicket = printTickets.Find(t => t.PrintTicket == "结账单");
            结账单 = checkoutPrintTicket != null;
            // If there is no 结账单 row, the quantity becomes 0 rather than the field's default of 1.
            printCheckOutQuantity = checkoutPrintTicket?.Copies??0;
            交班单 = printTickets.Exists(t => t.PrintTicket == "交班单");
            挂单 = printTickets.Exists(t => t.PrintTicket == "挂单");
            寄存单 = printTickets.Exists(t => t.PrintTicket == "寄存单");
            营业日报 = printTickets.Exists(t => t.PrintTicket == "营业日报");
            会员卡充值 = printTickets.Exists(t => t.PrintTicket == "会员卡充值");
            会员卡退卡 = printTickets.Exists(t => t.PrintTicket == "会员卡退卡");
            会员卡换卡 = printTickets.Exists(t => t.PrintTicket == "会员卡换卡");
            会员计次充值 = printTickets.Exists(t => t.PrintTicket == "会员计次充值");
            会员计次消费 = printTickets.Exists(t => t.PrintTicket == "会员计次消费");
            会员兑换礼品 = printTickets.Exists(t => t.PrintTicket == "会员兑换礼品");
            会员兑换储值 = printTickets.Exists(t => t.PrintTicket == "会员兑换储值");
            微信订单小票 = printTickets.Exists(t => t.PrintTicket == "微信订单小票");
            快速盘点单 = printTickets.Exists(t => t.PrintTicket == "快速盘点单");
            购买PLUS会员 = printTickets.Exists(t => t.PrintTicket == "购买PLUS会员");
            配送退货单 = printTickets.Exists(t => t.PrintTicket == "配送退货单");
            会员卡错冲小票 = printTickets.Exists(t => t.PrintTicket == "会员卡错冲小票");
            报损单 = printTickets.Exists(t => t.PrintTicket == "报损单");
            商品汇总 = printTickets.Exists(t => t.PrintTicket == "商品汇总");
        }
        else
        {
            // Label printers only carry the two label tickets, so the receipt checkboxes keep
            // their defaults.
            包装价签 = printTickets.Exists(t => t.PrintTicket == "包装价签");
            水吧贴杯签 = printTickets.Exists(t => t.PrintTicket == "水吧贴杯签");
        }

        // Runs after selectedPrinterTicketType is restored, so the brand list matches the stored
        // type.
        ChangePrinterBrands();
    }

    /// <summary>
    /// Receipt type lists brands with Type 1 and label type lists brands with Type 2; any other
    /// ticket type value leaves printerBrands as it was.
    /// </summary>
    private void ChangePrinterBrands()
    {
        if (selectedPrinterTicketType == PrintTicketType.Ticket_Receipt.ToString())
        {
            printerBrands = BusinessDataCache.Cache.PrinterBrands.FindAll(t => t.Type == 1).Select(t => new SelectedItem
            {
                Text = t.BrandName,
                Value = t.Id
            }).ToList();
        }
        else if (selectedPrinterTicketType == PrintTicketType.Ticket_Label.ToString())
        {
            printerBrands = BusinessDataCache.Cache.PrinterBrands.FindAll(t => t.Type == 2).Select(t => new SelectedItem
            {
                Text = t.BrandName,
                Value = t.Id
            }).ToList();
        }
    }

    /// <summary>
    /// Returns null when SaveBefore rejects the form, and callers stop on null. Otherwise it builds
    /// the item without saving anything.
    /// </summary>
    private async Task<PrinterItem> GetPrinter()
    {
        if (!await SaveBefore())
        {
            return null;
        }

        PrinterItem item = null;
        // Editing works on a copy of the cached item so its Id and any fields not set here are
        // kept, while a test print leaves the cache as saved. Adding starts from a fresh PrinterItem.
        if (_printerItem == null)
            item = new PrinterItem();
        else
            item = _printerItem.DeepCloneByEmit();
        item.Name = printerName;
        item.TicketType = selectedPrinterTicketType;
        var brand = string.IsNullOrWhiteSpace(printerBrand)
            ? null
            : BusinessDataCache.Cache.PrinterBrands.Find(t => t.Id == printerBrand);
        // DynamicLibrary is reset to DL_None first, so an empty or unknown brand Id leaves
        // DL_None; a found brand overwrites it below.
        item.DynamicLibrary = DynamicLibrary.DL_None.ToStr();
        if (brand != null)
        {
            // The brand's command strings and settings are copied onto the item, so the saved
            // printer carries its own command set. TenantId is set only on this path.
            item.TenantId = BusinessConsts.TenantId;
            item.BrandId = brand.Id;
            item.BrandName = brand.BrandName;
            item.DynamicLibrary = brand.DynamicLibrary;
            item.Type = brand.Type;
            item.Dpi = brand.Dpi;
            item.InitCommand = brand.InitCommand;
            item.DoubleWidthCommand = brand.DoubleWidthCommand;
            item.DoubleHeightCommand = brand.DoubleHeightCommand;
            item.DoubleWidthHeightCommand = brand.DoubleWidthHeightCommand;
            item.NormalCommand = brand.NormalCommand;
            item.CutPageCommand = brand.CutPageCommand;
            item.CashboxCommand = brand.CashboxCommand;
            item.AlignCenterCommand = brand.AlignCenterCommand;
            item.AlignLeftCommand = brand.AlignLeftCommand;
            item.AlignRightCommand = brand.AlignRightCommand;
            item.FeedBackCommand = brand.FeedBackCommand;
            item.BeepCommand = brand.BeepCommand;
            item.UserDefined = brand.UserDefined;
            item.DataBit = brand.DataBit;
        }

        item.Port = selectedPrinterPort.ToStr();
        // For example, "80" becomes 80; PageWidth is an int while the field is bound as text.
        item.PageWidth = Convert.ToInt32(printPageWidth);
        item.CutType = Convert.ToString(printCutType);
        item.BeepType = Convert.ToString(printerBeep);
        item.Rotation = selectedTagRotation.ToInt();
        item.PrintBarcodeFlag = printBarcodeFlag ? 1 : 0;
        item.PrintBarcodeByImage = printBarcodeByImage ? 1 : 0;
        item.PrintQrcodeFlag = printQrcodeFlag ? 1 : 0;
        // Only the field for the selected port is written. When editing, the clone keeps the
        // others, e.g. switching from Ethernet to USB leaves the old IpAddress on the item.
        if (selectedPrinterPort == PortType.Ethernet)
        {
            item.IpAddress = printerIp;
        }
        else if (selectedPrinterPort == PortType.USB)
        {
            item.DriverName = usbDeviceName;
        }
        else if (selectedPrinterPort == PortType.Serial)
        {
            item.SerialPort = serialDeviceName;
        }
        else if (selectedPrinterPort == PortType.Bluetooth)
        {
            item.DriverName = bluetoothDeviceName;
        }

        // Header, footer and back lines come straight from the int fields; the 0 to 20 choice list
        // is not checked here.
        item.HeaderLines = printHeaderLines;
        item.FooterLines = printFooterLines;
        item.BackLines = printBackLines;
        item.Delay = printDelay;


        // Status, CreateUser and CreateDate are stamped on every call, for edits and test prints
        // as well as for new printers.
        item.Status = 0;
        item.CreateUser = BusinessConsts.Worker.No;
        item.CreateDate = DateTimeUtil.GetNowFormat();
        return item;
    }

    private Task SavePrinter() =>
        Invoke(async () =>
        {
            PrinterItem item = await GetPrinter();
            if (item == null)
            {
                return;
            }

            // The ticket list is rebuilt from the checkboxes on every save; SavePrinterItem
            // receives only the tickets whose flag is true.
            List<PrinterTicket> printTickets = new List<PrinterTicket>();
            if (selectedPrinterTicketType == PrintTicketType.Ticket_Receipt.ToString())
            {
                if (结账单)
                {
                    // Only 结账单 takes its copy count from the form; every other ticket below is
                    // saved with one copy.
                    printTickets.Add(new PrinterTicket() { PrintTicket = "结账单", TenantId = BusinessConsts.TenantId,Copies = this.printCheckOutQuantity });
                }

                if (交班单)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "交班单", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (挂单)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "挂单", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (寄存单)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "寄存单", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (营业日报)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "营业日报", TenantId = BusinessConsts.TenantId ,Copies = 1});
                }

                if (会员卡充值)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "会员卡充值", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (会员卡退卡)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "会员卡退卡", TenantId = BusinessConsts.TenantId ,Copies = 1});
                }

                if (会员卡换卡)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "会员卡换卡", TenantId = BusinessConsts.TenantId ,Copies = 1});
                }

                if (会员计次充值)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "会员计次充值", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (会员计次消费)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "会员计次消费", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (会员兑换礼品)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "会员兑换礼品", TenantId = BusinessConsts.TenantId ,Copies = 1});
                }

                if (会员兑换储值)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "会员兑换储值", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (微信订单小票)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "微信订单小票", TenantId = BusinessConsts.TenantId ,Copies = 1});
                }

                if (快速盘点单)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "快速盘点单", TenantId = BusinessConsts.TenantId ,Copies = 1});
                }

                if (购买PLUS会员)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "购买PLUS会员", TenantId = BusinessConsts.TenantId ,Copies = 1});
                }

                if (配送退货单)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "配送退货单", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (会员卡错冲小票)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "会员卡错冲小票", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (报损单)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "报损单", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (商品汇总)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "商品汇总", TenantId = BusinessConsts.TenantId ,Copies = 1});
                }
            }
            else
            {
                if (包装价签)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "包装价签", TenantId = BusinessConsts.TenantId,Copies = 1});
                }

                if (水吧贴杯签)
                {
                    printTickets.Add(new PrinterTicket() { PrintTicket = "水吧贴杯签", TenantId = BusinessConsts.TenantId,Copies = 1});
                }
            }

            if (printTickets != null && printTickets.Count > 0)
            {
                foreach (var printTicket in printTickets)
                {
                    // Each ticket is linked to the built item by Id and Name and stamped with the
                    // current time and worker number.
                    printTicket.PrinterId = item.Id;
                    printTicket.PrinterName = item.Name;
                    printTicket.CreateDate = DateTimeUtil.GetNowFormat();
                    printTicket.CreateUser = BusinessConsts.Worker.No;
                }
            }

            // The item and the whole ticket list go to SavePrinterItem together, and the list is
            // empty when no box is checked.
            await SettingBusiness.Instance.SavePrinterItem(item, printTickets);
            navigationManager.NavigateTo("printer-manager", false, false);
        });

    /// <summary>
    /// Builds the printer from the current form through GetPrinter and prints a sample without
    /// saving; label printers get an error message instead.
    /// </summary>
    private async Task TestPrinter()
    {
        PrinterItem item = await GetPrinter();
        if (item == null)
        {
            return;
        }

        if (selectedPrinterTicketType == PrintTicketType.Ticket_Receipt.ToString())
        {
            await Invoke(async () =>
            {
                // The temporary printer comes from the unsaved item, so the form's current port
                // and brand commands are what get tested.
                var printer = PrinterFactory.GetTempPrinter(item);
                if (selectedPrinterTicketType == PrintTicketType.Ticket_Receipt.ToString())
                {
                    // The sample is shaped as a single 结账单 copy so that it goes through the
                    // receipt conversion with this item's settings.
                    PrinterObject printerObject = PrintHelper.ConvertPrinterObject(new PrinterTicket( ) { Copies = 1,PrintTicket = "结账单",PrinterItem = item}, false);
                    // Two rows are sent: a centered title line and a left-aligned line of digits,
                    // both in normal format.
                    var printContent = new List<PrintContent>()
                    {
                        new PrintContent()
                        {
                            AlignStyle = AlignStyle.CENTER,
                            Content = new StringBuilder("测试打印"),
                            Format = RowFormat.Normal
                        },
                        new PrintContent()
                        {
                            AlignStyle = AlignStyle.LEFT,
                            Content = new StringBuilder("1234567890"),
                            Format = RowFormat.Normal
                        }
                    };
                    var result = new PrinterTemplate().Parse(printerObject, printContent, 0, 0);
                    // Item3 holds the byte arrays sent to the printer, and Item2 holds a message.
                    Tuple<bool, string, List<byte[]>> resultData = PrinterUtils.GetPrintContent(printerObject, result);
                    if (resultData != null)
                    {
                        // The print runs on a thread-pool task, so the page does not wait for it
                        // to finish.
                        Task.Run(() => printer.Print(resultData.Item3, true));
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage(resultData.Item2);
                    }
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("未实现！");
                }
            });
        }
        else
        {
            await AlertDialog.ShowErrorMessage("不支持标签打印测试");
        }
    }

    private async Task DeletePrinter()
    {
        // Deletion happens only when the confirm dialog returns Yes; after that the page goes back
        // to the printer list.
        if (await AlertDialog.ShowConfirm("确定删除吗？") == DialogResult.Yes)
        {
            await SettingBusiness.Instance.DeletePrinterItem(_printerItem);
            navigationManager.NavigateTo("printer-manager", false, false);
        }
    }

    /// <summary>
    /// Only two rules are checked: the name must be non-empty, and the IP must be non-empty for
    /// Ethernet. Device names and page width are not checked here.
    /// </summary>
    private async Task<bool> SaveBefore()
    {
        if (string.IsNullOrEmpty(printerName))
        {
            await AlertDialog.ShowInfoMessage("打印机名称必填");
            return false;
        }

        if (selectedPrinterPort == PortType.Ethernet)
        {
            if (string.IsNullOrEmpty(printerIp))
            {
                await AlertDialog.ShowInfoMessage("打印机IP必填");
                return false;
            }
        }

        return true;
    }
}
