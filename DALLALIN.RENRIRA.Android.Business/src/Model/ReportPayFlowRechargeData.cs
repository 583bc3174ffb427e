/*
 * One recharge row of a pay flow report: trade number and finish time, member and card
 * identifiers, the charged and actual amounts, and the payment, worker and sales names. Only the
 * two amounts are decimals; finishDate is a string.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportPayFlowRechargeData
    {
        public string tradeNo { get; set; }
        public string finishDate { get; set; }

        public string memberName { get; set; }

        public string cardFaceNo { get; set; }
        public string cardNo { get; set; }
        public string mobile { get; set; }

        public decimal totalChargeAmount { get; set; }
        public decimal actualAmount { get; set; }

        public string payName { get; set; }

        public string workerName { get; set; }

        public string salesName { get; set; }

        public string description { get; set; }

        public string memberNo { get; set; }
    }
}
