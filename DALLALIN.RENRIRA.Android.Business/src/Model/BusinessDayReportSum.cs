/*
 * Pairs a decimal Count with a decimal Total for one report sum.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class BusinessDayReportSum
    {
        public decimal Count { get; set; }
        public decimal Total { get; set; }
    }
}
