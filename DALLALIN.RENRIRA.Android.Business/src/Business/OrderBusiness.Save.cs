/*
 * Persists and rebuilds point-of-sale orders in a local SQLite store, and provides helpers used
 * while an order is being edited and paid. A finished order is first written as JSON to a per-day
 * backup file. It is then inserted under _lock together with its promotions, flavors, item pays,
 * items and pays, after which matching online pay logs are closed and the upload flag is raised.
 * BuilderOrderObject reverses this by loading those rows back and attaching them to each item. A
 * held order is stored as an OrderTemp row that carries the serialized order and can trigger a
 * ticket print. Order numbers come from a per-day counter in a Config row guarded by asyncLock,
 * and the remaining methods adjust quantities, add bargain promotions, compute card payment limits
 * and pick a pay mode from a payment code's prefix.
 */
using NLog;
using NLog.LayoutRenderers;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 订单业务
    /// </summary>
    public partial class OrderBusiness : BaseBusiness
    {
        /// <summary>
        /// Returns true when saving failed and false on success, the reverse of SaveOrderTemp's
        /// flag. With originalSave set, numbering and SaveOrderDecorate are skipped and the object
        /// is stored as given. The JSON backup is written before the database work, so a file
        /// exists even if the inserts throw. On any exception a second copy with a _fail suffix is
        /// written and the error is logged; the exception is not rethrown.
        /// </summary>
        async Task<bool> SaveOrderObject(OrderObject orderObject, bool originalSave = false)
        {
            var isException = false;
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                LogUtil.Info("开始保存订单信息");
                // Pays must be non-null: a null list throws here, and the order goes straight to
                // the failure path without being stored.
                orderObject.PayCount = orderObject.Pays.Count;
                if (!originalSave)
                {
                    // A number is assigned only when numbering is enabled and the order has none
                    // yet, so an order that already carries an OrderNo keeps it. An empty result
                    // from GenerateOrderNo is logged, and the order is then saved without a
                    // number.
                    if (BusinessDataCache.Cache.GlobalConfigBoolValue("tickets_number_enable") && string.IsNullOrEmpty(orderObject.OrderNo))
                    {
                        var orderNo = await GenerateOrderNo();
                        if (!string.IsNullOrEmpty(orderNo))
                        {
                            orderObject.OrderNo = orderNo;
                        }
                        else
                        {
                            LogUtil.Error("生成序号为空");
                        }
                    }
                    SaveOrderDecorate(orderObject);
                }
                LogUtil.Info($"保存1耗时<{sw.ElapsedMilliseconds}>");
                //每保存一个订单，本地备份一个订单
                WriteOrder2File(orderObject.Id, orderObject.Serialize());
                LogUtil.Info($"保存2耗时<{sw.ElapsedMilliseconds}>");
                //保存订单
                await ExecuteForTran(database =>
                {
                    // All inserts run inside one ExecuteForTran callback and under _lock, the same
                    // lock SaveOrderTemp and GetOrderByTradeNo take. Other code taking _lock
                    // therefore waits until every row of this order is inserted.
                    lock (_lock)
                    {
                        database.Insert(orderObject);
                        if (orderObject.Promotions.Count > 0)
                        {
                            database.InsertAll(orderObject.Promotions);
                        }
                        // Child rows of every item are gathered into three lists so that each kind
                        // is inserted with one InsertAll call rather than one call per item. Item
                        // Flavors and ItemPayList are null-checked, but item Promotions is read
                        // directly and must be non-null.
                        List<FlavorItem> flavors = new List<FlavorItem>();
                        List<PromotionItem> promotions = new List<PromotionItem>();
                        List<OrderItemPay> ItemPays = new List<OrderItemPay>();
                        foreach (var item in orderObject.Items)
                        {
                            if (item.Flavors != null && item.Flavors.Count > 0)
                            {
                                flavors.AddRange(item.Flavors);
                            }
                            if (item.Promotions.Count > 0)
                            {
                                promotions.AddRange(item.Promotions);
                            }
                            if (item.ItemPayList != null && item.ItemPayList.Count > 0)
                            {
                                ItemPays.AddRange(item.ItemPayList);
                            }
                        }
                        // Each InsertAll is guarded by a count check, so an order with, say, no
                        // flavors issues no insert for that table.
                        if (flavors.Count > 0)
                        {
                            database.InsertAll(flavors);
                        }
                        if (promotions.Count > 0)
                        {
                            database.InsertAll(promotions);
                        }
                        if (ItemPays.Count > 0)
                        {
                            database.InsertAll(ItemPays);
                        }
                        // Items are inserted after their flavors, promotions and item pays. The
                        // rows are linked only by the OrderId and ItemId values already set on the
                        // objects, which are the keys BuilderOrderObject queries by.
                        if (orderObject.Items.Any())
                        {
                            database.InsertAll(orderObject.Items);
                        }
                        if (orderObject.Pays != null && orderObject.Pays.Any())
                        {
                            database.InsertAll(orderObject.Pays);
                        }
                    }
                });
                await Task.Delay(5);
                LogUtil.Info($"保存3耗时<{sw.ElapsedMilliseconds}>");
                // Only pays whose No matches the ALIPAY, WEIXIN or CARD constants have their
                // online pay log marked finsh, keyed by the pay's PayNo, VoucherNo and TradeNo.
                // These updates run after the inserts, so a failure here is reported as a failed
                // save even though the order rows are already stored.
                if (orderObject.Pays.Exists(x => x.No == BusinessConsts.PAYMODE_CODE_ALIPAY || x.No == BusinessConsts.PAYMODE_CODE_WEIXIN || x.No == BusinessConsts.PAYMODE_CODE_CARD))
                {
                    var list = orderObject.Pays.FindAll(x => x.No == BusinessConsts.PAYMODE_CODE_ALIPAY || x.No == BusinessConsts.PAYMODE_CODE_WEIXIN || x.No == BusinessConsts.PAYMODE_CODE_CARD);
                    foreach (var item in list)
                    {
                        await OnLinePayLogBusiness.Instance.UpdatePayLogQuoteStatus(item.PayNo, item.VoucherNo, OnlinePayQuoteStatusEnum.finsh, item.TradeNo, item.PayNo);
                    }
                }
                LogUtil.Info($"保存4耗时<{sw.ElapsedMilliseconds}>");
                //触发订单上传
                BusinessConsts.UploadData4Order = true;
                LogUtil.Info($"保存5耗时<{sw.ElapsedMilliseconds}>");
            }
            catch (Exception ex)
            {
                // The failure copy gets the _fail suffix, so it sits next to the backup written
                // before the inserts instead of overwriting it.
                isException = true;
                WriteOrder2File(orderObject.Id, orderObject.Serialize(), true);
                LogUtil.Error(ex, "订单保存异常");
                ex.Source += orderObject.Serialize();
            }
            finally
            {
                long elapsedMs = sw.ElapsedMilliseconds;
                LogUtil.Info($"订单保存耗时<{elapsedMs}>");
            }
            return isException;
        }

        /// <summary>
        /// Writes orderJson to OrderFileDataPath/&lt;today as yyyy-MM-dd&gt;/&lt;orderId&gt;, or to
        /// &lt;orderId&gt;_fail when isFail is set, and creates the day folder on first use.
        /// WriteAllText replaces an existing file, so saving the same order twice on one day keeps
        /// only the latest JSON. Returns false on success and true if any IO step throws; the
        /// exception is logged, not rethrown.
        /// </summary>
        public bool WriteOrder2File(string orderId, string orderJson, bool isFail = false)
        {
            var isException = false;
            LogUtil.Info($"订单<{orderId}>准备写入文件系统");
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                var dateFolderPath = System.IO.Path.Combine(BusinessConsts.OrderFileDataPath, DateTime.Now.ToString("yyyy-MM-dd"));
                if (!System.IO.Directory.Exists(dateFolderPath))
                    System.IO.Directory.CreateDirectory(dateFolderPath);
                string localFilename = System.IO.Path.Combine(dateFolderPath, orderId);
                if (isFail)
                    localFilename = System.IO.Path.Combine(dateFolderPath, orderId + "_fail");
                System.IO.File.WriteAllText(localFilename, orderJson);
                return isException;
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "订单写文件系统异常");
            }
            finally
            {
                sw.Stop();
                LogUtil.Info($"订单<{orderId}>写入文件系统耗时<{sw.ElapsedMilliseconds}>");
            }
            return isException;
        }

        /// <summary>
        /// Rebuilds a stored order together with its child rows. When both arguments are given, the
        /// tradeNo lookup runs second and replaces the Id result. It matches any order whose
        /// TradeNo contains tradeNo and keeps the one with the latest SaleDate. Returns null when
        /// nothing matches. If a query throws, the exception is logged and whatever orderObject
        /// held at that point is returned.
        /// </summary>
        public async Task<OrderObject> BuilderOrderObject(string orderId, string tradeNo = null)
        {
            OrderObject orderObject = null;
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                List<OrderItem> items = null; ;
                List<OrderPay> pays = null;
                List<PromotionItem> promotionItems = null;
                List<PromotionOrder> promotionorders = null;
                List<FlavorItem> flavors = null;
                List<OrderItemPay> itempays = null;
                List<ProductExt> productexts = null;
                //获取产品信息
                productexts = ProductBusiness.Instance.GetPosCanSaleProduct();
                if (!string.IsNullOrEmpty(orderId))
                {
                    var tmplistorders = await Query<OrderObject>(x =>
                        x.Id == orderId);
                    orderObject = tmplistorders?.FirstOrDefault();
                }
                if (!string.IsNullOrEmpty(tradeNo))
                {
                    var tmplistorders1 = await Query<OrderObject>(x=>x.TradeNo.Contains(tradeNo));
                    orderObject = tmplistorders1?.OrderByDescending(d => d.SaleDate)?.FirstOrDefault();
                }
                if (orderObject != null)
                {
                    // orderId is reset to the found order's Id so that the child queries also work
                    // when the order was located by tradeNo.
                    orderId = orderObject.Id;
                    items = await Query<OrderItem>(x => x.OrderId == orderId);
                    pays = await Query<OrderPay>(x => x.OrderId == orderId);
                    promotionItems = await Query<PromotionItem>(x => x.OrderId == orderId);
                    promotionorders = await Query<PromotionOrder>(x => x.OrderId == orderId);
                    flavors = await Query<FlavorItem>(x => x.OrderId == orderId);
                    itempays = await Query<OrderItemPay>(x => x.OrderId == orderId);
                }
                // Lists left null because no order was found are replaced with empty ones.
                if (promotionorders == null)
                    promotionorders = new List<PromotionOrder>();
                if (promotionItems == null)
                    promotionItems = new List<PromotionItem>();
                if (flavors == null)
                    flavors = new List<FlavorItem>();
                if (productexts == null)
                    productexts = new List<ProductExt>();
                if (itempays == null)
                    itempays = new List<OrderItemPay>();
                if (orderObject != null)
                {
                    orderObject.Items = items;
                    orderObject.Pays = pays;
                    orderObject.Promotions = promotionorders;
                    // Child rows are matched to items in memory by ItemId. List.FindAll returns an
                    // empty list rather than null, so every item ends with non-null Flavors,
                    // ItemPayList and Promotions. An item whose ProductId is not among the
                    // sellable products gets an empty ProductExt instead of null.
                    foreach (var orderItem in items)
                    {
                        orderItem.Flavors = flavors.FindAll(x => x.ItemId == orderItem.Id);
                        if (orderItem.Flavors == null)
                            orderItem.Flavors = new List<FlavorItem>();
                        orderItem.ItemPayList = itempays.FindAll(x => x.ItemId == orderItem.Id);
                        if (orderItem.ItemPayList == null)
                            orderItem.ItemPayList = new List<OrderItemPay>();
                        orderItem.Promotions = promotionItems.FindAll(x => x.ItemId == orderItem.Id);
                        if (orderItem.Promotions == null)
                            orderItem.Promotions = new List<PromotionItem>();
                        orderItem.ProductExt = productexts.FirstOrDefault(x => x.Id == orderItem.ProductId);
                        if (orderItem.ProductExt == null)
                            orderItem.ProductExt = new ProductExt();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "构建订单对象发生异常");
            }
            finally
            {
                sw.Stop();
                LogUtil.Info($"构建订单对象耗时<{sw.ElapsedMilliseconds}>");
            }
            return orderObject;
        }
        /// <summary>
        /// Holds an order. It saves the order through SaveOrderTemp and, only when that succeeded,
        /// passes the order and the new OrderTemp to DoPrintOrderTempTicket. Item1 of the result is
        /// true on success, unlike the return value of SaveOrderObject. If the print call throws,
        /// the error is logged and the tuple from the save is still returned.
        /// </summary>
        public async Task<Tuple<Boolean, OrderTemp>> OrderTempFinished(OrderObject orderObject)
        {
            var isException = new Tuple<Boolean, OrderTemp>(false, null);

            try
            {
                //保存活单
                isException = await SaveOrderTemp(orderObject);
                //打印工单

                if (isException.Item1)
                {
                    await Instance.DoPrintOrderTempTicket(orderObject, isException.Item2);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, $"保存挂单信息异常");
            }
            return isException;
        }
        /// <summary>
        /// Copies the order's header fields and the current tenant, store, POS and worker into a
        /// new OrderTemp with an id from SnowFlakeUtil, then inserts it under _lock. Unlike
        /// SaveOrderObject, a new number replaces any existing OrderNo whenever numbering is on.
        /// The number is set before OrderJson is serialized, so the stored JSON carries it. Returns
        /// (true, orderTemp) on success and (false, orderTemp) after a logged exception.
        /// </summary>
        async Task<Tuple<Boolean, OrderTemp>> SaveOrderTemp(OrderObject orderObject)
        {
            bool isException = false;
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            OrderTemp orderTemp = new OrderTemp();
            try
            {
                orderTemp.Id = SnowFlakeUtil.GetId().ToString();
                orderTemp.TenantId = BusinessDataCache.Cache.Authc.TenantId;
                orderTemp.StoreId = BusinessDataCache.Cache.Authc.StoreId;
                orderTemp.OrderId = orderObject.Id;
                orderTemp.TradeNo = orderObject.TradeNo;
                orderTemp.TableNo = orderObject.TableNo;
                orderTemp.TableName = orderObject.TableName;
                orderTemp.Paid = orderObject.PaidAmount;
                orderTemp.TotalQuantity = orderObject.TotalQuantity;
                orderTemp.WorkerNo = orderObject.WorkerNo;
                orderTemp.WorkerName = orderObject.WorkerName;
                orderTemp.PosNo = BusinessDataCache.Cache.Authc.PosNo;
                orderTemp.SaleDate = orderObject.SaleDate;
                orderTemp.Memo = orderObject.Remark;
                if (BusinessDataCache.Cache.GlobalConfigBoolValue("tickets_number_enable"))
                {
                    var orderNo = await GenerateOrderNo();
                    if (!string.IsNullOrEmpty(orderNo))
                    {
                        orderObject.OrderNo = orderNo;
                    }
                    else
                    {
                        LogUtil.Error("生成序号为空");
                    }
                }
                orderTemp.OrderJson = orderObject.Serialize();
                orderTemp.CreateUser = BusinessConsts.Worker.Name;
                orderTemp.CreateDate = DateTimeUtil.GetNowFormat();
                lock (_lock)
                {
                    Insert(orderTemp);
                }
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, $"订单<{orderObject.TradeNo}>挂单发生异常");
            }
            return new Tuple<Boolean, OrderTemp>(!isException, orderTemp);
        }

        /// <summary>
        /// Prints from a deep copy, so later edits to orderObject cannot change what is printed.
        /// Printing happens only when the gua_order_print line sales setting equals "1". The async
        /// lambda is passed as an Action, so Task.Run completes once the lambda reaches its first
        /// await. Printing then continues in the background, this method returns before it
        /// finishes, and exceptions thrown while printing do not reach this catch.
        /// </summary>
        public async Task DoPrintOrderTempTicket(OrderObject orderObject, OrderTemp orderTemp, bool isRePrint = false)
        {
            try
            {
                var copyOrderObject = ObjectCopyUtil.DeepCloneByEmit(orderObject);
                await Task.Run(new Action(async () =>
                {
                    var gua_order_print = BusinessDataCache.Cache.GetLineSalesSetting("gua_order_print");
                    if (!string.IsNullOrEmpty(gua_order_print) && gua_order_print.Equals("1"))
                    {

                        await PrintHelper.PrintHangCheckoutTicket(PrintTicketEnum.挂单, copyOrderObject, isRePrint);
                    }
                }));
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "打印挂单小票异常");
            }
        }

        /// <summary>
        /// 自动生成序号规则：由 配置项 tickets_number_digit 、tickets_number_value、tickets_number_autoincrease 配置
        /// 序号位数: tickets_number_digit 默认 空/0  时= 5位长度，否则就是填写的值
        /// 最大值9：0-9，两位=99,3位999,4位=9999,5位=99999
        /// 起始编号：tickets_number_value ,若 小于起始编号，则会重置为起始编号
        /// 推订单时，使用该规则自动生成订单编号保存
        /// </summary>
        public async Task<string> GenerateOrderNo()
        {
            // asyncLock serializes callers, so two orders cannot read the same stored counter and
            // receive the same number. The lock is released in finally even if the query or the
            // write throws.
            await asyncLock.WaitAsync();
            try
            {
                //初始值
                var val = 0;
                //序号位数
                var len = BusinessDataCache.Cache.GetConfigIntValue("tickets_number_digit");
                //最大值
                var maxVal = GetMaxValueByLength(len);
                // The counter lives in the Config row with group business and key order_no: Values
                // holds the last number issued and ModifyDate decides whether it is from today. A
                // row from an earlier day restarts the count. When no row exists, a new one is
                // built here and saved by InsertOrReplace below.
                var cfg = (await Query<Config>(x => x.Group == "business" && x.Keys == "order_no")).FirstOrDefault();
                if (cfg != null)
                {
                    DateTime modifyDate = DateTime.Now;
                    // If ModifyDate does not parse, TryParse sets modifyDate to DateTime.MinValue
                    // rather than keeping Now, so the date check fails and the counter restarts.
                    DateTime.TryParse(cfg.ModifyDate, out modifyDate);
                    //序号每天都会变会重置为1，不是今天生成的序号，不要累加
                    if (DateTime.Now.Date.CompareTo(modifyDate.Date) != 0)
                    {
                        val = 0;
                    }
                    else
                    {
                        int.TryParse(cfg.Values, out val);
                    }
                }
                else
                {
                    cfg = new Config()
                    {
                        Id = SnowFlakeUtil.GetId().ToString(),
                        TenantId = BusinessConsts.Worker.TenantId,
                        Group = "business",
                        Keys = "order_no",
                    };
                }
                // Worked example with tickets_number_digit set to 3, which gives a maxVal of 999.
                // A stored 998 from today becomes 999. A stored 999 becomes 1000 and wraps to 1.
                // If tickets_number_value is 100, the wrapped 1 is raised to 100 and returned as
                // "100". A result of 7 with the default start value of 1 is returned as "007".
                val = Interlocked.Increment(ref val);
                if (maxVal != 0 && val > maxVal)
                {
                    val = 1;
                }
                var valfrom = BusinessDataCache.Cache.GetConfigIntValue("tickets_number_value", 1);
                // The start value is applied only if it fits under maxVal. For example, a start of
                // 1000 with three digits is ignored and numbering begins at 1.
                if (maxVal >= valfrom && val < valfrom)
                {
                    val = valfrom;
                }
                cfg.Values = val.ToString();
                await InsertOrReplace(cfg);
                // A digit count of 0 gives a maxVal of 99999, but PadLeft(0) adds no zeros, so the
                // number comes back at its natural length.
                return val.ToString().PadLeft(len, '0');
            }
            finally
            {
                asyncLock.Release();
            }
        }
        /// <summary>
        /// Maps a digit count to the largest number that many digits can show. Any count other than
        /// 1 to 4, including 0, a negative count or one above 5, falls back to 99999.
        /// </summary>
        static int GetMaxValueByLength(int len)
        {
            switch (len)
            {
                case 1:
                    return 9;
                case 2:
                    return 99;
                case 3:
                    return 999;
                case 4:
                    return 9999;
                case 5:
                default:
                    return 99999;
            }
        }


        /// <summary>
        /// Lowers an item's absolute quantity by one, never below 1, and sets the sign: existing
        /// items get a negative quantity and all others a positive one. For example, 3 becomes 2, 1
        /// stays 1, and an existing item at -3 becomes -2. Returns the changed item followed by any
        /// bundle children it updated. On exception the error is logged and the list built so far
        /// is returned.
        /// </summary>
        public List<OrderItem> QuantityMinus(OrderObject orderObject, OrderItem orderItem)
        {
            bool isException = false;
            List<OrderItem> orderItems = new List<OrderItem>();
            try
            {
                decimal quantity = Math.Abs(orderItem.Quantity) - 1;
                if (quantity <= 0)
                    quantity = 1;
                if (orderItem.CashierAction == CashierAction.existing)
                    orderItem.Quantity = 0 - quantity;
                else
                    orderItem.Quantity = quantity;
                orderItems.Add(orderItem);
                // The item must be in orderObject.Items. Otherwise IndexOf returns -1 and the
                // indexer throws into the catch.
                var index = orderObject.Items.IndexOf(orderItem);
                orderObject.Items[index] = orderItem;
                // For a bundle parent, each child row with this ParentId has its quantity and
                // surcharge recomputed from the parent's new signed quantity. For example, a
                // parent quantity of 2 with SuitQuantity 3 and SuitAddPrice 1.5 gives a child
                // Quantity of 6 and a SuitAmount of ToRound(3).
                if (orderItem.RowType == OrderRowType.捆绑主)
                {
                    foreach (var suit in orderObject.Items.FindAll(x => x.ParentId == orderItem.Id && x.RowType == OrderRowType.捆绑明))
                    {
                        suit.SuitAmount = ToRound(orderItem.Quantity * suit.SuitAddPrice);
                        suit.Quantity = orderItem.Quantity * suit.SuitQuantity;
                        var suitindex = orderObject.Items.IndexOf(suit);
                        orderObject.Items[suitindex] = suit;
                        orderItems.Add(suit);
                    }
                }
            }
            catch (Exception ex)
            {
                isException = true;
                LogUtil.Error(ex, "数量减业务异常");
            }
            finally
            {
            }
            return orderItems;
        }

        /// <summary>
        /// 根据单号查询订单信息
        /// </summary>
        /// <param name="tradeNo"> 单号 </param>
        /// <returns> 订单数据源 </returns>
        public async Task<List<OrderObject>> GetOrderByTradeNo(string tradeNo)
        {
            // Takes asyncLock, the same lock GenerateOrderNo uses, and then _lock, so lookups wait
            // while a number is being generated. tradeNo is bound to the ? placeholder and matched
            // by equality, unlike the Contains match in BuilderOrderObject. The query is waited on
            // through .Result inside the lock. A failure is logged and an empty list is returned.
            await asyncLock.WaitAsync();
            try
            {
                string desc = "根据单号查询订单信息 tradeNo:" + tradeNo;
                LogUtil.Debug(desc);
                var orderObjects = new List<OrderObject>();
                try
                {
                    var conditionSql = new StringBuilder();
                    conditionSql.Append(" where tradeNo = ?");
                    lock (_lock)
                    {
                        orderObjects = this.Query<OrderObject>($@"select * from pos_order " + conditionSql.ToString(), tradeNo).Result;
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, desc);
                }
                return orderObjects;
            }
            finally
            {
                asyncLock.Release();
            }
        }

        /// <summary>
        /// Applies the single-item rule of CalculateMaling to the line amount. If that changes the
        /// amount, it turns the result into a disabled offline 单品议价 promotion whose BargainPrice is
        /// the new unit price. The result is negated before being added, so a positive result
        /// lowers the amount. For example, SalePrice 10.5 and Quantity 2 give 21; a result of 1
        /// makes 20 and a BargainPrice of ToRound(10, 3). An existing 单品议价 promotion is reused;
        /// otherwise a new one is appended, which requires Promotions to be non-null.
        /// </summary>
        public void AddMalingPromotion(OrderItem orderItem)
        {
            var amount = orderItem.SalePrice * orderItem.Quantity;
            var resultVal = OrderBusiness.Instance.CalculateMaling(amount, "malingSingleRule", "malingSignleEnable") * decimal.MinusOne;
            if (resultVal != 0)
            {
                amount += resultVal;
                var bargainPrice = ToRound(amount / orderItem.Quantity, 3);
                PromotionItem promotion = null;
                if (orderItem.Promotions != null)
                {
                    if (orderItem.Promotions.Exists(x => x.PromotionType == PromotionType.单品议价))
                    {
                        promotion = orderItem.Promotions.Find(x => x.PromotionType == PromotionType.单品议价);
                        promotion.CreateUser = BusinessConsts.Worker.No;
                        promotion.CreateDate = DateTimeUtil.GetNowFormat();
                    }
                }
                if (promotion == null)
                {
                    promotion = PromotionBusiness.NewPromotion(orderItem, PromotionType.单品议价);
                    orderItem.Promotions.Add(promotion);
                }

                promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                promotion.BargainPrice = bargainPrice;
                promotion.Reason = "单品抹零";
                promotion.Enabled = false;
            }
        }

        /// <summary>
        /// Returns whether a card payment limit applies and the limit amount. A limit on the
        /// member's default card type takes priority and returns at once. Otherwise the MEMBER
        /// system settings apply when posLimitAmountCheck is "1". Type 1 is a percentage of
        /// ReceivableAmount and type 2 a fixed amount; for example, a receivable of 200 with 30
        /// under type 1 gives 60. Any other type still reports the limit as enabled, with an amount
        /// of 0.
        /// </summary>
        public Tuple<Boolean, Decimal> CardPayLimitAmount(OrderObject order)
        {
            var LimitEnable = false;
            Decimal LimitAmount = 0;
            if (order.Member != null)
            {
                // When Member is set, DefaultCard must be non-null, because its CardTypeId is read
                // directly.
                var card = order.Member.DefaultCard;
                var cardtype = BusinessDataCache.Cache.MemberCardTypes.FirstOrDefault(x => x.Id == card.CardTypeId);
                if (cardtype != null && cardtype.EnabledLimitPayAmount == (int)TrueOrFalse.Success)
                {
                    var limitType = cardtype.LimitPayAmountType;
                    var amount = cardtype.LimitPayAmount;
                    switch (limitType)
                    {
                        case 1:
                            LimitAmount = order.ReceivableAmount * (amount / 100);
                            break;
                        case 2:
                            LimitAmount = amount;
                            break;
                    }
                    LimitEnable = true;
                    return new Tuple<bool, decimal>(LimitEnable, LimitAmount);
                }
            }
            var memberlimitvip = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "posLimitAmountCheck");
            if (!string.IsNullOrEmpty(memberlimitvip) && memberlimitvip.Equals("1"))
            {
                var limitType = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "limitType");
                var limitAmount = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "limitAmount");
                if (!string.IsNullOrEmpty(limitType) && !string.IsNullOrEmpty(limitAmount))
                {
                    switch (limitType)
                    {
                        case "1": //金额比例
                            // limitAmount is read with decimal.Parse, which throws on a
                            // non-numeric setting; nothing in this method catches that exception.
                            LimitAmount = order.ReceivableAmount * (decimal.Parse(limitAmount) / 100);
                            break;
                        case "2":
                            LimitAmount = decimal.Parse(limitAmount);
                            break;
                    }
                    LimitEnable = true;
                }
            }
            return new Tuple<Boolean, Decimal>(LimitEnable, LimitAmount);
        }

        /// <summary>
        /// Chooses a pay mode from the first two characters of a payment code that is at least 16
        /// characters long. Prefixes 10 to 19 map to the WEIXIN pay mode, 25 to 30 to ALIPAY and 62
        /// to YUNSHANFU. Prefix 99 maps to CARD only when the code is exactly 18 characters long.
        /// Shorter codes and any other prefix return null. For example, an 18-character code
        /// starting with 13 gives the WEIXIN pay mode.
        /// </summary>
        public PayMode GetSearchValuePayMode(string payCode)
        {
            PayMode paymode = null;
            if (!string.IsNullOrEmpty(payCode))
            {
                if (payCode.Length >= 16)
                {
                    var Ecode = payCode.Substring(0, 2);
                    switch (Ecode)
                    {
                        case "10":
                        case "11":
                        case "12":
                        case "13":
                        case "14":
                        case "15":
                        case "16":
                        case "17":
                        case "18":
                        case "19":
                            //微信
                            paymode = GetPayMode(BusinessConsts.PAYMODE_CODE_WEIXIN);
                            break;
                        case "25":
                        case "26":
                        case "27":
                        case "28":
                        case "29":
                        case "30":
                            //支付宝
                            paymode = GetPayMode(BusinessConsts.PAYMODE_CODE_ALIPAY);
                            break;
                        case "62":
                            //云闪付
                            paymode = GetPayMode(BusinessConsts.PAYMODE_CODE_YUNSHANFU);
                            break;
                        case "99":
                            if (payCode.Length == 18)
                            {
                                paymode = GetPayMode(BusinessConsts.PAYMODE_CODE_CARD);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            return paymode;
        }
    }
}
