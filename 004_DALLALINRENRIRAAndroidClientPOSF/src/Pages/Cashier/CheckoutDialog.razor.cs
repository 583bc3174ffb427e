using System;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Media;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Presenters.Models;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Services;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Commons;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.AppEnums;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.Dics;
using DALLALIN.RENRIRA.Android.Model.Messages;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.LocalServiceProxy.Http;
using JetBrains.Annotations;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

public partial class CheckoutDialog : BaseDialog<DialogResult>, IDisposable
{
    private bool _isCheckOutIng;
    private bool _initFinished;
    private bool isPrint;

    /// <summary>
    /// Static, so this total is shared by every CheckoutDialog instance and outlives any single
    /// dialog, unlike the other amounts here.
    /// </summary>
    private static decimal promotionTotal;
    private bool isAccepting;
    private decimal numberCount;
    private bool enableTicketPrint;
    private decimal receivedAmount;
    private decimal receivableAmount;
    private decimal changeAmount;
    private decimal unReceivedAmount;
    private decimal _oldPayAmount;
    private bool _scaningFlag;
    private bool checkState;
    /// <summary>
    /// Kept as an int tick count, so any elapsed-time check against it has to allow for wraparound.
    /// </summary>
    private int LastPayTickCount;

    private OrderItem selectedOrderItem;

    private Member member;

    /// <summary>
    /// Marked CanBeNull, so every use must check for null first.
    /// </summary>
    [CanBeNull] private BootstrapInput<string> inputAmount;

    private string _inputCode;
    private string _inputPayModeNo;
}
