/*
 * One discount report row per PromotionType, with a count, a discount amount and a rate stored as
 * text.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class BusinessDayReportDiscountItem
    {
        public string PromotionType { get; set; }

        /// <summary>
        /// Shares its value with tempTotalCount below: setting either one to 5 makes both read 5.
        /// </summary>
        public decimal TotalCount { get; set; }

        /// <summary>
        /// 查询语句的笔数列（别名 tempTotalCount），即 TotalCount
        /// </summary>
        public decimal tempTotalCount { get => TotalCount; set => TotalCount = value; }

        public decimal DiscountAmount { get; set; }

        public string Rate { get; set; }
    }
}
