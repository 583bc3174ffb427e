using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings.Peripheral
{
    public partial class PeripheralIndex : BasePage
    {
    }
}
