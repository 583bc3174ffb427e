/*
 * Holds a deposit order in two forms at once. DepositOrder is mapped to the SQLite table
 * pos_deposit_order through its Table and Column attributes, and both classes are shaped for
 * Newtonsoft JSON, where MemberSerialization.OptIn means only members marked JsonProperty are
 * written or read. Several DepositOrder members use one name in the table and another in JSON, so
 * the same value travels under two keys. The item list and the pick fields are marked Ignore, so
 * they exist only in JSON and in memory. Neither class holds any logic, so rules on these values
 * rest with the code that fills them.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 储值订单
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_deposit_order")]
    public class DepositOrder : BaseEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DepositOrder() : base()
        {

        }

        /// <summary>
        /// 租户id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public String TenantId
        {
            get;set;
        }

        /// <summary>
        /// 门店id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public String StoreId
        {
            // StoreId, StoreNo and StoreName are three separate values kept on the row; nothing in
            // the class ties them together, so setting one leaves the others as they were.
            get; set;
        }
        /// <summary>
        /// 门店编号
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public String StoreNo
        {
            get;set;
        }
        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public String StoreName
        {
            get; set;
        }

        /// <summary>
        /// 会员id
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        [Column("memberId")]
        public string MemberId
        {
            // Member id, name, card numbers and mobile are plain strings on the order row itself,
            // and none is checked against another table here.
            get; set;
        }
        /// <summary>
        /// 会员名称
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        [Column("memberName")]
        public string MemberName
        {
            get; set;
        }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        [Column("cardNo")]
        public String CardNo
        {
            get; set;
        }
        /// <summary>
        /// IC卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardfaceNo")]
        [Column("cardfaceNo")]
        public String CardfaceNo
        {
            get; set;
        }
        /// <summary>
        /// 会员手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        [Column("mobile")]
        public String Mobile
        {
            get; set;
        }

        /// <summary>
        /// 储值数量
        /// </summary>
        [JsonProperty(PropertyName = "totalQuantity")]
        [Column("totalQuantity")]
        public decimal TotalQuantity
        {
            // A decimal with no initializer, so a new order starts at 0. Nothing here sums the
            // Items quantities into it, so keeping the total and the items in step is up to the
            // caller.
            get; set;
        }

        /// <summary>
        /// 储值单对应的销售单
        /// </summary>
        [JsonProperty(PropertyName = "clientOrderId")]
        [Column("orderId")]
        public string OrderId
        {
            // Read and written in JSON as clientOrderId but stored in the column orderId. Changing
            // either attribute affects only one side, and after such a change rows and payloads
            // would no longer carry the value under matching names.
            get; set;
        }
        /// <summary>
        /// 储值单对应的销售单
        /// </summary>
        [JsonProperty(PropertyName = "clientTradeNo")]
        [Column("tradeNo")]
        public string TradeNo
        {
            // Has the same split as OrderId: the JSON key is clientTradeNo and the column is
            // tradeNo. DepositOrderItem.ClientTradeNo uses the same JSON key, so the order and its
            // items name the sale the same way in a payload.
            get; set;
        }
        /// <summary>
        /// 储值单号
        /// </summary>
        [JsonProperty(PropertyName = "depositNo")]
        [Column("orderNo")]
        public String OrderNo
        {
            // JSON calls this depositNo while the column is orderNo. It lines up with
            // DepositOrderItem.DepositNo by JSON key, not by property name.
            get; set;
        }
        /// <summary>
        /// 储值时间
        /// </summary>
        [JsonProperty(PropertyName = "depositTime")]
        [Column("setDate")]
        public String SetDate
        {
            // Kept as text under the JSON key depositTime and the column setDate. No format is
            // fixed here, so sorting rows by this column gives time order only if every writer
            // uses one year-first layout.
            get; set;
        }
        /// <summary>
        /// 提货时间
        /// </summary>
        [JsonProperty(PropertyName = "pickTime")]
        [Ignore]
        public String PickTime
        {
            // Ignored by SQLite, so this value lives only in JSON and in memory. A row read back
            // from pos_deposit_order has it null unless other code sets it.
            get; set;
        }
        /// <summary>
        /// 提货单号
        /// </summary>
        [JsonProperty(PropertyName = "pickNo")]
        [Ignore]
        public String PickNo
        {
            // Like PickTime, this is marked Ignore, so it is sent in JSON but never saved with the
            // row.
            get; set;
        }

        /// <summary>
        /// 员工id
        /// </summary>
        [JsonProperty(PropertyName = "workerId")]
        [Column("workerId")]
        public string WorkerId
        {
            // Worker and cash-register values are copied onto the row as strings; nothing here
            // checks them against any other record.
            get; set;
        }
        /// <summary>
        /// 员工编码
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        [Column("workerNo")]
        public string WorkerNo
        {
            get; set;
        }
        /// <summary>
        /// 员工名称
        /// </summary>
        [JsonProperty(PropertyName = "workerName")]
        [Column("workerName")]
        public string WorkerName
        {
            get; set;
        }
        /// <summary>
        /// 收银机号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo
        {
            get; set;
        }

        /// <summary>
        /// 储值单明细的json
        /// </summary>
        [JsonProperty(PropertyName = "orderJson")]
        [Column("orderJson")]
        public String OrderJson
        {
            // A plain text column. The class never parses it or builds it from Items, so after
            // Items changes, the two hold different content until other code rewrites this string.
            get; set;
        }

        /// <summary>
        /// 上传状态（-1,未上传;0,上传中;1,上传成功;2,上传失败）
        /// </summary>
        [JsonProperty(PropertyName = "uploadStatus")]
        [Column("uploadStatus")]
        public int UploadStatus
        {
            // Held as a bare int with no range check, so any value outside the listed codes is
            // stored as given. With no initializer, a new object holds 0. The numbers mean other
            // states than on Log.UploadStatus, so code that handles both entities cannot share one
            // set of constants.
            get; set;
        }

        /// <summary>
        /// 上传信息
        /// </summary>
        [JsonProperty(PropertyName = "uploadMessage")]
        [Column("uploadMessage")]
        public string UploadMessage
        {
            get; set;
        }

        /// <summary>
        /// 上传时间
        /// </summary>
        [JsonProperty(PropertyName = "uploadTime")]
        [Column("uploadTime")]
        public string UploadTime
        {
            // Text like SetDate, with no format fixed here.
            get; set;
        }

        /// <summary>
        /// 上传失败次数
        /// </summary>
        [JsonProperty(PropertyName = "uploadErrors")]
        [Column("uploadErrors")]
        public int UploadErrors
        {
            // An int counter with no initializer, so it starts at 0; nothing in the class
            // increases it, resets it or caps it.
            get; set;
        }

        /// <summary>
        /// 储值单明细
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        [Ignore]
        public List<DepositOrderItem> Items
        {
            // Marked Ignore, so it has no column and is not saved with the row; it only travels in
            // JSON under items. With no initializer it is null on a new object, after a table
            // read, and after reading JSON that lacks items, so callers must handle null before
            // iterating.
            get; set;
        }

    }

    /// <summary>
    /// 储值销售单明细
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class DepositOrderItem 
    {
        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            // DepositOrderItem has no Table attribute, and DepositOrder.Items is ignored by
            // SQLite, so in this file the class is only a JSON shape. The Column attributes on
            // some of its members take effect only if other code maps it to a table. Id is a
            // string with no default.
            get; set;
        }
        /// <summary>
        /// 储值单号
        /// </summary>
        [JsonProperty(PropertyName = "depositNo")]
        public string DepositNo
        {
            // Uses the JSON key depositNo, the same key DepositOrder.OrderNo is sent under, so an
            // item and its order carry the deposit number under one name.
            get; set;
        }
        /// <summary>
        /// 对应的销售订单
        /// </summary>
        [JsonProperty(PropertyName = "clientOrderId")]
        public string ClientOrderId
        {
            // Sent as clientOrderId, the same key DepositOrder.OrderId uses in JSON.
            get; set;
        }
        /// <summary>
        /// 对应的销售单
        /// </summary>
        [JsonProperty(PropertyName = "clientTradeNo")]
        public string ClientTradeNo
        {
            get; set;
        }
        /// <summary>
        /// 对应的销售单号
        /// </summary>
        [JsonProperty(PropertyName = "businessNo")]
        public string BusinessNo
        {
            // A third sale reference next to ClientOrderId and ClientTradeNo; the class does not
            // relate the three.
            get; set;
        }

        /// <summary>
        /// 门店id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public String StoreId
        {
            // Store, worker and member values repeat those on DepositOrder, but nothing copies
            // them down, so an item built by hand has them null until they are set.
            get; set;
        }
        /// <summary>
        /// 门店编码
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public String StoreNo
        {
            get; set;
        }
        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public String StoreName
        {
            get; set;
        }

        /// <summary>
        /// 员工id
        /// </summary>
        [JsonProperty(PropertyName = "workerId")]
        [Column("workerId")]
        public string WorkerId
        {
            get; set;
        }
        /// <summary>
        /// 员工编码
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        [Column("workerNo")]
        public string WorkerNo
        {
            get; set;
        }
        /// <summary>
        /// 员工名称
        /// </summary>
        [JsonProperty(PropertyName = "workerName")]
        [Column("workerName")]
        public string WorkerName
        {
            get; set;
        }

        /// <summary>
        /// 会员id
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        [Column("memberId")]
        public string MemberId
        {
            get; set;
        }
        /// <summary>
        /// 会员名称
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        [Column("memberName")]
        public string MemberName
        {
            get; set;
        }

        /// <summary>
        /// 产品id
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        public string ProductId
        {
            get; set;
        }
        /// <summary>
        /// 商品编号
        /// </summary>
        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo
        {
            get; set;
        }
        /// <summary>
        /// 商品名称
        /// </summary>
        [JsonProperty(PropertyName = "productName")]
        public string ProductName
        {
            get; set;
        }

        /// <summary>
        /// 规格ID
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        public string SpecId
        {
            get; set;
        }
        /// <summary>
        /// 规格名称
        /// </summary>
        [JsonProperty(PropertyName = "specName")]
        public string SpecName
        {
            get; set;
        }

        /// <summary>
        /// 零售数量
        /// </summary>
        [JsonProperty(PropertyName = "saleQuantity")]
        public decimal SaleQuantity
        {
            // SaleQuantity, Quantity, DepositQuantity and ReceiveQuantity are four independent
            // decimals, each starting at 0. The class computes none of them from another, so any
            // balance between them is kept by the code that fills them.
            get; set;
        }
        /// <summary>
        /// 储值数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        public decimal Quantity
        {
            get; set;
        }

        /// <summary>
        /// 储存储值数量
        /// </summary>
        [JsonProperty(PropertyName = "depositQuantity")]
        public decimal DepositQuantity
        {
            get; set;
        }
        /// <summary>
        /// 提取储值数量
        /// </summary>
        [JsonProperty(PropertyName = "receiveQuantity")]
        public decimal ReceiveQuantity
        {
            get; set;
        }

        /// <summary>
        /// 发生时间
        /// </summary>
        [JsonProperty(PropertyName = "happendTime")]
        public string HappendTime
        {
            // Text with no fixed format. Only the JSON key happendTime decides binding, so
            // renaming the property changes nothing in payloads, but changing the key would stop
            // existing payloads from filling it.
            get;set;
        }
    }

}
