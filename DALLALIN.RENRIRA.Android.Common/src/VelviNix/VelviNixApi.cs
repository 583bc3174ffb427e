/*
 * Wraps the payment gateway for one merchant. Each request method fills a parameter object with
 * the stored merchant code plus its arguments. It then hands that object, the endpoint from ApiUrl
 * and the stored private and AES keys to one shared RequestSender. Most methods return the
 * sender's task directly. QrCodePay adjusts the reply, and Refund chains further QueryRefundOrder
 * calls until a final refund status appears or its retry count runs out. SyncOrderStatus instead
 * forwards a caller-built body. The static SetUserAgent and Log affect NetUtil and LogUtil for
 * every instance.
 */
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace VelviNix
{
    public class VelviNixApi
    {
        /// <summary>
        /// The four credential and option fields are set once in the constructor and then passed
        /// unchanged with every request.
        /// </summary>
        private string _merchantCode;
        private string _privateKey;
        private string _aesKey;
        /// <summary>
        /// Only consulted when _requester is built; the sender receives its own copy of the value.
        /// </summary>
        private bool _forceErrorOnBusinessFailed;
        private RequestSender _requester;

        /// <summary>
        /// 支付API
        /// </summary>
        /// <param name="merchantCode">商户代码</param>
        /// <param name="privateKey">商户私钥</param>
        /// <param name="aesKey">AES秘钥</param>
        /// <param name="forceErrorOnBusinessFailed">当业务返回值为非成功时，是否抛出异常，默认false</param>
        public VelviNixApi(string merchantCode, string privateKey, string aesKey, bool forceErrorOnBusinessFailed = false)
        {
            this._merchantCode = merchantCode;
            this._privateKey = privateKey;
            this._aesKey = aesKey;
            this._forceErrorOnBusinessFailed = forceErrorOnBusinessFailed;
            // One sender per instance, reused by every call on this object.
            _requester = new RequestSender(_forceErrorOnBusinessFailed);
        }

        /// <summary>
        /// H5聚合支付
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <param name="payWay"></param>
        /// <param name="amount"></param>
        /// <param name="jump_url"></param>
        /// <param name="notify_url"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public Task<H5PayOrderResult> H5Pay(string out_trade_no, PayWay payWay, int amount, string jump_url, string notify_url, string body)
        {
            // PayWay is sent as its numeric enum value. Amounts are integers in the smallest
            // currency unit, as the param class documents.
            var apiParam = new H5PayOrderParam()
            {
                amount = amount,
                jump_url = jump_url,
                merchant_code = this._merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                pay_way = (int)payWay,
                body = body
            };

            // The sender's task is returned as is, so this method adds no handling of the reply.
            return _requester.Send<H5PayOrderResult>(ApiUrl.H5PayGateway, this._privateKey, this._aesKey, apiParam);
        }

        /// <summary>
        /// 扫码
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <param name="payWay"></param>
        /// <param name="amount"></param>
        /// <param name="notify_url"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public async Task<QrCodePayOrderResult> QrCodePay(string out_trade_no, PayWay payWay, int amount, string notify_url, string body)
        {
            var apiParam = new QrCodePayOrderParam()
            {
                amount = amount,
                merchant_code = this._merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                pay_way = (int)payWay,
                body = body
            };
            // Awaited rather than returned, because the reply must be modified before the caller
            // sees it. A null reply would make the next line throw NullReferenceException.
            var result = await _requester.Send<QrCodePayOrderResult>(ApiUrl.QrCodePayGateway, this._privateKey, this._aesKey, apiParam);
            // 为兼容其他保持td_code字段(未在文档注明)
            result.td_code = result.jspay_url;
            return result;
        }

        /// <summary>
        /// 刷卡支付
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <param name="payWay"></param>
        /// <param name="amount"></param>
        /// <param name="notify_url"></param>
        /// <param name="body"></param>
        /// <param name="auth_code">授权码</param>
        /// <returns></returns>
        public Task<BarcodePayOrderResult> BarcodePay(string out_trade_no, PayWay payWay, int amount, string notify_url, string body, string auth_code)
        {
            // This request carries the scanned auth_code instead of the pay way and URL fields
            // that the other payment calls use.
            var apiParam = new BarcodePayOrderParam()
            {
                amount = amount,
                merchant_code = this._merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                body = body,
                auth_code = auth_code
            };

            return _requester.Send<BarcodePayOrderResult>(ApiUrl.BarcodePayGateway, this._privateKey, this._aesKey, apiParam);
        }

        /// <summary>
        /// 查询openid
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="autoCode"></param>
        /// <returns></returns>
        public Task<QueryOpenidResult> QueryOpenid(string appId, string autoCode)
        {
            // The autoCode argument is sent as auth_code.
            var apiParam = new QueryOpenidParam()
            {
                appid = appId,
                auth_code = autoCode,
                merchant_code = this._merchantCode
            };

            return _requester.Send<QueryOpenidResult>(ApiUrl.QueryOpenidGateway, this._privateKey, this._aesKey, apiParam);
        }

        /// <summary>
        /// JSAPI支付  openId,Appid为微信支付必填项
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <param name="payWay"></param>
        /// <param name="amount"></param>
        /// <param name="notify_url"></param>
        /// <param name="body"></param>
        /// <param name="openId">微信支付-公众号支付/微信支付-服务窗支付/支付宝-服务窗支付/微信小程序支付时，需要传入用户openId</param>
        /// <param name="appid">微信支付-公众号支付/微信支付-服务窗支付/支付宝-服务窗支付/微信小程序支付时，需要传入固定的应用id</param>
        /// <returns></returns>
        public Task<JsPayOrderResult> JsPay(string out_trade_no, PayWay payWay, int amount, string notify_url, string body, string openId, string appid, sbyte? gold_plan_type, string gold_plan_url, string attach=null)
        {
            // Null or empty optional fields, such as gold_plan_type, gold_plan_url or attach, are
            // dropped by ApiParam.ToSortedDictionaryForSign, so they do not join the signed
            // parameter set.
            var apiParam = new JsPayOrderParam()
            {
                amount = amount,
                merchant_code = this._merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                body = body,
                openid = openId,
                pay_way = (int)payWay,
                appid = appid,
                gold_plan_url = gold_plan_url,
                gold_plan_type = gold_plan_type,
                attach=attach
            };

            return _requester.Send<JsPayOrderResult>(ApiUrl.JsPayGateway, this._privateKey, this._aesKey, apiParam);
        }

        public Task<JsPayOrderResult> JsPay(string out_trade_no, PayWay payWay, int amount, string notify_url, string body, string openId, string appid)
        {
            // Passes null gold-plan values and leaves attach at its null default, so all three are
            // omitted from the request's signed fields.
            return this.JsPay(out_trade_no, payWay, amount, notify_url, body, openId, appid, null, null);
        }

        public Task<JsPayOrderResult> MiniPay(string out_trade_no,  int amount, string notify_url, string body, string openId, string appid)
        {
            // Unlike JsPay, the pay way is fixed to PayWay.微信支付 and the gold-plan and attach
            // fields stay null. The request goes to MiniPayGateway.
            var apiParam = new JsPayOrderParam()
            {
                amount = amount,
                merchant_code = this._merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                body = body,
                openid = openId,
                pay_way = (int)PayWay.微信支付,
                appid = appid
            };

            return _requester.Send<JsPayOrderResult>(ApiUrl.MiniPayGateway, this._privateKey, this._aesKey, apiParam);
        }


        /// <summary>
        /// H5聚合接口
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <param name="payWay"></param>
        /// <param name="amount"></param>
        /// <param name="notify_url"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public Task<WapPayOrderResult> WapPay(string out_trade_no, PayWay payWay, int amount, string notify_url, string body)
        {
            var apiParam = new WapPayOrderParam()
            {
                amount = amount,
                merchant_code = this._merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                body = body,
                pay_way = (int)payWay
            };

            return _requester.Send<WapPayOrderResult>(ApiUrl.WapPayGateway, this._privateKey, this._aesKey, apiParam);
        }

        /// <summary>
        /// 快捷接口
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <param name="installment_number"></param>
        /// <param name="amount"></param>
        /// <param name="notify_url"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public Task<QrCodePayOrderResult> QuickPay(string out_trade_no, int installment_number, int amount, string notify_url, string body)
        {
            // Sends installment_number, documented as 3, 6 or 12, in place of a pay way. The reply
            // is read into the QR-code result type.
            var apiParam = new QuickPayOrderParam()
            {
                amount = amount,
                merchant_code = this._merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                body = body,
                installment_number = installment_number
            };

            return _requester.Send<QrCodePayOrderResult>(ApiUrl.QuickPayGateway, this._privateKey, this._aesKey, apiParam);
        }

        /// <summary>
        /// 关闭订单
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <returns></returns>
        public Task<CloseOrderResult> CloseOrder(string out_trade_no)
        {
            // Only merchant_code, out_trade_no and the generated nonce_str are set.
            var apiParam = new CloseOrderParam()
            {
                merchant_code = this._merchantCode,
                out_trade_no = out_trade_no
            };

            return _requester.Send<CloseOrderResult>(ApiUrl.CloseOrderGateway, this._privateKey, this._aesKey, apiParam);
        }

        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <param name="out_refund_no"></param>
        /// <param name="refund_amount"></param>
        /// <param name="pay_time"></param>
        /// <returns></returns>
        public async Task<RefundResult> Refund(string out_trade_no, string out_refund_no, int refund_amount, string pay_time)
        {
            // An empty pay_time, as passed by the three-argument overload, is left out of the
            // signed fields.
            var apiParam = new RefundParam()
            {
                merchant_code = this._merchantCode,
                out_trade_no = out_trade_no,
                out_refund_no = out_refund_no,
                refund_amount = refund_amount,
                pay_time = pay_time
            };

            // The refund reply alone is not treated as final. When it reports business success,
            // the loop below confirms the outcome by querying the refund status.
            var result = await _requester.Send<RefundResult>(ApiUrl.RefundGateway, this._privateKey, this._aesKey, apiParam);
            if (result.BusinessSuccessful)
            {
                var loopNum = 0;
                while (true)
                {
                    //new lorratec api 退款后需要重新查询退款状态
                    var x = await this.QueryRefundOrder(out_refund_no);
                    if (x.BusinessSuccessful)
                    {
                        // Only RefundSuccess and RefundFail end the loop early; any other status
                        // keeps polling.
                        if (x.status == OrderStaus.RefundFail || x.status == OrderStaus.RefundSuccess)
                        {
                            if (x.status == OrderStaus.RefundSuccess)
                                return result;

                            // A confirmed failure rewrites result_code to "-1", which makes
                            // BusinessSuccessful false, and carries over the query's message.
                            result.result_code = "-1";
                            result.result_msg = x.result_msg;
                            return result;
                        }
                    }
                    loopNum += 1;
                    // loopNum reaches 11 after the 11th query, so at most 11 status queries run.
                    // After that the original, still-successful refund reply is returned
                    // unchanged.
                    if (loopNum > 10)
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <param name="out_refund_no"></param>
        /// <param name="refund_amount"></param>
        /// <returns></returns>
        public Task<RefundResult> Refund(string out_trade_no, string out_refund_no, int refund_amount)
        {
            // Delegates with an empty pay time, which the signing step omits.
            return this.Refund(out_trade_no, out_refund_no, refund_amount, string.Empty);
        }

        /// <summary>
        /// 查询订单
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        public Task<QueryOrderResult> QueryOrder(string out_trade_no)
        {
            var apiParam = new QueryOrderParam()
            {
                merchant_code = this._merchantCode,
                out_trade_no = out_trade_no
            };

            // Returns the sender's task unchanged, with no polling, unlike Refund.
            return _requester.Send<QueryOrderResult>(ApiUrl.QueryOrderGateway, this._privateKey, this._aesKey, apiParam);
        }

        /// <summary>
        /// 查询退款
        /// </summary>
        /// <param name="out_refund_no"></param>
        /// <returns></returns>
        public Task<QueryRefundOrderResult> QueryRefundOrder(string out_refund_no)
        {
            var apiParam = new QueryRefundOrderParam()
            {
                merchant_code = this._merchantCode,
                out_refund_no = out_refund_no
            };

            // Also called repeatedly by Refund with that refund's out_refund_no.
            return _requester.Send<QueryRefundOrderResult>(ApiUrl.QueryRefundOrderGateway, this._privateKey, this._aesKey, apiParam);
        }

        public Task<SyncOrderStatusResult> SyncOrderStatus(string body)
        {
            var emptyResult = new SyncOrderStatusResult();
            // HttpStatusCode.NoContent (204) is the only entry in the ignore list handed to the
            // sender.
            var ignoreHttpStatusCodes = new List<HttpStatusCode> { HttpStatusCode.NoContent };
            // The body goes out as the caller built it, not from an ApiParam, so no merchant_code
            // or nonce_str is added here.
            return _requester.SendNoSign<SyncOrderStatusResult>(ApiUrl.SyncOrderStatus,this._privateKey, this._aesKey, body, ignoreHttpStatusCodes);
        }

        /// <summary>
        /// 设置UserAgent
        /// </summary>
        /// <param name="userAgent"></param>
        public static void SetUserAgent(string userAgent)
        {
            // The value is stored in a static on NetUtil, so it applies to every instance and
            // request in the process, not just this API object.
            NetUtil.user_agent = userAgent;
        }

        /// <summary>
        ///记录日志
        /// </summary>
        /// <param name="msg"></param>
        internal static void Log(string msg)
        {
            // Every message gets the "[lorratec]" prefix so these entries can be told apart in the
            // shared log.
            LogUtil.Info($"[lorratec] {msg}");
        }


    }
}
