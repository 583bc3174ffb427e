/*
 * Renders a member panel without a card frame, with rows for displayed card number, level name,
 * member type name, mobile and name. The rows sit under a div whose class shows whether the member
 * has an OpenId. The plus check runs once into showPlusIcon for the card-number row and again
 * inline for the name row, so a qualifying plus member shows the icon in both rows. The type name
 * comes from the shared member-type cache, looked up by number. A null Member or Card leaves the
 * related spans empty.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;

public class MemberInfoPartComp_4 : ComponentBase
{
    [Parameter] public Model.Member Member { get; set; }
    [Parameter] public MemberCard Card { get; set; }

    /// <summary>
    /// Returns empty when Member is null, the type number is empty or no cached type matches.
    /// Otherwise the first cached type with a matching No supplies the name.
    /// </summary>
    private string MemberTypeName
    {
        get
        {
            // The negation yields a bool?, and ?? false treats a missing Member as having no type
            // number.
            if (!Member?.MemberTypeNo.IsNullOrEmpty() ?? false)
            {
                var memberType = BusinessDataCache.Cache.MemberTypes.FirstOrDefault(o => o.No == Member?.MemberTypeNo);
                return memberType?.Name ?? "";
            }
            return "";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // For example, a Member with OpenId set gives class "info-main wx-member-activate".
        var notActivated = Member == null || Member.OpenId.IsNullOrEmpty();
        // The lifted == makes a null Member false, and && then skips CheckPlusMemberDate.
        var showPlusIcon = Member?.IsPlus == 1 && OrderUtils.CheckPlusMemberDate(Member, DateTime.Now);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "info-main " + (notActivated ? "wx-member" : "wx-member-activate"));
        builder.AddAttribute(2, "b-y5uzuykcx7");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "info-row");
        builder.AddAttribute(5, "b-y5uzuykcx7");
        builder.AddMarkupContent(6, "<label b-y5uzuykcx7>会员卡号：</label>\r\n        ");
        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "b-y5uzuykcx7");
        builder.AddContent(9, GetDisplayCardNo());
        builder.CloseElement();
        // Sequence 10 is reserved for the optional icon whether or not it renders, which keeps
        // later sequence numbers stable for the diff.
        if (showPlusIcon)
        {
            builder.AddMarkupContent(10, "<img class=\"plus-icon\" src=\"images/member/plus-icon.png\" b-y5uzuykcx7>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n    ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "info-row");
        builder.AddAttribute(14, "b-y5uzuykcx7");
        builder.AddMarkupContent(15, "<label b-y5uzuykcx7>会员等级：</label>\r\n        ");
        builder.OpenElement(16, "span");
        builder.AddAttribute(17, "b-y5uzuykcx7");
        builder.AddContent(18, Member?.MemberLevelName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n    ");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "info-row");
        builder.AddAttribute(22, "b-y5uzuykcx7");
        builder.AddMarkupContent(23, "<label b-y5uzuykcx7>会员类型：</label>\r\n        ");
        builder.OpenElement(24, "span");
        builder.AddAttribute(25, "b-y5uzuykcx7");
        builder.AddContent(26, MemberTypeName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(27, "\r\n    ");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "info-row");
        builder.AddAttribute(30, "b-y5uzuykcx7");
        builder.AddMarkupContent(31, "<label b-y5uzuykcx7>手机号码：</label>\r\n        ");
        builder.OpenElement(32, "span");
        builder.AddAttribute(33, "b-y5uzuykcx7");
        builder.AddContent(34, Member?.Mobile);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(35, "\r\n    ");

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "info-row");
        builder.AddAttribute(38, "b-y5uzuykcx7");
        builder.AddMarkupContent(39, "<label b-y5uzuykcx7>会员姓名：</label>\r\n        ");
        builder.OpenElement(40, "span");
        builder.AddAttribute(41, "b-y5uzuykcx7");
        builder.AddContent(42, Member?.Name);
        builder.CloseElement();
        // This check runs again against a fresh DateTime.Now, independently of showPlusIcon, so
        // the two evaluations happen at slightly different moments in one render.
        if (Member?.IsPlus == 1 && OrderUtils.CheckPlusMemberDate(Member, DateTime.Now))
        {
            builder.AddMarkupContent(43, "<img class=\"plus-icon\" src=\"images/member/plus-icon.png\" b-y5uzuykcx7>");
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Returns an empty string without a Card. Otherwise it passes the card's face number, the card
    /// number and the member's mobile to MemberBusiness, with a null mobile when Member is null.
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
