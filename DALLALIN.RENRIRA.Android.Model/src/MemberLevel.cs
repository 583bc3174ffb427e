/*
 * Describes one member level, both as a row of pos_member_level and as the JSON object exchanged
 * with the server, using the same name for JsonProperty and Column on each stored property. Level
 * gives the rank number, and DiscountWay and Discount give the level's price discount.
 * UpgradRuleType picks the upgrade basis and UpgradValue its threshold: type 1 with value 500
 * pairs the consumption-amount rule with the figure 500. Conditions and Prerogative are free
 * strings. CategoryDiscountList is the one property marked Ignore, so it is carried in JSON but
 * has no column here; its element type has its own table and a LevelId field.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员等级
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_level")]
    public class MemberLevel : BaseEntity
    {
        /// <summary>
        /// Empty public constructor, which sqlite-net needs to materialize rows and Newtonsoft.Json
        /// uses when deserializing, so it must stay parameterless if other constructors are added.
        /// CategoryDiscountList has no initializer, and sqlite-net skips it because of Ignore. A
        /// level loaded from the database therefore has a null list, not an empty one, until
        /// something assigns it, and code that loops over it must check for null first.
        /// </summary>
        public MemberLevel()
        {
        }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 会员等级编码
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 会员等级名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        [JsonProperty(PropertyName = "level")]
        [Column("level")]
        public int Level { get; set; }

        /// <summary>
        /// 折扣方式
        /// </summary>
        [JsonProperty(PropertyName = "discountWay")]
        [Column("discountWay")]
        public int DiscountWay { get; set; }

        /// <summary>
        /// 等级折扣
        /// </summary>
        [JsonProperty(PropertyName = "discount")]
        [Column("discount")]
        public decimal Discount { get; set; }

        /// <summary>
        /// 有效期限
        /// </summary>
        [JsonProperty(PropertyName = "validDays")]
        [Column("validDays")]
        public int ValidDays { get; set; }


        /// <summary>
        /// 等级条件
        /// </summary>
        [JsonProperty(PropertyName = "conditions")]
        [Column("conditions")]
        public string Conditions { get; set; }

        /// <summary>
        /// 等级特权
        /// </summary>
        [JsonProperty(PropertyName = "prerogative")]
        [Column("prerogative")]
        public string Prerogative { get; set; }

        /// <summary>
        /// 描述信息
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }

        /// <summary>
        /// 是否为默认 0否
        /// </summary>
        [JsonProperty(PropertyName = "defaultFlag")]
        [Column("defaultFlag")]
        public int DefaultFlag { get; set; }

        /// <summary>
        /// 启用状态
        /// </summary>
        [JsonProperty(PropertyName = "enable")]
        [Column("enable")]
        public int Enable { get; set; }

        /// <summary>
        /// 删除标识
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }

        /// <summary>
        /// 升级规则类型：0无限制、1消费金额、2消费次数、3消费天数
        /// </summary>
        [JsonProperty(PropertyName = "upgradRuleType")]
        [Column("upgradRuleType")]
        public int UpgradRuleType { get; set; }

        /// <summary>
        /// 升级规则值
        /// </summary>
        [JsonProperty(PropertyName = "upgradValue")]
        [Column("upgradValue")]
        public decimal UpgradValue { get; set; }

        /// <summary>
        /// 降级标记
        /// </summary>
        [JsonProperty(PropertyName = "downFlag")]
        [Column("downFlag")]
        public int DownFlag { get; set; }


        /// <summary>
        /// 分类折扣
        /// </summary>
        [JsonProperty(PropertyName = "categoryDiscountList")]
        [Ignore]
        public List<MemberLevelCategoryDiscount> CategoryDiscountList { get; set; }
    }
}
