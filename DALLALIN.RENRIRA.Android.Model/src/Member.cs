/*
 * Describes a member both as the JSON object exchanged with the server and as a row of the local
 * SQLite table pos_member. Opt-in serialization means only members carrying JsonProperty travel in
 * JSON, and Column versus Ignore decides which of them are persisted. The nested member level, tag
 * list, sub-card list, times-count project list and default card are all marked Ignore, so SQLite
 * never fills them when loading a member from the table. Several read-only properties turn stored
 * codes into display text without changing the stored values.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member")]
    public class Member : BaseEntity
    {
        [JsonProperty(PropertyName = "tenantId")]   //租户ID
        [Column("tenantId")]
        public string TenantId { get; set; }
        [JsonProperty(PropertyName = "no")]         //会员编码
        [Column("no")]
        public string No { get; set; }
        [JsonProperty(PropertyName = "name")]       //会员名称
        [Column("name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "sex")]        //性别：1：男 0：女 2：保密
        [Column("sex")]
        public int Sex { get; set; }

        /// <summary>
        /// Maps Sex to its display label. Values other than 0, 1 and 2 match no case, so the result
        /// is an empty string rather than null. JsonIgnore and Ignore keep it out of both JSON and
        /// the table, so it is recomputed on every read.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string SexDesc
        {
            get
            {
                string sexDesc = string.Empty;
                switch (Sex)
                {
                    case 0:
                        sexDesc = "女";
                        break;
                    case 1:
                        sexDesc = "男";
                        break;
                    case 2:
                        sexDesc = "保密";
                        break;
                }
                return sexDesc;
            }
        }
        [JsonProperty(PropertyName = "mobile")]     //手机
        [Column("mobile")]
        public string Mobile { get; set; }
        [JsonProperty(PropertyName = "linkphone")]  //备用电话
        [Column("linkphone")]
        public string Linkphone { get; set; }
        [JsonProperty(PropertyName = "birthday")]   //生日
        [Column("birthday")]
        public string Birthday { get; set; }
        /// <summary>
        /// The default named in this comment isn't applied in this class: a new Member starts with
        /// IsSolar at 0, which SolarDesc shows as the lunar label.
        /// </summary>
        [JsonProperty(PropertyName = "isSolar")]    //是否公历 1：是 0：否 默认是
        [Column("isSolar")]
        public int IsSolar { get; set; }

        /// <summary>
        /// Has neither JsonProperty nor Column, so under opt-in serialization it never appears in
        /// JSON, and Ignore keeps SQLite from creating a column for it. Only IsSolar equal to 1
        /// yields the solar label; 0, 2 or any other value yields the lunar one. Both branches
        /// assign, so the initial value is always replaced.
        /// </summary>
        [Ignore]
        public string SolarDesc
        {
            get
            {
                string sexDesc = "公历";
                if (IsSolar == 1)
                {
                    sexDesc = "公历";
                }
                else
                {
                    sexDesc = "农历";
                }
                return sexDesc;
            }
        }
        [JsonProperty(PropertyName = "email")]      //邮箱
        [Column("email")]
        public string? Email { get; set; }
        [JsonProperty(PropertyName = "qq")]         //QQ
        [Column("qq")]
        public string? Qq { get; set; }
        [JsonProperty(PropertyName = "nation")]     //国家或地区
        [Column("nation")]
        public string? Nation { get; set; }
        [JsonProperty(PropertyName = "address")]    //地址
        [Column("address")]
        public string? Address { get; set; }
        [JsonProperty(PropertyName = "referMemberId")] //推荐人
        [Column("referMemberId")]
        public string? ReferMemberId { get; set; }
        [JsonProperty(PropertyName = "cardNo")]     //会员卡号
        [Column("cardNo")]
        public string? CardNo { get; set; }
        [JsonProperty(PropertyName = "cardTypeId")] //会员卡类型
        [Column("cardTypeId")]
        public string? CardTypeId { get; set; }
        [JsonProperty(PropertyName = "headimgurl")] //头像
        [Column("headimgurl")]
        public string? Headimgurl { get; set; }
        [JsonProperty(PropertyName = "memberTypeNo")]       //会员分类
        [Column("memberTypeNo")]
        public string MemberTypeNo { get; set; }
        [JsonProperty(PropertyName = "memberLevelId")]      //会员级别(取消会员级别)
        [Column("memberLevelId")]
        public string? MemberLevelId { get; set; }
        [JsonProperty(PropertyName = "memberLevelNo")]      //会员级别(取消会员级别)
        [Column("memberLevelNo")]
        public string? MemberLevelNo { get; set; }
        [JsonProperty(PropertyName = "memberLevelName")]        //会员级别(取消会员级别
        [Column("memberLevelName")]
        public string? MemberLevelName { get; set; }
        /// <summary>
        /// The nested level object is JSON only, while the level id, number and name above are
        /// separately stored columns. Nothing in this class copies values between the two.
        /// </summary>
        [JsonProperty(PropertyName = "memberLevel")]            //会员级别(取消会员级别)
        [Ignore]
        public MemberLevel MemberLevel { get; set; }
        [JsonProperty(PropertyName = "sourceNo")]               //发卡门店
        [Column("sourceNo")]
        public string? SourceNo { get; set; }
        [JsonProperty(PropertyName = "cryTypeNo")]              //证件类型  01 身份证  02 驾照   03 军官证 04 护照  05 学生证  06 其他
        [Column("cryTypeNo")]
        public string CryTypeNo { get; set; }
        /// <summary>
        /// Unlike the other label properties, this one carries JsonProperty, so Newtonsoft writes
        /// the computed label into outgoing JSON. With no setter, an incoming cryTypeName value
        /// cannot be stored, and the label always follows CryTypeNo.
        /// </summary>
        [JsonProperty(PropertyName = "cryTypeName")]
        [Ignore]
        public string CryTypeName
        {
            get
            {
                // Starts from the raw code, so an unlisted code such as "07" is returned unchanged
                // and a null CryTypeNo returns null. Only the six listed codes are replaced; for
                // example, "04" becomes the passport label.
                string cryTypeName = CryTypeNo;
                switch (cryTypeName)
                {
                    case "01":
                        cryTypeName = "身份证";
                        break;
                    case "02":
                        cryTypeName = "驾照";
                        break;
                    case "03":
                        cryTypeName = "军官证";
                        break;
                    case "04":
                        cryTypeName = "护照";
                        break;
                    case "05":
                        cryTypeName = "学生证";
                        break;
                    case "06":
                        cryTypeName = "其他";
                        break;
                }
                return cryTypeName;
            }
        }
        [JsonProperty(PropertyName = "cryNo")]              //证件号码
        [Column("cryNo")]
        public string CryNo { get; set; }
        [JsonProperty(PropertyName = "password")]           //支付密码
        [Column("password")]
        public string? Password { get; set; }
        [JsonProperty(PropertyName = "wechatFlag")]         //是否成长谷会员，1：是  0：不是
        [Column("wechatFlag")]
        public int WechatFlag { get; set; }
        [JsonProperty(PropertyName = "wid")]                //成长谷会员ID
        [Column("wid")]
        public string? Wid { get; set; }
        [JsonProperty(PropertyName = "openId")]             //公众号用户ID
        [Column("openId")]
        public string? OpenId { get; set; }
        [JsonProperty(PropertyName = "shopId")]             //发卡商户ID
        [Column("shopId")]
        public string? ShopId { get; set; }
        [JsonProperty(PropertyName = "shopNo")]             //发卡门店编码
        [Column("shopNo")]
        public string? ShopNo { get; set; }
        [JsonProperty(PropertyName = "posNo")]              //发卡机号
        [Column("posNo")]
        public string? PosNo { get; set; }
        [JsonProperty(PropertyName = "workerNo")]           //发卡人工号
        [Column("workerNo")]
        public string? WorkerNo { get; set; }
        [JsonProperty(PropertyName = "salesClerk")]           //导购员
        [Column("salesClerk")]
        public string? SalesClerk { get; set; }
        [JsonProperty(PropertyName = "creditAmount")]       //会员信用额度
        [Column("creditAmount")]
        public decimal CreditAmount { get; set; }
        [JsonProperty(PropertyName = "description")]        //备注
        [Column("description")]
        public string? Description { get; set; }
        [JsonProperty(PropertyName = "totalAmount")]        //累计消费金额=储值+赠送
        [Column("totalAmount")]
        public decimal TotalAmount { get; set; }
        [JsonProperty(PropertyName = "globalAmount")]       //通用累计消费金额=储值+赠送
        [Column("globalAmount")]
        public decimal GlobalAmount { get; set; }
        [JsonProperty(PropertyName = "giftAmount")]         //累计消费赠送余额
        [Column("giftAmount")]
        public decimal GiftAmount { get; set; }
        [JsonProperty(PropertyName = "stageAmount")]        //待入账余额
        [Column("stageAmount")]
        public decimal StageAmount { get; set; }
        [JsonProperty(PropertyName = "totalPoint")]         //总积分余额
        [Column("totalPoint")]
        public decimal TotalPoint { get; set; }
        [JsonProperty(PropertyName = "rechargeAmount")]     //累计充值额
        [Column("rechargeAmount")]
        public decimal RechargeAmount { get; set; }
        [JsonProperty(PropertyName = "rechargeGiftAmount")] //累计充值赠送额
        [Column("rechargeGiftAmount")]
        public decimal RechargeGiftAmount { get; set; }
        [JsonProperty(PropertyName = "grandTotalPoint")]    //累计充值积分
        [Column("grandTotalPoint")]
        public decimal GrandTotalPoint { get; set; }
        [JsonProperty(PropertyName = "rechargePoint")]      //累计兑换充值积分(不含优惠券和代金券兑换的积分)
        [Column("rechargePoint")]
        public decimal RechargePoint { get; set; }
        [JsonProperty(PropertyName = "consumeAmount")]      //累计消费额
        [Column("consumeAmount")]
        public decimal ConsumeAmount { get; set; }
        [JsonProperty(PropertyName = "consumePoint")]       //累计消费积分
        [Column("consumePoint")]
        public decimal ConsumePoint { get; set; }
        [JsonProperty(PropertyName = "pointAmount")]        //累计兑换充值余额(包括优惠券和代金券兑换的积分)
        [Column("pointAmount")]
        public decimal PointAmount { get; set; }
        [JsonProperty(PropertyName = "usedPoint")]          //已使用积分
        [Column("usedPoint")]
        public decimal UsedPoint { get; set; }
        [JsonProperty(PropertyName = "rechargeCount")]      //累计充值次数
        [Column("rechargeCount")]
        public int RechargeCount { get; set; }
        [JsonProperty(PropertyName = "consumeCount")]       //累计消费次数
        [Column("consumeCount")]
        public int ConsumeCount { get; set; }
        [JsonProperty(PropertyName = "jcConsumeAmount")]    //金层累计消费金额
        [Column("jcConsumeAmount")]
        public decimal JcConsumeAmount { get; set; }
        [JsonProperty(PropertyName = "jcConsumeCount")]     //金层累计消费次数
        [Column("jcConsumeCount")]
        public int JcConsumeCount { get; set; }
        /// <summary>
        /// The JSON key and column name are spelled pointValiditDate. Renaming the property is
        /// harmless, but changing the attribute strings would stop matching existing JSON and
        /// existing table rows.
        /// </summary>
        [JsonProperty(PropertyName = "pointValiditDate")]   //积分有效日期
        [Column("pointValiditDate")]
        public string PointValiditDate { get; set; }
        [JsonProperty(PropertyName = "joinTime")]           //入会日期
        [Column("joinTime")]
        public string JoinTime { get; set; }
        [JsonProperty(PropertyName = "lastConsumeTime")]    //最后一次消费时间
        [Column("lastConsumeTime")]
        public string? LastConsumeTime { get; set; }
        [JsonProperty(PropertyName = "smallChangeAmount")]  //自动抹零余额
        [Column("smallChangeAmount")]
        public decimal SmallChangeAmount { get; set; }
        /// <summary>
        /// This list and the two below are marked Ignore, so none of them is stored in pos_member.
        /// They are filled by JSON deserialization, not by SQLite when a member is loaded from the
        /// table.
        /// </summary>
        [JsonProperty(PropertyName = "memberTagList")]      //会员标签列表
        [Ignore]
        public List<MemberTag> TagList { get; set; }
        [JsonProperty(PropertyName = "cardList")]       //会员子卡列表
        [Ignore]
        public List<MemberCard> CardList { get; set; }
        [JsonProperty(PropertyName = "timesCountProjectList")]       //次卡列表
        [Ignore]
        public List<MemberTimesCountProject> TimesCountProjectList { get; set; }
        /// <summary>
        /// DefaultCard is likewise JSON only. It holds a MemberCard, whose own fields map to
        /// pos_member_card, but saving a Member through this mapping does not write the card there.
        /// </summary>
        [JsonProperty(PropertyName = "defaultCard")]       //主卡
        [Ignore]
        public MemberCard? DefaultCard { get; set; }
        /// <summary>
        /// Unlike the lists above, JudgeCardType is a stored column, so the main-card versus
        /// sub-card choice survives a reload from pos_member.
        /// </summary>
        [JsonProperty(PropertyName = "judgeCardType")]
        [Column("judgeCardType")]
        public int JudgeCardType { get; set; } //操作会员卡的类型,0代表主卡操作,1 代表子卡操作
        /// <summary>
        /// MemberCard declares the same isNoPwd and npAmount pair; this class keeps its own copy
        /// and reads nothing from the card.
        /// </summary>
        [JsonProperty(PropertyName = "isNoPwd")]
        [Column("isNoPwd")]
        public int IsNoPwd { get; set; }//是否启用免密支付,1代表使用，0代表禁用
        [JsonProperty(PropertyName = "npAmount")]
        [Column("npAmount")]
        public decimal NpAmount { get; set; }//免密余额
        [JsonProperty(PropertyName = "isPlus")]
        [Column("isPlus")]
        public int IsPlus { get; set; }//是否plus会员
        [JsonProperty(PropertyName = "isPlusRecord")]
        [Column("isPlusRecord")]
        public int IsPlusRecord { get; set; }//是否plus会员 0:未购买...1:有效...2:失效或不存在记录
        /// <summary>
        /// The end date is kept as text rather than a DateTime, so any comparison needs parsing. In
        /// the fixed-width yyyy-MM-dd form, ordinal string order matches date order.
        /// </summary>
        [JsonProperty(PropertyName = "plusEndDateStr")]
        [Column("plusEndDateStr")]
        public string PlusEndDateStr { get; set; }//plus到期日，yyyy-MM-dd
        [JsonProperty(PropertyName = "plusCouponAmount")]
        [Column("plusCouponAmount")]
        public decimal PlusCouponAmount { get; set; }//plus优惠券抵用金额
        /// <summary>
        /// The JSON key and column keep the spelling plusPirceDiscountAmount, which differs from
        /// the property name. Both attribute strings must stay as they are to match server data and
        /// existing table rows.
        /// </summary>
        [JsonProperty(PropertyName = "plusPirceDiscountAmount")]
        [Column("plusPirceDiscountAmount")]
        public decimal PlusPriceDiscountAmount { get; set; }//plus商品折扣抵用金额
        [JsonProperty(PropertyName = "plusProductAmount")]
        [Column("plusProductAmount")]
        public decimal PlusProductAmount { get; set; }//plus商品折扣抵用金额
        [JsonProperty(PropertyName = "monthPlusAmount")]
        [Column("monthPlusAmount")]
        public decimal MonthPlusAmount { get; set; }//每月Plus会员免费额度
        [JsonProperty(PropertyName = "consumptionQuota")]
        [Column("consumptionQuota")]
        public decimal ConsumptionQuota { get; set; }//抵扣额度  可用的最大金额   可以重复使用（销售金额小于等于抵扣额度则生效）
        /// <summary>
        /// Pager is a JSON-only paging value and is never stored, so a member loaded from SQLite
        /// has 0 here.
        /// </summary>
        [JsonProperty(PropertyName = "pager")]              //页数
        [Ignore]
        public int Pager { get; set; }

        /// <summary>
        /// Unlike Pager, IdentificateCode is both sent in JSON and stored as a column of
        /// pos_member.
        /// </summary>
        [JsonProperty(PropertyName = "identificateCode")] //验证码
        [Column("identificateCode")]
        public string? IdentificateCode { get; set; }

    }
}
