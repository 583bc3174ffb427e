/*
 * Holds the point-earning rule for one member level, as a row of pos_member_point_rule linked by
 * LevelId and as JSON with identical key and column names. Most options are int flags where 1
 * turns a feature on, each paired with a decimal or string value, such as BirthdayFlag with
 * BirthdayValue, where the existing comment gives 2 as double points. Rate, CategoryValue and
 * BrandValue hold the base figures, and PointType picks the rounding rule for computed points.
 * BrandList and CategoryList are marked Ignore, so they travel nested in JSON but have no column
 * here; their element types have their own tables and carry a PointRuleId field.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员积分规则
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_point_rule")]
    public class MemberPointRule : BaseEntity
    {
        /// <summary>
        /// Leaves every member at its type default. The int flags start at 0, which the existing
        /// comments define as off for the integral, goods, member goods, hand, fixed-point,
        /// goods-set, birthday, birthday-month and month switches, and every decimal such as Rate
        /// or ConsumeMinMoney starts at 0. Strings and both lists start null. A rule built here and
        /// not yet filled thus has those features off and PointType 0. sqlite-net leaves the Ignore
        /// lists null on load, so readers must check them. Stays public and parameterless for
        /// sqlite-net and Newtonsoft.Json.
        /// </summary>
        public MemberPointRule()
        {
        }


        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 会员等级id
        /// </summary>
        [JsonProperty(PropertyName = "levelId")]
        [Column("levelId")]
        public string LevelId { get; set; }

        /// <summary>
        /// 单品积分 0关 1开
        /// </summary>
        [JsonProperty(PropertyName = "integralFlag")]
        [Column("integralFlag")]
        public int IntegralFlag { get; set; }

        /// <summary>
        /// 商品积分标记 0:关闭 1:开启
        /// </summary>
        [JsonProperty(PropertyName = "proGoodsFlag")]
        [Column("proGoodsFlag")]
        public int ProGoodsFlag { get; set; }

        /// <summary>
        /// 会员商品标记 0:关闭 1:开启
        /// </summary>
        [JsonProperty(PropertyName = "memberProGoodsFlag")]
        [Column("memberProGoodsFlag")]
        public int MemberProGoodsFlag { get; set; }

        /// <summary>
        /// 启用手工积分 0:关闭 1:开启
        /// </summary>
        [JsonProperty(PropertyName = "handFlag")]
        [Column("handFlag")]
        public int HandFlag { get; set; }

        /// <summary>
        /// 是否固定积分赠送 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "proFullFlag")]
        [Column("proFullFlag")]
        public int ProFullFlag { get; set; }

        /// <summary>
        /// 是否开启组合商品积分 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "goodsSetFlag")]
        [Column("goodsSetFlag")]
        public int GoodsSetFlag { get; set; }

        /// <summary>
        /// 组合商品积分方式 0最大 1末单品
        /// </summary>
        [JsonProperty(PropertyName = "goodsProfitType")]
        [Column("goodsProfitType")]
        public int GoodsProfitType { get; set; }

        /// <summary>
        /// 单品赠送固定积分 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "goodsProfitValue")]
        [Column("goodsProfitValue")]
        public decimal GoodsProfitValue { get; set; }

        /// <summary>
        /// 消费金额满单品积分才能使用
        /// </summary>
        [JsonProperty(PropertyName = "consumeMinMoney")]
        [Column("consumeMinMoney")]
        public decimal ConsumeMinMoney { get; set; }

        /// <summary>
        /// 消费次数count
        /// </summary>
        [JsonProperty(PropertyName = "limitCount")]
        [Column("limitCount")]
        public int LimitCount { get; set; }

        /// <summary>
        /// 生日特权标记，0关，1开
        /// </summary>
        [JsonProperty(PropertyName = "birthdayFlag")]
        [Column("birthdayFlag")]
        public int BirthdayFlag { get; set; }

        /// <summary>
        /// 生日特权赠送积分，双倍填2，三倍3
        /// </summary>
        [JsonProperty(PropertyName = "birthdayValue")]
        [Column("birthdayValue")]
        public decimal BirthdayValue { get; set; }

        /// <summary>
        /// 生日月特权标记，0关，1开
        /// </summary>
        [JsonProperty(PropertyName = "birthdayMonthFlag")]
        [Column("birthdayMonthFlag")]
        public int BirthdayMonthFlag { get; set; }

        /// <summary>
        /// 生日月特权赠送积分，双倍填2，三倍3
        /// </summary>
        [JsonProperty(PropertyName = "birthdayMonthValue")]
        [Column("birthdayMonthValue")]
        public decimal BirthdayMonthValue { get; set; }

        /// <summary>
        /// 月度积分标志0关 1开
        /// </summary>
        [JsonProperty(PropertyName = "monthPointFlag")]
        [Column("monthPointFlag")]
        public int MonthPointFlag { get; set; }

        /// <summary>
        /// 月度积分赠送比例
        /// </summary>
        [JsonProperty(PropertyName = "dayRate")]
        [Column("dayRate")]
        public decimal DayRate { get; set; }

        /// <summary>
        /// 月度积分赠送日期
        /// </summary>
        [JsonProperty(PropertyName = "monthDays")]
        [Column("monthDays")]
        public string MonthDays { get; set; }

        /// <summary>
        /// 周度积分标记 
        /// </summary>
        [JsonProperty(PropertyName = "weekPointFlag")]
        [Column("weekPointFlag")]
        public int WeekPointFlag { get; set; }

        /// <summary>
        /// 周度积分赠送比例
        /// </summary>
        [JsonProperty(PropertyName = "weekRate")]
        [Column("weekRate")]
        public decimal WeekRate { get; set; }

        /// <summary>
        /// 周度积分赠送  
        /// </summary>
        [JsonProperty(PropertyName = "weekDays")]
        [Column("weekDays")]
        public string WeekDays { get; set; }

        /// <summary>
        /// 累计金额金额满指定金额
        /// </summary>
        [JsonProperty(PropertyName = "countFullValue")]
        [Column("countFullValue")]
        public decimal CountFullValue { get; set; }

        /// <summary>
        /// 累计金额赠送指定积分
        /// </summary>
        [JsonProperty(PropertyName = "countPointValue")]
        [Column("countPointValue")]
        public decimal CountPointValue { get; set; }

        /// <summary>
        /// 积分算法 0大数吃小数 1四舍五入
        /// </summary>
        [JsonProperty(PropertyName = "pointType")]
        [Column("pointType")]
        public int PointType { get; set; }

        /// <summary>
        /// 基础商品积分比例 分类 品牌为空时使用
        /// </summary>
        [JsonProperty(PropertyName = "rate")]
        [Column("rate")]
        public decimal Rate { get; set; }

        /// <summary>
        /// 基础分类金额基数
        /// </summary>
        [JsonProperty(PropertyName = "categoryValue")]
        [Column("categoryValue")]
        public decimal CategoryValue { get; set; }

        /// <summary>
        /// 基础品牌金额基数
        /// </summary>
        [JsonProperty(PropertyName = "brandValue")]
        [Column("brandValue")]
        public decimal BrandValue { get; set; }

        /// <summary>
        /// 节日标记
        /// </summary>
        [JsonProperty(PropertyName = "festivalContent")]
        [Column("festivalContent")]
        public string FestivalContent { get; set; }

        /// <summary>
        /// 会员注册赠送积分说明
        /// </summary>
        [JsonProperty(PropertyName = "registerContent")]
        [Column("registerContent")]
        public string RegisterContent { get; set; }

        /// <summary>
        /// 描述信息
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }

        /// <summary>
        /// 品牌列表
        /// </summary>
        [JsonProperty(PropertyName = "brandList")]
        [Ignore]
        public List<MemberPointRuleBrand> BrandList { get; set; }

        /// <summary>
        /// 分类列表
        /// </summary>
        [JsonProperty(PropertyName = "categoryList")]
        [Ignore]
        public List<MemberPointRuleCategory> CategoryList { get; set; }
    }
}
