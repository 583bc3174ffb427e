/*
 * Builds the payment gateway's endpoint URLs by appending a fixed path to one settable static base
 * address. Each getter reads defaultGeteway at the moment it is called and nothing is cached, so
 * assigning a new base changes every URL returned afterwards, process-wide. VelviNixApi reads
 * these properties for each request it sends. All paths sit under /Trade except order-status sync,
 * which uses /Activity.
 */
namespace VelviNix
{
    public class ApiUrl
    {
        /// <summary>
        /// Shared base for every endpoint. Set it without a trailing slash, since each getter
        /// inserts its own: base B gives B/Trade/Refund, but B/ would give B//Trade/Refund.
        /// </summary>
        public static string defaultGeteway { get; set; } = "https://pay.payment.example/v1.1";

        /// <summary>
        /// JS支付接口
        /// </summary>
        public static string JsPayGateway
        {
            get
            {
                var gateway = defaultGeteway;
                // With base B this returns B/Trade/JsPay. A null base formats as an empty string,
                // which gives /Trade/JsPay.
                gateway = string.Format("{0}/Trade/JsPay", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 小程序支付
        /// </summary>
        public static string MiniPayGateway
        {
            get
            {
                var gateway = defaultGeteway;
                // Read by VelviNixApi.MiniPay, which posts a JsPayOrderParam here with the pay way
                // fixed.
                gateway = string.Format("{0}/Trade/MiniPay", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 聚合支付H5
        /// </summary>
        public static string H5PayGateway
        {
            get
            {
                var gateway = defaultGeteway;
                // Used by H5Pay, the only call whose request also carries jump_url.
                gateway = string.Format("{0}/Trade/H5Pay", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 扫码支付
        /// </summary>
        public static string QrCodePayGateway
        {
            get
            {
                var gateway = defaultGeteway;
                // Used by QrCodePay, which then copies jspay_url into td_code on the result.
                gateway = string.Format("{0}/Trade/QuickPay", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 付款码
        /// </summary>
        public static string BarcodePayGateway
        {
            get
            {
                var gateway = defaultGeteway;
                // Used by BarcodePay together with the scanned auth_code.
                gateway = string.Format("{0}/Trade/BarcodePay", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 微信授权码获取openid
        /// </summary>
        public static string QueryOpenidGateway
        {
            get
            {
                var gateway = defaultGeteway;
                // Used by QueryOpenid, which posts appid and auth_code here.
                gateway = string.Format("{0}/Trade/QueryOpenid", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 聚合H5支付
        /// </summary>
        public static string WapPayGateway
        {
            get
            {
                var gateway = defaultGeteway;
                // Used by WapPay, whose request carries no jump_url, unlike H5Pay.
                gateway = string.Format("{0}/Trade/WapPay", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 关闭订单
        /// </summary>
        public static string CloseOrderGateway
        {
            get
            {
                var gateway = defaultGeteway;
                gateway = string.Format("{0}/Trade/CloseOrder", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 退款
        /// </summary>
        public static string RefundGateway
        {
            get
            {
                var gateway = defaultGeteway;
                // Used by Refund; a successful reply here starts the polling of
                // QueryRefundOrderGateway.
                gateway = string.Format("{0}/Trade/Refund", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 查询订单
        /// </summary>
        public static string QueryOrderGateway
        {
            get
            {
                var gateway = defaultGeteway;
                gateway = string.Format("{0}/Trade/QueryOrder", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 查询退款订单
        /// </summary>
        public static string QueryRefundOrderGateway
        {
            get
            {
                var gateway = defaultGeteway;
                // Read again on every poll iteration of Refund, so a base change mid-loop
                // redirects the remaining queries.
                gateway = string.Format("{0}/Trade/QueryRefundOrder", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 同步订单状态
        /// </summary>
        public static string SyncOrderStatus
        {
            get
            {
                var gateway = defaultGeteway;
                // The only path under /Activity; SyncOrderStatus posts a caller-built body here
                // through SendNoSign.
                gateway = string.Format("{0}/Activity/SynchronizeOrderStatus", gateway);
                return gateway;
            }
        }

        /// <summary>
        /// 快捷支付轮询
        /// </summary>
        public static string QuickPayGateway
        {
            get
            {
                var gateway = defaultGeteway;
                // Used by QuickPay, whose reply is read as a QrCodePayOrderResult.
                gateway = string.Format("{0}/Trade/QuickPay", gateway);
                return gateway;
            }
        }
    }
}
