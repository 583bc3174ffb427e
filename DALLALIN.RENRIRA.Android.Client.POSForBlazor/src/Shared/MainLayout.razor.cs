/*
 * Builds the app's main layout by hand with RenderTreeBuilder: a header with store details, a
 * clock and status icons, a side menu of eight items plus a version entry, and the routed page as
 * the body. A one-second timer keeps the clock current and, on its first successful read of the
 * cached store config, shows any alert messages and the expiry label. Side menu clicks either
 * navigate to a page or open a dialog, and several actions go through CheckAuthz first. Three
 * message-bus listeners are registered in OnInitializedAsync and removed again in Dispose, and
 * Dispose also stops the timer. Notice counts are fetched on background tasks, and the results are
 * written back through InvokeAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.AISteelyard;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Business.Tasks;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Deposit;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Dialogs;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Takeout;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared
{
    /// <summary>
    /// Wraps every routed page. It implements IDisposable so the one-second timer and the three
    /// message listeners it sets up in OnInitializedAsync are released when the layout goes away.
    /// </summary>
    public class MainLayout : MyLayoutComponentBase, IDisposable
    {
        /// <summary>
        /// Scope attribute added to every element and markup string so the isolated stylesheet's
        /// selectors match. Any new element needs it too, or it renders unstyled.
        /// </summary>
        private const string CssScope = "b-uiy257pydn";

        /// <summary>
        /// Image paths for the eight side items, in menu order. InitMenuIcons sets every one to its
        /// unselected picture, and SelectMenu then swaps a single entry to its selected picture.
        /// </summary>
        private string image_menu_1;

        private string image_menu_2;

        private string image_menu_3;

        private string image_menu_4;

        private string image_menu_5;

        private string image_menu_6;

        private string image_menu_7;

        /// <summary>
        /// Eighth and last menu image, index 7, used by the settings item.
        /// </summary>
        private string image_menu_8;

        /// <summary>
        /// False until the version check at the very end of OnInitializedAsync. It drives the red
        /// side badge and is cascaded to every page.
        /// </summary>
        private bool IsNewVersion { get; set; }

        /// <summary>
        /// Index 0 to 7 of the side item drawn with the selected class. Its default 0 highlights
        /// the cashier item before any click, and cases 4 and 6 in SelectMenu never change it.
        /// </summary>
        private int selectIndex;

        [Inject]
        private BusinessDataService businessDataService { get; set; } = null!;

        /// <summary>
        /// Used for every page switch in this layout, with relative routes such as "index", "login"
        /// and "lock".
        /// </summary>
        [Inject]
        private NavigationManager navigationManager { get; set; } = null!;

        /// <summary>
        /// Empty when the cached tenant or its name is null, and then the header title starts with
        /// "-".
        /// </summary>
        private string tanentName = string.Empty;

        /// <summary>
        /// Rewritten on each timer tick by SetCurrentDateTime and shown in the header's right
        /// block.
        /// </summary>
        private string currentDateTime = string.Empty;

        /// <summary>
        /// Stays empty until the config has loaded and its expiry falls within the five-year window
        /// checked in the timer.
        /// </summary>
        private string expireDate = string.Empty;

        /// <summary>
        /// Created in OnInitializedAsync and disposed both there, before a new one is made, and in
        /// Dispose.
        /// </summary>
        private System.Threading.Timer timer;

        /// <summary>
        /// Null until the first cache read that returns a value. The timer uses the null check as
        /// its "not loaded yet" test.
        /// </summary>
        private StoreConfigResponse config;

        /// <summary>
        /// A single instance per layout, shared by SettingNoticeCount and OnChangeNotifyStatus.
        /// </summary>
        private NoticeApi noticeApi = new NoticeApi();

        /// <summary>
        /// Copies of global config switches. The first two choose header icons, and all three are
        /// handed to the "More" dialog when it opens.
        /// </summary>
        private bool enableTicketPrint;

        private bool enablePackageLabelPrint;

        private bool enableWeightContinue;

        public System.Func<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs, System.Threading.Tasks.Task> OnKeyUpCallback { get; set; } = null!;

        private  List<System.Func<KeyboardEventArgs, Task>> OnKeyUpCallbacks { get; set; } = new List<System.Func<KeyboardEventArgs, Task>>();

        /// <summary>
        /// Produces a div with the scope attribute around a BootstrapBlazor Layout, with full-side
        /// mode, no footer and a 5rem side column. Its Header, Side and Main slots are filled by
        /// the three render methods below.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");
            // The name-only overload writes the attribute with no value. Its presence is what the
            // scoped selectors match.
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<BootstrapBlazor.Components.Layout>(3);
            builder.AddAttribute(4, "IsFullSide", true);
            builder.AddAttribute(5, "ShowFooter", false);
            builder.AddAttribute(6, "SideWidth", "5rem");
            // The method groups are cast to RenderFragment, so each slot runs its method again on
            // every layout render and picks up the current field values.
            builder.AddAttribute(7, "Header", (RenderFragment)RenderHeader);
            builder.AddAttribute(8, "Side", (RenderFragment)RenderSide);
            builder.AddAttribute(9, "Main", (RenderFragment)RenderMain);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Left block: logo, store title, click popover with store details, and the expiry label.
        /// Right block: clock, package-label toggle, online status, ticket-print toggle, notice
        /// badge and exit icon.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            // Tenant "A" and store "B" give "A-B". The same title is used both in the header and
            // as the popover heading.
            string storeTitle = tanentName + "-" + DALLALIN.RENRIRA.Android.Business.BusinessConsts.Store.Name;
            // The popover content is an HTML string that lists the merchant code, store number,
            // POS number and operator. It is rendered as markup because IsHtml is set below.
            string storeInfo = "<div class='m-business-popover-content'>"
                + $"<div><span>商户编号：</span><span>{DALLALIN.RENRIRA.Android.Business.BusinessConsts.TenantInfo.Code}</span></div>"
                + $"<div><span>门店编号：</span><span>{DALLALIN.RENRIRA.Android.Business.BusinessConsts.StoreNo}</span></div>"
                + $"<div><span>POS机号：</span><span>{DALLALIN.RENRIRA.Android.Business.BusinessConsts.PosNo}</span></div>"
                + $"<div><span>操作员：</span><span>{DALLALIN.RENRIRA.Android.Business.BusinessConsts.Worker.Name}</span></div>"
                + "</div>";

            // Sequence numbers here are fixed literals from 0 to 54. Any new frame needs its own
            // constant number so the renderer can diff the header between renders.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "header-inner");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "header-left");
            builder.AddAttribute(5, CssScope);
            // Markup strings bypass AddAttribute, so the scope attribute is written into the
            // string itself.
            builder.AddMarkupContent(6, $"<img class=\"header-logo\" src=\"images/main-logo.svg\" {CssScope}>");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "header-name");
            builder.AddAttribute(9, CssScope);
            builder.AddContent(10, storeTitle);
            builder.CloseElement();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "header-more");
            builder.AddAttribute(13, CssScope);
            // Opens on click, above the small triangle icon that forms its child content.
            builder.OpenComponent<Popover>(14);
            builder.AddAttribute(15, "Placement", BootstrapBlazor.Components.Placement.Top);
            builder.AddAttribute(16, "Trigger", "click");
            builder.AddAttribute(17, "Title", storeTitle);
            builder.AddAttribute(18, "Content", storeInfo);
            builder.AddAttribute(19, "IsHtml", true);
            // The child fragment gets its own builder, so its sequence numbering starts again at
            // 0.
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(inner =>
            {
                inner.AddMarkupContent(0, $"<div class=\"triangle-icon\" {CssScope}></div>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "header-expiredate");
            builder.AddAttribute(23, CssScope);
            // An empty expireDate still renders the div, with nothing in it.
            builder.AddContent(24, expireDate);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "header-right");
            builder.AddAttribute(27, CssScope);
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, CssScope);
            builder.AddContent(30, currentDateTime);
            builder.CloseElement();
            builder.OpenElement(31, "img");
            // A tap goes through ChangeOpenPackageLabelPrintSwitch, which checks authorisation.
            // The image becomes "prepackaging-open.png" or "prepackaging-close.png" depending on
            // the flag.
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeOpenPackageLabelPrintSwitch));
            builder.AddAttribute(33, "src", "images/nav-icon/prepackaging-" + (enablePackageLabelPrint ? "open" : "close") + ".png");
            builder.AddAttribute(34, CssScope);
            builder.CloseElement();
            builder.OpenElement(35, "img");
            // Online status is read on each render, so the icon only changes when something
            // re-renders the layout, such as a timer tick.
            builder.AddAttribute(36, "src", "images/nav-icon/" + (DALLALIN.RENRIRA.Android.Business.BusinessConsts.Online ? "on" : "off") + "-line.png");
            builder.AddAttribute(37, CssScope);
            builder.CloseElement();
            builder.OpenElement(38, "img");
            // A tap runs ChangeOpenTicketPrintSwitch, which asks for confirmation first. The file
            // name is "open.png" or "close.png" from the flag.
            builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeOpenTicketPrintSwitch));
            builder.AddAttribute(40, "src", "images/nav-icon/" + (enableTicketPrint ? "open" : "close") + ".png");
            builder.AddAttribute(41, CssScope);
            builder.CloseElement();
            builder.OpenElement(42, "span");
            // Notice icon and count. The span is shown inline while ShowNofityStatus is true and
            // hidden with display:none otherwise.
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnChangeNotifyStatus));
            builder.AddAttribute(44, "style", "display:" + (ShowNofityStatus ? "inline" : "none") + ";");
            builder.AddAttribute(45, CssScope);
            builder.AddMarkupContent(46, $"<img src=\"images/nav-icon/notice.png\" {CssScope}>");
            builder.OpenElement(47, "span");
            builder.AddAttribute(48, "style", "color: red; font-weight: bold; font-size: 1.25rem;");
            builder.AddAttribute(49, CssScope);
            // Holds the notice count as text, or stays empty, as set by SettingNoticeCount.
            builder.AddContent(50, notifyStatusText);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(51, "img");
            builder.AddAttribute(52, "src", "images/nav-icon/exit.png");
            // Exit goes through OnExitApp, which can refuse or ask for confirmation before
            // quitting.
            builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnExitApp));
            builder.AddAttribute(54, CssScope);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// The top list holds the eight menu items. The bottom list holds a single version item,
        /// with a badge when a newer version exists.
        /// </summary>
        private void RenderSide(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "side-list");
            builder.AddAttribute(2, CssScope);
            // The index passed here is the case number SelectMenu switches on, so the call order
            // fixes which action each label triggers.
            RenderSideItem(builder, 0, image_menu_1, "收银");
            RenderSideItem(builder, 1, image_menu_2, "网店");
            RenderSideItem(builder, 2, image_menu_3, "会员");
            RenderSideItem(builder, 3, image_menu_4, "交易查询");
            RenderSideItem(builder, 4, image_menu_5, "交班");
            RenderSideItem(builder, 5, image_menu_6, "库存");
            RenderSideItem(builder, 6, image_menu_7, "更多");
            RenderSideItem(builder, 7, image_menu_8, "设置");
            builder.CloseElement();

            // Bottom block, separate from the menu list, showing the version entry.
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "side-end-list");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "side-item");
            builder.AddAttribute(8, CssScope);
            // The red badge depends on IsNewVersion, which is only set at the end of
            // OnInitializedAsync.
            if (IsNewVersion)
            {
                builder.AddMarkupContent(9, $"<div class=\"red-badge\" {CssScope}></div>");
            }
            builder.AddMarkupContent(10, $"<span {CssScope}>版本</span>");
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, CssScope);
            builder.AddContent(13, "V");
            // Rendered right after the literal "V", so the text reads "V" followed by the MAUI app
            // version string.
            builder.AddContent(14, AppInfo.VersionString);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws one clickable menu entry with its image and label. It is called once for each of
        /// the eight indexes.
        /// </summary>
        private void RenderSideItem(RenderTreeBuilder builder, int index, string image, string text)
        {
            // Each menu item gets its own region (100 to 107), so the fixed sequence numbers
            // inside can repeat across the eight calls without confusing the diff.
            builder.OpenRegion(100 + index);
            builder.OpenElement(0, "div");
            // The selected item gets "side-item side-item-selected". The others get "side-item "
            // with a trailing space, which has no effect on the styling.
            builder.AddAttribute(1, "class", "side-item " + (selectIndex == index ? "side-item-selected" : ""));
            // The lambda captures this call's index parameter, so each item calls SelectMenu with
            // its own number.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectMenu(index)));
            builder.AddAttribute(3, CssScope);
            builder.OpenElement(4, "img");
            builder.AddAttribute(5, "src", image);
            builder.AddAttribute(6, CssScope);
            builder.CloseElement();
            // The label goes into the markup unencoded. All labels passed in are literal menu
            // names.
            builder.AddMarkupContent(7, $"<span {CssScope}>{text}</span>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The current page is wrapped in a CascadingValue&lt;bool&gt;, so it is re-rendered with
        /// the new value when IsNewVersion changes.
        /// </summary>
        private void RenderMain(RenderTreeBuilder builder)
        {
            // Pages below the layout receive IsNewVersion as a cascading bool.
            builder.OpenComponent<CascadingValue<bool>>(0);
            builder.AddAttribute(1, "Value", IsNewVersion);
            // Body is the routed page supplied through the layout base class.
            builder.AddAttribute(2, "ChildContent", Body);
            builder.CloseComponent();
        }

        /// <summary>
        /// Puts all eight icons back to their unselected images. It runs once at start and before
        /// every menu selection.
        /// </summary>
        private void InitMenuIcons()
        {
            image_menu_1 = "images/menu-icon/cash-register.png";
            image_menu_2 = "images/menu-icon/takeaway.png";
            image_menu_3 = "images/menu-icon/member.png";
            image_menu_4 = "images/menu-icon/report.png";
            image_menu_5 = "images/menu-icon/shift.png";
            image_menu_6 = "images/menu-icon/stock.png";
            image_menu_7 = "images/menu-icon/more.png";
            image_menu_8 = "images/menu-icon/setting.png";
        }

        public void Dispose()
        {
            // The timer is null if Dispose runs before OnInitializedAsync has created it.
            if (timer != null)
            {
                timer.Dispose();
            }
            // Removal uses a new delegate instance. It matches the registered one because
            // delegates with the same target and method compare equal.
            MsgEvent.RemoveListener("topmain:notify", new MsgEvent.EventHandlerForTask<MsgEventArgs>(TopMainEventNotify), null);
            MsgEvent.RemoveListener("store:notify", new MsgEvent.EventHandlerForTask<MsgEventArgs>(NotifyChangeEventNotify), null);
            MsgEvent.RemoveListener("msgNotify", new MsgEvent.EventHandlerForTask<MsgEventArgs>(MsgNotify), null);
        }

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            // Reads the header switches and tenant name, starts the clock timer, and may open the
            // reserve-fund flow. It then registers the message listeners, starts the notice count,
            // sets the cashier mode and checks for a newer version, in that order. Ticket and
            // package-label printing default to on when unset, while weight-continue defaults to
            // off.
            enableTicketPrint = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GlobalConfigBoolValue("ticketPrintEnable", true);
            enablePackageLabelPrint = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GlobalConfigBoolValue("packageLabelPrintEnable", true);
            enableWeightContinue = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GlobalConfigBoolValue("enableWeightContinue", false);
            tanentName = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.Tenant?.Name ?? "";
            // Runs before any await, so the first render already has all eight icon paths.
            InitMenuIcons();
            // Disposes any timer left from an earlier initialisation, so two timers never tick at
            // once.
            timer?.Dispose();
            // Due time 0 and period 1000 ms: the first tick runs at once, then every second on a
            // thread-pool thread. UI updates therefore go through InvokeAsync.
            timer = new System.Threading.Timer(async delegate(object? stateInfo)
            {
                // Config is fetched on every tick until the cache returns a non-null value. After
                // that this block is skipped, so the alert shows only once per layout instance.
                if (this.config == null)
                {
                    // Because config is assigned right here, before any dialog awaits, ticks that
                    // fire while the alert is open see a non-null value and skip this block.
                    this.config = await DALLALIN.RENRIRA.Android.Business.StoreBusiness.GetStoreConfigFromCache();
                    if (this.config != null)
                    {
                        if (!DALLALIN.RENRIRA.Android.Common.IEnumerableExtend.IsNullOrEmpty(this.config.AlertMsgs))
                        {
                            // Messages are joined with ";", so ["a","b"] becomes "a;b" in one
                            // confirm dialog.
                            string msg = DALLALIN.RENRIRA.Android.Common.IEnumerableExtend.JoinString(this.config.AlertMsgs, ";");
                            // The callback runs on a thread-pool thread, so the dialog is shown
                            // through the component's renderer context.
                            await InvokeAsync(async delegate
                            {
                                await AlertDialog.ShowConfirm(msg, "操作提示", true, true, Size.Small, "确认", "取消");
                            });
                        }
                        // An expiry more than 1825 days (365 × 5) away leaves the expiry label
                        // empty. The return also skips the clock update for that one tick, and
                        // later ticks skip this block.
                        if ((this.config.ExpireDate - DateTime.Now).TotalDays > 365.0 * 5.0)
                        {
                            return;
                        }
                        // Produces the label text followed by the expiry date in yyyy-MM-dd form.
                        // It is set at most once, because later ticks skip the whole block.
                        this.expireDate = $"有效期至 {this.config.ExpireDate:yyyy-MM-dd}";
                    }
                }
                // On each tick the clock string is rebuilt and a re-render is requested through
                // InvokeAsync, since the callback runs off the renderer's thread.
                SetCurrentDateTime();
                await InvokeAsync(base.StateHasChanged);
            }, new AutoResetEvent(initialState: false), 0, 1000);
            // Line setting that controls whether the reserve-fund prompt can appear at start-up.
            string value = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GetLineSalesSetting("allow_reservefund");
            // The reserve-fund dialog opens only when the line setting is exactly "1" and this is
            // a new shift.
            if (!string.IsNullOrEmpty(value) && "1".Equals(value) && DALLALIN.RENRIRA.Android.Business.BusinessConsts.IsNewShift)
            {
                // Awaited, so listener registration, the notice fetch and the version check wait
                // until this call completes.
                await OpenReserveFund();
            }
            // Each listener is removed before it is added, so re-initialisation never registers a
            // handler twice.
            MsgEvent.RemoveListener("topmain:notify", new MsgEvent.EventHandlerForTask<MsgEventArgs>(TopMainEventNotify), null);
            MsgEvent.Receive("topmain:notify", new MsgEvent.EventHandlerForTask<MsgEventArgs>(TopMainEventNotify), null, false);
            MsgEvent.RemoveListener("store:notify", new MsgEvent.EventHandlerForTask<MsgEventArgs>(NotifyChangeEventNotify), null);
            MsgEvent.Receive("store:notify", new MsgEvent.EventHandlerForTask<MsgEventArgs>(NotifyChangeEventNotify), null, false);
            MsgEvent.RemoveListener("msgNotify", new MsgEvent.EventHandlerForTask<MsgEventArgs>(MsgNotify), null);
            MsgEvent.Receive("msgNotify", new MsgEvent.EventHandlerForTask<MsgEventArgs>(MsgNotify), null, false);
            // Setting this to true also starts the background fetch of the unread notice count.
            NotifyStatus = true;
            // The cashier mode is written to a shared static each time the layout initialises. Its
            // value follows the training_mode_enable switch, which defaults to off.
            if (DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GlobalConfigBoolValue("training_mode_enable", false))
            {
                DALLALIN.RENRIRA.Android.Business.BusinessConsts.CashierMenuItemMode = DALLALIN.RENRIRA.Android.Model.CashierMenuItemModeEnum.练习模式;
                DALLALIN.RENRIRA.Android.Common.LogUtil.Info("练习模式已开启！");
            }
            else
            {
                DALLALIN.RENRIRA.Android.Business.BusinessConsts.CashierMenuItemMode = DALLALIN.RENRIRA.Android.Model.CashierMenuItemModeEnum.正常收银;
            }
            // Version lookup runs last. Until it returns, IsNewVersion stays false, the badge is
            // hidden and pages receive false.
            DALLALIN.RENRIRA.Android.Model.VModels.VersionObject version = await DALLALIN.RENRIRA.Android.Business.SettingBusiness.Instance.GetVersionObject();
            IsNewVersion = version.hasNew;
            // The base initialisation runs after all the steps above.
            await base.OnInitializedAsync();
        }

        private void SetCurrentDateTime()
        {
            DateTime now = DateTime.Now;
            // Weekday text from DateTimeUtil, a space, then the time as yyyy-MM-dd HH:mm:ss.
            currentDateTime = DALLALIN.RENRIRA.Android.Common.DateTimeUtil.GetChineseWeekOfDay(now) + " " + now.ToString("yyyy-MM-dd HH:mm:ss");
        }


        /// <summary>
        /// 菜单选择
        /// </summary>
        /// <param name="mindex"></param>
        private async Task SelectMenu(int mindex)
        {
            // All icons are reset to their unselected images first, so only the chosen item shows
            // the selected image.
            this.InitMenuIcons();
            // Handles a side menu tap by index. Cases 0 to 3, 5 and 7 highlight the item and
            // navigate to a page. Case 4 runs the shift handover and case 6 opens the "More"
            // dialog, and neither moves the highlight. Any other index leaves all icons unselected
            // and does nothing else.
            int num = mindex;
            switch (num)
            {
                case 0:
                    selectIndex = mindex;
                    image_menu_1 = "images/menu-icon/cash-register-selected.png";
                    // Navigation comes after the icon and index changes, so the layout shows the
                    // new highlight when the page switches.
                    navigationManager.NavigateTo("index");
                    break;
                case 1:
                    selectIndex = mindex;
                    image_menu_2 = "images/menu-icon/takeaway-selected.png";
                    navigationManager.NavigateTo("takeout-index");
                    break;
                case 2:
                    selectIndex = mindex;
                    image_menu_3 = "images/menu-icon/member-selected.png";
                    navigationManager.NavigateTo("member-index");
                    break;
                case 3:
                    selectIndex = mindex;
                    image_menu_4 = "images/menu-icon/report-selected.png";
                    navigationManager.NavigateTo("report-salelist");
                    break;
                // Shift handover opens a dialog instead of a page, so selectIndex is left
                // unchanged and the previous item stays highlighted.
                case 4:
                    image_menu_5 = "images/menu-icon/shift-selected.png";
                    // Awaited, so the selected shift icon stays in place until the handover checks
                    // and dialog finish.
                    await BeginShiftOver();
                    break;
                case 5:
                    selectIndex = mindex;
                    image_menu_6 = "images/menu-icon/stock-selected.png";
                    navigationManager.NavigateTo("report-stocksummary");
                    break;
                case 6:
                    // Like shift handover, "More" opens a dialog and leaves selectIndex unchanged.
                    image_menu_7 = "images/menu-icon/more-selected.png";
                    // A failure opening the dialog is only logged. The menu stays on the current
                    // page.
                    try
                    {
                        // The three flags are passed as values at the moment the dialog opens.
                        // Toggles made inside the dialog do not change what it was given.
                        await AlertDialog.ShowDialog<MoreForm, DialogResult>(new DialogCompOption
                        {
                            Title = "更多",
                            Size = Size.Medium,
                            ComponentParamters = new System.Collections.Generic.Dictionary<string, object>
                        {
                            {
                                "OnAcceptClick",
                                EventCallback.Factory.Create<DALLALIN.RENRIRA.Android.Model.ModuleKeyCode>(this, async delegate(ModuleKeyCode keycode)
                                {
                                    // Each code is forwarded to the matching method of this
                                    // layout. Codes not listed do nothing but still trigger the
                                    // re-render below.
                                    switch (keycode)
                                    {
                                        case ModuleKeyCode.ADD_DEPOSIT:
                                            await OpenAddDeposit();
                                            break;
                                        case ModuleKeyCode.TAKE_DEPOSIT:
                                            await OpenTakeDeposit();
                                            break;
                                        case ModuleKeyCode.SCRABBLE_SALE_OUT_CARD:
                                            await OpenGiftCardSale();
                                            break;
                                        case ModuleKeyCode.SCRABBLE_RECHARGE_OUT_CARD:
                                            await OpenTimesRecharge();
                                            break;
                                        case ModuleKeyCode.SCRABBLE_DEDUCT_OUT_CARD:
                                            await OpenTimesConsume();
                                            break;
                                        case ModuleKeyCode.SALES_SUMMARY:
                                            await OpenSaleReport();
                                            break;
                                        case ModuleKeyCode.PACKAGE_LABLE_PRINT:
                                            await ChangeOpenPackageLabelPrintSwitch();
                                            break;
                                        case ModuleKeyCode.WEIGHT_CONTINUE:
                                            await ChangeWeightContinueSwitch();
                                            break;
                                        case ModuleKeyCode.OPEN_TICKET:
                                            await ChangeOpenTicketPrintSwitch();
                                            break;
                                        case ModuleKeyCode.CASH_BOX:
                                            await OpenCashBox();
                                            break;
                                        case ModuleKeyCode.RE_PRINT:
                                            await RePrintLastOrder();
                                            break;
                                        case ModuleKeyCode.LOCK_SYSTEM:
                                            await Lock();
                                            break;
                                    }
                                    // Re-renders so header icons changed by a toggle reflect the
                                    // new flag values.
                                    this.StateHasChanged();
                                })
                            },
                            {
                                "enableTicketPrint",
                                enableTicketPrint
                            },
                            {
                                "enablePackageLabelPrint",
                                enablePackageLabelPrint
                            },
                            {
                                "enableWeightContinue",
                                enableWeightContinue
                            }
                        }
                        });
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error(ex, "消息通知打开异常");
                    }
                    break;
                case 7:
                    selectIndex = mindex;
                    image_menu_8 = "images/menu-icon/setting-selected.png";
                    navigationManager.NavigateTo("setting-index");
                    break;
            }
        }

        /// <summary>
        /// Checks two conditions in order before it shows the handover dialog: the unfinished order
        /// and, when enabled, held orders. A failed check shows an error and stops. The user is
        /// sent to the login page only when the dialog returns Yes.
        /// </summary>
        private async Task BeginShiftOver()
        {
            // An unfinished order that has items and is not completed blocks the handover. An
            // order with no items does not.
            OrderObject curOrder = DALLALIN.RENRIRA.Android.Business.OrderBusiness.Instance.LoadUnFinishedOrder();
            // The order's item list is tested with IsNullOrEmpty, so a null list counts the same
            // as an empty one and does not block.
            if (curOrder != null && !DALLALIN.RENRIRA.Android.Common.IEnumerableExtend.IsNullOrEmpty(curOrder.Items) && curOrder.OrderStatus != OrderStatus.已完成)
            {
                await AlertDialog.ShowErrorMessage("订单未完成,不允许交班！");
                return;
            }
            string lineSetting = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GetLineSalesSetting("have_order_temp_cannot_shift");
            // Held orders block the handover only when the line setting is exactly "1" and
            // UpdateGdNum returns a count above zero.
            bool result = !string.IsNullOrEmpty(lineSetting) && lineSetting.Equals("1");
            if (result)
            {
                // The held-order count is only fetched when the setting is on. With the setting
                // off, no lookup is made.
                result = await DALLALIN.RENRIRA.Android.Business.OrderBusiness.Instance.UpdateGdNum() > 0;
            }
            if (result)
            {
                await AlertDialog.ShowErrorMessage("当前存在挂单,不允许交班！");
            }
            else if (await AlertDialog.ShowDialog<ShiftOverDialog, DialogResult>(new DialogCompOption
            {
                Title = "交班",
                Size = Size.ExtraLarge
            }) == DialogResult.Yes)
            {
                // After a confirmed handover the user is sent back to the login page.
                navigationManager.NavigateTo("login");
            }
        }

        /// <summary>
        /// Navigation here is synchronous. The async signature lets it sit in the same callback
        /// switch as the dialog actions.
        /// </summary>
        private async Task OpenSaleReport()
        {
            navigationManager.NavigateTo("report-index");
            await Task.CompletedTask;
        }

        /// <summary>
        /// 新建寄存
        /// </summary>
        private async Task OpenAddDeposit()
        {
            // Opens the new-deposit dialog at extra-large size and waits for it to close. The
            // dialog result is not used.
            await AlertDialog.ShowDialog<AddDeposit, DialogResult>(new DialogCompOption
            {
                Title = "新建寄存",
                Size = Size.ExtraLarge
            });
        }

        /// <summary>
        /// Card number of the default card on the current unfinished order's member. It is wrapped
        /// in a completed task.
        /// </summary>
        private Task<string> GetCardNo()
        {
            OrderObject curOrder = OrderBusiness.Instance.LoadUnFinishedOrder();
            // Returns null when there is no unfinished order, member or default card.
            return Task.FromResult(curOrder?.Member?.DefaultCard?.CardNo);
        }

        /// <summary>
        /// 礼品卡购买
        /// </summary>
        private async Task OpenGiftCardSale()
        {
            // The gift-card dialog opens only through the callback passed to CheckAuthz for the
            // SCRABBLE_SALE_OUT_CARD code.
            await CheckAuthz(ModuleKeyCode.SCRABBLE_SALE_OUT_CARD, OpenGiftCardSaleCallback);
        }

        /// <summary>
        /// Any exception from the dialog is shown to the user and also logged.
        /// </summary>
        private async Task OpenGiftCardSaleCallback(DALLALIN.RENRIRA.Android.Model.VModels.AuthVModel auth)
        {
            try
            {
                await AlertDialog.ShowDialog<GiftCardSaleDialog, DialogResult>(new DialogCompOption
                {
                    Title = "购买礼品卡",
                    Size = Size.Medium
                });
            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage(ex.Message);
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 计次充值
        /// </summary>
        private async Task OpenTimesRecharge()
        {
            // Counted recharge: looks up the card number and navigates to the member module route
            // while a loading indicator shows "加载中...".
            await AlertDialog.Loading(async delegate
            {
                string cardNo = await GetCardNo();
                // With a null card number the URL ends in an empty segment, for example
                // "/member-index-module/139/".
                string url = $"/member-index-module/{139}/{cardNo}";
                navigationManager.NavigateTo(url);
            }, "加载中...");
        }

        /// <summary>
        /// 计次消费
        /// </summary>
        private async Task OpenTimesConsume()
        {
            // Counted consumption: same as OpenTimesRecharge except for the module number in the
            // route.
            await AlertDialog.Loading(async delegate
            {
                string cardNo = await GetCardNo();
                string url = $"/member-index-module/{140}/{cardNo}";
                navigationManager.NavigateTo(url);
            }, "加载中...");
        }

        /// <summary>
        /// 取货
        /// </summary>
        private async Task OpenTakeDeposit()
        {
            // Opens the deposit pickup dialog at extra-large size.
            await AlertDialog.ShowDialog<TakeDeposit, DialogResult>(new DialogCompOption
            {
                Title = "寄存取货",
                Size = Size.ExtraLarge
            });
        }

        /// <summary>
        /// Adds nothing to the base synchronous initialisation. All setup is in OnInitializedAsync.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        /// <summary>
        /// Exit runs in this order: the unfinished-order check, a confirm dialog, logout, saving
        /// the logout record, writing the log, stopping services and quitting. Either a blocking
        /// order or a confirm answer other than Yes returns early, before any of this state
        /// changes.
        /// </summary>
        private async Task OnExitApp()
        {
            OrderObject curOrder = DALLALIN.RENRIRA.Android.Business.OrderBusiness.Instance.LoadUnFinishedOrder();
            // Same unfinished-order rule as shift handover: an order with items that is not
            // completed prevents exit.
            if (curOrder != null && !DALLALIN.RENRIRA.Android.Common.IEnumerableExtend.IsNullOrEmpty(curOrder.Items) && curOrder.OrderStatus != OrderStatus.已完成)
            {
                await AlertDialog.ShowErrorMessage("订单未完成，不允许退出！");
                return;
            }
            DialogResult confirm = await AlertDialog.ShowConfirm("您确定要退出吗？", "操作提示", true, true, Size.Small, "确认", "取消");
            if (confirm != DialogResult.Yes)
            {
                return;
            }
            // Logout runs before the record is built, but the worker number is still read from
            // BusinessConsts for the record.
            DALLALIN.RENRIRA.Android.Business.UserBusiness.Instance.Logout();
            // Only the logout time is recorded. LoginTime is explicitly null.
            SystemLoginParam systemLoginParam = new SystemLoginParam
            {
                WorkerNo = DALLALIN.RENRIRA.Android.Business.BusinessConsts.Worker.No,
                LoginTime = null,
                OutTime = DALLALIN.RENRIRA.Android.Common.DateTimeUtil.GetNowFormat()
            };
            // The logout record is saved and logged before background jobs, printers and the scale
            // engines are stopped, and the app quits last.
            DALLALIN.RENRIRA.Android.Model.Config config = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.BuildConfigValue("business", "system_param", DALLALIN.RENRIRA.Android.Common.JsonUtils.Serialize(systemLoginParam));
            // The record is stored as JSON under the "business"/"system_param" config key and
            // awaited before the log is written.
            await SettingBusiness.Instance.SaveConfig(config);
            // Log text naming the store and the operator who logged out, stored with the Logout
            // action and module.
            string remindInfo = $"门店:{DALLALIN.RENRIRA.Android.Business.BusinessConsts.Store.Name},[{DALLALIN.RENRIRA.Android.Business.BusinessConsts.Worker.Name}]执行了[退出登录]操作";
            LogVModel log = new LogVModel
            {
                Action = LogAction.Logout,
                Module = ModuleKeyCode.LOGOUT,
                LogInfo = remindInfo
            };
            LogBusiness.Instance.Write(log);
            JobManager.Stop();
            PrinterQueue.Instance.Clear();
            WeightUtils.Instance.CloseEngine();
            DALLALIN.RENRIRA.Android.Business.PrinterFactory.UnRegister();
            AISteelyardUtil.UnInitAIEngine();
            // Quit comes last, after jobs, the print queue, the scale engine, the printer
            // registration and the AI engine have all been shut down.
            Application.Current.Quit();
        }

        /// <summary>
        /// Opens the cash drawer only after CheckAuthz for CASH_BOX calls back, and writes a log
        /// line naming the worker each time.
        /// </summary>
        private async Task OpenCashBox()
        {
            await CheckAuthz(ModuleKeyCode.CASH_BOX, delegate(DALLALIN.RENRIRA.Android.Model.VModels.AuthVModel a)
            {
                LogUtil.Error($"收银员<{DALLALIN.RENRIRA.Android.Business.BusinessConsts.Worker.No}>在收银界面手动打开钱箱");
                // Opening the drawer runs in the background, so the authorisation callback returns
                // at once. A null result is treated as a failure, and its message is then null.
                Task.Run(async delegate
                {
                    Tuple<bool, string> tuple = await DALLALIN.RENRIRA.Android.Business.PrintHelper.OpenCashBox(null);
                    // A failure is shown when the tuple is null or its first item is false. A
                    // tuple of true and a message shows nothing.
                    if (tuple?.Item1 != true)
                    {
                        await AlertDialog.ShowErrorMessage(tuple?.Item2);
                    }
                });
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// After authorisation, reprints the last sale order. It shows a success message, or the
        /// exception's message when printing throws.
        /// </summary>
        private async Task RePrintLastOrder()
        {
            await CheckAuthz(ModuleKeyCode.RE_PRINT, async delegate(DALLALIN.RENRIRA.Android.Model.VModels.AuthVModel m)
            {
                try
                {
                    await OrderBusiness.Instance.PrintLastSaleOrder();
                    await AlertDialog.ShowInfoMessage("补打成功！");
                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage(ex.Message);
                }
            });
        }

        /// <summary>
        /// Sends the user to the lock page. It returns a completed task to fit the callback switch.
        /// </summary>
        private Task Lock()
        {
            navigationManager.NavigateTo("lock");
            return Task.CompletedTask;
        }

        /// <summary>
        /// 切换称重状态
        /// </summary>
        private async Task ChangeWeightContinueSwitch()
        {
            // The app navigates to the cashier page first. The 400 ms delay comes before sending
            // the menu action, so the page loaded by that navigation can receive it.
            navigationManager.NavigateTo("index");
            // Navigation to "index" comes first. The delay gives the cashier page time to load
            // before the "cashier:menuaction" message is sent.
            await Task.Delay(400);
            MsgEvent.Send("cashier:menuaction", (object)ModuleKeyCode.WEIGHT_CONTINUE.ToStr(), null);
        }

        /// <summary>
        /// 切换预包装开关
        /// </summary>
        private async Task ChangeOpenPackageLabelPrintSwitch()
        {
            // Toggling goes through CheckAuthz for PACKAGE_LABLE_PRINT. The stored switch is
            // flipped by PrintHelper, and the local flag is then re-read.
            await CheckAuthz(ModuleKeyCode.PACKAGE_LABLE_PRINT, async delegate
            {
                await DALLALIN.RENRIRA.Android.Business.PrintHelper.ChangeOpenPackageLabelPrintSwitch();
                // The value is re-read from the cache after toggling, and the message reports the
                // resulting state.
                enablePackageLabelPrint = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GlobalConfigBoolValue("packageLabelPrintEnable", true);
                await AlertDialog.ShowInfoMessage("预包装开关" + (enablePackageLabelPrint ? "已开" : "已关"));
            });
        }

        /// <summary>
        /// Asks for confirmation, then for authorisation, before toggling ticket printing.
        /// Declining either step leaves the setting unchanged.
        /// </summary>
        private async Task ChangeOpenTicketPrintSwitch()
        {
            // The current value is re-read before asking, so the prompt's "close" or "open"
            // wording matches the stored setting.
            enableTicketPrint = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GlobalConfigBoolValue("ticketPrintEnable", true);
            if (await AlertDialog.ShowConfirm($"确认要{(enableTicketPrint ? "关闭" : "开启")}打印吗？", "操作提醒", true, true, Size.Small, "确认", "取消") == DialogResult.Yes)
            {
                await CheckAuthz(ModuleKeyCode.OPEN_TICKET, async delegate
                {
                    await DALLALIN.RENRIRA.Android.Business.PrintHelper.ChangeOpenTicketPrintSwitch();
                    // The value is re-read after the toggle, so the header icon follows the stored
                    // setting rather than a local flip.
                    enableTicketPrint = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GlobalConfigBoolValue("ticketPrintEnable", true);
                });
            }
        }

        /// <summary>
        /// Set once per layout instance by OpenReserveFund and never cleared.
        /// </summary>
        private bool isReserveOpned;

        private async Task OpenReserveFund()
        {
            // The flag is set before any await, so the reserve-fund prompt appears at most once
            // per layout instance, even when offline.
            if (isReserveOpned)
            {
                return;
            }
            isReserveOpned = true;
            // Offline, only an error message is shown. Because the flag is already set, the form
            // is not offered again later for this instance.
            if (!DALLALIN.RENRIRA.Android.Business.BusinessConsts.Online)
            {
                await AlertDialog.ShowErrorMessage("网络异常，请检查网络");
            }
            else
            {
                // The form has no header close button, so it has to be closed through its own
                // controls.
                await CheckAuthz(ModuleKeyCode.RESERVE_FUND, async delegate
                {
                    await AlertDialog.ShowDialog<ReserveFundForm, DialogResult>(new DialogCompOption
                    {
                        ShowHeaderCloseButton = false,
                        Title = "备用金",
                        Size = Size.Medium
                    });
                });
            }
        }

        /// <summary>
        /// Backing field for ShowNofityStatus. It starts true, so the notice icon is visible by
        /// default.
        /// </summary>
        private bool _showNotifyStatus = true;

        public bool ShowNofityStatus
        {
            get
            {
                return _showNotifyStatus;
            }
            set
            {
                _showNotifyStatus = value;
            }
        }
        /// <summary>
        /// Busy flag for a notice tap. Set under _lock and cleared when the request returns, or by
        /// the dialog callbacks.
        /// </summary>
        private bool changeStatusParam;

        /// <summary>
        /// Backing field for NotifyStatus.
        /// </summary>
        private bool _notify;
        /// <summary>
        /// Lock object used only in OnChangeNotifyStatus, around the check-and-set of
        /// changeStatusParam.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Count text shown in red next to the notice icon, or empty.
        /// </summary>
        private string notifyStatusText = string.Empty;

        /// <summary>
        /// Setting true starts SettingNoticeCount on every assignment, even when the value is
        /// already true. Setting false only stores the value.
        /// </summary>
        public bool NotifyStatus
        {
            get
            {
                return _notify;
            }
            set
            {
                _notify = value;
                if (_notify)
                {
                    SettingNoticeCount();
                }
            }
        }

        /// <summary>
        /// Fire and forget: the task is not awaited, so callers continue straight away and the
        /// badge text changes later.
        /// </summary>
        private void SettingNoticeCount()
        {
            int noticeStatus = 0;
            // The fetch runs off the render thread. Only the text update is marshalled back
            // through InvokeAsync.
            Task.Run(async delegate
            {
                LogUtil.Info("收银员:" + DALLALIN.RENRIRA.Android.Business.BusinessConsts.Worker.No + "开始接收门店消息列表");
                // The request is made with status 0. A null response is logged as a failure and
                // leaves the badge text unchanged.
                BasePagerResponseData<NoticeDetailInfo> data = await noticeApi.StoreNoticeList(noticeStatus);
                if (data != null)
                {
                    List<NoticeDetailInfo> noticeList = data.ListData;
                    if (noticeList != null)
                    {
                        await InvokeAsync(delegate
                        {
                            // The badge shows the notice count as text and is empty when the list
                            // is empty. A null response or a null list leaves the previous text in
                            // place.
                            if (noticeList.Count > 0)
                            {
                                // The count is shown as plain digits, for example "3" for three
                                // notices.
                                notifyStatusText = noticeList.Count.ToString();
                            }
                            else
                            {
                                notifyStatusText = string.Empty;
                            }
                            LogUtil.Info("收银员:" + DALLALIN.RENRIRA.Android.Business.BusinessConsts.Worker.No + "接收门店消息列表成功");
                        });
                    }
                }
                else
                {
                    LogUtil.Info("收银员:" + DALLALIN.RENRIRA.Android.Business.BusinessConsts.Worker.No + "执行门店接收消息列表失败");
                }
            });
        }

        /// <summary>
        /// On a tap while online, fetches the notice list and opens either the new-message form or
        /// the announcement list, depending on whether the list has entries. Offline taps and taps
        /// made while a request is running do not start a fetch.
        /// </summary>
        private async Task OnChangeNotifyStatus()
        {
            // While offline a tap on the notice icon does nothing.
            if (!DALLALIN.RENRIRA.Android.Business.BusinessConsts.Online)
            {
                return;
            }
            // The lock makes the check and the set of changeStatusParam atomic, so a second tap
            // during loading gets the warning instead of a second request.
            lock (_lock)
            {
                if (changeStatusParam)
                {
                    AlertDialog.ShowErrorMessage("正在加载，请勿多次点击");
                    return;
                }
                changeStatusParam = true;
            }
            int noticeStatus = 0;
            // Awaited, so the tap handler finishes only after the request and any opened form have
            // completed.
            await Task.Run(async delegate
            {
                LogUtil.Info("收银员:" + DALLALIN.RENRIRA.Android.Business.BusinessConsts.Worker.No + "开始接收门店消息列表");
                BasePagerResponseData<NoticeDetailInfo> data = await noticeApi.StoreNoticeList(noticeStatus);
                // The busy flag is cleared as soon as the request returns, whether or not data
                // came back.
                changeStatusParam = false;
                if (data != null)
                {
                    List<NoticeDetailInfo> noticeList = data.ListData;
                    if (noticeList != null)
                    {
                        // The dialog must be opened on the renderer's context, so the form is
                        // chosen and shown inside InvokeAsync.
                        await InvokeAsync(async delegate
                        {
                            // Unread notices open the new-message form. Otherwise the store
                            // announcement list is shown.
                            if (noticeList.Count > 0)
                            {
                                await ShowNoticeForm();
                            }
                            else
                            {
                                await ShowNoticeDetailListForm();
                            }
                            LogUtil.Info("收银员:" + DALLALIN.RENRIRA.Android.Business.BusinessConsts.Worker.No + "接收门店消息列表成功");
                        });
                    }
                }
                else
                {
                    changeStatusParam = false;
                    LogUtil.Info("收银员:" + DALLALIN.RENRIRA.Android.Business.BusinessConsts.Worker.No + "执行门店接收消息列表失败");
                }
            });
        }

        /// <summary>
        /// 打开消息弹出框
        /// </summary>
        private async Task ShowNoticeForm()
        {
            // Opens the new-message form at extra-large size. Its accept callback and its close
            // handler both refresh the count and re-render the layout. Exceptions are logged only.
            try
            {
                await AlertDialog.ShowDialog<NoticeForm, DialogResult>(new DialogCompOption
                {
                    Title = "新消息",
                    Size = Size.ExtraLarge,
                    ComponentParamters = new System.Collections.Generic.Dictionary<string, object>
                {
                    {
                        "OnAcceptClick",
                        EventCallback.Factory.Create<DALLALIN.RENRIRA.Android.Business.TransparentEventArgs>(this, delegate(DALLALIN.RENRIRA.Android.Business.TransparentEventArgs args)
                        {
                            // When notices are marked as read, NotifyStatus = true starts one
                            // count fetch and the call below starts another. Any other action gets
                            // only the call below.
                            if (args.Action == TransparentAction.SettingNoticeStatus)
                            {
                                // Marking notices as read sets NotifyStatus, which triggers a
                                // fresh count fetch.
                                NotifyStatus = true;
                                // Clears the busy flag so the next tap on the notice icon can
                                // fetch again.
                                changeStatusParam = false;
                            }
                            SettingNoticeCount();
                            this.StateHasChanged();
                        })
                    }
                },
                    OnCloseAsync = async delegate
                    {
                        // The count is refreshed when the dialog closes, as well as on accept.
                        SettingNoticeCount();
                        this.StateHasChanged();
                        await Task.CompletedTask;
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "消息通知打开异常");
            }
        }

        /// <summary>
        /// Unlike ShowNoticeForm, it has no close handler. The count refreshes only when the form
        /// reports SettingNoticeStatus.
        /// </summary>
        private async Task ShowNoticeDetailListForm()
        {
            try
            {
                await AlertDialog.ShowDialog<NoticeDetailListForm, DialogResult>(new DialogCompOption
                {
                    Title = "门店公告",
                    Size = Size.ExtraLarge,
                    ComponentParamters = new System.Collections.Generic.Dictionary<string, object>
                {
                    {
                        "OnAcceptClick",
                        EventCallback.Factory.Create<DALLALIN.RENRIRA.Android.Business.TransparentEventArgs>(this, delegate(DALLALIN.RENRIRA.Android.Business.TransparentEventArgs args)
                        {
                            // Marking notices read starts a count fetch through NotifyStatus and
                            // clears the busy flag. Other actions only re-render.
                            if (args.Action == TransparentAction.SettingNoticeStatus)
                            {
                                NotifyStatus = true;
                                changeStatusParam = false;
                            }
                            this.StateHasChanged();
                        })
                    }
                }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "消息通知打开异常");
            }
        }

        /// <summary>
        /// 门店通知changed事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected async Task NotifyChangeEventNotify(object sender, MsgEventArgs args)
        {
            // Handler for "store:notify". Any exception from the setting lookup or the form is
            // caught and logged, so the message bus never sees it.
            try
            {
                string lineSetting = DALLALIN.RENRIRA.Android.Business.BusinessDataCache.Cache.GetLineSystemSet("SYSTEM", "system_pos_notice_alert");
                // When the system setting is exactly "1" the notice form pops up directly.
                // Otherwise only a top message is raised through the "topmain:notify" channel.
                if (!string.IsNullOrEmpty(lineSetting) && lineSetting.Equals("1"))
                {
                    await ShowNoticeForm();
                }
                else
                {
                    // This layout listens on "topmain:notify" itself, so the text comes back
                    // through TopMainEventNotify as an info message.
                    MsgEvent.Send("topmain:notify", (object)new Tuple<MsgShowType, string>(MsgShowType.TOP, "收到新的门店通知，请查看"), null);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "接收后台发布的公告消息发生异常");
            }
        }

        protected async Task TopMainEventNotify(object sender, MsgEventArgs args)
        {
            // Only a Tuple<MsgShowType, string> is shown. Other payloads are ignored, and the show
            // type is not used.
            if (args.Data is Tuple<MsgShowType, string> kv)
            {
                // The second tuple item is shown as an info message.
                await AlertDialog.ShowInfoMessage(kv.Item2);
            }
        }

        /// <summary>
        /// 收到消息，提醒收银员
        /// </summary>
        /// <param name="args"></param>
        protected async Task MsgNotify(object sender, MsgEventArgs args)
        {
            // Payloads that are not MsgNotifyVModel are ignored, as are notify types other than
            // the three handled below.
            if (!(args.Data is MsgNotifyVModel data))
            {
                // Handler for "msgNotify": shows the message text, then asks the takeout page to
                // reload the matching tab.
                return;
            }
            switch (data.NotifyType)
            {
                // New and urged orders reload the pending takeout tab. Refund applications reload
                // the refund tab instead.
                case MsgNotifyType.NewOrder:
                case MsgNotifyType.UrgeOrder:
                    await InvokeAsync(async delegate
                    {
                        // The message shown is data.Data converted with ToString.
                        await AlertDialog.ShowInfoMessage(((object)data.Data).ToString());
                    });
                    // Sent after the info message has been shown. The pair names the takeout order
                    // area and its pending tab.
                    MsgEvent.Send("waimai_reload_data", (object)new Pair<WaimaiEnum, TakeoutOrders.TakeoutTypeEnum>(WaimaiEnum.TakeoutOrder, TakeoutOrders.TakeoutTypeEnum.待处理), null);
                    break;
                case MsgNotifyType.RefundApply:
                    await InvokeAsync(async delegate
                    {
                        await AlertDialog.ShowInfoMessage(((object)data.Data).ToString());
                    });
                    // Same flow as new orders, but the pair names the refund-request tab instead
                    // of the pending tab.
                    MsgEvent.Send("waimai_reload_data", (object)new Pair<WaimaiEnum, TakeoutOrders.TakeoutTypeEnum>(WaimaiEnum.TakeoutOrder, TakeoutOrders.TakeoutTypeEnum.退单申请), null);
                    break;
            }
        }

    }
}
