/*
 * Quotable purchase document: order (0) or receipt (1).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum QuotePurchaseTicketTypeEnum
{
    采购订单 = 0,
    采购入库单 = 1
}
