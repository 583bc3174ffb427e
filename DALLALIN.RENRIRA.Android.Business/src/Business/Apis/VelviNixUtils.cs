/*
 * Turns payment order states into display text. The alias makes VelviNix.OrderStaus available as
 * OrderStatus. ExchangeStatus maps each of that type's seven handled values to a Chinese label,
 * and the nested enum numbers the same seven states 1 to 7 apart from that mapping.
 */
using OrderStatus = VelviNix.OrderStaus;

namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    public class VelviNixUtils
    {
        /// <summary>
        /// ExchangeStatus switches on OrderStatus, not on this enum.
        /// </summary>
        public enum VelviNixTypeStatusEnum
        {
            /// <summary>
            /// 支付中
            /// </summary>
            Pay = 1,

            /// <summary>
            /// 支付取消
            /// </summary>
            PayCancel = 2,

            /// <summary>
            /// 支付成功
            /// </summary>
            PaySuccess = 3,

            /// <summary>
            /// 支付失败
            /// </summary>
            PayFail = 4,

            /// <summary>
            /// 退款中
            /// </summary>
            Refund = 5,

            /// <summary>
            /// 退款成功
            /// </summary>
            RefundSuccess = 6,

            /// <summary>
            /// 退款失败
            /// </summary>
            RefundFail = 7
        }

        public static string ExchangeStatus(OrderStatus staus)
        {
            // Starting with an empty string means any OrderStatus value outside the seven cases
            // returns empty text instead of throwing.
            string message = string.Empty;
            switch (staus)
            {
                case OrderStatus.Paying:
                    message = "支付中";
                    break;
                case OrderStatus.PayCancel:
                    message = "支付取消";
                    break;
                case OrderStatus.PaySuccess:
                    message = "支付成功";
                    break;
                case OrderStatus.PayFail:
                    message = "支付失败";
                    break;
                case OrderStatus.Refunding:
                    message = "退款中";
                    break;
                case OrderStatus.RefundSuccess:
                    message = "退款成功";
                    break;
                case OrderStatus.RefundFail:
                    message = "退款失败";
                    break;
            }
            return message;
        }
    }
}
