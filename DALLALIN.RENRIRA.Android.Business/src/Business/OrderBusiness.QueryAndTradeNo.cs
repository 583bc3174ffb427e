/*
 * Loads orders, optionally with their items and payments, and builds trade numbers for new orders.
 * QueryOrders reads one page of orders, or the orders matching a trade number, then fetches items
 * and payments for all loaded ids in one batch and attaches them to each order. CreateOrderTradeNo
 * starts from a stored serial number and, when a sales setting asks for it, replaces it with a
 * random number that does not clash with today's orders on this POS. The class also holds static
 * locks, a queue of orders and a single shared instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 订单业务类（本地，及上传）
    /// </summary>
    public partial class OrderBusiness : BaseBusiness
    {
        private static OrderObject LocalBackOrder = null;

        public async Task<List<OrderObject>> QueryOrders(string tradeNo, int pageIndex, int pageSize, bool isFullOrder = false)
        {
            var orders = new List<OrderObject>();
            // With no trade number the result is paged; with one, pageIndex and pageSize are
            // ignored and every order with that exact trade number is returned.
            if (tradeNo.IsNullOrEmpty())
            {
                orders = await Query<OrderObject>(pageIndex, pageSize);
            }
            else
            {
                orders = await Query<OrderObject>(o => o.TradeNo == tradeNo);
            }
            // The count check skips both detail queries when no orders were found.
            if (isFullOrder && orders.Count > 0)
            {
                var orderIds = orders.Select(o => o.Id).ToList();
                var orderItems = await GetOrderItems(orderIds);
                var payItems = await GetOrderPays(orderIds);
                foreach (var order in orders)
                {
                    // Each order keeps only its own rows, in Id order; for example, order 5 gets
                    // the items whose OrderId is 5.
                    order.Items = orderItems.Where(o => o.OrderId == order.Id).OrderBy(o => o.Id).ToList();
                    order.Pays = payItems.Where(o => o.OrderId == order.Id).OrderBy(o => o.Id).ToList();
                }
            }
            return orders;
        }

        static SemaphoreSlim asyncLock = new SemaphoreSlim(1);

        #region 订单相关

        /// <summary>
        /// 获取本地新交易流水
        /// </summary>
        /// <param name="newOrder"></param>
        /// <returns></returns>
        public async Task<Tuple<bool, string, string>> CreateOrderTradeNo(int length, bool newOrder)
        {
            try
            {
                // The serial comes from the "business"/"trade_no" sequence at the requested
                // length.
                var tradeNo = await GenerateSerialNumber(length, "business", "trade_no");
                var isRandTradeNo = BusinessDataCache.Cache.GetLineSalesSetting("trade_no_radom_generate");
                // A missing setting counts as "0", so the stored serial is used.
                if (isRandTradeNo == null) isRandTradeNo = "0";
                var randGenerateTradeNo = string.Empty;
                //新订单合并取随机数
                if (isRandTradeNo == "1" && newOrder)
                {
                    dynamic existTradeNo;
                    do
                    {
                        // Next(0, 9999) yields 0 to 9998, which is then left-padded with zeros;
                        // for example, 42 at length 4 becomes "0042".
                        var orderRandNumber = new Random().Next(0, 9999);
                        tradeNo = orderRandNumber.ToString().PadLeft(length, '0');
                        // The full number is "1", then a 13-character timestamp, then the POS
                        // number, then the padded number.
                        randGenerateTradeNo = string.Format("1{0}{1}{2}", DateTime.Now.ToString("yyMMddHHmmssf"), BusinessDataCache.Cache.Authc.PosNo, tradeNo);
                        // The loop repeats while any order from today on this POS already has the
                        // candidate number.
                        existTradeNo = await ExecuteScalar<dynamic>("select 1 from pos_order where createDate>=? and createDate<=? and posNo=? and tradeNo=?;",
                            $"{DateTime.Today} 00:00:00", $"{DateTime.Today} 23:59:59", BusinessDataCache.Cache.Authc.PosNo, randGenerateTradeNo);
                    }
                    while (existTradeNo != null);
                }
                var success_msg = "本地流水号获取成功";
                if (!String.IsNullOrEmpty(tradeNo))
                {
                    if (string.IsNullOrWhiteSpace(randGenerateTradeNo))
                    {
                        // When the random path is not taken, the stored serial fills the number
                        // part.
                        randGenerateTradeNo = string.Format("1{0}{1}{2}", DateTime.Now.ToString("yyMMddHHmmssf"), BusinessDataCache.Cache.Authc.PosNo, tradeNo);
                    }
                    return new Tuple<bool, string, string>(true, success_msg, randGenerateTradeNo);
                }
                else
                {
                    // An empty serial yields a failed result with an empty trade number.
                    return new Tuple<bool, string, string>(false, success_msg, string.Empty);
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region 断电逻辑

        private static readonly object powerOffOrderLock = new object();

        private static ConcurrentQueue<OrderObject> powerOffOrders = new();

        #endregion

        #region 静态实例相关

        private static object _lock = new object();
        private static OrderBusiness _instance = null;

        #endregion
    }
}
