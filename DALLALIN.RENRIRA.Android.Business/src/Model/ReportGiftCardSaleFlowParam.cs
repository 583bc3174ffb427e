/*
 * Query parameters for gift card sale rows: a DateTime range plus string filters on tradeNo,
 * payNo, workerNo, cardNo and voucheNo.
 */
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportGiftCardSaleFlowParam
    {
        public DateTime begin { get; set; }
        public DateTime end { get; set; }
        public string tradeNo { get; set; }
        public string payNo { get; set; }

        public string workerNo { get; set; }
        public string cardNo { get; set; }
        public string voucheNo { get; set; }
    }
}
