using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{

    /// <summary>
    /// 会员项目次数消费返回结果
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberConsumeTimesResponse
    {
        /// <summary>
        /// 状态1成功 2失败
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// 返回的服务器表ID
        /// </summary>
        [JsonProperty(PropertyName = "serverId")]
        public string ServerId { get; set; }

        /// <summary>
        /// 返回信息
        /// </summary>
        [JsonProperty(PropertyName = "msg")]
        public string Msg { get; set; }

        /// <summary>
        /// 交易单号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        public string TradeNo { get; set; }

        /// <summary>
        /// 会员id
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 会员手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 消费日期
        /// </summary>
        [JsonProperty(PropertyName = "consumeDate")]
        public string ConsumeDate { get; set; }

        /// <summary>
        /// 消费项目集合
        /// </summary>
        [JsonProperty(PropertyName = "consumeProjectList")]
        public List<MemberConsumeTimesProjectDetail> ConsumeProjectList { get; set; }

    }


    /// <summary>
    /// 会员项目次数消费返回结果项目对象
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberConsumeTimesProjectDetail
    {
        /// <summary>
        /// 项目主键
        /// </summary>
        [JsonProperty(PropertyName = "projectId")]
        public string ProjectId { get; set; }
        /// <summary>
        /// 项目编号
        /// </summary>
        [JsonProperty(PropertyName = "projectNo")]
        public string ProjectNo { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        [JsonProperty(PropertyName = "projectName")]
        public string ProjectName { get; set; }
        /// <summary>
        /// 消费前次数
        /// </summary>
        [JsonProperty(PropertyName = "preQuantity")]
        public int PreQuantity { get; set; }
        /// <summary>
        /// 消费次数
        /// </summary>
        [JsonProperty(PropertyName = "consumeQuantity")]
        public int ConsumeQuantity { get; set; }

        /// <summary>
        /// 消费后次数
        /// </summary>
        [JsonProperty(PropertyName = "aftQuantity")]
        public int AftQuantity { get; set; }

    }
}
