/*
 * A Presentation dialog bound to a specific display; SecondaryDisplayManager creates it and sets
 * its content view, and OnCreate only defers to the base class.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android
{
    public class DifferentDislay : Presentation
    {
        public DifferentDislay(Context outerContext, Display display) : base(outerContext, display)
        {
            
        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

    }

}
