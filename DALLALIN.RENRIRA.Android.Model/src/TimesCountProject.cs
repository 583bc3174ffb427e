/*
 * Models a counted-service project that is stored in pos_times_count_project and exchanged as
 * JSON. Stored columns and two JSON-only members share one class. ShowName is computed on each
 * read, and Details carries a nested list from JSON. The Ignore attribute keeps both of them out
 * of the table.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    [JsonObject(MemberSerialization.OptIn), Serializable, Table("pos_times_count_project")]
    public class TimesCountProject : BaseEntity
    {
        [JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
        public string? TenantId { get; set; }
        [JsonProperty(PropertyName = "no"), Column("no")]
        public string? No { get; set; }
        [JsonProperty(PropertyName = "name"), Column("name")]
        public string? Name { get; set; }

        /// <summary>
        /// Builds a label from No and Name. With No "A1" and Name "Wash" it returns "A1-Wash". With
        /// No null or empty it returns Name alone, which may itself be null. The property has only
        /// a getter, so Json.NET writes it out but cannot set it when reading.
        /// </summary>
        [JsonProperty(PropertyName = "showName"),Ignore]
        public String? ShowName
        {
            get { 
                if (!String.IsNullOrEmpty(No))
                {
                    return String.Format("{0}-{1}", No, Name);
                }
                return Name;
            }
        }

        [JsonProperty(PropertyName = "type"), Column("type")]
        public int Type { get; set; }
        /// <summary>
        /// Price and the Tc values are decimal, so amounts keep exact base-10 digits when stored
        /// and serialized.
        /// </summary>
        [JsonProperty(PropertyName = "price"), Column("price")]
        public decimal Price { get; set; }
        [JsonProperty(PropertyName = "rechargeTcFlag"), Column("rechargeTcFlag")]
        public int RechargeTcFlag { get; set; }
        [JsonProperty(PropertyName = "rechargeTcValue"), Column("rechargeTcValue")]
        public decimal RechargeTcValue { get; set; }
        [JsonProperty(PropertyName = "serviceTcFlag"), Column("serviceTcFlag")]
        public int ServiceTcFlag { get; set; }
        [JsonProperty(PropertyName = "serviceTcValue"), Column("serviceTcValue")]
        public decimal ServiceTcValue { get; set; }
        [JsonProperty(PropertyName = "enable"), Column("enable")]
        public int Enable { get; set; }
        [JsonProperty(PropertyName = "deleteFlag"), Column("deleteFlag")]
        public int DeleteFlag { get; set; }
        [JsonProperty(PropertyName = "description"), Column("description")]
        public string? Description { get; set; }

        /// <summary>
        /// Holds nested TimesCountProject objects read from the details JSON array. Because of
        /// Ignore, SQLite neither stores nor loads it, so a project read back from the table has
        /// Details null.
        /// </summary>
        [JsonProperty(PropertyName = "details"), Ignore]
        public List<TimesCountProject>? Details { get; set; }
    }
}
