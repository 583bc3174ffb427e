/*
 * Offers a drop-down of fixed relative-period labels and turns the chosen label into a local start
 * and end DateTime. OnDateSelected maps each label to a whole-day range, from 00:00:00 on the
 * first day to 23:59:59 on the last day. It uses DateTimeUtil for week boundaries and month
 * arithmetic for months, then passes the pair to SelectedChanged. A label with no matching case
 * leaves start at DateTime.MinValue, which suppresses the event.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using SelectedItem = BootstrapBlazor.Components.SelectedItem;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components
{
    /// <summary>
    /// 快捷时间选择组件
    /// </summary>
    public class QuickDateSelectComp : BaseComponent
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Select<string>>(0);
            // The first item, 快速选择, has no case in OnDateSelected, so choosing it raises no
            // SelectedChanged.
            __builder.AddAttribute(1, "Items", ((IEnumerable<string>)new List<string>()
            {
                "快速选择",
                "今天",
                "昨天",
                "前天",
                "本周",
                "上周",
                "本月",
                "上月"
            }).Select((Func<string, SelectedItem>)(t => new SelectedItem()
            {
                Text = t,
                Value = t
            })));
            __builder.AddAttribute(2, "OnValueChanged", (Func<string, Task>)this.OnDateSelected);
            __builder.CloseComponent();
        }

        /// <summary>
        /// 选择日期范围发生改变
        /// </summary>
        [Parameter]
        public EventCallback<(DateTime s, DateTime e)> SelectedChanged { get; set; }

        /// <summary>
        /// 快捷时间发生改变
        /// </summary>
        /// <param name="v"></param>
        public async Task OnDateSelected(string v)
        {
            // DateTime.MinValue marks an unmatched label, and only start is tested afterwards.
            DateTime start = DateTime.MinValue;
            DateTime end = DateTime.MinValue;
            switch (v)
            {
                case "今天":
                    DateTime now = DateTime.Now;
                    start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                    // The day is rebuilt from its year, month and day, which drops the time of day
                    // from DateTime.Now and makes the range run to the last second of that day.
                    end = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                    break;
                case "昨天":
                    DateTime a_now = DateTime.Now.AddDays(-1);
                    start = new DateTime(a_now.Year, a_now.Month, a_now.Day, 0, 0, 0);
                    end = new DateTime(a_now.Year, a_now.Month, a_now.Day, 23, 59, 59);
                    break;
                case "前天":
                    DateTime a_now1 = DateTime.Now.AddDays(-2);
                    start = new DateTime(a_now1.Year, a_now1.Month, a_now1.Day, 0, 0, 0);
                    end = new DateTime(a_now1.Year, a_now1.Month, a_now1.Day, 23, 59, 59);
                    break;
                case "本周":
                    DateTime curnow = DateTime.Now.Date;
                    // Week start and end come from DateTimeUtil. Both are rebuilt to 00:00:00 and
                    // 23:59:59, so any time part the helper returns is replaced.
                    start = DateTimeUtil.GetTimeStartByType(DateTimeUtil.DataTimeType.WEEK, curnow);
                    start = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
                    end = DateTimeUtil.GetTimeEndByType(DateTimeUtil.DataTimeType.WEEK, curnow);
                    end = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
                    break;
                case "上周":
                    // Going back seven days lands inside the previous week, whose bounds are then
                    // computed the same way as for the current week.
                    DateTime nextnow = DateTime.Now.Date.AddDays(-7);
                    start = DateTimeUtil.GetTimeStartByType(DateTimeUtil.DataTimeType.WEEK, nextnow);
                    start = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
                    end = DateTimeUtil.GetTimeEndByType(DateTimeUtil.DataTimeType.WEEK, nextnow);
                    end = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
                    break;
                case "本月":
                    DateTime curnow1 = DateTime.Now;
                    // AddDays(1 - Day) moves to the first of the month: on the 17th it adds -16.
                    DateTime curResult = curnow1.AddDays(1 - curnow1.Day);
                    start = new DateTime(curResult.Year, curResult.Month, curResult.Day, 0, 0, 0);
                    // One month after the first, minus a day, is the month's last day; for
                    // example, March 1 gives April 1 and then March 31.
                    DateTime curResult1 = start.AddMonths(1).AddDays(-1);
                    end = new DateTime(curResult1.Year, curResult1.Month, curResult1.Day, 23, 59, 59);
                    break;
                case "上月":
                    // AddMonths clamps to the shorter month, so March 31 becomes the last day of
                    // February before stepping back to February 1.
                    DateTime lastMonth = DateTime.Now.AddMonths(-1);
                    DateTime nextResult = lastMonth.AddDays(1 - lastMonth.Day);
                    start = new DateTime(nextResult.Year, nextResult.Month, nextResult.Day, 0, 0, 0);
                    DateTime nextResult1 = start.AddMonths(1).AddDays(-1);
                    end = new DateTime(nextResult1.Year, nextResult1.Month, nextResult1.Day, 23, 59, 59);
                    break;
            }

            // Only a matched label reaches SelectedChanged.
            if (start != DateTime.MinValue)
            {
                await SelectedChanged.InvokeAsync((start, end));
            }

        }

    }

}
