/*
 * Lets the user choose which products the POS treats as hot sellers: mode 0 turns the feature off,
 * mode 1 keeps a hand-picked ordered list, and mode 2 ranks products by sales over the last N
 * days. On init, the mode and day count are read from the global config cache and the saved custom
 * list is loaded. In mode 2, the ranking is then either queried from the server (online) or read
 * from the stored auto list. The page is built with a hand-written render tree. The edit buttons
 * change customerHotSellingData in place, using currentSelected as the shared selection. Saving
 * writes config entries and, for modes 1 and 2, the product list numbered by OrderNo 1..n.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Dialogs;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    [Route("/setting-hotsellingproduct")]
    public class HotSellingProductSetting : BasePage
    {
        /// <summary>
        /// The six widths add up to 100% and line up with the six header cells in TableHeadMarkup
        /// and the six td cells each row writes in BuildProductTable, so a column change must touch
        /// all three.
        /// </summary>
        private const string TableColumnsMarkup =
            "<colgroup><col style=\"width: 22%\"><col style=\"width: 32%\"><col style=\"width: 17%\"><col style=\"width: 8%\"><col style=\"width: 13%\"><col style=\"width: 8%\"></colgroup>";

        private const string TableHeadMarkup =
            "<thead><tr><th>条码</th><th>商品名称</th><th>自编码</th><th>零售价</th><th>规格</th><th>单位</th></tr></thead>";

        // 热卖商品启用类型
        private int hotSellingProductEnableType = 0;

        // 热卖商品天数
        private int hotSellingProductDays = 30;

        /// <summary>
        /// Row order here is both the display order and the OrderNo order written on save; the
        /// select, delete, clear and move buttons change this list in place.
        /// </summary>
        private List<HotSellingProductModel> customerHotSellingData = new List<HotSellingProductModel>();
        /// <summary>
        /// Replaced as a whole by LoadAutoSetting; the page never edits it row by row.
        /// </summary>
        private List<HotSellingProductModel> autoHotSellingData = new List<HotSellingProductModel>();

        /// <summary>
        /// IndexOf and Remove find this item by reference, since HotSellingProductModel does not
        /// override Equals, while the row highlight matches it by ProductId. ChangeType resets it
        /// to null.
        /// </summary>
        private HotSellingProductModel? currentSelected = null;

        /// <summary>
        /// True while AutoQueryHotSellingData waits on the server; it disables the days input,
        /// swaps the table for a spinner and skips the initTable call after render.
        /// </summary>
        private bool isloadAutoSelling = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            // Header fragment: a back link to setting-index titled with the page name.
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "setting-index");
                header.AddAttribute(4, "Title", "热销商品");
                header.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)BuildMain);
            builder.CloseComponent();
        }

        /// <summary>
        /// Left column: the mode radio list, then content that depends on the mode. Right column:
        /// the save button, plus edit buttons in custom mode.
        /// </summary>
        private void BuildMain(RenderTreeBuilder main)
        {
            main.OpenElement(0, "div");
            main.AddAttribute(1, "class", "m-set-main");

            // 左侧：启用类型与商品列表
            main.OpenElement(2, "div");
            main.AddAttribute(3, "class", "m-set-main-left");
            main.OpenComponent<RadioList<int>>(4);
            main.AddAttribute(5, "Class", "m-radio-border-none");
            // The values 0, 1 and 2 are the same numbers stored as hotSellingProductEnable by
            // OnButtonSaveClick.
            main.AddAttribute(6, "Items", new List<int>() { 0, 1, 2 }.Select(t => new SelectedItem()
            {
                Text = t switch
                {
                    0 => "不启用",
                    1 => "自定义热卖商品",
                    2 => "按N天内销量自动排行",
                    _ => ""
                },
                Value = t.ToStr()
            }));
            // ValueChanged stores the new mode, and OnValueChanged runs ChangeType, which clears
            // the selection and, when online, reloads the ranking for mode 2.
            main.AddAttribute(7, "OnValueChanged", new Func<int, Task>(ChangeType));
            main.AddAttribute(8, "Value", hotSellingProductEnableType);
            main.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int>(this, (int v) => hotSellingProductEnableType = v));
            main.AddAttribute(10, "ValueExpression", (Expression<Func<int>>)(() => hotSellingProductEnableType));
            main.CloseComponent();

            // Custom mode table; its height leaves room for the radio list row only.
            if (hotSellingProductEnableType == 1)
            {
                main.OpenElement(11, "div");
                main.AddAttribute(12, "class", "m-table-container");
                main.AddAttribute(13, "style", "height: calc(100% - 3.1875rem); margin-top: 1rem");
                main.OpenElement(14, "div");
                main.AddAttribute(15, "class", "m-table-inner");
                BuildProductTable(main, customerHotSellingData, true);
                main.CloseElement();
                main.CloseElement();
            }
            else if (hotSellingProductEnableType == 2)
            {
                main.OpenElement(16, "div");
                main.AddAttribute(17, "class", "f-r-c-c");
                main.AddAttribute(18, "style", "margin: 1rem 0 0 0.75rem");
                main.AddMarkupContent(19, "<div>天数：</div>");
                main.OpenElement(20, "div");
                main.AddAttribute(21, "style", "width: 11.25rem");
                main.OpenComponent<BootstrapInputNumber<int>>(22);
                main.AddAttribute(23, "ShowButton", true);
                main.AddAttribute(24, "MinusIcon", "fa-solid fa-minus");
                main.AddAttribute(25, "PlusIcon", "fa-solid fa-plus");
                // Limits the day count to the range 1 to 60.
                main.AddAttribute(26, "Max", "60");
                main.AddAttribute(27, "Min", "1");
                // Any change to the day count reruns ChangeType(2), which queries the server with
                // hotSellingProductDays rather than with v, so it depends on ValueChanged having
                // stored the new number.
                main.AddAttribute(28, "OnValueChanged", new Func<int, Task>(v => ChangeType(2)));
                main.AddAttribute(29, "IsDisabled", isloadAutoSelling);
                main.AddAttribute(30, "Value", hotSellingProductDays);
                main.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<int>(this, (int v) => hotSellingProductDays = v));
                main.AddAttribute(32, "ValueExpression", (Expression<Func<int>>)(() => hotSellingProductDays));
                main.CloseComponent();
                main.CloseElement();
                main.CloseElement();

                main.OpenElement(33, "div");
                main.AddAttribute(34, "class", "m-table-container");
                // Subtracts twice the custom table's offset because both the radio row and the
                // days row sit above this table.
                main.AddAttribute(35, "style", "height: calc(100% - 6.375rem); margin-top: 1rem");
                main.OpenElement(36, "div");
                main.AddAttribute(37, "class", "m-table-inner");
                // While a query is running, the table is replaced by a spinner, so the stale
                // ranking is not shown.
                if (!isloadAutoSelling)
                {
                    BuildProductTable(main, autoHotSellingData, false);
                }
                else
                {
                    main.OpenComponent<Spinner>(38);
                    main.AddAttribute(39, "Color", BootstrapBlazor.Components.Color.Dark);
                    main.CloseComponent();
                }
                main.CloseElement();
                main.CloseElement();
            }
            main.CloseElement();

            // 右侧：操作按钮
            main.OpenElement(40, "div");
            main.AddAttribute(41, "class", "m-set-main-right");
            BuildButton(main, 42, "保存设置", OnButtonSaveClick, true);
            // The edit buttons appear only in custom mode because every one of them acts on
            // customerHotSellingData.
            if (hotSellingProductEnableType == 1)
            {
                main.OpenElement(43, "div");
                main.AddAttribute(44, "style", "margin-top: 3.125rem");
                BuildButton(main, 45, "选择商品", OnSelectProduct, false);
                BuildButton(main, 46, "删除商品", OnDeleteProduct, true);
                BuildButton(main, 47, "清空商品", OnClearProduct, true);
                BuildButton(main, 48, "商品上移", OnMoveUp, true);
                BuildButton(main, 49, "商品下移", OnMoveDown, true);
                main.CloseElement();
            }
            main.CloseElement();

            main.CloseElement();
        }

        /// <summary>
        /// The region makes the sequence numbers 0 to 6 inside local to each call, while the outer
        /// sequence (42, 45 to 49) keeps the calls apart. Without the region, several buttons would
        /// share the same sequence numbers and confuse the diff.
        /// </summary>
        private void BuildButton(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick, bool isAsync)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapBlazor.Components.Button>(0);
            builder.AddAttribute(1, "Color", BootstrapBlazor.Components.Color.Primary);
            // When isAsync is false the attribute is left out, so the Button keeps its own
            // default.
            if (isAsync)
            {
                builder.AddAttribute(2, "IsAsync", true);
            }
            builder.AddAttribute(3, "Size", BootstrapBlazor.Components.Size.Large);
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildProductTable(RenderTreeBuilder builder, List<HotSellingProductModel> data, bool selectable)
        {
            // A single fixed region number is enough because one render produces at most one
            // table: custom mode and auto mode are exclusive.
            builder.OpenRegion(100);
            builder.OpenElement(0, "table");
            builder.AddMarkupContent(1, TableColumnsMarkup);
            builder.AddMarkupContent(2, TableHeadMarkup);
            builder.OpenElement(3, "tbody");
            // A null or empty list still renders the colgroup and header, with an empty tbody.
            if (!data.IsNullOrEmpty())
            {
                builder.OpenComponent<Virtualize<HotSellingProductModel>>(4);
                builder.AddAttribute(5, "Items", data);
                // Virtualize renders only the rows near the viewport, so large lists stay cheap.
                builder.AddAttribute(6, "ChildContent", (RenderFragment<HotSellingProductModel>)(item => row =>
                {
                    row.OpenElement(7, "tr");
                    row.AddAttribute(8, "class", currentSelected?.ProductId == item.ProductId ? "selected" : "");
                    if (selectable)
                    {
                        // Only the custom table registers clicks, so rows of the auto ranking
                        // cannot be selected for editing.
                        row.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnItemSelected(item)));
                    }
                    // Keying rows by ProductId lets the diff move existing rows when OnMoveUp or
                    // OnMoveDown swap items, instead of rewriting cells.
                    row.SetKey(item.ProductId);
                    row.OpenElement(10, "td");
                    row.AddContent(11, item.BarCode);
                    row.CloseElement();
                    row.OpenElement(12, "td");
                    row.AddContent(13, item.Name);
                    row.CloseElement();
                    row.OpenElement(14, "td");
                    row.AddContent(15, item.SubNo);
                    row.CloseElement();
                    row.OpenElement(16, "td");
                    row.AddContent(17, item.SalePrice);
                    row.CloseElement();
                    row.OpenElement(18, "td");
                    row.AddContent(19, item.Spec);
                    row.CloseElement();
                    row.OpenElement(20, "td");
                    row.AddContent(21, item.Unit);
                    row.CloseElement();
                    row.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Runs after every render, not only the first, so the JS setup reaches a table that
        /// appears after a mode switch or after loading ends.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (hotSellingProductEnableType == 1 || (hotSellingProductEnableType == 2 && !isloadAutoSelling))
            {
                 await JSRuntime.InvokeVoidAsync("initTable");
            }
            await base.OnAfterRenderAsync(firstRender);
        }
         
        protected override async Task OnInitializedAsync()
        {
           // Falls back to mode 0 and 30 days when no config value is stored.
           hotSellingProductEnableType= BusinessDataCache.Cache.GlobalConfigIntValue("hotSellingProductEnable",0);
           hotSellingProductDays = BusinessDataCache.Cache.GlobalConfigIntValue("hotSellingProductDays", 30);
           // The stored custom list is loaded in every mode, so switching to custom mode shows it.
           {
                // The argument true selects the custom list, matching the true passed to
                // SetHotSellingData when mode 1 is saved; false at the offline branch reads the
                // auto list.
                List<HotSelling> resultListData = await SettingBusiness.Instance.GetHotSellingProduct(true);

                HashSet<string> ids = resultListData.Select(t => t.ProductId).ToHashSet();
                // Keeps the smallest OrderNo for each product. For example, P1 saved with OrderNo
                // 3 and 5 and P2 with OrderNo 2 sort as P2 then P1. Every key used by OrderBy
                // exists because FindAll keeps only IDs taken from the same list.
                var orderOf = resultListData.GroupBy(t => t.ProductId).ToDictionary(g => g.Key, g => g.Min(h => h.OrderNo));
                // Only products still returned by GetCanSaleProduct are shown, so saved IDs of
                // products no longer for sale drop out. The row order follows the saved OrderNo.
                customerHotSellingData=  ProductBusiness.Instance.GetCanSaleProduct().FindAll(t => ids.Contains(t.Id)).OrderBy(t => orderOf[t.Id]).Select(t => new HotSellingProductModel()
                {
                    BarCode = t.BarCode,
                    Name = t.Name,
                    ProductId = t.Id,
                    SubNo = t.SubNo,
                    SalePrice = t.SalePrice ,
                    Spec=t.SpecName,
                    Unit=t.UnitName
                }).ToList();
           }
           if (hotSellingProductEnableType == 2)
           {

                // Online, the ranking is computed fresh from the server's sales data. Offline, it
                // falls back to the snapshot saved the last time mode 2 was stored.
                if (BusinessConsts.Online)
                {
                    await AutoQueryHotSellingData();
                }
                else
                {
                    List<HotSelling> autoResultListData = await SettingBusiness.Instance.GetHotSellingProduct(false);
                    LoadAutoSetting(autoResultListData);
                }
           }
            await base.OnInitializedAsync();
        }

        private Task OnClearProduct()
        {
            // Only empties the in-memory list; nothing is stored until 保存设置 is clicked.
            customerHotSellingData.Clear();
            return Task.CompletedTask;
        }

        private Task OnMoveUp()
        {
            // The swap runs on a pool thread, so the re-render is sent back to the renderer's
            // dispatcher with InvokeAsync rather than calling StateHasChanged directly.
            return Task.Run(() =>
            {
                if (currentSelected != null)
                {
                    // Gives -1 when the selected item has been deleted or cleared, and the index
                    // check then leaves the list unchanged.
                    int index = customerHotSellingData.IndexOf(currentSelected);
                    // 如果是第一个或已不在列表中，不能上移
                    if (index <= 0)
                    {
                        return;
                    }
                    // 上一个
                    HotSellingProductModel prevItem = customerHotSellingData[index - 1];
                    // Example: with [A, B, C] and C selected at index 2, B moves to index 2 and C
                    // to index 1, giving [A, C, B].
                    customerHotSellingData[index - 1] = currentSelected;
                    customerHotSellingData[index] = prevItem;
                    InvokeAsync(StateHasChanged);
                }
            });
        }

        private Task OnMoveDown()
        {
            return Task.Run(() =>
            {
                if (currentSelected != null)
                {

                    int index = customerHotSellingData.IndexOf(currentSelected);
                    // 如果是最后一个或已不在列表中，不能下移
                    if (index < 0 || index == customerHotSellingData.Count - 1)
                    {
                        return;
                    }
                    // 下一个
                    HotSellingProductModel nextItem = customerHotSellingData[index + 1];
                    customerHotSellingData[index + 1] = currentSelected;
                    customerHotSellingData[index] = nextItem;
                    InvokeAsync(StateHasChanged);
                }
            });
           
        }

        /// <summary>
        /// 选项变动
        /// </summary>
        private async Task ChangeType(int v)
        {
            // Only the online mode-2 case reloads data. Offline, the auto table keeps whatever
            // LoadAutoSetting built during initialization, or stays empty if the page did not
            // start in mode 2.
            currentSelected = null;
            if (BusinessConsts.Online)
            {
                if (v == 2)
                {
                    await AutoQueryHotSellingData();
                }
            }
            
            StateHasChanged();
        }

        private Task OnItemSelected(HotSellingProductModel product)
        {
            currentSelected = product;
            return Task.CompletedTask;
        }
        private Task OnDeleteProduct()
        {
            if (currentSelected != null)
            {
                // Removes by reference, so only the exact object that was clicked is taken out.
                customerHotSellingData.Remove(currentSelected) ;
                StateHasChanged(); 
            }
            return Task.CompletedTask;
        }


        /// <summary>
        /// 选择商品
        /// </summary>
        private async Task OnSelectProduct()
        {
            var ck = new DialogCompOption()
            {
                Title = "选择商品",
                Size = BootstrapBlazor.Components.Size.ExtraLarge,
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["OnSelectedResult"] = EventCallback.Factory.Create<List<ProductExt>>(this, (List<ProductExt> v) =>
                    {
                        // A null result leaves the list unchanged.
                        if (v == null)
                        {
                            return;
                        }
                        // New picks are appended after the existing rows, and products whose ID is
                        // already listed are skipped.
                        HashSet<string> productIds = customerHotSellingData.IsNullOrEmpty()? new HashSet<string>(): customerHotSellingData.Select(t => t.ProductId).ToHashSet();
                        foreach (var item in v)
                        {
                            if (!productIds.Contains(item.Id))
                            {
                                customerHotSellingData.Add(new HotSellingProductModel()
                                {
                                    BarCode = item.BarCode,
                                    Name = item.Name,
                                    ProductId = item.Id,
                                    SalePrice = item.SalePrice,
                                    Spec = item.SpecName,
                                    SubNo = item.SubNo,
                                    Unit = item.UnitName,
                                });
                            }
                        }
                        StateHasChanged();
                    })
                }
            };
            // The dialog's result is handled entirely by the OnSelectedResult callback above.
            await AlertDialog.ShowDialog<SelectProductDialog, DialogResult>(ck);
        }



        /// <summary>
        /// 自动查询自动排序数据
        /// </summary>
        private async Task AutoQueryHotSellingData()
        {
            // 加载中
            isloadAutoSelling = true;

            // Example: with 30 days, startTime is the date 30 days before today and endTime is
            // today, both as yyyy-MM-dd dates with no time part.
            string startTime = DateTime.Now.AddDays(-hotSellingProductDays).ToString("yyyy-MM-dd"),
                endTime= DateTime.Now.ToString("yyyy-MM-dd");
            
            // 从服务器加载销量数据
            List<HotSelling> autoSettingDatas= await SettingBusiness.Instance.LoadHotSellingProductFromService(startTime, endTime);
            LoadAutoSetting(autoSettingDatas);

            isloadAutoSelling = false;
        }

        private void LoadAutoSetting(List<HotSelling> autoSettingDatas)
        {
            HashSet<string> ids = autoSettingDatas.Select(t => t.ProductId).ToHashSet();
            // Maps each product to its first position in the given ranking. For example, [P3, P1,
            // P3] gives P3→0 and P1→1, so the sorted result is P3 then P1.
            var rankOf = autoSettingDatas.Select((h, i) => (h.ProductId, i)).GroupBy(x => x.ProductId).ToDictionary(g => g.Key, g => g.Min(x => x.i));
            // As with the custom list, the ranking keeps only products that can still be sold, in
            // the order of the given ranking.
            autoHotSellingData = ProductBusiness.Instance.GetCanSaleProduct().FindAll(t => ids.Contains(t.Id)).OrderBy(t => rankOf[t.Id]).Select(t => new HotSellingProductModel()
            {
                BarCode = t.BarCode,
                Name = t.Name,
                ProductId = t.Id,
                SubNo = t.SubNo,
                SalePrice = t.SalePrice,
                Spec = t.SpecName,
                Unit = t.UnitName
            }).ToList();
        }

        /// <summary>
        /// 保存
        /// </summary>
        private async Task OnButtonSaveClick()
        {
            // Any exception during saving is shown as an error with its message, and the success
            // message is reached only when every step completes.
            try
            {
                List<HotSelling> productList = new List<HotSelling>();
                if (hotSellingProductEnableType == 1)
                {

                    // Custom mode needs between 1 and 1000 products before anything is written.
                    if (customerHotSellingData.IsNullOrEmpty())
                    {
                        await AlertDialog.ShowErrorMessage("请选择商品");
                        return;
                    }
                    if (customerHotSellingData.Count > 1000)
                    {
                        await AlertDialog.ShowErrorMessage("商品数量不能超过1000个");
                        return;
                    }

                    // Only the enable flag is written in this mode; the stored day count is left
                    // as it was.
                    Config config = BusinessDataCache.Cache.BuildConfigValue("hotSellingProduct", "hotSellingProductEnable", "1");
                    await SettingBusiness.Instance.SaveConfig(config);

                    // 保存商品
                    int orderNum = 1;
                    // OrderNo follows the current row order from 1 upward; OnInitializedAsync
                    // reads it back through orderOf to restore the same order.
                    foreach (var item in customerHotSellingData)
                    {
                        productList.Add(new HotSelling()
                        {
                            Id = SnowFlakeUtil.GetIdStr(),
                            OrderNo = orderNum++,
                            LocalFlag = 1,
                            CreateUser = BusinessConsts.Worker.No,
                            CreateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            ProductId = item.ProductId,
                        });
                    }
                    if (productList.Count > 0)
                    {
                        await SettingBusiness.Instance.SetHotSellingData(productList, true);
                    }
               
                }
                else if (hotSellingProductEnableType == 2)
                {
                    // The day count and the enable flag are saved together in a single SaveConfig
                    // call.
                    Config config = BusinessDataCache.Cache.BuildConfigValue("hotSellingProduct", "hotSellingProductDays", hotSellingProductDays.ToString());
                    List<Config> configs = new List<Config>();
                    configs.Add(config);

                    config = BusinessDataCache.Cache.BuildConfigValue("hotSellingProduct", "hotSellingProductEnable", "2");
                    configs.Add(config);

                    await SettingBusiness.Instance.SaveConfig(configs);

                    // 暂时不允许修改排序了
                    // 保存商品
                    int orderNum = 1;
                    // Stores the currently shown ranking as the snapshot that offline
                    // initialization reads back through GetHotSellingProduct(false).
                    foreach (var item in autoHotSellingData)
                    {
                        productList.Add(new HotSelling()
                        {
                            Id = SnowFlakeUtil.GetIdStr(),
                            OrderNo = orderNum++,
                            LocalFlag = 0,
                            CreateUser = BusinessConsts.Worker.No,
                            CreateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            ProductId = item.ProductId,
                        });
                    }
                    if (productList.Count > 0)
                    {
                        await SettingBusiness.Instance.SetHotSellingData(productList, false);
                    }
                }
                else {
                    // Mode 0 writes only the enable flag; both stored product lists stay
                    // untouched.
                    Config config = BusinessDataCache.Cache.BuildConfigValue("hotSellingProduct", "hotSellingProductEnable", "0");
                    await SettingBusiness.Instance.SaveConfig(config);
                }

                await AlertDialog.ShowInfoMessage("保存成功");
            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage("保存数据异常:"+ex.Message);
            }
        }

        /// <summary>
        /// 热销商品
        /// </summary>
        public class HotSellingProductModel
        {
            /// <summary>
            /// Serves as the row key and as the value used to spot duplicates and to match the
            /// selected row.
            /// </summary>
            public string ProductId { get; set; }
            public string BarCode { get; set; }
            public string Name { get; set; }

            public string SubNo { get; set; }

            public decimal SalePrice { get; set; }
            public string Spec { get; set; }

            public string Unit { get; set; }

        }
    }
}
