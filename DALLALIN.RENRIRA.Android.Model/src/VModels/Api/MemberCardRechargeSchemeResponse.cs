using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员充值卡充值方案返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberCardRechargeSchemeResponse
    {
        /// <summary>
        ///id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        /// <summary>
        ///租户
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }
        /// <summary>
        ///方案编号
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        public string No { get; set; }

        /// <summary>
        ///名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        ///充值开始日期
        /// </summary>
        [JsonProperty(PropertyName = "startDate")]
        public string StartDate { get; set; }

        /// <summary>
        ////充值结束日期
        /// </summary>
        [JsonProperty(PropertyName = "endDate")]
        public string EndDate { get; set; }

        /// <summary>
        ///充值最小范围
        /// </summary>
        [JsonProperty(PropertyName = "minAmount")]
        public decimal MinAmount { get; set; }

        /// <summary>
        /// 充值最大范围
        /// </summary>
        [JsonProperty(PropertyName = "maxAmount")]
        public decimal MaxAmount { get; set; }


        /// <summary>
        /// 线上（0否，1是）
        /// </summary>
        [JsonProperty(PropertyName = "onlineFlag")]
        public int OnlineFlag { get; set; }

        /// <summary>
        /// 店内（0否，1是）
        /// </summary>
        [JsonProperty(PropertyName = "inputFlag")]
        public int InputFlag { get; set; }


        /// <summary>
        /// PC录入（0否，1是）
        /// </summary>
        [JsonProperty(PropertyName = "inputPcFlag")]
        public int InputPcFlag { get; set; }

        /// <summary>
        /// APP录入（0否, 1是）
        /// </summary>
        [JsonProperty(PropertyName = "inputAppFlag")]
        public int InputAppFlag { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        [JsonProperty(PropertyName = "tags")]
        public string Tags { get; set; }

        /// <summary>
        /// 是否退还A包（0不退还，1退还）
        /// </summary>
        [JsonProperty(PropertyName = "giftAmountReturnFlag")]
        public int GiftAmountReturnFlag { get; set; }


        /// <summary>
        /// 退还总月
        /// </summary>
        [JsonProperty(PropertyName = "returnTotalMonths")]
        public int ReturnTotalMonths { get; set; }

        /// <summary>
        /// 退返比例
        /// </summary>
        [JsonProperty(PropertyName = "returnRate")]
        public decimal ReturnRate { get; set; }

        /// <summary>
        /// 退还日期
        /// </summary>
        [JsonProperty(PropertyName = "returnDay")]
        public int ReturnDay { get; set; }

        /// <summary>
        /// 优惠促销（0不可累积，1可累积）
        /// </summary>
        [JsonProperty(PropertyName = "giftFlag")]
        public int GiftFlag { get; set; }

        /// <summary>
        /// 优惠描述
        /// </summary>
        [JsonProperty(PropertyName = "discountDesc")]
        public string DiscountDesc { get; set; }

        /// <summary>
        /// 优惠内容
        /// </summary>
        [JsonProperty(PropertyName = "discountContent")]
        public string DiscountContent { get; set; }

        /// <summary>
        /// 方案描述
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        ////方案详细
        /// </summary>
        [JsonProperty(PropertyName = "detailList")]
        public List<MemberCardRechargeSchemeDetailResponse> DetailList { get; set; }
    }


    /// <summary>
    /// 会员充值卡充值方案明细返回
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberCardRechargeSchemeDetailResponse
    {
        /// <summary>
        ///充值起始金额
        /// </summary>
        [JsonProperty(PropertyName = "startAmount")]
        public decimal StartAmount { get; set; }

        /// <summary>
        ///金额是否赠送（0未开启，1开启）
        /// </summary>
        [JsonProperty(PropertyName = "giftAmountFlag")]
        public int GiftAmountFlag { get; set; }

        /// <summary>
        ///积分是否赠送（0未开启，1开启） 
        /// </summary>
        [JsonProperty(PropertyName = "giftPointFlag")]
        public int GiftPointFlag { get; set; }

        /// <summary>
        ///LP是否赠送（0未开启，1开启）
        /// </summary>
        [JsonProperty(PropertyName = "giftLpFlag")]
        public int GiftLpFlag { get; set; }

        /// <summary>
        ///优惠券是否赠送（0未开启，1开启）
        /// </summary>
        [JsonProperty(PropertyName = "giftCouponFlag")]
        public int GiftCouponFlag { get; set; }

        /// <summary>
        /// 赠送金额值
        /// </summary>
        [JsonProperty(PropertyName = "giftAmountValue")]
        public decimal GiftAmountValue { get; set; }

        /// <summary>
        /// 赠送积分类型（0固定值，1比例）
        /// </summary>
        [JsonProperty(PropertyName = "giftPointType")]
        public int GiftPointType { get; set; }


        /// <summary>
        /// 赠送积分类型值
        /// </summary>
        [JsonProperty(PropertyName = "giftPointValue")]
        public decimal GiftPointValue { get; set; }

        /// <summary>
        /// LP赠送LP内容
        /// </summary>
        [JsonProperty(PropertyName = "lpContent")]
        public string LpContent { get; set; }

        /// <summary>
        /// LP赠送描述（0按使用日期，1按消耗时间）
        /// </summary>
        [JsonProperty(PropertyName = "lpContentDesc")]
        public string LpContentDesc { get; set; }

        /// <summary>
        /// 优惠券赠送优惠券内容
        /// </summary>
        [JsonProperty(PropertyName = "giftCouponContent")]
        public string GiftCouponContent { get; set; }


        /// <summary>
        /// 优惠券赠送优惠券描述
        /// </summary>
        [JsonProperty(PropertyName = "giftCouponDesc")]
        public string GiftCouponDesc { get; set; }

        /// <summary>
        /// LP赠送描述LP个数
        /// </summary>
        [JsonProperty(PropertyName = "lpNum")]
        public decimal LpNum { get; set; }

    }
}
