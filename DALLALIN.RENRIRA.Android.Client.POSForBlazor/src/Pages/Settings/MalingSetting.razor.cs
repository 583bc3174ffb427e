/*
 * Renders a settings page for rounding off sale amounts, with one section for whole-bill rounding
 * and one for per-item rounding, and saves the choices. OnInitializedAsync copies the current
 * flags and rule names from BusinessDataCache.Cache into private fields. BuildRenderTree and its
 * helpers bind radio lists and a checkbox to those fields, so each user choice writes straight
 * back to a field and re-renders the page. A section's rule list appears only while its switch
 * field equals "1". The Save button passes all the fields to SettingBusiness.Instance.SaveMLConfig
 * and then shows a message.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    [Route("/setting-maling")]
    public class MalingSetting : BaseComponent
    {
        /// <summary>
        /// Added as a bare attribute to every element built here, so scoped CSS rules that select
        /// on this attribute reach the page's markup.
        /// </summary>
        private const string CssScope = "b-fc0cc0wwv3";

        [Inject]
        private BusinessDataService BusinessDataService { get; set; }

        /// <summary>
        /// Kept as "1" or "0" strings rather than bools because the RadioList&lt;string&gt; in
        /// BuildSwitch binds string values; BuildMain and Save test for "1".
        /// </summary>
        private string enableBillML;
        private string enableProductML;

        /// <summary>
        /// Text and Value are the same label, so the rule name that is stored and read back is that
        /// label string itself; Description shows one sample amount before and after the rule.
        /// </summary>
        private List<MLItem> billMLItems = new List<MLItem>() {

             new MLItem(){
                Text="四舍五入到元",
                Value="四舍五入到元",
                Description="例:18.10->18.00",
            },
            new MLItem(){
                Text="向下抹零到元",
                Value="向下抹零到元",
                Description="例:18.80->18.00",
            },
             new MLItem(){
                Text="向上抹零到元",
                Value="向上抹零到元",
                Description="例:18.10->19.00",
            },
             new MLItem(){
                Text="四舍五入到角",
                Value="四舍五入到角",
                Description="例:18.18->18.20",
            },
             new MLItem(){
                Text="向下抹零到角",
                Value="向下抹零到角",
                Description="例:18.12->18.10",
            },
             new MLItem(){
                Text="向上抹零到角",
                Value="向上抹零到角",
                Description="例:18.12->18.20",
            },
             new MLItem(){
                Text="向下抹零到5角",
                Value="向下抹零到5角",
                Description="例:18.80->18.50",
            },
             new MLItem(){
                Text="向上抹零到5角",
                Value="向上抹零到5角",
                Description="例:18.80->19.00",
            },
             new MLItem(){
                Text="向下抹零到5元",
                Value="向下抹零到5元",
                Description="例:18.80->15.00",
            },
             new MLItem(){
                Text="向下抹零到10元",
                Value="向下抹零到10元",
                Description="例:18.80->10.00",
            },
             new MLItem(){
                Text="向下抹零到100元",
                Value="向下抹零到100元",
                Description="例:118.80->100.00",
            },

        };
        private List<MLItem> productMLItems = new List<MLItem>() {
            new MLItem(){
                Text="四舍五入到元",
                Value="四舍五入到元",
                Description="例:18.10->18.00",
            },
            new MLItem(){
                Text="向下抹零到元",
                Value="向下抹零到元",
                Description="例:18.80->18.00",
            },
             new MLItem(){
                Text="向上抹零到元",
                Value="向上抹零到元",
                Description="例:18.10->19.00",
            },
             new MLItem(){
                Text="四舍五入到角",
                Value="四舍五入到角",
                Description="例:18.18->18.20",
            },
             new MLItem(){
                Text="向下抹零到角",
                Value="向下抹零到角",
                Description="例:18.12->18.10",
            },
             new MLItem(){
                Text="向上抹零到角",
                Value="向上抹零到角",
                Description="例:18.12->18.20",
            },
             new MLItem(){
                Text="向下抹零到5角",
                Value="向下抹零到5角",
                Description="例:18.80->18.50",
            },
             new MLItem(){
                Text="向上抹零到5角",
                Value="向上抹零到5角",
                Description="例:18.80->19.00",
            },
             new MLItem(){
                Text="向下抹零到5元",
                Value="向下抹零到5元",
                Description="例:18.80->15.00",
            },
             new MLItem(){
                Text="向下抹零到10元",
                Value="向下抹零到10元",
                Description="例:18.80->10.00",
            },
             new MLItem(){
                Text="向下抹零到100元",
                Value="向下抹零到100元",
                Description="例:118.80->100.00",
            },

        };

        /// <summary>
        /// Holds the Value of the chosen MLItem, or null if none has been loaded or picked.
        /// </summary>
        private string billMLType;
        private string productMLType;
        bool cart_show_single_maling;
        bool pay_real_amount_except_cash;

        /// <summary>
        /// The page is a Layout whose Header fragment is a back link to "setting-index" and whose
        /// Main fragment is BuildMain.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(0);
                header.AddAttribute(1, "Url", "setting-index");
                header.AddAttribute(2, "Title", "抹零参数设置");
                header.CloseComponent();
            }));
            builder.AddAttribute(2, "Main", (RenderFragment)BuildMain);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each helper but OpenDiv opens its own region, so its internal sequence numbers restart at
        /// 0 without clashing with the numbers used here.
        /// </summary>
        private void BuildMain(RenderTreeBuilder builder)
        {
            OpenDiv(builder, 0, "m-set-main");
            OpenDiv(builder, 1, "m-set-main-left m-set-form");

            // 整单抹零
            OpenDiv(builder, 2, "m-set-form-item");
            AddLabel(builder, 3, "整单抹零设置");
            OpenDiv(builder, 4, "m-set-form-control");
            OpenDiv(builder, 5, "m-set-form-sub-item");
            builder.OpenRegion(6);
            // The setter and expression lambdas let the switch write the user's pick back into
            // enableBillML; the next render reads the new value.
            BuildSwitch(builder, enableBillML, value => enableBillML = value, () => enableBillML);
            builder.CloseRegion();
            builder.CloseElement();
            // The rule list and checkbox are left out of the tree while the switch is off, but
            // their fields keep their values and Save still sends them.
            if (enableBillML == "1")
            {
                OpenDiv(builder, 7, "m-set-form-sub-item");
                builder.OpenRegion(8);
                BuildRuleList(builder, billMLItems, null, billMLType, value => billMLType = value, () => billMLType);
                builder.CloseRegion();
                builder.CloseElement();

                OpenDiv(builder, 9, "m-set-form-sub-item");
                // Value, ValueChanged and ValueExpression together give two-way binding to
                // pay_real_amount_except_cash.
                builder.OpenComponent<Checkbox<bool>>(10);
                builder.AddAttribute(11, "DisplayText", "结账时，以下支付方式为实款实收：微信、支付宝、储值卡、银行卡、扫码付、积分付款");
                builder.AddAttribute(12, "ShowAfterLabel", true);
                builder.AddAttribute(13, "Value", pay_real_amount_except_cash);
                builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => pay_real_amount_except_cash = value));
                builder.AddAttribute(15, "ValueExpression", (Expression<Func<bool>>)(() => pay_real_amount_except_cash));
                builder.CloseComponent();
                builder.CloseElement();
            }
            // These two closes end the "m-set-form-control" and "m-set-form-item" divs opened at
            // 174 and 172.
            builder.CloseElement();
            builder.CloseElement();

            // 单品抹零
            OpenDiv(builder, 16, "m-set-form-item");
            AddLabel(builder, 17, "单品抹零设置");
            OpenDiv(builder, 18, "m-set-form-control");
            OpenDiv(builder, 19, "m-set-form-sub-item");
            builder.OpenRegion(20);
            BuildSwitch(builder, enableProductML, value => enableProductML = value, () => enableProductML);
            builder.CloseRegion();
            builder.CloseElement();
            if (enableProductML == "1")
            {
                OpenDiv(builder, 21, "m-set-form-sub-item");
                builder.OpenRegion(22);
                // Unlike the bill list at 184, this call passes an inline style that adds a top
                // margin.
                BuildRuleList(builder, billMLItems, "margin-top: 0.625rem", productMLType, value => productMLType = value, () => productMLType);
                builder.CloseRegion();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Closes the left-hand form column opened at 169, before the right-hand column with
            // the save button begins.
            builder.CloseElement();

            OpenDiv(builder, 23, "m-set-main-right");
            builder.OpenComponent<Button>(24);
            builder.AddAttribute(25, "Size", Size.Large);
            builder.AddAttribute(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "保存")));
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the outer "m-set-main" div opened at 168.
            builder.CloseElement();
        }

        /// <summary>
        /// The div is left open, so the caller can add children before closing it.
        /// </summary>
        private static void OpenDiv(RenderTreeBuilder builder, int sequence, string cssClass)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, CssScope);
        }

        private static void AddLabel(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-set-form-label");
            builder.AddAttribute(2, CssScope);
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildSwitch(RenderTreeBuilder builder, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            // Builds two options in the order 1 then 0, so the "抹零" button comes before "不抹零".
            // Their values are the strings that BuildMain compares with "1".
            var items = new List<int>() { 1, 0 }.Select(t => new SelectedItem()
            {
                Text = t == 1 ? "抹零" : "不抹零",
                Value = t.ToStr(),
            });

            builder.OpenComponent<RadioList<string>>(0);
            builder.AddAttribute(1, "Items", items);
            builder.AddAttribute(2, "IsButton", true);
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        private void BuildRuleList(RenderTreeBuilder builder, List<MLItem> items, string style, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<RadioList<string>>(0);
            // The style attribute is added only when a style is given, so a null style leaves the
            // list unstyled.
            if (style != null)
            {
                builder.AddAttribute(1, "style", style);
            }
            // List<MLItem> is passed as IEnumerable<SelectedItem> through covariance; ItemTemplate
            // casts each item back to reach Description.
            builder.AddAttribute(2, "Items", (IEnumerable<SelectedItem>)items);
            builder.AddAttribute(3, "IsVertical", false);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.AddAttribute(7, "ItemTemplate", (RenderFragment<SelectedItem>)(context => itemBuilder =>
            {
                // Any item that is not an MLItem renders nothing, since only MLItem carries the
                // Description line.
                if (context is MLItem item)
                {
                    itemBuilder.OpenElement(0, "div");
                    itemBuilder.AddAttribute(1, "class", "radio-item");
                    itemBuilder.AddAttribute(2, CssScope);
                    itemBuilder.OpenElement(3, "p");
                    itemBuilder.AddAttribute(4, CssScope);
                    itemBuilder.AddContent(5, item.Text);
                    itemBuilder.CloseElement();
                    itemBuilder.OpenElement(6, "p");
                    itemBuilder.AddAttribute(7, CssScope);
                    itemBuilder.AddContent(8, item.Description);
                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        protected override Task OnInitializedAsync()
        {
            // Each switch starts as "1" when its config flag is true and as "0" otherwise.
            this.enableBillML = BusinessDataCache.Cache.GlobalConfigBoolValue("malingEnable") ? "1" : "0";
            this.enableProductML = BusinessDataCache.Cache.GlobalConfigBoolValue("malingSignleEnable") ? "1" : "0";

            // Rule names and option flags are read only for sections that are switched on. For a
            // section that is off, the rule stays null and the flag stays false; Save sends those
            // values if the user turns the section on without changing them.
            if (this.enableBillML == "1")
            {
                this.billMLType = BusinessDataCache.Cache.GlobalConfigStringValue("malingRule");
                pay_real_amount_except_cash = BusinessDataCache.Cache.GlobalConfigBoolValue("pay_real_amount_except_cash");
            }

            if (this.enableProductML == "1")
            {
                this.productMLType = BusinessDataCache.Cache.GlobalConfigStringValue("malingSingleRule");
                cart_show_single_maling = BusinessDataCache.Cache.GlobalConfigBoolValue("cart_show_single_maling");
            }


            return base.OnInitializedAsync();
        }

        private async Task Save()
        {

            // The save and the success message run inside BaseComponent's Invoke wrapper. The
            // message is shown only after the SaveMLConfig task completes.
            await base.Invoke(async () =>
            {
                // The "1"/"0" switch strings become bools here; the rule fields are passed as they
                // are, including null.
                await SettingBusiness.Instance.SaveMLConfig(this.enableBillML == "1", this.enableProductML == "1", this.billMLType, this.productMLType, pay_real_amount_except_cash, cart_show_single_maling);

                await AlertDialog.ShowInfoMessage("保存成功");
            });
        }

        /// <summary>
        /// Extends SelectedItem with a second line of text, which BuildRuleList's item template
        /// shows under the label.
        /// </summary>
        public class MLItem : SelectedItem
        {
            public string Description { get; set; }
        }
    }
}
