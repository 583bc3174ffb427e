/*
 * Shows the current sales assistant's number and name and lets the cashier cancel the assistant,
 * replace them, or just close. The cancel and replace paths, by button or by shortcut key, run
 * OnAccept or OnReplace, which raise OnAcceptClick with a TransparentAction of SetNullSalesman or
 * ReplaceSalesman and then close the dialog. The parent handler decides what each action actually
 * does. Closing by button, CLOSE_KEY or Enter raises nothing. The displayed fields are copied from
 * Sales once, in OnInitializedAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using Color = BootstrapBlazor.Components.Color;
using Button = BootstrapBlazor.Components.Button;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public class SalesDetailInfoDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 导购对象
        /// </summary>
        [Parameter]
        public Worker Sales { get; set; }
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// Rendered in the body. They keep DEFAULT_EMPTY_CHAR when Sales is null, and because they
        /// are set only in OnInitializedAsync they do not follow a Sales parameter changed after
        /// first initialization.
        /// </summary>
        private string salesNo = BusinessConsts.DEFAULT_EMPTY_CHAR;
        private string salesName = BusinessConsts.DEFAULT_EMPTY_CHAR;

        /// <summary>
        /// Used both as the cancel button's label and as its shortcut key in RegisterShortcutKey,
        /// so changing it here updates both.
        /// </summary>
        private string cancelKey = "c";

        /// <summary>
        /// Sequence numbers are fixed literals that continue through the nested fragments, so
        /// Blazor's diffing can match elements across renders. Keep them unique and constant when
        /// editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main");
            builder.OpenComponent<Row>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenElement(6, "div");
                rowBuilder.AddContent(7, "导购工号：");
                rowBuilder.AddContent(8, salesNo);
                rowBuilder.CloseElement();
                rowBuilder.OpenElement(9, "div");
                rowBuilder.AddContent(10, "导购姓名：");
                rowBuilder.AddContent(11, salesName);
                rowBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-dialog-footer");

            builder.OpenComponent<Button>(14);
            builder.AddAttribute(15, "Color", Color.Warning);
            // Each button's label shows the same key that RegisterShortcutKey binds to that
            // button's action.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAccept));
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(18, "取消导购(");
                buttonBuilder.AddContent(19, cancelKey);
                buttonBuilder.AddContent(20, ")");
            }));
            builder.CloseComponent();

            builder.OpenComponent<Button>(21);
            builder.AddAttribute(22, "Color", Color.Primary);
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReplace));
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(25, "更换导购(");
                buttonBuilder.AddContent(26, BusinessConsts.RESTORY_KEY);
                buttonBuilder.AddContent(27, ")");
            }));
            builder.CloseComponent();

            builder.OpenComponent<Button>(28);
            builder.AddAttribute(29, "Color", Color.Secondary);
            // Closing here raises no OnAcceptClick, so the parent sees no change to the salesman.
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => { await Close(); }));
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(32, "关闭(");
                buttonBuilder.AddContent(33, BusinessConsts.CLOSE_KEY);
                buttonBuilder.AddContent(34, ")");
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 是否启用快捷键
        /// </summary>
        protected override bool EnabledShortcutKey => true;
        /// <summary>
        /// Each handler goes through InvokeAsync so the work runs on the component's dispatcher.
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(
                new Dictionary<string, Func<Task>>
                {
                    {
                        BusinessConsts.CLOSE_KEY,
                        () => InvokeAsync(async () => { await Close(); })
                    },
                    {
                        BusinessConsts.RESTORY_KEY,
                        () => InvokeAsync(async () => { await OnReplace(); })
                    },
                    {cancelKey,
                        () => InvokeAsync(async () =>
                        {
                            await OnAccept();
                        })
                    }
                });
            // Enter only closes; it neither cancels nor replaces the salesman.
            AddEnterKey(async () =>
            {
                await Close();
            });
        }

        protected override async Task OnInitializedAsync()
        {
            // Without a Sales object the method returns at once, leaving both fields at
            // DEFAULT_EMPTY_CHAR.
            if (null == Sales)
            {
                return;
            }
            salesNo = Sales.No;
            salesName = Sales.Name;
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// Awaits the parent's handler before closing, so SetNullSalesman is processed while the
        /// dialog is still open. Both further event arguments are null.
        /// </summary>
        private async Task OnAccept()
        {
            await OnAcceptClick.InvokeAsync(new(TransparentAction.SetNullSalesman, null, null));
            await Close();
        }

        /// <summary>
        /// Same order as OnAccept but with ReplaceSalesman. Choosing the new salesman is left to
        /// the OnAcceptClick handler.
        /// </summary>
        private async Task OnReplace()
        {
            await OnAcceptClick.InvokeAsync(new(TransparentAction.ReplaceSalesman, null, null));
            await Close();
        }
    }
}
