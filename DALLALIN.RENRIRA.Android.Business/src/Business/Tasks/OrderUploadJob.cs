/*
 * Uploads locally saved sales orders that are waiting to go to the server, a few at a time.
 * Execute is the entry point: it checks online state, a current worker, a static running flag and
 * a throttle counter, then calls UploadOrder. UploadOrder picks up to five waiting orders with the
 * fewest past failures and passes each to DoUpload. DoUpload reloads the full order, calls
 * CalculatePoint for member orders that have no added points yet, and flattens the order with
 * BuildUploadOrder into nested dictionaries inside an anonymous object. It then sends that through
 * CommonApi and writes the result code, message, error count and timestamps back to the local
 * record under a lock.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Business.Tasks
{
    /// <summary>
    /// The two static fields are shared by every instance of the job, while _lock is an instance
    /// field, so only Update calls made through the same instance are serialized against each
    /// other.
    /// </summary>
    public class OrderUploadJob : BaseJob
    {
        /// <summary>
        /// Set while a pass is in progress; a call that finds it set returns without doing
        /// anything.
        /// </summary>
        private static bool isRunning = false;

        /// <summary>
        /// Counts skipped passes while BusinessConsts.UploadData4Order is false, so a full upload
        /// still runs now and then even when no new order has raised the flag.
        /// </summary>
        private static int noUploadCount = 0;

        /// <summary>
        /// Returns without uploading when offline or when no worker is set. The worker check
        /// matters because DoUpload reads BusinessConsts.Worker.Name when it stamps each order.
        /// </summary>
        public override async Task Execute()
        {
            try
            {
                if (!BusinessConsts.Online)
                {
                    return;
                }
                if (BusinessConsts.Worker == null)
                {
                    return;
                }
                // The static flag is read here and only set on the next line.
                if (isRunning)
                {
                    return;
                }
                isRunning = true;
                // When the flag is false, the pass is skipped until the counter reaches 30.
                // Starting from 0, calls one to thirty only raise the counter to 30, and the
                // thirty-first call passes this test and uploads. When the flag is true, every
                // call uploads and the counter stays untouched.
                if (!BusinessConsts.UploadData4Order && noUploadCount < 30)
                {
                    noUploadCount++;
                    return;
                }

                // Five orders per pass keeps each run short. UploadOrder catches its own
                // exceptions, so control nearly always reaches the counter reset below.
                await UploadOrder(5);

                // Reset after an upload pass, so the next run of throttled skips starts again from
                // zero.
                noUploadCount = 0;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "上传订单任务发生异常");
            }
            finally
            {
                // Cleared in finally, so an exception or the throttled return after the flag was
                // set does not block later calls.
                isRunning = false;
            }
        }

        /// <summary>
        /// 上传订单
        /// </summary>
        /// <param name="limit">每一轮上传条数</param>
        private async Task UploadOrder(int limit)
        {
            try
            {
                // Only orders still in the WAIT state are loaded. An order leaves that set only
                // when DoUpload records a "0" status, so failed orders come back on later passes.
                var list = await OrderBusiness.Instance.Query<OrderObject>(x => x.UploadStatus == (int)UploadStatusEnum.WAIT);
                // Sorting by UploadErrors ascending before Take puts orders that have failed least
                // first. For example, pending orders with error counts 0, 4, 1, 7, 0, 2 give a
                // batch of 0, 0, 1, 2, 4, and the order with 7 waits until fewer than five
                // less-failed orders remain.
                list = list.OrderBy(x => x.UploadErrors).Take(limit).ToList();
                if (list != null && list.Count > 0)
                {
                    foreach (var order in list)
                    {
                        // Orders without a tenant are logged, counted in UploadErrors and skipped,
                        // so they move later in the sort and stay pending.
                        if (string.IsNullOrWhiteSpace(order.TenantId))
                        {
                            LogUtil.Error($"订单租户ID为空！{JsonUtils.Serialize(order)}");
                            // The error count is raised so this order sorts after cleaner ones in
                            // later batches. Its status stays WAIT, so it keeps coming back.
                            order.UploadErrors++;
                            lock (_lock)
                            {
                                OrderBusiness.Instance.Update(order);
                            }
                            continue;
                        }
                        await DoUpload(order);
                        // Blocks the current thread for a short pause between orders, on top of
                        // the awaited upload.
                        Thread.Sleep(10);
                    }
                }
                else
                {
                    // Nothing is waiting, so the flag is cleared. From then on Execute only
                    // uploads on every thirty-first call until something sets the flag again.
                    BusinessConsts.UploadData4Order = false;
                }
            }
            catch (Exception ex)
            {
                // Catches failures in the query or the loop. Orders already handled keep the state
                // DoUpload saved for them.
                LogUtil.Error(ex, "上传销售订单任务发生异常");
            }
        }

        private object _lock = new object();

        /// <summary>
        /// The order passed in only supplies its Id; the full record is rebuilt and is what gets
        /// sent and saved. If the rebuild returns null, neither branch nor finally touches storage,
        /// so the stored order stays WAIT with its error count unchanged.
        /// </summary>
        private async Task DoUpload(OrderObject order)
        {
            try
            {
                order = await OrderBusiness.Instance.BuilderOrderObject(order.Id);
                if (order != null)
                {
                    // Points are calculated only for member orders that show no added points yet,
                    // and before the payload is built, so the computed AddPoint is part of what is
                    // sent.
                    if (order.AddPoint <= 0 && !string.IsNullOrWhiteSpace(order.MemberId))
                    {
                        await OrderBusiness.Instance.CalculatePoint(order);
                    }

                    var output = BuildUploadOrder(order);
                    // When building fails, no request is made and no error is counted. The finally
                    // block still stamps and saves the order, so it stays WAIT and is tried again.
                    if (output.Item1)
                    {
                        var uploadTradeRes = await new CommonApi().UploadOrder(output.Item2);

                        var state = uploadTradeRes.Status;
                        var msg = uploadTradeRes.Msg;
                        var id = uploadTradeRes.ServerId;

                        // Only "0" moves the order to SUCCESS and stores the server id. "1" and
                        // "2" each add one error. Any other status changes neither the state nor
                        // the count, but it is still saved below.
                        switch (state)
                        {
                            case "0": //上传成功
                                order.ServerId = id;
                                order.UploadStatus = (int)UploadStatusEnum.SUCCESS;
                                break;

                            case "1": //上传失败
                                order.UploadErrors++;
                                break;

                            case "2": //网络请求失败
                                order.UploadErrors++;
                                break;
                        }
                        // Code and message are stored for every status, so the last server answer
                        // stays on the record.
                        order.UploadCode = state;
                        order.UploadMessage = msg;
                    }
                }
            }
            catch (Exception ex)
            {
                // If the exception came from BuilderOrderObject, order still refers to the object
                // passed in, so that object is the one marked and saved.
                LogUtil.Error(ex, "上传销售订单任务-doUpload发生异常");
                if (order != null)
                {
                    order.UploadErrors += 1;
                    // "-1" marks a local exception, as opposed to a status returned by the server.
                    order.UploadCode = "-1";
                    order.UploadMessage = "上传销售订单发生异常";
                }
            }
            finally
            {
                // Runs on success, failure and exception alike, so every order that got this far
                // gets a new UploadTime and a saved row. Execute has already checked that
                // BusinessConsts.Worker is not null.
                if (order != null)
                {
                    order.UploadTime = DateTime.Now.ToDateTimeString();
                    order.ModifyUser = BusinessConsts.Worker.Name;
                    order.ModifyDate = DateTime.Now.ToDateTimeString();
                    // The same lock guards the save of tenant-less orders in UploadOrder, so both
                    // writes go through one monitor per job instance.
                    lock (_lock)
                    {
                        OrderBusiness.Instance.Update(order);
                    }
                }
            }
        }

        /// <summary>
        /// Returns (true, payload) on success, or (false, error text) when any step throws. The
        /// payload is an anonymous object that holds the lists of dictionaries built here, with
        /// camelCase keys that the CommonApi request body uses.
        /// </summary>
        private Tuple<bool, object> BuildUploadOrder(OrderObject order)
        {
            Tuple<bool, object> result = null;
            try
            {
                var items = new List<Dictionary<string, object>>();
                // order.Items is enumerated without a null check, so a null collection throws here
                // and the method reports a failed build.
                foreach (var item in order.Items)
                {
                    // Most keys copy an item property of the same name. The exceptions are
                    // "rquantity" and "ramount" for the refund fields, "groupId" for Group, and
                    // "joinType", which is cast to int.
                    var itemData = new Dictionary<string, object>
                    {
                        ["clientId"] = item.Id,
                        ["clientOrderId"] = item.OrderId,
                        ["tradeNo"] = item.TradeNo,
                        ["orderNo"] = item.OrderNo,
                        ["productId"] = item.ProductId,
                        ["productName"] = item.ProductName,
                        ["shortName"] = item.ShortName,
                        ["specId"] = item.SpecId,
                        ["specName"] = item.SpecName,
                        ["quantity"] = item.Quantity,
                        ["rquantity"] = item.RefundQuantity,
                        ["ramount"] = item.RefundAmount,
                        ["salePrice"] = item.SalePrice,
                        ["price"] = item.Price,
                        ["bargainReason"] = item.BargainReason,
                        ["discountPrice"] = item.DiscountPrice,
                        ["vipPrice"] = item.VipPrice,
                        ["otherPrice"] = item.OtherPrice,
                        ["minPrice"] = item.MinPrice,
                        ["giftQuantity"] = item.GiftQuantity,
                        ["giftAmount"] = item.GiftAmount,
                        ["giftReason"] = item.GiftReason,
                        ["flavorAmount"] = item.FlavorAmount,
                        ["flavorDiscountAmount"] = item.FlavorDiscountAmount,
                        ["flavorReceivableAmount"] = item.FlavorReceivableAmount,
                        ["flavorNames"] = item.FlavorNames,
                        ["amount"] = item.Amount,
                        ["totalAmount"] = item.TotalAmount,
                        ["discountAmount"] = item.DiscountAmount,
                        ["receivableAmount"] = item.ReceivableAmount,
                        ["totalDiscountAmount"] = item.TotalDiscountAmount,
                        ["totalReceivableAmount"] = item.TotalReceivableAmonut,
                        ["discountRate"] = item.DiscountRate,
                        ["totalDiscountRate"] = item.TotalDiscountRate,
                        ["saleDate"] = item.SaleDate,
                        ["finishDate"] = item.FinishDate,
                        ["remark"] = item.Remark,
                        ["itemSource"] = item.ItemSource,
                        ["posNo"] = item.PosNo,
                        ["groupId"] = item.Group,
                        ["parentId"] = item.ParentId,
                        ["scheme"] = item.Scheme,
                        ["rowType"] = item.RowType,
                        ["suitId"] = item.SuitId,
                        ["suitQuantity"] = item.SuitQuantity,
                        ["suitAddPrice"] = item.SuitAddPrice,
                        ["suitAmount"] = item.SuitAmount,
                        ["productType"] = item.ProductType,
                        ["barCode"] = item.BarCode,
                        ["subNo"] = item.SubNo,
                        ["batchNo"] = item.BatchNo,
                        ["productUnitId"] = item.ProductUnitId,
                        ["productUnitName"] = item.ProductUnitName,
                        ["categoryId"] = item.CategoryId,
                        ["categoryName"] = item.CategoryName,
                        ["brandId"] = item.BrandId,
                        ["brandName"] = item.BrandName,
                        ["weightFlag"] = item.WeightFlag,
                        ["weightWay"] = item.WeightWay,
                        ["pointFlag"] = item.PointFlag,
                        ["pointValue"] = item.PointValue,
                        ["stockFlag"] = item.StockFlag,
                        ["batchStockFlag"] = item.BatchStockFlag,
                        ["purchaseTax"] = item.PurchaseTax,
                        ["saleTax"] = item.SaleTax,
                        ["supplierId"] = item.SupplierId,
                        ["supplierName"] = item.SupplierName,
                        ["managerType"] = item.ManagerType,
                        ["salesCode"] = item.SalesCode,
                        ["salesName"] = item.SalesName,
                        ["addPoint"] = item.AddPoint,
                        ["refundPoint"] = item.RefundPoint,
                        ["promotionInfo"] = item.PromotionInfo,
                        ["lyRate"] = item.LyRate,
                        ["orgItemId"] = item.OrgItemId,
                        ["joinType"] = (int)item.JoinType,
                        ["labelAmount"] = item.LabelAmount,
                        ["isPlusPrice"] = item.IsPlusPrice,
                        ["shareCouponLeastCost"] = item.ShareCouponLeastCost,
                        ["couponAmount"] = item.CouponAmount,
                        ["totalReceivableRemoveCouponAmount"] = item.TotalReceivableRemoveCouponAmount,
                        ["totalReceivableRemoveCouponLeastCost"] = item.TotalReceivableRemoveCouponLeastCost,
                        ["realPayAmount"] = item.RealPayAmount,
                        ["shareMemberId"] = item.ShareMemberId
                    };
                    // Each child list is always added to the item, as an empty list when the
                    // source collection is null or empty, so "makes", "promotions" and "itemPays"
                    // are present on every item.
                    var flavors = new List<Dictionary<string, object>>();
                    if (item.Flavors != null && item.Flavors.Count > 0)
                    {
                        foreach (var flavor in item.Flavors)
                        {
                            var flavorData = new Dictionary<string, object>
                            {
                                ["clientId"] = flavor.Id,
                                ["clientOrderId"] = flavor.OrderId,
                                ["tradeNo"] = flavor.TradeNo,
                                ["clientOrderItemId"] = flavor.ItemId,
                                ["makeId"] = flavor.MakeId,
                                ["code"] = flavor.Code,
                                ["name"] = flavor.Name,
                                ["qtyFlag"] = flavor.QtyFlag,
                                ["quantity"] = flavor.Quantity,
                                ["refund"] = flavor.RefundQuantity,
                                ["salePrice"] = flavor.SalePrice,
                                ["price"] = flavor.Price,
                                ["type"] = flavor.Type,
                                ["isRadio"] = flavor.IsRadio,
                                ["finishDate"] = flavor.FinishDate,
                                ["groupId"] = flavor.Group,
                                ["amount"] = flavor.Amount,
                                ["discountAmount"] = flavor.DiscountAmount,
                                ["discountRate"] = flavor.DiscountRate,
                                ["receivableAmount"] = flavor.ReceivableAmount,
                                ["hand"] = flavor.Hand,
                                ["baseQuantity"] = flavor.BaseQuantity,
                                ["description"] = flavor.Description
                            };
                            flavors.Add(flavorData);
                        }
                    }
                    // Flavor rows are sent under the key "makes".
                    itemData["makes"] = flavors;
                    var promotions = new List<Dictionary<string, object>>();
                    if (item.Promotions != null && item.Promotions.Count > 0)
                    {
                        foreach (var promotion in item.Promotions)
                        {
                            var promotionData = new Dictionary<string, object>
                            {
                                ["clientId"] = promotion.Id,
                                ["clientOrderId"] = promotion.OrderId,
                                ["tradeNo"] = promotion.TradeNo,
                                ["clientOrderItemId"] = promotion.ItemId,
                                ["onlineFlag"] = promotion.OnlineFlag,
                                ["promotionType"] = promotion.PromotionType,
                                ["scheduleId"] = promotion.ScheduleId,
                                ["scheduleSn"] = promotion.ScheduleSn,
                                ["promotionId"] = promotion.PromotionId,
                                ["promotionSn"] = promotion.PromotionSn,
                                ["promotionMode"] = promotion.PromotionMode,
                                ["scopeType"] = promotion.ScopeType,
                                ["promotionPlan"] = promotion.PromotionPlan,
                                ["amount"] = promotion.Amount,
                                ["discountAmount"] = promotion.DiscountAmount,
                                ["receivableAmount"] = promotion.ReceivableAmount,
                                ["discountRate"] = promotion.DiscountRate,
                                ["enabled"] = promotion.Enabled,
                                ["couponId"] = promotion.CouponId,
                                ["couponNo"] = promotion.CouponNo,
                                ["couponName"] = promotion.CouponName,
                                ["finishDate"] = promotion.FinishDate,
                                ["relationId"] = promotion.RelationId
                            };
                            promotions.Add(promotionData);
                        }
                    }
                    itemData["promotions"] = promotions;
                    var itemPayLists = new List<Dictionary<string, object>>();
                    if (item.ItemPayList != null && item.ItemPayList.Count > 0)
                    {
                        foreach (var itemPay in item.ItemPayList)
                        {
                            // Store fields come from the parent order, and productName and
                            // specName come from the enclosing item rather than from the item pay
                            // row.
                            var itemPayData = new Dictionary<string, object>
                            {
                                ["clientId"] = itemPay.Id,
                                ["clientOrderId"] = itemPay.OrderId,
                                ["tradeNo"] = itemPay.TradeNo,
                                ["clientOrderItemId"] = itemPay.ItemId,
                                ["clientPayId"] = itemPay.PayId,
                                ["no"] = itemPay.No,
                                ["name"] = itemPay.Name,
                                ["storeId"] = order.StoreId,
                                ["storeNo"] = order.StoreNo,
                                ["storeName"] = order.StoreName,
                                ["productId"] = itemPay.ProductId,
                                ["productName"] = item.ProductName,
                                ["specId"] = itemPay.SpecId,
                                ["specName"] = item.SpecName,
                                ["couponId"] = itemPay.CouponId,
                                ["couponNo"] = itemPay.CouponNo,
                                ["couponName"] = itemPay.CouponName,
                                ["faceAmount"] = itemPay.FaceAmount,
                                ["shareCouponLeastCost"] = itemPay.ShareCouponLeastCost,
                                ["shareAmount"] = itemPay.ShareAmount,
                                ["refundAmount"] = itemPay.RefundAmount,
                                ["finishDate"] = itemPay.FinishDate
                            };
                            itemPayLists.Add(itemPayData);
                        }
                    }
                    itemData["itemPays"] = itemPayLists;
                    items.Add(itemData);
                }

                // Order-level promotions use the same keys as item-level ones except
                // clientOrderItemId and relationId. They are sent under "promotions" at the top
                // level of the payload.
                var promotionOrders = new List<Dictionary<string, object>>();
                if (order.Promotions != null && order.Promotions.Count > 0)
                {
                    foreach (var orderPromotion in order.Promotions)
                    {
                        var promotionData = new Dictionary<string, object>
                        {
                            ["clientId"] = orderPromotion.Id,
                            ["clientOrderId"] = orderPromotion.OrderId,
                            ["tradeNo"] = orderPromotion.TradeNo,
                            ["onlineFlag"] = orderPromotion.OnlineFlag,
                            ["promotionType"] = orderPromotion.PromotionType,
                            ["scheduleId"] = orderPromotion.ScheduleId,
                            ["scheduleSn"] = orderPromotion.ScheduleSn,
                            ["promotionId"] = orderPromotion.PromotionId,
                            ["promotionSn"] = orderPromotion.PromotionSn,
                            ["promotionMode"] = orderPromotion.PromotionMode,
                            ["scopeType"] = orderPromotion.ScopeType,
                            ["promotionPlan"] = orderPromotion.PromotionPlan,
                            ["amount"] = orderPromotion.Amount,
                            ["discountAmount"] = orderPromotion.DiscountAmount,
                            ["receivableAmount"] = orderPromotion.ReceivableAmount,
                            ["discountRate"] = orderPromotion.DiscountRate,
                            ["enabled"] = orderPromotion.Enabled,
                            ["couponId"] = orderPromotion.CouponId,
                            ["couponNo"] = orderPromotion.CouponNo,
                            ["couponName"] = orderPromotion.CouponName,
                            ["finishDate"] = orderPromotion.FinishDate
                        };
                        promotionOrders.Add(promotionData);
                    }
                }

                // Payment rows have no child lists. They are sent as a flat "pays" list at the top
                // level.
                var pays = new List<Dictionary<string, object>>();
                if (order.Pays != null && order.Pays.Count > 0)
                {
                    foreach (var pay in order.Pays)
                    {
                        var payData = new Dictionary<string, object>
                        {
                            ["clientId"] = pay.Id,
                            ["clientOrderId"] = pay.OrderId,
                            ["tradeNo"] = pay.TradeNo,
                            ["orderNo"] = pay.OrderNo,
                            ["no"] = pay.No,
                            ["name"] = pay.Name,
                            ["amount"] = pay.Amount,
                            ["inputAmount"] = pay.InputAmount,
                            ["faceAmount"] = pay.FaceAmount,
                            ["paidAmount"] = pay.PaidAmount,
                            ["overAmount"] = pay.OverAmount,
                            ["changeAmount"] = pay.ChangeAmount,
                            ["platformDiscount"] = pay.PlatformDiscount,
                            ["platformPaid"] = pay.PlatformPaid,
                            ["payNo"] = pay.PayNo,
                            ["prePayNo"] = pay.PrePayNo,
                            ["channelNo"] = pay.ChannelNo,
                            ["voucherNo"] = pay.VoucherNo,
                            ["status"] = pay.Status,
                            ["statusDesc"] = pay.StatusDesc,
                            ["subscribe"] = pay.Subscribe,
                            ["useConfirmed"] = pay.UseConfirmed,
                            ["accountName"] = pay.AccountName,
                            ["bankType"] = pay.BankType,
                            ["memo"] = pay.Memo,
                            ["payTime"] = pay.PayTime,
                            ["finishDate"] = pay.FinishDate,
                            ["payChannel"] = pay.PayChannel,
                            ["pointFlag"] = pay.PointFlag,
                            ["incomeFlag"] = pay.IncomeFlag,
                            ["cardNo"] = pay.CardNo,
                            ["cardPreAmount"] = pay.CardPreAmount,
                            ["cardAftAmount"] = pay.CardAftAmount,
                            ["cardChangeAmount"] = pay.CardChangeAmount,
                            ["cardPrePoint"] = pay.CardPrePoint,
                            ["cardChangePoint"] = pay.CardChangePoint,
                            ["cardAftPoint"] = pay.CardAftPoint,
                            ["memberMobileNo"] = pay.MemberMobileNo,
                            ["cardFaceNo"] = pay.CardFaceNo,
                            ["shiftId"] = pay.ShiftId,
                            ["shiftNo"] = pay.ShiftNo,
                            ["shiftName"] = pay.ShiftName,
                            ["couponId"] = pay.CouponId,
                            ["couponNo"] = pay.CouponNo,
                            ["couponName"] = pay.CouponName,
                            ["couponLeastCost"] = pay.CouponLeastCost
                        };
                        pays.Add(payData);
                    }
                }

                // serverId is filled from order.ObjectId, not from order.ServerId. An order whose
                // status is OrderStatus.已取消 is sent as OrderStatus.挂单, and every other status is
                // sent unchanged. The items, pays and promotions lists are always present and may
                // be empty.
                var data = new
                {
                    clientId = order.Id,
                    storeId = order.StoreId,
                    storeNo = order.StoreNo,
                    storeName = order.StoreName,
                    serverId = order.ObjectId,
                    tradeNo = order.TradeNo,
                    orderNo = order.OrderNo,
                    workerNo = order.WorkerNo,
                    workerName = order.WorkerName,
                    posNo = order.PosNo,
                    deviceName = order.DeviceName,
                    macAddress = order.MacAddress,
                    ipAddress = order.IpAddress,
                    salesCode = order.SalesCode,
                    salesName = order.SalesName,
                    tableNo = order.TableNo,
                    tableName = order.TableName,
                    people = order.People,
                    shiftId = order.ShiftId,
                    shiftNo = order.ShiftNo,
                    shiftName = order.ShiftName,
                    saleDate = order.SaleDate,
                    finishDate = order.FinishDate,
                    weeker = order.Weeker,
                    weather = order.Weather,
                    totalQuantity = order.TotalQuantity,
                    itemCount = order.ItemCount,
                    payCount = order.PayCount,
                    amount = order.Amount,
                    discountAmount = order.DiscountAmount,
                    receivableAmount = order.ReceivableAmount,
                    paidAmount = order.PaidAmount,
                    receivedAmount = order.ReceivedAmount,
                    malingAmount = order.MalingAmount,
                    changeAmount = order.ChangeAmount,
                    invoicedAmount = order.InvoicedAmount,
                    overAmount = order.OverAmount,
                    isMember = order.IsMember,
                    memberName = order.MemberName,
                    memberMobileNo = order.MemberMobileNo,
                    memberNo = order.MemberNo,
                    memberId = order.MemberId,
                    cardFaceNo = order.CardFaceNo,
                    prePoint = order.PrePoint,
                    addPoint = order.AddPoint,
                    aftPoint = order.AftPoint,
                    remark = order.Remark,
                    discountRate = order.DiscountRate,
                    postWay = order.PostWay,
                    orderSource = order.OrderSource,
                    orderStatus = order.OrderStatus == OrderStatus.已取消 ? OrderStatus.挂单 : order.OrderStatus,
                    paymentStatus = order.PaymentStatus,
                    orgTradeNo = order.OrgTradeNo,
                    refundCause = order.RefundCause,
                    receivableRemoveCouponAmount = order.ReceivableRemoveCouponAmount,
                    isPlus = order.IsPlus,
                    freightAmount = order.FreightAmount,
                    realPayAmount = order.RealPayAmount,
                    items,
                    pays,
                    promotions = promotionOrders
                };
                result = new(true, data);
            }
            catch (Exception ex)
            {
                // The error text takes the place of the payload, and DoUpload only reads Item1
                // before deciding whether to send.
                result = new(false, "组装订单上传信息异常");
                LogUtil.Error(ex, "组装订单上传信息异常");
            }
            return result;
        }
    }
}
