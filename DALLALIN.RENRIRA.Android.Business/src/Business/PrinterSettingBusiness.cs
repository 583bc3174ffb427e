/*
 * Manages the app's single printer setting through a lazily created singleton. GetPrintItem reads
 * the first cached PrinterItem. SavePrintSetting replaces all stored printer items and tickets
 * with one new printer and two tickets built from the given port and page width. The new item
 * copies its command settings from the cached printer brand, and the ticket cache is refreshed
 * after the database write.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class PrinterSettingBusiness : BaseBusiness
    {
        private static object _lock = new object();
        private static PrinterSettingBusiness _instance = null!;

        public static PrinterSettingBusiness Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both passed the outer check from each
                // creating an instance.
                if (_instance is null)
                {
                    lock (_lock)
                    {
                        if (_instance is null)
                        {
                            _instance = new();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 得到打印机设置
        /// </summary>
        /// <returns></returns>
        public PrinterItem GetPrintItem()
        {
            // Yields null when the cache holds no printer items; the null-forgiving operator hides
            // this from the compiler, so callers should check.
            return BusinessDataCache.Cache.PrinterItems.FirstOrDefault()!;
        }

        /// <summary>
        /// 保存打印机支持
        /// </summary>
        /// <param name="portType"></param>
        /// <param name="pageWidth"></param>
        /// <returns></returns>
        public async Task SavePrintSetting(PrintPortType portType, int pageWidth)
        {
            // Both are built before the database call so that the tickets carry the new item's Id
            // and Name.
            var printerItem = BuildPrinterItem(portType, pageWidth);
            var printerTickets = BuildPrinterTicket(printerItem);
            await ExecuteForTran(db =>
            {
                // Every existing item and ticket is deleted first, so after saving exactly one
                // printer and its two tickets remain.
                db.DeleteAll<PrinterItem>();
                db.DeleteAll<PrinterTicket>();
                db.Insert(printerItem);
                db.InsertAll(printerTickets);
            });
            // Refreshes the cached PrinterTicket data after the write.
            await BusinessDataCache.Cache.UpdateCache<PrinterTicket>();
        }

        private PrinterItem BuildPrinterItem(PrintPortType portType, int pageWidth)
        {
            var printerBrand = BusinessDataCache.Cache.PrinterBrand;
            // For pageWidth 80 the name becomes "80小票打印机". The Id is a new SnowFlakeUtil id, and
            // the fixed values set cutting, beeping and zero line counts. Every command field
            // comes from the cached brand, and CreateUser falls back to an empty string when no
            // worker is set.
            var printerItem = new PrinterItem
            {
                Id = SnowFlakeUtil.GetId().ToString(),
                Name = $"{pageWidth}小票打印机",
                TicketType = PrintTicketType.普通小票.ToString(),
                Port = portType.ToString(),
                PageWidth = pageWidth,
                CutType = "全切",
                BeepType = "蜂鸣",
                Rotation = 0,
                PrintBarcodeFlag = 0,
                PrintBarcodeByImage = 0,
                PrintQrcodeFlag = 0,
                HeaderLines = 0,
                FooterLines = 0,
                BackLines = 0,
                Delay = 1,
                Status = 0,
                CreateUser = BusinessConsts.Worker?.No ?? string.Empty,
                CreateDate = DateTime.Now.ToDateTimeString(),
                BrandId = printerBrand.Id,
                BrandName = printerBrand.BrandName,
                DynamicLibrary = printerBrand.DynamicLibrary,
                Type = printerBrand.Type,
                Dpi = printerBrand.Dpi,
                InitCommand = printerBrand.InitCommand,
                DoubleWidthCommand = printerBrand.DoubleWidthCommand,
                DoubleHeightCommand = printerBrand.DoubleHeightCommand,
                DoubleWidthHeightCommand = printerBrand.DoubleWidthHeightCommand,
                NormalCommand = printerBrand.NormalCommand,
                CutPageCommand = printerBrand.CutPageCommand,
                CashboxCommand = printerBrand.CashboxCommand,
                AlignCenterCommand = printerBrand.AlignCenterCommand,
                AlignLeftCommand = printerBrand.AlignLeftCommand,
                AlignRightCommand = printerBrand.AlignRightCommand,
                FeedBackCommand = printerBrand.FeedBackCommand,
                BeepCommand = printerBrand.BeepCommand,
                UserDefined = printerBrand.UserDefined,
                DataBit = printerBrand.DataBit,
            };
            return printerItem;
        }

        private List<PrinterTicket> BuildPrinterTicket(PrinterItem item)
        {
            // Creates two tickets, one for 厨打 and one for 叫号, each with one copy and linked to the
            // item through PrinterId and PrinterName.
            var printerTickets = new List<PrinterTicket>();
            var printerTicket = DefaultEntity<PrinterTicket>();
            printerTicket.PrintTicket = PrintTicketEnum.厨打.ToString();
            printerTicket.Copies = 1;
            printerTicket.PrinterId = item.Id;
            printerTicket.PrinterName = item.Name;
            printerTickets.Add(printerTicket);

            var printerTicket2 = DefaultEntity<PrinterTicket>();
            printerTicket2.PrintTicket = PrintTicketEnum.叫号.ToString();
            printerTicket2.Copies = 1;
            printerTicket2.PrinterId = item.Id;
            printerTicket2.PrinterName = item.Name;
            printerTickets.Add(printerTicket2);

            return printerTickets;
        }
    }
}
