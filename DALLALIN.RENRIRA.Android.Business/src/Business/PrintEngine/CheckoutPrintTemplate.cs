/*
 * Checkout receipt template; its print areas come from the inherited PrintAreas list.
 */
namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    public class CheckoutPrintTemplate : BasePrintTemplate
    {
        public CheckoutPrintTemplate()
        {
        }

    }
}
