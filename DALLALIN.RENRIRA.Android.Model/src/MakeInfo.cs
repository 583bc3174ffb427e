/*
 * Maps one make-requirement record both to the JSON exchanged with the server and to a row of the
 * local SQLite table pos_make_info. Under opt-in serialization, only members that carry
 * JsonProperty are read from or written to JSON. Column and Ignore then decide which of those
 * members become table columns.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_make_info")]
    public class MakeInfo : BaseEntity
    {
        [JsonProperty(PropertyName = "tenantId")]   //租户ID
        [Column("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty(PropertyName = "no")]         //编号
        [Column("no")]
        public string No { get; set; }

        [JsonProperty(PropertyName = "categoryId")]         //商品制作要求分类ID
        [Column("categoryId")]
        public string CategoryId { get; set; }

        [JsonProperty(PropertyName = "description")]         //商品制作要求名称
        [Column("description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "spell")]         //商品制作要求简拼
        [Column("spell")]
        public string? Spell { get; set; }

        [JsonProperty(PropertyName = "addPrice")]         //增加单价
        [Column("addPrice")]
        public decimal AddPrice { get; set; }

        [JsonProperty(PropertyName = "qtyFlag")]         //标识要求，1：分量要求，0：忌口口味要求
        [Column("qtyFlag")]
        public int QtyFlag { get; set; }

        [JsonProperty(PropertyName = "orderNo")]         //序号，数值越小优先级越大
        [Column("orderNo")]
        public string? OrderNo { get; set; }

        [JsonProperty(PropertyName = "color")]         //标识要求颜色，系统自动生成
        [Column("color")]
        public string? Color { get; set; }

        /// <summary>
        /// DeleteFlag is an ordinary stored int column, and nothing in this class filters rows by
        /// it.
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]         //删除标识
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }

        [JsonProperty(PropertyName = "ext1")]         //拓展1
        [Column("ext1")]
        public string? Ext1 { get; set; }

        [JsonProperty(PropertyName = "ext2")]         //拓展2
        [Column("ext2")]
        public string? Ext2 { get; set; }

        [JsonProperty(PropertyName = "ext3")]         //拓展3
        [Column("ext3")]
        public string? Ext3 { get; set; }

        /// <summary>
        /// This property and the three after it are marked Ignore, so SQLite creates no columns for
        /// them. A row read back from pos_make_info leaves them at their defaults, 0 or null, and
        /// only deserialized JSON fills them.
        /// </summary>
        [JsonProperty(PropertyName = "categoryType")]
        [Ignore]
        public int Type { get; set; }     //分类类型

        [JsonProperty(PropertyName = "isRadio")]
        [Ignore]
        public int IsRadio { get; set; }     //同组单选与复选

        [JsonProperty(PropertyName = "categoryColor")]
        [Ignore]
        public string CategoryColor { get; set; }     //同组选项颜色

        [JsonProperty(PropertyName = "pager")]
        [Ignore]
        public int Pager { get; set; }    //页数

    }
}
