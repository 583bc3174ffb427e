/*
 * Maps the checkout shortcut handlers onto existing dialog actions. Module keys go through
 * MenuAction with the permission code PermissionUtils gives for that module. Payment keys go
 * through PayItemChange using only the pay mode's number. Finish keys go through the keypad's
 * accept action. The file also holds the handlers for member and order change notices, which
 * reload state and recompute the summary.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// 结算快捷键（RegisterShortcutKey 按 HookKeyItem 注册）对应的操作
    /// </summary>
    public partial class CheckoutDialog
    {
        /// <summary>
        /// 打印收据开关：空为不打印，"print" 为打印
        /// </summary>
        private string print = string.Empty;

        /// <summary>
        /// 载入订单并按传入的支付方式和付款码快速付款（付款码来自收银页扫码）
        /// </summary>
        private async Task RefreshUi(OrderObject order, string payModeNo, string inputCode, bool reload = false)
        {
            // A null order keeps the current order and member; only the pay mode and code change.
            if (order != null)
            {
                orderObject = order;
                member = order.Member;
            }
            _inputPayModeNo = payModeNo;
            _inputCode = inputCode;
            await RefreshSummary();
            // Reloads skip QuickPay, so a changed order is only re-summed, not paid.
            // LoadOrderObject passes an empty pay mode and code, which clears any earlier scanned
            // code.
            if (!reload)
            {
                await QuickPay();
            }
            InitUi();
        }

        private Task Menu(ModuleKeyCode module) => MenuAction(module, PermissionUtils.GetModulePermission(module));

        /// <summary>消单</summary>
        private Task Trash() => Menu(ModuleKeyCode.OrderDelete);

        /// <summary>整单折扣</summary>
        private Task Cutdown() => Menu(ModuleKeyCode.Discount);

        /// <summary>整单议价</summary>
        private Task CutSum() => Menu(ModuleKeyCode.PriceBargain);

        private Task OpenCashdrawer() => OpenCashboxClick();

        /// <summary>重新查询当前会员</summary>
        private Task ChangeMemmber() => QueryMemberInfo(orderObject?.Member?.Mobile);

        private Task GetElecCoupon() => OnMoreCouponTouchClick();

        /// <summary>按快捷键对应的支付方式付款</summary>
        private Task InputValueChange(OrderItem orderItem, PayMode payMode) => PayItemChange(payMode.No);

        private Task ClickCancel() => BackClick();

        /// <summary>快捷键"削减"/"增加"：本应用的结算界面没有与之对应的操作</summary>
        private Task RedRemove() => AlertDialog.ShowErrorMessage("结算界面不支持快捷键[削减]");

        private Task RedAdd() => AlertDialog.ShowErrorMessage("结算界面不支持快捷键[增加]");

        /// <summary>快捷键"完成"与回车：同键盘[完成]（扫入的付款码、现金、全额校验后结账）</summary>
        private Task FinishView() => OnKbTouchClick("accept");

        /// <summary>
        /// Same action as FinishView.
        /// </summary>
        private Task Finish() => OnKbTouchClick("accept");

        /// <summary>会员变更通知：换成新会员并重新载入其电子券</summary>
        private async Task LoadMember(Model.Member newMember)
        {
            member = newMember;
            // Coupons are reloaded for the new member before the summary is recomputed.
            await LoadElecCoupon();
            await RefreshSummary();
        }

        /// <summary>订单变更通知：换成新订单</summary>
        private Task LoadOrderObject(OrderObject order) => RefreshUi(order, string.Empty, string.Empty, true);

        /// <summary>订单已在别处结算：关闭结算窗口</summary>
        private Task OnCancel() => CloseForm();
    }
}
