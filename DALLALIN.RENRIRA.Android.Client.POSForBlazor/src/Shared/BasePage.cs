/*
 * Base for pages. Initialization clears shortcut keys and key-input callbacks held for this page,
 * then opens a shortcut scope and calls RegisterShortcutKey only if a subclass overrides
 * EnabledShortcutKey, which is false by default.
 */
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared
{
    public class BasePage : BaseComponent
    {
        protected override void OnInitialized()
        {
            KeyService.ClearShortcutKey(this);
            KeyService.ClearAllRegisterKeyInputCallback(this);
            if (EnabledShortcutKey)
            {
                KeyService.OpenShortcutKey(this);
                RegisterShortcutKey();
            }
            
            base.OnInitialized();
        }

        protected virtual void RegisterShortcutKey()
        {
        }
        protected virtual bool EnabledShortcutKey => false;
    }
}
