/*
 * Shows the scale's status and weight together with the price and amount of the current order
 * line. On initialization it sets the unit label from the steelyard_unit_use_jin setting and
 * subscribes to two MsgEvent topics, but only when SteelyardEnable is on; Dispose removes both
 * subscriptions. The two handlers ignore their event arguments and read the current status and
 * weight from WeightUtils.Instance. They return early when nothing has changed and otherwise
 * re-render through InvokeAsync. Other code calls BindUi to show an order line and InitUi to reset
 * the price, amount and product text.
 */
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components
{
    /// <summary>
    /// 称重显示控件
    /// </summary>
    public partial class WeightControl : IDisposable
    {
        private Color color = Color.Warning;

        private string statusName = "待称重";
        private string price = "0";
        private string amount = "0";
        private string weightNumUnit = string.Empty;
        private string weightNum = "0.000";
        /// <summary>
        /// Holds the last weight shown. WeightNumChangeNotify compares against it so that repeated
        /// readings of the same weight cause no re-render.
        /// </summary>
        private decimal Weight = 0;//上一次重量
        private string productName = "前台操作时，请注意提示信息";

        /// <summary>
        /// 称重状态
        /// </summary>
        private WeightStatusEnum WeightStatus = WeightStatusEnum.WaitLoad;

        private string weightStatusColor = string.Empty;

        private bool shouldRender = true;

        protected override async Task OnInitializedAsync()
        {
            // The setting changes only the label text; the weight value shown is not converted
            // here.
            if (BusinessDataCache.Cache.GlobalConfigBoolValue("steelyard_unit_use_jin", false))
            {
                weightNumUnit = "重量(斤)";
            }
            else
            {
                weightNumUnit = "重量(Kg)";
            }
            StartLister();
            await base.OnInitializedAsync();
        }

        protected override Task OnParametersSetAsync()
        {
            return base.OnParametersSetAsync();
        }

        public void Dispose()
        {
            MsgEvent.RemoveListener("steelyard_status:notify", this.WeightStatusChangeNotify, this);
            MsgEvent.RemoveListener("steelyard_weight:notify", this.WeightNumChangeNotify, this);
        }

        public void StartLister()
        {
            try
            {
                if (BusinessDataCache.Cache.GlobalConfigBoolValue("SteelyardEnable", false))
                {
                    // Each handler is removed before it is registered again, so StartLister can be
                    // called more than once, for example after settings change.
                    MsgEvent.RemoveListener("steelyard_status:notify", this.WeightStatusChangeNotify, this);
                    MsgEvent.Receive("steelyard_status:notify", this.WeightStatusChangeNotify, this, false);
                    MsgEvent.RemoveListener("steelyard_weight:notify", this.WeightNumChangeNotify, this);
                    MsgEvent.Receive("steelyard_weight:notify", this.WeightNumChangeNotify, this, false);
                }
                else
                {
                    // With the scale turned off, both subscriptions are dropped and the weight and
                    // status stay at their last shown values.
                    MsgEvent.RemoveListener("steelyard_status:notify", this.WeightStatusChangeNotify, this);
                    MsgEvent.RemoveListener("steelyard_weight:notify", this.WeightNumChangeNotify, this);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so initialization goes on even if
                // subscribing fails.
                LogUtil.Error(ex, "刷新设置发生异常");
            }
        }

        /// <summary>
        /// 初始化秤UI
        /// </summary>
        public void InitUi()
        {
            price = "0";
            amount = "0";
            productName = "前台操作时，请注意提示信息";
            StateHasChanged();
        }

        /// <summary>
        /// 绑定秤UI显示信息
        /// </summary>
        /// <param name="orderItem">商品行信息</param>
        public void BindUi(OrderItem orderItem)
        {
            // A null line leaves the current display as it is.
            if (orderItem == null)
            {
                return;
            }
            this.shouldRender = true;

            decimal _price = OrderUtils.ToRound(orderItem.Price, 2);

            decimal _amount = OrderUtils.ToRound(orderItem.TotalReceivableAmonut, 2);

            // Combination lines show a price of 0. Their amount is SuitAddPrice when it is above
            // 0, so a SuitAddPrice of -2 shows an amount of 0.
            if (orderItem.RowType == OrderRowType.Combination)
            {
                _price = 0;
                _amount = orderItem.SuitAddPrice > 0 ? OrderUtils.ToRound(orderItem.SuitAddPrice, 2) : 0;
            }

            price = _price.ToString();
            amount = _amount.ToString();
            productName = orderItem.DisplayName;

            StateHasChanged();
        }


        /// <summary>
        /// 称重状态变更通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected async Task WeightStatusChangeNotify(object sender, MsgEventArgs args)
        {
            try
            {
                var _weightStatus = WeightUtils.Instance.Status;

                // Returns early only when both the status and its label already match. The initial
                // state is WaitLoad with the label "待称重", so the first notification always updates
                // whichever status it brings.
                if (_weightStatus == WeightStatus && statusName == _weightStatus.ToString())
                {
                    return;
                }
                try
                {
                    // Statuses not listed here keep the previous color, but their label is still
                    // updated below.
                    switch (_weightStatus)
                    {
                        case WeightStatusEnum.待称重:
                            weightStatusColor = "#00C000";
                            break;

                        case WeightStatusEnum.WaitLoad:
                            weightStatusColor = "#FFFF00";
                            break;

                        case WeightStatusEnum.WeightClearing:
                            weightStatusColor = "#FFFF00";
                            break;

                        case WeightStatusEnum.Connecting:
                        case WeightStatusEnum.ConnectFail:
                        case WeightStatusEnum.CommError:
                        case WeightStatusEnum.Error:
                            weightStatusColor = "#FF0000";
                            break;

                        default:
                            break;
                    }
                    WeightStatus = _weightStatus;
                    statusName = WeightStatus.ToString();
                    // InvokeAsync runs StateHasChanged through the component's dispatcher, because
                    // the notification arrives through MsgEvent and not from a UI event.
                    await InvokeAsync(this.StateHasChanged);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "称重状态变更2，主界面发生异常");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "称重状态变更，主界面发生异常");
            }
        }

        /// <summary>
        /// 称重数量变更通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected async Task WeightNumChangeNotify(object sender, MsgEventArgs args)
        {
            try
            {
                var _weight = WeightUtils.Instance.Weight;

                // The comparison is an exact decimal equality. The text comes from
                // decimal.ToString, so it follows the reading's own scale instead of the initial
                // three-place "0.000".
                if (_weight == Weight)
                {
                    return;
                }
                Weight = _weight;
                weightNum = _weight.ToString();
                await InvokeAsync(this.StateHasChanged);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "称重数量变更，主界面发生异常");
            }
        }

        /// <summary>
        /// Rendering goes ahead whenever shouldRender is true; BindUi sets it to true before it
        /// updates the fields.
        /// </summary>
        protected override bool ShouldRender()
        {
            return shouldRender;
        }
    }
}
