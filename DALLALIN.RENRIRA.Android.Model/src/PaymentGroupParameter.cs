#pragma warning disable IDE1006
namespace DALLALIN.RENRIRA.Android.Model
{
    using Newtonsoft.Json;
    using SQLite;
    using System;

    /// <summary>
    /// 支付通道组参数(PaymentGroupParameter)实体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_payment_group_parameter")]
    public class PaymentGroupParameter : BaseEntity
    {
        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 渠道组Id
        /// </summary>
        [JsonProperty(PropertyName = "groupId")]
        [Column("groupId")]
        public string GroupId { get; set; }

        /// <summary>
        /// 渠道组编码
        /// </summary>
        [JsonProperty(PropertyName = "groupNo")]
        [Column("groupNo")]
        public string GroupNo { get; set; }

        /// <summary>
        /// 支付通道编码
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 门店Id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 标识（WECHAT ALI UNION CASH MEMBER CARD JD COUPON)
        /// </summary>
        [JsonProperty(PropertyName = "sign")]
        [Column("sign")]
        public string Sign { get; set; }

        /// <summary>
        /// 参数体
        /// </summary>
        [JsonProperty(PropertyName = "pbody")]
        [Column("pbody")]
        public string Body { get; set; }

        /// <summary>
        /// 状态（0停用 1启用）
        /// </summary>
        [JsonProperty(PropertyName = "enabled")]
        [Column("enabled")]
        public int Enabled { get; set; }

        /// <summary>
        /// 证书
        /// </summary>
        [JsonProperty(PropertyName = "certText")]
        [Column("certText")]
        public string CertText { get; set; }

        /// <summary>
        /// 本地标识
        /// </summary>
        [JsonProperty(PropertyName = "localFlag")]
        [Column("localFlag")]
        public int LocalFlag { get; set; }
        /// <summary>
        /// 扩展1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 扩展2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
    }
}
