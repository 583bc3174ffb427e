/*
 * Carries checkout payment handling: the order to settle goes in, and CheckoutPayModeResult holds
 * either MemberSmallChangePayResponse items or an Exception, though nothing here stops both or
 * neither being set.
 */
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Model.VModels
{
    /// <summary>
    /// 结账时的支付处理参数
    /// </summary>
    public class CheckoutPayModeDto
    {
        /// <summary>
        /// 结账的单据
        /// </summary>
        public OrderObject Order { get; set; }
    }

    /// <summary>
    /// 结账时的支付处理结果：成功的应答，或失败的异常
    /// </summary>
    public class CheckoutPayModeResult
    {
        public List<MemberSmallChangePayResponse> Success { get; set; }

        public Exception Error { get; set; }
    }
}
