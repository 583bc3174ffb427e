/*
 * Code-behind for a Blazor component whose only member is a GiftCard that a parent component
 * passes in through the Card parameter.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components
{
    public partial class GiftCardInfoComp
    {
        [Parameter]
        public GiftCard Card { get; set; }
    }
}
