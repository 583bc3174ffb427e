/*
 * Caches stock quantities per spec, fetched from an online stock service, so repeated lookups of
 * one spec within a time window skip the network. GetProductStockQuantity returns a cached entry
 * while it is no older than BusinessConsts.STOCK_UPDATETIME minutes. Otherwise it calls
 * OnLineSearchProductStock, which stores the fresh result and prunes the dictionary once it
 * reaches BusinessConsts.STOCK_MAX_DATA entries. ClearProductStockData drops the whole cache when
 * both stock-check settings are on. All of this state lives in one dictionary on the lazily
 * created singleton.
 */
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class StockBusiness : BaseBusiness
    {
        /// <summary>
        /// Keyed by specId. Each value records the quantity and the time it was fetched, which
        /// drives both expiry and pruning.
        /// </summary>
        private Dictionary<string, Model.ProductStockInfo> _productStockInfo = new Dictionary<string, Model.ProductStockInfo>();

        #region 单例实现
        private static object _lock = new object();
        private static StockBusiness _instance = null;
        private StockBusiness() { }
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from creating two
        /// instances.
        /// </summary>
        public static StockBusiness Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new StockBusiness();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// 获取商品库存数量
        /// </summary>
        /// <param name="specId"></param>
        /// <returns></returns>
        public async Task<decimal> GetProductStockQuantity(string specId)
        {
            // Starts at 0, so a failure caught below, or a spec with no stock record, returns 0
            // instead of throwing.
            decimal stockQuantity = 0;
            try
            {
                if (_productStockInfo.Count > 0 && _productStockInfo.ContainsKey(specId))
                {
                    var item = _productStockInfo[specId];
                    // Age is measured in minutes. An entry fetched at 10:00:00 and read at
                    // 10:01:30 is 1.5 minutes old; it is used if that is within STOCK_UPDATETIME,
                    // and otherwise it is fetched again and overwritten.
                    if ((DateTime.Now - item.UpdateTime).TotalMinutes <= BusinessConsts.STOCK_UPDATETIME)
                    {
                        stockQuantity = item.Quantity;
                    }
                    else
                    {
                        stockQuantity = await Instance.OnLineSearchProductStock(specId);
                    }
                }
                else
                {
                    stockQuantity = await Instance.OnLineSearchProductStock(specId);
                }
            }
            catch(Exception ex)
            {
                LogUtil.Error(ex, "获取商品库存数量发生异常");
            }
            return stockQuantity;
        }

        /// <summary>
        /// 在线查询商品库存
        /// </summary>
        /// <param name="specId"></param>
        /// <returns></returns>
        private async Task<decimal> OnLineSearchProductStock(string specId)
        {
            decimal stockQuantity = 0;
            // Only the TotalQuantity of the first ListData row is used. When the service returns
            // nothing, nothing is cached, so the next call for that spec queries again.
            var result = await LossUtils.Instance.StockSummaryWarehouseBySpecId(specId);
            if (result != null && result.ListData != null && result.ListData.Count > 0)
            {
                var stockItem = new Model.ProductStockInfo();
                stockItem.SpecId = specId;
                stockItem.UpdateTime = DateTime.Now;
                stockItem.Quantity = result.ListData[0].TotalQuantity;
                // Removing first lets Add serve both new and refreshed specs, because Add throws
                // on a key that already exists.
                if (_productStockInfo.ContainsKey(specId))
                {
                    _productStockInfo.Remove(specId);
                }
                _productStockInfo.Add(specId, stockItem);
                stockQuantity = stockItem.Quantity;

                // Pruning runs after the insert, so the new entry counts toward the limit.
                if (_productStockInfo.Count >= BusinessConsts.STOCK_MAX_DATA)
                {
                    Instance.ClearOutUpdateTimeData();
                }
            }
            else
            {
                LogUtil.Error($"在线查询商品{specId}的库存, 商品库存不存在", null);
            }
            return stockQuantity;
        }

        /// <summary>
        /// 清空
        /// </summary>
        private void ClearOutUpdateTimeData()
        {
            var updateTimeList = new List<Model.ProductStockInfo>();
            var removeSpecIds = new List<string>();

            // Stale keys are collected first and removed after the loop, because removing from a
            // dictionary while enumerating its Keys throws.
            foreach (var specId in _productStockInfo.Keys)
            {
                if ((DateTime.Now - _productStockInfo[specId].UpdateTime).TotalMinutes > 2)
                {
                    removeSpecIds.Add(specId);
                }
                // Every entry, stale or not, goes into the list used by the oldest-first trim
                // below.
                updateTimeList.Add(_productStockInfo[specId]);
            }

            if (removeSpecIds.Count > 0)
            {
                foreach (var specId in removeSpecIds)
                {
                    _productStockInfo.Remove(specId);
                }
            }

            //以防该时间段内提示太多, 因此将数据量控制在MAXDATA以内
            if (_productStockInfo.Count >= BusinessConsts.STOCK_MAX_DATA)
            {
                // If the count is still at or above the limit, the five entries with the earliest
                // UpdateTime are dropped. For example, with a limit of 100 and 100 fresh entries,
                // 95 remain. The ContainsKey check skips entries already removed above.
                updateTimeList = updateTimeList.OrderBy(y => y.UpdateTime).ToList();
                var list = updateTimeList.Take(5).ToList();
                foreach (var item in list)
                {
                    if (_productStockInfo.ContainsKey(item.SpecId))
                    {
                        _productStockInfo.Remove(item.SpecId);
                    }
                }
            }
        }

        /// <summary>
        /// 加单时，清空商品获取的库存信息
        /// </summary>
        public void ClearProductStockData()
        {            
            //启用
            if (BusinessDataCache.Cache.GlobalConfigBoolValue("add_product_check_stock", false))
            {
                // The cache is reset only when add_product_check_stock is true and the line sales
                // setting notice_stock_ltOreq_zero is exactly "1". Otherwise cached quantities
                // stay until they expire.
                var notice_stock_ltOreq_zero = BusinessDataCache.Cache.GetLineSalesSetting("notice_stock_ltOreq_zero");
                //启用
                if (!string.IsNullOrEmpty(notice_stock_ltOreq_zero)
                    && notice_stock_ltOreq_zero.Equals("1"))
                {
                    // A new dictionary replaces the old one, so every spec is fetched online on
                    // its next lookup.
                    _productStockInfo = new Dictionary<string, Model.ProductStockInfo>();
                }
            }
        }
    }
}
