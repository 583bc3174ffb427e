/*
 * Renders the sales-ticket settings page as a hand-built Blazor render tree: a layout whose header
 * links back to the settings index, and whose main area has a left column of option groups with a
 * preview and a right column of action buttons. Almost every option is a two-way bound
 * BootstrapBlazor control whose ValueChanged callback writes straight into a page field, so those
 * fields hold the page state between renders. The footer textarea is the one raw element bound by
 * hand. Small helpers wrap each element or component, most of them inside their own region so
 * their inner sequence numbers restart at zero. Every element and markup fragment carries the
 * scoped-CSS attribute.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Template;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Common.Attributes;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    public partial class TicketForSaleSetting : BasePage
    {
        /// <summary>
        /// The scoped-CSS attribute, added with no value to every element and to the raw markup
        /// strings. Isolated styles only match elements that carry it, so any new element needs it
        /// too.
        /// </summary>
        private const string CssScope = "b-5jh1qqhjn9";

        #region 
        /// <summary>
        /// 销售小票配置
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The layout gets two fragments. Header holds the back navigation and Main is filled
            // by BuildMain. Sequence numbers 0 to 5 belong to this outer frame only.
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                // The back arrow goes to the "setting-index" route, with the page title beside it.
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "setting-index");
                header.AddAttribute(4, "Title", "销售小票配置");
                header.CloseComponent();
            }));
            // The method group becomes a RenderFragment, so BuildMain runs whenever the layout
            // renders its Main slot and writes into the layout's builder.
            builder.AddAttribute(5, "Main", (RenderFragment)BuildMain);
            builder.CloseComponent();
        }
        #endregion

        /// <summary>
        /// Sequence numbers are fixed literals so the diff can match frames between renders.
        /// OpenDiv uses three consecutive numbers (for example 6, 7 and 8), which is why these
        /// calls step by three. Helpers that open a region use only the one number they are given
        /// in this frame. Every Open* here needs a matching Close in the same order, or the tree
        /// nesting breaks.
        /// </summary>
        private void BuildMain(RenderTreeBuilder main)
        {
            // The outer wrapper is closed at the very end of this method.
            OpenDiv(main, 6, "m-set-main");
            // The left column is closed just after the preview.
            OpenDiv(main, 9, "m-set-main-left");
            // The options panel is closed after the footer section, before the preview is added.
            OpenDiv(main, 12, "config-panel");

            // 小票纸张
            AddConfigTitle(main, 15, "小票纸张");
            OpenDiv(main, 16, "config-control");
            // The paper-size radio list is bound to pageType. The same value also sets the preview
            // width further down.
            main.OpenComponent<RadioList<PagerType>>(19);
            main.AddAttribute(20, "Class", "m-radio-border-none m-radio-padding-none");
            // Each paper type becomes an item whose Text comes from GetPagerTypeText and whose
            // Value is the enum name. For example, Char40 gives Text "76mm(40字符)" and Value
            // "Char40".
            main.AddAttribute(21, "Items", new List<PagerType> { PagerType.Char32, PagerType.Char40, PagerType.Char42, PagerType.Char48 }
                .Select(t => new SelectedItem { Text = GetPagerTypeText(t), Value = t.ToString() }));
            // OnPageSizeChanged is passed alongside the plain ValueChanged binding, so a selection
            // both stores the value and runs that page method.
            main.AddAttribute(22, "OnValueChanged", (Func<PagerType, Task>)OnPageSizeChanged);
            main.AddAttribute(23, "Value", pageType);
            // Storing the choice in pageType is what makes the next render use the new paper
            // width.
            main.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<PagerType>(this, v => pageType = v));
            main.AddAttribute(25, "ValueExpression", (Expression<Func<PagerType>>)(() => pageType));
            main.CloseComponent();
            main.AddMarkupContent(26, "\r\n");
            // The print-size div holds the free character-width input beneath the radio list.
            OpenDiv(main, 27, "print-size");
            main.AddMarkupContent(30, "\r\n小票纸张宽度（字符）\r\n");
            // The upper limit is passed as the string "48" and no lower limit is given, so the
            // component's own minimum applies.
            AddNumberInput(main, 31, numberCharLength, v => numberCharLength = v, () => numberCharLength, "48", displayText: "字符数");
            // Closes print-size, then config-control on the next line, in that nesting order.
            main.CloseElement();
            main.CloseElement();

            // 票头设置
            main.AddMarkupContent(40, "\r\n");
            AddConfigTitle(main, 41, "票头设置");
            OpenDiv(main, 42, "config-control");
            // ItemsPerRow.Three with no colSpan. Each checkbox's sequence number is seven above
            // the previous one, and the line-break markup takes the number in between.
            AddRow(main, 45, ItemsPerRow.Three, null, row =>
            {
                AddCheckbox(row, 48, "单据类型", chkOrderType, v => chkOrderType = v, () => chkOrderType);
                row.AddMarkupContent(54, "\r\n");
                AddCheckbox(row, 55, "流水号", chkFlow, v => chkFlow = v, () => chkFlow);
                row.AddMarkupContent(61, "\r\n");
                AddCheckbox(row, 62, "收银员名称", chkCashier, v => chkCashier = v, () => chkCashier);
                row.AddMarkupContent(68, "\r\n");
                AddCheckbox(row, 69, "收银员编号", chkCashierNo, v => chkCashierNo = v, () => chkCashierNo);
                row.AddMarkupContent(75, "\r\n");
                AddCheckbox(row, 76, "单号", chkOrderNo, v => chkOrderNo = v, () => chkOrderNo);
                row.AddMarkupContent(82, "\r\n");
                AddCheckbox(row, 83, "导购", chkPerson, v => chkPerson = v, () => chkPerson);
                row.AddMarkupContent(89, "\r\n");
                AddCheckbox(row, 90, "Pos号", chkPosNo, v => chkPosNo = v, () => chkPosNo);
                row.AddMarkupContent(96, "\r\n");
                AddCheckbox(row, 97, "销售时间", chkSaleTime, v => chkSaleTime = v, () => chkSaleTime);
            });
            main.CloseElement();

            // 商品明细布局
            main.AddMarkupContent(103, "\r\n");
            AddConfigTitle(main, 104, "商品明细布局");
            OpenDiv(main, 105, "config-control m-form");
            // The detail-layout style select is the only select here that gets an OnValueChanged
            // handler. It passes OnDesignerStyleChanged in addition to storing designerStyle.
            AddSelect(main, 108,
                new List<SelfDesignerEnum> { SelfDesignerEnum.Style1, SelfDesignerEnum.Style2, SelfDesignerEnum.Style3, SelfDesignerEnum.Style4 }
                    .Select(t => new SelectedItem { Text = MarkAttribute.GetDescription(t), Value = ObjectExtend.ToStr(t) }),
                designerStyle, v => designerStyle = v, () => designerStyle, OnDesignerStyleChanged);
            main.AddMarkupContent(114, "\r\n");
            // The field table gives each detail field two rows that both add up to the six columns
            // declared in the colgroup.
            main.OpenElement(115, "table");
            main.AddAttribute(116, "class", "config-table");
            main.AddAttribute(117, CssScope);
            // The six columns are a narrow checkbox column, two flexible columns, then three fixed
            // rem widths. Row one of a field spans 1+3+2 columns (checkbox, caption, width) and
            // row two spans 1+2+2+1 (blank, cut mode, alignment, new line).
            main.AddMarkupContent(118,
                $"<colgroup {CssScope}><col style=\"width: 1.125rem;\" {CssScope}><col {CssScope}><col {CssScope}>" +
                $"<col style=\"width: 3.375rem;\" {CssScope}><col style=\"width: 3.5rem;\" {CssScope}><col style=\"width: 3.375rem;\" {CssScope}></colgroup>");
            // The tbody is closed together with the table and the config-control div after the
            // last field.
            main.OpenElement(119, "tbody");
            main.AddAttribute(120, CssScope);

            // 商品名称
            OpenRow(main, 121);
            // The product-name checkbox has empty text and showAfterLabel false, so the
            // ShowAfterLabel attribute is not sent at all. Unlike the other fields' checkboxes, it
            // gets no m-form-checkbox class.
            AddCell(main, 123, 1, cell => AddCheckbox(cell, 3, "", chkProductName, v => chkProductName = v, () => chkProductName, showAfterLabel: false));
            // The caption text spans three columns. Inner sequence 3 follows the td's own numbers
            // 0 to 2 inside AddCell's region.
            AddCell(main, 131, 3, cell => AddTextInput(cell, 3, txtProductName, v => txtProductName = v, () => txtProductName));
            // The per-field character width is capped at "48", the same limit as the paper width
            // input.
            AddCell(main, 139, 2, cell => AddNumberInput(cell, 3, numberProductWidth, v => numberProductWidth = v, () => numberProductWidth, "48", displayText: "字符数"));
            main.CloseElement();
            // The second row of a field holds its formatting options under the caption row.
            OpenRow(main, 152);
            // Null content produces an empty td that keeps the checkbox column aligned.
            AddCell(main, 154, 1, null);
            // allCutTypes and allAlignTypes are shared item lists reused by every field's second
            // row.
            AddCell(main, 155, 2, cell => AddSelect(cell, 3, allCutTypes, cmbProductCut, v => cmbProductCut = v, () => cmbProductCut));
            AddCell(main, 164, 2, cell => AddSelect(cell, 3, allAlignTypes, cmbProductAlign, v => cmbProductAlign = v, () => cmbProductAlign));
            // The new-line checkbox keeps the trailing label (showAfterLabel stays true) and takes
            // the form checkbox class.
            AddCell(main, 173, 1, cell => AddCheckbox(cell, 3, "换行", chkProductNewLine, v => chkProductNewLine = v, () => chkProductNewLine, "m-form-checkbox"));
            main.CloseElement();

            // 条码
            OpenRow(main, 183);
            // Positional arguments here pass cssClass "m-form-checkbox" and showAfterLabel false.
            AddCell(main, 185, 1, cell => AddCheckbox(cell, 3, "", chkOrderCode, v => chkOrderCode = v, () => chkOrderCode, "m-form-checkbox", false));
            AddCell(main, 194, 3, cell => AddTextInput(cell, 3, txtBarCode, v => txtBarCode = v, () => txtBarCode));
            AddCell(main, 202, 2, cell => AddNumberInput(cell, 3, numberBarCodeWidth, v => numberBarCodeWidth = v, () => numberBarCodeWidth, "48", displayText: "字符数"));
            main.CloseElement();
            OpenRow(main, 215);
            AddCell(main, 217, 1, null);
            AddCell(main, 218, 2, cell => AddSelect(cell, 3, allCutTypes, cmbBarCodeCut, v => cmbBarCodeCut = v, () => cmbBarCodeCut));
            AddCell(main, 227, 2, cell => AddSelect(cell, 3, allAlignTypes, cmbBarCodeAlign, v => cmbBarCodeAlign = v, () => cmbBarCodeAlign));
            AddCell(main, 236, 1, cell => AddCheckbox(cell, 3, "换行", chkBarCodeNewLine, v => chkBarCodeNewLine = v, () => chkBarCodeNewLine, "m-form-checkbox"));
            main.CloseElement();

            // 数量
            OpenRow(main, 246);
            AddCell(main, 248, 1, cell => AddCheckbox(cell, 3, "", chkNumber, v => chkNumber = v, () => chkNumber, "m-form-checkbox", false));
            AddCell(main, 257, 3, cell => AddTextInput(cell, 3, txtQuantity, v => txtQuantity = v, () => txtQuantity));
            AddCell(main, 265, 2, cell => AddNumberInput(cell, 3, numberQuantityWidth, v => numberQuantityWidth = v, () => numberQuantityWidth, "48", displayText: "字符数"));
            main.CloseElement();
            OpenRow(main, 278);
            AddCell(main, 280, 1, null);
            AddCell(main, 281, 2, cell => AddSelect(cell, 3, allCutTypes, cmbNumberCut, v => cmbNumberCut = v, () => cmbNumberCut));
            AddCell(main, 290, 2, cell => AddSelect(cell, 3, allAlignTypes, cmbNumberAlign, v => cmbNumberAlign = v, () => cmbNumberAlign));
            AddCell(main, 299, 1, cell => AddCheckbox(cell, 3, "换行", chkNumberNewLine, v => chkNumberNewLine = v, () => chkNumberNewLine, "m-form-checkbox"));
            main.CloseElement();

            // 单价
            OpenRow(main, 309);
            AddCell(main, 311, 1, cell => AddCheckbox(cell, 3, "", chkPrice, v => chkPrice = v, () => chkPrice, "m-form-checkbox", false));
            AddCell(main, 320, 3, cell => AddTextInput(cell, 3, txtPrice, v => txtPrice = v, () => txtPrice));
            AddCell(main, 328, 2, cell => AddNumberInput(cell, 3, numberPriceWidth, v => numberPriceWidth = v, () => numberPriceWidth, "48", displayText: "字符数"));
            main.CloseElement();
            OpenRow(main, 341);
            AddCell(main, 343, 1, null);
            AddCell(main, 344, 2, cell => AddSelect(cell, 3, allCutTypes, cmbPriceCut, v => cmbPriceCut = v, () => cmbPriceCut));
            AddCell(main, 353, 2, cell => AddSelect(cell, 3, allAlignTypes, cmbPriceAlign, v => cmbPriceAlign = v, () => cmbPriceAlign));
            AddCell(main, 362, 1, cell => AddCheckbox(cell, 3, "换行", chkPriceNewLine, v => chkPriceNewLine = v, () => chkPriceNewLine, "m-form-checkbox"));
            main.CloseElement();

            // 原价
            OpenRow(main, 372);
            AddCell(main, 374, 1, cell => AddCheckbox(cell, 3, "", chkOriginPrice, v => chkOriginPrice = v, () => chkOriginPrice, "m-form-checkbox", false));
            AddCell(main, 383, 3, cell => AddTextInput(cell, 3, txtOldPrice, v => txtOldPrice = v, () => txtOldPrice));
            AddCell(main, 391, 2, cell => AddNumberInput(cell, 3, numberOriginPriceWidth, v => numberOriginPriceWidth = v, () => numberOriginPriceWidth, "48", displayText: "字符数"));
            main.CloseElement();
            OpenRow(main, 404);
            AddCell(main, 406, 1, null);
            AddCell(main, 407, 2, cell => AddSelect(cell, 3, allCutTypes, cmbOriginPriceCut, v => cmbOriginPriceCut = v, () => cmbOriginPriceCut));
            AddCell(main, 416, 2, cell => AddSelect(cell, 3, allAlignTypes, cmbOriginPriceAlign, v => cmbOriginPriceAlign = v, () => cmbOriginPriceAlign));
            AddCell(main, 425, 1, cell => AddCheckbox(cell, 3, "换行", chkOriginPriceNewLine, v => chkOriginPriceNewLine = v, () => chkOriginPriceNewLine, "m-form-checkbox"));
            main.CloseElement();

            // 金额
            OpenRow(main, 435);
            AddCell(main, 437, 1, cell => AddCheckbox(cell, 3, "", chkTotal, v => chkTotal = v, () => chkTotal, "m-form-checkbox", false));
            AddCell(main, 446, 3, cell => AddTextInput(cell, 3, txtTotal, v => txtTotal = v, () => txtTotal));
            AddCell(main, 454, 2, cell => AddNumberInput(cell, 3, numberTotalWidth, v => numberTotalWidth = v, () => numberTotalWidth, "48", displayText: "字符数"));
            main.CloseElement();
            OpenRow(main, 467);
            AddCell(main, 469, 1, null);
            AddCell(main, 470, 2, cell => AddSelect(cell, 3, allCutTypes, cmbTotalCut, v => cmbTotalCut = v, () => cmbTotalCut));
            AddCell(main, 479, 2, cell => AddSelect(cell, 3, allAlignTypes, cmbTotalAlign, v => cmbTotalAlign = v, () => cmbTotalAlign));
            AddCell(main, 488, 1, cell => AddCheckbox(cell, 3, "换行", chkTotalNewLine, v => chkTotalNewLine = v, () => chkTotalNewLine, "m-form-checkbox"));
            main.CloseElement();

            // These three closes end tbody, table and the config-control div, in that order.
            main.CloseElement();
            main.CloseElement();
            main.CloseElement();

            // 销售合计
            main.AddMarkupContent(497, "\r\n");
            AddConfigTitle(main, 498, "销售合计");
            OpenDiv(main, 499, "config-control m-form m-form-label-width-auto");
            // The totals checkboxes sit in a control div with auto label width.
            AddRow(main, 502, ItemsPerRow.Three, null, row =>
            {
                AddCheckbox(row, 505, "商品件数", chkProductCount, v => chkProductCount = v, () => chkProductCount);
                row.AddMarkupContent(511, "\r\n");
                AddCheckbox(row, 512, "实付金额", chkReceivableAmount, v => chkReceivableAmount = v, () => chkReceivableAmount);
                row.AddMarkupContent(518, "\r\n");
                AddCheckbox(row, 519, "原价金额", chkSaleAmount, v => chkSaleAmount = v, () => chkSaleAmount);
                row.AddMarkupContent(525, "\r\n");
                AddCheckbox(row, 526, "总数量", chkProductSum, v => chkProductSum = v, () => chkProductSum);
                row.AddMarkupContent(532, "\r\n");
                AddCheckbox(row, 533, "抹零金额", chkWipe, v => chkWipe = v, () => chkWipe);
                row.AddMarkupContent(539, "\r\n");
                AddCheckbox(row, 540, "优惠金额", chkConsumeAmount, v => chkConsumeAmount = v, () => chkConsumeAmount);
                row.AddMarkupContent(546, "\r\n");
                AddCheckbox(row, 547, "付款详情", chkPayDetails, v => chkPayDetails = v, () => chkPayDetails);
            });
            main.AddMarkupContent(553, "\r\n");
            // The QR-code line is a label followed by a nested Row spanning three units, with one
            // item per row, holding the size select and the alignment select.
            AddRow(main, 554, ItemsPerRow.Three, null, row =>
            {
                AddFormLabel(row, 557, "二维码");
                AddRow(row, 558, ItemsPerRow.One, 3, code =>
                {
                    // Each QR size item uses the same string for Text and Value, both from
                    // ObjectExtend.ToStr.
                    AddSelect(code, 562,
                        new List<QRCodeSizeMode> { QRCodeSizeMode.Small, QRCodeSizeMode.Medium, QRCodeSizeMode.Large }
                            .Select(t => new SelectedItem { Text = ObjectExtend.ToStr(t), Value = ObjectExtend.ToStr(t) }),
                        cmbBarCode, v => cmbBarCode = v, () => cmbBarCode);
                    code.AddMarkupContent(567, "\r\n");
                    AddSelect(code, 568, allAlignTypes, cmbCodeAlign, v => cmbCodeAlign = v, () => cmbCodeAlign);
                });
            });
            main.CloseElement();

            // 会员信息
            main.AddMarkupContent(573, "\r\n");
            AddConfigTitle(main, 574, "会员信息");
            OpenDiv(main, 575, "config-control");
            // Member options are laid out with ItemsPerRow.Two, unlike the three-per-row groups.
            AddRow(main, 578, ItemsPerRow.Two, null, row =>
            {
                AddCheckbox(row, 581, "PLUS优惠", chkPlusConsume, v => chkPlusConsume = v, () => chkPlusConsume);
                row.AddMarkupContent(587, "\r\n");
                AddCheckbox(row, 588, "会员姓名", chkVipName, v => chkVipName = v, () => chkVipName);
                row.AddMarkupContent(594, "\r\n");
                AddCheckbox(row, 595, "会员号", chkVipNo, v => chkVipNo = v, () => chkVipNo);
                row.AddMarkupContent(601, "\r\n");
                AddCheckbox(row, 602, "剩余优惠券", chkSurplusConsume, v => chkSurplusConsume = v, () => chkSurplusConsume);
                row.AddMarkupContent(608, "\r\n");
                AddCheckbox(row, 609, "礼品卡", chkCard, v => chkCard = v, () => chkCard);
                row.AddMarkupContent(615, "\r\n");
                AddCheckbox(row, 616, "会员手机", chkMemberPhone, v => chkMemberPhone = v, () => chkMemberPhone);
                row.AddMarkupContent(622, "\r\n");
                AddCheckbox(row, 623, "本次积分", chkPoint, v => chkPoint = v, () => chkPoint);
                row.AddMarkupContent(629, "\r\n");
                AddCheckbox(row, 630, "储值卡消费", chkSurplusAmount, v => chkSurplusAmount = v, () => chkSurplusAmount);
                row.AddMarkupContent(636, "\r\n");
                AddCheckbox(row, 637, "会员零钱存入", chkSmallChange, v => chkSmallChange = v, () => chkSmallChange);
                row.AddMarkupContent(643, "\r\n");
                AddCheckbox(row, 644, "剩余积分", chkPointResidue, v => chkPointResidue = v, () => chkPointResidue);
                row.AddMarkupContent(650, "\r\n");
                AddCheckbox(row, 651, "储值卡余额", chkSurplusAmountResidue, v => chkSurplusAmountResidue = v, () => chkSurplusAmountResidue);
                row.AddMarkupContent(657, "\r\n");
                AddCheckbox(row, 658, "会员零钱剩余", chkSmallChangeResidue, v => chkSmallChangeResidue = v, () => chkSmallChangeResidue);
            });
            main.CloseElement();

            // 票头
            main.AddMarkupContent(664, "\r\n");
            AddConfigTitle(main, 665, "票头设置");
            OpenDiv(main, 666, "config-control m-form m-form-label-width-auto");
            // The head paper-feed row count is limited to the string range "0" to "10".
            AddRow(main, 669, ItemsPerRow.Three, null, row =>
            {
                AddFormLabel(row, 672, "票头走纸行数");
                // The inner Row gets null for itemsPerRow, so AddRow sends only ColSpan and the
                // component's default item count applies.
                AddRow(row, 673, null, 3, rows =>
                    AddNumberInput(rows, 676, numberTickHeadRows, v => numberTickHeadRows = v, () => numberTickHeadRows, "10", "0"));
            });
            main.AddMarkupContent(685, "\r\n");
            AddRow(main, 686, ItemsPerRow.Three, null, row =>
            {
                // The store checkbox gets the form class and shows its label after the box.
                AddCheckbox(row, 689, "门店", chkStoreName, v => chkStoreName = v, () => chkStoreName, "m-form-checkbox");
                row.AddMarkupContent(696, "\r\n");
                AddRow(row, 697, ItemsPerRow.One, 3, store =>
                {
                    // The store name is passed isDisabled true, so it is shown but not editable
                    // here, while chkStoreName can still be toggled.
                    AddTextInput(store, 701, txtStoreName, v => txtStoreName = v, () => txtStoreName, true);
                    store.AddMarkupContent(706, "\r\n");
                    // The store and title lines each pick a font from the shared allFontTypes
                    // list.
                    AddSelect(store, 707, allFontTypes, cmbStoreFont, v => cmbStoreFont = v, () => cmbStoreFont);
                });
            });
            main.AddMarkupContent(712, "\r\n");
            AddRow(main, 713, ItemsPerRow.Three, null, row =>
            {
                AddCheckbox(row, 716, "抬头", chkTitle, v => chkTitle = v, () => chkTitle, "m-form-checkbox");
                row.AddMarkupContent(723, "\r\n");
                AddRow(row, 724, ItemsPerRow.One, 3, title =>
                {
                    AddTextInput(title, 728, txtTitle, v => txtTitle = v, () => txtTitle);
                    title.AddMarkupContent(732, "\r\n");
                    AddSelect(title, 733, allFontTypes, cmbTitleFont, v => cmbTitleFont = v, () => cmbTitleFont);
                });
            });
            main.CloseElement();

            // 票尾设置
            main.AddMarkupContent(738, "\r\n");
            AddConfigTitle(main, 739, "票尾设置");
            OpenDiv(main, 740, "config-control m-form m-form-label-width-auto");
            AddRow(main, 743, ItemsPerRow.Three, null, row =>
            {
                AddFormLabel(row, 746, "票尾走纸行数");
                // Uses the same 0 to 10 row range as the head feed.
                AddRow(row, 747, null, 3, rows =>
                    AddNumberInput(rows, 750, numberTickFootRows, v => numberTickFootRows = v, () => numberTickFootRows, "10", "0"));
            });
            main.AddMarkupContent(759, "\r\n");
            AddRow(main, 760, ItemsPerRow.Three, null, row =>
            {
                AddCheckbox(row, 763, "票尾", chkFootMsg, v => chkFootMsg = v, () => chkFootMsg);
                row.AddMarkupContent(769, "\r\n");
                AddRow(row, 770, null, 3, footer =>
                {
                    // A plain textarea is used for the footer message, bound by hand instead of
                    // through a component.
                    footer.OpenElement(773, "textarea");
                    footer.AddAttribute(774, "class", "form-control");
                    footer.AddAttribute(775, CssScope);
                    // The value attribute is written through BindConverter so it renders the same
                    // way as an @bind value.
                    footer.AddAttribute(776, "value", BindConverter.FormatValue(txtFootMsg));
                    // The binder assigns txtFootMsg on the DOM change event, which fires when the
                    // user commits the edit rather than on each keystroke.
                    footer.AddAttribute(777, "onchange", EventCallback.Factory.CreateBinder(this, v => txtFootMsg = v, txtFootMsg));
                    // Marks "value" as updated by that handler, so the renderer tracks the
                    // browser-side value and does not overwrite the user's text on re-render.
                    footer.SetUpdatesAttributeName("value");
                    footer.CloseElement();
                });
            });
            // This markup is in the main builder frame, so its number only has to fit this frame's
            // sequence, not the textarea's fragment.
            main.AddMarkupContent(777, "\r\n");
            AddRow(main, 778, ItemsPerRow.Three, null, row =>
            {
                AddCheckbox(row, 781, "电话", chkPhone, v => chkPhone = v, () => chkPhone);
                row.AddMarkupContent(787, "\r\n");
                AddCheckbox(row, 788, "地址", chkAddress, v => chkAddress = v, () => chkAddress);
                row.AddMarkupContent(794, "\r\n");
                AddCheckbox(row, 795, "备注", chkRemark, v => chkRemark = v, () => chkRemark);
                row.AddMarkupContent(801, "\r\n");
                AddCheckbox(row, 802, "打印时间", chkPrintTime, v => chkPrintTime = v, () => chkPrintTime);
            });
            main.CloseElement();

            // Closes the options panel. The preview that follows is still inside the left column.
            main.CloseElement();

            // 预览
            main.AddMarkupContent(808, "\r\n");
            main.OpenElement(809, "div");
            main.AddAttribute(810, "class", "draw-panel");
            // The preview width comes from the selected paper type. For example, Char32 gives
            // "width:212px;" and Char48 gives "width:306px;".
            main.AddAttribute(811, "style", "width:" + GetPreviewWidth(pageType) + "px;");
            main.AddAttribute(812, CssScope);
            // sbPreview is emitted as raw markup without HTML encoding, so it must already hold
            // markup, and it shows whatever the builder contains at render time.
            main.AddContent(813, new MarkupString(sbPreview.ToString()));
            main.CloseElement();
            // Closes the left column.
            main.CloseElement();

            // 操作按钮
            main.AddMarkupContent(814, "\r\n");
            // The right column holds the save button and, below a top margin, the refresh,
            // print-test and reset buttons.
            OpenDiv(main, 815, "m-set-main-right");
            AddButton(main, 818, "保存设置", SaveTicket);
            main.AddMarkupContent(823, "\r\n");
            main.OpenElement(824, "div");
            main.AddAttribute(825, "style", "margin-top: 3.125rem");
            main.AddAttribute(826, CssScope);
            AddButton(main, 827, "刷新预览", RefreshPaintInLoading);
            main.AddMarkupContent(832, "\r\n");
            AddButton(main, 833, "打印测试", PrintTest);
            main.AddMarkupContent(838, "\r\n");
            AddButton(main, 839, "还原默认", ResetTicket);
            main.CloseElement();
            main.CloseElement();

            // Closes the outermost m-set-main wrapper opened first in this method.
            main.CloseElement();
        }

        /// <summary>
        /// Maps each paper type to its radio label. Any other value gets an empty label.
        /// </summary>
        private static string GetPagerTypeText(PagerType type) => type switch
        {
            PagerType.Char32 => "58mm(32字符)",
            PagerType.Char40 => "76mm(40字符)",
            PagerType.Char42 => "80mm(42字符)",
            PagerType.Char48 => "80mm(48字符)",
            _ => ""
        };

        /// <summary>
        /// 纸宽（毫米）：设计按它保存，打印时按打印机的纸宽（58/76/80）取回。
        /// </summary>
        private static int GetPaperWidth(PagerType type) => type switch
        {
            PagerType.Char32 => 58,
            PagerType.Char40 => 76,
            _ => 80
        };

        /// <summary>
        /// Returns pixel widths as strings for the preview style. An unlisted type gives "0", which
        /// collapses the preview.
        /// </summary>
        private static string GetPreviewWidth(PagerType type) => type switch
        {
            PagerType.Char32 => "212",
            PagerType.Char40 => "258",
            PagerType.Char42 => "270",
            PagerType.Char48 => "306",
            _ => "0"
        };

        /// <summary>
        /// Opens a div with a class and the scope attribute, using sequence, sequence+1 and
        /// sequence+2. It leaves the element open, so the caller must close it.
        /// </summary>
        private static void OpenDiv(RenderTreeBuilder builder, int sequence, string cssClass)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, CssScope);
        }

        /// <summary>
        /// Opens a table row using two sequence numbers. The caller closes it after adding its
        /// cells.
        /// </summary>
        private static void OpenRow(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenElement(sequence, "tr");
            builder.AddAttribute(sequence + 1, CssScope);
        }

        /// <summary>
        /// Wraps a td in its own region so the cell's numbers restart at zero. colspan is only
        /// written when it is above 1, so a span of 1 yields a plain td.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, int colSpan, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            if (colSpan > 1)
                builder.AddAttribute(1, "colspan", colSpan.ToString());
            builder.AddAttribute(2, CssScope);
            // Content is written into the same builder inside the td, so its own sequence numbers
            // must come after 2. A null content gives an empty cell.
            content?.Invoke(builder);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The title is interpolated into raw markup without encoding and ends with a line break,
        /// so only markup-ready text should be passed.
        /// </summary>
        private static void AddConfigTitle(RenderTreeBuilder builder, int sequence, string title)
        {
            builder.AddMarkupContent(sequence, $"<div class=\"config-title\" {CssScope}>{title}</div>\r\n");
        }

        /// <summary>
        /// Same as the config title, but with the form-label class used beside nested rows.
        /// </summary>
        private static void AddFormLabel(RenderTreeBuilder builder, int sequence, string label)
        {
            builder.AddMarkupContent(sequence, $"<div class=\"m-form-label\" {CssScope}>{label}</div>\r\n");
        }

        /// <summary>
        /// Adds a Row component inside a region. ColSpan and ItemsPerRow are only sent when they
        /// have values, so a null leaves the component's own default.
        /// </summary>
        private static void AddRow(RenderTreeBuilder builder, int sequence, ItemsPerRow? itemsPerRow, int? colSpan, RenderFragment childContent)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Row>(0);
            if (colSpan.HasValue)
                builder.AddAttribute(1, "ColSpan", colSpan);
            if (itemsPerRow.HasValue)
                builder.AddAttribute(2, "ItemsPerRow", itemsPerRow.Value);
            // The child fragment renders with its own builder frame, so sequence numbers inside it
            // are independent of the caller's.
            builder.AddAttribute(3, "ChildContent", childContent);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds a bool checkbox bound to a page field. The class and ShowAfterLabel attributes are
        /// only sent when given, so omitting them keeps the component defaults.
        /// </summary>
        private void AddCheckbox(RenderTreeBuilder builder, int sequence, string displayText, bool value, Action<bool> setValue,
            Expression<Func<bool>> valueExpression, string cssClass = null, bool showAfterLabel = true)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Checkbox<bool>>(0);
            if (cssClass != null)
                builder.AddAttribute(1, "Class", cssClass);
            builder.AddAttribute(2, "DisplayText", displayText);
            if (showAfterLabel)
                builder.AddAttribute(3, "ShowAfterLabel", true);
            builder.AddAttribute(4, "Value", value);
            // The callback is created with this page as receiver, so after setValue stores the
            // value the page re-renders with it.
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            // ValueExpression identifies the bound field for the component's validation and field
            // tracking.
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds a string input bound to a page field. IsDisabled is only sent when true.
        /// </summary>
        private void AddTextInput(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue,
            Expression<Func<string>> valueExpression, bool isDisabled = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapInput<string>>(0);
            if (isDisabled)
                builder.AddAttribute(1, "IsDisabled", true);
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds an integer input with plus and minus buttons. max and min are passed as strings,
        /// and a null min or displayText is simply not sent.
        /// </summary>
        private void AddNumberInput(RenderTreeBuilder builder, int sequence, int value, Action<int> setValue,
            Expression<Func<int>> valueExpression, string max, string min = null, string displayText = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapInputNumber<int>>(0);
            if (displayText != null)
                builder.AddAttribute(1, "DisplayText", displayText);
            builder.AddAttribute(2, "ShowButton", true);
            // Font Awesome class names for the step buttons.
            builder.AddAttribute(3, "MinusIcon", "fa-solid fa-minus");
            builder.AddAttribute(4, "PlusIcon", "fa-solid fa-plus");
            builder.AddAttribute(5, "Max", max);
            if (min != null)
                builder.AddAttribute(6, "Min", min);
            builder.AddAttribute(7, "Value", value);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(9, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Generic select bound to a TValue page field. Items carry string Values that the
        /// component converts to TValue. OnValueChanged is only attached when a handler is given.
        /// </summary>
        private void AddSelect<TValue>(RenderTreeBuilder builder, int sequence, IEnumerable<SelectedItem> items, TValue value,
            Action<TValue> setValue, Expression<Func<TValue>> valueExpression, Func<TValue, Task> onValueChanged = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Select<TValue>>(0);
            builder.AddAttribute(1, "Items", items);
            if (onValueChanged != null)
                builder.AddAttribute(2, "OnValueChanged", onValueChanged);
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds an async button whose text is its child content. IsAsync lets the button show its
        /// busy state while the task runs.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapBlazor.Components.Button>(0);
            // The mouse event arguments are dropped and onClick is run with this page as receiver,
            // so the page re-renders when it finishes.
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(2, "IsAsync", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
