/*
 * Deletes aged local records in one batch of SQL deletes and declares a contract for versioned
 * schema upgrades, with one upgrade that adds a column to pos_order. CleanHistoryData builds one
 * cutoff string per data group and puts every cutoff into fixed delete statements. For orders and
 * shift tickets, the child-table deletes find their rows through a subquery on the parent table,
 * so they are listed before the parent delete. A failure is logged and reported rather than
 * thrown, and the finally block always writes the summary log lines.
 */
using Microsoft.Maui.ApplicationModel;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using System.Diagnostics;

namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class InitBusiness : BaseBusiness
    {
        /// <summary>
        /// 清除历史数据
        /// </summary>
        /// <returns></returns>
        public async Task CleanHistoryData()
        {
            //三个月之前的订单才能清理
            var orderMonth = DateTime.Now.AddMonths(-3).ToString("yyyy-MM-dd 00:00:00");
            //12个月之前的交班数据才能清理
            var shiftMonth = DateTime.Now.AddMonths(-12).ToString("yyyy-MM-dd 00:00:00");
            // Each cutoff keeps only the date part and writes the time as 00:00:00, so the cutoff
            // is the start of that day. Logs are kept for one month, and card and deposit data for
            // twelve.
            var logMonth = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd 00:00:00");
            var cardMonth = DateTime.Now.AddMonths(-12).ToString("yyyy-MM-dd 00:00:00");
            // The start timestamp is used in finally to measure the elapsed milliseconds of the
            // whole run, including a failed run.
            var ts = Stopwatch.GetTimestamp();
            LogUtil.Info($"开始清理历史数据...");
            Console.WriteLine($"[CleanHistoryData]开始清理历史数据");
            try
            {
                var sqls = new List<string>();
                sqls.Add($"delete from [pos_order_item] where orderId in (select id from [pos_order] where uploadStatus = 1 and finishDate < '{orderMonth}');");
                sqls.Add($"delete from [pos_order_item_make] where orderId in (select id from [pos_order] where uploadStatus = 1 and finishDate < '{orderMonth}');");
                sqls.Add($"delete from [pos_order_item_promotion] where orderId in (select id from [pos_order] where uploadStatus = 1 and finishDate < '{orderMonth}');");
                sqls.Add($"delete from [pos_order_pay] where orderId in (select id from [pos_order] where uploadStatus = 1 and finishDate < '{orderMonth}');");
                sqls.Add($"delete from [pos_order_promotion] where orderId in (select id from [pos_order] where uploadStatus = 1 and finishDate < '{orderMonth}');");
                sqls.Add($"delete from [pos_order_item_pay] where orderId in (select id from [pos_order] where uploadStatus = 1 and finishDate < '{orderMonth}');");
                sqls.Add($"delete from [pos_order] where uploadStatus = 1 and finishDate < '{orderMonth}';");
                sqls.Add($"delete from [pos_online_pay_log] where createDate < '{orderMonth}';");
                sqls.Add($"delete from [pos_log] where uploadStatus = 1 and createDate < '{logMonth}';");
                sqls.Add($"delete from [pos_shift_log] where status = 1 and shiftTime < '{shiftMonth}';");
                sqls.Add($"delete from [pos_shiftover_ticket_cash] where shiftId in (select id from [pos_shiftover_ticket] where uploadStatus = 1 and datetimeShift < '{shiftMonth}');");
                sqls.Add($"delete from [pos_shiftover_ticket_pay] where shiftId in (select id from [pos_shiftover_ticket] where uploadStatus = 1 and datetimeShift < '{shiftMonth}');");
                sqls.Add($"delete from [pos_shiftover_ticket] where uploadStatus = 1 and datetimeShift < '{shiftMonth}';");
                // These recharge tables filter on their own finishDate, not through a parent
                // subquery, so their order in the list does not matter.
                sqls.Add($"delete from [pos_card_recharge_order] where finishDate < '{cardMonth}';");
                sqls.Add($"delete from [pos_card_recharge_order_pay] where finishDate < '{cardMonth}';");
                sqls.Add($"delete from [pos_member_times_recharge_order] where finishDate < '{cardMonth}';");
                sqls.Add($"delete from [pos_member_times_recharge_order_pay] where finishDate < '{cardMonth}';");
                sqls.Add($"delete from [pos_deposit_order] where uploadStatus = 1 and createDate < '{cardMonth}';");
                // Every statement is joined with newlines into one string and run in a single
                // call.
                await ExecuteMultipleSqlNoneQuery(sqls.JoinString(Environment.NewLine), true);
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so the caller carries on after a failed cleanup.
                LogUtil.Error(e, "清理历史数据发生异常");
                try
                {
                    await new CommonApi().BugReport(e, "清理历史数据异常");
                }
                catch (Exception e1)
                {
                    // A failure while reporting the bug is only logged, so the report step cannot
                    // hide the first error.
                    LogUtil.Error(e1, "[BugReport异常]清理历史数据发生异常");
                }
            }
            finally
            {
                // These lines run even after an exception, so a "completed" entry does not prove
                // the deletes succeeded.
                LogUtil.Info($"完成清理[{orderMonth}]之前的历史销售数据");
                LogUtil.Info($"完成清理[{shiftMonth}]之前的历史交班数据");
                LogUtil.Info($"完成清理[{logMonth}]之前的历史日志数据");
                LogUtil.Info($"完成清理[{cardMonth}]之前的历史卡务数据");
                LogUtil.Info($"完成全部清理，耗时[{(long)Stopwatch.GetElapsedTime(ts).TotalMilliseconds}]");
                Console.WriteLine($"[CleanHistoryData]完成全部清理，耗时[{(long)Stopwatch.GetElapsedTime(ts).TotalMilliseconds}]");
            }
        }
        public interface ISqlUpgrade
        {
            public string Version { get; }
            /// <summary>
            /// 升级语句
            /// </summary>
            public List<string> Sqls { get; }
        }
        public class UpdateTableField : InitBusiness.ISqlUpgrade
        {
            /// <summary>
            /// The version is the running app's version string, so this upgrade always reports the
            /// installed version.
            /// </summary>
            public string Version => AppInfo.VersionString;
            public List<string> Sqls
            {
                get
                {
                    // Each read of Sqls builds a new list, so a caller that changes it does not
                    // affect later reads.
                    return new List<string>
                    {
                        "ALTER TABLE pos_order ADD COLUMN AftSmallAmount DECIMAL(24,4) DEFAULT 0;"
                    };
                }
            }
        }
    }
}
