/*
 * Plain holder of business-day query filters: a beginTime to endTime window plus string criteria,
 * with no validation or defaults of its own.
 */
using System;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class QueryBusinessDayParam
    {
        public DateTime beginTime { get; set; }
        public DateTime endTime;
        public string postWay { get; set; }
        public string orderStatus { get; set; }
        public string orderSource { get; set; }
        public string cashier { get; set; }
        public string tradeNo { get; set; }
    }
}
