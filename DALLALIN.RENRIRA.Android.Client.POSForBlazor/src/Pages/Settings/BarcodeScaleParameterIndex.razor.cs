#if ANDROID
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    [Route("/setting-barcodescale-index")]
    public class BarcodeScaleParameterIndex : BasePage
    {
        const string CssScope = "b-bg1m01x988";

        [Inject]
        NavigationManager navigationManager { get; set; }

        List<BarcodeScaleItem> printerItems;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(0);
                header.AddAttribute(1, "Url", "setting-index");
                header.AddAttribute(2, "Title", "条码秤管理");
                header.CloseComponent();
            }));
            builder.AddAttribute(2, "Main", (RenderFragment)BuildMain);
            builder.CloseComponent();
        }

        void BuildMain(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-main");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, $"<div class=\"scale-title\" {CssScope}>打印机设置</div>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "scale-list");
            builder.AddAttribute(6, CssScope);
            AddScaleAction(builder, 7, "fa-plus-circle", "添加条码秤",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => navigationManager.NavigateTo("setting-barcodescale-detail")));
            AddScaleAction(builder, 8, "fa-refresh", "检测连接状态",
                EventCallback.Factory.Create<MouseEventArgs>(this, CheckScaleStatus));
            AddScaleAction(builder, 9, "fa-upload", "全部全量下传",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => DoUpload(true)));
            AddScaleAction(builder, 10, "fa-paper-plane", "全部增量下传",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => DoUpload(false)));
            builder.CloseElement();

            builder.AddMarkupContent(11, $"<div class=\"scale-title\" {CssScope}>正在使用</div>");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "used-scale-list");
            builder.AddAttribute(14, CssScope);
            if (!printerItems.IsNullOrEmpty())
            {
                foreach (var item in printerItems)
                {
                    AddUsedScale(builder, 15, item);
                }
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        void AddScaleAction(RenderTreeBuilder builder, int sequence, string icon, string text, EventCallback<MouseEventArgs> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "scale-item");
            builder.AddAttribute(2, "onclick", onClick);
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, $"<i class=\"fa-solid {icon}\" {CssScope}></i>");
            builder.AddMarkupContent(5, $"<span {CssScope}>{text}</span>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        void AddUsedScale(RenderTreeBuilder builder, int sequence, BarcodeScaleItem item)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "used-scale-item");
            builder.AddAttribute(2, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => navigationManager.NavigateTo("/setting-barcodescale-detail/" + item.Id)));
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "p");
            builder.AddAttribute(5, "class", "ellipsis");
            builder.AddAttribute(6, "style", "font-size: 1.2rem; font-weight: bold;");
            builder.AddAttribute(7, CssScope);
            builder.AddContent(8, item.Name);
            builder.CloseElement();

            builder.OpenElement(9, "p");
            builder.AddAttribute(10, "class", "ellipsis");
            builder.AddAttribute(11, CssScope);
            builder.AddContent(12, item.BrandName);
            builder.CloseElement();

            if (!StringExtend.IsNullOrWhiteSpace(item.IpAddress))
            {
                builder.OpenElement(13, "p");
                builder.AddAttribute(14, CssScope);
                foreach (var ip in item.IpAddress.Split(","))
                {
                    builder.AddContent(15, ip);
                }
                builder.CloseElement();
            }

            if (StringExtend.IsNullOrWhiteSpace(item.LastSyncDate))
            {
                builder.AddMarkupContent(16, $"<p style=\"color: red;\" {CssScope}>未同步</p>");
            }
            else
            {
                builder.OpenElement(17, "p");
                builder.AddAttribute(18, CssScope);
                builder.AddContent(19, "上次同步:");
                builder.AddContent(20, item.LastSyncDate);
                builder.CloseElement();
            }

            if (item.Status == BarcodeScaleStatus.Normal)
            {
                builder.AddMarkupContent(21, $"<p style=\"color: green;\" {CssScope}>正常</p>");
            }
            else if (item.Status == BarcodeScaleStatus.Offline)
            {
                builder.AddMarkupContent(22, $"<p style=\"color: red;\" {CssScope}>离线</p>");
            }
            else
            {
                builder.OpenElement(23, "p");
                builder.AddAttribute(24, "style", "color: gray;");
                builder.AddAttribute(25, CssScope);
                builder.AddContent(26, ObjectExtend.ToStr(item.Status));
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            printerItems = await BarcodeScaleBusiness.Instance.List();

            await base.OnInitializedAsync();
        }

        async Task CheckScaleStatus()
        {
            await AlertDialog.ShowLoading("正在检测中，请稍候...");
            await Invoke(
                async () =>
                {
                    await BarcodeScaleBusiness.Instance.CheckScaleStatus(printerItems);
                },
                null,
                async () =>
                {
                    await AlertDialog.ClosingLoading();
                }
            );
        }
      
        async Task DoUpload(bool all)
        {
            if (printerItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请先添加条码秤！");
                return;
            }
            var confirm = await AlertDialog.ShowConfirm("确定要下传吗？", "操作提示", true, true, Size.Small, "确认", "取消");
            if (confirm != DialogResult.Yes)
            {
                return;
            }

            var compOption = new DialogCompOption()
            {
                Title = "数据下传",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<String, object?>(){
                        {"BarcodeScales",printerItems},//传值
                        {"IsAllUpload",all},
                    },
            };
            await AlertDialog.ShowDialog<BarcodeScaleUploadDialog, DialogResult>(compOption);
        }
    }
}
#endif
