/*
 * Renders the member information card of the point-of-sale member page and starts the member
 * operations from it. BuildRenderTree wraps a Card whose body, built by BuildBody, shows member
 * and card fields through BuildInfoRow and a column of operation buttons through
 * BuildActionButton. Each operation first passes a module key and a callback to CheckAuthz, and
 * the callback then opens a dialog or navigates to another route. Dialogs close into Refresh,
 * which re-queries the member and sends the new member and its first card out through
 * MemberChanged and CardChanged. NavTo lets a parent set the member and card and go straight into
 * one of three operations.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components
{
    /// <summary>
    /// Member and Card are paired with MemberChanged and CardChanged so a parent can bind them two
    /// ways. This component reads both during rendering and in every operation. It writes them
    /// itself only in NavTo and in the card exchange callback, and Refresh hands new values back to
    /// the parent through the change callbacks.
    /// </summary>
    public class MemberInfoPlanComp : BaseComponent
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Cell Style
        /// </summary>
        [Parameter]
        public string style { get; set; }

        /// <summary>
        /// VIP Attr
        /// </summary>
        [Parameter]
        public Model.Member Member { get; set; }

        /// <summary>
        /// VIP Attr
        /// </summary>
        [Parameter]
        public EventCallback<Model.Member> MemberChanged { get; set; }

        /// <summary>
        /// Card Attr
        /// </summary>
        [Parameter]
        public MemberCard Card { get; set; }

        /// <summary>
        /// Card Attr
        /// </summary>
        [Parameter]
        public EventCallback<MemberCard> CardChanged { get; set; }

        /// <summary>
        /// When false, the edit button and the whole action panel are still rendered but hidden
        /// with display:none, so their handlers stay attached.
        /// </summary>
        [Parameter]
        public bool ShowBtn { get; set; }

        /// <summary>
        /// The body is handed to the Card's BodyTemplate as a RenderFragment pointing at BuildBody,
        /// so it is rebuilt on every render from the current Member and Card.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BootstrapBlazor.Components.Card>(0);
            builder.AddAttribute(1, "class", "m-card");
            builder.AddAttribute(2, "style", style);
            builder.AddAttribute(3, "HeaderTemplate", (RenderFragment)(header => header.AddContent(4, "会员信息")));
            builder.AddAttribute(5, "BodyTemplate", (RenderFragment)BuildBody);
            builder.CloseComponent();
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "info-container");

            builder.OpenElement(2, "div");
            // For example, a null Member or one with an empty OpenId gives the class "info-main
            // wx-member", and a member with an OpenId gives "info-main wx-member-activate".
            builder.AddAttribute(3, "class", "info-main " + (Member == null || StringExtend.IsNullOrEmpty(Member.OpenId) ? "wx-member" : "wx-member-activate"));

            builder.OpenComponent<Button>(4);
            builder.AddAttribute(5, "class", "edit-btn");
            builder.AddAttribute(6, "style", ShowBtn ? "" : "display:none;");
            builder.AddAttribute(7, "Size", Size.Small);
            builder.AddAttribute(8, "IsAsync", true);
            // EditMember reads Member.Mobile without a null check, so the IsDisabled value below,
            // which is true while Member is null, keeps the button from being used without a
            // member.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditMember));
            builder.AddAttribute(10, "ButtonStyle", ButtonStyle.Circle);
            builder.AddAttribute(11, "Color", Color.Light);
            builder.AddAttribute(12, "IsDisabled", Member == null);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(content => content.AddContent(14, "修改")));
            builder.CloseComponent();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "info-row");
            builder.AddMarkupContent(22, "<label>姓名：</label>");
            builder.OpenElement(23, "span");
            builder.AddContent(24, Member?.Name);
            builder.CloseElement();
            // With a null Member the lifted comparison null == 1 is false, so CheckPlusMemberDate
            // is never called with null. The icon appears only for members with IsPlus 1 that it
            // accepts for the current time.
            if (Member?.IsPlus == 1 && OrderUtils.CheckPlusMemberDate(Member, DateTime.Now))
            {
                builder.AddMarkupContent(25, "<img class=\"plus-icon\" src=\"images/member/plus-icon.png\">");
            }
            builder.CloseElement();

            // Null members yield null values, which AddContent renders as empty spans, so the
            // labels still show.
            BuildInfoRow(builder, 30, "<label>性别：</label>", Member?.SexDesc);
            BuildInfoRow(builder, 31, "<label>电话：</label>", Member?.Mobile);
            BuildInfoRow(builder, 32, "<label>生日：</label>", Member?.Birthday);

            builder.OpenComponent<Divider>(33);
            builder.AddAttribute(34, "style", "margin: 0.5rem 0");
            builder.CloseComponent();

            // The card number text comes from GetDisplayCardNo and is empty when no card is
            // loaded.
            BuildInfoRow(builder, 40, "<label>会员卡号：</label>", GetDisplayCardNo());
            BuildInfoRow(builder, 41, "<label>会员等级：</label>", Member?.MemberLevelName);
            // Balance and status come from Card and the other fields from Member, so a member
            // without a card shows blank card fields.
            BuildInfoRow(builder, 42, "<label>卡内余额：</label>", Card?.TotalAmount);
            BuildInfoRow(builder, 43, "<label>零钱余额：</label>", Member?.SmallChangeAmount);
            BuildInfoRow(builder, 44, "<label>卡内积分：</label>", Member?.TotalPoint);
            BuildInfoRow(builder, 45, "<label>卡&nbsp;&nbsp;状&nbsp;&nbsp;态：</label>", Card?.StatusDesc);

            builder.CloseElement();

            // The action panel follows the same ShowBtn hiding rule as the edit button.
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "info-action");
            builder.AddAttribute(52, "style", ShowBtn ? "" : "display:none;");
            builder.OpenComponent<Row>(53);
            builder.AddAttribute(54, "ItemsPerRow", ItemsPerRow.One);
            // Each button gets its own region sequence from 60 upward, so the inner numbers in
            // BuildActionButton can restart at 0 without clashing.
            builder.AddAttribute(55, "ChildContent", (RenderFragment)(buttons =>
            {
                BuildActionButton(buttons, 60, "充值", Recharge);
                BuildActionButton(buttons, 61, "购买PLUS", BuyPlus);
                BuildActionButton(buttons, 62, "积分调整", PointAdjust);
                BuildActionButton(buttons, 63, "储值错冲", MemberRechargeReverse);
                BuildActionButton(buttons, 64, "兑换礼品", MemberExchangeGift);
                BuildActionButton(buttons, 65, "兑换储值", PointExchangeAmount);
                // The four card-state actions share ManageCard and differ only in the module key,
                // which also becomes the dialog title.
                BuildActionButton(buttons, 66, "冻结", () => ManageCard(ModuleKeyCode.MemberCardFreeze));
                BuildActionButton(buttons, 67, "解冻", () => ManageCard(ModuleKeyCode.MemberCardUnFreeze));
                BuildActionButton(buttons, 68, "挂失", () => ManageCard(ModuleKeyCode.MemberCardLoss));
                BuildActionButton(buttons, 69, "解挂", () => ManageCard(ModuleKeyCode.MemberCardUnLoss));
                BuildActionButton(buttons, 70, "退卡", RefundCard);
                BuildActionButton(buttons, 71, "换卡", ExchangeCard);
                BuildActionButton(buttons, 72, "计次充值", TimesRecharge);
                BuildActionButton(buttons, 73, "计次消费", TimesConsume);
                BuildActionButton(buttons, 74, "修改密码", EditPwd);
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// OpenRegion gives each call its own sequence number space. The fixed inner numbers 0 to 4
        /// can be reused by every row, while the caller's distinct sequence argument keeps the rows
        /// apart when renders are compared.
        /// </summary>
        private static void BuildInfoRow(RenderTreeBuilder builder, int sequence, string labelMarkup, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "info-row");
            builder.AddMarkupContent(2, labelMarkup);
            builder.OpenElement(3, "span");
            builder.AddContent(4, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Like BuildInfoRow, this wraps the button in a region keyed by the caller's sequence.
        /// Buttons are disabled while Member is null, and the callbacks also test Member and Card
        /// before they act.
        /// </summary>
        private void BuildActionButton(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Button>(0);
            builder.AddAttribute(1, "IsAsync", true);
            builder.AddAttribute(2, "class", "info-action-btn");
            builder.AddAttribute(3, "Color", Color.Light);
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(5, "IsDisabled", Member == null);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(7, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Formatting is left to MemberBusiness.GetMemberCardNoShow. It receives the face number,
        /// the card number and the member's mobile, which is null when Member is null.
        /// </summary>
        private string GetDisplayCardNo()
        {
            if (Card != null)
            {
                return MemberBusiness.Instance.GetMemberCardNoShow(Card.CardFaceNo, Card.CardNo, Member?.Mobile);
            }

            return string.Empty;
        }

        /// <summary>
        /// Assigns the member and card before the null check, so a null member still overwrites the
        /// current values and then no operation runs. Module ids other than the three compared
        /// below are ignored. For example, (int)ModuleKeyCode.计次充值 with a non-null member goes into
        /// TimesRecharge, which still passes through CheckAuthz first.
        /// </summary>
        public async Task NavTo(int module, Model.Member member, MemberCard card)
        {
            this.Member = member;
            this.Card = card;

            if (this.Member == null) return;
            if ((int)ModuleKeyCode.member_exchange_gift == module)
            {
                await MemberExchangeGift();
            }
            else if ((int)ModuleKeyCode.计次充值 == module)
            {
                await TimesRecharge();
            }
            else if ((int)ModuleKeyCode.计次消费 == module)
            {
                await TimesConsume();
            }
        }

        #region 操作
        /// <summary>
        /// Each operation follows the same two steps. The button handler passes a module key and a
        /// callback to CheckAuthz inside Invoke. The callback receives an AuthVModel, calls
        /// CheckOnline, tests the selected member and card, and then acts.
        /// </summary>
        private async Task ExchangeCard()
        {
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_exchange, ExchangeCardCallback);
            });
            
        }

        /// <summary>
        /// The member test comes before the card test, and both come before the dialog. The
        /// CardChanged value handed to the dialog sets this.Card directly and does not raise this
        /// component's CardChanged. If the dialog raises it before closing, Refresh looks the
        /// member up by the replacement card's number.
        /// </summary>
        private async Task ExchangeCardCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(Member == null, "请选择会员");
                ThrowMsgExIF(Card == null, "无会员卡不能进行换卡操作");
                await AlertDialog.ShowDialog<CardExchangeDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "换卡",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, dynamic>()
                    {
                        {"Member", Member},
                        {"Card", this.Card},
                        {"CardChanged", EventCallback.Factory.Create<MemberCard>(this, v=>Card = v)},
                    },
                    OnCloseAsync = Refresh
                }); ;
            });
        }

        /// <summary>
        /// RefundCard opens no dialog itself. The query in RefundCardCallback decides whether one
        /// appears.
        /// </summary>
        private async Task RefundCard()
        {
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_cancel, RefundCardCallback);
            });
        }

        /// <summary>
        /// Asks the member API whether the card can be refunded before anything is shown. Status 0
        /// with IsCancel 0 shows a notice that the card cannot be refunded. Status 0 with any other
        /// IsCancel opens CardRefundDialog with the response passed as Data. Any non-zero Status
        /// shows the response message instead.
        /// </summary>
        private async Task RefundCardCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(Member == null, "请选择会员");
                ThrowMsgExIF(Card == null, "无会员卡不能进行退卡操作");

                MemberCardCancelCheckResponse response = await new MemberApi().QueryMemberCardRefund(Card.CardNo);
                if (response.Status == 0)
                {
                    if (response.IsCancel == 0)
                    {
                        await AlertDialog.ShowInfoMessage("该卡不可退");
                    }
                    else
                    {
                        await AlertDialog.ShowDialog<CardRefundDialog, DialogResult>(new DialogCompOption()
                        {
                            Title = "退卡",
                            Size = Size.Large,
                            ComponentParamters = new Dictionary<string, dynamic>()
                            {
                                {"Member", Member},
                                {"Card", this.Card},
                                {"Data", response }
                            },
                            OnCloseAsync = Refresh
                        }); ;
                    }
                }
                else
                {
                    await AlertDialog.ShowInfoMessage(response.Message);
                }
            });
        }

        /// <summary>
        /// The lambda captures keyCode so the callback knows which of the four card-state keys
        /// passed CheckAuthz.
        /// </summary>
        private async Task ManageCard(ModuleKeyCode keyCode)
        {
            await Invoke(async () =>
            {
                await CheckAuthz(keyCode, auth => ManageCardCallback(keyCode, auth));
            });
        }

        /// <summary>
        /// The dialog title is the enum member name from keyCode.ToString(). The same key is passed
        /// as KeyCode so CardManagerDialog can tell the operations apart.
        /// </summary>
        private async Task ManageCardCallback(ModuleKeyCode keyCode, AuthVModel auth)
        {
            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(Member == null, "请选择会员");
                ThrowMsgExIF(Card == null, "无会员卡不能进行操作");
                await AlertDialog.ShowDialog<CardManagerDialog, DialogResult>(new DialogCompOption()
                {
                    Title = keyCode.ToString(),
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, dynamic>()
                    {
                        {"Member", Member},
                        {"Card", this.Card},
                        {"KeyCode", keyCode },
                    },
                    OnCloseAsync = Refresh
                }); ;
            });
        }

        private async Task PointAdjust()
        {
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_point_adjust, auth => PointAdjustCallback(auth));
            });
        }

        /// <summary>
        /// Only the member is required here. Card is passed along and may be null.
        /// </summary>
        private async Task PointAdjustCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(Member == null, "请选择会员");
                await AlertDialog.ShowDialog<PointAdjustDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "积分调整",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, dynamic>()
                    {
                        {"Member", Member},
                        {"Card", this.Card},
                    },
                    OnCloseAsync = Refresh
                }); ;
            });
        }

        private async Task PointExchangeAmount()
        {
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_point_change, auth => PointExchangeAmountCallback(auth));
            });
        }

        /// <summary>
        /// Requires both a member and a card before opening PointExchangeAmountDialog.
        /// </summary>
        private async Task PointExchangeAmountCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(Member == null, "请选择会员");
                ThrowMsgExIF(Card == null, "无会员卡不能进行操作");
                await AlertDialog.ShowDialog<PointExchangeAmountDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "积分兑换储值",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, dynamic>()
                    {
                        {"Member", Member},
                        {"Card", this.Card},                        
                    },
                    OnCloseAsync = Refresh
                }); ;
            });
        }

        /// <summary>
        /// Navigates instead of opening a dialog, so Refresh does not follow. The route formats the
        /// bool false as "False" and ends with an empty segment when Card is null; for a mobile of
        /// 123 and no card the path is /member-edit/123/False/.
        /// </summary>
        private async Task EditMember() => await Invoke(async () =>
        {
            await CheckAuthz(ModuleKeyCode.member_edit, auth =>
             {
                 NavigationManager.NavigateTo($"/member-edit/{Member.Mobile}/{false}/{Card?.CardNo}");
                 return Task.CompletedTask;
             });
        });

        private async Task Recharge()
        {
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_recharge, auth => RechargeCallback(auth));
            });
        }

        /// <summary>
        /// Recharge is the only dialog here that also receives the AuthVModel from CheckAuthz,
        /// under the key Auth.
        /// </summary>
        private async Task RechargeCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(Member == null, "请选择会员");
                ThrowMsgExIF(Card == null, "无会员卡不能进行操作");
                await AlertDialog.ShowDialog<CardRechargeDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "会员充值",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, dynamic>()
                    {
                        {"Member", Member},
                        {"Card", this.Card},
                        {"Auth", auth }
                    },
                    OnCloseAsync = Refresh
                }); ;
            });
        }

        private async Task TimesRecharge()
        {
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_invest, auth => TimesRechargeCallback(auth));
            });
        }

        /// <summary>
        /// Only the member is required, so the card may be null when the dialog opens.
        /// </summary>
        private async Task TimesRechargeCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(this.Member == null, "请选择会员");
                await AlertDialog.ShowDialog<MemberRechargeTimesDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "计次充值",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, dynamic>()
                    {
                        {"Member", Member},
                        {"Card", this.Card}
                    },
                    OnCloseAsync = Refresh
                }); ;
            });
        }

        private async Task TimesConsume()
        {
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_retail, auth => TimesConsumeCallback(auth));
            });
        }

        /// <summary>
        /// Uses the same tests as TimesRechargeCallback, but the dialog opens at Size.ExtraLarge.
        /// </summary>
        private async Task TimesConsumeCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(this.Member == null, "请选择会员");
                await AlertDialog.ShowDialog<MemberConsumeTimesDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "计次消费",
                    Size = Size.ExtraLarge,
                    ComponentParamters = new Dictionary<string, dynamic>()
                    {
                        {"Member", Member},
                        {"Card", this.Card}
                    },
                    OnCloseAsync = Refresh
                }); ;
            });
        }

        private async Task BuyPlus()
        {
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_plus, auth => BuyPlusCallback(auth));
            });
        }

        /// <summary>
        /// Requires only a member. After the dialog closes, Refresh reloads the member, so the PLUS
        /// icon condition is checked against the new data.
        /// </summary>
        private async Task BuyPlusCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(this.Member == null, "请选择会员");
                await AlertDialog.ShowDialog<BuyPlusMemberDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "购买PLUS会员",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, dynamic>()
                    {
                        {"Member", Member},
                        {"Card", this.Card}
                    },
                    OnCloseAsync = Refresh
                }); ;
            });
        }

        private async Task EditPwd()
        {
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_cipher, auth => EditPwdCallback(auth));
            });
        }

        /// <summary>
        /// Requires only a member before opening MemberEditPwdDialog.
        /// </summary>
        private async Task EditPwdCallback(AuthVModel auth)
        {
            await Invoke(async () =>
            {
                CheckOnline();
                ThrowMsgExIF(Member == null, "请选择会员");
                await AlertDialog.ShowDialog<MemberEditPwdDialog, DialogResult>(new DialogCompOption()
                {
                    Title = "会员修改密码",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, dynamic>()
                    {
                        {"Member", Member},
                        {"Card", this.Card}
                    },
                    OnCloseAsync = Refresh
                }); ;
            });
        }

        /// <summary>
        /// The member and card tests both run inside the CheckAuthz callback, and the route carries
        /// the card number. No dialog is opened, so no Refresh follows.
        /// </summary>
        private async Task MemberRechargeReverse() =>
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_invest_back, auth =>
                {
                    ThrowMsgExIF(this.Member == null, "请选择会员");
                    ThrowMsgExIF(Card == null, "无会员卡不能进行操作");
                    NavigationManager.NavigateTo($"/member-recharge-reverse/{this.Card.CardNo}");
                    return Task.CompletedTask;
                });
            });

        /// <summary>
        /// Navigates to the gift exchange route keyed by the member's mobile. NavTo calls this
        /// method directly for the member_exchange_gift module.
        /// </summary>
        private async Task MemberExchangeGift() =>
            await Invoke(async () =>
            {
                await CheckAuthz(ModuleKeyCode.member_exchange_gift,
                    auth =>
                    {
                        ThrowMsgExIF(this.Member == null, "请选择会员");
                        NavigationManager.NavigateTo($"/exchange-gift/{this.Member.Mobile}");
                        return Task.CompletedTask;
                    });
            });
        #endregion 操作

        /// <summary>
        /// Runs when any dialog opened above closes. The first delegate re-queries the member and
        /// raises MemberChanged and then CardChanged so a bound parent receives the new values. The
        /// second delegate passed to Invoke raises both callbacks with null.
        /// </summary>
        private async Task Refresh()
        {
            await Invoke(async () =>
            {
                string mbcard = this.Card?.CardNo ?? this.Member.Mobile;//默认以会员卡查找，但是如果会员卡为null则以会员手机查找
                (var result, var newMember) = await MemberBusiness.Instance.QueryMemberInfo(mbcard);
                if (newMember == null)
                {
                    // A missing member is reported by throwing MessageException from inside the
                    // Invoke delegate, so neither change callback in this delegate is raised.
                    throw MessageException.GetException($"不存在此会员");
                }
                // Only the first card in CardList is kept. A null or empty list gives a null card,
                // which is passed on unchanged.
                MemberCard? newCard = newMember.CardList?.FirstOrDefault();
                await MemberChanged.InvokeAsync(newMember);
                await CardChanged.InvokeAsync(newCard);
            }, async () =>
            {
                await MemberChanged.InvokeAsync(null);
                await CardChanged.InvokeAsync(null);
            });
        }
    }
}
