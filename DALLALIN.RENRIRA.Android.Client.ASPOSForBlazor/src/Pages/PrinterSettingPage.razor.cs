/*
 * Drives a Blazor page that edits one receipt printer's settings and the list of ticket kinds it
 * prints. On first load it scans the USB, serial and, when Bluetooth is on, Bluetooth devices for
 * the pickers. It then copies the first cached printer, if any, into the form fields; with no
 * cached printer the form keeps its defaults and only the brand list is loaded. Save and Test both
 * go through GetPrinter, which validates the form and turns it into a PrinterItem. Save stores
 * that item with one ticket row per checked kind and navigates back; Test prints two sample lines
 * without storing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Pages
{
    /// <summary>
    /// 打印机设置
    /// </summary>
    [Route("/printer-setting")]
    public class PrinterSettingPage : BasePage
    {
        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree. It is only read in
        /// SavePrinter, after a save, to leave the page, so it is set by the time any click reaches
        /// it.
        /// </summary>
        private GoBackNavComp refGoBackNav = null!;

        /// <summary>
        /// 端口
        /// </summary>
        private PortType selectedPrinterPort = PortType.USB;

        /// <summary>
        /// 打印机名称
        /// </summary>
        private string printerName = "打印机";

        /// <summary>
        /// 打印机IP
        /// </summary>
        private string printerIp;

        /// <summary>
        /// 适配品牌
        /// </summary>
        private string printerBrand;
        /// <summary>
        /// Rebuilt from the cached brand list by ChangePrinterBrands. OnInitializedAsync calls it
        /// on both of its paths, so it is set before the first render.
        /// </summary>
        private List<SelectedItem> printerBrands = null!;

        /// <summary>
        /// Copied to and from PrinterItem.TicketType as a string; this page shows no control that
        /// changes it.
        /// </summary>
        private string selectedPrinterTicketType = PrintTicketType.结账单.ToString();

        /// <summary>
        /// Each of these flags maps to one PrinterTicket row, matched by the same Chinese text.
        /// InitDatas sets a flag when a saved ticket with that text exists for the printer, and
        /// SavePrinter adds a row for each flag that is true. For a new printer, only the first two
        /// start checked.
        /// </summary>
        private bool 结账单 = true;
        private bool 交班单 = true;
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

        /// <summary>
        /// 打印蜂鸣设置
        /// </summary>
        private string printerBeep = "蜂鸣";

        /// <summary>
        /// Held as a string for the form and parsed back in GetPrinter with TryConvertUtil, with 0
        /// given as the fallback.
        /// </summary>
        private string selectedTagRotation = "0";

        /// <summary>
        /// 条码打印
        /// </summary>
        private bool printBarcodeFlag = false;

        /// <summary>
        /// 图片条码
        /// </summary>
        private bool printBarcodeByImage = false;

        /// <summary>
        /// 二维码打印
        /// </summary>
        private bool printQrcodeFlag = false;

        /// <summary>
        /// 包装价签
        /// </summary>
        private bool 包装价签;

        /// <summary>
        /// 水吧贴杯签
        /// </summary>
        private bool 水吧贴杯签;

        /// <summary>
        /// 纸宽度
        /// </summary>
        private string printPageWidth = "80";

        /// <summary>
        /// 纸张切割
        /// </summary>
        private string printCutType = "全切";

        /// <summary>
        /// 打印延迟等待
        /// </summary>
        private int printDelay;

        /// <summary>
        /// 页头行数
        /// </summary>
        private int printHeaderLines;

        /// <summary>
        /// 页背行数
        /// </summary>
        private int printBackLines;

        /// <summary>
        /// 页尾行数
        /// </summary>
        private int printFooterLines;

        /// <summary>
        /// 打印份数
        /// </summary>
        private int printCheckOutQuantity = 1;

        /// <summary>
        /// The first printer in the cache, or null when none exists. Null makes GetPrinter build a
        /// new PrinterItem instead of cloning, and it makes OnInitializedAsync skip InitDatas.
        /// </summary>
        private PrinterItem _printerItem;

        /// <summary>
        /// Text is the member name shown; Value is the enum's own string (PortType.ToString, the
        /// name saved as the printer's port), so RadioList&lt;PortType&gt; finds the selected item.
        /// </summary>
        private List<SelectedItem> printerPorts = new List<SelectedItem>()
        {
            new ()
            {
                Text = nameof(PortType.USB),Value = PortType.USB.ToString(),
            },
            new ()
            {
                Text = nameof(PortType.Net),Value = PortType.Net.ToString()
            },
            new ()
            {
                Text = nameof(PortType.Serial),Value = PortType.Serial.ToString()
            },
            new ()
            {
                Text = nameof(PortType.Bluetooth),Value = PortType.Bluetooth.ToString()
            }
        };
        /// <summary>
        /// The three picker sources hold device paths or names, with Text and Value both set to the
        /// same string. bluetoothDeviceList stays null when Bluetooth is not reported open or the
        /// scan returns null.
        /// </summary>
        private IEnumerable<SelectedItem> serialDeviceList;
        private IEnumerable<SelectedItem> usbDeviceList;
        private IEnumerable<SelectedItem> bluetoothDeviceList;
         /// <summary>
        /// 串行设备名称
        /// </summary>
        private string serialDeviceName;

        /// <summary>
        /// USB设备名称
        /// </summary>
        private string usbDeviceName;

        /// <summary>
        /// 蓝牙设备名称
        /// </summary>
        private string bluetoothDeviceName;

        /// <summary>
        /// 蓝牙状态
        /// </summary>
        private bool? bluetoothStatus;

        /// <summary>
        /// Device lists are loaded before the saved printer is copied in. That way the pickers
        /// already hold items when InitDatas sets their selected values, and the first render shows
        /// both together.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //加载USB打印机
            usbDeviceList = USBPrinter.GetAllUsbPrinters().Select(t => new SelectedItem() { Text = t, Value = t });

            //加载串口打印机
            var paths = await DeviceManager.GetTtyDevicesPath();
            // The same paths variable is reused for the Bluetooth scan below. serialDeviceList
            // keeps its own projection over the serial result.
            serialDeviceList = paths.Select(t => new SelectedItem() { Text = t, Value = t });

            // IsBluetoothOpen returns a nullable bool. Only an explicit true runs the Bluetooth
            // scan; null and false skip it.
            bluetoothStatus = BluetoothPrinter.IsBluetoothOpen();
            if (bluetoothStatus.HasValue && bluetoothStatus.Value)
            {
                //加载蓝牙打印机
                paths = await BluetoothPrinter.GetAllBluetoothPrinters();
                // The null-conditional keeps a null scan result from throwing; the list is then
                // left null.
                bluetoothDeviceList = paths?.Select(t => new SelectedItem() { Text = t, Value = t });
            }

            // Only one printer is edited on this page, so only the first cached entry is loaded.
            _printerItem = BusinessDataCache.Cache.PrinterItems.FirstOrDefault();
            if (_printerItem != null)
            {
                InitDatas(_printerItem);
            }
            else
            {
                // A new printer still needs the brand choices, so the brand list is built here
                // without copying any fields.
                ChangePrinterBrands();
            }
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// Copies a stored PrinterItem into the form fields, turning its int and enum values into
        /// the string and bool shapes the controls bind to. It finishes by rebuilding the brand
        /// list.
        /// </summary>
        private void InitDatas(PrinterItem item)
        {
            printerName = item.Name;
            selectedPrinterTicketType = item.TicketType;

            printerBrand = item.BrandId;
            if (!string.IsNullOrWhiteSpace(printerBrand))
            {
                var serverBrand = BusinessDataCache.Cache.PrinterBrands.Find(t => t.Id == printerBrand);
            }
            serialDeviceName = item.SerialPort;
            // USB and Bluetooth printers share the DriverName column. Both names get the same
            // stored value, and GetPrinter writes back only the one for the selected port.
            usbDeviceName = item.DriverName;
            bluetoothDeviceName = item.DriverName;
            // Enum.Parse throws when item.Port is not the name or number of a PortType member. A
            // stored port string has to parse that way before the page can open.
            selectedPrinterPort = (PortType)Enum.Parse(typeof(PortType), item.Port);
            // Turned into text so it can match the "58" and "80" values offered by the width
            // picker.
            printPageWidth = item.PageWidth.ToStr();
            printCutType = item.CutType;
            printerBeep = item.BeepType;
            selectedTagRotation = item.Rotation.ToStr();
            // The stored flags are ints where 1 means on; any other value reads as off.
            printBarcodeFlag = item.PrintBarcodeFlag == 1;
            printBarcodeByImage = item.PrintBarcodeByImage == 1;
            printQrcodeFlag = item.PrintQrcodeFlag == 1;
            printerIp = item.IpAddress;
            printHeaderLines = item.HeaderLines;
            printFooterLines = item.FooterLines;
            printBackLines = item.BackLines;
            printDelay = item.Delay;

            // Only ticket rows for this printer's Id count. Each Exists check below turns the
            // presence of a matching text into a checked box.
            var tickets = BusinessDataCache.Cache.PrinterTickets.FindAll(t => t.PrinterId == item.Id);
            var checkoutticket = tickets.Find(t => t.PrintTicket == "结账单");
            结账单 = checkoutticket != null;
            // The checkout row is the only one whose copy count is shown. If no such row exists,
            // the quantity becomes 0, not the field's default of 1.
            printCheckOutQuantity = checkoutticket?.Copies ?? 0;
            交班单 = tickets.Exists(t => t.PrintTicket == "交班单");
            挂单 = tickets.Exists(t => t.PrintTicket == "挂单");
            寄存单 = tickets.Exists(t => t.PrintTicket == "寄存单");
            营业日报 = tickets.Exists(t => t.PrintTicket == "营业日报");
            会员卡充值 = tickets.Exists(t => t.PrintTicket == "会员卡充值");
            会员卡退卡 = tickets.Exists(t => t.PrintTicket == "会员卡退卡");
            会员卡换卡 = tickets.Exists(t => t.PrintTicket == "会员卡换卡");
            会员计次充值 = tickets.Exists(t => t.PrintTicket == "会员计次充值");
            会员计次消费 = tickets.Exists(t => t.PrintTicket == "会员计次消费");
            会员兑换礼品 = tickets.Exists(t => t.PrintTicket == "会员兑换礼品");
            会员兑换储值 = tickets.Exists(t => t.PrintTicket == "会员兑换储值");
            微信订单小票 = tickets.Exists(t => t.PrintTicket == "微信订单小票");
            快速盘点单 = tickets.Exists(t => t.PrintTicket == "快速盘点单");
            购买PLUS会员 = tickets.Exists(t => t.PrintTicket == "购买PLUS会员");
            配送退货单 = tickets.Exists(t => t.PrintTicket == "配送退货单");
            会员卡错冲小票 = tickets.Exists(t => t.PrintTicket == "会员卡错冲小票");
            报损单 = tickets.Exists(t => t.PrintTicket == "报损单");
            商品汇总 = tickets.Exists(t => t.PrintTicket == "商品汇总");
            ChangePrinterBrands();
        }
        /// <summary>
        /// Only brands with Type 1 are offered. Value holds the brand Id, so printerBrand stores an
        /// Id, which GetPrinter later looks up in the same cache.
        /// </summary>
        private void ChangePrinterBrands()
        {
            printerBrands = BusinessDataCache.Cache.PrinterBrands.FindAll(t => t.Type == 1).Select(t => new SelectedItem() { Text = t.BrandName, Value = t.Id }).ToList();
        }
        /// <summary>
        /// Shows an info dialog and returns false on the first failed check. A name is always
        /// needed; an IP is needed only for the Net port. Serial, USB and Bluetooth pass without a
        /// device being picked.
        /// </summary>
        private async Task<bool> SaveBefore()
        {
            if (string.IsNullOrEmpty(printerName))
            {
                await AlertDialog.ShowInfoMessage("打印机名称必填");
                return false;
            }
            if (selectedPrinterPort == PortType.Net && string.IsNullOrEmpty(printerIp))
            {
                await AlertDialog.ShowInfoMessage("打印机IP必填");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Used by both SavePrinter and TestPrinter. It returns null when validation fails, and
        /// both callers stop on null.
        /// </summary>
        private async Task<PrinterItem?> GetPrinter()
        {
            if (!await SaveBefore())
                return null;
            PrinterItem item = null;
            // An existing printer is copied from the cached instance, so a test print leaves the
            // cache as saved; a save writes the copy and reloads the cache.
            if (_printerItem == null)
            {
                item = new PrinterItem();
            }
            else
            {
                item = _printerItem.DeepCloneByEmit();
            }
            item.Name = printerName;
            item.TicketType = selectedPrinterTicketType;
            // A blank brand skips the lookup. An Id not found in the cache also gives null, and
            // then the brand block below is skipped.
            var brandItem = !string.IsNullOrWhiteSpace(printerBrand) ? BusinessDataCache.Cache.PrinterBrands.Find(t => t.Id == printerBrand) : null;
            // Set as the default first, so a printer without a matched brand still names a
            // library. The brand block overwrites it when a brand is found.
            item.DynamicLibrary = DynamicLibrary.libPosPrinter.ToStr();
            // The brand's command set, Dpi, type and data bits are copied onto the printer.
            // Without a matched brand, a cloned existing printer keeps its earlier brand fields,
            // and a new one keeps whatever PrinterItem starts with.
            if (brandItem != null)
            {
                item.TenantId = BusinessConsts.TenantId;
                item.BrandId = brandItem.Id;
                item.BrandName = brandItem.BrandName;
                item.DynamicLibrary = brandItem.DynamicLibrary;
                item.Type = brandItem.Type;
                item.Dpi = brandItem.Dpi;
                item.InitCommand = brandItem.InitCommand;
                item.DoubleWidthCommand = brandItem.DoubleWidthCommand;
                item.DoubleHeightCommand = brandItem.DoubleHeightCommand;
                item.DoubleWidthHeightCommand = brandItem.DoubleWidthHeightCommand;
                item.NormalCommand = brandItem.NormalCommand;
                item.CutPageCommand = brandItem.CutPageCommand;
                item.CashboxCommand = brandItem.CashboxCommand;
                item.AlignCenterCommand = brandItem.AlignCenterCommand;
                item.AlignLeftCommand = brandItem.AlignLeftCommand;
                item.AlignRightCommand = brandItem.AlignRightCommand;
                item.FeedBackCommand = brandItem.FeedBackCommand;
                item.BeepCommand = brandItem.BeepCommand;
                item.UserDefined = brandItem.UserDefined;
                item.DataBit = brandItem.DataBit;
            }
            item.Port = selectedPrinterPort.ToStr();
            // The value comes from the width picker, which offers only "58" or "80", or from the
            // initial "80".
            item.PageWidth = Convert.ToInt32(printPageWidth);
            item.CutType = Convert.ToString(printCutType);
            item.BeepType = Convert.ToString(printerBeep);
            item.Rotation = TryConvertUtil.ToInt(selectedTagRotation, 0);
            item.PrintBarcodeFlag = printBarcodeFlag ? 1 : 0;
            item.PrintBarcodeByImage = printBarcodeByImage ? 1 : 0;
            item.PrintQrcodeFlag = printQrcodeFlag ? 1 : 0;
            // Only the address field for the selected port is written; the others keep their
            // cloned values. For example, a printer switched from USB to Net keeps its old
            // DriverName along with the new IpAddress.
            if (selectedPrinterPort == PortType.Net)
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
            item.HeaderLines = printHeaderLines;
            item.FooterLines = printFooterLines;
            item.BackLines = printBackLines;
            item.Delay = printDelay;
            // Status, creator and creation time are reset on every call, for edits as well as new
            // printers.
            item.Status = 0;
            item.CreateUser = BusinessConsts.Worker.No;
            item.CreateDate = DateTimeUtil.GetNowFormat();
            return item;
        }

        /// <summary>
        /// 保存打印机设置
        /// </summary>
        /// <returns></returns>
        private Task SavePrinter()
        {
            // Builds the printer, returns early when validation fails, then builds one ticket row
            // per checked flag. The checkout row uses the entered copy count; every other row gets
            // 1 copy.
            return Invoke(async () =>
            {
                PrinterItem item = await GetPrinter();
                if (item == null)
                    return;
                List<PrinterTicket> Tickets = new List<PrinterTicket>();
                if (结账单)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "结账单",
                        TenantId = BusinessConsts.TenantId,
                        Copies = printCheckOutQuantity
                    });
                }
                if (交班单)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "交班单",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }

                if (挂单)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "挂单",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }

                if (寄存单)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "寄存单",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }

                if (营业日报)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "营业日报",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (会员卡充值)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "会员卡充值",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (会员卡退卡)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "会员卡退卡",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (会员卡换卡)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "会员卡换卡",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (会员计次充值)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "会员计次充值",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (会员计次消费)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "会员计次消费",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (会员兑换礼品)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "会员兑换礼品",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (会员兑换储值)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "会员兑换储值",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (微信订单小票)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "微信订单小票",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (快速盘点单)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "快速盘点单",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (购买PLUS会员)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "购买PLUS会员",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (配送退货单)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "配送退货单",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (会员卡错冲小票)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "会员卡错冲小票",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (报损单)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "报损单",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                if (商品汇总)
                {
                    Tickets.Add(new PrinterTicket()
                    {
                        PrintTicket = "商品汇总",
                        TenantId = BusinessConsts.TenantId,
                        Copies = 1
                    });
                }
                // Each row is stamped with the printer's Id and Name from the built item and with
                // the current time and worker. The rows are then saved together with the printer.
                if (Tickets != null && Tickets.Count > 0)
                {
                    foreach (var ticket in Tickets)
                    {
                        ticket.PrinterId = item.Id;
                        ticket.PrinterName = item.Name;
                        ticket.CreateDate = DateTimeUtil.GetNowFormat();
                        ticket.CreateUser = BusinessConsts.Worker.No;
                    }
                }
                await SettingBusiness.Instance.SavePrinterItem(item, Tickets);
                // Leaves the page only after the save call has completed without throwing.
                refGoBackNav.GoBack();
            });
        }

        /// <summary>
        /// 测试打印
        /// </summary>
        /// <returns></returns>
        private async Task TestPrinter()
        {
            var printerItem =await GetPrinter();
            if (printerItem == null)
                return;
            var printer = printerItem;
            await InvokeInLoading(async () =>
            {
                // A temporary printer built from the unsaved item, so the test uses the chosen
                // port and device rather than a stored one.
                var tempPrinter = PrinterFactory.GetTempPrinter(printer);
                // Wraps the item in a one-copy checkout ticket, so the conversion treats the
                // sample like a checkout print.
                var printerObject = PrintHelper.ConvertPrinterObject(new PrinterTicket()
                {
                    Copies = 1,
                    PrintTicket = "结账单",
                    PrinterItem = printer,
                }, false);
                // Two rows: a centred heading and a left-aligned line of digits.
                var printContent = new PrinterTemplate().Parse(printerObject, new List<PrintContent>()
                {
                    new PrintContent()
                    {
                        AlignStyle = AlignStyle.Center,
                        Content = new StringBuilder("测试打印"),
                        Format = RowFormat.Normal
                    },
                    new PrintContent()
                    {
                        AlignStyle = AlignStyle.Left,
                        Content = new StringBuilder("1234567890"),
                        Format = RowFormat.Normal
                    }
                }, 0, 0);
                // A null result means no printable content was produced, and the error dialog
                // below is shown. Otherwise Item3 is what gets sent to the device.
                var result = PrinterUtils.GetPrintContent(printerObject, printContent);
                if (result != null)
                {
                    //打印资源内容
                    Task.Run(() => { tempPrinter.Print(result.Item3, true); });
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("测试打印失败");
                }
            }, null, null, "打印中，请稍后...");
        }

        /// <summary>
        /// Builds the page markup by hand: a header with the back link and title, a form with the
        /// port choice, a port-specific device field, the brand and width pickers, and a footer
        /// with Save and Test. Each sequence number is fixed per call site, so Blazor can match
        /// frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "printer-setting-container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "printer-setting-header");
            builder.OpenComponent<GoBackNavComp>(4);
            builder.AddAttribute(5, "Url", "setting");
            // Captures the back-navigation component so SavePrinter can call GoBack on it.
            builder.AddComponentReferenceCapture(6, value => refGoBackNav = (GoBackNavComp)value);
            builder.CloseComponent();
            builder.AddMarkupContent(7, "<div class=\"title\">打印机配置</div>");
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "printer-setting-main");
            builder.AddMarkupContent(10, "<h1>打印机设置</h1>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "printer-setting-form");

            //端口
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "form-item");
            builder.AddMarkupContent(15, "<label>选择端口：</label>");
            builder.OpenComponent<RadioList<PortType>>(16);
            builder.AddAttribute(17, "IsButton", true);
            builder.AddAttribute(18, "Items", printerPorts);
            // Each port change rebuilds the brand list from the cache.
            builder.AddAttribute(19, "OnSelectedChanged", new Func<IEnumerable<SelectedItem>, PortType, Task>((items, value) =>
            {
                ChangePrinterBrands();
                return Task.CompletedTask;
            }));
            // Value, ValueChanged and ValueExpression together form a two-way binding. A click
            // writes selectedPrinterPort, and the re-render switches the device field below.
            builder.AddAttribute(20, "Value", selectedPrinterPort);
            builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<PortType>(this, value => selectedPrinterPort = value));
            builder.AddAttribute(22, "ValueExpression", (Expression<Func<PortType>>)(() => selectedPrinterPort));
            builder.CloseComponent();
            builder.CloseElement();

            // Only one device field is rendered at a time, chosen by the current port. The Net
            // port gets a free IP input instead of a picker.
            if (selectedPrinterPort == PortType.Net)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "form-item");
                builder.AddMarkupContent(25, "<label>打印机IP：</label>");
                builder.OpenComponent<IpAddress>(26);
                builder.AddAttribute(27, "Value", printerIp);
                builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => printerIp = value));
                builder.AddAttribute(29, "ValueExpression", (Expression<Func<string>>)(() => printerIp));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (selectedPrinterPort == PortType.Serial)
            {
                // Serial, USB and Bluetooth each use their own outer sequence (30, 31, 32).
                // Switching ports therefore replaces the Select component instead of reusing it
                // with another list.
                BuildSelectItem(builder, 30, "请选择外设：", serialDeviceList, serialDeviceName, value => serialDeviceName = value, () => serialDeviceName);
            }
            else if (selectedPrinterPort == PortType.USB)
            {
                BuildSelectItem(builder, 31, "请选择外设：", usbDeviceList, usbDeviceName, value => usbDeviceName = value, () => usbDeviceName);
            }
            else if (selectedPrinterPort == PortType.Bluetooth)
            {
                BuildSelectItem(builder, 32, "请选择外设：", bluetoothDeviceList, bluetoothDeviceName, value => bluetoothDeviceName = value, () => bluetoothDeviceName);
            }

            //适配品牌
            BuildSelectItem(builder, 33, "适配品牌：", printerBrands, printerBrand, value => printerBrand = value, () => printerBrand);

            //打印宽度
            BuildSelectItem(builder, 34, "打印宽度：", new List<int>() { 58, 80 }.Select(t => new SelectedItem() { Text = t.ToString(), Value = t.ToString() }), printPageWidth, value => printPageWidth = value, () => printPageWidth);

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "printer-setting-footer");
            builder.OpenComponent<BootstrapBlazor.Components.Button>(37);
            builder.AddAttribute(38, "Size", BootstrapBlazor.Components.Size.Large);
            // IsAsync makes the button track the returned task while SavePrinter runs.
            builder.AddAttribute(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SavePrinter)));
            builder.AddAttribute(40, "IsAsync", true);
            builder.AddAttribute(41, "ChildContent", (RenderFragment)(content => content.AddContent(0, "保存")));
            builder.CloseComponent();
            builder.OpenComponent<BootstrapBlazor.Components.Button>(42);
            builder.AddAttribute(43, "Size", BootstrapBlazor.Components.Size.Large);
            builder.AddAttribute(44, "IsAsync", true);
            builder.AddAttribute(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(TestPrinter)));
            builder.AddAttribute(46, "ChildContent", (RenderFragment)(content => content.AddContent(0, "测试")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders a labelled Select&lt;string&gt; bound two-way to one string field. OpenRegion
        /// gives the inner frames their own sequence space from 0, so several calls in one render
        /// do not clash. The caller must still pass a distinct outer sequence to each call.
        /// </summary>
        private void BuildSelectItem(RenderTreeBuilder builder, int sequence, string label, IEnumerable<SelectedItem> items, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-item");
            // The label text is inserted as raw markup. This page passes only fixed strings here.
            builder.AddMarkupContent(2, $"<label>{label}</label>");
            builder.OpenComponent<Select<string>>(3);
            builder.AddAttribute(4, "Items", items);
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
