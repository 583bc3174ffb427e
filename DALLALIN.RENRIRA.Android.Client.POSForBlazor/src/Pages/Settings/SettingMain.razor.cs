/*
 * Renders the settings page as five titled sections of menu tiles, plus an optional image at the
 * bottom, by writing the render tree by hand. Most tiles are NavLinks to other pages. Three tiles
 * run handlers instead: two open a dialog, and one checks for a new version. OnInitializedAsync
 * reads the cached store config before the first render and sets the image fields, which
 * BuildRenderTree then reads. The IsNewVersion cascading value decides whether the upgrade tile
 * shows a red badge.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Dialogs;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    [Route("/setting-index")]
    public class SettingMain:BasePage
    {
        /// <summary>
        /// Added as a bare attribute to each element so the page's scoped stylesheet rules match;
        /// markup strings must embed it by hand because raw markup content gets no attributes from
        /// the builder.
        /// </summary>
        private const string CssScope = "b-o44iqbtcza";

        [CascadingParameter]
        protected bool IsNewVersion { get; set; }

        /// <summary>
        /// Each section gets its own block of sequence numbers (10, 100, 200, 300, 400) and items
        /// sit 10 apart, so the 8 numbers each helper uses never overlap. For example, section 10
        /// uses 10 to 17 and its first item starts at 20. Sequence numbers must stay fixed per call
        /// site for Blazor's diffing, so new items need unused slots.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main");
            builder.AddAttribute(2, CssScope);

            OpenSection(builder, 10, "基础设置");
            AddNavItem(builder, 20, "menusetting", "menu", "菜单");
            AddNavItem(builder, 30, "setting-peripheral-index", "peripherals", "外设");
            AddNavItem(builder, 40, "setting-hotkey", "hotkey", "热键");
            AddNavItem(builder, 50, "setting-barcodescale-index", "barcode-scale", "条码秤");
            AddNavItem(builder, 60, "setting-uistyle", "interface-setting", "界面设置");
            CloseSection(builder);

            OpenSection(builder, 100, "收银设置");
            AddNavItem(builder, 110, "setting-maling", "wipe-zero", "抹零");
            AddNavItem(builder, 120, "setting-caishierparameter", "cashier-parameters", "收银参数");
            CloseSection(builder);

            OpenSection(builder, 200, "基础数据");
            AddNavItem(builder, 210, "storeProducts", "product-file", "商品档案");
            AddClickItem(builder, 220, StartChangePassword, "change-password", "修改密码");
            AddNavItem(builder, 230, "setting-hotsellingproduct", "best-sellers", "热卖商品");
            AddClickItem(builder, 240, StartDownloadData, "data-download", "数据下载");
            CloseSection(builder);

            OpenSection(builder, 300, "打印设置");
            AddNavItem(builder, 310, "printer-manager", "printer", "打印机管理");
            AddNavItem(builder, 320, "setting-ticketforsale", "cashier-template", "收银模板");
            AddNavItem(builder, 330, "setting-ticketforlabel", "label-template", "包装签模板");
            AddNavItem(builder, 340, "priceticket-index", "barcode-price-tag", "条码价签");
            CloseSection(builder);

            OpenSection(builder, 400, "高级设置");
            AddClickItem(builder, 410, CheckUpgrade, "upgrade", "升级", IsNewVersion);
            AddNavItem(builder, 420, "setting-bakandrestore", "backup-restore", "设置备份还原");
            AddNavItem(builder, 430, "setting-systemlog", "log", "日志文件");
            CloseSection(builder);

            // The image block appears only when OnInitializedAsync accepted an image with positive
            // width and height.
            if (!string.IsNullOrWhiteSpace(adImg))
            {
                builder.OpenElement(500, "div");
                builder.AddAttribute(501, "class", "ad-container");
                builder.AddAttribute(502, CssScope);
                builder.OpenElement(503, "img");
                builder.AddAttribute(504, "src", adImg);
                builder.AddAttribute(505, "width", adImgWidth);
                builder.AddAttribute(506, "height", adImgHeight);
                builder.AddAttribute(507, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the tile icon as raw markup from a file named after the icon key under
        /// images/settings/menu-icon.
        /// </summary>
        private static string IconMarkup(string icon)
        {
            return $"<img class=\"menu-icon\" src=\"images/settings/menu-icon/{icon}.png\" {CssScope}>\r\n";
        }

        private static string TitleMarkup(string title)
        {
            return $"<span class=\"menu-title\" {CssScope}>{title}</span>";
        }

        /// <summary>
        /// Leaves two elements open, the section wrapper and its menu-list container, so the items
        /// added after it land inside the list. Every call must be matched by CloseSection, or
        /// later elements nest inside this section.
        /// </summary>
        private static void OpenSection(RenderTreeBuilder builder, int sequence, string title)
        {
            builder.AddMarkupContent(sequence, "\r\n");
            builder.OpenElement(sequence + 1, "div");
            builder.AddAttribute(sequence + 2, CssScope);
            builder.AddMarkupContent(sequence + 3, $"<h6 {CssScope}>{title}</h6>\r\n");
            builder.OpenComponent<Divider>(sequence + 4);
            builder.CloseComponent();
            builder.OpenElement(sequence + 5, "div");
            builder.AddAttribute(sequence + 6, "class", "menu-list");
            builder.AddAttribute(sequence + 7, CssScope);
        }

        /// <summary>
        /// Closes the menu-list container first and then the section wrapper, matching the order
        /// OpenSection opened them.
        /// </summary>
        private static void CloseSection(RenderTreeBuilder builder)
        {
            builder.CloseElement();
            builder.CloseElement();
        }

        private static void AddNavItem(RenderTreeBuilder builder, int sequence, string href, string icon, string title)
        {
            builder.AddMarkupContent(sequence, "\r\n");
            builder.OpenComponent<NavLink>(sequence + 1);
            builder.AddAttribute(sequence + 2, "href", (object)href);
            builder.AddAttribute(sequence + 3, "Class", (object)"menu-item");
            // The child fragment has its own sequence numbering, which starts again at 0.
            builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(0, IconMarkup(icon));
                content.AddMarkupContent(1, TitleMarkup(title));
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Instance method, unlike the other helpers, because the callback needs this component as
        /// its receiver. That makes Blazor re-render the page after the handler's task completes.
        /// </summary>
        private void AddClickItem(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string icon, string title, bool showBadge = false)
        {
            builder.AddMarkupContent(sequence, "\r\n");
            builder.OpenElement(sequence + 1, "div");
            builder.AddAttribute(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(sequence + 3, "Class", "menu-item");
            builder.AddAttribute(sequence + 4, CssScope);
            // When there is no badge, sequence+5 is skipped, and the numbers that follow keep
            // their fixed values.
            if (showBadge)
            {
                builder.AddMarkupContent(sequence + 5, $"<div class=\"red-badge\" {CssScope}></div>");
            }
            builder.AddMarkupContent(sequence + 6, IconMarkup(icon));
            builder.AddMarkupContent(sequence + 7, TitleMarkup(title));
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {

            var response = await StoreBusiness.GetStoreConfigFromCache();
            // The text must contain a comma and a "?" followed by "width,height". For example,
            // "pic.png?300,200" gives a width of 300 and a height of 200, and the whole string,
            // query included, becomes the img src. Without a "?", Split returns one element,
            // indexing [1] throws, and the empty catch leaves the image unset.
            if (!String.IsNullOrWhiteSpace(response?.HZGImage)&&response.HZGImage.Contains(","))
            {
                try
                {
                    var strExtend = response.HZGImage.Split("?")[1];
                    adImgWidth = strExtend.Split(",")[0].ToInt(0);
                    adImgHeight = strExtend.Split(",")[1].ToInt(0);
                    // If either size is not above zero, adImg stays empty and nothing is drawn.
                    if (adImgHeight > 0 && adImgWidth > 0)
                    {
                        adImg = response?.HZGImage;
                    }
                }
                catch { }               
            }
            // The base initialization runs only after the image fields are set.
            await base.OnInitializedAsync();
        }

        private string adImg = string.Empty;
        private int adImgWidth;
        private int adImgHeight;

        private async Task StartChangePassword()
        {
            await AlertDialog.ShowDialog<ChangePassword, DialogResult>(new DialogCompOption
            {
                Title = "修改密码",
                Size = Size.Large
            });
        }
        private async Task StartDownloadData()
        {

            await AlertDialog.ShowDialog<DownLoadData, DialogResult>(new DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components.DialogCompOption()
            {
                Title = "数据下载",
                ShowHeaderCloseButton=false,
                Size = Size.Medium
            });
        }

        /// <summary>
        /// Set while a check runs, so that clicking the tile again does nothing until the finally
        /// block clears it.
        /// </summary>
        bool isUpgradeChecking = false;
        private async Task CheckUpgrade()
        {
            if (isUpgradeChecking)
                return;


            await AlertDialog.ShowLoading("正在检测中，请稍候...");
            isUpgradeChecking = true;
            try
            {
                var version = await SettingBusiness.Instance.GetVersionObject();

               

                // Closes the loading indicator before any confirm or info dialog appears. The
                // finally block closes it again so that it is also dismissed when the version
                // lookup throws.
                await AlertDialog.ClosingLoading();

                if (version.hasNew)
                {
                    // The upgrade dialog opens only when the user answers Yes; any other result
                    // ends the check without further action.
                    if (await AlertDialog.ShowConfirm("检查到有最新版本v" + version.versionNum + ",是否需要升级？", "升级提醒", showCancel: true, showConfirm: true,
                       size: Size.Small, confirmText: "确认", cancelText: "取消") == DialogResult.Yes)
                    {
                        // A half-second pause separates the confirm dialog's closing from the
                        // upgrade dialog's opening.
                        await Task.Delay(500);


                        await AlertDialog.ShowDialog<Upgrade, DialogResult>(new DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components.DialogCompOption()
                        {
                            Title = "自动升级",
                          
                            Size = Size.Medium,
                            ComponentParamters = new System.Collections.Generic.Dictionary<string, object>
                            {
                               { "Version",version
                                    
                               },
                            }

                        });
                    }
                }
                else
                {
                    await AlertDialog.ShowInfoMessage("当前已是最新版本了");
                }
            }
            catch (Exception ex)
            {
                // Any failure during the check or the dialogs is shown to the user as its
                // exception message instead of propagating.
                await AlertDialog.ShowErrorMessage(ex.Message);
            }
            finally
            {
                isUpgradeChecking = false;
                await AlertDialog.ClosingLoading();
            }
        }
    }
}
