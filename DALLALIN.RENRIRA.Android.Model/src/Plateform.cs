#pragma warning disable IDE1006
namespace DALLALIN.RENRIRA.Android.Model
{
    using Newtonsoft.Json;
    using SQLite;
    using System;

    /// <summary>
    /// 所属平台(Plateform)实体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_plateform")]
    public class Plateform : BaseEntity
    {
        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// OEM标志
        /// </summary>
        [JsonProperty(PropertyName = "oemFlag")]
        [Column("oemFlag")]
        public int OemFlag { get; set; }

        /// <summary>
        /// 公司名
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 法人
        /// </summary>
        [JsonProperty(PropertyName = "rem")]
        [Column("rem")]
        public string Rem { get; set; }

        /// <summary>
        /// 应用名
        /// </summary>
        [JsonProperty(PropertyName = "productName")]
        [Column("productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// 官网
        /// </summary>
        [JsonProperty(PropertyName = "internetSite")]
        [Column("internetSite")]
        public string InternetSite { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        [JsonProperty(PropertyName = "phone")]
        [Column("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        [JsonProperty(PropertyName = "email")]
        [Column("email")]
        public string Email { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [JsonProperty(PropertyName = "address")]
        [Column("address")]
        public string Address { get; set; }

        /// <summary>
        /// 简介
        /// </summary>
        [JsonProperty(PropertyName = "introduction")]
        [Column("introduction")]
        public string Introduction { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; }
    }
}
