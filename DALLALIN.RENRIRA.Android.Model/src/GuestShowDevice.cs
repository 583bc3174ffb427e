/*
 * Maps a customer-display device to the SQLite table pos_guestshow_device and to JSON under
 * matching names, with no logic of its own.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 客显设备实体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_guestshow_device")]
    public class GuestShowDevice: BaseEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GuestShowDevice() : base()
        {

        }

        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public String TenantId
        {
            get;set;
        }

        /// <summary>
        /// 客户名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public String Name
        {
            get;set;
        }

        /// <summary>
        /// 客显设备参数
        /// </summary>
        [JsonProperty(PropertyName = "param")]
        [Column("param")]
        public String Param
        {
            // All device settings sit in one opaque string that nothing here parses or validates.
            get;set;
        }

        /// <summary>
        /// 1，本机设备 0，配用客显机
        /// </summary>
        [JsonProperty(PropertyName = "isLocal")]
        [Column("isLocal")]
        public int IsLocal
        {
            // An int rather than a bool, so values other than 1 and 0 are stored unchanged; a new
            // object starts at 0.
            get;set;
        }
    }
}
