/*
 * A modal dialog that tops up a member's count-based ("times") card for one chosen project,
 * rendered by hand through BuildRenderTree. Picking a project queries the server for recharge
 * schemes. An empty result switches to custom ("free") recharge, where the count, validity days
 * and price are typed in; otherwise a scheme must be picked and it fills those values. The flags
 * _canRecharge and _freeRecharge, set by LoadRechargeScheme and OnSchemeChanged, drive both the
 * form's visibility and the request shape. Submit validates, builds a request, saves the order
 * locally, then either recharges directly or first opens a scan-to-pay dialog whose success
 * callback finishes the recharge.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    public class MemberRechargeTimesDialog : BaseDialog<DialogResult>
    {
        [Parameter]
        public Model.Member Member { get; set; }

        [Parameter]
        public MemberCard Card { get; set; }

        /// <summary>
        /// Holds every cached project, parents and children alike; the dropdown is built from this
        /// whole list and OnSelectedItemChanged looks the chosen id up here.
        /// </summary>
        private List<TimesCountProject> TimesCountProjects { get; set; } = [];

        private List<SelectedItem> SelectedItemsForProject { get; set; }

        private SelectedItem? SelectedItemForProject { get; set; } = null!;

        /// <summary>
        /// Schemes returned by the server for the current project; stays unset until a project has
        /// been picked, and is replaced on each project change.
        /// </summary>
        private List<TimesCountScheme> TimesCountSchemes { get; set; }

        private TimesCountScheme? TimesCountScheme { get; set; } = null;

        private List<PayMode> PayModes { get; set; } = [];

        private PayMode? PayMode { get; set; } = null;

        private TimesCountProject? TimesCountProject { get; set; }

        private Worker? Worker { get; set; } = null;

        private string Descption { get; set; } = string.Empty;

        /// <summary>
        /// In scheme mode this is copied from the scheme's TotalCount; in free mode it is typed by
        /// the user and multiplied by the project price.
        /// </summary>
        private int RechargeTimes { get; set; } = 0;

        /// <summary>
        /// The amount actually charged; GetRequest sends it as ActualAmount, and CheckData rejects
        /// zero or negative values in both modes.
        /// </summary>
        private decimal ReceivableAmount { get; set; } = 0.00m;

        private int GiftTimes { get; set; } = 0;

        private int ValidDays { get; set; } = 0;

        private int TotalTimes => RechargeTimes + GiftTimes;

        /// <summary>
        /// Shown as the payable amount in the summary panel; ReceivableAmount starts equal to it
        /// but can be edited separately.
        /// </summary>
        private decimal PayAmount { get; set; } = 0.00m;

        /// <summary>
        /// True once the form has enough to recharge: in free mode right after the scheme query, in
        /// scheme mode only while a scheme is selected.
        /// </summary>
        private bool _canRecharge = false;

        /// <summary>
        /// Set by LoadRechargeScheme when the project has no schemes; it decides whether GetRequest
        /// sends counts and price or only a scheme id.
        /// </summary>
        private bool _freeRecharge = false;

        private DateTime EndDate { get; set; }

        /// <summary>
        /// Projects and pay modes come from the in-memory cache only, so opening the dialog makes
        /// no network call.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            LoadTimesCountProject();
            LoadPayMode();
        }

        private void LoadPayMode()
        {
            // Keeps only pay types flagged for recharge, and leaves out the one numbered "02".
            PayModes = BusinessDataCache.Cache.PayTypes.Where(o => o.RechargeFlag == 1 && o.No != "02").ToList();
        }

        private void LoadTimesCountProject()
        {
            var projects = BusinessDataCache.Cache.TimesCountProjects;
            // Type 1 marks the parent projects whose children are listed in the details table.
            var parentProjects = projects.Where(o => o.Type == 1).ToList();

            if (parentProjects.IsNullOrEmpty() is false)
            {
                var details = BusinessDataCache.Cache.TimesCountProjectDetails;
                foreach (var project in parentProjects!)
                {
                    // For each parent, its detail rows give the ids of its child items; those ids
                    // are matched back against the same project list to collect the child project
                    // objects.
                    var detailsForProject = details!.Where(o => o.ProjectId == project.Id).ToList();
                    var detailsForProjectIds = detailsForProject.Select(o => o.ItemId).ToList();
                    var realtaions = projects.Where(o => detailsForProjectIds.Contains(o.Id)).ToList();
                    // 设置子项目
                    project.Details = realtaions;
                }
            }

            // The dropdown lists all projects, not just parents, so a child project can also be
            // picked directly.
            this.TimesCountProjects = projects;
            SelectedItemsForProject = this.TimesCountProjects.Select(o => new SelectedItem()
            {
                Text = o.Name,
                Value = o.Id
            }).ToList();

            // The prompt entry sits at index 0 with an empty value; choosing it matches no
            // project, which clears the selection through OnSelectedItemChanged.
            SelectedItemsForProject.Insert(0, new SelectedItem()
            {
                Text = "请选择计次项目",
                Value = string.Empty
            });
        }

        /// <summary>
        /// InvokeInLoading wraps the whole flow with a busy overlay and the "executing, please
        /// wait" text, and the validation step runs before any request is built or saved.
        /// </summary>
        public override async Task Submit()
        {
            await this.InvokeInLoading(async () =>
            {
                CheckData();

                // GetRequest draws a new snowflake TradeNo, so every submit produces a distinct
                // trade number.
                var request = GetRequest();

                var res = await MemberBusiness.Instance.SaveRechargeOrderForTimes(request, Member, TimesCountProject!, TimesCountScheme!, PayMode!);
                // When the local save returns false the recharge is not sent straight away: the
                // scan-to-pay dialog opens, and only its success callback goes on to DoRecharge.
                if (res is false)
                {
                    // The online pay number prefixes the trade number with the store number, e.g.
                    // store S01 and trade 123 give "S01_123".
                    var payNo = $"{BusinessConsts.StoreNo}_{request.TradeNo}";
                    await this.AlertDialog.ShowDialog<ScanPayDialogComp, DialogResult>(new DialogCompOption()
                    {
                        Size = Size.Medium,
                        Title = "扫码支付",
                        ComponentParamters = new Dictionary<string, object?>
                        {
                            ["BusType"] = OnLinePayBusTypeEnum.会员计次充值,
                            ["BusNo"] = request.TradeNo,
                            ["PayNo"] = payNo,
                            ["PayAmount"] = ReceivableAmount,
                            ["OnPaySuccessCallback"] = new Func<ScanPayResult, Task<OnlinePayQuoteVModel>>(async result =>
                            {
                                // The scan result is first recorded against the local order, then
                                // the overload that copies the scanned pay type into the request
                                // completes the recharge.
                                await MemberBusiness.Instance.UpdateRechargeStatusForTimes(result);
                                await DoRecharge(request, result);

                                // Returns the link between the online pay log, the scan pay number
                                // and this recharge's trade number to the scan dialog.
                                return new OnlinePayQuoteVModel()
                                {
                                    OnlinePayLogId = result.OnlinePayLogId,
                                    QuotePayNo = result.PayNo,
                                    QuoteTradeNo = request.TradeNo
                                };
                            })
                        }
                    });
                }
                else
                {
                    await DoRecharge(request);
                }
            }, null, null, "执行中，请稍后...");
        }

        /// <summary>
        /// Replaces the pay type chosen in the form with the one the scan actually used, looked up
        /// by number in the cached pay types; an unknown number goes to ThrowMsgExIF with the
        /// "settlement method not found" message before the request is touched.
        /// </summary>
        private async Task DoRecharge(MemberRechargeTimesRequest request, ScanPayResult result)
        {
            // 获取付款方式
            var pt = BusinessDataCache.Cache.PayTypes.FirstOrDefault(o => o.No == result.PayType);
            ThrowMsgExIF(pt == null, "找不到结算方式");

            request.PayTypeNo = pt.No;
            request.PayTypeName = pt.Name;

            await DoRecharge(request);
        }

        /// <summary>
        /// Shared last step for both pay paths: send the recharge, record the server response
        /// locally, tell the user, write the business log, print, then close.
        /// </summary>
        private async Task DoRecharge(MemberRechargeTimesRequest request)
        {
            var response = await new MemberApi().MemberTimesRecharge(request);
            // The returned order is what the ticket printer needs; the print step below is skipped
            // when it is null.
            var order = await MemberBusiness.Instance.UpdateRechargeStatusForTimes(response);
            var sb = new StringBuilder();
            sb.AppendLine("充值成功！");
            sb.AppendLine($"会员：{response.Name}");
            sb.AppendLine($"项目：{response.ProjectName}");
            sb.AppendLine($"充值次数：{response.RechargeQuantity}");

            // The success message is awaited, so the log, print and close happen only after the
            // user dismisses it.
            await AlertDialog.ShowInfoMessage(sb.ToString());

            // The amount in the log text and the log amount field both come from ActualAmount run
            // through Fen2Yuan, the reverse of the Yuan2FenToInt conversion used in GetRequest.
            string bizContent = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[计次充值]操作,会员号为[{Member.Mobile}],充值项目为[{response.ProjectName}],金额为[{DecimalUtils.Fen2Yuan(request.ActualAmount)}]";
            this.WriteBizLog(LogAction.New, ModuleKeyCode.M_E139, bizContent, "", request.TradeNo, DecimalUtils.Fen2Yuan(request.ActualAmount));

            if (order != null)
            {
                // Printing is started on a background task and not awaited, so closing the dialog
                // does not wait for the printer.
                _ = Task.Run(async () =>
                {
                    await PrintHelper.PrintVipTimesRechargeTicket(PrintTicketEnum.会员计次充值, order);
                });
            }

            // Closes with DialogResult.Close, the same result the Cancel button returns.
            await this.Close(DialogResult.Close);
        }

        /// <summary>
        /// Each rule hands a condition and its message to ThrowMsgExIF, in the order shown, so the
        /// user sees the first failing rule's message.
        /// </summary>
        private void CheckData()
        {
            CheckTrainingMode();
            CheckOnline();
            ThrowMsgExIF(Member == null, "会员不能为空");
            // A missing card passes; only a card that is present must be in normal status.
            ThrowMsgExIF(Card != null && Card.Status != (int)MemberCardStatusEnum.正常, "会员卡状态非法");
            ThrowMsgExIF(TimesCountProject == null, "请选择充值项目");
            // In scheme mode RechargeTimes comes from the scheme's TotalCount, so this also
            // rejects a scheme with a zero count.
            ThrowMsgExIF(RechargeTimes <= 0, "充值次数必需大于0");
            ThrowMsgExIF(GiftTimes < 0, "赠送次数不能为负");
            ThrowMsgExIF(ValidDays < 0, "有效天数不能为负");

            // A scheme is required only outside free mode; in free mode the typed counts replace
            // it.
            ThrowMsgExIF(_freeRecharge is false && TimesCountScheme == null, "请选择充值方案");

            ThrowMsgExIF(PayMode == null, "请选择支付方式");
            // Applies in both modes, so a zero project price in free mode still needs a positive
            // amount typed in by hand.
            ThrowMsgExIF(ReceivableAmount <= 0, "实收金额必需大于0");
        }

        /// <summary>
        /// Builds the request from the dialog state; it assumes CheckData has passed, since Member,
        /// TimesCountProject and PayMode are dereferenced without checks.
        /// </summary>
        private MemberRechargeTimesRequest GetRequest()
        {
            var request = new MemberRechargeTimesRequest();
            request.TradeNo = SnowFlakeUtil.GetIdStr();
            request.MemberId = Member.Id;
            request.ProjectId = TimesCountProject!.Id;
            // Quantity, price and gift count start at zero and are filled only in free mode; in
            // scheme mode the request carries just SchemeId for these values.
            request.RechargeQuantity = 0;
            request.ProjectPrice = 0;
            request.ActualAmount = DecimalUtils.Yuan2FenToInt(ReceivableAmount);
            request.GiftQuantity = 0;
            request.FreeFlag = _freeRecharge ? 1 : 0;
            request.Description = Descption;
            // Empty string when no scheme is selected, which is the free-mode case.
            request.SchemeId = TimesCountScheme?.Id ?? string.Empty;
            request.PayTypeNo = PayMode!.No;
            request.PayTypeName = PayMode.Name;
            // With no salesperson picked, both sales fields are sent as empty strings.
            request.SalesCode = Worker?.No ?? string.Empty;
            request.SalesName = Worker?.Name ?? string.Empty;
            // Validity days are sent in both modes: from the scheme in scheme mode, from the
            // number input in free mode.
            request.ValiditeDays = this.ValidDays;

            if (_freeRecharge)
            {
                request.RechargeQuantity = RechargeTimes;
                // The project price goes through Yuan2FenToInt like ActualAmount; a project
                // without a price is sent as 0.
                request.ProjectPrice = DecimalUtils.Yuan2FenToInt(TimesCountProject?.Price ?? 0.00m);
                request.GiftQuantity = GiftTimes;
            }

            return request;
        }

        /// <summary>
        /// Order matters: the project is found first, the schemes for it are loaded (which also
        /// resets the selected scheme and the mode flags), and only then are counts and amounts
        /// recalculated from the new flags.
        /// </summary>
        private async Task OnSelectedItemChanged(SelectedItem item)
        {
            // An id that matches no project (the prompt entry, for example) leaves
            // TimesCountProject null.
            TimesCountProject = TimesCountProjects.FirstOrDefault(o => o.Id == item?.Value);

            await LoadRechargeScheme();

            // Because LoadRechargeScheme has just cleared the scheme, this always lands in
            // EmptyRechargeInfo, so any earlier counts and amounts are wiped on every project
            // change.
            UpdateRechargeInfo();

            // 更新
            base.StateHasChanged();
        }

        /// <summary>
        /// Called after the scheme component reports a new pick; a cleared pick disables recharge
        /// and empties the figures, while a real pick copies the scheme's values in.
        /// </summary>
        private Task OnSchemeChanged()
        {
            if (TimesCountScheme == null)
            {
                _canRecharge = false;
            }
            else
            {
                _canRecharge = true;
            }

            UpdateRechargeInfo();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Reloads the scheme list for the current member and project, and decides between scheme
        /// mode and free mode from the result.
        /// </summary>
        private async Task LoadRechargeScheme()
        {
            if (TimesCountProject == null)
            {
                // With no project, the list is emptied and recharge disabled without any server
                // call.
                TimesCountSchemes = [];
                _canRecharge = false;
                return;
            }

            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(Member == null, "会员不能为空");
                var val = await new MemberApi().QueryTimesCountRechargeScheme(Member.Id, TimesCountProject.Id);

                // No schemes for this project means free mode, which can recharge at once; with
                // schemes, recharge waits until the user picks one.
                if (val.IsNullOrEmpty())
                {
                    _freeRecharge = true;
                    _canRecharge = true;
                }
                else
                {
                    _freeRecharge = false;
                    _canRecharge = false;
                }

                TimesCountSchemes = val;
                // The previous pick is dropped, since it belonged to the previous project's list.
                TimesCountScheme = null;
            }, () =>
            {
                TimesCountSchemes = [];
                TimesCountScheme = null;
                _canRecharge = false;
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Free-mode recalculation, run when the validity days or the recharge count change; e.g.
        /// price 25.00 and 4 times give PayAmount and ReceivableAmount 100.00, and 30 days give an
        /// end date 30 days after today.
        /// </summary>
        private Task UpdateFreeRechargeInfo()
        {
            PayAmount = (TimesCountProject?.Price ?? 0.00m) * RechargeTimes;
            EndDate = DateTime.Now.Date.AddDays(ValidDays);
            // Overwrites any amount typed into the received-amount field, so an edit there must
            // come after the count and days are set.
            ReceivableAmount = PayAmount;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets counts, amounts and end date from the current mode: free mode and an unpicked
        /// scheme both empty the figures, and a picked scheme copies its values.
        /// </summary>
        private void UpdateRechargeInfo()
        {
            if (_canRecharge)
            {
                // Free mode starts from empty figures; the user's input then drives
                // UpdateFreeRechargeInfo.
                if (_freeRecharge)
                {
                    // 清空
                    EmptyRechargeInfo();
                    return;
                }

                if (TimesCountScheme == null)
                {
                    // 清空
                    EmptyRechargeInfo();
                    return;
                }

                // E.g. a scheme with TotalCount 10, ValiditeDays 90 and Amount 300 gives 10 times,
                // 0 gift, 90 days, 300 payable and received, and an end date 90 days after today.
                RechargeTimes = TimesCountScheme.TotalCount;
                // Scheme mode never carries gift times, so TotalTimes equals the scheme count.
                GiftTimes = 0;
                ValidDays = TimesCountScheme.ValiditeDays;
                PayAmount = TimesCountScheme.Amount;
                ReceivableAmount = PayAmount;
                EndDate = DateTime.Now.Date.AddDays(ValidDays);

                return;
            }

            EmptyRechargeInfo();
        }

        /// <summary>
        /// Resets the figures shown and sent; ValidDays starts at 365 rather than 0, while EndDate
        /// shows the null date until a days or count edit recomputes it.
        /// </summary>
        private void EmptyRechargeInfo()
        {
            RechargeTimes = 0;
            GiftTimes = 0;
            PayAmount = 0.00m;
            ReceivableAmount = 0.00m;
            ValidDays = 365;
            EndDate = BusinessConsts.NullDate;
        }

        /// <summary>
        /// The salesperson picker opens only after CheckAuthz for module M_E116 calls back.
        /// </summary>
        private async Task OnSelectWorker()
        {
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.M_E116, async auth =>
                {
                    await OnSelectWorkerCallback(auth);
                });
            });
        }

        private Task OnCancelWorker()
        {
            Worker = null;

            return Task.CompletedTask;
        }

        /// <summary>
        /// The auth argument is not read; the dialog receives the current worker and writes the
        /// choice back through SelectedWorkerChanged, which may set it to null.
        /// </summary>
        private async Task OnSelectWorkerCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                // 弹窗，让用户选择营业员
                await AlertDialog.ShowDialog<SelectWorkerDialogComp, Worker>(new DialogCompOption()
                {
                    Title = "选择营业员",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        ["SelectedWorker"] = Worker,
                        ["SelectedWorkerChanged"] = EventCallback.Factory.Create<Worker?>(this, v =>
                        {
                            Worker = v;
                        })
                    }
                });
            });
        }

        /// <summary>
        /// Lays out a two-column row: the form panel spans both columns, followed by a right column
        /// with a member info card and a summary card, then a footer with the Recharge and Cancel
        /// buttons. Sequence numbers restart inside each nested RenderFragment, since each fragment
        /// has its own builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main m-row-height-full");
            builder.OpenComponent<Row>(4);
            builder.AddAttribute(5, "ItemsPerRow", ItemsPerRow.Two);
            builder.AddAttribute(6, "ChildContent", new RenderFragment(main =>
            {
                main.OpenComponent<Row>(0);
                main.AddAttribute(1, "ColSpan", 2);
                main.AddAttribute(2, "ChildContent", new RenderFragment(BuildFormPanel));
                main.CloseComponent();

                main.OpenElement(3, "div");
                main.AddAttribute(4, "class", "dialog-main-right");

                main.OpenComponent<BootstrapBlazor.Components.Card>(5);
                main.AddAttribute(6, "class", "c-card");
                main.AddAttribute(7, "BodyTemplate", new RenderFragment(body =>
                {
                    body.OpenComponent<MemberInfoPartComp_4>(0);
                    body.AddAttribute(1, "Member", Member);
                    body.AddAttribute(2, "Card", Card);
                    body.CloseComponent();
                }));
                main.CloseComponent();

                main.OpenComponent<BootstrapBlazor.Components.Card>(8);
                main.AddAttribute(9, "class", "c-card");
                main.AddAttribute(10, "BodyTemplate", new RenderFragment(BuildSummaryPanel));
                main.CloseComponent();

                main.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-dialog-footer");

            builder.OpenComponent<Button>(9);
            builder.AddAttribute(10, "Text", "充值(Enter)");
            // Wired straight to Submit, so a click runs the full validate, save and pay flow.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.CloseComponent();

            builder.OpenComponent<Button>(12);
            builder.AddAttribute(13, "Text", "取消");
            builder.AddAttribute(14, "Color", Color.Secondary);
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                await Close(DialogResult.Close);
            }));
            builder.CloseComponent();

            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the left-hand form; the free-mode rows stay in the tree and are only hidden by
        /// style, so their values persist while switching modes.
        /// </summary>
        private void BuildFormPanel(RenderTreeBuilder builder)
        {
            // Visible only in free mode with recharge enabled: the style is "
            // margin-top:0.625rem;" when shown and "display:none; margin-top:0.625rem;" when
            // hidden.
            var freeRechargeStyle = (_canRecharge && _freeRecharge ? "" : "display:none;") + " margin-top:0.625rem;";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-main-left m-form");

            builder.OpenComponent<Row>(2);
            builder.AddAttribute(3, "ItemsPerRow", ItemsPerRow.Three);
            builder.AddAttribute(4, "ChildContent", new RenderFragment(row =>
            {
                row.AddMarkupContent(0, "<div class=\"m-form-label\">充值项目：</div>");
                row.OpenComponent<Row>(1);
                row.AddAttribute(2, "ColSpan", 3);
                row.AddAttribute(3, "ChildContent", new RenderFragment(cell =>
                {
                    cell.OpenComponent<Select<SelectedItem>>(0);
                    cell.AddAttribute(1, "Items", SelectedItemsForProject);
                    // The change handler, not the Value binding, runs the project lookup and
                    // scheme loading; ValueChanged only keeps the selected item in sync.
                    cell.AddAttribute(2, "OnSelectedItemChanged", new Func<SelectedItem, Task>(OnSelectedItemChanged));
                    cell.AddAttribute(3, "Value", SelectedItemForProject);
                    cell.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<SelectedItem>(this, v => SelectedItemForProject = v));
                    cell.AddAttribute(5, "ValueExpression", (Expression<Func<SelectedItem?>>)(() => SelectedItemForProject));
                    cell.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Row>(5);
            builder.AddAttribute(6, "ItemsPerRow", ItemsPerRow.Three);
            builder.AddAttribute(7, "ChildContent", new RenderFragment(row =>
            {
                row.AddMarkupContent(0, "<div class=\"m-form-label\">充值方案：</div>");
                row.OpenComponent<Row>(1);
                row.AddAttribute(2, "ColSpan", 3);
                row.AddAttribute(3, "ChildContent", new RenderFragment(cell =>
                {
                    cell.OpenComponent<TimesCountSchemeComp>(0);
                    cell.AddAttribute(1, "Schemes", TimesCountSchemes);
                    cell.AddAttribute(2, "SelectedScheme", TimesCountScheme);
                    // Assigns the pick before calling OnSchemeChanged, since that method reads
                    // TimesCountScheme to set _canRecharge and the figures.
                    cell.AddAttribute(3, "SelectedSchemeChanged", EventCallback.Factory.Create<TimesCountScheme>(this, v =>
                    {
                        TimesCountScheme = v;
                        return OnSchemeChanged();
                    }));
                    cell.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "style", freeRechargeStyle);
            builder.OpenComponent<Row>(10);
            builder.AddAttribute(11, "ItemsPerRow", ItemsPerRow.Three);
            builder.AddAttribute(12, "ChildContent", new RenderFragment(row =>
            {
                row.OpenComponent<Row>(0);
                row.AddAttribute(1, "ColSpan", 2);
                row.AddAttribute(2, "ChildContent", new RenderFragment(cell =>
                {
                    cell.OpenComponent<Checkbox<bool>>(0);
                    cell.AddAttribute(1, "class", "m-form-checkbox");
                    // The checkbox is disabled because free mode is set only by the scheme query;
                    // it shows the mode and cannot change it.
                    cell.AddAttribute(2, "IsDisabled", true);
                    cell.AddAttribute(3, "ShowAfterLabel", true);
                    cell.AddAttribute(4, "DisplayText", "自定义充值");
                    cell.AddAttribute(5, "Value", _freeRecharge);
                    cell.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => _freeRecharge = v));
                    cell.AddAttribute(7, "ValueExpression", (Expression<Func<bool>>)(() => _freeRecharge));
                    cell.CloseComponent();
                }));
                row.CloseComponent();

                row.AddMarkupContent(3, "<div class=\"m-form-label\">有效天数：</div>");
                row.OpenComponent<BootstrapInputNumber<int>>(4);
                row.AddAttribute(5, "style", "width: 6.25rem;");
                row.AddAttribute(6, "Min", "0");
                row.AddAttribute(7, "Step", "1");
                row.AddAttribute(8, "Value", ValidDays);
                row.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int>(this, v =>
                {
                    ValidDays = v;
                    // Changing days recomputes the end date and also re-derives the amounts from
                    // price and count.
                    return UpdateFreeRechargeInfo();
                }));
                row.AddAttribute(10, "ValueExpression", (Expression<Func<int>>)(() => ValidDays));
                row.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "style", freeRechargeStyle);
            builder.OpenComponent<Row>(15);
            builder.AddAttribute(16, "ItemsPerRow", ItemsPerRow.Three);
            builder.AddAttribute(17, "ChildContent", new RenderFragment(row =>
            {
                row.AddMarkupContent(0, "<div class=\"m-form-label\">充值次数：</div>");
                row.OpenComponent<BootstrapInputNumber<int>>(1);
                row.AddAttribute(2, "style", "width: 6.25rem;");
                row.AddAttribute(3, "Min", "0");
                row.AddAttribute(4, "Step", "1");
                row.AddAttribute(5, "Value", RechargeTimes);
                row.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<int>(this, v =>
                {
                    RechargeTimes = v;
                    // Changing the count recomputes PayAmount and ReceivableAmount from the
                    // project price.
                    return UpdateFreeRechargeInfo();
                }));
                row.AddAttribute(7, "ValueExpression", (Expression<Func<int>>)(() => RechargeTimes));
                row.CloseComponent();

                row.AddMarkupContent(8, "<div class=\"m-form-label\">赠送次数：</div>");
                row.OpenComponent<BootstrapInputNumber<int>>(9);
                row.AddAttribute(10, "style", "width: 6.25rem;");
                row.AddAttribute(11, "Min", "0");
                row.AddAttribute(12, "Step", "1");
                row.AddAttribute(13, "Value", GiftTimes);
                // Gift times change only TotalTimes in the summary; they do not affect any amount.
                row.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<int>(this, v => GiftTimes = v));
                row.AddAttribute(15, "ValueExpression", (Expression<Func<int>>)(() => GiftTimes));
                row.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<Row>(18);
            builder.AddAttribute(19, "ItemsPerRow", ItemsPerRow.Three);
            builder.AddAttribute(20, "ChildContent", new RenderFragment(row =>
            {
                row.AddMarkupContent(0, "<div class=\"m-form-label\">实收金额：</div>");
                row.OpenComponent<Row>(1);
                row.AddAttribute(2, "ColSpan", 3);
                row.AddAttribute(3, "ChildContent", new RenderFragment(cell =>
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "class", "f-r-r-r");
                    cell.OpenComponent<BootstrapInputNumber<decimal>>(2);
                    cell.AddAttribute(3, "style", "width: 6.25rem;");
                    cell.AddAttribute(4, "Min", "0");
                    cell.AddAttribute(5, "Step", "1");
                    cell.AddAttribute(6, "Value", ReceivableAmount);
                    // Editable in both modes; this value, not PayAmount, is what gets charged.
                    cell.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => ReceivableAmount = v));
                    cell.AddAttribute(8, "ValueExpression", (Expression<Func<decimal>>)(() => ReceivableAmount));
                    cell.CloseComponent();
                    cell.CloseElement();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Row>(21);
            builder.AddAttribute(22, "ChildContent", new RenderFragment(row =>
            {
                row.OpenComponent<PayModeComp>(0);
                // The pay-mode list is passed with IsMergeScanPay set; the chosen mode is what
                // GetRequest sends unless a scan payment replaces it.
                row.AddAttribute(1, "IsMergeScanPay", true);
                row.AddAttribute(2, "PayModes", PayModes);
                row.AddAttribute(3, "SelectedMode", PayMode);
                row.AddAttribute(4, "SelectedModeChanged", EventCallback.Factory.Create<PayMode>(this, v => PayMode = v));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Row>(23);
            builder.AddAttribute(24, "ItemsPerRow", ItemsPerRow.Three);
            builder.AddAttribute(25, "ChildContent", new RenderFragment(row =>
            {
                row.AddMarkupContent(0, "<div class=\"m-form-label\">营业员：</div>");
                row.OpenComponent<Row>(1);
                row.AddAttribute(2, "ColSpan", 3);
                row.AddAttribute(3, "ChildContent", new RenderFragment(cell =>
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "class", "f-r-r-r");

                    cell.OpenElement(2, "label");
                    // Shows the chosen salesperson's name, or nothing after Cancel clears it.
                    cell.AddContent(3, Worker?.Name ?? string.Empty);
                    cell.CloseElement();

                    cell.OpenComponent<Button>(4);
                    cell.AddAttribute(5, "Text", "选择");
                    cell.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectWorker));
                    cell.CloseComponent();

                    cell.OpenComponent<Button>(7);
                    cell.AddAttribute(8, "Text", "取消");
                    cell.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelWorker));
                    cell.CloseComponent();

                    cell.CloseElement();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Row>(26);
            builder.AddAttribute(27, "ItemsPerRow", ItemsPerRow.Three);
            builder.AddAttribute(28, "ChildContent", new RenderFragment(row =>
            {
                row.AddMarkupContent(0, "<div class=\"m-form-label\">充值备注：</div>");
                row.OpenComponent<Row>(1);
                row.AddAttribute(2, "ColSpan", 3);
                row.AddAttribute(3, "ChildContent", new RenderFragment(cell =>
                {
                    cell.OpenComponent<BootstrapInput<string>>(0);
                    // The remark input trims its text before writing to Descption, and that value
                    // goes into the request's Description.
                    cell.AddAttribute(1, "IsTrim", true);
                    cell.AddAttribute(2, "Value", Descption);
                    cell.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, v => Descption = v));
                    cell.AddAttribute(4, "ValueExpression", (Expression<Func<string>>)(() => Descption));
                    cell.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Read-only summary recomputed on each render: e.g. 10 recharge and 2 gift times show 12,
        /// followed by PayAmount and the end date.
        /// </summary>
        private void BuildSummaryPanel(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMarkupContent(1, "<label>充值到账次数：</label>");
            builder.OpenElement(2, "span");
            builder.AddContent(3, TotalTimes);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<Divider>(4);
            builder.CloseComponent();

            builder.OpenElement(5, "div");
            builder.AddMarkupContent(6, "<label>应付金额：</label>");
            builder.OpenElement(7, "span");
            builder.AddContent(8, PayAmount);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<Divider>(9);
            builder.CloseComponent();

            builder.OpenElement(10, "div");
            builder.AddMarkupContent(11, "<label>有效期至：</label>");
            builder.OpenElement(12, "span");
            // Shows the null date from EmptyRechargeInfo until a scheme is picked or a free-mode
            // days or count edit sets a real date.
            builder.AddContent(13, EndDate.ToDateString());
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
