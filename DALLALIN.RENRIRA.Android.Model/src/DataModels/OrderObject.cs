/*
 * Holds one POS order header, mapped to the SQLite table pos_order and exchanged as JSON with
 * opt-in member serialization. Its collections and nested objects (Items, Pays, Promotions,
 * AttendPromotions, CouponList, Member, ExchangeOrderItems, WeightContinueItems) and several flags
 * are marked SQLite.Ignore, so they travel only in JSON and a table save or load leaves them
 * untouched. Several JSON names differ from their column names: TradeNo is "no" in JSON and
 * tradeNo in the table, and WorkerName is "workName" versus workerName. Setting CashierAction
 * copies the value into every line item present at that moment. The class also acts as an equality
 * comparer that matches orders by Id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model.DataModels
{
    /// <summary>
    /// 订单表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [SQLite.Table("pos_order")]
    public class OrderObject : BaseEntity, IEqualityComparer<OrderObject>
    {
        /// <summary>
        /// IsPrint carries both SQLite.Ignore and JsonIgnore, so it exists only in memory. Its
        /// value is lost on save, reload and any JSON round trip. It is separate from the stored
        /// PrintStatus and PrintTimes columns, which are not updated from it.
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public bool IsPrint { get; set; }

        /// <summary>
        /// On a new instance, TradeNo, SalesCode, SalesName, TableNo, TableName, OrgTradeNo,
        /// UploadMessage and UploadCode start as string.Empty, while TenantId and the remaining
        /// strings start as null. People starts at 1, and SaleDate and FinishDate start at the
        /// local construction time as yyyy-MM-dd HH:mm:ss text. A JSON payload or table row can
        /// still overwrite any of these, including with null.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [SQLite.Column("tenantId")]
        public string TenantId { get; set; }
        /// <summary>
        /// 订单单号
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [SQLite.Column("tradeNo")]
        public string TradeNo { set; get; } = string.Empty;
        /// <summary>
        /// 营业员编号
        /// </summary>
        [JsonProperty(PropertyName = "salesCode")]
        [SQLite.Column("salesCode")]
        public string SalesCode { get; set; } = string.Empty;
        /// <summary>
        /// 营业员名称
        /// </summary>
        [JsonProperty(PropertyName = "salesName")]
        [SQLite.Column("salesName")]
        public string SalesName { get; set; } = string.Empty;
        /// <summary>
        /// 桌号
        /// </summary>
        [JsonProperty(PropertyName = "tableNo")]
        [SQLite.Column("tableNo")]
        public string TableNo { get; set; } = string.Empty;
        /// <summary>
        /// 桌台名称
        /// </summary>
        [JsonProperty(PropertyName = "tableName")]
        [SQLite.Column("tableName")]
        public string TableName { get; set; } = string.Empty;
        /// <summary>
        /// 人数
        /// </summary>
        [JsonProperty(PropertyName = "people")]
        [SQLite.Column("people")]
        public int People { get; set; } = 1;
        /// <summary>
        /// 销售时间
        /// </summary>
        [JsonProperty(PropertyName = "saleDate")]
        [SQLite.Column("saleDate")]
        public string SaleDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        /// <summary>
        /// 完成时间
        /// </summary>
        [JsonProperty(PropertyName = "finishDate")]
        [SQLite.Column("finishDate")]
        public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        /// <summary>
        /// 原订单单号
        /// </summary>
        [JsonProperty(PropertyName = "noOrg")]
        [SQLite.Column("orgTradeNo")]
        public string OrgTradeNo { get; set; } = string.Empty;
        /// <summary>
        /// 是否换货
        /// </summary>
        [JsonProperty(PropertyName = "exchangeGoods")]
        [SQLite.Ignore]
        public bool ExchangeGoods { get; set; }
        /// <summary>
        /// 换货商品
        /// </summary>
        [JsonProperty(PropertyName = "exchangeOrderItems")]
        [SQLite.Ignore]
        public List<OrderItem> ExchangeOrderItems { get; set; }
        /// <summary>
        /// 订单主键
        /// </summary>
        [JsonProperty(PropertyName = "objectId")]
        [SQLite.Column("objectId")]
        public string ObjectId { get; set; }
        /// <summary>
        /// 订单单号
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [SQLite.Column("orderNo")]
        public string OrderNo { get; set; }
        /// <summary>
        /// 门店主键
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [SQLite.Column("storeId")]
        public string StoreId { get; set; }
        /// <summary>
        /// 	门店编号
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [SQLite.Column("storeNo")]
        public string StoreNo { get; set; }
        /// <summary>
        /// 	门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [SQLite.Column("storeName")]
        public string StoreName { get; set; }
        /// <summary>
        ///收银员
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        [SQLite.Column("workerNo")]
        public string WorkerNo { get; set; }
        /// <summary>
        /// 	用户名称
        /// </summary>
        [JsonProperty(PropertyName = "workName")]
        [SQLite.Column("workerName")]
        public string WorkerName { get; set; }
        /// <summary>
        /// 	POS机编号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [SQLite.Column("posNo")]
        public string PosNo { get; set; }
        /// <summary>
        /// POS机名称
        /// </summary>
        [JsonProperty(PropertyName = "deviceName")]
        [SQLite.Column("deviceName")]
        public string DeviceName { get; set; }
        /// <summary>
        /// IMEI 字符串
        /// </summary>
        [JsonProperty(PropertyName = "deviceMac")]
        [SQLite.Column("macAddress")]
        public string MacAddress { get; set; }
        /// <summary>
        /// 	Ip地址
        /// </summary>
        [JsonProperty(PropertyName = "deviceIp")]
        [SQLite.Column("ipAddress")]
        public string IpAddress { get; set; }
        /// <summary>
        /// 班次主键
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [SQLite.Column("shiftId")]
        public string ShiftId { get; set; }
        /// <summary>
        /// 	班次编码
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo")]
        [SQLite.Column("shiftNo")]
        public string ShiftNo { get; set; }
        /// <summary>
        /// 	班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName")]
        [SQLite.Column("shiftName")]
        public string ShiftName { get; set; }
        /// <summary>
        /// 	操作周次
        /// </summary>
        [JsonProperty(PropertyName = "weeker")]
        [SQLite.Column("weeker")]
        public string Weeker { get; set; }
        /// <summary>
        /// 	操作天气
        /// </summary>
        [JsonProperty(PropertyName = "weather")]
        [SQLite.Column("weather")]
        public string Weather { get; set; }
        /// <summary>
        /// 商品总数量
        /// </summary>
        [JsonProperty(PropertyName = "totalQuantity")]
        [SQLite.Column("totalQuantity")]
        public decimal TotalQuantity { get; set; } = 0;
        /// <summary>
        /// 暂挂标识
        /// </summary>
        [JsonProperty(PropertyName = "weightContinueItems")]
        [SQLite.Ignore]
        public List<OrderItem> WeightContinueItems { get; set; }
        /// <summary>
        /// 订单明细
        /// </summary>
        [JsonProperty(PropertyName = "Items")]
        [SQLite.Ignore]
        public List<OrderItem> Items { get; set; }
        /// <summary>
        ///订单明细总行数
        /// </summary>
        [JsonProperty(PropertyName = "itemCount")]
        [SQLite.Column("itemCount")]
        public int ItemCount { get; set; }
        /// <summary>
        ///订单明细总付款笔数
        /// </summary>
        [JsonProperty(PropertyName = "payCount")]
        [SQLite.Column("payCount")]
        public int PayCount { get; set; }
        /// <summary>
        /// 付款信息
        /// </summary>
        [JsonProperty(PropertyName = "pays")]
        [SQLite.Ignore]
        public List<OrderPay> Pays { get; set; }
        /// <summary>
        /// 	商品金额
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        [SQLite.Column("amount")]
        public decimal Amount { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        [JsonProperty(PropertyName = "discountAmount")]
        [SQLite.Column("discountAmount")]
        public decimal DiscountAmount { get; set; }
        /// <summary>
        /// 应收金额
        /// </summary>
        [JsonProperty(PropertyName = "receivableAmount")]
        [SQLite.Column("receivableAmount")]
        public decimal ReceivableAmount { get; set; }
        /// <summary>
        /// 优惠券抵扣后实收金额
        /// </summary>
        [JsonProperty(PropertyName = "receivableRemoveCouponAmount")]
        [SQLite.Column("receivableRemoveCouponAmount")]
        public decimal ReceivableRemoveCouponAmount { get; set; }
        /// <summary>
        /// 	实付金额
        /// </summary>
        [JsonProperty(PropertyName = "paidAmount")]
        [SQLite.Column("paidAmount")]
        public decimal PaidAmount { get; set; }
        /// <summary>
        /// 	收款金额
        /// </summary>
        [JsonProperty(PropertyName = "receivedAmount")]
        [SQLite.Column("receivedAmount")]
        public decimal ReceivedAmount { get; set; }
        /// <summary>
        /// 	抹零金额
        /// </summary>
        [JsonProperty(PropertyName = "malingAmount")]
        [SQLite.Column("malingAmount")]
        public decimal MalingAmount { get; set; }
        /// <summary>
        /// 	抹分金额
        /// </summary>
        [JsonProperty(PropertyName = "smallChangeAmount")]
        [SQLite.Column("smallChangeAmount")]
        public decimal SmallChangeAmount { get; set; }
        /// <summary>
        /// 	抹整金额
        /// </summary>
        [JsonProperty(PropertyName = "aftSmallAmount")]
        [SQLite.Column("aftSmallAmount")]
        public decimal AftSmallAmount { get; set; }
        /// <summary>
        /// 	物流费用
        /// </summary>
        [JsonProperty(PropertyName = "freightAmount")]
        [SQLite.Column("freightAmount")]
        public decimal FreightAmount { get; set; }
        /// <summary>
        /// 本次实际付款金额
        /// </summary>
        [JsonProperty(PropertyName = "realPayAmount")]
        [SQLite.Column("realPayAmount")]
        public decimal RealPayAmount { get; set; }
        /// <summary>
        ///找零金额
        /// </summary>
        [JsonProperty(PropertyName = "changeAmount")]
        [SQLite.Column("changeAmount")]
        public decimal ChangeAmount { get; set; }
        /// <summary>
        /// 	已开票金额
        /// </summary>
        [JsonProperty(PropertyName = "invoicedAmount")]
        [SQLite.Column("invoicedAmount")]
        public decimal InvoicedAmount { get; set; }
        /// <summary>
        /// 	溢收金额
        /// </summary>
        [JsonProperty(PropertyName = "overAmount")]
        [SQLite.Column("overAmount")]
        public decimal OverAmount { get; set; }
        /// <summary>
        /// 	会员可以充值金额
        /// </summary>
        [JsonProperty(PropertyName = "plusDiscountAmount")]
        [SQLite.Column("plusDiscountAmount")]
        public decimal PlusDiscountAmount { get; set; }
        /// <summary>
        /// 	活动优惠信息
        /// </summary>
        [JsonProperty(PropertyName = "promotions")]
        [SQLite.Ignore]
        public List<PromotionOrder> Promotions { get; set; }
        /// <summary>
        /// 额外的可参与满减的活动列表
        /// </summary>
        [JsonProperty(PropertyName = "attendPromotions")]
        [SQLite.Ignore]
        public List<PromotionOrder> AttendPromotions { get; set; }
        /// <summary>
        /// 订单折扣
        /// </summary>
        [JsonProperty(PropertyName = "discountRate")]
        [SQLite.Column("discountRate")]
        public decimal DiscountRate { get; set; }
        /// <summary>
        /// 	交易方式0未付款，1自提，2配送上门，3第三方物流
        /// </summary>
        [JsonProperty(PropertyName = "postWay")]
        [SQLite.Column("postWay")]
        public PostWay PostWay { get; set; }
        /// <summary>
        /// 订单来源
        /// </summary>
        [JsonProperty(PropertyName = "orderSource")]
        [SQLite.Column("orderSource")]
        public OrderSource OrderSource { get; set; }
        /// <summary>
        /// 订单状态: 1暂挂  2已完成 3已作废 4冲红
        /// </summary>
        [JsonProperty(PropertyName = "orderStatus")]
        [SQLite.Column("orderStatus")]
        public OrderStatus OrderStatus { get; set; }
        /// <summary>
        /// 付款状态: 0未付款，1付款中 2 部分付款， 3全额付款
        /// </summary>
        [JsonProperty(PropertyName = "paymentStatus")]
        [SQLite.Column("paymentStatus")]
        public OrderPaymentStatus PaymentStatus { get; set; }
        /// <summary>
        /// 	打印状态: 0未打印 1打印中 2已打印
        /// </summary>
        [JsonProperty(PropertyName = "printStatus")]
        [SQLite.Column("printStatus")]
        public OrderPrintStatus PrintStatus { get; set; }
        /// <summary>
        /// 打印次数
        /// </summary>
        [JsonProperty(PropertyName = "printTimes")]
        [SQLite.Column("printTimes")]
        public int PrintTimes { get; set; } = 0;
        /// <summary>
        /// 	退货原因
        /// </summary>
        [JsonProperty(PropertyName = "backCause")]
        [SQLite.Column("refundCause")]
        public string RefundCause { get; set; }
        /// <summary>
        /// 会员信息
        /// </summary>
        [JsonProperty(PropertyName = "member")]
        [SQLite.Ignore]
        public Member Member { get; set; }
        /// <summary>
        /// 	是否会员单
        /// </summary>
        [JsonProperty(PropertyName = "isMember")]
        [SQLite.Column("isMember")]
        public int IsMember { get; set; }
        /// <summary>
        /// 	会员Id
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        [SQLite.Column("memberId")]
        public string MemberId { get; set; }
        /// <summary>
        /// 	会员编号
        /// </summary>
        [JsonProperty(PropertyName = "memberNo")]
        [SQLite.Column("memberNo")]
        public string MemberNo { get; set; }
        /// <summary>
        /// 	会员名称
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        [SQLite.Column("memberName")]
        public string MemberName { get; set; }
        /// <summary>
        /// 会员手机号码
        /// </summary>
        [JsonProperty(PropertyName = "memberMobileNo")]
        [SQLite.Column("memberMobileNo")]
        public string MemberMobileNo { get; set; }
        /// <summary>
        /// 	卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo")]
        [SQLite.Column("cardFaceNo")]
        public string CardFaceNo { get; set; }
        /// <summary>
        /// 	下单之前积分
        /// </summary>
        [JsonProperty(PropertyName = "memberPreJifen")]
        [SQLite.Column("prePoint")]
        public decimal PrePoint { get; set; }
        /// <summary>
        /// 	会员增加的积分
        /// </summary>
        [JsonProperty(PropertyName = "memberJifen")]
        [SQLite.Column("addPoint")]
        public decimal AddPoint { get; set; }
        /// <summary>
        /// 	需要会员返回的积分
        /// </summary>
        [JsonProperty(PropertyName = "refundPoint")]
        [SQLite.Column("refundPoint")]
        public decimal RefundPoint { get; set; }
        /// <summary>
        /// 	下单之后积分
        /// </summary>
        [JsonProperty(PropertyName = "memberAftJifen")]
        [SQLite.Column("aftPoint")]
        public decimal AftPoint { get; set; } = 0.00m;
        /// <summary>
        /// 	下单之后余额
        /// </summary>
        [JsonProperty(PropertyName = "aftAmount")]
        [SQLite.Column("aftAmount")]
        public decimal AftAmount { get; set; } = 0.00m;
        /// <summary>
        /// 可返还的积分
        /// </summary>
        [JsonProperty(PropertyName = "usableRefundPoint")]
        [SQLite.Ignore]
        public decimal UsableRefundPoint {
            // The value is recomputed from the two stored point fields on every read and is never
            // written to the table. Because it carries JsonProperty, it is still emitted as
            // usableRefundPoint. Json.NET cannot assign it back on deserialization, since it has
            // no setter, so an incoming value is not applied.
            get {
                // No bound is applied. AddPoint 50 with RefundPoint 20 gives 30, and AddPoint 20
                // with RefundPoint 30 gives -10.
                return AddPoint- RefundPoint;
            }
        }
        /// <summary>
        /// 上传状态  0未上传  1已上传
        /// </summary>
        [JsonProperty(PropertyName = "uploadStatus")]
        [SQLite.Column("uploadStatus")]
        public int UploadStatus { get; set; }
        /// <summary>
        /// 上传错误次数
        /// </summary>
        [JsonProperty(PropertyName = "uploadErrors")]
        [SQLite.Column("uploadErrors")]
        public int UploadErrors { get; set; }
        /// <summary>
        /// 服务器端订单主键
        /// </summary>
        [JsonProperty(PropertyName = "serverId")]
        [SQLite.Column("serverId")]
        public string ServerId { get; set; }
        /// <summary>
        /// 上传时间
        /// </summary>
        [JsonProperty(PropertyName = "uploadTime")]
        [SQLite.Column("uploadTime")]
        public string UploadTime { get; set; }
        /// <summary>
        /// 上传错误信息
        /// </summary>
        [JsonProperty(PropertyName = "uploadMessage")]
        [SQLite.Column("uploadMessage")]
        public string UploadMessage { get; set; } = string.Empty;
        /// <summary>
        /// 上传错误编码
        /// </summary>
        [JsonProperty(PropertyName = "uploadCode")]
        [SQLite.Column("uploadCode")]
        public string UploadCode { get; set; } = string.Empty;
        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "remark")]
        [SQLite.Column("remark")]
        public string Remark { get; set; }
        /// <summary>
        /// 是否充值单
        /// </summary>
        [JsonProperty(PropertyName = "isPlus")]
        [SQLite.Column("isPlus")]
        public int IsPlus { get; set; }
        /// <summary>
        /// 优惠券电子券使用列表
        /// </summary>
        [JsonProperty(PropertyName = "couponList")]
        [SQLite.Ignore]
        public List<ElecCoupon> CouponList { get; set; }
        /// <summary>
        /// 服务器点菜方式
        /// </summary>
        [JsonProperty(PropertyName = "menuItemMode")]
        [SQLite.Ignore]
        public string MenuItemMode { get; set; }
        /// <summary>
        /// 是否需要计算库存
        /// </summary>
        [JsonProperty(PropertyName = "calculateStockFlag")]
        [SQLite.Ignore]
        public bool CalculateStockFlag { get; set; }
        /// <summary>
        /// 预留字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [SQLite.Column("ext1")]
        public string Ext1 { get; set; }
        /// <summary>
        /// 预留字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [SQLite.Column("ext2")]
        public string Ext2 { get; set; }
        /// <summary>
        /// 预留字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [SQLite.Column("ext3")]
        public string Ext3 { get; set; }
        /// <summary>
        /// Backing field for CashierAction; a new order starts at the 收银 member. It is private and
        /// has no JsonProperty, so JSON sees the value only through the CashierAction property as
        /// "action".
        /// </summary>
        private CashierAction cashierAction = CashierAction.收银;


        /// <summary>
        /// 是否补打订单
        /// </summary>
        [JsonProperty(PropertyName = "rePrint")]
        [SQLite.Ignore]
        public bool RePrint { get; set; }
        /// <summary>
        /// 是否保存实际付款金额
        /// </summary>
        [JsonProperty(PropertyName = "payRealAmountFlag")]
        [SQLite.Ignore]
        public bool PayRealAmountFlag { get; set; }
        /// <summary>
        /// 收银界面点击的操作
        /// 收银  挂单  冲账
        /// </summary>
        [JsonProperty(PropertyName = "action")]
        [SQLite.Ignore]
        public CashierAction CashierAction
        {
            // Reads return the order's stored value without looking at the line items. An item
            // changed on its own afterwards can therefore disagree with the order.
            get { return cashierAction; }
            // The setter pushes the action down to the items in Items at assignment time. Items
            // added later, or a replacement list assigned afterwards, keep their own value until
            // CashierAction is set again.
            set
            {
                // The field is written before the loop, so the lambda below copies the new value
                // rather than the old one.
                cashierAction = value;
                // With Items null, only the order's own value changes. Json.NET assigns properties
                // in payload order, so items receive the action during deserialization only if
                // "Items" appears before "action" in the JSON.
                if (Items != null)
                {
                    // ForEach walks the live list in place, and each element is dereferenced, so
                    // every entry must be non-null when the action is set.
                    Items.ForEach(x =>
                    {
                        // This overwrites whatever action an item already held. For example,
                        // switching the order away from 收银 replaces 收银 on every current item, not
                        // only on new ones.
                        x.CashierAction = cashierAction;
                    });
                }
            }
        }
        /// <summary>
        /// This lets an instance serve as the comparer for Distinct, Union, HashSet or Dictionary.
        /// Two orders then count as the same when their Id values, inherited from BaseEntity, are
        /// equal, whatever their TradeNo, amounts or status hold. Equals and GetHashCode here both
        /// depend only on Id, so changing one without the other would break hashed lookups.
        /// </summary>
        public bool Equals(OrderObject x, OrderObject y)
        {
            // Both x and x.Id are dereferenced directly, so they must be non-null when this is
            // called. The comparison is delegated to the Equals of Id's own type, and y.Id is
            // passed to it as the argument.
            return x.Id.Equals(y.Id);
        }

        /// <summary>
        /// Null gives 0; otherwise the hash is built from Id, in line with Equals.
        /// </summary>
        public int GetHashCode(OrderObject obj)
        {
            if (obj == null) return 0;
            // A null Id also yields 0 through the ?. and ?? chain, the same value a null order
            // gives. For example, two orders that both have Id null hash to 0 and land in the same
            // bucket.
            return obj.Id?.GetHashCode() ?? 0;
        }
    }
}
