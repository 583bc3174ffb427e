/*
 * Renders a page for designing the price-label template and keeps its settings and chosen print
 * items in fields on the component. The left table lists every print item; ticking one adds that
 * same object to selectedItems and turns its row into editors. The right side holds the label
 * settings form and a scaled preview that draws each selected item at its X/Y position.
 * SelectLabelTicket fills the fields and selection from the cached config string under
 * labelTempSign at start-up and on reset. GetPrinterTemplate turns the fields and selection into a
 * PrintLabelTemplate, which Save serialises to JSON and PrintTest prints with a fixed sample
 * product.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using static DALLALIN.RENRIRA.Android.Business.TicketForPricePrintItem;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System.Linq.Expressions;
using System.Web;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.PriceTicket
{
    [Route("/priceticket-design")]
    public class PriceTicketDesign : BasePage
    {
        [Inject]
        BusinessDataService BusinessDataService { get; set; }

        /// <summary>
        /// Table rows built by ObjectCopyUtil.DeepCloneByEmit from AllPrintItems. Selecting,
        /// editing and loading all change these instances, and items are matched by Name
        /// throughout, so Name works as the key.
        /// </summary>
        List<DALLALIN.RENRIRA.Android.Business.TicketForPricePrintItem.PrintItem> allItems = ObjectCopyUtil.DeepCloneByEmit(AllPrintItems);

        /// <summary>
        /// Holds references to objects taken from allItems, not separate copies, so an edit in the
        /// table also moves the preview. Its order is the order of ContentList when saved.
        /// </summary>
        List<DALLALIN.RENRIRA.Android.Business.TicketForPricePrintItem.PrintItem> selectedItems = new List<Business.TicketForPricePrintItem.PrintItem>();

        string labelTempSign = "price_label_template";

        /// <summary>
        /// Label size as "width*height" in millimetres. OnLabelSpecChanged parses it into
        /// labelWidthCom and labelHeightCom, and SelectLabelTicket rebuilds it from them.
        /// </summary>
        string cbxLabelSpec = "60*40";

        int labelWidthCom = 60;
        int labelHeightCom = 40;
        int labelRowLengthCom = 2;
        int labelColumnLength = 2;
        int labelTopPaddingCom = 1;
        int labelLeftPaddingCom = 1;
        int labelColumnNum = 1;
        int barcodeHeight = 50;
        int barcodeLineWidth = 3;
        bool productNameNewLine = false;
        bool printBorder = false;
        /// <summary>
        /// Font-size codes 1 to 5; GetScaleX and GetScaleY turn each code into preview scale
        /// factors. Value holds the code as a string, and the read-only row cell matches it against
        /// FontSize.ToString().
        /// </summary>
        IEnumerable<SelectedItem> fontSizes = new List<int> { 1, 2, 3, 4, 5 }.Select(t => new SelectedItem
        {
            Text = t switch {
                1 => "正常",
                2 => "倍宽",
                3 => "倍高",
                4 => "双倍",
                5 => "三倍",
                _ => "正常"
            },
            Value = t.ToStr()
        });
        /// <summary>
        /// Barcode rotation choices in degrees. The preview applies the rotation around the image's
        /// top-left corner.
        /// </summary>
        IEnumerable<SelectedItem> rotateSizes = new List<int> { 0, 90, 180, 270 }.Select(t => new SelectedItem { Text = $"旋转{t}度", Value = t.ToStr() });

        /// <summary>
        /// Wraps the page in a Layout whose header links back to priceticket-index and whose main
        /// area is drawn by RenderMain.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(0);
                header.AddAttribute(1, "Url", "priceticket-index");
                header.AddAttribute(2, "Title", "价签设计");
                header.CloseComponent();
            }));
            builder.AddAttribute(2, "Main", (RenderFragment)RenderMain);
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out three areas: the item table on the left, then the settings form and preview,
        /// then the button column.
        /// </summary>
        private void RenderMain(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-set-main");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-set-main-left");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "left-panel");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-table-container");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-table-inner");
            builder.OpenElement(10, "table");
            builder.AddMarkupContent(11, "<colgroup><col style=\"width: 8%\"><col style=\"width: 11%\"><col style=\"width: 15%\"><col style=\"width: 20%\"><col style=\"width: 23%\"><col style=\"width: 23%\"></colgroup>");
            builder.AddMarkupContent(12, "<thead><tr><th>选择</th><th>名称</th><th>内容</th><th>字号</th><th>X位置</th><th>Y位置</th></tr></thead>");
            builder.OpenElement(13, "tbody");
            // Each row shares sequence 14, and RenderItemRow opens a region for it, so the row's
            // inner sequence numbers can restart at 0 on every pass.
            foreach (var item in allItems)
            {
                RenderItemRow(builder, 14, item);
            }
            // Closes tbody, table, m-table-inner, m-table-container and left-panel, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "right-panel");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "right-panel-form m-form");
            builder.OpenComponent<Row>(19);
            builder.AddAttribute(20, "ItemsPerRow", ItemsPerRow.One);
            builder.AddAttribute(21, "RowType", RowType.Inline);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)RenderSettings);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "draw-panel");
            builder.OpenElement(25, "div");
            // The label box is sized from the millimetre settings, so changing the label width or
            // height resizes the preview.
            builder.AddAttribute(26, "style", $"position:relative; width:{DpiUtils.MillimetersToPixelsWidth(labelWidthCom)}px;height:{DpiUtils.MillimetersToPixelsWidth(labelHeightCom)}px; border: 1px solid #000000;");
            foreach (var e in selectedItems)
            {
                // A barcode item is drawn as a fixed sample image, 30 mm wide, with its height
                // taken from barcodeHeight. That height is in printer dots and is converted with
                // printDpi.
                if (IsBarCode(e.Name))
                {
                    builder.OpenElement(27, "img");
                    builder.AddAttribute(28, "src", "./images/barcode_0123456789.png");
                    builder.AddAttribute(29, "style", $"position:absolute;top:{DpiUtils.MillimetersToPixelsWidth(e.Y)}px;left:{DpiUtils.MillimetersToPixelsWidth(e.X)}px;transform:rotate({e.Rotation}deg);transform-origin: left top;width:{DpiUtils.MillimetersToPixelsWidth(30d)}px;height:{DpiUtils.DotsToPixels(barcodeHeight, printDpi)}px;");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(30, "div");
                    // Text uses a base size of 24 printer dots and is scaled per axis by the font
                    // code. For example, code 4 gives scale(2,2), code 2 gives scale(2,1) and code
                    // 3 gives scale(1,2).
                    builder.AddAttribute(31, "style", $"position:absolute;font-size:{DpiUtils.DotsToPixels(24, printDpi)}px;transform: scale({GetScaleX(e.FontSize)},{GetScaleY(e.FontSize)});transform-origin: left top;top:{DpiUtils.MillimetersToPixelsWidth(e.Y)}px;left:{DpiUtils.MillimetersToPixelsWidth(e.X)}px; ");
                    builder.AddContent(32, TicketForPricePrintItem.GetTestItemText(e));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "m-set-main-right");
            RenderButton(builder, 35, BootstrapBlazor.Components.Color.Primary, Save, "保存");
            RenderButton(builder, 36, BootstrapBlazor.Components.Color.Primary, PrintTest, "测试打印");
            RenderButton(builder, 37, BootstrapBlazor.Components.Color.Danger, Reset, "重置");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// A selected row shows bound editors and an unselected row shows plain text. In both cases
        /// a barcode item shows its rotation where other items show their font size.
        /// </summary>
        private void RenderItemRow(RenderTreeBuilder builder, int sequence, DALLALIN.RENRIRA.Android.Business.TicketForPricePrintItem.PrintItem item)
        {
            // Selection is checked by Name against selectedItems, so the checkbox reflects the
            // current selection on each render.
            bool isSelected = selectedItems.Exists(t => t.Name == item.Name);
            bool isBarCode = IsBarCode(item.Name);

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");

            builder.OpenElement(1, "td");
            builder.OpenComponent<Checkbox<bool>>(2);
            builder.AddAttribute(3, "Value", isSelected);
            // Only the selection callback is wired here, with no two-way binding. OnSelectedChange
            // updates selectedItems and re-renders, which recomputes isSelected.
            builder.AddAttribute(4, "OnValueChanged", new Func<bool, Task>(b => OnSelectedChange(b, item.Name)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(5, "td");
            builder.AddContent(6, item.Name);
            builder.CloseElement();

            if (isSelected)
            {
                builder.OpenElement(7, "td");
                builder.OpenComponent<BootstrapInput<string>>(8);
                if (isBarCode)
                {
                    builder.AddAttribute(9, "UseAutoScrollIntoView", true);
                }
                builder.AddAttribute(10, "Value", item.Text);
                // The lambda writes straight into the shared item object, so the same object in
                // selectedItems changes too.
                builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => item.Text = value));
                builder.AddAttribute(12, "ValueExpression", (Expression<Func<string>>)(() => item.Text));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(13, "td");
                builder.OpenComponent<Select<int>>(14);
                if (isBarCode)
                {
                    builder.AddAttribute(15, "Items", rotateSizes);
                    // AddIntBinding uses three sequence numbers (16, 17 and 18). That is why the
                    // font-size branch starts at 19 and the next cell at 23.
                    AddIntBinding(builder, 16, item.Rotation, value => item.Rotation = value, () => item.Rotation);
                }
                else
                {
                    builder.AddAttribute(19, "Items", fontSizes);
                    // Takes sequence numbers 20 to 22, so the following position cells use 23 and
                    // 24.
                    AddIntBinding(builder, 20, item.FontSize, value => item.FontSize = value, () => item.FontSize);
                }
                builder.CloseComponent();
                builder.CloseElement();

                RenderPositionCell(builder, 23, isBarCode, item.X, value => item.X = value, () => item.X);
                RenderPositionCell(builder, 24, isBarCode, item.Y, value => item.Y = value, () => item.Y);
            }
            else
            {
                builder.OpenElement(25, "td");
                builder.AddContent(26, item.Text);
                builder.CloseElement();

                builder.OpenElement(27, "td");
                if (isBarCode)
                {
                    // Looks up the display text by comparing the stored rotation with the option
                    // values as strings. An unmatched value shows nothing, because of the
                    // null-conditional operator.
                    builder.AddContent(28, rotateSizes.FirstOrDefault(o => o.Value == item.Rotation.ToString())?.Text);
                }
                else
                {
                    builder.AddContent(29, fontSizes.FirstOrDefault(o => o.Value == item.FontSize.ToString())?.Text);
                }
                builder.CloseElement();

                builder.OpenElement(30, "td");
                builder.AddContent(31, item.X);
                builder.CloseElement();

                builder.OpenElement(32, "td");
                builder.AddContent(33, item.Y);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps the cell in its own region so the X and Y cells can reuse inner sequence numbers.
        /// The number input is limited to 0 to 500.
        /// </summary>
        private void RenderPositionCell(RenderTreeBuilder builder, int sequence, bool autoScroll, int value, Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.OpenComponent<BootstrapInputNumber<int>>(1);
            if (autoScroll)
            {
                builder.AddAttribute(2, "UseAutoScrollIntoView", true);
            }
            builder.AddAttribute(3, "Min", "0");
            builder.AddAttribute(4, "Max", "500");
            builder.AddAttribute(5, "ShowButton", true);
            builder.AddAttribute(6, "MinusIcon", "fa-solid fa-minus");
            builder.AddAttribute(7, "PlusIcon", "fa-solid fa-plus");
            // The binding takes sequence numbers 8, 9 and 10.
            AddIntBinding(builder, 8, value, setValue, valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The spec dropdown both binds cbxLabelSpec and calls OnLabelSpecChanged. The number
        /// inputs and checkboxes below each bind one setting field through a setter lambda and an
        /// expression.
        /// </summary>
        private void RenderSettings(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Select<string>>(0);
            builder.AddAttribute(1, "ShowLabel", (bool?)true);
            builder.AddAttribute(2, "DisplayText", "标签规格");
            // These are the only spec choices offered. Each is "width*height" in millimetres,
            // which OnLabelSpecChanged splits on '*'.
            builder.AddAttribute(3, "Items", new List<string> { "90*35", "60*40", "40*30", "32*19", "25*15" }.Select(t => new SelectedItem { Text = t, Value = t }));
            builder.AddAttribute(4, "OnValueChanged", new Func<string, Task>(OnLabelSpecChanged));
            builder.AddAttribute(5, "Value", cbxLabelSpec);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cbxLabelSpec = value));
            builder.AddAttribute(7, "ValueExpression", (Expression<Func<string>>)(() => cbxLabelSpec));
            builder.CloseComponent();

            RenderSettingInput(builder, 8, "标签宽度", "200", "10", labelWidthCom, value => labelWidthCom = value, () => labelWidthCom);
            RenderSettingInput(builder, 9, "标签高度", "200", "10", labelHeightCom, value => labelHeightCom = value, () => labelHeightCom);
            RenderSettingInput(builder, 10, "标签行间隙", "10", "0", labelRowLengthCom, value => labelRowLengthCom = value, () => labelRowLengthCom);
            RenderSettingInput(builder, 11, "标签列间隙", "10", "0", labelColumnLength, value => labelColumnLength = value, () => labelColumnLength);
            RenderSettingInput(builder, 12, "打印上边距", "10", "0", labelTopPaddingCom, value => labelTopPaddingCom = value, () => labelTopPaddingCom);
            RenderSettingInput(builder, 13, "打印左边距", "10", "0", labelLeftPaddingCom, value => labelLeftPaddingCom = value, () => labelLeftPaddingCom);
            RenderSettingInput(builder, 14, "条码线宽", "10", "0", barcodeLineWidth, value => barcodeLineWidth = value, () => barcodeLineWidth);
            RenderSettingInput(builder, 15, "每行个数", "10", "0", labelColumnNum, value => labelColumnNum = value, () => labelColumnNum);
            RenderSettingInput(builder, 16, "条码高度", "500", "0", barcodeHeight, value => barcodeHeight = value, () => barcodeHeight);

            RenderSettingCheckbox(builder, 17, "打印商品标签最为外围边框", printBorder, value => printBorder = value, () => printBorder);
            RenderSettingCheckbox(builder, 18, "品名换行", productNameNewLine, value => productNameNewLine = value, () => productNameNewLine);
        }

        /// <summary>
        /// Renders one labelled number input inside its own region. The max and min bounds are
        /// passed as strings.
        /// </summary>
        private void RenderSettingInput(RenderTreeBuilder builder, int sequence, string displayText, string max, string min, int value, Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapInputNumber<int>>(0);
            builder.AddAttribute(1, "ShowLabel", (bool?)true);
            builder.AddAttribute(2, "DisplayText", displayText);
            builder.AddAttribute(3, "Max", max);
            builder.AddAttribute(4, "Min", min);
            builder.AddAttribute(5, "ShowButton", true);
            builder.AddAttribute(6, "MinusIcon", "fa-solid fa-minus");
            builder.AddAttribute(7, "PlusIcon", "fa-solid fa-plus");
            AddIntBinding(builder, 8, value, setValue, valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a labelled checkbox with two-way binding through ValueChanged and
        /// ValueExpression. Unlike the row checkbox, it has no extra change handler.
        /// </summary>
        private void RenderSettingCheckbox(RenderTreeBuilder builder, int sequence, string displayText, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Checkbox<bool>>(0);
            builder.AddAttribute(1, "DisplayText", displayText);
            builder.AddAttribute(2, "ShowAfterLabel", true);
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds the Value, ValueChanged and ValueExpression attributes at sequence, sequence+1 and
        /// sequence+2. Callers must leave those three numbers free.
        /// </summary>
        private void AddIntBinding(RenderTreeBuilder builder, int sequence, int value, Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            builder.AddAttribute(sequence, "Value", value);
            builder.AddAttribute(sequence + 1, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
            builder.AddAttribute(sequence + 2, "ValueExpression", valueExpression);
        }

        /// <summary>
        /// The region lets every button reuse inner sequence numbers 0 to 3. The click handler is
        /// wrapped as an EventCallback so the component re-renders after it finishes.
        /// </summary>
        private void RenderButton(RenderTreeBuilder builder, int sequence, BootstrapBlazor.Components.Color color, Func<Task> onClick, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapBlazor.Components.Button>(0);
            builder.AddAttribute(1, "Color", color);
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Called only after the first render, when the table markup already exists in the
                // DOM.
                await JSRuntime.InvokeVoidAsync("initTable");
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // Loads the saved template before reading the printer DPI, so the first render already
            // shows the stored items and settings.
            SelectLabelTicket();
            var printerObj = PrintHelper.GetPriceTicketPrinterObject(false);
            // If no price-ticket printer object is returned, the preview converts printer dots at
            // 203 DPI.
            this.printDpi = printerObj?.Dpi ?? 203;
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Horizontal scale: codes 2 and 4 give 2, code 5 gives 3, and any other value gives 1.
        /// </summary>
        private int GetScaleX(int fontSize)
        {
            int x = 1;
            if ((fontSize == 2 || fontSize == 4))
            {
                x = 2;
            }
            else if (fontSize == 5)
            {
                x = 3;
            }
            return x;
        }

        /// <summary>
        /// Vertical scale: codes 3 and 4 give 2, code 5 gives 3, and any other value gives 1.
        /// </summary>
        private int GetScaleY(int fontSize)
        {
            int y = 1;
            if ((fontSize == 3 || fontSize == 4))
            {
                y = 2;
            }
            else if (fontSize == 5)
            {
                y = 3;
            }
            return y;
        }

        /// <summary>
        /// DPI used to convert printer dots (barcode height and base font size) into preview
        /// pixels. It starts at 203 and is replaced in OnInitializedAsync.
        /// </summary>
        int printDpi = 203;

        private async Task Save()
        {
            // With nothing selected, an error is shown and nothing is built or saved.
            if (selectedItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("没有选择要打印的项");
                return;
            }
            var printTemplate = GetPrinterTemplate();
            // The whole template is stored as one JSON string in the business config under
            // labelTempSign, which is the key SelectLabelTicket later reads.
            var config = BusinessDataCache.Cache.BuildConfigValue("business", labelTempSign, Newtonsoft.Json.JsonConvert.SerializeObject(printTemplate));
            await SettingBusiness.Instance.SaveConfig(config);
            await AlertDialog.ShowInfoMessage("保存成功！");
        }

        /// <summary>
        /// Copies the page's setting fields into PrinterControl. It adds one PrinterContent for
        /// each selected item, in selection order.
        /// </summary>
        PrintLabelTemplate GetPrinterTemplate()
        {
            PrintLabelTemplate printerTemplate = new PrintLabelTemplate();
            printerTemplate.Control = new PrinterControl()
            {
                BarcodeHeight = barcodeHeight,
                BqHeight = labelHeightCom,
                BqWidth = labelWidthCom,
                BarcodeLineWidth = barcodeLineWidth,
                LabelRowLength = labelRowLengthCom,
                TopPadding = labelTopPaddingCom,
                LeftPadding = labelLeftPaddingCom,
                LabelColumnLength = labelColumnLength,
                LabelColumnNum = labelColumnNum,
                PrintBorder = printBorder,
                ProductNameNewLine = productNameNewLine
            };

            printerTemplate.ContentList = new List<PrinterContent>();
            foreach (var item in selectedItems)
            {
                var content = new PrinterContent();
                content.FontSize = item.FontSize;
                // Width and Height are always 0 here; only position, font size, rotation and text
                // come from the item.
                content.Height = 0;
                content.Width = 0;
                content.X = item.X;
                content.PrintFlag = true;
                content.Name = item.Name;
                // Rotation is stored as a string, and SelectLabelTicket parses it back to int with
                // a fallback of 0.
                content.Rotation = item.Rotation.ToStr();
                content.Text = item.Text;
                // Type takes the item's name, the same value as Name.
                content.Type = item.Name;
                content.Y = item.Y;
                printerTemplate.ContentList.Add(content);
            }

            return printerTemplate;
        }

        private async Task PrintTest()
        {
            // Uses the same empty-selection check as Save, so a test print needs at least one
            // item.
            if (selectedItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("没有选择要打印的项");
                return;
            }
            var printTemplate = GetPrinterTemplate();

            // A fixed sample product that gives every print item something to show.
            var productModel = new ProductExt()
            {
                Ext1 = "1",
                Name = "测试商品",
                ValidDays = 999,
                SalePrice = 188.00M,
                VipPrice = 168.00M,
                VipPrice2 = 168.00M,
                VipPrice3 = 168.00M,
                VipPrice4 = 168.00M,
                SpecialPrice = 128.00M,
                SpecialPriceLimitDateDesc = "限时特价",
                SpecName = "100ML",
                ProductArea = "中国",
                BarCode = "6988888888888",
                ShortName = "测试商品",
                BrandName = "某品牌",
                SupplierName = "供应商",
                SubNo = "8888",
                SpecCode = "88",
                ColorSizeFlag = 1,
                ExtendInfo = Newtonsoft.Json.JsonConvert.SerializeObject(new ProductExtendInfo() { characteristic="特性描述",executiveStandard="FZ/T73025-2013", lining="100%棉", safetyStandard="GB18401-2010",season="春", shellFabric="70%绦纶,30%棉", texture="绦轮", year=ObjectExtend.ToStr(DateTime.Now.Year) }),
            };
            // The print call and its confirmation run inside the page's Invoke helper. The message
            // appears only after PrintPriceTicketLabelTest completes.
            await Invoke(async () =>
            {
                await PrintHelper.PrintPriceTicketLabelTest(productModel, printTemplate);
                await AlertDialog.ShowInfoMessage("已加入打印队列");
            }, null, null);
        }

        private async Task Reset()
        {
            // Anything other than a Yes answer leaves the current design unchanged.
            if (await AlertDialog.ShowConfirm("您确定要重置吗?") != BootstrapBlazor.Components.DialogResult.Yes)
            {
                return;
            }
            // Passes an empty template string to BuildConfigValue and then reloads the selection
            // from the cached config through SelectLabelTicket.
            BusinessDataCache.Cache.BuildConfigValue("business", labelTempSign, string.Empty);
            SelectLabelTicket();
        }

        /// <summary>
        /// Reloads the template from the cached config and forces a re-render.
        /// </summary>
        private Task OnLabelChanged(string a)
        {
            SelectLabelTicket();
            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Parses the field cbxLabelSpec, not the parameter. For example, "60*40" sets width 60 and
        /// height 40, and a part that is not a number becomes 0.
        /// </summary>
        private Task OnLabelSpecChanged(string a)
        {
            string[] arry = cbxLabelSpec.Split("*");
            labelWidthCom = StringExtend.ToInt(arry[0], 0);
            labelHeightCom = StringExtend.ToInt(arry[1], 0);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the selection first, so an empty or whitespace config leaves nothing selected
        /// while the setting fields keep their current values.
        /// </summary>
        private void SelectLabelTicket()
        {
            var configList = BusinessDataCache.Cache.GlobalConfigStringValue(labelTempSign);
            selectedItems.Clear();
            if (!String.IsNullOrWhiteSpace(configList))
            {
                var config = JsonUtils.Deserialize<PrintLabelTemplate>(configList);
                if (config != null)
                {
                    labelWidthCom = (int)config.Control.BqWidth;
                    labelHeightCom = (int)config.Control.BqHeight;
                    labelRowLengthCom = (int)config.Control.LabelRowLength;
                    labelTopPaddingCom = config.Control.TopPadding;
                    labelLeftPaddingCom = config.Control.LeftPadding;
                    barcodeHeight = (int)config.Control.BarcodeHeight;
                    barcodeLineWidth = (int)config.Control.BarcodeLineWidth;
                    labelColumnLength = (int)config.Control.LabelColumnLength;
                    labelColumnNum = config.Control.LabelColumnNum;
                    printBorder = config.Control.PrintBorder;
                    productNameNewLine = config.Control.ProductNameNewLine;
                    // Rebuilds the spec text from the loaded size; for example, width 90 and
                    // height 35 give "90*35".
                    cbxLabelSpec = $"{labelWidthCom}*{labelHeightCom}";
                    foreach (PrinterContent content in config.ContentList)
                    {
                        // Saved entries are matched to table rows by Name. Entries with no
                        // matching row are skipped. Rows not named in the config keep whatever
                        // values they already had.
                        var itemExist=allItems.Find(t => t.Name == content.Name);
                        if (itemExist != null)
                        {
                            itemExist.Text = content.Text;
                            itemExist.Rotation = StringExtend.ToInt(content.Rotation,0);
                            itemExist.FontSize = content.FontSize;
                            itemExist.X = content.X;
                            itemExist.Y = content.Y;
                            // Adds the allItems object itself, so the row editors and the preview
                            // share it.
                            selectedItems.Add(itemExist);
                        }
                    }
                }
            }
            return;
        }

        private Task OnSelectedChange(bool isChecked, string name)
        {
            if (isChecked)
            {
                // Prevents the same name being added twice when the checkbox reports true more
                // than once.
                if (!selectedItems.Exists(t => t.Name == name))
                {
                    selectedItems.Add(allItems.Find(t => t.Name == name));
                }
            }
            else
            {
                // Removes every entry with that name. Only the selection changes; the item keeps
                // its edited values for when it is ticked again.
                selectedItems.RemoveAll(t => t.Name == name);
            }
            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// An item counts as a barcode when its name contains the fixed substring in this check.
        /// Such items get a rotation choice and an image in the preview instead of a font size and
        /// text.
        /// </summary>
        private static bool IsBarCode(string name)
        {
            return name.Contains("一维码");
        }
    }
}
