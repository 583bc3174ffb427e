/*
 * Collects an authorizing worker's credentials in a dialog and, if that worker holds the requested
 * permission, closes the dialog with their permission model. Input comes from two text boxes or
 * from an on-screen numeric keyboard, and the Value property sends keyboard input to whichever box
 * last took focus. Submit runs spl, which first calls CheckParam to validate the input and, for a
 * four-part QR authorization code, fill authCodeList. spl then finds the worker from that list or
 * by local login and checks the permission against the expected discount rate and free amount. A
 * failed code check clears the worker number and the parsed list.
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;

public class AuthDialogComp : BaseDialog<AuthVModel>
{
    /// <summary>
    /// Module recorded in the business log when authorization succeeds.
    /// </summary>
    [Parameter]
    public ModuleKeyCode KeyCode { get; set; }

    [Parameter]
    public string PermissionCode { get; set; }

    /// <summary>
    /// Passed to CheckPermission and also logged as Amount; the value -1 is logged as 0.
    /// </summary>
    [Parameter]
    public decimal ExpectDiscountRate { get; set; }

    [Parameter]
    public decimal ExpectFreeAmount { get; set; }

    /// <summary>
    /// Parts of a scanned QR authorization code, in order: tenant id, worker number, password,
    /// timestamp. Each CheckParam call rebuilds the list, and ThrowError empties it.
    /// </summary>
    private readonly List<string> authCodeList = new List<string>();

    private string workerNo;
    private string password;

    private bool showPasswordKeyboard;   // 显示密码键盘
    BootstrapInput<string> txtPwd;

    /// <summary>
    /// Target of the on-screen keyboard: reads and writes the password while the password box has
    /// focus, otherwise the worker number.
    /// </summary>
    private string Value
    {
        get
        {
            if (showPasswordKeyboard)
            {
                return password;
            }
            return workerNo;
        }
        set
        {
            if (showPasswordKeyboard)
            {
                password = value;
            }
            else
            {
                workerNo = value;
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "dialog-main m-form-label-width-auto");
        builder.OpenComponent<Row>(4);
        builder.AddAttribute(5, "RowType", RowType.Inline);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildInputs);
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "keyboard-wrap");
        builder.OpenComponent<IntNoKeyboardComp>(9);
        // The keyboard edits whichever field Value points to, so its changes appear in the focused
        // input on the next render.
        builder.AddAttribute(10, "Value", this.Value);
        builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { this.Value = value; }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "m-dialog-footer");

        builder.OpenComponent<Button>(14);
        builder.AddAttribute(15, "Color", Color.Primary);
        builder.AddAttribute(16, "IsAsync", true);
        builder.AddAttribute(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.Submit)));
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(19, "授权(Enter)")));
        builder.CloseComponent();

        builder.OpenComponent<Button>(20);
        builder.AddAttribute(21, "Color", Color.Secondary);
        // Cancel closes with null, so the caller receives no permission model.
        builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.Close(null)));
        builder.AddAttribute(23, "IsAsync", true);
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddContent(25, "取消")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildInputs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BootstrapInput<string>>(0);
        builder.AddAttribute(1, "ShowLabel", true);
        builder.AddAttribute(2, "DisplayText", "工号：");
        builder.AddAttribute(3, "PlaceHolder", "请输入工号/授权码");
        // Focusing either input switches which field the on-screen keyboard fills.
        builder.AddAttribute(4, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFouceForWorkerNo));
        builder.AddAttribute(5, "IsAutoFocus", true);
        builder.AddAttribute(6, "Value", this.workerNo);
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { this.workerNo = value; }));
        builder.AddAttribute(8, "ValueExpression", (Expression<Func<string>>)(() => this.workerNo));
        builder.CloseComponent();

        builder.OpenComponent<BootstrapInput<string>>(9);
        builder.AddAttribute(10, "ShowLabel", true);
        builder.AddAttribute(11, "DisplayText", "密码：");
        builder.AddAttribute(12, "PlaceHolder", "请输入密码");
        builder.AddAttribute(13, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFouceForPassword));
        builder.AddAttribute(14, "type", "password");
        builder.AddAttribute(15, "Value", this.password);
        builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { this.password = value; }));
        builder.AddAttribute(17, "ValueExpression", (Expression<Func<string>>)(() => this.password));
        // Kept so spl can move focus to the password box before validating.
        builder.AddComponentReferenceCapture(18, component => this.txtPwd = (BootstrapInput<string>)component);
        builder.CloseComponent();
    }

    public async override Task Submit()
    {
        await base.Invoke(spl);
    }

    /// <summary>
    /// Validates on the calling thread, so an exception from CheckParam stops the method before the
    /// lookup and permission check start on a thread-pool task.
    /// </summary>
    private async Task spl()
    {
        if (txtPwd != null)
        {
            await txtPwd.FocusAsync();
        }
        CheckParam();
        await Task.Run(async () =>
        {
            Worker authUser = null;
            // Four parsed parts mean a QR code was scanned into the worker number box. The box is
            // cleared, and the worker is found in the cache by the code's worker number, which
            // CheckParam has already verified.
            if (authCodeList.Any() && authCodeList.Count == 4)
            {
                this.workerNo = string.Empty;
                authUser = BusinessDataCache.Cache.Workers.Find(x => x.No == this.authCodeList[1]);
            }
            else
            {
                // Manual entry: CheckParam has already required both the worker number and the
                // password to be non-blank.
                authUser = WorkerBusiness.Instance.LocalLogin(this.workerNo.Trim(), this.password.Trim());
            }

            //读取登录老板权限
            var vModel = WorkerBusiness.Instance.GetPermission(authUser);
            string msg = null;
            // msg carries the reason shown to the user when the check fails.
            bool success = WorkerBusiness.Instance.CheckPermission(this.PermissionCode, vModel, this.ExpectDiscountRate, this.ExpectFreeAmount, out msg);
            if (success)
            {
                string authLog = string.Format("门店:{0},操作由[{1}]授权", BusinessConsts.StoreName, vModel.Worker.No);
                this.WriteBizLog(new LogVModel()
                {
                    Action = LogAction.核对,
                    Module = this.KeyCode,
                    LogInfo = authLog,
                    AuthNo = authUser.No,
                    Amount = this.ExpectDiscountRate == -1 ? 0 : this.ExpectDiscountRate
                });
                // Closing with vModel hands the authorizing worker's permissions back to the
                // caller.
                await base.Close(vModel);
            }
            else
            {
                await this.AlertDialog.ShowErrorMessage(msg);
            }
        });
    }

    private void ThrowError(bool error, string msg)
    {
        if (error)
        {
            // Clearing the worker number and code list before raising the message means a failed
            // scan leaves no stale code for the next Submit.
            workerNo = string.Empty;
            authCodeList.Clear();
            ThrowMsgExIF(true, msg);
        }
    }

    private void CheckParam()
    {
        ThrowMsgExIF(workerNo.IsNullOrWhiteSpace(), "工号不能为空");
        authCodeList.Clear();

        // 结构 主店编=XXX&员工号=XXX&登录密码=XXX&时间戳=XXX
        string[] str = workerNo.Split('&');

        // Exactly four '&'-separated parts are read as a QR code; anything else is a plain worker
        // number that also needs a password. For example, 'a=T1&b=007&c=pw&d=ts' yields T1, 007,
        // pw, ts.
        if (str.Length == 4)
        {
            for (int i = 0; i < str.Length; i++)
            {
                // Only the text after the first '=' is kept, so 'b=x=y' yields 'x'. A part with no
                // '=' fails with the parse error.
                string[] authCode = str[i].Split('=');
                ThrowError(authCode.Length < 2, "解析授权码错误...");
                authCodeList.Add(authCode[1]);
            }

            // 二维码授权码
            if (authCodeList.Any() && authCodeList.Count == 4)
            {
                string no = authCodeList[1];
                Worker authUser = BusinessDataCache.Cache.Workers.Find(x => x.No == no);
                DateTime authDate = DateTimeUtil.ToDateTime(authCodeList[3]);

                // The code must come from the tenant of the currently logged-in worker, name a
                // worker in this store's cache and carry that worker's password.
                ThrowError(authCodeList[0] != BusinessConsts.Worker.TenantId, "商编不能授权当前登录账户...");
                ThrowError(authUser == null, "当前门店不存在该用户...");
                ThrowError(authUser.Passwd != authCodeList[2], "密码错误...");
                // A code stays valid for 60 seconds (1000 × 60 ms) after its timestamp. For
                // example, a code stamped 61 seconds ago is rejected.
                ThrowError((DateTime.Now - authDate).TotalMilliseconds > 1000 * 60, "授权码已过期，请刷新二维码重试...");
            }
        }
        else
        {
            // A worker number that happens to contain exactly three '&' takes the code branch
            // instead and is never checked for a password.
            ThrowMsgExIF(password.IsNullOrWhiteSpace(), "密码不能为空");
        }
    }

    /// <summary>
    /// The focus handlers only flip the keyboard target; the next render passes the other field to
    /// the keyboard.
    /// </summary>
    private async Task OnFouceForPassword()
    {
        this.showPasswordKeyboard = true;
        await Task.CompletedTask;
    }

    private async Task OnFouceForWorkerNo()
    {
        this.showPasswordKeyboard = false;
        await Task.CompletedTask;
    }
}
