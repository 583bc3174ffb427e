/*
 * Records a shift as one row in pos_shift_log and as JSON with matching keys. Its fields are split
 * into opening data (store, worker, plan, shift, start time) and closing data (deal times, shift
 * time, POS, successor). Nothing here fills or checks the closing part, so a record can hold only
 * the opening fields. Status is a plain int, every time is a string kept as given, and Imprest is
 * a decimal that defaults to 0.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 本类表示一个POS中的一个班次信息项目.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_shift_log")]
    public class ShiftLog : BaseEntity
    {
        /// <summary>
        /// Tenant key, stored and serialized as tenantId.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }

        #region 开班信息

        /// <summary>
        /// 门店编号.
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 门店编号.
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 员工编号.
        /// </summary>
        [JsonProperty(PropertyName = "workerId")]
        [Column("workerId")]
        public string WorkerId { get; set; }

        /// <summary>
        /// 开班人
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        [Column("workerNo")]
        public string WorkerNo { get; set; }

        /// <summary>
        /// Worker display name, stored beside WorkerId and WorkerNo. These keys use the worker
        /// prefix, whereas ShiftOverTicket uses workId, workNo and workName.
        /// </summary>
        [JsonProperty(PropertyName = "workerName")]
        [Column("workerName")]
        public string WorkerName { get; set; }

        /// <summary>
        /// 排班计划ID
        /// </summary>
        [JsonProperty(PropertyName = "planId")]
        [Column("planId")]
        public string PlanId { get; set; }

        /// <summary>
        /// 班次No.
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 班次名称.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 开始时间.
        /// </summary>
        [JsonProperty(PropertyName = "startTime")]
        [Column("startTime")]
        public string StartTime { get; set; }
        #endregion 开班信息

        #region 结班信息

        /// <summary>
        /// 第一条交易时间.
        /// </summary>
        [JsonProperty(PropertyName = "firstDealTime")]
        [Column("firstDealTime")]
        public string FirstDealTime { get; set; }

        /// <summary>
        /// Time of the last deal, the closing counterpart of FirstDealTime. Both are strings, so
        /// comparing or ordering them depends on callers using one consistent format.
        /// </summary>
        [JsonProperty(PropertyName = "endDealTime")]
        [Column("endDealTime")]
        public string EndDealTime { get; set; }

        /// <summary>
        /// 结束时间.
        /// </summary>
        [JsonProperty(PropertyName = "shiftTime")]
        [Column("shiftTime")]
        public string ShiftTime { get; set; }

        /// <summary>
        /// 交班POS机编号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo { get; set; }

        /// <summary>
        /// 接班人
        /// </summary>
        [JsonProperty(PropertyName = "acceptWorkerNo")]
        [Column("acceptWorkerNo")]
        public string AcceptWorkerNo { get; set; }

        #endregion 结班信息

        /// <summary>
        /// 备用金
        /// </summary>
        [JsonProperty(PropertyName = "imprest")]
        [Column("imprest")]
        public decimal Imprest { get; set; }

    }
}
