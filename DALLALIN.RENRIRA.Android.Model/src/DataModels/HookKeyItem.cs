/*
 * Maps a hot key assignment to the pos_hook_key table and, for opted-in members, to JSON. KeyCode
 * holds the current key and DefaultKeyCode the default one. ModuleName and AliasName are computed
 * from Module instead of being stored.
 */
using Newtonsoft.Json;

using SQLite;

using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Model.DataModels
{
    /// <summary>
    /// 热键对照表
    /// </summary>
    [Serializable]
    [Table("pos_hook_key")]
    [JsonObject(MemberSerialization.OptIn)]
    public class HookKeyItem : BaseEntity
    {
        public HookKeyItem() { }

        /// <summary>
        /// 租户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
        public string? TenantId { get; set; }
        /// <summary>
        /// 分组
        /// </summary>
        [Column("group"), JsonProperty(PropertyName = "group")]
        public string Group { get; set; }
        /// <summary>
        /// 菜单类型
        /// </summary>
        [Column("menuType"), JsonProperty(PropertyName = "menuType")]
        public HookKeyTypeEnum MenuType { get; set; }
        /// <summary>
        /// 模块标识ID
        /// </summary>
        [JsonProperty(PropertyName = "module"), Column("module")]
        public string? Module { get; set; }

        /// <summary>
        /// 模块名称
        /// </summary>
        [JsonProperty(PropertyName = "moduleName"), Ignore]
        public string? ModuleName
        {
            // Returns Module itself, because ToString on a string adds nothing; the result is null
            // when Module is null.
            get => Module?.ToString();
        }
        private string? _aliasName;
        /// <summary>
        /// 显示名称
        /// </summary>
        [JsonProperty(PropertyName = "aliasName"), Ignore]
        public string? AliasName
        {
            // A null or empty alias falls back to Module, so setting AliasName to an empty string
            // reads back as the module name.
            get
            {
                //如果配置了别名，则返回
                if (string.IsNullOrEmpty(_aliasName))
                {
                    return Module?.ToString();
                }
                return _aliasName;
            }
            set
            {
                // Only the backing field keeps the alias. Because of [Ignore] it is never written
                // to the table, so it is lost when the row is reloaded.
                _aliasName = value;
            }
        }
        /// <summary>
        /// 键值比如F1，F2，F3
        /// </summary>
        [JsonProperty(PropertyName = "keyCode"), Column("keyCode")]
        public string? KeyCode { get; set; }
        /// <summary>
        /// 默认键值比如F1，F2，F3
        /// </summary>
        [JsonProperty(PropertyName = "defaultKeyCode"), Column("defaultKeyCode")]
        public string? DefaultKeyCode { get; set; }
    }
}
