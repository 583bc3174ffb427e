/*
 * Uploads shift-handover tickets in small batches. Execute skips the pass when offline, when no
 * worker is logged in, while a pass is running, or when UploadData4ShiftOverTicket is off.
 * UploadShiftOverTicket loads the waiting tickets, keeps the five with the fewest errors and hands
 * each to DoUploadShiftOver. DoUploadShiftOver loads the ticket's pay and cash rows, builds the
 * request with BuildUploadTicket, posts it and saves the outcome on the ticket row. An empty batch
 * clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;

namespace DALLALIN.RENRIRA.Android.Business.Tasks
{
    /// <summary>
    /// 2.低频率上传数据于Job中，目前有交接班数据的上传
    /// </summary>
    public class LowerLevelUploadJob : BaseJob
    {



        /// <summary>
        /// This flag is static, so all instances share it.
        /// </summary>
        private static bool _isRunning = false;

        /// <summary>
        /// 注意:当前任务为低频率上传任务,单次执行3s内完成
        /// </summary>
        /// <returns></returns>
        public override async Task Execute()
        {
            // These early returns come before _isRunning is set, so they leave the flag alone.
            if (!BusinessConsts.Online)
            {
                LogUtil.Debug("脱机状态，忽略本次订单上传任务");
                return;
            }
            if (BusinessConsts.Worker == null)
            {
                LogUtil.Debug("未登录，忽略本次上传任务");
                return;
            }
            if (_isRunning)
            {
                LogUtil.Debug("上传中，请稍后");
                return;
            }

            try
            {
                // The flag is set inside try, so finally clears it on every later exit, including
                // the return when there is nothing to upload.
                _isRunning = true;

                if (!BusinessConsts.UploadData4ShiftOverTicket)
                {
                    LogUtil.Info("没有未上传的交班数据");
                    return;
                }
                //1.交班数据
                await UploadShiftOverTicket(5);

            }
            catch (Exception e)
            {
                LogUtil.Error(e, "低频率上传任务执行异常");
            }
            finally
            {
                _isRunning = false;
            }
        }

        /// <summary>
        /// 上传交班单
        /// </summary>
        /// <param name="limit"></param>
        private async Task UploadShiftOverTicket(int limit)
        {
            LogUtil.Info("执行上传交班单");
            var sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                //1.取出特定数量的未上传销售单[status,uploadErrors]
                var list = await Query<ShiftOverTicket>(x => x.UploadStatus == (int)UploadStatusEnum.WAIT);
                // Filtering happens in the query, but sorting and the limit happen in memory. With
                // 12 waiting tickets, all 12 are loaded and the 5 with the fewest UploadErrors are
                // kept.
                list = list.OrderBy(x => x.UploadErrors).Take(limit).ToList();
                //2.依次执行单上传任务
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        await DoUploadShiftOver(item);
                        // Thread.Sleep blocks the current thread for 10 ms between uploads.
                        Thread.Sleep(10);
                    }
                }
                else
                {//3.若上传数量不足，则表明上传已经完成，禁用本任务节省资源消耗
                    // The flag is cleared as soon as no ticket waits; it must be true again before
                    // later tickets are sent.
                    BusinessConsts.UploadData4ShiftOverTicket = false;
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "上传交班单任务发生异常");
            }
            finally
            {
                // The elapsed time is logged whether or not the batch threw.
                sw.Stop();
                LogUtil.Info($"执行交班单上传耗时<{sw.ElapsedMilliseconds}>");
            }
        }

        /// <summary>
        /// 处理交班单上传
        /// </summary>
        public async Task DoUploadShiftOver(ShiftOverTicket ticket)
        {
            try
            {
                if (ticket != null)
                {
                    LogUtil.Info($"开始上传交班单<{ticket.Id}>");
                    // Pay rows and cash rows are both looked up by TicketId; only the first cash
                    // row is used.
                    List<ShiftOverTicketPay> payList = await Query<ShiftOverTicketPay>(o => o.TicketId == ticket.Id);
                    ShiftOverTicketCash cash = null;
                    List<ShiftOverTicketCash> cashList = await Query<ShiftOverTicketCash>(o => o.TicketId == ticket.Id);
                    if (cashList != null)
                    {
                        cash = cashList.FirstOrDefault();
                    }

                    Console.WriteLine("交班支付数据：" + Newtonsoft.Json.JsonConvert.SerializeObject(payList));
                    // 组装交班数据
                    var tuple = BuildUploadTicket(ticket, payList, cash);
                    // If building fails, no request is sent. The finally still stamps and saves
                    // the ticket without adding an error, so it stays WAIT and is tried again.
                    if (tuple.Item1)
                    {

                        //3.发送上传请求
                        UploadResponse res = await new CommonApi().UploadShiftTicket(tuple.Item2);
                        LogUtil.Info($"上传交班单<{ticket.Id}>返回结果：{JsonUtils.Serialize(res)}");
                        var status = res.Status;
                        var msg = res.Msg;


                        // Success sets SUCCESS. Fail and Execption each add one error and keep the
                        // ticket WAIT, and other codes change neither. ServerId, code and message
                        // are copied from the reply every time.
                        switch (status)
                        {
                            //[code：0]上传服务器成功，UploadStatus更新为上传完成，记录uploadTime
                            case ResultCode.Success: ticket.UploadStatus = (int)UploadStatusEnum.SUCCESS; break;
                            //[code：1]上传服务器参数错误，UploadStatus上传失败，UploadErrors+1，记录uploadTime
                            case ResultCode.Fail: ticket.UploadErrors++; break;
                            //[code：2]上传异常，UploadStatus上传失败，记录uploadTime
                            case ResultCode.Execption: ticket.UploadErrors++; break;
                            default: break;
                        }
                        ticket.ServerId = res.ServerId;
                        ticket.UploadCode = status;
                        ticket.UploadMessage = msg;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "上传交班单任务-DoUploadShiftOver发生异常");
                // An exception adds one error and records the code "-1" with a fixed message.
                if (ticket != null)
                {
                    ticket.UploadErrors++;
                    ticket.UploadCode = "-1";
                    ticket.UploadMessage = "上传订单发生异常";
                }
            }
            finally
            {
                if (ticket != null)
                {
                    ticket.UploadTime = DateTimeUtil.GetNowFormat();
                    // Execute checks that Worker is not null before the batch starts.
                    ticket.ModifyUser = BusinessConsts.Worker.Name;
                    ticket.ModifyDate = DateTimeUtil.GetNowFormat();
                    // The ticket is saved in every case, so UploadTime and ModifyDate record each
                    // try.
                    await Update<ShiftOverTicket>(ticket);
                }
            }
        }
        /// <summary>
        /// 组装交班上传数据
        /// </summary>
        /// <param name="ticket"></param>
        /// <returns></returns>
        private static Tuple<bool, object> BuildUploadTicket(ShiftOverTicket ticket, List<ShiftOverTicketPay> payList, ShiftOverTicketCash cash)
        {
            // Returns (true, request object), or (false, message) on any exception; the caller
            // sends only when the first item is true.
            Tuple<bool, object> res;
            try
            {
                //2.1支付
                var payInnerList = new List<Dictionary<string, object>>();
                // A null or empty pay list becomes an empty list in the request.
                if (payList != null && payList.Count > 0)
                {
                    foreach (var pay in payList)
                    {
                        var paydic = new Dictionary<string, object>();
                        paydic["id"] = pay.Id;
                        paydic["businessType"] = pay.BusinessType;
                        paydic["payModeNo"] = pay.PayModeNo;
                        paydic["payModeName"] = pay.PayModeName;
                        paydic["quantity"] = pay.Quantity;
                        paydic["amount"] = pay.Amount;
                        payInnerList.Add(paydic);
                    }
                }


                //2.2现金
                var cashInnerList = new Dictionary<string, object>();
                // Without a cash row, cash is sent as an empty dictionary.
                if (cash != null)
                {
                    cashInnerList["id"] = cash.Id;
                    cashInnerList["consumeCash"] = cash.ConsumeCash;
                    cashInnerList["consumeCashRefund"] = cash.ConsumeCashRefund;
                    cashInnerList["cardRechargeCash"] = cash.CardRechargeCash;
                    cashInnerList["cardCashRefund"] = cash.CardCashRefund;
                    cashInnerList["noTransCashIn"] = cash.NoTransCashIn;
                    cashInnerList["noTransCashOut"] = cash.NoTransCashOut;
                    cashInnerList["timesCashRecharge"] = cash.TimesCashRecharge;
                    cashInnerList["plusCashRecharge"] = cash.PlusCashRecharge;
                    cashInnerList["giftCardSaleCash"] = cash.GiftCardSaleCash;
                    cashInnerList["imprest"] = cash.Imprest;
                    cashInnerList["totalCash"] = cash.TotalCash;
                    cashInnerList["smallChangeAmount"] = cash.SmallChangeAmount;
                }



                //8.请求参数组装
                var uploadTicket = new
                {
                    id = ticket.Id,
                    no = ticket.No,
                    storeNo = ticket.StoreNo,
                    workNo = ticket.WorkNo,
                    shiftId = ticket.ShiftId,
                    shiftNo = ticket.ShiftNo,
                    shiftName = ticket.ShiftName,
                    datetimeBegin = ticket.DatetimeBegin,
                    firstDealTTime = ticket.FirstDealTime,
                    endDealTime = ticket.EndDealTime,
                    datetimeShift = ticket.DatetimeShift,
                    acceptWorkerNo = ticket.AcceptWorkerNo,
                    posNo = ticket.PosNo,//机台号
                    memo = ticket.Memo,

                    shiftAmount = ticket.ShiftAmount,
                    imprest= ticket.Imprest,
                    deviceName = ticket.DeviceName,
                    deviceMac = ticket.DeviceMac,
                    deviceIp = ticket.DeviceIp,
                    payList = payInnerList,
                    cash = cashInnerList,
                    shiftBlindFlag = ticket.ShiftBlindFlag,
                    handsMoney = ticket.HandsMoney,
                    diffMoney = ticket.DiffMoney,
                };
                // The anonymous object is handed as is to UploadShiftTicket.
                res = new Tuple<bool, object>(true, uploadTicket);
            }
            catch (Exception e)
            {
                res = new Tuple<bool, object>(false, "组装交班上传信息异常");
                LogUtil.Error(e, "组装交班上传信息异常");
            }
            return res;
        }




    }
}
