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
using static DALLALIN.RENRIRA.Android.Business.PrintEngine.PrintPage;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine;

public sealed class PrintPage
{
    private static Logger logger = LogManager.GetCurrentClassLogger();

    private static Dictionary<Type, CreatePrintItemDelegate> _createInstanceDelegateList = new Dictionary<Type, CreatePrintItemDelegate>();

    private static Dictionary<Type, CreateLoopPrintItemDelegate> _createLoopPrintItemDelegateList = new Dictionary<Type, CreateLoopPrintItemDelegate>();

    private static object lockerCreatePrintItemDelegate = new object();

    private static object lockerCreateLoopPrintItemDelegate = new object();

    private static readonly string nameSpace = typeof(PrintPage).Namespace;

    public delegate object CreatePrintItemDelegate(PrintItemTemplate format);

    public delegate object CreateLoopPrintItemDelegate(PrintItemTemplate format, object obj);

    public List<IPrintItem> PrintItems { get; set; }

    public BaseDataSource DataSource { get; set; }

    public bool ThrowExceptionWhenNoPrintItem { get; set; }

    public BasePrintTemplate PrintFormatMaster { get; set; }

    public PrintPage(BaseDataSource dataSource, BasePrintTemplate printTemplate, int pageWidth, bool throwExceptionWhenNoPrintItem)
    {
        DataSource = dataSource;
        PrintFormatMaster = printTemplate;
        ThrowExceptionWhenNoPrintItem = throwExceptionWhenNoPrintItem;
        // Items are built in the constructor, so a bad template makes construction itself throw.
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
            // Area index 4 must exist and have at least one item, or the exception is wrapped
            // below. The changes here are made on the shared template object itself, so they stay
            // on it for later pages built from the same template.
            PrintItemTemplate printItemTemplate = PrintFormatMaster.PrintAreas[4].Items.Last();
            printItemTemplate.NewLine = true;
            printItemTemplate.Width = pageWidth;
            // This check stops a second FlavorNames item being added when the same template is
            // used for more than one page.
            if (PrintFormatMaster.PrintAreas[4].Items.Find((x) => x.ItemCode == PrintItemNameEnums.FlavorNames) == null)
            {
                // The added item goes after the current last item, so it always ends that area and
                // starts on its own line.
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
            // Areas are handled in SortIndex order, and PrintItems keeps that order. The sort
            // works on a copy, so PrintAreas itself keeps its order.
            PrintFormatMaster.PrintAreas.OrderBy((PrintArea t) => t.SortIndex).ToList().ForEach(delegate (PrintArea area)
            {
                if (!string.IsNullOrWhiteSpace(area.LoopDataSourceProperty))
                {
                    BaseDataSource dataSource = DataSource;
                    Type type = dataSource.GetType();
                    // If the named property does not exist, the null from GetProperty throws. A
                    // value that is not IEnumerable fails the cast. Both cases end in the wrapped
                    // exception below.
                    GetLoopPrintItem(area.Items, (IEnumerable)type.GetProperty(area.LoopDataSourceProperty).GetValue(dataSource, null), area.AvgSpacing);
                }
                else
                {
                    area.Items.ForEach(delegate (PrintItemTemplate o)
                    {
                        IPrintItem iPrintFormatDetailBase = CreatePrintItem(o, this, null);
                        // Templates that produce no print item are skipped rather than added as
                        // null.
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
            // Only the message is kept; the original exception is not attached as the inner
            // exception.
            throw new Exception("初始化打印项出错：" + ex.Message);
        }
    }

    private void GetLoopPrintItem(List<PrintItemTemplate> listPrtFormatDetail, IEnumerable list, bool avgSpacing = false)
    {
        int num = 0;
        if (list != null)
        {
            IEnumerator enumerator = list.GetEnumerator();
            using (enumerator as IDisposable)
            {
            }
        }
    }
}
