/*
 * Runs a scan payment and the follow-up checks on it. OnLinePay first saves a pay log, then
 * charges through the VelviNix gateway using the merchant parameters for the business type. The
 * query methods later load that log by its id and ask the gateway about the payment or a refund,
 * or ask the member service about a card trade. Each method fills an OnlinePayResultVModel from
 * its inputs or the log, overwrites fields from the remote answer, and turns exceptions inside its
 * try into a failed status. IsNeedQuery tells the caller that the status is still open and should
 * be polled with OnLinePayQuery, using the returned OnlinePayLogId.
 */
using System.Linq.Expressions;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Common.Attributes;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Business;

public class OnLinePayBusiness : BaseBusiness
{
    private static object _lock = new object();
    private static OnLinePayBusiness _instance;

    public static OnLinePayBusiness Instance
    {
        get
        {
            // This is double-checked locking. The outer check skips the lock once the instance
            // exists. The inner check stops two threads that both passed the outer check from each
            // building an instance.
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new OnLinePayBusiness();
                    }
                }
            }

            return _instance;
        }
    }

    public async Task<OnlinePayResultVModel> OnLinePay(OnLinePayBusTypeEnum busType, string busNo, string payNo, string authCode, decimal payAmount, PayMode payMode)
    {
        // The log is written before the gateway is called, with zero points and the current time,
        // so every attempt has a record even if the call throws. Its id goes into the result so
        // later queries can find it.
        string onlinePayLogId = await OnLinePayLogBusiness.Instance.SaveNewPayLog(busType, busNo, payNo, payAmount, 0, authCode, PayChannelEnum.聚好付, payMode.No, payMode.Name, DateTimeExtend.ToDateTimeString(DateTime.Now), "");

        var payParam = OrderBusiness.Instance.GetPayParameterVModel(PayParameterSignEnum.统一下单, busType);
        // Only the Alipay code selects ZFB; every other pay mode, whatever its code, is sent as
        // WX.
        VelviNix.PayWay tradeWay = payMode.No == BusinessConsts.PAYMODE_CODE_ALIPAY ? VelviNix.PayWay.ZFB : VelviNix.PayWay.WX;
        var result = new OnlinePayResultVModel();
        result.PayNo = payNo;
        result.OnlinePayLogId = onlinePayLogId;
        result.PayMode = payMode;
        result.BusNo = busNo;
        result.PayAmount = payAmount;
        try
        {
            // The amount is sent as whole fen rather than yuan, and the merchant code, AES secret
            // and RSA key come from the parameters looked up for this business type.
            var queryResult = await VelviNix.LORRATECApi.VelviNix(payParam.MerchantCode, payParam.AesSecret, payParam.RsaPrivatekey, payNo, DecimalUtils.Yuan2FenToInt(payAmount), string.Empty, authCode, "聚好付", tradeWay);

            result.BusinessSuccessful = queryResult.BusinessSuccessful;
            if (queryResult.BusinessSuccessful)
            {
                // On business success the gateway's order numbers replace the locally generated
                // pay number.
                result.PayNo = queryResult.out_trade_no;
                result.ThirdPayNo = queryResult.order_no;
                result.Status = queryResult.status;
                result.PayMsg = MarkAttribute.GetDescription(result.Status);

                if (result.Status == VelviNix.OrderStaus.PYSUCCESS)
                {
                    // PayTime is the device clock at the moment of the reply, not a time reported
                    // by the gateway.
                    result.PayTime = DateTime.Now;
                }
                else
                {
                    // Every status other than PYSUCCESS, pending or otherwise, asks the caller to
                    // keep polling.
                    result.IsNeedQuery = true;
                }
            }
            else
            {
                // A business-level rejection is final here: IsNeedQuery stays false and the
                // gateway's message is shown.
                result.Status = VelviNix.OrderStaus.PYFAILED;
                result.PayMsg = queryResult.Msg;
            }
        }
        catch (Exception exp)
        {
            LogUtil.Error(exp, "支付异常");
            result.Status = VelviNix.OrderStaus.PYFAILED;
            // The inner exception's message is preferred because it usually carries the underlying
            // transport or parsing error.
            result.PayMsg = exp.InnerException?.Message ?? exp.Message;
            // Unlike a business rejection, an exception leaves the outcome unknown because the
            // charge may have reached the gateway, so polling is requested to settle it.
            result.IsNeedQuery = true;

            //写异常日志
            string logInfo = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[移动支付](聚好付支付)操作出现异常";
            // The write is not awaited, so the result returns without waiting for the audit log
            // entry.
            LogBusiness.Instance.WriteAsync(new LogVModel()
            {
                Action = LogAction.Add,
                Amount = payAmount,
                LogInfo = logInfo,
                Module = ModuleKeyCode.MOBILE_PAY,
                TradeNo = busNo
            });

        }

        return result;
    }

    public async Task<OnlinePayResultVModel> OnLinePayQuery(string onlinePayLogId)
    {
        // This lookup and the parameter lookup sit outside the try. Whatever they raise, including
        // the not-found error requested by forceError, reaches the caller instead of becoming a
        // failed result.
        var log = await OnLinePayLogBusiness.Instance.Get(onlinePayLogId, true);
        var payParam = OrderBusiness.Instance.GetPayParameterVModel(PayParameterSignEnum.统一下单, log.BusType);

        string payNo = log.PayNo;
        var result = new OnlinePayResultVModel();
        result.OnlinePayLogId = onlinePayLogId;
        result.PayNo = payNo;
        result.BusNo = log.TradeNo;
        result.PayAmount = log.PayAmount;
        try
        {
            // The constructor takes the RSA key before the AES secret, the reverse of the argument
            // order in the static call in OnLinePay.
            var apiSvr = new VelviNix.VelviNixApi(payParam.MerchantCode, payParam.RsaPrivatekey, payParam.AesSecret, false);
            var queryResult = await apiSvr.QueryOrder(payNo);
            result.BusinessSuccessful = queryResult.BusinessSuccessful;
            if (queryResult.BusinessSuccessful)
            {
                result.PayMode = BusinessDataCache.Cache.GetPayMode(log.PayTypeNo);
                result.PayNo = queryResult.out_trade_no;
                result.ThirdPayNo = queryResult.order_no;
                result.Status = queryResult.status;
                result.PayMsg = MarkAttribute.GetDescription(result.Status);
                // The gateway reports the amount in fen, so it is divided by 100 to return to
                // yuan.
                result.PayAmount = queryResult.amount / 100;

                // Only PYPENDDING keeps polling here; any other non-success status ends it, unlike
                // OnLinePay, which polls on every non-success status.
                if (result.Status == VelviNix.OrderStaus.PYSUCCESS)
                {
                    result.PayTime = queryResult.pay_time;
                }
                else if (result.Status == VelviNix.OrderStaus.PYPENDDING)
                {
                    result.IsNeedQuery = true;
                }
            }
            else
            {
                result.Status = VelviNix.OrderStaus.PYFAILED;
                result.PayMsg = queryResult.Msg;
            }
        }
        catch (Exception exp)
        {
            LogUtil.Error(exp, "支付查询异常");
            result.Status = VelviNix.OrderStaus.PYFAILED;
            // IsNeedQuery is left false on an exception here, so a failing query ends the polling
            // loop.
            result.PayMsg = exp.Message;
        }

        return result;
    }


    public async Task<OnlinePayResultVModel> OnLinePayRefundQuery(string onlinePayLogId)
    {
        var log = await OnLinePayLogBusiness.Instance.Get(onlinePayLogId, true);
        var payParam = OrderBusiness.Instance.GetPayParameterVModel(PayParameterSignEnum.统一下单, log.BusType);

        // The refund number is the trade number with underscores stripped, for example "A_001"
        // becomes "A001".
        string outRefundNo = log.TradeNo.Replace("_", "");
        var result = new OnlinePayResultVModel();
        result.OnlinePayLogId = onlinePayLogId;
        result.PayNo = log.PayNo;
        result.BusNo = log.TradeNo;
        result.PayAmount = log.PayAmount;
        try
        {
            var apiSvr = new VelviNix.VelviNixApi(payParam.MerchantCode, payParam.RsaPrivatekey, payParam.AesSecret, false);

            var queryResult = await apiSvr.QueryRefundOrder(outRefundNo);
            result.BusinessSuccessful = queryResult.BusinessSuccessful;
            if (queryResult.BusinessSuccessful)
            {
                result.PayMode = BusinessDataCache.Cache.GetPayMode(log.PayTypeNo);
                // For refunds, PayNo and ThirdPayNo carry the refund numbers, not the original
                // payment numbers.
                result.PayNo = queryResult.out_refund_no;
                result.ThirdPayNo = queryResult.refund_no;
                result.Status = queryResult.status;
                result.PayMsg = MarkAttribute.GetDescription(result.Status);
                // refund_amount is converted to decimal with 0 as the fallback, then divided from
                // fen to yuan.
                result.PayAmount = queryResult.refund_amount.ToDecimal(0) / 100;
                if (result.Status == VelviNix.OrderStaus.REFUNDED)
                {
                    // PayTime is set only once the refund has reached REFUNDED.
                    result.PayTime = queryResult.refund_time.ToDateTime();
                }
            }
            else
            {
                result.Status = VelviNix.OrderStaus.PYFAILED;
                result.PayMsg = queryResult.Msg;
            }
        }
        catch (Exception exp)
        {
            LogUtil.Error(exp, "退款查询异常");
            result.Status = VelviNix.OrderStaus.PYFAILED;
            result.PayMsg = exp.Message;
        }

        return result;
    }


    /// <summary>
    /// 会员卡消费查询
    /// </summary>
    /// <param name="onlinePayLogId"></param>
    /// <returns></returns>
    public async Task<CardPayResultVModel> CardPayQuery(string onlinePayLogId)
    {
        var log = await OnLinePayLogBusiness.Instance.Get(onlinePayLogId, true);
        var result = new CardPayResultVModel();
        result.OnlinePayLogId = onlinePayLogId;
        result.PayNo = log.PayNo;
        result.ThirdPayNo = log.VoucheNo;
        result.BusNo = log.TradeNo;
        result.PayAmount = log.PayAmount;
        result.PayMode = BusinessDataCache.Cache.GetPayMode(log.PayTypeNo);

        try
        {
            var queryResult = await MemberBusiness.Instance.MemberTradeQuery(log.VoucheNo, log.PayNo);

            result.CardPayResponse = queryResult;
            // Any response that arrives without an exception counts as a business success; the
            // trade status alone decides the outcome.
            result.BusinessSuccessful = true;

            result.ThirdPayNo = queryResult.VoucherNo;
            // A status of 1 is success; every other value maps to PYERROR, not PYFAILED.
            result.Status = queryResult.Status == 1 ? VelviNix.OrderStaus.PYSUCCESS : VelviNix.OrderStaus.PYERROR;
            result.PayMsg = MarkAttribute.GetDescription(result.Status);
            // Decimal division keeps the fraction, so 1234 fen becomes 12.34 yuan.
            result.PayAmount = queryResult.TotalAmount / 100m;

            if (result.Status == VelviNix.OrderStaus.PYSUCCESS)
            {
                result.PayTime = queryResult.ConsumeDate.ToDateTime();
            }
        }
        catch (Exception exp)
        {
            // Exceptions here give PYERROR and write no log, unlike the other query methods, which
            // use PYFAILED.
            result.Status = VelviNix.OrderStaus.PYERROR;
            result.PayMsg = exp.Message;
        }

        return result;
    }
}
