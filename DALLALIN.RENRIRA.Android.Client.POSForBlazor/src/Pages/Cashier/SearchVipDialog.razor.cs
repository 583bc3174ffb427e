/*
 * Drives the cashier's member lookup dialog. The operator types, taps or card-reads a phone or
 * card number, and the dialog resolves it to one member with a default card, hands that member to
 * OnAcceptClick and closes. Accept is the common entry point: it normalises the text, then sends
 * an 11-character number to SMS verification, or runs a fuzzy mobile search, or runs a direct
 * lookup that is either auto-judged or typed by the chosen search option. Global and line-sales
 * settings from BusinessDataCache pick each branch, and the chosen option lives in selectedType
 * and _selectStyle. Nested dialogs let the cashier pick among several members or cards, or enter a
 * verification code, and their callbacks re-enter the same lookup methods.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class SearchVipDialog : BaseDialog<DialogResult>
    {

        /// <summary>
        /// 窗口关闭回调方法
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// 查询参数 手机号等
        /// </summary>
        [Parameter]
        public string? Param { get; set; }

        /// <summary>
        /// 显示会员判别选项
        /// </summary>
        private bool memberJudeStyleVisible = false;

        /// <summary>
        /// Search-type options filled in OnInitializedAsync. Each Value is compared with the
        /// member_judge_type setting in ShowJudgeStyle and later parsed by SelectType, so Value
        /// matters more than the display Text.
        /// </summary>
        List<SelectedItem> items = new List<SelectedItem>();

        /// <summary>
        /// The option currently checked by the cashier. SelectJudgeStyle finds it in items and
        /// copies its Value into _selectStyle.
        /// </summary>
        SelectedItem selectedType;

        /// <summary>
        /// 搜索框输入值
        /// </summary>
        string txtValue = string.Empty;

        /// <summary>
        /// 文本框输入值
        /// </summary>
        string TxtValue
        {
            // Reads go straight to the backing field, which the methods below also write directly.
            get { return txtValue; }
            set 
            { 
                // Writes through this property are dropped while disabledKeyboardWhenPrintMember
                // is true. OnTouchClick, RefreshUi and OnReadCardTouchClick assign txtValue
                // directly, so they still change the text.
                if(!disabledKeyboardWhenPrintMember)
                    txtValue = value; 
            }
        }

        /// <summary>
        /// Watermark shown in the search box. ShowJudgeStyle and SelectJudgeStyle replace it with
        /// the text for the selected search type.
        /// </summary>
        string tip = "请输入手机号、卡号";

        protected override async Task OnInitializedAsync()
        {
            // The order here is the order in which ShowJudgeStyle scans for the configured judge
            // type. For the card-number option the Value ("真实卡号") differs from its Text.
            items.Add(new SelectedItem() { GroupName = "searchType", Text = "手机号", Value = "手机号" });
            items.Add(new SelectedItem() { GroupName = "searchType", Text = "扫码", Value = "扫码" });
            items.Add(new SelectedItem() { GroupName = "searchType", Text = "卡号", Value = "真实卡号" });
            items.Add(new SelectedItem() { GroupName = "searchType", Text = "卡面号", Value = "卡面号" });
            items.Add(new SelectedItem() { GroupName = "searchType", Text = "会员编号", Value = "会员编号" });

            // A missing setting falls back to "0". Only an exact "1" turns the flag on; any other
            // value leaves it false.
            var printMemberValue = BusinessDataCache.Cache.GetLineSalesSetting("disabled_keyboard_when_print_member") ?? "0";
            disabledKeyboardWhenPrintMember = printMemberValue=="1"?true:false;

            // Sets the option panel visibility and the watermark before the first render.
            await ShowJudgeStyle();

            // Re-runs ShowJudgeStyle whenever a "setting:change" message arrives, so toggling
            // auto-judge or the judge type updates this dialog while it stays open.
            EventsManager.MsgEvent.Receive("setting:change", (s, e) => this.ShowJudgeStyle());

            await base.OnInitializedAsync();
        }

        //启用快捷键
        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// Binds the close key to Close(DialogResult.Close) and the restore key to a card read.
        /// Each handler goes through InvokeAsync so the work runs on the component's render
        /// context.
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(new Dictionary<string, Func<Task>>() {
                { BusinessConsts.CLOSE_KEY, async () => await this.InvokeAsync(async () => { await Close(DialogResult.Close); }) },
                { BusinessConsts.RESTORY_KEY, async () => await this.InvokeAsync(async () => { await this.OnReadCardTouchClick(); })},
                });

            // Enter runs the full Accept flow and then forces a re-render, since lookups change
            // the text, the tip and the dialogs shown.
            AddEnterKey(async () =>
            {
                await this.Accept();

                //重绘窗口
                await this.InvokeAsync(StateHasChanged);
            });

        }


        /// <summary>
        /// 显示按钮
        /// </summary>
        /// <returns></returns>
        Task ShowJudgeStyle()
        {
            // Auto-judge defaults to true when the setting is absent. In that case the option
            // panel is hidden and the tip is left unchanged.
            var enableAutoJudge = BusinessDataCache.Cache.GlobalConfigBoolValue("member_auto_judge_enable", true);
            if (enableAutoJudge)
            {
                memberJudeStyleVisible = false;
            }
            else
            {
                memberJudeStyleVisible = true;
                var text = string.Empty;
                // Defaults to "手机号", the Value of the first option. If no option's Value matches,
                // selectedType and _selectStyle keep their old values and the watermark is built
                // with empty text.
                var judgeType = BusinessDataCache.Cache.GlobalConfigStringValue("member_judge_type", "手机号");
                foreach (var item in items)
                {
                    if (item.Value == judgeType)
                    {
                        this.selectedType = item;
                        this._selectStyle = item.Value;
                        text = item.Text;
                        break;
                    }
                }

                tip = MemberBusiness.ShowWatermarkText(judgeType, text);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The item argument is not used. SelectJudgeStyle reads selectedType, so that field must
        /// already hold the new choice when this handler runs.
        /// </summary>
        private async Task OnCheckedChanged(SelectedItem item)
        {
            await SelectJudgeStyle();
        }


        /// <summary>
        /// 判断会员样式会员判别风格
        /// </summary>
        async Task SelectJudgeStyle()
        {
            // Persists the chosen option through SaveMemberJudgeStyle, refocuses the search box so
            // typing can continue, and rebuilds the watermark. If selectedType matches no item,
            // nothing is saved and the tip gets empty text.
            var text = string.Empty;
            foreach (var item in items)
            {
                if (item == selectedType)
                {
                    _selectStyle = item.Value;
                    text = item.Text;
                    MemberBusiness.Instance.SaveMemberJudgeStyle(_selectStyle);
                    break;
                }
            }

            await this.searchInput.FocusAsync();
            tip = MemberBusiness.ShowWatermarkText(_selectStyle, text);
            await this.InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// 刷新UI 打开时自动执行
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task RefreshUi(string? param = null)
        {
            //清除记录下来的会员信息
            _member = null;

            // Clears _member first, so the next Accept does a fresh lookup instead of returning an
            // earlier result.
            await this.searchInput.FocusAsync();
            // Marks as active any option whose Value equals the current search text.
            var item = items.Find(x => x.Value == this.txtValue);
            if (item != null)
            {
                item.Active = true;
            }
            // A missing setting counts as "0", and "0" disables the search input. Any other value,
            // such as "1", enables it.
            var printMemberValue = BusinessDataCache.Cache.GetLineSalesSetting("disabled_keyboard_when_print_member") ?? "0";
            //0: 禁用
            this.searchInput.SetDisable(printMemberValue == "0" ? true : false);
            // A non-empty param is trimmed and looked up at once as a member card number. Passing
            // MemberCardNo skips the SelectType fallback in QueryMemberInfo when auto-judge is
            // off.
            if (!string.IsNullOrEmpty(param))
            {
                txtValue = param.Trim();
                await Accept(MemberCardNoType.MemberCardNo);

            }

            await ShowJudgeStyle();
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        async Task OnTouchClick(string value)
        {
            // Focuses the input first so the search box keeps focus after every on-screen key.
            await this.searchInput.FocusAsync();

            // Three command strings are handled specially; any other button value, such as a
            // digit, is appended to the search text.
            switch (value)
            {
                case "clear":
                    {
                        txtValue = string.Empty;
                    }
                    break;
                case "accept":
                    {
                        await Accept();
                    }
                    break;
                case "cancel":
                    {
                        await Close();
                    }
                    break;
                default:
                    {
                        txtValue += value;
                    }
                    break;
            }
        }

        /// <summary>
        /// 查找会员卡
        /// </summary>
        /// <param name="type">查询对象</param>
        async Task Accept(MemberCardNoType type = MemberCardNoType.AllCard)
        {

            // Exceptions are only logged here; SearchVip and the deeper methods show their own
            // error messages.
            try
            {
                //先判断是否已经查询过了,直接触发回调方法
                if (_member != null)
                {
                    await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Value, "", _member));
                    await Close();
                    return;
                }
                // Trims the text and converts full-width characters to half-width. For example, a
                // phone number typed as "１３８…" becomes ASCII digits and passes the 11-character
                // test below.
                var value = this.txtValue.Trim().ToDBC();//转成半角

                if (string.IsNullOrEmpty(value))
                {
                    await AlertDialog.ShowErrorMessage("请输入信息");
                    return;
                }

                // Only 11-character input goes to SMS verification, which is also why
                // CheckMemberMessage can safely take a two-character Substring.
                if (BusinessDataCache.Cache.GlobalConfigBoolValue("check_member_message_enable") && value.Length == 11)
                {
                    //输入的是会员手机号，启用会员短信验证
                    await CheckMemberMessage(value);
                }
                else
                {
                    await SearchVip(value, type);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "查询会员异常");
            }

        }

        /// <summary>
        /// 查询会员卡
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        async Task SearchVip(string value, MemberCardNoType type = MemberCardNoType.AllCard)
        {
            try
            {
                // With judge_member_mobile_enable on, the value is treated as a partial mobile
                // number and may match several members. Otherwise a single direct lookup is made.
                var enableJudgeMobile = BusinessDataCache.Cache.GlobalConfigBoolValue("judge_member_mobile_enable");
                if (enableJudgeMobile)
                {
                    await SearchLikeMember(value);
                }
                else
                {
                    await this.QueryMemberInfo(value, type);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "查询会员异常");
                await AlertDialog.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// 查找会员卡信息
        /// </summary>
        /// <param name="cardNoOrMobile"></param>
        async Task QueryMemberInfo(string cardNoOrMobile, MemberCardNoType type = MemberCardNoType.AllCard)
        {
            await this.InvokeAsync(async () =>
            {
                // When auto-judge is on, MemberBusiness decides the number type itself. Otherwise
                // the caller's type is used, and an AllCard type is narrowed to the option chosen
                // in the dialog through SelectType.
                var autoJudgeType = BusinessDataCache.Cache.GlobalConfigBoolValue("member_auto_judge_enable", true);//获取当前自动判别会员类型是否选中
                // Starts as (AllCard, null), so a lookup that yields nothing leaves Item2 null.
                var memberInfoTable = new Tuple<MemberCardNoType, DALLALIN.RENRIRA.Android.Model.Member?>(MemberCardNoType.AllCard, null);
                if (autoJudgeType)
                {
                    memberInfoTable = await MemberBusiness.Instance.QueryMemberInfo(cardNoOrMobile, true);
                }
                else
                {
                    if (type == MemberCardNoType.AllCard)
                    {
                        type = SelectType();
                    }
                    memberInfoTable = await MemberBusiness.Instance.QueryMemberInfo(type, cardNoOrMobile, true);
                }

                // A null tuple ends silently. A tuple with no member shows "会员不存在".
                if (memberInfoTable != null)
                {
                    if (memberInfoTable.Item2 != null)
                    {
                        var member = memberInfoTable.Item2;
                        // Records which number type actually matched, and attaches the
                        // verification code held by the dialog.
                        member.JudgeCardType = (int)memberInfoTable.Item1;
                        member.IdentificateCode = this._identificateCode;

                        if (member.CardList != null && member.CardList.Count > 0)
                        {
                            // Only cards in normal status count. With none, the member is returned
                            // without a default card. With exactly one, that card becomes the
                            // default. With more, CardList is cut down to the normal cards and the
                            // cashier picks one.
                            var cards = member.CardList.FindAll(x => x.Status == (int)MemberCardStatusEnum.正常);
                            switch (cards.Count)
                            {
                                case 0:
                                    member.DefaultCard = null;
                                    await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Value, "", member));
                                    // In this branch the callback fires before the dialog closes;
                                    // in the single-card branch below, the dialog closes first.
                                    await Close(DialogResult.Close);//cancel可以清除返回值
                                    break;
                                case 1:
                                    member.DefaultCard = cards.First();
                                    await Close(DialogResult.Close);
                                    await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Value, "", member));
                                    break;
                                default:
                                    member.CardList = cards;

                                    await this.InvokeAsync(async () => { await SelectMemberCard(member); });

                                    break;
                            }


                        }
                        else
                        {
                            member.DefaultCard = null;
                            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Value, "", member));
                            await Close(DialogResult.Close);//cancel可以清除返回值
                        }


                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage("会员不存在");
                    }
                }
            });
        }

        /// <summary>
        /// 如果配置模糊搜索变查询模拟会员卡REST接口
        /// </summary>
        /// <param name="value"></param>
        async Task SearchLikeMember(string value)
        {
            try
            {
                // Searches by mobile and expects a list. No rows, or a null result, shows
                // "不存在此会员". One row is re-queried by that member's full mobile through
                // QueryMemberInfo. Several rows open a member picker.
                var memberInfoTable = await MemberBusiness.Instance.QueryMemberInfoByMobile("mobile", value);
                if (memberInfoTable != null)
                {
                    var member = memberInfoTable.ListData;
                    switch (member.Count)
                    {
                        case 0:
                            await AlertDialog.ShowErrorMessage("不存在此会员");
                            break;
                        case 1:
                            await QueryMemberInfo(member.First().Mobile);
                            break;
                        default:
                            await SelectMember(member);
                            break;
                    }
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("不存在此会员");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "模糊查询会员异常");
                await AlertDialog.ShowErrorMessage(ex.Message);
            }
        }


        /// <summary>
        /// 选择会员后
        /// 弹出会员卡列表并选择
        /// </summary>
        public async Task<bool> SelectMember(List<DALLALIN.RENRIRA.Android.Model.Member> member)
        {
            // Returns true only when showing the picker threw; the dialog's own result is not
            // inspected.
            bool isException = false;
            try
            {
                await AlertDialog.ShowDialog<SelectMemberCardDialogComp, DialogResult>(new DialogCompOption()
                {
                    Title = $"选择会员",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        [nameof(SelectMemberCardDialogComp.SelectCardChanged)] = EventCallback.Factory.Create<MemberCard>(this, async (v) =>
                        {
                            // The picked entry's Mobile is fed back into QueryMemberInfo with the
                            // default AllCard type, so card selection and closing happen there.
                            await this.QueryMemberInfo(v.Mobile);
                        }),
                        [nameof(SelectMemberCardDialogComp.Member)] = member
                    }
                });
            }
            catch (Exception e)
            {
                isException = true;
                LogUtil.Error(e, "选择会员卡发生异常");
                await AlertDialog.ShowErrorMessage(e.Message);
            }
            return isException;
        }


        /// <summary>
        /// The caller guarantees an 11-character value. A prefix from 13 through 19 is treated as a
        /// mobile number; anything else goes to an ordinary SearchVip with the AllCard type.
        /// </summary>
        private async Task CheckMemberMessage(string memberMobile)
        {
            //查询会员是否启用短信验证
            var prefix = memberMobile.Substring(0, 2);

            //判断是否为手机号,启用模糊查询
            if (prefix == "13" ||
                prefix == "14" ||
                prefix == "15" ||
                prefix == "16" ||
                prefix == "17" ||
                prefix == "18" ||
                prefix == "19")
            {
                // With auto-judge off and a search type other than Cellphone, the number is
                // searched by that type and no code is sent. Otherwise an SMS code is requested.
                var autoJudgeEnable = BusinessDataCache.Cache.GlobalConfigBoolValue("member_auto_judge_enable", true);//获取当前自动判别会员类型是否选中
                var type = SelectType();
                if (!autoJudgeEnable && type != MemberCardNoType.Cellphone)
                {
                    await SearchVip(memberMobile, type);//按类型直接查询
                }
                else
                {
                    //获取验证码
                    await this.InvokeAsync(async () =>
                    {
                        // The request runs inside Task.Run, and the follow-up dialog is marshalled
                        // back with InvokeAsync. The result is read by key: "status" equal to "1"
                        // means sent, and "msg" carries the reason otherwise.
                        await Task.Run(async () =>
                        {
                            try
                            {
                                await this.AlertDialog.ShowInfoMessage("正在发送验证码...");
                                LogUtil.Info("收银员:" + BusinessConsts.Worker.No + "正在发送验证码识别会员" + memberMobile);
                                var result = await MemberBusiness.Instance.CheckMemberMessage(memberMobile);
                                if (result != null)
                                {
                                    if (result["status"].ToString() == "1")
                                    {
                                        LogUtil.Info($"收银员:{BusinessConsts.Worker.No}发送会员{memberMobile}验证码成功");
                                        await this.InvokeAsync(async () =>
                                        {
                                            //加载输入验证码的窗体
                                            await InputVerification(result["verificationCode"].ToString(), memberMobile);
                                        });
                                    }
                                    else
                                    {
                                        await this.AlertDialog.ShowInfoMessage(result["msg"].ToString());
                                        LogUtil.Info($"收银员:{BusinessConsts.Worker.No}发送会员{memberMobile}验证码失败，原因为{result["msg"]}");
                                    }
                                }
                                else
                                {
                                    // A null response clears the info message with an empty string
                                    // and goes no further.
                                    await this.AlertDialog.ShowInfoMessage("");
                                }
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Error(ex, "发送会员手机验证码异常");
                                await this.AlertDialog.ShowErrorMessage("发送会员手机验证码异常");
                            }
                        });
                    });
                }

            }
            else
            {
                await SearchVip(memberMobile);
            }
        }

        /// <summary>
        /// 选择会员卡
        /// </summary>
        /// <param name="member"></param>
        public async Task<bool> SelectMemberCard(DALLALIN.RENRIRA.Android.Model.Member member)
        {
            // Returns true only when opening the card picker threw.
            bool isException = false;
            try
            {
                await AlertDialog.ShowDialog<SelectMemberCardDialogComp, DialogResult>(new DialogCompOption()
                {
                    Title = $"选择会员卡",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        [nameof(SelectMemberCardDialogComp.SelectCardChanged)] = EventCallback.Factory.Create<MemberCard>(this, async (newMemberCard) =>
                        {
                            // The picked card becomes the default. The callback fires first, then
                            // the dialog closes on the render context.
                            member.DefaultCard = newMemberCard;
                            member.IdentificateCode = this._identificateCode;
                            await this.OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Value, "", member));
                            await this.InvokeAsync(async () => { await this.Close(DialogResult.Close); });
                        }),
                        [nameof(SelectMemberCardDialogComp.Member)] = member
                    },
                });
            }
            catch (Exception e)
            {
                isException = true;
                LogUtil.Error(e, "选择会员卡发生异常");
                await AlertDialog.ShowErrorMessage(e.Message);
            }
            return isException;
        }


        /// <summary>
        /// 显示输入验证码窗口
        /// </summary>
        private async Task InputVerification(string correctResult, string memberMobile)
        {
            try
            {
                // The form receives the mobile and the expected code. Only a Value action whose
                // Data is boolean true continues the search.
                await AlertDialog.ShowDialog<InputVerificationForm, DialogResult>(new DialogCompOption()
                {
                    Title = $"输入验证码",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        [nameof(InputVerificationForm.OnAcceptClick)] = EventCallback.Factory.Create<TransparentEventArgs>(this, async (args) =>
                        {
                            // After a correct code, the lookup runs as SearchVip with the
                            // Cellphone type, so it does not return to SMS verification.
                            if (args.Action == TransparentAction.Value && args.Data is bool isCorrect && isCorrect == true)
                            {
                                //输入正确会员方式下次可以走正常的查询
                                await SearchVip(memberMobile, MemberCardNoType.Cellphone);
                            }
                        }),
                        ["mobile"] = memberMobile,
                        ["correctResult"] = correctResult
                    }
                });
            }
            catch (Exception ex)
            {
                // Failures to open the form are only logged; the cashier sees no message.
                LogUtil.Error(ex, "打开输入验证码窗口发生异常");
            }
        }

        //选择的类型 按钮或者下拉选项框
        string _selectStyle;

        /// <summary>
        /// The search box, used for focusing and for enabling or disabling input.
        /// </summary>
        BootstrapInput<string> searchInput;

        /// <summary>
        /// A previously found member. When it is set, Accept returns it directly without a new
        /// lookup; RefreshUi clears it.
        /// </summary>
        DALLALIN.RENRIRA.Android.Model.Member? _member;

        /// <summary>
        /// Copied onto each returned member's IdentificateCode before OnAcceptClick is raised.
        /// </summary>
        string _identificateCode;

        /// <summary>
        /// Set when the line-sales setting disabled_keyboard_when_print_member is "1"; it blocks
        /// writes through TxtValue.
        /// </summary>
        bool disabledKeyboardWhenPrintMember = false;

        MemberCardNoType SelectType()
        {

            // Returns AllCard when no option is selected. Otherwise _selectStyle is matched
            // against MemberCardNoType member names, and a failed parse leaves the out value as
            // the enum's zero value.
            MemberCardNoType type = MemberCardNoType.AllCard;

            if (!string.IsNullOrWhiteSpace(_selectStyle))
                Enum.TryParse(_selectStyle, out type);

            return type;
        }

        async Task OnReadCardTouchClick()
        {
            try
            {
                (var result, var cardIdOrMessage) = CardDeviceFactory.GetCardDeviceApi().ReadCardNo();

                // ReadCardNo returns a success flag plus either the card id or an error message.
                // On success the id replaces the search text and Accept runs immediately; on
                // failure the message is shown.
                if (result)
                {
                    this.txtValue = cardIdOrMessage;
                    await this.Accept();
                }
                else
                {
                    await this.AlertDialog.ShowErrorMessage(cardIdOrMessage);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "读卡发生异常");
            }
        }
    }
}
