/*
 * Displays a read-only summary of one member's card, contact, level, identity and tag details in a
 * dialog. Its footer buttons and shortcut keys each end the dialog. The cancel and change actions
 * close it with a TransparentEventArgs result whose action (CancelMember or VIP) tells the
 * awaiting caller what to do next. The close key and the close button call Close with no result.
 * BuildRenderTree writes each field through AddInfoItem and each button through AddFooterButton.
 * Both helpers wrap their output in a render region, so their fixed inner sequence numbers stay
 * distinct on every call.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;
namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier;

/// <summary>
/// 会员详细信息
/// </summary>
public class VipDetailInfo : BaseDialog<TransparentEventArgs>
{
    /// <summary>
    /// 样式隔离属性
    /// </summary>
    const string CssScope = "b-s5pvqqhn1v";

    /// <summary>
    /// 会员数据模型
    /// </summary>
    [Parameter]
    public Model.Member member { get; set; } = new Model.Member();

    /// <summary>
    /// 取消会员快捷键
    /// </summary>
    string cancelKey = "c";

    /// <summary>
    /// 更换会员快捷键
    /// </summary>
    string changeVipKey = "r";

    /// <summary>
    /// 取消会员客户端快捷功能键
    /// </summary>
    async Task OnCancelVip()
    {
        // The result carries the CancelMember action back to whoever awaits this dialog; no member
        // data is changed here.
        await Close(new TransparentEventArgs(TransparentAction.CancelMember, "", null));
    }

    /// <summary>
    /// 更换会员客户端快捷功能键
    /// </summary>
    async Task OnChangeVip()
    {
        // The VIP result passes this dialog instance as its third argument, while the cancel
        // result passes null there.
        await Close(new TransparentEventArgs(TransparentAction.VIP, null, this));
    }


    protected override bool EnabledShortcutKey => true;

    protected override void RegisterShortcutKey()
    {
        // Each key string is used both here and inside its footer button label, so changing
        // cancelKey or changeVipKey keeps the shortcut and its label in step.
        AddShortcutKey(new()
        {
            { BusinessConsts.CLOSE_KEY, () => InvokeAsync(async () =>
            {
                await Close();
            }) },
            { cancelKey, () => InvokeAsync(async () =>
            {
                await OnCancelVip();
            }) },
            { changeVipKey, () => InvokeAsync(async () =>
            {
                await OnChangeVip();
            }) },
        });

        // Enter triggers the change action, the same as changeVipKey and the primary footer
        // button.
        AddEnterKey(async () =>
        {
            await OnChangeVip();
            await InvokeAsync(StateHasChanged);
        });
    }

    /// <summary>
    /// 页面布局
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dialog-content");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "dialog-main");
        builder.AddAttribute(5, CssScope);

        builder.OpenComponent<Row>(6);
        builder.AddAttribute(7, "ItemsPerRow", ItemsPerRow.One);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(rowBuilder =>
        {
            // cardNo falls back to an empty string when there is no default card; the other card
            // fields use null-conditional access for the same case.
            var cardNo = member.DefaultCard != null ? member.DefaultCard.CardNo : "";

            AddInfoItem(rowBuilder, 9, "会员卡号：",
                MemberBusiness.Instance.GetMemberCardNoShow(member.DefaultCard?.CardFaceNo, cardNo, member.DefaultCard?.Mobile, null));
            AddInfoItem(rowBuilder, 10, "手机号：", member.Mobile);
            AddInfoItem(rowBuilder, 11, "会员姓名：", member.Name);
            AddInfoItem(rowBuilder, 12, "联系电话：", member.Linkphone);
            AddInfoItem(rowBuilder, 13, "会员等级：",
                member.MemberLevel != null ? member.MemberLevel.Name : BusinessConsts.DEFAULT_EMPTY_CHAR);
            AddInfoItem(rowBuilder, 14, "会员性别：", member.SexDesc);
            AddInfoItem(rowBuilder, 15, "会员类型：", MemberBusiness.Instance.GetMemberTypeName(member.MemberTypeNo));
            // The credit limit is rounded through OrderBusiness.ToRound and shown only when a
            // default card exists; otherwise the cell stays empty.
            AddInfoItem(rowBuilder, 16, "挂账信用额度：",
                member.DefaultCard != null ? OrderBusiness.ToRound(member.DefaultCard.CreditAmount).ToString() : "");
            AddInfoItem(rowBuilder, 17, "导购：", member.SalesClerk);
            AddInfoItem(rowBuilder, 18, "推荐人编码：", member.ReferMemberId);
            AddInfoItem(rowBuilder, 19, "证件类型：", member.CryTypeName);
            AddInfoItem(rowBuilder, 20, "证件号码：", member.CryNo);
            AddInfoItem(rowBuilder, 21, "生日类型：", member.SolarDesc);
            AddInfoItem(rowBuilder, 22, "会员生日：", member.Birthday);

            // Address and remarks each sit in their own nested Row with ColSpan 2, apart from the
            // single-column fields above.
            rowBuilder.OpenComponent<Row>(23);
            rowBuilder.AddAttribute(24, "ColSpan", (int?)2);
            rowBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(spanBuilder =>
            {
                AddInfoItem(spanBuilder, 26, "家庭住址：", member.Address);
            }));
            rowBuilder.CloseComponent();

            rowBuilder.OpenComponent<Row>(27);
            rowBuilder.AddAttribute(28, "ColSpan", (int?)2);
            rowBuilder.AddAttribute(29, "ChildContent", (RenderFragment)(spanBuilder =>
            {
                AddInfoItem(spanBuilder, 30, "备注说明：", member.Description);
            }));
            rowBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<Divider>(31);
        builder.CloseComponent();

        // Tag names are joined with a full-width comma, e.g. tags "A" and "B" show as "A，B"; a
        // null TagList shows an empty value.
        AddInfoItem(builder, 32, "会员标签：",
            member.TagList == null ? "" : string.Join("，", member.TagList.ConvertAll(x => x.Name)));

        builder.OpenComponent<Divider>(33);
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(34, "\r\n    ");

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "m-dialog-footer");
        builder.AddAttribute(37, CssScope);

        // Each label is built as prefix, key, then ")", so with cancelKey "c" this button reads
        // 取消会员(c).
        AddFooterButton(builder, 38, Color.Warning, "取消会员(", cancelKey, OnCancelVip);
        builder.AddMarkupContent(39, "\r\n        ");
        AddFooterButton(builder, 40, Color.Primary, "更换(", changeVipKey, OnChangeVip);
        builder.AddMarkupContent(41, "\r\n        ");
        // This button closes with no result, matching the close shortcut.
        AddFooterButton(builder, 42, Color.Secondary, "关闭(", BusinessConsts.CLOSE_KEY, async () =>
        {
            await Close();
        });

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 输出一行会员信息
    /// </summary>
    static void AddInfoItem(RenderTreeBuilder builder, int sequence, string label, object value)
    {
        // The region gives this call's inner sequence numbers 0 to 3 their own scope, so repeated
        // calls under different outer sequence numbers stay distinct when the render tree is
        // diffed.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, CssScope);
        // The label is inserted as raw markup, while value goes through AddContent and is rendered
        // as encoded text from any object passed in.
        builder.AddMarkupContent(2, label);
        builder.AddContent(3, value);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// 输出底部按钮
    /// </summary>
    void AddFooterButton(RenderTreeBuilder builder, int sequence, Color color, string text, string key, Func<Task> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Button>(0);
        builder.AddAttribute(1, "Color", color);
        // onClick is wrapped as a MouseEventArgs callback bound to this component, so Blazor
        // re-renders this dialog after the handler's task completes.
        builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddMarkupContent(0, text);
            contentBuilder.AddContent(1, key);
            contentBuilder.AddContent(2, ")");
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
