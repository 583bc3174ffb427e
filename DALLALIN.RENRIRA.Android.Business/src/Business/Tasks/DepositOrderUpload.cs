/*
 * Uploads deposit orders whose parent sale order has already been uploaded. Execute skips the pass
 * when offline, when no worker is logged in, while a pass is running or when
 * UploadDepositData4Order is off. UploadOrder then fetches up to five waiting rows, fewest errors
 * first, and hands each to DoUpload. DoUpload fills the items from the order header, posts the
 * order, maps the reply onto status and error count, and writes the row back under a static
 * semaphore. When no deposit waits at all, the flag is cleared so later passes skip the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business.Tasks
{

    /// <summary>
    /// 寄存单上传
    /// </summary>
    public class DepositOrderUpload : BaseJob
    {
        /// <summary>
        /// Serializes the row update in DoUpload. It is static, so all instances share it, and it
        /// is separate from BaseJob's semaphore.
        /// </summary>
        private static SemaphoreSlim asyncLock = new SemaphoreSlim(1);
        /// <summary>
        /// Keeps Execute calls from overlapping; it is reset in finally.
        /// </summary>
        private static bool isRunning = false;

        public override async Task Execute()
        {
            try
            {
                if (!BusinessConsts.Online)
                {
                    return;
                }
                if (BusinessConsts.Worker == null)
                {
                    return;
                }
                if (isRunning)
                {
                    return;
                }
                isRunning = true;

                // While this flag is false, a pass does nothing but reset isRunning.
                if (BusinessConsts.UploadDepositData4Order)
                {
                    await UploadOrder(5);
                }

            }
            catch (Exception e)
            {
                LogUtil.Error(e, "上传寄存单任务发生异常");
            }
            finally
            {
                isRunning = false;
            }


        }

        private async Task UploadOrder(int limit)
        {
            try
            {
                // The left join, filtered on o.uploadStatus, keeps only deposits whose sale order
                // was uploaded successfully. A deposit with no matching pos_order row fails that
                // test, because o.uploadStatus is null there.
                String joinSql= @"select do.* 
                                        from pos_deposit_order as do 
                                        left join pos_order as o on o.id = do.orderId ";
                // Only enum integers and the int limit are formatted into the SQL. Sorting by
                // uploadErrors ascending puts rows with fewer failed tries first; with limit 5, at
                // most five rows go per pass.
                StringBuilder where = new StringBuilder();
                where.Append(joinSql);
                 where.Append( string.Format(" where  o.uploadStatus = {0} and do.uploadStatus = {1} ", (int)UploadStatusEnum.SUCCESS, (int)UploadStatusEnum.WAIT));
                where.Append(string.Format(" order by uploadErrors ASC  limit {0}", limit));
                //1.取出特定数量的未上传订单[status,uploadErrors]
                List<DepositOrder> list = null;
                list = await Query<DepositOrder>(where.ToString());

                //2.依次执行单上传任务
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        // Uploads run one after another, each finishing its database update before
                        // the next starts.
                        await DoUpload(item);
                    }
                }
                else if (await ExecuteScalar<int>("select count(1) from pos_deposit_order where uploadStatus = ?", (int)UploadStatusEnum.WAIT) == 0)
                {//3.若上传数量不足，则表明上传已经完成，禁用本任务节省资源消耗
                    // Switched off only when no deposit waits at all: one whose sale is not
                    // uploaded yet keeps the flag on until a later pass sends it.
                    BusinessConsts.UploadDepositData4Order = false;
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "上传寄存订单任务发生异常");
            }
        }

        public async Task DoUpload(DepositOrder order)
        {
            try
            {
                if (order != null)
                {
                    // OrderJson holds the item list. Each item receives the header's ids, trade
                    // number, time, member, store and worker fields before the whole order is
                    // sent.
                    var items = JsonUtils.Deserialize<List<DepositOrderItem>>(order.OrderJson);
                    items.ForEach(o =>
                    {
                        o.ClientOrderId = order.Id;
                        o.ClientTradeNo = order.TradeNo;
                        o.DepositNo = order.OrderNo;
                        o.HappendTime = order.SetDate;
                        o.MemberId = order.MemberId;
                        o.MemberName = order.MemberName;
                        o.StoreId = order.StoreId;
                        o.StoreNo = order.StoreNo;
                        o.StoreName = order.StoreName;
                        o.WorkerId = order.WorkerId;
                        o.WorkerNo = order.WorkerNo;
                        o.WorkerName = order.WorkerName;
                    });

                    order.Items=items;
                    // The reply is read as a string-keyed map. Status "1" marks success, "0" adds
                    // one error, and any other value leaves status and count as they were; msg is
                    // stored in every case.
                    var res = await new DepositOrderApi().Upload(order);
                    var status = res["status"];
                    var msg = res["msg"];

                    switch (status)
                    {
                        case "1": order.UploadStatus = (int)UploadStatusEnum.SUCCESS; break;
                        case "0": order.UploadErrors++; break;
                        default: break;
                    }
                    order.UploadMessage = msg;
                }

            }
            catch (Exception e)
            {
                LogUtil.Error(e, "上传寄存单任务-doUpload发生异常");
                // On an exception the error count goes up by one and a fixed message replaces the
                // reply text.
                if (order != null)
                {
                    order.UploadErrors++;
                    order.UploadMessage = "上传寄存单发生异常";
                }
            }
            finally
            {
                if (order != null)
                {
                    // The row is written back whether the upload succeeded, failed or threw, so
                    // uploadTime and uploadErrors record each try. uploadStatus stays WAIT unless
                    // the status was "1", so the row comes back in a later pass.
                    order.UploadTime = DateTimeUtil.GetNowFormat();
                    order.ModifyUser = BusinessConsts.DEFAULT_SYNC_USER;
                    order.ModifyDate = DateTimeUtil.GetNowFormat();

                    await asyncLock.WaitAsync();
                    try
                    {
                        await GetDb().ExecuteAsync("UPDATE pos_deposit_order SET uploadStatus=?,uploadMessage=?,uploadTime=?,uploadErrors=?,modifyUser=?,modifyDate=? where id=?",
                            order.UploadStatus, order.UploadMessage, order.UploadTime, order.UploadErrors, order.ModifyUser, order.ModifyDate, order.Id);
                    }
                    catch (Exception e)
                    {
                        // A failing write is only logged; the table then keeps the row's previous
                        // values.
                        LogUtil.Error("上传寄存单时错误", e);
                    }
                    finally
                    {
                        asyncLock.Release();
                    }
                }
            }


        }





    }
}
