using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Common.Utils;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 打印小票的示例模板
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_printer_ticket")]
    public class PrinterTicket : BaseEntity
    {
        /// <summary>
        /// 租户
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }
        /// <summary>
        /// 打印模板
        /// </summary>
        [JsonProperty(PropertyName = "printTicket")]
        [Column("printTicket")]
        public string PrintTicket { get; set; }
        /// <summary>
        /// 打印份数
        /// </summary>
        [JsonProperty(PropertyName = "copies")]
        [Column("copies")]
        public int Copies { get; set; }
        /// <summary>
        /// 打印机名称
        /// </summary>
        [JsonProperty(PropertyName = "printerName")]
        [Column("printerName")]
        public string PrinterName { get; set; } = string.Empty;
        /// <summary>
        /// 打印机类型 pos:pos打印机 normal:普通打印机 label:标签打印机 其他：预留
        /// </summary>
        [JsonProperty(PropertyName = "printerType")]
        [Column("printerType")]
        public string PrinterType { get; set; } = string.Empty;
        /// <summary>
        /// 打印机Id
        /// </summary>
        [JsonProperty(PropertyName = "printerId")]
        [Column("printerId")]
        public string PrinterId { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        [JsonProperty(PropertyName = "orderType")]
        [Column("orderType")]
        public string OrderType { get; set; } = string.Empty;
        /// <summary>
        /// 对应的方案类型id（采购、销售等）
        /// </summary>
        [JsonProperty(PropertyName = "planId")]
        [Column("planId")]
        public string PlanId { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; } = string.Empty;
        /// <summary>
        /// 打印机
        /// </summary>
        [JsonProperty(PropertyName = "printer")]
        [Ignore]
        public PrinterItem PrinterItem { get; set; }
        /// <summary>
        /// 预留1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 预留2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 预留3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// 打印页
        /// </summary>
        [JsonProperty(PropertyName = "pager")]
        [Ignore]
        public int Pager { get; set; }


    }
}
