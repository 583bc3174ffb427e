using Microsoft.AspNetCore.Components;

using BootstrapBlazor.Components;


using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;



namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Dialogs
{
    [Layout(typeof(NormalLayout))]
    public partial class Upgrade : BaseDialog<DialogResult>
    {
    }
}
