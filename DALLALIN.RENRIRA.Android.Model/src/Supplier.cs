/*
 * Describes a supplier both as a JSON object for Newtonsoft.Json and as a row of the SQLite table
 * pos_supplier. Each property carries the same name for its JSON key and its column, so one object
 * can move from a server payload into the local table without separate mapping code. With opt-in
 * member serialization, only properties marked with JsonProperty take part in JSON. Members
 * inherited from BaseEntity take part in JSON only if they are marked there as well.
 */
using Newtonsoft.Json;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model
{
    [JsonObject(MemberSerialization.OptIn), Serializable, Table("pos_supplier")]
    public class Supplier : BaseEntity
    {
        [JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
        public String TenantId { get; set; }

        [JsonProperty(PropertyName = "no"), Column("no")]
        public String No { get; set; }

        [JsonProperty(PropertyName = "name"), Column("name")]
        public String Name { get; set; }

        /// <summary>
        /// Rem is the only string here declared nullable. So under nullable analysis, a missing rem
        /// value is an expected state rather than a warning.
        /// </summary>
        [JsonProperty(PropertyName = "rem"), Column("rem")]
        public String? Rem { get; set; }

        /// <summary>
        /// Int columns such as this one hold 0 when the JSON omits the key, because Json.NET leaves
        /// an absent property at its default value.
        /// </summary>
        [JsonProperty(PropertyName = "purchaseCycle"), Column("purchaseCycle")]
        public int PurchaseCycle { get; set; }

        [JsonProperty(PropertyName = "managerType"), Column("managerType")]
        public String ManagerType { get; set; }

        [JsonProperty(PropertyName = "dealOrganize"), Column("dealOrganize")]
        public String DealOrganize { get; set; }

        [JsonProperty(PropertyName = "defaultPrice"), Column("defaultPrice")]
        public int DefaultPrice { get; set; }

        [JsonProperty(PropertyName = "dealType"), Column("dealType")]
        public int DealType { get; set; }

        [JsonProperty(PropertyName = "dealCycle"), Column("dealCycle")]
        public int DealCycle { get; set; }

        [JsonProperty(PropertyName = "dealDate"), Column("dealDate")]
        public int DealDate { get; set; }

        /// <summary>
        /// CostRate and MinAmount are double, so they use binary floating point rather than the
        /// decimal type used for prices elsewhere in this model.
        /// </summary>
        [JsonProperty(PropertyName = "costRate"), Column("costRate")]
        public double CostRate { get; set; }

        [JsonProperty(PropertyName = "minAmount"), Column("minAmount")]
        public double MinAmount { get; set; }

        [JsonProperty(PropertyName = "contacts"), Column("contacts")]
        public String Contacts { get; set; }

        [JsonProperty(PropertyName = "tel"), Column("tel")]
        public String Tel { get; set; }

        [JsonProperty(PropertyName = "address"), Column("address")]
        public String Address { get; set; }

        [JsonProperty(PropertyName = "fax"), Column("fax")]
        public String Fax { get; set; }

        [JsonProperty(PropertyName = "postcode"), Column("postcode")]
        public String Postcode { get; set; }

        [JsonProperty(PropertyName = "email"), Column("email")]
        public String Email { get; set; }

        [JsonProperty(PropertyName = "bankName"), Column("bankName")]
        public String BankName { get; set; }

        [JsonProperty(PropertyName = "bankCardNo"), Column("bankCardNo")]
        public String BankCardNo { get; set; }

        [JsonProperty(PropertyName = "taxId"), Column("taxId")]
        public String TaxId { get; set; }

        [JsonProperty(PropertyName = "companyType"), Column("companyType")]
        public int CompanyType { get; set; }

        [JsonProperty(PropertyName = "frozenMoney"), Column("frozenMoney")]
        public int FrozenMoney { get; set; }

        [JsonProperty(PropertyName = "frozenBusiness"), Column("frozenBusiness")]
        public int FrozenBusiness { get; set; }

        [JsonProperty(PropertyName = "busStorageType"), Column("busStorageType")]
        public int BusStorageType { get; set; }

        [JsonProperty(PropertyName = "businessPic"), Column("businessPic")]
        public String BusinessPic { get; set; }

        [JsonProperty(PropertyName = "licStorageType"), Column("licStorageType")]
        public int LicStorageType { get; set; }

        [JsonProperty(PropertyName = "licensePic"), Column("licensePic")]
        public String LicensePic { get; set; }

        /// <summary>
        /// PrePayAmount is also a double. Sums of several values can therefore pick up small
        /// rounding differences.
        /// </summary>
        [JsonProperty(PropertyName = "prePayAmount"), Column("prePayAmount")]
        public double PrePayAmount { get; set; }

        /// <summary>
        /// OrderNo is a plain int column. No ordering is applied in this class, so any sort by it
        /// happens where suppliers are queried or shown.
        /// </summary>
        [JsonProperty(PropertyName = "orderNo"), Column("orderNo")]
        public int OrderNo { get; set; }
    }
}
