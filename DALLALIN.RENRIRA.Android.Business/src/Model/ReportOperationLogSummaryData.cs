/*
 * One operation log summary row per worker, authNo, action and module; times and amount are
 * strings, so they cannot be summed without parsing.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportOperationLogSummaryData
    {
        public string workerNo { get; set; }
        public string workerName { get; set; }
        public string authNo { get; set; }
        public string action { get; set; }
        public string module { get; set; }
        public string times { get; set; }
        public string amount { get; set; }
    }
}
