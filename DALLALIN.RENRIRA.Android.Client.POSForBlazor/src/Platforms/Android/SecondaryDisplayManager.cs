/*
 * Shows a MAUI SecondaryPage on an external presentation display. The public Show builds the page
 * and creates its handler from the running application's MauiContext to obtain the native Android
 * View. It hands that view to the private Show, which wraps it in a DifferentDislay on the first
 * presentation-category display. Hide dismisses it, and SetContent swaps the view while one is
 * showing.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Android.Hardware.Display;
using Microsoft.Maui;
using Microsoft.Maui.Platform;
using View = Android.Views.View;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android
{
    public class SecondaryDisplayManager
    {
        private Presentation _presentation;
        private Display _display;
        private Context _outContext;
        /// <summary>
        /// Set by Show even when no presentation display was found, so a second Show returns false
        /// until Hide is called.
        /// </summary>
        private bool _isShow;

        public bool Show()
        {
            if (_isShow)
            {
                return false;
            }
            var view = new SecondaryPage();
            view.Handler = view.ToHandler(Microsoft.Maui.Controls.Application.Current.Handler.MauiContext);
            var dada = ((IViewHandler) view.Handler).PlatformView as View;
            Show(dada);
            _isShow = true;
            return true;
        }


        private void Show(View view)
        {
            _outContext = global::Android.App.Application.Context;
            DisplayManager dm = (DisplayManager)_outContext.GetSystemService(Context.DisplayService);
            var displays = dm.GetDisplays(DisplayManager.DisplayCategoryPresentation);
            // With no presentation display nothing is shown and _presentation stays null, which
            // Hide and SetContent both tolerate.
            if (displays.Length > 0)
            {
                _display = displays[0];
                _presentation = new DifferentDislay(_outContext, _display);
                _presentation.SetContentView(view);
                _presentation.Show();
            }
        }
        
        public bool Hide()
        {
            if (!_isShow)
            {
                return false;
            }
            if (_presentation != null)
            {
                _presentation.Dismiss();
                _presentation = null;
                _display = null;
            }
            _isShow = false;
            return true;
        }

        public void SetContent(View view)
        {
            if (_presentation != null)
            {
                _presentation.SetContentView(view);
            }
        }
    }
}
