/*
 * One gift card sale row. faceAmount and price are decimals, while advicePrice and finishDate are
 * kept as strings, so any arithmetic or date ordering on them needs parsing first.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportGiftCardSaleFlowData
    {
        public string tradeNo { get; set; }
        public string cardNo { get; set; }

        public string cardFaceNo { get; set; }

        public decimal faceAmount { get; set; }
        public string advicePrice { get; set; }

        public decimal price { get; set; }

        public string no { get; set; }

        public string name { get; set; }

        public string voucherNo { get; set; }
        public string payNo { get; set; }

        public string workerNo { get; set; }
        public string finishDate { get; set; }
    }
}
