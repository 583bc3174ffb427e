/*
 * Stores an application version and a database version as text in the pos_version table, with the
 * id, user and timestamp columns inherited from BaseEntity.
 */
using SQLite;
using Newtonsoft.Json;
namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_version")]
    public class ApplicationVersion : BaseEntity
    {
        /// <summary>
        /// 应用程序版本
        /// </summary>
        [JsonProperty(PropertyName = "appVersion")]
        [Column("appVersion")]
        public string AppVersion { get; set; }

        /// <summary>
        /// 数据库版本
        /// </summary>
        [JsonProperty(PropertyName = "dbVersion")]
        [Column("dbVersion")]
        public string DbVersion { get; set; }
    }
}
