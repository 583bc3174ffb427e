/*
 * Holds one aggregated order in two forms: as JSON through Newtonsoft.Json and as a row in a local
 * SQLite table. Each property carries a JSON name and, where stored, a column name that can differ
 * from it; for example, "noOrg" in JSON is "orgTradeNo" in the table. Because the class opts in,
 * only properties with JsonProperty are serialized, so PayTypeStr and ReceiptTime are display-only
 * while ReceiptAddress and PostWayDes are written out. Properties marked Ignore, such as the item,
 * payment, promotion and member collections, travel in JSON but get no column. The class also
 * serves as its own equality comparer, matching orders by Id alone.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{

    /// <summary>
    /// 聚合订单
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class GroupbyOrder : BaseEntity, IEqualityComparer<GroupbyOrder>
    {
        #region 本地数据库所需字段

        /// <summary>
        /// 交易单号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo"), Column("tradeNo")]
        public string TradeNo { get; set; } = string.Empty;

        /// <summary>
        /// 营业员编码
        /// </summary>
        [JsonProperty(PropertyName = "salesCode"), Column("salesCode")]
        public string SalesCode { get; set; } = string.Empty;

        /// <summary>
        /// 营业员名
        /// </summary>
        [JsonProperty(PropertyName = "salesName"), Column("salesName")]
        public string SalesName { get; set; } = string.Empty;

        /// <summary>
        /// 点单就餐桌台号
        /// </summary>
        [JsonProperty(PropertyName = "tableNo"), Column("tableNo")]
        public string TableNo { get; set; } = string.Empty;

        /// <summary>
        /// 台名称
        /// </summary>
        [JsonProperty(PropertyName = "tableName"), Column("tableName")]
        public string TableName { get; set; } = string.Empty;

        /// <summary>
        /// 人数
        /// </summary>
        [JsonProperty(PropertyName = "people"), Column("people")]
        public int People { get; set; } = 1;

        /// <summary>
        /// 销售日期
        /// </summary>
        [JsonProperty(PropertyName = "saleDate"), Column("saleDate")]
        public string SaleDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// 完成时间
        /// </summary>
        [JsonProperty(PropertyName = "finishDate"), Column("finishDate")]
        public string FinishDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// Backing store for PostWayDes. It starts empty and only the PostWayDes setter changes it,
        /// so it does not follow later changes to PostWay by itself.
        /// </summary>
        private string _postWay = "";

        /// <summary>
        /// 原始订单号
        /// </summary>
        [JsonProperty(PropertyName = "noOrg"), Column("orgTradeNo")]
        public string OrgTradeNo { get; set; } = string.Empty;

        /// <summary>
        /// 用户会员积分（使用后）
        /// </summary>
        [JsonProperty(PropertyName = "memberAftJifen"), Column("aftPoint")]
        public decimal AftPoint { get; set; } = 0.00m;

        /// <summary>
        /// 用户会员储值卡金额（使用后）
        /// </summary>
        [JsonProperty(PropertyName = "aftAmount"), Column("aftAmount")]
        public decimal AftAmount { get; set; } = 0.00m;

        /// <summary>
        /// 用户会员储值卡支付金额
        /// </summary>
        [JsonProperty(PropertyName = "cardPaidAmount"), Ignore]
        public decimal CardPaidAmount { get; set; } = 0.00m;

        /// <summary>
        /// 配送费
        /// </summary>
        [JsonProperty(PropertyName = "deliverFee"), Column("deliverFee")]
        public decimal DeliverFee { get; set; } = 0.00m;
        #endregion

        /// <summary>
        /// 租户主键
        /// </summary>
        [JsonProperty(PropertyName = "tenantId"), Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 订单类型，NORMAL-正常订单，BACK-退货订单
        /// </summary>
        [JsonProperty(PropertyName = "orderType"), Ignore]
        public string? OrderType { get; set; }

        /// <summary>
        /// 门店主键
        /// </summary>
        [JsonProperty(PropertyName = "storeId"), Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [JsonProperty(PropertyName = "storeNo"), Column("storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName"), Column("storeName")]
        public string StoreName { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        [JsonProperty(PropertyName = "orderNo"), Column("orderNo")]
        public string OrderNo { get; set; }

        /// <summary>
        /// 订单支付时间，格式 "yyyy-MM-dd HH:mm:ss"
        /// </summary>
        [JsonProperty(PropertyName = "payDate"), Column("payDate")]
        public string PayDate { get; set; }

        /// <summary>
        /// 配送日期、时间
        /// </summary>
        [JsonProperty(PropertyName = "deliveryTime"), Column("deliveryTime")]
        public string DeliveryTime { get; set; }

        /// <summary>
        /// 支付类型，1现金，2储值卡，3银行卡，4支付宝，5微信，7代金券
        /// </summary>
        [JsonProperty(PropertyName = "payType"), Column("payType")]
        public string PayType { get; set; }

        /// <summary>
        /// 支付类型，1现金，2储值卡，3银行卡，4支付宝，5微信，7代金券
        /// </summary>
        public string PayTypeStr
        {
            // Maps the payment type code to display text. The property has no JsonProperty
            // attribute, so under opt-in serialization it never appears in JSON output.
            get
            {
                // Prefixing "0" turns a single-digit code into the two-character case labels: "1"
                // becomes "01" and reads 人民币. A null or empty PayType gives just "0", which
                // matches no case and falls to 未知, so only the code "0" itself reaches the "00"
                // case. Multi-digit codes such as "10" become "010" and also land on 未知.
                string payType = "0" + PayType;
                // Starts empty, but every branch of the switch overwrites it, so the empty value
                // is never what gets returned.
                string payTypeStr = string.Empty;
                // Matching is exact and case-sensitive on the prefixed text, so a code with
                // spaces, such as " 1", becomes "0 1" and goes to the default.
                switch (payType)
                {
                    // Code "0" is shown as online payment, a value that the list in the PayType
                    // comment does not include.
                    case "00":
                        payTypeStr = "在线支付";
                        break;
                    // Code 1, listed as cash, is shown as 人民币 rather than a word for cash.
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
                    // Code 7, vouchers. There is no case for 6, so "06" falls to the default like
                    // any other unlisted code.
                    case "07":
                        payTypeStr = "代金券";
                        break;
                    // Catches null, empty, unlisted and multi-digit codes, as traced above.
                    default:
                        payTypeStr = "未知";
                        break;
                }
                // The text is recomputed on every read, so it always reflects the PayType value at
                // that moment.
                return payTypeStr;
            }
        }

        /// <summary>
        /// 收货人姓名
        /// </summary>
        [JsonProperty(PropertyName = "receiveName"), Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 收货人手机号
        /// </summary>
        [JsonProperty(PropertyName = "receiveMobile"), Column("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// 收货人电话号码
        /// </summary>
        [JsonProperty(PropertyName = "telphone"), Column("telphone")]
        public string Telphone { get; set; }

        /// <summary>
        /// 收货省份
        /// </summary>
        [JsonProperty(PropertyName = "province"), Column("province")]
        public string Province { get; set; }

        /// <summary>
        /// 收货城市
        /// </summary>
        [JsonProperty(PropertyName = "city"), Column("city")]
        public string City { get; set; }

        /// <summary>
        /// 收货区域
        /// </summary>
        [JsonProperty(PropertyName = "region"), Column("region")]
        public string Region { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        [JsonProperty(PropertyName = "address"), Column("address")]
        public string Address { get; set; }

        /// <summary>
        /// 收件地址
        /// </summary>
        [JsonProperty(PropertyName = "receiptAddress")]
        public string ReceiptAddress
        {
            // Joins the four address parts with no separator. It has JsonProperty, so it is
            // written into JSON. It has no setter, so Newtonsoft.Json skips it when reading JSON,
            // and the value always comes from the four parts.
            get
            {
                // C# string concatenation treats null as empty, so missing parts simply drop out.
                // Province "P", City null, Region "R" and Address "A" give "PRA", and all four
                // null give an empty string.
                return Province + City + Region + Address;
            }
        }

        /// <summary>
        /// 提货码
        /// </summary>
        [JsonProperty(PropertyName = "deliveryCode"), Column("deliveryCode")]
        public string DeliveryCode { get; set; }

        /// <summary>
        /// 收银员编号
        /// </summary>
        [JsonProperty(PropertyName = "workerNo"), Column("workerNo")]
        public string WorkerNo { get; set; }

        /// <summary>
        /// 收银员名字
        /// </summary>
        [JsonProperty(PropertyName = "workName"), Column("workerName")]
        public string WorkerName { get; set; }

        /// <summary>
        /// 设备编号
        /// </summary>
        [JsonProperty(PropertyName = "posNo"), Column("posNo")]
        public string PosNo { get; set; }

        /// <summary>
        /// 销售设备名称
        /// </summary>
        [JsonProperty(PropertyName = "deviceName"), Column("deviceName")]
        public string DeviceName { get; set; }

        /// <summary>
        /// macAddress
        /// </summary>
        [JsonProperty(PropertyName = "deviceMac"), Column("macAddress")]
        public string MacAddress { get; set; }

        /// <summary>
        /// 销售设备IP
        /// </summary>
        [JsonProperty(PropertyName = "deviceIp"), Column("ipAddress")]
        public string IpAddress { get; set; }

        /// <summary>
        /// 交班记录ID
        /// </summary>
        [JsonProperty(PropertyName = "shiftId"), Column("shiftId")]
        public string ShiftId { get; set; }

        /// <summary>
        /// 班次编号
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo"), Column("shiftNo")]
        public string ShiftNo { get; set; }

        /// <summary>
        /// 班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName"), Column("shiftName")]
        public string ShiftName { get; set; }

        /// <summary>
        /// 星期几，1 代表周一，7 代表周日
        /// </summary>
        [JsonProperty(PropertyName = "weeker"), Column("weeker")]
        public string Weeker { get; set; }

        /// <summary>
        /// 销售当天的天气情况（根据系统设置决定）
        /// </summary>
        [JsonProperty(PropertyName = "weather"), Column("weather")]
        public string Weather { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        [JsonProperty(PropertyName = "totalQuantity"), Column("totalQuantity")]
        public decimal TotalQuantity { get; set; }

        /// <summary>
        /// 商品信息集合
        /// </summary>
        [JsonProperty(PropertyName = "items"), Ignore]
        public List<OrderItem> Items { get; set; }

        /// <summary>
        /// 商品数量（店铺顾客购买的总商品数量）
        /// </summary>
        [JsonProperty(PropertyName = "itemCount"), Column("itemCount")]
        public int ItemCount { get; set; }

        /// <summary>
        /// 支付记录的数量
        /// </summary>
        [JsonProperty(PropertyName = "payCount"), Column("payCount")]
        public int PayCount { get; set; }

        /// <summary>
        /// 支付信息集合
        /// </summary>
        [JsonProperty(PropertyName = "pays"), Ignore]
        public List<OrderPay> Pays { get; set; }

        /// <summary>
        /// 销售金额
        /// </summary>
        [JsonProperty(PropertyName = "amount"), Column("amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// 折扣金额
        /// </summary>
        [JsonProperty(PropertyName = "discountAmount"), Column("discountAmount")]
        public decimal DiscountAmount { get; set; }

        /// <summary>
        /// 应收金额
        /// </summary>
        [JsonProperty(PropertyName = "receivableAmount"), Column("receivableAmount")]
        public decimal ReceivableAmount { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        [JsonProperty(PropertyName = "paidAmount"), Column("paidAmount")]
        public decimal PaidAmount { get; set; }

        /// <summary>
        /// 实收金额
        /// </summary>
        [JsonProperty(PropertyName = "receivedAmount"), Column("receivedAmount")]
        public decimal ReceivedAmount { get; set; }

        /// <summary>
        /// 抹零金额
        /// </summary>
        [JsonProperty(PropertyName = "malingAmount"), Column("malingAmount")]
        public decimal MalingAmount { get; set; }

        /// <summary>
        /// 找零金额
        /// </summary>
        [JsonProperty(PropertyName = "changeAmount"), Column("changeAmount")]
        public decimal ChangeAmount { get; set; }

        /// <summary>
        /// 开票金额
        /// </summary>
        [JsonProperty(PropertyName = "invoicedAmount"), Column("invoicedAmount")]
        public decimal InvoicedAmount { get; set; }

        /// <summary>
        /// 超支金额
        /// </summary>
        [JsonProperty(PropertyName = "overAmount"), Column("overAmount")]
        public decimal OverAmount { get; set; }

        /// <summary>
        /// 单品折扣优惠集合
        /// </summary>
        [JsonProperty(PropertyName = "promotions"), Ignore]
        public List<PromotionOrder> Promotions { get; set; }

        /// <summary>
        /// 订单优惠集合
        /// </summary>
        [JsonProperty(PropertyName = "attendPromotions"), Ignore]
        public List<PromotionOrder> AttendPromotions { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        [JsonProperty(PropertyName = "discountRate"), Column("discountRate")]
        public decimal DiscountRate { get; set; }

        /// <summary>
        /// 发送方式
        /// </summary>
        [JsonProperty(PropertyName = "postWay"), Column("postWay")]
        public PostWay PostWay { get; set; }

        /// <summary>
        /// 发送方式
        /// </summary>
        [JsonProperty(PropertyName = "postWayDes")]
        public string PostWayDes
        {
            // Returns the text last stored by the setter, or an empty string if the setter has
            // never run on this instance.
            get { return _postWay; }
            set
            {
                // The assigned value is not used. The setter stores the text of the current
                // PostWay enum value instead, which is its name when that value is a defined
                // member. Changing PostWay afterwards leaves this text unchanged until the setter
                // is called again. When JSON containing "postWayDes" is read, the setter runs with
                // whatever PostWay holds at that point, which depends on whether "postWay" came
                // earlier in the input.
                _postWay = this.PostWay.ToString();
            }
        }

        /// <summary>
        /// 订单类型
        /// </summary>
        [JsonProperty(PropertyName = "orderSource"), Column("orderSource")]
        public OrderSource OrderSource { get; set; }


        /// <summary>
        /// 聚合订单状态
        /// </summary>
        [JsonProperty(PropertyName = "groupOrderStatus"), Ignore]
        public GroupbyOrderStatus GroupOrderStatus { get; set; }

        /// <summary>
        /// 订单结账状态
        /// </summary>
        [JsonProperty(PropertyName = "paymentStatus"), Column("paymentStatus")]
        public OrderPaymentStatus PaymentStatus { get; set; }

        /// <summary>
        /// 订单打印状态
        /// </summary>
        [JsonProperty(PropertyName = "printStatus"), Column("printStatus")]
        public OrderPrintStatus PrintStatus { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        [JsonProperty(PropertyName = "printTimes"), Column("printTimes")]
        public int PrintTimes { get; set; }

        /// <summary>
        /// 退货原因
        /// </summary>
        [JsonProperty(PropertyName = "backCause"), Column("refundCause")]
        public string RefundCause { get; set; }

        /// <summary>
        /// 会员信息
        /// </summary>
        [JsonProperty(PropertyName = "member"), Ignore]
        public Member? Member { get; set; }

        /// <summary>
        /// 是否会员，1是，0否
        /// </summary>
        [JsonProperty(PropertyName = "isMember"), Column("isMember")]
        public int IsMember { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>
        [JsonProperty(PropertyName = "memberNo"), Column("memberNo")]
        public string MemberNo { get; set; }

        /// <summary>
        /// 会员名称
        /// </summary>
        [JsonProperty(PropertyName = "memberName"), Column("memberName")]
        public string MemberName { get; set; }

        /// <summary>
        /// 会员手机号
        /// </summary>
        [JsonProperty(PropertyName = "memberMobileNo"), Column("memberMobileNo")]
        public string MemberMobileNo { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo"), Column("cardFaceNo")]
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 会员原始积分
        /// </summary>
        [JsonProperty(PropertyName = "memberPreJifen"), Column("prePoint")]
        public decimal PrePoint { get; set; }

        /// <summary>
        /// 新得积分，正积分增加积分，负积分减少积分
        /// </summary>
        [JsonProperty(PropertyName = "memberJifen"), Column("addPoint")]
        public decimal AddPoint { get; set; }

        /// <summary>
        /// 返还积分，正积分或者0.00
        /// </summary>
        [JsonProperty(PropertyName = "refundPoint"), Column("refundPoint")]
        public decimal RefundPoint { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "remark"), Column("remark")]
        public string Remark { get; set; }

        /// <summary>
        /// 配送日期
        /// </summary>
        [JsonProperty(PropertyName = "deliveryDate"), Column("deliveryDate")]
        public string DeliveryDate { get; set; }

        /// <summary>
        /// 配送开始时间
        /// </summary>
        [JsonProperty(PropertyName = "deliveryStartTime"), Column("deliveryStartTime")]
        public string DeliveryStartTime { get; set; }

        /// <summary>
        /// 配送时间
        /// </summary>
        [JsonProperty(PropertyName = "deliveryEndTime"), Column("deliveryEndTime")]
        public string DeliveryEndTime { get; set; }

        /// <summary>
        /// 收件时间
        /// </summary>
        public string ReceiptTime
        {
            // Builds a display string for the delivery window from three stored parts. It has no
            // JsonProperty, so it is not serialized, and it is recomputed on every read.
            get
            {
                // Three spaces separate the date from the start time, and an em dash with a space
                // on each side joins the start and end. With date "D", start "S" and end "E", the
                // result is "D   S — E". Null parts become empty, so with all three null the
                // result is "    — ", made only of the separators.
                return DeliveryDate + "   " + DeliveryStartTime + " — " + DeliveryEndTime;
            }
        }

        /// <summary>
        /// 扩展字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1"), Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 扩展字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2"), Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3"), Column("ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// Two orders count as equal when their Id values are equal, whatever their other fields
        /// hold. This pairs with GetHashCode below, which also uses only Id, so an instance can be
        /// passed as the comparer to LINQ Distinct or a HashSet to drop repeated orders. The
        /// instance used as the comparer contributes none of its own state.
        /// </summary>
        public bool Equals(GroupbyOrder? x, GroupbyOrder? y)
        {
            // Compares through Id's own Equals, so the result follows the equality rule of
            // whatever type Id has in the base entity.
            return x.Id.Equals(y.Id);
        }

        /// <summary>
        /// Hashes by Id so that orders judged equal by Equals always produce the same hash code, as
        /// hash-based collections require before they call Equals.
        /// </summary>
        public int GetHashCode(GroupbyOrder obj)
        {
            // A null order hashes to 0 instead of throwing, so null entries can pass through
            // hash-based collections using this comparer.
            if (obj == null)
            {
                return 0;
            }

            // Boxing Id as object lets the default comparer hash it whatever its type. If Id is
            // null, the default comparer returns 0, the same value as a null order.
            return EqualityComparer<object>.Default.GetHashCode(obj.Id);
        }
    }
}
