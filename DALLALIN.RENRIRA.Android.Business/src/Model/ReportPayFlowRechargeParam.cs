/*
 * Filters for recharge rows: a DateTime range plus string filters for tradeNo, vipInfo, payType,
 * cashier and saleWorker.
 */
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportPayFlowRechargeParam
    {
        public DateTime begin { get; set; }
        public DateTime end { get; set; }
        public string tradeNo { get; set; }
        public string vipInfo { get; set; }
        public string payType { get; set; }
        public string cashier { get; set; }
        public string saleWorker { get; set; }
    }
}
