/*
 * Describes one special sales order (takeout, scan-to-order, vending) for two stores at once:
 * Newtonsoft writes only members tagged with JsonProperty, because the class opts in, and SQLite
 * keeps only the properties that carry a Column attribute, because Ignore drops the others. That
 * gives three kinds of member: Column plus JsonProperty travel both ways, Ignore plus JsonProperty
 * travel only in JSON, and untagged ones live only in memory. Display strings (payment name,
 * address, delivery window, post way text) are built from the stored fields. The class is also its
 * own IEqualityComparer, keyed only on the inherited Id.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 特殊销售订单对象（外卖、扫码、自动售货机、无人销售机）
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class TakeoutOrder : BaseEntity, IEqualityComparer<TakeoutOrder>
    {
        /// <summary>
        /// Two orders count as equal when their Id values are equal. Every other field is skipped,
        /// so two copies of the same order that differ in status or amounts still match. Any
        /// instance can serve as the comparer, for example when passed to Distinct or to a
        /// dictionary.
        /// </summary>
        public bool Equals(TakeoutOrder? x, TakeoutOrder? y)
        {
            // Equality is delegated to the Id's own Equals, so the rule for what makes Ids equal
            // comes from Id's type.
            return x.Id.Equals(y.Id);
        }

        /// <summary>
        /// A null order hashes to 0. Any other order returns a hash built from its Id, so orders
        /// that are equal by Id share the same hash.
        /// </summary>
        public int GetHashCode(TakeoutOrder obj)
        {
            // A null order is handled first so that the hashing below never reads a member of a
            // null reference.
            if (obj == null)
            {
                // Zero is a fixed bucket for null; a non-null order whose Id also hashes to zero
                // shares it.
                return 0;
            }
            // Casting to object lets the null-conditional operator compile whatever Id's type is.
            // A null Id falls through the ?? operator to 0, matching the null-order case.
            return ((object)obj.Id)?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// 商户ID
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string? TenantId { set; get; }
        /// <summary>
        /// 交易单号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        [Column("tradeNo")]
        public string TradeNo { set; get; } = string.Empty;
        /// <summary>
        /// 订单类型(外卖、上门自提、物流配送)
        /// </summary>
        [JsonProperty(PropertyName = "orderType")]
        [Ignore]
        public string OrderType { set; get; }
        /// <summary>
        /// The store id, number and name have no doc comments; each is sent in JSON and stored in a
        /// column under the same name.
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string? StoreId { set; get; }
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string? StoreNo { set; get; }
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public string? StoreName { set; get; }
        /// <summary>
        /// 配送单号 平台配送单号
        /// </summary>
        [JsonProperty(PropertyName = "orderNo")]
        [Column("orderNo")]
        public string? OrderNo { set; get; }
        /// <summary>
        /// 销售代码
        /// </summary>
        [JsonProperty(PropertyName = "salesCode")]
        [Column("salesCode")]
        public string SalesCode { set; get; } = string.Empty;
        /// <summary>
        /// 销售人
        /// </summary>
        [JsonProperty(PropertyName = "salesName")]
        [Column("salesName")]
        public string SalesName { set; get; } = string.Empty;
        /// <summary>
        /// 预算单号(之前外卖以其他方式下单原始订单)
        /// </summary>
        [JsonProperty(PropertyName = "noOrg")]
        [Column("orgTradeNo")]
        public string OrgTradeNo { set; get; } = string.Empty;
        /// <summary>
        /// 销售日期
        /// </summary>
        [JsonProperty(PropertyName = "saleDate")]
        [Column("saleDate")]
        public string SaleDate { set; get; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        /// <summary>
        /// 付款日
        /// </summary>
        [JsonProperty(PropertyName = "payDate")]
        [Column("payDate")]
        public string? PayDate { set; get; }
        /// <summary>
        /// 桌台标识
        /// </summary>
        [JsonProperty(PropertyName = "tableNo")]
        [Column("tableNo")]
        public string TableNo { set; get; } = string.Empty;
        /// <summary>
        /// 桌台名称
        /// </summary>
        [JsonProperty(PropertyName = "tableName")]
        [Column("tableName")]
        public string TableName { set; get; } = string.Empty;
        /// <summary>
        /// 人数
        /// </summary>
        [JsonProperty(PropertyName = "people")]
        [Column("people")]
        public int People { set; get; } = 1;
        /// <summary>
        /// 送达时间
        /// </summary>
        [JsonProperty(PropertyName = "deliveryTime")]
        [Column("deliveryTime")]
        public string? DeliveryTime { set; get; }
        /// <summary>
        /// Neither JSON nor SQLite sees this, since it has no JsonProperty and is marked Ignore. It
        /// holds only what callers assign in memory and is never derived from DeliveryTime here.
        /// </summary>
        [Ignore]
        public string? DeliveryTimeConvert { set; get; }
        /// <summary>
        /// 付款方式
        /// </summary>
        [JsonProperty(PropertyName = "payType")]
        [Column("payType")]
        public string? PayType
        {
            // Holds the raw payment code as a string; PayTypeStr reads it to pick a display name.
            set; get;
        }
        /// <summary>
        /// Lacks JsonProperty, so under opt-in serialization this name is never written to or read
        /// from JSON; it exists only for display.
        /// </summary>
        public string PayTypeStr
        {
            // Computed again on every read, so it always follows the current PayType and keeps no
            // state.
            get
            {
                // Putting "0" in front turns single-character codes into two-digit case labels:
                // "1" becomes "01". A null PayType gives just "0", and a code that is already two
                // characters, such as "01" or "10", becomes "001" or "010". All of these fall to
                // the default case.
                string type = "0" + PayType;
                // Starts empty, but every path through the switch, including default, replaces it
                // before it is returned.
                string payTypeStr = string.Empty;
                // Only the six listed codes produce a named payment type; every other string gives
                // the unknown label.
                switch (type)
                {
                    // Example: PayType "1" → type "01" → 人民币.
                    case "01":
                        payTypeStr = "人民币";
                        break;
                    case "02":
                        payTypeStr = "储值卡";
                        break;
                    case "03":
                        payTypeStr = "银行卡";
                        break;
                    case "04":
                        payTypeStr = "支付宝";
                        break;
                    case "05":
                        payTypeStr = "微信";
                        break;
                    // No case exists for "06", so a PayType of "6" falls to default even though
                    // the codes on either side have names.
                    case "07":
                        payTypeStr = "代金券";
                        break;
                    // Catches a null or empty PayType, codes of two or more characters, and any
                    // single character not listed above.
                    default:
                        payTypeStr = "未知";
                        break;
                }

                // Never null: the result is always one of the seven literal strings in the switch.
                return payTypeStr;
            }
        }
        /// <summary>
        /// 是否加入到会员账上 0--否  1--是
        /// </summary>
        [JsonProperty(PropertyName = "isPlus")]
        [Column("isPlus")]
        public int IsPlus { set; get; }
        /// <summary>
        /// 配送人
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        [Column("workerNo")]
        public string? WorkerNo { set; get; }
        /// <summary>
        /// 配送人名称
        /// </summary>
        [JsonProperty(PropertyName = "workName")]
        [Column("workerName")]
        public string? WorkerName { set; get; }
        /// <summary>
        /// 寄件人姓名
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string? Name { set; get; }
        /// <summary>
        /// 寄件人手机号码
        /// </summary>
        [JsonProperty(PropertyName = "phone")]
        [Column("phone")]
        public string? Phone { set; get; }
        /// <summary>
        /// 寄件人座机号码
        /// </summary>
        [JsonProperty(PropertyName = "telphone")]
        [Column("telphone")]
        public string? Telphone { set; get; }
        /// <summary>
        /// 寄件人省份
        /// </summary>
        [JsonProperty(PropertyName = "province")]
        [Column("province")]
        public string? Province { set; get; }
        /// <summary>
        /// 寄件人城市
        /// </summary>
        [JsonProperty(PropertyName = "city")]
        [Column("city")]
        public string? City { set; get; }
        /// <summary>
        /// 寄件人区
        /// </summary>
        [JsonProperty(PropertyName = "region")]
        [Column("region")]
        public string? Region { set; get; }
        /// <summary>
        /// 寄件人地址
        /// </summary>
        [JsonProperty(PropertyName = "address")]
        [Column("address")]
        public string? Address { set; get; }
        /// <summary>
        /// 寄件人门牌号
        /// </summary>
        [JsonProperty(PropertyName = "houseNumber")]
        [Column("houseNumber")]
        public string? HouseNumber { set; get; }
        /// <summary>
        /// 配送地址
        /// </summary>
        [JsonProperty(PropertyName = "receiptAddress")]
        public string ReceiptAddress
        {
            // The address is built on each read and has no setter, so a receiptAddress value in
            // incoming JSON cannot be stored here; it is only written out on serialization.
            get
            {
                // Region is left out of the join and nothing separates the parts. String
                // concatenation turns null parts into empty text, so Province "P", City "C",
                // Address null and HouseNumber "H" give "PCH", and all four null give an empty
                // string.
                return Province + City + Address + HouseNumber;
            }
        }
        /// <summary>
        /// 配送码
        /// </summary>
        [JsonProperty(PropertyName = "deliveryCode")]
        [Column("deliveryCode")]
        public string? DeliveryCode { set; get; }
        /// <summary>
        /// 订单来源 1--测试 2--商家 3--购物
        /// </summary>
        [JsonProperty(PropertyName = "orderSource")]
        [Column("orderSource")]
        public OrderSource OrderSource { set; get; }
        /// <summary>
        /// This one is likewise only in memory: Ignore keeps it out of SQLite, and with no
        /// JsonProperty it is not in JSON either. Nothing here fills it from OrderSource.
        /// </summary>
        [Ignore]
        public string OrderSourceConvert { get; set; }
        /// <summary>
        /// 订单状态 0 新订单 1 已配送 2 已完成 3 已退货
        /// </summary>
        [JsonProperty(PropertyName = "orderStatus")]
        [Column("orderStatus")]
        public TakeoutOrderStatus OrderStatus { set; get; }
        /// <summary>
        /// 付款状态 0 未付款 1 已付款
        /// </summary>
        [JsonProperty(PropertyName = "paymentStatus")]
        [Column("paymentStatus")]
        public OrderPaymentStatus PaymentStatus { set; get; }
        /// <summary>
        /// Return status, delivery number and express name come through JSON only; Ignore means a
        /// locally saved row loses them.
        /// </summary>
        [JsonProperty(PropertyName = "returnStatus")]
        [Ignore]
        public TakeoutOrderReturnStatus ReturnStatus { set; get; }
        /// <summary>
        /// Kept only on the JSON side; reading the order back from SQLite leaves this unset.
        /// </summary>
        [JsonProperty(PropertyName = "deliveryNo")]
        [Ignore]
        public string? DeliveryNo { set; get; }
        /// <summary>
        /// Also JSON-only, with no local column.
        /// </summary>
        [JsonProperty(PropertyName = "expressName")]
        [Ignore]
        public string? ExpressName { set; get; }
        /// <summary>
        /// 退货原因
        /// </summary>
        [JsonProperty(PropertyName = "backCause")]
        [Column("refundCause")]
        public string? RefundCause { set; get; }
        /// <summary>
        /// 订单信息
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        [Ignore]
        public List<OrderItem> Items { set; get; }
        /// <summary>
        /// 商品项数量
        /// </summary>
        [JsonProperty(PropertyName = "itemCount")]
        [Column("itemCount")]
        public int ItemCount { set; get; }
        /// <summary>
        /// 商品总数量
        /// </summary>
        [JsonProperty(PropertyName = "totalQuantity")]
        [Column("totalQuantity")]
        public decimal TotalQuantity { set; get; }
        /// <summary>
        /// 付款组数
        /// </summary>
        [JsonProperty(PropertyName = "payCount")]
        [Column("payCount")]
        public int PayCount { set; get; }
        /// <summary>
        /// 经度
        /// </summary>
        [JsonProperty(PropertyName = "addressLng")]
        [Ignore]
        public decimal AddressLng { set; get; }
        /// <summary>
        /// 纬度
        /// </summary>
        [JsonProperty(PropertyName = "addressLat")]
        [Ignore]
        public decimal AddressLat { set; get; }
        /// <summary>
        /// 收款信息
        /// </summary>
        [JsonProperty(PropertyName = "pays")]
        [Ignore]
        public List<OrderPay> Pays { set; get; }
        /// <summary>
        /// 收款编号
        /// </summary>
        [JsonProperty(PropertyName = "orderPayNo")]
        [Ignore]
        public string? OrderPayNo { set; get; }
        /// <summary>
        /// 收款名字
        /// </summary>
        [JsonProperty(PropertyName = "orderPayName")]
        [Ignore]
        public string? OrderPayName { set; get; }
        /// <summary>
        /// 实收金额
        /// </summary>
        [JsonProperty(PropertyName = "orderPayPaidAmount")]
        [Ignore]
        public decimal OrderPayPaidAmount { set; get; }
        /// <summary>
        /// 应收金额
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        [Column("amount")]
        public decimal Amount { set; get; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        [JsonProperty(PropertyName = "discountAmount")]
        [Column("discountAmount")]
        public decimal DiscountAmount { set; get; }
        /// <summary>
        /// 折后金额
        /// </summary>
        [JsonProperty(PropertyName = "receivableAmount")]
        [Column("receivableAmount")]
        public decimal ReceivableAmount { set; get; }
        /// <summary>
        /// 实收金额
        /// </summary>
        [JsonProperty(PropertyName = "paidAmount")]
        [Column("paidAmount")]
        public decimal PaidAmount { set; get; }
        /// <summary>
        /// 已收金额
        /// </summary>
        [JsonProperty(PropertyName = "receivedAmount")]
        [Column("receivedAmount")]
        public decimal ReceivedAmount { set; get; }
        /// <summary>
        /// 抹零
        /// </summary>
        [JsonProperty(PropertyName = "malingAmount")]
        [Column("malingAmount")]
        public decimal MalingAmount { set; get; }
        /// <summary>
        /// 找零
        /// </summary>
        [JsonProperty(PropertyName = "changeAmount")]
        [Column("changeAmount")]
        public decimal ChangeAmount { set; get; }
        /// <summary>
        /// 开票金额
        /// </summary>
        [JsonProperty(PropertyName = "invoicedAmount")]
        [Column("invoicedAmount")]
        public decimal InvoicedAmount { set; get; }
        /// <summary>
        /// 超付
        /// </summary>
        [JsonProperty(PropertyName = "overAmount")]
        [Column("overAmount")]
        public decimal OverAmount { set; get; }
        /// <summary>
        /// 运费
        /// </summary>
        [JsonProperty(PropertyName = "freightAmount")]
        [Column("freightAmount")]
        public decimal FreightAmount { set; get; } = 0.00m;
        /// <summary>
        /// 应用的促销信息
        /// </summary>
        [JsonProperty(PropertyName = "promotions")]
        [Ignore]
        public List<PromotionOrder> Promotions { set; get; }
        /// <summary>
        /// 参与促销活动的信息列表
        /// </summary>
        [JsonProperty(PropertyName = "attendPromotions")]
        [Ignore]
        public List<PromotionOrder>? AttendPromotions { set; get; }
        /// <summary>
        /// 折扣率
        /// </summary>
        [JsonProperty(PropertyName = "discountRate")]
        [Column("discountRate")]
        public decimal DiscountRate { set; get; }
        /// <summary>
        /// 配送方式
        /// </summary>
        [JsonProperty(PropertyName = "postWay")]
        [Column("postWay")]
        public PostWay PostWay { set; get; }
        /// <summary>
        /// Backing field for PostWayDes. It starts empty and changes only when the PostWayDes
        /// setter runs.
        /// </summary>
        private string _postWay = "";
        /// <summary>
        /// Sent and received in JSON, but it carries no Column attribute, so it never lands in the
        /// database.
        /// </summary>
        [JsonProperty(PropertyName = "postWayDes")]
        public string PostWayDes
        {
            // Gives back the value cached at the last set, not a live reading of PostWay. Before
            // any set it gives the empty string, and if PostWay changes later this goes stale
            // until the setter runs again.
            get
            {
                // Reads the cache only; PostWay is not consulted here.
                return _postWay;
            }
            // The incoming value is thrown away: assigning any string, even null, just captures
            // PostWay's current text.
            set
            {
                // Depends on order. If JSON deserialization sets postWayDes before postWay, the
                // text captured is PostWay's default and not the incoming one. Callers who need
                // the right text can assign PostWayDes (any value) after setting PostWay.
                _postWay = this.PostWay.ToString();
            }
        }
        /// <summary>
        /// 服务员工号
        /// </summary>
        [JsonProperty(PropertyName = "weeker")]
        [Column("weeker")]
        public string? Weeker { set; get; }
        /// <summary>
        /// 收银机号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string? PosNo { set; get; }
        /// <summary>
        /// 收银机名称
        /// </summary>
        [JsonProperty(PropertyName = "deviceName")]
        [Column("deviceName")]
        public string? DeviceName { set; get; }
        /// <summary>
        /// POS机MAC地址
        /// </summary>
        [JsonProperty(PropertyName = "deviceMac")]
        [Column("macAddress")]
        public string? MacAddress { set; get; }
        /// <summary>
        /// POS机IP地址
        /// </summary>
        [JsonProperty(PropertyName = "deviceIp")]
        [Column("ipAddress")]
        public string? IpAddress { set; get; }
        /// <summary>
        /// 班次ID
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string? ShiftId { set; get; }
        /// <summary>
        /// 班次编码
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo")]
        [Column("shiftNo")]
        public string? ShiftNo { set; get; }
        /// <summary>
        /// 班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName")]
        [Column("shiftName")]
        public string? ShiftName { set; get; }
        /// <summary>
        /// 销售时记录天气
        /// </summary>
        [JsonProperty(PropertyName = "weather")]
        [Column("weather")]
        public string? Weather { set; get; }
        /// <summary>
        /// 完成日期
        /// </summary>
        [JsonProperty(PropertyName = "finishDate")]
        [Column("finishDate")]
        public string FinishDate { set; get; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        /// <summary>
        /// 与会员账户关联
        /// </summary>
        [JsonProperty(PropertyName = "member")]
        [Ignore]
        public Member Member { set; get; }
        /// <summary>
        /// The member flag and member identity fields go to both JSON and the local table under the
        /// same names. The linked Member object above is JSON-only, so these flat copies are what
        /// SQLite keeps.
        /// </summary>
        [JsonProperty(PropertyName = "isMember")]
        [Column("isMember")]
        public int IsMember { set; get; }
        /// <summary>
        /// Stored member id; it is not synced here with Member, so the two can differ if only one
        /// is set.
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        [Column("memberId")]
        public string? MemberId { set; get; }
        /// <summary>
        /// Stored member number, a flat copy kept apart from the Member object.
        /// </summary>
        [JsonProperty(PropertyName = "memberNo")]
        [Column("memberNo")]
        public string? MemberNo { set; get; }
        /// <summary>
        /// Stored member name; sent and saved under the name memberName.
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        [Column("memberName")]
        public string? MemberName { set; get; }
        /// <summary>
        /// Stored member mobile number, kept in both JSON and the table.
        /// </summary>
        [JsonProperty(PropertyName = "memberMobileNo")]
        [Column("memberMobileNo")]
        public string? MemberMobileNo { set; get; }
        /// <summary>
        /// Card face number, kept in both the JSON body and the local column.
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo")]
        [Column("cardFaceNo")]
        public string? CardFaceNo { set; get; }
        /// <summary>
        /// 下单之前积分
        /// </summary>
        [JsonProperty(PropertyName = "memberPreJifen")]
        [Column("prePoint")]
        public decimal PrePoint { set; get; }
        /// <summary>
        /// 小票中 积分
        /// </summary>
        [JsonProperty(PropertyName = "memberJifen")]
        [Column("addPoint")]
        public decimal AddPoint { set; get; }
        /// <summary>
        /// 下单之后积分
        /// </summary>
        [JsonProperty(PropertyName = "memberAftJifen")]
        [Column("aftPoint")]
        public decimal AftPoint { set; get; } = 0.00m;
        /// <summary>
        /// 小票中 余额
        /// </summary>
        [JsonProperty(PropertyName = "aftAmount")]
        [Column("aftAmount")]
        public decimal AftAmount { set; get; } = 0.00m;
        /// <summary>
        /// 储值账户支付
        /// </summary>
        [JsonProperty(PropertyName = "cardPaidAmount")]
        [Ignore]
        public decimal CardPaidAmount { set; get; } = 0.00m;
        /// <summary>
        /// 退回积分信息
        /// </summary>
        [JsonProperty(PropertyName = "refundPoint")]
        [Column("refundPoint")]
        public decimal RefundPoint { set; get; }
        /// <summary>
        /// 订单备注
        /// </summary>
        [JsonProperty(PropertyName = "remark")]
        [Column("remark")]
        public string? Remark { set; get; }
        /// <summary>
        /// 配送日期
        /// </summary>
        [JsonProperty(PropertyName = "deliveryDate")]
        [Column("deliveryDate")]
        public string? DeliveryDate { set; get; }
        /// <summary>
        /// 配送开始时间
        /// </summary>
        [JsonProperty(PropertyName = "deliveryStartTime")]
        [Column("deliveryStartTime")]
        public string? DeliveryStartTime { set; get; }
        /// <summary>
        /// 配送结束时间
        /// </summary>
        [JsonProperty(PropertyName = "deliveryEndTime")]
        [Column("deliveryEndTime")]
        public string? DeliveryEndTime { set; get; }
        /// <summary>
        /// 配送状态：1已确认，2已配送，3已完成，4已取消
        /// </summary>
        [JsonProperty(PropertyName = "deliveryStatus")]
        [Ignore]
        public int DeliveryStatus { set; get; }
        /// <summary>
        /// 快递ID
        /// </summary>
        [JsonProperty(PropertyName = "expressNo")]
        [Ignore]
        public string? ExpressNo { set; get; }
        /// <summary>
        /// Lacks JsonProperty, so it is display-only and never serialized. Though typed as
        /// nullable, it never returns null, because concatenation always yields a string.
        /// </summary>
        public string? ReceiptTime
        {
            // Built on each read from the three stored delivery fields; there is no setter and no
            // cache.
            get
            {
                // Joins date, three spaces, start, a spaced dash and end. Null parts become empty
                // text, so date "D", start "S" and end "E" give "D   S — E", and all three null
                // still leave the spaces and the dash.
                return DeliveryDate + "   " + DeliveryStartTime + " — " + DeliveryEndTime;
            }
        }

        /// <summary>
        /// 打印状态(0-未打印、1-已打印)
        /// </summary>
        [JsonProperty(PropertyName = "printStatus")]
        [Column("printStatus")]
        public OrderPrintStatus PrintStatus { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        [JsonProperty(PropertyName = "printTimes")]
        [Column("printTimes")]
        public int PrintTimes { get; set; }


        #region 以备将来扩充数据
        /// <summary>
        /// 扩展字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string? Ext1 { set; get; }
        /// <summary>
        /// 扩展字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string? Ext2 { set; get; }
        /// <summary>
        /// 扩展字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string? Ext3 { set; get; }
        #endregion
    }
}
