/*
 * Holds the look, key binding, ordering and permission settings for one POS function module, as a
 * row of pos_module and as JSON. Most properties use the same name in JSON and in the table.
 * KeyCode, KeyData and PermissionCode differ from their property names and appear in both forms as
 * keycode, keydata and permission. Colours and font size are plain strings, so their format is
 * whatever the writer supplies, and OrderNo is the only numeric sort key. No constructor is
 * declared, so the compiler supplies the public parameterless one that sqlite-net needs.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// POS系统模块（包含背景色、排序等个性化个性） 
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_module")]
    public class Module : BaseEntity
    {
        /// <summary>
        /// 租户编号
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 区域
        /// </summary>
        [JsonProperty(PropertyName = "area")]
        [Column("area")]
        public string Area { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 别名
        /// </summary>
        [JsonProperty(PropertyName = "alias")]
        [Column("alias")]
        public string Alias { get; set; }

        /// <summary>
        /// 键位
        /// </summary>
        [JsonProperty(PropertyName = "keycode")]
        [Column("keycode")]
        public string KeyCode { get; set; }

        /// <summary>
        /// 按键
        /// </summary>
        [JsonProperty(PropertyName = "keydata")]
        [Column("keydata")]
        public string KeyData { get; set; }

        /// <summary>
        /// 色调1
        /// </summary>
        [JsonProperty(PropertyName = "color1")]
        [Column("color1")]
        public string Color1 { get; set; }

        /// <summary>
        /// 色调2
        /// </summary>
        [JsonProperty(PropertyName = "color2")]
        [Column("color2")]
        public string Color2 { get; set; }

        /// <summary>
        /// 色调3
        /// </summary>
        [JsonProperty(PropertyName = "color3")]
        [Column("color3")]
        public string Color3 { get; set; }

        /// <summary>
        /// 色调4
        /// </summary>
        [JsonProperty(PropertyName = "color4")]
        [Column("color4")]
        public string Color4 { get; set; }

        /// <summary>
        /// 字号
        /// </summary>
        [JsonProperty(PropertyName = "fontSize")]
        [Column("fontSize")]
        public string FontSize { get; set; }

        /// <summary>
        /// 快捷键
        /// </summary>
        [JsonProperty(PropertyName = "shortcut")]
        [Column("shortcut")]
        public string Shortcut { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        [JsonProperty(PropertyName = "icon")]
        [Column("icon")]
        public string Icon { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty(PropertyName = "enable")]
        [Column("enable")]
        public int Enable { get; set; }

        /// <summary>
        /// 权限
        /// </summary>
        [JsonProperty(PropertyName = "permission")]
        [Column("permission")]
        public string PermissionCode { get; set; }

        /// <summary>
        /// JSON-only, like MemberTag.Pager. It is marked Ignore, so it has no column, and a module
        /// loaded from the table holds 0 here.
        /// </summary>
        [JsonProperty(PropertyName = "pager")]
        [Ignore]
        public int Pager { get; set; }
    }
}
