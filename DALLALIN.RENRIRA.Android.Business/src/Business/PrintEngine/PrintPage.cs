/*
 * Turns a print template and a data source into printer output. The constructor patches the
 * template's fifth area, then walks the areas in SortIndex order. It creates one print item per
 * template item, or, when an area names a loop property, one per template item for each element of
 * a collection read by reflection from the data source. Item classes are found by name, and their
 * constructor delegates are cached in static state shared by all pages. GetPrintContent then lays
 * the items out as a grid and turns each grid row into text lines or separate barcode, QR code and
 * image entries.
 */
using Microsoft.CSharp;
using NLog;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using static DALLALIN.RENRIRA.Android.Business.PrintEngine.PrintPage;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine;

public sealed class PrintPage
{
    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Constructor delegates keyed by item type, shared by every PrintPage; reads and writes happen
    /// only under lockerCreatePrintItemDelegate.
    /// </summary>
    private static Dictionary<Type, CreatePrintItemDelegate> _createInstanceDelegateList = new Dictionary<Type, CreatePrintItemDelegate>();

    private static Dictionary<Type, CreateLoopPrintItemDelegate> _createLoopPrintItemDelegateList = new Dictionary<Type, CreateLoopPrintItemDelegate>();

    private static object lockerCreatePrintItemDelegate = new object();

    private static object lockerCreateLoopPrintItemDelegate = new object();

    /// <summary>
    /// Prefix for finding item classes by name: an ItemCode X is looked up as
    /// {nameSpace}.XPrintItem.
    /// </summary>
    private static readonly string nameSpace = typeof(PrintPage).Namespace;

    public delegate object CreatePrintItemDelegate(PrintItemTemplate format);

    public delegate object CreateLoopPrintItemDelegate(PrintItemTemplate format, object obj);

    public List<IPrintItem> PrintItems { get; set; }

    public BaseDataSource DataSource { get; set; }

    public bool ThrowExceptionWhenNoPrintItem { get; set; }

    public BasePrintTemplate PrintFormatMaster { get; set; }

    /// <summary>
    /// Characters per printed line, used to wrap text in GetPrintContent and halved for
    /// double-width rows.
    /// </summary>
    private readonly int pageWidth;

    public PrintPage(BaseDataSource dataSource, BasePrintTemplate printTemplate, int pageWidth, bool throwExceptionWhenNoPrintItem)
    {
        this.pageWidth = pageWidth;
        DataSource = dataSource;
        PrintFormatMaster = printTemplate;
        ThrowExceptionWhenNoPrintItem = throwExceptionWhenNoPrintItem;
        // Runs last so that DataSource and PrintFormatMaster, which it reads, are already set.
        InitializePrintItem(pageWidth);
    }

    public PrintPage(BaseDataSource dataSource, BasePrintTemplate printTemplate, int pageWidth)
        : this(dataSource, printTemplate, pageWidth, false)
    {
    }

