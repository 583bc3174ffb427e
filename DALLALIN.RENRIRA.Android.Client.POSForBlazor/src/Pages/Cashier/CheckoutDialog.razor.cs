/*
 * Holds part of a partial dialog class that yields a DialogResult and is disposable; this part
 * adds only the private _isCheckOutIng flag, which starts as false.
 */
using System;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Media;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using BootstrapBlazor.Components;
using JetBrains.Annotations;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

public partial class CheckoutDialog : BaseDialog<DialogResult>, IDisposable
{
    private bool _isCheckOutIng;
}
