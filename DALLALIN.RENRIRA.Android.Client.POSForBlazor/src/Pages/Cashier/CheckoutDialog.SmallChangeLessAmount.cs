/*
 * Declares, within the checkout dialog class, an enum whose member values step up by powers of
 * ten.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using BootstrapBlazor.Components;
using System;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

public partial class CheckoutDialog : BaseDialog<DialogResult>, IDisposable
{
    public enum SmallChangeLessAmountEnum
    {
        /// <summary>
        /// Zero is the default; the other members are 1, 10 and 100, each ten times the one before.
        /// </summary>
        None = 0,
        lessCents = 1,
        lessOne = 10,
        lessTen = 100
    }
}
