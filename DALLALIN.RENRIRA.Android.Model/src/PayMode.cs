/*
 * Describes a payment method that is stored in the SQLite table pos_pay_mode and serialized to
 * JSON with opt-in members. Pager goes to JSON only, because SQLite ignores it. Instances sort by
 * OrderNo through CompareTo, so List.Sort puts smaller OrderNo values first. The same type also
 * acts as an IEqualityComparer keyed on Id, so an instance can be passed to LINQ Distinct to drop
 * pay modes that share an Id.
 */
#pragma warning disable IDE1006
namespace DALLALIN.RENRIRA.Android.Model
{
    using Newtonsoft.Json;
    using System;
    using SQLite;
    using System.Collections.Generic;

    /// <summary>
    /// 支付方式(PayMode)实体类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_pay_mode")]
    public class PayMode : BaseEntity, IEqualityComparer<PayMode>, IComparable<PayMode>
    {
        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 钱箱标志（0没有钱箱 1存在钱箱)
        /// </summary>
        [JsonProperty(PropertyName = "moneyBoxFlag")]
        [Column("moneyBoxFlag")]
        public int MoneyBoxFlag { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 排序(小的在前)
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public int OrderNo { get; set; }

        /// <summary>
        /// 快捷码
        /// </summary>
        [JsonProperty(PropertyName = "shortcut")]
        [Column("shortcut")]
        public string Shortcut { get; set; }

        /// <summary>
        /// 积分标记
        /// </summary>
        [JsonProperty(PropertyName = "pointFlag")]
        [Column("pointFlag")]
        public int PointFlag { get; set; }
        /// <summary>
        /// 收银机显示
        /// </summary>
        [JsonProperty(PropertyName = "frontFlag")]
        [Column("frontFlag")]
        public int FrontFlag { get; set; }

        /// <summary>
        /// 管理端显示
        /// </summary>
        [JsonProperty(PropertyName = "backFlag")]
        [Column("backFlag")]
        public int BackFlag { get; set; }

        /// <summary>
        /// 储值显示
        /// </summary>
        [JsonProperty(PropertyName = "rechargeFlag")]
        [Column("rechargeFlag")]
        public int RechargeFlag { get; set; }

        /// <summary>
        /// 计入实收
        /// </summary>
        [JsonProperty(PropertyName = "plusFlag")]
        [Column("plusFlag")]
        public int PlusFlag { get; set; }

        /// <summary>
        /// 面值
        /// </summary>
        [JsonProperty(PropertyName = "faceMoney")]
        [Column("faceMoney")]
        public decimal FaceMoney { get; set; }

        /// <summary>
        /// 实收
        /// </summary>
        [JsonProperty(PropertyName = "paidMoney")]
        [Column("paidMoney")]
        public decimal PaidMoney { get; set; }

        /// <summary>
        /// 记录进货
        /// </summary>
        [JsonProperty(PropertyName = "incomeFlag")]
        [Column("incomeFlag")]
        public int IncomeFlag { get; set; }

        /// <summary>
        /// 扩展1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 扩展2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// 删除标记
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }

        /// <summary>
        /// 在支付方式选择页面的第几页
        /// </summary>
        [JsonProperty(PropertyName = "pager")]
        [Ignore]
        public int Pager { get; set; }

        /// <summary>
        /// 比较
        /// </summary>
        /// <param name="payMode"></param>
        /// <returns></returns>
        public int CompareTo(PayMode payMode)
        {
            // Starts at 0, but one of the three branches below always overwrites it.
            int result = 0;
            // Only OrderNo is compared, so two pay modes with the same OrderNo rank equal and
            // their relative order after sorting is not set here. payMode must not be null,
            // because its OrderNo is read directly.
            if (this.OrderNo == payMode.OrderNo)
            {
                result = 0;
            }
            else if (this.OrderNo > payMode.OrderNo)
            {
                // This item has a larger OrderNo, so it sorts after the argument. For example,
                // OrderNo 5 against 3 gives 1.
                result = 1;
            }
            else
            {
                // This item has a smaller OrderNo, so it sorts first. For example, OrderNo 3
                // against 5 gives -1.
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Two pay modes count as equal when their Id values match, whatever their names or flags.
        /// Both arguments must be non-null, because Id is read from each without a check.
        /// </summary>
        public bool Equals(PayMode x, PayMode y)
        {
            return x.Id.Equals(y.Id);
        }

        /// <summary>
        /// Hashes Id alone, so items that Equals treats as equal get the same hash, as hashed
        /// collections and Distinct require.
        /// </summary>
        public int GetHashCode(PayMode obj)
        {
            // A null pay mode and a pay mode with a null Id both hash to 0 instead of throwing, so
            // they land in the same bucket.
            if (obj == null)
            {
                return 0;
            }
            return obj.Id == null ? 0 : obj.Id.GetHashCode();
        }
    }
}
