/*
 * Defines the member card as a JSON object and as a row of the local SQLite table pos_member_card,
 * plus a plain payment carrier that wraps one such card. Opt-in serialization sends only members
 * with JsonProperty, and Ignore keeps a member out of the table, so some card fields are JSON only
 * while the card password is table only. StatusDesc turns the numeric card state into a display
 * label. MemberCardPayEntity has no table or JSON attributes and bundles a card with trade, member
 * and amount data for a payment.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_member_card")]
    public class MemberCard : BaseEntity
    {
        [JsonProperty(PropertyName = "tenantId")]   //租户ID
        [Column("tenantId")]
        public string TenantId { get; set; }
        [JsonProperty(PropertyName = "groupId")]    //分组ID
        [Column("groupId")]
        public string GroupId { get; set; }
        [JsonProperty(PropertyName = "groupNo")]    //分组编号
        [Column("groupNo")]
        public string GroupNo { get; set; }
        [JsonProperty(PropertyName = "memberId")]   //会员ID
        [Column("memberId")]
        public string MemberId { get; set; }
        [JsonProperty(PropertyName = "cardTypeId")] //会员卡类型ID
        [Column("cardTypeId")]
        public string? CardTypeId { get; set; }
        [JsonProperty(PropertyName = "cardTypeNo")] //会员卡类型编号
        [Column("cardTypeNo")]
        public string? CardTypeNo { get; set; }
        /// <summary>
        /// CardTypeName and the two permission flags below are marked Ignore, so they come only
        /// from JSON. A card read from pos_member_card has the name null and both flags 0.
        /// </summary>
        [JsonProperty(PropertyName = "cardTypeName")]       //会员卡名称
        [Ignore]
        public string CardTypeName { get; set; }
        [JsonProperty(PropertyName = "cardNo")]             //卡号
        [Column("cardNo")]
        public string CardNo { get; set; }
        [JsonProperty(PropertyName = "cardFaceNo")]         //卡面号
        [Column("cardFaceNo")]
        public string CardFaceNo { get; set; }
        [JsonProperty(PropertyName = "isConsumePoint")]     //是否允许积分消费
        [Ignore]
        public int IsConsumePoint { get; set; }
        [JsonProperty(PropertyName = "isStoredValue")]      //是否允许储值消费
        [Ignore]
        public int IsStoredValue { get; set; }
        [JsonProperty(PropertyName = "mobile")]             //手机
        [Column("mobile")]
        public string Mobile { get; set; }
        [JsonProperty(PropertyName = "isNoPwd")]            //是否免密码
        [Column("isNoPwd")]
        public int IsNoPwd { get; set; }
        [JsonProperty(PropertyName = "npAmount")]           //免密余额
        [Column("npAmount")]
        public decimal NpAmount { get; set; }
        /// <summary>
        /// CardPwd has a Column but no JsonProperty, so under opt-in serialization it is never
        /// written to or read from JSON. It exists only in the local table and in memory.
        /// </summary>
        [Column("cardPwd")]                                 //卡密码
        public string CardPwd { get; set; }
        /// <summary>
        /// Only the values 1 and 2 are described, but the field is a plain int and nothing in this
        /// class rejects other values.
        /// </summary>
        [JsonProperty(PropertyName = "consumeDebitType")]   //消费优先扣款类型(优先扣款方式，1：优先扣款基础余额，2：优先扣款赠送余额)
        [Column("consumeDebitType")]
        public int ConsumeDebitType { get; set; }
        [JsonProperty(PropertyName = "baseAmount")]         //可用余额及基础金额:用于办会员充值
        [Column("baseAmount")]
        public decimal BaseAmount { get; set; }
        [JsonProperty(PropertyName = "totalAmount")]        //总累计金额
        [Column("totalAmount")]
        public decimal TotalAmount { get; set; }
        [JsonProperty(PropertyName = "globalAmount")]       //通用累计消费金额=储值+赠送
        [Column("globalAmount")]
        public decimal GlobalAmount { get; set; }
        [JsonProperty(PropertyName = "giftAmount")]         //赠送金额
        [Column("giftAmount")]
        public decimal GiftAmount { get; set; }
        [JsonProperty(PropertyName = "stageAmount")]        //待入账余额
        [Column("stageAmount")]
        public decimal StageAmount { get; set; }
        [JsonProperty(PropertyName = "rechargeAmount")]     //充值总金额
        [Column("rechargeAmount")]
        public decimal RechargeAmount { get; set; }
        [JsonProperty(PropertyName = "rechargeGiftAmount")] //充值金额赠送总金额
        [Column("rechargeGiftAmount")]
        public decimal RechargeGiftAmount { get; set; }
        [JsonProperty(PropertyName = "consumeAmount")]      //消费总金额
        [Column("consumeAmount")]
        public decimal ConsumeAmount { get; set; }
        [JsonProperty(PropertyName = "rechargeCount")]      //充值次数
        [Column("rechargeCount")]
        public int RechargeCount { get; set; }
        [JsonProperty(PropertyName = "consumeCount")]       //消费次数
        [Column("consumeCount")]
        public int ConsumeCount { get; set; }
        [JsonProperty(PropertyName = "initAmount")]         //启用金额
        [Column("initAmount")]
        public decimal InitAmount { get; set; }
        [JsonProperty(PropertyName = "creditAmount")]       //信用额度
        [Column("creditAmount")]
        public decimal CreditAmount { get; set; }
        [JsonProperty(PropertyName = "oldCardNo")]          //老卡卡号
        [Column("oldCardNo")]
        public string? OldCardNo { get; set; }
        [JsonProperty(PropertyName = "status")]             //卡状态(0:新建 1:正常 2:预售 3:挂失 4:冻结 5:销户)
        [Column("status")]
        public int Status { get; set; }
        [JsonProperty(PropertyName = "cardMedium")]             //卡介质(1.实体卡,2.虚拟卡）
        [Column("cardMedium")]
        public int CardMedium { get; set; }
        /// <summary>
        /// Maps Status to a label through the switch below. It is excluded from both JSON and the
        /// table, so it always reflects the current Status.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string StatusDesc
        {
            get
            {
                string statusDesc = string.Empty;
                switch (Status)
                {
                    case 0:
                        statusDesc = "新建";
                        break;
                    case 1:
                        statusDesc = "正常";
                        break;
                    case 2:
                        statusDesc = "预售";
                        break;
                    case 3:
                        statusDesc = "挂失";
                        break;
                    case 4:
                        statusDesc = "冻结";
                        break;
                    case 5:
                        statusDesc = "销户";
                        break;
                    // Code 10 does not appear in the status list on the Status property, but it
                    // has its own label here.
                    case 10:
                        statusDesc = "转赠中";
                        break;
                    // Any other value, such as 6 or -1, gets the undefined label. The result is
                    // therefore never empty, unlike SexDesc on Member, which returns an empty
                    // string for unknown codes.
                    default:
                        statusDesc = "未定义";
                        break;
                }
                return statusDesc;
            }
        }
        [JsonProperty(PropertyName = "shopNo")]             //门店编号
        [Column("shopNo")]
        public string ShopNo { get; set; }
        [JsonProperty(PropertyName = "shopName")]             //门店名称
        [Column("shopName")]
        public string ShopName { get; set; }
        [JsonProperty(PropertyName = "shopId")]             //门店
        [Column("shopId")]
        public string ShopId { get; set; }
        [JsonProperty(PropertyName = "workerNo")]           //店员
        [Column("workerNo")]
        public string? WorkerNo { get; set; }
        [JsonProperty(PropertyName = "posNo")]              //收银机
        [Column("posNo")]
        public string? PosNo { get; set; }
        [JsonProperty(PropertyName = "description")]        //备注
        [Column("description")]
        public string? Description { get; set; }
        [JsonProperty(PropertyName = "ext1")]               //拓展1
        [Column("ext1")]
        public string? Ext1 { get; set; }
        [JsonProperty(PropertyName = "ext2")]               //拓展2
        [Column("ext2")]
        public string? Ext2 { get; set; }
        [JsonProperty(PropertyName = "ext3")]               //拓展3
        [Column("ext3")]
        public string? Ext3 { get; set; }
        [JsonProperty(PropertyName = "countWrong")]         //密码错误次数
        [Column("countWrong")]
        public int CountWrong { get; set; }
        [JsonProperty(PropertyName = "validDate")]          //代金券有效期
        [Column("validDate")]
        public string? ValidDate { get; set; }
        [JsonProperty(PropertyName = "limitCount")]         //代金券使用次数
        [Column("limitCount")]
        public int LimitCount { get; set; }
        [JsonProperty(PropertyName = "sourceSign")]         //数据来源
        [Column("sourceSign")]
        public string? SourceSign { get; set; }
        /// <summary>
        /// A JSON-only paging value that is not stored in pos_member_card.
        /// </summary>
        [JsonProperty(PropertyName = "pager")]              //页数
        [Ignore]
        public int Pager { get; set; }
    }
    /// <summary>
    /// Carries the data for one member-card payment. It extends nothing and has no Table or
    /// JsonObject attribute, so the SQLite mapping and opt-in JSON rules of the entities above do
    /// not govern it.
    /// </summary>
    public class MemberCardPayEntity
    {
        public string? TradeNo { get; set; }
        public string? MemberId { get; set; }
        public string? MemberName { get; set; }
         public string? Mobile { get; set; }
        public string? CardFaceNo { get; set; }
        public string? CardNo { get; set; }

        public string? Passwd { get; set; }
        /// <summary>
        /// IsNoPwd here is a bool, while MemberCard and Member store the same idea as an int flag,
        /// so copying between them needs a conversion such as 1 to true.
        /// </summary>
        public bool IsNoPwd { get; set; }
        /// <summary>
        /// TotalAmount is a long and PointValue an int, whereas card amounts are decimal, so a
        /// fractional amount cannot be held here without conversion by the code that fills it.
        /// </summary>
        public long TotalAmount { get; set; }
        public int PointValue { get; set; }
        public string? Memo { get; set; }
        public string? OrderPaymentStatus { get; set; }
        public string? VoucherNo { get; set; }

        /// <summary>
        /// MemCard points to the full card. No constructor is declared, so it starts null on a new
        /// instance until the caller assigns it.
        /// </summary>
        public MemberCard MemCard { get; set; }
    }
}
