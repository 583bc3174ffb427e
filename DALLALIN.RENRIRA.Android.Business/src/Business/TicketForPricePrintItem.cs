/*
 * Holds the catalogue of fields a price-tag label can print, the placeholder tables that fill
 * those fields, and the persisted settings object for a label printer. The static constructor
 * builds AllPrintItems in a fixed order. It adds the clothing fields only when
 * BusinessConsts.EnabledColorSize() is true, and then sorts the list by SortIndex. It also fills
 * AllParamTable, which maps each #…# placeholder to a #…# token in English. GetTestItemText
 * replaces placeholders with built-in sample values to produce preview text.
 * PriceTicketPrinterObject is read and written by Newtonsoft.Json under explicit property names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class TicketForPricePrintItem : BaseBusiness
    {
        /// <summary>
        /// One printable field. Text is a template that may contain #…# placeholders, which are the
        /// keys used by testItemMapping and AllParamTable. SortIndex is 0 unless set, and only the
        /// barcode entries use a higher value.
        /// </summary>
        public class PrintItem
        {
            public string Name { get; set; }
            public string Text { get; set; }

            public int FontSize { get; set; }

            public int X { get; set; }

            public int Y { get; set; }

            public int X_multiplication { get; set; }

            public int Y_multiplication { get; set; }

            public int Rotation { get; set; }
            public int SortIndex { get; set; }
        }
        /// <summary>
        /// Although the field is readonly, the static constructor may still replace it, and it does
        /// so when sorting. After that the reference is fixed, but the list's contents can still be
        /// changed.
        /// </summary>
        public static readonly List<PrintItem> AllPrintItems = new List<PrintItem>();

        /// <summary>
        /// Keys are the same placeholders used in PrintItem.Text. The barcode placeholders, such as
        /// #条码(一维码)#, have no entry.
        /// </summary>
        public static readonly Dictionary<string, string> AllParamTable = new Dictionary<string, string>();

        /// <summary>
        /// Sample values used only by GetTestItemText. Replacements are applied in the dictionary's
        /// enumeration order.
        /// </summary>
        private static Dictionary<string, string> testItemMapping = new Dictionary<string, string>()
        {
            {"#品名#","测试商品" },
            {"#生产日期#","2022-08-08" },
            {"#有效日期#","2022-08-08" },
            {"#保质期#","8" },
            {"#零售价#","1.88" },
            {"#会员价#","1.68" },
            {"#会员价2#","1.68" },
            {"#会员价3#","1.68" },
            {"#会员价4#","1.68" },
            {"#特价#","1.58" },
            {"#特价时间#","2022-08-08" },
            {"#单位#","个" },
            {"#规格#","100ml" },
            {"#产地#","中国" },
            {"#条码#","6988888888888" },
            {"#简称#","商品" },
            {"#品牌#","品牌" },
            {"#供应商编号#","08" },
            {"#供应商名称#","供应商" },
            {"#自编码#","888888" },
            {"#规格码#","080888808" },
            {"#安全标准#","GB18401-2010" },
            {"#执行标准#","FZ/T73025-2013" },
            {"#面料#","70%绦纶,30%棉" },
            {"#里料#","100%棉" },
            {"#季节#","春季" },
            {"#年份#","2022" },
            {"#材质#","绦轮" },
        };
        public static List<ProductExt> SelectedProductCache = new List<ProductExt>();
        /// <summary>
        /// The static constructor runs once, before the first use of any static member. The list
        /// therefore reflects EnabledColorSize() as it stood at that moment, and a later change to
        /// that setting does not rebuild it.
        /// </summary>
        static TicketForPricePrintItem()
        {
            AllPrintItems = new List<PrintItem> {
                new PrintItem() { Name = "品名", Text = "品名:#品名#", FontSize =1,X=1,Y=1,Rotation=0 },
                new PrintItem() { Name = "保质期", Text = "保质期:#保质期#天", FontSize =1,X=1,Y=1,Rotation=0 },
                new PrintItem() { Name = "零售价", Text = "零售价:#零售价#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "会员价", Text = "会员价:#会员价#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "会员价2", Text = "会员价:#会员价2#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "会员价3", Text = "会员价:#会员价3#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "会员价4", Text = "会员价:#会员价4#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "特价", Text = "特价:#特价#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "特价时间", Text = "特价时间:#特价时间#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "单位", Text = "单位:#单位#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "规格", Text = "规格:#规格#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "产地", Text = "产地:#产地#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "简称", Text = "品名:#简称#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "品牌", Text = "品牌:#品牌#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "供应商名称", Text = "供应商:#供应商名称#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "条码", Text = "条码:#条码#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "规格码", Text = "规格码:#规格码#", FontSize =1,X=1,Y=1,Rotation=0},
                new PrintItem() { Name = "自编码", Text = "自编码:#自编码#", FontSize =1,X=1,Y=1,Rotation=0},
             };
            //服装行业打开多规格商品
            if (BusinessConsts.EnabledColorSize())
            {
                // The clothing fields print the bare placeholder with no label prefix, and use
                // FontSize 2 instead of 1.
                AllPrintItems.AddRange(new List<PrintItem>
                {
                    new PrintItem() { Name = "安全标准", Text = "#安全标准#", FontSize =2,X=1,Y=1,Rotation=0},
                    new PrintItem() { Name = "执行标准", Text = "#执行标准#", FontSize =2,X=1,Y=1,Rotation=0},
                    new PrintItem() { Name = "面料", Text = "#面料#", FontSize =2,X=1,Y=1,Rotation=0},
                    new PrintItem() { Name = "里料", Text = "#里料#", FontSize =2,X=1,Y=1,Rotation=0},
                    new PrintItem() { Name = "季节", Text = "#季节#", FontSize =2,X=1,Y=1,Rotation=0},
                    new PrintItem() { Name = "年份", Text = "#年份#", FontSize =2,X=1,Y=1,Rotation=0},
                    new PrintItem() { Name = "材质", Text = "#材质#", FontSize =2,X=1,Y=1,Rotation=0},
                });
            }
            // The four custom slots start with empty Text, so GetTestItemText returns an empty
            // string for them until text is assigned.
            AllPrintItems.AddRange(new List<PrintItem>
                {
                    new PrintItem() { Name = "自定1", Text = "", FontSize =1,X=1,Y=1,Rotation=0},
                    new PrintItem() { Name = "自定2", Text = "", FontSize =1,X=1,Y=1,Rotation=0},
                    new PrintItem() { Name = "自定3", Text = "", FontSize =1,X=1,Y=1,Rotation=0},
                    new PrintItem() { Name = "自定4", Text = "", FontSize =1,X=1,Y=1,Rotation=0},
                });
            //条码
            AllPrintItems.AddRange(new List<PrintItem>
                {
                    new PrintItem() { Name = "条码(一维码)", Text = "#条码(一维码)#", FontSize =1,X=1,Y=1,Rotation=0,SortIndex=100},
                    new PrintItem() { Name = "规格码(一维码)", Text = "#规格码(一维码)#", FontSize =1,X=1,Y=1,Rotation=0,SortIndex=101},
                    new PrintItem() { Name = "自编码(一维码)", Text = "#自编码(一维码)#", FontSize =1,X=1,Y=1,Rotation=0,SortIndex=102},
                });

            // OrderBy is a stable sort. Items that share SortIndex 0 keep their insertion order,
            // and the barcode items (100 to 102) stay at the end. An item given, say, SortIndex 50
            // would land just before them.
            AllPrintItems = AllPrintItems.OrderBy(t => t.SortIndex).ToList();

                
            // Dictionary.Add throws on a repeated key. Inside a static constructor that failure
            // would make every later access to the type throw TypeInitializationException. The
            // clothing placeholders are mapped whether or not EnabledColorSize() is on.
            AllParamTable.Add("#品名#", "#Name#");
            AllParamTable.Add("#生产日期#", "#ProduceDate#");
            AllParamTable.Add("#有效日期#", "#ValidDate#");
            AllParamTable.Add("#保质期#", "#ValidDays#");
            AllParamTable.Add("#零售价#", "#SalePrice#");
            AllParamTable.Add("#会员价#", "#VipPrice#");
            AllParamTable.Add("#会员价2#", "#VipPrice2#");
            AllParamTable.Add("#会员价3#", "#VipPrice3#");
            AllParamTable.Add("#会员价4#", "#VipPrice4#");
            AllParamTable.Add("#特价#", "#SpecialPrice#");
            AllParamTable.Add("#特价时间#", "#SpecialPriceLimitDateDesc#");
            AllParamTable.Add("#单位#", "#UnitName#");
            AllParamTable.Add("#规格#", "#SpecName#");
            AllParamTable.Add("#产地#", "#ProductArea#");
            AllParamTable.Add("#条码#", "#BarCode#");
            AllParamTable.Add("#简称#", "#ShortName#");
            AllParamTable.Add("#品牌#", "#BrandName#");
            AllParamTable.Add("#供应商名称#", "#SupplierName#");
            AllParamTable.Add("#自编码#", "#SubNo#");
            AllParamTable.Add("#规格码#", "#SpecCode#");
            AllParamTable.Add("#安全标准#", "#safetyStandard#");
            AllParamTable.Add("#执行标准#", "#executiveStandard#");
            AllParamTable.Add("#面料#", "#shellFabric#");
            AllParamTable.Add("#里料#", "#lining#");
            AllParamTable.Add("#季节#", "#season#");
            AllParamTable.Add("#年份#", "#colorSizeYear#");
            AllParamTable.Add("#材质#", "#texture#");
        }
        /// <summary>
        /// Applies every sample mapping with string.Replace. For example, "零售价:#零售价#" becomes
        /// "零售价:1.88". Placeholders with no sample value, such as #条码(一维码)#, are left unchanged. A
        /// null item or a null Text throws NullReferenceException.
        /// </summary>
        public static string GetTestItemText(TicketForPricePrintItem.PrintItem item)
        {
            string testText = item.Text;
            foreach (var key in testItemMapping.Keys)
            {
                testText = testText.Replace(key, testItemMapping[key]);
            }
            return testText;
        }
        /// <summary>
        /// With MemberSerialization.OptIn, only members marked JsonProperty are read or written.
        /// The const fields are not serialized and serve only as keys into Data.
        /// </summary>
        [Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public class PriceTicketPrinterObject : IEquatable<PriceTicketPrinterObject>
        {
            /// <summary>
            /// These keys index Data. The constructor pre-fills only the device, baud and ip keys;
            /// the two weight keys are not added.
            /// </summary>
            public const string DEVICE_NAME = "device";
            public const string COM_PORT_BAUD = "baud";
            public const string NET_IP_ADDRESS = "ip";
            public const string WEIGHT_JIN_PRICE = "weight_jin_price";
            public const string WEIGHT_JIN_PRICE_UNIT = "weight_jin_price_unit";
            /// <summary>
            /// The initializer runs before the constructor body, so PrintDelay is 1 unless JSON or
            /// the caller sets another value.
            /// </summary>
            [JsonProperty(PropertyName = "printDelay")]
            public decimal PrintDelay { get; set; } = 1;
            /// <summary>
            /// This public parameterless constructor supplies defaults: an 80 width, 203 dpi, empty
            /// Id and Name, and Data holding an empty device, baud 19200 and the loopback address.
            /// </summary>
            public PriceTicketPrinterObject()
            {
                Id = "";
                Name = "";
                PageWidth = 80;
                Dpi = 203;
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add(DEVICE_NAME, "");
                dictionary.Add(COM_PORT_BAUD, "19200");
                dictionary.Add(NET_IP_ADDRESS, "127.0.0.1");
                Data = dictionary;
            }
            [JsonProperty(PropertyName = "id")]
            public string Id { get; set; }
            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }
            [JsonProperty(PropertyName = "brandName")]
            public string BrandName { get; set; }
            [JsonProperty(PropertyName = "port")]
            //打印机端口链接类型，串口，网口，USB,蓝牙
            public PortType PortType { get; set; }
            [JsonProperty(PropertyName = "dynamic")]
            //动态链接库
            public DynamicLibrary DynamicLibrary { get; set; }
            [JsonProperty(PropertyName = "width")]
            //纸张大小
            public int PageWidth { get; set; }
            [JsonProperty(PropertyName = "dpi")]
            //分辨率
            public int Dpi { get; set; }
            [JsonProperty(PropertyName = "density")]
            //浓度
            public int Density { get; set; }
            [JsonProperty(PropertyName = "sensor")]
            //传感器
            public PrinterSensorTypeEnum Sensor { get; set; }
            [JsonProperty(PropertyName = "blackLineHeight")]
            //黑标高度
            public int BlackLineHeight { get; set; }
            [JsonProperty(PropertyName = "blackAttachLength")]
            //黑标偏移量
            public int BlackAttachLength { get; set; }
            [JsonProperty(PropertyName = "data")]
            //链接数据
            public Dictionary<string, string> Data { get; set; }
            [JsonProperty(PropertyName = "cutpager")]
            //切纸
            public bool CutPager { get; set; }
            [JsonProperty(PropertyName = "beep")]
            //蜂鸣
            public bool Beep { get; set; }
            [JsonProperty(PropertyName = "cashbox")]
            //开启钱箱
            public bool OpenCashbox { get; set; }
            [JsonProperty(PropertyName = "feedBack")]
            //换行
            public int FeedBackRow { get; set; }
            [JsonProperty(PropertyName = "headerLines")]
            //头部空行
            public int HeaderLines { get; set; }
            [JsonProperty(PropertyName = "footerLines")]
            //尾部空行
            public int FooterLines { get; set; }
            [JsonProperty(PropertyName = "bqxz")]
            //标签旋转
            public int Bqxz { get; set; }
            [JsonProperty(PropertyName = "barcodeType")]
            //条码类型
            public BarcodeTypeEnum BarcodeType { get; set; }
            [JsonProperty(PropertyName = "barcodeFormat")]
            //条码格式
            public string BarcodeFormat { get; set; }
            [JsonProperty(PropertyName = "barcodeFormat13")]
            public string BarcodeFormat13 { get; set; }
            [JsonProperty(PropertyName = "barcodeFormat8")]
            public string BarcodeFormat8 { get; set; }
            [JsonProperty(PropertyName = "configData")]
            public Dictionary<string, string> ConfigData { get; set; }
            public bool Equals(PriceTicketPrinterObject other)
            {
                if (other == null) return false;
                // Two objects are equal only when Data holds the same number of keys with equal
                // values and PortType, Name and Id all match. Layout fields such as Dpi or
                // PageWidth are ignored. Each key of this.Data is looked up in other.Data, so
                // equal counts with different key names throw KeyNotFoundException, and a null
                // value in this.Data throws NullReferenceException.
                if (Data.Keys.Count != other.Data.Keys.Count) return false;
                foreach (string key in Data.Keys)
                {
                    if (!Data[key].Equals(other.Data[key])) return false;
                }
                if (this.PortType == other.PortType && this.Name == other.Name && this.Id == other.Id)
                    return true;
                else
                    return false;
            }
            /// <summary>
            /// Returns Name, which the constructor sets to an empty string.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Json.NET writes enums as integers unless a converter says otherwise, and none is applied
        /// here. Reordering these members would therefore change the meaning of saved settings.
        /// </summary>
        public enum BarcodeTypeEnum
        {
            条形码,
            二维码
        }

        public enum PrinterSensorTypeEnum
        {
            垂直间距感测器,
            黑标感测器
        }
    }

}
