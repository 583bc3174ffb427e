/*
 * Shows the products recognized by the AI scale. On init it builds an id-to-product map of
 * sellable products, subscribes to the recognition message and applies the display style from
 * ProductStyleParameter. Each message turns the received ids into deep copies of the mapped
 * products and triggers a re-render. Clicking a product raises OnClick with
 * OrderItemJoinType.Manual. Dispose removes the subscription.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;

public partial class RecognizeResultProduct : IDisposable
{
    private List<ProductExt> AIProductResult;

    private int fontSize = 16; // 商品名称显示底线 默认16

    private SystemFont systemFont = SystemFont.正常; // 商品名称粗细 默认正常

    // 数据项对齐方式 默认左对齐
    private Alignment alignment = Alignment.Left;

    // 隐藏价格
    private bool hidePrice;

    // 显示条码
    private bool showBarcode;

    // 显示克斤
    private bool showUsejin;

    // 显示商品单位
    private bool showUnit;

    /// <summary>
    /// Read at construction, so later changes to the setting reach only new instances.
    /// </summary>
    private string productParameter = BusinessDataCache.Cache.GlobalConfigStringValue("ProductStyleParameter");

    private int newProductDay;


    [Parameter] public Model.Member member { get; set; }

    [Parameter]
    public EventCallback<Tuple<ProductExt, OrderItemJoinType>> OnClick { get; set; }

    private Dictionary<string, ProductExt> allProductsMap;

    public void Dispose()
    {
        MsgEvent.RemoveListener("AISteelyard_RecognizeResult", AISteelyardRecognizeResult);
    }

    protected override async Task OnInitializedAsync()
    {
        // Grouping by Id first means a duplicate id keeps its first product instead of making
        // ToDictionary throw.
        allProductsMap = ProductBusiness.Instance.GetPosCanSaleProduct().GroupBy(g => g.Id).ToDictionary(k => k.Key, v => v.FirstOrDefault());

        // Removing before adding leaves this handler registered only once if initialization runs
        // again.
        MsgEvent.RemoveListener("AISteelyard_RecognizeResult", AISteelyardRecognizeResult);
        MsgEvent.Receive("AISteelyard_RecognizeResult", AISteelyardRecognizeResult);

        ProductStyleParam param = JsonUtils.Deserialize<ProductStyleParam>(productParameter);
        if (param != null)
        {
            hidePrice = param.HidePrice == 1;
            showBarcode = param.ShowBarcode == 1;
            showUsejin = param.ShowUsejin == 1;
            showUnit = param.ShowUnit == 1;
            systemFont = param.Font;
            // Font size comes from the font value, not from any separate size setting.
            fontSize = ConvertFontSize(systemFont);
        }

        await base.OnInitializedAsync();
    }

    private Task ProductClick(ProductExt product)
    {
        Tuple<ProductExt, OrderItemJoinType> tuple = new Tuple<ProductExt, OrderItemJoinType>(product, OrderItemJoinType.Manual);

        return OnClick.InvokeAsync(tuple);
    }


    /// <summary>
    /// Both the plain and bold variants of a size share one number, e.g. 大 and 大加粗 give 20. 正常 and
    /// any unlisted value keep the current field value, 16 by default.
    /// </summary>
    private int ConvertFontSize(SystemFont font)
    {
        int fontSize = this.fontSize;
        switch (font)
        {
            case SystemFont.较小:
            case SystemFont.较小加粗:
                fontSize = 12;
                break;
            case SystemFont.大:
            case SystemFont.大加粗:
                fontSize = 20;
                break;
            case SystemFont.特大:
            case SystemFont.特大加粗:
                fontSize = 26;
                break;
            case SystemFont.超大:
            case SystemFont.超大加粗:
                fontSize = 35;
                break;
        }

        return fontSize;
    }

    private Task AISteelyardRecognizeResult(object sender, MsgEventArgs args)
    {
        // A payload that is not a List<string>, or is an empty list, clears the result instead of
        // keeping the previous one.
        if (args.Data is not List<string> result || result.IsNullOrEmpty())
        {
            AIProductResult = null;
        }
        else
        {
            AIProductResult = new List<ProductExt>();
            foreach (string productId in result)
            {
                // Ids that are not in the map of sellable products are skipped silently.
                if (allProductsMap.ContainsKey(productId))
                {
                    // Each shown product is a deep copy, so changes made downstream do not reach
                    // the shared map.
                    AIProductResult.Add(ObjectCopyUtil.DeepCloneByEmit(allProductsMap[productId]));
                }
            }
        }

        // InvokeAsync moves the re-render onto the component's dispatcher, since the message may
        // arrive on another thread. The call is not awaited, and the handler returns a completed
        // task.
        InvokeAsync(StateHasChanged);

        return Task.CompletedTask;
    }
}
