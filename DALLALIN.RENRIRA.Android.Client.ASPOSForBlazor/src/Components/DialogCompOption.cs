/*
 * Holds the settings for one BootstrapBlazor dialog and turns part of them into a parameter
 * dictionary through ToAttributes. Callers fill the properties, then pass that dictionary on to
 * render the dialog. The callbacks, the task source and several flags stay on this object and are
 * not copied into the dictionary.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components
{
    public class DialogCompOption
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; } = string.Empty;

        public string Class { get; set; } = string.Empty;

        /// <summary>
        /// 尺寸
        /// </summary>
        public Size Size { get; set; } = Size.ExtraExtraLarge;

        /// <summary>
        /// 是否显示标题栏
        /// </summary>
        public bool ShowHeader { get; set; } = true;

        /// <summary>
        /// 是否显示右上角关闭按钮
        /// </summary>
        public bool ShowHeaderCloseButton { get; set; } = true;

        public int ZIndex { get; set; }

        /// <summary>
        /// 按 Esc 关闭 Dialog
        /// </summary>
        public bool IsKeyboard { get; set; }

        /// <summary>
        /// 默认 true 显示 Backdrop, 需要配合 IsModal 才有效, IsModal 为 false 时该参数无效
        /// 指定值 false 时不显示
        /// </summary>
        public bool IsBackdrop { get; set; }

        /// <summary>
        /// A public field, not a property. Each option object gets its own TaskCompletionSource,
        /// and a TaskCompletionSource can complete only once.
        /// </summary>
        public TaskCompletionSource<bool> ShowTask = new TaskCompletionSource<bool>();

        /// <summary>
        /// 显示后回调
        /// </summary>
        public Func<Task>? OnShownAsync { get; set; }

        /// <summary>
        /// 关闭回调
        /// </summary>
        public Func<Task>? OnCloseAsync { get; set; }

        public Dictionary<string, object>? ComponentParamters { get; set; }

        public RenderFragment? BodyTemplate { get; set; }

        public RenderFragment? HeaderToolbarTemplate { get; set; }

        /// <summary>
        /// Only Class, Title, Size, ShowHeader and the two templates come from the properties.
        /// Centering, footer, maximize button, header close button and full-screen size are fixed
        /// values. Setting ShowHeaderCloseButton, ZIndex, IsKeyboard or IsBackdrop therefore does
        /// not change the dictionary, and a null template is passed through as a null value.
        /// </summary>
        public Dictionary<string, object> ToAttributes()
        {
            var dict = new Dictionary<string, object>
            {
                {"Class", this.Class },          
                {"Title", this.Title },
                {"Size", this.Size },
                {"IsCentered", true },
                {"ShowHeader", this.ShowHeader },
                {"ShowFooter", false },
                {"ShowMaximizeButton", false },
                {"ShowHeaderCloseButton", false },
                {"FullScreenSize", FullScreenSize.None },
                {"BodyTemplate",this.BodyTemplate },

                {"HeaderToolbarTemplate",this.HeaderToolbarTemplate }
            };

            return dict;
        }
    }
}
