/*
 * Dialog that collects a mobile number from an on-screen keypad and returns it as its string
 * result. A read-only text box, a key input and a number keyboard all write through the Mobile
 * property; the last two are given a length of 11. That property drops non-numeric values and
 * clears on empty. A sales setting read at initialisation can freeze the property so that no input
 * changes it. Confirm validates the number before closing with it, and Cancel closes with an empty
 * string.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System.Linq.Expressions;
using Button = BootstrapBlazor.Components.Button;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;

public class MobileAuthDialogComp : BaseDialog<string>
{
    private string mobile;
    private bool disabledKeyboardWhenPrintMember;
    /// <summary>
    /// Setter rules: while the freeze flag is set, every assignment is ignored. Otherwise an empty
    /// value clears the number, a value passing IsNumber replaces it, and any other value leaves
    /// the previous number in place; for example, "138a" keeps whatever was there before.
    /// </summary>
    private string Mobile
    {
        get => mobile;
        set
        {
            if (disabledKeyboardWhenPrintMember is false)
            {
                if (value.IsNullOrEmpty() is false)
                {
                    if (value.IsNumber())
                    {
                        mobile = value;
                    }
                }
                else
                {
                    mobile = string.Empty;
                }
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "dialog-main");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "inpnt-wrap");
        builder.OpenComponent<BootstrapInput<string>>(6);
        builder.AddAttribute(7, "Readonly", true);
        builder.AddAttribute(8, "PlaceHolder", "请输入手机号");
        builder.AddAttribute(9, "Value", Mobile);
        // The three inputs share this one property, so a digit typed on any of them shows up in
        // the other two on the next render.
        builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Mobile = value; }));
        builder.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => Mobile));
        builder.CloseComponent();
        builder.OpenComponent<KeyInputComp>(12);
        builder.AddAttribute(13, "Length", 11);
        builder.AddAttribute(14, "Value", Mobile);
        builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Mobile = value; }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "keyboard-wrap");
        builder.OpenComponent<IntNoKeyboardComp>(18);
        builder.AddAttribute(19, "Length", 11);
        builder.AddAttribute(20, "Value", Mobile);
        builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Mobile = value; }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "m-dialog-footer");
        builder.OpenComponent<Button>(24);
        builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddAttribute(26, "Text", "确定(Enter)");
        builder.CloseComponent();
        builder.OpenComponent<Button>(27);
        // An empty string is the cancel result the caller receives.
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Close(string.Empty)));
        builder.AddAttribute(29, "Text", "取消");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // A missing setting counts as "0", so the freeze is on only when the stored value is
        // exactly "1".
        disabledKeyboardWhenPrintMember = (BusinessDataCache.Cache.GetLineSalesSetting("disabled_keyboard_when_print_member") ?? "0") == "1";
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Checks for an empty number first and then the mobile format, so an empty entry gets the
    /// empty-number message. After both checks it closes with the number as the result.
    /// </summary>
    public override async Task Submit()
    {
        await base.Invoke(async () =>
        {
            ThrowMsgExIF(mobile.IsNullOrEmpty(), "手机号码不能为空");
            ThrowMsgExIF(mobile.IsMobilePhone() is false, "手机号码不正确");
            await Close(mobile);
        });
    }
}
