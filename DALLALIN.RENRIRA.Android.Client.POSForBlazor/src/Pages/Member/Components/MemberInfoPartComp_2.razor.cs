/*
 * Renders a three-row member panel with the card number, the name plus an optional plus icon, and
 * the phone number. These sit inside a div whose inline style comes from the style parameter.
 * Unlike the OpenId-aware panels, it sets no activation class on the outer div. Member and Card
 * are read null-conditionally, so the panel still renders, with empty values, before its data is
 * set.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;

public class MemberInfoPartComp_2 : BaseComponent
{
    [Parameter] public string style { get; set; }
    [Parameter] public Model.Member Member { get; set; }
    [Parameter] public MemberCard Card { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "info-main");
        // A null style leaves the attribute out, because Blazor drops null string attributes on
        // elements.
        builder.AddAttribute(2, "style", style);
        builder.AddAttribute(3, "b-jpfncp91ab");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "info-row");
        builder.AddAttribute(6, "b-jpfncp91ab");
        builder.AddMarkupContent(7, "<label b-jpfncp91ab>会员卡号：</label>\r\n        ");
        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "b-jpfncp91ab");
        builder.AddContent(10, GetDisplayCardNo());
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n    ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "info-row");
        builder.AddAttribute(14, "b-jpfncp91ab");
        builder.AddMarkupContent(15, "<label b-jpfncp91ab>姓名：</label>\r\n        ");
        builder.OpenElement(16, "span");
        builder.AddAttribute(17, "b-jpfncp91ab");
        builder.AddContent(18, Member?.Name);
        builder.CloseElement();
        // The icon sits inside the name row after the name span. A null Member short-circuits to
        // false before the date check runs.
        if (Member?.IsPlus == 1 && OrderUtils.CheckPlusMemberDate(Member, DateTime.Now))
        {
            // Sequence 19 belongs only to this conditional frame, so the diff can add or remove
            // the icon without disturbing the rows that follow.
            builder.AddMarkupContent(19, "<img class=\"plus-icon\" src=\"images/member/plus-icon.png\" b-jpfncp91ab>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n    ");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "info-row");
        builder.AddAttribute(23, "b-jpfncp91ab");
        builder.AddMarkupContent(24, "<label b-jpfncp91ab>电话：</label>\r\n        ");
        builder.OpenElement(25, "span");
        builder.AddAttribute(26, "b-jpfncp91ab");
        builder.AddContent(27, Member?.Mobile);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Returns empty without a Card. Otherwise the business layer builds the displayed number from
    /// the face number, the card number and the member's mobile, which is null when Member is null.
    /// </summary>
    private string GetDisplayCardNo()
    {
        if (Card != null)
        {
            return MemberBusiness.Instance.GetMemberCardNoShow(Card.CardFaceNo, Card.CardNo, Member?.Mobile);
        }
        else
        {
            return string.Empty;
        }
    }
}
