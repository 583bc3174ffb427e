/*
 * Renders a plus-member panel with rows for name (with the plus icon when the plus check passes),
 * mobile, displayed card number, plus end date, balance, points and level name. Unlike the other
 * panels, most rows read Member directly, so the component expects Member to be set before it
 * renders, and only Card may be missing. The plus end date is parsed from its stored string and
 * formatted again as a date for display. The balance row falls back to 0 when there is no Card.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;

public class MemberInfoPartComp_5 : BaseComponent
{
    [Parameter] public Model.Member Member { get; set; }
    [Parameter] public MemberCard Card { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The class is plain "info-main" with no activation class, unlike the panels that check
        // OpenId.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "info-main");
        builder.AddAttribute(2, "b-tt5s29av8r");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "info-row");
        builder.AddAttribute(5, "b-tt5s29av8r");
        builder.AddMarkupContent(6, "<label b-tt5s29av8r>会员姓名：</label>\r\n        ");
        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "b-tt5s29av8r");
        builder.AddContent(9, Member.Name);
        builder.CloseElement();
        // The icon follows the name, and CheckPlusMemberDate runs only when IsPlus equals 1.
        if (Member?.IsPlus == 1 && OrderUtils.CheckPlusMemberDate(Member, DateTime.Now))
        {
            builder.AddMarkupContent(10, "<img class=\"plus-icon\" src=\"images/member/plus-icon.png\" b-tt5s29av8r>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n    ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "info-row");
        builder.AddAttribute(14, "b-tt5s29av8r");
        builder.AddMarkupContent(15, "<label b-tt5s29av8r>手机号码：</label>\r\n        ");
        builder.OpenElement(16, "span");
        builder.AddAttribute(17, "b-tt5s29av8r");
        builder.AddContent(18, Member.Mobile);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n    ");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "info-row");
        builder.AddAttribute(22, "b-tt5s29av8r");
        builder.AddMarkupContent(23, "<label b-tt5s29av8r>会员卡号：</label>\r\n        ");
        builder.OpenElement(24, "span");
        builder.AddAttribute(25, "b-tt5s29av8r");
        builder.AddContent(26, GetDisplayCardNo());
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(27, "\r\n    ");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "info-row");
        builder.AddAttribute(30, "b-tt5s29av8r");
        builder.AddMarkupContent(31, "<label b-tt5s29av8r>PLUS截止时间：</label>\r\n        ");
        builder.OpenElement(32, "span");
        builder.AddAttribute(33, "b-tt5s29av8r");
        // The stored string is parsed to a DateTime and written out again through ToDateString, so
        // the shown format is ToDateString's rather than the stored string's.
        builder.AddContent(34, DateTimeExtend.ToDateString(StringExtend.ToDateTime(Member.PlusEndDateStr)));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(35, "\r\n    ");

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "info-row");
        builder.AddAttribute(38, "b-tt5s29av8r");
        builder.AddMarkupContent(39, "<label b-tt5s29av8r>会员余额：</label>\r\n        ");
        builder.OpenElement(40, "span");
        builder.AddAttribute(41, "b-tt5s29av8r");
        // The ?? 0m makes a missing Card show 0 instead of an empty span; with Card null, the row
        // renders "0".
        builder.AddContent(42, (object)(Card?.TotalAmount ?? 0m));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(43, "\r\n    ");

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "info-row");
        builder.AddAttribute(46, "b-tt5s29av8r");
        builder.AddMarkupContent(47, "<label b-tt5s29av8r>会员积分：</label>\r\n        ");
        builder.OpenElement(48, "span");
        builder.AddAttribute(49, "b-tt5s29av8r");
        // Points come from Member, not Card, so this row has a value even when there is no Card.
        builder.AddContent(50, (object)Member.TotalPoint);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(51, "\r\n    ");

        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "info-row");
        builder.AddAttribute(54, "b-tt5s29av8r");
        builder.AddMarkupContent(55, "<label b-tt5s29av8r>会员等级：</label>\r\n        ");
        builder.OpenElement(56, "span");
        builder.AddAttribute(57, "b-tt5s29av8r");
        builder.AddContent(58, Member.MemberLevelName);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Returns empty without a Card. Otherwise GetMemberCardNoShow builds the display from the face
    /// number, the card number and Member.Mobile, which is read directly and so needs Member set.
    /// </summary>
    private string GetDisplayCardNo()
    {
        if (Card != null)
        {
            return MemberBusiness.Instance.GetMemberCardNoShow(Card.CardFaceNo, Card.CardNo, Member.Mobile);
        }
        else
        {
            return string.Empty;
        }
    }
}
