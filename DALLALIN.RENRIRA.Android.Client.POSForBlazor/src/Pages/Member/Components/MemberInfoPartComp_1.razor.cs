/*
 * Renders a compact member summary with three label/value rows: the card number as formatted by
 * the member business layer, the member's point total and the card balance. The outer div's class
 * shows whether the member has an OpenId. A plus icon follows the card number when the member is a
 * plus member and the date check passes. Member and Card come from the parent and are read
 * null-conditionally, so a missing one leaves its spans empty.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;

public class MemberInfoPartComp_1 : ComponentBase
{
    [Parameter] public Model.Member Member { get; set; }
    [Parameter] public MemberCard Card { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null Member or an empty OpenId counts as not activated; for example, an empty OpenId
        // gives class "info-main wx-member".
        var notActivated = Member == null || Member.OpenId.IsNullOrEmpty();

        // Blazor's diff relies on the literal sequence numbers, so each stays unique and fixed to
        // its source position when rows are reordered or edited.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "info-main " + (notActivated ? "wx-member" : "wx-member-activate"));
        builder.AddAttribute(2, "b-qhib6v4irq");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "info-row");
        builder.AddAttribute(5, "b-qhib6v4irq");
        builder.AddMarkupContent(6, "<label b-qhib6v4irq>会员卡号：</label>\r\n        ");
        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "b-qhib6v4irq");
        builder.AddContent(9, GetDisplayCardNo());
        builder.CloseElement();
        // The lifted comparison turns a null Member into false, and && then skips
        // CheckPlusMemberDate, so that check only ever sees a non-null Member.
        if (Member?.IsPlus == 1 && OrderUtils.CheckPlusMemberDate(Member, DateTime.Now))
        {
            builder.AddMarkupContent(10, "<img class=\"plus-icon\" src=\"images/member/plus-icon.png\" b-qhib6v4irq>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n    ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "info-row");
        builder.AddAttribute(14, "b-qhib6v4irq");
        builder.AddMarkupContent(15, "<label b-qhib6v4irq>卡内积分：</label>\r\n        ");
        builder.OpenElement(16, "span");
        builder.AddAttribute(17, "b-qhib6v4irq");
        // The value is a boxed nullable, so with no Member the span gets null content and renders
        // empty rather than 0.
        builder.AddContent(18, (object)Member?.TotalPoint);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n    ");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "info-row");
        builder.AddAttribute(22, "b-qhib6v4irq");
        builder.AddMarkupContent(23, "<label b-qhib6v4irq>卡内余额：</label>\r\n        ");
        builder.OpenElement(24, "span");
        builder.AddAttribute(25, "b-qhib6v4irq");
        builder.AddContent(26, (object)Card?.TotalAmount);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Returns an empty string without a Card. Otherwise GetMemberCardNoShow decides the displayed
    /// number from the face number, the card number and the mobile, which is null when Member is
    /// null.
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
