using System;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 存取记录列表接口入参
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DepositRecordInfo : BaseEntity
    {
        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 店铺id
        /// </summary>
        [JsonProperty(PropertyName = "clientId")]
        public string ClientId { get; set; }

        /// <summary>
        /// 零售单id
        /// </summary>
        [JsonProperty(PropertyName = "clientOrderId")]
        public string ClientOrderId { get; set; }

        /// <summary>
        /// 零售交易流水号
        /// </summary>
        [JsonProperty(PropertyName = "clientTradeNo")]
        public string ClientTradeNo { get; set; }

        /// <summary>
        /// 门店id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        public string StoreName { get; set; }

        /// <summary>
        /// 存取编号
        /// </summary>
        [JsonProperty(PropertyName = "depositNo")]
        public string DepositNo { get; set; }

        /// <summary>
        /// 存取时间
        /// </summary>
        [JsonProperty(PropertyName = "depositTime")]
        public string DepositTime { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// 会员名称
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        public string MemberName { get; set; }

        /// <summary>
        /// 会员手机
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 会员卡
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }

        /// <summary>
        /// 会员卡面号
        /// </summary>
        [JsonProperty(PropertyName = "cardfaceNo")]
        public string CardfaceNo { get; set; }

        /// <summary>
        /// 销售人员
        /// </summary>
        [JsonProperty(PropertyName = "salesId")]
        public string SalesId { get; set; }

        /// <summary>
        /// 销售人员编号
        /// </summary>
        [JsonProperty(PropertyName = "salesNo")]
        public string SalesNo { get; set; }

        /// <summary>
        /// 销售人姓名
        /// </summary>
        [JsonProperty(PropertyName = "salesName")]
        public string SalesName { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [JsonProperty(PropertyName = "workerId")]
        public string WorkerId { get; set; }

        /// <summary>
        /// 操作工号
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        public string WorkerNo { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        [JsonProperty(PropertyName = "workerName")]
        public string WorkerName { get; set; }

        /// <summary>
        /// 状态（0：待存取；1：存取完成；2：已开卡；3：已完结）
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        /// <summary>
        /// 保留字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 保留字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 保留字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        [JsonProperty(PropertyName = "warehouseId")]
        public string WarehouseId { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        [JsonProperty(PropertyName = "warehouseNo")]
        public string WarehouseNo { get; set; }
    }
    /// <summary>
    /// Unlike the classes above, this request model has no JsonObject or JsonProperty attributes,
    /// so every public property is sent and its wire name depends on the serializer settings in
    /// use. Renaming a property here can change the request key. All times and identifiers are
    /// plain strings, and nothing here checks their format or that StartTime precedes EndTime.
    /// DepositType is free text; nothing in this class restricts it to the deposit, pickup or
    /// card-opening record kinds. PageNumber uses -1 to mean no paging. An unset int stays 0, which
    /// is not the same as -1, so callers wanting every record must set it explicitly. PageSize has
    /// no enforced range. A zero or negative page size is passed through unchanged, and how the
    /// server treats it is decided there. StoreAreaId and StoreId are independent filters that can
    /// both be set. Empty or null strings are sent as they are, so leave a filter null rather than
    /// guessing what an empty string means to the server.
    /// </summary>
    public class DepositRecordParam
    {
        /// <summary>
        /// 存取开始时间
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// 存取结束时间
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 单店Id
        /// </summary>
        public string StoreId { get; set; }

        /// <summary>
        /// 销售人员
        /// </summary>
        public string WorkerId { get; set; }

        /// <summary>
        /// 销售人员编号
        /// </summary>
        public string WorkerNo { get; set; }

        /// <summary>
        /// 交易流水号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 存取类型：存入记录、提取记录、开卡记录
        /// </summary>
        public string DepositType { get; set; }

        /// <summary>
        /// 门店片区编码
        /// </summary>
        public string StoreAreaId { get; set; }

        /// <summary>
        /// 页码; -1:不分页
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// 每页件数
        /// </summary>
        public int PageSize { get; set; }
    }
}
