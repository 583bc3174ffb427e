/*
 * Persists a terminal's licensing record in pos_authc. It holds the hardware identifiers gathered
 * for the machine (computer name, MAC address, disk and CPU serial numbers), the store and POS
 * terminal it is bound to, and the authorization code. The same attributes map each property to a
 * JSON key and to a table column, so one object moves between JSON and the local database without
 * conversion. Every value is kept as a string, and the JSON key and column for the computer name
 * are spelled compterName, so that spelling must stay in both attributes to match existing data.
 */
using SQLite;
using Newtonsoft.Json;
namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 系统授权
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_authc")]
    public class Authc : BaseEntity
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }


        /// <summary>
        /// 计算机名
        /// </summary>
        [JsonProperty(PropertyName = "compterName")]
        [Column("compterName")]
        public string CompterName { get; set; }

        /// <summary>
        /// Mac地址
        /// </summary>
        [JsonProperty(PropertyName = "macAddress")]
        [Column("macAddress")]
        public string MacAddress { get; set; }

        /// <summary>
        /// 磁盘编号
        /// </summary>
        [JsonProperty(PropertyName = "diskSerialNumber")]
        [Column("diskSerialNumber")]
        public string DiskSerialNumber { get; set; }

        /// <summary>
        /// CPU编号
        /// </summary>
        [JsonProperty(PropertyName = "cpuSerialNumber")]
        [Column("cpuSerialNumber")]
        public string CpuSerialNumber { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public string StoreName { get; set; }

        /// <summary>
        /// POS终端机号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo { get; set; }

        /// <summary>
        /// POS终端ID
        /// </summary>
        [JsonProperty(PropertyName = "posId")]
        [Column("posId")]
        public string PosId { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        [JsonProperty(PropertyName = "authcKey")]
        [Column("authcKey")]
        public string AuthcKey { get; set; }

        /// <summary>
        /// Ext1 to Ext3 are spare text columns with no meaning assigned in this class; they pass
        /// through JSON and the table unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// AppKey and AppSecret also appear on Apis, and nothing in this class keeps the two
        /// records in step.
        /// </summary>
        [JsonProperty(PropertyName = "appKey")]
        [Column("appKey")]
        public string AppKey { get; set; }

        [JsonProperty(PropertyName = "appSecret")]
        [Column("appSecret")]
        public string AppSecret { get; set; }
    }
}
