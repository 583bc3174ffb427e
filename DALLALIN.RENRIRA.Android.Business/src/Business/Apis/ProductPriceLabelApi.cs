/*
 * Queries and updates price-label tickets for the current store. One call lists tickets by status,
 * date range and keyword. Another pages through the lines of a single ticket, and a third posts a
 * list of ids to the update key. The two reads take the store id from BusinessConsts.StoreId,
 * while the update request carries only the ids. No method catches exceptions, so failures surface
 * at the caller's await.
 */
using DALLALIN.RENRIRA.Android.Business.Caches;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    public class ProductPriceLabelApi : BaseApi
    {
        /// <summary>
        /// 获取价签列表
        /// </summary>
        /// <param name="status"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<ProductPriceLabelTicketResponse>?> TicketList(int status, string startDate, string endDate, string keyword)
        {
            // Paging is fixed at page 1 with 200 rows, so when more tickets match the status,
            // dates and keyword, only the first 200 come back and the caller cannot ask for the
            // rest.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                endDate = endDate,
                startDate = startDate,
                keyword = keyword,
                pageNumber = 1,
                pageSize = 200,
                status = status
            };
            return Post<BasePagerResponseData<ProductPriceLabelTicketResponse>?>("product.price.label.list", request, false, true);
        }

        /// <summary>
        /// 获取价签列表
        /// </summary>
        /// <param name="ticketId"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<ProductPriceLabelTicketDetailResponse>?> TicketDetailList(string ticketId, int pageNumber, int pageSize)
        {
            // Paging is left to the caller here. For example, pageNumber 2 with pageSize 50 asks
            // for rows 51 to 100 of the ticket's lines.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                pageNumber = pageNumber,
                pageSize = pageSize,
                ticketId = ticketId
            };
            return Post<BasePagerResponseData<ProductPriceLabelTicketDetailResponse>?>("product.price.label.get", request, false, true);
        }

        /// <summary>
        /// 更新价签数量
        /// </summary>
        /// <param name="tickets"></param>
        /// <returns></returns>
        public Task UpdatePriceLabelNum(List<long> tickets)
        {
            // The ids are sent under the single key id with no storeId. The untyped Post overload
            // is used, so the returned Task carries no result value.
            var request = new
            {
                id = tickets
            };
            return Post("product.price.label.update", request, false, true);
        }

    }
}
