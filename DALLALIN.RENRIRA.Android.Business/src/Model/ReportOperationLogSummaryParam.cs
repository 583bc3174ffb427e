/*
 * Query parameters for operation log summaries: a DateTime range plus string filters for action,
 * module and worker.
 */
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportOperationLogSummaryParam
    {
        public DateTime begin { get; set; }
        public DateTime end { get; set; }
        public string action { get; set; }
        public string module { get; set; }
        public string worker { get; set; }
    }
}
