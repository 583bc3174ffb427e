/*
 * Parameters and per-store rows for a sale summary. Unlike the other summary params, this one has
 * only begin and end dates and no id filter.
 */
using DALLALIN.RENRIRA.Android.Model;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 查询参数
    /// </summary>
    public class ReportSaleSummaryStoreParam
    {
        public DateTime begin { get; set; }
        public DateTime end { get; set; }
    }

    /// <summary>
    /// 统计数据
    /// </summary>
    public class ReportSaleSummaryStoreData
    {
        public string storeNo { get; set; }

        public string storeName { get; set; }

        public decimal quantity { get; set; }

        public decimal giftQuantity { get; set; }

        public decimal returnQuantity { get; set; }

        //小计数量：销售、赠送、退货数量之和
        public decimal subQuantity => quantity + giftQuantity + returnQuantity;

        /// <summary>
        /// baseTotalAmount, totalDiscountAmount and costgiftAmount feed neither subtotal; subAmount
        /// is totalReceivableAmount plus returnAmount, e.g. 50 and 5 give 55.
        /// </summary>
        public decimal baseTotalAmount { get; set; }

        public decimal totalReceivableAmount { get; set; }

        public decimal totalDiscountAmount { get; set; }

        public decimal returnAmount { get; set; }

        //小计金额：实收与退货金额之和
        public decimal subAmount => totalReceivableAmount + returnAmount;

        public decimal costgiftAmount { get; set; }
    }
}
