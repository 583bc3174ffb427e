/*
 * Totals for trade rows: an int TotalCount and a decimal AmountSum.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportPayFlowTradeSummaryData
    {
        public int TotalCount { get; set; }
        public decimal AmountSum { get; set; }
    }
}
