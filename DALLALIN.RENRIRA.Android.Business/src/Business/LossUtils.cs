/*
 * Fills order items with warehouse stock quantities in one of two modes picked by Init. If fewer
 * than 2000 sellable products track stock, Init loads all warehouse stock once into a static
 * cache. QueryProductStockQuantity then reads from that cache. Otherwise each call queries the
 * stock API for the items' spec ids. The mode and the cache are static, so every caller of the
 * single instance shares them.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class LossUtils
    {

        private static object _lock = new();
        private static LossUtils _instance = null;
        /// <summary>
        /// Double-checked locking creates the shared instance only once.
        /// </summary>
        public static LossUtils Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new LossUtils();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Returns false when the product list is null or no product qualifies. In that case the
        /// mode stays at its current value. A failed full load still returns true, because
        /// QueryWarehouseStock catches its own errors.
        /// </summary>
        public async Task<bool> Init()
        {
            bool result = false;
            var productList = ProductBusiness.Instance.GetCanSaleProduct();
            if (productList != null)
            {
                // A product counts when it tracks stock or its type is Raw or PackageFixed.
                var stockEnables = productList.FindAll(x => x.StockFlag == 1 || x.Type == GoodsType.Raw || x.Type == GoodsType.PackageFixed);
                if (stockEnables != null && stockEnables.Count > 0)
                {
                    // For example, 1999 qualifying products select the full cached mode, while
                    // 2000 select per-call queries.
                    if (stockEnables.Count < 2000)
                    {
                        _enum = TypeEnum.全量商品查询库存;
                        await QueryWarehouseStock();
                        result = true;
                    }
                    else
                    {
                        _enum = TypeEnum.单个商品查询库存;
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The two stock lookup modes that Init chooses between.
        /// </summary>
        public enum TypeEnum
        {
            单个商品查询库存,
            全量商品查询库存
        }

        private StockApi _stockApi = new StockApi();

        /// <summary>
        /// Changes the given items in place and returns the same list. A null input returns null.
        /// After an exception, the list comes back partly updated.
        /// </summary>
        public async Task<List<OrderItem>> QueryProductStockQuantity(List<OrderItem> orderItemList)
        {
            List<OrderItem> newOrderItemList = new List<OrderItem>();
            try
            {
                newOrderItemList = orderItemList;
                if (newOrderItemList != null)
                {
                    if (_enum == TypeEnum.全量商品查询库存)
                    {
                        foreach (var item in newOrderItemList)
                        {
                            // If the full load failed or never ran, an empty cache makes every
                            // lookup miss, and items keep their existing StockQuantity.
                            if (stockSummaryList == null)
                            {
                                stockSummaryList = new List<StockSummaryWarehouse>();
                            }
                            // Linear search that uses the first cached entry whose SpecId matches.
                            var _stockSummaryList = stockSummaryList.Find(x => x.SpecId == item.SpecId);

                            if (_stockSummaryList != null)
                            {
                                item.StockQuantity = OrderBusiness.ToRound(_stockSummaryList.TotalQuantity);
                            }
                        }
                    }
                    else
                    {
                        // All spec ids go out in one request, joined by commas, duplicates
                        // included. For example, items with specs a and b send "a,b".
                        var specIdList = new List<string>();
                        foreach (var item in newOrderItemList)
                        {
                            specIdList.Add(item.SpecId);
                        }
                        var data = await Instance.StockSummaryWarehouseList(string.Join(",", specIdList));
                        if (data != null)
                        {
                            // The nested loop updates every item with a matching spec id,
                            // including several items that share one spec.
                            foreach (var _stockSummaryList in data.ListData)
                            {
                                foreach (var item in newOrderItemList)
                                {
                                    if (item.SpecId == _stockSummaryList.SpecId)
                                    {
                                        item.StockQuantity = OrderBusiness.ToRound(_stockSummaryList.TotalQuantity);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "生成包含库存数量的订单列表发生异常");
            }
            return newOrderItemList;
        }

        /// <summary>
        /// Shared cache of all warehouse stock rows. Only a successful full-mode load replaces it.
        /// </summary>
        private static List<StockSummaryWarehouse> stockSummaryList;
        private async Task QueryWarehouseStock()
        {
            try
            {
                var data = await Instance.StockSummaryWarehouseList(null);
                if (data != null)
                {
                    // When called from Init, the mode has just been set to full, so this check
                    // passes there.
                    if (_enum == TypeEnum.全量商品查询库存)
                    {
                        stockSummaryList = data.ListData;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "查询仓库库存错误");
            }
        }
        /// <summary>
        /// Both methods pass straight through to the stock API instance.
        /// </summary>
        public Task<BasePagerResponseData<StockSummaryWarehouse>> StockSummaryWarehouseBySpecId(string specId)
        {
            return this._stockApi.StockSummaryWarehouseBySpecId(specId);
        }
        public Task<BasePagerResponseData<StockSummaryWarehouse>> StockSummaryWarehouseList(string specIds)
        {
            return this._stockApi.StockSummaryWarehouseList(specIds);
        }

        //种类：统计库存，都小于2000种时批量查询库存；大于2000种时单个品查询库存
        private static TypeEnum _enum = TypeEnum.单个商品查询库存;
    }
}
