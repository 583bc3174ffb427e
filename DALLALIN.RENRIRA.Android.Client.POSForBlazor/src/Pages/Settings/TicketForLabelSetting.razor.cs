/*
 * Renders a settings page where the user picks which print items go on a label, edits each item's
 * text, font size or rotation and millimetre position, sets the label size, gap and margins, and
 * sees a scaled preview. Two label kinds share the page. The labelTempSign field decides which
 * pair of item lists every render, load, save and print step uses. SelectLabelTicket copies the
 * stored JSON template for the current kind from BusinessDataCache into the page fields.
 * GetPrinterTemplate turns the fields back into a PrintLabelTemplate, which Save stores as a
 * config value and PrintTest sends along with a built-in sample order. Selected items are the same
 * objects as in the full list, so table edits show up in the preview, the save and the test print.
 */
using BootstrapBlazor.Components;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Linq.Expressions;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Diagnostics.CodeAnalysis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    /// <summary>
    /// The page answers this route. Its header back link leads to setting-index.
    /// </summary>
    [Route("/setting-ticketforlabel")]
    public class TicketForLabelSetting : BasePage
    {
        [Inject] private BusinessDataService BusinessDataService { get; set; }

        /// <summary>
        /// Holds the current label kind and doubles as the config key passed to
        /// GlobalConfigStringValue and BuildConfigValue. Any value other than
        /// "package_label_template" selects the water-label lists.
        /// </summary>
        private string labelTempSign = "package_label_template";
        /// <summary>
        /// Holds the label spec as "width*height" in millimetres. OnLabelSpecChanged splits it on
        /// '*', and SelectLabelTicket rebuilds it from the loaded width and height.
        /// </summary>
        private string cbxLabelSpec = "60*40";
        /// <summary>
        /// Label size, gap and margins are in millimetres. They are bounded in the form by
        /// AddSettingInput: width and height run from 10 to 200, and gap and both margins from 0 to
        /// 10.
        /// </summary>
        private int labelWidthCom = 60;
        private int labelHeightCom = 40;
        private int labelRowLengthCom = 2;
        private int labelTopPaddingCom = 1;
        private int labelLeftPaddingCom = 1;

        /// <summary>
        /// Font size codes 1 to 5 map to normal, double width, double height, double and triple.
        /// Value holds the code as a string, which BuildItemRow compares with FontSize.ToString()
        /// to show the read-only text. GetScaleX and GetScaleY turn the same codes into preview
        /// scale factors.
        /// </summary>
        IEnumerable<SelectedItem> fontSizes = new List<int> { 1, 2, 3, 4, 5 }.Select(t => new SelectedItem
        {
            Text = t switch
            {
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
        /// Offers rotation angles 0, 90, 180 and 270 degrees. Only the barcode item uses this list,
        /// both in the table and as the CSS rotate angle in the preview.
        /// </summary>
        IEnumerable<SelectedItem> rotateSizes = new List<int> { 0, 90, 180, 270 }.Select(t => new SelectedItem
        {
            Text = $"旋转{t}度",
            Value = t.ToStr()
        });


        /// <summary>
        /// One item list per label kind, each built from DeepCloneByEmit on AllPrintItems. The page
        /// edits these items in place when loading, editing and selecting.
        /// </summary>
        private List<TicketForLabelPrintItem.PrintItem> allItemsForPackage = TicketForLabelPrintItem.AllPrintItems.DeepCloneByEmit();
        private List<TicketForLabelPrintItem.PrintItem> allItemsForWater = TicketForLabelPrintItem.AllPrintItems.DeepCloneByEmit();

        /// <summary>
        /// Holds references to elements of the matching full list, added through Find, not separate
        /// copies. Their order is the order used for the preview and the saved template.
        /// </summary>
        private List<TicketForLabelPrintItem.PrintItem> selectedItemsForPackage = new List<TicketForLabelPrintItem.PrintItem>();
        private List<TicketForLabelPrintItem.PrintItem> selectedItemsForWater = new List<TicketForLabelPrintItem.PrintItem>();

        /// <summary>
        /// 获取所有待显示的列表项，返回包装价签或贴杯标签的列表
        /// </summary>
        private List<TicketForLabelPrintItem.PrintItem> allItems
        {
            // Used for the table rows, for name lookups in SelectLabelTicket and OnSelectedChange,
            // and so on.
            get
            {
                // The same test as selectedItems uses, so both getters always return the lists of
                // the same kind.
                if (labelTempSign == "package_label_template")
                {
                    return allItemsForPackage;
                }
                return allItemsForWater;
            }
        }

        /// <summary>
        /// 获取选择的列表，返回包装价签或贴杯标签的列表
        /// </summary>
        private List<TicketForLabelPrintItem.PrintItem> selectedItems
        {
            // Every reader and writer of the selection goes through this getter, so changing
            // labelTempSign switches all of them at once.
            get
            {
                if (labelTempSign == "package_label_template")
                {
                    return selectedItemsForPackage;
                }
                return selectedItemsForWater;
            }
        }

        /// <summary>
        /// 打印DPI即每英寸的点数
        /// </summary>
        private int printDpi = 203;

        /// <summary>
        /// 构建页面
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The layout receives a header fragment with a back link and title, and a main
            // fragment built by BuildMain.
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(0);
                header.AddAttribute(1, "Url", "setting-index");
                header.AddAttribute(2, "Title", "包装价签设计");
                header.CloseComponent();
            }));
            builder.AddAttribute(2, "Main", new RenderFragment(BuildMain));
            builder.CloseComponent();
        }

        /// <summary>
        /// 构建页面主体：打印项列表、标签参数、预览以及操作按钮
        /// </summary>
        private void BuildMain(RenderTreeBuilder builder)
        {
            // Builds the left column (kind switch and item table), the right column (label form
            // and preview), and then a button column. Sequence numbers are fixed literals so
            // Blazor's diff can match frames between renders.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-set-main");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-set-main-left");

            //左侧：标签类型和打印项列表
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "left-panel");
            // Switches between the two label kinds. It is shown as buttons and bound two-way to
            // labelTempSign.
            builder.OpenComponent<RadioList<string>>(6);
            builder.AddAttribute(7, "IsButton", true);
            // OnLabelChanged ignores its argument and reloads from labelTempSign, so it relies on
            // the ValueChanged binding below having already stored the new key.
            builder.AddAttribute(8, "OnValueChanged", new Func<string, Task>(OnLabelChanged));
            // Each item's Value is the raw key, and that key is what ends up in labelTempSign and
            // in the config key.
            builder.AddAttribute(9, "Items", new List<string> { "package_label_template", "water_label_template" }.Select(t => new SelectedItem
            {
                Text = t switch
                {
                    "package_label_template" => "包装价签",
                    "water_label_template" => "贴杯标签",
                    _ => ""
                },
                Value = t.ToStr()
            }));
            builder.AddAttribute(10, "Value", labelTempSign);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => labelTempSign = value));
            builder.AddAttribute(12, "ValueExpression", (Expression<Func<string>>)(() => labelTempSign));
            builder.CloseComponent();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-table-container");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "m-table-inner");
            builder.OpenElement(17, "table");
            // The six column widths add up to 100% (8+11+15+20+23+23). There is one column per
            // cell that BuildItemRow emits.
            builder.AddMarkupContent(18, "<colgroup><col style=\"width: 8%\"><col style=\"width: 11%\"><col style=\"width: 15%\"><col style=\"width: 20%\"><col style=\"width: 23%\"><col style=\"width: 23%\"></colgroup>");
            builder.AddMarkupContent(19, "<thead><tr><th>选择</th><th>名称</th><th>内容</th><th>字号</th><th>X位置</th><th>Y位置</th></tr></thead>");
            builder.OpenElement(20, "tbody");
            // Emits one row for every item of the current kind, checked or not. All rows share
            // sequence 21 because BuildItemRow wraps each in its own region.
            foreach (var item in allItems)
            {
                BuildItemRow(builder, 21, item);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //右侧：标签参数和预览
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "right-panel");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "right-panel-form m-form");
            builder.OpenComponent<Row>(26);
            builder.AddAttribute(27, "ItemsPerRow", ItemsPerRow.One);
            builder.AddAttribute(28, "RowType", RowType.Inline);
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<Select<string>>(0);
                form.AddAttribute(1, "ShowLabel", (bool?)true);
                form.AddAttribute(2, "DisplayText", "标签规格");
                // Offers the five preset sizes as "W*H" strings. Picking one sets width and height
                // through OnLabelSpecChanged.
                form.AddAttribute(3, "Items", new List<string> { "90*35", "60*40", "40*30", "32*19", "25*15" }.Select(t => new SelectedItem { Text = t, Value = t }));
                // Like the kind switch, the handler reads cbxLabelSpec rather than its argument,
                // so it depends on the ValueChanged binding having run.
                form.AddAttribute(4, "OnValueChanged", new Func<string, Task>(OnLabelSpecChanged));
                form.AddAttribute(5, "Value", cbxLabelSpec);
                form.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cbxLabelSpec = value));
                form.AddAttribute(7, "ValueExpression", (Expression<Func<string>>)(() => cbxLabelSpec));
                form.CloseComponent();
                // Max and min are passed as strings. Each lambda pair gives the input a setter and
                // a value expression for its own field.
                AddSettingInput(form, 8, "标签宽度", "200", "10", labelWidthCom, value => labelWidthCom = value, () => labelWidthCom);
                AddSettingInput(form, 9, "标签高度", "200", "10", labelHeightCom, value => labelHeightCom = value, () => labelHeightCom);
                AddSettingInput(form, 10, "标签间隙", "10", "0", labelRowLengthCom, value => labelRowLengthCom = value, () => labelRowLengthCom);
                AddSettingInput(form, 11, "打印上边距", "10", "0", labelTopPaddingCom, value => labelTopPaddingCom = value, () => labelTopPaddingCom);
                AddSettingInput(form, 12, "打印左边距", "10", "0", labelLeftPaddingCom, value => labelLeftPaddingCom = value, () => labelLeftPaddingCom);
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "draw-panel");
            builder.OpenElement(32, "div");
            // The preview box size comes from the label's millimetre width and height. Both are
            // converted with MillimetersToPixelsWidth.
            builder.AddAttribute(33, "style", $"position:relative; width:{DpiUtils.MillimetersToPixelsWidth(labelWidthCom)}px;height:{DpiUtils.MillimetersToPixelsWidth(labelHeightCom)}px; border: 1px solid #000000;");
            // Draws only the selected items, in selection order, positioned absolutely inside the
            // box from their X and Y millimetres.
            foreach (var item in selectedItems)
            {
                if (IsBarCode(item.Name))
                {
                    // The barcode item always shows the same sample SVG at 30 by 10 mm. It is
                    // rotated by item.Rotation degrees about its top-left corner, which stays at
                    // X, Y.
                    builder.OpenElement(34, "img");
                    builder.AddAttribute(35, "style", $"position:absolute;top:{DpiUtils.MillimetersToPixelsWidth(item.Y)}px;left:{DpiUtils.MillimetersToPixelsWidth(item.X)}px;transform:rotate({item.Rotation}deg);transform-origin: left top;width:{DpiUtils.MillimetersToPixelsWidth(30d)}px;height:{DpiUtils.MillimetersToPixelsWidth(10d)}px;");
                    builder.AddAttribute(36, "src", "./images/barcode_0123456789.svg");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(37, "div");
                    // The base size is 24 printer dots converted to pixels at 203 DPI. It is then
                    // scaled by the font size code, for example code 4 gives scale(2,2) and code 2
                    // gives scale(2,1). The top-left origin keeps the text anchored at X, Y.
                    builder.AddAttribute(38, "style", $"position:absolute;font-size:{DpiUtils.DotsToPixels(24, printDpi)}px;transform: scale({GetScaleX(item.FontSize)},{GetScaleY(item.FontSize)});transform-origin: left top;top:{DpiUtils.MillimetersToPixelsWidth(item.Y)}px;left:{DpiUtils.MillimetersToPixelsWidth(item.X)}px; ");
                    // Shows sample text for the item from GetTestItemText, not the item's edited
                    // Text.
                    builder.AddContent(39, TicketForLabelPrintItem.GetTestItemText(item));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //操作按钮
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "m-set-main-right");
            // Each button calls an async handler bound to this page through AddButton.
            AddButton(builder, 42, Color.Primary, Save, "保存");
            AddButton(builder, 43, Color.Primary, PrintTest, "测试打印");
            AddButton(builder, 44, Color.Danger, Reset, "重置");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 构建打印项的一行，选中时可编辑，条码项编辑旋转角度，其余编辑字号
        /// </summary>
        private void BuildItemRow(RenderTreeBuilder builder, int sequence, TicketForLabelPrintItem.PrintItem item)
        {
            // Items are matched by Name throughout the page, so the name acts as the item's
            // identity in the selection.
            var isChecked = selectedItems.Exists(t => t.Name == item.Name);
            var isBarCode = IsBarCode(item.Name);

            // The region gives each row its own sequence space, so rows opened at the same outer
            // sequence do not clash.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            // Non-barcode rows are keyed by the item's hash code so the diff matches rows to
            // items. The barcode row stays unkeyed.
            if (!isBarCode)
            {
                builder.SetKey(item.GetHashCode());
            }
            builder.OpenElement(1, "td");
            builder.OpenComponent<Checkbox<bool>>(2);
            builder.AddAttribute(3, "Value", isChecked);
            // The checkbox has no two-way binding. Its state is recomputed from selectedItems on
            // every render, and a click only reaches OnSelectedChange.
            builder.AddAttribute(4, "OnValueChanged", new Func<bool, Task>(b => OnSelectedChange(b, item.Name)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(5, "td");
            builder.AddContent(6, item.Name);
            builder.CloseElement();
            // Checked rows get editors bound straight to the item's fields. Unchecked rows show
            // plain text.
            if (isChecked)
            {
                builder.OpenElement(7, "td");
                builder.OpenComponent<BootstrapInput<string>>(8);
                builder.AddAttribute(9, "UseAutoScrollIntoView", true);
                builder.AddAttribute(10, "Value", item.Text);
                // Writes item.Text in place. selectedItems holds the same object, so the saved
                // template picks up the change.
                builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => item.Text = value));
                builder.AddAttribute(12, "ValueExpression", (Expression<Func<string>>)(() => item.Text));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(13, "td");
                // For the barcode the font size column edits the rotation angle instead, and the
                // codes stored in Rotation come from rotateSizes.
                if (isBarCode)
                {
                    AddSelect(builder, 14, rotateSizes, item.Rotation, value => item.Rotation = value, () => item.Rotation);
                }
                else
                {
                    AddSelect(builder, 15, fontSizes, item.FontSize, value => item.FontSize = value, () => item.FontSize);
                }
                builder.CloseElement();
                builder.OpenElement(16, "td");
                // X and Y are millimetres, limited to 0 to 500 by AddPositionInput.
                AddPositionInput(builder, 17, item.X, value => item.X = value, () => item.X);
                builder.CloseElement();
                builder.OpenElement(18, "td");
                AddPositionInput(builder, 19, item.Y, value => item.Y = value, () => item.Y);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(20, "td");
                builder.AddContent(21, item.Text);
                builder.CloseElement();
                builder.OpenElement(22, "td");
                if (isBarCode)
                {
                    // Finds the display text by comparing strings. A value not in the list yields
                    // null, which leaves the cell empty.
                    builder.AddContent(23, rotateSizes.FirstOrDefault(o => o.Value == item.Rotation.ToString())?.Text);
                }
                else
                {
                    builder.AddContent(24, fontSizes.FirstOrDefault(o => o.Value == item.FontSize.ToString())?.Text);
                }
                builder.CloseElement();
                builder.OpenElement(25, "td");
                builder.AddContent(26, item.X);
                builder.CloseElement();
                builder.OpenElement(27, "td");
                builder.AddContent(28, item.Y);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 下拉选择框（字号或旋转角度）
        /// </summary>
        private void AddSelect(RenderTreeBuilder builder, int sequence, IEnumerable<SelectedItem> items, int value, Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            // The region isolates the select's own sequence numbers. Value and ValueExpression
            // bind it to one int field of the item.
            builder.OpenRegion(sequence);
            builder.OpenComponent<Select<int>>(0);
            builder.AddAttribute(1, "Items", items);
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
            builder.AddAttribute(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// 打印项位置的数字输入框
        /// </summary>
        private void AddPositionInput(RenderTreeBuilder builder, int sequence, int value, Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            // A numeric input for a position in millimetres, with plus and minus buttons. The
            // bounds are given as strings.
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapInputNumber<int>>(0);
            builder.AddAttribute(1, "UseAutoScrollIntoView", true);
            builder.AddAttribute(2, "Min", "0");
            builder.AddAttribute(3, "Max", "500");
            builder.AddAttribute(4, "ShowButton", true);
            builder.AddAttribute(5, "MinusIcon", "fa-solid fa-minus");
            builder.AddAttribute(6, "PlusIcon", "fa-solid fa-plus");
            builder.AddAttribute(7, "Value", value);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
            builder.AddAttribute(9, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// 标签参数的数字输入框
        /// </summary>
        private void AddSettingInput(RenderTreeBuilder builder, int sequence, string displayText, string max, string min, int value, Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            // A labelled numeric input for one label parameter. The caller supplies the bounds,
            // the setter and the value expression.
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapInputNumber<int>>(0);
            builder.AddAttribute(1, "ShowLabel", (bool?)true);
            builder.AddAttribute(2, "DisplayText", displayText);
            builder.AddAttribute(3, "Max", max);
            builder.AddAttribute(4, "Min", min);
            builder.AddAttribute(5, "ShowButton", true);
            builder.AddAttribute(6, "MinusIcon", "fa-solid fa-minus");
            builder.AddAttribute(7, "PlusIcon", "fa-solid fa-plus");
            builder.AddAttribute(8, "Value", value);
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
            builder.AddAttribute(10, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// 操作按钮
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, Color color, Func<Task> onClick, string text)
        {
            // The region lets the three buttons reuse sequences 0 to 3. The click callback is
            // created with this page as receiver.
            builder.OpenRegion(sequence);
            builder.OpenComponent<Button>(0);
            builder.AddAttribute(1, "Color", color);
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // The JS function initTable runs only once, after the first render has put the table
            // into the DOM.
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("initTable");
            }
        }

        protected async override Task OnInitializedAsync()
        {
            // Loads the saved template for the starting kind (package label) before the first
            // render, so the table and form open with stored values.
            SelectLabelTicket();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 保存选中的打印项目
        /// </summary>
        private async Task Save()
        {
            // Without a selected item there is nothing to save, so the user sees an error and no
            // config is written.
            if (selectedItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("没有选择要打印的项");
                return;
            }

            // The template is serialized to JSON and stored under the "business" group with
            // labelTempSign as its key. SelectLabelTicket later reads it back under that same key.
            var printTemplate = GetPrinterTemplate();
            var config = BusinessDataCache.Cache.BuildConfigValue("business", labelTempSign, JsonConvert.SerializeObject(printTemplate));
            await SettingBusiness.Instance.SaveConfig(config);
            await AlertDialog.ShowInfoMessage("保存成功！");
        }

        /// <summary>
        /// 获取字号的宽度
        /// </summary>
        private int GetScaleX(int fontSize)
        {
            // Font size code 2 (double width) and 4 (double) give 2 and code 5 gives 3. Every
            // other value, including 1, 3 and out-of-range codes, gives 1.
            int scaleX = 1;
            if (fontSize == 2 || fontSize == 4)
            {
                scaleX = 2;
            }
            else if (fontSize == 5)
            {
                scaleX = 3;
            }
            return scaleX;
        }

        /// <summary>
        /// 获取字号的高度
        /// </summary>
        private int GetScaleY(int fontSize)
        {
            // Code 3 (double height) and 4 (double) give 2 and code 5 gives 3. Everything else
            // gives 1, so code 3 previews as scale(1,2).
            int scaleY = 1;
            if (fontSize == 3 || fontSize == 4)
            {
                scaleY = 2;
            }
            else if (fontSize == 5)
            {
                scaleY = 3;
            }
            return scaleY;
        }

        /// <summary>
        /// 将打印的内容构建为打印模板对象
        /// </summary>
        private PrintLabelTemplate GetPrinterTemplate()
        {
            // Barcode height 50 and line width 3 are fixed values. The label size, gap and margins
            // come from the form fields.
            var printTemplate = new PrintLabelTemplate();
            printTemplate.Control = new PrinterControl()
            {
                BarcodeHeight = 50,
                BqHeight = labelHeightCom,
                BqWidth = labelWidthCom,
                BarcodeLineWidth = 3,
                LabelRowLength = labelRowLengthCom,
                TopPadding = labelTopPaddingCom,
                LeftPadding = labelLeftPaddingCom
            };
            // Adds one content entry per selected item, in selection order, so the stored order is
            // the reload order.
            printTemplate.ContentList = new List<PrinterContent>();
            foreach (var item in selectedItems)
            {
                var printContent = new PrinterContent();
                printContent.FontSize = item.FontSize;
                // Width and height are always saved as 0 and PrintFlag as true. Type reuses the
                // item name.
                printContent.Height = 0;
                printContent.Width = 0;
                printContent.X = item.X;
                printContent.PrintFlag = true;
                printContent.Name = item.Name;
                // Rotation is stored as a string, and SelectLabelTicket turns it back into an int
                // with ToInt.
                printContent.Rotation = item.Rotation.ToStr();
                printContent.Text = item.Text;
                printContent.Type = item.Name;
                printContent.Y = item.Y;
                printTemplate.ContentList.Add(printContent);
            }
            return printTemplate;
        }

        /// <summary>
        /// 打印测试
        /// 如果没有选择打印选项，返回错误信息
        /// 开始打印
        /// </summary>
        private async Task PrintTest()
        {
            // Same guard as Save: an empty selection shows an error and nothing is sent to the
            // printer.
            if (selectedItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("没有选择要打印的项");
                return;
            }
            //首先将选中的打印内容转化为打印模板对象
            var printTemplate = GetPrinterTemplate();
            //测试用的数据对象
            string json = "{\"tenantId\":\"373001\",\"orderId\":\"1065106543986479104\",\"tradeNo\":\"1181121125600010136\",\"orderNo\":1,\"productId\":\"542431495894077440\",\"productName\":\"测试打印\",\"shortName\":\"测试打印\",\"specId\":\"542431501191483392\",\"specName\":\"\",\"displayName\":\"测试打印\",\"quantity\":1.0,\"rquantity\":0.0,\"usableRefundQuantity\":1.0,\"ramount\":0.0,\"usableRefundAmount\":3.00,\"salePrice\":15.0,\"price\":3.0,\"discountPrice\":3.0,\"vipPrice\":3.0,\"otherPrice\":0.0,\"batchPrice\":0.0,\"postPrice\":0.0,\"purPrice\":0.0,\"minPrice\":3.0,\"giftQuantity\":0.0,\"giftAmount\":0.0,\"giftReason\":\"\",\"flavorCount\":0,\"flavorAmount\":0.0,\"flavorDiscountAmount\":0.0,\"flavorReceivableAmount\":0.0,\"flavorNames\":\"\",\"amount\":15.00,\"totalAmount\":15.00,\"discountAmount\":12.00,\"receivableAmount\":3.00,\"totalDiscountAmount\":12.00,\"totalReceivableAmount\":3.00,\"discountRate\":0.80,\"totalDiscountRate\":4.00,\"saleDate\":\"2018-11-21 12:57:10\",\"finishDate\":\"2018-11-21 12:57:20\",\"remark\":\"\",\"itemSource\":0,\"posNo\":\"0001\",\"cartDiscount\":12.00,\"underline\":1,\"group\":\"1065106823499091968\",\"parentId\":\"\",\"flavor\":0,\"scheme\":\"\",\"rowType\":1,\"suitId\":\"\",\"suitQuantity\":0.0,\"suitAddPrice\":0.0,\"suitAmount\":0.0,\"product\":{\"categoryNo\":\"0502\",\"categoryName\":\"洗漱\",\"unitName\":\"个\",\"supplierName\":\"蒙牛\",\"brandName\":\"贝医生\",\"specName\":\"\",\"specId\":\"542431501191483392\",\"isDefault\":1,\"specList\":[{\"tenantId\":\"373001\",\"productId\":\"542431495894077440\",\"specification\":\"\",\"purPrice\":0.0,\"salePrice\":15.0,\"minPrice\":3.0,\"vipPrice\":3.0,\"postPrice\":5.0,\"batchPrice\":0.0,\"otherPrice\":0.0,\"status\":0,\"storageType\":0,\"deleteFlag\":0,\"isDefault\":1,\"topLimit\":0.0,\"lowerLimit\":0.0,\"id\":\"542431501191483392\",\"createUser\":\"sync\",\"createDate\":\"2018-11-21 12:56:04\",\"modifyUser\":\"sync\",\"modifyDate\":\"2018-11-21 12:56:04\"}],\"slaveNum\":0.0,\"purPrice\":0.0,\"salePrice\":15.0,\"specialPrice\":15.0,\"specialPriceLimitDate\":0.0,\"promotionNow\":false,\"minPrice\":3.0,\"vipPrice\":3.0,\"postPrice\":5.0,\"batchPrice\":0.0,\"otherPrice\":0.0,\"tenantId\":\"373001\",\"categoryId\":\"792119547023986688\",\"categoryPath\":\"526886220110761984,792119547023986688\",\"type\":0,\"no\":\"\",\"barCode\":\"05000040\",\"subNo\":\"\",\"otherNo\":\"\",\"name\":\"测试打印8888\",\"english\":\"\",\"rem\":\"ZSHMJ\",\"shortName\":\"测试打印8888\",\"unitId\":\"525822485841580032\",\"brandId\":\"792119785210122240\",\"storageType\":1,\"storageAddress\":\"\",\"supplierId\":\"778802705413050368\",\"managerType\":\"G\",\"purchaseControl\":1,\"purchaserCycle\":0.0,\"validDays\":0.0,\"productArea\":\"\",\"status\":1,\"spNum\":0,\"stockFlag\":1,\"batchStockFlag\":0,\"weightFlag\":0,\"weightWay\":0,\"steelyardCode\":\"\",\"labelPrintFlag\":0,\"foreDiscount\":1,\"foreGift\":1,\"promotionFlag\":0,\"branchPrice\":0,\"foreBargain\":0,\"returnType\":1,\"returnRate\":0.0,\"pointFlag\":0,\"pointValue\":0.0,\"introduction\":\"\",\"purchaseTax\":17.0,\"saleTax\":17.0,\"lyRate\":0.0,\"allCode\":\",05000040,\",\"deleteFlag\":0,\"allowEditSup\":0,\"ext1\":\"\",\"ext2\":\"\",\"ext3\":\"\",\"id\":\"542431495894077440\",\"createUser\":\"sync\",\"createDate\":\"2018-11-21 12:55:51\",\"modifyUser\":\"sync\",\"modifyDate\":\"2018-11-21 12:56:03\"},\"promotions\":[{\"tenantId\":\"373001\",\"orderId\":\"1065106543986479104\",\"itemId\":\"1065106823499091968\",\"tradeNo\":\"1181121125600010136\",\"onlineFlag\":0,\"promotionType\":11,\"reason\":\"会员等级优惠<V2>\",\"price\":15.0,\"bargainPrice\":3.0,\"amount\":0.0,\"discountAmount\":12.00,\"receivableAmount\":-12.00,\"discountRate\":0.2000,\"enabled\":false,\"relationId\":\"\",\"finishDate\":\"2018-11-21 12:57:20\",\"limitDate\":\"0001-01-01 00:00:00\",\"id\":\"1065106823499091969\",\"createUser\":\"0003\",\"createDate\":\"2018-11-21 12:57:10\",\"modifyUser\":\"0003\",\"modifyDate\":\"2018-11-21 12:57:10\"}],\"attendPromotions\":[],\"flavors\":[],\"productType\":0,\"barCode\":\"05000040\",\"subNo\":\"\",\"productUnitId\":\"525822485841580032\",\"productUnitName\":\"个\",\"categoryId\":\"792119547023986688\",\"categoryNo\":\"0502\",\"categoryName\":\"洗漱\",\"brandId\":\"792119785210122240\",\"brandName\":\"贝医生\",\"foreDiscount\":1,\"weightFlag\":0,\"weightWay\":0,\"foreBargain\":0,\"pointFlag\":0,\"pointValue\":0.0,\"foreGift\":1,\"promotionFlag\":0,\"stockFlag\":1,\"batchStockFlag\":0,\"labelPrintFlag\":0,\"labelQty\":0.0,\"purchaseTax\":17.0,\"saleTax\":17.0,\"supplierId\":\"778802705413050368\",\"supplierName\":\"蒙牛\",\"managerType\":\"G\",\"salesCode\":\"\",\"salesName\":\"\",\"addPoint\":3.00,\"refundPoint\":0.0,\"promotionInfo\":\"会员等级优惠<V2>优惠[12.00]\",\"action\":1,\"id\":\"1065106823499091968\",\"createUser\":\"收银员张三\",\"createDate\":\"2018-11-21 12:57:10\",\"modifyUser\":\"0003\",\"modifyDate\":\"2018-11-21 12:57:10\"}";
            // The embedded JSON is a fixed sample order item that supplies the data fields the
            // template prints in a test.
            var printDataModelJson = JsonUtils.Deserialize<OrderItem>(json);
            //发送打印数据
            var ret = await PrintHelper.PrintTestLabel(labelTempSign == "package_label_template" ? PrintTicketEnum.包装价签 : PrintTicketEnum.水吧贴杯签, printDataModelJson, printTemplate);
            if (!ret.Item1)
            {
                await AlertDialog.ShowErrorMessage(ret.Item2);
            }
            else
            {
                await AlertDialog.ShowInfoMessage("打印发送成功");
            }
        }

        /// <summary>
        /// 重置即从数据库中重新获取
        /// </summary>
        private async Task Reset()
        {
            // Nothing changes unless the user confirms with Yes.
            if (await AlertDialog.ShowConfirm("您确定要重置吗?") == DialogResult.Yes)
            {
                // Calls BuildConfigValue with an empty value for this kind's key. Its return value
                // is not used here.
                BusinessDataCache.Cache.BuildConfigValue("business", labelTempSign, string.Empty);
                // Reloads from the cache. When the stored value is empty or whitespace,
                // SelectLabelTicket only clears the selection, so the size fields and the items'
                // edited values stay as they were.
                SelectLabelTicket();
            }
        }

        /// <summary>
        /// 标签类型变动即包装价签或者贴杯标签
        /// </summary>
        private Task OnLabelChanged(string value)
        {
            // Reloads the selection and form for the newly chosen kind, then re-renders so the
            // table switches lists.
            SelectLabelTicket();
            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 标签规格发生变更
        /// </summary>
        private Task OnLabelSpecChanged(string value)
        {
            // Expects exactly "W*H". For example "90*35" splits into "90" and "35", which become
            // width 90 and height 35.
            var contents = cbxLabelSpec.Split("*");
            labelWidthCom = contents[0].ToInt();
            labelHeightCom = contents[1].ToInt();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 加载数据库中定义的打印列表
        /// </summary>
        private void SelectLabelTicket()
        {
            //获取对应的打印配置
            var config = BusinessDataCache.Cache.GlobalConfigStringValue(labelTempSign);
            //清除对应的打印配置
            selectedItems.Clear();
            //判断打印配置不为空，不是空白字符
            if (!string.IsNullOrWhiteSpace(config))
            {
                //将打印配置转化为打印模板对象
                var printerTempjlate = JsonUtils.Deserialize<PrintLabelTemplate>(config);
                //控件类型不为空的情况
                if (printerTempjlate != null)
                {
                    //将控制控件转化为对应的界面属性
                    labelWidthCom = (int)printerTempjlate.Control.BqWidth;
                    // Runs only when a non-empty stored template parses into an object. Otherwise
                    // the fields keep their previous values and the selection just ends up empty.
                    labelHeightCom = (int)printerTempjlate.Control.BqHeight;
                    labelRowLengthCom = (int)printerTempjlate.Control.LabelRowLength;
                    labelTopPaddingCom = printerTempjlate.Control.TopPadding;
                    labelLeftPaddingCom = printerTempjlate.Control.LeftPadding;

                    // Rebuilds the spec string from the loaded size, for example width 60 and
                    // height 40 give "60*40".
                    cbxLabelSpec = $"{labelWidthCom}*{labelHeightCom}";

                    // Stored entries are applied in their saved order, which becomes the
                    // selection, preview and save order.
                    foreach (var content in printerTempjlate.ContentList)
                    {
                        // Stored names not found among the current kind's items are skipped.
                        var selected = allItems.Find(t => t.Name == content.Name);
                        if (selected != null)
                        {
                            // Copies the stored values onto the shared item object itself. Items
                            // not in the stored template keep whatever values they already had.
                            selected.Text = content.Text;
                            selected.Rotation = content.Rotation.ToInt();
                            selected.FontSize = content.FontSize;
                            selected.X = content.X;
                            selected.Y = content.Y;
                            selectedItems.Add(selected);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 选择更改事件，选择和取消选择对应的项
        /// 当选择后延用当前的属性，当取消选择后删除对应的属性
        /// 参数
        ///     isChecked 选择对应的项
        ///     name 属性名称
        /// </summary>
        private Task OnSelectedChange(bool isChecked, string name)
        {
            // A checked item is appended to the end of the selection, so newly picked items draw
            // and print after the existing ones.
            if (isChecked)
            {
                // The existence check stops a repeated check event from adding the same item
                // twice.
                if (!selectedItems.Exists(t => t.Name == name))
                {
                    selectedItems.Add(allItems.Find(t => t.Name == name));
                }
            }
            else
            {
                // Unchecking removes every entry with that name. The item object keeps its edited
                // values, so they reappear if it is checked again.
                selectedItems.RemoveAll(t => t.Name == name);
            }
            // Re-renders so the row switches between editors and plain text and the preview
            // updates.
            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 是否是条码
        /// </summary>
        private static bool IsBarCode(string name) => name == "条形码";
    }
}
