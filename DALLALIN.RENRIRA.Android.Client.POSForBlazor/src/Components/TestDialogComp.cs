/*
 * Test dialog that displays a running instance count and can either close itself or open another
 * copy of itself. Each click on the first button takes the next size from a static list shared by
 * all instances. It then opens a nested TestDialogComp through AlertDialog with that size and a
 * title built from the current count.
 */
#pragma warning disable CS1591
#pragma warning disable ASP0006

using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    /// <summary>
    /// 测试对话框
    /// </summary>
    public class TestDialogComp : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Static, so the count is shared by every instance and never reset; each
        /// OnInitializedAsync adds one.
        /// </summary>
        private static int index = 0;
        /// <summary>
        /// Sizes are consumed and never put back. After four nested dialogs the list is empty, and
        /// FirstOrDefault returns the default Size value.
        /// </summary>
        private static List<Size> sizes = new List<Size>() { Size.Large, Size.Medium, Size.Small, Size.ExtraSmall };

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddContent(1, (object)index);
            __builder.CloseElement();
            __builder.AddMarkupContent(2, "\r\n");
            __builder.OpenComponent<Button>(3);
            __builder.AddAttribute(4, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Func<Task>(OnClick)));
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.AddMarkupContent(6, "弹框");
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(7, "\r\n");
            __builder.OpenComponent<Button>(8);
            __builder.AddAttribute(9, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, async () =>
            {
                await Close(DialogResult.Close);
            }));
            __builder.AddAttribute(10, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.AddMarkupContent(11, "关闭");
            }));
            __builder.CloseComponent();
        }



        protected override Task OnInitializedAsync()
        {
            index++;
            return base.OnInitializedAsync();
        }

        private async Task OnClick()
        {
            await Invoke(async () =>
            {
                var size = sizes.FirstOrDefault();
                sizes.Remove(size);
                // The title uses the count from before the new dialog initializes: from a dialog
                // showing 1, the child is titled 弹框1 and itself shows 2.
                await AlertDialog.ShowDialog<TestDialogComp, DialogResult>(new DialogCompOption
                {
                    Title = $"弹框{index}",
                    Size = size
                });
            });
        }
    }
}
