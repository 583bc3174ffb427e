/*
 * Sets up the app: builds its XAML, registers code-page encodings for Encoding lookups, then shows
 * MainPage as the root page.
 */
using Microsoft.Maui.Controls;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor
{
    public partial class App : Application
    {
        public App()
        {

            InitializeComponent();
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            MainPage = new MainPage();
        }

    }
}
