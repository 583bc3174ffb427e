/*
 * Holds a tenant's name, code and short name, mapped both to JSON and to the SQLite table
 * pos_tenant_info, using the same name on each side.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    [JsonObject(MemberSerialization.OptIn), Serializable, Table("pos_tenant_info")]
    public class TenantInfo : BaseEntity
    {
        [JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty(PropertyName = "name"), Column("name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "code"), Column("code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "shortName"), Column("shortName")]
        public string ShortName { get; set; }

        /// <summary>
        /// Ext1 to Ext3 are free string columns with no meaning fixed in this class.
        /// </summary>
        [JsonProperty(PropertyName = "ext1"), Column("ext1")]
        public string Ext1 { get; set; }

        [JsonProperty(PropertyName = "ext2"), Column("ext2")]
        public string Ext2 { get; set; }

        [JsonProperty(PropertyName = "ext3"), Column("ext3")]
        public string Ext3 { get; set; }
    }
}
