/*
 * Seeds the factory cashier function keys into the module table when the table has no rows. Each
 * DefaultCashierModules entry becomes one enabled fixemain row in array order, using its name as
 * both Name and Alias. The last entry is written a second time under area shortcutcls.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class InitBusiness
    {
        /// <summary>
        /// 收银功能键（pos_module，区域 fixemain）的出厂设置：没有任何行时写入，此后由菜单设置维护。
        /// 权限码取自 PermissionUtils 的收银权限（为空则不校验）。
        /// 末行结账另存一行区域 shortcutcls：功能键放不下时，快捷面板把它固定在「更多」之后。
        /// </summary>
        private static readonly (ModuleKeyCode Key, string Name, string Permission)[] DefaultCashierModules =
        {
            (ModuleKeyCode.数量加, "数量加", ""), (ModuleKeyCode.数量减, "数量减", ""), (ModuleKeyCode.数量, "数量", "10017"),
            (ModuleKeyCode.删除单品, "删除", "10004"), (ModuleKeyCode.取消全单, "消单", "10005"), (ModuleKeyCode.改价, "改价", "10014"),
            (ModuleKeyCode.折扣, "折扣", "10008"), (ModuleKeyCode.赠送, "赠送", "10010"), (ModuleKeyCode.会员, "会员", ""),
            (ModuleKeyCode.导购, "导购", ""), (ModuleKeyCode.凑整, "凑整", ""), (ModuleKeyCode.清零, "清零", ""), (ModuleKeyCode.去皮, "去皮", ""),
            (ModuleKeyCode.退货, "退货", "10012"), (ModuleKeyCode.开钱箱, "开钱箱", ""), (ModuleKeyCode.锁屏, "锁屏", ""),
            (ModuleKeyCode.规格, "规格", ""), (ModuleKeyCode.备注, "备注", ""), (ModuleKeyCode.补打, "补打", ""), (ModuleKeyCode.商品标签, "标签", ""), (ModuleKeyCode.寄存, "寄存", ""),
            (ModuleKeyCode.结账, "结账", "")
        };

        private static async Task InitModules(SQLite.SQLiteAsyncConnection db)
        {
            if (await db.Table<Module>().CountAsync() > 0) return;
            var order = 0;
            // order is incremented inside the Select, so the 22 fixemain rows get OrderNo 1 to 22
            // in array order. ToList runs the Select before the next line reads order.
            var rows = DefaultCashierModules.Select(m => (Area: ModuleArea.fixemain, m, OrderNo: ++order)).ToList();
            // The shortcutcls copy of 结账 takes the final value of order, 22, which is the same
            // OrderNo as its fixemain row.
            rows.Add((ModuleArea.shortcutcls, DefaultCashierModules[^1], order));
            await db.InsertAllAsync(rows.Select(r => new Module
            {
                Id = SnowFlakeUtil.GetId().ToString(), Area = r.Area.ToString(), KeyCode = r.m.Key.ToString(), Name = r.m.Name,
                Alias = r.m.Name, PermissionCode = r.m.Permission, OrderNo = r.OrderNo, Enable = 1, FontSize = ModuleFont.Default.ToString()
            }));
        }
    }
}
