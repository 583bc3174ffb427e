/*
 * Turns batches of key events delivered through KeyService into edits of a bound string value for
 * an input component. OnInitialized registers a callback that moves each batch onto the renderer
 * and runs OnKeyInput. OnKeyInput may first clear the value when text is selected, then appends
 * printable keys and applies backspace and clear. It finishes by raising ValueChanged and, when
 * the batch ends with Enter, OnEnter. Dispose removes the registration, so the component keeps
 * receiving keys until it is disposed.
 */
using Android.Views;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    public class KeyInputComp : BaseComponent, IDisposable
    {
        [Parameter]
        public int Length { get; set; } = 0;

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public bool Disable { get; set; }

        [Parameter]
        public bool CheckRangeText { get; set; }

        [Parameter]
        public EventCallback OnEnter { get; set; }

        /// <summary>
        /// Returns true only when CheckRangeText is set, Value is not empty and the JavaScript
        /// function getSelectionText reports selected text. The caller then treats the incoming
        /// keys as replacing the whole value.
        /// </summary>
        private async Task<bool> IsSelectAll()
        {
            if (CheckRangeText)
            {
                if (!string.IsNullOrEmpty(Value))
                {
                    var selectionString = await JSRuntime.InvokeAsync<string>("getSelectionText");

                    if (!selectionString.IsNullOrEmpty())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void OnInitialized()
        {
            KeyService.RegisterKeyInputCallback(this, keys => InvokeAsync(async () => await OnKeyInput(keys)));

            base.OnInitialized();
        }

        private async Task OnKeyInput(List<InputKey> keys)
        {
            if (await IsSelectAll())
            {
                Value = string.Empty;
                await ValueChanged.InvokeAsync(Value);
            }

            foreach (InputKey key in keys)
            {
                if (!key.IsFunctionKey)
                {
                    // With Length 3 and Value "12", the keys "3" and "4" give "123", and the "4"
                    // is dropped. A Length of 0 means no limit. A null Value passes this check
                    // because the lifted comparison is false.
                    if (Length > 0 && Value?.Length >= Length)
                    {
                        continue;
                    }

                    if (key.Value == "." && Disable)
                    {
                        continue;
                    }

                    // A dot cannot start the value, so "." on an empty or null Value is ignored.
                    if (string.IsNullOrEmpty(Value) && key.Value == ".")
                    {
                        continue;
                    }

                    Value += key.Value;
                }
                else
                {
                    if (key.Code == Keycode.Back || key.Code == Keycode.Del)
                    {   //退格，或删除所选
                        if (!string.IsNullOrEmpty(Value))
                        {
                            Value = Value[..^1];
                        }
                    }
                    else if (key.Code == Keycode.Clear)
                    {   //清空
                        Value = string.Empty;
                    }
                }
            }

            await InvokeAsync(async () =>
            {
                await ValueChanged.InvokeAsync(Value);

                // Only the batch's last key is checked, so OnEnter fires after ValueChanged has
                // delivered the final value.
                if (keys.LastOrDefault()?.Code == Keycode.Enter)
                {
                    await OnEnter.InvokeAsync();
                }
            });
        }

        public void Dispose()
        {
            KeyService.UnRegisterKeyInputCallback(this);
            GC.SuppressFinalize(this);
        }
    }
}
