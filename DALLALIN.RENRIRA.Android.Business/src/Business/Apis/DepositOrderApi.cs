/*
 * Handles the remote calls for stock (deposit) orders: listing and detail queries, time-range
 * reports, pick-up history, remaining-quantity and sum reports, and uploads of stock and pick-up
 * orders. Each method builds an anonymous payload and sends it through BaseApi's Post with an
 * endpoint name. Store id, store number and the current worker id are read from BusinessConsts, so
 * report methods that read Worker.Id need a worker set first. The two upload methods differ in
 * where store and trade fields come from, so the two payload builders are not interchangeable.
 */
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    public class DepositOrderApi:BaseApi
    {
        /// <summary>
        /// 获取备货订单
        /// </summary>
        /// <param name="depositNo"></param>
        /// <param name="mobile"></param>
        /// <param name="cardNo"></param>
        /// <param name="cardfaceNo"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<List<DepositOrderItem>?> DepositOrderInfo(string depositNo, string tradeNo,string mobile, string cardNo, string cardfaceNo, int pageNumber, int pageSize)
        {
            // The caller's search fields and paging values are sent as given; the store always
            // comes from the session.
            var signal = new
            {
                storeId = BusinessConsts.StoreId,
                depositNo,
                mobile,
                cardNo,
                cardfaceNo,
                pageNumber,
                pageSize,
                tradeNo
            };
            //获取备货订单的信息
            var result = await Post<BasePagerResponseData<DepositOrderItem>?>("deposit.product.detail", signal);
            // Only the page's list is returned and paging totals are dropped; a null response
            // throws NullReferenceException here rather than yielding null.
            return result!.ListData;
        }

        /// <summary>
        /// 获取备货订单状态
        /// </summary>
        /// <returns></returns>
        public Task<BasePagerResponseData<DepositOrder>?> DepositOrderList(string depositNo, string tradeNo, string mobile, string cardNo, string cardfaceNo, int pageNumber, int pageSize)
        {
            // Same filters as DepositOrderInfo, plus a fixed type of 1, and the whole paged
            // response is returned to the caller.
            var signal = new
            {
                storeId = BusinessConsts.StoreId,
                depositNo,
                mobile,
                cardNo,
                cardfaceNo,
                tradeNo,
                type = 1,
                pageNumber,
                pageSize
            };
            //获取备货订单列表
            return Post<BasePagerResponseData<DepositOrder>?>("deposit.product.list", signal);
        }

        /// <summary>
        /// 按时间段查询备货统计
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<DepositRecordInfo>?> DepositRecordRpt(DepositRecordParam param)
        {
            // The session store goes in as storeId, while the store chosen in the parameters goes
            // in as storeReId; workerId is always the current worker's id.
            var signal = new
            {
                storeId = BusinessConsts.StoreId,
                storeReId = param.StoreId,
                workerId = BusinessConsts.Worker.Id,
                startTime = param.StartTime,
                endTime = param.EndTime,
                pageNumber = param.PageNumber,
                pageSize = param.PageSize,
                mobile = param.Mobile,
                storeAreaId = param.StoreAreaId,
                tradeNo = param.TradeNo,
                workerNo = param.WorkerNo,
                depositType = param.DepositType
            };
            return Post<BasePagerResponseData<DepositRecordInfo>?>("deposit.record.rpt", signal);
        }

        /// <summary>
        /// 提货查询
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="takeNo"></param>
        /// <param name="depositNo"></param>
        /// <param name="workerNo"></param>
        /// <param name="phone"></param>
        /// <param name="productNo"></param>
        /// <param name="name"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<DepositTakeInfo>?> DepositTakeHistory(string storeId, string takeNo, string depositNo, string workerNo, string phone, string productNo, string name, string startTime, string endTime, int pageNumber, int pageSize)
        {
            // Unlike most reports here, the store id comes from the caller, but the worker id
            // still comes from the session.
            var signal = new
            {
                storeId,
                workerId = BusinessConsts.Worker.Id,
                startTime,
                workerNo,
                endTime,
                pageNumber,
                pageSize,
                takeNo,
                depositNo,
                productNo,
                name,
                phone
            };

            return Post<BasePagerResponseData<DepositTakeInfo>?>("pick.record.rpt", signal);
        }

        /// <summary>
        /// 商品剩余数量
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="categoryId"></param>
        /// <param name="brandId"></param>
        /// <param name="productNo"></param>
        /// <param name="productName"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<DepositProductInfo>?> DepositProductQty(string storeId, string categoryId,string brandId, string productNo, string productName,string subNo,string startTime, string endTime,int pageNumber, int pageSize)
        {
            // The payload is identical to DepositProductSum; only the endpoint differs, so a
            // filter added to one must also be added to the other to keep them aligned.
            var signal = new
            {
                storeId,
                workerId = BusinessConsts.Worker.Id,
                startTime,
                endTime,
                pageNumber,
                pageSize,
                categoryId,
                brandId,
                productNo,
                productName,
                subNo
            };

            return Post<BasePagerResponseData<DepositProductInfo>?>("product.residue.rpt",signal);
        }

        /// <summary>
        /// 商品剩余数量
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="categoryId"></param>
        /// <param name="brandId"></param>
        /// <param name="productNo"></param>
        /// <param name="productName"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<DepositProductInfo>?> DepositProductSum(string storeId, string categoryId, string brandId, string productNo, string productName, string subNo,string startTime, string endTime, int pageNumber, int pageSize)
        {
            // Same fields as DepositProductQty, posted to the item sum report endpoint instead.
            var signal = new
            {
                storeId,
                workerId = BusinessConsts.Worker.Id,
                startTime,
                endTime,
                pageNumber,
                pageSize,
                categoryId,
                brandId,
                productNo,
                productName,
                subNo
            };

            return Post<BasePagerResponseData<DepositProductInfo>?>("item.sum.rpt", signal);
        }

        /// <summary>
        /// 已提跨店统计
        /// </summary>
        /// <param name="crossPickParam">参数</param>
        /// <returns></returns>
        public Task<BasePagerResponseData<CrossPickList>?> CrossPickRptQuery(CrossPickParam crossPickParam)
        {
            // TabSign is sent as the type field, and both the deposit store and the pick-up store
            // filters come from the parameter.
            var signal = new
            {
                pageSize = crossPickParam.PageSize,
                workerId = BusinessConsts.Worker.Id,
                pageNumber = crossPickParam.PageNumber,
                dStoreId= crossPickParam.DStoreId,
                pStoreId= crossPickParam.PStoreId,
                endTime = crossPickParam.EndTime,
                startTime = crossPickParam.StartTime,
                mobile = crossPickParam.Mobile,
                tradeNo = crossPickParam.TradeNo,
                storeId= BusinessConsts.StoreId,
                type= crossPickParam.TabSign
            };

            // A store number of "0000" selects the headquarters report endpoint; any other store
            // number uses the store report endpoint with the same payload.
            return Post<BasePagerResponseData<CrossPickList>?>(BusinessConsts.StoreNo== "0000" ? "headquarters.cross.pick.rpt" : "store.cross.pick.rpt", signal);
        }

        /// <summary>
        /// 上传提货订单
        /// </summary>
        /// <param name="order">备货订单</param>
        /// <returns></returns>
        public Task<Dictionary<string, object>?> DepositOrderReceive(DepositOrder order)
        {
            // The order's own trade number is sent as flowTradeNo while tradeNo is left empty, and
            // the store id, number and name come from the session instead of the order.
            var signal = new
            {
                tradeNo = string.Empty,
                orderId = order.OrderId,
                flowTradeNo = order.TradeNo,
                orderNo = order.OrderNo,
                pickNo = order.PickNo,
                setDate = order.SetDate,
                storeId = BusinessConsts.StoreId,
                storeCode = BusinessConsts.StoreNo,
                storeName = BusinessConsts.StoreName,
                memberId = order.MemberId,
                memberName = order.MemberName,
                mobile = order.Mobile,
                cardNo = order.CardNo,
                cardfaceNo = order.CardfaceNo,
                workerId = order.WorkerId,
                workerNo = order.WorkerNo,
                workerName = order.WorkerName,
                items = order.Items
            };

            return Post<Dictionary<string, object>?>("upload.business.pick", signal, false, true);
        }

        /// <summary>
        /// 上传备货订单
        /// </summary>
        /// <param name="order">备货订单</param>
        /// <returns></returns>
        public Task<Dictionary<string, string>?> Upload(DepositOrder order)
        {
            // Unlike DepositOrderReceive, the store fields and trade number come from the order
            // itself; the card id, card face id and city id are sent as empty strings.
            var signal = new
            {
                id = order.Id,
                orderId = order.OrderId,
                tradeNo = order.TradeNo,
                storeId = order.StoreId,
                storeCode = order.StoreNo,
                storeName = order.StoreName,
                orderNo = order.OrderNo,
                setDate = order.SetDate,
                workerId = order.WorkerId,
                workerNo = order.WorkerNo,
                workerName = order.WorkerName,
                memberId = order.MemberId,
                memberName = order.MemberName,
                mobile = order.Mobile,
                cardNo = order.CardNo,
                cardfaceNo = order.CardfaceNo,
                cardId = string.Empty,
                cardfaceId = string.Empty,
                cityId = string.Empty,
                items = order.Items,
            };

            return Post<Dictionary<string, string>?>("upload.business.deposit", signal, false, true);
        }

    }
}
