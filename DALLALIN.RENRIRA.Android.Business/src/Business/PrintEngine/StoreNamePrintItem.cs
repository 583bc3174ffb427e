/*
 * Defines a store-name print item built from a template; its original value comes unchanged from
 * BasePrintItem's implementation.
 */
namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    public class StoreNamePrintItem : BasePrintItem
    {
        public StoreNamePrintItem(PrintItemTemplate printFormatDetailInfo) : base(printFormatDetailInfo)
        {
        }
        protected override object GetOriginalValue()
        {
            return base.GetOriginalValue();
        }
    }
}
