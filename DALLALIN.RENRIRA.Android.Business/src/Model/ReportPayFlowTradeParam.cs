/*
 * Filters for trade rows: the same fields as ReportPayFlowRechargeParam plus tradeWay, all strings
 * except the DateTime begin and end.
 */
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportPayFlowTradeParam
    {
        public DateTime begin { get; set; }
        public DateTime end { get; set; }
        public string tradeNo { get; set; }
        public string vipInfo { get; set; }
        public string payType { get; set; }
        public string cashier { get; set; }
        public string saleWorker { get; set; }
        public string tradeWay { get; set; }
    }
}
