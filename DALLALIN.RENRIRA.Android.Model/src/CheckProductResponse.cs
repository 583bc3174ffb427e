/*
 * Receives summary totals of quantity, sale amount and member price, together with version
 * strings, from JSON. Its Column attributes have no effect unless it is mapped to a table, because
 * it declares none.
 */
using Newtonsoft.Json;
using SQLite;
namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 检查结果账号
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CheckProductResponse
    {
        /// <summary>
        /// 数量
        /// </summary>
        [JsonProperty(PropertyName = "totalCount")]
        [Column("totalCount")]
        public decimal TotalCount { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [JsonProperty(PropertyName = "totalSalePrice")]
        [Column("totalSalePrice")]
        public decimal TotalSalePrice { get; set; }

        /// <summary>
        /// 会员价格
        /// </summary>
        [JsonProperty(PropertyName = "totalVipPrice")]
        [Column("totalVipPrice")]
        public decimal TotalVipPrice { get; set; }

        /// <summary>
        /// 获取最新版本
        /// </summary>
        [JsonProperty(PropertyName = "newVersion")]
        [Column("newVersion")]
        public string NewVersion { get; set; }

        /// <summary>
        /// This property is separate from NewVersion, and its key is spelled lalestVersion, so it
        /// only fills when the JSON uses that exact spelling.
        /// </summary>
        [JsonProperty(PropertyName = "lalestVersion")]
        [Column("lalestVersion")]
        public string LalestVersion { get; set; }
    }
}
