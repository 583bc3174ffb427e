/*
 * One detailed operation log entry: the worker fields and authNo, the action and module, a memo,
 * and the trade, product and spec it refers to. amount and createDate are strings, so any
 * arithmetic or date ordering needs parsing first.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportOperationLogSummaryDetail
    {
        public string workerNo { get; set; }
        public string workerName { get; set; }
        public string authNo { get; set; }
        public string action { get; set; }
        public string module { get; set; }
        public string memo { get; set; }

        public string tradeNo { get; set; }

        public string productNo { get; set; }

        public string productName { get; set; }

        public string specId { get; set; }

        public string specName { get; set; }

        public string amount { get; set; }

        public string createDate { get; set; }
    }
}
