/*
 * Models a warehouse row of pos_warehouse, tied to a store by StoreId and StoreNo and serialized
 * under the same JSON names. Besides its stored columns, it exposes DisplayName, which is computed
 * from No and Name and left out of the table.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    [JsonObject(MemberSerialization.OptIn), Serializable, Table("pos_warehouse")]
    public class Warehouse : BaseEntity
    {
        /// <summary>
        /// TenantId is the only string declared nullable here. The other strings are declared
        /// non-nullable but are filled only by JSON or database reads.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
        public String? TenantId { get; set; }
        [JsonProperty(PropertyName = "storeId"), Column("storeId")]
        public String StoreId { get; set; }

        [JsonProperty(PropertyName = "storeNo"), Column("storeNo")]
        public String StoreNo { get; set; }

        [JsonProperty(PropertyName = "no"), Column("no")]
        public String No { get; set; }

        [JsonProperty(PropertyName = "name"), Column("name")]
        public String Name { get; set; }

        /// <summary>
        /// Returns Name alone when No is null or empty, and otherwise "No-Name". With No "W01" and
        /// Name "Main" it gives "W01-Main". With No "W01" and Name null, String.Format renders the
        /// null as empty and gives "W01-". The getter-only property is written to JSON but skipped
        /// on read, and Ignore keeps SQLite from adding a column for it.
        /// </summary>
        [JsonProperty(PropertyName = "displayName"), Ignore]
        public String DisplayName
        {
            get 
            {
                if (String.IsNullOrEmpty(No))
                {
                    return Name; 
                }
                else
                {
                    return String.Format("{0}-{1}", this.No, this.Name);
                }
            }
        }

        [JsonProperty(PropertyName = "contacts"), Column("contacts")]
        public String Contacts { get; set; }

        [JsonProperty(PropertyName = "phoneNum"), Column("phoneNum")]
        public String PhoneNum { get; set; }

        [JsonProperty(PropertyName = "fax"), Column("fax")]
        public String Fax { get; set; }

        [JsonProperty(PropertyName = "postCode"), Column("postCode")]
        public String PostCode { get; set; }

        [JsonProperty(PropertyName = "address"), Column("address")]
        public String Address { get; set; }

        [JsonProperty(PropertyName = "email"), Column("email")]
        public String Email { get; set; }

        /// <summary>
        /// Status is a plain int column. This class gives no meaning to its values, so filtering by
        /// status happens where warehouses are queried.
        /// </summary>
        [JsonProperty(PropertyName = "status"), Column("status")]
        public int Status { get; set; }

        [JsonProperty(PropertyName = "description"), Column("description")]
        public String Description { get; set; }

        /// <summary>
        /// Lng and Lat are decimal and hold 0 when absent from JSON. A missing coordinate is
        /// therefore indistinguishable here from a real zero.
        /// </summary>
        [JsonProperty(PropertyName = "lng"), Column("lng")]
        public decimal Lng { get; set; }

        [JsonProperty(PropertyName = "lat"), Column("lat")]
        public decimal Lat { get; set; }
    }
}
