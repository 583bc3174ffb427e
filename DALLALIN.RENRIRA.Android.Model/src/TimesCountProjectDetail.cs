/*
 * Stores one line of a counted-service project in pos_times_count_project_detail and maps it to
 * JSON. ProjectId and ItemId are plain strings. Nothing in this class checks that they match an
 * existing project or item.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    [JsonObject(MemberSerialization.OptIn), Serializable, Table("pos_times_count_project_detail")]
    public class TimesCountProjectDetail : BaseEntity
    {
        [JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
        public string? TenantId { get; set; }

        [JsonProperty(PropertyName = "projectId"), Column("projectId")]
        public string? ProjectId { get; set; }

        [JsonProperty(PropertyName = "itemId"), Column("itemId")]
        public string? ItemId { get; set; }

        [JsonProperty(PropertyName = "no"), Column("no")]
        public string? No { get; set; }

        [JsonProperty(PropertyName = "name"), Column("name")]
        public string? Name { get; set; }

        [JsonProperty(PropertyName = "price"), Column("price")]
        public decimal Price { get; set; }

        /// <summary>
        /// Num is an int count kept beside the decimal Price. No line total is computed in this
        /// class.
        /// </summary>
        [JsonProperty(PropertyName = "num"), Column("num")]
        public int Num { get; set; }
    }
}