    /// <summary>
    /// 初始化打印项
    /// </summary>
    private void InitializePrintItem(int pageWidth)
    {
        try
        {
            // Assumes at least five areas and a non-empty fifth area; otherwise the exception is
            // rewrapped by the catch below. The area's last item is forced onto its own full-width
            // line.
            PrintItemTemplate printItemTemplate = PrintFormatMaster.PrintAreas[4].Items.Last();
            printItemTemplate.NewLine = true;
            printItemTemplate.Width = pageWidth;
            // The template is modified in place, so a later page built from the same template
            // finds this item and does not add it twice.
            if (PrintFormatMaster.PrintAreas[4].Items.Find((x) => x.ItemCode == PrintItemNameEnums.FlavorNames) == null)
            {
                PrintFormatMaster.PrintAreas[4].Items.Add(new PrintItemTemplate
                {
                    ItemCode = PrintItemNameEnums.FlavorNames,
                    ItemType = PrintItemType.Text,
                    Align = PrintItemAlign.Left,
                    CutType = PrintItemCutType.ChangeLine,
                    DefaultValue = null,
                    FontColor = PrintItemFontColor.Red,
                    FontSize = PrintItemFontSize.Normal,
                    IsPrintEmpty = false,
                    NewLine = true,
                    Prefix = "[",
                    Sort = 0,
                    Suffix = "]",
                    Title = "",
                    ValueFormat = string.Empty,
                    Width = pageWidth
                });
            }
            PrintItems = new List<IPrintItem>();
            // OrderBy is stable, so PrintItems ends up in ascending SortIndex order, and areas
            // with equal indexes keep their list order.
            PrintFormatMaster.PrintAreas.OrderBy((PrintArea t) => t.SortIndex).ToList().ForEach(delegate (PrintArea area)
            {
                if (!string.IsNullOrWhiteSpace(area.LoopDataSourceProperty))
                {
                    BaseDataSource dataSource = DataSource;
                    Type type = dataSource.GetType();
                    // The property is found by name; an unknown name makes GetProperty return null
                    // and the call throws, while a null collection value yields no items.
                    GetLoopPrintItem(area.Items, (IEnumerable)type.GetProperty(area.LoopDataSourceProperty).GetValue(dataSource, null), area.AvgSpacing);
                }
                else
                {
                    area.Items.ForEach(delegate (PrintItemTemplate o)
                    {
                        IPrintItem iPrintFormatDetailBase = CreatePrintItem(o, this, null);
                        if (iPrintFormatDetailBase != null)
                        {
                            PrintItems.Add(iPrintFormatDetailBase);
                        }
                    });
                }
            });
        }
        catch (Exception ex)
        {
            // Only the inner message is kept; the original exception type and stack trace are not
            // carried into the new exception.
            throw new Exception("初始化打印项出错：" + ex.Message);
        }
    }

    private void GetLoopPrintItem(List<PrintItemTemplate> listPrtFormatDetail, IEnumerable list, bool avgSpacing = false)
    {
        int num = 0;
        if (list != null)
        {
            IEnumerator enumerator = list.GetEnumerator();
            // Disposes the enumerator if it implements IDisposable, the same way foreach would.
            using (enumerator as IDisposable)
            {
                while (enumerator.MoveNext())
                {
                    // Each element of the list prints the area's items once, reading its values
                    // from that element.
                    foreach (PrintItemTemplate template in listPrtFormatDetail)
                    {
                        IPrintItem printItem = CreatePrintItem(template, this, enumerator.Current);
                        if (printItem != null)
                        {
                            PrintItems.Add(printItem);
                        }
                    }
                    num++;
                }
            }
        }
    }

    /// <summary>
    /// 创建打印项：同命名空间下有"{ItemCode}PrintItem"类时用它，否则用CommonPrintItem
    /// </summary>
    private static IPrintItem CreatePrintItem(PrintItemTemplate template, PrintPage printPage, object loopItemDataSource)
    {
        // A type name without an assembly is searched only in the calling assembly and the core
        // library, so item classes must be in this assembly; an unknown ItemCode falls back to
        // CommonPrintItem.
        Type type = Type.GetType($"{nameSpace}.{template.ItemCode}PrintItem") ?? typeof(CommonPrintItem);
        CreatePrintItemDelegate create;
        lock (lockerCreatePrintItemDelegate)
        {
            if (!_createInstanceDelegateList.TryGetValue(type, out create))
            {
                // If the type has no public constructor taking one PrintItemTemplate, ctor is
                // null, and the failure shows only when the cached delegate is invoked.
                ConstructorInfo ctor = type.GetConstructor(new[] { typeof(PrintItemTemplate) });
                create = format => ctor.Invoke(new object[] { format });
                _createInstanceDelegateList[type] = create;
            }
        }
        // The delegate runs outside the lock. The cast requires every resolved item type to derive
        // from BasePrintItem.
        BasePrintItem printItem = (BasePrintItem)create(template);
        printItem.PrintPage = printPage;
        printItem.LoopItemDataSource = loopItemDataSource;
        return printItem;
    }

