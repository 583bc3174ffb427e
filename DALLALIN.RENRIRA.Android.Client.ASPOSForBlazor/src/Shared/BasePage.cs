/*
 * Page base that clears this page's key callbacks on init, so each page registers its own.
 */
namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared
{



    public class BasePage: BaseComponent
    {
        protected override void OnInitialized()
        {
            //每个页面自行注册
            KeyService.ClearAllRegisterKeyInputCallback(this);
            base.OnInitialized();
        }
    }
}
