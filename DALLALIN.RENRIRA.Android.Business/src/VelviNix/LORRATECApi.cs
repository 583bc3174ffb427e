/*
 * Wraps the VelviNixApi client for barcode payment, order query, refund and refund query, and
 * turns replies and exceptions into flags, messages and tuples for callers to branch on. The three
 * non-payment methods fetch a stored PaymentParameter through
 * OrderBusiness.Instance.GetPayParameter. They deserialize its Body JSON into a dictionary and
 * read merchant_code, aes_secret and rsa_privatekey from it. Both query methods add an int code to
 * their tuple. An exception other than VelviNixException during payment or order query does not
 * produce a failure. Instead it yields a result with status USERPAYING.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using VelviNix;

namespace VelviNix
{
    /// <summary>
    /// Thin wrappers over VelviNixApi. All of them except the payment call load merchant credentials
    /// from the stored VelviNix payment parameters.
    /// </summary>
    public class LORRATECApi
    {
        /// <summary>
        /// VelviNix
        /// </summary>
        public static async Task<BarcodePayOrderResult> VelviNix(string merchant_code, string aes_secret, string rsa_privatekey, string out_trade_no, int amount, string notify_url, string auth_code, string body, PayWay payWay)
        {
            try
            {
                // The constructor takes the RSA private key before the AES secret, the reverse of
                // this method's parameter order. Its last argument is false here and true in the
                // other three methods.
                VelviNixApi iPayApi = new VelviNixApi(merchant_code, rsa_privatekey, aes_secret, false);
                return await iPayApi.BarcodePay(out_trade_no, payWay, amount, notify_url, body, auth_code);
            }
            catch (Exception ex)
            {
                // A VelviNixException is logged and gives resp_code "-1". Any other exception is
                // not logged and gives resp_code and result_code "0" with status USERPAYING and
                // the trade number, so the order reads as still in payment.
                if (ex is VelviNixException)
                {
                    LogUtil.Error($"订单[{out_trade_no}]发起聚好付支付（{payWay.ToString()}）支付:<{amount.ToString()}>分异常：{ex.Message}");
                    return new BarcodePayOrderResult() { resp_code = "-1", resp_msg = ex.Message };
                }

                return new BarcodePayOrderResult() { resp_code = "0", resp_msg = ex.Message, result_code = "0", status = OrderStaus.USERPAYING, result_msg = "网络异常", out_trade_no = out_trade_no };
            }
        }

        /// <summary>
        /// Returns (success, message, result, code). Code 0 is a usable result, 1 a missing
        /// parameter or unsuccessful reply, 2 an empty TradeNo or a VelviNixException. With
        /// payCheck true the query uses PayNo, otherwise TradeNo, but TradeNo must be non-empty
        /// either way.
        /// </summary>
        public static async Task<Tuple<bool, string, QueryOrderResult, int>> QueryVelviNixResult(LORRATECQueryParams lorraTecQueryParams, bool payCheck = false)
        {
            try
            {
                Tuple<bool, string> validateTradeNo = new Tuple<bool, string>(!string.IsNullOrEmpty(lorraTecQueryParams.TradeNo), "聚好付支付失败,请重新尝试支付!");
                if (!validateTradeNo.Item1)
                    return Tuple.Create(false, validateTradeNo.Item2, (QueryOrderResult)null, 2);
                // Looks up the parameters by the caller's BusType, whereas both refund methods use
                // OnLinePayBusTypeEnum.销售退款.
                Tuple<bool, string, PaymentParameter> payParameter = OrderBusiness.Instance.GetPayParameter(PayParameterSignEnum.VelviNix, lorraTecQueryParams.BusType);
                if (!payParameter.Item1)
                    return Tuple.Create(false, payParameter.Item2, (QueryOrderResult)null, 1);
                // Missing keys become empty strings rather than errors, so the API call still
                // happens. A key present with a null value throws on ToString and goes to the
                // catch block.
                Dictionary<string, object> d1 = JsonUtils.Deserialize<Dictionary<string, object>>(payParameter.Item3.Body);
                string merchant_code = d1.ContainsKey("merchant_code") ? d1["merchant_code"].ToString() : "";
                string aes_secret = d1.ContainsKey("aes_secret") ? d1["aes_secret"].ToString() : "";
                string rsa_privatekey = d1.ContainsKey("rsa_privatekey") ? d1["rsa_privatekey"].ToString() : "";
                // The channel label only feeds log messages; the default stays unless PayTypeNo
                // equals PAYMODE_CODE_ALIPAY or PAYMODE_CODE_YUNSHANFU.
                string lorratecPayway = "微信支付";
                if (lorraTecQueryParams.PayTypeNo == BusinessConsts.PAYMODE_CODE_ALIPAY)
                    lorratecPayway = "支付宝支付";
                else if (lorraTecQueryParams.PayTypeNo == BusinessConsts.PAYMODE_CODE_YUNSHANFU)
                    lorratecPayway = "云闪付支付";
                LogUtil.Info($"订单[{lorraTecQueryParams.PayNo}]发起聚好付支付({lorratecPayway})查询,支付:<{DecimalUtils.Yuan2Fen(lorraTecQueryParams.PayAmount)}>分");
                QueryOrderResult queryOrderResult = await new VelviNixApi(merchant_code, rsa_privatekey, aes_secret, true).QueryOrder(payCheck ? lorraTecQueryParams.PayNo : lorraTecQueryParams.TradeNo);
                LogUtil.Info($"订单[{lorraTecQueryParams.PayNo}]收到聚好付支付({lorratecPayway})查询,查询结果:<{JsonUtils.Serialize(queryOrderResult)}>");
                // Success needs resp_code and result_code both "0"; the message is result_msg when
                // not blank, otherwise resp_msg.
                if (queryOrderResult != null && queryOrderResult.resp_code == "0" && queryOrderResult.result_code == "0")
                    return Tuple.Create(true, !string.IsNullOrWhiteSpace(queryOrderResult.result_msg) ? queryOrderResult.result_msg ?? "" : queryOrderResult.resp_msg, queryOrderResult, 0);
                // A null reply or any other code gives code 1, and the reply itself is dropped.
                return Tuple.Create(false, "查询聚好付支付发生异常", (QueryOrderResult)null, 1);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "查询聚好付支付发生异常 " + ex.Message);
                // The extra store and worker log line is written only when ErrorPayFlag is false.
                if (!lorraTecQueryParams.ErrorPayFlag)
                    LogUtil.Error($"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[移动支付](聚好付支付)查询出现异常");
                if (ex is VelviNixException)
                    return Tuple.Create(false, "查询聚好付支付发生异常" + ex.Message, (QueryOrderResult)null, 2);
                // Any other exception counts as success with code 0. It carries a built result in
                // status USERPAYING whose out_trade_no is the number that was queried, the same
                // shape the payment call builds.
                return Tuple.Create(true, ex.Message, new QueryOrderResult()
                {
                    resp_code = "0",
                    resp_msg = ex.Message,
                    result_code = "0",
                    status = OrderStaus.USERPAYING,
                    result_msg = "网络异常",
                    out_trade_no = payCheck ? lorraTecQueryParams.PayNo : lorraTecQueryParams.TradeNo
                }, 0);
            }
        }

        /// <summary>
        /// 聚好付支付退款
        /// </summary>
        /// <param name="oldTradeNo">退款原单聚好付支付返回的平台方订单号</param>
        /// <param name="refundPayNo">退款订单ID</param>
        /// <param name="paidAmount">已支付金额(分)</param>
        /// <param name="payTypeNo">支付渠道编号</param>
        public static async Task<Tuple<bool, string, RefundResult>> RefundPayResult(string oldTradeNo, string refundPayNo, int paidAmount, string payTypeNo)
        {
            try
            {
                // Always reads the OnLinePayBusTypeEnum.销售退款 parameters, since no business type is
                // passed in.
                Tuple<bool, string, PaymentParameter> payParameter = OrderBusiness.Instance.GetPayParameter(PayParameterSignEnum.VelviNix, OnLinePayBusTypeEnum.销售退款);
                if (!payParameter.Item1)
                    return Tuple.Create(false, payParameter.Item2, (RefundResult)null);
                Dictionary<string, object> d = JsonUtils.Deserialize<Dictionary<string, object>>(payParameter.Item3.Body);
                string merchant_code = d.ContainsKey("merchant_code") ? d["merchant_code"].ToString() : "";
                string aes_secret = d.ContainsKey("aes_secret") ? d["aes_secret"].ToString() : "";
                string rsa_privatekey = d.ContainsKey("rsa_privatekey") ? d["rsa_privatekey"].ToString() : "";

                string lorratecPayway = "微信支付";
                if (payTypeNo == BusinessConsts.PAYMODE_CODE_ALIPAY)
                    lorratecPayway = "支付宝支付";
                else if (payTypeNo == BusinessConsts.PAYMODE_CODE_YUNSHANFU)
                    lorratecPayway = "云闪付支付";

                LogUtil.Info($"订单[{oldTradeNo}]发起聚好付支付({lorratecPayway})退款,退款订单ID为[{"T" + refundPayNo}],退款:<{paidAmount}>分");
                // The refund amount sent is exactly paidAmount, in fen per the parameter doc.
                RefundResult refundResult = await new VelviNixApi(merchant_code, rsa_privatekey, aes_secret, true).Refund(oldTradeNo, refundPayNo, paidAmount);
                LogUtil.Info($"订单[{refundPayNo}]收到聚好付支付({lorratecPayway})退款,退款订单ID为[{"T" + oldTradeNo}],退款结果:<{JsonUtils.Serialize(refundResult)}>");
                // Success requires a non-null reply with both codes "0"; the message is then
                // empty.
                if (refundResult != null && refundResult.resp_code == "0" && refundResult.result_code == "0") 
                    return Tuple.Create(true, "", refundResult);
                // If refundResult is null, reading result_msg throws here and the catch block
                // returns the failure tuple with that exception's message.
                return Tuple.Create(false, "聚好付支付退款发生异常" + refundResult.result_msg, (RefundResult)null);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "聚好付支付退款发生异常");
                // Every failure path returns a null RefundResult, so a reply object reaches
                // callers only on success.
                return Tuple.Create(false, "聚好付支付退款发生异常" + ex.Message, (RefundResult)null);
            }
        }

        /// <summary>
        /// 聚好付支付退款查询
        /// </summary>
        /// <param name="out_refund_no">退款订单的ID</param>
        public static async Task<Tuple<bool, string, QueryRefundOrderResult, int>> QueryRefundOrder(string out_refund_no)
        {
            try
            {
                // An empty refund number returns code 2 before any parameter lookup or API call.
                Tuple<bool, string> validateHuifuSn = new Tuple<bool, string>(!string.IsNullOrEmpty(out_refund_no), "聚好付退款查询失败,请重新尝试退款!");
                if (!validateHuifuSn.Item1)
                    return Tuple.Create(false, validateHuifuSn.Item2, (QueryRefundOrderResult)null, 2);
                // Same 销售退款 parameter set as RefundPayResult, so both refund calls use the same
                // credentials.
                Tuple<bool, string, PaymentParameter> payParameter = OrderBusiness.Instance.GetPayParameter(PayParameterSignEnum.VelviNix, OnLinePayBusTypeEnum.销售退款);
                if (!payParameter.Item1)
                    return Tuple.Create(false, payParameter.Item2, (QueryRefundOrderResult)null, 1);
                Dictionary<string, object> param = JsonUtils.Deserialize<Dictionary<string, object>>(payParameter.Item3.Body);
                string merchant_code = param.ContainsKey("merchant_code") ? param["merchant_code"].ToString() : "";
                string aes_secret = param.ContainsKey("aes_secret") ? param["aes_secret"].ToString() : "";
                string rsa_privatekey = param.ContainsKey("rsa_privatekey") ? param["rsa_privatekey"].ToString() : "";

                LogUtil.Info($"订单[{out_refund_no}]发起聚好付退款查询");
                QueryRefundOrderResult refundOrderResult = await new VelviNixApi(merchant_code, rsa_privatekey, aes_secret, true).QueryRefundOrder(out_refund_no);
                LogUtil.Info($"订单[{out_refund_no}]收到聚好付退款查询,查询结果:<{JsonUtils.Serialize(refundOrderResult)}>");
                // Same success rule and message choice as the order query: both codes "0", then
                // result_msg if not blank, else resp_msg.
                if (refundOrderResult != null && refundOrderResult.resp_code == "0" && refundOrderResult.result_code == "0")
                    return Tuple.Create(true, !string.IsNullOrWhiteSpace(refundOrderResult.result_msg) ? refundOrderResult.result_msg ?? "" : refundOrderResult.resp_msg, refundOrderResult, 0);
                else
                    return Tuple.Create(false, "查询聚好付退款异常", (QueryRefundOrderResult)null, 1);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "查询聚好付退款发生异常 " + ex.Message);
                // Unlike the order query, every exception here, VelviNixException or not, gives
                // failure code 2 with no built result.
                return Tuple.Create(false, "查询聚好付退款发生异常" + ex.Message, (QueryRefundOrderResult)null, 2);
            }
        }
    }
}
