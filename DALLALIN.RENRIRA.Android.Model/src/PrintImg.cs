/*
 * Describes one print image record, mapped by SQLite-net attributes to a row of the pos_print_img
 * table. Through JsonObject(MemberSerialization.OptIn), Newtonsoft.Json serializes only the
 * members marked JsonProperty, using the same camelCase names as the columns. Besides tenant and
 * store scoping it holds a name, an integer image type, paper width and height, an integer enable
 * flag, a storage type with an address telling where the image content is kept, a soft-delete flag
 * and three spare text fields. It has no behaviour of its own beyond what BaseEntity supplies.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Common.Utils;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// pos_print_img
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_print_img")]
    public class PrintImg : BaseEntity
    {
        /// <summary>
        /// Public parameterless constructor, which SQLite-net needs to create an instance for each
        /// row it reads and which Newtonsoft.Json uses when deserializing. With no other
        /// constructor declared it matches the implicit default: every int starts at 0 and every
        /// string at null, since this class has no property initializers.
        /// </summary>
        public PrintImg()
        {
        }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }
        /// <summary>
        /// 门店id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }
        /// <summary>
        /// 门店no
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string StoreNo { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }
        /// <summary>
        /// 图片类型
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public int Type { get; set; }
        /// <summary>
        /// 打印纸宽度 px
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        [Column("width")]
        public int Width { get; set; }
        /// <summary>
        /// 打印纸高度
        /// </summary>
        [JsonProperty(PropertyName = "height")]
        [Column("height")]
        public int Height { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty(PropertyName = "isEnable")]
        [Column("isEnable")]
        public int IsEnable { get; set; }
        /// <summary>
        /// 图片内容存储方式
        /// </summary>
        [JsonProperty(PropertyName = "storageType")]
        [Column("storageType")]
        public int StorageType { get; set; }
        /// <summary>
        /// 存储地址
        /// </summary>
        [JsonProperty(PropertyName = "storageAddress")]
        [Column("storageAddress")]
        public string StorageAddress { get; set; }
        /// <summary>
        /// 删除标志：0未删除，1删除
        /// </summary>
        [JsonProperty(PropertyName = "isDelete")]
        [Column("isDelete")]
        public int IsDelete { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }
        /// <summary>
        /// 预留1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 预留2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 预留3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

    }
}
