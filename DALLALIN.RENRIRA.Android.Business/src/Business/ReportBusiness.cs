using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using SQLite;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 报表统计业务 - 单例
    /// </summary>
    public class ReportBusiness : BaseBusiness
    {
        #region Singleton
        /// <summary>
        /// Double-checked locking makes sure only one instance is ever created, even when several
        /// threads first read Instance together.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Set once, inside the lock in the Instance getter, and never reset or replaced
        /// afterwards, so every caller then works with this same object. The report methods keep
        /// their filters, SQL builders and argument lists in locals, so concurrent calls on the
        /// shared instance do not pass state to each other through fields.
        /// </summary>
        private static ReportBusiness _instance = null;

        /// <summary>
        /// 请求单例实例
        /// </summary>
        public static ReportBusiness Instance
        {
            get
            {
                // The unlocked check lets every read after the first return the existing object
                // without taking the lock at all.
                if (_instance is null)
                {
                    lock (_lock)
                    {
                        // Checked again while holding the lock because another thread may have
                        // created the instance while this one waited for the lock. Without this
                        // second test, two threads arriving together could each construct one.
                        if (_instance is null)
                        {
                            _instance = new ReportBusiness();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        #region 销售流水

        /// <summary>
        /// 查询销售流水
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="beginTime"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public Task<Tuple<List<OrderObject>, int, SaleFlowSummaryData>> QuerySaleFlow(int pageIndex, int pageSize,
            DateTime beginTime, DateTime endDate, string keyword,
            string postWay, string orderStatus,
            string orderSource, string cashierNo)
        {
            // Each query runs on a thread-pool task, so callers on the UI thread are not blocked
            // while the SQL runs.
            return Task.Run(async () =>
            {
                // Holds the tuple handed back to the caller: the page of orders, the count across
                // all pages and the summary row. The try and the catch both assign it, so the task
                // ends with a tuple in either case rather than faulting.
                Tuple<List<OrderObject>, int, SaleFlowSummaryData> result = null;
                // Every step sits inside this try, including the filter normalisation and the
                // three queries. A null keyword, a failed enum parse or a database error therefore
                // all end in the catch below.
                try
                {
                    // An empty, non-numeric or negative filter value becomes null, so it adds no
                    // condition. A value of "-1" is the usual way to mean all.
                    if (string.IsNullOrEmpty(postWay) || postWay.ToInt(-1) < 0)
                    {
                        postWay = null;
                    }

                    // orderStatus is cleared by the same rule as postWay. For example "4" survives
                    // and later adds orderStatus = 4. A value of "-1", an empty string, or text
                    // that ToInt maps to a negative number becomes null and adds no condition.
                    if (string.IsNullOrEmpty(orderStatus) || orderStatus.ToInt(-1) < 0)
                    {
                        orderStatus = null;
                    }

                    if (string.IsNullOrEmpty(orderSource) || orderSource.ToInt(-1) < 0)
                    {
                        orderSource = null;
                    }

                    // Both bounds are formatted as zero-padded text and pasted into the SQL inside
                    // quotes, so the range test compares strings. It selects the right rows only
                    // when finishDate is stored in the same text layout. The test uses >= and <=,
                    // so orders finishing exactly at either bound are included.
                    string datetime1 = beginTime.ToString("yyyy-MM-dd HH:mm:ss");
                    string datetime2 = endDate.ToString("yyyy-MM-dd HH:mm:ss");
                    // keyword must not be null, because Trim runs before any check. A null keyword
                    // throws and ends in the catch below.
                    string keywordString = keyword.Trim();
                    // where carries the filter conditions and the ORDER BY. The page, count and
                    // summary queries are all built from this one string, so a condition added
                    // here narrows all three at once.
                    var where = new System.Text.StringBuilder();
                    // Bound values are collected in placeholder order. Each bound filter writes @n
                    // with n equal to args.Count before it adds its value. For example, if only
                    // cashierNo and the keyword are given, the SQL has @0 for the cashier and @1
                    // for the keyword, and args holds them in that order.
                    var args = new List<object>();
                    where.Append($"where finishDate >= '{datetime1}' and finishDate <= '{datetime2}'");

                    if (!string.IsNullOrEmpty(postWay))
                    {
                        // By this point the value is a non-negative integer string, which
                        // Enum.Parse accepts even when it names no defined member. The number is
                        // then written straight into the SQL.
                        int num = (int)Enum.Parse(typeof(PostWay), postWay);
                        where.Append(string.Format(" and postWay = {0}", num));
                    }
                    if (!string.IsNullOrEmpty(orderStatus))
                    {
                        // orderStatus has already passed the non-negative number check, so the
                        // parse sees a digit string. The parsed value is written into the SQL as a
                        // literal integer rather than bound.
                        int num = (int)Enum.Parse(typeof(global::DALLALIN.RENRIRA.Android.Model.OrderStatus), orderStatus);
                        where.Append(string.Format(" and orderStatus = {0}", num));
                    }
                    if (!string.IsNullOrEmpty(orderSource))
                    {
                        int num = (int)Enum.Parse(typeof(global::DALLALIN.RENRIRA.Android.Model.OrderSource), orderSource);
                        where.Append(string.Format(" and orderSource = {0}", num));
                    }
                    // The cashier number is bound and compared with =, so it must match workerNo
                    // exactly. Unlike the keyword, it allows no partial match.
                    if (!string.IsNullOrEmpty(cashierNo))
                    {
                        // 收银员
                        where.Append(string.Format(" and workerNo = @{0}", args.Count));
                        args.Add(cashierNo);
                    }
                    // The keyword is tested after trimming, so a keyword made only of spaces adds
                    // no condition.
                    if (!string.IsNullOrEmpty(keywordString))
                    {
                        // 查询订单编号
                        where.Append(string.Format(" and (tradeNo like '%' || @{0} || '%' or memberMobileNo like '%' || @{0} || '%')", args.Count));
                        // Only one value is added even though the condition names the placeholder
                        // twice. Both references carry the same @n number and so read the same
                        // keyword.
                        args.Add(keywordString);
                    }

                    where.Append(" order by finishDate desc");

                    // pageIndex is 1-based. For example, pageIndex 3 and pageSize 20 give LIMIT
                    // 40,20, which is rows 41 to 60.
                    string orderListSql = $"SELECT * FROM pos_order {where} LIMIT {(pageIndex - 1) * pageSize},{pageSize}";
                    // The count reuses where, ORDER BY included, which has no effect on a single
                    // COUNT row. No LIMIT is added, so the count covers every page. For example,
                    // 45 matching orders with pageSize 20 give a total of 45, from which a caller
                    // gets 3 pages.
                    string countSql = $"SELECT COUNT(*) FROM pos_order {where}";
                    // The aliases amount, discountAmount and receivableAmount match the
                    // SaleFlowSummaryData property names, and that match is how the summary row
                    // gets filled. Renaming either side breaks the mapping.
                    string summarySql = $"SELECT sum(amount) amount, sum(discountAmount) discountAmount,sum(receivableAmount) receivableAmount FROM pos_order {where}";

                    int total = 0;
                    SaleFlowSummaryData summaryRow = null;

                    // The page, the count and the summary run one after another. Each gets its own
                    // array built from args by ToArray, so all three see identical bound values.
                    List<OrderObject> orderList = await Query<OrderObject>(orderListSql, args.ToArray());
                    total = await ExecuteScalar<int>(countSql, args.ToArray());
                    // The SUM columns come back NULL when no rows match. That row is mapped into
                    // SaleFlowSummaryData with its decimal defaults.
                    summaryRow = (await Query<SaleFlowSummaryData>(summarySql, args.ToArray())).FirstOrDefault();

                    // The tuple order is: page rows, then the count across all pages, then the
                    // summary row.
                    result = Tuple.Create(orderList, total, summaryRow);
                }
                catch (Exception exp)
                {
                    LogUtil.Error(exp, "查询销售流水异常");
                    // Callers recognise failure by the null list and null summary with a total of
                    // 0. No exception reaches them, and the error shows only in the log.
                    result = Tuple.Create((List<OrderObject>)null, 0, (SaleFlowSummaryData)null);
                }
                return result;
            });
          
        }

        /// <summary>
        /// This holds the totals for the current filter across all pages, not only the current
        /// page.
        /// </summary>
        public class SaleFlowSummaryData
        {
            /// <summary>
            /// Each property is summed over every order matching the filter. The lower-case names
            /// follow the SQL aliases so the row can be mapped onto them.
            /// </summary>
            public decimal amount { get; set; }
            public decimal discountAmount { get; set; }
            public decimal receivableAmount { get; set; }
        }

        /// <summary>
        /// This looks up the deposit order number linked to an order id. It returns the scalar
        /// default when no deposit order exists.
        /// </summary>
        public async Task<string> GetDepositNoByOrderId(string orderId)
        {
            // The query starts from deposit orders and keeps only those whose linked order has the
            // given id. If several deposit orders point at the same order, the query yields
            // several rows, and no ordering is given among them.
            string sql = @"select do.orderNo from pos_deposit_order as do
                                left join pos_order as o on o.id = do.orderId where o.id=@0";
            // The order id is bound as @0, the only placeholder in this SQL.
            return await ExecuteScalar<string>(sql, orderId);
        }
        

        #endregion

        #region 商品销售


        /// <summary>
        /// Receives the single row of the item-level summary query in QueryProductSale. Each
        /// property name equals one of that query's sum aliases, so a column renamed in the SQL
        /// must also be renamed here.
        /// </summary>
        public class SaleProductSaleSummaryData
        {
            public decimal salePrice { get; set; }
            public decimal discountPrice { get; set; }
            public decimal quantity { get; set; }
            public decimal totalAmount { get; set; }
            public decimal totalReceivableAmount { get; set; }
            public decimal totalDiscountAmount { get; set; }
        }

        /// <summary>
        /// Returns three values. The first is the page of item rows converted to a DataTable. The
        /// second is the summary row over every matching item. The third is the page count from
        /// TotalPages of the paged query, not a row count.
        /// </summary>
        public Task<Tuple<DataTable, SaleProductSaleSummaryData, int>> QueryProductSale(QueryProductSaleParam p, int pageIndex, int pageSize)
        {
            return Task.Run(async () =>
            {
                Tuple<DataTable, SaleProductSaleSummaryData, int> result = null;
                try
                {
                    string beginDate = p.startTime.ToString("yyyy-MM-dd HH:mm:ss");
                    string endDate = p.endTime.ToString("yyyy-MM-dd HH:mm:ss");
                    // Stays empty unless a known category is chosen. An empty value later skips
                    // the IN condition entirely, so no category filter is applied.
                    string categoryIds = "";
                    // A blank id or "0" means all categories and adds no category condition.
                    if (!p.categoryId.IsNullOrWhiteSpace() && p.categoryId != "0")
                    {
                        // The selected category expands to every cached category whose Path
                        // contains its id, which includes the category itself when its own path
                        // lists it. If the id is not in the cache, no category condition is added.
                        var cat = BusinessDataCache.Cache.Catgories.Find(t => t.Id == p.categoryId);
                        if (cat != null)
                        {
                            string categoryId = cat.Id;
                            var ids = new List<string>();
                            BusinessDataCache.Cache.Catgories?.ForEach(x =>
                            {
                                if (x.Path.Contains(categoryId))
                                {
                                    // Ids are wrapped in quotes and joined into an IN list written
                                    // directly into the SQL, not bound as parameters. For example,
                                    // ids 12 and 15 give "'12','15'".
                                    ids.Add("'" + x.Id + "'");
                                }
                            });
                            categoryIds = string.Join(",", ids.ToArray());
                        }
                    }
                    // Each filter is copied to a local. Every non-empty one adds one condition
                    // below, and empty or null ones add nothing.
                    string brandId = p.brandId;
                    string supplierId = p.supplierId;
                    string productNo = p.productNo;
                    string subNo = p.subNo;
                    string productName = p.productName;
                    string saleType = p.saleType;
                    // PromotionType.None means no promotion filter and is checked further down.
                    PromotionType promotionType = p.promotionType;
                    string workerNo = p.workerNo;
                    string saleNo = p.saleNo;
                    string tradeNo = p.tradeNo;
                    string memberInfo = p.memberInfo;

                    // The row query reads item columns plus order and promotion columns through
                    // two left joins. Aliases such as proDiscountRate must match properties of
                    // ReportProductSaleData, which the conversion loop reads by name. An item
                    // joined to several promotion rows first appears several times, and the group
                    // by oi.id added later returns one row per item.
                    string queryCondition = "SELECT  oi.`id`, oi.`tenantId`, oi.`orderId`, oi.`tradeNo`\r\n                                            , oi.`orderNo`, oi.`productId`, oi.`productName`, oi.`shortName`, oi.`specId`\r\n\t                                        , oi.`specName`, oi.`quantity`, oi.`rquantity`, oi.`ramount`, oi.`salePrice`\r\n\t                                        , oi.`price`, oi.`bargainReason`, oi.`discountPrice`, oi.`vipPrice`, oi.`otherPrice`\r\n\t                                        , oi.`minPrice`, oi.`purPrice`, oi.`giftQuantity`, oi.`giftAmount`, oi.`giftReason`\r\n\t                                        , oi.`flavorAmount`, oi.`flavorDiscountAmount`, oi.`flavorReceivableAmount`, oi.`flavorNames`, oi.`amount`\r\n\t                                        , oi.`totalAmount`, oi.`discountAmount`, oi.`receivableAmount`, oi.`totalDiscountAmount`, oi.`totalReceivableAmount`\r\n\t                                        , oi.`discountRate`, oi.`totalDiscountRate`, oi.`saleDate`, oi.`finishDate`, oi.`remark`\r\n\t                                        , oi.`itemSource`, oi.`posNo`,  oi.`parentId`, oi.`scheme`\r\n\t                                        , oi.`rowType`, oi.`suitId`, oi.`suitQuantity`, oi.`suitAddPrice`, oi.`suitAmount`\r\n\t                                        , oi.`productType`, oi.`barCode`, oi.`subNo`, oi.`batchNo`, oi.`productUnitId`\r\n\t                                        , oi.`productUnitName`, oi.`categoryId`, oi.`categoryName`, oi.`brandId`, oi.`brandName`\r\n\t                                        , oi.`weightFlag`, oi.`weightWay`, oi.`pointFlag`, oi.`pointValue`, oi.`stockFlag`\r\n\t                                        , oi.`batchStockFlag`, oi.`purchaseTax`, oi.`saleTax`, oi.`supplierId`, oi.`supplierName`\r\n\t                                        , oi.`managerType`, oi.`salesCode`, oi.`salesName`, oi.`promotionInfo`\r\n\t                                        , o.orderSource, o.isMember, o.memberName, o.memberMobileNo\r\n\t                                        , o.cardFaceNo, o.memberNo, o.workerNo, o.workerName, o.refundCause\r\n\t                                        , o.orgTradeNo, ip.onlineFlag, ip.promotionType, ip.discountRate AS proDiscountRate, ip.enabled\r\n                                        FROM pos_order_item oi\r\n\t                                    LEFT JOIN pos_order_item_promotion ip ON oi.id = ip.itemId\r\n\t                                    LEFT JOIN pos_order o ON oi.orderId = o.id";

                    // The summary uses the same two joins as the row query, so the shared
                    // conditions, which refer to the ip and o aliases, are valid in both
                    // statements. Its aliases match the SaleProductSaleSummaryData properties.
                    string summarySql = @"SELECT sum(oi.salePrice) salePrice,sum(oi.discountPrice)discountPrice,sum(oi.quantity)quantity,sum(oi.totalAmount)totalAmount, sum(oi.totalReceivableAmount)totalReceivableAmount, sum(oi.totalDiscountAmount)totalDiscountAmount FROM pos_order_item oi
                                        LEFT JOIN pos_order_item_promotion ip ON oi.id = ip.itemId
                                        LEFT JOIN pos_order o ON oi.orderId = o.id ";

                    var where = new System.Text.StringBuilder();
                    // Placeholders count from @0 here because the dates are written into the text
                    // rather than bound.
                    var args = new List<object>();
                    where.Append(string.Format(" where  oi.finishDate >= '{0}' AND oi.finishDate <= '{1}' ", beginDate, endDate));

                    // The quoted id list built above is pasted into the IN clause as it is.
                    if (!string.IsNullOrEmpty(categoryIds))
                    {
                        where.Append(string.Format(" And oi.categoryId in ({0}) ", categoryIds));
                    }
                    if (!string.IsNullOrEmpty(brandId))
                    {
                        where.Append(string.Format(" And oi.brandId = @{0} ", args.Count));
                        args.Add(brandId);
                    }
                    if (!string.IsNullOrEmpty(supplierId))
                    {
                        where.Append(string.Format(" And oi.supplierId = @{0} ", args.Count));
                        args.Add(supplierId);
                    }
                    // productNo is matched as a substring of the item's barcode.
                    if (!string.IsNullOrEmpty(productNo))
                    {
                        where.Append(string.Format(" And oi.barCode like '%' || @{0} || '%'", args.Count));
                        args.Add(productNo);
                    }
                    if (!string.IsNullOrEmpty(subNo))
                    {
                        where.Append(string.Format(" And oi.subNo like '%' || @{0} || '%' ", args.Count));
                        args.Add(subNo);
                    }
                    if (!string.IsNullOrEmpty(productName))
                    {
                        where.Append(string.Format(" And oi.productName like '%' || @{0} || '%' ", args.Count));
                        args.Add(productName);
                    }
                    // This tests a column of the joined order row. An item whose order row is
                    // absent has NULL there and never matches.
                    if (!string.IsNullOrEmpty(workerNo))
                    {
                        where.Append(string.Format(" And o.workerNo = @{0} ", args.Count));
                        args.Add(workerNo);
                    }
                    // saleNo is compared exactly with the item's salesCode.
                    if (!string.IsNullOrEmpty(saleNo))
                    {
                        where.Append(string.Format(" And oi.salesCode = @{0} ", args.Count));
                        args.Add(saleNo);
                    }
                    if (!string.IsNullOrEmpty(tradeNo))
                    {
                        where.Append(string.Format(" And oi.tradeNo like '%' || @{0} || '%' ", args.Count));
                        args.Add(tradeNo);
                    }
                    // Only the three literal labels "销售", "退货" and "赠送" are recognised. Any other
                    // non-empty text adds no condition.
                    if (!string.IsNullOrEmpty(saleType))
                    {
                        // A sale here needs a positive quantity and either no promotion row or a
                        // promotion type other than 0. A gift is promotion type 0, and a return is
                        // any negative quantity. The zeros are passed as format arguments, so they
                        // are literals in the SQL.
                        if (saleType.Equals("销售"))
                        {
                            where.Append(string.Format(" And oi.quantity > {0} And (ip.promotionType IS NULL OR ip.promotionType <> {1})", 0, 0));

                        }
                        else if (saleType.Equals("退货"))
                        {
                            where.Append(string.Format(" And oi.quantity < {0} ", 0));
                        }
                        else if (saleType.Equals("赠送"))
                        {
                            where.Append(string.Format(" And ip.promotionType = {0} ", 0));
                        }
                    }
                    // An explicit promotion type adds its own equality test on top of any saleType
                    // condition, and rows must satisfy both.
                    if (promotionType != PromotionType.None)
                    {
                        where.Append(string.Format(" And ip.promotionType = {0} ", (int)promotionType));
                    }
                    // One bound value is compared exactly with the member's mobile number, name
                    // and member number. The same @n is used three times.
                    if (!string.IsNullOrEmpty(memberInfo))
                    {
                        where.Append(string.Format(" And (o.memberMobileNo = @{0} or o.memberName = @{0} or o.memberNo = @{0}) ", args.Count));
                        args.Add(memberInfo);
                    }
                    where.Append(string.Format(" And oi.rowType <> {0} ", Convert.ToInt32(OrderRowType.Member)));

                    // The summary takes the conditions before the group-by and order-by are
                    // appended, so it sums every matching item row, not just one page.
                    summarySql += where.ToString();

                    where.Append(" group by oi.id ");
                    where.Append(" order by oi.finishDate DESC ");

                    // The row query receives the conditions followed by the group by and the order
                    // by, newest finish date first.
                    queryCondition += where.ToString();

                    //获取数据
                    DataPage<ReportProductSaleData> reslutmpdata = await GetDb().Page<ReportProductSaleData>(pageIndex, pageSize, queryCondition, args.ToArray());

                    // The summary runs with the same argument values as the page. This lines up
                    // because both statements received the same where text with the same
                    // placeholder numbers.
                    List<SaleProductSaleSummaryData> summaryRow = await GetDb().QueryAsync<SaleProductSaleSummaryData>(summarySql, args.ToArray());
                    // A null page, or a page with a null item list, produces a tuple of nulls and
                    // 0 rather than an exception.
                    if (reslutmpdata != null)
                    {
                        var datas = reslutmpdata.Items;
                        if (datas != null)
                        {
                            // The list is typed dynamic so anonymous rows can be collected and
                            // then serialised by property name.
                            var transList = new List<dynamic>();
                            datas.ForEach(x =>
                            {
                                string promotionInfo = x.promotionInfo;
                                // The promotion discount rate is carried as text from ToString, so
                                // its DataTable column holds strings rather than numbers.
                                string proDiscountRate = x.proDiscountRate.ToString();

                                decimal quantity = x.quantity;
                                // Rows are classified in the order gift, then sale, then return. A
                                // row whose promotion type is gift is shown as gift even when its
                                // quantity is negative. A quantity of exactly 0 counts as a sale.
                                string satleType = ""; //赠送>销售>退货

                                if (x.promotionType == PromotionType.赠送)
                                {
                                    satleType = "赠送";
                                }
                                else
                                {
                                    if (quantity >= 0)
                                    {
                                        satleType = "销售";
                                    }
                                    else
                                    {
                                        satleType = "退货";
                                    }
                                }

                                // Several columns are fixed rather than read from the item:
                                // batchNo, cardNo and printCount are always empty strings, and
                                // storeNo and storeName come from BusinessConsts. Null member,
                                // worker, sales, original trade and refund values become empty
                                // strings, so those columns hold text rather than nulls.
                                var trans = new
                                {
                                    tradeNo = x.tradeNo, // 销售单号
                                    finishDate = x.finishDate, // 销售日期
                                    saleType = satleType, // 销售类型
                                    barCode = x.barCode, // 商品编号
                                    productName = x.productName, // 商品名称
                                    subNo = x.subNo, // 商品助记码
                                    productUnitName = x.productUnitName, // 商品单位
                                    specName = x.specName, // 商品规格
                                    price = x.salePrice, //售价
                                    discountPrice = x.discountPrice, // 折扣价
                                    quantity = quantity, // 销售数量
                                    totalAmount = x.totalAmount, // 小计
                                    totalReceivableAmount = x.totalReceivableAmount, // 应收金额
                                    discountMoney = x.totalDiscountAmount, // 优惠金额
                                    promotionInfo = promotionInfo, // 优惠信息
                                    proDiscountRate = proDiscountRate, // 折扣
                                    batchNo = "", // 批次
                                    memberNo = x.memberNo ?? "", // 会员编号
                                    memberName = x.memberName ?? "", // 会员姓名
                                    memberMobileNo = x.memberMobileNo ?? "", // 会员电话
                                    cardNo = "", // 卡号
                                    storeNo = BusinessConsts.StoreNo, // 仓库编号
                                    storeName = BusinessConsts.StoreName, // 仓库名称
                                    workerName = x.workerName ?? "", // 收银员
                                    saleName = x.salesName ?? "", // 营业员
                                    srcTradeNo = x.orgTradeNo ?? "", // 原单
                                    remark = x.refundCause ?? "", // 备注
                                    printCount = ""
                                };
                                transList.Add(trans);
                            });
                            // The anonymous rows go through a JSON round trip to become a
                            // DataTable, whose column names are the property names above. Renaming
                            // a property renames the column that callers read.
                            result = Tuple.Create(JsonConvert.DeserializeObject<DataTable>(JsonConvert.SerializeObject(transList)),
                                              (summaryRow != null ? summaryRow.FirstOrDefault() : null),
                                              (int)reslutmpdata.TotalPages);
                        }
                        else
                        {
                            result = Tuple.Create((DataTable)null, (SaleProductSaleSummaryData)null, 0);
                        }
                    }
                    else
                    {
                        result = Tuple.Create((DataTable)null, (SaleProductSaleSummaryData)null, 0);
                    }

                }
                catch (Exception ex)
                {
                    // Unlike the sale flow query, failures here are rethrown as a MessageException
                    // that carries the original message.
                    LogUtil.Error(ex, "查询商品销售汇总数据异常");
                    throw new MessageException("查询商品销售汇总数据异常:" + ex.Message);
                }
                return result;
            });
        }
        #endregion


        #region 营业流水
        /// <summary>
        /// 查询营业汇总
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Task<Tuple<decimal, int>> QueryBusinessDaySummary(QueryBusinessDayParam p)
        {
            // Returns the received total and the order count of all matching orders as one pair.
            // There is no paging.
            return Task.Run(async () =>
            {
                try
                {
                    var sqlbuilder = new System.Text.StringBuilder();
                    // The two dates are bound as @0 and @1, so args already holds two values and
                    // the first optional filter becomes @2. The other business-day queries below
                    // start their argument lists the same way.
                    var args = new List<object> { p.beginTime.ToDateTimeString(), p.endTime.ToDateTimeString() };
                    // Orders with status 3 are always excluded, even when an explicit status
                    // filter is added below.
                    sqlbuilder.Append("select sum(receivedAmount) as receivedAmount, count(1) as orderCount from pos_order where finishDate >= @0 and finishDate <= @1  and orderStatus != 3 ");

                    // A missing or negative value means no filter. Note that the test is > -1,
                    // unlike the < 0 test in QuerySaleFlow, though both treat the same values
                    // alike.
                    if (p.postWay.ToInt(-1) > -1)
                    {
                        // The parse sees a digit string here, because ToInt(-1) already returned a
                        // non-negative number. The enum's integer value is written into the SQL as
                        // a literal.
                        var tempStr = (int)Enum.Parse(typeof(PostWay), p.postWay);
                        sqlbuilder.Append(string.Format(" and postWay = {0}", tempStr));
                    }
                    // An explicit orderStatus of 3 is combined with the fixed orderStatus != 3, so
                    // no order can match, and the count comes back 0.
                    if (p.orderStatus.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(global::DALLALIN.RENRIRA.Android.Model.OrderStatus), p.orderStatus);
                        sqlbuilder.Append(string.Format(" and orderStatus = {0}", tempStr));
                    }
                    if (p.orderSource.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(global::DALLALIN.RENRIRA.Android.Model.OrderSource), p.orderSource);
                        sqlbuilder.Append(string.Format(" and orderSource = {0}", tempStr));
                    }
                    // With two dates already bound, a cashier filter is @2, and a trade number
                    // after it becomes @3.
                    if (!string.IsNullOrEmpty(p.cashier))
                    {
                        // 收银员
                        sqlbuilder.Append(string.Format(" and workerNo = @{0}", args.Count));
                        args.Add(p.cashier);
                    }
                    // Unlike the sale flow keyword, only the trade number is searched here, as a
                    // substring.
                    if (!string.IsNullOrEmpty(p.tradeNo))
                    {
                        // 查询订单编号
                        sqlbuilder.Append(string.Format(" and (tradeNo like '%' || @{0} || '%')", args.Count));
                        args.Add(p.tradeNo);
                    }
                    // The value tuple is filled by column position, with receivedAmount first and
                    // orderCount second.
                    var dataList = await Query<(decimal, int)>(sqlbuilder.ToString(), args.ToArray());

                    // The ?. makes result a nullable tuple, which is null only when dataList
                    // itself is null. An empty list gives the default (0, 0), which is non-null
                    // and passes the check below.
                    var result = dataList?.FirstOrDefault();

                    decimal firstParam = default(decimal);
                    int secondParam = 0;
                    if (result != null)
                    {
                        // The received total is rounded to 2 decimals. If no row is returned, both
                        // values stay 0.
                        firstParam = OrderUtils.ToRound(result.Value.Item1.ToDecimal(), 2);
                        secondParam = result.Value.Item2.ToInt();
                    }

                    return Tuple.Create(firstParam, secondParam);
                }
                catch (Exception exp)
                {
                    // The log label is the same text the sale flow query uses. The exception is
                    // then rethrown, so the awaited task faults.
                    LogUtil.Error(exp, "查询销售流水异常");
                    throw;
                }
            });
        }

        /// <summary>
        /// 查询营业汇总 - 商品分类汇总
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Task<Tuple<List<BusinessDayReportCategoryItem>, BusinessDayReportSum>> QueryBusinessDayCateogrySummary(int pageIndex, int pageSize, QueryBusinessDayParam p)
        {
            // Returns one page of category rows, each with its share of this page's receivable
            // total, plus the page's quantity and amount totals.
            return Task.Run(async () =>
            {
                try
                {
                    var sqlbuilder = new System.Text.StringBuilder();
                    var args = new List<object> { p.beginTime.ToDateTimeString(), p.endTime.ToDateTimeString() };

                    // Items on orders with status 3 and items with rowType 3 are left out. The
                    // inner join drops items whose order row is missing, and CategoryName comes
                    // from one of the items in each category group. The alias
                    // TotalReceivableAmonut is spelled to match the property that the sums below
                    // read.
                    sqlbuilder.Append(@"select p.CategoryName, sum(p.quantity) as Quantity, sum(p.totalReceivableAmount) as TotalReceivableAmonut
                                from pos_order_item p
                                inner join pos_order o on p.orderId = o.id
                                where o.finishDate >= @0 and o.finishDate <= @1  and o.orderStatus != 3 and p.rowType != 3");

                    if (p.postWay.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(PostWay), p.postWay);
                        sqlbuilder.Append(string.Format(" and o.postWay = {0}", tempStr));
                    }
                    if (p.orderStatus.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(global::DALLALIN.RENRIRA.Android.Model.OrderStatus), p.orderStatus);
                        sqlbuilder.Append(string.Format(" and o.orderStatus = {0}", tempStr));
                    }
                    if (p.orderSource.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(global::DALLALIN.RENRIRA.Android.Model.OrderSource), p.orderSource);
                        sqlbuilder.Append(string.Format(" and o.orderSource = {0}", tempStr));
                    }
                    if (!string.IsNullOrEmpty(p.cashier))
                    {
                        // 收银员
                        sqlbuilder.Append(string.Format(" and o.workerNo = @{0}", args.Count));
                        args.Add(p.cashier);
                    }
                    if (!string.IsNullOrEmpty(p.tradeNo))
                    {
                        // 查询订单编号
                        sqlbuilder.Append(string.Format(" and (o.tradeNo like '%' || @{0} || '%')", args.Count));
                        args.Add(p.tradeNo);
                    }

                    // Grouping is by category id, so items with no category id fall into one group
                    // together.
                    sqlbuilder.Append(" group by p.categoryId");

                    // Paging is applied after grouping, so a page holds up to pageSize categories:
                    // pageIndex 2 with pageSize 10 gives LIMIT 10,10. No ORDER BY is given, so the
                    // order of categories across pages follows SQLite's grouping output.
                    sqlbuilder.Append($" LIMIT {(pageIndex - 1) * pageSize},{pageSize}");

                    var dataList = await Query<BusinessDayReportCategoryItem>(
                        sqlbuilder.ToString(),
                        args.ToArray());
                    decimal count = 0M;
                    decimal total = 0M;
                    if (dataList != null)
                    {
                        // Rates are shares of the total on the current page only, because the list
                        // is already paged. For example, 25 out of a page total of 200 gives
                        // "12.5%". When the page total is 0, Rate is left unset.
                        decimal total1 = dataList.Sum(x => x.TotalReceivableAmonut);
                        dataList.ForEach(x =>
                        {
                            if (total1 != 0)
                            {
                                // Each share is rounded to 2 decimals before formatting, so a
                                // category holding one third of the page total shows 33.33%.
                                x.Rate = string.Format("{0}%", OrderUtils.ToRound(x.TotalReceivableAmonut / total1 * 100, 2));
                            }
                        });
                        // Count and total also cover only this page's categories.
                        count = dataList.Sum(x => x.Quantity);
                        total = OrderUtils.ToRound(dataList.Sum(x => x.TotalReceivableAmonut), 2);
                    }
                    // If the query returned null, the null list is passed on with Count and Total
                    // both 0.
                    return Tuple.Create(dataList, new BusinessDayReportSum() { Count = count, Total = total });
                }
                catch (Exception exp)
                {
                    LogUtil.Error(exp, "查询销售商品分类汇总异常");
                    throw;
                }
            });
        }

        /// <summary>
        /// 查询营业汇总 - 支付统计
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Task<Tuple<List<BusinessDayReportPayItem>, BusinessDayReportSum>> QueryBusinessDayPaySummary(int pageIndex, int pageSize, QueryBusinessDayParam p)
        {
            // Builds one row per pay mode: order pays are grouped in SQL, then card recharge pays
            // and times recharge pays are folded in. After that, each mode's share of the combined
            // amount is computed.
            return Task.Run(async () =>
            {
                // The lists start empty. orderPaySummary in particular must exist before the merge
                // loops add to it.
                List<BusinessDayReportPayItem> orderPaySummary = new List<BusinessDayReportPayItem>();
                List<OrderPay> orderPay = new List<OrderPay>();
                List<CardRechargeOrderPay> cardRechargeOrderPay = new List<CardRechargeOrderPay>();
                List<MemberTimesRechargeOrderPay> memberTimesRechargeOrderPay = new List<MemberTimesRechargeOrderPay>();
                try
                {
                    var sqlbuilder = new System.Text.StringBuilder();
                    var args = new List<object> { p.beginTime.ToDateTimeString(), p.endTime.ToDateTimeString() };

                    var cardSql = new System.Text.StringBuilder();
                    var memberSql = new System.Text.StringBuilder();

                    // Order pays are grouped by pay mode number. paidAmount is the mode's total,
                    // and count(1), aliased orderNo, is its number of pay rows, which becomes
                    // TotalCount.
                    sqlbuilder.Append(@"select p.name, p.no, sum(p.paidAmount) as paidAmount, count(1) as orderNo from pos_order_pay p inner join pos_order o on p.orderId = o.id 
                                where o.finishDate >= @0 and o.finishDate <= @1 and o.orderStatus != 3 ");
                    // Card recharge pays are joined to their recharge order by trade number and
                    // kept only when rechargeStatus is 1, and the date range is on the pay row's
                    // finishDate. These rows are not grouped, so each one is merged separately
                    // below.
                    cardSql.Append(@"select p.name name,p.no no, p.paidAmount, p.orderNo from pos_card_recharge_order_pay p inner join pos_card_recharge_order o on o.tradeno=p.tradeno where o.rechargeStatus=1 and p.finishDate >= @0 and p.finishDate <= @1 ");
                    // Times recharge pays are read from the pay table alone, with no join and no
                    // status condition, only the date range.
                    memberSql.Append("select name, no, paidAmount, orderNo from pos_member_times_recharge_order_pay where finishDate >= @0 and finishDate <= @1 ");

                    if (p.postWay.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(PostWay), p.postWay);
                        sqlbuilder.Append(string.Format(" and o.postWay = {0}", tempStr));
                    }
                    if (p.orderStatus.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(global::DALLALIN.RENRIRA.Android.Model.OrderStatus), p.orderStatus);
                        sqlbuilder.Append(string.Format(" and o.orderStatus = {0}", tempStr));
                    }
                    if (p.orderSource.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(global::DALLALIN.RENRIRA.Android.Model.OrderSource), p.orderSource);
                        sqlbuilder.Append(string.Format(" and o.orderSource = {0}", tempStr));
                    }

                    if (!string.IsNullOrEmpty(p.cashier))
                    {
                        // 收银员
                        sqlbuilder.Append(string.Format(" and o.workerNo = @{0}", args.Count));
                        args.Add(p.cashier);
                    }

                    if (!string.IsNullOrEmpty(p.tradeNo))
                    {
                        // 查询订单编号
                        sqlbuilder.Append(string.Format(" and (o.tradeNo like '%' || @{0} || '%')", args.Count));
                        args.Add(p.tradeNo);
                    }

                    // The brackets quote the column name no.
                    sqlbuilder.Append(" group by [no]");

                    // Only the order-pay query is paged. The recharge rows merged below are added
                    // on every page, so a later page can still gain rows for pay modes that appear
                    // only in recharges.
                    sqlbuilder.Append($" LIMIT {(pageIndex - 1) * pageSize},{pageSize}");

                    orderPay = await Query<OrderPay>(
                        sqlbuilder.ToString(),
                        args.ToArray());

                    // The card recharge and times recharge pays are filtered by date only.
                    // Cashier, trade number and the other order filters do not apply to them, and
                    // they are not paged.
                    cardRechargeOrderPay = await Query<CardRechargeOrderPay>(cardSql.ToString(), p.beginTime.ToDateTimeString(), p.endTime.ToDateTimeString());
                    memberTimesRechargeOrderPay = await Query<MemberTimesRechargeOrderPay>(memberSql.ToString(), p.beginTime.ToDateTimeString(), p.endTime.ToDateTimeString());


                    if (orderPay != null)
                    {
                        foreach (var order in orderPay)
                        {
                            // Rate stays empty text until the shares are computed at the end.
                            orderPaySummary.Add(new BusinessDayReportPayItem()
                            {
                                No = order.No,
                                Name = order.Name,
                                PaidAmount = order.PaidAmount,
                                Rate = "",
                                TotalCount = order.OrderNo
                            });
                        }
                    }
                    if (cardRechargeOrderPay != null)
                    {
                        foreach (var card in cardRechargeOrderPay)
                        {
                            // A recharge pay with the same No as an order pay is added into that
                            // row. For example, cash order pays of 300 and cash card recharges of
                            // 100 give one cash row of 400. Pay modes seen only in recharges are
                            // added as new rows.
                            var samePayItem = orderPaySummary.Find(t => t.No == card.No);
                            if (samePayItem != null)
                            {
                                samePayItem.PaidAmount += card.PaidAmount;
                                samePayItem.TotalCount += card.OrderNo;
                            }
                            else
                            {
                                orderPaySummary.Add(new BusinessDayReportPayItem()
                                {
                                    No = card.No,
                                    Name = card.Name,
                                    PaidAmount = card.PaidAmount,
                                    Rate = "",
                                    TotalCount = card.OrderNo
                                });
                            }
                        }
                    }
                    if (memberTimesRechargeOrderPay != null)
                    {
                        foreach (var member in memberTimesRechargeOrderPay)
                        {
                            // Times recharge pays merge after card recharges, so they can also add
                            // into a row that a card recharge created.
                            var stuff = orderPaySummary.Find(t => t.No == member.No);
                            if (stuff != null)
                            {
                                stuff.PaidAmount += member.PaidAmount;
                                stuff.TotalCount += member.OrderNo;
                            }
                            else
                            {
                                orderPaySummary.Add(new BusinessDayReportPayItem()
                                {
                                    No = member.No,
                                    Name = member.Name,
                                    PaidAmount = member.PaidAmount,
                                    Rate = "",
                                    TotalCount = member.OrderNo
                                });
                            }
                        }
                    }

                    decimal count = 0M;
                    decimal total = 0M;
                    if (orderPaySummary != null)
                    {
                        // The rate's denominator is summed before the rounding at 672. Each rate
                        // then divides a rounded amount by that unrounded total.
                        decimal total1 = orderPaySummary.Sum(x => x.PaidAmount);
                        orderPaySummary.ForEach(x =>
                        {
                            // Amounts are rounded in place, so the returned rows carry 2-decimal
                            // amounts, and the total below sums these rounded values.
                            x.PaidAmount = OrderUtils.ToRound(x.PaidAmount, 2);
                            if (total1 != 0)
                            {
                                // For example, modes totalling 400 and 600 give 40% and 60%.
                                x.Rate = string.Format("{0}%", OrderUtils.ToRound(x.PaidAmount / total1 * 100, 2));
                            }
                        });
                        // Count adds order pay counts and recharge row counts together.
                        count = orderPaySummary.Sum(x => x.TotalCount);
                        total = OrderUtils.ToRound(orderPaySummary.Sum(x => x.PaidAmount), 2);
                    }
                    return Tuple.Create(orderPaySummary, new BusinessDayReportSum() { Count = count, Total = total });
                }
                catch (Exception exp)
                {
                    LogUtil.Error(exp, "支付统计异常");
                    throw;
                }
            });
        }

        /// <summary>
        /// 查询营业汇总 - 优惠统计
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Task<Tuple<List<BusinessDayReportDiscountItem>, BusinessDayReportSum>> QueryBusinessDayPromotionSummary(int pageIndex, int pageSize, QueryBusinessDayParam p)
        {
            // Groups the promotion rows of matching orders by promotion type and returns each
            // type's share of the discount amount, plus totals for the page.
            return Task.Run(async () =>
            {
                List<BusinessDayReportDiscountItem> dataList = new List<BusinessDayReportDiscountItem>();
                try
                {
                    var sqlbuilder = new System.Text.StringBuilder();
                    var args = new List<object> { p.beginTime.ToDateTimeString(), p.endTime.ToDateTimeString() };

                    // Promotion type 50 is excluded by comparison with the text '50'. count(1)
                    // counts promotion rows under the alias tempTotalCount, so an order with two
                    // promotions of one type counts twice.
                    sqlbuilder.Append(@"select p.promotionType, count(1) as tempTotalCount, sum(p.discountAmount) as discountAmount from pos_order_item_promotion p inner join pos_order o on p.orderId = o.id 
                                where o.finishDate >= @0 and o.finishDate <= @1 and o.orderStatus != 3 and p.promotionType != '50' ");

                    if (p.postWay.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(PostWay), p.postWay);
                        sqlbuilder.Append(string.Format(" and o.postWay = {0}", tempStr));
                    }
                    if (p.orderStatus.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(global::DALLALIN.RENRIRA.Android.Model.OrderStatus), p.orderStatus);
                        sqlbuilder.Append(string.Format(" and o.orderStatus = {0}", tempStr));
                    }
                    if (p.orderSource.ToInt(-1) > -1)
                    {
                        var tempStr = (int)Enum.Parse(typeof(global::DALLALIN.RENRIRA.Android.Model.OrderSource), p.orderSource);
                        sqlbuilder.Append(string.Format(" and o.orderSource = {0}", tempStr));
                    }                   

                    if (!string.IsNullOrEmpty(p.cashier))
                    {
                        // 收银员
                        sqlbuilder.Append(string.Format(" and o.workerNo = @{0}", args.Count));
                        args.Add(p.cashier);
                    }

                    if (!string.IsNullOrEmpty(p.tradeNo))
                    {
                        // 查询订单编号
                        sqlbuilder.Append(string.Format(" and (o.tradeNo like '%' || @{0} || '%')", args.Count));
                        args.Add(p.tradeNo);
                    }

                    sqlbuilder.Append(" group by p.promotionType");
                    // Paging is applied after grouping, so each page holds up to pageSize
                    // promotion types.
                    sqlbuilder.Append($" LIMIT {(pageIndex - 1) * pageSize},{pageSize}");

                    dataList = await Query<BusinessDayReportDiscountItem>(
                    sqlbuilder.ToString(),
                        args.ToArray());

                    if (dataList != null)
                    {
                        decimal discountAmountTotal = dataList.Sum(x => x.DiscountAmount);
                        dataList.ForEach(x =>
                        {
                            if (discountAmountTotal != 0)
                            {
                                // Shares are rounded to 2 decimals, so a discount of 30 out of 120
                                // shows 25%.
                                string rateString = string.Format("{0}%", OrderUtils.ToRound(x.DiscountAmount / discountAmountTotal * 100, 2));
                                x.Rate = rateString;
                            }
                        });
                    }

                    // Count and total cover only the promotion types on the current page.
                    decimal count = dataList.Sum(x => x.TotalCount);
                    decimal total = OrderUtils.ToRound(dataList.Sum(x => x.DiscountAmount), 2);
                    return Tuple.Create(dataList, new BusinessDayReportSum() { Count = count, Total = total });
                }
                catch (Exception exp)
                {
                    LogUtil.Error(exp, "统计优惠汇总异常");
                    throw;
                }
            });
        }
        #endregion

        #region 交班明细

        /// <summary>
        /// 查询交班票据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="workerNo"></param>
        /// <param name="ticketNo"></param>
        /// <returns></returns>
        public Task<Tuple<List<ShiftOverTicket>, int>> QueryShiftTickets(int pageIndex, 
            int pageSize, DateTime begin, DateTime end, string workerNo, string ticketNo)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string beginDate = begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string endDate = end.ToString("yyyy-MM-dd HH:mm:ss");
                    var sqlbuilder = new System.Text.StringBuilder();
                    var args = new List<object>();
                    // The count query joins pay rows without grouping, so it counts distinct
                    // ticket ids: one per ticket, as the list at 821 groups by ticket id.
                    string sqlCount = @"select COUNT(DISTINCT t.id) FROM[pos_shiftover_ticket] t 
                                   LEFT JOIN [pos_shiftover_ticket_pay] p on p.ticketId = t.id ";
                    // shiftAmount is the sum of a ticket's pay amounts. A ticket with no pay rows
                    // still appears, with a NULL sum.
                    sqlbuilder.Append( @"select sum(p.amount) as shiftAmount,t.id, t.tenantId,t.[no],t.storeId,t.storeNo,
                                   t.storeName, t.workId, t.workNo, t.workName, t.shiftId, t.shiftNo,
                                   t.shiftName, t.datetimeBegin, t.firstDealTime, t.endDealTime, t.datetimeShift, t.acceptWorkerNo, t.posNo,
                                   t.memo, t.imprest, t.shiftBlindFlag, t.handsMoney, t.diffMoney, t.deviceName,
                                   t.deviceMac, t.deviceIp, t.uploadStatus, t.uploadErrors, t.uploadCode, t.uploadMessage, t.uploadTime, t.serverId, t.ext1, t.ext2,
                                   t.ext3, t.createDate, t.createUser, t.modifyUser, t.modifyDate FROM[pos_shiftover_ticket] t 
                                   LEFT JOIN [pos_shiftover_ticket_pay] p on p.ticketId = t.id ");
                    // where is shared by the list and count queries. The date range is on
                    // datetimeShift, and both bounds are written in as quoted text.
                    var where = new System.Text.StringBuilder();
                    where.Append($" where t.datetimeShift >= '{beginDate}' and t.datetimeShift <= '{endDate}' ");

                    // The worker number is bound and compared exactly with workNo.
                    if (!string.IsNullOrEmpty(workerNo))
                    {
                        where.Append(string.Format(" and t.workNo = @{0} ", args.Count));
                        args.Add(workerNo);
                    }
                    // The ticket number is matched as a substring, and the backticks quote the
                    // column name no.
                    if (!string.IsNullOrEmpty(ticketNo))
                    {
                        where.Append(string.Format(" and t.`no` like '%' || @{0} || '%' ", args.Count));
                        args.Add(ticketNo);
                    }

                    // The conditions reach both statements before the list adds its grouping,
                    // order and limit, so the count covers every page.
                    sqlbuilder.Append(where.ToStr());
                    sqlCount += where.ToStr();

                    // Grouping by ticket id turns the joined pay rows back into one row per
                    // ticket, with the newest hand-over time first.
                    sqlbuilder.Append(" group by t.id order by t.datetimeShift desc");

                    sqlbuilder.Append($" LIMIT {(pageIndex - 1) * pageSize},{pageSize}");

                    var orderList = await Query<ShiftOverTicket>(sqlbuilder.ToString(), args.ToArray());
                    int count = await ExecuteScalar<int>(sqlCount, args.ToArray());

                    return new Tuple<List<ShiftOverTicket>, int>(orderList, count);
                }
                catch (Exception exp)
                {
                    LogUtil.Error(exp, "查询销售流水异常");
                    throw;
                }
            });

        }

        /// <summary>
        /// 查询交班详情
        /// </summary>
        /// <param name="ticketId"></param>
        /// <returns></returns>
        public Task<ShiftTicketReportDetail> QueryShiftTicketDetail(string ticketId, string shiftId)
        {
            return Task.Run(async () =>
            {
                // Null is returned when either id is blank. The ticket and its pay and cash rows
                // are keyed by ticketId, while every sales, product, discount and recharge query
                // below is keyed by shiftId.
                if (StringExtend.IsNullOrWhiteSpace(ticketId) || StringExtend.IsNullOrWhiteSpace(shiftId))
                {
                    return null;
                }

                // Every list is created empty first, so a list whose query is skipped or fails is
                // still non-null in the returned detail.
                ShiftTicketReportDetail detail = new ShiftTicketReportDetail();
                detail.shiftPayList = new List<ShiftOverTicketPay>();
                detail.orderPayList = new List<ShiftOverTicketPay>();
                detail.takeoutPayList = new List<ShiftOverTicketPay>();
                detail.cardPayList = new List<ShiftOverTicketPay>();
                detail.plusPayList = new List<ShiftOverTicketPay>();
                detail.giftCardSaleList = new List<ShiftOverTicketPay>();
                detail.smallChangeAmountList = new List<ShiftOverTicketPay>();

                var id = ticketId;

                try
                {
                    //获取票据对象
                    var querySql = "select * from pos_shiftover_ticket\r\n                                                    where id = @0 LIMIT 1";

                    detail.shift = await FirstOrDefault<ShiftOverTicket>(querySql, id);

                    //班次收款
                    var findCustomSQl = @"select * from pos_shiftover_ticket_pay
                                            where ticketId = @0";

                    // This raw list of the ticket's pay rows replaces the empty one. It feeds the
                    // business-type filters and is itself replaced by one merged row per pay mode
                    // near the end.
                    detail.shiftPayList = await Query<ShiftOverTicketPay>(findCustomSQl, id);

                    //班次金额统计
                    var findCashDetailSql = "select * from pos_shiftover_ticket_cash\r\n                                                    where ticketId = @0 LIMIT 1 ";

                    detail.cashDetail = await FirstOrDefault<ShiftOverTicketCash>(findCashDetailSql, id);


                    //计时收费
                    var timeSql = @"select p.[no] as payModeNo, p.name as payModeName, sum(p.paidAmount) as amount, count(1) as quantity 
                                        from pos_member_times_recharge_order_pay p 
                                        left join pos_member_times_recharge_order r on p.orderId = r.id
                                        where r.payStatus in (1, 2) and r.rechargeStatus = '1' and r.shiftId = @0 group by p.[no] ";

                    //查询商品分类和商品
                    var productSql = @"
SELECT oi.productId,r.id,oi.displayName, oi.salePrice as price, SUM(oi.quantity) AS quantity, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
from pos_order_item oi left join pos_order r on oi.orderId = r.id where shiftId = @0 AND oi.id not in (
select oi2.id from pos_order_item oi1 
inner join pos_order_item oi2 on oi1.id = oi2.parentId
left join pos_order r1 on oi1.orderId = r1.id
where oi1.productType in (2,8) and  r1.shiftId = @0 and r1.shiftId = @0
)  group by oi.productId, oi.specId";

                    //查询订单优惠
                    var discountSql = @"SELECT ip.promotionType as type, count(distinct o.Id) as quantity, sum(ip.discountAmount) as amount from pos_order_item_promotion ip 
                                          left join pos_order o on o.id = ip.orderId where o.shiftId = @0 group by ip.promotionType;";

                    // Filled from categorySql further down, then merged by top-level category into
                    // detail.productCategoryList.
                    List<Dictionary<string, object>> productCategoryList = new List<Dictionary<string, object>>();

                    // Items are grouped by the category table's id. Items whose category has no
                    // row in pos_product_category form one group with a null name and path, and
                    // the merge below puts that group under the empty key.
                    var categorySql = @"SELECT pc.name, oi.categoryid, pc.path, sum(oi.quantity) as quantity, sum(oi.totalReceivableAmount) as amount from pos_order_item oi left join pos_product_category pc on oi.categoryId = pc.Id 
                                          left join pos_order o on o.id = oi.orderId where o.shiftId = @0 group by pc.id";

                    // The small-change total has to be computed after cashDetail is loaded at 880,
                    // because it stores its amount on that object.
                    await SmallChangeAmountSum(detail, shiftId);

                    // Items with giftQuantity 0 on orders with status 4 count as sales, using
                    // receivable amount. Items with giftQuantity above 0 count as gifts at 912,
                    // using total amount instead.
                    var saleSQL = "SELECT count(distinct o.Id) as quantity, sum(oi.totalReceivableAmount) as amount from pos_order o left join pos_order_item oi on o.id = oi.orderId where oi.giftQuantity = 0 and o.orderStatus = 4 and shiftId = @0";

                    var promotionSQL = "SELECT count(distinct o.Id) as quantity, sum(oi.totalAmount) as amount from pos_order o left join pos_order_item oi on o.id = oi.orderId where oi.giftQuantity > 0 and o.orderStatus = 4 and shiftId = @0";

                    // Returns are counted per order from pos_order alone, using receivableAmount
                    // on orders with status 2.
                    var refundSQL = "SELECT count(o.Id) as quantity, sum(o.receivableAmount) as amount from pos_order o where o.orderStatus = 2 and shiftId = @0";

                    // Reads the shift's times recharges with payStatus 1 or 2 and rechargeStatus
                    // '1', grouped by pay mode. The aliases payModeNo, payModeName, amount and
                    // quantity are chosen to fill ShiftOverTicketPay.
                    detail.timeRechargeList = await Query<ShiftOverTicketPay>(timeSql, shiftId);


                    // The tuple fields are filled from the result columns in the order of
                    // productSql's SELECT list. Changing the column order there changes which
                    // value lands in each dictionary key.
                    var productList = await Query<(string productId, string id, string displayName, decimal price, decimal quantity, decimal totalReceivableAmount)>(productSql, shiftId);
                    // productSql leaves out items whose parent item in the shift has productType 2
                    // or 8, so those child rows are represented only by their parent. Rows are
                    // grouped by product and spec, and price is taken from one item in each group.
                    detail.saleProductList = productList.Select(t => new Dictionary<string, object>()
                    {
                        {"productId", t.productId },
                        {"id", t.id },
                        {"displayName", t.displayName },
                        {"price", t.price },
                        {"quantity", t.quantity },
                        {"totalReceivableAmount", t.totalReceivableAmount }
                    }).ToList();

                    // Amount is read as a string here, unlike the decimal amounts in the other
                    // shift queries. It is passed on to the dictionary unchanged.
                    var discountList = await Query<(string type, int quantity, string amount)>(discountSql, shiftId);
                    detail.orderDiscountList = discountList.Select(t => new Dictionary<string, object>()
                    {
                        {"type", t.type },
                        {"quantity", t.quantity },
                        {"amount", t.amount }
                    }).ToList();

                    // The tuple fields follow categorySql's select order: name, categoryid, path,
                    // quantity, amount.
                    var categoryList = await Query<(string name, string categoryid, string path, decimal quantity, decimal amount)>(categorySql, shiftId);
                    productCategoryList = categoryList.Select(t => new Dictionary<string, object>()
                    {
                        {"name", t.name },
                        {"categoryid", t.categoryid },
                        {"path", t.path },
                        {"quantity", t.quantity },
                        {"amount", t.amount }
                    }).ToList();


                    // Each of these aggregate queries has no GROUP BY and returns one row. The ?.
                    // gives null only when the list itself is null.
                    var sale = (await Query<(int quantity, decimal amount)>(saleSQL, shiftId))?.FirstOrDefault();
                    var promotion = (await Query<(int quantity, decimal amount)>(promotionSQL, shiftId))?.FirstOrDefault();
                    var refund = (await Query<(int quantity, decimal amount)>(refundSQL, shiftId))?.FirstOrDefault();


                    //合并分类
                    var categoryMap = new Dictionary<string, Dictionary<string, object>>();
                    // Receives the merged category dictionaries that end up in
                    // detail.productCategoryList.
                    var categoryGruopList = new List<Dictionary<string, object>>();

                    //自定义类先行，销售为主
                    var allCategory = BusinessDataCache.Cache.Catgories;

                    // When the category cache is null, nothing is merged.
                    // detail.productCategoryList then becomes an empty list instead of the raw
                    // per-category rows.
                    if (productCategoryList != null && allCategory != null)
                    {
                        foreach (var item in productCategoryList)
                        {
                            // The first comma-separated segment of the category path is used as
                            // the grouping key. Sales from every sub-category are rolled up under
                            // the category that segment names. For example, paths "A,B" and "A,C"
                            // both add into key "A".
                            var path = (item["path"]?.ToString() ?? string.Empty).Split(',')[0];

                            if (categoryMap.ContainsKey(path))
                            {
                                var exsit = categoryMap[path];

                                // The name lookup scans the whole cache, and if several cached
                                // categories share the Id, the last one wins.
                                allCategory.ForEach(t =>
                                {
                                    if (t.Id == path)
                                    {
                                        // The display name is overwritten with the cached category
                                        // whose Id equals the key. If no cached category matches,
                                        // the row keeps the name that came from its own
                                        // sub-category.
                                        exsit["name"] = t.Name;
                                    }
                                });

                                // Quantities and amounts are added onto the stored dictionary. For
                                // example, 3 and then 2 for the same key give 5.
                                var tempQuantity = exsit["quantity"].ToDecimal();
                                tempQuantity += item["quantity"].ToDecimal();
                                exsit["quantity"] = tempQuantity;

                                var tempAmount = exsit["amount"].ToDecimal();
                                tempAmount += item["amount"].ToDecimal();
                                exsit["amount"] = tempAmount;
                            }
                            else
                            {

                                // A new key takes the cached category name when one matches the
                                // key; otherwise it keeps the name of its own category.
                                allCategory.ForEach(t =>
                                {
                                    if (t.Id == path)
                                    {
                                        item["name"] = t.Name;
                                    }
                                });

                                // The first item seen for a key is stored itself. Later items for
                                // that key add their quantity and amount into it, so this
                                // dictionary ends up holding the totals.
                                categoryMap.Add(path, item);
                            }
                        }
                    }

                    if (categoryMap != null)
                    {
                        foreach (var item in categoryMap)
                        {
                            categoryGruopList.Add(item.Value);
                        }
                        detail.productCategoryList = categoryGruopList;
                    }

                    // Collects the sales, gift and return rows, in that fixed order.
                    var saleList = new List<Dictionary<string, object>>();

                    //获取销售统计
                    Dictionary<string, object> saleDic = new Dictionary<string, object>();
                    Dictionary<string, object> promotionDic = new Dictionary<string, object>();
                    Dictionary<string, object> refundDic = new Dictionary<string, object>();

                    // A sales, gift or return entry is added only when its order count is above 0.
                    // An empty shift therefore gives an empty saleStyleList, not zero rows.
                    if (sale.HasValue && sale.Value.quantity > 0)
                    {
                        saleDic["saleType"] = "商品销售";
                        saleDic["quantity"] = sale.Value.quantity;
                        saleDic["amount"] = sale.Value.amount;
                        saleList.Add(saleDic);
                    }

                    if (promotion.HasValue && promotion.Value.quantity > 0)
                    {
                        promotionDic["saleType"] = "商品赠送";
                        promotionDic["quantity"] = promotion.Value.quantity;
                        promotionDic["amount"] = promotion.Value.amount;
                        saleList.Add(promotionDic);
                    }

                    if (refund.HasValue && refund.Value.quantity > 0)
                    {
                        refundDic["saleType"] = "商品退货";
                        refundDic["quantity"] = refund.Value.quantity;
                        refundDic["amount"] = refund.Value.amount;
                        saleList.Add(refundDic);
                    }
                    detail.saleStyleList = saleList;

                    //统计
                    if (detail.shiftPayList != null && detail.shiftPayList.Count > 0)
                    {
                        // These filters run only when there are pay rows. Otherwise the empty
                        // lists created at 855-859 stay in place.
                        detail.orderPayList = detail.shiftPayList.FindAll(x => x.BusinessType == (int)BusinessType.Order);
                        // Rows of any other business type, SmallChangeDeposit included, go into
                        // none of these lists.
                        detail.takeoutPayList = detail.shiftPayList.FindAll(x => x.BusinessType == (int)BusinessType.TakerOut);
                        detail.cardPayList = detail.shiftPayList.FindAll(x => x.BusinessType == (int)BusinessType.TimesCard);
                        detail.plusPayList = detail.shiftPayList.FindAll(x => x.BusinessType == (int)BusinessType.Other);
                        detail.giftCardSaleList = detail.shiftPayList.FindAll(x => x.BusinessType == (int)BusinessType.GiftCardSale);

                    }


                    // Holds one copied row per pay mode, in the order each mode first appears.
                    var findWayPaysSql = new List<ShiftOverTicketPay>();

                    // With an empty pay list, this loop and the next add nothing, and shiftPayList
                    // ends as an empty list.
                    foreach (var pay in detail.shiftPayList)
                    {
                        // This collapses the shift pay rows into one row per PayModeNo. The first
                        // row seen for a mode is copied and kept as the template, so its name and
                        // business type carry over. Its quantity and amount are then recomputed
                        // below.
                        if (findWayPaysSql.FindIndex(x => x.PayModeNo.Equals(pay.PayModeNo)) < 0)
                        {
                            var payClone = new ShiftOverTicketPay();
                            // The object returned by CopyFrom is what gets stored and later
                            // edited. The sums below read the rows still held in
                            // detail.shiftPayList.
                            payClone = ObjectCopyUtil.CopyFrom(pay, payClone);
                            findWayPaysSql.Add(payClone);
                        }
                    }

                    foreach (var target in findWayPaysSql)
                    {
                        // The merged row's quantity leaves out small-change deposit rows, but the
                        // amount at 1073 sums every row with that pay mode. For example, a cash
                        // sale of 3 orders for 120 plus a small-change deposit of 2 entries for 5
                        // gives quantity 3 and amount 125.
                        target.Quantity = detail.shiftPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo)
                        && x.BusinessType != (int)BusinessType.SmallChangeDeposit).Sum(g => g.Quantity);

                        target.Amount = detail.shiftPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo)).Sum(g => g.Amount);
                    }
                    //重新装载支付方式
                    detail.shiftPayList = findWayPaysSql;

                    // Holds one template row per pay mode found among the order business rows.
                    // Each one is used to build a return row, a pay row and a combined row.
                    var trimOrderPay = new List<ShiftOverTicketPay>();

                    foreach (var pay in detail.orderPayList)
                    {
                        if (trimOrderPay.FindIndex(x => x.PayModeNo.Equals(pay.PayModeNo)) < 0)
                        {
                            // The rows are deep-cloned so that overwriting Quantity and Amount on
                            // target at 1106 leaves detail.orderPayList unchanged. The sums in
                            // this loop still read the original rows.
                            trimOrderPay.Add(pay.DeepCloneByEmit());
                        }
                    }

                    foreach (var target in trimOrderPay)
                    {
                        // Each target is cloned again for the return and pay rows, so all three
                        // lists hold separate objects. Writing to one of them never changes the
                        // others.
                        var subItem = target.DeepCloneByEmit();

                        // Order pay rows with a negative amount go to the return list, and rows
                        // with a positive amount go to the pay list at 1100. A row with amount 0
                        // lands in neither list but is still counted in the combined totals at
                        // 1106. Each mode always gets one entry in both lists, even when its sum
                        // is 0.
                        subItem.Quantity = detail.orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo) && x.Amount < 0).Sum(g => g.Quantity);

                        subItem.Amount = detail.orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo) && x.Amount < 0).Sum(g => g.Amount);

                        // ReturnPayList and PayList are only appended to in this method, never
                        // assigned, so a new ShiftTicketReportDetail must already hold them as
                        // lists.
                        detail.ReturnPayList.Add(subItem);

                        var item = target.DeepCloneByEmit();

                        item.Quantity = detail.orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo) && x.Amount > 0).Sum(g => g.Quantity);

                        item.Amount = detail.orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo) && x.Amount > 0).Sum(g => g.Amount);

                        detail.PayList.Add(item);

                        // The combined figures count every order row of the mode. For example, a
                        // cash sale of 100 and a return of -30 give a return row of -30, a pay row
                        // of 100 and a combined row of 70.
                        target.Quantity = detail.orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo)).Sum(g => g.Quantity);

                        target.Amount = detail.orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo)).Sum(g => g.Amount);
                    }

                    detail.OrderPayList_item = trimOrderPay;

                }
                catch (Exception ex)
                {
                    // Any failing step is logged and rethrown, and the partly filled detail is
                    // discarded with it.
                    LogUtil.Error(ex, "统计交班数据异常");
                    throw;
                }

                return detail;
            });
        }

        /// <summary>
        /// Loads the member small-change deposit figures for a shift into detail. It replaces
        /// smallChangeAmountList with the query result and, when that list has rows, copies the
        /// first row's Amount into cashDetail.
        /// </summary>
        private async Task<Tuple<bool, string>> SmallChangeAmountSum(ShiftTicketReportDetail detail, string shiftId)
        {
            // This label is used in both the log message and the returned error text.
            string tips = "会员零钱存入汇总";
            Tuple<bool, string> result = null;
            try
            {
                // The pay mode number and name are text literals selected alongside the sums, so
                // every returned row carries them.
                var changeAmountSql = "select '01' as payModeNo,";

                // Orders with status 2 or 4 in the shift whose smallChangeAmount is positive are
                // summed and counted. The query has no GROUP BY, so it returns one row even when
                // no order matches.
                changeAmountSql += @"'存入人民币' as payModeName, sum(smallChangeAmount) as amount, count(1) as quantity 
                                        from pos_order where orderStatus in (2, 4) and shiftId = @0 and orderSource = @1 and smallChangeAmount > 0";

                // Placeholder @1 is bound to 0, so only orders with orderSource 0 are summed. The
                // payModeNo and payModeName are fixed literals written into the SQL.
                detail.smallChangeAmountList = await Query<ShiftOverTicketPay>(changeAmountSql, shiftId, 0);
                if (detail.smallChangeAmountList != null && detail.smallChangeAmountList.Any())
                {
                    var amount = detail.smallChangeAmountList.FirstOrDefault().Amount;
                    // This writes into cashDetail, which was loaded at 880. Any exception here is
                    // logged and not rethrown, and the caller ignores the returned tuple. The
                    // result stays null when no exception occurs.
                    detail.cashDetail.SmallChangeAmount = amount;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }
            return result;
        }

        #endregion

        #region 商品销售汇总


        /// <summary>
        /// 分页查询商品销售汇总数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pagesize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<Tuple<List<ReportSaleSummaryProductData>, int, ReportSaleSummaryProductData>> QueryReportSaleSummaryProduct(int pageIndex, int pagesize, ReportSaleSummaryProductParam param)
        {
            // Pages the sale and return totals per product and spec, and returns one overall total
            // row covering all pages.
            return Task.Run(async () =>
            {
                try
                {
                    string beginDate = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string endDate = param.end.ToString("yyyy-MM-dd HH:mm:ss");
                    string categoryIds = "";
                    // Unlike the item sale query, a category id of "0" is not treated as all here;
                    // it is looked up in the cache like any other id.
                    if (!param.categoryId.IsNullOrWhiteSpace())
                    {
                        var cat = BusinessDataCache.Cache.Catgories.Find(t => t.Id == param.categoryId);
                        if (cat != null)
                        {
                            string categoryId = cat.Id;
                            var ids = new List<string>();
                            BusinessDataCache.Cache.Catgories?.ForEach(x =>
                            {
                                if (x.Path.Contains(categoryId))
                                {
                                    ids.Add("'" + x.Id + "'");
                                }
                            });
                            categoryIds = string.Join(",", ids.ToArray());
                        }
                    }
                    string brandId = param.brandId;
                    string supplierId = param.supplierId;
                    string productNo = param.productNo;
                    string subNo = param.subNo;
                    string productName = param.productName;

                    // The conditions begin with AND because they are appended after each union
                    // branch's own quantity test.
                    var where = new System.Text.StringBuilder();
                    // Each bound filter's @n appears twice in the final SQL, once per union
                    // branch, and refers to the same value both times. The summary statement
                    // repeats the branches and uses the same args.
                    var args = new List<object>();
                    where.Append(string.Format(" AND oi.finishDate >= '{0}' AND oi.finishDate <= '{1}' ", beginDate, endDate));

                    if (!string.IsNullOrEmpty(categoryIds))
                    {
                        where.Append(string.Format(" And oi.categoryId in ({0}) ", categoryIds));
                    }
                    if (!string.IsNullOrEmpty(brandId))
                    {
                        where.Append(string.Format(" And oi.brandId = @{0} ", args.Count));
                        args.Add(brandId);
                    }
                    if (!string.IsNullOrEmpty(supplierId))
                    {
                        where.Append(string.Format(" And oi.supplierId = @{0} ", args.Count));
                        args.Add(supplierId);
                    }
                    if (!string.IsNullOrEmpty(productNo))
                    {
                        where.Append(string.Format(" And oi.barCode like '%' || @{0} || '%'", args.Count));
                        args.Add(productNo);
                    }
                    if (!string.IsNullOrEmpty(subNo))
                    {
                        where.Append(string.Format(" And oi.subNo like '%' || @{0} || '%' ", args.Count));
                        args.Add(subNo);
                    }
                    if (!string.IsNullOrEmpty(productName))
                    {
                        where.Append(string.Format(" And oi.productName like '%' || @{0} || '%' ", args.Count));
                        args.Add(productName);
                    }
                    where.Append(string.Format(" And oi.rowType <> {0} ", Convert.ToInt32(OrderRowType.Member)));

                    // Each branch groups item rows by product and spec. The first branch takes
                    // sales with quantity >= 0 and fills the sale columns, and the second takes
                    // returns with quantity < 0 and fills the return columns. The other columns
                    // are 0 in each branch, so the outer SUM by product and spec gives one row
                    // carrying both. For example, 10 sold and 2 returned gives quantity 10 and
                    // returnQuantity -2.
                    string queryCondition = $@"
SELECT oi.id, oi.tenantId , oi.productId, oi.barCode
, oi.subNo, oi.productName, oi.specId , oi.specName, oi.categoryId, oi.categoryName
, oi.brandId, oi.brandName , oi.supplierId, oi.supplierName
, SUM(oi.quantity) AS quantity, SUM(returnQuantity) AS returnQuantity
, SUM(oi.rquantity) AS rquantity, SUM(oi.giftQuantity) AS giftQuantity
, SUM(oi.totalDiscountAmount) AS totalDiscountAmount, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
, SUM(oi.returnAmount) AS returnAmount, SUM(oi.ramount) AS ramount
, SUM(oi.giftAmount) AS giftAmount, SUM(oi.costAmount) AS costAmount
, SUM(oi.costgiftAmount) AS costgiftAmount , SUM(oi.totalAmount) AS baseTotalAmount
, oi.finishDate, oi.rowType
FROM (
    SELECT  oi.id, oi.tenantId
	    , oi.productId, oi.barCode, oi.subNo, oi.productName, oi.specId
	    , oi.specName, oi.categoryId, oi.categoryName, oi.brandId, oi.brandName
	    , oi.supplierId, oi.supplierName, oi.managerType, oi.purPrice
	    ,SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
        ,SUM(oi.quantity - oi.giftQuantity) AS quantity
	    , 0 AS returnQuantity
        , SUM(oi.rquantity) AS rquantity
        , SUM(oi.giftQuantity) AS giftQuantity
        , SUM(oi.totalAmount) AS totalAmount
        , 0 AS returnTotalAmount
	    ,SUM(oi.totalDiscountAmount) AS totalDiscountAmount
        , 0 AS returnTotalDiscountAmount
        , SUM(oi.totalReceivableAmount) AS totalReceivableAmount
        , 0 AS returnAmount
        , SUM(oi.ramount) AS ramount
	    ,SUM(oi.giftAmount) AS giftAmount
        , 0 AS returnGiftAmount
        , SUM(oi.quantity * oi.purPrice) AS costAmount
	    , oi.finishDate, oi.rowType AS rowType
    FROM pos_order_item oi
    WHERE oi.quantity >= 0 {where}
    GROUP BY oi.productId, oi.specId
    UNION All
        SELECT oi.id, oi.tenantId
	        , oi.productId, oi.barCode, oi.subNo, oi.productName, oi.specId
	        , oi.specName, oi.categoryId, oi.categoryName, oi.brandId, oi.brandName
	        , oi.supplierId, oi.supplierName, oi.managerType, oi.purPrice
	        , SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
            ,0 AS quantity
            ,SUM(oi.quantity) AS returnQuantity
	        ,SUM(oi.rquantity) AS rquantity
            ,SUM(oi.giftQuantity) AS giftQuantity
            ,0 AS totalAmount
            ,SUM(oi.totalAmount) AS returnTotalAmount
            , 0 AS totalDiscountAmount
	        ,SUM(oi.totalDiscountAmount) AS returnTotalDiscountAmount
            , 0 AS totalReceivableAmount
            ,SUM(oi.totalReceivableAmount) AS returnAmount
            ,SUM(oi.ramount) AS ramount
            , 0 AS giftAmount
	        ,SUM(oi.giftAmount) AS returnGiftAmount
            ,SUM(oi.quantity * oi.purPrice) AS costAmount
            , oi.finishDate
	        , oi.rowType AS rowType
        FROM pos_order_item oi
        WHERE oi.quantity < 0 {where}
        GROUP BY oi.productId, oi.specId 
) oi";

                    // The grand total repeats the same two branches without paging. Its totals are
                    // therefore for every matching product, not only the rows on the current page.
                    string querySqlSum = $@"SELECT
SUM(oi.quantity) AS quantity
, SUM(returnQuantity) AS returnQuantity
, SUM(oi.rquantity) AS rquantity
, SUM(oi.giftQuantity) AS giftQuantity
, SUM(oi.totalDiscountAmount) AS totalDiscountAmount
, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
, SUM(oi.returnAmount) AS returnAmount
, SUM(oi.ramount) AS ramount
, SUM(oi.giftAmount) AS giftAmount
, SUM(oi.costAmount) AS costAmount
, SUM(oi.costgiftAmount) AS costgiftAmount 
, SUM(oi.totalAmount) AS baseTotalAmount
FROM (
    SELECT
        SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
        ,SUM(oi.quantity - oi.giftQuantity) AS quantity
	    , 0 AS returnQuantity
        , SUM(oi.rquantity) AS rquantity
        , SUM(oi.giftQuantity) AS giftQuantity
        , SUM(oi.totalAmount) AS totalAmount
        , 0 AS returnTotalAmount
	    ,SUM(oi.totalDiscountAmount) AS totalDiscountAmount
        , 0 AS returnTotalDiscountAmount
        , SUM(oi.totalReceivableAmount) AS totalReceivableAmount
        , 0 AS returnAmount
        , SUM(oi.ramount) AS ramount
	    ,SUM(oi.giftAmount) AS giftAmount
        , 0 AS returnGiftAmount
        , SUM(oi.quantity * oi.purPrice) AS costAmount
    FROM pos_order_item oi
    WHERE oi.quantity >= 0 {where}
    GROUP BY oi.productId, oi.specId 
UNION All
    SELECT 
        SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
        ,0 AS quantity
        ,SUM(oi.quantity) AS returnQuantity
	    ,SUM(oi.rquantity) AS rquantity
        ,SUM(oi.giftQuantity) AS giftQuantity
        ,0 AS totalAmount
        ,SUM(oi.totalAmount) AS returnTotalAmount
        , 0 AS totalDiscountAmount
	    ,SUM(oi.totalDiscountAmount) AS returnTotalDiscountAmount
        , 0 AS totalReceivableAmount
        ,SUM(oi.totalReceivableAmount) AS returnAmount
        ,SUM(oi.ramount) AS ramount
        , 0 AS giftAmount
	    ,SUM(oi.giftAmount) AS returnGiftAmount
        ,SUM(oi.quantity * oi.purPrice) AS costAmount
FROM pos_order_item oi
WHERE oi.quantity < 0 {where}
GROUP BY oi.productId, oi.specId 
) oi";

                    // The outer group by product and spec merges each product's sale row and
                    // return row into one.
                    var querySql = new System.Text.StringBuilder(queryCondition);
                    querySql.Append(" GROUP BY oi.productId, oi.specId  ");
                    // Rows are sorted by barcode, ascending.
                    querySql.Append(" order by oi.barCode ASC ");

                    ReportSaleSummaryProductData resultSum = null;
                    // Page runs the grouped query for the requested page. Its TotalItems, the
                    // number of grouped rows, becomes the returned count.
                    var queryResult = await GetDb().Page<ReportSaleSummaryProductData>(pageIndex, pagesize, querySql.ToString(), args.ToArray());

                    resultSum = await FirstOrDefault<ReportSaleSummaryProductData>(querySqlSum, args.ToArray());
                    // The count is the number of grouped product and spec rows, not the number of
                    // item rows.
                    return new Tuple<List<ReportSaleSummaryProductData>, int, ReportSaleSummaryProductData>(queryResult.Items, (int)queryResult.TotalItems, resultSum);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "查询商品销售汇总数据异常");
                    throw;
                }
            });
        }

        /// <summary>
        /// 分页查询商品销售汇总数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<Tuple<List<ReportSaleSummaryCategoryData>, int, ReportSaleSummaryCategoryData>> QueryReportSaleSummaryCategory(int pageIndex, int pageSize, ReportSaleSummaryCategoryParam param)
        {
            // Runs the same sale and return report grouped by category, narrowed only by dates,
            // row type and the optional category subtree.
            return Task.Run(async () =>
            {
                try
                {
                    string beginDate = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string endDate = param.end.ToString("yyyy-MM-dd HH:mm:ss");
                    string categoryIds = "";
                    if (!param.categoryId.IsNullOrWhiteSpace())
                    {
                        var cat = BusinessDataCache.Cache.Catgories.Find(t => t.Id == param.categoryId);
                        if (cat != null)
                        {
                            string categoryId = cat.Id;
                            var ids = new List<string>();
                            BusinessDataCache.Cache.Catgories?.ForEach(x =>
                            {
                                if (x.Path.Contains(categoryId))
                                {
                                    ids.Add("'" + x.Id + "'");
                                }
                            });
                            categoryIds = string.Join(",", ids.ToArray());
                        }
                    }
                    var where = new System.Text.StringBuilder();
                    where.Append(string.Format(" AND  oi.finishDate >= '{0}' AND oi.finishDate <= '{1}' ", beginDate, endDate));

                    if (!string.IsNullOrEmpty(categoryIds))
                    {
                        where.Append(string.Format(" And oi.categoryId in ({0}) ", categoryIds));
                    }

                    where.Append(string.Format(" And oi.rowType <> {0} ", Convert.ToInt32(OrderRowType.Member)));

                    // This has the same sale and return split as the product report, but grouped
                    // by category. Category code comes from the joined category table and is used
                    // for ordering.
                    string queryCondition = $@"
SELECT oi.id, oi.tenantId , oi.productId, oi.barCode
, oi.subNo, oi.productName, oi.specId , oi.specName, oi.categoryId, oi.categoryName
, oi.brandId, oi.brandName , oi.supplierId, oi.supplierName
, SUM(oi.quantity) AS quantity, SUM(returnQuantity) AS returnQuantity
, SUM(oi.rquantity) AS rquantity, SUM(oi.giftQuantity) AS giftQuantity
, SUM(oi.totalDiscountAmount) AS totalDiscountAmount, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
, SUM(oi.returnAmount) AS returnAmount, SUM(oi.ramount) AS ramount
, SUM(oi.giftAmount) AS giftAmount, SUM(oi.costAmount) AS costAmount
, SUM(oi.costgiftAmount) AS costgiftAmount , SUM(oi.totalAmount) AS baseTotalAmount
, oi.finishDate, oi.rowType,pc.code as categoryCode
 FROM (
  SELECT  oi.id, oi.tenantId
, oi.productId, oi.barCode, oi.subNo, oi.productName, oi.specId
, oi.specName, oi.categoryId, oi.categoryName, oi.brandId, oi.brandName
, oi.supplierId, oi.supplierName, oi.managerType, oi.purPrice
,SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
,SUM(oi.quantity - oi.giftQuantity) AS quantity
, 0 AS returnQuantity
, SUM(oi.rquantity) AS rquantity
, SUM(oi.giftQuantity) AS giftQuantity
, SUM(oi.totalAmount) AS totalAmount
, 0 AS returnTotalAmount
,SUM(oi.totalDiscountAmount) AS totalDiscountAmount
, 0 AS returnTotalDiscountAmount
, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
, 0 AS returnAmount
, SUM(oi.ramount) AS ramount
,SUM(oi.giftAmount) AS giftAmount
, 0 AS returnGiftAmount
, SUM(oi.quantity * oi.purPrice) AS costAmount
, oi.finishDate, oi.rowType AS rowType
FROM pos_order_item oi
WHERE oi.quantity >= 0 {where}
group by oi.categoryId
UNION All
SELECT oi.id, oi.tenantId
	, oi.productId, oi.barCode, oi.subNo, oi.productName, oi.specId
	, oi.specName, oi.categoryId, oi.categoryName, oi.brandId, oi.brandName
	, oi.supplierId, oi.supplierName, oi.managerType, oi.purPrice
	, SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
    ,0 AS quantity
    ,SUM(oi.quantity) AS returnQuantity
	,SUM(oi.rquantity) AS rquantity
    ,SUM(oi.giftQuantity) AS giftQuantity
    ,0 AS totalAmount
    ,SUM(oi.totalAmount) AS returnTotalAmount
    , 0 AS totalDiscountAmount
	,SUM(oi.totalDiscountAmount) AS returnTotalDiscountAmount
    , 0 AS totalReceivableAmount
    ,SUM(oi.totalReceivableAmount) AS returnAmount
    ,SUM(oi.ramount) AS ramount
    , 0 AS giftAmount
	,SUM(oi.giftAmount) AS returnGiftAmount
    ,SUM(oi.quantity * oi.purPrice) AS costAmount
    , oi.finishDate
	, oi.rowType AS rowType
FROM pos_order_item oi
WHERE oi.quantity < 0 {where}
group by oi.categoryId
) oi
left join pos_product_category as pc on oi.categoryId = pc.id";

                    // The grand total sums every branch row. A sum of group sums equals the sum
                    // over all rows, so the inner grouping does not change these totals.
                    string querySqlSum = $@"SELECT
SUM(oi.quantity) AS quantity
, SUM(returnQuantity) AS returnQuantity
, SUM(oi.rquantity) AS rquantity
, SUM(oi.giftQuantity) AS giftQuantity
, SUM(oi.totalDiscountAmount) AS totalDiscountAmount
, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
, SUM(oi.returnAmount) AS returnAmount
, SUM(oi.ramount) AS ramount
, SUM(oi.giftAmount) AS giftAmount
, SUM(oi.costAmount) AS costAmount
, SUM(oi.costgiftAmount) AS costgiftAmount 
, SUM(oi.totalAmount) AS baseTotalAmount
FROM (
    SELECT
        SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
        ,SUM(oi.quantity - oi.giftQuantity) AS quantity
	    , 0 AS returnQuantity
        , SUM(oi.rquantity) AS rquantity
        , SUM(oi.giftQuantity) AS giftQuantity
        , SUM(oi.totalAmount) AS totalAmount
        , 0 AS returnTotalAmount
	    ,SUM(oi.totalDiscountAmount) AS totalDiscountAmount
        , 0 AS returnTotalDiscountAmount
        , SUM(oi.totalReceivableAmount) AS totalReceivableAmount
        , 0 AS returnAmount
        , SUM(oi.ramount) AS ramount
	    ,SUM(oi.giftAmount) AS giftAmount
        , 0 AS returnGiftAmount
        , SUM(oi.quantity * oi.purPrice) AS costAmount
    FROM pos_order_item oi
    WHERE oi.quantity >= 0 {where}
    GROUP BY oi.categoryId
UNION All
    SELECT 
        SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
        ,0 AS quantity
        ,SUM(oi.quantity) AS returnQuantity
	    ,SUM(oi.rquantity) AS rquantity
        ,SUM(oi.giftQuantity) AS giftQuantity
        ,0 AS totalAmount
        ,SUM(oi.totalAmount) AS returnTotalAmount
        , 0 AS totalDiscountAmount
	    ,SUM(oi.totalDiscountAmount) AS returnTotalDiscountAmount
        , 0 AS totalReceivableAmount
        ,SUM(oi.totalReceivableAmount) AS returnAmount
        ,SUM(oi.ramount) AS ramount
        , 0 AS giftAmount
	    ,SUM(oi.giftAmount) AS returnGiftAmount
        ,SUM(oi.quantity * oi.purPrice) AS costAmount
FROM pos_order_item oi
WHERE oi.quantity < 0 {where}
GROUP BY oi.categoryId
) oi";


                    var querySql = new System.Text.StringBuilder(queryCondition);
                    // The outer grouping merges each category's sale row and return row.
                    querySql.Append(" group by oi.categoryId ");
                    querySql.Append(" order by pc.code ASC ");

                    DataPage<ReportSaleSummaryCategoryData> queryResult = null;
                    ReportSaleSummaryCategoryData resultSum = null;

                    // No arguments are passed because this report's conditions are only dates,
                    // category ids and row type, all written into the SQL.
                    queryResult = await GetDb().Page<ReportSaleSummaryCategoryData>(pageIndex, pageSize, querySql.ToString());
                    resultSum = await FirstOrDefault<ReportSaleSummaryCategoryData>(querySqlSum);

                    return new Tuple<List<ReportSaleSummaryCategoryData>, int, ReportSaleSummaryCategoryData>(queryResult.Items, (int)queryResult.TotalItems, resultSum);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "查询商品销售汇总数据异常");
                    throw;
                }
            });
        }


        /// <summary>
        /// 分页查询商品销售汇总数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<Tuple<List<ReportSaleSummaryBrandData>, int, ReportSaleSummaryBrandData>> QueryReportSaleSummaryBrand(int pageIndex, int pageSize, ReportSaleSummaryBrandParam param)
        {
            // Runs the same report grouped by brand, with an optional exact brand filter bound as
            // @0.
            return Task.Run(async () =>
            {
                try
                {
                    string beginDate = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string endDate = param.end.ToString("yyyy-MM-dd HH:mm:ss");
                    string brandId = param.brandId;
                    var where = new System.Text.StringBuilder();
                    var args = new List<object>();
                    where.Append(string.Format(" AND oi.finishDate >= '{0}' AND oi.finishDate <= '{1}' ", beginDate, endDate));

                    if (!string.IsNullOrEmpty(brandId))
                    {
                        where.Append(string.Format(" And oi.brandId = @{0} ", args.Count));
                        args.Add(brandId);
                    }

                    where.Append(string.Format(" And oi.rowType <> {0} ", Convert.ToInt32(OrderRowType.Member)));

                    // Both branches group by brand. The grand total at 1637, however, groups its
                    // branches by product and spec before summing all of them.
                    string queryCondition = $@"
SELECT oi.id, oi.tenantId , oi.productId, oi.barCode
, oi.subNo, oi.productName, oi.specId , oi.specName, oi.categoryId, oi.categoryName
, oi.brandId, oi.brandName , oi.supplierId, oi.supplierName
, SUM(oi.quantity) AS quantity, SUM(returnQuantity) AS returnQuantity
, SUM(oi.rquantity) AS rquantity, SUM(oi.giftQuantity) AS giftQuantity
, SUM(oi.totalDiscountAmount) AS totalDiscountAmount, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
, SUM(oi.returnAmount) AS returnAmount, SUM(oi.ramount) AS ramount
, SUM(oi.giftAmount) AS giftAmount, SUM(oi.costAmount) AS costAmount
, SUM(oi.costgiftAmount) AS costgiftAmount , SUM(oi.totalAmount) AS baseTotalAmount
, oi.finishDate, oi.rowType
FROM (
    SELECT  oi.id, oi.tenantId
, oi.productId, oi.barCode, oi.subNo, oi.productName, oi.specId
, oi.specName, oi.categoryId, oi.categoryName, oi.brandId, oi.brandName
, oi.supplierId, oi.supplierName, oi.managerType, oi.purPrice
,SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
,SUM(oi.quantity - oi.giftQuantity) AS quantity
, 0 AS returnQuantity
, SUM(oi.rquantity) AS rquantity
, SUM(oi.giftQuantity) AS giftQuantity
, SUM(oi.totalAmount) AS totalAmount
, 0 AS returnTotalAmount
,SUM(oi.totalDiscountAmount) AS totalDiscountAmount
, 0 AS returnTotalDiscountAmount
, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
, 0 AS returnAmount
, SUM(oi.ramount) AS ramount
,SUM(oi.giftAmount) AS giftAmount
, 0 AS returnGiftAmount
, SUM(oi.quantity * oi.purPrice) AS costAmount
, oi.finishDate, oi.rowType AS rowType
    FROM pos_order_item oi
    WHERE oi.quantity >= 0 {where}
    GROUP BY oi.brandId
    UNION All
        SELECT oi.id, oi.tenantId
	        , oi.productId, oi.barCode, oi.subNo, oi.productName, oi.specId
	        , oi.specName, oi.categoryId, oi.categoryName, oi.brandId, oi.brandName
	        , oi.supplierId, oi.supplierName, oi.managerType, oi.purPrice
	        , SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
            ,0 AS quantity
            ,SUM(oi.quantity) AS returnQuantity
	        ,SUM(oi.rquantity) AS rquantity
            ,SUM(oi.giftQuantity) AS giftQuantity
            ,0 AS totalAmount
            ,SUM(oi.totalAmount) AS returnTotalAmount
            , 0 AS totalDiscountAmount
	        ,SUM(oi.totalDiscountAmount) AS returnTotalDiscountAmount
            , 0 AS totalReceivableAmount
            ,SUM(oi.totalReceivableAmount) AS returnAmount
            ,SUM(oi.ramount) AS ramount
            , 0 AS giftAmount
	        ,SUM(oi.giftAmount) AS returnGiftAmount
            ,SUM(oi.quantity * oi.purPrice) AS costAmount
            , oi.finishDate
	        , oi.rowType AS rowType
        FROM pos_order_item oi
        WHERE oi.quantity < 0 {where}
        GROUP BY oi.brandId
 ) oi";

                    // This total groups its branches by product and spec, but the outer sums add
                    // every branch row, so the figures match what brand grouping would give.
                    string querySqlSum = $@"SELECT
SUM(oi.quantity) AS quantity
, SUM(returnQuantity) AS returnQuantity
, SUM(oi.rquantity) AS rquantity
, SUM(oi.giftQuantity) AS giftQuantity
, SUM(oi.totalDiscountAmount) AS totalDiscountAmount
, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
, SUM(oi.returnAmount) AS returnAmount
, SUM(oi.ramount) AS ramount
, SUM(oi.giftAmount) AS giftAmount
, SUM(oi.costAmount) AS costAmount
, SUM(oi.costgiftAmount) AS costgiftAmount 
, SUM(oi.totalAmount) AS baseTotalAmount
FROM (
    SELECT
        SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
        ,SUM(oi.quantity - oi.giftQuantity) AS quantity
	    , 0 AS returnQuantity
        , SUM(oi.rquantity) AS rquantity
        , SUM(oi.giftQuantity) AS giftQuantity
        , SUM(oi.totalAmount) AS totalAmount
        , 0 AS returnTotalAmount
	    ,SUM(oi.totalDiscountAmount) AS totalDiscountAmount
        , 0 AS returnTotalDiscountAmount
        , SUM(oi.totalReceivableAmount) AS totalReceivableAmount
        , 0 AS returnAmount
        , SUM(oi.ramount) AS ramount
	    ,SUM(oi.giftAmount) AS giftAmount
        , 0 AS returnGiftAmount
        , SUM(oi.quantity * oi.purPrice) AS costAmount
    FROM pos_order_item oi
    WHERE oi.quantity >= 0 {where}
    GROUP BY oi.productId, oi.specId 
UNION All
    SELECT 
        SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
        ,0 AS quantity
        ,SUM(oi.quantity) AS returnQuantity
	    ,SUM(oi.rquantity) AS rquantity
        ,SUM(oi.giftQuantity) AS giftQuantity
        ,0 AS totalAmount
        ,SUM(oi.totalAmount) AS returnTotalAmount
        , 0 AS totalDiscountAmount
	    ,SUM(oi.totalDiscountAmount) AS returnTotalDiscountAmount
        , 0 AS totalReceivableAmount
        ,SUM(oi.totalReceivableAmount) AS returnAmount
        ,SUM(oi.ramount) AS ramount
        , 0 AS giftAmount
	    ,SUM(oi.giftAmount) AS returnGiftAmount
        ,SUM(oi.quantity * oi.purPrice) AS costAmount
FROM pos_order_item oi
WHERE oi.quantity < 0 {where}
GROUP BY oi.productId, oi.specId 
) oi";


                    var querySql = new System.Text.StringBuilder(queryCondition);
                    // No ORDER BY follows, so the order of brands across pages follows SQLite's
                    // grouping output.
                    querySql.Append(" group by oi.brandId ");



                    ReportSaleSummaryBrandData resultSum = null;
                    var queryResult = await GetDb().Page<ReportSaleSummaryBrandData>(pageIndex, pageSize, querySql.ToString(), args.ToArray());

                    resultSum = await FirstOrDefault<ReportSaleSummaryBrandData>(querySqlSum, args.ToArray());
                    return new Tuple<List<ReportSaleSummaryBrandData>, int, ReportSaleSummaryBrandData>(queryResult.Items, (int)queryResult.TotalItems, resultSum);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "查询商品销售汇总数据异常");
                    throw;
                }
            });
        }



        /// <summary>
        /// 分页查询商品销售汇总数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<Tuple<List<ReportSaleSummarySupplierData>, int, ReportSaleSummarySupplierData>> QueryReportSaleSummaryCategory(int pageIndex, int pageSize, ReportSaleSummarySupplierParam param)
        {
            // Runs the same report grouped by supplier, with an optional exact supplier filter
            // bound as @0.
            return Task.Run(async () =>
            {
                try
                {
                    string beginDate = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string endDate = param.end.ToString("yyyy-MM-dd HH:mm:ss");
                    string supplierId = param.supplierId;
                    var where = new System.Text.StringBuilder();
                    var args = new List<object>();
                    where.Append(string.Format(" AND oi.finishDate >= '{0}' AND oi.finishDate <= '{1}' ", beginDate, endDate));

                    if (!string.IsNullOrEmpty(supplierId))
                    {
                        where.Append(string.Format(" And oi.supplierId = @{0} ", args.Count));
                        args.Add(supplierId);
                    }

                    where.Append(string.Format(" And oi.rowType <> {0} ", Convert.ToInt32(OrderRowType.Member)));

                    // This overload shares its name with the category report and is told apart by
                    // its parameter type. The branches group by supplier.
                    string queryCondition = $@"
SELECT oi.id, oi.tenantId , oi.productId, oi.barCode
, oi.subNo, oi.productName, oi.specId , oi.specName, oi.categoryId, oi.categoryName
, oi.brandId, oi.brandName , oi.supplierId, oi.supplierName
, SUM(oi.quantity) AS quantity, SUM(returnQuantity) AS returnQuantity
, SUM(oi.rquantity) AS rquantity, SUM(oi.giftQuantity) AS giftQuantity
, SUM(oi.totalDiscountAmount) AS totalDiscountAmount, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
, SUM(oi.returnAmount) AS returnAmount, SUM(oi.ramount) AS ramount
, SUM(oi.giftAmount) AS giftAmount, SUM(oi.costAmount) AS costAmount
, SUM(oi.costgiftAmount) AS costgiftAmount , SUM(oi.totalAmount) AS baseTotalAmount
, oi.finishDate, oi.rowType
FROM (
	SELECT  oi.id, oi.tenantId
	, oi.productId, oi.barCode, oi.subNo, oi.productName, oi.specId
	, oi.specName, oi.categoryId, oi.categoryName, oi.brandId, oi.brandName
	, oi.supplierId, oi.supplierName, oi.managerType, oi.purPrice
	,SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
    ,SUM(oi.quantity - oi.giftQuantity) AS quantity
	, 0 AS returnQuantity
    , SUM(oi.rquantity) AS rquantity
    , SUM(oi.giftQuantity) AS giftQuantity
    , SUM(oi.totalAmount) AS totalAmount
    , 0 AS returnTotalAmount
	,SUM(oi.totalDiscountAmount) AS totalDiscountAmount
    , 0 AS returnTotalDiscountAmount
    , SUM(oi.totalReceivableAmount) AS totalReceivableAmount
    , 0 AS returnAmount
    , SUM(oi.ramount) AS ramount
	,SUM(oi.giftAmount) AS giftAmount
    , 0 AS returnGiftAmount
    , SUM(oi.quantity * oi.purPrice) AS costAmount
	, oi.finishDate, oi.rowType AS rowType
    FROM pos_order_item oi
    WHERE oi.quantity >= 0 {where}
    GROUP BY oi.supplierId
UNION All
    SELECT oi.id, oi.tenantId
	    , oi.productId, oi.barCode, oi.subNo, oi.productName, oi.specId
	    , oi.specName, oi.categoryId, oi.categoryName, oi.brandId, oi.brandName
	    , oi.supplierId, oi.supplierName, oi.managerType, oi.purPrice
	    , SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
        ,0 AS quantity
        ,SUM(oi.quantity) AS returnQuantity
	    ,SUM(oi.rquantity) AS rquantity
        ,SUM(oi.giftQuantity) AS giftQuantity
        ,0 AS totalAmount
        ,SUM(oi.totalAmount) AS returnTotalAmount
        , 0 AS totalDiscountAmount
	    ,SUM(oi.totalDiscountAmount) AS returnTotalDiscountAmount
        , 0 AS totalReceivableAmount
        ,SUM(oi.totalReceivableAmount) AS returnAmount
        ,SUM(oi.ramount) AS ramount
        , 0 AS giftAmount
	    ,SUM(oi.giftAmount) AS returnGiftAmount
        ,SUM(oi.quantity * oi.purPrice) AS costAmount
        , oi.finishDate
	    , oi.rowType AS rowType
    FROM pos_order_item oi
    WHERE oi.quantity < 0 {where}
    GROUP BY oi.supplierId
   ) oi";



                    string querySqlSum = $@"SELECT
SUM(oi.quantity) AS quantity
, SUM(returnQuantity) AS returnQuantity
, SUM(oi.rquantity) AS rquantity
, SUM(oi.giftQuantity) AS giftQuantity
, SUM(oi.totalDiscountAmount) AS totalDiscountAmount
, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
, SUM(oi.returnAmount) AS returnAmount
, SUM(oi.ramount) AS ramount
, SUM(oi.giftAmount) AS giftAmount
, SUM(oi.costAmount) AS costAmount
, SUM(oi.costgiftAmount) AS costgiftAmount 
, SUM(oi.totalAmount) AS baseTotalAmount
FROM (
    SELECT
        SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
        ,SUM(oi.quantity - oi.giftQuantity) AS quantity
	    , 0 AS returnQuantity
        , SUM(oi.rquantity) AS rquantity
        , SUM(oi.giftQuantity) AS giftQuantity
        , SUM(oi.totalAmount) AS totalAmount
        , 0 AS returnTotalAmount
	    ,SUM(oi.totalDiscountAmount) AS totalDiscountAmount
        , 0 AS returnTotalDiscountAmount
        , SUM(oi.totalReceivableAmount) AS totalReceivableAmount
        , 0 AS returnAmount
        , SUM(oi.ramount) AS ramount
	    ,SUM(oi.giftAmount) AS giftAmount
        , 0 AS returnGiftAmount
        , SUM(oi.quantity * oi.purPrice) AS costAmount
    FROM pos_order_item oi
    WHERE oi.quantity >= 0 {where}
    GROUP BY  oi.supplierId
UNION All
    SELECT 
        SUM(oi.giftQuantity * oi.purPrice) AS costgiftAmount
        ,0 AS quantity
        ,SUM(oi.quantity) AS returnQuantity
	    ,SUM(oi.rquantity) AS rquantity
        ,SUM(oi.giftQuantity) AS giftQuantity
        ,0 AS totalAmount
        ,SUM(oi.totalAmount) AS returnTotalAmount
        , 0 AS totalDiscountAmount
	    ,SUM(oi.totalDiscountAmount) AS returnTotalDiscountAmount
        , 0 AS totalReceivableAmount
        ,SUM(oi.totalReceivableAmount) AS returnAmount
        ,SUM(oi.ramount) AS ramount
        , 0 AS giftAmount
	    ,SUM(oi.giftAmount) AS returnGiftAmount
        ,SUM(oi.quantity * oi.purPrice) AS costAmount
FROM pos_order_item oi
WHERE oi.quantity < 0 {where}
GROUP BY  oi.supplierId
) oi";


                    var querySql = new System.Text.StringBuilder(queryCondition);
                    // No ORDER BY follows, so supplier rows come in the grouping output order.
                    querySql.Append(" group by oi.supplierId");
                    ReportSaleSummarySupplierData resultSum = null;
                    var queryResult = await GetDb().Page<ReportSaleSummarySupplierData>(pageIndex, pageSize, querySql.ToString(), args.ToArray());
                    //供应商编号取自缓存的供应商
                    queryResult.Items.ForEach(x => x.supplierNo = BusinessDataCache.Cache.Suppliers?.Find(su => su.Id == x.supplierId)?.No);

                    resultSum = await FirstOrDefault<ReportSaleSummarySupplierData>(querySqlSum, args.ToArray());
                    return new Tuple<List<ReportSaleSummarySupplierData>, int, ReportSaleSummarySupplierData>(queryResult.Items, (int)queryResult.TotalItems, resultSum);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "查询商品销售汇总数据异常");
                    throw;
                }
            });
        }


        /// <summary>
        /// 分页查询商品销售汇总数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<List<ReportSaleSummaryStoreData>> QueryReportSaleSummaryStore(int pageIndex, int pageSize, ReportSaleSummaryStoreParam param)
        {
            // Returns only the page items, with no count and no separate total row.
            return Task.Run(async () =>
            {
                try
                {
                    string beginDate = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string endDate = param.end.ToString("yyyy-MM-dd HH:mm:ss");
                    // Unlike the other summary reports, the union here works on single item rows
                    // without grouping inside. The outer query has no GROUP BY, so SQLite returns
                    // one aggregate row over every matching item. UNION without ALL drops item
                    // rows that are identical in every selected column.
                    var querySql = new System.Text.StringBuilder(@"SELECT oi.id, oi.tenantId , oi.productId, oi.barCode
	                                        , oi.subNo, oi.productName, oi.specId , oi.specName, oi.categoryId, oi.categoryName
	                                        , oi.brandId, oi.brandName , oi.supplierId, oi.supplierName
	                                        , SUM(oi.quantity) AS quantity, SUM(returnQuantity) AS returnQuantity
	                                        , SUM(oi.rquantity) AS rquantity, SUM(oi.giftQuantity) AS giftQuantity
	                                        , SUM(oi.totalDiscountAmount) AS totalDiscountAmount, SUM(oi.totalReceivableAmount) AS totalReceivableAmount
	                                        , SUM(oi.returnAmount) AS returnAmount, SUM(oi.ramount) AS ramount
	                                        , SUM(oi.giftAmount) AS giftAmount, SUM(oi.costAmount) AS costAmount
	                                        , SUM(oi.costgiftAmount) AS costgiftAmount , SUM(oi.totalAmount) AS baseTotalAmount
                                            , oi.finishDate, oi.rowType
                                        FROM (
	                                        SELECT soi.id, soi.tenantId
		                                        , soi.productId, soi.barCode, soi.subNo, soi.productName, soi.specId
		                                        , soi.specName, soi.categoryId, soi.categoryName, soi.brandId, soi.brandName
		                                        , soi.supplierId, soi.supplierName, soi.managerType, soi.purPrice
		                                        , soi.giftQuantity * soi.purPrice AS costgiftAmount, soi.quantity - soi.giftQuantity AS quantity
		                                        , 0 AS returnQuantity, soi.rquantity, soi.giftQuantity, soi.totalAmount, 0 AS returnTotalAmount
		                                        , soi.totalDiscountAmount, 0 AS returnTotalDiscountAmount, soi.totalReceivableAmount, 0 AS returnAmount, soi.ramount
		                                        , soi.giftAmount, 0 AS returnGiftAmount, (soi.quantity * soi.purPrice) as costAmount
		                                        , soi.finishDate, soi.rowType AS rowType
	                                        FROM pos_order_item soi
	                                        WHERE soi.quantity >= 0
	                                        UNION
	                                        SELECT roi.id, roi.tenantId
		                                        , roi.productId, roi.barCode, roi.subNo, roi.productName, roi.specId
		                                        , roi.specName, roi.categoryId, roi.categoryName, roi.brandId, roi.brandName
		                                        , roi.supplierId, roi.supplierName, roi.managerType, roi.purPrice
		                                        , roi.giftQuantity * roi.purPrice AS costgiftAmount, 0 AS quantity, roi.quantity AS returnQuantity
		                                        , roi.rquantity, roi.giftQuantity, 0 AS totalAmount, roi.totalAmount AS returnTotalAmount, 0 AS totalDiscountAmount
		                                        , roi.totalDiscountAmount AS returnTotalDiscountAmount, 0 AS totalReceivableAmount, roi.totalReceivableAmount AS returnAmount, roi.ramount, 0 AS giftAmount
		                                        , roi.giftAmount AS returnGiftAmount,(roi.quantity * roi.purPrice) as costAmount, roi.finishDate
		                                        , roi.rowType AS rowType
	                                        FROM pos_order_item roi
	                                        WHERE roi.quantity < 0
                                        ) oi");


                    // The date and row-type conditions apply to the outer union result, not to the
                    // inner selects.
                    querySql.Append(string.Format(" where oi.finishDate >= '{0}' AND oi.finishDate <= '{1}' ", beginDate, endDate));
                    // No arguments are bound; the date range and row type are the only conditions.
                    querySql.Append(string.Format(" And oi.rowType <> {0} ", Convert.ToInt32(OrderRowType.Member)));

                    var queryResult = await GetDb().Page<ReportSaleSummaryStoreData>(pageIndex, pageSize, querySql.ToString());
                    // Store number and name are not stored on items. They are filled in from this
                    // device's store settings after paging.
                    queryResult.Items.ForEach(t =>
                    {
                        t.storeNo = BusinessConsts.StoreNo;
                        t.storeName = BusinessConsts.StoreName;
                    });

                    return queryResult.Items;
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "查询商品销售汇总数据异常");
                    throw;
                }
            });
        }
        #endregion

        #region 支付/充值明细

        /// <summary>
        /// 交易收款流水
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<Tuple<List<ReportPayFlowTradeData>, int, ReportPayFlowTradeSummaryData>> QueryReportPayFlowTrade(int pageIndex, int pageSize, ReportPayFlowTradeParam param)
        {
            // Lists order pay rows with their order details, plus a summary of count and amount
            // over all pages. The trade way maps to an order status filter.
            return Task.Run(async () =>
            {
                try
                {
                    string tradeNo = param.tradeNo;
                    string vipInfo = param.vipInfo;
                    string payType = param.payType;
                    string cashier = param.cashier;
                    string saleWorker = param.saleWorker;
                    string tradeWay = param.tradeWay;
                    // -1 is the "no status filter" marker checked at 1995.
                    int iOrderStatus = -1;
                    if (!string.IsNullOrEmpty(tradeWay))
                    {
                        switch (tradeWay)
                        {
                            case "销售":
                                // The two labels map to the enum values OrderStatus.已完成 and
                                // OrderStatus.已退单, written into the SQL as integers.
                                iOrderStatus = (int)global::DALLALIN.RENRIRA.Android.Model.OrderStatus.已完成;
                                break;
                            case "退货":
                                iOrderStatus = (int)global::DALLALIN.RENRIRA.Android.Model.OrderStatus.已退单;
                                break;
                        }
                    }
                    string datetime1 = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string datetime2 = param.end.ToString("yyyy-MM-dd HH:mm:ss");

                    string querySql = @"select p.tradeNo, p.finishDate, o.orderStatus, p.name, p.paidAmount, o.paidAmount as orderPaidAmount, p.cardNo, o.cardFaceNo, o.memberName, 
                                                o.memberMobileNo, o.workerName, o.salesName, o.orgTradeNo, o.remark 
                                                from pos_order_pay p inner join pos_order o on p.tradeNo = o.tradeNo";
                    StringBuilder sb = new StringBuilder(querySql);
                    var args = new List<object>();
                    // The date range is on the pay row's finishDate, not the order's.
                    sb.Append(string.Format(" where p.finishDate >= '{0}' and p.finishDate <= '{1}'", datetime1, datetime2));
                    // -1 means no status filter. Any trade way other than the two listed leaves
                    // the value at -1, so all statuses are shown.
                    if (iOrderStatus > 0)
                    {
                        sb.Append(string.Format(" and o.orderStatus = {0}", iOrderStatus));
                    }
                    if (!string.IsNullOrEmpty(payType))
                    {
                        // payType is compared exactly with the pay mode number.
                        sb.Append(string.Format(" and p.[no] = @{0}", args.Count));
                        args.Add(payType);
                    }
                    if (!string.IsNullOrEmpty(cashier))
                    {
                        //收银员
                        sb.Append(string.Format(" and o.workerNo = @{0}", args.Count));
                        args.Add(cashier);
                    }
                    if (!string.IsNullOrEmpty(saleWorker))
                    {
                        //销售员                        
                        sb.Append(string.Format(" and o.salesCode = @{0}", args.Count));
                        args.Add(saleWorker);
                    }
                    if (!string.IsNullOrEmpty(tradeNo))
                    {
                        // 交易单号
                        sb.Append(string.Format(" and o.tradeNo like '%' || @{0} || '%'", args.Count));
                        args.Add(tradeNo);
                    }
                    // One bound value is matched as a substring of the member number, mobile and
                    // name, using the same @n three times.
                    if (!string.IsNullOrEmpty(vipInfo))
                    {
                        //会员信息:会员号、手机号、姓名
                        sb.Append(string.Format(" and (o.memberNo like '%' || @{0} || '%' or o.memberMobileNo like '%' || @{0} || '%' or o.memberName like '%' || @{0} || '%')",
                                args.Count));
                        args.Add(vipInfo);
                    }
                    // Newest pay time comes first, and the pay row's orderNo orders rows with
                    // equal times.
                    sb.Append(" order by p.finishDate desc, p.orderNo");

                    // The summary wraps the full row query, including its ORDER BY. It counts pay
                    // rows, so an order paid with two methods counts twice, and it sums the pay
                    // amounts, not the order amounts.
                    string summarySql = @"select count(1) as TotalCount, sum(paidAmount) as AmountSum from ({0})";

                    DataPage<ReportPayFlowTradeData> queryResult = null;
                    ReportPayFlowTradeSummaryData resultSummaryRow = null;

                    queryResult = await GetDb().Page<ReportPayFlowTradeData>(pageIndex, pageSize, sb.ToString(), args.ToArray());
                    resultSummaryRow = await FirstOrDefault<ReportPayFlowTradeSummaryData>(string.Format(summarySql, sb.ToString()), args.ToArray()); //获取统计数据

                    foreach (var item in queryResult.Items)
                    {
                        // The card number is replaced with the display form from MemberBusiness,
                        // built from the face number and the card number. The mobile number goes
                        // through the same display method at 2042.
                        item.cardNo = MemberBusiness.Instance.GetMemberCardNoShow(item.cardFaceNo, item.cardNo);
                        item.memberMobileNo = MemberBusiness.Instance.GetMemberCardNoShow(null, null, item.memberMobileNo);
                        // 销售方式：与上面按 tradeWay 过滤时同样以订单状态区分销售/退货
                        item.tradeType = item.orderStatus == ((int)global::DALLALIN.RENRIRA.Android.Model.OrderStatus.已退单).ToString() ? "退货" : "销售";
                    }
                    // The count is TotalItems from the paged query, which is the number of pay
                    // rows across all pages.
                    return new Tuple<List<ReportPayFlowTradeData>, int, ReportPayFlowTradeSummaryData>(queryResult.Items, (int)queryResult.TotalItems, resultSummaryRow);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "查询交易收款流水异常");
                    throw;
                }
            });
        }

        /// <summary>
        /// 储值卡充值流水
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<Tuple<List<ReportPayFlowRechargeData>, int, ReportPayFlowRechargeSummaryData>> QueryReportPayRechargeTrade(int pageIndex, int pageSize, ReportPayFlowRechargeParam param)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string tradeNo = param.tradeNo;
                    string vipInfo = param.vipInfo;
                    string payType = param.payType;
                    string cashier = param.cashier;
                    string saleWorker = param.saleWorker;
                    string datetime1 = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string datetime2 = param.end.ToString("yyyy-MM-dd HH:mm:ss");

                    // Each recharge order is joined to its pay rows by order id, and payName
                    // carries the pay mode's name.
                    string querySql = @"select o.tradeNo, o.finishDate, o.memberName, o.cardNo,o.memberNo, o.cardFaceNo, o.mobile, o.totalChargeAmount, o.actualAmount, p.name as payName, o.workerName, o.salesName, o.description 
                                                    from pos_card_recharge_order o inner join pos_card_recharge_order_pay p on o.id = p.orderId ";
                    StringBuilder sb = new StringBuilder(querySql);
                    var args = new List<object>();
                    // Only recharge orders with both pay status and recharge status equal to 1 are
                    // listed.
                    sb.Append(string.Format(" where o.payStatus = 1 and o.rechargeStatus = 1 and o.finishDate >= '{0}' and o.finishDate <= '{1}'", datetime1, datetime2));
                    // payType is compared exactly with the pay mode number of the pay row.
                    if (!string.IsNullOrEmpty(payType))
                    {
                        sb.Append(string.Format(" and p.[no] = @{0}", args.Count));
                        args.Add(payType);
                    }
                    if (!string.IsNullOrEmpty(cashier))
                    {
                        //收银员
                        sb.Append(string.Format(" and o.workerNo = @{0}", args.Count));
                        args.Add(cashier);
                    }
                    if (!string.IsNullOrEmpty(saleWorker))
                    {
                        //销售员
                        sb.Append(string.Format(" and o.salesCode = @{0}", args.Count));
                        args.Add(saleWorker);
                    }
                    if (!string.IsNullOrEmpty(tradeNo))
                    {
                        // 订单编号
                        sb.Append(string.Format(" and o.tradeNo like '%' || @{0} || '%'", args.Count));
                        args.Add(tradeNo);
                    }
                    if (!string.IsNullOrEmpty(vipInfo))
                    {
                        //会员信息:会员号、手机号、姓名
                        sb.Append(string.Format(" and (o.cardNo like '%' || @{0} || '%' or o.cardFaceNo like '%' || @{0} || '%' or o.mobile like '%' || @{0} || '%' or o.memberName like '%' || @{0} || '%')",
                                args.Count));
                        args.Add(vipInfo);
                    }
                    sb.Append(" order by o.finishDate desc, p.orderNo");

                    DataPage<ReportPayFlowRechargeData> queryResult = await GetDb().Page<ReportPayFlowRechargeData>(pageIndex, pageSize, sb.ToString(), args.ToArray());
                    ReportPayFlowRechargeSummaryData resultSummaryRow;

                    // The recharge summary wraps the same join, so an order with several pay rows
                    // is counted and summed once per pay row.
                    string summarySql = @"select count(1) as totalCount, sum(totalChargeAmount) as totalChargeAmount, sum(actualAmount) as actualAmount from ({0})";
                    resultSummaryRow =await FirstOrDefault<ReportPayFlowRechargeSummaryData>(string.Format(summarySql, sb.ToString()), args.ToArray());//获取统计数据

                    foreach (var item in queryResult.Items)
                    {
                        // Only the card number is reformatted here; the mobile is returned as
                        // stored, unlike in the trade pay flow.
                        item.cardNo = MemberBusiness.Instance.GetMemberCardNoShow(item.cardFaceNo, item.cardNo);
                    }
                    // TotalItems counts joined order and pay rows across all pages.
                    return new Tuple<List<ReportPayFlowRechargeData>, int, ReportPayFlowRechargeSummaryData>(queryResult.Items, (int)queryResult.TotalItems, resultSummaryRow);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "查询储值卡充值流水异常");
                    throw;
                }
            });
        }
        #endregion

        #region 操作日志明细
        /// <summary>
        /// 操作日志明细汇总
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pagesize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<Tuple<List<ReportOperationLogSummaryData>, int>> QueryReportOperationLogSummary(int pageIndex, int pageSize, ReportOperationLogSummaryParam param)
        {
            // Groups log rows by module, action, worker and auth number within the date range, and
            // pages the groups.
            return Task.Run(async () =>
            {
                try
                {
                    string datetime1 = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string datetime2 = param.end.ToString("yyyy-MM-dd HH:mm:ss");
                    string action = param.action;
                    string module = param.module;
                    string worker = param.worker;
                    // times counts the log rows in each group, and amount sums their amounts.
                    var querySql = new System.Text.StringBuilder(@"SELECT workerNo, workerName, authNo, action, module, count(module) AS times, SUM (amount) AS amount, createDate FROM pos_log ");
                    var args = new List<object>();
                    // Both bounds are quoted text compared with createDate.
                    querySql.Append(string.Format(" where  createDate >= '{0}' AND  createDate <= '{1}'", datetime1, datetime2));

                    // "全部" from the filter list means no filter, the same as an empty value.
                    if (string.IsNullOrEmpty(action) || "全部".Equals(action))
                    {
                        action = null;
                    }
                    if (string.IsNullOrEmpty(module) || "全部".Equals(module))
                    {
                        module = null;
                    }
                    if (string.IsNullOrEmpty(worker) || "全部".Equals(worker))
                    {
                        worker = null;
                    }

                    // Each remaining filter is bound and compared exactly.
                    if (!string.IsNullOrEmpty(action))
                    {
                        querySql.Append(string.Format(" AND  action = @{0}", args.Count));
                        args.Add(action);
                    }
                    if (!string.IsNullOrEmpty(module))
                    {
                        querySql.Append(string.Format(" AND  module = @{0}", args.Count));
                        args.Add(module);
                    }
                    if (!string.IsNullOrEmpty(worker))
                    {
                        querySql.Append(string.Format(" AND  workerNo = @{0}", args.Count));
                        args.Add(worker);
                    }

                    // Rows are grouped per module, action, worker and auth number. createDate and
                    // workerName in each group come from an arbitrary row of that group, so the
                    // date order is by that value.
                    querySql.Append(" GROUP BY module, action, workerNo, authNo ");
                    querySql.Append(" order by createDate desc");

                    DataPage<ReportOperationLogSummaryData> queryResult = null;
                    // TotalItems, the number of groups, becomes the returned count.
                    queryResult = await GetDb().Page<ReportOperationLogSummaryData>(pageIndex, pageSize, querySql.ToString(), args.ToArray());
                    return new Tuple<List<ReportOperationLogSummaryData>, int>(queryResult.Items, (int)queryResult.TotalItems);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "查询操作日志明细汇总数据异常");
                    throw;
                }
            });
        }
        /// <summary>
        /// 操作日志明细查询
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pagesize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<Tuple<List<ReportOperationLogSummaryDetail>, int>> QueryReportOperationLogDetail(int pageIndex, int pageSize, ReportOperationLogSummaryParam param)
        {
            // Uses the same filters as the summary but returns individual log rows, newest first.
            return Task.Run(async () =>
            {
                try
                {
                    string datetime1 = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string datetime2 = param.end.ToString("yyyy-MM-dd HH:mm:ss");
                    string action = param.action;
                    string module = param.module;
                    string worker = param.worker;
                    var querySql = new System.Text.StringBuilder(@"SELECT workerNo, authNo, action, module, memo, tradeNo, productNo, specId, amount, createDate, workerName, productName, specName FROM pos_log");
                    var args = new List<object>();
                    querySql.Append(string.Format(" where createDate >= '{0}' AND  createDate <= '{1}' ", datetime1, datetime2));

                    if (string.IsNullOrEmpty(action) || "全部".Equals(action))
                    {
                        action = null;
                    }
                    if (string.IsNullOrEmpty(module) || "全部".Equals(module))
                    {
                        module = null;
                    }
                    if (string.IsNullOrEmpty(worker) || "全部".Equals(worker))
                    {
                        worker = null;
                    }

                    if (!string.IsNullOrEmpty(action))
                    {
                        querySql.Append(string.Format(" AND  action = @{0}", args.Count));
                        args.Add(action);
                    }
                    if (!string.IsNullOrEmpty(module))
                    {
                        querySql.Append(string.Format(" AND  module = @{0}", args.Count));
                        args.Add(module);
                    }
                    if (!string.IsNullOrEmpty(worker))
                    {
                        querySql.Append(string.Format(" AND  workerNo = @{0}", args.Count));
                        args.Add(worker);
                    }

                    querySql.Append(" order by createDate desc");

                    DataPage<ReportOperationLogSummaryDetail> queryResult = null;
                    queryResult = await GetDb().Page<ReportOperationLogSummaryDetail>(pageIndex, pageSize, querySql.ToString(), args.ToArray());
                    return new Tuple<List<ReportOperationLogSummaryDetail>, int>(queryResult.Items, (int)queryResult.TotalItems);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "操作日志明细查询数据异常");
                    throw;
                }
            });
        }
        #endregion

        #region 异常支付流水
        /// <summary>
        /// 查询异常支付列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<Tuple<List<OnLinePayLog>, int>> QueryReportErrorPayFlow(int pageIndex, int pageSize, ReportErrorPayFlowParam param)
        {
            // Lists this store's online pay log entries that meet the fixed conditions and the
            // optional filters, with a count over all pages.
            return Task.Run(async () =>
            {
                try
                {
                    var where = new System.Text.StringBuilder();
                    var args = new List<object>();
                    string beginDate = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string endDate = param.end.ToString("yyyy-MM-dd HH:mm:ss");

                    string querySql = "SELECT * FROM pos_online_pay_log  ";

                    // The fixed conditions added next pin the store id from BusinessConsts, the
                    // date range, quoteStatus 0 and a pay type within a listed set of codes. Both
                    // statements receive them.
                    string countSql = "SELECT COUNT(*) FROM pos_online_pay_log";
                    where.Append(string.Format(" where storeId = '{0}' AND createDate >= '{1}' AND createDate <= '{2}' AND quoteStatus = 0 AND payTypeNo is not null AND payTypeNo in ('04','05','0405','09','30')", BusinessConsts.StoreId, beginDate, endDate));

                    // tradeNo, payNo and voucheNo are substring matches, while workerNo is an
                    // exact match.
                    var tradeNo = param.tradeNo;
                    if (!string.IsNullOrEmpty(tradeNo))
                    {
                        where.Append(string.Format(" and tradeNo like '%' || @{0} || '%'", args.Count));
                        args.Add(tradeNo);
                    }
                    var payNo = param.payNo;
                    if (!string.IsNullOrEmpty(payNo))
                    {
                        where.Append(string.Format(" and payNo like '%' || @{0} || '%'", args.Count));
                        args.Add(payNo);
                    }

                    var workerNo = param.workerNo;
                    if (!string.IsNullOrEmpty(workerNo))
                    {
                        where.Append(string.Format(" and workerNo = @{0}", args.Count));
                        args.Add(workerNo);
                    }

                    var busType = param.busType;
                    if (!string.IsNullOrEmpty(busType))
                    {
                        // busType must be a name or number that parses to OnLinePayBusTypeEnum.
                        // Any other value throws and is rethrown after logging.
                        int tempStr = (int)Enum.Parse(typeof(OnLinePayBusTypeEnum), busType);
                        where.Append(string.Format(" and busType = {0}", tempStr));
                    }

                    var voucheNo = param.voucheNo;
                    if (!string.IsNullOrEmpty(voucheNo))
                    {
                        where.Append(string.Format(" and voucheNo like '%' || @{0} || '%'", args.Count));
                        args.Add(voucheNo);
                    }

                    // The count takes the conditions before ORDER BY and LIMIT are appended, so it
                    // is the total across all pages.
                    countSql += where.ToString();

                    where.Append(" order by createDate desc");

                    querySql += where.ToString();

                    // Paging is done in SQL: pageIndex 1 with pageSize 15 gives limit 0,15.
                    querySql += $" limit {(pageIndex - 1) * pageSize},{pageSize}";
                    int total = 0;
                    List<OnLinePayLog> logList = await Query<OnLinePayLog>(querySql, args.ToArray());
                    // The count runs with the same args, and its WHERE holds the same placeholders
                    // because it was taken from the same builder.
                    total = await ExecuteScalar<int>(countSql, args.ToArray());

                    return new Tuple<List<OnLinePayLog>, int>(logList, total);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "查询异常支付列表异常");
                    throw;
                }
            });
        }
        #endregion

        #region 礼品卡销售流水
        /// <summary>
        /// 礼品卡销售汇总
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Task<Tuple<List<ReportGiftCardSaleFlowData>, int, ReportGiftCardSaleFlowSummary>> QueryReportSaleSummaryCategory(int pageIndex, int pageSize, ReportGiftCardSaleFlowParam param)
        {
            // Shares its name with the category and supplier reports and is told apart by the
            // ReportGiftCardSaleFlowParam parameter. It lists gift card sale rows with a count and
            // a price total over all pages.
            return Task.Run(async () =>
            {
                try
                {
                    string tradeNo = param.tradeNo;
                    string payNo = param.payNo;
                    string vocherNo = param.voucheNo;
                    string workerNo = param.workerNo;
                    string cardNo = param.cardNo;
                    string datetime1 = param.begin.ToString("yyyy-MM-dd HH:mm:ss");
                    string datetime2 = param.end.ToString("yyyy-MM-dd HH:mm:ss");

                    // The selected columns mix order, pay and item fields and are read into
                    // ReportGiftCardSaleFlowData.
                    string querySql = @"select o.tradeNo, o.quantity, o.orderStatus, o.paymentStatus, o.finishDate, o.workerNo, p.no, p.name, p.voucherNo, p.payNo, i.cardNo, i.cardFaceNo, i.faceAmount, i.advicePrice, i.price
                                                    from pos_gift_card_sale_order o inner join pos_gift_card_sale_order_pay p on o.id = p.orderId
                                                    inner join pos_gift_card_sale_order_item i on o.id = i.orderId";
                    StringBuilder sb = new StringBuilder(querySql);
                    var args = new List<object>();
                    // Only gift card orders with order status 1 and payment status 1 are listed.
                    // Each row is one order, pay and item combination, so an order with several
                    // cards or pays appears several times.
                    sb.Append(string.Format(" where o.orderStatus = 1 and o.paymentStatus = 1 and o.finishDate >= '{0}' and o.finishDate <= '{1}'", datetime1, datetime2));

                    // The worker number is an exact match; the trade, voucher, pay and card
                    // numbers below are substring matches.
                    if (!string.IsNullOrEmpty(workerNo))
                    {
                        sb.Append(string.Format(" and o.workerNo = @{0}", args.Count));
                        args.Add(workerNo);
                    }
                    if (!string.IsNullOrEmpty(tradeNo))
                    {
                        sb.Append(string.Format(" and o.tradeNo like '%' || @{0} || '%'", args.Count));
                        args.Add(tradeNo);
                    }
                    if (!string.IsNullOrEmpty(vocherNo))
                    {
                        // 凭证号
                        sb.Append(string.Format(" and p.voucherNo like '%' || @{0} || '%'", args.Count));
                        args.Add(vocherNo);
                    }
                    if (!string.IsNullOrEmpty(payNo))
                    {
                        // 支付单号
                        sb.Append(string.Format(" and p.payNo like '%' || @{0} || '%'", args.Count));
                        args.Add(payNo);
                    }
                    if (!string.IsNullOrEmpty(cardNo))
                    {
                        // 卡号
                        sb.Append(string.Format(" and i.cardNo like '%' || @{0} || '%'", args.Count));
                        args.Add(cardNo);
                    }
                    sb.Append(" order by o.finishDate desc");
                    DataPage<ReportGiftCardSaleFlowData> queryResult = await GetDb().Page<ReportGiftCardSaleFlowData>(pageIndex, pageSize, sb.ToString(), args.ToArray());
                    ReportGiftCardSaleFlowSummary resultSumRow;

                    // The total sums the item price of every joined row, so it follows the row
                    // multiplication described at 2372.
                    string summarySql = @"select count(1) as totalCount, sum(price) as totalAmount from ({0})";

                    resultSumRow = await FirstOrDefault<ReportGiftCardSaleFlowSummary>(string.Format(summarySql, sb.ToString()), args.ToArray());//获取统计数据

                    // Returns the page rows, the total row count from Page and the summary row.
                    return Tuple.Create(queryResult.Items, (int)queryResult.TotalItems, resultSumRow);
                }
                catch (Exception ex)
                {
                    // 提示
                    LogUtil.Error(ex, "查询礼品卡销售列表异常");
                    throw;
                }
            });
        }
        #endregion
    }
}
