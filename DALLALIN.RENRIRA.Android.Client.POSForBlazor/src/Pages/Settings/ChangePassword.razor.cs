/*
 * Renders a dialog for changing the worker's password. The left side holds three password inputs
 * and the right side holds an on-screen numeric keypad, with Save and Cancel buttons in the
 * footer. Keypad taps never touch the bound values; each one sends an Android key code through
 * AndroidKeyboardHelper.SetKey, and registerKeyboardNoFocus is invoked once after the first
 * render. Typed values come back into the three properties through ValueChanged callbacks. The
 * captured component references let save-time validation focus the field at fault, and a save that
 * passes validation calls WorkerBusiness.Instance.UpdateWorkerPassword, then closes the dialog.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using Button = BootstrapBlazor.Components.Button;
using Color = BootstrapBlazor.Components.Color;
using Size = BootstrapBlazor.Components.Size;
using Keycode = global::Android.Views.Keycode;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    public class ChangePassword : BaseDialog<DialogResult>
    {
        /// <summary>
        /// This attribute-only marker is added to every element so that scoped CSS rules apply to
        /// it. The same marker is repeated by hand inside the inline markup strings, so the two
        /// must stay identical.
        /// </summary>
        private const string CssScope = "b-en6qawn8ql";

        /// <summary>
        /// Keys are laid out as rows 7-8-9, 4-5-6 and 1-2-3, then 0. Label is the visible text and
        /// Key is the Android code sent on tap, so adding an entry adds a working button with no
        /// other change.
        /// </summary>
        private static readonly (string Label, Keycode Key)[] DigitKeys =
        {
            ("7", Keycode.Num7), ("8", Keycode.Num8), ("9", Keycode.Num9),
            ("4", Keycode.Num4), ("5", Keycode.Num5), ("6", Keycode.Num6),
            ("1", Keycode.Num1), ("2", Keycode.Num2), ("3", Keycode.Num3),
            ("0", Keycode.Num0),
        };

        /// <summary>
        /// This raw SVG is emitted through AddMarkupContent for the backspace key and carries the
        /// scope marker so scoped styles reach it.
        /// </summary>
        private const string BackspaceIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1rem\" height=\"1rem\" fill=\"currentColor\" class=\"bi bi-backspace-fill\" viewBox=\"0 0 16 16\" b-en6qawn8ql><path d=\"M15.683 3a2 2 0 0 0-2-2h-7.08a2 2 0 0 0-1.519.698L.241 7.35a1 1 0 0 0 0 1.302l4.843 5.65A2 2 0 0 0 6.603 15h7.08a2 2 0 0 0 2-2V3zM5.829 5.854a.5.5 0 1 1 .707-.708l2.147 2.147 2.146-2.147a.5.5 0 1 1 .707.708L9.39 8l2.146 2.146a.5.5 0 0 1-.707.708L8.683 8.707l-2.147 2.147a.5.5 0 0 1-.707-.708L7.976 8 5.829 5.854z\" b-en6qawn8ql></path></svg>";

        /// <summary>
        /// The two new-password properties are declared non-nullable but start null until typed,
        /// and their setters in BuildPasswordInputs pass the value through with the null-forgiving
        /// operator.
        /// </summary>
        private string? oldPassword { get; set; }
        private string newPassword { get; set; }
        private string newPassword1 { get; set; }

        /// <summary>
        /// These references are filled by reference capture after rendering, so they are null
        /// before the first render and are dereferenced with the null-forgiving operator only in
        /// OnButtonSaveClick.
        /// </summary>
        BootstrapPassword? _oldPassword;
        BootstrapPassword? _newPassword;
        BootstrapPassword? _newPassword1;

        /// <summary>
        /// Each call site has a fixed sequence number so the diff can match frames across renders;
        /// the numbers must stay constant and increasing within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");
            builder.AddAttribute(5, CssScope);
            builder.OpenComponent<Row>(6);
            builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.One);
            // Passing the body as a separate RenderFragment gives BuildMainContent its own
            // sequence numbering starting from 0.
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildMainContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-dialog-footer");
            builder.AddAttribute(12, CssScope);

            builder.OpenComponent<Button>(13);
            builder.AddAttribute(14, "Color", Color.Primary);
            // Only Save sets IsAsync, because its handler awaits a remote update.
            builder.AddAttribute(15, "IsAsync", true);
            builder.AddAttribute(16, "Size", Size.Large);
            builder.AddAttribute(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonSaveClick));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "保存")));
            builder.CloseComponent();
            builder.AddMarkupContent(19, "\r\n");

            builder.OpenComponent<Button>(20);
            builder.AddAttribute(21, "Color", Color.Secondary);
            builder.AddAttribute(22, "Size", Size.Large);
            builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelClick));
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "取消")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildMainContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-left");
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<Row>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildPasswordInputs);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(5, "\r\n");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "dialog-main-right");
            builder.AddAttribute(8, CssScope);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "keyborard");
            builder.AddAttribute(11, CssScope);

            // Every keypad button reuses sequences 12 to 16. Blazor then matches buttons by
            // position, which holds because DigitKeys never changes.
            foreach (var (label, key) in DigitKeys)
            {
                builder.OpenElement(12, "span");
                // The foreach variable is new on each pass, so each lambda sends its own button's
                // key code rather than the last one.
                builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await AndroidKeyboardHelper.SetKey(key)));
                builder.AddAttribute(14, CssScope);
                builder.AddContent(15, label);
                builder.CloseElement();
                builder.AddMarkupContent(16, "\r\n");
            }

            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await AndroidKeyboardHelper.SetKey(Keycode.Del)));
            builder.AddAttribute(19, CssScope);
            builder.AddMarkupContent(20, BackspaceIcon);
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n");

            builder.OpenElement(22, "span");
            builder.AddAttribute(23, "style", "font-size: 1rem");
            // Although labelled 回车, this key sends Keycode.Tab, not an Enter key code.
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await AndroidKeyboardHelper.SetKey(Keycode.Tab)));
            builder.AddAttribute(25, CssScope);
            builder.AddMarkupContent(26, "回车");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildPasswordInputs(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"shop-name\" b-en6qawn8ql>这里需要取数据 后面完善</div>\r\n");
            // Each input receives its current value, a setter for ValueChanged, an expression for
            // validation binding, and a callback that stores the component reference.
            AddPasswordInput(builder, 1, "原密码", oldPassword, value => oldPassword = value, () => oldPassword, component => _oldPassword = component);
            builder.AddMarkupContent(2, "\r\n");
            AddPasswordInput(builder, 3, "新密码", newPassword, value => newPassword = value!, () => newPassword, component => _newPassword = component);
            builder.AddMarkupContent(4, "\r\n");
            AddPasswordInput(builder, 5, "密码确认", newPassword1, value => newPassword1 = value!, () => newPassword1, component => _newPassword1 = component);
        }

        private void AddPasswordInput(RenderTreeBuilder builder, int sequence, string placeholder, string? value,
            Action<string?> setValue, Expression<Func<string?>> valueExpression, Action<BootstrapPassword> capture)
        {
            // The region gives each call its own sequence space, so all three inputs can use 0 to
            // 5 inside without clashing; the outer numbers 1, 3 and 5 keep them apart.
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapPassword>(0);
            builder.AddAttribute(1, "Placeholder", placeholder);
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string?>(this, setValue));
            builder.AddAttribute(4, "ValueExpression", valueExpression);
            builder.AddComponentReferenceCapture(5, component => capture((BootstrapPassword)component));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Checks run in a fixed order: online, old password present, new password present, new
        /// differs from old, confirmation present, then confirmation equals new. The first failure
        /// shows a message and returns, and an empty field also gets focus. For example, old "1234"
        /// and new "1234" stop at the fourth check, before the confirmation is even read.
        /// </summary>
        async Task OnButtonSaveClick()
        {
            if (!BusinessConsts.Online)
            {
                await AlertDialog.ShowErrorMessage("未联网，无法操作");
                return;
            }


            if (string.IsNullOrEmpty(oldPassword))
            {
                await AlertDialog.ShowErrorMessage("请输入原密码");
                await this._oldPassword!.FocusAsync();
                return;
            }
            if (string.IsNullOrEmpty(newPassword))
            {
                await AlertDialog.ShowErrorMessage("请输入新密码");
                await this._newPassword!.FocusAsync();

                return;
            }
            // Equals compares ordinally and is case-sensitive. oldPassword cannot be null here
            // because the empty check above already returned.
            if (oldPassword.Equals(newPassword))
            {
                await AlertDialog.ShowErrorMessage("新密码不能和原密码相同");

                return;
            }
            if (string.IsNullOrEmpty(newPassword1))
            {
                await AlertDialog.ShowErrorMessage("请输入新密码确认");
                await this._newPassword1!.FocusAsync();

                return;
            }
            if (!newPassword1.Equals(newPassword))
            {
                await AlertDialog.ShowErrorMessage("新密码和密码确认不一致");

                return;
            }

            // The success message and Close sit inside the try as well, so an exception from them
            // is also shown as error text. On any exception the dialog stays open with its inputs
            // intact.
            try
            {
                await WorkerBusiness.Instance.UpdateWorkerPassword(oldPassword, newPassword);
                await AlertDialog.ShowInfoMessage("密码修改成功");
                await Close(DialogResult.Close);

            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage(ex.Message);

            }
          

        }
        async Task OnCancelClick()
        {
            await Close(DialogResult.Close);
        }

        /// <summary>
        /// The JavaScript hook is registered only on the first render, and the base call keeps the
        /// dialog's own after-render work.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("registerKeyboardNoFocus");
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        [Inject]
        private BusinessDataService businessDataService { get; set; } = null!;
       
        /// <summary>
        /// These are alternative attribute sets for a visibility icon, one hidden and one shown,
        /// where the shown set adds a colour style.
        /// </summary>
        private Dictionary<string, object?> hideAttributes = new Dictionary<string, object?>()
        {
            { "Type", "eye-invisible" },
            { "Style", ""},

        };
        private Dictionary<string, object?> showAttributes = new Dictionary<string, object?>()
        {
            { "Type", "eye" },
            { "Style", "color: #1890ff"},
        };
        private Dictionary<string, object?> attributes = new Dictionary<string, object?>()
        {
            { "Class", "custom-password-icon" },
            { "Type", "eye-invisible" }, // 修改为关闭状态
            { "Theme", "outline" },
        };

    }
}
