/*
 * Holds a coupon template as both a JSON payload and a row in pos_promotion_ticket. Serialization
 * is opt-in, so only [JsonProperty] members are serialized, and each stored member's column name
 * equals its JSON key. Dates, times and flags stay as raw strings and ints, with no parsing or
 * validation. ValidDateDesc is the one computed member: it reads StartDate, EndDate, DayType,
 * ValidMonth, ValidWeek, StartTime and EndTime to build a display line, so it always reflects the
 * values those setters last received.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Linq;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 优惠券模版
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_promotion_ticket")]
    public class PromotionTicket : BaseEntity
    {
        /// <summary>
        /// Public parameterless constructor that SQLite-net and Json.NET can use to create
        /// instances when reading rows or JSON.
        /// </summary>
        public PromotionTicket() { }

        /// <summary>
        /// Tenant key, stored and serialized as tenantId.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 营销计划Id
        /// </summary>
        [JsonProperty(PropertyName = "scheduleId")]
        [Column("scheduleId")]
        public string ScheduleId { get; set; }

        /// <summary>
        /// 营销计划No
        /// </summary>
        [JsonProperty(PropertyName = "scheduleSn")]
        [Column("scheduleSn")]
        public string ScheduleSn { get; set; }

        /// <summary>
        /// 项目
        /// </summary>
        [JsonProperty(PropertyName = "sn")]
        [Column("sn")]
        public string Sn { get; set; }

        /// <summary>
        /// 模式选择
        /// </summary>
        [JsonProperty(PropertyName = "mode")]
        [Column("mode")]
        public string Mode { get; set; }

        /// <summary>
        /// 范围类型（01 全部  02 门店 03 等级 04 商品)
        /// </summary>
        [JsonProperty(PropertyName = "scopeType")]
        [Column("scopeType")]
        public string ScopeType { get; set; }

        /// <summary>
        /// 优惠券类型
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public string Type { get; set; }

        /// <summary>
        /// 发布开始时间       
        /// </summary>
        [JsonProperty(PropertyName = "startDate")]
        [Column("startDate")]
        public string StartDate { get; set; }

        /// <summary>
        /// 发布结束时间
        /// </summary>
        [JsonProperty(PropertyName = "endDate")]
        [Column("endDate")]
        public string EndDate { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty(PropertyName = "startTime")]
        [Column("startTime")]
        public string StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty(PropertyName = "endTime")]
        [Column("endTime")]
        public string EndTime { get; set; }

        /// <summary>
        /// 日期类型
        /// </summary>
        [JsonProperty(PropertyName = "dayType")]
        [Column("dayType")]
        public string DayType { get; set; }

        /// <summary>
        /// 有效周
        /// </summary>
        [JsonProperty(PropertyName = "validWeek")]
        [Column("validWeek")]
        public string ValidWeek { get; set; }

        /// <summary>
        ///  有效月
        /// </summary>
        [JsonProperty(PropertyName = "validMonth")]
        [Column("validMonth")]
        public string ValidMonth { get; set; }

        /// <summary>
        /// 计划名称
        /// </summary>
        [JsonProperty(PropertyName = "scheduleName")]
        [Column("scheduleName")]
        public string ScheduleName { get; set; }

        /// <summary>
        /// Read-only display text serialized under the key validMonthDesc. [Ignore] keeps it out of
        /// the SQLite table, and since it has no setter, an incoming value for that key is not
        /// stored.
        /// </summary>
        [JsonProperty(PropertyName = "validMonthDesc")]
        [Ignore]
        public string ValidDateDesc
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // The date range always comes first, followed by a space for the next part. A null
                // StartDate or EndDate appends nothing, so the text can begin with 至.
                sb.Append(StartDate).Append("至").Append(EndDate).Append(" ");

                // Matching is exact and case-sensitive. A null, empty or any other DayType falls
                // to default and adds no day restriction.
                switch (DayType)
                {
                    // Monthly case: with StartDate S and EndDate E, ValidMonth "5" yields "S至E
                    // 5日". An empty ValidMonth adds nothing even though DayType is M.
                    case "M":
                        if (!String.IsNullOrEmpty(ValidMonth))
                            sb.Append(ValidMonth).Append("日");
                        break;
                    // Weekly case: ValidWeek "1,3" yields "S至E 周1,3". The week value is appended
                    // after 周 exactly as stored.
                    case "W":
                        if (!String.IsNullOrEmpty(ValidWeek))
                            sb.Append("周").Append(ValidWeek);
                        break;
                    default:
                        break;
                };

                // The time window is added unless it is exactly the whole day, compared as plain
                // strings. For example, StartTime "09:00:00" with EndTime "23:59:59" adds "
                // 09:00:00至23:59:59", because only one side needs to differ. A null time, or one
                // formatted like "0:00:00", also counts as different.
                if (this.StartTime != "00:00:00"
                    || this.EndTime != "23:59:59")
                    sb.Append(" ").Append(StartTime).Append("至").Append(EndTime);

                // Trim removes the space left after EndDate when no day or time part followed, so
                // "S至E " becomes "S至E".
                return sb.ToString().Trim();
            }
        }

        /// <summary>
        /// 是否只限会员
        /// </summary>
        [JsonProperty(PropertyName = "onlyMemberFlag")]
        [Column("onlyMemberFlag")]
        public int OnlyMemberFlag { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        [JsonProperty(PropertyName = "memberLevel")]
        [Column("memberLevel")]
        public string MemberLevel { get; set; }

        /// <summary>
        /// 是否全门店
        /// </summary>
        [JsonProperty(PropertyName = "allStoreFlag")]
        [Column("allStoreFlag")]
        public int AllStoreFlag { get; set; }

        /// <summary>
        /// 商品范围是否是否黑名单
        /// </summary>
        [JsonProperty(PropertyName = "goodsBlackFlag")]
        [Column("goodsBlackFlag")]
        public int GoodsBlackFlag { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; }

        /// <summary>
        /// 是否叠加
        /// </summary>
        [JsonProperty(PropertyName = "multipleFlag")]
        [Column("multipleFlag")]
        public int MultipleFlag { get; set; }


    }
}
