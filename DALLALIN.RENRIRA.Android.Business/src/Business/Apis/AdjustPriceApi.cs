/*
 * Builds paged price-adjustment ticket queries for the current store and posts them, returning the
 * server's paged result unchanged. One query lists tickets filtered by number, setter, status and
 * date range; the other lists the detail lines of one ticket.
 */
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Business.Apis;

public class AdjustPriceApi :BaseApi
{
    
    /// <summary>
    /// 获取价格调整单列表
    /// </summary>
    /// <returns></returns>
    public Task<BasePagerResponseData<AdjustPriceTicketResponse>> TicketList(string ticketNo, string setMan, int status, int pageNumber, int pageSize,string startTime, string endTime)
    {
        // Filters are forwarded as given, with no validation or defaulting here, and startTime and
        // endTime are sent as BeginDate and EndDate.
        var request = new { StoreId = BusinessConsts.StoreId, TicketNo = ticketNo, BeginDate = startTime,EndDate = endTime, PageNumber = pageNumber, PageSize = pageSize, SetMan = setMan, Status=status };
        return Post<BasePagerResponseData<AdjustPriceTicketResponse>>("product.adjustPrice.list",request);
    }
    
    /// <summary>
    /// 获取价格调整单明细列表
    /// </summary>
    /// <returns></returns>
    public Task<BasePagerResponseData<AdjustPriceTicketDetailResponse>> TicketDetailList(string ticketId, int pageNumber, int pageSize)
    {
        var request = new { StoreId = BusinessConsts.StoreId, PageNumber = pageNumber, PageSize = pageSize, TicketId = ticketId };
        return Post<BasePagerResponseData<AdjustPriceTicketDetailResponse>>("product.adjustPrice.detail",request);
    }


}
