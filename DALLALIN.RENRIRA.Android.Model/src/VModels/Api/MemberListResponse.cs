using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员列表返回对象
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberListResponse
    {
        /// <summary>
        /// 会员信息id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        /// <summary>
        /// 租户
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }
        /// <summary>
        /// 会员id 
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// 卡类型编号 
        /// </summary>
        [JsonProperty(PropertyName = "cardTypeNo")]
        public string CardTypeNo { get; set; }
        /// <summary>
        /// 卡类型名称 
        /// </summary>
        [JsonProperty(PropertyName = "cardTypeName")]
        public string CardTypeName { get; set; }
        /// <summary>
        /// 会员卡号 
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }

        /// <summary>
        /// 会员卡面号 
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo")]
        public string CardFaceNo { get; set; }

        /// <summary>
        /// /会员手机号 
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// /会员账户总金额 
        /// </summary>
        [JsonProperty(PropertyName = "totalAmount")]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// /会员姓名 
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        public string MemberName { get; set; }

        /// <summary>
        /// /会员编号 
        /// </summary>
        [JsonProperty(PropertyName = "memberNo")]
        public string MemberNo { get; set; }

        /// <summary>
        /// /会员累计积分 
        /// </summary>
        [JsonProperty(PropertyName = "totalPoint")]
        public string TotalPoint { get; set; }

        /// <summary>
        /// /会员生日
        /// </summary>
        [JsonProperty(PropertyName = "cryNo")]
        public string CryNo { get; set; }


        /// <summary>
        /// /会员等级名称
        /// </summary>
        [JsonProperty(PropertyName = "levelName")]
        public string LevelName { get; set; }

        /// <summary>
        /// /会员类型名称
        /// </summary>
        [JsonProperty(PropertyName = "typeName")]
        public string TypeName { get; set; }

        /// <summary>
        /// /首次开卡门店编号
        /// </summary>
        [JsonProperty(PropertyName = "openStoreNo")]
        public string OpenStoreNo { get; set; }

        /// <summary>
        /// /首次开卡店铺名称
        /// </summary>
        [JsonProperty(PropertyName = "openStoreName")]
        public string OpenStoreName { get; set; }


        /// <summary>
        /// 小金库金额
        /// </summary>
        [JsonProperty(PropertyName = "smallChangeAmount")]
        public decimal SmallChangeAmount { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
    }
}
