/*
 * A cashier dialog for choosing gift products from the promotion order passed in as a parameter.
 * On initialisation the search step matches each gift in the promotion against the cached product
 * list. It builds one table row per matched gift and gives each gift whose spec is found a cloned
 * product carrying that spec's prices. Row clicks and the Tab key add to or clear the selection
 * held in selectGiftProduct. Enter checks the selection's total quantity and amount against the
 * first rule of the promotion's scope type. If the selection passes, the dialog closes and hands
 * the selection to OnAcceptClick.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 赠品选择
    /// </summary>
    public partial class SelectGiftProductForm : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 根据促销（发全品类/品类/指定品牌/单品）取得可发送的赠品清单《商品id,品名，数量，价格》
        /// </summary>
        private List<PromotionGiftProduct> giftProductDataSource = [];

        /// <summary>
        /// 已选中赠品使用数据
        /// </summary>
        private List<PromotionGiftProduct> selectGiftProduct = [];

        /// <summary>
        /// Flat row shape for the table; ProductId and SpecId are the row key and the link back to
        /// giftProductDataSource.
        /// </summary>
        private class GiftProductExtend {
            public string Barcode { get;  set; }
            public string ProductName { get; set; }
            /// <summary>
            /// Copied from the gift entry, so it is the quantity granted by the promotion, not a
            /// stock figure.
            /// </summary>
            public decimal Quantity { get; set; }
            /// <summary>
            /// Taken from the cached product itself, not from the matched spec, so it can differ
            /// from the spec price used for the amount limit on accept.
            /// </summary>
            public decimal SalePrice { get; set; }
            public string ProductId { get; set; }
            public string SpecId { get; set; }
        }

        /// <summary>
        /// Table rows rebuilt by every search; a row is added even when its spec is not found, so
        /// rows can outnumber giftProductDataSource.
        /// </summary>
        private List<GiftProductExtend> products = [];

        /// <summary>
        /// 查询字符
        /// </summary>
        private string searchText = string.Empty;

        /// <summary>
        /// 选择完成事件
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// 当前关联促销单
        /// </summary>
        [Parameter]
        public PromotionOrder promotionOrder { get; set; }

        /// <summary>
        /// Runs the search before the base initialisation, so the table is filled on first render
        /// with an empty filter, which lists every gift found in the cache.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await OnSearch();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 启动快捷键
        /// </summary>
        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// 重写注册快捷键
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(new Dictionary<string, Func<Task>>{
                    {
                        BusinessConsts.CLOSE_KEY, ()=>InvokeAsync(()=>Close(DialogResult.Close))
                    },{
                        BusinessConsts.TAB_KEY, ()=> InvokeAsync(async () => {
                            // Tab toggles between all and none: with nothing selected it selects
                            // every loadable gift, otherwise it clears the selection.
                            if(selectGiftProduct.Count == 0)
                            {
                                await CheckPromotionProductGift(checkAll:true);
                            }
                            else
                            {
                                await CheckPromotionProductGift();
                            }
                        })
                    }
                }
            );

            // Enter runs the same limit checks as accepting by hand and closes only if they pass.
            AddEnterKey(async () => await OnAccept());
        }

        /// <summary>
        /// 选中单一赠品或全选/全不选
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        private Task CheckPromotionProductGift(string productId = "", bool checkAll = false, string specId = null)
        {
            // An empty product id means "no single gift", so the selection is emptied first; a
            // checkAll call then refills it from scratch.
            if (string.IsNullOrWhiteSpace(productId))
            {
                selectGiftProduct.Clear();
            }
            else
            {
                // Gifts are matched on the product and spec pair, so the same product with two
                // specs counts as two separate choices.
                var gift = giftProductDataSource.FirstOrDefault(x => x.ProductId == productId && x.SpecId == specId);
                if (selectGiftProduct.Contains(gift))
                {
                    selectGiftProduct.Remove(gift);
                }
                else
                {
                    selectGiftProduct.Add(gift);
                }
            }

            // Only the Tab path passes checkAll, and it first clears through the empty product id,
            // so the add here starts from an empty list.
            if (checkAll)
            {
                selectGiftProduct.AddRange(giftProductDataSource);
            }

            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 满足赠品搜索
        /// </summary>
        /// <returns></returns>
        private async Task OnSearch()
        {
            try
            {
                // Without a promotion order nothing is loaded and both lists keep their previous
                // contents.
                if (promotionOrder == null)
                {
                    return;
                }

                // Both lists are cleared before rebuilding, so repeated searches do not stack
                // rows.
                products.Clear();
                giftProductDataSource.Clear();
                // Products are resolved from the in-memory business cache, not from a query.
                var productDbData = BusinessDataCache.Cache.ProductExts;
                var giftProducts = promotionOrder.PromotionEntity.GiftProducts;
                foreach (var gift in giftProducts)
                {
                    // 根据商品id取得商品
                    var dbProduct = productDbData.FirstOrDefault(x => x.Id == gift.ProductId);
                    // Gifts whose product is not in the cache are dropped. With a non-blank search
                    // text, a gift is also skipped unless the text appears in its codes, its name
                    // or its sub number; for example "690" keeps a product whose AllCode contains
                    // "690".
                    if (dbProduct == null) continue;
                    // 搜索条码匹配，则不需要其他条件
                    if (!string.IsNullOrWhiteSpace(searchText) && !dbProduct.AllCode.Contains(searchText) &&
                        !dbProduct.Name.Contains(searchText) && (string.IsNullOrEmpty(dbProduct.SubNo) || !dbProduct.SubNo.Contains(searchText))) continue;

                    // 根据规格id取得规格
                    var dbProductSpec = dbProduct.SpecList.FirstOrDefault(x => x.Id == gift.SpecId);
                    // The clone receives the spec's prices and spec identity, and is then set as
                    // the gift's Product on the promotion's own gift entry.
                    if (dbProductSpec != null)
                    {
                        // 克隆原有商品
                        var copyProduct = ObjectCopyUtil.DeepCloneByEmit(dbProduct);
                        copyProduct.SalePrice = dbProductSpec.SalePrice;
                        copyProduct.PurPrice = dbProductSpec.PurPrice;
                        copyProduct.MinPrice = dbProductSpec.MinPrice;
                        copyProduct.VipPrice = dbProductSpec.VipPrice;
                        copyProduct.BatchPrice = dbProductSpec.BatchPrice;
                        copyProduct.OtherPrice = dbProductSpec.OtherPrice;
                        copyProduct.PostPrice = dbProductSpec.PostPrice;
                        copyProduct.SpecId = dbProductSpec.Id;
                        copyProduct.SpecName = dbProductSpec.Specification;
                        // 赋值给赠品
                        gift.Product = copyProduct;
                    }

                    // The label shows the name plus the spec name in brackets, for example
                    // "Tea(500g)", only when the cached product has a spec name.
                    var productName = dbProduct.Name;
                    if (!string.IsNullOrEmpty(dbProduct.SpecName))
                    {
                        productName = $"{productName}({dbProduct.SpecName})";
                    }

                    products.Add(new GiftProductExtend() {
                        Barcode = dbProduct.BarCode,
                        ProductName = productName,
                        ProductId = gift.ProductId,
                        SpecId = gift.SpecId,
                        Quantity = gift.Quantity,
                        SalePrice = dbProduct.SalePrice,
                    });
                }

                // This filters the promotion's whole gift list, not just the rows kept by the
                // search, so any gift given a Product now or in an earlier search becomes
                // selectable.
                var validDatas = giftProducts.FindAll(x => x.Product != null);
                if (validDatas != null)
                {
                    giftProductDataSource.AddRange(validDatas);
                }

                // Re-renders the table and the selection after the lists change.
                StateHasChanged();
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so the dialog stays open with whatever the lists
                // held at that point.
                LogUtil.Error(ex, "加载赠品异常");
            }
        }

        /// <summary>
        /// 选择赠品完成
        /// </summary>
        private async Task OnAccept()
        {
            // 已选择的赠品数量
            var totalQuantity = selectGiftProduct.Sum(x => x.Quantity);
            // 已选择的赠品金额
            var totalAmount = selectGiftProduct.Sum(x => x.Product.SalePrice * x.Quantity);
            // Example: selected gifts of 2 × 5.00 and 1 × 10.00 give a total quantity of 3 and a
            // total amount of 20.00; the amount uses the spec price on the cloned Product.
            var checkOk = true;
            if (promotionOrder != null)
            {
                // 对应促销最大赠送额度
                var promotion = promotionOrder.PromotionEntity;
                // A limit left at zero means no limit, so scope types not listed below skip both
                // checks.
                var amountLimit = decimal.Zero;
                // 对应促销最大可数量额度
                var quantityLimit = decimal.Zero;
                // Each scope type reads its limits from the first rule in its own rule list; an
                // empty list leaves both limits at zero.
                switch (promotionOrder.ScopeType)
                {
                    // 购赠(CAB,A),买赠(COB,C)合并促销
                    case "A":
                    case "CAB":
                    case "COB":
                    {
                        var mixRules = promotion.MixRules;
                        if (mixRules is { Count: > 0 })
                        {
                            // 单一matchtype,matchamt,matchcount规则
                            var matchRule = mixRules.First();
                            // CAB, COB and A all take their limits from the mix rules.
                            amountLimit = matchRule.GiftProAmountLimit;
                            quantityLimit = matchRule.GiftProNumLimit;
                        }
                        break;
                    }
                    // 买赠
                    case "C":
                    {
                        var categoryRules = promotion.Categorys;
                        if (categoryRules is { Count: > 0 })
                        {
                            // 单一品类匹配规则
                            var matchRule = categoryRules.First();
                            amountLimit = matchRule.GiftProAmountLimit;
                            quantityLimit = matchRule.GiftProNumLimit;
                        }
                        break;
                    }
                    // 品牌赠
                    case "B":
                    {
                        var brandRules = promotion.Brands;
                        if (brandRules is { Count: > 0 })
                        {
                            // 单一商品品牌匹配规则
                            var matchRule = brandRules.First();
                            amountLimit = matchRule.GiftProAmountLimit;
                            quantityLimit = matchRule.GiftProNumLimit;
                        }
                        break;
                    }
                    // 单品赠
                    case "P":
                    {
                        var productRules = promotion.Products;
                        if (productRules is { Count: > 0 })
                        {
                            var matchRule = productRules.First();
                            amountLimit = matchRule.GiftProAmountLimit;
                            quantityLimit = matchRule.GiftProNumLimit;
                        }

                        break;
                    }
                }

                // With the example totals and a quantity limit of 2, this shows the quantity error
                // and stops the amount check.
                if (totalQuantity > quantityLimit && quantityLimit != decimal.Zero)
                {
                    await AlertDialog.ShowErrorMessage($"超过最大赠送数量<{quantityLimit}>");
                    checkOk = false;
                }

                // The amount is checked only when the quantity passed, so the cashier sees at most
                // one message per attempt.
                if (checkOk && totalAmount > amountLimit &&
                    amountLimit != decimal.Zero)
                {
                    await AlertDialog.ShowErrorMessage($"超过最大赠送金额<{amountLimit}>");
                    checkOk = false;
                }
            }
            else
            {
                await AlertDialog.ShowErrorMessage("促销单不存在");
                checkOk = false;
            }

            // A failed check leaves the dialog open so the cashier can change the selection.
            if (checkOk)
            {
                // The dialog closes before the callback runs, and the callback receives the
                // selected gift entries themselves, with their cloned products attached.
                await Close(DialogResult.Close);
                await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.SelectItem, null,
                    selectGiftProduct));
            }
        }
    }
}
