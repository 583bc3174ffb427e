using System;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 礼品卡实体对象（申领激活获取的礼品卡信息）
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class GiftCard
    {
        /// <summary>
        /// 卡ID
        /// </summary>
        [JsonProperty(PropertyName = "cardId")]
        public string CardId { get; set; }

        /// <summary>
        /// 卡编号
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }

        /// <summary>
        /// 卡面号
        /// </summary>
        [JsonProperty(PropertyName = "faceNo")]
        public string FaceNo { get; set; }

        /// <summary>
        /// 建卡计划ID
        /// </summary>
        [JsonProperty(PropertyName = "planId")]
        public string PlanId { get; set; }

        /// <summary>
        /// 计划编号
        /// </summary>
        [JsonProperty(PropertyName = "planNo")]
        public string PlanNo { get; set; }

        /// <summary>
        /// 是否免密支付
        /// </summary>
        [JsonProperty(PropertyName = "isNoPwd")]
        public int IsNoPwd { get; set; }

        /// <summary>
        /// 是否激活（0:否,1:是）
        /// </summary>
        [JsonProperty(PropertyName = "activeFlag")]
        public int ActiveFlag { get; set; }

        /// <summary>
        /// 可激活次数
        /// </summary>
        [JsonProperty(PropertyName = "useCount")]
        public int UseCount { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [JsonProperty(PropertyName = "validDate")]
        public string ValidDate { get; set; }

        /// <summary>
        /// 限用次数
        /// </summary>
        [JsonProperty(PropertyName = "limitCount")]
        public int LimitCount { get; set; }

        /// <summary>
        /// 销售日期
        /// </summary>
        [JsonProperty(PropertyName = "saleDate")]
        public string SaleDate { get; set; }

        /// <summary>
        /// 是否已销售（0:否,1:是）
        /// </summary>
        [JsonProperty(PropertyName = "saleFlag")]
        public int SaleFlag { get; set; }

        /// <summary>
        /// 销售价
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        public decimal Price { get; set; }

        /// <summary>
        /// 建卡面额
        /// </summary>
        [JsonProperty(PropertyName = "faceAmount")]
        public decimal FaceAmount { get; set; }
    }
}
