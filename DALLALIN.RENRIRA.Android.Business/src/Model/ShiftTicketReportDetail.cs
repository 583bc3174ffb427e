/*
 * Groups the data for a shift report ticket: ShiftOverTicketPay lists per payment source, the
 * ShiftOverTicket and ShiftOverTicketCash records, and product, discount, category and style rows
 * held as string-keyed dictionaries.
 */
using DALLALIN.RENRIRA.Android.Model;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    public class ShiftTicketReportDetail
    {
        /// <summary>
        /// Public fields initialised to empty lists, so callers can add rows without a null check;
        /// OrderPayList_item below has no initializer and is null until assigned.
        /// </summary>
        public List<ShiftOverTicketPay> PayList = new List<ShiftOverTicketPay>();
        public List<ShiftOverTicketPay> ReturnPayList = new List<ShiftOverTicketPay>();

        public List<ShiftOverTicketPay> OrderPayList_item;

        /// <summary>
        /// These properties have internal setters and no initializer, so they stay null until code
        /// in this assembly assigns them.
        /// </summary>
        public List<ShiftOverTicketPay> shiftPayList { get; internal set; }

        public List<ShiftOverTicketPay> orderPayList { get; internal set; }
        public List<ShiftOverTicketPay> takeoutPayList { get; internal set; }

        public List<ShiftOverTicketPay> cardPayList { get; internal set; }

        public List<ShiftOverTicketPay> plusPayList { get; internal set; }

        public List<ShiftOverTicketPay> giftCardSaleList { get; internal set; }

        public List<ShiftOverTicketPay> smallChangeAmountList { get; internal set; }

        public ShiftOverTicket shift { get; internal set; }

        public ShiftOverTicketCash cashDetail { get; internal set; }

        public List<ShiftOverTicketPay> timeRechargeList { get; internal set; }

        /// <summary>
        /// Rows are Dictionary&lt;string, object&gt;, so key names and value types are checked only
        /// where the values are read.
        /// </summary>
        public List<Dictionary<string, object>> saleProductList
        {
            get; internal set;
        }

        public List<Dictionary<string, object>> orderDiscountList
        {
            get; internal set;
        }

        public List<Dictionary<string, object>> productCategoryList
        {
            get; internal set;
        }

        public List<Dictionary<string, object>> saleStyleList
        {
            get; internal set;
        }
    }
}
