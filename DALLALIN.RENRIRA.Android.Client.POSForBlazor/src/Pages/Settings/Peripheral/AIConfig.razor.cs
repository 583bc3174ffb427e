/*
 * Builds a settings page that turns an AI recognition feature on or off and shows its state. On
 * init the page reads the enabled flag from the global config cache. If the flag is on, it starts
 * the SDK once and stores the result in the nullable isActived flag. That flag and isInitError
 * decide what BuildRenderTree shows: loading or error text, the activation status with a licence
 * input, and, once activated, calibration rectangle inputs with a preview overlay plus buttons to
 * save and to clear learned data. The switch saves the flag back to config and starts the SDK when
 * it is turned on, while RectChanged keeps the rectangle's width and height in a 4:3 ratio.
 */
#pragma warning disable 1591
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.AISteelyard;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings.Peripheral
{
    public class AIConfig : BaseComponent
    {
        /// <summary>
        /// Each element gets this as a valueless attribute so scoped CSS matches it; the same value
        /// is written by hand inside the markup strings, so all copies must change together.
        /// </summary>
        private const string CssScope = "b-jcl469f8ms";

        /// <summary>
        /// Null means no SDK result has been recorded yet, so the page shows loading or error text;
        /// true or false is the value AISteelyardUtil.InitSDK returned and selects the activated or
        /// licence-entry layout.
        /// </summary>
        private bool? isActived;
        /// <summary>
        /// The rectangle values are in units of a 320 by 240 area, which the preview maps onto
        /// 20rem by 15rem by dividing by 16.
        /// </summary>
        int rectHeight = 240;
        int rectWidth = 320;
        int rectX = 0;
        int rectY = 0;
        string licenseNo = "";
        bool enabled = false;
        /// <summary>
        /// Set by the failure delegate passed to Invoke; while isActived is still null it switches
        /// the message from loading to a load error.
        /// </summary>
        bool isInitError = false;
        string cameraImage = String.Empty;

        protected override async Task OnInitializedAsync()
        {
            // A missing key falls back to false, so the SDK is not touched unless the feature was
            // saved as enabled.
            enabled = BusinessDataCache.Cache.GlobalConfigBoolValue("aiIndentifyenabled", false);
            if (enabled)
            {
                await InitSDK();
            }
            await base.OnInitializedAsync();
        }
        private async Task InitSDK()
        {
            // Once a result is stored, later calls such as toggling the switch again do nothing;
            // if the attempt leaves isActived null, the next call tries again.
            if(isActived != null)
                return ;
            // The second delegate records the failure in isInitError, which the render path shows
            // as a load error while isActived is still null.
            await Invoke(async () =>
            {
                isActived = AISteelyardUtil.InitSDK();
            }, () => Task.FromResult(isInitError = true));
            // 开关的 OnValueChanged 回调之后不会自动刷新，加载结果需主动刷新
            StateHasChanged();
        }
        private async Task ClearLearnData()
        {
            // 清除全部时回调 AlertResult，清除选中时回调带商品ID的 ConfirmResult
            AISteelyardnClearData dialog = null;
            // The dialog variable stays null until the final callback stores the shown instance,
            // so the Response handler depends on that assignment happening before the user
            // answers.
            await AlertDialog.ShowDialog<AISteelyardnClearData, DialogResult>(new DialogCompOption()
            {
                Title = "清除学习数据",
                ComponentParamters = new Dictionary<string, object>
                {
                    [nameof(AISteelyardnClearData.Response)] = new Func<AlertResult, Task>(async result =>
                    {
                        // A plain AlertResult is not a ConfirmResult, so Ids becomes null here;
                        // ConfirmResult passes the selected IDs.
                        AISteelyardUtil.ClearLearnData((result as ConfirmResult)?.Ids);
                        await AlertDialog.ShowInfoMessage("清除成功");
                        // The dialog is closed only after the data is cleared and the message is
                        // shown, and it passes the user's result through.
                        await dialog.Close(result.Result);
                    })
                }
            }, d => Task.FromResult(dialog = d));
        }
        private async Task SaveCropRect()
        {

        }
        private async Task SaveConfig()
        {
            // The value is stored as the string "1" or "0" under the group and key that
            // OnInitializedAsync reads back. It uses the enabled field as the binding has left it
            // when the switch invokes this.
            await DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.SaveConfig("aiIndentifyGroup", "aiIndentifyenabled", enabled ? "1" : "0");
            if (enabled)
                await InitSDK();
        }

        private Task RectChanged(int type)
        {
            // Decimal arithmetic keeps the ratio exact, because integer 100 / 75 would give 1. For
            // example, width 200 gives height 150, height 120 gives width 160, and width 150 gives
            // 112.5, which is truncated to 112.
            if (type == 0) //修改宽度
                rectHeight = (int)((decimal)75 / 100 * rectWidth);
            else//修改高度
                rectWidth = (int)((decimal)100 / 75 * rectHeight);
            return Task.CompletedTask;
        }
        private async Task Active()
        {

        }

        /// <summary>
        /// Sequence numbers are fixed literals that the diff uses to match frames. OpenDiv uses
        /// three numbers and AddNumberInput uses twelve, which explains the gaps, so any new frame
        /// needs an unused number in the right order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenDiv(builder, 0, "m-tabs-content");
            OpenDiv(builder, 3, "m-set-main");
            OpenDiv(builder, 6, "m-set-main-left m-set-form");
            OpenDiv(builder, 9, "m-set-form-item");
            builder.AddMarkupContent(12, "<div class=\"m-set-form-label\" b-jcl469f8ms>AI识别：</div>");
            OpenDiv(builder, 13, "m-set-form-control");
            OpenDiv(builder, 16, "m-set-form-sub-item");
            builder.OpenComponent<Switch>(19);
            builder.AddAttribute(20, "OnColor", Color.Primary);
            builder.AddAttribute(21, "ShowInnerText", true);
            builder.AddAttribute(22, "OffInnerText", "不启用");
            builder.AddAttribute(23, "OnInnerText", "启用");
            // The new value v is ignored; SaveConfig reads the enabled field instead.
            builder.AddAttribute(24, "OnValueChanged", new Func<bool, Task>(v => SaveConfig()));
            builder.AddAttribute(25, "Value", enabled);
            builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => enabled = v));
            builder.AddAttribute(27, "ValueExpression", (Expression<Func<bool>>)(() => enabled));
            builder.CloseComponent();
            builder.CloseElement();
            // Nothing below the switch renders while the feature is off, and the three open divs
            // are closed after this block in every branch.
            if (enabled)
            {
                if (!isActived.HasValue)
                {
                    OpenDiv(builder, 28, "m-set-form-sub-item");
                    if (!isInitError)
                        builder.AddMarkupContent(31, "正在加载AI模块中....");
                    else
                        builder.AddMarkupContent(32, "加载AI模块异常，请刷新重试！");
                    builder.CloseElement();
                }
                else
                {
                    OpenDiv(builder, 33, "m-set-form-sub-item");
                    builder.AddMarkupContent(36, "当前设置激活状态：");
                    builder.AddContent(37, isActived.Value ? "已激活" : "未激活");
                    builder.CloseElement();

                    OpenDiv(builder, 39, "m-set-form-sub-item");
                    builder.AddMarkupContent(42, "<label b-jcl469f8ms>激活码：</label>");
                    builder.OpenComponent<BootstrapInput<string>>(43);
                    builder.AddAttribute(44, "style", "width: 9.375rem;");
                    // The licence input becomes read-only once the SDK reports activation, and the
                    // activate button below appears only while it is not activated.
                    builder.AddAttribute(45, "IsDisabled", isActived.Value);
                    builder.AddAttribute(46, "Value", licenseNo);
                    builder.AddAttribute(47, "ValueChanged", EventCallback.Factory.Create<string>(this, v => licenseNo = v));
                    builder.AddAttribute(48, "ValueExpression", (Expression<Func<string>>)(() => licenseNo));
                    builder.CloseComponent();
                    if (!isActived.Value)
                    {
                        builder.OpenComponent<Button>(49);
                        builder.AddAttribute(50, "style", "margin-left: 0.3125rem");
                        builder.AddAttribute(51, "IsAsync", true);
                        builder.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Active)));
                        builder.AddAttribute(53, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(54, "激活")));
                        builder.CloseComponent();
                    }
                    builder.CloseElement();

                    if (isActived.Value)
                    {
                        OpenDiv(builder, 55, "m-set-form-sub-item");
                        builder.AddMarkupContent(58, "<label b-jcl469f8ms>秤盘标定：</label>");
                        OpenDiv(builder, 59, "m-form-label-width-auto");
                        builder.OpenComponent<Row>(62);
                        builder.AddAttribute(63, "ItemsPerRow", ItemsPerRow.Three);
                        builder.AddAttribute(64, "RowType", RowType.Inline);
                        builder.AddAttribute(65, "ChildContent", (RenderFragment)(b =>
                        {
                            // The X and Y inputs pass no change callback, so only width and height
                            // trigger the 4:3 adjustment. X is limited to 0–160, Y to 0–120, width
                            // to 100–320 and height to 100–240.
                            AddNumberInput(b, 66, "X坐标：", "0", "160", rectX, v => rectX = v, () => rectX, null);
                            AddNumberInput(b, 78, "Y坐标：", "0", "120", rectY, v => rectY = v, () => rectY, null);
                            AddNumberInput(b, 90, "宽度：", "100", "320", rectWidth, v => rectWidth = v, () => rectWidth, v => RectChanged(0));
                            AddNumberInput(b, 102, "高度：", "100", "240", rectHeight, v => rectHeight = v, () => rectHeight, v => RectChanged(1));
                        }));
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.CloseElement();

                        OpenDiv(builder, 116, "m-set-form-sub-item");
                        builder.OpenElement(119, "div");
                        builder.AddAttribute(120, "style", "width: 20rem; height: 15rem; position: relative");
                        builder.AddAttribute(121, CssScope);
                        builder.OpenElement(122, "div");
                        // Each value is converted to rem by dividing by 16. For example, rectX 160
                        // becomes 10rem and width 320 becomes 20rem, which fills the 20rem preview
                        // box exactly.
                        builder.AddAttribute(123, "style", "top:" + ((decimal)rectY / 16).ToString() + "rem; left:" + ((decimal)rectX / 16).ToString() + "rem; width:" + ((decimal)rectWidth / 16).ToString() + "rem; height:" + ((decimal)rectHeight / 16).ToString() + "rem; border:solid 1px #FF0000; position:absolute");
                        builder.AddAttribute(124, CssScope);
                        builder.CloseElement();
                        builder.OpenElement(126, "img");
                        builder.AddAttribute(127, "style", "width: 20rem; height: 15rem;");
                        // When no camera image is held, a placeholder image is shown under the red
                        // rectangle.
                        builder.AddAttribute(128, "src", StringExtend.IsNullOrWhiteSpace(cameraImage) ? "./images/no-product.png" : cameraImage);
                        builder.AddAttribute(129, CssScope);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            OpenDiv(builder, 131, "m-set-main-right");
            // HasValue is checked first, so the calibration and clear buttons stay hidden while
            // the SDK is loading, has failed, or is not activated.
            if (isActived.HasValue && isActived.Value)
            {
                builder.OpenComponent<Button>(134);
                builder.AddAttribute(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SaveCropRect)));
                builder.AddAttribute(136, "IsAsync", true);
                builder.AddAttribute(137, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(138, "保存标定数据")));
                builder.CloseComponent();
                builder.OpenComponent<Button>(140);
                builder.AddAttribute(141, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearLearnData)));
                builder.AddAttribute(142, "IsAsync", true);
                builder.AddAttribute(143, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(144, "清除学习数据")));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The element is left open with three sequence numbers used (sequence to sequence + 2), so
        /// every call needs a matching CloseElement later.
        /// </summary>
        private static void OpenDiv(RenderTreeBuilder builder, int sequence, string cssClass)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, CssScope);
        }

        /// <summary>
        /// This uses sequence numbers from sequence to sequence + 11, so successive calls are
        /// spaced by 12. The min and max limits are passed as strings.
        /// </summary>
        private void AddNumberInput(RenderTreeBuilder builder, int sequence, string label, string min, string max, int value, Action<int> setValue, Expression<Func<int>> valueExpression, Func<int, Task> onValueChanged)
        {
            builder.OpenComponent<BootstrapInputNumber<int>>(sequence);
            builder.AddAttribute(sequence + 1, "ShowLabel", (bool?)true);
            builder.AddAttribute(sequence + 2, "DisplayText", label);
            builder.AddAttribute(sequence + 3, "ShowButton", true);
            builder.AddAttribute(sequence + 4, "MinusIcon", "fa-solid fa-minus");
            builder.AddAttribute(sequence + 5, "PlusIcon", "fa-solid fa-plus");
            builder.AddAttribute(sequence + 6, "Min", min);
            builder.AddAttribute(sequence + 7, "Max", max);
            // When there is no callback, sequence + 8 is simply skipped; this is fine because the
            // numbers only need to stay increasing and fixed.
            if (onValueChanged != null)
                builder.AddAttribute(sequence + 8, "OnValueChanged", onValueChanged);
            builder.AddAttribute(sequence + 9, "Value", value);
            builder.AddAttribute(sequence + 10, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
            builder.AddAttribute(sequence + 11, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

    }
    #pragma warning restore 1591
}
