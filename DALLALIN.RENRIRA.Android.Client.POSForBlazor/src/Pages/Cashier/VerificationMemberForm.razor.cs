/*
 * Shows a dialog where the cashier types a member's password and then checks it against the member
 * given in MemberId. The masked text box is read-only, so input arrives only through the two
 * key-input components. All three components share one ValueChanged callback, so every input path
 * writes the same txtValue field that Accept reads. Accept runs from the Enter key or the confirm
 * button. On success it closes the dialog and then raises OnAcceptClick with a CheckMember action.
 * Any exception clears the input and shows a failure message instead.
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

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

/// <summary>
/// 校验会员密码组件
/// </summary>
public class VerificationMemberForm : BaseDialog<DialogResult>
{
    /// <summary>
    /// 样式隔离属性
    /// </summary>
    const string CssScope = "b-95a5nv2ayo";

    /// <summary>
    /// 确认按钮回调方法
    /// </summary>
    [Parameter]
    public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

    /// <summary>
    /// 会员编码
    /// </summary>
    [Parameter]
    public string MemberId { get; set; }

    /// <summary>
    /// 是否启用快捷键
    /// </summary>
    protected override bool EnabledShortcutKey => true;

    /// <summary>
    /// Binds the close key to dismiss the dialog with DialogResult.No, and binds Enter to the same
    /// Accept call that the confirm button uses.
    /// </summary>
    protected override void RegisterShortcutKey()
    {
        AddShortcutKey(new()
        {
            { BusinessConsts.CLOSE_KEY, () => InvokeAsync(async () =>
            {
                await Close(DialogResult.No);
            }) }
        });

        AddEnterKey(async () =>
        {
            await Accept();
        });
    }


    /// <summary>
    /// 输入值
    /// </summary>
    string txtValue;

    /// <summary>
    /// 页面布局
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // One callback instance goes to every input component, so any keypress path updates
        // txtValue, and the next render pushes the new value back to all three.
        var txtValueChanged = EventCallback.Factory.Create<string>(this, value => txtValue = value);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");
        // CssScope is added as a valueless attribute on each element so that this component's
        // scoped styles match it.
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "dialog-main");
        builder.AddAttribute(5, CssScope);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "input-wrap");
        builder.AddAttribute(8, CssScope);

        builder.OpenComponent<BootstrapInput<string>>(9);
        builder.AddAttribute(10, "Class", "m-bargain-input");
        // Readonly means the text box never takes typed input itself; characters reach txtValue
        // only through KeyInputComp or FloatNoKeyboardComp below.
        builder.AddAttribute(11, "Readonly", true);
        builder.AddAttribute(12, "IsTrim", true);
        builder.AddAttribute(13, "type", "password");
        builder.AddAttribute(14, "PlaceHolder", "请输入会员密码");
        builder.AddAttribute(15, "IsAutoFocus", true);
        builder.AddAttribute(16, "Value", txtValue);
        builder.AddAttribute(17, "ValueChanged", txtValueChanged);
        builder.AddAttribute(18, "ValueExpression", (Expression<Func<string>>)(() => txtValue));
        builder.CloseComponent();

        builder.AddMarkupContent(19, "\r\n            ");

        builder.OpenComponent<KeyInputComp>(20);
        builder.AddAttribute(21, "Value", txtValue);
        builder.AddAttribute(22, "ValueChanged", txtValueChanged);
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(23, "\r\n        ");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "keyboard-wrap");
        builder.AddAttribute(26, CssScope);

        builder.OpenComponent<FloatNoKeyboardComp>(27);
        builder.AddAttribute(28, "Value", txtValue);
        builder.AddAttribute(29, "ValueChanged", txtValueChanged);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(30, "\r\n    ");

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "m-dialog-footer");
        builder.AddAttribute(33, CssScope);

        builder.OpenComponent<Button>(34);
        builder.AddAttribute(35, "Text", "确认(Enter)");
        // The click handler and the Enter shortcut both end in Accept, so the two paths behave the
        // same.
        builder.AddAttribute(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e => Accept()));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }


    /// <summary>
    /// 确认校验密码
    /// </summary>
    async Task Accept()
    {
        try
        {
            // CheckOnline runs inside the try, so anything it throws is reported as a password
            // failure like every other exception here.
            CheckOnline();

            // The value is passed through ToDBC before the empty check, so the encrypted string is
            // the converted text, not the raw input.
            var password = txtValue.ToDBC();
            if (string.IsNullOrEmpty(password))
            {
                await AlertDialog.ShowErrorMessage("请输入会员密码");
                return;
            }

            // With no MemberId, a non-empty password falls through without closing the dialog or
            // raising the callback.
            if (!string.IsNullOrEmpty(MemberId))
            {
                var encryptedStr = DesUtils.EncryptString(password);
                // No result is read from this call; it counts as success only by returning, so a
                // rejected password has to surface as an exception to reach the catch.
                await MemberBusiness.Instance.MemberVerificationPassword(MemberId, encryptedStr);

                // The dialog closes before OnAcceptClick fires, so the parent handles the
                // CheckMember action after this dialog is gone.
                await Close(DialogResult.No);

                await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.CheckMember, "", true));
            }
        }
        catch (Exception ex)
        {
            // Clearing txtValue empties all three bound inputs on the next render, so the cashier
            // starts the password again from blank.
            txtValue = "";
            await AlertDialog.ShowErrorMessage("会员密码校验失败");
            LogUtil.Error(ex, "验证会员密码发生异常");
        }
    }
}
