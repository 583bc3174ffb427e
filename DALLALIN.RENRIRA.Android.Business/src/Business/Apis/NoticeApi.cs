/*
 * Wraps three store-notice calls: listing notices filtered by status, marking notices read, and
 * deleting them. Each call is scoped to the store id held in BusinessDataCache.Cache.Authc. Every
 * method builds an anonymous request and passes it to an inherited post helper under a fixed
 * endpoint key. Any exception is logged and swallowed, and the method returns null, so a caller
 * gets null both when the call throws and when the helper itself yields null.
 */
using NLog;
using DALLALIN.RENRIRA.Android.Business.Caches;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    public class NoticeApi : BaseApi
    {
        public async Task<BasePagerResponseData<NoticeDetailInfo>?> StoreNoticeList(int noticeStatus)
        {
            // Exceptions from reading the cached store id or from the post are logged here instead
            // of propagating, so control falls through to the final return null.
            try
            {
                //门店消息
                var request = new
                {
                    storeId = BusinessDataCache.Cache.Authc.StoreId,
                    pageSize = 1000,
                    pageNumber = 1,
                    noticeStatus = noticeStatus,
                };
                // Only page 1 is requested, with a page size of 1000. A store holding more than
                // 1000 notices of this status gets just the first 1000 back.
                return await Post<BasePagerResponseData<NoticeDetailInfo>?>("store.notice.lists", request, false, true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "获取门店消息列表异常");
            }
            return null;
        }

        /// <summary>
        /// 标记已读消息接口
        /// </summary>
        /// <param name="recipientIds"></param>
        /// <returns></returns>
        public async Task<Tuple<int, string, string>?> StoreNoticeRead(List<string> recipientIds)
        {
            try
            {
                // recipientIds goes into the request exactly as given, so a null or empty list is
                // still posted.
                var request = new
                {
                    storeId = BusinessDataCache.Cache.Authc.StoreId,
                    recipientIds = recipientIds,

                };
                // Unlike the list call, this uses PostReturnCode, and its three-part tuple reaches
                // the caller unchanged.
                return await PostReturnCode<string>("store.notice.read", request);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "标记已读消息异常,本次操作无效");
            }
            return null;
        }

        /// <summary>
        /// 删除消息接口
        /// </summary>
        /// <param name="recipientIds"></param>
        /// <returns></returns>
        public async Task<Tuple<int, string, string>?> StoreNoticeDelete(List<string> recipientIds)
        {
            try
            {
                var request = new
                {
                    storeId = BusinessDataCache.Cache.Authc.StoreId,
                    recipientIds = recipientIds,
                };
                // Same request shape and error handling as StoreNoticeRead; only the endpoint key
                // differs.
                return await PostReturnCode<string>("store.notice.delete", request);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "删除消息异常,本次操作无效");
            }
            return null;
        }
    }
}
