/*
 * One per-category report row: a name, a decimal quantity and amount, and a rate stored as text.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class BusinessDayReportCategoryItem
    {
        public string CategoryName { get; set; }

        public decimal Quantity { get; set; }

        public decimal TotalReceivableAmonut { get; set; }
        public string Rate { get; set; }
    }
}
