/*
 * One payment report row: a No and Name, a count, a paid amount and a rate stored as text.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class BusinessDayReportPayItem
    {
        public string No { get; set; }

        public string Name { get; set; }

        public decimal TotalCount { get; set; }

        public decimal PaidAmount { get; set; }

        public string Rate { get; set; }
    }
}
