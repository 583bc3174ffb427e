/*
 * One trade row of a pay flow report: trade number, finish time, status and type as strings, paid
 * amounts as decimals, card and member details, worker and sales names, an orgTradeNo and a
 * remark.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportPayFlowTradeData
    {
        public string tradeNo { get; set; }
        public string finishDate { get; set; }
        public string orderStatus { get; set; }

        public string tradeType { get; set; }

        public string name { get; set; }

        /// <summary>
        /// Held apart from orderPaidAmount below; no code here relates the two.
        /// </summary>
        public decimal paidAmount { get; set; }

        public decimal orderPaidAmount { get; set; }

        public string cardNo { get; set; }
        public string cardFaceNo { get; set; }
        public string memberName { get; set; }
        public string memberMobileNo { get; set; }

        public string workerName { get; set; }

        public string salesName { get; set; }

        public string orgTradeNo { get; set; }

        public string remark { get; set; }
    }
}
