/*
 * Renders a dialog listing shopping-bag products. Tapping a bag item closes the dialog with that
 * product, and the corner button closes it without one. The rows come from the BagProducts
 * parameter set by the caller, and each row's click is bound to its own item during rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Dialogs
{
    public class BagDialog:BaseDialog<ProductExt>
    {
        /// <summary>
        /// Added as a bare attribute to every element this code opens, and written by hand into
        /// each literal markup string, so the component's scoped styles match everything it
        /// renders.
        /// </summary>
        private const string CssScope = "b-adaw56b295";
        /// <summary>
        /// 商品数据
        /// </summary>
        [Parameter]
        public List<ProductExt> BagProducts { get; set; }

        private async Task AddBagProduct(ProductExt product)
        {
            // A null product is ignored and the dialog stays open.
            if (product != null)
            {
                await Close(product);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-container");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "close-btn");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<img src=\"images/close_icon.png\" b-adaw56b295>");
            builder.CloseElement();
            builder.AddMarkupContent(8, "<div class=\"dialog-header\" b-adaw56b295>添加购物袋</div>");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "dialog-main");
            builder.AddAttribute(11, CssScope);
            // When BagProducts is null or empty, the main area renders with no rows.
            if (!BagProducts.IsNullOrEmpty())
            {
                foreach (var product in BagProducts)
                {
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "bag-item");
                    // The foreach variable is new on each pass, so every row's handler passes its
                    // own product rather than the last one in the list.
                    builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await AddBagProduct(product)));
                    builder.AddAttribute(15, CssScope);
                    builder.AddMarkupContent(16, "<img class=\"icon\" src=\"images/gwd_icon.png\" b-adaw56b295>");
                    builder.OpenElement(17, "span");
                    builder.AddAttribute(18, "class", "name");
                    builder.AddAttribute(19, CssScope);
                    // The name is read through the Product type. The price after the yen sign is
                    // SalePrice in its default text form.
                    builder.AddContent(20, ((Product)product).Name);
                    builder.CloseElement();
                    builder.OpenElement(21, "span");
                    builder.AddAttribute(22, "class", "price");
                    builder.AddAttribute(23, CssScope);
                    builder.AddMarkupContent(24, "¥");
                    builder.AddContent(25, product.SalePrice);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
