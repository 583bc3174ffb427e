/*
 * A Blazor page for exchanging a member's points for gifts, with the member found by the mobile
 * number in the route. On initialization it loads the member and the first card, then that
 * member's gift list. Ticking a row adds that gift to a selection, and any change to the selection
 * or to a row quantity recomputes the points as the sum of quantity times point over the selected
 * gifts. Submitting asks for confirmation, then validates the card, quantities and balance, and
 * posts the exchange with the typed password. After that it logs the exchange, starts receipt
 * printing without waiting for it, and reloads the data, which empties the selection.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    [Route("/exchange-gift/{mobile}")]
    public class ExchangeGiftPage : Shared.BasePage
    {
        [Parameter]
        public string Mobile { get; set; }

        private string Password { get; set; } = string.Empty;

        /// <summary>
        /// Derived only by OnCalcPoint and shown in a disabled input, so it is not user-entered;
        /// for example, selected gifts of 2 × 50 and 1 × 30 give 130.
        /// </summary>
        private decimal UsePoint { get; set; }

        /// <summary>
        /// Built from the route value, so the back link returns to the index page of the same
        /// member.
        /// </summary>
        private string ReturnUrl => $"member-index/{Mobile}";

        public Model.Member Member { get; set; }

        /// <summary>
        /// First entry of the member's card list; it stays null when the list is empty, and
        /// CheckData checks the card status only when a card exists.
        /// </summary>
        private MemberCard Card { get; set; }

        List<MemberGiftInfo> Gifts = new();
        /// <summary>
        /// Holds the same objects as Gifts, matched by Id, so quantities edited in the table are
        /// read through this list when points are summed and when the exchange is sent.
        /// </summary>
        List<MemberGiftInfo> SelectedGifts = new();

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Runs once, after the first render, when the table markup is in the DOM.
                await JSRuntime.InvokeVoidAsync("initTable");
            }
        }

        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            await LoadData();
        }

        private async Task LoadData()
        {
            await Invoke(async () =>
            {
                // Order matters: LoadGift reads Member.Id, which LoadMember sets.
                await LoadMember();
                await LoadGift();

            });
        }

        private async Task ChangeSelected(MemberGiftInfo item, bool state)
        {
            if (state)
            {
                // The Id check keeps a gift from being added twice if the checkbox reports true
                // again.
                if (!SelectedGifts.Exists(t => t.Id == item.Id))
                {
                    SelectedGifts.Add(item);
                }
            }
            else
            {
                SelectedGifts.RemoveAll(t => t.Id == item.Id);
            }
            // The checkbox calls a plain Func rather than an EventCallback bound to this page, so
            // the page re-renders only because of the explicit StateHasChanged.
            await OnCalcPoint();
            StateHasChanged();
        }

        private async Task LoadMember()
        {
            // Guards the lookup; after it, a missing member stops loading before Card is read from
            // it.
            ThrowMsgExIF(Mobile.IsNullOrEmpty(), "手机号码不能为空");
            Member = await MemberBusiness.Instance.GetMember(Mobile);
            // 会员不能为空
            ThrowMsgExIF(Member == null, "会员找不到");
            Card = Member.CardList.FirstOrDefault();

        }

        private async Task LoadGift()
        {
            Gifts = await MemberBusiness.Instance.QueryMemberGiftInfoList(Member.Id);
            // A new list replaces the old one instead of clearing it, so anything still holding
            // the old list, such as the print task, keeps its items.
            SelectedGifts = new List<MemberGiftInfo>();
        }

        private Task OnCalcPoint()
        {
            // Unselected rows add nothing even if their quantity is above zero.
            UsePoint = SelectedGifts.Sum(o => o.Quantity * o.Point);
            return Task.CompletedTask;
        }

        private async Task Submit()
        {
            var result = await AlertDialog.ShowConfirm($"确认使用{UsePoint}积分兑换礼品", "操作提示");
            if (result == DialogResult.Yes)
            {
                await InvokeInLoading(async () =>
                {
                    // Validation runs only after the user has confirmed, inside the loading
                    // wrapper.
                    await CheckData();

                    // One line per selected gift; for example, quantity 3 at 20 points gives
                    // TotalPoint 60.
                    var listGiftProduct = SelectedGifts.Select(o => new GiftExchangeProduct()
                    {
                        GiftId = o.Id,
                        Point = o.Point,
                        Num = o.Quantity,
                        TotalPoint = (o.Quantity * o.Point)
                    }).ToList();
                    var response = await MemberBusiness.Instance.MemberGiftExchangeProduct(Member.Id, Password, listGiftProduct);
                    await AlertDialog.ShowInfoMessage("兑换成功 剩余积分：" + response.AftTotalPoint);

                    // 记录操作日志
                    string msg = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[兑换礼品]操作,会员号为[{Member.Mobile}],使用积分为[{response.ShouldPoint}]";
                    // The log records ShouldPoint from the server response rather than the locally
                    // computed UsePoint.
                    WriteBizLog(LogAction.回车, ModuleKeyCode.兑换礼品, msg);


                    // Runs on the thread pool and is not awaited, so the page reloads while
                    // printing goes on; it receives the selection list captured before LoadData
                    // replaces the field.
                    _ = Task.Run(async () =>
                     {
                         await PrintHelper.PrintVipRechargeGift(PrintTicketEnum.会员兑换礼品, response, listGiftProduct, SelectedGifts, Member);
                     });

                    // Refreshes the member's points and the gift counts, and leaves no gift
                    // selected.
                    await LoadData();

                });
            }
        }

        private Task CheckData()
        {
            CheckTrainingMode();
            CheckOnline();
            // 会员不能为空
            ThrowMsgExIF(Member == null, "会员不能为空");
            // A member with no card passes this check.
            ThrowMsgExIF(Card != null && Card.Status != (int)MemberCardStatusEnum.正常, $"会员卡状态非法");
            // 礼品明细不能为空
            ThrowMsgExIF(this.SelectedGifts.Count == 0, "请选择兑换商品");
            var errorMsgs = SelectedGifts
                .Select(o =>
                {
                    // 兑换数量不能小于0
                    string msg = string.Empty;
                    // Each gift yields an empty string or one error. A LimitNum of zero or less
                    // means no limit. For example, LimitNum 5, UsedQuantity 3 and Quantity 3 give
                    // 6 > 5, which reports 2 remaining.
                    if (o.Quantity <= 0)
                    {
                        msg = $"商品[{o.Name}]的兑换数量必须大小0";
                    }
                    else if (o.LimitNum > 0 && o.Quantity + o.UsedQuantity > o.LimitNum)
                    {
                        // 兑换数量不能大于剩余可兑换数量(如果设置了可兑换数量)
                        msg = $"商品[{o.Name}]，已兑换{o.UsedQuantity}，剩余可兑换数量：{o.LimitNum - o.UsedQuantity}";
                    }
                    return msg;
                })
                .Where(o => !o.IsNullOrEmpty()).ToList();
            // Every row error is joined into one message, so the user sees all of them at once.
            ThrowMsgExIF(errorMsgs.Count > 0, errorMsgs.JoinString(Environment.NewLine));
            // Compares against the TotalPoint loaded at the last LoadData, not against a fresh
            // balance.
            ThrowMsgExIF(UsePoint > Member.TotalPoint, $"兑换失败！剩余积分不足！需要[{UsePoint}],当前剩余[{Member.TotalPoint}]");

            return Task.CompletedTask;
        }

        /// <summary>
        /// Hand-written render tree. Each sequence number is fixed to its source position, because
        /// Blazor's diff matches frames by these numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<Shared.GoBackNav>(2);
                header.AddAttribute(3, "Url", ReturnUrl);
                header.AddAttribute(4, "Title", "兑换礼品");
                header.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)(main =>
            {
                main.OpenElement(6, "div");
                main.AddAttribute(7, "class", "m-main f-r-c");

                main.OpenElement(8, "div");
                main.AddAttribute(9, "class", "main-left");

                main.OpenElement(10, "div");
                main.AddAttribute(11, "class", "search-wrap m-form-label-width-auto");
                main.OpenComponent<Row>(12);
                main.AddAttribute(13, "ItemsPerRow", ItemsPerRow.Three);
                main.AddAttribute(14, "RowType", RowType.Inline);
                main.AddAttribute(15, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<BootstrapInput<decimal>>(16);
                    row.AddAttribute(17, "ShowLabel", (bool?)true);
                    row.AddAttribute(18, "DisplayText", "本次使用积分：");
                    row.AddAttribute(19, "IsTrim", true);
                    row.AddAttribute(20, "IsDisabled", true);
                    row.AddAttribute(21, "FormatString", "#0.##");
                    row.AddAttribute(22, "Value", UsePoint);
                    row.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => UsePoint = value));
                    row.AddAttribute(24, "ValueExpression", (Expression<Func<decimal>>)(() => UsePoint));
                    row.CloseComponent();

                    row.OpenComponent<BootstrapInput<string>>(25);
                    row.AddAttribute(26, "ShowLabel", (bool?)true);
                    row.AddAttribute(27, "DisplayText", "密码：");
                    row.AddAttribute(28, "type", "password");
                    row.AddAttribute(29, "Value", Password);
                    // Sent unchanged to MemberGiftExchangeProduct on submit.
                    row.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Password = value));
                    row.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => Password));
                    row.CloseComponent();

                    row.OpenComponent<Button>(32);
                    row.AddAttribute(33, "Text", "确认兑换");
                    row.AddAttribute(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                    row.CloseComponent();
                }));
                main.CloseComponent();
                main.CloseElement();

                main.OpenElement(35, "div");
                main.AddAttribute(36, "class", "m-table-wrapper");
                main.OpenElement(37, "div");
                main.AddAttribute(38, "class", "m-table-container");
                main.OpenElement(39, "div");
                main.AddAttribute(40, "class", "m-table-inner");
                main.OpenElement(41, "table");
                main.AddMarkupContent(42, "<colgroup><col style=\"width: 4%;\"><col style=\"width: 16%;\"><col style=\"width: 32%\"><col style=\"width: 6%;\"><col style=\"width: 6%;\"><col style=\"width: 6%;\"><col style=\"width: 16%;\"><col style=\"width: 14%;\"></colgroup>");
                main.AddMarkupContent(43, "<thead><tr><th></th><th>条码</th><th>名称</th><th>规格</th><th>单位</th><th>积分</th><th>兑换数量</th><th>剩余可兑换数量</th></tr></thead>");
                main.OpenElement(44, "tbody");
                // With no gifts, the tbody is rendered empty and no Virtualize component is
                // created.
                if (!Gifts.IsNullOrEmpty())
                {
                    main.OpenComponent<Virtualize<MemberGiftInfo>>(45);
                    main.AddAttribute(46, "Items", Gifts);
                    main.AddAttribute(47, "ChildContent", (RenderFragment<MemberGiftInfo>)(item => line =>
                    {
                        line.OpenElement(48, "tr");
                        // Keying rows by gift Id lets Blazor keep each row's components matched to
                        // the same gift across re-renders.
                        line.SetKey(item.Id);

                        line.OpenElement(49, "td");
                        line.OpenComponent<Checkbox<bool>>(50);
                        // Checked state is read from SelectedGifts on every render, not stored in
                        // the checkbox.
                        line.AddAttribute(51, "Value", SelectedGifts.Exists(t => t.Id == item.Id));
                        line.AddAttribute(52, "OnValueChanged", new Func<bool, Task>(checkedValue => ChangeSelected(item, checkedValue)));
                        line.CloseComponent();
                        line.CloseElement();

                        line.OpenElement(53, "td");
                        line.AddContent(54, item.Barcode);
                        line.CloseElement();

                        line.OpenElement(55, "td");
                        line.AddContent(56, item.Name);
                        line.CloseElement();

                        line.OpenElement(57, "td");
                        line.AddContent(58, item.SpecName);
                        line.CloseElement();

                        line.OpenElement(59, "td");
                        line.AddContent(60, item.UnitName);
                        line.CloseElement();

                        line.OpenElement(61, "td");
                        line.AddContent(62, item.Point);
                        line.CloseElement();

                        line.OpenElement(63, "td");
                        line.OpenComponent<BootstrapInputNumber<decimal>>(64);
                        line.AddAttribute(65, "ShowButton", true);
                        line.AddAttribute(66, "MinusIcon", "fa-solid fa-minus");
                        line.AddAttribute(67, "PlusIcon", "fa-solid fa-plus");
                        line.AddAttribute(68, "Min", "0");
                        line.AddAttribute(69, "Step", "1");
                        line.AddAttribute(70, "Value", item.Quantity);
                        // Writes straight into the shared gift object. Because the callback is
                        // bound to this page, the page re-renders with the new point total.
                        line.AddAttribute(71, "ValueChanged", EventCallback.Factory.Create<decimal>(this, async value =>
                        {
                            item.Quantity = value;
                            await OnCalcPoint();
                        }));
                        line.AddAttribute(72, "ValueExpression", (Expression<Func<decimal>>)(() => item.Quantity));
                        line.CloseComponent();
                        line.CloseElement();

                        line.OpenElement(73, "td");
                        // Display only: CheckData computes the remaining amount from LimitNum and
                        // UsedQuantity instead of this value.
                        line.AddContent(74, item.ValidQuantity);
                        line.CloseElement();

                        line.CloseElement();
                    }));
                    main.CloseComponent();
                }
                // These six closes end, in order, the tbody, the table, m-table-inner,
                // m-table-container, m-table-wrapper and main-left.
                main.CloseElement();
                main.CloseElement();
                main.CloseElement();
                main.CloseElement();
                main.CloseElement();
                main.CloseElement();

                main.OpenElement(75, "div");
                main.AddAttribute(76, "class", "main-right");
                main.OpenComponent<Components.MemberInfoPlanComp>(77);
                main.AddAttribute(78, "style", "height: 100%;");
                main.AddAttribute(79, "ShowBtn", false);
                // The side panel shows the same Member and Card loaded by LoadMember, so it
                // updates after each reload.
                main.AddAttribute(80, "Member", Member);
                main.AddAttribute(81, "Card", Card);
                main.CloseComponent();
                main.CloseElement();

                main.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
