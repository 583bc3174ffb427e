/*
 * Totals for recharge rows: an int count plus decimal totalChargeAmount and actualAmount.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportPayFlowRechargeSummaryData
    {
        public int totalCount { get; set; }
        public decimal totalChargeAmount { get; set; }
        public decimal actualAmount { get; set; }
    }
}
