/*
 * Parameters and per-product rows for a sale summary. The param filters by category, brand,
 * supplier, product number, subNo and name; String and string there are the same type. Each row
 * computes subQuantity and subAmount on read.
 */
using DALLALIN.RENRIRA.Android.Model;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 查询参数
    /// </summary>
    public class ReportSaleSummaryProductParam
    {
        public DateTime begin { get; set; }
        public DateTime end { get; set; }
        public string categoryId { get; set; }

        public String brandId { get; set; }

        public String supplierId { get; set; }

        public String productNo { get; set; }

        public string subNo { get; set; }

        public string productName { get; set; }

    }
    /// <summary>
    /// 统计数据
    /// </summary>
    public class ReportSaleSummaryProductData
    {
        public string barCode { get; set; }

        public string subNo { get; set; }

        public string productName { get; set; }

        public decimal quantity { get; set; }

        public decimal giftQuantity { get; set; }

        /// <summary>
        /// subQuantity adds this to quantity and giftQuantity; if all three are zero it reads 0.
        /// </summary>
        public decimal returnQuantity { get; set; }

        //小计数量：销售、赠送、退货数量之和
        public decimal subQuantity => quantity + giftQuantity + returnQuantity;

        public decimal baseTotalAmount { get; set; }

        /// <summary>
        /// subAmount uses this value, not baseTotalAmount or totalDiscountAmount: a receivable of
        /// 90 with returnAmount 10 gives 100.
        /// </summary>
        public decimal totalReceivableAmount { get; set; }

        public decimal totalDiscountAmount { get; set; }

        public decimal returnAmount { get; set; }

        //小计金额：实收与退货金额之和
        public decimal subAmount => totalReceivableAmount + returnAmount;

        public decimal costgiftAmount { get; set; }
    }
}
