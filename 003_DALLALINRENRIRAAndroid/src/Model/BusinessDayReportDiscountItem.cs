namespace DALLALIN.RENRIRA.Android.Model
{
    public class BusinessDayReportDiscountItem
    {
        public string PromotionType { get; set; }

        /// <summary>
        /// The count is decimal, not int.
        /// </summary>
        public decimal TotalCount { get; set; }

        public decimal DiscountAmount { get; set; }

        public string Rate { get; set; }
    }
}
