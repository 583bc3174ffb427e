using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using ZXing;
using static DALLALIN.RENRIRA.Android.Business.TicketForPricePrintItem;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.PriceTicket
{
    [Route("/priceticket-setting")]
    public class PriceTicketSetting : BasePage
    {
        private const string CssScope = "b-8wavxgq80y";

        private List<SelectedItem> printerPorts = new List<SelectedItem>()
        {
            new SelectedItem(){Text=PortType.USB.ToString(),Value = PortType.USB.ToString()},
            new SelectedItem(){Text=PortType.LAN.ToString(),Value = PortType.LAN.ToString()},
            new SelectedItem(){Text=PortType.Serial.ToString(),Value = PortType.Serial.ToString()},
            new SelectedItem(){Text=PortType.Bluetooth.ToString(),Value = PortType.Bluetooth.ToString()}
        };//端口集合
        private  List<SelectedItem> printerBrands;//品牌集合

        private PortType selectedPrinterPort = PortType.USB;//选中的端口

        private string printerBrand;//选中的品牌

        /// <summary>
        /// 标签旋转（0 不旋转 ，90旋转90度 ，180旋转180度，270旋转270度）
        /// </summary>
        private List<SelectedItem> bqxzes = new List<int> { 0, 90, 180, 270 }.Select(t => new SelectedItem { Text = t == 0 ? "不旋转" : t == 90 ? "旋转90度" : t == 180 ? "旋转180度" : t == 270 ? "旋转270度" : "", Value = t.ToStr() }).ToList();
        private int bqxz;

        [Inject]
        private BusinessDataService BusinessDataService { get; set; }

        private bool weightJinPrice = false;//是否开启按市斤价格 0 否  1 是 默认 否
        private List<SelectedItem> barcodeFormats = new List<BarcodeFormat>()
        {
            BarcodeFormat.CODE_128,BarcodeFormat.CODE_39,BarcodeFormat.CODE_93,BarcodeFormat.CODABAR,
            BarcodeFormat.EAN_13,BarcodeFormat.EAN_8,BarcodeFormat.UPC_A,BarcodeFormat.UPC_E
        }.Select(t => new SelectedItem {Text = t.ToStr(), Value = t.ToStr() }).ToList();
        private BarcodeFormat barcodeFormat8 = BarcodeFormat.CODE_128;
        private BarcodeFormat barcodeFormat13 = BarcodeFormat.CODE_128;
        private BarcodeFormat barcodeFormat = BarcodeFormat.CODE_128; 
        private string weightJinPriceUnit = "市斤";//市斤价的计量单位（市斤、斤、500g）
        private string printerIp; // 打印机IP地址
        private string deviceName; // 打印机设备名称
        private int blackH = 3;//黑标线高
        private int blackGoPageLength = 0;//附加走纸
        private PrinterSensorTypeEnum printerSensor = PrinterSensorTypeEnum.黑标感测器;//传感方式
        private int density = 8;//打印浓度
        private int printerDpi = 203;//打印机DPI
        private int baud = 19200;//串口波特率

        private IEnumerable<SelectedItem> serialDeviceList;//串口外设集合
        private IEnumerable<SelectedItem> usbDeviceList;//USB外设集合
        private IEnumerable<SelectedItem> bluetoothDeviceList;//蓝牙外设集合
        private string serialDeviceName;//选中的串口外设
        private string usbDeviceName;//选中的USB外设
        private string bluetoothDeviceName;//选中的蓝牙外设
        private bool? bluetoothStatus;//蓝牙是否开启

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            #region 渲染模板

            __builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            __builder.AddAttribute(1, "Header", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<GoBackNav>(2);
                __builder2.AddAttribute(3, "Url", "priceticket-index");
                __builder2.AddAttribute(4, "Title", "价签设置");
                __builder2.CloseComponent();
            }));
            __builder.AddAttribute(5, "Main", (RenderFragment)(__builder2 =>
            {
                OpenDiv(__builder2, 6, "m-set-main");
                OpenDiv(__builder2, 9, "m-set-main-left m-set-form");

                //标签打印机设置
                OpenDiv(__builder2, 12, "m-set-form-item");
                __builder2.AddMarkupContent(15, "<div class=\"m-set-form-label\" b-8wavxgq80y>标签打印机设置 </div>\r\n                    ");
                OpenDiv(__builder2, 16, "m-set-form-control");

                OpenDiv(__builder2, 19, "m-set-form-sub-item");
                AddSelect(__builder2, 22, "打印机品牌：", printerBrands, printerBrand, __value => printerBrand = __value, () => printerBrand);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(29, "\r\n                        ");

                OpenDiv(__builder2, 30, "m-set-form-sub-item");
                AddRadioList(__builder2, 33, "选择端口：", printerPorts, selectedPrinterPort, __value => selectedPrinterPort = __value, () => selectedPrinterPort);
                __builder2.CloseElement();

                if (selectedPrinterPort == PortType.Serial)
                {
                    OpenDiv(__builder2, 41, "m-set-form-sub-item");
                    AddSelect(__builder2, 44, "请选择外设：", serialDeviceList, serialDeviceName, __value => serialDeviceName = __value, () => serialDeviceName);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(51, "\r\n                            ");
                    OpenDiv(__builder2, 52, "m-set-form-sub-item");
                    __builder2.OpenComponent<BootstrapInputNumber<int>>(55);
                    __builder2.AddAttribute(56, "ShowLabel", true);
                    __builder2.AddAttribute(57, "DisplayText", "波特率：");
                    __builder2.AddAttribute(58, "Min", "0");
                    __builder2.AddAttribute(59, "Value", baud);
                    __builder2.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => baud = __value));
                    __builder2.AddAttribute(61, "ValueExpression", (Expression<Func<int>>)(() => baud));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                else if (selectedPrinterPort == PortType.USB)
                {
                    OpenDiv(__builder2, 62, "m-set-form-sub-item");
                    AddSelect(__builder2, 65, "请选择外设：", usbDeviceList, usbDeviceName, __value => usbDeviceName = __value, () => usbDeviceName);
                    __builder2.CloseElement();
                }
                else if (selectedPrinterPort == PortType.Bluetooth)
                {
                    OpenDiv(__builder2, 72, "m-set-form-sub-item");
                    AddSelect(__builder2, 75, "请选择外设：", bluetoothDeviceList, bluetoothDeviceName, __value => bluetoothDeviceName = __value, () => bluetoothDeviceName);
                    __builder2.CloseElement();
                }
                else
                {
                    OpenDiv(__builder2, 82, "m-set-form-sub-item");
                    __builder2.OpenComponent<IpAddress>(85);
                    __builder2.AddAttribute(86, "ShowLabel", true);
                    __builder2.AddAttribute(87, "DisplayText", "请输入IP：");
                    __builder2.AddAttribute(88, "Value", printerIp);
                    __builder2.AddAttribute(89, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => printerIp = __value));
                    __builder2.AddAttribute(90, "ValueExpression", (Expression<Func<string>>)(() => printerIp));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }

                OpenDiv(__builder2, 91, "m-set-form-sub-item");
                AddSelect(__builder2, 94, "打印机分辨率：", new List<int> { 200, 203, 300, 600 }.Select(t => new SelectedItem { Text = t.ToStr(), Value = t.ToStr() }), printerDpi, __value => printerDpi = __value, () => printerDpi);
                __builder2.CloseElement();

                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(101, "\r\n                ");

                //打印配置
                OpenDiv(__builder2, 102, "m-set-form-item");
                __builder2.AddMarkupContent(105, "<div class=\"m-set-form-label\" b-8wavxgq80y>打印配置</div>\r\n                    ");
                OpenDiv(__builder2, 106, "m-set-form-control");

                OpenDiv(__builder2, 109, "m-set-form-sub-item");
                AddRadioList(__builder2, 112, "标签旋转：", bqxzes, bqxz, __value => bqxz = __value, () => bqxz);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(120, "\r\n                        ");

                OpenDiv(__builder2, 121, "m-set-form-sub-item");
                AddRadioList(__builder2, 124, "传感方式：", Enum.GetNames(typeof(PrinterSensorTypeEnum)).Select(t => new SelectedItem { Text = t.ToStr(), Value = t.ToStr() }), printerSensor, __value => printerSensor = __value, () => printerSensor);
                __builder2.CloseElement();

                if (printerSensor == PrinterSensorTypeEnum.黑标感测器)
                {
                    OpenDiv(__builder2, 132, "m-set-form-sub-item");
                    __builder2.OpenComponent<BootstrapInputNumber<int>>(135);
                    __builder2.AddAttribute(136, "ShowLabel", true);
                    __builder2.AddAttribute(137, "MinusIcon", "fa-solid fa-minus");
                    __builder2.AddAttribute(138, "PlusIcon", "fa-solid fa-plus");
                    __builder2.AddAttribute(139, "DisplayText", "黑标线高(mm)：");
                    __builder2.AddAttribute(140, "Min", "0.00");
                    __builder2.AddAttribute(141, "Max", "100.00");
                    __builder2.AddAttribute(142, "Step", "1");
                    __builder2.AddAttribute(143, "ShowButton", true);
                    __builder2.AddAttribute(144, "Value", blackH);
                    __builder2.AddAttribute(145, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => blackH = __value));
                    __builder2.AddAttribute(146, "ValueExpression", (Expression<Func<int>>)(() => blackH));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(147, "\r\n                            ");

                    OpenDiv(__builder2, 148, "m-set-form-sub-item");
                    __builder2.OpenComponent<BootstrapInputNumber<int>>(151);
                    __builder2.AddAttribute(152, "ShowLabel", true);
                    __builder2.AddAttribute(153, "MinusIcon", "fa-solid fa-minus");
                    __builder2.AddAttribute(154, "PlusIcon", "fa-solid fa-plus");
                    __builder2.AddAttribute(155, "DisplayText", "附加走纸(mm)：");
                    __builder2.AddAttribute(156, "Min", "0.00");
                    __builder2.AddAttribute(157, "Max", "100.00");
                    __builder2.AddAttribute(158, "Step", "1");
                    __builder2.AddAttribute(159, "ShowButton", true);
                    __builder2.AddAttribute(160, "Value", blackGoPageLength);
                    __builder2.AddAttribute(161, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => blackGoPageLength = __value));
                    __builder2.AddAttribute(162, "ValueExpression", (Expression<Func<int>>)(() => blackGoPageLength));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }

                OpenDiv(__builder2, 163, "m-set-form-sub-item");
                __builder2.OpenComponent<BootstrapInputNumber<int>>(166);
                __builder2.AddAttribute(167, "ShowLabel", true);
                __builder2.AddAttribute(168, "DisplayText", "打印浓度：");
                __builder2.AddAttribute(169, "Min", "0");
                __builder2.AddAttribute(170, "Max", "15");
                __builder2.AddAttribute(171, "ShowButton", true);
                __builder2.AddAttribute(172, "MinusIcon", "fa-solid fa-minus");
                __builder2.AddAttribute(173, "PlusIcon", "fa-solid fa-plus");
                __builder2.AddAttribute(174, "Value", density);
                __builder2.AddAttribute(175, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => density = __value));
                __builder2.AddAttribute(176, "ValueExpression", (Expression<Func<int>>)(() => density));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(177, "\r\n                        ");

                OpenDiv(__builder2, 178, "m-set-form-sub-item");
                AddSelect(__builder2, 181, "8位条码：", barcodeFormats, barcodeFormat8, __value => barcodeFormat8 = __value, () => barcodeFormat8);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(188, "\r\n                        ");

                OpenDiv(__builder2, 189, "m-set-form-sub-item");
                AddSelect(__builder2, 192, "13位条码：", barcodeFormats, barcodeFormat13, __value => barcodeFormat13 = __value, () => barcodeFormat13);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(199, "\r\n                        ");

                OpenDiv(__builder2, 200, "m-set-form-sub-item");
                AddSelect(__builder2, 203, "其它条码：", barcodeFormats, barcodeFormat, __value => barcodeFormat = __value, () => barcodeFormat);
                __builder2.CloseElement();

                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(210, "\r\n                ");

                //高级设置
                OpenDiv(__builder2, 211, "m-set-form-item");
                __builder2.AddMarkupContent(214, "<div class=\"m-set-form-label\" b-8wavxgq80y>高级设置</div>\r\n                    ");
                OpenDiv(__builder2, 215, "m-set-form-control");

                OpenDiv(__builder2, 218, "m-set-form-sub-item");
                __builder2.OpenComponent<Checkbox<bool>>(221);
                __builder2.AddAttribute(222, "DisplayText", "称重商品市斤价");
                __builder2.AddAttribute(223, "ShowAfterLabel", true);
                __builder2.AddAttribute(224, "Value", weightJinPrice);
                __builder2.AddAttribute(225, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => weightJinPrice = __value));
                __builder2.AddAttribute(226, "ValueExpression", (Expression<Func<bool>>)(() => weightJinPrice));
                __builder2.CloseComponent();
                __builder2.CloseElement();

                if (weightJinPrice)
                {
                    OpenDiv(__builder2, 227, "m-set-form-sub-item");
                    AddRadioList(__builder2, 230, "打印单位：", new List<string> { "市斤", "斤", "500g" }.Select(t => new SelectedItem { Text = t, Value = t }), weightJinPriceUnit, __value => weightJinPriceUnit = __value, () => weightJinPriceUnit);
                    __builder2.CloseElement();
                }

                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(238, "\r\n            ");

                OpenDiv(__builder2, 239, "m-set-main-right");
                __builder2.OpenComponent<BootstrapBlazor.Components.Button>(242);
                __builder2.AddAttribute(243, "Size", BootstrapBlazor.Components.Size.Large);
                __builder2.AddAttribute(244, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SavePrinter));
                __builder2.AddAttribute(245, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddMarkupContent(246, "保存");
                }));
                __builder2.CloseComponent();
                __builder2.CloseElement();

                __builder2.CloseElement();
            }));
            __builder.CloseComponent();

            #endregion
        }

        /// <summary>
        /// 打开带样式的div
        /// </summary>
        private static void OpenDiv(RenderTreeBuilder builder, int sequence, string cssClass)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, CssScope);
        }

        /// <summary>
        /// 下拉选择框
        /// </summary>
        private void AddSelect<TValue>(RenderTreeBuilder builder, int sequence, string displayText, IEnumerable<SelectedItem> items, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenComponent<Select<TValue>>(sequence);
            builder.AddAttribute(sequence + 1, "ShowLabel", true);
            builder.AddAttribute(sequence + 2, "DisplayText", displayText);
            builder.AddAttribute(sequence + 3, "Items", items);
            builder.AddAttribute(sequence + 4, "Value", value);
            builder.AddAttribute(sequence + 5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(sequence + 6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// 单选框组
        /// </summary>
        private void AddRadioList<TValue>(RenderTreeBuilder builder, int sequence, string displayText, IEnumerable<SelectedItem> items, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenComponent<RadioList<TValue>>(sequence);
            builder.AddAttribute(sequence + 1, "ShowLabel", true);
            builder.AddAttribute(sequence + 2, "DisplayText", displayText);
            builder.AddAttribute(sequence + 3, "IsButton", true);
            builder.AddAttribute(sequence + 4, "Items", items);
            builder.AddAttribute(sequence + 5, "Value", value);
            builder.AddAttribute(sequence + 6, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(sequence + 7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            InitData();

            //获取外设
#if ANDROID
            usbDeviceList = USBPrinter.GetAllUsbPrinters().Select(t => new SelectedItem { Text = t, Value = t});
            #endif
            
            var devicesString = await DeviceManager.GetTtyDevicesPath();
            serialDeviceList = devicesString.Select(t => new SelectedItem { Text = t, Value = t });
            #if ANDROID
            
            //获取蓝牙外设
            bluetoothStatus =  BluetoothPrinter.IsBluetoothOpen();
            if (bluetoothStatus.HasValue && bluetoothStatus.Value)
            {
                devicesString =await  BluetoothPrinter.GetAllBluetoothPrinters();
                bluetoothDeviceList = devicesString?.Select(t => new SelectedItem { Text = t, Value = t });
            }
#endif
            await base.OnInitializedAsync();
        }

        #region 初始化数据

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            //1.品牌集合
            printerBrands = BusinessDataCache.Cache.PrinterBrands.FindAll(t => t.Type == 2).Select(t => new SelectedItem { Text = t.BrandName, Value = t.Id }).ToList();

            //2.获取价签打印设备
            var printerInfo = BusinessDataCache.Cache.GlobalConfigStringValue("price_label_printer");

            PriceTicketPrinterObject priceTicketPrinterObject = null;
            if (!printerInfo.IsNullOrEmpty())
            {
                priceTicketPrinterObject = JsonConvert.DeserializeObject<PriceTicketPrinterObject>(printerInfo);
            }

            if (priceTicketPrinterObject != null)
            {
                printerBrand = priceTicketPrinterObject.BrandName;
                selectedPrinterPort = priceTicketPrinterObject.PortType;
                bqxz = priceTicketPrinterObject.Bqxz;
                barcodeFormat8 = (BarcodeFormat)Enum.Parse(typeof(BarcodeFormat), priceTicketPrinterObject.BarcodeFormat8);
                barcodeFormat13 = (BarcodeFormat)Enum.Parse(typeof(BarcodeFormat), priceTicketPrinterObject.BarcodeFormat13);
                barcodeFormat = (BarcodeFormat)Enum.Parse(typeof(BarcodeFormat), priceTicketPrinterObject.BarcodeFormat);
                blackH = priceTicketPrinterObject.BlackLineHeight;
                blackGoPageLength = priceTicketPrinterObject.BlackAttachLength;
                printerSensor = priceTicketPrinterObject.Sensor;
                density = priceTicketPrinterObject.Density;
                printerDpi = priceTicketPrinterObject.Dpi;
                priceTicketPrinterObject.Data.TryGetValue("device", out deviceName);
                serialDeviceName = deviceName;
                usbDeviceName = deviceName;
                bluetoothDeviceName = deviceName;
                printerIp = priceTicketPrinterObject.Data["ip"];
                baud = priceTicketPrinterObject.Data["baud"].ToInt(0);
                weightJinPrice = false;
                if (priceTicketPrinterObject.ConfigData.TryGetValue("weight_jin_price", out string flag))
                {
                    weightJinPrice = flag == "1";
                }
                weightJinPriceUnit = "市斤";
                if (priceTicketPrinterObject.ConfigData.TryGetValue("weight_jin_price_unit", out string unit))
                {
                    weightJinPriceUnit = unit;
                }
            }


        }
        #endregion



        #region 保存


        private async Task SavePrinter()
        {
          
            //保存价签打印配置
            PriceTicketPrinterObject priceTicketPrinterObject = new PriceTicketPrinterObject();
            priceTicketPrinterObject.PageWidth = 80; //打印纸张宽 不参与  站位
            priceTicketPrinterObject.BrandName = printerBrand;
            priceTicketPrinterObject.PortType = selectedPrinterPort;
            priceTicketPrinterObject.Bqxz = bqxz;
            priceTicketPrinterObject.BarcodeFormat8 = barcodeFormat8.ToStr();
            priceTicketPrinterObject.BarcodeFormat13 = barcodeFormat13.ToStr();
            priceTicketPrinterObject.BarcodeFormat = barcodeFormat.ToStr();
            priceTicketPrinterObject.BlackLineHeight = blackH;
            priceTicketPrinterObject.BlackAttachLength = blackGoPageLength;
            priceTicketPrinterObject.Sensor = printerSensor;
            priceTicketPrinterObject.Density = density;
            priceTicketPrinterObject.Dpi=printerDpi;
            priceTicketPrinterObject.Data = new Dictionary<string, string>();
            if (selectedPrinterPort == PortType.USB)
            {
                priceTicketPrinterObject.Data["device"] = usbDeviceName;
            }else if(selectedPrinterPort == PortType.Serial)
            {
                priceTicketPrinterObject.Data["device"] = serialDeviceName;
            }else if(selectedPrinterPort == PortType.Bluetooth)
            {
                priceTicketPrinterObject.Data["device"] = bluetoothDeviceName;
            }
            priceTicketPrinterObject.Data["ip"] = printerIp;
            priceTicketPrinterObject.Data["baud"] = baud.ToStr();

            priceTicketPrinterObject.ConfigData = new Dictionary<string, string>();
            priceTicketPrinterObject.ConfigData["weight_jin_price"] = weightJinPrice?"1":"0";
            priceTicketPrinterObject.ConfigData["weight_jin_price_unit"] = weightJinPriceUnit;
            await BusinessDataCache.Cache.SaveConfig("business", "price_label_printer", JsonConvert.SerializeObject(priceTicketPrinterObject));

            await AlertDialog.ShowInfoMessage("保存成功！");
        }
        #endregion
    }
}
