/*
 * Immutable two-value holder for an order type and an order status, both set once in the
 * constructor.
 */
namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    /// <summary>
    /// 网店订单刷新消息（waimai_reload_data）的数据：订单类型 + 订单状态，TakeoutOrders 按属性名读取
    /// </summary>
    public class Pair<TType, TStatus>
    {
        public Pair(TType orderType, TStatus orderStatus)
        {
            OrderType = orderType;
            OrderStatus = orderStatus;
        }

        public TType OrderType { get; }

        public TStatus OrderStatus { get; }
    }
}
