/*
 * Reads purchase receiving tickets for the current store in two steps: a filtered, paged ticket
 * list, then the paged detail lines of one ticket. Both methods build anonymous requests with
 * BusinessConsts.StoreId and return the inherited Post task directly, without catching errors.
 */
using DALLALIN.RENRIRA.Android.Business.Caches;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    public class PurchaseReceiptApi : BaseApi
    {
        public Task<BasePagerResponseData<PurchaseReceiptTicketResponse>?> TicketList(string ticketNo, string setMan, int status, int pageNumber, int pageSize, string startTime, string endTime)
        {
            // Parameter names differ from the names sent: ticketNo goes out as orderNo, setMan as
            // performer, and startTime and endTime as startDate and endDate. status and paging
            // pass through unchanged.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderNo = ticketNo,
                startDate = startTime,
                endDate = endTime,
                pageNumber = pageNumber,
                pageSize = pageSize,
                performer = setMan,
                status = status,
            };
            return Post<BasePagerResponseData<PurchaseReceiptTicketResponse>>("purchase.receive.list", request, false, true);
        }
        public Task<BasePagerResponseData<PurchaseReceiptTicketDetailResponse>?> TicketDetailList(string ticketId, int pageNumber, int pageSize)
        {
            // ticketId is sent under the name orderId, with caller-chosen paging.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                orderId = ticketId,
                pageNumber = pageNumber,
                pageSize = pageSize
            };
            return Post<BasePagerResponseData<PurchaseReceiptTicketDetailResponse>?>("purchase.receive.detail", request, false, true);
        }
    }
}
