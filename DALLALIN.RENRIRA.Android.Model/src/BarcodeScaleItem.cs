/*
 * Describes one networked barcode scale in pos_barcode_scale_item: its name, brand, group, IP
 * address and port, the option flags that control what is sent to it, and the result of the last
 * transfer. The integer flags are stored exactly as received, so their 0 and 1 meanings come from
 * the data rather than from checks here. The products assigned to a scale live in
 * pos_barcode_scale_item_product and point back to it through ScaleItemId, which holds this row's
 * Id. Port and LabelNum are strings, so a maintainer must not assume they are numeric when reading
 * the table.
 */
using SQLite;
using Newtonsoft.Json;
namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// Status is the BarcodeScaleStatus enum; with the shared JSON settings, which add no
    /// string-enum converter, it is written as its numeric value. StatusDesc is a separate text
    /// column that nothing in this class derives from Status, so the two can disagree if only one
    /// is updated. AutoTransferMd5 and LastSyncDate are plain strings that this class only stores;
    /// it computes neither the check value nor the transfer time. AutoTransferTime is an integer
    /// with no unit fixed here. Adding a property needs both a JsonProperty and a Column attribute,
    /// or it will be missing from JSON or from the table.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_barcode_scale_item")]
    public class BarcodeScaleItem : BaseEntity
    {

        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        [JsonProperty(PropertyName = "brandName")]
        [Column("brandName")]
        public string BrandName { get; set; }

        /// <summary>
        /// IP地址
        /// </summary>
        [JsonProperty(PropertyName = "ipAddress")]
        [Column("ipAddress")]
        public string IpAddress { get; set; }

        /// <summary>
        /// 端口号
        /// </summary>
        [JsonProperty(PropertyName = "port")]
        [Column("port")]
        public string Port { get; set; }

        /// <summary>
        /// 标签数量
        /// </summary>
        [JsonProperty(PropertyName = "labelNum")]
        [Column("labelNum")]
        public string LabelNum { get; set; }

        /// <summary>
        /// 跳码转换
        /// </summary>
        [JsonProperty(PropertyName = "enableHotKey")]
        [Column("enableHotKey")]
        public int EnableHotKey { get; set; }

        /// <summary>
        /// 回填秤码
        /// </summary>
        [JsonProperty(PropertyName = "enableFillScaleCode")]
        [Column("enableFillScaleCode")]
        public int EnableFillScaleCode { get; set; }

        /// <summary>
        /// 下载优惠标签。0：下载  1：不下载
        /// </summary>
        [JsonProperty(PropertyName = "enableDownloadPromotionPrice")]
        [Column("enableDownloadPromotionPrice")]
        public int EnableDownloadPromotionPrice { get; set; }

        /// <summary>
        /// 自动传输
        /// </summary>
        [JsonProperty(PropertyName = "enabledAutoTransfer")]
        [Column("enabledAutoTransfer")]
        public int EnabledAutoTransfer { get; set; }

        /// <summary>
        /// 自动传输时间
        /// </summary>
        [JsonProperty(PropertyName = "autoTransferTime")]
        [Column("autoTransferTime")]
        public int AutoTransferTime { get; set; }

        /// <summary>
        /// 自动传输校验码（商品的数量 + 最大的修改时间）
        /// </summary>
        [JsonProperty(PropertyName = "autoTransferMd5")]
        [Column("autoTransferMd5")]
        public string AutoTransferMd5 { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; }


        /// <summary>
        /// 电子秤状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public BarcodeScaleStatus Status { get; set; }

        /// <summary>
        /// 状态名称 
        /// </summary>
        [JsonProperty(PropertyName = "statusDesc")]
        [Column("statusDesc")]
        public string StatusDesc { get; set; }

        /// <summary>
        /// 上次传输时间
        /// </summary>
        [JsonProperty(PropertyName = "lastSyncDate")]
        [Column("lastSyncDate")]
        public string LastSyncDate { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        [JsonProperty(PropertyName = "groupName")]
        [Column("groupName")]
        public string GroupName { get; set; }

        /// <summary>
        /// 接受称重数据
        /// </summary>
        [JsonProperty(PropertyName = "enableScale")]
        [Column("enableScale")]
        public int EnableScale { get; set; }

        /// <summary>
        /// 备用字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 备用字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 备用字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
    }
}
