/*
 * Query parameters for a pay flow lookup: a DateTime begin and end plus string filters such as
 * tradeNo, payNo, workerNo, busType and voucheNo.
 */
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportErrorPayFlowParam
    {
        public DateTime begin { get; set; }
        public DateTime end { get; set; }
        public string tradeNo { get; set; }
        public string payNo { get; set; }

        public string workerNo { get; set; }
        public string busType { get; set; }
        public string voucheNo { get; set; }
    }
}
