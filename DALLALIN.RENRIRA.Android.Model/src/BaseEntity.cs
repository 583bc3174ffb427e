/*
 * Supplies the primary key and audit columns shared by every table entity in this model. A new
 * object starts with both users set to the sync user and both timestamps set to the local time at
 * construction. Loading from SQLite or JSON then overwrites those defaults through the setters.
 */
using SQLite;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model
{
    [Serializable]
    public abstract class BaseEntity
    {
        /// <summary>
        /// This value fills CreateUser and ModifyUser until a caller or loaded data replaces them.
        /// </summary>
        protected const string DEFAULT_SYNC_USER = "sync";
        /// <summary>
        /// id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        [Column("id")]
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// 创建用户
        /// </summary>
        [JsonProperty(PropertyName = "createUser")]
        [Column("createUser")]
        public string CreateUser { get; set; } = DEFAULT_SYNC_USER;

        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonProperty(PropertyName = "createDate")]
        [Column("createDate")]
        public string CreateDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// 修改人账号
        /// </summary>
        [JsonProperty(PropertyName = "modifyUser")]
        [Column("modifyUser")]
        public string ModifyUser { get; set; } = DEFAULT_SYNC_USER;

        /// <summary>
        /// 修改时间
        /// </summary>
        [JsonProperty(PropertyName = "modifyDate")]
        [Column("modifyDate")]
        public string ModifyDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// Serializes the whole entity with the shared settings, so null properties are left out
        /// and the JsonProperty names are used as keys.
        /// </summary>
        public override string ToString()
        {
            return Json.Serialize(this);
        }
    }
}
