/*
 * Builds stock-summary queries and passes each one to the inherited Post helper under its own
 * endpoint key. Two methods read stock for the warehouse and worker configured in BusinessConsts,
 * either for one spec or for an optional specIds string. The five generic methods let the caller
 * choose the row type T, the paging and the storeId, and filter by product fields, brand, category
 * or warehouse. Each of those five sets shieldedNegativeInventory to true. No method catches
 * exceptions, so failures reach the caller's await.
 */
using NLog;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Caches;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    public class StockApi : BaseApi
    {
        /// <summary>
        /// 库存
        /// </summary>
        /// <returns></returns>
        public Task<BasePagerResponseData<StockSummaryWarehouse>?> StockSummaryWarehouseBySpecId(string specId)
        {
            // Store, worker number and warehouse all come from BusinessConsts, and only the first
            // page of Consts.DEFAULT_PAGESIZE rows is requested.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                workerNo = BusinessConsts.Worker.No,
                warehouseId = BusinessConsts.Store.WarehouseId,
                specId = specId,
                pageNumber = 1,
                pageSize = Consts.DEFAULT_PAGESIZE
            };
            return Post<BasePagerResponseData<StockSummaryWarehouse>?>("stock.summary.warehouse.extend.signSpec", request, false, true);
        }

        /// <summary>
        /// 库存
        /// </summary>
        /// <returns></returns>
        public Task<BasePagerResponseData<StockSummaryWarehouse>?> StockSummaryWarehouseList(string specIds)
        {
            // A dictionary is used instead of an anonymous object so that the specIds key can be
            // omitted entirely.
            var request = new Dictionary<string, object>
            {
                ["storeId"] = BusinessConsts.StoreId,
                ["workerNo"] = BusinessConsts.Worker.No,
                ["warehouseId"] = BusinessConsts.Store.WarehouseId,
                ["pageNumber"] = 1,
                ["pageSize"] = Consts.DEFAULT_PAGESIZE
            };
            // A null, empty or whitespace-only specIds, such as "  ", leaves the key out of the
            // request instead of sending a blank value.
            if (!string.IsNullOrWhiteSpace(specIds))
            {
                request["specIds"] = specIds;
            }
            // This call passes only the key and request, unlike every other method here, which
            // also passes false and true.
            return Post<BasePagerResponseData<StockSummaryWarehouse>?>("stock.summary.warehouse.extend", request);
        }

        /// <summary>
        /// 库存(门店商品)
        /// </summary>
        /// <returns></returns>
        public async Task<BasePagerResponseData<T>?> StockSummaryProduct<T>(string rem, string productName, string categoryId, string brandId, string productNo, string subNo, int isNonzero, string startInput, string endInput, int pageNumber, int pageSize, string storeId, List<long> productIds = null)
        {
            // storeId comes from the caller, not from BusinessConsts. productIds defaults to null
            // and is still placed in the request as a null field.
            var request = new
            {
                storeId = storeId,
                rem = rem,
                productIds = productIds,
                productName = productName,
                categoryId = categoryId,
                brandId = brandId,
                productNo = productNo,
                subNo = subNo,
                isNonzero = isNonzero,
                startInput = startInput,
                endInput = endInput,
                pageNumber = pageNumber,
                pageSize = pageSize,
                shieldedNegativeInventory = true
            };
            // This method awaits the post, while its siblings return the task directly; callers
            // receive the same result either way.
            return await Post<BasePagerResponseData<T>?>("stock.summary.product", request, false, true);
        }

        /// <summary>
        /// 库存(仓库商品)
        /// </summary>
        /// <returns></returns>
        public Task<BasePagerResponseData<T>?> StockSummaryStore<T>(string rem, string productName, string categoryId, string brandId, string productNo, string subNo, int isNonzero, string startInput, string endInput, int pageNumber, int pageSize, string storeId)
        {
            // Same filters as StockSummaryProduct minus productIds, posted to the store key.
            var request = new
            {
                storeId = storeId,
                rem = rem,
                productName = productName,
                categoryId = categoryId,
                brandId = brandId,
                productNo = productNo,
                subNo = subNo,
                isNonzero = isNonzero,
                startInput = startInput,
                endInput = endInput,
                pageNumber = pageNumber,
                pageSize = pageSize,
                shieldedNegativeInventory = true
            };
            return Post<BasePagerResponseData<T>?>("stock.summary.store", request, false, true);
        }




        /// <summary>
        /// 库存(品牌)
        /// </summary>
        /// <returns></returns>
        public Task<BasePagerResponseData<T>?> StockSummaryBrand<T>(string brandId, int isNonzero, string startInput, string endInput, int pageNumber, int pageSize, string storeId)
        {
            // Only brand, the nonzero flag, the input range and paging narrow this query.
            var request = new
            {
                storeId = storeId,
                brandId = brandId,
                isNonzero = isNonzero,
                startInput = startInput,
                endInput = endInput,
                pageNumber = pageNumber,
                pageSize = pageSize,
                shieldedNegativeInventory = true
            };
            return Post<BasePagerResponseData<T>?>("stock.summary.brand", request, false, true);
        }

        /// <summary>
        /// 库存(类别)
        /// </summary>
        /// <returns></returns>
        public Task<BasePagerResponseData<T>?> StockSummaryCategory<T>(string categoryId, int isNonzero, string startInput, string endInput, int pageNumber, int pageSize, string storeId)
        {
            // Mirrors StockSummaryBrand with categoryId in place of brandId.
            var request = new
            {
                storeId = storeId,
                categoryId = categoryId,
                isNonzero = isNonzero,
                startInput = startInput,
                endInput = endInput,
                pageNumber = pageNumber,
                pageSize = pageSize,
                shieldedNegativeInventory = true
            };
            return Post<BasePagerResponseData<T>?>("stock.summary.category", request, false, true);
        }





        /// <summary>
        /// 库存
        /// </summary>
        /// <returns></returns>
        public Task<BasePagerResponseData<T>?> StockSummaryWarehouse<T>(string warehouseId, string rem, string productName, string categoryId, string brandId, string productNo, string subNo, int isNonzero, string startInput, string endInput, int pageNumber, int pageSize, string storeId, List<long> ids = null)
        {
            // The widest query: the warehouse id plus every product filter, with an optional ids
            // list that is sent as null when omitted.
            var request = new
            {
                warehouseId = warehouseId,
                storeId = storeId,
                rem = rem,
                productName = productName,
                categoryId = categoryId,
                brandId = brandId,
                ids = ids,
                productNo = productNo,
                subNo = subNo,
                isNonzero = isNonzero,
                startInput = startInput,
                endInput = endInput,
                pageNumber = pageNumber,
                pageSize = pageSize,
                shieldedNegativeInventory = true
            };
            return Post<BasePagerResponseData<T>?>("stock.summary.warehouse", request, false, true);
        }
    }
}
