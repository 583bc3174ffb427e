/*
 * Shows the promotion groups that apply to an order, lets the cashier tick or untick them by mouse
 * or keyboard, and hands each ticked group's promotions to the parent on confirm. Initialization
 * highlights and ticks the first group and builds a table of plan-code templates. Rendering uses
 * that table to replace a group's stored reason with text filled from its cached promotion's first
 * rule. The ticked list is toggled by clicks and the choose key, the highlight moves with Tab, and
 * confirming by button or Enter sends the ticked groups through OnAcceptClick before closing.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// Confirm and cancel both close with DialogResult.Close, so the parent learns which plans were
    /// chosen only through OnAcceptClick.
    /// </summary>
    public class SelectPromotionPlanForm : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Raised once per ticked group, carrying TransparentAction.Yes and that group's
        /// Promotions. An exception from the handler is logged and shown to the cashier; it does
        /// not stop the remaining groups.
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// 数据源
        /// </summary>
        private List<PromotionOrderGroup> _dataSource;

        /// <summary>
        /// 已选择的方案
        /// </summary>
        private List<PromotionOrderGroup> selectPromotionOrderGroups = new List<PromotionOrderGroup>();

        /// <summary>
        /// 正在执行促销方案
        /// </summary>
        private bool _isExecuting;

        /// <summary>
        /// Must be set before initialization and rendering, since both read it without a null
        /// check. Rows are drawn in this list's order, and Tab cycles through the same order.
        /// </summary>
        [Parameter]
        public List<PromotionOrderGroup> promotionOrderGroupList { get; set; }


        /// <summary>
        /// The keyboard-highlighted group: Tab moves it and the choose key toggles it. Rendering
        /// matches it by PromotionId, while Tab finds it by reference with IndexOf.
        /// </summary>
        private PromotionOrderGroup promotionOrderGroup;

        /// <summary>
        /// Maps a plan code to a format template. Templates containing {1} take an amount limit and
        /// an amount; the rest take only a quantity limit.
        /// </summary>
        private Dictionary<string, string> promotionDic;

        public SelectPromotionPlanForm()
        {

        }

        /// <summary>
        /// 界面
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "promotion-list");
            // Each row reuses the same sequence numbers, so the diff treats rows as repeats of one
            // template.
            foreach (var entity in promotionOrderGroupList)
            {
                // A group whose PromotionId has no cached entry leaves promotion null, and the
                // next line then fails.
                var promotion = BusinessDataCache.Cache.PromotionEntitys.FirstOrDefault(x => x.Ticket.Id == entity.PromotionId);
                string title = promotion.Ticket.ScheduleName;
                // A name of 10 characters becomes its first 6 plus "...", which is 9 characters.
                // Names of 7 characters or fewer stay whole.
                if (title.Length > 7)
                {
                    title = title.Substring(0, 6) + "...";
                }
                // The width is worked out from the untruncated name length. A 10-character name
                // gives 15 + (8 - 10) = 13, and a 5-character name gives 18.
                title = StringExpand.PadBSide(title, 15 + (8 - promotion.Ticket.ScheduleName.Length), ' ');
                string reason = entity.Reason;
                // The plan code comes from the group's first promotion. When Promotions is null,
                // plan stays null and the stored reason is kept.
                string plan = entity.Promotions?.FirstOrDefault().PromotionPlan;
                string planDesc = null;
                if (plan != null)
                {
                    promotionDic.TryGetValue(plan, out planDesc);
                }
                // Only a known plan code replaces the reason. The first non-empty collection in
                // the order Products, Categorys, MixRules, Brands supplies the limits, using only
                // its first rule. If all four are empty, the stored reason is kept.
                if (!string.IsNullOrWhiteSpace(planDesc))
                {
                    if (promotion.Products != null && promotion.Products.Any())
                    {
                        var product = promotion.Products.FirstOrDefault();
                        reason = GetPromotionDesc(planDesc, product.LowerQuantityLimit, product.LowerAmountLimit, product.Amount);
                    }
                    else if (promotion.Categorys != null && promotion.Categorys.Any())
                    {
                        var category = promotion.Categorys.FirstOrDefault();
                        reason = GetPromotionDesc(planDesc, category.LowerQuantityLimit, category.LowerAmountLimit, category.Amount);
                    }
                    else if (promotion.MixRules != null && promotion.MixRules.Any())
                    {
                        var mixRule = promotion.MixRules.FirstOrDefault();
                        reason = GetPromotionDesc(planDesc, mixRule.LowerQuantityLimit, mixRule.LowerAmountLimit, mixRule.Amount);
                    }
                    else if (promotion.Brands != null && promotion.Brands.Any())
                    {
                        var brand = promotion.Brands.FirstOrDefault();
                        reason = GetPromotionDesc(planDesc, brand.LowerQuantityLimit, brand.LowerAmountLimit, brand.Amount);
                    }
                }

                builder.OpenElement(6, "div");
                // "selected" marks ticked rows. "hover" matches by PromotionId, so every row
                // sharing the highlighted group's PromotionId is styled as highlighted.
                builder.AddAttribute(7, "class", $"promotion-item {(selectPromotionOrderGroups.Contains(entity) ? "selected" : "")} {(promotionOrderGroup?.PromotionId == entity.PromotionId ? "hover" : "")}");
                // Clicking a row toggles it in the ticked list; the highlight does not move.
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await SelectPromotionItem(entity);
                }));
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "title ellipsis-two-line");
                builder.AddContent(11, title);
                builder.CloseElement();
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "reson ellipsis-two-line");
                builder.AddContent(14, reason);
                builder.CloseElement();
                if (selectPromotionOrderGroups.Contains(entity))
                {
                    builder.AddMarkupContent(15, "<div class=\"selected-icon\"><i class=\"fa-solid fa-circle-check\"></i></div>");
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "m-dialog-footer");
            // Confirm button, the same action as the Enter key.
            builder.OpenComponent<BootstrapBlazor.Components.Button>(18);
            builder.AddAttribute(19, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddAttribute(20, "Text", "确定");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                await ExecutePromotion();
            }));
            builder.CloseComponent();
            builder.OpenComponent<BootstrapBlazor.Components.Button>(22);
            builder.AddAttribute(23, "Color", BootstrapBlazor.Components.Color.Secondary);
            builder.AddAttribute(24, "Text", "取消");
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                await Close(DialogResult.Close);
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "m-tips");
            builder.AddMarkupContent(28, "<i class=\"fa-solid fa-circle-exclamation\"></i>");
            builder.OpenElement(29, "span");
            builder.AddContent(30, "按");
            // The hint is built from the same key values that RegisterShortcutKey binds, so
            // changing a key updates the text too.
            builder.AddContent(31, BusinessConsts.TAB_KEY);
            builder.AddContent(32, "键切换促销方案，");
            builder.AddContent(33, chooseKey);
            builder.AddContent(34, "键选择取消促销方案，");
            builder.AddContent(35, BusinessConsts.CLOSE_KEY);
            builder.AddContent(36, "键关闭窗口");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // On open, the first group is both highlighted and ticked, so an immediate confirm
            // applies it.
            promotionOrderGroup = promotionOrderGroupList.FirstOrDefault();
            selectPromotionOrderGroups.Add(promotionOrderGroup);

            promotionDic = new Dictionary<string, string>
            {
                { "p_f_s_quantitygiftproduct", "满送-商品-买满{0}个商品送赠品" },
                { "p_f_m_giftlowerproduct", "满送-商品-买满{0}个商品送低价商品(混合促销)" },
                { "b_f_s_quantitygiftproduct", "满送-品牌-买满{0}个商品送赠品" },
                { "b_f_s_giftlowerproduct", "满送-买满{0}个商品送低价商品" },
                { "c_f_s_quantitygiftproduct", "满送-类别-买满{0}个商品送赠品" },
                { "a_f_s_quantitygiftproduct", "满送-全场-买满{0}个商品送赠品" },
                { "cab_f_m_quantitygiftproduct", "满送-类别下的品牌-买满{0}个商品送赠品(混合促销)" },
                { "cob_f_m_quantitygiftproduct", "满送-类别或品牌-买满{0}个商品送赠品(混合促销)" },
                { "p_f_s_npmgiftproduct", "满送-商品-买满{0}元加{1}元送商品" },
                { "b_f_s_npmgiftproduct", "满送-品牌-买满{0}元加{1}元送商品" },
                { "c_f_s_npmgiftproduct", "满送-类别-买满{0}元加{1}元送商品" },
                { "a_f_s_npmgiftproduct", "满送-全场-买满{0}元加{1}元送商品" },
                { "cab_f_m_npmgiftproduct", "满送-类别下的品牌-买满{0}元加{1}元送商品(混合促销)" },
                { "cob_f_m_npmgiftproduct", "满送-类别或品牌-买满{0}元加{1}元送商品(混合促销)" },
                { "p_f_s_singlensm", "满送-商品-买满{0}元减{1}元" },
                { "p_f_s_doublensm", "满送-商品-买满{0}元减{1}元(倍数减)" },
                { "b_f_s_singlensm", "满送-品牌-买满{0}元减{1}元" },
                { "b_f_s_doublensm", "满送-品牌-买满{0}元减{1}元(倍数减)" },
                { "c_f_s_singlensm", "满送-类别-买满{0}元减{1}元" },
                { "c_f_s_doublensm", "满送-类别-买满{0}元减{1}元(倍数减)" },
                { "a_f_s_singlensm", "满送-全场-买满{0}元减{1}元" },
                { "a_f_s_doublensm", "满送-全场-买满{0}元减{1}元(倍数减)" },
            };
            await base.OnInitializedAsync();
        }
        #region 促销方案部分
        /// <summary>
        /// 选择促销方案
        /// </summary>
        /// <param name="_promotionOrderGroup"></param>
        /// <returns></returns>
        private async Task SelectPromotionItem(PromotionOrderGroup _promotionOrderGroup)
        {
            // A null argument is ignored, but the view is still refreshed.
            if (_promotionOrderGroup != null)
            {
                // List membership is by PromotionOrderGroup equality. A removed group rejoins at
                // the end when ticked again, which changes its send order.
                if (selectPromotionOrderGroups.Contains(_promotionOrderGroup))
                    selectPromotionOrderGroups.Remove(_promotionOrderGroup);
                else
                {
                    selectPromotionOrderGroups.Add(_promotionOrderGroup);
                }
            }
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// 执行促销方案
        /// </summary>
        /// <returns></returns>
        private async Task ExecutePromotion()
        {
            // An empty selection shows a message and leaves the dialog open.
            if (selectPromotionOrderGroups.Count > 0)
            {
                // A confirm that comes while the plans are being sent is ignored, so no plan is
                // applied twice.
                if (_isExecuting) return;
                // The flag is not cleared here, because the dialog closes once the sending ends.
                _isExecuting = true;
                // The loop runs off the render thread, and each callback is marshalled back with
                // InvokeAsync so the parent's handler runs on the component's dispatcher. Each
                // send is awaited before the next one starts.
                await Task.Run(async () =>
                {
                    // Plans are sent to the parent one at a time in the order they were ticked,
                    // from a copy, so a plan clicked meanwhile does not change the list being sent.
                    foreach (var item in selectPromotionOrderGroups.ToList())
                    {
                        try
                        {
                            await InvokeAsync(async () =>
                            {
                                await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Yes, null, item.Promotions));
                            });
                        }
                        catch (Exception ex)
                        {
                            // A failing group is logged and reported, and the loop moves on to the
                            // next group.
                            LogUtil.Error(ex, "执行促销方案异常");
                            await AlertDialog.ShowErrorMessage("执行促销方案异常");
                        }
                    }
                });
                // Closes after all groups have been attempted, including when some of them failed.
                await Close(DialogResult.Close);
            }
            else
            {
                /// <summary>
                /// 温馨提示
                /// </summary>
                await AlertDialog.ShowErrorMessage("请至少选择一项促销方案");

            }
        }

        /// <summary>
        /// 返回促销方案的描述
        /// </summary>
        /// <param name="planDesc"></param>
        /// <param name="lowerQuantityLimit"></param>
        /// <param name="lowerAmountLimit"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        private static string
            GetPromotionDesc(string planDesc, decimal lowerQuantityLimit, decimal lowerAmountLimit, decimal amount)
        {
            // Example: for the template "买满{0}元减{1}元" with lowerAmountLimit 100 and amount 10, the
            // text reads "买满100元减10元". For a quantity template with lowerQuantityLimit 3, {0}
            // becomes "3". A decimal keeps its stored scale, so 100.00 prints as "100.00".
            if (!planDesc.Contains("{1}"))
            {
                return string.Format(planDesc, $"{lowerQuantityLimit}");
            }
            else
            {
                return string.Format(planDesc, $"{lowerAmountLimit}", $"{amount}");
            }
        }

        #endregion


        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// Serves as both the registered toggle key and the key named in the hint text.
        /// </summary>
        private string chooseKey = "n";

        /// <summary>
        /// 快捷键注册
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(new Dictionary<string, Func<Task>>
            {
                /// <summary>
                /// 注册关闭键
                /// </summary>
                {BusinessConsts.CLOSE_KEY,async ()=>
                {
                    await InvokeAsync(async () =>
                    {
                        await Close(DialogResult.Close);
                    });
                }},
                  /// <summary>
                /// 注册选择键
                /// </summary>
                {chooseKey,async ()=>
                {
                    await InvokeAsync(async () =>
                    {
                        // Toggles the highlighted group, not a clicked one.
                        if (promotionOrderGroup != null)
                        {
                            await SelectPromotionItem(promotionOrderGroup);
                        }
                    });
                }},

                {
                BusinessConsts.TAB_KEY, async () =>
                {
                    await InvokeAsync(async () =>
                    {
                        if (promotionOrderGroup != null && promotionOrderGroupList != null)
                        {
                            // IndexOf returns -1 when the highlighted group is no longer in the
                            // list. The step below then gives index 0, so the highlight restarts
                            // at the first row.
                            int index = promotionOrderGroupList.IndexOf(promotionOrderGroup);

                            // 确保index在有效范围内
                            if (index + 1 < promotionOrderGroupList.Count)
                            {
                                index += 1;
                            }
                            else
                            {
                                index = 0;
                            }
                            promotionOrderGroup = promotionOrderGroupList[index];
                        }
                        else
                        {
                            // Reached when nothing is highlighted. The highlight falls back to the
                            // first group, or stays null for an empty list.
                            promotionOrderGroup = promotionOrderGroupList.FirstOrDefault();
                        }
                        await InvokeAsync(StateHasChanged);
                    });
                }
                },
            }); ;
            // Enter does the same as the confirm button, followed by a refresh, which also shows
            // the message when nothing is ticked.
            AddEnterKey(async () =>
            {
                await ExecutePromotion();
                await InvokeAsync(StateHasChanged);
            });
        }
    }
}
