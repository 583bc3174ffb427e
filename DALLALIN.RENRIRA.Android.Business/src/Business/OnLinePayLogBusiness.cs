/*
 * Keeps a local record, in the SQLite database, of every online payment attempt, and settles
 * attempts whose outcome is open. SaveNewPayLog stamps each new log with the current tenant,
 * store, shift, worker and POS, in the 新增 state, and returns its id. Callers pass that id back to
 * Get, UpdatePayLogPayStatus and the quote updates. The updates load one row inside
 * ExecuteForBatch, change it and write it back, recording the current worker as the quoting
 * worker. ReQueryPayStatus chooses the gateway or the member-card service by the log's channel.
 * Only the gateway path writes the outcome back to the log. Query serves lists limited to the
 * current store and shift.
 */
using System.Linq.Expressions;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Business;

public class OnLinePayLogBusiness : BaseBusiness
{
    private static object _lock = new object();
    private static OnLinePayLogBusiness _instance;

    public static OnLinePayLogBusiness Instance
    {
        get
        {
            // This is the same double-checked, lock-guarded lazy singleton as the other business
            // classes.
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new OnLinePayLogBusiness();
                    }
                }
            }

            return _instance;
        }
    }

    public async Task<string> SaveNewPayLog(OnLinePayBusTypeEnum busType, string tradeNo, string payNo, decimal payAmount,
        decimal point, string authCode, PayChannelEnum payChannel, string payTypeNo, string payTypeName, string createDate = null, string description = "")
    {
        // This overload forwards with a point-amount rate of 0 and no password.
        return await SaveNewPayLog(busType, tradeNo, payNo, payAmount, point, authCode, payChannel, payTypeNo, payTypeName, 0, null, createDate, description);
    }

    public async Task<string> SaveNewPayLog(OnLinePayBusTypeEnum busType, string tradeNo, string payNo, decimal payAmount,
        decimal point, string authCode, PayChannelEnum payChannel, string payTypeNo, string payTypeName, decimal pointAmountRate, string passwd, string createDate = null, string description = "")
    {
        // The password is stored as given and is cleared only when UpdatePayLogPayStatus marks the
        // log 成功.
        var log = new OnLinePayLog
        {
            Id = SnowFlakeUtil.GetId().ToString(),
            TenantId = BusinessDataCache.Cache.Authc.TenantId,
            StoreId = BusinessConsts.Store.Id,
            BusType = busType,
            TradeNo = tradeNo,
            PayNo = payNo,
            PayAmount = payAmount,
            Point = point,
            PointAmountRate = pointAmountRate,
            Password = passwd,
            AuthCode = authCode,
            PayChannel = payChannel,
            PayTypeNo = payTypeNo,
            PayTypeName = payTypeName,
            PayStatus = OnLinePayPayStatusEnum.新增,
            QuoteStatus = OnlinePayQuoteStatusEnum.未报价,
            ShiftId = BusinessConsts.Shift.Id,
            ShiftNo = BusinessConsts.Shift.No,
            ShiftName = BusinessConsts.Shift.Name,
            WorkerNo = BusinessConsts.Worker.No,
            WorkerName = BusinessConsts.Worker.Name,
            PosNo = BusinessDataCache.Cache.Authc.PosNo,
            Description=description
        };
        // A non-empty createDate string is stored unchanged; otherwise the current time is
        // formatted with ToDateTimeString.
        if (!string.IsNullOrEmpty(createDate))
        {
            log.CreateDate = createDate;
        }
        else
        {
            log.CreateDate = DateTimeExtend.ToDateTimeString(DateTime.Now);
        }

        await Insert(log);
        // Callers keep this id to find the log again in the query and update methods.
        return log.Id;
    }

    public async Task<OnLinePayLog> UpdatePayLogPayStatus(string id, OnLinePayPayStatusEnum payStatus, string statusDesc, string voucherNo = null, string tradeNo = "", string payType = "")
    {
        // An empty id returns null without touching the database; callers also get null when no
        // row is found.
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        OnLinePayLog log = null;
        // The log is captured by the lambda so the updated row can be returned after the batch
        // completes.
        await ExecuteForBatch(async (db) =>
        {
            log = await db.GetAsync<OnLinePayLog>(id);
            if (log != null)
            {
                if (payStatus == OnLinePayPayStatusEnum.成功)
                {
                    // The stored password is dropped only on success; failed or other statuses
                    // keep it.
                    log.Password = null;
                }
                log.PayStatus = payStatus;
                // The voucher number is overwritten on every call, and its default is null, so a
                // call without one clears any earlier value.
                log.VoucheNo = voucherNo;
                log.StatusDesc = statusDesc;

                // The pay type and trade number change only when non-blank. PayTypeName comes from
                // the cached pay mode and becomes null if the code is unknown there.
                if (!string.IsNullOrWhiteSpace(payType))
                {
                    log.PayTypeNo = payType;
                    log.PayTypeName = BusinessDataCache.Cache.GetPayMode(payType)?.Name;
                }
                if (!string.IsNullOrWhiteSpace(tradeNo))
                {
                    log.TradeNo = tradeNo;
                }

                await db.UpdateAsync(log);
            }
        });

        return log;
    }

    public async Task<OnLinePayLog> UpdatePayLogQuoteStatus(string payNo, string voucherNo, OnlinePayQuoteStatusEnum quoteStatus, string quoteTradeNo, string quotePayNo)
    {
        if (string.IsNullOrEmpty(payNo))
        {
            return null;
        }

        OnLinePayLog log = null;
        await ExecuteForBatch(async (db) =>
        {
            // The row must match both the pay number and the voucher number; only the first match
            // is updated.
            log = await db.Table<OnLinePayLog>().Where(x => x.PayNo == payNo && x.VoucheNo == voucherNo).FirstOrDefaultAsync();
            if (log != null)
            {
                log.QuoteStatus = quoteStatus;
                log.QuoteTradeNo = quoteTradeNo;
                log.QuotePayNo = quotePayNo;
                log.QuoteWorkerNo = BusinessConsts.Worker.No;
                log.QuoteWorkerName = BusinessConsts.Worker.Name;
                log.QuoteDate = DateTimeUtil.GetNowFormat();
                await db.UpdateAsync(log);
            }
        });
        return log;
    }

    public async Task UpdatePayLogQuoteStatus(OnlinePayQuoteVModel quote)
    {
        if (quote == null)
        {
            return;
        }
        await ExecuteForBatch(async (db) =>
        {
            // This overload finds the row by log id and always sets 已报价, whatever the state was
            // before.
            var log = await db.Table<OnLinePayLog>().Where(x => x.Id == quote.OnlinePayLogId).FirstOrDefaultAsync();
            if (log != null)
            {
                log.QuoteStatus = OnlinePayQuoteStatusEnum.已报价;
                log.QuoteTradeNo = quote.QuoteTradeNo;
                log.QuotePayNo = quote.QuotePayNo;
                log.QuoteWorkerNo = BusinessConsts.Worker.No;
                log.QuoteWorkerName = BusinessConsts.Worker.Name;
                log.QuoteDate = DateTimeUtil.GetNowFormat();
                await db.UpdateAsync(log);
            }
        });
    }

    public async Task<List<OnLinePayLog>> QueryPayLogRecord(OnLinePayBusTypeEnum busType, string tradeNo)
    {
        return await Query<OnLinePayLog>(x => x.BusType == busType && x.TradeNo == tradeNo);
    }

    public async Task<OnLinePayLog> Get(string onLinePayLogId, bool forceError = false)
    {
        // forceError and the not-found message are passed to ReturnOrThrow, which decides between
        // returning the row and raising.
        return await Get<OnLinePayLog>(onLinePayLogId).ReturnOrThrow(forceError, "线上支付日志找不到");
    }

    public ScanPayResult TransPaylog2ScanPay(OnLinePayLog log)
    {

        // The mapping is taken from the stored log alone. IsSucc is true only for 成功, PlatformPaid
        // repeats PayAmount, and the discount is 0.
        var result = new ScanPayResult
        {
            OnlinePayLogId = log.Id,
            IsSucc = log.PayStatus == OnLinePayPayStatusEnum.成功,
            StatusDesc = log.StatusDesc,
            TradeNo = log.TradeNo,
            PayNo = log.PayNo,
            PaidAmount = log.PayAmount,
            PayChannel = log.PayChannel,
            PayType = log.PayTypeNo,
            PlatformPaid = log.PayAmount,
            PlatformDiscount = 0,
            VoucherNo = log.VoucheNo,
            ChannelNo = null,
            AccountName = null,
        };
        return result;
    }

    /// <summary>
    /// 主动向第三方查询支付状态。
    /// </summary>
    /// <param name="log"></param>
    /// <returns></returns>
    public async Task<Tuple<bool, string, ScanPayResult>> ReQueryPayStatus(OnLinePayLog log)
    {
        // Any channel other than the two listed leaves the result null.
        Tuple<bool, string, ScanPayResult> result = null;
        switch (log.PayChannel)
        {
            case PayChannelEnum.聚好付:
                result = await QueryVelviNixResult(log);
                break;
            case PayChannelEnum.会员卡:
                result = await QueryMemberPayResult(log);
                break;
        }
        return result;
    }

    private async Task<Tuple<bool, string, ScanPayResult>> QueryVelviNixResult(OnLinePayLog log)
    {
        bool trade_success = false;
        ScanPayResult memberPayResult = null;

        // When Item1 is false, the method returns at once with the message in Item2; the log is
        // left untouched and no ScanPayResult is returned.
        var result = await VelviNix.LORRATECApi.QueryVelviNixResult(new LORRATECQueryParams()
        {
            PayNo = log.PayNo,
            PayAmount = log.PayAmount,
            TradeNo = log.TradeNo,
            PayTypeNo = log.PayTypeNo,
            BusType = log.BusType
        }, true);

        if (!result.Item1)
        {
            return new Tuple<bool, string, ScanPayResult>(false, result.Item2, null);
        }

        var queryResult = result.Item3;
        // A non-success status leaves the log unchanged and returns false. Only a missing result
        // marks the log 失败.
        if (queryResult != null)
        {
            if (queryResult.status == VelviNix.OrderStaus.PYSUCCESS)
            {
                // Argument order makes out_trade_no the voucher number; the trade number on the
                // log is kept.
                await UpdatePayLogPayStatus(log.Id, OnLinePayPayStatusEnum.成功, "支付成功", queryResult.out_trade_no);
                memberPayResult = VelviNixSuccess(queryResult, log);
                trade_success = true;
            }
        }
        else
        {
            await UpdatePayLogPayStatus(log.Id, OnLinePayPayStatusEnum.失败, queryResult?.result_msg);
            trade_success = false;
        }

        return new Tuple<bool, string, ScanPayResult>(trade_success, string.Empty, memberPayResult);
    }

    private static ScanPayResult VelviNixSuccess(VelviNix.QueryOrderResult queryResult, OnLinePayLog log)
    {
        ScanPayResult memberPayResult = null;
        if (queryResult != null && queryResult.status == VelviNix.OrderStaus.PYSUCCESS)
        {
            memberPayResult = new ScanPayResult();
            memberPayResult.IsSucc = true;
            memberPayResult.TradeNo = log.TradeNo;
            memberPayResult.PayNo = log.PayNo;
            // The amount comes from the gateway in fen. VoucherNo uses out_trade_no, the same
            // value stored as the log's voucher number on success.
            memberPayResult.PaidAmount = DecimalUtils.Fen2Yuan(queryResult.amount);
            memberPayResult.PayChannel = PayChannelEnum.聚好付;
            memberPayResult.PayType = log.PayTypeNo;
            memberPayResult.ChannelNo = queryResult.order_no;
            memberPayResult.VoucherNo = queryResult.out_trade_no;
        }

        return memberPayResult;
    }

    private static async Task<Tuple<bool, string, ScanPayResult>> QueryMemberPayResult(OnLinePayLog log)
    {
        bool trade_success = false;
        ScanPayResult memberPayResult = null;

        // This path reads the member trade through the log's voucher and pay numbers but never
        // writes the outcome back to the log.
        var queryResult = await MemberBusiness.Instance.MemberTradeQuery(log.VoucheNo, log.PayNo);
        if (queryResult != null)
        {
            if (queryResult.Status == 1)
            {
                memberPayResult = MemberPaySuccess(queryResult, log);
                trade_success = true;
            }
        }
        else
        {
            trade_success = false;
        }

        return new Tuple<bool, string, ScanPayResult>(trade_success, string.Empty, memberPayResult);
    }

    private static ScanPayResult MemberPaySuccess(MemberTradePayResponse queryResult, OnLinePayLog log)
    {
        ScanPayResult memberPayResult = null;
        if (queryResult != null && queryResult.Status == 1)//支付成功
        {
            memberPayResult = new ScanPayResult();
            memberPayResult.IsSucc = true;
            memberPayResult.StatusDesc = "";
            memberPayResult.TradeNo = log.TradeNo;
            memberPayResult.PayNo = log.PayNo;
            memberPayResult.PaidAmount = DecimalUtils.Fen2Yuan(queryResult.TotalAmount);
            memberPayResult.PayChannel = PayChannelEnum.会员卡;
            memberPayResult.PayType = log.PayTypeNo;
        }

        // Card details come from the member response, while the voucher number is taken from the
        // log.
        memberPayResult.MemberCardPayEntity = new MemberCardPayEntity
        {
            CardFaceNo = queryResult.CardFaceNo,
            CardNo = queryResult.CardNo,
            MemberId = queryResult.MemberId,
            MemberName = queryResult.Name,
            Memo = queryResult.Memo,
            Mobile = queryResult.Mobile,
            OrderPaymentStatus = queryResult.Status.ToString(),
            PointValue = queryResult.PointValue,
            TotalAmount = queryResult.TotalAmount,
            TradeNo = queryResult.TradeNo,
            VoucherNo = log.VoucheNo
        };
        return memberPayResult;
    }

    public async Task<List<OnLinePayLog>> Query(OnLinePayBusTypeEnum busType, string keyword, string payType)
    {
        var sql = GetDb().Table<OnLinePayLog>();
        // The list is always limited to the current store, the current shift and the requested
        // business type.
        sql = sql.Where(o => o.StoreId == BusinessConsts.StoreId && o.BusType == busType && o.ShiftId == BusinessConsts.ShiftId);
        if (!StringExtend.IsNullOrWhiteSpace(keyword))
        {
            // The keyword matches any part of the trade number.
            sql = sql.Where(o => o.TradeNo.Contains(keyword));
        }
        if (!string.IsNullOrWhiteSpace(payType))
        {
            // Choosing any one of the three scan pay codes lists all three. For example, a WEIXIN
            // filter also shows Alipay and YUNSHANFU logs.
            if (payType == BusinessConsts.PAYMODE_CODE_ALIPAY || payType == BusinessConsts.PAYMODE_CODE_WEIXIN || payType == BusinessConsts.PAYMODE_CODE_YUNSHANFU)
            {
                sql = sql.Where(x => x.PayTypeNo == BusinessConsts.PAYMODE_CODE_ALIPAY || x.PayTypeNo == BusinessConsts.PAYMODE_CODE_WEIXIN || x.PayTypeNo == BusinessConsts.PAYMODE_CODE_YUNSHANFU);
            }
            else
            {
                sql = sql.Where(x => x.PayTypeNo == payType);
            }
        }

        // Logs are ordered newest first by their CreateDate string.
        var list = await sql.OrderByDescending(o => o.CreateDate).ToListAsync();

        return list;
    }
}
