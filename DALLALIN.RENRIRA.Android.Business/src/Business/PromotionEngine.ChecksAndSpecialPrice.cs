/*
 * Holds the promotion engine's eligibility checks and a scheduled special-price refresh.
 * CheckPromotionEffect tests a ticket against the order's member and the current local time. It
 * returns false at the first failing test: member level, then the overall date range, then the
 * daily time window, then the month-day or weekday rule. UpdateProductSpecialPrice uses the static
 * _lock and a running flag so that an overlapping call returns at once instead of starting a
 * second refresh.
 */
using System.Collections.Generic;
using System.Linq;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Diagnostics;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 促销引擎
    /// </summary>
    public partial class PromotionEngine
    {
        /// <summary>
        /// 检查特价是否适用与满赠满减
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        static List<OrderItem> CheckSpecialPriceForPromotionFullAmount(List<OrderItem> items)
        {
            // Returns the list it was given, unchanged, so callers receive every item, including
            // special-priced ones.
            return items;
        }

        /// <summary>
        /// 检查规格是否在黑名单中
        /// </summary>
        /// <param name="black"></param>
        /// <param name="specId"></param>
        /// <returns></returns>
        static bool CheckProductBlack(List<PromotionProductBlack> black, string specId)
        {
            // A null blacklist means no restriction, so the result is true. True means the spec id
            // is not listed; matching uses exact string equality on SpecId.
            if (black == null) return true;
            else
                return !black.Exists(x => x.SpecId == specId);
        }

        /// <summary>
        /// 检查活动有效性
        /// </summary>
        /// <param name="order"></param>
        /// <param name="ticket"></param>
        /// <returns></returns>
        static bool CheckPromotionEffect(OrderObject order, PromotionTicket ticket)
        {
            #region 会员限制判断
            //判断是否仅允许会员使用
            if (ticket.OnlyMemberFlag == (int)OnlyMemberFlagEnum.Need)
            {
                //非会员订单
                if (order.Member == null)
                {
                    return false;
                }
                // MemberLevel is a comma-separated list of level numbers, as the split below
                // shows.
                if (ticket.MemberLevel == null)
                {
                    //如果没有设置匹配的会员等级则视为无效促销
                    LogUtil.Error($"促销档期<{ticket.ScheduleSn}>方案<{ticket.Sn}>未设置会员等级，无效促销");
                    return false;
                }
                if (order.Member.MemberLevel is null)
                {
                    LogUtil.Error($"会员<{order.Member.Mobile}-{order.Member.No}>等级为空，会员异常，无效促销<{ticket.Sn}>");
                    return false;
                }
                //不在可用会员等级范围内，无效
                string level = order.Member.MemberLevel.No;
                // Entries must match the member's level No exactly. For example, MemberLevel "1,3"
                // admits level "3" but not level "2".
                if (!ticket.MemberLevel.Split(',').Contains(level))
                {
                    return false;
                }
            }
            #endregion

            #region 判断活动有效性
            //判断当前时间是否在档期时间内
            //需要考虑跨天的情况
            DateTime now = DateTime.Now;
            // A start time later than the end time, for example 22:00 to 02:00, marks a window
            // that runs past midnight. Both the date-range check and the daily-window check branch
            // on this.
            if (ticket.StartTime.CompareTo(ticket.EndTime) > 0)
            {   //开始时间大于结束时间，为跨天
                DateTime start = Convert.ToDateTime($"{ticket.StartDate} 00:00:00");//第一天的起始时间
                DateTime end = Convert.ToDateTime($"{ticket.EndDate} {ticket.EndTime}");//最后一天的截至时间
                //如果结束时间跨天，则需要添一天
                DateTime final_end = end.AddDays(1);//活动最终的截至时间，如果是跨天，即为截止时间+1天，否则为结束时间

                if (now.CompareTo(start) < 0 || now.CompareTo(final_end) > 0)
                {
                    return false;
                }
            }
            else
            {
                DateTime start = Convert.ToDateTime($"{ticket.StartDate} 00:00:00");
                // Without an overnight window, the range covers whole days, from midnight on
                // StartDate to 23:59:59 on EndDate.
                DateTime end = Convert.ToDateTime($"{ticket.EndDate} 23:59:59");
                if (now.CompareTo(start) < 0 || now.CompareTo(end) > 0)
                {
                    return false;
                }
            }

            //判断当前时间是否在每日时段内
            if (ticket.StartTime.CompareTo(ticket.EndTime) > 0)
            {   //跨天，结束时间在次日
                DateTime start = Convert.ToDateTime($"{now.ToString("yyyy-MM-dd")} {ticket.StartTime}");
                DateTime end = Convert.ToDateTime($"{now.AddDays(1).ToString("yyyy-MM-dd")} {ticket.EndTime}");
                // Take window 22:00–02:00 with now at 01:00. Today's 22:00 start is still ahead,
                // so both bounds shift back one day to yesterday 22:00 through today 02:00, which
                // contains now.
                if (now.CompareTo(start) < 0)
                {
                    //尚未到今天的开始时间，则按前一天开始的时段判断
                    start = start.AddDays(-1);
                    end = end.AddDays(-1);
                }
                if (now.CompareTo(start) < 0 || now.CompareTo(end) > 0)
                {
                    return false;
                }
            }
            else
            {
                DateTime start = Convert.ToDateTime($"{now.ToString("yyyy-MM-dd")} {ticket.StartTime}");
                DateTime end = Convert.ToDateTime($"{now.ToString("yyyy-MM-dd")} {ticket.EndTime}");
                // Both bounds are inclusive, so a time exactly at StartTime or EndTime passes.
                if (now.CompareTo(start) < 0 || now.CompareTo(end) > 0)
                {
                    return false;
                }
            }

            //判断活动是否在有效期时间段内
            switch (ticket.DayType)
            {
                case "M":
                    //仅每月的某些日期生效
                    {
                        string month = ticket.ValidMonth;
                        if (string.IsNullOrEmpty(month))
                        {
                            LogUtil.Error($"促销档期<{ticket.ScheduleSn}>方案<{ticket.Sn}>未设置每月值，无效促销");
                            return false;
                        }
                        string[] arr = month.Split(',');
                        // ValidMonth lists day numbers compared as text. For example, "1,15"
                        // matches the 1st and the 15th; "01" would not match the 1st.
                        int day = DateTime.Now.Day;
                        if (!arr.Contains(day.ToString()))
                        {
                            return false;
                        }
                    }
                    break;
                case "W":
                    //仅每周的某些天有效
                    {
                        string week = ticket.ValidWeek;
                        if (string.IsNullOrEmpty(week))
                        {
                            LogUtil.Error($"促销档期<{ticket.ScheduleSn}>方案<{ticket.Sn}>未设置每周值，无效促销");
                            return false;
                        }
                        // Formatting DayOfWeek with "d" yields 0 for Sunday through 6 for
                        // Saturday. Sunday is remapped to 7, so ValidWeek uses 1 for Monday
                        // through 7 for Sunday.
                        int nowday = Convert.ToInt32(now.DayOfWeek.ToString("d"));
                        if (nowday == 0)
                        {
                            nowday = 7;
                        }
                        string[] arr = week.Split(',');
                        if (!arr.Contains(nowday.ToString()))
                        {
                            return false;
                        }
                    }
                    break;
                // "N" and any unrecognised DayType add no day restriction.
                case "N":
                default:
                    break;
            }
            #endregion
            return true;
        }

        /// <summary>
        /// 更新商品库特价，定时任务
        /// </summary>
        static bool updateProductSpecialPriceRunning = false;
        public static void UpdateProductSpecialPrice()
        {
            // This unlocked check lets an overlapping call return quickly. The check is repeated
            // under the lock so two callers cannot both claim the run.
            if (updateProductSpecialPriceRunning) return;
            lock (_lock)
            {
                if (updateProductSpecialPriceRunning) return;
                updateProductSpecialPriceRunning = true;
            }
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                //1. 更新缓存特价信息，更新商品库特价信息
                ProductBusiness.UpdateCacheProductSpecialPrice();
            }
            catch(Exception ex)
            {
                // The exception is logged and not rethrown, so the scheduled caller never sees a
                // failed refresh.
                LogUtil.Error(ex, $"定时更新商品库特价异常");
            }
            finally
            {
                // The flag is cleared in finally, so a run that throws does not block later runs.
                // The elapsed milliseconds are logged before the stopwatch stops.
                updateProductSpecialPriceRunning = false;
                LogUtil.Info($"定时更新商品特价信息耗时：{stopwatch.ElapsedMilliseconds}");
                stopwatch.Stop();
            }
        }

        /// <summary>
        /// Shared lock object that guards only the check-and-set of the running flag.
        /// </summary>
        private static object _lock = new object();
    }
}
