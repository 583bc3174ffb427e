/*
 * Plain holder of product-sale query filters: a startTime to endTime window plus string criteria
 * and a PromotionType, with no validation or defaults of its own.
 */
using System;
using DALLALIN.RENRIRA.Android.Model;


namespace DALLALIN.RENRIRA.Android.Business
{
    public class QueryProductSaleParam
    {
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
        public string brandId { get; set; }
        public string supplierId { get; set; }
        public string productNo { get; set; }
        public string subNo { get; set; }
        public string productName { get; set; }
        public string saleType { get; set; }
        /// <summary>
        /// The only filter not typed as string; PromotionType comes from the Model namespace
        /// imported above.
        /// </summary>
        public PromotionType promotionType { get; set; }
        public string workerNo { get; set; }
        public string saleNo { get; set; }
        public string tradeNo { get; set; }
        public string memberInfo { get; set; }
        public string categoryId { get; set; }
    }
}
