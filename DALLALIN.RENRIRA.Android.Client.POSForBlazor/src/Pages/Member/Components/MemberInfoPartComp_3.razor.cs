/*
 * Renders the fullest member panel as a BootstrapBlazor Card with a fixed header text. Its body
 * has eight rows: displayed card number, level name, member type name, remaining points, mobile,
 * name with an optional plus icon, remaining amount and card status text. BuildRenderTree only
 * configures the Card, and the rows come from BuildBody, which the Card invokes through its
 * BodyTemplate fragment. The member type name is resolved from the cached member-type list each
 * time the body renders. Missing Member or Card data leaves the matching spans empty.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;

public class MemberInfoPartComp_3 : BaseComponent
{
    [Parameter] public string style { get; set; }
    [Parameter] public Model.Member Member { get; set; }
    [Parameter] public MemberCard Card { get; set; }

    /// <summary>
    /// Resolves MemberTypeNo to a display name through BusinessDataCache. It returns empty when
    /// there is no Member, no type number or no cached type with that number. If the cache holds
    /// duplicate numbers, the first match wins.
    /// </summary>
    private string MemberTypeName
    {
        get
        {
            // The ! applies to a bool? result, so a null Member yields null, and ?? turns that
            // into false, which skips the lookup.
            if (!Member?.MemberTypeNo.IsNullOrEmpty() ?? false)
            {
                // The lookup runs on every read, so a changed cache shows up on the next render of
                // the body.
                var memberType = BusinessDataCache.Cache.MemberTypes.FirstOrDefault(o => o.No == Member?.MemberTypeNo);
                return memberType?.Name ?? "";
            }
            return "";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BootstrapBlazor.Components.Card>(0);
        // Attributes added after OpenComponent go to the Card component, not to a DOM element, and
        // the Card decides how to apply them.
        builder.AddAttribute(1, "class", (object)"m-card");
        builder.AddAttribute(2, "style", (object)style);
        // The header fragment writes the plain text 会员信息 (member information). Its sequence 4 is
        // local to that fragment's own builder.
        builder.AddAttribute(3, "HeaderTemplate", new RenderFragment(header => header.AddMarkupContent(4, "\r\n        会员信息\r\n    ")));
        // BuildBody is not run here; it runs when the Card renders its body, and it writes with
        // the Card's builder.
        builder.AddAttribute(5, "BodyTemplate", new RenderFragment(BuildBody));
        builder.CloseComponent();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        // Uses the same activation rule as the compact panels: a null Member or an empty OpenId
        // selects class "wx-member".
        var notActivated = Member == null || Member.OpenId.IsNullOrEmpty();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "info-main " + (notActivated ? "wx-member" : "wx-member-activate"));
        builder.AddAttribute(8, "b-t4tq8cl5lh");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "info-row");
        builder.AddAttribute(11, "b-t4tq8cl5lh");
        builder.AddMarkupContent(12, "<label b-t4tq8cl5lh>会员卡号：</label>\r\n                ");
        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "b-t4tq8cl5lh");
        builder.AddContent(15, GetDisplayCardNo());
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(16, "\r\n            ");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "info-row");
        builder.AddAttribute(19, "b-t4tq8cl5lh");
        builder.AddMarkupContent(20, "<label b-t4tq8cl5lh>会员等级：</label>\r\n                ");
        builder.OpenElement(21, "span");
        builder.AddAttribute(22, "b-t4tq8cl5lh");
        // The level name is shown as stored on Member, whereas the type name needs the cache
        // lookup above.
        builder.AddContent(23, Member?.MemberLevelName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(24, "\r\n            ");

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "info-row");
        builder.AddAttribute(27, "b-t4tq8cl5lh");
        builder.AddMarkupContent(28, "<label b-t4tq8cl5lh>会员类型：</label>\r\n                ");
        builder.OpenElement(29, "span");
        builder.AddAttribute(30, "b-t4tq8cl5lh");
        builder.AddContent(31, MemberTypeName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(32, "\r\n            ");

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "info-row");
        builder.AddAttribute(35, "b-t4tq8cl5lh");
        builder.AddMarkupContent(36, "<label b-t4tq8cl5lh>剩余积分：</label>\r\n                ");
        builder.OpenElement(37, "span");
        builder.AddAttribute(38, "b-t4tq8cl5lh");
        builder.AddContent(39, (object)Member?.TotalPoint);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(40, "\r\n            ");

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "info-row");
        builder.AddAttribute(43, "b-t4tq8cl5lh");
        builder.AddMarkupContent(44, "<label b-t4tq8cl5lh>手机号码：</label>\r\n                ");
        builder.OpenElement(45, "span");
        builder.AddAttribute(46, "b-t4tq8cl5lh");
        builder.AddContent(47, Member?.Mobile);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(48, "\r\n            ");

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "info-row");
        builder.AddAttribute(51, "b-t4tq8cl5lh");
        builder.AddMarkupContent(52, "<label b-t4tq8cl5lh>会员姓名：</label>\r\n                ");
        builder.OpenElement(53, "span");
        builder.AddAttribute(54, "b-t4tq8cl5lh");
        builder.AddContent(55, Member?.Name);
        builder.CloseElement();
        // Here the plus icon goes in the name row, and the Member null check runs before the date
        // check.
        if (Member?.IsPlus == 1 && OrderUtils.CheckPlusMemberDate(Member, DateTime.Now))
        {
            builder.AddMarkupContent(56, "<img class=\"plus-icon\" src=\"images/member/plus-icon.png\" b-t4tq8cl5lh>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(57, "\r\n            ");

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "info-row");
        builder.AddAttribute(60, "b-t4tq8cl5lh");
        builder.AddMarkupContent(61, "<label b-t4tq8cl5lh>剩余金额：</label>\r\n                ");
        builder.OpenElement(62, "span");
        builder.AddAttribute(63, "b-t4tq8cl5lh");
        // The amount is a boxed nullable, so without a Card the span is empty rather than showing
        // 0.
        builder.AddContent(64, (object)Card?.TotalAmount);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(65, "\r\n            ");

        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "info-row");
        builder.AddAttribute(68, "b-t4tq8cl5lh");
        // The &nbsp; entities pad the three-character card status label toward the width of the
        // four-character labels above it.
        builder.AddMarkupContent(69, "<label b-t4tq8cl5lh>卡&nbsp;&nbsp;状&nbsp;&nbsp;态：</label>\r\n                ");
        builder.OpenElement(70, "span");
        builder.AddAttribute(71, "b-t4tq8cl5lh");
        builder.AddContent(72, Card?.StatusDesc);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Returns empty without a Card. Otherwise the business layer decides the display from the face
    /// number, the card number and the member's mobile, which is null when Member is null.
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
