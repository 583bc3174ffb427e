/*
 * Defines a print item that passes its template to BasePrintItem and adds no behaviour of its own.
 */
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    public class CommonPrintItem : BasePrintItem
    {
        public CommonPrintItem(PrintItemTemplate printFormatDetailInfo) : base(printFormatDetailInfo)
        {
        }
    }
}
