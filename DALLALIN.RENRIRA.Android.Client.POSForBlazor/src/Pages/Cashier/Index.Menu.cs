/*
 * Dispatches cashier function keys to their handlers. MenuAction switches on the ModuleKeyCode,
 * and several codes share one handler. Row functions pass through OnSelectedItem, which checks the
 * order and the selected row before CheckAuthz; other guarded functions call CheckAuthz directly.
 * Any exception from a handler becomes an error dialog, so callers such as the More menu never see
 * it. The rest of the file holds the helpers the cases and dialogs call back into: quantity steps,
 * gifts, refunds, price labels, deposits and the More menu.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 收银功能键：pos_module 的 KeyCode（快捷键区、更多）、热键和页面按钮都走这里
    /// </summary>
    public partial class Index
    {
        [Inject]
        private NavigationManager MenuNavigation { get; set; }

        /// <summary>
        /// permissionCode defaults to empty and is only handed on to CheckAuthz or OnSelectedItem.
        /// Cases without a check, such as 挂单, 取单 and 交班, ignore it.
        /// </summary>
        public async Task MenuAction(ModuleKeyCode keyCode, string permissionCode = "")
        {
            try
            {
                switch (keyCode)
                {
                    case ModuleKeyCode.结账:
                        await CheckOut4Table(BusinessConsts.CHECKOUT_NO);
                        break;
                    case ModuleKeyCode.数量:
                        await OnSelectedItem(keyCode, permissionCode, item => OpenQuantityDialog(item));
                        break;
                    case ModuleKeyCode.数量加:
                    case ModuleKeyCode.AddProduct:
                        await OnSelectedItem(keyCode, permissionCode, item => ChangeQuantity(item, 1));
                        break;
                    case ModuleKeyCode.数量减:
                        await OnSelectedItem(keyCode, permissionCode, item => ChangeQuantity(item, -1));
                        break;
                    case ModuleKeyCode.改价:
                        // Price change and discount use the authAction overload because their
                        // dialogs also need the AuthVModel from the check.
                        await OnSelectedItem(keyCode, permissionCode, null, (item, auth) => OpenBargainDialog(item, auth, BargainSource.改价));
                        break;
                    case ModuleKeyCode.折扣:
                        await OnSelectedItem(keyCode, permissionCode, null, (item, auth) => OpenDiscountDialog(item, auth));
                        break;
                    case ModuleKeyCode.删除单品:
                        await OnSelectedItem(keyCode, permissionCode, item => RemoveOrderItem(item));
                        break;
                    case ModuleKeyCode.赠送:
                        await OnSelectedItem(keyCode, permissionCode, item => OpenGiftOrderItem(item));
                        break;
                    case ModuleKeyCode.凑整:
                    case ModuleKeyCode.WeightRound:
                        await OnSelectedItem(keyCode, permissionCode, item => OpenWeightRoundDialog(item));
                        break;
                    case ModuleKeyCode.取消全单:
                        await CheckAuthz(keyCode, permissionCode, a => DoDestoryOrder());
                        break;
                    case ModuleKeyCode.会员:
                        //已有会员时显示会员详情（可取消会员）
                        if (orderObject?.Member != null)
                        {
                            await ShowVipInfo();
                        }
                        else
                        {
                            await LoadVip();
                        }
                        break;
                    case ModuleKeyCode.导购:
                        await CheckAuthz(keyCode, permissionCode, a => SelectSalesForm());
                        break;
                    case ModuleKeyCode.挂单:
                        await Gd();
                        break;
                    case ModuleKeyCode.取单:
                        await Qd();
                        break;
                    case ModuleKeyCode.交班:
                        await OpenShiftOver();
                        break;
                    case ModuleKeyCode.退货:
                        await CheckAuthz(keyCode, permissionCode, a => Refund());
                        break;
                    case ModuleKeyCode.Cashier_PosMenuBar2_612:
                        // 退出无单退货：放弃当前退货单，开新的销售单
                        await DestoryOrderObject(forced: true, newOrder: true);
                        break;
                    case ModuleKeyCode.开钱箱:
                    case ModuleKeyCode.OpenCashBox:
                        // The cash box result pairs a success flag with a message. A failure shows
                        // the message; a null result shows nothing.
                        await CheckAuthz(keyCode, permissionCode, async a =>
                        {
                            var result = await PrintHelper.OpenCashBox(orderObject);
                            if (result != null && !result.Item1)
                                await AlertDialog.ShowErrorMessage(result.Item2);
                        });
                        break;
                    case ModuleKeyCode.清零:
                        // Scale zero and tare go straight to the shared WeightUtils instance, with
                        // no order or permission check.
                        WeightUtils.Instance.ClearZero();
                        break;
                    case ModuleKeyCode.去皮:
                        WeightUtils.Instance.PeelSkin();
                        break;
                    case ModuleKeyCode.规格:
                        await OnSelectedItem(keyCode, permissionCode, item => SelectSpecForm(item, item.ProductExt, true));
                        break;
                    case ModuleKeyCode.备注:
                        await OpenDescription();
                        break;
                    case ModuleKeyCode.补打:
                        await CheckAuthz(keyCode, permissionCode, async a =>
                        {
                            await orderBusiness.PrintLastSaleOrder();
                            await AlertDialog.ShowInfoMessage("补打成功！");
                        });
                        break;
                    case ModuleKeyCode.连续称重:
                    case ModuleKeyCode.WEIGHT_CONTINUE:
                        await OrderBusiness.ChangeWeightContinueSwitch();
                        // Reads the setting after the toggle, so the message reports the new
                        // state.
                        await AlertDialog.ShowInfoMessage("连续称重" + (BusinessDataCache.Cache.GlobalConfigBoolValue("enableWeightContinue") ? "已开" : "已关"));
                        break;
                    case ModuleKeyCode.商品标签:
                        await OnSelectedItem(keyCode, permissionCode, item => OpenProductLabel(item));
                        break;
                    case ModuleKeyCode.寄存:
                        await OnSelectedItem(keyCode, permissionCode, item => OpenDepositForm(item));
                        break;
                    case ModuleKeyCode.锁屏:
                        // Relative route, resolved against the app's base address.
                        MenuNavigation.NavigateTo("lock");
                        break;
                    case ModuleKeyCode.更多:
                        await ShowMore();
                        break;
                    default:
                        // Unknown codes are only logged, so the key press has no visible effect.
                        LogUtil.Info($"收银页未处理的功能键[{keyCode}]");
                        break;
                }
            }
            catch (MessageException mex)
            {
                // A MessageException carries text meant for the cashier and is shown without
                // logging; any other exception is logged with the key code first.
                await AlertDialog.ShowErrorMessage(mex.Message);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, $"收银功能[{keyCode}]执行异常");
                await AlertDialog.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// 针对选中商品行的功能：已结账或未选中时提示，授权通过后执行
        /// </summary>
        private async Task OnSelectedItem(ModuleKeyCode keyCode, string permissionCode, Func<OrderItem, Task> action, Func<OrderItem, AuthVModel, Task> authAction = null)
        {
            // A missing or finished order blocks every row function before the row or the
            // permission is checked.
            if (orderObject == null || orderObject.OrderStatus == OrderStatus.已完成)
            {
                await AlertDialog.ShowErrorMessage("订单已结账");
                return;
            }
            var item = selectedOrderItem;
            if (item == null)
            {
                await AlertDialog.ShowErrorMessage("您没有选择要操作的商品");
                return;
            }
            // When authAction is given it is used and action may be null; for plain actions the
            // auth result from CheckAuthz is dropped.
            await CheckAuthz(keyCode, permissionCode, auth => authAction != null ? authAction(item, auth) : action(item));
        }

        /// <summary>
        /// 数量加减：赠品和金额码商品不能改数量，加量时检查库存
        /// </summary>
        private async Task ChangeQuantity(OrderItem item, decimal step)
        {
            // Rows with any gift quantity refuse steps in either direction.
            if (item.GiftQuantity > 0)
            {
                await AlertDialog.ShowErrorMessage("赠送的商品不允许修改数量");
                return;
            }
            var quantity = item.Quantity + step;
            // A step that would land on zero is ignored: 3 minus 1 gives 2, 1 minus 1 leaves 1,
            // and a refund row at -2 plus 1 gives -1.
            if (quantity == decimal.Zero)
                return;
            // The old quantity is saved and passed on with the row, whose quantity is already
            // changed.
            var before = item.Quantity;
            item.Quantity = quantity;
            await ApplyQuantityChanged(item, before);
        }

        /// <summary>
        /// 赠送：记下赠送数量和原因，由 OrderBusiness.Calculate 生成赠送优惠并重算本行
        /// </summary>
        private async Task ApplyGiftOrderItem(OrderItem orderItem, decimal quantity, string reason)
        {
            orderItem.GiftQuantity = quantity;
            orderItem.GiftReason = reason;
            // Called after both gift fields are set, so the row is shown with them.
            await UpdateGridRow(orderItem);
        }

        /// <summary>
        /// 无单退货：选好原因后，当前订单及其商品转为退货（数量为负），再按退货结账
        /// </summary>
        private async Task OpenRefund(string reason, OrderObject order)
        {
            order.CashierAction = CashierAction.退货;
            foreach (var item in order.Items)
            {
                item.CashierAction = CashierAction.退货;
                // Math.Abs makes the flip one-way: 2 becomes -2 and -2 stays -2, so a second run
                // changes nothing.
                item.Quantity = 0M - Math.Abs(item.Quantity);
            }
            LogUtil.Info($"无单退货[{order.TradeNo}]，原因：{reason}");
            // The rows are changed in place, and RefreshGrid redraws them.
            await RefreshGrid();
        }

        /// <summary>
        /// 商品标签（Index.ToolBar 工具栏“标 签”）：选中行的商品按本行售价加入条码价签的已选商品（再打1张），打开标签打印页
        /// </summary>
        private Task OpenProductLabel(OrderItem item)
        {
            if (item.ProductExt == null)
                return AlertDialog.ShowErrorMessage("请选择商品");
            // A deep copy carries the row's selling price, so the order row's own product is left
            // unchanged.
            var product = item.ProductExt.DeepCloneByEmit();
            product.SalePrice = item.Price;
            // Products are matched by SpecId. Ext1 holds the label count as text, so a repeat adds
            // one ("2" becomes "3") and a new product starts at "1". ToInt is given 0 as its
            // fallback.
            var exists = TicketForPricePrintItem.SelectedProductCache.Find(t => t.SpecId == product.SpecId);
            if (exists != null)
                exists.Ext1 = (exists.Ext1.ToInt(0) + 1).ToStr();
            else
            {
                product.Ext1 = "1";
                TicketForPricePrintItem.SelectedProductCache.Add(product);
            }
            MenuNavigation.NavigateTo("priceticket-index");
            return Task.CompletedTask;
        }

        /// <summary>
        /// 寄存：选中行的寄存数量（不超过销售数量），结账时 OrderBusiness 按它生成会员的寄存单
        /// </summary>
        private Task OpenDepositForm(OrderItem item)
        {
            // The dialog gets the row and an accept callback; item is captured, so the answer
            // lands on the row chosen when the dialog opened.
            return AlertDialog.ShowDialog<Deposit.DepositForm, BootstrapBlazor.Components.DialogResult>(new POSForBlazor.Components.DialogCompOption
            {
                Title = "寄存",
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["orderItem"] = item,
                    ["OnAcceptClick"] = EventCallback.Factory.Create<TransparentEventArgs>(this, async args =>
                    {
                        // Only the accept action writes the deposit. Data must be a boxed decimal,
                        // since the unboxing cast throws on any other type.
                        if (args.Action != TransparentAction.DepositForm_Accept) return;
                        item.DepositQuantity = (decimal)args.Data;
                        await UpdateGridRow(item);
                    })
                }
            });
        }

        private Task ShowMore()
        {
            // A chosen module re-enters MenuAction with its own KeyCode and PermissionCode, so
            // More runs the same checks as a direct key. A KeyCode that Enum.TryParse rejects does
            // nothing; the parse is case-sensitive, though numeric text is accepted.
            return AlertDialog.ShowDialog<MoreMenuForm, BootstrapBlazor.Components.DialogResult>(new POSForBlazor.Components.DialogCompOption
            {
                Title = "更多",
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["OnAcceptClick"] = EventCallback.Factory.Create<TransparentEventArgs>(this, args =>
                        args.Data is Module m && Enum.TryParse(m.KeyCode, out ModuleKeyCode code) ? MenuAction(code, m.PermissionCode) : Task.CompletedTask)
                }
            });
        }
    }
}
