/*
 * Handles the deposit side of a POS: finding a finished sale, working out how much of each spec
 * can still be deposited, saving a new deposit, and sending a pickup to the server.
 * QueryDepositItems reads the sale, its lines, its return orders and earlier deposits from SQLite,
 * and nets them per spec. CreateDeposit takes a sale order and chosen rows, checks each row's Id
 * against the order's lines, inserts one pos_deposit_order row in a transaction, then starts the
 * upload job and a background print. TakeDeposit builds a pickup record and posts it through
 * DepositOrderApi. Deposit and batch numbers come from OrderBusiness daily serials.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Transactions;

using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Tasks;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

using SQLite;

namespace DALLALIN.RENRIRA.Android.Business;

public class DepositBusiness : BaseBusiness
{
    /// <summary>
    /// Guards the lazy creation of the shared instance.
    /// </summary>
    private static readonly object _lock = new object();
    private static DepositBusiness _instance = null;
    public static DepositBusiness Instance
    {
        get
        {
            // Double-checked locking: the outer check skips the lock once the instance exists, and
            // the inner check stops two threads that both passed the outer check from each
            // constructing one.
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new DepositBusiness();
                    }
                }
            }

            return _instance;
        }
    }

    public Task<Tuple<OrderObject, List<DepositOrderItem>>> QueryDepositItems(string keyword)
    {

        // Runs on the thread pool; any exception is logged and rethrown, so the returned task
        // faults with it.
        return Task.Run<Tuple<OrderObject, List<DepositOrderItem>>>(async () =>
        {
            try
            {
                if (string.IsNullOrEmpty(keyword))
                {
                    throw new MessageException($"请输入查询条件");
                }

                // Sales already in 已支付 status match the query but are then rejected by the
                // 已完成 check, so they end in a status error rather than "not found".
                int completeOrder = (int)OrderStatus.已完成;
                int depositPay = (int)OrderStatus.已支付;
                StringBuilder strSql = new StringBuilder();
                // The same keyword is bound to all three parameters, so it matches a member
                // mobile, a card face number or a trade number; only the sale with the latest
                // finishDate is kept.
                strSql.Append(@"SELECT * FROM pos_order where (memberMobileNo = @0 or cardFaceNo = @1 or tradeNo=@2) ");
                strSql.Append($@" and (orderStatus = {completeOrder} or orderStatus = {depositPay}) ");
                strSql.Append(@" order by finishDate DESC LIMIT 1");
                List<DepositOrder>? depositOrders = null;
                OrderObject? orderObject = await this.FirstOrDefault<OrderObject>(strSql.ToString(), keyword, keyword, keyword);
                if (orderObject != null)
                {
                    // Only lines with stockFlag = 1 are loaded, so other lines never count toward
                    // depositable quantity.
                    orderObject.Items = await Query<OrderItem>("SELECT * FROM pos_order_item where orderId = @0 and stockFlag = 1", orderObject.Id);

                    // Earlier deposits are found by trade number; their OrderJson supplies the
                    // already-deposited quantities further down.
                    depositOrders = await Query<DepositOrder>("SELECT * FROM pos_deposit_order where tradeNo = @0 ", orderObject.TradeNo);
                }
                if (orderObject == null)
                {
                    throw new MessageException("没有查询到可寄存订单信息");
                }
                else if (orderObject.OrderStatus == OrderStatus.已退单)
                {
                    throw new MessageException("已退单不能寄存，请确认！");
                }
                else if (orderObject.OrderStatus != OrderStatus.已完成)
                {
                    throw new MessageException($"订单状态为[{orderObject.OrderStatus.ToStr()}]，不能寄存！");
                }

                // Payment rows are dropped so only product lines are merged.
                List<OrderItem> saleProducts = orderObject.Items.FindAll(x => x.RowType != OrderRowType.Pay);
                var itemDic = new Dictionary<string, OrderItem>();
                //重复规格的，需要合并
                foreach (var item in saleProducts)
                {
                    // The first line of a spec is stored as is; later lines of that spec add into
                    // it, rounded to 3 places. For example, spec A lines of 1 and 2 become one
                    // entry of 3 that keeps the first line's Id. Because that entry is the same
                    // object held in orderObject.Items, the merged quantity also shows on the
                    // order returned to the caller.
                    OrderItem item1 = item;
                    if (itemDic.ContainsKey(item.SpecId))
                    {
                        item1 = itemDic[item.SpecId];
                        item1.Quantity = OrderUtils.ToRound(item1.Quantity + item.Quantity, 3);
                    }
                    itemDic[item.SpecId] = item1;
                }

                List<OrderItem>? rerundItems = null;
                strSql = new StringBuilder();
                // Return orders point back to this sale through orgTradeNo and must be in 已退单
                // status.
                strSql.Append($@"SELECT * FROM pos_order where orgTradeNo=@0 and orderStatus = {(int)OrderStatus.已退单} ");
                List<OrderObject> orderRerundObjs = await Query<OrderObject>(strSql.ToString(), orderObject.TradeNo);
                if (orderRerundObjs.Count > 0)
                {
                    //存在退货单
                    string orderIds = "";
                    // Builds a quoted IN list: ids a and b give ",'a','b'", Substring(1) strips
                    // the leading comma, and the result is "('a','b')". This only runs when at
                    // least one return exists, so there is always a comma to strip.
                    orderRerundObjs.ForEach(x =>
                    {
                        orderIds += ",'" + x.Id + "'";
                    });
                    orderIds = orderIds.Substring(1);
                    orderIds = $"({orderIds})";

                    strSql = new StringBuilder();
                    strSql.Append($@"SELECT * FROM pos_order_item where orderId in {orderIds} ");
                    // Loads every line of those return orders, with no row-type or stockFlag
                    // filter.
                    rerundItems = await Query<OrderItem>(strSql.ToString());
                }

                //已退单中，计算是否还有多余的库存,需要叠加上去
                if (rerundItems != null && rerundItems.Count > 0)
                {
                    // Each return line's quantity is added, as stored, to the entry with the same
                    // spec, so whatever sign the return lines carry passes straight into the net.
                    // Specs that are absent from the sale are ignored, and no rounding is applied
                    // here.
                    foreach (OrderItem rerund in rerundItems)
                    {
                        foreach (var db in itemDic.Values)
                        {
                            if (rerund.SpecId.Equals(db.SpecId))
                            {
                                db.Quantity = db.Quantity + rerund.Quantity;
                            }
                        }
                    }
                }

                List<DepositOrderItem> items = new List<DepositOrderItem>();
                Dictionary<string, decimal> depositQtyDic = new Dictionary<string, decimal>();
                //获取已寄存的数量
                if (depositOrders != null && depositOrders.Count > 0)
                {
                    // Each earlier deposit stores its rows as a JSON list of DepositOrderItem;
                    // quantities are summed per spec across all deposits of the trade.
                    foreach (var depositOrder in depositOrders)
                    {
                        List<DepositOrderItem> prevList = JsonUtils.Deserialize<List<DepositOrderItem>>(depositOrder.OrderJson);
                        foreach (DepositOrderItem item in prevList)
                        {
                            //若该规格商品已存在则叠加数量
                            if (depositQtyDic.ContainsKey(item.SpecId))
                            {
                                depositQtyDic[item.SpecId] = depositQtyDic[item.SpecId] + item.Quantity;
                            }
                            else
                            {
                                depositQtyDic[item.SpecId] = item.Quantity;
                            }
                        }
                    }
                }

                // 转输出list (多颜色尺码售卖需要合并为一款商品输出)
                foreach (var entity in itemDic.Values)
                {
                    // Specs whose net sale quantity is zero or below are left out of the result.
                    if (entity.Quantity > 0)
                    {
                        DepositOrderItem row = new DepositOrderItem();
                        row.Id = entity.Id;
                        row.ProductId = entity.ProductId;
                        row.ProductNo = entity.BarCode;
                        row.ProductName = entity.ProductName;
                        row.SpecId = entity.SpecId;
                        row.SpecName = entity.SpecName;
                        row.SaleQuantity = entity.Quantity;
                        row.DepositQuantity = 0;

                        if (depositQtyDic.ContainsKey(entity.SpecId))
                        {
                            row.DepositQuantity = depositQtyDic[entity.SpecId];
                        }
                        // Remaining quantity is sale minus already deposited, rounded to 3 places
                        // and not clamped: a sale of 3 with 1.5 deposited gives 1.5, while 3
                        // deposited against a sale of 2 gives -1.
                        row.Quantity = OrderUtils.ToRound(row.SaleQuantity - row.DepositQuantity, 3);
                        items.Add(row);
                    }
                }

                List<DepositOrderItem> results = ObjectCopyUtil.DeepCloneByEmit(items);
                return new Tuple<OrderObject, List<DepositOrderItem>>(orderObject, results);
            }

            catch (Exception ex)
            {
                // Logged and rethrown, so a MessageException still reaches the caller with its
                // text.
                LogUtil.Error(ex, $"寄存查询销售订单异常：");
                throw;
            }
        });
    }

    public async Task<DepositOrder> CreateDeposit(OrderObject order, List<DepositOrderItem> items)
    {
        return await Task.Run<DepositOrder>(async () =>
        {
            decimal totalQuantity = 0;

            try
            {
                //关联上客户的订单ID及单号
                List<DepositOrderItem> orderItems = ObjectCopyUtil.DeepCloneByEmit(items);
                // Each row gets its own batch number from a separate serial call. A row whose Id
                // is not among the order's lines aborts the whole call before anything is saved.
                foreach (var item in orderItems)
                {
                    item.BusinessNo = await GenerateDepositBatchNo();
                    OrderItem? saleOrderItem = order.Items.Find(t => t.Id == item.Id);
                    if (saleOrderItem == null)
                    {
                        throw new MessageException("数据异常，订单商品不存在！");
                    }
                    // The stored copy carries DepositQuantity 0; already-deposited amounts are
                    // recomputed from OrderJson at query time rather than kept here.
                    item.DepositQuantity = 0;

                    totalQuantity += item.Quantity;
                }

                // Only the summed total is checked, so the call is rejected when the total is zero
                // or below.
                if (totalQuantity <= 0)
                {
                    throw new MessageException("请输入商品寄存数量");
                }

                DepositOrder depositOrder = new DepositOrder();
                depositOrder.Id = SnowFlakeUtil.GetIdStr();

                //查询会员信息
                try
                {
                    // Item2 of the result holds the member; only when it is present are MemberId
                    // and CardNo filled, and any failure here is logged and swallowed.
                    var memberInfo = await MemberBusiness.Instance.QueryMemberInfo(order.MemberMobileNo);
                    //放在一个try 里面，不影响后续操作执行。
                    if (memberInfo != null && memberInfo.Item2 != null)
                    {
                        var m_queryMember = memberInfo.Item2;
                        depositOrder.MemberId = m_queryMember.Id;
                        depositOrder.CardNo = m_queryMember.CardNo;
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, $"新建寄存-查询会员失败 手机号:[{order.MemberMobileNo}]");
                }
                depositOrder.TenantId = BusinessConsts.TenantId;
                depositOrder.OrderId = order.Id;
                depositOrder.TradeNo = order.TradeNo;
                // Every deposit of the same trade shares one OrderNo: the first deposit generates
                // a new number, and later ones reuse the number found on an existing row.
                DepositOrder? prevDo = await this.FirstOrDefault<DepositOrder>($"select * from pos_deposit_order where tradeNo = @0 ", order.TradeNo);
                if (prevDo != null)
                {
                    depositOrder.OrderNo = prevDo.OrderNo;
                }
                else
                {
                    depositOrder.OrderNo = await GenerateDepositNo();
                }
                totalQuantity = OrderUtils.ToRound(totalQuantity, 3);
                depositOrder.TotalQuantity = totalQuantity;

                depositOrder.StoreId = BusinessConsts.StoreId;
                depositOrder.StoreNo = BusinessConsts.StoreNo;
                depositOrder.StoreName = BusinessConsts.StoreName;

                depositOrder.MemberName = order.MemberName;
                depositOrder.CardfaceNo = order.CardFaceNo;
                depositOrder.Mobile = order.MemberMobileNo;

                depositOrder.WorkerId = BusinessConsts.Worker.Id;
                depositOrder.WorkerNo = BusinessConsts.Worker.No;
                depositOrder.WorkerName = BusinessConsts.Worker.Name;

                depositOrder.PosNo = BusinessConsts.PosNo;

                depositOrder.SetDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // The serialized rows, including their batch numbers, are what QueryDepositItems
                // later reads back to sum deposited quantities.
                depositOrder.OrderJson = JsonUtils.Serialize(orderItems);

                LogUtil.Info($@"订单[{order.TradeNo}]  开始保存寄存订单[{depositOrder.OrderNo}]");

                // The single insert runs inside a transaction; the upload and print below start
                // only after it returns.
                await this.ExecuteForTran(db =>
                {
                    db.Insert(depositOrder);

                    LogUtil.Info($@"订单[{order.TradeNo}]  寄存订单[{depositOrder.OrderNo}]保存成功！");
                });


                // The flag is set before the upload job is fetched and executed.
                BusinessConsts.UploadDepositData4Order = true;
                await JobManager.GetJob(typeof(DepositOrderUpload))?.Execute();

                // Printing is fire-and-forget; Items is attached only for the ticket, after
                // OrderJson has already been stored.
                _ = Task.Run(async () =>
                {
                    depositOrder.Items = orderItems;
                    await PrintHelper.PrintDepositTicket(PrintTicketEnum.寄存单, "寄存单", depositOrder);

                });

                return depositOrder;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "退货处理异常");
                throw;
            }
        });

    }

    /// <summary>
    /// 生成寄存订单号
    /// </summary>
    /// <returns></returns>
    private async Task<string> GenerateDepositNo()
    {
        string outDepositNo;

        // The serial comes from a daily sequence named deposit_no, shared with every caller of
        // this method.
        string serialNo = await OrderBusiness.Instance.GenerateSerialNumber(global::DALLALIN.RENRIRA.Android.Model.LongTimeEnum.Days, "business", "deposit_no");
        outDepositNo = $"{serialNo}";
        // When the serial is empty, the empty string is returned unchanged. Otherwise the result
        // is "9", then a yyMMddHHmmss timestamp, then the POS number, then the serial; for
        // example, POS "01" and serial "0001" give 9, twelve time digits, "01", "0001".
        if (!string.IsNullOrEmpty(outDepositNo))
        {
            outDepositNo = $"9{DateTime.Now.ToString("yyMMddHHmmss")}{BusinessDataCache.Cache.Authc.PosNo}{outDepositNo}";
        }
        return outDepositNo;
    }

    /// <summary>
    /// 生成取货批次号
    /// </summary>
    /// <returns></returns>
    private async Task<string> GenerateDepositBatchNo()
    {
        string outDepositBNo;

        // Uses its own daily sequence, deposit_batch_no.
        string serialNo = await OrderBusiness.Instance.GenerateSerialNumber(global::DALLALIN.RENRIRA.Android.Model.LongTimeEnum.Days, "business", "deposit_batch_no");
        outDepositBNo = $"{serialNo}";
        // Same layout as the deposit number but without the leading "9"; an empty serial is
        // returned as empty.
        if (!string.IsNullOrEmpty(outDepositBNo))
        {
            outDepositBNo = $"{DateTime.Now.ToString("yyMMddHHmmss")}{BusinessDataCache.Cache.Authc.PosNo}{outDepositBNo}";
        }
        return outDepositBNo;
    }

    public Task<bool> TakeDeposit(DepositOrder order, List<DepositOrderItem> items)
    {
        return Task.Run<bool>(async () =>
        {
            // A pickup is a new deposit record carrying the source deposit's OrderNo, trade and
            // member fields, with a fresh Id and a PickNo in deposit-number format.
            DepositOrder depositOrder = new DepositOrder();
            depositOrder.TenantId = BusinessConsts.TenantId;
            depositOrder.Id = SnowFlakeUtil.GetIdStr();
            depositOrder.OrderId = order.OrderId;
            depositOrder.TradeNo = order.TradeNo;
            depositOrder.OrderNo = order.OrderNo;
            depositOrder.PickNo = await GenerateDepositNo();
            depositOrder.MemberId = order.MemberId;
            depositOrder.MemberName = order.MemberName;
            depositOrder.Mobile = order.Mobile;
            depositOrder.CardNo = order.CardNo;
            depositOrder.CardfaceNo = order.CardfaceNo;
            depositOrder.WorkerId = BusinessConsts.Worker.Id;
            depositOrder.WorkerNo = BusinessConsts.Worker.No;
            depositOrder.WorkerName = BusinessConsts.Worker.Name;
            depositOrder.SetDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            decimal totalQuantity = 0;

            List<DepositOrderItem> contents = new List<DepositOrderItem>();
            // From each input row, only the product, spec and quantity fields are copied; the
            // client order, deposit number, time, member, store and worker fields all come from
            // the new record or the store settings.
            foreach (DepositOrderItem item in items)
            {
                decimal quantity = item.Quantity;
                totalQuantity += quantity;

                var aItem = new DepositOrderItem();
                aItem.ClientOrderId = depositOrder.OrderId;
                aItem.ClientTradeNo = depositOrder.TradeNo;
                aItem.DepositNo = depositOrder.OrderNo;
                aItem.HappendTime = depositOrder.SetDate;
                aItem.MemberId = depositOrder.MemberId;
                aItem.MemberName = depositOrder.MemberName;

                aItem.StoreId = BusinessConsts.StoreId;
                aItem.StoreNo = BusinessConsts.StoreNo;
                aItem.StoreName = BusinessConsts.StoreName;

                aItem.WorkerId = depositOrder.WorkerId;
                aItem.WorkerNo = depositOrder.WorkerNo;
                aItem.WorkerName = depositOrder.WorkerName;

                aItem.ProductId = item.ProductId;
                aItem.ProductNo = item.ProductNo;
                aItem.ProductName = item.ProductName;
                aItem.SpecId = item.SpecId;
                aItem.SpecName = item.SpecName;
                aItem.Quantity = quantity;

                contents.Add(aItem);
            }

            // Only an exact total of zero is rejected; the rows are not checked against the
            // remaining deposited quantity here.
            if (totalQuantity == 0)
            {
                throw new MessageException("请输入商品取货数量");
            }
            depositOrder.TotalQuantity = totalQuantity;
            depositOrder.Items = contents;

            //前台门店下没有该商品时不能取货
            List<ProductExt> prods = ProductBusiness.Instance.GetPosCanSaleProduct();
            // Every spec being picked up must appear in the store's sellable product list, or the
            // whole pickup is refused before any server call.
            foreach (DepositOrderItem item in contents)
            {
                List<ProductExt>? filters = prods.FindAll(x => x.SpecId == item.SpecId);
                if (filters == null || filters.Count == 0)
                {
                    throw new MessageException($"门店暂无[{item.ProductName}]商品，不能进行寄存取货");
                }
            }

            // Nothing is saved locally here; success is decided only by the server reply, where a
            // status of "1" returns true and any other value returns false.
            var res = await new DepositOrderApi().DepositOrderReceive(depositOrder);
            var status = res["status"];
            if (status.ToStr() == "1")
            {

                _ = Task.Factory.StartNew(() =>
              {
                  // The ticket shows the PickNo just generated above as its 寄存单号. The print
                  // call is not awaited, so its errors are not observed.
                  depositOrder.OrderNo = depositOrder.PickNo;
                  PrintHelper.PrintDepositTicket(PrintTicketEnum.寄存单, "取货单", depositOrder);
              });
                return true;
            }
            else
            {
                return false;
            }
        });
    }
}
