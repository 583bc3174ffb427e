/*
 * Runs a dialog that shows a weighed order item and lets the cashier pick how its amount is
 * rounded, then hands the result back to the caller. On start it copies the item's fields,
 * subscribes to scale weight messages and applies the stored rounding choice. Each stable new
 * weight and each rounding choice recomputes the displayed amounts through CalculateRoundAmount.
 * Accepting runs the price and permission checks, then Accept confirms the scale state, raises
 * OnAcceptClick with the round type, quantity, rounded amount and price, and closes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using BootstrapBlazor.Components;
using System.Threading;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    public partial class WeightRoundDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }
        [Parameter]
        public OrderItem? OrderItem { get; set; }
        /// <summary>
        /// Weight the amounts are computed from; it starts at the item's quantity and is compared
        /// with each scale reading so an unchanged weight causes no recalculation.
        /// </summary>
        private decimal lastWeight = 0;
        private WeightRoundTypeEnum _roundType;

        private decimal price;
        private decimal amount;
        private decimal quantity;
        private decimal roundAmount;
        private string name = string.Empty;
        /// <summary>
        /// Shortcut key bound below to cycle through the rounding types.
        /// </summary>
        private string tabKey = "t";

        //注册键盘事件
        protected override bool EnabledShortcutKey => true;

        protected override void RegisterShortcutKey()
        {
            AddShortcutKey(new Dictionary<string, Func<Task>>
            {
                [BusinessConsts.CLOSE_KEY] = () => InvokeAsync(async () => await Close(BootstrapBlazor.Components.DialogResult.Yes)),
                [tabKey] = async () => await InvokeAsync(async () =>
                {
                    // Moves to the following rounding type; SelectItem recalculates the amounts
                    // and saves the choice, so keyboard cycling persists just like a click.
                    var next = _roundType.Next();
                    await SelectItem(next);
                    await InvokeAsync(StateHasChanged);
                }),
            });
            // Enter runs the same checks and acceptance as the accept button.
            AddEnterKey(async () =>
            {
                await OnAcceptTouchClick();
                await InvokeAsync(StateHasChanged);
            });
        }

        public async Task OnClose(BootstrapBlazor.Components.DialogResult result)
        {
            // The listener is removed before closing so the scale messages stop calling into this
            // dialog.
            EventsManager.MsgEvent.RemoveListener("steelyard_weight:notify", this.WeightNumChangeNotify, this);
            await Close(result);
        }

        private Color SetColor(WeightRoundTypeEnum type)
        {
            // Gives the selected rounding type the primary color and leaves the others plain.
            return _roundType == type ? Color.Primary : Color.None;
        }

        protected override async Task OnInitializedAsync()
        {
            // Without an order item nothing is set up, so no weight listener is registered and no
            // rounding type is selected.
            if (OrderItem == null) return;
            lastWeight =OrderItem.Quantity;
           
            name = OrderItem.DisplayName;
            price = OrderItem.Price;
            quantity = OrderItem.Quantity;
            amount = OrderItem.ReceivableAmount;     

            // Removing before receiving keeps a single registration for this instance even when
            // initialization runs more than once.
            EventsManager.MsgEvent.RemoveListener("steelyard_weight:notify", this.WeightNumChangeNotify, this);
            EventsManager.MsgEvent.Receive("steelyard_weight:notify", this.WeightNumChangeNotify, this, false);

            //获取上次的选项
            var roundType = WeightRoundTypeEnum.不处理;
            // When the stored text does not parse, TryParse still overwrites roundType with the
            // enum's default value, not the value assigned above.
            Enum.TryParse(BusinessDataCache.Cache.GlobalConfigStringValue("weight_round_type", "四舍五入取整"), out roundType);
            await SelectItem(roundType);
            await base.OnInitializedAsync();
        }

        protected async Task WeightNumChangeNotify(object sender, Business.EventsManager.MsgEventArgs args)
        {
            try
            {
                // Readings taken while the scale is still weighing are ignored; only a settled
                // weight updates the dialog.
                if (WeightUtils.Instance.Status == WeightStatusEnum.称重中)
                {
                    return;
                }
                var newWeight = WeightUtils.Instance.Weight;
                if (newWeight == lastWeight)
                {
                    return;
                }
                // lastWeight is set before the calculation because CalculateRoundAmount reads
                // lastWeight, not quantity.
                lastWeight = newWeight;
                //此处需计算凑整后的金额
                await CalculateRoundAmount();
                quantity = newWeight;

                LogUtil.Debug($"最新稳重重量为：{newWeight}");
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "称重数量变更，凑整界面发生异常");
            }

            // The view is refreshed even when the handler returned early or failed.
            await InvokeAsync(StateHasChanged);
        }
        private async Task CalculateRoundAmount()
        {
            // Receivable amount is weight times unit price rounded to two places, for example 2 ×
            // 3.35 giving 6.70 before any maling is subtracted.
            var receivableAmount = (lastWeight * price).ToRound(2); //重新显示应收金额
            decimal maling = 0.0m;

            // For 不处理 no case matches, so maling stays 0 and the rounded amount equals the
            // receivable amount.
            switch (_roundType)
            {
                case WeightRoundTypeEnum.四舍五入取整:
                    {
                        maling = OrderBusiness.CalculateMaling(MalingEnums.四舍五入到元, receivableAmount);
                        break;
                    }
                case WeightRoundTypeEnum.向上取整:
                    {
                        maling = OrderBusiness.CalculateMaling(MalingEnums.向上抹零到元, receivableAmount);
                        break;
                    }
                case WeightRoundTypeEnum.向下取整:
                    {
                        maling = OrderBusiness.CalculateMaling(MalingEnums.全舍去, receivableAmount);
                        break;
                    }
            }

            decimal rAmount = OrderBusiness.ToRound(receivableAmount - maling);

            //赠品 凑整金额为原价
            if (_roundType == WeightRoundTypeEnum.不处理 &&  OrderItem!.JoinType == OrderItemJoinType.赠品)
            {
             
                // A gift item under 不处理 keeps the order item's own receivable amount instead of
                // the weight-based one.
                rAmount = OrderItem!.ReceivableAmount;
                receivableAmount = OrderItem!.ReceivableAmount;
            }


            roundAmount = rAmount;
            amount = receivableAmount;
            await Task.CompletedTask;
        }


        private async Task OnAcceptTouchClick()
        {
            // Zero weight or zero price is refused before any discount rules run.
            if (quantity == 0)
            {
                await AlertDialog.ShowInfoMessage("错误，重量不能为0");
                return;
            }
            if (price == 0)
            {
                await AlertDialog.ShowErrorMessage("错误，价格不能为0");
                return;
            }
            await PriceValueChanged();
        }

        private async Task PriceValueChanged()
        {
            var enableDiscount = true;
            // Discounting is on by default and turned off by any of four conditions: a zero
            // ForeBargain, an online promotion when the line setting equals "0", a manual discount
            // row, or a positive gift quantity.
            if (OrderItem!.ForeBargain == 0)
            {
                enableDiscount = false;
            }
            if (enableDiscount && OrderItem!.Promotions != null)
            {

                if (OrderItem!.Promotions.Exists(x => x.PromotionType == PromotionType.线上促销))
                {
                    var allowSetting = BusinessDataCache.Cache.GetLineSalesSetting("allow_discount_for_promotioned_product");
                    if (!string.IsNullOrEmpty(allowSetting) && allowSetting!.Equals("0"))
                    {
                        enableDiscount = false;
                    }

                }
            }
            if (enableDiscount && OrderItem!.RowType == OrderRowType.手工优惠)
            {
                enableDiscount = false;
            }

            if (enableDiscount && OrderItem!.GiftQuantity > 0)
            {
                enableDiscount = false;
            }

            // If any rule above turns discounting off, a typed price is put back and the item is
            // accepted at its own price.
            if (enableDiscount)
            {
                if (price < 0)
                {
                    await AlertDialog.ShowErrorMessage("改价非法");

                    return;
                }

                if (price == 0)
                {
                    await AlertDialog.ShowErrorMessage("改价金额必须大于0");

                    return;
                }

                var notice = BusinessDataCache.Cache.GetLineSalesSetting("notice_salePrice_lt_minPrice") ?? "0";
                // The minimum-price check applies only when the line setting equals "1"; a missing
                // setting counts as "0".
                if (price < OrderItem!.MinPrice && notice == "1")
                {
                    await AlertDialog.ShowErrorMessage($"售价金额不能小于商品最低售价<{OrderItem!.MinPrice}>");
                    return;
                }
                //改价折扣率

                decimal tspBestRate = 0;
                if (OrderItem!.SalePrice != 0)
                {
                    // Price as a percentage of the sale price, for example 8 over 10 gives 80; a
                    // zero sale price gives decimal.MaxValue instead of dividing by zero.
                    tspBestRate = price / OrderItem!.SalePrice * 100;
                }
                else
                {
                    tspBestRate = decimal.MaxValue;
                }

                bool result = true;
                // Permission for KS0073 is asked only when the typed price differs from the item's
                // price, and the rate is passed along with it; an unchanged price is accepted
                // directly.
                if (price != OrderItem!.Price)
                {
                    result = await CheckAuthz(ModuleKeyCode.KS0073, PermissionUtils.GetModulePermission(ModuleKeyCode.KS0073), tspBestRate, 0, async a =>
                    {
                        await CalculateRoundAmount();
                    });
                }

                if (!result)
                {
                    // When permission is refused, the item's price is restored and the amounts
                    // recomputed, and the dialog stays open.
                    price = OrderItem!.Price;
                    await CalculateRoundAmount();
                }
                else
                {
                    await Accept();
                }
                this.StateHasChanged();
            }
            else
            {
                price = OrderItem!.Price;
                await CalculateRoundAmount();
                await Accept();
            }
        }


        private async Task Accept()
        {
            // Blocks the thread for 200 ms before the scale status is read.
            Thread.Sleep(200);
            //最后确认是不是稳定状态，不是则弹框提示错误，是则传递数据回去
            if (WeightUtils.Instance.Status != WeightStatusEnum.稳定 && WeightUtils.Instance.Status != WeightStatusEnum.超载 && WeightUtils.Instance.Status != WeightStatusEnum.称重中)
            {
                await AlertDialog.ShowInfoMessage($"失败！当前秤状态：{WeightUtils.Instance.Status}");
                return;
            }
            // The tuple carries, in order, the rounding type, weighed quantity, rounded amount and
            // unit price.
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.称重凑整, "", new Tuple<WeightRoundTypeEnum, decimal, decimal, decimal>(_roundType, quantity, roundAmount, price)));
            await Close(BootstrapBlazor.Components.DialogResult.Yes);
        }

        /// <summary>
        /// 选中item 并做凑整的金额计算
        /// </summary>
        /// <param name="type"></param>
        public async Task SelectItem(WeightRoundTypeEnum type)
        {
            // The type is set before the calculation because CalculateRoundAmount chooses its
            // maling rule from _roundType.
            _roundType = type;
            await CalculateRoundAmount();
            // The choice is saved under operate_remember each time, including the call made during
            // initialization.
            await BusinessDataCache.Cache.SaveConfig("operate_remember", "weight_round_type", _roundType.ToString());
        }
    }
}
