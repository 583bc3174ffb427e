/*
 * Renders a lock screen with a script-driven analog clock, a password field, an on-screen numeric
 * keypad and an unlock button, and lets the current worker back in only after the typed password
 * matches the worker's stored BCrypt hash. Typed text arrives by one route: keypad taps send
 * Android key events through AndroidKeyboardHelper, the focused BootstrapPassword turns them into
 * text, and its ValueChanged callback stores that text in userPassword. The unlock button calls
 * DoLogin, which reads userPassword and the static BusinessConsts.Worker and navigates to "index"
 * only on a match. The title also reads BusinessConsts, taking WorkerNo and WorkerName at render
 * time.
 */
using Android.Views;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages
{
    /// <summary>
    /// Lock screen at "/lock": the current worker re-enters a password to return to "index".
    /// </summary>
    [Layout(typeof(NormalLayout))]
    [Route("/lock")]
    public class LockerPage:BasePage
    {
        /// <summary>
        /// Holds the only copy of the typed password on this page. It stays null until the field
        /// first raises ValueChanged, and only that callback ever writes it, so a wrong entry stays
        /// in place for the user to edit.
        /// </summary>
        private string? userPassword;

        [Inject]
        BusinessDataService businessDataService { get; set; }
        
        /// <summary>
        /// Used only by DoLogin, and only after a successful hash check.
        /// </summary>
        [Inject]
        NavigationManager navigationManager { get; set; }

        /// <summary>
        /// The clock and keyboard scripts need the rendered "clock" element, so they run once, only
        /// after the first render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // On later renders only the base call below runs, so the clock and keyboard scripts
            // are set up once per page instance.
            if (firstRender)
            {
                // The "clock" argument must equal the id in the static clock markup added at
                // sequence 9; renaming either one alone leaves the script without its element.
                await JSRuntime.InvokeVoidAsync("initClock","clock");
                // The two calls are awaited in turn, so if initClock fails in script and the call
                // throws, registerKeyboardNoFocus is never reached.
                await JSRuntime.InvokeVoidAsync("registerKeyboardNoFocus");
            }

            // Runs after the first-render scripts on the first pass and on its own for every later
            // render.
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Only delegates to the base class; nothing is loaded here, which is why the title reads
        /// BusinessConsts directly while rendering.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }


        /// <summary>
        /// Unlocks only against BusinessConsts.Worker; a blank or whitespace-only password is
        /// refused before any hash check runs.
        /// </summary>
        private async Task DoLogin()
        {
            // Covers null when nothing has been typed yet, an empty string after every character
            // is deleted, and input such as "   ".
            if (string.IsNullOrWhiteSpace(userPassword))
            {
                // Returns before InvokeInLoading, so a blank entry gets an error without any
                // loading message and without a hash check.
                await AlertDialog.ShowErrorMessage("请输入密码");
                return;
            }
            // Every outcome of a non-blank attempt happens inside this callback: navigation on a
            // match, a wrong-password error, or a missing-worker error, all run while loadingMsg
            // is shown.
            await InvokeInLoading(async () =>
            {
                // The short delay gives the loading overlay time to appear before the BCrypt
                // check, which can take noticeable time, blocks.
                await Task.Delay(100);
                // With no worker or no stored hash there is nothing to compare against, so an
                // error is shown instead of unlocking.
                if (BusinessConsts.Worker != null && !string.IsNullOrEmpty(BusinessConsts.Worker.Passwd))
                {
                    // Passwd holds a BCrypt hash, so the typed text is verified against it and
                    // never compared as plain text.
                    if (SecurityUtil.VerifyBCryptEncrypt(userPassword!, BusinessConsts.Worker.Passwd!))
                    {
                        // Navigation happens only after a successful check; every failure leaves
                        // the user on this page.
                        navigationManager.NavigateTo("index", false, false);
                    }
                    else
                    {
                        // A mismatch leaves userPassword as typed, so the user can fix it with the
                        // delete key and tap unlock again.
                        await AlertDialog.ShowErrorMessage("密码错误....");
                    }
                }
                else
                {
                    // Reached when Worker is null or its Passwd is null or empty; the typed
                    // password is never checked in that case.
                    await AlertDialog.ShowErrorMessage("操作员去月球了....");
                }
            }, loadingMsg: "密码校验中，请稍候...");
        }

        /// <summary>
        /// Builds the page as one nested tree: login-page, login-content and login-main, with a
        /// left part holding the clock and a right part holding the title, the password row, the
        /// keypad and the unlock button. Blazor's diff matches frames between renders by these
        /// integer sequence numbers, so each number must stay tied to its place and they must keep
        /// rising in source order. Every OpenElement or OpenComponent needs its matching Close call
        /// in the same nesting order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The four CloseElement calls at the end close, in order, login-right, login-main,
            // login-content and this outer login-page div.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "login-page");
            __builder.AddAttribute(2, "b-fa61f2ylya");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "login-content");
            __builder.AddAttribute(5, "b-fa61f2ylya");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "login-main");
            __builder.AddAttribute(8, "b-fa61f2ylya");
            // The clock markup is static; initClock drives the hour, min and sec hands inside the
            // element whose id is "clock".
            __builder.AddMarkupContent(9, "<div class=\"login-left\" b-fa61f2ylya><div class=\"clock\" id=\"clock\" b-fa61f2ylya><div class=\"clock-pane\" b-fa61f2ylya><div class=\"num\" style=\"--i:1\" b-fa61f2ylya>1</div>\r\n                        <div class=\"num\" style=\"--i:2\" b-fa61f2ylya>2</div>\r\n                        <div class=\"num\" style=\"--i:3\" b-fa61f2ylya>3</div>\r\n                        <div class=\"num\" style=\"--i:4\" b-fa61f2ylya>4</div>\r\n                        <div class=\"num\" style=\"--i:5\" b-fa61f2ylya>5</div>\r\n                        <div class=\"num\" style=\"--i:6\" b-fa61f2ylya>6</div>\r\n                        <div class=\"num\" style=\"--i:7\" b-fa61f2ylya>7</div>\r\n                        <div class=\"num\" style=\"--i:8\" b-fa61f2ylya>8</div>\r\n                        <div class=\"num\" style=\"--i:9\" b-fa61f2ylya>9</div>\r\n                        <div class=\"num\" style=\"--i:10\" b-fa61f2ylya>10</div>\r\n                        <div class=\"num\" style=\"--i:11\" b-fa61f2ylya>11</div>\r\n                        <div class=\"num\" style=\"--i:12\" b-fa61f2ylya>12</div></div>\r\n                    <div class=\"hour\" b-fa61f2ylya></div>\r\n                    <div class=\"min\" b-fa61f2ylya></div>\r\n                    <div class=\"sec\" b-fa61f2ylya></div></div></div>\r\n            ");
            // Stays open until the four closing calls at the end, after the title, the input row,
            // the keypad and the button have been added.
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "login-right");
            __builder.AddAttribute(12, "b-fa61f2ylya");
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "title");
            __builder.AddAttribute(15, "b-fa61f2ylya");
            // The static text before and after the worker label makes the title read as the
            // cashier's number-name followed by the unlock word.
            __builder.AddMarkupContent(16, "\r\n                    收银员 ");
            // Shows the worker from BusinessConsts; if both values are null the title shows only
            // "-".
            __builder.AddContent(17, BusinessConsts.WorkerNo + "-" + BusinessConsts.WorkerName);
            __builder.AddMarkupContent(18, " 解锁\r\n                ");
            __builder.CloseElement();
            __builder.AddMarkupContent(19, "\r\n                ");
            // The input row holds a static icon image and the password component, and closes right
            // after the component.
            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "class", "login-input-row");
            __builder.AddAttribute(22, "b-fa61f2ylya");
            __builder.AddMarkupContent(23, "<img src=\"images/login/password.png\" b-fa61f2ylya>\r\n                    ");
            // The on-screen keys do not set userPassword directly; they send key events, which
            // reach this input through its own ValueChanged binding.
            __builder.OpenComponent<BootstrapPassword>(24);
            __builder.AddAttribute(25, "Class", "login-input");
            __builder.AddAttribute(26, "PlaceHolder", "请输入登录密码");
            // The label is hidden, so the placeholder is the only on-screen prompt in the field.
            __builder.AddAttribute(27, "ShowLabel", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool?>(new bool?(false)));
            // Value, ValueChanged and ValueExpression together form a two-way binding to
            // userPassword: Value feeds the current text in, ValueChanged carries edits back, and
            // ValueExpression names the bound field.
            __builder.AddAttribute(28, "Value", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(this.userPassword));
            // The callback is created with this page as receiver, so Blazor re-renders the page
            // after each assignment and Value then carries the new text back into the field.
            __builder.AddAttribute(29, "ValueChanged", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object)this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => userPassword = __value, userPassword))));
            __builder.AddAttribute(30, "ValueExpression", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<string?>>>((global::System.Linq.Expressions.Expression<global::System.Func<string?>>)(() => userPassword)));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(31, "\r\n                ");
            __builder.OpenElement(32, "div");
            // Holds twelve keys in source order: 7 8 9, 4 5 6, 1 2 3, then delete, 0 and enter;
            // each key's Keycode matches its label except the last, which sends Tab.
            __builder.AddAttribute(33, "class", "keyborard");
            __builder.AddAttribute(34, "b-fa61f2ylya");
            __builder.OpenElement(35, "div");
            // Each key sends an Android key event to the focused view rather than changing
            // userPassword, so the password field must keep focus.
            __builder.AddAttribute<MouseEventArgs>(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                // Each digit handler only awaits SetKey with the matching Keycode and returns;
                // nothing on this page changes until the field reports its new value.
                await AndroidKeyboardHelper.SetKey(Keycode.Num7);
                return;
            }));
            __builder.AddAttribute(37, "b-fa61f2ylya");
            __builder.AddContent(38, "7");
            __builder.CloseElement();
            __builder.AddMarkupContent(39, "\r\n                    ");
            __builder.OpenElement(40, "div");
            __builder.AddAttribute<MouseEventArgs>(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                await AndroidKeyboardHelper.SetKey(Keycode.Num8);
                return;
            }));
            __builder.AddAttribute(42, "b-fa61f2ylya");
            __builder.AddContent(43, "8");
            __builder.CloseElement();
            __builder.AddMarkupContent(44, "\r\n                    ");
            __builder.OpenElement(45, "div");
            __builder.AddAttribute<MouseEventArgs>(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                await AndroidKeyboardHelper.SetKey(Keycode.Num9);
                return;
            }));
            __builder.AddAttribute(47, "b-fa61f2ylya");
            __builder.AddContent(48, "9");
            __builder.CloseElement();
            __builder.AddMarkupContent(49, "\r\n                    ");
            __builder.OpenElement(50, "div");
            __builder.AddAttribute<MouseEventArgs>(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                await AndroidKeyboardHelper.SetKey(Keycode.Num4);
                return;
            }));
            __builder.AddAttribute(52, "b-fa61f2ylya");
            __builder.AddContent(53, "4");
            __builder.CloseElement();
            __builder.AddMarkupContent(54, "\r\n                    ");
            __builder.OpenElement(55, "div");
            __builder.AddAttribute<MouseEventArgs>(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                await AndroidKeyboardHelper.SetKey(Keycode.Num5);
                return;
            }));
            __builder.AddAttribute(57, "b-fa61f2ylya");
            __builder.AddContent(58, "5");
            __builder.CloseElement();
            __builder.AddMarkupContent(59, "\r\n                    ");
            __builder.OpenElement(60, "div");
            __builder.AddAttribute<MouseEventArgs>(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                await AndroidKeyboardHelper.SetKey(Keycode.Num6);
                return;
            }));
            __builder.AddAttribute(62, "b-fa61f2ylya");
            __builder.AddContent(63, "6");
            __builder.CloseElement();
            __builder.AddMarkupContent(64, "\r\n                    ");
            __builder.OpenElement(65, "div");
            __builder.AddAttribute<MouseEventArgs>(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                await AndroidKeyboardHelper.SetKey(Keycode.Num1);
                return;
            }));
            __builder.AddAttribute(67, "b-fa61f2ylya");
            __builder.AddContent(68, "1");
            __builder.CloseElement();
            __builder.AddMarkupContent(69, "\r\n                    ");
            __builder.OpenElement(70, "div");
            __builder.AddAttribute<MouseEventArgs>(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                await AndroidKeyboardHelper.SetKey(Keycode.Num2);
                return;
            }));
            __builder.AddAttribute(72, "b-fa61f2ylya");
            __builder.AddContent(73, "2");
            __builder.CloseElement();
            __builder.AddMarkupContent(74, "\r\n                    ");
            __builder.OpenElement(75, "div");
            __builder.AddAttribute<MouseEventArgs>(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                await AndroidKeyboardHelper.SetKey(Keycode.Num3);
                return;
            }));
            __builder.AddAttribute(77, "b-fa61f2ylya");
            __builder.AddContent(78, "3");
            __builder.CloseElement();
            __builder.AddMarkupContent(79, "\r\n                    ");
            __builder.OpenElement(80, "div");
            // Only the two non-digit keys, delete and enter, carry the key-primary class.
            __builder.AddAttribute(81, "class", "key-primary");
            __builder.AddAttribute<MouseEventArgs>(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                // Del removes the character before the cursor in the focused field.
                await AndroidKeyboardHelper.SetKey(Keycode.Del);
                return;
            }));
            __builder.AddAttribute(83, "b-fa61f2ylya");
            __builder.AddMarkupContent(84, "退格");
            __builder.CloseElement();
            __builder.AddMarkupContent(85, "\r\n                    ");
            __builder.OpenElement(86, "div");
            __builder.AddAttribute<MouseEventArgs>(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                await AndroidKeyboardHelper.SetKey(Keycode.Num0);
                return;
            }));
            __builder.AddAttribute(88, "b-fa61f2ylya");
            __builder.AddContent(89, "0");
            __builder.CloseElement();
            __builder.AddMarkupContent(90, "\r\n                    ");
            __builder.OpenElement(91, "div");
            __builder.AddAttribute(92, "class", "key-primary");
            __builder.AddAttribute<MouseEventArgs>(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object)this, async () =>
            {
                // The key labelled enter sends Tab, which moves focus on and does not call
                // DoLogin; unlocking happens only through the button below.
                await AndroidKeyboardHelper.SetKey(Keycode.Tab);
                return;
            }));
            __builder.AddAttribute(94, "b-fa61f2ylya");
            __builder.AddMarkupContent(95, "回车");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(96, "\r\n                ");
            // The unlock button is the only element on the page that calls DoLogin.
            __builder.OpenComponent<global::BootstrapBlazor.Components.Button>(97);
            __builder.AddAttribute(98, "Class", "locker-btn");
            // With IsAsync the button is disabled while DoLogin runs, so repeated taps do not
            // start another check.
            __builder.AddAttribute(99, "IsAsync", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            // DoLogin is wrapped as a Func<Task>, so the callback awaits the whole check,
            // including the loading phase, before the click counts as finished.
            __builder.AddAttribute(100, "OnClick", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>((object)this, new Func<Task>(this.DoLogin))));
            // The button's label is its own render fragment with a separate builder, but its
            // sequence number still continues the page's numbering.
            __builder.AddAttribute(101, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddMarkupContent(102, "解锁");
            }));
            __builder.CloseComponent();
            // Closes login-right, opened before the title; the three closes after it end
            // login-main, login-content and login-page.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
