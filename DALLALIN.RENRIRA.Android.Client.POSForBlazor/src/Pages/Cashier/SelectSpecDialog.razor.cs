/*
 * Shows a product's specs as rows, each with a price picked by PriceType and a stock count looked
 * up by barcode, and hands the chosen spec back through OnAcceptClick. OnInitializedAsync runs the
 * stock query once and then builds one showItem per spec. Accept closes the dialog and fires the
 * callback at most once. Shortcut keys bind close, Tab and Enter: Tab flips the show-zero-stock
 * flag and saves it to config, and Enter accepts the first row.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class SelectSpecDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Receives a TransparentEventArgs carrying MODIFY_PRODUCTSPEC or ADD_PRODUCTSPEC,
        /// depending on IsModify, together with the chosen spec.
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }
        [Parameter] public string SpecId { get; set; }
        /// <summary>
        /// Supplies the barcode for the stock query and the SpecList whose entries become the rows.
        /// </summary>
        [Parameter] public ProductExt ProductExt { get; set; }
        /// <summary>
        /// 修改规格
        /// </summary>
        [Parameter] public bool IsModify { get; set; }
        /// <summary>
        /// 价格类型
        /// </summary>
        [Parameter] public PriceTypeEnum PriceType { get; set; }
        /// <summary>
        /// TAB_KEY is interpolated into the label, so the text names the same key that
        /// RegisterShortcutKey binds to the toggle.
        /// </summary>
        private string showText = $"不显示负库存及零库存的商品规格({BusinessConsts.TAB_KEY}切换)";
        /// <summary>
        /// Holds one row per spec, in SpecList order; Accept falls back to the first row when no
        /// spec is given.
        /// </summary>
        private List<showItem> showItems = new List<showItem>();
        /// <summary>
        /// Does nothing and returns an already completed task.
        /// </summary>
        public Task OnClose(DialogResult result)
        {
            return Task.CompletedTask;
        }

        protected override bool EnabledShortcutKey => true;

        protected override void RegisterShortcutKey()
        {
            // Each handler is wrapped in InvokeAsync, so it runs on the component's dispatcher.
            AddShortcutKey(new Dictionary<string, Func<Task>>() {
                { BusinessConsts.CLOSE_KEY, () =>
                    InvokeAsync(async () =>
                    {
                        await Close(DialogResult.No);
                    })

                },
                {BusinessConsts.TAB_KEY, () =>
                   InvokeAsync(async () =>
                   {
                       // The flag is flipped before saving, so the stored value is always the new
                       // state.
                       checkValue = !checkValue;
                       await SaveShowZeroStockSetting();
                   }) }
            });

            // Passing null makes Accept use the first row's spec.
            AddEnterKey(async () =>
            {
                await Accept(null);
                _ = InvokeAsync(StateHasChanged);
            });
        }

        /// <summary>
        /// True when the showZeroStockSpec setting is on; it is loaded in OnInitializedAsync with a
        /// default of true.
        /// </summary>
        private bool checkValue;

        private Checkbox<bool> chkShowZeroStock;

        async Task SaveShowZeroStockSetting()
        {
            // Stored as "1" or "0" under the key that OnInitializedAsync reads back as a bool.
            await BusinessDataCache.Cache.SaveConfig("showZeroSpec", "showZeroStockSpec", (checkValue ? "1" : "0"));
            _ = InvokeAsync(StateHasChanged);
        }

        protected override async Task OnInitializedAsync()
        {
            checkValue = BusinessDataCache.Cache.GlobalConfigBoolValue("showZeroStockSpec", true);
            var showProductspecStock = BusinessDataCache.Cache.GlobalConfigBoolValue(BusinessConsts.SHOW_PRODUCTSPEC_STOCK);
            //获取多规格库存数量
            var response = await QueryStockByProductId(ProductExt.BarCode);
            // The response is never null, because the query returns a fresh object on failure;
            // ListData itself is still checked below.
            var productSpecList = response.ListData;
            ProductExt?.SpecList.ForEach(spec =>
            {
                //多规格库存数量
                ProductStockList? productSpec = null;
                if (productSpecList != null)
                {
                    // The numeric SpecId is compared as text with spec.Id and the first match
                    // wins; with no match, the quantity stays 0.
                    productSpec = productSpecList.Find(x => x.SpecId.ToString() == spec.Id);
                }
                ProductSpec productSpec1 = spec.DeepCloneByEmit();
                showItem showItemDetail = new showItem();
                showItemDetail.Spec = spec;
                showItemDetail.SpecName = spec.Specification;
                decimal v = 0;
                // A PriceType with no case here leaves v at 0.
                switch (this.PriceType)
                {
                    case PriceTypeEnum.SALE_PRICE:
                        v = spec.SalePrice;
                        break;

                    case PriceTypeEnum.配送价:
                        v = spec.PostPrice;
                        break;

                    case PriceTypeEnum.PUR_PRICE:
                        v = spec.PurPrice;
                        break;

                    case PriceTypeEnum.最低售价:
                        v = spec.MinPrice;
                        break;

                    case PriceTypeEnum.批发价:
                        v = spec.BatchPrice;
                        break;

                    case PriceTypeEnum.OTHER_PRICE:
                        v = spec.OtherPrice;
                        break;

                    case PriceTypeEnum.会员价:
                        v = spec.VipPrice;
                        break;

                    case PriceTypeEnum.成本价:
                        v = spec.SalePrice;
                        break;
                }
                // The label is the enum name followed by the value, so SALE_PRICE with a price of
                // 12.5 gives "SALE_PRICE：12.5".
                showItemDetail.Price = $"{this.PriceType}：{v}";
                if (this.PriceType == PriceTypeEnum.配送价)
                {
                    // A worker without the postprice select permission sees SalePrice under the
                    // 配送价 label instead of PostPrice.
                    var postpriceAuth = BusinessDataCache.Cache.WorkerPriceAuth("postprice", "select", "price");
                    if (!postpriceAuth)
                    {
                        showItemDetail.Price = $"配送价：{spec.SalePrice.ToString()}";
                    }
                }
                showItemDetail.Quantity = productSpec == null ? 0 : productSpec.Quantity;
                // QuantityShow is only filled when the SHOW_PRODUCTSPEC_STOCK config is on;
                // otherwise it stays null.
                if (showProductspecStock)
                {
                    showItemDetail.QuantityShow = $"库存：{showItemDetail.Quantity}";
                }
                // A plus price replaces any price text set above, including the permission
                // fallback; for example, a PlusPrice of 9.9 shows as "￥9.9".
                if (spec.PlusFlag)
                {
                    showItemDetail.Price = string.Format("￥{0}", spec.PlusPrice.ToString());
                }
                showItems.Add(showItemDetail);
            });
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 通过条码精确匹配商品库存数量
        /// </summary>
        /// <param name="barCode">条码</param>
        /// <returns></returns>
        private async Task<BasePagerResponseData<ProductStockList>> QueryStockByProductId(string barCode)
        {
            // Created up front so that a failed call still returns an empty response object
            // instead of throwing.
            BasePagerResponseData<ProductStockList> responseData = new BasePagerResponseData<ProductStockList>();
            try
            {
                string sku = string.Empty;
                string name = string.Empty;
                string? categoryname = null;
                string brandname = string.Empty;
                string enable = string.Empty;
                int stype = 0;
                string supid = string.Empty;
                // Limits the query to the current worker's store.
                string kid = BusinessConsts.Worker.StoreId;
                List<long>? bids = null;

                // Filters only by barcode and requests page 1 with up to 1000 rows in a single
                // call.
                responseData = await new StockApi()
                    .StockSummaryProduct<ProductStockList>(enable,
                    brandname,
                    categoryname,
                    supid,
                    barCode,
                    name,
                    stype,
                    sku,
                    "",
                    1,
                    1000,
                    kid,
                    bids);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the empty response is returned.
                LogUtil.Error(ex, "获取多规格商品库存数量异常");
            }
            return responseData;
        }

        private object _lock = new object();
        /// <summary>
        /// Set on the first accept and never cleared, so each dialog instance sends at most one
        /// pick.
        /// </summary>
        private bool _isAcceptIng;
        private async Task Accept(ProductSpec? spec)
        {
            // This quick check lets repeated key presses return before awaiting Close; the check
            // inside the lock catches calls that got past it during that await.
            if (_isAcceptIng)
            {
                return;
            }
            if (spec == null)
            {
                spec = showItems.FirstOrDefault().Spec;
            }
            // The dialog closes with DialogResult.No even when a spec is accepted; the pick
            // travels only through OnAcceptClick.
            await Close(DialogResult.No);
            lock (_lock)
            {
                if (_isAcceptIng)
                {
                    return;
                }
                _isAcceptIng = true;
                //封装事件
                if (IsModify)
                {
                    // The callback is started but not awaited. The flag stays set, as the dialog
                    // is closed and takes no second pick.
                    OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.MODIFY_PRODUCTSPEC, "", spec));
                }
                else
                {
                    // Fired without awaiting, the same way as the modify branch.
                    OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.ADD_PRODUCTSPEC, "", spec));
                }
            }
        }

        /// <summary>
        /// One display row: Price and QuantityShow are ready-made text, and Quantity keeps the raw
        /// stock number.
        /// </summary>
        class showItem
        {
            public ProductSpec Spec { get; set; }
            public string SpecName { get; set; }

            public string Price { get; set; }
            /// <summary>
            /// 显示的库存
            /// </summary>
            public string QuantityShow { get; set; }
            /// <summary>
            /// 库存数量
            /// </summary>
            public decimal Quantity { get; set; } = decimal.Zero;
        }
    }
}
