using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 会员卡类型
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_card_type")]
    public class MemberCardType : BaseEntity
    {
        /// <summary>
        /// Rows come from the server as JSON and are stored in pos_member_card_type. The class is
        /// opt-in for JSON, so only members marked JsonProperty are read or written. Many fields
        /// are int flags where the server sends 0 for no and 1 for yes. Renaming a JsonProperty or
        /// Column string breaks the match with the server payload or with existing local rows.
        /// Misspelled names such as "isMemmberPrice" and "dicountWay" must be kept exactly as they
        /// stand, because they are the wire and column keys. ValidDate is held as a string even
        /// though it counts months, so any caller must parse it before doing date arithmetic. A
        /// parameterless constructor is kept so that SQLite-net and Json.NET can create instances.
        /// </summary>
        public MemberCardType()
        {
        }


        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 卡类型编号
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 卡类型名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 消费是否使用积分 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "isConsumePoint")]
        [Column("isConsumePoint")]
        public int IsConsumePoint { get; set; }

        /// <summary>
        /// 消费是否使用储值 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "isStoredValue")]
        [Column("isStoredValue")]
        public int IsStoredValue { get; set; }

        /// <summary>
        /// 消费是否使用会员价 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "isMemmberPrice")]
        [Column("isMemmberPrice")]
        public int IsMemmberPrice { get; set; }

        /// <summary>
        /// 消费是否会受实名支付限额影响 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "isRealname")]
        [Column("isRealname")]
        public int IsRealname { get; set; }

        /// <summary>
        /// 消费是否赠送积分 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "isPoints")]
        [Column("isPoints")]
        public int IsPoints { get; set; }

        /// <summary>
        /// 折扣方式 0非会员价 1会员价
        /// </summary>
        [JsonProperty(PropertyName = "dicountWay")]
        [Column("dicountWay")]
        public int DicountWay { get; set; }

        /// <summary>
        /// 商品折扣
        /// </summary>
        [JsonProperty(PropertyName = "discount")]
        [Column("discount")]
        public decimal Discount { get; set; }

        /// <summary>
        /// 是否手续费 0不包含 1包含
        /// </summary>
        [JsonProperty(PropertyName = "isCancel")]
        [Column("isCancel")]
        public int IsCancel { get; set; }

        /// <summary>
        /// 消费是否分摊手续费 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "isProportion")]
        [Column("isProportion")]
        public int IsProportion { get; set; }

        /// <summary>
        /// 扣费方式 0按金额 1按次数
        /// </summary>
        [JsonProperty(PropertyName = "cancelDebitType")]
        [Column("cancelDebitType")]
        public int CancelDebitType { get; set; }

        /// <summary>
        /// 扣费值
        /// </summary>
        [JsonProperty(PropertyName = "cancelDebitValue")]
        [Column("cancelDebitValue")]
        public decimal CancelDebitValue { get; set; }

        /// <summary>
        /// 先消费后充值是否需要密码 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "isNoPwd")]
        [Column("isNoPwd")]
        public int IsNoPwd { get; set; }

        /// <summary>
        /// 先消费后充值金额
        /// </summary>
        [JsonProperty(PropertyName = "npAmount")]
        [Column("npAmount")]
        public decimal NpAmount { get; set; }

        /// <summary>
        /// 会员密码的标记 0无 1有
        /// </summary>
        [JsonProperty(PropertyName = "pwdFlag")]
        [Column("pwdFlag")]
        public int PwdFlag { get; set; }

        /// <summary>
        /// 办卡费用
        /// </summary>
        [JsonProperty(PropertyName = "baseAmount")]
        [Column("baseAmount")]
        public decimal BaseAmount { get; set; }

        /// <summary>
        /// 免套餐时长费
        /// </summary>
        [JsonProperty(PropertyName = "laborFree")]
        [Column("laborFree")]
        public decimal LaborFree { get; set; }

        /// <summary>
        /// 是否使用会员等级0 不关联 1关联
        /// </summary>
        [JsonProperty(PropertyName = "isLevel")]
        [Column("isLevel")]
        public int IsLevel { get; set; }

        /// <summary>
        /// 会员等级关联类型 0新建 1现有
        /// </summary>
        [JsonProperty(PropertyName = "levelType")]
        [Column("levelType")]
        public int LevelType { get; set; }

        /// <summary>
        /// 全门店标记 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "allShopFlag")]
        [Column("allShopFlag")]
        public int AllShopFlag { get; set; }

        /// <summary>
        /// 0充值方式的到账方式
		///  1赠送方式的到账方式 
        /// </summary>
        [JsonProperty(PropertyName = "consumeDebitType")]
        [Column("consumeDebitType")]
        public int ConsumeDebitType { get; set; }

        /// <summary>
        /// 描述信息
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }

        /// <summary>
        /// 启用状态
        /// </summary>
        [JsonProperty(PropertyName = "enable")]
        [Column("enable")]
        public int Enable { get; set; }

        /// <summary>
        /// 是否为默认卡类型 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "defaultFlag")]
        [Column("defaultFlag")]
        public int DefaultFlag { get; set; }

        /// <summary>
        /// 删除标记
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }

        /// <summary>
        /// 限制数量
        /// </summary>
        [JsonProperty(PropertyName = "limitCount")]
        [Column("limitCount")]
        public int LimitCount { get; set; }

        /// <summary>
        /// 会员有效期(月数)
        /// </summary>
        [JsonProperty(PropertyName = "validDate")]
        [Column("validDate")]
        public string ValidDate { get; set; }

        /// <summary>
        /// 消费额度上限(天)是否生效 0否、1是
        /// </summary>
        [JsonProperty(PropertyName = "enabledLimitPayAmount")]
        [Column("enabledLimitPayAmount")]
        public int EnabledLimitPayAmount { get; set; }

        /// <summary>
        /// 限制消费方式:0按天限制消费额度 1按单笔限制消费额度
        /// </summary>
        [JsonProperty(PropertyName = "limitPayAmountType")]
        [Column("limitPayAmountType")]
        public int LimitPayAmountType { get; set; }

        /// <summary>
        /// 单笔/按天保底消费
        /// </summary>
        [JsonProperty(PropertyName = "limitPayAmount")]
        [Column("limitPayAmount")]
        public decimal LimitPayAmount { get; set; }
    }
}
