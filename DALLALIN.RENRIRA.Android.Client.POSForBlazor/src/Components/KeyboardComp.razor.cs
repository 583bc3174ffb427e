/*
 * Renders an on-screen keyboard for an Android Blazor page and turns key taps into calls on
 * AndroidKeyboardHelper or the injected ScanKeyManager. On each render, BuildRenderTree picks one
 * of four layouts from CurrentKeyboardType and gets a fresh list of KeyItem values from a
 * Build*Keys method. Each KeyItem is then written out as a div, with its tap handler attached.
 * Layout switch keys only change CurrentKeyboardType, and the next render shows the new layout.
 * Visibility is driven by IsOpened, and a script is set up against the keyboard's container id
 * once, on the first render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    public class KeyboardComp : BaseComponent
    {
        #region 属性

        [Inject]
        private ScanKeyManager scanKeyManager { get; set; }

        public bool IsOpened
        {
            get => _isOpened;
            // Every assignment re-renders, even when the value is unchanged.
            set
            {
                _isOpened = value;

                StateHasChanged();
            }
        }

        /// <summary>
        /// 当前虚拟盘状态
        /// </summary>
        private KeyboardType CurrentKeyboardType { get; set; } = KeyboardType.下小写;

        #endregion 属性

        #region 字段

        /// <summary>
        /// 样式隔离作用域标识
        /// </summary>
        private const string ScopeId = "b-1qpy9x15el";

        /// <summary>
        /// 大小写切换图标
        /// </summary>
        private const string ShiftIcon = "<i class=\"fa-solid fa-arrow-up\" " + ScopeId + "></i>";

        private bool _isOpened;

        #endregion 字段

        #region 方法

        /// <summary>
        /// The JS setup runs only on the first render, because the container div with id m-keyboard
        /// is always emitted (hidden via display:none rather than removed), so it already exists
        /// when initVirtualKeyboard is called. The extra StateHasChanged queues one more render
        /// after the script call finishes.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("initVirtualKeyboard", new object[] { "m-keyboard" });

                await InvokeAsync(StateHasChanged);
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "keyboard-wrap");
            builder.AddAttribute(2, "id", "m-keyboard");
            builder.AddAttribute(3, "style", "display: " + (IsOpened ? "block" : "none") + ";");
            // This overload adds the scope identifier as a bare attribute, so the scoped CSS rules
            // match this element; every element built below gets the same attribute.
            builder.AddAttribute(4, ScopeId);

            string innerClass;
            List<KeyItem> keys;
            // The enum names and layouts do not line up one-to-one: 下小写 (the initial state)
            // renders the uppercase keys, and 上大写 has no case of its own, so it falls to default
            // and renders the lowercase keys. For example, tapping shift on the uppercase layout
            // sets 上大写, and the next render shows lowercase.
            switch (CurrentKeyboardType)
            {
                case KeyboardType.下小写:
                    innerClass = "keyboard-inner keyboard-upper";
                    keys = BuildUpperKeys();
                    break;
                case KeyboardType.数字:
                    innerClass = "keyboard-inner keyboard-num";
                    keys = BuildNumberKeys();
                    break;
                case KeyboardType.符号:
                    innerClass = "keyboard-inner keyboard-symbol";
                    keys = BuildSymbolKeys();
                    break;
                default:
                    innerClass = "keyboard-inner keyboard-lower";
                    keys = BuildLowerKeys();
                    break;
            }

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", innerClass);
            builder.AddAttribute(7, ScopeId);

            // Sequence numbers are fixed per source position, not per key, so the diff matches
            // keys by their index in the list. A whitespace markup node goes only between keys, so
            // n keys produce n-1 separators.
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                {
                    builder.AddMarkupContent(8, "\r\n            ");
                }

                KeyItem key = keys[i];
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", key.CssClass);
                if (key.OnClick != null)
                {
                    // The callback is created with this component as receiver, so it goes through
                    // the component's event handling. That handling is what makes a SwitchKey's
                    // change to CurrentKeyboardType appear on screen, since SwitchKey never calls
                    // StateHasChanged itself.
                    builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, key.OnClick));
                }
                builder.AddAttribute(12, ScopeId);
                // Only keys built with isMarkup true, such as the shift key holding ShiftIcon, are
                // inserted as raw HTML; all other key labels are added as encoded text.
                if (key.IsMarkup)
                {
                    builder.AddMarkupContent(13, key.Text);
                }
                else
                {
                    builder.AddContent(14, key.Text);
                }
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 大写字母键盘
        /// </summary>
        private List<KeyItem> BuildUpperKeys()
        {
            // Keys come out in grid order, with the span classes shaping the rows. This layout has
            // 34 items, and its shift key sets 上大写, which switches to the lowercase layout.
            var keys = new List<KeyItem>();
            keys.AddRange(TextKeys("QWERTYUIOP"));
            keys.Add(CodeKey("key column-span-2", "退格", Keycode.Del));
            keys.Add(SwitchKey("key key-down", ShiftIcon, KeyboardType.上大写, true));
            keys.AddRange(TextKeys("ASDFGHJKL."));
            keys.Add(CodeKey("key row-span-2 key-primary", "回车", Keycode.Enter));
            keys.Add(SwitchKey("key", "123", KeyboardType.数字));
            keys.Add(SwitchKey("key", "符", KeyboardType.符号));
            keys.AddRange(TextKeys("ZXCVBNM"));
            keys.Add(CodeKey("key", "空格", Keycode.Space));
            keys.Add(TextKey("?"));
            return keys;
        }

        /// <summary>
        /// 数字键盘
        /// </summary>
        private List<KeyItem> BuildNumberKeys()
        {
            var keys = new List<KeyItem>();
            keys.AddRange(TextKeys("-\\:;()"));
            keys.Add(CodeKey("key", "1", Keycode.Num1));
            keys.Add(CodeKey("key", "2", Keycode.Num2));
            keys.Add(CodeKey("key", "3", Keycode.Num3));
            keys.Add(CodeKey("key column-span-2", "退格", Keycode.Del));
            keys.Add(SwitchKey("key", "ABC", KeyboardType.上大写));
            keys.AddRange(TextKeys("$&@\"'"));
            keys.Add(CodeKey("key", "4", Keycode.Num4));
            keys.Add(CodeKey("key", "5", Keycode.Num5));
            keys.Add(CodeKey("key", "6", Keycode.Num6));
            keys.Add(CodeKey("key", "0", Keycode.Num0));
            keys.Add(CodeKey("key row-span-2 key-primary", "回车", Keycode.Enter));
            // This 123 key has no handler, so no onclick is emitted; it only marks the current
            // layout with key-down.
            keys.Add(new KeyItem("key  key-down", "123", null));
            keys.Add(SwitchKey("key", "符", KeyboardType.符号));
            keys.AddRange(TextKeys(".,?!"));
            keys.Add(CodeKey("key", "7", Keycode.Num7));
            keys.Add(CodeKey("key", "8", Keycode.Num8));
            keys.Add(CodeKey("key", "9", Keycode.Num9));
            keys.Add(CodeKey("key", "空格", Keycode.Space));
            return keys;
        }

        /// <summary>
        /// 符号键盘
        /// </summary>
        private List<KeyItem> BuildSymbolKeys()
        {
            var keys = new List<KeyItem>();
            keys.AddRange(TextKeys("[]{}#%^*+="));
            keys.Add(CodeKey("key key-primary", "退格", Keycode.Del));
            keys.Add(SwitchKey("key", "ABC", KeyboardType.上大写));
            keys.AddRange(TextKeys("_'|~<>"));
            // These currency symbols are sent to scanKeyManager through ScanKey instead of being
            // typed through AndroidKeyboardHelper.
            keys.AddRange("€£￥·".Select(c => ScanKey(c.ToString())));
            keys.Add(SwitchKey("key", "123", KeyboardType.数字));
            // Tapping 符 here sets the state it is already in; it only re-renders the same layout.
            keys.Add(SwitchKey("key  key-down", "符", KeyboardType.符号));
            keys.AddRange(TextKeys(".,?!/:;"));
            keys.Add(CodeKey("key column-span-2", "空格", Keycode.Space));
            return keys;
        }

        /// <summary>
        /// 小写字母键盘
        /// </summary>
        private List<KeyItem> BuildLowerKeys()
        {
            var keys = new List<KeyItem>();
            keys.AddRange(TextKeys("qwertyuiop"));
            keys.Add(CodeKey("key column-span-2", "退格", Keycode.Del));
            // Setting 下小写 here switches to the uppercase layout, so shift toggles between the two
            // letter layouts.
            keys.Add(SwitchKey("key", ShiftIcon, KeyboardType.下小写, true));
            keys.AddRange(TextKeys("asdfghjkl."));
            keys.Add(CodeKey("key row-span-2 key-primary", "回车", Keycode.Enter));
            keys.Add(SwitchKey("key", "123", KeyboardType.数字));
            keys.Add(SwitchKey("key", "符", KeyboardType.符号));
            keys.AddRange(TextKeys("zxcvbnm"));
            keys.Add(CodeKey("key", "空格", Keycode.Space));
            keys.Add(TextKey("?"));
            return keys;
        }

        /// <summary>
        /// 输入文本的按键
        /// </summary>
        private KeyItem TextKey(string text)
        {
            // The lambda captures this key's own text, so each key sends its own string when
            // tapped.
            return new KeyItem("key", text, async () => await AndroidKeyboardHelper.SetString(text));
        }

        private IEnumerable<KeyItem> TextKeys(string chars)
        {
            // Select is lazy, but every caller passes the result straight to AddRange, which
            // creates one key per character at that point.
            return chars.Select(c => TextKey(c.ToString()));
        }

        /// <summary>
        /// 发送键码的按键
        /// </summary>
        private KeyItem CodeKey(string cssClass, string text, Keycode code)
        {
            return new KeyItem(cssClass, text, async () => await AndroidKeyboardHelper.SetKey(code));
        }

        /// <summary>
        /// 切换键盘状态的按键
        /// </summary>
        private KeyItem SwitchKey(string cssClass, string text, KeyboardType type, bool isMarkup = false)
        {
            // The handler only records the target layout. The list is rebuilt on each render, so
            // the new keys appear on the next pass.
            return new KeyItem(cssClass, text, () =>
            {
                CurrentKeyboardType = type;
                return Task.CompletedTask;
            }, isMarkup);
        }

        /// <summary>
        /// 交给扫描按键处理的按键
        /// </summary>
        private KeyItem ScanKey(string text)
        {
            return new KeyItem("key", text, () =>
            {
                // The text goes to AnalysisKeyEvent instead of being typed through
                // AndroidKeyboardHelper.
                scanKeyManager.AnalysisKeyEvent(text);
                return Task.CompletedTask;
            });
        }

        #endregion 方法

        #region 内部类

        /// <summary>
        /// An immutable description of one key. A null OnClick means the rendered div gets no click
        /// handler, and IsMarkup chooses between raw HTML and encoded text for Text.
        /// </summary>
        private sealed class KeyItem
        {
            public KeyItem(string cssClass, string text, Func<Task> onClick, bool isMarkup = false)
            {
                CssClass = cssClass;
                Text = text;
                OnClick = onClick;
                IsMarkup = isMarkup;
            }

            public string CssClass { get; }

            public string Text { get; }

            public Func<Task> OnClick { get; }

            public bool IsMarkup { get; }
        }

        #endregion 内部类
    }
}
