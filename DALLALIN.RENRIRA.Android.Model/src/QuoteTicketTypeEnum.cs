/*
 * Quoted source document: head-office dispatch (0) or inter-store transfer (1).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum QuoteTicketTypeEnum
{
    总部配送 = 0,
    店间调拨 = 1
}
