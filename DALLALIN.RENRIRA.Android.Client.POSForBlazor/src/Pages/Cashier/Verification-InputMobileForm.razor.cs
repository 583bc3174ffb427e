/*
 * A cashier dialog that collects a verification code for a mobile number and compares it with an
 * expected hash. The read-only input, KeyInputComp and the number keyboard all bind to txtValue.
 * Accept runs on the button or Enter: it normalizes the text with ToDBC, hashes it with
 * Md5Utils.MD5Encrypt32 and compares the result with correctResult. A match closes the dialog and
 * raises OnAcceptClick with a TransparentEventArgs marked 验证手机号 and true. A mismatch shows an
 * error and clears the input, and the comparison happens only when both mobile and correctResult
 * are non-empty.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 验证输入手机号码
    /// </summary>
    public class InputVerificationForm : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Scope attribute added to every element so its isolated CSS applies.
        /// </summary>
        private const string CssScope = "b-hymw1p2843";

        private string? _correctResult;

        /// <summary>
        /// Current code text, written by all three input components through their ValueChanged
        /// callbacks.
        /// </summary>
        private string? txtValue;

        private BootstrapInput<string>? validateInput;

        /// <summary>
        /// Raised only on a successful match, after the dialog has closed.
        /// </summary>
        [Parameter] public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }
        [Parameter] public string? mobile { get; set; }

        /// <summary>
        /// Expected hash of the code. It is compared as an exact string with MD5Encrypt32's output,
        /// so it must be in that same form, including letter case.
        /// </summary>
        [Parameter] public string? correctResult { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "input-wrap");
            builder.AddAttribute(8, CssScope);

            builder.OpenComponent<BootstrapInput<string>>(9);
            // Read-only, so the code is entered only through the keyboard components.
            builder.AddAttribute(10, "Readonly", true);
            builder.AddAttribute(11, "IsTrim", true);
            builder.AddAttribute(12, "class", "align-content-center");
            builder.AddAttribute(13, "PlaceHolder", "请输入验证码");
            builder.AddAttribute(14, "IsAutoFocus", true);
            builder.AddAttribute(15, "Value", txtValue);
            builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => txtValue = value));
            builder.AddAttribute(17, "ValueExpression", (Expression<Func<string?>>)(() => txtValue));
            builder.AddComponentReferenceCapture(18, component => validateInput = (BootstrapInput<string>)component);
            builder.CloseComponent();
            builder.AddMarkupContent(19, "\r\n            ");

            builder.OpenComponent<KeyInputComp>(20);
            builder.AddAttribute(21, "Value", txtValue);
            builder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => txtValue = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(23, "\r\n        ");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "keyboard-wrap");
            builder.AddAttribute(26, CssScope);
            builder.OpenComponent<FloatNoKeyboardComp>(27);
            // Writes directly into txtValue with no length or digit check; the only check is the
            // hash comparison in Accept.
            builder.AddAttribute(28, "Value", txtValue);
            builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => txtValue = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(30, "\r\n    ");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "m-dialog-footer");
            builder.AddAttribute(33, CssScope);
            builder.OpenComponent<BootstrapBlazor.Components.Button>(34);
            builder.AddAttribute(35, "Text", "确认(Enter)");
            // Accept's Task is awaited by the event callback, so the dialog re-renders after
            // Accept finishes.
            builder.AddAttribute(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e => Accept()));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // CheckOnline runs when the dialog opens and again at the start of every Accept.
            CheckOnline();
            await base.OnInitializedAsync();
        }

        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// CLOSE_KEY closes without verifying; Enter runs Accept and then requests a re-render so a
        /// cleared input shows.
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(new Dictionary<string, Func<Task>>
            {
                { BusinessConsts.CLOSE_KEY, () => InvokeAsync(async () => await Close(DialogResult.Close)) },
            });

            AddEnterKey(async () =>
            {
                await Accept();
                await InvokeAsync(StateHasChanged);
            });
        }

        private async Task Accept(MemberCardNoType type = MemberCardNoType.会员编号)
        {
            try
            {
                CheckOnline();

                // Normalized by ToDBC before the empty check and before hashing, so the hash is
                // taken of the normalized text.
                string _txtValue = txtValue.ToDBC();
                if (string.IsNullOrEmpty(_txtValue))
                {
                    await AlertDialog.ShowErrorMessage("请输入信息"); return;
                }

                // When either mobile or correctResult is empty, Accept returns without comparing,
                // closing or alerting.
                if (!string.IsNullOrEmpty(correctResult) && !string.IsNullOrEmpty(mobile))
                {
                    // MD5Encrypt32 gives the 32-character form that is compared with correctResult
                    // below.
                    string _txtValueStr = Md5Utils.MD5Encrypt32(_txtValue); //转换32位Md5加密
                    if (_txtValueStr == correctResult)
                    {
                        await Close(DialogResult.Close);
                        // Closes first, then reports success with an empty string and true.
                        await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.验证手机号, string.Empty, true));
                        return;
                    }
                    await AlertDialog.ShowErrorMessage("验证码错误");
                    // Cleared so the next attempt starts from an empty field.
                    txtValue = string.Empty;
                    return;

                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown to the caller.
                LogUtil.Error(ex, "验证验证码发生异常");
            }
        }
    }
}
