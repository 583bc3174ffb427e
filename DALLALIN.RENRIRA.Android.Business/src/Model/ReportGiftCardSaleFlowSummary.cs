/*
 * Totals for a gift card sale query: an int row count and a decimal amount.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportGiftCardSaleFlowSummary
    {
        public int totalCount { get; set; }
        public decimal totalAmount { get; set; }
    }
}
