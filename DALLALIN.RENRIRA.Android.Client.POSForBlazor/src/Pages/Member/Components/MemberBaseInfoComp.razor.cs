/*
 * Renders and validates a member form for adding a member, adding a card or editing a member, and
 * writes the user's input back into the Member parameter. OnInitializedAsync reads member switches
 * from the BusinessDataCache system settings and builds the dropdown and radio lists, preselecting
 * the entries that match the current Member. BuildRenderTree and its helper fragments bind each
 * input either straight to a Member property or to one of the component's selection fields, and
 * Operation decides which groups of inputs are disabled. A parent calls RefreshMember to run
 * CheckData, copy the selections and the encrypted password onto Member, and raise MemberChanged.
 * The static lastCardType carries the chosen card type from one Add session into the next.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Business.Utils;
using System.Linq;
using System.Linq.Expressions;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components
{
    /// <summary>
    /// 会员信息组件代码文件
    /// </summary>
    public class MemberBaseInfoComp : BaseComponent
    {
        #region 绑定属性
        /// <summary>
        /// 会员实体
        /// </summary>
        [Parameter]
        public DALLALIN.RENRIRA.Android.Model.Member Member { get; set; }
        /// <summary>
        /// 操作类型 区分会员及会员卡
        /// </summary>
        [Parameter]
        public MemberOperation Operation { get; set; }

        /// <summary>
        /// 方便父级窗口对新会员修改后刷新数据
        /// </summary>
        [Parameter]
        public EventCallback<DALLALIN.RENRIRA.Android.Model.Member> MemberChanged { get; set; }
        #endregion

        #region 组件变量值
        /// <summary>
        /// 自定义会员样式
        /// </summary>
        [Parameter]
        public string? style { get; set; }
        /// <summary>
        /// 会员卡编号等于会员编号
        /// </summary>
        private bool memberCardEqualMemberNo;
        /// <summary>
        /// 强制会员卡号录入
        /// </summary>
        private bool forceMemberCardNo;
        /// <summary>
        /// 开启储值卡密码
        /// </summary>
        private bool openMemberNoPassword;
        /// <summary>
        /// 检查手机号
        /// </summary>
        private bool checkMemberPhone;
        /// <summary>
        /// 开启储值手机号必填
        /// </summary>
        private bool openMemberNoPhone;
        /// <summary>
        /// 开启姓名必填
        /// </summary>
        private bool openMemberNoName;
        /// <summary>
        /// 会员类型下拉框
        /// </summary>
        private List<SelectedItem> cardTypes;
        /// <summary>
        /// 选中的会员类型
        /// </summary>
        private SelectedItem selectedCardType;
        /// <summary>
        /// 上次选中的卡类型
        /// </summary>
        private static SelectedItem lastCardType;
        /// <summary>
        /// 会员级别下拉框
        /// </summary>
        private List<SelectedItem> memberLevels;
        /// <summary>
        /// 选中的会员级别
        /// </summary>
        private SelectedItem selectedMemberLevel;
        /// <summary>
        /// 性别列表
        /// </summary>
        private List<SelectedItem> sexs;
        /// <summary>
        /// 选中的性别
        /// </summary>
        private SelectedItem selectedSex;
        /// <summary>
        /// 会员类型列表
        /// </summary>
        private List<SelectedItem> memberTypes;
        /// <summary>
        /// 选中的会员类型
        /// </summary>
        private SelectedItem selectedMemberType;
        /// <summary>
        /// 导购员列表
        /// </summary>
        private List<SelectedItem> workers;
        /// <summary>
        /// 选中的导购员
        /// </summary>
        private SelectedItem selectedWorker;
        /// <summary>
        /// 证件类型列表
        /// </summary>
        private List<SelectedItem> cryTypes;
        /// <summary>
        /// 选中的证件类型
        /// </summary>
        private SelectedItem selectedCryType;
        /// <summary>
        /// 日历类型
        /// </summary>
        private List<SelectedItem> calendars;
        /// <summary>
        /// 选中的日历类型
        /// </summary>
        private SelectedItem selectedCalendar;
        /// <summary>
        /// 密码
        /// </summary>
        private string? password;
        /// <summary>
        /// 密码确认
        /// </summary>
        private string? rePassword;
        /// <summary>
        /// 是否实体卡
        /// </summary>
        private bool isEntryCard;
        #endregion

        #region 计算属性
        /// <summary>
        /// 新卡（按卡用好）不允许修改 ，修改（按会员调用）
        /// </summary>
        private bool DisabledForCard
        {
            // True only in AddCard mode. It disables the member's own fields: phone, name, level
            // and every field under more info. The card-related inputs and both password inputs
            // stay editable.
            get
            {
                return Operation == MemberOperation.AddCard;
            }
        }
        /// <summary>
        /// 会员（按会员调用）不允许修改，修改（按卡调用）
        /// </summary>
        private bool DisabledForMember
        {
            // True only in EditMember mode. It disables the card type, the entity card checkbox
            // and the card number, while the member fields stay editable.
            get
            {
                return Operation == MemberOperation.EditMember;
            }
        }
        /// <summary>
        /// 生日
        /// </summary>
        private DateTime Birthday
        {
            // Member keeps the birthday as a string. This property converts it to DateTime for the
            // date picker by calling ToDateTime with BusinessConsts.NullDate. The setter converts
            // the picked date back with ToDateString, so the picker never edits the string
            // directly.
            get
            {
                return Member.Birthday.ToDateTime(BusinessConsts.NullDate);
            }
            set
            {
                Member.Birthday = value.ToDateString();
            }
        }
        #endregion

        #region 界面
        /// <summary>
        /// 构建组件界面
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are literal constants so the renderer can match frames between
            // renders. Each RenderFormItem call gets its own number, and the card number row keeps
            // number 9 whether it is present or not, so toggling that row does not shift the other
            // rows.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "member-form");
            builder.AddAttribute(2, "style", style);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-form");
            // The card type is held in selectedCardType rather than on Member. It is copied to
            // Member.CardTypeId only in RefreshMember.
            RenderFormItem(builder, 5, "卡类型：", Required,
                SelectEditor(DisabledForMember, "请选择卡类型", false, cardTypes, selectedCardType, value => selectedCardType = value, () => selectedCardType));
            RenderFormItem(builder, 6, "实体卡：", null, EntryCardEditor);
            // The member number is disabled in both AddCard and EditMember, so it can only be
            // typed in the other modes. SetMemberNo may also mirror it into the card number.
            RenderFormItem(builder, 7, "会员编号：", null,
                TextEditor(DisabledForCard || DisabledForMember, "不填会自动生成", Member.No, SetMemberNo, () => Member.No));
            // The red asterisk appears only when the phone-required setting is on, matching the
            // check in CheckData.
            RenderFormItem(builder, 8, "手机号：", openMemberNoPhone ? Required : null,
                TextEditor(DisabledForCard, "手机号码", Member.Mobile, value => Member.Mobile = value, () => Member.Mobile));
            // isEntryCard starts from the forced card number setting and changes when the checkbox
            // in EntryCardEditor is toggled. The card number row appears or disappears on the next
            // render.
            if (isEntryCard)
            {
                RenderFormItem(builder, 9, "会员卡号：", Required,
                    TextEditor(DisabledForMember, "会员卡号", Member.CardNo, SetCardNo, () => Member.CardNo));
            }
            RenderFormItem(builder, 10, "会员姓名：", Required,
                TextEditor(DisabledForCard, "会员姓名", Member.Name, value => Member.Name = value, () => Member.Name));
            RenderFormItem(builder, 11, "会员等级：", Required,
                SelectEditor(DisabledForCard, "请选择会员等级", false, memberLevels, selectedMemberLevel, value => selectedMemberLevel = value, () => selectedMemberLevel));
            // The password fields take no disabled flag, so they are editable in every operation.
            // A blank password leaves the stored one unchanged in RefreshMember.
            RenderFormItem(builder, 12, "密码：", Required,
                PasswordEditor(password, value => password = value, () => password));
            RenderFormItem(builder, 13, "确认密码：", Required,
                PasswordEditor(rePassword, value => rePassword = value, () => rePassword));
            builder.CloseElement();
            // The optional member details are rendered inside a Collapse whose items come from
            // MoreInfoItems.
            builder.OpenComponent<Collapse>(14);
            builder.AddAttribute(15, "style", "margin-top: 1rem;");
            builder.AddAttribute(16, "CollapseItems", (RenderFragment)MoreInfoItems);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// 输出一行表单项
        /// </summary>
        private static void RenderFormItem(RenderTreeBuilder builder, int sequence, string label, RenderFragment? mark, RenderFragment content)
        {
            // OpenRegion starts a fresh sequence number scope, so every row can reuse the inner
            // numbers 0 to 6 without clashing with the caller's numbers.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-form-item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-form-label");
            // mark is null for optional rows, and adding a null fragment renders nothing before
            // the label.
            builder.AddContent(4, mark);
            builder.AddContent(5, label);
            builder.CloseElement();
            builder.AddContent(6, content);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 文本输入框
        /// </summary>
        private RenderFragment TextEditor(bool disabled, string placeHolder, string? value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            // Returns a fragment that captures value and the callbacks at call time. The caller
            // rebuilds it on every render, so it shows the current Member value.
            builder.OpenComponent<BootstrapInput<string>>(0);
            builder.AddAttribute(1, "IsDisabled", disabled);
            builder.AddAttribute(2, "PlaceHolder", placeHolder);
            // IsTrim makes the input trim surrounding whitespace from the typed text before it
            // reaches setValue.
            builder.AddAttribute(3, "IsTrim", true);
            builder.AddAttribute(4, "Value", value);
            // The callback is created with this component as its receiver, so the event is
            // dispatched through this component when the setter runs.
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            // ValueExpression names the bound member. The BootstrapBlazor input expects it
            // alongside Value and ValueChanged for two-way binding.
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// 密码输入框
        /// </summary>
        private RenderFragment PasswordEditor(string? value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<BootstrapInput<string>>(0);
            builder.AddAttribute(1, "PlaceHolder", "密码");
            // type is passed through as an HTML attribute, so the typed characters are masked.
            builder.AddAttribute(2, "type", "password");
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// 下拉选择框
        /// </summary>
        private RenderFragment SelectEditor(bool disabled, string placeHolder, bool showSearch, List<SelectedItem> items, SelectedItem value, Action<SelectedItem> setValue, Expression<Func<SelectedItem>> valueExpression) => builder =>
        {
            builder.OpenComponent<Select<SelectedItem>>(0);
            builder.AddAttribute(1, "IsDisabled", disabled);
            builder.AddAttribute(2, "PlaceHolder", placeHolder);
            // ShowSearch is added only when requested, and only the salesperson select requests
            // it. Skipping sequence 3 is fine because each number only has to stay fixed at its
            // call site.
            if (showSearch)
            {
                builder.AddAttribute(3, "ShowSearch", true);
            }
            builder.AddAttribute(4, "Items", items);
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<SelectedItem>(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// 单选列表
        /// </summary>
        private RenderFragment RadioEditor(bool disabled, List<SelectedItem> items, SelectedItem value, Action<SelectedItem> setValue, Expression<Func<SelectedItem>> valueExpression) => builder =>
        {
            // Used for sex and calendar type, which are both fixed two-item lists built in
            // OnInitializedAsync.
            builder.OpenComponent<RadioList<SelectedItem>>(0);
            builder.AddAttribute(1, "class", "m-radio-horizontal");
            builder.AddAttribute(2, "IsDisabled", disabled);
            builder.AddAttribute(3, "Items", items);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<SelectedItem>(this, setValue));
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// 实体卡勾选及重新写卡按钮
        /// </summary>
        private void EntryCardEditor(RenderTreeBuilder builder)
        {
            // The checkbox drives isEntryCard, which decides whether the card number row is shown
            // and required.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "f-r-c-c");
            builder.OpenComponent<Checkbox<bool>>(2);
            builder.AddAttribute(3, "IsDisabled", DisabledForMember);
            builder.AddAttribute(4, "Value", isEntryCard);
            // Assigns the field directly. The re-render that follows the event shows or hides the
            // card number row.
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => isEntryCard = value));
            builder.AddAttribute(6, "ValueExpression", (Expression<Func<bool>>)(() => isEntryCard));
            builder.CloseComponent();
            builder.OpenComponent<BootstrapBlazor.Components.Button>(7);
            // In AddCard mode the rewrite-card button gets the hide class. It stays in the render
            // tree, so the sequence numbers after it do not change.
            builder.AddAttribute(8, "class", Operation == MemberOperation.AddCard ? "hide" : "");
            builder.AddAttribute(9, "style", "margin-left: 1.25rem;");
            builder.AddAttribute(10, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RetryReadNewCard));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(0, "重新写卡")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// 更多信息折叠项
        /// </summary>
        private void MoreInfoItems(RenderTreeBuilder builder)
        {
            // A single collapse item titled 更多信息 wraps MoreInfoContent.
            builder.OpenComponent<CollapseItem>(0);
            builder.AddAttribute(1, "Text", "更多信息");
            builder.AddAttribute(2, "TitleColor", BootstrapBlazor.Components.Color.Primary);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)MoreInfoContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// 更多信息内容
        /// </summary>
        private void MoreInfoContent(RenderTreeBuilder builder)
        {
            // Runs as a separate fragment, so its sequence numbers are independent of those in
            // BuildRenderTree.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-form");
            // Every field in this section is disabled in AddCard mode through DisabledForCard.
            RenderFormItem(builder, 2, "联系电话：", null,
                TextEditor(DisabledForCard, "联系电话", Member.Linkphone, value => Member.Linkphone = value, () => Member.Linkphone));
            RenderFormItem(builder, 3, "会员性别：", null,
                RadioEditor(DisabledForCard, sexs, selectedSex, value => selectedSex = value, () => selectedSex));
            RenderFormItem(builder, 4, "会员类型：", null,
                SelectEditor(DisabledForCard, "请选择会员类型", false, memberTypes, selectedMemberType, value => selectedMemberType = value, () => selectedMemberType));
            // Credit amount and birthday use their own methods because their values are decimal
            // and DateTime rather than string or SelectedItem.
            RenderFormItem(builder, 5, "挂账信用额度：", null, CreditAmountEditor);
            // This is the only select with search enabled. Its list starts with the empty-value
            // placeholder inserted in OnInitializedAsync.
            RenderFormItem(builder, 6, "导购：", null,
                SelectEditor(DisabledForCard, "请选择导购", true, workers, selectedWorker, value => selectedWorker = value, () => selectedWorker));
            RenderFormItem(builder, 7, "证件类型：", null,
                SelectEditor(DisabledForCard, "请选择证件类型", false, cryTypes, selectedCryType, value => selectedCryType = value, () => selectedCryType));
            RenderFormItem(builder, 8, "证件号码：", null,
                TextEditor(DisabledForCard, "证件号码", Member.CryNo, value => Member.CryNo = value, () => Member.CryNo));
            RenderFormItem(builder, 9, "生日类型：", null,
                RadioEditor(DisabledForCard, calendars, selectedCalendar, value => selectedCalendar = value, () => selectedCalendar));
            RenderFormItem(builder, 10, "会员生日：", null, BirthdayEditor);
            RenderFormItem(builder, 11, "家庭住址：", null,
                TextEditor(DisabledForCard, "家庭住址", Member.Address, value => Member.Address = value, () => Member.Address));
            RenderFormItem(builder, 12, "备注说明：", null,
                TextEditor(DisabledForCard, "备注说明", Member.Description, value => Member.Description = value, () => Member.Description));
            builder.CloseElement();
        }

        /// <summary>
        /// 信用额度输入框
        /// </summary>
        private void CreditAmountEditor(RenderTreeBuilder builder)
        {
            // Binds a decimal input straight to Member.CreditAmount, so edits change the member at
            // once rather than waiting for RefreshMember.
            builder.OpenComponent<BootstrapInput<decimal>>(0);
            builder.AddAttribute(1, "IsDisabled", DisabledForCard);
            builder.AddAttribute(2, "PlaceHolder", "信用额度");
            builder.AddAttribute(3, "Value", Member.CreditAmount);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Member.CreditAmount = value));
            builder.AddAttribute(5, "ValueExpression", (Expression<Func<decimal>>)(() => Member.CreditAmount));
            builder.CloseComponent();
        }

        /// <summary>
        /// 生日选择框
        /// </summary>
        private void BirthdayEditor(RenderTreeBuilder builder)
        {
            // The date picker reads and writes through the Birthday property, which converts
            // between DateTime and Member's string form.
            builder.OpenComponent<DatePickerComp>(0);
            builder.AddAttribute(1, "IsDisabled", DisabledForCard);
            builder.AddAttribute(2, "Value", Birthday);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => Birthday = value));
            builder.CloseComponent();
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 刷新会员数据
        /// </summary>
        public async Task RefreshMember()
        {
            // Validation runs before any Member field is assigned from the selections, so a
            // failing CheckData message comes before any copying below.
            CheckData();
            // Card type items carry MemberCardType.Id as Value, as built in OnInitializedAsync.
            Member.CardTypeId = selectedCardType.Value;
            if (selectedMemberLevel != null)
            {
                // Levels are matched by No because the level list uses No as its Value. The
                // matching level supplies Id, No and Name to Member.
                MemberLevel? level = BusinessDataCache.Cache.MemberLevels.FirstOrDefault(o => o.No == selectedMemberLevel.Value);
                ThrowMsgExIF(level == null, "会员等级找不到");
                Member.MemberLevelId = level.Id;
                Member.MemberLevelNo = level.No;
                Member.MemberLevelName = level.Name;
            }
            // The sex items carry "1" or "0", which are converted to the int stored on Member.
            Member.Sex = selectedSex.Value.ToInt();
            // A typed password is encrypted with DesUtils before it is stored. An empty field
            // keeps the existing Member.Password, and a null one becomes an empty string. For
            // example, typing 123456 stores its encrypted form, while leaving both fields blank on
            // an edit keeps the old value.
            if (!password.IsNullOrEmpty())
            {
                Member.Password = DesUtils.EncryptString(password);
            }
            else if (Member.Password == null)
            {
                Member.Password = string.Empty;
            }
            // Optional selections are copied only when one is chosen; otherwise the Member values
            // loaded earlier stay.
            if (selectedMemberType != null)
            {
                Member.MemberTypeNo = selectedMemberType.Value;
            }
            if (selectedWorker != null)
            {
                Member.SalesClerk = selectedWorker.Value;
            }
            if (selectedCryType != null)
            {
                Member.CryTypeNo = selectedCryType.Value;
            }
            // The calendar items carry "1" for 公历 and "0" for 农历, and the resulting int goes to
            // IsSolar.
            Member.IsSolar = selectedCalendar.Value.ToInt();
            // The parent receives the Member through MemberChanged only after every field above
            // has been set.
            await MemberChanged.InvokeAsync(Member);
            // Only an Add remembers the card type. OnInitializedAsync reuses it for the next Add
            // when the member has no matching default card type.
            if (Operation == MemberOperation.Add)
            {
                lastCardType = selectedCardType;
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 检查数据是否合法
        /// </summary>
        private void CheckData()
        {
            // The checks run in order, so the user sees the message of the first rule that fails.
            ThrowMsgExIF(selectedCardType == null, "请选择卡类型");
            // A card number is required whenever the entity card box is ticked.
            ThrowMsgExIF(isEntryCard && Member.CardNo.IsNullOrEmpty(), "会员卡号必填");
            ThrowMsgExIF(openMemberNoPhone && Member.Mobile.IsNullOrEmpty(), "手机号必填");
            // The format check runs only when the phone verification setting is on. The IsNumber
            // check on the next line applies regardless of settings.
            ThrowMsgExIF(checkMemberPhone && !Member.Mobile.IsMobilePhone(), "请输入合法的手机号");
            ThrowMsgExIF(!Member.Mobile.IsNumber(), "请输入合法的手机号");
            ThrowMsgExIF(openMemberNoName && Member.Name.IsNullOrEmpty(), "姓名必填");
            ThrowMsgExIF(selectedMemberLevel == null, "会员等级必选");
            // The password and its confirmation must be equal strings.
            ThrowMsgExIF(password != rePassword, "两次密码输入不一致，请确认");
            // The selected card type is looked up in the cache by Id to read its stored-value
            // fields.
            MemberCardType? cardType = BusinessDataCache.Cache.MemberCardTypes.FirstOrDefault(o => o.Id == selectedCardType.Value);
            ThrowMsgExIF(cardType == null, "卡类型找不到");
            // For example, with openMemberNoPassword off and a card type whose BaseAmount is 100,
            // a new member with no typed and no stored password fails with 密码必填. An edited member
            // that already has a stored password passes.
            if (password.IsNullOrEmpty())
            {
                //不开启储值卡密码，且卡类型为余额卡或储值卡的情况密码必填
                ThrowMsgExIF(!openMemberNoPassword && (cardType.IsStoredValue == 1 || cardType.BaseAmount > 0) && Member.Password.IsNullOrEmpty(), "密码必填");
            }
            else
            {
                // A typed password must be exactly 6 characters long, so 12345 or 1234567 fails.
                ThrowMsgExIF(password.Length != 6, "密码长度必须位6位");
            }
        }
        /// <summary>
        /// 组件初始化
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Base initialization finishes before the cache is read.
            await base.OnInitializedAsync();
            //加载系统设置
            memberCardEqualMemberNo = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "memberCardEqualMemberNo") == "1";
            // Each switch is true only when the setting string equals "1"; any other returned
            // value leaves it off.
            forceMemberCardNo = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "forceMemberCardNo") == "1";
            openMemberNoPassword = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "openMemberNoPassword") == "1";
            // checkMemberPhone reads the memberMobileVerify key, not a key named after the field.
            checkMemberPhone = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "memberMobileVerify") == "1";
            openMemberNoPhone = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "openMemberNoPhone") == "1";
            openMemberNoName = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "openMemberNoName") == "1";

            //读取类型集合
            cardTypes = BusinessDataCache.Cache.MemberCardTypes.Select(o => new SelectedItem
            {
                Text = o.Name,
                Value = o.Id,
            }).ToList();
            // Preselects the type of the member's default card. When DefaultCard is null, the
            // comparison is made against null.
            selectedCardType = cardTypes.FirstOrDefault(o => o.Value == Member.DefaultCard?.CardTypeId);
            // For Add only, the selection falls back to lastCardType. That field is static, so
            // every instance of this component shares it.
            if (selectedCardType == null && Operation == MemberOperation.Add)
            {
                selectedCardType = lastCardType;
            }

            // The level items use No as Value, which matches the lookup in RefreshMember.
            memberLevels = BusinessDataCache.Cache.MemberLevels.Select(o => new SelectedItem
            {
                Text = o.Name,
                Value = o.No
            }).ToList();
            selectedMemberLevel = memberLevels.FirstOrDefault(o => o.Value == Member.MemberLevelNo);

            sexs = new List<SelectedItem>() { new SelectedItem { Text = "男", Value = "1" }, new SelectedItem { Text = "女", Value = "0" } };
            // Sex is compared as a string, so Member.Sex 1 selects 男 and 0 selects 女; any other
            // number leaves nothing selected.
            selectedSex = sexs.FirstOrDefault(o => o.Value == Member.Sex.ToString());

            memberTypes = BusinessDataCache.Cache.MemberTypes.Select(o => new SelectedItem
            {
                Text = o.Name,
                Value = o.No
            }).ToList();
            selectedMemberType = memberTypes.FirstOrDefault(o => o.Value == Member.MemberTypeNo);

            // Only workers with Status 1 are offered.
            workers = BusinessDataCache.Cache.Workers.Where(o => o.Status == 1).Select(o => new SelectedItem
            {
                Text = o.Name,
                Value = o.No,
            }).ToList();
            // The empty-value placeholder at index 0 is selected when Member.SalesClerk is empty.
            // Choosing it writes an empty SalesClerk in RefreshMember.
            workers.Insert(0, new SelectedItem { Text = "请选择...", Value = string.Empty });
            selectedWorker = workers.FirstOrDefault(o => o.Value == Member.SalesClerk);

            cryTypes = new List<SelectedItem>()
            {
                new SelectedItem () {Text = "身份证",Value = "01"},
                new SelectedItem () {Text = "驾照",Value = "02"},
                new SelectedItem () {Text = "军官证",Value = "03"},
                new SelectedItem () {Text = "护照",Value = "04"},
                new SelectedItem () {Text = "学生证",Value = "05"},
                new SelectedItem () {Text = "其他",Value = "06"},
            };
            // Member.CryTypeNo is matched against the fixed codes in the list above.
            selectedCryType = cryTypes.FirstOrDefault(o => o.Value == Member.CryTypeNo);

            calendars = new List<SelectedItem>()
            {
                new SelectedItem () {Text = "公历",Value = "1"},
                new SelectedItem () {Text = "农历",Value = "0"}
            };
            // IsSolar is matched as a string against "1" and "0".
            selectedCalendar = calendars.FirstOrDefault(o => o.Value == Member.IsSolar.ToString());

            // When the forced card number setting is on, the card number row starts visible and
            // required.
            isEntryCard = forceMemberCardNo;
            // Adding a card clears the card number, so a new one has to be entered instead of
            // reusing the existing one.
            if (Operation == MemberOperation.AddCard)
            {
                Member.CardNo = string.Empty;
            }
        }

        /// <summary>
        /// 设置会员编号
        /// </summary>
        /// <param name="value">会员编号</param>
        private void SetMemberNo(string value)
        {
            // The typed number passes through SBCToDBC before it is stored, and is then mirrored
            // to the card number when configured.
            Member.No = value.SBCToDBC();
            SyncNoToCardNo();
        }
        /// <summary>
        /// 设置卡号
        /// </summary>
        /// <param name="value">卡号</param>
        private void SetCardNo(string value)
        {
            // Card numbers pass through the same SBCToDBC step and are mirrored the other way.
            Member.CardNo = value.SBCToDBC();
            SyncCardNoToNo();
        }
        /// <summary>
        /// 同步会员编号到卡号
        /// </summary>
        private void SyncNoToCardNo()
        {
            // Mirroring applies only when the equal-number setting is on and the operation is not
            // EditMember. It assigns the Member property directly rather than calling SetCardNo,
            // so the two fields do not bounce back and forth. For example, typing A001 as the
            // member number sets both No and CardNo to A001.
            if (memberCardEqualMemberNo && Operation != MemberOperation.EditMember)
            {
                //会员卡编号等于会员编号 配置项启用
                Member.CardNo = Member.No;
            }
        }
        /// <summary>
        /// 同步卡号到会员编号
        /// </summary>
        private void SyncCardNoToNo()
        {
            // Mirrors in the opposite direction to SyncNoToCardNo, under the same condition.
            if (memberCardEqualMemberNo && Operation != MemberOperation.EditMember)
            {
                //会员卡编号等于会员编号 配置项启用
                Member.No = Member.CardNo;
            }
        }

        /// <summary>
        /// 重新读取新卡卡号
        /// </summary>
        private Task RetryReadNewCard()
        {
            return Task.CompletedTask;
        }
        #endregion

        /// <summary>
        /// Red asterisk fragment that is passed as mark to RenderFormItem for required rows.
        /// </summary>
        RenderFragment Required = builder => { builder.AddMarkupContent(0, "<label style=\"color:red\">*</label>"); };
    }
}
