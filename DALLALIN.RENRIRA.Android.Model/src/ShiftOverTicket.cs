/*
 * Carries a shift-handover document in two layers. Members marked [Column] form the
 * pos_shiftover_ticket row: identity, store, worker, shift times, cash amounts, device data and
 * upload state. Members marked [Ignore] exist only in JSON: display flags, payment breakdown
 * lists, one cash summary and dictionary-based statistics. LinePayEnable, CardPayEnable and
 * SmallChangeAmountEnable start true, the other flags start false, and each list starts null until
 * a caller or the JSON reader fills it. ShiftAmount, HandsMoney and DiffMoney are plain stored
 * values, and nothing here computes one from another.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 本类表示一个POS中的一个交班单项目.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_shiftover_ticket")]
    public class ShiftOverTicket : BaseEntity
    {
        /// <summary>
        /// 此交班单是否允许压机打印.
        /// </summary>
        [JsonProperty(PropertyName = "linepayenable")]
        [Ignore]
        public bool LinePayEnable { get; set; } = true;

        /// <summary>
        /// 此交班单是否交易卡类付款方式.
        /// </summary>
        [JsonProperty(PropertyName = "cardpayenable")]
        [Ignore]
        public bool CardPayEnable { get; set; } = true;

        /// <summary>
        /// 是否显示小票抹零合计.
        /// </summary>
        [JsonProperty(PropertyName = "smallChangeAmountEnable")]
        [Ignore]
        public bool SmallChangeAmountEnable { get; set; } = true;

        /// <summary>
        /// Sales payment breakdown, serialized under salePays but never stored in the table. It
        /// starts null, so code that sums or prints it must check for null. A payload without this
        /// key also leaves it null, and under Json.NET's default null handling a null list is still
        /// written out as null.
        /// </summary>
        [JsonProperty(PropertyName = "salePays")]
        [Ignore]
        public List<ShiftOverTicketPay> SalePays { get; set; }

        /// <summary>
        /// Refund payment breakdown under refundPays, JSON-only like SalePays. It is kept separate
        /// from the sales list, and nothing in this class nets one against the other.
        /// </summary>
        [JsonProperty(PropertyName = "refundPays")]
        [Ignore]
        public List<ShiftOverTicketPay> RefundPays { get; set; }

        /// <summary>
        /// A single cash summary object rather than a list, carried under ticketCash. It is
        /// JSON-only and stays null until assigned.
        /// </summary>
        [JsonProperty(PropertyName = "ticketCash")]
        [Ignore]
        public ShiftOverTicketCash TicketCash { get; set; }

        /// <summary>
        /// General payment list under the key pays. It is JSON-only, not part of the table row, and
        /// null until set.
        /// </summary>
        [JsonProperty(PropertyName = "pays")]
        [Ignore]
        public List<ShiftOverTicketPay> Pays { get; set; }

        /// <summary>
        /// POS payment list. The property is POSPays but the JSON key is the lowercase pospays,
        /// which is what code parsing the payload must look for.
        /// </summary>
        [JsonProperty(PropertyName = "pospays")]
        [Ignore]
        public List<ShiftOverTicketPay> POSPays { get; set; }

        /// <summary>
        /// Takeout payment list under takeoutpays. It is JSON-only and null until a caller or the
        /// JSON reader sets it.
        /// </summary>
        [JsonProperty(PropertyName = "takeoutpays")]
        [Ignore]
        public List<ShiftOverTicketPay> TakeoutPays { get; set; }

        /// <summary>
        /// Card payment list under cardpays. CardPayEnable is a separate flag, and nothing in this
        /// class fills or clears this list based on that flag.
        /// </summary>
        [JsonProperty(PropertyName = "cardpays")]
        [Ignore]
        public List<ShiftOverTicketPay> CardPays { get; set; }

        /// <summary>
        /// Payment list under pluspays. It is JSON-only and null until set.
        /// </summary>
        [JsonProperty(PropertyName = "pluspays")]
        [Ignore]
        public List<ShiftOverTicketPay> PlusPays { get; set; }

        /// <summary>
        /// 礼品卡支付方式的合计
        /// </summary>
        [JsonProperty(PropertyName = "giftcardpays")]
        [Ignore]
        public List<ShiftOverTicketPay> GiftCardPays { get; set; }

        /// <summary>
        /// 会员预存及洗衣卡充值支付方式合计
        /// </summary>
        [JsonProperty(PropertyName = "timerechargepays")]
        [Ignore]
        public List<ShiftOverTicketPay> TimeRechargePays { get; set; }

        /// <summary>
        /// 查询出来的销售商品统计
        /// </summary>
        [JsonProperty(PropertyName = "saleproductpays")]
        [Ignore]
        public List<Dictionary<string, Object>> SaleProductPays { get; set; }

        /// <summary>
        /// 是否显示销售商品统计
        /// </summary>
        [JsonProperty(PropertyName = "saleproductpayenable")]
        [Ignore]
        public bool SaleProductPayEnable { get; set; }

        /// <summary>
        /// 查询出来的商品分类统计
        /// </summary>
        [JsonProperty(PropertyName = "productcategorypays")]
        [Ignore]
        public List<Dictionary<string, Object>> ProductCategoryPays { get; set; }
        /// <summary>
        /// 是否显示商品分类统计
        /// </summary>
        [JsonProperty(PropertyName = "productcategorypayenable")]
        [Ignore]
        public bool ProductCategoryPayEnable { get; set; }

        /// <summary>
        /// 查询出来的销售方式统计
        /// </summary>
        [JsonProperty(PropertyName = "salestylepays")]
        [Ignore]
        public List<Dictionary<string, Object>> SaleStylePays { get; set; }

        /// <summary>
        /// 是否显示销售方式统计
        /// </summary>
        [JsonProperty(PropertyName = "salestylepayenable")]
        [Ignore]
        public bool SaleStylePayEnable { get; set; }

        /// <summary>
        /// 查询出来的交易实收方式统计
        /// </summary>
        [JsonProperty(PropertyName = "orderdiscountpays")]
        [Ignore]
        public List<Dictionary<string, Object>> OrderDiscountPays { get; set; }

        /// <summary>
        /// 查询出来的小票抹零支付方式合计.
        /// </summary>
        [JsonProperty(PropertyName = "smallChangeAmounts")]
        [Ignore]
        public List<ShiftOverTicketPay> SmallChangeAmounts { get; set; }

        /// <summary>
        /// 是否显示交易实收方式统计
        /// </summary>
        [JsonProperty(PropertyName = "orderdiscountpayenable")]
        [Ignore]
        public bool OrderDiscountPayEnable { get; set; }

        /// <summary>
        /// 重新打印，只针对打印标记
        /// </summary>
        [JsonProperty(PropertyName = "rePrint")]
        [Ignore]
        public bool RePrint { get; set; }

        #region 基本信息
        /// <summary>
        /// 租户号
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 交班单号.
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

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
        /// 门店名称.
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public string StoreName { get; set; }

        /// <summary>
        /// 员工编号.
        /// </summary>
        [JsonProperty(PropertyName = "workId")]
        [Column("workId")]
        public string WorkId { get; set; }

        /// <summary>
        /// 开班人
        /// </summary>
        [JsonProperty(PropertyName = "workNo")]
        [Column("workNo")]
        public string WorkNo { get; set; }

        /// <summary>
        /// Worker name stored in the workName column. Together with WorkId and WorkNo it uses
        /// work-prefixed keys, so copying from ShiftLog's workerId, workerNo and workerName needs
        /// explicit renaming.
        /// </summary>
        [JsonProperty(PropertyName = "workName")]
        [Column("workName")]
        public string WorkName { get; set; }

        /// <summary>
        ///班次编号
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string ShiftId { get; set; }

        /// <summary>
        /// 班次No.
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo")]
        [Column("shiftNo")]
        public string ShiftNo { get; set; }

        /// <summary>
        /// 班次名称.
        /// </summary>
        [JsonProperty(PropertyName = "shiftName")]
        [Column("shiftName")]
        public string ShiftName { get; set; }

        /// <summary>
        /// 开班时间
        /// </summary>
        [JsonProperty(PropertyName = "datetimeBegin")]
        [Column("datetimeBegin")]
        public string DatetimeBegin { get; set; }

        /// <summary>
        /// 第一条交易的开始时间
        /// </summary>
        [JsonProperty(PropertyName = "firstDealTime")]
        [Column("firstDealTime")]
        public string FirstDealTime { get; set; }

        /// <summary>
        /// 结束交易的时间,即最后一条交易的最终结束时间
        /// </summary>
        [JsonProperty(PropertyName = "endDealTime")]
        [Column("endDealTime")]
        public string EndDealTime { get; set; }

        /// <summary>
        /// 交班时间
        /// </summary>
        [JsonProperty(PropertyName = "datetimeShift")]
        [Column("datetimeShift")]
        public string DatetimeShift { get; set; }

        /// <summary>
        /// 交班时间
        /// </summary>
        [JsonProperty(PropertyName = "DateShift")]
        [Ignore]
        public string DateShift { get; set; }

        /// <summary>
        /// 接班员工号
        /// </summary>
        [JsonProperty(PropertyName = "acceptWorkerNo")]
        [Column("acceptWorkerNo")]
        public string AcceptWorkerNo { get; set; }

        /// <summary>
        /// 交班POS机号码
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo { get; set; }

        /// <summary>
        /// 交班现金额
        /// </summary>
        [JsonProperty(PropertyName = "shiftAmount")]
        [Column("shiftAmount")]
        public decimal ShiftAmount { get; set; }

        /// <summary>
        /// 备用金额.
        /// </summary>
        [JsonProperty(PropertyName = "imprest")]
        [Column("imprest")]
        public decimal Imprest { get; set; }

        /// <summary>
        /// 如果打印标记为1，则把下面的所有付款金额明细均置为?号打印 如果打印小票标记为1，则标记
        /// </summary>
        [JsonProperty(PropertyName = "shiftBlindFlag")]
        [Column("shiftBlindFlag")]
        public int ShiftBlindFlag { get; set; }

        /// <summary>
        /// 点钞金额.
        /// </summary>
        [JsonProperty(PropertyName = "handsMoney")]
        [Column("handsMoney")]
        public decimal HandsMoney { get; set; }

        /// <summary>
        /// 差额
        /// </summary>
        [JsonProperty(PropertyName = "diffMoney")]
        [Column("diffMoney")]
        public decimal DiffMoney { get; set; }

        /// <summary>
        /// 设备名称.
        /// </summary>
        [JsonProperty(PropertyName = "deviceName")]
        [Column("deviceName")]
        public string DeviceName { get; set; }

        /// <summary>
        /// Mac.
        /// </summary>
        [JsonProperty(PropertyName = "deviceMac")]
        [Column("deviceMac")]
        public string DeviceMac { get; set; }

        /// <summary>
        /// IP.
        /// </summary>
        [JsonProperty(PropertyName = "deviceIp")]
        [Column("deviceIp")]
        public string DeviceIp { get; set; }

        /// <summary>
        /// 上传标记,-1不用上传，0未上传，1已上传.
        /// </summary>
        [JsonProperty(PropertyName = "uploadStatus")]
        [Column("uploadStatus")]
        public int UploadStatus { get; set; }

        /// <summary>
        /// 上传错误次数.
        /// </summary>
        [JsonProperty(PropertyName = "uploadErrors")]
        [Column("uploadErrors")]
        public int UploadErrors { get; set; }

        /// <summary>
        /// 上传错误码.
        /// </summary>
        [JsonProperty(PropertyName = "uploadCode")]
        [Column("uploadCode")]
        public string UploadCode { get; set; }

        /// <summary>
        /// 上传错误消息.
        /// </summary>
        [JsonProperty(PropertyName = "uploadMessage")]
        [Column("uploadMessage")]
        public string UploadMessage { get; set; }

        /// <summary>
        /// 上传时间.
        /// </summary>
        [JsonProperty(PropertyName = "uploadTime")]
        [Column("uploadTime")]
        public string UploadTime { get; set; }

        /// <summary>
        /// 服务器端编码.
        /// </summary>
        [JsonProperty(PropertyName = "serverId")]
        [Column("serverId")]
        public string ServerId { get; set; }

        /// <summary>
        /// 扩展1.
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 扩展2.
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展3.
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        #endregion 基本信息
    }
}
