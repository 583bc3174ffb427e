/*
 * Wraps the mall order calls a store terminal makes. It covers listing pending and full lists of
 * grouped and standard orders, listing pending after-sale applications, confirming or agreeing to
 * returns, and accepting or refusing orders. It also covers dispatching, confirming self-pickup
 * with a code, and reading or setting the store's mall business flag. Each method fills storeId
 * from BusinessConsts and posts an anonymous request to a fixed endpoint key. Action calls return
 * the response as a loose Dictionary<string, object>. The return-agree and refuse calls also send
 * the terminal's PosNo, worker number and terminal type. Nothing here catches exceptions or
 * enforces an order of calls.
 */
using NLog;
using DALLALIN.RENRIRA.Android.Business.Caches;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    public class TakeoutApi : BaseApi
    {
        //获取社交电商未处理订单分组订单列表
        public Task<BasePagerResponseData<GroupbyOrder>?> UnDealGroupByOrderList(string keyword, int pageNumber, int pageSize)
        {
            // Sends only keyword and paging to the grouped-order to-do key.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                keyword = keyword,
                pageNumber = pageNumber,
                pageSize = pageSize
            };
            return Post<BasePagerResponseData<GroupbyOrder>?>("mall.store.todo.grouporder.list", request, false, true);
        }

        //获取社交电商分组订单列表
        public Task<BasePagerResponseData<GroupbyOrder>?> GroupByOrderList(string orderId, string memberValue, string keyword, int status, string startTime, string endTime, int pageNumber, int pageSize)
        {
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = orderId, //单号搜索
                memberValue = memberValue, //收货人搜索：手机号或名称
                startTime = startTime,
                endTime = endTime,
                keyword = keyword, //关键词搜索：会员编号，会员名字，售后商品名称，售后单号
                pageNumber = pageNumber,
                pageSize = pageSize,
                status = status //状态搜索
            };
            return Post<BasePagerResponseData<GroupbyOrder>?>("mall.store.todo.grouporder.list", request, false, true);
        }

        ////获取社交电商未处理订单列表
        public Task<BasePagerResponseData<TakeoutOrder>?> UnDealTakeoutOrderList(string keyword, int pageNumber, int pageSize, string startTime, string endTime)
        {
            // Pending standard orders use their own to-do key. They can be filtered by keyword and
            // time range but not by status.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                keyword = keyword,
                startTime = startTime,
                endTime = endTime,
                pageNumber = pageNumber,
                pageSize = pageSize
            };
            return Post<BasePagerResponseData<TakeoutOrder>?>("mall.store.todo.order.list", request, false, true);
        }

        //获取社交电商订单列表
        public Task<BasePagerResponseData<TakeoutOrder>?> TakeoutOrderList(string orderId, string memberValue, string keyword, int status, string startTime, string endTime, int pageNumber, int pageSize)
        {
            // Full standard-order search on mall.order.list, the same key that TakeoutOrder uses
            // for single-order lookup.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                keyword = keyword, //关键词搜索：会员编号，会员名字，售后商品名称，售后单号
                orderId = orderId, //单号搜索
                memberValue = memberValue, //收货人搜索：手机号或名称
                startTime = startTime,
                endTime = endTime,
                status = status, //状态搜索
                pageNumber = pageNumber,
                pageSize = pageSize
            };
            return Post<BasePagerResponseData<TakeoutOrder>?>("mall.order.list", request, false, true);
        }

        //获取社交电商订单售后列表
        public Task<BasePagerResponseData<TakeoutOrder>?> ReturnTakeoutOrderList(string keyword, string startTime, string endTime, int pageNumber, int pageSize)
        {
            // agreeStatus is fixed at 0, which per its inline note means pending. This method
            // therefore cannot list applications that are in progress or finished.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                keyword = keyword, //关键词搜索：会员编号，会员名字，售后商品名称，售后单号
                agreeStatus = 0, //申请处理状态  0-待处理，1-处理中，2-已完成
                startTime = startTime,
                endTime = endTime,
                pageNumber = pageNumber,
                pageSize = pageSize,
            };
            return Post<BasePagerResponseData<TakeoutOrder>?>("mall.order.return.apply.pos.list", request, false, true);
        }

        //售后确认
        public Task<Dictionary<string, object>?> TakeoutOrderReturn(string orderId, int confirmStatus)
        {
            // confirmStatus is passed through unchecked, so any integer the caller gives is sent
            // as is.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = orderId,
                confirmStatus = confirmStatus //确认结果 1 成功 2 失败
            };
            return Post<Dictionary<string, object>?>("mall.order.return.apply.confirm", request, false, true);
        }

        //售后操作退款或退货
        public Task<Dictionary<string, object>?> TakeoutOrderReturnApply(string orderId)
        {
            // Besides the order, this sends the PosNo, worker number and terminal type from
            // BusinessConsts, so those must already hold values for the current terminal.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = orderId,
                posNo = BusinessConsts.PosNo,
                workerNo = BusinessConsts.Worker.No,
                posType = BusinessConsts.CurrentTerminalType
            };
            return Post<Dictionary<string, object>?>("mall.order.return.apply.agree", request, false, true);
        }

        //接单
        public Task<Dictionary<string, object>?> TakeoutOrderReceive(string orderId)
        {
            // Accepting an order needs only the store and order ids.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = orderId
            };
            return Post<Dictionary<string, object>?>("mall.order.receive", request, false, true);
        }

        //拒单
        public Task<Dictionary<string, object>?> TakeoutOrderReject(string orderId, string refuseCause)
        {
            // Refusal sends the caller's refuseCause together with the same terminal and worker
            // fields as the return-agree call.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = orderId,
                refuseCause = refuseCause,
                posNo = BusinessConsts.PosNo,
                workerNo = BusinessConsts.Worker.No,
                posType = BusinessConsts.CurrentTerminalType
            };
            return Post<Dictionary<string, object>?>("mall.order.refuse", request, false, true);
        }

        //分组订单派送
        public Task<Dictionary<string, object>?> GroupbyOrderDispatch(string orderId, string expressName, string expressNo, string deliverWorkerId, string deliverWorkerNo)
        {
            // The group and standard dispatch methods build identical requests and differ only in
            // endpoint key, so the caller must pick the one matching the order type.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = orderId,
                expressName = expressName,
                expressNo = expressNo,
                deliverWorkerId = deliverWorkerId,
                deliverWorkerNo = deliverWorkerNo
            };
            return Post<Dictionary<string, object>?>("mall.store.grouporder.delivery", request, false, true);
        }

        //标准订单派送
        public Task<Dictionary<string, object>?> TakeoutOrderDispatch(string orderId, string expressName, string expressNo, string deliverWorkerId, string deliverWorkerNo)
        {
            // Standard-order counterpart of GroupbyOrderDispatch, posted to mall.order.delivery.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = orderId,
                expressName = expressName,
                expressNo = expressNo,
                deliverWorkerId = deliverWorkerId,
                deliverWorkerNo = deliverWorkerNo
            };
            return Post<Dictionary<string, object>?>("mall.order.delivery", request, false, true);
        }

        //标准订单到店自提（门店扫码）
        public Task<Dictionary<string, object>?> TakeoutOrderReceiptBySelf(string orderId, string memberId, string receiptCode)
        {
            // Pickup confirmation sends the member id and the verification code given by the
            // customer. The code is not checked locally.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = orderId,
                memberId = memberId,
                receiptCode = receiptCode //核销码
            };
            return Post<Dictionary<string, object>?>("mall.store.order.confirm.receipt", request, false, true);
        }

        public Task<Dictionary<string, object>?> GroupbyOrderReceiptBySelf(string orderId, string memberId, string receiptCode)
        {
            // Grouped-order version of TakeoutOrderReceiptBySelf; only the endpoint key differs.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = orderId,
                memberId = memberId,
                receiptCode = receiptCode //核销码
            };
            return Post<Dictionary<string, object>?>("mall.store.grouporder.confirm.receipt", request, false, true);
        }

        /// <summary>
        /// 微店poi
        /// </summary>
        /// <returns></returns>
        public Task<BasePagerResponseData<StoreInfo>?> WeiDianPoiInfo()
        {
            // pageSize 1 with the store id asks store.list for just the first matching record, so
            // the result is a page holding at most one StoreInfo.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                pageNumber = 1,
                pageSize = 1
            };
            return Post<BasePagerResponseData<StoreInfo>?>("store.list", request, false, true);
        }

        /// <summary>
        /// 微店poi
        /// </summary>
        /// <param name="mallBusinessFlag"></param>
        /// <returns></returns>
        public Task<StoreInfo?> WeiDianPoiUpdate(int mallBusinessFlag)
        {
            // mallBusinessFlag is forwarded unchecked, and the reply is read as a single StoreInfo
            // instead of a page.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                bizLicenseNo = BusinessConsts.WorkerNo,
                mallBusinessFlag = mallBusinessFlag
            };
            return Post<StoreInfo?>("mall.store.setBusiness", request, false, true);
        }

        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<TakeoutOrder>?> TakeoutOrder(string orderId)
        {
            // Reuses the mall.order.list key with one-row paging to fetch a single order by id.
            // The result is still a page, so a found order is its only row.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = orderId,
                pageNumber = 1,
                pageSize = 1
            };
            return Post<BasePagerResponseData<TakeoutOrder>?>("mall.order.list", request, false, true);
        }
    }
}
