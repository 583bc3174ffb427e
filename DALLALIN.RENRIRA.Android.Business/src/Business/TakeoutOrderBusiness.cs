/*
 * Turns takeout (WeChat shop) orders and group-buy orders into local POS OrderObject instances,
 * finishes them, and saves them with their promotions, flavors, item payment shares, items and
 * payments. The usual path is ConvertToOrder, then TakeoutOrderFinished or GroupbyOrderFinished,
 * then SaveOrderObject, and for takeout orders a background ticket print. Finishing adds bundle
 * child rows, builds per-item payment shares and sets the status before saving. SaveOrderDecorate
 * and the finally block of SaveOrderObject share the settSaleItems field, which lists the items
 * that borrowed the order-level salesperson only for the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System.Diagnostics;
using System.Text.RegularExpressions;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Business.Apis;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 外卖订单业务
    /// </summary>
    public class TakeoutOrderBusiness : BaseBusiness
    {
        /// <summary>
        /// Items whose SalesCode and SalesName were filled from the order by SaveOrderDecorate;
        /// SaveOrderObject's finally block blanks those fields again and empties the list, so the
        /// in-memory order keeps its original per-item salesperson state.
        /// </summary>
        private List<OrderItem> settSaleItems = new List<OrderItem>();

        /// <summary>
        /// 将外卖订单转为可结算的POS订单
        /// </summary>
        /// <param name="takeoutOrder"></param>
        /// <returns></returns>
        public static async Task<Tuple<bool, string, OrderObject?>> ConvertToOrder(TakeoutOrder takeoutOrder)
        {
            // Prefix for every log line and error message from this conversion.
            string tips = "外卖订单转订单";
            // Starts with a field-by-field copy of the takeout order; later steps overwrite the
            // source, status, member, payments and points, and add rebuilt item rows.
            OrderObject newOrder = new OrderObject
            {
                AddPoint = takeoutOrder.AddPoint,
                AftAmount = takeoutOrder.AftAmount,
                AftPoint = takeoutOrder.AftPoint,
                Amount = takeoutOrder.Amount,
                AttendPromotions = takeoutOrder.AttendPromotions,
                CardFaceNo = takeoutOrder.CardFaceNo,
                ChangeAmount = takeoutOrder.ChangeAmount,
                CreateDate = takeoutOrder.CreateDate,
                CreateUser = takeoutOrder.CreateUser,
                DeviceName = takeoutOrder.DeviceName,
                DiscountAmount = takeoutOrder.DiscountAmount,
                DiscountRate = takeoutOrder.DiscountRate,
                Ext1 = takeoutOrder.Ext1,
                Ext2 = takeoutOrder.Ext2,
                Ext3 = takeoutOrder.Ext3,
                FinishDate = takeoutOrder.FinishDate,
                FreightAmount = takeoutOrder.FreightAmount,
                Id = takeoutOrder.Id,
                InvoicedAmount = takeoutOrder.InvoicedAmount,
                IpAddress = takeoutOrder.IpAddress,
                IsMember = takeoutOrder.IsMember,
                IsPlus = takeoutOrder.IsPlus,
                ItemCount = takeoutOrder.ItemCount,
                Items = takeoutOrder.Items,
                MacAddress = takeoutOrder.MacAddress,
                MalingAmount = takeoutOrder.MalingAmount,
                Member = takeoutOrder.Member,
                MemberId = takeoutOrder.MemberId,
                MemberMobileNo = takeoutOrder.MemberMobileNo,
                MemberName = takeoutOrder.MemberName,
                MemberNo = takeoutOrder.MemberNo,
                ModifyDate = takeoutOrder.ModifyDate,
                ModifyUser = takeoutOrder.ModifyUser,
                OrderNo = takeoutOrder.OrderNo,
                OrderSource = takeoutOrder.OrderSource,
                OrgTradeNo = takeoutOrder.OrgTradeNo,
                OverAmount = takeoutOrder.OverAmount,
                PaidAmount = takeoutOrder.PaidAmount,
                PayCount = takeoutOrder.PayCount,
                PaymentStatus = takeoutOrder.PaymentStatus,
                Pays = takeoutOrder.Pays,
                People = takeoutOrder.People,
                PosNo = takeoutOrder.PosNo,
                PostWay = takeoutOrder.PostWay,
                PrePoint = takeoutOrder.PrePoint,
                PrintStatus = takeoutOrder.PrintStatus,
                PrintTimes = takeoutOrder.PrintTimes,
                Promotions = takeoutOrder.Promotions,
                ReceivableAmount = takeoutOrder.ReceivableAmount,
                ReceivedAmount = takeoutOrder.ReceivedAmount,
                RefundCause = takeoutOrder.RefundCause,
                RefundPoint = takeoutOrder.RefundPoint,
                Remark = takeoutOrder.Remark,
                SaleDate = takeoutOrder.SaleDate,
                SalesCode = takeoutOrder.SalesCode,
                SalesName = takeoutOrder.SalesName,
                ShiftId = takeoutOrder.ShiftId,
                ShiftName = takeoutOrder.ShiftName,
                ShiftNo = takeoutOrder.ShiftNo,
                StoreId = takeoutOrder.StoreId,
                StoreName = takeoutOrder.StoreName,
                StoreNo = takeoutOrder.StoreNo,
                TableName = takeoutOrder.TableName,
                TableNo = takeoutOrder.TableNo,
                TenantId = takeoutOrder.TenantId,
                TotalQuantity = takeoutOrder.TotalQuantity,
                TradeNo = takeoutOrder.TradeNo,
                Weather = takeoutOrder.Weather,
                Weeker = takeoutOrder.Weeker,
                WorkerName = takeoutOrder.WorkerName,
                WorkerNo = takeoutOrder.WorkerNo
            };
            // Any exception in the steps below, including a failed member query, is logged, and
            // the caller gets false with a null order instead of a half-built one.
            try
            {
                // CopyFrom's result replaces newOrder, so every later assignment applies to the
                // object it returns.
                newOrder = takeoutOrder.CopyFrom(newOrder);
                // Status and source are set right after this call, so the values below are the
                // ones the result carries.
                OrderBusiness.Instance.OrderObjectSetValue(newOrder);
                newOrder.OrderSource = OrderSource.WxTakeoutPay;
                newOrder.OrderStatus = OrderStatus.Accepted;
                newOrder.Remark = takeoutOrder.Remark; // 微信订单的备注优先
                #region 会员
                // Member lookup key: MemberId wins; the mobile number is used only when MemberId
                // is empty; with neither, no query runs and the copied member fields stay as they
                // are.
                string memberQueryType = string.Empty;
                string memberQueryValue = string.Empty;
                if (!string.IsNullOrEmpty(takeoutOrder.MemberId))
                {
                    memberQueryType = "mebId";
                    memberQueryValue = takeoutOrder.MemberId;
                }
                else if (!string.IsNullOrEmpty(takeoutOrder.MemberMobileNo))
                {
                    memberQueryType = "mobile";
                    memberQueryValue = takeoutOrder.MemberMobileNo;
                }
                // Both values are needed; if either is empty the order is not turned into a member
                // order here.
                if (!string.IsNullOrEmpty(memberQueryType) && !string.IsNullOrEmpty(memberQueryValue))
                {
                    MemberApi memberApi = new MemberApi();
                    // The third argument is passed as false; the returned object is used at once
                    // without a null check, so a failed lookup that throws ends in the catch
                    // block.
                    var memberInfo = await memberApi.QueryMemberInfo(memberQueryType, memberQueryValue, false);
                    memberInfo.JudgeCardType = 2; // 手机号+密码登录
                    if (!string.IsNullOrEmpty(memberInfo.MemberLevelNo))
                    {
                        // The member level is resolved locally from the level number the API
                        // returned, only when that number is present.
                        var level = MemberBusiness.Instance.GetMemberLevel(memberInfo.MemberLevelNo);
                        memberInfo.MemberLevel = level;
                    }
                    // Picks the card to use: the card whose CardNo equals the order's MemberNo,
                    // else the first card; with no cards, DefaultCard is left untouched.
                    if (memberInfo.CardList != null && memberInfo.CardList.Count > 0)
                    {
                        var _memCard = memberInfo.CardList.FirstOrDefault(x => x.CardNo.Equals(takeoutOrder.MemberNo));
                        if (_memCard == null)
                        {
                            _memCard = memberInfo.CardList[0];
                        }
                        memberInfo.DefaultCard = _memCard;
                    }
                    // The queried member replaces the copied one and the order is flagged as a
                    // member order with the queried Id.
                    newOrder.Member = memberInfo;
                    newOrder.IsMember = (int)YesOrNoEnum.Y;
                    newOrder.MemberId = memberInfo.Id;
                }
                #endregion
                newOrder.IsPlus = takeoutOrder.IsPlus;
                newOrder.ReceivedAmount = takeoutOrder.PaidAmount; // 微信订单没有应收
                #region 支付方式
                var pays = new List<OrderPay>();
                // payNo only advances for accepted payments, so kept payments are numbered 1..n
                // with no gaps; a payment rejected by OrderPaySetValue is dropped without logging.
                int payNo = 1;
                foreach (var takeoutOrderPay in takeoutOrder.Pays)
                {
                    var payResult = OrderBusiness.Instance.OrderPaySetValue(takeoutOrderPay, newOrder);
                    // Stamps the source payment with the order's pay date; this happens after
                    // OrderPaySetValue has already read it.
                    takeoutOrderPay.PayTime = takeoutOrder.PayDate;
                    if (payResult.Item1)
                    {
                        var pay = payResult.Item3;
                        pay.OrderNo = payNo;
                        pays.Add(pay);
                        payNo++;
                    }
                }
                // The rebuilt list replaces the copied payments, so only accepted, renumbered rows
                // are saved.
                newOrder.Pays = pays;
                // Only income payments count. Example: a 20.00 WeChat payment with IncomeFlag 1
                // and a 5.00 coupon with another flag give RealPayAmount 20.00.
                newOrder.RealPayAmount = newOrder.Pays.FindAll(x => x.IncomeFlag == 1).Sum(x => x.PaidAmount);
                #endregion
                #region 商品明细
                // Products are matched against the in-memory product cache, not the database.
                List<ProductExt> productExts = BusinessDataCache.Cache.ProductExts;
                foreach (var orderItem in takeoutOrder.Items)
                {
                    // A product missing from the cache is logged but not fatal: the row is still
                    // built from the order's own data, without catalog fields or spec prices.
                    var product = productExts.FirstOrDefault(x => orderItem.ProductId.Equals(x.Id));
                    if (product == null)
                    {
                        LogUtil.Error(tips + " 商品[" + orderItem.ProductName + "]不存在");
                    }
                    ProductSpec? spec = null;
                    // 订单定价
                    decimal price = orderItem.Price;
                    // The order's prices are read before OrderItemSetValue, because that call
                    // overwrites Price, SalePrice and VipPrice with catalog spec prices.
                    decimal salePrice = orderItem.SalePrice;
                    decimal vipPrice = orderItem.VipPrice;
                    if (product != null)
                    {
                        // Spec lookup here only feeds the MinPrice/BatchPrice/OtherPrice/PurPrice
                        // copy below; a missing spec is logged and those fields keep whatever
                        // OrderItemSetValue set.
                        spec = product.SpecList.FirstOrDefault(x => orderItem.SpecId.Equals(x.Id));
                        if (spec == null)
                        {
                            LogUtil.Error(tips + "商品[" + product.Name + "]" + orderItem.SpecName + "不存在");
                        }
                    }
                    // 非套餐销售
                    var row = OrderItemSetValue(orderItem, newOrder, product);
                    // Restores the order's own prices over the catalog ones. Example: order price
                    // 12.00, catalog spec price 15.00; OrderItemSetValue sets 15.00, these lines
                    // put back 12.00, and DiscountPrice also becomes 12.00.
                    row.Price = price;
                    row.SalePrice = salePrice;
                    row.VipPrice = vipPrice;
                    row.DiscountPrice = price;
                    if (spec != null)
                    {
                        row.MinPrice = spec.MinPrice;
                        row.BatchPrice = spec.BatchPrice;
                        row.OtherPrice = spec.OtherPrice;
                        row.PurPrice = spec.PurPrice;
                    }
                    // PriceType 2 marks the row as priced at the plus price; any other value
                    // clears the flag.
                    if (orderItem.PriceType == 2)
                    {
                        row.IsPlusPrice = 1;
                    }
                    else
                    {
                        row.IsPlusPrice = 0;
                    }
                    row.ShareMemberId = orderItem.ShareMemberId;
                    // The source item object itself, mutated by OrderItemSetValue, is what gets
                    // added.
                    newOrder.Items.Add(row);
                }
                #endregion
                // Order-level promotions are copied only when present; an empty or null source
                // list leaves newOrder's current value.
                if (takeoutOrder.Promotions != null && takeoutOrder.Promotions.Count > 0)
                {
                    // 订单优惠
                    newOrder.Promotions = takeoutOrder.Promotions;
                }
                // Points and AftAmount are written last, so the result carries the source order's
                // figures whatever the earlier calls set.
                newOrder.PrePoint = takeoutOrder.PrePoint; // 原始积分赋值
                newOrder.AddPoint = takeoutOrder.AddPoint;
                newOrder.AftPoint = takeoutOrder.AftPoint;
                newOrder.AftAmount = takeoutOrder.AftAmount;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, tips + "操作异常");
                return new Tuple<bool, string, OrderObject?>(false, tips + "操作异常", null);
            }
            // Success carries an empty message; only the failure paths fill the second element.
            return new Tuple<bool, string, OrderObject?>(true, "", newOrder);
        }

        /// <summary>
        /// 将拼团订单转为可结算的POS订单
        /// </summary>
        /// <param name="groupbyOrder"></param>
        /// <returns></returns>
        public static async Task<Tuple<bool, string, OrderObject?>> ConvertToOrder(GroupbyOrder groupbyOrder)
        {
            // Same conversion as for takeout orders, with input guards, member lookup by mobile
            // only, no IsPlus/DiscountPrice/plus-price handling and no PayTime stamp.
            string tips = "拼团订单转本地订单";
            OrderObject newOrder = new OrderObject();
            try
            {
                // Null order, empty items and empty payments are rejected before anything is
                // copied, each with its own message.
                if (groupbyOrder == null)
                {
                    return new Tuple<bool, string, OrderObject?>(false, "拼团订单不能为空", null);
                }
                if (groupbyOrder.Items == null || groupbyOrder.Items.Count == 0)
                {
                    return new Tuple<bool, string, OrderObject?>(false, "拼团订单明细不能为空", null);
                }
                if (groupbyOrder.Pays == null || groupbyOrder.Pays.Count == 0)
                {
                    return new Tuple<bool, string, OrderObject?>(false, "拼团订单支付记录不能为空", null);
                }
                newOrder = groupbyOrder.CopyFrom(newOrder);
                OrderBusiness.Instance.OrderObjectSetValue(newOrder);
                newOrder.OrderSource = OrderSource.GroupbyPay;
                newOrder.OrderStatus = OrderStatus.Accepted;
                newOrder.Remark = groupbyOrder.Remark; // 微信订单的备注优先
                #region 会员
                // Only the mobile number is used for the member query; MemberId on the result is
                // not set from the queried member here.
                if (!string.IsNullOrEmpty(groupbyOrder.MemberMobileNo))
                {
                    MemberApi memberApi = new MemberApi();
                    var memberInfo = await memberApi.QueryMemberInfo("mobile", groupbyOrder.MemberMobileNo, false);
                    memberInfo.JudgeCardType = 2; // 手机号+密码登录
                    if (!string.IsNullOrEmpty(memberInfo.MemberLevelNo))
                    {
                        var level = MemberBusiness.Instance.GetMemberLevel(memberInfo.MemberLevelNo);
                        memberInfo.MemberLevel = level;
                    }
                    if (memberInfo.CardList != null && memberInfo.CardList.Count > 0)
                    {
                        // Same card choice as the takeout path: card matching MemberNo, else the
                        // first card.
                        var _memCard = memberInfo.CardList.FirstOrDefault(x => x.CardNo.Equals(groupbyOrder.MemberNo));
                        if (_memCard == null)
                        {
                            _memCard = memberInfo.CardList[0];
                        }
                        memberInfo.DefaultCard = _memCard;
                    }
                    newOrder.Member = memberInfo;
                    newOrder.IsMember = (int)YesOrNoEnum.Y;
                }
                #endregion
                newOrder.ReceivedAmount = groupbyOrder.PaidAmount; // 微信订单没有应收
                #region 支付方式
                // Accepted payments are renumbered from 1; rejected ones are skipped.
                var pays = new List<OrderPay>();
                int payNo = 1;
                foreach (var takeoutOrderPay in groupbyOrder.Pays)
                {
                    var payResult = OrderBusiness.Instance.OrderPaySetValue(takeoutOrderPay, newOrder);
                    if (payResult.Item1)
                    {
                        var pay = payResult.Item3;
                        pay.OrderNo = payNo;
                        pays.Add(pay);
                        payNo++;
                    }
                }
                newOrder.Pays = pays;
                // Sums PaidAmount over payments with IncomeFlag 1 only.
                newOrder.RealPayAmount = newOrder.Pays.FindAll(x => x.IncomeFlag == 1).Sum(x => x.PaidAmount);
                #endregion
                #region 商品明细
                List<ProductExt> productExts = BusinessDataCache.Cache.ProductExts;
                foreach (var orderItem in groupbyOrder.Items)
                {
                    var product = productExts.FirstOrDefault(x => orderItem.ProductId.Equals(x.Id));
                    if (product == null)
                    {
                        LogUtil.Error(tips + " 商品[" + orderItem.ProductName + "]不存在");
                    }
                    ProductSpec? spec = null;
                    if (product != null)
                    {
                        spec = product.SpecList.FirstOrDefault(x => orderItem.SpecId.Equals(x.Id));
                        if (spec == null)
                        {
                            LogUtil.Error(tips + "商品[" + product.Name + "]" + orderItem.SpecName + "不存在");
                        }
                    }
                    // 订单定价
                    decimal price = orderItem.Price;
                    decimal salePrice = orderItem.SalePrice;
                    decimal vipPrice = orderItem.VipPrice;
                    // 非套餐销售
                    var row = OrderItemSetValue(orderItem, newOrder, product);
                    row.Price = price;
                    row.SalePrice = salePrice;
                    row.VipPrice = vipPrice;
                    if (spec != null)
                    {
                        row.MinPrice = spec.MinPrice;
                        row.BatchPrice = spec.BatchPrice;
                        row.OtherPrice = spec.OtherPrice;
                        row.PurPrice = spec.PurPrice;
                    }
                    newOrder.Items.Add(row);
                }
                #endregion
                if (groupbyOrder.Promotions != null && groupbyOrder.Promotions.Count > 0)
                {
                    // 订单优惠
                    newOrder.Promotions = groupbyOrder.Promotions;
                }
                // Points are reassigned last; AftAmount is not touched in this conversion.
                newOrder.PrePoint = groupbyOrder.PrePoint; // 原始积分赋值
                newOrder.AddPoint = groupbyOrder.AddPoint;
                newOrder.AftPoint = groupbyOrder.AftPoint;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, tips + "操作异常");
                return new Tuple<bool, string, OrderObject?>(false, tips + "操作异常", null);
            }
            return new Tuple<bool, string, OrderObject?>(true, "", newOrder);
        }

        /// <summary>
        /// Fills an order row in place and returns the same instance: new id, order links, sequence
        /// number, catalog data from the product and its spec, cashier and POS stamps, and non-null
        /// child lists. Callers read any order prices they need before calling, since a found spec
        /// overwrites them.
        /// </summary>
        private static OrderItem OrderItemSetValue(OrderItem row, OrderObject orderObject, ProductExt? product)
        {
            // A fresh snowflake id replaces the source row's id; bundle child rows later point at
            // this new id through ParentId.
            row.Id = SnowFlakeUtil.GetIdStr();
            row.TenantId = BusinessConsts.TenantId;
            row.OrderId = orderObject.Id;
            row.TradeNo = orderObject.TradeNo;
            // 1-based sequence from the order's current item count, read before the caller adds
            // the row. Example: two rows already in Items gives OrderNo 3; a null Items gives 1.
            row.OrderNo = (orderObject.Items != null ? orderObject.Items.Count : 0) + 1;
            // Default DiscountPrice; replaced by the spec's sale price when a spec matches.
            row.DiscountPrice = row.Price;
            if (product != null)
            {
                row.ProductId = product.Id;
                row.BarCode = product.BarCode;
                row.SubNo = product.SubNo;
                row.ProductName = product.Name;
                row.ShortName = product.ShortName;
                // Spec is matched by the row's current SpecId; on a match all price levels and the
                // spec name come from the catalog.
                var _spec = product.SpecList.FirstOrDefault(x => x.Id == row.SpecId);// 商品规格
                if (_spec != null)
                {
                    row.Price = _spec.SalePrice;
                    row.SalePrice = _spec.SalePrice;
                    row.DiscountPrice = _spec.SalePrice;
                    row.VipPrice = _spec.VipPrice;
                    row.VipPrice2 = _spec.VipPrice2;
                    row.VipPrice3 = _spec.VipPrice3;
                    row.VipPrice4 = _spec.VipPrice4;
                    row.VipPrice5 = _spec.VipPrice5;
                    row.OtherPrice = _spec.OtherPrice;
                    row.PurPrice = _spec.PurPrice;
                    row.MinPrice = _spec.MinPrice;
                    row.BatchPrice = _spec.BatchPrice;
                    row.PostPrice = _spec.PostPrice;
                    row.SpecId = _spec.Id;
                    row.PurchaseSpec = _spec.PurchaseSpec;
                    row.SpecName = _spec.Specification;
                }
                // Category, unit, brand, supplier, type and the discount, weight, point, stock,
                // promotion and tax flags all come from the cached product, so later pricing and
                // saving follow catalog settings.
                row.CategoryId = product.CategoryId;
                row.CategoryNo = product.CategoryNo;
                row.CategoryName = product.CategoryName;
                row.ProductUnitId = product.UnitId;
                row.ProductUnitName = product.UnitName;
                row.BrandId = product.BrandId;
                row.BrandName = product.BrandName;
                row.SupplierId = product.SupplierId;
                row.SupplierName = product.SupplierName;
                row.ProductType = product.Type;
                row.ForeDiscount = product.ForeDiscount;
                row.ForeBargain = product.ForeBargain;
                row.WeightFlag = product.WeightFlag;
                row.WeightWay = product.WeightWay;
                row.PointFlag = product.PointFlag;
                row.PointValue = product.PointValue;
                row.LabelPrintFlag = product.LabelPrintFlag;
                row.ForeGift = product.ForeGift;
                row.StockFlag = product.StockFlag;
                row.BatchStockFlag = product.BatchStockFlag;
                row.PromotionFlag = product.PromotionFlag;
                row.PurchaseTax = product.PurchaseTax;
                row.ManagerType = product.ManagerType;
                row.SaleTax = product.SaleTax;
                row.LyRate = product.LyRate;
            }
            // Creator, creation time and POS number come from the current session, not from the
            // online order.
            row.CreateUser = BusinessConsts.Worker.Name;
            row.CreateDate = DateTimeUtil.GetNowFormat();
            row.RowType = OrderRowType.Origin;
            row.PosNo = BusinessConsts.PosNo;
            row.CashierAction = orderObject.CashierAction;
            // Child collections are made non-null here; later code, such as the ItemPayList.Count
            // check in TakeoutOrderFinished and the Promotions.Count checks during save, relies on
            // that.
            if (row.Promotions == null)
            {
                row.Promotions = new List<PromotionItem>();
            }
            if (row.Flavors == null)
            {
                row.Flavors = new List<FlavorItem>();
            }
            if (row.ItemPayList == null)
            {
                row.ItemPayList = new List<OrderItemPay>();
            }
            // Keeping the cached product lets AddBindingItems2Order read its BindingList; it stays
            // null when the product was not found.
            row.ProductExt = product;
            return row;
        }


        /// <summary>
        /// 微店订单完成
        /// </summary>
        /// <param name="orderObject"></param>
        /// <param name="takeoutOrder"></param>
        /// <returns></returns>
        public async Task<Tuple<bool, string>> TakeoutOrderFinished(OrderObject orderObject, TakeoutOrder takeoutOrder)
        {
            // Finishes a converted takeout order: adds bundle child rows, builds payment shares if
            // any row lacks them, sets each row's RealPayAmount and the statuses, saves, and
            // prints only after a successful save.
            if (orderObject == null)
            {
                return new Tuple<bool, string>(false, "保存失败！微店订单不能为空");
            }
            // Pays is accessed directly, so a non-null order with a null Pays list fails here
            // rather than returning a message.
            if (orderObject.Pays.Count == 0)
            {
                return new Tuple<bool, string>(false, "保存失败！微店订单没有支付记录");
            }
            // Bundle child rows must exist before sharing, so payments are also spread across
            // them.
            AddBindingItems2Order(orderObject);
            // 未进行分摊计算的商品明细、进行分摊计算
            if (orderObject.Items.Exists(x => x.ItemPayList.Count == 0))
            {
                // Shares are built once for the whole order, and only when some row has none.
                OrderBusiness.Instance.BuilderItemPayShared(orderObject);
            }
            foreach (OrderItem orderItem in orderObject.Items)
            {
                // Per row, only shares whose pay mode number matches a cached pay mode with
                // IncomeFlag 1 count. Example: shares of 8.00 cash (income) and 2.00 coupon
                // (non-income) give RealPayAmount 8.00. If the cache is null, RealPayAmount is
                // left unchanged.
                List<PayMode> payModeList = BusinessDataCache.Cache.PayTypes;
                if (payModeList != null)
                {
                    orderItem.RealPayAmount = orderItem?.ItemPayList.FindAll(x =>
                    {
                        var payMode = payModeList?.FirstOrDefault(y => y.No == x.No && y.IncomeFlag == 1);
                        return payMode != null;
                    }).Sum(x => x.ShareAmount) ?? 0;
                }
            }
            // A reverse-collect order is saved as returned; everything else as accepted. Either
            // way payment status is marked paid.
            if (orderObject.CashierAction == CashierAction.ReverseCollect)
            {
                orderObject.OrderStatus = OrderStatus.已退单;
            }
            else
            {
                orderObject.OrderStatus = OrderStatus.Accepted;
            }
            orderObject.PaymentStatus = OrderPaymentStatus.Payed;
            // SaveOrderObject returns true when saving failed, so false here means success.
            bool saveErr = await SaveOrderObject(orderObject);
            if (!saveErr)
            {
                // Printing runs on background tasks and does not delay the success result.
                DoPrintWxTakeoutOrderTicket(orderObject, takeoutOrder);
                return new Tuple<bool, string>(true, "保存成功");
            }
            return new Tuple<bool, string>(false, "微店订单保存异常，请联系管理员");
        }

        /// <summary>
        /// 拼团订单完成
        /// </summary>
        /// <param name="orderObject"></param>
        /// <param name="groupbyOrder"></param>
        /// <returns></returns>
        public async Task<Tuple<bool, string>> GroupbyOrderFinished(OrderObject orderObject, GroupbyOrder groupbyOrder)
        {
            // Same finishing steps as for takeout orders, but shares are always rebuilt, the data
            // check only writes a log line, and no ticket is printed.
            if (orderObject == null)
            {
                return new Tuple<bool, string>(false, "保存失败！拼团订单不能为空");
            }
            if (orderObject.Pays.Count == 0)
            {
                return new Tuple<bool, string>(false, "保存失败！拼团订单没有支付记录");
            }
            AddBindingItems2Order(orderObject);
            // Unlike the takeout path, shares are rebuilt unconditionally.
            OrderBusiness.Instance.BuilderItemPayShared(orderObject);
            // The check result is only logged; a failed check does not stop the save.
            Tuple<bool, string> resCheck = TakeoutObjectCheck(orderObject);
            LogUtil.Info($"微店订单<{orderObject.TradeNo}> 稽核结果{JsonUtils.Serialize(resCheck)}");
            if (orderObject.CashierAction == CashierAction.ReverseCollect)
            {
                orderObject.OrderStatus = OrderStatus.已退单;
            }
            else
            {
                orderObject.OrderStatus = OrderStatus.Accepted;
            }
            orderObject.PaymentStatus = OrderPaymentStatus.Payed;
            // true means the save threw and was logged, so the branch below is the success case.
            bool saveErr = await SaveOrderObject(orderObject);
            if (!saveErr)
            {
                return new Tuple<bool, string>(true, "保存成功");
            }
            return new Tuple<bool, string>(false, "拼团订单保存异常，请联系管理员");
        }

        /// <summary>
        /// 待转可结算订单数据校验
        /// </summary>
        /// <param name="orderObject"></param>
        /// <returns></returns>
        private static Tuple<bool, string> TakeoutObjectCheck(OrderObject orderObject)
        {
            // Cross-checks the order's stored totals against sums over its payments and items, and
            // each row's amounts against its price, quantity, promotions and flavors. Every check
            // runs even after one fails, so all mismatches get logged; the result is true only
            // when all pass and no exception occurred.
            bool isSucceed = true;

            try
            {
                string tips = "微店订单[" + orderObject.TradeNo + "]";
                {
                    // Order change amount must equal the sum of payment change amounts.
                    decimal _sumChangeAmount = orderObject.Pays.Sum(x => x.ChangeAmount);
                    if (orderObject.ChangeAmount != _sumChangeAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", "订单找零金额<changeAmount>错误"));
                    }
                }
                {
                    // Bundle detail rows (捆绑明) are left out of order-level sums so bundle contents
                    // are not counted twice.
                    decimal discountAmount = orderObject.Items
                        .FindAll(x => x.RowType != OrderRowType.捆绑明)
                        .Sum(x => x.TotalDiscountAmount);
                    if (orderObject.DiscountAmount != discountAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", "订单优惠金额<discountAmount>错误"));
                    }
                }
                {
                    decimal sumOverAmount = orderObject.Pays.Sum(x => x.OverAmount);
                    if (orderObject.OverAmount != sumOverAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", "订单溢收金额<overAmount>错误"));
                    }
                }
                {
                    decimal sumPaidAmount = orderObject.Pays.Sum(x => x.PaidAmount);
                    // Paid amount is payments minus the rounding-off (Maling) amount. Example:
                    // payments 50.00 and MalingAmount 0.30 expect PaidAmount 49.70.
                    if (orderObject.PaidAmount != (sumPaidAmount - orderObject.MalingAmount))
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", "订单实收金额<paidAmount>错误"));
                    }
                }
                {
                    // Receivable total is rounded to 2 places before the compare; the other
                    // order-level sums are compared unrounded.
                    decimal receivableAmount = OrderUtils.ToRound(orderObject.Items
                        .FindAll(x => x.RowType != OrderRowType.捆绑明)
                        .Sum(x => x.TotalReceivableAmonut), 2);
                    if (orderObject.ReceivableAmount != receivableAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", "订单应收金额<receivableAmount>错误"));
                    }
                }
                {
                    decimal sumPaidAmount = orderObject.Pays.Sum(x => x.PaidAmount);
                    // Received amount must equal the plain payment sum, with no Maling deduction,
                    // unlike the paid amount check above.
                    if (orderObject.ReceivedAmount != sumPaidAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", "订单已收金额<receivedAmount>错误"));
                    }
                }
                {
                    decimal totalAmount = orderObject.Items
                        .FindAll(x => x.RowType != OrderRowType.捆绑明)
                        .Sum(x => x.TotalAmount);
                    if (orderObject.Amount != totalAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", "订单消费金额<totalAmount>错误"));
                    }
                }
                {
                    // Non-weighed rows count by quantity and each weighed row counts as 1, negated
                    // for reverse collect. Example: quantities 3 and 1 plus two weighed rows
                    // expect TotalQuantity 6; reversed, weighed rows add -2.
                    decimal sumQty = orderObject.Items
                        .FindAll(x => x.RowType != OrderRowType.捆绑明 && x.WeightFlag == 0)
                        .Sum(m => m.Quantity);
                    int weightCount = orderObject.Items.Count(x => x.RowType != OrderRowType.捆绑明 && x.WeightFlag == 1);
                    if (orderObject.CashierAction == CashierAction.ReverseCollect)
                    {
                        weightCount = 0 - weightCount;
                    }
                    if (orderObject.TotalQuantity != (sumQty + weightCount))
                    {
                        // Exchange orders skip the quantity failure.
                        if (!orderObject.ExchangeGoods)
                        {
                            isSucceed = false;
                            LogUtil.Error(string.Format(tips + "{0}", "订单商品总数<totalQuantity>错误"));
                        }
                    }
                }
                // ItemCount must match the row count including bundle detail rows.
                if (orderObject.ItemCount != orderObject.Items.Count)
                {
                    isSucceed = false;
                    LogUtil.Error(string.Format(tips + "{0}", "订单商品明细行数<itemCount>错误"));
                }
                // Per-row checks cover every row, bundle detail rows included.
                foreach (var order in orderObject.Items)
                {
                    string itemName = order.ProductName + order.SpecName;
                    // Row amount is sale price times quantity rounded to 2 places. Example: 3.33 x
                    // 3 = 9.99.
                    var newAmount = OrderUtils.ToRound(order.SalePrice * order.Quantity, 2);
                    if (newAmount != order.Amount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", $"商品{itemName}<amount>错误"));
                    }
                    // Promotions is read without a null check; OrderItemSetValue makes sure it is
                    // non-null for converted rows.
                    var sumPromo = order.Promotions.Sum(x => x.DiscountAmount);
                    if (order.DiscountAmount != sumPromo)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", $"商品{itemName}<DiscountAmount>错误"));
                    }
                    var flavorAmount = order.Flavors?.Sum(x => x.Amount) ?? 0;
                    if (order.FlavorAmount != flavorAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", $"商品{itemName}<flavorAmount>错误"));
                    }
                    var discountAmount = order.Flavors?.Sum(x => x.DiscountAmount) ?? 0;
                    if (order.FlavorDiscountAmount != discountAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", $"商品{itemName}<flavorDiscountAmount>错误"));
                    }
                    var receivableAmount = order.Flavors?.Sum(x => x.ReceivableAmount) ?? 0;
                    if (order.FlavorReceivableAmount != receivableAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", $"商品{itemName}<flavorReceivableAmount>错误"));
                    }
                    var giftAmount = OrderUtils.ToRound(order.GiftQuantity * order.SalePrice, 2);
                    if (order.GiftAmount != giftAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", $"商品{itemName}<giftAmount>错误"));
                    }

                    // Row receivable excludes flavors: amount minus promotion discounts. Example:
                    // 9.99 - 1.00 = 8.99.
                    var newRedbale = newAmount - sumPromo;
                    if (order.ReceivableAmount != newRedbale)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", $"商品{itemName}<receivableAmount>错误"));
                    }
                    // Row total adds flavor amounts to the rounded row amount.
                    var totalAmount = newAmount + flavorAmount;
                    if (order.TotalAmount != totalAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", $"商品{itemName}<totalAmount>错误"));
                    }
                    var totalDiscountAmount = sumPromo + discountAmount;
                    if (order.TotalDiscountAmount != totalDiscountAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", $"商品{itemName}<totalDiscountAmount>错误"));
                    }
                    // Total receivable uses the row's stored TotalDiscountAmount, so a wrong
                    // discount is reported by the check above, not twice here.
                    var totalReceivableAmount = totalAmount - order.TotalDiscountAmount;
                    if (order.TotalReceivableAmonut != totalReceivableAmount)
                    {
                        isSucceed = false;
                        LogUtil.Error(string.Format(tips + "{0}", $"商品{itemName}<totalReceivableAmonut>错误"));
                    }
                }
            }
            catch (Exception execp)
            {
                // An exception anywhere counts as a failed check; earlier pass/fail results are
                // not reported separately.
                isSucceed = false;
                LogUtil.Error(execp, "微店订单校验异常");
            }
            if (isSucceed)
            {
                return new Tuple<bool, string>(true, "校验通过");
            }
            return new Tuple<bool, string>(false, "校验失败");
        }

        /// <summary>
        /// 绑定商品加入订单中
        /// </summary>
        /// <param name="orderObject"></param>
        /// <returns></returns>
        private static Tuple<bool, string> AddBindingItems2Order(OrderObject orderObject)
        {
            // Child rows go into a separate list and are added after the loop, since adding to
            // Items while enumerating it would throw.
            var addItems = new List<OrderItem>();
            foreach (var item in orderObject.Items)
            {
                var product = item.ProductExt;
                // 绑定商品
                if (item.ProductType == (int)ProductType.Composite || item.ProductType == (int)ProductType.Assembly)
                {
                    // Composite and assembly products become bundle main rows even when the
                    // product has no bindings or was not found in the cache.
                    item.RowType = OrderRowType.捆绑主;

                    var bindingList = product?.BindingList;
                    if (bindingList != null && bindingList.Count > 0)
                    {
                        decimal qty = item.Quantity;
                        foreach (var bindingPro in bindingList)
                        {
                            // Each bound product gets its own row tied to the main row through
                            // ParentId and sharing its Group, with zero suit add-price and amount.
                            var newItem = OrderBusiness.Instance.NewOrderItem(orderObject, bindingPro, OrderItemJoinType.UnitPriceJoin); // 绑定商品不促销不积分
                            newItem.RowType = OrderRowType.捆绑明;
                            newItem.SuitQuantity = bindingPro.SlaveNum;
                            newItem.SuitAddPrice = 0;
                            newItem.SuitAmount = 0;
                            newItem.Group = item.Group;
                            newItem.ParentId = item.Id;
                            // Child quantity is parent quantity times the binding's SlaveNum,
                            // rounded to 2 places. Example: parent quantity 2 and SlaveNum 1.5
                            // give 3.00.
                            newItem.Quantity = OrderBusiness.ToRound(qty * bindingPro.SlaveNum, 2);
                            OrderBusiness.Calculate(newItem, false); // 计算
                            addItems.Add(newItem);
                        }
                    }
                }
            }
            // When no child rows were added, sequence numbers, shares and totals are left as they
            // are.
            if (addItems.Count > 0)
            {
                orderObject.Items.AddRange(addItems);
                // 重新生成订单商品的序号
                OrderBusiness.Instance.RefreshItemOrderNo(orderObject);
                // 绑定套餐计算促销分摊金额
                OrderBusiness.Instance.CalculateBindingShare(orderObject);
                // Order totals are recalculated after the bundle share, so they include the new
                // rows. The method always reports success.
                OrderBusiness.Calculate(orderObject);
            }
            return new Tuple<bool, string>(true, "处理成功");
        }


        /// <summary>
        /// 保存订单数据
        /// </summary>
        /// <param name="orderObject"></param>
        /// <returns></returns>
        public async Task<bool> SaveOrderObject(OrderObject orderObject, bool originalSave = false)
        {
            bool isException = false;
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                LogUtil.Info("开始保存订单信息");
                // PayCount is the number of payment rows being saved.
                orderObject.PayCount = orderObject.Pays.Count; // 订单实际支付方式数量
                // At most one Alipay, WeChat or UnionPay payment is allowed; more than one throws,
                // which the catch block turns into a failed save with a failure backup.
                var _lampases = orderObject.Pays.Where(x => x.No == BusinessConsts.PAYMODE_CODE_ALIPAY || x.No == BusinessConsts.PAYMODE_CODE_WEIXIN || x.No == BusinessConsts.PAYMODE_CODE_YUNSHANFU)?.ToList();
                if (_lampases?.Count() > 1)
                {
                    LogUtil.Error("存在多条移动支付记录，请校验订单，保存失败！");
                    throw new Exception("存在多条移动支付记录，请校验订单，保存失败！");
                }
                if (!originalSave) // 非原始订单保存
                {
                    // 在小票号流水单开启时，重新生成流水单号
                    if (BusinessDataCache.Cache.GlobalConfigBoolValue("tickets_number_enable", false))
                    {
                        // A new ticket number is generated only when the feature is on and the
                        // order has none; an empty result is logged and the order saves without
                        // one.
                        if (string.IsNullOrEmpty(orderObject.OrderNo))
                        {
                            string orderNo = await OrderBusiness.Instance.GenerateOrderNo();
                            if (!string.IsNullOrEmpty(orderNo))
                            {
                                orderObject.OrderNo = orderNo;
                            }
                            else
                            {
                                LogUtil.Error("生成序号为空");
                            }
                        }
                    }
                    // 订单、销售信息装饰
                    SaveOrderDecorate(orderObject);
                }

                // 备份订单
                OrderBusiness.Instance.WriteOrder2File(orderObject.Id, JsonUtils.Serialize(orderObject), false);
                // All inserts run in one ExecuteForTran callback: order, order promotions, then
                // flavors, row promotions and row payment shares gathered from every row, then
                // rows and payments. Any exception ends in the catch block.
                await ExecuteForTran(db =>
                {
                    // 保存订单
                    db.Insert(orderObject);
                    #region 订单活动
                    if (orderObject.Promotions.Count > 0)
                    {
                        foreach (var _order in orderObject.Promotions)
                        {
                            db.Insert(_order);
                        }
                    }
                    #endregion
                    // 单个商品口味属性，单个商品的优惠，订单支付方式
                    List<FlavorItem> _flavors = new List<FlavorItem>();
                    List<PromotionItem> _itemPromotionOrders = new List<PromotionItem>();
                    List<OrderItemPay> _itemPays = new List<OrderItemPay>();
                    foreach (var _item in orderObject.Items)
                    {
                        // #1 保存口味属性
                        if (_item.Flavors != null && _item.Flavors.Count > 0)
                        {
                            _flavors?.AddRange(_item?.Flavors);
                        }
                        // #2 单个商品的优惠金额记录
                        if (_item.Promotions.Count > 0)
                        {
                            _itemPromotionOrders.AddRange(_item.Promotions);
                        }
                        // #3 订单商品支付方式
                        if (_item.ItemPayList != null && _item.ItemPayList.Count > 0)
                        {
                            _itemPays.AddRange(_item.ItemPayList);
                        }
                    }
                    #region
                    if (_flavors.Count > 0)
                    {
                        foreach (var _item in _flavors)
                        {
                            db.Insert(_item);
                        }
                    }
                    if (_itemPromotionOrders.Count > 0)
                    {
                        foreach (var _item in _itemPromotionOrders)
                        {
                            db.Insert(_item);
                        }
                    }
                    if (_itemPays.Count > 0)
                    {
                        foreach (var _item in _itemPays)
                        {
                            db.Insert(_item);
                        }
                    }
                    #endregion
                    // 保存订单明细
                    foreach (var item in orderObject.Items)
                    {
                        db.Insert(item);
                    }
                    foreach (var item in orderObject.Pays)
                    {
                        db.Insert(item);
                    }
                    return;
                });
                // 操作线上支付流水数据
                if (orderObject.Pays.Exists(x => x.No == BusinessConsts.PAYMODE_CODE_ALIPAY || x.No == BusinessConsts.PAYMODE_CODE_WEIXIN || x.No == BusinessConsts.PAYMODE_CODE_CARD))
                {
                    var onlinePays = orderObject.Pays.FindAll(x => x.No == BusinessConsts.PAYMODE_CODE_ALIPAY || x.No == BusinessConsts.PAYMODE_CODE_WEIXIN || x.No == BusinessConsts.PAYMODE_CODE_CARD);
                    foreach (var onlinePay in onlinePays)
                    {
                        await OnLinePayLogBusiness.Instance.UpdatePayLogQuoteStatus(
                            onlinePay.PayNo,
                            onlinePay.VoucherNo,
                            OnlinePayQuoteStatusEnum.Succes,
                            onlinePay.TradeNo,
                            onlinePay.PayNo);
                    }
                }
                // Flags new order data for upload; reached only when every step above succeeded.
                BusinessConsts.UploadData4Order = true;
            }
            catch (Exception ex)
            {
                isException = true;
                OrderBusiness.Instance.WriteOrder2File(orderObject.Id, JsonUtils.Serialize(orderObject), true);
                LogUtil.Error(ex, "订单保存异常");
            }
            finally
            {
                // Runs on success and failure: rows that borrowed the order's salesperson in
                // SaveOrderDecorate get empty sales fields again, and the shared list is cleared
                // for the next save.
                orderObject.Items.ForEach(x =>
                {
                    if (settSaleItems.Find(s => s.Id == x.Id) != null)
                    {
                        x.SalesCode = string.Empty;
                        x.SalesName = string.Empty;
                    }
                });
                settSaleItems.Clear();
                // Elapsed time is read before the stopwatch is stopped and logged on every path.
                long ms = sw.ElapsedMilliseconds;
                LogUtil.Info($"订单保存耗时<{ms}>");
                sw.Stop();
            }
            return isException;
        }

        /// <summary>
        /// 保存装饰
        /// </summary>
        /// <param name="orderObject"></param>
        private void SaveOrderDecorate(OrderObject orderObject)
        {
            // Clears leftovers, then records every row filled from the order-level salesperson so
            // the save can undo it.
            settSaleItems.Clear();
            // One timestamp is used for the order, order and row promotions, rows, flavors, row
            // payment shares and payments, so all saved records carry the same finish time.
            string finishDate = DateTimeUtil.GetNowFormat();
            orderObject.FinishDate = finishDate;
            // Shift fields come from the current session's shift, replacing any values copied from
            // the online order.
            orderObject.ShiftId = BusinessConsts.Shift.Id;
            orderObject.ShiftNo = BusinessConsts.Shift.No;
            orderObject.ShiftName = BusinessConsts.Shift.Name;
            // 订单级优惠
            if (orderObject.Promotions.Count > 0)
            {
                foreach (var order in orderObject.Promotions)
                {
                    order.FinishDate = finishDate; // 订单级优惠结算时间
                }
            }

            foreach (var item in orderObject.Items)
            {
                #region 单品级销售人员，订单级销售人员
                // Only rows with a blank or whitespace SalesCode inherit the order's salesperson;
                // rows with their own keep it.
                if (string.IsNullOrWhiteSpace(item.SalesCode))
                {
                    item.SalesCode = orderObject.SalesCode;
                    item.SalesName = orderObject.SalesName;
                    settSaleItems.Add(item);
                }
                #endregion
                item.FinishDate = finishDate;
                if (item.Flavors != null && item.Flavors.Count > 0)
                {
                    foreach (var flavor in item.Flavors)
                    {
                        flavor.FinishDate = finishDate;
                    }
                }
                if (item.Promotions.Count > 0)
                {
                    foreach (var order in item.Promotions)
                    {
                        order.FinishDate = finishDate; // 单个商品优惠结算时间
                    }
                }
                if (item.ItemPayList != null && item.ItemPayList.Count > 0)
                {
                    foreach (var pay in item.ItemPayList)
                    {
                        pay.FinishDate = finishDate;
                    }
                }
            }
            foreach (var item in orderObject.Pays)
            {
                item.FinishDate = finishDate;
            }
        }

        /// <summary>
        /// 打印微信订单小票
        /// </summary>
        /// <param name="orderObject"></param>
        /// <param name="takeoutOrder"></param>
        private void DoPrintWxTakeoutOrderTicket(OrderObject orderObject, TakeoutOrder takeoutOrder)
        {
            try
            {
                // The print tasks work on a deep copy, so later changes to orderObject do not
                // affect what is printed.
                var copyOrderObject = orderObject.DeepCloneByEmit();
                // The print is queued and not awaited; the catch block only covers cloning and
                // queuing, not errors raised inside the task.
                Task.Run(async () =>
                {
                    await PrintHelper.PrintTakeoutOrderTicket(PrintTicketEnum.微信订单小票, copyOrderObject, takeoutOrder);
                    // The cup label is printed only when label printing is enabled, as a separate
                    // background task after the ticket print finishes.
                    if (OrderBusiness.Instance.EnablePrintWaterLabel()) // 是否打印标签
                    {
                        _ = Task.Run(async () =>
                        {
                            await PrintHelper.PrintOrderLabel(PrintTicketEnum.水吧贴杯签, copyOrderObject, true);
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打印微信订单异常");
            }
        }
    }
}