    /// <summary>
    /// 生成打印内容：打印项排成表格后，每行文本为一行（超出每行字符数的部分另起一行），条码/二维码/图片单独成行
    /// </summary>
    public List<PrintContent> GetPrintContent() => GetPrintContent(out _);

    /// <summary>
    /// 取打印表格（预览用）及打印内容
    /// </summary>
    public void GetGrid(ref PGrid grid, ref List<PrintContent> pl) => pl = GetPrintContent(out grid);

    private List<PrintContent> GetPrintContent(out PGrid grid)
    {
        // The check is opt-in; when it is off, an empty list gives an empty grid and no content.
        if (ThrowExceptionWhenNoPrintItem && (PrintItems == null || PrintItems.Count == 0))
        {
            throw new Exception("没有打印项");
        }
        List<BasePrintItem> items = PrintItems.Cast<BasePrintItem>().ToList();
        // The grid is built from two parallel lists, formats and values, both in PrintItems order.
        grid = new PGridUtil().GetPrintGrid(items.Select(t => t.PrintFormatDetailInfo).ToList(), items.Select(t => t.Value).ToList());
        List<PrintContent> contents = new List<PrintContent>();
        foreach (PRow row in grid.Rl)
        {
            StringBuilder line = new StringBuilder();
            // Starts at normal and is raised by each text cell, so the row's style is the one with
            // the largest underlying value among its text cells.
            FontStyle fontStyle = FontStyle.正常字体;
            foreach (PCell cell in row.Cl)
            {
                switch (cell.CellType)
                {
                    case PCellType.BarCode:
                        // Barcode, QR code and image cells each become their own centred entry,
                        // and they are added before the row's text, which is emitted only after
                        // all cells are scanned.
                        contents.Add(new PrintContent { Format = RowFormat.Barcode, Content = new StringBuilder(cell.Barcode), AlignStyle = AlignStyle.居中 });
                        break;
                    case PCellType.QRCode:
                        contents.Add(new PrintContent { Format = RowFormat.QRCode, Content = new StringBuilder(cell.QRCode), AlignStyle = AlignStyle.居中 });
                        break;
                    case PCellType.Image:
                        contents.Add(new PrintContent { Format = RowFormat.Bitmap, Content = new StringBuilder(), BitmapFile = cell.Img, AlignStyle = AlignStyle.居中 });
                        break;
                    default:
                        line.Append(cell.Txt);
                        fontStyle = (FontStyle)Math.Max((int)fontStyle, (int)ToFontStyle(cell.Fst));
                        break;
                }
            }
            if (line.Length > 0)
            {
                // 超出每行字符数的部分另起一行（倍宽字体每字占两列），行尾补齐的空格不发送
                int width = fontStyle == FontStyle.倍宽字体 || fontStyle == FontStyle.倍宽倍高 ? pageWidth / 2 : pageWidth;
                List<string> parts = line.ToString().CutBRightStringArray(width);
                for (int i = 0; i < parts.Count; i++)
                {
                    string text = parts[i].TrimEnd(' ');
                    // The first piece is always kept, even if blank, so a row of only spaces still
                    // prints one empty line; later blank pieces are dropped.
                    if (i == 0 || text.Length > 0)
                    {
                        contents.Add(new PrintContent { Format = RowFormat.None, Content = new StringBuilder(text), AlignStyle = AlignStyle.居左, FontStyle = fontStyle });
                    }
                }
            }
        }
        return contents;
    }

    /// <summary>
    /// ThreeWidth is printed as plain double width, and any size not listed, including values
    /// outside the enum, becomes double width and height.
    /// </summary>
    private static FontStyle ToFontStyle(PrintItemFontSize fontSize)
    {
        switch (fontSize)
        {
            case PrintItemFontSize.DoubleWidth:
            case PrintItemFontSize.ThreeWidth:
                return FontStyle.倍宽字体;
            case PrintItemFontSize.DoubleHeight:
                return FontStyle.倍高字体;
            case PrintItemFontSize.Normal:
                return FontStyle.正常字体;
            default:
                return FontStyle.倍宽倍高;
        }
    }
}
