/*
 * Sets up the app: registers code-page encodings, marks the terminal type as Android POS, then
 * shows MainPage.
 */
using DALLALIN.RENRIRA.Android.Business;
using System.Text;
using Microsoft.Maui.Controls;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    public partial class App : Application
    {
        public App()
        {
            this.InitializeComponent();

            // Without this provider, Encoding.GetEncoding cannot return legacy code-page encodings
            // on .NET.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            BusinessConsts.CurrentTerminalType = "android_pos";

            MainPage = new MainPage();
        }
    }
}
